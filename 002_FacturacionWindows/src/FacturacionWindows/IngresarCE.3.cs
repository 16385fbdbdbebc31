/*
 * Handles the clicks and value changes of a form that has five numbered item rows, a "paid to"
 * section and a cheque section. Each item row has a purchase-invoice lookup, an accounting-concept
 * lookup, a concept text box and a value box. Lookup handlers set the shared static
 * VariablesGlobales.Ori to a tag and FormIngresarCE to this form, open a modal search dialog, and
 * clear Ori once it returns, so the tag is set only while that dialog is open. Clear and checkbox
 * handlers reload a row's combos with -1, blank its text boxes, reapply
 * HabilitaObjetosCuandoFacturaCompra and call CalcularTotal. Click handlers run inside a
 * UsageMonitor scope, and every handler shows any exception in a message box.
 */
using FacturacionWindows.Properties;

namespace FacturacionWindows
{
    using System;
    using System.Data.SqlClient;
    using System.Windows.Forms;
    using FacturacionWindows.Services.Uso;
    public partial class IngresarCE : FormBase
    {
        #region Metodos Eventos

        private void btnBuscarCiudad_Click(object sender, EventArgs e)
        {
            // The using statement covers the whole try/catch, so the scope from UsageMonitor.Enter
            // is disposed after the body runs or after a caught exception has been shown. Each
            // tracked click handler below follows the same pattern.
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarCiudad)))
            try
            {
                // The bare "ice" tag, with no row suffix, sets the city lookup apart from the
                // per-row tags "ice-1" to "ice-5" used by the invoice and concept lookups.
                VariablesGlobales.Ori = "ice";
                VariablesGlobales.FormIngresarCE = this;
                BuscarCiudades buscarCiudades = new BuscarCiudades();
                // ShowDialog blocks until the search form closes, so the tag and the form
                // reference stay set for the whole time the dialog is open.
                buscarCiudades.ShowDialog();
                // Focus moves to the first concept button only if Ori still holds "ice" after the
                // dialog closes. If the value changed while the dialog was open, focus is left
                // where it is, but Ori is still cleared on the next line either way.
                if (VariablesGlobales.Ori == "ice")
                {
                    btnBuscarConceptosContables1.Focus();
                }
                // Clearing the tag afterwards keeps a later dialog opened from another place from
                // finding this form's stale tag.
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        private void btnBuscarFacturasCompra1_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarFacturasCompra1)))
            try
            {
                // The suffix "-1" names item row 1. The other invoice buttons use "-2" to "-5",
                // and the concept buttons use the same five tags, so the digit must match the row
                // whose controls the lookup concerns.
                VariablesGlobales.Ori = "ice-1";
                VariablesGlobales.FormIngresarCE = this;
                BuscarFacturasCompra buscarFacturasCompra = new BuscarFacturasCompra();
                buscarFacturasCompra.ShowDialog();
                // Focus goes to the row's value box after the dialog closes, whether or not
                // anything was selected.
                txtValor1.Focus();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarFacturasCompra2_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarFacturasCompra2)))
            try
            {
                // Same flow as row 1, tagged "ice-2" and ending on txtValor2.
                VariablesGlobales.Ori = "ice-2";
                VariablesGlobales.FormIngresarCE = this;
                BuscarFacturasCompra buscarFacturasCompra = new BuscarFacturasCompra();
                buscarFacturasCompra.ShowDialog();
                txtValor2.Focus();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarFacturasCompra3_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarFacturasCompra3)))
            try
            {
                // Same flow, tagged "ice-3" and ending on txtValor3.
                VariablesGlobales.Ori = "ice-3";
                VariablesGlobales.FormIngresarCE = this;
                BuscarFacturasCompra buscarFacturasCompra = new BuscarFacturasCompra();
                buscarFacturasCompra.ShowDialog();
                txtValor3.Focus();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarFacturasCompra4_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarFacturasCompra4)))
            try
            {
                // Same flow, tagged "ice-4" and ending on txtValor4.
                VariablesGlobales.Ori = "ice-4";
                VariablesGlobales.FormIngresarCE = this;
                BuscarFacturasCompra buscarFacturasCompra = new BuscarFacturasCompra();
                buscarFacturasCompra.ShowDialog();
                txtValor4.Focus();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarFacturasCompra5_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarFacturasCompra5)))
            try
            {
                // Same flow, tagged "ice-5" and ending on txtValor5.
                VariablesGlobales.Ori = "ice-5";
                VariablesGlobales.FormIngresarCE = this;
                BuscarFacturasCompra buscarFacturasCompra = new BuscarFacturasCompra();
                buscarFacturasCompra.ShowDialog();
                txtValor5.Focus();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBorrarFacturasCompra1_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBorrarFacturasCompra1)))
            try
            {
                // Passing -1 reloads both combos of row 1 with that argument instead of a selected
                // id, which resets the row's invoice and concept choice.
                CargarComboFacturasCompra1(-1);
                CargarComboConceptosContables1(-1);
                txtConcepto1.Text = "";
                txtValor1.Text = "";
                // Calling with true puts the row's controls back into the enabled state that
                // HabilitaObjetosCuandoFacturaCompra sets for row 1, reversing whatever state a
                // chosen invoice left them in.
                HabilitaObjetosCuandoFacturaCompra(1, true);
                // The total is recomputed only after the value box has been blanked, so the new
                // total sees row 1 as empty.
                CalcularTotal();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBorrarFacturasCompra2_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBorrarFacturasCompra2)))
            try
            {
                // Row 2 reset, in the same order as row 1: combos, texts, enabling, then total.
                CargarComboFacturasCompra2(-1);
                CargarComboConceptosContables2(-1);
                txtConcepto2.Text = "";
                txtValor2.Text = "";
                HabilitaObjetosCuandoFacturaCompra(2, true);
                CalcularTotal();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBorrarFacturasCompra3_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBorrarFacturasCompra3)))
            try
            {
                // Row 3 reset, with the row number 3 passed to HabilitaObjetosCuandoFacturaCompra.
                CargarComboFacturasCompra3(-1);
                CargarComboConceptosContables3(-1);
                txtConcepto3.Text = "";
                txtValor3.Text = "";
                HabilitaObjetosCuandoFacturaCompra(3, true);
                CalcularTotal();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBorrarFacturasCompra4_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBorrarFacturasCompra4)))
            try
            {
                // Row 4 reset, with the row number 4 passed to HabilitaObjetosCuandoFacturaCompra.
                CargarComboFacturasCompra4(-1);
                CargarComboConceptosContables4(-1);
                txtConcepto4.Text = "";
                txtValor4.Text = "";
                HabilitaObjetosCuandoFacturaCompra(4, true);
                CalcularTotal();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBorrarFacturasCompra5_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBorrarFacturasCompra5)))
            try
            {
                // Row 5 reset, with the row number 5 passed to HabilitaObjetosCuandoFacturaCompra.
                CargarComboFacturasCompra5(-1);
                CargarComboConceptosContables5(-1);
                txtConcepto5.Text = "";
                txtValor5.Text = "";
                HabilitaObjetosCuandoFacturaCompra(5, true);
                CalcularTotal();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarConceptosContables1_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarConceptosContables1)))
            try
            {
                // Uses the same "ice-1" tag as the invoice lookup for row 1. The dialog type, not
                // the tag, tells the concept search apart from the invoice search.
                VariablesGlobales.Ori = "ice-1";
                VariablesGlobales.FormIngresarCE = this;
                BuscarConceptosContables buscarConceptosContables = new BuscarConceptosContables();
                buscarConceptosContables.ShowDialog();
                // After a concept is picked, the user lands on the value box of the same row, just
                // as after an invoice lookup.
                txtValor1.Focus();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarConceptosContables2_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarConceptosContables2)))
            try
            {
                // Concept lookup for row 2, tagged "ice-2".
                VariablesGlobales.Ori = "ice-2";
                VariablesGlobales.FormIngresarCE = this;
                BuscarConceptosContables buscarConceptosContables = new BuscarConceptosContables();
                buscarConceptosContables.ShowDialog();
                txtValor2.Focus();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarConceptosContables3_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarConceptosContables3)))
            try
            {
                // Concept lookup for row 3, tagged "ice-3".
                VariablesGlobales.Ori = "ice-3";
                VariablesGlobales.FormIngresarCE = this;
                BuscarConceptosContables buscarConceptosContables = new BuscarConceptosContables();
                buscarConceptosContables.ShowDialog();
                txtValor3.Focus();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarConceptosContables4_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarConceptosContables4)))
            try
            {
                // Concept lookup for row 4, tagged "ice-4".
                VariablesGlobales.Ori = "ice-4";
                VariablesGlobales.FormIngresarCE = this;
                BuscarConceptosContables buscarConceptosContables = new BuscarConceptosContables();
                buscarConceptosContables.ShowDialog();
                txtValor4.Focus();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarConceptosContables5_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarConceptosContables5)))
            try
            {
                // Concept lookup for row 5, tagged "ice-5".
                VariablesGlobales.Ori = "ice-5";
                VariablesGlobales.FormIngresarCE = this;
                BuscarConceptosContables buscarConceptosContables = new BuscarConceptosContables();
                buscarConceptosContables.ShowDialog();
                txtValor5.Focus();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarEmpleadosElaboro_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarEmpleadosElaboro)))
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarEmpleadosReviso_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarEmpleadosReviso)))
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarEmpleadosAprobo_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarEmpleadosAprobo)))
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarEmpleadosContabilizo_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarEmpleadosContabilizo)))
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBorrarEmpleadosReviso_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBorrarEmpleadosReviso)))
            try
            {
                // Reloading with -1 clears the reviewer selection. No other control is touched.
                CargarComboEmpleadosReviso(-1);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBorrarEmpleadosAprobo_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBorrarEmpleadosAprobo)))
            try
            {
                // Same -1 reset for the approver combo.
                CargarComboEmpleadosAprobo(-1);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBorrarEmpleadosContabilizo_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBorrarEmpleadosContabilizo)))
            try
            {
                // Same -1 reset for the combo of the person who posted the entry.
                CargarComboEmpleadosContabilizo(-1);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarCuentaBancoCheque_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarCuentaBancoCheque)))
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarPagadoA_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarPagadoA)))
            try
            {
                // A single tag, "ice-pagadoa", is used for all three payee searches, so the dialog
                // type is what tells employee, client and supplier apart.
                VariablesGlobales.Ori = "ice-pagadoa";
                VariablesGlobales.FormIngresarCE = this;
                // The payee type comes from the combo text before its first '.', compared with the
                // integer value of a TiposPagadoA member turned into a string. For example, if the
                // text were "3.Proveedor" and Proveedor had the value 3, the prefix "3" would
                // match that branch. If the text has no '.', Split returns the whole text, which
                // then has to equal the number exactly.
                if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Empleado).ToString())
                {
                    BuscarEmpleados buscarEmpleados = new BuscarEmpleados();
                    buscarEmpleados.ShowDialog();
                }
                else if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Cliente).ToString())
                {
                    BuscarClientes BuscarClientes2 = new BuscarClientes();
                    BuscarClientes2.ShowDialog();
                }
                else if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor).ToString())
                {
                    BuscarProveedores buscarProveedores = new BuscarProveedores();
                    buscarProveedores.ShowDialog();
                }

                // Focus goes to the save button after any of the searches, and also when no search
                // was opened.
                btnGuardar.Focus();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void txtFecha_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Each time the date changes, the active control jumps to the first concept
                // button, so the user moves on to item row 1.
                base.ActiveControl = btnBuscarConceptosContables1;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void ddlConceptosContables1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void ddlConceptosContables2_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void ddlConceptosContables3_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void ddlConceptosContables4_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void ddlConceptosContables5_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void ddlTipoPagadoA_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The handler first disables and blanks every payee input, then enables only what
                // the chosen type needs. With Ninguno, or with a prefix that matches no type,
                // everything stays disabled and empty.
                btnBuscarPagadoA.Enabled = false;
                ddlTiposIdentidadOtro.Enabled = false;
                txtNumIdentidadOtro.Enabled = false;
                txtPagadoAOtro.Enabled = false;
                txtPagadoAOtro.Text = "";
                txtNumIdentidadOtro.Text = "";
                ddlPagadoA.Text = "";

                // The payee combo is reloaded with -1 on every type change, so a payee chosen for
                // the old type can't survive the switch.
                CargarComboPagadoA(-1);
                // All type checks below use the same text-before-'.' prefix, compared with the
                // enum's integer value as a string.
                if (ddlTipoPagadoA.Text.Split('.')[0] != Convert.ToInt32(Enumeradores.TiposPagadoA.Ninguno).ToString())
                {
                    if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor).ToString() ||
                                       ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Empleado).ToString() ||
                                       ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Cliente).ToString())
                    {
                        // For supplier, employee or client, only the search button is enabled. The
                        // payee is then picked through the dialog opened by
                        // btnBuscarPagadoA_Click.
                        btnBuscarPagadoA.Enabled = true;
                        ddlTiposIdentidadOtro.Enabled = false;
                        txtNumIdentidadOtro.Enabled = false;
                        txtPagadoAOtro.Enabled = false;
                    }
                    else if (ddlTipoPagadoA.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.TiposPagadoA.Otro).ToString())
                    {
                        // For Otro, the payee is typed by hand: the identity type, identity number
                        // and name inputs are enabled, while the payee combo and search button are
                        // disabled and the combo text is blanked.
                        ddlTiposIdentidadOtro.Enabled = true;
                        txtNumIdentidadOtro.Enabled = true;
                        txtPagadoAOtro.Enabled = true;
                        ddlPagadoA.Enabled = false;
                        btnBuscarPagadoA.Enabled = false;
                        ddlPagadoA.Text = "";
                        // Focus goes to the identity number box for manual entry.
                        txtNumIdentidadOtro.Focus();
                    }
                }
                // This runs for every type. When the search button is disabled, as with Otro,
                // Control.Focus returns false and focus does not change, so txtNumIdentidadOtro
                // keeps the focus set just before.
                btnBuscarPagadoA.Focus();
            }
            catch (Exception ex)
            {
                // This message has no space after the colon, unlike the other handlers.
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        private void chkUsarCheque_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // When checked, the four cheque inputs are enabled and the bank-account combo is
                // loaded with the BancosNacionales value from Enumeradores.CuentasPuc as its
                // argument.
                if (chkUsarCheque.Checked == true)
                {
                    txtNumCheque.Enabled = true;
                    txtValorCheque.Enabled = true;
                    txtSucursalCheque.Enabled = true;
                    txtFechaCheque.Enabled = true;
                    CargarComboCuentasBancoCheque(Convert.ToInt32(Enumeradores.CuentasPuc.BancosNacionales));
                    // Focus starts on the cheque value box.
                    txtValorCheque.Focus();
                }
                else
                {
                    // When unchecked, each cheque input is disabled and its text cleared, and the
                    // account combo is reloaded with -1. The combo and its search button are then
                    // disabled too, so a later re-check starts from empty fields.
                    txtNumCheque.Enabled = false;
                    txtNumCheque.Text = "";
                    txtValorCheque.Enabled = false;
                    txtValorCheque.Text = "";
                    CargarComboCuentasBancoCheque(-1);
                    ddlCuentaBancoCheque.Enabled = false;
                    txtSucursalCheque.Enabled = false;
                    txtSucursalCheque.Text = "";
                    txtFechaCheque.Enabled = false;
                    btnBuscarCuentaBancoCheque.Enabled = false;
                    // With the cheque section off, focus goes straight to save.
                    btnGuardar.Focus();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void chkItem1_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The checkbox state drives the Enabled flag of every control in row 1, so
                // unchecking turns off the row's lookups and inputs together.
                btnBuscarFacturasCompra1.Enabled = chkItem1.Checked;
                btnBorrarFacturasCompra1.Enabled = chkItem1.Checked;
                // Both combos are reset with -1 on either transition, so checking or unchecking
                // always leaves row 1 with no invoice or concept selected.
                CargarComboFacturasCompra1(-1);
                CargarComboConceptosContables1(-1);
                ddlConceptosContables1.Enabled = chkItem1.Checked;
                btnBuscarConceptosContables1.Enabled = chkItem1.Checked;
                txtConcepto1.Enabled = chkItem1.Checked;
                txtValor1.Enabled = chkItem1.Checked;
                // When unchecked the button is disabled, and Control.Focus then returns false
                // without moving focus.
                btnBuscarFacturasCompra1.Focus();
                txtConcepto1.Text = "";
                txtValor1.Text = "";
                // The total is recomputed after the concept and value are blanked, so an unchecked
                // row no longer counts toward it.
                CalcularTotal();
                // HabilitaObjetosCuandoFacturaCompra runs last, so any enabled state it sets on
                // the row's controls overrides the plain assignments above.
                HabilitaObjetosCuandoFacturaCompra(1, chkItem1.Checked);
            
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void chkItem2_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Row 2 toggle, the same sequence as row 1 with the row-2 controls and row number
                // 2.
                btnBuscarFacturasCompra2.Enabled = chkItem2.Checked;
                btnBorrarFacturasCompra2.Enabled = chkItem2.Checked;
                CargarComboFacturasCompra2(-1);
                CargarComboConceptosContables2(-1);
                ddlConceptosContables2.Enabled = chkItem2.Checked;
                btnBuscarConceptosContables2.Enabled = chkItem2.Checked;
                txtConcepto2.Enabled = chkItem2.Checked;
                txtValor2.Enabled = chkItem2.Checked;
                btnBuscarFacturasCompra2.Focus();
                txtConcepto2.Text = "";
                txtValor2.Text = "";
                CalcularTotal();
                HabilitaObjetosCuandoFacturaCompra(2, chkItem2.Checked);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void chkItem3_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Row 3 toggle, the same sequence with the row-3 controls and row number 3.
                btnBuscarFacturasCompra3.Enabled = chkItem3.Checked;
                btnBorrarFacturasCompra3.Enabled = chkItem3.Checked;
                CargarComboFacturasCompra3(-1);
                CargarComboConceptosContables3(-1);
                ddlConceptosContables3.Enabled = chkItem3.Checked;
                btnBuscarConceptosContables3.Enabled = chkItem3.Checked;
                txtConcepto3.Enabled = chkItem3.Checked;
                txtValor3.Enabled = chkItem3.Checked;
                btnBuscarFacturasCompra3.Focus();
                txtConcepto3.Text = "";
                txtValor3.Text = "";
                CalcularTotal();
                HabilitaObjetosCuandoFacturaCompra(3, chkItem3.Checked);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void chkItem4_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Row 4 toggle, the same sequence with the row-4 controls and row number 4.
                btnBuscarFacturasCompra4.Enabled = chkItem4.Checked;
                btnBorrarFacturasCompra4.Enabled = chkItem4.Checked;
                CargarComboFacturasCompra4(-1);
                CargarComboConceptosContables4(-1);
                ddlConceptosContables4.Enabled = chkItem4.Checked;
                btnBuscarConceptosContables4.Enabled = chkItem4.Checked;
                txtConcepto4.Enabled = chkItem4.Checked;
                txtValor4.Enabled = chkItem4.Checked;
                btnBuscarFacturasCompra4.Focus();
                txtConcepto4.Text = "";
                txtValor4.Text = "";
                CalcularTotal();
                HabilitaObjetosCuandoFacturaCompra(4, chkItem4.Checked);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void chkItem5_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Row 5 toggle, the same sequence with the row-5 controls and row number 5.
                btnBuscarFacturasCompra5.Enabled = chkItem5.Checked;
                btnBorrarFacturasCompra5.Enabled = chkItem5.Checked;
                CargarComboFacturasCompra5(-1);
                CargarComboConceptosContables5(-1);
                ddlConceptosContables5.Enabled = chkItem5.Checked;
                btnBuscarConceptosContables5.Enabled = chkItem5.Checked;
                txtConcepto5.Enabled = chkItem5.Checked;
                txtValor5.Enabled = chkItem5.Checked;
                btnBuscarFacturasCompra5.Focus();
                txtConcepto5.Text = "";
                txtValor5.Text = "";
                CalcularTotal();
                HabilitaObjetosCuandoFacturaCompra(5, chkItem5.Checked);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
       
        #endregion
    }
}
