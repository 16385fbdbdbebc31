/*
 * Shows the resolutions returned by a synchronization that are missing from the local database in
 * a modal grid, and lets the user pick one action per row: save it, mark it as from another
 * establishment, or leave it undecided. Each resolution is wrapped in a FilaSync kept in _filas.
 * The grid is rebuilt from that list on every search, type-filter or checkbox change, and each
 * grid row's Tag points back to its FilaSync, so a combo change writes straight into that object.
 * CrearFila preselects an action by comparing normalized prefixes against the local and previously
 * ignored sets built in the constructor. When the user applies, the row flags are split into the
 * ARegistrar, AIgnorar and ADesIgnorar lists, which the caller reads after the form closes with
 * OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using FacturacionWindows.Services.Uso;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows
{
    /// <summary>
    /// Modal que se abre DESPUÉS de la sincronización oficial de resoluciones y
    /// muestra las que la DIAN trajo y que aún no existen en esta base de datos.
    /// Cada fila lleva una acción: "Guardar en Bradavel", "De otro establecimiento" (no vuelve a
    /// mostrarse en las próximas sincronizaciones) o "Seleccione" (sin decidir).
    ///
    /// Las numeraciones ignoradas antes no se muestran al abrir; se revelan con el checkbox
    /// "Ver de otros establecimientos" para gestionarlas aparte.
    /// </summary>
    public class FrmSeleccionarResolucionesSync : FormBase
    {
        /// <summary>
        /// Never null after construction: a null argument becomes an empty list. These resolutions
        /// get a row as soon as the form loads.
        /// </summary>
        private readonly List<SoenacResolution> _visibles;              // nuevas para este almacén
        /// <summary>
        /// These rows enter _filas only while chkVerIgnoradas is checked, and leave again when it
        /// is unchecked.
        /// </summary>
        private readonly List<SoenacResolution> _ignoradasOcultas;      // ya ignoradas: se muestran con el checkbox
        /// <summary>
        /// Entries pass through NormalizarPrefijo, so lookups must use the same trimmed,
        /// upper-invariant form.
        /// </summary>
        private readonly HashSet<string> _prefijosLocales;              // prefijos de Bradavel de ESTE establecimiento
        /// <summary>
        /// Built from the prefixes of _ignoradasOcultas. A new resolution sharing one of these
        /// prefixes starts as "De otro establecimiento".
        /// </summary>
        private readonly HashSet<string> _prefijosIgnorados;            // prefijos ya ignorados antes
        /// <summary>
        /// Shared state of the form: the decision flags live here, and the grid only displays a
        /// filtered, sorted view of these objects.
        /// </summary>
        private readonly List<FilaSync> _filas = new List<FilaSync>();

        /// <summary>
        /// These three labels are both the combo items and the values compared in AplicarAccion, so
        /// any text change must stay consistent across all uses.
        /// </summary>
        private const string AccionGuardar = "Guardar en Bradavel";
        private const string AccionOtroEstablecimiento = "De otro establecimiento";
        private const string AccionSeleccione = "Seleccione";
        /// <summary>
        /// Row background colours, one per action, applied by PintarFilaPorDecision and also reused
        /// as selection colours.
        /// </summary>
        private static readonly Color FondoGuardar = Color.FromArgb(200, 230, 201);
        private static readonly Color FondoOtroEstablecimiento = Color.FromArgb(255, 205, 210);
        private static readonly Color FondoSeleccione = Color.FromArgb(255, 249, 196);

        /// <summary>
        /// Left inset of the action text. It is used both in the column width sum in
        /// ConfigurarGrilla and in the text rectangle in DgvResoluciones_CellPainting, so the
        /// painted text fits the measured width.
        /// </summary>
        private const int MargenTextoCombo = 4;

        /// <summary>
        /// Presentation and decision state for one resolution. Registrar and NoMostrar are never
        /// meant to be true together: AplicarAccion and both bulk buttons set them as a pair.
        /// </summary>
        private class FilaSync
        {
            /// <summary>
            /// The resolution this row stands for, handed back unchanged in the output lists.
            /// </summary>
            public SoenacResolution Resolucion { get; set; }
            /// <summary>
            /// True only for rows created from _ignoradasOcultas. It decides whether the row's
            /// final action adds to AIgnorar or to ADesIgnorar.
            /// </summary>
            public bool EsIgnoradaPrevia { get; set; }
            public bool Registrar { get; set; }
            public bool NoMostrar { get; set; }
            /// <summary>
            /// Short reason text shown next to the prefix in colPrefijo. It is also searchable
            /// through CoincideFiltro.
            /// </summary>
            public string Senal { get; set; }
        }

        /// <summary>
        /// Resolutions whose final action was "Guardar en Bradavel". It is filled only when the
        /// user applies, and cleared if that step throws.
        /// </summary>
        public List<SoenacResolution> ARegistrar { get; } = new List<SoenacResolution>();

        /// <summary>Resoluciones marcadas para quedar ignoradas.</summary>
        public List<SoenacResolution> AIgnorar { get; } = new List<SoenacResolution>();

        /// <summary>
        /// Resoluciones que estaban ignoradas antes y que ya no quedan como "De otro establecimiento".
        /// </summary>
        public List<SoenacResolution> ADesIgnorar { get; } = new List<SoenacResolution>();

        /// <summary>
        /// Takes the new resolutions, the previously ignored ones and the prefixes of this
        /// establishment. Only state and static texts are set here; the grid rows are built later
        /// in the Load handler.
        /// </summary>
        public FrmSeleccionarResolucionesSync(
            List<SoenacResolution> visibles,
            List<SoenacResolution> ignoradasOcultas,
            IEnumerable<string> prefijosLocalesNormalizados)
        {
            InitializeComponent();
            // Null inputs become empty collections, so the later Count and Select calls never see
            // null.
            _visibles = visibles ?? new List<SoenacResolution>();
            _ignoradasOcultas = ignoradasOcultas ?? new List<SoenacResolution>();
            // Prefixes are normalized again here even if the caller already did it. A blank or
            // null prefix becomes "" and is never matched, because CrearFila requires a non-empty
            // prefix.
            _prefijosLocales = new HashSet<string>(
                (prefijosLocalesNormalizados ?? Enumerable.Empty<string>()).Select(NormalizarPrefijo));
            _prefijosIgnorados = new HashSet<string>(
                _ignoradasOcultas.Select(r => NormalizarPrefijo(r.Prefix)));

            MostrarMenu = false;
            MostrarBotonCerrar = true;
            lblBanner.ForeColor = BradavelTheme.LegalStrong;
            BradavelTheme.StylePrimaryLegal(btnRegistrarSeleccionadas);
            BradavelTheme.StyleSecondaryLegal(btnMarcarTodas);
            BradavelTheme.StyleSecondaryLegal(btnIgnorarSinMarca);
            BradavelTheme.WireLegalFocusTint(txtBuscar);

            // El botón de acción masiva se ensancha hasta que quepa su texto.
            var anchoTextoIgnorar = System.Windows.Forms.TextRenderer.MeasureText(
                btnIgnorarSinMarca.Text, btnIgnorarSinMarca.Font).Width;
            // Example: text measuring 240 px gives 270 px; a designer width of 210 stays only
            // while the text needs under 180.
            btnIgnorarSinMarca.Width = Math.Max(btnIgnorarSinMarca.Width, anchoTextoIgnorar + 30);

            // Singular or plural wording depending on the count of new resolutions.
            lblBanner.Text = _visibles.Count == 1
                ? "1 numeración nueva en la DIAN para este NIT, que no está en esta base de datos."
                : $"{_visibles.Count} numeraciones nuevas en la DIAN para este NIT, que no están en esta base de datos.";
            chkVerIgnoradas.Text = $"Ver de otros establecimientos ({_ignoradasOcultas.Count}) (F6)";
            // With no ignored resolutions the checkbox is disabled, which also turns F6 off in
            // ProcessCmdKey.
            chkVerIgnoradas.Enabled = _ignoradasOcultas.Count > 0;
        }

        /// <summary>
        /// Form-level keyboard shortcuts, handled before the focused control sees the key.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+C/V/X/Z son atajos de edición estándar: se dejan al control enfocado.
            if ((keyData & Keys.Control) == Keys.Control)
            {
                switch (keyData & Keys.KeyCode)
                {
                    case Keys.C: case Keys.V: case Keys.X: case Keys.Z:
                        return base.ProcessCmdKey(ref msg, keyData);
                    default:
                        // Any other Ctrl+letter, for example Ctrl+A, is reported as handled so it
                        // goes no further. Ctrl with non-letter keys falls through.
                        if ((keyData & Keys.KeyCode) >= Keys.A && (keyData & Keys.KeyCode) <= Keys.Z)
                            return true;   // se traga los no usados: nunca disparan el atajo de 1 letra.
                        break;
                }
            }
            // Exact comparisons: F12 with Shift or Ctrl does not match and goes to the base
            // handler.
            if (keyData == Keys.F12)
            {
                // Runs the same path as clicking Aplicar, including the undecided-rows prompt.
                btnRegistrarSeleccionadas_Click(btnRegistrarSeleccionadas, EventArgs.Empty);
                return true;
            }
            else if (keyData == Keys.F2)
            {
                txtBuscar.Focus();
                txtBuscar.SelectAll();
                return true;
            }
            else if (keyData == Keys.F4)
            {
                // Foco y lista desplegada a la vez.
                cboTipoFiltro.Focus();
                cboTipoFiltro.DroppedDown = true;
                return true;
            }
            else if (keyData == Keys.F6 && chkVerIgnoradas.Enabled)
            {
                chkVerIgnoradas.Checked = !chkVerIgnoradas.Checked;   // mismo F6 muestra Y esconde
                return true;
            }
            else if (keyData == Keys.Escape && txtBuscar.Focused && txtBuscar.Text.Length > 0)
            {
                txtBuscar.Clear();   // 1º Esc limpia el filtro; otro Esc (sin texto) cancela el modal.
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Builds the grid and the type filter first, then creates one row per new resolution. Any
        /// failure is reported in a message box and leaves the form open.
        /// </summary>
        private void FrmSeleccionarResolucionesSync_Load(object sender, EventArgs e)
        {
            try
            {
                Text = Utilidadess.AgregaVersionTextoBarraTitulo(Text);
                ConfigurarGrilla();
                // Setting SelectedIndex inside PoblarFiltroTipos already fires a refresh while
                // _filas is still empty. The explicit refresh below shows the rows.
                PoblarFiltroTipos();

                foreach (var res in _visibles)
                    _filas.Add(CrearFila(res, false));

                RefrescarGrilla();
            }
            catch (Exception ex)
            {
                FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo("Seleccionar Resoluciones - Bradavel")
                    .ConMensaje("Error al cargar el formulario: " + ex.Message)
                    .ComoError()
                    .ConBotones(BotonesMensaje.OK)
                    .ConDetalleTecnico(ex.ToString())
                    .MostrandoDetalleTecnico());
            }
        }

        /// <summary>
        /// Prepares the action column and the selection colours. It must run before any row is
        /// added, because the combo's Items must contain every value later written to colAccion.
        /// </summary>
        private void ConfigurarGrilla()
        {
            dgvResoluciones.AutoGenerateColumns = false;

            // La columna combo guarda la etiqueta de la acción como texto.
            var colCombo = (DataGridViewComboBoxColumn)dgvResoluciones.Columns["colAccion"];
            // With ValueType set to string, cell values are the plain labels that AplicarAccion
            // compares.
            colCombo.ValueType = typeof(string);
            colCombo.Items.Clear();
            colCombo.Items.AddRange(new object[] { AccionGuardar, AccionOtroEstablecimiento, AccionSeleccione });

            // El ancho de la columna sale del texto MÁS LARGO de la lista desplegable: agregar
            // opciones al combo lo ensancha solo. Se suman el botón de flecha, un margen de 8 y
            // el margen interno del texto; el painter recorta con el mismo margen.
            var fuenteCelda = dgvResoluciones.DefaultCellStyle.Font ?? dgvResoluciones.Font;
            var textoMasLargo = 0;
            foreach (var item in colCombo.Items)
                textoMasLargo = Math.Max(textoMasLargo,
                    System.Windows.Forms.TextRenderer.MeasureText(item.ToString(), fuenteCelda).Width);
            // Example: longest label 140 px and an arrow width of 17 px give 140 + 17 + 8 + 4 =
            // 169, which is above the designer minimum of 150, so the column becomes 169 wide.
            var minimoAccion = textoMasLargo + AnchoBotonFlecha + 8 + MargenTextoCombo;
            // AutoResizeColumns in RefrescarGrilla can later change widths but never below this
            // minimum.
            colCombo.MinimumWidth = Math.Max(colCombo.MinimumWidth, minimoAccion);
            colCombo.Width = colCombo.MinimumWidth;

            foreach (DataGridViewColumn col in dgvResoluciones.Columns)
            {
                // Sorting is off for every column. RefrescarGrilla imposes its own order (newest
                // issue date first) on each rebuild.
                col.SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            // Default selection colours for the grid. PintarFilaPorDecision overrides them per
            // cell with the row's state colour.
            dgvResoluciones.DefaultCellStyle.SelectionBackColor = BradavelTheme.LegalMedium;
            dgvResoluciones.DefaultCellStyle.SelectionForeColor = Color.White;
            dgvResoluciones.AlternatingRowsDefaultCellStyle.SelectionBackColor = BradavelTheme.LegalMedium;
            dgvResoluciones.AlternatingRowsDefaultCellStyle.SelectionForeColor = Color.White;
            dgvResoluciones.ColumnHeadersDefaultCellStyle.SelectionBackColor = BradavelTheme.LegalMedium;
            dgvResoluciones.ColumnHeadersDefaultCellStyle.SelectionForeColor = Color.White;
        }

        /// <summary>
        /// Crea la fila de presentación con su decisión inicial y su "señal".
        /// </summary>
        private FilaSync CrearFila(SoenacResolution res, bool esIgnoradaPrevia)
        {
            // Decision order: a previously ignored row is fixed at once; otherwise a local prefix
            // wins over an ignored one, and anything else stays undecided.
            var fila = new FilaSync { Resolucion = res, EsIgnoradaPrevia = esIgnoradaPrevia };

            if (esIgnoradaPrevia)
            {
                // Starts as "De otro establecimiento", so applying without changes keeps it
                // ignored and adds it to no list.
                fila.NoMostrar = true;   // siguen ignoradas mientras no se cambie su acción
                fila.Senal = "Ignorada previamente";
                return fila;
            }

            var prefijo = NormalizarPrefijo(res.Prefix);
            // A prefix found in both sets is preselected for saving, because this check comes
            // first.
            if (prefijo.Length > 0 && _prefijosLocales.Contains(prefijo))
            {
                fila.Registrar = true;
                fila.Senal = "Prefijo de este establecimiento";
            }
            else if (prefijo.Length > 0 && _prefijosIgnorados.Contains(prefijo))
            {
                fila.NoMostrar = true;
                fila.Senal = "Prefijo ignorado antes";
            }
            else
            {
                // Undecided rows get one of two hint texts: "Sin prefijo" for a blank prefix,
                // otherwise the new-or-other-establishment text.
                fila.Senal = prefijo.Length == 0 ? "Sin prefijo" : "Prefijo nuevo o de otro establecimiento";
            }

            return fila;
        }

        /// <summary>
        /// Null-safe canonical form used for every prefix comparison, for example " fe1 " becomes
        /// "FE1".
        /// </summary>
        private static string NormalizarPrefijo(string prefijo) => (prefijo ?? "").Trim().ToUpperInvariant();

        /// <summary>
        /// Encabezado humano de una numeración en el detalle del aviso de numeraciones
        /// sin acción: prefijo (o "Sin prefijo"), N° de resolución y rango from-to.
        /// Ej.: "OC10 | Resolución 18764000100000000002 | Rango 100.000.000.000 al 101.000.000.000".
        /// </summary>
        private static string EncabezadoDetalle(SoenacResolution r)
        {
            // es-CO groups thousands with dots, so a From of 100000000000 prints as
            // 100.000.000.000.
            var cultura = CultureInfo.GetCultureInfo("es-CO");
            var prefijo = string.IsNullOrWhiteSpace(r.Prefix) ? "(Sin prefijo)" : r.Prefix.Trim();
            return $"{prefijo} | Resolución {r.Resolution} | Rango {r.From.ToString("N0", cultura)} al {r.To.ToString("N0", cultura)}";
        }

        /// <summary>
        /// Order for the undecided list shown in the confirmation detail: blank prefixes go last,
        /// then prefixes case-insensitively, then by range start.
        /// </summary>
        private static IEnumerable<SoenacResolution> OrdenarParaDetalle(IEnumerable<SoenacResolution> resoluciones)
            => resoluciones
                .OrderBy(r => string.IsNullOrWhiteSpace(r.Prefix) ? 1 : 0)   // sin prefijo al final
                .ThenBy(r => (r.Prefix ?? "").Trim(), StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(r => r.From);

        private void TxtBuscar_TextChanged(object sender, EventArgs e) => RefrescarGrilla();

        private void CboTipoFiltro_SelectedIndexChanged(object sender, EventArgs e) => RefrescarGrilla();

        private void PoblarFiltroTipos()
        {
            cboTipoFiltro.Items.Clear();
            cboTipoFiltro.Items.Add("Todos los tipos");

            // Una sola pasada: mapa TipoBradavel -> descripción, y luego orden fijo de los tipos DIAN.
            var descripcionPorTipo = _visibles.Concat(_ignoradasOcultas)
                .GroupBy(r => r.TipoBradavel)
                .ToDictionary(g => g.Key, g => g.First().TipoDescripcion);
            // Fixed display order of the filter entries. A type number missing from both lists
            // adds no entry.
            int[] tiposDian = { 7, 4, 11 };
            foreach (var tipo in tiposDian)
            {
                if (descripcionPorTipo.ContainsKey(tipo)) cboTipoFiltro.Items.Add(descripcionPorTipo[tipo]);
            }
            // Index 0 means no type filter, as RefrescarGrilla checks.
            cboTipoFiltro.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds every grid row from _filas, applying the search text and the type filter. Row
        /// objects persist in _filas, so decisions survive filtering, and rows hidden by a filter
        /// keep their actions.
        /// </summary>
        private void RefrescarGrilla()
        {
            var filtro = txtBuscar.Text.Trim();
            var tipoFiltro = (cboTipoFiltro.SelectedItem != null && cboTipoFiltro.SelectedIndex != 0)
                ? cboTipoFiltro.SelectedItem.ToString()
                : null;

            // Clearing the rows discards any edit in progress. The decision already sits in the
            // FilaSync because each combo change is committed immediately.
            dgvResoluciones.Rows.Clear();
            var mostradas = _filas.Where(f => CoincideFiltro(f, filtro, tipoFiltro))
                                  .OrderByDescending(f => f.Resolucion.FechaExpedicion ?? DateTime.MinValue);
            foreach (var fila in mostradas)
                AgregarFilaGrilla(fila);

            // Fits columns to content after every rebuild. The action column cannot shrink below
            // the minimum set in ConfigurarGrilla.
            dgvResoluciones.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        /// <summary>
        /// Type filter first, by exact description match; then an empty search matches everything.
        /// </summary>
        private static bool CoincideFiltro(FilaSync fila, string filtro, string tipoFiltro)
        {
            var r = fila.Resolucion;
            if (tipoFiltro != null && r.TipoDescripcion != tipoFiltro) return false;
            if (filtro.Length == 0) return true;

            string[] campos =
            {
                PrefijoConSenal(fila),
                r.TipoDescripcion,
                r.Resolution ?? "",
                TextoNumeracion(r),
                r.FechaExpedicion?.ToString("dd/MM/yyyy") ?? ""
            };
            // Case-insensitive substring match on any of the five displayed texts. Typing
            // "ignorado" matches every row whose signal reads "Prefijo ignorado antes".
            return campos.Any(c => c.IndexOf(filtro, StringComparison.CurrentCultureIgnoreCase) >= 0);
        }

        private static string PrefijoConSenal(FilaSync fila)
        {
            var prefijo = (fila.Resolucion.Prefix ?? "").Trim();
            // Blank prefix shows only the signal, for example "(Sin prefijo)" for a new row or
            // "(Ignorada previamente)" for a revealed one.
            return prefijo.Length == 0 ? $"({fila.Senal})" : $"{prefijo} ({fila.Senal})";
        }

        /// <summary>Rango resumido (from - to) en formato es-CO con miles con punto.</summary>
        private static string TextoNumeracion(SoenacResolution res)
        {
            var cultura = CultureInfo.GetCultureInfo("es-CO");
            return $"{res.From.ToString("N0", cultura)} al {res.To.ToString("N0", cultura)}";
        }

        /// <summary>
        /// Appends one grid row whose Tag is the FilaSync, so later handlers and bulk buttons reach
        /// the decision object from the row.
        /// </summary>
        private void AgregarFilaGrilla(FilaSync fila)
        {
            var r = fila.Resolucion;
            var idx = dgvResoluciones.Rows.Add();
            var row = dgvResoluciones.Rows[idx];
            row.Tag = fila;
            // Setting the value here fires CellValueChanged, which re-applies the same action, so
            // the flags stay unchanged.
            row.Cells["colAccion"].Value = AccionDeFila(fila);
            row.Cells["colPrefijo"].Value = PrefijoConSenal(fila);
            row.Cells["colTipo"].Value = r.TipoDescripcion;
            row.Cells["colNumeroResolucion"].Value = r.Resolution ?? "";
            row.Cells["colNumeracion"].Value = TextoNumeracion(r);
            row.Cells["colFechaExpedicion"].Value = r.FechaExpedicion?.ToString("dd/MM/yyyy") ?? "";

            // Colouring is needed at creation, because CellValueChanged only recolours on later
            // changes.
            PintarFilaPorDecision(row, fila);

            // En negrita las celdas de prefijo, fecha y número de resolución.
            // El resto (tipo, numeración) queda normal.
            row.Cells["colPrefijo"].Style.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            row.Cells["colFechaExpedicion"].Style.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            row.Cells["colNumeroResolucion"].Style.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
        }

        private static string AccionDeFila(FilaSync fila)
        {
            // Registrar is checked first, so the label shown follows the pair of flags in a fixed
            // priority.
            if (fila.Registrar) return AccionGuardar;
            if (fila.NoMostrar) return AccionOtroEstablecimiento;
            return AccionSeleccione;
        }

        /// <summary>Fuente de verdad: el combo define las dos marcas de fila.</summary>
        private static void AplicarAccion(FilaSync fila, string accion)
        {
            // Any other text, including null or empty, clears both flags and leaves the row
            // undecided.
            fila.Registrar = (accion == AccionGuardar);
            fila.NoMostrar = (accion == AccionOtroEstablecimiento);
        }

        private static void PintarFilaPorDecision(DataGridViewRow row, FilaSync fila)
        {
            // El color sigue las marcas de la fila (la acción elegida).
            var color = fila.Registrar ? FondoGuardar : (fila.NoMostrar ? FondoOtroEstablecimiento : FondoSeleccione);
            foreach (DataGridViewCell cell in row.Cells)
            {
                cell.Style.BackColor = color;
                // Para que la selección azul no se "coma" el color de estado:
                // seleccionada = misma tinta, texto negro fijo.
                cell.Style.SelectionBackColor = color;
                // Selection colours equal the state colour, so a selected row keeps its meaning.
                cell.Style.SelectionForeColor = Color.Black;
            }
        }

        /// <summary>
        /// Header cells have index -1 and are excluded, so only body cells of the action column
        /// count.
        /// </summary>
        private static bool EsCeldaAccion(DataGridView dgv, int rowIndex, int columnIndex)
            => rowIndex >= 0 && columnIndex >= 0 && dgv.Columns[columnIndex].Name == "colAccion";

        /// <summary>Ancho del botón de flecha del combo: el de la barra de desplazamiento vertical del sistema.</summary>
        private static int AnchoBotonFlecha => System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;

        /// <summary>
        /// Draws the action cell as a closed combo box with the row colour, so the state colour
        /// still shows when the cell is not being edited.
        /// </summary>
        private void DgvResoluciones_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (!EsCeldaAccion(dgvResoluciones, e.RowIndex, e.ColumnIndex)) return;

            // Fondo propio (el que repinta PintarFilaPorDecision), según la celda esté o no
            // seleccionada; el borde, la flecha y el texto se pintan a mano.
            var relleno = (e.State & DataGridViewElementStates.Selected) != 0
                ? e.CellStyle.SelectionBackColor
                : e.CellStyle.BackColor;
            using (var brocha = new SolidBrush(relleno))
                e.Graphics.FillRectangle(brocha, e.CellBounds);
            e.Paint(e.ClipBounds, DataGridViewPaintParts.Border);   // borde de la celda

            // Shrinks the cell by 2 px on each side before drawing the box, arrow and text.
            var cellBounds = Rectangle.Inflate(e.CellBounds, -2, -2);   // margen igual al del resto de celdas
            var anchoFlecha = AnchoBotonFlecha;
            var rectFlecha = new Rectangle(cellBounds.Right - anchoFlecha, cellBounds.Top, anchoFlecha, cellBounds.Height);
            ControlPaint.DrawBorder(e.Graphics, cellBounds, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            if (Application.RenderWithVisualStyles && ComboBoxRenderer.IsSupported)
                ComboBoxRenderer.DrawDropDownButton(e.Graphics, rectFlecha, ComboBoxState.Normal);
            else
                ControlPaint.DrawComboButton(e.Graphics, rectFlecha, ButtonState.Normal);   // sin estilos visuales

            // Example: a 169 px cell inflated to 165 with a 17 px arrow leaves 165 - 17 - 8 = 140
            // px for the text. Longer text is cut with an ellipsis.
            var rectTexto = new Rectangle(cellBounds.Left + MargenTextoCombo, cellBounds.Top,
                                          cellBounds.Width - anchoFlecha - MargenTextoCombo * 2, cellBounds.Height);
            TextRenderer.DrawText(e.Graphics, Convert.ToString(e.FormattedValue), e.CellStyle.Font,
                                  rectTexto, Color.Black, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
            // Marking the event as handled stops the grid from drawing its default combo over this
            // one.
            e.Handled = true;
        }

        /// <summary>
        /// Styles the live combo editor so it matches the row state colour with black text.
        /// </summary>
        private void DgvResoluciones_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (!(e.Control is DataGridViewComboBoxEditingControl combo)) return;
            combo.FlatStyle = FlatStyle.Flat;                    // sin degradado al desplegar/cerrar
            combo.BackColor = e.CellStyle.BackColor;             // mismo color que la fila
            combo.ForeColor = Color.Black;                       // texto negro también al editar
        }

        /// <summary>
        /// With EditOnEnter, the editor already exists when the cell is clicked; this opens its
        /// list on the same click.
        /// </summary>
        private void DgvResoluciones_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!EsCeldaAccion(dgvResoluciones, e.RowIndex, e.ColumnIndex)) return;
            if (dgvResoluciones.EditingControl is DataGridViewComboBoxEditingControl combo)
                combo.DroppedDown = true;                        // un solo clic despliega
        }

        private void DgvResoluciones_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (EsCeldaAccion(dgvResoluciones, e.RowIndex, e.ColumnIndex))
                dgvResoluciones.Cursor = Cursors.Hand;           // mano: la celda es clicable
        }

        private void DgvResoluciones_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (EsCeldaAccion(dgvResoluciones, e.RowIndex, e.ColumnIndex))
                dgvResoluciones.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Commits a combo change right away, so CellValueChanged fires when the user picks an
        /// item, not when the cell loses focus.
        /// </summary>
        private void DgvResoluciones_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dgvResoluciones.IsCurrentCellDirty && dgvResoluciones.CurrentCell is DataGridViewComboBoxCell)
                dgvResoluciones.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>
        /// Single path from the combo value to the flags. It runs for user edits, for values
        /// written by AgregarFilaGrilla, and for the two bulk buttons.
        /// </summary>
        private void DgvResoluciones_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!EsCeldaAccion(dgvResoluciones, e.RowIndex, e.ColumnIndex)) return;
            var row = dgvResoluciones.Rows[e.RowIndex];
            // A row without a FilaSync tag is skipped.
            if (!(row.Tag is FilaSync fila)) return;
            AplicarAccion(fila, Convert.ToString(row.Cells["colAccion"].Value));
            PintarFilaPorDecision(row, fila);
            // Se repinta la celda y el combo en edición toma el color actual de la fila.
            var cell = row.Cells["colAccion"];
            dgvResoluciones.InvalidateCell(cell);
            // An open editor keeps its old background unless it is updated here to the new state
            // colour.
            if (dgvResoluciones.EditingControl is DataGridViewComboBoxEditingControl control && dgvResoluciones.CurrentCell == cell)
                control.BackColor = cell.Style.BackColor;
        }

        private void DgvResoluciones_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Hides grid data errors from the user instead of letting the grid raise them.
            e.ThrowException = false;   // defensa extra: nunca mensajes técnicos en la columna de acción
        }

        /// <summary>
        /// Adds or removes the previously ignored rows in _filas, then rebuilds the grid.
        /// </summary>
        private void ChkVerIgnoradas_CheckedChanged(object sender, EventArgs e)
        {
            if (chkVerIgnoradas.Checked)
            {
                foreach (var res in _ignoradasOcultas)
                    _filas.Add(CrearFila(res, true));
            }
            else
            {
                // Edits made to revealed rows are discarded here. Since those rows leave _filas,
                // applying afterwards leaves them ignored.
                _filas.RemoveAll(f => f.EsIgnoradaPrevia);  // las que estabas gestionando salen sin procesarse
            }

            RefrescarGrilla();   // el filtro de tipo y búsqueda respeta lo que esté tecleado
        }

        /// <summary>
        /// Sets every row currently shown to save. Rows hidden by the search or type filter keep
        /// their action.
        /// </summary>
        private void btnMarcarTodas_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnMarcarTodas)))
            {
                // Ends any open edit first, so the pending combo value does not overwrite the
                // value set below.
                dgvResoluciones.EndEdit();
                foreach (DataGridViewRow row in dgvResoluciones.Rows)
                {
                    var fila = (FilaSync)row.Tag;
                    fila.Registrar = true;
                    fila.NoMostrar = false;
                    // Writing the cell value triggers CellValueChanged, which reapplies the flags
                    // and recolours the row.
                    row.Cells["colAccion"].Value = AccionGuardar;   // el valor manda; sigue el CellValueChanged
                }
            }
        }

        /// <summary>
        /// Turns only the undecided rows that are currently shown into "De otro establecimiento".
        /// Rows already marked either way are left alone.
        /// </summary>
        private void btnIgnorarSinMarca_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnIgnorarSinMarca)))
            {
                dgvResoluciones.EndEdit();
                foreach (DataGridViewRow row in dgvResoluciones.Rows)
                {
                    var fila = (FilaSync)row.Tag;
                    if (!fila.Registrar && !fila.NoMostrar)
                    {
                        fila.NoMostrar = true;
                        row.Cells["colAccion"].Value = AccionOtroEstablecimiento;
                    }
                }
            }
        }

        /// <summary>
        /// Validates and converts the decisions into the three output lists, then closes with OK.
        /// Also reached through F12.
        /// </summary>
        private void btnRegistrarSeleccionadas_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnRegistrarSeleccionadas)))
            {
                try
                {
                    dgvResoluciones.EndEdit();

                    // Lo que queda en "Seleccione" se deja sin procesar: preguntar SIEMPRE si
                    // se quiere dejar de mostrar en las próximas sincronizaciones.
                    var sinDecision = _filas.Where(f => !f.Registrar && !f.NoMostrar).ToList();
                    if (sinDecision.Count > 0)
                    {
                        var mensaje = sinDecision.Count == 1
                            ? "Queda 1 numeración en 'Seleccione'. ¿Desea no volver a mostrarla en las próximas sincronizaciones?"
                            : $"Quedan {sinDecision.Count} numeraciones en 'Seleccione'. ¿Desea no volver a mostrarlas en las próximas sincronizaciones?";
                        var detalle = string.Join(Environment.NewLine,
                            OrdenarParaDetalle(sinDecision.Select(f => f.Resolucion)).Select(EncabezadoDetalle));
                        var respuesta = FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                            .ConTitulo("Numeraciones sin acción - Bradavel")
                            .ConMensaje(mensaje)
                            .ComoPregunta()
                            .ConBotones(BotonesMensaje.SiNoCancelar)
                            .ConMensajeDestacado()
                            .ConDetalleTecnico(detalle)
                            .MostrandoDetalleTecnico()
                            .ConAnchoAjustadoAlDetalle());
                        // Yes marks the undecided rows to stay hidden; No keeps them undecided;
                        // Cancel or closing the message returns to the grid with nothing
                        // processed.
                        if (respuesta == ResultadoMensaje.Si)
                            foreach (var s in sinDecision) s.NoMostrar = true;
                        else if (respuesta != ResultadoMensaje.No)
                            return;   // cancelar vuelve a la grilla sin procesar nada
                    }

                    // Save goes to ARegistrar, plus ADesIgnorar for a revealed row; a new row
                    // marked for the other establishment goes to AIgnorar; a revealed row left
                    // undecided goes to ADesIgnorar only. A revealed row still marked as the other
                    // establishment adds to no list, and a new undecided row adds to none either.
                    foreach (var fila in _filas)
                    {
                        if (fila.Registrar)
                        {
                            ARegistrar.Add(fila.Resolucion);
                            if (fila.EsIgnoradaPrevia) ADesIgnorar.Add(fila.Resolucion);
                        }
                        else if (fila.NoMostrar)
                        {
                            if (!fila.EsIgnoradaPrevia) AIgnorar.Add(fila.Resolucion);
                        }
                        else if (fila.EsIgnoradaPrevia)
                        {
                            ADesIgnorar.Add(fila.Resolucion);
                        }
                    }

                    DialogResult = DialogResult.OK;
                    Close();
                }
                catch (Exception ex)
                {
                    // Clearing all three lists on error keeps the caller from seeing a partial
                    // result. The form stays open.
                    ARegistrar.Clear();
                    AIgnorar.Clear();
                    ADesIgnorar.Clear();
                    FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                        .ConTitulo("Seleccionar Resoluciones - Bradavel")
                        .ConMensaje("Error al procesar la selección: " + ex.Message)
                        .ComoError()
                        .ConBotones(BotonesMensaje.OK)
                        .ConDetalleTecnico(ex.ToString())
                        .MostrandoDetalleTecnico());
                }
            }
        }

        #region Diseñador

        /// <summary>
        /// Designer-generated control fields and layout for the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tlpMain;
        private FlowLayoutPanel pnlBanner;
        private Label lblBanner;
        private Label lblAyuda;
        private DataGridView dgvResoluciones;
        private DataGridViewComboBoxColumn colAccion;
        private DataGridViewTextBoxColumn colPrefijo;
        private DataGridViewTextBoxColumn colTipo;
        private DataGridViewTextBoxColumn colNumeroResolucion;
        private DataGridViewTextBoxColumn colNumeracion;
        private DataGridViewTextBoxColumn colFechaExpedicion;
        private CheckBox chkVerIgnoradas;
        private FlowLayoutPanel panelBuscar;
        private Label lblBuscar;
        private TextBox txtBuscar;
        private Label lblTipoFiltro;
        private ComboBox cboTipoFiltro;
        private FlowLayoutPanel panelBotones;
        private Button btnCancelar;
        private Button btnRegistrarSeleccionadas;
        private Button btnIgnorarSinMarca;
        private Button btnMarcarTodas;

        /// <summary>
        /// Releases the designer component container before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a five-row layout: banner, help text, search bar, grid and button bar. The grid
        /// uses EditOnEnter and full-row selection, btnCancelar is the CancelButton returning
        /// Cancel, and the button panel flows right to left.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            this.tlpMain = new TableLayoutPanel();
            this.pnlBanner = new FlowLayoutPanel();
            this.lblBanner = new Label();
            this.lblAyuda = new Label();
            this.dgvResoluciones = new DataGridView();
            this.colAccion = new DataGridViewComboBoxColumn();
            this.colPrefijo = new DataGridViewTextBoxColumn();
            this.colTipo = new DataGridViewTextBoxColumn();
            this.colNumeroResolucion = new DataGridViewTextBoxColumn();
            this.colNumeracion = new DataGridViewTextBoxColumn();
            this.colFechaExpedicion = new DataGridViewTextBoxColumn();
            this.chkVerIgnoradas = new CheckBox();
            this.panelBuscar = new FlowLayoutPanel();
            this.lblBuscar = new Label();
            this.txtBuscar = new TextBox();
            this.lblTipoFiltro = new Label();
            this.cboTipoFiltro = new ComboBox();
            this.panelBotones = new FlowLayoutPanel();
            this.btnCancelar = new Button();
            this.btnRegistrarSeleccionadas = new Button();
            this.btnIgnorarSinMarca = new Button();
            this.btnMarcarTodas = new Button();
            this.tlpMain.SuspendLayout();
            this.pnlBanner.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvResoluciones)).BeginInit();
            this.panelBuscar.SuspendLayout();
            this.panelBotones.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            this.tlpMain.BackColor = Color.White;
            this.tlpMain.ColumnCount = 1;
            this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpMain.Controls.Add(this.pnlBanner, 0, 0);
            this.tlpMain.Controls.Add(this.lblAyuda, 0, 1);
            this.tlpMain.Controls.Add(this.panelBuscar, 0, 2);
            this.tlpMain.Controls.Add(this.dgvResoluciones, 0, 3);
            this.tlpMain.Controls.Add(this.panelBotones, 0, 4);
            this.tlpMain.Dock = DockStyle.Fill;
            this.tlpMain.Location = new Point(0, 0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.Padding = new Padding(15, 10, 15, 8);
            this.tlpMain.RowCount = 5;
            this.tlpMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tlpMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 56F));
            this.tlpMain.Size = new Size(1150, 620);
            this.tlpMain.TabIndex = 0;
            // 
            // pnlBanner
            // 
            this.pnlBanner.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.pnlBanner.AutoSize = true;
            this.pnlBanner.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.pnlBanner.BackColor = Color.FromArgb(233, 245, 234);
            this.pnlBanner.BorderStyle = BorderStyle.FixedSingle;
            this.pnlBanner.Controls.Add(this.lblBanner);
            this.pnlBanner.FlowDirection = FlowDirection.LeftToRight;
            this.pnlBanner.Margin = new Padding(0, 0, 0, 4);
            this.pnlBanner.Name = "pnlBanner";
            this.pnlBanner.Padding = new Padding(8);
            this.pnlBanner.TabIndex = 100;
            // 
            // lblBanner
            // 
            this.lblBanner.Anchor = AnchorStyles.None;
            this.lblBanner.AutoSize = true;
            this.lblBanner.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            this.lblBanner.ForeColor = Color.FromArgb(18, 67, 25);
            this.lblBanner.Margin = new Padding(0);
            this.lblBanner.Name = "lblBanner";
            this.lblBanner.TabIndex = 0;
            this.lblBanner.Text = "Se encontraron resoluciones nuevas en la DIAN para este NIT, que no están en esta base de datos.";
            // 
            // lblAyuda
            // 
            this.lblAyuda.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.lblAyuda.AutoSize = true;
            this.lblAyuda.Font = new Font("Segoe UI", 10F);
            this.lblAyuda.ForeColor = Color.FromArgb(139, 0, 0);
            this.lblAyuda.Margin = new Padding(0, 0, 0, 6);
            this.lblAyuda.Name = "lblAyuda";
            this.lblAyuda.TabIndex = 101;
            this.lblAyuda.Text = "• Elija 'Guardar en Bradavel' en las numeraciones de este establecimiento que desee guardar.\n• Elija 'De otro establecimiento' en las que pertenecen a otros establecimientos: no volverán a aparecer (recuperables con 'Ver de otros establecimientos').";
            // 
            // panelBuscar
            // 
            this.panelBuscar.Controls.Add(this.lblBuscar);
            this.panelBuscar.Controls.Add(this.txtBuscar);
            this.panelBuscar.Controls.Add(this.lblTipoFiltro);
            this.panelBuscar.Controls.Add(this.cboTipoFiltro);
            this.panelBuscar.Controls.Add(this.chkVerIgnoradas);
            this.panelBuscar.Dock = DockStyle.Fill;
            this.panelBuscar.FlowDirection = FlowDirection.LeftToRight;
            this.panelBuscar.Margin = new Padding(0);
            this.panelBuscar.Name = "panelBuscar";
            this.panelBuscar.TabIndex = 1;
            this.panelBuscar.WrapContents = false;
            // 
            // lblBuscar
            // 
            this.lblBuscar.Anchor = AnchorStyles.None;
            this.lblBuscar.AutoSize = true;
            this.lblBuscar.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.lblBuscar.Margin = new Padding(0, 0, 6, 0);
            this.lblBuscar.Name = "lblBuscar";
            this.lblBuscar.TabIndex = 0;
            this.lblBuscar.Text = "Buscar (F2):";
            // 
            // txtBuscar
            // 
            this.txtBuscar.Anchor = AnchorStyles.None;
            this.txtBuscar.Font = new Font("Segoe UI", 10F);
            this.txtBuscar.Margin = new Padding(0, 3, 3, 3);
            this.txtBuscar.Name = "txtBuscar";
            this.txtBuscar.Size = new Size(300, 30);
            this.txtBuscar.TabIndex = 1;
            this.txtBuscar.TextChanged += new EventHandler(this.TxtBuscar_TextChanged);
            // 
            // lblTipoFiltro
            // 
            this.lblTipoFiltro.Anchor = AnchorStyles.None;
            this.lblTipoFiltro.AutoSize = true;
            this.lblTipoFiltro.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.lblTipoFiltro.Margin = new Padding(16, 0, 6, 0);
            this.lblTipoFiltro.Name = "lblTipoFiltro";
            this.lblTipoFiltro.TabIndex = 2;
            this.lblTipoFiltro.Text = "Tipo (F4):";
            // 
            // cboTipoFiltro
            // 
            this.cboTipoFiltro.Anchor = AnchorStyles.None;
            this.cboTipoFiltro.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboTipoFiltro.Font = new Font("Segoe UI", 10F);
            this.cboTipoFiltro.Margin = new Padding(0, 3, 3, 3);
            this.cboTipoFiltro.Name = "cboTipoFiltro";
            this.cboTipoFiltro.Size = new Size(220, 31);
            this.cboTipoFiltro.TabIndex = 3;
            this.cboTipoFiltro.SelectedIndexChanged += new EventHandler(this.CboTipoFiltro_SelectedIndexChanged);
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
                this.colAccion,
                this.colTipo,
                this.colPrefijo,
                this.colFechaExpedicion,
                this.colNumeracion,
                this.colNumeroResolucion});
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = Color.White;
            dataGridViewCellStyle3.Font = new Font("Segoe UI", 9F);
            dataGridViewCellStyle3.ForeColor = Color.Black;
            dataGridViewCellStyle3.SelectionBackColor = Color.FromArgb(117, 175, 109);
            dataGridViewCellStyle3.SelectionForeColor = Color.White;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.False;
            this.dgvResoluciones.DefaultCellStyle = dataGridViewCellStyle3;
            this.dgvResoluciones.Dock = DockStyle.Fill;
            this.dgvResoluciones.EditMode = DataGridViewEditMode.EditOnEnter;
            this.dgvResoluciones.EnableHeadersVisualStyles = false;
            this.dgvResoluciones.GridColor = Color.FromArgb(200, 200, 200);
            this.dgvResoluciones.Location = new Point(18, 53);
            this.dgvResoluciones.MultiSelect = false;
            this.dgvResoluciones.Name = "dgvResoluciones";
            this.dgvResoluciones.RowHeadersVisible = false;
            this.dgvResoluciones.RowHeadersWidth = 51;
            this.dgvResoluciones.RowTemplate.Height = 28;
            this.dgvResoluciones.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvResoluciones.Size = new Size(1114, 435);
            this.dgvResoluciones.TabIndex = 2;
            this.dgvResoluciones.CellClick += new DataGridViewCellEventHandler(this.DgvResoluciones_CellClick);
            this.dgvResoluciones.CellMouseEnter += new DataGridViewCellEventHandler(this.DgvResoluciones_CellMouseEnter);
            this.dgvResoluciones.CellMouseLeave += new DataGridViewCellEventHandler(this.DgvResoluciones_CellMouseLeave);
            this.dgvResoluciones.CellPainting += new DataGridViewCellPaintingEventHandler(this.DgvResoluciones_CellPainting);
            this.dgvResoluciones.CellValueChanged += new DataGridViewCellEventHandler(this.DgvResoluciones_CellValueChanged);
            this.dgvResoluciones.CurrentCellDirtyStateChanged += new EventHandler(this.DgvResoluciones_CurrentCellDirtyStateChanged);
            this.dgvResoluciones.DataError += new DataGridViewDataErrorEventHandler(this.DgvResoluciones_DataError);
            this.dgvResoluciones.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.DgvResoluciones_EditingControlShowing);
            // 
            // colAccion
            // 
            this.colAccion.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
            this.colAccion.FlatStyle = FlatStyle.Standard;
            this.colAccion.HeaderText = "Acción";
            this.colAccion.MinimumWidth = 150;
            this.colAccion.Name = "colAccion";
            this.colAccion.Width = 150;
            // 
            // colPrefijo
            // 
            this.colPrefijo.HeaderText = "Prefijo";
            this.colPrefijo.MinimumWidth = 6;
            this.colPrefijo.Name = "colPrefijo";
            this.colPrefijo.ReadOnly = true;
            this.colPrefijo.Width = 70;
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
            // colNumeracion
            // 
            this.colNumeracion.HeaderText = "Numeración";
            this.colNumeracion.MinimumWidth = 6;
            this.colNumeracion.Name = "colNumeracion";
            this.colNumeracion.ReadOnly = true;
            this.colNumeracion.Width = 140;
            // 
            // colFechaExpedicion
            // 
            this.colFechaExpedicion.HeaderText = "Fecha de Expedición";
            this.colFechaExpedicion.MinimumWidth = 6;
            this.colFechaExpedicion.Name = "colFechaExpedicion";
            this.colFechaExpedicion.ReadOnly = true;
            this.colFechaExpedicion.Width = 135;
            // 
            // chkVerIgnoradas
            // 
            this.chkVerIgnoradas.Anchor = AnchorStyles.None;
            this.chkVerIgnoradas.AutoSize = true;
            this.chkVerIgnoradas.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            this.chkVerIgnoradas.ForeColor = Color.FromArgb(18, 67, 25);
            this.chkVerIgnoradas.Margin = new Padding(16, 0, 3, 0);
            this.chkVerIgnoradas.Name = "chkVerIgnoradas";
            this.chkVerIgnoradas.TabIndex = 4;
            this.chkVerIgnoradas.Text = "Ver de otros establecimientos (0)";
            this.chkVerIgnoradas.UseVisualStyleBackColor = true;
            this.chkVerIgnoradas.CheckedChanged += new EventHandler(this.ChkVerIgnoradas_CheckedChanged);
            // 
            // panelBotones
            // 
            this.panelBotones.Controls.Add(this.btnCancelar);
            this.panelBotones.Controls.Add(this.btnRegistrarSeleccionadas);
            this.panelBotones.Controls.Add(this.btnIgnorarSinMarca);
            this.panelBotones.Controls.Add(this.btnMarcarTodas);
            this.panelBotones.Dock = DockStyle.Fill;
            this.panelBotones.FlowDirection = FlowDirection.RightToLeft;
            this.panelBotones.Location = new Point(15, 528);
            this.panelBotones.Margin = new Padding(0);
            this.panelBotones.Name = "panelBotones";
            this.panelBotones.Padding = new Padding(0, 8, 3, 0);
            this.panelBotones.Size = new Size(1120, 56);
            this.panelBotones.TabIndex = 4;
            // 
            // btnCancelar
            // 
            this.btnCancelar.DialogResult = DialogResult.Cancel;
            this.btnCancelar.Font = new Font("Segoe UI", 9.5F);
            this.btnCancelar.Location = new Point(987, 8);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new Size(130, 40);
            this.btnCancelar.TabIndex = 3;
            this.btnCancelar.Text = "Cancelar (Esc)";
            this.btnCancelar.UseVisualStyleBackColor = true;
            // 
            // btnRegistrarSeleccionadas
            // 
            this.btnRegistrarSeleccionadas.Font = new Font("Segoe UI", 9.5F, FontStyle.Bold);
            this.btnRegistrarSeleccionadas.Location = new Point(745, 8);
            this.btnRegistrarSeleccionadas.Margin = new Padding(3, 3, 6, 3);
            this.btnRegistrarSeleccionadas.Name = "btnRegistrarSeleccionadas";
            this.btnRegistrarSeleccionadas.Size = new Size(230, 40);
            this.btnRegistrarSeleccionadas.TabIndex = 0;
            this.btnRegistrarSeleccionadas.Text = "Aplicar (F12)";
            this.btnRegistrarSeleccionadas.UseVisualStyleBackColor = true;
            this.btnRegistrarSeleccionadas.Click += new EventHandler(this.btnRegistrarSeleccionadas_Click);
            // 
            // btnIgnorarSinMarca
            // 
            this.btnIgnorarSinMarca.Font = new Font("Segoe UI", 9.5F);
            this.btnIgnorarSinMarca.Location = new Point(529, 8);
            this.btnIgnorarSinMarca.Name = "btnIgnorarSinMarca";
            this.btnIgnorarSinMarca.Size = new Size(210, 40);
            this.btnIgnorarSinMarca.TabIndex = 2;
            this.btnIgnorarSinMarca.Text = "Ignorar todas en 'Seleccione'";
            this.btnIgnorarSinMarca.UseVisualStyleBackColor = true;
            this.btnIgnorarSinMarca.Click += new EventHandler(this.btnIgnorarSinMarca_Click);
            // 
            // btnMarcarTodas
            // 
            this.btnMarcarTodas.Font = new Font("Segoe UI", 9.5F);
            this.btnMarcarTodas.Location = new Point(313, 8);
            this.btnMarcarTodas.Name = "btnMarcarTodas";
            this.btnMarcarTodas.Size = new Size(210, 40);
            this.btnMarcarTodas.TabIndex = 1;
            this.btnMarcarTodas.Text = "Marcar todas para guardar";
            this.btnMarcarTodas.UseVisualStyleBackColor = true;
            this.btnMarcarTodas.Click += new EventHandler(this.btnMarcarTodas_Click);
            // 
            // FrmSeleccionarResolucionesSync
            // 
            this.AutoScaleDimensions = new SizeF(8F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.CancelButton = this.btnCancelar;
            this.ClientSize = new Size(1150, 620);
            this.Controls.Add(this.tlpMain);
            this.Font = new Font("Segoe UI", 9F);
            this.Icon = global::FacturacionWindows.Properties.Resources.favicon;
            this.KeyPreview = true;
            this.MinimumSize = new Size(1000, 520);
            this.Name = "FrmSeleccionarResolucionesSync";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Bradavel - Seleccionar Resoluciones de la DIAN";
            this.Load += new EventHandler(this.FrmSeleccionarResolucionesSync_Load);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.pnlBanner.ResumeLayout(false);
            this.pnlBanner.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvResoluciones)).EndInit();
            this.panelBuscar.ResumeLayout(false);
            this.panelBuscar.PerformLayout();
            this.panelBotones.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
