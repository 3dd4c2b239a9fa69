/*
 * Supplies eight SQL statements, their parameter bindings and their column mappings for one
 * data-store provider. The statements read a company's invoices in state 'PF', lock and then
 * update one ArchivoExcel row, and read the CAES ranges and electronic certificates valid on a
 * date. Others look up invoices by their unique id and read an exchange rate for a currency and
 * date. A cursor number is the contract between the three public methods: the same index picks the
 * statement in getCursors, the values bound in setParameters, and where result columns land in the
 * caller's buffers in getResults.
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
   public class prcprocesararchivoexcel__default : DataStoreHelperBase, IDataStoreHelper
   {
      /// <summary>
      /// Created once, on the first getCursors call, and shared by all instances. Its positions are
      /// the cursor numbers.
      /// </summary>
      private static CursorDef[] def;
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         Cursor[] cmds;
         cmds = new Cursor[8];
         cmds[0] = new ForEachCursor(def[0]);
         cmds[1] = new ForEachCursor(def[1]);
         // Slot 2 is an UpdateCursor because P00BV4 is an UPDATE that returns no rows, which is
         // also why getResults has no case 2.
         cmds[2] = new UpdateCursor(def[2]);
         cmds[3] = new ForEachCursor(def[3]);
         cmds[4] = new ForEachCursor(def[4]);
         cmds[5] = new ForEachCursor(def[5]);
         cmds[6] = new ForEachCursor(def[6]);
         cmds[7] = new ForEachCursor(def[7]);
         return cmds ;
      }

      private void cursorDefinitions( )
      {
         if ( def == null )
         {
            Object[] prmP00BV2;
            // Each descriptor gives name, SQL type, length and scale, listed in SetParameter
            // position order.
            prmP00BV2 = new Object[] {
            new Object[] {"@AV9empresaId",SqlDbType.Decimal,18,0}
            };
            // The file row is matched on company and file id and also on ArchivoExcelClave, so a
            // wrong key finds no row.
            Object[] prmP00BV3;
            prmP00BV3 = new Object[] {
            new Object[] {"@AV9empresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@AV37archivoExcelId",SqlDbType.Int,8,0} ,
            new Object[] {"@AV8ArchivoExcelClave",SqlDbType.VarChar,20,0}
            };
            Object[] prmP00BV4;
            // Ordered as the UPDATE text uses them: the two SET values first, then the two key
            // columns of the WHERE clause.
            prmP00BV4 = new Object[] {
            new Object[] {"@ArchivoExcelOk",SqlDbType.SmallInt,1,0} ,
            new Object[] {"@ArchivoExcelError",SqlDbType.VarChar,8000,0} ,
            new Object[] {"@EmpresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@ArchivoExcelId",SqlDbType.Int,8,0}
            };
            Object[] prmP00BV5;
            prmP00BV5 = new Object[] {
            new Object[] {"@AV9empresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@Gx_date",SqlDbType.DateTime,8,0}
            };
            Object[] prmP00BV6;
            prmP00BV6 = new Object[] {
            new Object[] {"@AV9empresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@Gx_date",SqlDbType.DateTime,8,0}
            };
            Object[] prmP00BV7;
            prmP00BV7 = new Object[] {
            new Object[] {"@AV9empresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@AV23FEFacturaIDUnico",SqlDbType.VarChar,200,0}
            };
            Object[] prmP00BV8;
            // Holds the currency code, the quotation date to match exactly, and the emission date
            // from which the seven-day window in P00BV8 is measured.
            prmP00BV8 = new Object[] {
            new Object[] {"@AV24FETOTTpoMoneda",SqlDbType.VarChar,3,0} ,
            new Object[] {"@AV39CotizacionFecha",SqlDbType.DateTime,8,0} ,
            new Object[] {"@AV15FEIDDocFchEmis",SqlDbType.DateTime,8,0}
            };
            Object[] prmP00BV9;
            prmP00BV9 = new Object[] {
            new Object[] {"@AV9empresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@AV23FEFacturaIDUnico",SqlDbType.VarChar,200,0}
            };
            // P00BV3 reads with UPDLOCK, so the update lock on the file row is held until the
            // transaction ends and P00BV4 can then change that row. P00BV8 keeps only rates whose
            // CotizacionFechaReal is no earlier than 86400 × -7 = -604800 seconds from the
            // emission date. For an emission date of the 10th at 00:00, the limit is the 3rd at
            // 00:00. P00BV5 and P00BV6 compare one date against both ends of a validity range.
            def= new CursorDef[] {
                new CursorDef("P00BV2", "SELECT [FECabEstadoFactura], [EmpresaId], [FEFechaAlta], [FECabId] FROM [FEFactura] WITH (NOLOCK) WHERE [EmpresaId] = @AV9empresaId and [FECabEstadoFactura] = 'PF' ORDER BY [EmpresaId], [FECabEstadoFactura] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00BV2,100, GxCacheFrequency.OFF ,false,false )
               ,new CursorDef("P00BV3", "SELECT [ArchivoExcelClave], [ArchivoExcelId], [EmpresaId], [ArchivoExcelNombre], [ArchivoExcelExtension], [ArchivoExcelOk], [ArchivoExcelError], [ArchivoExcelArchivo] FROM [ArchivoExcel] WITH (UPDLOCK) WHERE ([EmpresaId] = @AV9empresaId and [ArchivoExcelId] = @AV37archivoExcelId) AND ([ArchivoExcelClave] = @AV8ArchivoExcelClave) ORDER BY [EmpresaId], [ArchivoExcelId] ",true, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00BV3,1,GxCacheFrequency.OFF ,true,true )
               ,new CursorDef("P00BV4", "UPDATE [ArchivoExcel] SET [ArchivoExcelOk]=@ArchivoExcelOk, [ArchivoExcelError]=@ArchivoExcelError  WHERE [EmpresaId] = @EmpresaId AND [ArchivoExcelId] = @ArchivoExcelId", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK,prmP00BV4)
               ,new CursorDef("P00BV5", "SELECT [CAEHNro], [CAEUAS], [CAEFVD], [CAEFA], [CAETCFE], [EmpresaId], [CAEDNro], [CAERucE], [CAESerie] FROM [CAES] WITH (NOLOCK) WHERE ([EmpresaId] = @AV9empresaId and [CAETCFE] = 101 and [CAEFVD] >= @Gx_date) AND ([CAEFA] <= @Gx_date) AND ([CAEUAS] < [CAEHNro]) ORDER BY [EmpresaId], [CAETCFE], [CAEFVD] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00BV5,100, GxCacheFrequency.OFF ,false,false )
               ,new CursorDef("P00BV6", "SELECT [CertificadoFechaInicio], [CertificadoFechaFin], [CertificadoActivo], [CertificadoEmpresa], [EmpresaId], [CertificadoThumbPrint] FROM [CertificadosElectronicos] WITH (NOLOCK) WHERE ([EmpresaId] = @AV9empresaId) AND ([CertificadoFechaFin] >= @Gx_date) AND ([CertificadoEmpresa] = 1) AND ([CertificadoActivo] = 1) AND ([CertificadoFechaInicio] <= @Gx_date) ORDER BY [EmpresaId], [CertificadoFechaInicio] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00BV6,100, GxCacheFrequency.OFF ,false,false )
               ,new CursorDef("P00BV7", "SELECT [FEFacturaIdUnico], [EmpresaId], [FECabId], [FEFechaAlta] FROM [FEFactura] WITH (NOLOCK) WHERE ([EmpresaId] = @AV9empresaId) AND ([FEFacturaIdUnico] = @AV23FEFacturaIDUnico) ORDER BY [EmpresaId] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00BV7,100, GxCacheFrequency.OFF ,true,false )
               ,new CursorDef("P00BV8", "SELECT [CotizacionFechaReal], [CotizacionFecha], [CotizacionMoneda], [CotizacionTipoCambio] FROM [Cotizacion] WITH (NOLOCK) WHERE ([CotizacionMoneda] = @AV24FETOTTpoMoneda and [CotizacionFecha] = @AV39CotizacionFecha) AND ([CotizacionFechaReal] >= DATEADD( ss,86400 * CAST(( -7) AS decimal( 10, 5)), @AV15FEIDDocFchEmis)) ORDER BY [CotizacionMoneda], [CotizacionFecha] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00BV8,1,GxCacheFrequency.OFF ,false,true )
               ,new CursorDef("P00BV9", "SELECT [FEFacturaIdUnico], [EmpresaId], [FEFechaAlta], [FECabId] FROM [FEFactura] WITH (NOLOCK) WHERE ([EmpresaId] = @AV9empresaId) AND ([FEFacturaIdUnico] = @AV23FEFacturaIDUnico) ORDER BY [EmpresaId] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00BV9,100, GxCacheFrequency.OFF ,false,false )
            };
         }
      }

      public void getResults( int cursor ,
                              IFieldGetter rslt ,
                              Object[] buf )
      {
         switch ( cursor )
         {
               // Five buffer slots hold four columns. A null flag from wasNull(1) follows the
               // two-character state, so company, date and id each sit one slot after their column
               // number.
               case 0 :
                  ((string[]) buf[0])[0] = rslt.getString(1, 2);
                  ((bool[]) buf[1])[0] = rslt.wasNull(1);
                  ((long[]) buf[2])[0] = rslt.getLong(2);
                  ((DateTime[]) buf[3])[0] = rslt.getGXDate(3);
                  ((long[]) buf[4])[0] = rslt.getLong(4);
                  break;
               // Column 8 is read with getBLOBFile, which receives the values of columns 5 and 4,
               // the extension and name of the same row. Columns 4 and 5 are therefore read twice.
               case 1 :
                  ((string[]) buf[0])[0] = rslt.getVarchar(1);
                  ((int[]) buf[1])[0] = rslt.getInt(2);
                  ((long[]) buf[2])[0] = rslt.getLong(3);
                  ((string[]) buf[3])[0] = rslt.getVarchar(4);
                  ((string[]) buf[4])[0] = rslt.getVarchar(5);
                  ((short[]) buf[5])[0] = rslt.getShort(6);
                  ((string[]) buf[6])[0] = rslt.getVarchar(7);
                  ((string[]) buf[7])[0] = rslt.getBLOBFile(8, rslt.getVarchar(5), rslt.getVarchar(4));
                  break;
               // The nine columns map one to one onto buf[0] through buf[8] in SELECT order.
               case 3 :
                  ((int[]) buf[0])[0] = rslt.getInt(1);
                  ((int[]) buf[1])[0] = rslt.getInt(2);
                  ((DateTime[]) buf[2])[0] = rslt.getGXDate(3);
                  ((DateTime[]) buf[3])[0] = rslt.getGXDate(4);
                  ((short[]) buf[4])[0] = rslt.getShort(5);
                  ((long[]) buf[5])[0] = rslt.getLong(6);
                  ((int[]) buf[6])[0] = rslt.getInt(7);
                  ((long[]) buf[7])[0] = rslt.getLong(8);
                  ((string[]) buf[8])[0] = rslt.getVarchar(9);
                  break;
               // The two certificate dates are read with getGXDateTime rather than getGXDate. The
               // null flag for CertificadoEmpresa follows its value, which shifts company and
               // thumbprint to buf[5] and buf[6].
               case 4 :
                  ((DateTime[]) buf[0])[0] = rslt.getGXDateTime(1);
                  ((DateTime[]) buf[1])[0] = rslt.getGXDateTime(2);
                  ((short[]) buf[2])[0] = rslt.getShort(3);
                  ((short[]) buf[3])[0] = rslt.getShort(4);
                  ((bool[]) buf[4])[0] = rslt.wasNull(4);
                  ((long[]) buf[5])[0] = rslt.getLong(5);
                  ((string[]) buf[6])[0] = rslt.getVarchar(6);
                  break;
               // The null flag on FEFacturaIdUnico takes buf[1]. FECabId (a long) lands in buf[3]
               // and FEFechaAlta (a date) in buf[4].
               case 5 :
                  ((string[]) buf[0])[0] = rslt.getVarchar(1);
                  ((bool[]) buf[1])[0] = rslt.wasNull(1);
                  ((long[]) buf[2])[0] = rslt.getLong(2);
                  ((long[]) buf[3])[0] = rslt.getLong(3);
                  ((DateTime[]) buf[4])[0] = rslt.getGXDate(4);
                  break;
               // The rate in column 4 is read as a decimal. None of these four columns keeps a
               // null flag.
               case 6 :
                  ((DateTime[]) buf[0])[0] = rslt.getGXDate(1);
                  ((DateTime[]) buf[1])[0] = rslt.getGXDate(2);
                  ((string[]) buf[2])[0] = rslt.getVarchar(3);
                  ((decimal[]) buf[3])[0] = rslt.getDecimal(4);
                  break;
               // Cursor 7 has the same WHERE clause as cursor 5 but a different column order.
               // FEFechaAlta comes third and FECabId fourth, so buf[3] is a date and buf[4] a
               // long, the reverse of cursor 5.
               case 7 :
                  ((string[]) buf[0])[0] = rslt.getVarchar(1);
                  ((bool[]) buf[1])[0] = rslt.wasNull(1);
                  ((long[]) buf[2])[0] = rslt.getLong(2);
                  ((DateTime[]) buf[3])[0] = rslt.getGXDate(3);
                  ((long[]) buf[4])[0] = rslt.getLong(4);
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
                  // The company id is bound as long in every cursor that takes it, while its
                  // descriptors declare Decimal(18).
                  stmt.SetParameter(1, (long)parms[0]);
                  break;
               case 1 :
                  stmt.SetParameter(1, (long)parms[0]);
                  stmt.SetParameter(2, (int)parms[1]);
                  stmt.SetParameter(3, (string)parms[2]);
                  break;
               // Order matches prmP00BV4: ArchivoExcelOk as short, ArchivoExcelError, then
               // EmpresaId and ArchivoExcelId.
               case 2 :
                  stmt.SetParameter(1, (short)parms[0]);
                  stmt.SetParameter(2, (string)parms[1]);
                  stmt.SetParameter(3, (long)parms[2]);
                  stmt.SetParameter(4, (int)parms[3]);
                  break;
               // The one date bound at position 2 serves both comparisons in P00BV5 that name
               // @Gx_date.
               case 3 :
                  stmt.SetParameter(1, (long)parms[0]);
                  stmt.SetParameter(2, (DateTime)parms[1]);
                  break;
               // Likewise, one date bounds both ends of the certificate validity check in P00BV6.
               case 4 :
                  stmt.SetParameter(1, (long)parms[0]);
                  stmt.SetParameter(2, (DateTime)parms[1]);
                  break;
               case 5 :
                  stmt.SetParameter(1, (long)parms[0]);
                  stmt.SetParameter(2, (string)parms[1]);
                  break;
               // Binds the currency as a string, then the exact quotation date, then the emission
               // date used for the seven-day window.
               case 6 :
                  stmt.SetParameter(1, (string)parms[0]);
                  stmt.SetParameter(2, (DateTime)parms[1]);
                  stmt.SetParameter(3, (DateTime)parms[2]);
                  break;
               case 7 :
                  stmt.SetParameter(1, (long)parms[0]);
                  stmt.SetParameter(2, (string)parms[1]);
                  break;
         }
      }

   }

}
