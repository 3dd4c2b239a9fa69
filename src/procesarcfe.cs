/*
 * Numbers and signs one invoice header. The procedure reads the header by its three-part key under
 * an update lock. Only when its state is 'PF' does it look up the company's certificate
 * thumbprint, load that certificate's RSA private key from the current user's store, and claim the
 * next number of an open CAE range for type 101. It then writes either 'ER' or the number with the
 * signature and 'FI'. The helper holds the six statements, addressed by index in that order, and
 * binds each cursor's values by position. The caller commits, and the output is the header's state
 * after the run.
 */
namespace GeneXus.Programs {
   using System;
   using System.Data;
   using System.Security.Cryptography;
   using System.Security.Cryptography.X509Certificates;
   using GeneXus.Data;
   using GeneXus.Data.NTier;
   using GeneXus.Data.NTier.ADO;
   using GeneXus.Procedure;
   using GeneXus.Utils;
   /// <summary>
   /// Cursor definitions for signing one invoice: its header, the company's active certificate,
   /// its CAE range for CFE type 101, and the updates of both.
   /// </summary>
   public class procesarcfe__default : DataStoreHelperBase, IDataStoreHelper
   {
      /// <summary>
      /// Static, built once and shared by all instances. Its index is the cursor number the
      /// procedure executes.
      /// </summary>
      private static CursorDef[] def;
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         Cursor[] cmds;
         cmds = new Cursor[6];
         cmds[0] = new ForEachCursor(def[0]);
         cmds[1] = new ForEachCursor(def[1]);
         cmds[2] = new ForEachCursor(def[2]);
         cmds[3] = new UpdateCursor(def[3]);
         cmds[4] = new UpdateCursor(def[4]);
         cmds[5] = new UpdateCursor(def[5]);
         return cmds ;
      }

