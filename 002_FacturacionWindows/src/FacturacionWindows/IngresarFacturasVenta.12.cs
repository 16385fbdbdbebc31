/*
 * Builds a locally computed pending response for an invoice not yet sent to the DIAN, drives a
 * shared digital scale that fills the quantity box, and reserves and reviews invoice numbers.
 * InicializarBalanza subscribes to BalanzaCompartida events, EvaluarModoBalanzaProducto picks
 * reading mode for each product, and BalanzaService_PesoEstable writes weights while the mode and
 * timing fields allow it. Number reservation reads _continuidadAntesDeEnviar,
 * _soloGuardarSinEnviar and _validacionNumeroActual to pick its source, and leaves
 * _notaReservaNumero for MarcarReservaConsumida. Draft review honours a five-minute pause per
 * connection, kept in a static dictionary that every form instance on that connection shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Logica;
using Datos;
using System.Data;
using System.Data.SqlClient;
using FacturacionWindows.Formularios;
using FacturacionWindows.Progreso;
using FacturacionWindows.Utilidades;
using FacturacionWindows.Services;
using FacturacionWindows.Services.Uso;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;
using System.Drawing;
using ClosedXML.Excel;
using System.Globalization;
using Dapper;

namespace FacturacionWindows
{
    /// <summary>
    /// Formulario para crear una factura de venta
    /// </summary>
    public partial class IngresarFacturasVenta : FormBase
    {
        /// <summary>
        /// Arma en la caja una respuesta pendiente de envío a la DIAN, con el CUFE y los datos del QR calculados localmente.
        /// </summary>
        private RespuestaSoenacModel GenerarRespuestaSimuladaLocal(string prefijo, string numero, DateTime fecha, decimal totalBruto,
            decimal totalIva, decimal totalNeto, string nitEmisor, string nitReceptor)
        {
            // System parameters are queried on every call. If there is no row or no
            // ClaveTecnicaDian column, the technical key stays empty and the CUFE is still
            // computed with it.
            ParametrosSistema parametros = new ParametrosSistema();
            parametros.ConsultarParametrosSistema();
            string claveTecnica = "";
            if (parametros.DT.Rows.Count > 0 && parametros.DT.Columns.Contains("ClaveTecnicaDian"))
            {
                claveTecnica = parametros.DT.Rows[0]["ClaveTecnicaDian"]?.ToString() ?? "";
            }

            // The invoice keeps its calendar day but takes the current clock time. A date at
            // midnight passed in at 14:05:09 becomes that same day at 14:05:09. This one instant
            // feeds the CUFE, issue_date and the QR date and hour lines, so all of them agree.
            DateTime fechaEmision = fecha.Date.Add(DateTime.Now.TimeOfDay);
            string cufe = GenerarCUFELocal(prefijo, numero, fechaEmision, totalBruto, totalIva, totalNeto, nitEmisor, nitReceptor, claveTecnica);
            // The QR link is the public DIAN lookup address with the CUFE appended. The same
            // string is reused for qr_code, qr_link and the QRCode line.
            string enlaceQr = "https://catalogo-vpfe.dian.gov.co/document/searchqr?documentkey=" + cufe;

            RespuestaSoenacModel respuesta = new RespuestaSoenacModel();
            // The response is marked valid with status PENDIENTE. Fields that only a real
            // submission would produce are left null: expedition date, zip key, file names,
            // signature, PDF link and every base64 payload.
            respuesta.is_valid = true;
            respuesta.algorithm = "CUFE-SHA384";
            respuesta.@class = "Invoice";
            respuesta.number = prefijo + numero;
            respuesta.uuid = cufe;
            respuesta.issue_date = fechaEmision;
            respuesta.expedition_date = null;
            respuesta.zip_key = null;
            respuesta.status_code = "PENDIENTE";
            respuesta.status_description = "Pendiente de envío a DIAN";
            respuesta.status_message = "Factura guardada localmente. Pendiente de envío a DIAN.";
            respuesta.mail_sending_message = null;
            respuesta.xml_name = null;
            respuesta.zip_name = null;
            respuesta.signature = null;
            // The QR lines are joined with \n. Amounts use invariant culture with two decimals, so
            // 1234.5 becomes 1234.50 whatever the machine's decimal separator. The hour line
            // carries a literal -05:00 offset instead of the machine's zone, and other taxes are
            // always written as 0.00.
            respuesta.qr_data = "NumFac: " + prefijo + numero + "\n"
                + string.Format("FecFac: {0:yyyy-MM-dd}\n", fechaEmision)
                + string.Format("HorFac: {0:HH:mm:ss}-05:00\n", fechaEmision)
                + "NitFac: " + nitEmisor
                + "\nDocAdq: " + nitReceptor
                + "\nValFac: " + totalBruto.ToString("0.00", CultureInfo.InvariantCulture)
                + "\nValIva: " + totalIva.ToString("0.00", CultureInfo.InvariantCulture)
                + "\nValOtroIm: 0.00\nValTolFac: " + totalNeto.ToString("0.00", CultureInfo.InvariantCulture)
                + "\nCUFE: " + cufe
                + "\nQRCode: " + enlaceQr;
            respuesta.qr_code = enlaceQr;
            respuesta.qr_link = enlaceQr;
            respuesta.pdf_download_link = null;
            respuesta.xml_base64_bytes = null;
            respuesta.application_response_base64_bytes = null;
            respuesta.attached_document_base64_bytes = null;
            respuesta.pdf_base64_bytes = null;
            respuesta.zip_base64_bytes = null;
            respuesta.type_environment_id = 1;
            // The error list is empty rather than null, so the response reports no errors.
            respuesta.errors_messages = new List<object>();
            return respuesta;
        }

        // ====================================================
        // BALANZA DIGITAL - Estado del modo lectura
        // ====================================================

        /// <summary>Conecta los eventos de la balanza compartida y deja el botón según su estado.</summary>
        private void InicializarBalanza()
        {
            try
            {
                // Without a valid configuration the button is disabled and no event is subscribed.
                // The handlers below therefore never run, and _balanzaHabilitada is not touched
                // here.
                if (!BalanzaCompartida.HayConfiguracionValida())
                {
                    ActualizarEstadoBotonBalanza(EstadoBotonBalanza.NoDisponible);
                    return;
                }
                // These two subscriptions are removed in IngresarFacturasVenta_Disposed. This
                // keeps the shared scale from calling back into a disposed form.
                BalanzaCompartida.PesoEstable += BalanzaService_PesoEstable;
                BalanzaCompartida.ErrorOcurrido += BalanzaService_ErrorOcurrido;
                Disposed += IngresarFacturasVenta_Disposed;
                txtCantidad.KeyDown += txtCantidad_KeyDown;
                // While this flag is set, BalanzaService_ErrorOcurrido ignores errors raised
                // during AsegurarAbierta. A missing or busy scale at form start therefore shows
                // only as an inactive button, not as a message box. The flag is cleared right
                // after opening.
                _silenciarErroresBalanza = true;
                bool abierta = BalanzaCompartida.AsegurarAbierta();
                _silenciarErroresBalanza = false;
                _balanzaHabilitada = abierta;
                ActualizarEstadoBotonBalanza(abierta ? EstadoBotonBalanza.Activa : EstadoBotonBalanza.Inactiva);
            }
            catch (Exception ex)
            {
                // On any failure a warning with the technical detail is shown, the two scale
                // events are unsubscribed and the button is disabled. The Disposed and KeyDown
                // subscriptions, if they were already added, stay in place.
                MensajeConfig message = MensajeConfig.Crear()
                    .ConTitulo("Lectura de balanza - Bradavel")
                    .ConMensaje("No se pudo inicializar la lectura de la balanza.")
                    .ConDetalleTecnico(ex.ToString())
                    .ComoAdvertencia()
                    .ConBotones(BotonesMensaje.OK)
                    .MostrandoDetalleTecnico();
                FrmMensaje.Mostrar(this, message);
                BalanzaCompartida.PesoEstable -= BalanzaService_PesoEstable;
                BalanzaCompartida.ErrorOcurrido -= BalanzaService_ErrorOcurrido;
                _balanzaHabilitada = false;
                _silenciarErroresBalanza = false;
                ActualizarEstadoBotonBalanza(EstadoBotonBalanza.NoDisponible);
            }
        }

        /// <summary>
        /// Called with the selected product row and does nothing while the scale is off. A product
        /// recognised as weighed puts the quantity box into reading mode; any other product leaves
        /// it, which clears a weight already written.
        /// </summary>
        private void EvaluarModoBalanzaProducto(DataRow filaProducto)
        {
            if (!_balanzaHabilitada) return;
            try
            {
                if (ProductoBalanzaHelper.EsProductoBalanza(filaProducto))
                {
                    EntrarEnModoLectura();
                }
                else
                {
                    SalirDeModoLectura();
                }
            }
            catch (Exception)
            {
                // If classifying the product throws, reading mode is dropped so a stale weight
                // can't keep overwriting the quantity. Any error from that step is ignored as
                // well.
                try
                {
                    SalirDeModoLectura();
                }
                catch
                {
                }
            }
        }

        private void EntrarEnModoLectura()
        {
            // The last applied weight is reset to 0 and the last update to MinValue. The next
            // stable weight therefore passes both the duplicate check and the 150 ms check in
            // BalanzaService_PesoEstable. The box is emptied so no quantity from a previous
            // product remains.
            _modoLectura = ModoLecturaBalanza.Leyendo;
            _ultimoPesoAplicado = 0m;
            _ultimaActualizacionPeso = DateTime.MinValue;
            txtCantidad.Text = "";
            txtCantidad.ReadOnly = false;
        }

        private void SalirDeModoLectura()
        {
            // The box is cleared only when leaving one of the two reading states, where a weight
            // could have been written. A quantity typed by hand survives moving between products
            // that are not weighed.
            bool estabaLeyendo = _modoLectura == ModoLecturaBalanza.Leyendo || _modoLectura == ModoLecturaBalanza.LeyendoManual;
            _modoLectura = ModoLecturaBalanza.Inactivo;
            txtCantidad.ReadOnly = false;
            if (estabaLeyendo) txtCantidad.Text = "";
        }

        /// <summary>
        /// Typing a value key while in automatic reading switches the mode to LeyendoManual. From
        /// then on BalanzaService_PesoEstable stops writing, so the user's edit is not overwritten.
        /// Only EntrarEnModoLectura brings the mode back to Leyendo.
        /// </summary>
        private void txtCantidad_KeyDown(object sender, KeyEventArgs e)
        {
            if (!_balanzaHabilitada) return;
            if (_modoLectura != ModoLecturaBalanza.Leyendo) return;
            if (EsTeclaQueModificaValor(e.KeyCode)) _modoLectura = ModoLecturaBalanza.LeyendoManual;
        }

        /// <summary>
        /// Top-row and keypad digits, the separator keys and Backspace/Delete count as edits.
        /// Arrows, Tab and Enter return false, so moving through the form does not stop the scale
        /// reading.
        /// </summary>
        private static bool EsTeclaQueModificaValor(Keys key)
        {
            if (key >= Keys.D0 && key <= Keys.D9) return true;
            if (key >= Keys.NumPad0 && key <= Keys.NumPad9) return true;
            switch (key)
            {
                case Keys.Back:
                case Keys.Delete:
                case Keys.Decimal:
                case Keys.Oemcomma:
                case Keys.OemPeriod:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Receives a stable weight in kilograms, possibly on a thread other than the UI thread.
        /// </summary>
        private void BalanzaService_PesoEstable(decimal pesoKg)
        {
            if (!_balanzaHabilitada) return;
            if (IsDisposed || !IsHandleCreated) return;
            try
            {
                // Off the UI thread, the call is queued back onto it with the same weight, and
                // every check runs again there.
                if (InvokeRequired)
                {
                    BeginInvoke(new Action<decimal>(BalanzaService_PesoEstable), pesoKg);
                    return;
                }
                // A weight is applied only if no progress wait is running, the mode is automatic
                // reading, a product is loaded, the value differs from the last one applied and at
                // least 150 ms have passed since the last write. For example, 1.250 applied at t
                // is skipped when it repeats, and 1.255 at t+100 ms is skipped by the time check.
                if (EsperaConProgreso.EnCurso) return;
                if (_modoLectura != ModoLecturaBalanza.Leyendo) return;
                if (string.IsNullOrWhiteSpace(txtIdProductoServicio.Text)) return;
                if (pesoKg == _ultimoPesoAplicado) return;
                DateTime ahora = DateTime.Now;
                if ((ahora - _ultimaActualizacionPeso).TotalMilliseconds < 150) return;
                // The weight is formatted with three decimals in the current culture, so 1.25
                // becomes 1.250, or 1,250 under a comma culture. It then goes through the same
                // validation as a typed quantity.
                txtCantidad.Text = pesoKg.ToString("F3");
                txtTodos_Validated(txtCantidad, EventArgs.Empty);
                // The weight and time are stored only after validation returns. If validation
                // throws, they stay unchanged and the same weight can be tried again on the next
                // event.
                _ultimoPesoAplicado = pesoKg;
                _ultimaActualizacionPeso = ahora;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Errors are dropped after disposal, before the handle exists, or while muted during
        /// opening.
        /// </summary>
        private void BalanzaService_ErrorOcurrido(string mensaje)
        {
            if (IsDisposed || !IsHandleCreated) return;
            if (_silenciarErroresBalanza) return;
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new Action<string>(BalanzaService_ErrorOcurrido), mensaje);
                    return;
                }
                // During a progress wait the message is written to the log instead of opening a
                // dialog over the wait.
                if (EsperaConProgreso.EnCurso)
                {
                    LogBradavel.Escribir("WARN", "Balanza (aviso omitido durante una espera con progreso): " + mensaje);
                    return;
                }
                MensajeConfig message = MensajeConfig.Crear()
                    .ConTitulo("Lectura de balanza - Bradavel")
                    .ConMensaje("Se detectó un problema con la lectura de la balanza.")
                    .ConDetalleTecnico(mensaje)
                    .ComoAdvertencia()
                    .ConBotones(BotonesMensaje.OK)
                    .MostrandoDetalleTecnico();
                FrmMensaje.Mostrar(this, message);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unsubscribes from the shared scale so events raised after disposal don't reach this
        /// form.
        /// </summary>
        private void IngresarFacturasVenta_Disposed(object sender, EventArgs e)
        {
            BalanzaCompartida.PesoEstable -= BalanzaService_PesoEstable;
            BalanzaCompartida.ErrorOcurrido -= BalanzaService_ErrorOcurrido;
        }

        /// <summary>
        /// When the scale is on, the click suspends it, turns it off and clears any weight written
        /// in reading mode. When it is off, the click tries to open it; if that fails the button
        /// stays as it was. Turning on does not enter reading mode for the current product; that
        /// waits for the next EvaluarModoBalanzaProducto. Focus returns to search, and exceptions
        /// are ignored.
        /// </summary>
        private void btnBalanza_Click(object sender, EventArgs e)
        {
            using (UsageMonitor.Enter(this, sender, "btnBalanza"))
            {
                try
                {
                    if (_balanzaHabilitada)
                    {
                        BalanzaCompartida.Suspender();
                        _balanzaHabilitada = false;
                        SalirDeModoLectura();
                        ActualizarEstadoBotonBalanza(EstadoBotonBalanza.Inactiva);
                    }
                    else if (BalanzaCompartida.AsegurarAbierta())
                    {
                        _balanzaHabilitada = true;
                        ActualizarEstadoBotonBalanza(EstadoBotonBalanza.Activa);
                    }
                    ColocarFocoBusqueda();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Active is green and inactive is red, both clickable; not available is gray and disabled.
        /// The text is white in every state.
        /// </summary>
        private void ActualizarEstadoBotonBalanza(EstadoBotonBalanza estado)
        {
            btnBalanza.ForeColor = Color.White;
            switch (estado)
            {
                case EstadoBotonBalanza.Activa:
                    btnBalanza.Enabled = true;
                    btnBalanza.BackColor = Color.FromArgb(40, 167, 69);
                    break;
                case EstadoBotonBalanza.Inactiva:
                    btnBalanza.Enabled = true;
                    btnBalanza.BackColor = Color.FromArgb(220, 53, 69);
                    break;
                case EstadoBotonBalanza.NoDisponible:
                    btnBalanza.Enabled = false;
                    btnBalanza.BackColor = Color.FromArgb(108, 117, 125);
                    break;
            }
        }

        // ====================================================
        // SOLO GUARDAR: la venta se registra sin aparecer en SOENAC / DIAN
        // ====================================================

        /// <summary>
        /// True cuando la venta cuenta con la validación del número y no se guarda desde "Solo Guardar" ni desde un borrador.
        /// </summary>
        private bool VentaIndependienteEnviada
        {
            // ActivarContinuidadAntesDeEnviar sets _soloGuardarSinEnviar, so a sale moved into
            // continuity stops counting as sent independently.
            get { return _validacionNumeroActual != null && !_soloGuardarSinEnviar && !_idBorradorOrigen.HasValue; }
        }

        /// <summary>Pregunta si la falla exige buscar el documento en la DIAN antes de volver a enviarlo.</summary>
        internal static bool RequiereConsultaEnSegundoPlano(ClaseFallaEnvio clase)
        {
            // The listed classes are failures where the document may or may not have reached the
            // DIAN, and they return true. Any class not listed returns false.
            switch (clase)
            {
                case ClaseFallaEnvio.Desconocida:
                case ClaseFallaEnvio.BloqueoBorde:
                case ClaseFallaEnvio.Origen5xx:
                case ClaseFallaEnvio.TimeoutPasarela:
                case ClaseFallaEnvio.Timeout:
                case ClaseFallaEnvio.DianLenta:
                case ClaseFallaEnvio.Desfase:
                case ClaseFallaEnvio.RespuestaIlegible:
                case ClaseFallaEnvio.Excepcion:
                case ClaseFallaEnvio.NumeroYaProcesado:
                case ClaseFallaEnvio.EnProceso:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Protege el documento tras una falla ambigua: deja la venta en revisión y devuelve un resultado informativo.
        /// </summary>
        private ResultadoErrorSoenac DejarEnvioEnRevision(ClaseFallaEnvio clase, string documento)
        {
            // Sets _revisionTrasEnviar so the saved sale is reviewed afterwards. The result is an
            // error marked informative. Only EnProceso gives PermanecioEnDian; every other class
            // gets LibreConfirmado.
            _revisionTrasEnviar = true;
            ResultadoErrorSoenac resultado = ResultadoErrorSoenac.Error("Venta guardada. Bradavel consultará " + documento + ".", "", false);
            resultado.EsInformativo = true;
            resultado.Desenlace = clase == ClaseFallaEnvio.EnProceso ? DesenlaceNumero.PermanecioEnDian : DesenlaceNumero.LibreConfirmado;
            return resultado;
        }

        /// <summary>
        /// Deja la venta en continuidad: se guarda sin enviarla todavía a la DIAN.
        /// </summary>
        private void ActivarContinuidadAntesDeEnviar()
        {
            // With both flags set, the next ReservarNumeroElectronico call takes a pending number,
            // and VentaIndependienteEnviada becomes false.
            _continuidadAntesDeEnviar = true;
            _soloGuardarSinEnviar = true;
        }

        /// <summary>Persiste la venta con un documento ya confirmado. No consulta ni envía a la DIAN.</summary>
        internal static ResultadoErrorSoenac GuardarVentaEnContinuidad(string conexion, int idEmpresa, int idUsuario, int idFactura,
            int idResolucion, string documento, string json)
        {
            // Builds a minimal invoice record with the id, the user, the document, a PENDIENTE
            // status, the JSON and local evidence derived from that JSON. After
            // PendienteNumeroLibreService.GuardarLocal returns, the method reports Ok without
            // checking anything else.
            FacturasVenta venta = new FacturasVenta()
            {
                Id = idFactura,
                IdUsuarioModifico = idUsuario,
                number = documento,
                status_code = "PENDIENTE",
                status_description = "Pendiente de envío a la DIAN",
                JsonSoenac = json,
                RespuestaSoenac = PendienteNumeroLibreService.CrearEvidenciaLocal(json, true)
            };
            PendienteNumeroLibreService.GuardarLocal(conexion, idUsuario, idEmpresa, venta, idResolucion, documento);
            return ResultadoErrorSoenac.Ok();
        }

        // ====================================================
        // F12: NUMERACION DEL BORRADOR DE NUMERACION
        // ====================================================

        /// <summary>
        /// Reserva un número de la numeración para la factura que se va a guardar. Con la continuidad activa toma uno
        /// pendiente; al comprobar el número actual usa la validación de esta venta; en otro caso reserva por el
        /// servicio de resoluciones (en Solo Guardar, solo de los libres). Devuelve null cuando la copia de una
        /// rectificación no recibe número.
        /// </summary>
        /// <param name="intIdRaizCopia">El IdEncabezado de la raíz cuando se guarda la copia de una
        /// rectificación, o null en cualquier otro caso.</param>
        private int? ReservarNumeroElectronico(int intIdNumeracion, string strPrefijo, int intIdFactura, int? intIdRaizCopia,
            bool comprobarNumeroActual = false)
        {
            // Per-call state is reset first so a note, a copy result without a number, or a
            // free-number flag from an earlier reservation cannot leak into this one.
            _notaReservaNumero = "";
            _reservaSinNumero = null;
            _soloGuardarNumeroLibre = false;
            ResolucionFacturaVentaService resolucionService = new ResolucionFacturaVentaService();
            ResultadoReservaNumero resultado;
            // Continuity takes priority over every other path, including Solo Guardar, and relies
            // on _validacionNumeroActual being set.
            if (_continuidadAntesDeEnviar)
            {
                resultado = _validacionNumeroActual.ReservarPendiente(intIdNumeracion, intIdFactura);
            }
            else if (comprobarNumeroActual && !_soloGuardarSinEnviar)
            {
                // Checking the current number needs this sale's own validation; without it the
                // reservation stops before any number is touched.
                if (_validacionNumeroActual == null) throw new InvalidOperationException("Falta la validación del número de esta venta.");
                try
                {
                    // Reservar receives a callback that runs Validar for the same sale inside a
                    // progress wait, with a token that cannot be cancelled.
                    resultado = _validacionNumeroActual.Reservar(intIdNumeracion, intIdFactura, intIdRaizCopia, () =>
                        EsperaConProgreso.Ejecutar(this, "Validación del número",
                            "Otra caja cambió el número disponible; se comprueba el siguiente para esta misma venta.",
                            0, reporter => _validacionNumeroActual.Validar(intIdNumeracion, intIdFactura, default(System.Threading.CancellationToken))));
                }
                catch (DiferirVentaException) when (!intIdRaizCopia.HasValue)
                {
                    // A deferred sale that is not a rectification copy switches on continuity and
                    // takes a pending number instead. For a copy, the exception propagates to the
                    // caller.
                    ActivarContinuidadAntesDeEnviar();
                    resultado = _validacionNumeroActual.ReservarPendiente(intIdNumeracion, intIdFactura);
                }
            }
            else
            {
                // Default path: Solo Guardar reserves only from the free numbers, otherwise the
                // resolution service reserves normally; both use the logged-in user.
                resultado = _soloGuardarSinEnviar
                    ? resolucionService.ReservarNumeroSoloGuardarLibres(intIdNumeracion, strPrefijo, intIdFactura,
                        intIdRaizCopia, VariablesGlobales.IdUsuario)
                    : resolucionService.ReservarNumero(intIdNumeracion, strPrefijo, intIdFactura, intIdRaizCopia,
                        VariablesGlobales.IdUsuario, false);
            }
            // For a rectification copy, sources P and S mean no number was assigned. The result is
            // kept in _reservaSinNumero and null is returned. For anything other than a copy,
            // these sources go on to the EntregoNumero check.
            if (resultado != null && (resultado.Fuente == "P" || resultado.Fuente == "S") && intIdRaizCopia.HasValue)
            {
                // La copia no recibió número: se conserva el resultado y se devuelve null.
                _reservaSinNumero = resultado;
                LogBradavel.Escribir("INFO", "F12: la copia Id " + intIdFactura.ToString() + " no recibe número (fuente "
                    + resultado.Fuente + "; fila de su venta Id "
                    + (resultado.IdFilaFamilia.HasValue ? resultado.IdFilaFamilia.Value.ToString(CultureInfo.InvariantCulture) : "ninguna: la copia ya estaba descartada")
                    + ", raíz Id " + intIdRaizCopia.Value.ToString() + ")"
                    + (_soloGuardarSinEnviar ? " [Solo Guardar]" : ""));
                return null;
            }
            // Any other result without a number is an error naming the invoice and the source,
            // with "sin resultado" when nothing came back.
            if (resultado == null || !resultado.EntregoNumero)
            {
                throw new InvalidOperationException("La reserva no entregó un número para la factura Id " + intIdFactura.ToString()
                    + " (fuente: " + (resultado == null ? "sin resultado" : resultado.Fuente) + ").");
            }
            // Prefix plus the number written in invariant digits: prefix FE and number 1045 give
            // FE1045.
            string strDocumento = strPrefijo + resultado.Numero.Value.ToString(CultureInfo.InvariantCulture);
            // Set only when the sale is Solo Guardar and the number came from the free list.
            _soloGuardarNumeroLibre = _soloGuardarSinEnviar && resultado.VieneDeLibre;
            if (resultado.VieneDeLibre)
            {
                // Numero recuperado de los libres.
                // Se deja el origen visible en la nota de la reserva y en el log.
                _notaReservaNumero = "numero tomado de los libres";
                // Looking up which draft released the free number only adds detail to the note. If
                // the lookup fails, it is logged and the reservation still succeeds.
                try
                {
                    NumeroLibre libreOrigen = resolucionService.ObtenerNumeroLibre(intIdNumeracion, resultado.Numero.Value);
                    if (libreOrigen != null && libreOrigen.IdFacturaVentaOrigen.HasValue)
                    {
                        _notaReservaNumero += " (lo habia soltado el borrador Id " + libreOrigen.IdFacturaVentaOrigen.Value
                            .ToString(CultureInfo.InvariantCulture) + ")";
                    }
                }
                catch (Exception exLibre)
                {
                    LogBradavel.Escribir("WARN", "F12: no se pudo leer el renglón de libres de " + strDocumento + ": " + exLibre.Message);
                }
            }
            LogBradavel.Escribir("INFO", "F12: la factura Id " + intIdFactura.ToString() + " reservó " + strDocumento
                + (resultado.VieneDeLibre ? " (" + _notaReservaNumero + ")" : " (contador)")
                + (_soloGuardarSinEnviar ? " [Solo Guardar]" : ""));
            return resultado.Numero.Value;
        }

        /// <summary>
        /// Deja la reserva en estado "A" con el documento, la fecha y una nota.
        /// </summary>
        private void MarcarReservaConsumida(int intIdFactura, string strDocumento)
        {
            // The note starts with the Solo Guardar or accepted text and adds " - " plus the
            // reservation note when there is one. A free number in Solo Guardar reads "PENDIENTE
            // (Solo Guardar) - numero tomado de los libres".
            MarcarReservaConsumida(intIdFactura, strDocumento,
                (_soloGuardarSinEnviar ? "PENDIENTE (Solo Guardar)" : "aceptado")
                + (string.IsNullOrEmpty(_notaReservaNumero) ? "" : " - " + _notaReservaNumero));
        }

        private void MarcarReservaConsumida(int intIdFactura, string strDocumento, string strNota)
        {
            try
            {
                // The stored text is "A: ", the document, an invariant yyyy-MM-dd HH:mm:ss
                // timestamp and the note, for example "A: FE1045 <timestamp> aceptado".
                string strResolucionTexto = "A: " + strDocumento + " " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss",
                    CultureInfo.InvariantCulture) + " " + strNota;
                SqlServerFacturaVentaBorradorRepository repositorioBorrador = new SqlServerFacturaVentaBorradorRepository();
                int filasAfectadas = repositorioBorrador.MarcarEstadoReserva(intIdFactura, "A", strResolucionTexto,
                    Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador));
                // Exactly one row is expected; zero rows mean the invoice had no reserved number
                // under the draft resolution. Neither a row mismatch nor an exception is rethrown,
                // so the invoice stays saved and only the log records the gap.
                if (filasAfectadas != 1)
                {
                    LogBradavel.Escribir("WARN", "F12: la factura Id " + intIdFactura.ToString() + " quedó como " + strDocumento
                        + " pero el estado A de la reserva no se escribió (" + filasAfectadas.ToString() + " filas: sin número reservado)");
                }
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("ERROR", "F12: la factura Id " + intIdFactura.ToString() + " quedó como " + strDocumento
                    + " pero no se pudo escribir el estado A de la reserva: " + ex);
            }
        }

        // ====================================================
        // F12: REVISION DE BORRADORES RESERVADOS
        // ====================================================

        /// <summary>
        /// Clave formada por la conexión activa y el borrador.
        /// </summary>
        private static string ClaveDeSesion(int intIdBorrador)
        {
            // Joining the connection string with the id keeps equal draft ids on different
            // databases apart: connection C and draft 7 give "C|7".
            return Conexion.ConnectionStringActivo + "|" + intIdBorrador.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Pone en pausa por cinco minutos las consultas de fondo a la DIAN de la conexión activa.</summary>
        private static void PausarConsultasDeFondo(string strMotivo)
        {
            // A null connection string maps to the empty key.
            string strClave = Conexion.ConnectionStringActivo ?? "";
            DateTime dtmHasta = DateTime.Now.AddMinutes(5);
            DateTime dtmPreexistente;
            // A pause that already ends at or after the new end is left alone and not logged
            // again. Otherwise it is set or extended to now plus five minutes. For example, a
            // pause until 10:07 and a call at 10:03 move the end to 10:08.
            if (_consultasDeFondoPausadasHasta.TryGetValue(strClave, out dtmPreexistente) && dtmPreexistente >= dtmHasta)
            {
                return;
            }
            _consultasDeFondoPausadasHasta[strClave] = dtmHasta;
            LogBradavel.Escribir("WARN", "Consultas de fondo a la DIAN en pausa hasta las " + dtmHasta.ToString("HH:mm", CultureInfo.InvariantCulture)
                + " en esta caja: " + strMotivo);
        }

        /// <summary>True mientras las consultas de fondo de la conexión activa sigan en pausa.</summary>
        private static bool ConsultasDeFondoEnPausa(out DateTime dtmHasta)
        {
            // Expired entries are never removed; only the comparison with the current time
            // decides. The out value receives the stored end even when the result is false.
            return _consultasDeFondoPausadasHasta.TryGetValue(Conexion.ConnectionStringActivo ?? "", out dtmHasta)
                && DateTime.Now < dtmHasta;
        }

        /// <summary>
        /// Candidatos que se resuelven sin tocar la red: los que no son repesca ni anteriores a AM 025 y tienen
        /// número reservado en estado "X".
        /// </summary>
        private static List<CandidatoRevisionBorrador> SoloLosQueSeResuelvenSinRed(IEnumerable<CandidatoRevisionBorrador> candidatos)
        {
            // Used while background queries are paused. The candidates' order is kept, so results
            // can be paired with them by index.
            List<CandidatoRevisionBorrador> lista = new List<CandidatoRevisionBorrador>();
            foreach (CandidatoRevisionBorrador candidato in candidatos)
            {
                if (!candidato.EsRepesca && !candidato.EsAnteriorAM025 && candidato.NumeroReservado.HasValue
                    && EstadoReservaFactura.Normalizar(candidato.EstadoNumeroReservado) == "X")
                {
                    lista.Add(candidato);
                }
            }
            return lista;
        }

        /// <summary>
        /// Revisa los borradores reservados: cierra los que ya tienen su número facturado, normaliza estados y consulta
        /// a la DIAN los candidatos seleccionados. Devuelve true solo si todo se resolvió sin errores, sin pendientes
        /// de la regla 90 y sin consultar la red.
        /// </summary>
        private bool RevisarBorradoresReservados(int intIdNumeracion, string strPrefijo)
        {
            try
            {
                SqlServerFacturaVentaBorradorRepository repositorio = new SqlServerFacturaVentaBorradorRepository();
                int intIdResolucionBorrador = Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);
                bool huboError = false;
                List<CandidatoRevisionBorrador> candidatos = new List<CandidatoRevisionBorrador>();
                try
                {
                    // For each numbering with pending drafts, those whose number is already
                    // invoiced are closed, then states are normalized, and a log line is written
                    // only when either count is above zero. A failure here or in selection marks
                    // an error, but the review goes on with whatever candidates were gathered,
                    // possibly none.
                    foreach (int intIdNumeracionPendiente in repositorio.ObtenerNumeracionesConPendientes(intIdResolucionBorrador))
                    {
                        int intCerrados = repositorio.CerrarBorradoresConNumeroFacturado(intIdResolucionBorrador, intIdNumeracionPendiente);
                        int intNormalizados = repositorio.NormalizarEstadosDeLaNumeracion(intIdResolucionBorrador, intIdNumeracionPendiente);
                        if (intCerrados > 0 || intNormalizados > 0)
                        {
                            LogBradavel.Escribir("WARN", "Revisión de borradores: numeración " + intIdNumeracionPendiente.ToString() + ": "
                                + intCerrados.ToString() + " borradores cerrados porque su número ya está facturado, "
                                + intNormalizados.ToString() + " estados normalizados");
                        }
                    }
                    candidatos = SeleccionarCandidatos(repositorio, intIdResolucionBorrador);
                }
                catch (Exception ex)
                {
                    LogBradavel.Escribir("ERROR", "Revisión de borradores (paso 0 y selección): " + ex);
                    huboError = true;
                }

                try
                {
                    // A failure while notifying drafts closed by another sale is logged only and
                    // does not count as an error.
                    AvisarBorradoresCerradosPorOtraVenta(repositorio, intIdResolucionBorrador);
                }
                catch (Exception ex)
                {
                    LogBradavel.Escribir("ERROR", "Revisión de borradores (aviso de cerrados por otra venta): " + ex);
                }

                DateTime dtmPausaHasta;
                // During a pause only the offline candidates are checked, and their results are
                // reported in the same order. False is returned so the review never counts as
                // complete while paused.
                if (ConsultasDeFondoEnPausa(out dtmPausaHasta))
                {
                    LogBradavel.Escribir("INFO", "Revisión de borradores: en pausa hasta las " + dtmPausaHasta.ToString("HH:mm", CultureInfo.InvariantCulture)
                        + "; solo se resuelve lo que no necesita red");
                    List<CandidatoRevisionBorrador> sinRed = SoloLosQueSeResuelvenSinRed(candidatos);
                    if (sinRed.Count > 0)
                    {
                        List<ResultadoConfirmacionNumero> resultadosSinRed = new ConfirmacionNumeroService().RevisarVarios(this, sinRed);
                        for (int i = 0; i < resultadosSinRed.Count; i++)
                        {
                            InformarResultadoRevision(sinRed[i], resultadosSinRed[i]);
                        }
                    }
                    return false;
                }

                long lngMsConsultas = 0;
                int intConsultas = 0;
                int intSinTurno = 0;
                bool hayPendientesRegla90;
                // The regla 90 arbitration may query on its own, so it adds to the time, query and
                // no-turn counters by ref. It returns the candidates still left to confirm.
                candidatos = ArbitrarRegla90PendientesDeLaRevision(repositorio, candidatos, out hayPendientesRegla90,
                    ref lngMsConsultas, ref intConsultas, ref intSinTurno);
                // With nothing left to confirm, the result depends only on earlier errors and
                // pending regla 90 items.
                if (candidatos.Count == 0)
                {
                    AnotarPresupuestoDeLaRevisionAgotado(intConsultas, lngMsConsultas, intSinTurno);
                    return !huboError && !hayPendientesRegla90;
                }

                ConfirmacionNumeroService confirmacion = new ConfirmacionNumeroService();
                // The review is given the time and query count already spent during arbitration.
                List<ResultadoConfirmacionNumero> resultados = confirmacion.RevisarVarios(this, candidatos, lngMsConsultas, intConsultas);
                // A cutoff without any answer pauses background queries on this connection for
                // five minutes.
                if (confirmacion.CorteSinRespuesta.HasValue)
                {
                    PausarConsultasDeFondo("la revisión de borradores no tuvo respuesta de la DIAN ("
                        + confirmacion.CorteSinRespuesta.Value.ToString() + ")");
                }
                int intConsultados = 0;
                for (int i = 0; i < resultados.Count; i++)
                {
                    if (resultados[i].Consultado) intConsultados++;
                }
                // Totals combine arbitration and review. Two arbitration queries taking 900 ms
                // plus three consulted results taking 2500 ms are logged as 5 queries and 3400 ms.
                // The log line appears only if some candidate was left without a turn.
                AnotarPresupuestoDeLaRevisionAgotado(intConsultas + intConsultados, lngMsConsultas + confirmacion.MilisegundosConsultando,
                    intSinTurno + confirmacion.CandidatosSinTurno);
                // Results are paired with candidates by index, so the service's list has to follow
                // the candidates' order.
                for (int i = 0; i < resultados.Count; i++)
                {
                    InformarResultadoRevision(candidatos[i], resultados[i]);
                }
                // Any network query makes the result false, even when every candidate was
                // resolved.
                return !huboError && !hayPendientesRegla90 && !confirmacion.ConsultoRed;
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("ERROR", "Revisión de borradores: " + ex);
                return false;
            }
            finally
            {
                // Runs on every exit, including the paused return and exceptions.
                PromocionBorradorService.MarcarDiferidasDeLaRevision();
            }
        }

        /// <summary>Anota en el log cuando quedan candidatos sin turno por haberse agotado el presupuesto de consultas.</summary>
        private static void AnotarPresupuestoDeLaRevisionAgotado(int intConsultas, long lngMsConsultas, int intSinTurno)
        {
            // Writes nothing unless some candidate was left without a turn. The 4000 ms in the
            // message is fixed text, not a value passed in.
            if (intSinTurno <= 0) return;
            LogBradavel.Escribir("INFO", "Revisión de borradores: presupuesto de " + 4000.ToString(CultureInfo.InvariantCulture)
                + " ms agotado tras " + intConsultas.ToString(CultureInfo.InvariantCulture) + " consultas ("
                + lngMsConsultas.ToString(CultureInfo.InvariantCulture) + " ms); " + intSinTurno.ToString(CultureInfo.InvariantCulture)
                + " candidatos quedan para el siguiente guardado");
        }
    }
}
