using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows
{
    public class BuscarCE : FormBase
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtTotalFinal;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox txtTotalInicial;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.DateTimePicker txtFechaFinal;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DateTimePicker txtFechaInicial;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtNumero;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnBorrarFacturasCompra;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button btnBuscarFacturasCompra;
        private System.Windows.Forms.Button btnBorrarNotasCredito;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnBuscarNotasCredito;
        private System.Windows.Forms.Button btnBorrarFacturasVenta;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnBuscarFacturasVenta;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox txtPagadoAOtro;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox txtNumIdentidadOtro;
        private System.Windows.Forms.Button btnBorrarPagadoA;
        private System.Windows.Forms.Button btnBuscarPagadoA;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.ListBox lsbConceptos;
        private System.Windows.Forms.Button btnLimpiarConceptos;
        private System.Windows.Forms.Button btnTodosConceptos;
        private System.Windows.Forms.DataGridView grvComprobantesEgreso;
        private System.Windows.Forms.Label lblTotalCE;
        private System.Windows.Forms.Label label7;
        public System.Windows.Forms.ComboBox ddlFacturasCompra;
        public System.Windows.Forms.ComboBox ddlNotasCredito;
        public System.Windows.Forms.ComboBox ddlFacturasVenta;
        public System.Windows.Forms.ComboBox ddlTipoPagadoA;
        private System.Windows.Forms.ComboBox ddlPagadoA;
        private System.Windows.Forms.Button btnAnularComprobantesEgreso;
        private System.Windows.Forms.Button btnImprimirComprobantesEgreso;
        private System.Windows.Forms.Button btnBuscarComprobantesEgreso;
        private Microsoft.Reporting.WinForms.ReportViewer rpvCE;
        private FacturacionWindows.DataSetCETableAdapters.ConsultarCEReporteTableAdapter consultarCEReporteTableAdapter;
        private FacturacionWindows.DataSetCETableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosTableAdapter;
        private DataSetCE dataSetCE;

        protected override DataGridView GrillaExportable
        {
            get => grvComprobantesEgreso;
        }

        private System.ComponentModel.IContainer components = null;

        public BuscarCE()
        {
            InitializeComponent();
            ItemMenuActivo = MenuItemActivo.BuscarComprobantesEgreso;
        }

        #region EVENTOS
        private void BuscarCE_Load(object sender, EventArgs e)
        {
            try
            {
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
                this.ActiveControl = txtNumero;
                CargarComboTipoPagadoA();
                CargarComboPagadoA(-1);
                CargarListBoxConceptos();

                if (VariablesGlobales.BCENumero != null)
                {
                    txtNumero.Text = VariablesGlobales.BCENumero;
                }
                if (VariablesGlobales.BCEFechaInicial.HasValue)
                {
                    txtFechaInicial.Value = Convert.ToDateTime(VariablesGlobales.BCEFechaInicial);
                    txtFechaInicial.Checked = true;
                }
                if (VariablesGlobales.BCEFechaFinal.HasValue)
                {
                    txtFechaFinal.Value = Convert.ToDateTime(VariablesGlobales.BCEFechaFinal);
                    txtFechaFinal.Checked = true;
                }
                if (VariablesGlobales.BCETotalInicial.HasValue)
                {
                    txtTotalInicial.Text = VariablesGlobales.BCETotalInicial.ToString();
                }
                if (VariablesGlobales.BCETotalFinal.HasValue)
                {
                    txtTotalFinal.Text = VariablesGlobales.BCETotalFinal.ToString();
                }

                if (VariablesGlobales.BCEIdTipoPagadoA.HasValue)
                {
                    ddlTipoPagadoA.SelectedValue = VariablesGlobales.BCEIdTipoPagadoA.ToString();
                    string strTipoPagadoA = ddlTipoPagadoA.SelectedValue.ToString();

                    if (strTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Otro).ToString())
                    {
                        txtNumIdentidadOtro.Enabled = true;
                        txtPagadoAOtro.Enabled = true;
                        if (VariablesGlobales.BCENumIdentidadOtro != null)
                            txtNumIdentidadOtro.Text = VariablesGlobales.BCENumIdentidadOtro;
                        if (VariablesGlobales.BCEPagadoAOtro != null)
                            txtPagadoAOtro.Text = VariablesGlobales.BCEPagadoAOtro;
                        txtNumIdentidadOtro.Focus();
                    }
                    else if (strTipoPagadoA != Convert.ToInt32(Enumeradores.TiposPagadoA.Ninguno).ToString())
                    {
                        btnBuscarPagadoA.Enabled = true;
                        btnBorrarPagadoA.Enabled = true;
                        if (VariablesGlobales.BCEIdPagadoA.HasValue)
                            CargarComboPagadoA(Convert.ToInt32(VariablesGlobales.BCEIdPagadoA));
                    }
                }

                if (VariablesGlobales.BCEIdFacturasCompra.HasValue)
                {
                    CargarComboFacturasCompra(Convert.ToInt32(VariablesGlobales.BCEIdFacturasCompra));
                }
                else
                {
                    CargarComboFacturasCompra(-1);
                }

                if (VariablesGlobales.BCEIdFacturasVenta.HasValue)
                {
                    CargarComboFacturasVenta(Convert.ToInt32(VariablesGlobales.BCEIdFacturasVenta));
                }
                else
                {
                    CargarComboFacturasVenta(-1);
                }

                if (VariablesGlobales.BCEIdNotasCredito.HasValue)
                {
                    CargarComboNotasCredito(Convert.ToInt32(VariablesGlobales.BCEIdNotasCredito));
                }
                else
                {
                    CargarComboNotasCredito(-1);
                }

                if (VariablesGlobales.BCEIdConceptosContables != null)
                {
                    for (int i = 0; i < VariablesGlobales.BCEIdConceptosContables.Count; i++)
                    {
                        lsbConceptos.SetSelected(VariablesGlobales.BCEIdConceptosContables[i], true);
                    }
                }

                if (VariablesGlobales.ComprobantesEgreso.HasValue)
                    btnBuscarComprobantesEgreso_Click(new object(), new EventArgs());

                if (VariablesGlobales.Ori != null)
                {
                    MostrarMenu = false;
                    MostrarBotonCerrar = true;
                    btnImprimirComprobantesEgreso.Visible = false;
                    btnAnularComprobantesEgreso.Visible = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void BuscarCE_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.F1)
                {
                    txtNumero.Focus();
                }
                else if (e.KeyCode == Keys.F2)
                {
                    ddlTipoPagadoA.Focus();
                    ddlTipoPagadoA.DroppedDown = true;
                }
                else if (e.KeyCode == Keys.F3)
                {
                    btnBuscarFacturasCompra_Click(new object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.F4)
                {
                    btnBuscarFacturasVenta_Click(new object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.F5)
                {
                    btnBuscarNotasCredito_Click(new object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.F12)
                {
                    btnBuscarComprobantesEgreso_Click(new object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.F11)
                {
                    btnImprimirComprobantesEgreso_Click(new object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.F10)
                {
                    btnAnularComprobantesEgreso_Click(new object(), new EventArgs());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnBuscarComprobantesEgreso_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarComprobantesEgreso"))
            {
                try
                {
                    lblTotalCE.Text = Convert.ToDecimal(0).ToString("N");

                    VariablesGlobales.BCENumero = null;
                    VariablesGlobales.BCEFechaInicial = null;
                    VariablesGlobales.BCEFechaFinal = null;
                    VariablesGlobales.BCETotalInicial = null;
                    VariablesGlobales.BCETotalFinal = null;
                    VariablesGlobales.BCEIdTipoPagadoA = null;
                    VariablesGlobales.BCEIdPagadoA = null;
                    VariablesGlobales.BCENumIdentidadOtro = null;
                    VariablesGlobales.BCEPagadoAOtro = null;
                    VariablesGlobales.BCEIdFacturasCompra = null;
                    VariablesGlobales.BCEIdFacturasVenta = null;
                    VariablesGlobales.BCEIdNotasCredito = null;
                    VariablesGlobales.BCEIdConceptosContables = null;

                    Logica.CE consultar = new Logica.CE();

                    if (!string.IsNullOrWhiteSpace(txtNumero.Text))
                    {
                        consultar.NumeroExacto = txtNumero.Text;
                        VariablesGlobales.BCENumero = txtNumero.Text;
                    }
                    if (txtFechaInicial.Checked)
                    {
                        consultar.FechaInicial = txtFechaInicial.Value.Date;
                        VariablesGlobales.BCEFechaInicial = txtFechaInicial.Value.Date;
                    }
                    if (txtFechaFinal.Checked)
                    {
                        consultar.FechaFinal = txtFechaFinal.Value.Date;
                        VariablesGlobales.BCEFechaFinal = txtFechaFinal.Value.Date;
                    }
                    if (!string.IsNullOrWhiteSpace(txtTotalInicial.Text))
                    {
                        consultar.TotalInicial = Convert.ToDecimal(txtTotalInicial.Text);
                        VariablesGlobales.BCETotalInicial = Convert.ToDecimal(txtTotalInicial.Text);
                    }
                    if (!string.IsNullOrWhiteSpace(txtTotalFinal.Text))
                    {
                        consultar.TotalFinal = Convert.ToDecimal(txtTotalFinal.Text);
                        VariablesGlobales.BCETotalFinal = Convert.ToDecimal(txtTotalFinal.Text);
                    }

                    string strTipoPagadoA = ddlTipoPagadoA.SelectedValue.ToString();
                    if (strTipoPagadoA != Convert.ToInt32(Enumeradores.TiposPagadoA.Todos).ToString())
                    {
                        consultar.IdTipoPagadoA = Convert.ToInt32(ddlTipoPagadoA.SelectedValue);
                        VariablesGlobales.BCEIdTipoPagadoA = Convert.ToInt32(ddlTipoPagadoA.SelectedValue);

                        if (strTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor).ToString()
                            || strTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Empleado).ToString()
                            || strTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Cliente).ToString())
                        {
                            if (ddlPagadoA.SelectedValue.ToString() != "-1")
                            {
                                consultar.IdPagadoA = Convert.ToInt32(ddlPagadoA.SelectedValue.ToString());
                                VariablesGlobales.BCEIdPagadoA = Convert.ToInt32(ddlPagadoA.SelectedValue.ToString());
                            }
                        }
                        else if (strTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Otro).ToString())
                        {
                            if (!string.IsNullOrWhiteSpace(txtNumIdentidadOtro.Text))
                            {
                                consultar.NunIdentidadOtro = txtNumIdentidadOtro.Text;
                                VariablesGlobales.BCENumIdentidadOtro = txtNumIdentidadOtro.Text;
                            }
                            if (!string.IsNullOrWhiteSpace(txtPagadoAOtro.Text))
                            {
                                consultar.OtroPagadoA = txtPagadoAOtro.Text;
                                VariablesGlobales.BCEPagadoAOtro = txtPagadoAOtro.Text;
                            }
                        }
                    }

                    if (ddlFacturasCompra.SelectedValue.ToString() != "-1")
                    {
                        consultar.IdFactura = Convert.ToInt32(ddlFacturasCompra.SelectedValue);
                        VariablesGlobales.BCEIdFacturasCompra = Convert.ToInt32(ddlFacturasCompra.SelectedValue);
                    }
                    if (ddlFacturasVenta.SelectedValue.ToString() != "-1")
                    {
                        consultar.IdFacturaVenta = Convert.ToInt32(ddlFacturasVenta.SelectedValue);
                        VariablesGlobales.BCEIdFacturasVenta = Convert.ToInt32(ddlFacturasVenta.SelectedValue);
                    }
                    if (ddlNotasCredito.SelectedValue.ToString() != "-1")
                    {
                        consultar.IdNc = Convert.ToInt32(ddlNotasCredito.SelectedValue);
                        VariablesGlobales.BCEIdNotasCredito = Convert.ToInt32(ddlNotasCredito.SelectedValue);
                    }

                    // Sin conceptos seleccionados se buscan todos
                    string strConceptos = "";
                    ListBox.SelectedObjectCollection conceptosSeleccionados = lsbConceptos.SelectedItems;
                    if (conceptosSeleccionados.Count == 0)
                    {
                        btnTodosConceptos_Click(new object(), new EventArgs());
                        conceptosSeleccionados = lsbConceptos.SelectedItems;
                    }

                    for (int i = 0; i < conceptosSeleccionados.Count; i++)
                    {
                        string strId = ((DataRowView)conceptosSeleccionados[i]).Row.ItemArray[0].ToString();
                        if (i != lsbConceptos.SelectedItems.Count - 1)
                            strConceptos = strConceptos + strId + ",";
                        else
                            strConceptos += strId;

                        consultar.IdConceptosContables = strConceptos;
                        VariablesGlobales.BCEIdConceptosContables = lsbConceptos.SelectedIndices;
                    }

                    consultar.ConsultarCE();
                    grvComprobantesEgreso.DataSource = consultar.DT.DefaultView;
                    VariablesGlobales.ComprobantesEgreso = true;

                    decimal decTotal = 0;
                    for (int i = 0; i < consultar.DT.Rows.Count; i++)
                    {
                        if (!Convert.ToBoolean(consultar.DT.Rows[i]["Anulado"]))
                        {
                            decTotal += Convert.ToDecimal(consultar.DT.Rows[i]["Total"]);
                        }
                    }
                    lblTotalCE.Text = decTotal.ToString("N");

                    FormatearGrilla();
                    grvComprobantesEgreso.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnImprimirComprobantesEgreso_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnImprimirComprobantesEgreso"))
            {
                try
                {
                    int intId = Convert.ToInt32(grvComprobantesEgreso.SelectedRows[0].Cells["Id"].Value);

                    Logica.Reportes reportes = new Logica.Reportes();
                    reportes.Tipo = "CE";
                    reportes.ConsultarReportes();

                    if (reportes.DT.Rows.Count == 1)
                    {
                        rpvCE.Reset();
                        ReportViewerHelper.CargarReporte(rpvCE, reportes.DT.Rows[0]["Nombre"].ToString());

                        consultarCEReporteTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;
                        consultarReportesDatosBasicosTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;

                        ReportDataSource origenDatos;

                        try
                        {
                            consultarReportesDatosBasicosTableAdapter.Fill(dataSetCE.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                        }
                        catch (Exception)
                        {
                            consultarReportesDatosBasicosTableAdapter.Fill(dataSetCE.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                        }
                        origenDatos = new ReportDataSource();
                        origenDatos.Name = "dataSetConsultarReportesDatosBasicos";
                        origenDatos.Value = dataSetCE.ConsultarReportesDatosBasicos;
                        rpvCE.LocalReport.DataSources.Add(origenDatos);

                        try
                        {
                            consultarCEReporteTableAdapter.Fill(dataSetCE.ConsultarCEReporte, intId);
                        }
                        catch (Exception)
                        {
                            consultarCEReporteTableAdapter.Fill(dataSetCE.ConsultarCEReporte, intId);
                        }
                        origenDatos = new ReportDataSource();
                        origenDatos.Name = "dataSetConsultarCEReporte";
                        origenDatos.Value = dataSetCE.ConsultarCEReporte;
                        rpvCE.LocalReport.DataSources.Add(origenDatos);

                        rpvCE.RefreshReport();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnAnularComprobantesEgreso_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnAnularComprobantesEgreso"))
            {
                try
                {
                    if (grvComprobantesEgreso.SelectedRows.Count > 0)
                    {
                        DataGridViewRow fila = grvComprobantesEgreso.SelectedRows[0];

                        if (fila.Cells["Anulado"].Value.ToString() == "False")
                        {
                            if (Convert.ToInt32(fila.Cells["DetallesConFacturaContado"].Value) == 0)
                            {
                                if (string.IsNullOrWhiteSpace(fila.Cells["IdNc"].Value.ToString()))
                                {
                                    if (MessageBox.Show("Esta seguro que desea Anular este Documento?", "Anular Documento", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                    {
                                        Logica.CE anular = new Logica.CE();
                                        anular.Id = Convert.ToInt32(fila.Cells["Id"].Value);
                                        anular.IdUsuarioModifico = Convert.ToInt32(VariablesGlobales.IdUsuario);
                                        anular.FechaModifico = DateTime.Now;
                                        anular.AnularCE();

                                        btnBuscarComprobantesEgreso_Click(new object(), new EventArgs());
                                        MessageBox.Show("Comprobante de Egreso Anulado correctamente.");
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("No puede anular este Comprobante de Egreso debido a que fue generado por una Nota Crédito.  Para realizar esta anulación debe anular la Nota Crédito que generó el Comprobante de Egreso.");
                                }
                            }
                            else
                            {
                                MessageBox.Show("No puede anular este Comprobante de Egreso debido a que fue generado por una Factura de Compra de Contado. Para realizar esta anulación debe anular la Factura de Compra que generó el Comprobante de Egreso.");
                            }
                        }
                        else
                        {
                            MessageBox.Show("El Comprobante de Egreso seleccionado ya se encuentra Anulado.");
                        }
                    }
                    else
                    {
                        MessageBox.Show("Necesita seleccionar un Comprobante de Egreso para Anular.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnTodosConceptos_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnTodosConceptos"))
            {
                try
                {
                    lsbConceptos.ClearSelected();
                    for (int i = 0; i < lsbConceptos.Items.Count; i++)
                    {
                        lsbConceptos.SelectedItems.Add(lsbConceptos.Items[i]);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnLimpiarConceptos_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnLimpiarConceptos"))
            {
                try
                {
                    lsbConceptos.ClearSelected();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBuscarPagadoA_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarPagadoA"))
            {
                try
                {
                    VariablesGlobales.FormBuscarCE = this;
                    VariablesGlobales.Ori = "bce";

                    string strTipoPagadoA = ddlTipoPagadoA.SelectedValue.ToString();
                    if (strTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor).ToString())
                    {
                        BuscarProveedores buscar = new BuscarProveedores();
                        buscar.ShowDialog();
                    }
                    else if (strTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Empleado).ToString())
                    {
                        BuscarEmpleados buscar = new BuscarEmpleados();
                        buscar.ShowDialog();
                    }
                    else if (strTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Cliente).ToString())
                    {
                        BuscarClientes buscar = new BuscarClientes();
                        buscar.ShowDialog();
                    }

                    btnBuscarComprobantesEgreso.Focus();
                    VariablesGlobales.FormBuscarCE = null;
                    VariablesGlobales.Ori = null;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarPagadoA_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBorrarPagadoA"))
            {
                try
                {
                    CargarComboPagadoA(-1);
                    btnBuscarComprobantesEgreso.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBuscarFacturasCompra_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarFacturasCompra"))
            {
                try
                {
                    VariablesGlobales.FormBuscarCE = this;
                    VariablesGlobales.Ori = "bce";
                    BuscarFacturasCompra buscar = new BuscarFacturasCompra();
                    buscar.ShowDialog();
                    btnBuscarComprobantesEgreso.Focus();
                    VariablesGlobales.FormBuscarCE = null;
                    VariablesGlobales.Ori = null;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarFacturasCompra_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBorrarFacturasCompra"))
            {
                try
                {
                    CargarComboFacturasCompra(-1);
                    btnBuscarComprobantesEgreso.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBuscarFacturasVenta_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarFacturasVenta"))
            {
                try
                {
                    VariablesGlobales.FormBuscarCE = this;
                    VariablesGlobales.Ori = "bce";
                    BuscarFacturasVenta buscar = new BuscarFacturasVenta();
                    buscar.ShowDialog();
                    btnBuscarComprobantesEgreso.Focus();
                    VariablesGlobales.FormBuscarCE = null;
                    VariablesGlobales.Ori = null;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarFacturasVenta_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBorrarFacturasVenta"))
            {
                try
                {
                    CargarComboFacturasVenta(-1);
                    btnBuscarComprobantesEgreso.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBuscarNotasCredito_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarNotasCredito"))
            {
                try
                {
                    VariablesGlobales.FormBuscarCE = this;
                    VariablesGlobales.Ori = "bce";
                    BuscarNotasCredito buscar = new BuscarNotasCredito();
                    buscar.ShowDialog();
                    btnBuscarComprobantesEgreso.Focus();
                    VariablesGlobales.FormBuscarCE = null;
                    VariablesGlobales.Ori = null;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarNotasCredito_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBorrarNotasCredito"))
            {
                try
                {
                    CargarComboNotasCredito(-1);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void ddlTipoPagadoA_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                btnBuscarPagadoA.Enabled = false;
                btnBorrarPagadoA.Enabled = false;
                txtNumIdentidadOtro.Enabled = false;
                txtPagadoAOtro.Enabled = false;
                txtPagadoAOtro.Text = "";
                txtNumIdentidadOtro.Text = "";
                CargarComboPagadoA(-1);

                string strTipoPagadoA = ddlTipoPagadoA.SelectedValue.ToString();

                if (strTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Ninguno).ToString()
                    || strTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Todos).ToString())
                {
                    btnBuscarComprobantesEgreso.Focus();
                }
                else if (strTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Empleado).ToString()
                    || strTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor).ToString()
                    || strTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Cliente).ToString())
                {
                    btnBuscarPagadoA.Enabled = true;
                    btnBorrarPagadoA.Enabled = true;
                    txtNumIdentidadOtro.Enabled = false;
                    txtPagadoAOtro.Enabled = false;
                    btnBuscarPagadoA.Focus();
                }
                else if (strTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Otro).ToString())
                {
                    txtNumIdentidadOtro.Enabled = true;
                    txtPagadoAOtro.Enabled = true;
                    ddlPagadoA.Enabled = false;
                    btnBuscarPagadoA.Enabled = false;
                    txtNumIdentidadOtro.Focus();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void txtTodos_Enter(object sender, EventArgs e)
        {
        }

        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                string strNombre = ((TextBox)sender).Name;

                if (e.KeyChar == Convert.ToChar(13))
                {
                    if (strNombre == "txtNumero")
                    {
                        if (!string.IsNullOrWhiteSpace(txtNumero.Text))
                        {
                            btnBuscarComprobantesEgreso_Click(new object(), new EventArgs());
                            grvComprobantesEgreso.Focus();
                        }
                        else
                        {
                            btnBuscarComprobantesEgreso.Focus();
                        }
                    }
                    else if (strNombre == "txtTotalInicial" || strNombre == "txtTotalFinal" || strNombre == "txtNumIdentidadOtro" || strNombre == "txtPagadoAOtro")
                    {
                        btnBuscarComprobantesEgreso.Focus();
                    }
                    else
                    {
                        e.Handled = true;
                        SendKeys.Send("{TAB}");
                    }
                }

                if (strNombre == "txtNumero" || strNombre == "txtTotalInicial" || strNombre == "txtTotalFinal")
                {
                    if (char.IsDigit(e.KeyChar))
                    {
                        e.Handled = false;
                    }
                    else if (char.IsControl(e.KeyChar))
                    {
                        e.Handled = false;
                    }
                    else if (char.IsSeparator(e.KeyChar))
                    {
                        e.Handled = false;
                    }
                    else if (e.KeyChar == ',' || e.KeyChar == '.')
                    {
                        e.Handled = false;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        private void rpvCE_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            try
            {
                Utilidadess.AbrirCuadroImpresion(rpvCE);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }
        #endregion

        #region FUNCIONALIDADES
        private void CargarComboTipoPagadoA()
        {
            DataTable DTTipoPagadoA = new DataTable("TipoPagadoA");
            DTTipoPagadoA.Columns.Add(new DataColumn("Id", typeof(int)));
            DTTipoPagadoA.Columns.Add(new DataColumn("TipoPagadoA", typeof(string)));

            DataRow fila = DTTipoPagadoA.NewRow();
            fila["Id"] = -2;
            fila["TipoPagadoA"] = "TODOS";
            DTTipoPagadoA.Rows.Add(fila);

            fila = DTTipoPagadoA.NewRow();
            fila["Id"] = 3;
            fila["TipoPagadoA"] = "PROVEEDOR";
            DTTipoPagadoA.Rows.Add(fila);

            fila = DTTipoPagadoA.NewRow();
            fila["Id"] = 1;
            fila["TipoPagadoA"] = "EMPLEADO";
            DTTipoPagadoA.Rows.Add(fila);

            fila = DTTipoPagadoA.NewRow();
            fila["Id"] = 4;
            fila["TipoPagadoA"] = "CLIENTE";
            DTTipoPagadoA.Rows.Add(fila);

            fila = DTTipoPagadoA.NewRow();
            fila["Id"] = 2;
            fila["TipoPagadoA"] = "OTRO";
            DTTipoPagadoA.Rows.Add(fila);

            fila = DTTipoPagadoA.NewRow();
            fila["Id"] = -1;
            fila["TipoPagadoA"] = "NINGUNO";
            DTTipoPagadoA.Rows.Add(fila);

            ddlTipoPagadoA.DataSource = DTTipoPagadoA;
        }

        private void CargarListBoxConceptos()
        {
            Logica.ConceptosContables conceptos = new Logica.ConceptosContables();
            conceptos.Activo = true;
            conceptos.ConsultarConceptosContables();

            if (conceptos.DT.Rows.Count > 0)
            {
                lsbConceptos.DataSource = conceptos.DT;
                lsbConceptos.ClearSelected();
            }
            else
            {
                lsbConceptos.Items.Add("NO HAY RESOLUCIONES");
            }
        }

        public void CargarComboPagadoA(int intValueMember = -1)
        {
            int intTipoPagadoA = Convert.ToInt32(ddlTipoPagadoA.SelectedValue);

            if (intTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Ninguno)
                || intTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Otro)
                || intTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Todos))
            {
                btnBuscarPagadoA.Enabled = false;
                btnBorrarPagadoA.Enabled = false;

                Logica.Empleados empleados = new Logica.Empleados();
                empleados.Id = -1;
                empleados.ConsultarEmpleados();
                DataRow NuevaFila = empleados.DT.NewRow();
                NuevaFila[ddlPagadoA.ValueMember] = "-1";
                NuevaFila[ddlPagadoA.DisplayMember] = "NINGUNO";
                empleados.DT.Rows.InsertAt(NuevaFila, 0);
                ddlPagadoA.DataSource = empleados.DT;
            }
            else if (intTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Empleado))
            {
                Logica.Empleados empleados = new Logica.Empleados();
                empleados.Id = intValueMember;
                empleados.ConsultarEmpleados();
                if (intValueMember == -1)
                {
                    DataRow NuevaFila = empleados.DT.NewRow();
                    NuevaFila[ddlPagadoA.ValueMember] = "-1";
                    NuevaFila[ddlPagadoA.DisplayMember] = "NINGUNO";
                    empleados.DT.Rows.InsertAt(NuevaFila, 0);
                }
                ddlPagadoA.DataSource = empleados.DT;
            }
            else if (intTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Proveedor))
            {
                Logica.Proveedores proveedores = new Logica.Proveedores();
                proveedores.Id = intValueMember;
                proveedores.ConsultarProveedores();
                if (intValueMember == -1)
                {
                    DataRow NuevaFila = proveedores.DT.NewRow();
                    NuevaFila[ddlPagadoA.ValueMember] = "-1";
                    NuevaFila[ddlPagadoA.DisplayMember] = "NINGUNO";
                    proveedores.DT.Rows.InsertAt(NuevaFila, 0);
                }
                ddlPagadoA.DataSource = proveedores.DT;
            }
            else if (intTipoPagadoA == Convert.ToInt32(Enumeradores.TiposPagadoA.Cliente))
            {
                Logica.Clientes clientes = new Logica.Clientes();
                clientes.Id = intValueMember;
                clientes.ConsultarClientes();
                if (intValueMember == -1)
                {
                    DataRow NuevaFila = clientes.DT.NewRow();
                    NuevaFila[ddlPagadoA.ValueMember] = "-1";
                    NuevaFila[ddlPagadoA.DisplayMember] = "NINGUNO";
                    clientes.DT.Rows.InsertAt(NuevaFila, 0);
                }
                ddlPagadoA.DataSource = clientes.DT;
            }
        }

        public void CargarComboFacturasCompra(int intValueMember = -1)
        {
            Logica.FacturasCompra facturas = new Logica.FacturasCompra();
            facturas.Id = intValueMember;
            facturas.ConsultarFacturasCompra();

            DataTable DTGeneradoPor = new DataTable("GeneradoPorFacturasCompra");
            DTGeneradoPor.Columns.Add(new DataColumn("Id", typeof(int)));
            DTGeneradoPor.Columns.Add(new DataColumn("GeneradoPorFacturasCompra", typeof(string)));

            if (intValueMember == -1)
            {
                DataRow NuevaFila = DTGeneradoPor.NewRow();
                NuevaFila[ddlFacturasCompra.ValueMember] = "-1";
                NuevaFila[ddlFacturasCompra.DisplayMember] = "TODOS";
                DTGeneradoPor.Rows.InsertAt(NuevaFila, 0);
            }
            else
            {
                DataRow factura = facturas.DT.Rows[0];
                DataRow NuevaFila = DTGeneradoPor.NewRow();
                NuevaFila["Id"] = Convert.ToInt32(factura["Id"]);
                NuevaFila["GeneradoPorFacturasCompra"] = factura["NumeroListado"].ToString()
                    + ", FECHA: " + Convert.ToDateTime(factura["Fecha"]).ToShortDateString()
                    + ", TOTAL: " + decimal.Round(Convert.ToDecimal(factura["TotalNeto"]), 0).ToString("N0")
                    + ", PROV: " + factura["NombreComercialProveedor"].ToString();
                DTGeneradoPor.Rows.Add(NuevaFila);
            }

            ddlFacturasCompra.DataSource = DTGeneradoPor;
        }

        public void CargarComboFacturasVenta(int intValueMember = -1)
        {
            Logica.FacturasVenta facturas = new Logica.FacturasVenta();
            facturas.Id = intValueMember;
            facturas.ConsultarFacturasVenta();

            DataTable DTGeneradoPor = new DataTable("GeneradoPorFacturasVenta");
            DTGeneradoPor.Columns.Add(new DataColumn("Id", typeof(int)));
            DTGeneradoPor.Columns.Add(new DataColumn("GeneradoPorFacturasVenta", typeof(string)));

            if (intValueMember == -1)
            {
                DataRow NuevaFila = DTGeneradoPor.NewRow();
                NuevaFila[ddlFacturasVenta.ValueMember] = "-1";
                NuevaFila[ddlFacturasVenta.DisplayMember] = "TODOS";
                DTGeneradoPor.Rows.InsertAt(NuevaFila, 0);
            }
            else
            {
                DataRow factura = facturas.DT.Rows[0];
                DataRow NuevaFila = DTGeneradoPor.NewRow();
                NuevaFila["Id"] = Convert.ToInt32(factura["Id"]);
                NuevaFila["GeneradoPorFacturasVenta"] = factura["NumeroListado"].ToString()
                    + ", FECHA: " + Convert.ToDateTime(factura["Fecha"]).ToShortDateString()
                    + ", TOTAL: " + decimal.Round(Convert.ToDecimal(factura["TotalNeto"]), 0).ToString("N0")
                    + ", CLI: " + factura["NombresApellidosNombreComercialRazonSocial"].ToString();
                DTGeneradoPor.Rows.Add(NuevaFila);
            }

            ddlFacturasVenta.DataSource = DTGeneradoPor;
        }

        public void CargarComboNotasCredito(int intValueMember = -1)
        {
            Logica.NotasCredito notas = new Logica.NotasCredito();
            notas.Id = intValueMember;
            notas.ConsultarNotasCredito();

            DataTable DTGeneradoPor = new DataTable("GeneradoPorNotasCredito");
            DTGeneradoPor.Columns.Add(new DataColumn("Id", typeof(int)));
            DTGeneradoPor.Columns.Add(new DataColumn("GeneradoPorNotasCredito", typeof(string)));

            if (intValueMember == -1)
            {
                DataRow NuevaFila = DTGeneradoPor.NewRow();
                NuevaFila[ddlNotasCredito.ValueMember] = "-1";
                NuevaFila[ddlNotasCredito.DisplayMember] = "TODOS";
                DTGeneradoPor.Rows.InsertAt(NuevaFila, 0);
            }
            else
            {
                DataRow nota = notas.DT.Rows[0];
                DataRow NuevaFila = DTGeneradoPor.NewRow();
                NuevaFila["Id"] = Convert.ToInt32(nota["Id"]);
                NuevaFila["GeneradoPorNotasCredito"] = "NUM: " + nota["Numero"].ToString()
                    + ", FECHA: " + Convert.ToDateTime(nota["Fecha"]).ToShortDateString()
                    + ", TOTAL: " + decimal.Round(Convert.ToDecimal(nota["Total"]), 0).ToString("N0")
                    + ", CLI: " + nota["NombresApellidosNombreComercialRazonSocial"].ToString();
                DTGeneradoPor.Rows.Add(NuevaFila);
            }

            ddlNotasCredito.DataSource = DTGeneradoPor;
        }

        private void FormatearGrilla()
        {
            string[] columnasOcultas =
            {
                "Id", "IdEmpresa", "NumCheque", "ValorCheque", "IdCuentaBancoCheque", "NombreCuentaBancoCheque",
                "CuentaBancoCheque", "RazonCuentaBancoCheque", "IdConceptoContable", "SucursalCheque", "Efectivo",
                "IdEmpleadoElaboro", "EmpleadoElaboro", "EmpleadoElaboroCompleto", "IdEmpleadoReviso",
                "EmpleadoRevisoCompleto", "IdEmpleadoAprobo", "EmpleadoAproboCompleto", "IdEmpleadoContabilizo",
                "EmpleadoContabilizoCompleto", "IdTipoPagadoA", "IdPagadoA", "PagadoA", "PagadoACompleto",
                "IdTipoPagadoA1", "IdTipoIdentidadOtro", "TipoIdentidadOtro", "NunIdentidadOtro", "OtroPagadoA",
                "IdProyecto", "Proyecto", "Anulado", "IdCiudad", "Ciudad", "IdFactura", "IdFacturaVenta",
                "DetallesConFacturaContado", "IdNc", "TDebito", "TCredito", "TBonos", "VisaCredito", "CuentaCuatro",
                "CuentaDos", "CuentaUno", "FalabellaCredito", "FalabellaDebito", "Nequi", "CuentaTres", "DaviPlata",
                "CodensaCredito", "CuentaCinco", "BonosSodexho", "BonosBigPass", "BonosRegalo",
                "ProveedorFacturaCompra", "InicialFactura", "FechaCheque", "IdUsuarioInserto", "FechaInserto",
                "IdUsuarioModifico", "FechaModifico"
            };

            foreach (string columna in columnasOcultas)
            {
                grvComprobantesEgreso.Columns[columna].Visible = false;
            }

            grvComprobantesEgreso.Columns["Total"].DefaultCellStyle.Format = "n";
            grvComprobantesEgreso.Columns["Total"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvComprobantesEgreso.Columns["AnuladoSiNo"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            grvComprobantesEgreso.Columns["Numero"].DefaultCellStyle.Font = new Font(grvComprobantesEgreso.Font, FontStyle.Bold);
            grvComprobantesEgreso.Columns["Total"].DefaultCellStyle.Font = new Font(grvComprobantesEgreso.Font, FontStyle.Bold);
            grvComprobantesEgreso.Columns["TipoPagadoA"].DefaultCellStyle.Font = new Font(grvComprobantesEgreso.Font, FontStyle.Bold);
            grvComprobantesEgreso.Columns["PagadoATodos"].DefaultCellStyle.Font = new Font(grvComprobantesEgreso.Font, FontStyle.Bold);

            grvComprobantesEgreso.Columns["Numero"].HeaderText = "NÚMERO";
            grvComprobantesEgreso.Columns["Fecha"].HeaderText = "FECHA";
            grvComprobantesEgreso.Columns["ConceptoContable"].HeaderText = "CONCEPTO";
            grvComprobantesEgreso.Columns["Total"].HeaderText = "TOTAL";
            grvComprobantesEgreso.Columns["TipoPagadoA"].HeaderText = "TIPO PAGADO A";
            grvComprobantesEgreso.Columns["PagadoATodos"].HeaderText = "PAGADO A";
            grvComprobantesEgreso.Columns["Observaciones"].HeaderText = "OBSERVACIONES";
            grvComprobantesEgreso.Columns["AnuladoSiNo"].HeaderText = "ANULADO";
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource1 = new Microsoft.Reporting.WinForms.ReportDataSource();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtTotalFinal = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.txtTotalInicial = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtFechaFinal = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.txtFechaInicial = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.txtNumero = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnBorrarNotasCredito = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.ddlNotasCredito = new System.Windows.Forms.ComboBox();
            this.btnBuscarNotasCredito = new System.Windows.Forms.Button();
            this.btnBorrarFacturasVenta = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.ddlFacturasVenta = new System.Windows.Forms.ComboBox();
            this.btnBuscarFacturasVenta = new System.Windows.Forms.Button();
            this.btnBorrarFacturasCompra = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.ddlFacturasCompra = new System.Windows.Forms.ComboBox();
            this.btnBuscarFacturasCompra = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.ddlPagadoA = new System.Windows.Forms.ComboBox();
            this.btnBorrarPagadoA = new System.Windows.Forms.Button();
            this.btnBuscarPagadoA = new System.Windows.Forms.Button();
            this.txtNumIdentidadOtro = new System.Windows.Forms.TextBox();
            this.ddlTipoPagadoA = new System.Windows.Forms.ComboBox();
            this.txtPagadoAOtro = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.lsbConceptos = new System.Windows.Forms.ListBox();
            this.btnLimpiarConceptos = new System.Windows.Forms.Button();
            this.btnTodosConceptos = new System.Windows.Forms.Button();
            this.grvComprobantesEgreso = new System.Windows.Forms.DataGridView();
            this.lblTotalCE = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.btnAnularComprobantesEgreso = new System.Windows.Forms.Button();
            this.btnImprimirComprobantesEgreso = new System.Windows.Forms.Button();
            this.btnBuscarComprobantesEgreso = new System.Windows.Forms.Button();
            this.rpvCE = new Microsoft.Reporting.WinForms.ReportViewer();
            this.consultarCEReporteTableAdapter = new FacturacionWindows.DataSetCETableAdapters.ConsultarCEReporteTableAdapter();
            this.consultarReportesDatosBasicosTableAdapter = new FacturacionWindows.DataSetCETableAdapters.ConsultarReportesDatosBasicosTableAdapter();
            this.dataSetCE = new FacturacionWindows.DataSetCE();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grvComprobantesEgreso)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetCE)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtTotalFinal);
            this.groupBox1.Controls.Add(this.label19);
            this.groupBox1.Controls.Add(this.txtTotalInicial);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.txtFechaFinal);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.txtFechaInicial);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.txtNumero);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(175, 64);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(466, 89);
            this.groupBox1.TabIndex = 81;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Otros Filtros";
            // 
            // txtTotalFinal
            // 
            this.txtTotalFinal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTotalFinal.Location = new System.Drawing.Point(281, 61);
            this.txtTotalFinal.MaxLength = 19;
            this.txtTotalFinal.Name = "txtTotalFinal";
            this.txtTotalFinal.Size = new System.Drawing.Size(118, 20);
            this.txtTotalFinal.TabIndex = 121;
            this.txtTotalFinal.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtTotalFinal.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtTotalFinal.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtTotalFinal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label19.Location = new System.Drawing.Point(214, 65);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(64, 12);
            this.label19.TabIndex = 122;
            this.label19.Text = "TOTAL FINAL";
            // 
            // txtTotalInicial
            // 
            this.txtTotalInicial.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTotalInicial.Location = new System.Drawing.Point(281, 37);
            this.txtTotalInicial.MaxLength = 19;
            this.txtTotalInicial.Name = "txtTotalInicial";
            this.txtTotalInicial.Size = new System.Drawing.Size(118, 20);
            this.txtTotalInicial.TabIndex = 119;
            this.txtTotalInicial.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtTotalInicial.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtTotalInicial.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtTotalInicial.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(207, 41);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(71, 12);
            this.label13.TabIndex = 120;
            this.label13.Text = "TOTAL INICIAL";
            // 
            // txtFechaFinal
            // 
            this.txtFechaFinal.Checked = false;
            this.txtFechaFinal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFechaFinal.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.txtFechaFinal.Location = new System.Drawing.Point(77, 62);
            this.txtFechaFinal.Name = "txtFechaFinal";
            this.txtFechaFinal.ShowCheckBox = true;
            this.txtFechaFinal.Size = new System.Drawing.Size(118, 20);
            this.txtFechaFinal.TabIndex = 101;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(17, 66);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 12);
            this.label3.TabIndex = 100;
            this.label3.Text = "FECHA FIN";
            // 
            // txtFechaInicial
            // 
            this.txtFechaInicial.Checked = false;
            this.txtFechaInicial.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFechaInicial.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.txtFechaInicial.Location = new System.Drawing.Point(77, 38);
            this.txtFechaInicial.Name = "txtFechaInicial";
            this.txtFechaInicial.ShowCheckBox = true;
            this.txtFechaInicial.Size = new System.Drawing.Size(118, 20);
            this.txtFechaInicial.TabIndex = 99;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(20, 42);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 98;
            this.label2.Text = "FECHA INI";
            // 
            // txtNumero
            // 
            this.txtNumero.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNumero.Location = new System.Drawing.Point(77, 14);
            this.txtNumero.MaxLength = 50;
            this.txtNumero.Name = "txtNumero";
            this.txtNumero.Size = new System.Drawing.Size(118, 20);
            this.txtNumero.TabIndex = 96;
            this.txtNumero.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtNumero.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtNumero.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(6, 18);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(67, 12);
            this.label12.TabIndex = 97;
            this.label12.Text = "NÚMERO (F1)";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(4, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(212, 25);
            this.label1.TabIndex = 82;
            this.label1.Text = "BUSCAR EGRESOS";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnBorrarNotasCredito);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.ddlNotasCredito);
            this.groupBox2.Controls.Add(this.btnBuscarNotasCredito);
            this.groupBox2.Controls.Add(this.btnBorrarFacturasVenta);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.ddlFacturasVenta);
            this.groupBox2.Controls.Add(this.btnBuscarFacturasVenta);
            this.groupBox2.Controls.Add(this.btnBorrarFacturasCompra);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.ddlFacturasCompra);
            this.groupBox2.Controls.Add(this.btnBuscarFacturasCompra);
            this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox2.Location = new System.Drawing.Point(175, 153);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(466, 105);
            this.groupBox2.TabIndex = 131;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Generado por";
            // 
            // btnBorrarNotasCredito
            // 
            this.btnBorrarNotasCredito.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBorrarNotasCredito.Image = global::FacturacionWindows.Properties.Resources.icoDelete16X16;
            this.btnBorrarNotasCredito.Location = new System.Drawing.Point(431, 63);
            this.btnBorrarNotasCredito.Name = "btnBorrarNotasCredito";
            this.btnBorrarNotasCredito.Size = new System.Drawing.Size(30, 22);
            this.btnBorrarNotasCredito.TabIndex = 131;
            this.btnBorrarNotasCredito.UseVisualStyleBackColor = true;
            this.btnBorrarNotasCredito.Click += new System.EventHandler(this.btnBorrarNotasCredito_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(6, 68);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(87, 12);
            this.label5.TabIndex = 130;
            this.label5.Text = "DEVOLUCIÓN (F5)";
            // 
            // ddlNotasCredito
            // 
            this.ddlNotasCredito.DisplayMember = "GeneradoPorNotasCredito";
            this.ddlNotasCredito.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlNotasCredito.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlNotasCredito.FormattingEnabled = true;
            this.ddlNotasCredito.Location = new System.Drawing.Point(95, 64);
            this.ddlNotasCredito.Name = "ddlNotasCredito";
            this.ddlNotasCredito.Size = new System.Drawing.Size(307, 20);
            this.ddlNotasCredito.TabIndex = 128;
            this.ddlNotasCredito.ValueMember = "Id";
            // 
            // btnBuscarNotasCredito
            // 
            this.btnBuscarNotasCredito.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscarNotasCredito.Image = global::FacturacionWindows.Properties.Resources.icoBuscar16x16;
            this.btnBuscarNotasCredito.Location = new System.Drawing.Point(402, 63);
            this.btnBuscarNotasCredito.Name = "btnBuscarNotasCredito";
            this.btnBuscarNotasCredito.Size = new System.Drawing.Size(30, 22);
            this.btnBuscarNotasCredito.TabIndex = 129;
            this.btnBuscarNotasCredito.UseVisualStyleBackColor = true;
            this.btnBuscarNotasCredito.Click += new System.EventHandler(this.btnBuscarNotasCredito_Click);
            // 
            // btnBorrarFacturasVenta
            // 
            this.btnBorrarFacturasVenta.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBorrarFacturasVenta.Image = global::FacturacionWindows.Properties.Resources.icoDelete16X16;
            this.btnBorrarFacturasVenta.Location = new System.Drawing.Point(431, 38);
            this.btnBorrarFacturasVenta.Name = "btnBorrarFacturasVenta";
            this.btnBorrarFacturasVenta.Size = new System.Drawing.Size(30, 22);
            this.btnBorrarFacturasVenta.TabIndex = 127;
            this.btnBorrarFacturasVenta.UseVisualStyleBackColor = true;
            this.btnBorrarFacturasVenta.Click += new System.EventHandler(this.btnBorrarFacturasVenta_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(37, 43);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 12);
            this.label4.TabIndex = 126;
            this.label4.Text = "VENTA (F4)";
            // 
            // ddlFacturasVenta
            // 
            this.ddlFacturasVenta.DisplayMember = "GeneradoPorFacturasVenta";
            this.ddlFacturasVenta.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFacturasVenta.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlFacturasVenta.FormattingEnabled = true;
            this.ddlFacturasVenta.Location = new System.Drawing.Point(95, 39);
            this.ddlFacturasVenta.Name = "ddlFacturasVenta";
            this.ddlFacturasVenta.Size = new System.Drawing.Size(307, 20);
            this.ddlFacturasVenta.TabIndex = 124;
            this.ddlFacturasVenta.ValueMember = "Id";
            // 
            // btnBuscarFacturasVenta
            // 
            this.btnBuscarFacturasVenta.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscarFacturasVenta.Image = global::FacturacionWindows.Properties.Resources.icoBuscar16x16;
            this.btnBuscarFacturasVenta.Location = new System.Drawing.Point(402, 38);
            this.btnBuscarFacturasVenta.Name = "btnBuscarFacturasVenta";
            this.btnBuscarFacturasVenta.Size = new System.Drawing.Size(30, 22);
            this.btnBuscarFacturasVenta.TabIndex = 125;
            this.btnBuscarFacturasVenta.UseVisualStyleBackColor = true;
            this.btnBuscarFacturasVenta.Click += new System.EventHandler(this.btnBuscarFacturasVenta_Click);
            // 
            // btnBorrarFacturasCompra
            // 
            this.btnBorrarFacturasCompra.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBorrarFacturasCompra.Image = global::FacturacionWindows.Properties.Resources.icoDelete16X16;
            this.btnBorrarFacturasCompra.Location = new System.Drawing.Point(431, 13);
            this.btnBorrarFacturasCompra.Name = "btnBorrarFacturasCompra";
            this.btnBorrarFacturasCompra.Size = new System.Drawing.Size(30, 22);
            this.btnBorrarFacturasCompra.TabIndex = 123;
            this.btnBorrarFacturasCompra.UseVisualStyleBackColor = true;
            this.btnBorrarFacturasCompra.Click += new System.EventHandler(this.btnBorrarFacturasCompra_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(26, 18);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(67, 12);
            this.label8.TabIndex = 118;
            this.label8.Text = "COMPRA (F3)";
            // 
            // ddlFacturasCompra
            // 
            this.ddlFacturasCompra.DisplayMember = "GeneradoPorFacturasCompra";
            this.ddlFacturasCompra.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFacturasCompra.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlFacturasCompra.FormattingEnabled = true;
            this.ddlFacturasCompra.Location = new System.Drawing.Point(95, 14);
            this.ddlFacturasCompra.Name = "ddlFacturasCompra";
            this.ddlFacturasCompra.Size = new System.Drawing.Size(307, 20);
            this.ddlFacturasCompra.TabIndex = 72;
            this.ddlFacturasCompra.ValueMember = "Id";
            // 
            // btnBuscarFacturasCompra
            // 
            this.btnBuscarFacturasCompra.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscarFacturasCompra.Image = global::FacturacionWindows.Properties.Resources.icoBuscar16x16;
            this.btnBuscarFacturasCompra.Location = new System.Drawing.Point(402, 13);
            this.btnBuscarFacturasCompra.Name = "btnBuscarFacturasCompra";
            this.btnBuscarFacturasCompra.Size = new System.Drawing.Size(30, 22);
            this.btnBuscarFacturasCompra.TabIndex = 75;
            this.btnBuscarFacturasCompra.UseVisualStyleBackColor = true;
            this.btnBuscarFacturasCompra.Click += new System.EventHandler(this.btnBuscarFacturasCompra_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.ddlPagadoA);
            this.groupBox3.Controls.Add(this.btnBorrarPagadoA);
            this.groupBox3.Controls.Add(this.btnBuscarPagadoA);
            this.groupBox3.Controls.Add(this.txtNumIdentidadOtro);
            this.groupBox3.Controls.Add(this.ddlTipoPagadoA);
            this.groupBox3.Controls.Add(this.txtPagadoAOtro);
            this.groupBox3.Controls.Add(this.label9);
            this.groupBox3.Controls.Add(this.label10);
            this.groupBox3.Controls.Add(this.label11);
            this.groupBox3.Controls.Add(this.label15);
            this.groupBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox3.Location = new System.Drawing.Point(648, 64);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(466, 89);
            this.groupBox3.TabIndex = 126;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Pagado A";
            // 
            // ddlPagadoA
            // 
            this.ddlPagadoA.DisplayMember = "NombreCompleto";
            this.ddlPagadoA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlPagadoA.Enabled = false;
            this.ddlPagadoA.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlPagadoA.FormattingEnabled = true;
            this.ddlPagadoA.Location = new System.Drawing.Point(93, 38);
            this.ddlPagadoA.Name = "ddlPagadoA";
            this.ddlPagadoA.Size = new System.Drawing.Size(309, 20);
            this.ddlPagadoA.TabIndex = 10078;
            this.ddlPagadoA.ValueMember = "Id";
            // 
            // btnBorrarPagadoA
            // 
            this.btnBorrarPagadoA.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBorrarPagadoA.Image = global::FacturacionWindows.Properties.Resources.icoDelete16X16;
            this.btnBorrarPagadoA.Location = new System.Drawing.Point(431, 37);
            this.btnBorrarPagadoA.Name = "btnBorrarPagadoA";
            this.btnBorrarPagadoA.Size = new System.Drawing.Size(30, 22);
            this.btnBorrarPagadoA.TabIndex = 133;
            this.btnBorrarPagadoA.UseVisualStyleBackColor = true;
            this.btnBorrarPagadoA.Click += new System.EventHandler(this.btnBorrarPagadoA_Click);
            // 
            // btnBuscarPagadoA
            // 
            this.btnBuscarPagadoA.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscarPagadoA.Image = global::FacturacionWindows.Properties.Resources.icoBuscar16x16;
            this.btnBuscarPagadoA.Location = new System.Drawing.Point(402, 37);
            this.btnBuscarPagadoA.Name = "btnBuscarPagadoA";
            this.btnBuscarPagadoA.Size = new System.Drawing.Size(30, 22);
            this.btnBuscarPagadoA.TabIndex = 132;
            this.btnBuscarPagadoA.UseVisualStyleBackColor = true;
            this.btnBuscarPagadoA.Click += new System.EventHandler(this.btnBuscarPagadoA_Click);
            // 
            // txtNumIdentidadOtro
            // 
            this.txtNumIdentidadOtro.Enabled = false;
            this.txtNumIdentidadOtro.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNumIdentidadOtro.Location = new System.Drawing.Point(93, 63);
            this.txtNumIdentidadOtro.Name = "txtNumIdentidadOtro";
            this.txtNumIdentidadOtro.Size = new System.Drawing.Size(88, 20);
            this.txtNumIdentidadOtro.TabIndex = 133;
            this.txtNumIdentidadOtro.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtNumIdentidadOtro.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtNumIdentidadOtro.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtNumIdentidadOtro.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // ddlTipoPagadoA
            // 
            this.ddlTipoPagadoA.DisplayMember = "TipoPagadoA";
            this.ddlTipoPagadoA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlTipoPagadoA.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlTipoPagadoA.FormattingEnabled = true;
            this.ddlTipoPagadoA.Location = new System.Drawing.Point(93, 13);
            this.ddlTipoPagadoA.Name = "ddlTipoPagadoA";
            this.ddlTipoPagadoA.Size = new System.Drawing.Size(367, 20);
            this.ddlTipoPagadoA.TabIndex = 132;
            this.ddlTipoPagadoA.ValueMember = "Id";
            this.ddlTipoPagadoA.SelectionChangeCommitted += new System.EventHandler(this.ddlTipoPagadoA_SelectionChangeCommitted);
            // 
            // txtPagadoAOtro
            // 
            this.txtPagadoAOtro.Enabled = false;
            this.txtPagadoAOtro.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPagadoAOtro.Location = new System.Drawing.Point(265, 63);
            this.txtPagadoAOtro.MaxLength = 50;
            this.txtPagadoAOtro.Name = "txtPagadoAOtro";
            this.txtPagadoAOtro.Size = new System.Drawing.Size(195, 20);
            this.txtPagadoAOtro.TabIndex = 121;
            this.txtPagadoAOtro.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtPagadoAOtro.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtPagadoAOtro.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtPagadoAOtro.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(188, 68);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(75, 12);
            this.label9.TabIndex = 122;
            this.label9.Text = "NOMBRE OTRO";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(36, 43);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(55, 12);
            this.label10.TabIndex = 120;
            this.label10.Text = "PAGADO A";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(6, 68);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(85, 12);
            this.label11.TabIndex = 100;
            this.label11.Text = "IDENTIDAD OTRO";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label15.Location = new System.Drawing.Point(47, 18);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(45, 12);
            this.label15.TabIndex = 97;
            this.label15.Text = "TIPO (F2)";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.lsbConceptos);
            this.groupBox4.Controls.Add(this.btnLimpiarConceptos);
            this.groupBox4.Controls.Add(this.btnTodosConceptos);
            this.groupBox4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox4.Location = new System.Drawing.Point(648, 153);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(466, 105);
            this.groupBox4.TabIndex = 132;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Conceptos";
            // 
            // lsbConceptos
            // 
            this.lsbConceptos.DisplayMember = "Nombre";
            this.lsbConceptos.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lsbConceptos.FormattingEnabled = true;
            this.lsbConceptos.HorizontalScrollbar = true;
            this.lsbConceptos.Location = new System.Drawing.Point(6, 31);
            this.lsbConceptos.Name = "lsbConceptos";
            this.lsbConceptos.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.lsbConceptos.Size = new System.Drawing.Size(454, 69);
            this.lsbConceptos.TabIndex = 121;
            this.lsbConceptos.ValueMember = "Id";
            // 
            // btnLimpiarConceptos
            // 
            this.btnLimpiarConceptos.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLimpiarConceptos.Location = new System.Drawing.Point(340, 13);
            this.btnLimpiarConceptos.Name = "btnLimpiarConceptos";
            this.btnLimpiarConceptos.Size = new System.Drawing.Size(121, 18);
            this.btnLimpiarConceptos.TabIndex = 122;
            this.btnLimpiarConceptos.Text = "LIMPIAR TODO";
            this.btnLimpiarConceptos.UseVisualStyleBackColor = true;
            this.btnLimpiarConceptos.Click += new System.EventHandler(this.btnLimpiarConceptos_Click);
            // 
            // btnTodosConceptos
            // 
            this.btnTodosConceptos.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnTodosConceptos.Location = new System.Drawing.Point(220, 13);
            this.btnTodosConceptos.Name = "btnTodosConceptos";
            this.btnTodosConceptos.Size = new System.Drawing.Size(121, 18);
            this.btnTodosConceptos.TabIndex = 119;
            this.btnTodosConceptos.Text = "SELECCIONAR TODO";
            this.btnTodosConceptos.UseVisualStyleBackColor = true;
            this.btnTodosConceptos.Click += new System.EventHandler(this.btnTodosConceptos_Click);
            // 
            // grvComprobantesEgreso
            // 
            this.grvComprobantesEgreso.AllowUserToAddRows = false;
            this.grvComprobantesEgreso.AllowUserToDeleteRows = false;
            this.grvComprobantesEgreso.AllowUserToResizeColumns = false;
            this.grvComprobantesEgreso.AllowUserToResizeRows = false;
            this.grvComprobantesEgreso.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grvComprobantesEgreso.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grvComprobantesEgreso.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grvComprobantesEgreso.DefaultCellStyle = dataGridViewCellStyle2;
            this.grvComprobantesEgreso.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.grvComprobantesEgreso.Location = new System.Drawing.Point(2, 277);
            this.grvComprobantesEgreso.MultiSelect = false;
            this.grvComprobantesEgreso.Name = "grvComprobantesEgreso";
            this.grvComprobantesEgreso.RowHeadersWidth = 25;
            this.grvComprobantesEgreso.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvComprobantesEgreso.Size = new System.Drawing.Size(1282, 413);
            this.grvComprobantesEgreso.TabIndex = 133;
            // 
            // lblTotalCE
            // 
            this.lblTotalCE.AutoSize = true;
            this.lblTotalCE.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTotalCE.ForeColor = System.Drawing.Color.DarkGreen;
            this.lblTotalCE.Location = new System.Drawing.Point(43, 263);
            this.lblTotalCE.Name = "lblTotalCE";
            this.lblTotalCE.Size = new System.Drawing.Size(32, 13);
            this.lblTotalCE.TabIndex = 135;
            this.lblTotalCE.Text = "0,00";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(2, 263);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(46, 12);
            this.label7.TabIndex = 134;
            this.label7.Text = "TOTAL: ";
            // 
            // btnAnularComprobantesEgreso
            // 
            this.btnAnularComprobantesEgreso.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAnularComprobantesEgreso.Location = new System.Drawing.Point(667, 27);
            this.btnAnularComprobantesEgreso.Name = "btnAnularComprobantesEgreso";
            this.btnAnularComprobantesEgreso.Size = new System.Drawing.Size(150, 34);
            this.btnAnularComprobantesEgreso.TabIndex = 138;
            this.btnAnularComprobantesEgreso.Text = "ANULAR (F10)";
            this.btnAnularComprobantesEgreso.UseVisualStyleBackColor = true;
            this.btnAnularComprobantesEgreso.Click += new System.EventHandler(this.btnAnularComprobantesEgreso_Click);
            // 
            // btnImprimirComprobantesEgreso
            // 
            this.btnImprimirComprobantesEgreso.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnImprimirComprobantesEgreso.Location = new System.Drawing.Point(816, 27);
            this.btnImprimirComprobantesEgreso.Name = "btnImprimirComprobantesEgreso";
            this.btnImprimirComprobantesEgreso.Size = new System.Drawing.Size(150, 34);
            this.btnImprimirComprobantesEgreso.TabIndex = 137;
            this.btnImprimirComprobantesEgreso.Text = "IMPRIMIR (F11)";
            this.btnImprimirComprobantesEgreso.UseVisualStyleBackColor = true;
            this.btnImprimirComprobantesEgreso.Click += new System.EventHandler(this.btnImprimirComprobantesEgreso_Click);
            // 
            // btnBuscarComprobantesEgreso
            // 
            this.btnBuscarComprobantesEgreso.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscarComprobantesEgreso.Location = new System.Drawing.Point(965, 27);
            this.btnBuscarComprobantesEgreso.Name = "btnBuscarComprobantesEgreso";
            this.btnBuscarComprobantesEgreso.Size = new System.Drawing.Size(150, 34);
            this.btnBuscarComprobantesEgreso.TabIndex = 136;
            this.btnBuscarComprobantesEgreso.Text = "BUSCAR (F12)";
            this.btnBuscarComprobantesEgreso.UseVisualStyleBackColor = true;
            this.btnBuscarComprobantesEgreso.Click += new System.EventHandler(this.btnBuscarComprobantesEgreso_Click);
            // 
            // rpvCE
            // 
            this.rpvCE.DocumentMapWidth = 8;
            this.rpvCE.Enabled = false;
            reportDataSource1.Name = "dataSetConsultarFacturaVenta";
            reportDataSource1.Value = null;
            this.rpvCE.LocalReport.DataSources.Add(reportDataSource1);
            this.rpvCE.LocalReport.ReportEmbeddedResource = "FacturacionWindows.Reportes.FacturaVentaElRancho.rdlc";
            this.rpvCE.Location = new System.Drawing.Point(9, 58);
            this.rpvCE.Name = "rpvCE";
            this.rpvCE.Size = new System.Drawing.Size(13, 27);
            this.rpvCE.TabIndex = 139;
            this.rpvCE.Visible = false;
            this.rpvCE.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this.rpvCE_RenderingComplete);
            // 
            // consultarCEReporteTableAdapter
            // 
            this.consultarCEReporteTableAdapter.ClearBeforeFill = true;
            // 
            // consultarReportesDatosBasicosTableAdapter
            // 
            this.consultarReportesDatosBasicosTableAdapter.ClearBeforeFill = true;
            // 
            // dataSetCE
            // 
            this.dataSetCE.DataSetName = "DataSetCE";
            this.dataSetCE.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // BuscarCE
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1284, 691);
            this.Controls.Add(this.rpvCE);
            this.Controls.Add(this.btnAnularComprobantesEgreso);
            this.Controls.Add(this.btnImprimirComprobantesEgreso);
            this.Controls.Add(this.btnBuscarComprobantesEgreso);
            this.Controls.Add(this.lblTotalCE);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.grvComprobantesEgreso);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.KeyPreview = true;
            this.MaximumSize = new System.Drawing.Size(1300, 730);
            this.MinimumSize = new System.Drawing.Size(1300, 730);
            this.Name = "BuscarCE";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Buscar Abono a Compra/Gasto/Egreso";
            this.Load += new System.EventHandler(this.BuscarCE_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BuscarCE_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grvComprobantesEgreso)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetCE)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
