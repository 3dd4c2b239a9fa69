using System;
using System.IO;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GeneXus.Programs.Tests
{
    /// <summary>
    /// A fresh app.db made from src/schema.sql in a folder of its own, which becomes the working
    /// folder, as appsettings.json names app.db relative to it.
    /// </summary>
    public abstract class Database : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory("facturas").FullName;

        protected Database()
        {
            Directory.SetCurrentDirectory(folder);
            Sql(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
        }

        protected static object Sql(string sql, params object[] values)
        {
            using var connection = new SqliteConnection("Data Source=app.db;Pooling=False");
            connection.Open();
            using SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i]);
            return command.ExecuteScalar();
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(folder, true);
        }
    }
}
