/*
 * Windows Forms screen for entering one payroll record. On load it fills the lookup combos and
 * shows the next document number, built from the payroll numbering resolution. It also prefills
 * basic and period salary, 30 worked days, the health and pension percentages and the transport
 * allowance from the system parameters. From these it derives the health and pension payments and
 * then refreshes the totals. The F12, F1 and F10 keys trigger the same handlers as the save,
 * employee-search and history buttons.
 */
using System;
using System.Windows.Forms;
using Logica;

namespace FacturacionWindows
{
    public partial class IngresarNomina : FormBase
    {
        /// <summary>
        /// Control fields used by the form; they stay null until InitializeComponent builds them in
        /// the constructor, so no code may touch them before that call.
        /// </summary>
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox ddlEmpleados;
        private System.Windows.Forms.Button btnBuscarEmpleado;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtNumero;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtSalarioBasico;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.ComboBox ddlTiposContrato;
        private System.Windows.Forms.ComboBox ddlMediosPago;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Button btnGuardar;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox txtPagoPension;
        private System.Windows.Forms.TextBox txtPagoSalud;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox txtTotalDocumento;
        private System.Windows.Forms.TextBox txtTotalDeducido;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox txtTotalDevengado;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.TextBox txtDiasTrabajados;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox ddlMeses;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.ComboBox ddlAnhos;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label lblReqNumeroCuentaBanco;
        private System.Windows.Forms.TextBox txtNumeroCuentaBanco;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label lblReqBanco;
        private System.Windows.Forms.TextBox txtBanco;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Label lblReqTiposCuentaBanco;
        private System.Windows.Forms.ComboBox ddlTiposCuentaBanco;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.Label lblReqDiasCalculoPrima;
        private System.Windows.Forms.Label lblReqAuxilioTransporte;
        private System.Windows.Forms.TextBox txtDiasCalculoPrima;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.TextBox txtSalarioPeriodo;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.TextBox txtAuxilioTransporte;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.Label lblReqPagoPrima;
        private System.Windows.Forms.TextBox txtPagoPrima;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.CheckBox chkPrima;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.TextBox txtPorcentajePension;
        private System.Windows.Forms.TextBox txtPorcentajeSalud;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.CheckBox chkAuxilioTransporte;
        private System.Windows.Forms.Button btnHistorialNominasElectronicas;
        private System.Windows.Forms.Label lblReqPagoVacacionesValorPagado;
        private System.Windows.Forms.TextBox txtVacacionesCompensadasPago;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.Label label55;
        private System.Windows.Forms.Label label56;
        private System.Windows.Forms.CheckBox chkVacacionesCompensadas;
        private System.Windows.Forms.Label lblReqVacacionesDiasPagados;
        private System.Windows.Forms.TextBox txtVacacionesCompensadasCantidadDias;
        private System.Windows.Forms.Label label58;
        private System.Windows.Forms.Label label59;
        private System.Windows.Forms.Label lblReqPagoVacacionesValorTomado;
        private System.Windows.Forms.TextBox txtVacacionesComunesPago;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.CheckBox chkVacacionesComunes;
        private System.Windows.Forms.Label lblReqVacacionesDiasTomados;
        private System.Windows.Forms.TextBox txtVacacionesComunesCantidadDias;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.Label label53;
        private System.Windows.Forms.Label lblReqPagoInteresCesantias;
        private System.Windows.Forms.TextBox txtPagoInteresCesantias;
        private System.Windows.Forms.Label label65;
        private System.Windows.Forms.Label label66;
        private System.Windows.Forms.Label lblReqPorcentajeInteresCesantias;
        private System.Windows.Forms.TextBox txtPorcentajeInteresCesantias;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.Label label57;
        private System.Windows.Forms.CheckBox chkCesantias;
        private System.Windows.Forms.Label lblReqPagoCesantias;
        private System.Windows.Forms.TextBox txtPagoCesantias;
        private System.Windows.Forms.Label label61;
        private System.Windows.Forms.Label label62;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.Label label63;
        private System.Windows.Forms.Label lblLiberalidad;
        private System.Windows.Forms.CheckBox chkBonificacionNoSalarial;
        private System.Windows.Forms.Label lblReqBonificacionNoSalarial;
        private System.Windows.Forms.TextBox txtBonificacionPagoNoSalarial;
        private System.Windows.Forms.Label lblAuxilioAlimentacion;
        private System.Windows.Forms.CheckBox chkAuxilioAlimentacion;
        private System.Windows.Forms.Label lblReqAuxilioAlimentacion;
        private System.Windows.Forms.TextBox txtAuxilioAlimentacionPago;
        private System.Windows.Forms.Label lblAuxilioHospedaje;
        private System.Windows.Forms.CheckBox chkAuxilioHospedaje;
        private System.Windows.Forms.Label lblReqAuxilioHospedaje;
        private System.Windows.Forms.TextBox txtAuxilioHospedajePago;
        private System.Windows.Forms.Label lblLiberalidadLinea2;
        private System.Windows.Forms.Label lblAuxAlimentacionLinea2;
        private System.Windows.Forms.Label lblAuxAlimentacionPagadoLinea1;
        private System.Windows.Forms.Label lblAuxAlimentacionPagadoLinea2;
        private System.Windows.Forms.Label lblAuxAlimentacionAsterisco;
        private System.Windows.Forms.Label lblAuxHospedajeLinea2;
        private System.Windows.Forms.Label lblAuxHospedajePagadoLinea1;
        private System.Windows.Forms.Label lblAuxHospedajePagadoLinea2;
        private System.Windows.Forms.Label lblAuxHospedajeAsterisco;
        /// <summary>
        /// Starts null; kept for the designer-generated code that manages non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run first because the inherited settings below and every later
        /// handler rely on the controls existing. The constructor then sets the FormBase flags that
        /// show the menu and hide the close button, and marks this screen's entry as the active
        /// menu item.
        /// </summary>
        public IngresarNomina()
        {
            InitializeComponent();

            this.MostrarMenu = true;
            this.MostrarBotonCerrar = false;

            ItemMenuActivo = MenuItemActivo.IngresarNomina;
        }

