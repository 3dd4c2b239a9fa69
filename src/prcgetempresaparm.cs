/*
 * Reads one configuration value for a company: the EmpresaParametroValor stored in
 * EmpresaParametros under a given EmpresaId and EmpresaParametroCode, or an empty string when
 * there is none. The helper class defines query P005I2 once, binds the two keys in order, and
 * copies each fetched row into single-element arrays that the procedure registers in initialize.
 * Each entry point stores its inputs in fields and calls initialize to build the data-store
 * provider and buffers. executePrivate then runs the query, keeps the first row's value and calls
 * cleanup.
 */
namespace GeneXus.Programs {
   using System;
   using System.Data;
   using GeneXus.Data;
   using GeneXus.Data.NTier;
   using GeneXus.Data.NTier.ADO;
   using GeneXus.Procedure;
   using GeneXus.Utils;
   using System.Xml.Serialization;
   using System.Threading;
   public class prcgetempresaparm__default : DataStoreHelperBase, IDataStoreHelper
   {
      /// <summary>
      /// Built on first use and shared by every instance. Index 0 here is the cursor number that
      /// getCursors, getResults, setParameters and executePrivate all use.
      /// </summary>
      private static CursorDef[] def;
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         Cursor[] cmds;
         cmds = new Cursor[1];
         cmds[0] = new ForEachCursor(def[0]);
         return cmds ;
      }

      private void cursorDefinitions( )
      {
         if ( def == null )
         {
            Object[] prmP005I2;
            // Each entry gives name, SQL type, length and scale. The order must match the
            // SetParameter positions, so @AV10empresaId is 1 and @AV8parametroCode is 2.
            prmP005I2 = new Object[] {
            new Object[] {"@AV10empresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@AV8parametroCode",SqlDbType.VarChar,40,0}
            };
            def= new CursorDef[] {
                new CursorDef("P005I2", "SELECT [EmpresaParametroCode], [EmpresaId], [EmpresaParametroValor] FROM [EmpresaParametros] WITH (NOLOCK) WHERE [EmpresaId] = @AV10empresaId and [EmpresaParametroCode] = @AV8parametroCode ORDER BY [EmpresaId], [EmpresaParametroCode] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP005I2,1,GxCacheFrequency.OFF ,false,true )
            };
         }
      }

      public void getResults( int cursor ,
                              IFieldGetter rslt ,
                              Object[] buf )
      {
         switch ( cursor )
         {
               // Ordinals follow the SELECT list (code, company, value). The buf slots follow the
               // array order passed to DataStoreProvider in initialize, so reordering either side
               // shifts values into the wrong variables.
               case 0 :
                  ((string[]) buf[0])[0] = rslt.getVarchar(1);
                  ((long[]) buf[1])[0] = rslt.getLong(2);
                  ((string[]) buf[2])[0] = rslt.getVarchar(3);
                  break;
         }
      }

      public void setParameters( int cursor ,
                                 IFieldSetter stmt ,
                                 Object[] parms )
      {
         switch ( cursor )
         {
               case 0 :
                  // parms is the object array built in executePrivate, with the company id first
                  // and the code second. The id is bound as long although its descriptor declares
                  // Decimal(18).
                  stmt.SetParameter(1, (long)parms[0]);
                  stmt.SetParameter(2, (string)parms[1]);
                  break;
         }
      }

   }

   public class prcgetempresaparm : GXProcedure
   {
      public override void initialize( )
      {
         // Output slots: the provider writes each fetched row into element 0, and executePrivate
         // copies from there.
         P005I2_A410EmpresaParametroCode = new string[] {""} ;
         P005I2_A1EmpresaId = new long[1] ;
         P005I2_A411EmpresaParametroValor = new string[] {""} ;
         A410EmpresaParametroCode = "";
         A411EmpresaParametroValor = "";
         // Ties the cursor helper to the buffers. The inner array order must match the buf indices
         // used in getResults for cursor 0.
         pr_default = new DataStoreProvider(context, new prcgetempresaparm__default(),
            new Object[][] {
                new Object[] {
               P005I2_A410EmpresaParametroCode, P005I2_A1EmpresaId, P005I2_A411EmpresaParametroValor
               }
            }
         );
         /* Execute Start event if defined. */
         context.Gx_err = 0;
      }

