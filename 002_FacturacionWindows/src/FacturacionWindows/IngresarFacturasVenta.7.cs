/*
 * Sends one sales invoice to the electronic-invoicing service and records the outcome on the
 * invoice. It loads the invoice, its lines, the company, the customer and both cities, builds the
 * request document from those tables, serializes it and stores the JSON on the invoice row before
 * any transmission. Three form flags then choose the path: hand the sale to the continuity store
 * and return, build a locally simulated response, or post to the service. The response, real or
 * simulated, is copied field by field either to the invoice row or, in free-number mode, to a
 * local pending store. A rejected response goes to a number-resolution method; an accepted one
 * gets a QR image, is marked fiscal, has its PDF rendered through the form's report viewer and
 * stored, and is emailed unless the customer is the final consumer.
 */
using Microsoft.Reporting.WinForms;
using System;
using System.Data;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        /// <summary>
        /// Every path returns a ResultadoErrorSoenac. strNumeroActual must parse as an Int32,
        /// because it is converted before the document is built. A bad value throws inside the
        /// inner try and takes the exception path with bnEnvioSoenac still false. The form flags
        /// _continuidadAntesDeEnviar, _soloGuardarSinEnviar and _soloGuardarNumeroLibre are read,
        /// never written, here, so they must be set before the call.
        /// </summary>
        public FacturacionWindows.Models.ResultadoErrorSoenac EnviarJSONSoenac(string strPrefijo, string strNumeroActual, int int_resolution_id, int intIdFactura)
        {
            // Mide el tiempo total de este envío fiscal.
            using (FacturacionWindows.Utilidades.Diagnostico.Iniciar(FacturacionWindows.Utilidades.Seccion.EnvioFisco, intIdFactura,
                VariablesGlobales.IdEmpresaPerfil ?? VariablesGlobales.IdEmpresa ?? 0, strPrefijo + strNumeroActual))
            {
                // Runs once inside the timing scope, before any query, so the diagnostic entry is
                // tied to the connection string the queries below will use.
                FacturacionWindows.Utilidades.Diagnostico.IdentificarConexion(VariablesGlobales.ConnectionStringWindows);
                // The inner catch handles every exception from the send itself. This outer handler
                // only sees exceptions thrown while that catch block runs, for example by the
                // error-resolution call, and it logs them and rethrows.
                try
                {
                    // Declared outside the inner try so its catch can read it. It turns true only
                    // just before the real post, which lets the exception path tell a failure
                    // before transmission from one where the service may already have the invoice.
                    Boolean bnEnvioSoenac = false;
                    try
                    {
                        // Assigned on the simulated branch or the posted branch. The continuity
                        // branch returns before any read, so the compiler accepts the later uses.
                        Logica.RespuestaSoenacModel clsRespuestaEnvioFE;
                        //CONSULTAR PARAMETROS SISTEMA
                        Logica.ParametrosSistema LogicaPS = new Logica.ParametrosSistema();
                        // Row 0 of this table later supplies the service token and the company
                        // identifier. An empty table makes Rows[0] throw, and that lands in the
                        // inner catch.
                        LogicaPS.ConsultarParametrosSistema();

                        //CONSULTAR FACTURACION EN VENTA
                        Logica.FacturasVenta LogicaFV = new Logica.FacturasVenta();
                        LogicaFV.Id = intIdFactura;
                        // Row 0 of the invoice table is the source of IdCliente for the customer
                        // lookup and of Fecha for issue_date.
                        LogicaFV.ConsultarFacturasVenta();

                        //CONSULTAR FACTURACION EN VENTA DETALLE
                        Logica.FacturasVentaDetalle LogicaFVD = new Logica.FacturasVentaDetalle();
                        LogicaFVD.IdFacturaVenta = intIdFactura;
                        // The detail table is passed whole to the document builder and is never
                        // indexed here.
                        LogicaFVD.ConsultarFacturasVentaDetalle();

                        //CONSULTAR RESOLUCIONES
                        Logica.ResolucionesFacturasVenta LogicaResolucionesFacturasVenta = new Logica.ResolucionesFacturasVenta();
                        // The resolution record comes from the combo box selection, while
                        // int_resolution_id goes only into the document builder. The Id from this
                        // record's first row is the one saved in the continuity, pending-store and
                        // fiscal-promotion calls below.
                        LogicaResolucionesFacturasVenta.Id = Convert.ToInt32(ddlResolucion.SelectedValue);
                        LogicaResolucionesFacturasVenta.ConsultarResolucionesFacturaVenta(false);

                        //CONSULTAR EMPRESA
                        Logica.Empresas LogicaEmpresa = new Logica.Empresas();
                        // Queried with no Id set, and only the first row is used, for its
                        // IdCiudad.
                        LogicaEmpresa.ConsultarEmpresas();

                        //CONSULTAR CIUDAD EMPRESA
                        Logica.Ciudades LogicaCiudadEmpresa = new Logica.Ciudades();
                        // Each of the two city lookups is keyed from the first row of its parent
                        // table, the company here and the customer below. A DBNull IdCiudad makes
                        // Convert.ToInt32 throw.
                        LogicaCiudadEmpresa.Id = Convert.ToInt32(LogicaEmpresa.DT.Rows[0]["IdCiudad"]);
                        LogicaCiudadEmpresa.ConsultarCiudades();

                        //CONSULTAR CLIENTE
                        Logica.Clientes LogicaClientes = new Logica.Clientes();
                        // The customer comes from the stored invoice, not from the form's customer
                        // list. Its first row is also used later for the rejection message and the
                        // email address.
                        LogicaClientes.Id = Convert.ToInt32(LogicaFV.DT.Rows[0]["IdCliente"]);
                        LogicaClientes.ConsultarClientes();

                        Logica.Ciudades LogicaCiudadCliente = new Logica.Ciudades();
                        LogicaCiudadCliente.Id = Convert.ToInt32(LogicaClientes.DT.Rows[0]["IdCiudad"]);
                        LogicaCiudadCliente.ConsultarCiudades();

                        // Construir el JSON directamente con los dataset.
                        Logica.JSON_FE_SOENAC datosJSON =
                            FacturacionWindows.Services.GeneradorDocumentoVenta.CrearFe(
                                new FacturacionWindows.Services.DatosDocumentoVenta
                                {
                                    Factura = LogicaFV.DT,
                                    Detalle = LogicaFVD.DT,
                                    Empresa = LogicaEmpresa.DT,
                                    CiudadEmpresa = LogicaCiudadEmpresa.DT,
                                    Cliente = LogicaClientes.DT,
                                    CiudadCliente = LogicaCiudadCliente.DT
                                },
                                Convert.ToInt32(strNumeroActual),
                                int_resolution_id);

                        // This one serialized string is stored before sending, sent or handed to
                        // the continuity store, and stored again with the response. All three
                        // therefore hold identical content.
                        string sJson = Serialize(datosJSON);

                        // The base address comes from the SoenacUrl app setting, with the literal
                        // used only when the key is absent. The API path is appended as is, so a
                        // setting "X" becomes "X/api/ubl2.1/invoice".
                        string strServidorPruebas = (System.Configuration.ConfigurationManager.AppSettings["SoenacUrl"] ?? "https://dacn.apifacturacionelectronica.xyz") + "/api/ubl2.1/invoice";
                        // The token is read from the first row of the system parameters and is
                        // read again later for the customer email.
                        string token = LogicaPS.DT.Rows[0]["TokenSoenac"].ToString();

                        // Formatting to whole seconds and parsing back drops the fractional part.
                        // A stored 10:15:30.750 becomes 10:15:30 before it is passed to the post.
                        DateTime issue_date = Convert.ToDateTime(Convert.ToDateTime(LogicaFV.DT.Rows[0]["Fecha"]).ToString("yyyy-MM-dd HH:mm:ss"));

                        //GUARDAR ARCHIVO DATOSJSON
                        Logica.FacturasVenta LogicaFacturasVentaJSON = new Logica.FacturasVenta();
                        LogicaFacturasVentaJSON.Id = intIdFactura;
                        LogicaFacturasVentaJSON.JsonSoenac = sJson;
                        // Writing the JSON here means it is persisted even when the continuity
                        // hand-off, the simulation or the post below throws.
                        LogicaFacturasVentaJSON.ModificarFacturasVentaJsonSoenac();

                        // In continuity mode nothing is transmitted and no response, QR or PDF is
                        // written. The continuity method's result is returned directly.
                        if (_continuidadAntesDeEnviar)
                        {
                            var resContinuidad = GuardarVentaEnContinuidad(
                                FacturacionWindows.Infrastructure.Configuration.AppConfig.GetConnectionString(),
                                VariablesGlobales.IdEmpresa.Value, VariablesGlobales.IdUsuario.Value,
                                intIdFactura, Convert.ToInt32(LogicaResolucionesFacturasVenta.DT.Rows[0]["Id"]),
                                strPrefijo + strNumeroActual, sJson);
                            return resContinuidad;
                        }
                        else if (_soloGuardarSinEnviar)
                        {
                            // No se transmite: se guarda un resultado simulado local.
                            var logicaClienteLocal = new Logica.Clientes
                            {
                                Id = Convert.ToInt32(ddlClientes.SelectedValue)
                            };
                            // This branch builds the simulated response from the customer selected
                            // in the form's list and from the form's totals text boxes, not from
                            // the stored invoice. Text that does not parse as a date or decimal
                            // throws into the inner catch with bnEnvioSoenac still false.
                            logicaClienteLocal.ConsultarClientes();
                            string nitClienteLocal = logicaClienteLocal.DT.Rows[0]["NumeroDocumentoIdentidad"].ToString();
                            string identificadorEmpresaLocal = LogicaPS.DT.Rows[0]["IdentificadorEmpresa"].ToString();
                            clsRespuestaEnvioFE = GenerarRespuestaSimuladaLocal(
                                strPrefijo, strNumeroActual,
                                Convert.ToDateTime(txtFecha.Text),
                                Convert.ToDecimal(txtTotalBruto.Text),
                                Convert.ToDecimal(txtTotalIva.Text),
                                txtTotalNeto.Value,
                                identificadorEmpresaLocal, nitClienteLocal);
                        }
                        else
                        {
                            // Set before the call, so an exception thrown from inside the post is
                            // handled as a possibly transmitted invoice.
                            bnEnvioSoenac = true;
                            clsRespuestaEnvioFE = EnviarPostSoenac(
                                strServidorPruebas, sJson, token, strPrefijo, strNumeroActual, issue_date);
                        }

                        // This check runs after a response exists but before anything is written.
                        // When it returns true, Ok is returned and this terminal stores no
                        // response, QR or PDF for the invoice.
                        if (FilaYaPromovidaPorOtraTerminal(intIdFactura))
                            return FacturacionWindows.Models.ResultadoErrorSoenac.Ok();

                        // The returned object replaces the response for every later step,
                        // including the validity check, QR data, uuid and email.
                        clsRespuestaEnvioFE = FacturacionWindows.Utilidades.GuardaCufeUnico.ReemplazarSiDuplicado(
                            clsRespuestaEnvioFE, intIdFactura);

                        //GUARDAR CUFE EN LA BD 
                        Logica.FacturasVenta LogicaFacturasVentaDetalle2 = new Logica.FacturasVenta();
                        // A fresh object is used so only the fields set below travel to the save
                        // call. In free-number mode RespuestaSoenac carries local evidence built
                        // from the JSON; otherwise it is an empty string.
                        LogicaFacturasVentaDetalle2.JsonSoenac = sJson;
                        LogicaFacturasVentaDetalle2.RespuestaSoenac = _soloGuardarNumeroLibre
                            ? FacturacionWindows.Services.PendienteNumeroLibreService.CrearEvidenciaLocal(sJson)
                            : "";
                        LogicaFacturasVentaDetalle2.Id = intIdFactura;
                        // is_valid is copied as is, so a null from the response stays null and is
                        // treated as a rejection by the check below.
                        LogicaFacturasVentaDetalle2.is_valid = clsRespuestaEnvioFE.is_valid;
                        LogicaFacturasVentaDetalle2.is_restored = clsRespuestaEnvioFE.is_restored;
                        LogicaFacturasVentaDetalle2.algorithm = clsRespuestaEnvioFE.algorithm;
                        LogicaFacturasVentaDetalle2.@class = clsRespuestaEnvioFE.@class;
                        LogicaFacturasVentaDetalle2.number = clsRespuestaEnvioFE.number;
                        LogicaFacturasVentaDetalle2.uuid = clsRespuestaEnvioFE.uuid;
                        LogicaFacturasVentaDetalle2.issue_date = clsRespuestaEnvioFE.issue_date;
                        LogicaFacturasVentaDetalle2.expedition_date = clsRespuestaEnvioFE.expedition_date;
                        LogicaFacturasVentaDetalle2.zip_key = clsRespuestaEnvioFE.zip_key;
                        LogicaFacturasVentaDetalle2.status_code = clsRespuestaEnvioFE.status_code;
                        LogicaFacturasVentaDetalle2.status_description = clsRespuestaEnvioFE.status_description;
                        LogicaFacturasVentaDetalle2.status_message = clsRespuestaEnvioFE.status_message;
                        LogicaFacturasVentaDetalle2.mail_sending_message = clsRespuestaEnvioFE.mail_sending_message;
                        LogicaFacturasVentaDetalle2.xml_name = clsRespuestaEnvioFE.xml_name;
                        LogicaFacturasVentaDetalle2.zip_name = clsRespuestaEnvioFE.zip_name;
                        LogicaFacturasVentaDetalle2.signature = clsRespuestaEnvioFE.signature;
                        LogicaFacturasVentaDetalle2.qr_code = clsRespuestaEnvioFE.qr_code;
                        LogicaFacturasVentaDetalle2.qr_data = clsRespuestaEnvioFE.qr_data;
                        LogicaFacturasVentaDetalle2.qr_link = clsRespuestaEnvioFE.qr_link;
                        LogicaFacturasVentaDetalle2.pdf_download_link = clsRespuestaEnvioFE.pdf_download_link;
                        LogicaFacturasVentaDetalle2.xml_base64_bytes = clsRespuestaEnvioFE.xml_base64_bytes;
                        LogicaFacturasVentaDetalle2.application_response_base64_bytes = clsRespuestaEnvioFE.application_response_base64_bytes;
                        LogicaFacturasVentaDetalle2.attached_document_base64_bytes = clsRespuestaEnvioFE.attached_document_base64_bytes;
                        LogicaFacturasVentaDetalle2.pdf_base64_bytes = clsRespuestaEnvioFE.pdf_base64_bytes;
                        LogicaFacturasVentaDetalle2.zip_base64_bytes = clsRespuestaEnvioFE.zip_base64_bytes;
                        LogicaFacturasVentaDetalle2.type_environment_id = clsRespuestaEnvioFE.type_environment_id;

                        // Error texts are copied only for lists of exactly one, two or three
                        // entries. With any other count, and when the list is null, none of the
                        // three error columns is set here.
                        if (clsRespuestaEnvioFE.errors_messages != null)
                        {
                            if (clsRespuestaEnvioFE.errors_messages.Count == 1)
                            {
                                LogicaFacturasVentaDetalle2.errors_messages_1 = clsRespuestaEnvioFE.errors_messages[0].ToString();
                            }
                            if (clsRespuestaEnvioFE.errors_messages.Count == 2)
                            {
                                LogicaFacturasVentaDetalle2.errors_messages_1 = clsRespuestaEnvioFE.errors_messages[0].ToString();
                                LogicaFacturasVentaDetalle2.errors_messages_2 = clsRespuestaEnvioFE.errors_messages[1].ToString();
                            }
                            if (clsRespuestaEnvioFE.errors_messages.Count == 3)
                            {
                                LogicaFacturasVentaDetalle2.errors_messages_1 = clsRespuestaEnvioFE.errors_messages[0].ToString();
                                LogicaFacturasVentaDetalle2.errors_messages_2 = clsRespuestaEnvioFE.errors_messages[1].ToString();
                                LogicaFacturasVentaDetalle2.errors_messages_3 = clsRespuestaEnvioFE.errors_messages[2].ToString();
                            }
                        }
                        // Records the current user as the modifier of the response row, whichever
                        // store receives it below.
                        LogicaFacturasVentaDetalle2.IdUsuarioModifico = VariablesGlobales.IdUsuario;

                        // Free-number mode writes the response to the local pending store, keyed
                        // by the resolution row Id and the full number. Every other mode updates
                        // the invoice row.
                        if (_soloGuardarNumeroLibre)
                            FacturacionWindows.Services.PendienteNumeroLibreService.GuardarLocal(
                                FacturacionWindows.Infrastructure.Configuration.AppConfig.GetConnectionString(),
                                VariablesGlobales.IdUsuario.GetValueOrDefault(), VariablesGlobales.IdEmpresa.GetValueOrDefault(),
                                LogicaFacturasVentaDetalle2, Convert.ToInt32(LogicaResolucionesFacturasVenta.DT.Rows[0]["Id"]), strPrefijo + strNumeroActual);
                        else LogicaFacturasVentaDetalle2.ModificarFacturasVentaRespuestaSoenac();
                        // null counts as a failure as well as false, so a response without a
                        // validity value never reaches the QR, PDF or fiscal-promotion steps.
                        if ((LogicaFacturasVentaDetalle2.is_valid == false) || (LogicaFacturasVentaDetalle2.is_valid == null))
                        {
                            // The error is built from the response, the customer's first row and
                            // the full number. The resolver's result is returned unchanged.
                            var resErrorRespuesta = ResolverNumeroTrasFallaDeEnvio(
                                intIdFactura, strPrefijo, strNumeroActual, clsRespuestaEnvioFE,
                                FacturacionWindows.Utilidades.SoenacErrorHelper.ProcesarErrorDesdeRespuesta(
                                    clsRespuestaEnvioFE, LogicaClientes.DT.Rows[0], strPrefijo + strNumeroActual));
                            return resErrorRespuesta;
                        }
                        else
                        {
                            // This object is reused for the QR save, the PDF save and the final
                            // re-query of the invoice. Its Id is set here and again before the
                            // re-query.
                            Logica.FacturasVenta LogicaFacturasVentaQR = new Logica.FacturasVenta();
                            LogicaFacturasVentaQR.Id = intIdFactura;
                            // El QR se genera en local a partir del qr_data.
                            FacturacionWindows.Utilidades.Diagnostico.Registrar(FacturacionWindows.Utilidades.EventoFiscal.GenerarCodigoQR);
                            // The QR image comes from qr_data in the possibly replaced response.
                            // The two Registrar calls bracket it in the diagnostic trace.
                            LogicaFacturasVentaQR.QRBase64 = GenerarQRBase64(clsRespuestaEnvioFE.qr_data);
                            FacturacionWindows.Utilidades.Diagnostico.Registrar(FacturacionWindows.Utilidades.EventoFiscal.CodigoQRGenerado);
                            // The QR and the PDF go to the same local artifact call. Its final
                            // argument is false for the QR and true for the PDF.
                            if (_soloGuardarNumeroLibre)
                                FacturacionWindows.Services.PendienteNumeroLibreService.GuardarArtefactoLocal(
                                    FacturacionWindows.Infrastructure.Configuration.AppConfig.GetConnectionString(),
                                    VariablesGlobales.IdEmpresa.GetValueOrDefault(), intIdFactura,
                                    clsRespuestaEnvioFE.uuid, LogicaFacturasVentaQR.QRBase64, false);
                            else LogicaFacturasVentaQR.ModificarFacturasVentaQRBase64();

                            Logica.FacturasVenta LogicaFacturasVentaFacturaFE2 = new Logica.FacturasVenta();
                            LogicaFacturasVentaFacturaFE2.Id = intIdFactura;
                            LogicaFacturasVentaFacturaFE2.IdUsuarioModifico = VariablesGlobales.IdUsuario;
                            LogicaFacturasVentaFacturaFE2.IdResolucion = Convert.ToInt32(LogicaResolucionesFacturasVenta.DT.Rows[0]["Id"]);
                            // The stored number is prefix and current number joined with no
                            // separator, the same form used in every other call here. For example
                            // "FE" and "120" give "FE120".
                            LogicaFacturasVentaFacturaFE2.Numero = strPrefijo + strNumeroActual;
                            // Con solo número libre no se promueve a fiscal.
                            if (!_soloGuardarNumeroLibre)
                                LogicaFacturasVentaFacturaFE2.ModificarFacturasVentaFacturaFEOK();

                            // Runs on every accepted path, including free-number and simulated
                            // modes.
                            MarcarReservaConsumida(intIdFactura, strPrefijo + strNumeroActual);

                            //GUARDAR ARCHIVO PDF
                            string strArchivoPDFBase64FE = "";
                            // Enlace del cliente para el PDF y el correo.
                            string enlaceSoenac = FacturacionWindows.PortalSync.EnlaceClienteCorreoPortal.PrepararParaPdfYCorreo(
                                clsRespuestaEnvioFE.uuid, LogicaClientes.DT, !_soloGuardarSinEnviar);

                            // Any failure while rendering is logged and reported to the user, and
                            // processing continues. strArchivoPDFBase64FE then stays empty, and
                            // that empty value is what gets stored and emailed.
                            try
                            {
                                Logica.Reportes logicaReportes = new Logica.Reportes();
                                logicaReportes.FePorCorreo = true;
                                // The report is chosen by the FePorCorreo filter, and its first
                                // row's Nombre names the report definition to load.
                                logicaReportes.ConsultarReportes();

                                // Reset comes first so the three data sources added below are not
                                // stacked on top of sources left from an earlier render on this
                                // form.
                                rpvFacturasVenta.Reset();
                                FacturacionWindows.Utilidades.ReportViewerHelper.CargarReporte(
                                    rpvFacturasVenta, logicaReportes.DT.Rows[0]["Nombre"].ToString());
                                // All three table adapters point at the same connection string
                                // before any fill runs.
                                this.consultarReportesDatosBasicosTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;
                                this.consultarFacturasVentaReporteTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;
                                this.consultarCIApartadosTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;
                                // The retry wrapper receives a label for the operation. Inside it,
                                // a failure that is not a deadlock is logged and the same fill is
                                // run once more; if that second run throws, the exception leaves
                                // the lambda.
                                FacturacionWindows.Utilidades.ReintentoInterbloqueo.Ejecutar(
                                    "consultarReportesDatosBasicosTableAdapter.Fill", () =>
                                    {
                                        try
                                        {
                                            this.consultarReportesDatosBasicosTableAdapter.Fill(this.dataSetFacturaVenta.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                                        }
                                        catch (Exception ex) when (!FacturacionWindows.Utilidades.ReintentoInterbloqueo.EsInterbloqueo(ex))
                                        {
                                            FacturacionWindows.Utilidades.Diagnostico.Error(ex);
                                            this.consultarReportesDatosBasicosTableAdapter.Fill(this.dataSetFacturaVenta.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                                        }
                                    });
                                // Each data source name has to match a dataset name in the loaded
                                // report definition for its data to bind. The same variable is
                                // reused for all three sources.
                                ReportDataSource rdsDatosEmpresa = new ReportDataSource();
                                rdsDatosEmpresa.Name = "dataSetConsultarReportesDatosBasicos";
                                rdsDatosEmpresa.Value = this.dataSetFacturaVenta.ConsultarReportesDatosBasicos;
                                this.rpvFacturasVenta.LocalReport.DataSources.Add(rdsDatosEmpresa);
                                // Set inside the retry lambda. It stays null if the wrapper never
                                // runs the read successfully, and null would then be bound as the
                                // invoice source.
                                System.Data.DataTable datosFacturaPdf = null;
                                FacturacionWindows.Utilidades.ReintentoInterbloqueo.Ejecutar(
                                    "Consultar factura para generar el PDF", () => datosFacturaPdf =
                                        this.consultarFacturasVentaReporteTableAdapter.LeerParaImpresion(
                                            this.dataSetFacturaVenta.ConsultarFacturasVentaReporte, intIdFactura, false));
                                rdsDatosEmpresa = new ReportDataSource();
                                rdsDatosEmpresa.Name = "dataSetConsultarFacturasVentaReporte";
                                rdsDatosEmpresa.Value = datosFacturaPdf;
                                this.rpvFacturasVenta.LocalReport.DataSources.Add(rdsDatosEmpresa);

                                // Same pattern as the basic-data fill, applied to the CI-apartados
                                // table for this invoice.
                                FacturacionWindows.Utilidades.ReintentoInterbloqueo.Ejecutar(
                                    "consultarCIApartadosTableAdapter.Fill", () =>
                                    {
                                        try
                                        {
                                            this.consultarCIApartadosTableAdapter.Fill(this.dataSetFacturaVenta.ConsultarCIApartados, intIdFactura);
                                        }
                                        catch (Exception ex) when (!FacturacionWindows.Utilidades.ReintentoInterbloqueo.EsInterbloqueo(ex))
                                        {
                                            FacturacionWindows.Utilidades.Diagnostico.Error(ex);
                                            this.consultarCIApartadosTableAdapter.Fill(this.dataSetFacturaVenta.ConsultarCIApartados, intIdFactura);
                                        }
                                    });
                                rdsDatosEmpresa = new ReportDataSource();
                                rdsDatosEmpresa.Name = "dataSetConsultarCIApartados";
                                rdsDatosEmpresa.Value = this.dataSetFacturaVenta.ConsultarCIApartados;
                                this.rpvFacturasVenta.LocalReport.DataSources.Add(rdsDatosEmpresa);

                                rpvFacturasVenta.Refresh();

                                // Render requires these out parameters; their values are not used
                                // after the call.
                                Warning[] warnings;
                                string[] streamIds;
                                string mimeType = string.Empty;
                                string encoding = string.Empty;
                                string extension = string.Empty;

                                // Establece el enlace del cliente en el reporte.
                                FacturacionWindows.Utilidades.ReportViewerHelper.EstablecerEnlaceCliente(
                                    rpvFacturasVenta.LocalReport, enlaceSoenac);

                                FacturacionWindows.Utilidades.Diagnostico.Registrar(FacturacionWindows.Utilidades.EventoFiscal.GenerarPdfFactura);
                                // Rendering to "PDF" with null device info uses the report's
                                // default page settings. Its byte length is logged next.
                                byte[] bytes = rpvFacturasVenta.LocalReport.Render(
                                    "PDF", null, out mimeType, out encoding, out extension,
                                    out streamIds, out warnings);
                                FacturacionWindows.Utilidades.Diagnostico.Registrar(FacturacionWindows.Utilidades.EventoFiscal.PdfFacturaGenerado, bytes: bytes.LongLength);
                                // Base64 text is what both the invoice column and the email call
                                // take.
                                strArchivoPDFBase64FE = Convert.ToBase64String(bytes);
                            }
                            catch (Exception ex)
                            {
                                FacturacionWindows.Utilidades.Diagnostico.Error(ex, FacturacionWindows.Utilidades.EventoFiscal.Error);
                                // The user is told the PDF was not generated for this number, but
                                // the invoice stays accepted and fiscal.
                                MostrarPdfNoGenerado(strPrefijo + strNumeroActual, intIdFactura, ex);
                            }

                            //GUARDAR DATOS PDF EN BD 
                            LogicaFacturasVentaQR.PDFBase64FE = strArchivoPDFBase64FE;
                            // Free-number mode sends the PDF to the local artifact store with true
                            // as the final argument; otherwise it is written to the invoice row.
                            if (_soloGuardarNumeroLibre)
                                FacturacionWindows.Services.PendienteNumeroLibreService.GuardarArtefactoLocal(
                                    FacturacionWindows.Infrastructure.Configuration.AppConfig.GetConnectionString(),
                                    VariablesGlobales.IdEmpresa.GetValueOrDefault(), intIdFactura,
                                    clsRespuestaEnvioFE.uuid, LogicaFacturasVentaQR.PDFBase64FE, true);
                            else LogicaFacturasVentaQR.ModificarFacturasVentaPDFBase64FE();

                            LogicaFacturasVentaQR.Id = intIdFactura;
                            // The invoice is re-queried to read IdCliente and the uuid that was
                            // just stored. This lets the email use the persisted uuid rather than
                            // the in-memory response.
                            LogicaFacturasVentaQR.ConsultarFacturasVenta();
                            // Customers matching the ConsumidorFinal enum value get no email and
                            // fall through to Ok.
                            if (Convert.ToInt32(LogicaFacturasVentaQR.DT.Rows[0]["IdCliente"]) != Convert.ToInt32(Enumeradores.Clientes.ConsumidorFinal))
                            {
                                // When nothing was transmitted, no email is sent even to a named
                                // customer.
                                if (!_soloGuardarSinEnviar)
                                {
                                    string numeroDoc = strPrefijo + strNumeroActual;
                                    // The helper receives the form as owner, the confirmation
                                    // text, the customer email, the stored uuid, the PDF and the
                                    // token. Its result is carried into the returned value.
                                    var resCorreo = Utilidadess.EnviarCorreoFacturaAlCliente(
                                        this, FacturacionWindows.Utilidades.TextosConfirmacionNumero.MensajeCorreoCliente(numeroDoc),
                                        LogicaClientes.DT.Rows[0]["Email"].ToString(),
                                        LogicaFacturasVentaQR.DT.Rows[0]["uuid"].ToString(),
                                        strArchivoPDFBase64FE,
                                        LogicaPS.DT.Rows[0]["TokenSoenac"].ToString(),
                                        100, false, numeroDoc, enlaceSoenac);
                                    // On an accepted invoice with an email attempt, this wraps the
                                    // email outcome with the document number and invoice id so the
                                    // caller can report both.
                                    return FacturacionWindows.Models.ResultadoErrorSoenac.AceptadaConCorreo(
                                        resCorreo, numeroDoc, intIdFactura);
                                }
                            }
                            // Reached for final-consumer invoices and for accepted invoices that
                            // were not transmitted.
                            return FacturacionWindows.Models.ResultadoErrorSoenac.Ok();
                        }
                    }
                    catch (Exception ex)
                    {
                        // It is unknown here whether the service accepted the invoice. Resolution
                        // therefore depends on bnEnvioSoenac: false means the failure happened
                        // before the post.
                        FacturacionWindows.Utilidades.Diagnostico.Error(ex);
                        // Ante una excepción no se sabe si el fiscal aceptó el envío; el número
                        // se resuelve según el estado del envío.
                        string clienteErr = "";
                        // Stays empty if the customer lookup fails, and in that case clienteErr
                        // carries the lookup error message instead of a document number.
                        string nombreErr = "";
                        try
                        {
                            // The customer is looked up again from the invoice row, because the
                            // earlier tables are out of scope in this catch and may never have
                            // been loaded.
                            Logica.FacturasVenta lFV = new Logica.FacturasVenta();
                            lFV.Id = intIdFactura;
                            lFV.ConsultarFacturasVenta();
                            Logica.Clientes lCli = new Logica.Clientes();
                            lCli.Id = Convert.ToInt32(lFV.DT.Rows[0]["IdCliente"]);
                            lCli.ConsultarClientes();
                            clienteErr = lCli.DT.Rows[0]["NumeroDocumentoIdentidad"].ToString();
                            // Razón social si existe; si no, Nombres + Apellidos.
                            nombreErr = lCli.DT.Rows[0]["RazonSocial"] != DBNull.Value
                                ? lCli.DT.Rows[0]["RazonSocial"].ToString()
                                : (lCli.DT.Rows[0]["Nombres"].ToString() + " " + lCli.DT.Rows[0]["Apellidos"].ToString()).Trim();
                        }
                        catch (Exception exDatos)
                        {
                            // The lookup failure is only logged and folded into clienteErr, so the
                            // resolution below still runs.
                            FacturacionWindows.Utilidades.Diagnostico.Error(exDatos);
                            clienteErr = "(error: " + exDatos.Message + ")";
                        }
                        // The error entry is built with a null second argument, the full number,
                        // the customer data gathered above and the fixed label "Cliente". The
                        // resolver's result is returned unchanged.
                        var resErrorConexion = ResolverNumeroTrasExcepcionDeEnvio(
                            intIdFactura, strPrefijo, strNumeroActual, ex, bnEnvioSoenac,
                            FacturacionWindows.Utilidades.SoenacErrorHelper.ProcesarErrorConexion(
                                ex, null, strPrefijo + strNumeroActual, clienteErr, nombreErr, "Cliente"));
                        return resErrorConexion;
                    }
                }
                catch (Exception ex)
                {
                    FacturacionWindows.Utilidades.Diagnostico.Error(ex);
                    // A bare throw rethrows with the original stack trace after logging. The
                    // timing scope is still disposed by the using block.
                    throw;
                }
            }
        }
    }
}
