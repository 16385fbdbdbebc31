/*
 * Builds the Spanish texts for changing the next number (F2), for the F7 review of free numbers
 * and for the F12 help box, plus the technical detail meant for support. The public methods return
 * finished strings. The private helpers append to a shared StringBuilder, so each section lands in
 * the order its caller chooses. F2Resumen sorts the revision results and the applied counter
 * change into bands, shares out a line budget among them and may drop the pending-number note when
 * the message is crowded. F2DetalleResumen writes the same data in full, ending with
 * AgregarDetalleDeLibres, which writes one line per reviewed free number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FacturacionWindows.Data;
using FacturacionWindows.Models;

namespace FacturacionWindows.Utilidades
{
    // Textos que ve quien cambia el número (F2) o revisa los libres (F7): lo que avisan los
    // mensajes, lo que preguntan y el detalle técnico que queda para soporte.
    public static partial class TextosConfirmacionNumero
    {
        /// <summary>
        /// Writes one technical line per revision result, in the order of resultado.Resultados,
        /// then optional sub-lines indented by two or four spaces. Each optional segment is
        /// appended only when its value is present (non-null, non-empty or a case other than
        /// Ninguno), so a bare result prints just document, outcome and candidate.
        /// </summary>
        private static void AgregarDetalleDeLibres(StringBuilder sb, ResultadoRevisionLibres resultado)
        {
            foreach (var revision in resultado.Resultados)
            {
                // The candidate is always printed, as "ninguno" when null, and is given without
                // the takes-it flag (null is passed). The owner, by contrast, gets
                // DuenoLoTomaLaRepesca as its flag.
                sb.AppendLine(revision.Documento + " -> " + revision.Desenlace +
                              (revision.Caso == CasoLibreEnDian.Ninguno ? "" : " | caso " + revision.Caso) +
                              (string.IsNullOrWhiteSpace(revision.EstadoRenglonActual) ? ""
                                  : " | renglón ahora: " + revision.EstadoRenglonActual.Trim()) +
                              " | candidato de la repesca: " +
                              DescribirTenedorTecnico(revision.Candidato, null) +
                              (revision.VentaDelCandidato == null ? ""
                                  : " | venta del candidato: " + DescribirVentaTecnica(revision.VentaDelCandidato)) +
                              (revision.RepescaCuentaIntento
                                  ? " | con esta respuesta la repesca cuenta un intento por envío; al llegar a " +
                                    3.ToString(CultureInfo.InvariantCulture) +
                                    " deja el borrador O sin concluir"
                                  : "") +
                              (revision.Dueno == null ? ""
                                  : " | dueño del aceptado: " +
                                    DescribirTenedorTecnico(revision.Dueno, revision.DuenoLoTomaLaRepesca)) +
                              (revision.IdFacturaDeLaFamilia == null ? ""
                                  : " | venta facturada: " +
                                    DescribirFila(revision.NumeroFacturaDeLaFamilia, revision.IdFacturaDeLaFamilia)) +
                              (revision.IdFacturaPendiente == null ? ""
                                  : " | factura PENDIENTE de la venta: " +
                                    DescribirFila(revision.NumeroFacturaPendiente, revision.IdFacturaPendiente)) +
                              (revision.QuedanParaF8.Count == 0 ? ""
                                  : " | quedan para el F8: Id " + string.Join(", ", revision.QuedanParaF8.ConvertAll(
                                      delegate (ReservaFacturaVenta r) { return r.Id.ToString(CultureInfo.InvariantCulture); }).ToArray())) +
                              (revision.TenedorPosible == null ? ""
                                  : " | tenedor posible (sin comparar): " +
                                    DescribirTenedorTecnico(revision.TenedorPosible, null)) +
                              (revision.UltimaRespuesta == null ? ""
                                  : " | DIAN: " + DescribirRespuesta(revision.UltimaRespuesta)) +
                              (string.IsNullOrEmpty(revision.Motivo) ? "" : " | " + revision.Motivo) +
                              (string.IsNullOrEmpty(revision.DetalleRenglon) ? ""
                                  : " | renglón: " + revision.DetalleRenglon));
                // A null Tenedores list means the holders were not read, which differs from an
                // empty list. An empty list still prints a count of 0.
                if (revision.Tenedores != null)
                {
                    // The count line is written first so support can check it against the holder
                    // lines that follow.
                    sb.AppendLine("  tenedores leídos: " + revision.Tenedores.Count.ToString(CultureInfo.InvariantCulture));
                    // Each holder is tagged sí/no according to whether its Id is in
                    // IdsQueLaRepescaToma, so the flag is never omitted for holders.
                    foreach (var tenedor in revision.Tenedores)
                        sb.AppendLine("    " + DescribirTenedorTecnico(tenedor, revision.IdsQueLaRepescaToma.Contains(tenedor.Id)));
                }
                // Los libres ocupados o cambiados que tienen tenedores dejan acá la misma
                // línea que lee quien cambia el número en pantalla.
                if (revision.Caso != CasoLibreEnDian.Ninguno &&
                    (revision.Desenlace == DesenlaceLibreNoVigente.Ocupado ||
                     revision.Desenlace == DesenlaceLibreNoVigente.Cambio))
                {
                    // The line is the same one F2Resumen shows on screen as a bullet, so the
                    // detail and the message can be matched.
                    sb.AppendLine("  " + F7LineaLibreEnDian(revision));
                    // Only Cambio adds the "(caso)" line. Its text is the row-state warning, which
                    // ends in a space or is empty, followed directly by LineaDelCasoEnDian.
                    if (revision.Desenlace == DesenlaceLibreNoVigente.Cambio)
                        sb.AppendLine("  (caso) " + AvisoRepescaDelRenglonCambiado(revision.EstadoRenglonActual) +
                                      LineaDelCasoEnDian(revision));
                }
            }
        }

        /// <summary>Aviso técnico del estado del renglón al momento del desenlace (caso Cambio).</summary>
        private static string AvisoRepescaDelRenglonCambiado(string estadoRenglon)
        {
            // Null, spaces and lower case are normalised first, so " o " counts as "O" and null
            // counts as an empty state.
            string estado = (estadoRenglon ?? "").Trim().ToUpperInvariant();
            // State O produces no warning, so the case line that follows it stands unqualified.
            if (estado == "O") return "";
            if (estado == "U") return "[renglón ahora usado: la repesca solo lo toma si ese uso quedó anotado por la regla 90; si no, lo que sigue sobre el próximo envío no se cumple] ";
            // An empty state here is read as the free-number row no longer existing, distinct from
            // any named state.
            if (estado.Length == 0) return "[su renglón de libres ya no existe: la repesca no lo tomará y lo que sigue sobre el próximo envío no se cumple] ";
            // Any other state is shown through EstadoNumeroLibre.Describir. Every non-empty
            // warning ends in "] " so it can be put right before the case line.
            return "[renglón ahora " + EstadoNumeroLibre.Describir(estado) +
                   ": la repesca no lo tomará mientras el renglón no esté O, y lo que sigue sobre el próximo envío no se cumple] ";
        }

        /// <summary>
        /// Returns "ninguno" for a null holder. Otherwise it returns "Id n number (IdResolucion r,
        /// estado …)". The reserved number, status code, ANULADO and the takes-it flag are added
        /// only when present, and a null repescaLoToma leaves the flag out completely. For example,
        /// Id 7 with a blank state and Anulado gives "Id 7 … (IdResolucion r, estado sin estado,
        /// ANULADO)".
        /// </summary>
        private static string DescribirTenedorTecnico(ReservaFacturaVenta tenedor, bool? repescaLoToma)
        {
            if (tenedor == null) return "ninguno";
            return "Id " + tenedor.Id.ToString(CultureInfo.InvariantCulture) + " " + (tenedor.Numero ?? "").Trim() +
                   " (IdResolucion " + tenedor.IdResolucion.ToString(CultureInfo.InvariantCulture) +
                   ", estado " + (string.IsNullOrWhiteSpace(tenedor.EstadoNumeroReservado)
                       ? "sin estado" : tenedor.EstadoNumeroReservado.Trim()) +
                   (tenedor.NumeroReservado == null ? ""
                       : ", número reservado " + tenedor.NumeroReservado.Value.ToString(CultureInfo.InvariantCulture)) +
                   (string.IsNullOrWhiteSpace(tenedor.StatusCode) ? "" : ", status " + tenedor.StatusCode.Trim()) +
                   (tenedor.Anulado ? ", ANULADO" : "") +
                   (repescaLoToma == null ? "" : ", la repesca lo toma: " + (repescaLoToma.Value ? "sí" : "no")) + ")";
        }

        /// <summary>
        /// The sale's state is always printed. The row reference is added only when IdFila is set,
        /// and the description in brackets only when it is non-empty. Callers check that venta is
        /// not null before calling.
        /// </summary>
        private static string DescribirVentaTecnica(VentaDelBorrador venta)
        {
            return venta.Estado + (venta.IdFila == null ? ""
                       : " " + DescribirFila(venta.NumeroFila, venta.IdFila)) +
                   (string.IsNullOrEmpty(venta.DescripcionFila)
                       ? "" : " [" + venta.DescripcionFila + "]");
        }

        /// <summary>
        /// Appends the closing paragraph of the F7 review. Only one cause is reported, chosen in
        /// this order: an unexpected error, then a cancel that left numbers unreviewed, then the
        /// query that cut the run short. With none of these, only the photo request can be added.
        /// </summary>
        private static void AgregarCierreDelF7(StringBuilder sb, int sinRevisar, bool cancelado,
                                               ResultadoLogs consultaQueCorto, string error, bool pideFoto)
        {
            // The singular text is used only for exactly 1. Zero also takes the plural form, but
            // every branch that prints it first checks sinRevisar > 0.
            string quedaron = sinRevisar == 1
                ? "1 número quedó sin revisar"
                : Entero(sinRevisar) + " números quedaron sin revisar";
            // La foto va cuando la pide quien llama o cuando la consulta que cortó fue rechazada.
            bool fotoDelCierre = pideFoto ||
                ClasesFallaEnvio.CategoriaDeLogs(consultaQueCorto) == CategoriaFallaServidor.Rechazo;
            // The error branch wins even when the run was also cancelled or cut by a query. When
            // the photo will be requested anyway, the "if it repeats" clause is replaced by a
            // plain full stop so the request is not doubled.
            if (!string.IsNullOrEmpty(error))
            {
                sb.Append("\n\nUna falla inesperada detuvo la revisión" +
                          (sinRevisar > 0 ? ": " + quedaron : "") + ". Vuelva a intentarlo con F7" +
                          (fotoDelCierre ? "." : "; si la falla se repite, envíe una foto de este mensaje a soporte."));
            }
            else if (cancelado && sinRevisar > 0)
            {
                // A cancel with nothing left unreviewed falls through to the next test, so a query
                // that cut the run can still be reported.
                sb.Append("\n\nLa revisión se canceló: " + quedaron + ". Puede continuar con F7.");
            }
            else if (consultaQueCorto != null)
            {
                // The cause text is given a capital first letter using CulturaCO so that it can
                // open a sentence.
                string causa = CausaDeLaConsultaFallida(consultaQueCorto);
                causa = char.ToUpper(causa[0], CulturaCO) + causa.Substring(1);
                string indicacion;
                // Mismas categorías que la consulta F2.
                switch (ClasesFallaEnvio.CategoriaDeLogs(consultaQueCorto))
                {
                    case CategoriaFallaServidor.SinConexion:
                        indicacion = ". Cuando vuelva la conexión, continúe con F7.";
                        break;
                    case CategoriaFallaServidor.NoDisponible:
                        indicacion = ". No es un problema de su internet; intente de nuevo en unos minutos con F7.";
                        break;
                    case CategoriaFallaServidor.Rechazo:
                        indicacion = ". Cuando soporte lo resuelva, continúe con F7.";
                        break;
                    case CategoriaFallaServidor.FallaLocal:
                        // FallaLocal drops its own "if it repeats" clause when the final photo
                        // line will be appended anyway.
                        indicacion = ". Intente de nuevo con F7" + (fotoDelCierre ? "." : "; si se repite, envíe una foto de este mensaje a soporte.");
                        break;
                    default:
                        indicacion = ". Intente de nuevo en unos minutos con F7.";
                        break;
                }
                sb.Append("\n\n" + causa + (sinRevisar > 0 ? ": " + quedaron : "") + indicacion);
            }
            // Appended after any branch, including when none applied. This is why the branches
            // above never ask for the photo unconditionally themselves.
            if (fotoDelCierre) sb.Append("\n\nEnvíe una foto de este mensaje a soporte.");
        }

        /// <summary>
        /// Aviso del F2 cuando no se pudo consultar a la DIAN: el próximo número no cambia y
        /// no se anula ningún número.
        /// </summary>
        public static string F2SinConsulta(ResultadoLogs consulta, string documento)
        {
            // Uses the same capitalised cause as the F7 closing, but with wording that tells the
            // user to retry F2 rather than continue with F7.
            string causa = CausaDeLaConsultaFallida(consulta);
            causa = char.ToUpper(causa[0], CulturaCO) + causa.Substring(1);
            string indicacion;
            // Un aviso distinto por cada categoría de falla (ClasesFallaEnvio).
            switch (ClasesFallaEnvio.CategoriaDeLogs(consulta))
            {
                case CategoriaFallaServidor.SinConexion:
                    indicacion = ". Cuando vuelva la conexión, vuelva a intentarlo.";
                    break;
                case CategoriaFallaServidor.NoDisponible:
                    indicacion = "; no es un problema de su internet. Vuelva a intentarlo en unos minutos.";
                    break;
                case CategoriaFallaServidor.Rechazo:
                    indicacion = ". Cuando soporte lo resuelva, vuelva a intentarlo.";
                    break;
                case CategoriaFallaServidor.FallaLocal:
                    indicacion = ". Vuelva a intentarlo.";
                    break;
                default:
                    indicacion = ". Vuelva a intentarlo en unos minutos.";
                    break;
            }
            // The opening always says the counter did not change and nothing was voided, whatever
            // the category was.
            return "No se pudo consultar a la DIAN el número " + documento +
                   ": el próximo número no cambió y no se anuló ningún número. " + causa + indicacion;
        }

        /// <summary>
        /// F2 interrumpido por una falla con la base de datos mientras se aplicaba: el cambio
        /// pudo aplicarse sin que el programa lo sepa. El aviso dice eso y cómo verificarlo.
        /// </summary>
        public static string F2SinConfirmarSiSeAplico(string prefijo)
        {
            // Sends the user to the list to check the numbering named by NombreNumeracion(prefijo)
            // before repeating F2, because the change may or may not be in the database.
            return "No se pudo confirmar si el cambio del próximo número se aplicó: una falla " +
                   "con la base de datos lo interrumpió mientras se aplicaba. Revise en la " +
                   "lista el próximo número de la numeración " + NombreNumeracion(prefijo) +
                   " antes de repetir el F2.";
        }

        /// <summary>Desde el número nuevo hay más números libres que los que el F2 puede anular
        /// de una vez: no se cambia el próximo número ni se anula ningún número.</summary>
        public static string F2DemasiadosLibres(string prefijo, int nuevo, int cantidad, int tope, bool aparecieron)
        {
            // aparecieron switches the opening to say the total includes numbers that appeared
            // during the review. The rest of the text (count, cap tope and the advice to lower the
            // counter in steps) is the same in both cases.
            return (aparecieron
                       ? "Con los que aparecieron mientras se revisaba, desde " + Documento(prefijo, nuevo) + " suman "
                       : "Desde " + Documento(prefijo, nuevo) + " hay ") + Entero(cantidad) +
                   " números libres, y el F2 puede anular como máximo " + Entero(tope) +
                   " de una vez: el próximo número no se cambió y no se anuló ningún número. " +
                   "Ponga el próximo número más arriba y bájelo por tramos.";
        }

        /// <summary>
        /// Avance de la consulta a la DIAN de cada número libre antes de cambiar el próximo número.
        /// </summary>
        public static string MensajeProgresoLibreF2(string documento, int indice, int total)
        {
            // The index and total are formatted with Entero, as in "(3 de 10)", so the caller is
            // expected to pass a 1-based index.
            return "Consultando a la DIAN el número libre " + documento + " (" + Entero(indice) +
                   " de " + Entero(total) + ") antes de cambiar el próximo número...";
        }

        /// <summary>
        /// Builds the question asked before the counter is applied. An optional prefix appears when
        /// the counter goes down, followed by the number or numbers to void. The list, the DIAN
        /// paragraph and the closing question come from AgregarListaYConsultaDelF2.
        /// </summary>
        public static string F2PreguntaAnular(string prefijo, int contadorActual, int nuevo,
            IList<int> numeros, bool vigente, string condicion, bool conProximoDistinto = false)
        {
            // For example, going from 120 down to 100 first prints "El próximo número es hoy …120;
            // va a bajarlo a …100.". Raising the counter, or keeping it the same, skips that
            // sentence.
            StringBuilder sb = new StringBuilder();
            // Si el contador baja, el aviso arranca por el número de antes y el nuevo.
            if (contadorActual > nuevo)
                sb.Append(conProximoDistinto ? "El contador está hoy en " : "El próximo número es hoy ")
                  .Append(Documento(prefijo, contadorActual)).Append("; va a bajarlo a ")
                  .Append(Documento(prefijo, nuevo)).Append(".\n\n");
            // The singular text is used only for exactly one number. Any other count, including 0,
            // uses the plural.
            sb.Append("Al poner el próximo número en ").Append(Documento(prefijo, nuevo)).Append(", ")
              .Append(numeros.Count == 1
                  ? "este número libre se anulará"
                  : "estos " + Entero(numeros.Count) + " números libres se anularán");
            AgregarListaYConsultaDelF2(sb, prefijo, numeros, vigente, condicion);
            return sb.ToString();
        }

        /// <summary>
        /// Pregunta por los números libres que aparecieron mientras se revisaba; lista y
        /// consulta son las mismas que F2PreguntaAnular.
        /// </summary>
        public static string F2PreguntaNoConfirmados(string prefijo, int nuevo, IList<int> numeros,
            bool vigente, string condicion)
        {
            // Shares the list and the DIAN paragraph with F2PreguntaAnular. Only the opening
            // differs: it counts the numbers that appeared during the review from nuevo onward.
            StringBuilder sb = new StringBuilder();
            sb.Append("Mientras se revisaba, ")
              .Append(numeros.Count == 1 ? "apareció 1 número libre más" : "aparecieron " + Entero(numeros.Count) + " números libres más")
              .Append(" desde ").Append(Documento(prefijo, nuevo))
              .Append(numeros.Count == 1 ? " que también se anulará" : " que también se anularán");
            AgregarListaYConsultaDelF2(sb, prefijo, numeros, vigente, condicion);
            return sb.ToString();
        }

        /// <summary>
        /// Completes an F2 question whose sentence was left open. It adds the reason, the list in
        /// ranges capped by PRESUPUESTO_RANGOS_PREGUNTA_LIBRES_F7, the paragraph about the prior
        /// DIAN query and the closing question. vigente picks the reason and which DIAN paragraph
        /// is used. condicion is printed only when the numbering is not current.
        /// </summary>
        private static void AgregarListaYConsultaDelF2(StringBuilder sb, string prefijo, IList<int> numeros,
                                                       bool vigente, string condicion)
        {
            // The singular or plural choice rests only on whether the count is exactly one, and
            // every sentence below follows it.
            bool uno = numeros.Count == 1;
            // A current numbering gives the counter handing the numbers out again as the reason.
            // Otherwise only a colon is added, because the reason comes after the list.
            if (vigente)
                sb.Append(uno ? " porque el contador lo volverá a entregar: "
                              : " porque el contador los volverá a entregar: ");
            else sb.Append(": ");
            // The list is printed as ranges within the budget, so a long run of numbers can fit in
            // a few ranges.
            sb.Append(ListaEnRangos(prefijo, numeros, PRESUPUESTO_RANGOS_PREGUNTA_LIBRES_F7)).Append(".");
            // Si la numeración no está vigente, se dice por qué ninguna venta usará los números.
            if (!vigente)
                sb.Append(uno
                    ? " La numeración está " + condicion + " y ninguna venta lo usará."
                    : " La numeración está " + condicion + " y ninguna venta los usará.");
            // La consulta previa a la DIAN va en un párrafo aparte.
            if (vigente) sb.Append(uno
                ? "\n\nAntes se consultará a la DIAN: si ya lo tiene aceptado, procesado o en validación, o responde sin un estado definido, no se anulará y no se volverá a usar. Si no se puede consultar, el próximo número no cambiará y no se anulará ningún número."
                : "\n\nAntes se consultará a la DIAN cada uno: los que ya tenga aceptados, procesados o en validación, o para los que responda sin un estado definido, no se anularán y no se volverán a usar. Si alguno no se puede consultar, el próximo número no cambiará y no se anulará ningún número.");
            else sb.Append(uno
                ? "\n\nAntes se consultará a la DIAN: si la DIAN lo tiene, no se anulará. Si no se puede consultar, el próximo número no cambiará y no se anulará ningún número."
                : "\n\nAntes se consultará a la DIAN cada uno: los que la DIAN tenga no se anularán. Si alguno no se puede consultar, el próximo número no cambiará y no se anulará ningún número.");
            // The closing question is the same whichever branch was taken, so every F2 question
            // ends with "¿Desea continuar?".
            sb.Append("\n\nSi responde No o cancela la consulta, el próximo número no cambia. ¿Desea continuar?");
        }

        /// <summary>Detalle técnico de la pregunta del F2: el cambio del contador y los libres que se revisan.</summary>
        public static string F2DetallePregunta(ResolucionFacturaVenta numeracion, string condicion,
                                               int nuevo, IList<NumeroLibre> libres)
        {
            // The first line gives the counter as read from the numbering and the new value, as
            // plain invariant integers. The rest reuses the F7 detail for the free numbers, so F2
            // and F7 show that part in the same way.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("F2: próximo número de " + numeracion.NumeroActual.ToString(CultureInfo.InvariantCulture) +
                          " a " + nuevo.ToString(CultureInfo.InvariantCulture));
            sb.Append(F7DetallePreguntaNoVigente(numeracion, condicion, libres));
            return sb.ToString();
        }

        /// <summary>Los anulados del cambio que la revisión no dejó para anularse con el contador.</summary>
        internal static List<int> F2AnuladosSinRespuesta(ResultadoRevisionLibres revision, ResultadoActualizarNumeroActual aplicada)
        {
            // Indexes the revisions by free number. When a number appears more than once, the last
            // revision stored wins.
            Dictionary<int, RevisionLibreNoVigente> porNumero = new Dictionary<int, RevisionLibreNoVigente>();
            // Keys on Libre.Numero, so every revision must have a non-null Libre.
            foreach (var revisionLibre in revision.Resultados) porNumero[revisionLibre.Libre.Numero] = revisionLibre;
            List<int> sinRespuesta = new List<int>();
            // An applied void counts as without an answer when the review has no entry for it, or
            // when its outcome is not SeAnulaConElContador. For example, voids 5 and 6 where only
            // 5 was SeAnulaConElContador give [6].
            foreach (int anulado in aplicada.Anulados)
            {
                RevisionLibreNoVigente revisionDelAnulado;
                if (!porNumero.TryGetValue(anulado, out revisionDelAnulado) ||
                    revisionDelAnulado.Desenlace != DesenlaceLibreNoVigente.SeAnulaConElContador)
                    sinRespuesta.Add(anulado);
            }
            // The order is that of aplicada.Anulados, with no de-duplication.
            return sinRespuesta;
        }

        /// <summary>
        /// Resumen en pantalla del F2: lo anulado, lo que cambió mientras se revisaba, lo
        /// revivido y lo que la DIAN tiene; lo que no cabe queda en el detalle técnico.
        /// </summary>
        public static string F2Resumen(string encabezado, FotoDelResumenF2 foto, string prefijo, string condicion, bool vigente,
                                       ResultadoRevisionLibres revision, ResultadoActualizarNumeroActual actualizacionAplicada,
                                       out bool advertencia,
                                       int? librePendiente = null, int? saltoPendiente = null)
        {
            // The same last-one-wins index as F2AnuladosSinRespuesta. It is used below to skip
            // earlier duplicates of a number.
            Dictionary<int, RevisionLibreNoVigente> porNumero = new Dictionary<int, RevisionLibreNoVigente>();
            foreach (var revision2 in revision.Resultados) porNumero[revision2.Libre.Numero] = revision2;
            // Los anulados que la revisión no dejó para anularse con el contador se nombran aparte.
            List<int> bandaAnulados = new List<int>();
            // Without an applied change, every void band stays empty, and so does the band of
            // numbers that changed during the review.
            List<int> bandaAnuladosSinRespuesta = actualizacionAplicada != null
                ? F2AnuladosSinRespuesta(revision, actualizacionAplicada)
                : new List<int>();
            // Holds the reviewed numbers the counter change did not mention and that are not DIAN
            // lines. These show as numbers that changed because another till touched them.
            List<int> bandaNoSoportados = new List<int>();
            List<int> bandaRevividos = new List<int>();
            List<int> bandaRevividosReabrir = new List<int>();
            List<RevisionLibreNoVigente> bandaNoVigentes = new List<RevisionLibreNoVigente>();
            // nombrados holds every applied void, so those numbers are never also counted as
            // having changed during the review.
            HashSet<int> nombrados = new HashSet<int>();
            if (actualizacionAplicada != null)
            {
                foreach (int anulado in actualizacionAplicada.Anulados)
                {
                    nombrados.Add(anulado);
                    // Each void goes to exactly one of the two void bands, and the two bands use
                    // the same wording.
                    if (!bandaAnuladosSinRespuesta.Contains(anulado)) bandaAnulados.Add(anulado);
                }
                bandaRevividos.AddRange(actualizacionAplicada.Revividos);
                bandaRevividosReabrir.AddRange(actualizacionAplicada.RevividosAlReabrirAgotada);
            }
            foreach (var revision2 in revision.Resultados)
            {
                // Only the last revision for each number is classified, so duplicated results are
                // not counted twice.
                if (!ReferenceEquals(porNumero[revision2.Libre.Numero], revision2)) continue;
                // Ocupado, and Cambio with a case, become DIAN bullet lines. Every other outcome
                // counts as changed during the review, and only when a change was applied and the
                // number was not voided.
                if (revision2.Desenlace == DesenlaceLibreNoVigente.Ocupado ||
                    (revision2.Desenlace == DesenlaceLibreNoVigente.Cambio && revision2.Caso != CasoLibreEnDian.Ninguno))
                    bandaNoVigentes.Add(revision2);
                else if (actualizacionAplicada != null && !nombrados.Contains(revision2.Libre.Numero))
                    bandaNoSoportados.Add(revision2.Libre.Numero);
            }
            // Cada foco pintado en el mensaje le quita lugar a las demás líneas: lo que no
            // cabe se cuenta y queda en el detalle técnico.
            bool cabePendiente = true;
            bool pidenFoto = false;
            // One DIAN line that asks for a photo is enough to ask for it in the whole summary.
            foreach (var noVigente in bandaNoVigentes) pidenFoto |= F7PideFoto(noVigente);
            // advertencia is set when a photo is asked for or when there is any void without an
            // answer or any changed number. Revived numbers alone never raise it.
            advertencia = pidenFoto || bandaAnuladosSinRespuesta.Count + bandaNoSoportados.Count > 0;
            const int TOPE_LINEAS = 8;
            // RepartirRangos shares the eight-line budget among the five number bands. rangos is
            // indexed in the same order as the bands are passed (voided, voided without answer,
            // changed, revived, revived on reopening).
            int[] rangos = RepartirRangos(TOPE_LINEAS, new IList<int>[] { bandaAnulados, bandaAnuladosSinRespuesta,
                                                                         bandaNoSoportados, bandaRevividos, bandaRevividosReabrir });
            // A null heading becomes empty. The separator starts as a blank line, and
            // LineaDeResumen turns it into a single newline once something is printed.
            StringBuilder sb = new StringBuilder(encabezado ?? "");
            string separador = "\n\n";
            LineaDeResumen(sb, ref separador, prefijo, bandaAnulados, rangos[0],
                vigente ? "1 número libre quedó anulado porque el contador lo volverá a entregar: "
                        : "1 número libre quedó anulado (la numeración está " + condicion + " y ninguna venta lo usará): ",
                vigente ? "{0} números libres quedaron anulados porque el contador los volverá a entregar: "
                        : "{0} números libres quedaron anulados (la numeración está " + condicion + " y ninguna venta los usará): ");
            LineaDeResumen(sb, ref separador, prefijo, bandaAnuladosSinRespuesta, rangos[1],
                vigente ? "1 número libre quedó anulado porque el contador lo volverá a entregar: "
                        : "1 número libre quedó anulado (la numeración está " + condicion + " y ninguna venta lo usará): ",
                vigente ? "{0} números libres quedaron anulados porque el contador los volverá a entregar: "
                        : "{0} números libres quedaron anulados (la numeración está " + condicion + " y ninguna venta los usará): ");
            // The DIAN bullets go between the void bands and the remaining bands. They use no
            // range budget and have their own cap.
            if (bandaNoVigentes.Count > 0)
            {
                // This counts the number bands that have entries, not the DIAN lines.
                int bandasNoVigentes = 0;
                foreach (var banda in new List<int>[] { bandaAnulados, bandaAnuladosSinRespuesta, bandaNoSoportados,
                                                        bandaRevividos, bandaRevividosReabrir })
                    if (banda.Count > 0) bandasNoVigentes++;
                // Muchas bandas encendidas → menos focos en el mensaje (el detalle técnico ya los tiene).
                int topeFocos = bandasNoVigentes > 2 ? (bandasNoVigentes > 5 ? 0 : 1) : 2;
                int mostrados = 0;
                int big = 0;
                // Bullets are taken in the order given by OrdenarPorPrioridadEnDian, so the most
                // important ones are placed first.
                foreach (var revisionNoVigente in OrdenarPorPrioridadEnDian(bandaNoVigentes))
                {
                    // The cap stops only lines of non-zero priority, so priority-0 lines are
                    // always shown. For example, with a cap of 1 and lines of priority 0, 0 and 2,
                    // the first two are shown and the third is counted as missing.
                    if (mostrados >= topeFocos && PrioridadLineaEnDian(revisionNoVigente) > 0) break;
                    sb.Append(separador).Append("• ").Append(F7LineaLibreEnDian(revisionNoVigente));
                    separador = "\n";
                    mostrados++;
                    // big counts the priority-0 lines shown, because they take extra weight in the
                    // room check below.
                    if (PrioridadLineaEnDian(revisionNoVigente) == 0) big++;
                }
                // Lines left out are summed into a single bullet that points to the technical
                // detail.
                int faltan = bandaNoVigentes.Count - mostrados;
                // "más" is added only when some bullets came before, so the count reads as extra
                // numbers.
                string pluralTot = mostrados > 0 ? " más" : "";
                if (faltan > 0)
                    sb.Append(separador).Append("• ")
                      .Append(faltan == 1
                          ? "Hay 1 número" + pluralTot + " que la DIAN tiene y no se anuló: está en el detalle técnico."
                          : "Hay " + Entero(faltan) + " números" + pluralTot + " que la DIAN tiene y no se anularon: están en el detalle técnico.");
                separador = "\n";
                // The pending-number note is kept only if the DIAN part is light enough. For
                // example, 2 bands, 2 bullets, 1 of them priority 0 and no summary bullet give
                // 2+2+1+0 = 5, which fits, while one more missing line gives 6, and the note is
                // dropped.
                cabePendiente = (bandasNoVigentes + mostrados + big + (faltan > 0 ? 1 : 0)) <= 5;
            }
            // The changed, revived and revived-on-reopening bands come after the DIAN bullets,
            // each cut to its share of ranges.
            LineaDeResumen(sb, ref separador, prefijo, bandaNoSoportados, rangos[2],
                "1 cambió mientras se revisaba (otra caja lo tocó) y no se tocó: ",
                "{0} cambiaron mientras se revisaban (otra caja los tocó) y no se tocaron: ");
            LineaDeResumen(sb, ref separador, prefijo, bandaRevividos, rangos[3],
                "1 número que estaba anulado volvió a quedar libre porque el contador ya no pasará por él; se usará antes que el contador: ",
                "{0} números que estaban anulados volvieron a quedar libres porque el contador ya no pasará por ellos; se usarán antes que el contador: ");
            LineaDeResumen(sb, ref separador, prefijo, bandaRevividosReabrir, rangos[4],
                "1 número que estaba anulado volvió a quedar libre porque la numeración ya no está agotada; se usará antes que el contador: ",
                "{0} números que estaban anulados volvieron a quedar libres porque la numeración ya no está agotada; se usarán antes que el contador: ");
            // El libre pendiente no se repite si ya salió entre los revividos.
            bool libreArriba = librePendiente != null &&
                (bandaRevividos.Contains(librePendiente.Value) ||
                 bandaRevividosReabrir.Contains(librePendiente.Value));
            // A pending free number takes precedence, and the jump is shown only when there is
            // none. Both depend on cabePendiente, so a heavy DIAN section hides them.
            if (librePendiente != null && cabePendiente && !libreArriba)
                sb.Append("\n\n").Append(F2LibrePendiente(prefijo, librePendiente.Value));
            else if (librePendiente == null && saltoPendiente != null && cabePendiente)
                sb.Append("\n\n").Append(F2SaltoPendiente(prefijo, saltoPendiente.Value));
            // A DIAN line that asks for a photo forces the unconditional request, whatever foto
            // says. SiSeRepite applies only when no line asked for one.
            if (pidenFoto || foto == TextosConfirmacionNumero.FotoDelResumenF2.Siempre)
                sb.Append("\n\nEnvíe una foto de este mensaje a soporte.");
            else if (foto == TextosConfirmacionNumero.FotoDelResumenF2.SiSeRepite)
                sb.Append("\n\nSi la falla se repite, envíe una foto de este mensaje a soporte.");
            return sb.ToString();
        }

        /// <summary>
        /// Detalle técnico del F2 para soporte: la numeración, los confirmados, el cambio del
        /// contador con sus anulados y revividos, el libre o salto pendiente y la revisión de
        /// cada libre.
        /// </summary>
        public static string F2DetalleResumen(ResolucionFacturaVenta numeracion, string condicion, int nuevo,
                                              IList<int> confirmados, int vueltas, ResultadoRevisionLibres revision,
                                              ResultadoActualizarNumeroActual actualizacion,
                                              int? librePendiente = null, int? saltoPendiente = null)
        {
            // Writes everything for support with no budget. It contains the numbering header, the
            // confirmed numbers, the counter result, the pending item and the full per-number
            // review.
            StringBuilder sb = new StringBuilder();
            // The header shows the counter as read before the change, next to the new value. The
            // cancel, the query that cut the run and the error are added only when present.
            sb.AppendLine("F2 · numeración " + NombreNumeracion(numeracion.Prefijo) +
                          " (Id " + numeracion.Id.ToString(CultureInfo.InvariantCulture) + ", " + condicion + ")" +
                          " · rango " + numeracion.NumeroInicial.ToString(CultureInfo.InvariantCulture) +
                          "-" + numeracion.NumeroFinal.ToString(CultureInfo.InvariantCulture) +
                          " · contador leído " + numeracion.NumeroActual.ToString(CultureInfo.InvariantCulture) +
                          " · número nuevo " + nuevo.ToString(CultureInfo.InvariantCulture) +
                          (revision.Cancelado ? " · consulta cancelada" : "") +
                          (revision.ConsultaQueCorto != null ? " · consulta cortada: " + DescribirRespuesta(revision.ConsultaQueCorto) : "") +
                          (string.IsNullOrEmpty(revision.Error) ? "" : " · falla: " + revision.Error));
            sb.AppendLine("CONFIRMADOS: " + NumerosParaDetalle(confirmados));
            // A null actualizacion means the change was never applied, and this is stated rather
            // than left out.
            if (actualizacion == null)
            {
                sb.AppendLine("CONTADOR: no se cambió (no se llegó a aplicar)");
            }
            else
            {
                // The row count and number of rounds come first, so support can tell a change that
                // touched nothing from one that was applied.
                sb.AppendLine("CONTADOR: filas " + actualizacion.Filas.ToString(CultureInfo.InvariantCulture) +
                              " · vueltas " + vueltas.ToString(CultureInfo.InvariantCulture) +
                              " · " + actualizacion.Mensaje);
                sb.AppendLine("  anulados (V): " + NumerosParaDetalle(actualizacion.Anulados));
                sb.AppendLine("  revividos (L): " + NumerosParaDetalle(actualizacion.Revividos));
                sb.AppendLine("  revividos al reabrir la agotada (L): " + NumerosParaDetalle(actualizacion.RevividosAlReabrirAgotada));
                // The unconfirmed numbers are listed only when there are some. Their presence
                // means nothing was applied.
                if (actualizacion.NoConfirmados.Count > 0)
                    sb.AppendLine("  libres que no estaban confirmados (no se aplicó nada): " + NumerosParaDetalle(actualizacion.NoConfirmados));
                if (!string.IsNullOrEmpty(actualizacion.DetalleTecnico))
                    sb.AppendLine("  excepción: " + actualizacion.DetalleTecnico);
            }
            // As in the summary, a pending free number takes precedence over a jump, but here it
            // is written whatever the room.
            if (librePendiente != null)
                sb.AppendLine("LIBRE PENDIENTE: " + F2LibrePendiente(numeracion.Prefijo, librePendiente.Value));
            else if (saltoPendiente != null)
                sb.AppendLine("PRÓXIMO NÚMERO (salto del contador): " + F2SaltoPendiente(numeracion.Prefijo, saltoPendiente.Value));
            AgregarDetalleDeLibres(sb, revision);
            // TrimEnd removes the newline left by the last AppendLine.
            return sb.ToString().TrimEnd();
        }

        // Ayuda visual del cuadro de F2: las ventas con F12 pueden tomar otro número que el
        // del contador.

        /// <summary>Hay un número libre que el próximo F12 usaría antes que el contador.</summary>
        public static string AyudaProximoNumeroLibre(string prefijo, int libre, int contadorTrasSaltos,
                                                     int numeroFinal, int? soloGuardarTrasSaltos)
        {
            // The next number is given only while the counter after jumps is still inside the
            // range. Otherwise the text says the range is used up. Only whether
            // soloGuardarTrasSaltos is null matters here.
            string encabezado = contadorTrasSaltos <= numeroFinal
                ? "Número libre recuperado: las ventas con F12 usarán " + Documento(prefijo, libre) +
                  " antes de seguir con el contador (siguiente disponible: " + Entero(contadorTrasSaltos) + ")."
                : "Número libre recuperado: las ventas con F12 usarán " + Documento(prefijo, libre) +
                  "; el contador ya no tiene números disponibles en el rango.";
            return soloGuardarTrasSaltos == null
                ? encabezado
                : encabezado + "\nSolo Guardar (Ctrl+F12) también usará primero " + Documento(prefijo, libre) + ".";
        }

        /// <summary>Los números del contador se usaron o no se pueden usar: el contador y el número que toma el F12 divergen.</summary>
        public static string AyudaProximoNumeroConSalto(int contadorLeido, int contadorTrasSaltos, int numeroFinal,
                                                        int? soloGuardarTrasSaltos)
        {
            // When the counter after jumps is exactly one more than the counter, a single number
            // is named. For example, 100 and 101 print "ese número", while 100 and 105 print "del
            // 100 al 104".
            string encabezado = contadorTrasSaltos == contadorLeido + 1
                ? "El contador está en " + Entero(contadorLeido) +
                  ", pero ese número ya se usó o no se puede usar: las ventas con F12 siguen con el " +
                  Entero(contadorTrasSaltos) + "."
                : "El contador está en " + Entero(contadorLeido) +
                  ", pero del " + Entero(contadorLeido) + " al " + Entero(contadorTrasSaltos - 1) +
                  " ya se usaron o no se pueden usar: las ventas con F12 siguen con el " + Entero(contadorTrasSaltos) + ".";
            // A Solo Guardar number beyond numeroFinal is reported as the range being used up
            // instead of being printed.
            if (soloGuardarTrasSaltos != null)
                encabezado += soloGuardarTrasSaltos.Value <= numeroFinal
                    ? "\nSolo Guardar (Ctrl+F12) hoy usaría el " + Entero(soloGuardarTrasSaltos.Value) + "."
                    : "\nSolo Guardar (Ctrl+F12) ya no tiene números disponibles en el rango.";
            return encabezado;
        }

        /// <summary>Todos los números del rango se usaron o no se pueden usar: no queda nada para el F12.</summary>
        public static string AyudaProximoNumeroSinNumeros(int contadorLeido, int numeroFinal)
        {
            // A counter below the final number names the stretch up to the end of the range. A
            // counter at or past the end is described as the last number of the range.
            return contadorLeido < numeroFinal
                ? "El contador está en " + Entero(contadorLeido) +
                  ", pero desde ese número hasta el final del rango (" + Entero(numeroFinal) +
                  ") ya se usaron o no se pueden usar: esta numeración ya no tiene números para ventas nuevas."
                : "El contador está en " + Entero(contadorLeido) +
                  ", el último número del rango, pero ya se usó o no se puede usar: esta numeración ya no tiene números para ventas nuevas.";
        }

        /// <summary>Solo Guardar (Ctrl+F12) no usa el número que usarán las ventas con F12.</summary>
        public static string AyudaProximoNumeroSoloGuardar(int soloGuardarTrasSaltos, int numeroFinal)
        {
            // The number is shown only while it is still inside the range.
            return soloGuardarTrasSaltos <= numeroFinal
                ? "Solo Guardar (Ctrl+F12) no usa este número: hoy usaría el " + Entero(soloGuardarTrasSaltos) + "."
                : "Solo Guardar (Ctrl+F12) no usa este número y ya no tiene números disponibles en el rango.";
        }

        /// <summary>Hay libres pendientes que ninguna venta usa mientras la numeración está inactiva.</summary>
        public static string AyudaLibresSinUso(string prefijo, int libreMasAntiguo, string condicion, bool f7LosRevisa)
        {
            // The F7 sentence is added only when f7LosRevisa is true.
            return "Tiene números libres pendientes (el más antiguo es " + Documento(prefijo, libreMasAntiguo) +
                   "); ninguna venta los usará porque la numeración está " + condicion + "." +
                   (f7LosRevisa ? " F7 los revisa." : "");
        }

        /// <summary>Título del botón con el número actual.</summary>
        public static string F2BotonActual(int contador)
        {
            // Formats the count with Entero, as the dialog and help texts do.
            return "Modificar Próximo Número (actual: " + Entero(contador) + ") - F2";
        }

        /// <summary>Título del botón con el contador.</summary>
        public static string F2BotonContador(int contador)
        {
            return "Modificar Próximo Número (contador: " + Entero(contador) + ") - F2";
        }

        /// <summary>Encabezado del diálogo cuando hay un número libre pendiente: el campo edita el contador.</summary>
        public static string F2DialogoContadorYLibre(string prefijo, int contador, int libre)
        {
            // Makes clear that the field edits the counter while the free number is used first.
            return "Contador actual: " + Entero(contador) +
                   "\nNúmero libre pendiente: " + Documento(prefijo, libre) +
                   " (se usa antes que el contador; aquí se edita el contador)";
        }

        /// <summary>El mismo encabezado cuando las ventas con F12 siguen con otro número que el del contador.</summary>
        public static string F2DialogoContadorYSalto(string prefijo, int contador, int proximo)
        {
            // The next number is the one F12 goes on with, not the counter that is being edited.
            return "Contador actual: " + Entero(contador) +
                   "\nLas ventas con F12 siguen con " + Documento(prefijo, proximo) +
                   " (los números anteriores ya están usados o los tiene la DIAN; aquí se edita el contador)";
        }

        /// <summary>Confirmación del valor nuevo del contador.</summary>
        public static string F2ContadorActualizado(int nuevo)
        {
            // Uses the invariant format here, unlike the button titles, which use Entero.
            return "Contador actualizado correctamente a " + nuevo.ToString(CultureInfo.InvariantCulture) + ".";
        }

        /// <summary>Un número libre recuperado se usará antes que el contador.</summary>
        public static string F2LibrePendiente(string prefijo, int libre)
        {
            // The same sentence goes into the summary and, after "LIBRE PENDIENTE: ", into the
            // technical detail.
            return Documento(prefijo, libre) + " es un número libre recuperado: se usará antes que el contador.";
        }

        /// <summary>El F12 saltará al número indicado: los números anteriores se usaron o no se pueden usar.</summary>
        public static string F2SaltoPendiente(string prefijo, int proximo)
        {
            // Shared by the summary and the technical detail in the same way as F2LibrePendiente.
            return "Las ventas con F12 siguen con " + Documento(prefijo, proximo) +
                   ": los números anteriores ya están usados o los tiene la DIAN.";
        }
        /// <summary>
        /// Lists the numbers as invariant integers separated by commas. A null or empty sequence
        /// gives "ninguno", so detail lines never end blank.
        /// </summary>
        private static string NumerosParaDetalle(IEnumerable<int> numeros)
        {
            List<string> enCampo = new List<string>();
            foreach (int numero in numeros ?? new int[0]) enCampo.Add(numero.ToString(CultureInfo.InvariantCulture));
            return enCampo.Count == 0 ? "ninguno" : string.Join(", ", enCampo.ToArray());
        }

        // Pinta una banda del resumen con su conteo en rangos truncados al máximo de rangos
        // que le tocó del presupuesto.
        private static void LineaDeResumen(StringBuilder sb, ref string separador, string prefijo,
                                      List<int> numeros, int maximoRangos, string textoUno, string textoVarios)
        {
            // An empty band prints nothing and leaves the separator as it was, so the next band
            // that prints still opens with the current separator.
            if (numeros.Count == 0) return;
            // textoVarios gets the count through its {0} placeholder, formatted with CulturaCO.
            // The ranges are cut to maximoRangos and the line ends with a full stop.
            sb.Append(separador).Append("• ")
              .Append(numeros.Count == 1 ? textoUno : string.Format(CulturaCO, textoVarios, Entero(numeros.Count)))
              .Append(ListaEnRangos(prefijo, numeros, maximoRangos)).Append(".");
            // After the first printed line the separator becomes a single newline, so the bands
            // after the heading read as one block.
            separador = "\n";
        }
    }
}
