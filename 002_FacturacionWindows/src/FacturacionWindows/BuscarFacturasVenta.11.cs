/*
 * Decides whether F8 may reuse a sale draft by checking the draft's copies and the other attempts
 * of the same sale against their number reservations, and tells the user and the log why when it
 * may not. GuardasDeCopiasAntesDeReutilizar runs the checks in a fixed order: a copy holding an
 * unresolved number, then another attempt in P or in L under review (FamiliarEnRevision, which
 * inspects the free-numbers row through LibreEnRevisionParaF8), then copies left in O without
 * concluding (CopiaOcupadaSinConcluir). The first check that matches shows its message and stops
 * reuse. HayCopiasParaLasGuardas asks the same questions without showing anything. The remaining
 * helpers build document names with the numbering prefix, name the invoice that already holds a
 * number, and show result, error and yes/no dialogs on this form, all reading through the
 * repository they are given.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using FacturacionWindows.Repositories;
using FacturacionWindows.Models;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;
using FacturacionWindows.Formularios;

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        /// <summary>
        /// Guardas de F8 antes de reutilizar un borrador: copias con número sin resolver, otros intentos de la venta en revisión y copias en O sin concluir. Devuelve false si no se puede reutilizar.
        /// </summary>
        private bool GuardasDeCopiasAntesDeReutilizar(int intIdFactura, int intIdResolucionBorrador, SqlServerFacturaVentaBorradorRepository objRepositorio, ref int? intOrigenParaVincular, int? intIdYaNombrada, bool blnOmitirDescartadas, out bool blnMostroMensaje)
        {
            // Starts false and is set to true on every path below that returns false. A caller
            // therefore sees false here only together with a true result, unless a repository call
            // throws first.
            blnMostroMensaje = false;

            // Una copia marcada está reservada o registrada; no se puede tomar.
            var objCopiaMarcada = objRepositorio.ObtenerCopiaConNumeroSinResolver(intIdFactura, intIdResolucionBorrador);
            // This is the first guard, and it returns before the family is examined. A copy in
            // this state blocks reuse whatever the other attempts look like.
            if (objCopiaMarcada != null)
            {
                // When the copy has no reserved number, the log prints "?" instead. The state goes
                // through the same normalization used everywhere else in this file.
                LogBradavel.Escribir("INFO", "F8: el borrador Id " + intIdFactura + " no se reutiliza: su copia Id " + objCopiaMarcada.Id + " tiene el número " + (objCopiaMarcada.NumeroReservado.HasValue ? objCopiaMarcada.NumeroReservado.Value.ToString(CultureInfo.InvariantCulture) : "?") + " en estado " + EstadoReservaFactura.Normalizar(objCopiaMarcada.EstadoNumeroReservado) + (objCopiaMarcada.Anulado ? " (anulada)" : ""));
                blnMostroMensaje = true;
                FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo("Reutilizar")
                    .ConMensaje(TextosConfirmacionNumero.F8CopiaSinResolver(intIdFactura, objCopiaMarcada))
                    .ComoError()
                    .ConDetalleTecnico(TextosConfirmacionNumero.LineaIdFila(intIdFactura) + " | " + TextosConfirmacionNumero.LineaIdFila("de la copia", objCopiaMarcada.Id) + Environment.NewLine + objCopiaMarcada.Diagnostico)
                    .MostrandoDetalleTecnico());
                return false;
            }

            // Si otro intento de esta venta está en P o en L con su número en revisión, no se reutiliza.
            bool blnItemEnRevision; int intIdFamiliar; bool blnPendienteRegistrar, blnFamiliarAnulado, blnFamiliarSinRevision; string strDocumentoFamiliar, strDetalleFamiliar;
            ReservaFacturaVenta objFamiliar;
            // If the family cannot be read, reuse is refused instead of assumed safe. The user
            // gets the generic retry message, and the exception text goes to the log and the
            // technical detail.
            try
            {
                blnItemEnRevision = FamiliarEnRevision(objRepositorio, intIdFactura, intIdResolucionBorrador,
                    out intIdFamiliar, out blnPendienteRegistrar, out blnFamiliarAnulado, out blnFamiliarSinRevision, out strDocumentoFamiliar, out strDetalleFamiliar, out objFamiliar);
            }
            catch (Exception ex)
            {
                blnMostroMensaje = true;
                MostrarFamiliaSinRevisarF8(intIdFactura, "P o L en revisión", ex);
                return false;
            }
            if (blnItemEnRevision)
            {
                // P is checked first, so a pending-to-register attempt always gets the P wording
                // even when it is also flagged without automatic review. Among L cases, the flag
                // picks between the occupied free-row wording and the under-review wording.
                string strAdonde = blnPendienteRegistrar
                    ? ", está en P (aceptado en la DIAN, falta registrarlo)"
                    : (blnFamiliarSinRevision ? ", está en L con el renglón de libres O de su número " + strDocumentoFamiliar : ", está en L con su número " + strDocumentoFamiliar + " en revisión (repesca o regla 90)");
                // An annulled attempt that no automatic retry will take is logged as WARN because
                // it needs support. Every other blocking attempt is logged as INFO.
                if (blnFamiliarSinRevision)
                    LogBradavel.Escribir("WARN", "F8: el borrador Id " + intIdFactura + " no se reutiliza: otro intento de su venta, el borrador ANULADO Id " + intIdFamiliar + strAdonde + " y la repesca no toma anulados (anulado, sin repesca); requiere soporte");
                else
                    LogBradavel.Escribir("INFO", "F8: el borrador Id " + intIdFactura + " no se reutiliza: otro intento de su venta, el borrador " + (blnFamiliarAnulado ? "ANULADO " : "") + "Id " + intIdFamiliar + strAdonde);
                blnMostroMensaje = true;
                // The hours come from integer division of the elapsed minutes. For example, 150
                // minutes gives 2 and 59 minutes gives 0.
                FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo("Reutilizar")
                    .ConMensaje(TextosConfirmacionNumero.F8FamiliarEnRevision(objFamiliar.Numero, objFamiliar.FechaInserto, objFamiliar.MinutosDesdeInserto / 60, strDocumentoFamiliar, blnPendienteRegistrar, blnFamiliarSinRevision))
                    .ComoError()
                    .ConDetalleTecnico(strDetalleFamiliar)
                    .MostrandoDetalleTecnico());
                return false;
            }

            // Copia de esta venta y copia de la familia que sigan en O sin concluir.
            var objCopiaJuego = objRepositorio.ObtenerCopiaDe(intIdFactura, intIdResolucionBorrador, intIdYaNombrada, blnOmitirDescartadas);
            string strDocCopiaReservada = null, strDetReservaCopia = null, strNombreReservaCopia = null;
            if (objCopiaJuego != null)
            {
                // This call uses the default non-throwing mode, so a read failure is only logged
                // and counts as "not pending". Reuse then continues to the family check.
                if (CopiaOcupadaSinConcluir(objRepositorio, objCopiaJuego.Id, intIdResolucionBorrador,
                    out strDocCopiaReservada, out strDetReservaCopia, out strNombreReservaCopia))
                {
                    blnMostroMensaje = true;
                    return RetenerCopiaDeVenta(intIdFactura, "Sigue pendiente de confirmar el documento " + strDocCopiaReservada + ".");
                }
            }
            // Unlike the call above, the family copy is checked with throwing enabled. A read
            // failure lands in the catch below and blocks reuse, the same way the family check
            // does.
            bool blnCopiaEnLa0;
            try
            {
                var objCopiaEnLa0 = objRepositorio.ObtenerCopiaOcupadaSinConcluirDeLaFamilia(intIdFactura, intIdResolucionBorrador);
                // Short-circuits, so the reservation is only re-read when the family actually has
                // a candidate copy.
                blnCopiaEnLa0 = objCopiaEnLa0 != null &&
                    CopiaOcupadaSinConcluir(objRepositorio, objCopiaEnLa0.Id, intIdResolucionBorrador,
                        out strDocCopiaReservada, out strDetReservaCopia, out strNombreReservaCopia, true);
            }
            catch (Exception ex)
            {
                blnMostroMensaje = true;
                MostrarFamiliaSinRevisarF8(intIdFactura, "O sin concluir", ex);
                return false;
            }
            // A pending copy anywhere in the family produces the "still pending" status instead of
            // the plain "already has the document" one.
            if (blnCopiaEnLa0)
            {
                blnMostroMensaje = true;
                return RetenerCopiaDeVenta(intIdFactura, "Sigue pendiente de confirmar el documento " + strDocCopiaReservada + ".");
            }
            // Reached only when no copy is pending. An existing copy of this sale still blocks
            // reuse, and its number is named.
            if (objCopiaJuego != null)
            {
                blnMostroMensaje = true;
                return RetenerCopiaDeVenta(intIdFactura, "Esta venta ya tiene el documento " + objCopiaJuego.Numero + ".");
            }
            // Returned only after every guard passed. The out flag stays false here.
            return true;
        }

        /// <summary>
        /// Dice si hay alguna copia u otro intento de la venta que las guardas de F8 tendrían que revisar. False si no hay ninguno.
        /// </summary>
        private static bool HayCopiasParaLasGuardas(int intIdFactura, int intIdResolucionBorrador,
            SqlServerFacturaVentaBorradorRepository objRepositorio, int? intIdYaNombrada)
        {
            // Runs the same questions as the guards, in a slightly different order and with
            // discarded copies always omitted. It stops at the first hit and shows nothing. There
            // is no try here, so repository failures reach the caller.
            if (objRepositorio.ObtenerCopiaConNumeroSinResolver(intIdFactura, intIdResolucionBorrador) != null) return true;
            if (objRepositorio.ObtenerCopiaDe(intIdFactura, intIdResolucionBorrador, intIdYaNombrada, true) != null) return true;
            // These outs exist only to satisfy the call. Only the boolean result of
            // FamiliarEnRevision matters here.
            int idF, idFa; bool p, an, smb; string docF, detF; ReservaFacturaVenta fam;
            if (FamiliarEnRevision(objRepositorio, intIdFactura, intIdResolucionBorrador,
                out idF, out p, out an, out smb, out docF, out detF, out fam)) return true;
            var copiaEnLa0 = objRepositorio.ObtenerCopiaOcupadaSinConcluirDeLaFamilia(intIdFactura, intIdResolucionBorrador);
            // With no candidate copy in the family there is nothing left to check, so the answer
            // is false.
            if (copiaEnLa0 == null) return false;
            var reserva = objRepositorio.ObtenerEstadoReserva(copiaEnLa0.Id);
            // Repeats the filter of CopiaOcupadaSinConcluir without building any text. It requires
            // the same resolution, a non-empty state that normalizes to "O", and a stored response
            // judged occupied without concluding.
            return reserva != null && reserva.IdResolucion == intIdResolucionBorrador
                && !string.IsNullOrEmpty(reserva.EstadoNumeroReservado)
                && EstadoReservaFactura.Normalizar(reserva.EstadoNumeroReservado) == "O"
                && DiagnosticoReserva.EsOcupadoSinConcluir(reserva.RespuestaSoenac);
        }

        /// <summary>
        /// Dice si la copia quedó en O sin concluir con la resolución del borrador, y arma el documento, el detalle y el nombre para el mensaje de espera.
        /// </summary>
        private static bool CopiaOcupadaSinConcluir(SqlServerFacturaVentaBorradorRepository objRepositorio,
            int intIdCopia, int intIdResolucionBorrador,
            out string strDocumento, out string strDetalle, out string strNombreBorrador, bool blnLanzarSiFalla = false)
        {
            // Cleared first so every false return leaves all three outs null.
            strDocumento = null; strDetalle = null; strNombreBorrador = null;
            try
            {
                var reserva = objRepositorio.ObtenerEstadoReserva(intIdCopia);
                // Each condition alone rules the copy out. These cover a missing reservation,
                // another resolution, an empty state, a state other than O, or a response not read
                // as unconcluded.
                if (reserva == null || reserva.IdResolucion != intIdResolucionBorrador
                    || string.IsNullOrEmpty(reserva.EstadoNumeroReservado)
                    || EstadoReservaFactura.Normalizar(reserva.EstadoNumeroReservado) != "O"
                    || !DiagnosticoReserva.EsOcupadoSinConcluir(reserva.RespuestaSoenac)) return false;

                int intIdNumeracion;
                // The numbering id is parsed from the load correlative after trimming. For
                // example, " 12 " gives 12, while null becomes "" and fails, which later means no
                // prefix.
                bool blnTieneIdNumeracion = int.TryParse((reserva.CorrelativoUnicoCarga ?? "").Trim(),
                    NumberStyles.Integer, CultureInfo.InvariantCulture, out intIdNumeracion);
                int intNumeroEnJson; bool blnTieneNumero;
                // The reserved number wins. Without it, the number is read from the stored JSON,
                // and if that read fails it becomes 0.
                int intNumero = reserva.NumeroReservado
                    ?? (ConfirmacionNumeroService.LeerNumeroDelJson(reserva.JsonSoenac, out intNumeroEnJson) ? intNumeroEnJson : 0);
                // Zero or a negative value counts as having no number, and the document is then
                // described generically.
                blnTieneNumero = intNumero > 0;

                // Prefix and number are joined with no separator. For example, a prefix "A" and
                // number 57 give "A57", and an unreadable numbering id gives just "57".
                strDocumento = blnTieneNumero ? PrefijoDeLaNumeracion(intIdNumeracion, blnTieneIdNumeracion) + intNumero.ToString(CultureInfo.InvariantCulture) : "de su intento anterior";
                strDetalle = DiagnosticoReserva.SoloDiagnostico(reserva.RespuestaSoenac);
                strNombreBorrador = TextosConfirmacionNumero.NombrarBorrador(reserva.Numero, reserva.FechaInserto);
                return true;
            }
            catch (Exception ex)
            {
                // With throwing enabled the caller decides what a failure means. Otherwise the
                // failure is logged and treated as "not pending".
                if (blnLanzarSiFalla) throw;
                LogBradavel.Escribir("WARN", "F8: no se pudo releer la copia Id " + intIdCopia + " para ver si quedó O sin concluir; se sigue sin esa pregunta: " + ex.Message);
                // Cleared again because the failure may have happened after some outs were already
                // assigned.
                strDocumento = null; strDetalle = null; strNombreBorrador = null;
                return false;
            }
        }

        /// <summary>
        /// Builds a technical detail line for an attempt in O without concluding. It gives the row
        /// id, an annulled marker, the document, and then the diagnostic part of the stored
        /// response on its own line.
        /// </summary>
        private static string DetalleFamiliarSinConcluir(int intIdMiembro, bool blnAnulado, string strDocumento, string strRespuestaSoenac)
        {
            return "Otro intento de esta venta en O sin concluir: borrador Id " + intIdMiembro.ToString(CultureInfo.InvariantCulture)
                + (blnAnulado ? " (anulado)" : "")
                + " | documento " + strDocumento + Environment.NewLine
                + DiagnosticoReserva.SoloDiagnostico(strRespuestaSoenac);
        }

        /// <summary>
        /// Decide si alguno de los otros intentos de la venta está en P o en L con su número todavía en revisión, y devuelve su estado, su documento y su reservación, para decírselo al usuario completo.
        /// </summary>
        internal static bool FamiliarEnRevision(SqlServerFacturaVentaBorradorRepository objRepositorio,
            int intIdFactura, int intIdResolucionBorrador,
            out int intIdFamiliar, out bool blnPendienteDeRegistrar, out bool blnAnulado, out bool blnSinRevisionAutomatica,
            out string strDocumento, out string strDetalle, out ReservaFacturaVenta objFamiliarEncontrado)
        {
            // Defaults returned when no attempt qualifies: an empty document, and null detail and
            // reservation.
            intIdFamiliar = 0;
            blnPendienteDeRegistrar = false;
            blnAnulado = false;
            blnSinRevisionAutomatica = false;
            strDocumento = "";
            strDetalle = null;
            objFamiliarEncontrado = null;

            // The first qualifying attempt is returned immediately. Later attempts are never
            // examined, so the reported one depends on the order the repository yields.
            foreach (var objMiembro in objRepositorio.ObtenerFamiliaresEnRevision(intIdFactura, intIdResolucionBorrador))
            {
                var reservaFamiliar = objRepositorio.ObtenerEstadoReserva(objMiembro.Id);
                // Attempts under another resolution, or with no reservation state, cannot block
                // this draft and are skipped.
                if (reservaFamiliar == null || reservaFamiliar.IdResolucion != intIdResolucionBorrador
                    || string.IsNullOrEmpty(reservaFamiliar.EstadoNumeroReservado)) continue;

                string strEstado = EstadoReservaFactura.Normalizar(reservaFamiliar.EstadoNumeroReservado);
                int intIdNumeracion; bool blnTieneIdNumeracion = int.TryParse((reservaFamiliar.CorrelativoUnicoCarga ?? "").Trim(),
                    NumberStyles.Integer, CultureInfo.InvariantCulture, out intIdNumeracion);
                // Unlike CopiaOcupadaSinConcluir, the number here comes only from the stored JSON.
                // The reserved-number column is not consulted.
                int intNumero; bool blnTieneNumero = ConfirmacionNumeroService.LeerNumeroDelJson(reservaFamiliar.JsonSoenac, out intNumero);

                // P alone is not enough. The stored response must also read as this attempt's own
                // pending registration.
                bool blnRecibidaPropia = strEstado == "P" && DiagnosticoReserva.EsPendienteDeRegistrarPropio(reservaFamiliar.RespuestaSoenac);
                string strDetalleRenglon = null;
                bool blnRenglonOcupado = false;
                // Las dos formas que puede tomar un intento en revisión: en L con su número en revisión, o en P, aceptado por la DIAN y esperando registrarse.
                if (!blnRecibidaPropia &&
                    (strEstado != "L" || !blnTieneIdNumeracion || !blnTieneNumero
                     || !LibreEnRevisionParaF8(objRepositorio, intIdNumeracion, intNumero, intIdResolucionBorrador, out strDetalleRenglon, out blnRenglonOcupado))) continue;

                // Reached only for an attempt in its own P, or in L with a parsed numbering id, a
                // number and a free-numbers row under review. The free row is queried only for the
                // L case.
                intIdFamiliar = reservaFamiliar.Id;
                blnPendienteDeRegistrar = blnRecibidaPropia;
                blnAnulado = reservaFamiliar.Anulado;
                /* Un anulado en P o con el renglón de libres ocupado queda sin revisión automática: la repesca no toma anulados. */
                blnSinRevisionAutomatica = reservaFamiliar.Anulado && (blnRecibidaPropia || blnRenglonOcupado);
                // Left empty when the JSON had no number, and the detail text then omits the
                // document part.
                strDocumento = blnTieneNumero ? PrefijoDeLaNumeracion(intIdNumeracion, blnTieneIdNumeracion) + intNumero.ToString(CultureInfo.InvariantCulture) : "";
                // The detail names the row id, its draft number and state, and an annulled marker
                // when it applies. It then appends the stored diagnostic and, when present, the
                // free-row detail from LibreEnRevisionParaF8.
                strDetalle = "Otro intento de esta venta: borrador Id " + reservaFamiliar.Id.ToString(CultureInfo.InvariantCulture) + " (" + (reservaFamiliar.Numero ?? "").Trim() + ")"
                    + (reservaFamiliar.Anulado ? (blnSinRevisionAutomatica ? " ANULADO (sin repesca: la repesca no toma anulados)" : " ANULADO") : "")
                    + " | estado " + strEstado + (blnRecibidaPropia ? " (aceptado en la DIAN, falta registrarlo)" : " (número en revisión)")
                    + (strDocumento.Length > 0 ? " | documento " + strDocumento : "")
                    + Environment.NewLine + DiagnosticoReserva.SoloDiagnostico(reservaFamiliar.RespuestaSoenac)
                    + (string.IsNullOrWhiteSpace(strDetalleRenglon) ? "" : Environment.NewLine + strDetalleRenglon);
                objFamiliarEncontrado = reservaFamiliar;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Used when the family checks throw. It logs the full exception as WARN and shows a
        /// blocking error whose technical detail is the exception text.
        /// </summary>
        private void MostrarFamiliaSinRevisarF8(int intIdFactura, string strQueSeBuscaba, Exception exFamilia)
        {
            LogBradavel.Escribir("WARN", "F8: no se pudo revisar la familia del borrador Id " + intIdFactura + " (" + strQueSeBuscaba + "); no se abre la copia: " + exFamilia);
            FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                .ConTitulo("Reutilizar")
                .ConMensaje("No se pudo revisar si otro intento de esta misma venta ya está en la DIAN, así que no se abrió la copia. Intente de nuevo; si el error se repite, envíe una foto de este mensaje a soporte.")
                .ComoError()
                .ConDetalleTecnico(exFamilia.ToString())
                .MostrandoDetalleTecnico());
        }

        /// <summary>
        /// Looks up the free-numbers row for this numbering and number. It answers true when that
        /// row is in O (marked occupied), or in U with a using sale that keeps the number under
        /// rule 90 for this resolution. Every other case answers false.
        /// </summary>
        private static bool LibreEnRevisionParaF8(SqlServerFacturaVentaBorradorRepository objRepositorio,
            int intIdNumeracion, int intNumero, int intIdResolucionBorrador, out string strDetalle, out bool blnRenglonOcupado)
        {
            strDetalle = null;
            blnRenglonOcupado = false;
            // A new service is created on each call. Nothing is cached between attempts.
            var svcNumerador = new ResolucionFacturaVentaService();
            var objLibre = svcNumerador.ObtenerNumeroLibre(intIdNumeracion, intNumero);
            // With no free-numbers row the number is not under review, and the detail stays null.
            if (objLibre == null) return false;

            // The state is trimmed and upper-cased, so for example " o" compares equal to "O".
            string strEstado = (objLibre.Estado ?? "").Trim().ToUpperInvariant();
            // The detail is built before the decision, so it is also filled on the false paths
            // below. FamiliarEnRevision only uses it when the answer is true.
            strDetalle = "Renglón de libres " + intIdNumeracion.ToString(CultureInfo.InvariantCulture) + "/" + intNumero.ToString(CultureInfo.InvariantCulture)
                + ": estado " + strEstado + " | origen " + (objLibre.Origen ?? "").Trim()
                + (objLibre.IdFacturaVentaOrigen.HasValue ? " | primer dueño Id " + objLibre.IdFacturaVentaOrigen.Value.ToString(CultureInfo.InvariantCulture) : "")
                + " | intentos de repesca " + objLibre.Intentos.ToString(CultureInfo.InvariantCulture)
                + (string.IsNullOrWhiteSpace(objLibre.Detalle) ? "" : Environment.NewLine + objLibre.Detalle.Trim());

            // An occupied row counts as under review and sets the flag that marks an annulled
            // attempt as having no automatic retry.
            if (strEstado == "O")
            {
                blnRenglonOcupado = true;
                return true;
            }
            // A used row only counts when it records which sale uses it. Any other state is not
            // under review.
            if (strEstado != "U" || !objLibre.IdFacturaVentaUso.HasValue) return false;

            var objRetenedora = objRepositorio.ObtenerEstadoReserva(objLibre.IdFacturaVentaUso.Value);
            // Only the using sale's reservation decides. It must keep this number under rule 90
            // with the draft's resolution.
            if (!DiagnosticoReserva.RetieneNumeroPorRegla90(objRetenedora, intNumero, intIdResolucionBorrador)) return false;

            // The retaining sale's id and diagnostic are appended under the free-row detail.
            strDetalle = strDetalle + Environment.NewLine
                + "La venta Id " + objRetenedora.Id.ToString(CultureInfo.InvariantCulture)
                + " retiene el número en duda por la regla 90 (se vuelve a arbitrar): "
                + DiagnosticoReserva.SoloDiagnostico(objRetenedora.RespuestaSoenac);
            return true;
        }

        /// <summary>
        /// El número impreso en la factura es el prefijo de la resolución y el correlativo. La lectura es de solo ese dato y, si falla, se sigue sin él.
        /// </summary>
        internal static string PrefijoDeLaNumeracion(int intIdNumeracion, bool blnTieneNumeracion)
        {
            // Without a parsed numbering id no lookup is made, and the document is just the
            // number.
            if (!blnTieneNumeracion) return "";
            try
            {
                var objNumeracion = new ResolucionFacturaVentaService().ObtenerPorIdParaConfirmar(intIdNumeracion);
                // A missing numbering or a null prefix both give an empty prefix. Surrounding
                // spaces are trimmed.
                return objNumeracion == null ? "" : (objNumeracion.Prefijo ?? "").Trim();
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the document is then shown without a prefix.
                LogBradavel.Escribir("WARN", "F8: no se pudo leer el prefijo de la numeración " + intIdNumeracion + ": " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Avisa y refresca cuando el intento anterior ya quedó facturado.
        /// </summary>
        private void MostrarIntentoAnteriorYaFacturado(int intIdFactura, string strNumeroFactura, ResultadoConfirmacionNumero objConfirmacion)
        {
            // The registration is considered incomplete when the promotion came back with at least
            // one warning. This turns the dialog into a warning and adds the support sentence.
            bool blnPromocionIncompleta = objConfirmacion != null && objConfirmacion.Promocion != null && objConfirmacion.Promocion.Advertencias.Count > 0;
            FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                .ConTitulo("Reutilizar")
                .ConMensaje(TextosConfirmacionNumero.F8YaFacturada(strNumeroFactura,
                    PromocionBorradorService.ResumenFactura(intIdFactura, strNumeroFactura))
                    + (blnPromocionIncompleta
                        ? "\n\nLa factura quedó registrada, pero no se pudo completar todo el proceso. Envíe una foto de este mensaje a soporte."
                        : ""))
                .ConTipo(blnPromocionIncompleta ? TipoMensaje.Aviso : TipoMensaje.Info)
                .ConDetalleTecnico(objConfirmacion == null ? "La fila Id " + intIdFactura.ToString(CultureInfo.InvariantCulture) + " ya no es un borrador." : objConfirmacion.DetalleTecnico())
                .MostrandoDetalleTecnico()
                .ConAnchoMaximo(700));

            // The unsent-mail notice and then the vouchers notice are shown in this order, and
            // only when a promotion result exists.
            if (objConfirmacion != null && objConfirmacion.Promocion != null)
                IngresarFacturasVenta.MostrarAvisoPosterior(this, AvisoPosterior.DeCorreoNoEnviado(objConfirmacion.Promocion.NumeroDefinitivo,
                    TextosConfirmacionNumero.NombrarBorrador(objConfirmacion.NumeroBorrador, objConfirmacion.FechaBorrador), objConfirmacion.Promocion.IdFactura, objConfirmacion.Promocion.CorreoNoEnviado, true));
            if (objConfirmacion != null && objConfirmacion.Promocion != null)
                IngresarFacturasVenta.MostrarAvisoPosterior(this, AvisoPosterior.DeVales(objConfirmacion.Promocion.ValesPorRestituir, objConfirmacion.DetalleTecnico()));

            // Re-runs the search so the grid reflects that the row is now an invoice.
            btnBuscar_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Muestra un error de reutilización con su detalle técnico.
        /// </summary>
        private void MostrarErrorF8(string strMensaje, ResultadoConfirmacionNumero objConfirmacion)
        {
            // Dereferences the confirmation to get its technical detail, so callers must pass a
            // non-null result.
            FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                .ConTitulo("Reutilizar")
                .ConMensaje(strMensaje)
                .ComoError()
                .ConDetalleTecnico(objConfirmacion.DetalleTecnico())
                .MostrandoDetalleTecnico());
        }

        /// <summary>
        /// Detiene la reutilización de F8 manteniendo intacta la fila del borrador.
        /// </summary>
        private bool RetenerCopiaDeVenta(int idFactura, string estado)
        {
            // Only shows the status and logs it. It always returns false so callers can return its
            // value directly as "do not reuse".
            MostrarEstadoVenta(estado + " Se conserva el registro original.");
            // The status is sanitized before it is written to the log.
            LogBradavel.Escribir("INFO", "F8: se mantiene la venta Id " + idFactura + ". " + DiagnosticoReserva.Sanear(estado));
            return false;
        }
        /// <summary>
        /// Pregunta si se sigue con otra factura y deja la respuesta en el log.
        /// </summary>
        private bool PreguntarOtraFactura(int intIdFactura, string strMensaje, string strDetalleTecnico)
        {
            // Yes/No warning with the second button as default. The technical detail section is
            // added only when there is text for it.
            var objConfig = MensajeConfig.Crear()
                .ConTitulo("Reutilizar")
                .ConMensaje(strMensaje)
                .ComoAdvertencia()
                .ConBotones(BotonesMensaje.SiNo)
                .ConBotonPorDefecto(2);
            if (!string.IsNullOrWhiteSpace(strDetalleTecnico))
                objConfig = objConfig.ConDetalleTecnico(strDetalleTecnico).MostrandoDetalleTecnico();
            bool blnSi = FrmMensaje.Mostrar(this, objConfig) == ResultadoMensaje.Si;
            string strPregunta = DiagnosticoReserva.Sanear(strMensaje);
            // The question is sanitized and cut to 200 characters for the log line. The dialog
            // itself shows the full text.
            if (strPregunta.Length > 200) strPregunta = strPregunta.Substring(0, 200);
            // A Yes is logged as WARN and a No as INFO.
            LogBradavel.Escribir(blnSi ? "WARN" : "INFO", "F8: el borrador Id " + intIdFactura + ": el usuario respondió " + (blnSi ? "Sí" : "No") + " a la pregunta de otra factura: " + strPregunta);
            return blnSi;
        }

        /// <summary>
        /// Arma el detalle técnico de F8 con la línea de esta copia al frente y lo que diga la siguiente validación después; si esa no trae nada, queda la línea sola.
        /// </summary>
        private static string DetalleConFila(string strLineaFila, string strDetalle)
        {
            // Two line breaks separate the row line from the detail, so the detail reads as its
            // own block.
            if (string.IsNullOrWhiteSpace(strDetalle)) return strLineaFila;
            return strLineaFila + Environment.NewLine + Environment.NewLine + strDetalle;
        }

        /// <summary>
        /// Describe la factura que ya tiene el número del intento anterior, según la respuesta guardada. No valida nada sobre la fila; solo nombra.
        /// </summary>
        private static string DescribirCierrePorOtraFila(SqlServerFacturaVentaBorradorRepository objRepositorio,
            string strRespuestaSoenac, bool blnEsRaiz = false)
        {
            // Passes no root id, so the "similar invoice" branch of the full overload can never
            // apply here. The named id and the invoiced claim are dropped.
            int? intIdNombrada; bool blnAfirmaFacturada;
            return DescribirCierrePorOtraFila(objRepositorio, strRespuestaSoenac, blnEsRaiz,
                null, out intIdNombrada, out blnAfirmaFacturada);
        }

        private static string DescribirCierrePorOtraFila(SqlServerFacturaVentaBorradorRepository objRepositorio,
            string strRespuestaSoenac, bool blnEsRaiz, int? intIdRaiz,
            out int? intIdNombrada, out bool blnAfirmaFacturada)
        {
            // By default nothing is named and the text does claim the sale was invoiced. Only the
            // "similar invoice" branch clears the claim.
            intIdNombrada = null;
            blnAfirmaFacturada = true;

            int intIdFacturaOtra; string strCopiaDeOtra;
            // A discarded-copy response is named as a discarded copy. It never reaches the parsing
            // of the closing invoice below.
            if (DiagnosticoReserva.LeerCopiaDescartada(strRespuestaSoenac, out intIdFacturaOtra, out strCopiaDeOtra))
            {
                /* Copia descartada: se nombra como tal, nunca como la factura que ya cerró */
                intIdNombrada = intIdFacturaOtra;
                string strNumeroOtra = strCopiaDeOtra;
                try
                {
                    var filaOtra = objRepositorio.ObtenerEstadoReserva(intIdFacturaOtra);
                    // The row's current number replaces the one stored in the response when it can
                    // be read. A read failure keeps the stored one.
                    if (filaOtra != null && !string.IsNullOrEmpty(filaOtra.Numero)) strNumeroOtra = filaOtra.Numero;
                }
                catch (Exception exOtra)
                {
                    LogBradavel.Escribir("WARN", "F8: no se pudo leer la factura Id " + intIdFacturaOtra + " de la copia descartada: " + exOtra.Message);
                }
                return TextosConfirmacionNumero.DescribirCopiaDescartada(strNumeroOtra, intIdFacturaOtra, blnEsRaiz);
            }

            // Only the diagnostic text before the first " | " is searched. This keeps later
            // segments from supplying another "por Id".
            string strRespuesta = DiagnosticoReserva.SoloDiagnostico(strRespuestaSoenac);
            int intCorta = strRespuesta.IndexOf(" | ", StringComparison.Ordinal);
            if (intCorta >= 0) strRespuesta = strRespuesta.Substring(0, intCorta);
            var mOtra = System.Text.RegularExpressions.Regex.Match(strRespuesta, @"por Id (\d+)");
            int intIdFacturaOtra2;
            // Without a parsable "por Id" the answer is a generic sentence, and the named id stays
            // null.
            if (!mOtra.Success || !int.TryParse(mOtra.Groups[1].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intIdFacturaOtra2))
                return "el número de su intento anterior ya está en otra factura.";

            // El veredicto de la confirmación dice si fue la misma venta o una distinta.
            bool? blnOtraEsLaMisma = null;
            // "misma venta" is checked before "venta distinta". If neither phrase appears, the
            // verdict stays unknown and is passed on as null.
            if (strRespuesta.IndexOf("misma venta", StringComparison.OrdinalIgnoreCase) >= 0) blnOtraEsLaMisma = true;
            else if (strRespuesta.IndexOf("venta distinta", StringComparison.OrdinalIgnoreCase) >= 0) blnOtraEsLaMisma = false;

            // The parsed id is named even if reading its row fails below. Only the "similar"
            // branch clears it.
            intIdNombrada = intIdFacturaOtra2;
            string strNumeroOtra2 = "";
            ReservaFacturaVenta filaCulpable = null;
            try
            {
                filaCulpable = objRepositorio.ObtenerEstadoReserva(intIdFacturaOtra2);
                if (filaCulpable != null) strNumeroOtra2 = filaCulpable.Numero ?? "";
            }
            catch (Exception exCulpable)
            {
                LogBradavel.Escribir("WARN", "F8: no se pudo leer la factura Id " + intIdFacturaOtra2 + " del cierre F: " + exCulpable.Message);
            }

            /* Si la factura con el número no es la raíz ni un intento de ella, se nombra como parecida y no se afirma que ya se facturó */
            if (blnOtraEsLaMisma == true && intIdRaiz.HasValue && (filaCulpable == null || filaCulpable.Id != intIdRaiz.Value
                    && (filaCulpable.IdFacturaVentaOrigen ?? filaCulpable.Id) != intIdRaiz.Value))
            {
                blnAfirmaFacturada = false;
                // An unreadable culprit is still described by its id, but it is not reported back
                // as the named row.
                if (filaCulpable == null) intIdNombrada = null;
                return TextosConfirmacionNumero.DescribirFacturaParecida(strNumeroOtra2, intIdFacturaOtra2, filaCulpable != null);
            }

            // In every other case the text names the invoice holding the number and passes the
            // verdict on, including when it is null.
            return TextosConfirmacionNumero.DescribirFacturaConElNumero(strNumeroOtra2, intIdFacturaOtra2, blnOtraEsLaMisma);
        }

        protected override void Dispose(bool disposing)
        {
            // The designer components container is disposed only on explicit disposal. The base
            // form disposal always runs afterwards.
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
