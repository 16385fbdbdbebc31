/*
 * Sends hand-built invoice and credit-note JSON to the provider stub and checks its replies, their
 * matching against the sent JSON and the logs tray. Factura builds a one-line invoice for a given
 * number, NumeroNuevo picks a number in the test resolution's range, and Fila makes the single
 * DataRows that ArmarJsonNotaCredito reads. The credit-note test depends on order: the invoice
 * must be accepted first, because its number, uuid and issue_date feed the note. Only the
 * out-of-range test uses a fixed number.
 */
using System;
using System.Data;
using System.Globalization;
using System.Threading;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;
using Xunit;

namespace FacturacionWindows.Tests
{
    // Envío de facturas (el de F12, Utilidadess.EnviarInformacionSoenac) y de notas crédito
    // (Utilidadess.ArmarJsonNotaCredito) y consulta de la bandeja
    // /logs (PendienteNumeroLibreService.ProveedorActual) contra el servidor SOENAC de stubs/soenac,
    // el que apunta la clave SoenacUrl del App.config de las pruebas, arrancado con el token de
    // abajo (stubs/soenac/start.sh, SOENAC_TOKEN por omisión).
    public class SoenacTests
    {
        private const string Token = "soenac-pruebas";
        private const string UrlFactura = "http://127.0.0.1:5081/api/ubl2.1/invoice";
        private static readonly DateTime Fecha = new DateTime(2026, 1, 15, 10, 20, 30);

        // Número libre en el rango de la resolución de pruebas (SETP 990000000-995000000).
        private static int NumeroNuevo()
        {
            // The milliseconds modulo 5,000,000 give 990000000 to 994999999, inside the range. The
            // value repeats about every 83 minutes, and two calls in the same millisecond return
            // the same number.
            return 990000000 + (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond % 5000000);
        }

        private static string Factura(int numero)
        {
            // The number is formatted with the invariant culture so no group separators can enter
            // the JSON. Totals are 1000 + 190 = 1190.
            return "{\"number\":" + numero.ToString(CultureInfo.InvariantCulture) + ",\"resolution_id\":1," +
                "\"environment\":{\"type_environment_id\":2},\"sync\":true,\"type_document_id\":1," +
                "\"date\":\"2026-01-15\",\"time\":\"10:20:30\"," +
                "\"customer\":{\"identification_number\":\"1020304050\",\"name\":\"Cliente de prueba\"}," +
                "\"legal_monetary_totals\":{\"line_extension_amount\":1000.00,\"tax_exclusive_amount\":1000.00,\"tax_inclusive_amount\":1190.00,\"payable_amount\":1190.00}," +
                "\"invoice_lines\":[{\"invoiced_quantity\":1,\"line_extension_amount\":1000.00,\"description\":\"Producto\"," +
                "\"tax_totals\":[{\"tax_id\":1,\"tax_amount\":190.00,\"taxable_amount\":1000.00,\"percent\":19}]}]}";
        }

        [Fact]
        public void LaConexionConSoenacSePruebaContraElServidorConfigurado()
        {
            Assert.True(new SoenacApiService().HayConexionConSoenac());
        }

        [Fact]
        public void FacturaEnviadaVuelveAceptadaConSuCufeYLaBandejaLaGuarda()
        {
            int numero = NumeroNuevo();
            string json = Factura(numero);

            var respuesta = Utilidadess.EnviarInformacionSoenac(UrlFactura, json, Token, "SETP",
                numero.ToString(CultureInfo.InvariantCulture), Fecha, true, true, false);

            Assert.True(respuesta.is_valid);
            // The uuid is expected as 96 lowercase hex characters.
            Assert.Matches("^[0-9a-f]{96}$", respuesta.uuid);
            string motivo;
            // The reply must be recognized as belonging to this prefix, number and JSON; on
            // failure, motivo explains the mismatch.
            Assert.True(CoincidenciaBorradorSoenac.Coincide(respuesta, "SETP", numero.ToString(CultureInfo.InvariantCulture), json, out motivo), motivo);

            // The tray is queried by prefix plus number, and exactly one entry is expected for a
            // fresh number.
            var bandeja = new PendienteNumeroLibreService.ProveedorActual().Consultar("SETP" + numero.ToString(CultureInfo.InvariantCulture), Token, CancellationToken.None);
            Assert.Single(bandeja);
            Assert.Equal(respuesta.uuid, bandeja[0].uuid);
            Assert.True(ConsultaLogsSoenac.EsEntradaDeEsteJson(bandeja[0], "SETP", numero, json));
        }

