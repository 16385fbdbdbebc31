/*
 * Windows Forms screen for entering a CI document that can be linked to up to five sales invoices,
 * with cheque data, the payer, four employee roles, payment amounts and three report viewers. On
 * load it fills every combo box, sets the invoice item check boxes and runs their handlers,
 * defaults the date to today and fetches the next document number for the profile's company. It
 * then preselects the logged-in user's city and limits most client sets to a single invoice item.
 * Function keys reach the city search, the automatic-CI toggle, the client search and a
 * recalculate-then-save action.
 */
using Dapper;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace FacturacionWindows
{
    public partial class IngresarCI : FormBase
    {
        private Label label23;
        private Panel panel6;
        private Panel panel5;
        private Label label20;
        private Panel panel4;
        private TextBox txtIdProductoServicio;
        private Button btnGuardar;
        private Panel panel8;
        private Panel panel3;
        private Label label11;
        private Panel pnlDatosCliente;
        private Panel panel11;
        /// <summary>
        /// Cheque group: date, branch, number, value and bank account combo, with chkUsarCheque
        /// beside them and txtIndexVale declared among them.
        /// </summary>
        private DateTimePicker txtFechaCheque;
        private Label label55;
        private TextBox txtSucursalCheque;
        private Label label54;
        private TextBox txtNumCheque;
        private Label label49;
        private Label label52;
        private TextBox txtValorCheque;
        private Label label50;
        private ComboBox ddlCuentaBancoCheque;
        private TextBox txtIndexVale;
        private CheckBox chkUsarCheque;
        private Label label1;
        private DateTimePicker txtFecha;
        private Label label43;
        private TextBox txtNumero;
        private Label label44;
        private Panel panel9;
        private Label label8;
        private ComboBox ddlCiudades;
        private Label label45;
        private Label label2;
        /// <summary>
        /// Each of the five invoice rows repeats this set: an invoice combo with search and clear
        /// buttons, a concept and a value box, plus the check box, base and IVA boxes declared
        /// further down.
        /// </summary>
        private TextBox txtValor1;
        private Label label5;
        private TextBox txtConcepto1;
        private Label label4;
        private Button btnBorrarFacturasVenta1;
        private Button btnBuscarFacturasVenta1;
        private ComboBox ddlFacturasVenta1;
        private Label label3;
        private TextBox txtObservaciones;
        private Label label53;
        private TextBox txtTotal;
        private Label label51;
        private TextBox txtValor5;
        private Label label42;
        private TextBox txtConcepto5;
        private Label label46;
        private Button btnBorrarFacturasVenta5;
        private Button btnBuscarFacturasVenta5;
        private ComboBox ddlFacturasVenta5;
        private Label label47;
        private Label label48;
        private TextBox txtValor4;
        private Label label17;
        private TextBox txtConcepto4;
        private Label label18;
        private Button btnBorrarFacturasVenta4;
        private Button btnBuscarFacturasVenta4;
        private ComboBox ddlFacturasVenta4;
        private Label label19;
        private Label label29;
        private TextBox txtValor3;
        private Label label13;
        private TextBox txtConcepto3;
        private Label label14;
        private Button btnBorrarFacturasVenta3;
        private Button btnBuscarFacturasVenta3;
        private ComboBox ddlFacturasVenta3;
        private Label label15;
        private Label label16;
        private TextBox txtValor2;
        private Label label6;
        private TextBox txtConcepto2;
        private Label label7;
        private Button btnBorrarFacturasVenta2;
        private Button btnBuscarFacturasVenta2;
        private ComboBox ddlFacturasVenta2;
        private Label label10;
        private Label label12;
        /// <summary>
        /// Four employee roles follow (Elaboro, Reviso, Aprobo, Contabilizo); each has a combo and
        /// a search button, and only Elaboro has no clear button.
        /// </summary>
        private ComboBox ddlEmpleadosElaboro;
        private Label label56;
        private Panel panel1;
        private Button btnBorrarEmpleadosContabilizo;
        private Button btnBuscarEmpleadosContabilizo;
        private ComboBox ddlEmpleadosContabilizo;
        private Label label59;
        private Button btnBorrarEmpleadosAprobo;
        private Button btnBuscarEmpleadosAprobo;
        private ComboBox ddlEmpleadosAprobo;
        private Label label58;
        private Button btnBorrarEmpleadosReviso;
        private Button btnBuscarEmpleadosReviso;
        private Button btnBuscarEmpleadosElaboro;
        private ComboBox ddlEmpleadosReviso;
        private Label label57;
        private Panel panel2;
        private Label label60;
        private Panel panel10;
        private Label label67;
        /// <summary>
        /// The Otro fields (address, name, identity number, identity type, city) sit beside the
        /// ddlTipoRecibidoDe and ddlRecibidoDe combos that pick who the payment came from.
        /// </summary>
        private TextBox txtDireccionOtro;
        private Label label66;
        private TextBox txtRecibidoDeOtro;
        private Label label65;
        private TextBox txtNumIdentidadOtro;
        private Label label64;
        private ComboBox ddlTiposIdentidadOtro;
        private Label label63;
        private ComboBox ddlRecibidoDe;
        private Button btnBuscarRecibidoDe;
        private ComboBox ddlTipoRecibidoDe;
        private Label label62;
        private Label label61;
        private Button btnBuscarCiudad;
        private Button btnBuscarCuentaBancoCheque;
        private Button btnBuscarCiudadesOtro;
        private ComboBox ddlCiudadesOtro;
        /// <summary>
        /// Three report viewers, each with its own typed dataset and table adapters. The
        /// FacturaVenta and Apartado datasets declare adapter classes with the same names in
        /// different namespaces, so the Apartado fields carry an extra suffix to tell them apart.
        /// </summary>
        private Microsoft.Reporting.WinForms.ReportViewer rpvFacturaVenta;
        private Microsoft.Reporting.WinForms.ReportViewer rpvApartado;
        private DataSetFacturaVenta dataSetFacturaVenta;
        private FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarCIApartadosTableAdapter consultarCIApartadosTableAdapter;
        private FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarFacturasVentaReporteTableAdapter consultarFacturasVentaReporteTableAdapter;
        private FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosTableAdapter;
        private DataSetApartado dataSetApartado;
        private FacturacionWindows.DataSetApartadoTableAdapters.ConsultarCIApartadosTableAdapter consultarCIApartadosApartadoTableAdapter;
        private FacturacionWindows.DataSetApartadoTableAdapters.ConsultarFacturasVentaReporteTableAdapter consultarFacturasVentaReporteApartadoTableAdapter;
        private FacturacionWindows.DataSetApartadoTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosApartadoTableAdapter;
        private TextBox txtResolucion;
        private Microsoft.Reporting.WinForms.ReportViewer rpvCI;
        private DataSetCI dataSetCI;
        private FacturacionWindows.DataSetCITableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosCITableAdapter;
        private FacturacionWindows.DataSetCITableAdapters.ConsultarCIReporteTableAdapter consultarCIReporteTableAdapter;
        /// <summary>
        /// One check box per invoice row; the load sequence leaves only row 1 checked.
        /// </summary>
        private CheckBox chkItem5;
        private CheckBox chkItem4;
        private CheckBox chkItem3;
        private CheckBox chkItem2;
        private CheckBox chkItem1;
        /// <summary>
        /// Base and IVA per row, with the summed base and IVA in txtTotalBase and txtTotalIva.
        /// </summary>
        private TextBox txtIva5;
        private Label label71;
        private TextBox txtBase5;
        private Label label72;
        private TextBox txtIva4;
        private Label label41;
        private TextBox txtBase4;
        private Label label68;
        private TextBox txtIva3;
        private Label label69;
        private TextBox txtBase3;
        private Label label70;
        private TextBox txtIva2;
        private Label label22;
        private TextBox txtBase2;
        private Label label40;
        private TextBox txtIva1;
        private Label label21;
        private TextBox txtBase1;
        private Label label9;
        private TextBox txtTotalIva;
        private Label label73;
        private TextBox txtTotalBase;
        private Label label74;
        /// <summary>
        /// Net, IVA and balance boxes for each of the five linked invoices. Unlike the other
        /// controls they are public, so code outside this class can read or set them.
        /// </summary>
        public TextBox txtTotalNetoFactura1;
        public TextBox txtTotalIvaFactura1;
        public TextBox txtTotalIvaFactura2;
        public TextBox txtTotalNetoFactura2;
        public TextBox txtTotalIvaFactura4;
        public TextBox txtTotalNetoFactura4;
        public TextBox txtTotalIvaFactura3;
        public TextBox txtTotalNetoFactura3;
        public TextBox txtTotalIvaFactura5;
        public TextBox txtTotalNetoFactura5;
        public TextBox txtTotalSaldoFactura5;
        public TextBox txtTotalSaldoFactura4;
        public TextBox txtTotalSaldoFactura3;
        public TextBox txtTotalSaldoFactura2;
        public TextBox txtTotalSaldoFactura1;
        private Button btnBuscarCliente;
        private Label label76;
        private ComboBox ddlClientes;
        private CheckBox chkCIAutomaticos;
        private Label label77;
        private Label label78;
        private Label lblReqCliente;
        /// <summary>
        /// Amount per payment method: vouchers, card and wallet payments, five accounts, and cash.
        /// </summary>
        private TextBox txtBonosBigPass;
        private Label label39;
        private TextBox txtBonosSodexho;
        private Label label32;
        private TextBox txtBonosRegalo;
        private Label label33;
        private TextBox txtCodensaCredito;
        private Label label36;
        private TextBox txtFalabellaCredito;
        private Label label31;
        private TextBox txtFalabellaDebito;
        private Label label30;
        private TextBox txtVisaCredito;
        private Label label28;
        private TextBox txtDaviPlata;
        private Label label34;
        private Label label35;
        private Label label37;
        private TextBox txtCuentaCinco;
        private TextBox txtCuentaTres;
        private TextBox txtNequi;
        private Label label38;
        private TextBox txtCuentaUno;
        private Label label27;
        private Label label26;
        private Label label25;
        private TextBox txtCuentaCuatro;
        private TextBox txtCuentaDos;
        private TextBox txtEfectivo;
        private Label label24;
        /// <summary>
        /// Designer container for components that need disposing along with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public IngresarCI()
        {
            // Controls must exist before anything else touches the form.
            InitializeComponent();
            
            // Settings read by FormBase: show the menu, hide the close button, and mark this
            // screen's entry as the active menu item.
            MostrarMenu = true;
            MostrarBotonCerrar = false;

            ItemMenuActivo = MenuItemActivo.IngresarComprobanteIngreso;
        }

        private void IngresarCI_Load(object sender, EventArgs e)
        {
            try
            {
                // Adds the version to the current title-bar text.
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);

                CargarComboClientes(-1);

                CargarComboTipoIdentidadOtro();
                // Starts the payer-type combo on its first entry.
                ddlTipoRecibidoDe.SelectedIndex = 0;

                CargarComboCiudades(-1);

                CargarComboCiudadesOtro(-1);

                // Setting Checked to the value it already has raises no CheckedChanged in
                // WinForms, so each handler is also called directly. This applies the row's state
                // even when the value did not change, for example rows 2 to 5 that are already
                // unchecked.
                chkItem1.Checked = true;
                chkItem1_CheckedChanged(new object(), new EventArgs());

                chkItem2.Checked = false;
                chkItem2_CheckedChanged(new object(), new EventArgs());

                chkItem3.Checked = false;
                chkItem3_CheckedChanged(new object(), new EventArgs());

                chkItem4.Checked = false;
                chkItem4_CheckedChanged(new object(), new EventArgs());

                chkItem5.Checked = false;
                chkItem5_CheckedChanged(new object(), new EventArgs());

                // Runs the automatic-CI handler once for the check box's initial state, after the
                // row states are set.
                chkCIAutomaticos_CheckedChanged(new object(), new EventArgs());

                CargarComboFacturasVenta1(-1);

                CargarComboFacturasVenta2(-1);

                CargarComboFacturasVenta3(-1);

                CargarComboFacturasVenta4(-1);

                CargarComboFacturasVenta5(-1);

                CargarComboEmpleadosElaboro(-1);

                CargarComboEmpleadosReviso(-1);

                CargarComboEmpleadosAprobo(-1);

                CargarComboEmpleadosContabilizo(-1);

                CargarComboCuentasBancoCheque(-1);

                // The date defaults to today, and MaxDate blocks any date after today.
                txtFecha.Text = DateTime.Now.Date.ToShortDateString();
                txtFecha.MaxDate = DateTime.Now.Date;

                // IdEmpresa is set from the profile's company before ConsultarCIProximoNum is
                // called on the same object. The number it returns fills txtNumero.
                Logica.CI ci = new Logica.CI();
                ci.IdEmpresa = VariablesGlobales.IdEmpresaPerfil;
                txtNumero.Text = ci.ConsultarCIProximoNum().ToString();

                // Runs only when a logged-in home city is set. The cities combo is loaded a second
                // time, now with that city's id converted to int in place of -1.
                if (VariablesGlobales.IdCiudadCasaLogueado != null)
                {
                    Logica.Ciudades ciudades = new Logica.Ciudades();
                    CargarComboCiudades(Convert.ToInt32(VariablesGlobales.IdCiudadCasaLogueado));
                }

                // Initial focus goes to the search button of the first invoice row.
                this.ActiveControl = btnBuscarFacturasVenta1;

                // Only the GV and BrariBex client sets may link more than one invoice; for all
                // others items 2 to 5 stay disabled, and they are already unchecked from the calls
                // above.
                if(VariablesGlobales.InicialesCliente != Enumeradores.InicialesClientes.GV.ToString() && VariablesGlobales.InicialesCliente != Enumeradores.InicialesClientes.BrariBex.ToString())
                {
                    chkItem2.Enabled = false;
                    chkItem3.Enabled = false;
                    chkItem4.Enabled = false;
                    chkItem5.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void IngresarCI_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only one branch runs per key press, and other keys are ignored.
                if (e.KeyCode == Keys.F1)
                {
                    btnBuscarCiudad_Click(new object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.F2)
                {
                    // F2 inverts the check box. Because the value changes, WinForms raises
                    // CheckedChanged and the automatic-CI handler runs.
                    chkCIAutomaticos.Checked = !chkCIAutomaticos.Checked;
                }
                else if (e.KeyCode == Keys.F3 && btnBuscarCliente.Enabled)
                {
                    btnBuscarCliente_Click(new object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.F12)
                {
                    // CalcularTotal runs before the save handler, so the totals are recomputed
                    // from the current field values before saving.
                    CalcularTotal();
                    btnGuardar_Click(new object(), new EventArgs());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
    }
}
