/*
 * Sends one saved POS sale to the electronic-invoicing API as an equivalent POS document and
 * stores what comes back. EnviarJSON_POSE_Soenac loads the invoice, its lines, company, client,
 * device, employee and the resolution selected in the form, builds the JSON and saves it on the
 * invoice. It then stops for continuity, builds a simulated local response, or posts the JSON. A
 * valid response leads to the QR, the number marking, a PDF from the form's report viewer and a
 * client email; an invalid response or an exception goes to the number-resolution helpers.
 * MostrarPdfNoGenerado reports a PDF failure without undoing the stored document.
 */
using FacturacionWindows;
using FacturacionWindows.Infrastructure.Configuration;
using FacturacionWindows.Models;
using FacturacionWindows.PortalSync;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;
using Logica;
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Runtime;
using System.Windows.Forms;
using static FacturacionWindows.Utilidadess;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        /// <summary>
        /// Returns a ResultadoErrorSoenac instead of throwing for expected failures. Ok means the
        /// flow finished or another terminal already owns the row, AceptadaConCorreo adds the email
        /// outcome, and error results come from the two ResolverNumero helpers. The caller must
        /// have the resolution already selected in ddlResolucion, because it is read here and not
        /// passed in.
        /// </summary>
        public ResultadoErrorSoenac EnviarJSON_POSE_Soenac(
            string strPrefijo,
            string strNumeroActual,
            int intIdFactura,
            string strPinSoftwarePOSE)
        {
            // The diagnostic scope is keyed by the POS section, the invoice id, the profile
            // company (or the company, or 0 when neither is set) and the full document number. It
            // wraps every path below, including early returns, and is closed on each of them.
            using (FacturacionWindows.Utilidades.Diagnostico.Iniciar(
                FacturacionWindows.Utilidades.Seccion.VentasPOS,
                intIdFactura,
                VariablesGlobales.IdEmpresaPerfil ?? VariablesGlobales.IdEmpresa ?? 0,
                strPrefijo + strNumeroActual))
            {
            FacturacionWindows.Utilidades.Diagnostico.IdentificarConexion(VariablesGlobales.ConnectionStringWindows);
            // Stays false until the real POST is about to start. The exception handlers pass it
            // along, so a failure before sending can be told apart from one after the request may
            // already have left the machine.
            bool documentoFuePromovidoACorreo = false;
            // This outer try only logs and rethrows. It catches what escapes the inner handler or
            // the resolver calls, so nothing leaves the method without being recorded in the
            // diagnostic scope.
            try
            {
            // A blank PIN is rejected before any query or send. It goes through the same resolver
            // as a send exception, with a synthetic InvalidOperationException and a user message,
            // so the reserved number is handled the same way as in any other failure.
            if (string.IsNullOrWhiteSpace(strPinSoftwarePOSE))
            {
                string mensaje = "Falta configurar el PIN del software de documento equivalente POS en Parámetros del Sistema.\n\nUn administrador debe registrarlo allí (Ctrl+Y) antes de enviar documentos POS electrónicos a la DIAN.";
                return ResolverNumeroTrasExcepcionDeEnvio(
                    intIdFactura, strPrefijo, strNumeroActual,
                    new InvalidOperationException("EnviarJSON_POSE_Soenac recibió vacío el PIN del software POS."),
                    documentoFuePromovidoACorreo,
                    ResultadoErrorSoenac.Error(mensaje,
                        "EnviarJSON_POSE_Soenac recibió vacío el PIN del software POS (factura Id " + intIdFactura + ").", true),
                    mensaje);
            }
            // Every lookup below reads Rows[0] directly. An empty result therefore throws here and
            // falls into the catch at the bottom, which turns it into a connection-style error
            // result.
            try
            {
                ParametrosSistema parametrosSistema = new ParametrosSistema();
                parametrosSistema.ConsultarParametrosSistema();

                FacturasVenta facturasVenta = new FacturasVenta();
                facturasVenta.Id = intIdFactura;
                facturasVenta.ConsultarFacturasVenta();

                FacturasVentaDetalle facturasVentaDetalle = new FacturasVentaDetalle();
                facturasVentaDetalle.IdFacturaVenta = intIdFactura;
                facturasVentaDetalle.ConsultarFacturasVentaDetalle();

                ResolucionesFacturasVenta resolucionesFacturasVenta = new ResolucionesFacturasVenta();
                // The resolution comes from the current combo selection, not from the invoice row,
                // so the form must still show the resolution the number was taken from.
                resolucionesFacturasVenta.Id = Convert.ToInt32(ddlResolucion.SelectedValue);
                resolucionesFacturasVenta.ConsultarResolucionesFacturaVenta(false);

                Empresas empresas = new Empresas();
                empresas.ConsultarEmpresas();
                Ciudades ciudades = new Ciudades();
                ciudades.Id = Convert.ToInt32(empresas.DT.Rows[0]["IdCiudad"]);
                ciudades.ConsultarCiudades();

                Clientes clientes1 = new Clientes();
                clientes1.Id = Convert.ToInt32(facturasVenta.DT.Rows[0]["IdCliente"]);
                clientes1.ConsultarClientes();
                Ciudades ciudades1 = new Ciudades();
                ciudades1.Id = Convert.ToInt32(clientes1.DT.Rows[0]["IdCiudad"]);
                ciudades1.ConsultarCiudades();

                DispositivosFacturacion dispositivosFacturacion = new DispositivosFacturacion();
                dispositivosFacturacion.Id = VariablesGlobales.IdDispositivoFacturacion;
                dispositivosFacturacion.ConsultarDispositivosFacturacion();

                Empleados empleados = new Empleados();
                empleados.Id = Convert.ToInt32(facturasVenta.DT.Rows[0]["IdEmpleadoElaboro"]);
                empleados.ConsultarEmpleados();

                // All the loaded tables are bundled into one DatosDocumentoVenta. The numeric part
                // of the document number is parsed with Convert.ToInt32, so a non-numeric
                // strNumeroActual throws before any JSON exists.
                JSON_POSE_SOENAC json_POSE_SOENAC = FacturacionWindows.Services.GeneradorDocumentoVenta.CrearPos(
                    new FacturacionWindows.Services.DatosDocumentoVenta
                    {
                        Factura = facturasVenta.DT,
                        Detalle = facturasVentaDetalle.DT,
                        Parametros = parametrosSistema.DT,
                        Empresa = empresas.DT,
                        CiudadEmpresa = ciudades.DT,
                        Cliente = clientes1.DT,
                        CiudadCliente = ciudades1.DT,
                        Resolucion = resolucionesFacturasVenta.DT,
                        Dispositivo = dispositivosFacturacion.DT,
                        Empleado = empleados.DT
                    },
                    strPrefijo,
                    Convert.ToInt32(strNumeroActual),
                    strPinSoftwarePOSE);

                string jSON_POSE_SOENAC = Serialize(json_POSE_SOENAC);

                // The endpoint base comes from the SoenacUrl app setting, with a built-in base
                // when the key is missing. The POS path is always appended to it.
                string uRL_POSE_SOENAC = (System.Configuration.ConfigurationManager.AppSettings["SoenacUrl"] ?? "https://dacn.apifacturacionelectronica.xyz") + "/api/ubl2.1/pos";

                string strTokenSoenac = parametrosSistema.DT.Rows[0]["TokenSoenac"].ToString();

                // The round trip through a seconds-only string drops fractional seconds, for
                // example 10:15:30.750 becomes 10:15:30. The parse back uses the current culture.
                DateTime strFecha = Convert.ToDateTime(Convert.ToDateTime(facturasVenta.DT.Rows[0]["Fecha"]).ToString("yyyy-MM-dd HH:mm:ss"));
                // El JSON se guarda antes del envío: aunque falle Internet o DIAN, queda
                // constancia de qué se intentó enviar para corregir, serializar o reenviar.
                FacturasVenta jsonFacturasVenta = new FacturasVenta();
                jsonFacturasVenta.Id = intIdFactura;
                jsonFacturasVenta.JsonSoenac = jSON_POSE_SOENAC;
                jsonFacturasVenta.ModificarFacturasVentaJsonSoenac();

                // Continuity mode returns right after the JSON is stored. It hands the document to
                // GuardarVentaEnContinuidad and never builds, posts or stores a response.
                if (_continuidadAntesDeEnviar)
                    return GuardarVentaEnContinuidad(AppConfig.GetConnectionString(),
                        VariablesGlobales.IdEmpresa.Value, VariablesGlobales.IdUsuario.Value, intIdFactura,
                        Convert.ToInt32(resolucionesFacturasVenta.DT.Rows[0]["Id"]), strPrefijo + strNumeroActual, jSON_POSE_SOENAC);

                RespuestaSoenacModel respuestaSoenacModel;

                // Save-only mode builds the response locally. It takes the client from ddlClientes
                // and the date and totals from the form's text boxes, not from the stored invoice
                // row, so those controls must still match the sale.
                if (_soloGuardarSinEnviar)
                {
                    Clientes clientes = new Clientes();
                    clientes.Id = Convert.ToInt32(ddlClientes.SelectedValue);
                    clientes.ConsultarClientes();
                    string documentoCliente = clientes.DT.Rows[0]["NumeroDocumentoIdentidad"].ToString();
                    string identificadorEmpresa = parametrosSistema.DT.Rows[0]["IdentificadorEmpresa"].ToString();
                    respuestaSoenacModel = GenerarRespuestaSimuladaLocal(
                        strPrefijo, strNumeroActual, Convert.ToDateTime(txtFecha.Text),
                        Convert.ToDecimal(txtTotalBruto.Text), Convert.ToDecimal(txtTotalIva.Text),
                        txtTotalNeto.Value, identificadorEmpresa, documentoCliente);
                }
                else
                {
                    // This is set before the call, so an exception thrown inside EnviarPostSoenac
                    // is reported as happening after a send started.
                    documentoFuePromovidoACorreo = true;
                    respuestaSoenacModel = EnviarPostSoenac(uRL_POSE_SOENAC, jSON_POSE_SOENAC, strTokenSoenac, strPrefijo, strNumeroActual, strFecha);
                }

                // Otra terminal pudo haber ganado la misma fila mientras se estaba
                // construyendo el POST. En ese caso no se debe escribir un segundo CUFE.
                if (FilaYaPromovidaPorOtraTerminal(intIdFactura))
                    return ResultadoErrorSoenac.Ok();

                // The response passes through GuardaCufeUnico before any field of it is copied, so
                // everything stored below uses the possibly replaced model.
                respuestaSoenacModel = GuardaCufeUnico.ReemplazarSiDuplicado(respuestaSoenacModel, intIdFactura);

                FacturasVenta respSoenac = new FacturasVenta();
                respSoenac.JsonSoenac = jSON_POSE_SOENAC;
                // In free-number mode the response column gets local evidence built from the JSON;
                // otherwise it is set to an empty string.
                respSoenac.RespuestaSoenac = _soloGuardarNumeroLibre ? PendienteNumeroLibreService.CrearEvidenciaLocal(jSON_POSE_SOENAC) : string.Empty;
                respSoenac.Id = intIdFactura;
                respSoenac.is_valid = respuestaSoenacModel.is_valid;
                respSoenac.is_restored = respuestaSoenacModel.is_restored;
                respSoenac.algorithm = respuestaSoenacModel.algorithm;
                respSoenac.@class = respuestaSoenacModel.@class;
                respSoenac.number = respuestaSoenacModel.number;
                respSoenac.uuid = respuestaSoenacModel.uuid;
                respSoenac.issue_date = respuestaSoenacModel.issue_date;
                respSoenac.expedition_date = respuestaSoenacModel.expedition_date;
                respSoenac.zip_key = respuestaSoenacModel.zip_key;
                respSoenac.status_code = respuestaSoenacModel.status_code;
                respSoenac.status_description = respuestaSoenacModel.status_description;
                respSoenac.status_message = respuestaSoenacModel.status_message;
                respSoenac.mail_sending_message = respuestaSoenacModel.mail_sending_message;
                respSoenac.xml_name = respuestaSoenacModel.xml_name;
                respSoenac.zip_name = respuestaSoenacModel.zip_name;
                respSoenac.signature = respuestaSoenacModel.signature;
                respSoenac.qr_code = respuestaSoenacModel.qr_code;
                respSoenac.qr_data = respuestaSoenacModel.qr_data;
                respSoenac.qr_link = respuestaSoenacModel.qr_link;
                respSoenac.pdf_download_link = respuestaSoenacModel.pdf_download_link;
                respSoenac.xml_base64_bytes = respuestaSoenacModel.xml_base64_bytes;
                respSoenac.application_response_base64_bytes = respuestaSoenacModel.application_response_base64_bytes;
                respSoenac.attached_document_base64_bytes = respuestaSoenacModel.attached_document_base64_bytes;
                respSoenac.pdf_base64_bytes = respuestaSoenacModel.pdf_base64_bytes;
                respSoenac.zip_base64_bytes = respuestaSoenacModel.zip_base64_bytes;
                respSoenac.type_environment_id = respuestaSoenacModel.type_environment_id;
                // Zero messages or a null list write nothing. One to three messages are copied in
                // order into the matching numbered fields.
                if (respuestaSoenacModel.errors_messages != null)
                {
                    if (respuestaSoenacModel.errors_messages.Count == 1)
                    {
                        respSoenac.errors_messages_1 = respuestaSoenacModel.errors_messages[0].ToString();
                    }
                    if (respuestaSoenacModel.errors_messages.Count == 2)
                    {
                        respSoenac.errors_messages_1 = respuestaSoenacModel.errors_messages[0].ToString();
                        respSoenac.errors_messages_2 = respuestaSoenacModel.errors_messages[1].ToString();
                    }
                    if (respuestaSoenacModel.errors_messages.Count == 3)
                    {
                        respSoenac.errors_messages_1 = respuestaSoenacModel.errors_messages[0].ToString();
                        respSoenac.errors_messages_2 = respuestaSoenacModel.errors_messages[1].ToString();
                        respSoenac.errors_messages_3 = respuestaSoenacModel.errors_messages[2].ToString();
                    }
                }
                respSoenac.IdUsuarioModifico = VariablesGlobales.IdUsuario;
                // Free-number mode keeps the response in local pending storage tied to the
                // resolution and full number. The normal path updates the invoice row in the
                // database.
                if (_soloGuardarNumeroLibre)
                    PendienteNumeroLibreService.GuardarLocal(AppConfig.GetConnectionString(),
                        VariablesGlobales.IdUsuario ?? 0, VariablesGlobales.IdEmpresa ?? 0,
                        respSoenac, Convert.ToInt32(resolucionesFacturasVenta.DT.Rows[0]["Id"]),
                        strPrefijo + strNumeroActual);
                else
                    respSoenac.ModificarFacturasVentaRespuestaSoenac();

                // A missing is_valid is treated like a rejection. The response and JSON were
                // already stored above, so the failure path can work from saved data.
                if (!respuestaSoenacModel.is_valid.HasValue || respuestaSoenacModel.is_valid.Value == false)
                {
                    // El usuario ya tiene la respuesta de la DIAN y el JSON guardados.
                    return ResolverNumeroTrasFallaDeEnvio(intIdFactura, strPrefijo, strNumeroActual, respuestaSoenacModel,
                        Utilidades.SoenacErrorHelper.ProcesarErrorDesdeRespuesta(
                            respuestaSoenacModel, clientes1.DT.Rows[0],
                            strPrefijo + strNumeroActual));
                }

                // The gfe instance is reused for the QR, the PDF and the final re-read of the
                // invoice row.
                FacturasVenta gfe = new FacturasVenta();
                gfe.Id = intIdFactura;
                Diagnostico.Registrar(FacturacionWindows.Utilidades.EventoFiscal.DianCufe);
                //FACTURA FE QR
                gfe.QRBase64 = GenerarQRBase64(respuestaSoenacModel.qr_data);
                Diagnostico.Registrar(FacturacionWindows.Utilidades.EventoFiscal.DianQr);

                // As with the response, free-number mode stores the QR as a local artifact (esPdf
                // false) instead of updating the invoice row.
                if (_soloGuardarNumeroLibre)
                    PendienteNumeroLibreService.GuardarArtefactoLocal(AppConfig.GetConnectionString(),
                        VariablesGlobales.IdEmpresa ?? 0, intIdFactura, respuestaSoenacModel.uuid, gfe.QRBase64, esPdf: false);
                else
                    gfe.ModificarFacturasVentaQRBase64();

                FacturasVenta fvResolucion = new FacturasVenta();
                fvResolucion.Id = intIdFactura;
                fvResolucion.IdUsuarioModifico = VariablesGlobales.IdUsuario;
                fvResolucion.IdResolucion = Convert.ToInt32(resolucionesFacturasVenta.DT.Rows[0]["Id"]);
                fvResolucion.Numero = strPrefijo + strNumeroActual;
                // En el pendiente por número libre no se marca aceptada todavía.
                if (!_soloGuardarNumeroLibre)
                    fvResolucion.ModificarFacturasVentaFacturaFEOK();
                // The number reservation is marked consumed in every mode that reaches this point.
                MarcarReservaConsumida(intIdFactura, strPrefijo + strNumeroActual);

                string strBase64 = "";
                // Se define AQUÍ para poder conservarlo y mandar el PDF por correo.
                string strRutaPortal = FacturacionWindows.PortalSync.EnlaceClienteCorreoPortal.PrepararParaPdfYCorreo(respuestaSoenacModel.uuid, clientes1.DT, !_soloGuardarSinEnviar);
                // Any failure while building the PDF is caught here. strBase64 then stays empty,
                // the user is warned, and the flow continues to store that empty value and to the
                // email step.
                try
                {
                    Reportes reportes = new Reportes();
                    reportes.FePorCorreo = true;
                    reportes.ConsultarReportes();

                    // The viewer is reset before loading, so data sources from an earlier render
                    // do not stay attached. The report definition is the one flagged for email.
                    rpvFacturasVenta.Reset();
                    FacturacionWindows.Utilidades.ReportViewerHelper.CargarReporte(rpvFacturasVenta, reportes.DT.Rows[0]["Nombre"].ToString());

                    // All three table adapters are pointed at the current Windows connection
                    // string before any Fill.
                    consultarReportesDatosBasicosTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;
                    consultarFacturasVentaReporteTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;
                    consultarCIApartadosTableAdapter.Connection.ConnectionString = VariablesGlobales.ConnectionStringWindows;

                    // A deadlock escapes the filter, so ReintentoInterbloqueo can retry it. Any
                    // other failure is logged and Fill is called once more directly.
                    ReintentoInterbloqueo.Ejecutar(nameof(consultarReportesDatosBasicosTableAdapter) + ".Fill", () =>
                    {
                        try
                        {
                            consultarReportesDatosBasicosTableAdapter.Fill(this.dataSetFacturaVenta.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                        }
                        catch (Exception ex) when (!ReintentoInterbloqueo.EsInterbloqueo(ex))
                        {
                            Diagnostico.Error(ex);
                            consultarReportesDatosBasicosTableAdapter.Fill(this.dataSetFacturaVenta.ConsultarReportesDatosBasicos, VariablesGlobales.IdUsuario);
                        }
                    });
                    // Each data source name must match the dataset name expected by the loaded
                    // report definition.
                    rpvFacturasVenta.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dataSetConsultarReportesDatosBasicos", this.dataSetFacturaVenta.ConsultarReportesDatosBasicos));

                    // Lectura solo para el PDF.
                    DataTable datosFacturaPdf = null;
                    // The invoice data for the PDF is read inside the deadlock retry. The captured
                    // table is attached after the retry finishes.
                    ReintentoInterbloqueo.Ejecutar("Consultar factura para generar el PDF", () =>
                    {
                        datosFacturaPdf = consultarFacturasVentaReporteTableAdapter.LeerParaImpresion(
                            this.dataSetFacturaVenta.ConsultarFacturasVentaReporte, intIdFactura, false);
                    });
                    rpvFacturasVenta.LocalReport.DataSources.Add(new ReportDataSource("dataSetConsultarFacturasVentaReporte", datosFacturaPdf));
                    ReintentoInterbloqueo.Ejecutar(nameof(consultarCIApartadosTableAdapter) + ".Fill", () =>
                    {
                        try
                        {
                            consultarCIApartadosTableAdapter.Fill(this.dataSetFacturaVenta.ConsultarCIApartados, intIdFactura);
                        }
                        catch (Exception ex) when (!ReintentoInterbloqueo.EsInterbloqueo(ex))
                        {
                            Diagnostico.Error(ex);
                            consultarCIApartadosTableAdapter.Fill(this.dataSetFacturaVenta.ConsultarCIApartados, intIdFactura);
                        }
                    });
                    rpvFacturasVenta.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("dataSetConsultarCIApartados", this.dataSetFacturaVenta.ConsultarCIApartados));

                    rpvFacturasVenta.Refresh();
                    string mimeType = string.Empty, encoding = string.Empty, extension = string.Empty;

                    string[] streamids; Warning[] warnings;

                    // The client link is set on the local report before Render, so it appears in
                    // the PDF.
                    FacturacionWindows.Utilidades.ReportViewerHelper.EstablecerEnlaceCliente(rpvFacturasVenta.LocalReport, strRutaPortal);
                    Diagnostico.Registrar(FacturacionWindows.Utilidades.EventoFiscal.PdfRenderInicio);
                    // Rendering produces the PDF bytes directly. The out values for mime type,
                    // encoding, extension, streams and warnings are not used afterwards.
                    byte[] bytes = rpvFacturasVenta.LocalReport.Render(
                       reportType: "PDF",
                       deviceInfo: null,
                       out mimeType,
                       out encoding,
                       out extension,
                       out streamids,
                       out warnings);
                    Diagnostico.Registrar(FacturacionWindows.Utilidades.EventoFiscal.PdfRenderFin, bytes: bytes.LongLength);

                    strBase64 = Convert.ToBase64String(bytes);
                }
                catch (Exception ex)
                {
                    Diagnostico.Error(ex);
                    MostrarPdfNoGenerado(strPrefijo + strNumeroActual, intIdFactura, ex);
                }

                gfe.PDFBase64FE = strBase64;
                // The PDF, possibly empty after a render failure, is stored the same way as the
                // QR: locally in free-number mode, on the invoice row otherwise.
                if (_soloGuardarNumeroLibre)
                    PendienteNumeroLibreService.GuardarArtefactoLocal(AppConfig.GetConnectionString(),
                        VariablesGlobales.IdEmpresa ?? 0, intIdFactura, respuestaSoenacModel.uuid,
                        gfe.PDFBase64FE, esPdf: true);
                else
                    gfe.ModificarFacturasVentaPDFBase64FE();
                gfe.Id = intIdFactura;
                // The row is read again so the email uses the client id and uuid as they were
                // stored.
                gfe.ConsultarFacturasVenta();

                // The email goes only to a client other than the final consumer, and never in
                // save-only mode.
                if (Convert.ToInt32(gfe.DT.Rows[0]["IdCliente"]) != Convert.ToInt32(Enumeradores.Clientes.ConsumidorFinal) && !_soloGuardarSinEnviar)
                {
                    string numeroFormateado = strPrefijo + strNumeroActual;
                    ResultadoCorreoCliente resultadoCorreo = Utilidadess.EnviarCorreoFacturaAlCliente(this,
                        FacturacionWindows.Utilidades.TextosConfirmacionNumero.MensajeCorreoCliente(numeroFormateado),
                        clientes1.DT.Rows[0]["Email"].ToString(), gfe.DT.Rows[0]["uuid"].ToString(),
                        strBase64, parametrosSistema.DT.Rows[0]["TokenSoenac"].ToString(),
                        120, false, numeroFormateado, strRutaPortal);
                    // The result carries the email outcome together with the number and invoice
                    // id, so the caller can report them together.
                    return ResultadoErrorSoenac.AceptadaConCorreo(resultadoCorreo, numeroFormateado, intIdFactura);
                }

                // Reached by final-consumer sales and by save-only mode after the PDF step.
                return ResultadoErrorSoenac.Ok();
            }
            catch (Exception ex)
            {
                // The invoice and client are read again for the error message. A failure during
                // this lookup is logged, and its message is used as the first value instead.
                Diagnostico.Error(ex);
                string emailCliente = "";
                string nombreCliente = "";
                try
                {
                    FacturasVenta fv2 = new FacturasVenta();
                    fv2.Id = intIdFactura;
                    fv2.ConsultarFacturasVenta();

                    Clientes c2 = new Clientes();
                    c2.Id = Convert.ToInt32(fv2.DT.Rows[0]["IdCliente"]);
                    c2.ConsultarClientes();

                    emailCliente = c2.DT.Rows[0]["NumeroDocumentoIdentidad"].ToString();
                    // RazonSocial is used when it is not DBNull; otherwise Nombres and Apellidos
                    // are joined with a space and trimmed.
                    nombreCliente = c2.DT.Rows[0]["RazonSocial"] != DBNull.Value ? c2.DT.Rows[0]["RazonSocial"].ToString() : (c2.DT.Rows[0]["Nombres"].ToString() + " " + c2.DT.Rows[0]["Apellidos"].ToString()).Trim();
                }
                catch (Exception ex2)
                {
                    Diagnostico.Error(ex2);
                    emailCliente = "(error: " + ex2.Message + ")";
                }
                // The send flag is passed with the exception, and the error text is built with the
                // document number, the client values gathered above and the label "Cliente".
                return ResolverNumeroTrasExcepcionDeEnvio(
                    intIdFactura, strPrefijo, strNumeroActual, ex, documentoFuePromovidoACorreo,
                    SoenacErrorHelper.ProcesarErrorConexion(
                        ex, null,
                        strPrefijo + strNumeroActual, emailCliente, nombreCliente,
                        "Cliente"));
            }
            }
            catch (Exception ex)
            {
                // This only logs and rethrows, so callers still receive the original exception.
                Diagnostico.Error(ex);
                throw;
            }
            }
        }

        /// <summary>
        /// El documento ya quedó guardado con su QR; la falla es sólo local: el PDF no se
        /// pudo preparar. Se deja el registro en el log y el aviso es para el usuario.
        /// </summary>
        private void MostrarPdfNoGenerado(string strDocumento, int intIdFactura, Exception ex)
        {
            // The WARN log entry records the document, the invoice id in invariant culture,
            // whether the document is pending or accepted, and the full exception.
            FacturacionWindows.Utilidades.LogBradavel.Escribir("WARN", "F12: no se pudo generar el PDF de " + strDocumento
                + " (factura Id " + intIdFactura.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")"
                + (_soloGuardarSinEnviar ? " [Solo Guardar, PENDIENTE]" : " [aceptada]") + ": " + ex);
            // The dialog's title and text depend on save-only mode: a pending document is to be
            // sent later with F6, and an accepted one is already invoiced. Both warn against
            // registering the sale again, and the technical detail is shown open.
            FacturacionWindows.Formularios.FrmMensaje.Mostrar(this,
                FacturacionWindows.Formularios.MensajeConfig.Crear()
                    .ConTitulo(_soloGuardarSinEnviar ? "Documento guardado con novedades" : "Documento aceptado con novedades")
                    .ConMensaje(_soloGuardarSinEnviar
                        ? "El documento " + strDocumento + " quedó guardado como PENDIENTE de envío a la DIAN, pero no se pudo generar su PDF. La venta quedó registrada: no la registre de nuevo. Envíela a la DIAN después con F6 en Buscar Facturas. Si el error se repite, envíe una foto de este mensaje a soporte."
                        : "El documento " + strDocumento + " quedó aceptado por la DIAN, pero no se pudo generar su PDF. La venta está facturada: no la registre de nuevo. Si el error se repite, envíe una foto de este mensaje a soporte.")
                    .ComoAdvertencia()
                    .ConDetalleTecnico(ex.ToString())
                    .MostrandoDetalleTecnico());
        }
    }
}
