using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Logica;
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using FacturacionWindows.Progreso;
using FacturacionWindows.Repositories;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        #region F8/F9 - Documentos pendientes de resolver a mano

        /// <summary>
        /// Decide qué hacer cuando Bradavel no tiene el número en una factura PENDIENTE, a partir
        /// de la consulta a logs: si la DIAN ya lo aceptó, lo registra como aceptado.
        /// </summary>
        /// <param name="objLogs">Resultado de la consulta a logs.</param>
        /// <param name="objContexto">Lo que BtnEnviarDian ya tiene resuelto.</param>
        /// <param name="objReserva">La fila leída con ObtenerEstadoReserva.</param>
        /// <param name="enuAccion">Qué se hará con la factura: cambia los textos y, al verificar, lo que se hace con ella.</param>
        /// <param name="strTitulo">Título de los mensajes.</param>
        /// <param name="strTecla">La tecla, para el texto de la falla.</param>
        /// <param name="strDetalle">Código, estado y motivo, para mostrarlos si falla.</param>
        /// <param name="strNotaLog">Nota corta para la fila del log unificado.</param>
        /// <returns>Qué pasó y, según eso, qué hacer con el búfer de logs.</returns>
        private DesenlacePendienteSinConcluir DecidirPendienteSinConcluir(ResultadoLogs objLogs, ContextoEnvioF6 objContexto, ReservaFacturaVenta objReserva, AccionSobrePendiente enuAccion, string strTitulo, string strTecla, string strDetalle, out string strNotaLog)
        {
            string strDocumento = objContexto.Documento;
            strNotaLog = "";
            // Anular corresponds to the F9 texts. The other two actions are told apart where
            // needed through enuAccion.
            bool blnFalloLasRetenidas = enuAccion == AccionSobrePendiente.Anular;

            switch (objLogs.Estado)
            {
                case EstadoLogs.AceptadoPropio:
                    return RegistrarPendienteYaAceptada(objLogs, objContexto, enuAccion, strTitulo, strTecla, strDetalle, out strNotaLog);
                case EstadoLogs.AceptadoAjeno:
                    // Se relee la fila: otro equipo pudo haberla registrado ya como aceptada.
                    ReservaFacturaVenta objFilaAhora = null;
                    try { objFilaAhora = new SqlServerFacturaVentaBorradorRepository().ObtenerEstadoReserva(objContexto.IdFactura); }
                    catch (Exception ex) { LogBradavel.Escribir("WARN", strTecla + ": no se pudo releer la factura Id " + objContexto.IdFactura + ": " + ex.Message); }
                    // Only a trimmed "00" counts as already registered. A failed reread leaves
                    // objFilaAhora null and falls through to the comparison checks below.
                    if (objFilaAhora != null && (objFilaAhora.StatusCode ?? "").Trim() == "00")
                    {
                        strNotaLog = "ya registrada por otro equipo";
                        string strDetalleYa = strDetalle + Environment.NewLine + "La fila Id " + objContexto.IdFactura.ToString(CultureInfo.InvariantCulture) + " ya tiene status_code 00.";
                        // When verifying, the row is reported as accepted even though the user
                        // expected a pending, possibly annulled one. This is shown as an error and
                        // the list is refreshed.
                        if (enuAccion == AccionSobrePendiente.Verificar)
                        {
                            MostrarPendienteSinConcluir(strTitulo, TextosConfirmacionNumero.PendienteAnuladaAceptada(strDocumento), TipoMensaje.Error, strDetalleYa + (objFilaAhora.Anulado ? " Anulado = 1." : ""));
                            btnBuscar_Click(objContexto.Sender, objContexto.Args);
                            return DesenlacePendienteSinConcluir.AceptadaRegistrada;
                        }
                        string strTextoAceptada = blnFalloLasRetenidas ? TextosConfirmacionNumero.F9PendienteYaAceptada(strDocumento, true) : TextosConfirmacionNumero.F8PendienteYaAceptada(strDocumento, true);
                        MostrarPendienteSinConcluir(strTitulo, strTextoAceptada, TipoMensaje.Informacion, strDetalleYa);
                        return DesenlacePendienteSinConcluir.AceptadaRegistrada;
                    }
                    // Un aceptado que no se puede comparar, o que solo difiere en la hora, no se da
                    // por propio ni por ajeno: el número queda bloqueado.
                    if (objLogs.AceptadoNoComparable || objLogs.SoloDifiereFechaHora)
                    {
                        strNotaLog = (objLogs.AceptadoNoComparable ? "aceptado que no se puede comparar" : "aceptado con el mismo cliente y total pero otra hora");
                        MostrarPendienteSinConcluir(strTitulo, TextosConfirmacionNumero.PendienteSinConfirmar(strDocumento, strTecla, false), TipoMensaje.Error, strDetalle);
                        return DesenlacePendienteSinConcluir.Bloqueado;
                    }
                    LogBradavel.Escribir("WARN", strTecla + ": " + strDocumento + " ya existe en la DIAN con otro documento: " + objLogs.Motivo);
                    strNotaLog = "el número lo tiene otro documento";
                    // No message is shown here. The caller continues as if the DIAN did not hold
                    // this invoice, and the warning goes only to the log.
                    return DesenlacePendienteSinConcluir.LaDianNoLaTiene;
                case EstadoLogs.EnProceso:
                    MostrarPendienteSinConcluir(strTitulo, PendienteEnValidacionPorAccion(strDocumento, HorasDesdeElUltimoEnvioF6(objContexto), enuAccion), TipoMensaje.Error, strDetalle);
                    return DesenlacePendienteSinConcluir.Bloqueado;
                case EstadoLogs.Pendiente:
                    // Si el último envío encontró la DIAN lenta o fuera de servicio, se remite al F6.
                    if (enuAccion != AccionSobrePendiente.Verificar && !objReserva.Anulado && objLogs.EsDeEsteEnvio && FirmaRespuestaSoenac.EsDianLentaOFueraDeServicio(objLogs.Entrada))
                    {
                        strNotaLog = "DIAN lenta o fuera de servicio en el último envío: se manda al F6";
                        MostrarPendienteSinConcluir(strTitulo, blnFalloLasRetenidas ? TextosConfirmacionNumero.F9PendienteLentaUsarF6(strDocumento) : TextosConfirmacionNumero.F8PendienteLentaUsarF6(strDocumento), TipoMensaje.Error, strDetalle);
                        return DesenlacePendienteSinConcluir.Bloqueado;
                    }
                    int intHoras = HorasDesdeElUltimoEnvioF6(objContexto);
                    // The choice of text follows the action: Anular uses F9 texts, Verificar uses
                    // F6 texts for an annulled pending invoice, and everything else uses F8 texts.
                    string strMensaje = blnFalloLasRetenidas ? TextosConfirmacionNumero.F9PendienteSinEstado(strDocumento, intHoras, objLogs.EsDeEsteEnvio) : enuAccion == AccionSobrePendiente.Verificar ? TextosConfirmacionNumero.F6PendienteAnuladaSinEstado(strDocumento, intHoras, objLogs.EsDeEsteEnvio) : TextosConfirmacionNumero.F8PendienteSinEstado(strDocumento, intHoras, objLogs.EsDeEsteEnvio);
                    MostrarPendienteSinConcluir(strTitulo, strMensaje, TipoMensaje.Error, strDetalle);
                    return DesenlacePendienteSinConcluir.Bloqueado;
                case EstadoLogs.NumeroYaProcesado:
                    MostrarPendienteSinConcluir(strTitulo, TextosConfirmacionNumero.PendienteSinConfirmar(strDocumento, strTecla, false), TipoMensaje.Error, strDetalle);
                    return DesenlacePendienteSinConcluir.Bloqueado;
                case EstadoLogs.RechazadoPropio:
                    // No hay error que mostrar: BtnEnviarDian sigue con el diagnóstico F4/F7 para otra página.
                    return DesenlacePendienteSinConcluir.LaDianNoLaTiene;
                case EstadoLogs.SoloRechazados:
                case EstadoLogs.SinRegistro:
                    // Sin registro en logs: algunas clases de falla nunca liberan el número por tiempo.
                    if (ReglasConfirmacionNumero.NuncaLiberaPorTiempo(objContexto.ClaseDeLaFila))
                    {
                        // These classes keep the number blocked no matter how much time has
                        // passed. Only the EnProceso class gets the "still in validation" text.
                        strNotaLog = "sin registro, con el último envío en " + ClasesFallaEnvio.ACodigo(objContexto.ClaseDeLaFila);
                        MostrarPendienteSinConcluir(strTitulo, objContexto.ClaseDeLaFila == ClaseFallaEnvio.EnProceso ? PendienteEnValidacionPorAccion(strDocumento, HorasDesdeElUltimoEnvioF6(objContexto), enuAccion) : TextosConfirmacionNumero.PendienteSinConfirmar(strDocumento, strTecla, false), TipoMensaje.Error, strDetalle);
                        return DesenlacePendienteSinConcluir.Bloqueado;
                    }
                    // The moment stored in the diagnostic is preferred. When it is absent, the
                    // invoice date is used instead, which the detail text marks as "(Fecha de la
                    // factura)".
                    DateTime? momentoUltimoEnvio = DiagnosticoReserva.LeerMomento(objReserva.RespuestaSoenac);
                    DateTime moUltimoEnvio = momentoUltimoEnvio ?? objContexto.FechaAnterior;
                    // Outside the log window, an empty log cannot prove the DIAN lacks the number.
                    // The invoice therefore stays blocked instead of being released.
                    if (!ReglasConfirmacionNumero.DentroDeLaVentanaDeLogs(moUltimoEnvio, DateTime.Now))
                    {
                        strNotaLog = "sin registro, con el último envío del " + moUltimoEnvio.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + ", fuera de la ventana de " + 30.ToString(CultureInfo.InvariantCulture) + " días (I-4)";
                        MostrarPendienteSinConcluir(strTitulo, TextosConfirmacionNumero.PendienteFueraDeLaVentana(strDocumento, moUltimoEnvio, strTecla), TipoMensaje.Error, strDetalle + Environment.NewLine + "Último envío: " + moUltimoEnvio.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture) + (momentoUltimoEnvio == null ? " (Fecha de la factura)" : " (hora del equipo que lo hizo)") + "; ventana de la consulta: " + 30.ToString(CultureInfo.InvariantCulture) + " días (I-4)");
                        return DesenlacePendienteSinConcluir.Bloqueado;
                    }
                    // La edad mínima de la clase más la duración máxima del F6.
                    int intEdadMinima = ReglasConfirmacionNumero.EdadMinimaSegundos(objContexto.ClaseDeLaFila) + SEGUNDOS_MAXIMOS_ENVIO_F6;
                    if (objReserva.SegundosDesdeModifico < intEdadMinima)
                    {
                        strNotaLog = "sin registro, recién enviada (" + objReserva.SegundosDesdeModifico.ToString(CultureInfo.InvariantCulture) + " s de " + intEdadMinima.ToString(CultureInfo.InvariantCulture) + ")";
                        // The "try again at" time is this machine's now plus the seconds still
                        // missing. If the minimum is 200 and the row is 150 s old, that is now +
                        // 50 s.
                        MostrarPendienteSinConcluir(strTitulo, TextosConfirmacionNumero.PendienteRecienEnviada(strDocumento, DateTime.Now.AddSeconds(intEdadMinima - objReserva.SegundosDesdeModifico), strTecla), TipoMensaje.Error, strDetalle + Environment.NewLine + "Segundos desde el inicio del último envío (reloj del servidor): " + objReserva.SegundosDesdeModifico.ToString(CultureInfo.InvariantCulture) + "; mínimo: " + intEdadMinima.ToString(CultureInfo.InvariantCulture) + " (edad mínima de la clase + duración máxima del envío)");
                        return DesenlacePendienteSinConcluir.Bloqueado;
                    }
                    // Reaching here means no log record, inside the window and older than the
                    // minimum age. Only under those conditions is the DIAN taken not to have the
                    // invoice.
                    return DesenlacePendienteSinConcluir.LaDianNoLaTiene;
                default:
                    // Any unlisted state, including a failed query, blocks the number and reports
                    // that the consultation did not conclude.
                    MostrarPendienteSinConcluir(strTitulo, TextosConfirmacionNumero.PendienteSinConsulta(strDocumento, objLogs, strTecla), TipoMensaje.Error, strDetalle);
                    return DesenlacePendienteSinConcluir.Bloqueado;
            }
        }

        /// <summary>
        /// El texto del número aún en validación en la DIAN, según la acción.
        /// </summary>
        private static string PendienteEnValidacionPorAccion(string strDocumento, int intHoras, AccionSobrePendiente enuAccion)
        {
            if (enuAccion == AccionSobrePendiente.Anular) return TextosConfirmacionNumero.F9PendienteEnValidacion(strDocumento, intHoras);
            return enuAccion == AccionSobrePendiente.Verificar ? TextosConfirmacionNumero.F6PendienteAnuladaEnValidacion(strDocumento, intHoras) : TextosConfirmacionNumero.F8PendienteEnValidacion(strDocumento, intHoras);
        }

        /// <summary>
        /// La DIAN ya aceptó este mismo documento: se registra como aceptado (al anular, se anula
        /// después). Si la guarda de CUFE no lo permite o el registro falla, queda Bloqueado.
        /// </summary>
        private DesenlacePendienteSinConcluir RegistrarPendienteYaAceptada(ResultadoLogs objLogs, ContextoEnvioF6 objContexto, AccionSobrePendiente enuAccion, string strTitulo, string strTecla, string strDetalle, out string strNotaLog)
        {
            string strDocumento = objContexto.Documento;
            bool blnAnularLuego = enuAccion == AccionSobrePendiente.Anular;
            bool blnVerificarLuego = enuAccion == AccionSobrePendiente.Verificar;
            // Only an entry that the CUFE guard returns with is_valid true is registered. Anything
            // else, including a replaced duplicate that is not valid, leaves the number blocked.
            RespuestaSoenacModel objAceptado = GuardaCufeUnico.ReemplazarSiDuplicado(objLogs.Entrada, objContexto.IdFactura);
            if (objAceptado.is_valid != true)
            {
                strNotaLog = "la guarda de CUFE no dejó registrar el aceptado";
                MostrarPendienteSinConcluir(strTitulo, TextosConfirmacionNumero.PendienteSinConfirmar(strDocumento, strTecla, false), TipoMensaje.Error, strDetalle + Environment.NewLine + "Guarda de CUFE: clase " + ClasesFallaEnvio.ACodigo(ClasesFallaEnvio.ClasificarRespuesta(objAceptado, strDocumento)) + " · uuid: " + (objLogs.Entrada?.uuid ?? ""));
                return DesenlacePendienteSinConcluir.Bloqueado;
            }

            string strNota = blnAnularLuego ? "aceptado (F9: la DIAN ya lo tenía; registrado antes de anular)" : blnVerificarLuego ? "aceptado (F6: la DIAN ya lo tenía; PENDIENTE anulada en Bradavel)" : "aceptado (F8: la DIAN ya lo tenía; registrado en lugar de reutilizar)";
            bool blnAnulada;
            try
            {
                // The DIAN entry's issue_date takes precedence over the date of the previous
                // attempt. The mode follows the action: Anular registers then annuls, Verificar
                // annuls without verifying, and otherwise it only registers.
                blnAnulada = RegistrarEnvioAceptadoF6(objContexto.IdFactura, objContexto.NumeroFactura, objAceptado, objContexto.JsonAnterior, objLogs.Entrada.issue_date ?? objContexto.FechaAnterior, objContexto.Token, objContexto.IdCliente, objContexto.Sender, objContexto.Args, strNota, blnAnularLuego ? ModoRegistroF6.RegistrarYAnular : blnVerificarLuego ? ModoRegistroF6.RegistrarYAnularSinVerificar : ModoRegistroF6.SoloRegistrar, blnVerificarLuego);
            }
            catch (Exception ex)
            {
                // Only a failure after the row reached '00' is handled here. Any earlier exception
                // propagates to the caller, because the invoice was never registered and nothing
                // should claim otherwise.
                if (!_f6AceptadaRegistrada) throw;
                // La factura ya quedó aceptada ('00'): lo que falló fue el registro del QR o la fecha.
                LogBradavel.Escribir("ERROR", strTecla + ": la factura Id " + objContexto.IdFactura + " (" + strDocumento + ") quedó aceptada ('00') pero falló el registro de QR/fecha: " + ex);
                strNotaLog = "registrada ('00'), con la falla del QR o la fecha";
                MostrarPendienteSinConcluir(strTitulo, TextosConfirmacionNumero.F6ErrorTrasRegistrarAceptada(strDocumento), TipoMensaje.Error, ex.ToString());
                return DesenlacePendienteSinConcluir.Bloqueado;
            }
            // A false result means the row was registered as '00' but is annulled in Bradavel. No
            // message is shown here; the caller only receives Bloqueado and the log note.
            if (!blnAnulada)
            {
                strNotaLog = "registrada ('00'), pero está anulada en Bradavel";
                return DesenlacePendienteSinConcluir.Bloqueado;
            }
            strNotaLog = strNota;
            string strTextoRegistrada = blnAnularLuego ? TextosConfirmacionNumero.F9PendienteYaAceptada(strDocumento, false) : TextosConfirmacionNumero.F8PendienteYaAceptada(strDocumento, false);
            MostrarPendienteSinConcluir(strTitulo, strTextoRegistrada, blnAnularLuego ? TipoMensaje.Informacion : TipoMensaje.Advertencia, strDetalle + Environment.NewLine + "CUFE registrado: " + objAceptado.uuid);
            IngresarFacturasVenta.MostrarAvisoPosterior(this, _avisoCorreoF6);
            // The pending mail notice is cleared after being shown, so a later acceptance in the
            // same form does not show it again.
            _avisoCorreoF6 = null;
            return DesenlacePendienteSinConcluir.AceptadaRegistrada;
        }

        /// <summary>
        /// Registra cómo terminó un envío F6 que no volvió 00: clasifica la falla, guarda el
        /// diagnóstico en la fila y, según la clase, consulta logs o muestra el error.
        /// </summary>
        private void ResolverFallaEnvioF6(RespuestaSoenacModel objRespuesta, ContextoEnvioF6 objContexto)
        {
            ClaseFallaEnvio enuClase = ClasesFallaEnvio.ClasificarRespuesta(objRespuesta, objContexto.Documento);
            // The diagnostic is written before any branching. The failure stays recorded on the
            // row even if the later log query or message is interrupted.
            bool blnSeEscribioElDiagnostico = EscribirDiagnosticoPendiente(objContexto, enuClase, objRespuesta.CodigoHttp, objRespuesta.EstadoWebException, objContexto.Documento + ": " + TextoDelDiagnosticoF6(objRespuesta, enuClase), objRespuesta.CuerpoRespuesta);
            LogBradavel.Escribir("WARN", "F6: la factura Id " + objContexto.IdFactura + " (" + objContexto.Documento + ") no quedó aceptada: clase " + ClasesFallaEnvio.ACodigo(enuClase) + " | http=" + objRespuesta.CodigoHttp + " | " + DiagnosticoReserva.Sanear(TextoDelDiagnosticoF6(objRespuesta, enuClase)));

            // Si el diagnóstico no se escribió, la fila ya no es PENDIENTE: puede que ya esté aceptada.
            if (!blnSeEscribioElDiagnostico && MostrarSiYaFueAceptadaF6(objContexto)) return;

            switch (enuClase)
            {
                case ClaseFallaEnvio.EnProceso:
                    MostrarF6(TextosConfirmacionNumero.F6PendienteEnProceso(objContexto.Documento, 0), TipoMensaje.Informacion, DetalleRespuestaF6(objRespuesta, enuClase));
                    break;

                case ClaseFallaEnvio.NumeroYaProcesado:
                    // A "number already processed" response does not go through the 25-second
                    // retry loop. It is queried once and then arbitrated.
                    ArbitrarRegla90EnF6(objRespuesta, objContexto);
                    break;

                case ClaseFallaEnvio.TimeoutPasarela:
                case ClaseFallaEnvio.Timeout:
                case ClaseFallaEnvio.DianLenta:
                case ClaseFallaEnvio.Desfase:
                case ClaseFallaEnvio.RespuestaIlegible:
                case ClaseFallaEnvio.Excepcion:
                    // El envío pudo haberse completado pese a lo que se recibió: se consultan los
                    // logs antes de dejar la factura pendiente y se repite hasta unos 25 segundos
                    // para esperar el estado final de la DIAN.
                    ConfirmarTrasFallaF6(objRespuesta, objContexto, enuClase);
                    break;

                case ClaseFallaEnvio.Desconocida:
                    // Un "99" de este mismo envío se muestra como error; cualquier otra respuesta
                    // se confirma en logs.
                    if (EsNoventaYNueveDeEsteEnvioF6(objRespuesta, objContexto)) MostrarErrorEnvioF6(objRespuesta, objContexto.IdFactura, objContexto.Documento, enuClase, null);
                    else ConfirmarTrasFallaF6(objRespuesta, objContexto, enuClase);
                    break;

                default:
                    MostrarErrorEnvioF6(objRespuesta, objContexto.IdFactura, objContexto.Documento, enuClase, null);
                    break;
            }
        }

        /// <summary>
        /// La respuesta es un "99" de este envío que no dice que el número ya fue procesado.
        /// </summary>
        private static bool EsNoventaYNueveDeEsteEnvioF6(RespuestaSoenacModel objRespuesta, ContextoEnvioF6 objContexto)
        {
            string strNumeroRespuesta = (objRespuesta.number ?? "").Trim();
            // A 99 whose number is empty is also treated as this send's own 99. A different number
            // sends the response to ConfirmarTrasFallaF6 instead of showing it as an error.
            return (objRespuesta.status_code ?? "").Trim() == "99" && !FirmaRespuestaSoenac.DiceNumeroYaProcesado(objRespuesta) && (strNumeroRespuesta.Length == 0 || string.Equals(strNumeroRespuesta, (objContexto.Documento ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Tras una falla no concluyente, consulta los logs durante unos 25 segundos para saber en
        /// qué quedó la factura.
        /// </summary>
        private void ConfirmarTrasFallaF6(RespuestaSoenacModel objRespuesta, ContextoEnvioF6 objContexto, ClaseFallaEnvio enuClase)
        {
            string strMensaje = TextosConfirmacionNumero.MensajeConsultaTrasFalla(enuClase, objContexto.Documento);
            ResultadoLogs objLogs = EsperaConProgreso.Ejecutar(this, "Enviar a DIAN", strMensaje, 30, (reporter) =>
            {
                Stopwatch swLogs = Stopwatch.StartNew();
                ResultadoLogs objUltimo = null;
                int intIntento = 0;
                while (true)
                {
                    intIntento++;
                    reporter.ReportarProgreso(-1, strMensaje, TextosConfirmacionNumero.DetalleIntento(intIntento, objUltimo));
                    objUltimo = ConsultaLogsSoenac.ConsultarLogsSoenac(objContexto.Prefijo, objContexto.Numero, objContexto.JsonActualizado, 15000);
                    reporter.ReportarProgreso(-1, strMensaje, TextosConfirmacionNumero.DetalleIntento(intIntento, objUltimo));
                    // Se sale con un estado concluyente o pasados 25 segundos.
                    if (EsConcluyenteF6(objUltimo.Estado)) break;
                    // This bounds the time spent starting new attempts, not the total time. Each
                    // query may block up to 15000 ms, so an attempt started at 24 s can end near
                    // 39 s. Attempts start at about 0, 5 and 10 s plus query time. The progress
                    // window is given 30.
                    if (swLogs.ElapsedMilliseconds >= 25000) break;
                    Thread.Sleep(5000);
                }
                return objUltimo;
            });

            DecisionF6 enuDecision = ResolverResultadoLogsF6(objLogs, objContexto, objContexto.JsonActualizado, objContexto.FechaActual, false);
            // If the decision is anything other than Resuelto, the outcome has not been shown to
            // the user yet. One of the two branches below must show it.
            if (enuDecision == DecisionF6.Resuelto) return;

            // Sin resolver: con el número ya procesado se cierra por la regla 90; si no, se muestra la falla.
            if (objLogs.Estado == EstadoLogs.NumeroYaProcesado) CerrarRegla90SinAclararF6(objRespuesta, enuClase, objContexto, objLogs);
            else MostrarErrorEnvioF6(objRespuesta, objContexto.IdFactura, objContexto.Documento, enuClase, objLogs);
        }

        /// <summary>
        /// Los estados de logs con los que deja de repetirse la consulta.
        /// </summary>
        private static bool EsConcluyenteF6(EstadoLogs enuEstado)
        {
            switch (enuEstado)
            {
                case EstadoLogs.AceptadoPropio:
                case EstadoLogs.AceptadoAjeno:
                case EstadoLogs.EnProceso:
                case EstadoLogs.NumeroYaProcesado:
                case EstadoLogs.RechazadoPropio:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// La DIAN respondió que el número ya fue procesado: se consultan los logs para decidir y,
        /// si no aclaran nada, se cierra por la regla 90.
        /// </summary>
        private void ArbitrarRegla90EnF6(RespuestaSoenacModel objRespuesta, ContextoEnvioF6 objContexto)
        {
            ResultadoLogs objLogs = ConsultarLogsF6(objContexto, TextosConfirmacionNumero.MensajeConsultaTrasFalla(ClaseFallaEnvio.NumeroYaProcesado, objContexto.Documento), objContexto.JsonActualizado, "Enviar a DIAN");

            // Otra entrada en proceso que no es la de este JSON: si la fila no vuelve al JSON
            // anterior y ya quedó aceptada, no hay más que hacer.
            if (objLogs.Estado == EstadoLogs.EnProceso && !ConsultaLogsSoenac.EsEntradaDeEsteJson(objLogs.Entrada, objContexto.Prefijo, objContexto.Numero, objContexto.JsonActualizado) && !RestaurarJsonAnteriorF6(objContexto) && MostrarSiYaFueAceptadaF6(objContexto)) return;

            if (ResolverResultadoLogsF6(objLogs, objContexto, objContexto.JsonActualizado, objContexto.FechaActual, false) == DecisionF6.Resuelto) return;

            // El número ya está en la DIAN y la consulta de logs no lo aclara: no se inventa
            // ningún CUFE a partir del 99.
            CerrarRegla90SinAclararF6(objRespuesta, ClaseFallaEnvio.NumeroYaProcesado, objContexto, objLogs);
        }

        /// <summary>
        /// La DIAN ya tenía el número y nadie pudo decir en qué quedó la operación: no se inventa
        /// el resultado.
        /// </summary>
        private void CerrarRegla90SinAclararF6(RespuestaSoenacModel objRespuesta, ClaseFallaEnvio enuClase, ContextoEnvioF6 objContexto, ResultadoLogs objLogs)
        {
            // Same order as in ArbitrarRegla90EnF6. Once a previous call has restored the row or
            // found zero rows, the flags make this a no-op.
            if (!RestaurarJsonAnteriorF6(objContexto) && MostrarSiYaFueAceptadaF6(objContexto)) return;
            // AS-7: una consulta que no se llegó a hacer no concluye nada, y un "Pendiente" suyo
            // puede ser solo esta entrada todavía sin estado: se cierra igual, pero sin afirmar lo
            // que no se consultó.
            bool blnSinConsulta = !objLogs.HuboRespuestaLegible || objLogs.Estado == EstadoLogs.Pendiente;
            string strDetalle = DetalleRespuestaF6(objRespuesta, enuClase) + Environment.NewLine + Environment.NewLine + "Consulta: " + TextosConfirmacionNumero.DescribirRespuesta(objLogs) + (string.IsNullOrEmpty(objLogs.Motivo) ? "" : Environment.NewLine + objLogs.Motivo);
            MostrarF6(blnSinConsulta ? TextosConfirmacionNumero.F6NumeroYaProcesadoSinConsulta(objContexto.Documento) : TextosConfirmacionNumero.F6NumeroYaProcesado(objContexto.Documento), TipoMensaje.Error, strDetalle);
        }

        /// <summary>
        /// Devuelve una factura PENDIENTE al JSON y la fecha del intento anterior. Da false solo
        /// cuando la restauración no afectó ninguna fila: ya no es PENDIENTE o su JSON cambió.
        /// </summary>
        private static bool RestaurarJsonAnteriorF6(ContextoEnvioF6 objContexto)
        {
            // These flags make the restoration idempotent within one context. A success stays true
            // and a zero-row result stays false, so later callers such as ArbitrarRegla90EnF6 and
            // CerrarRegla90SinAclararF6 never issue the UPDATE twice.
            if (objContexto.JsonRestaurado) return true;
            // Una restauración anterior ya afectó 0 filas.
            if (objContexto.RestauracionSinFilas) return false;
            if (string.IsNullOrWhiteSpace(objContexto.JsonAnterior) || objContexto.FechaAnterior == DateTime.MinValue || string.IsNullOrWhiteSpace(objContexto.JsonActualizado))
            {
                LogBradavel.Escribir("WARN", "F6: la factura Id " + objContexto.IdFactura + " no tiene JSON o fecha anteriores que restaurar");
                // Nothing can be restored, so the row is left as it is. Returning true keeps
                // callers from treating this as the row having changed under them.
                return true;
            }
            try
            {
                int intFilas = new SqlServerFacturaVentaBorradorRepository().RestaurarJsonDePendiente(objContexto.IdFactura, objContexto.JsonAnterior, objContexto.FechaAnterior, objContexto.JsonActualizado, VariablesGlobales.IdUsuario, IdResolucionBorradorF6);
                // The repository call matches on the updated JSON, so a count other than 1 means
                // another process changed the row or it is no longer PENDIENTE. FilaEscrita is
                // still set because the row state is now uncertain.
                if (intFilas != 1)
                {
                    LogBradavel.Escribir("WARN", "F6: la factura Id " + objContexto.IdFactura + " no vuelve al JSON anterior: ya no es PENDIENTE o su JSON cambió (" + intFilas + " filas)");
                    objContexto.RestauracionSinFilas = true;
                    objContexto.FilaEscrita = true;
                    return false;
                }
                objContexto.JsonRestaurado = true;
                objContexto.FilaEscrita = true;
                LogBradavel.Escribir("WARN", "F6: la factura Id " + objContexto.IdFactura + " (" + objContexto.Documento + ") vuelve al JSON del intento anterior");
                return true;
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("ERROR", "F6: no se pudo restaurar el JSON anterior de la factura Id " + objContexto.IdFactura + ": " + ex);
                // A database failure counts as "restored" so that callers do not reread the row
                // and conclude from a restoration that may never have run. Only a confirmed count
                // of zero rows returns false.
                return true;
            }
        }

        /// <summary>
        /// Relee la fila: si ya tiene status_code 00, lo avisa y da el envío por cerrado.
        /// </summary>
        private bool MostrarSiYaFueAceptadaF6(ContextoEnvioF6 objContexto)
        {
            ReservaFacturaVenta objFila = null;
            try
            {
                objFila = new SqlServerFacturaVentaBorradorRepository().ObtenerEstadoReserva(objContexto.IdFactura);
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("WARN", "F6: no se pudo releer la factura Id " + objContexto.IdFactura + ": " + ex.Message);
                return false;
            }

            // A null row, a blank status, or any status other than a trimmed "00" means the send
            // is not closed.
            if (objFila == null || string.IsNullOrWhiteSpace(objFila.StatusCode) || (objFila.StatusCode ?? "").Trim() != "00") return false;
            MostrarF6(TextosConfirmacionNumero.F6AceptadaDesdeOtroEquipo(objContexto.Documento), TipoMensaje.Informacion, "La fila Id " + objContexto.IdFactura.ToString(CultureInfo.InvariantCulture) + " ya tiene status_code 00.");
            objContexto.FilaEscrita = true;
            return true;
        }

        /// <summary>
        /// Guarda el diagnóstico y la respuesta cruda del envío dentro del body de la factura,
        /// sin tocar status_code: sigue PENDIENTE para poder reenviar. Así queda registro de la
        /// falla aunque el mensaje en pantalla se cierre.
        /// </summary>
        private static bool EscribirDiagnosticoPendiente(ContextoEnvioF6 objContexto, ClaseFallaEnvio enuClase, int intCodigoHttp, string strEstadoWeb, string strTexto, string strRespuestaCruda = null)
        {
            try
            {
                // The body keeps only the composed diagnostic and the raw response. status_code is
                // not touched, so the invoice can still be sent again.
                string strDiagnostico = DiagnosticoReserva.Componer("A", enuClase, intCodigoHttp, strEstadoWeb ?? "", DateTime.Now, strTexto);
                int intFilas = new SqlServerFacturaVentaBorradorRepository().GuardarDiagnosticoDePendiente(objContexto.IdFactura, strDiagnostico, strRespuestaCruda, IdResolucionBorradorF6);
                // Se intentó el UPDATE: la fila pudo quedar marcada aunque el servidor no confirme
                // el COMMIT.
                objContexto.FilaEscrita = true;
                // Si ya no es PENDIENTE se dice en el log, pero no se le muestra a quien ve la pantalla.
                if (intFilas == 1) return true;
                LogBradavel.Escribir("WARN", "F6: el diagnóstico de la factura Id " + objContexto.IdFactura + " no se escribió (" + intFilas + " filas: ya no es PENDIENTE)");
                return false;
            }
            catch (Exception ex)
            {
                // Una falla al escribir el diagnóstico no tapa el error que lo originó.
                LogBradavel.Escribir("ERROR", "F6: no se pudo escribir el diagnóstico de la factura Id " + objContexto.IdFactura + ": " + ex);
                // This returns true on purpose. A failed write is not evidence that the row left
                // PENDIENTE, so the caller must not take the "maybe already accepted" path and
                // reread the row.
                return true;
            }
        }
        #endregion
    }
}
