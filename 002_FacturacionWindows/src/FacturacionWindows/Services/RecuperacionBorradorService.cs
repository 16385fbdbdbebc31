/*
 * Recovers a sale draft whose invoice number was left in doubt with the electronic invoicing
 * provider. It resends the document on the same sale record only after a long chain of checks.
 * Recuperar does the work under a per-family application lock: it stores a recovery evidence JSON
 * in RespuestaSoenac before anything is sent, asks the provider about earlier attempts, promotes
 * an already accepted document instead of resending it, and otherwise validates and reserves a
 * number, marks phase "envio" inside a transaction and only then posts. The evidence moves from
 * "revision" to "envio" (and "finalizacion" via EvidenciaAceptada), wrapped by Empaquetar and read
 * back by TieneEvidencia and LeerEvidencia. Provider calls go through
 * IProveedorRecuperacionBorrador: either an injected one or ProveedorActual, which uses Pedir for
 * HTTP.
 */
using ClosedXML.Excel;
using Dapper;
using FacturacionWindows.Models;
using FacturacionWindows.Progreso;
using FacturacionWindows.Repositories;
using FacturacionWindows.Utilidades;
using Logica;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace FacturacionWindows.Services
{
    public sealed partial class RecuperacionBorradorService
    {
        /// <summary>
        /// Root of every provider route built by this class. It takes the SoenacUrl app setting
        /// when present, otherwise a built-in host, and appends the UBL 2.1 API path; being a
        /// static readonly field, it is computed once on first use of the class.
        /// </summary>
        static readonly string BaseApi = (System.Configuration.ConfigurationManager.AppSettings["SoenacUrl"] ?? "https://dacn.apifacturacionelectronica.xyz") + "/api/ubl2.1/";
        /// <summary>
        /// Cap on a successful response body read by Pedir: 4 * 1024 * 1024 = 4,194,304 bytes.
        /// </summary>
        const int LimiteBytes = 4 * 1024 * 1024;
        /// <summary>
        /// Cap shared by the local candidate query (which selects TOP 101 so that exceeding 100 is
        /// detectable) and by the count of distinct numbers accepted from the provider's exported
        /// report.
        /// </summary>
        const int LimiteDocumentos = 100;
        /// <summary>
        /// Maximum width, in days, of the search window from the document date to the day after the
        /// authorised date; see the window guard in Recuperar.
        /// </summary>
        const int DiasMaximos = 7;
        /// <summary>
        /// Provider injected by the caller; when null, Recuperar builds a ProveedorActual from
        /// system parameters on every call.
        /// </summary>
        readonly IProveedorRecuperacionBorrador proveedorPruebas;
        /// <summary>
        /// Clock used only to detect that the calendar day changed between the authorised date and
        /// the moment of sending.
        /// </summary>
        readonly Func<DateTime> reloj;
        /// <summary>
        /// Rereads the reservation row after each write, so later conditional updates compare
        /// against the values just stored (FechaModifico, RespuestaSoenac).
        /// </summary>
        readonly SqlServerFacturaVentaBorradorRepository repositorio = new SqlServerFacturaVentaBorradorRepository();

        /// <summary>
        /// Both arguments are optional; a null provider means the real provider and a null clock
        /// means DateTime.Now.
        /// </summary>
        public RecuperacionBorradorService(IProveedorRecuperacionBorrador proveedor = null,
            Func<DateTime> reloj = null)
        { proveedorPruebas = proveedor; this.reloj = reloj ?? (() => DateTime.Now); }

        /// <summary>
        /// With no owner form the action runs directly and its result is returned; with one it runs
        /// through EsperaConProgreso under the "Recuperar factura" title, and the progress reporter
        /// it receives is ignored.
        /// </summary>
        static T ConProgreso<T>(Form owner, string mensaje, Func<T> accion) =>
            owner == null ? accion() : EsperaConProgreso.Ejecutar(owner, "Recuperar factura", mensaje, 0,
                reporter => accion());
        /// <summary>
        /// Decides whether recovery may be offered for a reservation whose number confirmation is
        /// in doubt. Either argument null gives false. Every listed condition must hold: not
        /// annulled, not a duplicate sale, not in process or already processed, not from rule 90,
        /// no confirmation error, a reserved number in normalised state "D", a last response
        /// recoverable with the same number, no uuid, and no recovery evidence stored yet.
        /// </summary>
        public static bool PuedeOfrecerse(ResultadoConfirmacionNumero confirmacion,
            ReservaFacturaVenta fila)
        {
            // The null checks come first so the && chain never dereferences a null confirmation or
            // row.
            return confirmacion != null && fila != null && !fila.Anulado &&
                   confirmacion.Desenlace == DesenlaceNumero.EnDuda && !confirmacion.VentaDuplicada &&
                   confirmacion.Clase != ClaseFallaEnvio.EnProceso &&
                   confirmacion.Clase != ClaseFallaEnvio.NumeroYaProcesado && !confirmacion.DeLaRegla90 &&
                   !DiagnosticoReserva.EsEnProcesoTrasRegla90(fila.RespuestaSoenac) &&
                   !ReglasConfirmacionNumero.NuncaLiberaPorTiempo(DiagnosticoReserva.LeerClase(fila.RespuestaSoenac)) &&
                   !confirmacion.ErrorAlConfirmar &&
                   fila.NumeroReservado.HasValue && EstadoReservaFactura.Normalizar(
                       fila.EstadoNumeroReservado) == "D" &&
                   confirmacion.UltimaRespuesta != null &&
                   confirmacion.UltimaRespuesta.RecuperableConMismoNumero &&
                   string.IsNullOrEmpty(fila.Uuid) && !TieneEvidencia(fila.RespuestaSoenac);
        }
        /// <summary>
        /// Cheap substring test, not a parse: true when the text holds the compact marker
        /// "bradavel_recuperacion":1 or the header that Empaquetar writes. Null or empty text gives
        /// false. LeerEvidencia does the strict check.
        /// </summary>
        public static bool TieneEvidencia(string respuesta)
        {
            return !string.IsNullOrEmpty(respuesta) &&
                (respuesta.Contains("\"bradavel_recuperacion\":1") ||
                 respuesta.Contains("RECUPERACION_MISMO_NUMERO"));
        }
        /// <summary>
        /// Returns the parsed evidence only when its bradavel_recuperacion marker is the integer 1
        /// or the string "1"; in every other case it returns null. An InvalidOperationException
        /// from the strict parser also becomes null; any other exception propagates to the caller.
        /// </summary>
        internal static JObject LeerEvidencia(string respuesta)
        {
            try
            {
                // A null raw response is turned into an empty string so LeerEstricto always
                // receives a non-null argument.
                string cruda = DiagnosticoReserva.RespuestaCruda(respuesta) ?? "";
                JObject evidencia = ReglasRecuperacionBorrador.LeerEstricto(cruda);
                JToken marca = evidencia["bradavel_recuperacion"];
                // Examples: a marker of 1 or "1" returns the object; true (Boolean), 1.0 (Float)
                // or "01" returns null, because either the type or the text differs.
                return marca != null &&
                       (marca.Type == JTokenType.Integer ||
                        marca.Type == JTokenType.String) &&
                       marca.ToString() == "1"
                    ? evidencia
                    : null;
            }
            catch (InvalidOperationException) { return null; }
        }
        /// <summary>
        /// Always returns a result and never throws; every exception is turned into a message in
        /// the final catch. EnvioIntentado is set only after the "envio" phase has been committed.
        /// Promocion is filled only when an accepted document was promoted. autorizarFecha lets a
        /// run still in "revision" phase replace the stored authorised date with fecha.
        /// </summary>
        public ResultadoRecuperacionBorrador Recuperar(Form owner, ReservaFacturaVenta leida,
            DateTime fecha, bool autorizarFecha = false)
        {
            // Default message for every early exit that does not set its own.
            var r = new ResultadoRecuperacionBorrador { Mensaje = "No se envió nada. Consulte el mismo borrador con F6." };
            // Becomes true once the stored phase shows a send may have happened, or after the
            // commit. The catch uses it to choose between "nothing sent" and "number stays
            // protected".
            bool envioMarcado = false;
            // Id of the draft resolution, compared with IdResolucion throughout.
            int borrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
            try
            {
                // CorrelativoUnicoCarga carries the target resolution id as text. A non-numeric
                // value, an annulled sale or a null read ends here with nothing done.
                if (leida == null || leida.Anulado ||
                    !int.TryParse(leida.CorrelativoUnicoCarga, out int resolucion))
                    return r;
                JObject documentoLeido;
                // Stored JSON that the strict parser rejects ends quietly with the default
                // message; other exceptions reach the outer catch.
                try { documentoLeido = ReglasRecuperacionBorrador.LeerEstricto(leida.JsonSoenac); }
                catch (InvalidOperationException) { return r; }
                // The document's number must parse as an int, and the document must be complete
                // for that number.
                if (!int.TryParse((string)documentoLeido["number"], out int numeroOriginal) ||
                    !ReglasRecuperacionBorrador.EsFacturaCompleta(documentoLeido, numeroOriginal))
                    return r;

                // The resolution must exist and be of type 4 or 7, and the document type must
                // match it: type 4 needs type_document_id "14" and type 7 needs "1". For example,
                // a type 7 resolution with a "14" document stops here.
                var resolucionNumero = new ResolucionFacturaVentaService().ObtenerPorIdParaConfirmar(resolucion);
                if (resolucionNumero == null ||
                    (resolucionNumero.Tipo != 4 && resolucionNumero.Tipo != 7) ||
                    (string)documentoLeido["type_document_id"] !=
                    (resolucionNumero.Tipo == 4 ? "14" : "1")) return r;
                // A null prefix counts as empty; the prefix is concatenated with numbers to form
                // document names such as prefix + 105.
                string prefijo = (resolucionNumero.Prefijo ?? "").Trim();
                // Everything up to and including the send runs inside this lock object, which is
                // released when the using block ends.
                using (var candado = CandadoRecuperacionVenta.AbrirRecuperacion(leida.IdCliente, leida.Id))
                {
                // Every query below uses this connection held by the lock object.
                var conexion = candado.Conexion;
                // Records of the same sale share a family root, which is the origin id or the
                // record's own id. For Id 50 with origin 42 the lock name is
                // BradavelFamiliaVenta_42, so both records contend for it.
                int raiz = leida.IdFacturaVentaOrigen ?? leida.Id;
                if (!candado.Tomar("BradavelFamiliaVenta_" + raiz.ToString()))
                {
                    r.Mensaje = "Otra caja está revisando esta venta. Espere a que termine.";
                    return r;
                }
                // Rereads the row under the lock. MismaLectura compares every field with the
                // caller's read, so any change since the search aborts without sending.
                var fila = repositorio.ObtenerEstadoReserva(leida.Id);
                if (!MismaLectura(leida, fila))
                {
                    r.Mensaje = "La venta cambió; actualice la búsqueda. No se envió nada.";
                    return r;
                }
                // Evidence already present means an earlier run got at least as far as writing the
                // "revision" evidence for this row.
                bool tieneEvidencia = TieneEvidencia(fila.RespuestaSoenac);
                JObject evidencia = tieneEvidencia ? LeerEvidencia(fila.RespuestaSoenac) : null;
                // A marker that is present but cannot be parsed, or that lacks a json_original
                // object, stops the run permanently rather than risking a resend.
                if (tieneEvidencia && (evidencia == null ||
                                       !(evidencia["json_original"] is JObject)))
                {
                    r.Mensaje = "La recuperación conserva una evidencia incompleta. Soporte debe revisarla; no se repetirá el envío.";
                    return r;
                }
                // First run on this row: the stored sale must match its own JSON (otherwise
                // ValidarVentaGuardada throws), and the reservation must still look like the
                // original case.
                if (!tieneEvidencia)
                {
                    ValidarVentaGuardada(conexion, fila.Id, fila.JsonSoenac);
                    // Still on the draft resolution, no uuid, status code neither 98 nor 00, a
                    // class that allows release by time, not in process after rule 90, and either
                    // a reserved number in state "D" or no number in state "L". The state is
                    // compared raw here, not normalised.
                    bool reservaInicial = fila.IdResolucion == borrador &&
                                         string.IsNullOrEmpty(fila.Uuid) &&
                                         fila.StatusCode != "98" && fila.StatusCode != "00" &&
                                         !ReglasConfirmacionNumero.NuncaLiberaPorTiempo(
                                             DiagnosticoReserva.LeerClase(fila.RespuestaSoenac)) &&
                                         !DiagnosticoReserva.EsEnProcesoTrasRegla90(fila.RespuestaSoenac) &&
                                         ((fila.NumeroReservado.HasValue &&
                                           fila.EstadoNumeroReservado == "D") ||
                                          (!fila.NumeroReservado.HasValue &&
                                           fila.EstadoNumeroReservado == "L"));
                    if (!reservaInicial)
                    {
                        r.Mensaje = "El número ya no corresponde al caso revisado; no se envió nada.";
                        return r;
                    }
                    // Initial evidence: a random intento GUID (32 hex digits, "N" format)
                    // identifies this run. The original document and the previous response are
                    // kept, and json_enviado and respuesta stay null until the send.
                    evidencia = new JObject
                    {
                        ["bradavel_recuperacion"] = 1,
                        ["intento"] = Guid.NewGuid().ToString("N"),
                        ["fase"] = "revision",
                        ["fecha_autorizada"] = fecha.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                        ["json_original"] = documentoLeido,
                        ["json_enviado"] = null,
                        ["respuesta_anterior"] = fila.RespuestaSoenac,
                        ["respuesta"] = null
                    };
                    // Optimistic write: the row is updated only if every value read above still
                    // matches. That includes FechaModifico and the JSON, compared with a binary
                    // collation plus DATALENGTH, because the = comparison in SQL Server ignores
                    // trailing spaces. ISNULL lets a null reserved number match a null parameter.
                    int intencion = conexion.Execute(
                        @"UPDATE FacturasVenta SET RespuestaSoenac=@Evidencia,FechaModifico=GETDATE(),IdUsuarioModifico=@Usuario
                            WHERE Id=@Id AND IdResolucion=@Borrador AND Anulado=0 AND ISNULL(uuid,'')=''
                            AND ISNULL(NumeroReservado,-1)=ISNULL(@Numero,-1) AND EstadoNumeroReservado=@Estado
                            AND FechaModifico=@Modifico AND ISNULL(RespuestaSoenac,'')=@Respuesta
                            AND JsonSoenac COLLATE Latin1_General_BIN2=@Json COLLATE Latin1_General_BIN2
                            AND DATALENGTH(JsonSoenac)=DATALENGTH(@Json) AND ISNULL(IdFacturaVentaOrigen,Id)=@Raiz",
                        new
                        {
                            fila.Id, Borrador = borrador, Numero = fila.NumeroReservado,
                            Estado = fila.EstadoNumeroReservado, Respuesta = fila.RespuestaSoenac ?? "",
                            Modifico = fila.FechaModifico, Json = fila.JsonSoenac, Raiz = raiz,
                            Evidencia = Empaquetar(evidencia), Usuario = VariablesGlobales.IdUsuario
                        }, commandTimeout: 12);
                    // Any row count other than 1 means another writer changed the row between the
                    // read and this update.
                    if (intencion != 1)
                    {
                        r.Mensaje = "La venta cambió durante la revisión. No se envió nada; consulte con F6.";
                        return r;
                    }
                    // Reread so FechaModifico and RespuestaSoenac reflect the evidence just
                    // stored; later updates compare against them.
                    fila = repositorio.ObtenerEstadoReserva(fila.Id);
                }

                string fase = (string)evidencia["fase"];
                // The evidence has a usable identity only when intento parses as a non-empty
                // "N"-format GUID and fase is one of the three known phases.
                bool intencionConIdentidad = Guid.TryParseExact(
                    (string)evidencia["intento"], "N", out Guid intencionId) &&
                    intencionId != Guid.Empty && (fase == "revision" || fase == "envio" ||
                                                  fase == "finalizacion");
                bool reconstruida = ReconstruccionJsonVenta.EsReconstruida(evidencia);
                // Stored evidence with no usable identity is treated as if a send had already been
                // marked, which forbids any new send below.
                bool envioIndicadoOCorto = tieneEvidencia && !intencionConIdentidad;
                string fasePersistida = envioIndicadoOCorto ? "envio" : (string)evidencia["fase"];
                // The authorised date may be replaced only while still in "revision", only when
                // the caller authorises it, and only if the date differs.
                if (fasePersistida == "revision" && autorizarFecha &&
                    (string)evidencia["fecha_autorizada"] !=
                    fecha.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
                {
                    // The previous text is captured before evidence is mutated, so the update can
                    // compare and swap against it.
                    string anteriorFecha = fila.RespuestaSoenac;
                    evidencia["fecha_autorizada"] = fecha.ToString("yyyy-MM-dd",
                        CultureInfo.InvariantCulture);
                    // Compare-and-swap on RespuestaSoenac: if another run rewrote the evidence
                    // first, no row matches and nothing changes.
                    if (conexion.Execute(
                            @"UPDATE FacturasVenta SET RespuestaSoenac=@Nueva,FechaModifico=GETDATE() WHERE Id=@Id AND RespuestaSoenac=@Anterior",
                            new
                            {
                                fila.Id,
                                Nueva = Empaquetar(evidencia),
                                Anterior = anteriorFecha
                            }, commandTimeout: 12) != 1)
                    {
                        r.Mensaje = "La venta cambió durante la revisión. Se mantiene el mismo borrador.";
                        return r;
                    }
                    fila = repositorio.ObtenerEstadoReserva(fila.Id);
                }
                // From here on, a run found in "envio" or "finalizacion" phase is treated as
                // possibly sent.
                envioMarcado = fasePersistida == "envio" || fasePersistida == "finalizacion";
                IProveedorRecuperacionBorrador proveedor = proveedorPruebas;
                if (proveedor == null)
                {
                    // Exactly one system parameter row is required. The tax id is the part of
                    // IdentificadorEmpresa before the first '-', trimmed; for example
                    // "900123456-7" gives "900123456".
                    var parametros = new ParametrosSistema();
                    parametros.ConsultarParametrosSistema();
                    if (parametros.DT.Rows.Count != 1)
                        throw new InvalidOperationException("No se identificó la empresa del proveedor.");
                    var fila0 = parametros.DT.Rows[0];
                    proveedor = new ProveedorActual(fila0["TokenSoenac"].ToString(),
                        fila0["IdentificadorEmpresa"].ToString().Split('-')[0].Trim());
                }
                // Throws when the provider does not confirm the company in production; the catch
                // then reports that nothing was sent.
                ConProgreso(owner, "Comprobando la empresa en el proveedor...", () =>
                {
                    proveedor.ValidarEmpresa();
                    return true;
                });

                // The document is taken from the evidence, not from the row, and numeroOriginal is
                // re-read from it.
                string original = ((JObject)evidencia["json_original"]).ToString(
                    Formatting.None);
                JObject jo = ReglasRecuperacionBorrador.LeerEstricto(original);
                numeroOriginal = (int)jo["number"];
                // After a marked send, the query uses the reserved number and the JSON now stored,
                // which is what was sent; otherwise it uses the original number and document.
                // Example: original 100, reserved 105, phase "envio" → consult 105.
                int numeroConsulta = envioMarcado
                    ? fila.NumeroReservado.GetValueOrDefault(numeroOriginal)
                    : numeroOriginal;
                string jsonConsulta = envioMarcado ? fila.JsonSoenac : original;
                var logsPrevio = ConProgreso(owner,
                    "Consultando el intento guardado de " + prefijo + numeroConsulta + "...",
                    () => proveedor.Consultar(prefijo, numeroConsulta, jsonConsulta));
                // Non-null only when the log entry's payload is exactly the document sent for this
                // prefix and number.
                string msgAceptado = logsPrevio == null ? null :
                    JsonAceptado(logsPrevio.Entrada, jsonConsulta, fila.RespuestaSoenac,
                        prefijo, numeroConsulta);
                // An accepted and exactly matching document is promoted onto this sale instead of
                // being resent.
                if (logsPrevio != null && logsPrevio.Entrada != null &&
                    logsPrevio.Entrada.is_valid == true && msgAceptado != null)
                {
                    r.Promocion = PromoverAceptacion(conexion, fila, logsPrevio.Entrada,
                        resolucion, prefijo, numeroConsulta, msgAceptado);
                    r.Mensaje = r.Promocion.Promovido
                        ? prefijo + numeroConsulta + " quedó registrada sobre la misma venta, sin reenviar ni crear otro cobro."
                        : "El documento está aceptado; falta completar su registro. Consulte con F6; no cree otra venta.";
                    return r;
                }
                // Once a send was marked, or once the row has left the draft resolution, the run
                // only reports and never sends again.
                if (envioMarcado || fila.IdResolucion != borrador)
                {
                    r.Mensaje = "El intento guardado sigue sin aceptación comprobada. Se conserva su número. F6 sólo consultará; no repita el envío ni cree otra venta.";
                    return r;
                }
                // Only a run in "revision" phase whose stored authorised date equals fecha may
                // continue towards a send.
                if (fasePersistida != "revision" ||
                    (string)evidencia["fecha_autorizada"] !=
                        fecha.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
                {
                    r.Mensaje = "Cambió la fecha autorizada de la recuperación. Solicite revisión de soporte; no se envió nada.";
                    return r;
                }
                // The number counts as new when the caller's read had no reserved number, or when
                // the reserved number now differs from the original.
                bool numeroNuevo = !leida.NumeroReservado.HasValue ||
                    fila.NumeroReservado != numeroOriginal;
                // First permitted case: the provider reports the attempt pending and recoverable
                // with the same number.
                bool rechazoConfirmado =
                    logsPrevio != null && logsPrevio.Estado == EstadoLogs.Pendiente &&
                    logsPrevio.RecuperableConMismoNumero;
                // Second case: the provider shows an own rejection whose payload is exactly the
                // original document under the original number.
                bool numeroAntiguoRechazadoPorOtraCaja =
                    logsPrevio != null && logsPrevio.Estado == EstadoLogs.RechazadoPropio &&
                    ReglasRecuperacionBorrador.PayloadExacto(logsPrevio.Entrada, prefijo,
                        numeroOriginal, original);
                // Third case: a new number, while the old one was accepted for a document that is
                // comparable, does not differ only in date and time, and cannot be the same sale.
                bool substituyeCompraIncomparable = numeroNuevo && logsPrevio != null &&
                    logsPrevio.Estado == EstadoLogs.AceptadoAjeno &&
                    !logsPrevio.AceptadoNoComparable && !logsPrevio.SoloDifiereFechaHora &&
                    logsPrevio.Entrada != null &&
                    !ReglasRecuperacionBorrador.PuedeSerLaMismaVenta(original,
                        Convert.ToString(CoincidenciaBorradorSoenac.ObtenerPayload(
                            logsPrevio.Entrada.payload), CultureInfo.InvariantCulture));
                // Fourth case: a reconstructed document for which the provider holds no record.
                bool intentoPropioSinOtroRegistro = reconstruida && logsPrevio != null &&
                    logsPrevio.Estado == EstadoLogs.SinRegistro;
                // None of the four cases applies, so the provider cannot rule out that the sale is
                // in process or accepted; nothing is sent.
                if (!rechazoConfirmado && !numeroAntiguoRechazadoPorOtraCaja &&
                    !substituyeCompraIncomparable && !intentoPropioSinOtroRegistro)
                {
                    r.Mensaje = "El proveedor no permite descartar que esta venta siga en proceso o ya esté aceptada. No se envió nada; se conserva la protección.";
                    return r;
                }
                if (resolucionNumero.EstaVencida || !resolucionNumero.Activo)
                    throw new InvalidOperationException("La numeración no está vigente y activa.");
                // Guardia de ventana y de período: máximo siete días y nunca una fecha futura.
                DateTime desde = DateTime.ParseExact((string)jo["date"], "yyyy-MM-dd",
                    CultureInfo.InvariantCulture);
                DateTime hasta = fecha.Date.AddDays(1);
                if (desde > fecha.Date || (hasta - desde).TotalDays > DiasMaximos)
                    throw new InvalidOperationException("Este período requiere revisión de soporte.");
                // A non-null decision is the provider-side message that another document may be
                // this same sale.
                string decision = ConProgreso(owner, "Buscando esta venta en los documentos del proveedor...",
                    () => proveedor.BuscarOtraVenta(original, prefijo + numeroOriginal, desde, hasta));
                if (decision != null)
                {
                    r.Mensaje = decision;
                    return r;
                }
                // Local candidates: other sales of the same client and company in the window. A
                // sale counts if it has JSON, has no detail lines, or has the same multiset of
                // (product, service, item type, summed quantity), checked both ways with EXCEPT.
                // It must also be on a type 4 or 7 resolution, or be a draft with a reserved
                // number or a recovery mark.
                var locales = conexion.Query<ReservaFacturaVenta>(
                    @"SELECT TOP (101) F.Id,F.JsonSoenac FROM FacturasVenta F
                        JOIN ResolucionesFacturaVenta R ON R.Id=F.IdResolucion WHERE F.Id<>@Id AND F.IdCliente=@Cliente
                        AND F.IdEmpresa=@Empresa
                        AND (DATALENGTH(F.JsonSoenac)>0 OR NOT EXISTS(SELECT 1 FROM FacturasVentaDetalle WHERE IdFacturaVenta=F.Id)
                            OR (NOT EXISTS(SELECT IdProducto,IdServicio,IdTipoItem,SUM(Cantidad) Cantidad FROM FacturasVentaDetalle
                                WHERE IdFacturaVenta=F.Id GROUP BY IdProducto,IdServicio,IdTipoItem
                                EXCEPT SELECT IdProducto,IdServicio,IdTipoItem,SUM(Cantidad) FROM FacturasVentaDetalle
                                WHERE IdFacturaVenta=@Id GROUP BY IdProducto,IdServicio,IdTipoItem)
                            AND NOT EXISTS(SELECT IdProducto,IdServicio,IdTipoItem,SUM(Cantidad) FROM FacturasVentaDetalle
                                WHERE IdFacturaVenta=@Id GROUP BY IdProducto,IdServicio,IdTipoItem
                                EXCEPT SELECT IdProducto,IdServicio,IdTipoItem,SUM(Cantidad) FROM FacturasVentaDetalle
                                WHERE IdFacturaVenta=F.Id GROUP BY IdProducto,IdServicio,IdTipoItem)))
                        AND F.Fecha>=@Desde AND F.Fecha<@Hasta AND (R.Tipo IN (4,7) OR F.IdResolucion=@Borrador AND
                        (F.NumeroReservado IS NOT NULL OR " + CandadoRecuperacionVenta.SqlMarca("F") +
                        ")) ORDER BY F.Id",
                    new { fila.Id, Cliente = fila.IdCliente, Empresa = VariablesGlobales.IdEmpresaPerfil, Desde = desde, Hasta = hasta, Borrador = borrador },
                    commandTimeout: 12).AsList();
                // 101 rows means more than 100 candidates; that, or any candidate that could be
                // the same sale, sends the case to support.
                if (locales.Count > LimiteDocumentos || locales.Any(c =>
                    ReglasRecuperacionBorrador.PuedeSerLaMismaVenta(original, c.JsonSoenac)))
                {
                    r.Mensaje = "Hay otra factura o intento que podría ser esta venta. Soporte debe compararlos; no se envió nada.";
                    return r;
                }
                // Any other record of the same family that has left the draft resolution, holds a
                // number or carries a mark blocks the send.
                if (conexion.ExecuteScalar<int>(
                        @"SELECT COUNT(*) FROM FacturasVenta WHERE Id<>@Id
                        AND ISNULL(IdFacturaVentaOrigen,Id)=@Raiz AND (IdResolucion<>@Borrador OR NumeroReservado IS NOT NULL OR 
                        " + CandadoRecuperacionVenta.SqlMarca(null) + ")",
                        new { fila.Id, Raiz = raiz, Borrador = borrador }, commandTimeout: 12) > 0)
                {
                    r.Mensaje = "Otro intento de esta venta requiere revisión. No se envió nada.";
                    return r;
                }
                // Reserves a number only when the row has none; afterwards the row is reread to
                // pick up the number and its new state.
                if (!fila.NumeroReservado.HasValue)
                {
                    new SqlServerResolucionFacturaVentaRepository().ReservarParaRecuperacion(
                        resolucion, prefijo, fila.Id, raiz, VariablesGlobales.IdUsuario, conexion,
                        fila.RespuestaSoenac);
                    fila = repositorio.ObtenerEstadoReserva(fila.Id);
                }
                int numero = fila.NumeroReservado.Value;
                // The number must lie within the resolution's inclusive range from NumeroInicial
                // to NumeroFinal.
                if (numero < resolucionNumero.NumeroInicial || numero > resolucionNumero.NumeroFinal)
                    throw new InvalidOperationException("El número no pertenece al rango autorizado.");
                // A reconstructed document is sent unchanged and must keep its original number;
                // otherwise the original is rewritten with the reserved number and fecha.
                string jsonNuevo = reconstruida ? original :
                    ReglasRecuperacionBorrador.ConNumeroYFecha(original, prefijo, numero, fecha);
                if (reconstruida && numero != numeroOriginal)
                    throw new InvalidOperationException("La reserva original cambió; soporte debe revisar esta venta.");
                // A number different from the original must be confirmed as unknown to the
                // provider (SinRegistro) before use.
                if (numero != numeroOriginal)
                {
                    var comprobacion = ConProgreso(owner,
                        "Comprobando el nuevo número " + prefijo + numero + "...",
                        () => proveedor.Consultar(prefijo, numero, jsonNuevo));
                    if (comprobacion == null || comprobacion.Estado != EstadoLogs.SinRegistro)
                    {
                        r.Mensaje = "El nuevo número no quedó confirmado como disponible en el proveedor. Se conserva reservado; no se envió nada.";
                        return r;
                    }
                }
                // The authorised date must still be today, according to the injected clock, at the
                // moment of sending.
                if (reloj().Date != fecha.Date)
                {
                    r.Mensaje = "Cambió el día durante la revisión. Se conserva la reserva sin enviar; F6 solicitará autorizar la fecha nueva.";
                    return r;
                }
                // Returning from inside this using block disposes the transaction without Commit,
                // which rolls it back.
                using (var tx = conexion.BeginTransaction())
                {
                    // UPDLOCK on the resolution row and on this number's free-number row holds
                    // both until commit, so concurrent reservers of the same resolution wait.
                    conexion.Execute("SELECT Id FROM ResolucionesFacturaVenta WITH(UPDLOCK,ROWLOCK) WHERE Id=@Id", new { Id = resolucion }, tx, commandTimeout: 12);
                    conexion.Execute("SELECT Numero FROM __BradavelNumerosLibres WITH(UPDLOCK,ROWLOCK) WHERE IdResolucion=@Id AND Numero=@Numero",
                        new { Id = resolucion, Numero = numero }, tx, commandTimeout: 12);
                    if (reconstruida)
                        ReconstruccionJsonVenta.ComprobarSinCambios(conexion, fila.Id, evidencia, tx);
                    // Validates the sale again, inside the transaction, against the exact JSON
                    // about to be sent.
                    ValidarVentaGuardada(conexion, fila.Id, jsonNuevo, tx);
                    // The evidence records phase "envio" and the sent document before the send, so
                    // a crash after the commit leaves the number protected.
                    evidencia["fase"] = "envio";
                    evidencia["json_enviado"] = ReglasRecuperacionBorrador.LeerEstricto(jsonNuevo);
                    string evidenciaEnvio = Empaquetar(evidencia);
                    // Single conditional update. The row must still be a draft with this number in
                    // state "D", no uuid, status not 00 or 98, and the same evidence, JSON and
                    // FechaModifico. The resolution must be active and unchanged, and not expired,
                    // meaning DuracionMeses months after FechaExpedicion is today or later. No
                    // other sale may use the document number or the same correlative and number,
                    // and the free-number table may list this number only as used ('U') by this
                    // sale.
                    int aplicado = conexion.ExecuteScalar<int>(
                        @"SET NOCOUNT ON; SET XACT_ABORT ON;
                        DECLARE @Bloqueo INT,@Filas INT; SELECT @Bloqueo=Id FROM ResolucionesFacturaVenta WITH(UPDLOCK,ROWLOCK) WHERE Id=@Resolucion;
                        UPDATE FacturasVenta SET JsonSoenac=@Nuevo,RespuestaSoenac=@Evidencia,FechaModifico=GETDATE(),IdUsuarioModifico=@Usuario
                        WHERE Id=@Id AND IdResolucion=@Borrador AND Anulado=0 AND NumeroReservado=@Numero AND EstadoNumeroReservado='D'
                        AND ISNULL(uuid,'')='' AND ISNULL(status_code,'') NOT IN('00','98') AND RespuestaSoenac=@Anterior
                        AND @Bloqueo IS NOT NULL AND EXISTS(SELECT 1 FROM ResolucionesFacturaVenta R WHERE R.Id=@Resolucion
                            AND R.Activo=1 AND R.Tipo=@Tipo AND ISNULL(R.Prefijo,'')=@Prefijo
                            AND R.NumeroInicial=@Inicial AND R.NumeroFinal=@Final
                            AND ISNULL(R.FechaExpedicion,'19000101')=ISNULL(@Expedicion,'19000101')
                            AND ISNULL(R.DuracionMeses,-1)=ISNULL(@Meses,-1)
                            AND (R.FechaExpedicion IS NULL OR R.DuracionMeses IS NULL OR DATEADD(MONTH,R.DuracionMeses,R.FechaExpedicion)>=CONVERT(DATE,GETDATE())))
                        AND JsonSoenac COLLATE Latin1_General_BIN2=@Json COLLATE Latin1_General_BIN2 AND FechaModifico=@Modifico
                        AND NOT EXISTS(SELECT 1 FROM FacturasVenta O WHERE O.Id<>@Id AND
                            (O.IdResolucion=@Resolucion AND O.Numero=@Documento OR O.CorrelativoUnicoCarga=@Correlativo AND O.NumeroReservado=@Numero))
                        AND NOT EXISTS(SELECT 1 FROM __BradavelNumerosLibres WHERE IdResolucion=@Resolucion AND Numero=@Numero
                            AND NOT(Estado='U' AND IdFacturaVentaUso=@Id));
                        SET @Filas=@@ROWCOUNT; SELECT @Filas;",
                        new
                        {
                            fila.Id, Borrador = borrador, Resolucion = resolucion, Numero = numero,
                            Documento = prefijo + numero, Correlativo = fila.CorrelativoUnicoCarga,
                            Nuevo = jsonNuevo, Json = fila.JsonSoenac,
                            Anterior = fila.RespuestaSoenac, Modifico = fila.FechaModifico, resolucionNumero.Tipo,
                            Prefijo = resolucionNumero.Prefijo ?? "", Inicial = resolucionNumero.NumeroInicial,
                            Final = resolucionNumero.NumeroFinal, Expedicion = resolucionNumero.FechaExpedicion,
                            Meses = resolucionNumero.DuracionMeses,
                            Evidencia = evidenciaEnvio, Usuario = VariablesGlobales.IdUsuario
                        }, transaction: tx, commandTimeout: 12);
                    // Zero rows means some condition changed; the transaction rolls back when
                    // disposed.
                    if (aplicado != 1)
                    {
                        r.Mensaje = "La venta cambió durante la revisión. No se envió nada; consulte con F6.";
                        return r;
                    }
                    // Reads the row back and requires the stored JSON and evidence to equal the
                    // written strings byte for byte before committing.
                    int intencionAceptada = conexion.ExecuteScalar<int>(
                        @"SELECT COUNT(*) FROM FacturasVenta WHERE Id=@Id
                        AND DATALENGTH(JsonSoenac)=DATALENGTH(@Json) AND JsonSoenac COLLATE Latin1_General_BIN2=@Json COLLATE Latin1_General_BIN2
                        AND DATALENGTH(RespuestaSoenac)=DATALENGTH(@Evidencia) AND RespuestaSoenac COLLATE Latin1_General_BIN2=@Evidencia COLLATE Latin1_General_BIN2",
                        new { fila.Id, Json = jsonNuevo, Evidencia = evidenciaEnvio }, tx, commandTimeout: 12);
                    if (intencionAceptada != 1)
                        throw new InvalidOperationException("No se confirmó la intención de envío guardada; no se envió nada.");
                    // For a reconstructed document the stored lines are rechecked once more just
                    // before commit.
                    if (reconstruida) ReconstruccionJsonVenta.ComprobarSinCambios(conexion, fila.Id, evidencia, tx);
                    tx.Commit();
                }
                // From here any failure reports the number as protected, because the committed row
                // already says "envio".
                envioMarcado = true;
                r.EnvioIntentado = true;
                IProveedorRecuperacionBorrador proveedorEnvio = proveedor;
                Logica.RespuestaSoenacModel respuesta;
                // An HTTP failure is recorded in the evidence with its code and bounded body, and
                // is then rethrown to the outer catch.
                try
                {
                    respuesta = ConProgreso(owner, "Recuperando " + prefijo + numero + " sobre la misma venta...",
                        () => proveedorEnvio.Enviar(jsonNuevo, prefijo, numero, fecha));
                }
                catch (FalloHttpRecuperacion http)
                {
                    evidencia["codigo_http"] = http.Codigo;
                    evidencia["respuesta_http"] = http.Cuerpo;
                    GuardarEvidencia(conexion, fila.Id, numero, borrador, evidencia);
                    throw;
                }
                // The response is stored before it is interpreted; GuardarEvidencia throws if the
                // row no longer carries this run's intento.
                evidencia["respuesta"] = respuesta == null ? (JToken)null : JToken.FromObject(respuesta);
                GuardarEvidencia(conexion, fila.Id, numero, borrador, evidencia);
                // The packed evidence now holds json_enviado, so acceptance is judged against the
                // exact document sent.
                string msgFinal = JsonAceptado(respuesta, jsonNuevo, Empaquetar(evidencia),
                    prefijo, numero);
                if (respuesta != null && respuesta.is_valid == true && msgFinal != null)
                {
                    // Reread after GuardarEvidencia changed the row, so the promotion sees current
                    // values.
                    fila = repositorio.ObtenerEstadoReserva(fila.Id);
                    r.Promocion = PromoverAceptacion(conexion, fila, respuesta,
                        resolucion, prefijo, numero, msgFinal);
                    r.Mensaje = r.Promocion.Promovido
                        ? prefijo + numero + " quedó aceptada sobre la misma venta y el mismo cobro."
                        : "La DIAN aceptó el documento; falta completar su registro. Consulte con F6; no cree otra venta.";
                }
                else r.Mensaje = "El envío no tiene aceptación confirmada. Se conservan el mismo borrador, cobro y número. Consulte con F6; no repita el envío.";
                }
            }
            catch (Exception ex)
            {
                // Only the exception type name goes into Detalle and the log; the user message
                // depends on whether a send was marked.
                r.Detalle = ex.GetType().Name;
                r.Mensaje = envioMarcado
                    ? "La recuperación sigue sin confirmar. El número permanece protegido. Consulte con F6; no repita el envío ni cree otra venta."
                    : "No se completó la revisión; no se envió nada. " + MensajeSeguro(ex);
                LogBradavel.Escribir("WARN",
                    "Recuperación borrador Id " + (leida?.Id ?? 0) + ": " + ex.GetType().Name +
                    "; envioMarcado=" + envioMarcado);
            }
            return r;
        }
        /// <summary>
        /// Promotes an accepted document onto this sale. The sale is revalidated and the document's
        /// date and time are parsed as its timestamp. The row's due date is kept unless the row has
        /// one and the document has a single cash payment form with a due date, in which case the
        /// document's date wins. The last argument tells Promover whether the row is already on the
        /// target resolution.
        /// </summary>
        ResultadoPromocionBorrador PromoverAceptacion(SqlConnection conexion,
            ReservaFacturaVenta fila, Logica.RespuestaSoenacModel respuesta, int resolucion,
            string prefijo, int numero, string json)
        {
            ValidarVentaGuardada(conexion, fila.Id, json);
            JObject jo = ReglasRecuperacionBorrador.LeerEstricto(json);
            DateTime normal = DateTime.ParseExact((string)jo["date"] + " " +
                (string)jo["time"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            DateTime? due = conexion.ExecuteScalar<DateTime?>(
                "SELECT FechaVencimiento FROM FacturasVenta WHERE Id=@Id", new { fila.Id });
            if (due.HasValue && VencimientoContado(jo).HasValue) due = VencimientoContado(jo);
            return new PromocionBorradorService(
                new FacturacionWindows.Repositories.SqlServerFacturaVentaBorradorRepository(
                    conexion, json, normal, due)).Promover(
                    fila.Id, respuesta, resolucion, prefijo, numero, json, true, false, null,
                    fila.IdResolucion == resolucion);
        }
        /// <summary>
        /// Comparison key for one line: code, quantity in G29 (trailing zeros dropped) and net with
        /// two decimals. For example, "A1", 2.500 and 10.5 give "A1|2.5|10.50".
        /// </summary>
        static string ClaveLinea(string codigo, decimal cantidad, decimal neto) =>
            codigo + "|" + cantidad.ToString("G29", CultureInfo.InvariantCulture) + "|" +
            neto.ToString("0.00", CultureInfo.InvariantCulture);
        /// <summary>
        /// The document that the logged entry accepted: the JSON sent (json_enviado of the recovery
        /// evidence when there is one, else the given JSON) if the entry's payload is exactly it;
        /// null otherwise.
        /// </summary>
        internal static string JsonAceptado(Logica.RespuestaSoenacModel entrada, string json, string evidencia,
            string prefijo, int numero)
        {
            // During "revision" json_enviado is null rather than a JObject, so the caller's JSON
            // is the one compared.
            JObject marca = TieneEvidencia(evidencia) ? LeerEvidencia(evidencia) : null;
            string enviado = marca != null && marca["json_enviado"] is JObject documento
                ? documento.ToString(Formatting.None) : json;
            return ReglasRecuperacionBorrador.PayloadExacto(entrada, prefijo, numero, enviado) ? enviado : null;
        }
        /// <summary>payment_due_date of the single cash payment form (payment_form_id 1), if any.</summary>
        internal static DateTime? VencimientoContado(JObject documento) => Vencimiento(documento, "1");
        /// <summary>payment_due_date of the single credit payment form (payment_form_id 2), if any.</summary>
        internal static DateTime? VencimientoCredito(JObject documento) => Vencimiento(documento, "2");
        /// <summary>
        /// Requires exactly one payment form, and it must be an object whose payment_form_id equals
        /// forma and whose payment_due_date is a yyyy-MM-dd value. Two forms, another id or any
        /// other date format give null.
        /// </summary>
        static DateTime? Vencimiento(JObject documento, string forma)
        {
            var formas = documento?["payment_forms"] as JArray;
            if (formas == null || formas.Count != 1 || !(formas[0] is JObject pago) ||
                (string)pago["payment_form_id"] != forma || !(pago["payment_due_date"] is JValue fecha)) return null;
            return DateTime.TryParseExact(Convert.ToString(fecha.Value, CultureInfo.InvariantCulture), "yyyy-MM-dd",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dia) ? dia : (DateTime?)null;
        }
        /// <summary>
        /// A POS document (type 14) whose payable amount is the exact sum of the stored lines with
        /// their taxes, while the stored TotalNeto was rounded commercially (at most 50 pesos away).
        /// </summary>
        static bool EsRedondeoComercialPos(JObject documento, CabeceraGuardada cabecera, List<LineaGuardada> lineas)
        {
            // Any stored line without ValorNeto gives false. Example: lines summing 10,049.99,
            // payable 10,050 and stored TotalNeto 10,000 differ by 0.01 and 50, so the result is
            // true.
            if ((string)documento["type_document_id"] != "14" ||
                !decimal.TryParse((string)documento.SelectToken("legal_monetary_totals.payable_amount"),
                    NumberStyles.Number, CultureInfo.InvariantCulture, out decimal payable) ||
                lineas.Any(l => !l.ValorNeto.HasValue)) return false;
            decimal exacto = lineas.Sum(l => l.ValorNeto.Value + (l.ValorIva ?? 0) + (l.ValorImpuestoConsumo ?? 0) + (l.ValorImpuestoSaludable ?? 0));
            return Math.Abs(payable - exacto) <= 0.01m && Math.Abs(payable - cabecera.TotalNeto) <= 50m;
        }
        /// <summary>
        /// Throws InvalidOperationException on any mismatch between the stored sale and the JSON: a
        /// missing header, an unparsable payable amount, a different buyer id, anything but a
        /// single payment form equal to IdFormaPago, different lines, or a total off by more than
        /// 0.01 without POS rounding. The optional transaction lets it run inside or outside
        /// Recuperar's transaction.
        /// </summary>
        internal static void ValidarVentaGuardada(SqlConnection c, int id, string json,
            SqlTransaction transaction = null)
        {
            JObject jo = ReglasRecuperacionBorrador.LeerEstricto(json);
            var cabecera = c.QuerySingleOrDefault<CabeceraGuardada>(@"SELECT F.TotalNeto,F.TotalAPagar,F.TotalIva,F.TotalDescuento,
                F.ImpuestoBolsa,F.Ajuste,F.ReteIva,F.ReteIca,F.ReteRenta,F.IdFormaPago,C.NumeroDocumentoIdentidad AS Comprador
                FROM FacturasVenta F JOIN Clientes C ON C.Id=F.IdCliente WHERE F.Id=@Id", new { id }, transaction, commandTimeout: 12);
            // The buyer ids are compared after CoincidenciaBorradorSoenac.SoloDigitos has been
            // applied to each side.
            if (cabecera == null || !decimal.TryParse((string)jo.SelectToken("legal_monetary_totals.payable_amount"),
                    NumberStyles.Number, CultureInfo.InvariantCulture, out decimal payableDocumento) ||
                CoincidenciaBorradorSoenac.SoloDigitos(cabecera.Comprador) !=
                CoincidenciaBorradorSoenac.SoloDigitos((string)jo.SelectToken("customer.identification_number")))
                throw new InvalidOperationException("El comprador o el importe guardado difiere del documento enviado. Soporte debe comparar la venta antes de recuperarla.");

            var formas = jo["payment_forms"] as JArray;
            if (formas == null || formas.Count != 1 || (string)formas[0]["payment_form_id"] != cabecera.IdFormaPago.ToString(CultureInfo.InvariantCulture))
                throw new InvalidOperationException("La forma de pago guardada difiere del documento enviado; requiere revisión.");

            // Each line's code comes from Productos when the item type is Producto, otherwise from
            // Servicios; a line with no code fails the check below.
            var lineasGuardadas = c.Query<LineaGuardada>(@"SELECT CASE WHEN D.IdTipoItem=@Producto THEN P.Codigo ELSE S.Codigo END AS Codigo,
                D.Cantidad,D.ValorUnitario,D.ValorDescuento,D.PorIva,D.PorImpuestoConsumo,D.PorcentajeImpuestoSaludable,
                D.ValorNeto,D.ValorIva,D.ValorImpuestoConsumo,D.ValorImpuestoSaludable,D.IdTipoImpuestoSaludable
                FROM FacturasVentaDetalle D LEFT JOIN Productos P ON P.Id=D.IdProducto LEFT JOIN Servicios S ON S.Id=D.IdServicio
                WHERE D.IdFacturaVenta=@Id ORDER BY D.Id", new { id, Producto = Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto) }, transaction,
                commandTimeout: 12).AsList();
            var lineasJson = new List<string>();
            var lineasActuales = jo["invoice_lines"] as JArray;
            if (lineasActuales == null || lineasGuardadas.Count == 0 || lineasGuardadas.Any(l => string.IsNullOrWhiteSpace(l.Codigo)))
                throw new InvalidOperationException("No se pudieron comprobar los productos de la venta guardada.");
            foreach (JToken l in lineasActuales)
            {
                if (string.IsNullOrWhiteSpace((string)l["code"]) ||
                    !decimal.TryParse((string)l["invoiced_quantity"], NumberStyles.Number, CultureInfo.InvariantCulture, out decimal cantidad) ||
                    !decimal.TryParse((string)l["line_extension_amount"], NumberStyles.Number, CultureInfo.InvariantCulture, out decimal neto))
                    throw new InvalidOperationException("Las líneas del documento no se pudieron comprobar.");
                lineasJson.Add(ClaveLinea((string)l["code"], cantidad, neto));
            }
            // The stored net is recomputed from quantity, unit value and tax percentages rounded
            // to two places, minus the discount, then rounded to 2 decimals, to match
            // line_extension_amount.
            var lineasBD = lineasGuardadas.Select(l => ClaveLinea(l.Codigo, l.Cantidad, decimal.Round(Utilidadess.CalcularValorBruto(
                    l.Cantidad, l.ValorUnitario, decimal.Round(l.PorIva, 2),
                    decimal.Round(l.PorImpuestoConsumo, 2),
                    decimal.Round(l.PorcentajeImpuestoSaludable, 2)) - l.ValorDescuento, 2)));
            // Sorting both key lists ordinally and comparing them in sequence checks multiset
            // equality. Duplicates count, so two identical JSON lines against one stored line
            // fail.
            if (!lineasJson.OrderBy(x => x, System.StringComparer.Ordinal).SequenceEqual(
                    lineasBD.OrderBy(x => x, System.StringComparer.Ordinal)))
                throw new InvalidOperationException("Los productos, cantidades o valores guardados difieren del documento enviado. No se recuperará una venta distinta.");
            // new decimal(1, 0, 0, false, 2) is 0.01, the tolerance between payable_amount and
            // TotalNeto.
            if (Math.Abs(payableDocumento - cabecera.TotalNeto) >
                    new decimal(1, 0, 0, false, 2) &&
                !EsRedondeoComercialPos(jo, cabecera, lineasGuardadas))
                throw new InvalidOperationException("El comprador o el importe guardado difiere del documento enviado. Soporte debe comparar la venta antes de recuperarla.");
        }
        /// <summary>
        /// Builds one tax object for a POS line from its id, base, percentage and amount.
        /// </summary>
        static JObject ImpuestoPos(int id, decimal baseImpuesto, decimal porcentaje,
            decimal importe) => new JObject
            {
                ["tax_id"] = id,
                ["taxable_amount"] = baseImpuesto,
                ["percent"] = porcentaje,
                ["tax_amount"] = importe
            };
        /// <summary>
        /// Accepts integer, float or string tokens that parse with only a leading sign and a
        /// decimal point. For example "1000.50" parses, while "1,000" or a null token throws
        /// FormatException.
        /// </summary>
        static decimal NumeroPos(JToken token)
        {
            if (token == null || (token.Type != JTokenType.Integer &&
                    token.Type != JTokenType.Float && token.Type != JTokenType.String) ||
                !decimal.TryParse((string)token, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture, out decimal monto)) throw new FormatException("Importe POS incompleto.");
            return monto;
        }
        /// <summary>
        /// Builds a canonical signature of a POS line, or null when its shape is not the accepted
        /// one. Only the listed properties may appear; exactly one allowance is allowed, with
        /// charge_indicator false; there must be one or two taxes with distinct ids among 1, 4 and
        /// 22. Numbers are normalised with G29, and taxes are sorted ordinally so their order in
        /// the JSON does not matter.
        /// </summary>
        static string FirmaMonetariaPos(JObject l)
        {
            if (l == null || string.IsNullOrWhiteSpace((string)l["code"]))
                return null;
            foreach (JProperty p in l.Properties())
                if (new[] { "notes", "unit_measure_id", "invoiced_quantity",
                    "line_extension_amount", "allowance_charges", "tax_totals",
                    "description", "code", "price_amount", "base_quantity" }.Contains(p.Name))
                    continue;
                else return null;
            foreach (string opcional in new[] { "withholding_tax_totals", "prepaid_payments" })
                if (l[opcional] != null && l[opcional].Type != JTokenType.Null &&
                    (!(l[opcional] is JArray cero) || cero.Any())) return null;
            var cargos = l["allowance_charges"] as JArray;
            var impuestos = l["tax_totals"] as JArray;
            if (cargos == null || cargos.Count != 1 || impuestos == null || impuestos.Count == 0 ||
                impuestos.Count > 2 ||
                !(cargos[0] is JObject cargo) ||
                cargo.Properties().Any(p => !new[] { "charge_indicator",
                    "allowance_charge_reason", "amount", "base_amount" }.Contains(p.Name)) ||
                cargo["charge_indicator"] == null ||
                cargo["charge_indicator"].Type != JTokenType.Boolean ||
                (bool)cargo["charge_indicator"]) return null;
            var taxes = new List<string>();
            var ids = new HashSet<decimal>();
            foreach (JToken t in impuestos)
            {
                JObject j = t as JObject;
                if (j == null || j.Properties().Any(p => !new[] { "tax_id", "tax_amount",
                    "taxable_amount", "percent" }.Contains(p.Name)))
                    return null;
                decimal id = NumeroPos(t["tax_id"]);
                if (!ids.Add(id) || (id != 1m && id != 4m && id != 22m))
                    return null;
                taxes.Add(new JArray(
                        id.ToString("G29", CultureInfo.InvariantCulture),
                        NumeroPos(t["taxable_amount"]).ToString("G29", CultureInfo.InvariantCulture),
                        NumeroPos(t["percent"]).ToString("G29", CultureInfo.InvariantCulture),
                        NumeroPos(t["tax_amount"]).ToString("G29", CultureInfo.InvariantCulture))
                    .ToString(Formatting.None));
            }
            // Signature order: code, quantity, net, price, base quantity, discount amount,
            // discount base, then the sorted tax tuples.
            return new JArray(
                    (string)l["code"],
                    NumeroPos(l["invoiced_quantity"]).ToString("G29", CultureInfo.InvariantCulture),
                    NumeroPos(l["line_extension_amount"]).ToString("G29", CultureInfo.InvariantCulture),
                    NumeroPos(l["price_amount"]).ToString("G29", CultureInfo.InvariantCulture),
                    NumeroPos(l["base_quantity"]).ToString("G29", CultureInfo.InvariantCulture),
                    NumeroPos(cargo["amount"]).ToString("G29", CultureInfo.InvariantCulture),
                    NumeroPos(cargo["base_amount"]).ToString("G29", CultureInfo.InvariantCulture),
                    new JArray(taxes.OrderBy(t => t, StringComparer.Ordinal)))
                .ToString(Formatting.None);
        }
        /// <summary>
        /// Records the database server time of the first acceptance; later calls keep that first
        /// value.
        /// </summary>
        internal static void MarcarHoraPrimeraAceptacion(JObject evidencia, SqlConnection conexion)
        {
            if (evidencia["aceptada_en_sql"] == null)
                evidencia["aceptada_en_sql"] = conexion.ExecuteScalar<DateTime>("SELECT GETDATE()", commandTimeout: 3).
                    ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Marks stored evidence as accepted. Missing or unmarked evidence throws; otherwise the
        /// first acceptance time is set once, the phase becomes "finalizacion", the uuid is
        /// recorded and the packed text is returned.
        /// </summary>
        internal static string EvidenciaAceptada(string guardada, string uuid, SqlConnection conexion)
        {
            JObject evidencia = LeerEvidencia(guardada);
            if (evidencia == null) throw new InvalidOperationException("Falta la evidencia durable de la recuperación.");
            MarcarHoraPrimeraAceptacion(evidencia, conexion);
            evidencia["fase"] = "finalizacion";
            evidencia["uuid_aceptado"] = uuid;
            return Empaquetar(evidencia);
        }
        /// <summary>
        /// Field-by-field equality of two reads; a null or annulled second read gives false.
        /// </summary>
        static bool MismaLectura(ReservaFacturaVenta a, ReservaFacturaVenta b) => b != null &&
            a.Id == b.Id && a.IdResolucion == b.IdResolucion && !b.Anulado &&
            a.NumeroReservado == b.NumeroReservado &&
            a.CorrelativoUnicoCarga == b.CorrelativoUnicoCarga &&
            a.IdFacturaVentaOrigen == b.IdFacturaVentaOrigen && a.JsonSoenac == b.JsonSoenac &&
            a.FechaModifico == b.FechaModifico && a.RespuestaSoenac == b.RespuestaSoenac &&
            a.EstadoNumeroReservado == b.EstadoNumeroReservado && a.Uuid == b.Uuid;
        /// <summary>
        /// Packed form stored in RespuestaSoenac: a fixed header whose text TieneEvidencia
        /// recognises, a marker line, then the compact JSON.
        /// </summary>
        static string Empaquetar(JObject evidencia) =>
            "RECUPERACION_MISMO_NUMERO: resultado por consultar\n<<RESPUESTA>>\n" +
            evidencia.ToString(Formatting.None);
        /// <summary>
        /// Stores updated evidence only while the row is still a draft with this number in state
        /// "D" and still contains this run's intento GUID; otherwise it throws, so a row taken over
        /// by another run is never overwritten.
        /// </summary>
        static void GuardarEvidencia(SqlConnection conexion, int id, int numero, int borrador,
            JObject evidencia)
        {
            if (conexion.Execute(@"UPDATE FacturasVenta SET RespuestaSoenac=@Respuesta, FechaModifico=GETDATE()
                WHERE Id=@Id AND IdResolucion=@Borrador AND NumeroReservado=@Numero AND EstadoNumeroReservado='D'
                  AND CHARINDEX(@Intento,ISNULL(RespuestaSoenac,''))>0",
                new
                {
                    id, Borrador = borrador, Numero = numero, Respuesta = Empaquetar(evidencia),
                    Intento = (string)evidencia["intento"]
                }, commandTimeout: 12) != 1)
                throw new InvalidOperationException("La fila cambió después del envío.");
        }
        /// <summary>
        /// The token must be non-blank and the tax id all digits before the config request is made;
        /// the response must then satisfy EsEmpresaProduccion.
        /// </summary>
        static void ValidarEmpresa(string token, string nit)
        {
            if (string.IsNullOrWhiteSpace(token) || string.IsNullOrWhiteSpace(nit) ||
                nit.Any(c => !char.IsDigit(c)))
                throw new InvalidOperationException("No se identificó la configuración del proveedor.");
            var config = JObject.Parse(Encoding.UTF8.GetString(Pedir(BaseApi + "config/" + nit, token, null, "GET", 8000)));
            if (!ReglasRecuperacionBorrador.EsEmpresaProduccion(config, nit))
                throw new InvalidOperationException("El proveedor no confirmó la empresa y el ambiente de producción.");
        }

        /// <summary>
        /// Returns a message when the provider holds another production document in the window that
        /// could be this sale, and null when none does. The document's own name is skipped,
        /// case-insensitively. A logged attempt without a readable payload also counts as a
        /// possible match. A 40-second budget is checked before each request.
        /// </summary>
        static string BuscarVentaEnProveedor(string token, string json, string documento,
            DateTime desde, DateTime hasta)
        {
            var rango = new JObject
            {
                ["start_date"] = desde.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                ["end_date"] = hasta.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                ["environment"] = new JObject { ["type_environment_id"] = 1 }
            };
            byte[] exportado = Pedir(BaseApi + "logs/export",
                token, rango.ToString(Formatting.None), "POST", 8000);
            var numeros = LeerNumerosReporte(exportado);
            var reloj = Stopwatch.StartNew();
            foreach (string numero in numeros.Where(n => !string.Equals(n, documento,
                                                                        StringComparison.OrdinalIgnoreCase)))
            {
                if (reloj.Elapsed.TotalSeconds > 40)
                    throw new InvalidOperationException("La revisión del proveedor no terminó dentro del plazo.");
                string td = Encoding.UTF8.GetString(Pedir(BaseApi + "logs/" + Uri.EscapeDataString(numero), token,
                                                          "{\"environment\":{\"type_environment_id\":1}}", "POST", 8000));
                JToken item = JToken.Parse(td);
                // An array response is a list of attempts; a single object is wrapped as one
                // attempt.
                IEnumerable<JToken> intentos = item is JArray ? (IEnumerable<JToken>)((JArray)item).Children() :
                                                               new[] { item };
                foreach (JToken t in intentos)
                {
                    JObject payload = CoincidenciaBorradorSoenac.ObtenerPayload(t["payload"]);
                    if (payload == null || ReglasRecuperacionBorrador.PuedeSerLaMismaVenta(
                                                 json, payload.ToString(Formatting.None)))
                        return "El proveedor tiene otro documento que necesita compararse con esta venta (" + numero + "). No se envió nada; solicite la revisión antes de continuar.";
                }
                // An empty attempt list means the document could not be read, which throws rather
                // than counting as no match.
                if (!intentos.Any())
                    throw new InvalidOperationException("No se pudo leer un documento del período.");
            }
            return null;
        }

        /// <summary>
        /// Reads the provider's exported workbook. It needs one sheet and a header row with number,
        /// type_environment and is_valid; the headers are trimmed and matched case-insensitively,
        /// and duplicate header names make ToDictionary throw. Each data row needs a number of 1 to
        /// 50 letters, digits or hyphens and a production environment. More than 100 distinct
        /// numbers throws.
        /// </summary>
        public static List<string> LeerNumerosReporte(byte[] bytes)
        {
            using (var memoria = new MemoryStream(bytes, false))
            using (var documento = new XLWorkbook(memoria))
            {
                if (documento.Worksheets.Count != 1) throw new InvalidOperationException("Reporte del proveedor no reconocido.");
                var hoja = documento.Worksheet(1);
                var encabezado = hoja.FirstRowUsed();
                if (encabezado == null) throw new InvalidOperationException("Reporte sin encabezados.");
                var columnas = encabezado.CellsUsed().ToDictionary(c => c.GetString().Trim(),
                    c => c.Address.ColumnNumber, StringComparer.OrdinalIgnoreCase);
                if (!columnas.ContainsKey("number") || !columnas.ContainsKey("type_environment") ||
                    !columnas.ContainsKey("is_valid")) throw new InvalidOperationException("Encabezados del reporte no reconocidos.");
                var unicos = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var fila in hoja.RowsUsed().Where(r => r.RowNumber() > encabezado.RowNumber()))
                {
                    string numero = fila.Cell(columnas["number"]).GetString().Trim();
                    string ambiente = fila.Cell(columnas["type_environment"]).GetString().Trim();
                    if (numero.Length == 0 || numero.Length > 50 || numero.Any(c => !char.IsLetterOrDigit(c) && c != '-'))
                        throw new InvalidOperationException("El reporte contiene un número no reconocido.");
                    if (!string.Equals(ambiente, "Producción", StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(ambiente, "Produccion", StringComparison.OrdinalIgnoreCase))
                        throw new InvalidOperationException("El reporte no corresponde a producción.");
                    unicos.Add(numero);
                    if (unicos.Count > LimiteDocumentos)
                        throw new InvalidOperationException("El período requiere revisión de soporte por su cantidad de documentos.");
                }
                return unicos.ToList();
            }
        }
        /// <summary>
        /// Sends one request with no redirects, the same timeout for connect and read/write, a
        /// bearer token and an optional UTF-8 body. Any status other than 200, including other 2xx
        /// codes, fails. With conservarHttp the failure becomes FalloHttpRecuperacion carrying the
        /// status and a bounded body; otherwise it is an InvalidOperationException or the original
        /// WebException.
        /// </summary>
        static byte[] Pedir(string url, string token, string json, string metodo,
            int timeout = 8000, bool conservarHttp = false)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.AllowAutoRedirect = false; request.Method = metodo;
            request.Timeout = timeout; request.ReadWriteTimeout = timeout;
            request.ContentType = "application/json; charset=utf-8";
            request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
            if (json != null)
            {
                byte[] datos = Encoding.UTF8.GetBytes(json);
                request.ContentLength = datos.Length;
                using (Stream contenido = request.GetRequestStream()) contenido.Write(datos, 0, datos.Length);
            }
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException ex)
            {
                if (!conservarHttp || ex.Response == null) throw;
                using (var error = (HttpWebResponse)ex.Response)
                    throw new FalloHttpRecuperacion((int)error.StatusCode, LeerErrorAcotado(error));
            }
            using (response) using (Stream stream = response.GetResponseStream())
            using (var memoria = new MemoryStream())
            {
                if ((int)response.StatusCode != 200)
                {
                    if (conservarHttp)
                        throw new FalloHttpRecuperacion((int)response.StatusCode,
                            LeerErrorAcotado(response));
                    throw new InvalidOperationException("El proveedor no completó la consulta.");
                }
                byte[] buffer = new byte[8192]; int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // The check runs before each write: a body of exactly 4,194,304 bytes is
                    // accepted and one byte more throws.
                    if (memoria.Length + n > LimiteBytes) throw new InvalidOperationException("La respuesta supera el límite de revisión.");
                    memoria.Write(buffer, 0, n);
                }
                return memoria.ToArray();
            }
        }
        /// <summary>
        /// Reads at most 16 * 1024 = 16,384 bytes of an error body, never asking the stream for
        /// more than remains below the limit.
        /// </summary>
        static string LeerErrorAcotado(HttpWebResponse respuesta)
        {
            const int Limite = 16 * 1024;
            using (Stream stream = respuesta.GetResponseStream())
            using (var memoria = new MemoryStream())
            {
                byte[] buffer = new byte[4096]; int leidos;
                while (memoria.Length < Limite && (leidos = stream.Read(buffer, 0,
                    (int)Math.Min(buffer.Length, Limite - memoria.Length))) > 0)
                    memoria.Write(buffer, 0, leidos);
                return Encoding.UTF8.GetString(memoria.ToArray());
            }
        }
        /// <summary>
        /// Only InvalidOperationException messages, which this class writes for users, are shown;
        /// any other exception gets a generic text.
        /// </summary>
        static string MensajeSeguro(Exception ex) => ex is InvalidOperationException ?
            ex.Message : "El proveedor o la base no permitieron terminar la consulta. Inténtelo cuando se restablezca el acceso.";

        /// <summary>
        /// Real provider: company validation and document search use the stored token and tax id,
        /// the log query goes through ConsultaLogsSoenac with a 15-second timeout, and sending
        /// posts through Pedir.
        /// </summary>
        sealed class ProveedorActual : IProveedorRecuperacionBorrador
        {
            readonly string token; readonly string nit;
            public ProveedorActual(string token, string nit) { this.token = token; this.nit = nit; }
            public void ValidarEmpresa() => RecuperacionBorradorService.ValidarEmpresa(token, nit);
            public ResultadoLogs Consultar(string prefijo, int numero, string json) =>
                ConsultaLogsSoenac.ConsultarLogsSoenac(prefijo, numero, json, 15000);
            public string BuscarOtraVenta(string json, string documento, DateTime desde, DateTime hasta) =>
                RecuperacionBorradorService.BuscarVentaEnProveedor(token, json, documento, desde, hasta);
            /// <summary>
            /// Type "14" documents go to the pos route and the rest to invoice, with a 60-second
            /// timeout. A 200 body that the strict parser rejects is raised as
            /// FalloHttpRecuperacion(200, body), so Recuperar records it as evidence.
            /// </summary>
            public Logica.RespuestaSoenacModel Enviar(string json, string prefijo, int numero, DateTime fecha)
            {
                JObject jo = ReglasRecuperacionBorrador.LeerEstricto(json);
                string endpoint = (string)jo["type_document_id"] == "14" ? "pos" : "invoice";
                string respuesta = Encoding.UTF8.GetString(Pedir(BaseApi + endpoint, token, json, "POST", 60000, true));
                try { return ReglasRecuperacionBorrador.LeerEstricto(respuesta).ToObject<Logica.RespuestaSoenacModel>(); }
                catch (InvalidOperationException) { throw new FalloHttpRecuperacion(200, respuesta); }
            }
        }
        /// <summary>
        /// Header row mapped by Dapper from the column aliases in ValidarVentaGuardada's query.
        /// </summary>
        sealed class CabeceraGuardada
        {
            public decimal TotalNeto { get; set; } public decimal? TotalAPagar { get; set; }
            public decimal? TotalIva { get; set; } public decimal? TotalDescuento { get; set; }
            public decimal? ImpuestoBolsa { get; set; } public decimal? Ajuste { get; set; }
            public decimal? ReteIva { get; set; } public decimal? ReteIca { get; set; }
            public decimal? ReteRenta { get; set; } public string Comprador { get; set; }
            public int IdFormaPago { get; set; }
        }
        /// <summary>
        /// Detail row mapped by Dapper; the nullable values are null when the stored column is
        /// null.
        /// </summary>
        sealed class LineaGuardada
        {
            public string Codigo { get; set; } public decimal Cantidad { get; set; }
            public decimal ValorUnitario { get; set; } public decimal ValorDescuento { get; set; }
            public decimal PorIva { get; set; } public decimal PorImpuestoConsumo { get; set; }
            public decimal PorcentajeImpuestoSaludable { get; set; }
            public decimal? ValorNeto { get; set; }
            public decimal? ValorIva { get; set; }
            public decimal? ValorImpuestoConsumo { get; set; }
            public decimal? ValorImpuestoSaludable { get; set; }
            public int? IdTipoImpuestoSaludable { get; set; }
        }
        /// <summary>
        /// Carries an HTTP status and a body truncated to 16,384 characters; a null body stays
        /// null. The message is fixed so users never see the raw response.
        /// </summary>
        sealed class FalloHttpRecuperacion : Exception
        {
            public int Codigo { get; private set; }
            public string Cuerpo { get; private set; }
            public FalloHttpRecuperacion(int codigo, string cuerpo) :
                base("El proveedor devolvió una respuesta sin aceptación comprobada.")
            {
                Codigo = codigo;
                Cuerpo = (cuerpo ?? "").Length > 16 * 1024 ? cuerpo.Substring(0, 16 * 1024) : cuerpo;
            }
        }
    }
}
