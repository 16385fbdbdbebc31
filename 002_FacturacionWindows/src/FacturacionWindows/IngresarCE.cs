/*
 * Windows Forms screen for entering a cash disbursement voucher (CE). The partial class declares
 * the controls used by the load and keyboard handlers. On load it fills every combo, shows only
 * the first of five concept rows, limits the date to today, and fetches the next voucher number
 * for the profile company. F12 recalculates the total and then runs the same save routine as the
 * save button. Any exception in either handler is caught and shown in a message box instead of
 * closing the form.
 */
using Gma.QrCodeNet.Encoding;
using Logica;
using Microsoft.Reporting.WinForms;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Linq;

namespace FacturacionWindows
{
    /// <summary>
    /// Formulario para ingresar comprobantes de egreso (CE) en el sistema.
    /// Permite registrar salidas de caja por diferentes conceptos contables.
    /// </summary>
    /// <remarks>
    /// Esta clase maneja la interfaz y lógica para:
    /// - Registro de conceptos contables (hasta 5 conceptos)
    /// - Gestión de beneficiarios (proveedores, empleados, terceros)
    /// - Documentos de soporte para cada concepto
    /// - Aprobaciones y revisiones
    /// - Generación de reportes RDLC
    /// </remarks>
    public partial class IngresarCE : FormBase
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
        private BindingSource ConsultarFacturasVentaReporteBindingSource;
        private Panel pnlDatosCliente;
        private Panel panel11;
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
        private Label label5;
        private TextBox txtConcepto1;
        private Label label4;
        private Button btnBorrarFacturasCompra1;
        private Button btnBuscarFacturasCompra1;
        private ComboBox ddlFacturasCompra1;
        private Label label3;
        private TextBox txtObservaciones;
        private Label label53;
        private TextBox txtTotal;
        private Label label51;
        private Label label42;
        private TextBox txtConcepto5;
        private Label label46;
        private Button btnBorrarFacturasCompra5;
        private Button btnBuscarFacturasCompra5;
        private ComboBox ddlFacturasCompra5;
        private Label label47;
        private Label label17;
        private TextBox txtConcepto4;
        private Label label18;
        private Button btnBorrarFacturasCompra4;
        private Button btnBuscarFacturasCompra4;
        private ComboBox ddlFacturasCompra4;
        private Label label19;
        private Label label13;
        private TextBox txtConcepto3;
        private Label label14;
        private Button btnBorrarFacturasCompra3;
        private Button btnBuscarFacturasCompra3;
        private ComboBox ddlFacturasCompra3;
        private Label label15;
        private Label label6;
        private TextBox txtConcepto2;
        private Label label7;
        private Button btnBorrarFacturasCompra2;
        private Button btnBuscarFacturasCompra2;
        private ComboBox ddlFacturasCompra2;
        private Label label10;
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
        private TextBox txtPagadoAOtro;
        private Label label65;
        private TextBox txtNumIdentidadOtro;
        private Label label64;
        private ComboBox ddlTiposIdentidadOtro;
        private Label label63;
        private ComboBox ddlPagadoA;
        private Button btnBuscarPagadoA;
        private ComboBox ddlTipoPagadoA;
        private Label label62;
        private Label label61;
        private Button btnBuscarCiudad;
        private Button btnBuscarCuentaBancoCheque;
        private Button btnBuscarConceptosContables1;
        private Label label9;
        private ComboBox ddlConceptosContables1;
        private Button btnBuscarConceptosContables5;
        private ComboBox ddlConceptosContables5;
        private Button btnBuscarConceptosContables4;
        private ComboBox ddlConceptosContables4;
        private Button btnBuscarConceptosContables3;
        private ComboBox ddlConceptosContables3;
        private Button btnBuscarConceptosContables2;
        private ComboBox ddlConceptosContables2;
        private Label label41;
        private Label label40;
        private Label label22;
        private Label label21;
        /// <summary>
        /// The report viewer, its typed dataset and the two table adapters are the objects that
        /// feed the voucher report; the adapter manager coordinates those adapters.
        /// </summary>
        private ReportViewer rpvCE;
        private DataSetCE dataSetCE;
        private DataSetCETableAdapters.ConsultarCEReporteTableAdapter consultarCEReporteTableAdapter;
        private DataSetCETableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosTableAdapter;
        private DataSetCETableAdapters.TableAdapterManager tableAdapterManager;
        private CheckBox chkItem5;
        private CheckBox chkItem4;
        private CheckBox chkItem3;
        private CheckBox chkItem2;
        private CheckBox chkItem1;
        private Label label48;
        private Label label29;
        private Label label16;
        private Label label12;
        private Label label2;
        /// <summary>
        /// The five amount boxes and the five invoice balance boxes are public, unlike the other
        /// controls, so code outside this class can read or set them.
        /// </summary>
        public TextBox txtValor1;
        public TextBox txtValor4;
        public TextBox txtValor3;
        public TextBox txtValor2;
        public TextBox txtValor5;
        public TextBox txtTotalSaldoFactura5;
        public TextBox txtTotalSaldoFactura4;
        public TextBox txtTotalSaldoFactura3;
        public TextBox txtTotalSaldoFactura2;
        public TextBox txtTotalSaldoFactura1;
        /// <summary>
        /// Each of these boxes holds one payment method's amount.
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
        /// Designer-managed container for the components created in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor del formulario IngresarCE.
        /// </summary>
        public IngresarCE()
        {
            // This must run first, because the property settings below and every handler use
            // controls that InitializeComponent creates.
            InitializeComponent();
            MostrarMenu = true;
            MostrarBotonCerrar = false; // Ocultar botón X de la barra de título
            ItemMenuActivo = MenuItemActivo.IngresarComprobanteEgreso;
        }

