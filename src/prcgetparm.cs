/*
 * Looks up one row of the Parametros table by its code and returns its value. The procedure binds
 * the code as the single parameter of cursor 0, takes the first row returned, and copies its value
 * to the out argument. When no row matches, the result stays the empty string it starts as. The
 * helper defines the query and maps its two columns, code then value, into the buffers the
 * procedure registers.
 */
namespace GeneXus.Programs {
   using System;
   using System.Data;
   using GeneXus.Data;
   using GeneXus.Data.NTier;
   using GeneXus.Data.NTier.ADO;
   using GeneXus.Procedure;
   using GeneXus.Utils;
   /// <summary>
   /// Cursor definitions for reading one general parameter by code.
   /// </summary>
   public class prcgetparm__default : DataStoreHelperBase, IDataStoreHelper
   {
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
            Object[] prmP005J2;
            prmP005J2 = new Object[] {
            new Object[] {"@AV8parametroCode",SqlDbType.VarChar,40,0}
            };
            // NOLOCK reads without taking shared locks, so it can return a value written by a
            // transaction that has not yet committed.
            def= new CursorDef[] {
                new CursorDef("P005J2", "SELECT [ParametroCode], [ParametroValor] FROM [Parametros] WITH (NOLOCK) WHERE [ParametroCode] = @AV8parametroCode ORDER BY [ParametroCode] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP005J2,1,GxCacheFrequency.OFF ,false,true )
            };
         }
      }

      public void getResults( int cursor ,
                              IFieldGetter rslt ,
                              Object[] buf )
      {
         switch ( cursor )
         {
               // Column 1 is the code and column 2 the value, in the order of the SELECT list.
               case 0 :
                  ((string[]) buf[0])[0] = rslt.getVarchar(1);
                  ((string[]) buf[1])[0] = rslt.getVarchar(2);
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
                  // Only the code is bound, declared as VarChar of 40.
                  stmt.SetParameter(1, (string)parms[0]);
                  break;
         }
      }

   }

   /// <summary>
   /// Returns the stored value of a general parameter, or an empty string when no row exists.
   /// </summary>
   public class prcgetparm : GXProcedure
   {
      public prcgetparm( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      public void execute( string aP0_parametroCode ,
                           out string aP1_ParametroValor )
      {
         this.AV8parametroCode = aP0_parametroCode;
         // Starts empty, so a code with no row returns the empty string.
         this.AV9ParametroValor = "" ;
         initialize();
         executePrivate();
         aP1_ParametroValor=this.AV9ParametroValor;
      }

      private void executePrivate( )
      {
         /* Using cursor P005J2 */
         pr_default.execute(0, new Object[] {AV8parametroCode});
         // Status 101 means no more rows. The break limits the body to one pass, so when several
         // rows share the code, the first one returned wins.
         while ( (pr_default.getStatus(0) != 101) )
         {
            A412ParametroCode = P005J2_A412ParametroCode[0];
            A413ParametroValor = P005J2_A413ParametroValor[0];
            AV9ParametroValor = A413ParametroValor;
            /* Exit For each command. Update data (if necessary), close cursors & exit. */
            break;
         }
         pr_default.close(0);
         cleanup();
      }

      public void cleanup( )
      {
         exitApplication();
      }

      public override void initialize( )
      {
         // One empty element each, so the buffers exist before the data store writes into them.
         P005J2_A412ParametroCode = new string[] {""} ;
         P005J2_A413ParametroValor = new string[] {""} ;
         A412ParametroCode = "";
         A413ParametroValor = "";
         pr_default = new DataStoreProvider(context, new prcgetparm__default(),
            new Object[][] {
                new Object[] {
               P005J2_A412ParametroCode, P005J2_A413ParametroValor
               }
            }
         );
         context.Gx_err = 0;
      }

      private string AV8parametroCode ;
      private string AV9ParametroValor ;
      private string A412ParametroCode ;
      private string A413ParametroValor ;
      private IDataStoreProvider pr_default ;
      private string[] P005J2_A412ParametroCode ;
      private string[] P005J2_A413ParametroValor ;
   }

}
