/*
 * Decides what becomes of the electronic invoice number held by a draft sale row after a failed
 * send: it queries the /logs service, re-reads the row, and then promotes the draft to an invoice,
 * marks the number occupied, or leaves it in doubt for the automatic review. Confirmar handles one
 * draft inside a progress window. PrepararContexto loads the row and its numbering,
 * ConsultarHastaDecidir polls /logs and calls Decidir on each answer, and EjecutarDecision applies
 * the final action to the row as it stands afterwards. RevisarVarios runs the same path for a
 * batch and adds a "repesca" path for drafts that already released their number; that path works
 * out which draft holds the accepted document. Every outcome goes into a
 * ResultadoConfirmacionNumero, and the row is re-read before each write because another register
 * may change it during the network wait.
 */
using FacturacionWindows.Models;
using FacturacionWindows.Progreso;
using FacturacionWindows.Repositories;
using FacturacionWindows.Utilidades;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Confirma, caso a caso, si un número electrónico fue aceptado por la DIAN (/logs)
    /// aunque el guardado haya fallado del lado de Bradavel, y decide si el borrador se promueve
    /// a factura, si el número queda ocupado o si queda en duda para la revisión automática.
    /// </summary>
    public class ConfirmacionNumeroService
    {
        /// <summary>
        /// Optional replacement for the network query. It stays null with the public constructor,
        /// so ConsultarLogs falls through to the static query. ConsultarRepesca calls
        /// ConsultaLogsSoenac directly, so this replacement only affects the ConsultarHastaDecidir
        /// path.
        /// </summary>
        private readonly Func<string, int, string, int, ResultadoLogs> consultarLogs;

        /// <summary>
        /// Leaves consultarLogs null, so every query in ConsultarHastaDecidir goes to the real
        /// /logs service.
        /// </summary>
        public ConfirmacionNumeroService()
        {
        }

        /// <summary>Inyección de la consulta real a SOENAC /logs, para las pruebas.</summary>
        internal ConfirmacionNumeroService(Func<string, int, string, int, ResultadoLogs> consulta)
        {
            // A null delegate is rejected here, so an instance built through this constructor
            // never falls back to the real service without notice.
            consultarLogs = consulta ?? throw new ArgumentNullException("consulta");
        }

        /// <summary>
        /// Single entry point for the /logs query used by the polling loop. The arguments are
        /// passed through unchanged: prefix, number, the JSON that was sent, and the timeout in
        /// milliseconds.
        /// </summary>
        private ResultadoLogs ConsultarLogs(string prefijo, int numero, string json, int timeout)
        {
            return consultarLogs == null
                ? ConsultaLogsSoenac.ConsultarLogsSoenac(prefijo, numero, json, timeout)
                : consultarLogs(prefijo, numero, json, timeout);
        }

        /// <summary>
        /// Every read and write of the draft row goes through this repository. Methods re-read the
        /// row with ObtenerEstadoReserva at each decision point instead of holding on to an earlier
        /// read.
        /// </summary>
        private readonly SqlServerFacturaVentaBorradorRepository _repositorioBorradores = new SqlServerFacturaVentaBorradorRepository();
        /// <summary>
        /// Numbering service used to load the resolution, to mark a number occupied, to find
        /// free-number entries and to count repesca attempts.
        /// </summary>
        private readonly ResolucionFacturaVentaService _servicioNumeracion = new ResolucionFacturaVentaService();

        /// <summary>
        /// Resolution id that marks a row as still a draft. Throughout the class, a row whose
        /// IdResolucion differs from this value is treated as an already registered invoice.
        /// </summary>
        private static int IdResolucionBorrador
        {
            get
            {
                return Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
            }
        }

        /// <summary>
        /// Resuelve el estado de la factura <paramref name="idBorrador"/>: la consulta a /logs se hace
        /// en una ventana de progreso, para que el cajero vea que Bradavel está trabajando y no un cuelgue.
        /// </summary>
        /// <param name="esFallaPropia">
        /// El borrador quedó en R porque Bradavel falló dentro de la propia llamada: no hay ningún otro envío
        /// en vuelo desde esta caja. Con <c>false</c>, un R más reciente que
        /// <see cref="ReglasConfirmacionNumero.MinutosEnVueloVigente"/> se deja como en vuelo.
        /// </param>
        public ResultadoConfirmacionNumero Confirmar(Form owner, int idBorrador, bool esFallaPropia, int plazoSegundos, Func<ResultadoConfirmacionNumero, string> armarMensaje)
        {
            // The result starts as EnDuda, so if anything throws before an outcome is set, the
            // caller sees "in doubt" and never a false success.
            ResultadoConfirmacionNumero resultado = new ResultadoConfirmacionNumero
            {
                IdBorrador = idBorrador,
                Desenlace = DesenlaceNumero.EnDuda
            };

            try
            {
                // ConfirmarInterno may return early with an outcome already set by
                // PrepararContexto, such as NoAplica or YaFacturada, without touching the network.
                ConfirmarInterno(owner, resultado, esFallaPropia, plazoSegundos, armarMensaje);
            }
            catch (Exception ex)
            {
                // Any exception forces EnDuda and sets ErrorAlConfirmar. If the exception came
                // from the polling loop, that loop has already copied its partial counters
                // (attempts, seconds, last answer) into the result before rethrowing, so they
                // survive here.
                resultado.Desenlace = DesenlaceNumero.EnDuda;
                resultado.Motivo = "error inesperado al confirmar: " + ex.Message;
                resultado.ErrorAlConfirmar = true;
                LogBradavel.Escribir("ERROR", "ConfirmacionNumero: borrador Id " + idBorrador + " (" + resultado.Documento + "): " + ex);
            }

            // One INFO line is written per call on every path, success or failure. The motive goes
            // through DiagnosticoReserva.Sanear before it is logged.
            LogBradavel.Escribir(
                "INFO",
                "ConfirmacionNumero: borrador Id " + idBorrador + " (" + resultado.Documento + ") -> "
                + resultado.Desenlace + " | intentos=" + resultado.Intentos.ToString(CultureInfo.InvariantCulture)
                + " | " + DiagnosticoReserva.Sanear(resultado.Motivo));

            return resultado;
        }

        private void ConfirmarInterno(Form owner, ResultadoConfirmacionNumero objResultado, bool esFallaPropia, int plazoSegundos, Func<ResultadoConfirmacionNumero, string> armarMensaje)
        {
            ReservaFacturaVenta objReserva = _repositorioBorradores.ObtenerEstadoReserva(objResultado.IdBorrador);
            // When PrepararContexto returns false, the outcome and motive are already set and
            // nothing else should run.
            if (!PrepararContexto(objReserva, objResultado))
            {
                return;
            }

            string estado = EstadoReservaFactura.Normalizar(objReserva.EstadoNumeroReservado);

            // A reserved number in state "X" skips the network entirely and is handed to the
            // automatic review, which keeps the number. Numbers read from the sent JSON do not
            // take this shortcut.
            if (estado == "X" && !objResultado.DesdeJson)
            {
                SolicitarRevisionDisponibilidad(objResultado);
                return;
            }

            // A row in state "R" whose insert is no older than MinutosEnVueloVigente minutes is
            // reported as EnVuelo when the failure is not this register's own, because another
            // send of the same document may still be running. With esFallaPropia true this check
            // is skipped.
            if (estado == "R" && !esFallaPropia && objReserva.MinutosDesdeInserto <= ReglasConfirmacionNumero.MinutosEnVueloVigente)
            {
                objResultado.Desenlace = DesenlaceNumero.EnVuelo;
                objResultado.MinutosEnVuelo = objReserva.MinutosDesdeInserto;
                objResultado.Motivo = "el documento puede estar enviándose desde otra caja (hace " + objReserva.MinutosDesdeInserto + " min)";
                return;
            }

            // For the EnProceso class the deadline becomes zero. TimeoutDeLaConsulta then uses its
            // 15000 ms default, because the call below passes 0 as the per-query timeout, and
            // Decidir receives 0 remaining seconds on every round.
            if (objResultado.Clase == ClaseFallaEnvio.EnProceso)
            {
                plazoSegundos = 0;
            }

            // A message built by the caller takes precedence. If it is null or empty, the text is
            // chosen in this order: rule-90 row, then EnProceso class, then the general query
            // message.
            string strMensaje = armarMensaje == null ? null : armarMensaje(objResultado);
            if (string.IsNullOrEmpty(strMensaje))
            {
                strMensaje = objResultado.FilaEnValidacionTrasRegla90
                    ? TextosConfirmacionNumero.MensajeConsultaEnProcesoTrasRegla90(objResultado.Documento)
                    : objResultado.Clase == ClaseFallaEnvio.EnProceso
                        ? TextosConfirmacionNumero.MensajeConsultaEnProceso(objResultado.Documento)
                        : TextosConfirmacionNumero.MensajeConsulta(objResultado.Documento);
            }

            // The polling runs inside the progress window with a per-query timeout of 0, so each
            // query's timeout comes from the deadline or from the 15000 ms default.
            DecisionTomada tomada = EsperaConProgreso.Ejecutar<DecisionTomada>(
                owner,
                "Revisando el estado del documento",
                strMensaje,
                plazoSegundos,
                reporter => ConsultarHastaDecidir(objResultado, objReserva.JsonSoenac, esFallaPropia, plazoSegundos, strMensaje, reporter, 0));

            // The counters from the loop are copied before the decision is applied. Motivo is the
            // decision's own text, and EjecutarDecision and the methods it calls may overwrite it.
            objResultado.UltimaRespuesta = tomada.UltimaRespuesta;
            objResultado.Intentos = tomada.Intentos;
            objResultado.SegundosConsultando = SegundosRedondeados(tomada.Milisegundos);
            objResultado.AlgunaConsultaRespondio = tomada.AlgunaConsultaRespondio;
            objResultado.Motivo = tomada.Decision.Motivo;

            // EjecutarDecision reads the row again, because the row may have changed during the
            // wait in the progress window.
            EjecutarDecision(objResultado, tomada, esFallaPropia);
        }

        private bool PrepararContexto(ReservaFacturaVenta objReserva, ResultadoConfirmacionNumero objResultado)
        {
            // A missing row means there is nothing to confirm.
            if (objReserva == null)
            {
                objResultado.Desenlace = DesenlaceNumero.NoAplica;
                objResultado.Motivo = "la factura no existe";
                return false;
            }

            // These fields are copied before any further check, so even a YaFacturada or NoAplica
            // result carries the draft number, its date, its age and its state.
            objResultado.NumeroBorrador = objReserva.Numero;
            objResultado.FechaBorrador = objReserva.FechaInserto;
            objResultado.MinutosDesdeInserto = objReserva.MinutosDesdeInserto;
            objResultado.Estado = objReserva.EstadoNumeroReservado;

            // The row no longer has the draft resolution, so it is already an invoice and its
            // Numero is reported as the invoice number.
            if (objReserva.IdResolucion != IdResolucionBorrador)
            {
                objResultado.Desenlace = DesenlaceNumero.YaFacturada;
                objResultado.NumeroFactura = objReserva.Numero;
                objResultado.Motivo = "la fila ya es la factura " + objReserva.Numero;
                return false;
            }

            int idResolucion;
            // CorrelativoUnicoCarga holds, as text, the id of the numbering used for the send. It
            // is trimmed and parsed with the invariant culture, so " 12 " gives 12. A null value
            // becomes "" and fails the parse, which ends in NoAplica.
            if (!int.TryParse((objReserva.CorrelativoUnicoCarga ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out idResolucion))
            {
                objResultado.Desenlace = DesenlaceNumero.NoAplica;
                objResultado.Motivo = "el borrador no guarda la numeración electrónica con que se envió";
                return false;
            }

            // If the numbering can no longer be loaded, the result is NoAplica with
            // NumeracionNoExiste set. The class is still computed here because it returns before
            // the general assignment at the end of the method.
            ResolucionFacturaVenta numeracion = _servicioNumeracion.ObtenerPorIdParaConfirmar(idResolucion);
            if (numeracion == null)
            {
                objResultado.Desenlace = DesenlaceNumero.NoAplica;
                objResultado.NumeracionNoExiste = true;
                objResultado.Motivo = "la numeración " + idResolucion + " ya no existe"
                    + (objReserva.NumeroReservado.HasValue ? " (número reservado " + objReserva.NumeroReservado.Value.ToString(CultureInfo.InvariantCulture) + ")" : "");
                objResultado.Clase = ClaseDeLaFila(objReserva);
                return false;
            }

            objResultado.IdResolucion = idResolucion;
            // The prefix is trimmed and null becomes "". Vigente is false when the numbering is
            // expired or exhausted. An inactive numbering only raises NumeracionInactiva and does
            // not stop the confirmation.
            objResultado.Prefijo = (numeracion.Prefijo ?? "").Trim();
            objResultado.Vigente = !numeracion.EstaVencida && !numeracion.EstaAgotada;
            objResultado.NumeracionInactiva = !numeracion.Activo;

            string estado = EstadoReservaFactura.Normalizar(objReserva.EstadoNumeroReservado);

            // The number to confirm comes from one of two places: the NumeroReservado column,
            // which only counts while TieneNumeroSinResolver says it is unresolved, or the
            // "number" field of the sent JSON.
            if (objReserva.NumeroReservado.HasValue)
            {
                if (!EstadoReservaFactura.TieneNumeroSinResolver(objReserva.EstadoNumeroReservado))
                {
                    objResultado.Desenlace = DesenlaceNumero.NoAplica;
                    objResultado.Numero = objReserva.NumeroReservado.Value;
                    objResultado.Motivo = "el número ya está resuelto (" + EstadoReservaFactura.Describir(objReserva.EstadoNumeroReservado) + ")";
                    return false;
                }

                objResultado.Numero = objReserva.NumeroReservado.Value;
            }
            else
            {
                int numeroDelEnvio;
                // The JSON route requires all three conditions: an empty reservation state, an
                // empty StatusCode, and a positive integer in the JSON. If any one fails, the
                // draft has nothing to confirm. DesdeJson then records which route was taken.
                if (!(string.IsNullOrEmpty(objReserva.EstadoNumeroReservado)
                    && string.IsNullOrEmpty(objReserva.StatusCode)
                    && LeerNumeroDelJson(objReserva.JsonSoenac, out numeroDelEnvio)))
                {
                    objResultado.Desenlace = DesenlaceNumero.NoAplica;
                    objResultado.Motivo = "el borrador no tiene un número electrónico por confirmar (" + EstadoReservaFactura.Describir(estado) + ")";
                    return false;
                }

                objResultado.Numero = numeroDelEnvio;
                objResultado.DesdeJson = true;
            }

            // The document id is the prefix followed by the number in invariant digits; for
            // example, prefix "FE" and number 1234 give "FE1234". This is the key shown in
            // messages and logs.
            objResultado.Documento = objResultado.Prefijo + objResultado.Numero.ToString(CultureInfo.InvariantCulture);
            objResultado.Clase = ClaseDeLaFila(objReserva);
            // The rule-90 flag is read from the stored response. Later it chooses the progress
            // message and, in Decidir, blocks freeing or occupying the number.
            objResultado.FilaEnValidacionTrasRegla90 = DiagnosticoReserva.EsEnProcesoTrasRegla90(objReserva.RespuestaSoenac);
            return true;
        }

        private static ClaseFallaEnvio ClaseDeLaFila(ReservaFacturaVenta objReserva)
        {
            // Starts from the failure class recorded in the stored response.
            ClaseFallaEnvio clase = DiagnosticoReserva.LeerClase(objReserva.RespuestaSoenac);

            // With a reserved number, if the response's entry state letter is "O", "P", "L" or
            // "F", the recorded class is dropped and treated as unknown.
            if (objReserva.NumeroReservado.HasValue)
            {
                string letraRespuesta = DiagnosticoReserva.LeerEstadoDeLaEntrada(objReserva.RespuestaSoenac);
                if (letraRespuesta == "O" || letraRespuesta == "P" || letraRespuesta == "L" || letraRespuesta == "F")
                    clase = ClaseFallaEnvio.Desconocida;
            }

            // An unknown class with StatusCode "98", after trimming and with null treated as
            // empty, is classified as EnProceso. A known class is never replaced by this rule.
            if (clase == ClaseFallaEnvio.Desconocida && (objReserva.StatusCode ?? "").Trim() == "98")
                return ClaseFallaEnvio.EnProceso;

            return clase;
        }

        /// <summary>
        /// Lee el número de factura del JSON enviado a SOENAC en el campo <c>number</c>.
        /// </summary>
        public static bool LeerNumeroDelJson(string jsonSoenac, out int numero)
        {
            // numero is reset first, so every false return leaves it at 0.
            numero = 0;
            if (string.IsNullOrWhiteSpace(jsonSoenac))
            {
                return false;
            }

            try
            {
                // JObject.Parse throws when the text is not a JSON object, and the cast to JValue
                // throws when "number" is an object or array; both are caught below. The value is
                // turned into invariant text and parsed as an integer: 1234 or "1234" pass, "12.5"
                // fails, and 0 or negative values are rejected.
                JToken objToken = JObject.Parse(jsonSoenac)["number"];
                return objToken != null
                    && int.TryParse(Convert.ToString(((JValue)objToken).Value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out numero)
                    && numero > 0;
            }
            catch (Exception ex)
            {
                // Unreadable JSON is only logged as a warning and reported as false, so the caller
                // takes the NoAplica branch.
                LogBradavel.Escribir("WARN", "ConfirmacionNumero: JSON enviado ilegible: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Output of a polling run. Intentos counts the attempts shown to the user, Milisegundos is
        /// the total time including pauses, and AlgunaConsultaRespondio is true if at least one
        /// answer was readable.
        /// </summary>
        private class DecisionTomada
        {
            public DecisionConfirmacion Decision;
            public ResultadoLogs UltimaRespuesta;
            public int Intentos;
            public long Milisegundos;
            public bool AlgunaConsultaRespondio;
        }

        /// <summary>
        /// One batch item in RevisarVarios. Raiz is the origin id, or the row's own id, and groups
        /// the rows of one sale. Tenedores is loaded only for repesca and is null when loading
        /// failed. Tomada remains null when the item was never queried.
        /// </summary>
        private class TrabajoRevision
        {
            public CandidatoRevisionBorrador Candidato;
            public ResultadoConfirmacionNumero Resultado;
            public ReservaFacturaVenta Reserva;
            public DecisionTomada Tomada;
            public List<ReservaFacturaVenta> Tenedores;
            public int Raiz;
        }

        /// <summary>
        /// Polls /logs until Decidir returns something other than Reintentar. Each round queries,
        /// updates the consecutive-failure count and remaining seconds, re-reads the row through
        /// Decidir, and reports progress before and after. The minimum-age action allows exactly
        /// one more query and then ends the loop.
        /// </summary>
        private DecisionTomada ConsultarHastaDecidir(ResultadoConfirmacionNumero objContexto, string strJsonEnviado, bool esFallaPropia, int plazoSegundos, string strMensaje, IProgresoReporter reporter, int milisegundosTimeoutUnaConsulta)
        {
            Stopwatch objReloj = Stopwatch.StartNew();
            DecisionTomada objTomada = new DecisionTomada();
            int intFallidasSeguidas = 0;
            int intConsultas = 0;

            try
            {
            while (true)
            {
                // Intentos is the count shown to the user, while intConsultas counts real calls.
                // The two can differ after the minimum-age branch, and the catch block reports
                // intConsultas.
                objTomada.Intentos++;
                long milisegundosAlEntrar = objReloj.ElapsedMilliseconds;

                reporter.ReportarProgreso(-1, strMensaje, TextosConfirmacionNumero.DetalleIntento(objTomada.Intentos, objTomada.UltimaRespuesta));

                objTomada.UltimaRespuesta = ConsultarLogs(objContexto.Prefijo, objContexto.Numero, strJsonEnviado, TimeoutDeLaConsulta(plazoSegundos, objReloj, milisegundosTimeoutUnaConsulta));
                intConsultas++;

                // The count of consecutive unreadable answers resets on any readable answer. With
                // three unreadable answers in a row, Decidir receives 3.
                intFallidasSeguidas = objTomada.UltimaRespuesta.HuboRespuestaLegible ? 0 : intFallidasSeguidas + 1;
                objTomada.AlgunaConsultaRespondio |= objTomada.UltimaRespuesta.HuboRespuestaLegible;

                // Remaining whole seconds of the deadline, truncated and never negative. For
                // example, a 60 s deadline with 47800 ms elapsed gives 60 - 47 = 13. With a
                // deadline of 0 it is always 0.
                int restantes = Math.Max(0, plazoSegundos - (int)(objReloj.ElapsedMilliseconds / 1000));
                objTomada.Decision = Decidir(objContexto, objTomada.UltimaRespuesta, esFallaPropia, restantes, intFallidasSeguidas);

                reporter.ReportarProgreso(-1, strMensaje, TextosConfirmacionNumero.DetalleIntento(objTomada.Intentos, objTomada.UltimaRespuesta));

                if (objTomada.Decision.Accion == AccionConfirmacion.Reintentar)
                {
                    // Entre una consulta y la siguiente pasan al menos 5 segundos.
                    int pausa = 5000 - (int)(objReloj.ElapsedMilliseconds - milisegundosAlEntrar);
                    // For example, if the round took 1200 ms the loop sleeps 3800 ms. If it took 5
                    // s or more, there is no sleep and the next query starts at once.
                    if (pausa > 0) System.Threading.Thread.Sleep(pausa);
                    continue;
                }

                // The document has no record yet and is younger than the minimum age. The loop
                // waits SegundosDeEspera + 1 seconds, counting down once per second in the window,
                // then queries once more. That last answer is judged with 0 remaining seconds and
                // 2 consecutive failures whatever the answer was, so the loop cannot retry again.
                if (objTomada.Decision.Accion == AccionConfirmacion.EsperarEdadMinima)
                {
                    int segundosTrasPost = objTomada.Decision.SegundosTrasPost;
                    LogBradavel.Escribir("INFO", "ConfirmacionNumero: " + objContexto.Documento + " sin registro antes de la edad mínima (" + segundosTrasPost + " s desde el envío); se esperan " + (objTomada.Decision.SegundosDeEspera + 1) + " s y se consulta una vez más");

                    int espera = objTomada.Decision.SegundosDeEspera + 1;
                    for (; espera > 0; espera--)
                    {
                        reporter.ReportarProgreso(-1, TextosConfirmacionNumero.MensajeEsperaEdadMinima(objContexto.Documento, espera), TextosConfirmacionNumero.DetalleIntento(objTomada.Intentos, objTomada.UltimaRespuesta));
                        System.Threading.Thread.Sleep(1000);
                    }

                    objTomada.Intentos++;
                    reporter.ReportarProgreso(-1, strMensaje, TextosConfirmacionNumero.DetalleIntento(objTomada.Intentos, objTomada.UltimaRespuesta));

                    objTomada.UltimaRespuesta = ConsultarLogs(objContexto.Prefijo, objContexto.Numero, strJsonEnviado, TimeoutDeLaConsulta(plazoSegundos, objReloj, milisegundosTimeoutUnaConsulta));
                    intConsultas++;
                    objTomada.AlgunaConsultaRespondio |= objTomada.UltimaRespuesta.HuboRespuestaLegible;

                    objTomada.Decision = Decidir(objContexto, objTomada.UltimaRespuesta, esFallaPropia, 0, 2);
                    reporter.ReportarProgreso(-1, strMensaje, TextosConfirmacionNumero.DetalleIntento(objTomada.Intentos, objTomada.UltimaRespuesta));
                }

                // Any action other than Reintentar ends the loop, including a second
                // EsperarEdadMinima coming from the extra query.
                break;
            }
            }
            catch (Exception)
            {
                // Before rethrowing, the partial state is copied to the context: the real number
                // of calls, the rounded seconds, the last answer, and whether any answer was
                // readable. This lets the callers' catch blocks report how far the run got.
                objContexto.UltimaRespuesta = objTomada.UltimaRespuesta;
                objContexto.Intentos = intConsultas;
                objContexto.SegundosConsultando = SegundosRedondeados(objReloj.ElapsedMilliseconds);
                objContexto.AlgunaConsultaRespondio = objTomada.AlgunaConsultaRespondio;
                throw;
            }

            // The total time is measured at the end, so it includes the 5-second pauses and the
            // minimum-age countdown.
            objTomada.Milisegundos = objReloj.ElapsedMilliseconds;
            return objTomada;
        }

        /// <summary>
        /// Decide con lo que leyó /logs y lo que dice el borrador en este momento en Bradavel.
        /// </summary>
        private DecisionConfirmacion Decidir(ResultadoConfirmacionNumero objContexto, ResultadoLogs objLogs, bool esFallaPropia, int intSegundosRestantes, int intFallidasSeguidas)
        {
            // The row is re-read on every round. If it disappeared or stopped being a draft,
            // DejarEnDuda ends the polling, since only Reintentar continues the loop.
            ReservaFacturaVenta objActual = _repositorioBorradores.ObtenerEstadoReserva(objContexto.IdBorrador);
            if (objActual == null || objActual.IdResolucion != IdResolucionBorrador)
            {
                return new DecisionConfirmacion
                {
                    Accion = AccionConfirmacion.DejarEnDuda,
                    Motivo = "la fila cambió mientras se consultaba (ya no es borrador)"
                };
            }

            // When the row has recovery evidence and /logs returned a valid entry, JsonAceptado
            // checks that entry against the row. A match turns the answer into AceptadoPropio
            // before interpretation and keeps the confirmed JSON. Note that objLogs is changed in
            // place, and the caller holds the same object as UltimaRespuesta.
            bool recuperacionPendiente = RecuperacionBorradorService.TieneEvidencia(objActual.RespuestaSoenac);

            if (recuperacionPendiente && objLogs != null && objLogs.Entrada != null && objLogs.Entrada.is_valid.GetValueOrDefault())
            {
                string jsonConfirmado = RecuperacionBorradorService.JsonAceptado(objLogs.Entrada, objActual.JsonSoenac, objActual.RespuestaSoenac, objContexto.Prefijo, objContexto.Numero);
                if (jsonConfirmado != null)
                {
                    objLogs.Estado = EstadoLogs.AceptadoPropio;
                    objLogs.JsonConfirmadoRecuperacion = jsonConfirmado;
                }
            }

            string estadoActual = objActual.EstadoNumeroReservado;
            int edadMinutos = objActual.MinutosDesdeInserto;

            // Una R provocada por un fallo de Bradavel dentro de la propia llamada no tiene en vuelo
            // ningún envío desde esta caja.
            if (esFallaPropia && EstadoReservaFactura.Normalizar(estadoActual) == "R")
            {
                // The age passed on becomes int.MaxValue instead of the real minutes, so
                // InterpretacionLogs does not see this R as recent.
                edadMinutos = int.MaxValue;
            }

            // Whether the row is older than the window in which /logs is trusted. It uses the real
            // age, even when edadMinutos was replaced above.
            bool lecturaVencida = objActual.MinutosDesdeInserto > ReglasConfirmacionNumero.MinutosConfianzaLogs;

            DecisionConfirmacion tomada = InterpretacionLogs.Decidir(
                objLogs,
                estadoActual,
                objContexto.Clase,
                objActual.SegundosDesdeModifico,
                edadMinutos,
                intSegundosRestantes,
                intFallidasSeguidas,
                lecturaVencida);

            // Rule-90 rows that are not annulled must not be freed, occupied or left to wait here.
            // Those three actions become DejarEnDuda and DeLaRegla90 is set on the context.
            // Promover, Reintentar and the other actions pass through unchanged.
            bool deLaRegla90 = objContexto.Clase == ClaseFallaEnvio.NumeroYaProcesado
                || DiagnosticoReserva.EsEnProcesoTrasRegla90(objActual.RespuestaSoenac);

            if (deLaRegla90 && !objActual.Anulado
                && (tomada.Accion == AccionConfirmacion.MarcarLibre
                    || tomada.Accion == AccionConfirmacion.MarcarOcupado
                    || tomada.Accion == AccionConfirmacion.EsperarEdadMinima))
            {
                objContexto.DeLaRegla90 = true;
                return new DecisionConfirmacion
                {
                    Accion = AccionConfirmacion.DejarEnDuda,
                    Motivo = "la DIAN respondió que el número ya fue procesado (regla 90) y lo decide su árbitro, no la confirmación (" + tomada.Motivo + "): el número no se libera ni se ocupa"
                };
            }

            // With recovery pending, the same three actions also become DejarEnDuda, so only
            // promotion or a retry can go ahead. The rule-90 check runs first, so its motive wins
            // when both apply.
            if (recuperacionPendiente
                && ((tomada.Accion == AccionConfirmacion.MarcarLibre || tomada.Accion == AccionConfirmacion.MarcarOcupado)
                    || tomada.Accion == AccionConfirmacion.EsperarEdadMinima))
            {
                return new DecisionConfirmacion
                {
                    Accion = AccionConfirmacion.DejarEnDuda,
                    Motivo = "recuperación con el mismo número: falta aceptación concluyente; no se libera ni se crea otra venta"
                };
            }

            return tomada;
        }

        private static int SegundosRedondeados(long lngMilisegundos)
        {
            // Half seconds round away from zero: 2500 ms gives 3, while 2499 ms gives 2.
            return (int)Math.Round(lngMilisegundos / 1000.0, MidpointRounding.AwayFromZero);
        }

        private static int TimeoutDeLaConsulta(int plazoSegundos, Stopwatch objReloj, int milisegundosTimeoutUnaConsulta)
        {
            // Without a deadline, the caller's per-query timeout is used when it is positive,
            // otherwise 15000 ms. RevisarVarios passes 5000, and Confirmar passes 0, which gives
            // 15000.
            if (plazoSegundos <= 0)
            {
                return milisegundosTimeoutUnaConsulta > 0 ? milisegundosTimeoutUnaConsulta : 15000;
            }

            // With a deadline, the time left is clamped to the range 3000 to 15000 ms. For a 60 s
            // deadline: 10000 ms elapsed gives 15000, 50000 ms gives 10000, and 58000 ms or any
            // time past the deadline gives 3000.
            long restanteMs = plazoSegundos * 1000L - objReloj.ElapsedMilliseconds;
            return (int)Math.Max(3000, Math.Min(15000, restanteMs));
        }

        private void EjecutarDecision(ResultadoConfirmacionNumero objResultado, DecisionTomada objTomada, bool esFallaPropia)
        {
            // The row is read again after the polling, because the decision was taken on an
            // earlier read.
            ReservaFacturaVenta objReservaActual = _repositorioBorradores.ObtenerEstadoReserva(objResultado.IdBorrador);
            if (objReservaActual == null)
            {
                objResultado.Desenlace = DesenlaceNumero.EnDuda;
                objResultado.Motivo = "la fila dejó de existir mientras se consultaba";
                return;
            }

            // Another register turned the row into an invoice while the query ran, so no further
            // action is taken.
            if (objReservaActual.IdResolucion != IdResolucionBorrador)
            {
                objResultado.Desenlace = DesenlaceNumero.YaFacturada;
                objResultado.NumeroFactura = objReservaActual.Numero;
                objResultado.Motivo = "la fila ya es la factura " + objReservaActual.Numero + ": otra caja la registró mientras se consultaba";
                return;
            }

            // Un borrador con recuperación pendiente no libera ni ocupa el número: queda en duda.
            if (RecuperacionBorradorService.TieneEvidencia(objReservaActual.RespuestaSoenac)
                && (objTomada.Decision.Accion == AccionConfirmacion.MarcarLibre
                    || objTomada.Decision.Accion == AccionConfirmacion.MarcarOcupado))
            {
                // Decidir already downgrades these actions, but the recovery evidence is checked
                // again on the fresh row because it may have appeared since the last round.
                objTomada.Decision = new DecisionConfirmacion
                {
                    Accion = AccionConfirmacion.DejarEnDuda,
                    Motivo = "recuperación pendiente de confirmar; el número permanece reservado"
                };
            }

            // Promover registers the invoice and MarcarOcupado writes the occupied state.
            // MarcarLibre does not free anything; it only asks the automatic review to check. Any
            // other action, including DejarEnDuda, PromoverTenedor or a second EsperarEdadMinima,
            // goes to DejarEnDuda.
            switch (objTomada.Decision.Accion)
            {
                case AccionConfirmacion.Promover:
                    EjecutarPromover(objResultado, objReservaActual, objTomada.UltimaRespuesta, esFallaPropia);
                    break;

                case AccionConfirmacion.MarcarLibre:
                    SolicitarRevisionDisponibilidad(objResultado);
                    break;

                case AccionConfirmacion.MarcarOcupado:
                    EjecutarMarcarOcupado(objResultado, objReservaActual, objTomada.Decision.Motivo);
                    break;

                default:
                    DejarEnDuda(objResultado, objTomada, objReservaActual, esFallaPropia);
                    break;
            }
        }

        private void EjecutarPromover(ResultadoConfirmacionNumero objResultado, ReservaFacturaVenta objReserva, ResultadoLogs objLogs, bool esFallaPropia)
        {
            // Un borrador anulado en Bradavel no se promueve: el número queda ocupado.
            if (objReserva.Anulado)
            {
                // The flag is set after the marking attempt whatever its result. If the marking
                // failed, the outcome comes from DesenlaceSiLaFilaCambio instead of Ocupado.
                EjecutarMarcarOcupado(objResultado, objReserva,
                    "la DIAN tiene aceptado el documento de un borrador ANULADO en Bradavel");
                objResultado.AceptadoDeBorradorAnulado = true;
                return;
            }

            // By default the promotion uses the JSON stored on the row and the default service.
            string jsonEnviado = objReserva.JsonSoenac;
            PromocionBorradorService promover = new PromocionBorradorService();

            // Recuperación pendiente: se promueve con el JSON aceptado y con la fecha de ese JSON.
            if (RecuperacionBorradorService.TieneEvidencia(objReserva.RespuestaSoenac))
            {
                // When JsonAceptado finds no matching accepted JSON, the result stays in doubt,
                // and the motive keeps the decision's text.
                jsonEnviado = RecuperacionBorradorService.JsonAceptado(objLogs.Entrada, objReserva.JsonSoenac, objReserva.RespuestaSoenac, objResultado.Prefijo, objResultado.Numero);
                if (jsonEnviado == null)
                {
                    objResultado.Desenlace = DesenlaceNumero.EnDuda;
                    return;
                }

                // The invoice date is rebuilt from the payload's "date" and "time" fields in the
                // exact format yyyy-MM-dd HH:mm:ss. A missing field or a different format throws,
                // and the exception reaches the caller's catch block.
                JObject objPayload = JObject.Parse(jsonEnviado);
                DateTime fechaPayload = DateTime.ParseExact(
                    (string)objPayload["date"] + " " + (string)objPayload["time"],
                    "yyyy-MM-dd HH:mm:ss",
                    CultureInfo.InvariantCulture);
                // The promotion service is given a repository built with the accepted JSON, its
                // date and the value from VencimientoContado, instead of the default one.
                promover = new PromocionBorradorService(
                    new SqlServerFacturaVentaBorradorRepository(null, jsonEnviado, fechaPayload, RecuperacionBorradorService.VencimientoContado(objPayload)));
            }

            // The promotion receives the /logs entry, the numbering, the document number, the JSON
            // in use, whether the failure was this register's own, and whether the number came
            // from the JSON.
            objResultado.Promocion = promover.Promover(
                objResultado.IdBorrador,
                objLogs.Entrada,
                objResultado.IdResolucion,
                objResultado.Prefijo,
                objResultado.Numero,
                jsonEnviado,
                esFallaPropia,
                objResultado.DesdeJson);

            if (objResultado.Promocion.Promovido)
            {
                objResultado.Desenlace = DesenlaceNumero.Promovido;
                objResultado.NumeroFactura = objResultado.Promocion.NumeroDefinitivo;
            }
            else if (objResultado.Promocion.Motivo == "COPIA_FACTURADA")
            {
                // The same sale already has an invoiced row, so this accepted number is marked as
                // a duplicate. A repesca row no longer holds a reserved number, so it is closed
                // through OcuparBorradorLiberado; any other row through EjecutarMarcarOcupado.
                objResultado.VentaDuplicada = true;
                string strDetalle = "la DIAN tiene aceptado " + objResultado.Documento + " de este borrador y otra fila de la misma venta ya está facturada";
                if (objResultado.EsRepesca)
                    OcuparBorradorLiberado(objResultado, strDetalle);
                else
                    EjecutarMarcarOcupado(objResultado, objReserva, strDetalle);
            }
            else
            {
                // Si la fila ya es una factura, otra caja la registró primero.
                if (objResultado.Promocion.Motivo == "YA_NO_ES_BORRADOR")
                {
                    // The row is read again to tell a real registration by another register apart
                    // from any other reason the promotion gave.
                    ReservaFacturaVenta objEnEstado = _repositorioBorradores.ObtenerEstadoReserva(objResultado.IdBorrador);
                    if (objEnEstado != null && objEnEstado.IdResolucion != IdResolucionBorrador)
                    {
                        objResultado.Desenlace = DesenlaceNumero.YaFacturada;
                        objResultado.NumeroFactura = objEnEstado.Numero;
                        objResultado.Motivo = "la DIAN tiene aceptado " + objResultado.Documento + " y otra caja lo registró primero como " + objEnEstado.Numero;
                        return;
                    }
                }

                // Any other refusal leaves the number in doubt, with the promotion's motive code
                // and detail appended to the text.
                objResultado.Desenlace = DesenlaceNumero.EnDuda;
                objResultado.Motivo = "la DIAN tiene aceptado " + objResultado.Documento + " y es esta venta, pero no se pudo registrar: " + objResultado.Promocion.Motivo + ". " + objResultado.Promocion.Detalle;
            }
        }

        /// <summary>
        /// Does not change the row: the number stays reserved, the result becomes EnDuda with a
        /// fixed motive, and the automatic review is signalled to check availability.
        /// </summary>
        private static void SolicitarRevisionDisponibilidad(ResultadoConfirmacionNumero resultado)
        {
            resultado.Desenlace = DesenlaceNumero.EnDuda;
            resultado.Motivo = "Se conserva el número hasta confirmar su disponibilidad en la revisión automática.";
            AgentePendientesAutomaticos.SolicitarRevision();
        }

        private void EjecutarMarcarOcupado(ResultadoConfirmacionNumero objResultado, ReservaFacturaVenta objReserva, string strDetalle)
        {
            // The origin letter is "J" when the number came from the sent JSON and "B" otherwise.
            // DesdeJson is also passed as the last argument.
            string origen = objResultado.DesdeJson ? "J" : "B";
            bool marcado = _servicioNumeracion.MarcarNumeroOcupado(
                objResultado.IdBorrador,
                objResultado.IdResolucion,
                objResultado.Numero,
                origen,
                strDetalle,
                objResultado.DesdeJson);
            // A false return means the marking did not apply. DesenlaceSiLaFilaCambio re-reads the
            // row to report what it became.
            if (marcado)
            {
                objResultado.Desenlace = DesenlaceNumero.Ocupado;
                objResultado.Motivo = strDetalle;
            }
            else
            {
                DesenlaceSiLaFilaCambio(objResultado, "la fila cambió antes de poder marcar el número como ocupado (" + strDetalle + ")");
            }
        }

        private void DejarEnDuda(ResultadoConfirmacionNumero objResultado, DecisionTomada objTomada, ReservaFacturaVenta objReservaActual, bool esFallaPropia)
        {
            // The outcome is EnDuda unless the EnProceso branch below changes it.
            // SegundosParaReutilizar is only filled when the decision carried a positive wait.
            objResultado.Desenlace = DesenlaceNumero.EnDuda;

            if (objTomada.Decision.SegundosDeEspera > 0)
            {
                objResultado.SegundosParaReutilizar = objTomada.Decision.SegundosDeEspera;
            }

            // The rule-90 validation flag is only raised for rows that are not annulled.
            bool enValidacionTrasRegla90 = !objReservaActual.Anulado && DiagnosticoReserva.EsEnProcesoTrasRegla90(objReservaActual.RespuestaSoenac);
            objResultado.EnValidacionTrasRegla90 = enValidacionTrasRegla90;

            // en98Propio is an EnProceso row whose stored response is not the rule-90 kind.
            // aclaradoEnDuda means that row already carries the "98 clarified in doubt" note.
            bool en98Propio = objResultado.Clase == ClaseFallaEnvio.EnProceso && !DiagnosticoReserva.EsEnProcesoTrasRegla90(objReservaActual.RespuestaSoenac);
            bool aclaradoEnDuda = en98Propio && DiagnosticoReserva.EsEnProcesoAclaradoEnDuda(objReservaActual.RespuestaSoenac);

            ResultadoLogs objLogs = objTomada.UltimaRespuesta;
            // Without a last answer, only the flags are set and nothing is written to the row.
            if (objLogs == null)
            {
                if (enValidacionTrasRegla90) objResultado.DeLaRegla90 = true;
                objResultado.EnProcesoAclaradoEnDuda = aclaradoEnDuda;
                return;
            }

            // The answer states that settle nothing about the document: no record, rejections
            // only, no connection, timeout, or an unreadable reply.
            bool sinConclusion = objLogs.Estado == EstadoLogs.SinRegistro
                || objLogs.Estado == EstadoLogs.SoloRechazados
                || objLogs.Estado == EstadoLogs.SinConexion
                || objLogs.Estado == EstadoLogs.Timeout
                || objLogs.Estado == EstadoLogs.RespuestaIlegible;
            // aclaraAhora means /logs now shows the number accepted for another document or
            // already processed. sigueAclarado means the note is already there and /logs no longer
            // reports EnProceso.
            bool aclaraAhora = en98Propio && (objLogs.Estado == EstadoLogs.AceptadoAjeno || objLogs.Estado == EstadoLogs.NumeroYaProcesado);
            bool sigueAclarado = aclaradoEnDuda && objLogs.Estado != EstadoLogs.EnProceso;

            if (aclaraAhora || sigueAclarado)
            {
                objResultado.EnProcesoAclaradoEnDuda = true;
                // The note is written when it is new or when the latest answer is inconclusive.
                // For example, an already noted row answered with AceptadoPropio keeps the flag
                // but its stored response is not rewritten.
                if (aclaraAhora || sinConclusion)
                    AnotarEnProcesoAclaradoEnDuda(objResultado, objReservaActual, objLogs);
                return;
            }

            // The outcome is EnProceso when /logs says so, or when an EnProceso row, not of the
            // rule-90 kind, got an inconclusive answer. It then has no reuse wait and gets the
            // in-process note.
            bool enProceso = objLogs.Estado == EstadoLogs.EnProceso
                || (objResultado.Clase == ClaseFallaEnvio.EnProceso && sinConclusion && !enValidacionTrasRegla90);
            if (!enProceso)
            {
                if (enValidacionTrasRegla90) objResultado.DeLaRegla90 = true;
            }
            else
            {
                objResultado.Desenlace = DesenlaceNumero.EnProceso;
                objResultado.SegundosParaReutilizar = 0;
                AnotarEnProceso(objResultado, objReservaActual, objLogs, esFallaPropia);
            }
        }

        private void AnotarEnProceso(ResultadoConfirmacionNumero objResultado, ReservaFacturaVenta objReserva, ResultadoLogs objLogs, bool esFallaPropia)
        {
            // An EnProceso class after this register's own failure writes nothing.
            if (esFallaPropia && objResultado.Clase == ClaseFallaEnvio.EnProceso) return;

            string estado = EstadoReservaFactura.Normalizar(objReserva.EstadoNumeroReservado);
            // Only rows that still hold a reserved number in state "D" or "R" are annotated; any
            // other state keeps its stored response.
            if (!objReserva.NumeroReservado.HasValue || (estado != "D" && estado != "R")) return;

            try
            {
                bool deLaRegla90 = objResultado.Clase == ClaseFallaEnvio.NumeroYaProcesado
                    || DiagnosticoReserva.EsEnProcesoTrasRegla90(objReserva.RespuestaSoenac);
                // The stored response is rebuilt with state "D", class EnProceso, the HTTP code
                // and web state of the last answer, the current local time, and a description
                // prefixed by the document id. Rule-90 rows get an extra lead-in.
                string respuesta = DiagnosticoReserva.Componer(
                    "D",
                    ClaseFallaEnvio.EnProceso,
                    objLogs.CodigoHttp,
                    objLogs.EstadoWeb,
                    DateTime.Now,
                    objResultado.Documento + ": " + (deLaRegla90
                        ? "regla 90 con el numero en validacion (" + TextosConfirmacionNumero.DescribirRespuesta(objLogs) + ")"
                        : TextosConfirmacionNumero.DescribirRespuesta(objLogs)));
                // The write is expected to touch exactly one row. Any other count is logged as
                // WARN stating that the note was not written. Exceptions are only logged, so the
                // EnProceso outcome stands even when the note fails.
                int filas = _repositorioBorradores.MarcarEstadoReserva(objResultado.IdBorrador, "D", respuesta, IdResolucionBorrador, null, null);
                LogBradavel.Escribir(filas == 1 ? "INFO" : "WARN",
                    "ConfirmacionNumero: borrador Id " + objResultado.IdBorrador + " (" + objResultado.Documento + ") en validación en la DIAN"
                    + (filas == 1 ? "" : " (la anotación NO se escribió: " + filas + " filas)"));
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("ERROR", "ConfirmacionNumero: no se pudo anotar En Proceso en el borrador Id " + objResultado.IdBorrador + ": " + ex);
            }
        }

        private void AnotarEnProcesoAclaradoEnDuda(ResultadoConfirmacionNumero objResultado, ReservaFacturaVenta objReserva, ResultadoLogs objLogs)
        {
            string estado = EstadoReservaFactura.Normalizar(objReserva.EstadoNumeroReservado);
            if (!objReserva.NumeroReservado.HasValue || (estado != "D" && estado != "R")) return;

            try
            {
                string descripcion = TextosConfirmacionNumero.DescribirRespuesta(objLogs);
                string respuesta = DiagnosticoReserva.Componer(
                    "D",
                    ClaseFallaEnvio.EnProceso,
                    objLogs.CodigoHttp,
                    objLogs.EstadoWeb,
                    DateTime.Now,
                    objResultado.Documento + ": 98 aclarado en duda (" + descripcion + ")");
                // Same write as in AnotarEnProceso, except that the reserved number is passed as
                // the last argument and the text says the 98 was clarified in doubt. Failures are
                // logged and never change the outcome.
                int filas = _repositorioBorradores.MarcarEstadoReserva(objResultado.IdBorrador, "D", respuesta, IdResolucionBorrador, null, objReserva.NumeroReservado);
                LogBradavel.Escribir(filas == 1 ? "INFO" : "WARN",
                    "ConfirmacionNumero: borrador Id " + objResultado.IdBorrador + " (" + objResultado.Documento + "): el 98 quedó en duda para soporte (" + descripcion + ")"
                    + (filas == 1 ? "" : " (la anotación NO se escribió: " + filas + " filas)"));
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("ERROR", "ConfirmacionNumero: no se pudo anotar el 98 en duda en el borrador Id " + objResultado.IdBorrador + ": " + ex);
            }
        }

        private void DesenlaceSiLaFilaCambio(ResultadoConfirmacionNumero objResultado, string strMensaje)
        {
            // Reports what the row became after a write did not apply. The given message is always
            // kept as the motive, whichever outcome follows.
            ReservaFacturaVenta objActual = _repositorioBorradores.ObtenerEstadoReserva(objResultado.IdBorrador);
            objResultado.Motivo = strMensaje;

            // The row is an invoice now, so its Numero is reported.
            if (objActual != null && objActual.IdResolucion != IdResolucionBorrador)
            {
                objResultado.Desenlace = DesenlaceNumero.YaFacturada;
                objResultado.NumeroFactura = objActual.Numero;
                return;
            }

            string estadoActual = objActual == null ? "" : EstadoReservaFactura.Normalizar(objActual.EstadoNumeroReservado);

            // No reserved number and state "L" means Libre, and LibreNacioAnulado records whether
            // the numbering was not current. No reserved number and state "O" means Ocupado. A
            // missing row or any other state stays in doubt.
            if (objActual != null && !objActual.NumeroReservado.HasValue && estadoActual == "L")
            {
                objResultado.Desenlace = DesenlaceNumero.Libre;
                objResultado.LibreNacioAnulado = !objResultado.Vigente;
            }
            else if (objActual != null && !objActual.NumeroReservado.HasValue && estadoActual == "O")
            {
                objResultado.Desenlace = DesenlaceNumero.Ocupado;
                objResultado.OcupadoSinConcluir = DiagnosticoReserva.EsOcupadoSinConcluir(objActual.RespuestaSoenac);
            }
            else
            {
                objResultado.Desenlace = DesenlaceNumero.EnDuda;
            }
        }

        /// <summary>
        /// Set to true only when at least one candidate reached the network stage of the last
        /// RevisarVarios call.
        /// </summary>
        public bool ConsultoRed { get; private set; }

        /// <summary>
        /// Sum of the network time reported by each answer in the last batch. It does not include
        /// the pauses between retries.
        /// </summary>
        public long MilisegundosConsultando { get; private set; }

        /// <summary>
        /// Number of candidates left unqueried when the 4000 ms budget ran out.
        /// </summary>
        public int CandidatosSinTurno { get; private set; }

        /// <summary>
        /// The answer state, SinConexion or Timeout, that stopped the last batch; null when the
        /// batch was not cut short.
        /// </summary>
        public EstadoLogs? CorteSinRespuesta { get; private set; }

        public List<ResultadoConfirmacionNumero> RevisarVarios(Form owner, IList<CandidatoRevisionBorrador> candidatos)
        {
            // Overload with no earlier use in the cycle, so the budget check never skips the first
            // candidate.
            return RevisarVarios(owner, candidatos, 0L, 0);
        }

        /// <summary>
        /// Revisa en orden los candidatos que el llamador ya calculó. Se detiene cuando el tiempo de
        /// consulta del ciclo se agota o cuando una consulta se corta sin conexión o por timeout.
        /// </summary>
        public List<ResultadoConfirmacionNumero> RevisarVarios(Form owner, IList<CandidatoRevisionBorrador> candidatos, long milisegundosYaConsumidos, int consultasYaHechas)
        {
            // All four properties are reset, so they always describe only this call.
            ConsultoRed = false;
            MilisegundosConsultando = 0;
            CandidatosSinTurno = 0;
            CorteSinRespuesta = null;

            List<ResultadoConfirmacionNumero> lstResultados = new List<ResultadoConfirmacionNumero>();
            List<TrabajoRevision> lstTrabajos = new List<TrabajoRevision>();

            foreach (CandidatoRevisionBorrador objCandidato in candidatos)
            {
                // Every candidate gets a result, created as NoAplica and added in input order,
                // even when it is later skipped. The returned list therefore matches the input one
                // to one.
                ResultadoConfirmacionNumero objResultado = new ResultadoConfirmacionNumero
                {
                    IdBorrador = objCandidato.Id,
                    Desenlace = DesenlaceNumero.NoAplica,
                    EsRepesca = objCandidato.EsRepesca
                };
                lstResultados.Add(objResultado);

                try
                {
                    ReservaFacturaVenta objReserva = _repositorioBorradores.ObtenerEstadoReserva(objCandidato.Id);
                    // Repesca candidates are prepared from the candidate's own number and prefix;
                    // the others go through PrepararContexto like Confirmar.
                    bool preparado = objCandidato.EsRepesca
                        ? PrepararContextoRepesca(objReserva, objCandidato, objResultado)
                        : PrepararContexto(objReserva, objResultado);
                    if (!preparado)
                    {
                        continue;
                    }

                    // Same shortcut as in ConfirmarInterno: a reserved number in state "X" goes to
                    // the automatic review without using the network.
                    if (!objCandidato.EsRepesca && !objResultado.DesdeJson && EstadoReservaFactura.Normalizar(objReserva.EstadoNumeroReservado) == "X")
                    {
                        SolicitarRevisionDisponibilidad(objResultado);
                        LogBradavel.Escribir("INFO", "ConfirmacionNumero (revisión, sin red): borrador Id " + objResultado.IdBorrador + " (" + objResultado.Documento + ") rechazado por la DIAN -> " + objResultado.Desenlace + " | " + DiagnosticoReserva.Sanear(objResultado.Motivo));
                        continue;
                    }

                    // Raiz is IdFacturaVentaOrigen when present, otherwise the row's own Id. The
                    // holders are loaded now, before the network phase, and are null if loading
                    // failed.
                    lstTrabajos.Add(new TrabajoRevision
                    {
                        Candidato = objCandidato,
                        Resultado = objResultado,
                        Reserva = objReserva,
                        Raiz = objReserva.IdFacturaVentaOrigen ?? objReserva.Id,
                        Tenedores = objCandidato.EsRepesca ? CargarTenedores(objReserva, objResultado) : null
                    });
                }
                catch (Exception ex)
                {
                    // A failure while preparing only affects this candidate: it is reported in
                    // doubt and left out of the network work.
                    objResultado.Desenlace = DesenlaceNumero.EnDuda;
                    objResultado.Motivo = "error inesperado al preparar la revisión: " + ex.Message;
                    LogBradavel.Escribir("ERROR", "ConfirmacionNumero.RevisarVarios: borrador Id " + objCandidato.Id + ": " + ex);
                }
            }

            // With nothing to query, the results go back with ConsultoRed still false.
            if (lstTrabajos.Count == 0)
            {
                return lstResultados;
            }

            ConsultoRed = true;
            try
            {
                TrabajoRevision objPrimero = lstTrabajos[0];
                string strMensajeInicial = TextosConfirmacionNumero.MensajeRevision(objPrimero.Resultado.Documento, objPrimero.Resultado.NumeroBorrador, objPrimero.Resultado.IdBorrador, objPrimero.Resultado.FechaBorrador, 1, lstTrabajos.Count);
                // One progress window covers the whole batch. The value it returns is ignored; the
                // work is recorded in each TrabajoRevision.
                EsperaConProgreso.Ejecutar<bool>(owner, "Revisando envíos anteriores", strMensajeInicial, 0, reporter =>
                {
                    long milisegundosConsultando = 0;
                    for (int i = 0; i < lstTrabajos.Count; i++)
                    {
                        // The budget applies to every query except the very first of the cycle.
                        // For example, with 3000 ms already used and 1 earlier query, a first
                        // candidate taking 1500 ms brings the total to 4500, and the rest are left
                        // without a turn. With 0 earlier queries, the first candidate always runs.
                        if (consultasYaHechas + i > 0 && milisegundosYaConsumidos + milisegundosConsultando >= 4000)
                        {
                            CandidatosSinTurno = lstTrabajos.Count - i;
                            break;
                        }

                        TrabajoRevision objTrabajo = lstTrabajos[i];
                        string strMensaje = TextosConfirmacionNumero.MensajeRevision(objTrabajo.Resultado.Documento, objTrabajo.Resultado.NumeroBorrador, objTrabajo.Resultado.IdBorrador, objTrabajo.Resultado.FechaBorrador, i + 1, lstTrabajos.Count);
                        // A repesca candidate gets a single query, flagged when the row is older
                        // than the trusted /logs window. Any other candidate polls with
                        // esFallaPropia false, no deadline and 5000 ms per query.
                        objTrabajo.Tomada = objTrabajo.Candidato.EsRepesca
                            ? ConsultarRepesca(objTrabajo.Resultado, objTrabajo.Reserva.JsonSoenac, objTrabajo.Tenedores, objTrabajo.Raiz, strMensaje, reporter, objTrabajo.Reserva.MinutosDesdeInserto > ReglasConfirmacionNumero.MinutosConfianzaLogs)
                            : ConsultarHastaDecidir(objTrabajo.Resultado, objTrabajo.Reserva.JsonSoenac, false, 0, strMensaje, reporter, 5000);

                        if (objTrabajo.Tomada.UltimaRespuesta != null)
                        {
                            milisegundosConsultando += objTrabajo.Tomada.UltimaRespuesta.Milisegundos;
                            MilisegundosConsultando = milisegundosConsultando;
                        }

                        // A lost connection or a timeout stops the whole batch. The items after it
                        // keep a null Tomada and are skipped when results are applied.
                        EstadoLogs estado = objTrabajo.Tomada.UltimaRespuesta.Estado;
                        if (estado == EstadoLogs.SinConexion || estado == EstadoLogs.Timeout)
                        {
                            CorteSinRespuesta = estado;
                            break;
                        }
                    }

                    return true;
                });
            }
            catch (Exception ex)
            {
                // A failure inside the window is logged. The items that already have a Tomada are
                // still applied below.
                LogBradavel.Escribir("ERROR", "ConfirmacionNumero.RevisarVarios: la consulta de la revisión falló: " + ex);
            }

            // Decisions are applied after the window closes. An item without Tomada keeps its
            // NoAplica result and is never marked Consultado.
            foreach (TrabajoRevision objTrabajo in lstTrabajos)
            {
                if (objTrabajo.Tomada == null)
                {
                    continue;
                }

                try
                {
                    objTrabajo.Resultado.Consultado = true;
                    objTrabajo.Resultado.UltimaRespuesta = objTrabajo.Tomada.UltimaRespuesta;
                    objTrabajo.Resultado.Intentos = objTrabajo.Tomada.Intentos;
                    objTrabajo.Resultado.SegundosConsultando = SegundosRedondeados(objTrabajo.Tomada.Milisegundos);
                    objTrabajo.Resultado.AlgunaConsultaRespondio = objTrabajo.Tomada.AlgunaConsultaRespondio;
                    objTrabajo.Resultado.Motivo = objTrabajo.Tomada.Decision.Motivo;

                    // A repesca item is applied by EjecutarRepesca, and any other item by
                    // EjecutarDecision as a failure that was not this register's own.
                    if (objTrabajo.Candidato.EsRepesca)
                        EjecutarRepesca(objTrabajo.Resultado, objTrabajo.Tomada);
                    else
                        EjecutarDecision(objTrabajo.Resultado, objTrabajo.Tomada, false);
                }
                catch (Exception ex)
                {
                    // A failure while applying one item is confined to it; the remaining items are
                    // still processed.
                    objTrabajo.Resultado.Desenlace = DesenlaceNumero.EnDuda;
                    objTrabajo.Resultado.Motivo = "error inesperado al aplicar la revisión: " + ex.Message;
                    LogBradavel.Escribir("ERROR", "ConfirmacionNumero.RevisarVarios: borrador Id " + objTrabajo.Resultado.IdBorrador + ": " + ex);
                }

                LogBradavel.Escribir("INFO", "ConfirmacionNumero (revisión" + (objTrabajo.Candidato.EsRepesca ? ", repesca" : "") + "): borrador Id " + objTrabajo.Resultado.IdBorrador + " (" + objTrabajo.Resultado.Documento + ") -> " + objTrabajo.Resultado.Desenlace + " | " + DiagnosticoReserva.Sanear(objTrabajo.Resultado.Motivo));
            }

            return lstResultados;
        }

        private bool PrepararContextoRepesca(ReservaFacturaVenta objReserva, CandidatoRevisionBorrador objCandidato, ResultadoConfirmacionNumero objResultado)
        {
            // A repesca row must still be a draft, not annulled, without a reserved number, and
            // the candidate must carry the number to test. Otherwise it is NoAplica.
            if (objReserva == null
                || objReserva.IdResolucion != IdResolucionBorrador
                || objReserva.Anulado
                || objReserva.NumeroReservado.HasValue
                || !objCandidato.NumeroRepesca.HasValue)
            {
                objResultado.Desenlace = DesenlaceNumero.NoAplica;
                objResultado.Motivo = "la fila ya no es un borrador que soltó su número";
                return false;
            }

            string estado = EstadoReservaFactura.Normalizar(objReserva.EstadoNumeroReservado);
            // Only rows in state "L" or "P" qualify.
            if (estado != "L" && estado != "P")
            {
                objResultado.Desenlace = DesenlaceNumero.NoAplica;
                objResultado.Motivo = "la fila ya no está liberada ni pendiente (" + EstadoReservaFactura.Describir(estado) + ")";
                return false;
            }

            objResultado.NumeroBorrador = objReserva.Numero;
            objResultado.FechaBorrador = objReserva.FechaInserto;
            objResultado.Estado = objReserva.EstadoNumeroReservado;
            // The numbering, prefix and number come from the candidate, not from the row, and the
            // numbering is taken as current without being loaded.
            objResultado.IdResolucion = objCandidato.IdResolucion;
            objResultado.Prefijo = (objCandidato.Prefijo ?? "").Trim();
            objResultado.Numero = objCandidato.NumeroRepesca.Value;
            objResultado.Documento = objResultado.Prefijo + objResultado.Numero.ToString(CultureInfo.InvariantCulture);
            objResultado.Vigente = true;
            objResultado.Clase = ClaseDeLaFila(objReserva);
            return true;
        }

        private List<ReservaFacturaVenta> CargarTenedores(ReservaFacturaVenta objReserva, ResultadoConfirmacionNumero objContexto)
        {
            List<ReservaFacturaVenta> lstTenedores = new List<ReservaFacturaVenta>();
            try
            {
                // Loads the rows that hold the same number under this numbering, passing this
                // row's Id.
                lstTenedores = _repositorioBorradores.ObtenerTenedoresDelNumero(IdResolucionBorrador, objContexto.IdResolucion, objContexto.Prefijo, objContexto.Numero, objReserva.Id);
                NumeroLibre objLibre = _servicioNumeracion.ObtenerNumeroLibre(objContexto.IdResolucion, objContexto.Numero);

                // If the free-number entry names an origin row that is neither this row nor
                // already in the list, and that row still exists, it is added as one more possible
                // holder.
                if (objLibre != null
                    && objLibre.IdFacturaVentaOrigen.HasValue
                    && objLibre.IdFacturaVentaOrigen.Value != objReserva.Id
                    && !lstTenedores.Exists(t => t.Id == objLibre.IdFacturaVentaOrigen.Value))
                {
                    ReservaFacturaVenta objOrigen = _repositorioBorradores.ObtenerEstadoReserva(objLibre.IdFacturaVentaOrigen.Value);
                    if (objOrigen != null)
                    {
                        lstTenedores.Add(objOrigen);
                    }
                }
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("ERROR", "ConfirmacionNumero (repesca): no se pudieron leer los tenedores de " + objContexto.Documento + ": " + ex);
                // A failure returns null rather than an empty list. DecidirTenedorDelAceptado
                // turns null into doubt, whereas an empty list means that no draft can own the
                // accepted document.
                return null;
            }

            return lstTenedores;
        }

        private DecisionTomada ConsultarRepesca(ResultadoConfirmacionNumero objContexto, string strJsonEnviado, List<ReservaFacturaVenta> lstTenedores, int intRaiz, string strMensaje, IProgresoReporter reporter, bool borradorFueraDeLaVentanaDeLogs)
        {
            // Repesca makes exactly one /logs call with a 5000 ms timeout. It does not retry and
            // does not re-read the row through Decidir.
            DecisionTomada objTomada = new DecisionTomada { Intentos = 1 };

            reporter.ReportarProgreso(-1, strMensaje, TextosConfirmacionNumero.DetalleIntento(1, null));
            objTomada.UltimaRespuesta = ConsultaLogsSoenac.ConsultarLogsSoenac(objContexto.Prefijo, objContexto.Numero, strJsonEnviado, 5000);
            objTomada.Milisegundos = objTomada.UltimaRespuesta.Milisegundos;
            objTomada.AlgunaConsultaRespondio = objTomada.UltimaRespuesta.HuboRespuestaLegible;
            reporter.ReportarProgreso(-1, strMensaje, TextosConfirmacionNumero.DetalleIntento(1, objTomada.UltimaRespuesta));

            switch (objTomada.UltimaRespuesta.Estado)
            {
                case EstadoLogs.AceptadoPropio:
                    objTomada.Decision = new DecisionConfirmacion
                    {
                        Accion = AccionConfirmacion.Promover,
                        Motivo = "la DIAN tiene aceptado este mismo documento (repesca)"
                    };
                    break;

                case EstadoLogs.AceptadoAjeno:
                    // The accepted document could not be compared, so the decision stays in doubt.
                    // RepescaCuentaIntento counts this case as an attempt.
                    if (objTomada.UltimaRespuesta.AceptadoNoComparable)
                    {
                        objTomada.Decision = new DecisionConfirmacion
                        {
                            Accion = AccionConfirmacion.DejarEnDuda,
                            Motivo = "la repesca no pudo comparar el aceptado: " + objTomada.UltimaRespuesta.Motivo
                        };
                    }
                    else
                    {
                        objTomada.Decision = DecidirTenedorDelAceptado(objContexto, objTomada.UltimaRespuesta, lstTenedores, intRaiz);
                    }
                    break;

                case EstadoLogs.SoloRechazados:
                case EstadoLogs.SinRegistro:
                    // If the row is older than the trusted window, a missing acceptance proves
                    // nothing, so it stays in doubt with FueraDeLaVentanaDeLogs set, which also
                    // counts as an attempt. Within the window the number is marked occupied.
                    if (borradorFueraDeLaVentanaDeLogs)
                    {
                        objTomada.Decision = new DecisionConfirmacion
                        {
                            Accion = AccionConfirmacion.DejarEnDuda,
                            FueraDeLaVentanaDeLogs = true,
                            Motivo = "el número figura ocupado en Bradavel y /logs no trae ningún aceptado, pero el borrador es de hace más de 30 días y /logs puede no conservar el documento (I-4): no prueba que no sea de esta venta"
                        };
                    }
                    else
                    {
                        objTomada.Decision = new DecisionConfirmacion
                        {
                            Accion = AccionConfirmacion.MarcarOcupado,
                            Motivo = "el número figura ocupado en Bradavel y /logs no trae ningún aceptado: no es de esta venta"
                        };
                    }
                    break;

                // A rejection of this same document is treated like no acceptance at all.
                case EstadoLogs.RechazadoPropio:
                    objTomada.Decision = new DecisionConfirmacion
                    {
                        Accion = AccionConfirmacion.MarcarOcupado,
                        Motivo = "el número figura ocupado en Bradavel y /logs no trae ningún aceptado: no es de esta venta"
                    };
                    break;

                // Every other state, for example EnProceso, NumeroYaProcesado, SinConexion or
                // Timeout, leaves the repesca in doubt. Of these, only NumeroYaProcesado counts as
                // an attempt.
                default:
                    objTomada.Decision = new DecisionConfirmacion
                    {
                        Accion = AccionConfirmacion.DejarEnDuda,
                        Motivo = "la repesca no pudo concluir: " + TextosConfirmacionNumero.DescribirRespuesta(objTomada.UltimaRespuesta)
                    };
                    break;
            }

            return objTomada;
        }

        private static DecisionConfirmacion DecidirTenedorDelAceptado(ResultadoConfirmacionNumero objContexto, ResultadoLogs objLogs, List<ReservaFacturaVenta> lstTenedores, int intRaiz)
        {
            // Holders that could not be read cannot be told apart, so nothing is changed.
            if (lstTenedores == null)
            {
                return new DecisionConfirmacion
                {
                    Accion = AccionConfirmacion.DejarEnDuda,
                    Motivo = "la DIAN tiene aceptado ese número con otro documento, pero no se pudieron leer los tenedores para saber de quién es"
                };
            }

            ReservaFacturaVenta objTenedor = IdentificarTenedorDelAceptado(objLogs, objContexto.Prefijo, objContexto.Numero, lstTenedores, intRaiz);
            // No draft matches the accepted document, so the number belongs to another document
            // and is marked occupied.
            if (objTenedor == null)
            {
                return new DecisionConfirmacion
                {
                    Accion = AccionConfirmacion.MarcarOcupado,
                    Motivo = "la DIAN tiene ese número con un documento que no es de esta venta ni de ningún otro borrador de Bradavel: " + objLogs.Motivo
                };
            }

            // An annulled draft that owns the accepted document is never promoted. If it belongs
            // to this sale, it is left for support with IdTenedor set; otherwise the number is
            // occupied.
            if (objTenedor.Anulado && objTenedor.IdResolucion == IdResolucionBorrador)
            {
                if (PrioridadDelTenedor(objTenedor, intRaiz) == 0)
                {
                    return new DecisionConfirmacion
                    {
                        Accion = AccionConfirmacion.DejarEnDuda,
                        IdTenedor = objTenedor.Id,
                        Motivo = "la DIAN tiene aceptado el documento del borrador ANULADO Id " + objTenedor.Id.ToString(CultureInfo.InvariantCulture) + ", de esta misma venta (soporte)"
                    };
                }

                return new DecisionConfirmacion
                {
                    Accion = AccionConfirmacion.MarcarOcupado,
                    Motivo = "la DIAN tiene ese número con el documento del borrador ANULADO Id " + objTenedor.Id.ToString(CultureInfo.InvariantCulture) + ", que es de otra venta"
                };
            }

            // Any other owner, including one already registered as an invoice, goes to
            // PromoverTenedor, and EjecutarPromoverTenedor handles that case.
            return new DecisionConfirmacion
            {
                Accion = AccionConfirmacion.PromoverTenedor,
                IdTenedor = objTenedor.Id,
                Motivo = "la DIAN tiene aceptado el documento del borrador Id " + objTenedor.Id.ToString(CultureInfo.InvariantCulture) + " (tenedor del número)"
            };
        }

        /// <summary>
        /// Busca, primero entre las filas de la misma venta, el borrador cuyo documento es el que la DIAN aceptó.
        /// </summary>
        public static ReservaFacturaVenta IdentificarTenedorDelAceptado(ResultadoLogs objLogs, string prefijo, int numero, IList<ReservaFacturaVenta> lstTenedores, int intRaiz)
        {
            // The sort works on a copy, so the caller's list keeps its order. Rows of the same
            // sale, with priority 0, are tried first. List.Sort is not stable, so rows of equal
            // priority may come out in any order.
            List<ReservaFacturaVenta> lstOrdenados = new List<ReservaFacturaVenta>(lstTenedores);
            lstOrdenados.Sort((x, y) => PrioridadDelTenedor(x, intRaiz).CompareTo(PrioridadDelTenedor(y, intRaiz)));

            // A UUID match requires both values to be non-empty after trimming and is
            // case-insensitive. Failing that, the content comparison in CoincidenciaBorradorSoenac
            // decides, and its detail text is discarded.
            string uuidAceptado = objLogs.Entrada == null ? "" : (objLogs.Entrada.uuid ?? "").Trim();

            foreach (ReservaFacturaVenta objTenedor in lstOrdenados)
            {
                string uuidTenedor = (objTenedor.Uuid ?? "").Trim();
                string strDetalle;
                bool coincide = (uuidTenedor.Length > 0 && uuidAceptado.Length > 0 && string.Equals(uuidTenedor, uuidAceptado, StringComparison.OrdinalIgnoreCase))
                    || CoincidenciaBorradorSoenac.Coincide(objLogs.Entrada, prefijo, numero, objTenedor.JsonSoenac, out strDetalle);
                if (coincide)
                {
                    return objTenedor;
                }
            }

            return null;
        }

        public static bool RepescaCuentaIntento(ResultadoLogs respuesta)
        {
            // Only two answers count toward the repesca attempt limit: number already processed,
            // and accepted but not comparable. A null answer never counts.
            return respuesta != null
                && (respuesta.Estado == EstadoLogs.NumeroYaProcesado
                    || (respuesta.Estado == EstadoLogs.AceptadoAjeno && respuesta.AceptadoNoComparable));
        }

        private static int PrioridadDelTenedor(ReservaFacturaVenta objTenedor, int intRaiz)
        {
            // Returns 0 when the holder's root equals this sale's root, otherwise 1. For example,
            // with root 40, a holder with Id 50 and origin 40 gives 0, Id 40 without origin gives
            // 0, and Id 60 without origin gives 1.
            return (objTenedor.IdFacturaVentaOrigen ?? objTenedor.Id) == intRaiz ? 0 : 1;
        }

        private void EjecutarRepesca(ResultadoConfirmacionNumero objResultado, DecisionTomada objTomada)
        {
            // The row is re-read after the network phase; if it is gone, the result stays in
            // doubt.
            ReservaFacturaVenta objReservaActual = _repositorioBorradores.ObtenerEstadoReserva(objResultado.IdBorrador);
            if (objReservaActual == null)
            {
                objResultado.Desenlace = DesenlaceNumero.EnDuda;
                objResultado.Motivo = "la fila dejó de existir mientras se consultaba";
                return;
            }

            switch (objTomada.Decision.Accion)
            {
                // A document accepted as this row's own is promoted through the same path as
                // Confirmar, as a failure that was not this register's own.
                case AccionConfirmacion.Promover:
                    EjecutarPromover(objResultado, objReservaActual, objTomada.UltimaRespuesta, false);
                    return;

                case AccionConfirmacion.PromoverTenedor:
                    EjecutarPromoverTenedor(objResultado, objReservaActual, objTomada);
                    return;

                case AccionConfirmacion.MarcarOcupado:
                    OcuparBorradorLiberado(objResultado, objTomada.Decision.Motivo);
                    return;
            }

            // IdTenedor is only set on a doubtful decision for an annulled owner of the same sale.
            // The owner is recorded and the case is left in doubt for support.
            if (objTomada.Decision.IdTenedor.HasValue)
            {
                AnotarDueno(objResultado, _repositorioBorradores.ObtenerEstadoReserva(objTomada.Decision.IdTenedor.Value), objTomada.Decision.IdTenedor.Value);
                objResultado.AceptadoDeBorradorAnulado = true;
                objResultado.Desenlace = DesenlaceNumero.EnDuda;
                objResultado.Motivo = objTomada.Decision.Motivo;
                return;
            }

            // Answers that do not count leave the repesca in doubt without touching the attempt
            // counter.
            bool cuentaIntento = RepescaCuentaIntento(objTomada.UltimaRespuesta) || objTomada.Decision.FueraDeLaVentanaDeLogs;
            if (!cuentaIntento)
            {
                objResultado.Desenlace = DesenlaceNumero.EnDuda;
                objResultado.Motivo = "la repesca no concluyó: " + TextosConfirmacionNumero.DescribirRespuesta(objTomada.UltimaRespuesta);
                return;
            }

            // The counter is kept per numbering and number. For example, the first two counted
            // failures leave the row in doubt, and the third closes it as occupied, with
            // OcupadoSinConcluir set only if the marking applied.
            int intentos = _servicioNumeracion.IncrementarIntentosRepesca(objResultado.IdResolucion, objResultado.Numero);
            if (intentos >= 3)
            {
                bool ocupado = OcuparBorradorLiberado(objResultado, "regla 90 sin concluir (repesca tras " + intentos.ToString(CultureInfo.InvariantCulture) + " intentos): " + objTomada.Decision.Motivo);
                if (ocupado)
                {
                    objResultado.OcupadoSinConcluir = true;
                }
            }
            else
            {
                objResultado.Desenlace = DesenlaceNumero.EnDuda;
            }
        }

        private void EjecutarPromoverTenedor(ResultadoConfirmacionNumero objResultado, ReservaFacturaVenta objReserva, DecisionTomada objTomada)
        {
            // raizPropia identifies this row's sale, so it can be compared with the owner's root
            // below.
            int idTenedor = objTomada.Decision.IdTenedor.GetValueOrDefault();
            int raizPropia = objReserva.IdFacturaVentaOrigen ?? objReserva.Id;

            ReservaFacturaVenta objTenedor = _repositorioBorradores.ObtenerEstadoReserva(idTenedor);
            // The owner is recorded before the existence check, so the id is reported even when
            // the row is gone; the number is then "" and the date DateTime.MinValue.
            AnotarDueno(objResultado, objTenedor, idTenedor);

            if (objTenedor == null)
            {
                objResultado.Desenlace = DesenlaceNumero.EnDuda;
                objResultado.Motivo = "el tenedor Id " + idTenedor.ToString(CultureInfo.InvariantCulture) + " ya no existe";
                return;
            }

            bool mismaVenta = (objTenedor.IdFacturaVentaOrigen ?? objTenedor.Id) == raizPropia;

            // The owner is already an invoice. If it belongs to this sale, this row is a leftover
            // copy and is discarded; otherwise this row's number is closed as occupied.
            if (objTenedor.IdResolucion != IdResolucionBorrador)
            {
                objResultado.NumeroFactura = objTenedor.Numero;
                if (mismaVenta)
                    DescartarCopiaDeRepesca(objResultado, objTenedor, raizPropia);
                else
                    OcuparBorradorLiberado(objResultado, "la DIAN tiene " + objResultado.Documento + " del borrador Id " + idTenedor.ToString(CultureInfo.InvariantCulture) + ", ya registrado como " + objTenedor.Numero + ": no es de esta venta");
                return;
            }

            // Same rule as PrepararContexto: the owner's number came from its JSON when it has no
            // reserved number, no state and no StatusCode.
            bool tenedorDesdeJson = !objTenedor.NumeroReservado.HasValue
                && string.IsNullOrEmpty(objTenedor.EstadoNumeroReservado)
                && string.IsNullOrEmpty(objTenedor.StatusCode);

            // The owner is promoted, not this row, using the owner's own JSON and as a failure
            // that was not this register's own.
            objResultado.Promocion = new PromocionBorradorService().Promover(
                idTenedor,
                objTomada.UltimaRespuesta.Entrada,
                objResultado.IdResolucion,
                objResultado.Prefijo,
                objResultado.Numero,
                objTenedor.JsonSoenac,
                false,
                tenedorDesdeJson);

            if (objResultado.Promocion.Promovido)
            {
                objResultado.Desenlace = DesenlaceNumero.Promovido;
                objResultado.NumeroFactura = objResultado.Promocion.NumeroDefinitivo;
                // The motive notes whether this row was among the copies the promotion discarded.
                objResultado.Motivo = "la DIAN tenía el documento del borrador Id " + idTenedor.ToString(CultureInfo.InvariantCulture) + ": quedó registrado como " + objResultado.Promocion.NumeroDefinitivo
                    + (objResultado.Promocion.CopiasDescartadas.Contains(objResultado.IdBorrador) ? "; esta copia quedó descartada" : "");

                // When the owner belongs to another sale, this row is also marked occupied.
                // FilaOcupada records whether that applied, while the outcome remains Promovido.
                if (!mismaVenta)
                {
                    bool ocupada = _repositorioBorradores.MarcarBorradorLiberadoComoOcupado(
                        IdResolucionBorrador,
                        objResultado.IdBorrador,
                        objResultado.IdResolucion,
                        objResultado.Numero,
                        "la DIAN tiene " + objResultado.Documento + " del borrador Id " + idTenedor.ToString(CultureInfo.InvariantCulture) + ", registrado como " + objResultado.Promocion.NumeroDefinitivo + ": no es de esta venta");
                    objResultado.FilaOcupada = ocupada;
                    LogBradavel.Escribir(ocupada ? "WARN" : "ERROR",
                        "ConfirmacionNumero (repesca): la fila Id " + objResultado.IdBorrador + (ocupada ? " quedó O" : " NO pudo pasar a O (la fila cambió)") + " tras registrar al dueño Id " + idTenedor);
                }
                return;
            }

            string motivoPromocion = objResultado.Promocion.Motivo ?? "";
            string detalleAjeno = "la DIAN tiene " + objResultado.Documento + " del borrador Id " + idTenedor.ToString(CultureInfo.InvariantCulture) + " (otra venta): no es de esta venta";

            // The owner may have been registered by someone else meanwhile. It is re-read to tell
            // that apart from other refusals.
            if (motivoPromocion == "YA_NO_ES_BORRADOR")
            {
                ReservaFacturaVenta objEnEstado = _repositorioBorradores.ObtenerEstadoReserva(idTenedor);
                if (objEnEstado != null && objEnEstado.IdResolucion != IdResolucionBorrador)
                {
                    objResultado.NumeroFactura = objEnEstado.Numero;
                    if (mismaVenta)
                        DescartarCopiaDeRepesca(objResultado, objEnEstado, raizPropia);
                    else
                        OcuparBorradorLiberado(objResultado, detalleAjeno + ", ya registrado como " + objEnEstado.Numero);
                    return;
                }
            }

            // The owner's sale already has an invoice, so the owner is marked occupied and only
            // logged. This row is then closed on its own: occupied if it belongs to another sale,
            // discarded as a copy of the invoiced row if it belongs to the same sale, or left in
            // doubt when that row cannot be found. The motive set here survives only in the doubt
            // case.
            if (motivoPromocion == "COPIA_FACTURADA")
            {
                objResultado.VentaDuplicada = true;
                OcuparTenedorDeRepesca(objResultado, objTenedor, "la DIAN tiene aceptado " + objResultado.Documento + " de este borrador y otra fila de la misma venta ya está facturada");
                objResultado.Motivo = "la DIAN tiene " + objResultado.Documento + " del borrador Id " + idTenedor.ToString(CultureInfo.InvariantCulture) + " y otra fila de esa venta ya está facturada";

                if (!mismaVenta)
                {
                    OcuparBorradorLiberado(objResultado, detalleAjeno + "; la venta del dueño ya está facturada por otra fila");
                }
                else
                {
                    int? idFacturada = _repositorioBorradores.ObtenerIdFilaFacturadaDeLaFamilia(raizPropia, IdResolucionBorrador);
                    ReservaFacturaVenta objFacturada = idFacturada.HasValue ? _repositorioBorradores.ObtenerEstadoReserva(idFacturada.Value) : null;
                    if (objFacturada != null && objFacturada.IdResolucion != IdResolucionBorrador)
                    {
                        objResultado.NumeroFactura = objFacturada.Numero;
                        DescartarCopiaDeRepesca(objResultado, objFacturada, raizPropia);
                    }
                    else
                    {
                        objResultado.Desenlace = DesenlaceNumero.EnDuda;
                    }
                }
            }
            else if (!mismaVenta)
            {
                // The owner of another sale could not be registered, but the number is still not
                // this sale's, so this row is closed as occupied.
                OcuparBorradorLiberado(objResultado, detalleAjeno + "; el dueño no se pudo registrar: " + motivoPromocion);
            }
            else
            {
                objResultado.Desenlace = DesenlaceNumero.EnDuda;
                objResultado.Motivo = "la DIAN tiene " + objResultado.Documento + " del borrador Id " + idTenedor.ToString(CultureInfo.InvariantCulture) + ", pero no se pudo registrar: " + motivoPromocion + ". " + objResultado.Promocion.Detalle;
            }
        }

        private void DescartarCopiaDeRepesca(ResultadoConfirmacionNumero objResultado, ReservaFacturaVenta objTenedor, int intRaizPropia)
        {
            // FilaEsRaiz tells whether this row is the root of its sale, which only changes the
            // wording.
            objResultado.FilaEsRaiz = objResultado.IdBorrador == intRaizPropia;
            string strVenta = "la venta de esta " + (objResultado.FilaEsRaiz ? "raíz" : "copia") + " ya está registrada como " + objTenedor.Numero
                + " (fila Id " + objTenedor.Id.ToString(CultureInfo.InvariantCulture) + ")";

            // On success, the outcome is CopiaDescartada, and each ValeDeFactura of this row is
            // stamped with the row's id and queued in ValesPorRestituir. A failure to read them is
            // only a warning and keeps the discard.
            if (_repositorioBorradores.DescartarCopia(IdResolucionBorrador, objResultado.IdBorrador, objTenedor.Id, objTenedor.Numero, intRaizPropia))
            {
                objResultado.Desenlace = DesenlaceNumero.CopiaDescartada;
                objResultado.Motivo = strVenta + ": la copia quedó descartada";
                try
                {
                    foreach (ValeDeFactura objVale in _repositorioBorradores.ObtenerValesDeLaFactura(objResultado.IdBorrador))
                    {
                        objVale.IdFactura = objResultado.IdBorrador;
                        objResultado.ValesPorRestituir.Add(objVale);
                    }
                }
                catch (Exception ex)
                {
                    LogBradavel.Escribir("WARN", "ConfirmacionNumero (repesca): no se pudieron leer los vales de la copia descartada Id " + objResultado.IdBorrador + ": " + ex.Message);
                }
                return;
            }

            // The discard did not apply, so the fresh row decides the result. Registered as an
            // invoice too means two accepted documents for one sale: doubt with an ERROR log.
            // State "F" counts as already discarded. Anything else stays in doubt.
            ReservaFacturaVenta objActual = _repositorioBorradores.ObtenerEstadoReserva(objResultado.IdBorrador);
            if (objActual != null && objActual.IdResolucion != IdResolucionBorrador)
            {
                objResultado.VentaDuplicada = true;
                objResultado.Desenlace = DesenlaceNumero.EnDuda;
                objResultado.Motivo = strVenta + " y esta copia también quedó registrada como " + objActual.Numero + ": dos documentos aceptados por una venta";
                LogBradavel.Escribir("ERROR", "ConfirmacionNumero (repesca): " + objResultado.Motivo + " (Id " + objResultado.IdBorrador + ")");
            }
            else if (objActual != null && EstadoReservaFactura.Normalizar(objActual.EstadoNumeroReservado) == "F")
            {
                objResultado.Desenlace = DesenlaceNumero.CopiaDescartada;
                objResultado.Motivo = strVenta + ": la copia ya estaba descartada";
            }
            else
            {
                objResultado.Desenlace = DesenlaceNumero.EnDuda;
                objResultado.Motivo = strVenta + ", pero la copia no se pudo descartar (la fila cambió)";
            }
        }

        private static void AnotarDueno(ResultadoConfirmacionNumero objResultado, ReservaFacturaVenta objTenedor, int intIdTenedor)
        {
            // A missing owner still leaves its id, with an empty number and DateTime.MinValue as
            // the date.
            objResultado.IdDueno = intIdTenedor;
            objResultado.NumeroBorradorDueno = objTenedor == null ? "" : objTenedor.Numero;
            objResultado.FechaDueno = objTenedor == null ? DateTime.MinValue : objTenedor.FechaInserto;
        }

        private void OcuparTenedorDeRepesca(ResultadoConfirmacionNumero objResultado, ReservaFacturaVenta objTenedor, string strDetalle)
        {
            bool ocupado;
            // The owner is marked occupied in a way that depends on its state: through the
            // numbering with origin "B" when it holds a reserved number, with "J" when its number
            // came from its JSON, and as a released draft otherwise. The result is only logged and
            // never changes objResultado.
            if (objTenedor.NumeroReservado.HasValue)
                ocupado = _servicioNumeracion.MarcarNumeroOcupado(objTenedor.Id, objResultado.IdResolucion, objResultado.Numero, "B", strDetalle, false);
            else if (string.IsNullOrEmpty(objTenedor.EstadoNumeroReservado) && string.IsNullOrEmpty(objTenedor.StatusCode))
                ocupado = _servicioNumeracion.MarcarNumeroOcupado(objTenedor.Id, objResultado.IdResolucion, objResultado.Numero, "J", strDetalle, true);
            else
                ocupado = _repositorioBorradores.MarcarBorradorLiberadoComoOcupado(IdResolucionBorrador, objTenedor.Id, objResultado.IdResolucion, objResultado.Numero, strDetalle);

            LogBradavel.Escribir(ocupado ? "WARN" : "ERROR",
                "ConfirmacionNumero (repesca): tenedor Id " + objTenedor.Id + (ocupado ? " marcado O: " : " NO se pudo marcar O (la fila cambió): ") + strDetalle);
        }

        private bool OcuparBorradorLiberado(ResultadoConfirmacionNumero objResultado, string strDetalle)
        {
            // Returns whether the marking applied. On false, DesenlaceSiLaFilaCambio sets the
            // outcome from the re-read row, and callers such as EjecutarRepesca use the returned
            // value.
            bool ocupado = _repositorioBorradores.MarcarBorradorLiberadoComoOcupado(IdResolucionBorrador, objResultado.IdBorrador, objResultado.IdResolucion, objResultado.Numero, strDetalle);
            if (ocupado)
            {
                objResultado.Desenlace = DesenlaceNumero.Ocupado;
                objResultado.Motivo = strDetalle;
            }
            else
            {
                DesenlaceSiLaFilaCambio(objResultado, "la fila cambió antes de poder cerrar la repesca (" + strDetalle + ")");
            }

            return ocupado;
        }
    }
}