      private void cursorDefinitions( )
      {
         if ( def == null )
         {
            Object[] prmP00BY2;
            prmP00BY2 = new Object[] {
            new Object[] {"@AV8EmpresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@AV9FEFechaAlta",SqlDbType.DateTime,8,0} ,
            new Object[] {"@AV10FECabId",SqlDbType.Decimal,18,0}
            };
            Object[] prmP00BY3;
            prmP00BY3 = new Object[] {
            new Object[] {"@AV8EmpresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@Gx_date",SqlDbType.DateTime,8,0}
            };
            Object[] prmP00BY4;
            prmP00BY4 = new Object[] {
            new Object[] {"@AV8EmpresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@Gx_date",SqlDbType.DateTime,8,0}
            };
            Object[] prmP00BY5;
            prmP00BY5 = new Object[] {
            new Object[] {"@CAEUAS",SqlDbType.Int,8,0} ,
            new Object[] {"@EmpresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@CAETCFE",SqlDbType.SmallInt,3,0} ,
            new Object[] {"@CAESerie",SqlDbType.Char,2,0} ,
            new Object[] {"@CAEDNro",SqlDbType.Int,8,0}
            };
            Object[] prmP00BY6;
            prmP00BY6 = new Object[] {
            new Object[] {"@FECabEstadoFactura",SqlDbType.Char,2,0} ,
            new Object[] {"@EmpresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@FEFechaAlta",SqlDbType.DateTime,8,0} ,
            new Object[] {"@FECabId",SqlDbType.Decimal,18,0}
            };
            Object[] prmP00BY7;
            // The SET columns come first and the key last, matching both the UPDATE text and the
            // order of values the procedure passes to cursor 5.
            prmP00BY7 = new Object[] {
            new Object[] {"@FECabEstadoFactura",SqlDbType.Char,2,0} ,
            new Object[] {"@FEIDDocTipoCFE",SqlDbType.SmallInt,3,0} ,
            new Object[] {"@FEIDDocSerie",SqlDbType.Char,2,0} ,
            new Object[] {"@FEIDDocNro",SqlDbType.Int,8,0} ,
            new Object[] {"@FECabFirma",SqlDbType.VarChar,2097152,0} ,
            new Object[] {"@EmpresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@FEFechaAlta",SqlDbType.DateTime,8,0} ,
            new Object[] {"@FECabId",SqlDbType.Decimal,18,0}
            };
            // P00BY3 accepts a certificate only if today falls between its start and end dates and
            // it is flagged as the company's and active. Ordered by start date, the
            // earliest-starting one comes first. P00BY4 accepts only type-101 ranges valid today
            // whose last used number CAEUAS is below the range end CAEHNro. Ordered by CAEFVD, the
            // range that expires first comes first. The header and range queries use UPDLOCK,
            // which holds their locks until the caller's transaction ends.
            def= new CursorDef[] {
                new CursorDef("P00BY2", "SELECT [FECabEstadoFactura], [FEIDDocFchEmis], [FERECRznSocRecep], [FETOTTpoMoneda], [FEFacturaIdUnico] FROM [FEFactura] WITH (UPDLOCK) WHERE [EmpresaId] = @AV8EmpresaId and [FEFechaAlta] = @AV9FEFechaAlta and [FECabId] = @AV10FECabId ORDER BY [EmpresaId], [FEFechaAlta], [FECabId] ",true, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00BY2,1,GxCacheFrequency.OFF ,true,true )
               ,new CursorDef("P00BY3", "SELECT [CertificadoThumbPrint] FROM [CertificadosElectronicos] WITH (NOLOCK) WHERE ([EmpresaId] = @AV8EmpresaId) AND ([CertificadoFechaFin] >= @Gx_date) AND ([CertificadoEmpresa] = 1) AND ([CertificadoActivo] = 1) AND ([CertificadoFechaInicio] <= @Gx_date) ORDER BY [EmpresaId], [CertificadoFechaInicio] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00BY3,1,GxCacheFrequency.OFF ,false,true )
               ,new CursorDef("P00BY4", "SELECT [CAEDNro], [CAEUAS], [CAESerie] FROM [CAES] WITH (UPDLOCK) WHERE ([EmpresaId] = @AV8EmpresaId and [CAETCFE] = 101 and [CAEFVD] >= @Gx_date) AND ([CAEFA] <= @Gx_date) AND ([CAEUAS] < [CAEHNro]) ORDER BY [EmpresaId], [CAETCFE], [CAEFVD] ",true, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00BY4,1,GxCacheFrequency.OFF ,true,true )
               ,new CursorDef("P00BY5", "UPDATE [CAES] SET [CAEUAS]=@CAEUAS  WHERE [EmpresaId] = @EmpresaId AND [CAETCFE] = @CAETCFE AND [CAESerie] = @CAESerie AND [CAEDNro] = @CAEDNro", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK,prmP00BY5)
               ,new CursorDef("P00BY6", "UPDATE [FEFactura] SET [FECabEstadoFactura]=@FECabEstadoFactura  WHERE [EmpresaId] = @EmpresaId AND [FEFechaAlta] = @FEFechaAlta AND [FECabId] = @FECabId", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK,prmP00BY6)
               ,new CursorDef("P00BY7", "UPDATE [FEFactura] SET [FECabEstadoFactura]=@FECabEstadoFactura, [FEIDDocTipoCFE]=@FEIDDocTipoCFE, [FEIDDocSerie]=@FEIDDocSerie, [FEIDDocNro]=@FEIDDocNro, [FECabFirma]=@FECabFirma  WHERE [EmpresaId] = @EmpresaId AND [FEFechaAlta] = @FEFechaAlta AND [FECabId] = @FECabId", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK,prmP00BY7)
            };
         }
      }

      public void getResults( int cursor ,
                              IFieldGetter rslt ,
                              Object[] buf )
      {
         switch ( cursor )
         {
               // Char columns are read with their declared widths: 2 for the state and 3 for the
               // currency.
               case 0 :
                  ((string[]) buf[0])[0] = rslt.getString(1, 2);
                  ((DateTime[]) buf[1])[0] = rslt.getGXDate(2);
                  ((string[]) buf[2])[0] = rslt.getVarchar(3);
                  ((string[]) buf[3])[0] = rslt.getString(4, 3);
                  ((string[]) buf[4])[0] = rslt.getVarchar(5);
                  break;
               case 1 :
                  ((string[]) buf[0])[0] = rslt.getVarchar(1);
                  break;
               // CAEDNro is the range start and CAEUAS the last number used, read in SELECT order.
               case 2 :
                  ((int[]) buf[0])[0] = rslt.getInt(1);
                  ((int[]) buf[1])[0] = rslt.getInt(2);
                  ((string[]) buf[2])[0] = rslt.getString(3, 2);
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
            // The setter counts from 1, hence i+1.
            stmt.SetParameter(i+1, parms[i]);
         }
      }

   }

   /// <summary>
   /// Signs one invoice pending signature ('PF'). It takes the company's active certificate from
   /// the current user's "My" store; without a usable one the invoice stays 'PF'. It then takes
   /// the next number of the company's CAE range for CFE type 101 (state 'ER' when none is left),
   /// signs "empresaId|101|serie|number|emission yyyy-MM-dd|client|currency|unique ID" (RSA,
   /// SHA-256), and stores type, serie, number and the base64 signature with state 'FI'. An
   /// invoice in another state is left as it is. The state is returned; nothing is committed.
   /// </summary>
   public class procesarcfe : GXProcedure
   {
      public procesarcfe( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsDefault = context.GetDataStore("Default");
      }

