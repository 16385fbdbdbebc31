/*
 * Builds the invoice search screen and, each time it opens, puts back the filters used last time.
 * The constructor picks the window mode from VariablesGlobales.Ori: with Ori null the form shows
 * the main menu, otherwise it shows a close button and acts as a lookup. The Load handler runs in
 * a fixed order: fill the filter lists, restore the saved BFV* values into them, and apply
 * lookup-mode limits. It then runs the search when VariablesGlobales.FacturasVenta is set, and
 * last applies per-setup, per-role hiding. Any exception stops the remaining steps and is reported
 * in one error dialog.
 */
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        #region Inicialización

        private Font _fuenteVencimientoMora;
        private FacturacionWindows.Models.AvisoPosterior _avisoCorreoF6;

        /// <summary>
        /// Returns the results grid to FormBase through this override, so FormBase works on
        /// grvFacturasVenta without knowing the designer field.
        /// </summary>
        protected override DataGridView GrillaExportable { get { return grvFacturasVenta; } }

        private Label label1;
        private DataGridView grvFacturasVenta;
        private Button btnBuscarFacturasVenta;
        private Label label7;
        private Label label9;
        private Label label11;
        private Label lblTotalFacturas;
        private Label lblTotalAbonos;
        private Label lblTotalSaldos;
        private Button btnImprimirFactura;
        private Microsoft.Reporting.WinForms.ReportViewer rpvFacturaVenta;
        private Microsoft.Reporting.WinForms.ReportViewer rpvApartado;
        private Button btnFacturarApartado;
        /// <summary>
        /// The invoice, apartado and quote data sets each have their own table adapters, and those
        /// share query names. The field names therefore carry a suffix (Apartado, Cotizacion) to
        /// tell the three sets apart.
        /// </summary>
        private DataSetFacturaVenta dataSetFacturaVenta;
        private DataSetFacturaVentaTableAdapters.ConsultarFacturasVentaReporteTableAdapter consultarFacturasVentaReporteTableAdapter;
        private DataSetFacturaVentaTableAdapters.ConsultarCIApartadosTableAdapter consultarCIApartadosTableAdapter;
        private DataSetFacturaVentaTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosTableAdapter;
        private DataSetApartado dataSetApartado;
        private DataSetApartadoTableAdapters.ConsultarFacturasVentaReporteTableAdapter consultarFacturasVentaReporteApartadoTableAdapter;
        private DataSetApartadoTableAdapters.ConsultarCIApartadosTableAdapter consultarCIApartadosApartadoTableAdapter;
        private DataSetApartadoTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosApartadoTableAdapter;
        private GroupBox groupBox1;
        private ComboBox ddlEmpleadoElaboro;
        private Label label10;
        private ComboBox ddlFormaPago;
        private Label label6;
        private ComboBox ddlEstadoDian;
        private Label lblEstadoDian;
        private CheckBox chkVerCuentas;
        private DateTimePicker txtFechaFinal;
        private Label label3;
        private DateTimePicker txtFechaInicial;
        private Label label2;
        private TextBox txtNumero;
        private Label label12;
        private GroupBox groupBox2;
        private ComboBox ddlClientes;
        private Button btnBuscarCliente;
        private Label label8;
        private Label lblTotalNotasDebito;
        private Label label14;
        private Label lblTotalNotasCredito;
        private Label label16;
        private Label lblTotalNeto;
        private Label label17;
        private Label lblTotalReembolsos;
        private Label label18;
        private TextBox txtTotalFinal;
        private Label label19;
        private TextBox txtTotalInicial;
        private Label label13;
        private Label label21;
        private Label label20;
        private Label label22;
        private Button btnBorrarCliente;
        private Button btnModificarFactura;
        private DataSetCotizacion dataSetCotizacion;
        private DataSetCotizacionTableAdapters.ConsultarFacturasVentaReporteTableAdapter consultarFacturasVentaReporteCotizacionTableAdapter;
        private DataSetCotizacionTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosCotizacionTableAdapter;
        private Microsoft.Reporting.WinForms.ReportViewer rpvCotizacion;
        private Button btnLimpiarResoluciones;
        private Button btnTodasResoluciones;
        private ListBox lsbResoluciones;
        private GroupBox groupBox3;
        private Button btnAnular;
        private Button btnReutilizar;
        private Label lblRegistros;
        private Label label24;
        private Button btnEnviarADian;
        private Button btnReenviarFE;

        private const int SEGUNDOS_MAXIMOS_ENVIO_F6 = 270;
        private Label avisoRevisionVenta;
        private int altoNormalDeLaGrilla;
        private bool mostrandoEstadoVenta;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Only the window mode, tooltip and paint style are set up here. Filter values and
        /// visibility rules wait for the Load handler, because they need the combo boxes and list
        /// filled first.
        /// </summary>
        public BuscarFacturasVenta()
        {
            InitializeComponent();
            this.ItemMenuActivo = MenuItemActivo.BuscarFacturasVenta;
            // The two flags are set from the same test, so exactly one of them is true: a null Ori
            // means menu mode, and any non-null Ori means lookup mode with a close button.
            this.MostrarMenu = (VariablesGlobales.Ori == null);
            this.MostrarBotonCerrar = (VariablesGlobales.Ori != null);

            System.Windows.Forms.ToolTip ToolTip1 = new ToolTip();
            // The tooltip object is local and not kept in a field. It stays tied to btnReenviarFE
            // after the constructor returns.
            ToolTip1.SetToolTip(this.btnReenviarFE, "Reenviar Factura Electrónica o POS Electrónico aceptado por la DIAN");

            // Evita el "parpadeo" de los componentes
            this.DoubleBuffered = true;
            // AllPaintingInWmPaint skips the separate background erase, and UserPaint leaves
            // painting to the control, so each repaint happens in one buffered pass. UpdateStyles
            // applies the new style bits to the window that already exists.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            UpdateStyles();
        }

        /// <summary>
        /// The steps run in order because each one depends on the state left by the one before it.
        /// A later step can override an earlier one; for example, lookup mode resets the DIAN state
        /// combo after the saved filter has been skipped.
        /// </summary>
        public void BuscarFacturasVenta_Load(object sender, EventArgs e)
        {
            try
            {
                // The helper's return value replaces the title, so the title read from the
                // designer is the base text that gets the version added.
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);

                // Focus starts in the number box, the field most likely to be typed first.
                this.ActiveControl = txtNumero;

                // All lists load before any saved selection is restored. Setting SelectedValue or
                // SetSelected on an empty list would select nothing or, for the list box, throw.
                CargarComboEmpleadoElaboro();
                CargarComboFormasPago();
                CargarComboEstadoDian();
                CargarListBoxResoluciones();
                // The client combo is loaded here with -1. When a saved client exists it is loaded
                // again further down with that id, so in that case it is filled twice.
                CargarComboClientes(-1);

                // Each BFV* global that is null leaves its control at the designer default, so a
                // first visit shows an empty filter.
                if (VariablesGlobales.BFVNumero != null)
                {
                    txtNumero.Text = VariablesGlobales.BFVNumero;
                }
                if (VariablesGlobales.BFVFechaInicial != null)
                {
                    // A value that Convert.ToDateTime cannot turn into a date throws here, which
                    // skips every later step and goes to the error dialog. Setting Checked marks
                    // the date bound as in use, not just displayed.
                    txtFechaInicial.Value = Convert.ToDateTime(VariablesGlobales.BFVFechaInicial);
                    txtFechaInicial.Checked = true;
                }
                if (VariablesGlobales.BFVFechaFinal != null)
                {
                    txtFechaFinal.Value = Convert.ToDateTime(VariablesGlobales.BFVFechaFinal);
                    txtFechaFinal.Checked = true;
                }
                if (VariablesGlobales.BFVIdFormaPago != null)
                {
                    // BFVIdFormaPago is an int?, so the boxed number is converted to int before it
                    // is matched against the payment form items.
                    ddlFormaPago.SelectedValue = Convert.ToInt32(VariablesGlobales.BFVIdFormaPago);
                }
                if (VariablesGlobales.BFVIdCliente != null)
                {
                    // The saved client is handled by reloading the combo with its id rather than
                    // by setting SelectedValue, so the loader decides how that client gets
                    // selected.
                    CargarComboClientes(VariablesGlobales.BFVIdCliente.Value);
                }
                if (VariablesGlobales.BFVIdEmpleadoElaboro != null)
                {
                    // Here the stored employee id is turned into text before it is matched, unlike
                    // the payment form id, which is matched as an int.
                    ddlEmpleadoElaboro.SelectedValue = VariablesGlobales.BFVIdEmpleadoElaboro.ToString();
                }
                if (VariablesGlobales.BFVSICResoluciones != null)
                {
                    // BFVSICResoluciones holds item positions in lsbResoluciones. Each stored
                    // position is selected again, and one that is now past the end of the list
                    // throws ArgumentOutOfRangeException, which ends the load in the catch.
                    for (int i = 0; i < VariablesGlobales.BFVSICResoluciones.Count; i++)
                    {
                        lsbResoluciones.SetSelected(VariablesGlobales.BFVSICResoluciones[i], true);
                    }
                }
                if (VariablesGlobales.BFVTotalInicial != null)
                {
                    txtTotalInicial.Text = VariablesGlobales.BFVTotalInicial.ToString();
                }
                if (VariablesGlobales.BFVTotalFinal != null)
                {
                    txtTotalFinal.Text = VariablesGlobales.BFVTotalFinal.ToString();
                }
                // The saved DIAN state maps true to 1 and false to 0. It is used only outside
                // lookup mode, because lookup mode sets the combo to -1 a few lines below.
                if (VariablesGlobales.BFVEstadoDian != null && VariablesGlobales.Ori == null)
                {
                    if ((bool)VariablesGlobales.BFVEstadoDian)
                    {
                        ddlEstadoDian.SelectedValue = 1;
                    }
                    else
                    {
                        ddlEstadoDian.SelectedValue = 0;
                    }
                }
                // Unlike the other filters, the account-view option has no null case and is always
                // copied.
                chkVerCuentas.Checked = VariablesGlobales.BFVVerCuentas;
                if (VariablesGlobales.Ori != null)
                {
                    // In lookup mode every button that changes, prints, cancels, reuses or resends
                    // an invoice is hidden. Later per-setup rules only hide controls, so none of
                    // these come back.
                    this.btnFacturarApartado.Visible = false;
                    this.btnModificarFactura.Visible = false;
                    this.btnImprimirFactura.Visible = false;
                    this.btnAnular.Visible = false;
                    this.btnReutilizar.Visible = false;
                    this.btnReenviarFE.Visible = false;
                    // Lookup mode always resets the DIAN state filter to -1, whatever was saved.
                    ddlEstadoDian.SelectedValue = -1;

                    // For these five Ori values the payment form is locked at 2, so both the user
                    // and the restored BFVIdFormaPago are overridden.
                    if (VariablesGlobales.Ori == "ici-1" || VariablesGlobales.Ori == "ici-2" || VariablesGlobales.Ori == "ici-3" || VariablesGlobales.Ori == "ici-4" || VariablesGlobales.Ori == "ici-5")
                    {
                        this.ddlFormaPago.Enabled = false;
                        this.ddlFormaPago.SelectedValue = 2;
                    }
                }

                if (VariablesGlobales.FacturasVenta != null)
                {
                    // The saved payment form id is kept before the search runs. When the combo is
                    // locked, it is written back afterwards, so the stored filter keeps the value
                    // from before the locked value 2 was searched.
                    int? idFormaPago = VariablesGlobales.BFVIdFormaPago;
                    // The search handler is called directly with a new sender, and only when
                    // VariablesGlobales.FacturasVenta is not null. It therefore searches with the
                    // filters restored above.
                    btnBuscar_Click(new Object(), new EventArgs());
                    // ddlFormaPago.Enabled is false at this point only when one of the five Ori
                    // values above locked it.
                    if (ddlFormaPago.Enabled == false) VariablesGlobales.BFVIdFormaPago = idFormaPago;
                }

                // Only the first setup whose initials match is applied. Most branches act only for
                // the VENDEDOR and VENDEDOR_EXTERNO roles. The Branerio and CylaRa setups hide
                // btnModificarFactura for every role. In the JallaRio, MelvaNo, RalraNex and
                // CyteRex setups, sellers cannot see the totals. This step runs after the
                // lookup-mode step, so it can hide more buttons but never shows one again.
                if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.PeltaVo.ToString())
                {
                    // The role test accepts only the two seller profiles, compared as ints. Any
                    // other profile keeps every control that earlier steps left visible.
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnModificarFactura.Visible = false;
                        this.btnAnular.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.CybeVan.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnModificarFactura.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.Branerio.ToString())
                {
                    // This hide runs before the role test, so no profile can modify invoices in
                    // this setup; only cancelling depends on the role.
                    this.btnModificarFactura.Visible = false;

                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnAnular.Visible = false;
                    }

                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.JallaRio.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        // Hiding all seven total labels leaves the grid and its rows visible, so
                        // sellers can still see individual invoices.
                        this.lblTotalFacturas.Visible = false;
                        this.lblTotalNotasDebito.Visible = false;
                        this.lblTotalNotasCredito.Visible = false;
                        this.lblTotalNeto.Visible = false;
                        this.lblTotalAbonos.Visible = false;
                        this.lblTotalReembolsos.Visible = false;
                        this.lblTotalSaldos.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.CyteVan.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnModificarFactura.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.Exito.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnAnular.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.SolraVex.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnModificarFactura.Visible = false;
                        this.btnAnular.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.ZaltaNixCartago.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnModificarFactura.Visible = false;
                        this.btnAnular.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.ZaltaNixChinchina.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnModificarFactura.Visible = false;
                        this.btnAnular.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.ZentaRioPereiraCentro.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnModificarFactura.Visible = false;
                        this.btnAnular.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.ZaltaNixManizales.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnModificarFactura.Visible = false;
                        this.btnAnular.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.ZaltaNixCuba.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnModificarFactura.Visible = false;
                        this.btnAnular.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.QuabeTia.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnAnular.Visible = false;
                        this.btnModificarFactura.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.Diosa.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnAnular.Visible = false;
                        this.btnModificarFactura.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.TalriVik.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnAnular.Visible = false;
                        this.btnModificarFactura.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.TortaRel.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnModificarFactura.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.MelvaNo.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.lblTotalFacturas.Visible = false;
                        this.lblTotalNotasDebito.Visible = false;
                        this.lblTotalNotasCredito.Visible = false;
                        this.lblTotalNeto.Visible = false;
                        this.lblTotalAbonos.Visible = false;
                        this.lblTotalReembolsos.Visible = false;
                        this.lblTotalSaldos.Visible = false;

                        // This branch is the only one that hides both the totals and the cancel
                        // and modify buttons for sellers.
                        this.btnAnular.Visible = false;
                        this.btnModificarFactura.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.QualaVan.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.btnModificarFactura.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.CylaRa.ToString())
                {
                    // There is no role test here, so every profile loses the modify button.
                    this.btnModificarFactura.Visible = false;
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.RalraNex.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.lblTotalFacturas.Visible = false;
                        this.lblTotalNotasDebito.Visible = false;
                        this.lblTotalNotasCredito.Visible = false;
                        this.lblTotalNeto.Visible = false;
                        this.lblTotalAbonos.Visible = false;
                        this.lblTotalReembolsos.Visible = false;
                        this.lblTotalSaldos.Visible = false;
                    }
                }
                else if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.CyteRex.ToString())
                {
                    if (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR) || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO))
                    {
                        this.lblTotalFacturas.Visible = false;
                        this.lblTotalNotasDebito.Visible = false;
                        this.lblTotalNotasCredito.Visible = false;
                        this.lblTotalNeto.Visible = false;
                        this.lblTotalAbonos.Visible = false;
                        this.lblTotalReembolsos.Visible = false;
                        this.lblTotalSaldos.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above ends up here. The dialog shows the full exception
                // text as technical detail, and whatever step failed, the controls keep the state
                // they had reached.
                FacturacionWindows.Formularios.FrmMensaje.Mostrar(this, FacturacionWindows.Formularios.MensajeConfig.Crear()
                    .ConTitulo("Buscar Facturas de Venta")
                    .ConMensaje("Ocurrió un error al cargar la búsqueda de Facturas de Venta.")
                    .ComoError()
                    .ConDetalleTecnico(ex.ToString())
                    .MostrandoDetalleTecnico());
            }
        }
        #endregion
    }
}