        /// <summary>
        /// Every step runs inside one try block, so the first failure stops the rest of the
        /// prefill. The form then stays open with whatever values were already set.
        /// </summary>
        private void IngresarNomina_Load(object sender, EventArgs e)
        {
            try
            {
                // Appends the version text to the window title through the shared helper.
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);

                CargarComboEmpleados(-1);
                CargarComboTiposContrato();
                CargarComboMediosPago();
                CargarComboAnhos();
                CargarComboMeses();

                // The bank-account-type combo is filled before HabilitarDeshabilitarControlesBanco
                // runs, so that method sees a populated combo when it sets the bank controls'
                // state.
                CargarComboTiposCuentaBanco();
                HabilitarDeshabilitarControlesBanco();

                // Looks up the numbering resolution whose Id is the payroll member of the
                // resolutions enumeration, for the current owner.
                Logica.ResolucionesFacturasVenta RESOLUCION = new Logica.ResolucionesFacturasVenta();
                RESOLUCION.Id = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Nomina);
                RESOLUCION.ConsultarResolucionesFacturaVenta(VariablesGlobales.Propietario);
                // Uses only the first returned row, and plain concatenation with no separator or
                // padding, so prefix "A" and current number 15 show "A15". If the query returns no
                // rows, Rows[0] throws and the catch below reports it.
                txtNumero.Text = RESOLUCION.DT.Rows[0]["Prefijo"].ToString() + RESOLUCION.DT.Rows[0]["NumeroActual"].ToString();

