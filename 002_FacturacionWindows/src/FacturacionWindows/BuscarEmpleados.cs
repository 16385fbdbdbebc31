using FacturacionWindows.Services.Uso;
using System;
using System.Windows.Forms;

namespace FacturacionWindows
{
    /// <summary>
    /// Búsqueda de empleados; la fila elegida se entrega a la pantalla que indica VariablesGlobales.Ori.
    /// </summary>
    public class BuscarEmpleados : FormBase
    {
        private TextBox txtNombreCompleto;
        private TextBox txtNumIdentidad;
        private Button btnBuscar;
        private DataGridView grvEmpleados;

        public BuscarEmpleados()
        {
            InitializeComponent();
            this.MostrarMenu = false;
            this.MostrarBotonCerrar = true;
            this.ItemMenuActivo = MenuItemActivo.Ninguno;
        }

        private void BuscarEmpleados_Load(object sender, EventArgs e)
        {
            try
            {
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
                this.ActiveControl = txtNombreCompleto;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void BuscarEmpleados_KeyDown(object sender, KeyEventArgs e)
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
                    Logica.Empleados datos = new Logica.Empleados();
                    if (txtNombreCompleto.Text.Trim().Length > 0)
                        datos.NombreCompleto = txtNombreCompleto.Text.Trim();
                    if (txtNumIdentidad.Text.Trim().Length > 0)
                        datos.NumIdentidad = txtNumIdentidad.Text.Trim();
                    datos.ConsultarEmpleados();
                    grvEmpleados.DataSource = datos.DT;
                    grvEmpleados.Focus();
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

        private void grvEmpleados_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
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

        private void grvEmpleados_KeyDown(object sender, KeyEventArgs e)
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
            int id = Convert.ToInt32(grvEmpleados.Rows[intIndex].Cells["Id"].Value);
            if (VariablesGlobales.Ori == "ice-pagadoa")
                ((IngresarCE)VariablesGlobales.FormIngresarCE).CargarComboPagadoA(id);
            else if (VariablesGlobales.Ori == "bce")
                ((BuscarCE)VariablesGlobales.FormBuscarCE).CargarComboPagadoA(id);
            else if (VariablesGlobales.Ori == "inomina")
                ((IngresarNomina)VariablesGlobales.FormIngresarNomina).CargarComboEmpleados(id);
            else if (VariablesGlobales.Ori == "bnomina")
                ((BuscarNominasElectronicas)VariablesGlobales.FormBuscarNominasElectronicas).CargarComboEmpleados(id);
            else if (VariablesGlobales.Ori == "bnc")
                ((BuscarNotasCredito)VariablesGlobales.FormBuscarNotasCredito).CargarComboEmpleadoElaboro(id);

            Utilidadess.CerrarFormulario(this);
        }

        private void InitializeComponent()
        {
            this.txtNombreCompleto = new System.Windows.Forms.TextBox();
            this.txtNumIdentidad = new System.Windows.Forms.TextBox();
            this.btnBuscar = new System.Windows.Forms.Button();
            this.grvEmpleados = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.grvEmpleados)).BeginInit();
            this.SuspendLayout();
            // 
            // txtNombreCompleto
            // 
            this.txtNombreCompleto.Location = new System.Drawing.Point(12, 12);
            this.txtNombreCompleto.Name = "txtNombreCompleto";
            this.txtNombreCompleto.Size = new System.Drawing.Size(300, 20);
            this.txtNombreCompleto.TabIndex = 0;
            this.txtNombreCompleto.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // txtNumIdentidad
            // 
            this.txtNumIdentidad.Location = new System.Drawing.Point(320, 12);
            this.txtNumIdentidad.Name = "txtNumIdentidad";
            this.txtNumIdentidad.Size = new System.Drawing.Size(160, 20);
            this.txtNumIdentidad.TabIndex = 1;
            this.txtNumIdentidad.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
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
            // grvEmpleados
            // 
            this.grvEmpleados.AllowUserToAddRows = false;
            this.grvEmpleados.AllowUserToDeleteRows = false;
            this.grvEmpleados.ReadOnly = true;
            this.grvEmpleados.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvEmpleados.Location = new System.Drawing.Point(12, 42);
            this.grvEmpleados.Name = "grvEmpleados";
            this.grvEmpleados.Size = new System.Drawing.Size(660, 300);
            this.grvEmpleados.TabIndex = 3;
            this.grvEmpleados.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grvEmpleados_CellDoubleClick);
            this.grvEmpleados.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grvEmpleados_KeyDown);
            // 
            // BuscarEmpleados
            // 
            this.ClientSize = new System.Drawing.Size(684, 354);
            this.Controls.Add(this.txtNombreCompleto);
            this.Controls.Add(this.txtNumIdentidad);
            this.Controls.Add(this.btnBuscar);
            this.Controls.Add(this.grvEmpleados);
            this.KeyPreview = true;
            this.Name = "BuscarEmpleados";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Buscar Empleados";
            this.Load += new System.EventHandler(this.BuscarEmpleados_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BuscarEmpleados_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.grvEmpleados)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
