/*
 * Lists the numbering ranges of three fixed document types and runs every action on them:
 * filtering, changing the order or the next number, reviewing gaps and free numbers with the DIAN,
 * adding POS ranges and importing new ranges reported by the DIAN. Load builds the tooltips, the
 * grid columns and the type checkboxes, then CargarResoluciones asks the service for the filtered
 * list and MostrarEnGrid rebuilds the rows, storing each ResolucionFacturaVenta in its row's Tag.
 * Each action reads the selected row's Tag and most reread it by Id. The actions end by reloading
 * the grid, directly or through another helper. The _actualizandoCheckboxes flag is shared state
 * that keeps checkbox changes made by code from cascading into repeated reloads. The next-number
 * change (F2 in the modify menu) alternates between free-number lookups, a DIAN review and
 * ActualizarNumeroActual until the service reports no unconfirmed numbers or a limit or a user
 * answer stops it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;
using FacturacionWindows.Progreso;

namespace FacturacionWindows
{
    /// <summary>
    /// Numbering management screen built on FormBase; it exposes its grid to the base class through
    /// GrillaExportable and keeps all data access behind a single service instance.
    /// </summary>
    public class FrmBuscarNumeraciones : FormBase
    {
        /// <summary>
        /// Created once in the constructor and used for every read, search, update and insert on
        /// this form, so all operations share the same service state.
        /// </summary>
        private readonly ResolucionFacturaVentaService _service;
        /// <summary>
        /// Replaced on every CargarResoluciones call. It becomes an empty list, without calling the
        /// service, when no type is checked. If the service throws, it keeps the previous list.
        /// </summary>
        private List<ResolucionFacturaVenta> _resolucionesActuales;
        /// <summary>
        /// Reentrancy guard. While code changes several checkboxes it stays true, so
        /// ChkTodos_CheckedChanged and ChkTipoIndividual_CheckedChanged return at once instead of
        /// syncing each other and reloading the grid once per box. Every setter resets it in a
        /// finally block.
        /// </summary>
        private bool _actualizandoCheckboxes = false;
        // Lista de checkboxes de tipos de resolución
        private List<CheckBox> _checkboxesTipos = new List<CheckBox>();

        // Aviso propio de F7 al pasar sobre la grilla.
        private ToolTip _toolTipF7Grilla;

        // Modificar Próximo Número (F2): vueltas adicionales permitidas cuando aparecen libres nuevos.
        private const int MAXIMO_VUELTAS_ADICIONALES_F2 = 2;
        // Máximo de números libres que el F2 anula de una vez.
        private const int MAXIMO_LIBRES_F2 = 2000;

        // Medidas del diálogo numérico del F2.
        private const int ALTO_EXTRA_DIALOGO_F2_CON_LIBRE = 50;   // alto extra cuando el diálogo anuncia un libre
        /// <summary>
        /// Width used both to measure the prompt text and to size the label and text box of
        /// MostrarInputBoxNumerico, so the measured height matches how the label wraps.
        /// </summary>
        private const int ANCHO_ETIQUETA_INPUTBOX = 355;          // ancho útil de la etiqueta del InputBox
        /// <summary>
        /// Height the label gets with no extra room. MostrarInputBoxNumerico subtracts it from the
        /// measured text height to decide how much the dialog must grow.
        /// </summary>
        private const int ALTO_BASE_ETIQUETA_INPUTBOX = 70;       // alto de la etiqueta a una línea
        private const int MARGEN_ETIQUETA_INPUTBOX = 4;           // holgura contra la fuente del diálogo

        /// <summary>
        /// Title and message of the progress window shown while SincronizarConSoenac waits for the
        /// DIAN query.
        /// </summary>
        private const string TITULO_PROGRESO_SINCRONIZAR = "Consultando la DIAN";
        private const string MENSAJE_PROGRESO_SINCRONIZAR = "Trayendo las resoluciones de la DIAN (puede tardar hasta 3 minutos)...";
        /// <summary>
        /// Points the base form's exportable grid at the numbering grid.
        /// </summary>
        protected override DataGridView GrillaExportable => dgvResoluciones;

        /// <summary>
        /// InitializeComponent must run first because every following statement touches designer
        /// controls. No data is loaded here: the first load happens in the Load handler, after the
        /// type checkboxes exist.
        /// </summary>
        public FrmBuscarNumeraciones()
        {
            InitializeComponent();
            _service = new ResolucionFacturaVentaService();
            // Base form settings: show the general menu, hide the close button and mark this
            // screen as the active menu item.
            MostrarMenu = true;
            MostrarBotonCerrar = false;
            ItemMenuActivo = MenuItemActivo.BuscarNumeraciones;
            // El menú general queda al fondo del orden de controles.
            if (mnuGeneral != null) Controls.SetChildIndex(mnuGeneral, this.Controls.Count - 1);

            // Título con el verde del tema.
            lblTitulo.ForeColor = BradavelTheme.LegalStrong;

            // Botón primario con el estilo del tema.
            BradavelTheme.StylePrimaryLegal(btnSincronizar);

            // Resaltado de foco en el campo de búsqueda.
            BradavelTheme.WireLegalFocusTint(txtResolucion);

            // chkTodos starts checked from the designer, before this handler is attached, so that
            // initial state triggers no reload.
            chkTodos.CheckedChanged += ChkTodos_CheckedChanged;
            // Checked is set before the handler is attached on the next line, so this assignment
            // does not run AsegurarTiposSeleccionados and CargarResoluciones while
            // _checkboxesTipos is still empty.
            this.chkSoloVigentes.Checked = true;
            this.chkSoloVigentes.CheckedChanged += ChkSoloVigentes_CheckedChanged;
            // A double click on a data row opens the same modify menu as F6 and the Modificar
            // button.
            this.dgvResoluciones.CellDoubleClick += DgvResoluciones_CellDoubleClick;
        }

        /// <summary>
        /// Runs before the focused control and the form's KeyDown see the key. Returning true marks
        /// the key as handled, so any Ctrl combination other than C, V, X and Z reaches neither
        /// control. For example, Ctrl+A is swallowed in the search box.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((keyData & Keys.Control) == Keys.Control)
            {
                // Only the Control flag is removed, so other modifiers stay. Ctrl+Shift+C becomes
                // C|Shift, matches no case and is blocked, while plain Ctrl+C passes through.
                Keys key = keyData & ~Keys.Control;

                // Permitir Ctrl+C/V/X/Z en TextBox
                switch (key)
                {
                    case Keys.C:
                    case Keys.V:
                    case Keys.X:
                    case Keys.Z:
                        return base.ProcessCmdKey(ref msg, keyData);

                    default:
                        return true; // bloquear todos los demás Ctrl+tecla
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The order matters. ConfigurarDataGridView adds the columns MostrarEnGrid writes to by
        /// name, and the checkboxes must exist before CargarResoluciones reads the selected types.
        /// An exception at any step skips the remaining steps and shows one error dialog.
        /// </summary>
        private void FrmBuscarNumeraciones_Load(object? sender, EventArgs e)
        {
            try
            {
                // Actualizar título con el número de versión
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);

                ConfigurarTooltips();
                ConfigurarDataGridView();
                CrearCheckboxesTiposFijos(); // Crear checkboxes de tipos antes de cargar
                CargarResoluciones();

                // El enfoque inicial va al campo de búsqueda.
                txtResolucion.Focus();
            }
            catch (Exception ex)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Gestión de Numeraciones - Bradavel").ConMensaje("Error al cargar el formulario: " + ex.Message).ComoError().ConBotones(BotonesMensaje.OK).ConDetalleTecnico(ex.ToString()).MostrandoDetalleTecnico());
            }
        }

        /// <summary>
        /// The designer sets KeyPreview, so these shortcuts arrive here even when a child control
        /// has focus. Each action shortcut first checks its button's Enabled state, so shortcuts
        /// stop working whenever the button is disabled, as during synchronization. F2 here only
        /// focuses the search box. F2 inside the modify menu means something else.
        /// </summary>
        private void FrmBuscarNumeraciones_KeyDown(object? sender, KeyEventArgs e)
        {
            try
            {
                switch (e.KeyCode)
                {
                    case Keys.F2:
                        // SuppressKeyPress keeps the function key from reaching the focused
                        // control after the shortcut has handled it.
                        e.SuppressKeyPress = true;
                        txtResolucion.Focus();
                        txtResolucion.SelectAll();
                        break;

                    case Keys.F3:
                        e.SuppressKeyPress = true;
                        if (btnBuscar.Enabled) btnBuscar_Click(btnBuscar, EventArgs.Empty);
                        break;

                    case Keys.F6:
                        e.SuppressKeyPress = true;
                        if (btnModificar.Enabled) btnModificar_Click(btnModificar, EventArgs.Empty);
                        break;

                    case Keys.F7:
                        e.SuppressKeyPress = true;
                        if (btnRevisarHuecos.Enabled) btnRevisarHuecos_Click(btnRevisarHuecos, EventArgs.Empty);
                        break;

                    case Keys.F11:
                        e.SuppressKeyPress = true;
                        if (btnAgregarPOS.Enabled) btnAgregarPOS_Click(btnAgregarPOS, EventArgs.Empty);
                        break;

                    case Keys.F12:
                        e.SuppressKeyPress = true;
                        if (btnSincronizar.Enabled) btnSincronizar_Click(btnSincronizar, EventArgs.Empty);
                        break;
                }
            }
            catch (Exception ex)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Gestión de Numeraciones - Bradavel").ConMensaje("Error: " + ex.Message).ComoError().ConBotones(BotonesMensaje.OK).ConDetalleTecnico(ex.ToString()).MostrandoDetalleTecnico());
            }
        }

        /// <summary>
        /// Enter runs the same three steps as the Buscar button: restore the type selection if it
        /// is empty, reload, then move focus to the first row.
        /// </summary>
        private void txtResolucion_KeyDown(object? sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.SuppressKeyPress = true;
                AsegurarTiposSeleccionados();
                CargarResoluciones();
                EnfocarGrillaTrasBusqueda();
            }
        }

        /// <summary>
        /// Tipos de numeración fijos: Factura Electrónica, POS Electrónico y Documento Soporte.
        /// Arrancan todos marcados.
        /// </summary>
        private void CrearCheckboxesTiposFijos()
        {
            // Type codes 7, 4 and 11 are the values passed to the service. They travel in each
            // checkbox's Tag, which ObtenerTiposSeleccionados reads and btnAgregarPOS_Click and
            // SincronizarConSoenac cast back to int.
            var tipos = new[] {
                (Tipo: 7, Nombre: "Factura Electrónica"),
                (Tipo: 4, Nombre: "POS Electrónico"),
                (Tipo: 11, Nombre: "Documento Soporte")
            };

            foreach (var (tipo, nombre) in tipos)
            {
                // Each box starts checked, matching chkTodos, which the designer also starts
                // checked, so the first load includes all three types.
                var chk = new CheckBox
                {
                    AutoSize = true,
                    Checked = true,
                    Font = new Font("Segoe UI", 9),
                    Text = nombre,
                    Tag = tipo,
                    Margin = new Padding(3, 3, 8, 3)
                };

                // The boxes are added to the list and to the flow panel in the same order. In the
                // panel they follow chkTodos, which the designer placed there first.
                chk.CheckedChanged += ChkTipoIndividual_CheckedChanged;
                _checkboxesTipos.Add(chk);
                flpTiposCheckboxes.Controls.Add(chk);
            }
        }

        /// <summary>
        /// Uses two ToolTip instances: one for the fixed controls, and a separate one for the grid
        /// so the grid's F7 hint can be switched off without silencing the buttons' tooltips.
        /// </summary>
        private void ConfigurarTooltips()
        {
            var toolTip = new ToolTip();
            toolTip.SetToolTip(txtResolucion, "Buscar en el texto de resolución (Enter para buscar)");
            toolTip.SetToolTip(btnBuscar, "Buscar resoluciones");
            toolTip.SetToolTip(btnModificar, "F6 - Modificar orden o próximo número.");
            toolTip.SetToolTip(btnAgregarPOS, "F11 - Agregar numeración POS manualmente desde formulario 1876");
            toolTip.SetToolTip(btnSincronizar, "F12 - Consulta la DIAN en tiempo real y trae las resoluciones de FE y Documento Soporte que falten");
            toolTip.SetToolTip(chkTodos, "Seleccionar o deseleccionar todos los tipos");
            toolTip.SetToolTip(chkSoloVigentes, "Mostrar solo resoluciones activas, no vencidas y no agotadas");

            // F7: el mismo texto en el botón y en la grilla.
            const string ayudaF7 = "F7 - Revisar huecos de la numeración seleccionada.\n"
                + "Vigente: consulta a la DIAN los números que no tienen factura en Bradavel.\n"
                + "Vencida o agotada: consulta a la DIAN sus números libres antes de anularlos.";
            // The button and the grid share the same F7 text, so the hint is the same whether the
            // user points at the button or at the list.
            toolTip.SetToolTip(btnRevisarHuecos, ayudaF7);

            _toolTipF7Grilla = new ToolTip();
            _toolTipF7Grilla.SetToolTip(dgvResoluciones, ayudaF7);

            // El aviso de la grilla se apaga sobre las celdas que tienen un texto propio.
            dgvResoluciones.CellMouseEnter += DgvResoluciones_CellMouseEnter;
            // The hint is turned back on when the mouse leaves a cell or the whole grid, so moving
            // from a cell with its own text to a plain cell restores it.
            dgvResoluciones.CellMouseLeave += DgvResoluciones_ReactivarAvisoF7;
            dgvResoluciones.MouseLeave += DgvResoluciones_ReactivarAvisoF7;
        }

        /// <summary>
        /// Only data cells count: header cells (negative row or column index) are skipped. The
        /// cells with their own text are the Próximo Número cells that MostrarLibreEnProximoNumero
        /// fills, so their explanation does not appear on top of the general F7 hint.
        /// </summary>
        private void DgvResoluciones_CellMouseEnter(object? sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0
                && e.ColumnIndex >= 0
                && !string.IsNullOrEmpty(dgvResoluciones.Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText))
            {
                _toolTipF7Grilla.Active = false;
            }
        }

        private void DgvResoluciones_ReactivarAvisoF7(object? sender, EventArgs e)
        {
            _toolTipF7Grilla.Active = true;
        }

        /// <summary>
        /// Must run once after InitializeComponent and before the first MostrarEnGrid, because it
        /// adds three columns that MostrarEnGrid later addresses by name.
        /// </summary>
        private void ConfigurarDataGridView()
        {
            // The grid is filled row by row in MostrarEnGrid, so no columns may be generated from
            // a data source.
            dgvResoluciones.AutoGenerateColumns = false;
            dgvResoluciones.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvResoluciones.MultiSelect = false;
            dgvResoluciones.ReadOnly = true;
            dgvResoluciones.AllowUserToAddRows = false;
            dgvResoluciones.AllowUserToDeleteRows = false;

            // Añadir columna dinámica al DataGridView
            var colRestantes = new DataGridViewTextBoxColumn
            {
                Name = "colRestantes",
                HeaderText = "Números Restantes",
                ReadOnly = true
            };
            // Insertar en posición correcta (después de "Actual")
            dgvResoluciones.Columns.Insert(dgvResoluciones.Columns["colActual"].Index + 1, colRestantes);

            // Agregar columna "Días Restantes" (calculada en datos)
            var colDiasRestantes = new DataGridViewTextBoxColumn
            {
                Name = "colDiasRestantes",
                HeaderText = "Días Restantes",
                ReadOnly = true
            };
            // Inserted at the index colDuracion has, so it sits just before that column. Insertion
            // positions only affect column indexes, because the visual order is set later through
            // DisplayIndex.
            dgvResoluciones.Columns.Insert(dgvResoluciones.Columns["colDuracion"].Index, colDiasRestantes);

            // Columna "Estado" (VIGENTE / POR VENCER / VENCIDA)
            var colEstado = new DataGridViewTextBoxColumn
            {
                Name = "colEstado",
                HeaderText = "Estado",
                ReadOnly = true
            };
            // Inserted right after the expiry date column so the status appears next to the date
            // it depends on.
            dgvResoluciones.Columns.Insert(dgvResoluciones.Columns["colFechaVencimiento"].Index + 1, colEstado);

            // Todas las columnas no ordenables.
            foreach (DataGridViewColumn column in dgvResoluciones.Columns)
                column.SortMode = DataGridViewColumnSortMode.NotSortable;

            // Configurar colores de selección
            dgvResoluciones.DefaultCellStyle.SelectionBackColor = BradavelTheme.LegalMedium;
            // Selection colors are set for normal rows, alternating rows and headers, so a
            // selected row looks the same whether it is even or odd.
            dgvResoluciones.DefaultCellStyle.SelectionForeColor = Color.White;
            dgvResoluciones.AlternatingRowsDefaultCellStyle.SelectionBackColor = BradavelTheme.LegalMedium;
            dgvResoluciones.AlternatingRowsDefaultCellStyle.SelectionForeColor = Color.White;
            dgvResoluciones.ColumnHeadersDefaultCellStyle.SelectionBackColor = BradavelTheme.LegalMedium;
            dgvResoluciones.ColumnHeadersDefaultCellStyle.SelectionForeColor = Color.White;

            // Configurar formato numérico para valores grandes
            var culture = CultureInfo.GetCultureInfo("es-CO");

            // Cambiar encabezados de columnas Desde y Hasta
            dgvResoluciones.Columns["colDesde"].HeaderText = "Número Inicial";
            // Only the header captions change. The column names stay colDesde and colHasta, which
            // the rest of the code uses.
            dgvResoluciones.Columns["colHasta"].HeaderText = "Número Final";

            // Columnas numéricas: alineación Centro
            var numericColumns = new[] { "colDesde", "colHasta", "colActual", "colRestantes", "colDiasRestantes", "colOrden" };
            // These columns get centered text and the N0 format. That works because MostrarEnGrid
            // stores numeric values in them.
            foreach (string colName in numericColumns)
            {
                var column = dgvResoluciones.Columns[colName];
                column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column.DefaultCellStyle.Format = "N0";  // Formato N0 = cero decimales, miles con punto
                column.DefaultCellStyle.FormatProvider = culture;
            }

            // Columna Estado: alineación Centro
            dgvResoluciones.Columns["colEstado"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgvResoluciones.Columns["colEstado"].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

            // Columnas de fecha y prefijo: alineación Centro
            var centeredColumns = new[] { "colPrefijo", "colFechaExpedicion", "colFechaVencimiento" };
            // Prefix and date columns are centered but not formatted: MostrarEnGrid already writes
            // the dates as dd/MM/yyyy text.
            foreach (string colName in centeredColumns)
            {
                var column = dgvResoluciones.Columns[colName];
                column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }

            // Columnas visibles
            dgvResoluciones.Columns["colPrefijo"].Visible = true;
            dgvResoluciones.Columns["colDesde"].Visible = true;
            dgvResoluciones.Columns["colHasta"].Visible = true;
            dgvResoluciones.Columns["colFechaExpedicion"].Visible = true;
            dgvResoluciones.Columns["colFechaVencimiento"].Visible = true;

            // Columnas ocultas por defecto
            dgvResoluciones.Columns["colNumeroResolucion"].Visible = false; // No mostrar número resolución
            // Its values are still filled in MostrarEnGrid even though the column stays hidden.
            dgvResoluciones.Columns["colDuracion"].Visible = false; // Mostramos "Días Restantes" en su lugar

            // DisplayIndex: orden visual de las columnas en el grid
            string[] columnasOrdenadas = new[] {
                "colTipo",
                "colPrefijo",
                "colDesde",
                "colHasta",
                "colActual",
                "colRestantes",
                "colFechaExpedicion",
                "colFechaVencimiento",
                "colDiasRestantes",
                "colEstado",
                "colOrden",
                "colResolucion"
            };

            // Sets the display position by index in this list, independent of the insertion order.
            // Columns missing from the list are hidden ones, so their place is never seen.
            for (int i = 0; i < columnasOrdenadas.Length; i++)
            {
                dgvResoluciones.Columns[columnasOrdenadas[i]].DisplayIndex = i;
            }
        }

        private void ChkTodos_CheckedChanged(object? sender, EventArgs e)
        {
            if (_actualizandoCheckboxes) return;
            _actualizandoCheckboxes = true;
            try
            {
                bool seleccionarTodos = chkTodos.Checked;
                foreach (var chk in _checkboxesTipos)
                {
                    chk.Checked = seleccionarTodos;
                }
            }
            finally
            {
                _actualizandoCheckboxes = false;
            }
            CargarResoluciones();
        }

        /// <summary>
        /// If the user emptied the type selection, all types are checked again first, so changing
        /// the vigentes filter always shows rows of some type. This handler has no guard because
        /// nothing it sets triggers it again.
        /// </summary>
        private void ChkSoloVigentes_CheckedChanged(object? sender, EventArgs e)
        {
            AsegurarTiposSeleccionados();
            CargarResoluciones();
        }

        /// <summary>
        /// Keeps chkTodos in step with the individual boxes. The guard matters here: without it,
        /// setting chkTodos to false after unchecking only POS would fire ChkTodos_CheckedChanged
        /// and uncheck all three boxes.
        /// </summary>
        private void ChkTipoIndividual_CheckedChanged(object? sender, EventArgs e)
        {
            if (_actualizandoCheckboxes) return;
            _actualizandoCheckboxes = true;
            try
            {
                // Si todos están marcados, marcar chkTodos
                bool todosMarcados = _checkboxesTipos.All(chk => chk.Checked);
                chkTodos.Checked = todosMarcados;
            }
            finally
            {
                _actualizandoCheckboxes = false;
            }
            CargarResoluciones();
        }

        private void AsegurarTiposSeleccionados()
        {
            // Si ningún tipo está seleccionado, marcar todos por defecto
            if (_checkboxesTipos.Any(chk => chk.Checked)) return;
            _actualizandoCheckboxes = true;
            try
            {
                chkTodos.Checked = true;
                foreach (var chk in _checkboxesTipos)
                {
                    chk.Checked = true;
                }
            }
            finally
            {
                _actualizandoCheckboxes = false;
            }
        }

        /// <summary>
        /// Chooses one of three sources: no type checked gives an empty list without calling the
        /// service, empty trimmed search text gives every range of the checked types, and any other
        /// text goes to the service search. In each case the vigentes flag is passed along. If the
        /// service throws, MostrarEnGrid is not called and the grid keeps its previous rows.
        /// </summary>
        private void CargarResoluciones()
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                var tiposSeleccionados = ObtenerTiposSeleccionados();
                string textoBusqueda = txtResolucion.Text.Trim();

                if (tiposSeleccionados.Count == 0)
                {
                    _resolucionesActuales = new List<ResolucionFacturaVenta>();
                }
                else if (string.IsNullOrEmpty(textoBusqueda))
                {
                    _resolucionesActuales = _service.ObtenerPorTipos(tiposSeleccionados, chkSoloVigentes.Checked);
                }
                else
                {
                    _resolucionesActuales = _service.Buscar(textoBusqueda, tiposSeleccionados, chkSoloVigentes.Checked);
                }

                MostrarEnGrid(_resolucionesActuales);
            }
            catch (Exception ex)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Error - Bradavel").ConMensaje("Error al cargar resoluciones: " + ex.Message).ComoError().ConBotones(BotonesMensaje.OK).ConDetalleTecnico(ex.ToString()).MostrandoDetalleTecnico());
            }
            finally
            {
                // Restored in finally so an error dialog or exception never leaves the wait cursor
                // on.
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// With no rows, focus stays where it was. Otherwise it selects row 0 and makes its Tipo
        /// cell current. A visible column is needed, because the grid refuses a hidden cell as the
        /// current cell.
        /// </summary>
        private void EnfocarGrillaTrasBusqueda()
        {
            if (dgvResoluciones.Rows.Count == 0) return;

            // Tras la búsqueda el foco pasa a la primera fila de la grilla.
            dgvResoluciones.Focus();
            dgvResoluciones.ClearSelection();
            dgvResoluciones.Rows[0].Selected = true;
            dgvResoluciones.CurrentCell = dgvResoluciones.Rows[0].Cells["colTipo"];
        }

        /// <summary>
        /// Returns the codes of checked boxes in checkbox order (FE, POS, DS). A box whose Tag is
        /// not an int is skipped.
        /// </summary>
        private List<int> ObtenerTiposSeleccionados()
        {
            var tipos = new List<int>();
            foreach (var chk in _checkboxesTipos)
            {
                if (chk.Checked && chk.Tag is int tipo)
                {
                    tipos.Add(tipo);
                }
            }
            return tipos;
        }

        /// <summary>
        /// Rebuilds every row from the given list and stores the source object in each row's Tag,
        /// which the modify, F7 and export paths read back. The next-number lookup runs for POS and
        /// FE rows until one lookup fails. After that, later rows of this load just show the stored
        /// counter, so one failing connection costs a single attempt per load.
        /// </summary>
        private void MostrarEnGrid(List<ResolucionFacturaVenta> resoluciones)
        {
            dgvResoluciones.Rows.Clear();
            Color colorHighlight = Color.FromArgb(200, 225, 255); // Azul grisáceo
            bool primerNumeracionDeVenta = true;

            foreach (var r in resoluciones)
            {
                int rowIndex = dgvResoluciones.Rows.Add();
                DataGridViewRow row = dgvResoluciones.Rows[rowIndex];

                // Extraer número de resolución del texto si es tipo sincronizable con DIAN
                string numeroResolucion = "";
                // Only ranges the DIAN can sync get their resolution number extracted, and it goes
                // to a hidden column.
                if (r.EsSincronizableConDian && !string.IsNullOrEmpty(r.Resolucion))
                {
                    numeroResolucion = ExtraerNumeroResolucion(r.Resolucion);
                }

                // Asignar valores directamente a las celdas por nombre de columna (Index-agnostic)
                row.Cells["colTipo"].Value = r.TipoDescripcion;
                row.Cells["colNumeroResolucion"].Value = numeroResolucion;
                row.Cells["colPrefijo"].Value = r.Prefijo ?? "";
                row.Cells["colDesde"].Value = r.NumeroInicial;
                row.Cells["colHasta"].Value = r.NumeroFinal;
                row.Cells["colActual"].Value = r.NumeroActual;

                // Solo en las numeraciones de venta (POS y FE), y se deja de consultar si una lectura falla.
                if (primerNumeracionDeVenta
                    && (r.Tipo == 4 || r.Tipo == 7))
                {
                    primerNumeracionDeVenta = MostrarLibreEnProximoNumero(row, r);
                }
                row.Cells["colRestantes"].Value = r.Restantes;
                row.Cells["colDiasRestantes"].Value = r.DiasRestantes;
                // Dates are written as text and become empty when missing. The numeric columns
                // keep raw numbers so the N0 format applies.
                row.Cells["colFechaExpedicion"].Value = r.FechaExpedicion?.ToString("dd/MM/yyyy") ?? "";
                row.Cells["colDuracion"].Value = r.DuracionMeses?.ToString() ?? "";
                row.Cells["colFechaVencimiento"].Value = r.FechaVencimiento?.ToString("dd/MM/yyyy") ?? "";
                row.Cells["colOrden"].Value = r.Orden;
                row.Cells["colResolucion"].Value = r.Resolucion;
                row.Cells["colId"].Value = r.Id;
                row.Cells["colIdDIAN"].Value = r.ResolutionIdDian?.ToString() ?? "";

                // Resaltar columna "Actual"
                row.Cells["colActual"].Style.BackColor = colorHighlight;
                row.Cells["colActual"].Style.SelectionBackColor = colorHighlight;
                row.Cells["colActual"].Style.SelectionForeColor = Color.Black;
                row.Cells["colActual"].Style.Font = new Font("Segoe UI", 9, FontStyle.Bold);

                // Resaltar columna "Fecha de Vencimiento"
                row.Cells["colFechaVencimiento"].Style.BackColor = colorHighlight;
                row.Cells["colFechaVencimiento"].Style.SelectionBackColor = colorHighlight;
                row.Cells["colFechaVencimiento"].Style.SelectionForeColor = Color.Black;
                row.Cells["colFechaVencimiento"].Style.Font = new Font("Segoe UI", 9, FontStyle.Bold);

                // Resaltar columnas Hasta, Restantes y Días con el estilo de "Actual"
                var estiloActual = row.Cells["colActual"].Style;
                foreach (var colName in new[] { "colHasta", "colRestantes", "colDiasRestantes" })
                {
                    var cell = row.Cells[colName];
                    cell.Style.BackColor = estiloActual.BackColor;
                    cell.Style.SelectionBackColor = estiloActual.SelectionBackColor;
                    cell.Style.SelectionForeColor = estiloActual.SelectionForeColor;
                    cell.Style.Font = estiloActual.Font;
                }

                // Columna Estado
                var cellEstado = row.Cells["colEstado"];
                // Status order: exhausted wins over expired, which wins over about to expire, and
                // anything else is VIGENTE. A range that is both exhausted and expired shows
                // AGOTADA.
                if (r.EstaAgotada)
                {
                    cellEstado.Value = "AGOTADA";
                    cellEstado.Style.BackColor = Color.FromArgb(255, 205, 210);
                    cellEstado.Style.ForeColor = Color.FromArgb(139, 0, 0);
                    cellEstado.Style.Font = new Font("Segoe UI", 9, FontStyle.Bold);
                }
                else if (r.EstaVencida)
                {
                    cellEstado.Value = "VENCIDA";
                    cellEstado.Style.BackColor = Color.FromArgb(255, 205, 210);
                    cellEstado.Style.ForeColor = Color.FromArgb(139, 0, 0);
                    cellEstado.Style.Font = new Font("Segoe UI", 9, FontStyle.Bold);
                }
                else if (r.EstaPorVencer)
                {
                    // EstaPorVencer is taken to imply a day count. With 0 days the text says it
                    // expires today, with 1 it says 1 día, and with 5 it reads POR VENCER (5
                    // días).
                    int dias = r.DiasParaVencer!.Value;
                    if (dias == 0) cellEstado.Value = "POR VENCER (vence hoy)";
                    else if (dias == 1) cellEstado.Value = "POR VENCER (1 día)";
                    else cellEstado.Value = $"POR VENCER ({dias} días)";
                    cellEstado.Style.BackColor = Color.FromArgb(255, 249, 196);
                    cellEstado.Style.ForeColor = Color.FromArgb(130, 100, 0);
                    cellEstado.Style.Font = new Font("Segoe UI", 9, FontStyle.Bold);
                }
                else
                {
                    cellEstado.Value = "VIGENTE";
                    cellEstado.Style.BackColor = Color.FromArgb(200, 230, 201);
                    cellEstado.Style.ForeColor = Color.FromArgb(27, 94, 32);
                    cellEstado.Style.Font = new Font("Segoe UI", 9, FontStyle.Bold);
                }
                // Selection colors are set equal to the status colors, so a selected row keeps the
                // status color instead of the grid's selection color.
                cellEstado.Style.SelectionBackColor = cellEstado.Style.BackColor;
                cellEstado.Style.SelectionForeColor = cellEstado.Style.ForeColor;

                // Guardar referencia del objeto original en el Tag de la fila
                row.Tag = r;
            }

            // Sizes the columns after all rows exist so the widths fit the longest content,
            // including the three columns added by code.
            dgvResoluciones.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        /// <summary>
        /// Muestra en la columna Próximo Número el número que tomaría la próxima venta (el libre más
        /// viejo o el contador tras sus saltos) con su explicación. Devuelve false si la lectura falla,
        /// para no volver a consultar en las demás filas de esta carga.
        /// </summary>
        private bool MostrarLibreEnProximoNumero(DataGridViewRow row, ResolucionFacturaVenta r)
        {
            // Two paths. A range a new sale can use asks the service for the next number it would
            // take. Any other POS or FE range lists its free numbers with state L and a null third
            // argument. Any exception is logged and returns false, which makes the caller stop
            // querying the remaining rows.
            bool puedeElegirla = PuedeElegirlaUnaVentaNueva(r);
            ResultadoReservaNumero? reserva = null;
            List<NumeroLibre>? libres = null;
            try
            {
                if (puedeElegirla)
                    reserva = _service.ObtenerProximoNumero(r.Id, r.Prefijo ?? "");
                else
                    libres = _service.ObtenerLibresDeLaNumeracion(r.Id, "L", null);
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("WARN", $"Gestión de Numeraciones: no se pudieron consultar los números libres de la numeración {r.Id.ToString(CultureInfo.InvariantCulture)} ({r.Prefijo}); la columna Próximo Número muestra el contador y no se consulta en las demás filas de esta carga: {ex.GetType().Name}: {ex.Message}");
                return false;
            }

            var celda = row.Cells["colActual"];
            if (puedeElegirla)
            {
                // Missing data is not treated as a failure: the cell keeps the counter and true is
                // returned, so later rows still query.
                if (reserva == null
                    || !reserva.Numero.HasValue
                    || !reserva.ContadorLeido.HasValue
                    || !reserva.ContadorTrasSaltos.HasValue
                    || !reserva.SoloGuardarTrasSaltos.HasValue
                    || !reserva.NumeroFinal.HasValue)
                    return true;

                int contadorLeido = reserva.ContadorLeido.Value;
                int contadorTrasSaltos = reserva.ContadorTrasSaltos.Value;
                int soloGuardarTrasSaltos = reserva.SoloGuardarTrasSaltos.Value;
                int numeroFinal = reserva.NumeroFinal.Value;
                // Whether save-only mode is on changes only the tooltip wording, through the extra
                // number passed to the text helpers.
                bool soloGuardar = SoloGuardarHabilitado();

                // Branch order decides what the cell shows. A free number replaces the counter. A
                // jump with no numbers left shows the counter read from storage. A plain jump
                // shows the counter after skips; for example, a counter at 120 that skips to 125
                // shows 125. With no jump, only the save-only tooltip may be added. When no branch
                // applies, the cell keeps the stored counter with no tooltip.
                if (reserva.VieneDeLibre)
                {
                    celda.Value = reserva.Numero.Value;
                    celda.ToolTipText = TextosConfirmacionNumero.AyudaProximoNumeroLibre(r.Prefijo, reserva.Numero.Value,
                        contadorTrasSaltos, numeroFinal, soloGuardar ? soloGuardarTrasSaltos : (int?)null);
                }
                else if (reserva.ContadorSalta && reserva.ContadorSinNumerosEnRango)
                {
                    celda.Value = contadorLeido;
                    celda.ToolTipText = TextosConfirmacionNumero.AyudaProximoNumeroSinNumeros(contadorLeido, numeroFinal);
                }
                else if (reserva.ContadorSalta)
                {
                    celda.Value = contadorTrasSaltos;
                    // The save-only number is passed only when that mode is on and it differs from
                    // the jumped counter, so the tooltip does not repeat the same number twice.
                    celda.ToolTipText = TextosConfirmacionNumero.AyudaProximoNumeroConSalto(contadorLeido, contadorTrasSaltos, numeroFinal,
                        !soloGuardar || soloGuardarTrasSaltos == contadorTrasSaltos ? (int?)null : soloGuardarTrasSaltos);
                }
                else if (soloGuardar && soloGuardarTrasSaltos != contadorLeido)
                {
                    celda.ToolTipText = TextosConfirmacionNumero.AyudaProximoNumeroSoloGuardar(soloGuardarTrasSaltos, numeroFinal);
                }
            }
            else if (libres != null && libres.Count > 0)
            {
                // Reaching here means the range is POS or FE but a new sale cannot use it, so at
                // least one of inactive, exhausted or expired holds, and the final fallback to
                // vencida is reached only when the range is expired. Inactive is named first, then
                // exhausted.
                string condicion = !r.Activo ? "inactiva" : r.EstaAgotada ? "agotada" : "vencida";
                celda.ToolTipText = TextosConfirmacionNumero.AyudaLibresSinUso(r.Prefijo, libres[0].Numero, condicion, r.Activo);
            }
            return true;
        }

        /// <summary>
        /// Usable by a new sale only if active, not expired, not exhausted and of type POS (4) or
        /// FE (7). The grid, the modify menu and the F2 dialog all use this same test.
        /// </summary>
        private static bool PuedeElegirlaUnaVentaNueva(ResolucionFacturaVenta r)
        {
            return r.Activo && !r.EstaVencida && !r.EstaAgotada && (r.Tipo == 4 || r.Tipo == 7);
        }

        /// <summary>
        /// Save-only mode needs both global flags.
        /// </summary>
        private static bool SoloGuardarHabilitado()
        {
            return VariablesGlobales.TieneActualizaciones2026 && VariablesGlobales.PermitirSoloGuardar;
        }

        /// <summary>
        /// Tries three patterns in order and returns the first 10–20 digit run found. First comes a
        /// run after No, No., N° or Número, then a run after Resolución or Resolucion, both
        /// ignoring case. Last comes any such run anywhere in the text. For example, "Resolución
        /// No. 12345678901" yields 12345678901. A 9-digit number never matches, and no match gives
        /// an empty string.
        /// </summary>
        private string ExtraerNumeroResolucion(string textoResolucion)
        {
            if (string.IsNullOrEmpty(textoResolucion)) return "";

            var match = Regex.Match(textoResolucion, @"(?:No\.?|N°|Número)\s*(\d{10,20})", RegexOptions.IgnoreCase);
            if (match.Success) return match.Groups[1].Value;

            match = Regex.Match(textoResolucion, @"Resoluci[oó]n\s+(\d{10,20})", RegexOptions.IgnoreCase);
            if (match.Success) return match.Groups[1].Value;

            match = Regex.Match(textoResolucion, @"(\d{10,20})");
            return match.Success ? match.Groups[1].Value : "";
        }

        /// <summary>
        /// Same sequence as pressing Enter in the search box. The usage scope from
        /// UsageMonitor.Enter is disposed when the handler returns.
        /// </summary>
        private void btnBuscar_Click(object? sender, EventArgs e)
        {
            using var _tel = Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscar");
            AsegurarTiposSeleccionados();
            CargarResoluciones();
            EnfocarGrillaTrasBusqueda();
        }

        private void btnModificar_Click(object? sender, EventArgs e)
        {
            using var _tel = Services.Uso.UsageMonitor.Enter(this, sender, "btnModificar");
            MostrarMenuModificar();
        }

        private void DgvResoluciones_CellDoubleClick(object? sender, DataGridViewCellEventArgs e)
        {
            // Row index -1 is the header row, so double-clicking a header does not open the menu.
            if (e.RowIndex < 0) return;
            MostrarMenuModificar();
        }

        /// <summary>
        /// Builds a small modal menu for the selected row. The row is reread by Id only to label
        /// the next-number button with the current state. If the reread throws or finds nothing,
        /// the row's own data is used. The chosen action receives the row object, and
        /// ModificarNumeroActual rereads it on its own.
        /// </summary>
        private void MostrarMenuModificar()
        {
            try
            {
                if (dgvResoluciones.SelectedRows.Count == 0)
                {
                    FrmMensaje.Error(this, "Debe seleccionar una resolución primero.", null, "Modificar - Bradavel");
                    return;
                }

                var rowSeleccionada = dgvResoluciones.SelectedRows[0];
                var resolucion = rowSeleccionada.Tag as ResolucionFacturaVenta;
                if (resolucion == null) return;

                // Se relee la numeración para consultar su próximo número con el estado actual.
                ResolucionFacturaVenta? numeracionVigente = null;
                try { numeracionVigente = _service.ObtenerPorId(resolucion.Id); }
                catch (Exception ex)
                {
                    LogBradavel.Escribir("WARN", $"Gestión de Numeraciones (menú Modificar): no se pudo releer la numeración {resolucion.Id.ToString(CultureInfo.InvariantCulture)} ({resolucion.Prefijo}); el botón usa la fila de la lista: {ex.GetType().Name}: {ex.Message}");
                }
                numeracionVigente ??= resolucion;

                // Crear formulario personalizado para el menú
                using var frmOpciones = new Form();
                frmOpciones.Text = "Modificar Numeración";
                frmOpciones.Size = new Size(400, 180);
                frmOpciones.StartPosition = FormStartPosition.CenterParent;
                frmOpciones.FormBorderStyle = FormBorderStyle.FixedDialog;
                frmOpciones.MaximizeBox = false;
                frmOpciones.MinimizeBox = false;
                frmOpciones.BackColor = Color.White;
                frmOpciones.KeyPreview = true;

                string? accionSeleccionada = null;

                // ESCAPE cierra sin acción; F1 y F2 eligen la opción
                frmOpciones.KeyDown += (s, ev) =>
                {
                    switch (ev.KeyCode)
                    {
                        case Keys.Escape:
                            frmOpciones.Close();
                            break;
                        case Keys.F1:
                            accionSeleccionada = "Orden";
                            frmOpciones.Close();
                            break;
                        case Keys.F2:
                            accionSeleccionada = "NumeroActual";
                            frmOpciones.Close();
                            break;
                    }
                };

                // Label con el tipo y el número de resolución
                string textoLabel = resolucion.TipoDescripcion;
                string? numeroResolucion = ExtraerNumeroResolucion(resolucion.Resolucion);
                if (!string.IsNullOrEmpty(numeroResolucion))
                    textoLabel += $" - {numeroResolucion}";

                var lblTipo = new Label
                {
                    Text = textoLabel,
                    Font = new Font("Segoe UI", 10F, FontStyle.Bold),
                    Location = new Point(20, 15),
                    Width = 340,
                    Height = 25,
                    ForeColor = BradavelTheme.LegalStrong
                };

                // Botón "Orden"
                var btnOrden = new Button
                {
                    Text = $"Modificar Orden (actual: {resolucion.Orden}) - F1",
                    Location = new Point(20, 50),
                    Width = 340,
                    Height = 35,
                    Font = new Font("Segoe UI", 9),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = BradavelTheme.Legal,
                    ForeColor = Color.White
                };
                btnOrden.FlatAppearance.BorderSize = 0;
                btnOrden.FlatAppearance.MouseOverBackColor = BradavelTheme.LegalLight;
                btnOrden.Click += (s, ev) =>
                {
                    accionSeleccionada = "Orden";
                    frmOpciones.Close();
                };

                // Botón "Próximo Número": su texto dice si el contador salta o hay un libre por delante.
                ResultadoReservaNumero? siguienteDianBoton = PuedeElegirlaUnaVentaNueva(numeracionVigente)
                    ? ConsultarProximoNumero(numeracionVigente, "menú Modificar") : null;
                // A free number ahead or a counter jump both switch the button to the wording that
                // separates the stored counter from the number the next sale will take.
                bool llevaElLibreDelBoton = siguienteDianBoton != null && (siguienteDianBoton.VieneDeLibre || siguienteDianBoton.ContadorSalta);
                var btnProximoNumero = new Button
                {
                    Text = llevaElLibreDelBoton
                        ? TextosConfirmacionNumero.F2BotonContador(numeracionVigente.NumeroActual)
                        : TextosConfirmacionNumero.F2BotonActual(numeracionVigente.NumeroActual),
                    Location = new Point(20, 95),
                    Width = 340,
                    Height = 35,
                    Font = new Font("Segoe UI", 9),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = BradavelTheme.Legal,
                    ForeColor = Color.White
                };
                btnProximoNumero.FlatAppearance.BorderSize = 0;
                btnProximoNumero.FlatAppearance.MouseOverBackColor = BradavelTheme.LegalLight;
                btnProximoNumero.Click += (s, ev) =>
                {
                    accionSeleccionada = "NumeroActual";
                    frmOpciones.Close();
                };

                frmOpciones.Controls.AddRange(new Control[] { lblTipo, btnOrden, btnProximoNumero });
                // Closing the menu with Esc or the window's close box leaves accionSeleccionada
                // null and nothing runs. The chosen action runs only after the menu has closed, so
                // its prompts do not stack on top of it.
                frmOpciones.ShowDialog(this);

                // Procesar acción seleccionada
                if (accionSeleccionada == "Orden")
                {
                    ModificarOrden(resolucion);
                }
                else if (accionSeleccionada == "NumeroActual")
                {
                    ModificarNumeroActual(resolucion);
                }
            }
            catch (Exception ex)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Error - Bradavel").ConMensaje("Error: " + ex.Message).ComoError().ConBotones(BotonesMensaje.OK).ConDetalleTecnico(ex.ToString()).MostrandoDetalleTecnico());
            }
        }

        /// <summary>
        /// The prompt starts on the current order, or 0 when none is set. Cancel or empty input
        /// does nothing. The input box only lets digits through, so the value parses as an int
        /// unless it is too large. The grid reloads only when the service reports success.
        /// </summary>
        private void ModificarOrden(ResolucionFacturaVenta resolucion)
        {
            string mensaje = $"Ingrese el nuevo orden para:\n{resolucion.Prefijo ?? "Sin prefijo"} - {resolucion.TipoDescripcion}\n\nOrden actual: {resolucion.Orden}";
            string titulo = "Modificar Orden";
            string? nuevoOrden = MostrarInputBoxNumerico(mensaje, titulo, resolucion.Orden?.ToString() ?? "0");

            if (string.IsNullOrEmpty(nuevoOrden)) return;

            int orden = int.Parse(nuevoOrden);

            // The global user Id is converted to int for the service's audit fields.
            int idUsuario = Convert.ToInt32(VariablesGlobales.IdUsuario);
            var resultado = _service.ActualizarOrden(resolucion.Id, orden, idUsuario);

            if (resultado.Exito)
            {
                FrmMensaje.Exito(this, resultado.Mensaje, "Éxito - Bradavel");
                CargarResoluciones();
            }
            else
            {
                FrmMensaje.Error(this, resultado.Mensaje, null, "Error - Bradavel");
            }
        }

        /// <summary>
        /// Modificar Próximo Número (F2). Pide el número nuevo dentro del rango; si quedan números libres
        /// desde ese número, pregunta si se anulan, los revisa con la DIAN y solo entonces cambia el contador.
        /// Si durante la revisión aparecen libres nuevos, se repite hasta MAXIMO_VUELTAS_ADICIONALES_F2 veces.
        /// </summary>
        private void ModificarNumeroActual(ResolucionFacturaVenta resolucion)
        {
            // es-CO culture formats the range and counter with thousands separators in the prompt.
            CultureInfo cultContador = CultureInfo.GetCultureInfo("es-CO");
            // Reread so the prompt, the range check and the lookups use stored data, not the
            // possibly stale row. A null result means the range is gone from the active list, so
            // the grid is reloaded.
            ResolucionFacturaVenta? objNumeracion = _service.ObtenerPorId(resolucion.Id);
            if (objNumeracion is null)
            {
                FrmMensaje.Error(this, "La numeración seleccionada ya no está activa. Actualice la búsqueda e intente de nuevo.", null, "Modificar próximo número");
                CargarResoluciones();
                return;
            }

            // El libre que tomaría la próxima venta, o el número al que salta el contador.
            ResultadoReservaNumero? siguienteDian = PuedeElegirlaUnaVentaNueva(objNumeracion)
                ? ConsultarProximoNumero(objNumeracion, "diálogo del F2") : null;
            // numeroConLicencia is set only when the next sale would take a free number.
            // llevaASalto is set when there is no free number but the counter would move to
            // another number that is still within range. For example, with the counter at 120 and
            // the range ending at 200, a reply of 125 is a jump, while 250 is not.
            int? numeroConLicencia = siguienteDian is { VieneDeLibre: true } ? siguienteDian.Numero : null;
            bool llevaASalto = siguienteDian is { VieneDeLibre: false }
                && siguienteDian.Numero.HasValue
                && siguienteDian.Numero.Value != objNumeracion.NumeroActual
                && siguienteDian.Numero.Value <= objNumeracion.NumeroFinal;
            // The non-short-circuit | is harmless because both sides are already computed. The
            // flag tells the question text that a separate counter or free number exists.
            bool hayContadorAparte = numeroConLicencia.HasValue | llevaASalto;

            string strLabelProximo = numeroConLicencia.HasValue
                ? TextosConfirmacionNumero.F2DialogoContadorYLibre(objNumeracion.Prefijo, objNumeracion.NumeroActual, numeroConLicencia.Value)
                : llevaASalto
                    ? TextosConfirmacionNumero.F2DialogoContadorYSalto(objNumeracion.Prefijo, objNumeracion.NumeroActual, siguienteDian!.Numero!.Value)
                    : $"Próximo número: {objNumeracion.NumeroActual.ToString("N0", cultContador)}";
            string strManual = $"Ingrese el próximo número para:\n{objNumeracion.Prefijo ?? "Sin prefijo"} - {objNumeracion.TipoDescripcion}\n\n" +
                               $"Rango válido: {objNumeracion.NumeroInicial.ToString("N0", cultContador)} - {objNumeracion.NumeroFinal.ToString("N0", cultContador)}\n" +
                               $"{strLabelProximo}";
            string strTitulo = "Modificar Próximo Número";

            // The range check inside the input box keeps the value between NumeroInicial and
            // NumeroFinal. The extra height is only a minimum, because MostrarInputBoxNumerico
            // grows the dialog further if the measured text needs it.
            string? strValorIngresado = MostrarInputBoxNumerico(strManual, strTitulo, objNumeracion.NumeroActual.ToString(),
                rangoMinimo: objNumeracion.NumeroInicial, rangoMaximo: objNumeracion.NumeroFinal,
                // El diálogo crece cuando anuncia el libre.
                altoExtra: numeroConLicencia.HasValue ? ALTO_EXTRA_DIALOGO_F2_CON_LIBRE : 0);
            if (string.IsNullOrEmpty(strValorIngresado)) return;

            // The value has already passed the range check, and both limits are ints, so the cast
            // back to int keeps the value.
            int intNuevoActual = (int)long.Parse(strValorIngresado);

            int idUsuario = Convert.ToInt32(VariablesGlobales.IdUsuario);
            string strPrefijoNum = objNumeracion.Prefijo ?? "";
            // Vigente here means active and not expired. An active range that is exhausted still
            // counts as vigente. Among non-vigente ranges, expired is named before inactive.
            bool blnVigente = objNumeracion.Activo && !objNumeracion.EstaVencida;
            string strCondicion = blnVigente ? "vigente" : (objNumeracion.EstaVencida ? "vencida" : "inactiva");

            // Numbers the DIAN review has already settled. They are sent to ActualizarNumeroActual
            // and excluded from the free numbers asked about in later rounds.
            var lstConfirmados = new List<int>();                   // números que la DIAN ya revisó
            // Collects the review results of every round, so the final summary and the decision to
            // reload cover all rounds.
            var revisionLibres = new ResultadoRevisionLibres();      // acumula entre consultas y entre vueltas
            int intVuelta = 0;
            ResultadoActualizarNumeroActual objActualizacion;
            try
            {
                // Free numbers counted from the entered number. None means the counter is updated
                // without any question or DIAN review.
                var objLibresModificar = _service.ObtenerLibresDeLaNumeracion(objNumeracion.Id, "L", intNuevoActual);
                if (objLibresModificar.Count > 0)
                {
                    // More than 2000 free numbers is refused before any question or DIAN call. A
                    // list of 2001 stops here with nothing changed.
                    if (objLibresModificar.Count > MAXIMO_LIBRES_F2)
                    {
                        LogBradavel.Escribir("WARN", $"F2 numeración {objNumeracion.Id.ToString(CultureInfo.InvariantCulture)} ({strPrefijoNum}): no se cambió el contador a {intNuevoActual.ToString(CultureInfo.InvariantCulture)}: hay {objLibresModificar.Count.ToString(CultureInfo.InvariantCulture)} libres desde ese número y el F2 anula como máximo {MAXIMO_LIBRES_F2.ToString(CultureInfo.InvariantCulture)} de una vez");
                        FrmMensaje.Error(this, TextosConfirmacionNumero.F2DemasiadosLibres(strPrefijoNum, intNuevoActual, objLibresModificar.Count, MAXIMO_LIBRES_F2, false), null, "Modificar próximo número");
                        return;
                    }
                    // The user must confirm canceling the listed numbers. Any answer other than Sí
                    // returns without a change and without a reload.
                    if (!PreguntarAnularLibresF2(
                            TextosConfirmacionNumero.F2PreguntaAnular(strPrefijoNum, objNumeracion.NumeroActual, intNuevoActual,
                                objLibresModificar.Select(l => l.Numero).ToList(), blnVigente, strCondicion, hayContadorAparte),
                            TextosConfirmacionNumero.F2DetallePregunta(objNumeracion, strCondicion, intNuevoActual, objLibresModificar)))
                        return;

                    // A false return means RevisarLibresDelF2 has already shown the summary and
                    // reloaded the grid, so the method just ends.
                    if (!RevisarLibresDelF2(objNumeracion, strCondicion, blnVigente, intNuevoActual, objLibresModificar, lstConfirmados, revisionLibres, intVuelta))
                        return;
                }

                // Each pass asks the service to set the counter with the confirmed list. The
                // service reports free numbers that are not in that list as NoConfirmados. With a
                // limit of 2 extra rounds, the service is called at most three times. The third
                // call stops the loop if numbers are still unconfirmed.
                while (true)
                {
                    objActualizacion = _service.ActualizarNumeroActual(objNumeracion.Id, intNuevoActual, idUsuario, strPrefijoNum, blnVigente, lstConfirmados);
                    if (objActualizacion.NoConfirmados.Count == 0)
                        break;

                    // The limit is checked before the counter grows, so a result with unconfirmed
                    // numbers after the second extra round shows an error summary and ends. The
                    // grid reloads only if the DIAN was consulted.
                    if (intVuelta >= MAXIMO_VUELTAS_ADICIONALES_F2)
                    {
                        LogBradavel.Escribir("WARN", $"F2 numeración {objNumeracion.Id.ToString(CultureInfo.InvariantCulture)} ({strPrefijoNum}): no se cambió el contador a {intNuevoActual.ToString(CultureInfo.InvariantCulture)}: siguen apareciendo libres sin confirmar tras {intVuelta.ToString(CultureInfo.InvariantCulture)} vueltas adicionales: {ListaParaLogF2(objActualizacion.NoConfirmados)}");
                        MostrarResumenF2(objNumeracion, strCondicion, blnVigente, intNuevoActual, lstConfirmados, intVuelta, revisionLibres, objActualizacion,
                            "Mientras se revisaba, cambiaron los números libres de esta numeración: el próximo número no se cambió y no se anuló ningún número. Vuelva a intentarlo.",
                            TipoMensaje.Error, TextosConfirmacionNumero.FotoDelResumenF2.No);
                        if (revisionLibres.Resultados.Count > 0) CargarResoluciones();
                        return;
                    }

                    intVuelta++;
                    // The free numbers are read again and the confirmed ones removed. If none
                    // remain, the round still counts and the service is called again.
                    var libresRestantes = _service.ObtenerLibresDeLaNumeracion(objNumeracion.Id, "L", intNuevoActual)
                        .FindAll(l => !lstConfirmados.Contains(l.Numero));
                    if (libresRestantes.Count == 0) continue;

                    // The cap counts confirmed plus newly appeared numbers. For example, 1990
                    // confirmed plus 11 new ones is 2001 and stops the change.
                    if (lstConfirmados.Count + libresRestantes.Count > MAXIMO_LIBRES_F2)
                    {
                        LogBradavel.Escribir("WARN", $"F2 numeración {objNumeracion.Id.ToString(CultureInfo.InvariantCulture)} ({strPrefijoNum}): no se cambió el contador a {intNuevoActual.ToString(CultureInfo.InvariantCulture)}: con los libres que aparecieron suman {(lstConfirmados.Count + libresRestantes.Count).ToString(CultureInfo.InvariantCulture)} y el F2 anula como máximo {MAXIMO_LIBRES_F2.ToString(CultureInfo.InvariantCulture)} de una vez: {ListaParaLogF2(libresRestantes.Select(l => l.Numero).ToList())}");
                        MostrarResumenF2(objNumeracion, strCondicion, blnVigente, intNuevoActual, lstConfirmados, intVuelta, revisionLibres, objActualizacion,
                            TextosConfirmacionNumero.F2DemasiadosLibres(strPrefijoNum, intNuevoActual,
                                lstConfirmados.Count + libresRestantes.Count, MAXIMO_LIBRES_F2, lstConfirmados.Count > 0),
                            TipoMensaje.Error, TextosConfirmacionNumero.FotoDelResumenF2.No);
                        if (revisionLibres.Resultados.Count > 0) CargarResoluciones();
                        return;
                    }
                    // Nothing confirmed yet means the user has not been asked about any number,
                    // for example when none were free at first. In that case the full first
                    // question is shown instead of the one about newly appeared numbers.
                    bool esLaPrimeraVuelta = lstConfirmados.Count == 0;
                    string strPreguntaNoConfirmados = esLaPrimeraVuelta
                        ? TextosConfirmacionNumero.F2PreguntaAnular(strPrefijoNum, objNumeracion.NumeroActual, intNuevoActual,
                            libresRestantes.Select(l => l.Numero).ToList(), blnVigente, strCondicion, hayContadorAparte)
                        : TextosConfirmacionNumero.F2PreguntaNoConfirmados(strPrefijoNum, intNuevoActual, libresRestantes.Select(l => l.Numero).ToList(), blnVigente, strCondicion);
                    // Declining logs at INFO, shows a summary that says nothing changed, and
                    // reloads only if some DIAN result exists.
                    if (!PreguntarAnularLibresF2(strPreguntaNoConfirmados,
                            TextosConfirmacionNumero.F2DetallePregunta(objNumeracion, strCondicion, intNuevoActual, libresRestantes)))
                    {
                        LogBradavel.Escribir("INFO", $"F2 numeración {objNumeracion.Id.ToString(CultureInfo.InvariantCulture)} ({strPrefijoNum}): no se cambió el contador a {intNuevoActual.ToString(CultureInfo.InvariantCulture)}" +
                            (esLaPrimeraVuelta
                                ? ": el usuario no aceptó anular los libres: "
                                : ": el usuario no aceptó anular los libres que aparecieron: ") +
                            ListaParaLogF2(libresRestantes.Select(l => l.Numero).ToList()));
                        MostrarResumenF2(objNumeracion, strCondicion, blnVigente, intNuevoActual, lstConfirmados, intVuelta, revisionLibres, objActualizacion,
                            "El próximo número no se cambió y no se anuló ningún número.",
                            null, TextosConfirmacionNumero.FotoDelResumenF2.No);
                        if (revisionLibres.Resultados.Count > 0) CargarResoluciones();
                        return;
                    }

                    if (!RevisarLibresDelF2(objNumeracion, strCondicion, blnVigente, intNuevoActual, libresRestantes, lstConfirmados, revisionLibres, intVuelta))
                        return;
                }
            }
            catch (Exception exProceso)
            {
                LogBradavel.Escribir("ERROR", $"F2 numeración {objNumeracion.Id.ToString(CultureInfo.InvariantCulture)} ({strPrefijoNum}): no se cambió el contador a {intNuevoActual.ToString(CultureInfo.InvariantCulture)}: {exProceso}");
                MostrarResumenF2(objNumeracion, strCondicion, blnVigente, intNuevoActual, lstConfirmados, intVuelta,
                    revisionLibres, new ResultadoActualizarNumeroActual { Mensaje = "falla antes de cambiar el contador", DetalleTecnico = exProceso.ToString() },
                    "Una falla inesperada detuvo el cambio del próximo número: no se cambió y no se anuló ningún número. Vuelva a intentarlo.",
                    TipoMensaje.Error, TextosConfirmacionNumero.FotoDelResumenF2.SiSeRepite);
                if (revisionLibres.Resultados.Count > 0) CargarResoluciones();
                return;
            }

            // A failed update with technical detail is logged as ERROR because it is unknown
            // whether the counter changed, and the grid is reloaded so it shows what was stored.
            // Without detail it is logged as WARN. With no DIAN results, a plain error is shown
            // and the grid reloads only in the unknown case. With DIAN results, a summary is shown
            // and the grid is always reloaded.
            if (!objActualizacion.Exito)
            {
                // Con detalle técnico no se sabe si el cambio quedó aplicado.
                bool logSinConfirmar = !string.IsNullOrEmpty(objActualizacion.DetalleTecnico);
                LogBradavel.Escribir(logSinConfirmar ? "ERROR" : "WARN", $"F2 numeración {objNumeracion.Id.ToString(CultureInfo.InvariantCulture)} ({strPrefijoNum}): " +
                    (logSinConfirmar ? "no se pudo confirmar si se cambió el contador a " : "no se cambió el contador a ") +
                    $"{intNuevoActual.ToString(CultureInfo.InvariantCulture)}: {objActualizacion.Mensaje}" + (logSinConfirmar ? " | " + objActualizacion.DetalleTecnico : ""));
                if (revisionLibres.Resultados.Count == 0)
                {
                    if (!logSinConfirmar) FrmMensaje.Error(this, objActualizacion.Mensaje, null, "Error - Bradavel");
                    else
                    {
                        FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Error - Bradavel")
                            .ConMensaje(TextosConfirmacionNumero.F2SinConfirmarSiSeAplico(strPrefijoNum))
                            .ComoError().ConBotones(BotonesMensaje.OK).ConDetalleTecnico(objActualizacion.DetalleTecnico)
                            .MostrandoDetalleTecnico());
                        CargarResoluciones();
                    }
                }
                else if (logSinConfirmar)
                {
                    MostrarResumenF2(objNumeracion, strCondicion, blnVigente, intNuevoActual, lstConfirmados, intVuelta,
                        revisionLibres, objActualizacion,
                        TextosConfirmacionNumero.F2SinConfirmarSiSeAplico(strPrefijoNum),
                        TipoMensaje.Error, TextosConfirmacionNumero.FotoDelResumenF2.SiSeRepite);
                    CargarResoluciones();
                }
                else
                {
                    // The service message gets a period only when it lacks one: "Rango inválido"
                    // becomes "Rango inválido. No se anuló ningún número.", while "Listo." keeps
                    // its own period.
                    string strParrafo = (objActualizacion.Mensaje ?? "").TrimEnd();
                    MostrarResumenF2(objNumeracion, strCondicion, blnVigente, intNuevoActual, lstConfirmados, intVuelta,
                        revisionLibres, objActualizacion,
                        strParrafo + (strParrafo.EndsWith(".") ? "" : ".") + " No se anuló ningún número.",
                        TipoMensaje.Error, TextosConfirmacionNumero.FotoDelResumenF2.No);
                    CargarResoluciones();
                }
                return;
            }

            // Numbers the DIAN reported as occupied go into the success log next to the numbers
            // the service annulled and revived.
            var abandonados = revisionLibres.Resultados
                .Where(r => r.Desenlace == DesenlaceLibreNoVigente.Ocupado).Select(r => r.Libre.Numero).ToList();
            LogBradavel.Escribir("INFO", $"F2 numeración {objNumeracion.Id.ToString(CultureInfo.InvariantCulture)} ({strPrefijoNum}, {strCondicion}): contador leído {objNumeracion.NumeroActual.ToString(CultureInfo.InvariantCulture)} -> {intNuevoActual.ToString(CultureInfo.InvariantCulture)} | anulados: {ListaParaLogF2(objActualizacion.Anulados)} | revividos: {ListaParaLogF2(objActualizacion.Revividos)} | revividos al reabrir la agotada: {ListaParaLogF2(objActualizacion.RevividosAlReabrirAgotada)} | ocupados en la DIAN: {ListaParaLogF2(abandonados)} | vueltas adicionales: {intVuelta.ToString(CultureInfo.InvariantCulture)}");
            // Numbers annulled by the counter change without a DIAN answer get their own warning
            // line in the log.
            var sinRespuesta = TextosConfirmacionNumero.F2AnuladosSinRespuesta(revisionLibres, objActualizacion);
            if (sinRespuesta.Count > 0)
                LogBradavel.Escribir("WARN", $"F2 numeración {objNumeracion.Id.ToString(CultureInfo.InvariantCulture)} ({strPrefijoNum}): anulados por el contador sin que la DIAN confirmara que no los tiene: {ListaParaLogF2(sinRespuesta)}");

            // El aviso final se toma de una consulta hecha después del cambio.
            ResultadoReservaNumero? siguienteLibreFinal = null;
            // Queried only for vigente POS and FE ranges, after the update, so the closing message
            // describes the state after the change, not the state before it.
            if (blnVigente && (objNumeracion.Tipo == 4 || objNumeracion.Tipo == 7))
                siguienteLibreFinal = ConsultarProximoNumero(objNumeracion, "Éxito del F2");
            int? libreAlCerrarFinal = siguienteLibreFinal is { VieneDeLibre: true } ? siguienteLibreFinal.Numero : null;
            // Same jump rule as before the change, but compared with the new counter. For example,
            // a new counter of 300 with a reply of 305 inside the range means a pending jump to
            // 305.
            int? saltoAlCerrarFinal = siguienteLibreFinal is { VieneDeLibre: false }
                && siguienteLibreFinal.Numero is int nxtFinal
                && nxtFinal != intNuevoActual
                && nxtFinal <= objNumeracion.NumeroFinal ? siguienteLibreFinal.Numero : null;
            // When a free number or a jump is pending, a generic counter-updated text replaces the
            // service message, and the pending number is added below it.
            string strMensajeExitoFinal = (libreAlCerrarFinal.HasValue || saltoAlCerrarFinal.HasValue)
                ? TextosConfirmacionNumero.F2ContadorActualizado(intNuevoActual)
                : objActualizacion.Mensaje;
            // A plain success dialog is used when nothing was reviewed, annulled or revived. A
            // pending free number is mentioned in preference to a jump. Anything else gets the
            // full summary with both pending values.
            if (revisionLibres.Resultados.Count == 0 && objActualizacion.Anulados.Count == 0 && objActualizacion.Revividos.Count == 0 && objActualizacion.RevividosAlReabrirAgotada.Count == 0)
                FrmMensaje.Exito(this, strMensajeExitoFinal + (libreAlCerrarFinal is int landaFinal ? "\n\n" + TextosConfirmacionNumero.F2LibrePendiente(objNumeracion.Prefijo, landaFinal) : saltoAlCerrarFinal is int saltoDeFinal ? "\n\n" + TextosConfirmacionNumero.F2SaltoPendiente(objNumeracion.Prefijo, saltoDeFinal) : ""), "Éxito - Bradavel");
            else
                MostrarResumenF2(objNumeracion, strCondicion, blnVigente, intNuevoActual, lstConfirmados, intVuelta, revisionLibres, objActualizacion, strMensajeExitoFinal,
                    null, TextosConfirmacionNumero.FotoDelResumenF2.No, libreAlCerrarFinal, saltoAlCerrarFinal);
            // The grid reloads after every successful change, whichever message was shown.
            CargarResoluciones();
        }

        /// <summary>Pregunta Sí/No con el estilo de la aplicación; el botón por defecto es el segundo.</summary>
        private bool PreguntarAnularLibresF2(string strCuerpo, string strDetalle)
        {
            ResultadoMensaje enuResultado = FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Anular números libres")
                .ConMensaje(strCuerpo).ComoPregunta().ConBotones(BotonesMensaje.SiNo).ConBotonPorDefecto(2)
                .ConDetalleTecnico(strDetalle).MostrandoDetalleTecnico().ConAnchoMaximo(800).ConAnchoAjustadoAlDetalle());
            return enuResultado == ResultadoMensaje.Si;
        }

        /// <summary>
        /// Runs one DIAN review of the given free numbers inside the PrioridadInterbloqueo.Baja
        /// scope. It merges the results into the shared accumulator and keeps the first query that
        /// cut a review. Numbers to cancel with the counter and numbers found occupied both become
        /// confirmed. It returns true only when the review was not canceled, had no error and was
        /// not cut. In every other case it shows the summary, reloads the grid and returns false.
        /// </summary>
        private bool RevisarLibresDelF2(ResolucionFacturaVenta numeracion, string strCondicion, bool blnVigente,
            int intNuevo, List<NumeroLibre> lstLibres,
            List<int> lstConfirmados, ResultadoRevisionLibres objRevision, int intVuelta)
        {
            ResultadoRevisionLibres objConsulta;
            using (PrioridadInterbloqueo.Baja("revisión de libres (F2)"))
            {
                objConsulta = new BarridoHuecosService().RevisarLibresAntesDeAnular(this, numeracion, lstLibres, strCondicion, false);
            }
            objRevision.Resultados.AddRange(objConsulta.Resultados);
            // ??= keeps the first cutting query across rounds, so later rounds do not replace the
            // one the summary reports.
            objRevision.ConsultaQueCorto ??= objConsulta.ConsultaQueCorto;
            lstConfirmados.AddRange(objConsulta.Resultados
                .Where(r => r.Desenlace == DesenlaceLibreNoVigente.SeAnulaConElContador
                         || r.Desenlace == DesenlaceLibreNoVigente.Ocupado)
                .Select(r => r.Libre.Numero));

            if (!objConsulta.Cancelado && string.IsNullOrEmpty(objConsulta.Error) && objConsulta.ConsultaQueCorto == null)
                return true;
            objRevision.Cancelado = objConsulta.Cancelado;
            objRevision.Error = objConsulta.Error;
            bool blnFallaLocal = !string.IsNullOrEmpty(objConsulta.Error);
            // A user cancel or a local error both say nothing changed. Only the local error is
            // shown as an error with a photo hint if it repeats. A cancel leaves the type null so
            // MostrarResumenF2 chooses it.
            if (objConsulta.Cancelado || blnFallaLocal)
            {
                LogBradavel.Escribir("WARN", $"F2 numeración {numeracion.Id.ToString(CultureInfo.InvariantCulture)} ({numeracion.Prefijo}): no se cambió el contador a {intNuevo.ToString(CultureInfo.InvariantCulture)}: " +
                    (blnFallaLocal
                        ? $"una falla cortó la consulta a la DIAN: {objConsulta.Error}"
                        : "el usuario canceló la consulta a la DIAN"));
                MostrarResumenF2(numeracion, strCondicion, blnVigente, intNuevo, lstConfirmados, intVuelta, objRevision, null,
                    blnFallaLocal
                        ? "Una falla inesperada detuvo el cambio del próximo número: no se cambió y no se anuló ningún número. Vuelva a intentarlo."
                        : "Se canceló la consulta a la DIAN: el próximo número no se cambió y no se anuló ningún número.",
                    blnFallaLocal ? TipoMensaje.Error : (TipoMensaje?)null,
                    blnFallaLocal ? TextosConfirmacionNumero.FotoDelResumenF2.SiSeRepite : TextosConfirmacionNumero.FotoDelResumenF2.No);
            }
            else
            {
                // Se lee el documento y la clase de falla de la consulta que cortó la revisión.
                var consultaQueCorto = objConsulta.ConsultaQueCorto;
                // Finds the result whose last response is the same object as the cutting query.
                // Its document is preferred, and the query's own document is the fallback.
                var ultimo = objConsulta.Resultados.Find(r => ReferenceEquals(r.UltimaRespuesta, consultaQueCorto));
                string strDocumentoCorto = ultimo != null ? ultimo.Documento : consultaQueCorto.Documento;
                var claseFallaCorto = ClasesFallaEnvio.CategoriaDeLogs(consultaQueCorto).GetValueOrDefault();
                // The failure class sets the photo hint: a rejection always asks for one, a local
                // failure asks only if it repeats, and other classes do not ask.
                TextosConfirmacionNumero.FotoDelResumenF2 enuFotoFallaConsulta =
                    claseFallaCorto == CategoriaFallaServidor.Rechazo ? TextosConfirmacionNumero.FotoDelResumenF2.Siempre
                    : claseFallaCorto == CategoriaFallaServidor.FallaLocal ? TextosConfirmacionNumero.FotoDelResumenF2.SiSeRepite
                    : TextosConfirmacionNumero.FotoDelResumenF2.No;
                LogBradavel.Escribir("WARN", $"F2 numeración {numeracion.Id.ToString(CultureInfo.InvariantCulture)} ({numeracion.Prefijo}): no se cambió el contador a {intNuevo.ToString(CultureInfo.InvariantCulture)}: no se pudo consultar a la DIAN {strDocumentoCorto}: {DiagnosticoReserva.Sanear(TextosConfirmacionNumero.DescribirRespuesta(consultaQueCorto))}");
                MostrarResumenF2(numeracion, strCondicion, blnVigente, intNuevo, lstConfirmados, intVuelta, objRevision, null,
                    TextosConfirmacionNumero.F2SinConsulta(consultaQueCorto, strDocumentoCorto),
                    TipoMensaje.Error, enuFotoFallaConsulta);
            }
            CargarResoluciones();
            return false;
        }

        /// <summary>
        /// Aviso final del F2 con el resumen de lo anulado, revivido y no confirmado, y el detalle técnico.
        /// </summary>
        private void MostrarResumenF2(ResolucionFacturaVenta numeracion, string strCondicion, bool blnVigente,
            int intNuevo, List<int> lstConfirmados, int intVueltas,
            ResultadoRevisionLibres? objRevision, ResultadoActualizarNumeroActual? objActualizacion,
            string strEncabezado, TipoMensaje? enuTipo,
            TextosConfirmacionNumero.FotoDelResumenF2 enuFoto,
            int? intLibrePendiente = null, int? intSaltoPendiente = null)
        {
            // Solo una actualización exitosa entra al resumen como aplicada.
            bool blnActualizacionOK = objActualizacion != null && objActualizacion.Exito;
            string strMensaje = TextosConfirmacionNumero.F2Resumen(strEncabezado, enuFoto, numeracion.Prefijo ?? "", strCondicion, blnVigente, objRevision,
                blnActualizacionOK ? objActualizacion : null, out bool blnAdvertencia, intLibrePendiente, intSaltoPendiente);
            TipoMensaje enuTipoFinal = enuTipo ?? (blnAdvertencia ? TipoMensaje.Advertencia
                : blnActualizacionOK ? TipoMensaje.Exito : TipoMensaje.Informacion);
            FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Modificar próximo número")
                .ConMensaje(strMensaje)
                .ConTipo(enuTipoFinal)
                .ConBotones(BotonesMensaje.OK)
                .ConDetalleTecnico(TextosConfirmacionNumero.F2DetalleResumen(numeracion, strCondicion, intNuevo, lstConfirmados, intVueltas, objRevision, objActualizacion, intLibrePendiente, intSaltoPendiente)).MostrandoDetalleTecnico().ConAnchoMaximo(800).ConAnchoAjustadoAlDetalle());
        }

        /// <summary>
        /// Consulta el próximo número de la numeración; si falla, lo deja en el log y devuelve null.
        /// </summary>
        private ResultadoReservaNumero? ConsultarProximoNumero(ResolucionFacturaVenta numeracion, string strMomento)
        {
            try
            {
                return _service.ObtenerProximoNumero(numeracion.Id, numeracion.Prefijo ?? "");
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("WARN", $"Gestión de Numeraciones ({strMomento}): no se pudo consultar el número libre de la numeración {numeracion.Id.ToString(CultureInfo.InvariantCulture)} ({numeracion.Prefijo}); se muestra el texto sin él: {ex.GetType().Name}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// An empty list gives "ninguno". Otherwise the numbers are joined with commas in invariant
        /// culture, so [5, 9] becomes "5,9" with no thousands separators in the log.
        /// </summary>
        private static string ListaParaLogF2(List<int> lstNumeros) =>
            lstNumeros.Count == 0 ? "ninguno" : string.Join(",", lstNumeros.Select(n => n.ToString(CultureInfo.InvariantCulture)).ToArray());

        /// <summary>
        /// Returns the entered digits, or null on cancel, Esc or the close box. The range is
        /// enforced only when both limits are given. The F2 dialog and continuation numbers pass
        /// limits, and the order prompt does not.
        /// </summary>
        private string? MostrarInputBoxNumerico(string mensaje, string titulo, string valorDefecto,
            long? rangoMinimo = null, long? rangoMaximo = null, int altoExtra = 0)
        {
            // El alto extra crece lo necesario para que el mensaje quepa completo en la etiqueta.
            var fuente = new Font("Segoe UI", 9F);
            // The text is measured at the label's width with unlimited height, wrapping as a
            // TextBox would, so the result is the height the label needs.
            int altoPrimera = TextRenderer.MeasureText(mensaje, fuente,
                new Size(ANCHO_ETIQUETA_INPUTBOX, int.MaxValue),
                TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl).Height;
            // Extra height is the larger of the caller's value and the measured overflow. A
            // message measuring 110 px gives 110 + 4 − 70 = 44, while a caller value of 50 keeps
            // 50. A short 40 px message gives a negative overflow, so the caller's value stays.
            // The form, the label and the positions of the text box and buttons all add the same
            // extra height.
            altoExtra = Math.Max(altoExtra, altoPrimera + MARGEN_ETIQUETA_INPUTBOX - ALTO_BASE_ETIQUETA_INPUTBOX);
            string? resultado = null;
            using (var frm = new Form())
            {
                frm.Text = titulo;
                frm.Size = new Size(400, 200 + altoExtra);
                frm.StartPosition = FormStartPosition.CenterParent;
                frm.FormBorderStyle = FormBorderStyle.FixedDialog;
                frm.MaximizeBox = false;
                frm.MinimizeBox = false;
                frm.BackColor = Color.White;
                frm.KeyPreview = true;

                var lblMensaje = new Label
                {
                    Text = mensaje,
                    Location = new Point(15, 15),
                    Size = new Size(ANCHO_ETIQUETA_INPUTBOX, ALTO_BASE_ETIQUETA_INPUTBOX + altoExtra),
                    Font = fuente
                };

                var txtValor = new TextBox
                {
                    Text = valorDefecto,
                    Location = new Point(15, 90 + altoExtra),
                    Size = new Size(ANCHO_ETIQUETA_INPUTBOX, 30),
                    Font = new Font("Segoe UI", 10)
                };
                // Blocks printable non-digit keys. Control characters such as backspace and Ctrl
                // shortcuts still pass.
                txtValor.KeyPress += (s, e) =>
                {
                    if (!char.IsDigit(e.KeyChar) && e.KeyChar != 8 && !char.IsControl(e.KeyChar))
                    {
                        e.Handled = true;
                    }
                };

                // Quitar caracteres no numéricos que lleguen por pegado (Ctrl+V o clic derecho)
                txtValor.TextChanged += (s, e) =>
                {
                    var limpio = new string(txtValor.Text.Where(char.IsDigit).ToArray());
                    if (txtValor.Text != limpio)
                    {
                        int pos = txtValor.SelectionStart;
                        txtValor.Text = limpio;
                        txtValor.SelectionStart = Math.Min(pos, limpio.Length);
                    }
                };

                // Keeps the dialog open on empty input, on digits that do not fit a long (more
                // than 19 digits, for example), or on a value outside the range. resultado is set
                // only after every check passes.
                Action validarYAceptar = () =>
                {
                    if (string.IsNullOrEmpty(txtValor.Text))
                    {
                        FrmMensaje.Error(frm, "Debe ingresar un valor.", null, "Validación - Bradavel");
                        txtValor.Focus();
                        return;
                    }

                    if (!long.TryParse(txtValor.Text, out long valorNum))
                    {
                        FrmMensaje.Error(frm, "Debe ingresar un número válido.", null, "Validación - Bradavel");
                        txtValor.Focus();
                        return;
                    }

                    if (rangoMinimo.HasValue && rangoMaximo.HasValue)
                    {
                        if (valorNum < rangoMinimo.Value || valorNum > rangoMaximo.Value)
                        {
                            CultureInfo ci = CultureInfo.GetCultureInfo("es-CO");
                            FrmMensaje.Error(frm, $"El número debe estar entre {rangoMinimo.Value.ToString("N0", ci)} y {rangoMaximo.Value.ToString("N0", ci)}.", null, "Validación - Bradavel");
                            txtValor.Focus();
                            txtValor.SelectAll();
                            return;
                        }
                    }

                    resultado = txtValor.Text;
                    frm.Close();
                };

                var btnAceptar = new Button
                {
                    Text = "Aceptar (F12)",
                    Location = new Point(150, 125 + altoExtra),
                    Size = new Size(110, 30),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = BradavelTheme.LegalStrong,
                    ForeColor = Color.White
                };
                btnAceptar.FlatAppearance.BorderSize = 0;
                btnAceptar.FlatAppearance.MouseOverBackColor = BradavelTheme.Legal;
                btnAceptar.Click += (s, e) => validarYAceptar();

                var btnCancelar = new Button
                {
                    Text = "Cancelar (Esc)",
                    Location = new Point(265, 125 + altoExtra),
                    Size = new Size(105, 30),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = BradavelTheme.Legal,
                    ForeColor = Color.White
                };
                btnCancelar.FlatAppearance.BorderSize = 0;
                btnCancelar.FlatAppearance.MouseOverBackColor = BradavelTheme.LegalLight;
                btnCancelar.Click += (s, e) =>
                {
                    resultado = null;
                    frm.Close();
                };

                // Enter and F12 both accept through the same validation. SuppressKeyPress keeps
                // Enter from reaching the text box afterwards.
                frm.KeyDown += (s, e) =>
                {
                    if (e.KeyCode == Keys.Escape)
                    {
                        resultado = null;
                        frm.Close();
                    }
                    else if (e.KeyCode == Keys.F12 || e.KeyCode == Keys.Enter)
                    {
                        e.SuppressKeyPress = true;
                        validarYAceptar();
                    }
                };

                frm.Controls.AddRange(new Control[] { lblMensaje, txtValor, btnAceptar, btnCancelar });
                // resultado stays null unless validation set it, so closing the window any other
                // way counts as cancel.
                frm.ShowDialog(this);
            }
            return resultado;
        }

        /// <summary>
        /// Revisión de huecos (F7): en una numeración vigente revisa los huecos con la DIAN; en una
        /// vencida o agotada revisa sus números libres antes de anularlos.
        /// </summary>
        private void btnRevisarHuecos_Click(object? sender, EventArgs e)
        {
            // The usage scope wraps the F7 review and is disposed when the handler returns.
            using var _tel = Services.Uso.UsageMonitor.Enter(this, sender, "btnRevisarHuecos");
            RevisarHuecosDeLaSeleccionada();
        }

        /// <summary>
        /// Only POS and FE ranges are reviewed. The range is reread by Id and routed by its stored
        /// state: not expired and not exhausted goes to the gap review, even if inactive, while
        /// others go to the free-number review, named agotada in preference to vencida. Any
        /// exception is logged at ERROR and shown as a generic retry message.
        /// </summary>
        private void RevisarHuecosDeLaSeleccionada()
        {
            try
            {
                if (dgvResoluciones.SelectedRows.Count == 0)
                {
                    FrmMensaje.Error(this, "Seleccione primero una numeración en la lista.", null, "Revisar huecos de numeración");
                    return;
                }
                var resolucion = dgvResoluciones.SelectedRows[0].Tag as ResolucionFacturaVenta;
                if (resolucion == null) return;

                // Solo POS y FE tienen la revisión con la DIAN.
                if (resolucion.Tipo != 4 && resolucion.Tipo != 7)
                {
                    FrmMensaje.Error(this, TextosConfirmacionNumero.F7TipoNoAplica(resolucion.TipoDescripcion), null, "Revisar huecos de numeración");
                    return;
                }

                // Se relee la numeración para trabajar con su estado actual.
                var numeracionVigente = _service.ObtenerPorId(resolucion.Id);
                if (numeracionVigente == null)
                {
                    FrmMensaje.Error(this, "La numeración seleccionada ya no está activa. Actualice la búsqueda e intente de nuevo.", null, "Revisar huecos de numeración");
                    CargarResoluciones();
                    return;
                }

                if (!numeracionVigente.EstaVencida && !numeracionVigente.EstaAgotada)
                    RevisarHuecosDeVigente(numeracionVigente);
                else
                    RevisarLibresDeNoVigente(numeracionVigente, numeracionVigente.EstaAgotada ? "agotada" : "vencida");
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("ERROR", "F7 Revisar huecos: " + ex.ToString());
                FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Revisar huecos de numeración")
                    .ConMensaje("No se pudo hacer la revisión de esta numeración. Vuelva a intentarlo con F7; si el error se repite, envíe una foto de este mensaje a soporte.").ComoError().ConBotones(BotonesMensaje.OK)
                    .ConDetalleTecnico(ex.ToString()).MostrandoDetalleTecnico());
            }
        }

        /// <summary>
        /// Computes gap candidates under a wait cursor and splits them into four lists. Recent ones
        /// are shown but never sent to the DIAN. If only recent ones exist, or none at all, an
        /// informational message ends the review. Otherwise the user confirms and the confirmed
        /// gaps, those without a DIAN record and the doubtful ones are reviewed together.
        /// </summary>
        private void RevisarHuecosDeVigente(ResolucionFacturaVenta numeracion)
        {
            var barridoHuecos = new BarridoHuecosService();
            Cursor = Cursors.WaitCursor;
            CandidatosHuecos candidatos;
            try
            {
                using (PrioridadInterbloqueo.Baja("barrido de huecos (F7)"))
                {
                    candidatos = barridoHuecos.CalcularCandidatos(numeracion);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }

            var huecos = new List<CandidatoHueco>();
            var huecosRecientes = new List<CandidatoHueco>();
            var huecosDudosos = new List<CandidatoHueco>();
            var sinDian = new List<CandidatoHueco>();
            // The output lists are passed in the order huecos, dudosos, recientes, sinDian, which
            // differs from their declaration order.
            BarridoHuecosService.SepararParaElF7(candidatos, huecos, huecosDudosos, huecosRecientes, sinDian);
            string strPrefijoNum = numeracion.Prefijo ?? "";

            // Recent candidates do not count toward this test, so a range with only recent gaps
            // gets no question.
            if (huecos.Count + sinDian.Count + huecosDudosos.Count == 0)
            {
                if (huecosRecientes.Count == 0)
                {
                    FrmMensaje.Informacion(this, TextosConfirmacionNumero.F7SinHuecos(strPrefijoNum), "Revisar huecos de numeración");
                }
                else
                    FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Revisar huecos de numeración")
                        .ConMensaje(TextosConfirmacionNumero.F7SoloHuecosRecientes(strPrefijoNum,
                            huecosRecientes.Select(c => c.Numero).ToList(), ReglasConfirmacionNumero.MinutosEnVueloVigente))
                        .ComoInformacion().ConBotones(BotonesMensaje.OK)
                        .ConDetalleTecnico(TextosConfirmacionNumero.F7DetallePreguntaVigente(
                            numeracion, candidatos.AhoraServidor, huecos, sinDian, huecosDudosos, huecosRecientes))
                        .MostrandoDetalleTecnico().ConAnchoMaximo(800).ConAnchoAjustadoAlDetalle());
                return;
            }

            ResultadoMensaje enuPregunta = FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Revisar huecos de numeración")
                .ConMensaje(TextosConfirmacionNumero.F7PreguntaVigente(strPrefijoNum,
                    huecos.Select(c => c.Numero).ToList(), sinDian.Select(c => c.Numero).ToList(),
                    huecosDudosos.Select(c => c.Numero).ToList(), huecosRecientes.Select(c => c.Numero).ToList(),
                    candidatos.Recortado, ReglasConfirmacionNumero.MinutosEnVueloVigente)).ComoPregunta().ConBotones(BotonesMensaje.SiNo).ConBotonPorDefecto(2)
                .ConDetalleTecnico(TextosConfirmacionNumero.F7DetallePreguntaVigente(
                    numeracion, candidatos.AhoraServidor, huecos, sinDian, huecosDudosos, huecosRecientes))
                .MostrandoDetalleTecnico().ConAnchoMaximo(800).ConAnchoAjustadoAlDetalle());
            // Sí is required. The second button is the default, as in the other confirmations.
            if (enuPregunta != ResultadoMensaje.Si) return;

            var paraRevisar = new List<CandidatoHueco>(huecos);
            paraRevisar.AddRange(sinDian);
            paraRevisar.AddRange(huecosDudosos);
            ResultadoBarridoHuecos objResultado;
            try
            {
                using (PrioridadInterbloqueo.Baja("barrido de huecos (F7)"))
                {
                    // The review receives the id read up to and the server time recorded when the
                    // candidates were computed, so it works from the same snapshot the user
                    // confirmed.
                    objResultado = barridoHuecos.RevisarHuecos(this, numeracion, paraRevisar, candidatos.IdFacturaLeidaHasta, candidatos.AhoraServidor);
                }
            }
            finally
            {
                // Lo revisado deja desactualizada la caché de candidatos.
                BarridoHuecosService.InvalidarCache(numeracion.Id);
            }
            // The result is shown as a warning when there was an error, when any gap turned out
            // occupied, or when the cutting query was a rejection.
            bool avisoParaFoto = !string.IsNullOrEmpty(objResultado.Error)
                || objResultado.Resultados.Exists(r => r.Desenlace == DesenlaceHueco.Ocupado)
                || ClasesFallaEnvio.CategoriaDeLogs(objResultado.ConsultaQueCorto).GetValueOrDefault() == CategoriaFallaServidor.Rechazo;
            FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Revisión de huecos de numeración")
                .ConMensaje(TextosConfirmacionNumero.F7ResumenVigente(strPrefijoNum, objResultado))
                .ConTipo(avisoParaFoto ? TipoMensaje.Advertencia : TipoMensaje.Informacion).ConBotones(BotonesMensaje.OK)
                .ConDetalleTecnico(TextosConfirmacionNumero.F7DetalleResumenVigente(numeracion, objResultado)).MostrandoDetalleTecnico().ConAnchoMaximo(800).ConAnchoAjustadoAlDetalle());
            CargarResoluciones();
        }

        /// <summary>
        /// Numeración vencida o agotada: sus libres se consultan en la DIAN antes de dejarlos anulados.
        /// </summary>
        private void RevisarLibresDeNoVigente(ResolucionFacturaVenta numeracion, string strCondicion)
        {
            string strPrefijoNum = numeracion.Prefijo ?? "";
            var libresDB = _service.ObtenerLibresDeLaNumeracion(numeracion.Id, "L", null);
            if (libresDB.Count == 0)
            {
                FrmMensaje.Informacion(this, TextosConfirmacionNumero.F7NoVigenteSinLibres(strPrefijoNum, strCondicion), "Revisar huecos de numeración");
                return;
            }

            ResultadoMensaje enuPregunta = FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                .ConTitulo("Anular números libres")
                .ConMensaje(TextosConfirmacionNumero.F7PreguntaNoVigente(strPrefijoNum, strCondicion, libresDB.Select(l => l.Numero).ToList())).ComoPregunta().ConBotones(BotonesMensaje.SiNo).ConBotonPorDefecto(2)
                .ConDetalleTecnico(TextosConfirmacionNumero.F7DetallePreguntaNoVigente(
                    numeracion, strCondicion, libresDB)).MostrandoDetalleTecnico().ConAnchoMaximo(800).ConAnchoAjustadoAlDetalle());
            if (enuPregunta != ResultadoMensaje.Si) return;

            ResultadoRevisionLibres objRevision;
            using (PrioridadInterbloqueo.Baja("revisión de libres (F7)"))
            {
                objRevision = new BarridoHuecosService().RevisarLibresAntesDeAnular(this, numeracion, libresDB, strCondicion, true);
            }
            bool avisoParaFoto = !string.IsNullOrEmpty(objRevision.Error)
                || objRevision.Resultados.Exists(r => TextosConfirmacionNumero.F7PideFoto(r))
                || ClasesFallaEnvio.CategoriaDeLogs(objRevision.ConsultaQueCorto).GetValueOrDefault() == CategoriaFallaServidor.Rechazo;
            FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                .ConTitulo("Revisión de números libres")
                .ConMensaje(TextosConfirmacionNumero.F7ResumenNoVigente(strPrefijoNum, strCondicion, objRevision))
                .ConTipo(avisoParaFoto ? TipoMensaje.Advertencia : TipoMensaje.Informacion).ConBotones(BotonesMensaje.OK)
                .ConDetalleTecnico(TextosConfirmacionNumero.F7DetalleResumenNoVigente(numeracion, strCondicion, objRevision)).MostrandoDetalleTecnico().ConAnchoMaximo(800).ConAnchoAjustadoAlDetalle());
            CargarResoluciones();
        }

        private void btnAgregarPOS_Click(object? sender, EventArgs e)
        {
            // The usage scope covers the whole POS dialog and is disposed when the handler
            // returns.
            using var _tel = Services.Uso.UsageMonitor.Enter(this, sender, "btnAgregarPOS");
            try
            {
                using var frm = new FacturacionWindows.Forms.FrmAgregarNumeracionPOS(_service);
                // The list is refreshed only when the dialog reports OK, so canceling it leaves
                // the grid as it was.
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    // Marcar el tipo POS para que la numeración agregada se vea.
                    var chkPos = _checkboxesTipos.FirstOrDefault(c => (int)c.Tag == 4);
                    if (chkPos != null && !chkPos.Checked)
                        chkPos.Checked = true;   // el handler ya llama CargarResoluciones
                    else
                        CargarResoluciones();
                }
            }
            catch (Exception ex)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Error - Bradavel").ConMensaje("Error al abrir formulario: " + ex.Message).ComoError().ConBotones(BotonesMensaje.OK).ConDetalleTecnico(ex.ToString()).MostrandoDetalleTecnico());
            }
        }

        /// <summary>
        /// Disables the four action buttons, which also disables their shortcuts because KeyDown
        /// checks Enabled. DoEvents repaints the new text and cursor before the long call. The
        /// finally block restores every button and the cursor even when the sync throws. The search
        /// button stays enabled.
        /// </summary>
        private void btnSincronizar_Click(object? sender, EventArgs e)
        {
            using var _tel = Services.Uso.UsageMonitor.Enter(this, sender, "btnSincronizar");
            string textoOriginal = btnSincronizar.Text;
            try
            {
                // Deshabilitar botón y cambiar cursor
                btnSincronizar.Enabled = false;
                btnModificar.Enabled = false;
                btnRevisarHuecos.Enabled = false;
                btnAgregarPOS.Enabled = false;
                btnSincronizar.Text = "Sincronizando...";
                this.Cursor = Cursors.WaitCursor;
                System.Windows.Forms.Application.DoEvents();

                SincronizarConSoenac();
            }
            catch (Exception ex)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Error de Sincronización - Bradavel").ConMensaje("Error al sincronizar: " + ex.Message).ComoError().ConBotones(BotonesMensaje.OK).ConDetalleTecnico(ex.ToString()).MostrandoDetalleTecnico());
            }
            finally
            {
                // Restaurar botón y cursor
                btnSincronizar.Enabled = true;
                btnModificar.Enabled = true;
                btnRevisarHuecos.Enabled = true;
                btnAgregarPOS.Enabled = true;
                btnSincronizar.Text = textoOriginal;
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Fetches the DIAN resolutions and narrows them in phases: supported types, then not yet
        /// stored, then not ignored, then without overlap. The user picks which to register, ignore
        /// or un-ignore. The method then applies each choice one resolution at a time, collects a
        /// status line per resolution, shows counts and details, and checks the types of newly
        /// inserted ranges.
        /// </summary>
        private void SincronizarConSoenac()
        {
            var soenacService = new SoenacApiService();
            var culture = CultureInfo.GetCultureInfo("es-CO");

            // Consulta con ventana de progreso.
            var responseEnvironments = EsperaConProgreso.Ejecutar(
                this,
                TITULO_PROGRESO_SINCRONIZAR,
                MENSAJE_PROGRESO_SINCRONIZAR,
                0,
                reporter => soenacService.SincronizarConDian());

            // Failure shows the service message, with technical detail only when the service
            // supplied some, and stops.
            if (!responseEnvironments.Exito)
            {
                var errorConfig = MensajeConfig.Crear().ConTitulo("Error de Sincronización - Bradavel").ConMensaje(responseEnvironments.Mensaje).ComoError().ConBotones(BotonesMensaje.OK);
                if (!string.IsNullOrEmpty(responseEnvironments.DetalleTecnico))
                    errorConfig = errorConfig.ConDetalleTecnico(responseEnvironments.DetalleTecnico).MostrandoDetalleTecnico();
                FrmMensaje.Mostrar(this, errorConfig);
                return;
            }

            // Missing data is treated as an empty list, which leads to the no-resolutions message.
            var todasResoluciones = responseEnvironments.Datos?.Resolutions ?? new List<SoenacResolution>();

            // FASE 1: Filtrar tipos soportados (FE=7, POS=4, DSE=11)
            var resolucionesSoportadas = soenacService.FiltrarResolucionesSoportadas(todasResoluciones);

            if (resolucionesSoportadas.Count == 0)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Sin resoluciones - Bradavel").ConMensaje("No se encontraron resoluciones de Factura Electrónica o Documento Soporte en la DIAN.").ComoInformacion().ConBotones(BotonesMensaje.OK));
                return;
            }

            // FASE 2: Excluir las que ya están registradas localmente
            var idsExistentes = _service.ObtenerResolutionIdsExistentes();
            var resolucionesNuevas = resolucionesSoportadas.Where(r => !idsExistentes.Contains(r.Id)).ToList();

            if (resolucionesNuevas.Count == 0)
            {
                // Separate wording for one resolution and for several, both saying every reported
                // resolution is already stored.
                string strMensajeCompleta = resolucionesSoportadas.Count == 1
                    ? "La DIAN reporta 1 resolución de Factura Electrónica o Documento Soporte, y ya está registrada en Bradavel."
                    : $"La DIAN reporta {resolucionesSoportadas.Count} resoluciones de Factura Electrónica y Documento Soporte. " +
                      $"Las {resolucionesSoportadas.Count} ya están registradas en Bradavel.";
                FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Sincronización Completa - Bradavel").ConMensaje(strMensajeCompleta).ComoExito().ConBotones(BotonesMensaje.OK));
                return;
            }

            // FASE 3: Separar ignoradas, solapadas y nuevas
            var listaResultados = new List<(SoenacResolution Resolucion, string Estado)>();

            var listaIgnoradasEnDB = _service.ObtenerResolucionesIgnoradas();
            // Ignored entries are compared through ClaveIgnorada on both sides, so differences in
            // spacing or prefix case do not hide a match.
            var setIgnoradas = new HashSet<string>(listaIgnoradasEnDB
                .Select(i => ClaveIgnorada(i.NumeroResolucion, i.Prefijo, i.TipoDocumento, i.RangoDesde, i.RangoHasta)));

            var listaNuevasVisibles = new List<SoenacResolution>();
            var listaIgnoradasYaMarcadas = new List<SoenacResolution>();
            foreach (var resol in resolucionesNuevas)
            {
                string claveActual = ClaveIgnorada(resol.Resolution, resol.Prefix, resol.TipoBradavel, (int)resol.From, (int)resol.To);
                if (setIgnoradas.Contains(claveActual))
                    listaIgnoradasYaMarcadas.Add(resol);
                else
                    listaNuevasVisibles.Add(resol);
            }

            // Omitidas por solapamiento: su rango choca con una numeración vigente, así que no se ofrecen.
            int cantOmitidasSolapamiento = 0;
            var listaNuevasOk = new List<SoenacResolution>();
            // A range that overlaps a registered numbering is recorded with its reason and never
            // offered in the selection dialog.
            foreach (var resol in listaNuevasVisibles)
            {
                string? conflictoSolapamiento = _service.ValidarSolapamientoRango(resol.Prefix, (int)resol.From, (int)resol.To, resol.TipoBradavel, 0);
                if (conflictoSolapamiento != null)
                {
                    cantOmitidasSolapamiento++;
                    listaResultados.Add((resol, "Omitida por solapamiento (su rango se solapa con una numeración vigente ya registrada)"));
                    continue;
                }
                listaNuevasOk.Add(resol);
            }

            // The distinct non-empty prefixes already stored, trimmed and uppercased, are handed
            // to the selection dialog.
            var listaPrefijosExistentes = _service.ObtenerTodas()
                .Select(r => (r.Prefijo ?? "").Trim().ToUpperInvariant())
                .Where(p => p.Length > 0)
                .Distinct()
                .ToList();

            var aRegistrar = new List<SoenacResolution>();
            var aIgnorar = new List<SoenacResolution>();
            var aDesIgnorar = new List<SoenacResolution>();
            bool wasCancelled = false;
            // The dialog opens only when something can be registered. If every new resolution is
            // ignored or overlapping, no dialog appears, so none can be un-ignored in that run.
            if (listaNuevasOk.Count > 0)
            {
                using var frm = new FrmSeleccionarResolucionesSync(listaNuevasOk, listaIgnoradasYaMarcadas, listaPrefijosExistentes);
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    aRegistrar.AddRange(frm.ARegistrar);
                    aIgnorar.AddRange(frm.AIgnorar);
                    aDesIgnorar.AddRange(frm.ADesIgnorar);
                }
                else
                {
                    // El usuario cerró o canceló el diálogo de selección.
                    wasCancelled = true;
                }
            }

            int cantInsertadas = 0;
            int cantAhoraIgnoradas = 0;
            int cantCanceladas = 0;
            int cantErrores = 0;
            var cambiosControlesPendientes = new HashSet<int>();

            // Canceling the dialog marks every offered resolution as canceled, and the
            // per-resolution loops below have nothing to process.
            if (wasCancelled)
            {
                cantCanceladas = listaNuevasOk.Count;
                foreach (var r in listaNuevasOk)
                    listaResultados.Add((r, "Cancelada por el usuario (canceló el diálogo de selección)"));
            }

            // FASE 4: Registrar las seleccionadas
            foreach (var resol in aRegistrar)
            {
                try
                {
                    // Preguntar si es Autorización (nueva numeración) o Habilitación (continúa otra)
                    bool? esAutorizacion = PreguntarTipoSolicitud(resol);
                    if (esAutorizacion == null)
                    {
                        cantCanceladas++;
                        listaResultados.Add((resol, "Cancelada por el usuario (no indicó Autorización/Habilitación)"));
                        continue;
                    }

                    int numeroActual;

                    if (esAutorizacion == true)
                    {
                        // An Autorización starts at the first number of its range.
                        numeroActual = (int)resol.From;
                    }
                    else
                    {
                        // Habilitación -> preguntar número de continuación dentro del rango
                        var solapadas = _service.ObtenerNumeracionesSolapadas(resol.Prefix, (int)resol.From, (int)resol.To, resol.TipoBradavel, 0);
                        int numeroSugerido = solapadas.Count > 0 ? solapadas.Max(r => r.NumeroActual) : (int)resol.From;
                        // Mantener el sugerido dentro del rango.
                        if (numeroSugerido < (int)resol.From) numeroSugerido = (int)resol.From;
                        if (numeroSugerido > (int)resol.To) numeroSugerido = (int)resol.To;

                        string txtMensaje = $"Habilitación {resol.Prefix} (rango {resol.From.ToString("N0", culture)}-{resol.To.ToString("N0", culture)}).\n";
                        if (solapadas.Count > 0)
                            txtMensaje += $"La numeración anterior con prefijo {resol.Prefix} va en {numeroSugerido.ToString("N0", culture)}.\n";
                        txtMensaje += "\nIngrese el PRÓXIMO número a facturar con esta habilitación:";
                        string? strVal = MostrarInputBoxNumerico(txtMensaje, "Número de Continuación", numeroSugerido.ToString(), rangoMinimo: (long)resol.From, rangoMaximo: (long)resol.To);
                        if (string.IsNullOrEmpty(strVal))
                        {
                            cantCanceladas++;
                            listaResultados.Add((resol, "Cancelada por el usuario (no indicó número de continuación)"));
                            continue;
                        }
                        numeroActual = int.Parse(strVal);
                    }

                    // The record is built from the DIAN data with the chosen counter. An Id above
                    // 0 counts as inserted, and the type is remembered so its checkbox can be
                    // checked afterwards.
                    var nuevaResolucion = CrearResolucionDesdeSOENAC(resol, esAutorizacion.Value, numeroActual);
                    int idInsertado = _service.Insertar(nuevaResolucion);
                    if (idInsertado > 0)
                    {
                        cantInsertadas++;
                        cambiosControlesPendientes.Add(resol.TipoBradavel);
                        listaResultados.Add((resol, $"Insertada (Próximo Número: {numeroActual.ToString("N0", culture)})"));
                    }
                    else
                    {
                        cantErrores++;
                        listaResultados.Add((resol, "Error: la inserción no retornó Id"));
                    }
                }
                catch (Exception ex)
                {
                    cantErrores++;
                    listaResultados.Add((resol, $"Error: {ex.Message}"));
                    FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Error - Bradavel").ConMensaje($"Error al insertar {resol.Prefix}: {ex.Message}").ComoError().ConBotones(BotonesMensaje.OK).ConDetalleTecnico(ex.ToString()).MostrandoDetalleTecnico());
                }
            }

            // FASE 5 y 6: Marcar ignoradas y quitar la marca a las elegidas
            foreach (var resolIgnorar in aIgnorar)
            {
                try
                {
                    _service.IgnorarResolucion(resolIgnorar, Convert.ToInt32(VariablesGlobales.IdUsuario));
                    cantAhoraIgnoradas++;
                    listaResultados.Add((resolIgnorar, "Marcada para no volver a mostrar"));
                }
                catch (Exception ex)
                {
                    cantErrores++;
                    listaResultados.Add((resolIgnorar, $"Error al marcar como ignorada: {ex.Message}"));
                }
            }

            // A resolution that was un-ignored and also registered gets only its insert line in
            // the details, not a second un-ignored line.
            var setRegistrar = new HashSet<SoenacResolution>(aRegistrar);
            foreach (var resolDesIgnorar in aDesIgnorar)
            {
                try
                {
                    _service.DesIgnorarResolucion(resolDesIgnorar);
                    if (!setRegistrar.Contains(resolDesIgnorar))
                        listaResultados.Add((resolDesIgnorar, "Des-ignorada por el usuario (volverá a aparecer en la próxima sincronización)"));
                }
                catch (Exception ex)
                {
                    cantErrores++;
                    listaResultados.Add((resolDesIgnorar, $"Error al des-ignorar: {ex.Message}"));
                }
            }

            // Previously ignored minus those un-ignored now: 3 ignored with 1 un-ignored reports
            // 2.
            int cantIgnoradasPrevias = listaIgnoradasYaMarcadas.Count - aDesIgnorar.Count;
            foreach (var r in listaIgnoradasYaMarcadas)
            {
                if (!aDesIgnorar.Contains(r))
                    listaResultados.Add((r, "Ignorada previamente (oculta del diálogo)"));
            }

            // El resto de las no marcadas quedan sin acción en este ciclo.
            int cantNoRegistradas = 0;
            // Skipped this time means offered but neither registered nor ignored, plus un-ignored
            // ones that were not registered. It is counted only when the dialog was accepted.
            if (!wasCancelled)
            {
                var setAhoraIgnoradas = new HashSet<SoenacResolution>(aIgnorar);
                foreach (var r in listaNuevasOk)
                {
                    if (!setRegistrar.Contains(r) && !setAhoraIgnoradas.Contains(r))
                    {
                        cantNoRegistradas++;
                        listaResultados.Add((r, "Omitida esta vez (sin marca; reaparecerá en la próxima sincronización)"));
                    }
                }
                cantNoRegistradas += aDesIgnorar.Count(r => !setRegistrar.Contains(r));
            }

            string strMensaje = (wasCancelled ? "Sincronización cancelada por el usuario." : "Sincronización completada.") + "\n\n" +
                $"• Encontradas en DIAN: {resolucionesSoportadas.Count}\n" +
                $"• Ya guardadas en Bradavel: {resolucionesSoportadas.Count - resolucionesNuevas.Count}\n" +
                $"• Omitidas por solapamiento: {cantOmitidasSolapamiento}\n" +
                $"• Ignoradas previamente: {cantIgnoradasPrevias}\n" +
                $"• Guardadas ahora: {cantInsertadas}\n" +
                $"• Marcadas para no volver a mostrar: {cantAhoraIgnoradas}\n" +
                $"• Omitidas esta vez: {cantNoRegistradas}\n" +
                $"• Canceladas por el usuario: {cantCanceladas}\n" +
                $"• Errores: {cantErrores}";

            // Resumen con el detalle por resolución.
            var msgResultado = MensajeConfig.Crear()
                .ConTitulo("Resultado de la Sincronización - Bradavel")
                .ConMensaje(strMensaje)
                .ConBotones(BotonesMensaje.OK);
            // Any cancel or error makes the summary a warning. Otherwise at least one insert makes
            // it a success, and anything else is informational.
            if (wasCancelled || cantErrores > 0) msgResultado.ComoAdvertencia();
            else if (cantInsertadas > 0) msgResultado.ComoExito();
            else msgResultado.ComoInformacion();
            if (listaResultados.Count > 0)
            {
                // Lines with a prefix come first, sorted by prefix ignoring case and then by
                // starting number. Lines without a prefix come last.
                var lineasDetalle = listaResultados
                    .OrderBy(d => string.IsNullOrWhiteSpace(d.Resolucion.Prefix) ? 1 : 0)
                    .ThenBy(d => (d.Resolucion.Prefix ?? "").Trim(), StringComparer.CurrentCultureIgnoreCase)
                    .ThenBy(d => d.Resolucion.From)
                    .Select(d => EncabezadoDetalle(d.Resolucion) + " | " + d.Estado);
                msgResultado.ConDetalleTecnico(string.Join(Environment.NewLine, lineasDetalle)).MostrandoDetalleTecnico().ConAnchoAjustadoAlDetalle();
            }
            FrmMensaje.Mostrar(this, msgResultado);

            if (cantInsertadas > 0)
            {
                // Tildar el/los tipo(s) que se acaban de insertar
                _actualizandoCheckboxes = true;
                try
                {
                    foreach (var chk in _checkboxesTipos)
                    {
                        if (cambiosControlesPendientes.Contains((int)chk.Tag) && !chk.Checked)
                            chk.Checked = true;
                    }
                    chkTodos.Checked = _checkboxesTipos.All(c => c.Checked);
                }
                finally
                {
                    _actualizandoCheckboxes = false;
                }
                CargarResoluciones();
            }
        }

        /// <summary>
        /// Returns true for Autorización, false for Habilitación, and null when the dialog closes
        /// without a choice (Esc or the close box), using the form's Tag as the holder. Sizes are
        /// computed from measured text widths, so the buttons and body fit their labels.
        /// </summary>
        private bool? PreguntarTipoSolicitud(SoenacResolution resSoenac)
        {
            var culture = CultureInfo.GetCultureInfo("es-CO");
            using var frm = new Form();
            frm.Text = "Tipo de Solicitud - Bradavel";
            frm.StartPosition = FormStartPosition.CenterParent;
            frm.FormBorderStyle = FormBorderStyle.FixedDialog;
            frm.MaximizeBox = false;
            frm.MinimizeBox = false;
            frm.ShowIcon = false;
            frm.ShowInTaskbar = false;
            frm.BackColor = Color.White;
            frm.KeyPreview = true;
            frm.KeyDown += (s, ev) => { if (ev.KeyCode == Keys.Escape) frm.Close(); };

            var fuenteDato = new Font("Segoe UI", 12F);
            var fuenteTitulo = new Font("Segoe UI", 13F, FontStyle.Bold);
            var fuenteBoton = new Font("Segoe UI", 12F, FontStyle.Bold);

            // Los dos botones con el mismo ancho, medido por el texto más largo.
            int widthBoton = Math.Max(
                TextRenderer.MeasureText("Autorización (nueva numeración)", fuenteBoton).Width,
                TextRenderer.MeasureText("Habilitación (numeración anterior)", fuenteBoton).Width) + 30;

            // Cuerpo con los datos de la resolución, la pregunta y la ayuda.
            var pnlCuerpo = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.White,
                TabIndex = 0
            };

            var lblDatosParte1 = new Label
            {
                AutoSize = true,
                Font = fuenteDato,
                ForeColor = FrmMensaje.ColorTextoCuerpo,
                Text = $"Resolución: {resSoenac.Resolution}\nTipo: {resSoenac.TipoDescripcion}"
            };
            pnlCuerpo.Controls.Add(lblDatosParte1);
            lblDatosParte1.Location = new Point(25, 25);

            var lblDatosParte2 = new Label
            {
                AutoSize = true,
                Font = fuenteDato,
                ForeColor = FrmMensaje.ColorTextoCuerpo,
                Text = $"Prefijo: {resSoenac.Prefix}\nRango: {resSoenac.From.ToString("N0", culture)} - {resSoenac.To.ToString("N0", culture)}"
            };
            pnlCuerpo.Controls.Add(lblDatosParte2);
            lblDatosParte2.Location = new Point(lblDatosParte1.Right + 50, 25);

            var lblPregunta = new Label
            {
                AutoSize = true,
                Font = fuenteTitulo,
                ForeColor = FrmMensaje.ColorTextoCuerpo,
                Text = "¿Esta numeración es una Autorización o una Habilitación?"
            };
            pnlCuerpo.Controls.Add(lblPregunta);
            // The question sits 25 px below whichever data label is taller.
            lblPregunta.Location = new Point(25, Math.Max(lblDatosParte1.Bottom, lblDatosParte2.Bottom) + 25);

            // Ayuda que muestra dónde aparece el dato en el PDF de la resolución.
            var btnAyuda = new Button
            {
                Text = "¿Dónde lo veo en el PDF?",
                Font = fuenteBoton,
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                BackColor = Color.White,
                ForeColor = FrmMensaje.ColorTextoCuerpo,
                TabIndex = 0
            };
            btnAyuda.Size = new Size(TextRenderer.MeasureText(btnAyuda.Text, fuenteBoton).Width + 30, 38);
            btnAyuda.FlatAppearance.BorderColor = FrmMensaje.ColorEncabezadoPregunta;
            btnAyuda.FlatAppearance.BorderSize = 2;
            btnAyuda.FlatAppearance.MouseOverBackColor = FrmMensaje.ColorHoverBotonSecundario;
            pnlCuerpo.Controls.Add(btnAyuda);
            btnAyuda.Location = new Point(25, lblPregunta.Bottom + 25);
            int bottomCuerpo = btnAyuda.Bottom + 25;
            // Body width is the widest of the two buttons plus their 10 px gap, the question, the
            // right-hand data label and the help button, plus 50 px. For example, 300 px buttons
            // give 610, so the body is 660 when that is the widest.
            int widthCuerpo = Math.Max(
                Math.Max(
                    // 2 botones de ancho widthBoton cada uno separados 10 px
                    (2 * widthBoton) + 10,
                    // la pregunta
                    lblPregunta.Width),
                Math.Max(
                    // los datos de la derecha
                    lblDatosParte2.Right - 25,
                    // el botón de ayuda
                    btnAyuda.Width)) + 50;

            var pnlEncabezado = new Panel
            {
                Dock = DockStyle.Top,
                Height = 60,
                BackColor = FrmMensaje.ColorEncabezadoPregunta,
                TabIndex = 1
            };
            pnlEncabezado.Paint += (s, ev) =>
            {
                using var pen = new Pen(FrmMensaje.ColorLineaInferiorEncabezado, 1);
                ev.Graphics.DrawLine(pen, 0, pnlEncabezado.Height - 1, pnlEncabezado.Width, pnlEncabezado.Height - 1);
            };

            var lblIcono = new Label
            {
                AutoSize = false,
                Size = new Size(50, 50),
                Location = new Point(15, 5),
                Font = new Font("Segoe UI", 28, FontStyle.Regular),
                ForeColor = Color.White,
                Text = "?",
                TextAlign = ContentAlignment.MiddleCenter
            };
            pnlEncabezado.Controls.Add(lblIcono);

            var lblTitulo = new Label
            {
                AutoSize = false,
                Location = new Point(70, 5),
                Size = new Size(widthCuerpo - 100, 50),
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                ForeColor = Color.White,
                Text = "Tipo de Solicitud",
                TextAlign = ContentAlignment.MiddleLeft
            };
            pnlEncabezado.Controls.Add(lblTitulo);

            var pnlBotones = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 60,
                BackColor = FrmMensaje.ColorFondoPanelBotones,
                TabIndex = 2
            };
            pnlBotones.Paint += (s, ev) =>
            {
                using var pen = new Pen(FrmMensaje.ColorLineaPanelBotones, 1);
                ev.Graphics.DrawLine(pen, 0, 0, pnlBotones.Width, 0);
            };

            var btnSi = new Button
            {
                Text = "Autorización (nueva numeración)",
                Size = new Size(widthBoton, 38),
                Font = fuenteBoton,
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                BackColor = Color.White,
                ForeColor = FrmMensaje.ColorTextoCuerpo,
                TabIndex = 0
            };
            btnSi.FlatAppearance.BorderColor = FrmMensaje.ColorEncabezadoPregunta;
            btnSi.FlatAppearance.BorderSize = 2;
            btnSi.FlatAppearance.MouseOverBackColor = FrmMensaje.ColorHoverBotonSecundario;
            btnSi.Click += (s, ev) => { frm.Tag = true; frm.Close(); };

            var btnNo = new Button
            {
                Text = "Habilitación (numeración anterior)",
                Size = new Size(widthBoton, 38),
                Font = fuenteBoton,
                FlatStyle = FlatStyle.Flat,
                Cursor = Cursors.Hand,
                BackColor = Color.White,
                ForeColor = FrmMensaje.ColorTextoCuerpo,
                TabIndex = 1
            };
            btnNo.FlatAppearance.BorderColor = FrmMensaje.ColorEncabezadoPregunta;
            btnNo.FlatAppearance.BorderSize = 2;
            btnNo.FlatAppearance.MouseOverBackColor = FrmMensaje.ColorHoverBotonSecundario;
            btnNo.Click += (s, ev) => { frm.Tag = false; frm.Close(); };

            // Botones centrados en el ancho del diálogo
            int marginLeft = (widthCuerpo - ((2 * widthBoton) + 10)) / 2;
            btnSi.Location = new Point(marginLeft, 11);
            btnNo.Location = new Point(marginLeft + widthBoton + 10, 11);
            pnlBotones.Controls.Add(btnSi);
            pnlBotones.Controls.Add(btnNo);

            // Opens the shared field help of the POS form over this dialog, then returns focus to
            // the help button.
            btnAyuda.Click += (s, ev) => { FacturacionWindows.Forms.FrmAgregarNumeracionPOS.MostrarAyudaCampo(frm, "34"); btnAyuda.Focus(); };

            // El cuerpo (Fill) se agrega primero para que ocupe el espacio entre encabezado y botones.
            frm.Controls.Add(pnlCuerpo);
            frm.Controls.Add(pnlEncabezado);
            frm.Controls.Add(pnlBotones);
            // Client height is the 60 px header, the measured body and the 60 px button strip.
            frm.ClientSize = new Size(widthCuerpo, 60 + bottomCuerpo + 60);
            // Initial focus goes to the help button, so neither answer button is focused and
            // pressing Enter does not pick one.
            frm.Shown += (s, ev) => btnAyuda.Focus();
            frm.ShowDialog(this);

            return frm.Tag == null ? (bool?)null : (bool)frm.Tag;
        }

        /// <summary>
        /// The order is the one the service reports in use for that type, and the invoice text
        /// depends on whether the range is an authorization. The DIAN Id is stored so later syncs
        /// recognise the range as already registered.
        /// </summary>
        private ResolucionFacturaVenta CrearResolucionDesdeSOENAC(SoenacResolution resSoenac, bool esAutorizacion, int numeroActual)
        {
            int ordenAplicar = _service.ObtenerOrdenEnUsoPorTipo(resSoenac.TipoBradavel);
            return new ResolucionFacturaVenta
            {
                IdEmpresa = 1,
                Tipo = resSoenac.TipoBradavel,
                NumeroInicial = (int)resSoenac.From,
                NumeroFinal = (int)resSoenac.To,
                NumeroActual = numeroActual,
                Resolucion = resSoenac.GenerarTextoFactura(esAutorizacion),
                Prefijo = resSoenac.Prefix,
                FechaExpedicion = resSoenac.FechaExpedicion,
                DuracionMeses = resSoenac.VigenciaMeses,
                Orden = ordenAplicar,
                Activo = true,
                ResolutionIdDian = resSoenac.Id,
                IdUsuarioInserto = Convert.ToInt32(VariablesGlobales.IdUsuario),
                IdUsuarioModifico = Convert.ToInt32(VariablesGlobales.IdUsuario)
            };
        }

        /// <summary>
        /// Encabezado de cada línea del detalle: prefijo, resolución DIAN y rango completo.
        /// </summary>
        private static string EncabezadoDetalle(SoenacResolution r)
        {
            // Each line shows the prefix, or "(Sin prefijo)" when blank, then the DIAN resolution
            // and the range in es-CO number format, which is the detail the sync summary sorts.
            var cult = CultureInfo.GetCultureInfo("es-CO");
            var prefijo = string.IsNullOrWhiteSpace(r.Prefix) ? "(Sin prefijo)" : r.Prefix.Trim();
            return $"{prefijo} | Resolución {r.Resolution} | Rango {r.From.ToString("N0", cult)} al {r.To.ToString("N0", cult)}";
        }

        /// <summary>
        /// Builds the comparison key for ignored resolutions. It trims the resolution and the
        /// prefix, uppercases only the prefix, and turns null into an empty string. For example, ("
        /// 123 ", "fe", 7, 1, 1000) gives "123|FE|7|1|1000".
        /// </summary>
        private static string ClaveIgnorada(string numeroResolucion, string prefijo, int tipoDocumento, int rangoDesde, int rangoHasta)
        {
            return $"{(numeroResolucion ?? "").Trim()}|{(prefijo ?? "").Trim().ToUpperInvariant()}|{tipoDocumento}|{rangoDesde}|{rangoHasta}";
        }

        /// <summary>
        /// Releases the designer's component container when disposing, then lets the base form
        /// dispose itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer? components = null;
        private TableLayoutPanel layoutRoot;
        private Label lblTitulo;
        private GroupBox grpFiltros;
        private TableLayoutPanel tblFiltros;
        private Label lblResolucion;
        private TextBox txtResolucion;
        private Button btnBuscar;
        private Label lblTipos;
        /// <summary>
        /// Holds chkTodos from the designer, followed by the three type boxes
        /// CrearCheckboxesTiposFijos appends.
        /// </summary>
        private FlowLayoutPanel flpTiposCheckboxes;
        private Label lblVigencia;
        private FlowLayoutPanel flpVigencia;
        private FlowLayoutPanel flpFilaFiltros;
        private CheckBox chkTodos;
        private CheckBox chkSoloVigentes;
        /// <summary>
        /// Every row's Tag holds its ResolucionFacturaVenta. The actions read the selected row's
        /// Tag, never the cell values.
        /// </summary>
        private DataGridView dgvResoluciones;
        private DataGridViewTextBoxColumn colTipo;
        private DataGridViewTextBoxColumn colNumeroResolucion;
        private DataGridViewTextBoxColumn colPrefijo;
        private DataGridViewTextBoxColumn colDesde;
        private DataGridViewTextBoxColumn colHasta;
        private DataGridViewTextBoxColumn colActual;
        private DataGridViewTextBoxColumn colFechaExpedicion;
        private DataGridViewTextBoxColumn colDuracion;
        private DataGridViewTextBoxColumn colFechaVencimiento;
        private DataGridViewTextBoxColumn colOrden;
        private DataGridViewTextBoxColumn colResolucion;
        private DataGridViewTextBoxColumn colId;
        private DataGridViewTextBoxColumn colIdDIAN;
        private TableLayoutPanel panelBottom;
        private Button btnModificar;
        private Button btnRevisarHuecos;
        private Button btnAgregarPOS;
        private Button btnSincronizar;

        /// <summary>
        /// Builds the layout: a title, the filter box, the grid and the bottom buttons in four
        /// stacked rows. It also creates the named columns the code addresses by name, sets
        /// KeyPreview and starts chkTodos checked. It wires Load, KeyDown, the search box's Enter
        /// and the button clicks.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            this.layoutRoot = new TableLayoutPanel();
            this.lblTitulo = new Label();
            this.grpFiltros = new GroupBox();
            this.tblFiltros = new TableLayoutPanel();
            this.lblResolucion = new Label();
            this.txtResolucion = new TextBox();
            this.lblTipos = new Label();
            this.flpTiposCheckboxes = new FlowLayoutPanel();
            this.lblVigencia = new Label();
            this.flpVigencia = new FlowLayoutPanel();
            this.flpFilaFiltros = new FlowLayoutPanel();
            this.chkTodos = new CheckBox();
            this.chkSoloVigentes = new CheckBox();
            this.btnBuscar = new Button();
            this.dgvResoluciones = new DataGridView();
            this.colTipo = new DataGridViewTextBoxColumn();
            this.colNumeroResolucion = new DataGridViewTextBoxColumn();
            this.colPrefijo = new DataGridViewTextBoxColumn();
            this.colDesde = new DataGridViewTextBoxColumn();
            this.colHasta = new DataGridViewTextBoxColumn();
            this.colActual = new DataGridViewTextBoxColumn();
            this.colFechaExpedicion = new DataGridViewTextBoxColumn();
            this.colDuracion = new DataGridViewTextBoxColumn();
            this.colFechaVencimiento = new DataGridViewTextBoxColumn();
            this.colOrden = new DataGridViewTextBoxColumn();
            this.colResolucion = new DataGridViewTextBoxColumn();
            this.colId = new DataGridViewTextBoxColumn();
            this.colIdDIAN = new DataGridViewTextBoxColumn();
            this.panelBottom = new TableLayoutPanel();
            this.btnModificar = new Button();
            this.btnRevisarHuecos = new Button();
            this.btnSincronizar = new Button();
            this.btnAgregarPOS = new Button();
            this.layoutRoot.SuspendLayout();
            this.grpFiltros.SuspendLayout();
            this.tblFiltros.SuspendLayout();
            this.flpTiposCheckboxes.SuspendLayout();
            this.flpVigencia.SuspendLayout();
            this.flpFilaFiltros.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.dgvResoluciones).BeginInit();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // layoutRoot
            // 
            this.layoutRoot.BackColor = Color.White;
            this.layoutRoot.ColumnCount = 1;
            this.layoutRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.layoutRoot.Controls.Add(this.lblTitulo, 0, 0);
            this.layoutRoot.Controls.Add(this.grpFiltros, 0, 1);
            this.layoutRoot.Controls.Add(this.dgvResoluciones, 0, 2);
            this.layoutRoot.Controls.Add(this.panelBottom, 0, 3);
            this.layoutRoot.Dock = DockStyle.Fill;
            this.layoutRoot.Location = new Point(0, 0);
            this.layoutRoot.Name = "layoutRoot";
            this.layoutRoot.Padding = new Padding(12, 8, 12, 6);
            this.layoutRoot.RowCount = 4;
            this.layoutRoot.RowStyles.Add(new RowStyle(SizeType.Absolute, 48F));
            this.layoutRoot.RowStyles.Add(new RowStyle(SizeType.Absolute, 130F));
            this.layoutRoot.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.layoutRoot.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            this.layoutRoot.Size = new Size(1344, 668);
            this.layoutRoot.TabIndex = 0;
            // 
            // lblTitulo
            // 
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.Dock = DockStyle.Fill;
            this.lblTitulo.Font = new Font("Segoe UI", 16F, FontStyle.Bold);
            this.lblTitulo.ForeColor = Color.FromArgb(18, 67, 25);
            this.lblTitulo.Location = new Point(12, 8);
            this.lblTitulo.Margin = new Padding(0);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new Size(1320, 48);
            this.lblTitulo.TabIndex = 100;
            this.lblTitulo.Text = "GESTIÓN DE NUMERACIONES";
            this.lblTitulo.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // grpFiltros
            // 
            this.grpFiltros.Controls.Add(this.tblFiltros);
            this.grpFiltros.Dock = DockStyle.Fill;
            this.grpFiltros.Font = new Font("Segoe UI", 9F);
            this.grpFiltros.Location = new Point(15, 59);
            this.grpFiltros.Name = "grpFiltros";
            this.grpFiltros.Padding = new Padding(12);
            this.grpFiltros.Size = new Size(1314, 124);
            this.grpFiltros.TabIndex = 0;
            this.grpFiltros.TabStop = false;
            this.grpFiltros.Text = "Filtros de Búsqueda";
            // 
            // tblFiltros
            // 
            this.tblFiltros.ColumnCount = 4;
            this.tblFiltros.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 175F));
            this.tblFiltros.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220F));
            this.tblFiltros.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            this.tblFiltros.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblFiltros.Controls.Add(this.lblResolucion, 0, 0);
            this.tblFiltros.Controls.Add(this.txtResolucion, 1, 0);
            this.tblFiltros.Controls.Add(this.btnBuscar, 2, 0);
            this.tblFiltros.Controls.Add(this.lblTipos, 0, 1);
            this.tblFiltros.Controls.Add(this.flpFilaFiltros, 1, 1);
            this.tblFiltros.Dock = DockStyle.Fill;
            this.tblFiltros.Location = new Point(12, 28);
            this.tblFiltros.Name = "tblFiltros";
            this.tblFiltros.RowCount = 2;
            this.tblFiltros.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            this.tblFiltros.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tblFiltros.Size = new Size(1290, 84);
            this.tblFiltros.TabIndex = 0;
            // 
            // lblResolucion
            // 
            this.lblResolucion.Anchor = AnchorStyles.Right;
            this.lblResolucion.AutoSize = true;
            this.lblResolucion.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.lblResolucion.Location = new Point(3, 8);
            this.lblResolucion.Name = "lblResolucion";
            this.lblResolucion.Size = new Size(175, 19);
            this.lblResolucion.TabIndex = 0;
            this.lblResolucion.Text = "Buscar Texto (F2):";
            // 
            // txtResolucion
            // 
            this.txtResolucion.Dock = DockStyle.Fill;
            this.txtResolucion.Font = new Font("Segoe UI", 10F);
            this.txtResolucion.Location = new Point(148, 3);
            this.txtResolucion.Name = "txtResolucion";
            this.txtResolucion.Size = new Size(214, 30);
            this.txtResolucion.TabIndex = 1;
            this.txtResolucion.KeyDown += new KeyEventHandler(this.txtResolucion_KeyDown);
            // 
            // lblTipos
            // 
            this.lblTipos.Anchor = AnchorStyles.Right;
            this.lblTipos.AutoSize = true;
            this.lblTipos.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.lblTipos.Location = new Point(3, 42);
            this.lblTipos.Margin = new Padding(3, 0, 3, 0);
            this.lblTipos.Name = "lblTipos";
            this.lblTipos.Size = new Size(62, 19);
            this.lblTipos.TabIndex = 4;
            this.lblTipos.Text = "Tipo(s):";
            // 
            // btnBuscar
            // 
            this.btnBuscar.BackColor = Color.FromArgb(117, 175, 109);
            this.btnBuscar.Dock = DockStyle.Fill;
            this.btnBuscar.FlatAppearance.BorderSize = 0;
            this.btnBuscar.FlatAppearance.MouseOverBackColor = Color.FromArgb(140, 194, 122);
            this.btnBuscar.FlatAppearance.MouseDownBackColor = Color.FromArgb(117, 175, 109);
            this.btnBuscar.FlatStyle = FlatStyle.Flat;
            this.btnBuscar.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            this.btnBuscar.ForeColor = Color.White;
            this.btnBuscar.Location = new Point(368, 3);
            this.btnBuscar.Name = "btnBuscar";
            this.btnBuscar.Size = new Size(94, 30);
            this.btnBuscar.TabIndex = 2;
            this.btnBuscar.Text = "Buscar (F3)";
            this.btnBuscar.UseVisualStyleBackColor = false;
            this.btnBuscar.Click += new EventHandler(this.btnBuscar_Click);
            // 
            // flpTiposCheckboxes
            // 
            this.flpTiposCheckboxes.Anchor = AnchorStyles.Left;
            this.flpTiposCheckboxes.AutoSize = true;
            this.flpTiposCheckboxes.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flpTiposCheckboxes.BackColor = Color.FromArgb(233, 245, 234);
            this.flpTiposCheckboxes.BorderStyle = BorderStyle.FixedSingle;
            this.flpTiposCheckboxes.Controls.Add(this.chkTodos);
            this.flpTiposCheckboxes.FlowDirection = FlowDirection.LeftToRight;
            this.flpTiposCheckboxes.Name = "flpTiposCheckboxes";
            this.flpTiposCheckboxes.Padding = new Padding(5);
            this.flpTiposCheckboxes.TabIndex = 0;
            // 
            // chkTodos
            // 
            this.chkTodos.AutoSize = true;
            this.chkTodos.Checked = true;
            this.chkTodos.CheckState = CheckState.Checked;
            this.chkTodos.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            this.chkTodos.ForeColor = Color.FromArgb(18, 67, 25);
            this.chkTodos.Location = new Point(8, 8);
            this.chkTodos.Margin = new Padding(3, 3, 10, 3);
            this.chkTodos.Name = "chkTodos";
            this.chkTodos.Size = new Size(68, 24);
            this.chkTodos.TabIndex = 0;
            this.chkTodos.Text = "Todos";
            this.chkTodos.UseVisualStyleBackColor = true;
            // 
            // chkSoloVigentes
            // 
            this.chkSoloVigentes.AutoSize = true;
            this.chkSoloVigentes.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            this.chkSoloVigentes.ForeColor = Color.FromArgb(18, 67, 25);
            this.chkSoloVigentes.Margin = new Padding(3);
            this.chkSoloVigentes.Name = "chkSoloVigentes";
            this.chkSoloVigentes.Size = new Size(119, 24);
            this.chkSoloVigentes.TabIndex = 0;
            this.chkSoloVigentes.Text = "Solo vigentes";
            this.chkSoloVigentes.UseVisualStyleBackColor = true;
            // 
            // lblVigencia
            // 
            this.lblVigencia.Anchor = AnchorStyles.None;
            this.lblVigencia.AutoSize = true;
            this.lblVigencia.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.lblVigencia.Margin = new Padding(16, 0, 3, 0);
            this.lblVigencia.Name = "lblVigencia";
            this.lblVigencia.TabIndex = 1;
            this.lblVigencia.Text = "Vigencia:";
            // 
            // flpVigencia
            // 
            this.flpVigencia.AutoSize = true;
            this.flpVigencia.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flpVigencia.Anchor = AnchorStyles.None;
            this.flpVigencia.BackColor = Color.FromArgb(233, 245, 234);
            this.flpVigencia.BorderStyle = BorderStyle.FixedSingle;
            this.flpVigencia.Controls.Add(this.chkSoloVigentes);
            this.flpVigencia.FlowDirection = FlowDirection.LeftToRight;
            this.flpVigencia.Name = "flpVigencia";
            this.flpVigencia.Padding = new Padding(5);
            this.flpVigencia.TabIndex = 2;
            // 
            // flpFilaFiltros
            // 
            this.flpFilaFiltros.Anchor = AnchorStyles.Left;
            this.flpFilaFiltros.AutoSize = true;
            this.flpFilaFiltros.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flpFilaFiltros.BackColor = Color.Transparent;
            this.flpFilaFiltros.Controls.Add(this.flpTiposCheckboxes);
            this.flpFilaFiltros.Controls.Add(this.lblVigencia);
            this.flpFilaFiltros.Controls.Add(this.flpVigencia);
            this.flpFilaFiltros.FlowDirection = FlowDirection.LeftToRight;
            this.flpFilaFiltros.Name = "flpFilaFiltros";
            this.tblFiltros.SetColumnSpan(this.flpFilaFiltros, 3);
            this.flpFilaFiltros.TabIndex = 5;
            this.flpFilaFiltros.WrapContents = false;
            // 
            // dgvResoluciones
            // 
            this.dgvResoluciones.AllowUserToAddRows = false;
            this.dgvResoluciones.AllowUserToDeleteRows = false;
            this.dgvResoluciones.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = Color.FromArgb(233, 245, 234);
            this.dgvResoluciones.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvResoluciones.BackgroundColor = Color.White;
            this.dgvResoluciones.BorderStyle = BorderStyle.Fixed3D;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = Color.FromArgb(18, 67, 25);
            dataGridViewCellStyle2.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            dataGridViewCellStyle2.ForeColor = Color.White;
            dataGridViewCellStyle2.SelectionBackColor = Color.FromArgb(117, 175, 109);
            dataGridViewCellStyle2.SelectionForeColor = Color.White;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
            this.dgvResoluciones.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dgvResoluciones.ColumnHeadersHeight = 35;
            this.dgvResoluciones.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvResoluciones.Columns.AddRange(new DataGridViewColumn[] {
                this.colTipo,
                this.colNumeroResolucion,
                this.colPrefijo,
                this.colDesde,
                this.colHasta,
                this.colActual,
                this.colFechaExpedicion,
                this.colDuracion,
                this.colFechaVencimiento,
                this.colOrden,
                this.colResolucion,
                this.colId,
                this.colIdDIAN});
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = Color.White;
            dataGridViewCellStyle3.Font = new Font("Segoe UI", 9F);
            dataGridViewCellStyle3.ForeColor = Color.Black;
            dataGridViewCellStyle3.SelectionBackColor = Color.FromArgb(117, 175, 109);
            dataGridViewCellStyle3.SelectionForeColor = Color.White;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.False;
            this.dgvResoluciones.DefaultCellStyle = dataGridViewCellStyle3;
            this.dgvResoluciones.Dock = DockStyle.Fill;
            this.dgvResoluciones.EnableHeadersVisualStyles = false;
            this.dgvResoluciones.GridColor = Color.FromArgb(200, 200, 200);
            this.dgvResoluciones.Location = new Point(15, 189);
            this.dgvResoluciones.MultiSelect = false;
            this.dgvResoluciones.Name = "dgvResoluciones";
            this.dgvResoluciones.ReadOnly = true;
            this.dgvResoluciones.RowHeadersVisible = false;
            this.dgvResoluciones.RowHeadersWidth = 51;
            this.dgvResoluciones.RowTemplate.Height = 28;
            this.dgvResoluciones.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvResoluciones.Size = new Size(1314, 432);
            this.dgvResoluciones.TabIndex = 1;
            // 
            // colTipo
            // 
            this.colTipo.HeaderText = "Tipo de Documento";
            this.colTipo.MinimumWidth = 6;
            this.colTipo.Name = "colTipo";
            this.colTipo.ReadOnly = true;
            this.colTipo.Width = 145;
            // 
            // colNumeroResolucion
            // 
            this.colNumeroResolucion.HeaderText = "N° Resolución";
            this.colNumeroResolucion.MinimumWidth = 6;
            this.colNumeroResolucion.Name = "colNumeroResolucion";
            this.colNumeroResolucion.ReadOnly = true;
            this.colNumeroResolucion.Width = 110;
            // 
            // colPrefijo
            // 
            this.colPrefijo.HeaderText = "Prefijo";
            this.colPrefijo.MinimumWidth = 6;
            this.colPrefijo.Name = "colPrefijo";
            this.colPrefijo.ReadOnly = true;
            this.colPrefijo.Width = 70;
            // 
            // colDesde
            // 
            this.colDesde.HeaderText = "Desde el Número";
            this.colDesde.MinimumWidth = 6;
            this.colDesde.Name = "colDesde";
            this.colDesde.ReadOnly = true;
            this.colDesde.Width = 110;
            // 
            // colHasta
            // 
            this.colHasta.HeaderText = "Hasta el Número";
            this.colHasta.MinimumWidth = 6;
            this.colHasta.Name = "colHasta";
            this.colHasta.ReadOnly = true;
            this.colHasta.Width = 110;
            // 
            // colActual
            // 
            dataGridViewCellStyle4.BackColor = Color.FromArgb(200, 225, 255);
            dataGridViewCellStyle4.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            dataGridViewCellStyle4.ForeColor = Color.Black;
            this.colActual.DefaultCellStyle = dataGridViewCellStyle4;
            this.colActual.HeaderText = "Próximo Número";
            this.colActual.MinimumWidth = 6;
            this.colActual.Name = "colActual";
            this.colActual.ReadOnly = true;
            this.colActual.Width = 100;
            // 
            // colFechaExpedicion
            // 
            this.colFechaExpedicion.HeaderText = "Fecha de Expedición";
            this.colFechaExpedicion.MinimumWidth = 6;
            this.colFechaExpedicion.Name = "colFechaExpedicion";
            this.colFechaExpedicion.ReadOnly = true;
            this.colFechaExpedicion.Width = 130;
            // 
            // colDuracion
            // 
            this.colDuracion.HeaderText = "Vigencia en Meses";
            this.colDuracion.MinimumWidth = 6;
            this.colDuracion.Name = "colDuracion";
            this.colDuracion.ReadOnly = true;
            this.colDuracion.Width = 115;
            // 
            // colFechaVencimiento
            // 
            this.colFechaVencimiento.HeaderText = "Fecha de Vencimiento";
            this.colFechaVencimiento.MinimumWidth = 6;
            this.colFechaVencimiento.Name = "colFechaVencimiento";
            this.colFechaVencimiento.ReadOnly = true;
            this.colFechaVencimiento.Width = 135;
            // 
            // colOrden
            // 
            this.colOrden.HeaderText = "Orden";
            this.colOrden.MinimumWidth = 6;
            this.colOrden.Name = "colOrden";
            this.colOrden.ReadOnly = true;
            this.colOrden.Width = 60;
            // 
            // colResolucion
            // 
            this.colResolucion.HeaderText = "Texto en Factura";
            this.colResolucion.MinimumWidth = 6;
            this.colResolucion.Name = "colResolucion";
            this.colResolucion.ReadOnly = true;
            this.colResolucion.Width = 280;
            // 
            // colId
            // 
            this.colId.HeaderText = "ID";
            this.colId.MinimumWidth = 6;
            this.colId.Name = "colId";
            this.colId.ReadOnly = true;
            this.colId.Visible = false;
            this.colId.Width = 50;
            // 
            // colIdDIAN
            // 
            this.colIdDIAN.HeaderText = "ID DIAN";
            this.colIdDIAN.MinimumWidth = 6;
            this.colIdDIAN.Name = "colIdDIAN";
            this.colIdDIAN.ReadOnly = true;
            this.colIdDIAN.Visible = false;
            this.colIdDIAN.Width = 80;
            // 
            // panelBottom
            // 
            this.panelBottom.ColumnCount = 4;
            this.panelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 26F));
            this.panelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16F));
            this.panelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.panelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 38F));
            this.panelBottom.Controls.Add(this.btnModificar, 0, 0);
            this.panelBottom.Controls.Add(this.btnRevisarHuecos, 1, 0);
            this.panelBottom.Controls.Add(this.btnAgregarPOS, 2, 0);
            this.panelBottom.Controls.Add(this.btnSincronizar, 3, 0);
            this.panelBottom.Dock = DockStyle.Fill;
            this.panelBottom.Location = new Point(15, 627);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.RowCount = 1;
            this.panelBottom.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.panelBottom.Size = new Size(1314, 54);
            this.panelBottom.TabIndex = 2;
            // 
            // btnModificar
            // 
            this.btnModificar.BackColor = Color.FromArgb(117, 175, 109);
            this.btnModificar.Dock = DockStyle.Fill;
            this.btnModificar.FlatAppearance.BorderSize = 0;
            this.btnModificar.FlatAppearance.MouseOverBackColor = Color.FromArgb(140, 194, 122);
            this.btnModificar.FlatAppearance.MouseDownBackColor = Color.FromArgb(117, 175, 109);
            this.btnModificar.FlatStyle = FlatStyle.Flat;
            this.btnModificar.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.btnModificar.ForeColor = Color.White;
            this.btnModificar.Location = new Point(3, 3);
            this.btnModificar.Margin = new Padding(3, 3, 6, 3);
            this.btnModificar.Name = "btnModificar";
            this.btnModificar.Size = new Size(333, 48);
            this.btnModificar.TabIndex = 0;
            this.btnModificar.Text = "Modificar Orden o Próximo Número (F6)";
            this.btnModificar.UseVisualStyleBackColor = false;
            this.btnModificar.Click += new EventHandler(this.btnModificar_Click);
            // 
            // btnRevisarHuecos
            // 
            this.btnRevisarHuecos.BackColor = Color.FromArgb(117, 175, 109);
            this.btnRevisarHuecos.Dock = DockStyle.Fill;
            this.btnRevisarHuecos.FlatAppearance.BorderSize = 0;
            this.btnRevisarHuecos.FlatAppearance.MouseOverBackColor = Color.FromArgb(140, 194, 122);
            this.btnRevisarHuecos.FlatAppearance.MouseDownBackColor = Color.FromArgb(117, 175, 109);
            this.btnRevisarHuecos.FlatStyle = FlatStyle.Flat;
            this.btnRevisarHuecos.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.btnRevisarHuecos.ForeColor = Color.White;
            this.btnRevisarHuecos.Location = new Point(348, 3);
            this.btnRevisarHuecos.Margin = new Padding(6, 3, 6, 3);
            this.btnRevisarHuecos.Name = "btnRevisarHuecos";
            this.btnRevisarHuecos.Size = new Size(198, 48);
            this.btnRevisarHuecos.TabIndex = 1;
            this.btnRevisarHuecos.Text = "Revisar Huecos (F7)";
            this.btnRevisarHuecos.UseVisualStyleBackColor = false;
            this.btnRevisarHuecos.Click += new EventHandler(this.btnRevisarHuecos_Click);
            // 
            // btnAgregarPOS
            // 
            this.btnAgregarPOS.BackColor = Color.FromArgb(18, 67, 25);
            this.btnAgregarPOS.Dock = DockStyle.Fill;
            this.btnAgregarPOS.FlatAppearance.BorderSize = 0;
            this.btnAgregarPOS.FlatAppearance.MouseOverBackColor = Color.FromArgb(117, 175, 109);
            this.btnAgregarPOS.FlatAppearance.MouseDownBackColor = Color.FromArgb(18, 67, 25);
            this.btnAgregarPOS.FlatStyle = FlatStyle.Flat;
            this.btnAgregarPOS.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.btnAgregarPOS.ForeColor = Color.White;
            this.btnAgregarPOS.Location = new Point(558, 3);
            this.btnAgregarPOS.Margin = new Padding(6, 3, 6, 3);
            this.btnAgregarPOS.Name = "btnAgregarPOS";
            this.btnAgregarPOS.Size = new Size(251, 48);
            this.btnAgregarPOS.TabIndex = 2;
            this.btnAgregarPOS.Text = "Agregar Numeración POS (F11)";
            this.btnAgregarPOS.UseVisualStyleBackColor = false;
            this.btnAgregarPOS.Click += new EventHandler(this.btnAgregarPOS_Click);
            // 
            // btnSincronizar
            // 
            this.btnSincronizar.BackColor = Color.FromArgb(18, 67, 25);
            this.btnSincronizar.Dock = DockStyle.Fill;
            this.btnSincronizar.FlatAppearance.BorderSize = 0;
            this.btnSincronizar.FlatAppearance.MouseOverBackColor = Color.FromArgb(117, 175, 109);
            this.btnSincronizar.FlatAppearance.MouseDownBackColor = Color.FromArgb(18, 67, 25);
            this.btnSincronizar.FlatStyle = FlatStyle.Flat;
            this.btnSincronizar.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.btnSincronizar.ForeColor = Color.White;
            this.btnSincronizar.Location = new Point(821, 3);
            this.btnSincronizar.Margin = new Padding(6, 3, 3, 3);
            this.btnSincronizar.Name = "btnSincronizar";
            this.btnSincronizar.Size = new Size(490, 48);
            this.btnSincronizar.TabIndex = 3;
            this.btnSincronizar.Text = "Sincronizar Numeraciones de FE y DSE con la DIAN (F12)";
            this.btnSincronizar.UseVisualStyleBackColor = false;
            this.btnSincronizar.Click += new EventHandler(this.btnSincronizar_Click);
            // 
            // FrmBuscarNumeraciones
            // 
            this.AutoScaleDimensions = new SizeF(8F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(1344, 690);
            this.Icon = FacturacionWindows.Properties.Resources.favicon;
            this.Controls.Add(this.layoutRoot);
            this.Font = new Font("Segoe UI", 9F);
            this.KeyPreview = true;
            this.MinimumSize = new Size(1100, 550);
            this.Name = "FrmBuscarNumeraciones";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Bradavel - Gestión de Numeraciones";
            this.Load += new EventHandler(this.FrmBuscarNumeraciones_Load);
            this.KeyDown += new KeyEventHandler(this.FrmBuscarNumeraciones_KeyDown);
            this.layoutRoot.ResumeLayout(false);
            this.layoutRoot.PerformLayout();
            this.grpFiltros.ResumeLayout(false);
            this.tblFiltros.ResumeLayout(false);
            this.tblFiltros.PerformLayout();
            this.flpTiposCheckboxes.ResumeLayout(false);
            this.flpTiposCheckboxes.PerformLayout();
            this.flpVigencia.ResumeLayout(false);
            this.flpVigencia.PerformLayout();
            this.flpFilaFiltros.ResumeLayout(false);
            this.flpFilaFiltros.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.dgvResoluciones).EndInit();
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
