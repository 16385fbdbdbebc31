/*
 * Searches suppliers by identification number, commercial name and active status, shows the result
 * table in the grid, and hands the chosen row's Id back to the calling form. The shared
 * VariablesGlobales link the steps. Each search saves its filters in the BProv fields and sets
 * BusquedaProveedores, so reopening the form restores those filters and repeats the search. Ori
 * and Ori2 select which stored caller form receives the Id. Load must apply the saved filters and
 * the Ori rules before it runs the automatic search, because the search reads the controls'
 * current state.
 */
using FacturacionWindows.Services.Uso;
using System;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class BuscarProveedores : FormBase
    {
        /// <summary>
        /// InitializeComponent runs first so the controls exist before the FormBase display options
        /// are set.
        /// </summary>
        public BuscarProveedores()
        {
            InitializeComponent();
            this.MostrarMenu = false;
            this.MostrarBotonCerrar = true;
            this.ItemMenuActivo = MenuItemActivo.Ninguno;
        }

        #region EVENTOS

        private void BuscarProveedores_Load(object sender, EventArgs e)
        {
            try
            {
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);

                //// Por defecto se cargara el estado todos
                ddlActivo.SelectedIndex = Convert.ToInt32(Enumeradores.EstadosProveedor.Todos);

                /// Campos de busqueda al retornar a este formulario
                if (VariablesGlobales.BProvNumIdentidad != null)
                {
                    txtNumIdentidad.Text = VariablesGlobales.BProvNumIdentidad;
                }

                if (VariablesGlobales.BProvNombreComercial != null)
                {
                    txtNombreComercial.Text = VariablesGlobales.BProvNombreComercial;
                }

                if (VariablesGlobales.BProvActivo != null)
                {
                    if (VariablesGlobales.BProvActivo == true)
                    {
                        //true->1->Activo
                        ddlActivo.SelectedIndex = Convert.ToInt32(Enumeradores.EstadosProveedor.Activo);
                    }
                    else if (VariablesGlobales.BProvActivo == false)
                    {
                        //false->2->Inactivo
                        ddlActivo.SelectedIndex = Convert.ToInt32(Enumeradores.EstadosProveedor.Inactivo);
                    }
                }

                /// Llamado desde alguno de estos Ori:
                //// Busqueda desde un tercero... en el cual se requiere que el estado del proveedor sea ACTIVO, y en caso contrario se retornara
                //// un mensaje de error indicando que el proveedor esta INACTIVO.

                // (NO SE DEBE PERMITIR CAMBIAR EL ESTADO: ACTIVO)
                //// ori= ids: Busqueda desde ingresarDocumentosoporte

                // (SI SE DEBE PERMITIR CAMBIAR EL ESTADO)
                //// ori= bds: Busqueda desde buscarDocumentosSoporte

                // (SI SE DEBE PERMITIR CAMBIAR EL ESTADO)
                //// ori2= fcompra: Busqueda desde BuscarFacturasCompra

                // (SI SE DEBE PERMITIR CAMBIAR EL ESTADO)
                //// ori = ice-pagadoa: Busqueda desde ingresarCE-pagadoa

                if (VariablesGlobales.Ori != null)
                {
                    // With ids, the status is forced to Activo and the combo is locked, even if
                    // the saved filter was Inactivo, so only active suppliers can be searched.
                    if (VariablesGlobales.Ori == "ids")
                    {
                        ddlActivo.SelectedIndex = Convert.ToInt32(Enumeradores.EstadosProveedor.Activo);
                        ddlActivo.Enabled = false;
                    }
                    else if (VariablesGlobales.Ori == "bds")
                    {
                        ddlActivo.SelectedIndex = Convert.ToInt32(Enumeradores.EstadosProveedor.Todos);
                    }
                }

                // The flag is set only by a successful btnBuscar_Click, so the first opening shows
                // an empty grid until the user searches, and later openings repeat the last
                // search.
                if (VariablesGlobales.BusquedaProveedores == true)
                {
                    //// Buscar al entrar al formulario
                    btnBuscar_Click(new Object(), new EventArgs());
                }

                //// Poner el foco en: Nombre Comercial
                this.ActiveControl = txtNombreComercial;
            }
            catch (Exception ex)
            {
                // Any failure during loading is shown as a message, and the form stays open with
                // whatever state had been reached.
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// The designer sets KeyPreview, so the form receives Escape and F12 before the focused
        /// control does.
        /// </summary>
        private void BuscarProveedores_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Escape)
                    Utilidadess.CerrarFormulario(this);

                else if (e.KeyCode == Keys.F12)
                    btnBuscar_Click(new object(), new EventArgs());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        #region BOTONES

        /// <summary>
        /// Builds a Logica.Proveedores filter object from the controls, runs ConsultarProveedores
        /// and binds its DT to the grid. The saved filters are cleared first, so only filters used
        /// by this search survive. A blank box leaves its property unset, so that field is not
        /// filtered. The query uses trimmed text but the untrimmed text is saved: "  abc " queries
        /// "abc" and is restored as "  abc ".
        /// </summary>
        private void btnBuscar_Click(object sender, EventArgs e)
        {
            // The whole search runs inside the disposable scope returned by UsageMonitor.Enter,
            // including the catch.
            using (UsageMonitor.Enter(this, sender, "btnBuscar"))
            {
                try
                {
                    //// Busqueda con o sin filtros
                    //// Limpiar VariablesGlobales de Busqueda
                    VariablesGlobales.BProvNumIdentidad = null;
                    VariablesGlobales.BProvNombreComercial = null;
                    VariablesGlobales.BProvActivo = null;

                    Logica.Proveedores datosx = new Logica.Proveedores();

                    if (txtNombreComercial.Text.Trim().Length > 0)
                    {
                        datosx.NombreComercial = txtNombreComercial.Text.Trim();
                        VariablesGlobales.BProvNombreComercial = txtNombreComercial.Text;
                    }

                    if (txtNumIdentidad.Text.Trim().Length > 0)
                    {
                        datosx.NumIdentidad = txtNumIdentidad.Text.Trim();
                        VariablesGlobales.BProvNumIdentidad = txtNumIdentidad.Text;
                    }

                    if (ddlActivo.SelectedIndex != Convert.ToInt32(Enumeradores.EstadosProveedor.Todos))
                    {
                        if (ddlActivo.SelectedIndex == Convert.ToInt32(Enumeradores.EstadosProveedor.Activo)) //ACTIVO
                        {
                            datosx.Activo = true;
                            VariablesGlobales.BProvActivo = true;
                        }
                        else if (ddlActivo.SelectedIndex == Convert.ToInt32(Enumeradores.EstadosProveedor.Inactivo))//INACTIVO
                        {
                            datosx.Activo = false;
                            VariablesGlobales.BProvActivo = false;
                        }
                    }
                    //// Ejecutar la busqueda
                    datosx.ConsultarProveedores();

                    //// Cargar la grilla con el resultado de la busqueda
                    grvProveedores.DataSource = datosx.DT;
                    // This is reached only after the query and the binding succeed. If the search
                    // throws, the flag keeps its old value, but the saved filters stay cleared.
                    VariablesGlobales.BusquedaProveedores = true;

                    //Formatear columnas de la grilla
                    FormatearColumnasGrilla();

                    //// Cambiar el foco a la grilla
                    grvProveedores.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        #endregion

        #region TEXTBOX

        /// <summary>
        /// Handles Enter (character 13) in the two search boxes. It searches only when at least one
        /// box has text. When both are blank, it moves focus to the grid if it already has rows,
        /// otherwise to the search button. The status combo alone never starts a search from here.
        /// </summary>
        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == Convert.ToChar(13))
                {
                    if (((TextBox)sender).Name == "txtNumIdentidad" || ((TextBox)sender).Name == "txtNombreComercial")
                    {
                        if (!string.IsNullOrWhiteSpace(txtNumIdentidad.Text) || !string.IsNullOrWhiteSpace(txtNombreComercial.Text))
                        {
                            //// Buscar
                            btnBuscar_Click(new Object(), new EventArgs());

                            grvProveedores.Focus();
                        }
                        else
                        {
                            //// Nada esta relleno: cambia el foco a la grilla si hay resultados de la busqueda
                            if (grvProveedores.Rows.Count > 0)
                                grvProveedores.Focus();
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

        #endregion

        #region GRILLA

        /// <summary>
        /// A RowIndex of -1 is the header row, so double-clicking a column header selects nothing.
        /// </summary>
        private void grvProveedores_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex >= 0)
                    SeleccionarFila(e.RowIndex);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// SuppressKeyPress stops the grid's own Enter handling, which would move to the next row,
        /// so the row passed on is the highlighted one. With an empty grid, CurrentRow is null, and
        /// the resulting exception is reported by the catch.
        /// </summary>
        private void grvProveedores_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter)
                {
                    e.SuppressKeyPress = true;
                    SeleccionarFila(((DataGridView)sender).CurrentRow.Index);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        #endregion

        #endregion

        #region METODOS

        /// <summary>
        /// Must run after the DataSource is set, because the columns are generated from the DT
        /// columns and are looked up by those names. A name missing from the result would throw
        /// inside btnBuscar_Click's try block and be reported there.
        /// </summary>
        private void FormatearColumnasGrilla()
        {
            grvProveedores.Columns["Id"].Visible = false;
            grvProveedores.Columns["IdEmpresa"].Visible = false;
            grvProveedores.Columns["IdTipoIdentidad"].Visible = false;
            grvProveedores.Columns["IdCiudad"].Visible = false;
            grvProveedores.Columns["NombreCompleto"].Visible = false;
            grvProveedores.Columns["Vereda"].Visible = false;
            grvProveedores.Columns["Activo"].Visible = false;
            grvProveedores.Columns["IdUsuarioInserto"].Visible = false;
            grvProveedores.Columns["FechaInserto"].Visible = false;
            grvProveedores.Columns["IdUsuarioMOdifico"].Visible = false;
            grvProveedores.Columns["FechaModifico"].Visible = false;

            grvProveedores.Columns["NombreComercial"].HeaderText = "NOMBRE";
            grvProveedores.Columns["RazonSocial"].HeaderText = "RAZÓN SOCIAL";
            grvProveedores.Columns["TipoIdentidad"].HeaderText = "TIPO IDENTIDAD";
            grvProveedores.Columns["NumIdentidad"].HeaderText = "NUM. IDENTIDAD";
            grvProveedores.Columns["Ciudad"].HeaderText = "CIUDAD";
            grvProveedores.Columns["CiudadVereda"].HeaderText = "DEPTO-MPIO-VEREDA";
            grvProveedores.Columns["ActivoSiNo"].HeaderText = "ACTIVO";
        }

        /// <summary>
        /// Casts the row's Id cell to int, so the cell must hold a boxed int. The branches are
        /// tested in order, and only fcompra is matched through either Ori or Ori2. The target form
        /// is taken from its VariablesGlobales field and cast to its concrete type, so that field
        /// must already hold an instance of that type.
        /// </summary>
        private void SeleccionarFila(int intIndex)
        {
            if (VariablesGlobales.Ori == "fcompra" || VariablesGlobales.Ori2 == "fcompra")
            {
                ((BuscarFacturasCompra)VariablesGlobales.FormBuscarFacturasCompra).CargarComboProveedores((int)grvProveedores.Rows[intIndex].Cells["Id"].Value);
            }
            else if (VariablesGlobales.Ori == "ice-pagadoa")
            {
                ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboPagadoA((int)grvProveedores.Rows[intIndex].Cells["Id"].Value);
            }
            else if (VariablesGlobales.Ori == "bce")
            {
                ((BuscarCE)VariablesGlobales.FormBuscarCE).CargarComboPagadoA((int)grvProveedores.Rows[intIndex].Cells["Id"].Value);
            }
            else if (VariablesGlobales.Ori == "ids")
            {
                ((IngresarDocumentoSoporte)VariablesGlobales.FormIngresarDocumentoSoporte).CargarComboProveedor((int)grvProveedores.Rows[intIndex].Cells["Id"].Value);
            }
            else if (VariablesGlobales.Ori == "bds")
            {
                ((BuscarDocumentosSoporteElectronicos)VariablesGlobales.FormBuscarDocumentosSoporte).CargarComboProveedor((int)grvProveedores.Rows[intIndex].Cells["Id"].Value);
            }

            // The form closes after every branch, including when no origin matched and no Id was
            // passed on.
            Utilidadess.CerrarFormulario(this);
        }

        #endregion
    }
}
