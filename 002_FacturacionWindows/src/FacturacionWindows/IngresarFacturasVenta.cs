/*
 * Drives the sales-invoice entry screen. The constructor builds the controls, hooks the item grid
 * and customer combo events and sets the menu state. The Load handler fills the combos and picks
 * the default customer and payment method. It then either opens an existing invoice for viewing or
 * editing, or prepares a copy of a reused document. After that it decides whether the save-only
 * button is offered, sets up the scale and starts the background agents. Most fields are working
 * state kept for the rest of the partial class.
 */
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        private int? _idAceptadaEnPantalla = null;
        private string _resumenConfirmacionFiscal;

        /// <summary>
        /// Basket-contention state held by the form; stays null until some other part of the class
        /// assigns it.
        /// </summary>
        private FacturacionWindows.Services.CandadoRecuperacionVenta.ContencionCanasta _contencionCanasta;

        private int? _clienteEntradaConservada;
        private int? _resolucionEntradaConservada;

        /// <summary>
        /// Two captured snapshots of the entry screen, one for a pending entry and one for an empty
        /// entry; both are null until assigned.
        /// </summary>
        private IngresarFacturasVenta.CapturaCaja _entradaEnEspera;
        private IngresarFacturasVenta.CapturaCaja _entradaVacia;
        private DataTable _detalleInicialEnEspera;
        private int? _idRaizBorradorOrigen;
        private Services.CandadoRecuperacionVenta.ContencionCanasta _contencionEnEspera;

        private bool _cambioDeCapturaIncompleto;

        private int _clienteEnEspera;
        private int _resolucionEnEspera;
        /// <summary>
        /// Exception-typed reference kept as a field rather than thrown, so a matched sale can be
        /// carried while the form waits.
        /// </summary>
        private FacturacionWindows.Services.CandadoRecuperacionVenta.CoincidenciaVentaException _referenciaEnEspera;
        private bool _balanzaHabilitada = false;
        private bool _silenciarErroresBalanza = false;

        private ModoLecturaBalanza _modoLectura = ModoLecturaBalanza.Inactivo;

        /// <summary>
        /// Holds the last weight value applied; it starts at zero.
        /// </summary>
        private decimal _ultimoPesoAplicado = 0;
        /// <summary>
        /// Starts at DateTime.MinValue, so any elapsed-time check against it sees a very large gap
        /// until a real timestamp is stored.
        /// </summary>
        private DateTime _ultimaActualizacionPeso = DateTime.MinValue;
        /// <summary>
        /// Minimum spacing in milliseconds between weight updates (150 ms).
        /// </summary>
        private const int IntervaloMinimoActualizacionMs = 150;

        private const string TITULO_ESQUEMA_RESERVA_INCOMPLETO = "Facturación electrónica no disponible";
        private const string ESQUEMA_RESERVA_INCOMPLETO = "Bradavel no terminó de actualizarse en esta empresa y por ahora no puede guardar facturas electrónicas ni documentos POS electrónicos";
        /// <summary>
        /// Initial-read and re-read waits are both 1500 ms.
        /// </summary>
        private const int ESPERA_LECTURA_INICIAL_MS = 1500;
        private const int ESPERA_RELECTURA_MS = 1500;

        private string _serieNumeroOriginal = null;
        /// <summary>
        /// When set, Load uses this type instead of the resolution's own type to decide whether the
        /// document is a read-only draft.
        /// </summary>
        private int? _tipoResolucionDocumento = null;
        /// <summary>
        /// The number and insert date below name the draft in the read-only notice. The date stays
        /// at DateTime.MinValue until something sets it.
        /// </summary>
        private string _numeroDocumento = null;
        private DateTime _fechaInsertoDocumento = DateTime.MinValue;
        private bool _copiaSinEdiciones;
        private bool _ajusteAutomaticoDeLinea = false;
        private bool _itemFueraDeLista = false;

        private string _tituloAntesDeCoincidencia;
        private ToolStripButton _nuevaVentaTrasCoincidencia;
        private ToolStripLabel _estadoCoincidencia;

        private bool _soloGuardarSinEnviar = false;
        /// <summary>
        /// Readonly, so the form keeps one save-state object for its whole life and the reference
        /// is never replaced.
        /// </summary>
        private readonly EstadoGuardadoVenta _guardado = new EstadoGuardadoVenta();

        /// <summary>
        /// The two caption texts share the F12 shortcut; the second one omits the sending step.
        /// </summary>
        private const string TEXTO_BOTON_GUARDAR_Y_ENVIAR = "GUARDAR Y ENVIAR A DIAN (F12)";
        private const string TEXTO_BOTON_GUARDAR = "GUARDAR (F12)";

        private ToolStripButton _retomarEntrada;
        /// <summary>
        /// 1440 minutes is 24 hours.
        /// </summary>
        private const int MINUTOS_AVISO_CIERRE_F = 1440;

        /// <summary>
        /// Caps of 5 drafts per review and 25 candidates read; pause lengths are 60 minutes (one
        /// hour) and 10 minutes.
        /// </summary>
        private const int MAXIMO_BORRADORES_POR_REVISION = 5;
        private const int MAXIMO_CANDIDATOS_LEIDOS = 25;
        private const int MINUTOS_PAUSA_EN_DUDA = 60;
        private const int MINUTOS_PAUSA_EN_PROCESO = 10;
        private const string REGISTRO_PANTALLA_SIGUE = "; la pantalla sigue con la siguiente venta (";

        private bool _soloGuardarNumeroLibre = false;
        private bool _continuidadAntesDeEnviar = false;
        private bool _revisionTrasEnviar = false;
        private FacturacionWindows.Models.ResultadoReservaNumero _reservaSinNumero;
        private FacturacionWindows.Services.ValidacionNumeroActualService _validacionNumeroActual;
        private string _notaReservaNumero = "";
        /// <summary>
        /// Static, so the value is shared by every instance of this form and outlives any single
        /// instance.
        /// </summary>
        internal static int? BorradorOrigenDelF8;
        /// <summary>
        /// Load checks this value. When it is non-null and no invoice is being modified, the screen
        /// is treated as a copy of a draft and watched for edits.
        /// </summary>
        private int? _idBorradorOrigen;

        private bool _regla90YaReenviada;
        private string _mensajeProgresoReenvio;

        private System.ComponentModel.IContainer components = null;

        private Panel panel7;
        private TextBox txtTotalBruto;
        private Label label9;
        private TextBox txtTotalAPagar;
        private Label label21;
        private TextBox txtTotalIva;
        private TextBox txtVisaCredito;
        private TextBox txtCuentaUno;
        private Label label23;
        private Label label27;
        private Label label26;
        private Label label28;
        private Panel panel6;
        private Panel panel5;
        private Label label20;
        private TextBox txtIdProductoServicio;
        private Button btnGuardar;
        private Button btnSoloGuardar;
        private Panel panel8;
        private Label label25;
        private TextBox txtCuentaCuatro;
        private TextBox txtCuentaDos;
        private TextBox txtEfectivo;
        private Label label24;
        private Label label10;
        private ComboBox ddlClientes;
        private Label label8;
        private DateTimePicker txtFechaVencimiento;
        private ComboBox ddlFormaPago;
        private DateTimePicker txtFecha;
        private Label label7;
        private Label label6;
        private Label label5;
        private Panel panel2;
        private TextBox txtNumero;
        private Label label4;
        private Label label3;
        private Panel panel1;
        private Label label2;
        private Button btnBuscarCliente;
        private Button btnIngresarCliente;
        private Label label29;
        private TextBox txtObservaciones;
        private TextBox txtFalabellaDebito;
        private Label label30;
        private TextBox txtFalabellaCredito;
        private Label label31;
        private TextBox txtBonosSodexho;
        private Label label32;
        private TextBox txtBonosRegalo;
        private Label label33;
        private TextBox txtCodensaCredito;
        private TextBox txtDaviPlata;
        private Label label34;
        private Label label35;
        private Label label36;
        private Label label37;
        private TextBox txtCuentaCinco;
        private TextBox txtCuentaTres;
        private TextBox txtNequi;
        private Label label38;
        private TextBox txtBonosBigPass;
        private Label label39;
        private TextBox txtDineroDevuelto;
        private Label label41;
        private TextBox txtDineroRecibido;
        private Label label40;
        private Panel panel9;
        private Label label1;
        private Panel panel10;
        private Label label43;
        private TextBox txtNumeroDocumentoIdentidad;
        private TabControl tabsFacturas;
        private TabPage tabItems;
        private TabPage tabCi;
        private DataGridView grvCI;
        private Label lblSaldo;
        private Label label53;
        private Label lblTotalCI;
        private Label label51;
        private Label lblTotalPagar;
        private Label label48;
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
        private DataGridView grvItems;
        private TabPage tabVales;
        private DataGridView grvVales;
        private TextBox txtValorUsadoVale;
        private TextBox txtFechaVale;
        private TextBox txtNumeroVale;
        private Label label56;
        private Label label60;
        private Label label57;
        private TextBox txtFechaVencimientoVale;
        private Label label58;
        private TextBox txtValorVale;
        private Label label59;
        private Button btnGuardarValorUsado;
        private TextBox txtIndexVale;
        private Button btnCancelarGuardarValorUsado;
        private CheckBox chkUsarCheque;
        private ReportViewer rpvApartados;
        private ReportViewer rpvFacturasVenta;
        private DataSetApartado dataSetApartado;
        private FacturacionWindows.DataSetApartadoTableAdapters.ConsultarCIApartadosTableAdapter consultarCIApartadosApartadoTableAdapter;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private FacturacionWindows.DataSetApartadoTableAdapters.ConsultarFacturasVentaReporteTableAdapter consultarFacturasVentaReporteApartadoTableAdapter;
        private FacturacionWindows.DataSetApartadoTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosApartadoTableAdapter;
        private DataSetFacturaVenta dataSetFacturaVenta;
        private FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarCIApartadosTableAdapter consultarCIApartadosTableAdapter;
        private FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarFacturasVentaReporteTableAdapter consultarFacturasVentaReporteTableAdapter;
        private FacturacionWindows.DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosTableAdapter;
        private Label label63;
        private TextBox txtReteIva;
        private Label label62;
        private Label label61;
        private TextBox txtReteIca;
        private TextBox txtReteRenta;
        private Label label66;
        private TextBox txtTotalDescuento;
        public TextBox IdQuavovel_Motos;
        public TextBox hidIdContactoCliente;
        public TextBox lblMotoSeleccionado;
        public TextBox txtContactosClienteSeleccionado;
        public TextBox lblContactosClienteSeleccionado;
        public TextBox txtMotoSeleccionado;
        private Button btnEliminarItem;
        private Button btnAgregarItem;
        private Label label11;
        private Button btnBuscarProductoServicio;
        private Panel panel3;
        private Button btnBuscarListasPrecios;
        private Label label17;
        private Label label16;
        private Label label65;
        private TextBox txtProductoServicio;
        private Label label42;
        private TextBox txtCodigoProductoServicio;
        public TextBox txtPorDescuento;
        private Label label18;
        private Label label12;
        private Label label14;
        private TextBox txtValorNeto;
        private Label label64;
        private TextBox txtValorIva;
        private Label label13;
        public TextBox txtValorDescuento;
        private Label label19;
        private Label label67;
        public TextBox txtValorImpuestoConsumo;
        private Label label15;
        public TextBox txtPorImpuestoConsumo;
        private Label label68;
        private Label label71;
        public TextBox txtCantidad;
        public TextBox txtNumDocumentoRequerido;
        public TextBox txtValUnitario;
        private Label label72;
        private TextBox txtTotalImpuestoConsumo;
        public TextBox txtReferencia;
        public ComboBox ddlTipoItem;
        private TextBox txtBlnCargandoFacturaVenta;
        private Label label73;
        private Label lblTotalItems;
        private Label lblTotalUnidades;
        private Label label76;
        private Button btnHistorialFacturasVentaDetalle;
        private Label label74;
        private TextBox txtImpuestoBolsa;
        private TextBox txtDiasVencimientoCliente;
        public ComboBox ddlResolucion;
        public ComboBox ddlEmpleadoElaboro;
        public TextBox txtIndiceItemMod;
        public TextBox txtAnulado;
        private Label label75;
        public TextBox hidIdListasPreciosCliente;
        public TextBox txtPorIva;
        public Button btnModificarItem;
        private Label label77;
        public TextBox txtValorImpuestoSaludable;
        private Label label44;
        public TextBox txtPorcentajeImpuestoSaludable;
        private Label label45;
        private Label label46;
        public ComboBox ddlIdTipoImpuestoSaludable;
        private Panel panel4;
        private Label label47;
        private TextBox txtTotalImpuestoSaludable;
        private Panel panel13;
        private Label label22;
        public DateTimePicker txtFechaProductoServicio;
        private Button btnCambiarConsumo;
        private Label label69;
        private Panel panel15;
        private TextBox textBox2;
        private NumericTextBox txtTotalNeto;
        private Button btnBalanza;

        /// <summary>
        /// The grid offered for export by the base form is the item grid.
        /// </summary>
        protected override DataGridView GrillaExportable => grvItems;

        public IngresarFacturasVenta()
        {
            InitializeComponent();
            // Handlers are attached after InitializeComponent because the grid and combo exist
            // only after that call. Attaching earlier would throw on null controls.
            grvItems.CellValueChanged += DetalleCeldaCambio;
            grvItems.RowsAdded += DetalleFilasAgregadas;
            grvItems.RowsRemoved += DetalleFilasQuitadas;
            // Any later change of the grid's DataSource, including the empty table bound in Load,
            // runs this handler.
            grvItems.DataSourceChanged += LiberarAceptadaEnPantalla;
            ddlClientes.SelectedValueChanged += ControlCambio;
            MostrarMenu = true;
            MostrarBotonCerrar = false;
            ItemMenuActivo = MenuItemActivo.IngresarFacturaVenta;
            // The tooltip advertises the Ctrl+F12 shortcut for saving without sending.
            ToolTip toolTip = new ToolTip();
            toolTip.SetToolTip(btnSoloGuardar, "Ctrl+F12 - Guarda la factura sin enviar a la DIAN");
        }

        /// <summary>
        /// Starts the automatic pending-documents agent. A failure is logged as a warning instead
        /// of being rethrown, so the form still loads.
        /// </summary>
        private void IniciarRecuperacionPendientesAutomaticos()
        {
            try
            {
                FacturacionWindows.Services.AgentePendientesAutomaticos.Iniciar();
            }
            catch (Exception ex)
            {
                // Only the exception type name is written, not its message or stack.
                FacturacionWindows.Utilidades.LogBradavel.Escribir("WARN", "Inicio de pendientes automáticos: " + ex.GetType().Name);
            }
        }

        /// <summary>
        /// The whole body runs in one try block. The first exception shows its message in a message
        /// box, and every later step is skipped, including the scale setup and the background
        /// agents.
        /// </summary>
        private void IngresarFacturaVenta_Load(object sender, EventArgs e)
        {
            try
            {
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
                // The resolution combo must be filled first, because several checks below read
                // ddlResolucion.SelectedValue.
                CargarComboResoluciones();
                CargarComboEmpleadoElaboro();

                //Cargar tipos de impuesto saludable
                CargarComboTiposImpuestoSaludable();

                // The three retention boxes are editable only when the global flag is exactly
                // true; otherwise they are read-only.
                if (VariablesGlobales.EditarRetenciones == true)
                {
                    txtReteIca.ReadOnly = false;
                    txtReteIva.ReadOnly = false;
                    txtReteRenta.ReadOnly = false;
                }
                else
                {
                    txtReteIca.ReadOnly = true;
                    txtReteIva.ReadOnly = true;
                    txtReteRenta.ReadOnly = true;
                }

                CargarClientePorDefecto();

                // The global value is one-based and the combo index is zero-based, so a value of 2
                // selects index 1. A null value makes .Value throw, which the outer catch reports.
                ddlFormaPago.SelectedIndex = VariablesGlobales.FormaPago.Value - 1;

                VariablesGlobales.FacturasVentaDetalle = null;
                // Clears the global detail and binds an empty table, so the grid always starts
                // with no rows whatever was loaded before.
                grvItems.DataSource = new System.Data.DataTable();

                FormatearGrillaVales();

                if (VariablesGlobales.OriBuscarFacturaVenta == true)
                {
                    // Opened from the invoice search without a document to reuse, so only the back
                    // option of the menu is shown.
                    if (VariablesGlobales.IdFacturasVentaReutilizar == null)
                    {
                        MostrarSoloMenuVolver();
                    }

                    if (VariablesGlobales.IdFacturasVentaModificar != null)
                    {
                        // The invoice is loaded before its CI grid is filled for the same id.
                        CargarFacturaVenta();
                        CargarGrillaCI(VariablesGlobales.IdFacturasVentaModificar.Value);

                        // Only the ObmeNia client keeps the customer editable on an existing
                        // invoice; for every other client the customer fields are locked.
                        if (VariablesGlobales.InicialesCliente != Enumeradores.InicialesClientes.ObmeNia.ToString())
                        {
                            txtNumeroDocumentoIdentidad.Enabled = false;
                            ddlClientes.Enabled = false;
                            btnBuscarCliente.Enabled = false;
                            btnIngresarCliente.Enabled = false;
                        }

                        // Header, CI and voucher tabs, and every payment field are locked. The
                        // gift-bonus box is made read-only instead of disabled.
                        ddlResolucion.Enabled = false;
                        txtNumero.Enabled = false;
                        txtFecha.Enabled = false;
                        ddlFormaPago.Enabled = false;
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
                        txtBonosRegalo.ReadOnly = true;
                        chkUsarCheque.Enabled = false;

                        // Compares only the text before the first dot of the payment-method
                        // caption with the numeric credit value. For example, a caption "3.X"
                        // compares "3".
                        if (ddlFormaPago.Text.Split('.')[0] == Convert.ToInt32(Enumeradores.FormasPago.Credito).ToString())
                            txtDineroRecibido.Enabled = false;

                        txtImpuestoBolsa.Enabled = false;

                        // Reads the selected resolution's row. A missing row makes Rows[0] throw,
                        // which the outer catch reports.
                        Logica.ResolucionesFacturasVenta oResolucionesFacturasVenta;
                        oResolucionesFacturasVenta = new Logica.ResolucionesFacturasVenta();
                        oResolucionesFacturasVenta.Id = Convert.ToInt32(ddlResolucion.SelectedValue);
                        oResolucionesFacturasVenta.ConsultarResolucionesFacturaVenta(VariablesGlobales.Propietario);
                        // El F10 manda el tipo leído del borrador. Sin origen, el de la resolución.
                        int tipoVigente = _tipoResolucionDocumento ?? Convert.ToInt32(oResolucionesFacturasVenta.DT.Rows[0]["Tipo"]);

                        // The draft check comes first, so a draft hides both save buttons and
                        // shows the notice without the later branches being tested. The later
                        // branches read the resolution's own type. Convert.ToBoolean throws on
                        // annulment text that is not a boolean.
                        if (tipoVigente == Convert.ToInt32(Enumeradores.TiposResolucion.Borrador))
                        {
                            btnGuardar.Visible = false;
                            btnSoloGuardar.Visible = false;
                            MostrarAvisoBorradorSoloLectura(VariablesGlobales.IdFacturasVentaModificar.Value);
                        }

                        else if (Convert.ToBoolean(this.txtAnulado.Text) == true ||
                             Convert.ToInt32(oResolucionesFacturasVenta.DT.Rows[0]["Tipo"]) == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica) ||
                             Convert.ToInt32(oResolucionesFacturasVenta.DT.Rows[0]["Tipo"]) == Convert.ToInt32(Enumeradores.TiposResolucion.POS))
                        {
                            FacturacionWindows.Formularios.FrmMensaje.Informacion(this, "Este documento está anulado o es electrónico: se puede ver, pero no modificar.", "Ver documento");
                            btnGuardar.Visible = false;
                            btnSoloGuardar.Visible = false;
                        }

                        else if (VariablesGlobales.ReenviarFE == Convert.ToInt32(Enumeradores.ReenviarFE.NO) &&
                                 Convert.ToInt32(oResolucionesFacturasVenta.DT.Rows[0]["Tipo"]) != Convert.ToInt32(Enumeradores.TiposResolucion.Cotizacion) && // Para las cotizaciones siempre si los deja actualizar
                                 (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) ||
                                 VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO)))
                        {
                            btnGuardar.Visible = false;
                            btnSoloGuardar.Visible = false;
                        }
                    }

                    else
                    {
                        if (VariablesGlobales.IdFacturasVentaReutilizar != null)
                        {
                            // The copy is prepared before CargarFacturaVenta loads the reused
                            // document into the screen.
                            PrepararCopiaDeBorrador(Convert.ToInt32(VariablesGlobales.IdFacturasVentaReutilizar));
                            CargarFacturaVenta();
                        }
                    }
                }

                //Se cambia el tipo de cantidad a producto
                Utilidadess.DeshabilitarTipoAgregarProducto(VariablesGlobales.IdTipoAgregarProducto.Value, txtCantidad, txtValUnitario, txtPorDescuento, txtValorDescuento, txtPorIva, btnModificarItem);
                // Selects Producto using its enum value minus one as the index.
                ddlTipoItem.SelectedIndex = Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto) - 1;

                ColocarFocoBusquedaInicial();

                // Runs after the Producto selection above, so any item type it selects takes
                // precedence.
                Utilidadess.AsignarTipoItemFacturaVentaDefecto(ddlTipoItem);

                //Activar "formas de pago" sobre cotizaciones y hacer que la forma de pago del cliente no pueda ser cambiado sobre cotizaciones
                if (Convert.ToInt32(ddlResolucion.SelectedValue) == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Cotizaciones))
                {
                    // On quotations the payment method is fixed at index 1 and cannot be changed.
                    ddlFormaPago.SelectedIndex = 1;
                    ddlFormaPago.Enabled = false;
                }

                // The save-only button appears only when every check passes: a new document, the
                // 2026 updates present, save-only allowed, and the resolution electronic or POS.
                // Each earlier failing check hides and disables it.
                if (VariablesGlobales.IdFacturasVentaModificar != null)
                {
                    btnSoloGuardar.Visible = false;
                    btnSoloGuardar.Enabled = false;
                }
                else if (VariablesGlobales.TieneActualizaciones2026 == false)
                {
                    btnSoloGuardar.Visible = false;
                    btnSoloGuardar.Enabled = false;
                }
                else if (VariablesGlobales.PermitirSoloGuardar == false)
                {
                    btnSoloGuardar.Visible = false;
                    btnSoloGuardar.Enabled = false;
                }
                else
                {
                    Logica.ResolucionesFacturasVenta oResolucionesFacturasVenta;
                    oResolucionesFacturasVenta = new Logica.ResolucionesFacturasVenta();
                    oResolucionesFacturasVenta.Id = Convert.ToInt32(ddlResolucion.SelectedValue);
                    oResolucionesFacturasVenta.ConsultarResolucionesFacturaVenta(VariablesGlobales.Propietario);

                    // "Guardar sin enviar" solo se ofrece para numeración electrónica o POS.
                    int tipoResolucion = Convert.ToInt32(oResolucionesFacturasVenta.DT.Rows[0]["Tipo"]);
                    // For example, a resolution of type Cotizacion leaves the button hidden and
                    // disabled.
                    bool soloLibre = tipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Electronica)
                        || tipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.POS);
                    btnSoloGuardar.Visible = soloLibre;
                    btnSoloGuardar.Enabled = soloLibre;
                }

                InicializarBalanza();

                // Iniciar verificación periódica de actualizaciones en segundo plano.
                FacturacionWindows.Services.VersionCheckTimer.Iniciar(this);
                IniciarRecuperacionPendientesAutomaticos();
                FacturacionWindows.PortalSync.AgentePortalSync.Iniciar();
                FacturacionWindows.Services.ResolucionFacturaVentaService.IniciarPisoBorradorDeCaja();

                // A new document built from a draft copy gets its edit watcher attached, and the
                // copy is then marked unedited as the last step of loading.
                if (_idBorradorOrigen != null && VariablesGlobales.IdFacturasVentaModificar == null)
                {
                    VigilarEdicionDeCopia(this);
                    _copiaSinEdiciones = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the technical detail for a draft opened read-only. The detail holds an id line,
        /// then the number's state and reserved number when they can be read. The information
        /// dialog is shown in every case, with the technical detail expanded.
        /// </summary>
        private void MostrarAvisoBorradorSoloLectura(int idFactura)
        {
            var detalle = new System.Collections.Generic.List<string>();
            detalle.Add(FacturacionWindows.Utilidades.TextosConfirmacionNumero.LineaIdFila(idFactura));

            try
            {
                // The repository is built with all four constructor arguments null and used only
                // to read the reservation state.
                Repositories.SqlServerFacturaVentaBorradorRepository repositorio =
                    new Repositories.SqlServerFacturaVentaBorradorRepository((System.Data.SqlClient.SqlConnection)null, (string)null, (DateTime?)null, (DateTime?)null);
                ReservaFacturaVenta estado = repositorio.ObtenerEstadoReserva(idFactura);
                if (estado != null)
                {
                    // A null, empty or blank state is shown as "sin estado (NULL)". Any other
                    // state goes through EstadoReservaFactura.Describir.
                    detalle.Add("Estado del número: " + (string.IsNullOrWhiteSpace(estado.EstadoNumeroReservado)
                        ? "sin estado (NULL)"
                        : EstadoReservaFactura.Describir(estado.EstadoNumeroReservado)));
                    if (estado.NumeroReservado != null)
                    {
                        int idResolucionReserva;
                        // The load correlative is trimmed and parsed as a resolution id. A null
                        // value becomes an empty string, so parsing fails and the id stays 0. The
                        // readable flag is passed along with the id.
                        bool resolucionReservaLegible = int.TryParse((estado.CorrelativoUnicoCarga ?? "").Trim(), out idResolucionReserva);
                        string prefijoReserva = BuscarFacturasVenta.PrefijoDeLaNumeracion(idResolucionReserva, resolucionReservaLegible);
                        // The number is formatted with the invariant culture and appended to the
                        // prefix. For example, prefix "X" and number 1234 give "X1234".
                        detalle.Add("Número reservado: " + prefijoReserva + estado.NumeroReservado.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }
            catch (Exception exEstado)
            {
                // A read failure adds its message to the detail instead of aborting, so the notice
                // is still shown. The log line keeps the full exception.
                detalle.Add("No se pudo leer el estado del número: " + exEstado.Message);
                FacturacionWindows.Utilidades.LogBradavel.Escribir("WARN", "F10 sobre un borrador: no se pudo leer el estado del número de la fila Id " + idFactura + ": " + exEstado);
            }

            // The message names the draft by the number and insert date that were loaded into the
            // form's fields.
            FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                .ConTitulo("Ver documento")
                .ConMensaje("El borrador " + FacturacionWindows.Utilidades.TextosConfirmacionNumero.NombrarBorrador(_numeroDocumento, _fechaInsertoDocumento) + " se puede ver, pero no modificar.")
                .ComoInformacion()
                .ConDetalleTecnico(string.Join(Environment.NewLine, detalle))
                .MostrandoDetalleTecnico());
        }

    }
}
