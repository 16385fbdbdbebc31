/*
 * Handles three buttons of the payroll entry form: saving one monthly payroll for the chosen
 * employee, opening the employee search, and opening that employee's payroll history. Saving runs
 * a fixed chain of checks in which each later group runs only while the message string faltantes
 * is still empty, so the user sees at most one message and the focus moves to the control recorded
 * with it. Once the checks pass, a Logica.Nominas object is filled and stored, and its generated
 * Id goes to EnviarJSON_NE_Soenac. The returned string decides whether the payroll resolution
 * entry is updated or the stored record is handed to EliminarNominas. Both search handlers pass
 * context to modal dialogs through VariablesGlobales fields that are set before ShowDialog and
 * cleared after it returns.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using FacturacionWindows.Services.Uso;

namespace FacturacionWindows
{
    public partial class IngresarNomina : FormBase
    {
        /// <summary>
        /// Checks the form, stores one monthly payroll, transmits it and reports the outcome. The
        /// save button is disabled while this runs and re-enabled at the end of the try or in the
        /// catch, so it cannot be clicked again while a message box from this run is open. Any
        /// non-numeric text reaching a Convert call, and any exception from the storage or send
        /// calls, lands in the catch, which shows only the exception message.
        /// </summary>
        private void btnGuardar_Click(object sender, EventArgs e)
        {
            // The usage scope covers the whole handler and is disposed when it returns. Because
            // the try sits inside the using, the scope also closes normally after the catch has
            // handled an exception.
            using (UsageMonitor.Enter(this, sender, "btnGuardar"))
            {
                try
                {
                    // Holds the first validation message found; empty means every check so far has
                    // passed. Each later check group is guarded by an emptiness test on this
                    // string, so once it is set the remaining groups are skipped and an else at
                    // the matching level shows it.
                    string faltantes = "";
                    // Starts as a TextBox that is not placed on the form, so controlFalta is never
                    // null. Each branch that writes faltantes also points this at the field to
                    // blame, and the else branches call Focus on it.
                    TextBox controlFalta = new TextBox();
                    // Disabled before any check, so every path, including the early rejections,
                    // must reach the re-enable at the end of the try or the one in the catch.
                    btnGuardar.Enabled = false;
                    // -1 is the value the employee combo carries when no employee is chosen; any
                    // other value is converted to an integer Id further down, and a non-numeric
                    // value would throw into the catch.
                    if (ddlEmpleados.SelectedValue.ToString() != "-1")
                    {
                        DateTime fechaInicio;
                        DateTime fechaFin;
                        // The period always starts on day 1 of the year and month picked in the
                        // two combos. Convert.ToInt32 throws if either combo holds a non-numeric
                        // value, and the catch reports it.
                        fechaInicio = new DateTime(Convert.ToInt32(ddlAnhos.SelectedValue), Convert.ToInt32(ddlMeses.SelectedValue), 1);
                        // Year and month are parsed again into locals used to rebuild the end date
                        // two lines down; they hold the same values that built fechaInicio.
                        int anho = Convert.ToInt32(ddlAnhos.SelectedValue);
                        int mes = Convert.ToInt32(ddlMeses.SelectedValue);
                        // The last day of the month is found by moving to the first of the next
                        // month and stepping back one day. For month 2 of a non-leap year: day 1
                        // plus one month is day 1 of month 3, minus one day is day 28. For month
                        // 12 the step crosses into the next year and comes back to day 31 of month
                        // 12.
                        fechaFin = fechaInicio.AddMonths(1).AddDays(-1);
                        // Rebuilds the end date from the chosen year and month, taking only the
                        // day number from the computed end, so the result stays inside the
                        // selected month.
                        fechaFin = new DateTime(anho, mes, fechaFin.Day);
                        // This first Nominas instance serves only as a lookup. It is given the
                        // employee and the month's first day, and whatever rows ConsultarNominas
                        // places in DT decide whether saving may continue.
                        Logica.Nominas ns = new Logica.Nominas();
                        // IdEmpleado and FechaInicio must be set before ConsultarNominas runs,
                        // because they are the only values assigned to this lookup instance.
                        ns.IdEmpleado = Convert.ToInt32(ddlEmpleados.SelectedValue);
                        ns.FechaInicio = fechaInicio;
                        ns.ConsultarNominas();
                        // Any returned row counts as an existing payroll for that employee and
                        // month. In that case nothing is validated or stored and the user gets the
                        // message in this if's else.
                        if (ns.DT.Rows.Count == 0)
                        {
                            // Basic salary is checked for blank first and then for a value above
                            // zero. Convert.ToDecimal uses the current culture, so the decimal
                            // separator typed must match the machine's settings; otherwise the
                            // conversion throws and the catch reports a format error.
                            if (!string.IsNullOrWhiteSpace(txtSalarioBasico.Text))
                            {
                                if (Convert.ToDecimal(txtSalarioBasico.Text) > 0)
                                {
                                    // Bank name and account number are required only for the
                                    // consignment and Nequi/Daviplata payment methods. The combo
                                    // value is compared with the string form of each enum's
                                    // integer value. Other methods skip this block with faltantes
                                    // still empty.
                                    if (ddlMediosPago.SelectedValue.ToString() == Convert.ToInt32(Enumeradores.MediosPagoNE.CONSIGNACION).ToString() || ddlMediosPago.SelectedValue.ToString() == Convert.ToInt32(Enumeradores.MediosPagoNE.NEQUI_DAVIPLATA_ETC).ToString())
                                    {
                                        // The bank name is checked before the account number, so
                                        // when both are blank only the bank message is shown and
                                        // the focus goes to txtBanco.
                                        if (string.IsNullOrWhiteSpace(txtBanco.Text))
                                        {
                                            faltantes = "En Nombre del Banco al cual se realizó la transferencia o consignación es requerido.";
                                            controlFalta = txtBanco;
                                        }
                                        else
                                        {
                                            if (string.IsNullOrWhiteSpace(txtNumeroCuentaBanco.Text))
                                            {
                                                faltantes = "En Número de Cuenta Bancaria al cual se realizó la transferencia o consignación es requerido.";
                                                controlFalta = txtNumeroCuentaBanco;
                                            }
                                        }
                                    }
                                    // The only thing that can make this test fail is a bank check
                                    // above. In that case the else at this level shows the bank
                                    // message.
                                    if (string.IsNullOrWhiteSpace(faltantes))
                                    {
                                        // Worked days must be present and at most 30, matching the
                                        // fixed monthly period set on the record below. For
                                        // example, 30 passes and 30.5 is rejected with the message
                                        // in the matching else.
                                        if (!string.IsNullOrWhiteSpace(txtDiasTrabajados.Text))
                                        {
                                            if (Convert.ToDecimal(txtDiasTrabajados.Text) <= 30)
                                            {
                                                faltantes = "";
                                                // Days and worked salary must be zero together or
                                                // non-zero together. With 0 days and a worked salary
                                                // of 500, the message below is set and the focus
                                                // goes to the days field. With 0 days and a salary
                                                // of 0, the checks continue.
                                                if (Convert.ToDecimal(txtDiasTrabajados.Text) == 0)
                                                {
                                                    if (Convert.ToDecimal(txtSalarioPeriodo.Text) > 0)
                                                    {
                                                        faltantes = "Si el Salario Trabajado es Mayor a Cero(0), la Cantidad de Días Trabajados no puede ser Cero(0).";
                                                        controlFalta = txtDiasTrabajados;
                                                    }
                                                }
                                                // Skips the worked-salary checks when the zero-days
                                                // rule has failed, leaving that message for the else
                                                // further down.
                                                if (string.IsNullOrWhiteSpace(faltantes))
                                                {
                                                    // A blank worked salary does not go through
                                                    // faltantes. It has its own message and focus in
                                                    // this if's else.
                                                    if (!string.IsNullOrWhiteSpace(txtSalarioPeriodo.Text))
                                                    {
                                                        faltantes = "";
                                                        // Mirror of the zero-days rule: a salary of 0 with,
                                                        // say, 15 worked days is rejected, and the focus
                                                        // goes to the salary field instead of the days
                                                        // field.
                                                        if (Convert.ToDecimal(txtSalarioPeriodo.Text) == 0)
                                                        {
                                                            if (Convert.ToDecimal(txtDiasTrabajados.Text) > 0)
                                                            {
                                                                faltantes = "Si la Cantidad de Días Trabajados es Mayor a Cero(0), el Salario Trabajado no puede ser Cero(0).";
                                                                controlFalta = txtSalarioPeriodo;
                                                            }
                                                        }
                                                        // The optional items start here. Each checkbox
                                                        // decides whether its fields are looked at at all,
                                                        // so an unchecked item never adds a message,
                                                        // whatever its text boxes hold.
                                                        if (string.IsNullOrWhiteSpace(faltantes))
                                                        {
                                                            faltantes = "";
                                                            // When checked, the transport allowance must be
                                                            // present, non-zero and strictly below the worked
                                                            // salary. Each failure sets its own message and
                                                            // points controlFalta at txtAuxilioTransporte.
                                                            if (chkAuxilioTransporte.Checked)
                                                            {
                                                                if (string.IsNullOrWhiteSpace(txtAuxilioTransporte.Text))
                                                                {
                                                                    faltantes = "El Valor Pagado como Auxilio de Transporte es requerido.";
                                                                    controlFalta = txtAuxilioTransporte;
                                                                }
                                                                else
                                                                {
                                                                    if (Convert.ToDecimal(txtAuxilioTransporte.Text) == 0)
                                                                    {
                                                                        faltantes = "El Valor Pagado como Auxilio de Transporte no puede ser Cero(0).";
                                                                        controlFalta = txtAuxilioTransporte;
                                                                    }
                                                                    else
                                                                    {
                                                                        // Equal values also fail here. With a worked salary
                                                                        // of 200, an allowance of 200 is rejected and 199 is
                                                                        // accepted.
                                                                        if (Convert.ToDecimal(txtAuxilioTransporte.Text) >= Convert.ToDecimal(txtSalarioPeriodo.Text))
                                                                        {
                                                                            faltantes = "El Auxilio de Transporte no puede ser Mayor o Igual que el Salario Trabajado";
                                                                            controlFalta = txtAuxilioTransporte;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            // The bonus checks run only when the transport
                                                            // checks left no message.
                                                            if (string.IsNullOrWhiteSpace(faltantes))
                                                            {
                                                                faltantes = "";
                                                                // When checked, the bonus checks run in a fixed
                                                                // order: days present, amount present, days
                                                                // non-zero, amount non-zero, days at most 360,
                                                                // amount at most the basic salary. Only the first
                                                                // failure is reported.
                                                                if (chkPrima.Checked)
                                                                {
                                                                    if (string.IsNullOrWhiteSpace(txtDiasCalculoPrima.Text))
                                                                    {
                                                                        faltantes = "La Cantidad de Días Usados para el Cálculo de la Prima es requerida.";
                                                                        controlFalta = txtDiasCalculoPrima;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (string.IsNullOrWhiteSpace(txtPagoPrima.Text))
                                                                        {
                                                                            faltantes = "El Valor Pagado como Prima es requerido.";
                                                                            controlFalta = txtPagoPrima;
                                                                        }
                                                                        else
                                                                        {
                                                                            // The zero checks come only after both fields are
                                                                            // known not to be blank, so Convert.ToDecimal never
                                                                            // receives blank text in this block.
                                                                            if (Convert.ToDecimal(txtDiasCalculoPrima.Text) == 0)
                                                                            {
                                                                                faltantes = "La Cantidad de Días Usados para el Cálculo de la Prima no puede ser Cero(0).";
                                                                                controlFalta = txtDiasCalculoPrima;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (Convert.ToDecimal(txtPagoPrima.Text) == 0)
                                                                                {
                                                                                    faltantes = "El Valor Pagado como Prima no puede ser Cero(0).";
                                                                                    controlFalta = txtPagoPrima;
                                                                                }
                                                                                else
                                                                                {
                                                                                    // 361 days is rejected and 360 accepted. The value
                                                                                    // is compared as a decimal here, but it is stored
                                                                                    // through Convert.ToInt32 further down.
                                                                                    if (Convert.ToDecimal(txtDiasCalculoPrima.Text) > 360)
                                                                                    {
                                                                                        faltantes = "El Número de Días para el Cálculo de Prima no puede ser Mayor a 360.";
                                                                                        controlFalta = txtDiasCalculoPrima;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // The limit is the basic salary, not the worked
                                                                                        // salary. With a basic salary of 1,000 and a worked
                                                                                        // salary of 500, a bonus of 800 passes and 1,001
                                                                                        // fails.
                                                                                        if (Convert.ToDecimal(txtPagoPrima.Text) > Convert.ToDecimal(txtSalarioBasico.Text))
                                                                                        {
                                                                                            faltantes = "La Prima Pagada no puede ser Mayor que el Sueldo Básico.";
                                                                                            controlFalta = txtPagoPrima;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                // The regular-vacation checks run only when the
                                                                // bonus group left no message.
                                                                if (string.IsNullOrWhiteSpace(faltantes))
                                                                {
                                                                    faltantes = "";
                                                                    // When checked, regular vacation needs both days and
                                                                    // amount. Presence of both is tested before either
                                                                    // is tested for zero, and days come before amount at
                                                                    // each step.
                                                                    if (chkVacacionesComunes.Checked)
                                                                    {
                                                                        if (string.IsNullOrWhiteSpace(txtVacacionesComunesCantidadDias.Text))
                                                                        {
                                                                            faltantes = "El Número de Días de Vacaciones Tomados es requerido.";
                                                                            controlFalta = txtVacacionesComunesCantidadDias;
                                                                        }
                                                                        else
                                                                        {
                                                                            if (string.IsNullOrWhiteSpace(txtVacacionesComunesPago.Text))
                                                                            {
                                                                                faltantes = "El Valor Pagado por el Número de Días de Vacaciones Tomados es requerido.";
                                                                                controlFalta = txtVacacionesComunesPago;
                                                                            }
                                                                            else
                                                                            {
                                                                                // With both fields present, days of 0 are rejected
                                                                                // first. So with 0 days and 0 pay, the focus goes to
                                                                                // the days field.
                                                                                if (Convert.ToDecimal(txtVacacionesComunesCantidadDias.Text) == 0)
                                                                                {
                                                                                    faltantes = "El Número de Días de Vacaciones Tomados no puede ser Cero(0).";
                                                                                    controlFalta = txtVacacionesComunesCantidadDias;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (Convert.ToDecimal(txtVacacionesComunesPago.Text) == 0)
                                                                                    {
                                                                                        faltantes = "El Valor Pagado por el Número de Días de Vacaciones Tomados no puede ser Cero(0).";
                                                                                        controlFalta = txtVacacionesComunesPago;
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    // The compensated-vacation checks run only when the
                                                                    // regular-vacation group left no message.
                                                                    if (string.IsNullOrWhiteSpace(faltantes))
                                                                    {
                                                                        faltantes = "";
                                                                        // Compensated vacation follows the same four checks
                                                                        // as regular vacation, on its own pair of fields and
                                                                        // with its own messages.
                                                                        if (chkVacacionesCompensadas.Checked)
                                                                        {
                                                                            if (string.IsNullOrWhiteSpace(txtVacacionesCompensadasCantidadDias.Text))
                                                                            {
                                                                                faltantes = "El Número de Días de Vacaciones Pagados es requerido.";
                                                                                controlFalta = txtVacacionesCompensadasCantidadDias;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (string.IsNullOrWhiteSpace(txtVacacionesCompensadasPago.Text))
                                                                                {
                                                                                    faltantes = "El Valor Pagado por el Número de Días de Vacaciones Pagados es requerido.";
                                                                                    controlFalta = txtVacacionesCompensadasPago;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (Convert.ToDecimal(txtVacacionesCompensadasCantidadDias.Text) == 0)
                                                                                    {
                                                                                        faltantes = "El Número de Días de Vacaciones Pagados no puede ser Cero(0).";
                                                                                        controlFalta = txtVacacionesCompensadasCantidadDias;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (Convert.ToDecimal(txtVacacionesCompensadasPago.Text) == 0)
                                                                                        {
                                                                                            faltantes = "El Valor Pagado por el Número de Días de Vacaciones Pagados no puede ser Cero(0).";
                                                                                            controlFalta = txtVacacionesCompensadasPago;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                        // The severance group and the three sibling groups
                                                                        // after it run only when compensated vacation left
                                                                        // no message.
                                                                        if (string.IsNullOrWhiteSpace(faltantes))
                                                                        {
                                                                            faltantes = "";
                                                                            // When checked, severance needs three values: the
                                                                            // payment, the interest percentage and the interest
                                                                            // payment. Presence of all three is tested before
                                                                            // any is tested for zero, in that same order.
                                                                            if (chkCesantias.Checked)
                                                                            {
                                                                                if (string.IsNullOrWhiteSpace(txtPagoCesantias.Text))
                                                                                {
                                                                                    faltantes = "El Valor Pagado de Cesantías es requerido.";
                                                                                    controlFalta = txtPagoCesantias;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (string.IsNullOrWhiteSpace(txtPorcentajeInteresCesantias.Text))
                                                                                    {
                                                                                        faltantes = "El Porcentaje Pagado de Interes de las Cesantías es requerido.";
                                                                                        controlFalta = txtPorcentajeInteresCesantias;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (string.IsNullOrWhiteSpace(txtPagoInteresCesantias.Text))
                                                                                        {
                                                                                            faltantes = "El Valor Pagado de Interes de las Cesantías es requerido.";
                                                                                            controlFalta = txtPagoInteresCesantias;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // With all three present, the zero checks follow the
                                                                                            // same order. A percentage of 0 with non-zero
                                                                                            // amounts is rejected with the focus on the
                                                                                            // percentage field.
                                                                                            if (Convert.ToDecimal(txtPagoCesantias.Text) == 0)
                                                                                            {
                                                                                                faltantes = "El Valor Pagado de Cesantías no puede ser Cero(0).";
                                                                                                controlFalta = txtPagoCesantias;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                if (Convert.ToDecimal(txtPorcentajeInteresCesantias.Text) == 0)
                                                                                                {
                                                                                                    faltantes = "El Porcentaje Pagado de Interes de las Cesantías no puede ser Cero(0).";
                                                                                                    controlFalta = txtPorcentajeInteresCesantias;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    if (Convert.ToDecimal(txtPagoInteresCesantias.Text) == 0)
                                                                                                    {
                                                                                                        faltantes = "El Valor Pagado de Interes de las Cesantías no puede ser Cero(0).";
                                                                                                        controlFalta = txtPagoInteresCesantias;
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                            // From here each optional item has only a presence
                                                                            // check and a non-zero check. These blocks are
                                                                            // siblings rather than nested, each guarded by
                                                                            // faltantes still being empty, so their order
                                                                            // decides which message is reported when more than
                                                                            // one item is incomplete.
                                                                            if (string.IsNullOrWhiteSpace(faltantes))
                                                                            {
                                                                                if (chkBonificacionNoSalarial.Checked)
                                                                                {
                                                                                    if (string.IsNullOrWhiteSpace(txtBonificacionPagoNoSalarial.Text))
                                                                                    {
                                                                                        faltantes = "El Valor de la Bonificación (Liberalidad) es requerido.";
                                                                                        controlFalta = txtBonificacionPagoNoSalarial;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // A bonus amount of 0 is rejected. A non-numeric
                                                                                        // amount throws here and is reported by the catch
                                                                                        // instead of by a message.
                                                                                        if (Convert.ToDecimal(txtBonificacionPagoNoSalarial.Text) == 0)
                                                                                        {
                                                                                            faltantes = "El Valor de la Bonificación (Liberalidad) no puede ser Cero(0).";
                                                                                            controlFalta = txtBonificacionPagoNoSalarial;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                            // Skipped when the severance or bonus group has
                                                                            // already set a message.
                                                                            if (string.IsNullOrWhiteSpace(faltantes))
                                                                            {
                                                                                // The food allowance follows the same pattern as the
                                                                                // bonus: present when checked, and not zero.
                                                                                if (chkAuxilioAlimentacion.Checked)
                                                                                {
                                                                                    if (string.IsNullOrWhiteSpace(txtAuxilioAlimentacionPago.Text))
                                                                                    {
                                                                                        faltantes = "El Valor del Auxilio de Alimentación es requerido.";
                                                                                        controlFalta = txtAuxilioAlimentacionPago;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (Convert.ToDecimal(txtAuxilioAlimentacionPago.Text) == 0)
                                                                                        {
                                                                                            faltantes = "El Valor del Auxilio de Alimentación no puede ser Cero(0).";
                                                                                            controlFalta = txtAuxilioAlimentacionPago;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                            // Skipped when any earlier sibling group has set a
                                                                            // message.
                                                                            if (string.IsNullOrWhiteSpace(faltantes))
                                                                            {
                                                                                // The lodging allowance follows the same pattern as
                                                                                // the food allowance.
                                                                                if (chkAuxilioHospedaje.Checked)
                                                                                {
                                                                                    if (string.IsNullOrWhiteSpace(txtAuxilioHospedajePago.Text))
                                                                                    {
                                                                                        faltantes = "El Valor del Auxilio de Hospedaje es requerido.";
                                                                                        controlFalta = txtAuxilioHospedajePago;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (Convert.ToDecimal(txtAuxilioHospedajePago.Text) == 0)
                                                                                        {
                                                                                            faltantes = "El Valor del Auxilio de Hospedaje no puede ser Cero(0).";
                                                                                            controlFalta = txtAuxilioHospedajePago;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                            // The record is built only when every group left
                                                                            // faltantes empty. Otherwise the else shows the
                                                                            // message from the severance, bonus, food or lodging
                                                                            // group.
                                                                            if (string.IsNullOrWhiteSpace(faltantes))
                                                                            {
                                                                                // The lookup instance is replaced by a new one for
                                                                                // the insert. Period, worker type, subtype, payment
                                                                                // form, high-risk pension, integral salary and
                                                                                // rounding are fixed values, not read from the form.
                                                                                // Admission and start both use the month's first
                                                                                // day, and the payment date is the month's last day.
                                                                                // Health, pension and the three totals come from
                                                                                // text boxes that no check above looks at, so blank
                                                                                // or non-numeric text there throws into the catch
                                                                                // before anything is stored.
                                                                                ns = new Logica.Nominas
                                                                                {
                                                                                    IdEmpresa = Convert.ToInt32(VariablesGlobales.IdEmpresaPerfil),
                                                                                    IdEmpleado = Convert.ToInt32(ddlEmpleados.SelectedValue),
                                                                                    Numero = txtNumero.Text,
                                                                                    IdPeriodoPago = Convert.ToInt32(Enumeradores.PeriodosPagoNE.Mensual),
                                                                                    IdTipoTrabajador = Convert.ToInt32(Enumeradores.TiposTrabajadorNE.Dependiente),
                                                                                    IdSubTipoTrabajador = Convert.ToInt32(Enumeradores.SubTiposTrabajadorNE.NoAplica),
                                                                                    PensionAltoRiesgo = false,
                                                                                    SalarioIntegral = false,
                                                                                    IdTipoContrato = Convert.ToInt32(ddlTiposContrato.SelectedValue),
                                                                                    SalarioBasico = Convert.ToDecimal(txtSalarioBasico.Text),
                                                                                    FechaAdmision = fechaInicio,
                                                                                    FechaInicio = fechaInicio,
                                                                                    FechaFin = fechaFin,
                                                                                    DiasPeriodo = CalcularDiasTiempoTrabajado(fechaFin, fechaInicio),
                                                                                    FechaEmision = Convert.ToDateTime(DateTime.Now.Date),
                                                                                    IdFormaPagoSoenac = Convert.ToInt32(Enumeradores.FormasPagoNE.Contado),
                                                                                    IdMedioPago = Convert.ToInt32(ddlMediosPago.SelectedValue),
                                                                                    FechaPago = fechaFin,
                                                                                    DiasTrabajadosPeriodo = Convert.ToInt32(txtDiasTrabajados.Text),
                                                                                    SalarioPeriodo = Convert.ToDecimal(txtSalarioPeriodo.Text),
                                                                                    PorcentajeSalud = Convert.ToDecimal(txtPorcentajeSalud.Text),
                                                                                    PagoSalud = Convert.ToDecimal(txtPagoSalud.Text),
                                                                                    PorcentajePension = Convert.ToDecimal(txtPorcentajePension.Text),
                                                                                    PagoPension = Convert.ToDecimal(txtPagoPension.Text),
                                                                                    Redondeo = 0,
                                                                                    TotalDevengado = Convert.ToDecimal(txtTotalDevengado.Text),
                                                                                    TotalDeducido = Convert.ToDecimal(txtTotalDeducido.Text),
                                                                                    TotalDocumento = Convert.ToDecimal(txtTotalDocumento.Text),
                                                                                    IdTipoDocumento = Convert.ToInt32(Enumeradores.TiposDocumentoBradavelNE.NominaElectronica),
                                                                                    IdUsuarioInserto = VariablesGlobales.IdUsuario,
                                                                                    IdUsuarioModifico = VariablesGlobales.IdUsuario
                                                                                };
                                                                                // The switch repeats the payment-method test through
                                                                                // when guards. Both guarded labels share one body,
                                                                                // and any other method leaves Banco,
                                                                                // IdTipoCuentaBanco and NumeroCuentaBanco unset.
                                                                                switch (ddlMediosPago.SelectedValue.ToString())
                                                                                {
                                                                                    case var _ when ddlMediosPago.SelectedValue.ToString() == Convert.ToInt32(Enumeradores.MediosPagoNE.CONSIGNACION).ToString():
                                                                                    case var _ when ddlMediosPago.SelectedValue.ToString() == Convert.ToInt32(Enumeradores.MediosPagoNE.NEQUI_DAVIPLATA_ETC).ToString():
                                                                                        // Upper-casing happens only here when the text is
                                                                                        // stored; the checks above tested the raw text.
                                                                                        ns.Banco = txtBanco.Text.ToUpper();
                                                                                        // The account type comes straight from its combo and
                                                                                        // is not checked above, so a non-numeric selected
                                                                                        // value throws into the catch.
                                                                                        ns.IdTipoCuentaBanco = Convert.ToInt32(ddlTiposCuentaBanco.SelectedValue);
                                                                                        ns.NumeroCuentaBanco = txtNumeroCuentaBanco.Text.ToUpper();
                                                                                        break;
                                                                                }
                                                                                // Each optional item is copied only when its box is
                                                                                // checked, so unchecked items keep whatever default
                                                                                // the Nominas properties have. Text in unchecked
                                                                                // boxes is ignored even if it holds a number.
                                                                                if (chkAuxilioTransporte.Checked)
                                                                                {
                                                                                    ns.AuxilioTransporte = Convert.ToDecimal(txtAuxilioTransporte.Text);
                                                                                }
                                                                                if (chkPrima.Checked)
                                                                                {
                                                                                    // Bonus days go through Convert.ToInt32 while the
                                                                                    // amount stays decimal. The same split applies to
                                                                                    // regular-vacation days below, whereas
                                                                                    // compensated-vacation days stay decimal.
                                                                                    ns.DiasCalculoPrima = Convert.ToInt32(txtDiasCalculoPrima.Text);
                                                                                    ns.PagoPrima = Convert.ToDecimal(txtPagoPrima.Text);
                                                                                }
                                                                                if (chkVacacionesComunes.Checked)
                                                                                {
                                                                                    ns.VacacionesComunesCantidadDias = Convert.ToInt32(txtVacacionesComunesCantidadDias.Text);
                                                                                    ns.VacacionesComunesPago = Convert.ToDecimal(txtVacacionesComunesPago.Text);
                                                                                }
                                                                                if (chkVacacionesCompensadas.Checked)
                                                                                {
                                                                                    ns.VacacionesCompensadasCantidadDias = Convert.ToDecimal(txtVacacionesCompensadasCantidadDias.Text);
                                                                                    ns.VacacionesCompensadasPago = Convert.ToDecimal(txtVacacionesCompensadasPago.Text);
                                                                                }
                                                                                if (chkCesantias.Checked)
                                                                                {
                                                                                    // All three severance values are assigned together,
                                                                                    // matching the three presence and zero checks above.
                                                                                    ns.PagoCesantias = Convert.ToDecimal(txtPagoCesantias.Text);
                                                                                    ns.PorcentajeInteresCesantias = Convert.ToDecimal(txtPorcentajeInteresCesantias.Text);
                                                                                    ns.PagoInteresCesantias = Convert.ToDecimal(txtPagoInteresCesantias.Text);
                                                                                }
                                                                                if (chkBonificacionNoSalarial.Checked)
                                                                                {
                                                                                    ns.BonificacionPagoNoSalarial = Convert.ToDecimal(txtBonificacionPagoNoSalarial.Text);
                                                                                }
                                                                                if (chkAuxilioAlimentacion.Checked)
                                                                                {
                                                                                    ns.AuxilioAlimentacionPago = Convert.ToDecimal(txtAuxilioAlimentacionPago.Text);
                                                                                }
                                                                                if (chkAuxilioHospedaje.Checked)
                                                                                {
                                                                                    ns.AuxilioHospedajePago = Convert.ToDecimal(txtAuxilioHospedajePago.Text);
                                                                                }
                                                                                // The record is stored before transmission, and
                                                                                // IdGenerado is read only after IngresarNominas,
                                                                                // because the send and every later step use that Id.
                                                                                ns.IngresarNominas();
                                                                                // Kept in a local because ns is replaced by new
                                                                                // instances on both paths below, and each of them
                                                                                // needs this Id.
                                                                                int idNE = ns.IdGenerado;
                                                                                // Only the exact string OK counts as success. Any
                                                                                // other returned text is treated as error detail and
                                                                                // shown to the user as it is.
                                                                                string resp = EnviarJSON_NE_Soenac(idNE);
                                                                                if (resp == "OK")
                                                                                {
                                                                                    // Viewing is optional. Answering No skips straight
                                                                                    // to the resolution update, which runs on every
                                                                                    // success.
                                                                                    if (MessageBox.Show("Nómina Electrónica ingresada en BRADAVEL y Enviada a la DIAN correctamente. Desea ver el comprobante en la página de la DIAN?", "Transmitir Nómina Electrónica", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                                                                    {
                                                                                        // A fresh instance queried by Id reloads the stored
                                                                                        // row so that the qr_link column for this payroll
                                                                                        // can be read. Rows[0] is indexed directly, so this
                                                                                        // relies on the query returning the row just stored.
                                                                                        ns = new Logica.Nominas();
                                                                                        ns.Id = idNE;
                                                                                        ns.ConsultarNominas();
                                                                                        // When the column holds text, Process.Start hands it
                                                                                        // to the system's default handler for that link; an
                                                                                        // empty value only shows a short notice.
                                                                                        if (!string.IsNullOrWhiteSpace(ns.DT.Rows[0]["qr_link"].ToString()))
                                                                                        {
                                                                                            Process.Start(ns.DT.Rows[0]["qr_link"].ToString());
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            MessageBox.Show("No se encuentra url.");
                                                                                        }
                                                                                    }
                                                                                    // The resolution entry for payroll is updated only
                                                                                    // on the success path and after the optional
                                                                                    // viewing, so a send that does not return OK leaves
                                                                                    // it unchanged.
                                                                                    Logica.ResolucionesFacturasVenta rfv = new Logica.ResolucionesFacturasVenta
                                                                                    {
                                                                                        Id = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Nomina)
                                                                                    };
                                                                                    rfv.ModificarResolucionesFacturaVentaNumeroActual();
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Failure path: the user is asked to capture the
                                                                                    // detail, the raw result string is shown in a modal
                                                                                    // VerError dialog, and only after that dialog closes
                                                                                    // is EliminarNominas called for the new Id.
                                                                                    MessageBox.Show("HUBO UN ERROR. La Nómina Electrónica NO PUDO ser ingresada en BRADAVEL ni Enviada a la DIAN. A continuación puede observar el error, copie el texto o tome una fotografía de las lineas finales y envielo al Ingeniero de Soporte.");
                                                                                    VerError ve = new VerError();
                                                                                    // VerError's txtError box is filled directly before
                                                                                    // the dialog is shown modally.
                                                                                    ve.txtError.Text = resp;
                                                                                    ve.ShowDialog();
                                                                                    // A new instance carrying only the Id is used for
                                                                                    // the removal, so none of the just-saved field
                                                                                    // values are passed along.
                                                                                    ns = new Logica.Nominas();
                                                                                    ns.Id = idNE;
                                                                                    ns.EliminarNominas();
                                                                                }
                                                                                // Focus returns to the employee search after either
                                                                                // outcome, ready for the next entry.
                                                                                btnBuscarEmpleado.Focus();
                                                                            }
                                                                            else
                                                                            {
                                                                                // Shows the message set by the severance, bonus,
                                                                                // food or lodging group and focuses the control
                                                                                // recorded with it.
                                                                                MessageBox.Show(faltantes);
                                                                                controlFalta.Focus();
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // Shows the compensated-vacation message and focuses
                                                                            // its field.
                                                                            MessageBox.Show(faltantes);
                                                                            controlFalta.Focus();
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Shows the regular-vacation message and focuses its
                                                                        // field.
                                                                        MessageBox.Show(faltantes);
                                                                        controlFalta.Focus();
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Shows the bonus message and focuses the days or
                                                                    // amount field that failed.
                                                                    MessageBox.Show(faltantes);
                                                                    controlFalta.Focus();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Shows the transport-allowance message and focuses
                                                                // txtAuxilioTransporte.
                                                                MessageBox.Show(faltantes);
                                                                controlFalta.Focus();
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Shows the zero-salary-with-days message and
                                                            // focuses the salary field.
                                                            MessageBox.Show(faltantes);
                                                            controlFalta.Focus();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Blank worked salary has its own message and focus
                                                        // instead of going through faltantes.
                                                        MessageBox.Show("El Salario Trabajado es requerido.");
                                                        txtSalarioPeriodo.Focus();
                                                    }
                                                }
                                                else
                                                {
                                                    // Shows the zero-days-with-salary message and
                                                    // focuses the days field.
                                                    MessageBox.Show(faltantes);
                                                    controlFalta.Focus();
                                                }
                                            }
                                            else
                                            {
                                                // Reached for any value above 30, including
                                                // fractions such as 30.5.
                                                MessageBox.Show("La Cantidad de Días Trabajados no puede ser mayor a Treinta(30).");
                                                txtDiasTrabajados.Focus();
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the days box is empty or holds only
                                            // spaces.
                                            MessageBox.Show("La Cantidad de Días Trabajados es requerida.");
                                            txtDiasTrabajados.Focus();
                                        }
                                    }
                                    else
                                    {
                                        // Shows the bank name or account number message from the
                                        // payment-method check.
                                        MessageBox.Show(faltantes);
                                        controlFalta.Focus();
                                    }
                                }
                                else
                                {
                                    // Reached for zero or negative basic salary, since the test
                                    // above requires a value greater than zero.
                                    MessageBox.Show("El Sueldo Basico no puede ser Cero(0).");
                                    txtSalarioBasico.Focus();
                                }
                            }
                            else
                            {
                                // Reached when the basic salary box is empty or holds only spaces.
                                MessageBox.Show("El Sueldo Basico es requerido.");
                                txtSalarioBasico.Focus();
                            }
                        }
                        else
                        {
                            // Duplicate month for this employee: nothing is checked further and
                            // nothing is stored. The message points the user to the search menu
                            // instead.
                            MessageBox.Show("El Empleado seleccionado ya tiene una Nómina Electrónica ingresada en el Año y Mes seleccionado, si necesita Reemplazar o Eliminar esa Nómina vaya al Menú 'Acciones->Buscar Nóminas Electrónicas'.");
                            btnBuscarEmpleado.Focus();
                        }
                    }
                    else
                    {
                        // Shown when the employee combo still holds -1.
                        MessageBox.Show("El Empleado es requerido.");
                        btnBuscarEmpleado.Focus();
                    }
                    // Every branch above finishes before this line, so the button is re-enabled
                    // after any message or a completed save.
                    btnGuardar.Enabled = true;
                }
                catch (Exception ex)
                {
                    // Re-enabled before the message is shown, so the button is usable again as
                    // soon as the box is dismissed.
                    btnGuardar.Enabled = true;
                    // Shows only ex.Message, so the exception type and stack are not displayed.
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }
        /// <summary>
        /// Opens the employee search modally with this form recorded in the globals, then moves the
        /// user on to the contract-type combo.
        /// </summary>
        private void btnBuscarEmpleado_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBuscarEmpleado"))
            {
                try
                {
                    // The search dialog runs modally, so these globals hold their values only for
                    // its lifetime: FormIngresarNomina and Ori set to inomina are readable while
                    // it is open and are set back to null once ShowDialog returns.
                    VariablesGlobales.FormIngresarNomina = this;
                    VariablesGlobales.Ori = "inomina";
                    BuscarEmpleados be = new BuscarEmpleados();
                    be.ShowDialog();
                    VariablesGlobales.Ori = null;
                    VariablesGlobales.FormIngresarNomina = null;
                    // Afterwards the contract-type combo gets the focus and its list is opened, so
                    // the user continues there.
                    ddlTiposContrato.Focus();
                    ddlTiposContrato.DroppedDown = true;
                }
                catch (Exception ex)
                {
                    // Unlike the save handler, no button state needs restoring here.
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }
        /// <summary>
        /// Opens the payroll history dialog for the selected employee, with the form and employee
        /// Id passed through globals for the time it is open.
        /// </summary>
        private void btnHistorialNominasElectronicas_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnHistorialNominasElectronicas"))
            {
                try
                {
                    // Same -1 check as in the save handler for an unselected employee.
                    if (ddlEmpleados.SelectedValue.ToString() != "-1")
                    {
                        VariablesGlobales.FormIngresarNomina = this;
                        VariablesGlobales.Ori = "inomina";
                        BuscarNominasElectronicas bne = new BuscarNominasElectronicas();
                        // Envio_IdEmpleado is set before ShowDialog so it is available while the
                        // dialog runs, and it is cleared together with the other two globals
                        // afterwards.
                        VariablesGlobales.Envio_IdEmpleado = Convert.ToInt32(ddlEmpleados.SelectedValue);
                        bne.ShowDialog();
                        bne.CargarComboEmpleados(Convert.ToInt32(ddlEmpleados.SelectedValue));
                        VariablesGlobales.Ori = null;
                        VariablesGlobales.FormIngresarNomina = null;
                        VariablesGlobales.Envio_IdEmpleado = null;
                        // As after the employee search, the focus returns to the contract-type
                        // combo with its list opened.
                        ddlTiposContrato.Focus();
                        ddlTiposContrato.DroppedDown = true;
                    }
                    else
                    {
                        // With no employee chosen, the dialog is not opened and none of the
                        // globals are touched.
                        MessageBox.Show("No se ha seleccionado ningún empleado.");
                        btnBuscarEmpleado.Focus();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception here only shows its message; there is no button state to
                    // restore.
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }
    }
}
