/*
 * Searches support documents either by exact number or by a date range, optionally narrowed to one
 * supplier, and binds the result to a read-only grid. The supplier picker is opened with
 * VariablesGlobales.Ori set to "bds" and this form stored in FormBuscarDocumentosSoporte. This is
 * the same pair the other search screens read to hand a chosen id back, which is why
 * CargarComboProveedor is public.
 */
using FacturacionWindows.Services.Uso;
using System;
using System.Data;
using System.Windows.Forms;

namespace FacturacionWindows
{
    /// <summary>
    /// Búsqueda de documentos soporte por número, rango de fechas y proveedor, con
    /// Logica.DocumentosSoporte.ConsultarDocumentosSoporte.
    /// </summary>
    public class BuscarDocumentosSoporteElectronicos : FormBase
    {
        private TextBox txtNumero;
        private DateTimePicker txtFechaInicial;
        private DateTimePicker txtFechaFinal;
        private ComboBox ddlProveedores;
        private Button btnBuscarProveedor;
        private Button btnBuscarDocumentosSoporte;
        private DataGridView grvDocumentosSoporte;

        public BuscarDocumentosSoporteElectronicos()
        {
            InitializeComponent();
            MostrarMenu = true;
            MostrarBotonCerrar = false;
            ItemMenuActivo = MenuItemActivo.BuscarDocumentosSoporte;
        }

        private void BuscarDocumentosSoporteElectronicos_Load(object sender, EventArgs e)
        {
            try
            {
                Text = Utilidadess.AgregaVersionTextoBarraTitulo(Text);
                CargarComboProveedor(-1);
                txtFechaInicial.Value = DateTime.Now.Date;
                txtFechaFinal.Value = DateTime.Now.Date;
                ActiveControl = txtNumero;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void BuscarDocumentosSoporteElectronicos_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so F12 runs the search from any control on the form.
            if (e.KeyCode == Keys.F12)
                btnBuscarDocumentosSoporte_Click(new object(), new EventArgs());
        }

        public void CargarComboProveedor(int intValueMember = -1)
        {
            Logica.Proveedores obj = new Logica.Proveedores();
            obj.Id = intValueMember;
            obj.ConsultarProveedores();
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                // The extra row is keyed by the combo's ValueMember and DisplayMember (Id,
                // NombreComercial), so the DataTable must have both columns.
                dtRow[ddlProveedores.ValueMember] = "-1";
                dtRow[ddlProveedores.DisplayMember] = "TODOS";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }
            ddlProveedores.DataSource = obj.DT;
        }

