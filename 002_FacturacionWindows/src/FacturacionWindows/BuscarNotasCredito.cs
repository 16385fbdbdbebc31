using System;
using System.Data;
using System.Windows.Forms;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows
{
    public class BuscarNotasCredito : FormBase
    {
        #region DECLARACIONES

        private System.Windows.Forms.TextBox txtNumero;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView grvNotasCredito;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DateTimePicker txtFechaFinal;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DateTimePicker txtFechaInicial;
        private System.Windows.Forms.ComboBox ddlClientes;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnBuscarNotasCredito;
        private System.Windows.Forms.CheckBox chkFechaFinal;
        private System.Windows.Forms.CheckBox chkFechaInicial;
        private System.Windows.Forms.CheckBox chkClientes;
        private System.Windows.Forms.TextBox txtTotalFinal;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txtTotalInicial;
        private Microsoft.Reporting.WinForms.ReportViewer rpvNotasCredito;
        private System.Windows.Forms.ComboBox ddlFacturasVenta;
        private System.Windows.Forms.Label label11;
        private DataSetNotasCredito dataSetNotasCredito;
        private System.Windows.Forms.Button btnBuscarClientes;
        private System.Windows.Forms.Button btnBuscarFacturasVenta;
        private FacturacionWindows.DataSetNotasCreditoTableAdapters.ConsultarNotaCreditoReporteTableAdapter consultarNotaCreditoReporteTableAdapter;
        private FacturacionWindows.DataSetNotasCreditoTableAdapters.ConsultarReportesDatosBasicosTableAdapter consultarReportesDatosBasicosTableAdapter;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox chkFacturasVenta;
        private System.Windows.Forms.Button btnImprimirNotasCredito;
        private System.Windows.Forms.Button btnBuscarEmpleados;
        private System.Windows.Forms.CheckBox chkEmpleadoElaboro;
        private System.Windows.Forms.ComboBox ddlEmpleadoElaboro;
        private System.Windows.Forms.Label label4;
        private Label lblTotalNotasCredito;
        private Label label7;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region CONSTRUCTOR
        public BuscarNotasCredito() { InitializeComponent(); ItemMenuActivo = MenuItemActivo.BuscarNotasCredito; bool bolExisteOri = (VariablesGlobales.Ori != null); MostrarMenu = !bolExisteOri; MostrarBotonCerrar = bolExisteOri; }
        #endregion

        #region EVENTOS
        #region EVENTOS FORMULARIO

        public void BuscarNotasCredito_Load(object sender, EventArgs e)
        {
            try
            {
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
                ActiveControl = txtNumero;

                CargarClientePorDefecto();
                CargarComboFacturasVenta();
                CargarComboEmpleadoElaboro(VariablesGlobales.IdEmpleado.Value);

                if (VariablesGlobales.BNCIdCliente != null)
                {
                    CargarComboClientes(Convert.ToInt32(VariablesGlobales.BNCIdCliente));
                    chkClientes.Enabled = true;
                    chkClientes.Checked = true;
                }

                if (VariablesGlobales.BNCNumero != null)
                {
                    txtNumero.Text = VariablesGlobales.BNCNumero;
                }

                if (VariablesGlobales.BNCIdFactura != null)
                {
                    CargarComboFacturasVenta((int)VariablesGlobales.BNCIdFactura);
                    chkFacturasVenta.Enabled = true;
                    chkFacturasVenta.Checked = true;
                }

                if (VariablesGlobales.BNCIdEmpleadoElaboro != null)
                {
                    ddlEmpleadoElaboro.SelectedValue = VariablesGlobales.BNCIdEmpleadoElaboro.ToString();
                    chkEmpleadoElaboro.Enabled = true;
                    chkEmpleadoElaboro.Checked = true;
                }

                if (VariablesGlobales.BNCFechaInicial != null)
                {
                    txtFechaInicial.Value = Convert.ToDateTime(VariablesGlobales.BNCFechaInicial);
                    chkFechaInicial.Enabled = true;
                    chkFechaInicial.Checked = true;
                }

                if (VariablesGlobales.BNCFechaFinal != null)
                {
                    txtFechaFinal.Value = Convert.ToDateTime(VariablesGlobales.BNCFechaFinal);
                    chkFechaFinal.Enabled = true;
                    chkFechaFinal.Checked = true;
                }

                if (VariablesGlobales.BNCTotalInicial != null)
                {
                    txtTotalInicial.Text = VariablesGlobales.BNCTotalInicial.ToString();
                }

                if (VariablesGlobales.BNCTotalFinal != null)
                {
                    txtTotalFinal.Text = VariablesGlobales.BNCTotalFinal.ToString();
                }

                if (VariablesGlobales.NotasCredito != null)
                    btnBuscar_Click(new System.Object(), new System.EventArgs());

                chkFechaInicial_CheckedChanged(new System.Object(), new System.EventArgs());
                chkFechaFinal_CheckedChanged(new System.Object(), new System.EventArgs());
                chkEmpleadoElaboro_CheckedChanged(new System.Object(), new System.EventArgs());
                chkFacturasVenta_CheckedChanged(new System.Object(), new System.EventArgs());
                chkClientes_CheckedChanged(new System.Object(), new System.EventArgs());
            }
            catch (Exception f)
            {
                MessageBox.Show("Error: " + f.Message);
            }
        }
        private void BuscarNotasCredito_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Escape && !mnuGeneral.Visible) Utilidadess.CerrarFormulario(this);
                else if (e.KeyCode == Keys.F12) btnBuscar_Click(new System.Object(), new System.EventArgs());
                else if (e.KeyCode == Keys.F11) btnImprimirNotasCredito_Click(new System.Object(), new System.EventArgs());
            }
            catch (Exception f)
            {
                MessageBox.Show("Error: " + f.Message);
            }
        }
        #endregion

        #region EVENTOS BOTONES


        private void btnBuscar_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarNotasCredito"))
            {
                try
                {
                    #region REINICIAR RETORNO

                    VariablesGlobales.BNCIdCliente = null;
                    VariablesGlobales.BNCNumero = null;
                    VariablesGlobales.BNCIdFactura = null;
                    VariablesGlobales.BNCIdEmpleadoElaboro = null;
                    VariablesGlobales.BNCFechaInicial = null;
                    VariablesGlobales.BNCFechaFinal = null;
                    VariablesGlobales.BNCTotalInicial = null;
                    VariablesGlobales.BNCTotalFinal = null;

                    #endregion

                    Logica.NotasCredito NotasCredito = new Logica.NotasCredito();

                    if (chkClientes.Checked == true)
                    {
                        NotasCredito.IdCliente = Convert.ToInt32(ddlClientes.SelectedValue);
                        VariablesGlobales.BNCIdCliente = Convert.ToInt32(ddlClientes.SelectedValue);
                    }

                    if (txtNumero.Text.Trim().Length > 0)
                    {
                        NotasCredito.Numero = txtNumero.Text;
                        VariablesGlobales.BNCNumero = txtNumero.Text;
                    }

                    if (chkFacturasVenta.Checked == true && ddlFacturasVenta.SelectedValue.ToString() != "-1")
                    {
                        NotasCredito.IdFactura = Convert.ToInt32(ddlFacturasVenta.SelectedValue);
                        VariablesGlobales.BNCIdFactura = Convert.ToInt32(ddlFacturasVenta.SelectedValue);
                    }

                    if (chkEmpleadoElaboro.Checked == true)
                    {
                        NotasCredito.IdEmpleadoElaboro = Convert.ToInt32(ddlEmpleadoElaboro.SelectedValue);
                        VariablesGlobales.BNCIdEmpleadoElaboro = Convert.ToInt32(ddlEmpleadoElaboro.SelectedValue);
                    }

                    if (chkFechaInicial.Checked == true)
                    {
                        NotasCredito.FechaInicial = txtFechaInicial.Value.Date;
                        VariablesGlobales.BNCFechaInicial = txtFechaInicial.Value.Date;
                    }

                    if (chkFechaFinal.Checked == true)
                    {
                        NotasCredito.FechaFinal = txtFechaFinal.Value.Date;
                        VariablesGlobales.BNCFechaFinal = txtFechaFinal.Value.Date;
                    }

                    if (txtTotalInicial.Text.Trim().Length > 0)
                    {
                        NotasCredito.TotalInicial = Convert.ToDecimal(txtTotalInicial.Text);
                        VariablesGlobales.BNCTotalInicial = Convert.ToDecimal(txtTotalInicial.Text);
                    }

                    if (txtTotalFinal.Text.Trim().Length > 0)
                    {
                        NotasCredito.TotalFinal = Convert.ToDecimal(txtTotalFinal.Text);
                        VariablesGlobales.BNCTotalFinal = Convert.ToDecimal(txtTotalFinal.Text);
                    }

                    NotasCredito.ConsultarNotasCredito();
                    grvNotasCredito.DataSource = NotasCredito.DT.DefaultView;
                    VariablesGlobales.NotasCredito = true;

                    FormatearGrilla();

                    decimal decTotal;
                    decTotal = 0;
                    for (int i = 0; i < NotasCredito.DT.Rows.Count; i++)
                    {
                        if (!Convert.ToBoolean(NotasCredito.DT.Rows[i]["Anulado"])) // No anuladas
                        {
                            decTotal += Convert.ToDecimal(NotasCredito.DT.Rows[i]["Total"]);
                        }
                    }
                    lblTotalNotasCredito.Text = decTotal.ToString("N");

                    grvNotasCredito.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }
        private void btnBuscarClientes_Click(object sender, System.EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarClientes"))
            {
                try
                {
                    VariablesGlobales.FormBuscarNotasCredito = this;
                    VariablesGlobales.Ori = "bnc";
                    BuscarClientes FormularioBuscarClientes = new BuscarClientes();
                    FormularioBuscarClientes.ShowDialog();
                    VariablesGlobales.Ori = null;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }
        private void btnBuscarFacturasVenta_Click(object sender, System.EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarFacturasVenta"))
            {
                try
                {
                    VariablesGlobales.FormBuscarNotasCredito = this;
                    VariablesGlobales.Ori = "bnc";
                    BuscarFacturasVenta FormularioBuscarFacturasVenta = new BuscarFacturasVenta();
                    FormularioBuscarFacturasVenta.ShowDialog();
                    VariablesGlobales.Ori = null;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }
        private void btnBuscarEmpleados_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarEmpleados"))
            {
                try
                {
                    VariablesGlobales.FormBuscarNotasCredito = this;
                    VariablesGlobales.Ori = "bnc";
                    BuscarEmpleados FormularioBuscarEmpleados = new BuscarEmpleados();
                    FormularioBuscarEmpleados.ShowDialog();
                    VariablesGlobales.Ori = null;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }
        private void btnImprimirNotasCredito_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnImprimirNotasCredito"))
            {
                try
                {
                    if (grvNotasCredito.SelectedRows.Count > 0)
                    {
                        for (int i = 0; i < grvNotasCredito.SelectedRows.Count; i++)
                        {
                            int intId = Convert.ToInt32(grvNotasCredito.SelectedRows[i].Cells["Id"].Value);

                            #region PARAMETROS PARA LEER LOS DATOS CUANDO ENTRA A IMPRIMIR
                            string strInicialesCliente = VariablesGlobales.InicialesCliente;
                            string strConnectionString;

                            if (VariablesGlobales.AlcanceFacturador == 1) /*INTERNO - LOCAL*/
                                strConnectionString = VariablesGlobales.ConnectionStringWindows;
                            else /*EXTERNO - REMOTO*/
                                strConnectionString = VariablesGlobales.ConnectionStringWindowsRemoto;

                            #endregion

                            Logica.Reportes Reportes = new Logica.Reportes();
                            Reportes.Tipo = "NotasCredito";
                            Reportes.ConsultarReportes();

                            if (Reportes.DT.Rows.Count == 1)
                            {
                                rpvNotasCredito.Reset();

                                FacturacionWindows.Utilidades.ReportViewerHelper.CargarReporte(
                                    rpvNotasCredito,
                                    Reportes.DT.Rows[0]["Nombre"].ToString());

                                consultarNotaCreditoReporteTableAdapter.Connection.ConnectionString = strConnectionString;
                                consultarReportesDatosBasicosTableAdapter.Connection.ConnectionString = strConnectionString;
                                
                                try { consultarReportesDatosBasicosTableAdapter.Fill(dataSetNotasCredito.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario); }
                                catch (Exception) { consultarReportesDatosBasicosTableAdapter.Fill(dataSetNotasCredito.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario); }
                                Microsoft.Reporting.WinForms.ReportDataSource reportDataSource3 = new Microsoft.Reporting.WinForms.ReportDataSource();
                                reportDataSource3.Name = "dataSetConsultarReportesDatosBasicos";
                                reportDataSource3.Value = this.dataSetNotasCredito.ConsultarReportesDatosBasicos;
                                rpvNotasCredito.LocalReport.DataSources.Add(reportDataSource3);

                                try { this.consultarNotaCreditoReporteTableAdapter.Fill(dataSetNotasCredito.ConsultarNotaCreditoReporte, intId); }
                                catch (Exception) { this.consultarNotaCreditoReporteTableAdapter.Fill(dataSetNotasCredito.ConsultarNotaCreditoReporte, intId); }
                                Microsoft.Reporting.WinForms.ReportDataSource reportDataSource3_2 = new Microsoft.Reporting.WinForms.ReportDataSource();
                                reportDataSource3_2.Name = "dataSetConsultarNotaCreditoReporte";
                                reportDataSource3_2.Value = this.dataSetNotasCredito.ConsultarNotaCreditoReporte;
                                rpvNotasCredito.LocalReport.DataSources.Add(reportDataSource3_2);
                                
                                rpvNotasCredito.RefreshReport();
                            }
                            else
                            {
                                if (Reportes.DT.Rows.Count > 1)
                                {
                                    VariablesGlobales.ReporteAImprimir = "NotasCredito";
                                    ImprimirReportes ImprimirReportes = new ImprimirReportes();
                                    VariablesGlobales.IdFiltroReporte = intId;
                                    Utilidadess.ConfigurarFormularioImpresion(ImprimirReportes, Reportes.DT);
                                    ImprimirReportes.ShowDialog();
                                    VariablesGlobales.ReporteAImprimir = null;
                                    VariablesGlobales.IdFiltroReporte = null;
                                }
                                else
                                {
                                    if (Reportes.DT.Rows.Count == 0)
                                    {
                                        MessageBox.Show("Error: No tiene configurado ningún reporte para la Nota Crédito.");
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Necesita seleccionar una Nota Crédito para Imprimir.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }
        #endregion

        #region EVENTOS CONTROLES DE CHEQUEO
        private void chkFechaInicial_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                txtFechaInicial.Enabled = chkFechaInicial.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        private void chkFechaFinal_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                txtFechaFinal.Enabled = chkFechaFinal.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        private void chkFacturasVenta_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ddlFacturasVenta.Enabled = chkFacturasVenta.Checked;
                btnBuscarFacturasVenta.Enabled = chkFacturasVenta.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        private void chkEmpleadoElaboro_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ddlEmpleadoElaboro.Enabled = chkEmpleadoElaboro.Checked;
                btnBuscarEmpleados.Enabled = chkEmpleadoElaboro.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        private void chkClientes_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ddlClientes.Enabled = chkClientes.Checked;
                btnBuscarClientes.Enabled = chkClientes.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        #endregion

        #region EVENTOS CONTROLES DE TEXTO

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
        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                #region ENTER
                if (e.KeyChar == Convert.ToChar(13))
                {
                    if (((TextBox)sender).Name == "txtNumero" || ((TextBox)sender).Name == "txtTotalInicial" || ((TextBox)sender).Name == "txtTotalFinal")
                    {
                        if (txtNumero.Text.Trim().Length > 0 || txtTotalInicial.Text.Trim().Length > 0 || txtTotalFinal.Text.Trim().Length > 0)
                        {
                            btnBuscar_Click(new System.Object(), new System.EventArgs());
                            grvNotasCredito.Focus();
                        }
                        else
                        {
                            btnBuscarNotasCredito.Focus();
                        }
                    }
                    else
                    {
                        e.Handled = true;
                        SendKeys.Send("{TAB}");
                    }
                } 
                #endregion

                if (((TextBox)sender).Name == "txtTotalInicial" || ((TextBox)sender).Name == "txtTotalFinal")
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
        private void txtTodos_Validated(object sender, EventArgs e)
        {
            ((TextBox)sender).Text = ((TextBox)sender).Text.Replace('.', ',');

            try
            {
                if (((TextBox)sender).Text.Trim().Length > 0) Convert.ToDecimal(((TextBox)sender).Text);
            }
            catch (Exception)
            {
                MessageBox.Show("Las cantidades y valores deben ser numéricos positivos.");
                ((TextBox)sender).Text = "";
            }
        }
        #endregion

        #region EVENTOS GRILLAS
        private void grvNotasCredito_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter)
                {
                    if (grvNotasCredito.Rows.Count > 0)
                    {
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
        private void grvNotasCredito_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (VariablesGlobales.Ori != null)
                {
                    SeleccionarFila(e.RowIndex);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        #endregion

        #region EVENTOS IMPRESION

        private void rpvNotasCredito_RenderingComplete(object sender, Microsoft.Reporting.WinForms.RenderingCompleteEventArgs e)
        {
            try
            {
                Utilidadess.AbrirCuadroImpresion(rpvNotasCredito);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        #endregion

        #endregion
        #region MÉTODOS

        private void SeleccionarFila(int intIndex)
        {
            if (VariablesGlobales.Ori == "bce")
            {
                // ** BUSCAR COMPROBANTES DE EGRESO

                ((BuscarCE)VariablesGlobales.FormBuscarCE).CargarComboNotasCredito(Convert.ToInt32(grvNotasCredito.Rows[intIndex].Cells["Id"].Value));
            }
            Utilidadess.CerrarFormulario(this);
        }

        public void CargarComboClientes(int intValueMember = -1)
        {
            Logica.Clientes Clientes = new Logica.Clientes();
            Clientes.Id = intValueMember;
            Clientes.ConsultarClientes();

            if (intValueMember == -1)
            {
                DataRow row = Clientes.DT.NewRow();
                row[ddlClientes.ValueMember] = "-1";
                row[ddlClientes.DisplayMember] = "NINGUNO";
                Clientes.DT.Rows.InsertAt(row, 0);
            }

            ddlClientes.DataSource = Clientes.DT;
        }

        private void CargarClientePorDefecto()
        {
            Logica.Clientes Clientes = new Logica.Clientes();
            Clientes.PorDefecto = true;
            Clientes.ConsultarClientes();

            if (Clientes.DT.Rows.Count > 0)
            {
                CargarComboClientes((int)Clientes.DT.Rows[0]["Id"]);
            }
        }

        public void CargarComboFacturasVenta(int intValueMember = -1)
        {
            Logica.FacturasVenta FacturasCompra = new Logica.FacturasVenta();
            FacturasCompra.Id = intValueMember;
            FacturasCompra.ConsultarFacturasVenta();

            if (intValueMember == -1)
            {
                DataRow row = FacturasCompra.DT.NewRow();
                row[ddlFacturasVenta.ValueMember] = "-1";
                row[ddlFacturasVenta.DisplayMember] = "TODAS";
                FacturasCompra.DT.Rows.InsertAt(row, 0);
            }

            ddlFacturasVenta.DataSource = FacturasCompra.DT;
        }

        public void CargarComboEmpleadoElaboro(int intValueMember = -1)
        {
            Logica.Empleados Empleados = new Logica.Empleados();
            Empleados.Id = intValueMember;
            Empleados.ConsultarEmpleados();

            if (intValueMember == -1)
            {
                DataRow row = Empleados.DT.NewRow();
                row[ddlEmpleadoElaboro.ValueMember] = "-1";
                row[ddlEmpleadoElaboro.DisplayMember] = "NINGUNO";
                Empleados.DT.Rows.InsertAt(row, 0);
            }

            ddlEmpleadoElaboro.DataSource = Empleados.DT;
        }

        private void SendDrawerOpenCommand()
        {
            try
            {
                const string commands = "";

                bool sent = RawPrinterHelper.SendStringToPrinter("POS", commands);

                if (!sent)
                {
                    MessageBox.Show("Error al enviar comando a la impresora.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void FormatearGrilla()
        {

            #region INVISIBLES COLUMNAS

            this.grvNotasCredito.Columns["Id"].Visible = false;
            this.grvNotasCredito.Columns["NombreComercialCliente"].Visible = false;
            this.grvNotasCredito.Columns["IdFactura"].Visible = false;
            this.grvNotasCredito.Columns["NumeroFactura"].Visible = false;
            this.grvNotasCredito.Columns["IdEmpleadoElaboro"].Visible = false;
            this.grvNotasCredito.Columns["EmpleadoElaboroCompleto"].Visible = false;
            this.grvNotasCredito.Columns["IdEmpleadoReviso"].Visible = false;
            this.grvNotasCredito.Columns["EmpleadoRevisoCompleto"].Visible = false;
            this.grvNotasCredito.Columns["IdEmpleadoAprobo"].Visible = false;
            this.grvNotasCredito.Columns["EmpleadoAproboCompleto"].Visible = false;
            this.grvNotasCredito.Columns["IdEmpleadoContabilizo"].Visible = false;
            this.grvNotasCredito.Columns["EmpleadoContabilizoCompleto"].Visible = false;
            this.grvNotasCredito.Columns["Observaciones"].Visible = false;
            this.grvNotasCredito.Columns["IdUsuarioInserto"].Visible = false;
            this.grvNotasCredito.Columns["FechaInserto"].Visible = false;
            this.grvNotasCredito.Columns["IdUsuarioModifico"].Visible = false;
            this.grvNotasCredito.Columns["FechaModifico"].Visible = false;
            this.grvNotasCredito.Columns["Anulado"].Visible = false;
            this.grvNotasCredito.Columns["AnuladoSiNo"].Visible = false;
            this.grvNotasCredito.Columns["EmpleadoElaboro"].Visible = false;
            this.grvNotasCredito.Columns["uuid"].Visible = false;

            this.grvNotasCredito.Columns["Total"].DefaultCellStyle.Format = "c";
            this.grvNotasCredito.Columns["TotalFactura"].DefaultCellStyle.Format = "c";
            this.grvNotasCredito.Columns["Total"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.grvNotasCredito.Columns["TotalFactura"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.grvNotasCredito.Columns["Fecha"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            #endregion

            #region ENCABEZADOS COLUMNAS

            this.grvNotasCredito.Columns["Numero"].HeaderText = "NÚMERO";
            this.grvNotasCredito.Columns["Fecha"].HeaderText = "FECHA";
            this.grvNotasCredito.Columns["Total"].HeaderText = "TOTAL NOTA CRÉDITO";
            this.grvNotasCredito.Columns["NumeroFacturaListado"].HeaderText = "FACTURA";
            this.grvNotasCredito.Columns["NombresApellidosNombreComercialRazonSocial"].HeaderText = "CLIENTE";
            this.grvNotasCredito.Columns["NumeroDocumentoIdentidadCompleto"].HeaderText = "NÚMERO DOCUMENTO";
            this.grvNotasCredito.Columns["TotalFactura"].HeaderText = "TOTAL FACTURA";

            #endregion
        }

        #endregion

        #region PROPIEDADES

        public ComboBox Clientes { get { return ddlClientes; } }

        public ComboBox FacturasVenta { get { return ddlFacturasVenta; } }

        protected override DataGridView GrillaExportable
        {
            get { return grvNotasCredito; }
        }

        #endregion

        #region INITIALIZECOMPONENT
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>

        /// Required method for Designer support - do not modify 

        /// the contents of this method with the code editor.

        /// </summary>

        private void InitializeComponent()

        {
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource1 = new Microsoft.Reporting.WinForms.ReportDataSource();
            this.txtTotalFinal = new System.Windows.Forms.TextBox();
            this.ddlFacturasVenta = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.chkFechaFinal = new System.Windows.Forms.CheckBox();
            this.chkFechaInicial = new System.Windows.Forms.CheckBox();
            this.txtTotalInicial = new System.Windows.Forms.TextBox();
            this.txtFechaFinal = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.txtFechaInicial = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.txtNumero = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.chkEmpleadoElaboro = new System.Windows.Forms.CheckBox();
            this.ddlEmpleadoElaboro = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.chkClientes = new System.Windows.Forms.CheckBox();
            this.ddlClientes = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.grvNotasCredito = new System.Windows.Forms.DataGridView();
            this.btnBuscarNotasCredito = new System.Windows.Forms.Button();
            this.rpvNotasCredito = new Microsoft.Reporting.WinForms.ReportViewer();
            this.dataSetNotasCredito = new FacturacionWindows.DataSetNotasCredito();
            this.consultarNotaCreditoReporteTableAdapter = new FacturacionWindows.DataSetNotasCreditoTableAdapters.ConsultarNotaCreditoReporteTableAdapter();
            this.consultarReportesDatosBasicosTableAdapter = new FacturacionWindows.DataSetNotasCreditoTableAdapters.ConsultarReportesDatosBasicosTableAdapter();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnBuscarEmpleados = new System.Windows.Forms.Button();
            this.chkFacturasVenta = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.btnBuscarClientes = new System.Windows.Forms.Button();
            this.btnBuscarFacturasVenta = new System.Windows.Forms.Button();
            this.btnImprimirNotasCredito = new System.Windows.Forms.Button();
            this.lblTotalNotasCredito = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.grvNotasCredito)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetNotasCredito)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtTotalFinal
            // 
            this.txtTotalFinal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTotalFinal.Location = new System.Drawing.Point(957, 37);
            this.txtTotalFinal.Name = "txtTotalFinal";
            this.txtTotalFinal.Size = new System.Drawing.Size(105, 20);
            this.txtTotalFinal.TabIndex = 3;
            this.txtTotalFinal.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtTotalFinal.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtTotalFinal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtTotalFinal.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtTotalFinal.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // ddlFacturasVenta
            // 
            this.ddlFacturasVenta.DisplayMember = "NumeroListado";
            this.ddlFacturasVenta.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFacturasVenta.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlFacturasVenta.FormattingEnabled = true;
            this.ddlFacturasVenta.Location = new System.Drawing.Point(77, 37);
            this.ddlFacturasVenta.Name = "ddlFacturasVenta";
            this.ddlFacturasVenta.Size = new System.Drawing.Size(89, 20);
            this.ddlFacturasVenta.TabIndex = 52;
            this.ddlFacturasVenta.ValueMember = "Id";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(5, 41);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(53, 12);
            this.label11.TabIndex = 53;
            this.label11.Text = "F.VENTA";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(871, 41);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(75, 12);
            this.label10.TabIndex = 54;
            this.label10.Text = "TOTAL FINAL";
            // 
            // chkFechaFinal
            // 
            this.chkFechaFinal.AutoSize = true;
            this.chkFechaFinal.Location = new System.Drawing.Point(733, 41);
            this.chkFechaFinal.Name = "chkFechaFinal";
            this.chkFechaFinal.Size = new System.Drawing.Size(15, 14);
            this.chkFechaFinal.TabIndex = 48;
            this.chkFechaFinal.UseVisualStyleBackColor = true;
            this.chkFechaFinal.CheckedChanged += new System.EventHandler(this.chkFechaFinal_CheckedChanged);
            // 
            // chkFechaInicial
            // 
            this.chkFechaInicial.AutoSize = true;
            this.chkFechaInicial.Location = new System.Drawing.Point(733, 18);
            this.chkFechaInicial.Name = "chkFechaInicial";
            this.chkFechaInicial.Size = new System.Drawing.Size(15, 14);
            this.chkFechaInicial.TabIndex = 47;
            this.chkFechaInicial.UseVisualStyleBackColor = true;
            this.chkFechaInicial.CheckedChanged += new System.EventHandler(this.chkFechaInicial_CheckedChanged);
            // 
            // txtTotalInicial
            // 
            this.txtTotalInicial.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTotalInicial.Location = new System.Drawing.Point(957, 14);
            this.txtTotalInicial.Name = "txtTotalInicial";
            this.txtTotalInicial.Size = new System.Drawing.Size(105, 20);
            this.txtTotalInicial.TabIndex = 2;
            this.txtTotalInicial.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtTotalInicial.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtTotalInicial.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtTotalInicial.Validated += new System.EventHandler(this.txtTodos_Validated);
            this.txtTotalInicial.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // txtFechaFinal
            // 
            this.txtFechaFinal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFechaFinal.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.txtFechaFinal.Location = new System.Drawing.Point(750, 38);
            this.txtFechaFinal.Name = "txtFechaFinal";
            this.txtFechaFinal.Size = new System.Drawing.Size(105, 20);
            this.txtFechaFinal.TabIndex = 23;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(667, 41);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 22;
            this.label3.Text = "FECHA FIN";
            // 
            // txtFechaInicial
            // 
            this.txtFechaInicial.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFechaInicial.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.txtFechaInicial.Location = new System.Drawing.Point(749, 15);
            this.txtFechaInicial.Name = "txtFechaInicial";
            this.txtFechaInicial.Size = new System.Drawing.Size(105, 20);
            this.txtFechaInicial.TabIndex = 21;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(667, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 12);
            this.label2.TabIndex = 20;
            this.label2.Text = "FECHA INI";
            // 
            // txtNumero
            // 
            this.txtNumero.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNumero.Location = new System.Drawing.Point(77, 14);
            this.txtNumero.Name = "txtNumero";
            this.txtNumero.Size = new System.Drawing.Size(119, 20);
            this.txtNumero.TabIndex = 1;
            this.txtNumero.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtNumero.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtNumero.Enter += new System.EventHandler(this.txtTodos_Enter);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(5, 18);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(54, 12);
            this.label12.TabIndex = 18;
            this.label12.Text = "NÚMERO";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(871, 18);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(84, 12);
            this.label6.TabIndex = 42;
            this.label6.Text = "TOTAL INICIAL";
            // 
            // chkEmpleadoElaboro
            // 
            this.chkEmpleadoElaboro.AutoSize = true;
            this.chkEmpleadoElaboro.Location = new System.Drawing.Point(314, 41);
            this.chkEmpleadoElaboro.Name = "chkEmpleadoElaboro";
            this.chkEmpleadoElaboro.Size = new System.Drawing.Size(15, 14);
            this.chkEmpleadoElaboro.TabIndex = 82;
            this.chkEmpleadoElaboro.UseVisualStyleBackColor = true;
            this.chkEmpleadoElaboro.CheckedChanged += new System.EventHandler(this.chkEmpleadoElaboro_CheckedChanged);
            // 
            // ddlEmpleadoElaboro
            // 
            this.ddlEmpleadoElaboro.DisplayMember = "NombreCompleto";
            this.ddlEmpleadoElaboro.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlEmpleadoElaboro.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlEmpleadoElaboro.FormattingEnabled = true;
            this.ddlEmpleadoElaboro.Location = new System.Drawing.Point(329, 37);
            this.ddlEmpleadoElaboro.Name = "ddlEmpleadoElaboro";
            this.ddlEmpleadoElaboro.Size = new System.Drawing.Size(293, 20);
            this.ddlEmpleadoElaboro.TabIndex = 80;
            this.ddlEmpleadoElaboro.ValueMember = "Id";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(212, 41);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(99, 12);
            this.label4.TabIndex = 81;
            this.label4.Text = "ELABORADO POR";
            // 
            // chkClientes
            // 
            this.chkClientes.AutoSize = true;
            this.chkClientes.Location = new System.Drawing.Point(314, 15);
            this.chkClientes.Name = "chkClientes";
            this.chkClientes.Size = new System.Drawing.Size(15, 14);
            this.chkClientes.TabIndex = 51;
            this.chkClientes.UseVisualStyleBackColor = true;
            this.chkClientes.CheckedChanged += new System.EventHandler(this.chkClientes_CheckedChanged);
            // 
            // ddlClientes
            // 
            this.ddlClientes.DisplayMember = "NombreComercial";
            this.ddlClientes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlClientes.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlClientes.FormattingEnabled = true;
            this.ddlClientes.Location = new System.Drawing.Point(329, 12);
            this.ddlClientes.Name = "ddlClientes";
            this.ddlClientes.Size = new System.Drawing.Size(293, 20);
            this.ddlClientes.TabIndex = 41;
            this.ddlClientes.ValueMember = "Id";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(212, 18);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(51, 12);
            this.label8.TabIndex = 42;
            this.label8.Text = "CLIENTE";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(17, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(649, 25);
            this.label1.TabIndex = 39;
            this.label1.Text = "BUSCAR ANULACIONES / DEVOLUCIONES / NOTAS CRÉDITO";
            // 
            // grvNotasCredito
            // 
            this.grvNotasCredito.AllowUserToAddRows = false;
            this.grvNotasCredito.AllowUserToDeleteRows = false;
            this.grvNotasCredito.AllowUserToResizeColumns = false;
            this.grvNotasCredito.AllowUserToResizeRows = false;
            this.grvNotasCredito.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.grvNotasCredito.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.grvNotasCredito.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.grvNotasCredito.Location = new System.Drawing.Point(2, 150);
            this.grvNotasCredito.MultiSelect = false;
            this.grvNotasCredito.Name = "grvNotasCredito";
            this.grvNotasCredito.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvNotasCredito.Size = new System.Drawing.Size(1115, 482);
            this.grvNotasCredito.TabIndex = 3;
            this.grvNotasCredito.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grvNotasCredito_CellDoubleClick);
            this.grvNotasCredito.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grvNotasCredito_KeyDown);
            // 
            // btnBuscarNotasCredito
            // 
            this.btnBuscarNotasCredito.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscarNotasCredito.Location = new System.Drawing.Point(887, 35);
            this.btnBuscarNotasCredito.Name = "btnBuscarNotasCredito";
            this.btnBuscarNotasCredito.Size = new System.Drawing.Size(207, 34);
            this.btnBuscarNotasCredito.TabIndex = 2;
            this.btnBuscarNotasCredito.Text = "BUSCAR NOTAS CRÉDITO (F12)";
            this.btnBuscarNotasCredito.UseVisualStyleBackColor = true;
            this.btnBuscarNotasCredito.Click += new System.EventHandler(this.btnBuscar_Click);
            // 
            // rpvNotasCredito
            // 
            this.rpvNotasCredito.Enabled = false;
            this.rpvNotasCredito.DocumentMapWidth = 11;
            reportDataSource1.Name = "DataSet1";
            reportDataSource1.Value = null;
            this.rpvNotasCredito.LocalReport.DataSources.Add(reportDataSource1);
            this.rpvNotasCredito.LocalReport.ReportEmbeddedResource = "FacturacionWindows.Reportes.NotasCreditoTirilla.rdlc";
            this.rpvNotasCredito.Location = new System.Drawing.Point(3, 100);
            this.rpvNotasCredito.Name = "rpvNotasCredito";
            this.rpvNotasCredito.Size = new System.Drawing.Size(13, 28);
            this.rpvNotasCredito.TabIndex = 82;
            this.rpvNotasCredito.Visible = false;
            this.rpvNotasCredito.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(this.rpvNotasCredito_RenderingComplete);
            // 
            // dataSetNotasCredito
            // 
            this.dataSetNotasCredito.DataSetName = "DataSetNotasCredito";
            this.dataSetNotasCredito.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // consultarNotaCreditoReporteTableAdapter
            // 
            this.consultarNotaCreditoReporteTableAdapter.ClearBeforeFill = true;
            // 
            // consultarReportesDatosBasicosTableAdapter
            // 
            this.consultarReportesDatosBasicosTableAdapter.ClearBeforeFill = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnBuscarEmpleados);
            this.groupBox1.Controls.Add(this.chkFacturasVenta);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label22);
            this.groupBox1.Controls.Add(this.ddlEmpleadoElaboro);
            this.groupBox1.Controls.Add(this.btnBuscarClientes);
            this.groupBox1.Controls.Add(this.txtFechaFinal);
            this.groupBox1.Controls.Add(this.txtTotalInicial);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.chkFechaInicial);
            this.groupBox1.Controls.Add(this.chkClientes);
            this.groupBox1.Controls.Add(this.txtFechaInicial);
            this.groupBox1.Controls.Add(this.chkFechaFinal);
            this.groupBox1.Controls.Add(this.chkEmpleadoElaboro);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.btnBuscarFacturasVenta);
            this.groupBox1.Controls.Add(this.txtNumero);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.ddlClientes);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.ddlFacturasVenta);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.txtTotalFinal);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Location = new System.Drawing.Point(22, 68);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(1072, 65);
            this.groupBox1.TabIndex = 10011;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Otros Filtros";
            // 
            // btnBuscarEmpleados
            // 
            this.btnBuscarEmpleados.Enabled = false;
            this.btnBuscarEmpleados.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscarEmpleados.Image = global::FacturacionWindows.Properties.Resources.icoBuscar16x16;
            this.btnBuscarEmpleados.Location = new System.Drawing.Point(622, 36);
            this.btnBuscarEmpleados.Name = "btnBuscarEmpleados";
            this.btnBuscarEmpleados.Size = new System.Drawing.Size(30, 22);
            this.btnBuscarEmpleados.TabIndex = 10014;
            this.btnBuscarEmpleados.UseVisualStyleBackColor = true;
            this.btnBuscarEmpleados.Click += new System.EventHandler(this.btnBuscarEmpleados_Click);
            // 
            // chkFacturasVenta
            // 
            this.chkFacturasVenta.AutoSize = true;
            this.chkFacturasVenta.Location = new System.Drawing.Point(62, 40);
            this.chkFacturasVenta.Name = "chkFacturasVenta";
            this.chkFacturasVenta.Size = new System.Drawing.Size(15, 14);
            this.chkFacturasVenta.TabIndex = 10013;
            this.chkFacturasVenta.UseVisualStyleBackColor = true;
            this.chkFacturasVenta.CheckedChanged += new System.EventHandler(this.chkFacturasVenta_CheckedChanged);
            // 
            // label5
            // 
            this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label5.Location = new System.Drawing.Point(864, 12);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(2, 44);
            this.label5.TabIndex = 10012;
            // 
            // label22
            // 
            this.label22.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label22.Location = new System.Drawing.Point(660, 12);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(2, 44);
            this.label22.TabIndex = 10011;
            // 
            // btnBuscarClientes
            // 
            this.btnBuscarClientes.Enabled = false;
            this.btnBuscarClientes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscarClientes.Image = global::FacturacionWindows.Properties.Resources.icoBuscar16x16;
            this.btnBuscarClientes.Location = new System.Drawing.Point(622, 11);
            this.btnBuscarClientes.Name = "btnBuscarClientes";
            this.btnBuscarClientes.Size = new System.Drawing.Size(30, 22);
            this.btnBuscarClientes.TabIndex = 83;
            this.btnBuscarClientes.UseVisualStyleBackColor = true;
            this.btnBuscarClientes.Click += new System.EventHandler(this.btnBuscarClientes_Click);
            // 
            // btnBuscarFacturasVenta
            // 
            this.btnBuscarFacturasVenta.Enabled = false;
            this.btnBuscarFacturasVenta.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscarFacturasVenta.Image = global::FacturacionWindows.Properties.Resources.icoBuscar16x16;
            this.btnBuscarFacturasVenta.Location = new System.Drawing.Point(166, 36);
            this.btnBuscarFacturasVenta.Name = "btnBuscarFacturasVenta";
            this.btnBuscarFacturasVenta.Size = new System.Drawing.Size(30, 22);
            this.btnBuscarFacturasVenta.TabIndex = 84;
            this.btnBuscarFacturasVenta.UseVisualStyleBackColor = true;
            this.btnBuscarFacturasVenta.Click += new System.EventHandler(this.btnBuscarFacturasVenta_Click);
            // 
            // btnImprimirNotasCredito
            // 
            this.btnImprimirNotasCredito.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnImprimirNotasCredito.Location = new System.Drawing.Point(703, 35);
            this.btnImprimirNotasCredito.Name = "btnImprimirNotasCredito";
            this.btnImprimirNotasCredito.Size = new System.Drawing.Size(185, 34);
            this.btnImprimirNotasCredito.TabIndex = 10012;
            this.btnImprimirNotasCredito.Text = "IMPRIMIR NOTA CRÉDITO (F11)";
            this.btnImprimirNotasCredito.UseVisualStyleBackColor = true;
            this.btnImprimirNotasCredito.Click += new System.EventHandler(this.btnImprimirNotasCredito_Click);
            // 
            // lblTotalNotasCredito
            // 
            this.lblTotalNotasCredito.AutoSize = true;
            this.lblTotalNotasCredito.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTotalNotasCredito.ForeColor = System.Drawing.Color.DarkGreen;
            this.lblTotalNotasCredito.Location = new System.Drawing.Point(155, 137);
            this.lblTotalNotasCredito.Name = "lblTotalNotasCredito";
            this.lblTotalNotasCredito.Size = new System.Drawing.Size(32, 13);
            this.lblTotalNotasCredito.TabIndex = 10014;
            this.lblTotalNotasCredito.Text = "0,00";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(22, 137);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(138, 12);
            this.label7.TabIndex = 10013;
            this.label7.Text = "TOTAL NOTAS CRÉDITO: ";
            // 
            // BuscarNotasCredito
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1118, 633);
            this.ControlBox = true;
            this.Controls.Add(this.lblTotalNotasCredito);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.btnImprimirNotasCredito);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.rpvNotasCredito);
            this.Controls.Add(this.btnBuscarNotasCredito);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.grvNotasCredito);
            this.KeyPreview = true;
            this.MaximumSize = new System.Drawing.Size(1134, 672);
            this.MinimumSize = new System.Drawing.Size(1134, 672);
            this.Name = "BuscarNotasCredito";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Buscar Anulaciones / Devoluciones / Notas Crédito";
            this.Load += new System.EventHandler(this.BuscarNotasCredito_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BuscarNotasCredito_KeyDown);
            this.Controls.SetChildIndex(this.grvNotasCredito, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.btnBuscarNotasCredito, 0);
            this.Controls.SetChildIndex(this.rpvNotasCredito, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.btnImprimirNotasCredito, 0);
            this.Controls.SetChildIndex(this.label7, 0);
            this.Controls.SetChildIndex(this.lblTotalNotasCredito, 0);
            ((System.ComponentModel.ISupportInitialize)(this.grvNotasCredito)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetNotasCredito)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion
    }
}
