/*
 * Finds numbers in an invoice resolution's range that have no stored row, and settles each one by
 * writing an entry to the free-numbers history as free (L), occupied (O) or disabled (I).
 * CalcularCandidatos builds the ordered list. ArmarCola caches that list in a static, lock-guarded
 * dictionary, and RevisarUnHueco draws from it one gap per save; InvalidarCache drops it. The F7
 * path walks a displayed list with RevisarHuecos instead, and RevisarLibresAntesDeAnular re-checks
 * existing free entries before moving them to V or O. Every decision first re-reads the number,
 * then weighs the server year, the upper neighbour's age and the /logs state.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FacturacionWindows.Models;
using FacturacionWindows.Progreso;
using FacturacionWindows.Utilidades;
using FacturacionWindows.Infrastructure.Configuration;
using FacturacionWindows.Repositories;

namespace FacturacionWindows.Services {
    /// <summary>
    /// Every instance creates its own service and repository fields, but the queue cache below is
    /// static, so all instances in the process share the same queues.
    /// </summary>
    public class BarridoHuecosService {
        /// <summary>Tiempo de espera de la consulta a /logs que el cajero ve durante un guardado.</summary>
        public const int MILISEGUNDOS_TIMEOUT_LOGS = 8000;

        /// <summary>Tope de huecos por armado de la cola; lo que sobra entra en otro armado.</summary>
        public const int MAXIMO_CANDIDATOS_POR_ARMADO = 10000;

        /// <summary>Candidatos que un guardado relee, como máximo, antes de desistir.</summary>
        private const int MAXIMO_RELECTURAS_POR_GUARDADO = 25;

        /// <summary>
        /// Every exclusion, row-less stretch, gap re-read, free-number read and history insert or
        /// state change in this class goes through this field; draft and reservation lookups use
        /// the repository below instead.
        /// </summary>
        private readonly ResolucionFacturaVentaService _servicioNumeracion = new ResolucionFacturaVentaService();
        /// <summary>
        /// Used only for holder, family, copy and reservation-state lookups while free entries and
        /// their drafts are being classified.
        /// </summary>
        private readonly SqlServerFacturaVentaBorradorRepository _repositorioBorradores = new SqlServerFacturaVentaBorradorRepository(null);
        /// <summary>
        /// A row whose IdResolucion equals this value is treated everywhere below as a draft; any
        /// other IdResolucion is treated as a saved invoice, for example in YaEsFactura,
        /// TenedorPosibleEsFactura and the family lookups.
        /// </summary>
        private static int IdResolucionBorrador { get { return Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador); } }

        #region Cola de huecos confirmados

        /// <summary>
        /// The lock covers only reading, replacing and removing dictionary entries; building a
        /// queue and working through its Pendientes list happen outside it.
        /// </summary>
        private static readonly object _candadoColas = new object();
        /// <summary>
        /// Keyed by connection string plus "|" plus resolution Id, compared ordinally, so two
        /// databases holding a resolution with the same Id keep separate queues.
        /// </summary>
        private static readonly Dictionary<string, ColaHuecos> _colas = new Dictionary<string, ColaHuecos>(StringComparer.Ordinal);

        /// <summary>
        /// One snapshot from a single ArmarCola call. Pendientes keeps CalcularCandidatos' order
        /// (current-year stretches first) and only shrinks through QuitarDeLaCola. AnioServidor
        /// lets a later re-read detect a year change, and IdFacturaLeidaHasta is written with every
        /// history entry taken from this queue.
        /// </summary>
        private sealed class ColaHuecos {
            public List<CandidatoHueco> Pendientes;
            public int AnioServidor;
            public DateTime AhoraServidorAlArmar;
            /// <summary>
            /// A Stopwatch is monotonic, so the estimated server time does not move when the local
            /// clock is changed. Example: a queue built at server time 10:00:00 estimates 10:01:30
            /// ninety seconds later, whatever the workstation clock shows.
            /// </summary>
            public Stopwatch DesdeElArmado;
            public int IdFacturaLeidaHasta;
            /// <summary>La hora del servidor, estimada: la del armado más lo que midió el reloj monótono desde entonces.</summary>
            public DateTime AhoraServidorEstimado { get { return AhoraServidorAlArmar + DesdeElArmado.Elapsed; } }
        }
        #endregion

        #region Cálculo de candidatos

        /// <summary>
        /// Los huecos de la resolución, pero ya extraídos: no se confirma con la DIAN ni se escribe nada.
        /// El F7 arma esta lista para mostrarla y recibe la hora del servidor en el mismo lote.
        /// </summary>
        public CandidatosHuecos CalcularCandidatos(ResolucionFacturaVenta numeracion) {
            // A null resolution is rejected before any query runs.
            if (numeracion == null) throw new ArgumentNullException("numeracion");

            // A null prefix becomes "" so the exclusion and stretch queries, the candidates and
            // every history entry always carry a string.
            string strPrefijo = numeracion.Prefijo ?? "";
            CandidatosHuecos objResultado = new CandidatosHuecos { Candidatos = new List<CandidatoHueco>() };
            // Numbers that already have an exclusion of any source; the enumeration below skips
            // them before the cap is checked, so they never use up one of the capped places.
            HashSet<int> hsNumerosYaConsultados = new HashSet<int>();
            bool blnTraeHoraServidor = false;

            // Each exclusion is read by its source. Source "M" carries the server time and
            // IdMaximo, which becomes IdFacturaLeidaHasta. Source "J" carries the start of a JSON
            // whose "number" gives the excluded number. Any other source excludes its Numero when
            // present. If several "M" items bring a time, the last one wins.
            foreach (ExclusionHueco objItem in _servicioNumeracion.ObtenerExclusionesDelBarrido(strPrefijo)) {
                if (objItem.Fuente == "M") {
                    if (objItem.AhoraServidor != null) {
                        objResultado.AhoraServidor = objItem.AhoraServidor.Value;
                        objResultado.IdFacturaLeidaHasta = objItem.IdMaximo.GetValueOrDefault();
                        blnTraeHoraServidor = true;
                    }
                } else if (objItem.Fuente == "J") {
                    // NumeroDelInicioJson gives null when the JSON has no positive number; that
                    // maps to 0 and is then discarded by the check that follows.
                    int intNumero = NumeroDelInicioJson(objItem.InicioJson) ?? 0;
                    if (intNumero > 0) hsNumerosYaConsultados.Add(intNumero);
                } else if (objItem.Numero != null) {
                    hsNumerosYaConsultados.Add(objItem.Numero.Value);
                }
            }
            // Without the server time, neither the year split nor the deferral window can be
            // computed, so the build fails here. ArmarCola catches this, stores an empty queue and
            // rethrows.
            if (!blnTraeHoraServidor) throw new InvalidOperationException("La lectura de exclusiones del barrido de huecos no trajo la hora del servidor.");

            // The consulted range runs from NumeroInicial to the lower of NumeroFinal and
            // NumeroActual - 2. Example: NumeroInicial 1, NumeroFinal 5000 and NumeroActual 120
            // give 1..118, so 119 is never swept.
            int intInferiorConsultado = numeracion.NumeroInicial;
            int intSuperiorConsultado = Math.Min(numeracion.NumeroFinal, numeracion.NumeroActual - 2);
            // When NumeroActual is at most NumeroInicial + 1 the range is empty. The result still
            // returns the server time and IdFacturaLeidaHasta, with an empty candidate list.
            if (intSuperiorConsultado < intInferiorConsultado) return objResultado;

            // Each stretch is treated as open at both ends: Inferior and Superior are the
            // neighbouring numbers, and only the numbers strictly between them become candidates.
            List<TramoSinFila> lstTramos = _servicioNumeracion.ObtenerTramosSinFila(strPrefijo, intInferiorConsultado, intSuperiorConsultado);
            // The current year comes from the server time read with the exclusions, not from the
            // local clock, so every workstation splits the years the same way.
            int intAnioServidor = objResultado.AhoraServidor.Year;

            // Primero todos los del año en curso, después todos los del anterior: con el recorte por tope, el cajero alcanza antes los que sí puede registrar.
            foreach (bool blnDelAnioEnCurso in new[] { true, false }) {
                foreach (TramoSinFila objTramo in lstTramos) {
                    // A stretch counts as current-year only when both neighbour dates exist and
                    // both fall in the server year. A missing date, or a lower neighbour from the
                    // year before, sends the whole stretch to the second pass, and its gaps are
                    // marked EsDelAnioEnCurso = false.
                    bool blnUnExtremoDelAnio = (objTramo.FechaInferior != null && objTramo.FechaSuperior != null
                        && objTramo.FechaInferior.Value.Year == intAnioServidor && objTramo.FechaSuperior.Value.Year == intAnioServidor);
                    if (blnUnExtremoDelAnio != blnDelAnioEnCurso) continue;

                    // Both ends are clamped to the consulted range. Example: a stretch from 100 to
                    // 105 with the range ending at 103 yields 101, 102 and 103.
                    int intPrimero = Math.Max(objTramo.Inferior + 1, intInferiorConsultado);
                    int intUltimo = Math.Min(objTramo.Superior - 1, intSuperiorConsultado);
                    for (int intNumero = intPrimero; intNumero <= intUltimo; intNumero++) {
                        if (hsNumerosYaConsultados.Contains(intNumero)) continue;
                        // The break leaves only the inner number loop. The outer loops keep going,
                        // but each later number hits this same check at once, so nothing more is
                        // added once 10000 candidates exist; Recortado tells the log that another
                        // build will pick up the rest.
                        if (objResultado.Candidatos.Count >= MAXIMO_CANDIDATOS_POR_ARMADO) { objResultado.Recortado = true; break; }
                        // Each candidate keeps its neighbours' numbers, Ids and dates, so later
                        // steps (deferral, the /logs window, the vecinos text and the history
                        // insert) never have to query the stretch again.
                        objResultado.Candidatos.Add(new CandidatoHueco {
                            IdResolucion = numeracion.Id,
                            Prefijo = strPrefijo,
                            Numero = intNumero,
                            NumeroInferior = objTramo.Inferior,
                            IdInferior = objTramo.IdInferior,
                            FechaInferior = objTramo.FechaInferior,
                            NumeroSuperior = objTramo.Superior,
                            IdSuperior = objTramo.IdSuperior,
                            FechaSuperior = objTramo.FechaSuperior,
                            EsDelAnioEnCurso = blnDelAnioEnCurso
                        });
                    }
                }
            }
            // Candidates come back in two blocks, current-year first, each block in stretch order
            // and then in ascending number within a stretch.
            return objResultado;
        }
        #endregion

        #region La cola frente a un guardado (R4, I-1 a I-4) — un barrido anterior no es una confirmación

        /// <summary>
        /// Un guardado por número que el F2 y el F7 no cubren: toma un hueco del año que todavía no se registró y confirma justo ese,
        /// como si lo hubiera clickeado el cajero. Cero resultados cuando no hay nada que pueda concluirse: el guardado sigue como estaba.
        /// </summary>
        public ResultadoHueco RevisarUnHueco(Form owner, ResolucionFacturaVenta numeracion) {
            // The result starts as SinCandidato, so any early return from the inner routine (empty
            // queue, a null re-read, attempts used up) tells the caller that nothing was decided
            // and the save goes on unchanged.
            ResultadoHueco objResultado = new ResultadoHueco { Desenlace = DesenlaceHueco.SinCandidato };
            try {
                RevisarUnHuecoInterno(owner, numeracion, objResultado);
            } catch (Exception ex) {
                // Any exception, including the argument checks and a failed queue build, becomes
                // Error with the message. The log line names the document only when a candidate
                // had already been picked.
                objResultado.Desenlace = DesenlaceHueco.Error;
                objResultado.Motivo = "error inesperado: " + ex.Message;
                LogBradavel.Escribir("ERROR", "Barrido de huecos: numeración " + (numeracion == null ? "?" : numeracion.Id.ToString(CultureInfo.InvariantCulture)) + (objResultado.Candidato == null ? "" : ", " + objResultado.Documento) + ": " + ex);
            }
            // Only decided outcomes are logged here, since Error was logged above. Ocupado,
            // SinConcluir and SinRespuesta are written as WARN and the rest as INFO, with Motivo
            // and the entry detail passed through DiagnosticoReserva.Sanear first.
            if (objResultado.Desenlace != DesenlaceHueco.SinCandidato && objResultado.Desenlace != DesenlaceHueco.Error) {
                LogBradavel.Escribir(objResultado.Desenlace == DesenlaceHueco.Ocupado || objResultado.Desenlace == DesenlaceHueco.SinConcluir || objResultado.Desenlace == DesenlaceHueco.SinRespuesta
                    ? "WARN" : "INFO",
                    "Barrido de huecos: numeración " + numeracion.Id.ToString(CultureInfo.InvariantCulture)
                    + ", " + objResultado.Documento + " -> " + objResultado.Desenlace.ToString()
                    + " | " + DiagnosticoReserva.Sanear(objResultado.Motivo)
                    + (string.IsNullOrEmpty(objResultado.DetalleRenglon) ? "" : " | renglón: " + DiagnosticoReserva.Sanear(objResultado.DetalleRenglon)));
            }
            // The technical detail is built only when a candidate was picked, because
            // ArmarDetalleTecnico reads the candidate's neighbours.
            if (objResultado.Candidato != null) objResultado.DetalleTecnico = ArmarDetalleTecnico(numeracion, objResultado);
            return objResultado;
        }

        /// <summary>
        /// Toma de la cola el primer hueco que no esté ya del otro lado (fila en Bradavel o renglón en la tabla) y confirma solo ese, como si
        /// lo hubiera clickeado el cajero. Si el candidato ya no sirve, se prueba con el siguiente, hasta un tope.
        /// </summary>
        private void RevisarUnHuecoInterno(Form owner, ResolucionFacturaVenta numeracion, ResultadoHueco objResultado) {
            if (owner == null) throw new ArgumentNullException("owner");
            if (numeracion == null) throw new ArgumentNullException("numeracion");

            // Must match the key built in InvalidarCache; otherwise an invalidation would not
            // reach the queue this save uses.
            string strClave = AppConfig.GetConnectionString() + "|" + numeracion.Id.ToString(CultureInfo.InvariantCulture);
            // Allows at most one rebuild per call. A missing queue, an expired empty queue and a
            // year change all consume it, so one save never builds the queue twice.
            bool blnRearmada = false;
            ColaHuecos objCola;
            // Only the lookup runs under the lock; a missing queue is built outside it, and
            // ArmarCola stores the new one.
            lock (_candadoColas) {
                _colas.TryGetValue(strClave, out objCola);
            }
            if (objCola == null) {
                objCola = ArmarCola(strClave, numeracion);
                blnRearmada = true;
            }

            // Numbers deferred during this call. They stay in the queue for later saves, but
            // SiguienteElegible steps past them here.
            HashSet<int> hsSaltados = new HashSet<int>();
            // Each candidate that is dropped or deferred consumes one of the 25 attempts. When
            // they run out, the method returns with the result still SinCandidato.
            for (int intIntento = 0; intIntento < MAXIMO_RELECTURAS_POR_GUARDADO; intIntento++) {
                CandidatoHueco objCandidato = SiguienteElegible(objCola, objCola.AhoraServidorEstimado, hsSaltados);
                if (objCandidato == null) {
                    // Cola vacía: pasado MinutosEnVueloVigente desde el armado, se vuelve a armar una sola vez para recoger lo nuevo.
                    if (blnRearmada || objCola.DesdeElArmado.Elapsed.TotalMinutes < ReglasConfirmacionNumero.MinutosEnVueloVigente) return;
                    // The rebuilt queue replaces the cached one, and the deferral set is cleared
                    // because its numbers belong to the old snapshot.
                    objCola = ArmarCola(strClave, numeracion);
                    blnRearmada = true;
                    hsSaltados.Clear();
                    continue;
                }
                // Captured before the year check below can swap the queue, so the history entry
                // carries the Id from the snapshot this candidate actually came from.
                int intIdFacturaLeidaHasta = objCola.IdFacturaLeidaHasta;
                ReverificacionHueco objRelectura = _servicioNumeracion.ReverificarHueco(numeracion.Id, objCandidato.Numero);
                // A null re-read ends the attempt without deciding anything, and the save
                // continues.
                if (objRelectura == null) return;
                // The re-read's server year is compared with the queue's year. On a mismatch the
                // queue is rebuilt once, but the current candidate is still carried on;
                // RevisarCandidato then sees from the re-read year that it is no longer current
                // and disables it under R4.
                if (objRelectura.AhoraServidor.Year != objCola.AnioServidor && !blnRearmada) {
                    LogBradavel.Escribir("INFO", "Barrido de huecos: numeración " + numeracion.Id.ToString(CultureInfo.InvariantCulture)
                        + ": el año del servidor cambió desde que se armó la cola (" + objCola.AnioServidor.ToString(CultureInfo.InvariantCulture)
                        + " -> " + objRelectura.AhoraServidor.Year.ToString(CultureInfo.InvariantCulture) + "); se vuelve a armar");
                    objCola = ArmarCola(strClave, numeracion);
                    blnRearmada = true;
                }
                // An existing free-number entry or stored row outranks everything else: the number
                // leaves the queue for good and the next candidate is tried.
                if (objRelectura.YaTieneRenglon) {
                    QuitarDeLaCola(objCola, objCandidato);
                    LogBradavel.Escribir("INFO", "Barrido de huecos: " + objCandidato.Documento + " ya tiene renglón de libres ("
                        + EstadoNumeroLibre.Describir(objRelectura.EstadoRenglon) + "); sale de la cola");
                    continue;
                }
                if (objRelectura.TieneFila) {
                    QuitarDeLaCola(objCola, objCandidato);
                    LogBradavel.Escribir("INFO", "Barrido de huecos: " + objCandidato.Documento + " ya tiene fila en Bradavel; sale de la cola");
                    continue;
                }
                // Checked again with the re-read server time, which is exact where the queue's
                // estimate may drift. A deferred number stays queued and is only skipped for this
                // call.
                if (EsDiferido(objCandidato, objRelectura.AhoraServidor)) {
                    hsSaltados.Add(objCandidato.Numero);
                    continue;
                }
                objResultado.Candidato = objCandidato;
                // Exactly one candidate is settled per save; the method returns right after,
                // whatever the outcome.
                RevisarCandidato(owner, numeracion, objCola, objCandidato, intIdFacturaLeidaHasta, objRelectura, objResultado);
                return;
            }
        }

        /// <summary>
        /// Removal is by number, so every queued entry with that number goes at once.
        /// </summary>
        private static void QuitarDeLaCola(ColaHuecos objCola, CandidatoHueco objCandidato) {
            objCola.Pendientes.RemoveAll(c => c.Numero == objCandidato.Numero);
        }

        private ColaHuecos ArmarCola(string strClave, ResolucionFacturaVenta numeracion) {
            // Times only the CalcularCandidatos call, for the build log.
            Stopwatch objReloj = Stopwatch.StartNew();
            CandidatosHuecos objCandidatos;
            try {
                objCandidatos = CalcularCandidatos(numeracion);
            } catch (Exception) {
                // Un armado que falla deja una cola vacía, para no reintentarlo en cada guardado; pasado el tiempo, un armado nuevo la reemplaza.
                ColaHuecos objVacia = new ColaHuecos { Pendientes = new List<CandidatoHueco>(), AnioServidor = DateTime.Now.Year, AhoraServidorAlArmar = DateTime.Now, DesdeElArmado = Stopwatch.StartNew(), IdFacturaLeidaHasta = 0 };
                lock (_candadoColas) {
                    _colas[strClave] = objVacia;
                }
                // The original exception goes back up, so RevisarUnHueco reports Error for this
                // save even though the empty queue is already cached.
                throw;
            }
            objReloj.Stop();

            // The queue takes the candidate list itself as Pendientes, and the stopwatch starts
            // only after the build, so the queue's age counts from when it became usable.
            ColaHuecos objCola = new ColaHuecos {
                Pendientes = objCandidatos.Candidatos,
                AnioServidor = objCandidatos.AhoraServidor.Year,
                AhoraServidorAlArmar = objCandidatos.AhoraServidor,
                DesdeElArmado = Stopwatch.StartNew(),
                IdFacturaLeidaHasta = objCandidatos.IdFacturaLeidaHasta
            };
            lock (_candadoColas) {
                _colas[strClave] = objCola;
            }
            // Counts current-year candidates only for the log line, for example "cola armada con
            // 250 huecos (180 del año en curso)".
            int intDelAnio = objCandidatos.Candidatos.FindAll(c => c.EsDelAnioEnCurso).Count;
            LogBradavel.Escribir("INFO", "Barrido de huecos: numeración " + numeracion.Id.ToString(CultureInfo.InvariantCulture)
                + " (" + numeracion.Prefijo + "): cola armada con " + objCandidatos.Candidatos.Count.ToString(CultureInfo.InvariantCulture) + " huecos ("
                + intDelAnio.ToString(CultureInfo.InvariantCulture) + " del año en curso" + (objCandidatos.Recortado ? "; hay más, entran en otro armado" : "")
                + ") en " + objReloj.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture) + " ms");
            return objCola;
        }

        /// <summary>
        /// Returns the first pending candidate, in queue order, that is neither skipped in this
        /// call nor deferred. Because current-year gaps come first, they are offered before
        /// previous-year ones. Returns null when every candidate is skipped or deferred.
        /// </summary>
        private static CandidatoHueco SiguienteElegible(ColaHuecos objCola, DateTime dtmAhoraServidor, HashSet<int> hsSaltados) {
            foreach (CandidatoHueco objCandidato in objCola.Pendientes) {
                if (hsSaltados.Contains(objCandidato.Numero) || EsDiferido(objCandidato, dtmAhoraServidor)) continue;
                return objCandidato;
            }
            return null;
        }

        /// <summary>
        /// A gap is deferred while its upper neighbour is more recent than the server time minus
        /// MinutosEnVueloVigente. Example: with a 10-minute window at 12:00, a neighbour stamped
        /// 11:55 defers the gap and one stamped 11:45 does not. A gap with no upper date is never
        /// deferred.
        /// </summary>
        private static bool EsDiferido(CandidatoHueco objCandidato, DateTime dtmAhoraServidor) {
            return objCandidato.FechaSuperior != null && objCandidato.FechaSuperior.Value > dtmAhoraServidor.AddMinutes(-ReglasConfirmacionNumero.MinutosEnVueloVigente);
        }

        private void RevisarCandidato(Form owner, ResolucionFacturaVenta numeracion, ColaHuecos objCola,
                                      CandidatoHueco objCandidato, int intIdFacturaLeidaHasta, ReverificacionHueco objRelectura, ResultadoHueco objResultado) {
            string strPrefijo = numeracion.Prefijo ?? "";
            // The re-read server time, formatted invariantly, closes every detail string written
            // below, so each entry records when it was decided.
            string strFechaUno = objRelectura.AhoraServidor.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            // The neighbour description opens every detail string, ahead of the state letter and
            // its reason.
            string strRastroVecinos = objCandidato.DescribirVecinos();

            // The year test uses the re-read server year. The cause text distinguishes a gap that
            // was current-year when the queue was built (the year changed since) from one that was
            // already from a previous year.
            if (!objCandidato.EsDelAnio(objRelectura.AhoraServidor.Year)) {
                // R4: fuera del año en curso. No se consulta.
                string strCausa = objCandidato.EsDelAnioEnCurso ? "cambio de año desde que se armó la cola (R4)" : "año anterior (R4)";
                objResultado.Motivo = "algún vecino no es del año en curso: se inhabilita sin consultar a la DIAN (" + strCausa + ")";
                Registrar(numeracion, objCola, objCandidato, intIdFacturaLeidaHasta, "I", strRastroVecinos + "; I: " + strCausa + " " + strFechaUno, objResultado);
                return;
            }

            // Only DentroDeLaVentanaDeLogs decides this. The day count in the text is a literal
            // typed here and is not read from that check.
            if (!objCandidato.DentroDeLaVentanaDeLogs(objRelectura.AhoraServidor)) {
                // I-4: fuera de la ventana de /logs no se verifica.
                string strDias = 30.ToString(CultureInfo.InvariantCulture);
                objResultado.Motivo = "el vecino superior es de hace más de " + strDias + " días: /logs puede no conservar el documento; se inhabilita sin consultar a la DIAN (I-4)";
                Registrar(numeracion, objCola, objCandidato, intIdFacturaLeidaHasta, "I", strRastroVecinos + "; I: vecino superior de hace más de " + strDias
                    + " días (ventana de /logs, I-4) " + strFechaUno, objResultado);
                return;
            }

            // The /logs query runs inside EsperaConProgreso, with a 8000 ms timeout and no JSON to
            // compare against, while the cashier sees the document being checked.
            ResultadoLogs objRespuesta = EsperaConProgreso.Ejecutar(owner, "Revisando huecos de numeración",
                TextosConfirmacionNumero.MensajeConsultaHueco(objCandidato.Documento), 0, (reporter) => {
                    reporter.ReportarProgreso(-1, TextosConfirmacionNumero.MensajeConsultaHueco(objCandidato.Documento), TextosConfirmacionNumero.DetalleIntento(1, null));
                    return ConsultaLogsSoenac.ConsultarLogsSoenac(strPrefijo, objCandidato.Numero, null, MILISEGUNDOS_TIMEOUT_LOGS);
                });
            objResultado.UltimaRespuesta = objRespuesta;
            string strDetalleRespuesta = TextosConfirmacionNumero.DescribirRespuesta(objRespuesta);

            // Not accepted or rejected only becomes L, and accepted or already processed becomes
            // O. Pending or in-process and any other state leave the queue without an entry, so
            // later saves do not retry that number until the queue is rebuilt.
            switch (objRespuesta.Estado) {
                case EstadoLogs.RechazadoPropio:
                case EstadoLogs.SoloRechazados:
                case EstadoLogs.SinRegistro:
                    objResultado.Motivo = "la DIAN no tiene aceptado el número: " + strDetalleRespuesta;
                    Registrar(numeracion, objCola, objCandidato, intIdFacturaLeidaHasta, "L",
                        strRastroVecinos + "; L: /logs " + (objRespuesta.Estado == EstadoLogs.SinRegistro ? "sin registro" : "solo con rechazos")
                        + " (HTTP " + objRespuesta.CodigoHttp.ToString(CultureInfo.InvariantCulture) + ", " + objRespuesta.CantidadEntradas.ToString(CultureInfo.InvariantCulture)
                        + " entradas) " + strFechaUno, objResultado);
                    return;
                case EstadoLogs.AceptadoPropio:
                case EstadoLogs.AceptadoAjeno:
                case EstadoLogs.NumeroYaProcesado:
                    objResultado.Motivo = "la DIAN tiene el número y no existe en Bradavel: " + strDetalleRespuesta;
                    Registrar(numeracion, objCola, objCandidato, intIdFacturaLeidaHasta, "O",
                        strRastroVecinos + "; O: " + DescribirEntradaDeLaDian(objRespuesta) + " " + strFechaUno, objResultado);
                    return;
                case EstadoLogs.Pendiente:
                case EstadoLogs.EnProceso:
                    QuitarDeLaCola(objCola, objCandidato);
                    objResultado.Desenlace = DesenlaceHueco.SinConcluir;
                    objResultado.Motivo = "no se registra; se vuelve a revisar en el próximo armado de la cola: " + strDetalleRespuesta;
                    return;
                default:
                    QuitarDeLaCola(objCola, objCandidato);
                    objResultado.Desenlace = DesenlaceHueco.SinRespuesta;
                    objResultado.Motivo = "no se registra; se vuelve a revisar en el próximo armado de la cola: " + strDetalleRespuesta;
                    return;
            }
        }

        /// <summary>
        /// Shared by the save path's three outcomes. The insert carries the user, the detail, the
        /// queue's IdFacturaLeidaHasta and both neighbour dates. The candidate leaves the queue
        /// only after the insert returns, so an exception from the insert leaves it queued and
        /// becomes Error in RevisarUnHueco.
        /// </summary>
        private void Registrar(ResolucionFacturaVenta numeracion, ColaHuecos objCola, CandidatoHueco objCandidato, int intIdFacturaLeidaHasta,
                               string strEstado, string strDetalle, ResultadoHueco objResultado) {
            objResultado.DetalleRenglon = strDetalle;
            ResultadoInsertarLibreHistorico objInsertado = _servicioNumeracion.InsertarLibreHistorico(numeracion.Id, numeracion.Prefijo ?? "",
                objCandidato.Numero, strEstado, VariablesGlobales.IdUsuario, strDetalle, intIdFacturaLeidaHasta, objCandidato.FechaInferior, objCandidato.FechaSuperior);
            QuitarDeLaCola(objCola, objCandidato);
            // The insert's own answer wins over the requested state. For example, "L" that comes
            // back InsertadoInhabilitado is reported as Inhabilitado, and YaEvaluado or any other
            // answer keep the earlier Motivo after a new prefix.
            switch (objInsertado) {
                case ResultadoInsertarLibreHistorico.Insertado:
                    objResultado.Desenlace = strEstado == "L" ? DesenlaceHueco.Libre : strEstado == "O" ? DesenlaceHueco.Ocupado : DesenlaceHueco.Inhabilitado;
                    break;
                case ResultadoInsertarLibreHistorico.InsertadoInhabilitado:
                    objResultado.Desenlace = DesenlaceHueco.Inhabilitado;
                    objResultado.Motivo = "el año del servidor cambió entre la consulta y el registro: quedó inhabilitado (R4) | " + objResultado.Motivo;
                    break;
                case ResultadoInsertarLibreHistorico.YaEvaluado:
                    objResultado.Desenlace = DesenlaceHueco.YaEvaluado;
                    objResultado.Motivo = "otra caja ya lo registró | " + objResultado.Motivo;
                    break;
                default:
                    objResultado.Desenlace = DesenlaceHueco.NoAplica;
                    objResultado.Motivo = "ya no es un hueco (tiene fila, lo reservó un borrador o salió del rango o del contador): no se registró | " + objResultado.Motivo;
                    break;
            }
        }
        #endregion

        #region Invalidación comandada (E5e, E5f) — un renglón nuevo no lo ve la cola armada

        /// <summary>
        /// Descarta la cola de la numeración: un renglón que se libera después del armado no lo ve ella, y el próximo RevisarUnHueco
        /// la vuelve a armar.
        /// </summary>
        public static void InvalidarCache(int idResolucion) {
            // Built exactly as in RevisarUnHuecoInterno; removing a key that is absent does
            // nothing.
            string strClave = AppConfig.GetConnectionString() + "|" + idResolucion.ToString(CultureInfo.InvariantCulture);
            lock (_candadoColas) {
                _colas.Remove(strClave);
            }
        }
        #endregion

        #region F7 — revisión de los huecos

        /// <summary>
        /// Los huecos separados en los cuatro grupos que muestra el F7 — sin confirmar con la DIAN ni escribir nada.
        /// </summary>
        public static void SepararParaElF7(CandidatosHuecos objCandidatos, List<CandidatoHueco> lstDelAnio, List<CandidatoHueco> lstAnteriores, List<CandidatoHueco> lstRecientes, List<CandidatoHueco> lstFueraDeVentana) {
            // The order of the tests decides the group. A deferred gap goes to Recientes even when
            // it is from a previous year; then come previous-year gaps, then gaps inside the /logs
            // window, and whatever remains is outside the window. The four lists are filled, not
            // cleared, so the caller provides empty ones.
            foreach (CandidatoHueco objCandidato in objCandidatos.Candidatos) {
                if (EsDiferido(objCandidato, objCandidatos.AhoraServidor)) lstRecientes.Add(objCandidato);
                else if (!objCandidato.EsDelAnio(objCandidatos.AhoraServidor.Year)) lstAnteriores.Add(objCandidato);
                else if (objCandidato.DentroDeLaVentanaDeLogs(objCandidatos.AhoraServidor)) lstDelAnio.Add(objCandidato);
                else lstFueraDeVentana.Add(objCandidato);
            }
        }

        /// <summary>
        /// Recomputed with the same server time the F7 list was shown with, so each gap is handled
        /// under the category the cashier saw, however long the review takes. Deferral is not
        /// checked here.
        /// </summary>
        private static CategoriaHuecoF7 CategoriaMostrada(CandidatoHueco objCandidato, DateTime dtmAhoraMostrado) {
            if (!objCandidato.EsDelAnio(dtmAhoraMostrado.Year)) return CategoriaHuecoF7.InhabilitarPorAnio;
            return objCandidato.DentroDeLaVentanaDeLogs(dtmAhoraMostrado) ? CategoriaHuecoF7.ConsultarEInhabilitar : CategoriaHuecoF7.InhabilitarPorAntiguedad;
        }

        /// <summary>
        /// La revisión del F7, hueco por hueco, mientras el cajero ve el progreso: cada uno se consulta a la DIAN o se inhabilita según la
        /// categoría con la que se mostró, y se registra en el momento.
        /// </summary>
        public ResultadoBarridoHuecos RevisarHuecos(Form owner, ResolucionFacturaVenta numeracion, IList<CandidatoHueco> candidatos, int idFacturaLeidaHasta, DateTime ahoraMostrado) {
            ResultadoBarridoHuecos objResultado = new ResultadoBarridoHuecos();
            // Every result is seeded as SinRevisar in input order, so gaps left after a
            // cancellation, a break or a cut still show as not reviewed.
            foreach (CandidatoHueco objCandidato in candidatos) objResultado.Resultados.Add(new ResultadoHueco { Candidato = objCandidato, Desenlace = DesenlaceHueco.SinRevisar });

            string strPrefijo = numeracion.Prefijo ?? "";
            int intTotal = objResultado.Resultados.Count;
            string strMensaje;
            try {
                // The first progress message describes the first candidate, or falls back to
                // generic text when the list is empty.
                strMensaje = intTotal == 0 ? "Revisando huecos de numeración"
                    : TextosConfirmacionNumero.MensajeProgresoHuecoF7(strPrefijo, candidatos[0].Documento, 1, intTotal, CategoriaMostrada(candidatos[0], ahoraMostrado));
                // The callback walks the list in order. Cancellation is checked before each gap,
                // and an exception inside one gap marks that gap Error, stores the message and
                // stops the walk, leaving the rest SinRevisar.
                EsperaConProgreso.Ejecutar(owner, "Revisando huecos de numeración", strMensaje, 0, (reporter) => {
                    ResultadoLogs objCorte = null; // La consulta que no se pudo leer y dejó de consultarse los que le siguen.
                    for (int intIndice = 0; intIndice < intTotal; intIndice++) {
                        if (reporter.CancelacionSolicitada) { objResultado.Cancelado = true; break; }
                        ResultadoHueco objHueco = objResultado.Resultados[intIndice];
                        CategoriaHuecoF7 enuCategoria = CategoriaMostrada(objHueco.Candidato, ahoraMostrado);
                        reporter.ReportarProgreso(-1, TextosConfirmacionNumero.MensajeProgresoHuecoF7(strPrefijo, objHueco.Documento, intIndice + 1, intTotal, enuCategoria),
                            TextosConfirmacionNumero.DetalleProgresoF7(intIndice, intTotal));
                        try {
                            // objCorte is passed by reference, so a cut set by one gap stops the
                            // /logs queries for all later gaps in this walk.
                            RevisarHuecoDelF7(numeracion, objHueco, enuCategoria, idFacturaLeidaHasta, ref objCorte);
                        } catch (Exception ex) {
                            objHueco.Desenlace = DesenlaceHueco.Error;
                            objHueco.Motivo = "error inesperado: " + ex.Message;
                            objResultado.Error = ex.Message;
                            LogBradavel.Escribir("ERROR", "Barrido de huecos (F7): numeración " + numeracion.Id.ToString(CultureInfo.InvariantCulture)
                                + ", " + objHueco.Documento + ": " + ex);
                            break;
                        }
                        // Only some outcomes get a line of their own here; the rest are grouped
                        // after the walk by EscribirLogAgrupadoF7.
                        EscribirLogDelHuecoF7(numeracion, objHueco);
                    }
                    objResultado.ConsultaQueCorto = objCorte;
                    return true;
                }, true);
            } catch (Exception ex) {
                // Catches failures of the progress runner itself, outside any single gap; results
                // already settled keep their outcomes.
                objResultado.Error = ex.Message;
                LogBradavel.Escribir("ERROR", "Barrido de huecos (F7): numeración " + numeracion.Id.ToString(CultureInfo.InvariantCulture) + ": la revisión falló: " + ex);
            }
            // One summary line gives the count of each outcome, adds whether the cashier
            // cancelled, and adds the response that cut the walk.
            LogBradavel.Escribir("INFO", "Barrido de huecos (F7): numeración " + numeracion.Id.ToString(CultureInfo.InvariantCulture) + " (" + strPrefijo + "): " + ContarDesenlaces(objResultado)
                + (objResultado.Cancelado ? " | cancelada por el usuario" : "")
                + (objResultado.ConsultaQueCorto == null ? "" : " | cortada: " + DiagnosticoReserva.Sanear(TextosConfirmacionNumero.DescribirRespuesta(objResultado.ConsultaQueCorto))));
            EscribirLogAgrupadoF7(numeracion, objResultado);
            return objResultado;
        }

        /// <summary>Revisa un hueco del F7 y registra en el momento lo que resulte de él.</summary>
        private void RevisarHuecoDelF7(ResolucionFacturaVenta numeracion, ResultadoHueco objHueco, CategoriaHuecoF7 enuCategoria, int idFacturaLeidaHasta, ref ResultadoLogs objCorte) {
            CandidatoHueco objCandidato = objHueco.Candidato;

            // Un corte anterior no tuvo respuesta legible: los que le siguen no se consultan.
            if (enuCategoria == CategoriaHuecoF7.ConsultarEInhabilitar && objCorte != null) {
                objHueco.Motivo = "no se consultó: una consulta anterior no tuvo respuesta legible: " + TextosConfirmacionNumero.DescribirRespuesta(objCorte);
                return;
            }

            // The re-read comes before the category branches, so even a disable-without-query
            // first checks for an entry or row created since the list was built.
            ReverificacionHueco objRelectura = _servicioNumeracion.ReverificarHueco(numeracion.Id, objCandidato.Numero);
            string strFechaUno = objRelectura.AhoraServidor.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            string strRastroVecinos = objCandidato.DescribirVecinos();

            // Un renglón o una fila que llegó entre la extracción y la consulta manda sobre todo lo que la lista diga del número.
            if (objRelectura.YaTieneRenglon) {
                objHueco.Desenlace = DesenlaceHueco.YaEvaluado;
                objHueco.Motivo = "ya tiene renglón de libres (" + EstadoNumeroLibre.Describir(objRelectura.EstadoRenglon) + "): no se tocó";
                return;
            }
            if (objRelectura.TieneFila) {
                objHueco.Desenlace = DesenlaceHueco.NoAplica;
                objHueco.Motivo = "ya tiene fila en Bradavel: ya no es un hueco";
                return;
            }

            // The category comes from how the gap was shown, not from the re-read time, so a gap
            // shown as previous-year is disabled even if it is read later.
            if (enuCategoria == CategoriaHuecoF7.InhabilitarPorAnio) {
                objHueco.Motivo = "de un año anterior (R4): se inhabilita sin consultar a la DIAN";
                RegistrarHuecoDelF7(numeracion, objHueco, idFacturaLeidaHasta, "I", strRastroVecinos + "; I: año anterior (R4), F7 " + strFechaUno, DesenlaceHueco.Inhabilitado);
                return;
            }
            // Recorded as InhabilitadoPorAntiguedad when inserted, unlike the save path, which
            // reports every disable as plain Inhabilitado.
            if (enuCategoria == CategoriaHuecoF7.InhabilitarPorAntiguedad) {
                string strDias = 30.ToString(CultureInfo.InvariantCulture);
                objHueco.Motivo = "de hace más de " + strDias + " días (I-4): se inhabilita sin consultar a la DIAN";
                RegistrarHuecoDelF7(numeracion, objHueco, idFacturaLeidaHasta, "I", strRastroVecinos + "; I: vecino superior de hace más de " + strDias
                    + " días (ventana de /logs, I-4), F7 " + strFechaUno, DesenlaceHueco.InhabilitadoPorAntiguedad);
                return;
            }
            // El año cambió desde que el F7 armó la lista: ya no es del año en curso.
            if (!objCandidato.EsDelAnio(objRelectura.AhoraServidor.Year)) {
                objHueco.Desenlace = DesenlaceHueco.SaltadoPorCambioDeAnio;
                objHueco.Motivo = "se mostró como del año en curso, pero el año del servidor cambió a " + objRelectura.AhoraServidor.Year.ToString(CultureInfo.InvariantCulture) + " antes de consultarlo: no se consultó ni se registró";
                return;
            }

            // Queried directly with a 15000 ms timeout, because the whole walk already runs inside
            // one progress window.
            ResultadoLogs objRespuesta = ConsultaLogsSoenac.ConsultarLogsSoenac(numeracion.Prefijo ?? "", objCandidato.Numero, null, 15000);
            objHueco.UltimaRespuesta = objRespuesta;
            string strDetalleRespuesta = TextosConfirmacionNumero.DescribirRespuesta(objRespuesta);

            switch (objRespuesta.Estado) {
                case EstadoLogs.RechazadoPropio:
                case EstadoLogs.SoloRechazados:
                case EstadoLogs.SinRegistro:
                    objHueco.Motivo = "la DIAN no tiene aceptado el número: " + strDetalleRespuesta;
                    RegistrarHuecoDelF7(numeracion, objHueco, idFacturaLeidaHasta, "L",
                        strRastroVecinos + "; L: /logs " + (objRespuesta.Estado == EstadoLogs.SinRegistro ? "sin registro" : "solo con rechazos")
                        + " (HTTP " + objRespuesta.CodigoHttp.ToString(CultureInfo.InvariantCulture) + ", " + objRespuesta.CantidadEntradas.ToString(CultureInfo.InvariantCulture)
                        + " entradas), F7 " + strFechaUno, DesenlaceHueco.Libre);
                    return;
                case EstadoLogs.AceptadoPropio:
                case EstadoLogs.AceptadoAjeno:
                case EstadoLogs.NumeroYaProcesado:
                    objHueco.Motivo = "la DIAN tiene el número y no existe en Bradavel: " + strDetalleRespuesta;
                    RegistrarHuecoDelF7(numeracion, objHueco, idFacturaLeidaHasta, "O", strRastroVecinos + "; O: " + DescribirEntradaDeLaDian(objRespuesta) + ", F7 " + strFechaUno, DesenlaceHueco.Ocupado);
                    return;
                case EstadoLogs.Pendiente:
                case EstadoLogs.EnProceso:
                    // Pending and in-process are not recorded and do not cut the walk; the next
                    // gap is still queried.
                    objHueco.Desenlace = DesenlaceHueco.SinConcluir;
                    objHueco.Motivo = "no se registra: " + strDetalleRespuesta;
                    return;
                default:
                    objHueco.Desenlace = DesenlaceHueco.SinRespuesta;
                    objHueco.Motivo = "no se registra: " + strDetalleRespuesta;
                    // Only failures that CortaLaRevision accepts set the cut; an unreadable
                    // response marks this gap SinRespuesta and the walk keeps querying.
                    if (CortaLaRevision(objRespuesta)) objCorte = objRespuesta;
                    return;
            }
        }

        /// <summary>Si la falla de la consulta impide seguir consultando (E3); una respuesta ilegible no corta.</summary>
        private static bool CortaLaRevision(ResultadoLogs r) {
            // A response with no failure category, or one classified as Ilegible, does not cut.
            // Any other failure category does.
            CategoriaFallaServidor? c = ClasesFallaEnvio.CategoriaDeLogs(r);
            return c != null && c != CategoriaFallaServidor.Ilegible;
        }

        /// <summary>
        /// Same insert as Registrar, but the caller picks the outcome for a plain insert. There is
        /// no queue to update, and InsertadoInhabilitado becomes InhabilitadoPorCambioDeAnio
        /// instead of Inhabilitado.
        /// </summary>
        private void RegistrarHuecoDelF7(ResolucionFacturaVenta numeracion, ResultadoHueco objHueco, int idFacturaLeidaHasta, string strEstado, string strDetalle, DesenlaceHueco enuDesenlaceInsertado) {
            objHueco.DetalleRenglon = strDetalle;
            ResultadoInsertarLibreHistorico objInsertado = _servicioNumeracion.InsertarLibreHistorico(numeracion.Id, numeracion.Prefijo ?? "",
                objHueco.Candidato.Numero, strEstado, VariablesGlobales.IdUsuario, strDetalle, idFacturaLeidaHasta,
                objHueco.Candidato.FechaInferior, objHueco.Candidato.FechaSuperior);
            switch (objInsertado) {
                case ResultadoInsertarLibreHistorico.Insertado:
                    objHueco.Desenlace = enuDesenlaceInsertado;
                    break;
                case ResultadoInsertarLibreHistorico.InsertadoInhabilitado:
                    objHueco.Desenlace = DesenlaceHueco.InhabilitadoPorCambioDeAnio;
                    objHueco.Motivo = "el año del servidor cambió entre la consulta y el registro: quedó inhabilitado (R4) | " + objHueco.Motivo;
                    break;
                case ResultadoInsertarLibreHistorico.YaEvaluado:
                    objHueco.Desenlace = DesenlaceHueco.YaEvaluado;
                    objHueco.Motivo = "otra caja ya lo registró | " + objHueco.Motivo;
                    break;
                default:
                    objHueco.Desenlace = DesenlaceHueco.NoAplica;
                    objHueco.Motivo = "ya no es un hueco (tiene fila, lo reservó un borrador o salió del rango o del contador): no se registró | " + objHueco.Motivo;
                    break;
            }
        }

        private static void EscribirLogDelHuecoF7(ResolucionFacturaVenta numeracion, ResultadoHueco objHueco) {
            // Only the outcomes listed in LogPorNumeroF7 get a line per number here.
            if (!LogPorNumeroF7(objHueco.Desenlace)) return;
            LogBradavel.Escribir(objHueco.Desenlace == DesenlaceHueco.Ocupado || objHueco.Desenlace == DesenlaceHueco.SinConcluir || objHueco.Desenlace == DesenlaceHueco.SinRespuesta
                ? "WARN" : "INFO",
                "Barrido de huecos (F7): numeración " + numeracion.Id.ToString(CultureInfo.InvariantCulture) + ", " + objHueco.Documento
                + " -> " + objHueco.Desenlace.ToString() + " | " + DiagnosticoReserva.Sanear(objHueco.Motivo)
                + (string.IsNullOrEmpty(objHueco.DetalleRenglon) ? "" : " | renglón: " + DiagnosticoReserva.Sanear(objHueco.DetalleRenglon)));
        }

        /// <summary>Los desenlaces que se registran número por número; el resto solo se agrupa por desenlace.</summary>
        private static bool LogPorNumeroF7(DesenlaceHueco enuDesenlace) {
            // These four outcomes need a line per number. Every other settled outcome appears only
            // in the grouped lines, so a large sweep does not write one line per free or disabled
            // number.
            return enuDesenlace == DesenlaceHueco.Ocupado || enuDesenlace == DesenlaceHueco.SinConcluir || enuDesenlace == DesenlaceHueco.SinRespuesta
                || enuDesenlace == DesenlaceHueco.InhabilitadoPorCambioDeAnio;
        }

        private static void EscribirLogAgrupadoF7(ResolucionFacturaVenta numeracion, ResultadoBarridoHuecos objResultado) {
            Dictionary<DesenlaceHueco, List<int>> dicPorDesenlace = new Dictionary<DesenlaceHueco, List<int>>();
            foreach (ResultadoHueco objHueco in objResultado.Resultados) {
                // SinRevisar and Error are left out of the groups, Error because it was already
                // logged where it was caught, along with the outcomes logged one by one.
                if (objHueco.Desenlace == DesenlaceHueco.SinRevisar || objHueco.Desenlace == DesenlaceHueco.Error || LogPorNumeroF7(objHueco.Desenlace)) continue;
                List<int> lstNumeros;
                if (!dicPorDesenlace.TryGetValue(objHueco.Desenlace, out lstNumeros)) {
                    lstNumeros = new List<int>();
                    dicPorDesenlace[objHueco.Desenlace] = lstNumeros;
                }
                lstNumeros.Add(objHueco.Candidato.Numero);
            }
            string strPrefijo = numeracion.Prefijo ?? "";
            foreach (KeyValuePair<DesenlaceHueco, List<int>> objGrupo in dicPorDesenlace)
                LogBradavel.Escribir("INFO", "Barrido de huecos (F7): numeración " + numeracion.Id.ToString(CultureInfo.InvariantCulture) + " (" + strPrefijo + "): " + objGrupo.Key.ToString()
                    + " (" + objGrupo.Value.Count.ToString(CultureInfo.InvariantCulture) + "): " + TextosConfirmacionNumero.ListaEnRangos(strPrefijo, objGrupo.Value, int.MaxValue));
        }

        /// <summary>
        /// Counts every outcome, SinRevisar included, into text such as "Libre=3, SinRevisar=2". An
        /// empty list gives "sin números".
        /// </summary>
        private static string ContarDesenlaces(ResultadoBarridoHuecos objResultado) {
            Dictionary<DesenlaceHueco, int> dicContador = new Dictionary<DesenlaceHueco, int>();
            foreach (ResultadoHueco objHueco in objResultado.Resultados) {
                int intActual;
                dicContador.TryGetValue(objHueco.Desenlace, out intActual);
                dicContador[objHueco.Desenlace] = intActual + 1;
            }
            List<string> lstPartes = new List<string>();
            foreach (KeyValuePair<DesenlaceHueco, int> objItem in dicContador) lstPartes.Add(objItem.Key.ToString() + "=" + objItem.Value.ToString(CultureInfo.InvariantCulture));
            return lstPartes.Count == 0 ? "sin números" : string.Join(", ", lstPartes.ToArray());
        }
        #endregion

        #region Revisión de los libres antes de anularlos (R7)

        /// <summary>
        /// Revisa cada libre antes de anularlo, mientras el cajero ve el progreso: relee su renglón, busca los borradores que lo reservan,
        /// consulta a la DIAN y registra el desenlace de cada uno. El F7 anula los que la DIAN no tiene aceptados; el F2 los deja para el
        /// cambio del contador.
        /// </summary>
        public ResultadoRevisionLibres RevisarLibresAntesDeAnular(Form owner, ResolucionFacturaVenta numeracion, IList<NumeroLibre> libres, string condicion, bool anularLosQueNoEstan) {
            ResultadoRevisionLibres objResultado = new ResultadoRevisionLibres();
            string strPrefijo = numeracion.Prefijo ?? "";
            // anularLosQueNoEstan true means the F7 pass, which voids entries the DIAN lacks;
            // false means the F2 pass, which leaves them to the counter change. The flag also
            // chooses the log prefix and the progress text.
            string strQuien = anularLosQueNoEstan ? "F7" : "F2";
            // Each entry starts SinRevisar, with its document built from the trimmed prefix plus
            // the number, for example prefix "FE " and 57 give "FE57".
            foreach (NumeroLibre objLibre in libres) objResultado.Resultados.Add(new RevisionLibreNoVigente {
                Libre = objLibre,
                Documento = strPrefijo.Trim() + objLibre.Numero.ToString(CultureInfo.InvariantCulture),
                Desenlace = DesenlaceLibreNoVigente.SinRevisar
            });

            int intTotal = objResultado.Resultados.Count;
            string strMensaje;
            try {
                strMensaje = intTotal == 0 ? "Revisando números libres" : MensajeProgresoDelLibre(anularLosQueNoEstan, strPrefijo, condicion, objResultado.Resultados[0].Documento, 1, intTotal);
                EsperaConProgreso.Ejecutar(owner, "Revisando números libres", strMensaje, 0, (reporter) => {
                    ResultadoLogs objCorte = null; // La consulta que no se pudo leer y dejó de consultarse los que le siguen.
                    for (int intIndice = 0; intIndice < intTotal; intIndice++) {
                        if (reporter.CancelacionSolicitada) { objResultado.Cancelado = true; break; }
                        RevisionLibreNoVigente objRevision = objResultado.Resultados[intIndice];
                        reporter.ReportarProgreso(-1, MensajeProgresoDelLibre(anularLosQueNoEstan, strPrefijo, condicion, objRevision.Documento, intIndice + 1, intTotal),
                            TextosConfirmacionNumero.DetalleProgresoF7(intIndice, intTotal));
                        try {
                            // objCorte is shared by reference; once set, every following entry is
                            // skipped without a query.
                            RevisarLibreNoVigente(numeracion, condicion, anularLosQueNoEstan, objRevision, ref objCorte);
                        } catch (Exception ex) {
                            objRevision.Desenlace = DesenlaceLibreNoVigente.Error;
                            objRevision.Motivo = "error inesperado: " + ex.Message;
                            objResultado.Error = ex.Message;
                            LogBradavel.Escribir("ERROR", strQuien + " libres de numeración " + condicion + ": numeración " + numeracion.Id.ToString(CultureInfo.InvariantCulture) + ", " + objRevision.Documento + ": " + ex);
                            break;
                        }
                        // Voided, or left for the counter to void, logs INFO; every other settled
                        // outcome logs WARN. Entries still SinRevisar, including those skipped
                        // after a cut, are not logged.
                        bool blnAnulado = objRevision.Desenlace == DesenlaceLibreNoVigente.Anulado || objRevision.Desenlace == DesenlaceLibreNoVigente.SeAnulaConElContador;
                        if (objRevision.Desenlace != DesenlaceLibreNoVigente.SinRevisar) LogBradavel.Escribir(blnAnulado ? "INFO" : "WARN",
                            strQuien + " libres de numeración " + condicion + ": numeración " + numeracion.Id.ToString(CultureInfo.InvariantCulture) + ", " + objRevision.Documento
                            + " -> " + objRevision.Desenlace.ToString() + (objRevision.Caso == CasoLibreEnDian.Ninguno ? "" : " (" + objRevision.Caso.ToString() + ")")
                            + " | " + DiagnosticoReserva.Sanear(objRevision.Motivo)
                            + (string.IsNullOrEmpty(objRevision.DetalleRenglon) ? "" : " | renglón: " + DiagnosticoReserva.Sanear(objRevision.DetalleRenglon))
                            + (objRevision.Tenedores == null || objRevision.Tenedores.Count == 0 ? "" : " | tenedores: " + DescribirTenedoresParaLog(objRevision)));
                    }
                    // On the F2 pass, a cancellation requested after the last entry still marks
                    // the review cancelled; on the F7 pass only a cancellation seen inside the
                    // loop does.
                    if (!anularLosQueNoEstan && reporter.CancelacionSolicitada) objResultado.Cancelado = true;
                    objResultado.ConsultaQueCorto = objCorte;
                    return true;
                }, true);
            } catch (Exception ex) {
                objResultado.Error = ex.Message;
                LogBradavel.Escribir("ERROR", strQuien + " libres de numeración " + condicion + ": numeración " + numeracion.Id.ToString(CultureInfo.InvariantCulture) + ": la revisión falló: " + ex);
            }
            return objResultado;
        }

        /// <summary>
        /// F7 progress text names the condition and the prefix; F2 text only shows the document and
        /// its position.
        /// </summary>
        private static string MensajeProgresoDelLibre(bool blnF7, string strPrefijo, string strCondicion, string strDocumento, int intIndice, int intTotal) {
            return blnF7
                ? TextosConfirmacionNumero.MensajeProgresoLibreNoVigente(strPrefijo, strCondicion, strDocumento, intIndice, intTotal)
                : TextosConfirmacionNumero.MensajeProgresoLibreF2(strDocumento, intIndice, intTotal);
        }

        /// <summary>
        /// Revisa un libre: relee su renglón, reúne los borradores que lo reservan y la repesca que lo tomaría (E5b), consulta a la DIAN con
        /// el JSON de esa repesca y, según la respuesta, lo anula, lo ocupa o lo deja como estaba.
        /// </summary>
        private void RevisarLibreNoVigente(ResolucionFacturaVenta numeracion, string strCondicion, bool blnAnularLosQueNoEstan, RevisionLibreNoVigente objRevision, ref ResultadoLogs objCorte) {
            string strQuien = blnAnularLosQueNoEstan ? "F7" : "F2";
            // Una consulta anterior sin respuesta legible corta la revisión.
            if (objCorte != null) {
                objRevision.Motivo = "no se consultó: una consulta anterior no tuvo respuesta legible: " + TextosConfirmacionNumero.DescribirRespuesta(objCorte);
                return;
            }

            string strPrefijo = numeracion.Prefijo ?? "";
            int intNumero = objRevision.Libre.Numero;
            // Segunda lectura del renglón: lo que otra caja marcó mientras se revisaban los de arriba no se pisa, y lo que no sea libre o anulado no se consulta.
            NumeroLibre objLibre = _servicioNumeracion.ObtenerNumeroLibre(numeracion.Id, intNumero);
            // The state is trimmed and upper-cased. Only L and V go on to a query, so V entries
            // are re-checked too. Any other state, or a missing entry (null), becomes Cambio with
            // nothing written. Example: a re-read state of "o " becomes "O" and is left alone.
            string strEstado = objLibre == null ? null : (objLibre.Estado ?? "").Trim().ToUpperInvariant();
            if (strEstado != "L" && strEstado != "V") {
                objRevision.Desenlace = DesenlaceLibreNoVigente.Cambio;
                objRevision.EstadoRenglonActual = strEstado;
                objRevision.Motivo = "antes de consultar, el renglón ya no estaba libre (" + (objLibre == null ? "ya no existe" : EstadoNumeroLibre.Describir(strEstado)) + "): no se consultó ni se tocó";
                return;
            }
            // The fresh copy replaces the listed one, so later steps use the current origin and
            // state.
            objRevision.Libre = objLibre;
            objRevision.Tenedores = LeerTenedoresDelLibre(numeracion, objRevision.Libre);
            // Every holder the repesca would take is collected. The one with the lowest Id becomes
            // Candidato, and its JSON is sent with the /logs query so the answer can be compared
            // against it.
            foreach (ReservaFacturaVenta objTenedor in objRevision.Tenedores) {
                if (!LaRepescaLoToma(objTenedor, numeracion.Id, intNumero)) continue;
                objRevision.IdsQueLaRepescaToma.Add(objTenedor.Id);
                if (objRevision.Candidato == null || objTenedor.Id < objRevision.Candidato.Id) objRevision.Candidato = objTenedor;
            }

            // With no candidate, no JSON is sent, and the query only looks up prefix and number.
            ResultadoLogs objLogs = ConsultaLogsSoenac.ConsultarLogsSoenac(strPrefijo, intNumero, objRevision.Candidato == null ? null : objRevision.Candidato.JsonSoenac, 15000);
            objRevision.UltimaRespuesta = objLogs;
            string strDetalleRespuesta = TextosConfirmacionNumero.DescribirRespuesta(objLogs);

            switch (objLogs.Estado) {
                case EstadoLogs.RechazadoPropio:
                case EstadoLogs.SoloRechazados:
                case EstadoLogs.SinRegistro:
                    // La DIAN no tiene aceptado el número: el F2 lo deja para el cambio del contador; el F7 lo anula (R7).
                    objRevision.Motivo = "la DIAN no tiene aceptado el número: " + strDetalleRespuesta;
                    // F2 writes nothing and only reports the entry; F7 moves it to V through
                    // CambiarLibre.
                    if (!blnAnularLosQueNoEstan) {
                        objRevision.Desenlace = DesenlaceLibreNoVigente.SeAnulaConElContador;
                        objRevision.Motivo += "; lo anula el cambio del contador si sigue libre cuando se aplique";
                        break;
                    }
                    CambiarLibre(numeracion, objRevision, "V", strQuien + ", numeración " + strCondicion + ": /logs " + (objLogs.Estado == EstadoLogs.SinRegistro ? "sin registro" : "solo con rechazos")
                        + " (HTTP " + objLogs.CodigoHttp.ToString(CultureInfo.InvariantCulture) + ", " + objLogs.CantidadEntradas.ToString(CultureInfo.InvariantCulture) + " entradas)");
                    break;
                case EstadoLogs.AceptadoPropio:
                case EstadoLogs.AceptadoAjeno:
                case EstadoLogs.NumeroYaProcesado:
                // Unlike the gap paths, pending and in-process are grouped with accepted here, so
                // the entry becomes O. DecidirCasoDelLibre runs first because the detail text
                // reads the Dueno, Candidato and TenedorPosible it fills in.
                case EstadoLogs.Pendiente:
                case EstadoLogs.EnProceso:
                    DecidirCasoDelLibre(numeracion, objRevision, objLogs);
                    objRevision.Motivo = "la DIAN tiene un documento con ese número: " + strDetalleRespuesta;
                    CambiarLibre(numeracion, objRevision, "O", strQuien + ", numeración " + strCondicion + ": " + DescribirLoQueTieneLaDian(objLogs)
                        + (objRevision.Dueno == null ? "" : "; documento de la fila Id " + objRevision.Dueno.Id.ToString(CultureInfo.InvariantCulture))
                        + (objRevision.Candidato == null ? "" : "; la repesca revisa el borrador Id " + objRevision.Candidato.Id.ToString(CultureInfo.InvariantCulture))
                        + (objRevision.TenedorPosible == null ? "" : "; puede ser de la fila Id " + objRevision.TenedorPosible.Id.ToString(CultureInfo.InvariantCulture)));
                    break;
                default:
                    // Sin respuesta o con contenido que no se pudo leer: la DIAN puede tener un documento con ese número, así que el libre no se anula ni se ocupa.
                    if (!blnAnularLosQueNoEstan || CortaLaRevision(objLogs)) objCorte = objLogs;
                    NumeroLibre objRevisado = _servicioNumeracion.ObtenerNumeroLibre(numeracion.Id, intNumero);
                    string strEstadoRev = objRevisado == null ? null : (objRevisado.Estado ?? "").Trim().ToUpperInvariant();
                    // Still L means no answer and nothing written. V, any other state or a missing
                    // entry is reported as Cambio with that state.
                    if (strEstadoRev == "L") {
                        objRevision.Desenlace = DesenlaceLibreNoVigente.SinRespuesta;
                        objRevision.Motivo = blnAnularLosQueNoEstan ? "no se anuló ni se ocupó: " + strDetalleRespuesta : "no se pudo consultar con la DIAN: " + strDetalleRespuesta + "; el F2 se corta sin cambiar el contador (G06.1)";
                    } else {
                        objRevision.Desenlace = DesenlaceLibreNoVigente.Cambio;
                        objRevision.EstadoRenglonActual = strEstadoRev;
                        objRevision.Motivo = strEstadoRev == "V" ? "otra caja lo anuló mientras se revisaba; no se pudo consultar a la DIAN: " + strDetalleRespuesta
                            : "el renglón cambió mientras se revisaba (" + (objRevisado == null ? "ya no existe" : EstadoNumeroLibre.Describir(strEstadoRev)) + "); no se pudo consultar a la DIAN: " + strDetalleRespuesta;
                    }
                    break;
            }
        }

        /// <summary>Todo lo que reserva hoy este número (E5b), más la factura de origen del renglón si no está entre ellos.</summary>
        private List<ReservaFacturaVenta> LeerTenedoresDelLibre(ResolucionFacturaVenta numeracion, NumeroLibre objLibre) {
            // Returns everything that reserves this number today; the origin invoice is added
            // below when it is missing from the list.
            List<ReservaFacturaVenta> lstTenedores = _repositorioBorradores.ObtenerTenedoresDelNumero(IdResolucionBorrador, numeracion.Id, numeracion.Prefijo ?? "", objLibre.Numero, 0);
            // La factura de origen del renglón cuenta como tenedor aunque ya no lo reserve.
            if (objLibre.IdFacturaVentaOrigen != null && !lstTenedores.Exists(t => t.Id == objLibre.IdFacturaVentaOrigen.Value)) {
                ReservaFacturaVenta objOrigen = _repositorioBorradores.ObtenerEstadoReserva(objLibre.IdFacturaVentaOrigen.Value);
                if (objOrigen != null) lstTenedores.Add(objOrigen);
            }
            return lstTenedores;
        }

        /// <summary>Si esta repesca se queda con el número si la DIAN lo tiene aceptado (E5b): un borrador vigente de la resolución borrador, no guardado, con reserva y JSON del número.</summary>
        private static bool LaRepescaLoToma(ReservaFacturaVenta objTenedor, int intIdResolucion, int intNumero) {
            // A holder qualifies only if it is a draft of the draft resolution that is not voided,
            // has no NumeroReservado, has state L or P after normalization and has a
            // CorrelativoUnicoCarga equal to the resolution Id as text. Its JSON must also start
            // with the number followed by a comma. Example: for 57 the JSON must start
            // {"number":57, so one starting {"number":570, does not qualify.
            if (objTenedor == null || objTenedor.IdResolucion != IdResolucionBorrador || objTenedor.Anulado || objTenedor.NumeroReservado != null) return false;
            string strEstado = EstadoReservaFactura.Normalizar(objTenedor.EstadoNumeroReservado);
            return (strEstado == "L" || strEstado == "P")
                && (objTenedor.CorrelativoUnicoCarga ?? "").Trim() == intIdResolucion.ToString(CultureInfo.InvariantCulture)
                && (objTenedor.JsonSoenac ?? "").StartsWith("{\"number\":" + intNumero.ToString(CultureInfo.InvariantCulture) + ",", StringComparison.Ordinal);
        }
        #endregion

        #region Caso de un libre que la DIAN tiene (E5b)

        /// <summary>
        /// A quién pertenece el documento que la DIAN tiene con el número del libre: la repesca por confirmar, una factura ya validada,
        /// un borrador de la familia (facturado, anulado o con factura pendiente) o nadie conocido en Bradavel.
        /// </summary>
        private void DecidirCasoDelLibre(ResolucionFacturaVenta numeracion, RevisionLibreNoVigente objRevision, ResultadoLogs objLogs) {
            // The outcome is stored in the revision's fields (Caso and the related Ids).
            // Comparable means the accepted /logs entry carries data that
            // CoincidenciaBorradorSoenac can compare against a draft.
            bool blnAceptado = objLogs.Estado == EstadoLogs.AceptadoPropio || objLogs.Estado == EstadoLogs.AceptadoAjeno;
            bool blnEntradaComparable = objLogs.Entrada != null && CoincidenciaBorradorSoenac.EntradaEsComparable(objLogs.Entrada);
            bool blnHayTenedores = objRevision.Tenedores != null && objRevision.Tenedores.Count > 0;

            // This branch covers not accepted (already processed, pending or in process) or
            // accepted but not comparable. The order decides the case: a repesca candidate gives
            // PorConfirmar; then pending or in-process with no candidate gives
            // EnValidacionSinTenedor; then any holders give NoAtribuible; otherwise the no-match
            // case.
            if (!blnAceptado || objLogs.AceptadoNoComparable) {
                if (objRevision.Candidato != null) {
                    objRevision.Caso = CasoLibreEnDian.PorConfirmar;
                    objRevision.VentaDelCandidato = LeerVentaDelBorrador(objRevision.Candidato);
                    objRevision.RepescaCuentaIntento = ConfirmacionNumeroService.RepescaCuentaIntento(objLogs);
                } else if (objLogs.Estado == EstadoLogs.EnProceso || objLogs.Estado == EstadoLogs.Pendiente) {
                    objRevision.Caso = CasoLibreEnDian.EnValidacionSinTenedor;
                } else if (blnHayTenedores) {
                    MarcarNoAtribuible(numeracion, objRevision);
                } else {
                    objRevision.Caso = CasoLibreEnDian.NoExisteEnBradavel;
                }
                return;
            }

            // The family is taken from the candidate, or else from the origin holder. Example: a
            // holder with Id 40 and origin 12 gives family 12; with no reference the family is 0.
            ReservaFacturaVenta objReferencia = objRevision.Candidato;
            if (objReferencia == null && objRevision.Libre.IdFacturaVentaOrigen != null)
                objReferencia = objRevision.Tenedores.Find(t => t.Id == objRevision.Libre.IdFacturaVentaOrigen.Value);
            int intIdFamilia = objReferencia == null ? 0 : (objReferencia.IdFacturaVentaOrigen ?? objReferencia.Id);

            // IdentificarTenedorDelAceptado matches the accepted entry against the holders, using
            // the prefix, the number and the family.
            ReservaFacturaVenta objDueno = ConfirmacionNumeroService.IdentificarTenedorDelAceptado(objLogs, numeracion.Prefijo ?? "", objRevision.Libre.Numero, objRevision.Tenedores, intIdFamilia);
            objRevision.Dueno = objDueno;
            if (objDueno == null) {
                // With no owner, the case is NoAtribuible only when there is no candidate, the
                // entry is not comparable and holders exist. Otherwise it is the no-match case,
                // which still reads the candidate's sale and the drafts left for F8.
                if (objRevision.Candidato == null && !blnEntradaComparable && blnHayTenedores) {
                    MarcarNoAtribuible(numeracion, objRevision);
                } else {
                    objRevision.Caso = CasoLibreEnDian.NoExisteEnBradavel;
                    if (objRevision.Candidato != null) objRevision.VentaDelCandidato = LeerVentaDelBorrador(objRevision.Candidato);
                    objRevision.QuedanParaF8 = LeerQuedanParaF8(objRevision, null);
                }
                return;
            }

            // Drafts left for F8 are computed with the owner, so the owner and its family are left
            // out.
            objRevision.QuedanParaF8 = LeerQuedanParaF8(objRevision, objDueno);
            // An owner outside the draft resolution is already an invoice, so no family lookups
            // are needed.
            if (objDueno.IdResolucion != IdResolucionBorrador) {
                objRevision.Caso = CasoLibreEnDian.YaEsFactura;
                return;
            }

            // Recorded before the family checks, so the last branch can choose between
            // RepescaLoRecupera and TenedorNoRegistrable.
            objRevision.DuenoLoTomaLaRepesca = LaRepescaLoToma(objDueno, numeracion.Id, objRevision.Libre.Numero);
            int intRaiz = objDueno.IdFacturaVentaOrigen ?? objDueno.Id;
            int? intIdFilaFacturada = _repositorioBorradores.ObtenerIdFilaFacturadaDeLaFamilia(intRaiz, IdResolucionBorrador);
            int intIdFilaPendiente;
            string strNumeroFilaPendiente;
            // The order matters: an invoiced family wins even over a voided owner. The invoiced
            // row's Id is passed as the exclusion, so it is not reported back as the pending
            // invoice.
            if (intIdFilaFacturada != null) {
                ReservaFacturaVenta objFacturada = _repositorioBorradores.ObtenerEstadoReserva(intIdFilaFacturada.Value);
                objRevision.IdFacturaDeLaFamilia = intIdFilaFacturada;
                objRevision.NumeroFacturaDeLaFamilia = objFacturada == null ? null : objFacturada.Numero;
                objRevision.Caso = CasoLibreEnDian.VentaYaFacturada;
                if (BuscarFacturaPendiente(objDueno, intRaiz, out intIdFilaPendiente, out strNumeroFilaPendiente, intIdFilaFacturada.Value)) {
                    objRevision.IdFacturaPendiente = intIdFilaPendiente;
                    objRevision.NumeroFacturaPendiente = strNumeroFilaPendiente;
                }
            } else if (objDueno.Anulado) {
                objRevision.Caso = CasoLibreEnDian.BorradorAnulado;
                if (BuscarFacturaPendiente(objDueno, intRaiz, out intIdFilaPendiente, out strNumeroFilaPendiente)) {
                    objRevision.IdFacturaPendiente = intIdFilaPendiente;
                    objRevision.NumeroFacturaPendiente = strNumeroFilaPendiente;
                }
            } else if (BuscarFacturaPendiente(objDueno, intRaiz, out intIdFilaPendiente, out strNumeroFilaPendiente)) {
                objRevision.IdFacturaPendiente = intIdFilaPendiente;
                objRevision.NumeroFacturaPendiente = strNumeroFilaPendiente;
                objRevision.Caso = CasoLibreEnDian.VentaConFacturaPendiente;
            } else {
                objRevision.Caso = objRevision.DuenoLoTomaLaRepesca ? CasoLibreEnDian.RepescaLoRecupera : CasoLibreEnDian.TenedorNoRegistrable;
            }
        }

        /// <summary>La DIAN tiene el número pero no se puede atribuir: se propone el tenedor más probable (factura con ese documento, el origen o el de menor Id).</summary>
        private void MarcarNoAtribuible(ResolucionFacturaVenta numeracion, RevisionLibreNoVigente objRevision) {
            // The likely holder is chosen in this order. First a non-draft holder whose trimmed
            // Numero equals prefix plus number, ignoring case (prefix "FE " and 57 give "FE57").
            // Then the origin holder. Then the holder with the lowest Id. It stays null only when
            // there are no holders.
            objRevision.Caso = CasoLibreEnDian.NoAtribuible;
            string strDocumento = (numeracion.Prefijo ?? "").Trim() + objRevision.Libre.Numero.ToString(CultureInfo.InvariantCulture);
            ReservaFacturaVenta objPosible = objRevision.Tenedores.Find(t => t.IdResolucion != IdResolucionBorrador && string.Equals((t.Numero ?? "").Trim(), strDocumento, StringComparison.OrdinalIgnoreCase));
            if (objPosible == null && objRevision.Libre.IdFacturaVentaOrigen != null)
                objPosible = objRevision.Tenedores.Find(t => t.Id == objRevision.Libre.IdFacturaVentaOrigen.Value);
            if (objPosible == null) {
                foreach (ReservaFacturaVenta objTenedor in objRevision.Tenedores) {
                    if (objPosible == null || objTenedor.Id < objPosible.Id) objPosible = objTenedor;
                }
            }
            objRevision.TenedorPosible = objPosible;
            objRevision.TenedorPosibleEsFactura = objPosible != null && objPosible.IdResolucion != IdResolucionBorrador;
        }

        /// <summary>Los borradores que la repesca toma, fuera de la familia del dueño, cuya venta sigue libre (E5c).</summary>
        private List<ReservaFacturaVenta> LeerQuedanParaF8(RevisionLibreNoVigente objRevision, ReservaFacturaVenta objDueno) {
            // Only holders the repesca takes are kept, outside the owner and its family, and only
            // when their sale is still Libre. With no owner the family is 0 and only that
            // exclusion is skipped.
            List<ReservaFacturaVenta> lstParaF8 = new List<ReservaFacturaVenta>();
            int intIdFamilia = objDueno == null ? 0 : (objDueno.IdFacturaVentaOrigen ?? objDueno.Id);
            foreach (ReservaFacturaVenta objTenedor in objRevision.Tenedores) {
                if (!objRevision.IdsQueLaRepescaToma.Contains(objTenedor.Id)) continue;
                if (objDueno != null && (objTenedor.Id == objDueno.Id || (objTenedor.IdFacturaVentaOrigen ?? objTenedor.Id) == intIdFamilia)) continue;
                // La venta del candidato ya leída se reutiliza.
                VentaDelBorrador objVenta = objRevision.Candidato != null && objTenedor.Id == objRevision.Candidato.Id && objRevision.VentaDelCandidato != null
                    ? objRevision.VentaDelCandidato : LeerVentaDelBorrador(objTenedor);
                if (objVenta.Estado == EstadoVentaDelBorrador.Libre) lstParaF8.Add(objTenedor);
            }
            return lstParaF8;
        }

        /// <summary>Qué pasó con la venta del borrador: facturada en su familia, con factura pendiente, con otra fila o libre.</summary>
        private VentaDelBorrador LeerVentaDelBorrador(ReservaFacturaVenta objBorrador) {
            // Checked in a fixed order: an invoiced row in the family; then a pending invoice;
            // then a copy of the draft; then a non-draft, non-voided root row. Libre is returned
            // only when all four find nothing.
            int intRaiz = objBorrador.IdFacturaVentaOrigen ?? objBorrador.Id;
            int? intIdFilaFacturada = _repositorioBorradores.ObtenerIdFilaFacturadaDeLaFamilia(intRaiz, IdResolucionBorrador);
            if (intIdFilaFacturada != null) {
                ReservaFacturaVenta objFacturada = _repositorioBorradores.ObtenerEstadoReserva(intIdFilaFacturada.Value);
                return new VentaDelBorrador {
                    Estado = EstadoVentaDelBorrador.Facturada,
                    IdFila = intIdFilaFacturada,
                    NumeroFila = objFacturada == null ? null : objFacturada.Numero,
                    DescripcionFila = objFacturada == null ? "ya no se pudo leer" : DescribirFilaTecnica(objFacturada.IdResolucion, objFacturada.StatusCode, objFacturada.EstadoNumeroReservado, objFacturada.Anulado)
                };
            }
            int intIdFilaPendiente;
            string strNumeroFilaPendiente;
            if (BuscarFacturaPendiente(objBorrador, intRaiz, out intIdFilaPendiente, out strNumeroFilaPendiente)) {
                return new VentaDelBorrador { Estado = EstadoVentaDelBorrador.ConFacturaPendiente, IdFila = intIdFilaPendiente, NumeroFila = strNumeroFilaPendiente, DescripcionFila = "status PENDIENTE" };
            }
            // Any copy counts here, draft or not; FilaEsBorrador records which it is.
            CopiaDeBorrador objCopia = _repositorioBorradores.ObtenerCopiaDe(objBorrador.Id, IdResolucionBorrador, null, false);
            if (objCopia != null) {
                return new VentaDelBorrador { Estado = EstadoVentaDelBorrador.ConOtraFila, IdFila = objCopia.Id, NumeroFila = objCopia.Numero, FechaFila = objCopia.FechaInserto, FilaEsBorrador = objCopia.IdResolucion == IdResolucionBorrador, DescripcionFila = DescribirFilaTecnica(objCopia.IdResolucion, objCopia.StatusCode, null, false) };
            }
            // The root is checked only when the draft has an origin; a draft that is its own root
            // was already covered by the copy lookup.
            if (intRaiz != objBorrador.Id) {
                ReservaFacturaVenta objRaiz = _repositorioBorradores.ObtenerEstadoReserva(intRaiz);
                if (objRaiz != null && objRaiz.IdResolucion != IdResolucionBorrador && !objRaiz.Anulado) {
                    return new VentaDelBorrador { Estado = EstadoVentaDelBorrador.ConOtraFila, IdFila = objRaiz.Id, NumeroFila = objRaiz.Numero, FechaFila = objRaiz.FechaInserto, DescripcionFila = DescribirFilaTecnica(objRaiz.IdResolucion, objRaiz.StatusCode, objRaiz.EstadoNumeroReservado, objRaiz.Anulado) };
                }
            }
            return new VentaDelBorrador { Estado = EstadoVentaDelBorrador.Libre };
        }

        /// <summary>
        /// Builds text such as "IdResolucion 3, status sin status, ANULADA". The estado part is
        /// left out when blank.
        /// </summary>
        private static string DescribirFilaTecnica(int intIdResolucion, string strStatusCode, string strEstadoReserva, bool blnAnulada) {
            return "IdResolucion " + intIdResolucion.ToString(CultureInfo.InvariantCulture)
                + ", status " + (string.IsNullOrWhiteSpace(strStatusCode) ? "sin status" : strStatusCode.Trim())
                + (string.IsNullOrWhiteSpace(strEstadoReserva) ? "" : ", estado " + strEstadoReserva.Trim())
                + (blnAnulada ? ", ANULADA" : "");
        }
        #endregion

        #region Diagnóstico de reservas a puerta cerrada

        /// <summary>
        /// Busca, sobre la raíz del borrador y su familia, una fila ya guardada fuera de la resolución borrador que esté en status PENDIENTE.
        /// </summary>
        private bool BuscarFacturaPendiente(ReservaFacturaVenta objBorrador, int intRaiz, out int intIdPendiente, out string strNumeroPendiente, int? intIdExcluir = null) {
            // On false, the outputs stay 0 and null. Both checks need a row outside the draft
            // resolution whose trimmed status is exactly "PENDIENTE". The root row is checked
            // first, and then a copy of the root other than intIdExcluir.
            intIdPendiente = 0;
            strNumeroPendiente = null;

            if (intRaiz != objBorrador.Id) {
                ReservaFacturaVenta objRaizNormal = _repositorioBorradores.ObtenerEstadoReserva(intRaiz);
                if (objRaizNormal != null && objRaizNormal.IdResolucion != IdResolucionBorrador && !objRaizNormal.Anulado
                    && (objRaizNormal.StatusCode ?? "").Trim() == "PENDIENTE") {
                    intIdPendiente = objRaizNormal.Id;
                    strNumeroPendiente = objRaizNormal.Numero;
                    return true;
                }
            }
            CopiaDeBorrador objPendiente = _repositorioBorradores.ObtenerCopiaDe(intRaiz, IdResolucionBorrador, intIdExcluir, false);
            if (objPendiente != null && objPendiente.IdResolucion != IdResolucionBorrador && (objPendiente.StatusCode ?? "").Trim() == "PENDIENTE") {
                intIdPendiente = objPendiente.Id;
                strNumeroPendiente = objPendiente.Numero;
                return true;
            }
            return false;
        }
        #endregion

        #region Cambio del estado de los libres (R7)

        /// <summary>Pasa el renglón a V o a O; si no cambió, explica por qué según su estado actual.</summary>
        private void CambiarLibre(ResolucionFacturaVenta numeracion, RevisionLibreNoVigente objRevision, string strEstadoNuevo, string strDetalle) {
            // Exactly one changed row means this workstation made the change. Anything else
            // triggers a re-read to explain it: the same target state already present is reported
            // as if done, and any other state becomes Cambio with nothing written.
            objRevision.DetalleRenglon = strDetalle;
            ResultadoCambioEstadoLibre objCambio = _servicioNumeracion.CambiarEstadoLibre(numeracion.Id, objRevision.Libre.Numero, strEstadoNuevo, strDetalle);
            if (objCambio.Filas == 1) {
                objRevision.Desenlace = strEstadoNuevo == "V" ? DesenlaceLibreNoVigente.Anulado : DesenlaceLibreNoVigente.Ocupado;
                // The state before the change is checked so that an O written over a V from
                // another workstation is called out in the Motivo.
                if (strEstadoNuevo == "O" && (objCambio.EstadoAnterior ?? "").Trim().ToUpperInvariant() == "V") objRevision.Motivo = "otra caja lo había anulado mientras se revisaba; pasó de anulado a ocupado en la DIAN | " + objRevision.Motivo;
                return;
            }
            NumeroLibre objConEstado = _servicioNumeracion.ObtenerNumeroLibre(numeracion.Id, objRevision.Libre.Numero);
            string strEstadoActual = objConEstado == null ? null : (objConEstado.Estado ?? "").Trim().ToUpperInvariant();
            if (strEstadoNuevo == "V" && strEstadoActual == "V") {
                objRevision.Desenlace = DesenlaceLibreNoVigente.Anulado;
                objRevision.Motivo = "ya estaba anulado (otra caja lo anuló mientras se revisaba) | " + objRevision.Motivo;
            } else if (strEstadoNuevo == "O" && strEstadoActual == "O") {
                objRevision.Desenlace = DesenlaceLibreNoVigente.Ocupado;
                objRevision.Motivo = "ya estaba ocupado en la DIAN (otra caja lo marcó mientras se revisaba; esta caja no escribió el renglón) | " + objRevision.Motivo;
            } else {
                // El renglón ya no es un libre: no se mueve el estado de lo que otra caja marcó (R6).
                objRevision.Desenlace = DesenlaceLibreNoVigente.Cambio;
                objRevision.EstadoRenglonActual = strEstadoActual;
                objRevision.Motivo = "el renglón ya no estaba libre (" + (objConEstado == null ? "ya no existe" : EstadoNumeroLibre.Describir(strEstadoActual)) + "): no se tocó | " + objRevision.Motivo;
            }
        }

        /// <summary>
        /// One item per holder, for example "Id 40 FE57 borrador L (repesca)"; saved invoices show
        /// their IdResolucion instead of a draft state.
        /// </summary>
        private static string DescribirTenedoresParaLog(RevisionLibreNoVigente objRevision) {
            List<string> lstTenedores = new List<string>();
            foreach (ReservaFacturaVenta objTenedor in objRevision.Tenedores) lstTenedores.Add("Id " + objTenedor.Id.ToString(CultureInfo.InvariantCulture)
                + " " + (objTenedor.Numero ?? "").Trim() + (objTenedor.IdResolucion == IdResolucionBorrador ? " borrador " + (string.IsNullOrWhiteSpace(objTenedor.EstadoNumeroReservado) ? "sin estado" : objTenedor.EstadoNumeroReservado.Trim()) : " IdResolucion " + objTenedor.IdResolucion.ToString(CultureInfo.InvariantCulture))
                + (objTenedor.Anulado ? " ANULADO" : "") + (objRevision.IdsQueLaRepescaToma.Contains(objTenedor.Id) ? " (repesca)" : ""));
            return string.Join("; ", lstTenedores.ToArray());
        }

        /// <summary>
        /// In-process and pending get their own wording. Accepted entries that are flagged as not
        /// comparable, or that CoincidenciaBorradorSoenac cannot compare, are marked "(sin datos
        /// para comparar)".
        /// </summary>
        private static string DescribirLoQueTieneLaDian(ResultadoLogs objLogs) {
            if (objLogs.Estado == EstadoLogs.EnProceso) return "la DIAN lo tiene en validación (98)";
            if (objLogs.Estado == EstadoLogs.Pendiente) return "/logs trae una entrada sin estado concluyente (Pendiente: " + objLogs.Motivo + ")";
            Boolean blnSinDatos = objLogs.AceptadoNoComparable || ((objLogs.Estado == EstadoLogs.AceptadoPropio || objLogs.Estado == EstadoLogs.AceptadoAjeno) && !CoincidenciaBorradorSoenac.EntradaEsComparable(objLogs.Entrada));
            return DescribirEntradaDeLaDian(objLogs) + (blnSinDatos ? " (sin datos para comparar)" : "");
        }
        #endregion

        #region Helpers

        /// <summary>El número del inicio del JSON del renglón, o null si no tiene "number".</summary>
        private static int? NumeroDelInicioJson(string strInicioJson) {
            // Null input is read as "". A match whose first group parses, under invariant culture,
            // as a positive int gives that number; no match, an overflow or a value of 0 or below
            // gives null.
            Match objNumero = CandidatoRevisionBorrador.InicioConNumero.Match(strInicioJson ?? "");
            int intNumero;
            return objNumero.Success && int.TryParse(objNumero.Groups[1].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intNumero) && intNumero > 0 ? (int?)intNumero : null;
        }

        private static string DescribirEntradaDeLaDian(ResultadoLogs objLogs) {
            // Adds the issue date and up to 12 characters of the uuid when the entry has them, so
            // log lines stay short.
            if (objLogs.Estado == EstadoLogs.NumeroYaProcesado) return "la DIAN dice que ya fue procesado (regla 90)";
            string strDescripcion = "aceptado en la DIAN";
            if (objLogs.Entrada != null) {
                if (objLogs.Entrada.issue_date.HasValue) strDescripcion += " issue_date " + objLogs.Entrada.issue_date.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(objLogs.Entrada.uuid)) strDescripcion += " uuid " + (objLogs.Entrada.uuid.Length <= 12 ? objLogs.Entrada.uuid : objLogs.Entrada.uuid.Substring(0, 12) + "...");
            }
            return strDescripcion;
        }

        /// <summary>
        /// Builds the multi-line detail shown for a save-path gap. Unlike the log line, it keeps
        /// the full uuid and the raw /logs Motivo. The trailing line break is trimmed. It needs a
        /// candidate, since it reads its neighbours.
        /// </summary>
        private static string ArmarDetalleTecnico(ResolucionFacturaVenta numeracion, ResultadoHueco objResultado) {
            StringBuilder objDetalle = new StringBuilder();
            objDetalle.AppendLine("HUECO DE NUMERACIÓN " + objResultado.Documento);
            if (numeracion != null) objDetalle.AppendLine("Numeración: Id " + numeracion.Id.ToString(CultureInfo.InvariantCulture) + " (" + numeracion.Prefijo + ")");
            objDetalle.AppendLine("Vecinos: " + objResultado.Candidato.DescribirVecinos());
            objDetalle.AppendLine("Desenlace: " + objResultado.Desenlace.ToString());
            if (objResultado.UltimaRespuesta != null) {
                var objLogs = objResultado.UltimaRespuesta;
                objDetalle.AppendLine("Consulta a la DIAN: " + objLogs.Estado.ToString() + " | HTTP " + objLogs.CodigoHttp.ToString(CultureInfo.InvariantCulture)
                    + " | entradas " + objLogs.CantidadEntradas.ToString(CultureInfo.InvariantCulture) + " | " + objLogs.Milisegundos.ToString(CultureInfo.InvariantCulture) + " ms"
                    + (string.IsNullOrEmpty(objLogs.EstadoWeb) ? "" : " | " + objLogs.EstadoWeb));
                if (objLogs.Entrada != null) objDetalle.AppendLine("  status " + (objLogs.Entrada.status_code ?? "sin código")
                    + (objLogs.Entrada.issue_date.HasValue ? " | issue_date " + objLogs.Entrada.issue_date.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : "")
                    + (string.IsNullOrEmpty(objLogs.Entrada.uuid) ? "" : " | uuid " + objLogs.Entrada.uuid));
                if (!string.IsNullOrEmpty(objLogs.Motivo)) objDetalle.AppendLine("  " + objLogs.Motivo);
            }
            if (!string.IsNullOrEmpty(objResultado.DetalleRenglon)) objDetalle.AppendLine("Renglón de libres: " + objResultado.DetalleRenglon);
            if (!string.IsNullOrEmpty(objResultado.Motivo)) objDetalle.AppendLine("Motivo: " + objResultado.Motivo);
            return objDetalle.ToString().TrimEnd();
        }
        #endregion
    }
}
