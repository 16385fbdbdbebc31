/*
 * Decides, after a sale's electronic invoice comes back with radication status 90, which
 * reservation row really owns the document number, by querying the provider's logs a second time
 * without resending anything. Arbitrar wraps ArbitrarInterno in a catch and then adjusts the
 * outcome: a resent sale is not offered another resend, a P copy judged foreign moves to O, and
 * the notices get the final technical detail. ArbitrarInterno reads the new sale's row, gathers
 * the number's holders, queries behind a progress window, releases the number with O or P, and
 * then restores and promotes the new sale, promotes the proven owner, or marks loose holders
 * occupied. When a database change finds the row moved by another till, the code usually re-reads
 * the row and ResolverPorRelectura decides from its current state. All per-call state travels in
 * the ResultadoArbitrajeRegla90 passed along; the two fields only hold collaborators.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using FacturacionWindows.Models;
using FacturacionWindows.Progreso;
using FacturacionWindows.Repositories;
using FacturacionWindows.Utilidades;
using Logica;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Cuando una FEV vuelve con RadicationStatus 90 ("número de documento ya en
    /// sistema"), no se sabe todavía quién tiene ese número. Este árbitro hace una
    /// segunda consulta sin lanzar: si confirma que el número es de la venta nueva,
    /// acepta esa venta; si lo tiene un borrador viejo con su documento, lo recupera;
    /// y si están los dos aceptados, uno queda duplicado. Lo que no pueda concluir la
    /// deja en duda y no libera el número.
    /// </summary>
    public class ArbitroRegla90Service
    {
        /// <summary>
        /// Window title for the full arbitration. ConsultarConProgreso uses it only when
        /// unaSolaConsulta is false; the one-query review shows a different title.
        /// </summary>
        public const string TITULO_PROGRESO = "Confirmando con la DIAN";

        /// <summary>Resolución con la que se guardan los borradores.</summary>
        private static int IdResolucionBorrador { get { return Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador); } }

        /// <summary>Ruta del documento que devuelve la DIAN: "...?documentkey=<forma hex>&folio=...".</summary>
        private static readonly Regex DocumentKey = new Regex("documentkey=([0-9A-Fa-f]{40,})", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Reads and updates the reservation rows of sales and drafts. The same instance serves
        /// every arbitration run by this service object, but it carries no per-call state here.
        /// </summary>
        private readonly SqlServerFacturaVentaBorradorRepository _repositorioBorradores = new SqlServerFacturaVentaBorradorRepository();
        /// <summary>
        /// Used for the free-number lookup in ArbitrarInterno and for marking a holder with a
        /// reserved number as occupied in OcuparTenedor.
        /// </summary>
        private readonly ResolucionFacturaVentaService _servicioNumeracion = new ResolucionFacturaVentaService();

        /// <summary>
        /// Toma de la propia respuesta el CUFE de esta consulta: en la entrada va la forma
        /// hexadecimal del documento. Sale de lo ya recibido, no de una consulta nueva.
        /// </summary>
        public static string ExtraerCufeDian(RespuestaSoenacModel respuesta)
        {
            // The key is at least 40 hex characters after "documentkey=" in the joined response
            // text, and only the first match counts. When nothing matches the result is the empty
            // string, which IdentificarDueno and the release detail both check for by length or
            // emptiness before using it.
            Match match = DocumentKey.Match(FirmaRespuestaSoenac.TextoUnido(respuesta));
            return match.Success ? match.Groups[1].Value : "";
        }

        /// <summary>
        /// Entry point. yaSeReenvio says this send was already a resend, so it cannot end in
        /// ReintentarConOtroNumero; unaSolaConsulta selects the review mode (one query of 5 s
        /// instead of up to two within 30 s). The caller reads the returned Desenlace, Motivo,
        /// notices and vales to act on the sale.
        /// </summary>
        public ResultadoArbitrajeRegla90 Arbitrar(Form owner, int idVentaNueva, int idResolucion, string prefijo, int numero,
            RespuestaSoenacModel respuestaPost, bool yaSeReenvio, bool unaSolaConsulta = false)
        {
            // A null prefix becomes empty and spaces are trimmed, so prefix " FE " and number 1234
            // give the document "FE1234"; the number is formatted invariantly so no culture
            // separators appear.
            string strPrefijo = (prefijo ?? "").Trim();
            // The result starts as SinArbitrar with the family root equal to the sale's own id;
            // ArbitrarInterno replaces the root with the row's origin once it reads the row, and
            // every later step fills fields on this same object.
            ResultadoArbitrajeRegla90 objResultado = new ResultadoArbitrajeRegla90
            {
                Desenlace = DesenlaceRegla90.SinArbitrar,
                IdVentaNueva = idVentaNueva,
                RaizVentaNueva = idVentaNueva,
                Documento = strPrefijo + numero.ToString(CultureInfo.InvariantCulture),
                CufeDian = ExtraerCufeDian(respuestaPost)
            };

            // Se pone en true en el instante en que el número deja la fila de la venta
            // nueva. Si después falla el arbitraje, el desenlace no puede quedar en
            // SinArbitrar: el número ya no está y el caller también lo tiene que saber.
            bool blnNumeroSoltado = false;

            // Any exception from the internal steps, including database reads and the provider
            // query, is caught here so the send flow can go on with whatever outcome
            // DesenlaceTrasExcepcion derives.
            try
            {
                ArbitrarInterno(owner, objResultado, idResolucion, strPrefijo, numero, yaSeReenvio, unaSolaConsulta, ref blnNumeroSoltado);
            }
            catch (Exception ex)
            {
                // El árbitro nunca puede tumbar el envío.
                LogBradavel.Escribir("ERROR", "Regla90: error inesperado arbitrando " + objResultado.Documento +
                    " de la venta Id " + idVentaNueva.ToString() + ": " + ex);
                // Motivo and the log are written before DesenlaceTrasExcepcion runs, because that
                // method may overwrite Desenlace but depends on fields already filled before the
                // failure, such as Promocion, IdDueno and UltimaRespuesta.
                objResultado.Motivo = "error inesperado al arbitrar: " + ex.Message;
                objResultado.Bitacora.AppendLine("Error: " + ex);
                DesenlaceTrasExcepcion(objResultado, blnNumeroSoltado, yaSeReenvio, numero);
            }

            // Un envío ya reenviado nunca se reenvía de nuevo.
            if (yaSeReenvio && objResultado.Desenlace == DesenlaceRegla90.ReintentarConOtroNumero)
                objResultado.Desenlace = DesenlaceRegla90.Ocupado;

            // El número se soltó con P como propio, pero el desenlace lo da por ajeno:
            // la copia pasa de P a O.
            if (blnNumeroSoltado && objResultado.EsSuPropioNumero &&
                (objResultado.Desenlace == DesenlaceRegla90.Ocupado ||
                 objResultado.Desenlace == DesenlaceRegla90.ReintentarConOtroNumero))
            {
                // The move from P to O is wrapped separately so that a failure here only leaves a
                // note and keeps the outcome already decided.
                try
                {
                    // The repository returns false when the row did not move. In that case the row
                    // is re-read: a draft row with no number and state O means the move was
                    // already done, so the outcome stands.
                    if (!_repositorioBorradores.MarcarBorradorLiberadoComoOcupado(IdResolucionBorrador, idVentaNueva,
                            idResolucion, numero,
                            objResultado.Documento + ": regla 90, el numero no es de esta venta (" +
                            DiagnosticoReserva.Sanear(objResultado.Motivo) + ")"))
                    {
                        // No se movió la fila: si no quedó ya en O sin número, otra caja la
                        // tocó y se decide por lo que tiene ahora.
                        ReservaFacturaVenta objActual = _repositorioBorradores.ObtenerEstadoReserva(idVentaNueva);
                        // Anything else (row gone, already registered, holding a number again, or
                        // in another state) means another till changed it, so the outcome is
                        // recomputed from the current row.
                        if (objActual == null || objActual.IdResolucion != IdResolucionBorrador ||
                            objActual.NumeroReservado.HasValue ||
                            EstadoReservaFactura.Normalizar(objActual.EstadoNumeroReservado) != "O")
                        {
                            // The previous outcome is kept only to log the transition, for example
                            // Ocupado -> VentaNuevaAceptada.
                            DesenlaceRegla90 desenlaceAntes = objResultado.Desenlace;
                            ResolverPorRelectura(objResultado, objActual, "la copia no pasó de P a O (la fila cambió)");
                            LogBradavel.Escribir("WARN", "Regla90: la venta nueva Id " + idVentaNueva.ToString() +
                                " no pasó de P a O: " + desenlaceAntes.ToString() + " -> " + objResultado.Desenlace.ToString() +
                                " | " + DiagnosticoReserva.Sanear(objResultado.Motivo));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On failure the copy stays in P with the outcome already chosen; only the log
                    // and the technical log record it.
                    LogBradavel.Escribir("ERROR", "Regla90: no se pudo pasar de P a O la venta nueva Id " + idVentaNueva +
                        ": " + ex);
                    objResultado.Bitacora.AppendLine("No se pudo pasar la copia de P a O: " + ex.Message);
                }
            }

            // La fila quedó O "sin concluir" por otra caja, pero esta caja sí probó de quién
            // es el número: se deja constancia.
            if (objResultado.SinConcluirPorOtraCaja &&
                objResultado.Desenlace == DesenlaceRegla90.Ocupado && !objResultado.OcupadoSinConcluir &&
                (objResultado.AjenoProbado || (objResultado.IdDueno.HasValue && !objResultado.DuenoDeLaMismaFamilia)))
            {
                // This only leaves a record that this till proved ownership although the row shows
                // O "without conclusion"; the outcome is not changed.
                objResultado.Bitacora.AppendLine("La fila quedó O \"sin concluir\" por otra caja, pero esta caja probó: " + objResultado.Motivo);
                LogBradavel.Escribir("WARN", "Regla90: la venta Id " + idVentaNueva.ToString() + " (" + objResultado.Documento +
                    ") quedó O sin concluir por otra caja, pero esta caja probó: " + DiagnosticoReserva.Sanear(objResultado.Motivo));
            }

            // El detalle técnico se arma al final, con la bitácora completa.
            string detalle = objResultado.DetalleTecnico();
            // Every notice gets the final technical detail, built after all log lines were added,
            // except the customer-email notices, which keep the detail they were created with.
            foreach (AvisoPosterior aviso in objResultado.AvisosAntesDelReintento)
                if (aviso.Titulo != "Correo al cliente no enviado") aviso.DetalleTecnico = detalle;
            // Same rule for the notices shown after the outcome is handled.
            foreach (AvisoPosterior aviso in objResultado.AvisosPosteriores)
                if (aviso.Titulo != "Correo al cliente no enviado") aviso.DetalleTecnico = detalle;

            // One INFO line per arbitration summarizes the outcome, whether the number was the
            // family's own, how many holders were found, the owner id or "-", and whether this was
            // already a resend.
            LogBradavel.Escribir("INFO", "Regla90: " + objResultado.Documento + " venta Id " + idVentaNueva +
                " -> " + objResultado.Desenlace + " | propio=" + (objResultado.EsSuPropioNumero ? "1" : "0") +
                " | tenedores=" + objResultado.CantidadTenedores +
                " | dueño=" + (objResultado.IdDueno.HasValue ? objResultado.IdDueno.Value.ToString(CultureInfo.InvariantCulture) : "-") +
                " | reenvioPrevio=" + (yaSeReenvio ? "1" : "0") +
                " | " + DiagnosticoReserva.Sanear(objResultado.Motivo));

            // The caller receives the same object that every step filled in; no copy is made here.
            return objResultado;
        }

        /// <summary>
        /// Decide el desenlace cuando el arbitraje salió por una excepción: si el número
        /// todavía no se había soltado, queda en duda; si ya se soltó, se concluye con lo
        /// que se alcanzó a averiguar.
        /// </summary>
        private void DesenlaceTrasExcepcion(ResultadoArbitrajeRegla90 objResultado, bool blnNumeroSoltado,
            bool yaSeReenvio, int numero)
        {
            // Checks run in order and the first that matches decides. If the number never left the
            // new sale's row, nothing changed in the database and the doubt is kept as
            // SinArbitrar.
            if (!blnNumeroSoltado)
            {
                // Se falló antes de soltar el número: la venta nueva sigue con él y el
                // caller conserva la duda.
                objResultado.Desenlace = DesenlaceRegla90.SinArbitrar;
                return;
            }

            // Because && binds tighter than ||, this reads as "the promotion succeeded" or "an
            // owner's invoice number is already known", meaning the process got past the
            // provider's answer before failing.
            bool blnPromoSiguioALaDian = objResultado.Promocion != null && objResultado.Promocion.Promovido
                                         || !string.IsNullOrEmpty(objResultado.NumeroFacturaDueno);
            // With no owner id the promotion can only have been the new sale's own
            // (ResolverConDueno sets IdDueno before promoting an owner), so the sale is taken as
            // accepted and its definitive number is copied when still missing.
            if (blnPromoSiguioALaDian && !objResultado.IdDueno.HasValue)
            {
                objResultado.Desenlace = DesenlaceRegla90.VentaNuevaAceptada;
                if (string.IsNullOrEmpty(objResultado.NumeroFacturaDueno) && objResultado.Promocion != null)
                    objResultado.NumeroFacturaDueno = objResultado.Promocion.NumeroDefinitivo;
                return;
            }

            // La DIAN dijo que el documento es de esta venta: se relee la fila antes de concluir.
            if (objResultado.UltimaRespuesta != null &&
                objResultado.UltimaRespuesta.Estado == EstadoLogs.AceptadoPropio)
            {
                // The provider said the document belongs to this sale, so the row is re-read
                // without throwing before choosing among registered, closed by another till, or
                // still pending.
                ReservaFacturaVenta objActual = LeerVentaNuevaSinLanzar(objResultado.IdVentaNueva,
                    "tras la excepción con un aceptado propio");
                // A row no longer on the draft resolution was registered, so its id and number
                // name the billed row.
                if (objActual != null && objActual.IdResolucion != IdResolucionBorrador)
                {
                    objResultado.Desenlace = DesenlaceRegla90.VentaNuevaAceptada;
                    objResultado.NumeroFacturaDueno = objActual.Numero;
                    objResultado.IdFilaFacturada = objActual.Id;
                }
                else if (objActual != null &&
                         EstadoReservaFactura.Normalizar(objActual.EstadoNumeroReservado) == "F")
                {
                    // State F with an own accepted document means two accepted documents for one
                    // sale; ConvertirDescarteEnDuplicada turns a discarded-copy outcome into
                    // VentaNuevaDuplicada.
                    ResolverPorRelectura(objResultado, objActual,
                        "la DIAN tiene aceptado el documento de esta venta, pero otra caja ya la había cerrado");
                    ConvertirDescarteEnDuplicada(objResultado);
                }
                else
                {
                    // Otherwise the row lost its number without being registered;
                    // DejarPendienteParaLaRepesca tries to leave it in P so the later recovery
                    // registers it.
                    objResultado.Desenlace = DesenlaceRegla90.VentaNuevaSinRegistrar;
                    DejarPendienteParaLaRepesca(objResultado, objActual, numero);
                }
                return;
            }

            // A foreign document was proven and no draft owns it: the new sale must take another
            // number, or stays Ocupado if it was already resent.
            if (objResultado.AjenoProbado && !objResultado.IdDueno.HasValue)
            {
                objResultado.Desenlace = yaSeReenvio ? DesenlaceRegla90.Ocupado : DesenlaceRegla90.ReintentarConOtroNumero;
                return;
            }

            // The promotion reached an owner from another family, which is the same situation for
            // the new sale as a foreign number.
            if (blnPromoSiguioALaDian && !objResultado.DuenoDeLaMismaFamilia)
            {
                objResultado.Desenlace = yaSeReenvio ? DesenlaceRegla90.Ocupado : DesenlaceRegla90.ReintentarConOtroNumero;
                return;
            }

            // No se puede preguntar: hay que leer en Bradavel dónde quedó la venta nueva.
            if (blnPromoSiguioALaDian)
            {
                // The remaining case is an owner of the same family. This read has its own catch;
                // if it fails the row stays null and the outcome falls to CopiaPendiente.
                ReservaFacturaVenta objActual = null;
                try { objActual = _repositorioBorradores.ObtenerEstadoReserva(objResultado.IdVentaNueva); }
                catch (Exception ex)
                {
                    LogBradavel.Escribir("WARN", "Regla90: no se pudo releer la venta nueva Id " + objResultado.IdVentaNueva +
                        " tras la excepción: " + ex.Message);
                }

                if (objActual != null && objActual.IdResolucion != IdResolucionBorrador)
                    objResultado.Desenlace = DesenlaceRegla90.VentaNuevaAceptada;
                else if (objActual != null && EstadoReservaFactura.Normalizar(objActual.EstadoNumeroReservado) == "F")
                    objResultado.Desenlace = DesenlaceRegla90.CopiaDescartada;
                else
                    objResultado.Desenlace = DesenlaceRegla90.CopiaPendiente;
                return;
            }

            // Nothing else is known: an own number keeps the copy pending in P, and a foreign one
            // is taken as occupied.
            objResultado.Desenlace = objResultado.EsSuPropioNumero ? DesenlaceRegla90.CopiaPendiente : DesenlaceRegla90.Ocupado;
        }

        /// <summary>
        /// Una copia que otra caja descartó mientras la DIAN aceptaba su documento deja dos
        /// aceptados por una venta: se marca como duplicada y se nombra la fila facturada.
        /// </summary>
        private void ConvertirDescarteEnDuplicada(ResultadoArbitrajeRegla90 objResultado)
        {
            // Only a CopiaDescartada outcome is converted; ResolverPorRelectura can produce other
            // outcomes, which pass through unchanged.
            if (objResultado.Desenlace != DesenlaceRegla90.CopiaDescartada) return;

            // The billed row of the family is looked up only when no owner number is known yet, so
            // an earlier value is never replaced.
            if (string.IsNullOrEmpty(objResultado.NumeroFacturaDueno))
            {
                ReservaFacturaVenta objFacturada = BuscarFilaFacturadaDeLaFamilia(objResultado.RaizVentaNueva);
                if (objFacturada != null)
                {
                    objResultado.IdFilaFacturada = objFacturada.Id;
                    objResultado.NumeroFacturaDueno = objFacturada.Numero;
                }
            }

            // The outcome is forced to VentaNuevaDuplicada and the reason names the billed number
            // when found, for example " como FE1200"; it is logged as an ERROR.
            objResultado.Desenlace = DesenlaceRegla90.VentaNuevaDuplicada;
            objResultado.Motivo = "la DIAN aceptó el documento " + objResultado.Documento +
                " de esta venta y otra caja ya la había cerrado porque la venta quedó facturada" +
                (string.IsNullOrEmpty(objResultado.NumeroFacturaDueno) ? "" : " como " + objResultado.NumeroFacturaDueno) +
                ": dos aceptados por una venta";
            LogBradavel.Escribir("ERROR", "Regla90: venta Id " + objResultado.IdVentaNueva.ToString() + ": " + objResultado.Motivo);
        }

        /// <summary>
        /// Relee la fila de la venta nueva. Una lectura que falle no tumba el caller.
        /// </summary>
        private ReservaFacturaVenta LeerVentaNuevaSinLanzar(int intIdVentaNueva, string strContexto)
        {
            // Returns null on a failed read, the same value as a missing row, so callers keep
            // deciding instead of aborting the arbitration.
            try { return _repositorioBorradores.ObtenerEstadoReserva(intIdVentaNueva); }
            catch (Exception ex)
            {
                LogBradavel.Escribir("WARN", "Regla90: no se pudo releer la venta nueva Id " + intIdVentaNueva +
                    " (" + strContexto + "): " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// La DIAN tiene el documento de la venta nueva pero la venta quedó sin número
        /// (O o P): se deja en P para que la repesca la registre.
        /// </summary>
        private void DejarPendienteParaLaRepesca(ResultadoArbitrajeRegla90 objResultado,
            ReservaFacturaVenta objActual, int numero)
        {
            // Only a draft row without a reserved number in state O or P can be moved; in any
            // other case the method leaves the row untouched and adds nothing to the log.
            if (objActual == null) return;
            if (objActual.IdResolucion != IdResolucionBorrador) return;
            if (objActual.NumeroReservado.HasValue) return;

            string estado = EstadoReservaFactura.Normalizar(objActual.EstadoNumeroReservado);
            if (estado != "O" && estado != "P") return;
            // A P row already marked as pending registration of its own document needs no further
            // update.
            if (estado == "P" && DiagnosticoReserva.EsPendienteDeRegistrarPropio(objActual.RespuestaSoenac)) return;

            try
            {
                // The repository returns false when the row changed between the read and the
                // update; the log then says the mark could not be made.
                bool blnOk = _repositorioBorradores.PasarOcupadaAPendiente(IdResolucionBorrador,
                    objActual.Id, numero);
                string strAccion = estado == "O" ? "pasó de O a P" : "quedó P marcada como pendiente de registrar";
                objResultado.Bitacora.AppendLine(blnOk
                    ? "La venta nueva " + strAccion + ": la repesca la registrará"
                    : "La venta nueva no se pudo marcar P (la fila cambió)");
                // A failed move from O is logged as an ERROR because the row keeps O although the
                // provider has its document; other cases are WARN.
                LogBradavel.Escribir(blnOk ? "WARN" : (estado == "O" ? "ERROR" : "WARN"), "Regla90: la venta nueva Id " +
                    objActual.Id.ToString() + (blnOk ? " " + strAccion + " para la repesca (la DIAN tiene su documento)"
                        : " NO se pudo marcar P (la fila cambió)"));
            }
            catch (Exception ex)
            {
                // An exception here is logged and recorded but does not change the outcome the
                // caller already set.
                LogBradavel.Escribir("ERROR", "Regla90: no se pudo marcar P para la repesca la venta nueva Id " +
                    objActual.Id + " (estado previo " + estado + "): " + ex);
                objResultado.Bitacora.AppendLine("No se pudo marcar P la venta nueva (estado previo " + estado + "): " + ex.Message);
            }
        }

        /// <summary>
        /// blnNumeroSoltado is set to true only once the number is off the new sale's row, either
        /// by this call or because another till had already released it; Arbitrar relies on it
        /// after an exception.
        /// </summary>
        private void ArbitrarInterno(Form owner, ResultadoArbitrajeRegla90 objResultado, int idResolucion, string strPrefijo,
            int numero, bool yaSeReenvio, bool unaSolaConsulta, ref bool blnNumeroSoltado)
        {
            int intIdVentaNueva = objResultado.IdVentaNueva;
            // A missing row leaves the outcome SinArbitrar with only a reason.
            ReservaFacturaVenta objVentaNueva = _repositorioBorradores.ObtenerEstadoReserva(intIdVentaNueva);
            if (objVentaNueva == null)
            {
                objResultado.Motivo = "la venta nueva ya no existe";
                return;
            }
            // Family root: the row's origin sale if it has one, otherwise its own id, the same
            // rule as Raiz.
            objResultado.RaizVentaNueva = objVentaNueva.IdFacturaVentaOrigen ?? objVentaNueva.Id;

            // Ya no tiene el número con el que se envió: la cambió otra parte del código.
            if (objVentaNueva.IdResolucion != IdResolucionBorrador || objVentaNueva.NumeroReservado != numero)
            {
                // The row no longer holds the number it was sent with, or was already registered,
                // so the outcome is taken from its current state without querying the provider.
                ResolverPorRelectura(objResultado, objVentaNueva, "la venta nueva cambió antes de arbitrar");
                return;
            }
            // An annulled sale keeps SinArbitrar; its number is handled by the review, not here.
            if (objVentaNueva.Anulado)
            {
                // Anular suelta el número por otro camino.
                objResultado.Motivo = "la venta está anulada en Bradavel: su número lo libera u ocupa la revisión, no el árbitro";
                return;
            }

            // Rows that currently hold the same resolution, prefix and number, as returned by the
            // repository for this new sale.
            List<ReservaFacturaVenta> lstTenedores = _repositorioBorradores.ObtenerTenedoresDelNumero(
                IdResolucionBorrador, idResolucion, strPrefijo, numero, intIdVentaNueva);
            // The free-number registry may name an origin sale for this number; that row is added
            // as a holder when it is another sale and not already in the list.
            NumeroLibre objLibre = _servicioNumeracion.ObtenerNumeroLibre(idResolucion, numero);
            if (objLibre != null && objLibre.IdFacturaVentaOrigen.HasValue && objLibre.IdFacturaVentaOrigen.Value != intIdVentaNueva
                && !lstTenedores.Exists(t => t.Id == objLibre.IdFacturaVentaOrigen.Value))
            {
                // A missing row in the registry is simply skipped.
                ReservaFacturaVenta objEnLibre = _repositorioBorradores.ObtenerEstadoReserva(objLibre.IdFacturaVentaOrigen.Value);
                if (objEnLibre != null) lstTenedores.Add(objEnLibre);
            }
            // The count includes a holder added from the free-number registry.
            objResultado.CantidadTenedores = lstTenedores.Count;
            // The number is the family's own when any holder shares the new sale's root. Example:
            // new sale 50 with origin 40 has root 40; holder 40 without origin also has root 40,
            // so EsSuPropioNumero is true.
            objResultado.EsSuPropioNumero = lstTenedores.Exists(t => Raiz(t) == objResultado.RaizVentaNueva);

            // One line per holder in the technical log, with id, number, root, normalized state,
            // annulled flag and whether it is already a registered invoice.
            foreach (ReservaFacturaVenta tenedor in lstTenedores)
                objResultado.Bitacora.AppendLine("Tenedor: Id " + tenedor.Id + " " + tenedor.Numero +
                    " raíz " + Raiz(tenedor) + " estado " + EstadoReservaFactura.Normalizar(tenedor.EstadoNumeroReservado) +
                    (tenedor.Anulado ? " ANULADO" : "") +
                    (tenedor.IdResolucion != IdResolucionBorrador ? " (ya es " + tenedor.Numero + ")" : ""));

            // Segunda consulta: sin lanzar.
            ResultadoLogs objLogs = ConsultarConProgreso(owner, objResultado, strPrefijo, numero, objVentaNueva, unaSolaConsulta);
            // Sin respuesta legible no se libera el número ni se lanza nada: la fila nueva
            // sigue con su número y el caller conserva la duda.
            if (!objLogs.HuboRespuestaLegible)
            {
                // No readable answer: nothing is released and nothing is resent, so the row keeps
                // its number and the outcome stays SinArbitrar.
                objResultado.Motivo = "no se pudo consultar a la DIAN (" +
                    TextosConfirmacionNumero.DescribirRespuesta(objLogs) +
                    "): la fila sigue en duda con su número";
                objResultado.Desenlace = DesenlaceRegla90.SinArbitrar;
                // The flag marks a failure before releasing only on the first arbitration; on a
                // resend it stays false.
                objResultado.SinRespuestaAntesDeSoltar = !yaSeReenvio;
            }
            else
            {
                // First arbitration and the provider is still validating the document of this very
                // send: the row is noted D and keeps its number.
                if (!yaSeReenvio && objLogs.Estado == EstadoLogs.EnProceso && objLogs.EsDeEsteEnvio)
                {
                    objResultado.EnValidacionDeEsteEnvio = true;
                    LogBradavel.Escribir("WARN", "Regla90: " + objResultado.Documento + " venta Id " + intIdVentaNueva +
                        " -> la DIAN valida (98) el documento de este mismo envío en el primer arbitraje; no se suelta ni se reenvía");
                    DejarEnProcesoSinSoltar(objResultado, objVentaNueva, numero, objLogs);
                    return;
                }
                // La DIAN respondió sobre el documento de este mismo envío pero sin concluir:
                // no se suelta el número ni se lanza nada.
                if (!yaSeReenvio && objLogs.Estado == EstadoLogs.Pendiente && objLogs.EsDeEsteEnvio)
                {
                    // First arbitration and the answer about this very send is inconclusive: no
                    // database change and no resend, the sale keeps its number.
                    objResultado.Desenlace = DesenlaceRegla90.SinArbitrar;
                    objResultado.PendienteDeEsteEnvioAntesDeSoltar = true;
                    objResultado.Motivo = "la DIAN respondió sobre el documento de este mismo envío de " + objResultado.Documento +
                        " sin un estado concluyente (" + objLogs.Motivo + "): no se reenvía; la venta conserva su número";
                    LogBradavel.Escribir("WARN", "Regla90: " + objResultado.Documento + " venta Id " + intIdVentaNueva +
                        " -> estado no concluyente de este mismo envío en el primer arbitraje; queda D con su número (SinArbitrar) | " + DiagnosticoReserva.Sanear(objLogs.Motivo));
                    return;
                }
                // Second arbitration with an inconclusive answer: the outcome stays SinArbitrar; a
                // row that carried the in-process-after-rule-90 mark is first rewritten as D.
                if (yaSeReenvio &&
                    objLogs.Estado == EstadoLogs.Pendiente)
                {
                    // Si la fila tenía la marca de en proceso tras la regla 90, se reanota como D.
                    bool blnReanotada = false;
                    // Only rows whose stored response carries that mark are rewritten; others keep
                    // their current note.
                    if (DiagnosticoReserva.EsEnProcesoTrasRegla90(objVentaNueva.RespuestaSoenac))
                    {
                        // The note records the HTTP code and web state of this answer with the
                        // current time.
                        string strRelatoPendiente = DiagnosticoReserva.Componer("D", ClaseFallaEnvio.NumeroYaProcesado,
                            objLogs.CodigoHttp, objLogs.EstadoWeb, DateTime.Now,
                            objResultado.Documento + ": regla 90 sin arbitrar (la DIAN respondio sin estado; se vuelve a consultar)");
                        // The update must touch exactly one row, limited to the draft resolution
                        // and this number; any other count means the row moved, and the re-read
                        // decides.
                        if (_repositorioBorradores.MarcarEstadoReserva(objVentaNueva.Id, "D", strRelatoPendiente,
                                IdResolucionBorrador, null, numero) != 1)
                        {
                            ResolverPorRelectura(objResultado, LeerVentaNuevaSinLanzar(objVentaNueva.Id, "al reanotar el Pendiente"),
                                "la venta nueva cambió mientras se reanotaba sin validación");
                            return;
                        }
                        blnReanotada = true;
                    }
                    // Whether or not the note was rewritten, the sale keeps its number and the
                    // outcome waits for a later query.
                    objResultado.Desenlace = DesenlaceRegla90.SinArbitrar;
                    objResultado.Motivo = "la DIAN respondió sin un estado concluyente para " + objResultado.Documento +
                        " (" + objLogs.Motivo + "): no se puede arbitrar todavía; la venta conserva su número";
                    LogBradavel.Escribir("WARN", "Regla90: " + objResultado.Documento + " venta Id " + intIdVentaNueva +
                        " -> Pendiente en la segunda arbitración; queda D con su número (SinArbitrar)" + (blnReanotada ? " (se retiró la marca de validación)" : ""));
                    return;
                }
                // Resent, still validating and not the family's own number: noted D without
                // releasing. An own number in validation falls through and is released with P.
                if (yaSeReenvio &&
                    objLogs.Estado == EstadoLogs.EnProceso && !objResultado.EsSuPropioNumero)
                {
                    DejarEnProcesoSinSoltar(objResultado, objVentaNueva, numero, objLogs);
                    return;
                }

                // El número se libera con O (es de otra venta) o con P (es de su propia familia).
                bool blnLimpiar =
                    yaSeReenvio &&
                    !objResultado.EsSuPropioNumero &&
                    objLogs != null &&
                    objLogs.Estado != EstadoLogs.Desconocido &&
                    (objLogs.Estado != EstadoLogs.AceptadoAjeno || objLogs.AceptadoNoComparable);
                // blnLimpiar holds only on a resend with a foreign number and a known state that
                // does not prove a foreign owner (not a comparable foreign acceptance); the
                // release note then records an inconclusive rule 90.
                string estadoLiberada = objResultado.EsSuPropioNumero ? "P" : "O";
                string strDetalleLiberacion;
                // Three notes: inconclusive, own family with root id, or another sale; the last
                // two add the CUFE when one was extracted.
                if (blnLimpiar)
                    strDetalleLiberacion = objResultado.Documento + ": regla 90 sin concluir (" +
                        TextosConfirmacionNumero.MotivoLogsEnPalabras(objLogs) + ")";
                else if (objResultado.EsSuPropioNumero)
                    strDetalleLiberacion = objResultado.Documento + ": regla 90, numero de su propia familia (raiz Id " +
                        objResultado.RaizVentaNueva.ToString() + ")" +
                        (string.IsNullOrEmpty(objResultado.CufeDian) ? "" : ", cufe " + objResultado.CufeDian);
                else
                    strDetalleLiberacion = objResultado.Documento + ": regla 90, numero de otra venta" +
                        (string.IsNullOrEmpty(objResultado.CufeDian) ? "" : ", cufe " + objResultado.CufeDian);
                // The release note carries HTTP code 0 and an empty web state, because it
                // describes the release, not a provider answer.
                string strRelato = DiagnosticoReserva.Componer(estadoLiberada, ClaseFallaEnvio.NumeroYaProcesado,
                    /*codigoHttp:*/0, /*estadoWeb:*/"", DateTime.Now,
                    strDetalleLiberacion);

                // Releases the number from the new sale's row with O or P and stores the CUFE;
                // false means the row did not move.
                bool blnOk = _repositorioBorradores.MarcarNumeroYaProcesado(IdResolucionBorrador, intIdVentaNueva,
                    idResolucion, numero, estadoLiberada, strRelato, objResultado.CufeDian);
                // Holds the row when another till had already released the number, so its stored
                // response can be read later.
                ReservaFacturaVenta objOtraCaja = null;
                if (!blnOk)
                {
                    // La fila no se movió: se relee para saber si otra caja la tocó.
                    ReservaFacturaVenta objActual = _repositorioBorradores.ObtenerEstadoReserva(intIdVentaNueva);
                    // Row gone, registered or closed with F: the new sale is no longer this till's
                    // to release, so the re-read decides.
                    if (objActual == null || objActual.IdResolucion != IdResolucionBorrador ||
                        EstadoReservaFactura.Normalizar(objActual.EstadoNumeroReservado) == "F")
                    {
                        ResolverPorRelectura(objResultado, objActual, "la venta nueva cambió mientras soltaba el número");
                        return;
                    }

                    // The row still holds its number, so the release is tried once more; a second
                    // failure returns with SinArbitrar, the flag still false and the number on the
                    // row.
                    if (objActual.NumeroReservado.HasValue)
                    {
                        // Sigue con su número: se insiste una vez.
                        blnOk = _repositorioBorradores.MarcarNumeroYaProcesado(IdResolucionBorrador, intIdVentaNueva,
                            idResolucion, numero, estadoLiberada, strRelato, objResultado.CufeDian);
                        if (!blnOk)
                        {
                            objResultado.Motivo = "la fila cambió dos veces mientras soltaba el número (otra caja la está tocando)";
                            return;
                        }
                    }
                    else
                    {
                        // The row is already without a number: another till released it, and its O
                        // "without conclusion" mark is recorded for the final log step.
                        objResultado.Bitacora.AppendLine("El número ya lo había soltado otra caja (estado " +
                            EstadoReservaFactura.Normalizar(objActual.EstadoNumeroReservado) + ")");
                        objOtraCaja = objActual;
                        objResultado.SinConcluirPorOtraCaja = EstadoReservaFactura.Normalizar(objActual.EstadoNumeroReservado) == "O" &&
                            DiagnosticoReserva.EsOcupadoSinConcluir(objActual.RespuestaSoenac);
                    }
                }
                // From here on the number is off the row; an exception now goes through the
                // released branch of DesenlaceTrasExcepcion instead of leaving SinArbitrar.
                blnNumeroSoltado = true;

                // The accepted document is this sale's own: the number is given back and the sale
                // promoted.
                if (objLogs.Estado == EstadoLogs.AceptadoPropio)
                {
                    RegistrarVentaNuevaAceptada(objResultado, objVentaNueva, idResolucion, strPrefijo, numero,
                        objLogs.Entrada, yaSeReenvio);
                }
                else if (objLogs.Estado == EstadoLogs.AceptadoAjeno && !objLogs.AceptadoNoComparable)
                {
                    // Se busca al dueño primero por CUFE y luego por los datos del documento.
                    ReservaFacturaVenta objDueno = IdentificarDueno(lstTenedores, objLogs.Entrada, strPrefijo, numero, objResultado);
                    if (objDueno != null)
                        ResolverConDueno(objResultado, objDueno, objLogs.Entrada, idResolucion, strPrefijo, numero, yaSeReenvio);
                    else
                    {
                        // A foreign document that matches no draft: AjenoProbado lets
                        // DesenlaceTrasExcepcion and the final log treat the number as proven
                        // foreign.
                        objResultado.AjenoProbado = true;
                        objResultado.Motivo = "la DIAN tiene " + objResultado.Documento +
                            " con un documento que no es de ningún borrador de Bradavel: " + objLogs.Motivo;
                        // Holders that had let the number go loose are marked O, since the
                        // provider already holds another document for it.
                        OcuparTenedoresLiberados(objResultado, lstTenedores, idResolucion, numero,
                            "la DIAN tiene " + objResultado.Documento + " con otro documento (regla 90)");
                        objResultado.Desenlace = yaSeReenvio ? DesenlaceRegla90.Ocupado : DesenlaceRegla90.ReintentarConOtroNumero;
                    }
                }
                else
                {
                    // Any other answer (unknown, not comparable, still validating with an own
                    // number) cannot name an owner; the reason describes the provider response.
                    objResultado.Motivo = "no se pudo establecer a quién pertenece " + objResultado.Documento +
                        ": " + TextosConfirmacionNumero.DescribirRespuesta(objLogs);

                    // An own number stays in P as a pending copy.
                    if (objResultado.EsSuPropioNumero)
                        objResultado.Desenlace = DesenlaceRegla90.CopiaPendiente;
                    else
                    {
                        // For a foreign number, OcupadoSinConcluir comes from the other till's row
                        // when it released the number first, otherwise from blnLimpiar.
                        objResultado.OcupadoSinConcluir = objOtraCaja != null
                            ? DiagnosticoReserva.EsOcupadoSinConcluir(objOtraCaja.RespuestaSoenac)
                            : blnLimpiar;
                        objResultado.Desenlace = yaSeReenvio ? DesenlaceRegla90.Ocupado : DesenlaceRegla90.ReintentarConOtroNumero;
                    }
                }
            }
        }

        /// <summary>
        /// La DIAN tiene el documento en validación (estado 98) y todavía no respondió:
        /// la venta nueva se queda con su número, anotada como D. El caller trata este
        /// desenlace como en duda y vuelve a arbitrar en el siguiente intento.
        /// </summary>
        private void DejarEnProcesoSinSoltar(ResultadoArbitrajeRegla90 objResultado, ReservaFacturaVenta objVentaNueva,
            int numero, ResultadoLogs objLogs)
        {
            // The note uses the in-process failure class and keeps the HTTP code and web state of
            // this answer.
            string strRelato = DiagnosticoReserva.Componer("D",
                ClaseFallaEnvio.EnProceso, objLogs.CodigoHttp, objLogs.EstadoWeb, DateTime.Now,
                objResultado.Documento + ": regla 90 con el numero en validacion (" +
                TextosConfirmacionNumero.DescribirRespuesta(objLogs) + ")");

            // Exactly one updated row is required, limited to the draft resolution and this
            // number; any other count means the copy changed during the query and the re-read
            // decides.
            if (_repositorioBorradores.MarcarEstadoReserva(objVentaNueva.Id, "D", strRelato,
                    IdResolucionBorrador, null, numero) != 1)
            {
                // La copia pasó a otro estado mientras se consultaba a la DIAN.
                ResolverPorRelectura(objResultado, LeerVentaNuevaSinLanzar(objVentaNueva.Id, "al anotarla en validación"),
                    "la venta nueva cambió mientras se anotaba en validación");
                return;
            }

            // EnProceso is returned only after the D note was written; the reason differs between
            // this same send in validation and a generic validation.
            objResultado.Desenlace = DesenlaceRegla90.EnProceso;
            objResultado.Motivo = objResultado.EnValidacionDeEsteEnvio
                ? "la DIAN tiene en validación (98) el documento de este mismo envío de " + objResultado.Documento +
                  ": no se reenvía; la venta conserva su número"
                : "la DIAN tiene " + objResultado.Documento + " en validación (98): la venta conserva su número y " +
                  "se vuelve a arbitrar cuando la DIAN termine";
        }

        /// <summary>
        /// El aceptado es de una dueña ya registrada: si es de otra familia se reintenta
        /// con otro número (o queda ocupado); si es de la misma, la copia se descarta.
        /// </summary>
        private void ConcluirConDuenoRegistrado(ResultadoArbitrajeRegla90 objResultado, bool blnMismaFamilia,
            int intIdFacturada, string strNumeroDueno, bool yaSeReenvio)
        {
            // An earlier value of IdFilaFacturada is kept; the argument fills it only when empty.
            if (!objResultado.IdFilaFacturada.HasValue)
                objResultado.IdFilaFacturada = intIdFacturada;

            // An owner from another family keeps the number, so the new sale retries with another
            // number or, if already resent, stays Ocupado.
            if (!blnMismaFamilia)
            {
                objResultado.Desenlace = yaSeReenvio ? DesenlaceRegla90.Ocupado : DesenlaceRegla90.ReintentarConOtroNumero;
                return;
            }

            // Same family: the sale is already registered in the owner's row and the copy is
            // closed.
            DescartarCopia(objResultado, intIdFacturada, strNumeroDueno);
        }

        /// <summary>
        /// Cierra la copia como descartada (F): su venta ya está registrada en otra fila.
        /// Si la promoción ya la descartó, se respeta ese descarte. Los vales con los que
        /// se pagó la copia quedan para restituir.
        /// </summary>
        private void DescartarCopia(ResultadoArbitrajeRegla90 objResultado, int intIdFacturada, string strNumeroDueno)
        {
            // If the promotion already discarded this copy, the repository call and the vales step
            // are skipped.
            bool brRespaldo = objResultado.Promocion != null && objResultado.Promocion.CopiasDescartadas.Contains(objResultado.IdVentaNueva);
            bool descartada = brRespaldo;
            // A null owner number is passed as empty; the repository receives the billed row id
            // and the family root.
            if (!descartada) descartada = _repositorioBorradores.DescartarCopia(IdResolucionBorrador, objResultado.IdVentaNueva,
                intIdFacturada, strNumeroDueno ?? "", objResultado.RaizVentaNueva);

            if (!descartada)
            {
                // No se pudo descartar: se relee la fila y se decide.
                ReservaFacturaVenta objActual = _repositorioBorradores.ObtenerEstadoReserva(objResultado.IdVentaNueva);
                // The discard failed because the copy itself was registered meanwhile: the outcome
                // is accepted but a duplicated-sale notice is added, since its origin is billed
                // too.
                if (objActual != null && objActual.IdResolucion != IdResolucionBorrador)
                {
                    objResultado.Desenlace = DesenlaceRegla90.VentaNuevaAceptada;
                    objResultado.NumeroFacturaDueno = objActual.Numero;
                    objResultado.Motivo = "esta copia ya fue registrada por otra caja como " + objActual.Numero +
                        " y su origen también está facturado: dos documentos aceptados por una venta";
                    objResultado.AvisosPosteriores.Add(new AvisoPosterior
                    {
                        Titulo = "Venta duplicada",
                        Mensaje = TextosConfirmacionNumero.RevisionVentaDuplicada(objActual.Numero,
                            objActual.Id, objActual.FechaInserto, strNumeroDueno ?? objResultado.Documento),
                        EsAdvertencia = true,
                        DetalleTecnico = objResultado.DetalleTecnico()
                    });
                    LogBradavel.Escribir("ERROR", "Regla90: la copia Id " + objResultado.IdVentaNueva.ToString() +
                        " ya es " + objActual.Numero + " y su origen está facturado como " + strNumeroDueno +
                        ": venta duplicada");
                    return;
                }
                // A copy still not in F could not be closed, so it stays pending; a copy already
                // in F was discarded by another till and falls through as discarded.
                if (objActual == null || EstadoReservaFactura.Normalizar(objActual.EstadoNumeroReservado) != "F")
                {
                    objResultado.Motivo = "la copia Id " + objResultado.IdVentaNueva.ToString() +
                        " no se pudo marcar F (la fila cambió); su venta está registrada como " + strNumeroDueno;
                    objResultado.Desenlace = DesenlaceRegla90.CopiaPendiente;
                    LogBradavel.Escribir("WARN", "Regla90: " + objResultado.Motivo);
                    return;
                }
            }
            // Reached when this call discarded the copy, when the promotion had done it, or when
            // another till left it in F.
            objResultado.Desenlace = DesenlaceRegla90.CopiaDescartada;

            // Vales con los que se pagó la copia: el pago vive en el dueño, así que se
            // le restituyen a la caja en un mensaje aparte.
            if (!brRespaldo)
            {
                try
                {
                    // Each voucher is tagged with the copy's id before being listed for
                    // restitution, so the caller knows which sale they came from.
                    foreach (ValeDeFactura objVale in _repositorioBorradores.ObtenerValesDeLaFactura(objResultado.IdVentaNueva))
                    {
                        objVale.IdFactura = objResultado.IdVentaNueva;
                        objResultado.ValesPorRestituir.Add(objVale);
                    }
                }
                catch (Exception ex)
                {
                    // A failed read is logged and noted for manual checking; the discard itself
                    // stands.
                    LogBradavel.Escribir("WARN", "Regla90: no se pudieron leer los vales de la copia descartada Id " +
                        objResultado.IdVentaNueva + ": " + ex.Message);
                    objResultado.Bitacora.AppendLine("No se pudieron leer los vales de la copia Id " + objResultado.IdVentaNueva +
                        "; verificar Vales a mano: " + ex.Message);
                }
            }

            // The log names the owner number or, when empty, the billed row id, and the count of
            // vouchers to restore when there are any.
            LogBradavel.Escribir("WARN", "Regla90: la copia Id " + objResultado.IdVentaNueva + " se descartó (F): " +
                "su venta ya está registrada como " + (string.IsNullOrEmpty(strNumeroDueno) ? "(fila Id " + intIdFacturada + ")" : strNumeroDueno) +
                (objResultado.ValesPorRestituir.Count > 0 ? "; vales por restituir: " + objResultado.ValesPorRestituir.Count : ""));
        }

        /// <summary>
        /// Marca con O a un tenedor para que no entregue su número.
        /// </summary>
        private void OcuparTenedor(ReservaFacturaVenta objTenedor, int idResolucion, int numero, string strDetalle)
        {
            // Three paths: a holder with a reserved number is marked through the numbering
            // service; a holder never attempted (no state, no status code) is marked through it
            // with the extra flag; any other is a released draft moved to O by the repository.
            // Failure is only logged.
            bool blnOk;
            if (objTenedor.NumeroReservado.HasValue)
                blnOk = _servicioNumeracion.MarcarNumeroOcupado(objTenedor.Id, idResolucion, numero, "B", strDetalle);
            else if (string.IsNullOrEmpty(objTenedor.EstadoNumeroReservado) && string.IsNullOrEmpty(objTenedor.StatusCode))
                // Un borrador que nunca se intentó no tiene nada que preservar ni que explicar.
                blnOk = _servicioNumeracion.MarcarNumeroOcupado(objTenedor.Id, idResolucion, numero, "J", strDetalle, true);
            else
                blnOk = _repositorioBorradores.MarcarBorradorLiberadoComoOcupado(IdResolucionBorrador,
                    objTenedor.Id, idResolucion, numero, strDetalle);
            LogBradavel.Escribir(blnOk ? "WARN" : "ERROR", "Regla90: tenedor Id " + objTenedor.Id +
                (blnOk ? " marcado O: " : " NO se pudo marcar O (la fila cambió): ") + strDetalle);
        }

        /// <summary>
        /// El dueño no se registró pero su documento está en la DIAN: lo que dejó
        /// Bradavel suelto queda ocupado. Sólo se marcan borradores sin número y no
        /// anulados que quedaron en L o P.
        /// </summary>
        private void OcuparTenedoresLiberados(ResultadoArbitrajeRegla90 objResultado,
            List<ReservaFacturaVenta> lstTenedores, int idResolucion, int numero, string strDetalle)
        {
            // Only draft rows that are not annulled, have no reserved number and are in L or P are
            // marked; the rest are left alone.
            foreach (ReservaFacturaVenta objTenedor in lstTenedores)
            {
                if (objTenedor.IdResolucion != IdResolucionBorrador || objTenedor.Anulado) continue;
                if (objTenedor.NumeroReservado.HasValue) continue;
                string estado = EstadoReservaFactura.Normalizar(objTenedor.EstadoNumeroReservado);
                if (estado != "L" && estado != "P") continue;

                // A notice for review is added only when the mark succeeded, naming the holder and
                // the disputed document.
                if (_repositorioBorradores.MarcarBorradorLiberadoComoOcupado(IdResolucionBorrador,
                        objTenedor.Id, idResolucion, numero, strDetalle))
                {
                    objResultado.AvisosPosteriores.Add(new AvisoPosterior
                    {
                        Titulo = "Número en conflicto",
                        Mensaje = TextosConfirmacionNumero.RevisionOcupado(objTenedor.Numero, objTenedor.Id,
                            objTenedor.FechaInserto, objResultado.Documento),
                        EsAdvertencia = true,
                        DetalleTecnico = objResultado.DetalleTecnico()
                    });
                }
            }
        }

        /// <summary>
        /// La DIAN confirmó que el documento aceptado es el de la venta nueva: se le
        /// devuelve el número y se promueve. Si no se puede, se explica por qué.
        /// </summary>
        private void RegistrarVentaNuevaAceptada(ResultadoArbitrajeRegla90 objResultado, ReservaFacturaVenta objVentaNueva, int idResolucion, string strPrefijo,
            int numero, RespuestaSoenacModel objEntrada, bool yaSeReenvio)
        {
            // Promotion needs the number back on the row first; if the restore fails nothing is
            // promoted.
            if (!RestaurarNumeroConReintento(objResultado, objVentaNueva.Id, idResolucion, numero))
            {
                // Sin número no hay nada que registrar: se decide por lo que tiene la fila.
                ReservaFacturaVenta objActual = LeerVentaNuevaSinLanzar(objVentaNueva.Id, "tras no poder devolverle el número");
                // The re-read decides; a discarded copy becomes duplicated, and any outcome other
                // than accepted, duplicated or closed by another row becomes
                // VentaNuevaSinRegistrar with an attempt to leave it in P.
                ResolverPorRelectura(objResultado, objActual,
                    "la DIAN tiene aceptado el documento de esta venta, pero no se pudo devolverle el número");
                ConvertirDescarteEnDuplicada(objResultado);
                if (objResultado.Desenlace != DesenlaceRegla90.VentaNuevaAceptada &&
                    objResultado.Desenlace != DesenlaceRegla90.VentaNuevaDuplicada &&
                    objResultado.Desenlace != DesenlaceRegla90.CerradaPorOtraFila)
                {
                    objResultado.Desenlace = DesenlaceRegla90.VentaNuevaSinRegistrar;
                    DejarPendienteParaLaRepesca(objResultado, objActual, numero);
                }
                return;
            }

            // Promotes the new sale itself as its own failure without advancing the numbering,
            // since the number was already consumed for it.
            objResultado.Promocion = new PromocionBorradorService().Promover(objVentaNueva.Id, objEntrada,
                idResolucion, strPrefijo, numero, objVentaNueva.JsonSoenac,
                esFallaPropia: true, incrementarNumeracion: false);
            // A successful promotion gives the definitive invoice number and names this sale's row
            // as the billed one.
            if (objResultado.Promocion.Promovido)
            {
                objResultado.Desenlace = DesenlaceRegla90.VentaNuevaAceptada;
                objResultado.NumeroFacturaDueno = objResultado.Promocion.NumeroDefinitivo;
                objResultado.IdFilaFacturada = objVentaNueva.Id;
                objResultado.Motivo = "la DIAN aceptó el documento de esta misma venta (el envío se procesó dos veces en el proveedor)";
                return;
            }

            // A null reason is treated as empty so the string comparisons below hold.
            string strMotivoPromocion = objResultado.Promocion.Motivo ?? "";
            if (strMotivoPromocion == "YA_NO_ES_BORRADOR")
            {
                // The promotion saw the row was no longer a draft; if the re-read confirms it was
                // registered, another till registered this sale first.
                ReservaFacturaVenta objOtraCaja = LeerVentaNuevaSinLanzar(objVentaNueva.Id, "tras YA_NO_ES_BORRADOR");
                if (objOtraCaja != null && objOtraCaja.IdResolucion != IdResolucionBorrador)
                {
                    objResultado.Desenlace = DesenlaceRegla90.VentaNuevaAceptada;
                    objResultado.NumeroFacturaDueno = objOtraCaja.Numero;
                    objResultado.IdFilaFacturada = objOtraCaja.Id;
                    objResultado.Motivo = "otra caja registró primero esta venta como " + objOtraCaja.Numero;
                    return;
                }
            }

            // COPIA_FACTURADA: this row is marked occupied and, since another row of the family is
            // billed, the outcome is duplicated.
            if (strMotivoPromocion == "COPIA_FACTURADA")
            {
                // La DIAN aceptó el documento de esta venta y otra de sus filas ya está
                // facturada: el número queda ocupado y la venta, duplicada.
                OcuparTenedor(objVentaNueva, idResolucion, numero,
                    "la DIAN tiene aceptado " + objResultado.Documento + " de esta venta y otra fila de la misma venta ya está facturada");
                // The family lookup is tried a second time when the first returns null; a found
                // row names the billed id and number.
                ReservaFacturaVenta objFacturada = BuscarFilaFacturadaDeLaFamilia(objResultado.RaizVentaNueva)
                                                    ?? BuscarFilaFacturadaDeLaFamilia(objResultado.RaizVentaNueva);
                if (objFacturada != null)
                {
                    objResultado.IdFilaFacturada = objFacturada.Id;
                    objResultado.NumeroFacturaDueno = objFacturada.Numero;
                }
                objResultado.Motivo = "la DIAN aceptó el documento de esta venta y otra fila de la misma venta ya está facturada" +
                    (objFacturada == null ? "" : " como " + objFacturada.Numero) + ": dos aceptados por una venta";
                objResultado.Desenlace = DesenlaceRegla90.VentaNuevaDuplicada;
                return;
            }

            // COPIA_PENDIENTE adds a duplicated-sale notice for review but still ends below as not
            // registered.
            if (strMotivoPromocion == "COPIA_PENDIENTE")
            {
                objResultado.AvisosPosteriores.Add(new AvisoPosterior
                {
                    Titulo = "Venta duplicada",
                    Mensaje = TextosConfirmacionNumero.RevisionCopiaPendiente(objVentaNueva.Numero, objVentaNueva.Id,
                        objVentaNueva.FechaInserto, objResultado.Documento),
                    EsAdvertencia = true,
                    SeMuestraEnRevision = true
                });
            }

            // Every other reason, including YA_NO_ES_BORRADOR with the row still a draft, ends as
            // VentaNuevaSinRegistrar with the promotion's reason and detail.
            objResultado.Motivo = "la DIAN tiene aceptado el documento de esta venta, pero no se pudo registrar: " +
                strMotivoPromocion + ". " + objResultado.Promocion.Detalle;
            objResultado.Desenlace = DesenlaceRegla90.VentaNuevaSinRegistrar;
        }

        /// <summary>
        /// Devuelve a la venta nueva el número que soltó, atado a que continúe sin número.
        /// Si falla por SQL, relee la fila: si ya tiene su número da por hecho el cambio y,
        /// si sigue sin número en O o P, repite una vez el UPDATE.
        /// </summary>
        private bool RestaurarNumeroConReintento(ResultadoArbitrajeRegla90 objResultado,
            int intIdVentaNueva, int idResolucion, int numero)
        {
            // The restore is bound to the row still lacking a number; its return value is passed
            // straight to the caller.
            try
            {
                return _repositorioBorradores.RestaurarNumeroDeVentaNueva(IdResolucionBorrador, intIdVentaNueva,
                    idResolucion, numero, VariablesGlobales.IdUsuario);
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("ERROR", "Regla90: error al devolverle el número a la venta nueva Id " + intIdVentaNueva + ": " + ex);
                objResultado.Bitacora.AppendLine("Error al devolver el número: " + ex.Message);

                // After an SQL failure the row is re-read: if it already holds this number on the
                // draft resolution, the restore is taken as done.
                ReservaFacturaVenta objActual = LeerVentaNuevaSinLanzar(intIdVentaNueva, "tras el error al devolver el número");
                if (objActual != null && objActual.IdResolucion == IdResolucionBorrador &&
                    objActual.NumeroReservado == numero)
                    return true;

                // A failed read gives an empty state, which skips the retry below.
                string estadoActual = objActual == null ? "" : EstadoReservaFactura.Normalizar(objActual.EstadoNumeroReservado);
                // Only a draft without a number in O or P is retried, and only once.
                if (objActual != null && objActual.NumeroReservado == null && (estadoActual == "O" || estadoActual == "P"))
                {
                    try
                    {
                        return _repositorioBorradores.RestaurarNumeroDeVentaNueva(IdResolucionBorrador, intIdVentaNueva,
                            idResolucion, numero, VariablesGlobales.IdUsuario);
                    }
                    catch (Exception ex2)
                    {
                        LogBradavel.Escribir("ERROR", "Regla90: el reintento de devolverle el número a la venta nueva Id " +
                            intIdVentaNueva + " también falló: " + ex2);
                        objResultado.Bitacora.AppendLine("El reintento de devolver el número también falló: " + ex2.Message);
                    }
                }

                // Any other state or a second failure returns false.
                return false;
            }
        }

        /// <summary>
        /// Records the owner, then decides whether it is registered, annulled, being sent from
        /// another till, or recoverable by promotion, and maps each case to an outcome for the new
        /// sale.
        /// </summary>
        private void ResolverConDueno(ResultadoArbitrajeRegla90 objResultado, ReservaFacturaVenta objDueno,
            RespuestaSoenacModel objEntrada, int idResolucion, string strPrefijo, int numero, bool yaSeReenvio)
        {
            // These owner fields are set before any branch, so DesenlaceTrasExcepcion sees IdDueno
            // even if a later step throws.
            objResultado.IdDueno = objDueno.Id;
            objResultado.NumeroBorradorDueno = objDueno.Numero;
            objResultado.FechaDueno = objDueno.FechaInserto;
            bool blnMismaFamilia = Raiz(objDueno) == objResultado.RaizVentaNueva;
            objResultado.DuenoDeLaMismaFamilia = blnMismaFamilia;

            // The owner is already a registered invoice, so its number names the billed row and
            // ConcluirConDuenoRegistrado decides by family.
            if (objDueno.IdResolucion != IdResolucionBorrador)
            {
                // Ya lo registró otra caja.
                objResultado.NumeroFacturaDueno = objDueno.Numero;
                objResultado.IdFilaFacturada = objDueno.Id;
                objResultado.Motivo = "el dueño Id " + objDueno.Id + " ya está registrado como " + objDueno.Numero;
                ConcluirConDuenoRegistrado(objResultado, blnMismaFamilia, objDueno.Id, objDueno.Numero, yaSeReenvio);
                return;
            }

            // An annulled owner is marked occupied and never promoted. Same family gives
            // CopiaDeAnulado; another family adds a duplicated-sale notice and the new sale
            // retries or stays Ocupado.
            if (objDueno.Anulado)
            {
                // Un borrador anulado no se recupera (sería resucitarlo). De la misma
                // familia es copia descartable; si no, queda la alerta de duplicada.
                OcuparTenedor(objDueno, idResolucion, numero,
                    "la DIAN tiene aceptado el documento de un borrador ANULADO en Bradavel (regla 90)");
                objResultado.Motivo = "el dueño Id " + objDueno.Id + " es un borrador anulado en Bradavel";
                if (blnMismaFamilia)
                {
                    objResultado.Desenlace = DesenlaceRegla90.CopiaDeAnulado;
                }
                else
                {
                    objResultado.AvisosPosteriores.Add(new AvisoPosterior
                    {
                        Titulo = "Venta duplicada",
                        Mensaje = TextosConfirmacionNumero.AceptadoDeBorradorAnulado(objResultado.Documento,
                            objDueno.Numero, objDueno.Id, objDueno.FechaInserto),
                        EsAdvertencia = true
                    });
                    objResultado.Desenlace = yaSeReenvio ? DesenlaceRegla90.Ocupado : DesenlaceRegla90.ReintentarConOtroNumero;
                }
                return;
            }

            // An owner being sent now by another till is not touched: same family stays pending,
            // another family retries or stays Ocupado.
            if (EstaEnVueloDesdeOtraCaja(objDueno, numero))
            {
                // El tenedor está enviando el número ahora mismo desde otra caja: no se toca.
                LogBradavel.Escribir("INFO", "Regla90: el número " + objResultado.Documento +
                    " lo tiene el borrador Id " + objDueno.Id + " en envío desde otra caja (hace " +
                    objDueno.MinutosDesdeInserto + " min); no se toca; la venta nueva Id " +
                    objResultado.IdVentaNueva.ToString() + (blnMismaFamilia ? " queda pendiente" : " reintenta con otro número"));
                objResultado.Motivo = "el dueño Id " + objDueno.Id + " está en envío desde otra caja (hace " +
                    objDueno.MinutosDesdeInserto + " min)";
                objResultado.DuenoEnVuelo = true;
                objResultado.Desenlace = blnMismaFamilia
                    ? DesenlaceRegla90.CopiaPendiente
                    : (yaSeReenvio ? DesenlaceRegla90.Ocupado : DesenlaceRegla90.ReintentarConOtroNumero);
                return;
            }

            // Ya confirmado que el número es del borrador: se recupera.
            bool blnSinNumeroNiStatus = objDueno.NumeroReservado == null
                                        && string.IsNullOrEmpty(objDueno.EstadoNumeroReservado)
                                        && string.IsNullOrEmpty(objDueno.StatusCode);
            // The owner is promoted as a foreign failure; numbering is advanced only when it never
            // had a number, a state or a status code.
            objResultado.Promocion = new PromocionBorradorService().Promover(objDueno.Id, objEntrada,
                idResolucion, strPrefijo, numero, objDueno.JsonSoenac,
                esFallaPropia: false, incrementarNumeracion: blnSinNumeroNiStatus);

            // Promoted: the owner's definitive number and row id are recorded before the notices.
            if (objResultado.Promocion.Promovido)
            {
                objResultado.NumeroFacturaDueno = objResultado.Promocion.NumeroDefinitivo;
                objResultado.IdFilaFacturada = objDueno.Id;
                objResultado.Motivo = "la DIAN tenía el documento del borrador Id " + objDueno.Id +
                    ": quedó registrado como " + objResultado.Promocion.NumeroDefinitivo;

                // El aviso del dueño recuperado de otra familia se muestra antes del reintento.
                if (!blnMismaFamilia)
                {
                    // arrResumen holds the invoice summary text that goes into the recovery
                    // message.
                    string arrResumen = PromocionBorradorService.ResumenFactura(objDueno.Id, objResultado.Promocion.NumeroDefinitivo);
                    string strMensaje = TextosConfirmacionNumero.RevisionPromovido(objDueno.Numero, objDueno.Id, objDueno.FechaInserto,
                        objResultado.Promocion.NumeroDefinitivo, arrResumen);
                    // Promotion warnings turn the notice into a warning with a request to send a
                    // photo to support.
                    bool blnConAdvertencias = objResultado.Promocion.Advertencias.Count > 0;
                    objResultado.AvisosAntesDelReintento.Add(new AvisoPosterior
                    {
                        Titulo = "Borrador recuperado",
                        Mensaje = strMensaje +
                            (blnConAdvertencias
                                ? "\n\nLa factura quedó registrada, pero no se pudo completar todo el proceso. Envíe una foto de este mensaje a soporte."
                                : ""),
                        EsAdvertencia = blnConAdvertencias,
                        DetalleTecnico = objResultado.DetalleTecnico(), AnchoMaximo = 700,
                        SeMuestraEnRevision = true
                    });
                }
                // DeCorreoNoEnviado may return null; only a non-null notice is added, after the
                // outcome for the same family and before the retry for another family.
                AvisoPosterior avisoCorreoDueno = AvisoPosterior.DeCorreoNoEnviado(objResultado.Promocion.NumeroDefinitivo,
                    TextosConfirmacionNumero.NombrarBorrador(objDueno.Numero, objDueno.FechaInserto),
                    objDueno.Id, objResultado.Promocion.CorreoNoEnviado, false);
                if (avisoCorreoDueno != null)
                    (blnMismaFamilia ? objResultado.AvisosPosteriores : objResultado.AvisosAntesDelReintento).Add(avisoCorreoDueno);

                // Concludes with the promoted owner: another family retries or stays Ocupado, the
                // same family discards the copy.
                ConcluirConDuenoRegistrado(objResultado, blnMismaFamilia, objDueno.Id,
                    objResultado.Promocion.NumeroDefinitivo, yaSeReenvio);
                return;
            }

            // El dueño no se pudo recuperar. Explicar por qué (y, si es el caso,
            // que otra caja ya lo registró) en vez de un Ocupado suelto sin dueño.
            string strMotivo = objResultado.Promocion.Motivo ?? "";
            // YA_NO_ES_BORRADOR: the owner row is re-read directly; a read failure here propagates
            // to Arbitrar's catch.
            if (strMotivo == "YA_NO_ES_BORRADOR")
            {
                ReservaFacturaVenta objActual = _repositorioBorradores.ObtenerEstadoReserva(objDueno.Id);
                if (objActual != null && objActual.IdResolucion != IdResolucionBorrador)
                {
                    objResultado.NumeroFacturaDueno = objActual.Numero;
                    objResultado.IdFilaFacturada = objActual.Id;
                    objResultado.Motivo = "otra caja registró primero el borrador Id " + objDueno.Id +
                        " como " + objActual.Numero;
                    ConcluirConDuenoRegistrado(objResultado, blnMismaFamilia, objDueno.Id, objActual.Numero, yaSeReenvio);
                    return;
                }
                // If the owner is now in flight from another till, it is left alone with the same
                // mapping as the earlier in-flight case.
                if (objActual != null && EstaEnVueloDesdeOtraCaja(objActual, numero))
                {
                    objResultado.Motivo = "el dueño Id " + objDueno.Id + " está en envío desde otra caja";
                    objResultado.DuenoEnVuelo = true;
                    objResultado.Desenlace = blnMismaFamilia
                        ? DesenlaceRegla90.CopiaPendiente
                        : (yaSeReenvio ? DesenlaceRegla90.Ocupado : DesenlaceRegla90.ReintentarConOtroNumero);
                    return;
                }
            }
            // COPIA_FACTURADA on the owner: the owner is marked occupied, because another row of
            // its family is already billed.
            if (strMotivo == "COPIA_FACTURADA")
            {
                OcuparTenedor(objDueno, idResolucion, numero,
                    "la DIAN tiene aceptado " + objResultado.Documento + " de este borrador y otra fila de la misma venta ya está facturada");
                objResultado.Motivo = "el dueño Id " + objDueno.Id + " ya tiene otra fila de su venta facturada (COPIA_FACTURADA)";
                // The family lookup by the owner's root is tried a second time when the first
                // returns null.
                ReservaFacturaVenta objFacturada = BuscarFilaFacturadaDeLaFamilia(Raiz(objDueno))
                                                   ?? BuscarFilaFacturadaDeLaFamilia(Raiz(objDueno));
                // The duplicated notice is added for another family, or for the same family when
                // the billed row was found.
                if (!blnMismaFamilia || objFacturada != null)
                    objResultado.AvisosPosteriores.Add(new AvisoPosterior
                    {
                        Titulo = "Venta duplicada",
                        Mensaje = TextosConfirmacionNumero.RevisionVentaDuplicada(objDueno.Numero,
                            objDueno.Id, objDueno.FechaInserto, objResultado.Documento),
                        EsAdvertencia = true, DetalleTecnico = objResultado.DetalleTecnico()
                    });
                // Without the billed row the case cannot be closed: same family stays pending,
                // another retries or stays Ocupado.
                if (objFacturada == null)
                {
                    // No se pudo leer cuál fila de la familia está facturada.
                    objResultado.Motivo = "el dueño Id " + objDueno.Id + " ya tiene otra fila de su venta facturada, pero no se pudo leer cuál";
                    objResultado.Desenlace = blnMismaFamilia
                        ? DesenlaceRegla90.CopiaPendiente
                        : (yaSeReenvio ? DesenlaceRegla90.Ocupado : DesenlaceRegla90.ReintentarConOtroNumero);
                    return;
                }
                // The billed row of the owner's family names the invoice and
                // ConcluirConDuenoRegistrado finishes.
                objResultado.IdFilaFacturada = objFacturada.Id;
                objResultado.NumeroFacturaDueno = objFacturada.Numero;
                ConcluirConDuenoRegistrado(objResultado, blnMismaFamilia, objFacturada.Id, objFacturada.Numero, yaSeReenvio);
                return;
            }
            // COPIA_PENDIENTE gets a duplicated notice for review; any other reason gets a notice
            // that the document is accepted without a registered row.
            if (strMotivo == "COPIA_PENDIENTE")
            {
                objResultado.AvisosPosteriores.Add(new AvisoPosterior
                {
                    Titulo = "Venta duplicada",
                    Mensaje = TextosConfirmacionNumero.RevisionCopiaPendiente(objDueno.Numero, objDueno.Id,
                        objDueno.FechaInserto, objResultado.Documento),
                    EsAdvertencia = true, DetalleTecnico = objResultado.DetalleTecnico(),
                    SeMuestraEnRevision = true
                });
            }
            else
            {
                // Aceptado sin registro: se avisa del documento que quedó en la DIAN.
                objResultado.AvisosPosteriores.Add(new AvisoPosterior
                {
                    Titulo = blnMismaFamilia && strMotivo == "COPIA_EN_VUELO"
                        ? "Documento aceptado sin registrar"
                        : "Número tomado por otra venta",
                    Mensaje = TextosConfirmacionNumero.Regla90DuenoNoRegistrado(objResultado.Documento,
                        objDueno.Numero, objDueno.Id, objDueno.FechaInserto, strMotivo,
                        objResultado.Promocion.IdCopiaEnVuelo),
                    EsAdvertencia = true, DetalleTecnico = objResultado.DetalleTecnico()
                });
            }
            // The reason keeps the promotion's code and detail for the final log.
            objResultado.Motivo = "la DIAN tiene " + objResultado.Documento + " del borrador Id " + objDueno.Id +
                ", pero no se pudo registrar: " + strMotivo + ". " + objResultado.Promocion.Detalle;
            // Unregistered owner: same family stays pending, another family retries or stays
            // Ocupado.
            if (blnMismaFamilia)
                objResultado.Desenlace = DesenlaceRegla90.CopiaPendiente;
            else
                objResultado.Desenlace = yaSeReenvio ? DesenlaceRegla90.Ocupado : DesenlaceRegla90.ReintentarConOtroNumero;
        }

        /// <summary>
        /// El borrador todavía tiene el número reservado en estado R y se insertó hace
        /// poco: lo está enviando otra caja.
        /// </summary>
        private static bool EstaEnVueloDesdeOtraCaja(ReservaFacturaVenta objTenedor, int numero)
        {
            // All four must hold: draft resolution, same reserved number, state R, and inserted no
            // more minutes ago than the configured limit. A row in R past the limit is not taken
            // as in flight.
            return objTenedor.IdResolucion == IdResolucionBorrador
                   && objTenedor.NumeroReservado == numero
                   && EstadoReservaFactura.Normalizar(objTenedor.EstadoNumeroReservado) == "R"
                   && objTenedor.MinutosDesdeInserto <= ReglasConfirmacionNumero.MinutosEnVueloVigente;
        }

        /// <summary>
        /// Concluye según el estado en que quedó la fila de la venta nueva cuando cambió
        /// por fuera del árbitro (otra caja la registró, la cerró o la soltó).
        /// </summary>
        private void ResolverPorRelectura(ResultadoArbitrajeRegla90 objResultado, ReservaFacturaVenta objActual, string strMotivo)
        {
            // The flag is reset first so that only the O branch below can set it for this re-read.
            objResultado.OcupadoSinConcluir = false;
            // A missing row leaves the doubt as SinArbitrar.
            if (objActual == null)
            {
                objResultado.Motivo = strMotivo + ": la fila ya no existe";
                objResultado.Desenlace = DesenlaceRegla90.SinArbitrar;
                return;
            }

            string estado = EstadoReservaFactura.Normalizar(objActual.EstadoNumeroReservado);
            // Any row off the draft resolution counts as registered, whatever its state letter.
            if (objActual.IdResolucion != IdResolucionBorrador)
            {
                objResultado.Motivo = strMotivo + ": otra caja ya la registró como " + objActual.Numero;
                objResultado.NumeroFacturaDueno = objActual.Numero;
                objResultado.Desenlace = DesenlaceRegla90.VentaNuevaAceptada;
                return;
            }

            // F has two readings: a copy discarded because its sale is billed, or a close by
            // number; the second counts as a discard only when it was the sale's own close and the
            // billed row belongs to the same family.
            if (estado == "F")
            {
                int intIdFacturada;
                string strNumeroFacturada;
                bool blnCierreDeLaVenta;
                bool blnDescartada;
                if (DiagnosticoReserva.LeerCopiaDescartada(objActual.RespuestaSoenac, out intIdFacturada, out strNumeroFacturada))
                    blnDescartada = true;
                else if (DiagnosticoReserva.LeerCierrePorNumero(objActual.RespuestaSoenac, out intIdFacturada, out blnCierreDeLaVenta) && blnCierreDeLaVenta)
                    blnDescartada = EsDeLaFamilia(intIdFacturada, Raiz(objActual));
                else
                    blnDescartada = false;

                // A discard names the billed row and, when it is registered, its invoice number.
                if (blnDescartada)
                {
                    AnotarFilaFacturada(objResultado, intIdFacturada);
                    objResultado.Motivo = strMotivo + ": otra caja ya la descartó (su venta está facturada por la fila Id " +
                        intIdFacturada + ")";
                    objResultado.Desenlace = DesenlaceRegla90.CopiaDescartada;
                }
                else
                {
                    // Otherwise the number is in an invoice of another row, and the outcome is
                    // CerradaPorOtraFila with the stored diagnosis.
                    objResultado.Motivo = strMotivo + ": otra caja la cerró (F) porque el número ya está en otra factura: " +
                        DiagnosticoReserva.SoloDiagnostico(objActual.RespuestaSoenac);
                    objResultado.Desenlace = DesenlaceRegla90.CerradaPorOtraFila;
                }
                return;
            }

            // Without a number and in P: a copy already pending arbitration.
            if (!objActual.NumeroReservado.HasValue && estado == "P")
            {
                objResultado.Motivo = strMotivo + ": ya estaba pendiente de arbitraje";
                objResultado.Desenlace = DesenlaceRegla90.CopiaPendiente;
                return;
            }

            // Without a number and in O: occupied, marked "without conclusion" when the stored
            // response says so.
            if (!objActual.NumeroReservado.HasValue && estado == "O")
            {
                objResultado.OcupadoSinConcluir = DiagnosticoReserva.EsOcupadoSinConcluir(objActual.RespuestaSoenac);
                objResultado.Motivo = strMotivo + (objResultado.OcupadoSinConcluir
                    ? ": ya estaba ocupada sin concluir (otra caja)"
                    : ": ya estaba ocupada");
                objResultado.Desenlace = DesenlaceRegla90.Ocupado;
                return;
            }

            // Any other combination keeps the doubt, with state and number in the reason, for
            // example "(estado R, número 1234)" or "número ninguno".
            objResultado.Motivo = strMotivo + " (estado " + estado + ", número " +
                (objActual.NumeroReservado.HasValue
                    ? objActual.NumeroReservado.Value.ToString(CultureInfo.InvariantCulture)
                    : "ninguno") + ")";
            objResultado.Desenlace = DesenlaceRegla90.SinArbitrar;
        }

        /// <summary>
        /// Indica si la fila pertenece a la familia con la raíz dada. Una lectura que
        /// falle cuenta como que no.
        /// </summary>
        private bool EsDeLaFamilia(int intIdFila, int intIdRaiz)
        {
            // The root itself belongs to its family without a read.
            if (intIdFila == intIdRaiz) return true;

            try
            {
                // Any other row belongs only when its own root, origin or id, equals the given
                // root.
                ReservaFacturaVenta objFila = _repositorioBorradores.ObtenerEstadoReserva(intIdFila);
                return objFila != null && Raiz(objFila) == intIdRaiz;
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("WARN", "Regla90: no se pudo leer la fila Id " + intIdFila +
                    " para saber si es de la familia: " + ex.Message);
                // A failed read counts as not in the family, so ResolverPorRelectura reports a
                // close by another row instead of a discard.
                return false;
            }
        }

        /// <summary>
        /// Anota la fila facturada y, si ya está registrada, su número.
        /// </summary>
        private void AnotarFilaFacturada(ResultadoArbitrajeRegla90 objResultado, int intIdFacturada)
        {
            // The id is recorded even if the read below fails; the number is filled only for a row
            // already registered.
            objResultado.IdFilaFacturada = intIdFacturada;
            try
            {
                ReservaFacturaVenta objFacturada = _repositorioBorradores.ObtenerEstadoReserva(intIdFacturada);
                if (objFacturada != null && objFacturada.IdResolucion != IdResolucionBorrador)
                    objResultado.NumeroFacturaDueno = objFacturada.Numero;
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("WARN", "Regla90: no se pudo leer la fila facturada Id " + intIdFacturada + ": " + ex.Message);
            }
        }

        /// <summary>
        /// La fila ya facturada de la misma venta, buscada por la raíz de la familia.
        /// </summary>
        private ReservaFacturaVenta BuscarFilaFacturadaDeLaFamilia(int intIdRaiz)
        {
            try
            {
                // The repository gives the id of the family's billed row, or null when there is
                // none; then the row is read.
                int? intId = _repositorioBorradores.ObtenerIdFilaFacturadaDeLaFamilia(intIdRaiz, IdResolucionBorrador);
                return intId.HasValue ? _repositorioBorradores.ObtenerEstadoReserva(intId.Value) : null;
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("WARN", "Regla90: no se pudo leer la fila facturada de la familia con raíz Id " +
                    intIdRaiz + ": " + ex.Message);
                // A failed read returns null, the same as no billed row.
                return null;
            }
        }

        /// <summary>
        /// Two passes over all holders: CUFE first, then document data; the first match wins and is
        /// noted in the technical log. A holder without CUFE never matches in the first pass.
        /// </summary>
        private static ReservaFacturaVenta IdentificarDueno(List<ReservaFacturaVenta> lstTenedores, RespuestaSoenacModel objEntrada, string strPrefijo, int numero, ResultadoArbitrajeRegla90 objResultado)
        {
            string strCufeAceptado = (objEntrada.uuid ?? "").Trim();
            foreach (ReservaFacturaVenta objTenedor in lstTenedores)
            {
                string strCufeTenedor = (objTenedor.Uuid ?? "").Trim();
                // The holder's CUFE is compared, case-insensitively, with the accepted document's
                // uuid and with the CUFE taken from the first response, the latter only when it is
                // not empty.
                if (strCufeTenedor.Length > 0 && (string.Equals(strCufeTenedor, strCufeAceptado, StringComparison.OrdinalIgnoreCase) ||
                    (objResultado.CufeDian.Length > 0 && string.Equals(strCufeTenedor, objResultado.CufeDian, StringComparison.OrdinalIgnoreCase))))
                {
                    objResultado.Bitacora.AppendLine("Dueño por CUFE: Id " + objTenedor.Id);
                    return objTenedor;
                }
            }

            // Data matching compares the accepted document with each holder's stored request; each
            // mismatch reason is kept in the technical log.
            foreach (ReservaFacturaVenta objTenedor in lstTenedores)
            {
                string strMotivo;
                if (CoincidenciaBorradorSoenac.Coincide(objEntrada, strPrefijo, numero, objTenedor.JsonSoenac, out strMotivo))
                {
                    objResultado.Bitacora.AppendLine("Dueño por datos: Id " + objTenedor.Id);
                    return objTenedor;
                }
                objResultado.Bitacora.AppendLine("No coincide con Id " + objTenedor.Id + ": " + strMotivo);
            }
            return null;
        }

        /// <summary>
        /// Hace la segunda consulta a la DIAN mostrando la ventana de espera: una sola
        /// consulta en la revisión, o hasta dos en el arbitraje.
        /// </summary>
        private static ResultadoLogs ConsultarConProgreso(Form owner, ResultadoArbitrajeRegla90 objResultado, string strPrefijo, int numero,
            ReservaFacturaVenta objVentaNueva, bool unaSolaConsulta)
        {
            // The review mode names the new sale's draft in its message; the arbitration message
            // names only the document.
            string strTituloVentana = unaSolaConsulta ? "Revisando envíos anteriores" : TITULO_PROGRESO;
            string strMensaje = unaSolaConsulta
                ? TextosConfirmacionNumero.MensajeRevisionRegla90(objResultado.Documento, objVentaNueva.Numero, objVentaNueva.Id, objVentaNueva.FechaInserto)
                : TextosConfirmacionNumero.MensajeArbitrajeRegla90(objResultado.Documento);
            string strJson = objVentaNueva.JsonSoenac;

            // The answer is stored as UltimaRespuesta so DesenlaceTrasExcepcion can use it after a
            // failure. The review passes 0 and one attempt; the arbitration passes 30 and up to
            // two attempts.
            objResultado.UltimaRespuesta = EsperaConProgreso.Ejecutar<ResultadoLogs>(owner, strTituloVentana, strMensaje, unaSolaConsulta ? 0 : 30,
                reporter => ConsultarLogs(strPrefijo, numero, strJson, reporter, unaSolaConsulta ? 1 : 2));
            return objResultado.UltimaRespuesta;
        }

        /// <summary>
        /// Consulta los registros del proveedor con un presupuesto de 30 s: con un solo
        /// intento espera 5 s; con varios, cada uno entre 3 y 15 s y 5 s de pausa entre ellos.
        /// </summary>
        private static ResultadoLogs ConsultarLogs(string strPrefijo, int numero, string strJsonVentaNueva, IProgresoReporter reporter, int intIntentosMaximos)
        {
            // Budget for all attempts together; with one attempt it is not used for the timeout.
            const long lngPresupuestoMs = 30000;

            Stopwatch sw = Stopwatch.StartNew();
            ResultadoLogs objResultado = null;

            for (int intIntento = 1; intIntento <= intIntentosMaximos; intIntento++)
            {
                // With several attempts the timeout is the remaining budget clamped to 3–15 s.
                // Example: the first attempt gets 15 s; if it fails at 15.2 s, 15.2 + 8 is under
                // 30, so after a 5 s pause the second gets 30 − 20.2 = 9.8 s.
                int intTimeoutReal = intIntentosMaximos == 1
                    ? 5000
                    : (int)Math.Max(3000, Math.Min(15000, lngPresupuestoMs - sw.ElapsedMilliseconds));
                // Progress is reported before and after each query with the previous or new
                // answer, leaving the percentage open.
                reporter.ReportarProgreso(-1, null, TextosConfirmacionNumero.DetalleIntento(intIntento, objResultado));
                objResultado = ConsultaLogsSoenac.ConsultarLogsSoenac(strPrefijo, numero, strJsonVentaNueva, intTimeoutReal);
                reporter.ReportarProgreso(-1, null, TextosConfirmacionNumero.DetalleIntento(intIntento, objResultado));

                // Stops on a readable answer, or when a 5 s pause plus a 3 s minimum attempt would
                // not fit in the budget.
                if (objResultado.HuboRespuestaLegible || sw.ElapsedMilliseconds + 5000L + 3000L > lngPresupuestoMs)
                {
                    break;
                }

                Thread.Sleep(5000);
            }

            // The last answer is returned even when it is not readable, so the caller can describe
            // why.
            return objResultado;
        }

        /// <summary>
        /// La raíz de la familia de una fila: su origen o, si no tiene, su propio id.
        /// </summary>
        private static int Raiz(ReservaFacturaVenta objFila)
        {
            // Copies and their origin share the origin's id as root; a row without an origin is
            // its own root.
            return objFila.IdFacturaVentaOrigen ?? objFila.Id;
        }
    }
}
