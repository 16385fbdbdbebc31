/*
 * Builds the Spanish messages shown while Bradavel checks whether an electronic invoice number
 * reached the DIAN: the F6 confirm-and-resend flow, plus the pending-invoice cases reached through
 * other keys, with F9 told apart by EsTeclaF9. Each method assembles one message from its
 * arguments. The inputs are a document label, a ResultadoLogs from the last log query or a
 * ResultadoConfirmacionNumero summarising the check. Where a query failed, the methods classify it
 * with ClasesFallaEnvio.CategoriaDeLogs and use that one category for both the cause sentence and
 * the next-step sentence, so the two never disagree. Shared helpers from the same partial class
 * supply the borrador naming, the key-specific phrases and the support closings.
 */
using FacturacionWindows.Models;
using System;
using System.Globalization;

namespace FacturacionWindows.Utilidades
{
    public static partial class TextosConfirmacionNumero
    {
        /// <summary>
        /// Message for a pending invoice whose follow-up query to the DIAN failed. The next step
        /// depends on the failure category. The middle sentence depends on the key: "F6" says the
        /// invoice is voided in Bradavel but may still be valid at the DIAN, an F9 key says it is
        /// not voided yet, and any other key says no copy was opened.
        /// </summary>
        public static string PendienteSinConsulta(
            string documento, ResultadoLogs logs, string tecla)
        {
            // Computed once and reused for the switch and for the NoDisponible check below, so the
            // cause and the advice come from the same classification.
            CategoriaFallaServidor? categoria = ClasesFallaEnvio.CategoriaDeLogs(logs);
            string siguientePasoCaido;
            switch (categoria)
            {
                case CategoriaFallaServidor.SinConexion:
                    siguientePasoCaido = "Cuando vuelva la conexión, use " + tecla + " de nuevo.";
                    break;
                case CategoriaFallaServidor.Rechazo:
                    // A rejection needs support before a retry, so this is the only branch that
                    // asks for a photo outright.
                    siguientePasoCaido = "Cuando soporte lo resuelva, use " + tecla +
                        " de nuevo.\n\nEnvíe una foto de este mensaje a soporte.";
                    break;
                case CategoriaFallaServidor.FallaLocal:
                    siguientePasoCaido = "Inténtelo de nuevo en unos minutos con " + tecla +
                        ". Si el error se repite, envíe una foto de este mensaje a soporte.";
                    break;
                // Covers a null category, NoDisponible and any other value: a plain retry later,
                // with no request to contact support.
                default:
                    siguientePasoCaido = "Inténtelo de nuevo en unos minutos con " + tecla + ".";
                    break;
            }
            // The "not your internet" sentence is added only when the category is exactly
            // NoDisponible. A null category compares as not equal, so nothing is appended.
            return "No se pudo consultar a la DIAN en qué quedó el último envío de la factura " +
                documento + ": " + CausaDeLaConsultaFallida(logs) + "." +
                (categoria != CategoriaFallaServidor.NoDisponible ? ""
                    : " No es un problema de su internet.") +
                " Como ese envío no terminó, la DIAN puede tener la factura" +
                (tecla == "F6"
                    ? ". Aunque está anulada en Bradavel, la DIAN podría tenerla vigente."
                    : EsTeclaF9(tecla) ? ", así que todavía no se anula." : ", así que no se abrió la copia.") +
                " No la facture de nuevo mientras tanto.\n\n" +
                siguientePasoCaido;
        }

