/*
 * Carries a pending sale that holds a reserved free number from local save, through provider
 * queries, to completion. Static entry points build and recognise the evidence mark kept in
 * RespuestaSoenac. GuardarLocalInterno turns a locally reviewed draft into an 'A' PENDIENTE row in
 * one transaction that locks the resolution and the free-number slot. Instance methods read the
 * row with its resolution, check session and issuer, classify provider log entries, store a
 * confirmed rejection, decide when a resend is due and hand an acceptance to completion. Writes
 * repeat the conditions they read, so concurrent change makes them hit no row and abort;
 * ProveedorActual performs the HTTP calls.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Dapper;
using FacturacionWindows.Models;
using FacturacionWindows.Utilidades;
using Logica;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FacturacionWindows.Services
{
    // Terminación única de pendientes de número libre.
    // Origen solo_guardar_libre   → factura del Calendario.
    // Origen continuidad_f12      → documento de prueba de F12.
    // Origen continuidad_f12_v80  → documento nuevo iniciado en F12, ya construido.
    public sealed partial class PendienteNumeroLibreService
    {
        /// <summary>
        /// Origin tags written into the mark's "origen" field; EsEvidencia accepts only these
        /// three.
        /// </summary>
        public const string Origen = "solo_guardar_libre";
        internal const string OrigenContinuidad = "continuidad_f12";
        internal const string OrigenContinuidadPreparacion = "continuidad_f12_v80";

        private static bool EsOrigenContinuidad(string origen)
        {
            return origen == OrigenContinuidad || origen == OrigenContinuidadPreparacion;
        }
        /// <summary>
        /// Minutes after fecha_envio before PuedeReabrirse lets a send be reopened.
        /// </summary>
        internal const int MinutosEsperaReenvio = 30;
        /// <summary>
        /// Upper bound for ReaperturasHechas on reopenings after a rejection or a missing response.
        /// </summary>
        internal const int MaximoReaperturas = 3;
        // Techo propio de reintentos cuando el envío no salió, separado de las aperturas por rechazo.
        internal const int MaximoReintentosNoSalio = 10;
        /// <summary>
        /// Checked inside GuardarRechazo's transaction before anything is written; it defaults to
        /// always true.
        /// </summary>
        private readonly Func<bool> sesionVigente;
        /// <summary>
        /// Connection string with pooling disabled and a 5-second connect timeout; it also keys the
        /// local backup path when a mark has no operation Guid.
        /// </summary>
        private readonly string cadena;
        private readonly int usuario;
        private readonly int empresa;
        private readonly IProveedorPendienteNumeroLibre proveedor;
        /// <summary>
        /// Injectable clock that defaults to local DateTime.Now.
        /// </summary>
        private readonly Func<DateTime> reloj;
        private readonly Func<SqlConnection, int, int, CancellationToken, string> pdf;
        private readonly Func<int, string, string, CancellationToken, ResultadoCorreoCliente> correo;

        // El cuerpo no salió si el registro HTTP no vio el cuerpo completo ni ninguna respuesta.
        internal static bool CuerpoNoSalio(Exception ex)
        {
            // Walks the InnerException chain, and the first exception carrying an HTTP record
            // decides. It returns true only if the body was never fully written, no response was
            // seen and no status was recorded. With no record anywhere it returns false, so the
            // send is assumed to have left.
            for (Exception actual = ex; actual != null; actual = actual.InnerException)
            {
                RegistroHttpFiscal registro = DiagnosticoHttp.Leer(actual);
                if (registro != null) return !registro.cuerpo_completo && !registro.respuesta_observada && !registro.http.HasValue;
            }
            return false;
        }

        public PendienteNumeroLibreService(string conexion, int actor, int idEmpresa,
            IProveedorPendienteNumeroLibre consulta = null, Func<DateTime> ahora = null,
            Func<SqlConnection, int, int, CancellationToken, string> generarPdf = null,
            Func<int, string, string, CancellationToken, ResultadoCorreoCliente> enviarCorreo = null,
            Func<bool> vigente = null)
        {
            // Every instance needs a connection string and positive user and company ids; the
            // optional collaborators get defaults below.
            if (string.IsNullOrWhiteSpace(conexion) || actor <= 0 || idEmpresa <= 0) throw new ArgumentException("Falta el contexto de la sesión.");
            cadena = new SqlConnectionStringBuilder(conexion) { Pooling = false, ConnectTimeout = 5 }.ConnectionString;
            sesionVigente = vigente ?? (() => true);
            usuario = actor;
            empresa = idEmpresa;
            // Without an injected provider, ProveedorActual makes the real provider calls.
            proveedor = consulta ?? new ProveedorActual();
            reloj = ahora ?? (() => DateTime.Now);
            pdf = generarPdf; correo = enviarCorreo;
        }

        public static string CrearEvidenciaLocal(string json)
        {
            return CrearEvidenciaLocal(json, false);
        }

        // continuidad: el documento es de verificación de F12 y aún no completó número ni envío.
        public static string CrearEvidenciaLocal(string json, bool continuidad)
        {
            JObject documento = ReglasRecuperacionBorrador.LeerEstricto(json);
            int numero;
            if (!int.TryParse((string)documento["number"], out numero) || !ReglasRecuperacionBorrador.EsFacturaCompleta(documento, numero))
                throw new InvalidOperationException("No se pudo comprobar el documento local.");
            return Empacar(new JObject {
                ["bradavel_recuperacion"] = 1, ["intento"] = Guid.NewGuid().ToString("N"),
                ["origen"] = continuidad ? OrigenContinuidad : Origen, ["fase"] = "revision",
                ["json_original"] = documento, ["json_enviado"] = null,
                ["fecha_revision"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture),
                ["stock_completado"] = continuidad
            });
        }

        public static bool EsEvidencia(string respuesta)
        {
            JObject marca = RecuperacionBorradorService.LeerEvidencia(respuesta);
            Guid operacion;
            // A mark tagged continuidad_f12_v80 must also carry preparacion_origen
            // "preparacion_f12_v80"; the intento must be a non-empty Guid in N format, and
            // json_original must be an object.
            return marca != null && ((string)marca["origen"] == PendienteNumeroLibreService.Origen || EsOrigenContinuidad((string)marca["origen"]))
                && ((string)marca["origen"] != OrigenContinuidadPreparacion || (string)marca["preparacion_origen"] == "preparacion_f12_v80")
                && Guid.TryParseExact((string)marca["intento"], "N", out operacion) && operacion != Guid.Empty
                && marca["json_original"] is JObject;
        }

        internal static bool EsContinuidad(string respuesta)
        {
            JObject marca = RecuperacionBorradorService.LeerEvidencia(respuesta);
            // A valid evidence whose origin is either continuity tag.
            return marca != null && EsOrigenContinuidad((string)marca["origen"]) && EsEvidencia(respuesta);
        }

        public static bool EsRevisionLocalSinEnvio(string respuesta)
        {
            if (!EsEvidencia(respuesta)) return false;
            JObject marca = RecuperacionBorradorService.LeerEvidencia(respuesta);
            // Still in local review: the sent document must be absent or JSON null, and
            // fecha_envio must be absent altogether; a key holding JSON null is not a C# null, so
            // it fails.
            return (string)marca["fase"] == "revision" && (marca["json_enviado"] == null || marca["json_enviado"].Type == JTokenType.Null) && marca["fecha_envio"] == null;
        }

        private static string Empacar(JObject marca)
        {
            // Two fixed header lines followed by compact JSON with HTML-sensitive characters
            // escaped; GuardarLocalInterno looks for this header and the bradavel_recuperacion key
            // to tell recovery marks apart.
            return "RECUPERACION_MISMO_NUMERO\n<<RESPUESTA>>\n" + JsonConvert.SerializeObject(marca, Formatting.None, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml });
        }

        public static void GuardarLocal(string conexion, int actor, int idEmpresa, FacturasVenta respuesta, int resolucion, string documento)
        {
            GuardarLocalInterno(conexion, actor, idEmpresa, respuesta, resolucion, documento, null);
        }

        // Misma terminación, condicionada además a que el lote de preparación siga igual y exista el recibo de emisor y numeración.
        internal static void GuardarPreparacionLocal(string conexion, int actor, int idEmpresa, FacturasVenta respuesta, int resolucion, string documento, string evidencia)
        {
            // The preparation evidence is checked for this company, sale and resolution before any
            // connection opens.
            PreparacionF12Service.Leer(evidencia, idEmpresa, respuesta.Id.Value, resolucion);
            GuardarLocalInterno(conexion, actor, idEmpresa, respuesta, resolucion, documento, evidencia);
        }

        private static void GuardarLocalInterno(string conexion, int actor, int idEmpresa, FacturasVenta respuesta, int resolucion, string documento, string evidenciaPreparacion)
        {
            // Precondition: the row is PENDIENTE and its evidence is an unsent local review;
            // anything else throws before the database is touched.
            if (actor <= 0 || idEmpresa <= 0 || respuesta == null || respuesta.status_code != "PENDIENTE" || !EsRevisionLocalSinEnvio(respuesta.RespuestaSoenac)) throw new InvalidOperationException("El guardado local no está completo.");
            JObject facturaLocal = ReglasRecuperacionBorrador.LeerEstricto(respuesta.JsonSoenac);
            int numero = (int)facturaLocal["number"], id = respuesta.Id ?? 0;
            using (SqlConnection c = new SqlConnection(conexion))
            {
                c.Open();
                // XACT_ABORT makes any runtime error roll back the whole transaction on the
                // server, not only the failing statement.
                c.Execute("SET XACT_ABORT ON; BEGIN TRAN;", commandTimeout: 5);
                try
                {
                    // Locks the resolution row, restricted to types 4 and 7, for the rest of the
                    // transaction so its prefix and type cannot change under the checks.
                    dynamic r = c.QuerySingleOrDefault<dynamic>(
                        @"SELECT Prefijo,Tipo FROM ResolucionesFacturaVenta WITH(UPDLOCK,ROWLOCK)
                        WHERE Id=@R AND IdEmpresa=@E AND Tipo IN(4,7)",
                        new { R = resolucion, E = idEmpresa }, commandTimeout: 5);
                    // UPDLOCK with HOLDLOCK locks the free-number slot, or the key range if no
                    // slot row exists, so no other session can take this number meanwhile.
                    c.Execute(
                        "SELECT Id FROM __BradavelNumerosLibres WITH(UPDLOCK,HOLDLOCK) WHERE IdResolucion=@R AND Numero=@N",
                        new { R = resolucion, N = numero }, commandTimeout: 5);
                    // Expected document text is the trimmed prefix followed by the number; for
                    // example prefix "AB " and number 15 give "AB15", which must equal documento.
                    string documentoLocal = (((r == null ? null : r.Prefijo as string) ?? "").Trim()) + numero.ToString(CultureInfo.InvariantCulture);
                    // Resolution type 4 requires type_document_id "14"; type 7 requires "1".
                    bool tipoOk = r != null && (string)facturaLocal["type_document_id"] == ((int)r.Tipo == 4 ? "14" : "1");
                    // Exactly one matching draft row must exist. It sits under the Borrador
                    // resolution with this reserved number, is not voided, has no uuid and has a
                    // status other than 00, 98 or PENDIENTE. Without preparation it must be
                    // reserved 'R', carry no recovery mark and hold byte-identical JSON. With
                    // preparation it must be 'D', with no JSON, status or validity, no origin
                    // sale, and evidence identical to the preparation's.
                    if (r == null || documentoLocal != documento || !tipoOk || !Propiedad(c, id, resolucion, numero)
                        || c.ExecuteScalar<int>(
                            @"SELECT COUNT(*) FROM FacturasVenta WITH(UPDLOCK,HOLDLOCK)
                            WHERE Id=@Id AND IdEmpresa=@E AND IdResolucion=@B AND Anulado=0
                            AND NumeroReservado=@N AND CorrelativoUnicoCarga=CONVERT(nvarchar(50),@R)
                            AND ISNULL(status_code,'') NOT IN('00','98','PENDIENTE') AND ISNULL(uuid,'')=''
                            AND ((@Preparacion IS NULL AND EstadoNumeroReservado='R'
                                AND CHARINDEX('RECUPERACION_MISMO_NUMERO',ISNULL(RespuestaSoenac,''))=0
                                AND CHARINDEX('""bradavel_recuperacion"":1',ISNULL(RespuestaSoenac,''))=0
                                AND JsonSoenac COLLATE Latin1_General_BIN2=@Json COLLATE Latin1_General_BIN2 AND DATALENGTH(JsonSoenac)=DATALENGTH(@Json))
                              OR (@Preparacion IS NOT NULL AND EstadoNumeroReservado='D' AND ISNULL(DATALENGTH(JsonSoenac),0)=0
                                AND ISNULL(status_code,'')='' AND ISNULL(is_valid,0)=0 AND IdFacturaVentaOrigen IS NULL
                                AND RespuestaSoenac COLLATE Latin1_General_BIN2=@Preparacion COLLATE Latin1_General_BIN2 AND DATALENGTH(RespuestaSoenac)=DATALENGTH(@Preparacion)))",
                            new
                            {
                                Id = id, E = idEmpresa, B = (int)Enumeradores.ResolucionesFacturasVenta.Borrador,
                                N = numero, R = resolucion, Json = respuesta.JsonSoenac, Preparacion = evidenciaPreparacion
                            }, commandTimeout: 5) != 1)
                        throw new InvalidOperationException("La reserva cambió antes del guardado local.");
                    // The numbering fingerprint and, below, the issuer recorded at preparation are
                    // compared again under the locks; any change aborts the save.
                    if (evidenciaPreparacion != null && (string)PreparacionF12Service.Leer(evidenciaPreparacion, idEmpresa, id, resolucion)["huella_resolucion"] != PreparacionF12Service.HuellaResolucion(c, null, resolucion, idEmpresa))
                        throw new InvalidOperationException("La numeración cambió antes de continuar.");
                    if (evidenciaPreparacion != null && (string)PreparacionF12Service.Leer(evidenciaPreparacion, idEmpresa, id, resolucion)["emisor"] != PreparacionF12Service.Emisor(c, null, idEmpresa))
                        throw new InvalidOperationException("El emisor cambió antes de continuar.");
                    RecuperacionBorradorService.ValidarVentaGuardada(c, id, respuesta.JsonSoenac, null);
                    // Each name must be a public property of FacturasVenta, because GetProperty
                    // returns null for an unknown name and the value read then throws.
                    string[] fiscales = { "Id", "is_valid", "is_restored", "algorithm", "class", "number", "uuid", "issue_date", "expedition_date", "zip_key", "status_code", "status_description", "status_message", "mail_sending_message", "xml_name", "zip_name", "signature", "qr_code", "qr_data", "qr_link", "pdf_download_link", "xml_base64_bytes", "application_response_base64_bytes", "attached_document_base64_bytes", "pdf_base64_bytes", "zip_base64_bytes", "type_environment_id", "JsonSoenac", "RespuestaSoenac", "errors_messages_1", "errors_messages_2", "errors_messages_3", "IdUsuarioModifico" };
                    DynamicParameters p = new DynamicParameters();
                    foreach (string nombre in fiscales) p.Add(nombre, typeof(FacturasVenta).GetProperty(nombre).GetValue(respuesta, null));
                    using (SqlCommand cmd = c.CreateCommand())
                    {
                        // Null property values become DBNull so the command sends SQL NULL.
                        foreach (string nombre in fiscales) cmd.Parameters.Add(new SqlParameter(nombre, typeof(FacturasVenta).GetProperty(nombre).GetValue(respuesta, null) ?? DBNull.Value));
                        Datos.PersistenciaFiscal.Preparar(cmd, "ModificarFacturasVentaRespuestaSoenac", idEmpresa);
                        cmd.ExecuteScalar();
                    }
                    // Nacida por preparación de F12, está reservada y aún sin enviar: se vuelve la pendiente
                    // que define la terminación, y el SP no toca el número libre, que no existe todavía.
                    if (evidenciaPreparacion != null)
                    {
                        // The prepared path sets resolution and document number directly. The row
                        // must still be a Borrador 'D' PENDIENTE with the evidence just stored,
                        // otherwise the save aborts.
                        if (c.Execute(
                                "UPDATE FacturasVenta SET IdResolucion=@R,Numero=@Doc WHERE Id=@Id AND IdEmpresa=@E" +
                                " AND IdResolucion=@B AND EstadoNumeroReservado='D' AND status_code='PENDIENTE'" +
                                " AND RespuestaSoenac COLLATE Latin1_General_BIN2=@Marca COLLATE Latin1_General_BIN2",
                                new { R = resolucion, Doc = documento, Id = id, E = idEmpresa,
                                    B = (int)Enumeradores.ResolucionesFacturasVenta.Borrador,
                                    Marca = respuesta.RespuestaSoenac }, commandTimeout: 5) != 1)
                            throw new InvalidOperationException("La preparación cambió al registrar el pendiente.");
                    }
                    else c.Execute("ModificarFacturasVentaFacturaFEOK", new { Id = id, Usuario = actor, Resolucion = resolucion, Numero = documento }, commandType: System.Data.CommandType.StoredProcedure, commandTimeout: 5);
                    // Final step on both paths: the row becomes 'A', the state Validar requires
                    // later; it must still be PENDIENTE, not voided and carry the exact evidence.
                    if (c.Execute(
                            "UPDATE FacturasVenta SET EstadoNumeroReservado='A' WHERE Id=@Id AND IdEmpresa=@E" +
                            " AND IdResolucion=@R AND Numero=@Doc AND status_code='PENDIENTE' AND Anulado=0" +
                            " AND RespuestaSoenac COLLATE Latin1_General_BIN2=@Marca COLLATE Latin1_General_BIN2" +
                            " AND DATALENGTH(RespuestaSoenac)=DATALENGTH(@Marca)",
                            new { Id = id, E = idEmpresa, R = resolucion, Doc = documento, Marca = respuesta.RespuestaSoenac }, commandTimeout: 5) != 1)
                        throw new InvalidOperationException("No se completó el pendiente local.");
                    // For continuity documents, each distinct product on a product line gets its
                    // balance recalculated in ascending id order within the same transaction.
                    if (EsContinuidad(respuesta.RespuestaSoenac))
                    {
                        IEnumerable<int> comprometidos = c.Query<int>(
                            @"SELECT DISTINCT IdProducto FROM FacturasVentaDetalle
                            WHERE IdFacturaVenta=@Id AND IdTipoItem=@Tipo AND IdProducto IS NOT NULL ORDER BY IdProducto",
                            new { Id = id, Tipo = Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto) }, buffered: true, commandTimeout: 5);
                        foreach (int producto in comprometidos)
                            c.Execute("EXEC ModificarProductoSaldoActual @Id=@Producto,@IdUsuarioModifico=@Usuario", new { Producto = producto, Usuario = actor }, commandTimeout: 5);
                    }
                    c.Execute("COMMIT;", commandTimeout: 5);
                    // Set only after COMMIT, so callers see 1 only for a completed save.
                    respuesta.FilasAfectadas = 1;
                }
                catch { if (c.State == System.Data.ConnectionState.Open) c.Execute("IF @@TRANCOUNT>0 ROLLBACK;", commandTimeout: 5); throw; }
            }
        }

        /// <summary>
        /// Stores the PDF or the QR, chosen by esPdf, only while the row with this uuid is still an
        /// unsent local review. The update repeats the exact evidence it read, so it returns false
        /// when the row changed or never matched.
        /// </summary>
        public static bool GuardarArtefactoLocal(string conexion, int idEmpresa, int id, string uuidLocal, string valor, bool esPdf)
        {
            using (SqlConnection c = new SqlConnection(conexion))
            {
                c.Open();
                string marca = c.ExecuteScalar<string>(
                    @"SELECT RespuestaSoenac FROM FacturasVenta
                    WHERE Id=@Id AND IdEmpresa=@E AND status_code='PENDIENTE' AND uuid=@U AND Anulado=0",
                    new { Id = id, E = idEmpresa, U = uuidLocal }, commandTimeout: 5);
                if (!EsRevisionLocalSinEnvio(marca)) return false;
                return c.Execute(
                    "UPDATE FacturasVenta SET " + (esPdf ? "PDFBase64FE" : "QRBase64") + "=@Valor" +
                    @"
                    WHERE Id=@Id AND IdEmpresa=@E AND status_code='PENDIENTE' AND uuid=@U AND Anulado=0
                    AND RespuestaSoenac COLLATE Latin1_General_BIN2=@Marca COLLATE Latin1_General_BIN2
                    AND DATALENGTH(RespuestaSoenac)=DATALENGTH(@Marca)",
                    new { Id = id, E = idEmpresa, U = uuidLocal, Valor = valor, Marca = marca }, commandTimeout: 5) == 1;
            }
        }

        private Fila Leer(SqlConnection c, int id, bool bloquear = false)
        {
            // Raiz falls back to the sale's own id when there is no origin sale. The inner join
            // means a sale whose resolution is missing reads as null, and bloquear adds UPDLOCK
            // and HOLDLOCK for use inside a transaction.
            return c.Query<Fila>($@"SELECT F.Id,F.IdCliente,ISNULL(F.IdFacturaVentaOrigen,F.Id) Raiz,
                F.IdResolucion,F.NumeroReservado,F.Numero,F.JsonSoenac Json,F.RespuestaSoenac Evidencia,
                F.EstadoNumeroReservado Estado,F.status_code Status,F.uuid Uuid,F.Anulado,F.Fecha,F.FechaModifico,F.FechaVencimiento Vencimiento,
                RTRIM(ISNULL(R.Prefijo,'')) Prefijo,R.Tipo,R.NumeroInicial Inicial,R.NumeroFinal Final,R.FechaExpedicion Expedicion,
                R.DuracionMeses Meses,R.Activo Activa FROM FacturasVenta F {(bloquear ? "WITH(UPDLOCK,HOLDLOCK) " : "")}
                JOIN ResolucionesFacturaVenta R ON R.Id=F.IdResolucion AND R.IdEmpresa=F.IdEmpresa
                WHERE F.Id=@Id AND F.IdEmpresa=@Empresa", new { Id = id, Empresa = empresa }, commandTimeout: 5)
                .SingleOrDefault();
        }

        private Configuracion Configurar(SqlConnection c)
        {
            // The user must be active and either an employee of this company or the
            // super-administrator.
            if (c.ExecuteScalar<int>(@"SELECT COUNT(*) FROM Usuarios U LEFT JOIN Empleados EM ON EM.Id=U.IdEmpleado
                WHERE U.Id=@Id AND U.Activo=1 AND (EM.IdEmpresa=@Empresa OR U.Id=@Administrador)",
                new { Id = usuario, Empresa = empresa, Administrador = Convert.ToInt32(Enumeradores.Usuarios.SUPERADMINISTRADOR) }, commandTimeout: 5) != 1)
                throw new InvalidOperationException("La sesión ya no está activa.");
            Configuracion[] x = c.Query<Configuracion>(@"SELECT P.TokenSoenac Token,E.NumIdentidad Nit,P.IdentificadorEmpresa Identificador,
                P.IdSoftwarePOSE SoftwarePos,P.PinSoftwarePOSE PinPos FROM ParametrosSistema P
                JOIN Empresas E ON E.Id=P.IdEmpresa WHERE P.IdEmpresa=@Empresa", new { Empresa = empresa }, commandTimeout: 5).ToArray();
            // Exactly one parameter row with a token and a tax id, otherwise the issuer cannot be
            // identified.
            if (x.Length != 1 || string.IsNullOrWhiteSpace(x[0].Token) || string.IsNullOrWhiteSpace(x[0].Nit))
                throw new InvalidOperationException("No se pudo identificar el emisor.");
            // Keeps only the digits before the first hyphen; for example "12.345-6" becomes
            // "12345". The identifier normalised the same way must match.
            x[0].Nit = new string(x[0].Nit.Split('-')[0].Where(char.IsDigit).ToArray());
            if (x[0].Nit.Length == 0 || x[0].Nit != new string((x[0].Identificador ?? "").Split('-')[0].Where(char.IsDigit).ToArray())) throw new InvalidOperationException("La identidad del emisor cambió.");
            return x[0];
        }

        /// <summary>
        /// The slot for this resolution and number must be in use ('U') by this very sale.
        /// </summary>
        internal static bool Propiedad(SqlConnection c, int id, int resolucion, int numero)
        {
            return c.ExecuteScalar<int>(@"SELECT COUNT(*) FROM __BradavelNumerosLibres
                WHERE IdResolucion=@R AND Numero=@N AND Estado='U' AND IdFacturaVentaUso=@Id",
                new { R = resolucion, N = numero, Id = id }, commandTimeout: 5) == 1;
        }

        private static bool Igual(Fila a, Fila b)
        {
            // Field-by-field equality of two reads, FechaModifico and the resolution's data
            // included, so any touch between reading and locking is noticed.
            return a != null && b != null && a.Id == b.Id && a.Raiz == b.Raiz && a.Estado == b.Estado &&
                a.Status == b.Status && a.Uuid == b.Uuid && a.Anulado == b.Anulado && a.Fecha == b.Fecha &&
                a.FechaModifico == b.FechaModifico && a.Vencimiento == b.Vencimiento && a.Evidencia == b.Evidencia &&
                a.Json == b.Json && a.Numero == b.Numero && a.NumeroReservado == b.NumeroReservado && a.IdResolucion == b.IdResolucion &&
                a.IdCliente == b.IdCliente && a.Prefijo == b.Prefijo && a.Tipo == b.Tipo && a.Inicial == b.Inicial && a.Final == b.Final && a.Expedicion == b.Expedicion &&
                a.Meses == b.Meses && a.Activa == b.Activa;
        }

        private static void Validar(Fila f)
        {
            // Only a non-voided 'A' PENDIENTE with a reserved number, valid evidence and a type 4
            // or 7 resolution passes. Its Numero must be the trimmed prefix plus the reserved
            // number.
            if (f == null || f.Anulado || !f.NumeroReservado.HasValue || f.Estado != "A" || f.Status != "PENDIENTE" || !EsEvidencia(f.Evidencia) || (f.Tipo != 4 && f.Tipo != 7)
                || f.Numero != (f.Prefijo ?? "").Trim() + f.NumeroReservado.Value.ToString(CultureInfo.InvariantCulture)) throw new InvalidOperationException("La factura ya no es el pendiente seleccionado.");
            JObject doc = ReglasRecuperacionBorrador.LeerEstricto(f.Json);
            // The document must be complete for its number, have the type that matches the
            // resolution, and declare environment type "1".
            if (!ReglasRecuperacionBorrador.EsFacturaCompleta(doc, f.NumeroReservado.Value) || (string)doc["type_document_id"] != (f.Tipo == 4 ? "14" : "1") || (string)doc["environment"]?["type_environment_id"] != "1")
                throw new InvalidOperationException("El documento no coincide con su numeración.");
        }

        private static void ValidarVigencia(Fila f, DateTime fecha)
        {
            // The resolution must be active, the number within its start and end, and the issue
            // date not after fecha. Expiry is issue date plus Meses; for example 12 months from
            // the issue day still passes on the day itself.
            if (!f.Activa || f.Inicial == null || f.Final == null || f.NumeroReservado < f.Inicial || f.NumeroReservado > f.Final || f.Expedicion == null || f.Meses == null || f.Meses <= 0 || f.Expedicion.Value.Date > fecha.Date || f.Expedicion.Value.AddMonths(f.Meses.Value).Date < fecha.Date)
                throw new InvalidOperationException("La numeración cambió o no está vigente.");
        }

        // Una sola aceptación y solo si nadie dice que un mismo envío procesó este número.
        internal static RespuestaSoenacModel AceptacionUnica(IList<RespuestaSoenacModel> entradas, string json, string evidencia, string prefijo, int numero, out bool libre)
        {
            libre = false;
            // More than 100 entries are not classified at all.
            if (entradas == null || entradas.Count > 100) return null;
            if (entradas.Count == 0) { libre = true; return null; }
            bool pos = (string)ReglasRecuperacionBorrador.LeerEstricto(json)["type_document_id"] == "14";
            RespuestaSoenacModel ganadora = null;
            bool soloRechazosDefinitivos = true;
            foreach (RespuestaSoenacModel r in entradas)
            {
                if (r == null || r.type_environment_id != 1 || r.number != prefijo + numero.ToString(CultureInfo.InvariantCulture)
                    || FirmaRespuestaSoenac.EsEnProceso(r) || FirmaRespuestaSoenac.DiceNumeroYaProcesado(r)) return null;
                if (r.is_valid == true || r.status_code == "00")
                {
                    if (ganadora != null || RecuperacionBorradorService.JsonAceptado(r, json, evidencia, prefijo, numero) == null) return null;
                    ganadora = r; soloRechazosDefinitivos = false;
                }
                else if (!FirmaRespuestaSoenac.EsRechazoDefinitivo(r) || (pos ? !string.Equals(r.@class, "POS", StringComparison.OrdinalIgnoreCase) : !string.Equals(r.@class, "FE", StringComparison.OrdinalIgnoreCase) && !string.Equals(r.@class, "Invoice", StringComparison.OrdinalIgnoreCase))) return null;
            }
            // With no acceptance and every entry a definitive rejection, the number counts as free
            // for this sale.
            libre = ganadora == null & soloRechazosDefinitivos;
            return ganadora;
        }

        private static void MostrarRechazo(Fila f, JObject marca, ResultadoPendienteNumeroLibre resultado)
        {
            resultado.RequiereCorreccion = true;
            // The rule text is added only when rules were recorded; the reason follows as stored
            // in the mark.
            resultado.Mensaje = f.Numero + " · Venta " + f.Id + ". La DIAN confirmó el rechazo de los datos" + (string.IsNullOrEmpty((string)marca["reglas_rechazo"]) ? "." : " por regla " + (string)marca["reglas_rechazo"] + ".") + " " + (string)marca["motivo_rechazo"] + " El cobro está guardado y el número sigue asignado a esta venta. Solicite a soporte corregirla con este Id. No registre otra venta.";
        }

        /// <summary>
        /// Collects up to three distinct rules from the entries and writes the correction phase
        /// into the mark, then commits only if every check holds again under the locks. Those
        /// checks cover the row read again, slot ownership, token, tax id and session. Any mismatch
        /// returns false and everything rolls back.
        /// </summary>
        private bool GuardarRechazo(SqlConnection c, Fila f, Configuracion cfg, JObject marca, IList<RespuestaSoenacModel> entradas, CancellationToken ct)
        {
            List<string> reglas = new List<string>(), motivos = new List<string>();
            foreach (RespuestaSoenacModel r in entradas)
            {
                // Pattern "Regla: X, Rechazo: text": for example "Regla: ABC1, Rechazo: Falta
                // dato" gives rule ABC1 and reason "Falta dato"; entries without it are skipped.
                Match seleccion = Regex.Match(FirmaRespuestaSoenac.TextoUnido(r), @"Regla:\s*([A-Za-z0-9_-]{1,24})\s*,\s*Rechazo:\s*([^\r\n]{1,180})", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                if (!seleccion.Success) continue;
                string regla = seleccion.Groups[1].Value; if (reglas.Contains(regla)) continue; reglas.Add(regla);
                string motivo = DiagnosticoReserva.Sanear(seleccion.Groups[2].Value).Trim();
                // A reason containing braces, angle brackets or credential words is dropped, while
                // its rule is still kept.
                if (!Regex.IsMatch(motivo, @"[{}<>]|\b(token|bearer|clave|contraseña|pin|password)\b", RegexOptions.IgnoreCase)) motivos.Add(motivo);
                if (reglas.Count == 3) break;
            }
            // The caller's mark object is changed here, before the transaction, and stays changed
            // even if the method then returns false.
            marca["fase"] = "correccion"; marca["fecha_rechazo"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            marca["reglas_rechazo"] = string.Join(", ", reglas); marca["motivo_rechazo"] = string.Join(" ", motivos);
            ct.ThrowIfCancellationRequested();
            c.Execute("SET XACT_ABORT ON; BEGIN TRAN;", commandTimeout: 5);
            try
            {
                c.Execute("SELECT Id FROM ResolucionesFacturaVenta WITH(UPDLOCK,ROWLOCK) WHERE Id=@R AND IdEmpresa=@E",
                    new { R = f.IdResolucion, E = empresa }, commandTimeout: 5);
                c.Execute("SELECT Id FROM __BradavelNumerosLibres WITH(UPDLOCK,HOLDLOCK) WHERE IdResolucion=@R AND Numero=@N",
                    new { R = f.IdResolucion, N = f.NumeroReservado }, commandTimeout: 5);
                Fila actual = Leer(c, f.Id, true); Configuracion vigente = Configurar(c);
                if (!Igual(f, actual) || !Propiedad(c, f.Id, f.IdResolucion, f.NumeroReservado.Value) || vigente.Token != cfg.Token || vigente.Nit != cfg.Nit || !sesionVigente()) return false;
                int filas = c.Execute(@"UPDATE FacturasVenta SET RespuestaSoenac=@Marca,status_description='Rechazo confirmado',
                    FechaModifico=GETDATE(),IdUsuarioModifico=@Actor
                    WHERE Id=@Id AND IdEmpresa=@Empresa AND IdResolucion=@R AND status_code='PENDIENTE'
                    AND EstadoNumeroReservado='A' AND NumeroReservado=@N AND Anulado=0",
                    new { Marca = Empacar(marca), Actor = usuario, Empresa = empresa, Id = f.Id, R = f.IdResolucion, N = f.NumeroReservado }, commandTimeout: 5);
                if (filas != 1) return false;
                ct.ThrowIfCancellationRequested();
                c.Execute("COMMIT;", commandTimeout: 5); return true;
            }
            finally { if (c.State == System.Data.ConnectionState.Open) c.Execute("IF @@TRANCOUNT>0 ROLLBACK;", commandTimeout: 3); }
        }

        /// <summary>
        /// Reopening needs phase "envio", no matching local backup, fewer than three reopenings, a
        /// readable fecha_envio and a description that does not block. reenvioDesde is the send
        /// time plus 30 minutes; for example a send at 10:00 UTC is due at 10:30 UTC.
        /// </summary>
        private bool PuedeReabrirse(SqlConnection c, int id, JObject marca, string jsonFiscal, out DateTime? reenvioDesde)
        {
            reenvioDesde = null;
            if (marca == null || (string)marca["fase"] != "envio") return false;
            if (RespuestaRespaldadaImpideEnviar(c, id, marca, jsonFiscal)) return false;
            DateTime envio;
            // A missing or unreadable fecha_envio fails TryParse, so the sale is not reopened.
            if (ReaperturasHechas(marca, false) >= MaximoReaperturas || !DateTime.TryParse((string)marca["fecha_envio"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out envio)) return false;
            string estado = c.ExecuteScalar<string>("SELECT status_description FROM FacturasVenta WHERE Id=@Id AND IdEmpresa=@E", new { Id = id, E = empresa }, commandTimeout: 5);
            if (BloqueaReapertura(estado)) return false;
            reenvioDesde = DateTime.SpecifyKind(envio, DateTimeKind.Utc).AddMinutes(MinutosEsperaReenvio);
            return DateTime.UtcNow >= reenvioDesde.Value;
        }

        // Si existe la respuesta del intento anterior y es del mismo, quedarse con ella salva el cierre y evita reenviar;
        // si es de otro, se descarta solo.
        private bool RespuestaRespaldadaImpideEnviar(SqlConnection c, int id, JObject marca, string jsonFiscal)
        {
            RespuestaRecibidaSinAnotar.Entrada respaldo = RespuestaRecibidaSinAnotar.Leer(cadena, empresa, id, marca);
            if (respaldo == null) return false;
            var valorado = RespuestaRecibidaSinAnotar.CompararConDocumento(marca, respaldo.Datos, RespuestaRecibidaSinAnotar.DocumentoFiscal(jsonFiscal));
            if (valorado == RespuestaRecibidaSinAnotar.Coincidencia.Otro)
            {
                RespuestaRecibidaSinAnotar.Quitar(cadena, empresa, id, marca);
                return false;
            }
            if (valorado == RespuestaRecibidaSinAnotar.Coincidencia.Mismo)
            {
                try
                {
                    if (PersistirRespuestaRecibida(c, id, respaldo.Datos, PrefijoRespuestaSinAceptacion + respaldo.Codigo + ": " + respaldo.Detalle, 5))
                        RespuestaRecibidaSinAnotar.Quitar(cadena, empresa, id, marca);
                }
                catch (Exception ex) { Diagnostico.Error(ex, EventoFiscal.PersistenciaIniciada, id); }
            }
            return true;
        }

        // El mayor entre el contador y las entradas legibles del historial.
        private static int ReaperturasHechas(JObject marca, bool noSalio)
        {
            int ilegibles;
            int deHistorial = RespuestaRecibidaSinAnotar.EntradasDelHistorial(marca, noSalio, out ilegibles);
            // For example, a counter of 1 with two readable history entries gives 2; unreadable
            // entries are left out of the count.
            return Math.Max((int?)marca[noSalio ? "reintentos_no_salio" : "reaperturas"] ?? 0, deHistorial);
        }

        // Una sola aceptación, y todas las demás respuestas dicen que el número ya fue procesado.
        internal static Logica.RespuestaSoenacModel AceptadaPeseARegla90(IList<Logica.RespuestaSoenacModel> entradas, string json, string evidencia, string prefijo, int numero)
        {
            if (entradas == null || entradas.Count < 2 || entradas.Count > 100) return null;
            string establecido = prefijo + numero.ToString(CultureInfo.InvariantCulture);
            RespuestaSoenacModel ganadora = null;
            foreach (RespuestaSoenacModel r in entradas)
            {
                if (r == null || r.type_environment_id != 1 || r.number != establecido) return null;
                if (r.is_valid == true || r.status_code == "00")
                {
                    if (ganadora != null || RecuperacionBorradorService.JsonAceptado(r, json, evidencia, prefijo, numero) == null) return null;
                    ganadora = r;
                }
                else if (!FirmaRespuestaSoenac.DiceNumeroYaProcesado(r)) return null;
            }
            return ganadora;
        }

        private ResultadoPendienteNumeroLibre Completar(SqlConnection c, Fila f, Logica.RespuestaSoenacModel respuesta, Configuracion cfg, ResultadoPendienteNumeroLibre resultado, CancellationToken ct)
        {
            // The note goes in first and without a log line, so if completion fails the blocking
            // description still prevents a resend.
            AnotarRespuestaSinAceptacion(c, f.Id, f.Evidencia, respuesta, "aceptación sin registrar", false);
            using (RecuperacionPendientesAutomatica terminacion = new RecuperacionPendientesAutomatica(cadena, usuario, empresa, proveedor, sesionVigente, null, pdf, correo))
            {
                resultado.Completada = terminacion.CompletarPendienteNumeroLibre(c, f.Id, respuesta, f.NumeroReservado.Value, cfg.Token, cfg.Identificador, ct);
            }
            // Acceptance counts only when the row now holds status 00, is_valid 1 and the
            // response's uuid; only then is the local backup removed.
            resultado.Aceptada = c.ExecuteScalar<int>("SELECT COUNT(*) FROM FacturasVenta WHERE Id=@Id AND IdEmpresa=@E AND status_code='00' AND is_valid=1 AND uuid=@U", new { Id = f.Id, E = empresa, U = respuesta.uuid }, commandTimeout: 5) == 1;
            if (!resultado.Aceptada) LogBradavel.Escribir("INFO", "Pendiente de número libre Id " + f.Id + ": aceptación vista sin registrar; no se reenviará sola.");
            else RespuestaRecibidaSinAnotar.Quitar(cadena, empresa, f.Id, RecuperacionBorradorService.LeerEvidencia(f.Evidencia));
            resultado.Mensaje = resultado.Aceptada
                ? (resultado.Completada ? "La factura fue aceptada y quedó registrada." : "La factura fue aceptada. Quedó pendiente completar su documento o correo; no debe reenviarse.")
                : "Se encontró una aceptación, pero falta completar su registro. Consulte la misma factura; no la envíe de nuevo.";
            return resultado;
        }

        internal sealed class ProveedorActual : IProveedorPendienteNumeroLibre, IConsultaPendientesAutomatica
        {
            private readonly RecuperacionPendientesAutomatica.ConsultaProveedor consulta = new RecuperacionPendientesAutomatica.ConsultaProveedor();
            public void ValidarEmpresa(string nit, string token, CancellationToken ct) { consulta.ValidarEmpresa(nit, token, ct); }
            public IList<RespuestaSoenacModel> Consultar(string documento, string token, CancellationToken ct)
            {
                // Queries the provider's log endpoint for the document, URL-escaped into the path.
                return RecuperacionPendientesAutomatica.ConsultaProveedor.PedirInterpretado<IList<RespuestaSoenacModel>>("logs/" + Uri.EscapeDataString(documento), "POST", token, ct, RecuperacionPendientesAutomatica.ConsultaProveedor.LeerRespuestaProveedor);
            }
            public RespuestaSoenacModel Enviar(string json, string token, CancellationToken ct)
            {
                // POS documents (type "14") go to the pos route, all others to invoice; redirects
                // are refused and both timeouts are 60 s.
                JObject doc = ReglasRecuperacionBorrador.LeerEstricto(json);
                string ruta = (string)doc["type_document_id"] == "14" ? "pos" : "invoice";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create((System.Configuration.ConfigurationManager.AppSettings["SoenacUrl"] ?? "https://api-fiscal.example") + "/api/ubl2.1/" + ruta);
                request.Method = "POST"; request.ContentType = "application/json"; request.Accept = "application/json";
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token; request.AllowAutoRedirect = false;
                request.Timeout = 60000; request.ReadWriteTimeout = 60000;
                byte[] buffer = Encoding.UTF8.GetBytes(json); request.ContentLength = buffer.Length;
                using (SeguimientoHttpFiscal http = DiagnosticoHttp.Iniciar(OperacionHttpFiscal.EnviarDocumento, ct))
                using (CancellationTokenRegistration cancelacion = ct.Register(() => { try { request.Abort(); } catch { } }))
                {
                    try
                    {
                        http.Configurar(request); ct.ThrowIfCancellationRequested();
                        http.Etapa(EtapaHttpFiscal.AbrirCuerpo);
                        // CuerpoTerminado is recorded only after the whole body is written, which
                        // is what CuerpoNoSalio reads.
                        using (Stream stream = request.GetRequestStream()) { http.Etapa(EtapaHttpFiscal.EscribirCuerpo); stream.Write(buffer, 0, buffer.Length); http.CuerpoTerminado(buffer.Length); }
                        http.Etapa(EtapaHttpFiscal.EsperarRespuesta);
                        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                        {
                            http.Respuesta(response); http.Etapa(EtapaHttpFiscal.LeerRespuesta);
                            using (Stream stream = response.GetResponseStream())
                            using (MemoryStream raw = new MemoryStream())
                            {
                                byte[] block = new byte[8192]; int read;
                                while ((read = stream.Read(block, 0, block.Length)) != 0)
                                {
                                    ct.ThrowIfCancellationRequested();
                                    // The response body is capped at 8388608 bytes (8 MiB);
                                    // crossing it throws before more is buffered.
                                    if (raw.Length + read > 8388608) throw new InvalidOperationException("Respuesta fuera de alcance.");
                                    raw.Write(block, 0, read);
                                }
                                http.Leida(raw.Length); http.Etapa(EtapaHttpFiscal.InterpretarRespuesta);
                                return ReglasRecuperacionBorrador.LeerEstricto(Encoding.UTF8.GetString(raw.ToArray())).ToObject<RespuestaSoenacModel>();
                            }
                        }
                    }
                    catch (WebException ex)
                    {
                        PausaSolicitudesProveedor.Capturar(ex);
                        http.Error(ex);
                        // The HTTP status is copied into the exception's Data before the error
                        // response is disposed, so later handlers can still read it.
                        if (ex.Response is HttpWebResponse) ex.Data["BradavelHttpStatus"] = (int)((HttpWebResponse)ex.Response).StatusCode;
                        // When cancellation was requested, an OperationCanceledException replaces
                        // the WebException.
                        if (ex.Response != null) ex.Response.Dispose(); ct.ThrowIfCancellationRequested(); throw;
                    }
                    catch (Exception ex) { http.Error(ex); throw; }
                    finally { Array.Clear(buffer, 0, buffer.Length); }
                }
            }
        }

        /// <summary>
        /// Dapper fills these fields by the column aliases in Leer, and Igual compares every one of
        /// them.
        /// </summary>
        private sealed class Fila { public int Id, IdCliente, Raiz, IdResolucion; public int? NumeroReservado; public string Numero, Json, Evidencia, Estado, Status, Uuid; public bool Anulado; public DateTime Fecha, FechaModifico; public DateTime? Vencimiento; public string Prefijo; public int Tipo; public int? Inicial, Final; public DateTime? Expedicion; public int? Meses; public bool Activa; }
        private sealed class Configuracion { public string Token, Nit, Identificador, SoftwarePos, PinPos; }
    }
}
