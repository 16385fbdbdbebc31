/*
 * Decides whether a sale document picked in the search grid may be reused by opening a copy of it,
 * and which row that copy should link to. ConfirmarAntesDeReutilizar rereads the row's reservation
 * state from one SQL Server repository. It refuses rows that are under review, that have a pending
 * recovery lock, or that are in states "F", "P" and some "L" cases. It may run a number
 * confirmation and act on its outcome, and then it passes the final decision to
 * GuardasDeCopiasAntesDeReutilizar. The out value intOrigenParaVincular is set and cleared along
 * the way, and the guards receive it by ref, so they can change it as well. The short overload of
 * the guards forwards to the full one and discards its extra flag.
 */
using System;

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        /// Revisa el estado del borrador antes de reutilizarlo y entrega, cuando se puede abrir
        /// la copia, la raíz a la que se vincula (intOrigenParaVincular).
        private bool ConfirmarAntesDeReutilizar(int intIdFactura, bool blnLaGrillaDiceBorrador, out int? intOrigenParaVincular)
        {
            // The link target starts as null, so every early false return leaves nothing to link;
            // only the draft branch below ever sets it.
            intOrigenParaVincular = null;

            // The draft resolution id is computed once and reused in every comparison and
            // repository call. A row counts as a draft only when its IdResolucion equals this
            // value.
            int intResolucionBorrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
            // A single repository instance does every read and close in this method and is also
            // passed to the guards, so all of them work against the same store.
            var objRepositorio = new FacturacionWindows.Repositories.SqlServerFacturaVentaBorradorRepository();
            // The state is reread from the store instead of trusting the grid. The grid flag
            // blnLaGrillaDiceBorrador is consulted only at the end, when the fresh row turns out
            // not to be a draft.
            var objReserva = objRepositorio.ObtenerEstadoReserva(intIdFactura);
            // A null state means the row was deleted after the search ran; the user is told to
            // refresh, and nothing is reused.
            if (objReserva == null)
            {
                FacturacionWindows.Formularios.FrmMensaje.Error(this, "El documento seleccionado ya no existe. Actualice la búsqueda.", null, "Reutilizar");
                return false;
            }

            // When AtenderIncidenciaEnRevision returns true it has already dealt with the row, so
            // this method only refuses.
            if (AtenderIncidenciaEnRevision(objReserva))
                return false;

            // A draft is kept under review instead of reused only when all four conditions hold:
            // it is not voided, its state is "L" and its JSON payload is non-empty. A voided
            // draft, or one with an empty payload, goes on to the checks below.
            if (objReserva.IdResolucion == intResolucionBorrador && !objReserva.Anulado
                && objReserva.EstadoNumeroReservado == "L"
                && !string.IsNullOrEmpty(objReserva.JsonSoenac))
            {
                MantenerEnRevision(objReserva);
                return false;
            }

            /* un candado de recuperación pendiente impide todo intento */
            if (FacturacionWindows.Services.CandadoRecuperacionVenta.FamiliaPendiente(intIdFactura))
            {
                // This check runs before the resolution test, so it blocks drafts and invoices
                // alike whenever the family of this id has a pending lock.
                MostrarEstadoVenta("La venta " + objReserva.Numero + " tiene un intento pendiente. Bradavel conserva el registro original.");
                return false;
            }

            // Draft branch. Every path inside it returns, so the code after this block runs only
            // for rows whose resolution is not the draft one.
            if (objReserva.IdResolucion == intResolucionBorrador)
            {
                // The copy first links to this row itself. Later branches reset the link to null
                // when the root turns out to be an invoice already.
                intOrigenParaVincular = intIdFactura;
                // CorrelativoUnicoCarga is read as an invariant integer series id, with null
                // treated as empty. For example, " 12 " gives 12 and hayResumen true, while "12A"
                // gives false. Without a series id no closes, reload, prefix or free-number check
                // happen.
                bool hayResumen = int.TryParse((objReserva.CorrelativoUnicoCarga ?? "").Trim(),
                    System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int intSerieDs);
                int numeroLive = 0;
                // numeroLive stays 0 when the payload yields no number, so it is used below only
                // together with hayNumeroLive.
                bool hayNumeroLive = Services.ConfirmacionNumeroService.LeerNumeroDelJson(objReserva.JsonSoenac, out numeroLive);
                // resolverPorLive marks a row that has a series and a payload number but no
                // reserved number, no state and no status code. Its number can then be resolved
                // only from the JSON, not from the reservation columns.
                bool resolverPorLive = hayResumen
                    && objReserva.NumeroReservado == null && string.IsNullOrEmpty(objReserva.EstadoNumeroReservado)
                    && string.IsNullOrEmpty(objReserva.StatusCode) && hayNumeroLive;

                // Before the state is read for any decision, drafts whose number was already
                // invoiced are closed. The close uses the reserved number when there is one, and
                // otherwise the payload number for this row only. Neither close runs without a
                // series id.
                if (hayResumen && objReserva.NumeroReservado != null)
                    objRepositorio.CerrarBorradoresConNumeroFacturado(intResolucionBorrador, intSerieDs);
                else if (resolverPorLive)
                    objRepositorio.CerrarBorradorJsonConNumeroFacturado(intResolucionBorrador, intSerieDs, intIdFactura, numeroLive);

                // The row is reloaded so the closes just made show up in its state. If it vanished
                // in between, the earlier snapshot is kept so that nothing dereferences null.
                if (hayResumen)
                    objReserva = objRepositorio.ObtenerEstadoReserva(intIdFactura) ?? objReserva;

                // estadoCopia is the normalized state, or empty when there is none; the chain
                // below tests it against "F", "P", "L" and "O" in that order.
                string estadoCopia = string.IsNullOrEmpty(objReserva.EstadoNumeroReservado)
                    ? "" : FacturacionWindows.Models.EstadoReservaFactura.Normalizar(objReserva.EstadoNumeroReservado);

                // Every path in the "F" block returns, so a row in "F" never reaches the
                // confirmation or the final guards.
                if (estadoCopia == "F")
                {
                    // esRaiz is true when the row has no origin; it changes only the wording of
                    // the descriptions.
                    bool esRaiz = objReserva.IdFacturaVentaOrigen == null;
                    // If the diagnostic in the response names a discarded copy, that copy is
                    // loaded. Only when it exists and is no longer a draft does this branch
                    // decide; otherwise control falls through to the checks that follow.
                    if (FacturacionWindows.Utilidades.DiagnosticoReserva.LeerCopiaDescartada(
                            objReserva.RespuestaSoenac, out int idCopiaDescartada, out string nomCopiaDescartada))
                    {
                        var copia = objRepositorio.ObtenerEstadoReserva(idCopiaDescartada);
                        if (copia != null && copia.IdResolucion != intResolucionBorrador)
                        {
                            string descripcionCopia = FacturacionWindows.Utilidades.TextosConfirmacionNumero.DescribirCopiaDescartada(
                                string.IsNullOrEmpty(copia.Numero) ? nomCopiaDescartada : copia.Numero,
                                idCopiaDescartada, esRaiz);
                            /* la copia no es origen: no hay que vincularla a sí misma */
                            intOrigenParaVincular = null;
                            // For a voided copy, the root id is the row's origin or the row
                            // itself. If the discarded copy is that root, there is no draft root.
                            // Otherwise the root is loaded and counts as having no draft when it
                            // is missing or is no longer a draft. The link goes back to this row
                            // only while the root is still a draft.
                            if (copia.Anulado)
                            {
                                int idF6 = objReserva.IdFacturaVentaOrigen ?? intIdFactura;
                                bool raizSinBorrador = idCopiaDescartada == idF6;
                                FacturacionWindows.Models.ReservaFacturaVenta raizF6 = null;
                                if (!raizSinBorrador)
                                {
                                    raizF6 = objRepositorio.ObtenerEstadoReserva(idF6);
                                    raizSinBorrador = raizF6 == null || raizF6.IdResolucion != intResolucionBorrador;
                                }
                                if (!raizSinBorrador)
                                    intOrigenParaVincular = intIdFactura;

                                // A root that is an invoice and is not voided means the sale
                                // already has a live invoice, so the copy is held and that invoice
                                // number is shown.
                                if (raizF6 != null && raizF6.IdResolucion != intResolucionBorrador && !raizF6.Anulado)
                                    return RetenerCopiaDeVenta(intIdFactura,
                                        "Esta venta ya tiene la factura " + raizF6.Numero + ".");

                                string descripcionF6 = FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8VentaFacturadaAnulada(descripcionCopia);
                                // The user must confirm opening another invoice; cancelling
                                // refuses. After confirmation, the guards run with the discarded
                                // copy id passed as already named and with discarded copies
                                // skipped.
                                if (!PreguntarOtraFactura(intIdFactura, descripcionF6,
                                        DetalleConFila(FacturacionWindows.Utilidades.TextosConfirmacionNumero.DescribirBorradorTecnico(
                                            objReserva.Numero, objReserva.Id, objReserva.FechaInserto, objReserva.IdFacturaVentaOrigen),
                                            FacturacionWindows.Utilidades.DiagnosticoReserva.SoloDiagnostico(objReserva.RespuestaSoenac))))
                                    return false;
                                return GuardasDeCopiasAntesDeReutilizar(intIdFactura, intResolucionBorrador, objRepositorio,
                                    ref intOrigenParaVincular, idCopiaDescartada, blnOmitirDescartadas: true);
                            }
                            // A discarded copy that is an invoice and is not voided always holds
                            // the copy back with its description.
                            return RetenerCopiaDeVenta(intIdFactura, descripcionCopia);
                        }
                    }

                    // Case where the diagnostic says the number was closed by a different sale;
                    // the row that holds the number decides what happens next.
                    if (EsCierreVentaDistintaF6(objReserva.RespuestaSoenac))
                    {
                        int idOrigen = objReserva.IdFacturaVentaOrigen ?? intIdFactura;
                        // DescribirCierrePorOtraFila is called here only for its outputs; only
                        // filaFacturada, the id of the row holding the number, is used below.
                        DescribirCierrePorOtraFila(objRepositorio, objReserva.RespuestaSoenac, esRaiz,
                            idOrigen, out int? filaFacturada, out bool filaFacturadaAnulada);

                        FacturacionWindows.Models.ReservaFacturaVenta ventaFacturadaF6 = null;
                        // For a copy, its root may already be an invoice. In that case the row is
                        // treated as an invoiced origin with no link: it is held if that invoice
                        // is live, and otherwise it goes to the guards with the root named.
                        if (objReserva.IdFacturaVentaOrigen != null)
                        {
                            ventaFacturadaF6 = objRepositorio.ObtenerEstadoReserva(idOrigen);
                            if (ventaFacturadaF6 != null && ventaFacturadaF6.IdResolucion != intResolucionBorrador)
                            {
                                intOrigenParaVincular = null;
                                FacturacionWindows.Utilidades.LogBradavel.Escribir("INFO",
                                    "F8: el borrador Id " + intIdFactura + " (cierre F venta distinta) es copia de la raíz Id "
                                    + idOrigen + ", que ya es la factura " + ventaFacturadaF6.Numero
                                    + (ventaFacturadaF6.Anulado ? " (anulada)" : "")
                                    + "; se trata como origen facturado, sin vínculo");
                                if (!ventaFacturadaF6.Anulado)
                                    return RetenerCopiaDeVenta(intIdFactura,
                                        "Esta venta ya tiene la factura " + ventaFacturadaF6.Numero + ".");
                                return GuardasDeCopiasAntesDeReutilizar(intIdFactura, intResolucionBorrador, objRepositorio,
                                    ref intOrigenParaVincular, idOrigen, blnOmitirDescartadas: true);
                            }
                        }

                        // filaConNumero is null both when the diagnostic names no row and when the
                        // named row no longer exists.
                        var filaConNumero = filaFacturada != null ? objRepositorio.ObtenerEstadoReserva(filaFacturada.Value) : null;
                        // The numbered row belongs to another sale when it cannot be loaded, or
                        // when it is neither the root nor a copy of the root. For example, with
                        // idOrigen 50, a row 70 whose origin is 50 belongs to the same sale, while
                        // a row 70 whose origin is 60 belongs to another sale.
                        bool filaFacturadaEsDeOtraVenta = filaConNumero == null
                            || (filaConNumero.Id != idOrigen
                                && filaConNumero.IdFacturaVentaOrigen != idOrigen);
                        if (filaFacturadaEsDeOtraVenta)
                        {
                            bool avisarCopiasSinConfirmar = false;
                            // The guards run only when HayCopiasParaLasGuardas finds copies. A
                            // guard refusal refuses here too, and a true avisoDiagnosticoRetirado
                            // allows reuse at once with no warning. Any other result continues,
                            // but the warning is told that the copies could not be confirmed.
                            if (HayCopiasParaLasGuardas(intIdFactura, intResolucionBorrador, objRepositorio, filaFacturada))
                            {
                                if (!GuardasDeCopiasAntesDeReutilizar(intIdFactura, intResolucionBorrador, objRepositorio,
                                        ref intOrigenParaVincular, filaFacturada, blnOmitirDescartadas: true, out bool avisoDiagnosticoRetirado))
                                    return false;
                                if (avisoDiagnosticoRetirado)
                                    return true;
                                FacturacionWindows.Utilidades.LogBradavel.Escribir("WARN",
                                    "F8: el borrador Id " + intIdFactura + " (cierre F venta distinta): las guardas de copias no confirmaron al releer lo que se vio antes; se avisa sin afirmar que la venta no esté facturada");
                                avisarCopiasSinConfirmar = true;
                            }

                            // A voided invoice in the row's family takes priority over the plain
                            // warning: the user is asked, and if they agree the guards decide,
                            // with the copy still linked.
                            var facturaAnulada = objRepositorio.ObtenerFacturaAnuladaDeLaFamilia(intIdFactura, intResolucionBorrador);
                            if (facturaAnulada != null)
                            {
                                FacturacionWindows.Utilidades.LogBradavel.Escribir("INFO",
                                    "F8: el borrador Id " + intIdFactura + " (cierre F venta distinta): la factura " + facturaAnulada.Numero
                                    + " (Id " + facturaAnulada.Id + ") de su venta está anulada; se pregunta y la copia queda vinculada a su venta");
                                int idAnulada = intIdFactura;
                                string descripcionAnulada = FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8VentaFacturadaAnulada(
                                    esRaiz
                                        ? FacturacionWindows.Utilidades.TextosConfirmacionNumero.DescribirCopiaDescartada(facturaAnulada.Numero, facturaAnulada.Id, true)
                                        : FacturacionWindows.Utilidades.TextosConfirmacionNumero.DescribirHermanaFacturada(facturaAnulada.Numero, facturaAnulada.Id, facturaAnulada.FechaInserto));
                                string despiece = DetalleConFila(
                                    FacturacionWindows.Utilidades.TextosConfirmacionNumero.DescribirBorradorTecnico(
                                        objReserva.Numero, objReserva.Id, objReserva.FechaInserto, null)
                                    + Environment.NewLine + FacturacionWindows.Utilidades.TextosConfirmacionNumero.LineaIdFila(
                                        "de la factura anulada " + facturaAnulada.Numero, facturaAnulada.Id),
                                    FacturacionWindows.Utilidades.DiagnosticoReserva.SoloDiagnostico(
                                        objReserva.RespuestaSoenac));
                                if (!PreguntarOtraFactura(idAnulada, descripcionAnulada, despiece))
                                    return false;
                                return GuardasDeCopiasAntesDeReutilizar(intIdFactura, intResolucionBorrador, objRepositorio,
                                    ref intOrigenParaVincular, filaFacturada, blnOmitirDescartadas: true);
                            }

                            // The number shown is the reserved number, then the payload number,
                            // then 0. With 0 the prefixed text is empty; with prefix "FV" and
                            // number 123 it becomes "FV123".
                            int numero = objReserva.NumeroReservado ?? (hayNumeroLive ? numeroLive : 0);
                            string numeroConPrefijo = numero > 0
                                ? PrefijoDeLaNumeracion(intSerieDs, hayResumen) + numero.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                : "";
                            FacturacionWindows.Utilidades.LogBradavel.Escribir("INFO",
                                "F8: el borrador Id " + intIdFactura + (objReserva.Anulado ? " (anulado)" : "")
                                + " (cierre F venta distinta: su número lo tiene "
                                + (filaConNumero == null ? (filaFacturada == null ? "otra factura que el diagnóstico no nombra"
                                    : "la fila Id " + filaFacturada.Value + ", que ya no existe")
                                : "la factura " + filaConNumero.Numero + ", Id " + filaConNumero.Id)
                                + ") se reutiliza con un número nuevo; la copia queda vinculada a su venta");
                            // This is only a warning: the method then returns true, so reuse goes
                            // ahead with a new number and the link stays as set at the start of
                            // the draft branch.
                            FacturacionWindows.Formularios.FrmMensaje.Mostrar(this,
                                FacturacionWindows.Formularios.MensajeConfig.Crear()
                                    .ConTitulo("Reutilizar")
                                    .ConMensaje(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8NumeroDeOtraVenta(
                                        numeroConPrefijo, filaConNumero?.Numero, filaFacturada,
                                        objReserva.Anulado, avisarCopiasSinConfirmar))
                                    .ComoAdvertencia()
                                    .ConDetalleTecnico(FacturacionWindows.Utilidades.DiagnosticoReserva.SoloDiagnostico(objReserva.RespuestaSoenac))
                                    .MostrandoDetalleTecnico());
                            return true;
                        }

                        // The numbered row belongs to the same sale, so control drops out of this
                        // block into the generic "F" hold below.
                        FacturacionWindows.Utilidades.LogBradavel.Escribir("INFO",
                            "F8: el borrador Id " + intIdFactura + " (cierre F venta distinta por Id " + filaFacturada
                            + ") sigue con la pregunta de venta facturada: la fila con el número es de su misma venta");
                    }

                    // In the generic "F" case the description names the row that closed the
                    // number, and the copy is held; both out values are discarded.
                    string descripcionYaFacturada = DescribirCierrePorOtraFila(objRepositorio,
                        objReserva.RespuestaSoenac, esRaiz,
                        objReserva.IdFacturaVentaOrigen != null ? objReserva.IdFacturaVentaOrigen.Value : intIdFactura,
                        out _, out _);
                    return RetenerCopiaDeVenta(intIdFactura, descripcionYaFacturada);
                }

                // State "P" is always refused. The message depends on whether the diagnostic
                // reports the row's own document as pending registration or the row as a copy, and
                // on whether it is voided.
                if (estadoCopia == "P")
                {
                    /* el diagnóstico dice si la fila ya tiene su documento aceptado en la DIAN o si es de copia */
                    bool documentoAceptado = Utilidades.DiagnosticoReserva.EsPendienteDeRegistrarPropio(objReserva.RespuestaSoenac);
                    string detalleP = Utilidades.DiagnosticoReserva.SoloDiagnostico(objReserva.RespuestaSoenac);
                    FacturacionWindows.Utilidades.LogBradavel.Escribir("INFO",
                        "F8: el borrador Id " + intIdFactura + (objReserva.Anulado ? " (anulado)" : "")
                        + " no se reutiliza: está en P "
                        + (documentoAceptado ? "propia (su documento está aceptado en la DIAN, falta registrarlo)" : "de copia")
                        + ", origen " + (objReserva.IdFacturaVentaOrigen != null ? "Id " + objReserva.IdFacturaVentaOrigen : "ninguno (es la raíz)"));
                    // Hours come from integer division of MinutosDesdeInserto by 60, so 125
                    // minutes show as 2.
                    FacturacionWindows.Formularios.FrmMensaje.Mostrar(this,
                        FacturacionWindows.Formularios.MensajeConfig.Crear()
                            .ConTitulo("Reutilizar")
                            .ConMensaje(documentoAceptado
                                ? (objReserva.Anulado
                                    ? FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8PendienteDeRegistrarAnulado(objReserva.Numero, objReserva.FechaInserto)
                                    : FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8PendienteDeRegistrar(objReserva.Numero,
                                        objReserva.FechaInserto, objReserva.MinutosDesdeInserto / 60))
                                : FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8CopiaPendiente(
                                    FacturacionWindows.Utilidades.TextosConfirmacionNumero.NombrarBorrador(objReserva.Numero, objReserva.FechaInserto), objReserva.IdFacturaVentaOrigen))
                            .ComoError()
                            .ConDetalleTecnico(DetalleConFila(
                                FacturacionWindows.Utilidades.TextosConfirmacionNumero.DescribirBorradorTecnico(
                                    objReserva.Numero, objReserva.Id, objReserva.FechaInserto, objReserva.IdFacturaVentaOrigen), detalleP))
                            .MostrandoDetalleTecnico());
                    return false;
                }

                // State "L" with both a series and a payload number is refused when
                // LibreEnRevisionParaF8 reports the number as still under review; that call also
                // returns its source text and whether the row itself is voided.
                if (estadoCopia == "L" && hayResumen && hayNumeroLive
                    && LibreEnRevisionParaF8(objRepositorio, intSerieDs, numeroLive, intResolucionBorrador,
                        out string fuenteLibre, out bool anuladoPropio))
                {
                    string numeroLibreConPrefijo = PrefijoDeLaNumeracion(intSerieDs, true) + numeroLive.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    // A voided draft whose own number is the one under review gets a WARN log and
                    // its own message; any other case is logged as INFO with the review wording.
                    bool sinRepescaParaAnulado = objReserva.Anulado && anuladoPropio;
                    if (sinRepescaParaAnulado)
                        FacturacionWindows.Utilidades.LogBradavel.Escribir("WARN",
                            "F8: el borrador ANULADO Id " + intIdFactura + " no se reutiliza: " + numeroLibreConPrefijo
                            + " tiene el renglón de libres O y la repesca no toma anulados (anulado, sin repesca); requiere soporte. "
                            + FacturacionWindows.Utilidades.DiagnosticoReserva.Sanear(fuenteLibre));
                    else
                        FacturacionWindows.Utilidades.LogBradavel.Escribir("INFO",
                            "F8: el borrador Id " + intIdFactura + " no se reutiliza: " + numeroLibreConPrefijo
                            + " sigue en revisión (repesca o regla 90). " + FacturacionWindows.Utilidades.DiagnosticoReserva.Sanear(fuenteLibre));
                    // The technical detail is the diagnostic, a blank line, and then the
                    // free-number source; the diagnostic part is left out when it is blank.
                    string detalleLibreRevision = Utilidades.DiagnosticoReserva.SoloDiagnostico(objReserva.RespuestaSoenac);
                    FacturacionWindows.Formularios.FrmMensaje.Mostrar(this,
                        FacturacionWindows.Formularios.MensajeConfig.Crear()
                            .ConTitulo("Reutilizar")
                            .ConMensaje(sinRepescaParaAnulado
                                ? FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8LibreOcupadoDeAnulado(numeroLibreConPrefijo,
                                    FacturacionWindows.Utilidades.TextosConfirmacionNumero.NombrarBorrador(objReserva.Numero, objReserva.FechaInserto))
                                : FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8LibreEnRepesca(numeroLibreConPrefijo,
                                    objReserva.Numero, objReserva.FechaInserto, objReserva.MinutosDesdeInserto / 60))
                            .ComoError()
                            .ConDetalleTecnico(DetalleConFila(
                                FacturacionWindows.Utilidades.TextosConfirmacionNumero.DescribirBorradorTecnico(
                                    objReserva.Numero, objReserva.Id, objReserva.FechaInserto, null),
                                (string.IsNullOrWhiteSpace(detalleLibreRevision) ? "" : detalleLibreRevision + Environment.NewLine + Environment.NewLine)
                                + fuenteLibre))
                            .MostrandoDetalleTecnico());
                    return false;
                }

                // A copy whose root is already an invoice loses its link. It is held while that
                // invoice is live; with a voided root it goes on without a link.
                if (objReserva.IdFacturaVentaOrigen != null)
                {
                    var origenRaiz = objRepositorio.ObtenerEstadoReserva(objReserva.IdFacturaVentaOrigen.Value);
                    if (origenRaiz != null && origenRaiz.IdResolucion != intResolucionBorrador)
                    {
                        intOrigenParaVincular = null;
                        if (!origenRaiz.Anulado)
                            return RetenerCopiaDeVenta(intIdFactura, "Esta venta ya tiene la factura " + origenRaiz.Numero + ".");
                    }
                }

                // textoReintentoF and detalleTecnicoF hold a warning that is shown only if the
                // final guards allow reuse; null means no warning is shown.
                string textoReintentoF = null;
                string detalleTecnicoF = null;
                // State "O": an occupied attempt that never concluded is held. Otherwise a retry
                // warning is prepared, and its text depends on whether the failure class was in
                // process.
                if (estadoCopia == "O")
                {
                    string desdeBorrador = hayNumeroLive
                        ? PrefijoDeLaNumeracion(intSerieDs, hayResumen) + numeroLive.ToString(System.Globalization.CultureInfo.InvariantCulture)
                        : "de su intento anterior";
                    if (FacturacionWindows.Utilidades.DiagnosticoReserva.EsOcupadoSinConcluir(objReserva.RespuestaSoenac))
                    {
                        return RetenerCopiaDeVenta(intIdFactura,
                            "Sigue pendiente de confirmar la venta asociada con " + desdeBorrador + ".");
                    }
                    bool enProceso = (Utilidades.DiagnosticoReserva.LeerClase(objReserva.RespuestaSoenac)
                        == Utilidades.ClaseFallaEnvio.EnProceso);
                    FacturacionWindows.Utilidades.LogBradavel.Escribir("INFO",
                        "F8: el borrador Id " + intIdFactura + " (" + desdeBorrador + ") quedó O"
                        + (enProceso ? " (cerrado tras en proceso)" : ""));
                    textoReintentoF = enProceso
                        ? FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8NumeroCerradoTrasEnProceso(desdeBorrador)
                        : FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8NumeroOcupado(desdeBorrador);
                    detalleTecnicoF = Utilidades.DiagnosticoReserva.SoloDiagnostico(objReserva.RespuestaSoenac);
                }

                // A reserved number whose state is still unresolved must be confirmed before the
                // copy can open.
                bool enPlayaPorMarcado = objReserva.NumeroReservado != null
                        && Models.EstadoReservaFactura.TieneNumeroSinResolver(objReserva.EstadoNumeroReservado);
                // For rows known only from their JSON, confirmation is needed only when the
                // payload number is at or above the prefix floor. For example, with floor 100 a
                // number of 95 is reused without confirming, while 100 is confirmed. A missing
                // resolution or floor also skips confirmation.
                if (!enPlayaPorMarcado && resolverPorLive && string.IsNullOrEmpty(objReserva.EstadoNumeroReservado))
                {
                    var resolucionBorrador = new FacturacionWindows.Services.ResolucionFacturaVentaService()
                        .ObtenerPorIdParaConfirmar(intSerieDs);
                    int? piso = resolucionBorrador != null
                        ? objRepositorio.ObtenerPisoDelPrefijo(intResolucionBorrador, (resolucionBorrador.Prefijo ?? "").Trim())
                        : null;
                    bool aunEnPlaya = piso != null && numeroLive >= piso.Value;
                    enPlayaPorMarcado = aunEnPlaya;
                    if (!aunEnPlaya)
                        FacturacionWindows.Utilidades.LogBradavel.Escribir("INFO",
                            "F8: el borrador Id " + intIdFactura + " (anterior a M025, número "
                            + numeroLive + ") se reutiliza sin confirmar: está por debajo del primer "
                            + "número con factura de su prefijo");
                }

                if (enPlayaPorMarcado)
                {
                    // Confirmar receives the row id, false and 30. The callback builds the query
                    // message from each result: the rule-90 text first, then the in-process text,
                    // and otherwise the default text with the draft's number and date.
                    var resultado = new FacturacionWindows.Services.ConfirmacionNumeroService().Confirmar(this, intIdFactura, false, 30, r =>
                    {
                        if (r.FilaEnValidacionTrasRegla90)
                            return FacturacionWindows.Utilidades.TextosConfirmacionNumero.MensajeConsultaEnProcesoTrasRegla90(r.Documento);
                        return r.Clase == FacturacionWindows.Utilidades.ClaseFallaEnvio.EnProceso
                            ? FacturacionWindows.Utilidades.TextosConfirmacionNumero.MensajeConsultaEnProceso(r.Documento)
                            : FacturacionWindows.Utilidades.TextosConfirmacionNumero.MensajeConsultaF8(r.Documento, r.NumeroBorrador, r.FechaBorrador);
                    });
                    /* venta duplicada y aceptado de un anulado no tienen
                       salida automática: se cortan antes de repartir el resultado de la consulta */
                    if (resultado.VentaDuplicada || resultado.AceptadoDeBorradorAnulado)
                    {
                        // The message for a duplicate sale takes priority over the one for an
                        // accepted document of a voided draft when both flags are set.
                        MostrarErrorF8(resultado.VentaDuplicada
                            ? FacturacionWindows.Utilidades.TextosConfirmacionNumero.RevisionVentaDuplicada(resultado.NumeroBorrador, intIdFactura, resultado.FechaBorrador, resultado.Documento)
                            : FacturacionWindows.Utilidades.TextosConfirmacionNumero.F12AceptadoDeBorradorAnulado(resultado), resultado);
                        return false;
                    }
                    // Promovido and YaFacturada refuse and show the invoice. Libre continues, with
                    // an optional warning. Ocupado continues with a warning built from the result.
                    // EnVuelo and EnProceso refuse. NoAplica continues unless the numbering is
                    // missing or the state changed, and any other outcome refuses.
                    switch (resultado.Desenlace)
                    {
                        case FacturacionWindows.Models.DesenlaceNumero.Promovido:
                        case FacturacionWindows.Models.DesenlaceNumero.YaFacturada:
                            MostrarIntentoAnteriorYaFacturado(intIdFactura, resultado.NumeroFactura, resultado);
                            return false;
                        case FacturacionWindows.Models.DesenlaceNumero.Libre:
                            if (resultado.LibreRetiradoPorRechazos)
                                FacturacionWindows.Formularios.FrmMensaje.Mostrar(this,
                                    FacturacionWindows.Formularios.MensajeConfig.Crear()
                                        .ConTitulo("Número rechazado por la DIAN")
                                        .ConMensaje(FacturacionWindows.Utilidades.TextosConfirmacionNumero.AvisoLibreRetiradoPorRechazos(resultado.Documento))
                                        .ComoAdvertencia()
                                        .ConDetalleTecnico(resultado.DetalleTecnico())
                                        .MostrandoDetalleTecnico());
                            break;
                        case FacturacionWindows.Models.DesenlaceNumero.Ocupado:
                            // This replaces any "O" warning prepared earlier, so the text reflects
                            // the result of the confirmation.
                            textoReintentoF = FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8NumeroOcupado(resultado.Documento);
                            detalleTecnicoF = resultado.DetalleTecnico();
                            break;
                        case FacturacionWindows.Models.DesenlaceNumero.EnVuelo:
                            MostrarErrorF8(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8EnVuelo(resultado), resultado);
                            return false;
                        case FacturacionWindows.Models.DesenlaceNumero.EnProceso:
                            MostrarErrorF8(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8EnProceso(resultado, objReserva.Anulado), resultado);
                            return false;
                        case FacturacionWindows.Models.DesenlaceNumero.NoAplica:
                            if (resultado.NumeracionNoExiste)
                            {
                                FacturacionWindows.Utilidades.LogBradavel.Escribir("WARN",
                                    "F8: el borrador Id " + intIdFactura + " no se reutiliza: "
                                    + Utilidades.DiagnosticoReserva.Sanear(resultado.Motivo)
                                    + "; no se puede confirmar con la DIAN; requiere soporte");
                                string detalleNum = Utilidades.DiagnosticoReserva.SoloDiagnostico(objReserva.RespuestaSoenac);
                                FacturacionWindows.Formularios.FrmMensaje.Mostrar(this,
                                    FacturacionWindows.Formularios.MensajeConfig.Crear()
                                        .ConTitulo("Reutilizar")
                                        .ConMensaje(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8NumeracionNoExiste(resultado))
                                        .ComoError()
                                        .ConDetalleTecnico(resultado.DetalleTecnico()
                                            + (string.IsNullOrWhiteSpace(detalleNum) ? "" : Environment.NewLine + Environment.NewLine + detalleNum))
                                        .MostrandoDetalleTecnico());
                                return false;
                            }
                            string estadoActual = string.IsNullOrEmpty(resultado.Estado) ? "" : FacturacionWindows.Models.EstadoReservaFactura.Normalizar(resultado.Estado);
                            // A default FechaBorrador means the row no longer exists. Otherwise
                            // the normalized state is compared with estadoCopia from before the
                            // confirmation; for example, "" before and "L" after counts as a
                            // change.
                            bool cambioDeEstado = resultado.FechaBorrador == default(DateTime) || estadoActual != estadoCopia;
                            if (cambioDeEstado)
                            {
                                FacturacionWindows.Utilidades.LogBradavel.Escribir("INFO",
                                    "F8: el borrador Id " + intIdFactura + " cambió de estado durante la confirmación ("
                                    + (estadoCopia == "" ? "sin estado" : estadoCopia) + " → "
                                    + (resultado.FechaBorrador == default(DateTime) ? "la fila ya no existe" : estadoActual == "" ? "sin estado" : estadoActual)
                                    + "); no se abre la copia");
                                MostrarErrorF8("El documento cambió mientras se revisaba, así que no se abrió la copia. Actualice la búsqueda e intente de nuevo.", resultado);
                                // The search is run again through its click handler, so the grid
                                // shows the current state before the user retries.
                                btnBuscar_Click(this, EventArgs.Empty);
                                return false;
                            }
                            break;
                        default:
                            // A recovery of the same draft is offered first; the doubt error is
                            // shown only when OfrecerRecuperacionDelMismoBorrador returns false.
                            if (!OfrecerRecuperacionDelMismoBorrador(resultado))
                                MostrarErrorF8(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8EnDuda(resultado), resultado);
                            return false;
                    }
                }

                // Final gate: the guards run with no id named and without skipping discarded
                // copies, and they may change the link. The prepared warning is shown only when
                // they allow reuse.
                bool blnPermitir = GuardasDeCopiasAntesDeReutilizar(intIdFactura, intResolucionBorrador, objRepositorio,
                    ref intOrigenParaVincular, null, blnOmitirDescartadas: false);
                if (blnPermitir && textoReintentoF != null)
                {
                    FacturacionWindows.Formularios.FrmMensaje.Mostrar(this,
                        FacturacionWindows.Formularios.MensajeConfig.Crear()
                            .ConTitulo("Reutilizar")
                            .ConMensaje(textoReintentoF)
                            .ComoAdvertencia()
                            .ConDetalleTecnico(detalleTecnicoF)
                            .MostrandoDetalleTecnico());
                }
                return blnPermitir;
            }

            // For a row that is not a draft, a grid that also showed it as not a draft means a
            // regular invoice. Only a trimmed status "PENDIENTE" is reviewed: Bloqueado or
            // AceptadaRegistrada refuse, and any other outcome allows reuse with no link.
            if (!blnLaGrillaDiceBorrador)
            {
                if ((objReserva.StatusCode ?? "").Trim() == "PENDIENTE")
                {
                    DesenlacePendienteSinConcluir desenlacePendiente = RevisarPendienteSinConcluir(intIdFactura, AccionSobrePendiente.Reutilizar);
                    if (desenlacePendiente == DesenlacePendienteSinConcluir.Bloqueado
                        || desenlacePendiente == DesenlacePendienteSinConcluir.AceptadaRegistrada)
                        return false;
                }
                return true;
            }

            // The grid showed a draft but the store now holds an invoice, so reuse is refused and
            // that invoice is shown.
            FacturacionWindows.Utilidades.LogBradavel.Escribir("INFO",
                "F8: el borrador Id " + intIdFactura + " no se reutiliza: la grilla decía borrador, pero ya es la factura " + objReserva.Numero);
            MostrarIntentoAnteriorYaFacturado(intIdFactura, objReserva.Numero, null);
            return false;
        }

        /// <summary>
        /// Overload for callers that do not need avisoDiagnosticoRetirado. It forwards all
        /// arguments, keeps the optional defaults of no named id and no skipping, and discards the
        /// flag, so its result and its change to the link match the full version.
        /// </summary>
        private bool GuardasDeCopiasAntesDeReutilizar(int intIdFactura, int intIdResolucionBorrador,
                                                      FacturacionWindows.Repositories.SqlServerFacturaVentaBorradorRepository objRepositorio,
                                                      ref int? intOrigenParaVincular, int? intIdYaNombrada = null, bool blnOmitirDescartadas = false)
        {
            return GuardasDeCopiasAntesDeReutilizar(intIdFactura, intIdResolucionBorrador, objRepositorio,
                ref intOrigenParaVincular, intIdYaNombrada, blnOmitirDescartadas, out bool avisoDiagnosticoRetirado);
        }

    }
}
