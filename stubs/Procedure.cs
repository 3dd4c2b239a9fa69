// Stand-in for the procedure runtime that the generated code names and that no package registry
// serves: the base class of a procedure and the context that procedures share.
namespace GeneXus.Procedure {
   using System.Collections.Generic;
   using GeneXus.Data;
   using GeneXus.Utils;

   /// <summary>
   /// What a procedure reaches through its context. Procedures built with their caller's context
   /// share its data stores, and so its connection and transaction.
   /// </summary>
   public interface IGxContext
   {
      IDictionary<string, IGxDataStore> DataStores { get; }
      LocalUtil localUtil { get; }
      short Gx_err { get; set; }
      IGxDataStore GetDataStore( string name );
      void SetDefaultTheme( string name );
      void SetSubmitInitialConfig( IGxContext context );
      void CommitDataStores( string name );
      void CloseConnections( );
   }

   public abstract class GXProcedure
   {
      protected IGxContext context ;
      protected bool IsMain ;

      public abstract void initialize( );

      /// <summary>
      /// A procedure runs inside its caller's process, which ends on its own: nothing to do.
      /// </summary>
      protected void exitApplication( )
      {
      }
   }
}
