/*
 * Runs three small procedures on each test's fresh database: reading a company parameter, writing
 * a file, and checking a currency code against a domain.
 */
using System.IO;
using Xunit;

namespace GeneXus.Programs.Tests
{
    public class ProcedimientosTests : Database
    {
        [Fact]
        public void PrcgetempresaparmReadsTheCompanysValueOrNothing()
        {
            Sql("INSERT INTO EmpresaParametros VALUES (1, 'RUT', '210000000012'), (2, 'SERIE', 'B')");
            // SERIE belongs to company 2, so company 1 must get the empty string.
            new prcgetempresaparm().execute(1, "RUT", out string valor);
            Assert.Equal("210000000012", valor);
            new prcgetempresaparm().execute(1, "SERIE", out valor);
            Assert.Equal("", valor);
        }

        [Fact]
        public void PrcgrabararchivoReplacesTheFile()
        {
            // The shorter second text must replace the first, not be appended to it; success is an
            // empty description and no error.
            new prcgrabararchivo().execute("salida.xml", "<cfe>primero</cfe>", out _, out bool error);
            new prcgrabararchivo().execute("salida.xml", "<cfe/>", out string descripcion, out error);
            Assert.Equal("<cfe/>", File.ReadAllText("salida.xml"));
            Assert.Equal(("", false), (descripcion, error));
        }

        [Fact]
        public void PrcmonedavalidaRejectsOnlyCodesOutsideTheDomain()
        {
            // Only ZZZ is flagged; the domain's first value and UYU pass.
            new prcmonedavalida().execute((string)gxdomaincfe_dgi_gub_uytipmontype.getValues()[0], out bool error);
            Assert.False(error);
            new prcmonedavalida().execute("UYU", out error);
            Assert.False(error);
            new prcmonedavalida().execute("ZZZ", out error);
            Assert.True(error);
        }
    }
}
