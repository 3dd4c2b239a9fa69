// Stand-in for the data access runtime that the generated code names and that no package
// registry serves. The cursors' SQL was written for SQL Server; here it runs on SQLite through
// Microsoft.Data.Sqlite. Dates are bound, stored and read as the text yyyy-MM-dd HH:mm:ss.
namespace GeneXus.Data {
   using Microsoft.Data.Sqlite;

   public interface IGxDataStore
   {
      string FileName { get; }
      SmartCacheProvider SmartCacheProvider { get; }
      SqliteCommand CreateCommand( string statement );
      void Commit( );
      void Close( );
   }

   /// <summary>
   /// There is no query cache, so there is nothing to invalidate when a table changes.
   /// </summary>
   public class SmartCacheProvider
   {
      public void SetUpdated( string table )
      {
      }
   }
}

namespace GeneXus.Data.NTier {
   using System;
   using System.Collections.Generic;
   using System.IO;
   using System.Text.Json;
   using GeneXus.Data.NTier.ADO;
   using GeneXus.Procedure;

   public static class DataStoreUtil
   {
      /// <summary>
      /// Takes the SQLite file of each data store from appsettings.json beside the program. A
      /// relative path is taken from the working folder.
      /// </summary>
      public static void LoadDataStores( IGxContext context )
      {
         string settings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json"));
         using JsonDocument document = JsonDocument.Parse(settings);
         foreach ( JsonProperty store in document.RootElement.GetProperty("DataStores").EnumerateObject() )
         {
            context.DataStores[store.Name] = new GxDataStore(Path.GetFullPath(store.Value.GetString()));
         }
      }
   }

   public enum GxErrorMask
   {
      GX_NOMASK = 0,
      GX_MASKLOOPLOCK = 1
   }

   public enum GxCacheFrequency
   {
      OFF = 0
   }

   public class CursorDef
   {
      public string Statement { get; }
      public Object[] Parameters { get; }

      public CursorDef( string name ,
                        string statement ,
                        bool forUpdate ,
                        GxErrorMask errorMask ,
                        bool unusedFlag ,
                        IDataStoreHelper parent ,
                        Object[] parameters ,
                        int fetchSize ,
                        GxCacheFrequency cacheFrequency ,
                        bool unusedFlag2 ,
                        bool singleRow ) : this(name, statement, errorMask, parameters)
      {
      }

      public CursorDef( string name ,
                        string statement ,
                        GxErrorMask errorMask ,
                        Object[] parameters )
      {
         Statement = statement;
         Parameters = parameters;
      }
   }

   public interface ICursor
   {
      CursorDef Definition { get; }
   }

   public class Cursor : ICursor
   {
      public CursorDef Definition { get; }

      public Cursor( CursorDef definition )
      {
         Definition = definition;
      }
   }

   /// <summary>
   /// A SELECT whose rows are read one by one.
   /// </summary>
   public class ForEachCursor : Cursor
   {
      public ForEachCursor( CursorDef definition ) : base(definition)
      {
      }
   }

   /// <summary>
   /// An INSERT, UPDATE or DELETE.
   /// </summary>
   public class UpdateCursor : Cursor
   {
      public UpdateCursor( CursorDef definition ) : base(definition)
      {
      }
   }

   public interface IFieldGetter
   {
      string getString( int column, int length );
      string getVarchar( int column );
      short getShort( int column );
      int getInt( int column );
      long getLong( int column );
      decimal getDecimal( int column );
      DateTime getGXDate( int column );
      DateTime getGXDateTime( int column );
      bool wasNull( int column );
      string getBLOBFile( int column, string extension, string name );
   }

   public interface IFieldSetter
   {
      void SetParameter( int position, Object value );
   }

   public interface IDataStoreHelper
   {
      ICursor[] getCursors( );
      void getResults( int cursor, IFieldGetter rslt, Object[] buf );
      void setParameters( int cursor, IFieldSetter stmt, Object[] parms );
   }

   public abstract class DataStoreHelperBase
   {
   }

   public interface IDataStoreProvider
   {
      void execute( int cursor, Object[] parms );
      int getStatus( int cursor );
      void readNext( int cursor );
      void close( int cursor );
   }

   /// <summary>
   /// Runs a helper's cursors on the "Default" data store of a context. A ForEachCursor reads its
   /// rows when it is executed and fills the buffers of that cursor through the helper, row by
   /// row; its status is 101 once past the last row.
   /// </summary>
   public class DataStoreProvider : IDataStoreProvider
   {
      private readonly IGxDataStore dataStore ;
      private readonly IDataStoreHelper helper ;
      private readonly Object[][] buffers ;
      private readonly ICursor[] cursors ;
      private readonly List<Object[]>[] rows ;
      private readonly int[] positions ;

      public DataStoreProvider( IGxContext context ,
                                IDataStoreHelper helper ,
                                Object[][] buffers )
      {
         dataStore = context.GetDataStore("Default");
         this.helper = helper;
         this.buffers = buffers;
         cursors = helper.getCursors();
         rows = new List<Object[]>[cursors.Length];
         positions = new int[cursors.Length];
      }