        [Fact]
        public void NumeroFueraDelRangoEsRechazoDefinitivoDeEsteEnvio()
        {
            // 995000001 lies just past the resolution's upper end of 995000000.
            string json = Factura(995000001);

            var respuesta = Utilidadess.EnviarInformacionSoenac(UrlFactura, json, Token, "SETP", "995000001", Fecha, true, true, false);

            Assert.False(respuesta.is_valid);
            Assert.True(FirmaRespuestaSoenac.EsRechazoDefinitivo(respuesta));
            // The rejection must be classed as final and also tied to this very send.
            Assert.True(ConsultaLogsSoenac.EsRechazoDeEsteEnvio(respuesta, "SETP", 995000001, json));
        }

        [Fact]
        public void NotaCreditoArmadaSobreLaFacturaAceptadaVuelveAceptadaConSuCude()
        {
            int numero = NumeroNuevo();
            string json = Factura(numero);
            var factura = Utilidadess.EnviarInformacionSoenac(UrlFactura, json, Token, "SETP", numero.ToString(CultureInfo.InvariantCulture), Fecha, true, true, false);
            var detalle = new DataTable();
            // The column has no type and holds DBNull, so the credit line is not tied to an
            // invoice detail line. Its value of 1190 covers the full invoice total.
            detalle.Columns.Add("IdFacturasVentaDetalle");
            detalle.Columns.Add("Valor", typeof(decimal));
            detalle.Columns.Add("Concepto");
            detalle.Rows.Add(DBNull.Value, 1190m, "Devolución");
            string nota = Utilidadess.ArmarJsonNotaCredito(
                Fila("JsonSoenac", json, "Numero", factura.number, "uuid", factura.uuid, "issue_date", factura.issue_date.Value),
                Fila("Fecha", Fecha, "Numero", numero.ToString(CultureInfo.InvariantCulture), "Observaciones", ""),
                detalle, new DataTable(), 2, "NC", Fila("IdSoftwarePOSE", ""), false, null);

            // The credit-note endpoint is the invoice URL with "invoice" replaced by
            // "credit-note".
            var respuesta = Utilidadess.EnviarInformacionSoenac(UrlFactura.Replace("invoice", "credit-note"), nota, Token, "NC",
                numero.ToString(CultureInfo.InvariantCulture), Fecha, true, true, false);

            Assert.True(respuesta.is_valid, respuesta.CuerpoRespuesta);
            // The accepted note's number is its prefix "NC" followed by the invoice number.
            Assert.Equal("NC" + numero.ToString(CultureInfo.InvariantCulture), respuesta.number);
            Assert.Matches("^[0-9a-f]{96}$", respuesta.uuid);
        }

        // Una fila con las columnas y valores dados en pares (nombre, valor).
        private static DataRow Fila(params object[] pares)
        {
            var tabla = new DataTable();
            // Each column takes its type from its value, so a null value throws here.
            for (int i = 0; i < pares.Length; i += 2) tabla.Columns.Add((string)pares[i], pares[i + 1].GetType());
            DataRow fila = tabla.NewRow();
            for (int i = 0; i < pares.Length; i += 2) fila[i / 2] = pares[i + 1];
            tabla.Rows.Add(fila);
            // The returned row is still attached to its table, so its columns can be looked up by
            // name.
            return fila;
        }
    }
}
