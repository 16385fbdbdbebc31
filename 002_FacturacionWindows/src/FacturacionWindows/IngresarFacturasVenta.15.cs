/*
 * Handles what follows a failed send of a sales invoice to Soenac, and explains why an F8 copy
 * gets no number. Each path ends in a ResultadoErrorSoenac that carries the user text, the title,
 * the technical detail and the outcome. For an exception, ResolverNumeroTrasExcepcionDeEnvio first
 * checks whether the row was already promoted, then writes the failure through
 * EscribirFallaDeEnvio. It then ends in a Solo Guardar result, a review hold, or
 * ConfirmarNumeroTrasFalla, which maps the outcome from ConfirmacionNumeroService onto the result.
 * The copy helpers link a copy to its origin draft, reread that origin and pick the row that
 * blocked the copy. They share form fields such as _soloGuardarSinEnviar, _notaReservaNumero,
 * _idBorradorOrigen, _idRaizBorradorOrigen and _reservaSinNumero.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        /// <summary>
        /// Tras una excepción en el envío se registra la falla y se resuelve el número:
        /// si la fila ya quedó promovida se informa el paso posterior fallido; con Solo
        /// Guardar el documento no queda pendiente; si no, queda en revisión o se confirma
        /// el número contra Soenac.
        /// </summary>
        private ResultadoErrorSoenac ResolverNumeroTrasExcepcionDeEnvio(int intIdFactura, string strPrefijo, string strNumero, Exception exEnvio, bool blnPostIniciado, ResultadoErrorSoenac objErrorEnvio, string strMotivoVisible = null)
        {
            // Everything is wrapped so that a failure while resolving still produces a result: the
            // catch block below decides what the caller receives.
            try
            {
                string strDocumento = strPrefijo + strNumero;
                // Concatenating exEnvio uses its ToString, so the log gets the exception type,
                // message and stack trace, together with whether the POST had started.
                LogBradavel.Escribir("ERROR", "F12: excepción en el envío de " + strDocumento + " (factura Id " + intIdFactura.ToString() + ", POST " + (blnPostIniciado ? "iniciado" : "sin iniciar") + "): " + exEnvio);

                // La fila pudo quedar promovida por otra terminal antes de llegar aquí.
                if (FilaYaPromovidaPorOtraTerminal(intIdFactura))
                {
                    // An Ok result is returned even though the send threw, because the row is
                    // already past the draft stage; the warning text depends only on the Solo
                    // Guardar mode.
                    ResultadoErrorSoenac objProm = ResultadoErrorSoenac.Ok();
                    objProm.AdvertenciaPosterior = _soloGuardarSinEnviar
                        ? "El documento " + strDocumento + " quedó guardado como PENDIENTE de envío a la DIAN, pero falló un paso posterior al guardarlo."
                        : "El documento " + strDocumento + " quedó aceptado por la DIAN, pero falló un paso posterior al registro. La venta está facturada: no la registre de nuevo.";
                    objProm.DetalleTecnico = exEnvio.ToString();
                    return objProm;
                }

                // A POST that had started is classed EnProceso; one that never started is
                // NoEnviado. Only these two classes can reach the later steps from this method.
                ClaseFallaEnvio enuClaseExc = blnPostIniciado ? ClaseFallaEnvio.EnProceso : ClaseFallaEnvio.NoEnviado;
                // An exception has no HTTP response, so code 0 and an empty web state are written,
                // with the exception type name plus its message as text. The return value is the
                // number of rows written.
                int intEstadoWrite = EscribirFallaDeEnvio(intIdFactura, strDocumento, enuClaseExc, 0, "", exEnvio.GetType().Name + ": " + exEnvio.Message, null);
                if (intEstadoWrite == 0)
                {
                    // El estado no se escribió: la fila ya había cambiado.
                    ResultadoErrorSoenac objFilaCambiada = ResolverFilaQueYaCambio(intIdFactura, strDocumento,
                        (objErrorEnvio == null ? "" : objErrorEnvio.DetalleTecnico) + Environment.NewLine + Environment.NewLine + "Excepción del envío: " + exEnvio);
                    // When ResolverFilaQueYaCambio returns null, execution falls through with
                    // intEstadoWrite still 0, so the review hold further down cannot be taken.
                    if (objFilaCambiada != null) return objFilaCambiada;
                }
                // In Solo Guardar mode the number is never confirmed against Soenac. The final
                // false tells the helper that this is not a CUFE duplicate.
                if (_soloGuardarSinEnviar)
                {
                    return ResultadoSoloGuardarSinPendiente(intIdFactura, strDocumento, objErrorEnvio, "Excepción del envío: " + exEnvio, strMotivoVisible, false);
                }
                // The review hold needs all three: the POST started, exactly one row was marked,
                // and VentaIndependienteEnviada is true. Network-level exceptions also pause the
                // provider of the current number validation.
                if (blnPostIniciado && intEstadoWrite == 1 && VentaIndependienteEnviada)
                {
                    if (exEnvio is WebException || exEnvio is IOException) _validacionNumeroActual.PausarProveedor();
                    return DejarEnvioEnRevision(enuClaseExc, strDocumento);
                }

                // The visible reason is passed only when the POST never started, since
                // ConfirmarNumeroTrasFalla uses it only to describe a NoEnviado failure.
                return ConfirmarNumeroTrasFalla(intIdFactura, enuClaseExc, 0, objErrorEnvio,
                    "Excepción del envío: " + exEnvio, blnPostIniciado ? null : strMotivoVisible, strDocumento);
            }
            catch (Exception exResolver)
            {
                // Si la resolución misma falla, el número no se libera.
                LogBradavel.Escribir("ERROR", "F12: no se pudo resolver el número de la factura Id " + intIdFactura.ToString() + " (" + strPrefijo + strNumero + ") tras la excepción del envío: " + exResolver);
                // Solo Guardar still gets its own result, with both exceptions in the detail. Any
                // other mode returns the original send error unchanged, which may be null.
                if (_soloGuardarSinEnviar)
                {
                    return ResultadoSoloGuardarSinPendiente(intIdFactura, strPrefijo + strNumero, objErrorEnvio,
                        "Excepción del envío: " + exEnvio + Environment.NewLine + Environment.NewLine + "Falla al resolver el número: " + exResolver,
                        null, false);
                }
                return objErrorEnvio;
            }
        }

        /// <summary>
        /// Solo Guardar no dejó el documento en PENDIENTE: se informa con el borrador
        /// guardado y el detalle técnico de la falla.
        /// </summary>
        private ResultadoErrorSoenac ResultadoSoloGuardarSinPendiente(int intIdFactura, string strDocumento,
            ResultadoErrorSoenac objErrorEnvio, string strDetalleExtra, string strCausaVisible, bool blnCufeDuplicado)
        {
            // The row is read without throwing. If it cannot be read, both the draft name and the
            // number stay null and are passed to the message builders as null.
            ReservaFacturaVenta objFila = LeerFilaSinLanzar(intIdFactura, "Solo Guardar sin PENDIENTE");
            string strFecha = objFila == null ? null : "el borrador " + TextosConfirmacionNumero.NombrarBorrador(objFila.Numero, objFila.FechaInserto);
            string strNumero = objFila == null ? null : objFila.Numero;
            // The detail has three blocks separated by blank lines: the send error's detail, then
            // the extra text if there is any, then the document and the row Id line.
            string strDetalle = (objErrorEnvio == null ? "" : objErrorEnvio.DetalleTecnico)
                + (string.IsNullOrEmpty(strDetalleExtra) ? "" : Environment.NewLine + Environment.NewLine + strDetalleExtra)
                + Environment.NewLine + Environment.NewLine + "Documento: " + strDocumento + Environment.NewLine + TextosConfirmacionNumero.LineaIdFila(intIdFactura);
            LogBradavel.Escribir("WARN", "F12 [Solo Guardar] no quedó PENDIENTE: factura Id " + intIdFactura.ToString() + " (" + strDocumento + ")" + (blnCufeDuplicado ? ", CUFE_DUPLICADO" : ""));
            // A CUFE duplicate gets its own user message. Every other case uses the visible cause,
            // and both cases end with the outcome EnDuda.
            ResultadoErrorSoenac objResultado = ResultadoErrorSoenac.Error(blnCufeDuplicado
                ? TextosConfirmacionNumero.F12SoloGuardarCufeDuplicado(strFecha, strNumero)
                : TextosConfirmacionNumero.F12SoloGuardarSinPendiente(strCausaVisible, strFecha, strNumero), strDetalle, true);
            objResultado.Titulo = "Documento no quedó pendiente de envío";
            objResultado.Desenlace = DesenlaceNumero.EnDuda;
            return objResultado;
        }

        /// <summary>
        /// La factura NO quedó aceptada: se escribe el estado y el diagnóstico de la falla.
        /// D = resultado indeterminado; X = rechazo definitivo del receptor.
        /// </summary>
        private int EscribirFallaDeEnvio(int intIdFactura, string strDocumento, ClaseFallaEnvio enuClase, int intCodigoHttp, string strEstadoWeb, string strTexto, string strRespuestaCruda)
        {
            // Only RechazoDefinitivo writes X. Every other class, including EnProceso and
            // NoEnviado, writes D.
            string strEstado = enuClase == ClaseFallaEnvio.RechazoDefinitivo ? "X" : "D";
            // The diagnostic combines the state, class, HTTP code, web state and the current local
            // time. When _notaReservaNumero is set it goes in parentheses after the document, as
            // in "document (note): text".
            string strMensaje = DiagnosticoReserva.Componer(strEstado, enuClase, intCodigoHttp, strEstadoWeb, DateTime.Now,
                strDocumento + (string.IsNullOrEmpty(_notaReservaNumero) ? "" : " (" + _notaReservaNumero + ")") + ": " + strTexto);
            // The row is marked with the Borrador resolution together with the state, the message
            // and the raw response. Callers compare the returned row count with 1.
            int intFilas = new SqlServerFacturaVentaBorradorRepository(null).MarcarEstadoReserva(intIdFactura, strEstado, strMensaje,
                Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador), strRespuestaCruda);
            // Any count other than exactly one is logged as ERROR with that count. The free text
            // is passed through Sanear before it reaches the log.
            LogBradavel.Escribir(intFilas == 1 ? "WARN" : "ERROR", "F12: la factura Id " + intIdFactura.ToString() + " (" + strDocumento + ") no quedó aceptada: estado " + strEstado
                + ", clase " + ClasesFallaEnvio.ACodigo(enuClase) + " | http=" + intCodigoHttp.ToString()
                + (intFilas == 1 ? "" : " (el estado NO se escribió: " + intFilas.ToString() + " filas)") + " | " + DiagnosticoReserva.Sanear(strTexto));
            return intFilas;
        }

        /// <summary>
        /// Resuelve el número de una factura cuyo envío falló consultándolo a Soenac: se
        /// promueve si la factura sí quedó registrada; si no, se arma el aviso según el
        /// desenlace (libre, ocupado, en validación o en duda).
        /// </summary>
        private ResultadoErrorSoenac ConfirmarNumeroTrasFalla(int intIdFactura, ClaseFallaEnvio enuClase, int intCodigoHttp, ResultadoErrorSoenac objErrorEnvio,
            string strDiagnosticoTipado, string strMotivoNoEnviado, string strDocumento)
        {
            // The lambda builds the progress message from this failure's class and the document
            // the service resolved.
            ResultadoConfirmacionNumero objConfirmacion = new ConfirmacionNumeroService().Confirmar(this, intIdFactura, true, 30,
                r => TextosConfirmacionNumero.MensajeConsultaTrasFalla(enuClase, r.Documento));
            // When the service returned no document, the caller's document is used, and an unknown
            // class is replaced by this failure's class. That way the message builders always have
            // both.
            if (string.IsNullOrEmpty(objConfirmacion.Documento))
            {
                objConfirmacion.Documento = strDocumento;
                if (objConfirmacion.Clase == ClaseFallaEnvio.Desconocida) objConfirmacion.Clase = enuClase;
            }
            // The detail joins the send error's detail, the typed diagnostic and the
            // confirmation's own detail, separated by blank lines.
            string strDetalle = (objErrorEnvio == null ? "" : objErrorEnvio.DetalleTecnico)
                + (string.IsNullOrEmpty(strDiagnosticoTipado) ? "" : Environment.NewLine + Environment.NewLine + strDiagnosticoTipado)
                + Environment.NewLine + Environment.NewLine + objConfirmacion.DetalleTecnico();

            // La DIAN sí había recibido la factura aunque la respuesta del envío se perdió.
            if (objConfirmacion.Desenlace == DesenlaceNumero.Promovido || objConfirmacion.Desenlace == DesenlaceNumero.YaFacturada)
            {
                // Promovido and YaFacturada both end as Ok with the outcome Promovido, so the
                // caller treats the sale as invoiced.
                ResultadoErrorSoenac objPromovido = ResultadoErrorSoenac.Ok();
                objPromovido.Desenlace = DesenlaceNumero.Promovido;
                objPromovido.FraseExito = "\n\nLa DIAN sí había recibido el documento aunque la respuesta del envío se perdió.";
                objPromovido.DetalleTecnico = strDetalle;
                // Post-promotion warnings only raise one generic notice; they are not listed one
                // by one here.
                if (objConfirmacion.Promocion != null && objConfirmacion.Promocion.Advertencias.Count > 0)
                    objPromovido.AdvertenciaPosterior = "El documento " + objConfirmacion.Documento + " quedó aceptado y registrado, pero no se pudo completar todo el proceso posterior.";
                // El correo solo cuenta como enviado si la factura PROMOVIDA es esta misma.
                objPromovido.CorreoEnviado = objConfirmacion.Promocion != null && objConfirmacion.Promocion.IdFactura == intIdFactura && objConfirmacion.Promocion.CorreoEnviado;
                // A non-null CorreoNoEnviado sets the flag and adds a mail notice. The voucher
                // notice is built from ValesPorRestituir whenever a promotion exists.
                if (objConfirmacion.Promocion != null && objConfirmacion.Promocion.CorreoNoEnviado != null)
                {
                    objPromovido.CorreoNoEnviado = true;
                    AgregarAviso(objPromovido, AvisoPosterior.DeCorreoNoEnviado(objConfirmacion.Documento, null, intIdFactura,
                        objConfirmacion.Promocion.CorreoNoEnviado, false));
                }
                if (objConfirmacion.Promocion != null)
                    AgregarAviso(objPromovido, AvisoPosterior.DeVales(objConfirmacion.Promocion.ValesPorRestituir, strDetalle));
                return objPromovido;
            }

            // NoAplica means there was no number to confirm. EnProceso failures get the
            // informative result; otherwise the original error is returned with the combined
            // detail, or null if there was none.
            if (objConfirmacion.Desenlace == DesenlaceNumero.NoAplica)
            {
                LogBradavel.Escribir("ERROR", "F12: la factura Id " + intIdFactura.ToString() + " no tenía un número por confirmar tras la falla del envío: " + objConfirmacion.Motivo);
                if (enuClase == ClaseFallaEnvio.EnProceso)
                    return ResultadoInformativoEnProceso(intIdFactura, strDocumento, strDetalle);
                if (objErrorEnvio != null) objErrorEnvio.DetalleTecnico = strDetalle;
                return objErrorEnvio;
            }

            string strRazonFalla;
            // NoEnviado is described from the visible motive; every other class is described from
            // the class and the HTTP code. An empty description falls back to the send error's
            // user message.
            if (enuClase == ClaseFallaEnvio.NoEnviado) strRazonFalla = TextosConfirmacionNumero.DescribirNoEnviado(strMotivoNoEnviado);
            else strRazonFalla = TextosConfirmacionNumero.DescribirFalla(enuClase, intCodigoHttp);
            {
                string strRazon = string.IsNullOrEmpty(strRazonFalla)
                    ? (objErrorEnvio == null ? "" : objErrorEnvio.MensajeUsuario)
                    : strRazonFalla;
                // Support is requested when there is no send error, or when that error itself asks
                // for support.
                bool blnSoporte = objErrorEnvio == null
                    || objErrorEnvio.RequiereSoporte;
                // Whether the message offers not sending follows the visibility of the Solo
                // Guardar button.
                bool blnPuedeNoEnviar = btnSoloGuardar.Visible;

                // El número quedó retenido para que el contador lo confirme o lo libere.
                if (objConfirmacion.NumeroRetenidoPorElContador)
                {
                    // This check runs before any outcome branch. It reuses the F12Libre text, but
                    // marks the outcome EnDuda, not Libre.
                    ResultadoErrorSoenac objRetencion = ResultadoErrorSoenac.Error(
                        TextosConfirmacionNumero.F12Libre(strRazon, objConfirmacion, blnSoporte, enuClase, intCodigoHttp, blnPuedeNoEnviar),
                        strDetalle, true);
                    objRetencion.Titulo = "Revisión del número electrónico";
                    objRetencion.Desenlace = DesenlaceNumero.EnDuda;
                    return objRetencion;
                }

                // EnDuda is still shown as in validation when all of these hold: the class is
                // EnProceso, there is no promotion or it did promote, and nothing contradicted the
                // in-process state. For example, EnDuda with EnProceso, Promocion null and the
                // flag false gives the informative result.
                bool blnEnProcesoConSoenac = objConfirmacion.Desenlace == DesenlaceNumero.EnDuda
                    && objConfirmacion.Clase == ClaseFallaEnvio.EnProceso
                    && (objConfirmacion.Promocion == null || objConfirmacion.Promocion.Promovido)
                    && !objConfirmacion.EnProcesoAclaradoEnDuda;
                if (objConfirmacion.Desenlace == DesenlaceNumero.EnProceso || blnEnProcesoConSoenac)
                {
                    // Unlike the other results here, the third argument is false, and
                    // EsInformativo marks the result as informational.
                    ResultadoErrorSoenac objInfo = ResultadoErrorSoenac.Error(TextosConfirmacionNumero.F12EnProceso(objConfirmacion), strDetalle, false);
                    objInfo.Titulo = "Documento en validación en la DIAN";
                    objInfo.EsInformativo = true;
                    objInfo.Desenlace = DesenlaceNumero.EnProceso;
                    return objInfo;
                }

                // When the in-process state was contradicted, this only logs what contradicted it,
                // taken from the last response state. The switch then falls to its default and
                // gives the EnDuda message.
                if (objConfirmacion.Desenlace == DesenlaceNumero.EnDuda && objConfirmacion.EnProcesoAclaradoEnDuda)
                {
                    EstadoLogs? enuUlt = objConfirmacion.UltimaRespuesta == null ? (EstadoLogs?)null : objConfirmacion.UltimaRespuesta.Estado;
                    string strMentira = enuUlt == EstadoLogs.AceptadoAjeno ? (objConfirmacion.UltimaRespuesta.AceptadoNoComparable ? "AceptadoAjeno no comparable" : "AceptadoAjeno")
                        : enuUlt == EstadoLogs.NumeroYaProcesado ? "NumeroYaProcesado" : "marca anterior";
                    LogBradavel.Escribir("WARN", "F12: el envío de " + objConfirmacion.Documento + " (factura Id " + intIdFactura.ToString()
                        + ") quedó en validación (98) y la consulta lo contradice (" + strMentira + "): venta EN DUDA, se pide soporte | " + DiagnosticoReserva.Sanear(objConfirmacion.Motivo));
                }
                switch (objConfirmacion.Desenlace)
                {
                    case DesenlaceNumero.Libre:
                        ResultadoErrorSoenac objPostLibre = ResultadoErrorSoenac.Error(
                            TextosConfirmacionNumero.F12Libre(strRazon, objConfirmacion, blnSoporte, enuClase, intCodigoHttp, blnPuedeNoEnviar),
                            strDetalle, true);
                        objPostLibre.Titulo = "Revisión del número electrónico";
                        objPostLibre.Desenlace = DesenlaceNumero.Libre;
                        return objPostLibre;
                    case DesenlaceNumero.Ocupado:
                        // Ocupado splits in two: a duplicated sale or an acceptance from an
                        // annulled draft is shown as a duplicate sale, and any other case as a
                        // number conflict.
                        if (objConfirmacion.VentaDuplicada || objConfirmacion.AceptadoDeBorradorAnulado)
                        {
                            LogBradavel.Escribir("ERROR", "F12: la DIAN aceptó " + objConfirmacion.Documento + " (borrador Id " + intIdFactura.ToString() + ") y "
                                + (objConfirmacion.VentaDuplicada ? "otra fila de la misma venta ya está facturada" : "el borrador está anulado") + "; número marcado O | " + DiagnosticoReserva.Sanear(objConfirmacion.Motivo));
                            ResultadoErrorSoenac objPostVenta = ResultadoErrorSoenac.Error(
                                objConfirmacion.VentaDuplicada
                                    ? TextosConfirmacionNumero.F12VentaDuplicada(objConfirmacion)
                                    : TextosConfirmacionNumero.F12AceptadoDeBorradorAnulado(objConfirmacion),
                                strDetalle, true);
                            objPostVenta.Titulo = "Venta duplicada";
                            objPostVenta.Desenlace = DesenlaceNumero.Ocupado;
                            return objPostVenta;
                        }
                        ResultadoErrorSoenac objPostOcupado = ResultadoErrorSoenac.Error(TextosConfirmacionNumero.F12Ocupado(objConfirmacion), strDetalle, true);
                        objPostOcupado.Titulo = "Número en conflicto en la DIAN";
                        objPostOcupado.Desenlace = DesenlaceNumero.Ocupado;
                        return objPostOcupado;
                    // The default covers EnDuda and any outcome not handled above. The special
                    // title appears only when a promotion was attempted, did not promote, and its
                    // motive is COPIA_EN_VUELO.
                    default:
                        ResultadoErrorSoenac objPostDuda = ResultadoErrorSoenac.Error(
                            TextosConfirmacionNumero.F12EnDuda(strRazon, objConfirmacion, blnSoporte, enuClase, intCodigoHttp, blnPuedeNoEnviar),
                            strDetalle, true);
                        objPostDuda.Titulo = objConfirmacion.Promocion != null && !objConfirmacion.Promocion.Promovido
                            && objConfirmacion.Promocion.Motivo == "COPIA_EN_VUELO"
                            ? "Documento aceptado sin registrar" : "Envío sin confirmar";
                        objPostDuda.Desenlace = DesenlaceNumero.EnDuda;
                        return objPostDuda;
                }
            }
        }

        /// <summary>
        /// Takes the first non-blank item of errors_messages, otherwise status_description. Timeout
        /// returns only the class description, and the edge, 5xx, gateway and unreadable classes
        /// append the Soenac text after "Respuesta:". Any other class prefers the Soenac text, then
        /// the send error's message, then an empty string.
        /// </summary>
        private static string PrimerTextoDeError(Logica.RespuestaSoenacModel objRespuesta, ResultadoErrorSoenac objErrorEnvio, ClaseFallaEnvio enuClase, int intCodigoHttp)
        {
            string strTextoSoenac = "";
            if (objRespuesta != null && objRespuesta.errors_messages != null)
            {
                foreach (object objItem in objRespuesta.errors_messages)
                {
                    if (objItem != null && !string.IsNullOrWhiteSpace(objItem.ToString())) { strTextoSoenac = objItem.ToString(); break; }
                }
            }
            if (strTextoSoenac.Length == 0 && objRespuesta != null && !string.IsNullOrWhiteSpace(objRespuesta.status_description)) strTextoSoenac = objRespuesta.status_description;

            // The class is checked only after the Soenac text is extracted, because four of these
            // cases append that text to their description.
            switch (enuClase)
            {
                case ClaseFallaEnvio.Timeout:
                    return TextosConfirmacionNumero.DescribirFalla(enuClase, intCodigoHttp);
                case ClaseFallaEnvio.BloqueoBorde:
                case ClaseFallaEnvio.Origen5xx:
                case ClaseFallaEnvio.TimeoutPasarela:
                case ClaseFallaEnvio.RespuestaIlegible:
                    return TextosConfirmacionNumero.DescribirFalla(enuClase, intCodigoHttp) + (strTextoSoenac.Length == 0 ? "" : " Respuesta: " + strTextoSoenac);
            }

            if (strTextoSoenac.Length > 0) return strTextoSoenac;
            return objErrorEnvio == null ? "" : objErrorEnvio.MensajeUsuario ?? "";
        }

        /// <summary>
        /// Without a response only the class code is returned. Otherwise it adds the HTTP code in
        /// invariant culture, the web exception state when present, and Cuerpo300 on a new line
        /// when present.
        /// </summary>
        private static string DiagnosticoTipado(Logica.RespuestaSoenacModel objRespuesta, ClaseFallaEnvio enuClase)
        {
            if (objRespuesta == null)
                return "Clase de la falla: " + ClasesFallaEnvio.ACodigo(enuClase);

            string strEstado = objRespuesta.EstadoWebException;
            return "Clase de la falla: " + ClasesFallaEnvio.ACodigo(enuClase)
                + " | HTTP " + objRespuesta.CodigoHttp.ToString(CultureInfo.InvariantCulture)
                + (string.IsNullOrEmpty(strEstado) ? "" : " | " + strEstado)
                + (string.IsNullOrEmpty(objRespuesta.Cuerpo300) ? "" : Environment.NewLine + "Cuerpo: " + objRespuesta.Cuerpo300);
        }

        /// <summary>
        /// Vincula una copia (F8) con el borrador del que se copió y devuelve la raíz
        /// escrita o, si no se escribió, la raíz conocida (o el borrador mismo).
        /// </summary>
        private int? VincularCopiaConSuOrigen(int intIdCopia)
        {
            // Null means no origin draft is known, so there is nothing to link.
            if (!_idBorradorOrigen.HasValue) return null;
            // The fallback root is the known root, otherwise the origin draft itself. For example,
            // origin 40 with no known root falls back to 40.
            int intRaiz = _idRaizBorradorOrigen.HasValue ? _idRaizBorradorOrigen.Value : _idBorradorOrigen.Value;
            try
            {
                int? intRaizEscrita = new SqlServerFacturaVentaBorradorRepository(null).EscribirOrigen(intIdCopia, _idBorradorOrigen.Value);
                LogBradavel.Escribir("INFO", "F12: la factura Id " + intIdCopia.ToString() + " es copia (F8) del borrador Id " + _idBorradorOrigen.Value.ToString()
                    + " (raíz Id " + (intRaizEscrita.HasValue ? intRaizEscrita.Value.ToString(CultureInfo.InvariantCulture) : "sin escribir") + ")");
                // A root returned by EscribirOrigen wins; when it returns null, the fallback root
                // is used.
                return intRaizEscrita ?? intRaiz;
            }
            catch (Exception exOrigen)
            {
                LogBradavel.Escribir("ERROR", "F12: no se pudo escribir el origen (borrador Id " + _idBorradorOrigen.Value.ToString() + ", raíz Id " + intRaiz.ToString()
                    + ") de la copia Id " + intIdCopia.ToString() + ": " + exOrigen);
                // A write failure is logged and swallowed, and the caller still receives the
                // fallback root.
                return intRaiz;
            }
        }

        /// <summary>
        /// Relee el origen directo de la copia (cuando no es la raíz) y devuelve su Id si
        /// ya dejó de ser borrador y no está anulado; en otro caso o ante un error, null.
        /// </summary>
        private int? OrigenDirectoYaFacturado()
        {
            // With no origin, or an origin equal to the known root, the method returns null
            // without touching the database.
            if (!_idBorradorOrigen.HasValue || (_idRaizBorradorOrigen.HasValue && _idRaizBorradorOrigen.Value == _idBorradorOrigen.Value))
                return null;
            try
            {
                ReservaFacturaVenta objOrigen = new SqlServerFacturaVentaBorradorRepository(null).ObtenerEstadoReserva(_idBorradorOrigen.Value);
                // The origin counts as invoiced when its resolution is no longer Borrador and it
                // is not annulled.
                if (objOrigen != null && objOrigen.IdResolucion != Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador) && !objOrigen.Anulado)
                    return objOrigen.Id;
            }
            catch (Exception exOrigen)
            {
                // Only the message is logged, and the method returns null as if the origin were
                // not invoiced.
                LogBradavel.Escribir("WARN", "F12: no se pudo releer el origen directo Id " + _idBorradorOrigen.Value.ToString() + " de la copia: " + exOrigen.Message);
            }
            return null;
        }

        /// <summary>
        /// No hay número que vincular: la copia NO recibe número ni se envía. Se explica si el
        /// bloqueo viene de una fila familiar sin resolver, de una fila de su venta ya
        /// PENDIENTE de envío o de un origen ya facturado.
        /// </summary>
        private ResultadoErrorSoenac ResultadoCopiaSinNumero(int intIdCopia, string strNumeroCopia, int? intIdOrigenYaFacturado, int intIdRaiz, string strDocumentoReenvio)
        {
            // When an already-invoiced origin was found, the reservation in _reservaSinNumero is
            // ignored for every check below.
            ResultadoReservaNumero objReservaCopia = intIdOrigenYaFacturado.HasValue ? null : _reservaSinNumero;

            // Source "S" with a family row goes straight to the unresolved-family result.
            if (objReservaCopia != null && objReservaCopia.Fuente == "S"
                && objReservaCopia.IdFilaFamilia.HasValue)
                return ResultadoCopiaConFamiliarSinResolver(intIdCopia, strNumeroCopia, objReservaCopia.IdFilaFamilia.Value, intIdRaiz, strDocumentoReenvio);

            // The blocking row is the invoiced origin, else the reservation's family row, else the
            // root. For example, with no invoiced origin and a family row of 12, row 12 is read; a
            // reservation without a family row falls back to the root.
            int intIdOrigenBloqueo = intIdOrigenYaFacturado
                ?? (objReservaCopia == null ? (int?)null : objReservaCopia.IdFilaFamilia)
                ?? intIdRaiz;
            // A reservation without a family row sets blnRaizDeOtraVenta, which turns off the
            // PENDIENTE check below.
            bool blnRaizDeOtraVenta = objReservaCopia != null && !objReservaCopia.IdFilaFamilia.HasValue;
            ReservaFacturaVenta objFilaBloqueo = LeerFilaSinLanzar(intIdOrigenBloqueo, "fila de la venta que frenó a la copia");
            // StatusCode is trimmed before comparing, and a null StatusCode counts as empty, so it
            // never matches PENDIENTE.
            if (!blnRaizDeOtraVenta && objFilaBloqueo != null && objFilaBloqueo.IdResolucion != Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador)
                && !objFilaBloqueo.Anulado && (objFilaBloqueo.StatusCode ?? "").Trim() == "PENDIENTE")
            {
                // Otra fila de la venta ya quedó PENDIENTE de envío: la copia no se descarta.
                return ResultadoCopiaConFamiliarPendiente(intIdCopia, strNumeroCopia, objFilaBloqueo, strDocumentoReenvio);
            }
            // Every remaining case uses the invoiced-origin result. A non-null resend document is
            // passed only as a true flag.
            return ResultadoCopiaConOrigenFacturado(intIdCopia, strNumeroCopia, intIdOrigenBloqueo, strDocumentoReenvio != null);
        }

        /// <summary>
        /// La copia no recibe número ni se envía porque otra fila de su venta ya es un
        /// documento PENDIENTE de envío; la copia sigue en borrador.
        /// </summary>
        private ResultadoErrorSoenac ResultadoCopiaConFamiliarPendiente(int intIdCopia, string strNumeroCopia, ReservaFacturaVenta objPendiente, string strDocumentoReenvio)
        {
            // The family Id is the pending row's origin, or the pending row itself when it has no
            // origin.
            string strNumeroBorrador = objPendiente.Numero ?? "";
            int intIdFamilia = objPendiente.IdFacturaVentaOrigen ?? objPendiente.Id;
            ReservaFacturaVenta objCopiaFila = LeerFilaSinLanzar(intIdCopia, "fecha de la copia para el mensaje");
            // If the copy row cannot be read, DateTime.MinValue is used as its date when naming
            // the draft.
            string strNombreCopia = "el borrador " + TextosConfirmacionNumero.NombrarBorrador(strNumeroCopia, objCopiaFila == null ? DateTime.MinValue : objCopiaFila.FechaInserto);
            LogBradavel.Escribir("WARN", "F12: la copia Id " + intIdCopia.ToString()
                + " NO recibe número ni se envía: la fila Id " + objPendiente.Id.ToString() + " de su venta ya es el documento " + strNumeroBorrador
                + " PENDIENTE de envío; la copia NO se descarta");
            // The technical text records that the copy got no number (source P) and stays a draft
            // without a number. The outcome CopiaEnEspera and a maximum width of 700 go with it.
            ResultadoErrorSoenac objResultado = ResultadoErrorSoenac.Error(
                TextosConfirmacionNumero.F12VentaGuardadaEnOtroIntento(strNumeroBorrador, strNombreCopia, _soloGuardarSinEnviar, strDocumentoReenvio,
                    PromocionBorradorService.ResumenFactura(objPendiente.Id, strNumeroBorrador)),
                TextosConfirmacionNumero.LineaIdFila(intIdCopia) + ". No recibe número (fuente P) y no se envía: otra fila de su venta, Id " + objPendiente.Id.ToString()
                + " (raíz Id " + intIdFamilia.ToString() + "), ya es el documento " + strNumeroBorrador + " PENDIENTE de envío. La copia NO se descarta (sigue en borrador, sin número).", false);
            objResultado.Titulo = "Venta ya guardada";
            objResultado.Desenlace = DesenlaceNumero.CopiaEnEspera;
            objResultado.AnchoMaximo = 700;
            return objResultado;
        }
    }
}
