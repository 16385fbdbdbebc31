/*
 * Records a fiscal response that brought no acceptance against a pending free-number sale, and
 * keeps a local backup when SQL will not take the note. ConservarRespuestaRecibida reduces the
 * send's evidence to identity data and tries PersistirRespuestaRecibida up to three times: first
 * on the caller's open connection, then on fresh short-timeout connections. On success it removes
 * the local backup; after the last failure it writes one. Every write repeats the status, void
 * flag and exact evidence it read, so a concurrent change makes it touch no row. The static
 * helpers read the JSON evidence mark: origins, send history, written dates and which descriptions
 * block a reopening.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using Dapper;
using FacturacionWindows.Utilidades;
using Logica;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;

namespace FacturacionWindows.Services
{
    // Envíos sin aceptación: anotación y respaldo local.
    public sealed partial class PendienteNumeroLibreService
    {
        /// <summary>
        /// Shared prefix of every note written here; BloqueaReapertura treats any description that
        /// starts with it as blocking a reopening.
        /// </summary>
        internal const string PrefijoRespuestaSinAceptacion = "Respuesta ";
        /// <summary>
        /// Must equal the literal that GuardarRechazo writes to status_description, or a
        /// correction-phase row would never count as settled.
        /// </summary>
        private const string DescripcionRechazoConfirmado = "Rechazo confirmado";

        /// <summary>
        /// True means nothing more needs keeping for this response, and callers then delete the
        /// local backup. A missing or voided row, a registered acceptance, a response from another
        /// send, a complete correction, and an envio phase with a blocking note or a successful
        /// conditional update return true; anything else returns false and the backup stays.
        /// </summary>
        private bool PersistirRespuestaRecibida(SqlConnection c, int id, string[] datosEnvio, string descripcion, int segundos = 5)
        {
            var fila = c.QuerySingleOrDefault<FilaConstancia>(@"SELECT F.status_code Status,F.Anulado,F.RespuestaSoenac Evidencia,F.is_valid Valido,F.uuid Uuid,
                F.status_description Descripcion,F.JsonSoenac Json FROM FacturasVenta F WHERE F.Id=@Id AND F.IdEmpresa=@E",
                new { Id = id, E = empresa }, commandTimeout: segundos);
            // A missing or voided row leaves nothing to protect, so it counts as settled.
            if (fila == null || fila.Anulado) return true;
            // Status "00" counts only if AceptacionRegistrada confirms that the stored uuid
            // matches the accepted one in the evidence.
            if (fila.Status == "00") return AceptacionRegistrada(fila);
            if (fila.Status != "PENDIENTE") return false;
            JObject marcaActual = RecuperacionBorradorService.LeerEvidencia(fila.Evidencia);
            // The row's signed document is passed in, so a field that contradicts the mark counts
            // as a different send only when that document agrees with the current mark.
            RespuestaRecibidaSinAnotar.Coincidencia coincidencia = RespuestaRecibidaSinAnotar.CompararConDocumento(marcaActual, datosEnvio, RespuestaRecibidaSinAnotar.DocumentoFiscal(fila.Json));
            // Otro: the backed-up data describe a different send, so keeping them serves nothing.
            if (coincidencia == RespuestaRecibidaSinAnotar.Coincidencia.Otro) return true;
            // Identidad incompleta o datos que no corresponden: se deja el resguardo para revisión humana.
            if (coincidencia == RespuestaRecibidaSinAnotar.Coincidencia.Indeterminado) return false;
            JToken fase = marcaActual["fase"];
            string faseTexto = fase != null && fase.Type == JTokenType.String ? (string)fase : null;
            // In the correccion phase nothing is written. It is settled only when the
            // confirmed-rejection note is present with a written rejection date and with rules and
            // reason as strings.
            if (faseTexto == "correccion") return fila.Descripcion == DescripcionRechazoConfirmado && RespuestaRecibidaSinAnotar.EsFechaEscrita(marcaActual["fecha_rechazo"]) && marcaActual["reglas_rechazo"] != null && marcaActual["reglas_rechazo"].Type == JTokenType.String && marcaActual["motivo_rechazo"] != null && marcaActual["motivo_rechazo"].Type == JTokenType.String;
            if (faseTexto != "envio") return false;
            if (BloqueaReapertura(fila.Descripcion)) return true; // Anotación de otro envío o de una causa que no vuelve a leerse: no se pisa.
            // The binary collation makes the match case- and accent-exact. DATALENGTH adds a
            // length check because SQL Server's = ignores trailing spaces. Zero rows, meaning the
            // row changed after it was read, returns false.
            return c.Execute(@"UPDATE FacturasVenta SET status_description=@D
                WHERE Id=@Id AND IdEmpresa=@E AND status_code='PENDIENTE' AND Anulado=0
                AND RespuestaSoenac COLLATE Latin1_General_BIN2=@M COLLATE Latin1_General_BIN2
                AND DATALENGTH(RespuestaSoenac)=DATALENGTH(@M)",
                new { D = descripcion, Id = id, E = empresa, M = fila.Evidencia }, commandTimeout: segundos) == 1;
        }

        /// <summary>
        /// Keeps status_code only when it is 1 to 10 ASCII letters or digits; for example "99" is
        /// kept, while null or "error 500" becomes "sin código". Free provider text never reaches
        /// the note or the log this way.
        /// </summary>
        private static string CodigoDeRespuesta(Logica.RespuestaSoenacModel respuesta)
        {
            return Regex.IsMatch(respuesta.status_code ?? "", @"\A[0-9A-Za-z]{1,10}\z") ? respuesta.status_code : "sin código";
        }

        // Intenta anotar la respuesta recibida en SQL; si no se deja, queda el respaldo local de este equipo.
        private void ConservarRespuestaRecibida(SqlConnection c, int id, string evidenciaEnvio, Logica.RespuestaSoenacModel respuesta, string detalle)
        {
            // The outer catch logs and swallows every failure, so a response the caller already
            // holds is never lost to an exception from here.
            try
            {
                string codigo = CodigoDeRespuesta(respuesta);
                string descripcion = PrefijoRespuestaSinAceptacion + codigo + ": " + detalle;
                JObject marca = RecuperacionBorradorService.LeerEvidencia(evidenciaEnvio);
                // The seven identity strings of the send; without them a later backup could not be
                // matched, so nothing is annotated or saved.
                string[] datos = marca == null ? null : RespuestaRecibidaSinAnotar.DatosDelEnvio(marca);
                if (datos == null)
                {
                    LogBradavel.Escribir("WARN", "Pendiente de número libre Id " + id + ": respuesta " + codigo + " recibida y la marca del envío no se pudo leer; no se anota.");
                    return;
                }
                // Milliseconds to wait before each attempt: immediate, then 300 and 900, adding at
                // most 1.2 s before falling back to the local backup.
                int[] esperas = { 0, 300, 900 };
                for (int intento = 0; intento < esperas.Length; intento++)
                {
                    if (esperas[intento] > 0) Thread.Sleep(esperas[intento]);
                    try
                    {
                        bool anotada;
                        // Only the first attempt reuses the caller's connection, and only if it is
                        // open; every attempt uses a 1-second command timeout.
                        if (intento == 0 && c != null && c.State == System.Data.ConnectionState.Open) anotada = PersistirRespuestaRecibida(c, id, datos, descripcion, 1);
                        else
                        {
                            // Retries open a fresh connection with a 2-second connect timeout, so
                            // an unreachable server costs seconds rather than the default wait on
                            // each try.
                            SqlConnectionStringBuilder rapida = new SqlConnectionStringBuilder(cadena) { ConnectTimeout = 2 };
                            using (SqlConnection nueva = new SqlConnection(rapida.ConnectionString))
                            {
                                nueva.Open();
                                anotada = PersistirRespuestaRecibida(nueva, id, datos, descripcion, 1);
                            }
                        }
                        if (anotada)
                        {
                            // Once SQL holds the note, the backup is removed so the next query
                            // does not replay it.
                            RespuestaRecibidaSinAnotar.Quitar(cadena, empresa, id, marca);
                            return;
                        }
                    }
                    catch (Exception ex) { Diagnostico.Error(ex, EventoFiscal.PersistenciaIniciada, id); }
                }
                // The backup stores the generic DetalleSinClasificar rather than the caller's
                // detail, and Interpretar accepts that value when reading it back.
                bool respaldada = RespuestaRecibidaSinAnotar.Guardar(cadena, empresa, id, evidenciaEnvio, codigo, RespuestaRecibidaSinAnotar.DetalleSinClasificar);
                LogBradavel.Escribir("WARN", "Pendiente de número libre Id " + id + ": respuesta " + codigo + " recibida y SQL no dejó anotarla; " + (respaldada ? "queda el respaldo local de este equipo y desde aquí no se reabrirá." : "tampoco se pudo guardar el respaldo local."));
            }
            catch (Exception ex) { Diagnostico.Error(ex, EventoFiscal.PersistenciaIniciada, id); }
        }

        // Sin contadores, historial, envíos previos, soporte ni reenvío, y sin origen heredado.
        private static bool SinEnviosAnteriores(JObject marca)
        {
            foreach (string campo in new[] { "reaperturas", "reintentos_no_salio" })
            {
                JToken dato = marca[campo];
                if (dato == null || dato.Type == JTokenType.Null) continue;
                // Json.NET can hold an integer as long or int, so both zero forms are accepted.
                object valor = dato.Type == JTokenType.Integer ? ((JValue)dato).Value : null;
                if (!(valor is long && (long)valor == 0L) && !(valor is int && (int)valor == 0)) return false;
            }
            foreach (string campo in new[] { "reaperturas_historial", "json_enviados" })
            {
                JToken dato = marca[campo];
                if (dato == null || dato.Type == JTokenType.Null) continue;
                JArray lista = dato as JArray;
                if (lista == null || lista.Count != 0) return false;
            }
            foreach (string campo in new[] { "soporte_reapertura", "fecha_reenvio" })
            {
                JToken dato = marca[campo];
                if (dato != null && dato.Type != JTokenType.Null) return false;
            }
            return !EsOrigenConocido(TextoDe(marca["origen_original"]));
        }

        /// <summary>
        /// Joins the document's "date" and "time" strings with a single space. It returns null when
        /// the token is not an object or either field is not a string.
        /// </summary>
        internal static string MomentoEscrito(JToken documento)
        {
            JObject envuelto = documento as JObject;
            if (envuelto == null) return null;
            JToken fecha = envuelto["date"], hora = envuelto["time"];
            return fecha != null && fecha.Type == JTokenType.String && hora != null && hora.Type == JTokenType.String ? (string)fecha + " " + (string)hora : null;
        }

        // El vencimiento que declara el documento enviado, sea de contado o de crédito.
        internal static DateTime? VencimientoDelDocumento(JObject documento)
        {
            // The cash due date is used first; the credit due date is read only when that yields
            // null.
            return RecuperacionBorradorService.VencimientoContado(documento) ?? RecuperacionBorradorService.VencimientoCredito(documento);
        }

        private static string TextoDe(JToken dato)
        {
            // Only string tokens give text; numbers, booleans and null give null.
            return dato != null && dato.Type == JTokenType.String ? (string)dato : null;
        }

        private static bool EsOrigenConocido(string origen)
        {
            // Known means solo_guardar_libre or either continuity origin.
            return origen == Origen || EsOrigenContinuidad(origen);
        }

        // Un documento que nunca estuvo en F12 no puede ser tratado como tal por el hecho de llegar a soporte.
        internal static bool NacioSoloGuardar(string evidencia)
        {
            // True only for a solo_guardar_libre mark that did not come from the F12 preparer, and
            // whose support, if any, did not come from a continuity origin.
            JObject marca = RecuperacionBorradorService.LeerEvidencia(evidencia);
            if (marca == null || TextoDe(marca["origen"]) != Origen) return false;
            // Nacido en el preparador de F12: aún sin identidad fiscal y con el consecutivo por definir.
            if (TextoDe(marca["preparacion_origen"]) == "preparacion_f12_v80") return false;
            JToken soporte = marca["soporte_reapertura"];
            // With no support object and no support entry in the history, the mark never went
            // through support, so its own origin decides.
            if ((soporte == null || soporte.Type == JTokenType.Null) && !HistorialAcreditaSoporte(marca)) return true;
            // La dirección se lee en el origen heredado o en el origen anterior del soporte.
            string heredado = TextoDe(marca["origen_original"]);
            // A known inherited origin decides directly: only solo_guardar_libre counts.
            if (EsOrigenConocido(heredado)) return heredado == Origen;
            JObject origen = soporte as JObject;
            // Otherwise the support's origen_anterior decides; a support value that is not an
            // object gives true.
            return origen == null || !EsOrigenContinuidad(TextoDe(origen["origen_anterior"]));
        }

        private static bool EsInstanteEscrito(JToken dato)
        {
            // Needs both EsFechaEscrita's shape and an exact round-trip parse: a 'T' separator, up
            // to seven fraction digits and an optional offset.
            DateTimeOffset instante;
            string texto = TextoDe(dato);
            return texto != null && RespuestaRecibidaSinAnotar.EsFechaEscrita(dato)
                && DateTimeOffset.TryParseExact(texto, "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFK",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out instante);
        }

        // Acredita soporte una entrada soporte_nunca_llego con fecha legible.
        private static bool HistorialAcreditaSoporte(JObject marca)
        {
            // A history that is absent or not an array accredits nothing.
            JArray historial = marca["reaperturas_historial"] as JArray;
            if (historial == null) return false;
            foreach (JToken entrada in historial)
            {
                JObject registro = entrada as JObject;
                if (registro != null && TextoDe(registro["motivo"]) == "soporte_nunca_llego" && EsInstanteEscrito(registro["fecha"])) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the continuity origin named by the mark itself, or the one recorded as the
        /// support's origen_anterior when the mark is solo_guardar_libre; otherwise it returns
        /// null.
        /// </summary>
        private static string OrigenF12Explicito(JObject marca)
        {
            string origen = TextoDe(marca["origen"]);
            if (EsOrigenContinuidad(origen)) return origen;
            // El soporte de una recuperación de F12 es un documento más y vuelve a marcarse como solo_guardar_libre.
            JObject soporte = marca["soporte_reapertura"] as JObject;
            string anterior = soporte == null ? null : TextoDe(soporte["origen_anterior"]);
            return origen == Origen && EsOrigenContinuidad(anterior) ? anterior : null;
        }

        private static DateTime? FechaLegible(JToken dato)
        {
            // La misma banda que acepta la base de datos; una fecha a medias se ignora y no falsea una comparación.
            DateTime fecha;
            string texto = TextoDe(dato);
            // Only an exact yyyy-MM-dd string that is not earlier than SqlDateTime.MinValue, the
            // lower bound of SQL datetime, gives a date; anything else gives null.
            return texto != null && DateTime.TryParseExact(texto, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)
                && fecha >= System.Data.SqlTypes.SqlDateTime.MinValue.Value ? (DateTime?)fecha : null;
        }

        internal static bool BloqueaReapertura(string descripcion)
        {
            // 429 se corrige solo; el resto de 4xx repite la clase de error ya comprobada.
            if (Regex.IsMatch(descripcion ?? "", @"\AHTTP 4(?!29:)[0-9]{2}:")) return true;
            // For example, "HTTP 404: …" or any description that begins with the prefix blocks,
            // while "HTTP 429: …" and "HTTP 500: …" do not; null counts as empty and does not
            // block.
            return (descripcion ?? "").StartsWith(PrefijoRespuestaSinAceptacion, StringComparison.Ordinal);
        }

        // Nunca un reenvío por sí misma: solo deja la causa visible y el expediente apto para una reapertura confirmada.
        private void AnotarRespuestaSinAceptacion(SqlConnection c, int id, string evidenciaEnvio, Logica.RespuestaSoenacModel respuesta, string detalle = "envío sin aceptación", bool registrarEnLog = true)
        {
            string codigo = Regex.IsMatch(respuesta.status_code ?? "", @"\A[0-9A-Za-z]{1,10}\z") ? respuesta.status_code : "sin código";
            try
            {
                // A missing row yields a null description, which does not block; the update then
                // matches no row and the log reports it.
                if (BloqueaReapertura(c.ExecuteScalar<string>("SELECT status_description FROM FacturasVenta WHERE Id=@Id AND IdEmpresa=@E", new { Id = id, E = empresa }, commandTimeout: 5)))
                    return;
                int filas = c.Execute(@"UPDATE FacturasVenta SET status_description=@D
                    WHERE Id=@Id AND IdEmpresa=@E AND status_code='PENDIENTE' AND Anulado=0
                    AND RespuestaSoenac COLLATE Latin1_General_BIN2=@M COLLATE Latin1_General_BIN2
                    AND DATALENGTH(RespuestaSoenac)=DATALENGTH(@M)",
                    new { D = PrefijoRespuestaSinAceptacion + codigo + ": " + detalle, Id = id, E = empresa, M = evidenciaEnvio }, commandTimeout: 5);
                // filas other than 1 means the row stopped being PENDIENTE, was voided or had its
                // evidence changed before the update.
                if (registrarEnLog) LogBradavel.Escribir("INFO", "Pendiente de número libre Id " + id + ": respuesta " + codigo + " (" + detalle + "); no se reenviará solo" + (filas == 1 ? "." : " (no se pudo anotar: la fila cambió)."));
            }
            catch (Exception ex) { Diagnostico.Error(ex, EventoFiscal.PersistenciaIniciada, id); }
        }

        // La aceptación guardada blinda la respuesta: un residuo viejo puede anotar encima, pero no cambiarla.
        private static bool AceptacionRegistrada(FilaConstancia fila)
        {
            // Requires status "00", is_valid true and a uuid of exactly 96 hexadecimal characters
            // before the evidence is read at all.
            if (fila.Status != "00" || fila.Valido != true || !Regex.IsMatch(fila.Uuid ?? "", @"\A[0-9A-Fa-f]{96}\z")) return false;
            try
            {
                // The raw response inside the evidence is parsed strictly; its uuid_aceptado must
                // be a string equal to the row's uuid, and a parse failure counts as not
                // registered.
                string marcaEsperada = DiagnosticoReserva.RespuestaCruda(fila.Evidencia) ?? "";
                JObject registro = ReglasRecuperacionBorrador.LeerEstricto(marcaEsperada);
                JToken uuid = registro["uuid_aceptado"];
                return uuid != null && uuid.Type == JTokenType.String && (string)uuid == fila.Uuid;
            }
            catch (InvalidOperationException) { return false; }
        }

        /// <summary>
        /// Dapper fills these fields by the column aliases of the SELECT in
        /// PersistirRespuestaRecibida.
        /// </summary>
        private sealed class FilaConstancia { public string Status; public bool Anulado; public string Evidencia; public bool? Valido; public string Uuid, Descripcion, Json; }
    }
}
