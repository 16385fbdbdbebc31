/*
 * Builds a sales-report window: the user picks a report type, a numbering group, a DIAN status, a
 * client and dates. The form then fetches a result table from ReportesVentasService, shows it in a
 * grid and can summarize it as a bar chart. Choosing a report type applies suggested numbering and
 * status filters. Changing the numbering group updates _tiposResolucionActual and reloads the
 * client list, and the next query uses that same array. GenerarReporte (the button or F5) checks
 * the filters, dispatches on the report type, binds the returned table and formats its columns by
 * name. The chart is built only from the table already bound to the grid, so it needs a successful
 * query and is redrawn after each query that returns rows while "Ver Gráfica" is checked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using KeyEventHandler = System.Windows.Forms.KeyEventHandler;
using FacturacionWindows.Formularios;
using FacturacionWindows.Services;

namespace FacturacionWindows
{
    /// <summary>
    /// Form for the sales reports; all state lives in the combos, the date pickers, the bound grid
    /// and the fields below.
    /// </summary>
    public class FrmReportesVentas : FormBase
    {
        #region Campos
        /// <summary>
        /// Source of every query this form runs: the client list and the five report types.
        /// </summary>
        private readonly ReportesVentasService _reportesService;
        /// <summary>
        /// Chart control created once in ConfigurarGrafica and reused; each drawing clears and
        /// rebuilds its series, areas, titles and legends.
        /// </summary>
        private Chart _chart;
        /// <summary>
        /// Numbering group currently chosen in cboTipoNumeracion. It is set in ConfigurarFormulario
        /// and whenever that combo's selection changes, and GenerarReporte passes it unchanged to
        /// the service.
        /// </summary>
        private int[] _tiposResolucionActual;
        /// <summary>
        /// Component container checked in Dispose; nothing in this form assigns it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Dark green used for the chart title and for the sales-by-period and top-items bars.
        /// </summary>
        private static readonly Color ColorBradavelVerde = Color.FromArgb(18, 67, 25);
        /// <summary>
        /// Lighter green used only for the Exógena clients chart.
        /// </summary>
        private static readonly Color ColorBradavelVerdeClaro = Color.FromArgb(117, 175, 109);
        /// <summary>
        /// Red used for credit notes, receivables and the chart error title.
        /// </summary>
        private static readonly Color ColorRojo = Color.FromArgb(192, 57, 43);
        #endregion

        #region Componentes - Encabezado
        private Panel pnlEncabezado;
        private Label lblTitulo;
        #endregion

        #region Componentes - Filtros
        private Panel pnlFiltros;
        private TableLayoutPanel tlpFila2;
        private FlowLayoutPanel flpFiltros;
        private FlowLayoutPanel grpReporte;
        private Label lblTipoReporte;
        private ComboBox cboTipoReporte;
        private FlowLayoutPanel grpNumeracion;
        private Label lblNumeracion;
        private ComboBox cboTipoNumeracion;
        private FlowLayoutPanel grpEstadoDian;
        private Label lblEstadoDian;
        private ComboBox cboEstadoDian;
        private FlowLayoutPanel grpDesde;
        private Label lblFechaDesde;
        private DateTimePicker dtpFechaDesde;
        private FlowLayoutPanel grpHasta;
        private Label lblFechaHasta;
        private DateTimePicker dtpFechaHasta;
        private Panel pnlAcciones;
        private Button btnGenerar;
        private CheckBox chkVerGrafica;
        private Panel pnlCliente;
        private Label lblCliente;
        private ComboBox cboCliente;
        #endregion

        #region Componentes - Grid y Gráfica
        private SplitContainer splitContainer;
        private DataGridView dgvDatos;
        private Panel pnlGrafica;
        #endregion

        #region Componentes - Botones y Status
        private Panel pnlBotones;
        private Label lblContadorRegistros;
        #endregion

        /// <summary>
        /// Grilla principal de resultados del reporte — dataset al que apunta el botón
        /// Exportar de <see cref="FormBase"/>.
        /// </summary>
        protected override DataGridView GrillaExportable => dgvDatos;

        #region Constructor
        public FrmReportesVentas()
        {
            // Must run first: everything after it reads or wires the controls it creates.
            this.InitializeComponent();
            // Lleva mnuGeneral al final del orden de Controls para que se acople arriba del encabezado.
            if (this.mnuGeneral != null)
                this.Controls.SetChildIndex(this.mnuGeneral, this.Controls.Count - 1);
            // Reportes de Ventas muestra el menú y el botón de cerrar.
            this.MostrarMenu = true;
            this.MostrarBotonCerrar = true;
            this.ItemMenuActivo = MenuItemActivo.ReportesVentas;
            this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
            // Created before ConfigurarFormulario, which calls CargarClientes and therefore the
            // service.
            _reportesService = new ReportesVentasService();
            ConfigurarFormulario();
            // Runs after ConfigurarFormulario. No chart is drawn during construction, because the
            // chart checkbox starts unchecked.
            ConfigurarGrafica();
        }
        #endregion

        #region Métodos de Configuración
        /// <summary>
        /// Fills the combos, sets default dates and styles, and loads the first client list. Each
        /// combo gets its default selection before its SelectedIndexChanged handler is attached, so
        /// setup does not trigger reloads. The needed steps (client load, filter state) are then
        /// run explicitly at the end.
        /// </summary>
        private void ConfigurarFormulario()
        {
            // Tipos de reporte
            cboTipoReporte.Items.Clear();
            cboTipoReporte.Items.Add(new ComboItem("Facturas de Venta", TipoReporteVentas.FacturasDeVenta));
            cboTipoReporte.Items.Add(new ComboItem("Ventas por Ítem", TipoReporteVentas.VentasPorItem));
            cboTipoReporte.Items.Add(new ComboItem("Notas Crédito", TipoReporteVentas.NotasCredito));
            cboTipoReporte.Items.Add(new ComboItem("Exógena Clientes", TipoReporteVentas.ExogenaClientes));
            cboTipoReporte.Items.Add(new ComboItem("Cuentas por Cobrar", TipoReporteVentas.CuentasPorCobrar));
            cboTipoReporte.SelectedIndex = 0;
            cboTipoReporte.SelectedIndexChanged += CboTipoReporte_SelectedIndexChanged;
            
            // Cargar opciones de numeración
            CargarTiposNumeracion();
            CargarEstadosDian();
            
            // Fechas por defecto
            dtpFechaDesde.Value = new DateTime(DateTime.Today.Year, 1, 1);
            // The default range runs from January 1 of the current year to today; the receivables
            // report replaces Desde with today in AlternarFiltros.
            dtpFechaHasta.Value = DateTime.Today;
            
            // Estilo de los controles
            BradavelTheme.StylePrimaryLegal(btnGenerar);
            BradavelTheme.WireLegalFocusTint(cboTipoReporte);
            BradavelTheme.WireLegalFocusTint(cboTipoNumeracion);
            BradavelTheme.WireLegalFocusTint(cboEstadoDian);
            BradavelTheme.WireLegalFocusTint(cboCliente);
            
            // Gráfica - iniciar oculta
            splitContainer.Panel2Collapsed = true;
            // The grid-only layout stays until the user checks "Ver Gráfica".
            chkVerGrafica.CheckedChanged += ChkVerGrafica_CheckedChanged;
            
            // Cargar clientes inicial
            _tiposResolucionActual = ObtenerTiposSeleccionados();
            // The first client load uses the default numbering group ("POS + Electrónica"),
            // because the numbering handler was not attached when that default was set.
            CargarClientes(_tiposResolucionActual);
            
            // Inicializar estado de los filtros visibles para el tipo seleccionado
            AlternarFiltros(TipoReporteVentas.FacturasDeVenta);
        }

        /// <summary>
        /// Each option carries the array of numbering type codes it stands for; the labels pair 4
        /// with POS, 7 with Electrónica and 0 with Remisiones. The arrays are stored by reference
        /// and handed on as-is by ObtenerTiposSeleccionados.
        /// </summary>
        private void CargarTiposNumeracion()
        {
            cboTipoNumeracion.Items.Clear();
            // Same three codes as the sum of the other single options; SeleccionarNumeracion
            // matches the set {0, 4, 7} to this entry.
            cboTipoNumeracion.Items.Add(new NumeracionItem("Todas", new int[] { 0, 4, 7 }));
            cboTipoNumeracion.Items.Add(new NumeracionItem("POS + Electrónica", new int[] { 4, 7 }));
            cboTipoNumeracion.Items.Add(new NumeracionItem("Solo POS", new int[] { 4 }));
            cboTipoNumeracion.Items.Add(new NumeracionItem("Solo Electrónica", new int[] { 7 }));
            cboTipoNumeracion.Items.Add(new NumeracionItem("Solo Remisiones", new int[] { 0 }));
            cboTipoNumeracion.SelectedIndex = 1; // POS + Electrónica por defecto
            // Attached only after the default index is set, so only later selection changes (user
            // or AplicarSugeridosFiltros) reload the clients.
            cboTipoNumeracion.SelectedIndexChanged += CboTipoNumeracion_SelectedIndexChanged;
        }

        /// <summary>
        /// The three DIAN-status options; the first one, Aceptados, is the default.
        /// </summary>
        private void CargarEstadosDian()
        {
            cboEstadoDian.Items.Clear();
            cboEstadoDian.Items.Add(new EstadoDianItem("Aceptados", EstadoDianReporte.Aceptados));
            cboEstadoDian.Items.Add(new EstadoDianItem("Pendientes de envío", EstadoDianReporte.Pendientes));
            cboEstadoDian.Items.Add(new EstadoDianItem("Todos", EstadoDianReporte.Todos));
            cboEstadoDian.SelectedIndex = 0; // Aceptados (default legal/comercial estándar)
        }

        /// <summary>
        /// Reads the chosen DIAN status, falling back to Aceptados when nothing is selected.
        /// </summary>
        private EstadoDianReporte ObtenerEstadoDianSeleccionado()
        {
            if (cboEstadoDian.SelectedItem is EstadoDianItem item)
                return item.Value;
            return EstadoDianReporte.Aceptados;
        }

        /// <summary>
        /// Selects the first option whose value equals estado; when none matches, the current
        /// selection is left unchanged.
        /// </summary>
        private void SeleccionarEstadoDian(EstadoDianReporte estado)
        {
            for (int i = 0; i < cboEstadoDian.Items.Count; i++)
            {
                if (cboEstadoDian.Items[i] is EstadoDianItem item && item.Value == estado)
                {
                    cboEstadoDian.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Selecciona en el combo la opción cuyo grupo de tipos coincida exactamente
        /// con el indicado (sea cual sea su orden).
        /// </summary>
        private void SeleccionarNumeracion(int[] tipos)
        {
            // Compares sorted copies, so {7, 4} selects "POS + Electrónica". An array that matches
            // no option leaves the selection as it was.
            for (int i = 0; i < cboTipoNumeracion.Items.Count; i++)
            {
                if (cboTipoNumeracion.Items[i] is NumeracionItem item
                    && item.Tipos.OrderBy(x => x).SequenceEqual(tipos.OrderBy(x => x)))
                {
                    cboTipoNumeracion.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Aplica a los filtros de Numeración y Estado DIAN los valores sugeridos por
        /// omisión según el tipo de reporte. El usuario siempre puede cambiarlos; esto
        /// solo evita que parta de un estado que el reporte excluiría de facto.
        /// </summary>
        private void AplicarSugeridosFiltros(TipoReporteVentas tipoReporte)
        {
            // Every case below assigns both numeracion and estado, including default, so both are
            // definitely set before use.
            int[] numeracion;
            EstadoDianReporte estado;
            // Only the Exógena case sets this. Every other case re-enables both combos, which
            // undoes a lock left by a previous Exógena selection.
            bool bloquear = false;

            switch (tipoReporte)
            {
                case TipoReporteVentas.FacturasDeVenta:
                    // Numeración vigente (4 POS + 7 Electrónica); remisiones (0) son doc. comercial, no DIAN.
                    numeracion = new int[] { 4, 7 };
                    estado = EstadoDianReporte.Aceptados;
                    break;
                case TipoReporteVentas.VentasPorItem:
                    // Incluye remisiones y, por defecto, todo el ciclo DIAN.
                    numeracion = new int[] { 0, 4, 7 };
                    estado = EstadoDianReporte.Todos;
                    break;
                case TipoReporteVentas.NotasCredito:
                    numeracion = new int[] { 4, 7 };
                    estado = EstadoDianReporte.Aceptados;
                    break;
                case TipoReporteVentas.ExogenaClientes:
                    // Exógena: comprobantes electrónicos (4 POS + 7 Electrónica) aceptados. Son campos bloqueados.
                    numeracion = new int[] { 4, 7 };
                    estado = EstadoDianReporte.Aceptados;
                    bloquear = true;
                    break;
                case TipoReporteVentas.CuentasPorCobrar:
                    // La cartera de remisiones es legítima → incluir 0; y no filtrar por DIAN.
                    numeracion = new int[] { 0, 4, 7 };
                    estado = EstadoDianReporte.Todos;
                    break;
                default:
                    numeracion = new int[] { 4, 7 };
                    estado = EstadoDianReporte.Aceptados;
                    break;
            }

            // If this changes the numbering option, CboTipoNumeracion_SelectedIndexChanged fires
            // and reloads the client list for the new group.
            SeleccionarNumeracion(numeracion);
            SeleccionarEstadoDian(estado);
            // When locked, the user cannot change these filters; GenerarReporte still reads
            // _tiposResolucionActual, which the selection above has just updated.
            cboTipoNumeracion.Enabled = !bloquear;
            cboEstadoDian.Enabled = !bloquear;
        }
        
        /// <summary>
        /// Returns the selected option's own array (not a copy), or {4, 7} when nothing is
        /// selected.
        /// </summary>
        private int[] ObtenerTiposSeleccionados()
        {
            if (cboTipoNumeracion.SelectedItem is NumeracionItem item)
                return item.Tipos;
            return new int[] { 4, 7 }; // Por defecto POS + Electrónica
        }

        /// <summary>
        /// Report-type entry for cboTipoReporte; ToString supplies the text shown, since that combo
        /// is filled through Items rather than a DataSource.
        /// </summary>
        private class ComboItem
        {
            public string Text { get; }
            public TipoReporteVentas Value { get; }
            public ComboItem(string text, TipoReporteVentas value)
            {
                Text = text;
                Value = value;
            }
            public override string ToString() => Text;
        }
        
        /// <summary>
        /// Numbering-group entry; Tipos is the array of type codes that is passed to the service.
        /// </summary>
        private class NumeracionItem
        {
            public string Text { get; }
            public int[] Tipos { get; }
            public NumeracionItem(string text, int[] tipos)
            {
                Text = text;
                Tipos = tipos;
            }
            public override string ToString() => Text;
        }

        /// <summary>
        /// DIAN-status entry shown through ToString, with the enum value read back by
        /// ObtenerEstadoDianSeleccionado.
        /// </summary>
        private class EstadoDianItem
        {
            public string Text { get; }
            public EstadoDianReporte Value { get; }
            public EstadoDianItem(string text, EstadoDianReporte value)
            {
                Text = text;
                Value = value;
            }
            public override string ToString() => Text;
        }

        /// <summary>
        /// Rebuilds the client combo for a numbering group and keeps the current client selected if
        /// it is still in the new list. On any exception it shows an error and leaves the combo as
        /// it was. The cursor is reset in finally, so a failed load never leaves the wait cursor
        /// on.
        /// </summary>
        private void CargarClientes(int[] tiposResolucion)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                
                var clientes = new List<ClienteItem>();
                // Id 0 is the "all clients" sentinel; GenerarReporte and the restore logic treat
                // only ids above 0 as a real client.
                clientes.Add(new ClienteItem(0, "-- Todos los Clientes --"));
                
                // The rows must carry "Id" and "NombreCliente" columns; a missing column or a
                // non-numeric Id throws and goes to the catch below.
                var dtClientes = _reportesService.ObtenerClientes(tiposResolucion);
                foreach (DataRow row in dtClientes.Rows)
                {
                    int id = Convert.ToInt32(row["Id"]);
                    string nombre = row["NombreCliente"].ToString();
                    // The previous client is captured before DataSource is replaced, because
                    // assigning DataSource changes the selection. On the first load SelectedValue
                    // is not an int, so nothing is restored and index 0 is used.
                    clientes.Add(new ClienteItem(id, nombre));
                }
                
                // Guardar el cliente actualmente seleccionado para restaurarlo
                int? idClienteActual = cboCliente.SelectedValue is int idSeleccionado && idSeleccionado > 0 ? (int?)idSeleccionado : null;
                
                cboCliente.DataSource = clientes;
                cboCliente.DisplayMember = "Nombre";
                cboCliente.ValueMember = "Id";
                
                // Restaurar selección
                if (idClienteActual.HasValue)
                {
                    // FindIndex returns -1 when the client is absent from the new group, which
                    // maps to the sentinel at index 0.
                    int idx = clientes.FindIndex(c => c.Id == idClienteActual.Value);
                    cboCliente.SelectedIndex = idx >= 0 ? idx : 0;
                }
                else
                {
                    cboCliente.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                FrmMensaje.Error(this, "Error al cargar la lista de clientes.", ex.ToString(), "Error - Reportes de Ventas");
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }
        
        /// <summary>
        /// Bound item of cboCliente; its property names must stay "Id" and "Nombre" to match
        /// DisplayMember and ValueMember.
        /// </summary>
        private class ClienteItem
        {
            public int Id { get; }
            public string Nombre { get; }
            public ClienteItem(int id, string nombre)
            {
                Id = id;
                Nombre = nombre;
            }
            public override string ToString() => Nombre;
        }

        /// <summary>
        /// Adapts the date filters to the report type, then applies the suggested numbering and
        /// status. Receivables uses a single cut-off date, so "Hasta" is hidden and "Desde" is
        /// relabeled and set to today. The other types show both pickers again, and their Desde
        /// value is left as it is.
        /// </summary>
        private void AlternarFiltros(TipoReporteVentas tipoReporte)
        {
            bool esCartera = tipoReporte == TipoReporteVentas.CuentasPorCobrar;
            
            if (esCartera)
            {
                lblFechaDesde.Text = "Fecha Corte:";
                dtpFechaDesde.Value = DateTime.Today;
                grpHasta.Visible = false;
            }
            else
            {
                lblFechaDesde.Text = "Desde:";
                grpHasta.Visible = true;
            }

            // Aplicar los filtros sugeridos para el tipo de reporte (el usuario puede cambiarlos).
            AplicarSugeridosFiltros(tipoReporte);
        }

        /// <summary>
        /// Runs only after setup (it is attached after the default index), so the startup call to
        /// AlternarFiltros is the only one made during construction.
        /// </summary>
        private void CboTipoReporte_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cboTipoReporte.SelectedItem == null) return;
            var item = (ComboItem)cboTipoReporte.SelectedItem;
            AlternarFiltros(item.Value);
        }

        /// <summary>
        /// Keeps the numbering array and the client list in step, so the client the user can pick
        /// always belongs to the group that GenerarReporte will query.
        /// </summary>
        private void CboTipoNumeracion_SelectedIndexChanged(object sender, EventArgs e)
        {
            _tiposResolucionActual = ObtenerTiposSeleccionados();
            CargarClientes(_tiposResolucionActual);
        }

        /// <summary>
        /// The generation runs inside the using scope, so the object returned by UsageMonitor.Enter
        /// is disposed even if GenerarReporte throws.
        /// </summary>
        private void BtnGenerar_Click(object sender, EventArgs e)
        {
            // Uso del programa (instrumentación centralizada en UsageMonitor.Enter):
            using (Services.Uso.UsageMonitor.Enter(this, sender, "btnGenerar")) {
                GenerarReporte();
            }
        }

        /// <summary>
        /// Showing the chart redraws it from the grid's current table; hiding it only collapses the
        /// panel and keeps the chart contents.
        /// </summary>
        private void ChkVerGrafica_CheckedChanged(object sender, EventArgs e)
        {
            splitContainer.Panel2Collapsed = !chkVerGrafica.Checked;
            if (chkVerGrafica.Checked && dgvDatos.Rows.Count > 0)
            {
                GenerarGrafica();
            }
        }

        /// <summary>
        /// F5 generates the report from anywhere in the form, like the button, but without the
        /// usage-monitor scope. Returning true stops further processing of the key.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F5)
            {
                GenerarReporte();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        #region Métodos de Generación
        /// <summary>
        /// Validates the filters, runs the matching service query, binds the result and refreshes
        /// the counter and chart. Warnings return early and leave the grid untouched. Service
        /// failures and exceptions show an error and also leave the previous grid contents in
        /// place.
        /// </summary>
        private void GenerarReporte()
        {
            if (cboTipoReporte.SelectedItem == null)
            {
                FrmMensaje.Advertencia(this, "Debe seleccionar un tipo de reporte.", "Advertencia - Bradavel");
                cboTipoReporte.Focus();
                return;
            }

            var tipoReporte = ((ComboItem)cboTipoReporte.SelectedItem).Value;
            
            // Receivables hides "Hasta" and uses only the cut-off date, so the range check applies
            // only to the other types.
            if (tipoReporte != TipoReporteVentas.CuentasPorCobrar)
            {
                if (dtpFechaDesde.Value > dtpFechaHasta.Value)
                {
                    FrmMensaje.Advertencia(this, "La fecha inicial no puede ser mayor que la fecha final.", "Advertencia - Bradavel");
                    dtpFechaDesde.Focus();
                    return;
                }
            }

            int? idCliente = null;
            if (cboCliente.SelectedValue is int id && id > 0)
            {
                idCliente = id;
            }

            // Uses the stored array, not a fresh read of the combo; the numbering handler keeps
            // the two the same.
            var tiposResolucion = _tiposResolucionActual;
            var estadoDian = ObtenerEstadoDianSeleccionado();

            try
            {
                this.Cursor = Cursors.WaitCursor;

                FacturacionWindows.Models.ReporteResult resultado;
                
                switch (tipoReporte)
                {
                    case TipoReporteVentas.FacturasDeVenta:
                        resultado = _reportesService.ObtenerFacturasDeVenta(
                            dtpFechaDesde.Value, dtpFechaHasta.Value, idCliente, tiposResolucion, estadoDian);
                        break;
                    case TipoReporteVentas.VentasPorItem:
                        resultado = _reportesService.ObtenerVentasPorItem(
                            dtpFechaDesde.Value, dtpFechaHasta.Value, idCliente, tiposResolucion, estadoDian);
                        break;
                    case TipoReporteVentas.NotasCredito:
                        resultado = _reportesService.ObtenerNotasCredito(
                            dtpFechaDesde.Value, dtpFechaHasta.Value, idCliente, tiposResolucion, estadoDian);
                        break;
                    // Exógena takes no DIAN status argument; its status combo is locked to
                    // Aceptados by AplicarSugeridosFiltros, but that value is not passed here.
                    case TipoReporteVentas.ExogenaClientes:
                        resultado = _reportesService.ObtenerExogenaClientes(
                            dtpFechaDesde.Value, dtpFechaHasta.Value, idCliente, tiposResolucion);
                        break;
                    // Receivables passes only dtpFechaDesde, which holds the cut-off date for this
                    // type.
                    case TipoReporteVentas.CuentasPorCobrar:
                        resultado = _reportesService.ObtenerCuentasPorCobrar(
                            dtpFechaDesde.Value, idCliente, tiposResolucion, estadoDian);
                        break;
                    default:
                        // Reached only if the enum gains a value with no case here; it becomes a
                        // failure result, so the error branch below reports it.
                        resultado = FacturacionWindows.Models.ReporteResult.CreateFailure("Tipo de reporte no válido", null);
                        break;
                }

                if (resultado.Success)
                {
                    // The chart methods later cast this DataSource back to DataTable, so the chart
                    // depends on Data being a DataTable.
                    dgvDatos.DataSource = resultado.Data;
                    FormatearColumnas();
                    lblContadorRegistros.Text = $"{resultado.RowCount} registros";
                    
                    // With no rows, the chart is not redrawn, so a visible chart keeps its
                    // previous drawing.
                    if (resultado.RowCount == 0)
                    {
                        FrmMensaje.Informacion(this, "No se encontraron registros para los filtros seleccionados.", "Información - Bradavel");
                    }
                    else if (chkVerGrafica.Checked)
                    {
                        GenerarGrafica();
                    }
                }
                else
                {
                    FrmMensaje.Error(this, resultado.Message, null, "Error - Bradavel");
                }
            }
            catch (Exception ex)
            {
                FrmMensaje.Error(this, "Error al generar el reporte.", ex.ToString(), "Error - Reportes de Ventas");
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Chooses a display format per column from substrings of its lower-cased name. The
        /// monetary test runs first, so a name such as "TotalFacturas" is shown as currency, not as
        /// a count. "CantidadFacturas" or "DiasMora" fall to the N0 branch, and "FechaNC" to the
        /// date branch.
        /// </summary>
        private void FormatearColumnas()
        {
            foreach (DataGridViewColumn col in dgvDatos.Columns)
            {
                string colLower = col.Name.ToLower();

                // Columnas monetarias (incluye notas crédito, consumo, abonos y ventas brutas)
                bool esMonetaria = colLower.Contains("total") || colLower.Contains("valor") || colLower.Contains("iva") ||
                                  colLower.Contains("subtotal") || colLower.Contains("monto") || colLower.Contains("base") ||
                                  colLower.Contains("saldo") || colLower.Contains("abono") || colLower.Contains("notascredito") ||
                                  colLower.Contains("notasdebito") || colLower.Contains("costo") || colLower.Contains("descuento") ||
                                  colLower.Contains("consumo") || colLower.Contains("rete") ||
                                  colLower.Contains("ventas") || colLower.Contains("devoluciones") ||
                                  colLower.Contains("fv_") || colLower.Contains("nc_") || colLower.Contains("neto") ||
                                  colLower.Contains("brut");

                if (esMonetaria)
                {
                    // C0 is currency with no decimals, in the thread's current culture.
                    col.DefaultCellStyle.Format = "C0"; // Porque son enteros
                    col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }
                else if (colLower.Contains("fecha"))
                {
                    col.DefaultCellStyle.Format = "dd/MM/yyyy";
                    col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                }
                else if (colLower.Contains("cantidad") || colLower.Contains("veces") || colLower.Contains("facturas") || colLower.Contains("diasmora"))
                {
                    col.DefaultCellStyle.Format = "N0";
                    col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }
            }
            
            // Sizing runs after the formats are set, so widths fit the formatted text rather than
            // the raw values.
            dgvDatos.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }
        #endregion

        #region Métodos de Gráfica
        /// <summary>
        /// Creates the single chart inside the graph panel and links the split panel's visibility
        /// to the checkbox. It also hooks the painting of the grip drawn on the splitter bar.
        /// </summary>
        private void ConfigurarGrafica()
        {
            _chart = new Chart();
            _chart.Dock = DockStyle.Fill;
            _chart.BackColor = Color.White;
            _chart.AntiAliasing = AntiAliasingStyles.All;
            _chart.TextAntiAliasingQuality = TextAntiAliasingQuality.High;
            pnlGrafica.Controls.Add(_chart);
            
            splitContainer.Panel2Collapsed = !chkVerGrafica.Checked;
            
            // SplitContainer_Paint draws the dotted grip each time the split container repaints.
            splitContainer.Paint += SplitContainer_Paint;
        }
        
        /// <summary>
        /// Prepara el Chart con estilo profesional: título, ejes, y márgenes.
        /// </summary>
        private ChartArea PrepararChart(string titulo, string labelX, string labelY, bool rotarLabels = false)
        {
            // Clears everything, including legends, so each chart type starts from a blank
            // control.
            _chart.Series.Clear();
            _chart.ChartAreas.Clear();
            _chart.Titles.Clear();
            _chart.Legends.Clear();
            
            // Título del gráfico
            var chartTitle = new Title(titulo);
            chartTitle.Font = new Font("Segoe UI", 12f, FontStyle.Bold);
            chartTitle.ForeColor = ColorBradavelVerde;
            chartTitle.Docking = Docking.Top;
            _chart.Titles.Add(chartTitle);
            
            // Área del gráfico
            var chartArea = new ChartArea("Main");
            chartArea.BackColor = Color.White;
            chartArea.BorderColor = Color.FromArgb(220, 220, 220);
            chartArea.BorderDashStyle = ChartDashStyle.Solid;
            chartArea.BorderWidth = 1;
            
            // Eje X
            chartArea.AxisX.Title = labelX;
            chartArea.AxisX.TitleFont = new Font("Segoe UI", 9f, FontStyle.Bold);
            chartArea.AxisX.TitleForeColor = Color.FromArgb(80, 80, 80);
            chartArea.AxisX.LabelStyle.Font = new Font("Segoe UI", 8f);
            chartArea.AxisX.LabelStyle.ForeColor = Color.FromArgb(60, 60, 60);
            chartArea.AxisX.MajorGrid.Enabled = false;
            chartArea.AxisX.MajorTickMark.Enabled = true;
            chartArea.AxisX.MajorTickMark.LineColor = Color.FromArgb(200, 200, 200);
            chartArea.AxisX.LineColor = Color.FromArgb(180, 180, 180);
            // Evita omisión automática de etiquetas (las deja todas visibles)
            chartArea.AxisX.Interval = 1;
            
            if (rotarLabels)
            {
                chartArea.AxisX.LabelStyle.Angle = -45;
                chartArea.AxisX.LabelStyle.Font = new Font("Segoe UI", 7.5f);
            }
            
            // Eje Y
            chartArea.AxisY.Title = labelY;
            chartArea.AxisY.TitleFont = new Font("Segoe UI", 9f, FontStyle.Bold);
            chartArea.AxisY.TitleForeColor = Color.FromArgb(80, 80, 80);
            chartArea.AxisY.LabelStyle.Font = new Font("Segoe UI", 8f);
            chartArea.AxisY.LabelStyle.ForeColor = Color.FromArgb(60, 60, 60);
            chartArea.AxisY.LabelStyle.Format = "#,##0";
            chartArea.AxisY.MajorGrid.LineColor = Color.FromArgb(230, 230, 230);
            chartArea.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
            chartArea.AxisY.LineColor = Color.FromArgb(180, 180, 180);
            chartArea.AxisY.MajorTickMark.LineColor = Color.FromArgb(200, 200, 200);
            
            // Inner plot - más espacio para el área del gráfico
            chartArea.InnerPlotPosition.Auto = true;
            // The four values are percentages of the chart's size: 5% from the left, 10% from the
            // top (under the title), 90% wide and 85% tall.
            chartArea.Position = new ElementPosition(5, 10, 90, 85);
            
            _chart.ChartAreas.Add(chartArea);
            
            return chartArea;
        }
        
        /// <summary>
        /// Dibuja un gráfico de barras con estilo profesional y gradiente.
        /// </summary>
        private void DibujarBarras(Dictionary<string, double> datos, string titulo, string labelX, string labelY, 
            Color colorBase, bool rotarLabels = false)
        {
            // Builds one column series from datos, with a top-to-bottom gradient and a darker
            // border worked out from colorBase.
            var chartArea = PrepararChart(titulo, labelX, labelY, rotarLabels);
            
            var series = new Series("Datos");
            series.ChartType = SeriesChartType.Column;
            series.ChartArea = "Main";
            series.Color = colorBase;
            // Each channel is raised by 60 and capped at 255. ColorBradavelVerde (18,67,25) gives
            // (78,127,85); ColorRojo (192,57,43) gives (252,117,103).
            series.BackSecondaryColor = Color.FromArgb(
                Math.Min(255, colorBase.R + 60),
                Math.Min(255, colorBase.G + 60),
                Math.Min(255, colorBase.B + 60));
            series.BackGradientStyle = GradientStyle.TopBottom;
            // Each channel is lowered by 30 and floored at 0. ColorBradavelVerde gives (0,37,0);
            // ColorRojo gives (162,27,13).
            series.BorderColor = Color.FromArgb(
                Math.Max(0, colorBase.R - 30),
                Math.Max(0, colorBase.G - 30),
                Math.Max(0, colorBase.B - 30));
            series.BorderWidth = 1;
            // Narrower bars for five or fewer points; the receivables chart always has exactly
            // five.
            series["PointWidth"] = datos.Count <= 5 ? "0.5" : "0.7";
            series.IsValueShownAsLabel = true;
            series.LabelFormat = "#,##0";
            series.LabelForeColor = Color.FromArgb(60, 60, 60);
            series.Font = new Font("Segoe UI", 7.5f);
            
            foreach (var kvp in datos)
            {
                // Points keep the dictionary's enumeration order. Callers control the bar order
                // through how they fill datos, and no sorting is done here.
                int pointIndex = series.Points.AddXY(kvp.Key, kvp.Value);

                // Ocultar etiquetas en valores cero (evita "0" perdido en medio de muchas barras)
                if (kvp.Value == 0)
                    series.Points[pointIndex].IsValueShownAsLabel = false;
            }
            
            _chart.Series.Add(series);
        }

        /// <summary>
        /// Draws a 3×9 grid of dots centred on the horizontal splitter bar, skipped while the chart
        /// panel is collapsed. With SplitterDistance 230 and SplitterWidth 8, dotY is 234, so the
        /// rows fall at 231, 234 and 237. The columns run from 24 pixels left to 24 pixels right of
        /// centre, 6 pixels apart.
        /// </summary>
        private void SplitContainer_Paint(object sender, PaintEventArgs e)
        {
            if (splitContainer.Panel2Collapsed) return;
            int dotY = splitContainer.SplitterDistance + splitContainer.SplitterWidth / 2;
            int dotCenterX = splitContainer.Width / 2;
            using (SolidBrush brush1 = new SolidBrush(Color.FromArgb(160, 160, 160)))
            using (SolidBrush brush2 = new SolidBrush(Color.FromArgb(220, 220, 220)))
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    int currentY = dotY + (dy * 3);
                    for (int dx = -4; dx <= 4; dx++)
                    {
                        int currentX = dotCenterX + (dx * 6);
                        // Each dot is a 2×2 grey square with a lighter 1×1 pixel at its lower
                        // right.
                        e.Graphics.FillRectangle(brush1, currentX, currentY, 2, 2);
                        e.Graphics.FillRectangle(brush2, currentX + 1, currentY + 1, 1, 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// Chooses the chart builder for the selected report type. Any exception in building, such
        /// as a missing column, a DBNull value or a non-DataTable source, is caught. The chart is
        /// then replaced by a red error title instead of the error escaping to the UI.
        /// </summary>
        private void GenerarGrafica()
        {
            if (dgvDatos.DataSource == null || dgvDatos.Rows.Count == 0) return;
            if (cboTipoReporte.SelectedItem == null) return;

            var tipoReporte = ((ComboItem)cboTipoReporte.SelectedItem).Value;
            
            try
            {
                switch (tipoReporte)
                {
                    case TipoReporteVentas.FacturasDeVenta:
                        GenerarGraficaFacturasDeVenta();
                        break;
                    case TipoReporteVentas.VentasPorItem:
                        GenerarGraficaVentasPorItem();
                        break;
                    case TipoReporteVentas.NotasCredito:
                        GenerarGraficaNotasCredito();
                        break;
                    case TipoReporteVentas.ExogenaClientes:
                        GenerarGraficaExogenaClientes();
                        break;
                    case TipoReporteVentas.CuentasPorCobrar:
                        GenerarGraficaCuentasPorCobrar();
                        break;
                }
            }
            catch
            {
                _chart.Series.Clear();
                _chart.ChartAreas.Clear();
                _chart.Titles.Clear();
                var errTitle = new Title("Error al generar gráfica");
                errTitle.Font = new Font("Segoe UI", 11f);
                errTitle.ForeColor = ColorRojo;
                _chart.Titles.Add(errTitle);
            }
        }

        private void GenerarGraficaFacturasDeVenta()
        {
            var dt = (DataTable)dgvDatos.DataSource;
            if (dt == null || dt.Rows.Count == 0) return;

            // Whole-month difference between the pickers' current values, ignoring days. For
            // January 1 to March 15 of one year it is 2, so the bars are monthly. For December
            // 2023 to January 2024 it is 1, so the bars are daily. Below 2 gives days, below 24
            // gives months, and 24 or more gives years.
            int numMeses = (dtpFechaHasta.Value.Year - dtpFechaDesde.Value.Year) * 12 + dtpFechaHasta.Value.Month - dtpFechaDesde.Value.Month;
            var porPeriodo = new Dictionary<string, double>();
            
            foreach (DataRow row in dt.Rows)
            {
                DateTime fecha = Convert.ToDateTime(row["Fecha"]);
                double total = Convert.ToDouble(row["TotalNeto"]);

                string periodo;
                if (numMeses < 2)
                    periodo = fecha.ToString("dd/MM");
                else if (numMeses < 24)
                    periodo = fecha.ToString("MMM/yy");
                else
                    periodo = fecha.Year.ToString();
                
                // Totals are summed per period label, so the bar order follows the first row seen
                // in each period, not a date sort.
                if (porPeriodo.ContainsKey(periodo))
                    porPeriodo[periodo] += total;
                else
                    porPeriodo[periodo] = total;
            }

            // Title and axis label use the same thresholds as the grouping above, so they always
            // match the chosen period size.
            string titulo = numMeses < 2 ? "Ventas Totales por Día" : numMeses < 24 ? "Ventas Totales por Mes" : "Ventas Totales por Año";
            string labelX = numMeses < 2 ? "Día" : numMeses < 24 ? "Mes" : "Año";

            DibujarBarras(porPeriodo, titulo, labelX, "Total Ventas ($)", ColorBradavelVerde); 
        }
        
        /// <summary>
        /// Sums ValorNeto per item name, keeps the 10 largest totals in descending order, and
        /// shortens long names for the rotated axis labels.
        /// </summary>
        private void GenerarGraficaVentasPorItem()
        {
            var dt = (DataTable)dgvDatos.DataSource;
            if (dt == null || dt.Rows.Count == 0) return;

            var porItem = new Dictionary<string, double>();
            
            foreach (DataRow row in dt.Rows)
            {
                string item = row["NombreItem"]?.ToString() ?? "Sin nombre";
                double total = Convert.ToDouble(row["ValorNeto"]);
                
                if (porItem.ContainsKey(item))
                    porItem[item] += total;
                else
                    porItem[item] = total;
            }
            
            var topItems = porItem.OrderByDescending(x => x.Value).Take(10);
            var datos = new Dictionary<string, double>();
            foreach (var kvp in topItems)
            {
                // Truncar nombres largos
                string nombre = kvp.Key.Length > 20 ? kvp.Key.Substring(0, 17) + "..." : kvp.Key;
                // Two items can shorten to the same label. The second one gets " (n)", where n is
                // its 1-based position in the list. Example: a clash at the fourth item becomes
                // "name (4)".
                if (datos.ContainsKey(nombre))
                    nombre += " (" + (datos.Count + 1) + ")";
                datos[nombre] = kvp.Value;
            }

            DibujarBarras(datos, "Top 10 Productos/Servicios", "Producto/Servicio", "Total Vendido ($)", 
                ColorBradavelVerde, rotarLabels: true);
        }
        
        /// <summary>
        /// Sums TotalNetoNC per "MMM/yy" month of FechaNC. The bars follow the order in which
        /// months first appear in the rows.
        /// </summary>
        private void GenerarGraficaNotasCredito()
        {
            var dt = (DataTable)dgvDatos.DataSource;
            if (dt == null || dt.Rows.Count == 0) return;

            var porMes = new Dictionary<string, double>();
            
            foreach (DataRow row in dt.Rows)
            {
                DateTime fecha = Convert.ToDateTime(row["FechaNC"]);
                double total = Convert.ToDouble(row["TotalNetoNC"]);
                string mes = fecha.ToString("MMM/yy");
                
                if (porMes.ContainsKey(mes))
                    porMes[mes] += total;
                else
                    porMes[mes] = total;
            }

            DibujarBarras(porMes, "Notas Crédito por Mes", "Mes", "Total Notas Crédito ($)", 
                ColorRojo);
        }
        
        /// <summary>
        /// Sorts a copy of the table by VentasBrutas descending and charts the first 10 clients, so
        /// the bound grid keeps its own order.
        /// </summary>
        private void GenerarGraficaExogenaClientes()
        {
            var dt = (DataTable)dgvDatos.DataSource;
            if (dt == null || dt.Rows.Count == 0) return;

            DataView dv = new DataView(dt);
            dv.Sort = "VentasBrutas DESC";
            var dtSorted = dv.ToTable();
            
            var datos = new Dictionary<string, double>();
            int maxItems = Math.Min(10, dtSorted.Rows.Count);
            
            for (int i = 0; i < maxItems; i++)
            {
                var row = dtSorted.Rows[i];
                // The label is RazonSocial when present, otherwise first name plus first surname.
                // If both are blank, DocCliente is used.
                string nombre = !string.IsNullOrWhiteSpace(row["RazonSocial"]?.ToString()) 
                    ? row["RazonSocial"].ToString()
                    : (row["PrimerNombre"]?.ToString() + " " + row["PrimerApellido"]?.ToString()).Trim();
                    
                if (string.IsNullOrWhiteSpace(nombre)) 
                    nombre = row["DocCliente"]?.ToString() ?? "Sin nombre";
                
                // Truncar nombres largos
                if (nombre.Length > 20)
                    nombre = nombre.Substring(0, 17) + "...";
                
                // Evitar duplicados en nombres truncados
                if (datos.ContainsKey(nombre))
                    nombre = nombre + " (" + (datos.Count + 1) + ")";
                    
                double val = Convert.ToDouble(row["VentasBrutas"]);
                datos[nombre] = val;
            }

            DibujarBarras(datos, "Top 10 Clientes - Exógena", 
                "Cliente", "Ventas Brutas ($)", ColorBradavelVerdeClaro, rotarLabels: true);
        }

        /// <summary>
        /// Sums Saldo into five fixed aging buckets. Rows whose Antiguedad text does not exactly
        /// match a bucket key are skipped. The buckets are pre-seeded so all five bars always
        /// appear, in this order, even at zero; their zero labels are hidden by DibujarBarras.
        /// </summary>
        private void GenerarGraficaCuentasPorCobrar()
        {
            var dt = (DataTable)dgvDatos.DataSource;
            if (dt == null || dt.Rows.Count == 0) return;

            var porAntiguedad = new Dictionary<string, double>
            {
                { "Vigente", 0 },
                { "1-30 días", 0 },
                { "31-60 días", 0 },
                { "61-90 días", 0 },
                { "Más de 90 días", 0 }
            };
            
            foreach (DataRow row in dt.Rows)
            {
                string antiguedad = row["Antiguedad"].ToString();
                double saldo = Convert.ToDouble(row["Saldo"]);
                
                if (porAntiguedad.ContainsKey(antiguedad))
                {
                    porAntiguedad[antiguedad] += saldo;
                }
            }
            
            DibujarBarras(porAntiguedad, "Cartera por Antigüedad", "Antigüedad", "Saldo ($)", 
                ColorRojo);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Disposes the component container when disposing and it exists, then lets the base form
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// Builds the control tree: header, filter row, client row, then a split container with the
        /// grid above the chart panel, and a counter bar at the bottom. Layout is suspended on
        /// every container while properties are set and resumed at the end, so the auto-size and
        /// dock passes run once on the finished tree.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlEncabezado = new Panel();
            this.lblTitulo = new Label();
            this.pnlFiltros = new Panel();
            this.tlpFila2 = new TableLayoutPanel();
            this.flpFiltros = new FlowLayoutPanel();
            this.grpReporte = new FlowLayoutPanel();
            this.lblTipoReporte = new Label();
            this.cboTipoReporte = new ComboBox();
            this.grpNumeracion = new FlowLayoutPanel();
            this.lblNumeracion = new Label();
            this.cboTipoNumeracion = new ComboBox();
            this.grpEstadoDian = new FlowLayoutPanel();
            this.lblEstadoDian = new Label();
            this.cboEstadoDian = new ComboBox();
            this.grpDesde = new FlowLayoutPanel();
            this.lblFechaDesde = new Label();
            this.dtpFechaDesde = new DateTimePicker();
            this.grpHasta = new FlowLayoutPanel();
            this.lblFechaHasta = new Label();
            this.dtpFechaHasta = new DateTimePicker();
            this.pnlAcciones = new Panel();
            this.btnGenerar = new Button();
            this.chkVerGrafica = new CheckBox();
            this.pnlCliente = new Panel();
            this.lblCliente = new Label();
            this.cboCliente = new ComboBox();
            this.splitContainer = new SplitContainer();
            this.dgvDatos = new DataGridView();
            this.pnlGrafica = new Panel();
            this.pnlBotones = new Panel();
            this.lblContadorRegistros = new Label();
            this.pnlEncabezado.SuspendLayout();
            this.pnlFiltros.SuspendLayout();
            this.tlpFila2.SuspendLayout();
            this.flpFiltros.SuspendLayout();
            this.grpReporte.SuspendLayout();
            this.grpNumeracion.SuspendLayout();
            this.grpEstadoDian.SuspendLayout();
            this.grpDesde.SuspendLayout();
            this.grpHasta.SuspendLayout();
            this.pnlAcciones.SuspendLayout();
            this.pnlCliente.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).BeginInit();
            this.pnlBotones.SuspendLayout();
            this.SuspendLayout();
            //
            // pnlEncabezado
            //
            this.pnlEncabezado.BackColor = Color.FromArgb(18, 67, 25);
            this.pnlEncabezado.Controls.Add(this.lblTitulo);
            this.pnlEncabezado.Dock = DockStyle.Top;
            this.pnlEncabezado.Location = new Point(0, 24);
            this.pnlEncabezado.Name = "pnlEncabezado";
            this.pnlEncabezado.Size = new Size(1245, 50);
            this.pnlEncabezado.TabIndex = 1;
            //
            // lblTitulo
            //
            this.lblTitulo.Dock = DockStyle.Fill;
            this.lblTitulo.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            this.lblTitulo.ForeColor = Color.White;
            this.lblTitulo.Location = new Point(0, 0);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Padding = new Padding(15, 0, 0, 0);
            this.lblTitulo.Size = new Size(1245, 50);
            this.lblTitulo.TabIndex = 0;
            this.lblTitulo.Text = "Reportes de Ventas";
            this.lblTitulo.TextAlign = ContentAlignment.MiddleLeft;
            //
            // pnlFiltros
            //
            this.pnlFiltros.AutoSize = true;
            this.pnlFiltros.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.pnlFiltros.BackColor = Color.FromArgb(245, 245, 245);
            this.pnlFiltros.Controls.Add(this.tlpFila2);  // fila 2 (Reporte, Desde, Hasta, Generar)
            this.pnlFiltros.Controls.Add(this.pnlCliente); // fila 3 (Cliente)
            this.pnlFiltros.Dock = DockStyle.Top;
            this.pnlFiltros.Location = new Point(0, 74);
            this.pnlFiltros.Name = "pnlFiltros";
            this.pnlFiltros.Padding = new Padding(10, 8, 10, 8);
            this.pnlFiltros.Size = new Size(1245, 84);
            this.pnlFiltros.TabIndex = 2;
            //
            // pnlCliente
            //
            this.pnlCliente.Controls.Add(this.cboCliente);
            this.pnlCliente.Controls.Add(this.lblCliente);
            this.pnlCliente.Dock = DockStyle.Top;
            this.pnlCliente.Location = new Point(12, 44);
            this.pnlCliente.Name = "pnlCliente";
            this.pnlCliente.Size = new Size(1221, 36);
            this.pnlCliente.TabIndex = 1;
            //
            // lblCliente
            //
            this.lblCliente.AutoSize = true;
            this.lblCliente.Font = new Font("Segoe UI", 10F);
            this.lblCliente.Location = new Point(3, 9);
            this.lblCliente.Name = "lblCliente";
            this.lblCliente.Size = new Size(55, 19);
            this.lblCliente.TabIndex = 0;
            this.lblCliente.Text = "Cliente:";
            //
            // cboCliente
            //
            this.cboCliente.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.cboCliente.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            this.cboCliente.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.cboCliente.Font = new Font("Segoe UI", 10F);
            this.cboCliente.FormattingEnabled = true;
            this.cboCliente.Location = new Point(63, 6);
            this.cboCliente.Name = "cboCliente";
            this.cboCliente.Size = new Size(1155, 25);
            this.cboCliente.TabIndex = 1;
            //
            // tlpFila2
            //
            this.tlpFila2.AutoSize = true;
            this.tlpFila2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpFila2.ColumnCount = 2;
            this.tlpFila2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpFila2.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.tlpFila2.Controls.Add(this.flpFiltros, 0, 0);
            this.tlpFila2.Controls.Add(this.pnlAcciones, 1, 0);
            this.tlpFila2.Dock = DockStyle.Top;
            this.tlpFila2.Location = new Point(12, 8);
            this.tlpFila2.Margin = new Padding(0);
            this.tlpFila2.Name = "tlpFila2";
            this.tlpFila2.RowCount = 1;
            this.tlpFila2.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tlpFila2.Size = new Size(1221, 36);
            this.tlpFila2.TabIndex = 0;
            //
            // flpFiltros
            //
            this.flpFiltros.AutoSize = true;
            this.flpFiltros.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flpFiltros.Controls.Add(this.grpReporte);
            this.flpFiltros.Controls.Add(this.grpNumeracion);
            this.flpFiltros.Controls.Add(this.grpEstadoDian);
            this.flpFiltros.Controls.Add(this.grpDesde);
            this.flpFiltros.Controls.Add(this.grpHasta);
            this.flpFiltros.Dock = DockStyle.Top;
            this.flpFiltros.Location = new Point(0, 0);
            this.flpFiltros.Margin = new Padding(0);
            this.flpFiltros.Name = "flpFiltros";
            this.flpFiltros.Size = new Size(1009, 31);
            this.flpFiltros.TabIndex = 0;
            this.flpFiltros.WrapContents = false;  // filtros en una sola fila (familia Reporte/Numeración/Estado DIAN/Desde/Hasta)
            //
            // grpReporte
            //
            this.grpReporte.AutoSize = true;
            this.grpReporte.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.grpReporte.Controls.Add(this.lblTipoReporte);
            this.grpReporte.Controls.Add(this.cboTipoReporte);
            this.grpReporte.Location = new Point(0, 0);
            this.grpReporte.Margin = new Padding(0, 0, 6, 6);
            this.grpReporte.Name = "grpReporte";
            this.grpReporte.Size = new Size(212, 25);
            this.grpReporte.TabIndex = 0;
            this.grpReporte.WrapContents = false;
            //
            // lblTipoReporte
            //
            this.lblTipoReporte.AutoSize = true;
            this.lblTipoReporte.Font = new Font("Segoe UI", 10F);
            this.lblTipoReporte.Margin = new Padding(0, 4, 2, 0);
            this.lblTipoReporte.Name = "lblTipoReporte";
            this.lblTipoReporte.Size = new Size(56, 19);
            this.lblTipoReporte.TabIndex = 0;
            this.lblTipoReporte.Text = "Reporte:";
            //
            // cboTipoReporte
            //
            this.cboTipoReporte.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboTipoReporte.Font = new Font("Segoe UI", 10F);
            this.cboTipoReporte.FormattingEnabled = true;
            this.cboTipoReporte.Margin = new Padding(0);
            this.cboTipoReporte.Name = "cboTipoReporte";
            this.cboTipoReporte.Size = new Size(146, 25);
            this.cboTipoReporte.TabIndex = 1;
            //
            // grpNumeracion
            //
            this.grpNumeracion.AutoSize = true;
            this.grpNumeracion.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.grpNumeracion.Controls.Add(this.lblNumeracion);
            this.grpNumeracion.Controls.Add(this.cboTipoNumeracion);
            this.grpNumeracion.Location = new Point(224, 0);
            this.grpNumeracion.Margin = new Padding(0, 0, 6, 6);
            this.grpNumeracion.Name = "grpNumeracion";
            this.grpNumeracion.Size = new Size(238, 25);
            this.grpNumeracion.TabIndex = 1;
            this.grpNumeracion.WrapContents = false;
            //
            // lblNumeracion
            //
            this.lblNumeracion.AutoSize = true;
            this.lblNumeracion.Font = new Font("Segoe UI", 10F);
            this.lblNumeracion.Margin = new Padding(0, 4, 2, 0);
            this.lblNumeracion.Name = "lblNumeracion";
            this.lblNumeracion.Size = new Size(90, 19);
            this.lblNumeracion.TabIndex = 0;
            this.lblNumeracion.Text = "Numeración:";
            //
            // cboTipoNumeracion
            //
            this.cboTipoNumeracion.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboTipoNumeracion.Font = new Font("Segoe UI", 10F);
            this.cboTipoNumeracion.FormattingEnabled = true;
            this.cboTipoNumeracion.Margin = new Padding(0);
            this.cboTipoNumeracion.Name = "cboTipoNumeracion";
            this.cboTipoNumeracion.Size = new Size(140, 25);
            this.cboTipoNumeracion.TabIndex = 1;
            //
            // grpEstadoDian
            //
            this.grpEstadoDian.AutoSize = true;
            this.grpEstadoDian.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.grpEstadoDian.Controls.Add(this.lblEstadoDian);
            this.grpEstadoDian.Controls.Add(this.cboEstadoDian);
            this.grpEstadoDian.Location = new Point(474, 0);
            this.grpEstadoDian.Margin = new Padding(0, 0, 6, 6);
            this.grpEstadoDian.Name = "grpEstadoDian";
            this.grpEstadoDian.Size = new Size(248, 25);
            this.grpEstadoDian.TabIndex = 2;
            this.grpEstadoDian.WrapContents = false;
            //
            // lblEstadoDian
            //
            this.lblEstadoDian.AutoSize = true;
            this.lblEstadoDian.Font = new Font("Segoe UI", 10F);
            this.lblEstadoDian.Margin = new Padding(0, 4, 2, 0);
            this.lblEstadoDian.Name = "lblEstadoDian";
            this.lblEstadoDian.Size = new Size(90, 19);
            this.lblEstadoDian.TabIndex = 0;
            this.lblEstadoDian.Text = "Estado DIAN:";
            //
            // cboEstadoDian
            //
            this.cboEstadoDian.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboEstadoDian.Font = new Font("Segoe UI", 10F);
            this.cboEstadoDian.FormattingEnabled = true;
            this.cboEstadoDian.Margin = new Padding(0);
            this.cboEstadoDian.Name = "cboEstadoDian";
            this.cboEstadoDian.Size = new Size(149, 25);
            this.cboEstadoDian.TabIndex = 1;
            //
            // grpDesde
            //
            this.grpDesde.AutoSize = true;
            this.grpDesde.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.grpDesde.Controls.Add(this.lblFechaDesde);
            this.grpDesde.Controls.Add(this.dtpFechaDesde);
            this.grpDesde.Location = new Point(734, 0);
            this.grpDesde.Margin = new Padding(0, 0, 6, 6);
            this.grpDesde.Name = "grpDesde";
            this.grpDesde.Size = new Size(149, 25);
            this.grpDesde.TabIndex = 3;
            this.grpDesde.WrapContents = false;
            //
            // lblFechaDesde
            //
            this.lblFechaDesde.AutoSize = true;
            this.lblFechaDesde.Font = new Font("Segoe UI", 10F);
            this.lblFechaDesde.Margin = new Padding(0, 4, 2, 0);
            this.lblFechaDesde.Name = "lblFechaDesde";
            this.lblFechaDesde.Size = new Size(51, 19);
            this.lblFechaDesde.TabIndex = 0;
            this.lblFechaDesde.Text = "Desde:";
            //
            // dtpFechaDesde
            //
            this.dtpFechaDesde.Font = new Font("Segoe UI", 10F);
            this.dtpFechaDesde.Format = DateTimePickerFormat.Short;
            this.dtpFechaDesde.Margin = new Padding(0);
            this.dtpFechaDesde.Name = "dtpFechaDesde";
            this.dtpFechaDesde.Size = new Size(95, 25);
            this.dtpFechaDesde.TabIndex = 1;
            //
            // grpHasta
            //
            this.grpHasta.AutoSize = true;
            this.grpHasta.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.grpHasta.Controls.Add(this.lblFechaHasta);
            this.grpHasta.Controls.Add(this.dtpFechaHasta);
            this.grpHasta.Location = new Point(895, 0);
            this.grpHasta.Margin = new Padding(0, 0, 6, 6);
            this.grpHasta.Name = "grpHasta";
            this.grpHasta.Size = new Size(145, 25);
            this.grpHasta.TabIndex = 4;
            this.grpHasta.WrapContents = false;
            //
            // lblFechaHasta
            //
            this.lblFechaHasta.AutoSize = true;
            this.lblFechaHasta.Font = new Font("Segoe UI", 10F);
            this.lblFechaHasta.Margin = new Padding(0, 4, 2, 0);
            this.lblFechaHasta.Name = "lblFechaHasta";
            this.lblFechaHasta.Size = new Size(47, 19);
            this.lblFechaHasta.TabIndex = 0;
            this.lblFechaHasta.Text = "Hasta:";
            //
            // dtpFechaHasta
            //
            this.dtpFechaHasta.Font = new Font("Segoe UI", 10F);
            this.dtpFechaHasta.Format = DateTimePickerFormat.Short;
            this.dtpFechaHasta.Margin = new Padding(0);
            this.dtpFechaHasta.Name = "dtpFechaHasta";
            this.dtpFechaHasta.Size = new Size(95, 25);
            this.dtpFechaHasta.TabIndex = 1;
            //
            // pnlAcciones
            //
            this.pnlAcciones.AutoSize = true;
            this.pnlAcciones.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.pnlAcciones.Controls.Add(this.btnGenerar);
            this.pnlAcciones.Controls.Add(this.chkVerGrafica);
            this.pnlAcciones.Location = new Point(1015, 0);
            this.pnlAcciones.Margin = new Padding(4, 1, 0, 0);
            this.pnlAcciones.Name = "pnlAcciones";
            this.pnlAcciones.Size = new Size(204, 32);
            this.pnlAcciones.TabIndex = 1;
            //
            // btnGenerar
            //
            this.btnGenerar.BackColor = Color.FromArgb(18, 67, 25);
            this.btnGenerar.Cursor = Cursors.Hand;
            this.btnGenerar.FlatAppearance.BorderSize = 0;
            this.btnGenerar.FlatStyle = FlatStyle.Flat;
            this.btnGenerar.Font = new Font("Segoe UI", 9.75F, FontStyle.Bold);
            this.btnGenerar.ForeColor = Color.White;
            this.btnGenerar.Location = new Point(0, 1);
            this.btnGenerar.Name = "btnGenerar";
            this.btnGenerar.Size = new Size(100, 30);
            this.btnGenerar.TabIndex = 0;
            this.btnGenerar.Text = "Generar (F5)";
            this.btnGenerar.UseVisualStyleBackColor = false;
            this.btnGenerar.Click += BtnGenerar_Click;
            //
            // chkVerGrafica
            //
            this.chkVerGrafica.AutoSize = true;
            this.chkVerGrafica.Font = new Font("Segoe UI", 10F);
            this.chkVerGrafica.Location = new Point(106, 6);
            this.chkVerGrafica.Name = "chkVerGrafica";
            this.chkVerGrafica.Size = new Size(98, 23);
            this.chkVerGrafica.TabIndex = 1;
            this.chkVerGrafica.Text = "Ver Gráfica";
            this.chkVerGrafica.UseVisualStyleBackColor = true;
            //
            // splitContainer
            //
            this.splitContainer.Dock = DockStyle.Fill;
            this.splitContainer.Location = new Point(0, 164);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = Orientation.Horizontal;
            // Panel1: Grid
            this.splitContainer.Panel1.Controls.Add(this.dgvDatos);
            this.splitContainer.Panel1.Padding = new Padding(10);
            this.splitContainer.Panel1MinSize = 150;
            // Panel2: Gráfica
            this.splitContainer.Panel2.Controls.Add(this.pnlGrafica);
            this.splitContainer.Panel2.Padding = new Padding(10);
            this.splitContainer.Panel2MinSize = 100;
            this.splitContainer.Size = new Size(1245, 493);
            this.splitContainer.SplitterDistance = 230;
            this.splitContainer.SplitterWidth = 8;
            this.splitContainer.TabIndex = 3;
            //
            // dgvDatos
            //
            this.dgvDatos.AllowUserToAddRows = false;
            this.dgvDatos.AllowUserToDeleteRows = false;
            this.dgvDatos.AllowUserToOrderColumns = true;
            this.dgvDatos.BackgroundColor = Color.White;
            this.dgvDatos.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDatos.Dock = DockStyle.Fill;
            this.dgvDatos.Location = new Point(10, 10);
            this.dgvDatos.Name = "dgvDatos";
            this.dgvDatos.ReadOnly = true;
            this.dgvDatos.RowHeadersVisible = false;
            this.dgvDatos.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvDatos.Size = new Size(1225, 300);
            this.dgvDatos.TabIndex = 0;
            //
            // pnlGrafica
            //
            this.pnlGrafica.BorderStyle = BorderStyle.FixedSingle;
            this.pnlGrafica.Dock = DockStyle.Fill;
            this.pnlGrafica.Location = new Point(10, 10);
            this.pnlGrafica.Name = "pnlGrafica";
            this.pnlGrafica.Size = new Size(1225, 147);
            this.pnlGrafica.TabIndex = 0;
            //
            // pnlBotones
            //
            this.pnlBotones.BackColor = Color.FromArgb(245, 245, 245);
            this.pnlBotones.Controls.Add(this.lblContadorRegistros);
            this.pnlBotones.Dock = DockStyle.Bottom;
            this.pnlBotones.Location = new Point(0, 657);
            this.pnlBotones.Name = "pnlBotones";
            this.pnlBotones.Padding = new Padding(15, 10, 15, 10);
            this.pnlBotones.Size = new Size(1245, 50);
            this.pnlBotones.TabIndex = 4;
            //
            // lblContadorRegistros
            //
            this.lblContadorRegistros.AutoSize = true;
            this.lblContadorRegistros.Font = new Font("Segoe UI", 10F);
            this.lblContadorRegistros.Location = new Point(15, 15);
            this.lblContadorRegistros.Name = "lblContadorRegistros";
            this.lblContadorRegistros.Size = new Size(76, 19);
            this.lblContadorRegistros.TabIndex = 0;
            this.lblContadorRegistros.Text = "0 registros";
            //
            // FrmReportesVentas
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1245, 707);
            // splitContainer (Dock=Fill) se añade primero para que ocupe el espacio que dejan
            // los paneles Dock=Top/Bottom añadidos después.
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.pnlBotones);
            this.Controls.Add(this.pnlFiltros);
            this.Controls.Add(this.pnlEncabezado);
            this.KeyPreview = true;
            this.MinimumSize = new Size(1235, 650);
            this.Name = "FrmReportesVentas";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Reportes de Ventas";
            this.pnlEncabezado.ResumeLayout(false);
            this.pnlFiltros.ResumeLayout(false);
            this.pnlFiltros.PerformLayout();
            this.tlpFila2.ResumeLayout(false);
            this.tlpFila2.PerformLayout();
            this.flpFiltros.ResumeLayout(false);
            this.flpFiltros.PerformLayout();
            this.grpReporte.ResumeLayout(false);
            this.grpReporte.PerformLayout();
            this.grpNumeracion.ResumeLayout(false);
            this.grpNumeracion.PerformLayout();
            this.grpEstadoDian.ResumeLayout(false);
            this.grpEstadoDian.PerformLayout();
            this.grpDesde.ResumeLayout(false);
            this.grpDesde.PerformLayout();
            this.grpHasta.ResumeLayout(false);
            this.grpHasta.PerformLayout();
            this.pnlAcciones.ResumeLayout(false);
            this.pnlAcciones.PerformLayout();
            this.pnlCliente.ResumeLayout(false);
            this.pnlCliente.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvDatos)).EndInit();
            this.pnlBotones.ResumeLayout(false);
            this.pnlBotones.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Report types in the order the combo lists them. Each value has its own case in
        /// AplicarSugeridosFiltros, GenerarReporte and GenerarGrafica, so a new value needs a case
        /// in all three.
        /// </summary>
        public enum TipoReporteVentas
        {
            FacturasDeVenta = 0,
            VentasPorItem = 1,
            NotasCredito = 2,
            ExogenaClientes = 3,
            CuentasPorCobrar = 4
        }
    }
}
