/*
 * Processes one stored spreadsheet of invoice rows for a company and writes a status and error
 * message back to its file record. First, any row returned by the first query for the company
 * blocks the run with a pending-signature message. Then the record matching the company, file id
 * and key is read, its spreadsheet is opened, and S1160 walks the rows up to three times: a
 * checking pass through S121, a pass that creates one document per row, and a pass that signs them
 * through S131. Each pass runs only while the shared flag AV30ArchivoExcelOk is still 1.
 * AV32valida and AV36firma pick the pass. cleanup commits and ends every run.
 */
using System;
using System.Threading;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
using GeneXus.Office;
namespace GeneXus.Programs {
   /// <summary>
   /// Procedure object. Each run keeps all of its state in instance fields, so one instance serves
   /// one run. executeSubmit builds a fresh instance for background work for this reason.
   /// </summary>
   public class prcprocesararchivoexcel : GXProcedure
   {
      /// <summary>
      /// Standalone entry. It creates its own context and loads the data stores. Setting IsMain to
      /// true makes cleanup close the connections this instance opened.
      /// </summary>
      public prcprocesararchivoexcel( )
      {
         context = new GxContext( );
         DataStoreUtil.LoadDataStores( context);
         dsCouldAPP = context.GetDataStore("CouldAPP");
         dsDefault = context.GetDataStore("Default");
         IsMain = true;
         context.SetDefaultTheme("Classic");
      }

      /// <summary>
      /// Entry used when called from other code. It reuses the caller's context, and IsMain is
      /// false so cleanup leaves the caller's connections open.
      /// </summary>
      public prcprocesararchivoexcel( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsCouldAPP = context.GetDataStore("CouldAPP");
         dsDefault = context.GetDataStore("Default");
      }

      public void release( )
      {
      }

      /// <summary>
      /// Runs the whole process synchronously on the calling thread. initialize must come before
      /// executePrivate, because it creates pr_default and the row buffers that every query writes
      /// into.
      /// </summary>
      public void execute( long aP0_empresaId ,
                           int aP1_archivoExcelId ,
                           string aP2_ArchivoExcelClave )
      {
         this.AV9empresaId = aP0_empresaId;
         this.AV37archivoExcelId = aP1_archivoExcelId;
         this.AV8ArchivoExcelClave = aP2_ArchivoExcelClave;
         initialize();
         executePrivate();
      }

      /// <summary>
      /// Runs the process on a thread-pool thread and returns at once, so the caller gets no
      /// status. The work runs on a new instance, which copies the submit settings from this
      /// context. That way the queued run shares no fields with the calling object.
      /// </summary>
      public void executeSubmit( long aP0_empresaId ,
                                 int aP1_archivoExcelId ,
                                 string aP2_ArchivoExcelClave )
      {
         prcprocesararchivoexcel objprcprocesararchivoexcel;
         objprcprocesararchivoexcel = new prcprocesararchivoexcel();
         objprcprocesararchivoexcel.AV9empresaId = aP0_empresaId;
         objprcprocesararchivoexcel.AV37archivoExcelId = aP1_archivoExcelId;
         objprcprocesararchivoexcel.AV8ArchivoExcelClave = aP2_ArchivoExcelClave;
         objprcprocesararchivoexcel.context.SetSubmitInitialConfig(context);
         objprcprocesararchivoexcel.initialize();
         ThreadPool.QueueUserWorkItem( new WaitCallback(executePrivateCatch),objprcprocesararchivoexcel);
      }

