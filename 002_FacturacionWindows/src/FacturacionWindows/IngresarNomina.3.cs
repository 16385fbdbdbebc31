/*
 * These handlers drive the payroll-entry form's keyboard flow and optional-field state. When a
 * combo box selection is committed, focus moves to the next field. When a checkbox is toggled, its
 * linked inputs are enabled or disabled, their required markers are shown or hidden, and their
 * text is cleared. Pressing Enter in a text box or checkbox jumps to the next field along a fixed
 * chain. Leaving a text box normalizes its decimal separator. The checkbox and validation handlers
 * then call CalcularTotales, so totals are recomputed after every change. Every handler catches
 * any exception and shows its message in a box instead of letting it escape.
 */
using Dapper;
using FacturacionWindows.Utilidades;
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using static FacturacionWindows.Enumeradores;

namespace FacturacionWindows
{
    public partial class IngresarNomina : FormBase
    {
        /// <summary>
        /// SelectionChangeCommitted fires when the user commits a choice, not when code assigns
        /// SelectedValue. Moving focus here therefore never happens while the form is being filled
        /// programmatically.
        /// </summary>
        private void ddlTiposContrato_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                txtSalarioBasico.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Commits a payment method, then routes focus either into the bank fields or past them to
        /// the days-worked field.
        /// </summary>
        private void ddlMediosPago_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                // Runs before the enabling block below. For the two bank-based payment methods,
                // the bank controls therefore end up enabled and marked required, whatever this
                // call set.
                HabilitarDeshabilitarControlesBanco();

                // Compares SelectedValue as text against the enum's integer value turned into a
                // string. If SelectedValue is null, ToString throws, and the catch shows the
                // error.
                if (ddlMediosPago.SelectedValue.ToString() == Convert.ToInt32(MediosPagoNE.CONSIGNACION).ToString() || ddlMediosPago.SelectedValue.ToString() == Convert.ToInt32(MediosPagoNE.NEQUI_DAVIPLATA_ETC).ToString())
                {
                    txtBanco.Enabled = true;
                    lblReqBanco.Visible = true;

                    ddlTiposCuentaBanco.Enabled = true;
                    lblReqTiposCuentaBanco.Visible = true;

                    txtNumeroCuentaBanco.Enabled = true;
                    lblReqNumeroCuentaBanco.Visible = true;
                }

                // Repeats the same test to choose focus. Bank-based methods go to txtBanco so the
                // bank name is filled first; any other method skips straight to txtDiasTrabajados.
                if (ddlMediosPago.SelectedValue.ToString() == Convert.ToInt32(MediosPagoNE.CONSIGNACION).ToString() || ddlMediosPago.SelectedValue.ToString() == Convert.ToInt32(MediosPagoNE.NEQUI_DAVIPLATA_ETC).ToString())
                    txtBanco.Focus();
                else
                    txtDiasTrabajados.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Part of the entry chain salary → year → month → payment method. Each step also opens the
        /// next list, so the user can pick without clicking.
        /// </summary>
        private void ddlAnhos_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                ddlMeses.Focus();
                // Opening the drop-down right after focusing lets the user choose the month with
                // the arrow keys and Enter at once.
                ddlMeses.DroppedDown = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void ddlMeses_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                ddlMediosPago.Focus();
                ddlMediosPago.DroppedDown = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// After an account type is chosen, focus moves to the account number, matching the Enter
        /// chain from txtBanco.
        /// </summary>
        private void ddlTiposCuentaBanco_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                txtNumeroCuentaBanco.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Checking the box pre-fills the transport allowance from system parameters. Unchecking
        /// empties and disables the field.
        /// </summary>
        private void chkAuxilioTransporte_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                txtAuxilioTransporte.Enabled = chkAuxilioTransporte.Checked;
                lblReqAuxilioTransporte.Visible = chkAuxilioTransporte.Checked;
                // The text is cleared on every toggle. Unchecking therefore drops the amount from
                // the totals, and re-checking reloads the parameter value instead of keeping an
                // old edit.
                txtAuxilioTransporte.Text = "";

