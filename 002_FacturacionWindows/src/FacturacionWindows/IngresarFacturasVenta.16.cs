using ClosedXML.Excel;
using Dapper;
using FacturacionWindows.Forms;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Logica;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        /// <summary>
        /// Entrega el resultado cuando la copia trajo marca de devolución pero le gana un
        /// familiar suyo sin resolver: otro intento de la misma venta (suelta o recién pegada),
        /// como el que mandó este envío mismo si este ya no era el último. El estado del
        /// familiar lo escribe el envío de la otra fila (al terminar el envío, no en el
        /// instante), así que se pregunta en vivo y, si está sin respuesta, se espera un poco.
        /// </summary>
        private ResultadoErrorSoenac ResultadoCopiaConFamiliarSinResolver(int intIdCopia, string strNumeroCopia, int intIdFamiliar, int intIdRaiz, string strDocumentoReenvio)
        {
            // El borrador donde el operador pulsó la venta; en los mensajes se dice el número y
            // la hora del borrador, y del de la raíz queda guardado el Id en el papelito (en
            // Numero no cabe y truncarlo lo dejaría incompleto)
            Int32 intIdResolucionBorrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
            // The copy's date is only for the message. If the read fails, DateTime.MinValue is
            // passed and the draft is named by its number alone.
            ReservaFacturaVenta fraCopia = LeerFilaSinLanzar(intIdCopia, "fecha de la copia para el mensaje");
            String strBorradorCopia = "el borrador " + TextosConfirmacionNumero.NombrarBorrador(
                strNumeroCopia, fraCopia == null ? DateTime.MinValue : fraCopia.FechaInserto);

            // La fila con la que le chocó la copia: su estado da el desenlace y el aviso
            ReservaFacturaVenta fraFamiliar = LeerFilaSinLanzar(intIdFamiliar, "intento de la venta que frenó a la copia");
            // A familiar row that could not be read gives an empty state, which always leads to
            // the branch for a number not yet resolved.
            String strEstado = fraFamiliar == null
                ? "" : EstadoReservaFactura.Normalizar(fraFamiliar.EstadoNumeroReservado);
            // The note about the arbiter goes into the diary only when this send was a resend of a
            // document.
            String strNotaBitacora = strDocumentoReenvio == null
                ? "" : "La fila queda como la dejó el árbitro (O sin número)." + Environment.NewLine;
            String strDetalle;
            String strDiagnosticoBitacora;

            // Only P and L mean the rival already holds an accepted or under-review number. Any
            // other state goes to the waiting branch, including the empty string left when the
            // familiar row could not be read.
            if (strEstado == "P" || strEstado == "L")
            {
                // La que le gana a la copia puede no ser la fila que se leyó: se vuelve a buscar
                // con el criterio del F8 (la misma definición de "el intento en revisión") y,
                // si la apuntada dejó de ser esa pero la venta tiene otra fila así, se usa esa
                int intIdFilaRival = fraFamiliar.Id;
                Boolean blnEnP = strEstado == "P";
                Boolean blnAnuladaRival = fraFamiliar.Anulado;
                // Until the F8 criterion reconfirms the row, the retry flag starts from the
                // annulled flag of the row that was read. A successful reconfirmation replaces
                // every one of these values together.
                Boolean blnRepesable = fraFamiliar.Anulado;
                String strNumeroRival = "";
                String strDiagnosticoRival = null;
                try
                {
                    SqlServerFacturaVentaBorradorRepository repConsulta =
                        new SqlServerFacturaVentaBorradorRepository();
                    // The values the row read gave are overwritten only when the F8 query finds a
                    // row under review. A false result or an exception leaves them as they are,
                    // and a warning is logged.
                    if (BuscarFacturasVenta.FamiliarEnRevision(repConsulta, intIdCopia,
                            intIdResolucionBorrador, out Int32 intIdEnRevision, out Boolean blnEnPRival,
                            out Boolean blnAnuladaEnRevision, out Boolean blnRepesableEnRevision,
                            out String strEstadoEnRevision, out String strDiagnosticoEnRevision,
                            out _))
                    {
                        intIdFilaRival = intIdEnRevision;
                        blnEnP = blnEnPRival;
                        blnAnuladaRival = blnAnuladaEnRevision;
                        blnRepesable = blnRepesableEnRevision;
                        strNumeroRival = strEstadoEnRevision ?? "";
                        strDiagnosticoRival = strDiagnosticoEnRevision;
                    }
                    else
                    {
                        LogBradavel.Escribir("WARN", "F12: la fila Id " + fraFamiliar.Id
                            + " de la venta de la copia Id " + intIdCopia
                            + " ya no se reconfirma en P o en L en revisión con el criterio del F8;"
                            + " se usa lo leído (estado " + strEstado + ")");
                    }
                }
                catch (Exception exConsulta)
                {
                    LogBradavel.Escribir("WARN", "F12: no se pudo reconfirmar la fila Id " + fraFamiliar.Id
                        + " de la venta de la copia Id " + intIdCopia
                        + " con el criterio del F8; se usa lo leído (estado " + strEstado + "): " + exConsulta.Message);
                }
                // The diagnosis is rebuilt from the row that was read only when the F8 query did
                // not give one. The text says it could not be reconfirmed.
                if (strDiagnosticoRival == null)
                {
                    strDiagnosticoRival = "Otro intento de esta venta: borrador Id "
                        + fraFamiliar.Id.ToString(CultureInfo.InvariantCulture) + " ("
                        + (fraFamiliar.Numero ?? "").Trim() + ")" + (fraFamiliar.Anulado ? " ANULADO" : "")
                        + " | estado " + strEstado + " (no se pudo reconfirmar con el criterio del F8)" + Environment.NewLine
                        + DiagnosticoReserva.SoloDiagnostico(fraFamiliar.RespuestaSoenac);
                }
                // El mensaje nombra la fila con la que le gana
                ReservaFacturaVenta fraRival = intIdFilaRival == fraFamiliar.Id
                    ? fraFamiliar : LeerFilaSinLanzar(intIdFilaRival, "intento de la venta en revisión");
                String strOtroBorrador = "el borrador " + TextosConfirmacionNumero.NombrarBorrador(
                    fraRival == null ? null : fraRival.Numero,
                    fraRival == null ? DateTime.MinValue : fraRival.FechaInserto);
                String strSituacionRival = blnEnP
                    ? "está en P (aceptada en la DIAN, falta registrarla)"
                    : "está en L con su número" + (strNumeroRival.Length > 0 ? " " + strNumeroRival : "")
                        + " en revisión";
                LogBradavel.Escribir("WARN", "F12: la copia Id " + intIdCopia
                    + " NO recibe número ni se envía: la fila Id " + intIdFilaRival
                    + " de su venta (raíz Id " + intIdRaiz + ") " + strSituacionRival
                    + (blnRepesable ? ", ANULADA, sin repesca" : (blnAnuladaRival ? ", ANULADA" : "")));
                strDetalle = TextosConfirmacionNumero.F12CopiaConFamiliarSinResolver(
                    strOtroBorrador, blnAnuladaRival, blnEnP ? "P" : "L", false, 0, strNumeroRival, blnRepesable,
                    strBorradorCopia, _soloGuardarSinEnviar, strDocumentoReenvio);

                // La bitácora incluye la respuesta de la DIAN de la fila rival (diagnóstico)
                strDiagnosticoBitacora = strNotaBitacora
                    + TextosConfirmacionNumero.LineaIdFila(intIdCopia)
                    + ". No recibe número (fuente S) ni se envía: la fila Id " + intIdFilaRival + " de la misma venta"
                    + " (raíz Id " + intIdRaiz + ") " + strSituacionRival
                    + (blnRepesable ? ", ANULADA (sin repesca)" : (blnAnuladaRival ? ", ANULADA" : "")) + "."
                    + Environment.NewLine + Environment.NewLine
                    + strDiagnosticoRival;
            }
            else
            {
                // Sin respuesta aún (o sin número validado, código 98): la venta que le ganó
                // ofrece su número; se lee ese número (si ya no hay fila que lo ofrezca, el
                // de la fila leída) y en duda el operador decide al abrir la pantalla de nuevo
                CopiaDeBorrador copiaSinResolver = null;
                try
                {
                    SqlServerFacturaVentaBorradorRepository repConsulta =
                        new SqlServerFacturaVentaBorradorRepository();
                    copiaSinResolver = repConsulta.ObtenerCopiaConNumeroSinResolver(
                        intIdCopia, intIdResolucionBorrador);
                }
                catch (Exception exConsulta)
                {
                    LogBradavel.Escribir("WARN", "F12: no se pudo leer la copia con el número sin resolver"
                        + " de la venta de la copia Id " + intIdCopia
                        + "; se usa la fila Id " + intIdFamiliar + ": " + exConsulta.Message);
                }

                Int32 intIdFilaResolver = copiaSinResolver != null ? copiaSinResolver.Id : intIdFamiliar;
                // If the row to resolve is the same familiar row already read, it is reused
                // instead of read again. Any other Id is re-read without throwing and may come
                // back null.
                ReservaFacturaVenta fraResolver = fraFamiliar != null && fraFamiliar.Id == intIdFilaResolver
                    ? fraFamiliar : LeerFilaSinLanzar(intIdFilaResolver, "intento de la venta con el número sin resolver");
                // Every field prefers the live query result and falls back to the row that was
                // read. When neither exists, it falls back to null, DateTime.MinValue, false or 0,
                // so the message can still be built.
                String strNumeroResolver = copiaSinResolver != null ? copiaSinResolver.Numero : (fraResolver == null ? null : fraResolver.Numero);
                DateTime dtFechaResolver = copiaSinResolver != null ? copiaSinResolver.FechaInserto : (fraResolver == null ? DateTime.MinValue : fraResolver.FechaInserto);
                Boolean blnAnuladaResolver = copiaSinResolver != null ? copiaSinResolver.Anulado : (fraResolver != null && fraResolver.Anulado);
                String strEstadoResolver = EstadoReservaFactura.Normalizar(copiaSinResolver != null
                    ? copiaSinResolver.EstadoNumeroReservado : (fraResolver == null ? null : fraResolver.EstadoNumeroReservado));
                Int32? intNumeroResolver = copiaSinResolver != null ? copiaSinResolver.NumeroReservado : (fraResolver == null ? (Int32?)null : fraResolver.NumeroReservado);
                String strCodigoResolver = ((copiaSinResolver != null ? copiaSinResolver.StatusCode : (fraResolver == null ? null : fraResolver.StatusCode)) ?? "").Trim();
                String strDiagnosticoResolver = copiaSinResolver != null
                    ? copiaSinResolver.Diagnostico ?? ""
                    : DiagnosticoReserva.SoloDiagnostico(fraResolver == null ? null : fraResolver.RespuestaSoenac);
                // An 'en proceso' class in the diagnosis or a status code of 98 both count as
                // still in validation, so either one is enough to tell the operator to wait
                // instead of deciding.
                Boolean blnEnValidacionResolver = DiagnosticoReserva.LeerClase(strDiagnosticoResolver) == ClaseFallaEnvio.EnProceso
                    || strCodigoResolver == "98";
                // This is integer division of the minutes since the row was inserted, so the
                // result is a whole count of pause periods, rounded down. Any elapsed time shorter
                // than one period gives 0.
                Int32 intMinutosPausaResolver = (copiaSinResolver != null
                    ? copiaSinResolver.MinutosDesdeInserto : (fraResolver == null ? 0 : fraResolver.MinutosDesdeInserto))
                    / MINUTOS_PAUSA_EN_DUDA;
                Int32 intCorrelativoResolver = 0;
                // The row's CorrelativoUnicoCarga is parsed with the invariant culture. If it is
                // blank or not a number, the prefix is built with the flag set to false instead of
                // failing.
                Boolean blnCorrelativoResolver = fraResolver != null && Int32.TryParse(
                    (fraResolver.CorrelativoUnicoCarga ?? "").Trim(), NumberStyles.Integer,
                    CultureInfo.InvariantCulture, out intCorrelativoResolver);
                // With no reserved number, a readable placeholder goes into the log and the diary,
                // so they never show an empty number.
                String strNumeroConPrefijo = intNumeroResolver.HasValue
                    ? BuscarFacturasVenta.PrefijoDeLaNumeracion(intCorrelativoResolver, blnCorrelativoResolver)
                        + intNumeroResolver.Value.ToString(CultureInfo.InvariantCulture)
                    : "(sin número legible)";

                LogBradavel.Escribir("WARN", "F12: la copia Id " + intIdCopia + " NO recibe número ni se"
                    + " envía: la fila Id " + intIdFilaResolver + " de su venta (raíz Id " + intIdRaiz
                    + ") tiene el número " + strNumeroConPrefijo + " sin resolver (estado " + strEstadoResolver
                    + (blnEnValidacionResolver ? ", en validación" : "")
                    + (blnAnuladaResolver ? ", anulada" : "") + ")");
                strDetalle = TextosConfirmacionNumero.F12CopiaConFamiliarSinResolver(
                    "el borrador " + TextosConfirmacionNumero.NombrarBorrador(strNumeroResolver, dtFechaResolver), blnAnuladaResolver,
                    strEstadoResolver, blnEnValidacionResolver, intMinutosPausaResolver,
                    "", false, strBorradorCopia, _soloGuardarSinEnviar, strDocumentoReenvio);
                strDiagnosticoBitacora = strNotaBitacora
                    + TextosConfirmacionNumero.LineaIdFila(intIdCopia)
                    + ". No recibe número (fuente S) ni se envía: la fila Id " + intIdFilaResolver
                    + " de la misma venta (raíz Id " + intIdRaiz + ") tiene el número " + strNumeroConPrefijo
                    + " en estado " + strEstadoResolver + (blnAnuladaResolver ? ", anulada" : "") + "."
                    + Environment.NewLine + Environment.NewLine
                    + strDiagnosticoResolver;
            }

            // Both branches end the same way. The copy waits with no number, and printing is not
            // recommended because nothing was issued.
            ResultadoErrorSoenac objResultado = ResultadoErrorSoenac.Error(strDetalle, strDiagnosticoBitacora, recomendarImprimir: false);
            objResultado.Titulo = "Venta pendiente de confirmar";
            objResultado.Desenlace = DesenlaceNumero.CopiaEnEspera;
            return objResultado;
        }

        /// <summary>
        /// La venta de esta factura ya está facturada (el blooqueo la promovió el renovador
        /// de las vencidas o el anulado fue promovido por el propio F11 o el blooqueo),
        /// así que su borrador no se envía, se suelta y se descarta.
        /// </summary>
        private ResultadoErrorSoenac ResultadoCopiaConOrigenFacturado(int intIdCopia, string strNumeroCopia, int intIdOrigen, bool blnReenvio)
        {
            // El numero que tiene el origen ahora (el de su Id leido antes es del momento en que se cargo la copia)
            String strNumeroOrigen = "";
            // The origin is read again because its number may have changed since the copy was
            // loaded. A failed read leaves the number empty and the discard goes ahead anyway.
            try
            {
                SqlServerFacturaVentaBorradorRepository repConsulta =
                    new SqlServerFacturaVentaBorradorRepository();
                ReservaFacturaVenta feaOrigenAhora = repConsulta.ObtenerEstadoReserva(intIdOrigen);
                if (feaOrigenAhora != null) strNumeroOrigen = feaOrigenAhora.Numero ?? "";
            }
            catch (Exception exConsulta)
            {
                LogBradavel.Escribir("WARN", "F12: no se pudo leer el origen Id " + intIdOrigen
                    + " de la copia Id " + intIdCopia + ": " + exConsulta.Message);
            }

            Int32 intIdResolucionBorrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);

            // La tarjeta y el papelito avisan del documento ya enviado y de los vales por
            // restituir sin confundirlo con un descuento entrante.
            List<ValeDeFactura> lstVales = new List<ValeDeFactura>();
            String strAvisoCopia;
            // The actor starts as the origin and changes only when the note of an earlier discard
            // names another row.
            Int32 intIdActor = intIdOrigen;
            try
            {
                SqlServerFacturaVentaBorradorRepository repSoltar =
                    new SqlServerFacturaVentaBorradorRepository();
                // The root Id is the one kept in _idRaizBorradorOrigen. When that is null, the
                // origin itself is treated as the root.
                if (repSoltar.DescartarCopia(intIdResolucionBorrador, intIdCopia, intIdOrigen,
                        strNumeroOrigen,
                        _idRaizBorradorOrigen ?? intIdOrigen))
                {
                    // Los vales se drenaron al descartar (el aviso posterior los ofrece)
                    lstVales = repSoltar.ObtenerValesDeLaFactura(intIdCopia);
                    // Vouchers are tagged with the copy's Id, so the later notice offers them as
                    // belonging to this draft and not to the row that invoiced.
                    foreach (ValeDeFactura valFila in lstVales) valFila.IdFactura = intIdCopia;
                    strAvisoCopia = "La copia quedó descartada (F)"
                        + (lstVales.Count > 0 ? "; vales por restituir a mano: " + lstVales.Count : "") + ".";
                }
                else
                {
                    // Nada promovido: o la copia ya estaba descartada con su marca (otra salida que
                    // corrió antes) o sigue en borrador y otra salida la está procesando en este
                    // instante. En la primera el candidato es el actor que ya la promovió (leido del
                    // papelito que dejó el descarte), para no poner el actor a revision en vano.
                    ReservaFacturaVenta feaRelectura = LeerFilaSinLanzar(intIdCopia, "tras 0 filas al descartar la copia");
                    if (feaRelectura != null
                        && feaRelectura.IdResolucion == intIdResolucionBorrador
                        && EstadoReservaFactura.Normalizar(feaRelectura.EstadoNumeroReservado) == "F"
                        && DiagnosticoReserva.LeerCopiaDescartada(feaRelectura.RespuestaSoenac, out Int32 intIdActorPapelito, out String strNumeroActorPapelito))
                    {
                        intIdActor = intIdActorPapelito;
                        ReservaFacturaVenta feaActor = LeerFilaSinLanzar(intIdActorPapelito, "fila que facturó la venta de la copia");
                        // The actor's current number takes priority. The number written in the
                        // note is used only when the actor row cannot be read or has no number.
                        strNumeroOrigen = feaActor != null && !String.IsNullOrEmpty(feaActor.Numero) ? feaActor.Numero : strNumeroActorPapelito;
                        lstVales = repSoltar.ObtenerValesDeLaFactura(intIdCopia);
                        foreach (ValeDeFactura valFila in lstVales) valFila.IdFactura = intIdCopia;
                        strAvisoCopia = "La copia ya estaba descartada (F) por la promoción de la fila Id "
                            + intIdActorPapelito + " (" + strNumeroOrigen + ")"
                            + (lstVales.Count > 0 ? "; vales por restituir a mano: " + lstVales.Count : "") + ".";
                    }
                    else
                    {
                        // The copy could not be discarded: no vouchers are listed and the notice
                        // reports the re-read state so someone can check by hand.
                        strAvisoCopia = "La copia NO se pudo marcar como descartada (estado releído: "
                            + (feaRelectura == null ? "no se pudo leer" : EstadoReservaFactura.Normalizar(feaRelectura.EstadoNumeroReservado)) + ").";
                    }
                }
            }
            catch (Exception exDescartar)
            {
                strAvisoCopia = "La copia NO se pudo marcar como descartada: " + exDescartar.Message;
                LogBradavel.Escribir("ERROR", "F12: no se pudo descartar la copia Id " + intIdCopia
                    + " (origen o raíz Id " + intIdOrigen + "): " + exDescartar);
            }

            // Quién la facturó: si la copia ya estaba descartada con su papelito, el candidato
            // es el actor que la promovió; si no, el origen. Solo cuenta como facturada si esa
            // fila ya no está en borrador.
            ReservaFacturaVenta feaCandidataPromovida = LeerFilaSinLanzar(intIdActor, "fila que facturó la venta de la copia");
            // The sale counts as invoiced only when the candidate row was read and is no longer in
            // the draft resolution. A null read counts as not invoiced.
            Boolean blnOrigenYaFacturado = feaCandidataPromovida != null
                && !(feaCandidataPromovida.IdResolucion == intIdResolucionBorrador);
            // PENDIENTE distingue "ya guardada" (el cliente ya tiene su factura, falta el envío)
            // de "facturada"; la venta es la misma, así que la tarjeta nombra cada una con su palabra.
            Boolean blnOrigenPendiente = blnOrigenYaFacturado
                && !feaCandidataPromovida.Anulado
                && (feaCandidataPromovida.StatusCode ?? "").Trim() == "PENDIENTE"
                && !String.IsNullOrWhiteSpace(strNumeroOrigen);
            // When the actor is not the origin, the text explains that the copy had already been
            // discarded by another row's promotion.
            String strOrigenes = blnOrigenYaFacturado
                ? "su venta ya quedó facturada por la fila Id " + intIdActor + " (" + strNumeroOrigen + ")"
                    + (blnOrigenPendiente ? " (PENDIENTE de envío)" : "")
                    + (intIdActor != intIdOrigen
                        ? "; la copia ya estaba descartada (F), por eso no recibe número"
                        : "")
                : "no se pudo establecer qué fila facturó la venta (origen o raíz Id " + intIdOrigen
                    + "; fila candidata Id " + intIdActor + ": "
                    + (feaCandidataPromovida == null ? "no se pudo leer" : "sigue en borrador") + ")";
            LogBradavel.Escribir("WARN", "F12: la copia Id " + intIdCopia + " NO se envía: "
                + strOrigenes + ". " + strAvisoCopia);

            // La tarjeta no insiste en imprimir.
            ReservaFacturaVenta feaRelecturaCopia = LeerFilaSinLanzar(intIdCopia, "fecha de la copia para el mensaje");
            String strBorradorCopiaObs = "el borrador " + TextosConfirmacionNumero.NombrarBorrador(
                strNumeroCopia, feaRelecturaCopia == null ? DateTime.MinValue : feaRelecturaCopia.FechaInserto);
            ResultadoErrorSoenac objResultado = ResultadoErrorSoenac.Error(
                blnOrigenYaFacturado
                    ? TextosConfirmacionNumero.F12OrigenYaFacturado(
                        strNumeroOrigen, blnOrigenPendiente, strBorradorCopiaObs, blnReenvio, true,
                        PromocionBorradorService.ResumenFactura(intIdActor, strNumeroOrigen))
                    : TextosConfirmacionNumero.F12CopiaDescartada("", null, strNumeroCopia,
                        feaRelecturaCopia == null ? DateTime.MinValue : feaRelecturaCopia.FechaInserto, ""),
                TextosConfirmacionNumero.LineaIdFila(intIdCopia) + "." + Environment.NewLine
                    + "La copia Id " + intIdCopia + " no recibe número (fuente P) y no se envía: "
                    + strOrigenes + ". " + strAvisoCopia,
                recomendarImprimir: false);
            // The title follows the pending flag, so a saved sale that has not been sent yet is
            // not called invoiced.
            objResultado.Titulo = blnOrigenPendiente ? "Venta ya guardada" : "Venta ya facturada";
            objResultado.Desenlace = DesenlaceNumero.CopiaDescartada;
            // Cuerpo largo: la tarjeta más ancha en esta rama.
            if (blnOrigenYaFacturado) objResultado.AnchoMaximo = 700;
            // The voucher notice is added even when the list is empty. It uses the technical
            // detail just built.
            AgregarAviso(objResultado,
                AvisoPosterior.DeVales(lstVales, objResultado.DetalleTecnico));
            return objResultado;
        }

        /// <summary>
        /// Pone el detalle sobre su forma (frase visible y DetalleTecnico indentado detrás de la
        /// división), arma la tarjeta del desenlace y le sube la tarjeta de vales, sea por la
        /// regla 90, por el resultado genérico o como sea que se haya terminado de arbitrar.
        /// </summary>
        private ResultadoErrorSoenac ArbitrarRegla90(int intIdFactura, string strPrefijo,
            string strNumero, RespuestaSoenacModel objRespuesta,
            ResultadoErrorSoenac objErrorEnvio, String strDiagnosticoTipado)
        {
            // The number must be a decimal string. Convert.ToInt32 throws FormatException on other
            // text and returns 0 for null.
            Int32 intNumero = Convert.ToInt32(strNumero, CultureInfo.InvariantCulture);

            // La resolución se lee del papelito de la venta; si no se puede leer, se usa la
            // que está elegida en la pantalla
            ReservaFacturaVenta feaPapelito = LeerFilaSinLanzar(intIdFactura, "antes del arbitraje de la regla 90");
            // The screen's selected resolution is used only when the note cannot be read or its
            // correlative is not an integer, so a row loaded under another resolution keeps its
            // own.
            if (feaPapelito == null || !Int32.TryParse((feaPapelito.CorrelativoUnicoCarga ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out Int32 intIdResolucionFila))
                intIdResolucionFila = Convert.ToInt32(ddlResolucion.SelectedValue);

            ResultadoArbitrajeRegla90 objArbitraje = new ArbitroRegla90Service().Arbitrar(this, intIdFactura,
                intIdResolucionFila, strPrefijo, intNumero, objRespuesta, _regla90YaReenviada, false);

            // El detalle de los avisos posteriores reitera la respuesta de la DIAN y el arbitraje,
            // salvo el del correo al cliente no enviado, que lleva el suyo
            String strDetalleAviso = (objErrorEnvio == null ? "" : objErrorEnvio.DetalleTecnico ?? "")
                + (String.IsNullOrEmpty(strDiagnosticoTipado) ? "" : Environment.NewLine + Environment.NewLine + strDiagnosticoTipado)
                + Environment.NewLine + Environment.NewLine + objArbitraje.DetalleTecnico();
            // The notice about the customer email that was not sent keeps its own detail, so this
            // loop and the next one skip it by its exact title.
            foreach (AvisoPosterior avi in objArbitraje.AvisosAntesDelReintento)
                if (avi.Titulo != "Correo al cliente no enviado") avi.DetalleTecnico = strDetalleAviso;
            foreach (AvisoPosterior avi in objArbitraje.AvisosPosteriores)
                if (avi.Titulo != "Correo al cliente no enviado") avi.DetalleTecnico = strDetalleAviso;

            // Los avisos de antes del reintento se muestran ya, antes de la tarjeta del
            // desenlace nuevo; los posteriores van con el resultado.
            foreach (AvisoPosterior avisoTimbre in objArbitraje.AvisosAntesDelReintento)
                MostrarAvisoPosterior(this, avisoTimbre);

            // The row is re-read after arbitration because the retry may have changed its number.
            // A failed read gives an empty number and DateTime.MinValue.
            ReservaFacturaVenta feaTrasReintento = LeerFilaSinLanzar(intIdFactura, "tras el arbitraje de la regla 90");
            String strNumeroTrasReintento = feaTrasReintento == null ? "" : feaTrasReintento.Numero;
            DateTime dtFechaTrasReintento = feaTrasReintento == null ? DateTime.MinValue : feaTrasReintento.FechaInserto;
            ResultadoErrorSoenac objResultado;
            // El documento con el prefijo de la resolución, para que el operador busque con el
            // número de su pantalla
            String strDocumento = objArbitraje.Documento;

            switch (objArbitraje.Desenlace)
            {
                case DesenlaceRegla90.VentaNuevaAceptada:
                    // La DIAN lo recibió y el repositorio confirmó la escritura con el número
                    // nuevo: mensaje de éxito, con la nota de que la respuesta del envío se perdió
                    objResultado = ResultadoErrorSoenac.Ok();
                    objResultado.Desenlace = DesenlaceNumero.Promovido;
                    objResultado.FraseExito = "\n\nLa DIAN sí había recibido el documento aunque la respuesta del envío se perdió.";
                    objResultado.DetalleTecnico = strDetalleAviso;
                    if (objArbitraje.Promocion != null && objArbitraje.Promocion.Advertencias.Count > 0)
                        objResultado.AdvertenciaPosterior = "El documento " + strDocumento + " quedó aceptado"
                            + " y registrado, pero no se pudo completar todo el proceso posterior.";
                    // El flag del promotor toca cualquier fila de la familia; acá solo cuenta si la
                    // promovida es esta misma venta.
                    objResultado.CorreoEnviado = objArbitraje.Promocion != null
                        && objArbitraje.Promocion.IdFactura == intIdFactura
                        && objArbitraje.Promocion.CorreoEnviado;
                    if (objArbitraje.Promocion != null && objArbitraje.Promocion.IdFactura == intIdFactura
                        && objArbitraje.Promocion.CorreoNoEnviado != null)
                    {
                        objResultado.CorreoNoEnviado = true;
                        AgregarAviso(objResultado, AvisoPosterior.DeCorreoNoEnviado(strDocumento, null,
                            intIdFactura, objArbitraje.Promocion.CorreoNoEnviado, false));
                    }
                    break;

                case DesenlaceRegla90.CopiaDescartada:
                    // The owner's number is used only when the arbitration identified the invoiced
                    // row. Otherwise the message gets an empty string and no summary.
                    String strNumeroPromotor = objArbitraje.IdFilaFacturada.HasValue
                        ? objArbitraje.NumeroFacturaDueno : "";
                    objResultado = ResultadoErrorSoenac.Error(
                        TextosConfirmacionNumero.F12CopiaDescartada(strNumeroPromotor, objArbitraje.IdFilaFacturada, strNumeroTrasReintento,
                            dtFechaTrasReintento, objArbitraje.IdFilaFacturada.HasValue
                                ? PromocionBorradorService.ResumenFactura(objArbitraje.IdFilaFacturada.Value, strNumeroPromotor) : "")
                        + FraseNovedadesDePromocion(objArbitraje), strDetalleAviso,
                        TienePromocionConNovedades(objArbitraje));
                    objResultado.Titulo = "Venta ya facturada";
                    objResultado.Desenlace = DesenlaceNumero.CopiaDescartada;
                    break;

                case DesenlaceRegla90.CopiaPendiente:
                    // An owner invoice number takes priority over the duplicate check and the
                    // generic pending case. The order of these three checks decides which message
                    // wins.
                    if (!String.IsNullOrEmpty(objArbitraje.NumeroFacturaDueno))
                    {
                        // La otra fila de la cadena está facturada: no se llama "tu borrador
                        // anterior" (puede ser otra factura)
                        objResultado = ResultadoErrorSoenac.Error(
                            TextosConfirmacionNumero.F12CopiaNoCerrada(objArbitraje.NumeroFacturaDueno,
                                strNumeroTrasReintento, dtFechaTrasReintento,
                                objArbitraje.IdFilaFacturada.HasValue
                                    ? PromocionBorradorService.ResumenFactura(objArbitraje.IdFilaFacturada.Value, objArbitraje.NumeroFacturaDueno) : "",
                                TienePromocionConNovedades(objArbitraje)), strDetalleAviso);
                        objResultado.Titulo = "Venta ya facturada";
                    }
                    else if (EsCopiaFacturadaSinFila(objArbitraje))
                    {
                        objResultado = ResultadoErrorSoenac.Error(
                            TextosConfirmacionNumero.F12CopiaVentaDuplicada(strDocumento,
                                objArbitraje.NumeroBorradorDueno, objArbitraje.FechaDueno,
                                strNumeroTrasReintento, dtFechaTrasReintento), strDetalleAviso);
                        objResultado.Titulo = "Venta duplicada";
                    }
                    else
                    {
                        // Solo se nombra el borrador del dueño si es el mismo intento anterior
                        // de esta venta
                        Boolean duenoEsDelReintento = objArbitraje.IdDueno.HasValue
                            && objArbitraje.IdDueno.Value == objArbitraje.RaizVentaNueva;
                        objResultado = ResultadoErrorSoenac.Error(
                            TextosConfirmacionNumero.F12CopiaPendiente(strDocumento,
                                duenoEsDelReintento ? (objArbitraje.NumeroBorradorDueno ?? "") : null,
                                duenoEsDelReintento ? objArbitraje.FechaDueno : DateTime.MinValue,
                                strNumeroTrasReintento, dtFechaTrasReintento,
                                MotivoRegla90EnPalabras(objArbitraje)) + FraseNovedadesDePromocion(objArbitraje),
                            TextosConfirmacionNumero.LineaIdFila(intIdFactura) + " | "
                                + TextosConfirmacionNumero.LineaIdFila(
                                    "del intento anterior", objArbitraje.RaizVentaNueva) + Environment.NewLine + Environment.NewLine
                                + strDetalleAviso);
                        objResultado.Titulo = "Venta pendiente de confirmar";
                    }
                    objResultado.Desenlace = DesenlaceNumero.CopiaPendiente;
                    break;

                case DesenlaceRegla90.CopiaDeAnulado:
                    objResultado = ResultadoErrorSoenac.Error(
                        TextosConfirmacionNumero.AceptadoDeBorradorAnulado(strDocumento,
                            objArbitraje.NumeroBorradorDueno, objArbitraje.IdDueno ?? 0, objArbitraje.FechaDueno)
                            + TextosConfirmacionNumero.F12CopiaQuedaPendiente(strNumeroTrasReintento, dtFechaTrasReintento),
                        strDetalleAviso);
                    // La venta es un borrador anulado: el operador debe revisar el resultado
                    objResultado.Titulo = "Venta duplicada";
                    objResultado.Desenlace = DesenlaceNumero.CopiaPendiente;
                    break;

                case DesenlaceRegla90.CerradaPorOtraFila:
                    objResultado = ResultadoErrorSoenac.Error(
                        TextosConfirmacionNumero.F12CerradaPorOtraFila(strDocumento,
                            strNumeroTrasReintento, dtFechaTrasReintento), strDetalleAviso);
                    objResultado.Titulo = "Número tomado por otra venta";
                    objResultado.Desenlace = DesenlaceNumero.Ocupado;
                    break;

                case DesenlaceRegla90.VentaNuevaDuplicada:
                    objResultado = ResultadoErrorSoenac.Error(
                        TextosConfirmacionNumero.F12VentaNuevaDuplicada(strDocumento,
                            objArbitraje.NumeroFacturaDueno, strNumeroTrasReintento, intIdFactura, dtFechaTrasReintento),
                        strDetalleAviso);
                    objResultado.Titulo = "Venta duplicada";
                    objResultado.Desenlace = DesenlaceNumero.Ocupado;
                    break;

                case DesenlaceRegla90.VentaNuevaSinRegistrar:
                    objResultado = ResultadoErrorSoenac.Error(
                        EsCopiaEnVuelo(objArbitraje)
                            ? TextosConfirmacionNumero.F12VentaNuevaSinRegistrarPorCopiaEnVuelo(strDocumento,
                                strNumeroTrasReintento, intIdFactura, dtFechaTrasReintento,
                                objArbitraje.Promocion.IdCopiaEnVuelo)
                            : TextosConfirmacionNumero.F12VentaNuevaSinRegistrar(strDocumento,
                                strNumeroTrasReintento, intIdFactura, dtFechaTrasReintento,
                                MotivoRegla90EnPalabras(objArbitraje),
                                objArbitraje.Promocion == null ? null : objArbitraje.Promocion.Motivo),
                        strDetalleAviso);
                    objResultado.Titulo = "Documento aceptado sin registrar";
                    objResultado.Desenlace = DesenlaceNumero.EnDuda;
                    break;

                case DesenlaceRegla90.ReintentarConOtroNumero:
                    // Only the outcome value changes here. The text is the original send error, or
                    // empty when there was none.
                    objResultado = ResultadoErrorSoenac.Error(
                        objErrorEnvio == null ? "" : objErrorEnvio.MensajeUsuario, strDetalleAviso);
                    objResultado.Desenlace = DesenlaceNumero.ReintentarConOtroNumero;
                    break;

                case DesenlaceRegla90.Ocupado:
                    // Respuesta doble del reintento: el número lo gana de nuevo otra venta, o la
                    // DIAN habla de un documento ajeno que no se pudo leer aunque nadie confirmara
                    // su venta. El mensaje no nombra a ningún borrador y dice la hora de esta
                    if (objArbitraje.OcupadoSinConcluir)
                    {
                        objResultado = ResultadoErrorSoenac.Error(
                            TextosConfirmacionNumero.F12OcupadoSinConcluir(strDocumento,
                                strNumeroTrasReintento, intIdFactura, dtFechaTrasReintento,
                                MotivoRegla90EnPalabras(objArbitraje), _regla90YaReenviada), strDetalleAviso);
                        objResultado.Titulo = "Número sin confirmar en la DIAN";
                    }
                    else
                    {
                        objResultado = ResultadoErrorSoenac.Error(
                            _regla90YaReenviada
                                ? TextosConfirmacionNumero.F12OcupadoTrasReintento(strDocumento,
                                    strNumeroTrasReintento, intIdFactura, dtFechaTrasReintento)
                                : TextosConfirmacionNumero.F12Ocupado(new ResultadoConfirmacionNumero
                                {
                                    Documento = strDocumento,
                                    NumeroBorrador = strNumeroTrasReintento,
                                    IdBorrador = intIdFactura,
                                    FechaBorrador = dtFechaTrasReintento
                                }), strDetalleAviso);
                        objResultado.Titulo = "Número en conflicto en la DIAN";
                    }
                    objResultado.Desenlace = DesenlaceNumero.Ocupado;
                    break;

                case DesenlaceRegla90.EnProceso:
                    // Mensaje propio para el operador (su venta, su número, su Id) con la aclaración
                    // de si la validación es de este envío o de otra venta que pide ese número a la vez
                    objResultado = ResultadoErrorSoenac.Error(
                        objArbitraje.EnValidacionDeEsteEnvio
                            ? TextosConfirmacionNumero.F12Regla90EnValidacionDeEstaVenta(strDocumento,
                                strNumeroTrasReintento, dtFechaTrasReintento)
                            : TextosConfirmacionNumero.F12Regla90EnProceso(strDocumento,
                                strNumeroTrasReintento, intIdFactura, dtFechaTrasReintento), strDetalleAviso,
                        recomendarImprimir: false);
                    objResultado.Titulo = "Documento en validación en la DIAN";
                    objResultado.EsInformativo = true;
                    objResultado.Desenlace = DesenlaceNumero.EnProceso;
                    break;

                default:
                    // Cualquier respuesta inesperada: en duda. El operador pregunta al cliente si
                    // le llegó la factura; si le llegó, toca registrarla en vez de reintentar
                    if (objArbitraje.SinRespuestaAntesDeSoltar || objArbitraje.PendienteDeEsteEnvioAntesDeSoltar)
                    {
                        // El reintento se quedó sin respuesta o quedó pendiente de este envío;
                        // la revisión es la misma manual
                        objResultado = ResultadoErrorSoenac.Error(
                            TextosConfirmacionNumero.F12Regla90SinConfirmarAntesDeReenviar(strDocumento,
                                strNumeroTrasReintento, dtFechaTrasReintento, objArbitraje.UltimaRespuesta,
                                objArbitraje.PendienteDeEsteEnvioAntesDeSoltar), strDetalleAviso);
                        objResultado.Titulo = "Envío sin confirmar";
                        objResultado.Desenlace = DesenlaceNumero.EnDuda;
                    }
                    else
                    {
                        objResultado = ResultadoErrorSoenac.Error(
                            TextosConfirmacionNumero.F12EnDuda(objErrorEnvio == null ? "" : objErrorEnvio.MensajeUsuario,
                                new ResultadoConfirmacionNumero
                                {
                                    Documento = strDocumento,
                                    NumeroBorrador = strNumeroTrasReintento,
                                    IdBorrador = intIdFactura,
                                    FechaBorrador = dtFechaTrasReintento,
                                    Clase = ClaseFallaEnvio.NumeroYaProcesado,
                                    Motivo = objArbitraje.Motivo
                                }, true, ClaseFallaEnvio.Desconocida, 0, false), strDetalleAviso);
                        objResultado.Titulo = "Envío sin confirmar";
                        objResultado.Desenlace = DesenlaceNumero.EnDuda;
                    }
                    break;
            }

            // Los vales por restituir de las filas del arbitraje y de la promoción se ofrecen
            // al final, en un solo aviso.
            AgregarAviso(objResultado, AvisoPosterior.DeVales(
                UnirVales(objArbitraje.ValesPorRestituir,
                    objArbitraje.Promocion == null ? null : objArbitraje.Promocion.ValesPorRestituir),
                strDetalleAviso));
            // Notices that come after the retry are appended after the voucher notice, so they
            // follow it.
            objResultado.AvisosPosteriores.AddRange(objArbitraje.AvisosPosteriores);
            return objResultado;
        }

        /// <summary>
        /// La regla 90 en un lenguaje para el operador, a partir de lo que el árbitro sabe ya
        /// clasificado; el detalle técnico (los Id de bitácora) queda en el papelito.
        /// </summary>
        private static string MotivoRegla90EnPalabras(ResultadoArbitrajeRegla90 objArbitraje)
        {
            // This is an ordinal, case-sensitive search of the whole log. Any occurrence of
            // "Error" switches the phrase to say an error happened.
            Boolean blnError = objArbitraje.Bitacora.ToString().IndexOf("Error", StringComparison.Ordinal) >= 0;
            // The checks are in priority order and the first match wins. An owner in flight comes
            // before a failed promotion, which comes before the last response.
            if (objArbitraje.DuenoEnVuelo)
                return "el intento anterior se está enviando desde otra caja";
            // The promotion reason is used only when a promotion was attempted and did not happen.
            if (objArbitraje.Promocion != null && !objArbitraje.Promocion.Promovido)
                // Los motivos en una sola fuente (TextosConfirmacionNumero)
                return TextosConfirmacionNumero.MotivoPromocionEnPalabras(
                    objArbitraje.Promocion.Motivo, objArbitraje.Promocion.IdCopiaEnVuelo);
            ResultadoLogs objUltima = objArbitraje.UltimaRespuesta;
            if (objUltima != null && objUltima.Estado == EstadoLogs.AceptadoPropio)
                return blnError ? "ocurrió un error al registrarla"
                    : "otra caja estaba trabajando con esta venta o con su número";
            // A document accepted for someone else is explained as the previous attempt only when
            // it can be compared and the owner belongs to the same family.
            if (objUltima != null && objUltima.Estado == EstadoLogs.AceptadoAjeno
                    && !objUltima.AceptadoNoComparable && objArbitraje.DuenoDeLaMismaFamilia)
                return blnError ? "ocurrió un error al registrar el intento anterior"
                    : "la DIAN tiene el documento del intento anterior, pero Bradavel no pudo registrarlo ahora";
            // With no last response and no error, the result is an empty string, so the caller
            // gets no reason text.
            return objUltima != null
                ? TextosConfirmacionNumero.MotivoLogsEnPalabras(objUltima)
                : (blnError ? "ocurrió un error al confirmar" : "");
        }

        /// <summary>
        /// La promoción no se hizo porque una copia de la venta sigue en vuelo: la tarjeta
        /// dice lo de siempre y agrega que es por el intento que otra caja sigue enviando.
        /// </summary>
        private static Boolean EsCopiaEnVuelo(ResultadoArbitrajeRegla90 objArbitraje)
            => objArbitraje.Promocion != null && !objArbitraje.Promocion.Promovido
                && objArbitraje.Promocion.Motivo == "COPIA_EN_VUELO";

        /// <summary>
        /// La promoción no se hizo porque la copia ya estaba facturada y no se conoce el número
        /// de la factura del dueño: la tarjeta la trata como venta duplicada.
        /// </summary>
        private static Boolean EsCopiaFacturadaSinFila(ResultadoArbitrajeRegla90 objArbitraje)
            => objArbitraje.Promocion != null && !objArbitraje.Promocion.Promovido
                && objArbitraje.Promocion.Motivo == "COPIA_FACTURADA"
                && String.IsNullOrEmpty(objArbitraje.NumeroFacturaDueno);

    }
}
