/*
 * Reads the electronic-invoicing settings row from SQL Server, sends them by PUT to the API's
 * environment endpoint, and wraps the reply or the failure in a SoenacApiResponse. On failure,
 * ClasesFallaEnvio classifies the cause and TextosConfirmacionNumero supplies the user message. A
 * locally built technical detail then joins them, and the failure is logged. HayConexionConSoenac
 * checks reachability with a bare TCP connect and falls back to ConsultaLogsSoenac's proxy check
 * when that connect fails. FiltrarResolucionesSoportadas narrows the resolution list the API
 * returns, and the trailing classes map the JSON reply.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Dapper;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows.Services
{
    public class SoenacApiService
    {
        /// <summary>
        /// Evaluated once when the type initializes; the SoenacUrl setting replaces the default
        /// host, and the API path is appended by plain concatenation.
        /// </summary>
        private static readonly string BASE_URL = (System.Configuration.ConfigurationManager.AppSettings["SoenacUrl"] ?? "https://dacn.apifacturacionelectronica.xyz") + "/api/ubl2.1";

        /// <summary>
        /// Límite de caracteres de la respuesta del servidor que se conservan dentro del
        /// detalle técnico del error (evita reventar el popup de confirmación).
        /// </summary>
        private const int MAX_CARACTERES_RESPUESTA_EN_DETALLE = 2000;

        /// <summary>
        /// ServicePointManager.SecurityProtocol is process-wide, so each construction resets the
        /// protocols for every later HTTP connection in the process, not only for this service.
        /// </summary>
        public SoenacApiService()
        {
            // Forzar TLS 1.2 (y 1.1 / 1.0 por compatibilidad) para conectar con el nuevo API
            // Sin esto, las versiones antiguas de .NET Framework usan SSL3/TLS1.0 por defecto
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11;
        }

        /// <summary>
        /// WebClient con timeout de 3 minutos
        /// </summary>
        private class WebClientConTimeout : WebClient
        {
            /// <summary>
            /// Applied to every request the client creates, so the synchronous UploadString in
            /// SincronizarConDian gives up after this limit with a WebException instead of waiting
            /// indefinitely.
            /// </summary>
            protected override WebRequest GetWebRequest(Uri address)
            {
                var request = base.GetWebRequest(address);
                if (request != null)
                {
                    request.Timeout = 180000; // 3 minutos
                }
                return request;
            }
        }

        public ConfiguracionDian ObtenerConfiguracionDian()
        {
            using (var cn = new SqlConnection(FacturacionWindows.Infrastructure.Configuration.AppConfig.GetConnectionString()))
            {
                // Only the settings of company 1 are read; with no such row the result is null,
                // which SincronizarConDian reports as a missing token. Columns map to
                // ConfiguracionDian by name.
                return cn.QueryFirstOrDefault<ConfiguracionDian>(@"
                SELECT 
                    TokenSoenac,
                    SoftwareIdDian,
                    PinSoftwareDian,
                    CertificadoDigitalBase64,
                    CertificadoPassword
                FROM ParametrosSistema 
                WHERE IdEmpresa = 1");
            }
        }

        /// <summary>
        /// Verificación rápida de conectividad con el servicio de Soenac: un connect TCP
        /// sobre el host y puerto del API con espera máxima de 3 segundos. Si no se logra
        /// la conexión, el resultado lo decide la consulta del proxy de Windows.
        /// </summary>
        public bool HayConexionConSoenac()
        {
            try
            {
                var baseUri = new Uri(BASE_URL);
                using (var tcp = new TcpClient())
                {
                    // The port comes from the URI, so an https base without an explicit port
                    // connects to 443.
                    var intento = tcp.ConnectAsync(baseUri.Host, baseUri.Port);

                    // If the connect fails within 3 s, Wait throws an AggregateException that the
                    // catch below handles; false means it is still pending.
                    if (!intento.Wait(TimeSpan.FromSeconds(3)))
                    {
                        // Observes the exception of the abandoned connect, which may fail once the
                        // using block disposes the client, so that it does not surface later as an
                        // unobserved task exception.
                        intento.ContinueWith(t => { var _ = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
                        return ConsultaLogsSoenac.HayProxyDeWindowsPara(new Uri(BASE_URL + "/config/environment"), "HayConexionConSoenac", "sin respuesta en 3 s");
                    }

                    if (!tcp.Connected)
                    {
                        return ConsultaLogsSoenac.HayProxyDeWindowsPara(new Uri(BASE_URL + "/config/environment"), "HayConexionConSoenac", "la conexión no quedó establecida");
                    }
                }
                // True only when a TCP connection was established; no HTTP request is sent, and
                // the socket is closed immediately.
                return true;
            }
            catch (Exception ex)
            {
                // Wait wraps socket errors in an AggregateException, so the inner message is the
                // one passed to the proxy check.
                var detalle = ex is AggregateException && ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                return ConsultaLogsSoenac.HayProxyDeWindowsPara(new Uri(BASE_URL + "/config/environment"), "HayConexionConSoenac", detalle);
            }
        }

        /// <summary>
        /// Descarga las resoluciones de la DIAN
        /// </summary>
        public SoenacApiResponse<SoenacEnvironmentResponse> SincronizarConDian()
        {
            var resultado = new SoenacApiResponse<SoenacEnvironmentResponse>();
            string respuestaCruda = null;
            Exception errorCapturado = null;
            // These variables carry the failure details out of the catch blocks to the single
            // reporting block below; codigoHttp 0 means no HTTP status was received.
            var categoria = CategoriaFallaServidor.FallaLocal;
            int codigoHttp = 0;
            string cuerpoDelServidor = null;
            string motivosDescripcion = null;

            try
            {
                var config = ObtenerConfiguracionDian();
                // A missing token returns early with a message only: no DetalleTecnico and no log
                // entry.
                if (config == null || string.IsNullOrWhiteSpace(config.TokenSoenac))
                {
                    resultado.Exito = false;
                    resultado.Mensaje = "No se encontró el token de facturación electrónica en la configuración del sistema.";
                    return resultado;
                }

                // URL directa usando base URL del API Soenac
                string url = $"{BASE_URL}/config/environment";
                
                // Construir payload JSON
                var payload = new Dictionary<string, object>
                {
                    { "type_environment_id", 1 }
                };

                // Blank values are left out of the JSON instead of being sent empty; with all four
                // blank the body is {"type_environment_id":1}.
                if (!string.IsNullOrWhiteSpace(config.SoftwareIdDian)) payload["id"] = config.SoftwareIdDian;
                if (!string.IsNullOrWhiteSpace(config.PinSoftwareDian)) payload["pin"] = config.PinSoftwareDian;
                if (!string.IsNullOrWhiteSpace(config.CertificadoDigitalBase64)) payload["certificate"] = config.CertificadoDigitalBase64;
                if (!string.IsNullOrWhiteSpace(config.CertificadoPassword)) payload["password"] = config.CertificadoPassword;

                string jsonPayload = JsonConvert.SerializeObject(payload);

                using (var client = new WebClientConTimeout())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers.Add("Authorization", "Bearer " + config.TokenSoenac);
                    client.Headers.Add("Accept", "application/json");
                    client.Headers.Add("Content-Type", "application/json");

                    // Any non-success HTTP status arrives as a WebException rather than as a
                    // return value.
                    respuestaCruda = client.UploadString(url, "PUT", jsonPayload);

                    // A literal "null" body deserializes to null, which the message below reports
                    // as 0 resolutions; malformed JSON throws JsonException and is classified as
                    // unreadable.
                    var respuesta = JsonConvert.DeserializeObject<SoenacEnvironmentResponse>(respuestaCruda);
                    resultado.Exito = true;
                    resultado.Datos = respuesta;
                    resultado.Mensaje = $"Sincronización exitosa. Se obtuvieron {respuesta?.Resolutions?.Count ?? 0} resoluciones de la DIAN.";
                }
            }
            catch (WebException webEx)
            {
                errorCapturado = webEx;

                var exRespuesta = webEx.Response as HttpWebResponse;
                // Only failures that carry an HTTP response have a body and status code to read; a
                // failure to read the body is replaced by explanatory text so that the detail can
                // still be built.
                if (exRespuesta != null)
                {
                    string errorBody = "";
                    try
                    {
                        using (var reader = new StreamReader(exRespuesta.GetResponseStream()))
                        {
                            errorBody = reader.ReadToEnd();
                        }
                    }
                    catch (Exception readEx)
                    {
                        errorBody = $"(No se pudo leer el cuerpo de la respuesta: {readEx.Message})";
                    }

                    cuerpoDelServidor = errorBody;

                    // El API de Soenac devuelve un JSON descriptivo en el body de los 422
                    // (validaciones, p.ej. "El campo id es obligatorio." cuando falta el
                    // software de DIAN). Se guardan los motivos para el detalle técnico
                    // del popup.
                    if (exRespuesta.StatusCode == (HttpStatusCode)422)
                    {
                        motivosDescripcion = ConstruirMensajeError422(errorBody);
                    }

                    categoria = ClasesFallaEnvio.CategoriaDeExcepcionDeRed(webEx, out codigoHttp);
                }
                else if (webEx.Status == WebExceptionStatus.UnknownError && webEx.InnerException != null)
                {
                    categoria = ClasesFallaEnvio.CategoriaDeExcepcionDeRed(webEx.InnerException, out codigoHttp);
                }
                else
                {
                    categoria = ClasesFallaEnvio.CategoriaDeExcepcionDeRed(webEx, out codigoHttp);
                }
            }
            catch (JsonException jsonEx)
            {
                errorCapturado = jsonEx;
                categoria = CategoriaFallaServidor.Ilegible;
                cuerpoDelServidor = respuestaCruda;
            }
            catch (Exception ex)
            {
                errorCapturado = ex;
                categoria = CategoriaFallaServidor.FallaLocal;
            }

            if (errorCapturado != null)
            {
                resultado.Exito = false;
                resultado.Mensaje = TextosConfirmacionNumero.SincronizacionSinRespuesta(categoria, codigoHttp);
                resultado.DetalleTecnico = DetalleTecnicoDeFalla(categoria, codigoHttp, errorCapturado, cuerpoDelServidor, motivosDescripcion);

                var webError = errorCapturado as WebException;
                // Local failures are logged as ERROR and server or network failures as WARN; the
                // message goes through DiagnosticoReserva.Sanear before it is written.
                LogBradavel.Escribir(
                    categoria == CategoriaFallaServidor.FallaLocal ? "ERROR" : "WARN",
                    "SincronizarConDian: sin respuesta útil | categoría=" + categoria + " | http=" + codigoHttp
                    + " | web=" + (webError != null ? webError.Status.ToString() : errorCapturado.GetType().Name)
                    + " | " + DiagnosticoReserva.Sanear(errorCapturado.Message));
            }

            return resultado;
        }

        /// <summary>
        /// Del JSON de validación 422, arma: "mensaje general" + una línea •
        /// por cada motivo concreto (Laravel devuelve errors: { campo: [mensajes] }).
        /// </summary>
        private static string ConstruirMensajeError422(string errorBody)
        {
            try
            {
                // A body that is not a JSON object throws and yields null, so the detail simply
                // omits the motives.
                var json = JObject.Parse(errorBody);
                var mensajeGeneral = (string)json["message"];
                // Without a general message nothing is returned, even if errors are present.
                if (string.IsNullOrWhiteSpace(mensajeGeneral)) return null;

                var lineas = new System.Collections.Generic.List<string>();
                if (json["errors"] is JObject errores)
                {
                    foreach (var prop in errores.Properties())
                    {
                        if (prop.Value is JArray listaMensajes)
                        {
                            // Each message in a field's array gets its own line; for example,
                            // errors {"id":["El campo id es obligatorio."]} adds "• id: El campo
                            // id es obligatorio.".
                            foreach (var msg in listaMensajes)
                                lineas.Add($"• {prop.Name}: {msg}");
                        }
                        else
                        {
                            lineas.Add($"• {prop.Name}: {prop.Value}");
                        }
                    }
                }

                return lineas.Count > 0 ? mensajeGeneral + "\n\n" + string.Join("\n", lineas) : mensajeGeneral;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Devuelve las resoluciones de tipo soportado que no fueron eliminadas
        /// lógicamente (deleted_at nulo), dejando fuera las resoluciones
        /// 18760000001 y 18760000002.
        /// </summary>
        public System.Collections.Generic.List<FacturacionWindows.Models.SoenacResolution> FiltrarResolucionesSoportadas(
            System.Collections.Generic.List<FacturacionWindows.Models.SoenacResolution> resoluciones)
        {
            // Resolutions whose number is exactly one of these strings are skipped; a null number
            // is compared as "".
            var prefijosPermitidos = new System.Collections.Generic.HashSet<string>
            {
                "18760000001",
                "18760000002"
            };

            var soportadas = new System.Collections.Generic.List<FacturacionWindows.Models.SoenacResolution>();
            // Input order is preserved; a null list or a null element throws
            // NullReferenceException.
            foreach (var r in resoluciones)
            {
                if (r.EsTipoSoportado && 
                    r.DeletedAt == null && 
                    !prefijosPermitidos.Contains(r.Resolution ?? ""))
                {
                    soportadas.Add(r);
                }
            }
            return soportadas;
        }

        /// <summary>
        /// Texto de "Detalles técnicos" para el popup de un fallo con el servidor de Soenac:
        /// código y texto del error, qué causa se registró, el estado de la conexión
        /// (WebException.Status), los motivos de un 422 y el inicio del cuerpo que
        /// devolvió el servidor. El cuerpo se recorta (MAX_CARACTERES_RESPUESTA_EN_DETALLE)
        /// porque puede ser una página HTML larguísima.
        /// </summary>
        private static string DetalleTecnicoDeFalla(CategoriaFallaServidor categoria, int codigoHttp,
            Exception ex, string cuerpo, string motivos422)
        {
            var detalle = new System.Collections.Generic.List<string>();
            detalle.Add("Sincronización con la DIAN (PUT /config/environment)");
            // For example, code 500 adds " · HTTP 500 (InternalServerError)"; with code 0 only the
            // category is shown.
            detalle.Add($"Causa: {categoria}" + (codigoHttp > 0 ? $" · HTTP {codigoHttp} ({(HttpStatusCode)codigoHttp})" : ""));

            if (ex is WebException webEx)
            {
                detalle.Add("Estado de la conexión: " + webEx.Status);
            }
            if (!string.IsNullOrWhiteSpace(motivos422))
            {
                detalle.Add("Motivos que devolvió el servidor:");
                // The "\n" separators produced by ConstruirMensajeError422 are converted so the
                // motives use the same line breaks as the rest of the detail.
                detalle.Add(motivos422.Replace("\n", Environment.NewLine));
            }
            detalle.Add($"Excepción: {ex.GetType().Name}: {ex.Message}");
            if (ex.InnerException != null)
                detalle.Add($"Causa interna: {ex.InnerException.GetType().Name}: {ex.InnerException.Message}");

            // A body made only of whitespace is still shown; a body of 2500 characters shows its
            // first 2000 followed by "...".
            if (!string.IsNullOrEmpty(cuerpo))
            {
                detalle.Add("Respuesta del servidor (primeros 2.000 caracteres):");
                detalle.Add(cuerpo.Length > MAX_CARACTERES_RESPUESTA_EN_DETALLE
                    ? cuerpo.Substring(0, MAX_CARACTERES_RESPUESTA_EN_DETALLE) + "..."
                    : cuerpo);
            }

            return string.Join(Environment.NewLine, detalle);
        }
    }

    /// <summary>
    /// On failure Exito is false and Mensaje explains why; Datos is filled only after a successful
    /// deserialization.
    /// </summary>
    public class SoenacApiResponse<T>
    {
        public bool Exito { get; set; }
        public string Mensaje { get; set; }
        /// <summary>
        /// Texto para el apartado "Detalles técnicos" del popup cuando el fallo viene
        /// del servidor de Soenac. Null en los éxitos y en los demás mensajes locales,
        /// que no tienen detalle técnico que mostrar.
        /// </summary>
        public string DetalleTecnico { get; set; }
        public T Datos { get; set; }
    }

    /// <summary>
    /// Property names must match the columns selected in ObtenerConfiguracionDian, because Dapper
    /// maps them by name.
    /// </summary>
    public class ConfiguracionDian
    {
        public string TokenSoenac { get; set; }
        public string SoftwareIdDian { get; set; }
        public string PinSoftwareDian { get; set; }
        public string CertificadoDigitalBase64 { get; set; }
        public string CertificadoPassword { get; set; }
    }

    // ──────────────────────────────────────────────────────────────
    // DTOs (Data Transfer Objects) auxiliares para mapear la respuesta del API
    // ──────────────────────────────────────────────────────────────

    public class SoenacEnvironmentResponse
    {
        [JsonProperty("type_environment_id")]
        public int TypeEnvironmentId { get; set; }

        [JsonProperty("software")]
        public SoenacSoftware Software { get; set; }

        [JsonProperty("certificate")]
        public SoenacCertificate Certificate { get; set; }

        /// <summary>
        /// Left null when the reply has no resolutions key; the success message then counts 0.
        /// </summary>
        [JsonProperty("resolutions")]
        public System.Collections.Generic.List<FacturacionWindows.Models.SoenacResolution> Resolutions { get; set; }
    }

    public class SoenacSoftware
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("identifier")]
        public string Identifier { get; set; }

        [JsonProperty("pin")]
        public string Pin { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// Nullable so that a JSON null or a missing key leaves the value unset instead of failing
        /// deserialization.
        /// </summary>
        [JsonProperty("deleted_at")]
        public DateTime? DeletedAt { get; set; }

        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }

    public class SoenacCertificate
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("deleted_at")]
        public DateTime? DeletedAt { get; set; }

        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
