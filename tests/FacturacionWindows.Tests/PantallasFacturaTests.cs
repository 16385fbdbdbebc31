/*
 * Fills typed DataSets through their generated table adapters against the test database, pointing
 * each adapter's connection at FACT_TEST_CONN or a default built for the local server. The credit
 * note test loads the company data and the note query, then renders the embedded thermal-receipt
 * report to PDF. It checks that the data and the PDF header are present. The cash-statement test
 * only checks that the procedure returns the MedioPago column.
 */
using System;
using System.Text;
using Microsoft.Reporting.WinForms;
using Xunit;

namespace FacturacionWindows.Tests
{
    // Los adaptadores tipados que usan las pantallas llenan sus tablas con los procedimientos de
    // la base (FACT_TEST_CONN, o 127.0.0.1 por omisión) y la plantilla los imprime.
    public class PantallasFacturaTests
    {
        /// <summary>
        /// An environment value, when present, takes precedence over the built connection string.
        /// </summary>
        private static string Cadena()
        {
            return Environment.GetEnvironmentVariable("FACT_TEST_CONN")
                ?? Config.ConfiguracionConexion.ConstruirConnectionString("127.0.0.1");
        }

        [Fact]
        public void NotaCreditoSeImprimeConLosDatosDeLaBase()
        {
            using (var datos = new DataSetNotasCredito())
            using (var basicos = new DataSetNotasCreditoTableAdapters.ConsultarReportesDatosBasicosTableAdapter())
            using (var nota = new DataSetNotasCreditoTableAdapters.ConsultarNotaCreditoReporteTableAdapter())
            using (var reporte = new LocalReport())
            {
                // Both adapters are pointed at the test database before any Fill, since Fill uses
                // the adapter's own connection.
                basicos.Connection.ConnectionString = Cadena();
                nota.Connection.ConnectionString = Cadena();
                basicos.Fill(datos.ConsultarReportesDatosBasicos, 1);
                // The assertions check only that columns came back, so this fill may return no
                // rows.
                nota.Fill(datos.ConsultarNotaCreditoReporte, -1);
                reporte.ReportEmbeddedResource = "FacturacionWindows.Reportes.NotasCreditoTirilla.rdlc";
                // The data source names must match the dataset names the report template expects.
                reporte.DataSources.Add(new ReportDataSource("dataSetConsultarReportesDatosBasicos", datos.ConsultarReportesDatosBasicos));
                reporte.DataSources.Add(new ReportDataSource("dataSetConsultarNotaCreditoReporte", datos.ConsultarNotaCreditoReporte));
                string mime, codificacion, extension; string[] flujos; Warning[] avisos;

                // Render returns the PDF bytes; the out values are required by the signature and
                // not checked.
                byte[] pdf = reporte.Render("PDF", null, out mime, out codificacion, out extension, out flujos, out avisos);

                Assert.True(datos.ConsultarReportesDatosBasicos.Rows.Count > 0, "sin datos de la empresa");
                Assert.True(datos.ConsultarNotaCreditoReporte.Columns.Count > 0, "el procedimiento no devolvió columnas");
                // ISO-8859-1 maps each byte to one character, so the first bytes of the PDF read
                // back unchanged as "%PDF".
                Assert.StartsWith("%PDF", Encoding.GetEncoding("iso-8859-1").GetString(pdf));
            }
        }

        [Fact]
        public void ExtractoDeCajaSeLlenaConElProcedimiento()
        {
            using (var datos = new DataSetCaja())
            using (var contado = new DataSetCajaTableAdapters.ConsultarFacturasVentaXFormaPagoExtractoContadoTableAdapter())
            {
                contado.Connection.ConnectionString = Cadena();

                // Only the payment form is given, as the integer of the Contado enum value; the
                // other filters are null.
                contado.Fill(datos.ConsultarFacturasVentaXFormaPagoExtractoContado, null,
                    Convert.ToInt32(Enumeradores.FormasPago.Contado), null, null);

                Assert.True(datos.ConsultarFacturasVentaXFormaPagoExtractoContado.Columns.Contains("MedioPago"));
            }
        }
    }
}
