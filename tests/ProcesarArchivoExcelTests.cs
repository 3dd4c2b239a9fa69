/*
 * Runs the Excel import end to end and checks what it stores: the upload's outcome and error, the
 * invoices and detail rows, the CAE numbers used and each RSA signature. Every test starts from
 * three unused CAE numbers, an active certificate row naming a self-signed certificate kept in the
 * user's store for the class, and a USD rate for the day before Emision. Each test then changes
 * one of these or the uploaded rows.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using NPOI.XSSF.UserModel;
using Xunit;

namespace GeneXus.Programs.Tests
{
    /// <summary>
    /// The company's signing certificate, in the current user's "My" store while the tests run.
    /// </summary>
    public sealed class Certificate : IDisposable
    {
        public readonly X509Certificate2 Value;

        public Certificate()
        {
            using RSA key = RSA.Create(2048);
            var request = new CertificateRequest("CN=Empresa de prueba", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // CreateSelfSigned keeps the private key, so the stored copy can sign; validity starts
            // a day back so it holds at once.
            Value = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(Value);
        }

        public void Dispose()
        {
            // Removes it by value so no run leaves it in the store.
            using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Remove(Value);
        }
    }

    /// <summary>
    /// xUnit builds one Certificate per class and disposes it after the last test; Database gives
    /// each test its own database.
    /// </summary>
    public class ProcesarArchivoExcelTests : Database, IClassFixture<Certificate>
    {
        /// <summary>
        /// Written as a numeric cell, read back as its number like a real date cell.
        /// </summary>
        private const double Emision = 46366; // 2026-12-10
        private readonly Certificate certificate;

        public ProcesarArchivoExcelTests(Certificate certificate)
        {
            this.certificate = certificate;
            Caes(1, 3, 0);
            Sql("INSERT INTO CertificadosElectronicos VALUES (1, @p0, '2000-01-01 00:00:00', '2999-12-31 00:00:00', 1, 1)", certificate.Value.Thumbprint);
            // One test moves this date back a day to make the rate lookup fail.
            Sql("INSERT INTO Cotizacion VALUES ('USD', '2026-12-09 00:00:00', '2026-12-09 00:00:00', 39.5)");
        }

        /// <summary>
        /// Keeps one range, desde to hasta, with usado the last number used; rows take numbers from
        /// usado + 1. Example: 1 to 10 with 7 used leaves 8, 9 and 10, so three rows fit and four
        /// do not.
        /// </summary>
        private static void Caes(int desde, int hasta, int usado)
        {
            Sql("DELETE FROM CAES");
            Sql("INSERT INTO CAES VALUES (1, 101, 'A', @p0, @p1, @p2, '2000-01-01 00:00:00', '2999-12-31 00:00:00', 210000000012)", desde, hasta, usado);
        }

        /// <summary>
        /// Each row has id F-n and currency USD; fecha may be a string to write a text date.
        /// </summary>
        private static object[] Row(int n, object fecha = null, string cliente = null) =>
            new object[] { fecha ?? Emision, cliente ?? "Cliente " + n, "Rivera 55", "Salto", "Salto", "UY", "F-" + n, "USD", "A" + n, "Horas", 3.0, "HR", 40.5 };

        private static object[][] Rows(int count) => Enumerable.Range(1, count).Select(n => Row(n)).ToArray();

        /// <summary>
        /// Stores an upload whose workbook holds a heading row and then the given rows.
        /// </summary>
        private static void Upload(object[][] rows)
        {
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Hoja1");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("Fecha");
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r + 1);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    // A double becomes a numeric cell; any other value is written as text.
                    if (rows[r][c] is double number) row.CreateCell(c).SetCellValue(number);
                    else row.CreateCell(c).SetCellValue((string)rows[r][c]);
                }
            }
            using var bytes = new MemoryStream();
            workbook.Write(bytes);
            Upload(bytes.ToArray());
        }

        /// <summary>
        /// ArchivoExcelOk starts NULL, which the executeSubmit test waits on; 1, 1 and clave are
        /// what Import passes.
        /// </summary>
        private static void Upload(byte[] file) =>
            Sql("INSERT INTO ArchivoExcel VALUES (1, 1, 'clave', 'facturas', 'xlsx', NULL, NULL, @p0)", file);

        private static (long ok, string error) Import()
        {
            new prcprocesararchivoexcel().execute(1, 1, "clave");
            return Outcome();
        }

        /// <summary>
        /// Microsoft.Data.Sqlite returns integers as Int64, hence the long casts.
        /// </summary>
        private static (long ok, string error) Outcome() =>
            ((long)Sql("SELECT ArchivoExcelOk FROM ArchivoExcel"), (string)Sql("SELECT ArchivoExcelError FROM ArchivoExcel"));

        /// <summary>
        /// FI marks a signed invoice, PF one pending signature.
        /// </summary>
        private static long Invoices(string estado) => (long)Sql("SELECT COUNT(*) FROM FEFactura WHERE FECabEstadoFactura = @p0", estado);

        /// <summary>
        /// Example: firstNumber 8 and count 3 expect F-1 to F-3 numbered 8, 9 and 10, each
        /// signature verifying with the certificate's public key, and CAEUAS at 10.
        /// </summary>
        private void AssertSigned(int count, int firstNumber)
        {
            Assert.Equal(count, Invoices("FI"));
            Assert.Equal((long)count, Sql("SELECT COUNT(*) FROM FEFacturaDetalle"));
            using RSA key = certificate.Value.GetRSAPublicKey();
            for (int n = 1; n <= count; n++)
            {
                int number = firstNumber + n - 1;
                Assert.Equal((long)number, Sql("SELECT FEIDDocNro FROM FEFactura WHERE FEFacturaIdUnico = @p0", "F-" + n));
                string firma = (string)Sql("SELECT FECabFirma FROM FEFactura WHERE FEFacturaIdUnico = @p0", "F-" + n);
                // The values 1, 101 and A from the CAES row, then number, emission date, client,
                // currency and id, joined by |; any change in fields or order breaks verification.
                byte[] data = Encoding.UTF8.GetBytes($"1|101|A|{number}|2026-12-10|Cliente {n}|USD|F-{n}");
                Assert.True(key.VerifyData(data, Convert.FromBase64String(firma), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
            Assert.Equal((long)(firstNumber + count - 1), Sql("SELECT CAEUAS FROM CAES"));
        }

        [Fact]
        public void ThreeGoodRowsAreCreatedAndSignedWithTheWholeCaeRange()
        {
            Upload(Rows(3));
            Assert.Equal((1L, ""), Import());
            AssertSigned(3, 1);
        }

        [Fact]
        public void ExecuteSubmitStoresTheSameOutcomeFromItsOwnThread()
        {
            Upload(Rows(3));
            // executeSubmit returns at once; poll every 100 ms, up to 60 s, until the outcome is
            // no longer NULL.
            new prcprocesararchivoexcel().executeSubmit(1, 1, "clave");
            var clock = Stopwatch.StartNew();
            while (Sql("SELECT ArchivoExcelOk FROM ArchivoExcel") is DBNull && clock.Elapsed.TotalSeconds < 60)
                Thread.Sleep(100);
            Assert.Equal((1L, ""), Outcome());
            AssertSigned(3, 1);
        }

        [Theory]
        [InlineData(1, 3, 0, 4, "No existen suficientes CAES disponibles")]
        [InlineData(1, 10, 7, 4, "No existen suficientes CAES disponibles")]
        [InlineData(1, 10, 7, 3, "")]
        public void TheCaeRangeMustHoldANumberForEachRow(int desde, int hasta, int usado, int rows, string error)
        {
            Caes(desde, hasta, usado);
            Upload(Rows(rows));
            Assert.Equal((error == "" ? 1L : 0L, error), Import());
            // A refused import leaves no invoice, not even for the rows that would fit.
            if (error == "") AssertSigned(rows, usado + 1);
            else Assert.Equal(0L, Sql("SELECT COUNT(*) FROM FEFactura"));
        }

        [Fact]
        public void AnInvoicePendingSignatureRefusesTheUploadBeforeTheFileIsRead()
        {
            // The upload is no workbook, so this message shows the pending check runs before the
            // file is read.
            Sql("INSERT INTO FEFactura (EmpresaId, FEFechaAlta, FECabId, FECabEstadoFactura) VALUES (1, '2026-12-01 00:00:00', 1, 'PF')");
            Upload(Encoding.UTF8.GetBytes("no es un libro"));
            Assert.Equal((0L, "Existen comprobantes pendientes de firma"), Import());
        }

        [Fact]
        public void AFileThatIsNoWorkbookStoresTheReadersDescription()
        {
            Upload(Encoding.UTF8.GetBytes("no es un libro"));
            var (ok, error) = Import();
            Assert.Equal(0L, ok);
            // The text is the reader's exception message, so only its presence is checked.
            Assert.False(string.IsNullOrEmpty(error));
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM FEFactura"));
        }

        [Theory]
        [InlineData("", "Campo Nombre Cliente Vacio")]
        [InlineData(151, "Campo Nombre Cliente mayor a 150 caracteres")]
        public void ARowWithABadClientNameCreatesNoInvoice(object cliente, string error)
        {
            object[][] rows = Rows(3);
            // 151 is one past the limit in the message; rows 1 and 3 are valid, yet none is
            // stored.
            rows[1] = Row(2, cliente: cliente as string ?? new string('x', (int)cliente));
            Upload(rows);
            Assert.Equal((0L, error), Import());
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM FEFactura"));
        }

        [Fact]
        public void ARateIsNeededForTheDayBeforeTheEmissionDate()
        {
            Sql("UPDATE Cotizacion SET CotizacionFecha = '2026-12-08 00:00:00'");
            Upload(Rows(1));
            // Emision shows as day/month/year with slashes.
            Assert.Equal((0L, "No existe una cotizaciòn valida para la fecha 10/12/2026 y tipo de moneda USD"), Import());
        }

        [Fact]
        public void AnIdAlreadyStoredForTheCompanyIsRefused()
        {
            // F-2 is already signed for company 1, so the whole upload is refused.
            Sql("INSERT INTO FEFactura (EmpresaId, FEFechaAlta, FECabId, FECabEstadoFactura, FEFacturaIdUnico) VALUES (1, '2026-12-01 00:00:00', 1, 'FI', 'F-2')");
            Upload(Rows(3));
            Assert.Equal((0L, "Existe comprobantes con ID Repetido ya firmadoF-2"), Import());
            Assert.Equal(1L, Sql("SELECT COUNT(*) FROM FEFactura"));
        }

        [Fact]
        public void AnActiveCertificateIsNeeded()
        {
            Sql("UPDATE CertificadosElectronicos SET CertificadoActivo = 0");
            Upload(Rows(1));
            Assert.Equal((0L, "No existen ningùn certificado Activo para Empresa"), Import());
        }

        [Fact]
        public void ACertificateMissingFromTheStoreLeavesTheInvoicesPendingSignature()
        {
            // Signing fails after the invoices exist: all three stay PF and CAEUAS stays 0.
            Sql("UPDATE CertificadosElectronicos SET CertificadoThumbPrint = '0000000000000000000000000000000000000000'");
            Upload(Rows(3));
            Assert.Equal((0L, "Error critico : Contactar a Soporte - Error a firmar comprobante"), Import());
            Assert.Equal(3L, Invoices("PF"));
            Assert.Equal(0L, Sql("SELECT CAEUAS FROM CAES"));
        }

        [Fact]
        public void OfficeSReadsTheEmissionDateAsDayMonthYearText()
        {
            // With OFFICE S the date column is read as day/month/year text, not a serial number.
            Sql("INSERT INTO Parametros VALUES ('OFFICE', 'S')");
            Upload(new[] { Row(1, fecha: "10/12/2026") });
            Assert.Equal((1L, ""), Import());
            Assert.Equal("2026-12-10 00:00:00", Sql("SELECT FEIDDocFchEmis FROM FEFactura"));
        }
    }
}
