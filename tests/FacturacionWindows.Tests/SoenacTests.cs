using System;
using System.Globalization;
using System.Threading;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;
using Xunit;

namespace FacturacionWindows.Tests
{
    // Envío de facturas y consulta de la bandeja /logs por el proveedor fiscal del programa
    // (PendienteNumeroLibreService.ProveedorActual), contra el servidor SOENAC de stubs/soenac
    // que apunta la clave SoenacUrl del App.config de las pruebas, arrancado con el token de abajo
    // (stubs/soenac/start.sh, SOENAC_TOKEN por omisión).
    public class SoenacTests
    {
        private const string Token = "soenac-pruebas";

        // Número libre en el rango de la resolución de pruebas (SETP 990000000-995000000).
        private static int NumeroNuevo()
        {
            return 990000000 + (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond % 5000000);
        }

        private static string Factura(int numero)
        {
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
            var proveedor = new PendienteNumeroLibreService.ProveedorActual();
            int numero = NumeroNuevo();
            string json = Factura(numero);

            var respuesta = proveedor.Enviar(json, Token, CancellationToken.None);

            Assert.True(respuesta.is_valid);
            Assert.Matches("^[0-9a-f]{96}$", respuesta.uuid);
            string motivo;
            Assert.True(CoincidenciaBorradorSoenac.Coincide(respuesta, "SETP", numero.ToString(CultureInfo.InvariantCulture), json, out motivo), motivo);

            var bandeja = proveedor.Consultar("SETP" + numero.ToString(CultureInfo.InvariantCulture), Token, CancellationToken.None);
            Assert.Single(bandeja);
            Assert.Equal(respuesta.uuid, bandeja[0].uuid);
            Assert.True(ConsultaLogsSoenac.EsEntradaDeEsteJson(bandeja[0], "SETP", numero, json));
        }

        [Fact]
        public void NumeroFueraDelRangoEsRechazoDefinitivoDeEsteEnvio()
        {
            var proveedor = new PendienteNumeroLibreService.ProveedorActual();
            string json = Factura(995000001);

            var respuesta = proveedor.Enviar(json, Token, CancellationToken.None);

            Assert.False(respuesta.is_valid);
            Assert.True(FirmaRespuestaSoenac.EsRechazoDefinitivo(respuesta));
            Assert.True(ConsultaLogsSoenac.EsRechazoDeEsteEnvio(respuesta, "SETP", 995000001, json));
        }
    }
}
