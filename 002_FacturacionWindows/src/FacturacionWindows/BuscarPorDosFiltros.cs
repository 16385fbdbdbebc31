/*
 * Shared search form for two text filters, with a results grid whose rows can be chosen. Enter in
 * either text box, the F12 key or the button runs a search. The search passes both texts, trimmed,
 * to the subclass's Consultar and binds the returned table to the grid. Double-clicking a row, or
 * pressing Enter on the grid, reads that row's "Id" cell and hands it to Entregar, then closes the
 * form. Escape closes the form without handing anything over.
 */
using FacturacionWindows.Services.Uso;
using System;
using System.Data;
using System.Windows.Forms;

namespace FacturacionWindows
{
    /// <summary>
    /// Búsqueda por dos textos; cada pantalla dice qué consulta (Consultar) y a quién entrega el Id
    /// de la fila elegida (Entregar), según VariablesGlobales.Ori.
    /// </summary>
    public abstract class BuscarPorDosFiltros : FormBase
    {
        private TextBox txtFiltro1;
        private TextBox txtFiltro2;
        private Button btnBuscar;
        private DataGridView grvResultados;

        /// <summary>
        /// The nombre, filtro1, filtro2 and grilla arguments become the Name of the form and its
        /// controls; only titulo is shown, as the window caption.
        /// </summary>
        protected BuscarPorDosFiltros(string nombre, string titulo, string filtro1, string filtro2, string grilla)
        {
            InitializeComponent(nombre, titulo, filtro1, filtro2, grilla);
            this.MostrarMenu = false;
            this.MostrarBotonCerrar = true;
            this.ItemMenuActivo = MenuItemActivo.Ninguno;
        }

        /// <summary>
        /// Receives both texts already trimmed. The returned table must have an "Id" column, or
        /// choosing a row throws and the error is shown in a message box.
        /// </summary>
        protected abstract DataTable Consultar(string filtro1, string filtro2);

        protected abstract void Entregar(int id);

        private void Buscar_Load(object sender, EventArgs e)
        {
            try
            {
                // Runs on Load, after InitializeComponent has set Text to titulo, so the version
                // is appended to the caption passed in.
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
                this.ActiveControl = txtFiltro1;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void Buscar_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // KeyPreview is true, so Escape and F12 reach this handler even while a text box
                // or the grid has focus.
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
            // The search runs inside the scope that UsageMonitor.Enter returns, which is disposed
            // when the block ends, including on error. When the search comes from F12 or Enter,
            // sender is a plain new object().
            using (UsageMonitor.Enter(this, sender, "btnBuscar"))
            {
                try
                {
                    // If Consultar throws, the grid keeps its previous DataSource and only the
                    // message is shown.
                    grvResultados.DataSource = Consultar(txtFiltro1.Text.Trim(), txtFiltro2.Text.Trim());
                    grvResultados.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 13 is the carriage return that the Enter key sends.
            if (e.KeyChar == Convert.ToChar(13))
                btnBuscar_Click(new object(), new EventArgs());
        }

        private void grvResultados_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // RowIndex is -1 for the header row, so a double-click on a header is ignored.
                if (e.RowIndex >= 0)
                    SeleccionarFila(e.RowIndex);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void grvResultados_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter && ((DataGridView)sender).CurrentRow != null)
                {
                    // Stops the grid from also handling Enter, which would move the current row
                    // down.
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
            // Entregar runs before the form closes, so the receiver gets the Id while this form
            // still exists. A DBNull or non-numeric Id makes Convert.ToInt32 throw, and the
            // calling handler shows the error.
            Entregar(Convert.ToInt32(grvResultados.Rows[intIndex].Cells["Id"].Value));
            Utilidadess.CerrarFormulario(this);
        }

        private void InitializeComponent(string nombre, string titulo, string filtro1, string filtro2, string grilla)
        {
            this.txtFiltro1 = new System.Windows.Forms.TextBox();
            this.txtFiltro2 = new System.Windows.Forms.TextBox();
            this.btnBuscar = new System.Windows.Forms.Button();
            this.grvResultados = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.grvResultados)).BeginInit();
            this.SuspendLayout();
            // 
            // txtFiltro1
            // 
            this.txtFiltro1.Location = new System.Drawing.Point(12, 12);
            this.txtFiltro1.Name = filtro1;
            this.txtFiltro1.Size = new System.Drawing.Size(300, 20);
            this.txtFiltro1.TabIndex = 0;
            this.txtFiltro1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // txtFiltro2
            // 
            this.txtFiltro2.Location = new System.Drawing.Point(320, 12);
            this.txtFiltro2.Name = filtro2;
            this.txtFiltro2.Size = new System.Drawing.Size(160, 20);
            this.txtFiltro2.TabIndex = 1;
            this.txtFiltro2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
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
            // grvResultados
            // 
            this.grvResultados.AllowUserToAddRows = false;
            this.grvResultados.AllowUserToDeleteRows = false;
            this.grvResultados.ReadOnly = true;
            this.grvResultados.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvResultados.Location = new System.Drawing.Point(12, 42);
            this.grvResultados.Name = grilla;
            this.grvResultados.Size = new System.Drawing.Size(660, 300);
            this.grvResultados.TabIndex = 3;
            this.grvResultados.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grvResultados_CellDoubleClick);
            this.grvResultados.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grvResultados_KeyDown);
            // 
            // BuscarPorDosFiltros
            // 
            this.ClientSize = new System.Drawing.Size(684, 354);
            this.Controls.Add(this.txtFiltro1);
            this.Controls.Add(this.txtFiltro2);
            this.Controls.Add(this.btnBuscar);
            this.Controls.Add(this.grvResultados);
            this.KeyPreview = true;
            this.Name = nombre;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = titulo;
            this.Load += new System.EventHandler(this.Buscar_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Buscar_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.grvResultados)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
