/*
 * A data entry form for documentos soporte. On load it lists only the active resolutions of type
 * DocumentoSoporte and fills the provider combo with a "-1" placeholder row. The value boxes
 * recalculate withholdings and the net total through CalcularTotales whenever they are validated.
 * Saving, by button or F12, recalculates, validates, copies every field into
 * Logica.DocumentosSoporte, and calls IngresarDocumentosSoporte; when IdGenerado is positive it
 * clears the per-document fields for the next entry. The two search buttons set
 * VariablesGlobales.Ori and register this form in VariablesGlobales.FormIngresarDocumentoSoporte
 * before opening a modal search dialog, and reset Ori once it closes.
 */
using FacturacionWindows.Services.Uso;
using System;
using System.Data;
using System.Windows.Forms;

namespace FacturacionWindows
{
    /// <summary>
    /// Formulario para ingresar documentos soporte (compras a proveedores no obligados a facturar).
    /// Guarda el encabezado y los valores con Logica.DocumentosSoporte.
    /// </summary>
    public class IngresarDocumentoSoporte : FormBase
    {
        private TextBox txtNumero;
        private ComboBox ddlResoluciones;
        private DateTimePicker txtFecha;
        private ComboBox ddlFormaPago;
        private DateTimePicker txtFechaVencimiento;
        private ComboBox ddlProveedores;
        private Button btnBuscarProveedor;
        public ComboBox ddlBasadoEn;
        private Button btnBuscarFacturaCompra;
        private TextBox txtTotalBruto;
        private TextBox txtBaseRetenciones;
        private TextBox txtPorcentajeReteRenta;
        private TextBox txtReteRenta;
        private TextBox txtPorcentajeReteIca;
        private TextBox txtReteIca;
        private TextBox txtTotalNeto;
        private TextBox txtObservaciones;
        private Button btnGuardar;

        public IngresarDocumentoSoporte()
        {
            InitializeComponent();
            MostrarMenu = true;
            MostrarBotonCerrar = false;
            ItemMenuActivo = MenuItemActivo.IngresarDocumentoSoporte;
        }

