/*
 * Handles the item and voucher editing part of the sales invoice entry form. When a grid row is
 * chosen for editing, its values are copied into the entry fields and the row is taken out of the
 * grid. RestaurarLineaSinCambios puts a saved copy of the row back into the shared detail
 * DataTable when the edit is abandoned, then resets the fields. The price-list and history dialogs
 * receive their inputs through VariablesGlobales: these are set before ShowDialog and cleared
 * after it returns. Other handlers record the amount used from a voucher and re-add the voucher
 * total, react to payment-form and item-type changes, and set the save button text and displayed
 * invoice number from the selected resolution or numbering row. Several steps read or reset the
 * _balanzaHabilitada and _itemFueraDeLista flags, which the form's other methods share.
 */
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using FacturacionWindows.Utilidades;
using Logica;
using Microsoft.Reporting.WinForms;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        #region - Métodos -

        // =====================================================================
        // BALANZA: RESTAURACIÓN DE LA LÍNEA ORIGINAL
        //
        // Si la grilla tiene menos líneas que al comenzar la edición, se
        // reinserta la línea original en la posición donde estaba.
        // =====================================================================
        private void RestaurarLineaSinCambios(object[] objValoresLinea, int intIndiceLinea, int intLineasAntes)
        {
            // The row is rebuilt in the global detail table, not in the grid, because the grid is
            // bound to that table's DefaultView. If the global is not a DataTable, the `as` cast
            // gives null: nothing is reinserted, but the fields below are still cleared.
            DataTable dtItems = VariablesGlobales.FacturasVentaDetalle as DataTable;

            if (dtItems != null && objValoresLinea != null)
            {
                // Solo reinsertamos si hay menos líneas que cuando
                // entramos al modo edición.
                if (grvItems.Rows != null &&
                    grvItems.Rows.Count < intLineasAntes)
                {
                    // NewRow takes the table's schema, so objValoresLinea has to follow the
                    // table's column order for the ItemArray assignment to put each value in its
                    // own column.
                    DataRow drNuevo = dtItems.NewRow();
                    drNuevo.ItemArray = objValoresLinea;

                    // InsertAt accepts an index equal to the row count, so the check uses <=. With
                    // 3 rows and index 3, the row goes last. A negative index, or one beyond the
                    // count, falls back to Add at the end.
                    if (intIndiceLinea >= 0 && intIndiceLinea <= dtItems.Rows.Count)
                        dtItems.Rows.InsertAt(drNuevo, intIndiceLinea);
                    else
                        dtItems.Rows.Add(drNuevo);

                    // The grid is rebound and reformatted so the reinserted row shows with the
                    // same column layout as the rest.
                    grvItems.DataSource = dtItems.DefaultView;
                    FormatearGrillaItems();

                    // Reseleccionamos la línea en su lugar original
                    if (intIndiceLinea >= 0 && intIndiceLinea < grvItems.Rows.Count)
                    {
                        // Selection and scrolling use the stored index, checked against the grid
                        // count with < because a row has to exist at that position.
                        grvItems.Rows[intIndiceLinea].Selected = true;
                        grvItems.FirstDisplayedScrollingRowIndex = intIndiceLinea;
                    }
                }
            }

            // This point is reached whether or not a row was reinserted, so the edit index and the
            // out-of-list flag are always cleared on this path.
            txtIndiceItemMod.Text = "";

            // Resetear flags de la máquina de estados de la balanza
            _itemFueraDeLista = false;

            // Limpiar campos y cerrar
            txtIdProductoServicio.Text              = "";
            txtCodigoProductoServicio.Text          = "";
            txtProductoServicio.Text                = "";
            txtReferencia.Text                      = "";
            txtCantidad.Text                        = "";
            txtValUnitario.Text                     = "";
            txtPorDescuento.Text                    = "";
            txtValorDescuento.Text                  = "";
            txtPorIva.Text                          = "";
            txtValorIva.Text                        = "";
            txtPorImpuestoConsumo.Text              = "";
            txtValorImpuestoConsumo.Text            = "";
            txtPorcentajeImpuestoSaludable.Text     = "";
            txtValorImpuestoSaludable.Text          = "";
            // The healthy-tax type combo goes back to the Ninguno value converted to its integer,
            // not to an empty selection.
            ddlIdTipoImpuestoSaludable.SelectedValue = Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.Ninguno);
            txtNumDocumentoRequerido.Text           = "";
            txtFechaProductoServicio.Enabled        = false;
            txtValorNeto.Text                       = "";
            // The button text normally shows how many price lists the current item has; here it is
            // reset to the zero form.
            btnBuscarListasPrecios.Text             = "0 - LP";
            btnCambiarConsumo.Enabled               = false;
            // Totals are recomputed after the grid has possibly gained the restored row back.
            CalcularTotalNeto("");
            CalcularTotalItemsUnidades();

            // Field enabling is reapplied for the configured product-add mode. This undoes any
            // enabling done during the edit, such as the discount fields btnModificarItem turns on
            // in single-scan mode.
            Utilidadess.DeshabilitarTipoAgregarProducto(
                VariablesGlobales.IdTipoAgregarProducto.Value,
                txtCantidad, txtValUnitario, txtPorDescuento,
                txtValorDescuento, txtPorIva, btnModificarItem);

            // Si la balanza está habilitada, salimos del modo lectura
            if (_balanzaHabilitada)
                SalirDeModoLectura();

            // Focus returns to the product search so the next item can be entered straight away.
            ColocarFocoBusqueda();
        }

        /// <summary>
        /// Loads the first selected grid row into the entry fields, removes the row from the grid
        /// and sets _itemFueraDeLista, so the line now exists only in the fields until it is added
        /// again or restored.
        /// </summary>
        private void btnModificarItem_Click(object sender, EventArgs e)
        {
            // The usage-monitor scope wraps the whole handler and is disposed at the end,
            // including on the early return from the modification guard.
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnModificarItem"))
            {
            try
            {
                // Si ya hay un ítem en modificación, se pregunta al usuario
                // antes de modificar otro.
                if (FrenarPorItemEnModificacion("modificar otro", "Modificar ítem"))
                    return;

                // Only the first selected row is used, even if several are selected.
                if (grvItems.SelectedRows.Count > 0)
                {
                    // The row index is stored as text before the row is removed, so it records the
                    // position the line occupied.
                    txtIndiceItemMod.Text = grvItems.SelectedRows[0].Index + "";

                    // ── BALANZA: al iniciar la edición de una línea, salimos
                    //    del modo lectura si la balanza está habilitada.
                    if (_balanzaHabilitada)
                        SalirDeModoLectura();

                    // The combo index is taken as IdTipoItem minus 1, so item types must sit in
                    // the combo in id order starting at 1. For example, IdTipoItem 2 selects index
                    // 1.
                    ddlTipoItem.SelectedIndex = Convert.ToInt32(grvItems.SelectedRows[0].Cells["IdTipoItem"].Value.ToString().Trim()) - 1;

                    // In single-scan add mode, unless the line is being adjusted automatically,
                    // the scanned code is cleared, the add-mode enabling is applied to products,
                    // and only the discount fields are opened and focused.
                    if (!_ajusteAutomaticoDeLinea && VariablesGlobales.IdTipoAgregarProducto == Convert.ToInt32(Enumeradores.TipoAgregarProducto.UnPistolazo))
                    {
                        txtCodigoProductoServicio.Text = "";
                        // The item type is read from the combo text before the first '.', so
                        // entries are expected in the form "number.name".
                        if (ddlTipoItem.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString())
                            Utilidadess.DeshabilitarTipoAgregarProducto(VariablesGlobales.IdTipoAgregarProducto.Value,
                                txtCantidad, txtValUnitario, txtPorDescuento, txtValorDescuento, txtPorIva, btnModificarItem);
                        txtPorDescuento.Enabled = true;
                        txtValorDescuento.Enabled = true;
                        txtPorDescuento.Focus();
                    }
                    // The date field is enabled and filled only when the row carries a product or
                    // service date. Otherwise it keeps its current state.
                    if (!string.IsNullOrWhiteSpace(grvItems.SelectedRows[0].Cells["FechaProductoServicio"].Value.ToString()))
                    {
                        txtFechaProductoServicio.Enabled = true;
                        txtFechaProductoServicio.Value = Convert.ToDateTime(grvItems.SelectedRows[0].Cells["FechaProductoServicio"].Value);
                    }

                    // Only one of IdProducto or IdServicio is set below, so the later price-list
                    // query counts lists for that single product or service.
                    ProductosXListasPrecios productosXListaPrecios = new ProductosXListasPrecios();
                    if (ddlTipoItem.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString())
                    {
                        txtIdProductoServicio.Text = grvItems.SelectedRows[0].Cells["IdProducto"].Value.ToString();
                        txtReferencia.Text = grvItems.SelectedRows[0].Cells["Referencia"].Value.ToString();

                        productosXListaPrecios.IdProducto = Convert.ToInt32(txtIdProductoServicio.Text);

                        // ── BALANZA: si la balanza está habilitada y el producto es
                        //    de balanza, entramos al modo lectura.
                        bool _esBalanzaModif = false;
                        // The product is looked up again only when the scale is enabled, to decide
                        // from its row whether it is a scale product.
                        if (_balanzaHabilitada)
                        {
                            Productos productoBalanzaModif = new Productos();
                            productoBalanzaModif.Id = Convert.ToInt32(txtIdProductoServicio.Text);
                            productoBalanzaModif.ConsultarProductos();

                            if (productoBalanzaModif.DT.Rows.Count > 0)
                                _esBalanzaModif = ProductoBalanzaHelper.EsProductoBalanza(productoBalanzaModif.DT.Rows[0]);
                        }

                        if (_esBalanzaModif)
                        {
                            // A scale product enters read mode, and focus goes to the unit price
                            // instead of the quantity.
                            EntrarEnModoLectura();
                            txtValUnitario.Focus();
                        }
                        else
                        {
                            txtCantidad.Focus();
                        }
                    }
                    else if (ddlTipoItem.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Servicio).ToString())
                    {
                        txtIdProductoServicio.Text = grvItems.SelectedRows[0].Cells["IdServicio"].Value.ToString();
                        txtReferencia.Text = "";

                        productosXListaPrecios.IdServicio = Convert.ToInt32(txtIdProductoServicio.Text);

                        // For services, enabling follows the configured service-add mode and focus
                        // is chosen from it. In the date-dependent mode, whether the date field
                        // was enabled from the row above decides between price and quantity.
                        Utilidadess.DeshabilitarTipoAgregarServicio(ddlTipoItem, txtCantidad, txtFechaProductoServicio);
                        if (VariablesGlobales.TipoAgregarServicio == Convert.ToInt32(Enumeradores.TipoAgregarServicio.Normal))
                            txtCantidad.Focus();
                        else if (VariablesGlobales.TipoAgregarServicio == Convert.ToInt32(Enumeradores.TipoAgregarServicio.NoCambiarCantidad))
                            txtValUnitario.Focus();
                        else if (VariablesGlobales.TipoAgregarServicio == Convert.ToInt32(Enumeradores.TipoAgregarServicio.NoCambiarCantidadSiFechaTrue))
                        {
                            if (txtFechaProductoServicio.Enabled)
                                txtValUnitario.Focus();
                            else
                                txtCantidad.Focus();
                        }
                        // Single-scan mode overrides the service focus chosen above: quantity and
                        // price are disabled and focus moves to the discount.
                        if (!_ajusteAutomaticoDeLinea && VariablesGlobales.IdTipoAgregarProducto == Convert.ToInt32(Enumeradores.TipoAgregarProducto.UnPistolazo))
                        {
                            txtPorDescuento.Focus();
                            txtCantidad.Enabled = false;
                            txtValUnitario.Enabled = false;
                        }
                    }

                    // The number of price lists found for the item is written as the button text,
                    // e.g. "2" when two lists exist.
                    productosXListaPrecios.ConsultarProductosXListasPrecios();
                    btnBuscarListasPrecios.Text = productosXListaPrecios.DT.Rows.Count + "";
                    txtCodigoProductoServicio.Text = grvItems.SelectedRows[0].Cells["CodigoProductoServicio"].Value.ToString();
                    txtProductoServicio.Text = grvItems.SelectedRows[0].Cells["ProductoServicio"].Value.ToString();
                    txtCantidad.Text = grvItems.SelectedRows[0].Cells["Cantidad"].Value.ToString();
                    txtValUnitario.Text = grvItems.SelectedRows[0].Cells["ValorUnitario"].Value.ToString();
                    txtPorDescuento.Text = grvItems.SelectedRows[0].Cells["PorDescuento"].Value.ToString();
                    txtValorDescuento.Text = grvItems.SelectedRows[0].Cells["ValorDescuento"].Value.ToString();
                    txtPorIva.Text = grvItems.SelectedRows[0].Cells["PorIva"].Value.ToString();
                    txtValorIva.Text = grvItems.SelectedRows[0].Cells["ValorIva"].Value.ToString();
                    txtPorImpuestoConsumo.Text = grvItems.SelectedRows[0].Cells["PorImpuestoConsumo"].Value.ToString();
                    txtValorImpuestoConsumo.Text = grvItems.SelectedRows[0].Cells["ValorImpuestoConsumo"].Value.ToString();
                    ddlIdTipoImpuestoSaludable.SelectedValue = grvItems.SelectedRows[0].Cells["IdTipoImpuestoSaludable"].Value.ToString();
                    // The signed per-unit value has its % and $ symbols stripped, so the field
                    // holds only the number, e.g. "10 %" becomes "10".
                    txtPorcentajeImpuestoSaludable.Text = grvItems.SelectedRows[0].Cells["ImpuestoSaludableUnitarioConSigno"].Value.ToString()
                                                                    .Replace("%", "").Replace("$", "").Trim();
                    txtValorImpuestoSaludable.Text = grvItems.SelectedRows[0].Cells["ValorImpuestoSaludable"].Value.ToString();
                    txtNumDocumentoRequerido.Text = grvItems.SelectedRows[0].Cells["NumDocumentoRequerido"].Value.ToString();
                    txtValorNeto.Text = grvItems.SelectedRows[0].Cells["ValorNeto"].Value.ToString();

                    // The motorcycle and contact fields are loaded only when the configured client
                    // initials match this enumerator value, since only those columns are read for
                    // it.
                    if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.Quavovel.ToString())
                    {
                        IdQuavovel_Motos.Text = grvItems.SelectedRows[0].Cells["IdQuavovel_Motos"].Value.ToString();
                        txtMotoSeleccionado.Text = grvItems.SelectedRows[0].Cells["PlacaMoto"].Value.ToString();
                        hidIdContactoCliente.Text = grvItems.SelectedRows[0].Cells["IdContactosCliente"].Value.ToString();
                        txtContactosClienteSeleccionado.Text = grvItems.SelectedRows[0].Cells["NombreCompletoContactosCliente"].Value.ToString();
                    }

                    // Quitamos la línea de la grilla mientras se edita.
                    grvItems.Rows.Remove(grvItems.SelectedRows[0]);

                    // Flag: el item actual proviene de la modificación de un
                    // item previo ya agregado.
                    _itemFueraDeLista = true;

                    // Totals and unit counts are recomputed without the line that was just taken
                    // out of the grid.
                    CalcularTotalNeto("");
                    CalcularTotalItemsUnidades();
                }
                else
                {
                    // Without a selected row nothing is changed and only an error message is
                    // shown.
                    FrmMensaje.Error(this, "Seleccione un ítem de la lista para modificarlo.", null, "Modificar ítem");
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is shown with its technical detail. If it happens before the row
                // is removed, the row stays in the grid, but txtIndiceItemMod and some fields may
                // already be filled.
                FrmMensaje.Mostrar(this, Formularios.MensajeConfig.Crear()
                    .ConTitulo("No se pudo modificar el ítem")
                    .ConMensaje("Ocurrió un error al cargar el ítem. Envíe una foto de este mensaje a soporte.")
                    .ComoError()
                    .ConDetalleTecnico(ex.ToString())
                    .MostrandoDetalleTecnico());
            }
            }
        }

        /// <summary>
        /// Deletes the first selected grid row, after the same check for an item already under
        /// modification, then recomputes totals and returns focus to the search.
        /// </summary>
        private void btnEliminarItem_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnEliminarItem"))
            {
            try
            {
                // Si hay un ítem en modificación, se pregunta al usuario
                // antes de eliminar otro.
                if (FrenarPorItemEnModificacion("eliminar otro", "Eliminar ítem"))
                    return;

                if (grvItems.SelectedRows.Count > 0)
                {
                    grvItems.Rows.Remove(grvItems.SelectedRows[0]);

                    // Totals are recomputed after the removal, so the neto and unit totals leave
                    // out the deleted line.
                    CalcularTotalNeto("");
                    ColocarFocoBusqueda();
                    CalcularTotalItemsUnidades();
                }
                else
                {
                    MessageBox.Show("Debe Seleccionar un Item para Borrar.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
            }
        }

        /// <summary>
        /// Opens the price-list dialog for the item currently in the entry fields, passing its data
        /// through globals.
        /// </summary>
        private void btnBuscarListasPrecios_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarListasPrecios"))
            {
            try
            {
                // Requires a product or service id in the field. Otherwise a message is shown and
                // focus goes back to the search.
                if (txtIdProductoServicio.Text.Trim().Length > 0)
                {
                    // The dialog is modal, so these globals hold only while it is open. Ori
                    // identifies this form as the caller.
                    VariablesGlobales.Ori = "ifventa";
                    VariablesGlobales.FormIngresarFacturaVenta = this;
                    VariablesGlobales.IdProductoServicioListasPrecios = Convert.ToInt32(txtIdProductoServicio.Text);
                    VariablesGlobales.IdTipoItemListasPrecios = Convert.ToInt32(ddlTipoItem.Text.Split('.')[0]);
                    // The quantity is rounded to 3 decimals. Empty or non-numeric quantity text
                    // makes Convert.ToDecimal throw before the dialog opens, and the catch below
                    // shows the message.
                    VariablesGlobales.decCantidadListasPrecios = Math.Round(Convert.ToDecimal(txtCantidad.Text), 3);

                    ListasPreciosXProducto listasPreciosXProducto = new ListasPreciosXProducto();
                    listasPreciosXProducto.ShowDialog();

                    // All the globals are set back to null after the dialog closes, so the next
                    // form that opens a dialog does not see this item's values.
                    VariablesGlobales.Ori = null;
                    VariablesGlobales.FormIngresarFacturaVenta = null;
                    VariablesGlobales.IdProductoServicioListasPrecios = null;
                    VariablesGlobales.IdTipoItemListasPrecios = null;
                    VariablesGlobales.decCantidadListasPrecios = null;

                    btnAgregarItem.Focus();
                }
                else
                {
                    MessageBox.Show("No ha seleccionado ningún Producto o Servicio.");
                    ColocarFocoBusqueda();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            }
        }

        /// <summary>
        /// Stores the typed used amount on the voucher row given by txtIndexVale, then adds up the
        /// used amount of every voucher into the gift-voucher field.
        /// </summary>
        private void btnGuardarValorUsado_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnGuardarValorUsado"))
            {
            try
            {
                // Assumes the vouchers grid is bound directly to a DataTable, because the cast
                // would fail otherwise.
                DataTable dtVale = (DataTable)grvVales.DataSource;
                // Three outcomes follow. Empty text, or an amount of zero or less, clears
                // ValorUsado to DBNull. An amount above the voucher value is rejected. Any other
                // amount is stored. For example, with a voucher of 50000, 60000 is rejected, 0
                // clears the value and 20000 is stored.
                if (txtValorUsadoVale.Text.Trim() != "")
                {
                    if (Math.Round(Convert.ToDecimal(txtValorUsadoVale.Text), 2) > 0)
                    {
                        // Both amounts are rounded to 2 decimals before they are compared, so
                        // differences below a cent do not count.
                        if (Math.Round(Convert.ToDecimal(txtValorUsadoVale.Text), 2) > Math.Round(Convert.ToDecimal(txtValorVale.Text), 2))
                        {
                            MessageBox.Show("El Valor Usado no puede ser mayor al Valor del Vale.");
                            txtValorUsadoVale.Focus();
                        }
                        else
                        {
                            // The text is assigned as it was typed, and the DataTable converts it
                            // to the column type. The row index comes from the hidden index field.
                            dtVale.Rows[Convert.ToInt32(txtIndexVale.Text)]["ValorUsado"] = txtValorUsadoVale.Text;
                            grvVales.DataSource = dtVale;
                            // The cancel handler is called directly to clear the voucher fields
                            // and lock editing again; a new object is passed as sender, which also
                            // goes to the usage monitor.
                            btnCancelarGuardarValorUsado_Click(new object(), new EventArgs());
                            FormatearGrillaVales();
                        }
                    }
                    else
                    {
                        dtVale.Rows[Convert.ToInt32(txtIndexVale.Text)]["ValorUsado"] = DBNull.Value;
                        grvVales.DataSource = dtVale;
                        btnCancelarGuardarValorUsado_Click(new object(), new EventArgs());
                        FormatearGrillaVales();
                    }
                }
                else
                {
                    dtVale.Rows[Convert.ToInt32(txtIndexVale.Text)]["ValorUsado"] = DBNull.Value;
                    grvVales.DataSource = dtVale;
                    btnCancelarGuardarValorUsado_Click(new object(), new EventArgs());
                    FormatearGrillaVales();
                }

                // The sum runs after every branch, including a rejected amount, so the total
                // always reflects the grid as it stands.
                decimal _decValorAcumulado = 0;
                for (int i = 0; i < grvVales.Rows.Count; i++)
                {
                    // Empty cells are skipped, including DBNull, whose string form is empty, and
                    // so are cells with "0". Each value is rounded to 2 decimals and the running
                    // sum is rounded again. For example, 1200.5 and 300.25 give 1500.75.
                    if (grvVales.Rows[i].Cells["ValorUsado"].Value.ToString().Trim().Length > 0 && grvVales.Rows[i].Cells["ValorUsado"].Value.ToString().Trim() != "0")
                    {
                        _decValorAcumulado = Math.Round(_decValorAcumulado + Math.Round(Convert.ToDecimal(grvVales.Rows[i].Cells["ValorUsado"].Value.ToString()), 2), 2);
                    }
                }
                // The total is written as plain decimal text into the gift-voucher amount field.
                txtBonosRegalo.Text = _decValorAcumulado + "";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            }
        }

        /// <summary>
        /// Ends voucher editing: the used-value field becomes read-only, both buttons are disabled,
        /// and every voucher field is cleared, including the hidden row index.
        /// </summary>
        private void btnCancelarGuardarValorUsado_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnCancelarGuardarValorUsado"))
            {
            try
            {
                txtValorUsadoVale.ReadOnly = true;
                btnGuardarValorUsado.Enabled = false;
                btnCancelarGuardarValorUsado.Enabled = false;

                txtIndexVale.Text = "";
                txtNumeroVale.Text = "";
                txtFechaVale.Text = "";
                txtFechaVencimientoVale.Text = "";
                txtValorVale.Text = "";
                txtValorUsadoVale.Text = "";

                grvVales.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            }
        }

        private void btnHistorialFacturasVentaDetalle_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnHistorialFacturasVentaDetalle"))
            {
            try
            {
                // "-1" in the client combo is treated as no client selected, and the history is
                // not opened.
                if (ddlClientes.SelectedValue.ToString() != "-1")
                {
                    // Same global-passing pattern as the price-list dialog, with the client id and
                    // "ifv" as the caller mark. All of them are cleared once the modal dialog
                    // closes.
                    VariablesGlobales.Ori = "ifv";
                    VariablesGlobales.IdClienteHistorial = Convert.ToInt32(ddlClientes.SelectedValue);
                    VariablesGlobales.FormIngresarFacturaVenta = this;
                    BuscarDetalleFacturaVenta buscarDetalleFacturaVenta = new BuscarDetalleFacturaVenta();
                    buscarDetalleFacturaVenta.ShowDialog();
                    VariablesGlobales.Ori = null;
                    VariablesGlobales.IdClienteHistorial = null;
                    VariablesGlobales.FormIngresarFacturaVenta = null;
                    ColocarFocoBusqueda();
                }
                else
                {
                    MessageBox.Show("Debe seleccionar un Cliente para ver su Historial.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            }
        }

        /// <summary>
        /// Switches the consumption tax percentage between 0 and 8 and recalculates the line. Any
        /// other percentage is left as it is.
        /// </summary>
        private void btnCambiarConsumo_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnCambiarConsumo"))
            {
            // Convert.ToInt32 needs an integer in the percentage field. There is no try block in
            // this handler.
            if (Convert.ToInt32(txtPorImpuestoConsumo.Text) == 0)
                txtPorImpuestoConsumo.Text = "8";
            else if (Convert.ToInt32(txtPorImpuestoConsumo.Text) == 8)
                txtPorImpuestoConsumo.Text = "0";

            // The shared validation handler is rerun with the quantity box as sender, so the
            // line's values are recalculated with the new percentage.
            txtTodos_Validated(txtCantidad, new EventArgs());
            btnAgregarItem.Focus();
            }
        }

        private void ddlFormaPago_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Index 0 of the payment form disables the due date and moves on to the product
                // search. Any other index turns on the due date and clears the payment methods.
                if (ddlFormaPago.SelectedIndex == 0)
                {
                    txtFechaVencimiento.Enabled = false;
                    btnBuscarProductoServicio.Focus();
                }
                else
                {
                    txtFechaVencimiento.Enabled = true;
                    // The due date is the invoice date plus the client's days when that field is
                    // filled. With 30 days it is 30 days after the invoice date. Otherwise the
                    // picker keeps its current value.
                    if (!string.IsNullOrWhiteSpace(txtDiasVencimientoCliente.Text))
                        txtFechaVencimiento.Value = txtFecha.Value.Date.AddDays(Convert.ToInt32(txtDiasVencimientoCliente.Text));
                    txtFechaVencimiento.Select();
                    // SendKeys sends Alt+Down to the focused date picker, which opens its
                    // drop-down calendar so the user can confirm the date.
                    SendKeys.Send("%{DOWN}");
                    LimpiarMediosPago();
                }
                // Totals are recomputed in both branches, since the payment form can affect them.
                CalcularTotalNeto("");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Clears every entry field when the item type changes, so no value from one type carries
        /// over to the other.
        /// </summary>
        private void ddlTipoItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Quantity is enabled first and may then be disabled again by the add-mode helpers
                // below.
                txtCantidad.Enabled = true;

                txtIdProductoServicio.Text = "";
                txtCodigoProductoServicio.Text = "";
                txtProductoServicio.Text = "";
                txtReferencia.Text = "";
                txtCantidad.Text = "";
                txtValUnitario.Text = "";
                txtPorDescuento.Text = "";
                txtValorDescuento.Text = "";
                txtPorIva.Text = "";
                txtValorIva.Text = "";
                txtPorImpuestoConsumo.Text = "";
                txtValorImpuestoConsumo.Text = "";
                txtPorcentajeImpuestoSaludable.Text = "";
                txtValorImpuestoSaludable.Text = "";
                ddlIdTipoImpuestoSaludable.SelectedValue = Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.Ninguno);
                txtValorNeto.Text = "";
                // Unlike the restore path, the price-list button is reset here to just "0".
                btnBuscarListasPrecios.Text = "0";

                ColocarFocoBusqueda();

                // The same mapping of combo index to item-type id minus 1 used when loading a row
                // picks the enabling helper. For an index that is neither service nor product, no
                // helper is called.
                if (ddlTipoItem.SelectedIndex == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Servicio) - 1)
                    Utilidadess.DeshabilitarTipoAgregarServicio(ddlTipoItem, txtCantidad, txtFechaProductoServicio);
                else if (ddlTipoItem.SelectedIndex == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto) - 1)
                    Utilidadess.DeshabilitarTipoAgregarProducto(VariablesGlobales.IdTipoAgregarProducto.Value,
                        txtCantidad, txtValUnitario, txtPorDescuento, txtValorDescuento, txtPorIva, btnModificarItem);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        #endregion

        // -- Guardar y emitir a DIAN --
        // Texto del botón guardar según la resolución elegida: con factura electrónica
        // (7) u nota crédito (4) la leyenda incluye "ENVIAR A DIAN"; en cualquier otro
        // caso muestra el texto histórico. Si por algún motivo la fila no trae el campo
        // Tipo, cae al texto histórico.
        private void ActualizarTextoBotonGuardar()
        {
            try
            {
                bool esElectronica = false;
                // The combo is expected to be bound to rows, so SelectedItem is a DataRowView. Any
                // other item, or no selection, gives null and the plain save text.
                DataRowView filaRes = ddlResolucion.SelectedItem as DataRowView;
                if (filaRes != null && filaRes.Row.Table.Columns.Contains("Tipo") && filaRes["Tipo"] != DBNull.Value)
                {
                    int tipo = Convert.ToInt32(filaRes["Tipo"]);
                    esElectronica = tipo == (int)Enumeradores.ResolucionTipo.FacturaElectronica
                        || tipo == (int)Enumeradores.ResolucionTipo.NotaCreditoANDI;
                }
                // The check is rerun every time this method is called, so the button text follows
                // the currently selected resolution.
                btnGuardar.Text = esElectronica ? TEXTO_BOTON_GUARDAR_Y_ENVIAR : TEXTO_BOTON_GUARDAR;
            }
            catch (Exception)
            {
                btnGuardar.Text = TEXTO_BOTON_GUARDAR;
            }
        }

        // Muestra el número asignado con su prefijo, si hay número.
        private void MostrarNumeroAsignado(string prefijo, string numero)
        {
            if (!string.IsNullOrWhiteSpace(numero))
                txtNumero.Text = prefijo + numero;
        }

        // Número provisional que se muestra antes de guardar: prefijo más el contador
        // actual de la numeración.
        //
        // Para factura o nota crédito electrónica se consulta además en la BD el
        // siguiente número disponible. Si la consulta falla, se deja el contador visible.
        private void MostrarNumeroSiguiente(DataRow filaNumeracion)
        {
            string prefijo = filaNumeracion["Prefijo"].ToString();
            // The counter is shown first, so it stays visible whenever a later step returns early
            // or fails.
            txtNumero.Text = prefijo + filaNumeracion["NumeroActual"].ToString();

            // Al MODIFICAR el número se conserva, no se recalcula.
            if (VariablesGlobales.IdFacturasVentaModificar.HasValue)
                return;

            try
            {
                // The Tipo conversion is inside the try, so a missing or non-numeric Tipo is
                // logged as a warning instead of reaching the caller. Only electronic invoice and
                // credit-note types go on to query the service.
                int tipo = Convert.ToInt32(filaNumeracion["Tipo"]);
                if (tipo != (int)Enumeradores.ResolucionTipo.FacturaElectronica
                    && tipo != (int)Enumeradores.ResolucionTipo.NotaCreditoANDI)
                    return;

                // The service gets the numbering row's Id and prefix. Its answer replaces the
                // counter only when it is non-null and has a Numero. The number is formatted with
                // the invariant culture, so no group separators appear. For example, prefix "FE"
                // with 1024 shows "FE1024".
                var proximo = new Services.ResolucionFacturaVentaService().ObtenerProximoNumero(
                    Convert.ToInt32(filaNumeracion["Id"]), prefijo);
                if (proximo != null && proximo.Numero.HasValue)
                    txtNumero.Text = prefijo + proximo.Numero.Value.ToString(
                        System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception exPrev)
            {
                // The warning records the numbering Id and the counter text left on screen,
                // together with the exception type and message.
                Utilidades.LogBradavel.Escribir("WARN",
                    "Facturación: no se pudo consultar el próximo número de la numeración "
                    + Convert.ToString(filaNumeracion["Id"]) + "; se muestra el contador ("
                    + txtNumero.Text + "): " + exPrev.GetType().Name + ": " + exPrev.Message);
            }
        }
    }
}
