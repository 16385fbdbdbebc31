/*
 * Handles the button that sends the selected sales invoice to DIAN. It reloads the invoice, routes
 * pending reservation, recovery, reconstruction and draft cases to their own handlers, and stops
 * on non-electronic numbering, annulled rows, any status other than PENDIENTE or a missing JSON.
 * After the user confirms, it rereads the row and checks the LOGS for an earlier acceptance. It
 * then stamps today's date into the JSON, saves it under a guard on the previous JSON, posts it,
 * and registers the acceptance or resolves the failure. Three local flags and one shared field
 * record how far the send got, so the catch block can word its message.
 */
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using FacturacionWindows.Progreso;
using FacturacionWindows.Repositories;
using FacturacionWindows.Services;
using FacturacionWindows.Services.Uso;
using FacturacionWindows.Utilidades;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Logica;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using static FacturacionWindows.Enumeradores;

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        #region <= GESTIÓN EN DIAN =>

        /// <summary>
        /// Resuelve el envío real de la factura seleccionada: revisión inicial, consultas de LOGS, POST,
        /// aceptación o falla, finalizando con el cursor y el botón restablecidos en finally.
        /// </summary>
        private void btnEnviarADian_Click(object sender, EventArgs e)
        {
            // The usage scope covers the whole handler, including the catch and finally blocks,
            // and closes when the using block ends.
            using (UsageMonitor.Enter(this, sender, "btnEnviarADian"))
            {
                // These three values keep their defaults until the flow fills them in; the catch
                // block reads them to name the invoice and to say whether the send had started.
                int idListado = 0;
                string numeroListado = "";
                bool envioRealSolicitado = false;
                // The catch block reads this field. It starts false on each click, so only what
                // happens during this click can make the error message say the acceptance was
                // already registered.
                _f6AceptadaRegistrada = false;

                try
                {
                    // A null current row, or a negative index, means no invoice is selected;
                    // nothing is loaded or sent.
                    if (grvFacturasVenta.CurrentRow == null || grvFacturasVenta.CurrentRow.Index < 0)
                    {
                        MostrarF6("Debe seleccionar una factura para enviar a la DIAN.",
                            TipoMensaje.Error, null);
                        return;
                    }

                    // The id comes from the grid cell. If the value can't be converted, the
                    // exception goes to the outer catch, which reports it as a failure before any
                    // query or send.
                    int intIdFacturaVenta = Convert.ToInt32(grvFacturasVenta.CurrentRow.Cells["Id"].Value);
                    // Copied at once so the catch block can name the invoice even if a later step
                    // throws.
                    idListado = intIdFacturaVenta;

                    FacturasVenta fv = new FacturasVenta();
                    fv.Id = intIdFacturaVenta;
                    fv.ConsultarFacturasVenta();

                    if (fv.DT.Rows.Count == 0)
                    {
                        // El listado habla en negocio; el id salió de la grilla hace un instante y el
                        // diagnóstico lo lleva aparte.
                        MostrarF6(
                            "El documento seleccionado ya no existe. Actualice la búsqueda.",
                            TipoMensaje.Error,
                            $"Factura Id {intIdFacturaVenta.ToString(CultureInfo.InvariantCulture)}: la consulta de la factura no devolvió filas.");
                        return;
                    }

                    // A null status becomes an empty string, so the checks below treat it as "no
                    // status" and never as PENDIENTE.
                    string statusCoderSoenac = fv.DT.Rows[0]["status_code"]?.ToString() ?? "";

                    // Número electrónico con prefijo, el que va a la DIAN; tolera nulo en datos viejos.
                    string strNumeroFacturaVenta = fv.DT.Rows[0]["Numero"]?.ToString() ?? "";
                    // The trimmed copy is used only in log and error texts; the untrimmed number
                    // is used for prefix stripping and the confirmation text.
                    numeroListado = strNumeroFacturaVenta.Trim();

                    // The resolution id is compared with IdResolucionBorradorF6 below to tell a
                    // draft apart from a numbered invoice.
                    int intIdResolucionFacturaVenta = Convert.ToInt32(fv.DT.Rows[0]["IdResolucion"]);

                    // Reserva especial pendiente: se atiende antes que cualquier otra revisión.
                    SqlServerFacturaVentaBorradorRepository reservaF6 = new SqlServerFacturaVentaBorradorRepository();
                    // The reservation state is read once and used by three checks in a fixed
                    // order: pending free number, then recovery evidence, then reconstruction. The
                    // first check that matches handles the invoice and ends the click.
                    ReservaFacturaVenta reservaEspecialF6 = reservaF6.ObtenerEstadoReserva(intIdFacturaVenta);
                    // All four conditions must hold. A draft resolution is left out here, even
                    // with evidence in the reservation, so it reaches the draft review further
                    // down.
                    if (reservaEspecialF6 != null
                        && PendienteNumeroLibreService.EsEvidencia(reservaEspecialF6.RespuestaSoenac)
                        && intIdResolucionFacturaVenta != IdResolucionBorradorF6
                        && statusCoderSoenac == "PENDIENTE")
                    {
                        AtenderPendienteNumeroLibre(reservaEspecialF6);
                        return;
                    }

                    // Rastro de recuperación que no proviene de una reconstrucción: se atiende aparte.
                    if (reservaEspecialF6 != null
                        && RecuperacionBorradorService.TieneEvidencia(reservaEspecialF6.RespuestaSoenac)
                        && !ReconstruccionJsonVenta.EsReconstruida(reservaEspecialF6.RespuestaSoenac))
                    {
                        AtenderRecuperacionEspecial(reservaEspecialF6);
                        return;
                    }

                    // Reconstruido por pérdida del JSON.
                    if (AtenderReconstruccionSinJson(reservaEspecialF6))
                        return;

                    // Un borrador se revisa, no se envía.
                    if (intIdResolucionFacturaVenta == IdResolucionBorradorF6)
                    {
                        // A failure in the draft review gets its own message saying nothing was
                        // sent, instead of the generic message of the outer catch.
                        try
                        {
                            RevisarBorradorDesdeF6(intIdFacturaVenta);
                        }
                        catch (Exception exBorrador)
                        {
                            LogBradavel.Escribir("ERROR",
                                "F6: error al revisar el borrador Id "+intIdFacturaVenta+": "
                                +exBorrador);

                            MostrarF6(
                                "No se pudo terminar la revisión del borrador. No se envió nada a la DIAN. " +
                                "Actualice la búsqueda para ver su estado e intente de nuevo; " +
                                "si el error se repite, envíe una foto de este mensaje a soporte.",
                                TipoMensaje.Error,
                                $"Borrador Id {intIdFacturaVenta.ToString(CultureInfo.InvariantCulture)}{Environment.NewLine}{exBorrador}");
                        }
                        // Success or failure, a draft never goes on to the real send.
                        return;
                    }

                    // Numeración que no es facturación electrónica: no se envía al servicio electrónico.
                    object oTipoResolucion = grvFacturasVenta.CurrentRow.Cells["TipoResolucion"].Value;
                    // This numbering type comes from the grid cell, not from the reloaded row. A
                    // null, DBNull or blank value skips the check and the flow goes on.
                    if (oTipoResolucion != null && oTipoResolucion != DBNull.Value &&
                        !string.IsNullOrWhiteSpace(oTipoResolucion.ToString()))
                    {
                        int intTipoResolucionGrilla = Convert.ToInt32(oTipoResolucion);
                        string strNumeroListado = Convert.ToString(
                            grvFacturasVenta.CurrentRow.Cells["NumeroListado"].Value);
                        string strMensajeNoEnviable = TextosConfirmacionNumero.F6DocumentoNoElectronico(
                            strNumeroListado, intTipoResolucionGrilla);

                        // A null text lets the flow continue. Any text ends the click and is shown
                        // as information, not as an error.
                        if (strMensajeNoEnviable != null)
                        {
                            MostrarF6(strMensajeNoEnviable,
                                TipoMensaje.Informacion,
                                $"Factura Id {intIdFacturaVenta.ToString(CultureInfo.InvariantCulture)} · numeración tipo " +
                                $"{intTipoResolucionGrilla.ToString(CultureInfo.InvariantCulture)} (no electrónica) · status_code '{statusCoderSoenac}'");
                            return;
                        }
                    }

                    // The annulled flag is checked only after the reservation, draft and
                    // non-electronic checks, so those cases never see the "annulled" message.
                    bool blnAnuladoFacturaVenta = Convert.ToBoolean(fv.DT.Rows[0]["Anulado"]);
                    if (blnAnuladoFacturaVenta)
                    {
                        // If the reloaded table has no TipoResolucion column, or the value is
                        // DBNull, the type becomes -1. That matches neither Electronica nor POS,
                        // so the pending verification below is skipped.
                        object oTipoResolucionAnulado = fv.DT.Columns.Contains("TipoResolucion")
                            ? fv.DT.Rows[0]["TipoResolucion"] : null;
                        int intTipoResolucionAnulado = oTipoResolucionAnulado != null &&
                                                       oTipoResolucionAnulado != DBNull.Value
                            ? Convert.ToInt32(oTipoResolucionAnulado)
                            : -1;
                        // True only for the Electronica or POS numbering types. Only these get the
                        // pending verification before the annulled message.
                        bool esMaquinaRegistradoraAnulada =
                            intTipoResolucionAnulado == Convert.ToInt32(TiposResolucion.Electronica)
                            || intTipoResolucionAnulado == Convert.ToInt32(TiposResolucion.POS);

                        // Un pendiente electrónico anulado se verifica antes de avisar la anulación.
                        if (esMaquinaRegistradoraAnulada && statusCoderSoenac.Trim() == "PENDIENTE")
                        {
                            // A Bloqueado or AceptadaRegistrada outcome ends the click. Any other
                            // outcome falls through to the annulled message.
                            DesenlacePendienteSinConcluir dpa =
                                RevisarPendienteSinConcluir(intIdFacturaVenta, AccionSobrePendiente.Verificar);
                            if (dpa == DesenlacePendienteSinConcluir.Bloqueado
                                || dpa == DesenlacePendienteSinConcluir.AceptadaRegistrada)
                                return;
                        }

                        MostrarF6(
                            $"La factura {strNumeroFacturaVenta} está anulada.\n\nNo se puede enviar a la DIAN.",
                            TipoMensaje.Error,
                            $"Factura Id {intIdFacturaVenta.ToString(CultureInfo.InvariantCulture)} · Anulado = 1");
                        return;
                    }

                    // Solo se envían facturas PENDIENTE.
                    if (statusCoderSoenac != "PENDIENTE")
                    {
                        // Three cases. "00" means already accepted and is shown as information. An
                        // empty status means the state can't be decided. Any other code, for
                        // example "99", is shown as an error naming that code.
                        string mensajeF6 = "";
                        if (statusCoderSoenac == "00")
                            mensajeF6 = $"La factura {strNumeroFacturaVenta} ya fue enviada y aceptada por la DIAN.\n\nNo es necesario enviarla nuevamente.";
                        else if (string.IsNullOrEmpty(statusCoderSoenac))
                            mensajeF6 = $"La factura {strNumeroFacturaVenta} no tiene información de estado.\n\nNo se puede determinar si requiere envío a la DIAN.";
                        else
                            mensajeF6 = $"La factura {strNumeroFacturaVenta} tiene estado '{statusCoderSoenac}'.\n\nSolo se pueden enviar facturas con estado 'PENDIENTE'.";

                        MostrarF6(
                            mensajeF6,
                            statusCoderSoenac == "00" ? TipoMensaje.Informacion : TipoMensaje.Error,
                            $"Factura Id {intIdFacturaVenta.ToString(CultureInfo.InvariantCulture)} · status_code '{statusCoderSoenac}'");
                        return;
                    }

                    // Only PENDIENTE invoices get this far. A null column becomes an empty string,
                    // so the blank test below also covers DBNull.
                    string strJsonSoenac = fv.DT.Rows[0]["JsonSoenac"]?.ToString() ?? "";

                    // PENDIENTE sin JSON de envío: no hay con qué enviarla.
                    if (string.IsNullOrWhiteSpace(strJsonSoenac))
                    {
                        MostrarF6(
                            $"La factura {strNumeroFacturaVenta} no tiene guardados los datos con que se envía a la DIAN, " +
                            $"así que no se puede enviar.\n\nEnvíe una foto de este mensaje a soporte.",
                            TipoMensaje.Error,
                            $"Factura Id {intIdFacturaVenta.ToString(CultureInfo.InvariantCulture)} · status_code {statusCoderSoenac} · JSON de envío vacío");
                        return;
                    }

                    // Consultar la resolución a la que pertenece la factura
                    Logica.ResolucionesFacturasVenta rfv = new Logica.ResolucionesFacturasVenta();

                    // Asignar el Id extraido de la tabla factura de venta
                    rfv.Id = intIdResolucionFacturaVenta;

                    // Consultar los datos de la tabla
                    rfv.ConsultarResolucionesFacturaVenta(VariablesGlobales.Propietario);

                    // The resolution lookup uses the current owner. With no rows, the click ends
                    // before the token, the number or the JSON are used.
                    if (rfv.DT.Rows.Count == 0)
                    {
                        FrmMensaje.Error(this, "No se encontró la resolución de la factura.", null, "Enviar a DIAN");
                        return;
                    }

                    // Variables necesarias para consultar DIAN
                    int intTipoResolucion = Convert.ToInt32(rfv.DT.Rows[0]["Tipo"]);
                    // The prefix is joined back to the parsed number to build the document name
                    // that is sent.
                    string strPrefijo = rfv.DT.Rows[0]["Prefijo"].ToString();
                    string strNumero = strNumeroFacturaVenta;

                    // For example, number "FE1234" with prefix "FE" leaves "1234". A number that
                    // doesn't start with the prefix is kept whole and must still parse as an
                    // integer.
                    if (strNumeroFacturaVenta.StartsWith(strPrefijo))
                        strNumero = strNumeroFacturaVenta.Substring(strPrefijo.Length);

                    // The number is parsed with the invariant culture after trimming. With the
                    // number above, intNumero is 1234. Text such as "12A4" fails, is logged, gets
                    // its own message, and nothing is sent.
                    if (!int.TryParse(strNumero.Trim(),
                        System.Globalization.NumberStyles.Integer,
                        System.Globalization.CultureInfo.InvariantCulture,
                        out int intNumero))
                    {
                        LogBradavel.Escribir("ERROR",
                            $"F6: el número de la factura Id {intIdFacturaVenta} ({strNumeroFacturaVenta}, prefijo '{strPrefijo}') " +
                            $"no es un número electrónico");
                        FrmMensaje.Error(this,
                            TextosConfirmacionNumero.F6NumeroIlegible(
                                strNumeroFacturaVenta, strPrefijo),
                            null, "Enviar a DIAN");
                        return;
                    }

                    // Built from the untrimmed strNumero; with the example above it is "FE1234".
                    string strDocumento = strPrefijo + strNumero;

                    // Token de envío, tomado de los parámetros del sistema.
                    ParametrosSistema ps = new ParametrosSistema();
                    // The token is read from the first row of the system parameters. If there is
                    // no such row, the exception goes to the outer catch before anything is sent.
                    ps.ConsultarParametrosSistema();
                    string tokenSoenac = ps.DT.Rows[0]["TokenSoenac"].ToString();

                    // Clase registrada por el envío anterior sobre esta misma fila.
                    ClaseFallaEnvio claseDeLaFila = ClaseFallaEnvio.Desconocida;
                    // The class from an earlier send only guides how a later failure is read. A
                    // failed read is logged as a warning and the class stays Desconocida.
                    try
                    {
                        ReservaFacturaVenta reservaActualWeb = new SqlServerFacturaVentaBorradorRepository()
                            .ObtenerEstadoReserva(intIdFacturaVenta);

                        if (reservaActualWeb != null)
                            claseDeLaFila = DiagnosticoReserva.LeerClase(reservaActualWeb.RespuestaSoenac);
                    }
                    catch (Exception exDiagnosticoActual)
                    {
                        LogBradavel.Escribir("WARN",
                            "F6: no se pudo leer el diagnóstico de la factura Id " +
                            intIdFacturaVenta + ": " + exDiagnosticoActual.Message);
                    }

                    // This JSON is the baseline for two guards: the reread after the question and
                    // the conditional save before the POST.
                    string jsonActual = fv.DT.Rows[0]["JsonSoenac"]?.ToString() ?? "";
                    // A missing Fecha column, or a DBNull value, gives DateTime.MinValue.
                    DateTime fechaAnterior = fv.DT.Columns.Contains("Fecha") && fv.DT.Rows[0]["Fecha"] != DBNull.Value
                        ? Convert.ToDateTime(fv.DT.Rows[0]["Fecha"])
                        : DateTime.MinValue;

                    // The client id travels in the context and is passed on when an acceptance is
                    // registered.
                    int idClienteActual = Convert.ToInt32(fv.DT.Rows[0]["IdCliente"]);

                    // Datos capturados de la misma fila, para tomar la decisión de registro sobre estos
                    // valores y no repetir las consultas durante el envío.
                    ContextoEnvioF6 contexto = new ContextoEnvioF6
                    {
                        IdFactura = intIdFacturaVenta,
                        NumeroFactura = strNumeroFacturaVenta,
                        TipoResolucion = intTipoResolucion,
                        Prefijo = strPrefijo,
                        Numero = intNumero,
                        Documento = strDocumento,
                        JsonAnterior = jsonActual,
                        FechaAnterior = fechaAnterior,
                        Token = tokenSoenac,
                        IdCliente = idClienteActual,
                        ClaseDeLaFila = claseDeLaFila,
                        Sender = sender,
                        Args = e
                    };

                    // Identificador y PIN de software del POS, leídos de los parámetros del sistema.
                    if (intTipoResolucion == Convert.ToInt32(TiposResolucion.POS)
                        && !LeerIdentificadoresPos(ps.DT, contexto))
                    {
                        // LeerIdentificadoresPos puts the POS software id and PIN into the
                        // context. When it returns false, the click ends before the confirmation
                        // question.
                        return;
                    }

                    ResultadoMensaje dr = FrmMensaje.Pregunta(this,
                        "¿Está seguro de enviar la factura " + strNumeroFacturaVenta + " a la DIAN?\n\nEsta acción no se puede deshacer.",
                        "Confirmar Envío a DIAN");

                    // Any answer other than Si ends the click with nothing sent.
                    if (dr != ResultadoMensaje.Si)
                        return;

                    // Se relee la fila tras la pregunta: si otro proceso la anuló, la aceptó o cambió el
                    // documento, el envío se aborta.
                    SqlServerFacturaVentaBorradorRepository repositorioConfirmacion = new SqlServerFacturaVentaBorradorRepository();
                    // Stays null if the reread fails; then only the JSON guard on the save
                    // protects the send.
                    ReservaFacturaVenta confirmacion = null;
                    try
                    {
                        confirmacion = repositorioConfirmacion.ObtenerEstadoReserva(intIdFacturaVenta);
                    }
                    catch (Exception exConfirmacion)
                    {
                        LogBradavel.Escribir("WARN",
                            "F6: no se pudo releer la factura Id " + intIdFacturaVenta +
                            " después de la pregunta; sigue el envío con la guarda del JSON: " + exConfirmacion.Message);
                        // confirmacion queda null: vale la guarda de abajo, que compara el JSON guardado.
                    }

                    if (confirmacion != null)
                    {
                        // An annulment made during the question ends the click. The grid is
                        // searched again so the list shows the new state.
                        if (confirmacion.Anulado)
                        {
                            LogBradavel.Escribir("WARN",
                                "F6: la factura Id " + intIdFacturaVenta + " se anuló mientras se confirmaba el envío; no se consulta ni se envía");

                            MostrarF6(
                                TextosConfirmacionNumero.F6AnuladaEnOtroEquipo(contexto.Documento),
                                TipoMensaje.Error,
                                "La fila Id " + intIdFacturaVenta.ToString(CultureInfo.InvariantCulture) +
                                " tiene Anulado = 1 en la relectura posterior a la pregunta.");
                            btnBuscar_Click(sender, e);
                            return;
                        }

                        // Either test stops the send: a status that is no longer PENDIENTE after
                        // trimming, or a JSON that differs from the first read even by one
                        // character, since the comparison is ordinal.
                        if ((confirmacion.StatusCode ?? "").Trim() != "PENDIENTE"
                            || !string.Equals(confirmacion.JsonSoenac, jsonActual, StringComparison.Ordinal))
                        {
                            LogBradavel.Escribir("WARN",
                                "F6: la factura Id " + intIdFacturaVenta + " cambió mientras se confirmaba el envío " +
                                "(status_code " + confirmacion.StatusCode + "); no se consulta ni se envía");

                            // Si lo que cambió fue para aceptarse, el mensaje lo dice aparte.
                            if (!MostrarSiYaFueAceptadaF6(contexto))
                            {
                                // Used only when MostrarSiYaFueAceptadaF6 returns false, that is,
                                // when it has not already shown an acceptance message.
                                MostrarF6(
                                    TextosConfirmacionNumero.F6CambioEnOtroEquipo(contexto.Documento),
                                    TipoMensaje.Error,
                                    $"La fila Id {intIdFacturaVenta.ToString(CultureInfo.InvariantCulture)} cambió mientras se confirmaba el envío " +
                                    $"(status_code {confirmacion.StatusCode}).");
                            }
                            // The search is run again so the grid shows the row as changed
                            // elsewhere.
                            btnBuscar_Click(sender, e);
                            return;
                        }

                        // La clase de la relectura reemplaza la de la lectura previa.
                        contexto.ClaseDeLaFila = DiagnosticoReserva.LeerClase(confirmacion.RespuestaSoenac);
                    }

                    // Dirección de envío según el tipo de resolución; cualquier otro tipo queda vacía.
                    string strUrlEmision = "";
                    // The base address comes from the SoenacUrl app setting, with a built-in
                    // default. Electronica and POS resolutions use different paths. Any other type
                    // leaves the address empty, and that empty value is what reaches the sender.
                    if (intTipoResolucion == Convert.ToInt32(TiposResolucion.Electronica))
                        strUrlEmision = (System.Configuration.ConfigurationManager.AppSettings["SoenacUrl"] ?? "https://dacn.apifacturacionelectronica.xyz") + "/api/ubl2.1/invoice";
                    else if (intTipoResolucion == Convert.ToInt32(TiposResolucion.POS))
                        strUrlEmision = (System.Configuration.ConfigurationManager.AppSettings["SoenacUrl"] ?? "https://dacn.apifacturacionelectronica.xyz") + "/api/ubl2.1/pos";

                    // El finally restablece el cursor y el botón en cualquier salida.
                    Cursor = Cursors.WaitCursor;
                    // The button stays disabled during the LOGS check, the save and the POST. The
                    // finally block re-enables it.
                    btnEnviarADian.Enabled = false;
                    // From here on, an exception is reported as a failure during the query, send
                    // or registration. A network failure adds that the invoice stays PENDIENTE.
                    envioRealSolicitado = true;

                    // Consulta previa de LOGS: el documento pudo quedar aceptado en un envío anterior.
                    ResultadoLogs resultadoLogs = ConsultarLogsF6(contexto,
                        TextosConfirmacionNumero.F6Prechequeo(contexto.Documento),
                        jsonActual, "Enviar a DIAN");

                    // The final true is passed to ResolverResultadoLogsF6 along with the baseline
                    // JSON and date. A Resuelto result ends the click, and the grid is refreshed
                    // only when the context says the row was written.
                    if (ResolverResultadoLogsF6(resultadoLogs, contexto, jsonActual, fechaAnterior, true) == DecisionF6.Resuelto)
                    {
                        if (contexto.FilaEscrita) btnBuscar_Click(sender, e);
                        return;
                    }

                    // The round trip through text drops fractions of a second. The same value then
                    // feeds the JSON date and time, the saved row and the sender, so they agree to
                    // the second.
                    DateTime fechaActual = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    string strFechaActual = fechaActual.ToString("yyyy-MM-dd");
                    string strHoraActual = fechaActual.ToString("HH:mm:ss");

                    // Fecha y hora del envío; vencimientos solo donde el Json los declara.
                    dynamic objFacturaVenta = JsonConvert.DeserializeObject(jsonActual);

                    // The date and time are always overwritten with today's. Other fields of the
                    // saved JSON are kept as they are.
                    objFacturaVenta.date = strFechaActual;
                    objFacturaVenta.time = strHoraActual;

                    // due_date is replaced only when the JSON already has one. A JSON without it
                    // stays without it.
                    if (objFacturaVenta.due_date != null)
                        objFacturaVenta.due_date = strFechaActual;

                    if (objFacturaVenta.payment_forms != null)
                    {
                        // Each payment form that declares a due date gets today's date; forms
                        // without one are left alone.
                        foreach (dynamic pmForm in objFacturaVenta.payment_forms)
                        {
                            if (pmForm.payment_due_date != null)
                                pmForm.payment_due_date = strFechaActual;
                        }
                    }

                    // Identificador y PIN de software del POS en el environment del documento.
                    if (intTipoResolucion == Convert.ToInt32(TiposResolucion.POS))
                    {
                        // A POS document that has no environment object gets an empty one, so the
                        // id and PIN can be set on it.
                        if (objFacturaVenta.environment == null)
                        {
                            objFacturaVenta.environment = new JObject();
                        }

                        objFacturaVenta.environment.id = contexto.IdSoftwarePos;
                        objFacturaVenta.environment.pin = contexto.PinSoftwarePos;
                    }

                    // Serialized once. This same text is saved to the row, stored in the context,
                    // and posted.
                    string jsonActualizado = JsonConvert.SerializeObject(objFacturaVenta);
                    contexto.JsonActualizado = jsonActualizado;
                    contexto.FechaActual = fechaActual;

                    // El JSON del envío se guarda antes del POST, con la guarda del JSON anterior.
                    SqlServerFacturaVentaBorradorRepository repositorioEnvio = new SqlServerFacturaVentaBorradorRepository();
                    int intFilasGuardadas;

                    try
                    {
                        // The save is conditional on the row still holding contexto.JsonAnterior,
                        // and it returns the number of rows written. The draft resolution id is
                        // passed along as well.
                        intFilasGuardadas = repositorioEnvio.ActualizarJsonEnviado(
                            intIdFacturaVenta, jsonActualizado, fechaActual, VariablesGlobales.IdUsuario,
                            IdResolucionBorradorF6, contexto.JsonAnterior);
                    }
                    catch (Exception exGuardadoPrevio)
                    {
                        // A failed save ends the click before the POST, so nothing goes to DIAN.
                        // The finally block still restores the cursor and the button.
                        LogBradavel.Escribir("ERROR",
                            "F6: no se pudo guardar en la factura Id " + intIdFacturaVenta + " (" + numeroListado +
                            ") el documento que se iba a enviar; no se envió nada: " + exGuardadoPrevio);
                        FrmMensaje.Mostrar(this, MensajeConfig.Crear()
                            .ConTitulo("Enviar a DIAN")
                            .ConMensaje("No fue posible guardar en la factura los datos con que se envía a la DIAN. " +
                                "No se envió nada a la DIAN; inténtelo de nuevo.")
                            .ComoError()
                            .ConDetalleTecnico(exGuardadoPrevio.Message)
                            .MostrandoDetalleTecnico()
                            .ConAnchoMaximo(600));
                        return;
                    }

                    // Any count other than 1, typically 0 when another machine changed the status
                    // or the JSON, stops the send even though the earlier reread passed.
                    if (intFilasGuardadas != 1)
                    {
                        // El estado ya no es PENDIENTE o otro equipo guardó otro JSON: no se envía.
                        LogBradavel.Escribir("WARN",
                            "F6: la factura Id " + intIdFacturaVenta + " ya no es PENDIENTE o su JSON cambió al guardar " +
                            "el de este envío; no se envía (" + intFilasGuardadas + " filas)");

                        if (!MostrarSiYaFueAceptadaF6(contexto))
                        {
                            MostrarF6(
                                TextosConfirmacionNumero.F6CambioEnOtroEquipo(contexto.Documento),
                                TipoMensaje.Error,
                                $"La fila Id {intIdFacturaVenta.ToString(CultureInfo.InvariantCulture)} ya no es PENDIENTE o su JSON cambió " +
                                $"({intFilasGuardadas.ToString(CultureInfo.InvariantCulture)} filas escritas).");
                        }
                        btnBuscar_Click(sender, e);
                        return;
                    }

                    string mensajeProgreso = TextosConfirmacionNumero.F6Enviando(contexto.Documento);

                    // The POST runs while a progress window shows the document being sent. Its
                    // result is used only after the call returns.
                    RespuestaSoenacModel respuesta = EsperaConProgreso.Ejecutar(this, "Enviar a DIAN", mensajeProgreso, 0, reporter =>
                        Utilidadess.EnviarInformacionSoenac(
                            strUrlEmision,
                            jsonActualizado,
                            tokenSoenac,
                            strPrefijo,
                            strNumero,
                            fechaActual,
                            true,
                            true,
                            false));

                    // El mismo CUFE sobre un documento distinto de esta fila reemplaza el resultado.
                    respuesta = GuardaCufeUnico.ReemplazarSiDuplicado(respuesta, intIdFacturaVenta);

                    // is_valid is compared with true, so null counts as a failure just like false.
                    if (respuesta.is_valid == true)
                        RegistrarEnvioAceptadoF6(intIdFacturaVenta, strNumeroFacturaVenta, respuesta,
                            jsonActualizado, fechaActual, tokenSoenac, contexto.IdCliente,
                            sender, e, "aceptado (F6)", ModoRegistroF6.EnvioF6, false);
                    else
                    {
                        // The failure handler uses the class saved in the context. The grid is
                        // refreshed only if the handler wrote to the row.
                        ResolverFallaEnvioF6(respuesta, contexto);

                        if (contexto.FilaEscrita) btnBuscar_Click(sender, e);
                    }
                }
                catch (Exception ex)
                {
                    // The network check changes both the log context and the message shown to the
                    // user.
                    bool esFallaDeRed = EsFallaDeRed(ex);
                    // For example, id 15, number "FE1234", send started and a network failure give
                    // "factura Id 15 (FE1234), durante la consulta, el envío o el registro, falla
                    // de red". With idListado still 0, the text says the invoice is unidentified.
                    string contextoError = (idListado > 0
                        ? $"factura Id {idListado.ToString(CultureInfo.InvariantCulture)}{(string.IsNullOrEmpty(numeroListado) ? "" : " (" + numeroListado + ")")}"
                        : "factura sin identificar")
                        + ", " + (_f6AceptadaRegistrada
                            ? "después de registrar la aceptación ('00'): QR o fecha sin guardar"
                            : envioRealSolicitado ? "durante la consulta, el envío o el registro" : "antes de consultar o enviar")
                        + (esFallaDeRed ? ", falla de red" : "");

                    LogBradavel.Escribir("ERROR",
                        $"F6: error en Enviar a DIAN ({contextoError}): {ex}");

                    // The message is chosen in order: an acceptance already registered comes
                    // first, then a network failure, then whether the real send had started.
                    string mensajeUsuarioError = _f6AceptadaRegistrada
                        ? TextosConfirmacionNumero.F6ErrorTrasRegistrarAceptada(numeroListado)
                        : esFallaDeRed
                            ? Utilidades.SoenacErrorHelper.ProcesarErrorConexion(
                                ex, null, "", "", "", "Cliente").MensajeUsuario
                            + "\n\n" + (envioRealSolicitado
                                ? "La factura permanece PENDIENTE; cuando vuelva la conexión use F6 " +
                                  "de nuevo: Bradavel consultará primero si el documento ya quedó aceptado."
                                : "No se envió nada a la DIAN.")
                            : envioRealSolicitado
                                ? TextosConfirmacionNumero.F6ErrorDuranteElEnvio(numeroListado)
                                : TextosConfirmacionNumero.F6ErrorAntesDeEnviar(numeroListado);

                    // The user gets the chosen message, and the technical detail carries the
                    // context plus the full exception.
                    MostrarF6(
                        mensajeUsuarioError,
                        TipoMensaje.Error,
                        $"Enviar a DIAN: {contextoError}{Environment.NewLine}{ex}");
                }
                finally
                {
                    // The finally block runs on every exit, including early returns before the
                    // cursor was changed, so the button ends enabled on any path.
                    Cursor = Cursors.Default;
                    btnEnviarADian.Enabled = true;
                }
            }
        }
        #endregion
    }
}
