/*
 * Handles F6 on a row of the sales search: it reads the row's reservation state, sorts it by
 * annulment, normalized reservation mark (F, P, O or L), load correlative and the number inside
 * its JSON, and shows one message through MostrarF6 with a type and a technical detail. Only the
 * last branch calls ConfirmacionNumeroService.Confirmar to query the DIAN; every earlier branch
 * answers from the database alone. A single repository instance and the resolution id from
 * IdResolucionBorradorF6 are passed through all the helpers. Most branches end by calling
 * btnBuscar_Click, while branches where nothing was written call it only through
 * RefrescarSiCambioF6. The static helpers turn a gateway response or a stored diagnosis into text,
 * and describe the copies or family of a draft.
 */
using FacturacionWindows.Formularios;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;
using Logica;
using System;
using System.Globalization;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        // Primer mensaje de error que trae la respuesta de la pasarela; si no hay, su descripción de estado.
        private static string PrimerTextoDeErrorF6(RespuestaSoenacModel objRespuesta)
        {
            // A null response or a null error list skips straight to the status description. Each
            // item is turned into text with ToString, and null or blank items are passed over.
            if (objRespuesta != null && objRespuesta.errors_messages != null)
            {
                foreach (var item in objRespuesta.errors_messages)
                {
                    // The first non-blank item wins. For example, the list [null, " ", "X"]
                    // returns "X", and any later items are ignored.
                    if (item != null && !string.IsNullOrWhiteSpace(item.ToString())) return item.ToString();
                }
            }
            // The result is never null: a null response gives "" and a null status_description
            // also gives "".
            return objRespuesta == null ? "" : (objRespuesta.status_description ?? "");
        }

        /// <summary>
        /// Builds the user-facing text for a send failure from its class and the gateway response.
        /// The HTTP code is taken as 0 when there is no response.
        /// </summary>
        private static string TextoDelDiagnosticoF6(RespuestaSoenacModel objRespuesta, FacturacionWindows.Utilidades.ClaseFallaEnvio enuClase)
        {
            // This is computed once before the switch, even though the Timeout case does not use
            // it.
            string strPrimerError = PrimerTextoDeErrorF6(objRespuesta);
            switch (enuClase)
            {
                // For a plain timeout, only the class description is shown, because the response
                // carries no useful error text.
                case FacturacionWindows.Utilidades.ClaseFallaEnvio.Timeout:
                    return FacturacionWindows.Utilidades.TextosConfirmacionNumero.DescribirFalla(enuClase, objRespuesta == null ? 0 : objRespuesta.CodigoHttp);
                // These four classes get the class description followed by " Respuesta: " and the
                // first error text, but only when that text is not blank.
                case FacturacionWindows.Utilidades.ClaseFallaEnvio.BloqueoBorde:
                case FacturacionWindows.Utilidades.ClaseFallaEnvio.Origen5xx:
                case FacturacionWindows.Utilidades.ClaseFallaEnvio.TimeoutPasarela:
                case FacturacionWindows.Utilidades.ClaseFallaEnvio.RespuestaIlegible:
                    return FacturacionWindows.Utilidades.TextosConfirmacionNumero.DescribirFalla(enuClase, objRespuesta == null ? 0 : objRespuesta.CodigoHttp) + (string.IsNullOrWhiteSpace(strPrimerError) ? "" : " Respuesta: " + strPrimerError);
                // Any other class, including one with no special handling, shows only the first
                // error text, which may be "".
                default:
                    return strPrimerError;
            }
        }

        private static string DetalleRespuestaF6(RespuestaSoenacModel objRespuesta, FacturacionWindows.Utilidades.ClaseFallaEnvio enuClase)
        {
            // Builds three lines: the class code, then the HTTP code only when it is above 0 (for
            // example " | HTTP 504", formatted with the invariant culture), then the web exception
            // state if there is one. The next line holds status_code and status_description, and
            // the last holds the first error text.
            return "Clase de la falla: " + FacturacionWindows.Utilidades.ClasesFallaEnvio.ACodigo(enuClase) + (objRespuesta.CodigoHttp > 0 ? " | HTTP " + objRespuesta.CodigoHttp.ToString(CultureInfo.InvariantCulture) : "") + (string.IsNullOrEmpty(objRespuesta.EstadoWebException) ? "" : " | " + objRespuesta.EstadoWebException) + Environment.NewLine +
                "status_code: " + objRespuesta.status_code + " | " + objRespuesta.status_description + Environment.NewLine +
                PrimerTextoDeErrorF6(objRespuesta);
        }

        // F6 sobre un borrador: la fila se localiza por su Id.
        private void RevisarBorradorDesdeF6(int intIdFactura)
        {
            // Read once so that every comparison in this call uses the same draft resolution. A
            // row whose IdResolucion differs from this value is treated as a real invoice.
            int intIdResolucionBorrador = IdResolucionBorradorF6;
            // This one repository is passed to every helper below, so all reads and closes in this
            // F6 go through it.
            var objRepositorio = new SqlServerFacturaVentaBorradorRepository();
            var objReserva = objRepositorio.ObtenerEstadoReserva(intIdFactura);

            // The row may have been deleted since the grid was loaded. In that case an error is
            // shown and the method returns without refreshing the search.
            if (objReserva == null)
            {
                FacturacionWindows.Formularios.FrmMensaje.Error(this, "El documento seleccionado ya no existe. Actualice la búsqueda.", null, "Enviar a DIAN");
                return;
            }

            // When AtenderRecuperacionEspecial returns true, nothing else in this method runs.
            if (AtenderRecuperacionEspecial(objReserva)) return;

            // Una fila de otra resolución ya es una factura.
            if (objReserva.IdResolucion != intIdResolucionBorrador)
            {
                // The row was already promoted, so the success text with its number and invoice
                // summary is shown. Then the search is rerun so the grid shows the new state.
                MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6Promovido(objReserva.Numero, FacturacionWindows.Services.PromocionBorradorService.ResumenFactura(intIdFactura, objReserva.Numero)),
                    FacturacionWindows.Formularios.TipoMensaje.Exito, "La fila Id " + intIdFactura.ToString(CultureInfo.InvariantCulture) + " ya es la factura " + objReserva.Numero + ".");
                btnBuscar_Click(this, EventArgs.Empty);
                return;
            }

            // ----- Borrador anulado sin número reservado.
            bool blnCerradoPorFalla = objReserva.Anulado
                && !string.IsNullOrEmpty(objReserva.EstadoNumeroReservado)
                && FacturacionWindows.Models.EstadoReservaFactura.Normalizar(objReserva.EstadoNumeroReservado) == "O"
                && FacturacionWindows.Utilidades.DiagnosticoReserva.EsOcupadoSinConcluir(objReserva.RespuestaSoenac);

            // This handles annulled rows with no reserved number. Rows "closed by failure" are
            // left out: annulled, with mark O, and with a diagnosis of
            // occupied-without-concluding. Those rows continue to the later sections.
            if (objReserva.Anulado && objReserva.NumeroReservado == null && !blnCerradoPorFalla)
            {
                // An empty state gives an empty mark instead of normalizing null, so the
                // comparisons below simply fail.
                var strMarcaF6 = string.IsNullOrEmpty(objReserva.EstadoNumeroReservado) ? "" : FacturacionWindows.Models.EstadoReservaFactura.Normalizar(objReserva.EstadoNumeroReservado);
                string strDetalleF6 = FacturacionWindows.Utilidades.DiagnosticoReserva.SoloDiagnostico(objReserva.RespuestaSoenac);

                // An annulled draft with mark P and its own pending-to-register diagnosis gets a
                // dedicated error naming its number and insertion date.
                if (strMarcaF6 == "P"
                    && FacturacionWindows.Utilidades.DiagnosticoReserva.EsPendienteDeRegistrarPropio(objReserva.RespuestaSoenac))
                {
                    MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6PendienteDeRegistrarAnulado(objReserva.Numero, objReserva.FechaInserto), FacturacionWindows.Formularios.TipoMensaje.Error, UnirDetalleF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.LineaIdFila(intIdFactura), strDetalleF6));
                    btnBuscar_Click(this, EventArgs.Empty);
                    return;
                }

                // Marca libre con número en el JSON: se revisa si ese número lo ocupa otra fila.
                int intLibreCentral;
                int intCorrelativoCentral;
                // Mark L with both a correlative and a JSON number that parse: this checks whether
                // another row holds that number. The correlative is trimmed and parsed with the
                // invariant culture, so " 12 " parses but "12a" does not.
                if (strMarcaF6 == "L"
                    && int.TryParse((objReserva.CorrelativoUnicoCarga ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out intCorrelativoCentral)
                    && FacturacionWindows.Services.ConfirmacionNumeroService.LeerNumeroDelJson(objReserva.JsonSoenac, out intLibreCentral))
                {
                    bool blnRepetido;
                    string strDetalleRepetidoF6;
                    bool blnLibreRetiradoF6;
                    bool blnAvisableF6;
                    // DescribirLibreParaF6 returns the free-number text and fills four outputs:
                    // repeated, repeated detail, withdrawn and notifiable. Only the repeated and
                    // notifiable flags are read here.
                    string strLibreRepetidoF6 = DescribirLibreParaF6(objRepositorio, intCorrelativoCentral, intLibreCentral, intIdResolucionBorrador, objReserva.FechaInserto, out blnRepetido, out strDetalleRepetidoF6, out blnLibreRetiradoF6, out blnAvisableF6);
                    // If the number is not repeated, execution falls through to the family
                    // description below.
                    if (blnRepetido)
                    {
                        // The number is shown as prefix plus digits. For example, a prefix "A" and
                        // a number 120 give "A120".
                        string strNumeroRepetidoF6 = PrefijoDeLaNumeracion(intCorrelativoCentral, true) + intLibreCentral.ToString(CultureInfo.InvariantCulture);
                        // A notifiable case uses the occupied-from-annulled text. Otherwise the
                        // generic draft text is called with mark L and the repeated flag set. The
                        // hours come from integer division, so 125 minutes becomes 2.
                        MostrarF6(blnAvisableF6
                            ? FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6LibreOcupadoDeAnulado(strNumeroRepetidoF6, objReserva.Numero, objReserva.FechaInserto)
                            : FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6BorradorSinNumero("L", strNumeroRepetidoF6, strLibreRepetidoF6, null, objReserva.IdFacturaVentaOrigen, true, false, false, true, false, null, false, false, objReserva.MinutosDesdeInserto / 60),
                            FacturacionWindows.Formularios.TipoMensaje.Error, UnirDetalleF6(UnirDetalleF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.LineaIdFila(intIdFactura), strDetalleF6), strDetalleRepetidoF6));
                        btnBuscar_Click(this, EventArgs.Empty);
                        return;
                    }
                }

                string strDiagnosticoFamiliaF6;
                // A null family text means no related row was found, or none could be read.
                string strFamiliaF6 = DescribirFamiliaParaF6(objRepositorio, intIdFactura, intIdResolucionBorrador, null, out strDiagnosticoFamiliaF6);
                // A family text lowers the message to a warning; without one it stays an error.
                // This branch does not rerun the search.
                MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6BorradorAnuladoSinNumeroConCierre(strFamiliaF6),
                    strFamiliaF6 != null ? FacturacionWindows.Formularios.TipoMensaje.Advertencia : FacturacionWindows.Formularios.TipoMensaje.Error, UnirDetalleF6(FacturacionWindows.Utilidades.DiagnosticoReserva.SoloDiagnostico(objReserva.RespuestaSoenac), strDiagnosticoFamiliaF6));
                return;
            }

            // ----- Borrador sin numeración: diagnóstico previo a cualquier consulta a la DIAN ---------
            int intNumeroBorrador;
            // A null correlative is treated as "", so the parse fails and the draft counts as
            // having no numbering.
            bool blnTieneCorrelativoUnico = int.TryParse((objReserva.CorrelativoUnicoCarga ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out intNumeroBorrador);

            // With no correlative there is nothing to confirm, so the copies description is shown
            // and the method returns without refreshing.
            if (!blnTieneCorrelativoUnico)
            {
                string strDiagnosticoCopiasF6;
                string strCopiasF6 = DescribirCopiasParaF6(objRepositorio, intIdFactura, intIdResolucionBorrador, null, out strDiagnosticoCopiasF6);
                MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6BorradorSinNumeracion(strCopiasF6),
                    strCopiasF6 != null ? FacturacionWindows.Formularios.TipoMensaje.Advertencia : FacturacionWindows.Formularios.TipoMensaje.Error, UnirDetalleF6(FacturacionWindows.Utilidades.DiagnosticoReserva.SoloDiagnostico(objReserva.RespuestaSoenac), strDiagnosticoCopiasF6));
                return;
            }

            int intNumeroJson = 0;
            // intNumeroJson stays 0 when the JSON holds no number.
            bool blnTieneNumeroEnJson = FacturacionWindows.Services.ConfirmacionNumeroService.LeerNumeroDelJson(objReserva.JsonSoenac, out intNumeroJson);

            // Un borrador nunca numerado: sin número reservado, sin marca y sin respuesta, pero con número en el JSON.
            bool blnNuncaNumerado = objReserva.NumeroReservado == null
                && string.IsNullOrEmpty(objReserva.EstadoNumeroReservado)
                && string.IsNullOrEmpty(objReserva.StatusCode)
                && blnTieneNumeroEnJson;

            // Se cierran los borradores cuyo número ya quedó facturado.
            bool blnCambioF6 = false;
            // Before anything is shown, drafts whose number was already invoiced are closed. A
            // reserved number closes by resolution and correlative, while a never-numbered draft
            // uses the JSON-specific close. blnCambioF6 records whether anything changed, so
            // RefrescarSiCambioF6 can rerun the search later.
            if (objReserva.NumeroReservado != null)
                blnCambioF6 = objRepositorio.CerrarBorradoresConNumeroFacturado(intIdResolucionBorrador, intNumeroBorrador) > 0;
            else if (blnNuncaNumerado)
                blnCambioF6 = objRepositorio.CerrarBorradorJsonConNumeroFacturado(intIdResolucionBorrador, intNumeroBorrador, intIdFactura, intNumeroJson);

            // The row is read again because the close above may have changed its state. If the
            // reread returns null, the earlier snapshot is kept.
            objReserva = objRepositorio.ObtenerEstadoReserva(intIdFactura) ?? objReserva;

            // The mark is taken from the reread row, so a draft closed just above is handled as
            // its new mark.
            string strMarca = string.IsNullOrEmpty(objReserva.EstadoNumeroReservado) ? "" : FacturacionWindows.Models.EstadoReservaFactura.Normalizar(objReserva.EstadoNumeroReservado);
            string strPrefijo = PrefijoDeLaNumeracion(intNumeroBorrador, true);
            // The reserved number is preferred, then the JSON number, then 0. For example, with no
            // reserved number and JSON 57 the text becomes prefix + "57", while 0 gives "de su
            // intento anterior".
            int intNumeroDelBorrador = objReserva.NumeroReservado
                ?? (blnTieneNumeroEnJson ? intNumeroJson : 0);
            string strNumeroRetenido = intNumeroDelBorrador > 0 ? strPrefijo + intNumeroDelBorrador.ToString(CultureInfo.InvariantCulture) : "de su intento anterior";

            // This technical detail is reused as the base detail for most messages below.
            string strDetalle = UnirDetalleF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.DescribirBorradorTecnico(objReserva.Numero, objReserva.Id, objReserva.FechaInserto, objReserva.IdFacturaVentaOrigen), FacturacionWindows.Utilidades.DiagnosticoReserva.SoloDiagnostico(objReserva.RespuestaSoenac));

            // Marks F and P are always settled here, and every path out of this block reruns the
            // search.
            if (strMarca == "F" || strMarca == "P")
            {
                // For mark F, an annulled invoice named in the diagnosis takes priority and gets
                // its own warning.
                if (strMarca == "F"
                    && MostrarVentaFacturadaAnuladaF6(objRepositorio, objReserva, intIdResolucionBorrador, strDetalle))
                {
                    btnBuscar_Click(this, EventArgs.Empty);
                    return;
                }

                // These defaults apply to mark P: no closing text, no document, and the draft's
                // state may be affirmed.
                string strCierreF = null;
                bool blnPuedeAfirmarDocumento = true;
                bool blnDocumentoDeOtraVentaF = false;
                string strDocumento = null;
                string strDiagnosticoCopiasF6 = null;

                // Facturada: se busca la fila que cerró el número y las copias del borrador.
                if (strMarca == "F")
                {
                    int? intIdOtraVentaF6;
                    // The sale is identified by its origin, or by the row itself when it is an
                    // original; the third argument says which case applies. The call returns the
                    // id of the row that closed the number and whether the document can be
                    // affirmed.
                    strCierreF = DescribirCierrePorOtraFila(objRepositorio, objReserva.RespuestaSoenac, !objReserva.IdFacturaVentaOrigen.HasValue, objReserva.IdFacturaVentaOrigen ?? objReserva.Id, out intIdOtraVentaF6, out blnPuedeAfirmarDocumento);
                    // A closure by a different sale is only considered when affirming is allowed.
                    blnDocumentoDeOtraVentaF = blnPuedeAfirmarDocumento && EsCierreVentaDistintaF6(objReserva.RespuestaSoenac);
                    // When the draft's state cannot be affirmed, or the number went to another
                    // sale, only copies are described, with the closing row excluded. Otherwise
                    // the whole family is described.
                    if (!blnPuedeAfirmarDocumento || blnDocumentoDeOtraVentaF)
                        strDocumento = DescribirCopiasParaF6(objRepositorio, intIdFactura, intIdResolucionBorrador, intIdOtraVentaF6, out strDiagnosticoCopiasF6);
                    else
                        strDocumento = DescribirFamiliaParaF6(objRepositorio, intIdFactura, intIdResolucionBorrador, intIdOtraVentaF6, out strDiagnosticoCopiasF6);

                    // The retained number text, or "" when there is none, is passed as
                    // strDocumento, and the copies or family text as strCierreF. A non-null
                    // description therefore keeps that message from affirming. A false return
                    // means the other row is the same sale, and the generic message below is shown
                    // instead.
                    if (blnDocumentoDeOtraVentaF
                        && MostrarNumeroDeOtraVentaF6(objRepositorio, objReserva, intIdResolucionBorrador, intIdOtraVentaF6, intNumeroDelBorrador > 0 ? strNumeroRetenido : "", strDocumento, strDetalle, UnirDetalleF6(strDetalle, strDiagnosticoCopiasF6)))
                    {
                        btnBuscar_Click(this, EventArgs.Empty);
                        return;
                    }
                }

                // The generic text affirms the document only when affirming is allowed and the
                // number did not go to another sale. Hours come from integer division, as above.
                MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6BorradorSinNumero(strMarca, strNumeroRetenido, null, strCierreF, objReserva.IdFacturaVentaOrigen, blnPuedeAfirmarDocumento && !blnDocumentoDeOtraVentaF, FacturacionWindows.Utilidades.DiagnosticoReserva.EsPendienteDeRegistrarPropio(objReserva.RespuestaSoenac), false, false, false, strDocumento, blnDocumentoDeOtraVentaF, false, objReserva.MinutosDesdeInserto / 60),
                    FacturacionWindows.Formularios.TipoMensaje.Error, UnirDetalleF6(strDetalle, strDiagnosticoCopiasF6));
                btnBuscar_Click(this, EventArgs.Empty);
                return;
            }

            // Copia cuyo origen ya es una factura vigente de otra resolución.
            if (objReserva.IdFacturaVentaOrigen != null)
            {
                // For a copy, the origin row is read. If it now sits in another resolution and is
                // not annulled, the origin is a live invoice.
                var objReservaOriginal = objRepositorio.ObtenerEstadoReserva(objReserva.IdFacturaVentaOrigen.Value);
                if (objReservaOriginal != null && objReservaOriginal.IdResolucion != intIdResolucionBorrador && !objReservaOriginal.Anulado)
                {
                    // Marks O and L mean the number was observed, which changes the
                    // copy-with-invoiced-origin text.
                    bool blnNumeroAtestiguado = strMarca == "O" || strMarca == "L";
                    MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6CopiaConOrigenFacturado(objReservaOriginal.Numero, objReservaOriginal.Id, blnNumeroAtestiguado), FacturacionWindows.Formularios.TipoMensaje.Error, strDetalle);
                    btnBuscar_Click(this, EventArgs.Empty);
                    return;
                }
            }

            // Marks O and L end here with a refresh and no DIAN query.
            if (strMarca == "O" || strMarca == "L")
            {
                bool blnRepetidoF6 = false;
                bool blnAvisableF6 = false;
                bool blnLibreRetiradoF6;
                string strDetalleLibreF6 = null;
                // The free-number check only runs for mark L with a positive number; for O the
                // text stays null and the flags stay false.
                string strLibreF6 = strMarca == "L" && intNumeroDelBorrador > 0
                    ? DescribirLibreParaF6(objRepositorio, intNumeroBorrador, intNumeroDelBorrador, intIdResolucionBorrador, objReserva.FechaInserto, out blnRepetidoF6, out strDetalleLibreF6, out blnAvisableF6, out blnLibreRetiradoF6)
                    : null;
                // A registration counts as rejected only for mark L with a diagnosis class of
                // definitive rejection.
                bool blnRegistroRechazadoF6 = strMarca == "L"
                    && FacturacionWindows.Utilidades.DiagnosticoReserva.LeerClase(objReserva.RespuestaSoenac) == FacturacionWindows.Utilidades.ClaseFallaEnvio.RechazoDefinitivo;
                string strDiagnosticoCopiasBaseF6 = null;
                // Copies are not described when the number is repeated, because the repeated
                // detail already explains the case.
                string strCopiasF6 = !blnRepetidoF6
                    ? DescribirCopiasParaF6(objRepositorio, intIdFactura, intIdResolucionBorrador, null, out strDiagnosticoCopiasBaseF6)
                    : null;
                bool blnEnProcesoF6 = strMarca == "O"
                    && FacturacionWindows.Utilidades.DiagnosticoReserva.LeerClase(objReserva.RespuestaSoenac) == FacturacionWindows.Utilidades.ClaseFallaEnvio.EnProceso;
                bool blnOcupadoSinConcluirF6 = strMarca == "O"
                    && FacturacionWindows.Utilidades.DiagnosticoReserva.EsOcupadoSinConcluir(objReserva.RespuestaSoenac);

                // An occupied-without-concluding diagnosis gets its own text naming the draft.
                // Otherwise the generic draft text receives all the flags gathered above.
                MostrarF6(blnOcupadoSinConcluirF6
                    ? FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6OcupadoSinConcluir(strNumeroRetenido, FacturacionWindows.Utilidades.TextosConfirmacionNumero.NombrarBorrador(objReserva.Numero, objReserva.FechaInserto), strCopiasF6)
                    : FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6BorradorSinNumero(strMarca, strNumeroRetenido, strLibreF6, null, objReserva.IdFacturaVentaOrigen, true, false, blnEnProcesoF6, blnRepetidoF6, blnRegistroRechazadoF6, strCopiasF6, false, blnAvisableF6, objReserva.MinutosDesdeInserto / 60),
                    FacturacionWindows.Formularios.TipoMensaje.Error, UnirDetalleF6(UnirDetalleF6(strDetalle, strDetalleLibreF6), strDiagnosticoCopiasBaseF6));
                btnBuscar_Click(this, EventArgs.Empty);
                return;
            }

            // Solo se consulta la DIAN si hay un número por resolver.
            bool blnConsultarDian = objReserva.NumeroReservado != null
                && FacturacionWindows.Models.EstadoReservaFactura.TieneNumeroSinResolver(objReserva.EstadoNumeroReservado);
            // A never-numbered draft is also consulted when its prefix has a floor and the JSON
            // number reaches it. For example, with floor 100, a JSON number of 120 consults, 80
            // does not, and no floor never consults.
            if (!blnConsultarDian && blnNuncaNumerado)
            {
                int? intPisoDelPrefijo = objRepositorio.ObtenerPisoDelPrefijo(intIdResolucionBorrador, strPrefijo);
                blnConsultarDian = intPisoDelPrefijo.HasValue && intNumeroJson >= intPisoDelPrefijo.Value;
            }

            // With nothing to ask the DIAN, a copies text turns the message into a warning. The
            // search is rerun only if the close above changed rows.
            if (!blnConsultarDian)
            {
                string strDiagnosticoCopiasPinnableF6;
                string strCopiasParaBorradorF6 = DescribirCopiasParaF6(objRepositorio, intIdFactura, intIdResolucionBorrador, null, out strDiagnosticoCopiasPinnableF6);
                MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6BorradorSinNumeroPorConfirmar(null, strCopiasParaBorradorF6), strCopiasParaBorradorF6 != null ? FacturacionWindows.Formularios.TipoMensaje.Advertencia : FacturacionWindows.Formularios.TipoMensaje.Error, UnirDetalleF6(strDetalle, strDiagnosticoCopiasPinnableF6));
                RefrescarSiCambioF6(blnCambioF6);
                return;
            }

            // The lambda builds the progress text from the result's document, draft number and
            // draft date. The other arguments are passed exactly as written.
            var resultadoConfirmacion = new FacturacionWindows.Services.ConfirmacionNumeroService().Confirmar(this, intIdFactura, false, 30, r => FacturacionWindows.Utilidades.TextosConfirmacionNumero.MensajeConsultaF6(r.Documento, r.NumeroBorrador, r.FechaBorrador));

            // A duplicate sale, or an acceptance coming from an annulled draft, takes priority
            // over Desenlace. Both are shown as errors with the result's technical detail.
            if (resultadoConfirmacion.VentaDuplicada || resultadoConfirmacion.AceptadoDeBorradorAnulado)
            {
                MostrarF6(resultadoConfirmacion.VentaDuplicada ? FacturacionWindows.Utilidades.TextosConfirmacionNumero.RevisionVentaDuplicada(resultadoConfirmacion.NumeroBorrador, intIdFactura, resultadoConfirmacion.FechaBorrador, resultadoConfirmacion.Documento) : FacturacionWindows.Utilidades.TextosConfirmacionNumero.F12AceptadoDeBorradorAnulado(resultadoConfirmacion),
                    FacturacionWindows.Formularios.TipoMensaje.Error, resultadoConfirmacion.DetalleTecnico());
                btnBuscar_Click(this, EventArgs.Empty);
            }
            else if (resultadoConfirmacion.NumeroRetenidoPorElContador)
            {
                string strDiagnosticoCopiasF6;
                string strCopiasF6 = DescribirCopiasParaF6(objRepositorio, intIdFactura, intIdResolucionBorrador, null, out strDiagnosticoCopiasF6);
                MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6Libre(resultadoConfirmacion, strCopiasF6), FacturacionWindows.Formularios.TipoMensaje.Advertencia, UnirDetalleF6(resultadoConfirmacion.DetalleTecnico(), strDiagnosticoCopiasF6));
                btnBuscar_Click(this, EventArgs.Empty);
            }
            else
            {
                switch (resultadoConfirmacion.Desenlace)
                {
                    case FacturacionWindows.Models.DesenlaceNumero.Promovido:
                    case FacturacionWindows.Models.DesenlaceNumero.YaFacturada:
                        // Any promotion warning marks a partial success. The message gets a
                        // request for support appended and drops from success to warning.
                        bool blnPromocionFallidaF6 = resultadoConfirmacion.Promocion != null && resultadoConfirmacion.Promocion.Advertencias.Count > 0;
                        MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6Promovido(resultadoConfirmacion.NumeroFactura, FacturacionWindows.Services.PromocionBorradorService.ResumenFactura(intIdFactura, resultadoConfirmacion.NumeroFactura)) + (blnPromocionFallidaF6 ? "\n\nLa factura quedó registrada, pero no se pudo completar todo el proceso. Envíe una foto de este mensaje a soporte." : ""),
                            blnPromocionFallidaF6 ? FacturacionWindows.Formularios.TipoMensaje.Advertencia : FacturacionWindows.Formularios.TipoMensaje.Exito, resultadoConfirmacion.DetalleTecnico());
                        // When there is a promotion, two follow-up notices are shown in order:
                        // first for email not sent, then for vouchers to restore.
                        if (resultadoConfirmacion.Promocion != null)
                            IngresarFacturasVenta.MostrarAvisoPosterior(this, FacturacionWindows.Models.AvisoPosterior.DeCorreoNoEnviado(resultadoConfirmacion.Promocion.NumeroDefinitivo, FacturacionWindows.Utilidades.TextosConfirmacionNumero.NombrarBorrador(resultadoConfirmacion.NumeroBorrador, resultadoConfirmacion.FechaBorrador), resultadoConfirmacion.Promocion.IdFactura, resultadoConfirmacion.Promocion.CorreoNoEnviado, true));
                        if (resultadoConfirmacion.Promocion != null)
                            IngresarFacturasVenta.MostrarAvisoPosterior(this, FacturacionWindows.Models.AvisoPosterior.DeVales(resultadoConfirmacion.Promocion.ValesPorRestituir, resultadoConfirmacion.DetalleTecnico()));
                        btnBuscar_Click(this, EventArgs.Empty);
                        break;

                    // A free number is a warning when copies exist or the number was withdrawn by
                    // rejections; otherwise it is an error.
                    case FacturacionWindows.Models.DesenlaceNumero.Libre:
                        {
                            string strDiagnosticoCopiasF6;
                            string strCopiasF6 = DescribirCopiasParaF6(objRepositorio, intIdFactura, intIdResolucionBorrador, null, out strDiagnosticoCopiasF6);
                            MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6Libre(resultadoConfirmacion, strCopiasF6), (strCopiasF6 != null || resultadoConfirmacion.LibreRetiradoPorRechazos) ? FacturacionWindows.Formularios.TipoMensaje.Advertencia : FacturacionWindows.Formularios.TipoMensaje.Error, UnirDetalleF6(resultadoConfirmacion.DetalleTecnico(), strDiagnosticoCopiasF6));
                            btnBuscar_Click(this, EventArgs.Empty);
                        }
                        break;

                    // An occupied number is always a warning, naming the document that holds it
                    // plus any copies.
                    case FacturacionWindows.Models.DesenlaceNumero.Ocupado:
                        {
                            string strDiagnosticoCopiasF6;
                            string strCopiasF6 = DescribirCopiasParaF6(objRepositorio, intIdFactura, intIdResolucionBorrador, null, out strDiagnosticoCopiasF6);
                            MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6Ocupado(resultadoConfirmacion.Documento, strCopiasF6), FacturacionWindows.Formularios.TipoMensaje.Advertencia, UnirDetalleF6(resultadoConfirmacion.DetalleTecnico(), strDiagnosticoCopiasF6));
                            btnBuscar_Click(this, EventArgs.Empty);
                        }
                        break;

                    // The annulled flag of the reread row changes the in-process text.
                    case FacturacionWindows.Models.DesenlaceNumero.EnProceso:
                        MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6EnProceso(resultadoConfirmacion, objReserva.Anulado), FacturacionWindows.Formularios.TipoMensaje.Error, resultadoConfirmacion.DetalleTecnico());
                        btnBuscar_Click(this, EventArgs.Empty);
                        break;

                    // An in-flight result uses the F8 text and refreshes only if the earlier close
                    // changed rows.
                    case FacturacionWindows.Models.DesenlaceNumero.EnVuelo:
                        MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F8EnVuelo(resultadoConfirmacion), FacturacionWindows.Formularios.TipoMensaje.Error, resultadoConfirmacion.DetalleTecnico());
                        RefrescarSiCambioF6(blnCambioF6);
                        break;

                    case FacturacionWindows.Models.DesenlaceNumero.NoAplica:
                        // A missing numbering only counts when the draft has a reserved number. In
                        // that case it is logged as WARN with the motive sanitized, and shown as
                        // an error.
                        bool blnNumeracionNoExisteF6 = resultadoConfirmacion.NumeracionNoExiste && objReserva.NumeroReservado != null;
                        if (blnNumeracionNoExisteF6)
                        {
                            FacturacionWindows.Utilidades.LogBradavel.Escribir("WARN", "F6: el borrador Id " + intIdFactura.ToString() + ": " + FacturacionWindows.Utilidades.DiagnosticoReserva.Sanear(resultadoConfirmacion.Motivo) + "; no se puede confirmar con la DIAN; requiere soporte");
                            MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6NumeracionNoExiste(resultadoConfirmacion), FacturacionWindows.Formularios.TipoMensaje.Error, UnirDetalleF6(resultadoConfirmacion.DetalleTecnico(), strDetalle));
                            RefrescarSiCambioF6(blnCambioF6);
                        }
                        else
                        {
                            // In every other NoAplica case, the same "not confirmed" message as
                            // the pre-query branch is shown, with the result's detail instead.
                            string strDiagnosticoCopiasF6;
                            string strCopiasF6 = DescribirCopiasParaF6(objRepositorio, intIdFactura, intIdResolucionBorrador, null, out strDiagnosticoCopiasF6);

                            MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6BorradorSinNumeroPorConfirmar(null, strCopiasF6), strCopiasF6 != null ? FacturacionWindows.Formularios.TipoMensaje.Advertencia : FacturacionWindows.Formularios.TipoMensaje.Error, UnirDetalleF6(resultadoConfirmacion.DetalleTecnico(), strDiagnosticoCopiasF6));
                            RefrescarSiCambioF6(blnCambioF6);
                        }
                        break;

                    default:
                        // A recovery of the same draft is offered first; the in-doubt error
                        // appears only when that returns false.
                        if (!OfrecerRecuperacionDelMismoBorrador(resultadoConfirmacion))
                            MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6EnDuda(resultadoConfirmacion), FacturacionWindows.Formularios.TipoMensaje.Error, resultadoConfirmacion.DetalleTecnico());
                        RefrescarSiCambioF6(blnCambioF6);
                        break;
                }
            }
        }

        // Un descarte de copia no es un cierre por venta distinta.
        private static bool EsCierreVentaDistintaF6(string strRespuestaSoenac)
        {
            // A discarded-copy diagnosis is never a closure by a different sale.
            if (FacturacionWindows.Utilidades.DiagnosticoReserva.LeerCopiaDescartada(strRespuestaSoenac, out _, out _))
                return false;
            var strDiagnosticoCopiasF6 = FacturacionWindows.Utilidades.DiagnosticoReserva.SoloDiagnostico(strRespuestaSoenac) ?? "";
            // Only the text before the first " | " is searched. So "venta distinta | x" returns
            // true, but "x | venta distinta" returns false.
            int intCorteF6 = strDiagnosticoCopiasF6.IndexOf(" | ", StringComparison.Ordinal);
            if (intCorteF6 >= 0) strDiagnosticoCopiasF6 = strDiagnosticoCopiasF6.Substring(0, intCorteF6);
            return strDiagnosticoCopiasF6.IndexOf("venta distinta", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        // El número del borrador lo tiene otra venta. Devuelve false si la otra fila es la misma venta.
        private bool MostrarNumeroDeOtraVentaF6(FacturacionWindows.Repositories.SqlServerFacturaVentaBorradorRepository objRepositorio, FacturacionWindows.Models.ReservaFacturaVenta objReserva, int intIdResolucionBorrador, System.Nullable<int> intIdOtraVenta, string strDocumento, string strCierreF, string strDiagnostico, string strDetalle)
        {
            // The sale is identified by its origin id, or by the row's own id when it is an
            // original.
            int intIdVenta = objReserva.IdFacturaVentaOrigen ?? objReserva.Id;

            bool blnFacturadaPorOtroF6 = false;
            bool blnFacturadaAnuladaF6 = false;
            // The origin checks only apply to copies.
            if (objReserva.IdFacturaVentaOrigen != null)
            {
                var objReservaOrigen = objRepositorio.ObtenerEstadoReserva(intIdVenta);
                if (objReservaOrigen != null && objReservaOrigen.IdResolucion != intIdResolucionBorrador)
                {
                    // If the origin is a live invoice, that message is shown and true is returned.
                    // If the origin is annulled, it only blocks affirming the document.
                    if (!objReservaOrigen.Anulado)
                    {
                        MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6CopiaConOrigenFacturado(objReservaOrigen.Numero, objReservaOrigen.Id, true), FacturacionWindows.Formularios.TipoMensaje.Error, strDiagnostico);
                        return true;
                    }
                    blnFacturadaPorOtroF6 = true;
                }
                else if (objReservaOrigen != null && !string.IsNullOrEmpty(objReservaOrigen.EstadoNumeroReservado) && FacturacionWindows.Models.EstadoReservaFactura.Normalizar(objReservaOrigen.EstadoNumeroReservado) == "O" && FacturacionWindows.Utilidades.DiagnosticoReserva.EsOcupadoSinConcluir(objReservaOrigen.RespuestaSoenac))
                {
                    // An origin that is occupied-without-concluding also blocks affirming.
                    blnFacturadaAnuladaF6 = true;
                }
            }

            // The other row is read only when its id is known.
            FacturacionWindows.Models.ReservaFacturaVenta objOtraF6 = intIdOtraVenta != null
                ? objRepositorio.ObtenerEstadoReserva(intIdOtraVenta.Value)
                : null;
            // If the other row is this sale or one of its copies, nothing is shown and false is
            // returned, so the caller shows its generic message.
            if (objOtraF6 != null && (objOtraF6.Id == intIdVenta || objOtraF6.IdFacturaVentaOrigen == intIdVenta))
                return false;

            // Affirming needs no invoiced or annulled origin and no closing text from the caller.
            bool blnPuedeAfirmarDocumentoF6 = !blnFacturadaPorOtroF6 && !blnFacturadaAnuladaF6 && strCierreF == null;
            string strCierreRealF6 = strCierreF;
            FacturacionWindows.Models.CopiaDeBorrador objCopiaAnuladaF6 = null;

            if (blnPuedeAfirmarDocumentoF6)
            {
                try
                {
                    // Copies found by the guards also block affirming.
                    if (HayCopiasParaLasGuardas(objReserva.Id, intIdResolucionBorrador, objRepositorio, intIdOtraVenta))
                    {
                        blnPuedeAfirmarDocumentoF6 = false;
                    }
                    else
                    {
                        // An annulled invoice in the family blocks affirming and replaces the
                        // closing text. An original describes it as a discarded copy; a copy
                        // describes it as an invoiced sister row.
                        objCopiaAnuladaF6 = objRepositorio.ObtenerFacturaAnuladaDeLaFamilia(objReserva.Id, intIdResolucionBorrador);
                        if (objCopiaAnuladaF6 != null)
                        {
                            blnPuedeAfirmarDocumentoF6 = false;
                            strCierreRealF6 = TextosConfirmacionNumero.F6VentaFacturadaAnulada(
                                objReserva.IdFacturaVentaOrigen == null
                                    ? TextosConfirmacionNumero.DescribirCopiaDescartada(objCopiaAnuladaF6.Numero, objCopiaAnuladaF6.Id, true)
                                    : TextosConfirmacionNumero.DescribirHermanaFacturada(objCopiaAnuladaF6.Numero, objCopiaAnuladaF6.Id, objCopiaAnuladaF6.FechaInserto),
                                null);
                        }
                    }
                }
                catch (Exception exCopiasParaLasGuardasF6)
                {
                    // If reading copies fails, the error is logged and the message falls back to
                    // not affirming. Clearing the copy keeps the detail from citing an invoice
                    // that was never confirmed.
                    LogBradavel.Escribir("WARN", "F6: no se pudieron leer las copias del borrador Id " + objReserva.Id.ToString() + "; no se afirma que la venta no esté facturada: " + exCopiasParaLasGuardasF6.Message);
                    blnPuedeAfirmarDocumentoF6 = false;
                    objCopiaAnuladaF6 = null;
                }
            }

            // Affirming also requires that the draft itself is not annulled. When an annulled
            // invoice was found, its id line is placed before the detail. This path always returns
            // true.
            MostrarF6(
                TextosConfirmacionNumero.F6NumeroDeOtraVenta(strDocumento, objOtraF6 == null ? null : objOtraF6.Numero, intIdOtraVenta, blnPuedeAfirmarDocumentoF6 && !objReserva.Anulado, strCierreRealF6),
                FacturacionWindows.Formularios.TipoMensaje.Error,
                objCopiaAnuladaF6 == null ? strDetalle : UnirDetalleF6(TextosConfirmacionNumero.LineaIdFila("de la factura anulada " + objCopiaAnuladaF6.Numero, objCopiaAnuladaF6.Id), strDetalle));
            return true;
        }

        // Refresca la búsqueda solo si F6 cambió algo en la base.
        private void RefrescarSiCambioF6(bool blnCambio)
        {
            // Skipping the refresh when nothing changed keeps the grid and its selection as they
            // were.
            if (blnCambio) btnBuscar_Click(this, EventArgs.Empty);
        }

        // El diagnóstico nombra la factura que descartó este borrador: si esa factura está anulada, se avisa.
        private bool MostrarVentaFacturadaAnuladaF6(FacturacionWindows.Repositories.SqlServerFacturaVentaBorradorRepository objRepositorio, FacturacionWindows.Models.ReservaFacturaVenta objReserva, int intIdResolucionBorrador, string strDiagnostico)
        {
            int intIdCopiaF6;
            string strNumeroCopiaF6;
            // A diagnosis with no discarded copy returns false, and the caller continues with its
            // normal F mark handling.
            if (!FacturacionWindows.Utilidades.DiagnosticoReserva.LeerCopiaDescartada(objReserva.RespuestaSoenac, out intIdCopiaF6, out strNumeroCopiaF6))
                return false;

            FacturacionWindows.Models.ReservaFacturaVenta objCopiasFacturadaF6 = null;
            // A failed read is logged and handled like a missing row, so no warning is shown.
            try { objCopiasFacturadaF6 = objRepositorio.ObtenerEstadoReserva(intIdCopiaF6); }
            catch (Exception exCopiaFacturadaF6) { LogBradavel.Escribir("WARN", "F6: no se pudo leer la factura Id " + intIdCopiaF6.ToString() + " que descartó el borrador Id " + objReserva.Id.ToString() + ": " + exCopiaFacturadaF6.Message); }

            // The warning is only shown for a row that exists, belongs to another resolution (an
            // invoice) and is annulled.
            if (objCopiasFacturadaF6 == null || objCopiasFacturadaF6.IdResolucion == intIdResolucionBorrador || !objCopiasFacturadaF6.Anulado)
                return false;

            // If the invoice row has no number, the number parsed from the diagnosis is used
            // instead.
            string strDocumentoCopiaF6 = FacturacionWindows.Utilidades.TextosConfirmacionNumero.DescribirCopiaDescartada(string.IsNullOrEmpty(objCopiasFacturadaF6.Numero) ? strNumeroCopiaF6 : objCopiasFacturadaF6.Numero, intIdCopiaF6, !objReserva.IdFacturaVentaOrigen.HasValue);
            string strDiagnosticoCopiaF6;
            // Copies are described with that invoice's id excluded, so it is not reported twice.
            string strDocumentoAvisoF6 = DescribirCopiasParaF6(objRepositorio, objReserva.Id, intIdResolucionBorrador, intIdCopiaF6, out strDiagnosticoCopiaF6);
            MostrarF6(FacturacionWindows.Utilidades.TextosConfirmacionNumero.F6VentaFacturadaAnulada(strDocumentoCopiaF6, strDocumentoAvisoF6), FacturacionWindows.Formularios.TipoMensaje.Advertencia, UnirDetalleF6(strDiagnostico, strDiagnosticoCopiaF6));
            return true;
        }

        // Describe la copia del borrador que ocupa o pudo ocupar su número; null si no hay ninguna o no se pudo leer.
        private static string DescribirCopiasParaF6(FacturacionWindows.Repositories.SqlServerFacturaVentaBorradorRepository objRepositorio, int intIdFactura, int intIdResolucionBorrador, System.Nullable<int> intIdExcluir, out string strDetalle)
        {
            // The detail starts as null, so every early return leaves it defined.
            strDetalle = null;

            try
            {
                // A copy holding an unresolved number is looked for first.
                FacturacionWindows.Models.CopiaDeBorrador objCopiaF6 = objRepositorio.ObtenerCopiaConNumeroSinResolver(intIdFactura, intIdResolucionBorrador);
                bool blnSinResolverF6 = objCopiaF6 != null;
                if (objCopiaF6 == null)
                {
                    string strDetalleFamiliaF6;
                    // Without one, a family description is returned together with its own detail
                    // when it exists.
                    string strFamiliaF6 = DescribirFamiliaParaF6(objRepositorio, intIdFactura, intIdResolucionBorrador, intIdExcluir, out strDetalleFamiliaF6);
                    if (strFamiliaF6 != null)
                    {
                        strDetalle = strDetalleFamiliaF6;
                        return strFamiliaF6;
                    }
                    // As a last resort, any copy is taken, skipping intIdExcluir.
                    objCopiaF6 = objRepositorio.ObtenerCopiaDe(intIdFactura, intIdResolucionBorrador, intIdExcluir, true);
                }
                // A null result makes callers choose the error type over the warning type.
                if (objCopiaF6 == null) return null;

                // The detail and the closing text both depend on whether the copy's number is
                // still unresolved.
                strDetalle = DetalleCopiaParaF6(objCopiaF6, blnSinResolverF6);
                return TextosConfirmacionNumero.F6CierreConCopia(objCopiaF6, blnSinResolverF6, intIdResolucionBorrador);
            }
            catch (Exception exF6)
            {
                // Any read failure is logged, and both outputs are set to null, so callers treat
                // it as "no copy".
                LogBradavel.Escribir("WARN", "F6: no se pudieron leer las copias del borrador Id " + intIdFactura.ToString() + ": " + exF6.Message);
                strDetalle = null;
                return null;
            }
        }
    }
}
