using FacturacionWindows.Services.Uso;
using System;
using System.Windows.Forms;

namespace FacturacionWindows
{
    /// <summary>
    /// Búsqueda de ciudades; la fila elegida se entrega a la pantalla que indica VariablesGlobales.Ori.
    /// </summary>
    public class BuscarCiudades : FormBase
    {
        private TextBox txtMpio;
        private TextBox txtDepto;
        private Button btnBuscar;
        private DataGridView grvCiudades;

        public BuscarCiudades()
        {
            InitializeComponent();
            this.MostrarMenu = false;
            this.MostrarBotonCerrar = true;
            this.ItemMenuActivo = MenuItemActivo.Ninguno;
        }

        private void BuscarCiudades_Load(object sender, EventArgs e)
        {
            try
            {
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
                this.ActiveControl = txtMpio;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void BuscarCiudades_KeyDown(object sender, KeyEventArgs e)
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

        private void btnBuscar_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBuscar"))
            {
                try
                {
                    Logica.Ciudades datos = new Logica.Ciudades();
                    if (txtMpio.Text.Trim().Length > 0)
                        datos.Mpio = txtMpio.Text.Trim();
                    if (txtDepto.Text.Trim().Length > 0)
                        datos.Depto = txtDepto.Text.Trim();
                    datos.ConsultarCiudades();
                    grvCiudades.DataSource = datos.DT;
                    grvCiudades.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == Convert.ToChar(13))
                btnBuscar_Click(new object(), new EventArgs());
        }

        private void grvCiudades_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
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

        private void grvCiudades_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter && ((DataGridView)sender).CurrentRow != null)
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

        private void SeleccionarFila(int intIndex)
        {
            int id = Convert.ToInt32(grvCiudades.Rows[intIndex].Cells["Id"].Value);
            if (VariablesGlobales.Ori == "ice")
                ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboCiudades(id);
            else if (VariablesGlobales.Ori == "ici")
                ((IngresarCI)VariablesGlobales.FormIngresarCI).CargarComboCiudades(id);
            else if (VariablesGlobales.Ori == "ici-otro")
                ((IngresarCI)VariablesGlobales.FormIngresarCI).CargarComboCiudadesOtro(id);

            Utilidadess.CerrarFormulario(this);
        }

        private void InitializeComponent()
        {
            this.txtMpio = new System.Windows.Forms.TextBox();
            this.txtDepto = new System.Windows.Forms.TextBox();
            this.btnBuscar = new System.Windows.Forms.Button();
            this.grvCiudades = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.grvCiudades)).BeginInit();
            this.SuspendLayout();
            // 
            // txtMpio
            // 
            this.txtMpio.Location = new System.Drawing.Point(12, 12);
            this.txtMpio.Name = "txtMpio";
            this.txtMpio.Size = new System.Drawing.Size(300, 20);
            this.txtMpio.TabIndex = 0;
            this.txtMpio.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // txtDepto
            // 
            this.txtDepto.Location = new System.Drawing.Point(320, 12);
            this.txtDepto.Name = "txtDepto";
            this.txtDepto.Size = new System.Drawing.Size(160, 20);
            this.txtDepto.TabIndex = 1;
            this.txtDepto.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // btnBuscar
            // 
            this.btnBuscar.Location = new System.Drawing.Point(488, 10);
            this.btnBuscar.Name = "btnBuscar";
            this.btnBuscar.Size = new System.Drawing.Size(100, 24);
            this.btnBuscar.TabIndex = 2;
            this.btnBuscar.Text = "&Buscar (F12)";
            this.btnBuscar.Click += new System.EventHandler(this.btnBuscar_Click);
            // 
            // grvCiudades
            // 
            this.grvCiudades.AllowUserToAddRows = false;
            this.grvCiudades.AllowUserToDeleteRows = false;
            this.grvCiudades.ReadOnly = true;
            this.grvCiudades.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvCiudades.Location = new System.Drawing.Point(12, 42);
            this.grvCiudades.Name = "grvCiudades";
            this.grvCiudades.Size = new System.Drawing.Size(660, 300);
            this.grvCiudades.TabIndex = 3;
            this.grvCiudades.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grvCiudades_CellDoubleClick);
            this.grvCiudades.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grvCiudades_KeyDown);
            // 
            // BuscarCiudades
            // 
            this.ClientSize = new System.Drawing.Size(684, 354);
            this.Controls.Add(this.txtMpio);
            this.Controls.Add(this.txtDepto);
            this.Controls.Add(this.btnBuscar);
            this.Controls.Add(this.grvCiudades);
            this.KeyPreview = true;
            this.Name = "BuscarCiudades";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Buscar Ciudades";
            this.Load += new System.EventHandler(this.BuscarCiudades_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BuscarCiudades_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.grvCiudades)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
