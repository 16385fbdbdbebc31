/*
 * Builds the Spanish messages shown to the cashier when a sale's earlier attempt at the DIAN
 * conflicts with reusing a draft (F8), saving or resending (F12), or a later review of pending
 * sends. Every public method returns a finished string; none of them changes any state. Private
 * helpers build the shared parts: the statement of the facts, how a duplicate number is described,
 * and the wording for a copy whose send is still running. The caller appends its own closing, and
 * the shared parts are built to fit it. Several helpers drop an optional clause when its argument
 * is null or blank. Messages that hand the case to support end with the request to photograph the
 * message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FacturacionWindows.Models;

namespace FacturacionWindows.Utilidades
{
    public static partial class TextosConfirmacionNumero
    {
        /// <summary>
        /// States why an earlier attempt whose numbering is gone cannot be resolved. `rechazada`
        /// chooses between "DIAN rejected it but the number can't be freed" and "DIAN can't be
        /// asked, so the sale may already be invoiced". The sentence ends with a period so callers
        /// can start a new paragraph right after it.
        /// </summary>
        private static string HechoNumeracionNoExiste(string borradorNombrado, bool rechazada)
        {
            // Only a null name drops the parenthetical. Any other value, blank included, is
            // wrapped as " (el borrador …)".
            string borrador = borradorNombrado == null ? ""
                : " (el borrador " + borradorNombrado + ")";
            return rechazada
                ? "La DIAN rechazó el intento anterior de esta venta" + borrador + ", pero su número es de una numeración que ya no existe en Bradavel, así que Bradavel no puede liberarlo."
                : "El intento anterior de esta venta" + borrador + " tiene un número de una numeración que ya no existe en Bradavel, así que no se puede consultar a la DIAN en qué quedó: puede que ya tenga facturada esta venta.";
        }

        // El intento anterior lo RECHAZÓ la DIAN de verdad (rechazo definitivo).
        private static bool IntentoRechazadoPorLaDian(ResultadoConfirmacionNumero confirmacion)
        {
            // Both conditions must hold. An "X" state with any other failure class is not treated
            // as a rejection, so F8NumeracionNoExiste then warns that the sale may already be
            // invoiced instead of asking support to free the number.
            return EstadoReservaFactura.Normalizar(confirmacion.Estado) == "X"
                && confirmacion.Clase == ClaseFallaEnvio.RechazoDefinitivo;
        }

        /// <summary>
        /// F8 message for an earlier attempt whose numbering no longer exists. It computes the
        /// rejection flag once and uses it for both the statement of facts and the closing, so the
        /// two halves of the message always describe the same case.
        /// </summary>
        public static string F8NumeracionNoExiste(ResultadoConfirmacionNumero confirmacion)
        {
            bool rechazada = IntentoRechazadoPorLaDian(confirmacion);
            // The draft name goes through NombrarBorradorSiSeLeyo. HechoNumeracionNoExiste leaves
            // out the draft reference only when that result is null.
            return HechoNumeracionNoExiste(NombrarBorradorSiSeLeyo(confirmacion.NumeroBorrador, confirmacion.FechaBorrador), rechazada)
                + (rechazada
                    ? "\n\nNo se crea la copia hasta que soporte revise ese número: contacte a soporte."
                    : "\n\nNo se crea la copia, para no facturar la misma venta dos veces. No la facture de nuevo: contacte a soporte.")
                + "\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Builds the sentence about a sibling attempt that the DIAN may already hold. It has no
        /// final period, because F8FamiliarEnRevision supplies the punctuation that comes next.
        /// `pendienteDeRegistrar` chooses between "already accepted" and "may be this sale's
        /// document". A blank `documento` drops the document number from either wording.
        /// </summary>
        private static string HechoFamiliarEnRevision(string numeroFamiliar, DateTime fechaFamiliar, int horas, string documento, bool pendienteDeRegistrar, bool sinRevisionAutomatica)
        {
            // The ", ANULADO en Bradavel" note goes inside the parenthesis only for the
            // no-automatic-review case, matching the early return below.
            string borrador = "otro intento de esta misma venta (el borrador " + NombrarBorrador(numeroFamiliar, fechaFamiliar) + (sinRevisionAutomatica ? ", ANULADO en Bradavel" : "") + ")";
            // With `pendienteDeRegistrar` the wording says "ya tiene aceptado el documento X";
            // without it the wording says "tiene un documento con el número X". Each wording keeps
            // its own space handling, so leaving out the number leaves no double space.
            string frase = pendienteDeRegistrar
                ? "La DIAN ya tiene aceptado el documento " + (string.IsNullOrWhiteSpace(documento) ? "" : documento.Trim() + " ") + "de " + borrador + ", así que puede tener ya esta venta"
                : "La DIAN tiene un documento " + (string.IsNullOrWhiteSpace(documento) ? "" : "con el número " + documento.Trim() + " ") + "de " + borrador + " y puede ser el de esta venta";
            // Anulado: no se revisa en los próximos envíos.
            if (sinRevisionAutomatica) return frase + ". Como ese borrador está anulado, Bradavel no lo vuelve a revisar por su cuenta";
            // Once the hours reach PRESUPUESTO_RANGOS_RESUMEN_F7, the promise that Bradavel keeps
            // checking on the next sends is dropped. F8FamiliarEnRevision uses the same threshold
            // to drop "mientras tanto", so the two must stay in step.
            if (horas >= PRESUPUESTO_RANGOS_RESUMEN_F7) return frase;
            // Below the threshold, the promise of further checking is added after a colon. For a
            // document accepted but not yet registered, the promise also says it will be
            // registered as an invoice.
            return frase + (pendienteDeRegistrar
                ? ": Bradavel lo está revisando y lo registrará como factura en los próximos envíos"
                : ": Bradavel lo está revisando en los próximos envíos");
        }

        /// <summary>
        /// F8 message when a sibling attempt of the same sale is still unresolved. When the draft
        /// is annulled, the closing leaves out the F8 Reutilizar warning and the support closing
        /// that depends on the hours, and asks to contact support directly. Otherwise the closing
        /// warns against reusing the draft and ends with CierreSoporteRepesca(horas).
        /// </summary>
        public static string F8FamiliarEnRevision(string numeroFamiliar, DateTime fechaFamiliar, int horas, string documento, bool pendienteDeRegistrar, bool sinRevisionAutomatica = false)
        {
            // Passes `true` explicitly, so the statement takes the annulled wording and returns
            // early, whatever the hours.
            if (sinRevisionAutomatica)
                return HechoFamiliarEnRevision(numeroFamiliar, fechaFamiliar, horas, documento, pendienteDeRegistrar, true)
                    + ".\n\nNo se crea la copia, para no facturar la misma venta dos veces. No la facture de nuevo: contacte a soporte."
                    + "\n\nEnvíe una foto de este mensaje a soporte.";
            // Example: if `horas` is at or above PRESUPUESTO_RANGOS_RESUMEN_F7, the text reads "ni
            // use F8 Reutilizar. " with no "mientras tanto". The statement's "next sends" clause
            // is dropped at the same threshold.
            return HechoFamiliarEnRevision(numeroFamiliar, fechaFamiliar, horas, documento, pendienteDeRegistrar, false)
                + ".\n\nNo se crea la copia, para no facturar la misma venta dos veces. No la facture de nuevo ni use F8 Reutilizar"
                + (horas >= PRESUPUESTO_RANGOS_RESUMEN_F7 ? ". " : " mientras tanto. ")
                + CierreSoporteRepesca(horas);
        }

        /// <summary>
        /// Confirmation asked before invoicing again a sale whose earlier invoice is annulled. A
        /// null description becomes empty. Every trailing period is trimmed, so "FE12.." becomes
        /// "FE12" before ", que hoy está ANULADA" is added.
        /// </summary>
        public static string F8VentaFacturadaAnulada(string descripcion)
        {
            return "Esta venta estuvo facturada: " + (descripcion ?? "").Trim().TrimEnd('.') + ", que hoy está ANULADA.\n\n¿Está SEGURO de crear OTRA factura con los mismos datos?";
        }

        /// <summary>
        /// Confirmation asked when the number shows up on a similar invoice. The caller's
        /// description becomes the opening sentence, with its first letter capitalised under
        /// CulturaCO.
        /// </summary>
        public static string F8NumeroEnFacturaParecida(string descripcion)
        {
            string d = (descripcion ?? "").Trim();
            // An empty or null description skips the capitalisation, and the message then starts
            // with " Revise".
            if (d.Length > 0) d = char.ToUpper(d[0], CulturaCO) + d.Substring(1);
            return d + " Revise en Buscar Facturas si es esta misma venta; si lo es, NO la facture de nuevo.\n\n¿Está SEGURO de crear OTRA factura con los mismos datos?";
        }

        /// <summary>
        /// Opening sentence shared by the three F8NumeroDeOtraVenta cases. A blank invoice number
        /// gives "otra factura". A blank document drops the number from the subject. Both values
        /// are trimmed before use.
        /// </summary>
        private static string DescribirNumeroDeOtraVenta(string documento, string numeroFactura, int? idFactura)
        {
            string quien = string.IsNullOrWhiteSpace(numeroFactura) ? "otra factura" : "la factura " + numeroFactura.Trim();
            string prefijo = string.IsNullOrWhiteSpace(documento) ? "El número del intento anterior de esta venta"
                : "El número " + documento.Trim() + " del intento anterior de esta venta";
            return prefijo + " lo tiene otro documento: " + quien + ", que es de otra venta (otro cliente o total).";
        }

        /// <summary>
        /// F8 message when the earlier attempt's number belongs to a different sale. The checks run
        /// in order: `borradorAnulado` wins over `sinConfirmar`, and the default case states that
        /// the sale is not invoiced yet. All three cases reopen the sale with a new number, and
        /// only the wording about a possible earlier invoice differs.
        /// </summary>
        public static string F8NumeroDeOtraVenta(string documento, string numeroFactura, int? idFactura, bool borradorAnulado = false, bool sinConfirmar = false)
        {
            if (borradorAnulado)
                return DescribirNumeroDeOtraVenta(documento, numeroFactura, idFactura)
                    + " Este borrador está anulado: si lo anuló porque la venta ya se facturó con otro número, no la facture de nuevo."
                    + "\n\nSe abrirá con un número nuevo, por si debe facturarla.";
            if (sinConfirmar)
                return DescribirNumeroDeOtraVenta(documento, numeroFactura, idFactura)
                    + " No se pudo comprobar si esta venta ya quedó facturada con otro número: si ya la facturó, no la facture de nuevo."
                    + "\n\nSe abrirá con un número nuevo, por si debe facturarla.";
            return DescribirNumeroDeOtraVenta(documento, numeroFactura, idFactura)
                + " Esta venta todavía no está facturada.\n\nSe abrirá para facturarla con un número nuevo.";
        }

        /// <summary>
        /// F8 message for a draft whose DIAN send started but has not finished registering. The
        /// retry time is the draft's date plus MinutosEnVueloVigente plus one minute. For example,
        /// a draft saved at 14:00 with a ten-minute window shows 14:11, formatted with
        /// FORMATO_HORA_BORRADOR in CulturaCO.
        /// </summary>
        public static string F8EnVuelo(ResultadoConfirmacionNumero c)
        {
            return "Este borrador tiene un envío a la DIAN que empezó hace " + Entero(c.MinutosEnVuelo) + " min y todavía no termina de registrarse (el borrador " + NombrarBorrador(c.NumeroBorrador, c.FechaBorrador)
                + "): puede estar enviándose en otra caja o ser un envío que se interrumpió.\n\nEspere unos minutos antes de volver a usar F6 o F8 sobre él; si nadie lo está enviando, podrá intentarlo de nuevo a partir de las "
                + c.FechaBorrador.AddMinutes(ReglasConfirmacionNumero.MinutosEnVueloVigente + 1).ToString(FORMATO_HORA_BORRADOR, CulturaCO) + ".";
        }

        /// <summary>
        /// F12 message when the origin of the sale is already invoiced or saved as pending. It is
        /// built in three parts: what happened to the other attempt (`lo`), what happened to the
        /// copy just saved (`estuvo`), and the next step (`despues`). The caller's summary is
        /// appended last.
        /// </summary>
        public static string F12OrigenYaFacturado(string numeroFactura, bool pendiente, string ventaNombrada, bool yaSeIntentoEnviar, bool esCopia, string resumen)
        {
            string f = string.IsNullOrWhiteSpace(numeroFactura) ? "" : numeroFactura.Trim();
            // The pending wording needs both `pendiente` and a number. A pending attempt without a
            // number falls through to the "already accepted, look it up in Buscar Facturas"
            // wording, and in that case `despues` stays empty.
            bool conNumero = pendiente && f.Length > 0;
            string lo = conNumero
                ? string.Concat("Esta venta ya quedó guardada en otro intento como el documento ", f, ", pendiente de envío a la DIAN.")
                : (f.Length > 0
                    ? string.Concat("Esta venta ya estaba aceptada por la DIAN: otro intento de la misma venta quedó registrado como la factura ", f, ".")
                    : "Esta venta ya estaba aceptada por la DIAN: otro intento de la misma venta ya quedó registrado como factura (búsquela en Buscar Facturas).");
            string despues = conNumero
                ? string.Concat(" Para enviar la venta a la DIAN, seleccione el documento ", f, " en Buscar Facturas y use F6.")
                : (f.Length > 0 ? " Imprima la factura " + f + " desde Buscar Facturas." : "");
            string nombre = (ventaNombrada ?? "").Trim();
            string estuvo;
            // If no send was attempted, the copy was simply discarded. Otherwise `esCopia` chooses
            // whether the message talks about a copy or about the sale's own attempt, and the
            // pronoun agrees ("No la" or "No lo").
            if (!yaSeIntentoEnviar)
                estuvo = string.Concat("La copia que acaba de guardar (", nombre, ") se descartó y no se envió. No la reutilice.");
            else
                estuvo = esCopia
                    ? string.Concat("El envío de la copia que acaba de guardar (", nombre, ") no se completó, y esa copia quedó descartada. No la reutilice.")
                    : string.Concat("El envío de la venta que acaba de guardar (", nombre, ") no se completó, y ese intento quedó descartado. No lo reutilice.");
            return lo + "\n\n" + estuvo + despues + resumen;
        }

        /// <summary>
        /// F12 message when the sale is already saved as another pending document. A non-null
        /// `documentoReenvio` chooses the resend wording, which explains that the number was
        /// already taken and was not replaced. Otherwise `soloGuardar` chooses between "not saved
        /// as another pending document" and "not sent".
        /// </summary>
        public static string F12VentaGuardadaEnOtroIntento(string numeroFactura, string ventaNombrada, bool soloGuardar, string documentoReenvio, string resumen)
        {
            string f = (numeroFactura ?? "").Trim();
            // Only null counts as "no resend" here; a blank string still takes the resend wording
            // with an empty number. A null `numeroFactura` becomes an empty string, but a null
            // `ventaNombrada` cannot throw either, because of the `?? ""`.
            string intento = documentoReenvio != null
                ? "Esta venta ya quedó guardada en otro intento como el documento " + f + ", pendiente de envío a la DIAN. El número " + documentoReenvio.Trim() + " con que se envió esta copia ya lo tenía otro documento en la DIAN, y no se reenvió con otro número para no facturar la venta dos veces."
                : "Esta venta ya quedó guardada en otro intento como el documento " + f + ", pendiente de envío a la DIAN, así que " + (soloGuardar ? "esta no se guardó como otro documento pendiente" : "esta no se envió") + " y no se le asignó número.";
            return intento
                + "\n\nLo que acaba de guardar quedó como " + (ventaNombrada ?? "").Trim() + ": no lo reutilice ni cobre la venta de nuevo. Para enviar la venta a la DIAN, seleccione el documento " + f + " en Buscar Facturas y use F6." + resumen;
        }

        /// <summary>
        /// F12 message when a copy cannot go out because a sibling attempt is unresolved. The
        /// result is put together as `tipo` + sibling name + `que` + where the sale was saved +
        /// payment note + `bloqueo`. `accion` is the verb phrase used inside `que`, so the same
        /// sentence works for resend, save-only and send.
        /// </summary>
        public static string F12CopiaConFamiliarSinResolver(string familiarNombrado, bool familiarAnulado, string estadoFamiliar, bool enValidacion, int horasFamiliar,
            string documento, bool sinRevisionAutomatica, string copiaNombrada, bool soloGuardar, string documentoReenvio)
        {
            string familiar = (familiarNombrado ?? "").Trim() + (familiarAnulado ? " (anulado)" : "");
            string doc = string.IsNullOrWhiteSpace(documento) ? "" : documento.Trim();
            string copia = (copiaNombrada ?? "").Trim();
            bool porReenvio = documentoReenvio != null;
            string accion = porReenvio ? "reenviarla" : (soloGuardar ? "dejar esta también pendiente de envío" : "enviar esta también");
            // The sibling's state is normalised once, and every branch below compares that
            // normalised value.
            string est = EstadoReservaFactura.Normalizar(estadoFamiliar);
            // States "P" and "L" together decide the annulled-sibling block below. For any other
            // state, an annulled sibling still gets the "revise later and use F8 Reutilizar"
            // advice.
            bool aceptadoODdudoso = est == "P" || est == "L";
            bool enValidacionRevisada = false;
            string que, bloqueo, cierre;
            // The order of the checks matters. "P" and "L" are checked before `enValidacion`, so a
            // sibling in validation with one of those states never gets the validation wording.
            // "X" counts as rejected only when it is not in validation.
            if (est == "P")
                que = "ya está aceptado por la DIAN" + (doc.Length > 0 ? " como el documento " + doc : "")
                    + (porReenvio ? " y falta registrarlo en Bradavel, y " : ", pero todavía falta registrarlo en Bradavel, y ") + accion + " facturaría la venta dos veces.";
            else if (est == "L")
                que = "tiene un número" + (doc.Length > 0 ? " (" + doc + ")" : "") + " que la DIAN ya puede tener con esta venta y que todavía se está revisando, y " + accion + " podría facturar la venta dos veces.";
            else if (!enValidacion && est == "X")
                que = "fue rechazado por la DIAN, pero su número todavía no se ha liberado"
                    + (porReenvio ? "." : (soloGuardar ? "; por eso esta venta no quedó pendiente de envío todavía." : "; por eso esta venta no se envió todavía."));
            else
            {
                string solucion;
                // `enValidacion` wins over state "D". It is also the only path that sets
                // `enValidacionRevisada`, and that flag adds CierreSoporteEnValidacion to the
                // closing.
                if (enValidacion) { enValidacionRevisada = true; solucion = "La DIAN todavía está validando ese intento."; }
                else if (est == "D") solucion = "No se pudo confirmar con la DIAN si ese intento llegó.";
                else solucion = "Ese intento todavía se está enviando o no terminó de registrarse.";
                que = "todavía no tiene una respuesta definitiva de la DIAN, y " + accion + " podría facturar la venta dos veces. " + solucion;
            }
            // The resend case names the number that was already taken and then continues into the
            // sibling's name. The other cases lead with "not sent" or "not left pending",
            // depending on `soloGuardar`.
            string tipo = porReenvio
                ? ("La venta se envió con el número " + documentoReenvio.Trim() + ", pero ese número ya lo tenía otro documento en la DIAN. No se reenvió con otro número porque otro intento de la misma venta, ")
                : ((soloGuardar ? "Esta venta no quedó como PENDIENTE de envío a la DIAN" : "Esta venta no se envió a la DIAN") + ": otro intento de la misma venta, ");
            if (aceptadoODdudoso && sinRevisionAutomatica)
                bloqueo = "No cree otra copia ni la facture de nuevo: como ese intento está anulado, Bradavel no lo vuelve a revisar por su cuenta. Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
            else
                bloqueo = "No cree otra copia ahora. Más tarde revise en Buscar Facturas: si la venta ya quedó facturada, NO la facture de nuevo; si no, seleccione "
                    + copia + " y use F8 Reutilizar." + (enValidacionRevisada ? " " + CierreSoporteEnValidacion(horasFamiliar, false) : "");
            return tipo + familiar + ", "
                + que + "\n\nLa venta quedó guardada como "
                + copia + ". " + TextoPagoBorrador("la venta quede facturada") + "\n\n" + bloqueo;
        }

        /// <summary>
        /// Progress messages for the "number already processed" case (Regla90). Each interpolates
        /// its arguments as given, without trimming; a null concatenates as an empty string.
        /// </summary>
        public static string MensajeArbitrajeRegla90(string documento)
        {
            return "La DIAN dice que el número " + documento + " ya fue procesado. Verificando a quién pertenece...";
        }

        /// <summary>
        /// Same check as MensajeArbitrajeRegla90, but run while reviewing earlier unconfirmed
        /// sends. It identifies the draft with DescribirBorrador, which takes the draft's id as
        /// well as its number and date.
        /// </summary>
        public static string MensajeRevisionRegla90(string documento, string numeroBorrador, int idBorrador, DateTime fechaBorrador)
        {
            return "Revisando envíos anteriores sin confirmar: en un envío anterior, la DIAN dijo que el número " + documento
                + " del borrador " + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador)
                + " ya había sido procesado. Verificando a quién pertenece...";
        }

        /// <summary>
        /// Shown while the sale is resent under a new number because the old one was already used
        /// at the DIAN.
        /// </summary>
        public static string MensajeReenvioRegla90(string documentoAnterior, string documentoNuevo)
        {
            return "El número " + documentoAnterior + " ya estaba usado en la DIAN. Enviando la venta de nuevo con el número " + documentoNuevo + "...";
        }

        /// <summary>
        /// F12 message when the earlier attempt is already invoiced and the new copy could not be
        /// closed. The invoice number is trimmed each of the two times it appears. `conNovedades`
        /// adds a note that registration was only partly completed. The caller's summary goes after
        /// the photo request.
        /// </summary>
        public static string F12CopiaNoCerrada(string numeroFactura, string numeroBorradorCopia, DateTime fechaCopia, string resumen, bool conNovedades)
        {
            return "Esta venta ya quedó facturada como " + (numeroFactura ?? "").Trim()
                + " por su intento anterior.\n\nLa copia que acaba de guardar (" + NombrarBorrador(numeroBorradorCopia, fechaCopia)
                + ") no se pudo cerrar y queda en espera: NO se envía ni se reutiliza. No facture esta venta de nuevo. Imprima la factura " + (numeroFactura ?? "").Trim()
                + " desde Buscar Facturas." + (conNovedades ? " La factura quedó registrada, pero no se pudo completar todo el proceso de registro." : "")
                + "\n\nEnvíe una foto de este mensaje a soporte." + resumen;
        }

        // Mismo hecho visto desde Buscar Facturas más tarde.
        public static string RevisionCopiaNoCerrada(string numeroFactura, string numeroBorradorCopia, DateTime fechaCopia)
        {
            // Same wording as the F12 message, minus the printing step and the summary, because
            // this text is shown later from the search screen.
            return "La venta del borrador " + NombrarBorrador(numeroBorradorCopia, fechaCopia) + " ya quedó facturada como " + (numeroFactura ?? "").Trim()
                + " por su intento anterior. Esa copia no se pudo cerrar y queda en espera: NO se envía ni se reutiliza. No facture esa venta de nuevo.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Message for two accepted documents that belong to one sale: the earlier draft's document
        /// and another invoice. It asks for one of them to be annulled with a credit note. The new
        /// copy stays on hold.
        /// </summary>
        public static string F12CopiaVentaDuplicada(string documento, string numeroBorradorDueno, DateTime fechaDueno, string numeroBorradorCopia, DateTime fechaCopia)
        {
            return "La DIAN aceptó " + documento + " (intento anterior, borrador " + NombrarBorrador(numeroBorradorDueno, fechaDueno)
                + ") y esa misma venta ya está facturada con otra factura (búsquela en Buscar Facturas). Hay dos documentos aceptados por una venta: anule uno con nota crédito."
                + "\n\nLa copia que acaba de guardar (" + NombrarBorrador(numeroBorradorCopia, fechaCopia) + ") queda en espera y NO se envía ni se reutiliza. NO facture esta venta otra vez. Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Review-screen version of F12CopiaVentaDuplicada. It uses the same sentences but
        /// identifies the copy with DescribirBorrador, so its id is included.
        /// </summary>
        public static string RevisionCopiaVentaDuplicada(string documento, string numeroBorradorDueno, DateTime fechaDueno, string numeroBorradorCopia, int idCopia, DateTime fechaCopia)
        {
            return "La DIAN aceptó " + documento + " (intento anterior, borrador " + NombrarBorrador(numeroBorradorDueno, fechaDueno)
                + ") y esa misma venta ya está facturada con otra factura (búsquela en Buscar Facturas). Hay dos documentos aceptados por una venta: anule uno con nota crédito. La copia " + DescribirBorrador(numeroBorradorCopia, idCopia, fechaCopia)
                + " queda en espera y NO se envía ni se reutiliza. NO facture esta venta otra vez. Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Review message for a copy left on hold until support decides what to do with the sale.
        /// </summary>
        public static string RevisionCopiaQuedaPendiente(string numeroBorradorCopia, int idCopia, DateTime fechaCopia)
        {
            return "La copia " + DescribirBorrador(numeroBorradorCopia, idCopia, fechaCopia) + " queda en espera y NO se envía ni se puede reutilizar: soporte decide qué hacer con la venta.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// F12 message when a replacement number was reserved for the resend but the resend did not
        /// complete. It tells the user that F8 Reutilizar will show the draft as "en envío" for
        /// about `minutos` minutes. After that window the number is confirmed with the DIAN and
        /// freed if it never arrived.
        /// </summary>
        public static string F12ReservadoSinEnviar(string documento, string numeroBorrador, int idBorrador, DateTime fechaBorrador, int minutos)
        {
            return "El número del envío anterior ya lo tenía otro documento en la DIAN. Se le asignó a esta venta el número " + documento + " para reenviarla, pero no se pudo completar el reenvío."
                + "\n\nLa venta quedó guardada como el borrador " + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador) + " con el número " + documento
                + " asignado y sin enviar. " + TextoPagoBorrador("la venta quede facturada") + FraseComprobanteImpreso(numeroBorrador) + " No la reutilice todavía: durante unos " + Entero(minutos)
                + " minutos F8 Reutilizar la mostrará como 'en envío' y no dejará reutilizarla. Pasado ese tiempo, Bradavel confirmará con la DIAN el número " + documento
                + " en los próximos envíos y, si no llegó, lo liberará; entonces podrá facturarla con F8 Reutilizar. Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// F12 message when the copy is discarded because the earlier attempt was accepted. The
        /// invoice number is shown only when there is both a number and an id. That same flag also
        /// controls the printing hint and the summary, so the summary is dropped when there is no
        /// id.
        /// </summary>
        public static string F12CopiaDescartada(string numeroFactura, int? idFacturada, string numeroBorradorCopia, DateTime fechaCopia, string resumen)
        {
            bool conNumero = !string.IsNullOrWhiteSpace(numeroFactura) && idFacturada.HasValue;
            string lo = conNumero
                ? "Esta venta ya estaba aceptada por la DIAN con su intento anterior: quedó registrada como la factura " + numeroFactura.Trim() + "."
                : "Esta venta ya estaba aceptada por la DIAN con su intento anterior y ya está registrada (búsquela en Buscar Facturas).";
            return lo + "\n\nLa copia que acaba de guardar (" + NombrarBorrador(numeroBorradorCopia, fechaCopia) + ") se descartó (no se envió). No la reutilice."
                + (conNumero ? " Imprima la factura " + numeroFactura.Trim() + " desde Buscar Facturas." : "")
                + (conNumero ? resumen ?? "" : "");
        }

        /// <summary>
        /// F12 message when the DIAN accepted this sale's document but registering it locally
        /// failed. A blank reason is left out, and a non-blank one loses its trailing periods so it
        /// fits inside the parentheses. The payment note and the closing both use
        /// SeRegistraEnLosProximosEnvios, so they always agree on whether registration is
        /// automatic.
        /// </summary>
        public static string F12VentaNuevaSinRegistrar(string documento, string numeroBorrador, int idBorrador, DateTime fechaBorrador, string motivoEnPalabras, string motivoPromocion)
        {
            return "La DIAN sí tiene aceptado el documento " + documento + " y es esta venta, pero Bradavel no pudo registrarla ahora"
                + (string.IsNullOrWhiteSpace(motivoEnPalabras) ? "." : " (" + motivoEnPalabras.Trim().TrimEnd('.') + ").")
                + "\n\nLa venta quedó guardada como el borrador " + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador)
                + " EN DUDA. " + TextoPagoBorrador(SeRegistraEnLosProximosEnvios(motivoPromocion) ? "Bradavel la registre con la DIAN" : "la venta quede registrada como factura")
                + "\n\nNO registre esta venta otra vez desde cero ni la reutilice: " + ComoSeRegistraLaVentaAceptada(motivoPromocion)
                + " Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Review-screen counterpart of F12VentaNuevaSinRegistrar. It uses the same reason handling
        /// and the same closing from ComoSeRegistraLaVentaAceptada, without the draft and payment
        /// paragraph.
        /// </summary>
        public static string RevisionSinRegistrar(string numeroBorrador, int idBorrador, DateTime fechaBorrador, string documento, string motivoEnPalabras, string motivoPromocion)
        {
            return "La DIAN sí tiene " + documento + " (borrador " + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador) + "), pero Bradavel no pudo registrarlo ahora"
                + (string.IsNullOrWhiteSpace(motivoEnPalabras) ? "." : " (" + motivoEnPalabras.Trim().TrimEnd('.') + ").")
                + " No facture esa venta de nuevo: " + ComoSeRegistraLaVentaAceptada(motivoPromocion)
                + " Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Three outcomes. Automatic registration on the next sends. "COPIA_PENDIENTE", which waits
        /// for support to remove the pending copy. Or, for "NUMERO_CON_FILA", "CUFE_EN_OTRA_FILA"
        /// and "SIN_NUMERACION", a statement that registration cannot happen by itself.
        /// </summary>
        private static string ComoSeRegistraLaVentaAceptada(string motivoPromocion)
        {
            return SeRegistraEnLosProximosEnvios(motivoPromocion)
                ? "Bradavel la registrará en los próximos envíos."
                : (motivoPromocion == "COPIA_PENDIENTE"
                    ? "Bradavel la registrará cuando soporte retire la copia pendiente de envío."
                    : "Bradavel no puede registrarla por su cuenta.");
        }

        private static bool SeRegistraEnLosProximosEnvios(string motivoPromocion)
        {
            // Works as an exclusion list. Null, unknown codes and "COPIA_EN_VUELO" all count as
            // "registered on the next sends". A new blocking code must be added here to change
            // that.
            return motivoPromocion != "COPIA_PENDIENTE" && motivoPromocion != "NUMERO_CON_FILA"
                && motivoPromocion != "CUFE_EN_OTRA_FILA" && motivoPromocion != "SIN_NUMERACION";
        }

        /// <summary>
        /// Turns a DIAN log query result into a lower-case clause for callers to embed, for example
        /// inside parentheses. A null result means the query itself could not be made.
        /// </summary>
        public static string MotivoLogsEnPalabras(ResultadoLogs respuesta)
        {
            if (respuesta == null) return "no se pudo consultar a la DIAN";
            switch (respuesta.Estado)
            {
                case EstadoLogs.SinConexion: return "no hubo conexión con el servidor de facturación electrónica";
                case EstadoLogs.Timeout: return "el servidor de facturación electrónica no respondió a tiempo";
                // The wording for an unreadable response depends on the HTTP code, which is passed
                // through to FraseRespuestaIlegible.
                case EstadoLogs.RespuestaIlegible: return FraseRespuestaIlegible(respuesta.CodigoHttp);
                case EstadoLogs.SinRegistro: return "el servidor no muestra un registro del documento";
                case EstadoLogs.SoloRechazados: return "los registros consultados no muestran una aceptación con ese número";
                case EstadoLogs.EnProceso: return "la DIAN todavía está validando el documento";
                case EstadoLogs.NumeroYaProcesado: return "la DIAN dice que el número ya fue procesado pero no muestra el documento";
                case EstadoLogs.Pendiente: return "el registro no indica si el documento fue aceptado o rechazado";
                case EstadoLogs.RechazadoPropio: return "la DIAN rechazó este mismo envío";
                case EstadoLogs.AceptadoPropio: return "la DIAN sí confirmó el documento";
                // For a document accepted under another submission, `AceptadoNoComparable` decides
                // between "could not be compared" and "is not this send's document".
                case EstadoLogs.AceptadoAjeno: return respuesta.AceptadoNoComparable
                    ? "el documento aceptado no se pudo comparar"
                    : "el documento aceptado no es el de este envío";
                // Any state not listed, including values added to EstadoLogs later, falls back to
                // this generic clause.
                default: return "no se pudo confirmar";
            }
        }

        // Si la copia descartada se pagó con vale o generó vale por el sobrante, ese movimiento no se deshace
        // solo y soporte debe restituirlo a mano.
        public static string AdvertenciaValesDeCopia(IList<ValeDeFactura> vales)
        {
            // Builds one bullet line per voucher, in list order. `vales` must not be null. An
            // empty list gives the header with no bullet lines.
            StringBuilder detalle = new StringBuilder();
            foreach (ValeDeFactura v in vales)
                detalle.Append("\n• Vale No. " + (v.Numero ?? "").Trim() + ", " + v.Relacion
                    + (v.ValorUsado.HasValue ? " por $" + Math.Round(v.ValorUsado.Value, 0).ToString("N0", CulturaCO) : "")
                    + ": " + v.AccionDeSoporte + ".");
            return "La copia descartada se pagó con vale o generó un vale por el sobrante. Ese movimiento no se deshace solo; soporte debe restituirlo a mano:"
                + detalle
                + "\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// F12 message when the DIAN holds the earlier attempt's number but it could not be
        /// confirmed. A null root-draft number drops the parenthetical. A blank reason is replaced
        /// by a plain period, and a non-blank one is trimmed of trailing periods.
        /// </summary>
        public static string F12CopiaPendiente(string documento, string numeroBorradorRaiz, DateTime fechaRaiz, string numeroBorradorCopia, DateTime fechaCopia, string motivo)
        {
            return "La DIAN ya tiene el número " + documento + ", que era del intento anterior de esta misma venta" + (numeroBorradorRaiz == null ? "" : " (el borrador " + NombrarBorrador(numeroBorradorRaiz, fechaRaiz) + ")")
                + ", pero no se pudo confirmar" + (string.IsNullOrWhiteSpace(motivo) ? "." : ": " + motivo.Trim().TrimEnd('.') + ".")
                + "\n\nLa copia que acaba de guardar (" + NombrarBorrador(numeroBorradorCopia, fechaCopia) + ") queda en espera y NO se envía; Bradavel seguirá intentando registrar la venta original en los próximos envíos. No la facture de nuevo.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Message for a number already processed whose owning draft is not registered.
        /// "COPIA_EN_VUELO" takes its own path, which says how the copy in progress will resolve
        /// and does not ask for support. Every other code names the reason and sends the case to
        /// support.
        /// </summary>
        public static string Regla90DuenoNoRegistrado(string documento, string numeroBorradorDueno, int idDueno, DateTime fechaDueno, string motivoPromocion, int? idCopiaEnVuelo = null)
        {
            if (motivoPromocion == "COPIA_EN_VUELO")
                return "La DIAN tiene el número " + documento + " del borrador " + DescribirBorrador(numeroBorradorDueno, idDueno, fechaDueno)
                    + ", y " + CopiaEnVueloEnPalabras(idCopiaEnVuelo, true) + ". "
                    + ComoSeResuelveCopiaEnVuelo(idCopiaEnVuelo, true) + " No descarte ni refacture esa venta.";
            return "La DIAN tiene el número " + documento + " del borrador " + DescribirBorrador(numeroBorradorDueno, idDueno, fechaDueno)
                + ", pero Bradavel no pudo registrarlo ahora (" + MotivoPromocionEnPalabras(motivoPromocion) + "). No descarte ni refacture esa venta; contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        public static string MotivoPromocionEnPalabras(string motivo)
        {
            // Convenience overload that passes a null copy id. "COPIA_EN_VUELO" then describes
            // another register registering the sale, not a copy's unfinished send.
            return MotivoPromocionEnPalabras(motivo, null);
        }

        public static string MotivoPromocionEnPalabras(string motivo, int? idCopiaEnVuelo)
        {
            // Null is mapped to "", which matches no case and gets the default "falló el
            // registro".
            switch (motivo ?? "")
            {
                case "LIBRE_EN_USO": return "el número ya lo tomó otra venta";
                case "NUMERO_CON_FILA": return "otra factura ya tiene ese número";
                case "CUFE_EN_OTRA_FILA": return "el CUFE ya está registrado en otra factura";
                case "COPIA_FACTURADA": return "otro documento de la misma venta ya está facturado";
                case "COPIA_PENDIENTE": return "una copia de la misma venta está pendiente de envío";
                case "COPIA_EN_VUELO": return CopiaEnVueloEnPalabras(idCopiaEnVuelo, false);
                case "YA_NO_ES_BORRADOR": return "el borrador cambió mientras se registraba";
                case "SIN_NUMERACION": return "la numeración ya no existe";
                default: return "falló el registro";
            }
        }

        /// <summary>
        /// `deOtraVenta` chooses "esa" for a sale seen from elsewhere and "esta" for the sale on
        /// screen. A known copy id chooses the unfinished-send wording. Without an id, the text
        /// says another register is registering the sale right now.
        /// </summary>
        private static string CopiaEnVueloEnPalabras(int? idCopiaEnVuelo, bool deOtraVenta)
        {
            string laVenta = (deOtraVenta ? "esa" : "esta") + " misma venta";
            return (idCopiaEnVuelo.HasValue ? "otra copia de " + laVenta + " tiene un envío a la DIAN que todavía no termina" : "otra caja está registrando " + laVenta + " en este momento");
        }

        private static string ComoSeResuelveCopiaEnVuelo(int? idCopiaEnVuelo, bool deOtraVenta)
        {
            // With a copy id, registration waits for that send to resolve. Without one, the text
            // promises automatic registration within MinutosEnVueloVigente minutes. The duplicate
            // warning is always appended with the same id and pronoun.
            return (idCopiaEnVuelo.HasValue ? "Bradavel registrará la venta cuando ese envío se resuelva. " : "Bradavel la registrará sola en los próximos envíos (puede tardar hasta " + Entero(ReglasConfirmacionNumero.MinutosEnVueloVigente) + " minutos). ")
                + AdvertenciaDuplicadoCopiaEnVuelo(idCopiaEnVuelo, deOtraVenta);
        }

        private static string AdvertenciaDuplicadoCopiaEnVuelo(int? idCopiaEnVuelo, bool deOtraVenta)
        {
            string esa = deOtraVenta ? "esa" : "esta";
            // Both branches end in "… misma venta y … avisará para anular uno con nota crédito",
            // so the demonstrative is repeated in front of "misma venta".
            return (idCopiaEnVuelo.HasValue ? "Si ese otro envío también queda aceptado, la DIAN tendrá dos documentos de " + esa : "Si la otra caja también deja facturada " + esa + " venta, la DIAN tendrá dos documentos de " + esa) + " misma venta y Bradavel avisará" + " para anular uno con nota crédito.";
        }

        private static string CierreCopiaEnVueloQueBloquea(int? idCopiaEnVuelo, string tecla)
        {
            // The result starts with its own ". " or "; ", so the caller's sentence must end
            // without punctuation. Without a copy id, the text tells the user to retry with the
            // given key on the same draft.
            return idCopiaEnVuelo.HasValue ? ". Bradavel registrará la venta cuando ese envío se resuelva."
                : "; espere unos segundos e intente de nuevo con " + tecla + " sobre este mismo borrador.";
        }

        /// <summary>
        /// F12 version for a sale accepted at the DIAN but blocked by a copy in progress. It passes
        /// `false`, so the sentences use "esta". It also promises registration no sooner than
        /// MinutosEnVueloVigente minutes after the sale was saved.
        /// </summary>
        public static string F12VentaNuevaSinRegistrarPorCopiaEnVuelo(string documento, string numeroBorrador, int idBorrador, DateTime fechaBorrador, int? idCopiaEnVuelo)
        {
            return "La DIAN sí tiene aceptado el documento " + documento + " y es esta venta, pero " + MotivoPromocionEnPalabras("COPIA_EN_VUELO", idCopiaEnVuelo)
                + ". Bradavel la registrará sola en los próximos envíos, pero no antes de unos " + Entero(ReglasConfirmacionNumero.MinutosEnVueloVigente) + " minutos desde que se guardó esta venta. "
                + AdvertenciaDuplicadoCopiaEnVuelo(idCopiaEnVuelo, false)
                + "\n\nLa venta quedó guardada como el borrador " + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador)
                + " EN DUDA. " + TextoPagoBorrador("Bradavel la registre con la DIAN")
                + "\n\nNO registre esta venta otra vez desde cero ni la reutilice.";
        }

        /// <summary>
        /// Review-screen version. It passes `true`, so the copy-in-progress sentences say "esa
        /// misma venta" because they refer to another draft.
        /// </summary>
        public static string RevisionSinRegistrarPorCopiaEnVuelo(string numeroBorrador, int idBorrador, DateTime fechaBorrador, string documento, int? idCopiaEnVuelo)
        {
            return "La DIAN sí tiene " + documento + " (borrador " + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador) + "), pero "
                + CopiaEnVueloEnPalabras(idCopiaEnVuelo, true) + ". "
                + ComoSeResuelveCopiaEnVuelo(idCopiaEnVuelo, true) + " No facture esa venta de nuevo.";
        }

        /// <summary>
        /// Shown when an earlier draft's document already holds the number and a copy is in
        /// progress. Nothing was saved, and the user must save again with F12. Only with a copy id
        /// does it add that waiting may take up to MinutosEnVueloVigente minutes.
        /// </summary>
        public static string PromocionPorFechaConCopiaEnVuelo(string documento, int? idCopiaEnVuelo)
        {
            return "La DIAN ya tiene el número " + documento + " con el documento de un borrador anterior, y "
                + CopiaEnVueloEnPalabras(idCopiaEnVuelo, true)
                + ", así que Bradavel no pudo registrarlo ahora.\n\nLa factura que está en pantalla NO se guardó. Espere un momento e intente guardar de nuevo con F12"
                + (idCopiaEnVuelo.HasValue
                    ? "; si la caja que estaba enviando esa copia se cerró durante el envío, esto puede tardar hasta " + Entero(ReglasConfirmacionNumero.MinutosEnVueloVigente) + " minutos."
                    : ".");
        }
    }
}
