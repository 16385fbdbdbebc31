/*
 * Builds the Spanish messages for two flows: confirming a draft's electronic number with the DIAN
 * (the F6 texts) and sweeping a numbering for numbers that have no invoice (the F7 texts). Most F6
 * builders accept an optional closing text, cierreEnLugarDelF8, that replaces their default advice
 * about F8 Reutilizar. F6BorradorSinNumero picks a builder from the normalized reservation state.
 * The F7 texts show numbers compactly: ListaEnRangos turns sorted, distinct numbers into runs, and
 * RepartirRangos divides one budget of runs among several groups so that long lists stay bounded.
 * Every method is static, and none of them reads or writes shared mutable state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using FacturacionWindows.Models;

namespace FacturacionWindows.Utilidades
{
    public static partial class TextosConfirmacionNumero
    {
        public static string F6OcupadoSinConcluir(string documento, string borradorNombrado,
            string cierreEnLugarDelF8 = null)
        {
            // With no closing from the caller, the default warns that F8 would issue a new number
            // and could bill the sale twice. The support-photo phrase is added unless the caller's
            // closing already ends with it (ordinal comparison), so the phrase never appears twice
            // in a row.
            return "La DIAN tiene un documento con el número " + documento + " del intento anterior de esta venta (borrador "
                + borradorNombrado + ") y no se pudo confirmar si es esta misma venta: puede que la DIAN ya la tenga "
                + "facturada. Ese número no se volverá a usar.\n\n"
                + (cierreEnLugarDelF8 ?? "No la registre otra vez desde cero. Si la factura con F8 Reutilizar, saldrá "
                + "con un número nuevo y podría quedar facturada dos veces: antes de hacerlo, consulte con soporte.")
                + (cierreEnLugarDelF8 != null && cierreEnLugarDelF8.EndsWith(FRASE_FOTO_A_SOPORTE, StringComparison.Ordinal)
                    ? "" : "\n\n" + FRASE_FOTO_A_SOPORTE);
        }

        public static string F6NumeroCerradoTrasEnProceso(string documento,
            string cierreEnLugarDelF8 = null)
        {
            // A null cierreEnLugarDelF8 falls back to the F8 advice. Any other string, even an
            // empty one, replaces that advice as given.
            return "El número " + documento + " quedó asignado a un envío que la DIAN no terminó de validar y soporte lo "
                + "cerró; ese número no se volverá a usar.\n\n"
                + (cierreEnLugarDelF8 ?? "Para facturar esta venta use F8 Reutilizar (saldrá con otro número).");
        }

        public static string F6CopiaConOrigenFacturado(string numeroFactura, int idOrigen,
            bool numeroResuelto = false)
        {
            // A blank or whitespace-only invoice number is shown as "(sin número)". Any other
            // number is trimmed before it is shown.
            var que = "Esta venta ya está facturada por su intento anterior como la factura " + (string.IsNullOrWhiteSpace(numeroFactura)
                ? "(sin número)"
                : numeroFactura.Trim()) + ".";
            // When the number is already resolved, the sentence saying that Bradavel will resolve
            // it in later sends is dropped.
            if (numeroResuelto)
                return que + " Este borrador es una copia suya. No la facture de nuevo.";
            return que + " Este borrador es una copia suya y no se confirma aquí: Bradavel resolverá su número en los "
                + "próximos envíos. No la facture de nuevo.";
        }

        public static string F6NumeroDeOtraVenta(string documento, string numeroFactura, int? idFactura,
            bool afirmaSinFacturar, string cierreEnLugarDelF8 = null)
        {
            // The same opening from DescribirNumeroDeOtraVenta is reused in all three branches.
            // Only the closing changes.
            var que = DescribirNumeroDeOtraVenta(documento, numeroFactura, idFactura);
            // A closing from the caller takes precedence over afirmaSinFacturar. When a closing is
            // given, the message never states that the sale is still not invoiced.
            if (cierreEnLugarDelF8 != null)
                return que + "\n\n" + cierreEnLugarDelF8;
            // Without that affirmation, F8 is offered conditionally ("si esta venta debe
            // facturarse"), because the code does not know whether the sale needs invoicing.
            if (!afirmaSinFacturar)
                return que + "\n\nSi esta venta debe facturarse, use F8 Reutilizar (saldrá con un número nuevo).";
            return que + " Esta venta todavía no está facturada.\n\n"
                + "Para facturarla use F8 Reutilizar (saldrá con un número nuevo).";
        }

        public static string F6BorradorSinNumeroPorConfirmar(string motivo,
            string cierreEnLugarDelF8 = null)
        {
            // The reason is trimmed and all trailing periods are removed before it is wrapped in
            // parentheses, so the sentence ends with exactly one period. For example, " anulado. "
            // becomes " (anulado)." A blank reason adds no parentheses.
            var que = "Este borrador no tiene un número electrónico por confirmar con la DIAN" + (string.IsNullOrWhiteSpace(motivo)
                ? ""
                : " (" + motivo.Trim().TrimEnd('.') + ")") + (cierreEnLugarDelF8 == null
                ? ". Para facturar la venta use F8 Reutilizar."
                : ".\n\n" + cierreEnLugarDelF8);
            return que;
        }

        public static string F6NumeracionNoExiste(ResultadoConfirmacionNumero confirmacion)
        {
            // The rejection result decides which closing is used. A rejected attempt explains that
            // the F8 copy is blocked until support reviews the number, and any other attempt
            // forbids both invoicing again and F8.
            var rechazado = IntentoRechazadoPorLaDian(confirmacion);
            // The draft is named only if its number and date were read. The message always ends
            // with the support-photo phrase.
            return HechoNumeracionNoExiste(NombrarBorradorSiSeLeyo(confirmacion.NumeroBorrador, confirmacion.FechaBorrador),
                rechazado)
                + (rechazado ? "\n\nEl F8 Reutilizar no creará la copia hasta que soporte revise ese número: "
                    + "contacte a soporte."
                    : "\n\nNo la facture de nuevo ni use F8 Reutilizar: contacte a soporte.")
                + "\n\n" + FRASE_FOTO_A_SOPORTE;
        }

        /// <summary>
        /// The order of the checks matters. An unresolved copy number wins first, whatever its
        /// resolution. Next, a copy under a different resolution is described as an invoice with
        /// its day and time. Only a copy under the same resolution is pointed to as a draft to
        /// review with F6.
        /// </summary>
        public static string F6CierreConCopia(CopiaDeBorrador copia, bool numeroSinResolver, int idResolucionBorrador)
        {
            // Inside this branch, an annulled copy gets the "Bradavel confirmará" text instead of
            // the advice to use F6 on it.
            if (numeroSinResolver)
                return "No facture esta venta de nuevo: ya se reutilizó como el borrador " + NombrarBorrador(copia.Numero,
                    copia.FechaInserto) + ", cuyo número todavía no está resuelto con la DIAN. " + (copia.Anulado
                    ? "Esa copia está anulada; Bradavel confirmará su número en los próximos envíos."
                    : "Use F6 sobre ese borrador para confirmarlo con la DIAN.");
            // Different resolution ids mean the copy went out under another numbering, so it is
            // named by day, time (FORMATO_HORA_BORRADOR in CulturaCO) and invoice number instead
            // of by draft.
            if (copia.IdResolucion != idResolucionBorrador)
                return "No facture esta venta de nuevo: ya se reutilizó el " + DiaDelBorrador(copia.FechaInserto) + " a las "
                    + copia.FechaInserto.ToString(FORMATO_HORA_BORRADOR, CulturaCO) + " como la factura "
                    + (string.IsNullOrWhiteSpace(copia.Numero) ? "(sin número)" : copia.Numero.Trim()) + ".";
            return "No facture esta venta de nuevo: ya se reutilizó en el borrador " + NombrarBorrador(copia.Numero,
                copia.FechaInserto) + ". Revise ese borrador con F6, no este.";
        }

        /// <summary>
        /// When sinRevisionAutomatica is set, that path takes precedence and sends the user
        /// straight to support with the photo phrase. Otherwise the hours value decides the rest of
        /// the text.
        /// </summary>
        public static string F6CierreFamiliarEnRevision(string numeroFamiliar, DateTime fechaFamiliar, int horas,
            string documento, bool pendienteDeRegistrar, bool sinRevisionAutomatica = false)
        {
            if (sinRevisionAutomatica)
                return HechoFamiliarEnRevision(numeroFamiliar, fechaFamiliar, horas, documento,
                    pendienteDeRegistrar, true) + ". "
                    + "No la facture de nuevo: contacte a soporte.\n\n" + FRASE_FOTO_A_SOPORTE;
            // Once horas reaches PRESUPUESTO_RANGOS_RESUMEN_F7, "mientras tanto" is dropped.
            // CierreSoporteRepesca(horas) then writes the support closing for that same hour
            // count.
            return HechoFamiliarEnRevision(numeroFamiliar, fechaFamiliar, horas, documento,
                    pendienteDeRegistrar, false)
                + ". No la facture de nuevo ni use F8 Reutilizar"
                + (horas >= PRESUPUESTO_RANGOS_RESUMEN_F7 ? ". " : " mientras tanto. ")
                + CierreSoporteRepesca(horas);
        }

        public static string F6CierreFamiliarSinConcluir(string borradorFamiliar, string documento,
            string cierreDeCopia = null)
        {
            // A document value that begins with "de " after leading spaces is treated as not being
            // a number. In that case the "con el número …" clause is omitted, and the value
            // appears nowhere in the message. A value such as "SETP23" is shown trimmed.
            var conDocumento = !string.IsNullOrWhiteSpace(documento) && !documento.TrimStart().StartsWith("de ", StringComparison.Ordinal);
            return "La DIAN tiene un documento " + (conDocumento ? "con el número " + documento.Trim() + " " : "")
                + "de otro intento de esta misma venta (borrador " + borradorFamiliar + ") y no se pudo confirmar si es "
                + "esta misma venta: puede que la DIAN ya la tenga facturada. No la registre otra vez desde cero."
                + (cierreDeCopia == null
                    ? " Si la factura con F8 Reutilizar, saldrá con un número nuevo y podría quedar facturada dos veces: "
                    + "antes de hacerlo, consulte con soporte."
                    : "\n\n" + cierreDeCopia)
                + "\n\n" + FRASE_FOTO_A_SOPORTE;
        }

        public static string F6VentaFacturadaAnulada(string descripcion, string cierreEnLugarDelF8 = null)
        {
            // A null description is treated as empty. Trailing periods are removed so that ", que
            // hoy está ANULADA." follows cleanly.
            return "Esta venta estuvo facturada: " + (descripcion ?? "").Trim().TrimEnd('.') + ", que hoy está ANULADA.\n\n"
                + (cierreEnLugarDelF8 ?? "Si esta venta debe facturarse, use F8 Reutilizar.");
        }

        /// <summary>
        /// The switch runs on the state as normalized by EstadoReservaFactura.Normalizar. States
        /// that match no case fall through to the free-number texts below the switch. The optional
        /// flags only matter in the branches that read them.
        /// </summary>
        public static string F6BorradorSinNumero(string estadoFila, string documento, string descripcionDelLibre,
            string descripcionFacturaConElNumero, int? idDueno, bool afirmaFacturada, bool pendienteDeRegistrarPropio,
            bool cerradoTrasEnProceso = false, bool libreEnRepesca = false, bool libreDeRechazo = false,
            string cierreEnLugarDelF8 = null, bool ventaDistinta = false, bool libreFueraDeLaVentana = false,
            int horasSinResolver = 0)
        {
            // C# takes the first case that matches, so each guarded "F", "P" or "O" case must stay
            // above the unguarded case with the same letter. Otherwise the guarded case would
            // never run.
            switch (FacturacionWindows.Models.EstadoReservaFactura.Normalizar(estadoFila))
            {
                // This case runs when the number sits in another invoice that is not claimed to be
                // this sale. The guard rejects blank descriptions, so after Trim, que[0] always
                // exists to be uppercased with CulturaCO.
                case "F" when !afirmaFacturada
                    && !string.IsNullOrWhiteSpace(descripcionFacturaConElNumero):
                    var que = descripcionFacturaConElNumero.Trim();
                    // ventaDistinta changes the wording only when the caller gave no closing. A
                    // closing from the caller always gets the neutral "revise en Buscar Facturas"
                    // text followed by that closing.
                    if (ventaDistinta && cierreEnLugarDelF8 == null)
                        return char.ToUpper(que[0], CulturaCO) + que.Substring(1) + " Revise en Buscar Facturas: si de "
                            + "verdad es otra venta, esta sigue sin facturar y puede facturarla con F8 Reutilizar "
                            + "(saldrá con otro número); si resulta ser esta misma venta, NO la facture de nuevo.";
                    return char.ToUpper(que[0], CulturaCO) + que.Substring(1) + (cierreEnLugarDelF8 == null
                        ? " Revise en Buscar Facturas si es esta misma venta: si lo es, NO la facture de nuevo; "
                        + "si es otra venta, factúrela con F8 Reutilizar."
                        : " Revise en Buscar Facturas si es esta misma venta: si lo es, NO la facture de nuevo.\n\n"
                        + cierreEnLugarDelF8);
                // Here either the sale is claimed as invoiced or there is no description. A null
                // description falls back to the generic sentence about the earlier attempt's
                // number.
                case "F":
                    return "Esta venta ya está facturada: " + (descripcionFacturaConElNumero ?? "el número de su intento anterior ya "
                        + "está en otra factura.") + "\n\n" + (cierreEnLugarDelF8 ?? "No la facture de nuevo. Si es una venta distinta, use F8 "
                        + "Reutilizar.");
                // The sale's own document is accepted but not yet registered. Once
                // horasSinResolver reaches PRESUPUESTO_RANGOS_RESUMEN_F7, the promise "lo hará en
                // los próximos envíos" is dropped.
                case "P" when pendienteDeRegistrarPropio:
                    return "La DIAN ya tiene aceptado el documento de esta venta, pero Bradavel todavía no lo registró " +
                        "como factura" + (horasSinResolver >= PRESUPUESTO_RANGOS_RESUMEN_F7
                            ? "." : ": lo hará en los próximos envíos.") + " No la reutilice ni la facture de nuevo. " +
                        CierreSoporteRepesca(horasSinResolver);
                // Any other pending copy gets a fixed text that sends the user to support. This
                // branch ignores cierreEnLugarDelF8.
                case "P":
                    return "Esta copia está pendiente de confirmar con la DIAN y no se puede reutilizar mientras siga sin "
                        + "resolverse: facturarla de nuevo podría duplicar la venta. Contacte a soporte.\n\n" + FRASE_FOTO_A_SOPORTE;
                case "O" when cerradoTrasEnProceso:
                    return F6NumeroCerradoTrasEnProceso(documento, cierreEnLugarDelF8);
                case "O":
                    return F6Ocupado(documento, cierreEnLugarDelF8);
            }
            // This path is reached only when the state matched no case. Within it, libreEnRepesca
            // takes precedence over the rejection and out-of-window texts.
            if (libreEnRepesca)
            {
                // This uses the same hour threshold as the "P" case. When it is reached, both
                // "Bradavel lo está revisando" and "mientras tanto" are left out.
                var difirio = horasSinResolver >= PRESUPUESTO_RANGOS_RESUMEN_F7;
                return "La DIAN tiene un documento con el número " + documento + " y puede ser el de esta venta" +
                    (difirio ? ". "
                        : ": Bradavel lo está revisando en los próximos envíos. ") + "No la facture de nuevo ni use " +
                    "F8 Reutilizar" + (difirio ? ". " : " mientras tanto. ") + CierreSoporteRepesca(horasSinResolver);
            }
            // Precedence for the opening: libreDeRechazo, then libreFueraDeLaVentana, then the
            // generic "no registró" text. A null descripcionDelLibre becomes "quedó libre en su
            // numeración".
            return (libreDeRechazo ? "La DIAN rechazó el intento anterior de esta venta" : libreFueraDeLaVentana
                ? QuePasoBorradorFueraDeLaVentanaDeLogs(null) : "Bradavel no registró este intento como factura aceptada")
                + ". El número " + documento + " " + (descripcionDelLibre ?? "quedó libre en su numeración") + ".\n\n"
                + (cierreEnLugarDelF8 ?? (libreDeRechazo ? "Para facturar esta venta use F8 Reutilizar, después de corregir lo que rechazó "
                    + "la DIAN." : "Para facturar esta venta use F8 Reutilizar; si la DIAN rechazó el documento, corrija antes lo que "
                    + "rechazó."));
        }

        public static string MensajeConsultaHueco(string documento)
        {
            return "Consultando a la DIAN si el número " + documento + ", que no tiene factura en Bradavel, fue usado...";
        }

        public static string HuecoAceptadoEnDian(string documento, bool yaProcesado)
        {
            // yaProcesado only switches between "ya fue procesado" and "está aceptado". The rest
            // of the message is the same either way.
            return "El número " + documento + (yaProcesado ? " ya fue procesado en la DIAN" : " está aceptado en la DIAN")
                + ", pero no existe en Bradavel. Bradavel no lo volverá a usar.\n\n" + FRASE_FOTO_A_SOPORTE;
        }

        public static string F7TipoNoAplica(string tipoDescripcion)
        {
            // A blank type description is shown as "otro tipo". Otherwise the description is
            // trimmed.
            return "La revisión de huecos solo aplica a numeraciones de factura electrónica y de POS electrónico. La numeración seleccionada es de " +
                (string.IsNullOrWhiteSpace(tipoDescripcion) ? "otro tipo" : tipoDescripcion.Trim()) + ".";
        }

        public static string NombreNumeracion(string prefijo)
        {
            // Callers use this for the "Numeración …" headers, so an empty prefix still yields
            // readable text.
            return string.IsNullOrWhiteSpace(prefijo) ? "sin prefijo" : prefijo.Trim();
        }

        /// <summary>
        /// Counts the runs of consecutive integers after removing duplicates and sorting. For
        /// example, {5, 3, 4, 9, 9} becomes [3, 4, 5, 9], which is 2 runs. A null input gives 0.
        /// This matches how ListaEnRangos splits its entries, so a budget measured here fits what
        /// that method prints.
        /// </summary>
        private static int ContarRangos(IEnumerable<int> numeros)
        {
            var lista = new System.Collections.Generic.List<int>(new System.Collections.Generic.HashSet<int>(numeros ?? new int[0]));
            lista.Sort();
            var total = 0;
            for (var i = 0; i < lista.Count; i++)
                if (i == 0 || lista[i] != lista[i - 1] + 1) total++;
            return total;
        }

        /// <summary>
        /// The result has one share per list, in the same order as the arguments. If the lists fit
        /// within the budget, each list gets its real run count.
        /// </summary>
        private static int[] RepartirRangos(int presupuesto, params IList<int>[] listas)
        {
            var reales = new int[listas.Length];
            for (var i = 0; i < listas.Length; i++) reales[i] = ContarRangos(listas[i]);
            var sumaReales = 0;
            foreach (var r in reales) sumaReales += r;
            // Si la suma de rangos reales cabe en el presupuesto, nadie se recorta; si no, todas pasan por el recorte.
            if (sumaReales <= presupuesto) return reales;

            // When the lists do not fit, runs are handed out round-robin, one per list per pass,
            // and a list is skipped once it reaches its real count. For budget 3 and real counts
            // [4, 0, 2], the first pass gives [1, 0, 1] and the second gives [2, 0, 1].
            var corte = new int[listas.Length];
            var sobrante = presupuesto;
            // huboUno ends the loop once a whole pass gives nothing out. That guards against
            // looping forever when no list can take more.
            var huboUno = true;
            while (sobrante > 0 && huboUno)
            {
                huboUno = false;
                for (var i = 0; i < listas.Length && sobrante > 0; i++)
                {
                    if (corte[i] >= reales[i]) continue;
                    corte[i]++;
                    sobrante--;
                    huboUno = true;
                }
            }
            // Every non-empty list is raised to at least one run, so the total can go over the
            // budget. For budget 2 and counts [1, 1, 1], the passes give [1, 1, 0], which becomes
            // [1, 1, 1]. The same rule applies when the budget is zero or negative.
            for (var i = 0; i < listas.Length; i++) if (reales[i] > 0 && corte[i] == 0) corte[i] = 1;
            return corte;
        }

        /// <summary>El número lleva el prefijo pegado, el mismo formato que el resto de la aplicación: «SETP23»;
        /// con prefijo vacío los avisos no pueden quedar empezando por un espacio.</summary>
        private static string Documento(string prefijo, int numero)
        {
            // The number is written with the invariant culture, so it never gets group separators.
            // A null prefix is treated as empty.
            return (prefijo ?? "").Trim() + numero.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Example with prefix "A", numbers {7, 1, 2, 3, 5, 6} and a maximum of 1: the sorted runs
        /// are 1–3 and 5–7, so only "A1 a A3" is shown and 3 numbers are counted as suppressed. A
        /// run of exactly two numbers prints as "A5, A6" instead of "A5 a A6".
        /// </summary>
        public static string ListaEnRangos(string prefijo, IEnumerable<int> numeros, int maximoRangos)
        {
            var lista = new List<int>(new HashSet<int>(numeros ?? new int[0]));
            lista.Sort();
            var rangos = new List<string>();
            var numerosEnRangosExhibidos = 0;
            var i = 0;
            // A maximum of zero or less shows no runs, and every number is then counted as
            // suppressed.
            while (i < lista.Count && rangos.Count < maximoRangos)
            {
                var fin = i;
                while (fin + 1 < lista.Count && lista[fin + 1] == lista[fin] + 1) fin++;
                var inicio = Documento(prefijo, lista[i]);
                if (fin == i) rangos.Add(inicio);
                else if (fin == i + 1) rangos.Add(inicio + ", " + Documento(prefijo, lista[fin]));
                else rangos.Add(inicio + " a " + Documento(prefijo, lista[fin]));
                // Counts the numbers shown rather than the runs, so the "y N más" tail reports
                // individual numbers that were left out.
                numerosEnRangosExhibidos += fin - i + 1;
                i = fin + 1;
            }
            var numerosSuprimidos = lista.Count - numerosEnRangosExhibidos;
            return string.Join(", ", rangos.ToArray()) + (numerosSuprimidos > 0
                ? " y " + Entero(numerosSuprimidos) + " más (la lista completa está en el detalle técnico)" : "");
        }

        public static string MensajeProgresoHuecoF7(string prefijo, string documento, int indice, int total,
            CategoriaHuecoF7 categoria)
        {
            // Any category other than Consultar and InhabilitarPorAntiguedad gets the "año
            // anterior" text. The day count shown is PRESUPUESTO_RANGOS_PREGUNTA_LIBRES_F7, the
            // same value used in the F7 question and summary.
            var accion = categoria == CategoriaHuecoF7.Consultar ? "consultando a la DIAN si fue usado..."
                : categoria == CategoriaHuecoF7.InhabilitarPorAntiguedad
                ? "es de hace más de " + Entero(PRESUPUESTO_RANGOS_PREGUNTA_LIBRES_F7) + " días; se inhabilita sin consultar a la DIAN..."
                : "es de un año anterior; se inhabilita sin consultar a la DIAN...";
            return "Numeración " + NombreNumeracion(prefijo) + " · número " + documento + " (" + Entero(indice)
                + " de " + Entero(total) + "): " + accion;
        }

        /// <summary>Mensaje de progreso de la revisión de libres no vigentes.</summary>
        public static string MensajeProgresoLibreNoVigente(string prefijo, string condicion, string documento,
            int indice, int total)
        {
            // The condicion text is inserted in the parentheses exactly as given, with no
            // trimming.
            return "Numeración " + NombreNumeracion(prefijo) + " (" + condicion
                + ") · número libre " + documento + " (" + Entero(indice) + " de " + Entero(total)
                + "): consultando a la DIAN antes de anularlo...";
        }

        /// <summary>Línea cambiante de la ventana de progreso.</summary>
        public static string DetalleProgresoF7(int revisados, int total)
        {
            return "Revisados " + Entero(revisados) + " de " + Entero(total) + ". Puede cancelar entre un número y otro.";
        }

        /// <summary>
        /// Barrido que no tenía nada que revisar: decirlo en un mensaje antes de ninguno es preferible a arrancar una
        /// revisión que termina sin revisar nada.
        /// </summary>
        public static string F7SinHuecos(string prefijo)
        {
            return "La numeración " + NombreNumeracion(prefijo) + " no tiene números sin factura por revisar.";
        }

        public static string F7SoloHuecosRecientes(string prefijo, IList<int> diferidos, int minutosEnVuelo)
        {
            // The count comes through ICollection<int>. Exactly one number takes the singular. An
            // empty list takes the plural forms.
            var singular = ((ICollection<int>)diferidos).Count == 1;
            // This is the only group in the message, so it gets the whole
            // PRESUPUESTO_RANGOS_PREGUNTA_F7 budget for itself.
            return (singular ? "El número sin factura de la numeración "
                    : "Los números sin factura de la numeración ") + NombreNumeracion(prefijo) + " ("
                + ListaEnRangos(prefijo, diferidos, PRESUPUESTO_RANGOS_PREGUNTA_F7) + ") " + (singular
                ? "no se puede" : "no se pueden") + " revisar todavía: el número siguiente se facturó hace menos de "
                + Entero(minutosEnVuelo) + " minutos y puede estar enviándose.\n\nVuelva a usar F7 más tarde.";
        }

        /// <summary>Pregunta del barrido vigente, con lo que cada grupo va a hacer con explicación de una línea.</summary>
        public static string F7PreguntaVigente(string prefijo, IList<int> delAnio, IList<int> fueraDeVentana,
            IList<int> anteriores, IList<int> diferidos, bool hayMas, int minutosEnVuelo)
        {
            // The indexes 0–3 of rangos follow the argument order delAnio, fueraDeVentana,
            // anteriores, diferidos. Reordering either side would give a group another group's
            // budget.
            var rangos = RepartirRangos(PRESUPUESTO_RANGOS_PREGUNTA_F7, delAnio, fueraDeVentana, anteriores, diferidos);
            // The deferred numbers are left out of the count being announced, because they are not
            // reviewed in this pass.
            var aRevisar = ((ICollection<int>)delAnio).Count + ((ICollection<int>)fueraDeVentana).Count
                + ((ICollection<int>)anteriores).Count;
            var texto = new StringBuilder();
            texto.Append(aRevisar == 1
                ? "Se va a revisar 1 número de la numeración " + NombreNumeracion(prefijo) + " que no tiene factura en Bradavel."
                : "Se van a revisar " + Entero(aRevisar) + " números de la numeración " + NombreNumeracion(prefijo)
                    + " que no tienen factura en Bradavel.");
            // The first bullet is set off by a blank line. Each bullet after it starts on the next
            // line, because salto becomes a single newline.
            var salto = "\n\n";
            if (((ICollection<int>)delAnio).Count > 0)
            {
                texto.Append(salto).Append(((ICollection<int>)delAnio).Count == 1
                    ? "• 1 es de este año y se consultará a la DIAN; si la DIAN no lo tiene, quedará libre para las próximas ventas: "
                    : "• " + Entero(((ICollection<int>)delAnio).Count) + " son de este año y se consultarán a la DIAN uno por uno; "
                      + "los que la DIAN no tenga quedarán libres para las próximas ventas: ")
                    .Append(ListaEnRangos(prefijo, delAnio, rangos[0])).Append(".");
                salto = "\n";
            }
            if (((ICollection<int>)fueraDeVentana).Count > 0)
            {
                var dias = Entero(PRESUPUESTO_RANGOS_PREGUNTA_LIBRES_F7);
                texto.Append(salto).Append(((ICollection<int>)fueraDeVentana).Count == 1
                        ? "• 1 es de hace más de " + dias + " días y ya no se puede confirmar con la DIAN si se usó: "
                          + "quedará inhabilitado sin consultar. No se volverá a usar y esto no se puede deshacer: "
                        : "• " + Entero(((ICollection<int>)fueraDeVentana).Count) + " son de hace más de " + dias
                          + " días y ya no se puede confirmar con la DIAN si se usaron: quedarán inhabilitados sin consultar. "
                          + "No se volverán a usar y esto no se puede deshacer: ")
                    .Append(ListaEnRangos(prefijo, fueraDeVentana, rangos[1])).Append(".");
                salto = "\n";
            }
            if (((ICollection<int>)anteriores).Count > 0)
            {
                texto.Append(salto).Append(((ICollection<int>)anteriores).Count == 1
                        ? "• 1 es de un año anterior y quedará inhabilitado sin consultar a la DIAN. No se volverá a usar y "
                          + "esto no se puede deshacer: "
                        : "• " + Entero(((ICollection<int>)anteriores).Count) + " son de años anteriores y quedarán "
                          + "inhabilitados sin consultar a la DIAN. No se volverán a usar y esto no se puede deshacer: ")
                    .Append(ListaEnRangos(prefijo, anteriores, rangos[2])).Append(".");
            }
            // The deferred paragraph always starts after a blank line. The final Append joins
            // "revisar" with "lo." or "los." into a single word.
            if (((ICollection<int>)diferidos).Count > 0)
                texto.Append("\n\n").Append(((ICollection<int>)diferidos).Count == 1 ? "No se revisa ahora " : "No se revisan ahora ")
                    .Append(ListaEnRangos(prefijo, diferidos, rangos[3]))
                    .Append(": el número siguiente se facturó hace menos de ").Append(Entero(minutosEnVuelo))
                    .Append(" minutos y puede estar enviándose. Vuelva a usar F7 más tarde para revisar")
                    .Append(((ICollection<int>)diferidos).Count == 1 ? "lo." : "los.");
            if (hayMas)
                texto.Append("\n\nHay más números sin factura de los que caben en una revisión: cuando "
                    + "esta termine, use F7 de nuevo.");
            // The warning that the review may take minutes appears only when some current-year
            // numbers will actually be queried.
            texto.Append("\n\n").Append(((ICollection<int>)delAnio).Count > 0
                    ? "La revisión puede tardar unos minutos y se puede cancelar entre un número y otro."
                    : "La revisión se puede cancelar entre un número y otro.")
                .Append(" ¿Desea continuar?");
            return texto.ToString();
        }

        /// <summary>
        /// Detalle técnico del análisis antes de contactar a la DIAN: la lista completa de candidatos, sin tope, con sus
        /// vecinos, y la hora del servidor.
        /// </summary>
        public static string F7DetallePreguntaVigente(ResolucionFacturaVenta numeracion, DateTime ahoraServidor,
            IList<CandidatoHueco> delAnio, IList<CandidatoHueco> fueraDeVentana,
            IList<CandidatoHueco> anteriores, IList<CandidatoHueco> diferidos)
        {
            var sb = new StringBuilder();
            // Ids, limits, counter and server time all use the invariant culture, so the technical
            // detail reads the same on any machine.
            sb.AppendLine("NUMERACIÓN " + NombreNumeracion(numeracion.Prefijo) + " (Id "
                + numeracion.Id.ToString(CultureInfo.InvariantCulture) + ") · rango "
                + numeracion.NumeroInicial.ToString(CultureInfo.InvariantCulture) + "-"
                + numeracion.NumeroFinal.ToString(CultureInfo.InvariantCulture) + " · contador "
                + numeracion.NumeroActual.ToString(CultureInfo.InvariantCulture)
                + " · hora del servidor " + ahoraServidor.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            AgregarCandidatos(sb, "DE ESTE AÑO (se consultan a la DIAN)", delAnio);
            AgregarCandidatos(sb, "DE HACE MÁS DE " + Entero(PRESUPUESTO_RANGOS_PREGUNTA_LIBRES_F7) + " DÍAS (se inhabilitan sin "
                + "consultar a la DIAN: la consulta ya no es confiable; no se puede deshacer)", fueraDeVentana);
            AgregarCandidatos(sb, "DE AÑOS ANTERIORES (se inhabilitan sin consultar a la DIAN; no se puede deshacer)", anteriores);
            AgregarCandidatos(sb, "NO SE REVISAN AHORA (el número siguiente se facturó hace poco)", diferidos);
            // TrimEnd removes the newline left by the last AppendLine.
            return sb.ToString().TrimEnd();
        }

        /// <summary>Lista de candidatos del detalle técnico, cada uno con sus vecinos.</summary>
        private static void AgregarCandidatos(StringBuilder sb, string titulo, IList<CandidatoHueco> candidatos)
        {
            // An empty group writes nothing, not even its blank separator line.
            if (((ICollection<CandidatoHueco>)candidatos).Count == 0) return;
            sb.AppendLine();
            sb.AppendLine(titulo + ": " + Entero(((ICollection<CandidatoHueco>)candidatos).Count));
            foreach (var candidato in candidatos)
                sb.AppendLine("  " + candidato.Documento + " · " + candidato.DescribirVecinos());
        }

        public static string F7ResumenVigente(string prefijo, ResultadoBarridoHuecos resultado)
        {
            // Groups the candidate numbers by outcome. NoAplica results are folded into
            // YaEvaluado, so they are listed under "ya no estaba pendiente".
            var portipo = new Dictionary<DesenlaceHueco, List<int>>();
            foreach (var res in resultado.Resultados)
            {
                var clave = res.Desenlace == DesenlaceHueco.NoAplica ? DesenlaceHueco.YaEvaluado : res.Desenlace;
                if (!portipo.ContainsKey(clave)) portipo[clave] = new List<int>();
                portipo[clave].Add(res.Candidato.Numero);
            }
            // saltados adds up the SinRevisar and Error figures. It is also passed to the closing
            // text.
            var saltados = Cuantos(portipo, DesenlaceHueco.SinRevisar) + Cuantos(portipo, DesenlaceHueco.Error);
            // Subtracts the skipped results and those left out because the year changed. For
            // example, 10 results with 2 unreviewed, 1 error and 1 year-change skip report 6
            // reviewed.
            var verdadero = resultado.Resultados.Count - saltados
                - Cuantos(portipo, DesenlaceHueco.SaltadoPorCambioDeAnio);
            var resumen = new StringBuilder();
            resumen.Append("Numeración " + NombreNumeracion(prefijo) + ": " + (verdadero == 0
                    ? "no se alcanzó a revisar ningún número."
                    : verdadero == 1 ? "se revisó 1 número sin factura en Bradavel." : "se revisaron "
                    + Entero(verdadero) + " números sin factura en Bradavel."));
            var libres = NumerosDe(portipo, DesenlaceHueco.Libre);
            var onMenos = NumerosDe(portipo, DesenlaceHueco.Ocupado);
            var anteriores = NumerosDe(portipo, DesenlaceHueco.Inhabilitado);
            var fueraDeVentana = NumerosDe(portipo, DesenlaceHueco.InhabilitadoPorAntiguedad);
            var porCambioDeAnio = NumerosDe(portipo, DesenlaceHueco.InhabilitadoPorCambioDeAnio);
            var omitidosPorCambioDeAnio = NumerosDe(portipo, DesenlaceHueco.SaltadoPorCambioDeAnio);
            var sinConcluir = NumerosDe(portipo, DesenlaceHueco.SinConcluir);
            var sinDefinitiva = NumerosDe(portipo, DesenlaceHueco.SinRespuesta);
            var yaEvaluados = NumerosDe(portipo, DesenlaceHueco.YaEvaluado);
            // Nine groups share PRESUPUESTO_RANGOS_RESUMEN_F7. The indexes 0–8 of rangos follow
            // this argument order, and the LineaDeResumen calls below must use the matching index.
            var rangos = RepartirRangos(PRESUPUESTO_RANGOS_RESUMEN_F7,
                libres, onMenos, anteriores, fueraDeVentana, porCambioDeAnio, omitidosPorCambioDeAnio, sinConcluir, sinDefinitiva, yaEvaluados);
            var diasLibres = Entero(PRESUPUESTO_RANGOS_PREGUNTA_LIBRES_F7);
            // The separator is passed by ref, so whatever LineaDeResumen leaves in it carries over
            // to the next call.
            var resLineaDeResumen = "\n\n";
            // Each call gets a singular text and a plural template. The plural template holds the
            // count in the {0} placeholder.
            LineaDeResumen(resumen, ref resLineaDeResumen, prefijo, libres, rangos[0],
                "1 quedó libre: se usará en una venta posterior de la numeración, con la fecha del día en que se use: ",
                "{0} quedaron libres: se usarán en ventas posteriores de la numeración, con la fecha del día en que se usen: ");
            LineaDeResumen(resumen, ref resLineaDeResumen, prefijo, onMenos, rangos[1],
                "1 ya está en la DIAN y no existe en Bradavel; no se volverá a usar: ",
                "{0} ya están en la DIAN y no existen en Bradavel; no se volverán a usar: ");
            LineaDeResumen(resumen, ref resLineaDeResumen, prefijo, anteriores, rangos[2],
                "1 es de un año anterior y quedó inhabilitado: no se usará y se conserva la trazabilidad: ",
                "{0} son de años anteriores y quedaron inhabilitados: no se usarán y se conserva la trazabilidad: ");
            LineaDeResumen(resumen, ref resLineaDeResumen, prefijo, fueraDeVentana, rangos[3],
                "1 es de hace más de " + diasLibres + " días y quedó inhabilitado sin consultar a la DIAN: no se usará y se conserva la trazabilidad: ",
                "{0} son de hace más de " + diasLibres + " días y quedaron inhabilitados sin consultar a la DIAN: "
                + "no se usarán y se conserva la trazabilidad: ");
            LineaDeResumen(resumen, ref resLineaDeResumen, prefijo, porCambioDeAnio, rangos[4],
                "1 quedó inhabilitado porque cambió el año mientras se revisaba: ",
                "{0} quedaron inhabilitados porque cambió el año mientras se revisaban: ");
            LineaDeResumen(resumen, ref resLineaDeResumen, prefijo, omitidosPorCambioDeAnio, rangos[5],
                "1 no se revisó porque cambió el año; vuelva a usar F7 para revisarlo: ",
                "{0} no se revisaron porque cambió el año; vuelva a usar F7 para revisarlos: ");
            LineaDeResumen(resumen, ref resLineaDeResumen, prefijo, sinConcluir, rangos[6],
                "1 no se pudo concluir porque la DIAN no dio una respuesta definitiva; no se registró y puede "
                + "revisarlo más tarde con F7: ",
                "{0} no se pudieron concluir porque la DIAN no dio una respuesta definitiva; no se registraron "
                + "y puede revisarlos más tarde con F7: ");
            // When some query cut the sweep short, the "puede volver a intentarlo" hint is left
            // off the no-answer line.
            var caido = resultado.ConsultaQueCorto != null;
            LineaDeResumen(resumen, ref resLineaDeResumen, prefijo, sinDefinitiva, rangos[7], caido
                ? "1 no se pudo consultar con la DIAN: "
                : "1 no se pudo consultar con la DIAN; puede volver a intentarlo más tarde con F7: ", caido
                ? "{0} no se pudieron consultar con la DIAN: "
                : "{0} no se pudieron consultar con la DIAN; puede volver a intentarlo más tarde con F7: ");
            LineaDeResumen(resumen, ref resLineaDeResumen, prefijo, yaEvaluados, rangos[8],
                "1 ya no estaba pendiente (lo revisó otra caja o ya tiene factura o borrador); no se tocó: ",
                "{0} ya no estaban pendientes (los revisó otra caja o ya tienen factura o borrador); no se tocaron: ");

            // The closing is built from the skipped count, the cancellation, the query that cut
            // the sweep, the error, and whether any number turned out to be Ocupado.
            AgregarCierreDelF7(resumen, saltados, resultado.Cancelado, resultado.ConsultaQueCorto,
                resultado.Error, Cuantos(portipo, DesenlaceHueco.Ocupado) > 0);
            return resumen.ToString();
        }
    }
}
