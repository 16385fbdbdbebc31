/*
 * Runs background checks of invoice numbering against the DIAN for this form: sweeping one
 * historical gap of a numbering, picking which drafts a review pass looks at, and arbitrating
 * regla 90 for drafts whose reserved number is still in state "D". SeleccionarCandidatos reads
 * candidates from the repository, drops those paused or marked as dead ends in the session, and
 * keeps at most 5. ArbitrarRegla90PendientesDeLaRevision then passes each one through or sends it
 * to ArbitrarRegla90DesdeRevision, within a shared query-time budget. Both the gap sweep and the
 * arbitration call PausarConsultasDeFondo when the DIAN gives no connection or times out. The
 * dictionaries _enDudaPausadosHasta and _pisosPorPrefijo and the set
 * _borradoresSinSalidaEnLaSesion carry state from one save to the next.
 */
using Dapper;
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;
using Newtonsoft.Json;
using Datos;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        /// <summary>Revisa un hueco de la numeración indicada y anota un aviso si el número ya consta en la DIAN.</summary>
        private void BarrerUnHuecoHistorico(int intIdNumeracion, string strPrefijo)
        {
            // Exceptions from the sweep are logged at ERROR with the numbering id and prefix
            // instead of reaching the caller.
            try
            {
                ResolucionFacturaVenta objResolucion = new ResolucionFacturaVentaService().ObtenerPorId(intIdNumeracion);
                // An unknown id, or an expired or exhausted resolution, ends the sweep before any
                // network query is made.
                if (objResolucion == null || objResolucion.EstaVencida || objResolucion.EstaAgotada)
                {
                    return;
                }

                // While background queries are paused nothing is sent to the DIAN; the reason
                // returned through out is not used here.
                if (ConsultasDeFondoEnPausa(out _))
                {
                    return;
                }

                // RevisarUnHueco does the network check and returns the outcome, the last
                // response, the document label and the technical detail.
                ResultadoHueco objHueco = new BarridoHuecosService().RevisarUnHueco(this, objResolucion);
                // This runs before the outcome check, so a SinConexion or Timeout pauses later
                // background queries even when the gap turns out not to be occupied.
                if (objHueco.UltimaRespuesta != null &&
                    (objHueco.UltimaRespuesta.Estado == EstadoLogs.SinConexion || objHueco.UltimaRespuesta.Estado == EstadoLogs.Timeout))
                {
                    PausarConsultasDeFondo("el barrido de huecos no tuvo respuesta de la DIAN (" +
                        TextosConfirmacionNumero.DescribirRespuesta(objHueco.UltimaRespuesta) + ")");
                }

                // Only an occupied gap leads to a warning; every other outcome ends quietly.
                if (objHueco.Desenlace != DesenlaceHueco.Ocupado)
                {
                    return;
                }

                // Tells the message text whether the DIAN answered NumeroYaProcesado, as opposed
                // to some other occupied response.
                bool blnYaEsta = objHueco.UltimaRespuesta != null &&
                    objHueco.UltimaRespuesta.Estado == EstadoLogs.NumeroYaProcesado;
                // The key is built from "hueco|" and the document, with id 0, so the warning is
                // tied to the document rather than to a draft row.
                AnotarAvisoUnaVez("hueco|" + objHueco.Documento, 0, "Hueco de numeración",
                    TextosConfirmacionNumero.HuecoAceptadoEnDian(objHueco.Documento, blnYaEsta),
                    objHueco.DetalleTecnico, "WARN");
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("ERROR", "Barrido de huecos: numeración " + intIdNumeracion + " (" + strPrefijo + "): " + ex);
            }
        }

        /// <summary>
        /// Arbitra la regla 90 de los candidatos de la revisión de borradores cuyo número reservado sigue restituido; devuelve los candidatos que continúan la revisión sin arbitraje.
        /// </summary>
        private List<CandidatoRevisionBorrador> ArbitrarRegla90PendientesDeLaRevision(SqlServerFacturaVentaBorradorRepository objRepositorio, List<CandidatoRevisionBorrador> lstCandidatos, out bool blnArbitrajeConRed, ref long lngMsConsultas, ref int intConsultas, ref int intSinTurno)
        {
            // Stays false until a candidate actually reaches the network arbitration, which lets
            // the caller tell whether the DIAN was contacted.
            blnArbitrajeConRed = false;
            // Holds the candidates that skip arbitration and carry on with the rest of the review;
            // this is the normal return value.
            List<CandidatoRevisionBorrador> lstReservasTrasConfirmacion = new List<CandidatoRevisionBorrador>();
            for (int intIndice = 0; intIndice < lstCandidatos.Count; intIndice++)
            {
                CandidatoRevisionBorrador objCandidato = lstCandidatos[intIndice];
                try
                {
                    // Repesca, pre-AM025, voided or unnumbered candidates, and those whose reserve
                    // state does not normalise to "D", are not regla 90 cases and pass straight
                    // through.
                    if (objCandidato.EsRepesca || objCandidato.EsAnteriorAM025 || objCandidato.Anulado ||
                        !objCandidato.NumeroReservado.HasValue || FacturacionWindows.Models.EstadoReservaFactura.Normalizar(objCandidato.EstadoNumeroReservado) != "D")
                    {
                        lstReservasTrasConfirmacion.Add(objCandidato);
                        continue;
                    }

                    // The reservation is read again because it may have changed since selection,
                    // and it is this fresh row that gets arbitrated.
                    ReservaFacturaVenta objReserva = objRepositorio.ObtenerEstadoReserva(objCandidato.Id);
                    // If the row is gone, has left the Borrador resolution, holds a different
                    // number (for example 120 against 118 at selection) or has left state "D", the
                    // candidate is neither arbitrated nor returned in this save.
                    if (objReserva == null || objReserva.IdResolucion != Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador) ||
                        objReserva.NumeroReservado != objCandidato.NumeroReservado ||
                        FacturacionWindows.Models.EstadoReservaFactura.Normalizar(objReserva.EstadoNumeroReservado) != "D")
                    {
                        LogBradavel.Escribir("INFO", "Revisión de borradores (regla 90): el borrador Id " + objCandidato.Id + " cambió desde la selección" +
                            (objReserva != null ? " (estado " + FacturacionWindows.Models.EstadoReservaFactura.Normalizar(objReserva.EstadoNumeroReservado) +
                                ", número " + (objReserva.NumeroReservado.HasValue ? objReserva.NumeroReservado.Value.ToString(CultureInfo.InvariantCulture) : "ninguno") + ")" : " (ya no existe)") +
                            "; no se revisa en este guardado");
                        continue;
                    }

                    // Arbitration is only needed when the stored SOENAC response classifies as
                    // NumeroYaProcesado or as still in process after regla 90.
                    bool blnAceptadoSinResolver = DiagnosticoReserva.LeerClase(objReserva.RespuestaSoenac) == ClaseFallaEnvio.NumeroYaProcesado ||
                        DiagnosticoReserva.EsEnProcesoTrasRegla90(objReserva.RespuestaSoenac);
                    // Voided rows, and rows without such a response, continue the review
                    // untouched.
                    if (objReserva.Anulado || !blnAceptadoSinResolver)
                    {
                        lstReservasTrasConfirmacion.Add(objCandidato);
                        continue;
                    }

                    // Time budget: once at least one query has run and the total reaches 4000 ms,
                    // the remaining eligible candidates are counted in intSinTurno and skipped.
                    // Because intConsultas is 0 at the start of a pass, the first query is never
                    // refused. Example: two queries totalling 5000 ms mean the third eligible
                    // candidate is skipped. The counters come by ref, so the budget includes
                    // whatever the caller counted before this call.
                    if (intConsultas > 0 && lngMsConsultas >= 4000)
                    {
                        intSinTurno++;
                        continue;
                    }

                    // Set before the call, so it is already true if the arbitration throws.
                    blnArbitrajeConRed = true;
                    ResultadoArbitrajeRegla90 objArbitraje = ArbitrarRegla90DesdeRevision(objCandidato, objReserva);
                    intConsultas++;
                    // Only a response that exists adds its milliseconds to the budget.
                    if (objArbitraje.UltimaRespuesta != null)
                    {
                        lngMsConsultas += objArbitraje.UltimaRespuesta.Milisegundos;
                    }

                    // An unreadable reply ends the whole loop, so no further candidate is
                    // arbitrated in this pass.
                    if (objArbitraje.UltimaRespuesta != null && !objArbitraje.UltimaRespuesta.HuboRespuestaLegible)
                    {
                        // Only SinConexion or Timeout pause background queries; any other
                        // unreadable reply just ends this pass.
                        if (objArbitraje.UltimaRespuesta.Estado == EstadoLogs.SinConexion || objArbitraje.UltimaRespuesta.Estado == EstadoLogs.Timeout)
                        {
                            PausarConsultasDeFondo("el arbitraje de la regla 90 de la revisión no tuvo respuesta de la DIAN (" +
                                TextosConfirmacionNumero.DescribirRespuesta(objArbitraje.UltimaRespuesta) + ")");
                        }

                        // The unfinished set is made of the candidates already passed through plus
                        // every candidate after the current one; the current candidate is left out
                        // and waits for the next save.
                        List<CandidatoRevisionBorrador> lstNoRevisados = new List<CandidatoRevisionBorrador>(lstReservasTrasConfirmacion);
                        for (int intRestante = intIndice + 1; intRestante < lstCandidatos.Count; intRestante++)
                        {
                            lstNoRevisados.Add(lstCandidatos[intRestante]);
                        }
                        // Only the candidates SoloLosQueSeResuelvenSinRed keeps are returned, and
                        // the log counts the rest as deferred. Example: 3 passed through plus 4
                        // remaining gives 7; if 2 advance, 5 are reported as deferred.
                        List<CandidatoRevisionBorrador> lstQueAvanzan = SoloLosQueSeResuelvenSinRed(lstNoRevisados);
                        LogBradavel.Escribir("WARN", "Revisión de borradores (regla 90): sin respuesta de la DIAN (" +
                            TextosConfirmacionNumero.DescribirRespuesta(objArbitraje.UltimaRespuesta) + "); " +
                            (lstNoRevisados.Count - lstQueAvanzan.Count).ToString(CultureInfo.InvariantCulture) + " candidatos quedan para el siguiente guardado" +
                            (lstQueAvanzan.Count > 0 ? " (" + lstQueAvanzan.Count.ToString(CultureInfo.InvariantCulture) + " con rechazo de la DIAN se liberan sin red)" : ""));
                        return lstQueAvanzan;
                    }
                }
                catch (Exception eRevision)
                {
                    // A failure on one candidate is logged and the loop moves on; that candidate
                    // is not added to the returned list.
                    LogBradavel.Escribir("ERROR", "Revisión de borradores: no se pudo arbitrar la regla 90 del borrador Id " + objCandidato.Id + ": " + eRevision);
                }
            }

            return lstReservasTrasConfirmacion;
        }

        /// <summary>
        /// Arbitra la regla 90 de un borrador desde la revisión y anota el aviso que corresponde a su desenlace.
        /// </summary>
        private ResultadoArbitrajeRegla90 ArbitrarRegla90DesdeRevision(CandidatoRevisionBorrador objCandidato, ReservaFacturaVenta objReserva)
        {
            // A row without a number returns SinArbitrar without calling the arbitrator, with the
            // reason recorded in Motivo.
            if (!objReserva.NumeroReservado.HasValue)
            {
                return new ResultadoArbitrajeRegla90 { Desenlace = DesenlaceRegla90.SinArbitrar, IdVentaNueva = objCandidato.Id, Motivo = "la fila ya no tiene número" };
            }

            int intNumero = objReserva.NumeroReservado.Value;
            ResultadoArbitrajeRegla90 objArbitraje = new ArbitroRegla90Service().Arbitrar(this, objCandidato.Id, objCandidato.IdResolucion, objCandidato.Prefijo, intNumero, null, true, true);
            string strDetalleSoporte = objArbitraje.DetalleTecnico();
            string strDocumentoEtiqueta = objArbitraje.Documento;
            // Same session key that SeleccionarCandidatos checks in _enDudaPausadosHasta.
            string strClaveSesion = ClaveDeSesion(objCandidato.Id);
            LogBradavel.Escribir("INFO", "Revisión de borradores (regla 90): borrador Id " + objCandidato.Id + " (" + strDocumentoEtiqueta + ") -> " + objArbitraje.Desenlace + " | " + DiagnosticoReserva.Sanear(objArbitraje.Motivo));

            // Warnings the arbitrator raised before its retry are shown before the
            // outcome-specific warning, and AvisosPosteriores are shown after it, which keeps them
            // in the order they arose.
            foreach (AvisoPosterior objAvisoAntes in objArbitraje.AvisosAntesDelReintento)
            {
                MostrarAvisoDelArbitroEnRevision(objCandidato.Id, objAvisoAntes);
            }

            // Each outcome maps to a warning kind key, noted together with the draft id, a title,
            // a text, the support detail and a severity.
            switch (objArbitraje.Desenlace)
            {
                case DesenlaceRegla90.VentaNuevaAceptada:
                {
                    // If the promotion reported advertencias, the success message becomes an
                    // Error-type message that asks the user to send a photo to support.
                    bool blnConAdvertencia = objArbitraje.Promocion != null && objArbitraje.Promocion.Advertencias.Count > 0;
                    MostrarAvisoUnaVez("promovido", objCandidato.Id, "Borrador recuperado",
                        TextosConfirmacionNumero.RevisionPromovido(objReserva.Numero, objCandidato.Id, objReserva.FechaInserto, objArbitraje.NumeroFacturaDueno,
                            PromocionBorradorService.ResumenFactura(objCandidato.Id, objArbitraje.NumeroFacturaDueno)) +
                        (blnConAdvertencia ? "\n\nLa factura quedó registrada, pero no se pudo completar todo el proceso. Envíe una foto de este mensaje a soporte." : ""),
                        strDetalleSoporte, blnConAdvertencia ? TipoMensaje.Error : TipoMensaje.Informativo, 700);
                    break;
                }
                case DesenlaceRegla90.CopiaDescartada:
                    AnotarAvisoUnaVez("copiadescartada", objCandidato.Id, "Venta ya facturada",
                        TextosConfirmacionNumero.RevisionCopiaDescartada(objReserva.Numero, objCandidato.Id, objReserva.FechaInserto,
                            objArbitraje.NumeroFacturaDueno, !objReserva.IdFacturaVentaOrigen.HasValue),
                        strDetalleSoporte, "WARN");
                    break;
                case DesenlaceRegla90.CopiaPendiente:
                {
                    string strMensaje;
                    string strTitulo;
                    string strTipo = "WARN";
                    // Three texts are possible: the owner's invoice number is known; the copy was
                    // invoiced without a row (EsCopiaFacturadaSinFila, raised to ERROR); or it is
                    // still pending confirmation.
                    if (!string.IsNullOrEmpty(objArbitraje.NumeroFacturaDueno))
                    {
                        strMensaje = TextosConfirmacionNumero.RevisionCopiaNoCerrada(objArbitraje.NumeroFacturaDueno, objReserva.Numero, objReserva.FechaInserto);
                        strTitulo = "Venta ya facturada";
                    }
                    else if (EsCopiaFacturadaSinFila(objArbitraje))
                    {
                        strMensaje = TextosConfirmacionNumero.RevisionCopiaVentaDuplicada(strDocumentoEtiqueta, objArbitraje.NumeroBorradorDueno, objArbitraje.FechaDueno,
                            objReserva.Numero, objCandidato.Id, objReserva.FechaInserto);
                        strTitulo = "Venta duplicada";
                        strTipo = "ERROR";
                    }
                    else
                    {
                        strMensaje = TextosConfirmacionNumero.RevisionCopiaPendienteRegla90(strDocumentoEtiqueta, objArbitraje.RaizVentaNueva,
                            objReserva.Numero, objCandidato.Id, objReserva.FechaInserto, MotivoRegla90EnPalabras(objArbitraje));
                        strTitulo = "Venta pendiente de confirmar";
                    }
                    AnotarAvisoUnaVez("copiapendiente90", objCandidato.Id, strTitulo, strMensaje, strDetalleSoporte, strTipo);
                    break;
                }
                case DesenlaceRegla90.VentaNuevaDuplicada:
                    AnotarAvisoUnaVez("duplicada", objCandidato.Id, "Venta duplicada",
                        TextosConfirmacionNumero.RevisionVentaDuplicada(objReserva.Numero, objCandidato.Id, objReserva.FechaInserto, strDocumentoEtiqueta),
                        strDetalleSoporte, "ERROR");
                    break;
                case DesenlaceRegla90.Ocupado:
                    AnotarAvisoUnaVez("ocupado", objCandidato.Id, "Número en conflicto",
                        objArbitraje.OcupadoSinConcluir
                            ? TextosConfirmacionNumero.RevisionOcupadoSinConcluir(objReserva.Numero, objCandidato.Id, objReserva.FechaInserto, strDocumentoEtiqueta)
                            : TextosConfirmacionNumero.RevisionOcupado(objReserva.Numero, objCandidato.Id, objReserva.FechaInserto, strDocumentoEtiqueta),
                        strDetalleSoporte, "WARN");
                    break;
                case DesenlaceRegla90.EnProceso:
                    // A warning is shown only once the row is at least MINUTOS_AVISO_CIERRE_F
                    // minutes old. Minutes are divided by 60 in whole numbers for the text, so 150
                    // minutes shows as 2 hours.
                    if (objReserva.MinutosDesdeInserto >= MINUTOS_AVISO_CIERRE_F)
                    {
                        AnotarAvisoUnaVez("enproceso", objCandidato.Id, "Documento en validación en la DIAN",
                            TextosConfirmacionNumero.RevisionEnProceso(objReserva.Numero, objCandidato.Id, objReserva.FechaInserto, objReserva.MinutosDesdeInserto / 60, strDocumentoEtiqueta),
                            strDetalleSoporte, "WARN");
                    }
                    break;
                case DesenlaceRegla90.CopiaDeAnulado:
                    // Two warnings are noted: one keyed to the owner id (or to the candidate when
                    // there is none) about the voided draft, and one on the candidate itself.
                    AnotarAvisoUnaVez("anulado", objArbitraje.IdDueno ?? objCandidato.Id, "Venta duplicada",
                        TextosConfirmacionNumero.AceptadoDeBorradorAnulado(strDocumentoEtiqueta, objArbitraje.NumeroBorradorDueno, objArbitraje.IdDueno.GetValueOrDefault(), objArbitraje.FechaDueno),
                        strDetalleSoporte, "ERROR");
                    AnotarAvisoUnaVez("copiadeanulado", objCandidato.Id, "Venta pendiente de confirmar",
                        TextosConfirmacionNumero.RevisionCopiaQuedaPendiente(objReserva.Numero, objCandidato.Id, objReserva.FechaInserto),
                        strDetalleSoporte, "ERROR");
                    break;
                case DesenlaceRegla90.VentaNuevaSinRegistrar:
                {
                    // The title changes when the promotion failed with LIBRE_EN_USO or
                    // NUMERO_CON_FILA.
                    bool blnNumeroTomado = objArbitraje.Promocion != null && !objArbitraje.Promocion.Promovido &&
                        (objArbitraje.Promocion.Motivo == "LIBRE_EN_USO" || objArbitraje.Promocion.Motivo == "NUMERO_CON_FILA");
                    // For a copy in flight the text names the copy id and the detail has no row-id
                    // line; otherwise that line goes before the support detail.
                    bool blnEnVuelo = EsCopiaEnVuelo(objArbitraje);
                    AnotarAvisoUnaVez("sinregistrar", objCandidato.Id,
                        blnNumeroTomado ? "Número tomado por otra venta" : "Documento aceptado sin registrar",
                        blnEnVuelo
                            ? TextosConfirmacionNumero.RevisionSinRegistrarPorCopiaEnVuelo(objReserva.Numero, objCandidato.Id, objReserva.FechaInserto, strDocumentoEtiqueta, objArbitraje.Promocion.IdCopiaEnVuelo)
                            : TextosConfirmacionNumero.RevisionSinRegistrar(objReserva.Numero, objCandidato.Id, objReserva.FechaInserto, strDocumentoEtiqueta,
                                MotivoRegla90EnPalabras(objArbitraje), objArbitraje.Promocion == null ? null : objArbitraje.Promocion.Motivo),
                        blnEnVuelo ? strDetalleSoporte : TextosConfirmacionNumero.LineaIdFila(objCandidato.Id) + Environment.NewLine + Environment.NewLine + strDetalleSoporte,
                        "WARN");
                    break;
                }
                // When there is no readable reply, no pause is recorded, so the draft can be
                // arbitrated again on the next save.
                case DesenlaceRegla90.SinArbitrar:
                    if (objArbitraje.UltimaRespuesta != null && objArbitraje.UltimaRespuesta.HuboRespuestaLegible)
                    {
                        // El regulador respondió sin desenlace: se pausa la consulta de este borrador para no repetirla en cada guardado.
                        _enDudaPausadosHasta[strClaveSesion] = DateTime.Now.AddMinutes(MINUTOS_PAUSA_EN_DUDA);
                    }
                    break;
            }

            // Vouchers to restore from the arbitration and from the promotion are merged into one
            // deferred warning, noted whatever the outcome was.
            AnotarAvisoPosterior("vales", objCandidato.Id,
                AvisoPosterior.DeVales(UnirVales(objArbitraje.ValesPorRestituir, objArbitraje.Promocion == null ? null : objArbitraje.Promocion.ValesPorRestituir), strDetalleSoporte));
            foreach (AvisoPosterior objAviso in objArbitraje.AvisosPosteriores)
            {
                MostrarAvisoDelArbitroEnRevision(objCandidato.Id, objAviso);
            }

            // The caller uses UltimaRespuesta from this result for the time budget and the
            // decision to pause.
            return objArbitraje;
        }

        /// <summary>
        /// Builds the list of at most 5 drafts for one review pass, skipping paused drafts and
        /// closing or setting aside pre-AM025 drafts that cannot be resolved.
        /// </summary>
        private List<CandidatoRevisionBorrador> SeleccionarCandidatos(SqlServerFacturaVentaBorradorRepository objRepositorio, int intIdResolucionBorrador)
        {
            List<CandidatoRevisionBorrador> lstCandidatos = new List<CandidatoRevisionBorrador>();

            // The main read is capped at MAXIMO_CANDIDATOS_LEIDOS, with the last argument false.
            List<CandidatoRevisionBorrador> lstPrincipales = objRepositorio.ObtenerCandidatosRevision(intIdResolucionBorrador, ReglasConfirmacionNumero.MinutosEnVueloVigente, MINUTOS_PAUSA_EN_PROCESO, MAXIMO_CANDIDATOS_LEIDOS, false);
            // Only when that read is full and every row in it is repesca does a second read with
            // limit 5 and the last argument true get added.
            if (lstPrincipales.Count >= MAXIMO_CANDIDATOS_LEIDOS && !lstPrincipales.Exists(objC => !objC.EsRepesca))
            {
                lstPrincipales.AddRange(objRepositorio.ObtenerCandidatosRevision(intIdResolucionBorrador, ReglasConfirmacionNumero.MinutosEnVueloVigente, MINUTOS_PAUSA_EN_PROCESO, 5, true));
            }
            foreach (CandidatoRevisionBorrador objCandidato in lstPrincipales)
            {
                DateTime datPausadoHasta;
                string strClaveSesion = ClaveDeSesion(objCandidato.Id);
                // An expired pause is removed, which makes the draft eligible again and stops the
                // dictionary from growing.
                if (_enDudaPausadosHasta.TryGetValue(strClaveSesion, out datPausadoHasta))
                {
                    if (datPausadoHasta > DateTime.Now)
                    {
                        continue;
                    }
                    _enDudaPausadosHasta.Remove(strClaveSesion);
                }

                // The cap is checked after the pause cleanup, so the pause entry of the row that
                // triggers the break is still pruned.
                if (lstCandidatos.Count >= 5)
                {
                    break;
                }

                if (objCandidato.EsAnteriorAM025)
                {
                    // A pre-AM025 draft already marked as a dead end is not looked at again in
                    // this session.
                    if (_borradoresSinSalidaEnLaSesion.Contains(strClaveSesion))
                    {
                        continue;
                    }
                    int? intNumero = objCandidato.NumeroAConsultar;
                    int? intPiso = ObtenerPisoDelPrefijo(objRepositorio, intIdResolucionBorrador, objCandidato.Prefijo);
                    // A missing number, a prefix with no invoices, or a number below the floor
                    // (for example 45 against a floor of 100) marks the draft as a dead end, so
                    // this message is logged once per session.
                    if (!intNumero.HasValue || !intPiso.HasValue || intNumero.Value < intPiso.Value)
                    {
                        _borradoresSinSalidaEnLaSesion.Add(strClaveSesion);
                        LogBradavel.Escribir("INFO", "Revisión de borradores: el borrador Id " + objCandidato.Id + " (anterior a M025, número " +
                            (intNumero.HasValue ? intNumero.Value.ToString(CultureInfo.InvariantCulture) : "ilegible") + ") no se revisa: está por debajo del primer número" +
                            " con factura del prefijo '" + objCandidato.Prefijo + "' (" + (intPiso.HasValue ? intPiso.Value.ToString(CultureInfo.InvariantCulture) : "sin facturas") + ")");
                        continue;
                    }
                    // If the repository closes the draft because its number is already invoiced,
                    // the draft is not a candidate.
                    if (objRepositorio.CerrarBorradorJsonConNumeroFacturado(intIdResolucionBorrador, objCandidato.IdResolucion, objCandidato.Id, intNumero.Value))
                    {
                        LogBradavel.Escribir("WARN", "Revisión de borradores: el borrador Id " + objCandidato.Id + " (anterior a M025) se cerró: el número " +
                            objCandidato.Prefijo + intNumero.Value.ToString(CultureInfo.InvariantCulture) + " ya está facturado");
                        continue;
                    }
                }

                lstCandidatos.Add(objCandidato);
            }

            return lstCandidatos;
        }

        private static int? ObtenerPisoDelPrefijo(SqlServerFacturaVentaBorradorRepository objRepositorio, int intIdResolucionBorrador, string strPrefijo)
        {
            // The cache is keyed by the active connection string as well as the prefix, so a floor
            // read from one database is not reused for another.
            string strClave = Conexion.ConnectionStringActivo + "|" + strPrefijo;
            int? intPiso;
            // A null floor (no invoices) is cached too, so that prefix is not queried again.
            if (!_pisosPorPrefijo.TryGetValue(strClave, out intPiso))
            {
                intPiso = objRepositorio.ObtenerPisoDelPrefijo(intIdResolucionBorrador, strPrefijo);
                _pisosPorPrefijo[strClave] = intPiso;
            }
            return intPiso;
        }
    }
}