        private void btnBuscarProveedor_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarProveedor)))
            try
            {
                VariablesGlobales.Ori = "bds";
                VariablesGlobales.FormBuscarDocumentosSoporte = this;
                BuscarProveedores buscarProveedores = new BuscarProveedores();
                buscarProveedores.ShowDialog();
                // Ori is cleared once the modal dialog returns, so a stale value cannot route a
                // later selection to this form.
                VariablesGlobales.Ori = null;
                btnBuscarDocumentosSoporte.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarDocumentosSoporte_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarDocumentosSoporte)))
            try
            {
                Logica.DocumentosSoporte datos = new Logica.DocumentosSoporte();
                // A typed number takes priority and the date range is then ignored. It is trimmed
                // and upper-cased, so " ds-12 " becomes "DS-12".
                if (txtNumero.Text.Trim().Length > 0)
                    datos.NumeroExacto = txtNumero.Text.Trim().ToUpper();
                else
                {
                    datos.FechaInicial = txtFechaInicial.Value.Date;
                    datos.FechaFinal = txtFechaFinal.Value.Date;
                }
                if (ddlProveedores.SelectedValue != null && ddlProveedores.SelectedValue.ToString() != "-1")
                    datos.IdProveedor = Convert.ToInt32(ddlProveedores.SelectedValue);
                datos.ConsultarDocumentosSoporte();
                // If the query throws, the grid keeps its previous results and only the message
                // box shows.
                grvDocumentosSoporte.DataSource = datos.DT;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void InitializeComponent()
        {
            this.txtNumero = new System.Windows.Forms.TextBox();
            this.txtFechaInicial = new System.Windows.Forms.DateTimePicker();
            this.txtFechaFinal = new System.Windows.Forms.DateTimePicker();
            this.ddlProveedores = new System.Windows.Forms.ComboBox();
            this.btnBuscarProveedor = new System.Windows.Forms.Button();
            this.btnBuscarDocumentosSoporte = new System.Windows.Forms.Button();
            this.grvDocumentosSoporte = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.grvDocumentosSoporte)).BeginInit();
            this.SuspendLayout();
            this.Controls.Add(new Label { Text = "Número", Location = new System.Drawing.Point(12, 37), AutoSize = true });
            this.txtNumero.Location = new System.Drawing.Point(110, 34);
            this.txtNumero.Name = "txtNumero";
            this.txtNumero.Size = new System.Drawing.Size(160, 20);
            this.Controls.Add(new Label { Text = "Desde / hasta", Location = new System.Drawing.Point(12, 65), AutoSize = true });
            this.txtFechaInicial.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.txtFechaInicial.Location = new System.Drawing.Point(110, 62);
            this.txtFechaInicial.Name = "txtFechaInicial";
            this.txtFechaInicial.Size = new System.Drawing.Size(120, 20);
            this.txtFechaFinal.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.txtFechaFinal.Location = new System.Drawing.Point(240, 62);
            this.txtFechaFinal.Name = "txtFechaFinal";
            this.txtFechaFinal.Size = new System.Drawing.Size(120, 20);
            this.Controls.Add(new Label { Text = "Proveedor", Location = new System.Drawing.Point(12, 93), AutoSize = true });
            this.ddlProveedores.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlProveedores.DisplayMember = "NombreComercial";
            this.ddlProveedores.ValueMember = "Id";
            this.ddlProveedores.Location = new System.Drawing.Point(110, 90);
            this.ddlProveedores.Name = "ddlProveedores";
            this.ddlProveedores.Size = new System.Drawing.Size(340, 21);
            this.btnBuscarProveedor.Location = new System.Drawing.Point(456, 89);
            this.btnBuscarProveedor.Name = "btnBuscarProveedor";
            this.btnBuscarProveedor.Size = new System.Drawing.Size(40, 23);
            this.btnBuscarProveedor.Text = "...";
            this.btnBuscarProveedor.Click += new System.EventHandler(this.btnBuscarProveedor_Click);
            this.btnBuscarDocumentosSoporte.Location = new System.Drawing.Point(510, 89);
            this.btnBuscarDocumentosSoporte.Name = "btnBuscarDocumentosSoporte";
            this.btnBuscarDocumentosSoporte.Size = new System.Drawing.Size(120, 23);
            this.btnBuscarDocumentosSoporte.Text = "&Buscar (F12)";
            this.btnBuscarDocumentosSoporte.Click += new System.EventHandler(this.btnBuscarDocumentosSoporte_Click);
            this.grvDocumentosSoporte.AllowUserToAddRows = false;
            this.grvDocumentosSoporte.AllowUserToDeleteRows = false;
            this.grvDocumentosSoporte.ReadOnly = true;
            this.grvDocumentosSoporte.Location = new System.Drawing.Point(12, 122);
            this.grvDocumentosSoporte.Name = "grvDocumentosSoporte";
            this.grvDocumentosSoporte.Size = new System.Drawing.Size(860, 330);
            this.ClientSize = new System.Drawing.Size(884, 464);
            this.Controls.Add(this.txtNumero);
            this.Controls.Add(this.txtFechaInicial);
            this.Controls.Add(this.txtFechaFinal);
            this.Controls.Add(this.ddlProveedores);
            this.Controls.Add(this.btnBuscarProveedor);
            this.Controls.Add(this.btnBuscarDocumentosSoporte);
            this.Controls.Add(this.grvDocumentosSoporte);
            this.KeyPreview = true;
            this.Name = "BuscarDocumentosSoporteElectronicos";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Buscar Documentos Soporte Electrónicos";
            this.Load += new System.EventHandler(this.BuscarDocumentosSoporteElectronicos_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BuscarDocumentosSoporteElectronicos_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.grvDocumentosSoporte)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
