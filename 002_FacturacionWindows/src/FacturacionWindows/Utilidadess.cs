/*
 * Shared helpers for the screens and for sending electronic documents to the provider behind
 * UrlSoenac. A credit note follows one path. EnviarNotaCredito reads the parameter, invoice and
 * note rows. ArmarJsonNotaCredito builds the request on top of the JSON already stored for the
 * invoice. EnviarInformacionSoenac posts it and turns every HTTP or network outcome into a
 * RespuestaSoenacModel, which GuardarRespuestaNotaCredito stores before the note is either mailed
 * or deleted. Customer mail goes through TransporteCorreoSoenac, which keeps the provider's
 * requested wait per database and company through PausaSolicitudesProveedor. Every member is
 * static except EnviarMail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using FacturacionWindows.Utilidades;
using Logica;
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FacturacionWindows
{
    /// <summary>
    /// Desenlace del envío de una Nota Crédito a la DIAN.
    /// </summary>
    public enum ResultadoEnvioNotaCredito
    {
        /// <summary>
        /// Returned only when the provider answered is_valid true and the mail to the customer did
        /// not throw.
        /// </summary>
        Aceptada,
        /// <summary>
        /// Returned when FirmaRespuestaSoenac.EsEnProceso recognises the answer; the note is kept
        /// in the database as it is.
        /// </summary>
        EnProceso,
        /// <summary>
        /// Returned for every other answer, both when the note was deleted with its refund and when
        /// the deletion failed; the user has been shown a message in either case.
        /// </summary>
        Rechazada
    }

    /// <summary>
    /// Utilidades comunes de las pantallas: barra de título, impresión, ítems de la factura,
    /// envíos a SOENAC (documentos, notas crédito y correos) y PIN del software POS.
    /// </summary>
    public partial class Utilidadess
    {
        /// <summary>
        /// Read from AppSettings on every access, so a changed SoenacUrl takes effect at the next
        /// call. Callers append paths such as "credit-note", or "mail/send/" plus a uuid, after the
        /// trailing "/api/ubl2.1/".
        /// </summary>
        private static string UrlSoenac
        {
            get { return (System.Configuration.ConfigurationManager.AppSettings["SoenacUrl"] ?? "https://dacn.apifacturacionelectronica.xyz") + "/api/ubl2.1/"; }
        }

        #region Pantallas

        public static string AgregaVersionTextoBarraTitulo(string strTexto)
        {
            return strTexto + " - Bradavel v" + VersionAplicacion.Visible;
        }

        public static void CerrarFormulario(Form frm)
        {
            frm.Close();
        }

        /// <summary>Abre el cuadro de impresión del informe ya renderizado.</summary>
        public static void AbrirCuadroImpresion(ReportViewer rpv)
        {
            rpv.PrintDialog();
        }

        /// <summary>
        /// Llena la lista de formatos de <paramref name="frm"/> con las filas de Reportes. El formato
        /// ELECTRONICA (el PDF del proveedor) sólo se lista con <paramref name="blnElectronica"/>.
        /// </summary>
        public static void ConfigurarFormularioImpresion(ImprimirReportes frm, DataTable dtReportes, bool blnElectronica = false)
        {
            // The three lists are filled together, one item per kept row, so the same index in
            // lstReportes, lstReportesNombreReal and lstReportesImpresora always refers to one
            // row. A row skipped here is skipped in all three.
            foreach (DataRow fila in dtReportes.Rows)
            {
                // The name is trimmed and compared without case, so " electronica " is also hidden
                // when blnElectronica is false.
                if (!blnElectronica && string.Equals(Convert.ToString(fila["Nombre"]).Trim(), "ELECTRONICA", StringComparison.OrdinalIgnoreCase))
                    continue;
                frm.lstReportes.Items.Add(fila["NombreMostrar"]);
                frm.lstReportesNombreReal.Items.Add(fila["Nombre"]);
                frm.lstReportesImpresora.Items.Add(fila["Impresora"]);
            }
        }

        /// <summary>
        /// Deja editables los campos del ítem según el modo de agregar productos: Normal todo,
        /// UnPistolazo nada (se agrega con la lectura) y CambiarCantidad sólo la cantidad (el
        /// administrador también el valor y el descuento). El % de IVA viene del producto.
        /// </summary>
        public static void DeshabilitarTipoAgregarProducto(int intTipoAgregarProducto, TextBox txtCantidad, TextBox txtValUnitario,
            TextBox txtPorDescuento, TextBox txtValorDescuento, TextBox txtPorIva, Button btnModificarItem)
        {
            // The integer is compared against the enum values, so a value outside the known modes
            // leaves both flags false and disables every field except the modify button.
            bool blnNormal = intTipoAgregarProducto == Convert.ToInt32(Enumeradores.TipoAgregarProducto.Normal);
            bool blnCambiarCantidad = intTipoAgregarProducto == Convert.ToInt32(Enumeradores.TipoAgregarProducto.CambiarCantidad);
            bool blnAdministrador = VariablesGlobales.IdPerfil == Convert.ToInt32(Enumeradores.Perfiles.ADMINISTRADOR);
            // Worked cases: Normal gives true for any profile. CambiarCantidad gives true only for
            // the administrator profile. UnPistolazo gives false. A cashier in CambiarCantidad can
            // therefore change only the quantity.
            bool blnValores = blnNormal || (blnCambiarCantidad && blnAdministrador);

            txtCantidad.Enabled = blnNormal || blnCambiarCantidad;
            txtValUnitario.Enabled = blnValores;
            txtPorDescuento.Enabled = blnValores;
            txtValorDescuento.Enabled = blnValores;
            // The VAT percentage is never editable here, in any mode.
            txtPorIva.Enabled = false;
            // The modify button stays enabled in every mode, including UnPistolazo.
            btnModificarItem.Enabled = true;
        }

        /// <summary>
        /// Habilita la cantidad de un servicio según TipoAgregarServicio: NoCambiarCantidad la
        /// bloquea y NoCambiarCantidadSiFechaTrue la bloquea cuando el servicio lleva fecha.
        /// </summary>
        public static void DeshabilitarTipoAgregarServicio(ComboBox ddlTipoItem, TextBox txtCantidad, DateTimePicker txtFechaProductoServicio)
        {
            // NoCambiarCantidadSiFechaTrue reads the date picker's Enabled state, so that state
            // must be set before this call. Any other value of TipoAgregarServicio enables the
            // quantity.
            if (VariablesGlobales.TipoAgregarServicio == Convert.ToInt32(Enumeradores.TipoAgregarServicio.NoCambiarCantidad))
                txtCantidad.Enabled = false;
            else if (VariablesGlobales.TipoAgregarServicio == Convert.ToInt32(Enumeradores.TipoAgregarServicio.NoCambiarCantidadSiFechaTrue))
                txtCantidad.Enabled = !txtFechaProductoServicio.Enabled;
            else
                txtCantidad.Enabled = true;
        }

        /// <summary>El tipo de ítem del parámetro del sistema (1 = Producto); el combo empieza en 0.</summary>
        public static void AsignarTipoItemFacturaVentaDefecto(ComboBox ddlTipoItem)
        {
            // Example: a parameter of 1 selects index 0. Without a value the combo keeps its
            // current selection. A value past the combo's item count makes SelectedIndex throw.
            if (VariablesGlobales.TipoItemFacturaVentaDefecto.HasValue)
                ddlTipoItem.SelectedIndex = VariablesGlobales.TipoItemFacturaVentaDefecto.Value - 1;
        }

        #endregion

        #region Valores y textos

        /// <summary>
        /// Valor de la línea antes de impuestos: el valor unitario ya trae IVA, impoconsumo e
        /// impuesto saludable, que se quitan. Ej.: 2 x 119 con 19% de IVA da 200.
        /// </summary>
        public static decimal CalcularValorBruto(decimal decCantidad, decimal decValorUnitario, decimal decPorIva,
            decimal decPorImpuestoConsumo, decimal decPorImpuestoSaludable)
        {
            // All tax rates are removed in one division, so they add rather than compound. Example
            // with 8% consumption tax and 2 units at 54: 108 / 1.08 = 100. With zero rates the
            // result is quantity times price. Nothing is rounded here; callers round the result.
            return decCantidad * decValorUnitario / (1 + (decPorIva + decPorImpuestoConsumo + decPorImpuestoSaludable) / 100);
        }

        public static bool ValidacionEmail(string strEmail)
        {
            return Regex.IsMatch(strEmail ?? "", @"\A[^@\s]+@[^@\s]+\.[^@\s]+\z");
        }

        /// <summary>
        /// Cifra la cadena con AES (clave tomada de la configuración ClaveEncriptacion) y la
        /// devuelve en Base64 apta para una URL.
        /// </summary>
        public static string EncriptarCadena(string strCadena)
        {
            // The key is the SHA-256 hash of the configured text, which is always 32 bytes, so AES
            // runs with a 256-bit key whatever the length of the setting.
            using (Aes aes = Aes.Create())
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(System.Configuration.ConfigurationManager.AppSettings["ClaveEncriptacion"] ?? ""));
                // A fresh random IV on each call makes equal inputs give different outputs. The IV
                // is written in front of the ciphertext, so decryption has to take the first
                // IV-length bytes back out.
                aes.GenerateIV();
                // A null input throws here, before anything is encrypted.
                byte[] datos = Encoding.UTF8.GetBytes(strCadena);
                using (ICryptoTransform cifrador = aes.CreateEncryptor())
                {
                    byte[] cifrado = cifrador.TransformFinalBlock(datos, 0, datos.Length);
                    byte[] salida = new byte[aes.IV.Length + cifrado.Length];
                    Buffer.BlockCopy(aes.IV, 0, salida, 0, aes.IV.Length);
                    Buffer.BlockCopy(cifrado, 0, salida, aes.IV.Length, cifrado.Length);
                    // Base64 can contain '+', '/' and '='. EscapeDataString percent-encodes them
                    // so the result can sit inside a query string.
                    return Uri.EscapeDataString(Convert.ToBase64String(salida));
                }
            }
        }

        /// <summary>Envía un correo HTML por el SMTP de la configuración (system.net/mailSettings).</summary>
        public bool EnviarMail(string strDestinatario, string strAsunto, string strCuerpo, string strRemitente)
        {
            try
            {
                using (MailMessage mensaje = new MailMessage())
                using (SmtpClient smtp = new SmtpClient())
                {
                    // Without a sender address, From is left unset here.
                    if (!string.IsNullOrWhiteSpace(strRemitente)) mensaje.From = new MailAddress(strRemitente);
                    // To.Add parses the address text. An empty or malformed recipient throws and
                    // ends in the catch below, which returns false.
                    mensaje.To.Add(strDestinatario);
                    mensaje.Subject = strAsunto;
                    mensaje.Body = strCuerpo;
                    mensaje.IsBodyHtml = true;
                    smtp.Send(mensaje);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Every failure, from address parsing to the SMTP send, is logged and reported
                // only as false; the caller never gets an exception.
                LogBradavel.Escribir("ERROR", "EnviarMail a " + strDestinatario + ": " + ex.Message);
                return false;
            }
        }

        #endregion

        #region PIN del software POS

        /// <summary>El PIN de ParametrosSistema; null con el motivo en <paramref name="strMensajeError"/>.</summary>
        public static string ObtenerPinSoftwarePOSE(DataTable dtParametros, out string strMensajeError)
        {
            strMensajeError = null;
            // Only the first row is read. A null table, a table without the column, a table with
            // no rows and a blank value all end with an empty string and the message below.
            string strPin = dtParametros != null && dtParametros.Columns.Contains("PinSoftwarePOSE") && dtParametros.Rows.Count > 0
                ? dtParametros.Rows[0]["PinSoftwarePOSE"].ToString().Trim() : "";
            if (strPin.Length > 0) return strPin;
            strMensajeError = "Falta configurar el PIN del software de documento equivalente POS en Parámetros del Sistema.\n\nUn administrador debe registrarlo allí (Ctrl+Y) antes de enviar documentos POS electrónicos a la DIAN.";
            return null;
        }

        public static string ConsultarPinSoftwarePOSE(out string strMensajeError)
        {
            // Queries the parameters again on each call instead of taking a table, then applies
            // the same checks as ObtenerPinSoftwarePOSE.
            ParametrosSistema objParametros = new ParametrosSistema();
            objParametros.ConsultarParametrosSistema();
            return ObtenerPinSoftwarePOSE(objParametros.DT, out strMensajeError);
        }

        #endregion

        #region Envío de documentos a SOENAC

        /// <summary>
        /// POST del documento a SOENAC. Una respuesta HTTP de error vuelve como respuesta no válida
        /// con su código, cuerpo y clase de falla; una falla sin respuesta también, salvo con
        /// <paramref name="blnLanzarFallaDeRed"/>. Una aceptación cuyo número o fecha no son los de
        /// este documento se devuelve como no válida (Desfase).
        /// </summary>
        public static RespuestaSoenacModel EnviarInformacionSoenac(string strUrl, string strJson, string strTokenSoenac,
            string strPrefijo, string strNumero, DateTime datFechaDocumento,
            bool blnVerificarNumero, bool blnVerificarFecha, bool blnLanzarFallaDeRed)
        {
            // Filled by whichever branch reads a response: the success path, or the error body in
            // the catch.
            string strCuerpo = null;
            int intCodigoHttp = 0;
            try
            {
                // A new request is built on each call, and nothing here repeats the send.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strUrl);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + strTokenSoenac;
                // Redirects are not followed, so the POST and its bearer token go only to the
                // address given.
                request.AllowAutoRedirect = false;
                // 180000 ms is three minutes. It applies both to getting the response and to each
                // read or write on the stream.
                request.Timeout = 180000;
                request.ReadWriteTimeout = 180000;
                byte[] datos = Encoding.UTF8.GetBytes(strJson);
                // ContentLength is the UTF-8 byte count, not the string length: JSON with accented
                // text has more bytes than characters.
                request.ContentLength = datos.Length;
                using (Stream cuerpo = request.GetRequestStream()) cuerpo.Write(datos, 0, datos.Length);
                using (HttpWebResponse respuesta = (HttpWebResponse)request.GetResponse())
                using (StreamReader lector = new StreamReader(respuesta.GetResponseStream(), Encoding.UTF8))
                {
                    // Reached only for a status the framework does not treat as an error; 4xx and
                    // 5xx answers arrive through the catch as a ProtocolError WebException.
                    intCodigoHttp = (int)respuesta.StatusCode;
                    strCuerpo = lector.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                HttpWebResponse respuesta = ex.Response as HttpWebResponse;
                // No HTTP response means the failure happened at network level, such as a timeout
                // or a refused connection. ex.Status tells which, and ClasificarEstadoWeb maps it
                // to a failure class.
                if (respuesta == null)
                {
                    LogBradavel.Escribir("WARN", "EnviarInformacionSoenac " + strPrefijo + strNumero + ": sin respuesta (" + ex.Status + "): " + ex.Message);
                    // With blnLanzarFallaDeRed the original WebException goes up unchanged.
                    // Otherwise the caller gets an invalid answer that it can store like any
                    // other.
                    if (blnLanzarFallaDeRed) throw;
                    return new RespuestaSoenacModel
                    {
                        is_valid = false,
                        EstadoWebException = ex.Status.ToString(),
                        ClaseFalla = ClasesFallaEnvio.ClasificarEstadoWeb(ex.Status),
                        errors_messages = new List<object> { ex.Message }
                    };
                }
                // Every HTTP error response is handed to PausaSolicitudesProveedor.Capturar before
                // its stream is read and the response disposed.
                PausaSolicitudesProveedorCapturar(ex);
                // Disposing the error response releases its connection once the body has been
                // read.
                using (respuesta)
                using (StreamReader lector = new StreamReader(respuesta.GetResponseStream(), Encoding.UTF8))
                {
                    intCodigoHttp = (int)respuesta.StatusCode;
                    strCuerpo = lector.ReadToEnd();
                }
                // Only the first 300 characters go to the log; the full body stays in
                // CuerpoRespuesta.
                LogBradavel.Escribir("WARN", "EnviarInformacionSoenac " + strPrefijo + strNumero + ": HTTP " + intCodigoHttp + ": " + Recortar(strCuerpo, 300));
                // An error body that is a JSON object keeps provider fields such as status_code
                // and status_description. Any other body gives an empty model.
                RespuestaSoenacModel objError = LeerRespuesta(strCuerpo) ?? new RespuestaSoenacModel();
                objError.is_valid = false;
                // The whole body goes as one error line, so a validation body ("message" and
                // "errors") is read by SoenacErrorHelper.
                if (objError.errors_messages == null || objError.errors_messages.Count == 0)
                    objError.errors_messages = new List<object> { strCuerpo };
                objError.ClaseFalla = ClasesFallaEnvio.ClasificarHttp(intCodigoHttp);
                return ConCuerpo(objError, intCodigoHttp, strCuerpo);
            }

            // A success body that is not a JSON object becomes an invalid answer of class
            // RespuestaIlegible, which still carries the code and the raw body.
            RespuestaSoenacModel objRespuesta = LeerRespuesta(strCuerpo);
            if (objRespuesta == null)
                return ConCuerpo(new RespuestaSoenacModel { is_valid = false, ClaseFalla = ClaseFallaEnvio.RespuestaIlegible }, intCodigoHttp, strCuerpo);
            // ConCuerpo changes this same instance, so its return value is not needed here.
            ConCuerpo(objRespuesta, intCodigoHttp, strCuerpo);
            if (objRespuesta.is_valid == true)
            {
                // Example: prefix "NC" and number "15" expect "NC15". An acceptance numbered "nc15
                // " passes after trimming and a case-insensitive comparison. "NC14" is marked
                // invalid with class Desfase.
                bool blnOtroNumero = blnVerificarNumero && !string.Equals((objRespuesta.number ?? "").Trim(),
                    ((strPrefijo ?? "") + (strNumero ?? "")).Trim(), StringComparison.OrdinalIgnoreCase);
                // The date check is skipped when the answer carries no issue_date. Only the day is
                // compared, not the time.
                bool blnOtraFecha = blnVerificarFecha && objRespuesta.issue_date.HasValue && objRespuesta.issue_date.Value.Date != datFechaDocumento.Date;
                if (blnOtroNumero || blnOtraFecha)
                {
                    LogBradavel.Escribir("ERROR", "EnviarInformacionSoenac " + strPrefijo + strNumero + ": la aceptación trae el número '" +
                        objRespuesta.number + "' y la fecha " + objRespuesta.issue_date + ", que no son los del documento enviado.");
                    // The acceptance is still returned with all its fields, only downgraded, so
                    // the caller stores what the provider actually sent.
                    objRespuesta.is_valid = false;
                    objRespuesta.ClaseFalla = ClaseFallaEnvio.Desfase;
                }
            }
            return objRespuesta;
        }

        private static void PausaSolicitudesProveedorCapturar(WebException ex)
        {
            FacturacionWindows.Services.PausaSolicitudesProveedor.Capturar(ex);
        }

        private static RespuestaSoenacModel LeerRespuesta(string strCuerpo)
        {
            try
            {
                // A null body becomes an empty string, which JToken.Parse rejects with a
                // JsonException that is caught below. Valid JSON that is an array or a plain value
                // is not a JObject, so it also yields null.
                JObject objeto = JToken.Parse(strCuerpo ?? "") as JObject;
                return objeto == null ? null : objeto.ToObject<RespuestaSoenacModel>();
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Changes and returns the same model, so it can be used both as an expression and as a
        /// statement.
        /// </summary>
        private static RespuestaSoenacModel ConCuerpo(RespuestaSoenacModel objRespuesta, int intCodigoHttp, string strCuerpo)
        {
            objRespuesta.CodigoHttp = intCodigoHttp;
            objRespuesta.CuerpoRespuesta = strCuerpo;
            objRespuesta.Cuerpo300 = Recortar(strCuerpo, 300);
            return objRespuesta;
        }

        private static string Recortar(string strTexto, int intLargo)
        {
            // Null stays null. A 500-character body becomes its first 300 characters, and a body
            // of 300 characters or fewer is returned as it is.
            return strTexto == null || strTexto.Length <= intLargo ? strTexto : strTexto.Substring(0, intLargo);
        }

        /// <summary>
        /// La entrada de /logs del documento: la aceptada si la hay, si no la última; null si el
        /// proveedor no tiene nada de ese número.
        /// </summary>
        public static RespuestaSoenacModel ConsultarNumeroDTEEnSoenac(string strPrefijo, string strNumero)
        {
            ConsultaLogsSoenac.RespuestaLogsCruda objLogs = ConsultaLogsSoenac.ConsultarLogsCrudo(strPrefijo, strNumero);
            if (objLogs.Entradas == null || objLogs.Entradas.Count == 0) return null;
            // When several entries exist, the first one marked is_valid true wins. Otherwise the
            // last entry is taken: two rejections and no acceptance give the second rejection.
            // Null entries are skipped only in the search for the accepted one.
            return objLogs.Entradas.Find(e => e != null && e.is_valid == true) ?? objLogs.Entradas[objLogs.Entradas.Count - 1];
        }

        /// <summary>Abre el PDF de la factura electrónica con el visor de PDF del equipo.</summary>
        public static void AbrirPdfElectronicaSoenac(int intIdFactura, bool blnVentaGuardada)
        {
            FacturasVenta objFactura = new FacturasVenta();
            objFactura.Id = intIdFactura;
            objFactura.ConsultarFacturasVenta();
            // With no row, the PDF text is empty and the method ends at the missing-PDF message.
            string strPdf = objFactura.DT.Rows.Count == 0 ? "" : objFactura.DT.Rows[0]["pdf_base64_bytes"].ToString();
            // Without the provider's PDF, the one kept with the invoice after acceptance is used.
            if (string.IsNullOrWhiteSpace(strPdf) && objFactura.DT.Rows.Count > 0 && objFactura.DT.Columns.Contains("PDFBase64FE"))
                strPdf = objFactura.DT.Rows[0]["PDFBase64FE"].ToString();
            if (string.IsNullOrWhiteSpace(strPdf))
            {
                string strMensaje = "La factura no tiene el PDF de la factura electrónica. Verifique que haya sido aceptada por la DIAN.";
                // A saved sale reports through the print dialog; a search shows the message here.
                if (blnVentaGuardada) throw new InvalidOperationException(strMensaje);
                MessageBox.Show(strMensaje, "Factura Electrónica", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The file name joins the trimmed invoice number and the id, so the same invoice
            // reuses and overwrites the same temporary file on every call.
            string strRuta = Path.Combine(Path.GetTempPath(), "FE_" + objFactura.DT.Rows[0]["Numero"].ToString().Trim() + "_" + intIdFactura + ".pdf");
            // FromBase64String throws on text that is not Base64, and that happens before the
            // viewer is started.
            File.WriteAllBytes(strRuta, Convert.FromBase64String(strPdf));
            // Starting a file path relies on the program the machine associates with .pdf files.
            Process.Start(strRuta);
        }

        #endregion

        #region Correo al cliente

        /// <summary>La petición de /mail/send: un destinatario por correo y el PDF.</summary>
        public static EnvioEmail_Model PrepararMensajeCorreoFactura(List<string> lstCorreos, string strPdfBase64, string strIdentificadorEmpresa)
        {
            // Adds one "to" entry per address, each trimmed. A null list throws, and an empty list
            // gives no recipients.
            EnvioEmail_Model objModelo = new EnvioEmail_Model { to = new List<object>() };
            foreach (string strCorreo in lstCorreos)
                objModelo.to.Add(new to_Model_X { email = strCorreo.Trim() });
            // A blank PDF is sent as null rather than as an empty string.
            objModelo.pdf_base64_bytes = string.IsNullOrWhiteSpace(strPdfBase64) ? null : strPdfBase64;
            return objModelo;
        }

        /// <summary>
        /// Correo de la factura al cliente con la sesión de la pantalla (base, empresa e
        /// identificador actuales).
        /// </summary>
        public static ResultadoCorreoCliente EnviarCorreoFacturaAlCliente(Form owner, string strMensaje, string strEmail,
            string strUuid, string strPdfBase64, string strTokenSoenac, int intTimeoutSegundos, bool blnClientePedidoEmail,
            string strReferencia, string strEnlacePortal = null)
        {
            // Uses the connection string and company of the current session, with no cancellation
            // and the default WebRequest factory. A missing IdEmpresa becomes 0 for the wait
            // context.
            return EnviarCorreoFacturaEnContexto(owner, strMensaje, strEmail, strUuid, strPdfBase64, strTokenSoenac,
                intTimeoutSegundos, blnClientePedidoEmail, strReferencia, strEnlacePortal,
                FacturacionWindows.Infrastructure.Configuration.AppConfig.GetConnectionString(),
                VariablesGlobales.IdEmpresa ?? 0, VariablesGlobales.IdentificadorEmpresa, CancellationToken.None, null);
        }

        /// <summary>
        /// Envía la factura <paramref name="strUuid"/> al correo del cliente por /mail/send. Nunca
        /// lanza por el correo: la falla vuelve en el resultado. Sin correo válido el envío se
        /// omite, salvo que el cliente lo haya pedido (entonces es una falla).
        /// Con <paramref name="owner"/> (desde su hilo) la espera se muestra con barra de progreso.
        /// </summary>
        public static ResultadoCorreoCliente EnviarCorreoFacturaEnContexto(Form owner, string strMensaje, string strEmail,
            string strUuid, string strPdfBase64, string strTokenSoenac, int intTimeoutSegundos, bool blnClientePedidoEmail,
            string strReferencia, string strEnlacePortal, string strConexion, int intEmpresa, string strIdentificadorEmpresa,
            CancellationToken ct, Func<string, WebRequest> fabrica)
        {
            string strCorreo = (strEmail ?? "").Trim();
            ResultadoCorreoCliente objResultado = new ResultadoCorreoCliente { Email = strCorreo };
            // An invalid address counts as a failure only when the customer asked for mail. In
            // that case it is reported as FallaLocal with the address quoted. Either way, no
            // request is built.
            if (!ValidacionEmail(strCorreo))
            {
                if (!blnClientePedidoEmail) { objResultado.Omitido = true; return objResultado; }
                objResultado.Categoria = CategoriaFallaServidor.FallaLocal;
                objResultado.DetalleTecnico = "El cliente no tiene un correo electrónico válido: '" + strCorreo + "'.";
                return objResultado;
            }

            EnvioEmail_Model objModelo = PrepararMensajeCorreoFactura(new List<string> { strCorreo }, strPdfBase64, strIdentificadorEmpresa);
            // The portal link is set only when it is not blank.
            if (!string.IsNullOrWhiteSpace(strEnlacePortal)) objModelo.page_link = strEnlacePortal;
            // The body is serialized once, so every attempt inside TransporteCorreoSoenac sends
            // the same bytes.
            byte[] datos = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(objModelo));
            string strUrl = UrlSoenac + "mail/send/" + strUuid;
            Stopwatch reloj = Stopwatch.StartNew();
            try
            {
                // The timeout is given in seconds and converted: 30 becomes 30000 ms, applied to
                // each attempt. With reintentar true, a no-response or 5xx failure is repeated
                // once after a pause of up to 2 seconds. A slow provider can therefore take about
                // two timeouts plus the pause.
                Func<string> envio = () => TransporteCorreoSoenac.Enviar(strUrl, strTokenSoenac, datos, intTimeoutSegundos * 1000,
                    true, ct, strConexion, intEmpresa, fabrica, null);
                // The progress window needs the screen thread; a send from a worker goes without it.
                if (owner != null && !owner.InvokeRequired)
                    Progreso.EsperaConProgreso.Ejecutar(owner, "Enviar correo", strMensaje ?? "Enviando el correo al cliente.", intTimeoutSegundos, reporter => envio());
                else
                    envio();
                // Reached only when Enviar returned a body; the body itself is not inspected.
                objResultado.Enviado = true;
                LogBradavel.Escribir("INFO", "Correo de " + strReferencia + " enviado a " + strCorreo + " (" + reloj.ElapsedMilliseconds + " ms).");
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                // Only a cancellation requested through ct leaves the method as an exception. An
                // OperationCanceledException from anywhere else falls to the general catch and
                // becomes a failure result.
                throw;
            }
            catch (Exception ex)
            {
                // The value starts at 429 because a CorreoSoenacEnEsperaException never reaches
                // the classifier, so a wait still in force is reported as NoDisponible with code
                // 429. For every other exception, CategoriaDeExcepcionDeRed overwrites the code.
                int intCodigoHttp = 429;
                objResultado.Categoria = ex is CorreoSoenacEnEsperaException ? CategoriaFallaServidor.NoDisponible
                    : ClasesFallaEnvio.CategoriaDeExcepcionDeRed(ex, out intCodigoHttp);
                objResultado.CodigoHttp = intCodigoHttp;
                // For a WebException, DetalleReintentos appends the attempt count and any
                // requested wait to the text.
                string strDetalle = "Excepción: " + ex.GetType().Name + ": " + ex.Message
                    + (ex is WebException ? TransporteCorreoSoenac.DetalleReintentos((WebException)ex) : "");
                // The token is replaced by *** in the detail, so it does not reach the log or the
                // screen through an exception message.
                objResultado.DetalleTecnico = string.IsNullOrEmpty(strTokenSoenac) ? strDetalle : strDetalle.Replace(strTokenSoenac, "***");
                LogBradavel.Escribir("WARN", "Correo de " + strReferencia + " a " + strCorreo + " no enviado: " + objResultado.DetalleTecnico);
            }
            // Elapsed time is recorded for both sent and failed outcomes. The early returns for an
            // invalid address leave it unassigned.
            objResultado.Milisegundos = reloj.ElapsedMilliseconds;
            return objResultado;
        }

        #endregion

        #region Notas crédito

        /// <summary>
        /// Keeps a signature without a result: the state and the provider's text are discarded, but
        /// exceptions from the send or the mail still reach the caller.
        /// </summary>
        public static void EnviarNotaCreditoElectronicaSoenac(int intIdFactura, int intIdNotaCredito, int intConceptoCorreccion, bool blnAnulacionF9)
        {
            string strRespuesta;
            EnviarNotaCreditoElectronicaSoenacConEstado(intIdFactura, intIdNotaCredito, intConceptoCorreccion, blnAnulacionF9, out strRespuesta);
        }

        /// <summary>
        /// Same as the method above, for the POS document: the state and response text are dropped,
        /// and exceptions still propagate.
        /// </summary>
        public static void EnviarNotaCreditoPOSElectronicoSoenac(int intIdFactura, int intIdNotaCredito, int intConceptoCorreccion, bool blnAnulacionF9)
        {
            string strRespuesta;
            EnviarNotaCreditoPOSElectronicoSoenacConEstado(intIdFactura, intIdNotaCredito, intConceptoCorreccion, blnAnulacionF9, out strRespuesta);
        }

        public static ResultadoEnvioNotaCredito EnviarNotaCreditoElectronicaSoenacConEstado(int intIdFactura, int intIdNotaCredito,
            int intConceptoCorreccion, bool blnAnulacionF9, out string strRespuestaDian)
        {
            // Non-POS path: posts to "credit-note" and asks for no PIN.
            return EnviarNotaCredito(intIdFactura, intIdNotaCredito, intConceptoCorreccion, blnAnulacionF9, false, out strRespuestaDian);
        }

        public static ResultadoEnvioNotaCredito EnviarNotaCreditoPOSElectronicoSoenacConEstado(int intIdFactura, int intIdNotaCredito,
            int intConceptoCorreccion, bool blnAnulacionF9, out string strRespuestaDian)
        {
            // POS path: posts to "pos/credit-note" and requires the software PIN before anything
            // is built.
            return EnviarNotaCredito(intIdFactura, intIdNotaCredito, intConceptoCorreccion, blnAnulacionF9, true, out strRespuestaDian);
        }

        /// <summary>
        /// Arma la Nota Crédito sobre el JSON con que se envió la factura (cliente, formas de pago,
        /// sucursal), la envía, guarda la respuesta y, aceptada, la manda al correo del cliente.
        /// Si la DIAN no la confirma ni la tiene en proceso, se borra de Bradavel con su reembolso
        /// (la factura vuelve a estar activa), se avisa al usuario y el resultado es Rechazada.
        /// Una falla del correo sale como excepción con la nota ya aceptada y guardada.
        /// </summary>
        private static ResultadoEnvioNotaCredito EnviarNotaCredito(int intIdFactura, int intIdNotaCredito, int intConceptoCorreccion,
            bool blnAnulacionF9, bool blnPos, out string strRespuestaDian)
        {
            ParametrosSistema objParametros = new ParametrosSistema();
            objParametros.ConsultarParametrosSistema();
            // Every Rows[0] in this method assumes its query returned a row; an empty result
            // throws before any request is made.
            string strToken = objParametros.DT.Rows[0]["TokenSoenac"].ToString();

            FacturasVenta objFactura = new FacturasVenta();
            objFactura.Id = intIdFactura;
            objFactura.ConsultarFacturasVenta();
            DataRow filaFactura = objFactura.DT.Rows[0];

            NotasCredito objNota = new NotasCredito();
            objNota.Id = intIdNotaCredito;
            objNota.ConsultarNotasCredito();
            DataRow filaNota = objNota.DT.Rows[0];

            NotasCreditoDetalle objDetalleNota = new NotasCreditoDetalle();
            objDetalleNota.IdNotaCredito = intIdNotaCredito;
            objDetalleNota.ConsultarNotasCreditoDetalle();

            FacturasVentaDetalle objDetalleFactura = new FacturasVentaDetalle();
            objDetalleFactura.IdFacturaVenta = intIdFactura;
            objDetalleFactura.ConsultarFacturasVentaDetalle();

            string strPin = null;
            // The PIN is checked before the JSON is built. A missing PIN stops a POS note with its
            // configuration message, and nothing is sent or saved.
            if (blnPos)
            {
                string strErrorPin;
                strPin = ObtenerPinSoftwarePOSE(objParametros.DT, out strErrorPin);
                if (strPin == null) throw new InvalidOperationException(strErrorPin);
            }

            // A missing column and a blank value both fall back to "NC". The same prefix goes into
            // the resolution and into the number check.
            string strPrefijo = objParametros.DT.Columns.Contains("PrefijoNC") && !string.IsNullOrWhiteSpace(objParametros.DT.Rows[0]["PrefijoNC"].ToString())
                ? objParametros.DT.Rows[0]["PrefijoNC"].ToString().Trim() : "NC";
            string strNumero = filaNota["Numero"].ToString().Trim();
            // A note without a date uses the current time. ArmarJsonNotaCredito reads the date
            // with the same rule for the JSON.
            DateTime datFecha = filaNota["Fecha"] == DBNull.Value ? DateTime.Now : Convert.ToDateTime(filaNota["Fecha"]);
            string strJson = ArmarJsonNotaCredito(filaFactura, filaNota, objDetalleNota.DT, objDetalleFactura.DT, intConceptoCorreccion,
                strPrefijo, objParametros.DT.Rows[0], blnPos, strPin);

            // The answer's number is checked against prefix plus number, but its date is not. A
            // network failure comes back as an invalid answer rather than an exception, so every
            // outcome reaches the save below.
            RespuestaSoenacModel objRespuesta = EnviarInformacionSoenac(UrlSoenac + (blnPos ? "pos/credit-note" : "credit-note"),
                strJson, strToken, strPrefijo, strNumero, datFecha, true, false, false);
            // The raw body is preferred. Without one, as when there was no HTTP response, the
            // error lines are joined one per line.
            strRespuestaDian = objRespuesta.CuerpoRespuesta ?? string.Join(Environment.NewLine, objRespuesta.errors_messages ?? new List<object>());
            // Saved before the branch on the result, so the answer and the JSON are written
            // whatever follows.
            GuardarRespuestaNotaCredito(intIdNotaCredito, objRespuesta, strJson);

            string strNumeroNota = strPrefijo + strNumero;
            if (objRespuesta.is_valid == true)
            {
                // A failing mail throws out of here after the acceptance has been saved; in that
                // case Aceptada is not returned.
                EnviarCorreoNotaCredito(filaFactura, objRespuesta, strToken);
                return ResultadoEnvioNotaCredito.Aceptada;
            }
            if (FirmaRespuestaSoenac.EsEnProceso(objRespuesta))
            {
                // Only the F9 annulment shows this warning; other callers receive EnProceso and
                // decide for themselves. The note is not deleted in this branch.
                if (blnAnulacionF9)
                    FrmMensaje.Mostrar(null, MensajeConfig.Crear().ConTitulo(TextosConfirmacionNumero.TITULO_NC_SIN_CONFIRMAR)
                        .ConMensaje(TextosConfirmacionNumero.NotaCreditoEnProceso(strNumeroNota, null))
                        .ConTipo(TipoMensaje.Advertencia).ConDetalleTecnico(strRespuestaDian));
                return ResultadoEnvioNotaCredito.EnProceso;
            }

            CausaBorradoNotaCredito enuCausa = ClasesFallaEnvio.ClasificarBorradoNotaCredito(objRespuesta);
            string strCausa;
            // && binds tighter than ||, so the provider's validation text is used for a Rechazo,
            // or for NoLlego with HTTP 422. Other causes get a text built from the failure class
            // and the code.
            if (enuCausa == CausaBorradoNotaCredito.Rechazo || enuCausa == CausaBorradoNotaCredito.NoLlego && objRespuesta.CodigoHttp == 422)
                strCausa = SoenacErrorHelper.ProcesarError(ErroresTexto(objRespuesta), objRespuesta.status_code, objRespuesta.status_description,
                    strNumeroNota, "", "", "Cliente").MensajeUsuario;
            else if (enuCausa == CausaBorradoNotaCredito.SinConfirmar)
                strCausa = TextosConfirmacionNumero.CausaNotaCreditoSinConfirmar(strNumeroNota, FirmaRespuestaSoenac.DiceNumeroYaProcesado(objRespuesta));
            else
                strCausa = TextosConfirmacionNumero.DescribirFalla(ClasesFallaEnvio.ClasificarRespuesta(objRespuesta, strNumeroNota), objRespuesta.CodigoHttp);

            // The deletion runs only after acceptance and in-process have both been ruled out
            // above.
            NotaCreditoRollbackResult objBorrado = new FacturacionWindows.Services.NotaCreditoService().EliminarNotaCreditoRechazada(intIdNotaCredito, intIdFactura);
            if (!objBorrado.Success)
            {
                // When deletion fails, the note stays in the database unconfirmed. The user gets
                // an error with the technical detail already expanded, and the result is still
                // Rechazada.
                LogBradavel.Escribir("ERROR", "Nota crédito " + strNumeroNota + " no confirmada y no borrada: " + objBorrado.Message);
                FrmMensaje.Mostrar(null, MensajeConfig.Crear().ConTitulo(TextosConfirmacionNumero.TituloNotaCreditoEliminada(enuCausa))
                    .ConMensaje("La Nota Crédito No. " + strNumeroNota + " no quedó confirmada en la DIAN y no se pudo eliminar de Bradavel.\n\n" +
                                strCausa + "\n\nEnvíe una foto de este mensaje a soporte.")
                    .ComoError().ConDetalleTecnico(objBorrado.Message + Environment.NewLine + strRespuestaDian).MostrandoDetalleTecnico());
                return ResultadoEnvioNotaCredito.Rechazada;
            }
            // Code 0 means no HTTP status was recorded. The flag is passed on so the message can
            // tell a connection failure apart from an answer.
            bool blnSinConexion = objRespuesta.CodigoHttp == 0;
            FrmMensaje.Mostrar(null, MensajeConfig.Crear().ConTitulo(TextosConfirmacionNumero.TituloNotaCreditoEliminada(enuCausa))
                .ConMensaje(TextosConfirmacionNumero.NotaCreditoEliminada(enuCausa, strNumeroNota, strCausa,
                    objBorrado.CantidadComprobantesEgreso, blnAnulacionF9, blnSinConexion, enuCausa == CausaBorradoNotaCredito.Rechazo))
                .ComoError().ConDetalleTecnico(strRespuestaDian));
            return ResultadoEnvioNotaCredito.Rechazada;
        }

        private static List<string> ErroresTexto(RespuestaSoenacModel objRespuesta)
        {
            // Null entries are skipped and other objects are turned into text with ToString; an
            // answer without errors gives an empty list.
            List<string> lstErrores = new List<string>();
            if (objRespuesta.errors_messages != null)
                foreach (object objError in objRespuesta.errors_messages)
                    if (objError != null) lstErrores.Add(objError.ToString());
            return lstErrores;
        }

        /// <summary>
        /// JSON de la Nota Crédito. Cada línea de la nota trae su valor con impuestos; la base sale
        /// con las tasas de la línea de la factura que devuelve (una línea sin factura va sin IVA).
        /// </summary>
        internal static string ArmarJsonNotaCredito(DataRow filaFactura, DataRow filaNota, DataTable dtDetalleNota, DataTable dtDetalleFactura,
            int intConceptoCorreccion, string strPrefijo, DataRow filaParametros, bool blnPos, string strPin)
        {
            // The invoice must already have its sent JSON stored; a missing or invalid value
            // throws here. Customer, payment forms and branch office are copied from it, so the
            // note names the same buyer the provider received.
            JObject objFacturaEnviada = JObject.Parse(filaFactura["JsonSoenac"].ToString());
            DateTime datFecha = filaNota["Fecha"] == DBNull.Value ? DateTime.Now : Convert.ToDateTime(filaNota["Fecha"]);

            List<object> lstLineas = new List<object>();
            decimal decTotalBase = 0, decTotalImpuestos = 0;
            foreach (DataRow filaNotaDetalle in dtDetalleNota.Rows)
            {
                DataRow filaOrigen = null;
                // The loop runs to the end, so the last matching invoice line wins. A note line
                // without IdFacturasVentaDetalle keeps filaOrigen null.
                if (filaNotaDetalle["IdFacturasVentaDetalle"] != DBNull.Value)
                    foreach (DataRow filaFacturaDetalle in dtDetalleFactura.Rows)
                        if (Convert.ToInt32(filaFacturaDetalle["Id"]) == Convert.ToInt32(filaNotaDetalle["IdFacturasVentaDetalle"])) filaOrigen = filaFacturaDetalle;
                decimal decValor = Convert.ToDecimal(filaNotaDetalle["Valor"]);
                // Rates are rounded to two decimals before use. A line without an invoice line
                // gets zero rates, so its whole value becomes the base.
                decimal decPorIva = filaOrigen == null ? 0 : Decimal.Round(Convert.ToDecimal(filaOrigen["PorIva"]), 2);
                decimal decPorConsumo = filaOrigen == null ? 0 : Decimal.Round(Convert.ToDecimal(filaOrigen["PorImpuestoConsumo"]), 2);
                decimal decPorSaludable = filaOrigen == null ? 0 : Decimal.Round(Convert.ToDecimal(filaOrigen["PorcentajeImpuestoSaludable"]), 2);
                // Quantity 1 is passed because the note line's Valor is already the line total.
                decimal decBase = Decimal.Round(CalcularValorBruto(1, decValor, decPorIva, decPorConsumo, decPorSaludable), 2);
                // Worked example: Valor 129 with 19% IVA and a 10% healthy-food tax gives base 129
                // / 1.29 = 100 and impuesto 29. The healthy part is 10, and the IVA entry takes 29
                // - 10 = 19, so the line adds up to 129. Only the base and the healthy part are
                // rounded, so any leftover cent lands in the IVA or consumption entry.
                decimal decImpuesto = decValor - decBase;
                // The healthy-food tax goes in its own entry (22); IVA or consumption (never both,
                // as on the invoice) takes the rest, so the line adds up to its value.
                decimal decImpSaludable = Decimal.Round(decBase * decPorSaludable / 100, 2);
                // Any nonzero consumption rate selects tax id 4 with the consumption percent.
                // Otherwise tax id 1 is used with the IVA percent, including 0% for lines without
                // an invoice line.
                bool blnConsumo = decPorConsumo != 0;
                List<object> lstImpuestos = new List<object>
                {
                    new tax_totals_Model_X
                    {
                        // percent is sent as a whole number: Convert.ToInt32 on a decimal rounds
                        // to the nearest integer, with halves going to the even one, so 19.00
                        // gives 19.
                        tax_id = blnConsumo ? 4 : 1, tax_amount = decImpuesto - decImpSaludable, taxable_amount = decBase,
                        percent = Convert.ToInt32(blnConsumo ? decPorConsumo : decPorIva)
                    }
                };
                // The healthy-food entry is added only for a nonzero rate, and it uses the same
                // taxable base as the main entry.
                if (decPorSaludable != 0)
                    lstImpuestos.Add(new tax_totals_Model_X { tax_id = 22, tax_amount = decImpSaludable, taxable_amount = decBase, percent = Convert.ToInt32(decPorSaludable) });
                // A note line with an invoice line takes its description from the Producto or
                // Servicio column, according to IdTipoItem. A line without one uses the note's
                // Concepto.
                string strDescripcion = filaOrigen == null ? filaNotaDetalle["Concepto"].ToString()
                    : filaOrigen[filaOrigen["IdTipoItem"].ToString() == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString() ? "Producto" : "Servicio"].ToString();
                // Blank notes and descriptions are sent as "." so that no text field is empty.
                // Every line goes as quantity 1 with a price equal to its base, so
                // line_extension_amount and price_amount always match.
                lstLineas.Add(new credit_note_lines_Model_X
                {
                    notes = new List<object> { new notes_Model_X { text = string.IsNullOrWhiteSpace(filaNotaDetalle["Concepto"].ToString()) ? "." : filaNotaDetalle["Concepto"].ToString() } },
                    unit_measure_id = 70,
                    invoiced_quantity = 1,
                    line_extension_amount = decBase,
                    allowance_charges = new List<object>(),
                    tax_totals = lstImpuestos,
                    description = string.IsNullOrWhiteSpace(strDescripcion) ? "." : strDescripcion,
                    code = filaOrigen == null ? "NC" : filaOrigen["CodigoProductoServicio"].ToString(),
                    price_amount = decBase,
                    base_quantity = 1
                });
                // The totals add up line by line, so the inclusive and payable amounts equal the
                // sum of the note lines' Valor. Two lines of 119 at 19% give base 200, taxes 38
                // and a payable amount of 238.
                decTotalBase += decBase;
                decTotalImpuestos += decImpuesto;
            }

            // number must parse as an integer after trimming: "015" sends 15, and text with
            // non-digits throws a FormatException. The resolution starts at NotasCreditoInicial
            // when it is set, otherwise at 1. The POS environment also carries IdSoftwarePOSE and
            // the PIN checked by the caller.
            JObject objNota = new JObject
            {
                ["discrepancy_response"] = JObject.FromObject(new discrepancy_response_Model { correction_concept_id = intConceptoCorreccion }),
                ["billing_reference"] = JObject.FromObject(new billing_reference_Model
                {
                    number = filaFactura["Numero"].ToString(),
                    uuid = filaFactura["uuid"].ToString(),
                    issue_date = Convert.ToDateTime(filaFactura["issue_date"]).ToString("yyyy-MM-dd")
                }),
                ["number"] = Convert.ToInt32(filaNota["Numero"].ToString().Trim()),
                ["resolution"] = JObject.FromObject(new resolution_Model
                {
                    prefix = strPrefijo,
                    from = filaParametros.Table.Columns.Contains("NotasCreditoInicial") && filaParametros["NotasCreditoInicial"] != DBNull.Value
                        ? Convert.ToInt32(filaParametros["NotasCreditoInicial"]) : 1,
                    to = 99999999
                }),
                ["environment"] = blnPos
                    ? JObject.FromObject(new environmentCompletaModel { type_environment_id = 1, id = filaParametros["IdSoftwarePOSE"].ToString(), pin = strPin })
                    : JObject.FromObject(new environment_Model { type_environment_id = 1 }),
                ["sync"] = true,
                ["notes"] = new JArray(new JObject { ["text"] = string.IsNullOrWhiteSpace(filaNota["Observaciones"].ToString()) ? "." : filaNota["Observaciones"].ToString() }),
                ["type_operation_id"] = 10,
                ["type_document_id"] = blnPos ? 26 : 4,
                ["date"] = datFecha.ToString("yyyy-MM-dd"),
                ["time"] = datFecha.ToString("HH:mm:ss"),
                ["customer"] = objFacturaEnviada["customer"],
                ["payment_forms"] = objFacturaEnviada["payment_forms"],
                ["legal_monetary_totals"] = JObject.FromObject(new legal_monetary_totals_Model
                {
                    line_extension_amount = decTotalBase,
                    tax_exclusive_amount = decTotalBase,
                    tax_inclusive_amount = decTotalBase + decTotalImpuestos,
                    payable_amount = decTotalBase + decTotalImpuestos
                }),
                ["credit_note_lines"] = JArray.FromObject(lstLineas)
            };
            // branch_office is copied only when the invoice JSON had one, so invoices without it
            // produce notes without it too.
            if (objFacturaEnviada["branch_office"] != null) objNota["branch_office"] = objFacturaEnviada["branch_office"];
            // Formatting.None produces single-line JSON with no indentation.
            return objNota.ToString(Formatting.None);
        }

        private static void GuardarRespuestaNotaCredito(int intIdNotaCredito, RespuestaSoenacModel objRespuesta, string strJson)
        {
            // Every field of the answer is copied whether or not the note was accepted, together
            // with the JSON that was sent and the raw body.
            NotasCredito objGuardar = new NotasCredito
            {
                Id = intIdNotaCredito, is_valid = objRespuesta.is_valid, is_restored = objRespuesta.is_restored,
                algorithm = objRespuesta.algorithm, @class = objRespuesta.@class, number = objRespuesta.number, uuid = objRespuesta.uuid,
                issue_date = objRespuesta.issue_date, expedition_date = objRespuesta.expedition_date, zip_key = objRespuesta.zip_key,
                status_code = objRespuesta.status_code, status_description = objRespuesta.status_description,
                status_message = objRespuesta.status_message, mail_sending_message = objRespuesta.mail_sending_message,
                xml_name = objRespuesta.xml_name, zip_name = objRespuesta.zip_name, signature = objRespuesta.signature,
                qr_code = objRespuesta.qr_code, qr_data = objRespuesta.qr_data, qr_link = objRespuesta.qr_link,
                pdf_download_link = objRespuesta.pdf_download_link, xml_base64_bytes = objRespuesta.xml_base64_bytes,
                application_response_base64_bytes = objRespuesta.application_response_base64_bytes,
                attached_document_base64_bytes = objRespuesta.attached_document_base64_bytes,
                pdf_base64_bytes = objRespuesta.pdf_base64_bytes, zip_base64_bytes = objRespuesta.zip_base64_bytes,
                type_environment_id = objRespuesta.type_environment_id, JsonSoenac = strJson,
                RespuestaSoenac = objRespuesta.CuerpoRespuesta, IdUsuarioModifico = VariablesGlobales.IdUsuario
            };
            // Only the first three error lines fit the three columns. Any further lines survive
            // only inside RespuestaSoenac, when there is a raw body.
            List<string> lstErrores = ErroresTexto(objRespuesta);
            if (lstErrores.Count > 0) objGuardar.errors_messages_1 = lstErrores[0];
            if (lstErrores.Count > 1) objGuardar.errors_messages_2 = lstErrores[1];
            if (lstErrores.Count > 2) objGuardar.errors_messages_3 = lstErrores[2];
            objGuardar.ModificarNotasCreditoRespuestaSoenac();
        }

        /// <summary>La nota aceptada va al correo del cliente de la factura (no al consumidor final).</summary>
        private static void EnviarCorreoNotaCredito(DataRow filaFactura, RespuestaSoenacModel objRespuesta, string strToken)
        {
            // The final consumer is never mailed. The customer id comes from the invoice row, not
            // from the note.
            if (Convert.ToInt32(filaFactura["IdCliente"]) == Convert.ToInt32(Enumeradores.Clientes.ConsumidorFinal)) return;
            Clientes objCliente = new Clientes();
            objCliente.Id = Convert.ToInt32(filaFactura["IdCliente"]);
            objCliente.ConsultarClientes();
            // Assumes the customer query returned a row. A blank or malformed address ends the
            // method quietly, with no error.
            string strEmail = objCliente.DT.Rows[0]["Email"].ToString().Trim();
            if (!ValidacionEmail(strEmail)) return;
            EnvioEmail_Model objModelo = PrepararMensajeCorreoFactura(new List<string> { strEmail }, objRespuesta.pdf_base64_bytes, VariablesGlobales.IdentificadorEmpresa);
            // Sends with 30000 ms per attempt, one retry and no cancellation. The session's
            // connection and company feed the wait context, so a wait still in force throws
            // CorreoSoenacEnEsperaException without calling the provider. Any exception goes up to
            // the caller of EnviarNotaCredito.
            TransporteCorreoSoenac.Enviar(UrlSoenac + "mail/send/" + objRespuesta.uuid, strToken,
                Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(objModelo)), 30000, true, CancellationToken.None,
                FacturacionWindows.Infrastructure.Configuration.AppConfig.GetConnectionString(), VariablesGlobales.IdEmpresa, null, null);
        }

        #endregion
    }
}