                Logica.ParametrosSistema PARAMETROS = new Logica.ParametrosSistema();
                PARAMETROS.ConsultarParametrosSistema();
                // A database null converts to "" through ToString, so this check leaves the salary
                // boxes at their designer text when the parameter is not set.
                if (PARAMETROS.DT.Rows[0]["SalarioMinimoLegal"].ToString() != "")
                {
                    // Decimal.Round with no digit count rounds to a whole number using banker's
                    // rounding, so 1000000.5 becomes 1000000 and 1000001.5 becomes 1000002. Basic
                    // and period salary start equal.
                    txtSalarioBasico.Text = Decimal.Round(Convert.ToDecimal(PARAMETROS.DT.Rows[0]["SalarioMinimoLegal"])).ToString();
                    txtSalarioPeriodo.Text = Decimal.Round(Convert.ToDecimal(PARAMETROS.DT.Rows[0]["SalarioMinimoLegal"])).ToString();
                }
                // A full month of 30 days is assumed until the user edits it.
                txtDiasTrabajados.Text = "30";
                // The same empty-value guard and whole-number rounding apply to the percentages,
                // so a stored 12.5 would show as 12.
                if (PARAMETROS.DT.Rows[0]["PorcentajeSaludLegal"].ToString() != "") txtPorcentajeSalud.Text = Decimal.Round(Convert.ToDecimal(PARAMETROS.DT.Rows[0]["PorcentajeSaludLegal"])).ToString();
                if (PARAMETROS.DT.Rows[0]["PorcentajePensionLegal"].ToString() != "") txtPorcentajePension.Text = Decimal.Round(Convert.ToDecimal(PARAMETROS.DT.Rows[0]["PorcentajePensionLegal"])).ToString();
                if (PARAMETROS.DT.Rows[0]["AuxilioTransporteLegal"].ToString() != "") txtAuxilioTransporte.Text = Decimal.Round(Convert.ToDecimal(PARAMETROS.DT.Rows[0]["AuxilioTransporteLegal"])).ToString();
                // Payment = round(percentage / 100 × period salary). For example, 4 and 1000000
                // give 40000. If a percentage box is still empty, Convert.ToDecimal throws a
                // FormatException, which is caught below. Parsing follows the current culture.
                txtPagoSalud.Text = Decimal.Round(Convert.ToDecimal(txtPorcentajeSalud.Text) / 100 * Convert.ToDecimal(txtSalarioPeriodo.Text)).ToString();
                // Pension uses the same formula on its own percentage, so both deductions come
                // from the same period salary.
                txtPagoPension.Text = Decimal.Round(Convert.ToDecimal(txtPorcentajePension.Text) / 100 * Convert.ToDecimal(txtSalarioPeriodo.Text)).ToString();

                // Runs only after salary and deductions are filled, so the initial totals reflect
                // these prefilled values.
                CalcularTotales();

                // Preselects the previous month. AddMonths wraps across the year, so in January
                // this selects 12, and in March it selects 2. The selection takes effect only if
                // the month combo's values are integers matching month numbers.
                ddlMeses.SelectedValue = Convert.ToInt32(DateTime.Now.AddMonths(-1).Month);

                // Gives focus to the employee search button, so the user can pick an employee
                // first.
                ActiveControl = btnBuscarEmpleado;
            }
            catch (Exception ex)
            {
                // Any failure during loading is shown as a message box prefixed with "Error: ",
                // rather than closing the form.
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Keyboard shortcuts call the button handlers directly with a new dummy sender and empty
        /// EventArgs, so those handlers must not depend on either argument.
        /// </summary>
        private void IngresarNomina_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // F12 saves only when the save button is both enabled and visible. This blocks the
                // shortcut in exactly the states where a mouse click would be impossible.
                if (e.KeyCode == Keys.F12)
                {
                    if (btnGuardar.Enabled && btnGuardar.Visible)
                    {
                        btnGuardar_Click(new object(), new EventArgs());
                    }
                }
                else if (e.KeyCode == Keys.F1)
                {
                    // F1 opens the employee search with no enabled-state check.
                    btnBuscarEmpleado_Click(new object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.F10)
                {
                    // F10 opens the payroll history with no enabled-state check.
                    btnHistorialNominasElectronicas_Click(new object(), new EventArgs());
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised inside the handlers called above are caught here too and shown
                // as a message, so a failed shortcut does not end the application.
                MessageBox.Show("Error: " + ex.Message);
            }
        }

    }
}
