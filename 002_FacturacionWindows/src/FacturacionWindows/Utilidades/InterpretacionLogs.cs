/*
 * Turns a /logs result and the reservation's context into a DecisionConfirmacion made of an
 * action, an optional wait and a readable reason. Decidir first applies guards in order: no
 * result, HTTP 429, then a row in state R still inside the in-flight window. It then switches on
 * the logs state. The two "nothing accepted" states go to DecidirSinAceptado. That method frees
 * the number once the seconds since the end of the POST reach the class's minimum age, waits if
 * the rest fits in the deadline, and otherwise leaves it in doubt. Timing values come from
 * ReglasConfirmacionNumero.
 */
using FacturacionWindows.Models;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Qué hacer a partir de la respuesta de /logs, en la confirmación por número reservado.
    /// </summary>
    public class DecisionConfirmacion
    {
        public AccionConfirmacion Accion { get; set; }
        public int? IdTenedor { get; set; }
        /// <summary>
        /// The minimum age in seconds that applied to the decision; 0 when the result comes from
        /// Decision or from RechazadoPropio.
        /// </summary>
        public int SegundosTrasPost { get; set; }
        /// <summary>
        /// Seconds still missing for the minimum age; only set by the waiting and in-doubt outcomes
        /// of DecidirSinAceptado.
        /// </summary>
        public int SegundosDeEspera { get; set; }
        public string Motivo { get; set; }
        /// <summary>
        /// True only when the number is freed even though the draft is older than the logs
        /// confidence window.
        /// </summary>
        public bool FueraDeLaVentanaDeLogs { get; set; }
    }

    public static class InterpretacionLogs
    {
        /// <summary>
        /// With 2, an unrecognised logs state is retried after 0 or 1 earlier consecutive failures;
        /// the second failure in a row leaves the number in doubt.
        /// </summary>
        public const int CONSULTAS_FALLIDAS_SEGUIDAS_PARA_DESISTIR = 2;

        /// <summary>
        /// Same tag written into the reason of the out-of-window release in DecidirSinAceptado.
        /// </summary>
        public const string MARCA_FUERA_DE_LA_VENTANA_DE_LOGS = "(I-4)";

        public static DecisionConfirmacion Decidir(ResultadoLogs logs, string estadoFila, ClaseFallaEnvio clase,
            int segundosDesdeFinDelPost, int minutosDesdeInserto, int segundosRestantesDelPlazo,
            int consultasFallidasSeguidas, bool borradorFueraDeLaVentanaDeLogs = false)
        {
            string estado = EstadoReservaFactura.Normalizar(estadoFila);
            if (logs == null) return Decision(AccionConfirmacion.DejarEnDuda, "sin resultado de /logs");
            // Checked before the logs state, so a rate-limited reply stays in doubt whatever
            // Estado says.
            if (logs.CodigoHttp == 429)
                return Decision(AccionConfirmacion.DejarEnDuda, "Soenac limitó las consultas. Se conserva la reserva para revisarla más tarde.");
            // Example: with the in-flight window at 30 minutes, a row in state R inserted 30
            // minutes ago stays in doubt, while one from 31 minutes ago goes on to the switch.
            if (estado == "R" && minutosDesdeInserto <= ReglasConfirmacionNumero.MinutosEnVueloVigente)
                return Decision(AccionConfirmacion.DejarEnDuda, $"el documento puede estar enviándose (menos de {ReglasConfirmacionNumero.MinutosEnVueloVigente} minutos)");

            switch (logs.Estado)
            {
                case EstadoLogs.AceptadoPropio:
                    return Decision(AccionConfirmacion.Promover, "la DIAN tiene aceptado este mismo documento");
                case EstadoLogs.AceptadoAjeno:
                    // An accepted entry that could not be compared is never taken as proof that
                    // another document holds the number.
                    if (logs.AceptadoNoComparable)
                        return Decision(AccionConfirmacion.DejarEnDuda,
                            "la DIAN tiene aceptado ese número, pero la entrada no se pudo comparar con este documento: " + logs.Motivo);
                    // When the last send was reported as in process, another document in /logs is
                    // not enough to mark the number taken.
                    if (clase == ClaseFallaEnvio.EnProceso)
                        return Decision(AccionConfirmacion.DejarEnDuda,
                            "la DIAN dijo que tenía ESTE documento en validación y " +
                            "/logs trae otro con ese número (" + logs.Motivo + "): no se ocupa sin más evidencia");
                    return Decision(AccionConfirmacion.MarcarOcupado, "la DIAN tiene ese número con otro documento: " + logs.Motivo);
                case EstadoLogs.RechazadoPropio:
                    // A rejection of this same send frees the number with no waiting.
                    return new DecisionConfirmacion { Accion = AccionConfirmacion.MarcarLibre, SegundosTrasPost = 0, Motivo = logs.Motivo };
                case EstadoLogs.SoloRechazados:
                case EstadoLogs.SinRegistro:
                    return DecidirSinAceptado(logs, estado, clase, segundosDesdeFinDelPost, segundosRestantesDelPlazo,
                        borradorFueraDeLaVentanaDeLogs);
                case EstadoLogs.NumeroYaProcesado:
                    return Decision(AccionConfirmacion.DejarEnDuda,
                        $"{logs.Motivo}: el número no se libera; lo decide el árbitro de la regla 90");
                case EstadoLogs.EnProceso:
                    return Decision(AccionConfirmacion.DejarEnDuda,
                        $"{logs.Motivo}: el número no se libera ni se ocupa; se vuelve a consultar en los próximos envíos");
                case EstadoLogs.Pendiente:
                    // Retries only if at least 5 seconds remain; with 4 seconds left the result is
                    // in doubt.
                    if (segundosRestantesDelPlazo >= ReglasConfirmacionNumero.SEGUNDOS_ENTRE_CONSULTAS)
                        return Decision(AccionConfirmacion.Reintentar, $"la DIAN respondió sin un estado concluyente ({logs.Motivo}); se vuelve a consultar");
                    return Decision(AccionConfirmacion.DejarEnDuda,
                        $"la DIAN respondió sin un estado concluyente ({logs.Motivo}): el número no se libera ni se ocupa");
                default:
                    // Covers every other logs state, such as failed queries. Example: 1 earlier
                    // failure and 10 seconds left gives Reintentar, while 2 failures or 4 seconds
                    // left gives DejarEnDuda.
                    if (consultasFallidasSeguidas < CONSULTAS_FALLIDAS_SEGUIDAS_PARA_DESISTIR
                        && segundosRestantesDelPlazo >= ReglasConfirmacionNumero.SEGUNDOS_ENTRE_CONSULTAS)
                        return Decision(AccionConfirmacion.Reintentar, $"no se pudo consultar: {logs.Motivo}");
                    return Decision(AccionConfirmacion.DejarEnDuda, $"no se pudo consultar: {logs.Motivo}");
            }
        }

        private static DecisionConfirmacion DecidirSinAceptado(ResultadoLogs logs, string estadoNormalizado, ClaseFallaEnvio clase,
            int segundosDesdeFinDelPost, int segundosRestantesDelPlazo, bool borradorFueraDeLaVentanaDeLogs)
        {
            // The in-process and regla 90 classes stay in doubt here no matter how much time has
            // passed.
            if (ReglasConfirmacionNumero.NuncaLiberaPorTiempo(clase))
                return new DecisionConfirmacion
                {
                    Accion = AccionConfirmacion.DejarEnDuda,
                    Motivo = "el envío quedó " + (clase == ClaseFallaEnvio.EnProceso ? "En Proceso en la DIAN" : "como número ya procesado (regla 90)") +
                        " y /logs no trae ni el aceptado ni el rechazo de este envío: no se libera por tiempo" };

            // The minimum age applies only to rows in state D; any other state uses 0 and is freed
            // at once on this path.
            int edadMinima = estadoNormalizado == "D"
                ? ReglasConfirmacionNumero.EdadMinimaSegundos(clase) : 0;
            string prefijo = logs.Estado == EstadoLogs.SinRegistro
                ? "/logs no tiene registro del documento"
                : "/logs solo tiene entradas no aceptadas que no son de este envío";
            if (segundosDesdeFinDelPost >= edadMinima)
            {
                // Freed anyway, with FueraDeLaVentanaDeLogs set so the caller can tell that /logs
                // was not conclusive.
                if (borradorFueraDeLaVentanaDeLogs)
                    return new DecisionConfirmacion { Accion = AccionConfirmacion.MarcarLibre, SegundosTrasPost = edadMinima,
                        FueraDeLaVentanaDeLogs = true,
                        Motivo = prefijo + ", pero el borrador es de hace más de " + ReglasConfirmacionNumero.DIAS_CONFIANZA_LOGS +
                            " días y /logs puede no conservar el documento: no prueba que no haya llegado (I-4); se libera como siempre y, " +
                            "si la DIAN lo tenía, lo ataja la regla 90" };
                return new DecisionConfirmacion { Accion = AccionConfirmacion.MarcarLibre, SegundosTrasPost = edadMinima,
                    Motivo = prefijo + $" y ya pasó la edad mínima de {edadMinima} s" };
            }

            // Example: a minimum age of 180 s with 150 s elapsed leaves falta 30; with 30 s of
            // deadline left the action is to wait 30 s, and with 29 s it stays in doubt.
            int falta = edadMinima - segundosDesdeFinDelPost;
            if (falta <= segundosRestantesDelPlazo)
                return new DecisionConfirmacion { Accion = AccionConfirmacion.EsperarEdadMinima, SegundosTrasPost = edadMinima,
                    SegundosDeEspera = falta,
                    Motivo = prefijo + $"; faltan {falta} s para la edad mínima de {edadMinima} s" };
            return new DecisionConfirmacion { Accion = AccionConfirmacion.DejarEnDuda, SegundosTrasPost = edadMinima, SegundosDeEspera = falta,
                Motivo = prefijo + $", pero faltan {falta} s para la edad mínima de {edadMinima} s y no caben en el plazo" };
        }

        /// <summary>
        /// Builds results that carry only an action and a reason, leaving the timing fields at 0.
        /// </summary>
        private static DecisionConfirmacion Decision(AccionConfirmacion accion, string motivo)
            => new DecisionConfirmacion { Accion = accion, Motivo = motivo };
    }
}
