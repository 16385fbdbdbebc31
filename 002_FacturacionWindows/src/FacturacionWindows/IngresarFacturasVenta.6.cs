/*
 * Handlers for the sales-invoice entry form that react to user input and keep the item, client,
 * payment and voucher fields in step. Entering a payment textbox can pre-fill it with the balance
 * still owed. Validating an item code looks up the product or service, picks its price from the
 * client's price list or its sale price, sets tax percentages and calls CalcularValoresItem; in
 * one add mode it then adds the item or merges it into an existing line. Validating an identity
 * number loads the client or offers to create one, then recalculates the net total. The other
 * handlers edit a voucher's used amount, toggle the cheque payment fields and open the print
 * dialog once a report has rendered.
 */
using Logica;
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using System;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        /// <summary>
        /// Shared Enter handler for textboxes. When a payment field is empty or "0", it fills in
        /// whatever part of the amount due is not yet covered. It then always recomputes money
        /// received and change.
        /// </summary>
        private void txtTodos_Enter(object sender, EventArgs e)
        {
            try
            {
                // The autofill branch runs for any textbox whose name is not in this list of
                // payment-method fields; txtValorCheque also passes. Entering one of the listed
                // fields does nothing, not even the recalculation below.
                if ((((TextBox)sender).Name != "txtEfectivo" && ((TextBox)sender).Name != "txtCuentaUno" && ((TextBox)sender).Name != "txtCuentaDos" && ((TextBox)sender).Name != "txtCuentaCuatro" && ((TextBox)sender).Name != "txtVisaCredito" && ((TextBox)sender).Name != "txtFalabellaDebito" && ((TextBox)sender).Name != "txtFalabellaCredito" && ((TextBox)sender).Name != "txtNequi" && ((TextBox)sender).Name != "txtDaviPlata" && ((TextBox)sender).Name != "txtCuentaTres" && ((TextBox)sender).Name != "txtCuentaCinco" && ((TextBox)sender).Name != "txtCodensaCredito" && ((TextBox)sender).Name != "txtBonosRegalo" && ((TextBox)sender).Name != "txtBonosSodexho" && ((TextBox)sender).Name != "txtBonosBigPass") || ((TextBox)sender).Name == "txtValorCheque") 
                {
                    // Only for the cash payment form, whose combo text must begin with the enum's
                    // numeric code before a dot. With no total to pay, the pre-fill is skipped but
                    // CalcularDineroRecibidoDevuelto still runs.
                    if (this.txtTotalAPagar.Text.Trim().Length > 0 && this.ddlFormaPago.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.FormasPago.Contado).ToString())
                    {
                        // Amount already spread across the payment-method fields, subtracted below
                        // so the pre-fill covers only what is left.
                        decimal totalMediosPago = SumarMediosPago();
                        decimal totalAPagar = 0;
                        decimal totalAbonado = 0;
                        decimal diferenciaAPagar = 0;

                        if (this.txtTotalAPagar.Text.Trim().Length > 0)
                            totalAPagar = Math.Round(Convert.ToDecimal(this.txtTotalAPagar.Text), 2);
                        totalAbonado = CalcularTotalAbonado();
                        // Remaining debt after amounts already paid in. Example: total 100000 with
                        // 20000 paid in gives 80000.
                        diferenciaAPagar = totalAPagar - totalAbonado;


                        if (((TextBox)sender).Text.Trim().Length == 0 || ((TextBox)sender).Text.Trim() == "0")
                        {
                            // Continuing the example: if the payment fields already sum to 30000,
                            // the field gets 50000. If the fields cover the difference or more,
                            // the textbox is left unchanged instead of getting a zero or negative
                            // value.
                            if (diferenciaAPagar - totalMediosPago > 0) ((TextBox)sender).Text = (diferenciaAPagar - totalMediosPago).ToString();
                        }
                    }
                    // Runs whenever the entered field passes the name test, including for credit
                    // payment forms where no pre-fill happened.
                    CalcularDineroRecibidoDevuelto();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Public so other code can call it directly, for example a product search that passes
        /// ProductSearchSelectionEventArgs. A blank code does nothing. Otherwise it looks up the
        /// product or service for the chosen item type and fills the item editor, or shows a
        /// not-found message and puts focus back on the code.
        /// </summary>
        public void txtCodigoProductoServicio_Validated(object sender, EventArgs e)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(this.txtCodigoProductoServicio.Text))
                {
                    // Every item field is cleared first, so a failed or aborted lookup leaves no
                    // values from the previous item. The price-list button text is reset to "0"
                    // because it later shows a count.
                    this.txtIdProductoServicio.Text = "";
                    this.txtIndiceItemMod.Text = "";
                    this.txtReferencia.Text = "";
                    this.txtProductoServicio.Text = "";
                    this.txtValUnitario.Text = "";
                    this.btnBuscarListasPrecios.Text = "0";
                    this.txtPorDescuento.Text = "";
                    this.txtValorDescuento.Text = "";
                    this.txtPorIva.Text = "";
                    this.txtValorIva.Text = "";
                    this.txtPorImpuestoConsumo.Text = "";
                    this.txtValorImpuestoConsumo.Text = "";
                    this.ddlIdTipoImpuestoSaludable.SelectedValue = Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.Ninguno);
                    this.txtPorcentajeImpuestoSaludable.Text = "";
                    this.txtValorImpuestoSaludable.Text = "";
                    this.txtValorNeto.Text = "";
                    this.txtNumDocumentoRequerido.Text = "";
                    this.txtFechaProductoServicio.Enabled = false;

                    // The item-type combo text is matched by its numeric prefix before the dot, as
                    // with the payment form. Any other type value leaves the fields cleared with
                    // no lookup.
                    if (this.ddlTipoItem.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString())
                    {
                        Logica.Productos objProductos = new Logica.Productos();
                        objProductos.CodigoExacto = this.txtCodigoProductoServicio.Text.ToUpper().Trim();


                        // A selection from the product search replaces the typed-code lookup with
                        // a lookup by Id. A selection for another company, or with no positive Id,
                        // stops here, after the fields were already cleared.
                        if (e is Services.Busqueda.ProductSearchSelectionEventArgs p)
                        {
                            if (p.Company == VariablesGlobales.IdEmpresa && p.ProductId > 0)
                            {
                                objProductos.CodigoExacto = null;
                                objProductos.Id = p.ProductId;
                                objProductos.IdEmpresa = p.Company;
                            }
                            else
                            {
                                return;
                            }
                        }

                        // Only active products are returned. When several rows match, only the
                        // first is used.
                        objProductos.Activo = true;
                        objProductos.ConsultarProductos();
                        if (objProductos.DT.Rows.Count > 0)
                        {
                            // The code box is overwritten with the stored code, which normalises
                            // case and whitespace of what was typed.
                            this.txtIdProductoServicio.Text = objProductos.DT.Rows[0]["Id"].ToString();
                            this.txtCodigoProductoServicio.Text = objProductos.DT.Rows[0]["Codigo"].ToString();
                            this.txtReferencia.Text = objProductos.DT.Rows[0]["Referencia"].ToString();
                            this.txtProductoServicio.Text = objProductos.DT.Rows[0]["Nombre"].ToString();
                            // Must run before the quantity default below, since that check reads
                            // _modoLectura.
                            EvaluarModoBalanzaProducto(objProductos.DT.Rows[0]);

                            // Quantity defaults to 1 only when empty and the scale is not reading,
                            // so a weight coming from the scale is not overwritten.
                            if (string.IsNullOrWhiteSpace(this.txtCantidad.Text) 
                                && _modoLectura != ModoLecturaBalanza.Leyendo) 
                                this.txtCantidad.Text = "1";
                            //Consultar Lista de Precios
                            if (string.IsNullOrWhiteSpace(this.hidIdListasPreciosCliente.Text.Trim()))
                                this.txtValUnitario.Text = Math.Round(Convert.ToDecimal(objProductos.DT.Rows[0]["PrecioVenta"].ToString()), 2).ToString();
                            else
                            {
                                // The client has a price list. Its PrecioLista is used if the
                                // product is in that list; otherwise the price falls back to
                                // PrecioVenta, as it does for clients with no list.
                                Logica.ProductosXListasPrecios objProductosXListasPrecios = new Logica.ProductosXListasPrecios();
                                objProductosXListasPrecios.IdProducto = Convert.ToInt32(objProductos.DT.Rows[0]["Id"].ToString());
                                objProductosXListasPrecios.IdListasPrecios = Convert.ToInt32(this.hidIdListasPreciosCliente.Text);
                                objProductosXListasPrecios.ConsultarProductosXListasPrecios();
                                if (objProductosXListasPrecios.DT.Rows.Count > 0)
                                    this.txtValUnitario.Text = Math.Round(Convert.ToDecimal(objProductosXListasPrecios.DT.Rows[0]["PrecioLista"].ToString()), 2).ToString();
                                else
                                    this.txtValUnitario.Text = Math.Round(Convert.ToDecimal(objProductos.DT.Rows[0]["PrecioVenta"].ToString()), 2).ToString();
                            }

                            // For the Interna resolution, when VariablesGlobales.IInterna is
                            // false, every tax percentage and the healthy-tax value are forced to
                            // zero, whatever the product has stored.
                            if (Convert.ToInt32(this.ddlResolucion.SelectedValue) == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Interna) && VariablesGlobales.IInterna == false)
                            {
                                this.txtPorIva.Text = "0";
                                this.txtPorImpuestoConsumo.Text = "0";
                                this.ddlIdTipoImpuestoSaludable.SelectedValue = Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.Ninguno).ToString();
                                this.txtPorcentajeImpuestoSaludable.Text = "0";
                                this.txtValorImpuestoSaludable.Text = "0";
                            }
                            else
                            {
                                // Percentages come from the product row, truncated to integers by
                                // Convert.ToInt32.
                                this.txtPorIva.Text = Convert.ToInt32(objProductos.DT.Rows[0]["Iva"]).ToString();
                                this.txtPorImpuestoConsumo.Text = Convert.ToInt32(objProductos.DT.Rows[0]["ImpuestoConsumo"]).ToString();



                                if (!string.IsNullOrWhiteSpace(objProductos.DT.Rows[0]["ImpuestoConsumo"].ToString())) {
                                    
                                    // The consumption-tax button is enabled only for products
                                    // whose stored ImpuestoConsumo is 8. Because every item field
                                    // is cleared above but the button is not, it is never disabled
                                    // here.
                                    if (Convert.ToInt32(objProductos.DT.Rows[0]["ImpuestoConsumo"]) == 8) {
                                        
                                        this.btnCambiarConsumo.Enabled = true;
                                    
                                    }
                                
                                }

                                // The healthy-tax type comes from the product. Only
                                // ultra-processed edibles take the product's stored percentage;
                                // sweetened beverages and Ninguno get "0,00". Any other type keeps
                                // the empty percentage set during clearing.
                                this.ddlIdTipoImpuestoSaludable.SelectedValue = Convert.ToInt32(objProductos.DT.Rows[0]["IdTipoImpuestoSaludable"]);
                                //Dar valor del impuesto saludable automaticamente
                                if (this.ddlIdTipoImpuestoSaludable.SelectedValue.ToString() == Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.ProductosComestiblesUltraProcesados).ToString())
                                {
                                    this.txtPorcentajeImpuestoSaludable.Text = objProductos.DT.Rows[0]["ImpuestoSaludable"].ToString();
                                }
                                else
                                {
                                    if (this.ddlIdTipoImpuestoSaludable.SelectedValue.ToString() == Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.BebidasUltraProcesadasAzucaradas).ToString() ||
                                        this.ddlIdTipoImpuestoSaludable.SelectedValue.ToString() == Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.Ninguno).ToString())
                                    {
                                        this.txtPorcentajeImpuestoSaludable.Text = "0,00";
                                    }
                                }
                            }

                            // Recomputes discount, taxes and net value. It has to run after price,
                            // quantity and every percentage are set, because it works from those
                            // fields.
                            CalcularValoresItem("");
                            // This second query has no IdListasPrecios, so it counts every price
                            // list that contains the product. The count is shown as the button
                            // text.
                            Logica.ProductosXListasPrecios objProductosXListasPrecios2 = new Logica.ProductosXListasPrecios();
                            objProductosXListasPrecios2.IdProducto = Convert.ToInt32(objProductos.DT.Rows[0]["Id"].ToString());
                            objProductosXListasPrecios2.ConsultarProductosXListasPrecios();
                            this.btnBuscarListasPrecios.Text = objProductosXListasPrecios2.DT.Rows.Count.ToString();
                            // In UnPistolazo mode the item is committed at once, unless the
                            // product's Observaciones is "GRAMOS", which keeps it in the editor
                            // for a quantity. SumarALineaExistenteSiAplica is tried first, and
                            // btnAgregarItem_Click runs only when it returns false.
                            if (VariablesGlobales.IdTipoAgregarProducto.ToString() == Convert.ToInt32(Enumeradores.TipoAgregarProducto.UnPistolazo).ToString() && objProductos.DT.Rows[0]["Observaciones"].ToString() != "GRAMOS")
                            {
                                if (!SumarALineaExistenteSiAplica()) btnAgregarItem_Click(new object(), new System.EventArgs());
                                Utilidadess.DeshabilitarTipoAgregarProducto((int)VariablesGlobales.IdTipoAgregarProducto,this.txtCantidad, this.txtValUnitario, this.txtPorDescuento, this.txtValorDescuento, this.txtPorIva, this.btnModificarItem);
                            }
                            else
                            {
                                // The other add modes keep the item in the editor. Each calls
                                // DeshabilitarTipoAgregarProducto with its own numeric mode and
                                // then sends focus to the quantity.
                                if (VariablesGlobales.IdTipoAgregarProducto.ToString() == Convert.ToInt32(Enumeradores.TipoAgregarProducto.CambiarCantidad).ToString())
                                {
                                    Utilidadess.DeshabilitarTipoAgregarProducto(3, this.txtCantidad, this.txtValUnitario, this.txtPorDescuento, this.txtValorDescuento, this.txtPorIva, this.btnModificarItem);
                                    this.txtCantidad.Focus();
                                }
                                else
                                {
                                    Utilidadess.DeshabilitarTipoAgregarProducto(1, this.txtCantidad, this.txtValUnitario, this.txtPorDescuento, this.txtValorDescuento, this.txtPorIva, this.btnModificarItem);
                                    this.txtCantidad.Focus();
                                }
                            }

                            // While the scale is reading, focus moves on to the unit price
                            // instead, overriding the quantity focus set just above.
                            if (_modoLectura == ModoLecturaBalanza.Leyendo) txtValUnitario.Focus();
                        }
                        else
                        {
                            MessageBox.Show("No se encontró ningún Producto con el Código digitado.");
                            this.txtCodigoProductoServicio.Focus();
                        }
                    }
                    else if (this.ddlTipoItem.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Servicio).ToString())
                    {
                        // Services are always looked up by typed code. Search selection arguments
                        // are not examined on this path.
                        Logica.Servicios objServicios = new Logica.Servicios();
                        objServicios.CodigoExacto = this.txtCodigoProductoServicio.Text.ToUpper().Trim();
                        objServicios.Activo = true;
                        objServicios.ConsultarServicios();
                        if (objServicios.DT.Rows.Count > 0)
                        {
                            this.txtIdProductoServicio.Text = objServicios.DT.Rows[0]["Id"].ToString();
                            this.txtCodigoProductoServicio.Text = objServicios.DT.Rows[0]["Codigo"].ToString();
                            this.txtProductoServicio.Text = objServicios.DT.Rows[0]["Nombre"].ToString();

                            // Services have no weight, so an enabled scale leaves reading mode
                            // before the quantity default below.
                            if (_balanzaHabilitada) SalirDeModoLectura();

                            // Unlike products, the quantity defaults to 1 whenever it is empty,
                            // with no check of the scale state.
                            if (String.IsNullOrWhiteSpace(this.txtCantidad.Text)) this.txtCantidad.Text = "1";

                            if (string.IsNullOrWhiteSpace(this.hidIdListasPreciosCliente.Text.Trim()))
                                this.txtValUnitario.Text = Math.Round(Convert.ToDecimal(objServicios.DT.Rows[0]["PrecioVenta"].ToString()), 2).ToString();
                            else
                            {
                                // The price rule matches the product path but keys the list lookup
                                // on IdServicio.
                                Logica.ProductosXListasPrecios objProductosXListasPrecios = new Logica.ProductosXListasPrecios();
                                objProductosXListasPrecios.IdServicio = Convert.ToInt32(objServicios.DT.Rows[0]["Id"].ToString());
                                objProductosXListasPrecios.IdListasPrecios = Convert.ToInt32(this.hidIdListasPreciosCliente.Text);
                                objProductosXListasPrecios.ConsultarProductosXListasPrecios();
                                if (objProductosXListasPrecios.DT.Rows.Count > 0)
                                    this.txtValUnitario.Text = Math.Round(Convert.ToDecimal(objProductosXListasPrecios.DT.Rows[0]["PrecioLista"].ToString()), 2).ToString();
                                else
                                    this.txtValUnitario.Text = Math.Round(Convert.ToDecimal(objServicios.DT.Rows[0]["PrecioVenta"].ToString()), 2).ToString();
                            }

                            // Same Interna rule as for products. Here only IVA and consumption tax
                            // are zeroed, because the healthy tax is reset for every service just
                            // below.
                            if (Convert.ToInt32(this.ddlResolucion.SelectedValue) == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Interna) && VariablesGlobales.IInterna == false)
                            {
                                this.txtPorIva.Text = "0";
                                this.txtPorImpuestoConsumo.Text = "0";
                            }
                            else
                            {
                                this.txtPorIva.Text = Convert.ToInt32(objServicios.DT.Rows[0]["Iva"]).ToString();
                                this.txtPorImpuestoConsumo.Text = Convert.ToInt32(objServicios.DT.Rows[0]["ImpuestoConsumo"]).ToString();
                            }

                            // Services never carry the healthy tax, so its type, percentage and
                            // value are always reset.
                            this.ddlIdTipoImpuestoSaludable.SelectedValue = Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.Ninguno).ToString();
                            this.txtPorcentajeImpuestoSaludable.Text = "0";
                            this.txtValorImpuestoSaludable.Text = "0";

                            CalcularValoresItem("");

                            // Counts every price list that contains the service, shown on the
                            // button as for products.
                            Logica.ProductosXListasPrecios objProductosXListasPrecios2 = new Logica.ProductosXListasPrecios();
                            objProductosXListasPrecios2.IdServicio = Convert.ToInt32(objServicios.DT.Rows[0]["Id"].ToString());
                            objProductosXListasPrecios2.ConsultarProductosXListasPrecios();
                            this.btnBuscarListasPrecios.Text = objProductosXListasPrecios2.DT.Rows.Count.ToString();

                            this.txtCantidad.Focus();
                        }
                        else
                        {
                            MessageBox.Show("No se encontró ningún Servicio con el Código digitado.");
                            this.txtCodigoProductoServicio.Focus();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Public validation handler that looks up a client by exact full document number. A blank
        /// number does nothing.
        /// </summary>
        public void txtNumeroDocumentoIdentidad_Validated(object sender, EventArgs e)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(this.txtNumeroDocumentoIdentidad.Text))
                {
                    Logica.Clientes objClientes = new Logica.Clientes();
                    objClientes.NumeroDocumentoIdentidadCompletoExacto = this.txtNumeroDocumentoIdentidad.Text.Trim();
                    // Only the first matching row is used.
                    objClientes.ConsultarClientes();

                    if (objClientes.DT.Rows.Count > 0)
                    {
                        // Reloads the client combo with the found client's Id. The confirmation
                        // box appears only while VariablesGlobales.Ori is null.
                        CargarComboClientes((Int32)objClientes.DT.Rows[0]["Id"]);
                        if (VariablesGlobales.Ori == null)
                        {
                            MessageBox.Show("Cliente encontrado: " + objClientes.DT.Rows[0]["TipoDocumentoIdentidad"].ToString() + ": " + objClientes.DT.Rows[0]["NumeroDocumentoIdentidadCompleto"].ToString() + ",  " + objClientes.DT.Rows[0]["NombresApellidosNombreComercialRazonSocial"].ToString());
                        }
                    }
                    else
                    {
                        // Answering yes opens the new-client flow through
                        // btnIngresarCliente_Click. Answering no puts back the default client and
                        // returns focus so the number can be corrected.
                        if (MessageBox.Show("No se ha encontrado ningún Cliente con el Número de Identificación digitado. Desea crear un Cliente Nuevo con este Número de Identificación?", "Busqueda de Cliente por Número de Identificación", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            btnIngresarCliente_Click(new object(), new EventArgs());
                        }
                        else
                        {
                            CargarClientePorDefecto();
                            this.txtNumeroDocumentoIdentidad.Focus();
                        }
                    }
                    // The net total is recalculated after every branch, found or not, because the
                    // selected client may have changed.
                    CalcularTotalNeto("");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Loads the double-clicked voucher row into the voucher editor and unlocks the used-amount
        /// field with its save and cancel buttons.
        /// </summary>
        private void grvVales_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                txtValorUsadoVale.ReadOnly = false;
                btnGuardarValorUsado.Enabled = true;
                btnCancelarGuardarValorUsado.Enabled = true;

                // The row index is kept as text so the save step can find the same grid row later.
                // Double-clicking a header gives RowIndex -1, which the Rows indexer rejects, and
                // the user sees the error box.
                txtIndexVale.Text = e.RowIndex.ToString();
                txtNumeroVale.Text = grvVales.Rows[e.RowIndex].Cells["Numero"].Value.ToString();
                txtFechaVale.Text = Convert.ToDateTime(grvVales.Rows[e.RowIndex].Cells["Fecha"].Value).ToShortDateString();
                txtFechaVencimientoVale.Text = Convert.ToDateTime(grvVales.Rows[e.RowIndex].Cells["FechaVencimiento"].Value).ToShortDateString();
                txtValorVale.Text = grvVales.Rows[e.RowIndex].Cells["Valor"].Value.ToString();
                // An empty ValorUsado means nothing has been applied yet, so the editor proposes
                // the voucher's full value.
                if (grvVales.Rows[e.RowIndex].Cells["ValorUsado"].Value.ToString() == "")
                    txtValorUsadoVale.Text = grvVales.Rows[e.RowIndex].Cells["Valor"].Value.ToString();
                else
                    txtValorUsadoVale.Text = grvVales.Rows[e.RowIndex].Cells["ValorUsado"].Value.ToString();
               
                txtValorUsadoVale.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void grvItems_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // A double-click on an item row delegates to the modify-item flow with placeholder
                // sender and arguments, so it behaves like pressing the modify button.
                btnModificarItem_Click(new object(), new EventArgs());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Turns the cheque payment inputs on or off with the checkbox. No try/catch here, so a
        /// failure in the account queries is not turned into a message box.
        /// </summary>
        private void chkUsarCheque_CheckedChanged(object sender, EventArgs e)
        {
            //Medio de Pago Cheque
            if(this.chkUsarCheque.Checked)
            {
                this.txtNumCheque.Enabled = true;
                this.txtValorCheque.Enabled = true;
                // The bank-account combo is loaded when the cheque is enabled, before it becomes
                // usable.
                CargarComboCuentasBancoCheque();
                this.ddlCuentaBancoCheque.Enabled = true;
                this.txtSucursalCheque.Enabled = true;
                this.txtFechaCheque.Enabled = true;
                this.txtValorCheque.Focus();
            }
            else
            {
                this.txtNumCheque.Enabled = false;
                // Clearing number, value and branch means an unchecked cheque contributes nothing
                // to later payment sums.
                this.txtNumCheque.Text = "";
                this.txtValorCheque.Enabled = false;
                this.txtValorCheque.Text = "";
                Logica.Puc objPUC = new Logica.Puc();
                // Instead of the account list, the combo is bound to the result of a Puc query
                // with Id -1.
                objPUC.Id = -1;
                objPUC.ConsultarPuc();
                this.ddlCuentaBancoCheque.DataSource = objPUC.DT;
                this.ddlCuentaBancoCheque.Enabled = false;
                this.txtSucursalCheque.Enabled = false;
                this.txtSucursalCheque.Text = "";
                this.txtFechaCheque.Enabled = false;
                // Focus returns to the cash-received field once the cheque is turned off.
                this.txtDineroRecibido.Focus();
            }
        }

        #region Reportes
        /// <summary>
        /// Opens the print dialog for the invoice viewer once its report has finished rendering, so
        /// printing starts only after the output exists.
        /// </summary>
        private void rpvFacturaVenta_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            try
            {
                Utilidadess.AbrirCuadroImpresion(this.rpvFacturasVenta);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Same print step for the layaway viewer. Each viewer has its own handler and passes its
        /// own control to AbrirCuadroImpresion.
        /// </summary>
        private void rpvApartado_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            try
            {
                Utilidadess.AbrirCuadroImpresion(this.rpvApartados);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }
        #endregion
    }
}
