/*
 * Search form for services that loads its results as soon as it opens. Each search lists the
 * current company's active services, filtered by name when text is typed. Choosing a row with a
 * double-click or Enter writes its "Codigo" into the open sales invoice form and runs that form's
 * validation handler, then closes this form. Enter in the text box runs the search, through
 * AcceptButton.
 */
using System;
using System.Windows.Forms;

namespace FacturacionWindows
{
    /// <summary>
    /// Búsqueda de servicios: lista los servicios activos cuyo nombre coincide con el texto y
    /// entrega el código del elegido a la factura de venta abierta (Ori "ifventa").
    /// </summary>
    public partial class BuscarServicios : FormBase
    {
        private TextBox txtNombre;
        private Button btnBuscar;
        private DataGridView grvServicios;

        public BuscarServicios()
        {
            InitializeComponent();
            this.MostrarMenu = false;
            this.MostrarBotonCerrar = true;
            this.ItemMenuActivo = MenuItemActivo.Ninguno;
        }

        private void BuscarServicios_Load(object sender, EventArgs e)
        {
            // The text box is still empty on Load, so the first list has every active service of
            // the company.
            btnBuscar_Click(sender, e);
        }

        private void btnBuscar_Click(object sender, EventArgs e)
        {
            try
            {
                Logica.Servicios objServicios = new Logica.Servicios();
                objServicios.IdEmpresa = VariablesGlobales.IdEmpresa;
                objServicios.Activo = true;
                // Only non-blank text sets Nombre, so input made only of spaces searches the same
                // as empty input.
                if (txtNombre.Text.Trim().Length > 0) objServicios.Nombre = txtNombre.Text.Trim();
                objServicios.ConsultarServicios();
                grvServicios.DataSource = objServicios.DT;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void grvServicios_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex -1 is the header row.
            if (e.RowIndex >= 0) SeleccionarFila(e.RowIndex);
        }

        private void grvServicios_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && grvServicios.CurrentRow != null)
            {
                // The key is marked handled before SeleccionarFila closes the form.
                e.Handled = true;
                SeleccionarFila(grvServicios.CurrentRow.Index);
            }
        }

        /// <summary>
        /// La factura busca el servicio por su código, igual que cuando se digita.
        /// </summary>
        private void SeleccionarFila(int intIndex)
        {
            // For any other Ori value nothing is handed over, and the form only closes.
            if (VariablesGlobales.Ori == "ifventa")
            {
                IngresarFacturasVenta factura = (IngresarFacturasVenta)VariablesGlobales.FormIngresarFacturaVenta;
                factura.Codigo = grvServicios.Rows[intIndex].Cells["Codigo"].Value.ToString();
                // Calls the invoice's own validation handler directly, so the code goes through
                // the same lookup as a typed code.
                factura.txtCodigoProductoServicio_Validated(new object(), new EventArgs());
            }
            Close();
        }

        private void InitializeComponent()
        {
            this.txtNombre = new System.Windows.Forms.TextBox();
            this.btnBuscar = new System.Windows.Forms.Button();
            this.grvServicios = new System.Windows.Forms.DataGridView();
            this.SuspendLayout();
            this.txtNombre.Location = new System.Drawing.Point(10, 40);
            this.txtNombre.Size = new System.Drawing.Size(400, 23);
            this.txtNombre.Name = "txtNombre";
            this.btnBuscar.Location = new System.Drawing.Point(420, 40);
            this.btnBuscar.Size = new System.Drawing.Size(120, 23);
            this.btnBuscar.Name = "btnBuscar";
            this.btnBuscar.Text = "Buscar";
            this.btnBuscar.Click += this.btnBuscar_Click;
            this.grvServicios.Location = new System.Drawing.Point(10, 70);
            this.grvServicios.Size = new System.Drawing.Size(760, 380);
            this.grvServicios.Name = "grvServicios";
            this.grvServicios.AllowUserToAddRows = false;
            this.grvServicios.ReadOnly = true;
            this.grvServicios.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvServicios.CellDoubleClick += this.grvServicios_CellDoubleClick;
            this.grvServicios.KeyDown += this.grvServicios_KeyDown;
            this.AcceptButton = this.btnBuscar;
            this.ClientSize = new System.Drawing.Size(780, 460);
            this.Controls.Add(this.txtNombre);
            this.Controls.Add(this.btnBuscar);
            this.Controls.Add(this.grvServicios);
            this.Name = "BuscarServicios";
            this.Text = "Buscar Servicios";
            this.Load += this.BuscarServicios_Load;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
