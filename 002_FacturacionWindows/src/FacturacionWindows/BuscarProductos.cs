/*
 * Runs a product search window that queries the catalog with a stored procedure and, when
 * permission allows, runs an AI search in parallel into a second grid, then hands the chosen
 * product to the open sales invoice form. RunProductSearch captures the filters into a
 * SearchRequest stamped with searchGeneration and starts both searches. Each result is applied
 * only while IsCurrent still matches that request, so any filter edit, which calls
 * CancelProductSearches, makes late results drop silently. AI availability is tracked separately:
 * a one-second timer re-checks permission every 30 seconds, and generation counters make stale
 * checks and searches ignore their own outcome. Selecting a row goes through
 * AuthorizeSearchSelection, which re-confirms permission for AI rows before filling the invoice
 * and closing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Datos;
using Logica;

namespace FacturacionWindows
{
    public partial class BuscarProductos : FormBase
    {
        /// <summary>
        /// A checkbox drawn as a button with AutoCheck off, so Checked changes only from code: its
        /// click handler, a permission grant, a denial or ChangeSearchMode reverting it.
        /// </summary>
        private CheckBox searchAI;
        private System.Windows.Forms.Button searchLink, searchWithoutAI;
        private Font trialDisplayFont;
        private Label searchTrial, searchStatus, classicStatus, searchExplanation;
        private Label classicCount, aiCount;
        private SplitContainer searchSplit;
        private DataGridView grvProductosIA;
        /// <summary>
        /// One token source per kind of search. Each running search clears its field in finally
        /// only if the field still holds its own source, so a newer search's source is never wiped.
        /// </summary>
        private CancellationTokenSource searchCancellation, classicCancellation;
        /// <summary>
        /// searchGeneration is bumped whenever both searches are cancelled and is stamped into
        /// every SearchRequest. aiGeneration is bumped by CancelSearchAI and compared by
        /// SameSearch, so a restarted AI search discards the earlier one's results.
        /// </summary>
        private int searchGeneration, aiGeneration;
        /// <summary>
        /// searchLinked is true once stored access has been found. initializingSearchMode stops
        /// ChangeSearchMode from launching an AI search while Checked is set during setup.
        /// selectingProduct makes IsCurrent false while a chosen product is being handed to the
        /// invoice.
        /// </summary>
        private bool searchLinked, initializingSearchMode, selectingProduct;
        /// <summary>
        /// Client and identity used for AI searches. They are rebuilt whenever the identity no
        /// longer reports Current, and disposed when AI mode is switched off.
        /// </summary>
        private Services.Busqueda.ProductSearchClient searchClient;
        private Services.Busqueda.SearchIdentity searchIdentity;
        /// <summary>
        /// Per-user local application data folder. SearchFiles passes it to SearchPrivateFiles,
        /// which reads and saves the stored access under it.
        /// </summary>
        private readonly string searchPrivateRoot = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Bradavel", "BusquedaIA");

        /// <summary>
        /// A second client kept apart from searchClient and used only for CheckPermission.
        /// Disposing one never disturbs the other.
        /// </summary>
        private Services.Busqueda.ProductSearchClient permissionClient;
        private Services.Busqueda.SearchIdentity permissionIdentity;
        private CancellationTokenSource permissionCancellation;
        private Task permissionTask;
        /// <summary>
        /// Created in InitializeSearchAI with a one-second interval and started in OnShown.
        /// </summary>
        private System.Windows.Forms.Timer permissionTimer;
        /// <summary>
        /// Each permission check captures this value. ApplyPermissionDenied with invalidate and
        /// StopPermissionChecks bump it, so a check finishing after that returns without touching
        /// state.
        /// </summary>
        private int permissionGeneration;
        private bool permissionChecking;
        private bool permissionAllowed;
        /// <summary>
        /// The user's stated preference. The "Sin IA" button sets it false, and then a permission
        /// grant no longer turns AI mode on by itself.
        /// </summary>
        private bool wantsAI = true;
        /// <summary>
        /// Drives both PermissionMessage and the decision to show the link button in
        /// UpdateSearchModeAppearance.
        /// </summary>
        private string permissionCode = "AI_PERMISSION_PENDING";
        /// <summary>
        /// Stopwatch timestamps. Zero means "never", and PermissionElapsed turns that into
        /// TimeSpan.MaxValue.
        /// </summary>
        private long permissionConfirmedAt, permissionAttemptAt;
        /// <summary>
        /// Length of validity granted by the last allowed check. It starts at zero, so
        /// HasFreshPermission is false until a check succeeds.
        /// </summary>
        private TimeSpan permissionRemaining = TimeSpan.Zero;
        /// <summary>
        /// The latest request started by RunProductSearch. CancelProductSearches resets it to null,
        /// which makes IsCurrent false for any request still in flight.
        /// </summary>
        private SearchRequest currentSearch;
        /// <summary>
        /// The request and task of the AI search in progress. RunSearchAI returns the same task
        /// instead of starting a duplicate when asked again for the same request.
        /// </summary>
        private SearchRequest aiStartedRequest;
        private Task aiTask;
        /// <summary>
        /// Blocks a second selection of an AI row while the first one awaits its permission
        /// re-check.
        /// </summary>
        private bool aiSelectionPending;

        public int? intIdListasPreciosCliente = null;

        public BuscarProductos()
        {
            // InitializeSearchAI must follow InitializeComponent because it reads
            // grvProductos.Bounds and btnBuscar.Left and moves the designer grid into the split
            // container.
            InitializeComponent();
            InitializeSearchAI();
            this.MostrarMenu = false;
            this.MostrarBotonCerrar = true;
            this.ItemMenuActivo = MenuItemActivo.Ninguno;
        }

        #region Eventos Botones/Teclas/Combos/Txt/Dgv...

        /// <summary>
        /// Restores the last filters from globals and awaits the AI access state, then repeats the
        /// previous search if there was one. Awaiting first means a repeated search already knows
        /// whether AI is linked and permitted.
        /// </summary>
        private async void BuscarProductos_Load(object sender, EventArgs e)
        {
            this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
            CargarComboFamiliasProductos();
            CargarComboMarcas();

            #region Cargar Variables
            // RunProductSearch writes these globals after trimming and stores empty fields as
            // null. Reopening the window therefore refills only the fields that were actually
            // used.
            if (VariablesGlobales.BPCodigoProductoHerramienta != null)
                this.txtCodigoProductoHerramienta.Text = VariablesGlobales.BPCodigoProductoHerramienta;

            if (VariablesGlobales.BPProductoHerramienta != null)
                this.txtProductoHerramienta.Text = VariablesGlobales.BPProductoHerramienta;

            if (VariablesGlobales.BPReferencia != null)
                this.txtReferencia.Text = VariablesGlobales.BPReferencia;

            if (VariablesGlobales.BPIdFamiliaProducto != null)
                this.ddlFamilias.SelectedValue = VariablesGlobales.BPIdFamiliaProducto;

            if (VariablesGlobales.BPIdMarca != null)
                this.ddlMarcas.SelectedValue = VariablesGlobales.BPIdMarca;
            #endregion
            // The form can be closed while this await is pending, so nothing past it may run on a
            // disposed form.
            await InitializeSearchAccess();
            if (IsDisposed || Disposing) return;
            if (VariablesGlobales.Productos != null)
            {
                // RunProductSearch sets Productos to true after any search, so a window reopened
                // after a search runs the same filters again.
                btnBuscar_Click(new object(), new EventArgs());
            }

            chkActivo_CheckedChanged(new object(), new EventArgs());

            // Moves focus to the input matching the configured search type once the combos are
            // loaded and the previous values restored.
            ColocarTipoBusquedaProductoPor();
        }

        private void BuscarProductos_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // The designer sets KeyPreview, so these keys reach the form even when a child
                // control has focus.
                if (e.KeyCode == Keys.Escape)
                    Utilidadess.CerrarFormulario(this);

                else if (e.KeyCode == Keys.F12)
                    btnBuscar_Click(new object(), new EventArgs());

                else if (e.KeyCode == Keys.F1)
                    txtCodigoProductoHerramienta.Focus();

                else if (e.KeyCode == Keys.F2)
                    txtProductoHerramienta.Focus();

                else if (e.KeyCode == Keys.F3)
                {
                    // Opens the drop-down before focusing, and Handled keeps the key from being
                    // processed again by the focused control.
                    ddlFamilias.DroppedDown = true;
                    ddlFamilias.Focus();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.F4)
                {
                    ddlMarcas.DroppedDown = true;
                    ddlMarcas.Focus();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.F5)
                    txtReferencia.Focus();
                else if (e.KeyCode == Keys.F6 && searchAI.Checked)
                {
                    // F6 switches focus between the two result grids, and only while AI mode is on
                    // and the lower grid is visible. SuppressKeyPress stops the key from reaching
                    // the grid that now has focus.
                    if (grvProductosIA.ContainsFocus) grvProductos.Focus(); else grvProductosIA.Focus();
                    e.Handled = true; e.SuppressKeyPress = true;
                }
            }
            catch (Exception ex)
            { MessageBox.Show("Error: " + ex.Message); }
        }

        async private void btnBuscar_Click(object sender, EventArgs e)
        {
            // The using scope stays open across the awaited search, so the usage entry covers the
            // whole run and not just its synchronous start.
            using (Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscar"))
            await RunProductSearch();
        }

        private void ddlFamilias_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                // Changing a combo only moves focus back to the configured input. The search
                // itself was already cancelled by the SelectedValueChanged handlers added in
                // InitializeSearchAI.
                ColocarTipoBusquedaProductoPor();
            }
            catch (Exception ex)
            { MessageBox.Show("Error: " + ex.Message); }
        }

        private void ddlMarcas_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                ColocarTipoBusquedaProductoPor();
            }
            catch (Exception ex)
            { MessageBox.Show("Error: " + ex.Message); }
        }

        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Character 13 is Enter. The client-specific character substitution runs before
                // the search reads the text.
                if (e.KeyChar == Convert.ToChar(13))
                {
                    ReemplazarCaracteresXCliente(sender);

                    if (((sender as Control).Name == "txtCodigoProductoHerramienta") || ((sender as Control).Name == "txtProductoHerramienta") || ((sender as Control).Name == "txtReferencia"))
                    {
                        // A search starts only when one of the three text boxes has non-blank
                        // text. Enter with every box empty just moves focus.
                        if (txtCodigoProductoHerramienta.Text.Trim().Length > 0 || txtProductoHerramienta.Text.Trim().Length > 0 || txtReferencia.Text.Trim().Length > 0)
                        {
                            btnBuscar_Click(new object(), new EventArgs());
                        }

                        // When a search starts, RunProductSearch clears grvProductos before its
                        // first await, so Rows.Count is 0 here and focus returns to the sender.
                        // RunClassicSearch later moves focus to the grid if results arrive while
                        // that box still has focus. With no search, existing rows keep their focus
                        // behavior.
                        if(grvProductos.Rows.Count > 0)
                            grvProductos.Focus();
                        else
                            ((Control)sender).Focus();
                    }
                    else
                    {
                        // For the two combos, Enter only reapplies the configured focus.
                        if ((((Control)sender).Name == "ddlFamilias") || (((Control)sender).Name == "ddlMarcas"))
                            ColocarTipoBusquedaProductoPor();
                    }
                }
            }
            catch (Exception ex)
            { MessageBox.Show("Error:" + ex.Message); }
        }

        private void txtTodos_Enter(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            { MessageBox.Show("Error:" + ex.Message); }
        }

        private void grvProductos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // RowIndex is -1 on a header double-click. The index checks in the selection path
                // reject it.
                SeleccionarFila(sender as DataGridView, e.RowIndex);
            }
            catch (Exception ex)
            { MessageBox.Show("Error: " + ex.Message); }
        }

        private void grvProductos_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter)
                {
                    if (((DataGridView)sender).Rows.Count > 0)
                    {
                        // Suppressing the key stops the grid's own Enter handling, which would
                        // move the current row down before the selection is read.
                        e.SuppressKeyPress = true;
                        // CurrentRow.Index is the highlighted row. With FullRowSelect and
                        // MultiSelect off, that is the single selected row.
                        SeleccionarFila((DataGridView)sender, ((DataGridView)sender).CurrentRow.Index);
                    }
                }
            }
            catch (Exception ex)
            { MessageBox.Show("Error: " + ex.Message); }
        }

        private void grvProductos_Sorted(object sender, EventArgs e)
        {
            try
            {
                // Sorting rebuilds the row display, so the low-stock coloring is applied again to
                // the sorted rows.
                ColorearSaldsoBajos(sender as DataGridView);
            }
            catch (Exception ex)
            { MessageBox.Show("Error: " + ex.Message); }
        }

        private void chkActivo_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            { MessageBox.Show("Error: " + ex.Message); }
        }

        #endregion

        #region Metodos

        /// <summary>
        /// async void because it is called from event handlers. A null selection means the row was
        /// rejected: stale request, other company, or AI permission not confirmed.
        /// </summary>
        async private void SeleccionarFila(DataGridView grid, int intIndex)
        {
            SearchSelection selection = await AuthorizeSearchSelection(grid, intIndex);
            if (selection == null) return;
            try
            {
                // The invoice receives the code first and then its validation handler with the
                // product id and company, and only then is this window closed.
                IngresarFacturasVenta factura = VariablesGlobales.FormIngresarFacturaVenta as IngresarFacturasVenta;
                factura.Codigo = selection.Code;
                factura.txtCodigoProductoServicio_Validated(new object(),
                    new Services.Busqueda.ProductSearchSelectionEventArgs(selection.ProductId, selection.Company));
                // selectingProduct was set by TakeSearchSelection. It is cleared in finally unless
                // closing already disposed the form.
                Utilidadess.CerrarFormulario(this);
            }
            finally { if (!IsDisposed) selectingProduct = false; }
        }

        private void FormatearGrilla()
        { FormatearGrilla(grvProductos); }

        /// <summary>
        /// Every column named here must exist in the bound table: Columns[name] returns null for an
        /// unknown name and the property access throws. Both grids are formatted by this method, so
        /// both data sources need the same column set.
        /// </summary>
        private void FormatearGrilla(DataGridView grid)
        {
            grid.Columns["Id"].Visible = false;
            grid.Columns["IdEmpresa"].Visible = false;
            grid.Columns["IdFamiliaProducto"].Visible = false;
            grid.Columns["IdMarca"].Visible = false;
            grid.Columns["Foto"].Visible = false;
            grid.Columns["Iva"].Visible = false;
            grid.Columns["ImpuestoConsumo"].Visible = false;
            grid.Columns["IdTipoImpuestoSaludable"].Visible = false;
            grid.Columns["ImpuestoSaludable"].Visible = false;
            grid.Columns["ExcluidoIva"].Visible = false;
            grid.Columns["ExcluidoIvaSiNo"].Visible = false;
            grid.Columns["TipoImpuesto"].Visible = false;
            grid.Columns["Impuesto"].Visible = false;
            grid.Columns["Utilidad"].Visible = false;
            grid.Columns["ObservacionesAjuste"].Visible = false;
            grid.Columns["Ajustado"].Visible = false;
            grid.Columns["SaldoInicial"].Visible = false;
            grid.Columns["Activo"].Visible = false;
            grid.Columns["IdUsuarioInserto"].Visible = false;
            grid.Columns["FechaInserto"].Visible = false;
            grid.Columns["IdUsuarioModifico"].Visible = false;
            grid.Columns["FechaModifico"].Visible = false;
            grid.Columns["Observaciones"].Visible = false;
            grid.Columns["SaldoNuevoProducto"].Visible = false;
            grid.Columns["DocumentoRequerido"].Visible = false;
            grid.Columns["DocumentoRequeridoSiNo"].Visible = false;

            // Purchase prices are hidden only when the hide setting is on and the profile is
            // seller or external seller. Every other profile sees them.
            if (VariablesGlobales.OcultarPreciosCompraVendedor == true && (VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR)
                || VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.VENDEDOR_EXTERNO)))
            {
                grid.Columns["PrecioCompra"].Visible = false;
                grid.Columns["PrecioCompraConImpuesto"].Visible = false;
            }

            // "c" formats as currency, and the FormatProvider set below makes the symbol and
            // separators follow the Colombian culture instead of the machine's.
            grid.Columns["PrecioVenta"].DefaultCellStyle.Format = "c";
            grid.Columns["PrecioCompra"].DefaultCellStyle.Format = "c";
            grid.Columns["PrecioCompraConImpuesto"].DefaultCellStyle.Format = "c";
            grid.Columns["PrecioVentaSinImpuesto"].DefaultCellStyle.Format = "c";

            foreach(string col in new[] { "PrecioVenta", "PrecioCompra", "PrecioCompraConImpuesto", "PrecioVentaSinImpuesto" })
                grid.Columns[col].DefaultCellStyle.FormatProvider = Utilidades.CulturaColombiana.Cultura;

            grid.Columns["IvaOGuion"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grid.Columns["ExcluidoIvaSiNoOGuion"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grid.Columns["SaldoActual"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grid.Columns["PrecioVenta"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grid.Columns["PrecioCompra"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grid.Columns["PrecioCompraConImpuesto"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grid.Columns["PrecioVentaSinImpuesto"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grid.Columns["TipoImpuestoSaludable"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grid.Columns["ImpuestoSaludableConSigno"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grid.Columns["ImpuestoConsumoOGuion"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grid.Columns["DocumentoRequeridoSiNo"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            // Builds a bold variant of the grid's own font so price and stock stand out at the
            // same size.
            grid.Columns["PrecioVenta"].DefaultCellStyle.Font = new Font(grid.Font, FontStyle.Bold);
            grid.Columns["SaldoActual"].DefaultCellStyle.Font = new Font(grid.Font, FontStyle.Bold);

            grid.Columns["Nombre"].HeaderText = "NOMBRE";
            grid.Columns["Codigo"].HeaderText = "CODIGO";
            grid.Columns["FamiliaProducto"].HeaderText = "FAMILIA";
            grid.Columns["Marca"].HeaderText = "MARCA";
            grid.Columns["Referencia"].HeaderText = "REFERENCIA";
            grid.Columns["IvaOGuion"].HeaderText = "%IVA";
            grid.Columns["ExcluidoIvaSiNoOGuion"].HeaderText = "EXCLUIDO";
            grid.Columns["TipoImpuestoSaludable"].HeaderText = "TIPO IMP. SALUDABLE";
            grid.Columns["ImpuestoSaludableConSigno"].HeaderText = "IMPUESTO SALUDABLE";
            grid.Columns["CantidadMinima"].HeaderText = "CANT.MIN.";
            grid.Columns["SaldoActual"].HeaderText = "SALDO";
            grid.Columns["PrecioCompra"].HeaderText = "COMPRA SIN IMP";
            grid.Columns["PrecioCompraConImpuesto"].HeaderText = "COMPRA CON IMP";
            grid.Columns["PrecioVentaSinImpuesto"].HeaderText = "VENTA SIN IMP";
            grid.Columns["PrecioVenta"].HeaderText = "VENTA CON IMP";
            grid.Columns["Talla"].HeaderText = "TALLA";
            grid.Columns["ImpuestoConsumoOGuion"].HeaderText = "%CONSUMO";
            grid.Columns["DocumentoRequeridoSiNo"].HeaderText = "DOC.REQUERIDO";

            // Runs after the data is bound and formatted because it reads cell values row by row.
            ColorearSaldsoBajos(grid);
        }

        private void CargarComboFamiliasProductos()
        {
            // Loads the active product families and puts a "TODAS" row with Id -1 at index 0.
            // CaptureSearchRequest turns any negative id into a null filter, so "TODAS" means no
            // family filter.
            ValoresXTabla objValoresXTabla = new ValoresXTabla { IdTabla = Convert.ToInt32(Enumeradores.ValoresXTabla.FamiliasProductos), Activo = true };
            objValoresXTabla.ConsultarValoresXTabla();
            DataRow row = objValoresXTabla.DT.NewRow();
            // The table must have columns matching the combo's ValueMember and DisplayMember, "Id"
            // and "Valor" in the designer.
            row[ddlFamilias.ValueMember] = "-1";
            row[ddlFamilias.DisplayMember] = "TODAS";
            objValoresXTabla.DT.Rows.InsertAt(row, 0);
            ddlFamilias.DataSource = objValoresXTabla.DT;
        }

        private void CargarComboMarcas()
        {
            // Same pattern as the family combo, with the -1 row meaning no brand filter.
            ValoresXTabla objValoresXTabla = new ValoresXTabla { IdTabla = Convert.ToInt32(Enumeradores.ValoresXTabla.MarcasProductos), Activo = true };
            objValoresXTabla.ConsultarValoresXTabla();
            DataRow row = objValoresXTabla.DT.NewRow();
            row[ddlMarcas.ValueMember] = "-1";
            row[ddlMarcas.DisplayMember] = "TODAS";
            objValoresXTabla.DT.Rows.InsertAt(row, 0);
            ddlMarcas.DataSource = objValoresXTabla.DT;
        }

        /// <summary>
        /// Focuses the input that matches the configured search type. With no configured type,
        /// focus stays where it is.
        /// </summary>
        private void ColocarTipoBusquedaProductoPor()
        {
            if (VariablesGlobales.IdTipoBusquedaProductoPor != null)
            {
                if (VariablesGlobales.IdTipoBusquedaProductoPor == Convert.ToInt32(Enumeradores.TipoBusquedaProductoPor.NombreProducto))
                {
                    ActiveControl = txtProductoHerramienta;
                    txtProductoHerramienta.Focus();
                }
                else if (VariablesGlobales.IdTipoBusquedaProductoPor == Convert.ToInt32(Enumeradores.TipoBusquedaProductoPor.CodigoProducto))
                {
                    ActiveControl = txtCodigoProductoHerramienta;
                    txtCodigoProductoHerramienta.Focus();
                }
                else if (VariablesGlobales.IdTipoBusquedaProductoPor == Convert.ToInt32(Enumeradores.TipoBusquedaProductoPor.ReferenciaProducto))                
                {
                    // Only ActiveControl is set for the reference case, with no explicit Focus
                    // call.
                    ActiveControl = txtReferencia;
                }
            }
        }

        private void ColorearSaldsoBajos(DataGridView grid)
        {
            for (int i = 0; i < grid.Rows.Count; i++)
            {
                // A row turns pink when current stock is below its minimum. For example,
                // SaldoActual 3 and CantidadMinima 5 gives pink, and 5 against 5 does not. Rows
                // are only ever set to pink here, never reset.
                if (Convert.ToDouble(grid.Rows[i].Cells["SaldoActual"].Value) < Convert.ToDouble(grid.Rows[i].Cells["CantidadMinima"].Value))
                    grid.Rows[i].DefaultCellStyle.BackColor = Color.Pink;
            }
        }

        private void ReemplazarCaracteresXCliente(object objControl)
        {
            // Applies only for one client's configured initials and only to the code box, before
            // the text is read for searching. For example, "AB-12" becomes "AB/12".
            if (VariablesGlobales.InicialesCliente == Enumeradores.InicialesClientes.NorsaRo.ToString())
            {
                if (((Control)objControl).Name == "txtCodigoProductoHerramienta")
                {
                    (objControl as TextBox).Text = (objControl as TextBox).Text.Replace("¿", "+");
                    (objControl as TextBox).Text = (objControl as TextBox).Text.Replace("-", "/");
                    (objControl as TextBox).Text = (objControl as TextBox).Text.Replace("'", "~");
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds the AI controls at runtime: a row of mode buttons next to the title, and a
        /// horizontal split whose top panel gets the designer grid and whose bottom panel gets a
        /// second grid for AI results. It also wires filter edits to cancel searches, and form
        /// closing to clean up clients and timers.
        /// </summary>
        private void InitializeSearchAI()
        {
            // The panel starts at x=270 and is btnBuscar.Left - 282 wide. With the button at 993
            // that gives 711 pixels, ending at 981, 12 pixels before the search button.
            FlowLayoutPanel opciones = new FlowLayoutPanel
            {
                Name = "pnlBusquedaIA", Location = new Point(270, 3), Size = new Size(btnBuscar.Left - 282, 33),
                WrapContents = false, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };
            searchAI = new System.Windows.Forms.CheckBox
            {
                Name = "optBusquedaIA", Appearance = Appearance.Button, AutoCheck = false, Text = "Con IA-ChatGPT",
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                Size = new Size(130, 28), Margin = new Padding(0, 2, 5, 0), AccessibleName = "Con IA-ChatGPT",
                FlatStyle = FlatStyle.Flat, UseVisualStyleBackColor = false
            };
            searchWithoutAI = new System.Windows.Forms.Button
            {
                Name = "btnSinBusquedaIA", Text = "Sin IA-ChatGPT", Size = new Size(130, 28),
                Margin = new Padding(0, 2, 10, 0), FlatStyle = FlatStyle.Flat,
                UseVisualStyleBackColor = false,
            };
            searchLink = new System.Windows.Forms.Button
            {
                Name = "btnVincularBusquedaIA", Text = "Vincular equipo", Size = new Size(101, 28),
                Margin = new Padding(0, 2, 8, 0)
            };
            trialDisplayFont = new Font(SystemFonts.MessageBoxFont.FontFamily, 12f, FontStyle.Bold);
            searchTrial = new Label
            {
                Name = "lblPruebaBusquedaIA", Size = new Size(200, 32), TextAlign = ContentAlignment.MiddleLeft
            };
            opciones.Controls.AddRange(new Control[] { searchAI, searchWithoutAI, searchLink, searchTrial });
            Controls.Add(opciones);

            // The split container takes the designer grid's exact bounds, so the layout keeps the
            // same footprint.
            Rectangle original = grvProductos.Bounds;
            searchSplit = new SplitContainer
            {
                Name = "divisorResultados", Orientation = Orientation.Horizontal, Bounds = original,
                SplitterWidth = 8, BackColor = Color.FromArgb(204,214,220), TabIndex = 40,
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            searchSplit.Panel1MinSize = 85;
            searchSplit.Panel2MinSize = 110;
            // Splits the height evenly after the 8-pixel splitter. With the designer height of 500
            // that is (500 - 8) / 2 = 246.
            searchSplit.SplitterDistance = (original.Height - 8) / 2;

            // Each panel gets a header with a title, a status label and a count label. The count
            // label is returned, and the status label comes back through out.
            classicCount = MakeResultHeader(searchSplit.Panel1, "Resultados clásicos", "lblCantidadClasicos", out classicStatus);
            aiCount = MakeResultHeader(searchSplit.Panel2, "Resultados con Inteligencia Artificial", "lblCantidadIA", out searchStatus);
            // Hidden and zero-sized, so its Text only holds the last explanation and is never seen
            // on screen.
            searchExplanation = new Label { Name = "lblExplicacionBusquedaIA", Visible = false, Size = Size.Empty };
            searchSplit.Panel2.Controls.Add(searchExplanation);

            // Cell styles are copied with the DataGridViewCellStyle copy constructor, so restyling
            // one grid does not change the other.
            grvProductosIA = new DataGridView
            {
                Name = "grvProductosIA", AllowUserToAddRows = false, AllowUserToDeleteRows = false,
                AllowUserToResizeColumns = false, AllowUserToResizeRows = false,
                AutoSizeColumnsMode = grvProductos.AutoSizeColumnsMode,
                ColumnHeadersHeightSizeMode = grvProductos.ColumnHeadersHeightSizeMode,
                ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle(grvProductos.ColumnHeadersDefaultCellStyle),
                DefaultCellStyle = new DataGridViewCellStyle(grvProductos.DefaultCellStyle),
                EditMode = grvProductos.EditMode, MultiSelect = false, RowHeadersWidth = grvProductos.RowHeadersWidth,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, ReadOnly = true, Dock = DockStyle.Fill, TabIndex = 1
            };
            grvProductosIA.RowTemplate.ReadOnly = true;
            // The same handlers serve both grids. They read the grid from sender, and the
            // selection path treats grvProductosIA specially by reference.
            grvProductosIA.CellDoubleClick += grvProductos_CellDoubleClick;
            grvProductosIA.KeyDown += grvProductos_KeyDown;
            grvProductosIA.Sorted += grvProductos_Sorted;
            grvProductos.Dock = DockStyle.Fill; grvProductos.TabIndex = 0;
            // Both grids are docked Fill and brought to the front so they are laid out last and
            // fill the space left below the docked header.
            searchSplit.Panel1.Controls.Add(grvProductos); grvProductos.BringToFront();
            searchSplit.Panel2.Controls.Add(grvProductosIA); grvProductosIA.BringToFront();
            Controls.Add(searchSplit);
            // The AI panel stays collapsed until AI mode is turned on by ChangeSearchMode.
            searchSplit.Panel2Collapsed = true;

            searchAI.CheckedChanged += (s, e) => ChangeSearchMode();
            // Because AutoCheck is off, a click turns AI on only when permission is fresh and no
            // check is running. Otherwise the click does nothing.
            searchAI.Click += (s, e) => { if (HasFreshPermission() && !permissionChecking) { wantsAI = true; searchAI.Checked = true; } };
            searchWithoutAI.Click += (s, e) => { wantsAI = false; searchAI.Checked = false; };
            searchLink.Click += LinkSearchAccess;
            // Any edit to a text filter or combo cancels both searches and clears both grids, so
            // results never stay on screen next to filters that no longer produced them.
            foreach (Control c in new Control[] { txtProductoHerramienta, txtCodigoProductoHerramienta, txtReferencia })
                c.TextChanged += (s, e) => CancelProductSearches(true);
            ddlFamilias.SelectedValueChanged += (s, e) => CancelProductSearches(true);
            ddlMarcas.SelectedValueChanged += (s, e) => CancelProductSearches(true);
            permissionTimer = new System.Windows.Forms.Timer { Interval = 1000 };
            permissionTimer.Tick += PermissionTimerTick;
            // Closing cancels without clearing, disposes the search client and stops permission
            // checks. Disposal stops checks again and releases the timer and the font created
            // here.
            FormClosed += (s, e) => { CancelProductSearches(false); DisposeSearchClient(); StopPermissionChecks(); };
            Disposed += (s, e) => { StopPermissionChecks(); permissionTimer.Dispose(); trialDisplayFont.Dispose(); };
            opciones.SizeChanged += (s, e) => UpdateSearchModeAppearance();
            UpdateSearchModeAppearance();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Resizing happens once the form is shown, then the timer starts, so permission ticks
            // never run before the window is visible.
            FitSearchHeightToInvoice();
            permissionTimer.Start();
        }

        private void FitSearchHeightToInvoice()
        {
            Form invoice = VariablesGlobales.FormIngresarFacturaVenta as Form;
            // Nothing is resized when there is no open invoice form, when it is disposed, or when
            // it is this same form.
            if (invoice == null || invoice.IsDisposed || ReferenceEquals(invoice, this)) return;
            Rectangle bounds = Screen.FromControl(invoice).WorkingArea;
            // An invoice hosted in a parent control has bounds relative to that parent, so they
            // are converted to screen coordinates before comparing with the working area.
            Rectangle invoiceBounds = invoice.Parent == null ? invoice.Bounds
                : invoice.Parent.RectangleToScreen(invoice.Bounds);
            int height = Math.Min(invoiceBounds.Height, bounds.Height);
            // Below 300 pixels the designer size is kept.
            if (height < 300) return;

            int width = Width;
            // The designer fixes both minimum and maximum size, so they are cleared before Size
            // changes and then locked to the new size. This keeps the window from being resized by
            // the user.
            MinimumSize = Size.Empty;
            MaximumSize = Size.Empty;
            Size = new Size(width, height);
            MinimumSize = Size;
            MaximumSize = Size;
            // Aligns the top with the invoice but keeps the window on the working area. For
            // example, with a working area from 0 to 1040, height 900 and invoice top 200, Top =
            // max(0, min(200, 140)) = 140.
            Top = Math.Max(bounds.Top, Math.Min(invoiceBounds.Top, bounds.Bottom - height));
        }

        private static Label MakeResultHeader(Control panel, string title, string name, out Label status)
        {
            // The header is docked to the top of the panel, so the grid added later fills the
            // space below it.
            Panel header = new Panel
            {
                Name = name + "Encabezado", Dock = DockStyle.Top, Height = 32,
                BackColor = Color.FromArgb(238,244,247), Padding = new Padding(10, 0, 10, 0)
            };
            Label count = new Label
            {
                Name = name, Dock = DockStyle.Right, Width = 110, Text = "0 resultados",
                TextAlign = ContentAlignment.MiddleRight
            };
            Label heading = new Label
            {
                Name = name + "Titulo", Text = title, Dock = DockStyle.Left,
                Font = new Font(SystemFonts.MessageBoxFont, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft, ForeColor = Color.FromArgb(22,58,78)
            };
            // The title label is sized to its measured text plus 18 pixels, so the status label
            // gets the rest of the header width.
            heading.Width = TextRenderer.MeasureText(title, heading.Font).Width + 18;
            status = new Label
            {
                Name = name + "Estado", Dock = DockStyle.Fill, AutoEllipsis = true,
                Padding = new Padding(8, 0, 8, 0), TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = Color.FromArgb(55,73,82)
            };
            // The Fill status label is added first so it is docked last, after the left title and
            // the right count, taking the space between them.
            header.Controls.Add(status);
            header.Controls.Add(count);
            header.Controls.Add(heading);
            panel.Controls.Add(header);
            return count;
        }

        private void UpdateSearchModeAppearance()
        {
            // Green marks the AI button and red the non-AI button. The selected one is drawn
            // filled and the other outlined.
            Color activeBackground = Color.FromArgb(18,91,58), inactive = Color.FromArgb(153,32,39);
            searchAI.BackColor = searchAI.Checked ? activeBackground : Color.White;
            searchAI.ForeColor = searchAI.Checked ? Color.White : activeBackground;
            searchAI.FlatAppearance.BorderColor = activeBackground;
            searchAI.FlatAppearance.CheckedBackColor = activeBackground;
            searchAI.FlatAppearance.MouseOverBackColor = searchAI.BackColor;
            searchWithoutAI.BackColor = searchAI.Checked ? Color.White : inactive;
            searchWithoutAI.ForeColor = searchAI.Checked ? inactive : Color.White;
            searchWithoutAI.FlatAppearance.BorderColor = inactive;
            searchWithoutAI.FlatAppearance.MouseOverBackColor = searchWithoutAI.BackColor;
            searchAI.AccessibleDescription = searchAI.Checked ? "Activo" : "Inactivo";
            searchWithoutAI.AccessibleDescription = searchAI.Checked ? "Inactivo" : "Activo";
            // The link button shows when no access is stored or when the last code says the
            // equipment must be linked again.
            bool linkNeeded = !searchLinked || permissionCode == "ACCESS_REVOKED"
                || permissionCode == "PACKAGE_AUTH_REQUIRED" || permissionCode == "PACKAGE_IDENTITY_CHANGED"
                || permissionCode == "PACKAGE_IDENTITY_MISMATCH";
            searchLink.Visible = linkNeeded;
            // AI can be chosen only with fresh permission, no check running, and the link button
            // enabled. LinkSearchAccess disables that button while linking.
            searchAI.Enabled = HasFreshPermission() && !permissionChecking && searchLink.Enabled;
            grvProductosIA.Enabled = searchAI.Checked && !permissionChecking;
            bool available = HasFreshPermission() && !permissionChecking;
            searchTrial.Font = available ? trialDisplayFont : SystemFonts.MessageBoxFont;
            searchTrial.ForeColor = available ? activeBackground : SystemColors.ControlText;
            // When AI is available the label shows the trial caption only in AI mode. When it is
            // not, the label shows the reason from PermissionMessage.
            searchTrial.Text = available ? (searchAI.Checked ? "Periodo de prueba" : "") : PermissionMessage();
            int fixedWidth = searchAI.Width + searchAI.Margin.Horizontal
                + searchWithoutAI.Width + searchWithoutAI.Margin.Horizontal
                + (linkNeeded ? searchLink.Width + searchLink.Margin.Horizontal : 0)
                + searchTrial.Margin.Horizontal;
            // The trial label takes whatever width the fixed buttons leave, with a floor of 80.
            // With a 711-pixel panel and the link button hidden: 711 - (135 + 140 + 6) = 430. With
            // the link button shown it is 321.
            searchTrial.Width = Math.Max(80, searchTrial.Parent.ClientSize.Width - fixedWidth - searchTrial.Parent.Padding.Horizontal);
        }

        /// <summary>
        /// Runs on every change of searchAI.Checked. Checking without fresh permission is undone
        /// immediately, which raises this handler again with Checked false.
        /// </summary>
        private void ChangeSearchMode()
        {
            if (searchAI.Checked && !HasFreshPermission())
            {
                searchAI.Checked = false;
                return;
            }
            // Any mode change drops the current AI search and its results before the panel is
            // shown or hidden.
            CancelSearchAI();
            UpdateSearchModeAppearance();
            searchSplit.Panel2Collapsed = !searchAI.Checked;
            // Turning AI off disposes the search client. Turning it on reruns AI for the current
            // classic search, unless the change came from setup or from confirming a selection.
            if (!searchAI.Checked) DisposeSearchClient();
            else if (!searchLinked) searchStatus.Text = "Solicite su periodo de prueba a través de soporte";
            else if (!initializingSearchMode && currentSearch != null && IsCurrent(currentSearch))
            { Task pending = RunSearchAI(currentSearch); }
        }

        /// <summary>
        /// Stopwatch timestamps are monotonic, so changes to the system clock do not stretch or
        /// shorten the permission window.
        /// </summary>
        private static long PermissionClock() { return System.Diagnostics.Stopwatch.GetTimestamp(); }

        private static TimeSpan PermissionElapsed(long started)
        {
            // A never-set timestamp counts as infinitely old. Freshness checks fail and the
            // 30-second refresh condition holds at once.
            if (started == 0) return TimeSpan.MaxValue;
            return TimeSpan.FromSeconds((PermissionClock() - started) /
                (double)System.Diagnostics.Stopwatch.Frequency);
        }

        private bool HasFreshPermission()
        {
            // Permission is fresh only if the last check allowed it, the identity still matches,
            // and less time has passed than both the granted window and 30 seconds. For example, a
            // 10-minute grant confirmed 31 seconds ago is no longer fresh.
            return permissionAllowed && permissionIdentity != null && permissionIdentity.Current() &&
                PermissionElapsed(permissionConfirmedAt) < permissionRemaining &&
                PermissionElapsed(permissionConfirmedAt) < TimeSpan.FromSeconds(30);
        }

        private string PermissionMessage()
        {
            // A running check takes priority over every stored code, and an unlinked equipment
            // over any code from the server.
            if (permissionChecking) return "Comprobando servicio de IA…";
            if (!searchLinked) return "Solicite su periodo de prueba a través de soporte";
            switch (permissionCode)
            {
                case "ACCESS_REVOKED": return "Acceso IA revocado. Solicite soporte.";
                case "PACKAGE_EXPIRED": return "Servicio IA vencido.";
                case "PACKAGE_SUSPENDED": return "Servicio IA suspendido.";
                case "PACKAGE_NOT_STARTED": return "El servicio IA aún no está vigente.";
                case "FEATURE_NOT_INCLUDED": return "El paquete no incluye IA.";
                case "PACKAGE_INACTIVE": return "Servicio IA inactivo.";
                case "PACKAGE_IDENTITY_CHANGED":
                case "PACKAGE_IDENTITY_MISMATCH":
                case "PACKAGE_AUTH_REQUIRED":
                    return "Revisa el acceso del equipo con soporte.";
                default: return "No se pudo verificar el servicio de IA.";
            }
        }

        private static bool IsPermissionDenial(string code)
        {
            // Decides which exception messages are treated as permission denials rather than
            // ordinary failures: any PACKAGE_ or AI_ACCESS prefix and three exact codes.
            return code == "ACCESS_REVOKED" || code.StartsWith("PACKAGE_") ||
                code.StartsWith("AI_ACCESS") || code == "FEATURE_NOT_INCLUDED" ||
                code == "AI_PERMISSION_INVALID";
        }

        private void ApplyPermissionDenied(string code, bool invalidate = true)
        {
            // With invalidate, the in-flight check is cancelled and its generation retired.
            // Callers inside that check pass false because they are the current check.
            if (invalidate)
            {
                permissionGeneration++; var old = permissionCancellation; permissionCancellation = null; if (old != null) old.Cancel(); permissionChecking = false;
            }
            permissionAllowed = false; permissionCode = code;
            // Unchecking raises ChangeSearchMode, which collapses the AI panel and disposes the
            // search client. The explicit CancelSearchAI also covers the case where the box was
            // already unchecked.
            searchAI.Checked = false; CancelSearchAI(); UpdateSearchModeAppearance();
        }

        private void ExpirePermissionIfNeeded()
        {
            // Expires locally, without a server call, once the elapsed time reaches the granted
            // window.
            if (permissionAllowed && PermissionElapsed(permissionConfirmedAt) >= permissionRemaining)
                ApplyPermissionDenied("PACKAGE_EXPIRED");
        }

        private void PermissionTimerTick(object sender, EventArgs e)
        {
            // Ticks are ignored while the form is hidden or being torn down.
            if (!Visible || IsDisposed || Disposing) return;
            ExpirePermissionIfNeeded();
            // Starts a new check 30 seconds after the last attempt, whether or not it succeeded,
            // and only for linked equipment with no check running.
            if (!permissionChecking && searchLinked && PermissionElapsed(permissionAttemptAt) >= TimeSpan.FromSeconds(30))
                permissionTask = RefreshSearchPermission();
        }

        private void StopPermissionChecks()
        {
            // Bumping the generation makes any check still running return without changing state.
            permissionGeneration++;
            var old = permissionCancellation; permissionCancellation = null; if (old != null) old.Cancel();
            if (permissionTimer != null) permissionTimer.Stop();
            if (permissionClient != null) permissionClient.Dispose();
            permissionClient = null; permissionIdentity = null; permissionAllowed = false;
        }

        private Task RefreshSearchPermission(bool force = false, bool startSearchOnGrant = true)
        {
            // Repeated calls share the running check unless force is set. A forced call starts a
            // new check, and the new one cancels the old.
            if (permissionChecking && !force) return permissionTask ?? Task.FromResult(0);
            permissionTask = RefreshSearchPermissionCore(startSearchOnGrant);
            return permissionTask;
        }

        private async Task RefreshSearchPermissionCore(bool startSearchOnGrant)
        {
            // Cancels the previous check and takes a new generation before the first await, so
            // only this run may apply its result.
            var old = permissionCancellation; if (old != null) old.Cancel();
            var cancellation = new CancellationTokenSource(); permissionCancellation = cancellation;
            int generation = ++permissionGeneration; permissionChecking = true;
            // The attempt time is stamped before the request, and on success it becomes the
            // confirmed time, so network latency counts against the granted window.
            permissionAttemptAt = PermissionClock(); UpdateSearchModeAppearance();
            Services.Busqueda.SearchIdentity identity;
            try
            {
                identity = Services.Busqueda.SearchIdentity.Capture();
                // The permission client is rebuilt only when missing or when the stored identity
                // stopped being Current. Access is read from disk on a pool thread.
                if (permissionClient == null || permissionIdentity == null || !permissionIdentity.Current())
                {
                    if (permissionClient != null) permissionClient.Dispose();
                    permissionClient = null; permissionIdentity = null; permissionAllowed = false;
                    var files = SearchFiles(identity);
                    var access = await Task.Run(() => files.Access(), cancellation.Token);
                    // After every await the run gives up if the form is going away, a newer check
                    // started, it was cancelled, or the identity changed.
                    if (IsDisposed || Disposing || generation != permissionGeneration || cancellation.IsCancellationRequested || !identity.Current()) return;
                    searchLinked = access != null;
                    // No stored access means the equipment is not linked. The denial is applied
                    // without invalidating because this run is the current one.
                    if (access == null) { ApplyPermissionDenied("AI_ACCESS_REQUIRED", false); return; }
                    permissionIdentity = identity;
                    permissionClient = new Services.Busqueda.ProductSearchClient(identity, access, files);
                }
                var result = await permissionClient.CheckPermission(cancellation.Token);
                if (IsDisposed || Disposing || generation != permissionGeneration || cancellation.IsCancellationRequested || !identity.Current()) return;
                if (!result.Allowed)
                {
                    ApplyPermissionDenied(result.Code, false);
                    return;
                }
                permissionConfirmedAt = permissionAttemptAt;
                // The window is measured between the server's own timestamps, so the gap between
                // the local and server clocks does not matter.
                permissionRemaining = result.ValidUntil.Value - result.CheckedAt;
                permissionAllowed = true; permissionCode = "ALLOWED"; searchLinked = true;
                // A grant turns AI on only if the user wants it. When called for a selection
                // check, initializingSearchMode is set so checking the box does not start a new
                // search.
                if (wantsAI && (startSearchOnGrant || searchAI.Checked))
                {
                    bool previous = initializingSearchMode; initializingSearchMode = !startSearchOnGrant;
                    try { searchAI.Checked = true; } finally { initializingSearchMode = previous; }
                }
            }
            catch (OperationCanceledException)
            { if (generation == permissionGeneration && !IsDisposed) ApplyPermissionDenied("AI_PERMISSION_UNAVAILABLE", false); }
            catch (Exception ex)
            {
                // Exceptions whose message is a denial code keep that code. Any other failure
                // becomes AI_PERMISSION_UNAVAILABLE.
                if (generation == permissionGeneration && !IsDisposed && !Disposing)
                    ApplyPermissionDenied(IsPermissionDenial(ex.Message) ? ex.Message : "AI_PERMISSION_UNAVAILABLE", false);
            }
            finally
            {
                // Only the current generation clears permissionChecking, so an outdated run cannot
                // end the busy state of a newer one.
                if (permissionCancellation == cancellation) permissionCancellation = null;
                cancellation.Dispose();
                if (generation == permissionGeneration && !IsDisposed && !Disposing)
                { permissionChecking = false; UpdateSearchModeAppearance(); }
            }
            // After a grant, AI is run for the search already on screen. RunSearchAI returns the
            // existing task if one is running for that request.
            if (startSearchOnGrant && wantsAI && searchAI.Checked && HasFreshPermission()
                && currentSearch != null && IsCurrent(currentSearch))
            { Task pending = RunSearchAI(currentSearch); }
        }

        private async Task<bool> ConfirmAiSelection(SearchRequest request)
        {
            // An AI row is accepted only if its request is still current and AI mode is on.
            if (request == null || !IsCurrent(request) || !searchAI.Checked)
                return false;
            // Forces a fresh server check even if one is in progress, without starting a new
            // search when permission is granted.
            await RefreshSearchPermission(force: true, startSearchOnGrant: false);
            return IsCurrent(request) && searchAI.Checked && HasFreshPermission();
        }

        private async Task InitializeSearchAccess()
        {
            // Runs on load: checks for stored access off the UI thread. Any failure counts as not
            // linked.
            Services.Busqueda.SearchIdentity identity = null;
            bool linked = false;
            try
            {
                identity = Services.Busqueda.SearchIdentity.Capture();
                linked = await Task.Run(() => SearchFiles(identity).Access() != null);
            }
            catch { linked = false; }
            // The result is dropped if the form closed or the identity changed while waiting.
            if (IsDisposed || Disposing || (identity != null && !identity.Current())) return;
            searchLinked = linked; initializingSearchMode = true;
            // AI mode starts unchecked under initializingSearchMode, so ChangeSearchMode collapses
            // the panel without starting a search.
            try { searchAI.Checked = false; ChangeSearchMode(); }
            finally { initializingSearchMode = false; }
            // Linked equipment starts a permission check, which can turn AI on. Otherwise the
            // access-required message is shown.
            if (linked) permissionTask = RefreshSearchPermission();
            else
            { permissionAllowed = false; permissionCode = "AI_ACCESS_REQUIRED"; UpdateSearchModeAppearance(); }
        }

        private void DisposeSearchClient()
        {
            if (searchClient != null) searchClient.Dispose();
            searchClient = null; searchIdentity = null;
        }

        private static void ClearResults(DataGridView grid, Label count)
        {
            // The table is detached before being disposed. Clearing Tag makes any later selection
            // on this grid fail its request check.
            var table = grid.DataSource as DataTable; grid.DataSource = null; grid.Tag = null;
            count.Text = "0 resultados"; if (table != null) table.Dispose();
        }

        private static string ResultCount(int count)
        {
            // For example, 1 gives "1 resultado" and 0 or 7 give "0 resultados" and "7
            // resultados".
            return count + (count == 1 ? " resultado" : " resultados");
        }

        private void CancelSearchAI()
        {
            // The new generation makes SameSearch false for the running AI search, so its late
            // results and status updates are ignored.
            aiGeneration++;
            var old = searchCancellation; searchCancellation = null; if (old != null) old.Cancel();
            aiStartedRequest = null; aiTask = null;
            if (grvProductosIA != null) ClearResults(grvProductosIA, aiCount);
            if (searchExplanation != null) searchExplanation.Text = "";
        }

        private void CancelProductSearches(bool clear)
        {
            // Retires the current request before cancelling, so results from either search fail
            // IsCurrent even if they finish before cancellation is seen.
            searchGeneration++; currentSearch = null;
            var old = classicCancellation; classicCancellation = null; if (old != null) old.Cancel();
            CancelSearchAI();
            // With clear false, as used on closing and on selection, the visible rows stay on
            // screen.
            if (clear && grvProductos != null)
            {
                ClearResults(grvProductos, classicCount);
                classicStatus.Text = ""; searchStatus.Text = "";
            }
        }

        private Services.Busqueda.SearchPrivateFiles SearchFiles(
            Services.Busqueda.SearchIdentity identity)
        {
            return new Services.Busqueda.SearchPrivateFiles(searchPrivateRoot, identity);
        }

        private bool IsCurrent(SearchRequest request)
        {
            // A request is current only while the form is alive, no product is being selected, it
            // is the latest request with the latest generation, and the company, user, profile,
            // connection and invoice have not changed.
            return !IsDisposed && !Disposing && !selectingProduct && currentSearch == request &&
                request.Generation == searchGeneration && request.Current();
        }

        private bool SameSearch(SearchRequest request, int generation, CancellationTokenSource cancellation)
        {
            // Adds to IsCurrent the AI-specific conditions: AI mode on, the same AI generation,
            // and this run still owning searchCancellation.
            return IsCurrent(request) && searchAI.Checked && generation == aiGeneration && searchCancellation == cancellation;
        }

        private bool IsSearchInput(Control control)
        {
            // The search button counts as an input, so a search started from it can still move
            // focus to the results.
            return control == txtProductoHerramienta || control == txtCodigoProductoHerramienta ||
                control == txtReferencia || control == ddlFamilias || control == ddlMarcas || control == btnBuscar;
        }

        private Control FocusedSearchInput()
        {
            // Returns the first of these controls that contains focus, or null when focus is
            // elsewhere.
            foreach (Control c in new Control[] { txtProductoHerramienta, txtCodigoProductoHerramienta, txtReferencia, ddlFamilias, ddlMarcas, btnBuscar })
                if (c.ContainsFocus) return c; return null;
        }

        /// <summary>
        /// Snapshot of the filters and of the global context taken when a search starts. Current
        /// compares the context with the globals again.
        /// </summary>
        private sealed class SearchRequest
        {
            internal string Connection, Query, Code, Reference, Order;
            internal int Company, User, Profile, Generation;
            internal int? Family, Brand, Limit; internal object Invoice; internal Control InitialFocus;
            internal bool Current()
            {
                try
                {
                    // The connection string goes through SqlConnectionStringBuilder both here and
                    // at capture, so both sides are compared in the same normalized form. Any
                    // exception counts as not current.
                    return VariablesGlobales.IdEmpresa == Company && VariablesGlobales.IdUsuario == User &&
                        (VariablesGlobales.IdPerfil ?? 0) == Profile &&
                        new System.Data.SqlClient.SqlConnectionStringBuilder(Datos.Conexion.ConnectionStringActivo).ConnectionString == Connection &&
                        Invoice == VariablesGlobales.FormIngresarFacturaVenta;
                }
                catch { return false; }
            }
        }

        private SearchRequest CaptureSearchRequest()
        {
            // A search needs an active company and user. The message is caught by
            // RunProductSearch, which shows its own text.
            if (!VariablesGlobales.IdEmpresa.HasValue || !VariablesGlobales.IdUsuario.HasValue) throw new InvalidOperationException("SEARCH_CONTEXT_REQUIRED");
            // Combo values of -1, from the "TODAS" rows, become null filters. A selected family id
            // of 12 is sent as 12.
            int family = Convert.ToInt32(ddlFamilias.SelectedValue);
            int brand = Convert.ToInt32(ddlMarcas.SelectedValue);
            return new SearchRequest
            {
                Connection = new System.Data.SqlClient.SqlConnectionStringBuilder(Conexion.ConnectionStringActivo).ConnectionString,
                Company = VariablesGlobales.IdEmpresa.Value, User = VariablesGlobales.IdUsuario.Value,
                Profile = VariablesGlobales.IdPerfil ?? 0, Invoice = VariablesGlobales.FormIngresarFacturaVenta,
                Query = txtProductoHerramienta.Text.Trim(), Code = txtCodigoProductoHerramienta.Text.Trim(),
                Reference = txtReferencia.Text.Trim(), Family = family >= 0 ? family : (int?)null,
                Brand = brand >= 0 ? brand : (int?)null, Limit = VariablesGlobales.CantidadProductos,
                Order = VariablesGlobales.OrdenarProductosPor, Generation = searchGeneration,
                InitialFocus = FocusedSearchInput()
            };
        }

        private async Task RunProductSearch()
        {
            // Clears old results and retires old requests before the new request is captured, so
            // nothing from an earlier search can land in the new grids.
            CancelProductSearches(true); selectingProduct = false;
            SearchRequest request;
            try { request = CaptureSearchRequest(); }
            catch { classicStatus.Text = "No se pudo comprobar la empresa activa."; return; }
            currentSearch = request;
            // Empty fields are stored as null so the next Load leaves those boxes alone.
            VariablesGlobales.BPCodigoProductoHerramienta = request.Code.Length == 0 ? null : request.Code;
            VariablesGlobales.BPProductoHerramienta = request.Query.Length == 0 ? null : request.Query;
            VariablesGlobales.BPReferencia = request.Reference.Length == 0 ? null : request.Reference;
            VariablesGlobales.BPIdFamiliaProducto = request.Family;
            VariablesGlobales.BPIdMarca = request.Brand;
            VariablesGlobales.BPActivo = null;
            VariablesGlobales.Productos = true;
            // Both searches start together and are awaited together. Each one checks the request
            // on its own before writing to the screen.
            Task classic = RunClassicSearch(request);
            Task ai = RunAuthorizedSearchAI(request);
            await Task.WhenAll(classic, ai);
        }

        private async Task RunAuthorizedSearchAI(SearchRequest request)
        {
            // Expiry is applied first so an outdated grant is not used for this search.
            ExpirePermissionIfNeeded();
            if (!searchLinked || !wantsAI) return;
            // With no fresh permission it awaits a check, shared with any check already running,
            // before deciding.
            if (!HasFreshPermission()) await (permissionTask = RefreshSearchPermission());
            if (IsCurrent(request) && searchAI.Checked && HasFreshPermission()) await RunSearchAI(request);
        }

        private static Task<DataTable> LoadClassicSearch(SearchRequest request, CancellationToken ct)
        {
            // Runs on a pool thread with its own connection built from the captured string, so the
            // UI thread does no database work.
            return Task.Run(() =>
            {
                ct.ThrowIfCancellationRequested();
                using (SqlConnection connection = new SqlConnection(request.Connection))
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandText = "ConsultarProductos"; command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = 30;
                    command.Parameters.Add("@IdEmpresa", SqlDbType.Int).Value = request.Company;
                    command.Parameters.Add("@Activo", SqlDbType.Bit).Value = true;
                    // Optional parameters are added only when the filter has a value, and string
                    // sizes follow the text length with a minimum of 1.
                    if (request.Code.Length > 0) command.Parameters.Add("@CodigoExacto", SqlDbType.NVarChar, Math.Max(1, request.Code.Length)).Value = request.Code;
                    if (request.Query.Length > 0) command.Parameters.Add("@Nombre", SqlDbType.NVarChar, Math.Max(1, request.Query.Length)).Value = request.Query;
                    if (request.Reference.Length > 0) command.Parameters.Add("@Referencia", SqlDbType.NVarChar, Math.Max(1, request.Reference.Length)).Value = request.Reference;
                    if (request.Family.HasValue) command.Parameters.Add("@IdFamiliaProducto", SqlDbType.Int).Value = request.Family.Value;
                    if (request.Brand.HasValue) command.Parameters.Add("@IdMarca", SqlDbType.Int).Value = request.Brand.Value;
                    if (request.Limit.HasValue) command.Parameters.Add("@Top", SqlDbType.Int).Value = request.Limit.Value;
                    if (request.Order != null) command.Parameters.Add("@OrdenarProductosPor", SqlDbType.NVarChar, Math.Max(1, request.Order.Length)).Value = request.Order;
                    // Cancelling the token cancels the running command. Exceptions from a command
                    // that is closed or not running are swallowed inside the callback.
                    using (ct.Register(() => { try { command.Cancel(); } catch (InvalidOperationException) { } catch (SqlException) { } }))
                    {
                        connection.Open();
                        ct.ThrowIfCancellationRequested();
                        DataTable table = new DataTable();
                        try
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                                table.Load(reader);
                            ct.ThrowIfCancellationRequested();
                            return table;
                        }
                        catch
                        {
                            // A partly loaded table is disposed before the failure is rethrown.
                            table.Dispose();
                            throw;
                        }
                    }
                }
            }, ct);
        }

        private async Task RunClassicSearch(SearchRequest request)
        {
            CancellationTokenSource cancellation = new CancellationTokenSource();
            // Registered before the first await so CancelProductSearches can reach this search at
            // once.
            classicCancellation = cancellation;
            classicStatus.Text = "Buscando…";
            try
            {
                DataTable rows = await LoadClassicSearch(request, cancellation.Token);
                // Results for a retired request are disposed instead of bound.
                if (!IsCurrent(request) || cancellation.IsCancellationRequested) { rows.Dispose(); return; }
                grvProductos.DataSource = rows;
                FormatearGrilla(grvProductos);
                // The request is kept in Tag so a later selection can check that these rows still
                // belong to the current search.
                grvProductos.Tag = request;
                classicCount.Text = ResultCount(rows.Rows.Count);
                classicStatus.Text = "";
                // Focus moves to the grid only when there are rows, the window is visible, the
                // user is still in the input they searched from, and they have not moved into the
                // AI grid.
                if (rows.Rows.Count > 0 && Visible && request.InitialFocus != null
                    && IsSearchInput(request.InitialFocus) && request.InitialFocus.ContainsFocus
                    && !grvProductosIA.ContainsFocus)
                    grvProductos.Focus();
            }
            catch (OperationCanceledException) { }
            catch
            {
                // Failures are reported only for the current request. Failures of retired searches
                // stay silent.
                if (IsCurrent(request) && !cancellation.IsCancellationRequested)
                {
                    ClearResults(grvProductos, classicCount);
                    classicStatus.Text = "No se pudo completar la búsqueda clásica. Puedes intentar de nuevo.";
                }
            }
            finally
            {
                if (classicCancellation == cancellation) classicCancellation = null;
                cancellation.Dispose();
            }
        }

        private Task RunSearchAI(SearchRequest request)
        {
            // Does nothing for a stale request, with AI off, or without fresh permission.
            if (!IsCurrent(request) || !searchAI.Checked || !HasFreshPermission()) return Task.FromResult(0);
            if (aiStartedRequest == request && aiTask != null) return aiTask;
            // A different request replaces any AI search in progress along with its results.
            CancelSearchAI();
            aiStartedRequest = request;
            aiTask = RunSearchAICore(request);
            return aiTask;
        }

        private async Task RunSearchAICore(SearchRequest request)
        {
            // While linking runs, the link button is disabled and no AI search starts.
            if (!searchLink.Enabled) { searchStatus.Text = "Terminando la vinculación del equipo…"; return; }
            // AI searches only the product description. Any code or reference filter stops it, and
            // the description must be 2 to 300 characters, so "x" is rejected and "tornillo" is
            // accepted.
            if (request.Code.Length > 0 || request.Reference.Length > 0)
            { searchStatus.Text = "Para buscar con IA, escribe la descripción en Producto."; return; }
            if (request.Query.Length < 2 || request.Query.Length > 300)
            { searchStatus.Text = "Describe el producto en 2 a 300 caracteres."; return; }
            Services.Busqueda.SearchIdentity identity;
            try { identity = Services.Busqueda.SearchIdentity.Capture(); }
            catch { searchStatus.Text = "No se pudo comprobar la identidad para IA."; return; }
            CancellationTokenSource cancellation = new CancellationTokenSource();
            searchCancellation = cancellation;
            // Captures the generation and token source so every later step can check with
            // SameSearch that this run was not replaced.
            int generation = aiGeneration;
            CancellationToken token = cancellation.Token;
            // The status changes again only through progress reports or the final outcome.
            searchStatus.Text = "Comprobando acceso IA…";
            try
            {
                // The client is reused while its identity stays Current. Otherwise it is rebuilt
                // from the stored access, which is read on a pool thread.
                if (searchClient == null || searchIdentity == null || !searchIdentity.Current())
                {
                    DisposeSearchClient();
                    Services.Busqueda.SearchPrivateFiles files = SearchFiles(identity);
                    var access = await Task.Run(() => files.Access(), token);
                    if (!SameSearch(request, generation, cancellation)) return;
                    searchLinked = access != null;
                    UpdateSearchModeAppearance();
                    if (access == null)
                    {
                        searchStatus.Text = "Solicite su periodo de prueba a través de soporte"; return;
                    }
                    searchIdentity = identity;
                    Services.Busqueda.ProductSearchClient client = new Services.Busqueda.ProductSearchClient(
                        identity, access, files);
                    searchClient = client;
                    // The event may be raised off the UI thread, so the update is marshalled with
                    // BeginInvoke. It shows coverage only when no AI search is running, so it
                    // never overwrites a search's own status.
                    client.PreparationCompleted += () =>
                    {
                        if (!IsDisposed && IsHandleCreated)
                            try
                            {
                                BeginInvoke((Action)(() =>
                                {
                                    if (!IsDisposed && searchAI.Checked && searchClient == client && identity.Current()
                                        && searchCancellation == null)
                                        searchStatus.Text = client.Coverage + " Pulsa F12 para actualizar.";
                                }));
                            }
                            catch (InvalidOperationException) { }
                    };
                }
                Services.Busqueda.ProductSearchClient activeClient = searchClient;
                // Progress is created on the UI thread, so reports arrive there and are dropped
                // once this search is replaced.
                IProgress<string> progress = new Progress<string>(text =>
                {
                    if (SameSearch(request, generation, cancellation)) searchStatus.Text = text;
                });
                var batch = await activeClient.SearchDetailed(request.Query, request.Family, request.Brand,
                    progress, token);
                if (!SameSearch(request, generation, cancellation) || token.IsCancellationRequested) return;
                // With no products, the status shows the coverage, or the message for the
                // documents and clarify statuses. The explanation always gets the message.
                if (batch.Products.Length == 0)
                {
                    searchStatus.Text = batch.Coverage ?? (batch.Status == "documents" || batch.Status == "clarify"
                        ? batch.Message : "");
                    searchExplanation.Text = batch.Message;
                    return;
                }
                // Products are reloaded as current rows with the same family and brand filters
                // before display.
                DataTable rows = await Services.Busqueda.ProductSearchClient.FreshRows(
                    identity, batch.Products, request.Family, request.Brand, token);
                if (!SameSearch(request, generation, cancellation) || token.IsCancellationRequested)
                { rows.Dispose(); return; }
                // If fewer or more rows come back than products found, the catalog changed during
                // the search. The client is disposed so the next search rebuilds it.
                if (rows.Rows.Count != batch.Products.Length)
                {
                    rows.Dispose(); DisposeSearchClient();
                    searchStatus.Text = "El catálogo cambió. Repite la búsqueda.";
                    searchExplanation.Text = "Algún producto cambió mientras buscabas. Vuelve a buscar para comprobar sus datos actuales.";
                    return;
                }
                grvProductosIA.DataSource = rows;
                FormatearGrilla(grvProductosIA);
                grvProductosIA.Tag = request;
                aiCount.Text = ResultCount(rows.Rows.Count);
                searchStatus.Text = batch.Coverage ?? ""; searchExplanation.Text = "";
            }
            catch (OperationCanceledException)
            { if (SameSearch(request, generation, cancellation)) searchStatus.Text = "La IA no respondió a tiempo. Puedes intentar de nuevo."; }
            catch (Exception ex)
            {
                if (SameSearch(request, generation, cancellation))
                {
                    // Denial codes withdraw AI mode entirely. Other errors clear the AI grid and
                    // show the mapped message.
                    if (IsPermissionDenial(ex.Message))
                    { ApplyPermissionDenied(ex.Message); return; }
                    ClearResults(grvProductosIA, aiCount); searchStatus.Text = SearchError(ex);
                    searchExplanation.Text = "No se pudo verificar la búsqueda con IA.";
                }
            }
            finally { if (searchCancellation == cancellation) searchCancellation = null; cancellation.Dispose(); }
        }

        private sealed class SearchSelection
        {
            /// <summary>
            /// The values handed to the invoice. Company comes from the request, not from the row.
            /// </summary>
            internal string Code;
            internal int ProductId, Company;
        }

        private SearchSelection TakeSearchSelection(DataGridView grid, int index)
        {
            SearchRequest request = grid.Tag as SearchRequest;
            // AI rows are rejected unless AI mode is on, no check is running and permission is
            // fresh.
            if (grid == grvProductosIA && (!searchAI.Checked || permissionChecking || !HasFreshPermission())) return null;
            if (index < 0 || index >= grid.Rows.Count || request == null || !IsCurrent(request)) return null;
            DataGridViewRow selected = grid.Rows[index];
            // The row's company must match the request's company.
            if (Convert.ToInt32(selected.Cells["IdEmpresa"].Value) != request.Company) return null;
            SearchSelection selection = new SearchSelection
            {
                Code = Convert.ToString(selected.Cells["Codigo"].Value),
                ProductId = Convert.ToInt32(selected.Cells["Id"].Value),
                Company = request.Company
            };
            // Marking the selection before cancelling makes IsCurrent false, so neither search can
            // rebind the grids while the invoice is being filled. The rows stay visible because
            // clear is false.
            selectingProduct = true;
            CancelProductSearches(false);
            return selection;
        }

        private async Task<SearchSelection> AuthorizeSearchSelection(DataGridView grid, int index)
        {
            // Classic rows are taken at once. AI rows need a forced permission check first.
            if (!ReferenceEquals(grid, grvProductosIA)) return TakeSearchSelection(grid, index);
            SearchRequest request = grid.Tag as SearchRequest;
            if (aiSelectionPending || index < 0 || index >= grid.Rows.Count || request == null
                || !IsCurrent(request)) return null;
            DataGridViewRow selected = grid.Rows[index];
            // Product id and company are read before the await so the row can be checked
            // afterwards for changes.
            int productId = Convert.ToInt32(selected.Cells["Id"].Value);
            int company = Convert.ToInt32(selected.Cells["IdEmpresa"].Value);
            aiSelectionPending = true;
            try
            {
                // After the check, the same row must still be in the same grid under the same
                // request with the same id and company. A sort or rebind during the wait makes the
                // selection fail.
                if (!await ConfirmAiSelection(request) || grid.Tag != request || selected.DataGridView != grid
                    || selected.Index < 0 || Convert.ToInt32(selected.Cells["Id"].Value) != productId
                    || Convert.ToInt32(selected.Cells["IdEmpresa"].Value) != company) return null;
                // Uses the row's current index because a sort can move it during the await.
                return TakeSearchSelection(grid, selected.Index);
            }
            finally
            {
                aiSelectionPending = false;
            }
        }

        async private void LinkSearchAccess(object sender, EventArgs e)
        {
            // Linking starts by dropping any AI search. A company must be open for the identity to
            // be captured.
            CancelSearchAI();
            Services.Busqueda.SearchIdentity identity;
            try { identity = Services.Busqueda.SearchIdentity.Capture(); }
            catch { searchTrial.Text = "Abre una empresa para vincular el equipo."; return; }
            using (Form dialog = new Form())
            {
                dialog.Text = "Vincular buscador IA"; dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.Size = new Size(520, 205); dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.MaximizeBox = false; dialog.MinimizeBox = false;
                Label help = new Label { Location = new Point(18, 16), Size = new Size(470, 72), Text =
                    "En Interno, abre Paquete de servicios → Accesos de Bradavel del negocio y elige Copiar configuración. Después pulsa Pegar y vincular. La configuración se guardará protegida en este equipo." };
                System.Windows.Forms.Button paste = new System.Windows.Forms.Button {
                    Text = "Pegar y vincular", Location = new Point(18, 100), Size = new Size(160, 32) };
                Services.Busqueda.SearchAccess candidate = null;
                paste.Click += (s, args) =>
                {
                    try
                    {
                        // Clipboard text over 8192 characters is rejected before parsing. The
                        // parsed access must pass Validate for this identity before the dialog
                        // closes with OK.
                        string json = Clipboard.GetText();
                        if (json.Length > 8192) throw new InvalidOperationException();
                        candidate = Newtonsoft.Json.JsonConvert.DeserializeObject<Services.Busqueda.SearchAccess>(json);
                        if (candidate == null) throw new InvalidOperationException();
                        candidate.Validate(identity);
                        dialog.DialogResult = DialogResult.OK;
                    }
                    catch
                    {
                        candidate = null;
                        help.Text = "La configuración no corresponde a este negocio o está incompleta. Vuelve a copiar el acceso del negocio correcto desde Interno.";
                    }
                };
                dialog.Controls.AddRange(new Control[] { help, paste });
                // Stops if the dialog was cancelled, nothing valid was pasted, or the company
                // changed while it was open.
                if (dialog.ShowDialog(this) != DialogResult.OK || candidate == null || !identity.Current()) return;
                // While linking runs, AI is denied as pending and both buttons are disabled, which
                // keeps RunSearchAICore from starting a search.
                ApplyPermissionDenied("AI_PERMISSION_PENDING"); searchLink.Enabled = false; searchAI.Enabled = false;
                try
                {
                    var files = SearchFiles(identity);
                    // The pasted access is checked with a temporary client before it is saved, so
                    // a rejected configuration is never written to disk.
                    using (var permission = new Services.Busqueda.ProductSearchClient(identity, candidate, files))
                    {
                        var check = await permission.CheckPermission(CancellationToken.None);
                        if (!check.Allowed) throw new InvalidOperationException(check.Code);
                    }
                    if (IsDisposed || Disposing || !identity.Current()) return;
                    // Saves on a pool thread, then drops both clients so the next use reads the
                    // new access.
                    await Task.Run(() => files.SaveAccess(candidate));
                    if (IsDisposed || Disposing || !identity.Current()) return;
                    DisposeSearchClient();
                    if (permissionClient != null) permissionClient.Dispose();
                    permissionClient = null; permissionIdentity = null;
                    searchLinked = true; wantsAI = true;
                    // A forced check with startSearchOnGrant turns AI on and reruns the current
                    // search if permission is granted.
                    await (permissionTask = RefreshSearchPermission(force: true, startSearchOnGrant: true));
                }
                catch (Exception ex)
                {
                    // Failures keep denial codes and otherwise report the service as unavailable,
                    // unless the form or identity changed meanwhile.
                    if (!IsDisposed && !Disposing && identity.Current())
                        ApplyPermissionDenied(IsPermissionDenial(ex.Message) ? ex.Message : "AI_PERMISSION_UNAVAILABLE");
                }
                finally
                {
                    // The link button is re-enabled even after a failure.
                    if (!IsDisposed && !Disposing) { searchLink.Enabled = true; UpdateSearchModeAppearance(); }
                }
            }
        }

        private static string SearchError(Exception ex)
        {
            string code = ex.Message;
            // The specific package codes are checked before the generic PACKAGE_ prefix. So
            // PACKAGE_EXPIRED gives the package message, while PACKAGE_AUTH_REQUIRED falls to the
            // access message.
            if (code == "PACKAGE_EXPIRED" || code == "PACKAGE_INACTIVE" || code == "PACKAGE_SUSPENDED" || code == "PACKAGE_NOT_STARTED" || code == "FEATURE_NOT_INCLUDED") return "La IA requiere el paquete de servicios activo con IA.";
            if (code.StartsWith("PACKAGE_") || code == "ACCESS_REVOKED" || code.StartsWith("AI_ACCESS")) return "Revisa el acceso del equipo en Interno.";
            if (code == "AI_DAILY_LIMIT") return "Límite diario de IA alcanzado."; if (code == "AI_BUSY") return "La IA está ocupada. Puedes intentar de nuevo.";
            if (code == "AI_CATALOG_TOO_LARGE") return "Este catálogo necesita una preparación especial.";
            return "La búsqueda con IA no está disponible. Puedes intentar de nuevo.";
        }
    }
}