      /// <summary>
      /// Wrapper for the queued run. Any exception is logged to the event log under "Design" and
      /// then rethrown on the pool thread.
      /// </summary>
      private void executePrivateCatch( object stateInfo )
      {
         try
         {
            ((prcprocesararchivoexcel)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog("Design", e);
            throw ;
         }
      }

      /// <summary>
      /// Main flow: pending check, record lookup, up to three passes over the sheet, then the
      /// status is written back. When no file record matches, nothing is written, but cleanup still
      /// runs.
      /// </summary>
      void executePrivate( )
      {
         // The status starts as good. Any later check can only lower it to 0; nothing in this
         // class raises it back to 1 during the run.
         AV30ArchivoExcelOk = 1;
         AV31ArchivoExcelError = "";
         /* Using cursor P00BV2 */
         pr_default.execute(0, new Object[] {AV9empresaId});
         // Loops until the cursor reports 101, which ends the rows. A single row from the first
         // query is enough to fail the whole file. Every row read writes the same message.
         while ( (pr_default.getStatus(0) != 101) )
         {
            A103FECabEstadoFactura = P00BV2_A103FECabEstadoFactura[0];
            n103FECabEstadoFactura = P00BV2_n103FECabEstadoFactura[0];
            A1EmpresaId = P00BV2_A1EmpresaId[0];
            A2FEFechaAlta = P00BV2_A2FEFechaAlta[0];
            A3FECabId = P00BV2_A3FECabId[0];
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Existen comprobantes pendientes de firma";
            pr_default.readNext(0);
         }
         pr_default.close(0);
         /* Using cursor P00BV3 */
         pr_default.execute(1, new Object[] {AV9empresaId, AV37archivoExcelId, AV8ArchivoExcelClave});
         // Only the first matching file record is handled, because the loop body ends with a
         // break.
         while ( (pr_default.getStatus(1) != 101) )
         {
            A574ArchivoExcelClave = P00BV3_A574ArchivoExcelClave[0];
            A581ArchivoExcelId = P00BV3_A581ArchivoExcelId[0];
            A1EmpresaId = P00BV3_A1EmpresaId[0];
            A577ArchivoExcelNombre = P00BV3_A577ArchivoExcelNombre[0];
            A576ArchivoExcelExtension = P00BV3_A576ArchivoExcelExtension[0];
            A579ArchivoExcelOk = P00BV3_A579ArchivoExcelOk[0];
            A578ArchivoExcelError = P00BV3_A578ArchivoExcelError[0];
            A575ArchivoExcelArchivo = P00BV3_A575ArchivoExcelArchivo[0];
            System.Console.WriteLine("enfor each ");
            // If the pending check already failed, the spreadsheet is never opened. The record
            // simply gets status 0 and that message.
            if ( AV30ArchivoExcelOk == 1 )
            {
               System.Console.WriteLine("abriendo archivo");
               // Opens the document from the value stored in the record's file column. The same
               // document object is then used by all three passes.
               AV16excelDocument.Open(A575ArchivoExcelArchivo);
               // A nonzero ErrCode means the open failed. The library's description becomes both
               // the run error and the record's error, and no pass runs.
               if ( AV16excelDocument.ErrCode != 0 )
               {
                  AV30ArchivoExcelOk = 0;
                  AV31ArchivoExcelError = AV16excelDocument.ErrDescription;
                  A579ArchivoExcelOk = 0;
                  A578ArchivoExcelError = AV16excelDocument.ErrDescription;
               }
               else
               {
                  // Pass one only checks rows. No document is created while AV32valida is true.
                  AV36firma = false;
                  AV32valida = true;
                  System.Console.WriteLine("Validando filas");
                  S1160( ) ;
                  if ( returnInSub )
                  {
                     pr_default.close(1);
                     cleanup();
                     return;
                  }
                  // Documents are created only if every row passed the checks, and the capacity
                  // and certificate tests after the loop also passed.
                  if ( AV30ArchivoExcelOk == 1 )
                  {
                     AV32valida = false;
                     S1160( ) ;
                     if ( returnInSub )
                     {
                        pr_default.close(1);
                        cleanup();
                        return;
                     }
                  }
                  // Signing runs only if creation left the status at 1. With firma true and valida
                  // false, S1160 sends each row to S131.
                  if ( AV30ArchivoExcelOk == 1 )
                  {
                     AV36firma = true;
                     AV32valida = false;
                     S1160( ) ;
                     if ( returnInSub )
                     {
                        pr_default.close(1);
                        cleanup();
                        return;
                     }
                  }
               }
               // The document is closed after the passes, whether they succeeded or failed.
               AV16excelDocument.Close();
               // On failure, the record takes the run's message. On success, the error column
               // keeps the value read with the record, because A578ArchivoExcelError is not
               // changed on that path.
               if ( AV30ArchivoExcelOk == 0 )
               {
                  A579ArchivoExcelOk = 0;
                  A578ArchivoExcelError = AV31ArchivoExcelError;
               }
               else
               {
                  A579ArchivoExcelOk = 1;
               }
            }
            else
            {
               A579ArchivoExcelOk = 0;
               A578ArchivoExcelError = AV31ArchivoExcelError;
            }
            /* Using cursor P00BV4 */
            pr_default.execute(2, new Object[] {A579ArchivoExcelOk, A578ArchivoExcelError, A1EmpresaId, A581ArchivoExcelId});
            pr_default.close(2);
            dsDefault.SmartCacheProvider.SetUpdated("ArchivoExcel");
            /* Exit For each command. Update data (if necessary), close cursors & exit. */
            break;
         }
         // Reached after the single handled record, or straight away when none matched. cleanup
         // commits all changes made during the run.
         pr_default.close(1);
         cleanup();
      }

      /// <summary>
      /// Walks the sheet row by row, starting at row 2, and acts on each row by the mode flags:
      /// check, create or sign. In checking mode it also tests, after the loop, whether enough CAE
      /// numbers and an active certificate exist. The sheet is re-read on each pass, so all three
      /// passes see the same rows.
      /// </summary>
      protected void S1160( )
      {
         returnInSub = false;
         // The OFFICE parameter is read on every pass. Its trimmed value decides which date parser
         // reads column 1.
         new GeneXus.Programs.prcgetparm(context ).execute( "OFFICE", out  AV40OFFICE) ;
         AV40OFFICE = StringUtil.Trim( AV40OFFICE);
         AV17fila = 2;
         // The first iteration always runs, because the counter is 2. After that, the loop goes on
         // only while the previous row's column 7 was non-empty. So the first row with an empty
         // column 7 is read and then ends the loop, and rows below it are never seen. Example: IDs
         // in rows 2 to 5 and row 6 blank means rows 2 to 6 are read.
         while ( (AV17fila == 2) || ! String.IsNullOrEmpty(StringUtil.RTrim( AV23FEFacturaIDUnico)) )
         {
            // Stops the pass at the first failure. The remaining rows are left unchecked,
            // uncreated or unsigned.
            if ( AV30ArchivoExcelOk != 1 )
            {
               break;
            }
            System.Console.WriteLine(StringUtil.Str( AV17fila, 8, 0));
            System.Console.WriteLine(StringUtil.Trim( AV16excelDocument.get_Cells(AV17fila, 1, 1, 1).Text));
            // Only the exact value "S" selects prcstringimportafecha. Any other value, including
            // empty, uses prcstringimportafechapoi.
            if ( StringUtil.StrCmp(AV40OFFICE, "S") == 0 )
            {
               new GeneXus.Programs.prcstringimportafecha(context ).execute(  StringUtil.Trim( AV16excelDocument.get_Cells(AV17fila, 1, 1, 1).Text), out  AV15FEIDDocFchEmis) ;
            }
            else
            {
               new GeneXus.Programs.prcstringimportafechapoi(context ).execute(  StringUtil.Trim( AV16excelDocument.get_Cells(AV17fila, 1, 1, 1).Text), out  AV15FEIDDocFchEmis) ;
            }
            // Columns are read by position. Columns 2 to 6 hold the receiver's fields, 7 the
            // unique ID, 8 the currency, and 9, 10 and 12 the item code, name and unit. Columns 11
            // and 13 hold quantity and unit price, parsed as numbers with "." as the decimal
            // separator.
            AV18FERECRznSocRecep = StringUtil.Trim( AV16excelDocument.get_Cells(AV17fila, 2, 1, 1).Text);
            AV19FERECDirRecep = StringUtil.Trim( AV16excelDocument.get_Cells(AV17fila, 3, 1, 1).Text);
            AV20FERECCiudadRecep = StringUtil.Trim( AV16excelDocument.get_Cells(AV17fila, 4, 1, 1).Text);
            AV21FERECDeptoRecep = StringUtil.Trim( AV16excelDocument.get_Cells(AV17fila, 5, 1, 1).Text);
            AV22FERECPaisRecep = StringUtil.Trim( AV16excelDocument.get_Cells(AV17fila, 6, 1, 1).Text);
            AV23FEFacturaIDUnico = StringUtil.Trim( AV16excelDocument.get_Cells(AV17fila, 7, 1, 1).Text);
            AV24FETOTTpoMoneda = StringUtil.Trim( AV16excelDocument.get_Cells(AV17fila, 8, 1, 1).Text);
            AV25DETCod = StringUtil.Trim( AV16excelDocument.get_Cells(AV17fila, 9, 1, 1).Text);
            AV26DETNomItem = StringUtil.Trim( AV16excelDocument.get_Cells(AV17fila, 10, 1, 1).Text);
            AV27DETCantidad = NumberUtil.Val( AV16excelDocument.get_Cells(AV17fila, 11, 1, 1).Text, ".");
            AV28DETUniMed = StringUtil.Trim( AV16excelDocument.get_Cells(AV17fila, 12, 1, 1).Text);
            AV29DETPrecioUnitario = NumberUtil.Val( AV16excelDocument.get_Cells(AV17fila, 13, 1, 1).Text, ".");
            // A row whose column 7 is empty is read but not acted on. It is also the row that ends
            // the loop.
            if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV23FEFacturaIDUnico)) )
            {
               if ( AV32valida )
               {
                  S121( ) ;
                  if (returnInSub) return;
               }
               else
               {
                  if ( ! AV32valida && ! AV36firma )
                  {
                     AV33fecabid = 0;
                     // Creates one document per row, passing the company and every value read from
                     // that row. Its result does not change the status flag.
                     new GeneXus.Programs.crearcomprobanteimport(context ).execute(  AV9empresaId,  AV15FEIDDocFchEmis,  AV18FERECRznSocRecep,  AV19FERECDirRecep,  AV20FERECCiudadRecep,  AV21FERECDeptoRecep,  AV22FERECPaisRecep,  AV23FEFacturaIDUnico,  AV24FETOTTpoMoneda,  AV25DETCod,  AV26DETNomItem,  AV27DETCantidad,  AV28DETUniMed,  AV29DETPrecioUnitario) ;
                  }
                  else
                  {
                     if ( ! AV32valida && AV36firma )
                     {
                        S131( ) ;
                        if (returnInSub) return;
                     }
                  }
               }
            }
            AV17fila = AV17fila+1;
         }
         // Checks that run only in the checking pass. They run even if a row check already failed,
         // so their messages can replace a row error.
         if ( AV32valida )
         {
            AV38disponibles = 0;
            /* Using cursor P00BV5 */
            pr_default.execute(3, new Object[] {AV9empresaId, Gx_date});
            while ( (pr_default.getStatus(3) != 101) )
            {
               A145CAEHNro = P00BV5_A145CAEHNro[0];
               A149CAEUAS = P00BV5_A149CAEUAS[0];
               A148CAEFVD = P00BV5_A148CAEFVD[0];
               A147CAEFA = P00BV5_A147CAEFA[0];
               A142CAETCFE = P00BV5_A142CAETCFE[0];
               A1EmpresaId = P00BV5_A1EmpresaId[0];
               A144CAEDNro = P00BV5_A144CAEDNro[0];
               A141CAERucE = P00BV5_A141CAERucE[0];
               A143CAESerie = P00BV5_A143CAESerie[0];
               if ( A149CAEUAS == 0 )
               {
                  // The numbers left in a range are all of them, bounds included, while nothing
                  // has been used, and the upper bound minus the last used number afterwards.
                  // For example, a range from 1 to 100 gives 100 when unused, and 60 when the
                  // last used number is 40. The results of all ranges returned are added
                  // together.
                  AV38disponibles = AV38disponibles+A145CAEHNro-A144CAEDNro+1;
               }
               else
               {
                  // After use, the count left is the upper bound minus the last used number. For
                  // example, upper bound 500 and last used 480 leaves 20.
                  AV38disponibles = AV38disponibles+A145CAEHNro-A149CAEUAS;
               }
               pr_default.readNext(3);
            }
            pr_default.close(3);
            // The row counter has already moved past the empty row that ended the loop, so the
            // rows read are the counter less 3. For example, data in rows 2 to 11 ends with the
            // counter at 13, and 10 is compared with the total available.
            if ( AV17fila - 3 > AV38disponibles )
            {
               AV30ArchivoExcelOk = 0;
               AV31ArchivoExcelError = "No existen suficientes CAES disponibles";
            }
            // Acts as a found-flag. It becomes 1 if the certificate query returns any row for the
            // company and today's date.
            AV47GXLvl122 = 0;
            /* Using cursor P00BV6 */
            pr_default.execute(4, new Object[] {AV9empresaId, Gx_date});
            while ( (pr_default.getStatus(4) != 101) )
            {
               A346CertificadoFechaInicio = P00BV6_A346CertificadoFechaInicio[0];
               A347CertificadoFechaFin = P00BV6_A347CertificadoFechaFin[0];
               A348CertificadoActivo = P00BV6_A348CertificadoActivo[0];
               A488CertificadoEmpresa = P00BV6_A488CertificadoEmpresa[0];
               n488CertificadoEmpresa = P00BV6_n488CertificadoEmpresa[0];
               A1EmpresaId = P00BV6_A1EmpresaId[0];
               A354CertificadoThumbPrint = P00BV6_A354CertificadoThumbPrint[0];
               AV47GXLvl122 = 1;
               pr_default.readNext(4);
            }
            pr_default.close(4);
            // No certificate row means failure. This message replaces any earlier row or capacity
            // message.
            if ( AV47GXLvl122 == 0 )
            {
               AV30ArchivoExcelOk = 0;
               AV31ArchivoExcelError = "No existen ningùn certificado Activo para Empresa";
            }
         }
      }

      /// <summary>
      /// Signs the stored documents whose unique ID matches the current row, for the current
      /// company. procesarcfe gets each document's company, creation date and id, and returns a
      /// state code. A result of "ER" or "PF" fails the run. The loop still finishes the matching
      /// documents, and the next row is stopped by the check at the top of S1160.
      /// </summary>
      protected void S131( )
      {
         /* Using cursor P00BV7 */
         pr_default.execute(5, new Object[] {AV9empresaId, AV23FEFacturaIDUnico});
         while ( (pr_default.getStatus(5) != 101) )
         {
            A321FEFacturaIdUnico = P00BV7_A321FEFacturaIdUnico[0];
            n321FEFacturaIdUnico = P00BV7_n321FEFacturaIdUnico[0];
            A1EmpresaId = P00BV7_A1EmpresaId[0];
            A3FECabId = P00BV7_A3FECabId[0];
            A2FEFechaAlta = P00BV7_A2FEFechaAlta[0];
            new GeneXus.Programs.procesarcfe(context ).execute(  A1EmpresaId,  A2FEFechaAlta,  A3FECabId, out  AV35FECabEstadoFactura) ;
            if ( ( StringUtil.StrCmp(AV35FECabEstadoFactura, "ER") == 0 ) || ( StringUtil.StrCmp(AV35FECabEstadoFactura, "PF") == 0 ) )
            {
               AV30ArchivoExcelOk = 0;
               AV31ArchivoExcelError = "Error critico : Contactar a Soporte - Error a firmar comprobante";
            }
            pr_default.readNext(5);
         }
         pr_default.close(5);
      }

      /// <summary>
      /// Checks one row. The required-field chain and the length chain are separate, so a length
      /// failure replaces an earlier missing-field message. The exchange-rate and duplicate checks
      /// below can replace it again. The message kept is the last failing check. Example: an empty
      /// client name with a two-letter currency ends with the currency-length message.
      /// </summary>
      protected void S121( )
      {
         // A date equal to DateTime.MinValue is treated as an empty emission date.
         if ( DateTime.MinValue == AV15FEIDDocFchEmis )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Fecha Emi. Vacio";
            System.Console.WriteLine("Fecha vacia");
         }
         else if ( String.IsNullOrEmpty(StringUtil.RTrim( AV18FERECRznSocRecep)) )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Nombre Cliente Vacio";
         }
         else if ( String.IsNullOrEmpty(StringUtil.RTrim( AV22FERECPaisRecep)) )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Pais Cliente Vacio";
         }
         else if ( String.IsNullOrEmpty(StringUtil.RTrim( AV23FEFacturaIDUnico)) )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo ID Unico Vacio";
         }
         else if ( String.IsNullOrEmpty(StringUtil.RTrim( AV24FETOTTpoMoneda)) )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Moneda Vacio";
         }
         else if ( String.IsNullOrEmpty(StringUtil.RTrim( AV26DETNomItem)) )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Nombre Item Vacio";
         }
         else if ( (Decimal.Zero==AV27DETCantidad) )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Cantidad Vacio";
         }
         else if ( String.IsNullOrEmpty(StringUtil.RTrim( AV28DETUniMed)) )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Unidad Medida Vacio";
         }
         else if ( (Decimal.Zero==AV29DETPrecioUnitario) )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Precio Unitario Vacio";
         }
         if ( StringUtil.Len( AV18FERECRznSocRecep) > 150 )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Nombre Cliente mayor a 150 caracteres";
         }
         else if ( StringUtil.Len( AV19FERECDirRecep) > 70 )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Direcciòn Cliente mayor a 70 caracteres";
         }
         else if ( StringUtil.Len( AV20FERECCiudadRecep) > 30 )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Ciudad Cliente mayor a 30 caracteres";
         }
         else if ( StringUtil.Len( AV21FERECDeptoRecep) > 30 )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Departamento Cliente  mayor a 30 caracteres";
         }
         else if ( StringUtil.Len( AV22FERECPaisRecep) > 30 )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Pais Cliente  mayor a 30 caracteres";
         }
         else if ( StringUtil.Len( AV23FEFacturaIDUnico) > 200 )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo ID Unico  mayor a 200 caracteres";
         }
         else if ( StringUtil.Len( AV24FETOTTpoMoneda) != 3 )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Moneda distinto a 3 caracteres";
         }
         else if ( StringUtil.Len( AV25DETCod) > 35 )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Codigo Item  mayor a 35 caracteres";
         }
         else if ( StringUtil.Len( AV26DETNomItem) > 80 )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Nombre Item  mayor a 80 caracteres";
         }
         else if ( StringUtil.Len( AV28DETUniMed) > 3 )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Campo Unidad Medida  mayor a 3 caracteres";
         }
         System.Console.WriteLine("validando cotizacion");
         // Subtracts 86400 seconds, one day, from the emission date with its time cleared, and
         // clears the time again. A document dated on the 10th therefore searches for rates
         // between the 9th and the 10th.
         AV39CotizacionFecha = DateTimeUtil.ResetTime( DateTimeUtil.TAdd(DateTimeUtil.ResetTime( AV15FEIDDocFchEmis ), -86400));
         AV49GXLvl235 = 0;
         /* Using cursor P00BV8 */
         pr_default.execute(6, new Object[] {AV24FETOTTpoMoneda, AV39CotizacionFecha, AV15FEIDDocFchEmis});
         // Only the first returned rate is examined, because of the break. A zero or negative rate
         // fails the row, and a later row with a good rate is not looked at.
         while ( (pr_default.getStatus(6) != 101) )
         {
            A418CotizacionFechaReal = P00BV8_A418CotizacionFechaReal[0];
            A416CotizacionFecha = P00BV8_A416CotizacionFecha[0];
            A415CotizacionMoneda = P00BV8_A415CotizacionMoneda[0];
            A417CotizacionTipoCambio = P00BV8_A417CotizacionTipoCambio[0];
            AV49GXLvl235 = 1;
            if ( ! ( A417CotizacionTipoCambio > 0) )
            {
               AV30ArchivoExcelOk = 0;
               AV31ArchivoExcelError = "No existe una cotizaciòn valida para la fecha " + context.localUtil.DToC( AV15FEIDDocFchEmis, 2, "/") + " y tipo de moneda " + AV24FETOTTpoMoneda;
            }
            /* Exit For each command. Update data (if necessary), close cursors & exit. */
            break;
         }
         pr_default.close(6);
         // No rate row at all gives the same message as an invalid rate.
         if ( AV49GXLvl235 == 0 )
         {
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "No existe una cotizaciòn valida para la fecha " + context.localUtil.DToC( AV15FEIDDocFchEmis, 2, "/") + " y tipo de moneda " + AV24FETOTTpoMoneda;
         }
         /* Using cursor P00BV9 */
         pr_default.execute(7, new Object[] {AV9empresaId, AV23FEFacturaIDUnico});
         // Any stored document for this company with the same unique ID fails the row, with the ID
         // appended to the message.
         while ( (pr_default.getStatus(7) != 101) )
         {
            A321FEFacturaIdUnico = P00BV9_A321FEFacturaIdUnico[0];
            n321FEFacturaIdUnico = P00BV9_n321FEFacturaIdUnico[0];
            A1EmpresaId = P00BV9_A1EmpresaId[0];
            A2FEFechaAlta = P00BV9_A2FEFechaAlta[0];
            A3FECabId = P00BV9_A3FECabId[0];
            AV30ArchivoExcelOk = 0;
            AV31ArchivoExcelError = "Existe comprobantes con ID Repetido ya firmado" + AV23FEFacturaIDUnico;
            pr_default.readNext(7);
         }
         pr_default.close(7);
      }

      /// <summary>
      /// Every exit from the run ends here. It commits under this procedure's name and closes
      /// connections only when this instance created its own context. exitApplication runs last.
      /// </summary>
      public void cleanup( )
      {
         context.CommitDataStores("prcProcesarArchivoExcel");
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

      /// <summary>
      /// Allocates one-element buffers for each query. Each query writes its current row into
      /// element 0, and the loops copy that element into the A-prefixed fields. The arrays passed
      /// to pr_default are in query order 0 to 7. Query 2 gets an empty array, since nothing is
      /// read back from it.
      /// </summary>
      public override void initialize( )
      {
         AV31ArchivoExcelError = "";
         P00BV2_A103FECabEstadoFactura = new string[] {""} ;
         P00BV2_n103FECabEstadoFactura = new bool[] {false} ;
         P00BV2_A1EmpresaId = new long[1] ;
         P00BV2_A2FEFechaAlta = new DateTime[] {DateTime.MinValue} ;
         P00BV2_A3FECabId = new long[1] ;
         A103FECabEstadoFactura = "";
         A2FEFechaAlta = DateTime.MinValue;
         P00BV3_A574ArchivoExcelClave = new string[] {""} ;
         P00BV3_A581ArchivoExcelId = new int[1] ;
         P00BV3_A1EmpresaId = new long[1] ;
         P00BV3_A577ArchivoExcelNombre = new string[] {""} ;
         P00BV3_A576ArchivoExcelExtension = new string[] {""} ;
         P00BV3_A579ArchivoExcelOk = new short[1] ;
         P00BV3_A578ArchivoExcelError = new string[] {""} ;
         P00BV3_A575ArchivoExcelArchivo = new string[] {""} ;
         A574ArchivoExcelClave = "";
         A577ArchivoExcelNombre = "";
         A576ArchivoExcelExtension = "";
         A578ArchivoExcelError = "";
         A575ArchivoExcelArchivo = "";
         AV16excelDocument = new ExcelDocumentI();
         AV40OFFICE = "";
         AV23FEFacturaIDUnico = "";
         AV15FEIDDocFchEmis = DateTime.MinValue;
         AV18FERECRznSocRecep = "";
         AV19FERECDirRecep = "";
         AV20FERECCiudadRecep = "";
         AV21FERECDeptoRecep = "";
         AV22FERECPaisRecep = "";
         AV24FETOTTpoMoneda = "";
         AV25DETCod = "";
         AV26DETNomItem = "";
         AV28DETUniMed = "";
         Gx_date = DateTime.MinValue;
         P00BV5_A145CAEHNro = new int[1] ;
         P00BV5_A149CAEUAS = new int[1] ;
         P00BV5_A148CAEFVD = new DateTime[] {DateTime.MinValue} ;
         P00BV5_A147CAEFA = new DateTime[] {DateTime.MinValue} ;
         P00BV5_A142CAETCFE = new short[1] ;
         P00BV5_A1EmpresaId = new long[1] ;
         P00BV5_A144CAEDNro = new int[1] ;
         P00BV5_A141CAERucE = new long[1] ;
         P00BV5_A143CAESerie = new string[] {""} ;
         A148CAEFVD = DateTime.MinValue;
         A147CAEFA = DateTime.MinValue;
         A143CAESerie = "";
         P00BV6_A346CertificadoFechaInicio = new DateTime[] {DateTime.MinValue} ;
         P00BV6_A347CertificadoFechaFin = new DateTime[] {DateTime.MinValue} ;
         P00BV6_A348CertificadoActivo = new short[1] ;
         P00BV6_A488CertificadoEmpresa = new short[1] ;
         P00BV6_n488CertificadoEmpresa = new bool[] {false} ;
         P00BV6_A1EmpresaId = new long[1] ;
         P00BV6_A354CertificadoThumbPrint = new string[] {""} ;
         A346CertificadoFechaInicio = DateTime.MinValue;
         A347CertificadoFechaFin = DateTime.MinValue;
         A354CertificadoThumbPrint = "";
         P00BV7_A321FEFacturaIdUnico = new string[] {""} ;
         P00BV7_n321FEFacturaIdUnico = new bool[] {false} ;
         P00BV7_A1EmpresaId = new long[1] ;
         P00BV7_A3FECabId = new long[1] ;
         P00BV7_A2FEFechaAlta = new DateTime[] {DateTime.MinValue} ;
         A321FEFacturaIdUnico = "";
         AV35FECabEstadoFactura = "";
         AV39CotizacionFecha = DateTime.MinValue;
         P00BV8_A418CotizacionFechaReal = new DateTime[] {DateTime.MinValue} ;
         P00BV8_A416CotizacionFecha = new DateTime[] {DateTime.MinValue} ;
         P00BV8_A415CotizacionMoneda = new string[] {""} ;
         P00BV8_A417CotizacionTipoCambio = new decimal[1] ;
         A418CotizacionFechaReal = DateTime.MinValue;
         A416CotizacionFecha = DateTime.MinValue;
         A415CotizacionMoneda = "";
         P00BV9_A321FEFacturaIdUnico = new string[] {""} ;
         P00BV9_n321FEFacturaIdUnico = new bool[] {false} ;
         P00BV9_A1EmpresaId = new long[1] ;
         P00BV9_A2FEFechaAlta = new DateTime[] {DateTime.MinValue} ;
         P00BV9_A3FECabId = new long[1] ;
         pr_default = new DataStoreProvider(context, new prcprocesararchivoexcel__default(),
            new Object[][]
            {
                new Object[] {
               P00BV2_A103FECabEstadoFactura, P00BV2_n103FECabEstadoFactura, P00BV2_A1EmpresaId, P00BV2_A2FEFechaAlta, P00BV2_A3FECabId
               }
               , new Object[] {
               P00BV3_A574ArchivoExcelClave, P00BV3_A581ArchivoExcelId, P00BV3_A1EmpresaId, P00BV3_A577ArchivoExcelNombre, P00BV3_A576ArchivoExcelExtension, P00BV3_A579ArchivoExcelOk, P00BV3_A578ArchivoExcelError, P00BV3_A575ArchivoExcelArchivo
               }
               , new Object[] {
               }
               , new Object[] {
               P00BV5_A145CAEHNro, P00BV5_A149CAEUAS, P00BV5_A148CAEFVD, P00BV5_A147CAEFA, P00BV5_A142CAETCFE, P00BV5_A1EmpresaId, P00BV5_A144CAEDNro, P00BV5_A141CAERucE, P00BV5_A143CAESerie
               }
               , new Object[] {
               P00BV6_A346CertificadoFechaInicio, P00BV6_A347CertificadoFechaFin, P00BV6_A348CertificadoActivo, P00BV6_A488CertificadoEmpresa, P00BV6_n488CertificadoEmpresa, P00BV6_A1EmpresaId, P00BV6_A354CertificadoThumbPrint
               }
               , new Object[] {
               P00BV7_A321FEFacturaIdUnico, P00BV7_n321FEFacturaIdUnico, P00BV7_A1EmpresaId, P00BV7_A3FECabId, P00BV7_A2FEFechaAlta
               }
               , new Object[] {
               P00BV8_A418CotizacionFechaReal, P00BV8_A416CotizacionFecha, P00BV8_A415CotizacionMoneda, P00BV8_A417CotizacionTipoCambio
               }
               , new Object[] {
               P00BV9_A321FEFacturaIdUnico, P00BV9_n321FEFacturaIdUnico, P00BV9_A1EmpresaId, P00BV9_A2FEFechaAlta, P00BV9_A3FECabId
               }
            }
         );
         // Today's date, taken from the context. The CAE range query and the certificate query
         // both filter by it.
         Gx_date = DateTimeUtil.Today( context);
         context.Gx_err = 0;
      }

      /// <summary>
      /// Shared status of the run: 1 while everything has passed, 0 after any failure. Every pass
      /// and check reads it, and only failures write it after the start.
      /// </summary>
      private short AV30ArchivoExcelOk ;
      private short A579ArchivoExcelOk ;
      private short A142CAETCFE ;
      private short AV47GXLvl122 ;
      private short A348CertificadoActivo ;
      private short A488CertificadoEmpresa ;
      private short AV49GXLvl235 ;
      /// <summary>
      /// File id given by the caller. Together with the company and key, it selects the record to
      /// process.
      /// </summary>
      private int AV37archivoExcelId ;
      private int A581ArchivoExcelId ;
      /// <summary>
      /// Current sheet row. It ends one past the empty row that stopped the loop, which the
      /// capacity check relies on.
      /// </summary>
      private int AV17fila ;
      /// <summary>
      /// Sum of the numbers left in all returned CAE ranges. It is reset at the start of each
      /// checking pass.
      /// </summary>
      private int AV38disponibles ;
      private int A145CAEHNro ;
      private int A149CAEUAS ;
      private int A144CAEDNro ;
      private long AV9empresaId ;
      private long A1EmpresaId ;
      private long A3FECabId ;
      private long AV33fecabid ;
      private long A141CAERucE ;
      private decimal AV27DETCantidad ;
      private decimal AV29DETPrecioUnitario ;
      private decimal A417CotizacionTipoCambio ;
      private string A103FECabEstadoFactura ;
      private string AV35FECabEstadoFactura ;
      private DateTime A346CertificadoFechaInicio ;
      private DateTime A347CertificadoFechaFin ;
      private DateTime A2FEFechaAlta ;
      private DateTime AV15FEIDDocFchEmis ;
      private DateTime Gx_date ;
      private DateTime A148CAEFVD ;
      private DateTime A147CAEFA ;
      private DateTime AV39CotizacionFecha ;
      private DateTime A418CotizacionFechaReal ;
      private DateTime A416CotizacionFecha ;
      private bool n103FECabEstadoFactura ;
      /// <summary>
      /// With AV32valida, this selects the pass. Valida true means check. Both false means create.
      /// Firma true with valida false means sign.
      /// </summary>
      private bool AV36firma ;
      private bool AV32valida ;
      private bool returnInSub ;
      private bool n488CertificadoEmpresa ;
      private bool n321FEFacturaIdUnico ;
      private string AV8ArchivoExcelClave ;
      /// <summary>
      /// Message reported for the last failure. It is written to the file record when the status is
      /// 0.
      /// </summary>
      private string AV31ArchivoExcelError ;
      private string A574ArchivoExcelClave ;
      private string A577ArchivoExcelNombre ;
      private string A576ArchivoExcelExtension ;
      private string A578ArchivoExcelError ;
      private string AV40OFFICE ;
      private string AV23FEFacturaIDUnico ;
      private string AV18FERECRznSocRecep ;
      private string AV19FERECDirRecep ;
      private string AV20FERECCiudadRecep ;
      private string AV21FERECDeptoRecep ;
      private string AV22FERECPaisRecep ;
      private string AV24FETOTTpoMoneda ;
      private string AV25DETCod ;
      private string AV26DETNomItem ;
      private string AV28DETUniMed ;
      private string A143CAESerie ;
      private string A354CertificadoThumbPrint ;
      private string A321FEFacturaIdUnico ;
      private string A415CotizacionMoneda ;
      private string A575ArchivoExcelArchivo ;
      /// <summary>
      /// Runs the numbered queries. Its buffers are set up in initialize, and each cursor is closed
      /// after its loop.
      /// </summary>
      private IDataStoreProvider pr_default ;
      private string[] P00BV2_A103FECabEstadoFactura ;
      private bool[] P00BV2_n103FECabEstadoFactura ;
      private long[] P00BV2_A1EmpresaId ;
      private DateTime[] P00BV2_A2FEFechaAlta ;
      private long[] P00BV2_A3FECabId ;
      private string[] P00BV3_A574ArchivoExcelClave ;
      private int[] P00BV3_A581ArchivoExcelId ;
      private long[] P00BV3_A1EmpresaId ;
      private string[] P00BV3_A577ArchivoExcelNombre ;
      private string[] P00BV3_A576ArchivoExcelExtension ;
      private short[] P00BV3_A579ArchivoExcelOk ;
      private string[] P00BV3_A578ArchivoExcelError ;
      private string[] P00BV3_A575ArchivoExcelArchivo ;
      private int[] P00BV5_A145CAEHNro ;
      private int[] P00BV5_A149CAEUAS ;
      private DateTime[] P00BV5_A148CAEFVD ;
      private DateTime[] P00BV5_A147CAEFA ;
      private short[] P00BV5_A142CAETCFE ;
      private long[] P00BV5_A1EmpresaId ;
      private int[] P00BV5_A144CAEDNro ;
      private long[] P00BV5_A141CAERucE ;
      private string[] P00BV5_A143CAESerie ;
      private DateTime[] P00BV6_A346CertificadoFechaInicio ;
      private DateTime[] P00BV6_A347CertificadoFechaFin ;
      private short[] P00BV6_A348CertificadoActivo ;
      private short[] P00BV6_A488CertificadoEmpresa ;
      private bool[] P00BV6_n488CertificadoEmpresa ;
      private long[] P00BV6_A1EmpresaId ;
      private string[] P00BV6_A354CertificadoThumbPrint ;
      private string[] P00BV7_A321FEFacturaIdUnico ;
      private bool[] P00BV7_n321FEFacturaIdUnico ;
      private long[] P00BV7_A1EmpresaId ;
      private long[] P00BV7_A3FECabId ;
      private DateTime[] P00BV7_A2FEFechaAlta ;
      private DateTime[] P00BV8_A418CotizacionFechaReal ;
      private DateTime[] P00BV8_A416CotizacionFecha ;
      private string[] P00BV8_A415CotizacionMoneda ;
      private decimal[] P00BV8_A417CotizacionTipoCambio ;
      private string[] P00BV9_A321FEFacturaIdUnico ;
      private bool[] P00BV9_n321FEFacturaIdUnico ;
      private long[] P00BV9_A1EmpresaId ;
      private DateTime[] P00BV9_A2FEFechaAlta ;
      private long[] P00BV9_A3FECabId ;
      private IGxDataStore dsCouldAPP ;
      private IGxDataStore dsDefault ;
      /// <summary>
      /// Spreadsheet reader. It is opened once per run and read again by each pass of S1160.
      /// </summary>
      private ExcelDocumentI AV16excelDocument ;
   }

}