        /// <summary>
        /// Evento que se ejecuta al cargar el formulario.
        /// Inicializa los combos, establece valores por defecto y carga la información de la EDS.
        /// </summary>
        private void IngresarCE_Load(object sender, EventArgs e)
        {
            // If any step fails, the remaining steps are skipped and the form stays open with only
            // some combos filled; the user sees just the exception message.
            try
            {
                Text = Utilidadess.AgregaVersionTextoBarraTitulo(Text);
                // Index 0 selects the first beneficiary type; assigning it throws if the combo has
                // no items, which would send control to the catch below.
                ddlTipoPagadoA.SelectedIndex = 0;
                // Each loader is given -1 here. The city loader is called again below with the
                // logged-in user's city id, which shows that its argument is an id passed to the
                // loader.
                CargarComboCiudades(-1);
                CargarComboTipoIdentidadOtro();
                CargarComboFacturasCompra1(-1);
                CargarComboFacturasCompra2(-1);
                CargarComboFacturasCompra3(-1);
                CargarComboFacturasCompra4(-1);
                CargarComboFacturasCompra5(-1);
                CargarComboConceptosContables1(-1);
                CargarComboConceptosContables2(-1);
                CargarComboConceptosContables3(-1);
                CargarComboConceptosContables4(-1);
                CargarComboConceptosContables5(-1);
                CargarComboEmpleadosElaboro(-1);
                CargarComboEmpleadosReviso(-1);
                CargarComboEmpleadosAprobo(-1);
                CargarComboEmpleadosContabilizo(-1);
                CargarComboCuentasBancoCheque(-1);
                // Setting Checked raises CheckedChanged only when the value actually changes. The
                // handler is therefore called explicitly for every row, so each row is laid out
                // even when the box already had that value. For example, an unchecked chkItem2 set
                // to false raises no event, and its handler runs only through the direct call.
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
                // The picker is set to today first, and then MaxDate is set to today, so the
                // starting value falls inside the allowed range and no later day can be chosen.
                txtFecha.Text = DateTime.Now.Date.ToShortDateString();
                txtFecha.MaxDate = DateTime.Now.Date; //Que no pueda poner fechas futuras
                // IdEmpresa must be assigned before the next-number query, so that the number
                // comes from the profile company's voucher sequence. The number is shown in
                // txtNumero when the form opens.
                CE objCE = new CE
                {
                    IdEmpresa = VariablesGlobales.IdEmpresaPerfil  // Filtrar por EDS
                };
                txtNumero.Text = objCE.ConsultarCEProximoNum().ToString();
                // The city combo is reloaded with the logged-in user's city id only when that id
                // is not null; otherwise it keeps the result of the earlier -1 load.
                if (VariablesGlobales.IdCiudadCasaLogueado != null)
                {
                    Ciudades objCiudades = new Ciudades();
                    CargarComboCiudades(Convert.ToInt32(VariablesGlobales.IdCiudadCasaLogueado));
                }

                //Poner foco
                ActiveControl = btnBuscarConceptosContables1;

                // Deshabilitar los conceptos contables 2 a 5 para clientes que no son GV o IxveNo
                if (VariablesGlobales.InicialesCliente != Enumeradores.InicialesClientes.GV.ToString() && VariablesGlobales.InicialesCliente != Enumeradores.InicialesClientes.IxveNo.ToString())
                {
                    // Any client other than GV or IxveNo can use only concept row 1. Rows 2 to 5
                    // were already unchecked above, and disabling their check boxes keeps them
                    // that way. With GV, all five boxes stay enabled.
                    this.chkItem2.Enabled = false;
                    this.chkItem3.Enabled = false;
                    this.chkItem4.Enabled = false;
                    this.chkItem5.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                // The message shows only the exception text, without the stack trace.
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Maneja eventos de teclado del formulario.
        /// F12: Calcula el total y guarda el comprobante de egreso.
        /// </summary>
        private void IngresarCE_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // F12 is the only key handled here; every other key is ignored by this method.
                switch (e.KeyCode)
                {
                    case Keys.F12:
                        // The total is recalculated before saving, so the save step reads a
                        // txtTotal that matches the amounts currently entered.
                        CalcularTotal();
                        // The save handler is called directly with a new object as sender, so it
                        // must not depend on which control raised the event. Any exception it lets
                        // escape ends up in the catch below.
                        btnGuardar_Click(new object(), new EventArgs());
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failed calculation or save is reported here, and the form stays open for the
                // user to correct and retry.
                MessageBox.Show("Error: " + ex.Message);
            }
        }
    }
}
