using System;
using System.Windows.Forms;
using System.Data;
using Dapper;
using System.Data.SqlClient;
using System.Drawing.Printing;
using Microsoft.Reporting.WinForms;
using System.Security;
using System.Management;
using static FacturacionWindows.Enumeradores;
using FacturacionWindows.Utilidades;
using FacturacionWindows.Services.Uso;

namespace FacturacionWindows
{
    public partial class ReportarFacturasVenta : FormBase
    {
        #region ATRIBUTOS
        string strNombreReporte = "";
        #endregion

        public ReportarFacturasVenta()
        {
            InitializeComponent();

            MostrarMenu = true;
            MostrarBotonCerrar = false;
            ItemMenuActivo = MenuItemActivo.ReportarVentas;
        }

        private void ReportarTotalesVentas_Load(object sender, EventArgs e)
        {
            try
            {
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);

                CargarListBoxResolucionesFacturasVenta();

                //Cargar combo de clientes
                CargarComboClientes();

                //Cargar combo de formas de pago
                CargarComboFormasPago();

                if (VariablesGlobales.RBAFecha != null)
                {
                    datFechaInicial.Value = Convert.ToDateTime(VariablesGlobales.RBAFecha);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void ReportarTotalesVentas_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.F12) btnReportarTotalesVentas_Click(new object(), new EventArgs());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void btnReportarTotalesVentas_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnReportarTotalesVentas"))
            {
                try
                {
                    //Validaciones
                    if (lsbResolucionesFacturasVenta.SelectedItems.Count == 1)
                    {
                        HabilitarControlesFormulario(false);

                        string strConnectionString = string.Empty;
                        if (VariablesGlobales.AlcanceFacturador == 1)
                            strConnectionString = VariablesGlobales.ConnectionStringWindows;
                        else
                            strConnectionString = VariablesGlobales.ConnectionStringWindowsRemoto;

                        string strIdsResolucionesFacturasVenta = ObtenerIdsResolucionesFacturasVenta();

                        Logica.Reportes objReportes = new Logica.Reportes();
                        objReportes.Tipo = "TotalesVentas";
                        objReportes.ConsultarReportes();
                        if (objReportes.DT.Rows.Count == 1)
                        {
                            //Se almacena para saber cuál reporte se está generando...
                            strNombreReporte = objReportes.DT.Rows[0]["Nombre"].ToString();

                            rpvTotalesVentas.Reset();
                            FacturacionWindows.Utilidades.ReportViewerHelper.CargarReporte(rpvTotalesVentas, objReportes.DT.Rows[0]["Nombre"].ToString());   

                            //Agregar parámetros
                            ReportParameter paramFechaInicial = new ReportParameter();
                            paramFechaInicial.Name = "parFechaInicial";
                            if (datFechaInicial.Checked)
                                paramFechaInicial.Values.Add(
                                    datFechaInicial.Value.Date.ToShortDateString());
                            else
                                paramFechaInicial.Values.Add(null);
                            paramFechaInicial.Visible = false;

                            ReportParameter paramFechaFinal = new ReportParameter();
                            paramFechaFinal.Name = "parFechaFinal";
                            if (datFechaFinal.Checked)
                                paramFechaFinal.Values.Add(
                                    datFechaFinal.Value.Date.ToShortDateString());
                            else
                                paramFechaFinal.Values.Add(null);
                            paramFechaFinal.Visible = false;

                            ReportParameter paramNombresResolucionesVenta = new ReportParameter();
                            paramNombresResolucionesVenta.Name = "parNombresResolucionesVenta";
                            paramNombresResolucionesVenta.Values.Add(ObtenerNombresResolucionesFacturasVenta());
                            paramNombresResolucionesVenta.Visible = false;

                            ReportParameter paramNombreCliente = new ReportParameter();
                            paramNombreCliente.Name = "parNombreCliente";
                            if (ddlClientes.SelectedValue.ToString() != "-1")
                                paramNombreCliente.Values.Add(ddlClientes.Text);
                            else
                                paramNombreCliente.Values.Add(null);
                            paramNombreCliente.Visible = false;

                            ReportParameter[] paramsInforme = { paramFechaInicial, 
                                                          paramFechaFinal,
                                                          paramNombresResolucionesVenta, 
                                                          paramNombreCliente
                                                        };
                            rpvTotalesVentas.LocalReport.SetParameters(paramsInforme);


                            //Parámetros de Filtro
                            DateTime? parFechaInicial = null;
                            if (datFechaInicial.Checked) parFechaInicial = datFechaInicial.Value.Date;

                            DateTime? parFechaFinal = null;
                            if (datFechaFinal.Checked) parFechaFinal = datFechaFinal.Value.Date;

                            string parResoluciones = null;
                            if (!String.IsNullOrWhiteSpace(strIdsResolucionesFacturasVenta))
                                parResoluciones = strIdsResolucionesFacturasVenta;

                            int? parCliente = null;
                            if (ddlClientes.SelectedValue.ToString() != "-1")
                                parCliente = Convert.ToInt32(ddlClientes.SelectedValue);

                            //Parámetro de conexión para los TA
                            consultarReportesDatosBasicosTableAdapter.Connection.ConnectionString = strConnectionString;
                            var taType = consultarReportesDatosBasicosTableAdapter.GetType();
                            var commandCollectionProperty = taType.GetProperty("CommandCollection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                            var commandCollection = (SqlCommand[])commandCollectionProperty.GetValue(consultarReportesDatosBasicosTableAdapter);
                            commandCollection[0].CommandTimeout = 0;

                            consultarFacturasVentaDispositivosTableAdapter.Connection.ConnectionString = strConnectionString;
                            var taType2 = consultarFacturasVentaDispositivosTableAdapter.GetType();
                            var commandCollectionProperty2 = taType2.GetProperty("CommandCollection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                            var commandCollection2 = (SqlCommand[])commandCollectionProperty2.GetValue(consultarFacturasVentaDispositivosTableAdapter);
                            commandCollection2[0].CommandTimeout = 0;

                            consultarFacturasVentaReporteVentasTotalesTableAdapter.Connection.ConnectionString = strConnectionString;
                            var taType3 = consultarFacturasVentaReporteVentasTotalesTableAdapter.GetType();
                            var commandCollectionProperty3 = taType3.GetProperty("CommandCollection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                            var commandCollection3 = (SqlCommand[])commandCollectionProperty3.GetValue(consultarFacturasVentaReporteVentasTotalesTableAdapter);
                            commandCollection3[0].CommandTimeout = 0;

                            consultarFacturasVentaReporteVentasCantFacturasTableAdapter.Connection.ConnectionString = strConnectionString;
                            var taType4 = consultarFacturasVentaReporteVentasCantFacturasTableAdapter.GetType();
                            var commandCollectionProperty4 = taType4.GetProperty("CommandCollection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                            var commandCollection4 = (SqlCommand[])commandCollectionProperty4.GetValue(consultarFacturasVentaReporteVentasCantFacturasTableAdapter);
                            commandCollection4[0].CommandTimeout = 0;

                            consultarCIXMedioPagoComprobanteInformeDiarioTableAdapter.Connection.ConnectionString = strConnectionString;
                            var taType5 = consultarCIXMedioPagoComprobanteInformeDiarioTableAdapter.GetType();
                            var commandCollectionProperty5 = taType5.GetProperty("CommandCollection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                            var commandCollection5 = (SqlCommand[])commandCollectionProperty5.GetValue(consultarCIXMedioPagoComprobanteInformeDiarioTableAdapter);
                            commandCollection5[0].CommandTimeout = 0;

                            consultarNotasCreditoReporteVentasTableAdapter.Connection.ConnectionString = strConnectionString;
                            var taType6 = consultarNotasCreditoReporteVentasTableAdapter.GetType();
                            var commandCollectionProperty6 = taType6.GetProperty("CommandCollection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                            var commandCollection6 = (SqlCommand[])commandCollectionProperty6.GetValue(consultarNotasCreditoReporteVentasTableAdapter);
                            commandCollection6[0].CommandTimeout = 0;

                            //Informe: Totales Venta - Informe Fiscal

                            try
                            {
                                this.consultarReportesDatosBasicosTableAdapter.Fill(this.dataSetTotalesVentas.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                            }
                            catch (Exception)
                            {
                                //La segunda vez carga bien... Salvo que el error sea otro.
                                this.consultarReportesDatosBasicosTableAdapter.Fill(this.dataSetTotalesVentas.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                            }
                            ReportDataSource reportDataSource1 = new ReportDataSource();
                            reportDataSource1.Name = "dataSetConsultarReportesDatosBasicos";
                            reportDataSource1.Value = this.dataSetTotalesVentas.ConsultarReportesDatosBasicos;
                            rpvTotalesVentas.LocalReport.DataSources.Add(reportDataSource1);

                            try
                            {
                                this.consultarFacturasVentaDispositivosTableAdapter.Fill(this.dataSetTotalesVentas.ConsultarFacturasVentaDispositivos, parFechaInicial, parFechaFinal, parCliente, parResoluciones);
                            }
                            catch (Exception)
                            {
                                //La segunda vez carga bien... Salvo que el error sea otro.
                                this.consultarFacturasVentaDispositivosTableAdapter.Fill(this.dataSetTotalesVentas.ConsultarFacturasVentaDispositivos, parFechaInicial, parFechaFinal, parCliente, parResoluciones);
                            }
                            reportDataSource1 = new ReportDataSource();
                            reportDataSource1.Name = "dataSetConsultarFacturasVentaDispositivos";
                            reportDataSource1.Value = this.dataSetTotalesVentas.ConsultarFacturasVentaDispositivos;
                            rpvTotalesVentas.LocalReport.DataSources.Add(reportDataSource1);

                            try
                            {
                                this.consultarFacturasVentaReporteVentasTotalesTableAdapter.Fill(this.dataSetTotalesVentas.ConsultarFacturasVentaReporteVentas, parFechaInicial, parFechaFinal, null, parCliente, parResoluciones);
                            }
                            catch (Exception)
                            {
                                //La segunda vez carga bien... Salvo que el error sea otro.
                                this.consultarFacturasVentaReporteVentasTotalesTableAdapter.Fill(this.dataSetTotalesVentas.ConsultarFacturasVentaReporteVentas, parFechaInicial, parFechaFinal, null, parCliente, parResoluciones);
                            }
                            reportDataSource1 = new ReportDataSource();
                            reportDataSource1.Name = "dataSetConsultarFacturasVentaReporteVentas";
                            reportDataSource1.Value = this.dataSetTotalesVentas.ConsultarFacturasVentaReporteVentas;
                            rpvTotalesVentas.LocalReport.DataSources.Add(reportDataSource1);

                            try
                            {
                                this.consultarFacturasVentaReporteVentasCantFacturasTableAdapter.Fill(this.dataSetTotalesVentas.ConsultarFacturasVentaReporteVentasCantFacturas, parFechaInicial, parFechaFinal, null, parCliente, parResoluciones);
                            }
                            catch (Exception)
                            {
                                //La segunda vez carga bien... Salvo que el error sea otro.
                                this.consultarFacturasVentaReporteVentasCantFacturasTableAdapter.Fill(this.dataSetTotalesVentas.ConsultarFacturasVentaReporteVentasCantFacturas, parFechaInicial, parFechaFinal, null, parCliente, parResoluciones);
                            }
                            reportDataSource1 = new ReportDataSource();
                            reportDataSource1.Name = "dataSetConsultarFacturasVentaReporteVentasCantFacturas";
                            reportDataSource1.Value = this.dataSetTotalesVentas.ConsultarFacturasVentaReporteVentasCantFacturas;
                            rpvTotalesVentas.LocalReport.DataSources.Add(reportDataSource1);

                            try
                            {
                                this.consultarCIXMedioPagoComprobanteInformeDiarioTableAdapter.Fill(this.dataSetTotalesVentas.ConsultarCIXMedioPagoComprobanteInformeDiario, parFechaInicial, parFechaFinal, parCliente, parResoluciones);
                            }
                            catch (Exception)
                            {
                                //La segunda vez carga bien... Salvo que el error sea otro.
                                this.consultarCIXMedioPagoComprobanteInformeDiarioTableAdapter.Fill(this.dataSetTotalesVentas.ConsultarCIXMedioPagoComprobanteInformeDiario, parFechaInicial, parFechaFinal, parCliente, parResoluciones);
                            }
                            reportDataSource1 = new ReportDataSource();
                            reportDataSource1.Name = "dataSetConsultarCIXMedioPagoComprobanteInformeDiario";
                            reportDataSource1.Value = this.dataSetTotalesVentas.ConsultarCIXMedioPagoComprobanteInformeDiario;
                            rpvTotalesVentas.LocalReport.DataSources.Add(reportDataSource1);

                            try
                            {
                                this.consultarNotasCreditoReporteVentasTableAdapter.Fill(this.dataSetTotalesVentas.ConsultarNotasCreditoReporteVentas, parFechaInicial, parFechaFinal, null, parCliente, parResoluciones);
                            }
                            catch (Exception)
                            {
                                //La segunda vez carga bien... Salvo que el error sea otro.
                                this.consultarNotasCreditoReporteVentasTableAdapter.Fill(this.dataSetTotalesVentas.ConsultarNotasCreditoReporteVentas, parFechaInicial, parFechaFinal, null, parCliente, parResoluciones);
                            }
                            reportDataSource1 = new ReportDataSource();
                            reportDataSource1.Name = "dataSetConsultarNotasCreditoReporteVentas";
                            reportDataSource1.Value = this.dataSetTotalesVentas.ConsultarNotasCreditoReporteVentas;
                            rpvTotalesVentas.LocalReport.DataSources.Add(reportDataSource1);

                            this.rpvTotalesVentas.RefreshReport();
                        }
                        else
                        {
                        }
                    }
                    else
                    {
                        MessageBox.Show("Para generar el -Reporte de Totales o Informe Fiscal- debe seleccionar solo una (1) Resolución.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                    HabilitarControlesFormulario(true);
                }
            }
        }

        private void btnBuscarCliente_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBuscarCliente"))
            {
                try
                {
                    VariablesGlobales.FormReportarTotalesVentas = this;
                    VariablesGlobales.Ori = "rtventas";

                    BuscarClientes objBuscarClientes = new BuscarClientes();
                    objBuscarClientes.ShowDialog();

                    btnReportarTotalesVentas.Focus();

                    VariablesGlobales.Ori = null;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnBorrarCliente_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBorrarCliente"))
            {
                try
                {
                    CargarComboClientes();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnTodasResoluciones_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnTodasResoluciones"))
            {
                try
                {
                    for (int i = 0; i < lsbResolucionesFacturasVenta.Items.Count; i++)
                        lsbResolucionesFacturasVenta.SelectedItems.Add(lsbResolucionesFacturasVenta.Items[i]);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void btnLimpiarResoluciones_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnLimpiarResoluciones"))
            {
                try
                {
                    lsbResolucionesFacturasVenta.ClearSelected();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        private void lsbResolucionesFacturasVenta_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        //Siempre después de la impresión del reporte visual
        private void rpvTotalesVentas_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            try
            {
                if (strNombreReporte == "TotalesVentasMediaCarta")
                {
                    MessageBox.Show("-Reporte de Totales o Informe Fiscal- generado satisfactoriamente.");
                    lblReporteAImprimir.Text = "ÚLTIMO GENERADO:  TOTALES - " + DateTime.Now.ToString();
                }
                else if (strNombreReporte == "FacturasVentasCompletoCarta")
                {
                    MessageBox.Show("-Reporte de Facturas de Venta- generado satisfactoriamente.");
                    lblReporteAImprimir.Text = "ÚLTIMO GENERADO:  FACTURAS - " + DateTime.Now.ToString();
                }
                else if (strNombreReporte == "FacturasVentasDetalleCarta")
                {
                    MessageBox.Show("-Reporte de Items de Facturas de Venta- generado satisfactoriamente.");
                    lblReporteAImprimir.Text = "ÚLTIMO GENERADO:  DETALLES - " + DateTime.Now.ToString();
                }

                //Se habilitan los controles nuevamente.
                HabilitarControlesFormulario(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        private async void abrirCajonToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                await System.Threading.Tasks.Task.Run(() => SendDrawerOpenCommand());
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
            }
        }

        public void CargarComboClientes(int intValueMember = -1)
        {
            Logica.Clientes objClientes = new Logica.Clientes();

            objClientes.Id = intValueMember;
            objClientes.ConsultarClientes();

            if (intValueMember == -1)
            {
                DataRow drClinete = objClientes.DT.NewRow();
                drClinete[ddlClientes.ValueMember] = "-1";
                drClinete[ddlClientes.DisplayMember] = "TODOS";
                objClientes.DT.Rows.InsertAt(drClinete, 0);
            }

            ddlClientes.DataSource = objClientes.DT;
        }

        private void CargarListBoxResolucionesFacturasVenta()
        {
            //Lógica.
            Logica.ResolucionesFacturasVenta objResolucionesFacturasVenta = new Logica.ResolucionesFacturasVenta();
            objResolucionesFacturasVenta.ConsultarResolucionesFacturasVentaActivas(VariablesGlobales.Propietario);

            //Excluir algunas resoluciones.
            for (int i = 0; i < objResolucionesFacturasVenta.DT.Rows.Count; i++)
            {
                if (objResolucionesFacturasVenta.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Nomina).ToString() ||
                    objResolucionesFacturasVenta.DT.Rows[i]["Tipo"].ToString() == Convert.ToInt32(Enumeradores.TiposResolucionesFacturasVenta.DocumentoSoporte).ToString())
                {
                    objResolucionesFacturasVenta.DT.Rows.RemoveAt(i);
                    i = -1;
                }
            }

            //Excluir algunas resoluciones.
            for (int i = 0; i < objResolucionesFacturasVenta.DT.Rows.Count; i++)
            {
                if (objResolucionesFacturasVenta.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Apartados).ToString() ||
                    objResolucionesFacturasVenta.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Cotizaciones).ToString() ||
                    objResolucionesFacturasVenta.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Otros).ToString() ||
                    objResolucionesFacturasVenta.DT.Rows[i]["Id"].ToString() == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador).ToString())
                {
                    objResolucionesFacturasVenta.DT.Rows.RemoveAt(i);
                    i = -1;
                }
            }

            if (objResolucionesFacturasVenta.DT.Rows.Count > 0)
            {
                lsbResolucionesFacturasVenta.DataSource = objResolucionesFacturasVenta.DT;
                lsbResolucionesFacturasVenta.ClearSelected();
            }
            else
            {
                lsbResolucionesFacturasVenta.Items.Add("-1.NO HAY RESOLUCIONES");
            }
        }

        private void CargarComboFormasPago()
        {
            //Formas de Pago
            DataTable dtFormasPago = new DataTable("FormasPago");
            dtFormasPago.Columns.Add(new DataColumn("Id", System.Type.GetType("System.Int32")));
            dtFormasPago.Columns.Add(new DataColumn("FormaPago", System.Type.GetType("System.String")));

            DataRow drRow = dtFormasPago.NewRow();
            drRow["Id"] = -1;
            drRow["FormaPago"] = "TODAS";
            dtFormasPago.Rows.Add(drRow);

            drRow = dtFormasPago.NewRow();
            drRow["Id"] = 1;
            drRow["FormaPago"] = "CONTADO";
            dtFormasPago.Rows.Add(drRow);

            drRow = dtFormasPago.NewRow();
            drRow["Id"] = 2;
            drRow["FormaPago"] = "CRÉDITO";
            dtFormasPago.Rows.Add(drRow);

            ddlFormaPago.DataSource = dtFormasPago;
        }

        private string ObtenerIdsResolucionesFacturasVenta()
        {
            string strIdsResolucionesFacturasVenta = "";

            ListBox.SelectedObjectCollection selected = lsbResolucionesFacturasVenta.SelectedItems;
            if (selected.Count > 0)
            {
                for (int i = 0; i < selected.Count; i++)
                {
                    if (i != (lsbResolucionesFacturasVenta.SelectedItems.Count - 1))
                        strIdsResolucionesFacturasVenta = strIdsResolucionesFacturasVenta + ((DataRowView)selected[i]).Row.ItemArray[0].ToString() + ",";
                    else
                        strIdsResolucionesFacturasVenta = strIdsResolucionesFacturasVenta + ((DataRowView)selected[i]).Row.ItemArray[0].ToString();
                }
            }
            else
            {
                for (int i = 0; i < lsbResolucionesFacturasVenta.Items.Count; i++)
                {
                    if (i != (lsbResolucionesFacturasVenta.Items.Count - 1))
                        strIdsResolucionesFacturasVenta = strIdsResolucionesFacturasVenta + ((DataRowView)lsbResolucionesFacturasVenta.Items[i]).Row.ItemArray[0].ToString() + ",";
                    else
                        strIdsResolucionesFacturasVenta = strIdsResolucionesFacturasVenta + ((DataRowView)lsbResolucionesFacturasVenta.Items[i]).Row.ItemArray[0].ToString();
                }
            }

            return strIdsResolucionesFacturasVenta;
        }

        private string ObtenerNombresResolucionesFacturasVenta()
        {
            string strIdsResolucionesFacturasVenta = "";

            ListBox.SelectedObjectCollection selected = lsbResolucionesFacturasVenta.SelectedItems;
            if (selected.Count > 0)
            {
                for (int i = 0; i < selected.Count; i++)
                {
                    if (i != (lsbResolucionesFacturasVenta.SelectedItems.Count - 1))
                        strIdsResolucionesFacturasVenta = strIdsResolucionesFacturasVenta + ((DataRowView)selected[i]).Row.ItemArray[5].ToString() + ", ";
                    else
                        strIdsResolucionesFacturasVenta = strIdsResolucionesFacturasVenta + ((DataRowView)selected[i]).Row.ItemArray[5].ToString();
                }
            }
            else
            {
                for (int i = 0; i < lsbResolucionesFacturasVenta.Items.Count; i++)
                {
                    if (i != (lsbResolucionesFacturasVenta.Items.Count - 1))
                        strIdsResolucionesFacturasVenta = strIdsResolucionesFacturasVenta + ((DataRowView)lsbResolucionesFacturasVenta.Items[i]).Row.ItemArray[5].ToString() + ", ";
                    else
                        strIdsResolucionesFacturasVenta = strIdsResolucionesFacturasVenta + ((DataRowView)lsbResolucionesFacturasVenta.Items[i]).Row.ItemArray[5].ToString();
                }
            }

            return strIdsResolucionesFacturasVenta;
        }

        private void HabilitarControlesFormulario(Boolean blnEnabled = true)
        {
            rpvTotalesVentas.Enabled = blnEnabled;
            btnReportarTotalesVentas.Enabled = blnEnabled;
            ddlClientes.Enabled = blnEnabled;
            ddlFormaPago.Enabled = blnEnabled;
            btnBuscarCliente.Enabled = blnEnabled;
            btnBorrarCliente.Enabled = blnEnabled;
            datFechaInicial.Enabled = blnEnabled;
            datFechaFinal.Enabled = blnEnabled;
            lsbResolucionesFacturasVenta.Enabled = blnEnabled;
            btnTodasResoluciones.Enabled = blnEnabled;
            btnLimpiarResoluciones.Enabled = blnEnabled;
        }

        private void SendDrawerOpenCommand()
        {
            try
            {
                String comando = "";

                string printerName = "POS";
                bool success = RawPrinterHelper.SendStringToPrinter(printerName, comando);
                if (!success)
                {
                    MessageBox.Show("Error al enviar comando a la impresora.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
    }
}
