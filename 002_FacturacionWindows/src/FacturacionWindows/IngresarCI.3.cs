/*
 * Handles the clicks and check changes of a form with five numbered invoice slots, a client
 * picker, cheque fields and a "received from" section. Search buttons hand control to modal search
 * forms through two static values in VariablesGlobales: Ori carries a tag naming the caller and
 * slot, and FormIngresarCI points back to this form; both are set before ShowDialog and Ori is
 * cleared after it returns. Clear buttons and slot check boxes reload a slot's combo with -1,
 * blank its text boxes and call CalcularTotal so the total matches the remaining slots. Check
 * boxes and the "received from" type selector enable, disable and reset groups of controls.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace FacturacionWindows
{
    public partial class IngresarCI : FormBase
    {
        /// <summary>
        /// Opens the client search with the tag "ici-aut" and then moves focus to the cash field.
        /// The same BuscarClientes form is also opened by btnBuscarRecibidoDe_Click with the tag
        /// "ici", so the tag is the only value here that tells the two callers apart.
        /// </summary>
        private void btnBuscarCliente_Click(object sender, EventArgs e)
        {
        // The object returned by UsageMonitor.Enter is disposed when the using block ends, whether
        // the body finishes normally or the catch handles an exception.
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscarCliente)))
        {
            try
            {
                // Ori and FormIngresarCI are static and shared, so they must be set before
                // ShowDialog. ShowDialog blocks until the search form closes, and the values stay
                // set for that whole time.
                VariablesGlobales.Ori = "ici-aut";
                VariablesGlobales.FormIngresarCI = this;
                BuscarClientes forma = new BuscarClientes();
                forma.ShowDialog();

                txtEfectivo.Focus();
                // Ori goes back to null only on the normal path. If ShowDialog throws, the catch
                // shows the message and Ori keeps "ici-aut" until another handler overwrites it.
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        /// <summary>
        /// Opens the city search with the tag "ici". Unlike the other search handlers, it checks
        /// the tag again after the dialog closes.
        /// </summary>
        private void btnBuscarCiudad_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscarCiudad)))
        {
            try
            {
                VariablesGlobales.Ori = "ici";
                VariablesGlobales.FormIngresarCI = this;
                BuscarCiudades forma = new BuscarCiudades();
                forma.ShowDialog();
                // Focus moves to the first concept box only if Ori still holds "ici" when the
                // dialog returns. If Ori was changed while the dialog was open, focus is left
                // where it is, and Ori is cleared either way.
                if (VariablesGlobales.Ori == "ici")
                {
                    txtConcepto1.Focus();
                }
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        /// <summary>
        /// Opens the sales-invoice search for slot 1. The tags "ici-1" to "ici-5" are the only
        /// difference between the five slot handlers, which all create their own
        /// BuscarFacturasVenta instance.
        /// </summary>
        private void btnBuscarFacturasVenta1_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscarFacturasVenta1)))
        {
            try
            {
                VariablesGlobales.Ori = "ici-1";
                VariablesGlobales.FormIngresarCI = this;
                BuscarFacturasVenta forma = new BuscarFacturasVenta();
                forma.ShowDialog();

                txtValor1.Focus();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        /// <summary>
        /// Same as slot 1 with the tag "ici-2". Focus is set twice, and the later call to txtValor2
        /// decides where the cursor ends up.
        /// </summary>
        private void btnBuscarFacturasVenta2_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscarFacturasVenta2)))
        {
            try
            {
                VariablesGlobales.Ori = "ici-2";
                VariablesGlobales.FormIngresarCI = this;
                BuscarFacturasVenta forma = new BuscarFacturasVenta();
                forma.ShowDialog();
                txtConcepto2.Focus();
                VariablesGlobales.Ori = null;
                txtValor2.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        /// <summary>
        /// Same pattern for slot 3 with the tag "ici-3". As in slot 2, focus ends on the value box.
        /// </summary>
        private void btnBuscarFacturasVenta3_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscarFacturasVenta3)))
        {
            try
            {
                VariablesGlobales.Ori = "ici-3";
                VariablesGlobales.FormIngresarCI = this;
                BuscarFacturasVenta forma = new BuscarFacturasVenta();
                forma.ShowDialog();
                txtConcepto3.Focus();
                VariablesGlobales.Ori = null;
                txtValor3.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        /// <summary>
        /// Same pattern for slot 4 with the tag "ici-4".
        /// </summary>
        private void btnBuscarFacturasVenta4_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscarFacturasVenta4)))
        {
            try
            {
                VariablesGlobales.Ori = "ici-4";
                VariablesGlobales.FormIngresarCI = this;
                BuscarFacturasVenta forma = new BuscarFacturasVenta();
                forma.ShowDialog();
                txtConcepto4.Focus();
                VariablesGlobales.Ori = null;
                txtValor4.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        /// <summary>
        /// Same pattern for slot 5 with the tag "ici-5".
        /// </summary>
        private void btnBuscarFacturasVenta5_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscarFacturasVenta5)))
        {
            try
            {
                VariablesGlobales.Ori = "ici-5";
                VariablesGlobales.FormIngresarCI = this;
                BuscarFacturasVenta forma = new BuscarFacturasVenta();
                forma.ShowDialog();
                txtConcepto5.Focus();
                VariablesGlobales.Ori = null;
                txtValor5.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        /// <summary>
        /// Empties slot 1. It reloads the invoice combo with -1, blanks the concept, value, base,
        /// tax and per-invoice total boxes, and recalculates the grand total.
        /// </summary>
        private void btnBorrarFacturasVenta1_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBorrarFacturasVenta1)))
        {
            try
            {
                // The -1 argument is the same value the condition below reads back from
                // SelectedValue to treat a slot as empty.
                CargarComboFacturasVenta1(-1);
                txtConcepto1.Text = "";
                txtValor1.Text = "";
                txtBase1.Text = "";
                txtIva1.Text = "";
                txtTotalIvaFactura1.Text = "";
                txtTotalNetoFactura1.Text = "";
                txtTotalSaldoFactura1.Text = "";

                // The type selector is unlocked again only when all five invoice combos read "-1".
                // For example, clearing slot 1 while slot 3 still holds an invoice leaves
                // ddlTipoRecibidoDe as it was. Each combo needs a non-null SelectedValue, because
                // ToString on null throws.
                if (ddlFacturasVenta1.SelectedValue.ToString() == "-1" && ddlFacturasVenta2.SelectedValue.ToString() == "-1" && ddlFacturasVenta3.SelectedValue.ToString() == "-1" && ddlFacturasVenta4.SelectedValue.ToString() == "-1" && ddlFacturasVenta5.SelectedValue.ToString() == "-1")
                    ddlTipoRecibidoDe.Enabled = true;
                // The total is recomputed last, after every box in the slot is blank, so the
                // cleared slot adds nothing to it.
                CalcularTotal();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        /// <summary>
        /// Clears slot 2 the same way as slot 1, but without a try/catch. An exception here, for
        /// example from a null SelectedValue, leaves the handler and is not turned into a message
        /// box.
        /// </summary>
        private void btnBorrarFacturasVenta2_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBorrarFacturasVenta2)))
        {
            CargarComboFacturasVenta2(-1);
            txtConcepto2.Text = "";
            txtValor2.Text = "";
            txtBase2.Text = "";
            txtIva2.Text = "";
            txtTotalIvaFactura2.Text = "";
            txtTotalNetoFactura2.Text = "";
            txtTotalSaldoFactura2.Text = "";

            // The same five-way check as slot 1. All five combos must show "-1" before the type
            // selector is enabled again.
            if (ddlFacturasVenta1.SelectedValue.ToString() == "-1" && ddlFacturasVenta2.SelectedValue.ToString() == "-1" && ddlFacturasVenta3.SelectedValue.ToString() == "-1" && ddlFacturasVenta4.SelectedValue.ToString() == "-1" && ddlFacturasVenta5.SelectedValue.ToString() == "-1")
                ddlTipoRecibidoDe.Enabled = true;
            CalcularTotal();
        } }

        /// <summary>
        /// Clears slot 3 the same way, again with no try/catch around the body.
        /// </summary>
        private void btnBorrarFacturasVenta3_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBorrarFacturasVenta3)))
        {
            CargarComboFacturasVenta3(-1);
            txtConcepto3.Text = "";
            txtValor3.Text = "";
            txtBase3.Text = "";
            txtIva3.Text = "";
            txtTotalIvaFactura3.Text = "";
            txtTotalNetoFactura3.Text = "";
            txtTotalSaldoFactura3.Text = "";

            if (ddlFacturasVenta1.SelectedValue.ToString() == "-1" && ddlFacturasVenta2.SelectedValue.ToString() == "-1" && ddlFacturasVenta3.SelectedValue.ToString() == "-1" && ddlFacturasVenta4.SelectedValue.ToString() == "-1" && ddlFacturasVenta5.SelectedValue.ToString() == "-1")
                ddlTipoRecibidoDe.Enabled = true;
            CalcularTotal();
        } }

        /// <summary>
        /// Clears slot 4 the same way, again with no try/catch around the body.
        /// </summary>
        private void btnBorrarFacturasVenta4_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBorrarFacturasVenta4)))
        {
            CargarComboFacturasVenta4(-1);
            txtConcepto4.Text = "";
            txtValor4.Text = "";
            txtBase4.Text = "";
            txtIva4.Text = "";
            txtTotalIvaFactura4.Text = "";
            txtTotalNetoFactura4.Text = "";
            txtTotalSaldoFactura4.Text = "";

            if (ddlFacturasVenta1.SelectedValue.ToString() == "-1" && ddlFacturasVenta2.SelectedValue.ToString() == "-1" && ddlFacturasVenta3.SelectedValue.ToString() == "-1" && ddlFacturasVenta4.SelectedValue.ToString() == "-1" && ddlFacturasVenta5.SelectedValue.ToString() == "-1")
                ddlTipoRecibidoDe.Enabled = true;
            CalcularTotal();
        } }

        /// <summary>
        /// Clears slot 5 the same way, again with no try/catch around the body.
        /// </summary>
        private void btnBorrarFacturasVenta5_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBorrarFacturasVenta5)))
        {
            CargarComboFacturasVenta5(-1);
            txtConcepto5.Text = "";
            txtValor5.Text = "";
            txtBase5.Text = "";
            txtIva5.Text = "";
            txtTotalIvaFactura5.Text = "";
            txtTotalNetoFactura5.Text = "";
            txtTotalSaldoFactura5.Text = "";

            if (ddlFacturasVenta1.SelectedValue.ToString() == "-1" && ddlFacturasVenta2.SelectedValue.ToString() == "-1" && ddlFacturasVenta3.SelectedValue.ToString() == "-1" && ddlFacturasVenta4.SelectedValue.ToString() == "-1" && ddlFacturasVenta5.SelectedValue.ToString() == "-1")
                ddlTipoRecibidoDe.Enabled = true;
            CalcularTotal();
        } }

        private void btnBuscarEmpleadosElaboro_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscarEmpleadosElaboro)))
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        private void btnBuscarEmpleadosReviso_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscarEmpleadosReviso)))
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        private void btnBuscarEmpleadosAprobo_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscarEmpleadosAprobo)))
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        private void btnBuscarEmpleadosContabilizo_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscarEmpleadosContabilizo)))
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        /// <summary>
        /// Resets the reviewer combo by reloading it with -1, the same argument the slot combos use
        /// for no selection.
        /// </summary>
        private void btnBorrarEmpleadosReviso_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBorrarEmpleadosReviso)))
        {
            try
            {
                CargarComboEmpleadosReviso(-1);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        /// <summary>
        /// Resets the approver combo by reloading it with -1.
        /// </summary>
        private void btnBorrarEmpleadosAprobo_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBorrarEmpleadosAprobo)))
        {
            try
            {
                CargarComboEmpleadosAprobo(-1);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        /// <summary>
        /// Resets the accounting-employee combo by reloading it with -1.
        /// </summary>
        private void btnBorrarEmpleadosContabilizo_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBorrarEmpleadosContabilizo)))
        {
            try
            {
                CargarComboEmpleadosContabilizo(-1);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        private void btnBuscarCuentaBancoCheque_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscarCuentaBancoCheque)))
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        /// <summary>
        /// Opens the client search for the "received from" party with the tag "ici", then sends
        /// focus to the save button. This is the same tag btnBuscarCiudad_Click uses for the city
        /// search.
        /// </summary>
        private void btnBuscarRecibidoDe_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscarRecibidoDe)))
        {
            try
            {
                VariablesGlobales.Ori = "ici";
                VariablesGlobales.FormIngresarCI = this;
                BuscarClientes forma = new BuscarClientes();
                forma.ShowDialog();

                btnGuardar.Focus();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        /// <summary>
        /// Opens the city search with the tag "ici-otro" for the free-form "other" party, then
        /// focuses the save button.
        /// </summary>
        private void btnBuscarCiudadesOtro_Click(object sender, EventArgs e)
        {
        using (Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscarCiudadesOtro)))
        {
            try
            {
                VariablesGlobales.Ori = "ici-otro";
                VariablesGlobales.FormIngresarCI = this;
                BuscarCiudades forma = new BuscarCiudades();
                forma.ShowDialog();

                btnGuardar.Focus();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        } }

        /// <summary>
        /// Turns slot 1 on or off to match the check box. The slot is emptied and the total
        /// recalculated in both directions, so checking a box always starts from a blank slot. When
        /// the box is unchecked, the Focus call on the now-disabled search button does not move
        /// focus.
        /// </summary>
        private void chkItem1_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                btnBuscarFacturasVenta1.Enabled = chkItem1.Checked;
                btnBorrarFacturasVenta1.Enabled = chkItem1.Checked;
                // Among the five slot handlers, only this one also sets the invoice combo's
                // Enabled.
                ddlFacturasVenta1.Enabled = chkItem1.Checked;
                CargarComboFacturasVenta1(-1);
                txtConcepto1.Enabled = chkItem1.Checked;
                txtValor1.Enabled = chkItem1.Checked;
                btnBuscarFacturasVenta1.Focus();

                txtConcepto1.Text = "";
                txtValor1.Text = "";
                txtBase1.Text = "";
                txtIva1.Text = "";
                txtTotalNetoFactura1.Text = "";
                txtTotalIvaFactura1.Text = "";
                txtTotalSaldoFactura1.Text = "";
                // The total is recalculated after the fields are blanked, so unchecking a slot
                // removes its amounts from the total.
                CalcularTotal();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Same as slot 1 for slot 2, except that ddlFacturasVenta2.Enabled is not changed here.
        /// </summary>
        private void chkItem2_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                btnBuscarFacturasVenta2.Enabled = chkItem2.Checked;
                btnBorrarFacturasVenta2.Enabled = chkItem2.Checked;
                CargarComboFacturasVenta2(-1);
                txtConcepto2.Enabled = chkItem2.Checked;
                txtValor2.Enabled = chkItem2.Checked;
                btnBuscarFacturasVenta2.Focus();

                txtConcepto2.Text = "";
                txtValor2.Text = "";
                txtBase2.Text = "";
                txtIva2.Text = "";
                txtTotalNetoFactura2.Text = "";
                txtTotalIvaFactura2.Text = "";
                txtTotalSaldoFactura2.Text = "";
                CalcularTotal();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern for slot 3. The combo is reloaded and the fields cleared, but its Enabled
        /// state is not changed.
        /// </summary>
        private void chkItem3_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                btnBuscarFacturasVenta3.Enabled = chkItem3.Checked;
                btnBorrarFacturasVenta3.Enabled = chkItem3.Checked;
                CargarComboFacturasVenta3(-1);
                txtConcepto3.Enabled = chkItem3.Checked;
                txtValor3.Enabled = chkItem3.Checked;
                btnBuscarFacturasVenta3.Focus();

                txtConcepto3.Text = "";
                txtValor3.Text = "";
                txtBase3.Text = "";
                txtIva3.Text = "";
                txtTotalNetoFactura3.Text = "";
                txtTotalIvaFactura3.Text = "";
                txtTotalSaldoFactura3.Text = "";
                CalcularTotal();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern for slot 4. The combo's Enabled state is not changed.
        /// </summary>
        private void chkItem4_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                btnBuscarFacturasVenta4.Enabled = chkItem4.Checked;
                btnBorrarFacturasVenta4.Enabled = chkItem4.Checked;
                CargarComboFacturasVenta4(-1);
                txtConcepto4.Enabled = chkItem4.Checked;
                txtValor4.Enabled = chkItem4.Checked;
                btnBuscarFacturasVenta4.Focus();

                txtConcepto4.Text = "";
                txtValor4.Text = "";
                txtBase4.Text = "";
                txtIva4.Text = "";
                txtTotalNetoFactura4.Text = "";
                txtTotalIvaFactura4.Text = "";
                txtTotalSaldoFactura4.Text = "";
                CalcularTotal();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern for slot 5. The combo's Enabled state is not changed.
        /// </summary>
        private void chkItem5_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                btnBuscarFacturasVenta5.Enabled = chkItem5.Checked;
                btnBorrarFacturasVenta5.Enabled = chkItem5.Checked;
                CargarComboFacturasVenta5(-1);
                txtConcepto5.Enabled = chkItem5.Checked;
                txtValor5.Enabled = chkItem5.Checked;
                btnBuscarFacturasVenta5.Focus();

                txtConcepto5.Text = "";
                txtValor5.Text = "";
                txtBase5.Text = "";
                txtIva5.Text = "";
                txtTotalNetoFactura5.Text = "";
                txtTotalIvaFactura5.Text = "";
                txtTotalSaldoFactura5.Text = "";
                CalcularTotal();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Turns the cheque inputs on or off. Checking the box enables the inputs and loads the
        /// bank-account combo for the BancosNacionales account. Unchecking disables the inputs,
        /// blanks them and reloads the combo with -1.
        /// </summary>
        private void chkUsarCheque_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (chkUsarCheque.Checked)
                {
                    txtNumCheque.Enabled = true;
                    txtValorCheque.Enabled = true;
                    txtSucursalCheque.Enabled = true;
                    txtFechaCheque.Enabled = true;
                    btnBuscarCuentaBancoCheque.Enabled = true;
                    // The enum value is passed to CargarComboCuentasBancoCheque as its integer,
                    // where the unchecked branch passes -1.
                    CargarComboCuentasBancoCheque(Convert.ToInt32(Enumeradores.CuentasPuc.BancosNacionales));
                    txtValorCheque.Focus();
                }
                else
                {
                    txtNumCheque.Enabled = false;
                    txtNumCheque.Text = "";
                    txtValorCheque.Enabled = false;
                    txtValorCheque.Text = "";
                    CargarComboCuentasBancoCheque(-1);
                    // The account combo is disabled only in this branch. The checked branch
                    // reloads the combo but does not set its Enabled.
                    ddlCuentaBancoCheque.Enabled = false;
                    txtSucursalCheque.Enabled = false;
                    txtSucursalCheque.Text = "";
                    txtFechaCheque.Enabled = false;
                    btnBuscarCuentaBancoCheque.Enabled = false;
                    btnGuardar.Focus();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Switches between automatic mode, which requires a client, and manual entry through slot
        /// 1.
        /// </summary>
        private void chkCIAutomaticos_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (chkCIAutomaticos.Checked)
                {
                    // In WinForms, setting Checked to a different value raises CheckedChanged. So
                    // this line runs chkItem1_CheckedChanged, which clears slot 1 and recalculates
                    // the total. If chkItem1 was already unchecked, no event fires and slot 1
                    // keeps its contents.
                    chkItem1.Checked = false;
                    chkItem1.Enabled = false;
                    ddlClientes.Enabled = true;
                    btnBuscarCliente.Enabled = true;
                    lblReqCliente.Visible = true;
                    btnBuscarCliente.Focus();
                }
                else
                {
                    // Setting Checked back to true raises chkItem1_CheckedChanged again, which
                    // enables slot 1 and blanks it. The client combo is then reloaded with -1, so
                    // no client stays selected after leaving automatic mode.
                    chkItem1.Checked = true;
                    chkItem1.Enabled = true;
                    ddlClientes.Enabled = false;
                    btnBuscarCliente.Enabled = false;
                    lblReqCliente.Visible = false;
                    CargarComboClientes(-1);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Resets the whole "received from" section on every change of type, then enables only the
        /// controls for the chosen type. For Ninguno, or any prefix matching none of the three
        /// types, everything stays disabled and empty.
        /// </summary>
        private void ddlTipoRecibidoDe_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                btnBuscarRecibidoDe.Enabled = false;
                btnBuscarCiudadesOtro.Enabled = false;
                ddlTiposIdentidadOtro.Enabled = false;
                txtNumIdentidadOtro.Enabled = false;
                txtRecibidoDeOtro.Enabled = false;
                txtRecibidoDeOtro.Text = "";
                txtNumIdentidadOtro.Text = "";
                txtDireccionOtro.Enabled = false;
                txtDireccionOtro.Text = "";
                // The combos' text is blanked here and they are reloaded with -1 just below, so no
                // party or city from the previous type survives the change.
                ddlCiudadesOtro.Text = "";
                ddlRecibidoDe.Text = "";
                CargarComboRecibidoDe(-1);
                CargarComboCiudadesOtro(-1);
                // The type is read from the selector's display text, not its value: the part
                // before the first '.' is compared with the enum's integer written as a string.
                // For example, a text "3.Something" gives "3", and a text with no '.' is compared
                // whole. A space before the dot would stop the prefix from matching.
                if (ddlTipoRecibidoDe.Text.Split('.')[0] != Convert.ToInt32(Enumeradores.TiposRecibidoDe.Ninguno).ToString())
                {
                    // For the client type, only the search button is turned on. The party is
                    // chosen through btnBuscarRecibidoDe_Click, and the free-form fields stay
                    // disabled.
                    if (ddlTipoRecibidoDe.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposRecibidoDe.Cliente).ToString())
                    {
                        btnBuscarRecibidoDe.Enabled = true;
                        ddlTiposIdentidadOtro.Enabled = false;
                        txtNumIdentidadOtro.Enabled = false;
                        txtRecibidoDeOtro.Enabled = false;
                    }
                    else if (ddlTipoRecibidoDe.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposRecibidoDe.Otro).ToString())
                    {
                        ddlTiposIdentidadOtro.Enabled = true;
                        txtNumIdentidadOtro.Enabled = true;
                        txtRecibidoDeOtro.Enabled = true;
                        ddlRecibidoDe.Enabled = false;
                        btnBuscarRecibidoDe.Enabled = false;
                        btnBuscarCiudadesOtro.Enabled = true;
                        ddlRecibidoDe.Text = "";
                        txtDireccionOtro.Enabled = true;
                        txtDireccionOtro.Text = "";
                        txtNumIdentidadOtro.Focus();
                        // The city combo is loaded for the logged-in user's home city.
                        // Convert.ToInt32 throws if IdCiudadCasaLogueado can't be converted, and
                        // the catch below then reports it.
                        CargarComboCiudadesOtro(Convert.ToInt32(VariablesGlobales.IdCiudadCasaLogueado));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }
    }
}
