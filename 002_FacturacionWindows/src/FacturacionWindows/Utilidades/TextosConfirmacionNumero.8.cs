using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using FacturacionWindows.Models;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Textos de las ventanas que revisan numeración: lo que se pregunta antes de revisar, lo que
    /// se encontró y lo que quedó. F7 revisa los números libres de una numeración.
    /// </summary>
    public static partial class TextosConfirmacionNumero
    {
        public static string F7DetalleResumenVigente(ResolucionFacturaVenta numeracion, ResultadoBarridoHuecos resultado)
        {
            StringBuilder objSalida = new StringBuilder();
            // The header line carries the cancellation, the response that cut the review short and
            // the error, so support can read the whole context in a single line.
            objSalida.AppendLine("REVISIÓN DE HUECOS (F7) · numeración " + NombreNumeracion(numeracion.Prefijo) + " (Id " + numeracion.Id.ToString(CultureInfo.InvariantCulture) + ")"
                + (resultado.Cancelado ? " · cancelada" : "")
                + (resultado.ConsultaQueCorto != null ? " · revisión cortada: " + DescribirRespuesta(resultado.ConsultaQueCorto) : "")
                + (string.IsNullOrEmpty(resultado.Error) ? "" : " · falla: " + resultado.Error));
            foreach (ResultadoHueco objRenglon in resultado.Resultados)
            {
                objSalida.AppendLine(objRenglon.Documento + " -> " + objRenglon.Desenlace
                    + (string.IsNullOrEmpty(objRenglon.Motivo) ? "" : " | " + objRenglon.Motivo)
                    + (objRenglon.UltimaRespuesta == null ? "" : " | DIAN: " + DescribirRespuesta(objRenglon.UltimaRespuesta))
                    + (string.IsNullOrEmpty(objRenglon.DetalleRenglon) ? "" : " | renglón: " + objRenglon.DetalleRenglon));
            }
            // TrimEnd drops the final line break left by AppendLine, and also any trailing spaces
            // in the last row.
            return objSalida.ToString().TrimEnd();
        }

        /// <summary>
        /// F7 cuando la numeración no está vigente y no tiene libres pendientes: no hay nada
        /// anulable y el mensaje lo dice.
        /// </summary>
        public static string F7NoVigenteSinLibres(string prefijo, string condicion)
        {
            return "La numeración " + NombreNumeracion(prefijo) + " está " + condicion + " y no tiene números libres pendientes." +
                   " En una numeración " + condicion + " no se revisan huecos.";
        }

        /// <summary>
        /// F7 cuando la numeración seleccionada YA NO está vigente: los números libres que le
        /// quedaron no se pueden usar nunca. La pregunta REPITE los números hasta el presupuesto
        /// de rangos y avisa que antes de anularlos se consultará a la DIAN.
        /// </summary>
        public static string F7PreguntaNoVigente(string prefijo, string condicion, IList<int> numeros)
        {
            // A single free number changes both the count wording and the DIAN warning to the
            // singular.
            bool objSoloUno = numeros.Count == 1;
            return "La numeración " + NombreNumeracion(prefijo) + " está " + condicion + " y tiene "
                 + (objSoloUno ? "1 número libre que ya no se puede usar: " : Entero(numeros.Count) + " números libres que ya no se pueden usar: ")
                 + ListaEnRangos(prefijo, numeros, PRESUPUESTO_RANGOS_PREGUNTA_LIBRES_F7) + "."
                 + (objSoloUno
                     ? "\n\nAntes de anularlo se consultará a la DIAN: si la DIAN lo tiene no se anulará, y si no se puede consultar quedará como está."
                     : "\n\nAntes de anular cada uno se consultará a la DIAN: los que la DIAN tenga no se anularán, y los que no se puedan consultar quedarán como están.")
                 + " Un número anulado no lo tomará ninguna venta."
                 + "\n\nLa revisión se puede cancelar entre un número y otro. ¿Desea continuar?";
        }

        /// <summary>
        /// Detalle técnico de F7 sin vigencia: los libres a revisar con su rango de origen y su
        /// primer dueño, para análisis sin volver a la base.
        /// </summary>
        public static string F7DetallePreguntaNoVigente(ResolucionFacturaVenta numeracion, string condicion, IList<NumeroLibre> libres)
        {
            StringBuilder objSalida = new StringBuilder();
            objSalida.AppendLine("NUMERACIÓN " + NombreNumeracion(numeracion.Prefijo) + " (Id " + numeracion.Id.ToString(CultureInfo.InvariantCulture) + ", " + condicion + ")"
                + " · rango " + numeracion.NumeroInicial.ToString(CultureInfo.InvariantCulture) + "-" + numeracion.NumeroFinal.ToString(CultureInfo.InvariantCulture)
                + " · contador " + numeracion.NumeroActual.ToString(CultureInfo.InvariantCulture));
            objSalida.AppendLine("LIBRES QUE SE VAN A REVISAR: " + Entero(libres.Count));
            foreach (NumeroLibre objLibre in libres)
            {
                // A missing origin prints as "?", and a missing first owner as "ninguno". The date
                // uses the invariant culture so the detail reads the same on any machine.
                objSalida.AppendLine("  " + Documento(numeracion.Prefijo, objLibre.Numero) + " · origen " + (objLibre.Origen ?? "?") + " · primer dueño "
                    + (objLibre.IdFacturaVentaOrigen.HasValue ? "Id " + objLibre.IdFacturaVentaOrigen.Value.ToString(CultureInfo.InvariantCulture) : "ninguno") + " · libre desde "
                    + objLibre.FechaLibre.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                    + (string.IsNullOrEmpty(objLibre.Detalle) ? "" : " · " + objLibre.Detalle));
            }
            return objSalida.ToString().TrimEnd();
        }

        #region F7 · revisión con la DIAN

        /// <summary>
        /// Casos en que la DIAN tiene el número y la línea del resumen remite al detalle técnico
        /// para reportarlo a soporte.
        /// </summary>
        public static bool F7CasoPideFoto(CasoLibreEnDian caso)
        {
            // These cases point the summary line to the technical detail. PorConfirmar,
            // RepescaLoRecupera, YaEsFactura and EnValidacionSinTenedor are not in this list;
            // PorConfirmar gets its own rule in F7PideFoto.
            return caso == CasoLibreEnDian.VentaYaFacturada
                || caso == CasoLibreEnDian.BorradorAnulado
                || caso == CasoLibreEnDian.TenedorNoRegistrable
                || caso == CasoLibreEnDian.NoExisteEnBradavel
                || caso == CasoLibreEnDian.VentaConFacturaPendiente
                || caso == CasoLibreEnDian.NoAtribuible;
        }

        /// <summary>
        /// Si la línea del resumen lleva la foto técnica: siempre cuando otra caja cambió el
        /// número mientras se revisaba; para los ocupados, según la cola de F8 y el caso.
        /// </summary>
        public static bool F7PideFoto(RevisionLibreNoVigente revision)
        {
            // A review with no case never asks for the snapshot. This holds even for a change made
            // by another till.
            if (revision == null || revision.Caso == CasoLibreEnDian.Ninguno) return false;
            if (revision.Desenlace == DesenlaceLibreNoVigente.Cambio) return true;
            if (revision.Desenlace != DesenlaceLibreNoVigente.Ocupado) return false;
            // Any queued draft with a support recovery attempt forces the technical snapshot for
            // an occupied number. This is checked before the case, so it applies to every case,
            // including PorConfirmar.
            if (revision.QuedanParaF8 != null && revision.QuedanParaF8.Exists(delegate (ReservaFacturaVenta objB) { return objB.RepescaSoporteIntento; })) return true;
            if (revision.Caso == CasoLibreEnDian.PorConfirmar)
            {
                // PorConfirmar asks for the snapshot in three situations. The first is when the
                // recovery already counted an attempt. The second is when the candidate's sale is
                // invoiced or has an invoice pending. The third is when the sale is still free (or
                // unknown) and the candidate draft is still pending confirmation ("P").
                return revision.RepescaCuentaIntento
                    || (revision.VentaDelCandidato != null && (revision.VentaDelCandidato.Estado == EstadoVentaDelBorrador.Facturada
                          || revision.VentaDelCandidato.Estado == EstadoVentaDelBorrador.ConFacturaPendiente))
                    || ((revision.VentaDelCandidato == null || revision.VentaDelCandidato.Estado == EstadoVentaDelBorrador.Libre)
                        && BorradorPendienteDeConfirmar(revision.Candidato));
            }
            // The remaining cases follow the fixed list in F7CasoPideFoto.
            return F7CasoPideFoto(revision.Caso);
        }

        private static bool BorradorPendienteDeConfirmar(ReservaFacturaVenta borrador)
        {
            // The draft's state is normalised before the comparison. A null draft never counts as
            // pending.
            return borrador != null && EstadoReservaFactura.Normalizar(borrador.EstadoNumeroReservado) == "P";
        }

        /// <summary>
        /// La línea del resumen de F7 para un número que la DIAN tiene: si otra caja lo cambió
        /// mientras se revisaba, lo dice con lo que respondió la DIAN; si no, la línea de su caso.
        /// </summary>
        public static string F7LineaLibreEnDian(RevisionLibreNoVigente revision)
        {
            if (revision.Desenlace == DesenlaceLibreNoVigente.Cambio)
            {
                string objCondicion = "tiene un documento con ese número";
                // The default wording covers any other DIAN state. Only in-process and pending
                // responses get their own wording.
                if (revision.UltimaRespuesta != null && revision.UltimaRespuesta.Estado == EstadoLogs.EnProceso) objCondicion = "tiene en validación un documento con ese número";
                else if (revision.UltimaRespuesta != null && revision.UltimaRespuesta.Estado == EstadoLogs.Pendiente) objCondicion = "respondió sin un estado definido para ese número";
                return revision.Documento + ": la DIAN " + objCondicion + ", pero mientras se revisaba otra caja usó o cambió ese número en Bradavel; los datos están en el detalle técnico." + AvisoFacturaPendienteDelCambio(revision);
            }
            return LineaDelCasoEnDian(revision);
        }

        private static bool PideNoEnviarPendiente(RevisionLibreNoVigente revision)
        {
            // The warning not to send a pending invoice only applies to numbers the DIAN holds,
            // which means occupied or changed by another till.
            if (revision.Desenlace != DesenlaceLibreNoVigente.Ocupado && revision.Desenlace != DesenlaceLibreNoVigente.Cambio) return false;
            // Invoiced and voided-draft cases only warn when a pending invoice actually exists.
            // PorConfirmar warns only when the candidate's sale has one.
            return revision.Caso == CasoLibreEnDian.VentaConFacturaPendiente
                || ((revision.Caso == CasoLibreEnDian.VentaYaFacturada || revision.Caso == CasoLibreEnDian.BorradorAnulado) && revision.IdFacturaPendiente.HasValue)
                || (revision.Caso == CasoLibreEnDian.PorConfirmar && revision.VentaDelCandidato != null
                    && revision.VentaDelCandidato.Estado == EstadoVentaDelBorrador.ConFacturaPendiente);
        }

        /// <summary>
        /// Aviso que sigue a la línea de un número que otra caja cambió: la factura pendiente que
        /// no debe enviarse a la DIAN.
        /// </summary>
        private static string AvisoFacturaPendienteDelCambio(RevisionLibreNoVigente revision)
        {
            // If this check passes and the case is neither of the two below, it can only be
            // PorConfirmar with a non-null VentaDelCandidato. That is why the last line reads it
            // without a null check.
            if (!PideNoEnviarPendiente(revision)) return "";
            if (revision.Caso == CasoLibreEnDian.VentaConFacturaPendiente)
                return " El documento es de la venta del borrador " + DescribirTenedor(revision.Dueno) + ", que tiene " + NombrarFactura(revision.NumeroFacturaPendiente)
                     + " guardada como PENDIENTE de envío. Esa factura NO debe enviarse a la DIAN (quedarían dos documentos de la misma venta): contacte a soporte para retirarla.";
            if (revision.Caso == CasoLibreEnDian.VentaYaFacturada || revision.Caso == CasoLibreEnDian.BorradorAnulado)
                return " El documento es de la venta del borrador " + DescribirTenedor(revision.Dueno) + (revision.Caso == CasoLibreEnDian.BorradorAnulado ? ", ANULADO en Bradavel." : ".") + AvisoPendienteDeVentaEnDian(revision);
            // The wording says "puede ser" because under PorConfirmar the draft is only a
            // candidate and not a confirmed owner.
            return " Puede ser de la venta del borrador " + DescribirTenedor(revision.Candidato) + ", que tiene " + NombrarFactura(revision.VentaDelCandidato.NumeroFila) + " guardada como PENDIENTE de envío: no envíe esa factura a la DIAN ni facture esa venta de nuevo hasta que soporte lo revise.";
        }

        private static string AvisoPendienteDeVentaEnDian(RevisionLibreNoVigente revision)
        {
            if (!revision.IdFacturaPendiente.HasValue) return "";
            return " Esa venta tiene además " + NombrarFactura(revision.NumeroFacturaPendiente) + " guardada como PENDIENTE de envío. Esa factura NO debe enviarse a la DIAN, que ya tiene esa venta: contacte a soporte para retirarla.";
        }

        /// <summary>
        /// La línea de un número de F7 que la DIAN tiene y por qué no se pudo anular, según su
        /// caso. Los datos del diagnóstico quedan en el detalle técnico.
        /// </summary>
        private static string LineaDelCasoEnDian(RevisionLibreNoVigente revision)
        {
            string objD = revision.Documento;
            bool objPendiente = revision.UltimaRespuesta != null && revision.UltimaRespuesta.Estado == EstadoLogs.Pendiente;
            ReservaFacturaVenta objDueno = revision.Dueno;
            ReservaFacturaVenta objCandidato = revision.Candidato;
            switch (revision.Caso)
            {
                case CasoLibreEnDian.RepescaLoRecupera:
                    return objD + ": no se anuló porque la DIAN sí lo tiene; es la venta del borrador " + DescribirTenedor(objDueno) + " y Bradavel la recupera sola en el próximo envío." + ColaQuedanParaF8(revision);
                case CasoLibreEnDian.VentaYaFacturada:
                    return objD + ": no se anuló porque la DIAN lo tiene aceptado con la venta del borrador " + DescribirTenedor(objDueno) + ", y esa venta ya está facturada " + FacturadaComo(revision.NumeroFacturaDeLaFamilia) + ": la DIAN tiene dos documentos de la misma venta y hay que anular uno con nota crédito. No la facture de nuevo." + AvisoPendienteDeVentaEnDian(revision) + ColaQuedanParaF8(revision);
                case CasoLibreEnDian.BorradorAnulado:
                    return objD + ": no se anuló porque la DIAN lo tiene aceptado y corresponde a un borrador ANULADO en Bradavel (" + DescribirTenedor(objDueno) + "). No facture esa venta de nuevo" + (revision.IdFacturaPendiente.HasValue ? "." + AvisoPendienteDeVentaEnDian(revision) : ": contacte a soporte.") + ColaQuedanParaF8(revision);
                case CasoLibreEnDian.TenedorNoRegistrable:
                    return objD + ": no se anuló porque la DIAN lo tiene aceptado con la venta del borrador " + DescribirTenedor(objDueno) + ", que Bradavel no puede registrar sola." + ColaQuedanParaF8(revision);
                case CasoLibreEnDian.VentaConFacturaPendiente:
                    return objD + ": no se anuló porque la DIAN lo tiene aceptado con la venta del borrador " + DescribirTenedor(objDueno) + ", y esa misma venta tiene " + NombrarFactura(revision.NumeroFacturaPendiente) + " guardada como PENDIENTE de envío. Esa factura NO debe enviarse a la DIAN (quedarían dos documentos de la misma venta): contacte a soporte para retirarla." + (revision.DuenoLoTomaLaRepesca ? " Bradavel registrará la venta del borrador cuando esa factura quede anulada." : "") + ColaQuedanParaF8(revision);
                case CasoLibreEnDian.PorConfirmar:
                    // Once the recovery has counted an attempt, the line explains the DIAN answer.
                    // It then either tells the user not to re-register a free or unknown sale, or
                    // closes with the state of that sale.
                    if (revision.RepescaCuentaIntento) return objD + ": no se anuló porque " + (revision.UltimaRespuesta != null && revision.UltimaRespuesta.Estado == EstadoLogs.NumeroYaProcesado ? "la DIAN dice que ese número ya fue procesado, sin mostrar el documento" : "la DIAN tiene un documento aceptado con ese número que Bradavel no pudo comparar con los suyos") + ". Puede ser la venta del borrador " + DescribirTenedor(objCandidato) + (revision.VentaDelCandidato == null || revision.VentaDelCandidato.Estado == EstadoVentaDelBorrador.Libre ? ". Con esa respuesta Bradavel no puede confirmar si es esa venta: no la registre otra vez desde cero ni la facture con F8 Reutilizar sin revisarla antes con soporte." : CierreDelPorConfirmar(revision.VentaDelCandidato, BorradorPendienteDeConfirmar(objCandidato)));
                    // Without a counted attempt, the line says the next send will check the
                    // candidate. The closing text depends on whether the candidate draft is still
                    // pending ("P").
                    return objD + ": no se anuló porque " + (objPendiente ? "la DIAN respondió sin un estado definido para ese número" : "la DIAN tiene en validación un documento con ese número") + ". Bradavel revisará en el próximo envío si es la venta del borrador " + DescribirTenedor(objCandidato) + CierreDelPorConfirmar(revision.VentaDelCandidato, BorradorPendienteDeConfirmar(objCandidato));
                case CasoLibreEnDian.EnValidacionSinTenedor:
                    return objD + ": " + (objPendiente ? "la DIAN respondió sin un estado definido para ese número" : "la DIAN tiene en validación un documento con ese número") + "; no se anuló y no se volverá a usar.";
                case CasoLibreEnDian.YaEsFactura:
                    // The document number falls back to the searched number when there is no owner
                    // or the owner has no number. An owner's number is trimmed before use.
                    return objD + ": no se anuló porque ya es la factura " + (objDueno == null ? objD : (objDueno.Numero ?? objD).Trim()) + " de Bradavel" + (objDueno != null && objDueno.Anulado ? " (anulada)" : "") + ", que la DIAN tiene aceptada." + ColaQuedanParaF8(revision);
                case CasoLibreEnDian.NoAtribuible:
                    return objD + ": no se anuló porque la DIAN tiene un documento con ese número que Bradavel no pudo comparar con los suyos; no se volverá a usar." + PosibleTenedor(revision);
                default:
                    // The default case also covers case values not listed above. It can append
                    // both the state of the candidate's sale and the queue paragraph.
                    return objD + ": ya está en la DIAN y no existe en Bradavel; no se volverá a usar." + VentaDelCandidatoYaAtendida(revision) + ColaQuedanParaF8(revision);
            }
        }

        private static string DescribirTenedor(ReservaFacturaVenta tenedor)
        {
            // A null holder is shown as "(desconocido)" and not as an error.
            return tenedor == null ? "(desconocido)" : DescribirBorrador(tenedor.Numero, tenedor.Id, tenedor.FechaInserto);
        }

        /// <summary>
        /// El documento de una fila de Bradavel: el número con su ID entre paréntesis; si no tiene
        /// número, solo el ID.
        /// </summary>
        private static string DescribirFila(string numero, int? id)
        {
            // A null id prints as "(Id 0)".
            string objId = "(Id " + id.GetValueOrDefault().ToString(CultureInfo.InvariantCulture) + ")";
            return string.IsNullOrWhiteSpace(numero) ? objId : numero.Trim() + " " + objId;
        }

        private static string NombrarFactura(string numero)
        {
            // With no number the text uses an indefinite article. The same fallback is applied in
            // FacturadaComo.
            return string.IsNullOrWhiteSpace(numero) ? "una factura" : "la factura " + numero.Trim();
        }

        private static string FacturadaComo(string numero)
        {
            return string.IsNullOrWhiteSpace(numero) ? "con otro documento" : "como " + numero.Trim();
        }

        private static string NombrarOtroDocumento(VentaDelBorrador objVenta)
        {
            // DateTime.MinValue is treated as no date. A draft with neither a number nor a date
            // gets no name, and the text stays without it.
            if (objVenta.FilaEsBorrador && (!string.IsNullOrWhiteSpace(objVenta.NumeroFila) || objVenta.FechaFila != DateTime.MinValue)) return ", el borrador " + NombrarBorrador(objVenta.NumeroFila, objVenta.FechaFila);
            if (!objVenta.FilaEsBorrador && !string.IsNullOrWhiteSpace(objVenta.NumeroFila)) return ", el documento " + objVenta.NumeroFila.Trim();
            return "";
        }

        /// <summary>
        /// El cierre de la línea de un número por confirmar: explica en qué estado quedó la venta
        /// del candidato (facturada / con factura pendiente / ya tiene otro documento); "está
        /// pendiente de confirmar con la DIAN" solo si su borrador sigue pendiente.
        /// </summary>
        private static string CierreDelPorConfirmar(VentaDelBorrador objVenta, bool candidatoPendiente)
        {
            // A null sale is treated as free, so the default branch never dereferences objVenta.
            switch (objVenta == null ? EstadoVentaDelBorrador.Libre : objVenta.Estado)
            {
                case EstadoVentaDelBorrador.Facturada:
                    return ", que ya está facturada " + FacturadaComo(objVenta.NumeroFila) + ": si lo es, la DIAN tendrá dos documentos de la misma venta y habrá que anular uno con nota crédito. No la facture de nuevo.";
                case EstadoVentaDelBorrador.ConFacturaPendiente:
                    return ", que tiene " + NombrarFactura(objVenta.NumeroFila) + " guardada como PENDIENTE de envío: no envíe esa factura a la DIAN ni facture esa venta de nuevo hasta que soporte lo revise.";
                case EstadoVentaDelBorrador.ConOtraFila:
                    return "; esa venta ya tiene otro documento en Bradavel" + NombrarOtroDocumento(objVenta) + ": no la facture de nuevo sin revisar ese documento.";
                default:
                    return candidatoPendiente
                        ? "; si no lo es, esa venta sigue sin facturar y su borrador está pendiente de confirmar con la DIAN: no la facture de nuevo sin revisarla antes con soporte."
                        : "; si no lo es, esa venta sigue sin facturar: más tarde use F8 Reutilizar sobre ese borrador en Buscar Facturas, que le dirá si ya se puede facturar.";
            }
        }

        /// <summary>
        /// Lo que F7 dice de la venta del candidato cuando Bradavel ya la tiene atendida: facturada,
        /// con factura pendiente o con otro documento.
        /// </summary>
        private static string VentaDelCandidatoYaAtendida(RevisionLibreNoVigente revision)
        {
            VentaDelBorrador objVenta = revision.VentaDelCandidato;
            // Nothing is said when there is no candidate, no sale, or the sale is still free.
            // Those cases say nothing about a sale already handled.
            if (revision.Candidato == null || objVenta == null || objVenta.Estado == EstadoVentaDelBorrador.Libre) return "";
            string objVenta2 = " La venta del borrador " + DescribirTenedor(revision.Candidato);
            switch (objVenta.Estado)
            {
                case EstadoVentaDelBorrador.Facturada:
                    return objVenta2 + " ya está facturada " + FacturadaComo(objVenta.NumeroFila) + "; no la facture de nuevo.";
                case EstadoVentaDelBorrador.ConFacturaPendiente:
                    return objVenta2 + " ya tiene " + NombrarFactura(objVenta.NumeroFila) + " pendiente de envío; no la facture de nuevo.";
                default:
                    // Si el otro documento es un borrador de la cola, ya lo nombra ColaQuedanParaF8.
                    if (objVenta.IdFila.HasValue && revision.QuedanParaF8 != null && revision.QuedanParaF8.Exists(objB => objB.Id == objVenta.IdFila.Value)) return "";
                    return objVenta2 + " ya tiene otro documento en Bradavel" + NombrarOtroDocumento(objVenta) + "; no la facture de nuevo sin revisar ese documento.";
            }
        }

        /// <summary>
        /// El párrafo que nombra las ventas de la cola que siguen sin facturar: las de borradores
        /// confirmados, para F8 Reutilizar; las de borradores pendientes de confirmar, con su aviso.
        /// </summary>
        private static string ColaQuedanParaF8(RevisionLibreNoVigente revision)
        {
            // Only drafts normalised to "C" (confirmed, pointed to F8 Reutilizar) or "P" (pending,
            // pointed to support) are named. Queued drafts in any other state get no sentence.
            if (revision.QuedanParaF8 == null || revision.QuedanParaF8.Count == 0) return "";
            List<ReservaFacturaVenta> objListos = revision.QuedanParaF8.FindAll(delegate (ReservaFacturaVenta objB)
            {
                return EstadoReservaFactura.Normalizar(objB.EstadoNumeroReservado) == "C";
            });
            List<ReservaFacturaVenta> objPendientes = revision.QuedanParaF8.FindAll(delegate (ReservaFacturaVenta objB)
            {
                return EstadoReservaFactura.Normalizar(objB.EstadoNumeroReservado) == "P";
            });
            string objTexto = "";
            if (objListos.Count == 1) objTexto += " La venta del borrador " + DescribirTenedor(objListos[0]) + " sigue sin facturar: más tarde use F8 Reutilizar sobre ese borrador en Buscar Facturas, que le dirá si ya se puede facturar.";
            else if (objListos.Count > 1) objTexto += " Las ventas de los borradores " + ListaDeBorradores(objListos) + " siguen sin facturar: más tarde use F8 Reutilizar sobre cada uno en Buscar Facturas, que le dirá si ya se puede facturar.";
            if (objPendientes.Count == 1) objTexto += " La venta del borrador " + DescribirTenedor(objPendientes[0]) + " sigue sin facturar y su borrador está pendiente de confirmar con la DIAN: no la facture de nuevo sin revisarla antes con soporte.";
            else if (objPendientes.Count > 1) objTexto += " Las ventas de los borradores " + ListaDeBorradores(objPendientes) + " siguen sin facturar y sus borradores están pendientes de confirmar con la DIAN: no las facture de nuevo sin revisarlas antes con soporte.";
            return objTexto;
        }

        /// <summary>
        /// This is only called with two or more drafts. The last one is joined with "y", so A, B, C
        /// gives "A, B y C". With a single item the result would start with " y ", and with an
        /// empty list the indexing would throw.
        /// </summary>
        private static string ListaDeBorradores(List<ReservaFacturaVenta> borradores)
        {
            List<string> objDocumentos = borradores.ConvertAll(delegate (ReservaFacturaVenta objB) { return DescribirTenedor(objB); });
            string objUltimo = objDocumentos[objDocumentos.Count - 1];
            objDocumentos.RemoveAt(objDocumentos.Count - 1);
            return string.Join(", ", objDocumentos.ToArray()) + " y " + objUltimo;
        }

        /// <summary>
        /// Lo que se puede decir del posible dueño cuando la respuesta de la DIAN no se pudo
        /// atribuir: una factura de Bradavel o la venta de un borrador.
        /// </summary>
        private static string PosibleTenedor(RevisionLibreNoVigente revision)
        {
            ReservaFacturaVenta objTenedor = revision.TenedorPosible;
            if (objTenedor == null) return "";
            if (revision.TenedorPosibleEsFactura)
            {
                string objQue = NombrarFactura(objTenedor.Numero) + (objTenedor.Anulado ? " (anulada)" : "");
                // The match is trimmed and case-insensitive, and a null on either side counts as
                // empty. When the invoice carries the same number, the DIAN document may be that
                // invoice itself.
                if (string.Equals((objTenedor.Numero ?? "").Trim(), (revision.Documento ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                    return " En Bradavel ese número es de " + objQue + ": puede ser el mismo documento.";
                // A different invoice number means the DIAN document may be an earlier send of the
                // same sale, so the sale may exist twice.
                return " Puede ser un envío anterior de la venta que hoy es " + objQue + ": si lo es, esa venta tiene dos documentos en la DIAN. No la facture de nuevo: contacte a soporte.";
            }
            return " Puede ser el de la venta del borrador " + DescribirTenedor(objTenedor) + (objTenedor.Anulado ? ", ANULADO en Bradavel" : "") + ": no facture esa venta de nuevo sin consultar a soporte.";
        }

        public static string F7ResumenNoVigente(string prefijo, string condicion, ResultadoRevisionLibres resultado)
        {
            List<int> objAnulados = new List<int>();
            List<int> objCeded = new List<int>();
            List<int> objSinRespuesta = new List<int>();
            List<int> objMovidos = new List<int>();
            List<RevisionLibreNoVigente> objEnDian = new List<RevisionLibreNoVigente>();
            int objOtrosDesenlaces = 0;
            bool objAlgunoPideFoto = false;
            foreach (RevisionLibreNoVigente objRevision in resultado.Resultados)
            {
                switch (objRevision.Desenlace)
                {
                    case DesenlaceLibreNoVigente.Anulado:
                        objAnulados.Add(objRevision.Libre.Numero);
                        break;
                    case DesenlaceLibreNoVigente.Ocupado:
                        objEnDian.Add(objRevision);
                        objAlgunoPideFoto |= F7PideFoto(objRevision);
                        break;
                    case DesenlaceLibreNoVigente.SinRespuesta:
                        objSinRespuesta.Add(objRevision.Libre.Numero);
                        break;
                    case DesenlaceLibreNoVigente.Cambio:
                        // A change made by another till still goes with the DIAN lines when the
                        // check found a case, so the summary warns about what the authority holds.
                        // A change with no case goes by the row's current state instead. "V",
                        // trimmed and compared in upper case, counts as voided by the other till,
                        // and anything else counts as moved.
                        if (objRevision.Caso != CasoLibreEnDian.Ninguno)
                        {
                            // La DIAN lo tiene y otra caja lo cambió mientras se revisaba: no se
                            // toca, pero su línea avisa lo que la DIAN tiene.
                            objEnDian.Add(objRevision);
                            objAlgunoPideFoto |= F7PideFoto(objRevision);
                        }
                        else if ((objRevision.EstadoRenglonActual ?? "").Trim().ToUpperInvariant() == "V")
                        {
                            // Lo anuló otra caja mientras se revisaba.
                            objCeded.Add(objRevision.Libre.Numero);
                        }
                        else
                        {
                            objMovidos.Add(objRevision.Libre.Numero);
                        }
                        break;
                    default:
                        objOtrosDesenlaces++;
                        break;
                }
            }
            // Outcomes outside the four handled cases are not counted as reviewed. They are only
            // passed to the closing text as a count. For example, 10 results with 2 other outcomes
            // give "8 números libres".
            int objRevisados = resultado.Resultados.Count - objOtrosDesenlaces;
            // The budget of 8 ranges is shared among the four lists, and the order of this array
            // fixes the indices used below: 0 voided, 1 voided by another till, 2 not checked, 3
            // changed. Changing the order here means changing every index into
            // objRangosPorCondicion.
            int[] objRangosPorCondicion = RepartirRangos(
                8,
                new IList<int>[]
                {
                    objAnulados,
                    objCeded,
                    objSinRespuesta,
                    objMovidos
                });
            // Una numeración no vigente ya no avanza, así que un número que siga libre allí no se
            // puede usar nunca: el encabezado lo dice con la condición de la numeración.
            StringBuilder objResumen = new StringBuilder();
            objResumen.Append("Numeración ").Append(NombreNumeracion(prefijo)).Append(" (").Append(condicion).Append("): ").Append(
                objRevisados == 0 ? "no se alcanzó a revisar ningún número libre." :
                (objRevisados == 1 ? "se revisó 1 número libre." : "se revisaron " + Entero(objRevisados) + " números libres."));
            // Voided numbers always come first and open their own paragraph after the header.
            if (objAnulados.Count > 0) objResumen.Append("\n\n• ").Append(
                objAnulados.Count == 1 ? "1 quedó anulado porque la numeración está " + condicion + ": " : Entero(objAnulados.Count) + " quedaron anulados porque la numeración está " + condicion + ": ").Append(
                ListaEnRangos(prefijo, objAnulados, objRangosPorCondicion[0])).Append(".");
            if (objEnDian.Count > 0)
            {
                // Cupo de líneas: 2 si hay pocas bolsas con números, 1 si hay más; las que piden
                // no enviar una factura pendiente salen siempre.
                int objBolsas = (objAnulados.Count > 0 ? 1 : 0) + (objCeded.Count > 0 ? 1 : 0) +
                                (objSinRespuesta.Count > 0 ? 1 : 0) + (objMovidos.Count > 0 ? 1 : 0);
                // This counts how many of the four other buckets have numbers. With two or fewer,
                // the summary has room for 2 DIAN lines, and with three or four only 1. For
                // example, voided and unreachable numbers together make two buckets, so the cap is
                // 2.
                int objCupoEnDian = objBolsas <= 2 ? 2 : 1;
                // Lo más accionable va arriba: primero las facturas pendientes que no deben
                // enviarse, luego las líneas que remiten al detalle técnico.
                objEnDian = OrdenarPorPrioridadEnDian(objEnDian);
                // Voided numbers already opened a paragraph, so the DIAN lines continue it with a
                // single line break. Otherwise they start a new paragraph.
                objResumen.Append(objAnulados.Count > 0 ? "\n" : "\n\n");
                int objMostrados = 0;
                foreach (RevisionLibreNoVigente objRevision in objEnDian)
                {
                    // The list is already sorted by priority, so every priority-0 line comes
                    // before any other. Hitting the cap only stops at a priority 1 or 2 line,
                    // which means every line about a pending invoice that must not be sent is
                    // always shown. For example, with a cap of 1 and three priority-0 lines, all
                    // three appear, and the remaining lines are counted in the closing sentence.
                    if (objMostrados >= objCupoEnDian && PrioridadLineaEnDian(objRevision) > 0) break;
                    objResumen.Append(objMostrados == 0 ? "" : "\n").Append("• ").Append(F7LineaLibreEnDian(objRevision));
                    objMostrados++;
                }
                int objResto = objEnDian.Count - objMostrados;
                // Lines left out by the cap are not lost. They are counted here and sent to the
                // technical detail.
                if (objResto > 0) objResumen.Append("\n• ").Append(objResto == 1 ? "Hay 1 número más que la DIAN tiene y no se anuló: está en el detalle técnico." : "Hay " + Entero(objResto) + " números más que la DIAN tiene y no se anularon: están en el detalle técnico.");
            }
            // Lo que otra caja anuló o cambió mientras se revisaba, y lo que no se pudo consultar,
            // va en frases aparte.
            string objSeparador = (objAnulados.Count > 0 || objEnDian.Count > 0) ? "\n" : "\n\n";
            if (objCeded.Count > 0)
            {
                objResumen.Append(objSeparador).Append("• ").Append(objCeded.Count == 1 ? "1 fue anulado por otra caja mientras se revisaba; no se pudo consultar con la DIAN y queda anulado: " : Entero(objCeded.Count) + " fueron anulados por otra caja mientras se revisaban; no se pudieron consultar con la DIAN y quedan anulados: ")
                    .Append(ListaEnRangos(prefijo, objCeded, objRangosPorCondicion[1])).Append(".");
                objSeparador = "\n";
            }
            if (objSinRespuesta.Count > 0)
            {
                // Si la revisión se cortó por una respuesta de la DIAN, el cierre ya lo explica;
                // si no, se sugiere volver a intentarlo con F7.
                string objSepDetalle = resultado.ConsultaQueCorto != null ? ": " : "; puede volver a intentarlo más tarde con F7: ";
                objResumen.Append(objSeparador).Append("• ").Append(objSinRespuesta.Count == 1
                    ? "1 no se pudo consultar con la DIAN y sigue sin anular" + objSepDetalle
                    : Entero(objSinRespuesta.Count) + " no se pudieron consultar con la DIAN y siguen sin anular" + objSepDetalle).Append(
                    ListaEnRangos(prefijo, objSinRespuesta, objRangosPorCondicion[2])).Append(".");
                objSeparador = "\n";
            }
            // Numbers changed by another till with no DIAN case are left untouched and only
            // listed.
            if (objMovidos.Count > 0) objResumen.Append(objSeparador).Append("• ").Append(
                objMovidos.Count == 1
                    ? "1 cambió mientras se revisaba (otra caja lo tocó) y no se tocó: "
                    : Entero(objMovidos.Count) + " cambiaron mientras se revisaban (otra caja los tocó) y no se tocaron: ").Append(
                ListaEnRangos(prefijo, objMovidos, objRangosPorCondicion[3])).Append(".");
            // The closing text gets the count of other outcomes and whether any line asked for the
            // snapshot, so it can point to the technical detail once.
            AgregarCierreDelF7(objResumen, objOtrosDesenlaces, resultado.Cancelado, resultado.ConsultaQueCorto, resultado.Error, objAlgunoPideFoto);
            return objResumen.ToString();
        }

        /// <summary>
        /// Prioridad de la línea de un número que la DIAN tiene: lo que avisa de una factura
        /// pendiente que no se debe enviar (0), lo que remite al detalle técnico (1), el resto (2).
        /// </summary>
        private static int PrioridadLineaEnDian(RevisionLibreNoVigente revision)
        {
            if (PideNoEnviarPendiente(revision)) return 0;
            return F7PideFoto(revision) ? 1 : 2;
        }

        private static List<RevisionLibreNoVigente> OrdenarPorPrioridadEnDian(List<RevisionLibreNoVigente> enDian)
        {
            List<RevisionLibreNoVigente> objOrden = new List<RevisionLibreNoVigente>(enDian.Count);
            // There are three passes, one per priority, and each keeps the original order within
            // its group. With n lines, PrioridadLineaEnDian is evaluated up to 3n times.
            for (int objGrupo = 0; objGrupo <= 2; objGrupo++)
                foreach (RevisionLibreNoVigente objRevision in enDian)
                    if (PrioridadLineaEnDian(objRevision) == objGrupo) objOrden.Add(objRevision);
            return objOrden;
        }

        public static string F7DetalleResumenNoVigente(ResolucionFacturaVenta numeracion, string condicion, ResultadoRevisionLibres resultado)
        {
            StringBuilder objSalida = new StringBuilder();
            objSalida.AppendLine("REVISIÓN DE LIBRES (F7) · numeración " + NombreNumeracion(numeracion.Prefijo) + " (Id " + numeracion.Id.ToString(CultureInfo.InvariantCulture) + ", " + condicion + ")"
                + (resultado.Cancelado ? " · cancelada" : "")
                + (resultado.ConsultaQueCorto != null ? " · revisión cortada: " + DescribirRespuesta(resultado.ConsultaQueCorto) : "")
                + (string.IsNullOrEmpty(resultado.Error) ? "" : " · falla: " + resultado.Error));
            AgregarDetalleDeLibres(objSalida, resultado);
            return objSalida.ToString().TrimEnd();
        }

        #endregion
    }
}