        private void IngresarDocumentoSoporte_Load(object sender, EventArgs e)
        {
            try
            {
                Text = Utilidadess.AgregaVersionTextoBarraTitulo(Text);
                CargarComboResoluciones();
                CargarComboProveedor(-1);
                ddlFormaPago.SelectedIndex = 0;
                txtFecha.Value = DateTime.Now.Date;
                // Value is set to today before MaxDate, so the current value never lies past the
                // new limit.
                txtFecha.MaxDate = DateTime.Now.Date; //Que no pueda poner fechas futuras
                txtFechaVencimiento.Value = DateTime.Now.Date;
                ActiveControl = txtNumero;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void IngresarDocumentoSoporte_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // KeyPreview, set in InitializeComponent, lets the form see F12 while a child
                // control has focus. The focused box may not have fired Validated yet, so the
                // totals are recalculated before saving.
                if (e.KeyCode == Keys.F12)
                {
                    CalcularTotales();
                    btnGuardar_Click(new object(), new EventArgs());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void CargarComboResoluciones()
        {
            Logica.ResolucionesFacturasVenta obj = new Logica.ResolucionesFacturasVenta();
            obj.ConsultarResolucionesFacturasVentaActivas(VariablesGlobales.Propietario);
            // Solo las resoluciones de documento soporte.
            for (int i = obj.DT.Rows.Count - 1; i >= 0; i--)
            {
                // The Tipo column is compared as text against the enum's integer value turned into
                // a string.
                if (obj.DT.Rows[i]["Tipo"].ToString() != Convert.ToInt32(Enumeradores.TiposResolucionesFacturasVenta.DocumentoSoporte).ToString())
                    obj.DT.Rows.RemoveAt(i);
            }
            ddlResoluciones.DataSource = obj.DT;
        }

        public void CargarComboProveedor(int intValueMember = -1)
        {
            Logica.Proveedores obj = new Logica.Proveedores();
            obj.Id = intValueMember;
            obj.ConsultarProveedores();
            // With -1, a row with value "-1" and text "BUSQUE UN PROVEEDOR" goes in at index 0,
            // and btnGuardar rejects that value. This relies on the ValueMember "Id" and
            // DisplayMember "NombreComercial" set in InitializeComponent being columns of the DT.
            if (intValueMember == -1)
            {
                DataRow dtRow = obj.DT.NewRow();
                dtRow[ddlProveedores.ValueMember] = "-1";
                dtRow[ddlProveedores.DisplayMember] = "BUSQUE UN PROVEEDOR";
                obj.DT.Rows.InsertAt(dtRow, 0);
            }
            ddlProveedores.DataSource = obj.DT;
        }

        private void btnBuscarProveedor_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarProveedor)))
            try
            {
                // Ori and the form reference are set before ShowDialog, which blocks until the
                // dialog closes. Ori is cleared only after that.
                VariablesGlobales.Ori = "ids";
                VariablesGlobales.FormIngresarDocumentoSoporte = this;
                BuscarProveedores buscarProveedores = new BuscarProveedores();
                buscarProveedores.ShowDialog();
                VariablesGlobales.Ori = null;
                txtTotalBruto.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarFacturaCompra_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnBuscarFacturaCompra)))
            try
            {
                VariablesGlobales.Ori = "idsoporte";
                VariablesGlobales.FormIngresarDocumentoSoporte = this;
                BuscarFacturasCompra buscarFacturasCompra = new BuscarFacturasCompra();
                buscarFacturasCompra.ShowDialog();
                VariablesGlobales.Ori = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void txtValores_Validated(object sender, EventArgs e)
        {
            ((TextBox)sender).Text = ((TextBox)sender).Text.Replace('.', ',');
            try
            {
                if (((TextBox)sender).Text.Trim().Length > 0)
                    Convert.ToDecimal(((TextBox)sender).Text);
                CalcularTotales();
            }
            catch (Exception)
            {
                MessageBox.Show("Las cantidades y valores deben ser numéricos positivos.");
                ((TextBox)sender).Text = "";
            }
        }

        private static decimal Valor(TextBox txt)
        {
            // Empty or blank text gives 0; any other text that does not parse throws, and the
            // caller's catch handles it.
            return txt.Text.Trim().Length > 0 ? Convert.ToDecimal(txt.Text) : 0;
        }

        /// <summary>
        /// La clase Logica guarda los valores tal como llegan; aquí se mantienen coherentes:
        /// retenciones = base * porcentaje / 100, total neto = total bruto - retenciones.
        /// </summary>
        private void CalcularTotales()
        {
            // The base is copied from the gross total only while it is empty, so later changes to
            // the gross total do not update a base already filled.
            if (txtBaseRetenciones.Text.Trim().Length == 0)
                txtBaseRetenciones.Text = txtTotalBruto.Text;
            decimal decBase = Valor(txtBaseRetenciones);
            // For example, base 1000000 at 2.5 % gives 25000.00, and at 0.966 % ReteICA gives
            // 9660.00. Each result is rounded to 2 decimals.
            decimal decReteRenta = Decimal.Round(decBase * Valor(txtPorcentajeReteRenta) / 100, 2);
            decimal decReteIca = Decimal.Round(decBase * Valor(txtPorcentajeReteIca) / 100, 2);
            txtReteRenta.Text = decReteRenta.ToString();
            txtReteIca.Text = decReteIca.ToString();
            // Net is taken from the gross total, not the base: 1000000 - 25000 - 9660 = 965340.
            txtTotalNeto.Text = (Valor(txtTotalBruto) - decReteRenta - decReteIca).ToString();
        }

        private void btnGuardar_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, nameof(btnGuardar)))
            try
            {
                // Recalculating first keeps the stored withholdings and net consistent with the
                // inputs. A non-numeric value throws here and is reported by the catch.
                CalcularTotales();
                if (txtNumero.Text.Trim().Length == 0)
                {
                    MessageBox.Show("El Número es requerido.");
                    txtNumero.Focus();
                    return;
                }
                // SelectedValue is null when the filter left no resolution in the list.
                if (ddlResoluciones.SelectedValue == null)
                {
                    MessageBox.Show("La Resolución de Documento Soporte es requerida.");
                    return;
                }
                // The placeholder row counts as no provider.
                if (ddlProveedores.SelectedValue == null || ddlProveedores.SelectedValue.ToString() == "-1")
                {
                    MessageBox.Show("El Proveedor es requerido.");
                    btnBuscarProveedor.Focus();
                    return;
                }
                if (Valor(txtTotalBruto) <= 0)
                {
                    MessageBox.Show("El Total Bruto debe ser mayor que Cero(0).");
                    txtTotalBruto.Focus();
                    return;
                }

                Logica.DocumentosSoporte eDocumento = new Logica.DocumentosSoporte();
                eDocumento.Numero = txtNumero.Text;
                eDocumento.IdResolucion = Convert.ToInt32(ddlResoluciones.SelectedValue);
                eDocumento.Fecha = txtFecha.Value.Date;
                // The id is the text before the first '.', for example "2.  CRÉDITO" gives 2. Load
                // sets SelectedIndex 0, so the text is never empty.
                eDocumento.IdFormaPago = Convert.ToInt32(ddlFormaPago.Text.Split('.')[0]);
                eDocumento.FechaVencimiento = txtFechaVencimiento.Value.Date;
                eDocumento.IdProveedor = Convert.ToInt32(ddlProveedores.SelectedValue);
                eDocumento.TotalBruto = Valor(txtTotalBruto);
                eDocumento.BaseRetenciones = Valor(txtBaseRetenciones);
                eDocumento.PorcentajeReteRenta = Valor(txtPorcentajeReteRenta);
                eDocumento.ReteRenta = Valor(txtReteRenta);
                eDocumento.PorcentajeReteIca = Valor(txtPorcentajeReteIca);
                eDocumento.ReteIca = Valor(txtReteIca);
                eDocumento.TotalNeto = Valor(txtTotalNeto);
                eDocumento.Observaciones = txtObservaciones.Text;
                eDocumento.IdEmpleadoElaboro = VariablesGlobales.IdEmpleado;
                eDocumento.IdUsuarioInserto = VariablesGlobales.IdUsuario;
                eDocumento.FechaInserto = DateTime.Now;
                eDocumento.IngresarDocumentosSoporte();

                // Success is judged only by a positive IdGenerado.
                if (eDocumento.IdGenerado > 0)
                {
                    // ToUpper affects only the message; Numero was stored as typed.
                    MessageBox.Show("Documento Soporte No. " + txtNumero.Text.Trim().ToUpper() + " guardado.");
                    txtNumero.Text = "";
                    txtTotalBruto.Text = "";
                    txtBaseRetenciones.Text = "";
                    txtPorcentajeReteRenta.Text = "";
                    txtPorcentajeReteIca.Text = "";
                    txtObservaciones.Text = "";
                    // Resolución, dates and forma de pago are kept for the next document. Calling
                    // CalcularTotales afterwards copies the now empty gross into the base and
                    // writes 0 to every derived box.
                    ddlBasadoEn.DataSource = null;
                    CargarComboProveedor(-1);
                    CalcularTotales();
                    txtNumero.Focus();
                }
                else
                {
                    MessageBox.Show("No se pudo guardar el Documento Soporte.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// The rows are stacked by Fila from y = 34 at 28 px each, so 15 rows end at y = 454. That
        /// places btnGuardar at 460 and sets the client height to 500.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtNumero = new System.Windows.Forms.TextBox();
            this.ddlResoluciones = new System.Windows.Forms.ComboBox();
            this.txtFecha = new System.Windows.Forms.DateTimePicker();
            this.ddlFormaPago = new System.Windows.Forms.ComboBox();
            this.txtFechaVencimiento = new System.Windows.Forms.DateTimePicker();
            this.ddlProveedores = new System.Windows.Forms.ComboBox();
            this.btnBuscarProveedor = new System.Windows.Forms.Button();
            this.ddlBasadoEn = new System.Windows.Forms.ComboBox();
            this.btnBuscarFacturaCompra = new System.Windows.Forms.Button();
            this.txtTotalBruto = new System.Windows.Forms.TextBox();
            this.txtBaseRetenciones = new System.Windows.Forms.TextBox();
            this.txtPorcentajeReteRenta = new System.Windows.Forms.TextBox();
            this.txtReteRenta = new System.Windows.Forms.TextBox();
            this.txtPorcentajeReteIca = new System.Windows.Forms.TextBox();
            this.txtReteIca = new System.Windows.Forms.TextBox();
            this.txtTotalNeto = new System.Windows.Forms.TextBox();
            this.txtObservaciones = new System.Windows.Forms.TextBox();
            this.btnGuardar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            int y = 34;
            Fila("Número", this.txtNumero, null, ref y);
            Fila("Resolución", this.ddlResoluciones, null, ref y);
            Fila("Fecha", this.txtFecha, null, ref y);
            Fila("Forma de pago", this.ddlFormaPago, null, ref y);
            Fila("Fecha vencimiento", this.txtFechaVencimiento, null, ref y);
            Fila("Proveedor", this.ddlProveedores, this.btnBuscarProveedor, ref y);
            Fila("Basado en", this.ddlBasadoEn, this.btnBuscarFacturaCompra, ref y);
            Fila("Total bruto", this.txtTotalBruto, null, ref y);
            Fila("Base retenciones", this.txtBaseRetenciones, null, ref y);
            Fila("% ReteRenta", this.txtPorcentajeReteRenta, null, ref y);
            Fila("ReteRenta", this.txtReteRenta, null, ref y);
            Fila("% ReteICA", this.txtPorcentajeReteIca, null, ref y);
            Fila("ReteICA", this.txtReteIca, null, ref y);
            Fila("Total neto", this.txtTotalNeto, null, ref y);
            Fila("Observaciones", this.txtObservaciones, null, ref y);
            // 
            // ddlResoluciones / ddlProveedores / ddlBasadoEn / ddlFormaPago
            // 
            this.ddlResoluciones.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlResoluciones.DisplayMember = "Resolucion";
            this.ddlResoluciones.ValueMember = "Id";
            this.ddlProveedores.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlProveedores.DisplayMember = "NombreComercial";
            this.ddlProveedores.ValueMember = "Id";
            this.ddlBasadoEn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlBasadoEn.DisplayMember = "BasadoEn";
            this.ddlBasadoEn.ValueMember = "Id";
            this.ddlFormaPago.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFormaPago.Items.AddRange(new object[] {
            "1.  CONTADO",
            "2.  CRÉDITO"});
            this.txtFecha.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.txtFechaVencimiento.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.txtReteRenta.ReadOnly = true;
            this.txtReteIca.ReadOnly = true;
            this.txtTotalNeto.ReadOnly = true;
            this.btnBuscarProveedor.Text = "...";
            this.btnBuscarProveedor.Name = "btnBuscarProveedor";
            this.btnBuscarProveedor.Click += new System.EventHandler(this.btnBuscarProveedor_Click);
            this.btnBuscarFacturaCompra.Text = "...";
            this.btnBuscarFacturaCompra.Name = "btnBuscarFacturaCompra";
            this.btnBuscarFacturaCompra.Click += new System.EventHandler(this.btnBuscarFacturaCompra_Click);
            this.txtTotalBruto.Validated += new System.EventHandler(this.txtValores_Validated);
            this.txtBaseRetenciones.Validated += new System.EventHandler(this.txtValores_Validated);
            this.txtPorcentajeReteRenta.Validated += new System.EventHandler(this.txtValores_Validated);
            this.txtPorcentajeReteIca.Validated += new System.EventHandler(this.txtValores_Validated);
            // 
            // btnGuardar
            // 
            this.btnGuardar.Location = new System.Drawing.Point(150, y + 6);
            this.btnGuardar.Name = "btnGuardar";
            this.btnGuardar.Size = new System.Drawing.Size(140, 28);
            this.btnGuardar.Text = "&Guardar (F12)";
            this.btnGuardar.Click += new System.EventHandler(this.btnGuardar_Click);
            this.Controls.Add(this.btnGuardar);
            // 
            // IngresarDocumentoSoporte
            // 
            this.ClientSize = new System.Drawing.Size(560, y + 46);
            this.KeyPreview = true;
            this.Name = "IngresarDocumentoSoporte";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ingresar Documento Soporte";
            this.Load += new System.EventHandler(this.IngresarDocumentoSoporte_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IngresarDocumentoSoporte_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Pone una etiqueta, el control y (si hay) su botón de búsqueda en un renglón.
        /// </summary>
        private void Fila(string etiqueta, Control control, Button boton, ref int y)
        {
            // The label sits 3 px below the row top to line up with the control's text. The
            // control spans x 150 to 490, so the optional button fits at 496.
            Label lbl = new Label { Text = etiqueta, Location = new System.Drawing.Point(12, y + 3), AutoSize = true };
            control.Location = new System.Drawing.Point(150, y);
            control.Size = new System.Drawing.Size(340, 20);
            Controls.Add(lbl);
            Controls.Add(control);
            if (boton != null)
            {
                boton.Location = new System.Drawing.Point(496, y - 1);
                boton.Size = new System.Drawing.Size(40, 22);
                Controls.Add(boton);
            }
            // y is passed by ref so each call places the next row directly below the previous one.
            y += 28;
        }
    }
}
