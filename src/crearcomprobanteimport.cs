/*
 * Inserts one imported invoice as a header and a single detail line. The procedure reads the
 * company's highest header number for today under an update lock, adds one, and inserts the header
 * with state 'PF' and then its line numbered 1. Both rows are keyed by company, today's date and
 * that number. The helper class holds the three statements, and the procedure runs them by index
 * in that order. The caller owns the transaction, so the lock and both inserts last until it
 * commits or rolls back.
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
   /// Cursor definitions for creating one imported invoice: the company's next header number for
   /// the day, the header and its one line.
   /// </summary>
   public class crearcomprobanteimport__default : DataStoreHelperBase, IDataStoreHelper
   {
      /// <summary>
      /// Static, so it is built once and shared by every instance. The index of each entry is the
      /// cursor number passed to pr_default.execute.
      /// </summary>
      private static CursorDef[] def;
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         Cursor[] cmds;
         cmds = new Cursor[3];
         // Cursor 0 is the MAX query, the only one that returns a row. Cursors 1 and 2 are the
         // header and line inserts.
         cmds[0] = new ForEachCursor(def[0]);
         cmds[1] = new UpdateCursor(def[1]);
         cmds[2] = new UpdateCursor(def[2]);
         return cmds ;
      }

      private void cursorDefinitions( )
      {
         // Filled only on the first call. Later calls reuse the same definitions.
         if ( def == null )
         {
            Object[] prmP00BX2;
            prmP00BX2 = new Object[] {
            new Object[] {"@AV8empresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@Gx_date",SqlDbType.DateTime,8,0}
            };
            Object[] prmP00BX3;
            // setParameters binds by position, not by name. These entries must stay in the same
            // order as the values the procedure passes to cursor 1, and the same holds for the
            // other two lists.
            prmP00BX3 = new Object[] {
            new Object[] {"@EmpresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@FEFechaAlta",SqlDbType.DateTime,8,0} ,
            new Object[] {"@FECabId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@FECabEstadoFactura",SqlDbType.Char,2,0} ,
            new Object[] {"@FEIDDocFchEmis",SqlDbType.DateTime,8,0} ,
            new Object[] {"@FERECRznSocRecep",SqlDbType.VarChar,150,0} ,
            new Object[] {"@FERECDirRecep",SqlDbType.VarChar,70,0} ,
            new Object[] {"@FERECCiudadRecep",SqlDbType.VarChar,30,0} ,
            new Object[] {"@FERECDeptoRecep",SqlDbType.VarChar,30,0} ,
            new Object[] {"@FERECPaisRecep",SqlDbType.VarChar,30,0} ,
            new Object[] {"@FEFacturaIdUnico",SqlDbType.VarChar,200,0} ,
            new Object[] {"@FETOTTpoMoneda",SqlDbType.Char,3,0}
            };
            Object[] prmP00BX4;
            prmP00BX4 = new Object[] {
            new Object[] {"@EmpresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@FEFechaAlta",SqlDbType.DateTime,8,0} ,
            new Object[] {"@FECabId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@DETNroLinDet",SqlDbType.SmallInt,4,0} ,
            new Object[] {"@DETCod",SqlDbType.VarChar,35,0} ,
            new Object[] {"@DETNomItem",SqlDbType.VarChar,80,0} ,
            new Object[] {"@DETCantidad",SqlDbType.Decimal,17,3} ,
            new Object[] {"@DETUniMed",SqlDbType.VarChar,3,0} ,
            new Object[] {"@DETPrecioUnitario",SqlDbType.Decimal,17,6}
            };
            // The UPDLOCK hint on the MAX query holds update locks on the rows it reads until the
            // caller's transaction ends. The two inserts carry no lock hints.
            def= new CursorDef[] {
                new CursorDef("P00BX2", "SELECT MAX([FECabId]) FROM [FEFactura] WITH (UPDLOCK) WHERE [EmpresaId] = @AV8empresaId and [FEFechaAlta] = @Gx_date ",true, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00BX2,1,GxCacheFrequency.OFF ,false,true )
               ,new CursorDef("P00BX3", "INSERT INTO [FEFactura]([EmpresaId], [FEFechaAlta], [FECabId], [FECabEstadoFactura], [FEIDDocFchEmis], [FERECRznSocRecep], [FERECDirRecep], [FERECCiudadRecep], [FERECDeptoRecep], [FERECPaisRecep], [FEFacturaIdUnico], [FETOTTpoMoneda]) VALUES(@EmpresaId, @FEFechaAlta, @FECabId, @FECabEstadoFactura, @FEIDDocFchEmis, @FERECRznSocRecep, @FERECDirRecep, @FERECCiudadRecep, @FERECDeptoRecep, @FERECPaisRecep, @FEFacturaIdUnico, @FETOTTpoMoneda)", GxErrorMask.GX_NOMASK,prmP00BX3)
               ,new CursorDef("P00BX4", "INSERT INTO [FEFacturaDetalle]([EmpresaId], [FEFechaAlta], [FECabId], [DETNroLinDet], [DETCod], [DETNomItem], [DETCantidad], [DETUniMed], [DETPrecioUnitario]) VALUES(@EmpresaId, @FEFechaAlta, @FECabId, @DETNroLinDet, @DETCod, @DETNomItem, @DETCantidad, @DETUniMed, @DETPrecioUnitario)", GxErrorMask.GX_NOMASK,prmP00BX4)
            };
         }
      }

      public void getResults( int cursor ,
                              IFieldGetter rslt ,
                              Object[] buf )
      {
         switch ( cursor )
         {
               // MAX returns a single column, written into the one-element long array the
               // procedure registered as cursor 0's buffer.
               case 0 :
                  ((long[]) buf[0])[0] = rslt.getLong(1);
                  break;
         }
      }

      public void setParameters( int cursor ,
                                 IFieldSetter stmt ,
                                 Object[] parms )
      {
         // Every value goes to the parameter of the same position.
         for ( int i = 0 ; i < parms.Length ; i++ )
         {
            // The setter counts parameters from 1, hence i+1.
            stmt.SetParameter(i+1, parms[i]);
         }
      }

   }

   /// <summary>
   /// Creates one invoice from one row of an imported spreadsheet: a header pending signature
   /// ('PF'), numbered after the company's last header of the day, and its one line. Nothing is
   /// committed here: the caller commits.
   /// </summary>
   public class crearcomprobanteimport : GXProcedure
   {
      /// <summary>
      /// dsDefault is kept so the procedure can mark FEFactura and FEFacturaDetalle as updated in
      /// the smart cache after inserting.
      /// </summary>
      public crearcomprobanteimport( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsDefault = context.GetDataStore("Default");
      }

      /// <summary>
      /// Copies the fourteen arguments into fields first. initialize then creates pr_default and
      /// sets Gx_date, and executePrivate needs both, so the order of the three steps matters.
      /// </summary>
      public void execute( long aP0_empresaId ,
                           DateTime aP1_FEIDDocFchEmis ,
                           string aP2_FERECRznSocRecep ,
                           string aP3_FERECDirRecep ,
                           string aP4_FERECCiudadRecep ,
                           string aP5_FERECDeptoRecep ,
                           string aP6_FERECPaisRecep ,
                           string aP7_FEFacturaIdUnico ,
                           string aP8_FETOTTpoMoneda ,
                           string aP9_DETCod ,
                           string aP10_DETNomItem ,
                           decimal aP11_DETCantidad ,
                           string aP12_DETUniMed ,
                           decimal aP13_DETPrecioUnitario )
      {
         this.AV8empresaId = aP0_empresaId;
         this.AV9FEIDDocFchEmis = aP1_FEIDDocFchEmis;
         this.AV10FERECRznSocRecep = aP2_FERECRznSocRecep;
         this.AV11FERECDirRecep = aP3_FERECDirRecep;
         this.AV12FERECCiudadRecep = aP4_FERECCiudadRecep;
         this.AV13FERECDeptoRecep = aP5_FERECDeptoRecep;
         this.AV14FERECPaisRecep = aP6_FERECPaisRecep;
         this.AV15FEFacturaIdUnico = aP7_FEFacturaIdUnico;
         this.AV16FETOTTpoMoneda = aP8_FETOTTpoMoneda;
         this.AV17DETCod = aP9_DETCod;
         this.AV18DETNomItem = aP10_DETNomItem;
         this.AV19DETCantidad = aP11_DETCantidad;
         this.AV20DETUniMed = aP12_DETUniMed;
         this.AV21DETPrecioUnitario = aP13_DETPrecioUnitario;
         initialize();
         executePrivate();
      }

      private void executePrivate( )
      {
         /* Using cursor P00BX2 */
         pr_default.execute(0, new Object[] {AV8empresaId, Gx_date});
         // MAX gives one row, empty when the company has no header that day.
         AV22FECabId = P00BX2_A3FECabId[0]+1;
         // The header inserted next takes state 'PF'. It is keyed by today's date (Gx_date), not
         // by the emission date passed in, which only fills FEIDDocFchEmis.
         pr_default.close(0);
         /* Using cursor P00BX3 */
         pr_default.execute(1, new Object[] {AV8empresaId, Gx_date, AV22FECabId, "PF", AV9FEIDDocFchEmis, AV10FERECRznSocRecep, AV11FERECDirRecep, AV12FERECCiudadRecep, AV13FERECDeptoRecep, AV14FERECPaisRecep, AV15FEFacturaIdUnico, AV16FETOTTpoMoneda});
         pr_default.close(1);
         // The detail line inserted next reuses the header's full key and is always numbered 1, so
         // each call produces exactly one single-line invoice.
         dsDefault.SmartCacheProvider.SetUpdated("FEFactura");
         /* Using cursor P00BX4 */
         pr_default.execute(2, new Object[] {AV8empresaId, Gx_date, AV22FECabId, (short)1, AV17DETCod, AV18DETNomItem, AV19DETCantidad, AV20DETUniMed, AV21DETPrecioUnitario});
         pr_default.close(2);
         dsDefault.SmartCacheProvider.SetUpdated("FEFacturaDetalle");
         cleanup();
      }

      public void cleanup( )
      {
         exitApplication();
      }

      public override void initialize( )
      {
         // One-element buffer the data store fills for cursor 0. The array of buffer lists below
         // is indexed by cursor number, with empty lists for the two inserts.
         P00BX2_A3FECabId = new long[1] ;
         pr_default = new DataStoreProvider(context, new crearcomprobanteimport__default(),
            new Object[][] {
                new Object[] {
               P00BX2_A3FECabId
               }
               , new Object[] {
               }
               , new Object[] {
               }
            }
         );
         // Today's date, used both in the MAX search and as FEFechaAlta of the new rows, so header
         // numbers count separately for each company and day.
         Gx_date = DateTimeUtil.Today( context);
         context.Gx_err = 0;
      }

      private long AV8empresaId ;
      /// <summary>
      /// The new header number: the day's maximum plus one.
      /// </summary>
      private long AV22FECabId ;
      private decimal AV19DETCantidad ;
      private decimal AV21DETPrecioUnitario ;
      private DateTime AV9FEIDDocFchEmis ;
      private DateTime Gx_date ;
      private string AV10FERECRznSocRecep ;
      private string AV11FERECDirRecep ;
      private string AV12FERECCiudadRecep ;
      private string AV13FERECDeptoRecep ;
      private string AV14FERECPaisRecep ;
      private string AV15FEFacturaIdUnico ;
      private string AV16FETOTTpoMoneda ;
      private string AV17DETCod ;
      private string AV18DETNomItem ;
      private string AV20DETUniMed ;
      private IDataStoreProvider pr_default ;
      private long[] P00BX2_A3FECabId ;
      private IGxDataStore dsDefault ;
   }

}