                if (chkAuxilioTransporte.Checked)
                {
                    // The system parameters are queried each time the box is checked, so the
                    // pre-filled value reflects the current stored value.
                    Logica.ParametrosSistema pars = new Logica.ParametrosSistema();
                    pars.ConsultarParametrosSistema();

                    // Only row 0 of the parameter table is read; an empty table makes the indexer
                    // throw, and the catch reports it. A DBNull value turns into an empty string,
                    // so a missing parameter leaves the field blank.
                    if (pars.DT.Rows[0]["AuxilioTransporteLegal"].ToString() != "")
                        txtAuxilioTransporte.Text = decimal.Round(Convert.ToDecimal(pars.DT.Rows[0]["AuxilioTransporteLegal"]), 0).ToString();

                    txtAuxilioTransporte.Focus();
                }
                else
                    chkAuxilioAlimentacion.Focus();

                // Called in both branches after the text was reset, so the totals always reflect
                // the field's new content.
                CalcularTotales();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Checking the box suggests 180 calculation days and a payment of half the basic salary.
        /// Both fields start empty when the salary is blank.
        /// </summary>
        private void chkPrima_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                txtDiasCalculoPrima.Enabled = chkPrima.Checked;
                txtPagoPrima.Enabled = chkPrima.Checked;

                lblReqDiasCalculoPrima.Visible = chkPrima.Checked;
                lblReqPagoPrima.Visible = chkPrima.Checked;
                txtDiasCalculoPrima.Text = "";
                txtPagoPrima.Text = "";

                if (chkPrima.Checked)
                {
                    // The suggestion needs a salary. A non-blank but non-numeric salary makes
                    // Convert.ToDecimal throw a FormatException, which is shown by the catch. In
                    // that case the prima fields stay enabled and empty.
                    if (!string.IsNullOrWhiteSpace(txtSalarioBasico.Text))
                    {
                        txtDiasCalculoPrima.Text = "180";
                        // Parsed with the current culture and rounded to two decimals. For
                        // example, 1300000 gives 650000.00, and 1300000,5 in a comma-decimal
                        // culture gives 650000.25.
                        txtPagoPrima.Text = decimal.Round(Convert.ToDecimal(txtSalarioBasico.Text) / 2, 2).ToString();
                    }

                    txtDiasCalculoPrima.Focus();
                }
                else
                    chkVacacionesComunes.Focus();


                CalcularTotales();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads and drives the controls tied to chkVacacionesComunes (day count and payment), then
        /// falls through to chkVacacionesCompensadas when unchecked.
        /// </summary>
        private void chkVacacionesTomadas_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Both the day count and the payment are enabled together and cleared together, so
                // a re-check always starts from empty fields.
                txtVacacionesComunesCantidadDias.Enabled = chkVacacionesComunes.Checked;
                txtVacacionesComunesPago.Enabled = chkVacacionesComunes.Checked;

                lblReqVacacionesDiasTomados.Visible = chkVacacionesComunes.Checked;
                lblReqPagoVacacionesValorTomado.Visible = chkVacacionesComunes.Checked;
                txtVacacionesComunesCantidadDias.Text = "";
                txtVacacionesComunesPago.Text = "";

                if (chkVacacionesComunes.Checked)
                    txtVacacionesComunesCantidadDias.Focus();
                else
                    chkVacacionesCompensadas.Focus();

                CalcularTotales();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern for the compensated-vacation fields. When unchecked, focus goes on to
        /// chkCesantias, so the checkbox order in the Enter chain is kept.
        /// </summary>
        private void chkVacacionesPagadas_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                txtVacacionesCompensadasCantidadDias.Enabled = chkVacacionesCompensadas.Checked;
                txtVacacionesCompensadasPago.Enabled = chkVacacionesCompensadas.Checked;

                lblReqVacacionesDiasPagados.Visible = chkVacacionesCompensadas.Checked;
                lblReqPagoVacacionesValorPagado.Visible = chkVacacionesCompensadas.Checked;
                txtVacacionesCompensadasCantidadDias.Text = "";
                txtVacacionesCompensadasPago.Text = "";

