/*
 * Collects recipient email addresses and resends an already-issued electronic invoice or POS
 * document to them by posting a JSON mail request to an HTTP endpoint. A caller must call
 * CargarDatosFactura before the user sends, because it sets the invoice id, the uuid and the
 * base64 PDF that btnEnviar_Click checks and sends; without that call the send stops at the id
 * check. Function keys caught in the form's KeyDown and Enter in the email box call the same
 * handlers as the buttons. Sending builds the mail model, reads a token from system parameters,
 * runs the transport inside a progress wait, and turns web failures into a warning text with the
 * token masked.
 */
using FacturacionWindows.Utilidades;
using Logica;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class FrmReenviarFE_Email : FormBase
    {
        /// <summary>
        /// Zero means no invoice has been loaded; btnEnviar_Click refuses to send while this is
        /// zero or negative.
        /// </summary>
        private int _idFactura = 0;
        /// <summary>
        /// Becomes the last path segment of the mail URL; when it is blank, sending stops with the
        /// missing-CUFE warning.
        /// </summary>
        private string _uuid = "";
        /// <summary>
        /// Passed unchanged to PrepararMensajeCorreoFactura; nothing in this form checks its
        /// content.
        /// </summary>
        private string _pdfBase64FE = "";

        public FrmReenviarFE_Email()
        {
            InitializeComponent();
            MostrarMenu = false;
            MostrarBotonCerrar = true;
            ItemMenuActivo = FormBase.MenuItemActivo.Ninguno;
            // The theme helpers run after InitializeComponent because they need the button, text
            // box and list to exist already.
            BradavelTheme.StylePrimaryLegal(btnEnviar);
            BradavelTheme.WireLegalFocusTint(txtEmail);
            BradavelTheme.WireLegalFocusTint(lstCorreosElectronicos);
        }

        private void FrmReenviarFE_Email_Load(object sender, EventArgs e)
        {
            try
            {
                this.Text = Utilidadess.AgregaVersionTextoBarraTitulo(this.Text);
                // The tips name the same function keys that FrmReenviarFE_Email_KeyDown handles,
                // so the two must be kept in step.
                ToolTip tt = new ToolTip();
                tt.SetToolTip(this.txtEmail, "F1 - Ingresar correo electrónico");
                tt.SetToolTip(this.btnAgregar, "F2 - Agregar correo electrónico");
                tt.SetToolTip(this.lstCorreosElectronicos, "F3 - Navegar en lista de correos electrónicos");
                tt.SetToolTip(this.btnQuitar, "F4 - Quitar correo electrónico seleccionado");
                tt.SetToolTip(this.btnLimpiar, "F5 - Limpiar lista de correos electrónicos");
                tt.SetToolTip(this.btnEnviar, "F12 - Enviar correo electrónico");
                // Focusing the email box on load lets the user type the first address without
                // clicking.
                this.txtEmail.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Reenviar FE", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The designer sets KeyPreview, so this handler sees these keys whichever control has
        /// focus. SuppressKeyPress keeps the key from reaching that control as well.
        /// </summary>
        private void FrmReenviarFE_Email_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.KeyCode)
                {
                    case Keys.F1:
                        e.SuppressKeyPress = true;
                        this.txtEmail.Focus();
                        this.txtEmail.SelectAll();
                        break;
                    case Keys.F2:
                        e.SuppressKeyPress = true;
                        // Each shortcut checks the button's Enabled state first, so F12 pressed
                        // while btnEnviar is disabled during a send does nothing.
                        if (this.btnAgregar.Enabled)
                            btnAgregar_Click(this.btnAgregar, EventArgs.Empty);
                        break;
                    case Keys.F3:
                        e.SuppressKeyPress = true;
                        // F3 only acts when the list has items. If nothing is selected it selects
                        // the first item, so the arrow keys start from the top.
                        if (this.lstCorreosElectronicos.Items.Count > 0)
                        {
                            this.lstCorreosElectronicos.Focus();
                            if (this.lstCorreosElectronicos.SelectedIndex == -1)
                                this.lstCorreosElectronicos.SelectedIndex = 0;
                        }
                        break;
                    case Keys.F4:
                        e.SuppressKeyPress = true;
                        if (this.btnQuitar.Enabled)
                            btnQuitar_Click(this.btnQuitar, EventArgs.Empty);
                        break;
                    case Keys.F5:
                        e.SuppressKeyPress = true;
                        if (this.btnLimpiar.Enabled)
                            btnLimpiar_Click(this.btnLimpiar, EventArgs.Empty);
                        break;
                    case Keys.F12:
                        e.SuppressKeyPress = true;
                        if (this.btnEnviar.Enabled)
                            btnEnviar_Click(this.btnEnviar, EventArgs.Empty);
                        break;
                    case Keys.Escape:
                        e.SuppressKeyPress = true;
                        // Escape closes the form without setting DialogResult, so the caller does
                        // not see OK.
                        Close();
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Reenviar FE", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Null text arguments are shown as empty boxes. The id, uuid and PDF are kept in fields
        /// for btnEnviar_Click.
        /// </summary>
        public void CargarDatosFactura(int idFactura, string numero, string tipoDocumento, string cliente, string nit, DateTime fecha, decimal total, string uuid, string pdfBase64FE)
        {
            _idFactura = idFactura;
            _uuid = uuid;
            _pdfBase64FE = pdfBase64FE;

            this.txtFactura.Text = numero ?? "";
            this.txtTipoDocumento.Text = tipoDocumento ?? "";
            this.txtCliente.Text = cliente ?? "";
            this.txtNit.Text = nit ?? "";
            // A default DateTime is shown as empty. Because hh is a 12-hour clock, tt adds the
            // culture's AM/PM designator; 14:30:05 shows as 02:30:05 followed by the PM
            // designator.
            this.txtFecha.Text = fecha == default ? "" : fecha.ToString("dd-MM-yyyy hh:mm:ss tt");
            // "C" formats the total with the current culture's currency symbol and decimals.
            this.txtTotal.Text = total.ToString("C");
        }

        private void btnAgregar_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "btnAgregar"))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(this.txtEmail.Text))
                    {
                        MessageBox.Show("Por favor ingrese un correo electrónico.", "Agregar Correo Electrónico", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        this.txtEmail.Focus();
                        return;
                    }

                    if (!this.txtEmail.Text.Contains("@") || !this.txtEmail.Text.Contains("."))
                    {
                        MessageBox.Show("Por favor ingrese un correo electrónico válido.", "Agregar Correo Electrónico", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        this.txtEmail.Focus();
                        return;
                    }

                    if (this.lstCorreosElectronicos.Items.Contains(this.txtEmail.Text.Trim().ToLower()))
                    {
                        MessageBox.Show("Este correo ya está en la lista.", "Agregar Correo Electrónico", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    this.lstCorreosElectronicos.Items.Add(this.txtEmail.Text.Trim().ToLower());
                    // The box is cleared only after a successful add, so rejected input stays in
                    // place for the user to correct.
                    this.txtEmail.Clear();
                    this.txtEmail.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error al agregar el correo electrónico: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void btnQuitar_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "btnQuitar"))
            {
                try
                {
                    // SelectedIndex is -1 when nothing is selected, which happens after F3 is
                    // skipped or after the selected item was removed.
                    if (this.lstCorreosElectronicos.SelectedIndex != -1)
                    {
                        this.lstCorreosElectronicos.Items.RemoveAt(this.lstCorreosElectronicos.SelectedIndex);
                        // Focus goes back to the email box only when the list has become empty,
                        // because there is nothing left to navigate.
                        if (this.lstCorreosElectronicos.Items.Count == 0)
                            this.txtEmail.Focus();
                    }
                    else
                    {
                        MessageBox.Show("Seleccione un correo electrónico para quitar de la lista.", "Quitar Correo Electrónico", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error al quitar correo electrónico: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void btnLimpiar_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "btnLimpiar"))
            {
                try
                {
                    // An empty list returns silently with no confirmation. The list is cleared
                    // only when the user answers Yes.
                    if (this.lstCorreosElectronicos.Items.Count > 0)
                    {
                        DialogResult resultado = MessageBox.Show("¿Está seguro de que desea limpiar toda la lista de correos electrónicos?", "Confirmar Limpieza", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (resultado == DialogResult.Yes)
                        {
                            this.lstCorreosElectronicos.Items.Clear();
                            this.txtEmail.Focus();
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error al limpiar lista: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void btnEnviar_Click(object sender, EventArgs e)
        {
            using (Services.Uso.UsageMonitor.Enter(this, sender, "btnEnviar"))
            {
                try
                {
                    // The three guards run in this order and each returns before the button is
                    // disabled. The finally block still runs on every exit.
                    if (this.lstCorreosElectronicos.Items.Count == 0)
                    {
                        MessageBox.Show("Debe agregar al menos un correo electrónico.", "Enviar correo electrónico", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        this.txtEmail.Focus();
                        return;
                    }

                    if (_idFactura <= 0)
                    {
                        MessageBox.Show("No se ha cargado correctamente la información de la factura.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(_uuid))
                    {
                        MessageBox.Show("Esta factura no tiene CUFE generado. No se puede enviar por correo.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // Disabling the button blocks a second send by click or by F12 while this one
                    // is in progress. The finally block enables it again on success, on failure
                    // and on early returns.
                    btnEnviar.Enabled = false;
                    this.Cursor = Cursors.WaitCursor;

                    List<string> correos = new List<string>();
                    // Every item was added as a string by btnAgregar_Click, so this cast holds.
                    // Items are already trimmed, so Trim changes nothing.
                    foreach (string item in this.lstCorreosElectronicos.Items)
                    {
                        correos.Add(item.Trim());
                    }

                    // Generar Modelo de Correo
                    EnvioEmail_Model objModelMail = Utilidadess.PrepararMensajeCorreoFactura(correos, _pdfBase64FE, VariablesGlobales.IdentificadorEmpresa);

                    string RequestDataMail = JsonConvert.SerializeObject(objModelMail);
                    // The AppSettings key overrides the built-in default base address. The uuid is
                    // appended as the final path segment.
                    string strUrlEnvioMail = (System.Configuration.ConfigurationManager.AppSettings["SoenacUrl"] ?? "https://dacn.apifacturacionelectronica.xyz") + "/api/ubl2.1/mail/send/" + _uuid;

                    ParametrosSistema objParam = new ParametrosSistema();
                    objParam.ConsultarParametrosSistema();
                    string tokenSoenac = "";
                    // Only the first parameter row is read. If there are no rows or the value is
                    // blank, the send stops before any network call.
                    if (objParam.DT.Rows.Count > 0)
                    {
                        tokenSoenac = objParam.DT.Rows[0]["TokenSoenac"].ToString();
                    }
                    if (string.IsNullOrWhiteSpace(tokenSoenac))
                    {
                        MessageBox.Show("No se ha configurado el token de la Empresa.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // This assignment replaces the protocol setting for the whole process, so
                    // later connections made through ServicePointManager also use only TLS 1.2.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    byte[] dataEnvioMail = Encoding.GetEncoding("UTF-8").GetBytes(RequestDataMail);

                    // The lambda returns null on success and a message otherwise. Only
                    // WebException and CorreoSoenacEnEsperaException become messages here; any
                    // other exception leaves the lambda uncaught.
                    string mensajeErrorEnvio = Progreso.EsperaConProgreso.Ejecutar<string>(this, "Enviar correo", "Enviando el documento a los destinatarios seleccionados.", 100, reporter =>
                    {
                        try
                        {
                            TransporteCorreoSoenac.Enviar(strUrlEnvioMail, tokenSoenac, dataEnvioMail, 100000, true, CancellationToken.None, null, null, null, null);
                            return null;
                        }
                        catch (WebException wex)
                        {
                            // The token is passed so that MensajeFalloCorreo can mask it wherever
                            // it appears in the error text.
                            return MensajeFalloCorreo(wex, tokenSoenac);
                        }
                        catch (CorreoSoenacEnEsperaException retrasoEx)
                        {
                            return retrasoEx.Message;
                        }
                    });

                    // On failure the form stays open with the list kept, so the user can retry
                    // without entering the addresses again.
                    if (mensajeErrorEnvio != null)
                    {
                        MessageBox.Show(mensajeErrorEnvio, "Enviar correo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    MessageBox.Show(
                        $"{this.txtTipoDocumento.Text} número '{this.txtFactura.Text}' reenviad@ exitosamente a {this.lstCorreosElectronicos.Items.Count} correo(s) electrónico(s).",
                        "Envío Exitoso",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);

                    // Setting OK tells a caller that used ShowDialog that the resend succeeded.
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error al enviar: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    btnEnviar.Enabled = true;
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// The using block disposes the error's response, and a null response is allowed. A 429
        /// status returns a short notice at once. For other errors the message starts with the
        /// exception text; for 400 and 422 up to 2048 bytes of the response body are added. Retry
        /// details are then appended and every occurrence of the token is replaced with ***.
        /// </summary>
        private static string MensajeFalloCorreo(WebException error, string token)
        {
            using (WebResponse response = error.Response)
            {
                var httpResponse = response as HttpWebResponse;
                if (httpResponse != null && httpResponse.StatusCode == (HttpStatusCode)429)
                    return "El servicio de correo pidió esperar. " +
                           "La factura sigue aceptada." + TransporteCorreoSoenac.DetalleReintentos(error);

                string mensaje = "El servicio de correo no confirmó el envío. " + error.Message;
                if (httpResponse != null && (httpResponse.StatusCode == HttpStatusCode.BadRequest ||
                                             httpResponse.StatusCode == (HttpStatusCode)422))
                {
                    try
                    {
                        using (Stream responseStream = httpResponse.GetResponseStream())
                        {
                            // The body is read only when the stream can time out or can seek. When
                            // it can time out, a one-second read timeout is set first.
                            if (responseStream != null && (responseStream.CanTimeout || responseStream.CanSeek))
                            {
                                if (responseStream.CanTimeout)
                                    responseStream.ReadTimeout = 1000;
                                byte[] buffer = new byte[2048];
                                // A single Read is made, so only what the first read returns is
                                // shown, at most 2048 bytes.
                                int read = responseStream.Read(buffer, 0, buffer.Length);
                                if (read > 0)
                                    mensaje += Environment.NewLine + Encoding.UTF8.GetString(buffer, 0, read);
                            }
                        }
                    }
                    catch (IOException)
                    {
                    }
                    catch (WebException)
                    {
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }

                mensaje += TransporteCorreoSoenac.DetalleReintentos(error);

                return string.IsNullOrEmpty(token) ? mensaje : mensaje.Replace(token, "***");
            }
        }

        private void txtEmail_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Handled stops the Enter key from being processed further by the text box. The text
            // box is passed as sender, so the usage scope in btnAgregar_Click receives it instead
            // of the button.
            if (e.KeyChar == (char)Keys.Enter)
            {
                e.Handled = true;
                this.btnAgregar_Click(sender, EventArgs.Empty);
            }
        }
    }
}
