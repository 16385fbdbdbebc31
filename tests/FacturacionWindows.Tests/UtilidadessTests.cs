/*
 * Tests two helpers: a gross-value calculation checked against fixed figures, and a send method
 * run against a local HTTP listener. The second test reserves a free loopback port, serves exactly
 * two requests on a background task, and checks how an acceptance and a 422 are classified.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using FacturacionWindows.Utilidades;
using Xunit;

namespace FacturacionWindows.Tests
{
    public class UtilidadessTests
    {
        [Fact]
        public void ValorBrutoQuitaLosImpuestosDelValorUnitario()
        {
            // With 2, 119 and 19 the expected 200 equals 2 × 119 / 1.19; with 1, 127, 19 and 8 the
            // expected 100 equals 127 / 1.27, rounded to two places.
            Assert.Equal(200m, FacturacionWindows.Utilidadess.CalcularValorBruto(2m, 119m, 19m, 0m, 0m));
            Assert.Equal(100m, decimal.Round(FacturacionWindows.Utilidadess.CalcularValorBruto(1m, 127m, 19m, 8m, 0m), 2));
        }

        // Una aceptación con otro número no es la de este documento; un 422 vuelve como validación.
        [Fact]
        public void EnvioMarcaDesfaseYValidacion()
        {
            int puerto;
            var libre = new TcpListener(IPAddress.Loopback, 0);
            // Binding to port 0 lets the OS choose an unused port, and stopping frees it for the
            // HttpListener, which cannot pick one itself.
            libre.Start(); puerto = ((IPEndPoint)libre.LocalEndpoint).Port; libre.Stop();
            string url = "http://127.0.0.1:" + puerto + "/";
            using (var servidor = new HttpListener())
            {
                servidor.Prefixes.Add(url);
                servidor.Start();
                Task.Run(() =>
                {
                    // One request is served per send below; a third call would not be answered by
                    // this loop.
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext c = servidor.GetContext();
                        bool valida = c.Request.Url.AbsolutePath == "/ok";
                        byte[] cuerpo = Encoding.UTF8.GetBytes(valida
                            ? "{\"is_valid\":true,\"number\":\"SETP991\",\"issue_date\":\"2026-01-02\"}"
                            : "{\"message\":\"Los datos no son válidos.\",\"errors\":{\"customer.email\":[\"inválido\"]}}");
                        c.Response.StatusCode = valida ? 200 : 422;
                        c.Response.OutputStream.Write(cuerpo, 0, cuerpo.Length);
                        c.Response.Close();
                    }
                });
                // The reply reports number SETP991 while SETP and 990 are requested, so the result
                // must be invalid and marked as an offset.
                var desfase = FacturacionWindows.Utilidadess.EnviarInformacionSoenac(url + "ok", "{}", "t", "SETP", "990",
                    new DateTime(2026, 1, 2), true, true, false);
                Assert.False(desfase.is_valid);
                Assert.Equal(ClaseFallaEnvio.Desfase, desfase.ClaseFalla);
                var rechazo = FacturacionWindows.Utilidadess.EnviarInformacionSoenac(url + "mal", "{}", "t", "SETP", "990",
                    new DateTime(2026, 1, 2), true, true, false);
                Assert.Equal(422, rechazo.CodigoHttp);
                Assert.Equal(ClaseFallaEnvio.ValidacionSoenac, rechazo.ClaseFalla);
                Assert.Contains("customer.email", rechazo.errors_messages[0].ToString());
            }
        }
    }
}