                if (chkVacacionesCompensadas.Checked)
                    txtVacacionesCompensadasCantidadDias.Focus();
                else
                    chkCesantias.Focus();

                CalcularTotales();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void chkCesantias_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The payment, the interest percentage and the interest payment move as one group.
                // Unchecking wipes all three, and nothing is pre-filled on check.
                txtPagoCesantias.Enabled = chkCesantias.Checked;
                txtPorcentajeInteresCesantias.Enabled = chkCesantias.Checked;
                txtPagoInteresCesantias.Enabled = chkCesantias.Checked;

                lblReqPagoCesantias.Visible = chkCesantias.Checked;
                lblReqPorcentajeInteresCesantias.Visible = chkCesantias.Checked;
                lblReqPagoInteresCesantias.Visible = chkCesantias.Checked;
                txtPagoCesantias.Text = "";
                txtPorcentajeInteresCesantias.Text = "";
                txtPagoInteresCesantias.Text = "";

                if (chkCesantias.Checked)
                    txtPagoCesantias.Focus();
                else
                    chkBonificacionNoSalarial.Focus();

                CalcularTotales();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }


        /// <summary>
        /// When unchecked, focus leaves the optional benefits and goes to txtPagoSalud, which is
        /// where the Enter chain continues after the bonus amount.
        /// </summary>
        private void chkBonificacionNoSalarial_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                txtBonificacionPagoNoSalarial.Enabled = chkBonificacionNoSalarial.Checked;
                lblReqBonificacionNoSalarial.Visible = chkBonificacionNoSalarial.Checked;
                txtBonificacionPagoNoSalarial.Text = "";

                if (chkBonificacionNoSalarial.Checked)
                    txtBonificacionPagoNoSalarial.Focus();
                else
                    txtPagoSalud.Focus();

                CalcularTotales();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Unchecked, focus goes to chkAuxilioHospedaje; the text box's Enter handler uses the same
        /// next step.
        /// </summary>
        private void chkAuxilioAlimentacion_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                txtAuxilioAlimentacionPago.Enabled = chkAuxilioAlimentacion.Checked;
                lblReqAuxilioAlimentacion.Visible = chkAuxilioAlimentacion.Checked;
                txtAuxilioAlimentacionPago.Text = "";

                if (chkAuxilioAlimentacion.Checked)
                    txtAuxilioAlimentacionPago.Focus();
                else
                    chkAuxilioHospedaje.Focus();

                CalcularTotales();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Unchecked, focus goes to chkPrima. The allowance checkboxes therefore lead into the
        /// prima block in the same order as the Enter chain.
        /// </summary>
        private void chkAuxilioHospedaje_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                txtAuxilioHospedajePago.Enabled = chkAuxilioHospedaje.Checked;
                lblReqAuxilioHospedaje.Visible = chkAuxilioHospedaje.Checked;
                txtAuxilioHospedajePago.Text = "";

                if (chkAuxilioHospedaje.Checked)
                    txtAuxilioHospedajePago.Focus();
                else
                    chkPrima.Focus();

