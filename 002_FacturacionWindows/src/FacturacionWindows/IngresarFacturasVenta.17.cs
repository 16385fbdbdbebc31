/*
 * Handles a sale that the DIAN rejected because its number was already taken, for the "regla 90"
 * case. It reserves one new number, resends the sale once, and builds the result the caller shows.
 * ReenviarConOtroNumero drives this. It re-reads the row through LeerFilaSinLanzar and hands rows
 * that changed meanwhile to ResolverFilaQueYaCambio. It sends through the electronic or POSE path
 * while _mensajeProgresoReenvio is set, which makes EnviarPostSoenac show a progress bar. The
 * field _regla90YaReenviada limits each save to one resend. The file also has small helpers for
 * follow-up notices and voucher lists, and the F8 setup that selects the linked numbering when a
 * draft is copied.
 */
using ClosedXML.Excel;
using FacturacionWindows.Progreso;
using FacturacionWindows.Repositories;
using FacturacionWindows.Models;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;
using Logica;
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {

        /// <summary>
        /// Indica si la promoción del arbitraje de la regla 90 quedó hecha pero con advertencias.
        /// </summary>
        private static bool TienePromocionConNovedades(Services.ResultadoArbitrajeRegla90 objArbitraje)
        {
            // All three conditions must hold; a null Promocion short-circuits to false before
            // Promovido or Advertencias is read.
            return objArbitraje.Promocion != null
                && objArbitraje.Promocion.Promovido
                && objArbitraje.Promocion.Advertencias.Count > 0;
        }

        /// <summary>
        /// Frase que se agrega al mensaje cuando la promoción quedó registrada con novedades.
        /// </summary>
        private static string FraseNovedadesDePromocion(Services.ResultadoArbitrajeRegla90 objArbitraje)
        {
            // Returns an empty string when there is nothing to report, so callers can always
            // concatenate the result. The two leading newlines separate the sentence from the
            // message before it.
            return TienePromocionConNovedades(objArbitraje)
                ? "\n\nLa factura " + objArbitraje.Promocion.NumeroDefinitivo
                  + " quedó registrada, pero no se pudo completar todo el proceso. Envíe una foto de este mensaje a soporte."
                : "";
        }

        /// <summary>
        /// F12: envía el documento a la DIAN. Durante el reenvío de la regla 90
        /// (<see cref="_mensajeProgresoReenvio"/> con valor) la espera se muestra
        /// con la barra de progreso y ese mensaje.
        /// </summary>
        private Logica.RespuestaSoenacModel EnviarPostSoenac(string strUrlEmision, string strJson,
            string strTokenSoenac, string strPrefijo, string strNumeroActual, DateTime datFechaBradavelDocumento)
        {
            // The field is read once into a local; a non-empty value means a regla 90 resend is in
            // progress.
            string progreso = _mensajeProgresoReenvio;
            // Outside a resend the call runs directly on the calling thread with no progress
            // window; both paths pass the same arguments.
            if (string.IsNullOrEmpty(progreso))
                return Utilidadess.EnviarInformacionSoenac(strUrlEmision, strJson, strTokenSoenac,
                    strPrefijo, strNumeroActual, datFechaBradavelDocumento, true, true, false);

            // Inside a resend the same call is wrapped in EsperaConProgreso, which returns the
            // DIAN response typed as RespuestaSoenacModel, with the resend reason as the visible
            // message.
            return EsperaConProgreso.Ejecutar<Logica.RespuestaSoenacModel>(this, "Enviando a la DIAN", progreso, 0,
                reporter =>
                {
                    // The waiting notice is reported before the blocking call, so the user sees it
                    // for the whole time the DIAN takes to answer.
                    reporter.ReportarProgreso(-1, null, "Esperando la respuesta de la DIAN (puede tardar unos minutos; no cierre Bradavel)");
                    return Utilidadess.EnviarInformacionSoenac(strUrlEmision, strJson, strTokenSoenac,
                        strPrefijo, strNumeroActual, datFechaBradavelDocumento, true, true, false);
                });
        }

        /// <summary>
        /// F12 regla 90: reserva OTRO número y reenvía la venta UNA sola vez cuando la
        /// DIAN rechazó el número. Si no se logra (no hay otro número, la familia
        /// la tiene otra caja o la numeración se agotó) devuelve el resultado que
        /// corresponde, sin reintentar.
        /// </summary>
        private Models.ResultadoErrorSoenac ReenviarConOtroNumero(Models.ResultadoErrorSoenac objPrimerIntento,
            int intIdNumeracion, string strPrefijo, int intIdFactura, string strNumeroBorrador, int? intIdRaizCopia,
            int intTipoResolucion, int int_resolution_id, string strPinSoftwarePOSE, DataRow filaNumeracion,
            string strDocumentoAnterior, out string strNumeroReenviado)
        {
            // The out value starts as null; only a successful reservation sets it, so every exit
            // that reserves no number leaves it null.
            strNumeroReenviado = null;

            // One resend per save: if a resend already happened, the first-attempt result is
            // marked Ocupado with a "no further retry" note and is returned without contacting the
            // DIAN.
            if (_regla90YaReenviada)
                return ConvertirEnOcupadoSinReenvio(objPrimerIntento, intIdFactura, strNumeroBorrador);
            // The flag is set before any reservation or send, so even if the work below throws, a
            // later call in the same save cannot resend again.
            _regla90YaReenviada = true;

            // The first attempt's technical detail is kept so it can head the combined detail
            // built after the resend.
            string strDetalle = objPrimerIntento.DetalleTecnico ?? "";
            // The first attempt's notices are copied because the final result is a different
            // object; they are later inserted at the front so they stay ahead of the resend's own
            // notices.
            var avisosPrimerIntento = new List<Models.AvisoPosterior>(objPrimerIntento.AvisosPosteriores);

            Models.ResultadoErrorSoenac objResultadoReenvio;
            try
            {
                // A failed read yields null, which skips the check below and lets the reservation
                // go ahead.
                var reservaPreReintento = LeerFilaSinLanzar(intIdFactura,
                    "antes de reservar otro número (regla 90)");

                // F12: entre el primer envío y este reintento otra estación pudo
                // facturar o cerrar la fila; si ya no es el borrador o quedó
                // cerrada, su estado final decide el desenlace.
                if (reservaPreReintento != null
                    && (reservaPreReintento.IdResolucion != Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador)
                        || EstadoReservaFactura.Normalizar(reservaPreReintento.EstadoNumeroReservado) == "F"))
                {
                    // The document is labelled with the prefix plus "?" because no new number
                    // exists yet. A null return (row missing or not closed) falls through to the
                    // reservation.
                    var promovido = ResolverFilaQueYaCambio(intIdFactura, strPrefijo + "?", strDetalle);
                    if (promovido != null)
                    {
                        promovido.AvisosPosteriores.InsertRange(0, avisosPrimerIntento);
                        return promovido;
                    }
                }

                // Si el origen directo ya se facturó no se reserva número.
                int? intOrigenCerrado = OrigenDirectoYaFacturado();
                // When the direct origin is already invoiced no number is reserved. A null number,
                // whether skipped here or returned by the reservation, leads to
                // ResultadoCopiaSinNumero.
                int? intNuevoNumero = intOrigenCerrado.HasValue
                    ? null
                    : ReservarNumeroElectronico(intIdNumeracion, strPrefijo, intIdFactura, intIdRaizCopia, false);

                if (intNuevoNumero == null)
                {
                    // The result for "no number to resend" is built from the origin state and the
                    // previous document; a null previous document is passed as an empty string.
                    objResultadoReenvio = ResultadoCopiaSinNumero(
                        intIdFactura, strNumeroBorrador, intOrigenCerrado, intIdRaizCopia.Value, strDocumentoAnterior ?? "");
                }
                else
                {
                    // The invariant culture keeps the number free of group separators, so the
                    // prefix plus the number forms the exact document code.
                    string strNumeroReservado = intNuevoNumero.Value.ToString(CultureInfo.InvariantCulture);
                    strNumeroReenviado = strNumeroReservado;

                    // The in-memory numbering row is updated to the reserved number so later reads
                    // of this row match what was reserved.
                    filaNumeracion["NumeroActual"] = intNuevoNumero.Value;
                    MostrarNumeroAsignado(strPrefijo, strNumeroReservado);
                    // A warning is logged before the send, so the log records which number was
                    // used even if the send throws.
                    LogBradavel.Escribir(
                        "WARN",
                        "F12: regla 90: la venta Id " + intIdFactura + " se reenvía UNA vez con el número "
                        + strPrefijo + strNumeroReservado);
                    // Mientras la DIAN responde se muestra la barra de progreso con
                    // el motivo del reenvío.
                    _mensajeProgresoReenvio = TextosConfirmacionNumero.MensajeReenvioRegla90(
                        strDocumentoAnterior, strPrefijo + strNumeroReservado);
                    // The try/finally makes sure the progress message is cleared even when the
                    // send throws, so later EnviarPostSoenac calls go back to the direct path.
                    try
                    {
                        // Electronic resolutions use the resolution id; every other type goes
                        // through the POSE path with the software PIN.
                        if (intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica))
                            objResultadoReenvio = EnviarJSONSoenac(strPrefijo, strNumeroReservado, int_resolution_id, intIdFactura);
                        else
                            objResultadoReenvio = EnviarJSON_POSE_Soenac(strPrefijo, strNumeroReservado, intIdFactura, strPinSoftwarePOSE);
                    }
                    finally
                    {
                        _mensajeProgresoReenvio = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is classified first: a busy family is logged as a warning, and any
                // other failure as an error.
                bool boolFamiliaOcupada = ReglasConfirmacionNumero.EsFamiliaOcupada(ex);
                LogBradavel.Escribir(
                    boolFamiliaOcupada ? "WARN" : "ERROR",
                    "F12: regla 90: no se pudo reservar otro número para reenviar la venta Id "
                    + intIdFactura + (boolFamiliaOcupada ? " (otra caja tiene el candado de la familia)" : "")
                    + ": " + ex);

                // The row is re-read to learn whether a number was reserved before the failure. If
                // it is still the draft with a reserved number, the send's outcome is unknown.
                var reserva = LeerFilaSinLanzar(intIdFactura, "sin número para reenviar");
                if (reserva != null
                    && reserva.IdResolucion == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador)
                    && reserva.NumeroReservado.HasValue)
                {
                    // La fila sigue siendo el borrador con un número reservado: el
                    // envío queda sin confirmar.
                    objResultadoReenvio = ResultadoErrorSoenac.Error(
                        TextosConfirmacionNumero.F12ReservadoSinEnviar(
                            strPrefijo + reserva.NumeroReservado.Value.ToString(CultureInfo.InvariantCulture),
                            strNumeroBorrador, intIdFactura, reserva.FechaInserto,
                            Math.Max(1, ReglasConfirmacionNumero.MinutosEnVueloVigente - reserva.MinutosDesdeInserto)),
                        TextosConfirmacionNumero.LineaIdFila(intIdFactura) + Environment.NewLine + ex,
                        true);
                    // This case is EnDuda rather than Ocupado, because the reserved number may
                    // have reached the DIAN. The minutes shown are at least 1. For example, if the
                    // in-flight limit were 10 minutes and 12 had passed, 10 - 12 = -2 would be
                    // raised to 1.
                    objResultadoReenvio.Titulo = "Envío sin confirmar";
                    objResultadoReenvio.Desenlace = DesenlaceNumero.EnDuda;
                }
                else
                {
                    // When the row could not be read, DateTime.MinValue stands in as the insert
                    // date for the message texts.
                    DateTime datFechaInserto = reserva == null ? DateTime.MinValue : reserva.FechaInserto;
                    // A busy family takes precedence: an exception classed as a busy family is
                    // never reported as an exhausted numbering.
                    bool boolNumeracionAgotada = !boolFamiliaOcupada && ReglasConfirmacionNumero.EsNumeracionAgotada(ex);
                    if (boolNumeracionAgotada)
                    {
                        objResultadoReenvio = ResultadoErrorSoenac.Error(
                            TextosConfirmacionNumero.F12NumeracionAgotadaEnReenvio(strPrefijo, strNumeroBorrador, datFechaInserto),
                            TextosConfirmacionNumero.LineaIdFila(intIdFactura) + Environment.NewLine + ex,
                            false);
                        // The exhausted-numbering message is the only one in this branch that
                        // passes false as the last argument of Error.
                        objResultadoReenvio.Titulo = "Numeración agotada";
                    }
                    else
                    {
                        // The message text depends on whether another register holds the family
                        // lock; the last flag is the opposite of boolFamiliaOcupada.
                        objResultadoReenvio = ResultadoErrorSoenac.Error(
                            boolFamiliaOcupada
                                ? TextosConfirmacionNumero.F12SinNumeroParaReenviarFamiliaOcupada(strNumeroBorrador, intIdFactura, datFechaInserto)
                                : TextosConfirmacionNumero.F12SinNumeroParaReenviar(strNumeroBorrador, intIdFactura, datFechaInserto),
                            TextosConfirmacionNumero.LineaIdFila(intIdFactura) + Environment.NewLine + ex,
                            !boolFamiliaOcupada);
                        objResultadoReenvio.Titulo = "Número en conflicto en la DIAN";
                    }
                    // Both the exhausted and the no-number branches end as Ocupado; only the
                    // reserved-but-unsent case above is EnDuda.
                    objResultadoReenvio.Desenlace = DesenlaceNumero.Ocupado;
                }
            }

            // El segundo envío no vuelve a reintentarse.
            if (objResultadoReenvio.Desenlace == DesenlaceNumero.ReintentarConOtroNumero)
                objResultadoReenvio = ConvertirEnOcupadoSinReenvio(objResultadoReenvio, intIdFactura, strNumeroBorrador);

            // A resend result that asked to retry again has already been turned into Ocupado
            // above. Here the first attempt's detail goes first, then a separator header, then the
            // resend's detail, so support sees both sends in order.
            objResultadoReenvio.DetalleTecnico = strDetalle
                + Environment.NewLine + Environment.NewLine
                + "══ REENVÍO CON OTRO NÚMERO (regla 90) ══" + Environment.NewLine + Environment.NewLine
                + objResultadoReenvio.DetalleTecnico;

            // The first attempt's notices are put at position 0, which keeps their original order
            // ahead of any notices the resend added.
            objResultadoReenvio.AvisosPosteriores.InsertRange(0, avisosPrimerIntento);
            return objResultadoReenvio;
        }

        /// <summary>
        /// Changes the given result in place and returns the same instance. The message keeps its
        /// text with the no-retry sentence appended, and the title and outcome are overwritten.
        /// </summary>
        private Models.ResultadoErrorSoenac ConvertirEnOcupadoSinReenvio(Models.ResultadoErrorSoenac objResultado, int intIdFactura, string strNumeroBorrador)
        {
            // Se conservan mensaje, detalle y avisos; solo se agrega que no se reintenta.
            LogBradavel.Escribir(
                "ERROR",
                "F12: regla 90: la venta Id " + intIdFactura + " pidió un segundo reenvío en el mismo guardado; no se reenvía");
            objResultado.MensajeUsuario = objResultado.MensajeUsuario + TextosConfirmacionNumero.F12NoSeReintentaDeNuevo(strNumeroBorrador);
            objResultado.Titulo = "Número en conflicto en la DIAN";
            objResultado.Desenlace = DesenlaceNumero.Ocupado;
            return objResultado;
        }

        /// <summary>
        /// F12: la fila ya no es el borrador pendiente de este envío. Si otra caja o
        /// la revisión la promovió se da por recibida; si quedó cerrada (F) se
        /// explica con el diagnóstico del cierre. Devuelve null cuando la fila falta
        /// o no está cerrada, para que el llamador decida.
        /// </summary>
        private Models.ResultadoErrorSoenac ResolverFilaQueYaCambio(int intIdFactura, string strDocumento, string strDetalle)
        {
            // The context string only goes into the log if the read fails; a missing or unreadable
            // row returns null to the caller.
            var filaCerrada = LeerFilaSinLanzar(intIdFactura, "tras 0 filas al escribir la falla del envío");
            if (filaCerrada == null)
                return null;

            // A row that is no longer the draft was promoted elsewhere, so the DIAN is taken to
            // have received the document and an Ok result marked Promovido is returned.
            if (filaCerrada.IdResolucion != Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador))
            {
                LogBradavel.Escribir(
                    "WARN",
                    "F12: la factura Id " + intIdFactura + " ya estaba registrada como " + filaCerrada.Numero
                    + " cuando falló el envío de " + strDocumento + " (otra caja o la revisión la promovió)");
                var promovido = ResultadoErrorSoenac.Ok();
                promovido.Desenlace = DesenlaceNumero.Promovido;
                // This success phrase explains why a failed send still counts as received: the
                // response was lost, but the row shows the document was registered.
                promovido.FraseExito = "\n\nLa DIAN sí había recibido el documento aunque la respuesta del envío se perdió.";
                promovido.DetalleTecnico = strDetalle + Environment.NewLine + Environment.NewLine
                    + "La fila ya era la factura " + filaCerrada.Numero + " al escribir la falla del envío (0 filas).";
                return promovido;
            }

            // Only closed rows (state F after normalisation) are explained here; any other state
            // returns null so the caller decides.
            if (EstadoReservaFactura.Normalizar(filaCerrada.EstadoNumeroReservado) != "F")
                return null;

            // The closing diagnostic stored in the row's DIAN response is reused both in the log,
            // after Sanear, and in the detail.
            string strDiagnosticoFinal = DiagnosticoReserva.SoloDiagnostico(filaCerrada.RespuestaSoenac);
            LogBradavel.Escribir(
                "WARN",
                "F12: la factura Id " + intIdFactura + " ya estaba cerrada (F) cuando falló el envío de "
                + strDocumento + ": " + DiagnosticoReserva.Sanear(strDiagnosticoFinal));

            string strDetalleLocal = strDetalle + Environment.NewLine + Environment.NewLine
                + "La fila ya estaba cerrada (F) al escribir la falla del envío (0 filas): " + strDiagnosticoFinal;

            // boolPendiente is changed only in the discarded-copy branch and in the same-sale
            // branch, and it picks the title between "already saved" and "already invoiced".
            bool boolPendiente = false;
            Models.ResultadoErrorSoenac objResultado;
            int intIdCopia;
            string strOtroDocumento;
            // First diagnostic form: this copy was discarded because another row already invoiced
            // the sale; the out values give that row's Id and its document.
            if (DiagnosticoReserva.LeerCopiaDescartada(
                    filaCerrada.RespuestaSoenac, out intIdCopia, out strOtroDocumento))
            {
                // La venta de la copia ya la facturó otra fila.
                var objFilaDescartada = LeerFilaSinLanzar(intIdCopia, "fila que facturó la venta de la copia");
                // The other row's own number is preferred; if that row can't be read or has no
                // number, the document named in the diagnostic is used.
                string strNumeroDescartada = (objFilaDescartada != null && !string.IsNullOrEmpty(objFilaDescartada.Numero))
                    ? objFilaDescartada.Numero : strOtroDocumento;
                // Pending means the invoicing row exists, is not annulled, has status PENDIENTE
                // after trimming, and has a number to show.
                boolPendiente = objFilaDescartada != null
                    && !objFilaDescartada.Anulado
                    && (objFilaDescartada.StatusCode ?? "").Trim() == "PENDIENTE"
                    && !string.IsNullOrWhiteSpace(strNumeroDescartada);

                objResultado = ResultadoErrorSoenac.Error(
                    TextosConfirmacionNumero.F12OrigenYaFacturado(
                        strNumeroDescartada,
                        boolPendiente,
                        "el borrador " + TextosConfirmacionNumero.NombrarBorrador(filaCerrada.Numero, filaCerrada.FechaInserto),
                        true,
                        filaCerrada.IdFacturaVentaOrigen.HasValue,
                        PromocionBorradorService.ResumenFactura(intIdCopia, strNumeroDescartada)),
                    TextosConfirmacionNumero.LineaIdFila(intIdFactura) + "." + Environment.NewLine
                    + (boolPendiente
                        ? "Fila que facturó: Id " + intIdCopia + " (" + strNumeroDescartada + ") (PENDIENTE de envío)."
                          + Environment.NewLine
                        : "")
                    + strDetalleLocal, false);
                // The discarded-copy message is shown wider than the default; the title and
                // outcome are set after the if/else.
                objResultado.AnchoMaximo = 700;
            }
            else
            {
                bool boolMismaVenta;
                // Second diagnostic form: closed because another row holds the number. It only
                // takes this path when the diagnostic also flags it as the same sale.
                if (DiagnosticoReserva.LeerCierrePorNumero(
                        filaCerrada.RespuestaSoenac, out intIdCopia, out boolMismaVenta) && boolMismaVenta)
                {
                    // El cierre por número solo cuenta como de la misma venta si la
                    // fila dueña del número es de la familia de este borrador.
                    var filaDueñaDelNumero = LeerFilaSinLanzar(intIdCopia, "fila que ya tiene el número (misma venta)");
                    // The family root is the draft's origin, or the draft itself when it has none.
                    // For example, a draft with Id 50 and origin 40 has root 40, so an owner row
                    // with Id 40, or with origin 40, is the same sale.
                    int intRaizFamiliaFcc = filaCerrada.IdFacturaVentaOrigen ?? filaCerrada.Id;
                    // A null owner row (unreadable) is never treated as the same sale.
                    bool esMismaVentaFcc = filaDueñaDelNumero != null
                        && (filaDueñaDelNumero.Id == intRaizFamiliaFcc
                            || filaDueñaDelNumero.IdFacturaVentaOrigen == intRaizFamiliaFcc);
                    string strNumeroDueñaFcc = (filaDueñaDelNumero != null && !string.IsNullOrEmpty(filaDueñaDelNumero.Numero))
                        ? filaDueñaDelNumero.Numero : "";
                    // A confirmed same-sale closure is reported like a discarded copy and returns
                    // early with its own title and outcome.
                    if (esMismaVentaFcc)
                    {
                        boolPendiente = !filaDueñaDelNumero.Anulado
                            && (filaDueñaDelNumero.StatusCode ?? "").Trim() == "PENDIENTE"
                            && !string.IsNullOrWhiteSpace(strNumeroDueñaFcc);

                        objResultado = ResultadoErrorSoenac.Error(
                            TextosConfirmacionNumero.F12OrigenYaFacturado(
                                strNumeroDueñaFcc,
                                boolPendiente,
                                "el borrador " + TextosConfirmacionNumero.NombrarBorrador(filaCerrada.Numero, filaCerrada.FechaInserto),
                                true,
                                filaCerrada.IdFacturaVentaOrigen.HasValue,
                                PromocionBorradorService.ResumenFactura(intIdCopia, strNumeroDueñaFcc)),
                            TextosConfirmacionNumero.LineaIdFila(intIdFactura) + "." + Environment.NewLine
                            + (boolPendiente
                                ? "Fila que facturó: Id " + intIdCopia + " (" + strNumeroDueñaFcc + ") (PENDIENTE de envío)."
                                  + Environment.NewLine
                                : "")
                            + strDetalleLocal, false);
                        objResultado.Titulo = boolPendiente ? "Venta ya guardada" : "Venta ya facturada";
                        objResultado.Desenlace = DesenlaceNumero.CopiaDescartada;
                        objResultado.AnchoMaximo = 700;
                        return objResultado;
                    }

                    // The diagnostic claimed "same sale", but the owner row is outside the family,
                    // so the case is logged and reported as a number taken by another sale.
                    LogBradavel.Escribir(
                        "WARN",
                        "F12: el cierre F \"misma venta\" de la factura Id " + intIdFactura + " apunta a la fila Id "
                        + intIdCopia + ", que no es de su familia (raíz Id " + intRaizFamiliaFcc + ")");
                    objResultado = ResultadoErrorSoenac.Error(
                        TextosConfirmacionNumero.F12CerradaPorOtraFilaMismaVenta(
                            strDocumento,
                            strNumeroDueñaFcc,
                            "el borrador " + TextosConfirmacionNumero.NombrarBorrador(filaCerrada.Numero, filaCerrada.FechaInserto),
                            filaCerrada.Numero),
                        TextosConfirmacionNumero.LineaIdFila(intIdFactura) + "."
                        + Environment.NewLine + "Factura que tiene el número: Id " + intIdCopia + "."
                        + Environment.NewLine + strDetalleLocal, true);
                    objResultado.Titulo = "Número tomado por otra venta";
                    objResultado.Desenlace = DesenlaceNumero.Ocupado;
                    return objResultado;
                }

                // Any other closed-row diagnostic is reported as the number being taken by another
                // row, with outcome Ocupado.
                objResultado = ResultadoErrorSoenac.Error(
                    TextosConfirmacionNumero.F12CerradaPorOtraFila(strDocumento, filaCerrada.Numero, filaCerrada.FechaInserto),
                    TextosConfirmacionNumero.LineaIdFila(intIdFactura) + "."
                    + Environment.NewLine + strDetalleLocal, true);
                objResultado.Titulo = "Número tomado por otra venta";
                objResultado.Desenlace = DesenlaceNumero.Ocupado;
                return objResultado;
            }
            // Only the discarded-copy branch reaches this point; every other branch has already
            // returned.
            objResultado.Titulo = boolPendiente ? "Venta ya guardada" : "Venta ya facturada";
            objResultado.Desenlace = DesenlaceNumero.CopiaDescartada;
            return objResultado;
        }

        /// <summary>
        /// F12: lee el estado de reserva de una fila; si la lectura falla lo
        /// registra y devuelve null en vez de lanzar.
        /// </summary>
        private static FacturacionWindows.Models.ReservaFacturaVenta LeerFilaSinLanzar(
            int intIdFactura, string strContexto)
        {
            try
            {
                // A new repository is created on each call, and any exception from it becomes a
                // logged warning and a null result.
                return new SqlServerFacturaVentaBorradorRepository().ObtenerEstadoReserva(intIdFactura);
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir(
                    "WARN", "F12: no se pudo leer la fila Id " + intIdFactura + " (" + strContexto + "): " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// F12: agrega un aviso posterior a la respuesta del guardado.
        /// </summary>
        private static void AgregarAviso(
            FacturacionWindows.Models.ResultadoErrorSoenac objResultado, FacturacionWindows.Models.AvisoPosterior objAviso)
        {
            // A null notice is ignored, so callers can pass the result of a builder that may
            // produce nothing.
            if (objAviso != null)
                objResultado.AvisosPosteriores.Add(objAviso);
        }

        /// <summary>
        /// F12: une dos listas de vales sin duplicarlos.
        /// </summary>
        private static List<FacturacionWindows.Models.ValeDeFactura> UnirVales(
            IList<FacturacionWindows.Models.ValeDeFactura> primeros,
            IList<FacturacionWindows.Models.ValeDeFactura> segundos)
        {
            // The result keeps the first occurrence of each Id, in list order, and skips null
            // lists. For example, {1,2} and {2,3} give {1,2,3}, with voucher 2 taken from the
            // first list.
            var unidos = new List<FacturacionWindows.Models.ValeDeFactura>();
            foreach (var lista in new[] { primeros, segundos })
            {
                if (lista == null)
                    continue;
                foreach (var objVale in lista)
                {
                    if (!unidos.Exists(v => v.Id == objVale.Id))
                        unidos.Add(objVale);
                }
            }
            return unidos;
        }

        /// <summary>
        /// Muestra un aviso posterior con la ventana de mensajes del guardado.
        /// </summary>
        internal static void MostrarAvisoPosterior(
            Form owner, FacturacionWindows.Models.AvisoPosterior objAviso)
        {
            // A null notice shows nothing; warnings and information differ only in the message
            // type, and the technical detail starts out visible.
            if (objAviso == null) return;
            FacturacionWindows.Formularios.FrmMensaje.Mostrar(
                owner,
                FacturacionWindows.Formularios.MensajeConfig.Crear()
                    .ConTitulo(objAviso.Titulo)
                    .ConMensaje(objAviso.Mensaje)
                    .ConTipo(objAviso.EsAdvertencia
                        ? FacturacionWindows.Formularios.TipoMensaje.Advertencia
                        : FacturacionWindows.Formularios.TipoMensaje.Informacion)
                    .ConDetalleTecnico(objAviso.DetalleTecnico)
                    .MostrandoDetalleTecnico()
                    .ConAnchoMaximo(objAviso.AnchoMaximo));
        }

        /// <summary>
        /// F8: si este alta es la copia del borrador recién guardado por F8, toma
        /// ese borrador como origen, calcula la raíz de su familia y selecciona la
        /// numeración vinculada al borrador cuando sigue vigente. El valor de F8
        /// se lee y se limpia una sola vez.
        /// </summary>
        private void PrepararCopiaDeBorrador(int intIdDocumento)
        {
            // The static F8 value is read and cleared at once, even when it belongs to another
            // document, so a stale value cannot affect a later form.
            int? intIdBorradorDeF8 = IngresarFacturasVenta.BorradorOrigenDelF8;
            IngresarFacturasVenta.BorradorOrigenDelF8 = null;
            // Only the document that F8 just saved is treated as a copy of a draft.
            if (!intIdBorradorDeF8.HasValue || intIdBorradorDeF8.Value != intIdDocumento)
                return;

            // Both fields are set before the database read, so if the read fails or finds no row,
            // the draft itself stays as the family root.
            _idBorradorOrigen = intIdDocumento;
            _idRaizBorradorOrigen = intIdDocumento;
            try
            {
                var objFilaB = new SqlServerFacturaVentaBorradorRepository()
                    .ObtenerEstadoReserva(intIdDocumento);
                // A missing row leaves the defaults in place and selects no numbering.
                if (objFilaB == null) return;
                // La raíz de la familia es el origen del borrador o el propio borrador.
                _idRaizBorradorOrigen = objFilaB.IdFacturaVentaOrigen ?? objFilaB.Id;

                // El vínculo del borrador (CorrelativoUnicoCarga) indica la numeración a seleccionar.
                if (!int.TryParse((objFilaB.CorrelativoUnicoCarga ?? "").Trim(),
                        NumberStyles.Integer, CultureInfo.InvariantCulture, out int intOrigenLista))
                    return;
                // An empty or non-numeric link value has already returned above; the combo must be
                // bound to a DataTable for the numbering to be found.
                var tablaNumeracion = ddlResolucion.DataSource as DataTable;
                if (tablaNumeracion == null)
                    return;
                foreach (DataRow objFilaNum in tablaNumeracion.Rows)
                {
                    // Ids are compared as invariant strings because the row's Id column is read as
                    // an object.
                    if (objFilaNum["Id"].ToString() != intOrigenLista.ToString(CultureInfo.InvariantCulture))
                        continue;
                    var objResolucion = new ResolucionFacturaVentaService().ObtenerPorId(intOrigenLista);
                    // An expired or exhausted numbering is not selected, so the form keeps the
                    // numbering it already had.
                    if (objResolucion == null || objResolucion.EstaVencida || objResolucion.EstaAgotada)
                        break;   // numeración vencida o agotada: queda la numeración normal
                    // Setting SelectedValue in code does not raise SelectionChangeCommitted, so
                    // the handler is called by hand to apply the rest of the selection logic.
                    ddlResolucion.SelectedValue = objFilaNum["Id"];
                    ddlResolucion_SelectionChangeCommitted(new object(), new EventArgs());
                    break;
                }
            }
            catch (Exception objEx)
            {
                // Errors are only logged; the origin and root fields set earlier stay in place.
                LogBradavel.Escribir("ERROR", "F8: no se pudo leer el borrador Id " + intIdDocumento + " al preparar su copia (vínculo con el origen directo): " + objEx);
            }
        }

        /// <summary>
        /// Disposes the designer's component container only on explicit disposal, then lets the
        /// base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
