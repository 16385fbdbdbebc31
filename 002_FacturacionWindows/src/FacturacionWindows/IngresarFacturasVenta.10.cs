/*
 * Supports the sales invoice form by adding up the payment-method boxes, moving focus to the
 * product search control, and resetting the form's controls to their starting state. It also fills
 * the client, resolution and employee combos and the CI grid. Its main path, CargarFacturaVenta,
 * takes an invoice id from VariablesGlobales.IdFacturasVentaModificar (edit mode) or else
 * IdFacturasVentaReutilizar (reuse mode), copies the header into the controls, and replays each
 * stored line through the item entry boxes and btnAgregarItem_Click. In edit mode it keeps the
 * resolution, number and dates and records a few of them in form fields; in reuse mode it leaves
 * those out so the copy gets its own.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Logica;
using System.Data.SqlClient;
using Newtonsoft.Json;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        #region FUNCIONES
        /// <summary>
        /// Returns the total of every payment box, including the cheque value. Each box counts as
        /// zero when it is empty or only whitespace. Otherwise it is parsed with Convert.ToDecimal,
        /// which throws FormatException on text that isn't a number, and rounded to two decimals.
        /// The sum is then rounded again, for example 10000 plus 2500.555 (rounded to 2500.56)
        /// gives 12500.56.
        /// </summary>
        private decimal SumarMediosPago()
        {
            // decimal.Round(0) is just zero, so each amount starts at zero and an empty box adds
            // nothing to the sum.
            decimal intTotal = decimal.Round(0);
            decimal intEfectivo = decimal.Round(0);
            decimal intValorCheque = decimal.Round(0);
            decimal intVisaCredito = decimal.Round(0);
            decimal intCuentaCuatro = decimal.Round(0);
            decimal intCuentaDos = decimal.Round(0);
            decimal intCuentaUno = decimal.Round(0);
            decimal intFalabellaCredito = decimal.Round(0);
            decimal intFalabellaDebito = decimal.Round(0);
            decimal intNequi = decimal.Round(0);
            decimal intCuentaTres = decimal.Round(0);
            decimal intDaviPlata = decimal.Round(0);
            decimal intCodensaCredito = decimal.Round(0);
            decimal intCuentaCinco = decimal.Round(0);
            decimal intBonosSodexho = decimal.Round(0);
            decimal intBonosBigPass = decimal.Round(0);
            decimal intBonosRegalo = decimal.Round(0);
            // decimal.Round uses banker's rounding by default, so a midpoint such as 0.125 becomes
            // 0.12 and 0.135 becomes 0.14.
            if (txtEfectivo.Text.Trim().Length > 0) intEfectivo = decimal.Round(Convert.ToDecimal(txtEfectivo.Text), 2);
            if (txtValorCheque.Text.Trim().Length > 0) intValorCheque = decimal.Round(Convert.ToDecimal(txtValorCheque.Text), 2);
            if (txtVisaCredito.Text.Trim().Length > 0) intVisaCredito = decimal.Round(Convert.ToDecimal(txtVisaCredito.Text), 2);
            if (txtCuentaCuatro.Text.Trim().Length > 0) intCuentaCuatro = decimal.Round(Convert.ToDecimal(txtCuentaCuatro.Text), 2);
            if (txtCuentaDos.Text.Trim().Length > 0) intCuentaDos = decimal.Round(Convert.ToDecimal(txtCuentaDos.Text), 2);
            if (txtCuentaUno.Text.Trim().Length > 0) intCuentaUno = decimal.Round(Convert.ToDecimal(txtCuentaUno.Text), 2);
            if (txtFalabellaCredito.Text.Trim().Length > 0) intFalabellaCredito = decimal.Round(Convert.ToDecimal(txtFalabellaCredito.Text), 2);
            if (txtFalabellaDebito.Text.Trim().Length > 0) intFalabellaDebito = decimal.Round(Convert.ToDecimal(txtFalabellaDebito.Text), 2);
            if (txtNequi.Text.Trim().Length > 0) intNequi = decimal.Round(Convert.ToDecimal(txtNequi.Text), 2);
            if (txtCuentaTres.Text.Trim().Length > 0) intCuentaTres = decimal.Round(Convert.ToDecimal(txtCuentaTres.Text), 2);
            if (txtDaviPlata.Text.Trim().Length > 0) intDaviPlata = decimal.Round(Convert.ToDecimal(txtDaviPlata.Text), 2);
            if (txtCodensaCredito.Text.Trim().Length > 0) intCodensaCredito = decimal.Round(Convert.ToDecimal(txtCodensaCredito.Text), 2);
            if (txtCuentaCinco.Text.Trim().Length > 0) intCuentaCinco = decimal.Round(Convert.ToDecimal(txtCuentaCinco.Text), 2);
            if (txtBonosSodexho.Text.Trim().Length > 0) intBonosSodexho = decimal.Round(Convert.ToDecimal(txtBonosSodexho.Text), 2);
            if (txtBonosBigPass.Text.Trim().Length > 0) intBonosBigPass = decimal.Round(Convert.ToDecimal(txtBonosBigPass.Text), 2);
            if (txtBonosRegalo.Text.Trim().Length > 0) intBonosRegalo = decimal.Round(Convert.ToDecimal(txtBonosRegalo.Text), 2);
            // txtDineroRecibido is not part of this total; only the sixteen payment-method amounts
            // are added.
            intTotal = decimal.Round(intEfectivo + intValorCheque + intVisaCredito + intCuentaCuatro + intCuentaDos + intCuentaUno + intFalabellaCredito + intFalabellaDebito + intNequi + intDaviPlata +
                intCuentaTres + intCodensaCredito + intCuentaCinco + intBonosSodexho + intBonosBigPass + intBonosRegalo, 2);
            return intTotal;
        }

        /// <summary>
        /// Puts keyboard focus on the product search button or on the code box, according to
        /// IdTipoBusquedaProducto. When that value is null, the button is used. When the value
        /// matches neither enum member, focus is left where it is. Both Focus() and ActiveControl
        /// are set so the choice holds whether or not the form is already active.
        /// </summary>
        public void ColocarFocoBusqueda()
        {
            if (VariablesGlobales.IdTipoBusquedaProducto == null)
            {
                btnBuscarProductoServicio.Focus();
                this.ActiveControl = btnBuscarProductoServicio;
            }
            else
            {
                if (VariablesGlobales.IdTipoBusquedaProducto == Convert.ToInt32(Enumeradores.TipoBusquedaProductoVenta.imbBuscarProductoServicio))
                {
                    btnBuscarProductoServicio.Focus();
                    this.ActiveControl = btnBuscarProductoServicio;
                }
                else if (VariablesGlobales.IdTipoBusquedaProducto == Convert.ToInt32(Enumeradores.TipoBusquedaProductoVenta.txtCodigoProductoServicio))
                {
                    txtCodigoProductoServicio.Focus();
                    this.ActiveControl = txtCodigoProductoServicio;
                }
            }
        }

        /// <summary>
        /// Sets only ActiveControl, without calling Focus(), so the choice works before the form is
        /// shown. Focus() has no effect on a control that is not yet visible. The fallback rules
        /// match ColocarFocoBusqueda.
        /// </summary>
        private void ColocarFocoBusquedaInicial()
        {
            if (VariablesGlobales.IdTipoBusquedaProducto == null) this.ActiveControl = btnBuscarProductoServicio;
            else
            {
                if (VariablesGlobales.IdTipoBusquedaProducto == Convert.ToInt32(Enumeradores.TipoBusquedaProductoVenta.imbBuscarProductoServicio)) this.ActiveControl = btnBuscarProductoServicio;
                else if (VariablesGlobales.IdTipoBusquedaProducto == Convert.ToInt32(Enumeradores.TipoBusquedaProductoVenta.txtCodigoProductoServicio)) this.ActiveControl = txtCodigoProductoServicio;
            }
        }

        /// <summary>
        /// Empties all fifteen payment-method boxes and unchecks chkUsarCheque, leaving
        /// SumarMediosPago with nothing but the cheque value to add.
        /// </summary>
        private void LimpiarMediosPago()
        {
            txtEfectivo.Text = "";
            txtCuentaDos.Text = "";
            txtCuentaUno.Text = "";
            txtVisaCredito.Text = "";
            txtCuentaCuatro.Text = "";
            txtFalabellaCredito.Text = "";
            txtFalabellaDebito.Text = "";
            txtNequi.Text = "";
            txtDaviPlata.Text = "";
            txtCuentaTres.Text = "";
            txtCuentaCinco.Text = "";
            txtCodensaCredito.Text = "";
            txtBonosBigPass.Text = "";
            txtBonosRegalo.Text = "";
            txtBonosSodexho.Text = "";
            chkUsarCheque.Checked = false;
        }

        /// <summary>
        /// Puts the header, item entry, tabs and payment controls back into the state used for a
        /// new invoice. txtNumero stays disabled because the user does not type it.
        /// </summary>
        private void HabilitarControlesEstadoInicial()
        {
            txtNumeroDocumentoIdentidad.Enabled = true;
            ddlClientes.Enabled = true;
            btnBuscarCliente.Enabled = true;
            btnIngresarCliente.Enabled = true;
            ddlResolucion.Enabled = true;
            txtNumero.Enabled = false;
            // The invoice date is editable only when ModificarFechaFacturaVenta is true. Otherwise
            // it is locked and reset to the current moment.
            if (VariablesGlobales.ModificarFechaFacturaVenta == true)
                txtFecha.Enabled = true;
            else
            {
                txtFecha.Enabled = false;
                txtFecha.Value = DateTime.Now;
            }
            ddlFormaPago.Enabled = true;
            txtFechaVencimiento.Enabled = false;
            ddlEmpleadoElaboro.Enabled = true;
            txtObservaciones.Enabled = true;
            btnBuscarProductoServicio.Enabled = true;
            btnAgregarItem.Enabled = true;
            btnModificarItem.Enabled = true;
            btnEliminarItem.Enabled = true;
            ddlTipoItem.Enabled = true;
            txtCodigoProductoServicio.Enabled = true;
            txtCantidad.Enabled = true;
            txtValUnitario.Enabled = true;
            // The item-type combo's zero-based index is one less than the enum's numeric value, so
            // the enum is converted and reduced by one before comparing.
            if (ddlTipoItem.SelectedIndex == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Servicio) - 1)
            {
                Utilidadess.DeshabilitarTipoAgregarServicio(ddlTipoItem, txtCantidad, txtFechaProductoServicio);
            }
            else if (ddlTipoItem.SelectedIndex == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto) - 1)
            {
                // IdTipoAgregarProducto.Value throws InvalidOperationException if the global is
                // null, so product mode needs it set. The helper receives the quantity, price,
                // discount and IVA controls and may change their state.
                Utilidadess.DeshabilitarTipoAgregarProducto(VariablesGlobales.IdTipoAgregarProducto.Value, txtCantidad, txtValUnitario, txtPorDescuento, txtValorDescuento, txtPorIva, btnModificarItem);
            }
            // These assignments run after the item-type helpers, so for the discount boxes the
            // values set here are the ones that remain.
            btnBuscarListasPrecios.Enabled = true;
            txtPorDescuento.Enabled = true;
            txtValorDescuento.Enabled = true;
            // The IVA percentage box is enabled only for that one client; for every other client
            // its enabled state is left as it was.
            if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.Ixnetix.ToString()) txtPorIva.Enabled = true;
            txtFechaProductoServicio.Enabled = false;
            tabItems.Enabled = true;
            tabCi.Enabled = true;
            tabVales.Enabled = true;
            txtEfectivo.Enabled = true;
            txtVisaCredito.Enabled = true;
            txtCuentaCuatro.Enabled = true;
            txtCuentaDos.Enabled = true;
            txtCuentaUno.Enabled = true;
            txtFalabellaCredito.Enabled = true;
            txtFalabellaDebito.Enabled = true;
            txtNequi.Enabled = true;
            txtCuentaTres.Enabled = true;
            txtDaviPlata.Enabled = true;
            txtCodensaCredito.Enabled = true;
            txtCuentaCinco.Enabled = true;
            txtBonosSodexho.Enabled = true;
            txtBonosBigPass.Enabled = true;
            // The gift voucher box is made read-only rather than disabled, so it still shows its
            // value and can be selected.
            txtBonosRegalo.ReadOnly = true;
            chkUsarCheque.Enabled = true;
            txtDineroRecibido.Enabled = true;
            chkUsarCheque.Enabled = true;
            // Among the cheque controls only chkUsarCheque starts enabled; the amount, number,
            // bank account, branch and date start disabled.
            txtValorCheque.Enabled = false;
            txtNumCheque.Enabled = false;
            ddlCuentaBancoCheque.Enabled = false;
            txtSucursalCheque.Enabled = false;
            txtFechaCheque.Enabled = false;
            txtImpuestoBolsa.Enabled = false;
            txtDineroRecibido.Enabled = true;
        }

        /// <summary>
        /// Expects one of the two id globals to name an existing invoice. With neither set the id
        /// stays -1, and Rows[0] on an empty result throws IndexOutOfRangeException. Edit mode
        /// takes precedence when both are set.
        /// </summary>
        public void CargarFacturaVenta()
        {
            int intIdFacturaVenta = -1;
            if (VariablesGlobales.IdFacturasVentaModificar != null)
            {
                intIdFacturaVenta = Convert.ToInt32(VariablesGlobales.IdFacturasVentaModificar);
            }
            else
            {
                if (VariablesGlobales.IdFacturasVentaReutilizar != null)
                {
                    intIdFacturaVenta = Convert.ToInt32(VariablesGlobales.IdFacturasVentaReutilizar);
                }
            }

            FacturasVenta objFacturasVenta = new FacturasVenta();
            objFacturasVenta.Id = intIdFacturaVenta;
            objFacturasVenta.ConsultarFacturasVenta();
            // Keeps the original series-number so the edit can later be compared against it; a
            // DBNull value is stored as null.
            if (VariablesGlobales.IdFacturasVentaModificar != null)
                _serieNumeroOriginal = objFacturasVenta.DT.Rows[0]["SerieNumero"] == DBNull.Value ? null : objFacturasVenta.DT.Rows[0]["SerieNumero"].ToString();

            if (VariablesGlobales.IdFacturasVentaModificar != null)
            {
                DataRow objtRow = objFacturasVenta.DT.Rows[0];

                // TipoResolucion and FechaInserto are read only if the query returned those
                // columns. Otherwise the fields fall back to null and DateTime.MinValue.
                _tipoResolucionDocumento = objFacturasVenta.DT.Columns.Contains("TipoResolucion") && objtRow["TipoResolucion"] != DBNull.Value
        ? Convert.ToInt32(objtRow["TipoResolucion"])
        : (int?)null;
                _numeroDocumento = objtRow["Numero"].ToString();
                _fechaInsertoDocumento = objFacturasVenta.DT.Columns.Contains("FechaInserto") && objtRow["FechaInserto"] != DBNull.Value ? Convert.ToDateTime(objtRow["FechaInserto"]) : DateTime.MinValue;
            }

            CargarComboClientes((Int32)objFacturasVenta.DT.Rows[0]["IdCliente"]);

            // In edit mode the invoice's resolution may not be in the combo's DataTable, for
            // example after it stopped being active. In that case it is queried and appended so
            // the SelectedValue assignment below can match it. The ItemArray copy requires both
            // queries to return the same column layout.
            if (VariablesGlobales.IdFacturasVentaModificar != null)
            {
                System.Data.DataTable dataTable = ddlResolucion.DataSource as System.Data.DataTable;
                string idToFind = objFacturasVenta.DT.Rows[0]["IdResolucion"].ToString();

                if (dataTable != null)
                {
                    bool exists = false;
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        if (dataTable.Rows[i]["Id"].ToString() == idToFind)
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                    {
                        ResolucionesFacturasVenta objResolucion = new ResolucionesFacturasVenta();
                        objResolucion.Id = Convert.ToInt32(objFacturasVenta.DT.Rows[0]["IdResolucion"]);
                        objResolucion.ConsultarResolucionesFacturaVenta(VariablesGlobales.Propietario);

                        if (objResolucion.DT.Rows.Count > 0)
                        {
                            DataRow _newRow = dataTable.NewRow();
                            _newRow.ItemArray = objResolucion.DT.Rows[0].ItemArray;
                            dataTable.Rows.Add(_newRow);
                        }
                    }
                }
            }
            // Resolution, number and dates are restored only when not reusing, so a reused invoice
            // keeps the resolution and number already chosen for the new document.
            if (VariablesGlobales.IdFacturasVentaReutilizar == null)
            {
                ddlResolucion.SelectedValue = objFacturasVenta.DT.Rows[0]["IdResolucion"].ToString();
                ActualizarTextoBotonGuardar();
                txtNumero.Text = objFacturasVenta.DT.Rows[0]["Numero"].ToString();
                txtFecha.Text = Convert.ToDateTime(objFacturasVenta.DT.Rows[0]["Fecha"].ToString()).ToShortDateString();
            }
            // Payment-form ids map to combo indexes by subtracting one, so id 1 selects the first
            // item.
            ddlFormaPago.SelectedIndex = Convert.ToInt32(objFacturasVenta.DT.Rows[0]["IdFormaPago"]) - 1;
            if (VariablesGlobales.IdFacturasVentaReutilizar == null)
            {
                if (objFacturasVenta.DT.Rows[0]["FechaVencimiento"].ToString().Trim().Length > 0) txtFechaVencimiento.Text = Convert.ToDateTime(objFacturasVenta.DT.Rows[0]["FechaVencimiento"].ToString()).ToShortDateString();
            }
            Empleados objEmpleados = new Empleados();
            objEmpleados.Id = Convert.ToInt32(objFacturasVenta.DT.Rows[0]["IdEmpleadoElaboro"]);
            objEmpleados.ConsultarEmpleados();
            // When the employee who prepared the invoice is no longer active, the active list is
            // loaded and a copy of that employee's row is appended, column by column by position.
            // This lets the combo still select the stored id.
            if (!Convert.ToBoolean(objEmpleados.DT.Rows[0]["Activo"]))
            {
                Empleados objEmpleadosNuevo = new Empleados();
                objEmpleadosNuevo.Activo = true;
                objEmpleadosNuevo.ConsultarEmpleados();
                DataRow dr1 = objEmpleados.DT.Rows[0];
                DataRow dr2 = objEmpleadosNuevo.DT.NewRow();
                for (int i = 0; i < dr1.ItemArray.Length; i++)
                {
                    dr2[i] = dr1[i];
                }
                objEmpleadosNuevo.DT.Rows.Add(dr2);
                ddlEmpleadoElaboro.DataSource = objEmpleadosNuevo.DT;
            }
            ddlEmpleadoElaboro.SelectedValue = objFacturasVenta.DT.Rows[0]["IdEmpleadoElaboro"];
            txtObservaciones.Text = objFacturasVenta.DT.Rows[0]["Observaciones"].ToString();
            txtImpuestoBolsa.Text = objFacturasVenta.DT.Rows[0]["ImpuestoBolsa"].ToString();
            FacturasVentaDetalle objFacturasVentaDetalle = new FacturasVentaDetalle();
            objFacturasVentaDetalle.IdFacturaVenta = intIdFacturaVenta;
            objFacturasVentaDetalle.ConsultarFacturasVentaDetalle();
            // Text flag marking that lines are being replayed from the database rather than typed;
            // it is set back to "False" once the loop ends.
            txtBlnCargandoFacturaVenta.Text = "True";
            // Each stored line is written into the same entry boxes a user would fill, then added
            // through btnAgregarItem_Click, so loaded lines follow the manual add path. The item
            // type is selected first because the later steps depend on it.
            for (int i = 0; i < objFacturasVentaDetalle.DT.Rows.Count; i++)
            {
                ddlTipoItem.SelectedIndex = Convert.ToInt32(objFacturasVentaDetalle.DT.Rows[i]["IdTipoItem"]) - 1;
                // The line date box is enabled and filled only when the line has a date; otherwise
                // it keeps whatever state and value it had before.
                if (!string.IsNullOrWhiteSpace(objFacturasVentaDetalle.DT.Rows[i]["FechaProductoServicio"].ToString()))
                {
                    txtFechaProductoServicio.Enabled = true;
                    txtFechaProductoServicio.Value = Convert.ToDateTime(objFacturasVentaDetalle.DT.Rows[i]["FechaProductoServicio"]);
                }
                if (objFacturasVentaDetalle.DT.Rows[i]["IdTipoItem"].ToString() == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString())
                {
                    Productos objProductos = new Productos();
                    objProductos.Id = Convert.ToInt32(objFacturasVentaDetalle.DT.Rows[i]["IdProducto"]);
                    objProductos.ConsultarProductos();
                    // If the product or service no longer exists, the id, code and name boxes keep
                    // the previous line's values, because nothing clears them inside the loop.
                    if (objProductos.DT.Rows.Count > 0)
                    {
                        txtIdProductoServicio.Text = objProductos.DT.Rows[0]["Id"].ToString();
                        txtCodigoProductoServicio.Text = objProductos.DT.Rows[0]["Codigo"].ToString();
                        txtProductoServicio.Text = objProductos.DT.Rows[0]["Nombre"].ToString();
                        txtReferencia.Text = objProductos.DT.Rows[0]["Referencia"].ToString();
                    }
                }
                else
                {
                    if (objFacturasVentaDetalle.DT.Rows[i]["IdTipoItem"].ToString() == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Servicio).ToString())
                    {
                        Servicios objServicios = new Servicios();
                        objServicios.Id = Convert.ToInt32(objFacturasVentaDetalle.DT.Rows[i]["IdServicio"]);
                        objServicios.ConsultarServicios();
                        if (objServicios.DT.Rows.Count > 0)
                        {
                            txtIdProductoServicio.Text = objServicios.DT.Rows[0]["Id"].ToString();
                            txtCodigoProductoServicio.Text = objServicios.DT.Rows[0]["Codigo"].ToString();
                            txtProductoServicio.Text = objServicios.DT.Rows[0]["Nombre"].ToString();
                            // Services have no reference, so the box is cleared to avoid carrying
                            // over a product's reference from an earlier line.
                            txtReferencia.Text = "";
                        }
                    }
                }
                txtCantidad.Text = objFacturasVentaDetalle.DT.Rows[i]["Cantidad"].ToString();
                txtValUnitario.Text = Convert.ToDecimal(objFacturasVentaDetalle.DT.Rows[i]["ValorUnitario"].ToString()).ToString();
                txtPorDescuento.Text = objFacturasVentaDetalle.DT.Rows[i]["PorDescuento"].ToString();
                txtValorDescuento.Text = Convert.ToDecimal(objFacturasVentaDetalle.DT.Rows[i]["ValorDescuento"].ToString()).ToString();
                txtPorIva.Text = objFacturasVentaDetalle.DT.Rows[i]["PorIva"].ToString();
                txtValorIva.Text = Convert.ToDecimal(objFacturasVentaDetalle.DT.Rows[i]["ValorIva"].ToString()).ToString();
                txtPorImpuestoConsumo.Text = objFacturasVentaDetalle.DT.Rows[i]["PorImpuestoConsumo"].ToString();
                txtValorImpuestoConsumo.Text = Convert.ToDecimal(objFacturasVentaDetalle.DT.Rows[i]["ValorImpuestoConsumo"].ToString()).ToString();
                txtNumDocumentoRequerido.Text = objFacturasVentaDetalle.DT.Rows[i]["NumDocumentoRequerido"].ToString();
                ddlIdTipoImpuestoSaludable.SelectedValue = objFacturasVentaDetalle.DT.Rows[i]["IdTipoImpuestoSaludable"];
                // For ultra-processed foods the stored percentage and value are copied. For no
                // health tax only the percentage is set, to the comma-decimal text "0,00". Any
                // other type leaves both boxes unchanged.
                if (ddlIdTipoImpuestoSaludable.SelectedValue.ToString() == Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.ProductosComestiblesUltraProcesados).ToString())
                {
                    txtPorcentajeImpuestoSaludable.Text = objFacturasVentaDetalle.DT.Rows[i]["PorcentajeImpuestoSaludable"].ToString();
                    txtValorImpuestoSaludable.Text = objFacturasVentaDetalle.DT.Rows[i]["ValorImpuestoSaludable"].ToString();
                }
                else
                {
                    if (ddlIdTipoImpuestoSaludable.SelectedValue.ToString() == Convert.ToInt32(Enumeradores.TiposImpuestoSaludable.Ninguno).ToString())
                    {
                        txtPorcentajeImpuestoSaludable.Text = "0,00";
                    }
                }
                // Rounding with no digit count drops all decimals using banker's rounding, so
                // 1234.5 becomes 1234 and 1235.5 becomes 1236.
                txtValorNeto.Text = decimal.Round(Convert.ToDecimal(objFacturasVentaDetalle.DT.Rows[i]["ValorNeto"].ToString())).ToString();

                // The handler is called directly with a placeholder sender and empty arguments.
                btnAgregarItem_Click(new object(), new EventArgs());
            }
            txtBlnCargandoFacturaVenta.Text = "False";

            txtDineroRecibido.Text = objFacturasVenta.DT.Rows[0]["DineroRecibido"].ToString();
            txtDineroDevuelto.Text = objFacturasVenta.DT.Rows[0]["DineroDevuelto"].ToString();
            if (VariablesGlobales.IdFacturasVentaReutilizar == null)
            {
                txtAnulado.Text = objFacturasVenta.DT.Rows[0]["Anulado"].ToString();
            }
            // Outside reuse mode the payment boxes are emptied after loading. The stored cash
            // received and change are still shown from the lines above.
            if (VariablesGlobales.IdFacturasVentaReutilizar == null)
            {
                chkUsarCheque.Checked = false;
                txtEfectivo.Text = "";
                txtVisaCredito.Text = "";
                txtCuentaCuatro.Text = "";
                txtCuentaDos.Text = "";
                txtCuentaUno.Text = "";
                txtFalabellaCredito.Text = "";
                txtFalabellaDebito.Text = "";
                txtNequi.Text = "";
                txtCuentaTres.Text = "";
                txtDaviPlata.Text = "";
                txtCodensaCredito.Text = "";
                txtCuentaCinco.Text = "";
                txtBonosSodexho.Text = "";
                txtBonosBigPass.Text = "";
                txtBonosRegalo.Text = "";
            }
        }

        /// <summary>
        /// Selects the first client flagged PorDefecto; when there is none, CargarComboClientes
        /// receives -1.
        /// </summary>
        private void CargarClientePorDefecto()
        {
            Clientes objClientes = new Clientes();
            objClientes.PorDefecto = true;
            objClientes.ConsultarClientes();
            if (objClientes.DT.Rows.Count > 0)
            {
                CargarComboClientes((Int32)objClientes.DT.Rows[0]["Id"]);
            }
            else
            {
                CargarComboClientes(-1);
            }
        }

        /// <summary>
        /// Binds the CI rows of the given invoice and adds up Valor for the rows not annulled,
        /// rounding each step to two decimals. It then shows the amount to pay, the CI total and
        /// the balance in currency format. For example, a 100000 total with CI rows of 30000 and
        /// 20000 (annulled) shows a CI total of 30000 and a balance of 70000. txtTotalAPagar must
        /// hold a parseable number.
        /// </summary>
        private void CargarGrillaCI(int intId)
        {
            CIDetalle objCIDetalle = new CIDetalle();
            objCIDetalle.IdFactura = Convert.ToInt32(intId);
            objCIDetalle.ConsultarCIDetalle();
            grvCI.DataSource = objCIDetalle.DT;
            decimal decTotal;
            decTotal = decimal.Round(0);
            for (int i = 0; i < objCIDetalle.DT.Rows.Count; i++)
            {
                if (!Convert.ToBoolean(objCIDetalle.DT.Rows[i]["Anulado"]))
                {
                    decTotal = decimal.Round(decTotal + Convert.ToDecimal(objCIDetalle.DT.Rows[i]["Valor"]), 2);
                }
            }
            lblTotalPagar.Text = Convert.ToDecimal(txtTotalAPagar.Text).ToString("C");
            lblTotalCI.Text = decTotal.ToString("C");
            lblSaldo.Text = decimal.Round(Convert.ToDecimal(Convert.ToDecimal(txtTotalAPagar.Text) - decTotal), 2).ToString("C");
            FormatearGrillaCI();
        }

        /// <summary>
        /// Fills the resolution combo. For a new invoice it loads active resolutions that have not
        /// expired and removes payroll, draft and support-document types. In edit mode it loads all
        /// active ones with no removal. After binding it raises
        /// ddlResolucion_SelectionChangeCommitted by hand, because that event only fires on user
        /// selection.
        /// </summary>
        private void CargarComboResoluciones()
        {
            if (VariablesGlobales.IdFacturasVentaModificar == null)
            {
                ResolucionesFacturasVenta objResolucionesFacturasVenta = new ResolucionesFacturasVenta();
                objResolucionesFacturasVenta.ConsultarResolucionesFacturasVentaActivasNoVencidas(VariablesGlobales.Propietario);
                for (int i = 0; i < objResolucionesFacturasVenta.DT.Rows.Count; i++)
                {
                    //SE QUITAN NOMINA, BORRADOR Y LAS RESOLUCIONES DE DOCUMENTO SOPORTE
                    if ((objResolucionesFacturasVenta.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Nomina).ToString()) ||
                        (objResolucionesFacturasVenta.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador).ToString()) || (objResolucionesFacturasVenta.DT.Rows[i]["Tipo"].ToString() == Convert.ToInt32(Enumeradores.TiposResolucionesFacturasVenta.DocumentoSoporte).ToString()))
                    {
                        // After a removal the rows shift down, so i is set to -1 and the loop's
                        // i++ restarts the scan at row 0. For example, [payroll, A, draft] loses
                        // row 0, rescans, keeps A, then loses the draft at index 1.
                        objResolucionesFacturasVenta.DT.Rows.RemoveAt(i);
                        i = -1;
                    }
                }
                if (objResolucionesFacturasVenta.DT.Rows.Count > 0)
                {
                    // For the two listed client initials, users with the external seller profile
                    // keep only the quotation resolution, using the same restart-after-removal
                    // scan.
                    if ((VariablesGlobales.InicialesCliente == "NorreZa" || VariablesGlobales.InicialesCliente == "ObmeNia") && VariablesGlobales.IdPerfil.ToString() == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO).ToString())
                    {
                        //OBTENER SOLO COTIZACIONES
                        for (int i = 0; i < objResolucionesFacturasVenta.DT.Rows.Count; i++)
                        {
                            if (objResolucionesFacturasVenta.DT.Rows[i]["Id"].ToString() != Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Cotizaciones).ToString())
                            {
                                objResolucionesFacturasVenta.DT.Rows.RemoveAt(i);
                                i = -1;
                            }
                        }
                        ddlResolucion.DataSource = objResolucionesFacturasVenta.DT;
                        ddlResolucion_SelectionChangeCommitted(new object(), new EventArgs());
                    }
                    else
                    {
                        ddlResolucion.DataSource = objResolucionesFacturasVenta.DT;
                        ddlResolucion_SelectionChangeCommitted(new object(), new EventArgs());
                        // When GuardarResolucion is on and a resolution was used before, that one
                        // is selected again and its next number shown, provided it is still in the
                        // list. Otherwise the selection made by binding stays.
                        if (VariablesGlobales.GuardarResolucion == true && VariablesGlobales.IdResolucionUsadaFacturaVenta != null)
                        {
                            for (int i = 0; i < objResolucionesFacturasVenta.DT.Rows.Count; i++)
                            {
                                if (objResolucionesFacturasVenta.DT.Rows[i]["Id"].ToString() == VariablesGlobales.IdResolucionUsadaFacturaVenta.ToString())
                                {
                                    ddlResolucion.SelectedValue = objResolucionesFacturasVenta.DT.Rows[i]["Id"];
                                    MostrarNumeroSiguiente(objResolucionesFacturasVenta.DT.Rows[i]);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A placeholder text item is added when no resolution remains after filtering.
                    ddlResolucion.Items.Add("-1. NO HAY RESOLUCIONES");
                }
            }
            else
            {
                ResolucionesFacturasVenta objResolucionesFacturasVenta = new ResolucionesFacturasVenta();
                // This query has no "not expired" filter and no removals, so an invoice being
                // edited can still show resolutions a new invoice could not use.
                objResolucionesFacturasVenta.ConsultarResolucionesFacturasVentaActivas(VariablesGlobales.Propietario);
                if (objResolucionesFacturasVenta.DT.Rows.Count > 0)
                {
                    ddlResolucion.DataSource = objResolucionesFacturasVenta.DT;
                    ddlResolucion_SelectionChangeCommitted(new object(), new EventArgs());
                }
                else
                {
                    ddlResolucion.Items.Add("-1. NO HAY RESOLUCIONES");
                }
            }
        }

        /// <summary>
        /// Loads only active employees and preselects the logged-in employee by the string form of
        /// the id. CargarFacturaVenta may later replace this DataSource to add back an inactive
        /// employee.
        /// </summary>
        private void CargarComboEmpleadoElaboro()
        {
            Empleados objEmpleado = new Empleados();
            objEmpleado.Activo = true;
            objEmpleado.ConsultarEmpleados();
            ddlEmpleadoElaboro.DataSource = objEmpleado.DT;
            ddlEmpleadoElaboro.SelectedValue = VariablesGlobales.IdEmpleado.ToString();
        }
        #endregion
    }
}
