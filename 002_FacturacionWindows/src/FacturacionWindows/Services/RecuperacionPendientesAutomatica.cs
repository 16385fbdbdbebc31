/*
 * Runs a background reviewer that finds sales invoices left between the local save and provider
 * acceptance, asks the fiscal provider what became of each one, and then completes the accepted
 * sale (QR, PDF, stock, email, closing marker), releases a number whose send was definitively
 * rejected, or backs off and retries later. Iniciar starts three loops: a queue for the sale just
 * made at the till, a first-send loop woken by SolicitarRevision, and a periodic review that runs
 * only while it holds a session-scoped SQL application lock. Database writes go through short
 * transactions that relock and re-compare the rows read earlier, so a concurrent change makes the
 * step return false instead of overwriting. Provider wait requests, cancellation and the
 * session-validity callback are checked between steps, and per-sale retry times and scan cursors
 * live in instance fields that persist from one pass to the next.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using FacturacionWindows.Models;
using FacturacionWindows.PortalSync;
using FacturacionWindows.Repositories;
using FacturacionWindows.Utilidades;
using Logica;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FacturacionWindows.Services
{
    public sealed class RecuperacionPendientesAutomatica : IDisposable
    {
        /// <summary>
        /// Lote caps how many sales one pass loads, and MaxConsultas caps provider calls per pass
        /// at three; when the cap is reached the loop stops and moves its cursor back by one so the
        /// same sale comes first next time.
        /// </summary>
        private const int Lote = 12,
            MaxConsultas = 3;
        /// <summary>
        /// Discovery reads at most eight ids per page, and each page is trimmed to the byte budget
        /// before the exact filter and the full row load run on it.
        /// </summary>
        private const int PaginaCandidatos = 8;
        /// <summary>
        /// Budget used by AcotarTextos: 2 × 1024 × 1024 = 2,097,152 bytes summed over JsonSoenac
        /// and RespuestaSoenac; the first id of a list is always kept even if it alone is larger.
        /// </summary>
        private const long PresupuestoTextos = 2L * 1024 * 1024;
        /// <summary>
        /// Resume points of the two discovery pages; each holds the last id examined and returns to
        /// 0 only when a page is empty even from the start.
        /// </summary>
        private int cursorPrioritarios, cursorAceptadas;
        /// <summary>
        /// Column list shared by every Pendiente query, with aliases matching Pendiente properties
        /// for Dapper. Raiz falls back to the row's own Id when it has no origin sale, and TieneQr
        /// and TienePdf use DATALENGTH so the large QR and PDF texts are not transferred.
        /// </summary>
        private const string Campos = @"F.Id,F.Anulado,F.IdCliente,ISNULL(F.IdFacturaVentaOrigen,F.Id) Raiz,
            R.Id Resolucion,F.IdResolucion,R.Tipo,R.NumeroActual,R.NumeroInicial,R.NumeroFinal,R.resolution_id IdentificadorResolucion,ISNULL(R.Prefijo,'') Prefijo,
            F.NumeroReservado,F.Numero,F.JsonSoenac Json,F.RespuestaSoenac Evidencia,F.uuid Uuid,
            F.EstadoNumeroReservado Estado,F.status_code Status,F.is_valid Valida,F.Fecha,F.FechaModifico,
            F.FechaVencimiento Vencimiento,
            CONVERT(bit,CASE WHEN DATALENGTH(F.QRBase64)>0 THEN 1 ELSE 0 END) TieneQr,
            CONVERT(bit,CASE WHEN DATALENGTH(F.PDFBase64FE)>0 THEN 1 ELSE 0 END) TienePdf";
        private const string Tablas = @" FROM FacturasVenta F
            JOIN ResolucionesFacturaVenta R ON ((F.IdResolucion=@Borrador AND CONVERT(nvarchar(50),R.Id)=F.CorrelativoUnicoCarga) OR F.IdResolucion=R.Id) AND R.Tipo IN(4,7) AND R.IdEmpresa=@Empresa AND F.IdEmpresa=@Empresa ";
        private static readonly string Filtro = @"F.Anulado=0 AND DATALENGTH(F.JsonSoenac)>0 AND (
            (F.IdResolucion=@Borrador AND (F.NumeroReservado IS NOT NULL
                OR F.EstadoNumeroReservado IS NULL OR F.EstadoNumeroReservado IN('','D','X','R','L'))
                AND (F.NumeroReservado IS NOT NULL OR ISNULL(F.EstadoNumeroReservado,'')<>''
                     OR DATEDIFF(MINUTE,F.FechaInserto,GETDATE())>@EnVuelo)
                AND (ISNULL(F.EstadoNumeroReservado,'')<>'R' OR DATEDIFF(MINUTE,F.FechaInserto,GETDATE())>@EnVuelo))
            OR (F.IdResolucion=R.Id AND F.status_code='PENDIENTE' AND F.EstadoNumeroReservado='A'
                AND (CHARINDEX('""origen"":""continuidad_f12""', F.RespuestaSoenac)>0
                    OR CHARINDEX('""origen"":""continuidad_f12_v80""', F.RespuestaSoenac)>0))
            OR (F.IdResolucion=R.Id AND F.status_code='00' AND F.is_valid=1 AND
                (" + CandadoRecuperacionVenta.SqlMarca(
                    "F") + @" OR DATALENGTH(F.QRBase64) IS NULL OR DATALENGTH(F.QRBase64)=0
                 OR DATALENGTH(F.PDFBase64FE) IS NULL OR DATALENGTH(F.PDFBase64FE)=0)))";
        /// <summary>
        /// Picks continuity sales in their own resolution that are still PENDIENTE in state A and
        /// whose evidence also contains the revision phase marker; only these are handed to the
        /// first-send service.
        /// </summary>
        private const string FiltroPrimerEnvio = @"F.Anulado=0 AND F.IdResolucion=R.Id
            AND F.status_code='PENDIENTE' AND F.EstadoNumeroReservado='A' AND DATALENGTH(F.JsonSoenac)>0
            AND (CHARINDEX('""origen"":""continuidad_f12""',F.RespuestaSoenac)>0
                OR CHARINDEX('""origen"":""continuidad_f12_v80""',F.RespuestaSoenac)>0)
            AND CHARINDEX('""fase"":""revision""',F.RespuestaSoenac)>0";
        /// <summary>
        /// Cheap discovery filter used without the resolution join, so it cannot test
        /// F.IdResolucion=R.Id or the origin markers; it admits a superset of the non-accepted
        /// cases in Filtro, and DescubrirPagina re-checks every page against Filtro before trusting
        /// it.
        /// </summary>
        private const string CandidatosPrioritarios = @"F.Anulado=0 AND DATALENGTH(F.JsonSoenac)>0 AND (
            (F.IdResolucion=@Borrador AND (F.NumeroReservado IS NOT NULL
                OR F.EstadoNumeroReservado IS NULL OR F.EstadoNumeroReservado IN('','D','X','R','L'))
                AND (F.NumeroReservado IS NOT NULL OR ISNULL(F.EstadoNumeroReservado,'')<>''
                    OR DATEDIFF(MINUTE,F.FechaInserto,GETDATE())>@EnVuelo)
                AND (ISNULL(F.EstadoNumeroReservado,'')<>'R' OR DATEDIFF(MINUTE,F.FechaInserto,GETDATE())>@EnVuelo))
            OR (F.status_code='PENDIENTE' AND F.EstadoNumeroReservado='A')
            OR (F.status_code='00' AND F.is_valid=1 AND
                (ISNULL(DATALENGTH(F.QRBase64),0)=0 OR ISNULL(DATALENGTH(F.PDFBase64FE),0)=0)))";
        /// <summary>
        /// Accepted rows that already have both QR and PDF; these pass Filtro only through the
        /// recovery mark, so this page sweeps completed rows that still carry it.
        /// </summary>
        private const string CandidatosAceptados = @"F.Anulado=0 AND DATALENGTH(F.JsonSoenac)>0
            AND F.status_code='00' AND F.is_valid=1
            AND DATALENGTH(F.QRBase64)>0 AND DATALENGTH(F.PDFBase64FE)>0";
        /// <summary>
        /// Same join with a forced seek on FacturasVenta, used when F.Id is limited to a short list
        /// so the plan looks ids up instead of scanning.
        /// </summary>
        private static readonly string TablasPorIds = Tablas.Replace(
            "FROM FacturasVenta F", "FROM FacturasVenta F WITH(FORCESEEK)");
        /// <summary>
        /// Byte weight of a row for AcotarTextos; ISNULL makes a row with both texts empty weigh 0
        /// instead of NULL.
        /// </summary>
        private const string TamanoTextos =
            "CONVERT(bigint,ISNULL(DATALENGTH(F.JsonSoenac),0))+CONVERT(bigint,ISNULL(DATALENGTH(F.RespuestaSoenac),0)) Bytes";
        /// <summary>
        /// When set, replaces WebRequest.Create for the customer email transport in
        /// EnviarCorreoHabitual; it is read into a local on each request.
        /// </summary>
        internal static Func<string, WebRequest> FabricaPeticionCorreoPruebas;
        /// <summary>
        /// Wraps the connection a cycle uses: a borrowed leader connection stays open for its
        /// owner, while one opened through the factory is disposed with the session.
        /// </summary>
        private sealed class SesionRevision : IDisposable
        {
            internal readonly SqlConnection Conexion;
            private readonly bool propia;
            internal SesionRevision(SqlConnection prestada, Func<SqlConnection> abrir)
            {
                propia = prestada == null;
                Conexion = prestada ?? abrir();
            }
            public void Dispose() { if (propia) Conexion.Dispose(); }
        }
        /// <summary>
        /// Provider token, company identifier and tax number read each cycle; the same object later
        /// supplies the token and identifier for the customer email.
        /// </summary>
        private sealed class Configuracion
        {
            public string Token { get; set; }
            public string Identificador { get; set; }
            public string Nit { get; set; }
        }
        /// <summary>
        /// Row shape produced by Campos; Resolucion is the joined resolution Id, which differs from
        /// IdResolucion for draft rows whose target comes from CorrelativoUnicoCarga.
        /// </summary>
        public sealed class Pendiente
        {
            public bool Anulado { get; set; }
            public int Id { get; set; }
            public int IdCliente { get; set; }
            public int Raiz { get; set; }
            public int Resolucion { get; set; }
            public int IdResolucion { get; set; }
            public int Tipo { get; set; }
            public int NumeroActual { get; set; }
            public int? NumeroInicial { get; set; }
            public int? NumeroFinal { get; set; }
            public int? IdentificadorResolucion { get; set; }
            public string Prefijo { get; set; }
            public int? NumeroReservado { get; set; }
            public string Numero { get; set; }
            public string Json { get; set; }
            public string Evidencia { get; set; }
            public string Uuid { get; set; }
            public string Estado { get; set; }
            public string Status { get; set; }
            public bool? Valida { get; set; }
            public DateTime Fecha { get; set; }
            public DateTime FechaModifico { get; set; }
            public DateTime? Vencimiento { get; set; }
            public bool TieneQr { get; set; }
            public bool TienePdf { get; set; }
        }
        /// <summary>
        /// Id plus text byte weight, used to budget pages before loading full rows.
        /// </summary>
        private sealed class Candidato
        {
            public int Id { get; set; }
            public long Bytes { get; set; }
        }
        /// <summary>
        /// Snapshot of a free-number table row; MismaBolsa compares it field by field to detect a
        /// change between an unlocked read and a later locked read.
        /// </summary>
        private sealed class NumeroEnBolsa
        {
            public int Id { get; set; }
            public int Resolucion { get; set; }
            public int Numero { get; set; }
            public string Estado { get; set; }
            public int? Origen { get; set; }
            public int? Uso { get; set; }
            public DateTime FechaLibre { get; set; }
            public string Detalle { get; set; }
        }
        /// <summary>
        /// Text columns of a legacy draft row, used by PropietarioLegadoUnico to test which row an
        /// accepted response belongs to.
        /// </summary>
        private sealed class DatosLegado
        {
            public int Id { get; set; }
            public string Json { get; set; }
            public string Evidencia { get; set; }
        }
        /// <summary>
        /// Evidence text and stored PDF read just before the customer email is sent.
        /// </summary>
        private sealed class FinalizacionCorreo
        {
            public string Evidencia { get; set; }
            public string Pdf { get; set; }
        }
        /// <summary>
        /// Deriving from OperationCanceledException lets the generic cancellation catches pass it
        /// through, while CompletarCorreoYCerrar filters on the concrete type to know the email
        /// never started and its attempt mark can be handed back.
        /// </summary>
        private sealed class CorreoSinIniciarException : OperationCanceledException
        {
            internal CorreoSinIniciarException() : base("El correo no llegó a iniciar su transporte.")
            {
            }
        }
        private sealed class DestinatarioCorreo
        {
            public string Email { get; set; }
            public string Numero { get; set; }
        }
        /// <summary>
        /// Default provider client: company validation is a GET of config/{nit} and document
        /// history a POST of logs/{document}; each is traced through SeguimientoHttpFiscal and
        /// parsed with strict JSON rules that turn malformed or ambiguous text into
        /// InvalidDataException.
        /// </summary>
        internal sealed class ConsultaProveedor : IConsultaPendientesAutomatica
        {
            /// <summary>
            /// The base address is read once from the application settings when the key is present,
            /// with the built-in address otherwise; every route is appended after the fixed API
            /// path.
            /// </summary>
            private static readonly string Base = (System.Configuration.ConfigurationManager.AppSettings["SoenacUrl"] ?? "https://dacn.apifacturacionelectronica.xyz") + "/api/ubl2.1/";
            /// <summary>
            /// Throws unless the configuration has scalar identification_number and
            /// type_environment_id values and EsEmpresaProduccion accepts it for this tax number;
            /// in this class such a throw ends the current review pass.
            /// </summary>
            public void ValidarEmpresa(string nit, string token, CancellationToken ct)
            {
                JObject config = PedirInterpretado("config/" + nit, "GET", token, ct, LeerJsonProveedor);
                if (!(config["identification_number"] is JValue) ||
                    !(config["type_environment_id"] is JValue)) throw new InvalidDataException(
                    "La respuesta de configuración no identifica al emisor.");
                if (!ReglasRecuperacionBorrador.EsEmpresaProduccion(config, nit))
                    throw new InvalidOperationException("No se confirmó la empresa de producción en el proveedor.");
            }
            /// <summary>
            /// The document name is escaped as a single path segment, so reserved characters in a
            /// prefix cannot change the route.
            /// </summary>
            public IList<RespuestaSoenacModel> Consultar(string documento, string token, CancellationToken ct) =>
                PedirInterpretado("logs/" + Uri.EscapeDataString(documento), "POST", token, ct, LeerRespuestaProveedor);
            /// <summary>
            /// A top-level array gives one model per element and a single object gives a
            /// one-element list; any element that is not an object or lacks is_valid fails the
            /// whole response, so only an empty array returns no entries.
            /// </summary>
            internal static IList<RespuestaSoenacModel> LeerRespuestaProveedor(string texto)
            {
                JToken estricto;
                try { estricto = ReglasRecuperacionBorrador.LeerTokenEstricto(texto); }
                catch (InvalidOperationException ex)
                {
                    throw new InvalidDataException("El proveedor devolvió un JSON ilegible o ambiguo.", ex);
                }
                List<JToken> entradas = estricto is JArray ? ((JArray)estricto).Children().ToList()
                    : new List<JToken> { estricto };
                List<RespuestaSoenacModel> resultado = new List<RespuestaSoenacModel>();
                foreach (JToken entrada in entradas)
                {
                    if (!(entrada is JObject) || entrada["is_valid"] == null) throw new InvalidDataException(
                        "La consulta del proveedor contiene una entrada sin estado.");
                    resultado.Add(entrada.ToObject<RespuestaSoenacModel>());
                }
                return resultado;
            }
            private static JObject LeerJsonProveedor(string texto)
            {
                try { return ReglasRecuperacionBorrador.LeerEstricto(texto); }
                catch (InvalidOperationException ex)
                {
                        throw new InvalidDataException("El proveedor devolvió un JSON ilegible o ambiguo.", ex);
                }
            }
            /// <summary>
            /// Unparsed variant: the traced operation is chosen from the route, config/ counting as
            /// company validation and any other route as a log query.
            /// </summary>
            internal static string Pedir(string ruta, string metodo, string token, CancellationToken ct)
            {
                using (SeguimientoHttpFiscal http = DiagnosticoHttp.Iniciar(ruta.StartsWith(
                    "config/", StringComparison.OrdinalIgnoreCase) ? OperacionHttpFiscal.ValidarEmpresa :
                    OperacionHttpFiscal.ConsultarLog, ct)) return PedirConSeguimiento(ruta, metodo, token, ct, http);
            }
            /// <summary>
            /// Runs the request and the parser inside one trace so a parse failure is recorded
            /// against the same HTTP operation.
            /// </summary>
            internal static T PedirInterpretado<T>(string ruta, string metodo, string token, CancellationToken ct,
                Func<string, T> interpretar)
            {
                using (SeguimientoHttpFiscal http = DiagnosticoHttp.Iniciar(ruta.StartsWith(
                    "config/", StringComparison.OrdinalIgnoreCase) ? OperacionHttpFiscal.ValidarEmpresa :
                    OperacionHttpFiscal.ConsultarLog, ct))
                {
                    string texto = PedirConSeguimiento(ruta, metodo, token, ct, http);
                    return InterpretarConSeguimiento(texto, interpretar, http);
                }
            }
            /// <summary>
            /// Marks the interpret stage before parsing; any parser exception is recorded and
            /// rethrown unchanged.
            /// </summary>
            internal static T InterpretarConSeguimiento<T>(string texto, Func<string, T> interpretar,
                SeguimientoHttpFiscal seguimiento)
            {
                seguimiento.Etapa(EtapaHttpFiscal.InterpretarRespuesta);
                try { return interpretar(texto); }
                catch (Exception ex) { seguimiento.Error(ex); throw; }
            }
            /// <summary>
            /// Performs one HTTP exchange and returns the body as UTF-8 text. Cancellation is
            /// checked first, a blank token fails before any network use, and the token
            /// registration aborts the request so a blocked call ends when ct is cancelled.
            /// </summary>
            private static string PedirConSeguimiento(string ruta, string metodo, string token,
                CancellationToken ct, SeguimientoHttpFiscal seguimiento)
            {
                using (System.IDisposable operacion = Diagnostico.Iniciar(Seccion.ConsultaProveedor))
                try
                {
                ct.ThrowIfCancellationRequested();
                if (string.IsNullOrWhiteSpace(token)) throw new InvalidOperationException("Falta la credencial del proveedor.");
                HttpWebRequest solicitud = (HttpWebRequest)WebRequest.Create(Base + ruta);
                solicitud.Method = metodo;
                // With redirects off, a 3xx answer arrives as a normal response and is refused by
                // the status check below instead of being followed with the bearer token.
                solicitud.AllowAutoRedirect = false;
                // Both the wait for connection and response and each stream read are limited to 5
                // seconds.
                solicitud.Timeout = 5000;
                solicitud.ReadWriteTimeout = 5000;
                solicitud.ContentType = "application/json";
                solicitud.Accept = "application/json";
                solicitud.Headers["Authorization"] = "Bearer " + token;
                using (CancellationTokenRegistration registro = ct.Register(solicitud.Abort))
                {
                    try
                    {
                        seguimiento.Configurar(solicitud);
                        if (metodo == "POST")
                        {
                            // Every POST carries the same fixed body with environment id 1, so the
                            // log query always asks about that environment.
                            byte[] cuerpo = System.Text.Encoding.UTF8.GetBytes(
                                "{\"environment\":{\"type_environment_id\":1}}");
                            solicitud.ContentLength = cuerpo.Length;
                            seguimiento.Etapa(EtapaHttpFiscal.AbrirCuerpo);
                            using (Stream envio = solicitud.GetRequestStream())
                            {
                                seguimiento.Etapa(EtapaHttpFiscal.EscribirCuerpo);
                                envio.Write(cuerpo, 0, cuerpo.Length);
                                seguimiento.CuerpoTerminado(cuerpo.Length);
                            }
                        }
                        seguimiento.Etapa(EtapaHttpFiscal.EsperarRespuesta);
                        using (HttpWebResponse respuesta = (HttpWebResponse)solicitud.GetResponse())
                        {
                            seguimiento.Respuesta(respuesta);
                            seguimiento.Etapa(EtapaHttpFiscal.LeerRespuesta);
                            using (Stream entrada = respuesta.GetResponseStream())
                            using (MemoryStream memoria = new MemoryStream())
                            {
                                // Only 200 is accepted; other success codes and redirects fail
                                // here, while error statuses already arrive as WebException.
                                if (respuesta.StatusCode != HttpStatusCode.OK)
                                    throw new InvalidDataException("Consulta sin respuesta documental.");
                                Diagnostico.Registrar(EventoFiscal.CabeceraRecibida, codigo: (int)respuesta.StatusCode);
                                byte[] parte = new byte[8192];
                                int leido;
                                while ((leido = entrada.Read(parte, 0, parte.Length)) > 0)
                                {
                                    ct.ThrowIfCancellationRequested();
                                    // Reading fails as soon as the body would pass 4 MiB
                                    // (4,194,304 bytes); for example a 4,190,000-byte buffer plus
                                    // an 8,192-byte chunk exceeds it.
                                    if (memoria.Length + leido > 4L * 1024 * 1024)
                                        throw new InvalidDataException("Respuesta documental demasiado grande.");
                                    memoria.Write(parte, 0, leido);
                                }
                                seguimiento.Leida(memoria.Length);
                                Diagnostico.Registrar(EventoFiscal.CuerpoLeido, bytes: memoria.Length);
                                return System.Text.Encoding.UTF8.GetString(memoria.ToArray());
                            }
                        }
                    }
                    catch (WebException ex)
                    {
                        // The error response is disposed to free the connection, and when
                        // cancellation caused the abort, ThrowIfCancellationRequested replaces the
                        // WebException with OperationCanceledException so callers see a cancel
                        // rather than a network failure.
                        PausaSolicitudesProveedor.Capturar(ex);
                        seguimiento.Error(ex);
                        if (ex.Response != null) ex.Response.Dispose();
                        ct.ThrowIfCancellationRequested();
                        throw;
                    }
                    catch (Exception ex) { seguimiento.Error(ex); throw; }
                }
                }
                catch (Exception ex)
                {
                    Diagnostico.Error(ex, EventoFiscal.Error);
                    throw;
                }
            }
        }
        /// <summary>
        /// Raised by Publicar with each cycle summary; handler exceptions are swallowed.
        /// </summary>
        public event Action<EstadoPendientesAutomaticos> EstadoCambiado;
        /// <summary>
        /// Connection string rebuilt in the constructor with pooling off and a 3-second connect
        /// timeout.
        /// </summary>
        private readonly string conexion;
        private readonly int usuario, empresa;
        private readonly IConsultaPendientesAutomatica proveedor;
        private readonly IProveedorPendienteNumeroLibre proveedorContinuidad;
        /// <summary>
        /// Returns false once the hosting session ends; every loop and Comprobar stop on it.
        /// </summary>
        private readonly Func<bool> contextoVigente;
        /// <summary>
        /// UTC by default; all retry and pause times are compared against this clock.
        /// </summary>
        private readonly Func<DateTime> reloj;
        /// <summary>
        /// PDF renderer taking connection, sale id, acting user and token; the default renders the
        /// report with RenderizarPdf.
        /// </summary>
        private readonly Func<SqlConnection, int, int, CancellationToken, string> renderizar;
        /// <summary>
        /// entregarCorreo always has a value; correoInyectado is only the caller-supplied delegate
        /// or null, and that is what PendienteNumeroLibreService receives.
        /// </summary>
        private readonly Func<int, string, string, CancellationToken, ResultadoCorreoCliente> entregarCorreo, correoInyectado;
        /// <summary>
        /// Set by each cycle after the identity checks, or by CompletarPendienteNumeroLibre;
        /// EnviarCorreoHabitual reads its Token and Identificador, so an email can be built only
        /// after one of those has run.
        /// </summary>
        private Configuracion configuracionCorreo;
        /// <summary>
        /// Ids that passed Filtro at discovery, kept sorted; prioritariosDetectados is the subset
        /// served before the rest when a batch is chosen.
        /// </summary>
        private readonly SortedSet<int> pendientesDetectados = new SortedSet<int>();
        private readonly HashSet<int> prioritariosDetectados = new HashSet<int>();
        /// <summary>
        /// detener cancels every loop; each semaphore has a maximum count of 1, so repeated
        /// wake-ups before a loop runs merge into one pass, and a Release on a full semaphore
        /// throws SemaphoreFullException, which the callers ignore.
        /// </summary>
        private readonly CancellationTokenSource detener = new CancellationTokenSource();
        private readonly SemaphoreSlim despertar = new SemaphoreSlim(0, 1), despertarEnvios = new SemaphoreSlim(0, 1), despertarCaja = new SemaphoreSlim(0, 1);
        /// <summary>
        /// Queue of till sales with a companion set that blocks duplicates until the sale has
        /// finished processing; both are guarded by sincronizarCaja.
        /// </summary>
        private readonly object sincronizarCaja = new object();
        private readonly Queue<int> ventasCaja = new Queue<int>();
        private readonly HashSet<int> ventasCajaEnCola = new HashSet<int>();
        /// <summary>
        /// Earliest next first-send attempt per sale, set 10 seconds after an attempt that was
        /// neither sent nor accepted.
        /// </summary>
        private readonly Dictionary<int, DateTime> proximosEnvios = new Dictionary<int, DateTime>();
        private Task tarea, tareaEnvios, tareaCaja;
        /// <summary>
        /// Next review time and attempt count per sale, written by Pausar and cleared when a sale
        /// is recovered.
        /// </summary>
        private readonly Dictionary<int, DateTime> proximas = new Dictionary<int, DateTime>();
        private readonly Dictionary<int, int> intentos = new Dictionary<int, int>();
        /// <summary>
        /// Email warning text set by CompletarCorreoYCerrar and appended by the cycle to the
        /// recovered message; it is reset before each Completar call.
        /// </summary>
        private string avisoCorreo;
        /// <summary>
        /// cursor, cursorBolsa, cursorEnvios and cursorPreparacion hold the last id reached by each
        /// scan; enCiclo, enCaja and enEnvios are 0/1 reentrancy flags set with Interlocked;
        /// iniciada lets Iniciar run once and paradaSolicitada lets Dispose run once.
        /// </summary>
        private int cursor, cursorBolsa, enCiclo, iniciada, enCaja, enEnvios, cursorEnvios, cursorPreparacion, paradaSolicitada;
        /// <summary>
        /// Tax number seen on this instance's first successful cycle; a later different one stops
        /// the cycle.
        /// </summary>
        private string nitInicial;
        /// <summary>
        /// contextoLimite keys the shared provider pause; revisionNoAntesDe is this instance's own
        /// earliest review time, read and written under sincronizarLimite.
        /// </summary>
        private readonly string contextoLimite;
        private readonly object sincronizarLimite = new object();
        private DateTime revisionNoAntesDe;
        /// <summary>
        /// True only while no stop was requested and all three background tasks exist and are still
        /// running, so it is false before Iniciar and after any loop ends.
        /// </summary>
        internal bool Activa => Volatile.Read(ref paradaSolicitada) == 0 &&
            tarea != null && !tarea.IsCompleted && tareaEnvios != null && !tareaEnvios.IsCompleted &&
            tareaCaja != null && !tareaCaja.IsCompleted;
        /// <summary>
        /// Builds the reviewer for one user and company. Optional delegates replace the provider
        /// client, session check, clock, PDF renderer and email sender; any left null gets the
        /// default behaviour.
        /// </summary>
        public RecuperacionPendientesAutomatica(string cadena, int idUsuario, int idEmpresa,
            IConsultaPendientesAutomatica consulta = null, Func<bool> vigente = null,
            Func<DateTime> ahora = null, Func<SqlConnection, int, int, CancellationToken, string> generarPdf = null,
            Func<int, string, string, CancellationToken, ResultadoCorreoCliente> enviarCorreo = null)
        {
            // Fails fast on a blank connection string or on non-positive user or company ids.
            if (string.IsNullOrWhiteSpace(cadena) || idUsuario <= 0 || idEmpresa <= 0)
                throw new ArgumentException("Falta el contexto de la sesión de facturación.");
            // With pooling off, disposing a connection closes the physical session, which releases
            // its session-owned application locks and drops the SET options applied in Abrir.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(cadena) { Pooling = false,
                ConnectTimeout = 3, ApplicationName = "Bradavel pendientes automaticos" };
            conexion = builder.ConnectionString; usuario = idUsuario; empresa = idEmpresa;
            contextoLimite = PausaSolicitudesProveedor.Contexto(conexion, empresa);
            // A caller-supplied consulta gives continuity support only if it also implements
            // IProveedorPendienteNumeroLibre; otherwise proveedorContinuidad is null, the till and
            // first-send paths return 0 and continuity rows are skipped in the cycle.
            proveedorContinuidad = consulta != null ? consulta as IProveedorPendienteNumeroLibre :
                new PendienteNumeroLibreService.ProveedorActual();
            proveedor = consulta ?? new ConsultaProveedor();
            contextoVigente = vigente ?? (() => true); reloj = ahora ?? (() => DateTime.UtcNow);
            // The default PDF renderer captures the company id in the closure.
            renderizar = generarPdf ?? ((c, id, actor, ct) => RenderizarPdf(c, id, actor, empresa, ct));
            correoInyectado = enviarCorreo;
            entregarCorreo = enviarCorreo ?? EnviarCorreoHabitual;
        }

        /// <summary>
        /// Starts the three loops once; later calls, and calls after Dispose, return at once. The
        /// till loop waits on despertarCaja and drains the queue, the first-send loop runs at least
        /// every 2 seconds or sooner when woken, and the review loop runs RevisarContinuamente.
        /// </summary>
        public void Iniciar()
        {
            if (Volatile.Read(ref paradaSolicitada) != 0) return;
            if (Interlocked.Exchange(ref iniciada, 1) != 0) return;
            tareaCaja = Task.Run(async () =>
            {
                try
                {
                    while (!detener.IsCancellationRequested && contextoVigente())
                    {
                        await despertarCaja.WaitAsync(detener.Token).ConfigureAwait(false);
                        int id;
                        // Each dequeued id leaves ventasCajaEnCola in finally even after a
                        // failure, so the same sale can be queued again later; a cancel ends the
                        // whole loop.
                        while (TomarVentaCaja(out id))
                        {
                            try { EjecutarVentaActual(id, detener.Token); }
                            catch (OperationCanceledException) { return; }
                            catch (Exception ex)
                            {
                                LogBradavel.Escribir("WARN", "Venta actual Id " + id + ": " + DescribirFallo(ex) +
                                    "; se conserva para revisión.");
                            }
                            finally { lock (sincronizarCaja) ventasCajaEnCola.Remove(id); }
                        }
                    }
                }
                catch (OperationCanceledException) { }
            });
            tareaEnvios = Task.Run(async () =>
            {
                try
                {
                    while (!detener.IsCancellationRequested && contextoVigente())
                    {
                        try { EjecutarPrimerosEnvios(detener.Token); }
                        catch (OperationCanceledException) { break; }
                        catch (Exception ex) { LogBradavel.Escribir("WARN", "Primeros envíos automáticos: " +
                            DescribirFallo(ex) + "; se conserva la venta."); }
                        // WaitAsync with a timeout returns false instead of throwing when the 2
                        // seconds pass, so the loop keeps polling even without a wake-up.
                        await despertarEnvios.WaitAsync(TimeSpan.FromSeconds(2), detener.Token).ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException) { }
            });
            tarea = Task.Run(() => RevisarContinuamente(detener.Token));
        }
        /// <summary>
        /// Wakes the first-send loop; the CurrentCount check avoids most releases on an already
        /// signalled semaphore, and the catch absorbs the race when two callers release together.
        /// </summary>
        public void SolicitarRevision()
        {
            if (Volatile.Read(ref paradaSolicitada) == 0 && !detener.IsCancellationRequested && despertarEnvios.CurrentCount == 0)
            {
                try { despertarEnvios.Release(); }
                catch (SemaphoreFullException) { }
            }
        }
        /// <summary>
        /// Tries the review leadership lock without waiting; sp_getapplock returns 0 or 1 when
        /// granted and a negative value when another session holds it, and the Session owner keeps
        /// it until released or until the connection closes.
        /// </summary>
        private static int TomarLiderRevision(SqlConnection c)
        {
            return c.ExecuteScalar<int>(@"DECLARE @N int; EXEC @N=sp_getapplock
                @Resource='BradavelPendientesAutomaticos_v1',@LockMode='Exclusive',@LockOwner='Session',@LockTimeout=0; SELECT @N;",
                commandTimeout: 3);
        }
        /// <summary>
        /// Releases only on an open connection and ignores failures, since closing the connection
        /// frees a session lock anyway.
        /// </summary>
        private static void SoltarLiderRevision(SqlConnection c)
        {
            if (c.State == System.Data.ConnectionState.Open) try {
                c.Execute(@"EXEC sp_releaseapplock @Resource='BradavelPendientesAutomaticos_v1',@LockOwner='Session';", commandTimeout: 2);
            } catch { }
        }
        /// <summary>
        /// Paused while this instance's own not-before time is still ahead or the shared pause for
        /// this connection and company still has time left.
        /// </summary>
        private bool RevisionEnPausa()
        {
            DateTime ahora = reloj();
            lock (sincronizarLimite)
                return ahora < revisionNoAntesDe || PausaSolicitudesProveedor.Restante(contextoLimite, ahora).HasValue;
        }
        /// <summary>
        /// Pauses this instance for at least 60 seconds while passing the provider's own value to
        /// the shared pause; a 10-second request gives a local pause of 60 seconds, and a later
        /// shorter request never pulls revisionNoAntesDe earlier.
        /// </summary>
        private void PosponerPorLimite(int segundos)
        {
            DateTime ahora = reloj(), siguiente = ahora.AddSeconds(Math.Max(60, segundos));
            lock (sincronizarLimite) if (siguiente > revisionNoAntesDe) revisionNoAntesDe = siguiente;
            PausaSolicitudesProveedor.Posponer(contextoLimite, segundos, ahora);
        }
        /// <summary>
        /// A pause is applied only when Leer finds a wait time in the exception; other failures
        /// leave the schedule as it is.
        /// </summary>
        private void RegistrarLimiteProveedor(Exception ex)
        {
            int? segundos = PausaSolicitudesProveedor.Leer(ex);
            if (segundos.HasValue) PosponerPorLimite(segundos.Value);
        }
        /// <summary>
        /// Waits 5 seconds, then repeatedly opens a connection and tries to become leader. The
        /// leader keeps its connection and runs a cycle every 30 seconds, passing that connection
        /// to EjecutarCicloInterno so the cycle does not take the lock again; a non-leader retries
        /// after 30 seconds. The token registration closes the connection on cancel to unblock a
        /// running SQL call.
        /// </summary>
        private async Task RevisarContinuamente(CancellationToken token)
        {
            try
            {
                await Task.Delay(TimeSpan.FromSeconds(5), token).ConfigureAwait(false);
                while (!token.IsCancellationRequested && contextoVigente())
                {
                    try
                    {
                        using (SqlConnection c = Abrir(token))
                        using (token.Register(() => { try { c.Close(); } catch { } }))
                        {
                            if (TomarLiderRevision(c) >= 0)
                            {
                                try
                                {
                                    while (c.State == System.Data.ConnectionState.Open &&
                                        !token.IsCancellationRequested && contextoVigente())
                                    {
                                        // Cycle failures other than cancellation are logged and
                                        // published as a pending status, and any provider wait
                                        // time they carry pauses later cycles.
                                        try { if (!RevisionEnPausa()) EjecutarCicloInterno(token, c); }
                                        catch (OperationCanceledException) { throw; }
                                        catch (Exception ex)
                                        {
                                            RegistrarLimiteProveedor(ex);
                                            LogBradavel.Escribir("WARN", "Pendientes automáticos: " + DescribirFallo(ex) +
                                                "; se conserva la operación para otra revisión.");
                                            Publicar(0, 0, "Revisión automática pendiente; puede continuar facturando.", Array.Empty<string>(), true);
                                        }
                                        // A cycle must leave no open transaction on the shared
                                        // leader session; if one remains the connection is closed,
                                        // which also drops the leader lock, and the outer catch
                                        // logs it and reconnects after 30 seconds.
                                        if (c.State == System.Data.ConnectionState.Open && c.ExecuteScalar<int>(
                                            "SELECT @@TRANCOUNT", commandTimeout: 3) != 0)
                                        {
                                            c.Close();
                                            throw new InvalidOperationException("La sesión de revisión no quedó fuera de una transacción; se descartó.");
                                        }
                                        await Task.Delay(TimeSpan.FromSeconds(30), token).ConfigureAwait(false);
                                    }
                                }
                                finally { SoltarLiderRevision(c); }
                            }
                        }
                    }
                    catch (OperationCanceledException) { throw; }
                    catch (Exception ex) { LogBradavel.Escribir("WARN", "Liderazgo de revisión: " + DescribirFallo(ex) +
                        "; se comprobará nuevamente."); }
                    await Task.Delay(TimeSpan.FromSeconds(30), token).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException) { }
        }
        /// <summary>
        /// Queues a just-saved sale for the till loop. A sale already queued or in process is
        /// ignored, and once 16 sales are tracked the call only wakes the first-send loop instead
        /// of growing the queue.
        /// </summary>
        public void SolicitarVentaActual(int id)
        {
            if (id <= 0) throw new ArgumentOutOfRangeException(nameof(id));
            if (Volatile.Read(ref paradaSolicitada) != 0 || detener.IsCancellationRequested) return;
            lock (sincronizarCaja)
            {
                if (ventasCajaEnCola.Contains(id)) return;
                if (ventasCajaEnCola.Count >= 16) { SolicitarRevision(); return; }
                ventasCajaEnCola.Add(id);
                ventasCaja.Enqueue(id);
            }
            try { despertarCaja.Release(); } catch (SemaphoreFullException) { }
        }
        private bool TomarVentaCaja(out int id)
        {
            lock (sincronizarCaja)
            {
                if (ventasCaja.Count == 0) { id = 0; return false; }
                id = ventasCaja.Dequeue(); return true;
            }
        }
        /// <summary>
        /// Processes one till sale: resumes its preparation if it is a draft still in that phase,
        /// then, if it is now a pending continuity sale in local revision with no send yet, runs
        /// the first send. Returns 1 only when a send happened; returns 0 when paused, without a
        /// continuity provider, when another till call is running, or when the sale does not
        /// qualify.
        /// </summary>
        public int EjecutarVentaActual(int id, CancellationToken token)
        {
            if (id <= 0) throw new ArgumentOutOfRangeException(nameof(id));
            if (RevisionEnPausa() || proveedorContinuidad == null) return 0;
            if (Interlocked.CompareExchange(ref enCaja, 1, 0) != 0) return 0;
            try
            {
                using (CancellationTokenSource enlazado = CancellationTokenSource.CreateLinkedTokenSource(token, detener.Token))
                using (SqlConnection c = Abrir(enlazado.Token))
                using (enlazado.Token.Register(() => { try { c.Close(); } catch { } }))
                using (Diagnostico.Iniciar(Seccion.RevisarPendientes, id, empresa))
                {
                    // From here on the linked token is used, so both the caller's token and
                    // Dispose cancel the work.
                    token = enlazado.Token;
                    Stopwatch contencion = Stopwatch.StartNew();
                    // Draft still in preparation: no sent JSON, uuid, status or validity, no
                    // origin sale, either no reservation or a reservation in state D, and both
                    // preparation markers in its evidence.
                    if (LeerVentaActual(() => c.QuerySingleOrDefault<int?>(
                        @"SELECT F.Id FROM FacturasVenta F
            JOIN ResolucionesFacturaVenta R ON ((F.IdResolucion=@Borrador AND CONVERT(nvarchar(50),R.Id)=F.CorrelativoUnicoCarga) OR F.IdResolucion=R.Id) AND R.Tipo IN(4,7) AND R.IdEmpresa=@Empresa AND F.IdEmpresa=@Empresa 
            WHERE F.Id=@Id AND F.Anulado=0 AND F.IdResolucion=@Borrador AND ISNULL(DATALENGTH(F.JsonSoenac),0)=0 AND ISNULL(F.uuid,'')='' AND ISNULL(F.status_code,'')='' AND ISNULL(F.is_valid,0)=0 AND F.IdFacturaVentaOrigen IS NULL AND ((F.NumeroReservado IS NULL AND ISNULL(F.EstadoNumeroReservado,'')='') OR (F.NumeroReservado IS NOT NULL AND F.EstadoNumeroReservado='D')) AND CHARINDEX('""origen"":""preparacion_f12_v80""',F.RespuestaSoenac)>0 AND CHARINDEX('""fase"":""preparacion""',F.RespuestaSoenac)>0",
                        new { Id = id, Empresa = empresa, Borrador = 10104 }, commandTimeout: 3), contencion, token).HasValue)
                        PreparacionF12Service.ReanudarConReloj(conexion, empresa, usuario, id, proveedor,
                            contextoVigente, token, reloj);
                    // Re-read after the possible preparation step, since that step may have turned
                    // the draft into a pending continuity row.
                    Comprobar(token); Pendiente f = LeerVentaActual(() => c.QuerySingleOrDefault<Pendiente>(
                        "SELECT " + Campos + Tablas + @"WHERE F.Id=@Id AND F.Anulado=0 AND F.IdResolucion=R.Id
            AND F.status_code='PENDIENTE' AND F.EstadoNumeroReservado='A' AND DATALENGTH(F.JsonSoenac)>0
            AND (CHARINDEX('""origen"":""continuidad_f12""',F.RespuestaSoenac)>0
                OR CHARINDEX('""origen"":""continuidad_f12_v80""',F.RespuestaSoenac)>0)
            AND CHARINDEX('""fase"":""revision""',F.RespuestaSoenac)>0",
                        new { Id = id, Empresa = empresa, Borrador = 10104 }, commandTimeout: 3), contencion, token);
                    if (f == null || proveedorContinuidad == null ||
                        !PendienteNumeroLibreService.EsContinuidad(f.Evidencia) ||
                        !PendienteNumeroLibreService.EsRevisionLocalSinEnvio(f.Evidencia)) return 0;
                    PendienteNumeroLibreService envio = new PendienteNumeroLibreService(conexion, usuario, empresa,
                        proveedorContinuidad, null, renderizar, correoInyectado, AgenteVigente);
                    ResultadoPendienteNumeroLibre resultado = envio.Ejecutar(f.Id, f.Json, f.Evidencia, token);
                    // A provider wait time in the result delays later reviews of this instance and
                    // of the shared context.
                    if (resultado.LimiteProveedorSegundos.HasValue) PosponerPorLimite(resultado.LimiteProveedorSegundos.Value);
                    Comprobar(token); return resultado.EnvioRealizado ? 1 : 0;
                }
            }
            catch (Exception ex) { RegistrarLimiteProveedor(ex); throw; }
            finally { Interlocked.Exchange(ref enCaja, 0); }
        }
        /// <summary>
        /// Retries a read that failed with SQL Server error 1222, the lock-timeout error produced
        /// by the 250 ms LOCK_TIMEOUT set in Abrir, waiting 100 ms between tries until the shared
        /// stopwatch reaches 6 seconds, then rethrows. Both reads of a till sale share one
        /// stopwatch, so together they wait about 6 seconds at most; cancellation interrupts the
        /// wait and throws.
        /// </summary>
        private T LeerVentaActual<T>(Func<T> leer, Stopwatch contencion, CancellationToken token)
        {
            while (true)
            {
                Comprobar(token);
                try { return leer(); }
                catch (SqlException ex) when (ex.Number == 1222)
                {
                    Diagnostico.Error(ex, EventoFiscal.Error);
                    if (contencion.ElapsedMilliseconds >= 6000) throw;
                    if (token.WaitHandle.WaitOne(100)) token.ThrowIfCancellationRequested();
                }
            }
        }
        /// <summary>
        /// Marks the stop once and cancels detener on the thread pool, so Dispose returns without
        /// waiting for the loops; running work notices the stop through Comprobar and
        /// AgenteVigente.
        /// </summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref paradaSolicitada, 1) != 0) return;
            Task.Run(() => { try { detener.Cancel(); } catch (Exception ex) { LogBradavel.Escribir("WARN", "Cancelar pendientes: " + ex.GetType().Name); } });
        }
        /// <summary>
        /// Liveness callback handed to PendienteNumeroLibreService.
        /// </summary>
        private bool AgenteVigente()
        {
            return Volatile.Read(ref paradaSolicitada) == 0 && !detener.IsCancellationRequested && contextoVigente();
        }
        /// <summary>
        /// Throws OperationCanceledException when the caller token, the stop token, a stop request
        /// or the session check says to stop; it is called between most steps so no work moves on
        /// to its next write after a stop.
        /// </summary>
        private void Comprobar(CancellationToken token)
        {
            token.ThrowIfCancellationRequested(); detener.Token.ThrowIfCancellationRequested();
            if (Volatile.Read(ref paradaSolicitada) != 0) throw new OperationCanceledException();
            if (!contextoVigente()) throw new OperationCanceledException("Terminó la sesión de esta empresa.");
        }
        /// <summary>
        /// Opens a fresh connection after checking for a stop. LOCK_TIMEOUT 250 makes lock waits
        /// fail after 250 ms instead of blocking, and DEADLOCK_PRIORITY LOW makes this session the
        /// preferred deadlock victim; on any failure the connection is disposed before rethrowing.
        /// </summary>
        private SqlConnection Abrir(CancellationToken token)
        {
            Comprobar(token); SqlConnection c = new SqlConnection(conexion);
            try { c.Open(); c.Execute("SET DEADLOCK_PRIORITY LOW; SET LOCK_TIMEOUT 250;", commandTimeout: 3); return c; }
            catch { c.Dispose(); throw; }
        }
        /// <summary>
        /// Keeps ids in the given order until the byte budget would be exceeded, skipping ids with
        /// no weight row, and stops at the first id that does not fit instead of looking for
        /// smaller ones. With weights 1,500,000, 400,000 and 300,000 bytes, the first two total
        /// 1,900,000 and the third would reach 2,200,000 &gt; 2,097,152, so two are kept; a single
        /// oversized first id is still kept.
        /// </summary>
        private static int[] AcotarTextos(IEnumerable<int> orden, IEnumerable<Candidato> candidatos)
        {
            Dictionary<int, long> bytes = candidatos.ToDictionary(x => x.Id, x => x.Bytes);
            List<int> resultado = new List<int>(); long total = 0;
            foreach (int id in orden)
            {
                if (!bytes.TryGetValue(id, out long peso)) continue;
                if (resultado.Count > 0 && total + peso > PresupuestoTextos) break;
                resultado.Add(id); total += peso;
            }
            return resultado.ToArray();
        }
        /// <summary>
        /// Reads the next page of up to eight ids after the page cursor with a cheap filter, wraps
        /// to the start once if the tail is empty, trims the page by byte budget, then runs the
        /// exact Filtro on those ids and updates the detected sets. The cursor moves to the last id
        /// kept, so ids dropped by the budget are read again on the next page.
        /// </summary>
        private void DescubrirPagina(SqlConnection c, int borrador, bool aceptadas, CancellationToken token)
        {
            int inicio = aceptadas ? cursorAceptadas : cursorPrioritarios;
            string filtroBarato = aceptadas ? CandidatosAceptados : CandidatosPrioritarios;
            Func<int, Candidato[]> consultar = desde => c.Query<Candidato>(
                "SELECT TOP(@Pagina) F.Id,CONVERT(bigint,ISNULL(DATALENGTH(F.JsonSoenac),0))+" +
                "CONVERT(bigint,ISNULL(DATALENGTH(F.RespuestaSoenac),0)) Bytes\r\n                FROM FacturasVenta F WITH(FORCESEEK) WHERE F.Id>@Desde AND F.IdEmpresa=@Empresa AND " +
                filtroBarato + " ORDER BY F.Id", new { Pagina = PaginaCandidatos, Desde = desde,
                    Empresa = empresa, Borrador = borrador,
                    EnVuelo = ReglasConfirmacionNumero.MinutosEnVueloVigente }, commandTimeout: 3).ToArray();
            Comprobar(token);
            Candidato[] candidatos = consultar(inicio);
            // An empty page after a non-zero cursor restarts at the first id, so the scan keeps
            // cycling over the table.
            if (candidatos.Length == 0 && inicio != 0) candidatos = consultar(0);
            if (candidatos.Length == 0)
            {
                if (aceptadas) cursorAceptadas = 0; else cursorPrioritarios = 0;
                return;
            }
            int[] ids = AcotarTextos(candidatos.Select(x => x.Id), candidatos);
            Comprobar(token);
            HashSet<int> filtrados = new HashSet<int>(c.Query<int>(
                "SELECT F.Id" + TablasPorIds + " WHERE F.Id IN @Ids AND " + Filtro,
                new { Ids = ids, Empresa = empresa, Borrador = borrador,
                    EnVuelo = ReglasConfirmacionNumero.MinutosEnVueloVigente }, commandTimeout: 3));
            Comprobar(token);
            foreach (int id in ids)
            {
                // Ids that no longer match are removed, so the detected set shrinks as rows are
                // completed; ids from the accepted page are always removed from the priority set.
                if (filtrados.Contains(id)) pendientesDetectados.Add(id); else pendientesDetectados.Remove(id);
                if (!aceptadas && filtrados.Contains(id)) prioritariosDetectados.Add(id);
                else prioritariosDetectados.Remove(id);
            }
            if (aceptadas) cursorAceptadas = ids[ids.Length - 1]; else cursorPrioritarios = ids[ids.Length - 1];
        }
        /// <summary>
        /// Advances both discovery pages, then picks up to twelve detected ids whose retry time has
        /// arrived: priority ids first, then ids above the last processed cursor, then ascending.
        /// With cursor 50 and ids 10, 60 and 70, none priority, the order is 60, 70, 10. Vanished
        /// and non-matching ids are dropped from both sets, and a second attempt runs when the
        /// first loads no matching rows.
        /// </summary>
        private List<Pendiente> LeerLotePendientes(SqlConnection c, int borrador, CancellationToken token)
        {
            DescubrirPagina(c, borrador, false, token);
            DescubrirPagina(c, borrador, true, token);
            for (int intento = 0; intento < 2; intento++)
            {
                DateTime ahora = reloj();
                int[] ids = pendientesDetectados.Where(id => !proximas.ContainsKey(id) || proximas[id] <= ahora)
                    .OrderBy(id => prioritariosDetectados.Contains(id) ? 0 : 1)
                    .ThenBy(id => id > cursor ? 0 : 1).ThenBy(id => id).Take(Lote).ToArray();
                if (ids.Length == 0) return new List<Pendiente>();
                Comprobar(token);
                Candidato[] candidatos = c.Query<Candidato>(
                    "SELECT F.Id," + TamanoTextos +
                    " FROM FacturasVenta F WITH(FORCESEEK) WHERE F.IdEmpresa=@Empresa AND F.Id IN @Ids",
                    new { Empresa = empresa, Ids = ids }, commandTimeout: 3).ToArray();
                HashSet<int> existentes = new HashSet<int>(candidatos.Select(f => f.Id));
                foreach (int id in ids) if (!existentes.Contains(id))
                { pendientesDetectados.Remove(id); prioritariosDetectados.Remove(id); }
                ids = AcotarTextos(ids, candidatos);
                if (ids.Length == 0) continue;
                List<Pendiente> todos = c.Query<Pendiente>(
                    "SELECT " + Campos + TablasPorIds + " WHERE F.Id IN @Ids AND " + Filtro +
                    " ORDER BY F.Id", new { Ids = ids, Empresa = empresa, Borrador = borrador,
                    EnVuelo = ReglasConfirmacionNumero.MinutosEnVueloVigente }, commandTimeout: 3).ToList();
                HashSet<int> vigentes = new HashSet<int>(todos.Select(f => f.Id));
                foreach (int id in ids) if (!vigentes.Contains(id))
                { pendientesDetectados.Remove(id); prioritariosDetectados.Remove(id); }
                foreach (Pendiente f in todos)
                {
                    // Recomputes priority from the loaded row: it is priority when draft,
                    // PENDIENTE or missing its QR, and always when missing its PDF; only an
                    // accepted row in its own resolution with both QR and PDF is not priority.
                    if (!(f.IdResolucion != borrador && !string.Equals(f.Status, "PENDIENTE",
                        StringComparison.OrdinalIgnoreCase) && f.TieneQr) || !f.TienePdf)
                        prioritariosDetectados.Add(f.Id); else prioritariosDetectados.Remove(f.Id);
                }
                // The returned order keeps priority first and otherwise follows the budgeted id
                // order, not the ORDER BY of the query.
                if (todos.Count > 0)
                    return todos.OrderBy(f => prioritariosDetectados.Contains(f.Id) ? 0 : 1)
                        .ThenBy(f => Array.IndexOf(ids, f.Id)).ToList();
            }
            return new List<Pendiente>();
        }
        /// <summary>
        /// Builds a log line from the exception type, the SQL number, state, class and line when it
        /// is a SqlException, the first five stack methods whose declaring type is in the
        /// application namespace, and the HTTP diagnostic summary; exception message text is not
        /// included.
        /// </summary>
        internal static string DescribirFallo(Exception ex)
        {
            SqlException sql = ex as SqlException; string resumen = ex.GetType().Name;
            if (sql != null) resumen += " numero=" + sql.Number + " estado=" + sql.State +
                " clase=" + sql.Class + " linea=" + sql.LineNumber;
            StackFrame[] frames = new StackTrace(ex, false).GetFrames();
            if (frames != null) resumen += " ruta=" + string.Join(" > ", frames.Select(
                x => x.GetMethod()).Where(m => m != null && m.DeclaringType != null &&
                m.DeclaringType.Namespace != null && m.DeclaringType.Namespace.StartsWith(
                    "FacturacionWindows", StringComparison.Ordinal)).Take(5)
                .Select(m => m.DeclaringType.Name + "." + m.Name));
            return resumen + DiagnosticoHttp.Resumen(ex);
        }

        /// <summary>
        /// One pass of the first-send loop under its own application lock, taken without waiting.
        /// It first resumes up to three drafts still in preparation from a 64-id page, then sends
        /// up to three pending continuity sales from a page of twelve. Returns the number of sends;
        /// returns 0 when paused, when another pass runs in this instance, when the lock is held
        /// elsewhere or when there is no continuity provider.
        /// </summary>
        public int EjecutarPrimerosEnvios(CancellationToken token)
        {
            if (RevisionEnPausa()) return 0;
            if (Interlocked.CompareExchange(ref enEnvios, 1, 0) != 0) return 0;
            try
            {
                using (CancellationTokenSource enlazado = CancellationTokenSource.CreateLinkedTokenSource(token, detener.Token))
                using (SqlConnection c = Abrir(enlazado.Token))
                using (enlazado.Token.Register(() => { try { c.Close(); } catch { } }))
                {
                    token = enlazado.Token;
                    int bolsa = c.ExecuteScalar<int>(@"DECLARE @N int; EXEC @N=sp_getapplock
                        @Resource=@R,@LockMode='Exclusive',@LockOwner='Session',@LockTimeout=0; SELECT @N;", new { R = "BradavelPrimerEnvioAutomatico_v1" }, commandTimeout: 3);
                    if (bolsa < 0 || proveedorContinuidad == null) return 0;
                    try
                    {
                        // Cheap page of possible drafts after cursorPreparacion; the joined query
                        // below keeps at most three of them that meet every preparation condition.
                        int[] preparaciones = c.Query<int>(
                            @"SELECT TOP(64) Id FROM FacturasVenta WHERE Id>@Cursor AND IdEmpresa=@Empresa
                        AND IdResolucion=@Borrador AND Anulado=0 AND ISNULL(status_code,'')='' AND ISNULL(uuid,'')=''
                        AND ISNULL(DATALENGTH(JsonSoenac),0)=0 ORDER BY Id",
                            new { Cursor = cursorPreparacion, Empresa = empresa, Borrador = 10104 }, commandTimeout: 3)
                            .ToArray();
                        List<int> vencidos = preparaciones.Length == 0 ? new List<int>() :
                            c.Query<int>(@"SELECT TOP(3) F.Id FROM FacturasVenta F
            JOIN ResolucionesFacturaVenta R ON ((F.IdResolucion=@Borrador AND CONVERT(nvarchar(50),R.Id)=F.CorrelativoUnicoCarga) OR F.IdResolucion=R.Id) AND R.Tipo IN(4,7) AND R.IdEmpresa=@Empresa AND F.IdEmpresa=@Empresa 
                        WHERE F.Anulado=0 AND F.IdResolucion=@Borrador AND ISNULL(DATALENGTH(F.JsonSoenac),0)=0 AND ISNULL(F.uuid,'')='' AND ISNULL(F.status_code,'')='' AND ISNULL(F.is_valid,0)=0 AND F.IdFacturaVentaOrigen IS NULL AND ((F.NumeroReservado IS NULL AND ISNULL(F.EstadoNumeroReservado,'')='') OR (F.NumeroReservado IS NOT NULL AND F.EstadoNumeroReservado='D')) AND CHARINDEX('""origen"":""preparacion_f12_v80""',F.RespuestaSoenac)>0 AND CHARINDEX('""fase"":""preparacion""',F.RespuestaSoenac)>0
                          AND F.Id IN @Ids ORDER BY F.Id",
                                new { Empresa = empresa, Borrador = 10104, Ids = preparaciones }, commandTimeout: 3).ToList();
                        // With fewer than three matches the whole 64-id page is done and the
                        // cursor jumps to its last id; with three matches the cursor follows each
                        // processed id, so the next pass continues right after the third.
                        if (preparaciones.Length == 0) cursorPreparacion = 0;
                        else if (vencidos.Count < 3) cursorPreparacion = preparaciones[preparaciones.Length - 1];
                        foreach (int id in vencidos)
                        {
                            Comprobar(token);
                            cursorPreparacion = id;
                            // A failed preparation is logged and does not stop the others; any
                            // provider wait time it carries pauses the loop.
                            try { PreparacionF12Service.ReanudarConReloj(conexion, empresa, usuario, id, proveedor,
                                contextoVigente, token, reloj); }
                            catch (OperationCanceledException) { throw; }
                            catch (Exception ex)
                            {
                                RegistrarLimiteProveedor(ex);
                                LogBradavel.Escribir("WARN", "Preparación F12 Id " + id + ": " + ex.GetType().Name +
                                    "; se conserva la misma venta y cobro.");
                            }
                            if (RevisionEnPausa()) break;
                        }
                        if (preparaciones.Length > 0 && vencidos.Count < 3)
                            cursorPreparacion = preparaciones[preparaciones.Length - 1];
                        if (RevisionEnPausa()) return 0;
                        List<Pendiente> pendientes = c.Query<Pendiente>(
                            "SELECT TOP (@Top) " + Campos + Tablas + " WHERE " + FiltroPrimerEnvio +
                            " AND F.Id>@Cursor ORDER BY F.Id", new { Top = Lote,
                                Empresa = empresa, Borrador = Convert.ToInt32(Enumeradores.
                                    ResolucionesFacturasVenta.Borrador), Cursor = cursorEnvios }, commandTimeout: 3).ToList();
                        // Wraps to the beginning once when the cursor has passed every remaining
                        // pending sale.
                        if (pendientes.Count == 0 && cursorEnvios != 0)
                        {
                            cursorEnvios = 0;
                            pendientes = c.Query<Pendiente>(
                                "SELECT TOP (@Top) " + Campos + Tablas + " WHERE " + FiltroPrimerEnvio +
                                " ORDER BY F.Id", new { Top = Lote,
                                    Empresa = empresa, Borrador = Convert.ToInt32(Enumeradores.
                                        ResolucionesFacturasVenta.Borrador) }, commandTimeout: 3).ToList();
                        }
                        int enviadas = 0;
                        int consultas = 0;
                        foreach (Pendiente f in pendientes)
                        {
                            Comprobar(token);
                            cursorEnvios = f.Id;
                            DateTime siguiente;
                            // Sales tried less than 10 seconds ago are skipped without counting
                            // against the call cap.
                            if (proximosEnvios.TryGetValue(f.Id, out siguiente) && siguiente > reloj()) continue;
                            if (!PendienteNumeroLibreService.EsContinuidad(f.Evidencia) ||
                                !PendienteNumeroLibreService.EsRevisionLocalSinEnvio(f.Evidencia)) continue;
                            // At the fourth eligible sale the cursor is set one below its id, so
                            // the next pass, which queries Id > cursor, starts with it.
                            if (consultas >= MaxConsultas) { cursorEnvios = f.Id - 1; break; }
                            consultas++;
                            PendienteNumeroLibreService envio = new PendienteNumeroLibreService(conexion, usuario,
                                empresa, proveedorContinuidad, null, renderizar, correoInyectado, AgenteVigente);
                            ResultadoPendienteNumeroLibre resultado = envio.Ejecutar(f.Id, f.Json, f.Evidencia, token);
                            if (resultado.LimiteProveedorSegundos.HasValue)
                                PosponerPorLimite(resultado.LimiteProveedorSegundos.Value);
                            Comprobar(token);
                            if (resultado.EnvioRealizado) enviadas++;
                            // The retry time is forgotten when sent or accepted; otherwise the
                            // sale is retried in 10 seconds.
                            if (resultado.EnvioRealizado || resultado.Aceptada) proximosEnvios.Remove(f.Id);
                            else proximosEnvios[f.Id] = reloj().AddSeconds(10);
                            LogBradavel.Escribir("INFO", "Primer envío automático Id " + f.Id + ": " +
                                (resultado.Aceptada ? "aceptada." : resultado.EnvioRealizado ? "resultado en revisión." : "comprobación pendiente."));
                            if (RevisionEnPausa()) break;
                        }
                        return enviadas;
                    }
                    finally
                    {
                        if (c.State == System.Data.ConnectionState.Open) try
                        { c.Execute(@"EXEC sp_releaseapplock @Resource=@R,@LockOwner='Session';", new { R = "BradavelPrimerEnvioAutomatico_v1" }, commandTimeout: 2); }
                        catch { }
                    }
                }
            }
            finally { Interlocked.Exchange(ref enEnvios, 0); }
        }
/// <summary>
/// Public single cycle cancelled by either the caller's token or Dispose; it opens its own
/// connection and must win the leader lock, otherwise it returns null.
/// </summary>
public EstadoPendientesAutomaticos EjecutarCiclo(CancellationToken token)
        {
            using (CancellationTokenSource enlazado = CancellationTokenSource.CreateLinkedTokenSource(token, detener.Token))
                return EjecutarCicloInterno(enlazado.Token);
        }
        /// <summary>
        /// One review pass. It checks user and company identity, loads a batch, spends one provider
        /// call on a free-number counter entry, then handles each sale: pending continuity sales go
        /// to PendienteNumeroLibreService, and the rest have their document queried and are
        /// completed, released or paused. At most three provider calls are made. Returns null when
        /// another cycle runs in this instance or the lock is held elsewhere, otherwise the
        /// published status.
        /// </summary>
        private EstadoPendientesAutomaticos EjecutarCicloInterno(CancellationToken token, SqlConnection liderMantenido = null)
        {
            using (Diagnostico.Iniciar(Seccion.RevisarPendientes, 0, empresa))
            {
                Diagnostico.IdentificarConexion(conexion);
            try
            {
                if (Interlocked.CompareExchange(ref enCiclo, 1, 0) != 0) return null;
                try
                {
                    Comprobar(token);
                    if (RevisionEnPausa()) return Publicar(0, 0, "El proveedor pidió esperar; se conservan las ventas.",
                        Array.Empty<string>(), true);
                    // Both the caller token and the stop token close the connection, aborting a
                    // blocked SQL call.
                    using (SesionRevision sesion = new SesionRevision(liderMantenido, () => Abrir(token)))
                    using (token.Register(() => { try { sesion.Conexion.Close(); } catch { } }))
                    using (detener.Token.Register(() => { try { sesion.Conexion.Close(); } catch { } }))
                    {
                        SqlConnection c = sesion.Conexion;
                        int bolsa = liderMantenido == null ? TomarLiderRevision(c) : 0;
                        if (bolsa < 0) return null;
                        try
                        {
                            // Returns the company parameters only when the user is active and is
                            // either an employee of this company or the super administrator;
                            // anything but exactly one row stops the cycle.
                            List<Configuracion> cfg = c.Query<Configuracion>(
                            @"SELECT P.TokenSoenac Token,P.IdentificadorEmpresa Identificador,E.NumIdentidad Nit
                            FROM ParametrosSistema P JOIN Empresas E ON E.Id=P.IdEmpresa
                            WHERE P.IdEmpresa=@Empresa AND EXISTS(SELECT 1 FROM Usuarios U
                                LEFT JOIN Empleados EM ON EM.Id=U.IdEmpleado
                                WHERE U.Id=@Usuario AND U.Activo=1 AND (EM.IdEmpresa=@Empresa OR U.Id=@Administrador))",
                            new { Empresa = empresa, Usuario = usuario, Administrador =
                                Convert.ToInt32(Enumeradores.Usuarios.SUPERADMINISTRADOR) }, commandTimeout: 3).ToList();
                        if (cfg.Count != 1) throw new InvalidOperationException(
                            "No se confirmó la empresa y usuario de la sesión.");
                        string nit = SoloNit(cfg[0].Identificador);
                        // The tax number taken from the company identifier must equal the one in
                        // the company record and must stay the same as on this instance's first
                        // cycle.
                        if (nit.Length == 0 || (nit != SoloNit(cfg[0].Nit)) ||
                            (nitInicial != null && nitInicial != nit)) throw new InvalidOperationException(
                            "La identidad de la empresa cambió.");
                        nitInicial = nit; configuracionCorreo = cfg[0];
                        int borrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
                        Diagnostico.Registrar(EventoFiscal.ReglasCargadas);
                        List<Pendiente> lote = LeerLotePendientes(c, borrador, token);
                        Diagnostico.Registrar(EventoFiscal.CandidatosEncontrados, filas: lote.Count);
                        int consultas = 0, recuperados = 0;
                        bool validado = false;
                        List<string> estados = new List<string>();
                        RevisarContadorSinOrigen(c, cfg[0], nit, estados, ref validado, ref consultas, token);
                        if (RevisionEnPausa()) return Publicar(lote.Count, 0,
                            "El proveedor pidió esperar; se conservan las ventas.", estados.ToArray(), true);
                        foreach (Pendiente f in lote)
                        {
                            using (Diagnostico.Iniciar(Seccion.RecuperarDocumento, f.Id, empresa, f.Numero))
                            {
                                Comprobar(token);
                                cursor = f.Id;
                                DateTime siguiente;
                                if (proximas.TryGetValue(f.Id, out siguiente) && siguiente > reloj()) continue;
                                // Pending continuity sale in its own resolution: counted as a
                                // provider call and handed to the first-send service instead of
                                // being queried here; a sale without continuity evidence is
                                // skipped without pausing.
                                if (f.Status == "PENDIENTE" && f.IdResolucion == f.Resolucion)
                                {
                                    if (consultas >= MaxConsultas) { cursor = f.Id - 1; break; }
                                    if (proveedorContinuidad == null || !PendienteNumeroLibreService.EsContinuidad(f.Evidencia)) continue;
                                    consultas++;
                                    PendienteNumeroLibreService envio = new PendienteNumeroLibreService(conexion, usuario, empresa, proveedorContinuidad, null, renderizar, correoInyectado, AgenteVigente);
                                    ResultadoPendienteNumeroLibre resultado = envio.Ejecutar(f.Id, f.Json, f.Evidencia, token);
                                    if (resultado.LimiteProveedorSegundos.HasValue)
                                        PosponerPorLimite(resultado.LimiteProveedorSegundos.Value);
                                    // A completed sale clears its retry state; any other outcome
                                    // backs off through Pausar.
                                    Comprobar(token); if (resultado.Completada) { recuperados++; proximas.Remove(f.Id); intentos.Remove(f.Id); } else Pausar(f.Id);
                                    estados.Add(resultado.RequiereCorreccion ? resultado.Mensaje : f.Numero + (resultado.Aceptada ? ": aceptada." : ": envío pendiente de confirmación."));
                                    if (RevisionEnPausa()) break;
                                    continue;
                                }
                                // A stored JSON that is unreadable or does not match the row's
                                // type, number or reservation pauses the sale without spending a
                                // provider call.
                                int numero; try { numero = NumeroDe(f); } catch(Exception) { estados.Add(f.Numero + ": requiere revisión de sus datos.");
                                    Pausar(f.Id); continue; }
                                string documento = f.Prefijo.Trim() + numero.ToString(CultureInfo.InvariantCulture);
                                if (consultas >= MaxConsultas) { cursor = f.Id - 1; break; }
                                // For draft rows the free-number entry is read before the provider
                                // query, so LiberarSiSigueIgual can later verify under lock that
                                // it did not change meanwhile.
                                NumeroEnBolsa anterior = f.IdResolucion == borrador ? LeerBolsa(c, f.Resolucion, numero) : null;
                                if (!validado) { proveedor.ValidarEmpresa(nit, cfg[0].Token, token); validado = true; }
                                IList<RespuestaSoenacModel> respuestas;
                                // The call is counted before it is made, so a failing call still
                                // uses up one of the three; a failure pauses the sale and ends the
                                // batch.
                                try { consultas++; respuestas = proveedor.Consultar(documento, cfg[0].Token, token); }
                                catch (OperationCanceledException) { throw; }
                                catch (Exception ex) { RegistrarLimiteProveedor(ex);
                                    Diagnostico.Error(ex, EventoFiscal.ConsultaIniciada, f.Id); Pausar(f.Id);
                                    estados.Add(documento + ": esperando conexión; se conserva la venta.");
                                    LogBradavel.Escribir("WARN", "Pendientes automáticos Id " + f.Id + ": consulta " + ex.GetType().Name);
                                    break; }
                                Comprobar(token);
                                List<RespuestaSoenacModel> aceptadas = new List<RespuestaSoenacModel>();
                                // Keeps only the provider entries that JsonAceptado matches
                                // against this sale's stored JSON, evidence, prefix and number.
                                foreach (RespuestaSoenacModel r in respuestas ?? new List<RespuestaSoenacModel>())
                                    if (RecuperacionBorradorService.JsonAceptado(r, f.Json, f.Evidencia, f.Prefijo.Trim(), numero) != null) aceptadas.Add(r);
                                // Completion needs exactly one matching entry and exactly one
                                // valid entry overall; two valid entries, or a valid entry for
                                // other content, fall to the rejection branch.
                                if (aceptadas.Count == 1 && respuestas.Count(e => e != null && e.is_valid == true) == 1)
                                {
                                    try {
                                        avisoCorreo = null;
                                        if (Completar(c, f, aceptadas[0], numero, token))
                                        { recuperados++; proximas.Remove(f.Id); intentos.Remove(f.Id); estados.Add(documento + ": recuperada." + avisoCorreo); }
                                        else { Pausar(f.Id); estados.Add(documento + ": registro pendiente de verificación; se revisará nuevamente."); }
                                    } catch (OperationCanceledException) { throw; }
                                    catch (Exception ex) { Diagnostico.Error(ex, EventoFiscal.Error, f.Id); Rollback(c);
                                      // After a failed completion the rollback runs; if it left
                                      // the connection closed the pass cannot go on with this
                                      // session, so it throws to restart with a new connection.
                                      if (c.State != System.Data.ConnectionState.Open) { Comprobar(token); throw new InvalidOperationException("La sesión SQL terminó; se reiniciará la tanda con contexto nuevo."); }
                                      Pausar(f.Id); estados.Add(documento + ": aceptación por completar; se revisará nuevamente.");
                                      LogBradavel.Escribir("WARN", "Pendientes automáticos Id " + f.Id + ": completar " + ex.GetType().Name); }
                                }
                                else { Pausar(f.Id); bool rechazoCompleto = RechazoCompleto(f, numero, respuestas);
                                    bool liberado = rechazoCompleto && LiberarSiSigueIgual(c, f, numero, anterior, cfg[0], respuestas, token);
                                    estados.Add(documento + (liberado ? ": número liberado tras confirmar el rechazo del envío." : rechazoCompleto ? ": requiere revisar el rechazo." : ": pendiente de confirmación.")); }
                            }
                        }
                        int[] ids = lote.Select(f => f.Id).ToArray();
                        // Counts how many of this batch still match Filtro after processing; the
                        // figure covers only this batch, so the status is always published as
                        // partial.
                        int total = ids.Length == 0 ? 0 : c.ExecuteScalar<int>(
                            "SELECT COUNT(*)" + TablasPorIds + " WHERE F.Id IN @Ids AND " + Filtro,
                            new { Ids = ids, Empresa = empresa, Borrador = borrador,
                                EnVuelo = ReglasConfirmacionNumero.MinutosEnVueloVigente }, commandTimeout: 3);
                        string mensaje = total == 0 ? "Revisión automática activa; puede continuar facturando."
                            : "Hay documentos en revisión automática; puede continuar facturando.";
                        return Publicar(total, recuperados, mensaje, estados.ToArray(), true);
                        }
                        finally { if (liderMantenido == null) SoltarLiderRevision(c); }
                    }
                }
                finally { Interlocked.Exchange(ref enCiclo, 0); }
            }
            catch (Exception ex) { Diagnostico.Error(ex, EventoFiscal.Error); throw; }
            }
        }
        /// <summary>
        /// Takes the text before the first hyphen and keeps its digits; "12.345-6" gives "12345"
        /// and null gives an empty string.
        /// </summary>
        private static string SoloNit(string s) { return new string((s ?? "").Split('-')[0].Where(char.IsDigit).ToArray()); }
        /// <summary>
        /// Checks one free-number entry per pass, in id order after cursorBolsa: state I, origin G,
        /// no origin or use sale, detail starting with the review marker, inside an active, current
        /// resolution range and below its counter. One provider call is spent; if exactly one valid
        /// entry is this company's own acceptance the entry becomes O, and if the provider has no
        /// records and the detail is exactly the no-sale counter text it becomes L.
        /// </summary>
        private void RevisarContadorSinOrigen(SqlConnection c, Configuracion cfg, string nit, List<string> estados,
            ref bool validado, ref int consultas, CancellationToken token)
        {
            const string marca = "Revisar disponibilidad fiscal: %";
            const string filtro = @"NL.Id>@Cursor AND NL.Estado='I' AND NL.Origen='G'
                    AND NL.IdFacturaVentaOrigen IS NULL AND NL.IdFacturaVentaUso IS NULL
                    AND NL.Detalle LIKE @Marca AND R.IdEmpresa=@Empresa AND R.Activo=1
                    AND R.Tipo IN(4,7) AND NL.Numero BETWEEN R.NumeroInicial AND R.NumeroFinal
                    AND NL.Numero<R.NumeroActual
                    AND CONVERT(date,GETDATE()) BETWEEN CONVERT(date,R.FechaExpedicion)
                    AND CONVERT(date,DATEADD(MONTH,R.DuracionMeses,R.FechaExpedicion))";
            NumeroEnBolsa fila = c.QuerySingleOrDefault<NumeroEnBolsa>(@"SELECT TOP(1) NL.Id,NL.IdResolucion Resolucion,NL.Numero,NL.Estado,
                NL.IdFacturaVentaOrigen Origen,NL.IdFacturaVentaUso Uso,NL.FechaLibre,NL.Detalle
                FROM __BradavelNumerosLibres NL JOIN ResolucionesFacturaVenta R ON R.Id=NL.IdResolucion
                WHERE " + filtro + " ORDER BY NL.Id", new
            { Cursor = cursorBolsa, Marca = marca, Empresa = empresa
            }, commandTimeout: 3);
            // No matching entry after the cursor resets it, so the next pass starts again from the
            // first entry.
            if (fila == null) { cursorBolsa = 0; return; }
            cursorBolsa = fila.Id;
            ResolucionFacturaVenta r = c.QuerySingle<ResolucionFacturaVenta>(
                @"SELECT Id,Tipo,ISNULL(Prefijo,'') Prefijo,NumeroInicial,NumeroFinal,
                resolution_id ResolutionIdDian FROM ResolucionesFacturaVenta WHERE Id=@Resolucion AND IdEmpresa=@Empresa",
                new { Resolucion = fila.Resolucion, Empresa = empresa }, commandTimeout: 3);
            Comprobar(token);
            string documento = r.Prefijo + fila.Numero.ToString(CultureInfo.InvariantCulture);
            // When an entry is found, validation runs here before any other provider call of the
            // pass and marks the pass validated, so the batch loop does not repeat it.
            proveedor.ValidarEmpresa(nit, cfg.Token, token);
            validado = true; consultas++;
            IList<RespuestaSoenacModel> respuestas;
            try { respuestas = proveedor.Consultar(documento, cfg.Token, token); }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex) { RegistrarLimiteProveedor(ex); estados.Add(documento + ": esperando confirmación de disponibilidad."); return; }
            Comprobar(token); if (respuestas == null) return;
            bool aceptadaPropia = respuestas.Count(a => a != null && a.is_valid == true) == 1 &&
                respuestas.Any(a => ValidacionNumeroActualService.EsAceptacionPropia(a, r, fila.Numero));
            bool noLlegoAlProveedor = respuestas.Count == 0 &&
                fila.Detalle == "Revisar disponibilidad fiscal: contador sin venta asignada";
            // Any other answer is not conclusive, so the entry stays as it is for a later pass.
            if (!aceptadaPropia && !noLlegoAlProveedor) return;
            // XACT_ABORT makes any SQL error abort the transaction; the finally rolls back
            // whatever is still open, including after the early returns below.
            c.Execute("SET XACT_ABORT ON;BEGIN TRAN;", commandTimeout: 3);
            try
            {
                // Locks the resolution row and confirms it still has the same type, prefix, range
                // and identifier, is current and active, has its counter beyond the number, and
                // that the stored token, identifier and tax number are the ones the call used.
                int actualizado = c.ExecuteScalar<int>(@"SELECT COUNT(*) FROM ResolucionesFacturaVenta WITH(UPDLOCK,ROWLOCK)
                    WHERE Id=@Id AND IdEmpresa=@Empresa AND Activo=1 AND Tipo=@Tipo AND ISNULL(Prefijo,'')=@Prefijo
                        AND NumeroInicial=@NumeroInicial AND NumeroFinal=@NumeroFinal AND NumeroActual>@Numero
                        AND ISNULL(resolution_id,-1)=ISNULL(@ResolutionIdDian,-1)
                        AND CONVERT(date,GETDATE()) BETWEEN CONVERT(date,FechaExpedicion) AND CONVERT(date,DATEADD(MONTH,DuracionMeses,FechaExpedicion))
                        AND EXISTS(SELECT 1 FROM ParametrosSistema P JOIN Empresas E ON E.Id=P.IdEmpresa WHERE P.IdEmpresa=@Empresa
                            AND P.TokenSoenac=@Token AND P.IdentificadorEmpresa=@Identificador AND E.NumIdentidad=@Nit)",
                    new { r.Id, Empresa = empresa, r.Tipo, r.Prefijo, r.NumeroInicial, r.NumeroFinal,
                        r.ResolutionIdDian, Numero = fila.Numero, cfg.Token, cfg.Identificador,
                        cfg.Nit }, commandTimeout: 3);
                if (actualizado != 1 || !MismaBolsa(fila, LeerBolsa(c, r.Id, fila.Numero, true))) return;
                // In the no-records case the counter must show no recorded attempt for this
                // number.
                if (noLlegoAlProveedor &&
                    ValidacionNumeroActualService.IntentoDelContador(c, empresa, r.Id, r.Prefijo,
                    fila.Numero) != 0) return;
                Comprobar(token);
                c.Execute(@"UPDATE __BradavelNumerosLibres SET Estado=@Estado,Detalle=@Detalle WHERE Id=@Id AND Estado='I'
                    AND IdFacturaVentaOrigen IS NULL AND IdFacturaVentaUso IS NULL", new { fila.Id,
                    Estado = aceptadaPropia ? "O" : "L", Detalle = aceptadaPropia ?
                        "O: aceptación confirmada en revisión de contador." :
                        "L: contador sin asignación, sin registros en el proveedor ni ventas locales." }, commandTimeout: 3);
                c.Execute("COMMIT;", commandTimeout: 3);
                estados.Add(documento + (aceptadaPropia ? ": ocupación confirmada." : ": número sin asignar disponible."));
            }
            finally { if (c.State == System.Data.ConnectionState.Open) c.Execute("IF @@TRANCOUNT>0 ROLLBACK;", commandTimeout: 3); }
        }
        /// <summary>
        /// Reads the entry for a resolution and number; with bloquear, UPDLOCK plus HOLDLOCK keeps
        /// the row, or its absence, fixed until the transaction ends. Resolucion and Numero are not
        /// selected, so they stay 0 in the result, and MismaBolsa does not compare them.
        /// </summary>
        private static NumeroEnBolsa LeerBolsa(SqlConnection c, int resolucion, int numero, bool bloquear = false)
        {
            string origen = bloquear ? "__BradavelNumerosLibres WITH(UPDLOCK,HOLDLOCK)" : "__BradavelNumerosLibres";
            return c.QuerySingleOrDefault<NumeroEnBolsa>("SELECT Id,Estado,IdFacturaVentaOrigen Origen,\r\n                IdFacturaVentaUso Uso,FechaLibre,Detalle FROM " + origen + " WHERE IdResolucion=@R AND Numero=@N", new { R = resolucion, N = numero }, commandTimeout: 3);
        }
        /// <summary>
        /// Two missing entries count as equal and one missing as different; otherwise id, state,
        /// links, free date and detail must all match.
        /// </summary>
        private static bool MismaBolsa(NumeroEnBolsa inicial, NumeroEnBolsa actual)
        {
            if (inicial == null || actual == null) return inicial == actual;
            return actual.Id == inicial.Id &&
                actual.Estado == inicial.Estado && actual.Origen == inicial.Origen &&
                actual.Uso == inicial.Uso && actual.FechaLibre == inicial.FechaLibre &&
                actual.Detalle == inicial.Detalle;
        }
        /// <summary>
        /// True only for a non-empty list in which every entry is in environment 1, has class POS
        /// for type 4 or FE or Invoice otherwise, is a definitive rejection and carries exactly
        /// this sale's payload; one accepted or foreign entry makes it false.
        /// </summary>
        private static bool RechazoCompleto(Pendiente f, int n, IList<RespuestaSoenacModel> entradas)
        {
            return entradas != null && entradas.Count > 0 && entradas.All(e => e != null && e.type_environment_id == 1 &&
                ((f.Tipo == 4 ? string.Equals(e.@class, "POS", StringComparison.OrdinalIgnoreCase) :
                    (string.Equals(e.@class, "FE", StringComparison.OrdinalIgnoreCase) || string.Equals(e.@class, "Invoice", StringComparison.OrdinalIgnoreCase))) &&
                 FirmaRespuestaSoenac.EsRechazoDefinitivo(e) &&
                 ReglasRecuperacionBorrador.PayloadExacto(e, f.Prefijo.Trim(), n, f.Json)));
        }
        /// <summary>
        /// Marks a draft as rejected and frees its number when the rejection is conclusive and
        /// nothing changed since the snapshot. Three cases qualify: a draft in state L with no
        /// reservation whose entry is the review entry pointing at it; a draft that reserved this
        /// number in state D, X or R; or a legacy draft with no reservation and no state. Returns
        /// true only after committing the release.
        /// </summary>
        private bool LiberarSiSigueIgual(SqlConnection c, Pendiente f, int n, NumeroEnBolsa anterior,
            Configuracion cfg, IList<RespuestaSoenacModel> entradas, CancellationToken token)
        {
            int borrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
            bool misma = !f.Anulado && f.IdResolucion == borrador &&
                !RecuperacionBorradorService.TieneEvidencia(f.Evidencia) &&
                string.IsNullOrWhiteSpace(f.Uuid) && f.Valida != true && f.Status != "00";
            if (!misma) return false;
            bool contadorSinOrigen = anterior != null && anterior.Estado == "I" &&
                anterior.Origen == f.Id && !anterior.Uso.HasValue && anterior.Detalle != null &&
                anterior.Detalle.StartsWith("Revisar disponibilidad fiscal: ", StringComparison.Ordinal);
            bool libreVenta = contadorSinOrigen && f.Estado == "L" && !f.NumeroReservado.HasValue;
            bool aplicadaLocalmente = f.NumeroReservado == n &&
                (f.Estado == "D" || f.Estado == "X" || f.Estado == "R");
            bool borradorLegado = EsLegadoSinReserva(f, borrador);
            if (!libreVenta && !aplicadaLocalmente && !borradorLegado) return false;
            // Outside the review-entry case, an existing entry must be in C or V, or in U used by
            // this same sale.
            if (!contadorSinOrigen && anterior != null && anterior.Estado != "C" && anterior.Estado != "V" &&
                (anterior.Estado != "U" || anterior.Uso != f.Id)) return false;
            Comprobar(token);
            c.Execute("SET XACT_ABORT ON;BEGIN TRAN;", commandTimeout: 3);
            try
            {
                // Locks and re-checks the resolution, that the number lies in its range below its
                // counter, and that the credentials are unchanged.
                int numeroActualizado = c.ExecuteScalar<int>(
                    @"SELECT COUNT(*) FROM ResolucionesFacturaVenta R WITH(UPDLOCK,ROWLOCK)
                    WHERE R.Id=@Resolucion AND R.IdEmpresa=@Empresa AND R.Prefijo=@Prefijo AND R.Tipo=@Tipo AND R.Activo=1
                    AND R.NumeroInicial=@NumeroInicial AND R.NumeroFinal=@NumeroFinal
                    AND ISNULL(R.resolution_id,-1)=ISNULL(@IdentificadorResolucion,-1)
                    AND @N BETWEEN R.NumeroInicial AND R.NumeroFinal AND R.NumeroActual>@N
                    AND CONVERT(date,GETDATE()) BETWEEN CONVERT(date,R.FechaExpedicion)
                        AND CONVERT(date,DATEADD(MONTH,R.DuracionMeses,R.FechaExpedicion))
                    AND EXISTS (SELECT 1 FROM ParametrosSistema P JOIN Empresas E ON E.Id=P.IdEmpresa
                        WHERE E.Id=@Empresa AND E.NumIdentidad=@Nit AND P.IdentificadorEmpresa=@Identificador AND P.TokenSoenac=@Token)",
                    new { Resolucion = f.Resolucion, Empresa = empresa, f.Prefijo, f.Tipo,
                        f.NumeroInicial, f.NumeroFinal, f.IdentificadorResolucion, N = n,
                        Nit = cfg.Nit, cfg.Identificador, cfg.Token }, commandTimeout: 3);
                if (numeroActualizado != 1 || !MismaBolsa(anterior, LeerBolsa(c, f.Resolucion, n, true)))
                    return false;
                // Locks the sale row and compares it with the snapshot behind the decision; any
                // change in reservation, state, status, JSON, evidence or modification time
                // abandons the release.
                Pendiente actual = c.QuerySingleOrDefault<Pendiente>(
                    "SELECT " + Campos + Tablas.Replace("FacturasVenta F", "FacturasVenta F WITH(UPDLOCK,ROWLOCK)")
                    + " WHERE F.Id=@Id", new { Id = f.Id, Empresa = empresa, Borrador = borrador }, commandTimeout: 3);
                if (actual == null || actual.Anulado || actual.IdResolucion != f.IdResolucion ||
                    actual.Resolucion != f.Resolucion || actual.Raiz != f.Raiz ||
                    actual.NumeroReservado != f.NumeroReservado || actual.Estado != f.Estado ||
                    actual.Status != f.Status || actual.Valida != f.Valida ||
                    actual.Uuid != f.Uuid || actual.Json != f.Json ||
                    actual.FechaModifico != f.FechaModifico || actual.Evidencia != f.Evidencia)
                    return false;
                bool propioPorManual = anterior != null && anterior.Estado == "U" && anterior.Uso == f.Id;
                // The counter's recorded attempt for this number must be this sale, except when
                // the number was applied locally, is held in U by this sale, and its rejection
                // history is conclusive.
                if (ValidacionNumeroActualService.IntentoDelContador(c, empresa, f.Resolucion,
                    f.Prefijo.Trim(), n) != f.Id &&
                    !(aplicadaLocalmente && propioPorManual && ValidacionNumeroActualService.
                      HistorialRechazadoConcluyente(c, empresa, f.Resolucion, f.Prefijo.Trim(), n,
                      f.Tipo, entradas, f.Id, true)))
                    return false;
                Comprobar(token);
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(entradas);
                // The serialized provider entries are measured as UTF-16 bytes, and more than 4
                // MiB abandons the release.
                if (System.Text.Encoding.Unicode.GetByteCount(json) > 4 * 1024 * 1024)
                    return false;
                // The new evidence holds a diagnostic line, cut to 300 characters together with
                // the previous diagnostic, followed by the raw provider entries.
                string diagnostico = DiagnosticoReserva.Componer("L", ClaseFallaEnvio.RechazoDefinitivo, 200, "OK",
                    DateTime.Now, "Rechazo propio confirmado en revisión automática") + " | " +
                    DiagnosticoReserva.SoloDiagnostico(f.Evidencia);
                if (diagnostico.Length > 300) diagnostico = diagnostico.Substring(0, 300);
                // Sets status 99 on the draft; zero rows means it already left the draft
                // resolution, and the release stops.
                if (c.Execute(@"UPDATE FacturasVenta SET status_code='99',is_valid=0,RespuestaSoenac=@Respuesta
                    WHERE Id=@Id AND IdEmpresa=@Empresa AND IdResolucion=@Borrador", new {
                        f.Id, Empresa = empresa, Borrador = borrador, Respuesta = diagnostico + "\n<<RESPUESTA>>\n" + json
                    }, commandTimeout: 3) != 1) return false;
                if (libreVenta)
                {
                    // Rewrites the detail keeping the text after the marker: LEN ignores the
                    // marker's trailing space, so LEN(@Marca)+2 points just past it, and the
                    // result is cut to 400 characters.
                    if (c.Execute(@"UPDATE __BradavelNumerosLibres SET Estado='L',
                        Detalle=LEFT('Disponibilidad confirmada tras rechazo propio. '+SUBSTRING(Detalle,LEN(@Marca)+2,400),400)
                        WHERE Id=@Id AND Estado='I' AND IdFacturaVentaUso IS NULL AND IdFacturaVentaOrigen=@Factura",
                        new { Id = anterior.Id, Factura = f.Id,
                            Marca = "Revisar disponibilidad fiscal: " }, commandTimeout: 3) != 1) return false;
                }
                else
                {
                    if (contadorSinOrigen && c.Execute(@"UPDATE __BradavelNumerosLibres SET Estado='C'
                        WHERE Id=@Id AND Estado='I' AND IdFacturaVentaOrigen=@Factura AND IdFacturaVentaUso IS NULL",
                        new { Id = anterior.Id, Factura = f.Id }, commandTimeout: 3) != 1) return false;
                    // Tells the repository whether any entry rejects the number itself, judged
                    // from the joined response text.
                    bool rechazoNumeroActual = entradas.Any(e =>
                        ReglasConfirmacionNumero.EsRechazoDelNumero(
                            FirmaRespuestaSoenac.TextoUnido(e)));
                    // Legacy drafts put the number back with code J and the others with X.
                    ResultadoMarcarLibre retiro = new SqlServerResolucionFacturaVentaRepository()
                        .MarcarNumeroLibreEnConexion(c, f.Id, f.Resolucion, f.Prefijo, n,
                        borradorLegado ? "J" : "X", usuario, "Rechazo propio confirmado en revisión automática",
                        0, ReglasConfirmacionNumero.MinutosEnVueloVigente, true, borradorLegado, true,
                        rechazoNumeroActual);
                    if (retiro != ResultadoMarcarLibre.Marcado &&
                        retiro != ResultadoMarcarLibre.MarcadoRetiradoPorRechazos)
                        return false;
                    // When the repository retired the number because of its rejections, that
                    // change is committed but false is returned, so the cycle shows the rejection
                    // as needing review.
                    if (retiro == ResultadoMarcarLibre.MarcadoRetiradoPorRechazos)
                    { c.Execute("COMMIT;", commandTimeout: 3); return false; }
                }
                c.Execute("COMMIT;", commandTimeout: 3); return true;
            }
            finally { if (c.State == System.Data.ConnectionState.Open) c.Execute("IF @@TRANCOUNT>0 ROLLBACK;", commandTimeout: 3); }
        }
        /// <summary>
        /// Reads the stored JSON strictly and returns its number when it is positive,
        /// EsFacturaCompleta accepts it, type_document_id is "14" for type 4 or "1" otherwise, and
        /// any reservation equals it; every other case throws.
        /// </summary>
        private static int NumeroDe(Pendiente f)
        {
            JObject fiscal = ReglasRecuperacionBorrador.LeerEstricto(f.Json);
            int n;
            if (int.TryParse((string)fiscal["number"], out n) && n > 0 &&
                ReglasRecuperacionBorrador.EsFacturaCompleta(fiscal, n) &&
                (string)fiscal["type_document_id"] == (f.Tipo == 4 ? "14" : "1") &&
                (f.NumeroReservado == null || f.NumeroReservado == n)) return n;
            throw new InvalidOperationException("No se identificó el documento enviado.");
        }
        /// <summary>
        /// Back-off capped at five attempts and 300 seconds: the nth pause is min(300, 30 ×
        /// 2^(n−1)) seconds, so 30, 60, 120, 240, then 300 from the fifth attempt on.
        /// </summary>
        private void Pausar(int id) { int n; intentos.TryGetValue(id, out n); n = Math.Min(5, n + 1); intentos[id] = n;
            proximas[id] = reloj().AddSeconds(Math.Min(300, 30 * Math.Pow(2, n - 1))); }
        /// <summary>
        /// Builds the status with local time, raises EstadoCambiado through a copy of the delegate,
        /// and ignores handler exceptions so a subscriber failure cannot stop the review.
        /// </summary>
        private EstadoPendientesAutomaticos Publicar(int total, int recuperados, string mensaje, string[] documentos, bool cantidadParcial = false)
        {
            EstadoPendientesAutomaticos estado = new EstadoPendientesAutomaticos { Cantidad = total, CantidadEsParcial = cantidadParcial,
                Recuperados = recuperados, Mensaje = mensaje, Documentos = documentos,
                Revision = DateTime.Now };
            Action<EstadoPendientesAutomaticos> notificar = EstadoCambiado;
            if (notificar != null) try { notificar(estado); } catch { }
            return estado;
        }
        /// <summary>
        /// Legacy draft: in the draft resolution with no reserved number and a null or empty state.
        /// </summary>
        private static bool EsLegadoSinReserva(Pendiente f, int borrador)
        {
            return f.IdResolucion == borrador && !f.NumeroReservado.HasValue &&
                string.IsNullOrEmpty(f.Estado);
        }
        /// <summary>
        /// Decides whether a legacy draft owns an accepted number when many legacy drafts share one
        /// target resolution. No other draft may reserve the number, there must be between one and
        /// 1000 unreserved drafts (1001 are read to detect overflow) including this one, their rows
        /// are locked, their texts must total at most 4 MiB, and exactly one of them, this sale,
        /// must match the response.
        /// </summary>
        private bool PropietarioLegadoUnico(SqlConnection c, Pendiente f, RespuestaSoenacModel respuesta,
            int n, int borrador, CancellationToken ct)
        {
            if (!f.NumeroInicial.HasValue || !f.NumeroFinal.HasValue || n < f.NumeroInicial.Value ||
                n > f.NumeroFinal.Value) return false;
            if (c.ExecuteScalar<int>(@"SELECT COUNT(*) FROM FacturasVenta
                WHERE Id<>@Id AND IdEmpresa=@Empresa AND IdResolucion=@Borrador
                AND CorrelativoUnicoCarga=CONVERT(nvarchar(50),@Resolucion) AND NumeroReservado=@Numero",
                new { f.Id, Empresa = empresa, Borrador = borrador, f.Resolucion, Numero = n }, commandTimeout: 3) != 0)
                return false;
            int[] ids = c.Query<int>(@"SELECT TOP(1001) Id FROM FacturasVenta
                WHERE IdEmpresa=@Empresa AND IdResolucion=@Borrador AND Anulado=0 AND NumeroReservado IS NULL
                AND CorrelativoUnicoCarga=CONVERT(nvarchar(50),@Resolucion) ORDER BY Id",
                new { Empresa = empresa, Borrador = borrador, f.Resolucion }, commandTimeout: 3).ToArray();
            if (ids.Length == 0 || ids.Length > 1000 || !ids.Contains(f.Id)) return false;
            c.Execute(@"SELECT Id FROM FacturasVenta WITH(UPDLOCK,ROWLOCK,FORCESEEK) WHERE Id IN @Ids;",
                new { Ids = ids }, commandTimeout: 3);
            long bytes = c.ExecuteScalar<long>(
                @"SELECT ISNULL(SUM(CONVERT(bigint,ISNULL(DATALENGTH(JsonSoenac),0))
                +CONVERT(bigint,ISNULL(DATALENGTH(RespuestaSoenac),0))),0) FROM FacturasVenta WHERE Id IN @Ids",
                new { Ids = ids }, commandTimeout: 3);
            if (bytes > 4L * 1024 * 1024) return false;
            IEnumerable<DatosLegado> legados = c.Query<DatosLegado>(
                @"SELECT Id,JsonSoenac Json,RespuestaSoenac Evidencia FROM FacturasVenta
                WHERE Id IN @Ids AND IdEmpresa=@Empresa AND IdResolucion=@Borrador AND Anulado=0 AND NumeroReservado IS NULL
                AND CorrelativoUnicoCarga=CONVERT(nvarchar(50),@Resolucion)", new { Ids = ids, Empresa = empresa, Borrador = borrador, f.Resolucion }, commandTimeout: 3);
            int compatibles = 0, ganador = 0;
            foreach (DatosLegado legado in legados)
            {
                Comprobar(ct);
                if (RecuperacionBorradorService.JsonAceptado(respuesta, legado.Json,
                    legado.Evidencia, f.Prefijo.Trim(), n) != null)
                { compatibles++; ganador = legado.Id; if (compatibles > 1) return false; }
            }
            return compatibles == 1 && ganador == f.Id;
        }
        /// <summary>
        /// Entry for completing a pending free-number sale: reloads the row and requires it outside
        /// the draft resolution, PENDIENTE in state A, reserving this number, with its own evidence
        /// and ownership confirmed; the email configuration then gets the validated token and
        /// identifier, with no tax number, before completion.
        /// </summary>
        internal bool CompletarPendienteNumeroLibre(SqlConnection c, int id, RespuestaSoenacModel respuesta, int n,
            string tokenValidado, string identificadorValidado, CancellationToken token)
        {
            Comprobar(token);
            int borrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
            Pendiente f = c.Query<Pendiente>("SELECT " + Campos + Tablas + " WHERE F.Id=@Id", new
            {
                Id = id, Empresa = empresa, Borrador = borrador
            }, commandTimeout: 3).SingleOrDefault();
            if (f == null || f.Anulado || f.IdResolucion == borrador ||
                f.Status != "PENDIENTE" || f.Estado != "A" || f.NumeroReservado != n ||
                !PendienteNumeroLibreService.EsEvidencia(f.Evidencia) ||
                !PendienteNumeroLibreService.Propiedad(c, id, f.IdResolucion, n)) return false;
            configuracionCorreo = new Configuracion { Token = tokenValidado, Identificador = identificadorValidado };
            return Completar(c, f, respuesta, n, token, true);
        }
        /// <summary>
        /// Completes an accepted sale in three stages. Outside any transaction it rebuilds the
        /// accepted JSON, works out the date and due date and generates the QR. In one transaction
        /// it takes family and uuid locks, relocks resolution, entry, sale and details, re-compares
        /// the sale with the snapshot and writes acceptance, status and stock. Then it renders the
        /// PDF, swaps in the final evidence, sends the email and closes; false at any stage leaves
        /// the sale for another pass.
        /// </summary>
        private bool Completar(SqlConnection c, Pendiente f, RespuestaSoenacModel respuesta, int n,
            CancellationToken token, bool pendienteLibre = false)
        {
            using (Diagnostico.Iniciar(Seccion.RecuperarDocumento, f.Id, empresa, f.Numero))
            {
                Diagnostico.IdentificarConexion(conexion);
                try
                {
                    Comprobar(token);
                    string json = RecuperacionBorradorService.JsonAceptado(respuesta, f.Json, f.Evidencia, f.Prefijo.Trim(), n);
                    // A missing uuid, or one longer than the 200 characters the uuid lock
                    // converts, stops completion.
                    if (respuesta.uuid == null || respuesta.uuid.Length > 200) return false;
                    if (json == null) return false;
                    // True when the accepted JSON differs from the stored one, meaning the stored
                    // JSON, date and due date must be replaced.
                    bool actualizaFiscal = !string.Equals(json, f.Json, StringComparison.Ordinal);
                    DateTime fecha = f.Fecha;
                    DateTime? vence = f.Vencimiento;
                    if (actualizaFiscal)
                    {
                        JObject enviado = ReglasRecuperacionBorrador.LeerEstricto(json);
                        // The accepted moment is date plus time from the JSON in yyyy-MM-dd
                        // HH:mm:ss; the stored date changes when it differs at second precision,
                        // or always for a free-number sale that began as save-only.
                        DateTime momento = DateTime.ParseExact((string)enviado["date"] + " " + (string)enviado["time"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                        if (f.Fecha.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) !=
                            momento.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) ||
                            (pendienteLibre && PendienteNumeroLibreService.NacioSoloGuardar(f.Evidencia)))
                            fecha = momento;
                        DateTime? reconstruido = pendienteLibre
                            ? PendienteNumeroLibreService.VencimientoDelDocumento(enviado)
                            : (RecuperacionBorradorService.VencimientoContado(enviado) ??
                               RecuperacionBorradorService.VencimientoCredito(enviado));
                        // The due date is replaced only when the row already had one and a new one
                        // could be rebuilt, so a sale without a due date never gains one.
                        if (vence.HasValue && reconstruido.HasValue) vence = reconstruido;
                    }
                    bool actualizaMomento = false;
                    // For a free-number sale with unchanged JSON, the stored moment and due date
                    // may still need correcting from the moment written in the document.
                    if (pendienteLibre && !actualizaFiscal)
                    {
                        JObject enviado = ReglasRecuperacionBorrador.LeerEstricto(json);
                        string textoMomento = PendienteNumeroLibreService.MomentoEscrito(enviado);
                        DateTime momento;
                        if (textoMomento != null && DateTime.TryParseExact(textoMomento,
                            "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture,
                            DateTimeStyles.None, out momento))
                        {
                            DateTime? reconstruido = PendienteNumeroLibreService.VencimientoDelDocumento(enviado);
                            // The due date is touched only when both dates exist; when only its
                            // day differs, the moment stays and just the due date changes.
                            bool vencimientoIgualOriginal = vence.HasValue && reconstruido.HasValue;
                            if (f.Fecha.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) != textoMomento ||
                                PendienteNumeroLibreService.NacioSoloGuardar(f.Evidencia))
                            {
                                actualizaMomento = true; fecha = momento;
                                if (vencimientoIgualOriginal) vence = reconstruido;
                            }
                            else if (vencimientoIgualOriginal && vence.Value.Date != reconstruido.Value.Date)
                            { actualizaMomento = true; vence = reconstruido; }
                        }
                    }
                    Diagnostico.Registrar(EventoFiscal.AceptacionVerificada);
                    Diagnostico.Registrar(EventoFiscal.QrSolicitado);
                    string qr = string.IsNullOrWhiteSpace(respuesta.qr_data) ? null : PromocionBorradorService.GenerarQRBase64(respuesta.qr_data);
                    Diagnostico.Registrar(EventoFiscal.QrGenerado, confirmado: qr != null);
                    // Without a QR there is no completion, since the final update and the closing
                    // marker need QR data on the row.
                    if (qr == null) return false;
                    int borrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
                    try
                    {
                        c.Execute("SET XACT_ABORT ON; BEGIN TRAN;", commandTimeout: 3);
                        // Transaction-owned locks on the sale family, keyed by Raiz and taken
                        // without waiting; if another session holds either, the transaction is
                        // rolled back and the sale is retried later. Commit or rollback releases
                        // them.
                        foreach (string recurso in new[] { "BradavelRecuperacionFamilia_" + f.Raiz,
                            "BradavelFamiliaVenta_" + f.Raiz })
                            if (c.ExecuteScalar<int>(@"DECLARE @N int; EXEC @N=sp_getapplock
                        @Resource=@R,@LockMode='Exclusive',@LockOwner='Transaction',@LockTimeout=0;SELECT @N;", new { R = recurso }, commandTimeout: 3) < 0)
                            { Rollback(c); return false; }
                        // Locks the accepted uuid by name: the upper-cased uuid is hashed with
                        // SHA-256 and written as 64 hex characters, giving a fixed-length resource
                        // name within sp_getapplock's 255-character limit, so two sales cannot
                        // complete with the same uuid at the same time.
                        int aceptacion = c.ExecuteScalar<int>(
                            @"DECLARE @N int,@R nvarchar(255);
                    SET @R=N'BradavelAceptacionUuid_'+CONVERT(varchar(64),HASHBYTES('SHA2_256',CONVERT(nvarchar(200),UPPER(@Uuid))),2);
                    EXEC @N=sp_getapplock @Resource=@R,@LockMode='Exclusive',@LockOwner='Transaction',@LockTimeout=0;SELECT @N;", new { Uuid = respuesta.uuid }, commandTimeout: 3);
                        if (aceptacion < 0) { Rollback(c); return false; }
                        // Rows are locked in a fixed order, resolution, free-number entry, sale,
                        // then details, before any write.
                        c.Execute("SELECT Id FROM ResolucionesFacturaVenta WITH(UPDLOCK,ROWLOCK) WHERE Id=@Id;", new { Id = f.Resolucion }, commandTimeout: 3);
                        c.Execute("SELECT Id FROM __BradavelNumerosLibres WITH(UPDLOCK,HOLDLOCK) WHERE IdResolucion=@R AND Numero=@N;", new { R = f.Resolucion, N = n }, commandTimeout: 3);
                        Pendiente actual = c.QuerySingleOrDefault<Pendiente>(
                            "SELECT " + Campos +
                            Tablas.Replace("FacturasVenta F", "FacturasVenta F WITH(UPDLOCK,HOLDLOCK)") +
                            " WHERE F.Id=@Id", new { Id = f.Id, Empresa = empresa, Borrador = borrador }, commandTimeout: 3);
                        // Any difference from the snapshot, with JSON and evidence compared
                        // ordinally, means another session changed the sale, and completion is
                        // abandoned.
                        if (actual == null || actual.Anulado || actual.FechaModifico != f.FechaModifico ||
                            actual.Raiz != f.Raiz || actual.IdResolucion != f.IdResolucion ||
                            actual.NumeroReservado != f.NumeroReservado || actual.Estado != f.Estado ||
                            actual.Resolucion != f.Resolucion || actual.Tipo != f.Tipo ||
                            actual.Prefijo != f.Prefijo || actual.NumeroInicial != f.NumeroInicial ||
                            actual.NumeroFinal != f.NumeroFinal || actual.IdCliente != f.IdCliente ||
                            actual.Fecha != f.Fecha || actual.Vencimiento != f.Vencimiento ||
                            actual.Status != f.Status || actual.Valida != f.Valida || actual.Uuid != f.Uuid ||
                            !string.Equals(actual.Json, f.Json, StringComparison.Ordinal) ||
                            !string.Equals(actual.Evidencia, f.Evidencia, StringComparison.Ordinal))
                        { Rollback(c); return false; }
                        int[] detalles = c.Query<int>("SELECT Id FROM FacturasVentaDetalle WHERE IdFacturaVenta=@Id ORDER BY Id", new { Id = f.Id }, commandTimeout: 3).ToArray();
                        // A sale with no detail rows, or more than 1000, is not completed.
                        if (detalles.Length == 0 || detalles.Length > 1000)
                        { Rollback(c); return false; }
                        c.Execute(@"SELECT Id FROM FacturasVentaDetalle WITH(UPDLOCK,ROWLOCK,FORCESEEK) WHERE Id IN @Ids AND IdFacturaVenta=@Id;", new { Id = f.Id, Ids = detalles }, commandTimeout: 3);
                        RecuperacionBorradorService.ValidarVentaGuardada(c, f.Id, json, null);
                        // Another sale already holding this uuid stops completion.
                        if (c.ExecuteScalar<int>(@"SELECT COUNT(*) FROM FacturasVenta
                    WHERE uuid=@Uuid AND Id<>@Id", new { Id = f.Id, respuesta.uuid }, commandTimeout: 3) != 0)
                        { Rollback(c); return false; }
                        bool ofrecidaOperador = pendienteLibre && actual.Status == "PENDIENTE" &&
                            actual.Estado == "A" && actual.NumeroReservado == n &&
                            PendienteNumeroLibreService.EsEvidencia(actual.Evidencia) &&
                            PendienteNumeroLibreService.Propiedad(c, f.Id, f.IdResolucion, n);
                        // A draft row passes outright. Otherwise the row must be in its own
                        // resolution and be either the operator-offered pending sale or already
                        // accepted with this uuid, and its stored Numero must equal prefix plus
                        // number.
                        bool mismoNumero = f.IdResolucion == borrador ||
                            (f.IdResolucion == f.Resolucion && (ofrecidaOperador ||
                             (actual.Status == "00" && actual.Valida == true && actual.Uuid == respuesta.uuid))) &&
                            f.Numero == f.Prefijo.Trim() + n.ToString(CultureInfo.InvariantCulture);
                        if (!mismoNumero) { Rollback(c); return false; }
                        bool borradorLegado = EsLegadoSinReserva(actual, borrador);
                        if (borradorLegado && !PropietarioLegadoUnico(c, actual, respuesta, n, borrador, token)) { Rollback(c); return false; }
                        // A non-legacy draft without a reservation may complete only when the
                        // resolution counter is already past this number.
                        if (!borradorLegado && f.IdResolucion == borrador && !f.NumeroReservado.HasValue &&
                            actual.NumeroActual <= n)
                        { Rollback(c); return false; }
                        // Existing recovery evidence is reused; otherwise a new record keeps the
                        // original JSON and previous response under a fresh attempt id.
                        JObject evidencia = RecuperacionBorradorService.LeerEvidencia(f.Evidencia) ?? new JObject {
                            ["bradavel_recuperacion"] = 1, ["intento"] = Guid.NewGuid().ToString("N"),
                            ["json_original"] = ReglasRecuperacionBorrador.LeerEstricto(f.Json),
                            ["respuesta_anterior"] = f.Evidencia
                        };
                        if (f.IdResolucion == borrador || ofrecidaOperador)
                            RecuperacionBorradorService.MarcarHoraPrimeraAceptacion(evidencia, c);
                        evidencia["fase"] = "finalizacion";
                        evidencia["uuid_aceptado"] = respuesta.uuid;
                        // The PDF is rebuilt when the operator offered the sale, the JSON changed,
                        // the QR was missing, or an earlier pass already asked for it.
                        evidencia["pdf_reconstruir"] = ofrecidaOperador || actualizaFiscal ||
                            !f.TieneQr || evidencia["pdf_reconstruir"] != null &&
                            (bool?)evidencia["pdf_reconstruir"] == true;
                        // Stock is discounted once per sale outside the draft resolution;
                        // stock_completado is set right after, so a repeated completion does not
                        // discount again.
                        bool descontarStock = f.IdResolucion != borrador &&
                            (evidencia["stock_completado"] == null ||
                             (bool?)evidencia["stock_completado"] != true);
                        evidencia["stock_completado"] = true;
                        // The email flag is set only the first time, true unless the customer is
                        // the final-consumer client.
                        if ((f.IdResolucion == borrador || ofrecidaOperador) && evidencia["correo_pendiente"] == null)
                            evidencia["correo_pendiente"] = f.IdCliente != Convert.ToInt32(Enumeradores.Clientes.ConsumidorFinal);
                        evidencia["respuesta"] = JToken.FromObject(respuesta);
                        string marca = "RECUPERACION_MISMO_NUMERO\n<<RESPUESTA>>\n" +
                            evidencia.ToString(Newtonsoft.Json.Formatting.None);
                        Comprobar(token);
                        c.Execute(@"UPDATE FacturasVenta SET RespuestaSoenac=@E WHERE Id=@Id AND IdEmpresa=@Empresa",
                            new { Id = f.Id, Empresa = empresa, E = marca }, commandTimeout: 3);
                        // Stored JSON and dates change here only for non-draft rows; draft rows
                        // receive them through the repository below.
                        if (f.IdResolucion != borrador && actualizaFiscal)
                            c.Execute(@"UPDATE FacturasVenta SET JsonSoenac=@Json,Fecha=@Fecha,FechaVencimiento=@Vence WHERE Id=@Id AND IdEmpresa=@Empresa",
                                new { Id = f.Id, Empresa = empresa, Json = json, Fecha = fecha, Vence = vence }, commandTimeout: 3);
                        else if (f.IdResolucion != borrador && ofrecidaOperador && actualizaMomento)
                            c.Execute(@"UPDATE FacturasVenta SET Fecha=@Fecha,FechaVencimiento=@Vence WHERE Id=@Id AND IdEmpresa=@Empresa",
                                new { Id = f.Id, Empresa = empresa, Fecha = fecha, Vence = vence }, commandTimeout: 3);
                        if (f.IdResolucion == borrador)
                        {
                            // The draft is handed to the repository with the accepted JSON, dates
                            // and response; anything but one affected row rolls back, and a
                            // matching review entry in the free-number table then becomes O.
                            SqlServerFacturaVentaBorradorRepository repositorio =
                                new SqlServerFacturaVentaBorradorRepository(c, json, fecha, vence, borradorLegado ? f.Json : null);
                            ResultadoPromocionFila promocionFila = repositorio.PromoverFilaSiSigueBorrador(
                                f.Id, f.Resolucion, f.Prefijo.Trim(), n, false, borradorLegado &&
                                actual.NumeroActual == n, respuesta.uuid, respuesta.status_code,
                                respuesta.number, respuesta.issue_date, usuario,
                                ReglasConfirmacionNumero.MinutosEnVueloVigente, borrador);
                            if (promocionFila.Filas != 1) { Rollback(c); return false; }
                            c.Execute(@"UPDATE __BradavelNumerosLibres SET Estado='O',Detalle='O: aceptación confirmada para la venta de origen.'
                        WHERE IdResolucion=@Resolucion AND Numero=@N AND Estado='I' AND IdFacturaVentaOrigen=@Id
                            AND IdFacturaVentaUso IS NULL AND Detalle LIKE @Marca",
                                new { Resolucion = f.Resolucion, N = n, Id = f.Id,
                                    Marca = "Revisar disponibilidad fiscal: %" }, commandTimeout: 3);
                        }
                        else
                        {
                            if (ofrecidaOperador)
                            {
                                // Operator-offered sale: set to accepted with the uuid; the WHERE
                                // repeats the expected state, so a concurrent change affects no
                                // rows and the transaction rolls back.
                                if (c.Execute(@"UPDATE FacturasVenta SET status_code='00',is_valid=1,uuid=@Uuid
                            WHERE Id=@Id AND IdEmpresa=@Empresa AND Anulado=0
                                AND status_code='PENDIENTE' AND EstadoNumeroReservado='A'
                                AND NumeroReservado=@N",
                                    new { Id = f.Id, Empresa = empresa, Uuid = respuesta.uuid,
                                        N = n }, commandTimeout: 3) != 1) { Rollback(c); return false; }
                            }
                            if (descontarStock)
                            {
                                int[] productos = c.Query<int>(
                                    "SELECT DISTINCT IdProducto FROM FacturasVentaDetalle WHERE IdFacturaVenta=@Id AND IdTipoItem=@Tipo AND IdProducto IS NOT NULL ORDER BY IdProducto",
                                    new { Id = f.Id, Tipo = Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto) }, commandTimeout: 3).ToArray();
                                foreach (int producto in productos) c.Execute(
                                    "EXEC ModificarProductoSaldoActual @Id=@Producto,@IdUsuarioModifico=@Usuario",
                                    new { Producto = producto, Usuario = usuario }, commandTimeout: 3);
                            }
                        }
                        // The QR is overwritten when the JSON changed or the operator offered the
                        // sale; otherwise an existing QR is kept.
                        GuardarRespuesta(c, f, respuesta, marca, qr, actualizaFiscal || ofrecidaOperador);
                        Comprobar(token);
                        c.Execute("COMMIT;", commandTimeout: 3);
                    }
                    catch { Rollback(c); throw; }
                    Diagnostico.Registrar(EventoFiscal.DatosGuardados, confirmado: true);
                    Comprobar(token);
                    // After commit the row is re-read for its new evidence, PDF presence and
                    // modification time, which the final update requires unchanged.
                    Pendiente preparado = c.Query<Pendiente>("SELECT " + Campos + Tablas + " WHERE F.Id=@Id", new { Id = f.Id, Empresa = empresa, Borrador = borrador }, commandTimeout: 3).Single();
                    bool reconstruir = ((bool?)RecuperacionBorradorService.LeerEvidencia(preparado.Evidencia)?["pdf_reconstruir"]) == true;
                    string pdfAnterior = c.ExecuteScalar<string>("SELECT PDFBase64FE FROM FacturasVenta WHERE Id=@Id AND IdEmpresa=@Empresa", new { Id = f.Id, Empresa = empresa }, commandTimeout: 3);
                    Diagnostico.Registrar(!preparado.TienePdf || reconstruir ? EventoFiscal.PdfIniciado :
                        EventoFiscal.PdfOmitido);
                    string pdf = !preparado.TienePdf || reconstruir ? renderizar(c, f.Id, usuario, token) : null; Diagnostico.Registrar(EventoFiscal.PdfGenerado, null, null, null, null, null, pdf?.Length);
                    Comprobar(token);
                    // A needed PDF that could not be rendered stops before the final update; the
                    // committed acceptance and evidence remain, so a later pass retries the PDF.
                    if ((!preparado.TienePdf || reconstruir) && string.IsNullOrEmpty(pdf)) return false;
                    JObject final = RecuperacionBorradorService.LeerEvidencia(preparado.Evidencia);
                    if (final == null) return false;
                    final["fase"] = "finalizacion"; final["pdf_reconstruir"] = false;
                    string empacada = Empacar(final);
                    // Compare-and-swap: the PDF and final evidence are written only if uuid,
                    // state, modification time, JSON, evidence and previous PDF are exactly as
                    // just read. Binary collation plus DATALENGTH makes the comparison exact,
                    // including case and trailing spaces; when not rebuilding, an existing PDF is
                    // kept.
                    int guardados = c.Execute(@"UPDATE FacturasVenta SET PDFBase64FE=CASE WHEN @Reemplazar=1 THEN @Pdf WHEN DATALENGTH(PDFBase64FE)>0 THEN PDFBase64FE ELSE @Pdf END,
                RespuestaSoenac=@Final WHERE Id=@Id AND IdEmpresa=@Empresa AND Anulado=0 AND uuid=@Uuid AND status_code='00' AND is_valid=1
                AND EstadoNumeroReservado='A' AND FechaModifico=@Modifico
                AND JsonSoenac COLLATE Latin1_General_BIN2=@Json COLLATE Latin1_General_BIN2 AND DATALENGTH(JsonSoenac)=DATALENGTH(@Json)
                AND RespuestaSoenac COLLATE Latin1_General_BIN2=@Anterior COLLATE Latin1_General_BIN2
                AND DATALENGTH(RespuestaSoenac)=DATALENGTH(@Anterior) AND DATALENGTH(QRBase64)>0
                AND ISNULL(PDFBase64FE,'') COLLATE Latin1_General_BIN2=ISNULL(@PdfAnterior,'') COLLATE Latin1_General_BIN2
                AND ISNULL(DATALENGTH(PDFBase64FE),0)=ISNULL(DATALENGTH(@PdfAnterior),0)
                AND ((@Reemplazar=1 AND DATALENGTH(@Pdf)>0) OR (@Reemplazar=0 AND (DATALENGTH(PDFBase64FE)>0 OR DATALENGTH(@Pdf)>0)))",
                        new { Id = f.Id, Empresa = empresa, Uuid = respuesta.uuid, Modifico = preparado.FechaModifico,
                            Json = json, Anterior = preparado.Evidencia, Final = empacada, Pdf = pdf,
                            Reemplazar = reconstruir, PdfAnterior = pdfAnterior }, commandTimeout: 3);
                    // Completion counts only when the swap hit one row and the email step and
                    // closing marker also succeeded.
                    return guardados == 1 && CompletarCorreoYCerrar(c, f.Id, respuesta.uuid, token);
                }
                catch (Exception ex) { Diagnostico.Error(ex, EventoFiscal.Error); throw; }
            }
        }
        /// <summary>
        /// Recovery prefix followed by the compact evidence JSON, the same shape written during the
        /// completion transaction.
        /// </summary>
        private static string Empacar(JObject e)
        {
            return "RECUPERACION_MISMO_NUMERO\n<<RESPUESTA>>\n" + e.ToString(Newtonsoft.Json.Formatting.None);
        }
        /// <summary>
        /// Sends the pending email at most once, then writes the closing marker. Before sending,
        /// correo_intentado is stored through a compare-and-swap, so a failure after sending never
        /// leads to a second email; if the send is cancelled before its transport started, the mark
        /// is handed back. Returns true only when the closing marker is stored.
        /// </summary>
        private bool CompletarCorreoYCerrar(SqlConnection c, int id, string uuid, CancellationToken ct)
        {
            Comprobar(ct);
            FinalizacionCorreo f = c.QuerySingleOrDefault<FinalizacionCorreo>(
                @"SELECT RespuestaSoenac Evidencia,PDFBase64FE Pdf FROM FacturasVenta
                WHERE Id=@Id AND IdEmpresa=@Empresa AND uuid=@Uuid AND status_code='00' AND is_valid=1 AND Anulado=0",
                new { Id = id, Empresa = empresa, Uuid = uuid }, commandTimeout: 3);
            if (f == null) return false;
            JObject evidencia = RecuperacionBorradorService.LeerEvidencia(f.Evidencia);
            if (evidencia == null) return false;
            string anterior = f.Evidencia;
            if ((bool?)evidencia["correo_pendiente"] == true && (bool?)evidencia["correo_intentado"] != true)
            {
                Comprobar(ct);
                evidencia["correo_intentado"] = true;
                string marcaIntento = Empacar(evidencia);
                if (!ActualizarMarca(c, id, uuid, anterior, marcaIntento)) return false;
                anterior = marcaIntento;
                bool inicioEnvio = false;
                try
                {
                    Comprobar(ct); inicioEnvio = true;
                    ResultadoCorreoCliente correo = entregarCorreo(id, uuid, f.Pdf, ct);
                    // Records enviado, omitido or no_confirmado; a null result counts as not
                    // confirmed.
                    evidencia["correo_resultado"] = correo != null && correo.Enviado ? "enviado" :
                        correo != null && correo.Omitido ? "omitido" : "no_confirmado";
                }
                catch (OperationCanceledException ex) when (!inicioEnvio || ex is CorreoSinIniciarException)
                {
                    // Cancelled before the transport began: the attempt mark is undone so a later
                    // pass can still send, then the cancel propagates.
                    DevolverIntentoSinIniciar(c, id, uuid, marcaIntento, f.Evidencia);
                    throw;
                }
                catch (OperationCanceledException) { throw; }
                catch (Exception ex)
                {
                    evidencia["correo_resultado"] = "no_confirmado";
                    LogBradavel.Escribir("WARN", "Correo de recuperación Id " + id + ": " + ex.GetType().Name);
                }
            }
            else if ((bool?)evidencia["correo_pendiente"] == true && evidencia["correo_resultado"] == null)
                evidencia["correo_resultado"] = "intento_previo_sin_repetir";
            // When the email was not confirmed, or an earlier attempt was left unrepeated, the
            // cycle message tells the operator a resend is possible without invoicing again.
            if ((string)evidencia["correo_resultado"] == "no_confirmado" ||
                (string)evidencia["correo_resultado"] == "intento_previo_sin_repetir")
                avisoCorreo = " El correo no quedó confirmado; puede usar Reenviar correo sin volver a facturar.";
            Comprobar(ct);
            evidencia["correo_pendiente"] = false;
            evidencia.Remove("bradavel_recuperacion");
            evidencia["bradavel_recuperacion_completada"] = 1;
            evidencia["fase"] = "completa";
            // Replaces the recovery marker with the completed marker, again only if the evidence
            // is still the value this method wrote last.
            bool cerrada = ActualizarMarca(c, id, uuid, anterior, "A: recuperación automática completada\n<<RESPUESTA>>\n" +
                evidencia.ToString(Newtonsoft.Json.Formatting.None));
            if (cerrada) PendienteNumeroLibreService.RespuestaRecibidaSinAnotar.QuitarDeOperacion(conexion, empresa, id, evidencia);
            return cerrada;
        }
        /// <summary>
        /// Swaps RespuestaSoenac from one exact value to another on a valid, non-annulled accepted
        /// sale with QR and PDF; true only when exactly one row changed.
        /// </summary>
        private bool ActualizarMarca(SqlConnection c, int id, string uuid, string anterior, string nueva)
        {
            return c.Execute(@"UPDATE FacturasVenta SET RespuestaSoenac=@Nueva WHERE Id=@Id AND IdEmpresa=@Empresa AND uuid=@Uuid
                AND status_code='00' AND is_valid=1 AND Anulado=0 AND DATALENGTH(QRBase64)>0 AND DATALENGTH(PDFBase64FE)>0
                AND RespuestaSoenac COLLATE Latin1_General_BIN2=@Anterior COLLATE Latin1_General_BIN2
                AND DATALENGTH(RespuestaSoenac)=DATALENGTH(@Anterior)",
                new { Id = id, Empresa = empresa, Uuid = uuid, Anterior = anterior, Nueva = nueva }, commandTimeout: 3) == 1;
        }
        /// <summary>
        /// Tries to restore the original evidence on the current connection and, when that
        /// connection is closed or the attempt throws, once more on a new connection; the log
        /// states whether the attempt was returned or stays unrepeated.
        /// </summary>
        private void DevolverIntentoSinIniciar(SqlConnection c, int id, string uuid, string intento, string original)
        {
            bool revertido = false; Exception causa = null;
            try { if (c.State == System.Data.ConnectionState.Open) revertido = ActualizarMarca(c, id, uuid, intento, original);
                else causa = new InvalidOperationException("La conexión de la finalización ya estaba cerrada."); }
            catch (Exception ex) { causa = ex; }
            if (causa != null) try
            {
                using (SqlConnection nueva = new SqlConnection(conexion))
                { nueva.Open(); revertido = ActualizarMarca(nueva, id, uuid, intento, original); }
                causa = null;
            }
            catch (Exception ex) { causa = ex; }
            if (revertido) LogBradavel.Escribir("INFO", "Correo de recuperación Id " + id +
                ": se detuvo antes de iniciar el envío; el intento queda disponible.");
            else LogBradavel.Escribir("WARN", "Correo de recuperación Id " + id +
                ": se detuvo antes de iniciar el envío y el intento no se pudo devolver (" +
                (causa != null ? causa.GetType().Name : "la fila cambió") + "); queda sin repetir.");
        }
        private bool SigueVigente(CancellationToken token)
        {
            return !token.IsCancellationRequested && !detener.IsCancellationRequested &&
                Volatile.Read(ref paradaSolicitada) == 0 && contextoVigente();
        }
        /// <summary>
        /// Reads the customer address and printed number on a new connection, prepares the customer
        /// link and sends with the token and identifier from configuracionCorreo. A missing sale or
        /// blank address returns Omitido. The request factory checks the agent is still live and
        /// then marks the transport as started, so a cancel before the first request surfaces as
        /// CorreoSinIniciarException.
        /// </summary>
        private ResultadoCorreoCliente EnviarCorreoHabitual(int id, string uuid, string pdf, CancellationToken ct)
        {
            bool iniciado = false;
            try
            {
                Comprobar(ct);
                DestinatarioCorreo datos;
                using (SqlConnection c = Abrir(ct)) datos = c.QuerySingleOrDefault<DestinatarioCorreo>(
                    @"SELECT C.Email,F.Numero FROM FacturasVenta F JOIN Clientes C ON C.Id=F.IdCliente
                        WHERE F.Id=@Id AND F.IdEmpresa=@Empresa AND C.IdEmpresa=@Empresa AND F.uuid=@Uuid AND F.status_code='00' AND F.is_valid=1",
                    new { Id = id, Empresa = empresa, Uuid = uuid }, commandTimeout: 3);
                if (datos == null || string.IsNullOrWhiteSpace(datos.Email)) return new ResultadoCorreoCliente { Omitido = true };
                string enlaceCliente = EnlaceClienteCorreoPortal.PrepararEnContextoAsync(uuid, datos.Email, conexion,
                    empresa, ct).GetAwaiter().GetResult() ?? string.Empty;
                Comprobar(ct);
                Func<string, WebRequest> fabrica = url =>
                {
                    if (!SigueVigente(ct)) throw new InvalidOperationException("La sesión o el agente se detuvieron antes de iniciar el correo.");
                    iniciado = true;
                    Func<string, WebRequest> fabricaPruebas = FabricaPeticionCorreoPruebas;
                    return fabricaPruebas != null ? fabricaPruebas(url) : WebRequest.Create(url);
                };
                ResultadoCorreoCliente resultado = Utilidadess.EnviarCorreoFacturaEnContexto(
                    null, null, datos.Email, uuid, pdf,
                    configuracionCorreo.Token, 30, true, datos.Numero, enlaceCliente, conexion,
                    empresa, configuracionCorreo.Identificador, ct, fabrica);
                // If no request was ever built and the agent is no longer live, the send is
                // treated as not started.
                if (!iniciado && !SigueVigente(ct)) throw new CorreoSinIniciarException();
                return resultado;
            }
            catch (OperationCanceledException) when (!iniciado) { throw new CorreoSinIniciarException(); }
        }
        /// <summary>
        /// Copies each listed provider field into the column of the same name, plus the first three
        /// error messages, and sets state A, the evidence, modification data and QR. Each name must
        /// match a public property of RespuestaSoenacModel, since GetProperty returns null
        /// otherwise and GetValue then throws; zero or several affected rows throw so the caller
        /// rolls back.
        /// </summary>
        private void GuardarRespuesta(SqlConnection c, Pendiente f, RespuestaSoenacModel r, string evidencia, string qr,
            bool forzarQr)
        {
            string[] campos = new[] { "is_valid","is_restored","algorithm","class","number","uuid","issue_date","expedition_date","zip_key","status_code","status_description","status_message","mail_sending_message","xml_name","zip_name","signature","qr_code","qr_data","qr_link","pdf_download_link","xml_base64_bytes","application_response_base64_bytes","attached_document_base64_bytes","pdf_base64_bytes","zip_base64_bytes","type_environment_id"};
            DynamicParameters p = new DynamicParameters();
            p.Add("Id", f.Id); p.Add("UuidAceptado", r.uuid); p.Add("Evidencia", evidencia); p.Add("Qr", qr);
            p.Add("Usuario", usuario); p.Add("Empresa", empresa);
            p.Add("ForzarQr", forzarQr);
            foreach (string campo in campos) p.Add(campo, typeof(RespuestaSoenacModel).GetProperty(campo).GetValue(r, null));
            for (int i = 0; i < 3; i++) p.Add("Error" + i, r.errors_messages != null && r.errors_messages.Count > i ? Convert.ToString(r.errors_messages[i], CultureInfo.InvariantCulture) : null);
            // The update requires the row to hold the accepted uuid and status 00 at this point in
            // the transaction.
            int afectadas = c.Execute("UPDATE FacturasVenta SET " + string.Join(",", campos.Select(x => "[" + x + "]=@" + x)) + @",errors_messages_1=@Error0,errors_messages_2=@Error1,errors_messages_3=@Error2,
                QRBase64=CASE WHEN @ForzarQr=1 THEN @Qr WHEN DATALENGTH(QRBase64)>0 THEN QRBase64 ELSE @Qr END,
                EstadoNumeroReservado='A',RespuestaSoenac=@Evidencia,FechaModifico=GETDATE(),IdUsuarioModifico=@Usuario
                WHERE Id=@Id AND IdEmpresa=@Empresa AND uuid=@UuidAceptado AND status_code='00'", p, commandTimeout: 3);
            if (afectadas != 1) throw new InvalidOperationException("La aceptación cambió durante su registro.");
        }
        /// <summary>
        /// Rolls back any open transaction; if the rollback itself fails, the connection is closed
        /// and an exception raised, because the session's transaction state is then unknown.
        /// </summary>
        private static void Rollback(SqlConnection c)
        {
            if (c.State == System.Data.ConnectionState.Open)
            {
                try { c.Execute("IF @@TRANCOUNT>0 ROLLBACK;", null, null, 2); }
                catch
                {
                    c.Close();
                    throw new InvalidOperationException(
                        "Se descartó la sesión tras un rollback no confirmado.");
                }
            }
        }
        /// <summary>
        /// Renders the customer invoice PDF as base64 from the first report with FePorCorreo=1 by
        /// Id, using its stored bytes when present and otherwise the embedded resource named after
        /// it. The three table adapters fill the dataset on the caller's connection, and
        /// cancellation closes that connection to stop a running fill.
        /// </summary>
        private static string RenderizarPdf(SqlConnection c, int id, int actor, int empresa, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            var reportes = c.Query("SELECT Id,Nombre,ReporteBase64 FROM Reportes WHERE FePorCorreo=1 ORDER BY Id", commandTimeout: 3).ToList();
            if (reportes.Count == 0) throw new InvalidOperationException("Falta el formato de factura por correo.");
            string plantilla = reportes[0].Nombre; byte[] reporte = reportes[0].ReporteBase64 as byte[]; string resultado;
            using (Microsoft.Reporting.WinForms.LocalReport obj_reporte = new Microsoft.Reporting.WinForms.LocalReport())
            using (DataSetFacturaVenta ds = new DataSetFacturaVenta())
            using (FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter basicos = new FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter())
            using (FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarFacturasVentaReporteTableAdapter factura = new FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarFacturasVentaReporteTableAdapter())
            using (FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarCIApartadosTableAdapter apartados = new FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarCIApartadosTableAdapter())
            {
                // Constraint checks are off so the filled tables load without the dataset's key
                // and relation checks.
                ds.EnforceConstraints = false;
                using (Stream flujo = reporte != null && reporte.Length > 0 ? new MemoryStream(reporte) : typeof(RecuperacionPendientesAutomatica).Assembly.GetManifestResourceStream("FacturacionWindows.Reportes." + plantilla + ".rdlc")) { if (flujo == null) throw new FileNotFoundException("No existe la plantilla de factura."); obj_reporte.LoadReportDefinition(flujo); }
                basicos.Connection = c; factura.Connection = c; apartados.Connection = c;
                using (CancellationTokenRegistration cancelar = token.Register(() => { try { basicos.Connection.Close(); factura.Connection.Close(); apartados.Connection.Close(); } catch { } }))
                {
                    basicos.Fill(ds.ConsultarReportesDatosBasicos, actor); token.ThrowIfCancellationRequested();
                    factura.FillParaPdf(ds.ConsultarFacturasVentaReporte, id, false); token.ThrowIfCancellationRequested();
                    apartados.Fill(ds.ConsultarCIApartados, id);
                }
                obj_reporte.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dataSetConsultarReportesDatosBasicos", ds.ConsultarReportesDatosBasicos));
                obj_reporte.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dataSetConsultarFacturasVentaReporte", ds.ConsultarFacturasVentaReporte));
                obj_reporte.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dataSetConsultarCIApartados", ds.ConsultarCIApartados));
                // The customer link field is set to empty text in the rendered PDF.
                FacturacionWindows.Utilidades.ReportViewerHelper.EstablecerEnlaceCliente(obj_reporte, string.Empty);
                token.ThrowIfCancellationRequested();
                string extension, mime, codificacion; string[] transmitir; Microsoft.Reporting.WinForms.Warning[] avisos;
                resultado = Convert.ToBase64String(((Microsoft.Reporting.WinForms.Report)obj_reporte).Render("PDF", null, out extension, out mime, out codificacion, out transmitir, out avisos));
            }
            return resultado;
        }
    }
}
