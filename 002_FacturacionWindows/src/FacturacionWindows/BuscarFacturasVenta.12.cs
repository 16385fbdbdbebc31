/*
 * Handles the F6 path of this sales-invoice search form: sending a POS equivalent document to the
 * DIAN through SOENAC, and re-checking an invoice whose earlier F6 send was left pending. Before a
 * send, the POS PIN and software id must both be read from the parameters table. A /logs query
 * runs behind a progress wait and returns a ResultadoLogs, and ResolverResultadoLogsF6 maps its
 * Estado to a DecisionF6: it either registers the acceptance, shows a message, tells the caller to
 * send, or reports the check as inconclusive. RevisarPendienteSinConcluir rebuilds a
 * ContextoEnvioF6 from the reservation row, the invoice row and the system parameters, queries
 * /logs against the stored JSON, and hands the result to DecidirPendienteSinConcluir. The shared
 * ContextoEnvioF6 is read and changed along the way, for example FilaEscrita and the restore
 * flags.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Net.Http;
using System.Data.SqlClient;
using System.Drawing.Printing;
using System.Globalization;
using Logica;
using FacturacionWindows.Formularios;
using FacturacionWindows.Utilidades;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;
using FacturacionWindows.Progreso;
using Application = System.Windows.Forms.Application;
using Clases = Logica;
using FacturacionWindows.Forms;

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        /// <summary>
        /// Cleared on entry to RevisarPendienteSinConcluir, so an acceptance recorded while
        /// handling a previous invoice does not carry into the current review.
        /// </summary>
        private bool _f6AceptadaRegistrada;
        /// <summary>
        /// Resolution id of the Borrador numbering. A reservation on this resolution is treated as
        /// having no pending F6 send, and the same id is passed when the reservation is marked as
        /// consumed.
        /// </summary>
        private static int IdResolucionBorradorF6 => Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador);

        /// <summary>
        /// Lee el PIN y el ID del software de documento equivalente POS desde Parámetros.
        /// Devuelve <c>false</c> y muestra un error si falta alguno.
        /// </summary>
        private bool LeerIdentificadoresPos(DataTable dtParametros, ContextoEnvioF6 objContexto)
        {
            string strPinSoftwarePos;
            // The helper returns the PIN, or null when it cannot. In the null case the out string
            // holds the error text, so the message the user sees comes from the helper and not
            // from this method.
            objContexto.PinSoftwarePos = Utilidadess.ObtenerPinSoftwarePOSE(dtParametros, out strPinSoftwarePos);
            if (objContexto.PinSoftwarePos == null)
            {
                FrmMensaje.Error(this, strPinSoftwarePos, null, "Enviar a DIAN");
                return false;
            }
            // Only the first row is read. A null table, a missing IdSoftwarePOSE column or zero
            // rows all give an empty string, which then hits the same error as a blank value. The
            // PIN is already stored on the context even when this check returns false.
            objContexto.IdSoftwarePos = dtParametros != null
                && dtParametros.Columns.Contains("IdSoftwarePOSE")
                && dtParametros.Rows.Count > 0
                    ? dtParametros.Rows[0]["IdSoftwarePOSE"].ToString().Trim() : "";
            if (string.IsNullOrWhiteSpace(objContexto.IdSoftwarePos))
            {
                FrmMensaje.Error(this, "Falta configurar el ID del software de documento equivalente POS en Parámetros del Sistema.\n\nUn administrador debe registrarlo allí (Ctrl+Y) antes de enviar documentos POS electrónicos a la DIAN.", null, "Enviar a DIAN");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Consulta los logs de SOENAC por número de documento mostrando una espera con progreso.
        /// </summary>
        private ResultadoLogs ConsultarLogsF6(ContextoEnvioF6 objContexto, string strMensaje, string strJsonComparado, string strTitulo = "Enviar a DIAN")
        {
            // The wait reports progress -1 twice around a single attempt. The second report
            // includes the result, so the dialog shows how attempt 1 ended before the
            // ResultadoLogs is returned to the caller.
            return EsperaConProgreso.Ejecutar<ResultadoLogs>(this, strTitulo, strMensaje, 0, reporter =>
            {
                reporter.ReportarProgreso(-1, strMensaje, TextosConfirmacionNumero.DetalleIntento(1));
                // Log entries for this prefix and number are compared with strJsonComparado, with
                // 15000 passed as the last argument. Callers pass the JSON they need to match: the
                // current JSON around a send, or the reservation's stored JSON when reviewing a
                // pending send.
                ResultadoLogs resultado = ConsultaLogsSoenac.ConsultarLogsSoenac(
                    objContexto.Prefijo, objContexto.Numero, strJsonComparado, 15000);
                reporter.ReportarProgreso(-1, strMensaje, TextosConfirmacionNumero.DetalleIntento(1, resultado));
                return resultado;
            });
        }

        /// <summary>
        /// Resuelve una consulta a /logs: registra o avisa cuando el desenlace ya está decidido
        /// y, si no, indica al llamador si debe enviar o si la consulta no concluyó.
        /// </summary>
        private DecisionF6 ResolverResultadoLogsF6(ResultadoLogs objLogs, ContextoEnvioF6 objContexto,
            string strJsonComparado, DateTime dtmFechaComparada, bool blnAntesDelEnvio)
        {
            string strDocumento = objContexto.Documento;
            // The reason from the query (Motivo) is appended on its own line only when it is not
            // empty. This same detail text goes with every message shown below.
            string strDetalleConsulta = "Documento: " + strDocumento + Environment.NewLine
                + "Consulta: " + TextosConfirmacionNumero.DescribirRespuesta(objLogs)
                + (string.IsNullOrEmpty(objLogs.Motivo) ? "" : Environment.NewLine + objLogs.Motivo);
            // blnAntesDelEnvio splits most states. Before sending, an outcome that does not block
            // usually becomes Enviar; after sending, the same outcome becomes SinConcluir so the
            // caller decides. For example, SinRegistro gives Enviar when true and SinConcluir when
            // false.
            switch (objLogs.Estado)
            {
                case EstadoLogs.AceptadoPropio:
                    // The note records whether the acceptance was found before sending, so nothing
                    // was resent, or was confirmed after the send. The current JSON and date being
                    // compared are the ones registered.
                    RegistrarAceptadoDeLogsF6(objLogs.Entrada, objContexto, strJsonComparado,
                        dtmFechaComparada, blnAntesDelEnvio
                            ? "aceptado (F6: la DIAN ya lo tenía; registrado sin reenviar)"
                            : "aceptado (F6: confirmado con /logs después del envío)");
                    return DecisionF6.Resuelto;

                case EstadoLogs.AceptadoAjeno:
                    // When MostrarSiYaFueAceptadaF6 returns true, the case ends as Resuelto and
                    // none of the checks below run.
                    if (MostrarSiYaFueAceptadaF6(objContexto)) return DecisionF6.Resuelto;
                    // An acceptance that cannot be compared is never registered; the user only
                    // gets an error.
                    if (objLogs.AceptadoNoComparable)
                    {
                        MostrarF6(TextosConfirmacionNumero.F6AceptadoNoComparable(strDocumento),
                            TipoMensaje.Error, strDetalleConsulta);
                        return DecisionF6.Resuelto;
                    }
                    // Si la DIAN tiene el JSON del intento anterior, se registra con él.
                    if (!blnAntesDelEnvio && !string.IsNullOrWhiteSpace(objContexto.JsonAnterior) &&
                        CoincidenciaBorradorSoenac.Coincide(objLogs.Entrada, objContexto.Prefijo,
                            objContexto.Numero, objContexto.JsonAnterior, out _))
                    {
                        LogBradavel.Escribir("WARN",
                            "F6: " + strDocumento + " ya estaba aceptado con el JSON del intento anterior de la factura Id "
                            + objContexto.IdFactura.ToString()
                            + "; se registra con ese JSON");
                        RegistrarAceptadoDeLogsF6(objLogs.Entrada, objContexto, objContexto.JsonAnterior,
                            objContexto.FechaAnterior,
                            "aceptado (F6: la DIAN tenía el intento anterior; registrado con ese JSON)");
                        return DecisionF6.Resuelto;
                    }
                    // When only the date or time differs, nothing is registered. The error names
                    // the accepted issue_date, which is read null-safely because Entrada may be
                    // null.
                    if (objLogs.SoloDifiereFechaHora)
                    {
                        LogBradavel.Escribir("WARN",
                            "F6: " + strDocumento + " ya está aceptado con el mismo cliente y total pero otra hora: "
                            + objLogs.Motivo);
                        MostrarF6(TextosConfirmacionNumero.F6AceptadoSoloOtraHora(strDocumento,
                            objLogs.Entrada?.issue_date), TipoMensaje.Error, strDetalleConsulta);
                        return DecisionF6.Resuelto;
                    }
                    // Every other acceptance under this number ends as Resuelto with an error.
                    LogBradavel.Escribir("WARN", "F6: " + strDocumento + " ya existe en la DIAN con otro documento: " + objLogs.Motivo);
                    MostrarF6(TextosConfirmacionNumero.F6AceptadoConOtroDocumento(strDocumento),
                        TipoMensaje.Error, strDetalleConsulta);
                    return DecisionF6.Resuelto;

                case EstadoLogs.EnProceso:
                    // After a send, the code checks whether the in-process entry belongs to this
                    // send's JsonActualizado. If it matches the previous attempt instead, the row
                    // is restored. If it matches neither, only a warning is logged.
                    if (!blnAntesDelEnvio)
                    {
                        bool blnEsteEnvio95C = ConsultaLogsSoenac.EsEntradaDeEsteJson(objLogs.Entrada,
                            objContexto.Prefijo, objContexto.Numero, objContexto.JsonActualizado);
                        if (!blnEsteEnvio95C && EsEntradaDelIntentoAnteriorF6(objLogs.Entrada, objContexto))
                        {
                            // The case ends here only when the restore returns false and the
                            // invoice already shows as accepted. Otherwise the code goes on to
                            // write the pending diagnostic.
                            if (!RestaurarJsonAnteriorF6(objContexto)
                                && MostrarSiYaFueAceptadaF6(objContexto)) return DecisionF6.Resuelto;
                        }
                        else if (!blnEsteEnvio95C)
                        {
                            // The log text reflects how the row ended. JsonRestaurado is checked
                            // first, then RestauracionSinFilas (rows changed on another machine),
                            // and otherwise the row still holds this send's JSON.
                            string strDesenlace95C = objContexto.JsonRestaurado
                                ? "la fila ya volvió al JSON del intento anterior (regla 90)"
                                : objContexto.RestauracionSinFilas
                                    ? "la fila no se restauró: ya había cambiado en otro equipo"
                                    : "la fila conserva el JSON de este envío";
                            LogBradavel.Escribir("WARN", "F6: el 98 de " + strDocumento + " (factura Id "
                                + objContexto.IdFactura.ToString() + ") no se pudo atribuir a este envío ni al anterior; " + strDesenlace95C + " | payload=" + (!(objLogs.Entrada != null && objLogs.Entrada.payload != null) ? "null" : "objeto") + " | " + DescribirEntradaF6(objLogs.Entrada));
                        }
                    }
                    // When the diagnostic write returns false and the invoice already shows as
                    // accepted, that message replaces the pending one.
                    if (!EscribirDiagnosticoPendiente(objContexto, ClaseFallaEnvio.EnProceso,
                        objLogs.CodigoHttp, objLogs.EstadoWeb, "/logs: " + objLogs.Motivo)
                        && MostrarSiYaFueAceptadaF6(objContexto)) return DecisionF6.Resuelto;
                    {
                        // The hours are shown only when the entry refers to JSON the row still
                        // holds: the one compared before sending, or the one put back by a
                        // restore. In that case the message is a warning; otherwise the hours are
                        // 0 and the message is an error.
                        bool blnMismoJson = blnAntesDelEnvio || objContexto.JsonRestaurado;
                        int intHoras = blnMismoJson ? HorasDesdeElUltimoEnvioF6(objContexto) : 0;
                        MostrarF6(TextosConfirmacionNumero.F6PendienteEnProceso(strDocumento, intHoras),
                            blnMismoJson
                                ? TipoMensaje.Advertencia
                                : TipoMensaje.Error,
                            strDetalleConsulta);
                        return DecisionF6.Resuelto;
                    }
                case EstadoLogs.NumeroYaProcesado:
                    // After a send this state is not conclusive and is left to the caller. Before
                    // a send it blocks with an error.
                    if (!blnAntesDelEnvio)
                        return DecisionF6.SinConcluir;
                    MostrarF6(TextosConfirmacionNumero.F6NumeroYaProcesado(strDocumento), TipoMensaje.Error, strDetalleConsulta);
                    return DecisionF6.Resuelto;

                case EstadoLogs.Pendiente:
                    // After a send, a pending entry is only logged, with the count of entries and
                    // a summary, and the result is SinConcluir.
                    if (!blnAntesDelEnvio)
                    {
                        LogBradavel.Escribir("WARN", "F6: " + strDocumento
                            + " aparece pendiente en el proveedor después del envío | entradas="
                            + objLogs.CantidadEntradas.ToString(CultureInfo.InvariantCulture)
                            + " | " + DescribirEntradaF6(objLogs.Entrada));
                        return DecisionF6.SinConcluir;
                    }
                    // Si el último envío recibió DIAN lenta / fuera de servicio, se reenvía con el mismo número.
                    if (objLogs.EsDeEsteEnvio
                        && FirmaRespuestaSoenac.EsDianLentaOFueraDeServicio(objLogs.Entrada))
                    {
                        LogBradavel.Escribir("WARN", "F6: el último envío de " + strDocumento
                            + " recibió DIAN lenta / fuera de servicio; se reenvía con el mismo número");
                        return DecisionF6.Enviar;
                    }
                    else
                    {
                        int intHorasPendiente = HorasDesdeElUltimoEnvioF6(objContexto);
                        LogBradavel.Escribir("WARN", "F6: " + strDocumento
                            + " aparece pendiente en el proveedor; no se reenvía | horas="
                            + intHorasPendiente.ToString(CultureInfo.InvariantCulture)
                            + " | entradas=" + objLogs.CantidadEntradas.ToString(CultureInfo.InvariantCulture)
                            + " | " + DescribirEntradaF6(objLogs.Entrada));
                        MostrarF6(TextosConfirmacionNumero.F6PendienteEnProveedor(strDocumento,
                            intHorasPendiente, objLogs.EsDeEsteEnvio), TipoMensaje.Error,
                            strDetalleConsulta);
                        return DecisionF6.Resuelto;
                    }
                case EstadoLogs.RechazadoPropio:
                    // An own rejection found before sending allows a new send. After a send, it is
                    // shown as a definitive rejection together with the log result.
                    if (blnAntesDelEnvio) return DecisionF6.Enviar;
                    MostrarErrorEnvioF6(objLogs.Entrada, objContexto.IdFactura, strDocumento,
                        ClaseFallaEnvio.RechazoDefinitivo, objLogs);
                    return DecisionF6.Resuelto;

                // No record, or only rejections, gives nothing to block on before a send, so the
                // result is Enviar. After a send it is SinConcluir.
                case EstadoLogs.SoloRechazados:
                case EstadoLogs.SinRegistro:
                    return blnAntesDelEnvio ? DecisionF6.Enviar : DecisionF6.SinConcluir;

                case EstadoLogs.SinConexion:
                    // Without a connection nothing is sent before a send. A row already classed
                    // EnProceso gets a message with the hours since the last send; any other row
                    // gets the generic no-connection error.
                    if (!blnAntesDelEnvio) return DecisionF6.SinConcluir;
                    if (objContexto.ClaseDeLaFila == ClaseFallaEnvio.EnProceso)
                    {
                        MostrarF6(TextosConfirmacionNumero.F6EnProcesoSinConsulta(strDocumento, objLogs,
                            HorasDesdeElUltimoEnvioF6(objContexto)), TipoMensaje.Error, strDetalleConsulta);
                        return DecisionF6.Resuelto;
                    }
                    MostrarF6(TextosConfirmacionNumero.F6SinConexion(strDocumento), TipoMensaje.Error, strDetalleConsulta);
                    return DecisionF6.Resuelto;

                default:
                    // This uses the same EnProceso guard as SinConexion. Unlike SinConexion, a row
                    // in any other class goes on to send.
                    if (!blnAntesDelEnvio) return DecisionF6.SinConcluir;
                    if (objContexto.ClaseDeLaFila == ClaseFallaEnvio.EnProceso)
                    {
                        MostrarF6(TextosConfirmacionNumero.F6EnProcesoSinConsulta(strDocumento, objLogs,
                            HorasDesdeElUltimoEnvioF6(objContexto)), TipoMensaje.Error, strDetalleConsulta);
                        return DecisionF6.Resuelto;
                    }
                    return DecisionF6.Enviar;
            }
        }

        /// <summary>Horas transcurridas desde la fecha del envío anterior de este documento.</summary>
        private static int HorasDesdeElUltimoEnvioF6(ContextoEnvioF6 objContexto)
        {
            // DateTime.MinValue means no earlier date is known, which gives 0. The int cast
            // truncates, so 2 h 59 min gives 2, and Math.Max turns a date in the future into 0.
            return objContexto.FechaAnterior == DateTime.MinValue
                ? 0 : Math.Max(0, (int)(DateTime.Now - objContexto.FechaAnterior).TotalHours);
        }

        /// <summary>
        /// Indica si la entrada corresponde al JSON del intento anterior y no al JSON actual.
        /// </summary>
        private static bool EsEntradaDelIntentoAnteriorF6(RespuestaSoenacModel objEntrada,
            ContextoEnvioF6 objContexto)
        {
            // All three conditions must hold: an earlier JSON exists, the entry does not match the
            // current JSON, and it does match the earlier one. An entry matching both JSONs
            // therefore counts as the current send.
            return !string.IsNullOrWhiteSpace(objContexto.JsonAnterior)
                && !ConsultaLogsSoenac.EsEntradaDeEsteJson(objEntrada, objContexto.Prefijo,
                    objContexto.Numero, objContexto.JsonActualizado)
                && ConsultaLogsSoenac.EsEntradaDeEsteJson(objEntrada, objContexto.Prefijo,
                    objContexto.Numero, objContexto.JsonAnterior);
        }

        /// <summary>
        /// Resumen de la entrada de /logs para el log F6.
        /// </summary>
        private static string DescribirEntradaF6(RespuestaSoenacModel objEntrada)
        {
            if (objEntrada == null) return "(sin entrada)";
            // A null is_valid is printed as "null" instead of throwing. The error text is the
            // first one PrimerTextoDeErrorF6 finds.
            string strResumen = "is_valid=" + (objEntrada.is_valid == null ? "null" : objEntrada.is_valid.Value.ToString())
                + " status_code=" + objEntrada.status_code
                + " number=" + objEntrada.number
                + " status_description=" + objEntrada.status_description
                + " error=" + PrimerTextoDeErrorF6(objEntrada);
            // The summary is cut to its first 600 characters before being cleaned, so a
            // 700-character summary loses its last 100.
            return DiagnosticoReserva.Sanear(strResumen.Length > 600 ? strResumen.Substring(0, 600) : strResumen);
        }

        /// <summary>Registra como aceptado el envío usando una entrada ya analizada de /logs.</summary>
        private void RegistrarAceptadoDeLogsF6(RespuestaSoenacModel objEntrada, ContextoEnvioF6 objContexto,
            string strJson, DateTime dtmFecha, string strNota)
        {
            // Acceptance is judged on the response returned by ReemplazarSiDuplicado, not on the
            // raw entry. If is_valid is false or null, the failure is classified and shown, and
            // nothing is registered.
            RespuestaSoenacModel objRespuestaRegistrada = GuardaCufeUnico.ReemplazarSiDuplicado(
                objEntrada, objContexto.IdFactura);
            if (objRespuestaRegistrada.is_valid != true)
            {
                MostrarErrorEnvioF6(objRespuestaRegistrada, objContexto.IdFactura, objContexto.Documento,
                    ClasesFallaEnvio.ClasificarRespuesta(objRespuestaRegistrada, objContexto.Documento));
                return;
            }
            // FilaEscrita is cleared right before the registration call. The entry's issue_date
            // takes precedence, and dtmFecha is used only when issue_date is null.
            objContexto.FilaEscrita = false;
            RegistrarEnvioAceptadoF6(objContexto.IdFactura, objContexto.NumeroFactura, objRespuestaRegistrada,
                strJson, objEntrada.issue_date ?? dtmFecha, objContexto.Token, objContexto.IdCliente,
                objContexto.Sender, objContexto.Args, strNota, ModoRegistroF6.EnvioF6);
        }

        /// <summary>
        /// Número ya aceptado en SOENAC: marca la reserva como consumida (estado A).
        /// </summary>
        private static void MarcarConsumidaTrasF6(int intIdFactura, string strDocumento, string strNota, string strHistorial)
        {
            string strEstadoReserva;
            try
            {
                string strDescripcionF6 = "A: " + strDocumento + " " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + strNota;
                if (!string.IsNullOrWhiteSpace(strHistorial)) strDescripcionF6 += " | " + strHistorial;
                int intReservasF6 = new SqlServerFacturaVentaBorradorRepository().MarcarEstadoReserva(
                    intIdFactura, "A", strDescripcionF6,
                    IdResolucionBorradorF6);
                // Exactly one updated row means the reservation was consumed. Any other count, for
                // example 0 or 2, is reported as having no reservation to mark, with the count
                // included.
                strEstadoReserva = intReservasF6 == 1
                    ? "reserva consumida (A)"
                    : "sin número reservado: no hay reserva que marcar ("
                        + intReservasF6.ToString(CultureInfo.InvariantCulture) + " filas)";
            }
            catch (Exception exEstadoReserva)
            {
                // A failed write is caught and logged as a warning. The INFO line below still
                // reports the DIAN acceptance, so a reservation failure does not hide the accepted
                // state.
                strEstadoReserva = "sin el estado A de la reserva";
                LogBradavel.Escribir("WARN", "F6: la factura Id " + intIdFactura.ToString()
                    + " quedó aceptada como " + strDocumento
                    + " pero no se pudo escribir el estado A de la reserva: " + exEstadoReserva);
            }
            LogBradavel.Escribir("INFO", "F6: la factura Id " + intIdFactura.ToString() + " (" + strDocumento
                + ") quedó aceptada por la DIAN (" + strNota + "); " + strEstadoReserva);
        }

        /// <summary>
        /// Si la factura tiene un envío del F6 pendiente sin concluir, vuelve a consultar /logs
        /// antes de operarla y decide el desenlace.
        /// </summary>
        private DesenlacePendienteSinConcluir RevisarPendienteSinConcluir(int intIdFactura,
            AccionSobrePendiente enuAccion)
        {
            _f6AceptadaRegistrada = false;
            ReservaFacturaVenta objReserva = new SqlServerFacturaVentaBorradorRepository()
                .ObtenerEstadoReserva(intIdFactura);
            // The review does not apply when there is no reservation, when it is on the Borrador
            // resolution, or when its trimmed StatusCode is not PENDIENTE (null counts as empty).
            // It also does not apply when the stored response does not mark an unfinished pending
            // send.
            bool blnFilaNoPendiente = objReserva == null
                || objReserva.IdResolucion == IdResolucionBorradorF6
                || (objReserva.StatusCode ?? "").Trim() != "PENDIENTE"
                || !DiagnosticoReserva.EsEnvioDePendienteSinConcluir(objReserva.RespuestaSoenac);
            if (blnFilaNoPendiente) return DesenlacePendienteSinConcluir.NoAplica;
            // Annulling an invoice that is already annulled needs no /logs check.
            if (objReserva.Anulado && enuAccion == AccionSobrePendiente.Anular)
                return DesenlacePendienteSinConcluir.NoAplica;

            // Anular maps to F9 and "Anular Documento", Verificar to F6 and "Enviar a DIAN", and
            // any other action to F8 and "Reutilizar".
            string strTecla = TeclaDeLaAccion(enuAccion);
            string strTituloOperacion = enuAccion == AccionSobrePendiente.Anular
                ? "Anular Documento"
                : (enuAccion == AccionSobrePendiente.Verificar ? "Enviar a DIAN" : "Reutilizar");

            Clases.FacturasVenta objFacturaVenta = new Clases.FacturasVenta { Id = intIdFactura };
            objFacturaVenta.ConsultarFacturasVenta();
            // A pending send on an invoice that returns no rows cannot be checked, so the method
            // throws instead of guessing.
            if (objFacturaVenta.DT.Rows.Count == 0)
                throw new InvalidOperationException("La factura Id " + intIdFactura.ToString()
                    + " tiene un envío del F6 sin concluir, pero su consulta no devolvió filas.");
            DataRow drFactura = objFacturaVenta.DT.Rows[0];
            string strNumeroFactura = (drFactura["Numero"]?.ToString() ?? "").Trim();
            string strPrefijoDeLaNumeracion = PrefijoDeLaNumeracion(objReserva.IdResolucion, true);
            // The prefix is removed only when the number starts with it (ordinal comparison). With
            // prefix "ABC", "ABC125" becomes "125"; otherwise the whole number text is parsed.
            string strNumeroReservadoTexto = strNumeroFactura.StartsWith(strPrefijoDeLaNumeracion, StringComparison.Ordinal)
                ? strNumeroFactura.Substring(strPrefijoDeLaNumeracion.Length).Trim()
                : strNumeroFactura;
            // Only the text before the first " | " of the stored diagnostic is kept for the detail
            // line.
            string strRespuestaReserva = DiagnosticoReserva.SoloDiagnostico(objReserva.RespuestaSoenac);
            int intIndiceSeparador = strRespuestaReserva.IndexOf(" | ", StringComparison.Ordinal);
            string strResultadoGuardado = "Último envío del F6: " + (intIndiceSeparador >= 0
                ? strRespuestaReserva.Substring(0, intIndiceSeparador).Trim()
                : strRespuestaReserva).Trim();

            int intNumeroReservado;
            // A number that does not parse as an invariant integer blocks the operation without
            // querying the DIAN. The block is logged with the row's failure class and shown with
            // the stored result.
            if (!int.TryParse(strNumeroReservadoTexto, NumberStyles.Integer, CultureInfo.InvariantCulture, out intNumeroReservado))
            {
                LogBradavel.Escribir("WARN", strTecla + ": la factura Id " + intIdFactura.ToString()
                    + " (" + strNumeroFactura + ") tiene un envío del F6 sin concluir (clase "
                    + ClasesFallaEnvio.ACodigo(DiagnosticoReserva.LeerClase(objReserva.RespuestaSoenac))
                    + "); su número no es un número electrónico (prefijo '" + strPrefijoDeLaNumeracion
                    + "') y no se consultó a la DIAN; desenlace: "
                    + DesenlacePendienteSinConcluir.Bloqueado.ToString());
                MostrarPendienteSinConcluir(strTituloOperacion,
                    TextosConfirmacionNumero.PendienteSinConfirmar(strNumeroFactura, strTecla, true),
                    TipoMensaje.Error,
                    "Factura Id " + intIdFactura.ToString(CultureInfo.InvariantCulture)
                        + " · documento " + strNumeroFactura + Environment.NewLine + strResultadoGuardado
                        + Environment.NewLine + "Prefijo de la numeración: '" + strPrefijoDeLaNumeracion
                        + "'; el número no se pudo leer como número electrónico: no se consultó a la DIAN.");
                return DesenlacePendienteSinConcluir.Bloqueado;
            }

            // The token comes from the first row of the system parameters. A missing or DBNull
            // Fecha leaves FechaAnterior at DateTime.MinValue, which later gives 0 hours.
            ParametrosSistema objParametrosSistema = new ParametrosSistema();
            objParametrosSistema.ConsultarParametrosSistema();
            ContextoEnvioF6 objContexto = new ContextoEnvioF6
            {
                IdFactura = intIdFactura,
                NumeroFactura = strNumeroFactura,
                Prefijo = strPrefijoDeLaNumeracion,
                Numero = intNumeroReservado,
                Documento = strPrefijoDeLaNumeracion + strNumeroReservadoTexto,
                JsonAnterior = objReserva.JsonSoenac,
                FechaAnterior = objFacturaVenta.DT.Columns.Contains("Fecha") && drFactura["Fecha"] != DBNull.Value
                    ? Convert.ToDateTime(drFactura["Fecha"]) : DateTime.MinValue,
                Token = objParametrosSistema.DT.Rows[0]["TokenSoenac"].ToString(),
                IdCliente = Convert.ToInt32(drFactura["IdCliente"]),
                ClaseDeLaFila = DiagnosticoReserva.LeerClase(objReserva.RespuestaSoenac),
                Sender = this,
                Args = EventArgs.Empty
            };
            // The comparison uses JsonAnterior, the JSON stored with the reservation, because this
            // review sends nothing new.
            ResultadoLogs objLogs = ConsultarLogsF6(objContexto,
                TextosConfirmacionNumero.MensajeConsultaPendienteSinConcluir(objContexto.Documento),
                objContexto.JsonAnterior, strTituloOperacion);
            string strDetalleConsulta = "Factura Id " + intIdFactura.ToString(CultureInfo.InvariantCulture)
                + " · documento " + objContexto.Documento + Environment.NewLine + strResultadoGuardado
                + Environment.NewLine + "Consulta a la DIAN: "
                + TextosConfirmacionNumero.DescribirRespuesta(objLogs)
                + (string.IsNullOrEmpty(objLogs.Motivo) ? "" : Environment.NewLine + objLogs.Motivo);
            // The decision is delegated, and its out text is added in parentheses to the log only
            // when not empty. Bloqueado is logged as WARN and every other result as INFO.
            DesenlacePendienteSinConcluir enuDesenlace = DecidirPendienteSinConcluir(objLogs, objContexto,
                objReserva, enuAccion, strTituloOperacion, strTecla, strDetalleConsulta, out string strDesenlace);
            LogBradavel.Escribir(enuDesenlace == DesenlacePendienteSinConcluir.Bloqueado ? "WARN" : "INFO",
                strTecla + ": la factura Id " + intIdFactura.ToString() + " (" + objContexto.Documento
                + ") tiene un envío del F6 sin concluir (clase "
                + ClasesFallaEnvio.ACodigo(objContexto.ClaseDeLaFila) + "); /logs: "
                + TextosConfirmacionNumero.DescribirRespuesta(objLogs) + "; desenlace: "
                + enuDesenlace.ToString() + (string.IsNullOrEmpty(strDesenlace) ? "" : " (" + strDesenlace + ")"));
            return enuDesenlace;
        }

        private static string TeclaDeLaAccion(AccionSobrePendiente enuAccion)
        {
            // This key is used as the prefix of the log lines and in the messages for an
            // unfinished pending send.
            return enuAccion == AccionSobrePendiente.Anular ? "F9"
                : (enuAccion == AccionSobrePendiente.Verificar ? "F6" : "F8");
        }
    }
}