                CalcularTotales();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Shared KeyPress handler. It first moves focus on Enter, then applies a character check
        /// to the numeric text boxes.
        /// </summary>
        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Character 13 is the carriage return produced by the Enter key.
                if (e.KeyChar == Convert.ToChar(13))
                {
                    // Compares the exact runtime type name, so a control derived from TextBox or
                    // CheckBox would match neither branch and would get no Enter navigation.
                    if (sender.GetType().ToString() == "System.Windows.Forms.TextBox")
                    {
                        // Fixed navigation chain keyed by control name. A text box whose name is
                        // not listed keeps focus on Enter. Renaming a control in the designer
                        // silently removes it from the chain.
                        if (((TextBox)sender).Name == "txtSalarioBasico")
                        {
                            ddlAnhos.Focus();
                            ddlAnhos.DroppedDown = true;
                        }
                        else if (((TextBox)sender).Name == "txtBanco")
                        {
                            ddlTiposCuentaBanco.Focus();
                            ddlTiposCuentaBanco.DroppedDown = true;
                        }
                        else if (((TextBox)sender).Name == "txtNumeroCuentaBanco")
                            txtDiasTrabajados.Focus();
                        else if (((TextBox)sender).Name == "txtDiasTrabajados")
                            txtSalarioPeriodo.Focus();
                        else if (((TextBox)sender).Name == "txtSalarioPeriodo")
                            chkAuxilioTransporte.Focus();
                        else if (((TextBox)sender).Name == "txtAuxilioTransporte")
                            chkAuxilioAlimentacion.Focus();
                        else if (((TextBox)sender).Name == "txtDiasCalculoPrima")
                            txtPagoPrima.Focus();
                        else if (((TextBox)sender).Name == "txtPagoPrima")
                            chkVacacionesComunes.Focus();
                        else if (((TextBox)sender).Name == "txtVacacionesComunesCantidadDias")
                            txtVacacionesComunesPago.Focus();
                        else if (((TextBox)sender).Name == "txtVacacionesComunesPago")
                            chkVacacionesCompensadas.Focus();
                        else if (((TextBox)sender).Name == "txtVacacionesCompensadasCantidadDias")
                            txtVacacionesCompensadasPago.Focus();
                        else if (((TextBox)sender).Name == "txtVacacionesCompensadasPago")
                            chkCesantias.Focus();
                        else if (((TextBox)sender).Name == "txtPagoCesantias")
                            txtPorcentajeInteresCesantias.Focus();
                        else if (((TextBox)sender).Name == "txtPorcentajeInteresCesantias")
                            txtPagoInteresCesantias.Focus();
                        else if (((TextBox)sender).Name == "txtPagoInteresCesantias")
                            chkBonificacionNoSalarial.Focus();
                        else if (((TextBox)sender).Name == "txtBonificacionPagoNoSalarial")
                            txtPagoSalud.Focus();
                        else if (((TextBox)sender).Name == "txtAuxilioAlimentacionPago")
                            chkAuxilioHospedaje.Focus();
                        else if (((TextBox)sender).Name == "txtAuxilioHospedajePago")
                            chkPrima.Focus();
                        else if (((TextBox)sender).Name == "txtPagoSalud")
                            txtPagoPension.Focus();
                        else if (((TextBox)sender).Name == "txtPagoPension")
                            btnGuardar.Focus();
                    }
                    else if (sender.GetType().ToString() == "System.Windows.Forms.CheckBox")
                    {
                        // A checkbox on Enter mirrors its CheckedChanged routing. Checked goes
                        // into its own amount field, unchecked skips to the next checkbox, so
                        // keyboard and mouse paths agree.
                        if (((CheckBox)sender).Name == "chkAuxilioTransporte")
                        {
                            if (((CheckBox)sender).Checked)
                                txtAuxilioTransporte.Focus();
                            else
                                chkAuxilioAlimentacion.Focus();
                        }
                        else if (((CheckBox)sender).Name == "chkAuxilioAlimentacion")
                        {
                            if (((CheckBox)sender).Checked)
                                txtAuxilioAlimentacionPago.Focus();
                            else
                                chkAuxilioHospedaje.Focus();
                        }
                        else if (((CheckBox)sender).Name == "chkAuxilioHospedaje")
                        {
                            if (((CheckBox)sender).Checked)
                                txtAuxilioHospedajePago.Focus();
                            else
                                chkPrima.Focus();
                        }
                        else if (((CheckBox)sender).Name == "chkPrima")
                        {
                            if (((CheckBox)sender).Checked)
                                txtDiasCalculoPrima.Focus();
                            else
                                chkVacacionesComunes.Focus();
                        }
                        else if (((CheckBox)sender).Name == "chkVacacionesComunes")
                        {
                            if (((CheckBox)sender).Checked)
                                txtVacacionesComunesCantidadDias.Focus();
                            else
                                chkVacacionesCompensadas.Focus();
                        }
                        else if (((CheckBox)sender).Name == "chkVacacionesCompensadas")
                        {
                            if (((CheckBox)sender).Checked)
                                txtVacacionesCompensadasCantidadDias.Focus();
                            else
                                chkCesantias.Focus();
                        }
                        else if (((CheckBox)sender).Name == "chkCesantias")
                        {
                            if (((CheckBox)sender).Checked)
                                txtPagoCesantias.Focus();
                            else
                                chkBonificacionNoSalarial.Focus();
                        }
                        else if (((CheckBox)sender).Name == "chkBonificacionNoSalarial")
                        {
                            if (((CheckBox)sender).Checked)
                                txtBonificacionPagoNoSalarial.Focus();
                            else
                                txtPagoSalud.Focus();
                        }
                    }
                }


