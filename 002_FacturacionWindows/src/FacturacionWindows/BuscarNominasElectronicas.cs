using Logica;
using FacturacionWindows.Services.Uso;
using FacturacionWindows.Utilidades;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public class BuscarNominasElectronicas : FormBase
    {
        protected override DataGridView GrillaExportable => grvNominas;

        private Label label1;
        private GroupBox groupBox2;
        private Label label8;
        private Button btnBuscarEmpleado;
        private ComboBox ddlAnhos;
        private Label label15;
        private ComboBox ddlMeses;
        private Label label3;
        private TextBox txtNumero;
        private Label label4;
        private DataGridView grvNominas;
        private Button btnBuscarNominasElectronicas;
        private Button btnBorrarEmpleado;
        private ComboBox ddlEmpleados;
        private Button btnEliminarNominasElectronicas;
        private Button btnReemplazarNominasElectronicas;
        private System.ComponentModel.IContainer components = null;

        public BuscarNominasElectronicas()
        {
            this.InitializeComponent();

            this.ItemMenuActivo = MenuItemActivo.BuscarNominasElectronicas;

            if (VariablesGlobales.Ori == null)
            {
                MostrarMenu = true;
                MostrarBotonCerrar = false;
            }
            else
            {
                MostrarMenu = false;
                MostrarBotonCerrar = true;
            }
        }

        #region Manejo Eventos

        private void BuscarNominasElectronicas_Load(object sender, EventArgs e)
        {
            try
            {
                Text = Utilidadess.AgregaVersionTextoBarraTitulo(Text);
                ActiveControl = this.btnBuscarNominasElectronicas;

                CargarComboAnhos();
                CargarComboMeses();
                CargarComboEmpleados();

                if (DateTime.Now.Month == 1)
                {
                    ddlAnhos.SelectedValue = DateTime.Now.Year - 1;
                }
                else
                {
                    ddlAnhos.SelectedValue = DateTime.Now.Year;
                }
                ddlMeses.SelectedValue = DateTime.Now.AddMonths(-1).Month;


                if (VariablesGlobales.BNENumero != null)
                {
                    txtNumero.Text = VariablesGlobales.BNENumero;
                }

                if (VariablesGlobales.BNEIdEmpleado != null)
                {
                    CargarComboEmpleados(VariablesGlobales.BNEIdEmpleado.Value);
                }

                if (VariablesGlobales.BNEAnho != null)
                {
                    ddlAnhos.SelectedValue = Convert.ToInt32(VariablesGlobales.BNEAnho);
                }

                if (VariablesGlobales.BNEMes != null)
                {
                    ddlMeses.SelectedValue = Convert.ToInt32(VariablesGlobales.BNEMes);
                }

                if (VariablesGlobales.NominasElectronicas != null)
                    btnBuscarNominasElectronicas_Click(new Object(), new EventArgs());

                if (VariablesGlobales.Ori != null)
                {
                    btnBuscarNominasElectronicas.Visible = false;
                    btnBuscarEmpleado.Enabled = false;
                    btnBorrarEmpleado.Enabled = false;
                    txtNumero.Enabled = false;
                    ddlEmpleados.Enabled = false;
                    ddlAnhos.Enabled = false;
                    ddlMeses.Enabled = false;

                    ddlAnhos.SelectedValue = -1;
                    ddlMeses.SelectedValue = -1;

                    grvNominas.Focus();

                    CargarComboEmpleados(VariablesGlobales.Envio_IdEmpleado.Value);

                    btnBuscarNominasElectronicas_Click(new Object(), new EventArgs());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return;
            }
        }
        private void BuscarNominasElectronicas_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.F12)
                {
                    btnBuscarNominasElectronicas_Click(new Object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.F10 && mnuGeneral.Visible)
                {
                    btnEliminarNominasElectronicas_Click(new Object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.F1 && mnuGeneral.Visible)
                {
                    btnBuscarEmpleado_Click(new Object(), new EventArgs());
                }
                else if (e.KeyCode == Keys.Escape && mnuGeneral.Visible == false)
                    Utilidadess.CerrarFormulario(this);

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return;
            }
        }
        private void btnBuscarNominasElectronicas_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBuscarNominasElectronicas"))
            {
                try
                {
                    VariablesGlobales.BNEIdEmpleado = null;
                    VariablesGlobales.BNENumero = null;
                    VariablesGlobales.BNEAnho = null;
                    VariablesGlobales.BNEMes = null;

                    Nominas nominas = new Nominas();

                    if (ddlEmpleados.SelectedValue.ToString() != "-1")
                    {
                        nominas.IdEmpleado = Convert.ToInt32(ddlEmpleados.SelectedValue);
                        VariablesGlobales.BNEIdEmpleado = Convert.ToInt32(ddlEmpleados.SelectedValue);
                    }

                    if (!String.IsNullOrWhiteSpace(txtNumero.Text))
                    {
                        nominas.NumeroExacto = txtNumero.Text;
                        VariablesGlobales.BNENumero = txtNumero.Text;
                    }

                    if (ddlAnhos.SelectedValue.ToString() != "-1" && ddlMeses.SelectedValue.ToString() != "-1")
                    {
                        nominas.FechaInicio = new DateTime(Convert.ToInt32(ddlAnhos.SelectedValue), Convert.ToInt32(ddlMeses.SelectedValue), 1);

                        VariablesGlobales.BNEAnho = Convert.ToInt32(ddlAnhos.SelectedValue);
                        VariablesGlobales.BNEMes = Convert.ToInt32(ddlMeses.SelectedValue);
                    }

                    if (ddlAnhos.SelectedValue.ToString() != "-1" && ddlMeses.SelectedValue.ToString() == "-1")
                    {
                        nominas.Anho = Convert.ToInt32(ddlAnhos.SelectedValue);

                        VariablesGlobales.BNEAnho = Convert.ToInt32(ddlAnhos.SelectedValue);
                    }

                    if (ddlAnhos.SelectedValue.ToString() == "-1" && ddlMeses.SelectedValue.ToString() != "-1")
                    {
                        nominas.Mes = Convert.ToInt32(ddlMeses.SelectedValue);

                        VariablesGlobales.BNEMes = Convert.ToInt32(ddlMeses.SelectedValue);
                    }

                    nominas.ConsultarNominas();

                    grvNominas.Columns.Clear();
                    grvNominas.DataSource = nominas.DT.DefaultView;

                    VariablesGlobales.NominasElectronicas = true;

                    DataGridViewLinkColumn l = new DataGridViewLinkColumn();
                    grvNominas.Columns.Insert(0, l);
                    l.HeaderText = "COMPROBANTE";
                    l.Name = "Comprobante";
                    l.Text = "VER EN DIAN";
                    l.UseColumnTextForLinkValue = true;
                    l.LinkBehavior = LinkBehavior.SystemDefault;

                    l = new DataGridViewLinkColumn();
                    grvNominas.Columns.Insert(1, l);
                    l.HeaderText = "ELIMINADO?";
                    l.Name = "Eliminado";
                    l.Text = "VER EN DIAN";
                    l.UseColumnTextForLinkValue = true;
                    l.LinkBehavior = LinkBehavior.SystemDefault;

                    FormatearGrilla();

                    grvNominas.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                    return;
                }
            }
        }
        private void btnBuscarEmpleado_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBuscarEmpleado"))
            {
                try
                {
                    VariablesGlobales.FormBuscarNominasElectronicas = this;
                    VariablesGlobales.Ori = "bnomina";

                    BuscarEmpleados frmLibroAuxiliar = new BuscarEmpleados();
                    frmLibroAuxiliar.ShowDialog();

                    VariablesGlobales.Ori = null;
                    VariablesGlobales.FormBuscarNominasElectronicas = null;

                    btnBuscarNominasElectronicas.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                    return;
                }
            }
        }
        private void btnBorrarEmpleado_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBorrarEmpleado"))
            {
                try
                {
                    CargarComboEmpleados();

                    btnBuscarNominasElectronicas.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                    return;
                }
            }
        }
        private void btnEliminarNominasElectronicas_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnEliminarNominasElectronicas"))
            {
                try
                {
                    Nominas nominasBusca = new Nominas();
                    nominasBusca.IdEmpresa = Convert.ToInt32(VariablesGlobales.IdEmpresaPerfil);
                    ResolucionesFacturasVenta resolucionesNominas = new ResolucionesFacturasVenta();
                    resolucionesNominas.Id = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.NotaAjusteNomina);
                    resolucionesNominas.ConsultarResolucionesFacturaVenta(VariablesGlobales.Propietario);
                    nominasBusca.Numero = resolucionesNominas.DT.Rows[0]["Prefijo"].ToString() + resolucionesNominas.DT.Rows[0]["NumeroActual"].ToString();
                    nominasBusca.IdPeriodoPago = Convert.ToInt32(Enumeradores.PeriodosPagoNE.Mensual);
                    nominasBusca.IdTipoDocumento = Convert.ToInt32(Enumeradores.TiposDocumentoBradavelNE.NotaAjusteEliminar);
                    nominasBusca.IdDocumentoAjustado = Convert.ToInt32(grvNominas.SelectedRows[0].Cells["Id"].Value);
                    nominasBusca.IdUsuarioInserto = VariablesGlobales.IdUsuario;
                    nominasBusca.IdUsuarioModifico = VariablesGlobales.IdUsuario;
                    nominasBusca.IngresarNotasAjusteEliminacion();
                    Int32 intNotaAjuste = nominasBusca.IdGenerado;

                    String strResultado = EnviarJSON_NE_Soenac(intNotaAjuste);

                    if (strResultado == "OK")
                    {
                        if (MessageBox.Show("Nota de Ajuste de Nómina Electrónica ingresada en BRADAVEL y Enviada a la DIAN correctamente. Desea ver el comprobante en la página de la DIAN?", "Ingresar Nómina", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            nominasBusca = new Nominas();
                            nominasBusca.Id = intNotaAjuste;
                            nominasBusca.ConsultarNominas();

                            if (!String.IsNullOrWhiteSpace(nominasBusca.DT.Rows[0]["qr_link"].ToString()))
                            {
                                System.Diagnostics.Process.Start(nominasBusca.DT.Rows[0]["qr_link"].ToString());
                            }
                            else
                            {
                                MessageBox.Show("No se encuentra url.");
                            }
                        }

                        resolucionesNominas = new ResolucionesFacturasVenta();
                        resolucionesNominas.Id = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.NotaAjusteNomina);
                        resolucionesNominas.ModificarResolucionesFacturaVentaNumeroActual();
                    }
                    else
                    {
                        MessageBox.Show("HUBO UN ERROR. La Nota de Ajuste de Nómina Electrónica NO PUDO ser ingresada en BRADAVEL ni Enviada a la DIAN. A continuación puede observar el error, copie el texto o tome una fotografía de las lineas finales y envielo al Ingeniero de Soporte.");

                        VerError ve = new VerError();
                        ve.txtError.Text = strResultado;
                        ve.ShowDialog();

                        nominasBusca = new Nominas();
                        nominasBusca.Id = intNotaAjuste;
                        nominasBusca.EliminarNominas();
                    }

                    this.btnBuscarEmpleado.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                    return;
                }
            }
        }
        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == Convert.ToChar(13))
                {
                    string name = sender.GetType().ToString();
                    if (name == "System.Windows.Forms.TextBox")
                    {
                        TextBox oTexto = (TextBox)sender;
                        if (oTexto.Name == "txtNumero")
                        {
                            btnBuscarNominasElectronicas.Focus();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        private void txtTodos_Enter(object sender, EventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void ddlAnhos_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                btnBuscarNominasElectronicas.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        private void ddlMeses_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                btnBuscarNominasElectronicas.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        private void grvNominas_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.ColumnIndex == 0)
                {
                    Nominas nominas = new Nominas();
                    nominas.Id = Convert.ToInt32(grvNominas.Rows[e.RowIndex].Cells["Id"].Value.ToString());
                    nominas.ConsultarNominas();
                    System.Diagnostics.Process.Start(nominas.DT.Rows[0]["qr_link"].ToString());
                }
                else if (e.ColumnIndex == 1)
                {
                    Nominas nominas = new Nominas();
                    nominas.Id = Convert.ToInt32(grvNominas.Rows[e.RowIndex].Cells["Id"].Value.ToString());
                    nominas.ConsultarNominas();
                    System.Diagnostics.Process.Start(nominas.DT.Rows[0]["qr_link"].ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return;
            }
        }

        #endregion Manejo Eventos

        #region MetodosComputo

        public String EnviarJSON_NE_Soenac(Int32 intIdNomina)
        {
            try
            {
                #region Proceso Envio a DIAN

                ParametrosSistema parametrosSistema = new ParametrosSistema();
                parametrosSistema.ConsultarParametrosSistema();

                Nominas documento = new Nominas();
                documento.Id = intIdNomina;
                documento.ConsultarNominas();

                Nominas documentoAjustado = new Nominas();
                documentoAjustado.Id = Convert.ToInt32(documento.DT.Rows[0]["IdDocumentoAjustado"]);
                documentoAjustado.ConsultarNominas();

                Empresas empresa = new Empresas();
                empresa.ConsultarEmpresas();

                #region JSON

                JSON_NA_NE objJson = new JSON_NA_NE();

                objJson.type_payroll_note_id = Convert.ToInt32(Enumeradores.TiposDocumentoBradavelNE.NotaAjusteEliminar);

                objJson.payroll_reference = new payroll_referenceModel();
                objJson.payroll_reference.number = documentoAjustado.DT.Rows[0]["Numero"].ToString();
                objJson.payroll_reference.uuid = documentoAjustado.DT.Rows[0]["uuid"].ToString();
                objJson.payroll_reference.issue_date = Convert.ToDateTime(documentoAjustado.DT.Rows[0]["issue_date"]).Date.ToString("yyyy-MM-dd");

                objJson.sync = false;

                objJson.xml_sequence_number = new xml_sequence_numberModel();
                objJson.xml_sequence_number.prefix = documento.DT.Rows[0]["Numero"].ToString().Substring(0, 4);
                objJson.xml_sequence_number.number = Convert.ToInt32(documento.DT.Rows[0]["Numero"].ToString().Substring(4, documento.DT.Rows[0]["Numero"].ToString().Length - 4));

                objJson.environment = new environmentModel();
                objJson.environment.type_environment_id = 2;
                objJson.environment.id = parametrosSistema.DT.Rows[0]["IdSoftwareNE"].ToString();
                objJson.environment.pin = parametrosSistema.DT.Rows[0]["PinSoftwareNE"].ToString();

                objJson.general_information = new general_informationModel();
                ValoresXTabla valoresXTablaPeriodoPago = new ValoresXTabla();
                valoresXTablaPeriodoPago.Id = Convert.ToInt32(documento.DT.Rows[0]["IdPeriodoPago"]);
                valoresXTablaPeriodoPago.ConsultarValoresXTabla();
                objJson.general_information.payroll_period_id = Convert.ToInt32(valoresXTablaPeriodoPago.DT.Rows[0]["Descripcion"]);

                objJson.employer = new employerModel();
                objJson.employer.identification_number = Convert.ToInt32(parametrosSistema.DT.Rows[0]["IdentificadorEmpresa"]);
                objJson.employer.municipality_id = Convert.ToInt32(parametrosSistema.DT.Rows[0]["IdMunicipioNE"]);
                objJson.employer.address = parametrosSistema.DT.Rows[0]["Direccion"].ToString();
                objJson.employer.name = empresa.DT.Rows[0]["RazonSocial"].ToString();

                String JSONObject = Serialize(objJson);

                #endregion JSON

                #region URL

                String URL = (System.Configuration.ConfigurationManager.AppSettings["SoenacUrl"] ?? "https://dacn.apifacturacionelectronica.xyz") + "/api/payroll/103/TEST_SET_ID";

                #endregion URL

                #region OBJETO A DIAN

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                WebRequest request = WebRequest.Create(URL);
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                request.Headers.Add("Authorization", "Bearer " + parametrosSistema.DT.Rows[0]["TokenSoenac"].ToString());

                byte[] byteArray = Encoding.GetEncoding("UTF-8").GetBytes(JSONObject);
                request.ContentLength = byteArray.Length;

                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                String strRespuesta = new StreamReader(response.GetResponseStream()).ReadToEnd();
                RespuestaSoenacNominaModel myObject = JsonConvert.DeserializeObject<RespuestaSoenacNominaModel>(strRespuesta);

                Nominas nominasBusca = new Nominas();
                nominasBusca.JsonSoenac = JSONObject;
                nominasBusca.RespuestaSoenac = strRespuesta;
                nominasBusca.Id = intIdNomina;
                nominasBusca.is_valid = myObject.is_valid;
                nominasBusca.is_restored = myObject.is_restored;
                nominasBusca.algorithm = myObject.algorithm;
                nominasBusca.@class = myObject.@class;
                nominasBusca.number = myObject.number;
                nominasBusca.uuid = myObject.uuid;
                nominasBusca.issue_date = myObject.issue_date;
                nominasBusca.expedition_date = myObject.expedition_date;
                nominasBusca.zip_key = myObject.zip_key;
                nominasBusca.status_code = myObject.status_code;
                nominasBusca.status_description = myObject.status_description;
                nominasBusca.status_message = myObject.status_message;
                nominasBusca.mail_sending_message = myObject.mail_sending_message;
                nominasBusca.xml_name = myObject.xml_name;
                nominasBusca.zip_name = myObject.zip_name;
                nominasBusca.signature = myObject.signature;
                nominasBusca.qr_code = myObject.qr_code;
                nominasBusca.qr_data = myObject.qr_data;
                nominasBusca.qr_link = myObject.qr_link;
                nominasBusca.pdf_download_link = myObject.pdf_download_link;
                nominasBusca.xml_base64_bytes = myObject.xml_base64_bytes;
                nominasBusca.application_response_base64_bytes = myObject.application_response_base64_bytes;
                nominasBusca.attached_document_base64_bytes = myObject.attached_document_base64_bytes;
                nominasBusca.pdf_base64_bytes = myObject.pdf_base64_bytes;
                nominasBusca.zip_base64_bytes = myObject.zip_base64_bytes;
                nominasBusca.type_environment_id = myObject.type_environment_id;
                if (myObject.errors_messages.Count >= 1)
                    nominasBusca.errors_messages_1 = myObject.errors_messages[0].ToString();
                if (myObject.errors_messages.Count >= 2)
                    nominasBusca.errors_messages_2 = myObject.errors_messages[1].ToString();
                if (myObject.errors_messages.Count >= 3)
                    nominasBusca.errors_messages_3 = myObject.errors_messages[2].ToString();
                nominasBusca.IdUsuarioModifico = VariablesGlobales.IdUsuario;
                nominasBusca.ModificarNominasRespuestaSoenac();

                //Close the first stream
                dataStream.Close();

                //Close the second stream
                if (response != null) response.Close();

                // Ruta Archivo
                String path;
                try
                {
                    path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                    path = System.IO.Path.Combine(path, "JSON_NA_NE_SOENAC.json");
                    System.IO.File.WriteAllText(path, JSONObject);
                }
                catch (Exception)
                {

                }

                #endregion OBJETO A DIAN

                if (!(nominasBusca.is_valid == false
                   || String.IsNullOrWhiteSpace(nominasBusca.uuid)
                   || nominasBusca.status_code != Enumeradores.StatusCodeNE.EnvioAceptadoSatisfactoriamente
                   || String.IsNullOrWhiteSpace(nominasBusca.qr_link)))
                {
                    return "OK";
                }
                else
                {
                    String strResultado = "";
                    String strStatusCode = nominasBusca.status_code != null ? nominasBusca.status_code.ToString() : "";
                    String strStatusDescription = nominasBusca.status_description != null ? nominasBusca.status_description.ToString() : "";
                    String strSoenacErrorMessage1 = nominasBusca.errors_messages_1 != null ? nominasBusca.errors_messages_1.ToString() : "";
                    String strSoenacErrorMessage2 = nominasBusca.errors_messages_2 != null ? nominasBusca.errors_messages_2.ToString() : "";
                    String strSoenacErrorMessage3 = nominasBusca.errors_messages_3 != null ? nominasBusca.errors_messages_3.ToString() : "";

                    strResultado = "- status_code: " + strStatusCode + System.Environment.NewLine;
                    strResultado = strResultado + "- status_description: " + strStatusDescription + System.Environment.NewLine;
                    strResultado = strResultado + "- errors_messages_1: " + strSoenacErrorMessage1 + System.Environment.NewLine;
                    strResultado = strResultado + "- errors_messages_2: " + strSoenacErrorMessage2 + System.Environment.NewLine;
                    strResultado = strResultado + "- errors_messages_3: " + strSoenacErrorMessage3;

                    return strResultado;
                }
                #endregion Proceso Envio a DIAN
            }
            catch (Exception err)
            {
                return "Error: " + err.Message;
            }
        }

        #endregion MetodosComputo

        #region MetodosUsuario

        public void CargarComboEmpleados(Int32 intValueMember = -1)
        {
            Empleados empleados = new Empleados();
            empleados.Id = intValueMember;
            empleados.ConsultarEmpleados();

            if (intValueMember == -1)
            {
                DataRow drEmpleados = empleados.DT.NewRow();
                drEmpleados[ddlEmpleados.ValueMember] = "-1";
                drEmpleados[ddlEmpleados.DisplayMember] = "TODOS";
                empleados.DT.Rows.InsertAt(drEmpleados, 0);
            }

            ddlEmpleados.DataSource = empleados.DT;
        }
        private void CargarComboAnhos()
        {
            DataTable dt = new DataTable("Anhos");

            dt.Columns.Add(new DataColumn("Id", typeof(Int32)));
            dt.Columns.Add(new DataColumn("Anho", typeof(String)));

            DataRow dr = dt.NewRow();
            dr["Id"] = -1;
            dr["Anho"] = "TODOS";
            dt.Rows.Add(dr);


            for (int x = DateTime.Now.Year; x >= 2021; x--)
            {
                dr = dt.NewRow();
                dr["Id"] = x;
                dr["Anho"] = x.ToString();
                dt.Rows.Add(dr);
            }

            ddlAnhos.DataSource = dt;
        }
        private void CargarComboMeses()
        {
            DataTable dt = new DataTable("Meses");

            dt.Columns.Add(new DataColumn("Id", typeof(Int32)));
            dt.Columns.Add(new DataColumn("Mes", typeof(String)));

            DataRow dr = dt.NewRow();
            dr["Id"] = -1;
            dr["Mes"] = "TODOS";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Id"] = 1;
            dr["Mes"] = "ENERO";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Id"] = 2;
            dr["Mes"] = "FEBRERO";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Id"] = 3;
            dr["Mes"] = "MARZO";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Id"] = 4;
            dr["Mes"] = "ABRIL";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Id"] = 5;
            dr["Mes"] = "MAYO";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Id"] = 6;
            dr["Mes"] = "JUNIO";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Id"] = 7;
            dr["Mes"] = "JULIO";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Id"] = 8;
            dr["Mes"] = "AGOSTO";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Id"] = 9;
            dr["Mes"] = "SEPTIEMBRE";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Id"] = 10;
            dr["Mes"] = "OCTUBRE";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Id"] = 11;
            dr["Mes"] = "NOVIEMBRE";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Id"] = 12;
            dr["Mes"] = "DICIEMBRE";
            dt.Rows.Add(dr);



            ddlMeses.DataSource = dt;
        }
        private static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
        private void SendDrawerOpenCommand()
        {
            try
            {
                String strAFuerza = "";

                bool success = RawPrinterHelper.SendStringToPrinter("POS", strAFuerza);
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
        private void FormatearGrilla()
        {
            grvNominas.Columns["Id"].Visible = false;
            grvNominas.Columns["IdEmpresa"].Visible = false;
            grvNominas.Columns["IdEmpleado"].Visible = false;
            grvNominas.Columns["IdPeriodoPago"].Visible = false;
            grvNominas.Columns["IdTipoTrabajador"].Visible = false;
            grvNominas.Columns["IdSubTipoTrabajador"].Visible = false;
            grvNominas.Columns["PensionAltoRiesgo"].Visible = false;
            grvNominas.Columns["SalarioIntegral"].Visible = false;
            grvNominas.Columns["FechaAdmision"].Visible = false;
            grvNominas.Columns["FechaInicio"].Visible = false;
            grvNominas.Columns["FechaFin"].Visible = false;
            grvNominas.Columns["IdTipoContrato"].Visible = false;
            grvNominas.Columns["DiasPeriodo"].Visible = false;
            grvNominas.Columns["IdFormaPagoSoenac"].Visible = false;
            grvNominas.Columns["IdMedioPago"].Visible = false;
            grvNominas.Columns["IdTipoCuentaBanco"].Visible = false;
            grvNominas.Columns["Redondeo"].Visible = false;
            grvNominas.Columns["is_valid"].Visible = false;
            grvNominas.Columns["is_restored"].Visible = false;
            grvNominas.Columns["algorithm"].Visible = false;
            grvNominas.Columns["class"].Visible = false;
            grvNominas.Columns["number"].Visible = false;
            grvNominas.Columns["issue_date"].Visible = false;
            grvNominas.Columns["expedition_date"].Visible = false;
            grvNominas.Columns["zip_key"].Visible = false;
            grvNominas.Columns["status_code"].Visible = false;
            grvNominas.Columns["mail_sending_message"].Visible = false;
            grvNominas.Columns["xml_name"].Visible = false;
            grvNominas.Columns["zip_name"].Visible = false;
            grvNominas.Columns["signature"].Visible = false;
            grvNominas.Columns["qr_code"].Visible = false;
            grvNominas.Columns["qr_data"].Visible = false;
            grvNominas.Columns["qr_link"].Visible = false;
            grvNominas.Columns["pdf_download_link"].Visible = false;
            grvNominas.Columns["xml_base64_bytes"].Visible = false;
            grvNominas.Columns["application_response_base64_bytes"].Visible = false;
            grvNominas.Columns["attached_document_base64_bytes"].Visible = false;
            grvNominas.Columns["pdf_base64_bytes"].Visible = false;
            grvNominas.Columns["zip_base64_bytes"].Visible = false;
            grvNominas.Columns["type_environment_id"].Visible = false;
            grvNominas.Columns["JsonSoenac"].Visible = false;
            grvNominas.Columns["RespuestaSoenac"].Visible = false;
            grvNominas.Columns["errors_messages_1"].Visible = false;
            grvNominas.Columns["errors_messages_2"].Visible = false;
            grvNominas.Columns["errors_messages_3"].Visible = false;
            grvNominas.Columns["IdTipoDocumento"].Visible = false;
            grvNominas.Columns["IdDocumentoAjustado"].Visible = false;
            grvNominas.Columns["IdDocumentoAjustadoPor"].Visible = false;
            grvNominas.Columns["IdUsuarioInserto"].Visible = false;
            grvNominas.Columns["FechaInserto"].Visible = false;
            grvNominas.Columns["IdUsuarioModifico"].Visible = false;
            grvNominas.Columns["FechaModifico"].Visible = false;

            grvNominas.Columns["NombreCompleto"].HeaderText = "EMPLEADO";
            grvNominas.Columns["Numero"].HeaderText = "NÚMERO";
            grvNominas.Columns["TipoContrato"].HeaderText = "TIPO DE CONTRATO";
            grvNominas.Columns["SalarioBasico"].HeaderText = "SALARIO BÁSICO";
            grvNominas.Columns["Anho"].HeaderText = "AÑO";
            grvNominas.Columns["Mes"].HeaderText = "MES";
            grvNominas.Columns["FechaEmision"].HeaderText = "FECHA DE EMISIÓN";
            grvNominas.Columns["MedioPago"].HeaderText = "MEDIO DE PAGO";
            grvNominas.Columns["Banco"].HeaderText = "BANCO";
            grvNominas.Columns["TipoCuentaBanco"].HeaderText = "TIPO DE CUENTA";
            grvNominas.Columns["NumeroCuentaBanco"].HeaderText = "NÚMERO DE CUENTA";
            grvNominas.Columns["FechaPago"].HeaderText = "FECHA DE PAGO";
            grvNominas.Columns["DiasTrabajadosPeriodo"].HeaderText = "DÍAS TRABAJADOS";
            grvNominas.Columns["SalarioPeriodo"].HeaderText = "SALARIO TRABAJADO";
            grvNominas.Columns["AuxilioTransporte"].HeaderText = "AUXILIO DE TRANSPORTE";
            grvNominas.Columns["VacacionesComunesCantidadDias"].HeaderText = "DÍAS DE VACACIONES TOMADAS";
            grvNominas.Columns["VacacionesComunesPago"].HeaderText = "VALOR PAGADO DE VACACIONES TOMADAS";
            grvNominas.Columns["VacacionesCompensadasCantidadDias"].HeaderText = "DÍAS DE VACACIONES COMPENSADAS";
            grvNominas.Columns["VacacionesCompensadasPago"].HeaderText = "VALOR PAGADO DE VACACIONES COMPENSADAS";
            grvNominas.Columns["PagoCesantias"].HeaderText = "PAGO CESANTÍAS";
            grvNominas.Columns["PorcentajeInteresCesantias"].HeaderText = "PORCENTAJE DE INTERESES CESANTÍAS";
            grvNominas.Columns["PagoInteresCesantias"].HeaderText = "VALOR PAGADO DE INTERESES CESANTÍAS";
            grvNominas.Columns["DiasCalculoPrima"].HeaderText = "DÍAS PARA CÁLCULO DE PRIMA";
            grvNominas.Columns["PagoPrima"].HeaderText = "PRIMA PAGADA";
            grvNominas.Columns["PorcentajeSalud"].HeaderText = "PORCENTAJE DESCUENTO SALUD";
            grvNominas.Columns["PagoSalud"].HeaderText = "DESCUENTO SALUD";
            grvNominas.Columns["PorcentajePension"].HeaderText = "PORCENTAJE DESCUENTO PENSION";
            grvNominas.Columns["PagoPension"].HeaderText = "DESCUENTO PENSION";
            grvNominas.Columns["TotalDevengado"].HeaderText = "TOTAL DEVENGADO";
            grvNominas.Columns["TotalDeducido"].HeaderText = "TOTAL DEDUCIDO";
            grvNominas.Columns["TotalDocumento"].HeaderText = "TOTAL NÓMINA";
            grvNominas.Columns["uuid"].HeaderText = "CUNE";
            grvNominas.Columns["status_description"].HeaderText = "DESCRIPCIÓN DE ESTADO";
            grvNominas.Columns["status_message"].HeaderText = "MENSAJE DE ESTADO";

            grvNominas.Columns["SalarioBasico"].DefaultCellStyle.Format = "n0";
            grvNominas.Columns["SalarioPeriodo"].DefaultCellStyle.Format = "n0";
            grvNominas.Columns["AuxilioTransporte"].DefaultCellStyle.Format = "n0";
            grvNominas.Columns["PagoPrima"].DefaultCellStyle.Format = "n0";
            grvNominas.Columns["PorcentajeSalud"].DefaultCellStyle.Format = "n";
            grvNominas.Columns["PagoSalud"].DefaultCellStyle.Format = "n0";
            grvNominas.Columns["PorcentajePension"].DefaultCellStyle.Format = "n";
            grvNominas.Columns["PagoPension"].DefaultCellStyle.Format = "n0";
            grvNominas.Columns["TotalDevengado"].DefaultCellStyle.Format = "n0";
            grvNominas.Columns["TotalDeducido"].DefaultCellStyle.Format = "n0";
            grvNominas.Columns["TotalDocumento"].DefaultCellStyle.Format = "n0";

            grvNominas.Columns["Anho"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvNominas.Columns["Mes"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvNominas.Columns["FechaEmision"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvNominas.Columns["FechaPago"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvNominas.Columns["DiasTrabajadosPeriodo"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvNominas.Columns["DiasCalculoPrima"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvNominas.Columns["PorcentajeSalud"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvNominas.Columns["PorcentajePension"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grvNominas.Columns["SalarioBasico"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvNominas.Columns["SalarioPeriodo"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvNominas.Columns["AuxilioTransporte"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvNominas.Columns["PagoPrima"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvNominas.Columns["PagoSalud"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvNominas.Columns["PagoPension"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvNominas.Columns["TotalDevengado"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvNominas.Columns["TotalDeducido"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grvNominas.Columns["TotalDocumento"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            grvNominas.Columns["NombreCompleto"].DefaultCellStyle.Font = new Font(grvNominas.Font, FontStyle.Bold);
            grvNominas.Columns["Anho"].DefaultCellStyle.Font = new Font(grvNominas.Font, FontStyle.Bold);
            grvNominas.Columns["Mes"].DefaultCellStyle.Font = new Font(grvNominas.Font, FontStyle.Bold);
            grvNominas.Columns["TotalDevengado"].DefaultCellStyle.Font = new Font(grvNominas.Font, FontStyle.Bold);
            grvNominas.Columns["TotalDeducido"].DefaultCellStyle.Font = new Font(grvNominas.Font, FontStyle.Bold);
            grvNominas.Columns["TotalDocumento"].DefaultCellStyle.Font = new Font(grvNominas.Font, FontStyle.Bold);
        }

        #endregion MetodosUsuario

        #region DesignerGenerado

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnBorrarEmpleado = new System.Windows.Forms.Button();
            this.ddlMeses = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.ddlEmpleados = new System.Windows.Forms.ComboBox();
            this.ddlAnhos = new System.Windows.Forms.ComboBox();
            this.btnBuscarEmpleado = new System.Windows.Forms.Button();
            this.txtNumero = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.grvNominas = new System.Windows.Forms.DataGridView();
            this.btnBuscarNominasElectronicas = new System.Windows.Forms.Button();
            this.btnEliminarNominasElectronicas = new System.Windows.Forms.Button();
            this.btnReemplazarNominasElectronicas = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grvNominas)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(4, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(382, 25);
            this.label1.TabIndex = 69;
            this.label1.Text = "BUSCAR NÓMINAS ELECTRÓNICAS";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnBorrarEmpleado);
            this.groupBox2.Controls.Add(this.ddlMeses);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.ddlEmpleados);
            this.groupBox2.Controls.Add(this.ddlAnhos);
            this.groupBox2.Controls.Add(this.btnBuscarEmpleado);
            this.groupBox2.Controls.Add(this.txtNumero);
            this.groupBox2.Controls.Add(this.label15);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox2.Location = new System.Drawing.Point(2, 58);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(1181, 46);
            this.groupBox2.TabIndex = 82;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Filtros";
            // 
            // btnBorrarEmpleado
            // 
            this.btnBorrarEmpleado.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBorrarEmpleado.Image = global::FacturacionWindows.Properties.Resources.icoDelete16X16;
            this.btnBorrarEmpleado.Location = new System.Drawing.Point(614, 18);
            this.btnBorrarEmpleado.Name = "btnBorrarEmpleado";
            this.btnBorrarEmpleado.Size = new System.Drawing.Size(30, 22);
            this.btnBorrarEmpleado.TabIndex = 123;
            this.btnBorrarEmpleado.UseVisualStyleBackColor = true;
            this.btnBorrarEmpleado.Click += new System.EventHandler(this.btnBorrarEmpleado_Click);
            // 
            // ddlMeses
            // 
            this.ddlMeses.DisplayMember = "Mes";
            this.ddlMeses.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlMeses.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlMeses.FormattingEnabled = true;
            this.ddlMeses.Location = new System.Drawing.Point(1054, 19);
            this.ddlMeses.Name = "ddlMeses";
            this.ddlMeses.Size = new System.Drawing.Size(116, 20);
            this.ddlMeses.TabIndex = 137;
            this.ddlMeses.ValueMember = "Id";
            this.ddlMeses.SelectedIndexChanged += new System.EventHandler(this.ddlMeses_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(1026, 23);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(26, 12);
            this.label3.TabIndex = 138;
            this.label3.Text = "MES";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(7, 23);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(77, 12);
            this.label8.TabIndex = 118;
            this.label8.Text = "EMPLEADO (F1)";
            // 
            // ddlEmpleados
            // 
            this.ddlEmpleados.DisplayMember = "NombreCompleto";
            this.ddlEmpleados.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlEmpleados.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlEmpleados.FormattingEnabled = true;
            this.ddlEmpleados.Location = new System.Drawing.Point(93, 19);
            this.ddlEmpleados.Name = "ddlEmpleados";
            this.ddlEmpleados.Size = new System.Drawing.Size(492, 20);
            this.ddlEmpleados.TabIndex = 72;
            this.ddlEmpleados.ValueMember = "Id";
            // 
            // ddlAnhos
            // 
            this.ddlAnhos.DisplayMember = "Anho";
            this.ddlAnhos.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlAnhos.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlAnhos.FormattingEnabled = true;
            this.ddlAnhos.Location = new System.Drawing.Point(885, 19);
            this.ddlAnhos.Name = "ddlAnhos";
            this.ddlAnhos.Size = new System.Drawing.Size(116, 20);
            this.ddlAnhos.TabIndex = 140;
            this.ddlAnhos.ValueMember = "Id";
            this.ddlAnhos.SelectedIndexChanged += new System.EventHandler(this.ddlAnhos_SelectedIndexChanged);
            // 
            // btnBuscarEmpleado
            // 
            this.btnBuscarEmpleado.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscarEmpleado.Image = global::FacturacionWindows.Properties.Resources.icoBuscar16x16;
            this.btnBuscarEmpleado.Location = new System.Drawing.Point(585, 18);
            this.btnBuscarEmpleado.Name = "btnBuscarEmpleado";
            this.btnBuscarEmpleado.Size = new System.Drawing.Size(30, 22);
            this.btnBuscarEmpleado.TabIndex = 75;
            this.btnBuscarEmpleado.UseVisualStyleBackColor = true;
            this.btnBuscarEmpleado.Click += new System.EventHandler(this.btnBuscarEmpleado_Click);
            // 
            // txtNumero
            // 
            this.txtNumero.Location = new System.Drawing.Point(715, 19);
            this.txtNumero.Name = "txtNumero";
            this.txtNumero.Size = new System.Drawing.Size(116, 20);
            this.txtNumero.TabIndex = 82;
            this.txtNumero.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtNumero.Click += new System.EventHandler(this.txtTodos_Enter);
            this.txtNumero.Enter += new System.EventHandler(this.txtTodos_Enter);
            this.txtNumero.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label15.Location = new System.Drawing.Point(857, 23);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(26, 12);
            this.label15.TabIndex = 141;
            this.label15.Text = "AÑO";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(665, 23);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 12);
            this.label4.TabIndex = 83;
            this.label4.Text = "NÚMERO";
            // 
            // grvNominas
            // 
            this.grvNominas.AllowUserToAddRows = false;
            this.grvNominas.AllowUserToDeleteRows = false;
            this.grvNominas.AllowUserToResizeColumns = false;
            this.grvNominas.AllowUserToResizeRows = false;
            this.grvNominas.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grvNominas.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grvNominas.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grvNominas.DefaultCellStyle = dataGridViewCellStyle2;
            this.grvNominas.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.grvNominas.Location = new System.Drawing.Point(2, 110);
            this.grvNominas.MultiSelect = false;
            this.grvNominas.Name = "grvNominas";
            this.grvNominas.RowHeadersWidth = 25;
            this.grvNominas.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvNominas.Size = new System.Drawing.Size(1180, 385);
            this.grvNominas.TabIndex = 121;
            this.grvNominas.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grvNominas_CellContentClick);
            // 
            // btnBuscarNominasElectronicas
            // 
            this.btnBuscarNominasElectronicas.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscarNominasElectronicas.Location = new System.Drawing.Point(1031, 27);
            this.btnBuscarNominasElectronicas.Name = "btnBuscarNominasElectronicas";
            this.btnBuscarNominasElectronicas.Size = new System.Drawing.Size(150, 34);
            this.btnBuscarNominasElectronicas.TabIndex = 122;
            this.btnBuscarNominasElectronicas.Text = "BUSCAR (F12)";
            this.btnBuscarNominasElectronicas.UseVisualStyleBackColor = true;
            this.btnBuscarNominasElectronicas.Click += new System.EventHandler(this.btnBuscarNominasElectronicas_Click);
            // 
            // btnEliminarNominasElectronicas
            // 
            this.btnEliminarNominasElectronicas.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEliminarNominasElectronicas.Location = new System.Drawing.Point(733, 27);
            this.btnEliminarNominasElectronicas.Name = "btnEliminarNominasElectronicas";
            this.btnEliminarNominasElectronicas.Size = new System.Drawing.Size(150, 34);
            this.btnEliminarNominasElectronicas.TabIndex = 123;
            this.btnEliminarNominasElectronicas.Text = "ELIMINAR (F10)";
            this.btnEliminarNominasElectronicas.UseVisualStyleBackColor = true;
            this.btnEliminarNominasElectronicas.Visible = false;
            this.btnEliminarNominasElectronicas.Click += new System.EventHandler(this.btnEliminarNominasElectronicas_Click);
            // 
            // btnReemplazarNominasElectronicas
            // 
            this.btnReemplazarNominasElectronicas.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnReemplazarNominasElectronicas.Location = new System.Drawing.Point(882, 27);
            this.btnReemplazarNominasElectronicas.Name = "btnReemplazarNominasElectronicas";
            this.btnReemplazarNominasElectronicas.Size = new System.Drawing.Size(150, 34);
            this.btnReemplazarNominasElectronicas.TabIndex = 124;
            this.btnReemplazarNominasElectronicas.Text = "REEMPLAZAR (F11)";
            this.btnReemplazarNominasElectronicas.UseVisualStyleBackColor = true;
            this.btnReemplazarNominasElectronicas.Visible = false;
            // 
            // BuscarNominasElectronicas
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1185, 496);
            this.ControlBox = true;
            this.Controls.Add(this.btnReemplazarNominasElectronicas);
            this.Controls.Add(this.btnEliminarNominasElectronicas);
            this.Controls.Add(this.btnBuscarNominasElectronicas);
            this.Controls.Add(this.grvNominas);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.label1);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1201, 535);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1201, 535);
            this.Name = "BuscarNominasElectronicas";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Buscar Nominas Electrónicas";
            this.Load += new System.EventHandler(this.BuscarNominasElectronicas_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BuscarNominasElectronicas_KeyDown);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grvNominas)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion DesignerGenerado
    }
}
