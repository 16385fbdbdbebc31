/*
 * Saves the sale shown on the entry form. One click handler checks the screen and reloads the
 * chosen numbering. It builds the sale header from the form totals, then inserts it or updates the
 * sale being edited, and rewrites every item line. For each product line it recalculates the
 * product's stock. Cash sales then get their receipt, and non-electronic numberings advance their
 * counter. Electronic and POS numberings reserve a number and send the document before the sale is
 * confirmed, printed and the screen reset. Small helpers read optional DataTable columns as
 * nullable values and turn form text into amounts rounded to two decimals.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        /// <summary>
        /// F12: guarda la venta de la pantalla. La venta electrónica (FE o POS) se registra como
        /// borrador, recibe su número y se envía; las demás se registran con su numeración. La
        /// venta de contado deja su comprobante de ingreso con los medios de pago. Con la venta
        /// confirmada se imprime y la pantalla sigue con la siguiente venta.
        /// </summary>
        private void btnGuardar_Click(object sender, EventArgs e)
        {
            // The usage scope wraps the whole save, early returns included, so it is disposed on
            // every exit path.
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnGuardar"))
            {
                // This return comes before Iniciar and before the try, so the attempt is never
                // started and the finally block does not run for it.
                if (FrenarPorItemEnModificacion("guardar", "Guardar")) return;
                // A running or blocked attempt (a sale saved but not confirmed) keeps the entry.
                if (!_guardado.Iniciar()) return;
                // The try opens only after Iniciar succeeded, so the TerminarIntento call in
                // finally pairs with each started attempt, including the validation returns below.
                try
                {
                    DataTable detalle = VariablesGlobales.FacturasVentaDetalle;
                    // A value here means an existing sale is being edited. It selects update over
                    // insert, skips the payment-coverage check and the counter advance, and is
                    // cleared only after confirmation.
                    int? intIdModificar = VariablesGlobales.IdFacturasVentaModificar;
                    string strError = "";
                    // The checks run in order and only the first failure is reported. For a new
                    // cash sale with a total of 50,000, payments of 30,000 and 20,000 pass, and so
                    // would 60,000 in cash. Payments of 30,000 and 19,000 are refused.
                    if (ddlClientes.SelectedValue == null || ddlClientes.SelectedValue.ToString() == "-1")
                        strError = "El Cliente es requerido.";
                    else if (detalle == null || detalle.Rows.Count == 0)
                        strError = "La Factura de Venta debe tener al menos un ítem.";
                    else if (EsContado() && !intIdModificar.HasValue && decimal.Round(SumarMediosPago(), 2) < ValorDe(txtTotalAPagar.Text))
                        strError = "Los medios de pago no cubren el Total a Pagar.";
                    if (strError.Length > 0)
                    {
                        FrmMensaje.Error(this, strError, null, "Guardar");
                        return;
                    }

                    // Rows[0] takes the first row returned for the selected numbering. An empty
                    // result throws and ends in the catch block with the save-error message.
                    Logica.ResolucionesFacturasVenta objNumeracion = new Logica.ResolucionesFacturasVenta();
                    objNumeracion.Id = Convert.ToInt32(ddlResolucion.SelectedValue);
                    objNumeracion.ConsultarResolucionesFacturaVenta(VariablesGlobales.Propietario);
                    DataRow filaNumeracion = objNumeracion.DT.Rows[0];
                    int intIdNumeracion = Convert.ToInt32(filaNumeracion["Id"]);
                    int intTipoResolucion = Convert.ToInt32(filaNumeracion["Tipo"]);
                    string strPrefijo = filaNumeracion["Prefijo"].ToString();
                    // NumeroActual becomes the draft's provisional number on the electronic path;
                    // other numberings store the number typed in txtNumero.
                    string strNumero = filaNumeracion["NumeroActual"].ToString();
                    bool blnElectronica = intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica)
                        || intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.POS);

                    if (blnElectronica)
                    {
                        // The sentinel result ends the save without any message from this method;
                        // any other non-empty text is shown as the error.
                        string strValidacion = ValidacionesFE(strPrefijo, strNumero, intIdNumeracion, true);
                        if (strValidacion == "ValidacionNoPasada") return;
                        if (strValidacion.Length > 0)
                        {
                            FrmMensaje.Error(this, strValidacion, null, "Guardar");
                            return;
                        }
                    }

                    Logica.FacturasVenta objFactura = new Logica.FacturasVenta();
                    objFactura.IdEmpresa = VariablesGlobales.IdEmpresa;
                    // The electronic sale waits as a draft until its number is reserved and sent.
                    objFactura.IdResolucion = blnElectronica ? Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador) : intIdNumeracion;
                    objFactura.Numero = blnElectronica ? strNumero : txtNumero.Text;
                    // El vínculo del borrador con su numeración (lo exige la reserva del número).
                    if (blnElectronica) objFactura.CorrelativoUnicoCarga = intIdNumeracion.ToString(CultureInfo.InvariantCulture);
                    objFactura.Fecha = txtFecha.Value;
                    // The payment-method id is the text before the first dot of the combo text, so
                    // "2.xxx" gives 2.
                    objFactura.IdFormaPago = Convert.ToInt32(ddlFormaPago.Text.Split('.')[0]);
                    objFactura.FechaVencimiento = txtFechaVencimiento.Value;
                    objFactura.IdCliente = Convert.ToInt32(ddlClientes.SelectedValue);
                    objFactura.TotalBruto = ValorDe(txtTotalBruto.Text);
                    objFactura.TotalDescuento = ValorDe(txtTotalDescuento.Text);
                    objFactura.TotalIva = ValorDe(txtTotalIva.Text);
                    objFactura.ReteIva = ValorDe(txtReteIva.Text);
                    objFactura.ReteIca = ValorDe(txtReteIca.Text);
                    objFactura.ReteRenta = ValorDe(txtReteRenta.Text);
                    // TotalNeto is taken from the control's Value and is not passed through
                    // ValorDe, so no two-decimal rounding is applied to it here.
                    objFactura.TotalNeto = txtTotalNeto.Value;
                    objFactura.TotalAPagar = ValorDe(txtTotalAPagar.Text);
                    objFactura.ImpuestoBolsa = ValorDe(txtImpuestoBolsa.Text);
                    objFactura.DineroRecibido = ValorDe(txtDineroRecibido.Text);
                    objFactura.DineroDevuelto = ValorDe(txtDineroDevuelto.Text);
                    objFactura.Observaciones = txtObservaciones.Text;
                    objFactura.Anulado = false;
                    objFactura.IdEmpleadoElaboro = EmpleadoElaboro();
                    objFactura.IdUsuarioInserto = VariablesGlobales.IdUsuario;
                    objFactura.IdUsuarioModifico = VariablesGlobales.IdUsuario;
                    // This runs after every header field is set and before any database write.
                    objFactura.ValidarDecimalesGuardado();

                    // The saved id is handed to _guardado right after the header write, before the
                    // lines, payments and sending. Any later failure therefore happens with the
                    // sale already stored and its id registered.
                    _guardado.IniciarPersistencia();
                    int intIdFactura;
                    if (intIdModificar.HasValue)
                    {
                        // La factura modificada conserva su número: se actualiza y se reemplaza su detalle.
                        objFactura.Id = intIdModificar;
                        objFactura.ModificarFacturasVentaWindows();
                        intIdFactura = intIdModificar.Value;
                        // The stored lines are deleted one by one by their id, and every current
                        // row is inserted again below, so an edit always replaces the whole
                        // detail.
                        Logica.FacturasVentaDetalle objDetalleAnterior = new Logica.FacturasVentaDetalle();
                        objDetalleAnterior.IdFacturaVenta = intIdFactura;
                        objDetalleAnterior.ConsultarFacturasVentaDetalle();
                        foreach (DataRow filaAnterior in objDetalleAnterior.DT.Rows)
                        {
                            Logica.FacturasVentaDetalle objBorrar = new Logica.FacturasVentaDetalle();
                            objBorrar.Id = Convert.ToInt32(filaAnterior["Id"]);
                            objBorrar.EliminarFacturasVentaDetalle();
                        }
                    }
                    else
                    {
                        objFactura.IngresarFacturasVenta();
                        intIdFactura = objFactura.IdGenerado;
                    }
                    _guardado.RegistrarPersistencia(intIdFactura);

                    // Only rows marked Deleted are skipped. Rows in any other state, unchanged
                    // rows loaded from the edited sale included, are inserted as new lines.
                    foreach (DataRow fila in detalle.Rows)
                    {
                        if (fila.RowState == DataRowState.Deleted) continue;
                        Logica.FacturasVentaDetalle objDetalle = new Logica.FacturasVentaDetalle();
                        objDetalle.IdFacturaVenta = intIdFactura;
                        objDetalle.IdTipoItem = EnteroDeFila(fila, "IdTipoItem");
                        objDetalle.IdProducto = EnteroDeFila(fila, "IdProducto");
                        objDetalle.IdServicio = EnteroDeFila(fila, "IdServicio");
                        objDetalle.Cantidad = DecimalDeFila(fila, "Cantidad");
                        objDetalle.ValorUnitario = DecimalDeFila(fila, "ValorUnitario");
                        objDetalle.ValorBruto = DecimalDeFila(fila, "ValorBruto");
                        objDetalle.PorDescuento = DecimalDeFila(fila, "PorDescuento");
                        objDetalle.ValorDescuento = DecimalDeFila(fila, "ValorDescuento");
                        objDetalle.PorIva = DecimalDeFila(fila, "PorIva");
                        objDetalle.ValorIva = DecimalDeFila(fila, "ValorIva");
                        objDetalle.PorImpuestoConsumo = DecimalDeFila(fila, "PorImpuestoConsumo");
                        objDetalle.ValorImpuestoConsumo = DecimalDeFila(fila, "ValorImpuestoConsumo");
                        objDetalle.IdTipoImpuestoSaludable = EnteroDeFila(fila, "IdTipoImpuestoSaludable");
                        // La línea agregada en pantalla lleva el porcentaje con su signo ("19%", "$ 0,00"), como lo lee Modificar ítem.
                        objDetalle.PorcentajeImpuestoSaludable = DecimalDeFila(fila, "PorcentajeImpuestoSaludable")
                            ?? (fila.Table.Columns.Contains("ImpuestoSaludableUnitarioConSigno") && fila["ImpuestoSaludableUnitarioConSigno"] != DBNull.Value
                                ? ValorDe(fila["ImpuestoSaludableUnitarioConSigno"].ToString().Replace("%", "").Replace("$", "").Trim()) : (decimal?)null);
                        objDetalle.ValorImpuestoSaludable = DecimalDeFila(fila, "ValorImpuestoSaludable");
                        objDetalle.ValorNeto = DecimalDeFila(fila, "ValorNeto");
                        objDetalle.IdQuavovel_Motos = EnteroDeFila(fila, "IdQuavovel_Motos");
                        objDetalle.IdContactosCliente = EnteroDeFila(fila, "IdContactosCliente");
                        // The document number and the service date are set only when their column
                        // exists and holds a value; an empty date text is also skipped.
                        if (fila.Table.Columns.Contains("NumDocumentoRequerido") && fila["NumDocumentoRequerido"] != DBNull.Value)
                            objDetalle.NumDocumentoRequerido = fila["NumDocumentoRequerido"].ToString();
                        if (fila.Table.Columns.Contains("FechaProductoServicio") && fila["FechaProductoServicio"] != DBNull.Value
                            && fila["FechaProductoServicio"].ToString().Length > 0)
                            objDetalle.FechaProductoServicio = Convert.ToDateTime(fila["FechaProductoServicio"]);
                        objDetalle.IdUsuarioInserto = VariablesGlobales.IdUsuario;
                        objDetalle.IdUsuarioModifico = VariablesGlobales.IdUsuario;
                        objDetalle.IngresarFacturasVentaDetalle();
                        // Only product lines touch stock, and only after the line is inserted,
                        // since the balance is recomputed from the stored movements.
                        if (objDetalle.IdTipoItem == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto))
                            ActualizarSaldoProducto(objDetalle);
                    }

                    // The receipt is written after all lines, for both new and edited cash sales.
                    // The flag chooses between creating a receipt and updating the existing one.
                    if (EsContado()) GuardarCIContado(intIdFactura, txtNumero.Text, intIdModificar.HasValue);
                    // Las numeraciones no electrónicas avanzan su contador con cada venta nueva.
                    if (!blnElectronica && !intIdModificar.HasValue)
                    {
                        Logica.ResolucionesFacturasVenta objContador = new Logica.ResolucionesFacturasVenta();
                        objContador.Id = intIdNumeracion;
                        objContador.ModificarResolucionesFacturaVentaNumeroActual();
                    }

                    // The document label defaults to the screen number. On the electronic path it
                    // becomes prefix plus reserved number, so prefix "FE" with number 1024 gives
                    // "FE1024".
                    string strDocumento = txtNumero.Text;
                    if (blnElectronica)
                    {
                        // The number is reserved only after the draft and its lines exist, using
                        // the draft's id. A null result makes Value throw, which lands in the
                        // catch block.
                        int? intNumero = ReservarNumeroElectronico(intIdNumeracion, strPrefijo, intIdFactura, null, true);
                        string strNumeroReservado = intNumero.Value.ToString(CultureInfo.InvariantCulture);
                        MostrarNumeroAsignado(strPrefijo, strNumeroReservado);
                        strDocumento = strPrefijo + strNumeroReservado;
                        // Electronic numberings send with the numbering's resolution_id; POS
                        // numberings send with the software PIN instead.
                        ResultadoErrorSoenac objResultado = intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica)
                            ? EnviarJSONSoenac(strPrefijo, strNumeroReservado, Convert.ToInt32(filaNumeracion["resolution_id"]), intIdFactura)
                            : EnviarJSON_POSE_Soenac(strPrefijo, strNumeroReservado, intIdFactura, Utilidadess.ConsultarPinSoftwarePOSE(out _));
                        // Only a result that is neither successful nor informational stops here;
                        // an informational result carries on to confirmation. The return skips
                        // confirming, printing and resetting, but finally still runs.
                        if (!objResultado.Exitoso && !objResultado.EsInformativo)
                        {
                            // The sale stays saved but unconfirmed: the entry is kept on screen.
                            FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                                .ConTitulo(objResultado.Titulo ?? "Envío a la DIAN")
                                .ConMensaje(objResultado.MensajeUsuario)
                                .ComoError()
                                .ConDetalleTecnico(objResultado.DetalleTecnico));
                            return;
                        }
                    }

                    // Confirmation is reached only after every write and, on the electronic path,
                    // a send that did not fail.
                    _guardado.Confirmar(intIdFactura, strDocumento);
                    // The last argument is true only for electronic sales when the
                    // save-without-sending option is off.
                    ImprimirTrasGuardar(intTipoResolucion, intIdModificar.HasValue, blnElectronica && !_soloGuardarSinEnviar);
                    // The edit id is cleared before the screen is prepared, so the next save is
                    // treated as a new sale.
                    VariablesGlobales.IdFacturasVentaModificar = null;
                    PrepararSiguienteVenta();
                }
                catch (Exception ex)
                {
                    // Any exception from parsing, the database calls or sending ends here with its
                    // message. Writes already made are not undone by this handler.
                    FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                        .ConTitulo("Guardar")
                        .ConMensaje("No se pudo guardar la Factura de Venta: " + ex.Message)
                        .ComoError()
                        .ConDetalleTecnico(ex.ToString()));
                }
                finally
                {
                    _guardado.TerminarIntento();
                }
            }
        }

        /// <summary>
        /// El saldo del producto se recalcula con sus movimientos; la línea de venta ya es la salida.
        /// </summary>
        private void ActualizarSaldoProducto(Logica.FacturasVentaDetalle objDetalle)
        {
            // This is called only for product lines and takes the product id from the inserted
            // line.
            Logica.Productos objProducto = new Logica.Productos();
            objProducto.Id = objDetalle.IdProducto;
            objProducto.IdUsuarioModifico = VariablesGlobales.IdUsuario;
            objProducto.ModificarProductoSaldoActual();
        }

        /// <summary>
        /// Comprobante de ingreso inicial de la venta de contado con los medios de pago digitados; al
        /// modificar la venta se actualizan los medios del comprobante que ya tiene.
        /// </summary>
        private void GuardarCIContado(int intIdFactura, string strNumero, bool blnModificacion)
        {
            // The fields are filled before the branch, but the edit path uses only Total from
            // them. A new receipt uses every payment amount.
            Logica.CI objCI = new Logica.CI();
            objCI.IdFactura = intIdFactura;
            objCI.InicialFactura = true;
            objCI.Anulado = false;
            objCI.IdTipoRecibidoDe = Convert.ToInt32(Enumeradores.TiposRecibidoDe.Cliente);
            objCI.IdRecibidoDe = Convert.ToInt32(ddlClientes.SelectedValue);
            objCI.IdEmpleadoElaboro = EmpleadoElaboro();
            // Each payment field goes through ValorDe, so blank fields count as 0 and amounts are
            // rounded to two decimals.
            objCI.Efectivo = ValorDe(txtEfectivo.Text);
            objCI.CuentaUno = ValorDe(txtCuentaUno.Text);
            objCI.CuentaDos = ValorDe(txtCuentaDos.Text);
            objCI.CuentaTres = ValorDe(txtCuentaTres.Text);
            objCI.CuentaCuatro = ValorDe(txtCuentaCuatro.Text);
            objCI.CuentaCinco = ValorDe(txtCuentaCinco.Text);
            objCI.VisaCredito = ValorDe(txtVisaCredito.Text);
            objCI.FalabellaCredito = ValorDe(txtFalabellaCredito.Text);
            objCI.FalabellaDebito = ValorDe(txtFalabellaDebito.Text);
            objCI.Nequi = ValorDe(txtNequi.Text);
            objCI.DaviPlata = ValorDe(txtDaviPlata.Text);
            objCI.CodensaCredito = ValorDe(txtCodensaCredito.Text);
            objCI.BonosSodexho = ValorDe(txtBonosSodexho.Text);
            objCI.BonosBigPass = ValorDe(txtBonosBigPass.Text);
            objCI.BonosRegalo = ValorDe(txtBonosRegalo.Text);
            objCI.ValorCheque = ValorDe(txtValorCheque.Text);
            // The receipt total is the amount to pay, not the sum of the payment fields, so change
            // returned from the cash received is not part of it.
            objCI.Total = ValorDe(txtTotalAPagar.Text);
            objCI.IdUsuarioInserto = VariablesGlobales.IdUsuario;
            objCI.IdUsuarioModifico = VariablesGlobales.IdUsuario;
            if (blnModificacion)
            {
                // La venta de contado modificada se da por pagada con su nuevo total en el comprobante que ya tiene.
                Logica.CIDetalle objPagos = new Logica.CIDetalle();
                // The existing receipt is found through its detail lines for this sale. With none
                // found, nothing is updated and no new receipt is created.
                objPagos.IdFactura = intIdFactura;
                objPagos.ConsultarCIDetalle();
                if (objPagos.DT.Rows.Count == 0) return;
                Logica.FacturasVenta objPago = new Logica.FacturasVenta();
                // The first detail row gives the receipt id.
                objPago.IdCI = Convert.ToInt32(objPagos.DT.Rows[0]["IdCI"]);
                objPago.Total = objCI.Total;
                // On an edit the whole new total is recorded as cash, whatever payment fields were
                // typed.
                objPago.Efectivo = objCI.Total;
                objPago.IdUsuarioModifico = VariablesGlobales.IdUsuario;
                objPago.ModificarFacturasVentaContadoCI();
                Logica.CIDetalle objDetalleModificado = new Logica.CIDetalle();
                objDetalleModificado.IdFactura = intIdFactura;
                objDetalleModificado.Valor = objCI.Total;
                objDetalleModificado.IdUsuarioModifico = VariablesGlobales.IdUsuario;
                objDetalleModificado.ModificarCIDetalleFacturaVentaContado();
                return;
            }
            objCI.IdEmpresa = VariablesGlobales.IdEmpresa;
            // The next receipt number is fetched just before the insert and stored as text.
            objCI.Numero = objCI.ConsultarCIProximoNum().ToString();
            objCI.Fecha = txtFecha.Value;
            objCI.IngresarCI();
            Logica.CIDetalle objCIDetalle = new Logica.CIDetalle();
            objCIDetalle.IdCI = objCI.IdGenerado;
            objCIDetalle.IdFactura = intIdFactura;
            // The concept carries the number passed in, so "1500" gives "PAGO FACTURA DE VENTA NO.
            // 1500".
            objCIDetalle.Concepto = "PAGO FACTURA DE VENTA NO. " + strNumero;
            objCIDetalle.Valor = objCI.Total;
            objCIDetalle.IdUsuarioInserto = VariablesGlobales.IdUsuario;
            objCIDetalle.IdUsuarioModifico = VariablesGlobales.IdUsuario;
            objCIDetalle.IngresarCIDetalle();
        }

        /// <summary>
        /// El empleado elegido; sin elección, el empleado del usuario (el que la pantalla preselecciona).
        /// </summary>
        private int? EmpleadoElaboro()
        {
            // No selection or the "-1" placeholder falls back to the user's employee id.
            if (ddlEmpleadoElaboro.SelectedValue != null && ddlEmpleadoElaboro.SelectedValue.ToString() != "-1")
                return Convert.ToInt32(ddlEmpleadoElaboro.SelectedValue);
            return VariablesGlobales.IdEmpleado;
        }

        private bool EsContado()
        {
            // The prefix is compared as text, so it must match the enum's integer written without
            // padding or spaces for the sale to count as cash.
            return ddlFormaPago.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.FormasPago.Contado).ToString();
        }

        private static decimal ValorDe(string texto)
        {
            // Blank text gives 0. Other text is converted with the current culture and rounded
            // half to even, so 10.125 becomes 10.12 and 10.135 becomes 10.14.
            return string.IsNullOrWhiteSpace(texto) ? 0 : decimal.Round(Convert.ToDecimal(texto), 2);
        }

        private static decimal? DecimalDeFila(DataRow fila, string columna)
        {
            // A missing column, DBNull or whitespace-only text all give null, so callers can tell
            // an absent value from zero. Unlike ValorDe, the value is not rounded.
            if (!fila.Table.Columns.Contains(columna) || fila[columna] == DBNull.Value || fila[columna].ToString().Trim().Length == 0) return null;
            return Convert.ToDecimal(fila[columna]);
        }

        private static int? EnteroDeFila(DataRow fila, string columna)
        {
            // The same absence rules apply as for decimals, so a missing id reaches the detail
            // object as null rather than 0.
            if (!fila.Table.Columns.Contains(columna) || fila[columna] == DBNull.Value || fila[columna].ToString().Trim().Length == 0) return null;
            return Convert.ToInt32(fila[columna]);
        }
    }
}
