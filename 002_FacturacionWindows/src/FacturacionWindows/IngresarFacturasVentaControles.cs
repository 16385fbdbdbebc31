/*
 * Event handlers for the sales invoice entry form, kept in a partial class alongside the rest of
 * the form. Choosing a numbering reloads its data, shows the next number and reconfigures payment
 * and date controls for layaway, quotation, internal or ordinary documents, then decides whether
 * the save-only button appears. A shared KeyPress handler routes Enter to the next logical control
 * and filters keys in numeric boxes. A shared Validated handler normalizes decimals, recalculates
 * item values, adds the bag tax to the first filled payment box and recomputes totals. Several of
 * these steps read flags held in VariablesGlobales.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using Newtonsoft.Json;
using ClosedXML.Excel;
using FacturacionWindows.Utilidades;
using FacturacionWindows.Formularios;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {

        /// <summary>
        /// Runs when the user commits a numbering choice. It resets controls before applying
        /// numbering-specific rules, so each branch below starts from the same baseline instead of
        /// inheriting the previous numbering's disabled boxes.
        /// </summary>
        private void ddlResolucion_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {   
                HabilitarControlesEstadoInicial();

                // Loads the selected numbering by Id for the current owner; its first row feeds
                // both the next-number display and the "Tipo" check further down.
                Logica.ResolucionesFacturasVenta objResolucionesFacturasVenta = new Logica.ResolucionesFacturasVenta();
                objResolucionesFacturasVenta.Id = Convert.ToInt32(ddlResolucion.SelectedValue);
                objResolucionesFacturasVenta.ConsultarResolucionesFacturaVenta(VariablesGlobales.Propietario);
                // If the query returns no rows, Rows[0] throws and control jumps to the catch,
                // which logs the error and tells the user to choose the numbering again.
                MostrarNumeroSiguiente(objResolucionesFacturasVenta.DT.Rows[0]);
                ActualizarTextoBotonGuardar();
                // Calls the payment-form handler directly with a dummy sender so its dependent
                // controls are refreshed. This happens before the branches below override the
                // payment-form selection.
                ddlFormaPago_SelectedIndexChanged(new object(), new EventArgs());
                ColocarFocoBusqueda();

                // Layaway documents force the second payment-form entry and lock the combo so it
                // cannot be changed.
                if (Convert.ToInt32(ddlResolucion.SelectedValue) == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Apartados))
                {
                    ddlFormaPago.SelectedIndex = 1;
                    ddlFormaPago.Enabled = false;
                    // The expiry date is filled only when a validity period is configured. For
                    // example, a document date of 10 March with a period of 30 gives 9 April,
                    // formatted as a short date in the current culture.
                    if (VariablesGlobales.VigenciaApartados != null)
                    {
                        txtFechaVencimiento.Text = txtFecha.Value.AddDays((double)VariablesGlobales.VigenciaApartados).ToShortDateString();
                    }
                    // The bag tax box is emptied and disabled here so no bag tax is added to a
                    // layaway.
                    txtImpuestoBolsa.Text = "";
                    txtImpuestoBolsa.Enabled = false;
                }
                else
                {
                    // Quotations also lock the payment form and compute an expiry date, using
                    // their own validity period. In addition, they disable every payment input,
                    // the cheque option and money received, because a quotation records no
                    // payment.
                    if (Convert.ToInt32(ddlResolucion.SelectedValue) == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Cotizaciones))
                    {
                        ddlFormaPago.SelectedIndex = 1;
                        ddlFormaPago.Enabled = false;
                        if (VariablesGlobales.VigenciaCotizacion != null)
                        {
                            txtFechaVencimiento.Text = txtFecha.Value.AddDays((double)VariablesGlobales.VigenciaCotizacion).ToShortDateString();
                        }

                        tabCi.Enabled = false;
                        tabVales.Enabled = false;
                        txtEfectivo.Enabled = false;
                        txtVisaCredito.Enabled = false;
                        txtCuentaCuatro.Enabled = false;
                        txtCuentaDos.Enabled = false;
                        txtCuentaUno.Enabled = false;
                        txtFalabellaCredito.Enabled = false;
                        txtFalabellaDebito.Enabled = false;
                        txtNequi.Enabled = false;
                        txtCuentaTres.Enabled = false;
                        txtDaviPlata.Enabled = false;
                        txtCodensaCredito.Enabled = false;
                        txtCuentaCinco.Enabled = false;
                        txtBonosSodexho.Enabled = false;
                        txtBonosBigPass.Enabled = false;
                        // The gift-bond box is made read-only rather than disabled, unlike the
                        // other payment boxes.
                        txtBonosRegalo.ReadOnly = true;
                        chkUsarCheque.Enabled = false;
                        txtDineroRecibido.Enabled = false;
                        txtImpuestoBolsa.Text = "";
                        txtImpuestoBolsa.Enabled = false;
                    }
                    else
                    {
                        // An internal numbering only unlocks the date box. Otherwise, the payment
                        // form is reset to the first entry and unlocked only when the global
                        // payment form is Contado. In any other case the payment-form combo is
                        // left as it is.
                        if (Convert.ToInt32(ddlResolucion.SelectedValue) == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Interna))
                            txtFecha.Enabled = true;
                        else if (VariablesGlobales.FormaPago == Convert.ToInt32(Enumeradores.FormasPago.Contado))
                        {
                            ddlFormaPago.SelectedIndex = 0;
                            ddlFormaPago.Enabled = true;
                    }
                    }
                }

                // The save-only button is shown only when both global flags are set and the
                // numbering's "Tipo" is Electronica or POS. In every other case it is hidden and
                // disabled, so it never stays visible after switching to a different numbering.
                if (VariablesGlobales.TieneActualizaciones2026 && VariablesGlobales.PermitirSoloGuardar)
                {
                    int tipoResolucion = Convert.ToInt32(objResolucionesFacturasVenta.DT.Rows[0]["Tipo"]);
                    bool esElectronica = tipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica)
                        || tipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.POS);
                    btnSoloGuardar.Visible = esElectronica;
                    btnSoloGuardar.Enabled = esElectronica;
                }
                else
                {
                    btnSoloGuardar.Visible = false;
                    btnSoloGuardar.Enabled = false;
                }

            }
            catch (Exception exc)
            {
                // Builds a log entry holding the selected numbering value and, when an existing
                // document is being modified, its Id. Invariant culture keeps the numbers in the
                // log free of culture-specific formatting.
                var detalleNumeracion = "Facturación: error al cargar la numeración "
                    + Convert.ToString(ddlResolucion.SelectedValue, System.Globalization.CultureInfo.InvariantCulture)
                    + (VariablesGlobales.IdFacturasVentaModificar != null
                        ? " [Modificar Id " + Convert.ToString(VariablesGlobales.IdFacturasVentaModificar, System.Globalization.CultureInfo.InvariantCulture) + "]"
                        : "")
                    + ": " + exc;
                LogBradavel.Escribir("ERROR", detalleNumeracion);
                // The user message depends on the mode. New sales are told to pick the numbering
                // again, while modifications are told to reopen the document from the search
                // screen. Both include the technical detail.
                FrmMensaje.Mostrar(
                    this,
                    MensajeConfig.Crear()
                        .ConTitulo("Numeración")
                        .ConMensaje(VariablesGlobales.IdFacturasVentaModificar == null
                            ? "No se pudo terminar de cargar la numeración seleccionada. Vuelva a elegirla antes de registrar la venta; si el error se repite, envíe una foto de este mensaje a soporte."
                            : "No se pudo terminar de cargar el documento. Use Volver y ábralo otra vez desde Buscar Facturas antes de modificarlo; si el error se repite, envíe una foto de este mensaje a soporte.")
                        .ComoError()
                        .ConDetalleTecnico(exc.ToString())
                        .MostrandoDetalleTecnico());
            }
        }

        /// <summary>
        /// Committing an employee choice only sends focus back to the search box, so entry
        /// continues there.
        /// </summary>
        private void ddlEmpleadoElaboro_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                ColocarFocoBusqueda();
            }
            catch (Exception exc)
            {
                MessageBox.Show("Error: " + exc.Message);
            }
        }

        /// <summary>
        /// Shared KeyPress handler for many text boxes, identified by control Name. A non-TextBox
        /// sender fails the cast and ends in the catch. Enter is Keys.Enter converted to a char,
        /// which is the carriage return '\r'.
        /// </summary>
        private void txt_KeyPress(object sender, KeyPressEventArgs e) //Valida q solo puedan entrar numeros
        {
            try
            {
                if (e.KeyChar == Convert.ToChar(Keys.Enter))
                {
                    // In change-quantity mode, Enter in the quantity box tabs onward for
                    // administrators, letting them reach the following fields. Other profiles jump
                    // straight to the add-item button.
                    if ((((TextBox)sender).Name == "txtCantidad") && VariablesGlobales.IdTipoAgregarProducto == Convert.ToInt32(Enumeradores.TipoAgregarProducto.CambiarCantidad))
                    {
                        if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.ADMINISTRADOR))
                        {
                            e.Handled = true;
                            SendKeys.Send("{TAB}");
                        }
                        else
                        {
                            btnAgregarItem.Focus();
                        }
                    }
                    else if (((TextBox)sender).Name == "txtValorUsadoVale")
                    {
                        btnGuardarValorUsado.Focus();
                    }
                    else if (((TextBox)sender).Name == "txtValUnitario" || ((TextBox)sender).Name == "txtValorDescuento")
                    {
                        btnAgregarItem.Focus();
                    }
                    else if (((TextBox)sender).Name == "txtEfectivo" || ((TextBox)sender).Name == "txtCuentaUno" || ((TextBox)sender).Name == "txtCuentaDos" || ((TextBox)sender).Name == "txtCuentaCuatro" || ((TextBox)sender).Name == "txtVisaCredito" || ((TextBox)sender).Name == "txtFalabellaDebito" || ((TextBox)sender).Name == "txtFalabellaCredito" || ((TextBox)sender).Name == "txtNequi" || ((TextBox)sender).Name == "txtDaviPlata" || ((TextBox)sender).Name == "txtCuentaTres" || ((TextBox)sender).Name == "txtCuentaCinco" || ((TextBox)sender).Name == "txtCodensaCredito" || ((TextBox)sender).Name == "txtBonosRegalo" || ((TextBox)sender).Name == "txtBonosSodexho" || ((TextBox)sender).Name == "txtBonosBigPass" || ((TextBox)sender).Name == "txtSucursalCheque" || ((TextBox)sender).Name == "txtImpuestoBolsa")
                    {
                        txtDineroRecibido.Focus();
                    }
                    else if ((((TextBox)sender).Name == "txtPorDescuento"))
                    {
                        txtValorDescuento.Focus();
                    }
                    else if ((((TextBox)sender).Name == "txtNumDocumentoRequerido"))
                    {
                        btnAgregarItem.Focus();
                    }
                    else if ((((TextBox)sender).Name == "txtNumero"))
                    {
                        ColocarFocoBusqueda();
                    }
                    else if ((((TextBox)sender).Name == "txtReteIva"))
                    {
                        txtReteIca.Focus();
                    }
                    else if ((((TextBox)sender).Name == "txtReteIca"))
                    {
                        txtReteRenta.Focus();
                    }
                    else if ((((TextBox)sender).Name == "txtReteRenta"))
                    {
                        txtDineroRecibido.Focus();
                    }
                    else if ((((TextBox)sender).Name == "txtPorIva") )
                    {
                        btnAgregarItem.Focus();
                    }else
                    {
                        e.Handled = true;
                        SendKeys.Send("{TAB}");
                    }
                }

                // For numeric boxes, only digits, control keys such as backspace, separator
                // characters, commas and periods get through. For example, typing "12,5" is
                // accepted, while any letter is swallowed.
                if ((((TextBox)sender).Name == "txtCantidad") || (((TextBox)sender).Name == "txtValUnitario") || (((TextBox)sender).Name == "txtPorIva") || (((TextBox)sender).Name == "txtValorIva") || (((TextBox)sender).Name == "txtValorNeto") || (((TextBox)sender).Name == "txtEfectivo") || (((TextBox)sender).Name == "txtCuentaUno") || (((TextBox)sender).Name == "txtCuentaDos") || (((TextBox)sender).Name == "txtCuentaCuatro") || (((TextBox)sender).Name == "txtVisaCredito") || (((TextBox)sender).Name == "txtFalabellaDebito") || (((TextBox)sender).Name == "txtFalabellaCredito") || (((TextBox)sender).Name == "txtNequi") || (((TextBox)sender).Name == "txtDaviPlata") || (((TextBox)sender).Name == "txtCuentaTres") || (((TextBox)sender).Name == "txtCuentaCinco") || (((TextBox)sender).Name == "txtCodensaCredito") || (((TextBox)sender).Name == "txtBonosRegalo") || (((TextBox)sender).Name == "txtBonosSodexho") || (((TextBox)sender).Name == "txtBonosBigPass") || (((TextBox)sender).Name == "txtDineroRecibido") || (((TextBox)sender).Name == "txtDineroDevuelto") || (((TextBox)sender).Name == "txtValorUsadoVale") || (((TextBox)sender).Name == "txtValorCheque") || (((TextBox)sender).Name == "txtPorDescuento") || (((TextBox)sender).Name == "txtValorDescuento") || (((TextBox)sender).Name == "txtReteIca") || (((TextBox)sender).Name == "txtReteIva") || (((TextBox)sender).Name == "txtReteRenta") || (((TextBox)sender).Name == "txtImpuestoBolsa"))
                {
                    if (Char.IsDigit(e.KeyChar))
                    {
                        e.Handled = false;
                    }
                    else if (Char.IsControl(e.KeyChar)) //permitir teclas de control como retroceso
                    {
                        e.Handled = false;
                    }
                    else if (Char.IsSeparator(e.KeyChar))
                    {
                        e.Handled = false;
                    }
                    else if (e.KeyChar == ',' || e.KeyChar == '.')
                    {
                        e.Handled = false;
                    }
                    else
                    {
                        e.Handled = true; //el resto de teclas pulsadas se desactivan
                    }
                }

                // In the single-scan add mode, '+' and '-' are blocked in the product code box so
                // they never become part of the code. The two ids are compared as text.
                if (VariablesGlobales.IdTipoAgregarProducto.ToString() == Convert.ToInt32(Enumeradores.TipoAgregarProducto.UnPistolazo).ToString())
                {
                    if (((TextBox)sender).Name == "txtCodigoProductoServicio")
                    {
                        if (e.KeyChar == '+' || e.KeyChar == '-')
                        {
                            e.Handled = true;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show("Error: " + exc.Message);
            }
        }

        /// <summary>
        /// Shared Validated handler. Every period is first replaced with a comma, so "12.5" becomes
        /// "12,5" before conversion. This happens outside the try block.
        /// </summary>
        private void txtTodos_Validated(object sender, EventArgs e)
        {
            ((TextBox)sender).Text = ((TextBox)sender).Text.Replace('.', ',');
            try
            {
                // Converting non-empty text here makes any non-numeric value throw into the catch,
                // which clears the box and refocuses it. Empty text skips the check.
                if (((TextBox)sender).Text.Trim().Length > 0)
                    Decimal.Round(Convert.ToDecimal(((TextBox)sender).Text), 2);

                // Item fields (discount percent or value, quantity, unit price, VAT percent)
                // trigger the item recalculation. The box name is passed so the calculation knows
                // which field changed.
                if ((((TextBox)sender).Name == "txtPorDescuento") | (((TextBox)sender).Name == "txtValorDescuento")
                    | (((TextBox)sender).Name == "txtCantidad") | (((TextBox)sender).Name == "txtValUnitario") | (((TextBox)sender).Name == "txtPorIva"))
                {
                    CalcularValoresItem(((TextBox)sender).Name);
                }

                // A non-empty bag tax is added to the first non-empty payment box, checked in a
                // fixed order: cash, then the numbered accounts, cards, wallets, bonds and finally
                // the cheque value. For example, cash "10000" plus tax "50" becomes "10050". If
                // every payment box is empty, nothing is added.
                if (((TextBox)sender).Name == "txtImpuestoBolsa" && !string.IsNullOrWhiteSpace(txtImpuestoBolsa.Text))
                {
                    if (!string.IsNullOrWhiteSpace(txtEfectivo.Text))
                        txtEfectivo.Text = Decimal.Round(Convert.ToDecimal(txtEfectivo.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtCuentaUno.Text))
                        txtCuentaUno.Text = Decimal.Round(Convert.ToDecimal(txtCuentaUno.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtCuentaDos.Text))
                        txtCuentaDos.Text = Decimal.Round(Convert.ToDecimal(txtCuentaDos.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtCuentaCuatro.Text))
                        txtCuentaCuatro.Text = Decimal.Round(Convert.ToDecimal(txtCuentaCuatro.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtVisaCredito.Text))
                        txtVisaCredito.Text = Decimal.Round(Convert.ToDecimal(txtVisaCredito.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtFalabellaDebito.Text))
                        txtFalabellaDebito.Text = Decimal.Round(Convert.ToDecimal(txtFalabellaDebito.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtFalabellaCredito.Text))
                        txtFalabellaCredito.Text = Decimal.Round(Convert.ToDecimal(txtFalabellaCredito.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtNequi.Text))
                        txtNequi.Text = Decimal.Round(Convert.ToDecimal(txtNequi.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtDaviPlata.Text))
                        txtDaviPlata.Text = Decimal.Round(Convert.ToDecimal(txtDaviPlata.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtCuentaTres.Text))
                        txtCuentaTres.Text = Decimal.Round(Convert.ToDecimal(txtCuentaTres.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtCuentaCinco.Text))
                        txtCuentaCinco.Text = Decimal.Round(Convert.ToDecimal(txtCuentaCinco.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtCodensaCredito.Text))
                        txtCodensaCredito.Text = Decimal.Round(Convert.ToDecimal(txtCodensaCredito.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtBonosRegalo.Text))
                        txtBonosRegalo.Text = Decimal.Round(Convert.ToDecimal(txtBonosRegalo.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtBonosSodexho.Text))
                        txtBonosSodexho.Text = Decimal.Round(Convert.ToDecimal(txtBonosSodexho.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 0).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtBonosBigPass.Text))
                        txtBonosBigPass.Text = Decimal.Round(Convert.ToDecimal(txtBonosBigPass.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                    else if (!string.IsNullOrWhiteSpace(txtValorCheque.Text))
                        txtValorCheque.Text = Decimal.Round(Convert.ToDecimal(txtValorCheque.Text) + Convert.ToDecimal(txtImpuestoBolsa.Text), 2).ToString();
                }

                // Any change to a payment amount, the bag tax or VAT percent recomputes the net
                // total, with this handler's name passed as the caller tag.
                if (((TextBox)sender).Name == "txtEfectivo" || ((TextBox)sender).Name == "txtCuentaUno" 
                    || ((TextBox)sender).Name == "txtCuentaDos" || ((TextBox)sender).Name == "txtCuentaCuatro"
                    || ((TextBox)sender).Name == "txtVisaCredito" || ((TextBox)sender).Name == "txtFalabellaDebito"
                    || ((TextBox)sender).Name == "txtFalabellaCredito" || ((TextBox)sender).Name == "txtNequi"
                    || ((TextBox)sender).Name == "txtDaviPlata" || ((TextBox)sender).Name == "txtCuentaTres"
                    || ((TextBox)sender).Name == "txtCuentaCinco" || ((TextBox)sender).Name == "txtCodensaCredito"
                    || ((TextBox)sender).Name == "txtBonosRegalo" || ((TextBox)sender).Name == "txtBonosSodexho"
                    || ((TextBox)sender).Name == "txtBonosBigPass" || ((TextBox)sender).Name == "txtValorCheque"
                    || ((TextBox)sender).Name == "txtImpuestoBolsa" || ((TextBox)sender).Name == "txtPorIva")
                {
                    CalcularTotalNeto("txtTodos_Validated");
                }

                // Withholding changes recompute the net total using a different caller tag. VAT
                // percent appears in both lists, so a VAT edit runs the total calculation twice,
                // once with each tag.
                if (((TextBox)sender).Name == "txtReteIva" || ((TextBox)sender).Name == "txtReteIca" || ((TextBox)sender).Name == "txtReteRenta" 
                    || ((TextBox)sender).Name == "txtPorIva")
                {
                    CalcularTotalNeto("txtTodos_Validated_Evita_Retenciones");
                }

                // After money received is validated, the received and change amounts are
                // recalculated and focus moves to the save button.
                if (((TextBox)sender).Name == "txtDineroRecibido")
                {
                    CalcularDineroRecibidoDevuelto();
                    btnGuardar.Focus();
                }

            }
            catch (Exception)
            {
                // Any failure in the steps above, including a failed conversion or a calculation
                // error, shows the numeric-value message, clears the box and returns focus to it
                // so the user re-enters the value.
                System.Windows.Forms.MessageBox.Show("Las cantidades y valores deben ser numéricos positivos.");
                ((TextBox)sender).Text = "";
                ((TextBox)sender).Focus();
            }
        }
    }
}
