/*
 * Produces a customer portal link for an invoice, to be placed in the PDF and email, and returns
 * nothing usable whenever a step fails. PrepararParaPdfYCorreo checks the customer table and
 * blocks on PrepararAsync, which supplies the configured connection and company 1 to
 * PrepararEnContextoAsync. That method reads the portal key from ParametrosSistema and finds the
 * single invoice for the uuid and company. It then posts the customer id, invoice id and email to
 * the portal with the key as bearer token, and accepts the returned page_link only in the expected
 * form. Each call gets its own DiagnosticoEnlace, which logs the stage reached and the outcome
 * code.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Globalization;
using System.Net.Http.Headers;
using System.Data.Common;
using System.Data.SqlClient;
using FacturacionWindows.Infrastructure.Configuration;
using Logica;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows.PortalSync
{
    internal static class EnlaceClienteCorreoPortal
    {
        /// <summary>
        /// Always returns a string, empty instead of null, so callers can embed the result
        /// directly. It stops early when disabled, when the table lacks exactly one row or an Email
        /// column, or when the customer Id is 1.
        /// </summary>
        internal static string PrepararParaPdfYCorreo(string uuid, DataTable cliente, bool habilitado)
        {
            var diagnostico = new DiagnosticoEnlace { Etapa = "cliente" };
            try
            {
                if (!habilitado) { diagnostico.Registrar("deshabilitado"); return string.Empty; }
                if (cliente == null || cliente.Rows.Count != 1 || !cliente.Columns.Contains("Email"))
                    { diagnostico.Registrar("tabla_cliente_invalida"); return string.Empty; }
                // El cliente operativo (Id=1) nunca puede recibir una factura y queda
                // fuera incluso antes de leer su correo.
                if (cliente.Columns.Contains("Id") && Convert.ToInt32(cliente.Rows[0]["Id"]) == 1)
                    { diagnostico.Registrar("consumidor_final"); return string.Empty; }
                // Blocks the caller until the async work finishes. GetResult rethrows the original
                // exception rather than an AggregateException, and the catch below logs it; a null
                // result becomes an empty string.
                return PrepararAsync(uuid, Convert.ToString(cliente.Rows[0]["Email"]))
                    .GetAwaiter().GetResult() ?? string.Empty;
            }
            catch (Exception ex) { diagnostico.Registrar("error", ex); return string.Empty; }
        }

        /// <summary>Compatibilidad con usos que no reciben la empresa: utiliza la conexión
        /// configurada y la empresa 1 con PrepararEnContextoAsync.</summary>
        internal static Task<string> PrepararAsync(string uuid, string email)
        {
            try
            {
                // AppConfig.GetConnectionString can throw before any task exists. The catch turns
                // that into a completed null task, so awaiting callers see null rather than an
                // exception.
                return PrepararEnContextoAsync(uuid, email, AppConfig.GetConnectionString());
            }
            catch
            {
                return Task.FromResult<string>(null);
            }
        }

        /// <summary>
        /// Returns the validated link or null. Blank input returns before any connection is opened.
        /// All later failures, including timeouts, are caught and logged, so the task does not
        /// fault from them.
        /// </summary>
        internal static async Task<string> PrepararEnContextoAsync(
            string uuid, string email, string conexionCapturada, int empresaCapturada = 1,
            CancellationToken cancelacion = default(CancellationToken))
        {
            var diagnostico = new DiagnosticoEnlace { Etapa = "entrada" };
            if (string.IsNullOrWhiteSpace(uuid) || string.IsNullOrWhiteSpace(email))
                return diagnostico.Omitir("entrada_incompleta");
            // The linked source cancels when either the caller's token fires or 4 seconds pass.
            // Every SQL and HTTP step shares that one budget, and cancellation surfaces as
            // OperationCanceledException, logged as tiempo_agotado.
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancelacion))
            {
                timeout.CancelAfter(TimeSpan.FromSeconds(4));
                try
                {
                    diagnostico.Etapa = "configuracion_conexion";
                    // Se usan la conexión, la empresa y el uuid recibidos; tomar valores más
                    // recientes podría combinar un comprobante con los datos de otro.
                    string connectionString = conexionCapturada;
                    // A 2-second connect timeout keeps opening the connection from using most of
                    // the 4-second budget.
                    var builder = new SqlConnectionStringBuilder(connectionString)
                    { ConnectTimeout = 2 };
                    // These are declared outside the using block so they outlive the connection,
                    // which is closed before the HTTP call.
                    string key;
                    int client;
                    int invoice;
                    using (var connection = new SqlConnection(builder.ConnectionString))
                    {
                        diagnostico.Etapa = "abrir_sql";
                        await connection.OpenAsync(timeout.Token).ConfigureAwait(false);
                        diagnostico.Etapa = "comprobar_campo";
                        // COL_LENGTH returns NULL when the column does not exist. A schema without
                        // it ends as campo_no_instalado instead of a SQL error on the next query.
                        using (var columns = new SqlCommand(
                            @"SELECT CASE WHEN COL_LENGTH('dbo.ParametrosSistema','PortalClienteCorreoLlave') IS NULL THEN 0 ELSE 1 END", connection))
                        { columns.CommandTimeout = 2;
                          if (Convert.ToInt32(await columns.ExecuteScalarAsync(timeout.Token).ConfigureAwait(false)) != 1)
                              return diagnostico.Omitir("campo_no_instalado"); }
                        diagnostico.Etapa = "leer_clave";
                        using (var config = new SqlCommand(
                            @"SELECT PortalClienteCorreoLlave FROM dbo.ParametrosSistema WHERE IdEmpresa=@Empresa", connection))
                        { config.CommandTimeout = 2; config.Parameters.Add("@Empresa", SqlDbType.Int).Value = empresaCapturada;
                          // If there is no row or the value is NULL, Convert.ToString yields an
                          // empty string, which fails the pattern below.
                          key = Convert.ToString(await config.ExecuteScalarAsync(timeout.Token).ConfigureAwait(false));
                          // The key must be exactly 64 hex characters. The \A and \z anchors also
                          // reject a trailing newline, which $ would allow.
                          if (!Regex.IsMatch(key ?? string.Empty, @"\A[A-Fa-f0-9]{64}\z")) return diagnostico.Omitir("clave_invalida"); }
                        diagnostico.Etapa = "buscar_factura";
                        // TOP(2) lets a duplicate uuid inside the company be detected, instead of
                        // silently picking one invoice.
                        using (var document = new SqlCommand(
                            @"SELECT TOP(2) Id,IdCliente FROM dbo.FacturasVenta WHERE uuid=@Uuid AND IdEmpresa=@Empresa", connection))
                        {
                            document.CommandTimeout = 2;
                            document.Parameters.Add("@Uuid", SqlDbType.NVarChar, 256).Value = uuid;
                            document.Parameters.Add("@Empresa", SqlDbType.Int).Value = empresaCapturada;
                            using (var row = await document.ExecuteReaderAsync(timeout.Token).ConfigureAwait(false))
                            {
                                if (!await row.ReadAsync(timeout.Token).ConfigureAwait(false))
                                    return diagnostico.Omitir("factura_no_encontrada");
                                invoice = Convert.ToInt32(row["Id"]);
                                client = Convert.ToInt32(row["IdCliente"]);
                                // A second row means the uuid is ambiguous. Non-positive ids and
                                // customer 1 are rejected too, mirroring the Id=1 check done on
                                // the customer table.
                                if (await row.ReadAsync(timeout.Token).ConfigureAwait(false) ||
                                    invoice <= 0 || client <= 0 || client == 1)
                                    return diagnostico.Omitir("factura_o_cliente_invalidos");
                            }
                        }
                    }

                    diagnostico.Etapa = "solicitar_enlace";
                    // Redirects are not followed, so a 3xx response fails IsSuccessStatusCode and
                    // ends as rechazo_http. A response body larger than 8192 bytes raises an
                    // exception that lands in the catch.
                    using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
                    { Timeout = TimeSpan.FromSeconds(4), MaxResponseContentBufferSize = 8192 })
                    using (var request = new HttpRequestMessage(HttpMethod.Post, (System.Configuration.ConfigurationManager.AppSettings["PortalUrl"] ?? "https://portal.example") + "/api/customer-mail/link"))
                    {
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", key);
                        request.Content = new StringContent(JsonConvert.SerializeObject(
                            new { client_id = client, invoice_id = invoice, email = email.Trim() }), Encoding.UTF8, "application/json");
                        using (var response = await http.SendAsync(request, timeout.Token).ConfigureAwait(false))
                        {
                            // The status is recorded before the check, so the log line carries it
                            // even on rejection.
                            diagnostico.EstadoHttp = (int)response.StatusCode;
                            if (!response.IsSuccessStatusCode) return diagnostico.Omitir("rechazo_http");
                            diagnostico.Etapa = "leer_respuesta";
                            var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            // A body that is not a JSON object throws a JsonException-derived
                            // error, logged as json. A missing page_link converts to an empty
                            // string and fails the pattern below.
                            var url = Convert.ToString(JObject.Parse(body)["page_link"]);
                            diagnostico.Etapa = "validar_enlace";
                            // Only an https link to the portal's cliente page, followed by a '#'
                            // and exactly 64 hex characters, is returned. Any other value is
                            // discarded.
                            if (!Regex.IsMatch(url ?? string.Empty,
                                @"\Ahttps://portal\.example/cliente#[A-Fa-f0-9]{64}\z"))
                                return diagnostico.Omitir("enlace_invalido");
                            diagnostico.Registrar("enlace_preparado");
                            return url;
                        }
                    }
                }
                catch (Exception ex) { diagnostico.Registrar("error", ex); return null; }
            }
        }

        /// <summary>
        /// Etapa is updated before each step, so a logged failure shows where the call stopped. The
        /// stopwatch starts at construction and measures the whole call.
        /// </summary>
        private sealed class DiagnosticoEnlace
        {
            internal string Etapa;
            internal int? EstadoHttp;
            private readonly Stopwatch reloj = Stopwatch.StartNew();
            /// <summary>
            /// Logs and returns null, so it can be used directly in return statements.
            /// </summary>
            internal string Omitir(string resultado)
            {
                Registrar(resultado);
                return null;
            }
            internal void Registrar(string resultado, Exception error = null)
            {
                try
                {
                    SqlException sql = error as SqlException;
                    // Checks run in order. OperationCanceledException covers both the linked
                    // timeout and HttpClient.Timeout, since TaskCanceledException derives from it.
                    string tipo = error == null ? "ninguno" :
                        error is OperationCanceledException ? "tiempo_agotado" :
                        sql != null ? "sql" :
                        error is HttpRequestException ? "http" :
                        error is JsonException ? "json" :
                        error is FormatException ? "formato" : "otro";
                    // The line holds only the stage, outcome code, elapsed milliseconds, HTTP
                    // status, error kind and SQL error number. It never includes the uuid, email
                    // or key.
                    LogBradavel.Escribir("INFO", "PortalClienteEnlace | etapa=" + Etapa +
                        " | resultado=" + resultado + " | ms=" + reloj.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture) +
                        " | http=" + (EstadoHttp.HasValue ? EstadoHttp.Value.ToString(CultureInfo.InvariantCulture) : "-") +
                        " | error=" + tipo + " | sql=" + (sql != null ? sql.Number.ToString(CultureInfo.InvariantCulture) : "-"));
                }
                catch (Exception) { }
            }
        }
    }
}
