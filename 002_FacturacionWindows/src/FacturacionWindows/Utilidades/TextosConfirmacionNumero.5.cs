/*
 * Builds the Spanish messages a cashier sees when saving, sending, reusing or annulling a sale
 * runs into trouble with its DIAN number, plus short technical detail lines for support. F12 texts
 * cover failed or uncertain sends, F9 texts cover annulling invoices and drafts, and F8 and F6
 * texts cover reusing and resending. Every method is a pure string builder with no shared state,
 * so they can be called in any order. Shared fragments such as ColaBorradorSinFacturar,
 * HechoPendienteLenta, PendienteSinEstadoDeEsteEnvio and FraseDeLaTecla keep repeated sentences
 * identical across messages. The Detalle methods mostly feed their pieces through UnirDetalleF9,
 * which drops blank parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FacturacionWindows.Models;

namespace FacturacionWindows.Utilidades
{
    public static partial class TextosConfirmacionNumero
    {
        // ------------------------------------------------------------------
        // F12: otra caja está facturando justo la misma venta.
        // ------------------------------------------------------------------

        public static string F12ReservaConFamiliaOcupada(bool soloGuardar, string nombreBorrador, string numeroBorrador)
        {
            // The draft name decides two things here: the wording of the saved-as sentence, and
            // whether the printed-receipt sentence can appear at all.
            bool conNombre = !string.IsNullOrWhiteSpace(nombreBorrador);
            // The receipt sentence needs both a name and a number. A number with a blank name
            // yields nothing, so the message never cites a receipt number for a sale described
            // only as "borrador".
            string comprobante = conNombre && !string.IsNullOrWhiteSpace(numeroBorrador)
                ? " El comprobante impreso lleva el número " + numeroBorrador.Trim() + " y NO es un documento electrónico."
                : "";
            // soloGuardar picks between "not left PENDING" and "not sent" wording. The rest of the
            // message is the same in both cases and tells the cashier to check Buscar Facturas
            // before using F8 Reutilizar.
            return "Otra caja está registrando esta misma venta en este momento, así que a este documento no se le asignó número "
                + (soloGuardar ? "y no quedó como PENDIENTE de envío a la DIAN." : "ni se envió a la DIAN.")
                + "\n\nLa venta quedó guardada como " + (conNombre ? nombreBorrador.Trim() : "borrador") + "."
                + comprobante
                + " Si ya recibió el dinero, no lo cobre de nuevo.\n\nEspere unos segundos y revise en Buscar Facturas"
                + " si la venta ya está facturada: si lo está, NO la facture de nuevo; si no, factúrela con F8 Reutilizar.";
        }

        // ------------------------------------------------------------------
        // Borrador sin facturar (F12): la venta quedó guardada sin número enviado.
        // ------------------------------------------------------------------

        public static string F12SoloGuardarSinPendiente(string causaVisible, string nombreBorrador, string numeroBorrador)
        {
            // A blank causaVisible falls back to a generic cannot-finish sentence that already
            // says the document is not pending. A non-blank cause gets that statement as its own
            // paragraph after the trimmed cause.
            string causa = !string.IsNullOrWhiteSpace(causaVisible)
                ? causaVisible.Trim() + "\n\nEl documento no quedó como PENDIENTE de envío a la DIAN."
                : "Bradavel no pudo terminar de preparar el documento, así que no quedó como PENDIENTE de envío a la DIAN.";
            // ColaBorradorSinFacturar begins with a blank line, so it is appended straight after
            // the cause with no extra separator.
            return causa + ColaBorradorSinFacturar(nombreBorrador, numeroBorrador)
                + "\n\nLa venta se conserva como borrador. Puede continuar con la siguiente venta.";
        }

        /// <summary>
        /// Used when the CUFE already belongs to another registered invoice. Unlike the other draft
        /// messages, this one tells the cashier not to reuse the draft and to go to support.
        /// </summary>
        public static string F12SoloGuardarCufeDuplicado(string nombreBorrador, string numeroBorrador)
        {
            // The tail from ColaBorradorSinFacturar goes between the reason and the support
            // instructions, so the saved-as and payment sentences read before the do-not-reuse
            // warning.
            return "Bradavel encontró que el código de la DIAN (CUFE) de este documento ya pertenece a otra factura registrada"
                + " en Bradavel, así que el documento no quedó como PENDIENTE de envío a la DIAN."
                + ColaBorradorSinFacturar(nombreBorrador, numeroBorrador)
                + "\n\nNo la reutilice todavía ni la registre otra vez desde cero: contacte a soporte.\n\n"
                + "Envíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Shared tail for the F12 messages below. It opens with "\n\n", names where the sale was
        /// saved, adds TextoPagoBorrador and, when possible, the printed-receipt sentence.
        /// </summary>
        private static string ColaBorradorSinFacturar(string nombreBorrador, string numeroBorrador)
        {
            // A blank name becomes the generic word "borrador". Trimming happens only after this
            // check, so a null name is never trimmed.
            bool conNombre = !string.IsNullOrWhiteSpace(nombreBorrador);
            // As in F12ReservaConFamiliaOcupada, the receipt sentence needs both a non-blank name
            // and a non-blank number. Otherwise it collapses to an empty string.
            string comprobante = conNombre && !string.IsNullOrWhiteSpace(numeroBorrador)
                ? " El comprobante impreso lleva el número " + numeroBorrador.Trim() + " y NO es un documento electrónico."
                : "";
            // The ". " after the name leaves a space before the payment sentence from
            // TextoPagoBorrador. The receipt sentence supplies its own leading space.
            return "\n\nLa venta quedó guardada como " + (conNombre ? nombreBorrador.Trim() : "borrador") + ". "
                + TextoPagoBorrador("la venta quede facturada") + comprobante;
        }

        /// <summary>
        /// Used when the numbering has handed out its last authorized number. The shared closing
        /// TEXTO_SALIDA_NUMERACION_AGOTADA ends the message, as it does in
        /// F12NumeracionAgotadaEnReenvio.
        /// </summary>
        public static string F12NumeracionAgotada(string prefijo, bool soloGuardar, string nombreBorrador, string numeroBorrador)
        {
            // NombreNumeracion(prefijo) supplies how the numbering is named. The soloGuardar
            // wording mirrors the one in F12ReservaConFamiliaOcupada.
            return "La numeración " + NombreNumeracion(prefijo) + " ya entregó su último número autorizado, así que este documento "
                + (soloGuardar ? "no quedó como PENDIENTE de envío a la DIAN." : "no se envió a la DIAN.")
                + ColaBorradorSinFacturar(nombreBorrador, numeroBorrador)
                + TEXTO_SALIDA_NUMERACION_AGOTADA;
        }

        /// <summary>
        /// Unlike the exhausted case, this message says no number was spent. It asks for the
        /// numbering's configuration to be completed before reusing the draft with F8.
        /// </summary>
        public static string F12NumeracionSinResolucion(string prefijo, bool soloGuardar, string nombreBorrador, string numeroBorrador)
        {
            // The clause chosen by soloGuardar has no final period because " y no se gastó ningún
            // número." continues the same sentence.
            return "La numeración " + NombreNumeracion(prefijo)
                + " no tiene completa su configuración de facturación electrónica, así que este documento "
                + (soloGuardar ? "no quedó como PENDIENTE de envío a la DIAN" : "no se envió a la DIAN")
                + " y no se gastó ningún número."
                + ColaBorradorSinFacturar(nombreBorrador, numeroBorrador)
                + "\n\nHay que completar la configuración de esa numeración antes de facturar con ella; después, en Buscar"
                + " Facturas seleccione ese borrador y use F8 Reutilizar. No la registre otra vez desde cero.\n\n"
                + "Envíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Has no soloGuardar wording because the text only says the number assignment did not
        /// finish. The parameter does not change the output.
        /// </summary>
        public static string F12NumeroNoAsignado(bool soloGuardar, string nombreBorrador, string numeroBorrador)
        {
            // The recovery path here is F6 on the same draft, not F8, so the cashier is told not
            // to create a new sale or charge again.
            return "La venta ya quedó guardada, pero no se pudo completar la asignación del número."
                + ColaBorradorSinFacturar(nombreBorrador, numeroBorrador)
                + "\n\nCuando vuelva la conexión, en Buscar Facturas seleccione este mismo borrador y pulse F6 para revisar"
                + " y recuperar el envío. Bradavel comprobará lo que ya quedó registrado. No cree otra venta ni vuelva a cobrar."
                + "\n\nSi F6 indica que requiere revisión, comuníquese con soporte.";
        }

        /// <summary>
        /// Used on a resend whose number was already taken at the DIAN and whose numbering then had
        /// no numbers left.
        /// </summary>
        public static string F12NumeracionAgotadaEnReenvio(string prefijo, string numeroBorrador, DateTime fechaBorrador)
        {
            // The name passed to ColaBorradorSinFacturar is built as "el borrador " plus
            // NombrarBorrador and is never blank. So the receipt sentence appears whenever
            // numeroBorrador is not blank.
            return "El número de este envío ya lo tenía otro documento en la DIAN, y no se pudo asignar otro número para"
                + " reenviar esta venta porque la numeración " + NombreNumeracion(prefijo)
                + " ya entregó su último número autorizado."
                + ColaBorradorSinFacturar("el borrador " + NombrarBorrador(numeroBorrador, fechaBorrador), numeroBorrador)
                + TEXTO_SALIDA_NUMERACION_AGOTADA;
        }

        /// <summary>
        /// Combines an already-taken number with another cashier handling the same sale. The draft
        /// is described with DescribirBorrador, which also receives the row id.
        /// </summary>
        public static string F12SinNumeroParaReenviarFamiliaOcupada(string numeroBorrador, int idBorrador, DateTime fechaBorrador)
        {
            // Here the receipt sentence comes from FraseComprobanteImpreso rather than the inline
            // check used in ColaBorradorSinFacturar.
            return "El número de este envío ya lo tenía otro documento en la DIAN, y no se le asignó otro número para reenviar"
                + " esta venta porque otra caja está registrando esta misma venta en este momento.\n\n"
                + "La venta quedó guardada como el borrador " + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador) + "."
                + FraseComprobanteImpreso(numeroBorrador)
                + " Si ya recibió el dinero, no lo cobre de nuevo. Espere unos segundos y revise en Buscar Facturas si la venta"
                + " ya está facturada: si lo está, NO la facture de nuevo; si no, factúrela con F8 Reutilizar (saldrá con otro número).";
        }

        /// <summary>
        /// documento is inserted as given. The draft description sits inside parentheses right
        /// after the word ANULADO.
        /// </summary>
        public static string AceptadoDeBorradorAnulado(string documento, string numeroBorrador, int idBorrador, DateTime fechaBorrador)
        {
            // The message says the number will not be reused and sends the cashier to support
            // rather than offering any retry key.
            return "La DIAN tiene aceptado " + documento + ", que corresponde a un borrador ANULADO en Bradavel ("
                + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador)
                + "). El número no se volverá a usar. No facture esa venta de nuevo: contacte a soporte.\n\n"
                + "Envíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Returns only a trailing paragraph that begins with "\n\n", meant to be appended to
        /// another message about the original sale.
        /// </summary>
        public static string F12CopiaQuedaPendiente(string numeroBorradorCopia, DateTime fechaCopia)
        {
            // The copy is named with NombrarBorrador from its own number and date, not from the
            // original draft.
            return "\n\nLa copia que acaba de guardar (" + NombrarBorrador(numeroBorradorCopia, fechaCopia)
                + ") queda en espera y NO se envía ni se puede reutilizar: soporte decide qué hacer con la venta.";
        }

        /// <summary>
        /// Covers a second collision after one retry with another number. The text states that both
        /// numbers are retired.
        /// </summary>
        public static string F12OcupadoTrasReintento(string documento, string numeroBorrador, int idBorrador, DateTime fechaBorrador)
        {
            // Unlike F12SinNumeroParaReenviar, the opening names the colliding document.
            // FraseComprobanteImpreso is placed after the payment sentences.
            return "El número " + documento + " también lo tiene otro documento en la DIAN (ya se había reintentado una vez"
                + " con otro número). Los números no se volverán a usar.\n\nLa venta quedó guardada como el borrador "
                + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador)
                + " y puede facturarse de nuevo con F8 Reutilizar (saldrá con otro número). El pago se registrará en caja"
                + " cuando la venta quede facturada con F8 Reutilizar. Si ya recibió el dinero, no lo cobre de nuevo."
                + FraseComprobanteImpreso(numeroBorrador)
                + " Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Case where the DIAN reports the number as processed and still in validation, and this
        /// sale was already resent once, so it is not resent again.
        /// </summary>
        public static string F12Regla90EnProceso(string documento, string numeroBorrador, int idBorrador, DateTime fechaBorrador)
        {
            // The receipt sentence is written unconditionally. (numeroBorrador ?? "") keeps a null
            // number from throwing, which would otherwise happen on Trim.
            return "La DIAN respondió que el número " + documento + " ya fue procesado, y tiene en validación un documento"
                + " con ese número (estado 'En proceso'); todavía no se sabe si es el de esta venta. Como esta venta ya se"
                + " había reenviado una vez con otro número, no se reenvía de nuevo.\n\nNo la vuelva a enviar ni reutilice"
                + " el borrador: Bradavel la confirmará automáticamente en los próximos envíos. Puede seguir facturando.\n\n"
                + "La venta quedó guardada como el borrador " + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador)
                + " en validación. " + TextoPagoBorrador("Bradavel confirme la venta con la DIAN")
                + " El comprobante impreso lleva el número " + (numeroBorrador ?? "").Trim()
                + " y NO es un documento electrónico.\n\nSi pasa de 48 horas sin cambiar, contacte a soporte.";
        }

        /// <summary>
        /// Differs from F12Regla90EnProceso in that the document in validation is known to be this
        /// same sale. The draft is named with NombrarBorrador, which takes no row id.
        /// </summary>
        public static string F12Regla90EnValidacionDeEstaVenta(string documento, string numeroBorrador, DateTime fechaBorrador)
        {
            // Both Regla90 texts end with the same 48-hour support notice and the same receipt
            // sentence, taken from (numeroBorrador ?? "").Trim().
            return "La DIAN respondió que el número " + documento + " ya fue procesado: es el documento de esta misma venta,"
                + " que la DIAN recibió y todavía está validando. Por eso no se reenvió con otro número.\n\nNo la vuelva a"
                + " enviar ni reutilice el borrador: Bradavel la confirmará al guardar con F12 las próximas facturas electrónicas."
                + " Puede seguir facturando.\n\nLa venta quedó guardada como el borrador "
                + NombrarBorrador(numeroBorrador, fechaBorrador) + " en validación. "
                + TextoPagoBorrador("Bradavel confirme la venta con la DIAN")
                + " El comprobante impreso lleva el número " + (numeroBorrador ?? "").Trim()
                + " y NO es un documento electrónico.\n\nSi pasa de 48 horas sin cambiar, contacte a soporte.";
        }

        /// <summary>
        /// Used when the DIAN reports the number as processed but the log lookup could not confirm
        /// which sale owns it. The draft is labelled EN DUDA instead of being resent.
        /// </summary>
        public static string F12Regla90SinConfirmarAntesDeReenviar(string documento, string numeroBorrador, DateTime fechaBorrador,
            ResultadoLogs respuesta, bool pendienteDeEsteEnvio)
        {
            // A null category from CategoriaDeLogs goes through GetValueOrDefault in both checks
            // below. It therefore compares as default(CategoriaFallaServidor).
            CategoriaFallaServidor? categoria = ClasesFallaEnvio.CategoriaDeLogs(respuesta);
            // Trim then TrimEnd('.') then "." leaves exactly one final period. For example, " Sin
            // respuesta.. " becomes "Sin respuesta." The internet note is added only for
            // NoDisponible.
            string motivo = MotivoLogsEnPalabras(respuesta).Trim().TrimEnd('.') + "."
                + (categoria.GetValueOrDefault() == CategoriaFallaServidor.NoDisponible ? " No es un problema de su internet." : "");
            // Support is required when the pending record came from this very send or the log
            // category is Rechazo. Otherwise Bradavel rechecks on later F12 saves.
            bool aSoporte = pendienteDeEsteEnvio || categoria.GetValueOrDefault() == CategoriaFallaServidor.Rechazo;
            // The only branch in the text is the closing sentence, chosen by aSoporte. Everything
            // before it is the same whether support is needed or not.
            return "La DIAN respondió que el número " + documento + " ya fue procesado antes y, al consultar a la DIAN a qué"
                + " venta pertenece, " + motivo
                + " Como podría ser el documento de esta misma venta, no se reenvió con otro número.\n\n"
                + "La venta quedó guardada como el borrador " + NombrarBorrador(numeroBorrador, fechaBorrador) + " EN DUDA. "
                + TextoPagoBorrador("la venta quede facturada")
                + " El comprobante impreso NO es un documento electrónico.\n\nNO registre esta venta otra vez desde cero ni la"
                + " reutilice todavía: "
                + (aSoporte
                    ? "contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte."
                    : "Bradavel la volverá a revisar al guardar con F12 las próximas facturas electrónicas.");
        }

        /// <summary>
        /// Used when the processed-number answer could not be tied to a document. yaSeReenvio adds
        /// the explanation that a second resend is not attempted.
        /// </summary>
        public static string F12OcupadoSinConcluir(string documento, string numeroBorrador, int idBorrador, DateTime fechaBorrador,
            string motivoEnPalabras, bool yaSeReenvio)
        {
            // A blank reason adds nothing. Otherwise the reason is trimmed, stripped of trailing
            // periods and wrapped as " (reason)" before the sentence's own period.
            string motivo = string.IsNullOrWhiteSpace(motivoEnPalabras)
                ? ""
                : " (" + motivoEnPalabras.Trim().TrimEnd('.') + ")";
            // The two branches end in lowercase "el" or capital "El" so that both read correctly
            // before " número ". With yaSeReenvio true the sentence runs on after a semicolon.
            return "La DIAN respondió que el número " + documento + " ya fue procesado, y no se pudo confirmar a qué documento"
                + " pertenece" + motivo + ". "
                + (yaSeReenvio
                    ? "Como esta venta ya se había reenviado una vez con otro número, no se reenvía de nuevo; el"
                    : "El")
                + " número " + documento + " no se volverá a usar.\n\nLa venta quedó guardada como el borrador "
                + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador)
                + ". El pago se registrará en caja cuando la venta quede facturada con F8 Reutilizar. Si ya recibió el dinero,"
                + " no lo cobre de nuevo. El comprobante impreso NO es un documento electrónico.\n\nNo se sabe si la DIAN ya"
                + " tiene facturada esta venta. NO la registre otra vez desde cero, y antes de facturarla con F8 Reutilizar"
                + " envíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Same closing as F12SinNumeroParaReenviarFamiliaOcupada minus the other-cashier clause.
        /// It also adds the cash-registration sentence and a support contact.
        /// </summary>
        public static string F12SinNumeroParaReenviar(string numeroBorrador, int idBorrador, DateTime fechaBorrador)
        {
            // The draft is described with DescribirBorrador (number, id, date). The receipt phrase
            // comes from FraseComprobanteImpreso.
            return "El número de este envío ya lo tenía otro documento en la DIAN y no se pudo asignar otro número para"
                + " reenviar esta venta.\n\nLa venta quedó guardada como el borrador "
                + DescribirBorrador(numeroBorrador, idBorrador, fechaBorrador)
                + " y puede facturarse de nuevo con F8 Reutilizar (saldrá con otro número). El pago se registrará en caja"
                + " cuando la venta quede facturada con F8 Reutilizar. Si ya recibió el dinero, no lo cobre de nuevo."
                + FraseComprobanteImpreso(numeroBorrador)
                + " Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// The F9 variant of a slow or down DIAN service: it explains that the invoice cannot be
        /// annulled yet and points to F6 with the same number.
        /// </summary>
        public static string F9PendienteLentaUsarF6(string documento)
        {
            // HechoPendienteLenta already ends with a space, so the F9-specific text is
            // concatenated without a separator.
            return HechoPendienteLenta(documento)
                + "Mientras no la acepte o la rechace, la factura no se puede anular.\n\n"
                + "No la facture de nuevo. Use F6 sobre esta factura para reenviarla con el mismo "
                + "número. Si la DIAN la acepta, la anulación con F9 se hará con nota crédito electrónica.";
        }

        /// <summary>
        /// The F8 variant of the same fact: the copy was not opened, to avoid invoicing the same
        /// sale twice.
        /// </summary>
        public static string F8PendienteLentaUsarF6(string documento)
        {
            // Shares HechoPendienteLenta with F9PendienteLentaUsarF6, so both messages open with
            // the same sentence.
            return HechoPendienteLenta(documento)
                + "No se abrió la copia: reutilizarla ahora podría facturar la misma venta dos veces.\n\n"
                + "Use F6 sobre esta factura para reenviarla con el mismo número.";
        }

        /// <summary>
        /// Shared opening sentence for the two PendienteLenta messages. The trailing space is part
        /// of the contract with its callers.
        /// </summary>
        private static string HechoPendienteLenta(string documento)
        {
            // documento is concatenated without trimming. A null value becomes empty through
            // string concatenation rather than throwing.
            return "La DIAN no validó el último envío de la factura " + documento
                + " porque su sistema estaba lento o fuera de servicio. ";
        }

        /// <summary>
        /// Returns a lowercase clause ending in a period, for use inside a larger sentence.
        /// idFacturada does not affect the text.
        /// </summary>
        public static string DescribirCopiaDescartada(string documento, int idFacturada, bool esRaiz = false)
        {
            // A blank document shows as "(sin número)" so the clause never ends in "la factura ."
            string fac = string.IsNullOrWhiteSpace(documento) ? "(sin número)" : documento.Trim();
            // esRaiz chooses who invoiced the sale: a later F8 copy when true, the earlier attempt
            // when false.
            return "la facturó " + (esRaiz ? "una copia posterior (F8 Reutilizar)" : "su intento anterior")
                + " como la factura " + fac + ".";
        }

        /// <summary>
        /// Lowercase explanation of why a similar invoice blocks this sale. The leida flag decides
        /// whether the other invoice's number can be cited.
        /// </summary>
        public static string DescribirFacturaParecida(string numeroFactura, int idFactura, bool leida)
        {
            // When the other invoice could not be read, the number is ignored and the text says
            // the match could not be checked.
            if (!leida)
            {
                // This branch says only that client and total match. It makes no claim that the
                // other invoice is a copy.
                return "el número del intento anterior de esta venta ya está en otra factura con el mismo cliente y"
                    + " total; no se pudo leer esa factura para comprobar si es esta misma venta.";
            }

            // A read invoice with a blank number is called "otra factura" rather than printing an
            // empty number.
            string fac = string.IsNullOrWhiteSpace(numeroFactura) ? "otra factura" : ("la factura " + numeroFactura.Trim());
            // Spells out that the matching invoice has the same client and total but is not marked
            // as an F8 copy of this sale.
            return "el número del intento anterior de esta venta ya está en " + fac
                + ", que tiene el mismo cliente y total que esta venta, pero no figura como una copia (F8 Reutilizar) de ella.";
        }

        /// <summary>
        /// Used when, during the send, the number ended up on another invoice and this sale was
        /// closed as a draft that was not invoiced.
        /// </summary>
        public static string F12CerradaPorOtraFila(string documento, string numeroBorrador, DateTime fechaBorrador)
        {
            // The text asks the cashier to check Buscar Facturas first and use F8 only if the sale
            // is not yet invoiced.
            return "Mientras se enviaba este documento, el número " + documento + " quedó registrado en otra factura"
                + " y esta venta se cerró como el borrador " + NombrarBorrador(numeroBorrador, fechaBorrador)
                + " (no se facturó)."
                + FraseComprobanteImpreso(numeroBorrador)
                + " Si ya recibió el dinero, no lo cobre de nuevo."
                + "\n\nRevise en Buscar Facturas si la venta ya está facturada; si no, factúrela con"
                + " F8 Reutilizar. Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// A "\n\n"-prefixed paragraph that is appended to a previous message to say no further
        /// retry is made.
        /// </summary>
        public static string F12NoSeReintentaDeNuevo(string numeroBorrador)
        {
            // The blank check guards the Trim below. A missing number falls back to the generic
            // word "borrador".
            bool conNumero = !string.IsNullOrWhiteSpace(numeroBorrador);
            // Repeats the F8 and cash-registration sentences used in F12SinNumeroParaReenviar, so
            // both end the same way.
            return "\n\nNo se reintenta de nuevo: la venta quedó guardada como "
                + (conNumero ? "el borrador " + numeroBorrador.Trim() : "borrador")
                + " y puede facturarse con F8 Reutilizar (saldrá con otro número). El pago se registrará en caja cuando la"
                + " venta quede facturada con F8 Reutilizar. Si ya recibió el dinero, no lo cobre de nuevo."
                + FraseComprobanteImpreso(numeroBorrador)
                + " Contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Short progress text shown while the last send's status is being queried. It has no
        /// follow-up instructions.
        /// </summary>
        public static string MensajeConsultaPendienteSinConcluir(string documento)
        {
            // The trailing "..." marks it as an in-progress notice, not a result.
            return "Consultando a la DIAN en qué quedó el último envío de la factura " + documento + "...";
        }

        /// <summary>
        /// horas is the time the document has been pending. At 48 or more the retry hint is
        /// dropped, and CierreSoporteEnValidacion receives horas to shape the closing.
        /// </summary>
        public static string F9PendienteEnValidacion(string documento, int horas)
        {
            // For example, horas 47 keeps the "use F9 again in a few minutes" sentence, while
            // horas 48 leaves only the closing from CierreSoporteEnValidacion.
            return "La DIAN recibió la factura " + documento + " y todavía la está validando (estado 'En proceso'). Mientras no termine, la factura no se puede anular: si la DIAN la acepta, la anulación tiene que hacerse con nota crédito electrónica."
                + "\n\nNo la facture de nuevo. "
                + (horas >= 48
                    ? ""
                    : "En unos minutos use F9 otra vez: Bradavel consultará primero a la DIAN. ")
                + CierreSoporteEnValidacion(horas, false);
        }

        /// <summary>
        /// The F8 counterpart. It uses an explicit branch instead of the inline ternary but applies
        /// the same 48-hour cut.
        /// </summary>
        public static string F8PendienteEnValidacion(string documento, int horas)
        {
            // The shared opening explains why the copy was not opened. Both branches append to it.
            string t = "La DIAN recibió la factura " + documento + " y todavía la está validando "
                + "(estado 'En proceso'). Si la acepta, esta venta queda facturada con ese número, así que "
                + "no se abrió la copia: reutilizarla ahora podría facturar la misma venta dos veces.";
            // The threshold is inclusive, the same as the other Pendiente texts.
            if (horas >= 48)
            {
                // Past the limit, the F6 retry suggestion is left out.
                return t + "\n\nNo la facture de nuevo. "
                    + CierreSoporteEnValidacion(horas, false);
            }
            // Below 48 hours the cashier is sent to F6, and the text says an already accepted
            // invoice is registered without a resend.
            return t + "\n\nEn unos minutos use F6 sobre esta factura: Bradavel consultará primero a la DIAN y, si ya la"
                + " aceptó, la registrará sin reenviarla. " + CierreSoporteEnValidacion(horas, false);
        }

        /// <summary>
        /// The case of an invoice annulled locally but still in DIAN validation. Acceptance would
        /// require a credit note.
        /// </summary>
        public static string F6PendienteAnuladaEnValidacion(string documento, int horas)
        {
            // The same 48-hour rule decides whether the F6 retry sentence is included.
            return "La DIAN recibió la factura " + documento + " y todavía la está validando (estado 'En proceso')."
                + " Aunque está anulada en Bradavel, la DIAN podría aceptarla: si la acepta, hará falta una nota crédito"
                + " electrónica." + "\n\nNo la facture de nuevo. "
                + (horas >= 48
                    ? ""
                    : "En unos minutos use F6 otra vez sobre esta factura: Bradavel consultará primero a la DIAN. ")
                + CierreSoporteEnValidacion(horas, false);
        }

        /// <summary>
        /// Order matters: deEsteEnvio wins before the hours check. So an answer from this very send
        /// always goes to the support message, even when horas is under 48.
        /// </summary>
        public static string F9PendienteSinEstado(string documento, int horas, bool deEsteEnvio)
        {
            // With "F9" as the key, the shared helper picks the cannot-annul sentence through
            // FraseDeLaTecla.
            if (deEsteEnvio) return PendienteSinEstadoDeEsteEnvio(documento, "F9");
            // From 48 hours on, the generic past-deadline message replaces the retry advice.
            if (horas >= 48)
                return PendienteSinEstadoPasadoElPlazo(documento, "F9", horas);

            // The remaining case is recent and not from this send, so the cashier is told to try
            // F9 again shortly.
            return "La consulta al servidor de facturación electrónica todavía no indica si la DIAN aceptó o rechazó la factura "
                + documento + ". Mientras no se sepa, la factura no se puede anular: si la DIAN la aceptó, la anulación"
                + " tiene que hacerse con nota crédito electrónica.\n\nNo la facture de nuevo. En unos minutos use F9 otra vez. "
                + CierreSoporteEnValidacion(horas, false);
        }

        /// <summary>
        /// Same order of checks as F9PendienteSinEstado, with wording for an invoice already
        /// annulled locally.
        /// </summary>
        public static string F6PendienteAnuladaSinEstado(string documento, int horas, bool deEsteEnvio)
        {
            // Passing "F6" makes FraseDeLaTecla return FRASE_F6_ANULADA_PODRIA_ESTAR_VIGENTE.
            if (deEsteEnvio) return PendienteSinEstadoDeEsteEnvio(documento, "F6");
            // The hours threshold, applied only when the answer did not come from this send.
            if (horas >= 48)
                return PendienteSinEstadoPasadoElPlazo(documento, "F6", horas);

            // Reminds the cashier that a locally annulled invoice may still be valid at the DIAN.
            return "La consulta al servidor de facturación electrónica todavía no indica si la DIAN aceptó o rechazó la factura "
                + documento + ". Aunque está anulada en Bradavel, la DIAN podría tenerla vigente.\n\n"
                + "No la facture de nuevo. En unos minutos use F6 otra vez sobre esta factura. "
                + CierreSoporteEnValidacion(horas, false);
        }

        /// <summary>
        /// Shared message for the past-48-hour case. The key-specific middle sentence comes from
        /// FraseDeLaTecla.
        /// </summary>
        private static string PendienteSinEstadoPasadoElPlazo(string documento, string tecla, int horas)
        {
            // The F9 and F8 phrases are passed in, and the F6 phrase is chosen inside
            // FraseDeLaTecla.
            return "La consulta al servidor de facturación electrónica todavía no indica si la DIAN aceptó o rechazó la factura "
                + documento + ". " + FraseDeLaTecla(tecla,
                    "Mientras no se sepa, la factura no se puede anular.",
                    "No se abrió la copia: reutilizarla ahora podría facturar la misma venta dos veces.")
                + "\n\nNo la facture de nuevo. " + CierreSoporteEnValidacion(horas, false);
        }

        /// <summary>
        /// Shared message when the DIAN answered this very send without a verdict. It names the key
        /// so the cashier knows pressing it again will not help.
        /// </summary>
        private static string PendienteSinEstadoDeEsteEnvio(string documento, string tecla)
        {
            // tecla appears both in the text and as the selector for FraseDeLaTecla, so the key
            // must be passed exactly as "F9", "F6" or "F8".
            return "La DIAN respondió sobre el último envío de la factura " + documento + " sin decir si lo aceptó"
                + " o lo rechazó, y esa respuesta no cambia aunque vuelva a usar " + tecla + ". "
                + FraseDeLaTecla(tecla,
                    "Mientras no se sepa, la factura no se puede anular.",
                    "No se abrió la copia: reutilizarla ahora podría facturar la misma venta dos veces.")
                + "\n\nNo la facture de nuevo: contacte a soporte.\n\nEnvíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// An exact, case-sensitive comparison: "f9" would not match.
        /// </summary>
        private static bool EsTeclaF9(string tecla) => tecla == "F9";

        /// <summary>
        /// Picks the key-specific sentence: the F9 phrase for "F9", the F6 constant for "F6", and
        /// the F8 phrase for anything else.
        /// </summary>
        private static string FraseDeLaTecla(string tecla, string fraseF9, string fraseF8)
        {
            // F9 is checked first.
            if (EsTeclaF9(tecla)) return fraseF9;
            // Any key other than "F6" reaches fraseF8. That includes "F8" and any unexpected
            // value.
            return tecla == "F6" ? FRASE_F6_ANULADA_PODRIA_ESTAR_VIGENTE : fraseF8;
        }

        /// <summary>
        /// A detail line comparing the resolution id shown in the list with the current one.
        /// </summary>
        public static string DetalleF9DocumentoCambio(int idFila, int idResolucionGrilla, int idResolucionActual)
        {
            // Invariant-culture formatting keeps these ids the same whatever the machine's
            // regional settings.
            return LineaIdFila(idFila) + " · Resolución en la lista: " +
                   idResolucionGrilla.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                   " · Resolución actual: " + idResolucionActual.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        // Une lo que sí se sepa en un solo texto; nunca deja dos barras seguidas.
        internal static string UnirDetalleF9(params string[] partes)
        {
            // Holds only the non-blank parts, trimmed, in their original order.
            var keep = new System.Collections.Generic.List<string>();
            // For example, ("Fila 3", "", null, " x ") yields "Fila 3 · x". With no non-blank
            // parts the result is "".
            foreach (string p in partes)
            {
                // Whitespace-only parts are dropped before trimming, so a part like "   " never
                // becomes an empty slot.
                if (!string.IsNullOrWhiteSpace(p)) keep.Add(p.Trim());
            }

            // string.Join puts separators only between kept items, so there is no leading or
            // trailing " · ".
            return string.Join(" · ", keep);
        }
        /// <summary>
        /// Blocks annulling a draft whose number is not yet confirmed at the DIAN and directs the
        /// cashier to F6.
        /// </summary>
        public static string F9BorradorConNumeroSinConfirmar(string numeroBorrador, DateTime fechaInserto, string documento)
        {
            // A blank document is omitted along with its trailing space, so the sentence reads "el
            // documento de esta venta" without a double space.
            return "Antes de anular el borrador " + NombrarBorrador(numeroBorrador, fechaInserto)
                + " hay que confirmar en qué quedó en la DIAN el documento "
                + (string.IsNullOrWhiteSpace(documento) ? "" : documento.Trim() + " ")
                + "de esta venta.\n\nSeleccione el borrador y oprima F6: Bradavel consultará a la DIAN"
                + " y le dirá qué hacer.\n\nNo facture esta venta otra vez mientras tanto.";
        }

        /// <summary>
        /// Combines the row line, the described number state and an optional diagnostic. Blank
        /// parts vanish through UnirDetalleF9.
        /// </summary>
        public static string DetalleF9BorradorConNumeroSinConfirmar(int idFila, string estado, string diagnostico)
        {
            // estado is run through EstadoReservaFactura.Describir, not shown raw.
            return UnirDetalleF9(
                LineaIdFila(idFila),
                "Estado del número: " + EstadoReservaFactura.Describir(estado),
                diagnostico);
        }
        /// <summary>
        /// Blocks annulment while another cashier is sending the sale. minutos is rendered through
        /// Entero.
        /// </summary>
        public static string F9BorradorEnEnvio(string numeroBorrador, DateTime fechaInserto, int minutos)
        {
            // Tells the cashier to wait and search again rather than retry F9 right away.
            return "No se puede anular el borrador " + NombrarBorrador(numeroBorrador, fechaInserto)
                + ": la venta se está enviando a la DIAN en este momento (empezó hace " + Entero(minutos)
                + " min). Espere a que termine y vuelva a buscar.";
        }

        /// <summary>
        /// The limit defaults to ReglasConfirmacionNumero.MinutosEnVueloVigente when the caller
        /// passes none.
        /// </summary>
        public static string DetalleF9BorradorEnEnvio(int idFila, string documento, int minutos, int? limite = null)
        {
            // For example, limite null with minutos 3 prints "3 (límite X)", where X is that
            // rule's value.
            int lim = limite ?? ReglasConfirmacionNumero.MinutosEnVueloVigente;
            // A blank document is shown as "not yet taken by the other cashier" rather than an
            // empty field.
            return UnirDetalleF9(
                LineaIdFila(idFila),
                "Número en envío: " + (string.IsNullOrWhiteSpace(documento)
                    ? "todavía sin número (la otra caja aún no lo ha tomado)" : documento.Trim()),
                "Minutos desde que se guardó: " + minutos.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    + " (límite " + lim.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")");
        }
        /// <summary>
        /// The draft-in-validation counterpart of F9PendienteEnValidacion, with the same inclusive
        /// 48-hour cut on the F6 hint.
        /// </summary>
        public static string F9BorradorEnValidacion(string numeroBorrador, DateTime fechaInserto, string documento, int horas)
        {
            // Uses the same blank-document trick as F9BorradorConNumeroSinConfirmar so the text
            // reads cleanly without a number.
            return "La DIAN recibió el documento " + (string.IsNullOrWhiteSpace(documento) ? "" : documento.Trim() + " ")
                + "del borrador " + NombrarBorrador(numeroBorrador, fechaInserto)
                + " y todavía lo está validando. Mientras no termine, el borrador no se puede anular: si la DIAN"
                + " lo acepta, la venta queda facturada con ese número.\n\nNo facture esta venta otra vez. "
                + (horas >= 48 ? "" : "En unos minutos seleccione el borrador y oprima F6 para ver en qué quedó. ")
                + CierreSoporteEnValidacion(horas, false);
        }

        /// <summary>
        /// Detail line for the validation case. It prints the fixed 48-hour limit next to the
        /// elapsed hours.
        /// </summary>
        public static string DetalleF9BorradorEnValidacion(int idFila, int horas, string diagnostico)
        {
            // The literal 48 matches the horas >= 48 checks used by the user-facing texts in this
            // class.
            return UnirDetalleF9(
                LineaIdFila(idFila),
                "Horas desde que se guardó: " + horas.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    + " (límite " + 48.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")",
                diagnostico);
        }
        /// <summary>
        /// Warns that the DIAN may already have accepted the sale even though it is not registered
        /// locally.
        /// </summary>
        public static string F9BorradorPuedeEstarAceptado(string numeroBorrador, DateTime fechaInserto)
        {
            // Points to F6 on the same draft as the only next step.
            return "No anule el borrador " + NombrarBorrador(numeroBorrador, fechaInserto)
                + ": la DIAN puede tener aceptado el documento de esta venta y Bradavel todavía no lo ha registrado.\n\n"
                + "Seleccione el borrador y oprima F6 para ver en qué quedó. No facture esta venta otra vez.";
        }

        /// <summary>
        /// Like the other Detalle helpers, but also accepts free-form detail text. Any blank part
        /// is dropped.
        /// </summary>
        public static string DetalleF9BorradorPuedeEstarAceptado(int idFila, string estado, string diagnostico,
            string detalleLibre)
        {
            // The order of the arguments is the order of the output.
            return UnirDetalleF9(
                LineaIdFila(idFila),
                "Estado: " + EstadoReservaFactura.Describir(estado),
                diagnostico,
                detalleLibre);
        }

        /// <summary>
        /// Builds a lowercase, article-led phrase for another attempt of the same sale, shaped to
        /// fill the otroIntento slot of F9BorradorConOtroIntentoPendiente.
        /// </summary>
        public static string NombrarOtroIntentoF9(string documento, string numeroBorrador, DateTime fechaInserto)
        {
            // The draft name is always present, so the result is never empty.
            string borrador = "borrador " + NombrarBorrador(numeroBorrador, fechaInserto);
            // Without a document the result is "el borrador …". With one it is "el documento X del
            // borrador …".
            return string.IsNullOrWhiteSpace(documento)
                ? "el " + borrador
                : "el documento " + documento.Trim() + " del " + borrador;
        }

        /// <summary>
        /// Blocks annulment while a sibling attempt is still pending at the DIAN. It also warns
        /// against refunding the client.
        /// </summary>
        public static string F9BorradorConOtroIntentoPendiente(string numeroBorrador, DateTime fechaInserto, string otroIntento)
        {
            // otroIntento is inserted between commas as an appositive, so it should not end with a
            // period.
            return "No se puede anular el borrador " + NombrarBorrador(numeroBorrador, fechaInserto)
                + " todavía: otro intento de esta misma venta, " + otroIntento
                + ", sigue pendiente en la DIAN, y si la DIAN lo acepta, la venta queda facturada.\n\n"
                + "Seleccione ese otro intento y oprima F6 para ver en qué quedó. No facture esta venta otra vez y no le"
                + " devuelva dinero al cliente mientras tanto.";
        }

        /// <summary>
        /// Confirmation prompt. The money paragraph is appended last and supplied by the caller.
        /// </summary>
        public static string F9PreguntaAnularBorrador(string numeroBorrador, DateTime fechaInserto, string parrafoDinero)
        {
            // States that annulling a draft creates no credit note, inventory return or expense
            // voucher, which is what sets it apart from annulling an invoice.
            return "¿Anular el borrador " + NombrarBorrador(numeroBorrador, fechaInserto) + "?" + "\n\n"
                    + "Un borrador no es una factura: al anularlo no se crea nota crédito, no vuelve mercancía al"
                    + " inventario y no se genera comprobante de egreso." + "\n\n" + parrafoDinero;
        }

        /// <summary>
        /// A money paragraph for a sale that already became an invoice. Null numbers become empty
        /// rather than throwing.
        /// </summary>
        public static string F9DineroYaFacturada(string numeroFactura)
        {
            // The refund warning ends the paragraph so it can close the annul prompt.
            return "Esta venta ya quedó facturada como " + (numeroFactura ?? "").Trim()
                + ": no le devuelva dinero al cliente por este borrador.";
        }

        /// <summary>
        /// A money paragraph for a sale saved as a document still pending at the DIAN.
        /// </summary>
        public static string F9DineroYaGuardadaPendiente(string documento)
        {
            // Computed once and used twice, so both mentions of the document match exactly.
            string doc = (documento ?? "").Trim();
            // Tells the cashier to send that document with F6 instead of refunding.
            return "Esta venta ya quedó guardada como el documento " + doc
                + ", pendiente de envío a la DIAN: no le devuelva dinero al cliente por este borrador."
                + " Para enviarla, seleccione el documento " + doc + " en Buscar Facturas y use F6.";
        }

        /// <summary>
        /// A blank state means no number was reserved, and that is printed instead of calling
        /// Describir.
        /// </summary>
        public static string DetalleF9PreguntaAnularBorrador(int idFila, string estado, string extras)
        {
            // extras is optional and is dropped by UnirDetalleF9 when blank.
            return UnirDetalleF9(
                LineaIdFila(idFila),
                "Estado: " + (string.IsNullOrWhiteSpace(estado) ? "sin número reservado" : EstadoReservaFactura.Describir(estado)),
                extras);
        }
        /// <summary>
        /// El estado cambió entre preguntar y anular (por ejemplo otra caja se lo llevó a la cola): se aborta y se le dice
        /// al cajero que revise, no se anula a ciegas.
        /// </summary>
        public static string F9BorradorCambioAlAnular(string numeroBorrador, DateTime fechaInserto)
        {
            // Tells the cashier to review the refreshed list and press F9 again only if annulment
            // is still wanted.
            return "El borrador " + NombrarBorrador(numeroBorrador, fechaInserto)
                + " cambió mientras lo anulaba y no se anuló. La lista se actualizó: revíselo y, si todavía debe"
                + " anularlo, oprima F9 otra vez.";
        }

        /// <summary>
        /// Records what was read back when the annul found a changed row.
        /// </summary>
        public static string DetalleF9BorradorCambioAlAnular(int idFila, string estadoLeido, int? numeroLeido)
        {
            // "Filas actualizadas: 0" is fixed text because this detail describes the aborted
            // annul. A blank state shows "(vacío)" and a null number shows "(sin número)".
            return UnirDetalleF9(
                LineaIdFila(idFila),
                "Estado leído: " + (string.IsNullOrWhiteSpace(estadoLeido) ? "(vacío)" : estadoLeido.Trim()),
                "Número leído: " + (numeroLeido.HasValue
                    ? numeroLeido.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    : "(sin número)"),
                "Filas actualizadas: 0");
        }

        /// <summary>
        /// Success text for a draft annulment.
        /// </summary>
        public static string F9BorradorAnulado(string numeroBorrador, DateTime fechaInserto)
        {
            // Repeats that no credit note or expense voucher was created, matching the prompt from
            // F9PreguntaAnularBorrador.
            return "El borrador " + NombrarBorrador(numeroBorrador, fechaInserto) + " quedó anulado. "
                + "No se creó nota crédito ni comprobante de egreso.";
        }

        /// <summary>
        /// seIntentoAnular separates a failure whose outcome is unknown from a failure before any
        /// annul attempt.
        /// </summary>
        public static string F9BorradorFalla(string numeroBorrador, DateTime fechaInserto, bool seIntentoAnular)
        {
            // Built once and shared by both branches.
            string nombre = NombrarBorrador(numeroBorrador, fechaInserto);
            // If the annul was attempted, the outcome is uncertain, so the cashier must check the
            // list before pressing F9 again.
            if (seIntentoAnular)
            {
                // Sends the cashier to support only if the error repeats.
                return "No se pudo confirmar si el borrador " + nombre + " quedó anulado. La lista se actualizó: revíselo"
                    + " y, si no aparece anulado, oprima F9 otra vez. Si el error se repite, envíe una foto de este"
                    + " mensaje a soporte.";
            }
            // The not-attempted case, where a plain retry is enough.
            return "No se pudo revisar el borrador " + nombre + " y no se anuló. Intente de nuevo; si el error se repite,"
                + " envíe una foto de este mensaje a soporte.";
        }

        /// <summary>
        /// Builds the string directly instead of using UnirDetalleF9, so a blank paso still prints
        /// " · Paso: ".
        /// </summary>
        public static string DetalleF9BorradorFalla(int idFila, string paso, string excepcion)
        {
            // The exception text goes on its own line via Environment.NewLine.
            return LineaIdFila(idFila) + " · Paso: " + paso + Environment.NewLine + excepcion;
        }

        /// <summary>
        /// Says the credit note exists only locally because the invoice was never accepted by the
        /// DIAN.
        /// </summary>
        public static string F9NotaCreditoSoloEnBradavel(string numeroFactura, string numeroNotaCredito)
        {
            // Both numbers are null-safe and trimmed.
            return "La factura " + (numeroFactura ?? "").Trim()
                + " no está aceptada por la DIAN, así que la nota crédito " + (numeroNotaCredito ?? "").Trim()
                + " se creó solo en Bradavel y no se envía a la DIAN.";
        }

        /// <summary>
        /// Concurrency case: another machine annulled the invoice while this one was confirming.
        /// </summary>
        public static string F9YaAnuladaEnOtroEquipo(string documento)
        {
            // Tells the cashier that no second credit note or inventory movement happened and that
            // no second refund is due.
            return "La factura " + (documento ?? "").Trim() + " ya fue anulada en otro equipo"
                + " mientras usted confirmaba.\n\nNo se creó otra nota crédito ni se movió el"
                + " inventario. No entregue otro reembolso por esta factura: el que"
                + " corresponda es el de la anulación del otro equipo.";
        }

        /// <summary>
        /// The draft became an invoice before the annul. The cashier is told to select that invoice
        /// and use F9.
        /// </summary>
        public static string F9BorradorYaRegistrado(string numeroBorrador, DateTime fechaInserto, string numeroFactura)
        {
            // numeroFactura is not trimmed here. A null value becomes empty through concatenation.
            return "El borrador " + NombrarBorrador(numeroBorrador, fechaInserto)
                    + " ya quedó registrado como la factura " + numeroFactura
                    + ". La lista se actualizó: si debe anular esa factura, selecciónela y oprima F9 otra vez.";
        }

        /// <summary>
        /// Raw status code from the registered invoice, printed as given next to the invoice
        /// number.
        /// </summary>
        public static string DetalleF9BorradorYaRegistrado(int idFila, string numeroFactura, string statusCode)
        {
            // A single line with no UnirDetalleF9, so every label always appears.
            return LineaIdFila(idFila) + " · Ya es la factura " + numeroFactura + " (status_code " + statusCode + ").";
        }

        /// <summary>
        /// Tells the cashier the selected document changed since the search and must be selected
        /// again.
        /// </summary>
        public static string F9DocumentoCambio(string numero)
        {
            // numero is used as given, with no blank fallback.
            return "El documento " + numero
                + " cambió desde que hizo la búsqueda. La lista se actualizó: selecciónelo de nuevo si todavía"
                + " debe anularlo.";
        }

        /// <summary>
        /// Same order of checks as the F9 and F6 SinEstado texts: a this-send answer first, then
        /// the 48-hour limit.
        /// </summary>
        public static string F8PendienteSinEstado(string documento, int horas, bool deEsteEnvio)
        {
            // "F8" routes FraseDeLaTecla to the copy-not-opened sentence.
            if (deEsteEnvio) return PendienteSinEstadoDeEsteEnvio(documento, "F8");
            // Past the limit the shared past-deadline message is used.
            if (horas >= 48)
                return PendienteSinEstadoPasadoElPlazo(documento, "F8", horas);

            // Below the limit the cashier is sent to F6, not F8, which queries the DIAN before
            // anything is resent.
            return "La consulta al servidor de facturación electrónica todavía no indica si la DIAN aceptó o rechazó la factura "
                + documento + ", así que no se abrió la copia: reutilizarla ahora podría facturar "
                + "la misma venta dos veces." + "\n\n" + "En unos minutos use F6 sobre esta "
                + "factura: Bradavel consultará primero a la DIAN. "
                + CierreSoporteEnValidacion(horas, false);
        }
    }
}