                // Runs for every key, including Enter, not just after navigation. The listed names
                // include the health and pension percentage boxes, even though those are not part
                // of the Enter chain.
                if (sender.GetType().ToString() == "System.Windows.Forms.TextBox")
                    if (
                            ((TextBox)sender).Name == "txtSalarioBasico" ||
                            ((TextBox)sender).Name == "txtDiasTrabajados" ||
                            ((TextBox)sender).Name == "txtAuxilioTransporte" ||
                            ((TextBox)sender).Name == "txtSalarioPeriodo" ||
                            ((TextBox)sender).Name == "txtPorcentajeSalud" ||
                            ((TextBox)sender).Name == "txtPorcentajePension" ||
                            ((TextBox)sender).Name == "txtDiasCalculoPrima" ||
                            ((TextBox)sender).Name == "txtPagoPrima" ||
                            ((TextBox)sender).Name == "txtVacacionesComunesCantidadDias" ||
                            ((TextBox)sender).Name == "txtVacacionesComunesPago" ||
                            ((TextBox)sender).Name == "txtVacacionesCompensadasPago" ||
                            ((TextBox)sender).Name == "txtVacacionesCompensadasCantidadDias" ||
                            ((TextBox)sender).Name == "txtPagoCesantias" ||
                            ((TextBox)sender).Name == "txtPorcentajeInteresCesantias" ||
                            ((TextBox)sender).Name == "txtPagoInteresCesantias" ||
                            ((TextBox)sender).Name == "txtBonificacionPagoNoSalarial" ||
                            ((TextBox)sender).Name == "txtAuxilioAlimentacionPago" ||
                            ((TextBox)sender).Name == "txtAuxilioHospedajePago" ||
                            ((TextBox)sender).Name == "txtPagoSalud" ||
                            ((TextBox)sender).Name == "txtPagoPension")
                    {
                        // Only sets Handled to false for digits, control characters such as
                        // backspace, and separator characters. For any other key, Handled is left
                        // as the event delivered it.
                        if (Char.IsDigit(e.KeyChar))
                            e.Handled = false;
                        else if (Char.IsControl(e.KeyChar))
                            e.Handled = false;
                        else if (Char.IsSeparator(e.KeyChar))
                            e.Handled = false;
                    }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Shared Enter handler for text boxes; its try block currently performs no action.
        /// </summary>
        private void txtTodos_Enter(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Shared Validated handler. It runs after a text box loses focus and passes validation, so
        /// recalculation uses the committed text.
        /// </summary>
        private void txtTodos_Validated(object sender, EventArgs e)
        {
            // Every dot in the text is replaced with a comma before any calculation. For example,
            // 12.5 becomes 12,5, which parses as twelve and a half under a culture whose decimal
            // separator is the comma.
            try
            {
                ((TextBox)sender).Text = ((TextBox)sender).Text.Replace('.', ',');

                // A change to the period salary recalculates both the health and pension
                // percentages. A change to either payment recalculates only its own percentage.
                // The order keeps each percentage consistent before totals are recomputed.
                if (((TextBox)sender).Name == "txtSalarioPeriodo")
                {
                    CalcularPorcentajeSalud();
                    CalcularPorcentajePension();
                }
                else if (((TextBox)sender).Name == "txtPagoSalud")
                    CalcularPorcentajeSalud();
                else if (((TextBox)sender).Name == "txtPagoPension")
                    CalcularPorcentajePension();

                // Runs for every validated text box, including ones not listed above. The totals
                // therefore follow any edited amount.
                CalcularTotales();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
    }
}
