/*
 * A quick client entry form. On load it fills the identity-document-type combo from the
 * Enumeradores.TiposDocumentoIdentidad values, preselecting CC, and fills the city combo from
 * Logica.Ciudades. On save it requires a document number, copies the fields into a
 * Logica.Clientes, and calls IngresarClientes. When VariablesGlobales.Ori is "ifventa", it then
 * hands the generated id back to the open sales invoice form and closes. Any exception is shown in
 * a message box and leaves the form open.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace FacturacionWindows
{
    /// <summary>
    /// Ingreso rápido de un cliente desde la factura de venta: lo guarda y lo deja elegido en la
    /// factura abierta (Ori "ifventa").
    /// </summary>
    public partial class IngresarCliente : FormBase
    {
        private ComboBox ddlTipoDocumentoIdentidad;
        private TextBox txtNumeroDocumentoIdentidad;
        private TextBox txtNombres;
        private TextBox txtApellidos;
        private TextBox txtRazonSocial;
        private TextBox txtNombreComercial;
        private TextBox txtDireccion;
        private TextBox txtTelefono;
        private TextBox txtEmail;
        private ComboBox ddlCiudades;
        private Button btnGuardar;

        public IngresarCliente()
        {
            InitializeComponent();
            this.MostrarMenu = false;
            this.MostrarBotonCerrar = true;
            this.ItemMenuActivo = MenuItemActivo.Ninguno;
        }

        private void IngresarCliente_Load(object sender, EventArgs e)
        {
            try
            {
                // The table is built by hand so that the combo's ValueMember "Id" and
                // DisplayMember "Nombre", set in InitializeComponent, bind to it. Each enum member
                // becomes one row holding its integer value and its name.
                DataTable tipos = new DataTable();
                tipos.Columns.Add("Id", typeof(int));
                tipos.Columns.Add("Nombre");
                foreach (Enumeradores.TiposDocumentoIdentidad tipo in Enum.GetValues(typeof(Enumeradores.TiposDocumentoIdentidad)))
                    tipos.Rows.Add((int)tipo, tipo.ToString());
                ddlTipoDocumentoIdentidad.DataSource = tipos;
                // Selecting by value works here only because the DataSource was assigned just
                // before.
                ddlTipoDocumentoIdentidad.SelectedValue = Convert.ToInt32(Enumeradores.TiposDocumentoIdentidad.CC);
                Logica.Ciudades objCiudades = new Logica.Ciudades();
                objCiudades.ConsultarCiudades();
                ddlCiudades.DataSource = objCiudades.DT;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnGuardar_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the document number is checked, and Trim rejects a number made only of
                // spaces. Every other text field may be saved empty.
                if (txtNumeroDocumentoIdentidad.Text.Trim().Length == 0)
                {
                    MessageBox.Show("El Número de Documento es requerido.");
                    return;
                }
                Logica.Clientes objCliente = new Logica.Clientes();
                objCliente.IdEmpresa = VariablesGlobales.IdEmpresa;
                objCliente.IdTipoDocumentoIdentidad = Convert.ToInt32(ddlTipoDocumentoIdentidad.SelectedValue);
                objCliente.NumeroDocumentoIdentidad = txtNumeroDocumentoIdentidad.Text.Trim();
                objCliente.Nombres = txtNombres.Text;
                objCliente.Apellidos = txtApellidos.Text;
                objCliente.RazonSocial = txtRazonSocial.Text;
                objCliente.NombreComercial = txtNombreComercial.Text;
                objCliente.Direccion = txtDireccion.Text;
                objCliente.Telefono = txtTelefono.Text;
                objCliente.Email = txtEmail.Text;
                // With no city selected, IdCiudad keeps whatever value Logica.Clientes starts
                // with.
                if (ddlCiudades.SelectedValue != null) objCliente.IdCiudad = Convert.ToInt32(ddlCiudades.SelectedValue);
                objCliente.Activo = true;
                objCliente.IdUsuarioInserto = VariablesGlobales.IdUsuario;
                objCliente.IdUsuarioModifico = VariablesGlobales.IdUsuario;
                objCliente.IngresarClientes();
                // IdGenerado is read after IngresarClientes and passed to CargarComboClientes, so
                // the invoice form reloads its clients with the new one.
                if (VariablesGlobales.Ori == "ifventa")
                    ((IngresarFacturasVenta)VariablesGlobales.FormIngresarFacturaVenta).CargarComboClientes(objCliente.IdGenerado);
                // The form closes only when the save and the callback both finish without an
                // exception.
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Each control i goes to y = 40 + 28 * i and gets TabIndex i, so tab order follows the
        /// vertical order; for example btnGuardar, at index 10, lands at y = 320.
        /// </summary>
        private void InitializeComponent()
        {
            this.ddlTipoDocumentoIdentidad = new System.Windows.Forms.ComboBox();
            this.txtNumeroDocumentoIdentidad = new System.Windows.Forms.TextBox();
            this.txtNombres = new System.Windows.Forms.TextBox();
            this.txtApellidos = new System.Windows.Forms.TextBox();
            this.txtRazonSocial = new System.Windows.Forms.TextBox();
            this.txtNombreComercial = new System.Windows.Forms.TextBox();
            this.txtDireccion = new System.Windows.Forms.TextBox();
            this.txtTelefono = new System.Windows.Forms.TextBox();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.ddlCiudades = new System.Windows.Forms.ComboBox();
            this.btnGuardar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            Control[] campos = { ddlTipoDocumentoIdentidad, txtNumeroDocumentoIdentidad, txtNombres, txtApellidos, txtRazonSocial,
                txtNombreComercial, txtDireccion, txtTelefono, txtEmail, ddlCiudades, btnGuardar };
            string[] nombres = { "ddlTipoDocumentoIdentidad", "txtNumeroDocumentoIdentidad", "txtNombres", "txtApellidos", "txtRazonSocial",
                "txtNombreComercial", "txtDireccion", "txtTelefono", "txtEmail", "ddlCiudades", "btnGuardar" };
            for (int i = 0; i < campos.Length; i++)
            {
                campos[i].Name = nombres[i];
                campos[i].Location = new System.Drawing.Point(10, 40 + 28 * i);
                campos[i].Size = new System.Drawing.Size(300, 23);
                campos[i].TabIndex = i;
                this.Controls.Add(campos[i]);
            }
            this.ddlTipoDocumentoIdentidad.DisplayMember = "Nombre";
            this.ddlTipoDocumentoIdentidad.ValueMember = "Id";
            this.ddlTipoDocumentoIdentidad.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlCiudades.DisplayMember = "Ciudad";
            this.ddlCiudades.ValueMember = "Id";
            this.ddlCiudades.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.btnGuardar.Text = "Guardar";
            this.btnGuardar.Click += this.btnGuardar_Click;
            this.ClientSize = new System.Drawing.Size(330, 360);
            this.Name = "IngresarCliente";
            this.Text = "Ingresar Cliente";
            this.Load += this.IngresarCliente_Load;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