        /// <summary>
        /// The flag chooses between two cases. When numeroIlegible is true, the number could not be
        /// parsed, so no query was possible. Otherwise the DIAN holds a document under this number
        /// that could not be matched to this invoice. Both texts end by sending the user to
        /// support.
        /// </summary>
        public static string PendienteSinConfirmar(string documento, string tecla, bool numeroIlegible)
        {
            if (numeroIlegible)
            {
                return "El número de la factura " + documento + " no se pudo leer como número electrónico, " +
                    "así que no se pudo consultar a la DIAN en qué quedó su último envío. " +
                    FraseDeLaTecla(tecla, "Todavía no se puede anular.",
                        "No se abrió la copia.") +
                    " Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
            }
            return "La DIAN tiene un documento con el número " + documento + ", pero no se pudo comprobar " +
                "si es esta factura. " +
                FraseDeLaTecla(tecla, "Todavía no se puede anular.",
                    "No se abrió la copia, para no facturar la misma venta dos veces.") +
                " No la facture de nuevo: contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// The retry time is supplied by the caller and printed as a 24-hour time with CulturaCO;
        /// for example 14:05:09 prints as "14:05:09", not as a 12-hour time.
        /// </summary>
        public static string PendienteRecienEnviada(string documento, DateTime horaDesde, string tecla)
        {
            return "El servidor de facturación electrónica no muestra un registro de la factura " + documento +
                ". Su último envío fue reciente y su estado aún no se ha confirmado. " +
                FraseDeLaTecla(tecla, "Todavía no se anula.", "No se abrió la copia.") +
                "\n\nInténtelo de nuevo con " + tecla + " a partir de las " +
                horaDesde.ToString("HH:mm:ss", CulturaCO) + ".";
        }

        /// <summary>
        /// porOtroEquipo separates two cases: another workstation registered the acceptance in the
        /// meantime, or this run has just registered it. Either way the void can still go ahead,
        /// but only through an electronic credit note.
        /// </summary>
        public static string F9PendienteYaAceptada(string documento, bool porOtroEquipo)
        {
            return (porOtroEquipo
                    ? "La factura " + documento + " ya aparece aceptada por la DIAN y registrada en Bradavel: " +
                        "la registró otro equipo mientras tanto."
                    : "La DIAN ya había aceptado la factura " + documento + ": Bradavel acaba de registrarla " +
                        "como aceptada.") +
                "\n\nSi continúa con la anulación, se hará con nota crédito electrónica ante la DIAN.";
        }

        /// <summary>
        /// Same two openings as the F9 variant, but here the flow stops: the sale is already
        /// invoiced, so no copy is opened.
        /// </summary>
        public static string F8PendienteYaAceptada(string documento, bool porOtroEquipo)
        {
            return (porOtroEquipo
                    ? "La factura " + documento + " ya aparece aceptada por la DIAN y registrada en Bradavel: " +
                        "la registró otro equipo mientras tanto."
                    : "La DIAN ya había aceptado la factura " + documento + ": Bradavel acaba de registrarla como " +
                        "aceptada.") +
                " Esta venta ya está facturada, así que no se abrió la copia. No la facture de nuevo.";
        }

        /// <summary>
        /// The day count is Entero(PRESUPUESTO_RANGOS_PREGUNTA_LIBRES_F7), the same value
        /// QuePasoBorradorFueraDeLaVentanaDeLogs prints, so both messages state the same retention
        /// window for the e-invoicing server's records.
        /// </summary>
        public static string PendienteFueraDeLaVentana(string documento, DateTime fechaEnvio, string tecla)
        {
            return "La DIAN no muestra registro de la factura " + documento +
                ", pero su último envío fue el " + fechaEnvio.ToString(FORMATO_DIA_BORRADOR_OTRO_ANIO, CulturaCO) +
                " y el servidor de facturación electrónica puede no conservar envíos de hace más de " + Entero(PRESUPUESTO_RANGOS_PREGUNTA_LIBRES_F7) + " días, " +
                "así que no se puede comprobar si la DIAN la tiene. " +
                FraseDeLaTecla(tecla, "Todavía no se puede anular.",
                    "No se abrió la copia, para no facturar la misma venta dos veces.") +
                " No la facture de nuevo: contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// The DIAN accepted an invoice that Bradavel has marked as voided. Bradavel records the
        /// acceptance, but the void at the DIAN still needs a credit note, so the user is told not
        /// to re-invoice or void it again.
        /// </summary>
        public static string PendienteAnuladaAceptada(string documento)
        {
            return "La DIAN aceptó la factura " + documento + ", pero en Bradavel esta factura está ANULADA. Bradavel registró la aceptación: " +
                "la DIAN la tiene vigente y, para anularla allá, hace falta una nota crédito electrónica, que Bradavel no hace sola.\n\n" +
                "No la facture de nuevo ni la vuelva a anular: contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Returns an extra sentence about the follow-up log query made after a failed F6 send, or
        /// "" when that sentence would add nothing. Rechazo and FallaLocal always produce text. For
        /// other categories, text appears only when the query's reached/not-reached outcome differs
        /// from the send's outcome and the categories differ.
        /// </summary>
        public static string CausaLogsTrasFallaF6(
            ResultadoLogs respuesta, string documento,
            CategoriaFallaServidor? categoriaDelEnvio = null, int codigoHttpEnvio = 0)
        {
            CategoriaFallaServidor? categoria = ClasesFallaEnvio.CategoriaDeLogs(respuesta);
            // Shared ending for every non-empty result.
            string final = ", así que no se pudo confirmar si el documento " + documento + " llegó.";
            if (categoria == CategoriaFallaServidor.Rechazo)
            {
                // The HTTP code is formatted with the invariant culture, so it prints as plain
                // digits such as "401" whatever the machine's locale.
                return "Después, al consultar a la DIAN, " + FraseRespuestaIlegible(respuesta.CodigoHttp) +
                    " (HTTP " + respuesta.CodigoHttp.ToString(CultureInfo.InvariantCulture) + ")" + final;
            }
            if (categoria == CategoriaFallaServidor.FallaLocal)
            {
                return "Después, " + FraseRespuestaIlegible(respuesta.CodigoHttp) + final;
            }
            bool? consultaRespondio = ServidorRespondioEnLaConsulta(respuesta);
            // Example with a send that got no HTTP code (codigoHttpEnvio 0, read as "not
            // reached"). If the query came back SinConexion, consultaRespondio is false, which
            // equals 0 > 0, so the result is "" because it would only repeat the send's failure.
            // If the query instead returned a readable-error state with a non-Rechazo HTTP code,
            // the value is true, it differs, and the HTTP sentence is returned.
            bool sinNadaQueAgregar = !categoriaDelEnvio.HasValue || !consultaRespondio.HasValue ||
                consultaRespondio.Value == (codigoHttpEnvio > 0) || categoria == categoriaDelEnvio;
            if (sinNadaQueAgregar)
            {
                return "";
            }
            // Reaching this line means sinNadaQueAgregar is false, so consultaRespondio has a
            // value and .Value does not throw.
            if (!consultaRespondio.Value)
            {
                return "Después, al consultar a la DIAN, no hubo conexión con el servidor de facturación " +
                    "electrónica" + final;
            }
            // The query reached the server even though the send did not. The "not your internet"
            // remark is added only for NoDisponible.
            return "Después, al consultar a la DIAN, " + FraseRespuestaIlegible(respuesta.CodigoHttp) +
                " (HTTP " + respuesta.CodigoHttp.ToString(CultureInfo.InvariantCulture) + ")" + final +
                (categoria == CategoriaFallaServidor.NoDisponible
                    ? " No es un problema de su internet." : "");
        }

        /// <summary>
        /// Chooses the closing retry phrase by whether the server was reached at any point. Because
        /// &amp;&amp; binds tighter than ||, a readable response on a non-null respuesta counts by
        /// itself. Otherwise the query's three-state answer is used, and when that is null, whether
        /// the send got an HTTP code. Example: a null respuesta with codigoHttpEnvio 0 gives false
        /// and FRASE_F6_PENDIENTE_REINTENTAR.
        /// </summary>
        public static string ColaF6SinComunicacion(int codigoHttpEnvio, ResultadoLogs respuesta)
        {
            bool hayComunicacion = respuesta != null && respuesta.HuboRespuestaLegible ||
                (ServidorRespondioEnLaConsulta(respuesta) ?? codigoHttpEnvio > 0);
            return hayComunicacion
                ? FRASE_F6_PENDIENTE_REINTENTAR_SERVIDOR
                : FRASE_F6_PENDIENTE_REINTENTAR;
        }

        /// <summary>
        /// Three-state answer. null means unknown: no response object, or a state that settles
        /// nothing. false means SinConexion. true is returned only for a readable-error state with
        /// a positive HTTP code whose category is not Rechazo. Every other state stays null rather
        /// than guessing.
        /// </summary>
        static bool? ServidorRespondioEnLaConsulta(ResultadoLogs respuesta)
        {
            if (respuesta == null)
            {
                return null;
            }
            if (respuesta.Estado == EstadoLogs.SinConexion)
            {
                return false;
            }
            if (respuesta.Estado == EstadoLogs.RespuestaIlegible && respuesta.CodigoHttp > 0 &&
                ClasesFallaEnvio.CategoriaDeHttp(respuesta.CodigoHttp) !=
                CategoriaFallaServidor.Rechazo)
            {
                return true;
            }
            return null;
        }

        /// <summary>
        /// Only a null cierre gives the base text alone; any other value is appended after a blank
        /// line.
        /// </summary>
        public static string F6BorradorAnuladoSinNumeroConCierre(string cierre)
        {
            return cierre == null
                ? F6BorradorAnuladoSinNumero
                : F6BorradorAnuladoSinNumero + "\n\n" + cierre;
        }

        /// <summary>
        /// The DIAN has accepted this sale's document, but its borrador is voided in Bradavel, so
        /// Bradavel will not register it on its own and support must step in.
        /// </summary>
        public static string F6PendienteDeRegistrarAnulado(string numeroBorrador, DateTime fechaBorrador)
        {
            string borrador = NombrarBorrador(numeroBorrador, fechaBorrador);
            return "La DIAN ya tiene aceptado el documento de esta venta (el borrador " + borrador + ", ANULADO en Bradavel). " +
                "Como este borrador está anulado, Bradavel no lo registra por su cuenta. No facture esta venta de nuevo: " +
                "contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// The number is taken at the DIAN, possibly by this sale's own earlier attempt. Because
        /// that attempt's borrador is voided, Bradavel will not re-check it by itself.
        /// </summary>
        public static string F6LibreOcupadoDeAnulado(
            string documento, string numeroBorrador, DateTime fechaBorrador)
        {
            string borrador = NombrarBorrador(numeroBorrador, fechaBorrador);
            return "La DIAN tiene un documento con el número " + documento +
                " del intento anterior de esta venta (el borrador " + borrador + ", ANULADO en Bradavel) y puede ser el de " +
                "esta misma venta. Como este borrador está anulado, Bradavel no lo vuelve a revisar por su cuenta.\n\n" +
                "No facture esta venta de nuevo: contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Only null selects the default suggestion to use F8. Any other value replaces that
        /// suggestion after a blank line.
        /// </summary>
        public static string F6BorradorSinNumeracion(string cierreEnLugarDelF8 = null)
        {
            return "Este borrador no guarda la numeración electrónica con que se intentó enviar, " +
                "así que no hay un número que confirmar." +
                (cierreEnLugarDelF8 == null
                    ? " Para facturar la venta use F8 Reutilizar."
                    : "\n\n" + cierreEnLugarDelF8);
        }

        /// <summary>
        /// Progress text shown while the pre-check asks the DIAN whether the document is already
        /// accepted.
        /// </summary>
        public static string F6Prechequeo(string documento)
        {
            return "Consultando a la DIAN si el documento " + documento + " ya está aceptado...";
        }

        public static string F6Enviando(string documento)
        {
            return "Enviando el documento " + documento + " a la DIAN...";
        }

        /// <summary>
        /// Progress text that names the borrador, built from its number and date by
        /// NombrarBorrador.
        /// </summary>
        public static string MensajeConsultaF6(string documento, string numeroBorrador,
            DateTime fechaBorrador)
        {
            string borrador = NombrarBorrador(numeroBorrador, fechaBorrador);
            return "Consultando si el documento " + documento + " (borrador " + borrador +
                ") llegó a la DIAN...";
        }

        /// <summary>
        /// Null arguments are treated as empty strings and both values are trimmed before they are
        /// quoted. The text states that nothing was sent.
        /// </summary>
        public static string F6NumeroIlegible(string numeroFactura, string prefijo)
        {
            return "El número de la factura " + (numeroFactura ?? "").Trim() +
                " no se pudo leer como número electrónico de la numeración con prefijo '" + (prefijo ?? "").Trim() +
                "'. No se envió nada. Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// The cases are checked in order: voided borrador, then the regla-90 validation case, then
        /// a failed latest query (any non-null category), then the plain in-validation text. Hours
        /// are whole hours from integer division: 2879 minutes gives 47, which still promises
        /// automatic registration, while 2880 gives 48 and drops that promise.
        /// </summary>
        public static string F6EnProceso(ResultadoConfirmacionNumero c, bool borradorAnulado = false)
        {
            if (borradorAnulado)
            {
                return EnProcesoDeAnulado(c, "No facture esta venta de nuevo mientras tanto.",
                    " Use F6 sobre este borrador más tarde para ver en qué quedó: si la DIAN lo aceptó, Bradavel se lo dirá y deberá enviar una foto de ese mensaje a soporte.",
                    "F6");
            }
            if (c.EnValidacionTrasRegla90)
            {
                return F6Regla90EnValidacion(c);
            }
            if (ClasesFallaEnvio.CategoriaDeLogs(c.UltimaRespuesta) != null)
            {
                return EnProcesoConConsultaCaida(c, "No lo vuelva a enviar ni reutilice el borrador.", "F6");
            }
            int horas = c.MinutosDesdeInserto / 60;
            return "La DIAN recibió el documento " + c.Documento + " y todavía lo está validando " +
                "(estado 'En proceso'). No lo vuelva a enviar ni reutilice el borrador" +
                (horas >= 48
                    ? ". "
                    : ": cuando la DIAN termine, Bradavel lo registrará solo en los próximos envíos o cuando vuelva a usar F6 sobre este documento. ") +
                CierreSoporteEnValidacion(horas, false);
        }

        /// <summary>
        /// Shared by the F6 and voided-borrador paths when the last query failed. The support
        /// closing is left out when CategoriaDeLaCausa(c) is Rechazo. That is a different call from
        /// the CategoriaDeLogs result used for the "not your internet" remark.
        /// </summary>
        static string EnProcesoConConsultaCaida(ResultadoConfirmacionNumero c, string queNoHacer, string tecla,
            bool borradorAnulado = false)
        {
            int horas = c.MinutosDesdeInserto / 60;
            CategoriaFallaServidor? categoria = ClasesFallaEnvio.CategoriaDeLogs(c.UltimaRespuesta);
            return "Según la última respuesta de la DIAN, estaba validando (estado 'En proceso') el documento " + c.Documento +
                " (el borrador " + NombrarBorrador(c.NumeroBorrador, c.FechaBorrador) + ")" +
                (borradorAnulado ? ", que está ANULADO en Bradavel," : ",") + " y ahora no se pudo consultar si ya terminó: " + CausaDeLaConsultaFallida(c.UltimaRespuesta) + "." +
                (categoria == CategoriaFallaServidor.NoDisponible
                    ? " No es un problema de su internet." : "") +
                (borradorAnulado
                    ? " Como el borrador está anulado, Bradavel no lo registrará como factura aunque la DIAN lo acepte."
                    : "") +
                "\n\n" + queNoHacer + CierreSinConfirmar(c, tecla) +
                (CategoriaDeLaCausa(c) == CategoriaFallaServidor.Rechazo
                    ? "" : " " + CierreSoporteEnValidacion(horas, false));
        }

        /// <summary>
        /// When the latest query failed, delegates to EnProcesoConConsultaCaida with
        /// borradorAnulado set, so the voided-borrador warning still appears. comoSeguir is
        /// appended directly after queNoHacer, so it must carry its own leading space.
        /// </summary>
        static string EnProcesoDeAnulado(ResultadoConfirmacionNumero c, string queNoHacer,
            string comoSeguir, string tecla)
        {
            if (ClasesFallaEnvio.CategoriaDeLogs(c.UltimaRespuesta) != null)
            {
                return EnProcesoConConsultaCaida(c, queNoHacer, tecla, borradorAnulado: true);
            }
            return "La DIAN recibió el documento " + c.Documento + " (el borrador " +
                NombrarBorrador(c.NumeroBorrador, c.FechaBorrador) + "), que está ANULADO en Bradavel, y todavía lo está " +
                "validando (estado 'En proceso'). Como el borrador está anulado, Bradavel no lo registrará como " +
                "factura aunque la DIAN lo acepte.\n\n" + queNoHacer + comoSeguir + " " +
                CierreSoporteEnValidacion(c.MinutosDesdeInserto / 60, false);
        }

        /// <summary>
        /// The regla-90 fact sentence, a fixed instruction, then the key-specific tail for "F6".
        /// </summary>
        static string F6Regla90EnValidacion(ResultadoConfirmacionNumero c)
        {
            return HechoRegla90EnValidacion(c) + "\n\nNo la vuelva a enviar ni reutilice el borrador: " +
                "Bradavel la revisará en los próximos envíos." +
                ColaRegla90EnValidacion(c, "F6");
        }

        /// <summary>
        /// At 48 hours or more the message only sends the user to support. Below that, the elapsed
        /// hours are mentioned only once they reach PRESUPUESTO_RANGOS_RESUMEN_F7. The text
        /// explains that a later F6 queries before resending anything.
        /// </summary>
        public static string F6PendienteEnProceso(string documento, int horas)
        {
            if (horas >= 48)
            {
                return "La DIAN lleva " + Entero(horas) + " horas validando el documento " + documento +
                    " (estado 'En proceso'). Sigue PENDIENTE; no se reenvía ni lo facture de nuevo. Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
            }
            return "La DIAN recibió el documento " + documento + " y todavía lo está validando " +
                "(estado 'En proceso')" +
                (horas >= PRESUPUESTO_RANGOS_RESUMEN_F7 ? "; lleva " + Entero(horas) + " horas así" : "") +
                ". Sigue PENDIENTE y Bradavel no lo registra solo: no lo facture de nuevo." +
                "\n\nEn unos minutos use F6 otra vez sobre este documento: Bradavel consultará primero a la " +
                "DIAN y, si ya lo aceptó, lo registrará sin reenviarlo; mientras lo siga validando, no " +
                "se reenvía. Si pasa de 48 horas sin cambiar, contacte a soporte.";
        }

        /// <summary>
        /// Same category switch as PendienteSinConsulta, fixed to F6 and built from the F6 retry
        /// phrases. A null or NoDisponible category takes the server-reached phrase.
        /// </summary>
        public static string F6EnProcesoSinConsulta(string documento, ResultadoLogs logs, int horas)
        {
            CategoriaFallaServidor? categoria = ClasesFallaEnvio.CategoriaDeLogs(logs);
            string siguientePasoCaido;
            switch (categoria)
            {
                case CategoriaFallaServidor.SinConexion:
                    siguientePasoCaido = FRASE_F6_PENDIENTE_REINTENTAR;
                    break;
                case CategoriaFallaServidor.Rechazo:
                    // This branch already asks for a photo, so the support closing is skipped for
                    // Rechazo below.
                    siguientePasoCaido =
                        "La factura permanece PENDIENTE; cuando soporte lo resuelva, use F6 de nuevo: Bradavel " +
                        "consultará primero si el documento ya quedó aceptado.\n\nEnvíe una foto de este mensaje a soporte.";
                    break;
                case CategoriaFallaServidor.FallaLocal:
                    siguientePasoCaido =
                        "La factura permanece PENDIENTE; en unos minutos use F6 de nuevo: Bradavel consultará " +
                        "primero si el documento ya quedó aceptado. Si el error se repite, envíe una foto de este mensaje a soporte.";
                    break;
                default:
                    siguientePasoCaido = FRASE_F6_PENDIENTE_REINTENTAR_SERVIDOR;
                    break;
            }
            return "Según el último envío, la DIAN todavía está validando el documento " + documento +
                " (estado 'En proceso') y ahora no se pudo consultar si ya terminó: " + CausaDeLaConsultaFallida(logs) + "." +
                (categoria == CategoriaFallaServidor.NoDisponible
                    ? " No es un problema de su internet." : "") +
                " No se reenvía.\n\n" + siguientePasoCaido +
                (categoria == CategoriaFallaServidor.Rechazo
                    ? "" : " " + CierreSoporteEnValidacion(horas, false));
        }

        /// <summary>
        /// The number is accepted at the DIAN, but the data received cannot show whether it is this
        /// document, so nothing is resent.
        /// </summary>
        public static string F6AceptadoNoComparable(string documento)
        {
            return "El número " + documento + " ya está aceptado en la DIAN, pero la información recibida no permite" +
                " comprobar si es este mismo documento. No se reenvía. Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Same customer and total but a different time. The accepted timestamp is printed as
        /// dd/MM/yyyy HH:mm:ss only when one is known; otherwise the parenthesis is left out.
        /// </summary>
        public static string F6AceptadoSoloOtraHora(string documento, DateTime? fechaAceptada)
        {
            string hora = fechaAceptada.HasValue
                ? " (" + fechaAceptada.Value.ToString("dd/MM/yyyy HH:mm:ss", CulturaCO) + ")"
                : "";
            return "El número " + documento + " ya está aceptado en la DIAN con el mismo cliente y total pero otra hora" +
                hora + ". Probablemente es este mismo documento. Contacte a soporte antes de volver a facturar." +
                "\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// The number belongs to another document at the DIAN, so the user is told to invoice again
        /// with F8 and void this pending one.
        /// </summary>
        public static string F6AceptadoConOtroDocumento(string documento)
        {
            return "El número " + documento + " ya existe en la DIAN con otro documento. Use F8 Reutilizar para facturar de nuevo y anule esta pendiente.";
        }

        /// <summary>
        /// Variant used when the DIAN says the number was already processed and the query did not
        /// match it to this document.
        /// </summary>
        public static string F6NumeroYaProcesado(string documento)
        {
            return "La DIAN respondió que el número " + documento + " ya fue procesado, pero no aparece aceptado con este documento. No se reenvía: la factura sigue PENDIENTE. Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Variant used when the query to identify the owner failed, so a retry with F6 is
        /// suggested instead of support.
        /// </summary>
        public static string F6NumeroYaProcesadoSinConsulta(string documento)
        {
            return "La DIAN respondió que el número " + documento + " ya fue procesado y ahora no se pudo consultar a qué documento pertenece. No se reenvía: la factura sigue PENDIENTE.\n\nInténtelo de nuevo con F6 en unos minutos: Bradavel consultará primero si la DIAN ya la tiene aceptada. Si el problema continúa, envíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// The 48-hour check comes first, so past that point deEsteEnvio has no effect. deEsteEnvio
        /// marks an inconclusive answer to this very send. That answer will not change, so it goes
        /// straight to support. Any other inconclusive result invites a retry.
        /// </summary>
        public static string F6PendienteEnProveedor(string documento, int horas, bool deEsteEnvio = false)
        {
            if (horas >= 48)
            {
                return "Han pasado " + Entero(horas) + " horas desde el último envío del documento " + documento +
                    " y la consulta al servidor de facturación electrónica todavía no indica si la DIAN lo aceptó o lo rechazó. " +
                    "No se reenvía: la factura sigue PENDIENTE. Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
            }

            if (deEsteEnvio)
            {
                return "La DIAN respondió sobre el último envío del documento " + documento +
                    " sin decir si lo aceptó o lo rechazó" +
                    (horas >= PRESUPUESTO_RANGOS_RESUMEN_F7 ? " (han pasado " + Entero(horas) + " horas desde ese envío)" : "") +
                    ". No se reenvía: la factura sigue PENDIENTE. Esa respuesta no cambia aunque vuelva a " +
                    "usar F6: contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
            }

            return "La consulta al servidor de facturación electrónica no indica si la DIAN aceptó o rechazó " +
                "el documento " + documento +
                (horas >= PRESUPUESTO_RANGOS_RESUMEN_F7 ? " (han pasado " + Entero(horas) + " horas desde el último envío)" : "") +
                ". No se reenvía: la factura sigue PENDIENTE; inténtelo de nuevo con F6 en unos minutos. " +
                "Si pasa de 48 horas sin cambiar, contacte a soporte.";
        }

        /// <summary>
        /// Nothing was sent. The invoice stays pending, and the next F6 queries before sending.
        /// </summary>
        public static string F6SinConexion(string documento)
        {
            return "No hay conexión con el servidor de facturación electrónica: no se envió el documento " + documento +
                ".\n\nLa factura permanece PENDIENTE; cuando vuelva la conexión use F6 de nuevo: Bradavel consultará primero si el documento ya quedó aceptado.";
        }

        /// <summary>
        /// Another workstation is sending or has just changed this document, so this run sends
        /// nothing and asks the user to wait and refresh.
        /// </summary>
        public static string F6CambioEnOtroEquipo(string documento)
        {
            return "Otro equipo está enviando el documento " + documento + " a la DIAN en este momento, o lo acaba de enviar o cambiar. No se envió nada." +
                "\n\nEspere unos minutos, revise su estado en la búsqueda (se acaba de actualizar) y, si sigue PENDIENTE, use F6 de nuevo: Bradavel consultará primero si ya quedó aceptado.";
        }

        /// <summary>
        /// The document was voided elsewhere during the confirmation, so nothing was sent.
        /// </summary>
        public static string F6AnuladaEnOtroEquipo(string documento)
        {
            return "El documento " + documento + " se anuló en otro equipo mientras se confirmaba el envío. " +
                "No se envió nada a la DIAN.";
        }

        /// <summary>
        /// Another workstation already had it accepted and registered, so there is nothing to
        /// resend.
        /// </summary>
        public static string F6AceptadaDesdeOtroEquipo(string documento)
        {
            return "El documento " + documento + " ya aparece aceptado por la DIAN y registrado en Bradavel: " +
                "lo envió otro equipo mientras tanto. No hay nada que reenviar.";
        }

        /// <summary>
        /// Maps document type codes to a reason for not sending: 2 and 5 get their own wording,
        /// while 0, 1 and 3 share the "not electronic" text. Any other code returns null, meaning
        /// this method has no refusal message for it.
        /// </summary>
        public static string F6DocumentoNoElectronico(string rotulo, int tipo)
        {
            if (tipo == 2)
            {
                return "El documento " + rotulo + " es un apartado y no se envía a la DIAN.";
            }
            if (tipo == 5)
            {
                return "El documento " + rotulo + " es una cotización y no se envía a la DIAN.";
            }
            if (tipo == 0 || tipo == 1 ||
                tipo == 3)
            {
                return "El documento " + rotulo + " no es electrónico y no se envía a la DIAN.";
            }
            return null;
        }

        /// <summary>
        /// A blank or whitespace document label becomes "seleccionada"; otherwise the label is
        /// trimmed. The same rule appears in the next two methods.
        /// </summary>
        public static string F6ErrorAntesDeEnviar(string documento)
        {
            return "No se pudo preparar el envío de la factura " +
                (string.IsNullOrWhiteSpace(documento) ? "seleccionada" : documento.Trim()) +
                ": ocurrió un error en Bradavel al leer sus datos. No se envió nada a la DIAN.\n\n" +
                "Actualice la búsqueda e inténtelo de nuevo. Si el error se repite, envíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Worded for an error that may have happened after the send, so the user is told the DIAN
        /// may already have the document and that F6 will query first.
        /// </summary>
        public static string F6ErrorDuranteElEnvio(string documento)
        {
            return "Ocurrió un error en Bradavel mientras se consultaba, enviaba o registraba la factura " +
                (string.IsNullOrWhiteSpace(documento) ? "seleccionada" : documento.Trim()) +
                ". El documento pudo quedar enviado: es posible que la DIAN ya lo tenga.\n\n" +
                "No registre esta venta otra vez. Actualice la búsqueda y use F6 de nuevo: Bradavel consultará " +
                "primero a la DIAN y, si ya tiene el documento, lo registrará sin reenviarlo. Si el error se repite, envíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// The acceptance is already registered, so this text forbids using F6 again and lists what
        /// may be missing: QR code, date and the email to the customer.
        /// </summary>
        public static string F6ErrorTrasRegistrarAceptada(string documento)
        {
            return "La factura " +
                (string.IsNullOrWhiteSpace(documento) ? "seleccionada" : documento.Trim()) +
                " fue aceptada por la DIAN y quedó registrada en Bradavel, pero ocurrió un error al terminar " +
                "de guardar sus datos: el código QR o la fecha de la factura pudieron quedar sin guardar y, " +
                "si el cliente tiene correo, la factura no se le envió. No registre esta venta otra vez " +
                "ni use F6 de nuevo: ya está aceptada.\n\n" +
                "Envíe una foto de este mensaje a soporte para completar la factura; mientras tanto, su " +
                "impresión puede salir sin el código QR o con la fecha anterior.";
        }

        /// <summary>
        /// resumen is appended right after the period, so the caller supplies any leading space or
        /// line break.
        /// </summary>
        public static string F6Promovido(string numeroFactura, string resumen)
        {
            return "La DIAN sí tenía este documento: quedó registrado como la factura " + numeroFactura + "." + resumen;
        }

        /// <summary>
        /// Message for a number found to be free. rechazoDefinitivo holds when the class is
        /// RechazoDefinitivo or the last response was RechazadoPropio. In that case the F8 advice
        /// adds "after correcting what the DIAN rejected". In both branches a non-null
        /// cierreEnLugarDelF8 replaces the default F8 closing.
        /// </summary>
        public static string F6Libre(
            ResultadoConfirmacionNumero confirmacion, string cierreEnLugarDelF8 = null)
        {
            bool rechazoDefinitivo = confirmacion.Clase == ClaseFallaEnvio.RechazoDefinitivo ||
                (confirmacion.UltimaRespuesta != null &&
                 confirmacion.UltimaRespuesta.Estado == EstadoLogs.RechazadoPropio);
            // A number held back by the counter gets its own text: it cannot be reused until sales
            // of that numbering pass it. The opening sentence is chosen in priority order:
            // rejection, then borrador outside the log window, then plain.
            if (confirmacion.NumeroRetenidoPorElContador)
            {
                string incipit = rechazoDefinitivo
                    ? "La DIAN rechazó el intento anterior de esta venta. El número " + confirmacion.Documento +
                        " no se consumió, pero "
                    : confirmacion.BorradorFueraDeLaVentanaDeLogs
                        ? QuePasoBorradorFueraDeLaVentanaDeLogs() + ". El número " + confirmacion.Documento + " "
                        : "El número " + confirmacion.Documento + " ";
                return incipit +
                    "todavía no se puede volver a usar: el próximo número de esa numeración se cambió a uno menor en Gestión de Numeraciones.\n\n" +
                    (cierreEnLugarDelF8 ?? ("Cuando las ventas de esa numeración pasen el número " + confirmacion.Documento +
                        ", use F8 Reutilizar para facturar esta venta" +
                        (rechazoDefinitivo ? ", después de corregir lo que rechazó la DIAN" : "") + "."));
            }
            string por = rechazoDefinitivo
                ? "La DIAN rechazó el intento anterior de esta venta"
                : confirmacion.BorradorFueraDeLaVentanaDeLogs
                    ? QuePasoBorradorFueraDeLaVentanaDeLogs()
                    : "Bradavel terminó la revisión del número";
            // The first matching flag wins: retired after rejections, then born voided, then
            // inactive numbering, then plainly free. The count in the retired text comes from the
            // literal passed to Entero.
            string queQuedo = confirmacion.LibreRetiradoPorRechazos
                ? "El número " + confirmacion.Documento + " no se volverá a usar: la DIAN lo rechazó en " + Entero(3) + " ventas distintas."
                : confirmacion.LibreNacioAnulado
                    ? "El número " + confirmacion.Documento + " quedó anulado porque esa numeración ya no está vigente."
                    : confirmacion.NumeracionInactiva
                        ? "El número " + confirmacion.Documento + " quedó libre en su numeración, que está inactiva; solo se usará si esa numeración se vuelve a activar."
                        : "El número " + confirmacion.Documento + " quedó libre y se usará en una venta posterior.";
            // Only the retired-number case adds the request for a photo to support.
            return por + ". " + queQuedo + "\n\n" +
                (cierreEnLugarDelF8 ?? ("Para facturar esta venta use F8 Reutilizar" +
                    (rechazoDefinitivo ? ", después de corregir lo que rechazó la DIAN" : "") + ".")) +
                (confirmacion.LibreRetiradoPorRechazos
                    ? "\n\nEnvíe una foto de este mensaje a soporte."
                    : "");
        }

        /// <summary>
        /// Returns a clause without a final period, because callers append ". " themselves. The
        /// optional document adds a parenthesis, and the day count uses the same constant as
        /// PendienteFueraDeLaVentana.
        /// </summary>
        static string QuePasoBorradorFueraDeLaVentanaDeLogs(string documento = null)
        {
            return "Los registros consultados no muestran el intento anterior de esta venta" +
                (documento == null ? "" : " (" + documento + ")") + ", que es de hace más de " + Entero(PRESUPUESTO_RANGOS_PREGUNTA_LIBRES_F7) +
                " días; el servidor de facturación electrónica solo conserva por un tiempo el registro de lo enviado, " +
                "así que no se puede confirmar del todo que no haya llegado";
        }

        /// <summary>
        /// Message for an unresolved (EN DUDA) sale. The cases are checked in order: a promotion
        /// that failed, a number already processed (with the regla-90 in-validation variant), a
        /// document still in validation, then a generic cause built from the borrador and number.
        /// </summary>
        public static string F6EnDuda(ResultadoConfirmacionNumero confirmacion)
        {
            if (confirmacion.Promocion != null && !confirmacion.Promocion.Promovido)
            {
                // For COPIA_EN_VUELO the borrador is named only if it was read. The last sentence
                // depends on whether the in-flight copy's id is known.
                if (confirmacion.Promocion.Motivo == "COPIA_EN_VUELO")
                {
                    string borrador = NombrarBorradorSiSeLeyo(
                        confirmacion.NumeroBorrador, confirmacion.FechaBorrador);
                    return "La DIAN sí tiene el documento " + confirmacion.Documento +
                        (borrador == null ? "" : " (del borrador " + borrador + ")") + ", y " +
                        MotivoPromocionEnPalabras(confirmacion.Promocion.Motivo, confirmacion.Promocion.IdCopiaEnVuelo) +
                        CierreCopiaEnVueloQueBloquea(confirmacion.Promocion.IdCopiaEnVuelo, "F6") +
                        (confirmacion.Promocion.IdCopiaEnVuelo.HasValue
                            ? " No facture esta venta de nuevo."
                            : " NO registre esta venta otra vez desde cero.");
                }
                // Any other promotion failure names the reason and how the accepted sale gets
                // registered, then sends the user to support.
                return "La DIAN sí tiene el documento " + confirmacion.Documento +
                    " (del borrador " + NombrarBorrador(confirmacion.NumeroBorrador, confirmacion.FechaBorrador) + "), pero Bradavel no pudo registrarlo ahora como factura (" +
                    MotivoPromocionEnPalabras(confirmacion.Promocion.Motivo) + "). No facture esta venta de nuevo; " + ComoSeRegistraLaVentaAceptada(confirmacion.Promocion.Motivo) +
                    " Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
            }
            // Any one of three signals counts: the failure class, the regla-90 flag, or the state
            // of the last query.
            bool numeroYaProcesado = confirmacion.Clase == ClaseFallaEnvio.NumeroYaProcesado ||
                confirmacion.DeLaRegla90 ||
                EstadoDeLaUltimaConsulta(confirmacion) == EstadoLogs.NumeroYaProcesado;
            if (numeroYaProcesado)
            {
                if (UsaTextoRegla90EnValidacion(confirmacion))
                {
                    return F6Regla90EnValidacion(confirmacion);
                }
                return "La DIAN respondió que el número " + confirmacion.Documento +
                    " ya fue procesado, y todavía no se pudo establecer a qué venta pertenece. " +
                    "La venta sigue EN DUDA; no la facture de nuevo. Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
            }
            if (confirmacion.Clase == ClaseFallaEnvio.EnProceso)
            {
                // A non-null result means acceptance was seen while validation was pending. That
                // text replaces the plain in-validation message.
                string mientrasEnValidacion = AceptadoMientrasEnValidacion(confirmacion);
                if (mientrasEnValidacion != null)
                {
                    return mientrasEnValidacion +
                        " La venta sigue EN DUDA; no la facture de nuevo. " +
                        "Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
                }
                // Whole hours from integer division, as in F6EnProceso; from 48 on, the promise of
                // automatic confirmation is dropped.
                int horas = confirmacion.MinutosDesdeInserto / 60;
                return "La DIAN informó que el documento " + confirmacion.Documento +
                    " (del borrador " + NombrarBorrador(confirmacion.NumeroBorrador, confirmacion.FechaBorrador) + ") está en validación y todavía no aparece aceptado ni rechazado. " +
                    "La venta sigue EN DUDA; no la facture de nuevo" +
                    (horas >= 48 ? ". " : ": Bradavel lo confirmará solo en los próximos envíos. ") +
                    CierreSoporteEnValidacion(horas, false);
            }
            string porBorrador = NombrarBorradorSiSeLeyo(confirmacion.NumeroBorrador, confirmacion.FechaBorrador);
            bool hayNumero = !string.IsNullOrEmpty(confirmacion.Documento);
            // Four wordings cover whether the borrador was read and whether a number exists.
            // Example: borrador not read and an empty Documento gives "el documento de este
            // borrador".
            string queEra = porBorrador == null
                ? (hayNumero ? "el documento " + confirmacion.Documento : "el documento de este borrador")
                : (hayNumero
                    ? "el documento " + confirmacion.Documento + " (del borrador " + porBorrador + ")"
                    : "el documento del borrador " + porBorrador);
            return CausaSinConfirmar(confirmacion, queEra) +
                " La venta sigue EN DUDA; no la facture de nuevo." + CierreSinConfirmar(confirmacion, "F6");
        }

        /// <summary>
        /// Without a replacement closing, the user is told to use F8, which issues a different
        /// number.
        /// </summary>
        public static string F6Ocupado(string documento, string cierreEnLugarDelF8 = null)
        {
            return "El número " + documento +
                " del intento anterior ya lo tiene otro documento en la DIAN; ese número no se volverá a usar.\n\n" +
                (cierreEnLugarDelF8 ?? "Para facturar esta venta use F8 Reutilizar (saldrá con otro número).");
        }
    }
}