      public void execute( int cursor ,
                           Object[] parms )
      {
         CursorDef definition = cursors[cursor].Definition;
         using Microsoft.Data.Sqlite.SqliteCommand command = dataStore.CreateCommand(definition.Statement);
         helper.setParameters(cursor, new SqliteFieldSetter(command, definition.Parameters), parms);
         if ( cursors[cursor] is UpdateCursor )
         {
            command.ExecuteNonQuery();
            return;
         }
         rows[cursor] = new List<Object[]>();
         using ( Microsoft.Data.Sqlite.SqliteDataReader reader = command.ExecuteReader() )
         {
            while ( reader.Read() )
            {
               Object[] row = new Object[reader.FieldCount];
               reader.GetValues(row);
               rows[cursor].Add(row);
            }
         }
         positions[cursor] = -1;
         readNext(cursor);
      }

      public int getStatus( int cursor )
      {
         return (rows[cursor] != null && positions[cursor] < rows[cursor].Count) ? 0 : 101 ;
      }

      public void readNext( int cursor )
      {
         positions[cursor]++;
         if ( getStatus(cursor) == 0 )
         {
            helper.getResults(cursor, new SqliteFieldGetter(rows[cursor][positions[cursor]]), buffers[cursor]);
         }
      }

      public void close( int cursor )
      {
         rows[cursor] = null;
      }
   }
}

namespace GeneXus.Data.NTier.ADO {
   using System;
   using System.Globalization;
   using System.IO;
   using System.Text.RegularExpressions;
   using GeneXus.Utils;
   using Microsoft.Data.Sqlite;

   /// <summary>
   /// One SQLite file. Its connection opens at the first statement, and every statement runs in
   /// one transaction until Commit; Close rolls back what was not committed.
   /// </summary>
   public class GxDataStore : IGxDataStore
   {
      private SqliteConnection connection ;
      private SqliteTransaction transaction ;

      public string FileName { get; }
      public SmartCacheProvider SmartCacheProvider { get; } = new SmartCacheProvider();

      public GxDataStore( string fileName )
      {
         FileName = fileName;
      }

      /// <summary>
      /// Drops the SQL Server table hints and quotes the unit of DATEADD, which SQLite would read
      /// as a column; SQLite reads the [brackets] itself.
      /// </summary>
      public SqliteCommand CreateCommand( string statement )
      {
         if ( connection == null )
         {
            connection = new SqliteConnection("Data Source=" + FileName);
            connection.Open();
            connection.CreateFunction("DATEADD", (string unit, double amount, string date) => DateAdd(unit, amount, date));
         }
         transaction ??= connection.BeginTransaction();
         SqliteCommand command = connection.CreateCommand();
         command.Transaction = transaction;
         command.CommandText = Regex.Replace(Regex.Replace(statement, @"WITH \(\w+\)", ""), @"DATEADD\(\s*(\w+)\s*,", "DATEADD('$1',");
         return command ;
      }

      private static string DateAdd( string unit ,
                                     double amount ,
                                     string date )
      {
         if ( unit != "ss" )
         {
            throw new NotSupportedException("DATEADD unit " + unit);
         }
         DateTime result = DateTimeUtil.TAdd(DateTime.Parse(date, CultureInfo.InvariantCulture), (int)amount);
         return SqliteFieldSetter.DateText(result) ;
      }

      public void Commit( )
      {
         transaction?.Commit();
         transaction = null;
      }

      public void Close( )
      {
         transaction?.Dispose();
         connection?.Dispose();
         transaction = null;
         connection = null;
      }
   }

   /// <summary>
   /// Binds position n to the n-th name of the cursor's parameter list.
   /// </summary>
   public class SqliteFieldSetter : IFieldSetter
   {
      private readonly SqliteCommand command ;
      private readonly Object[] parameters ;

      public SqliteFieldSetter( SqliteCommand command ,
                                Object[] parameters )
      {
         this.command = command;
         this.parameters = parameters;
      }

      public static string DateText( DateTime date )
      {
         return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) ;
      }

      public void SetParameter( int position ,
                                Object value )
      {
         string name = (string)((Object[])parameters[position - 1])[0];
         command.Parameters.AddWithValue(name, value is DateTime date ? DateText(date) : value);
      }
   }

   /// <summary>
   /// Reads the columns of one row, counted from 1. A null reads as the empty value of its type.
   /// </summary>
   public class SqliteFieldGetter : IFieldGetter
   {
      private readonly Object[] row ;

      public SqliteFieldGetter( Object[] row )
      {
         this.row = row;
      }

      public bool wasNull( int column )
      {
         return row[column - 1] is DBNull ;
      }

      private T Get<T>( int column ,
                        T empty )
      {
         return wasNull(column) ? empty : (T)Convert.ChangeType(row[column - 1], typeof(T), CultureInfo.InvariantCulture) ;
      }

      public string getString( int column, int length ) => getVarchar(column);
      public string getVarchar( int column ) => Get(column, "");
      public short getShort( int column ) => Get<short>(column, 0);
      public int getInt( int column ) => Get(column, 0);
      public long getLong( int column ) => Get(column, 0L);
      public decimal getDecimal( int column ) => Get(column, 0m);
      public DateTime getGXDate( int column ) => getGXDateTime(column).Date;

      public DateTime getGXDateTime( int column )
      {
         return wasNull(column) ? DateTime.MinValue : DateTime.Parse(getVarchar(column), CultureInfo.InvariantCulture) ;
      }

      /// <summary>
      /// Writes the blob to a temporary file named name.extension and returns its path.
      /// </summary>
      public string getBLOBFile( int column ,
                                 string extension ,
                                 string name )
      {
         string path = Path.Combine(Path.GetTempPath(), name + "." + extension);
         File.WriteAllBytes(path, wasNull(column) ? new byte[0] : (byte[])row[column - 1]);
         return path ;
      }
   }
}
