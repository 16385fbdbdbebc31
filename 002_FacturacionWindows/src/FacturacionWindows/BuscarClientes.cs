/*
 * Provides a client search dialog: it rebuilds the previous search from the filters kept in
 * VariablesGlobales, asks Logica.Clientes for matching rows, shows them in grvClientes, and hands
 * the chosen client's Id back to whichever form opened it. Load restores the BC* filter globals
 * and the combo, then calls btnBuscar_Click again if an earlier search already ran.
 * btnBuscar_Click rewrites those globals, so the next time the dialog opens it repeats the last
 * search. A row is chosen by double-click or Enter in the grid, and SeleccionarFila uses
 * VariablesGlobales.Ori to decide which caller receives the Id. The form then closes.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using Dapper;
using System.Drawing;
using FacturacionWindows.Services.Uso;


namespace FacturacionWindows
{
    public partial class BuscarClientes : FormBase
    {

        /// <summary>
        /// Builds the dialog and sets the two FormBase flags. It has no state of its own; every
        /// filter and caller value comes from VariablesGlobales.
        /// </summary>
        public BuscarClientes()
        {
            InitializeComponent();
            MostrarMenu = false;
            MostrarBotonCerrar = true;
        }

        #region Eventos

        private void BuscarClientes_Load(object sender, EventArgs e)
        {
            try
            {
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
                ddlActivo.SelectedIndex = Convert.ToInt32(Enumeradores.EstadosCliente.Todos);

                // The BC* globals hold the filters of the last successful search, as written by
                // btnBuscar_Click. Null means that filter was left empty.
                if (VariablesGlobales.BCNumeroDocumentoIdentidadCompleto != null)
                {
                    txtNumeroDocumentoIdentidadCompleto.Text = VariablesGlobales.BCNumeroDocumentoIdentidadCompleto;
                }
                if (VariablesGlobales.BCNombresApellidosNombreComercialRazonSocial != null)
                {
                    txtNombresApellidosNombreComercialRazonSocial.Text = VariablesGlobales.BCNombresApellidosNombreComercialRazonSocial;
                }
                if (VariablesGlobales.BCActivo != null)
                {
                    if (VariablesGlobales.BCActivo == true)
                    {
                        ddlActivo.SelectedIndex = Convert.ToInt32(Enumeradores.EstadosCliente.Activo);
                    }
                    else if (VariablesGlobales.BCActivo == false)
                    {
                        ddlActivo.SelectedIndex = Convert.ToInt32(Enumeradores.EstadosCliente.Inactivo);
                    }
                }
                // When called from the "ifventa" caller, only active clients may be listed. The
                // combo is forced to ACTIVO and disabled, whatever state was restored above. F3 in
                // BuscarClientes_KeyDown respects the same lock.
                if(VariablesGlobales.Ori != null)
                {
                    if (VariablesGlobales.Ori == "ifventa")
                    {
                        ddlActivo.Enabled = false;
                        if (ddlActivo.SelectedIndex != Convert.ToInt32(Enumeradores.EstadosCliente.Activo))
                        {
                            ddlActivo.SelectedIndex = Convert.ToInt32(Enumeradores.EstadosCliente.Activo); 
                        }
                    }
                }

                // Runs after the values are filled in, so the configured search field receives
                // focus.
                ColocarTipoBusquedaClientePor();

                // VariablesGlobales.Clientes is set only after a search succeeds in
                // btnBuscar_Click. Reopening the dialog therefore re-runs the restored search at
                // once instead of showing an empty grid.
                if (VariablesGlobales.Clientes != null)
                {
                    btnBuscar_Click(new object(), new EventArgs());
                }
               
            }
            catch (Exception ex)
            {
                // Any failure during load is shown to the user, and the form stays open.
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// KeyPreview is true on the form, so these shortcuts reach this handler even while a text
        /// box or the grid has focus. F1, F2 and F3 match the hints in the label texts.
        /// </summary>
        private void BuscarClientes_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Escape)
                    Utilidadess.CerrarFormulario(this);

                else if (e.KeyCode == Keys.F1)
                    txtNumeroDocumentoIdentidadCompleto.Focus();

                else if (e.KeyCode == Keys.F2)
                    txtNombresApellidosNombreComercialRazonSocial.Focus();

                else if (e.KeyCode == Keys.F3)
                {
                    // When opened from "ifventa" the state combo is locked, so F3 does nothing
                    // rather than open a list that cannot be changed.
                    if (VariablesGlobales.Ori != "ifventa")
                    {
                        ddlActivo.DroppedDown = true;
                        ddlActivo.Focus();
                        e.Handled = true;
                    }
                }

                else if (e.KeyCode == Keys.F12)
                    btnBuscar_Click(new object(), new EventArgs());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// The UsageMonitor scope wraps the whole search and is disposed when it finishes, whether
        /// it succeeds or fails. The search builds a Logica.Clientes filter from the three inputs,
        /// fills the grid, and saves the filters for the next opening.
        /// </summary>
        private void btnBuscar_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, nameof(btnBuscar)))
            {
                try
                {
                    // The saved filters are cleared first, so a field the user has emptied is not
                    // restored from an older search.
                    VariablesGlobales.BCNumeroDocumentoIdentidadCompleto = null;
                    VariablesGlobales.BCNombresApellidosNombreComercialRazonSocial = null;
                    VariablesGlobales.BCActivo = null;

                    Logica.Clientes C = new Logica.Clientes();

                    // Blank or whitespace-only fields add no filter. The query gets the trimmed
                    // text, while the untrimmed text is stored for restoring into the box.
                    if (!string.IsNullOrWhiteSpace(txtNumeroDocumentoIdentidadCompleto.Text))
                    {
                        C.NumeroDocumentoIdentidadCompleto = txtNumeroDocumentoIdentidadCompleto.Text.Trim();
                        VariablesGlobales.BCNumeroDocumentoIdentidadCompleto = txtNumeroDocumentoIdentidadCompleto.Text;
                    }

                    if (!string.IsNullOrWhiteSpace(txtNombresApellidosNombreComercialRazonSocial.Text))
                    {
                        C.NombresApellidosNombreComercialRazonSocial = txtNombresApellidosNombreComercialRazonSocial.Text.Trim();
                        VariablesGlobales.BCNombresApellidosNombreComercialRazonSocial = txtNombresApellidosNombreComercialRazonSocial.Text;
                    }

                    if (ddlActivo.SelectedIndex != Convert.ToInt32(Enumeradores.EstadosCliente.Todos))
                    {
                        if (ddlActivo.SelectedIndex == Convert.ToInt32(Enumeradores.EstadosCliente.Activo))
                        {
                            C.Activo = true;
                            VariablesGlobales.BCActivo = true;
                        }
                        else if (ddlActivo.SelectedIndex == Convert.ToInt32(Enumeradores.EstadosCliente.Inactivo))
                        {
                            C.Activo = false;
                            VariablesGlobales.BCActivo = false;
                        }
                    }

                    // ConsultarClientes fills C.DT, which becomes the grid's data source.
                    C.ConsultarClientes();

                    // Binding must come before FormatearColumnasGrilla, because the columns it
                    // looks up by name are generated from this table.
                    grvClientes.DataSource = C.DT;

                    // Marks that a search has run, so BuscarClientes_Load repeats it when the
                    // dialog opens again.
                    VariablesGlobales.Clientes = true;

                    FormatearColumnasGrilla();

                    // Moves focus to the grid, so Enter (grvClientes_KeyDown) can pick a row at
                    // once.
                    grvClientes.Focus();
                }
                catch (Exception ex)
                {
                    // If the query or the column formatting throws, the message is shown. Clientes
                    // stays unset only when the failure happened before it was assigned.
                    System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Both search text boxes use this handler. Character 13 is the Enter key.
        /// </summary>
        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == Convert.ToChar(13))
                {
                    if (((TextBox)sender).Name == "txtNumeroDocumentoIdentidadCompleto" || ((TextBox)sender).Name == "txtNombresApellidosNombreComercialRazonSocial")
                    {
                        // Enter searches only when at least one text field has content. With both
                        // empty, Enter moves on instead: to the grid if it already has rows,
                        // otherwise to the search button.
                        if (!string.IsNullOrWhiteSpace(txtNumeroDocumentoIdentidadCompleto.Text) || !string.IsNullOrWhiteSpace(txtNombresApellidosNombreComercialRazonSocial.Text))
                        {
                            btnBuscar_Click(new object(), new EventArgs());
                        }
                        else
                        {
                            if(grvClientes.Rows.Count > 0)
                                grvClientes.Focus();
                            else
                                btnBuscar.Focus();
                        }
                            
                    }
                }
                    
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void txtTodos_Enter(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        /// <summary>
        /// A RowIndex of -1 is the column header row, so double-clicking a header selects nothing.
        /// </summary>
        private void grvClientes_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (( e.RowIndex != -1))
                    SeleccionarFila(e.RowIndex);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Enter in the grid picks the current row, but only when rows exist.
        /// </summary>
        private void grvClientes_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter)
                {
                    if(grvClientes.Rows.Count > 0)
                    {
                        // SuppressKeyPress marks the key as handled, so the grid does not also
                        // process this Enter after the selection.
                        e.SuppressKeyPress = true;
                        SeleccionarFila(((DataGridView)sender).CurrentRow.Index);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        #endregion

        #region Métodos

        /// <summary>
        /// Hides the internal and Id columns of the table from ConsultarClientes, then sets Spanish
        /// headers, centring and bold fonts on the visible ones. Every name used here must exist in
        /// that table. If one is missing, the statement throws and btnBuscar_Click reports it as an
        /// error.
        /// </summary>
        private void FormatearColumnasGrilla()
        {
            grvClientes.Columns["Id"].Visible = false;
            grvClientes.Columns["IdEmpresa"].Visible = false;
            grvClientes.Columns["IdTipoDocumentoIdentidad"].Visible = false;
            grvClientes.Columns["Nombres"].Visible = false;
            grvClientes.Columns["Apellidos"].Visible = false;
            grvClientes.Columns["RazonSocial"].Visible = false;
            grvClientes.Columns["NombreComercial"].Visible = false;
            grvClientes.Columns["NombreCompleto"].Visible = false;
            grvClientes.Columns["NumeroDocumentoIdentidad"].Visible = false;
            grvClientes.Columns["DigitoVerificacionDocumentoIdentidad"].Visible = false;
            grvClientes.Columns["IdTipoContribuyente"].Visible = false;
            grvClientes.Columns["ReteRenta"].Visible = false;
            grvClientes.Columns["ReteIca"].Visible = false;
            grvClientes.Columns["ReteIva"].Visible = false;
            grvClientes.Columns["Zona"].Visible = false;
            grvClientes.Columns["Sector"].Visible = false;
            grvClientes.Columns["Actividad"].Visible = false;
            grvClientes.Columns["Activo"].Visible = false;
            grvClientes.Columns["IdRegimenIva"].Visible = false;
            grvClientes.Columns["IdCiudad"].Visible = false;
            grvClientes.Columns["IdSector"].Visible = false;
            grvClientes.Columns["IdActividad"].Visible = false;
            grvClientes.Columns["PorDefecto"].Visible = false;
            grvClientes.Columns["IdZona"].Visible = false;
            grvClientes.Columns["ActivoSiNo"].Visible = false;

            // The Od_* and Oi_* columns show only when the business type is Opticas. Their headers
            // and alignment are set further down in every case, so those columns must be present
            // whatever the business type.
            if(VariablesGlobales.TipoNegocio != Convert.ToInt32(Enumeradores.TipoNegocio.Opticas))
            {
                grvClientes.Columns["Od_Esf"].Visible = false;
                grvClientes.Columns["Od_Cil"].Visible = false;
                grvClientes.Columns["Od_Eje"].Visible = false;
                grvClientes.Columns["Od_Add"].Visible = false;
                grvClientes.Columns["Od_Dp"].Visible = false;
                grvClientes.Columns["Od_Alt"].Visible = false;

                grvClientes.Columns["Oi_Esf"].Visible = false;
                grvClientes.Columns["Oi_Cil"].Visible = false;
                grvClientes.Columns["Oi_Eje"].Visible = false;
                grvClientes.Columns["Oi_Add"].Visible = false;
                grvClientes.Columns["Oi_Dp"].Visible = false;
                grvClientes.Columns["Oi_Alt"].Visible = false;
            }

            grvClientes.Columns["IdListasPrecios"].Visible = false;
            grvClientes.Columns["ListasPrecios_Nombre"].Visible = false;

            
            grvClientes.Columns["IdUsuarioInserto"].Visible = false;
            grvClientes.Columns["FechaInserto"].Visible = false;
            grvClientes.Columns["IdUsuarioModifico"].Visible = false;
            grvClientes.Columns["FechaModifico"].Visible = false;

            grvClientes.Columns["NombresApellidosNombreComercialRazonSocial"].HeaderText = "NOMBRE";
            grvClientes.Columns["TipoDocumentoIdentidad"].HeaderText = "TIPO DOCUMENTO";
            grvClientes.Columns["NumeroDocumentoIdentidadCompleto"].HeaderText = "NÚMERO DOCUMENTO";            
            grvClientes.Columns["TipoContribuyente"].HeaderText = "TIPO PERSONA";
            grvClientes.Columns["DiasVencimiento"].HeaderText = "DÍAS VENC";
            grvClientes.Columns["Zona"].HeaderText = "ZONA";
            grvClientes.Columns["Telefono"].HeaderText = "TELÉFONOS";
            grvClientes.Columns["Direccion"].HeaderText = "DIRECCIÓN";
            grvClientes.Columns["Ciudad"].HeaderText = "CIUDAD";
            grvClientes.Columns["PaginaWeb"].HeaderText = "PÁGINA WEB";
            grvClientes.Columns["Email"].HeaderText = "EMAIL";
            grvClientes.Columns["RegimenIva"].HeaderText = "RÉGIMEN IVA";
            grvClientes.Columns["ReteRentaSiNo"].HeaderText = "RETERENTA";
            grvClientes.Columns["ReteIcaSiNo"].HeaderText = "RETEICA";
            grvClientes.Columns["ReteIvaSiNo"].HeaderText = "RETEIVA";
            
            grvClientes.Columns["Od_Esf"].HeaderText = "OD_ESF";
            grvClientes.Columns["Od_Cil"].HeaderText = "OD_CIL";
            grvClientes.Columns["Od_Eje"].HeaderText = "OD_EJE";
            grvClientes.Columns["Od_Add"].HeaderText = "OD_ADD";
            grvClientes.Columns["Od_Dp"].HeaderText = "OD_DP";
            grvClientes.Columns["Od_Alt"].HeaderText = "OD_ALT";
            grvClientes.Columns["Oi_Esf"].HeaderText = "OI_ESF";
            grvClientes.Columns["Oi_Cil"].HeaderText = "OI_CIL";
            grvClientes.Columns["Oi_Eje"].HeaderText = "OI_EJE";
            grvClientes.Columns["Oi_Add"].HeaderText = "OI_ADD";
            grvClientes.Columns["Oi_Dp"].HeaderText = "OI_DP";
            grvClientes.Columns["Oi_Alt"].HeaderText = "OI_ALT";

            grvClientes.Columns["TipoDocumentoIdentidad"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["ReteRentaSiNo"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["ReteIcaSiNo"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["ReteIvaSiNo"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["DiasVencimiento"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;


            grvClientes.Columns["Od_Esf"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["Od_Cil"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["Od_Eje"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["Od_Add"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["Od_Dp"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["Od_Alt"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["Oi_Esf"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["Oi_Cil"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["Oi_Eje"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["Oi_Add"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["Oi_Dp"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvClientes.Columns["Oi_Alt"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            // Each bold font is derived from the grid's current font, so only the weight differs
            // from the surrounding cells.
            grvClientes.Columns["NombresApellidosNombreComercialRazonSocial"].DefaultCellStyle.Font = new System.Drawing.Font(grvClientes.Font, System.Drawing.FontStyle.Bold);
            grvClientes.Columns["TipoDocumentoIdentidad"].DefaultCellStyle.Font = new System.Drawing.Font(grvClientes.Font, System.Drawing.FontStyle.Bold);
            grvClientes.Columns["NumeroDocumentoIdentidadCompleto"].DefaultCellStyle.Font = new System.Drawing.Font(grvClientes.Font, System.Drawing.FontStyle.Bold);
        }

        private void SeleccionarFila(int intIndex)
        {
            // Ori names the form that opened this dialog. Each branch casts the matching form
            // object kept in VariablesGlobales and passes it the row's Id, which must be an int in
            // the data. The branches are tested in order, so Ori2 == "fventa" counts only when Ori
            // matched none of the branches before it. Several Ori values call different loading
            // methods on the same form, for example "ici" and "ici-aut".
            if(VariablesGlobales.Ori == "ifventa")
            {
                ((IngresarFacturasVenta)VariablesGlobales.FormIngresarFacturaVenta).CargarComboClientes((int)grvClientes.Rows[intIndex].Cells["Id"].Value);
            }
            else if (VariablesGlobales.Ori == "fventa" || VariablesGlobales.Ori2 == "fventa")
            { 
                ((BuscarFacturasVenta)VariablesGlobales.FormBuscarFacturasVenta).CargarComboClientes((int)grvClientes.Rows[intIndex].Cells["Id"].Value);
            }
            else if (VariablesGlobales.Ori == "rtventas")
            {
                ((ReportarFacturasVenta)VariablesGlobales.FormReportarTotalesVentas).CargarComboClientes((int)grvClientes.Rows[intIndex].Cells["Id"].Value);
            }
            else if (VariablesGlobales.Ori == "bnc")
            {
                ((BuscarNotasCredito)VariablesGlobales.FormBuscarNotasCredito).CargarComboClientes((int)grvClientes.Rows[intIndex].Cells["Id"].Value);
            }
            else if (VariablesGlobales.Ori == "ici")
            {
                ((IngresarCI)VariablesGlobales.FormIngresarCI).CargarComboRecibidoDe((int)grvClientes.Rows[intIndex].Cells["Id"].Value);
            }
            else if (VariablesGlobales.Ori == "ice-pagadoa")
            {
                ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboPagadoA((int)grvClientes.Rows[intIndex].Cells["Id"].Value);
            }
            else if (VariablesGlobales.Ori == "ici-aut")
            {
                ((IngresarCI)VariablesGlobales.FormIngresarCI).CargarComboClientes((int)grvClientes.Rows[intIndex].Cells["Id"].Value);
            }
            else if (VariablesGlobales.Ori == "bce")
            {
                ((BuscarCE)VariablesGlobales.FormBuscarCE).CargarComboPagadoA((int)grvClientes.Rows[intIndex].Cells["Id"].Value);
            }
            // The dialog closes after every selection, even when Ori matches no branch and no Id
            // is passed back.
            Utilidadess.CerrarFormulario(this);
        }

        /// <summary>
        /// Chooses which text box starts with focus, from the configured search type. A null
        /// setting, or a value matching neither branch, leaves the form's default focus unchanged.
        /// </summary>
        private void ColocarTipoBusquedaClientePor()
        {
            if (VariablesGlobales.TipoBusquedaClientePor != null)
            {
                if (VariablesGlobales.TipoBusquedaClientePor == Convert.ToInt32(Enumeradores.TipoBusquedaClientePor.NumIdentidad))
                {
                    this.ActiveControl = txtNumeroDocumentoIdentidadCompleto;
                }
                else if (VariablesGlobales.TipoBusquedaClientePor == Convert.ToInt32(Enumeradores.TipoBusquedaClientePor.NombreComercial))
                {
                    this.ActiveControl = txtNombresApellidosNombreComercialRazonSocial;
                }

            }
        }

        #endregion


    }
}