      public void execute( long aP0_EmpresaId ,
                           DateTime aP1_FEFechaAlta ,
                           long aP2_FECabId ,
                           out string aP3_FECabEstadoFactura )
      {
         this.AV8EmpresaId = aP0_EmpresaId;
         this.AV9FEFechaAlta = aP1_FEFechaAlta;
         this.AV10FECabId = aP2_FECabId;
         // Starts empty and stays empty when no header has the given key.
         this.AV11FECabEstadoFactura = "" ;
         initialize();
         executePrivate();
         aP3_FECabEstadoFactura=this.AV11FECabEstadoFactura;
      }

      private void executePrivate( )
      {
         /* Using cursor P00BY2 */
         pr_default.execute(0, new Object[] {AV8EmpresaId, AV9FEFechaAlta, AV10FECabId});
         // Status 101 means no row. The break limits the body to at most one pass.
         while ( (pr_default.getStatus(0) != 101) )
         {
            // RTrim drops trailing spaces so the comparison with 'PF' sees only the code.
            AV11FECabEstadoFactura = StringUtil.RTrim( P00BY2_A103FECabEstadoFactura[0]);
            if ( StringUtil.StrCmp(AV11FECabEstadoFactura, "PF") == 0 )
            {
               // Any other state, such as 'FI' or 'ER', is returned as read, with no certificate
               // or CAE work.
               S111 ();
            }
            /* Exit For each command. Update data (if necessary), close cursors & exit. */
            break;
         }
         // S111 has already run while cursor 0 was open, reading the header's emission date,
         // client, currency and unique ID from its buffers.
         pr_default.close(0);
         cleanup();
      }

      /// <summary>
      /// Numbers and signs the header that cursor P00BY2 has read.
      /// </summary>
      private void S111( )
      {
         AV12ThumbPrint = "";
         /* Using cursor P00BY3 */
         pr_default.execute(1, new Object[] {AV8EmpresaId, Gx_date});
         // Only the first matching row is read, the certificate with the earliest start date.
         if ( pr_default.getStatus(1) != 101 )
         {
            AV12ThumbPrint = StringUtil.Trim( P00BY3_A354CertificadoThumbPrint[0]);
         }
         pr_default.close(1);
         // The search uses the personal store of the account running the process. With validOnly
         // set to false, Find matches by thumbprint without checking the certificate's validity.
         using ( X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser) )
         {
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, AV12ThumbPrint, false);
            // GetRSAPrivateKey gives null when the certificate has no RSA private key, which then
            // counts the same as no certificate.
            AV13rsa = ( found.Count > 0 ) ? found[0].GetRSAPrivateKey() : null;
         }
         if ( AV13rsa == null )
         {
            // Nothing is written on this path: the header stays 'PF' and no CAE number is used, so
            // a later run tries again.
            return;
         }
         // 0 marks that no number has been claimed yet. It is tested after the range lookup.
         AV14FEIDDocNro = 0;
         /* Using cursor P00BY4 */
         pr_default.execute(2, new Object[] {AV8EmpresaId, Gx_date});
         // Only the first row of cursor 2 is used, the valid range that expires first.
         if ( pr_default.getStatus(2) != 101 )
         {
            AV15FEIDDocSerie = P00BY4_A143CAESerie[0];
            // When CAEUAS is 0 the range starts at CAEDNro. Otherwise the next number follows the
            // last used one. Example: range from 1001 with CAEUAS 0 gives 1001, and with CAEUAS
            // 1005 gives 1006. For a nonzero CAEUAS, the query's CAEUAS < CAEHNro keeps the result
            // at or below the range end.
            AV14FEIDDocNro = ( P00BY4_A149CAEUAS[0] == 0 ) ? P00BY4_A144CAEDNro[0] : P00BY4_A149CAEUAS[0]+1;
            /* Using cursor P00BY5 */
            pr_default.execute(3, new Object[] {AV14FEIDDocNro, AV8EmpresaId, (short)101, AV15FEIDDocSerie, P00BY4_A144CAEDNro[0]});
            // Cursor 3 has just stored the claimed number as the range's last used one, keyed by
            // the range's full key read above.
            pr_default.close(3);
            dsDefault.SmartCacheProvider.SetUpdated("CAES");
         }
         pr_default.close(2);
         if ( AV14FEIDDocNro == 0 )
         {
            // No range is open for today, so the header is marked 'ER' and nothing is signed.
            AV11FECabEstadoFactura = "ER";
            /* Using cursor P00BY6 */
            pr_default.execute(4, new Object[] {AV11FECabEstadoFactura, AV8EmpresaId, AV9FEFechaAlta, AV10FECabId});
            pr_default.close(4);
         }
         else
         {
            // Example: company 5, serie 'A', number 1006 gives "5|101|A|1006|" followed by the
            // emission date, client, currency and unique ID. The serie is trimmed; the other
            // header fields are joined as read. The date uses the invariant culture so its format
            // does not depend on the machine.
            AV16datos = String.Join("|", AV8EmpresaId, 101, StringUtil.Trim( AV15FEIDDocSerie), AV14FEIDDocNro, P00BY2_A6FEIDDocFchEmis[0].ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture), P00BY2_A7FERECRznSocRecep[0], P00BY2_A8FETOTTpoMoneda[0], P00BY2_A321FEFacturaIdUnico[0]);
            // The UTF-8 bytes of that text are signed with SHA-256 and PKCS#1 v1.5 padding. A
            // verifier must rebuild the same text byte for byte.
            AV17FECabFirma = Convert.ToBase64String( AV13rsa.SignData( System.Text.Encoding.UTF8.GetBytes( AV16datos), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            AV11FECabEstadoFactura = "FI";
            /* Using cursor P00BY7 */
            pr_default.execute(5, new Object[] {AV11FECabEstadoFactura, (short)101, AV15FEIDDocSerie, AV14FEIDDocNro, AV17FECabFirma, AV8EmpresaId, AV9FEFechaAlta, AV10FECabId});
            // The serie stored by cursor 5 is the value as read, while the signed text used its
            // trimmed form.
            pr_default.close(5);
         }
         dsDefault.SmartCacheProvider.SetUpdated("FEFactura");
      }

