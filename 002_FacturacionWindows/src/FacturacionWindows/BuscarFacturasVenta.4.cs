/*
 * Handles four actions of the sales invoice search form: cancelling a draft without a credit note,
 * reusing a document as a new copy, bulk selection of resolutions in the list box, and resending
 * an accepted electronic document by email. Draft cancellation reads the row's reservation state
 * from the draft repository and runs a chain of guards, each of which shows an error and returns.
 * It then asks for confirmation, performs a conditional update and refreshes the grid through
 * btnBuscar_Click. DocumentoDeLaFilaF9 turns a reservation row into its prefixed number for those
 * messages. Reuse hands the selected id to a new IngresarFacturasVenta form through global and
 * static fields that are set just before the form is shown and cleared right after.
 */
#region ===== NAMESPACES =====

using FacturacionWindows.Services.Uso;
using Logica;
using System;
using System.Data;
using System.Globalization;
using System.Management;
using System.Net.Http;
using System.Windows.Forms;
using static System.Windows.Forms.DataVisualization.Charting.Chart;
#endregion

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        #region ===== F2 BORRADOR =====
        // Anulación sin NC de un borrador.
        // El estado de la tabla manda: la reserva puede cambiar mientras se lee el número en pantalla.
        private void AnularBorradorF9(int intIdFactura, string strNumeroGrilla)
        {
            // Resolution id that marks a row as a draft; the state read below must still carry it,
            // or the row is treated as already registered.
            int intIdBorrador = IdResolucionBorradorF6;
            // Starts as the number shown in the grid and is replaced by the table's number once
            // the state is read, so later messages name what the table holds.
            string strNumero = strNumeroGrilla;
            // Stays at MinValue if the state read fails, and the failure message in the catch is
            // built with whatever value it has at that point.
            DateTime dtmFechaInserto = DateTime.MinValue;

            // Names the step in progress; the catch puts it in the technical detail so a failure
            // shows whether it happened while reading, checking free numbers, checking the family
            // or cancelling.
            string strEtapa = "lectura del estado";
            // Becomes true only just before the conditional update; when true, the catch refreshes
            // the grid because the row may already be cancelled.
            bool bolReservaMarcada = false;

            try
            {
                Repositories.SqlServerFacturaVentaBorradorRepository bdrTextos =
                    new Repositories.SqlServerFacturaVentaBorradorRepository();

                // A null result means the row no longer exists, as the message below tells the
                // user.
                Models.ReservaFacturaVenta objEstado = bdrTextos.ObtenerEstadoReserva(intIdFactura);
                if (objEstado == null)
                {
                    Formularios.FrmMensaje.Error(this,
                        "El documento seleccionado ya no existe. Actualice la búsqueda.", null, "Anular Documento");
                    return;
                }

                // The grid may be stale: if the row has since left the draft resolution, the
                // cancellation is refused and the search is rerun so the grid shows the row as it
                // is now.
                if (objEstado.IdResolucion != intIdBorrador)
                {
                    // La fila ya no es un borrador: anular su número sin NC crearía un hueco en la numeración.
                    Formularios.FrmMensaje.Mostrar(this,
                        Formularios.MensajeConfig.Crear()
                            .ConTitulo("Anular Documento")
                            .ConMensaje(Utilidades.TextosConfirmacionNumero.F9BorradorYaRegistrado(
                                strNumeroGrilla, objEstado.FechaInserto, objEstado.Numero))
                            .ComoError()
                            .ConDetalleTecnico(Utilidades.TextosConfirmacionNumero.DetalleF9BorradorYaRegistrado(
                                intIdFactura, objEstado.Numero, objEstado.StatusCode))
                            .MostrandoDetalleTecnico());
                    btnBuscar_Click(this, EventArgs.Empty);
                    return;
                }

                // La reserva DIAN se lee de la tabla y no de la grilla.
                if (!string.IsNullOrWhiteSpace(objEstado.Numero)) strNumero = objEstado.Numero;
                dtmFechaInserto = objEstado.FechaInserto;

                string estadoReserva = objEstado.EstadoNumeroReservado;
                int? intNumeroReservado = objEstado.NumeroReservado;
                // Empty when the column is blank; otherwise the normalized code that the later
                // comparisons against P, O, L and F use.
                string strEstado = string.IsNullOrWhiteSpace(estadoReserva)
                    ? ""
                    : Models.EstadoReservaFactura.Normalizar(estadoReserva);
                // Diagnostic text from the stored provider response, used only in technical
                // details.
                string strDiagnostico = Utilidades.DiagnosticoReserva.SoloDiagnostico(objEstado.RespuestaSoenac);

                int intNumeracionStep;
                // The numbering step is parsed with invariant culture after trimming; a null or
                // non-numeric value leaves bolNumeracionLeida false and disables every check that
                // needs the prefix.
                bool bolNumeracionLeida = int.TryParse(
                    (objEstado.CorrelativoUnicoCarga ?? "").Trim(), NumberStyles.Integer,
                    CultureInfo.InvariantCulture, out intNumeracionStep);
                int intNumeroSoenac;
                // Number found in the stored JSON response, if any; together with the step it
                // identifies a candidate number that was never written to NumeroReservado.
                bool bolNumeroSoenac = Services.ConfirmacionNumeroService.LeerNumeroDelJson(
                    objEstado.JsonSoenac, out intNumeroSoenac);
                // Prefixed number of this row for the messages, or empty when it has none.
                string strDocumentoFila = DocumentoDeLaFilaF9(objEstado);

                // Fila recién creada sin reserva en ninguna columna: el envío puede seguir en curso.
                int intMinutosVigencia = bolNumeroSoenac
                    ? Utilidades.ReglasConfirmacionNumero.MinutosEnVueloVigente : 2;
                // A row with no state, no reserved number, no status code and no response is
                // blocked while young. The window is MinutosEnVueloVigente when the JSON holds a
                // number, otherwise 2 minutes. For example, with no JSON number a row inserted 1
                // minute ago is refused and one inserted 3 minutes ago goes on.
                if (string.IsNullOrWhiteSpace(estadoReserva) && !intNumeroReservado.HasValue
                    && string.IsNullOrWhiteSpace(objEstado.StatusCode)
                    && string.IsNullOrWhiteSpace(objEstado.RespuestaSoenac)
                    && objEstado.MinutosDesdeInserto <= intMinutosVigencia)
                {
                    MostrarErrorF9(
                        Utilidades.TextosConfirmacionNumero.F9BorradorEnEnvio(
                            strNumero, dtmFechaInserto, objEstado.MinutosDesdeInserto),
                        Utilidades.TextosConfirmacionNumero.DetalleF9BorradorEnEnvio(
                            intIdFactura, bolNumeroSoenac ? strDocumentoFila : null,
                            objEstado.MinutosDesdeInserto, intMinutosVigencia));
                    return;
                }

                // A reserved number whose state TieneNumeroSinResolver reports as unresolved
                // blocks the cancellation without any further lookup.
                bool bolConNumeroSinResolver = intNumeroReservado.HasValue && Models.EstadoReservaFactura.TieneNumeroSinResolver(estadoReserva);
                // A candidate is a JSON number with a readable step on a row that has no reserved
                // number, no state and no status code.
                bool bolCandidatoVigente = bolNumeracionLeida && bolNumeroSoenac && !intNumeroReservado.HasValue
                    && string.IsNullOrEmpty(estadoReserva) && string.IsNullOrEmpty(objEstado.StatusCode);
                if (!bolConNumeroSinResolver && bolCandidatoVigente)
                {
                    // El piso del rango se relee aquí: un candidato que lo alcanza también es numeración usada sin NC.
                    int? intPisoRango = bdrTextos.ObtenerPisoDelPrefijo(
                        intIdBorrador, PrefijoDeLaNumeracion(intNumeracionStep, true));
                    // For example, with a floor of 500 a JSON number of 512, or 500 itself, counts
                    // as used and blocks the cancellation, while 480 does not; a null floor never
                    // blocks.
                    bolConNumeroSinResolver = intPisoRango.HasValue && intNumeroSoenac >= intPisoRango.Value;
                }
                if (bolConNumeroSinResolver)
                {
                    strEstado = Models.EstadoReservaFactura.Normalizar(estadoReserva);
                    // State R still inside MinutosEnVueloVigente is reported as an ongoing send,
                    // like the young-row case above, but with no time window passed to the detail.
                    if (strEstado == "R" && objEstado.MinutosDesdeInserto <= Utilidades.ReglasConfirmacionNumero.MinutosEnVueloVigente)
                    {
                        MostrarErrorF9(
                            Utilidades.TextosConfirmacionNumero.F9BorradorEnEnvio(
                                strNumero, dtmFechaInserto, objEstado.MinutosDesdeInserto),
                            Utilidades.TextosConfirmacionNumero.DetalleF9BorradorEnEnvio(
                                intIdFactura, strDocumentoFila, objEstado.MinutosDesdeInserto, null));
                        return;
                    }
                    // State D counts as under validation when the response class is EnProceso or
                    // the trimmed status code is 98; any other unresolved case falls to the
                    // generic message in the else branch.
                    if (strEstado == "D" && (Utilidades.DiagnosticoReserva.LeerClase(objEstado.RespuestaSoenac) == Utilidades.ClaseFallaEnvio.EnProceso
                        || (objEstado.StatusCode ?? "").Trim() == "98"))
                    {
                        // "En proceso de validación" (code 98): no está confirmado DIAN; el papel no se
                        // toca hasta ver el desenlace.
                        int intHorasEnVuelo = objEstado.MinutosDesdeInserto / 60;
                        // Hours are whole by integer division: 150 minutes since insertion is
                        // shown as 2 hours, and anything under 60 minutes as 0.
                        MostrarErrorF9(
                            Utilidades.TextosConfirmacionNumero.F9BorradorEnValidacion(
                                strNumero, dtmFechaInserto, strDocumentoFila, intHorasEnVuelo),
                            Utilidades.TextosConfirmacionNumero.DetalleF9BorradorEnValidacion(
                                intIdFactura, intHorasEnVuelo, strDiagnostico));
                    }
                    else
                    {
                        // Cualquier otro número sin resolver: puede estar confirmado DIAN.
                        MostrarErrorF9(Utilidades.TextosConfirmacionNumero.F9BorradorConNumeroSinConfirmar(
                            strNumero, dtmFechaInserto, strDocumentoFila),
                            Utilidades.TextosConfirmacionNumero.DetalleF9BorradorConNumeroSinConfirmar(
                                intIdFactura, estadoReserva, strDiagnostico));
                    }
                    // Every unresolved-number path ends here without writing to the row.
                    return;
                }

                // 'P', u 'O' sin concluir: el número pudo quedar aceptado por la DIAN.
                if (strEstado == "P" || (strEstado == "O" && Utilidades.DiagnosticoReserva.EsOcupadoSinConcluir(objEstado.RespuestaSoenac)))
                {
                    // The free-row check below shows these same texts, except that it also names a
                    // closing document.
                    MostrarErrorF9(Utilidades.TextosConfirmacionNumero.F9BorradorPuedeEstarAceptado(
                        strNumero, dtmFechaInserto),
                        Utilidades.TextosConfirmacionNumero.DetalleF9BorradorPuedeEstarAceptado(
                            intIdFactura, estadoReserva, strDiagnostico, null));
                    return;
                }

                // Renglón libre: el número pudo aceptarse en otro intento; se revisa antes de anular.
                if (strEstado == "L" && bolNumeracionLeida && bolNumeroSoenac)
                {
                    // From here, a failure is reported under the free-numbers stage.
                    strEtapa = "renglón de libres";
                    string strBotonCierre;
                    bool bolLibreEnEvidencia;
                    // LibreEnRevisionParaF8 decides whether the free number still needs review and
                    // gives the closing document name for the detail; a false result lets the
                    // cancellation continue.
                    if (LibreEnRevisionParaF8(bdrTextos, intNumeracionStep, intNumeroSoenac, intIdBorrador,
                        out strBotonCierre, out bolLibreEnEvidencia))
                    {
                        MostrarErrorF9(Utilidades.TextosConfirmacionNumero.F9BorradorPuedeEstarAceptado(
                            strNumero, dtmFechaInserto),
                            Utilidades.TextosConfirmacionNumero.DetalleF9BorradorPuedeEstarAceptado(
                                intIdFactura, estadoReserva, strDiagnostico, strBotonCierre));
                        return;
                    }
                }

                // The family checks below stop at the first match, in this order: a copy with an
                // unresolved number, a family member under review, then an occupied copy without
                // an outcome.
                strEtapa = "familia";
                // Otra copia de la misma venta con número sin resolver.
                Models.CopiaDeBorrador objOtroIntento = bdrTextos.ObtenerCopiaConNumeroSinResolver(
                    intIdFactura, intIdBorrador);
                if (objOtroIntento != null)
                {
                    // The other copy's state is read again so the message can name its prefixed
                    // number; DocumentoDeLaFilaF9 returns empty if that read gives null.
                    string strBotonOtro = DocumentoDeLaFilaF9(bdrTextos.ObtenerEstadoReserva(objOtroIntento.Id));
                    MostrarErrorF9(Utilidades.TextosConfirmacionNumero.F9BorradorConOtroIntentoPendiente(
                        strNumero, dtmFechaInserto,
                        Utilidades.TextosConfirmacionNumero.NombrarOtroIntentoF9(strBotonOtro, objOtroIntento.Numero, objOtroIntento.FechaInserto)),
                        Utilidades.TextosConfirmacionNumero.UnirDetalleF9(
                            Utilidades.TextosConfirmacionNumero.LineaIdFila(intIdFactura),
                            "Copia Id " + objOtroIntento.Id.ToString(CultureInfo.InvariantCulture),
                            "estado " + Models.EstadoReservaFactura.Describir(objOtroIntento.EstadoNumeroReservado)
                                + (objOtroIntento.Anulado ? " (anulada)" : ""),
                            objOtroIntento.Diagnostico));
                    return;
                }

                string strFormularioFamiliar;
                string strFilaFamiliar;
                Models.ReservaFacturaVenta objFilaFamiliar;
                // Of the values FamiliarEnRevision returns, only the form name, the row text and
                // the row object are used in the message.
                if (FamiliarEnRevision(bdrTextos, intIdFactura, intIdBorrador,
                    out int intIdFilaFamiliar, out bool bolFilaFamiliarAnulada,
                    out bool bolFamiliarCobrada, out bool bolFamiliarPendienteCobro,
                    out strFormularioFamiliar, out strFilaFamiliar, out objFilaFamiliar))
                {
                    MostrarErrorF9(Utilidades.TextosConfirmacionNumero.F9BorradorConOtroIntentoPendiente(
                        strNumero, dtmFechaInserto,
                        Utilidades.TextosConfirmacionNumero.NombrarOtroIntentoF9(strFormularioFamiliar, objFilaFamiliar.Numero, objFilaFamiliar.FechaInserto)),
                        Utilidades.TextosConfirmacionNumero.LineaIdFila(intIdFactura) + " · " + strFilaFamiliar);
                    return;
                }

                // Una copia "ocupado" de la familia sin desenlace confirmado: el documento puede
                // aparecer todavía en el repertorio.
                Models.CopiaDeBorrador objCopiaRevision = bdrTextos.ObtenerCopiaOcupadaSinConcluirDeLaFamilia(intIdFactura, intIdBorrador);
                // Both conditions must hold: the repository must return an occupied copy, and
                // CopiaOcupadaSinConcluir, called with true as its last argument, must confirm it.
                if (objCopiaRevision != null
                    && CopiaOcupadaSinConcluir(bdrTextos, objCopiaRevision.Id, intIdBorrador,
                        out string strIdOcupado, out string strNumeroOcupado, out string strFechaOcupado, true))
                {
                    // This state may be null, so its number and date fall back to null and
                    // MinValue in the message.
                    Models.ReservaFacturaVenta objFilaOcupada = bdrTextos.ObtenerEstadoReserva(objCopiaRevision.Id);
                    string strBotonRevision = DocumentoDeLaFilaF9(objFilaOcupada);
                    MostrarErrorF9(Utilidades.TextosConfirmacionNumero.F9BorradorConOtroIntentoPendiente(
                        strNumero, dtmFechaInserto,
                        Utilidades.TextosConfirmacionNumero.NombrarOtroIntentoF9(strBotonRevision, objFilaOcupada == null ? null : objFilaOcupada.Numero,
                            objFilaOcupada == null ? DateTime.MinValue : objFilaOcupada.FechaInserto)),
                        Utilidades.TextosConfirmacionNumero.LineaIdFila(intIdFactura) + " · "
                        + DetalleFamiliarSinConcluir(objCopiaRevision.Id, objCopiaRevision.Anulado, strIdOcupado, strNumeroOcupado));
                    return;
                }

                // Si otra fila de la misma venta ya está facturada o pendiente, el aviso sobre el dinero lo indica.
                int? intIdOrigen = objEstado.IdFacturaVentaOrigen;
                // The family is identified by the origin row when this row is a copy, otherwise by
                // this row's own id.
                int intIdFamilia = intIdOrigen.HasValue ? intIdOrigen.Value : objEstado.Id;
                // Default money warning, kept when no invoiced or pending sibling is found and the
                // state is not F.
                string strRegla = "Si el cliente pagó esta venta y no la va a facturar, devuélvale el dinero: "
                               + "ese pago no quedó registrado en la caja.";
                string strLineaClienteA = null;
                // An invoiced sibling takes precedence; the pending lookup runs only when none is
                // found.
                int? intIdConFactura = bdrTextos.ObtenerIdFilaFacturadaDeLaFamilia(intIdFamilia, intIdBorrador);
                Models.ReservaFacturaVenta objConFactura = intIdConFactura.HasValue
                    ? bdrTextos.ObtenerEstadoReserva(intIdConFactura.Value) : null;
                Models.ReservaFacturaVenta objConAceptado = null;
                if (objConFactura == null)
                {
                    // Sin factura en la familia, se busca un documento pendiente de cobro.
                    System.Nullable<int> intIdConPendiente = bdrTextos.ObtenerIdFilaPendienteDeLaFamilia(intIdFamilia, intIdBorrador);
                    objConAceptado = intIdConPendiente.HasValue
                        ? bdrTextos.ObtenerEstadoReserva(intIdConPendiente.Value) : null;
                }
                if (objConFactura != null)
                {
                    strRegla = Utilidades.TextosConfirmacionNumero.F9DineroYaFacturada(objConFactura.Numero);
                    strLineaClienteA = Utilidades.TextosConfirmacionNumero.LineaIdFila(
                        "de la factura " + (objConFactura.Numero ?? "").Trim(), objConFactura.Id);
                }
                else if (objConAceptado != null)
                {
                    strRegla = Utilidades.TextosConfirmacionNumero.F9DineroYaGuardadaPendiente(objConAceptado.Numero);
                    strLineaClienteA = Utilidades.TextosConfirmacionNumero.LineaIdFila(
                        "del documento pendiente " + (objConAceptado.Numero ?? "").Trim(), objConAceptado.Id);
                }
                else if (strEstado == "F")
                {
                    // Estado 'F': el cierre registró el número en otra fila.
                    DescribirCierrePorOtraFila(
                        bdrTextos, objEstado.RespuestaSoenac, !objEstado.IdFacturaVentaOrigen.HasValue, intIdFamilia,
                        out System.Nullable<int> intIdCierreDistinto, out bool bolCierreDocumentadoDistinto);
                    // The closing row is read only when DescribirCierrePorOtraFila reports a
                    // documented different closing, EsCierreVentaDistintaF6 is false and an id
                    // came back.
                    Models.ReservaFacturaVenta objFacturaCierreDistinto = bolCierreDocumentadoDistinto
                        && !EsCierreVentaDistintaF6(objEstado.RespuestaSoenac) && intIdCierreDistinto.HasValue
                        ? bdrTextos.ObtenerEstadoReserva(intIdCierreDistinto.Value) : null;
                    // The invoice number is quoted only if the closing row exists, is outside the
                    // draft resolution and is not cancelled; otherwise the user is told to review
                    // it with F6 before returning any money.
                    strRegla = objFacturaCierreDistinto != null && objFacturaCierreDistinto.IdResolucion != intIdBorrador
                        && !objFacturaCierreDistinto.Anulado
                        ? Utilidades.TextosConfirmacionNumero.F9DineroYaFacturada(objFacturaCierreDistinto.Numero)
                        : "El documento del intento anterior de esta venta quedó registrado en otra factura y "
                          + "hay que revisar si es esta misma venta. No le devuelva dinero al cliente sin "
                          + "revisarlo antes: seleccione el borrador y oprima F6 para ver el detalle.";
                    // UnirDetalleF9 receives null for a missing closing id or a blank diagnostic.
                    strLineaClienteA = Utilidades.TextosConfirmacionNumero.UnirDetalleF9(
                        intIdCierreDistinto.HasValue
                            ? Utilidades.TextosConfirmacionNumero.LineaIdFila("de la factura del cierre", intIdCierreDistinto.Value) : null,
                        string.IsNullOrWhiteSpace(strDiagnostico) ? null : "Respuesta del cierre: " + strDiagnostico);
                }

                // La pregunta es antes de cualquier escritura: sin el "Sí" este método no anula nada.
                if (Formularios.FrmMensaje.Mostrar(this,
                    Formularios.MensajeConfig.Crear()
                        .ConTitulo("Anular Documento")
                        .ConMensaje(Utilidades.TextosConfirmacionNumero.F9PreguntaAnularBorrador(
                            strNumero, dtmFechaInserto, strRegla))
                        .ComoPregunta()
                        .ConBotonPorDefecto(2)
                        .ConDetalleTecnico(Utilidades.TextosConfirmacionNumero.DetalleF9PreguntaAnularBorrador(
                            intIdFactura, estadoReserva, strLineaClienteA))
                        .MostrandoDetalleTecnico()) != Formularios.ResultadoMensaje.Si)
                {
                    // Any result other than Si, including closing the dialog, returns without
                    // writing anything.
                    return;
                }

                strEtapa = "anulación";
                // Set before the call, so that an exception thrown by the update itself still
                // triggers the grid refresh in the catch.
                bolReservaMarcada = true;
                // Si el estado ya no coincide con el mostrado en la pregunta, no se anula nada.
                int intFilasAfectadas = bdrTextos.AnularBorradorSiSigueIgual(
                    intIdFactura, intIdBorrador, estadoReserva, intNumeroReservado, VariablesGlobales.IdUsuario);
                // The update receives the state and reserved number read earlier; zero affected
                // rows means the row changed in the meantime, so nothing was cancelled and the
                // grid is refreshed to show its new state.
                if (intFilasAfectadas == 0)
                {
                    MostrarErrorF9(Utilidades.TextosConfirmacionNumero.F9BorradorCambioAlAnular(
                            strNumero, dtmFechaInserto),
                        Utilidades.TextosConfirmacionNumero.DetalleF9BorradorCambioAlAnular(
                            intIdFactura, estadoReserva, intNumeroReservado));
                    btnBuscar_Click(this, EventArgs.Empty);
                    return;
                }

                // Logged only after a row was affected; a blank state is written as (vacío).
                Utilidades.LogBradavel.Escribir("INFO",
                    "F9: borrador Id " + intIdFactura + " anulado sin NC, estado "
                    + (string.IsNullOrWhiteSpace(estadoReserva) ? "(vacío)" : estadoReserva.Trim()));

                Formularios.FrmMensaje.Mostrar(this,
                    Formularios.MensajeConfig.Crear()
                        .ConTitulo("Anular Documento")
                        .ConMensaje(Utilidades.TextosConfirmacionNumero.F9BorradorAnulado(
                            strNumero, dtmFechaInserto))
                        .ComoExito()
                        .ConDetalleTecnico(Utilidades.TextosConfirmacionNumero.LineaIdFila(intIdFactura))
                        .MostrandoDetalleTecnico());

                // This refresh runs inside the try, so a failure here is reported as a
                // cancellation failure with the stage still set to anulación.
                btnBuscar_Click(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Every failure is logged with the full exception before anything is shown.
                Utilidades.LogBradavel.Escribir("ERROR",
                    "BuscarFacturasVenta.btnAnular_Click (borrador Id " + intIdFactura + "): " + ex);

                if (bolReservaMarcada)
                {
                    // The refresh has its own try, so a second failure is only logged and the
                    // error message below is still shown.
                    try
                    {
                        // La fila pudo quedar anulada: se refresca la lista.
                        btnBuscar_Click(this, EventArgs.Empty);
                    }
                    catch (Exception exRefresco)
                    {
                        Utilidades.LogBradavel.Escribir("ERROR",
                            "BuscarFacturasVenta.btnAnular_Click (borrador Id " + intIdFactura + "): no se pudo refrescar la lista: " + exRefresco);
                    }
                }

                // F9BorradorFalla receives bolReservaMarcada so its text can differ when the row
                // may already be cancelled; the number and date are whatever had been read before
                // the failure.
                Formularios.FrmMensaje.Mostrar(this,
                    Formularios.MensajeConfig.Crear()
                        .ConTitulo("Anular Documento")
                        .ConMensaje(Utilidades.TextosConfirmacionNumero.F9BorradorFalla(strNumero, dtmFechaInserto, bolReservaMarcada))
                        .ComoError()
                        .ConDetalleTecnico(Utilidades.TextosConfirmacionNumero.DetalleF9BorradorFalla(intIdFactura, strEtapa, ex.ToString()))
                        .MostrandoDetalleTecnico());
            }
        }

        /// <summary>
        /// Shows a blocking error with the Anular Documento title and the technical detail
        /// expanded; most guards of the draft cancellation report through it.
        /// </summary>
        private void MostrarErrorF9(string strMensaje, string strDetalleTecnico)
        {
            Formularios.FrmMensaje.Mostrar(this,
                Formularios.MensajeConfig.Crear()
                    .ConTitulo("Anular Documento")
                    .ConMensaje(strMensaje)
                    .ComoError()
                    .ConDetalleTecnico(strDetalleTecnico)
                    .MostrandoDetalleTecnico());
        }

        // Número DIAN de la fila con su prefijo, o vacío si no tiene.
        private static string DocumentoDeLaFilaF9(Models.ReservaFacturaVenta objFila)
        {
            // A null row, which ObtenerEstadoReserva can return, yields an empty string.
            if (objFila == null) return "";
            // The step is parsed the same way as in AnularBorradorF9; if parsing fails, false is
            // passed on to PrefijoDeLaNumeracion.
            bool bolStepLeido = int.TryParse(
                (objFila.CorrelativoUnicoCarga ?? "").Trim(), NumberStyles.Integer,
                CultureInfo.InvariantCulture, out int intPasoNumeracion);
            // NumeroReservado wins over the JSON number, and with neither the value is 0. For
            // example, a row with no reserved number and 1234 in the JSON gives the prefix
            // followed by 1234.
            int intNumeroLeido = objFila.NumeroReservado
                ?? (Services.ConfirmacionNumeroService.LeerNumeroDelJson(objFila.JsonSoenac, out int intNumeroSoenac)
                    ? intNumeroSoenac : 0);
            // Zero or negative numbers yield an empty string instead of a bare prefix.
            return intNumeroLeido > 0
                ? PrefijoDeLaNumeracion(intPasoNumeracion, bolStepLeido)
                  + intNumeroLeido.ToString(CultureInfo.InvariantCulture)
                : "";
        }
        #endregion
        #region ===== F8 REUTILIZAR =====
        /// <summary>
        /// Opens the selected document as a new sale in IngresarFacturasVenta and closes this form,
        /// but only after ConfirmarAntesDeReutilizar has passed for the selected row.
        /// </summary>
        private void btnReutilizar_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "btnReutilizar"))
            {
            // Separates failures that happen before the copy window appears from those after it,
            // because each needs a different message.
            bool bolDocumentoYaAbrio = false;
            try
            {
                if (grvFacturasVenta.SelectedRows.Count > 0)
                {
                    int intIdFactura = Convert.ToInt32(grvFacturasVenta.SelectedRows[0].Cells["Id"].Value);
                    // A draft is detected by comparing the IdResolucion cell, as text, with the
                    // Borrador enum value written in invariant culture.
                    bool bolBorradorF2 = Convert.ToString(grvFacturasVenta.SelectedRows[0].Cells["IdResolucion"].Value)
                                         == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador).ToString(
                                             CultureInfo.InvariantCulture);

                    // Antes del duplicado: si este borrador dejó un envío por confirmar, se aclara
                    // ahí y nunca en la copia.
                    int? intBorradorOrigen;
                    try
                    {
                        // A false result returns without opening anything; on true,
                        // intBorradorOrigen holds the value handed to the new form.
                        if (!ConfirmarAntesDeReutilizar(intIdFactura, bolBorradorF2, out intBorradorOrigen))
                            return;
                    }
                    catch (Exception exConfirmar)
                    {
                        // Esta falla de la revisión previa es anterior a abrir la copia.
                        Utilidades.LogBradavel.Escribir("ERROR",
                            "F8: error al revisar el documento Id " + intIdFactura + " antes de reutilizarlo: " + exConfirmar);
                        Formularios.FrmMensaje.Mostrar(this,
                            Formularios.MensajeConfig.Crear()
                                .ConTitulo("Reutilizar")
                                .ConMensaje("No se pudo revisar el documento antes de reutilizarlo, así que no se abrió la copia. Intente de nuevo; si el error se repite, envíe una foto de este mensaje a soporte.")
                                .ComoError()
                                .ConDetalleTecnico(exConfirmar.ToString())
                                .MostrandoDetalleTecnico());
                        return;
                    }

                    // The new form receives the source id through these globals and the static
                    // BorradorOrigenDelF8, which are set before it is created and shown.
                    VariablesGlobales.OriBuscarFacturaVenta = true;
                    VariablesGlobales.IdFacturasVentaReutilizar = intIdFactura;
                    // El borrador de origen viaja con la copia.
                    IngresarFacturasVenta.BorradorOrigenDelF8 = intBorradorOrigen;
                    IngresarFacturasVenta frmIngresarFacturasVenta = new IngresarFacturasVenta();
                    frmIngresarFacturasVenta.Show();

                    // La copia ya se abrió: una falla en lo que sigue no puede mostrarse como "no se abrió".
                    bolDocumentoYaAbrio = true;
                    // The values are cleared right after Show, so the new form has to take what it
                    // needs from them while it is being created or shown.
                    VariablesGlobales.OriBuscarFacturaVenta = false;
                    VariablesGlobales.IdFacturasVentaReutilizar = null;
                    IngresarFacturasVenta.BorradorOrigenDelF8 = null;
                    Dispose();
                    Close();
                }
                else
                {
                    // With no selected row, nothing opens.
                    Formularios.FrmMensaje.Error(this, "No ha seleccionado ningún documento.", null, "Reutilizar");
                }
            }
            catch (Exception ex)
            {
                if (bolDocumentoYaAbrio)
                {
                    Utilidades.LogBradavel.Escribir("WARN",
                        "F8: la copia del documento ya se abrió, pero falló el cierre de Buscar Facturas: " + ex);
                    // The owner is null when this form is already disposed, since the failure may
                    // come after Dispose.
                    Formularios.FrmMensaje.Mostrar(IsDisposed ? null : (IWin32Window)this,
                        Formularios.MensajeConfig.Crear()
                            .ConTitulo("Reutilizar")
                            .ConMensaje("La copia del documento ya se abrió en otra ventana, pero hubo un error al cerrar Buscar Facturas. Siga trabajando en la ventana abierta y no reutilice el documento otra vez. Si el error se repite, envíe una foto de este mensaje a soporte.")
                            .ComoAdvertencia()
                            .ConDetalleTecnico(ex.ToString())
                            .MostrandoDetalleTecnico());
                }
                else
                {
                    // Any failure before the copy opened, such as a non-numeric Id cell or an
                    // error while creating the form, ends here.
                    Utilidades.LogBradavel.Escribir("ERROR", "F8: error al abrir el documento para reutilizarlo: " + ex);
                    Formularios.FrmMensaje.Mostrar(IsDisposed ? null : (IWin32Window)this,
                        Formularios.MensajeConfig.Crear()
                            .ConTitulo("Reutilizar")
                            .ConMensaje("No se pudo abrir el documento para reutilizarlo. Intente de nuevo; si el error se repite, envíe una foto de este mensaje a soporte.")
                            .ComoError()
                            .ConDetalleTecnico(ex.ToString())
                            .MostrandoDetalleTecnico());
                }
            }
            }
        }
        #endregion
        #region ===== FLUJO =====
        /// <summary>
        /// Selects every resolution in the list except quotations and drafts, after first clearing
        /// the current selection.
        /// </summary>
        private void btnTodasResoluciones_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "btnTodasResoluciones"))
            try
            {
                lsbResoluciones.ClearSelected();

                for (int i = 0; i < lsbResoluciones.Items.Count; i++)
                {
                    // The first column of each bound row is compared as text with the two enum
                    // values; an item matching either one stays unselected.
                    if (((DataRowView)lsbResoluciones.Items[i]).Row.ItemArray[0].ToString() != Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Cotizaciones).ToString()
                        && ((DataRowView)lsbResoluciones.Items[i]).Row.ItemArray[0].ToString() != Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador).ToString())
                        lsbResoluciones.SelectedItems.Add(lsbResoluciones.Items[i]);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
            }

        }

        /// <summary>
        /// Clears the resolution selection without changing the list contents.
        /// </summary>
        private void btnLimpiarResoluciones_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "btnLimpiarResoluciones"))
            try
            {
                lsbResoluciones.ClearSelected();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
            }

        }

        #endregion
        #region ===== REENVIAR FE =====
        /// <summary>
        /// Opens the email resend dialog for a selected electronic invoice or POS document that
        /// DIAN already accepted, taking its data from the grid row and its custom PDF from the
        /// database.
        /// </summary>
        private void btnReenviarFE_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "btnReenviarFE"))
            try
            {
                var row = grvFacturasVenta.CurrentRow;
                // A null current row, or the grid's new-row placeholder, has no document to send.
                if (row == null || row.IsNewRow)
                {
                    MessageBox.Show("Selecciona una Factura Electrónica o POS Electrónico.", "Reenviar FE",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Tipo de Resolución (TipoResolucion) debe ser Electrónica o POS
                int tipoResolucion = Convert.ToInt32(row.Cells["TipoResolucion"].Value);
                bool esFE = tipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica);
                bool esPOS = tipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.POS);

                // Any other resolution type is refused before any data is read.
                if (!esFE && !esPOS)
                {
                    MessageBox.Show("Esta función solo está disponible para Facturas Electrónicas o POS Electrónicos.",
                        "Reenviar FE", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // UUID no vacío => aceptada por DIAN (la columna puede llamarse uuid o CUFE)
                string uuid = GetStr(row, "uuid", "UUID", "CUFE");
                // A blank UUID is treated as not accepted, and only accepted documents go on.
                if (string.IsNullOrWhiteSpace(uuid))
                {
                    MessageBox.Show("Esta Factura Electrónica o POS Electrónico aún no ha sido aceptad@ por la DIAN. Solo se pueden reenviar Documentos Electrónicos ya Transmitidos y Aceptados por la DIAN.",
                        "Reenviar FE", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                int idFactura = GetInt(row, "Id", "ID");
                string numeroFactura = GetStr(row, "Numero");

                Logica.FacturasVenta logF = new Logica.FacturasVenta { Id = idFactura };
                // Loads the stored PDF into logF.DT; the first row's PdfBase64FE is read, so a
                // result with no rows throws and ends in the catch below.
                logF.ConsultarFacturasVentaPDFBase64FE();
                string pdfBase64 = logF.DT.Rows[0]["PdfBase64FE"]?.ToString();

                // A missing custom PDF is only a warning: the dialog still opens with the empty
                // value, and the message says the default template will be used.
                if (string.IsNullOrWhiteSpace(pdfBase64))
                {
                    MessageBox.Show("Esta Factura Electrónica o POS Electrónico no tiene cread@ la plantilla personalizada del PDF. Se enviará el correo con la plantilla por defecto.",
                        "Reenviar FE", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                string tipoDocumento = esFE ? "Factura Electrónica" : "DE/POS Electrónico";
                string clienteNombre = GetStr(row, "NombresApellidosNombreComercialRazonSocial", "CLIENTE");
                string nit = GetStr(row, "NumeroDocumentoIdentidadCompleto", "Nit", "NIT");
                DateTime fecha = GetDate(row, "Fecha", "FECHA");

                // Several possible column names are passed for the total, as for the client, NIT
                // and date above.
                decimal total = GetDec(row, "TotalNeto", "NETO", "Total", "TotalFinal");

                // The dialog is modal over this form and is disposed when the using block ends.
                using (var frm = new FrmReenviarFE_Email())
                {
                    frm.CargarDatosFactura(
                        idFactura: idFactura,
                        numero: numeroFactura,
                        tipoDocumento: tipoDocumento,
                        cliente: clienteNombre,
                        nit: nit,
                        fecha: fecha,
                        total: total,
                        uuid: uuid,
                        pdfBase64FE: pdfBase64
                    );

                    frm.StartPosition = FormStartPosition.CenterParent;
                    frm.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing cell or a failed query, shows only the exception
                // message.
                MessageBox.Show("Error: " + ex.Message, "Reenviar FE", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion
    }
}
