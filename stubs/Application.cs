// Stand-in for the procedure runtime that the generated code names and that no package registry
// serves: the context that a main procedure creates for itself.
namespace GeneXus.Application {
   using System.Collections.Generic;
   using GeneXus.Data;
   using GeneXus.Procedure;
   using GeneXus.Utils;

   public class GxContext : IGxContext
   {
      public IDictionary<string, IGxDataStore> DataStores { get; } = new Dictionary<string, IGxDataStore>();
      public LocalUtil localUtil { get; } = new LocalUtil();
      public short Gx_err { get; set; }

      public IGxDataStore GetDataStore( string name )
      {
         return DataStores[name] ;
      }

      /// <summary>
      /// There are no screens, so there is no theme to set.
      /// </summary>
      public void SetDefaultTheme( string name )
      {
      }

      /// <summary>
      /// A submitted procedure works on the same databases as the context that submitted it, each
      /// through a connection of its own.
      /// </summary>
      public void SetSubmitInitialConfig( IGxContext context )
      {
         foreach ( KeyValuePair<string, IGxDataStore> store in context.DataStores )
         {
            DataStores[store.Key] = new GeneXus.Data.NTier.ADO.GxDataStore(store.Value.FileName);
         }
      }

      public void CommitDataStores( string name )
      {
         foreach ( IGxDataStore store in DataStores.Values )
         {
            store.Commit();
         }
      }

      /// <summary>
      /// Closes every connection. What was not committed is rolled back.
      /// </summary>
      public void CloseConnections( )
      {
         foreach ( IGxDataStore store in DataStores.Values )
         {
            store.Close();
         }
      }
   }
}
