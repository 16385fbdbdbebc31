/*
 * Finishes an F6 send of a sales invoice to the DIAN on the invoice search form and handles that
 * form's grid and text-box events. A failed response becomes an error dialog: a user message, plus
 * a technical detail that adds the failure class and the DIAN confirmation. An accepted response
 * is written onto the invoice, after which the reservation is marked consumed, a QR image is
 * stored, the date is updated, the client is emailed, and an error is raised if the invoice turns
 * out to be annulled. RegistrarEnvioAceptadoF6 clears _avisoCorreoF6 first and refills it only
 * outside F6 mode, so callers read it after the call returns. The bold overdue font is created
 * lazily during cell formatting and disposed when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;
using FacturacionWindows.Utilidades;
using Microsoft.Reporting.WinForms;

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        /// <summary>
        /// Muestra al usuario el error de un envío F6 a la DIAN, con la clase de la falla,
        /// la confirmación con la DIAN y el detalle técnico.
        /// </summary>
        private void MostrarErrorEnvioF6(Logica.RespuestaSoenacModel objRespuestaSoenacModel,
            int intIdFactura, string strPrefijoNumero,
            ClaseFallaEnvio enuClase = ClaseFallaEnvio.Desconocida, ResultadoLogs objConfirmacion = null)
        {
            // Only non-null messages whose text is not empty are kept; a null errors_messages list
            // leaves this empty, and the error helper still receives it.
            List<string> arrErrores = new List<string>();
            if (objRespuestaSoenacModel.errors_messages != null)
            {
                foreach (var objError in objRespuestaSoenacModel.errors_messages)
                {
                    if (objError != null && !string.IsNullOrEmpty(objError.ToString()))
                        arrErrores.Add(objError.ToString());
                }
            }

            // These stay empty when the client lookup below fails, so the dialog is still built,
            // just without client data.
            string strDocumentoCliente = "";
            string strRazonSocialCliente = "";
            try
            {
                // The invoice row supplies the client id; Rows[0] throws when no row comes back,
                // and the catch turns that into a warning.
                Logica.FacturasVenta objFacturaVentaDoc = new Logica.FacturasVenta { Id = intIdFactura };
                objFacturaVentaDoc.ConsultarFacturasVenta();

                Logica.Clientes objClienteDoc = new Logica.Clientes
                {
                    Id = Convert.ToInt32(objFacturaVentaDoc.DT.Rows[0]["IdCliente"])
                };

                objClienteDoc.ConsultarClientes();

                strDocumentoCliente = objClienteDoc.DT.Rows[0]["NumeroDocumentoIdentidad"].ToString();
                // A non-null RazonSocial is used as is; otherwise names and surnames are joined
                // and trimmed, e.g. "Ana" and an empty surname give "Ana".
                strRazonSocialCliente = objClienteDoc.DT.Rows[0]["RazonSocial"] != DBNull.Value
                    ? objClienteDoc.DT.Rows[0]["RazonSocial"].ToString()
                    : (objClienteDoc.DT.Rows[0]["Nombres"].ToString() + " " +
                       objClienteDoc.DT.Rows[0]["Apellidos"].ToString()).Trim();
            }
            catch (Exception ex)
            {
                // The failure is only logged, because the send error still has to be reported to
                // the user.
                LogBradavel.Escribir("WARN", "F6: no se pudo leer el cliente de la factura Id " + intIdFactura +
                    " para el mensaje de error del envío: " + ex.Message);
            }

            // The helper returns the base user message, the technical detail and whether the case
            // needs support, built from the error texts, status code, document number and client
            // data.
            ResultadoErrorSoenac objResultado = SoenacErrorHelper.ProcesarError(arrErrores,
                objRespuestaSoenacModel.status_code,
                objRespuestaSoenacModel.status_description,
                strPrefijoNumero, strDocumentoCliente,
                strRazonSocialCliente, "Cliente");

            int intCodigoHttp = objRespuestaSoenacModel.CodigoHttp;
            string strDescripcionFalla = TextosConfirmacionNumero.DescribirFalla(enuClase, intCodigoHttp);
            // This flag decides two things: whether a failure category is passed when building the
            // log cause, and which closing sentence ends the message.
            bool blnSinComunicacion = ClasesFallaEnvio.SinComunicacionConElServidor(enuClase, intCodigoHttp);
            CategoriaFallaServidor? enuCategoriaLogs = ClasesFallaEnvio.CategoriaDeLogs(objConfirmacion);
            // A soporte van los casos que lo piden según la clase de la falla, más los rechazos del servidor
            // que lleguen por la confirmación.
            bool blnPideSoporte = ClasesFallaEnvio.PideSoporte(enuClase, intCodigoHttp, objResultado.RequiereSoporte)
                || enuCategoriaLogs == CategoriaFallaServidor.Rechazo;

            // La categoría de la falla sólo se informa cuando no hubo comunicación con el servidor.
            string strCausaLogs = TextosConfirmacionNumero.CausaLogsTrasFallaF6(
                objConfirmacion, strPrefijoNumero,
                blnSinComunicacion ? ClasesFallaEnvio.CategoriaDeFallaEnvio(enuClase, intCodigoHttp) : null,
                intCodigoHttp);

            // The message is built in this order: the failure description, or the helper's message
            // when there is none; the log cause on its own line if it is not empty; a blank line;
            // a closing sentence. The closing sentence depends on the case. A server rejection
            // (from the confirmation logs or from the class and HTTP code) keeps the invoice
            // pending until support resolves it. No communication uses the queue text. Anything
            // else simply stays pending for retry.
            string strMensajeUsuario = (string.IsNullOrEmpty(strDescripcionFalla)
                    ? objResultado.MensajeUsuario
                    : strDescripcionFalla)
                + (strCausaLogs.Length == 0 ? "" : "\n" + strCausaLogs)
                + "\n\n"
                + ((enuCategoriaLogs == CategoriaFallaServidor.Rechazo
                    || ClasesFallaEnvio.EsRechazoDelServidor(enuClase, intCodigoHttp))
                    ? "La factura permanece PENDIENTE; cuando soporte lo resuelva, use F6 de nuevo: Bradavel consultará primero si el documento ya quedó aceptado."
                    : blnSinComunicacion
                        ? TextosConfirmacionNumero.ColaF6SinComunicacion(intCodigoHttp, objConfirmacion)
                        : "La factura permanece en estado PENDIENTE para intentar nuevamente.");
            // These three support requests exclude each other. Only the first that applies is
            // added, in this order: support always, support if the same sale fails again, support
            // if a local failure repeats.
            if (blnPideSoporte)
                strMensajeUsuario += "\n\nEnvíe una foto de este mensaje a soporte.";
            else if (ClasesFallaEnvio.PideSoporteSiSeRepite(enuClase, intCodigoHttp))
                strMensajeUsuario += "\n\nSi el error se repite con esta misma venta, envíe una foto de este mensaje a soporte.";
            else if (enuCategoriaLogs == CategoriaFallaServidor.FallaLocal)
                strMensajeUsuario += "\n\nSi el error se repite, envíe una foto de este mensaje a soporte.";

            // The detail starts from the helper's technical detail, or from empty when it has
            // none.
            string strDetalle = "";
            if (!String.IsNullOrEmpty(objResultado.DetalleTecnico)) strDetalle = objResultado.DetalleTecnico;

            // The class line is added only for a known class. The HTTP code is appended only when
            // positive, e.g. " | HTTP 500", and the web exception state only when present.
            if (enuClase != ClaseFallaEnvio.Desconocida)
                strDetalle += Environment.NewLine + Environment.NewLine + "Clase de la falla: " +
                    ClasesFallaEnvio.ACodigo(enuClase) +
                    (objRespuestaSoenacModel.CodigoHttp > 0
                        ? " | HTTP " + objRespuestaSoenacModel.CodigoHttp.ToString(CultureInfo.InvariantCulture)
                        : "") +
                    (string.IsNullOrEmpty(objRespuestaSoenacModel.EstadoWebException)
                        ? ""
                        : " | " + objRespuestaSoenacModel.EstadoWebException);

            // A confirmation, when one was obtained, is described and followed by its reason on a
            // new line if it has one.
            if (objConfirmacion != null)
                strDetalle += Environment.NewLine + Environment.NewLine +
                    "Confirmación con la DIAN: " +
                    TextosConfirmacionNumero.DescribirRespuesta(objConfirmacion) +
                    (string.IsNullOrEmpty(objConfirmacion.Motivo)
                        ? ""
                        : Environment.NewLine + objConfirmacion.Motivo);


            // The dialog opens with the technical detail already expanded, limited to 600 wide.
            FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                .ConTitulo("Error al Enviar a DIAN")
                .ConMensaje(strMensajeUsuario)
                .ConTipo(TipoMensaje.Error)
                .ConDetalleTecnico(strDetalle)
                .MostrandoDetalleTecnico()
                .ConAnchoMaximo(600));
        }

        /// <summary>
        /// Registra en la factura la respuesta aceptada por la DIAN (envío F6).
        /// </summary>
        private bool RegistrarEnvioAceptadoF6(int intIdFactura, string numeroFactura,
            Logica.RespuestaSoenacModel objRespuestaSoenacModel, string strJsonEnviado,
            DateTime fechaFactura, string strTokenSoenac, int intIdCliente, object sender, EventArgs e,
            string strNota = "aceptado (F6)", ModoRegistroF6 enuModo = ModoRegistroF6.EnvioF6,
            bool blnSabidaAnulada = false)
        {
            // Cleared first so a notice left by an earlier call never reaches this call's caller.
            // Only the normal, non-annulled end outside F6 mode sets it again.
            _avisoCorreoF6 = null;

            // Every field of the accepted response is copied into the invoice, with the stored raw
            // response set to an empty string.
            Logica.FacturasVenta objFacturaVentaModificar = new Logica.FacturasVenta();
            objFacturaVentaModificar.Id = intIdFactura;
            objFacturaVentaModificar.JsonSoenac = strJsonEnviado;
            objFacturaVentaModificar.RespuestaSoenac = "";
            objFacturaVentaModificar.is_valid = objRespuestaSoenacModel.is_valid;
            objFacturaVentaModificar.is_restored = objRespuestaSoenacModel.is_restored;
            objFacturaVentaModificar.algorithm = objRespuestaSoenacModel.algorithm;
            objFacturaVentaModificar.@class = objRespuestaSoenacModel.@class;
            objFacturaVentaModificar.number = objRespuestaSoenacModel.number;
            objFacturaVentaModificar.uuid = objRespuestaSoenacModel.uuid;
            objFacturaVentaModificar.issue_date = objRespuestaSoenacModel.issue_date;
            objFacturaVentaModificar.expedition_date = objRespuestaSoenacModel.expedition_date;
            objFacturaVentaModificar.zip_key = objRespuestaSoenacModel.zip_key;
            objFacturaVentaModificar.status_code = objRespuestaSoenacModel.status_code;
            objFacturaVentaModificar.status_description = objRespuestaSoenacModel.status_description;
            objFacturaVentaModificar.status_message = objRespuestaSoenacModel.status_message;
            objFacturaVentaModificar.mail_sending_message = objRespuestaSoenacModel.mail_sending_message;
            objFacturaVentaModificar.xml_name = objRespuestaSoenacModel.xml_name;
            objFacturaVentaModificar.zip_name = objRespuestaSoenacModel.zip_name;
            objFacturaVentaModificar.signature = objRespuestaSoenacModel.signature;
            objFacturaVentaModificar.qr_code = objRespuestaSoenacModel.qr_code;
            objFacturaVentaModificar.qr_data = objRespuestaSoenacModel.qr_data;
            objFacturaVentaModificar.qr_link = objRespuestaSoenacModel.qr_link;
            objFacturaVentaModificar.pdf_download_link = objRespuestaSoenacModel.pdf_download_link;
            objFacturaVentaModificar.xml_base64_bytes = objRespuestaSoenacModel.xml_base64_bytes;
            objFacturaVentaModificar.application_response_base64_bytes =
                objRespuestaSoenacModel.application_response_base64_bytes;
            objFacturaVentaModificar.attached_document_base64_bytes =
                objRespuestaSoenacModel.attached_document_base64_bytes;
            objFacturaVentaModificar.pdf_base64_bytes = objRespuestaSoenacModel.pdf_base64_bytes;
            objFacturaVentaModificar.zip_base64_bytes = objRespuestaSoenacModel.zip_base64_bytes;
            objFacturaVentaModificar.type_environment_id = objRespuestaSoenacModel.type_environment_id;

            // At most the first three error messages are stored, one per column; a list of two
            // fills _1 and _2, and any beyond the third are dropped.
            if (objRespuestaSoenacModel.errors_messages != null && objRespuestaSoenacModel.errors_messages.Count >= 1)
                objFacturaVentaModificar.errors_messages_1 = objRespuestaSoenacModel.errors_messages[0].ToString();
            if (objRespuestaSoenacModel.errors_messages != null && objRespuestaSoenacModel.errors_messages.Count >= 2)
                objFacturaVentaModificar.errors_messages_2 = objRespuestaSoenacModel.errors_messages[1].ToString();
            if (objRespuestaSoenacModel.errors_messages != null && objRespuestaSoenacModel.errors_messages.Count >= 3)
                objFacturaVentaModificar.errors_messages_3 = objRespuestaSoenacModel.errors_messages[2].ToString();

            // These defaults apply when the reread fails: annulment as the caller already knew it,
            // and an empty diagnosis history.
            bool blnAnulado = blnSabidaAnulada;
            bool blnReintentoVerificado = false;
            string strDiagnostico = "";

            // Antes de registrar la aceptación se relee Anulado y el historial del diagnóstico de la reserva.
            try
            {
                ReservaFacturaVenta objReservaReintento =
                    new SqlServerFacturaVentaBorradorRepository().ObtenerEstadoReserva(intIdFactura);

                blnReintentoVerificado = true;
                // Either source is enough to count as annulled. A null reservation counts as not
                // annulled unless the caller already knew otherwise.
                blnAnulado = blnSabidaAnulada || objReservaReintento != null && objReservaReintento.Anulado;
                strDiagnostico = objReservaReintento == null
                    ? ""
                    : DiagnosticoReserva.SoloDiagnostico(objReservaReintento.RespuestaSoenac);
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("WARN", "F6: no se pudo releer Anulado ni el historial del diagnóstico antes de " +
                    "registrar la aceptación de la factura Id " + intIdFactura +
                    " (" + numeroFactura + "); se registra como siempre, sin el historial: " + ex.Message);
            }

            // The acceptance is written even when the invoice is annulled. The flag is set right
            // after the database write, so it is already true if any later step throws.
            objFacturaVentaModificar.IdUsuarioModifico = VariablesGlobales.IdUsuario;
            objFacturaVentaModificar.ModificarFacturasVentaRespuestaSoenac();
            _f6AceptadaRegistrada = true;
            // The reservation is consumed with the path note and the diagnosis history read above.
            MarcarConsumidaTrasF6(intIdFactura, numeroFactura, strNota, strDiagnostico);

            // A fresh object carries only the Id and the QR for the second update. An empty or
            // blank qr_data stores an empty string instead of an image.
            objFacturaVentaModificar = new Logica.FacturasVenta();
            objFacturaVentaModificar.Id = intIdFactura;
            objFacturaVentaModificar.QRBase64 = string.IsNullOrWhiteSpace(objRespuestaSoenacModel.qr_data)
                ? ""
                : GenerarQRBase64(objRespuestaSoenacModel.qr_data);
            objFacturaVentaModificar.ModificarFacturasVentaQRBase64();

            ActualizarFechaFactura(intIdFactura, fechaFactura);

            // Correo al cliente con la factura electrónica.
            AvisoPosterior objCorreoPosterior = null;
            // Consumer-final invoices get no email, and objCorreoPosterior stays null for them.
            if (intIdCliente != Convert.ToInt32(Enumeradores.Clientes.ConsumidorFinal))
            {
                ResultadoCorreoCliente objResultadoCorreoF6 = null;
                string strEmailClienteF6 = "";
                try
                {
                    // A missing invoice row or any other exception here skips the sending. It
                    // yields a local-failure result holding the exception type, its message and
                    // any inner cause, while a null Email value becomes "".
                    Logica.Clientes objClienteF6 = new Logica.Clientes { Id = intIdCliente };
                    objClienteF6.ConsultarClientes();
                    strEmailClienteF6 = objClienteF6.DT.Rows[0]["Email"]?.ToString() ?? "";
                }
                catch (Exception exClienteF6)
                {
                    LogBradavel.Escribir("WARN", "F6: la factura Id " + intIdFactura + " (" + numeroFactura +
                        ") no pudo leer el correo del cliente Id " + intIdCliente + " para enviarle la factura: " + exClienteF6);
                    objResultadoCorreoF6 = new ResultadoCorreoCliente
                    {
                        Email = "",
                        Categoria = CategoriaFallaServidor.FallaLocal,
                        DetalleTecnico = "Excepción: " + exClienteF6.GetType().Name + ": " + exClienteF6.Message +
                            (exClienteF6.InnerException != null ? Environment.NewLine +
                                "Causa interna: " + exClienteF6.InnerException.GetType().Name + ": " + exClienteF6.InnerException.Message : "")
                    };
                }

                // The email is sent only when the client lookup succeeded and produced no failure
                // result.
                if (objResultadoCorreoF6 == null)
                    objResultadoCorreoF6 = Utilidadess.EnviarCorreoFacturaAlCliente(this,
                        TextosConfirmacionNumero.MensajeCorreoCliente(numeroFactura, null),
                        strEmailClienteF6, objRespuestaSoenacModel.uuid,
                        objRespuestaSoenacModel.pdf_base64_bytes, strTokenSoenac, 30, blnClientePedidoEmail: true,
                        strReferencia: numeroFactura);

                // Whatever the email outcome, success or failure, it becomes a notice tied to this
                // invoice for the search form.
                objCorreoPosterior = AvisoPosterior.DeCorreoNoEnviado(numeroFactura, null, intIdFactura,
                    objResultadoCorreoF6, enBuscarFacturas: true);
            }

            // An annulled invoice returns false even though the acceptance and QR were already
            // stored above. It is only logged and reported, because it needs an electronic credit
            // note through support.
            if (blnAnulado)
            {
                LogBradavel.Escribir("ERROR", "F6: la factura Id " + intIdFactura + " (" + numeroFactura +
                    ") quedó aceptada por la DIAN ('00') pero está ANULADA en Bradavel; " +
                    "requiere nota crédito electrónica (soporte) | camino: " + strNota);

                // The dialog title names the button of the path taken: F8 gives "Reutilizar", F9
                // gives "Anular Documento", and the rest give "Enviar a DIAN".
                string strBotonBradavel = enuModo == ModoRegistroF6.DesdeF8 ? "Reutilizar"
                    : (enuModo == ModoRegistroF6.DesdeF9 ? "Anular Documento" : "Enviar a DIAN");

                // The detail states whether the annulment came from the reread before registering
                // or only from the caller's earlier query, because the reread failed.
                FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo(strBotonBradavel)
                    .ConMensaje(TextosConfirmacionNumero.PendienteAnuladaAceptada(numeroFactura))
                    .ComoError()
                    .ConDetalleTecnico("Factura Id " + intIdFactura + " · documento " + numeroFactura +
                        (blnReintentoVerificado
                            ? " · Anulado = 1 en la relectura previa al registro de la aceptación ('00', que se registró igual)"
                            : " · Anulado = 1 en la consulta previa del F6 (la relectura previa al registro falló; el '00' se registró igual)") +
                        " · CUFE: " + objRespuestaSoenacModel.uuid + " · issue_date: " +
                        (objRespuestaSoenacModel.issue_date?.ToString("yyyy-MM-dd HH:mm:ss",
                            CultureInfo.InvariantCulture) ?? "") + " · camino: " + strNota)
                    .MostrandoDetalleTecnico());
                // The email notice is shown here in every mode, since this branch returns before
                // _avisoCorreoF6 could be set.
                IngresarFacturasVenta.MostrarAvisoPosterior(this, objCorreoPosterior);

                // The search grid is refreshed except on the F9 path.
                if (enuModo != ModoRegistroF6.DesdeF9) btnBuscar_Click(sender, e);
                return false;
            }

            // En el envío F6 el éxito y el aviso del correo se informan aquí; en los demás modos el aviso
            // queda guardado para que el llamador lo muestre.
            if (enuModo == ModoRegistroF6.EnvioF6)
            {
                // In F6 mode, success and the email notice are shown right away. Other modes store
                // the notice in _avisoCorreoF6 for their caller.
                FrmMensaje.Exito(this, "La factura " + numeroFactura + " fue enviada y aceptada por la DIAN exitosamente.", "Envío Exitoso");
                IngresarFacturasVenta.MostrarAvisoPosterior(this, objCorreoPosterior);
            }
            else _avisoCorreoF6 = objCorreoPosterior;

            // True means the document was accepted, registered and is not annulled.
            if (enuModo != ModoRegistroF6.DesdeF9) btnBuscar_Click(sender, e);
            return true;
        }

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

        /// <summary>
        /// Enter is handled by text-box name. In txtNumero with text it searches and moves focus to
        /// the grid, and with no text it focuses the search button. The two total boxes also focus
        /// the search button, and every other box turns Enter into Tab. The total boxes then accept
        /// only digits, control keys, separators, comma and dot.
        /// </summary>
        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Character 13 is the carriage return sent by the Enter key.
                if (e.KeyChar == Convert.ToChar(13))
                {
                    if (((TextBox)sender).Name == "txtNumero")
                    {
                        if (txtNumero.Text.Trim().Length > 0)
                        {
                            // Solo se realiza la consulta cuando se presiona el botón Enter
                            btnBuscar_Click(new Object(), new EventArgs());
                            grvFacturasVenta.Focus();
                        }
                        else
                        {
                            btnBuscarFacturasVenta.Focus();
                        }
                    }
                    else
                    {
                        if (((TextBox)sender).Name == "txtTotalInicial" ||
                            ((TextBox)sender).Name == "txtTotalFinal")
                        {
                            btnBuscarFacturasVenta.Focus();
                        }
                        else
                        {
                            // Marking Enter handled before sending Tab keeps the box from also
                            // processing the Enter key itself.
                            e.Handled = true;
                            SendKeys.Send("{TAB}");
                        }
                    }
                }

                // This filter also sees Enter, which passes because it is a control character.
                if (((TextBox)sender).Name == "txtTotalInicial" ||
                    ((TextBox)sender).Name == "txtTotalFinal")
                {
                    if (Char.IsDigit(e.KeyChar))
                    {
                        e.Handled = false;
                    }
                    else if (Char.IsControl(e.KeyChar))
                    {
                        e.Handled = false;
                    }
                    else if (Char.IsSeparator(e.KeyChar))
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

        /// <summary>
        /// Dots become commas before the check, so "1.5" is tested as "1,5". The converted value is
        /// discarded; the conversion only tests parsing under the current culture. A failure clears
        /// the box and returns focus to it.
        /// </summary>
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
                ((TextBox)sender).Focus();
            }
        }

        private void grvFacturasVenta_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Without Ori, a double-click does nothing.
                if (VariablesGlobales.Ori != null) // Si es llamado desde otra forma
                {
                    SeleccionarFila(e.RowIndex);
                }
            }
            // ReSharper disable once CatchAllClause
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void grvFacturasVenta_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter && VariablesGlobales.Ori != null) // Si es llamado desde otra forma
                {
                    if (grvFacturasVenta.Rows.Count > 0)
                    {
                        e.SuppressKeyPress = true; // Impide que el DataGridView capture el evento
                        // The current row is passed, which may differ from a clicked cell, since
                        // this comes from the keyboard.
                        SeleccionarFila(((DataGridView)sender).CurrentRow.Index);
                    }
                }
            }
            // ReSharper disable once CatchAllClause
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void grvFacturasVenta_Sorted(object sender, EventArgs e)
        {
            // The DIAN column classification is reapplied after every sort, because sorting
            // reorders the rows.
            ClasificarColumnaDian();
        }

        /// <summary>
        /// A cell is shaded only when all of these hold: a due date before today, a positive
        /// balance, and a type other than quotation or draft. Any null among them leaves the
        /// default style. For example, a due date of yesterday with a balance of 100 is shaded,
        /// while a balance of 0 is not.
        /// </summary>
        private void grvFacturasVenta_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;

            DataRowView drv = grvFacturasVenta.Rows[e.RowIndex].DataBoundItem as DataRowView;
            if (drv == null) return;

            // Saldo pendiente con fecha de vencimiento anterior al día actual
            if (drv["FechaVencimiento"] == DBNull.Value) return;
            if (Convert.ToDateTime(drv["FechaVencimiento"]).Date >= DateTime.Today) return;
            if (drv["SaldoFactura"] == DBNull.Value || Convert.ToDecimal(drv["SaldoFactura"]) <= 0) return;

            // Las cotizaciones y los borradores no se cobran
            if (drv["TipoResolucion"] == DBNull.Value) return;
            int intTipoResolucion = Convert.ToInt32(drv["TipoResolucion"]);
            if (intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Cotizacion) ||
                intTipoResolucion == Convert.ToInt32(Enumeradores.TiposResolucion.Borrador))
                return;

            e.CellStyle.BackColor = Color.FromArgb(255, 199, 206);
            e.CellStyle.SelectionBackColor = Color.Firebrick;
            e.CellStyle.SelectionForeColor = Color.White;

            // Within a shaded row, only the due-date cell also gets red bold text.
            if (grvFacturasVenta.Columns[e.ColumnIndex].Name == "FechaVencimiento")
            {
                // A single bold font is created on first use and shared by every overdue cell; it
                // is disposed when the form closes.
                if (_fuenteVencimientoMora == null)
                    _fuenteVencimientoMora = new Font(grvFacturasVenta.Font, FontStyle.Bold);
                e.CellStyle.ForeColor = Color.Firebrick;
                e.CellStyle.Font = _fuenteVencimientoMora;
            }
        }

        private void BuscarFacturasVenta_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Releases the shared bold font and clears the field, so no disposed font remains
            // referenced.
            if (_fuenteVencimientoMora != null)
            {
                _fuenteVencimientoMora.Dispose();
                _fuenteVencimientoMora = null;
            }
        }

        // Solo la columna EstadoDIAN se convierte en enlace; el resto de celdas no reaccionan al click
        private void grvFacturasVenta_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            // Clicks on any other column, or on the header row, are ignored.
            if (grvFacturasVenta.Columns[e.ColumnIndex].Name != "EstadoDIAN") return;

            DataRowView drv = grvFacturasVenta.Rows[e.RowIndex].DataBoundItem as DataRowView;
            if (drv == null) return;

            string strLink   = Convert.ToString(drv["qr_link"]).Trim();
            string strEstado = Convert.ToString(drv["status_code"]).Trim();

            // The link opens only for status "00" with a non-blank qr_link. A launch failure shows
            // the URL and the full exception as detail.
            if (strEstado == "00" && !string.IsNullOrWhiteSpace(strLink))
            {
                try
                {
                    Process.Start(strLink);
                }
                catch (Exception ex)
                {
                    FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                        .ConTitulo("Consulta DIAN")
                        .ConMensaje("No fue posible abrir el navegador para consultar el documento en la DIAN.")
                        .ComoError()
                        .ConDetalleTecnico("URL: " + strLink + Environment.NewLine + Environment.NewLine + ex.ToString())
                        .MostrandoDetalleTecnico());
                }
            }
            else if (strEstado == "00")
            {
                string strDetalle = "Documento: " + Convert.ToString(drv["NumeroListado"]) +
                    Environment.NewLine + "status_code: " + strEstado +
                    Environment.NewLine + "Enlace de consulta (qr_link): no registrado";
                FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                    .ConTitulo("Consulta DIAN")
                    .ConMensaje("Este documento fue aprobado por la DIAN, pero Bradavel no tiene guardado el enlace de consulta, por eso no es posible abrirlo en el portal.")
                    .ComoInformacion()
                    .ConDetalleTecnico(strDetalle)
                    .MostrandoDetalleTecnico());
            }
        }

        private void rpvFacturaVenta_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            try
            {
                // After the invoice report renders, the print dialog opens and the viewer is
                // hidden again.
                Utilidadess.AbrirCuadroImpresion(rpvFacturaVenta);
                rpvFacturaVenta.Visible = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        private void rpvApartado_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            try
            {
                // Unlike the invoice viewer, this viewer is left visible after opening the print
                // dialog.
                Utilidadess.AbrirCuadroImpresion(rpvApartado);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }
    }
}