      /// <summary>
      /// Set to 1 once a row is read, so executePrivate can tell a found value from no match.
      /// </summary>
      private short AV13GXLvl2 ;
      private long AV10empresaId ;
      private long A1EmpresaId ;
      private string AV8parametroCode ;
      private string AV9ParametroValor ;
      private string A410EmpresaParametroCode ;
      private string A411EmpresaParametroValor ;
      private IGxDataStore dsCouldAPP ;
      private IGxDataStore dsDefault ;
      private IDataStoreProvider pr_default ;
      private string[] P005I2_A410EmpresaParametroCode ;
      private long[] P005I2_A1EmpresaId ;
      private string[] P005I2_A411EmpresaParametroValor ;
      private string aP2_ParametroValor ;

      public prcgetempresaparm( )
      {
         context = new GeneXus.Application.GxContext( );
         DataStoreUtil.LoadDataStores( context);
         dsCouldAPP = context.GetDataStore("CouldAPP");
         dsDefault = context.GetDataStore("Default");
         // IsMain true makes cleanup close the connections this instance opened with its own
         // context.
         IsMain = true;
         context.SetDefaultTheme("Classic");
      }

      public prcgetempresaparm( IGxContext context )
      {
         this.context = context;
         // The caller's shared context stays open, because cleanup skips CloseConnections when
         // IsMain is false.
         IsMain = false;
         dsCouldAPP = context.GetDataStore("CouldAPP");
         dsDefault = context.GetDataStore("Default");
      }

      public void release( )
      {
      }

      public void execute( long aP0_empresaId ,
                           string aP1_parametroCode ,
                           out string aP2_ParametroValor )
      {
         this.AV10empresaId = aP0_empresaId;
         this.AV8parametroCode = aP1_parametroCode;
         // Reset before running, so a value left by an earlier call on this instance is not
         // returned when nothing matches.
         this.AV9ParametroValor = "" ;
         initialize();
         executePrivate();
         aP2_ParametroValor=this.AV9ParametroValor;
      }

      public string executeUdp( long aP0_empresaId ,
                                string aP1_parametroCode )
      {
         this.AV10empresaId = aP0_empresaId;
         this.AV8parametroCode = aP1_parametroCode;
         this.AV9ParametroValor = "" ;
         initialize();
         executePrivate();
         aP2_ParametroValor=this.AV9ParametroValor;
         return AV9ParametroValor ;
      }

      public void executeSubmit( long aP0_empresaId ,
                                 string aP1_parametroCode ,
                                 out string aP2_ParametroValor )
      {
         prcgetempresaparm objprcgetempresaparm;
         objprcgetempresaparm = new prcgetempresaparm();
         objprcgetempresaparm.AV10empresaId = aP0_empresaId;
         objprcgetempresaparm.AV8parametroCode = aP1_parametroCode;
         objprcgetempresaparm.AV9ParametroValor = "" ;
         objprcgetempresaparm.context.SetSubmitInitialConfig(context);
         objprcgetempresaparm.initialize();
         // The query runs later on a pool thread against the new instance. The out argument below
         // is assigned at once from this instance's field.
         ThreadPool.QueueUserWorkItem(new WaitCallback(executePrivateCatch), objprcgetempresaparm);
         aP2_ParametroValor=this.AV9ParametroValor;
      }

      private void executePrivateCatch( Object stateInfo )
      {
         try
         {
            ((prcgetempresaparm)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            // Failures on the pool thread are written to the event log and then rethrown.
            GXUtil.SaveToEventLog("Design", e);
            throw ;
         }
      }

      private void executePrivate( )
      {
         AV13GXLvl2 = 0;
         /* Using cursor P005I2 */
         pr_default.execute(0, new Object[] {AV10empresaId, AV8parametroCode});
         // The loop runs while the status is not 101, the end-of-data status. The break ends it
         // after the first row, so only one value is taken in ORDER BY order even if several rows
         // match.
         while ( (pr_default.getStatus(0) != 101) )
         {
            A410EmpresaParametroCode = P005I2_A410EmpresaParametroCode[0];
            A1EmpresaId = P005I2_A1EmpresaId[0];
            A411EmpresaParametroValor = P005I2_A411EmpresaParametroValor[0];
            AV13GXLvl2 = 1;
            AV9ParametroValor = A411EmpresaParametroValor;
            /* Exit For each command. Update data (if necessary), close cursors & exit. */
            break;
         }
         pr_default.close(0);
         if ( AV13GXLvl2 == 0 )
         {
            // An empty string tells the caller that the company has no parameter with that code.
            AV9ParametroValor = "";
         }
         cleanup();
      }

      public void cleanup( )
      {
         CloseOpenCursors();
         if ( IsMain )
         {
            context.CloseConnections();
         }
         exitApplication();
      }

      protected void CloseOpenCursors( )
      {
      }

   }

}