      public void cleanup( )
      {
         // The key is created only in S111, so it is still null here when the header was missing,
         // not 'PF' or had no usable certificate.
         AV13rsa?.Dispose();
         exitApplication();
      }

      public override void initialize( )
      {
         P00BY2_A103FECabEstadoFactura = new string[] {""} ;
         P00BY2_A6FEIDDocFchEmis = new DateTime[] {DateTime.MinValue} ;
         P00BY2_A7FERECRznSocRecep = new string[] {""} ;
         P00BY2_A8FETOTTpoMoneda = new string[] {""} ;
         P00BY2_A321FEFacturaIdUnico = new string[] {""} ;
         P00BY3_A354CertificadoThumbPrint = new string[] {""} ;
         // One-element buffers for cursor 2's columns. The buffer lists below are indexed by
         // cursor number, with empty lists for the three updates.
         P00BY4_A144CAEDNro = new int[1] ;
         P00BY4_A149CAEUAS = new int[1] ;
         P00BY4_A143CAESerie = new string[] {""} ;
         AV12ThumbPrint = "";
         AV15FEIDDocSerie = "";
         AV16datos = "";
         AV17FECabFirma = "";
         AV13rsa = null;
         pr_default = new DataStoreProvider(context, new procesarcfe__default(),
            new Object[][] {
                new Object[] {
               P00BY2_A103FECabEstadoFactura, P00BY2_A6FEIDDocFchEmis, P00BY2_A7FERECRznSocRecep, P00BY2_A8FETOTTpoMoneda, P00BY2_A321FEFacturaIdUnico
               }
               , new Object[] {
               P00BY3_A354CertificadoThumbPrint
               }
               , new Object[] {
               P00BY4_A144CAEDNro, P00BY4_A149CAEUAS, P00BY4_A143CAESerie
               }
               , new Object[] {
               }
               , new Object[] {
               }
               , new Object[] {
               }
            }
         );
         // Today's date decides which certificate and which CAE range count as valid.
         Gx_date = DateTimeUtil.Today( context);
         context.Gx_err = 0;
      }

      /// <summary>
      /// The claimed CFE number, 0 while none is claimed.
      /// </summary>
      private int AV14FEIDDocNro ;
      private long AV8EmpresaId ;
      private long AV10FECabId ;
      private DateTime AV9FEFechaAlta ;
      private DateTime Gx_date ;
      private string AV11FECabEstadoFactura ;
      private string AV12ThumbPrint ;
      private string AV15FEIDDocSerie ;
      private string AV16datos ;
      private string AV17FECabFirma ;
      private RSA AV13rsa ;
      private IDataStoreProvider pr_default ;
      private string[] P00BY2_A103FECabEstadoFactura ;
      private DateTime[] P00BY2_A6FEIDDocFchEmis ;
      private string[] P00BY2_A7FERECRznSocRecep ;
      private string[] P00BY2_A8FETOTTpoMoneda ;
      private string[] P00BY2_A321FEFacturaIdUnico ;
      private string[] P00BY3_A354CertificadoThumbPrint ;
      private int[] P00BY4_A144CAEDNro ;
      private int[] P00BY4_A149CAEUAS ;
      private string[] P00BY4_A143CAESerie ;
      private IGxDataStore dsDefault ;
   }

}
