/*
 * Builds the explanations shown by the F6 check on a draft sale and runs the recovery flows that
 * F6 can start on a selected row. The DescribirXxxParaF6 helpers read the draft repository, the
 * free-number row and the numbering, and return a short phrase plus a technical detail; they log
 * and return null when a read fails, so the caller keeps its general message. The Atender* methods
 * each decide whether they own a row, ask for confirmation, run a service and then re-run the
 * search to refresh the grid. Those flows share the recuperacionDelBorradorEnCurso flag, which
 * blocks a second recovery while one is running. MostrarEstadoVenta shares the notice label, the
 * saved grid height and the mostrandoEstadoVenta flag with the grid's SelectionChanged handler.
 */
using FacturacionWindows.Formularios;
using FacturacionWindows.Infrastructure.Configuration;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;
using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        /// <summary>
        /// F6: completa la explicación del cierre con la familia del borrador: otra copia de la venta
        /// en revisión, o un intento ocupado que todavía no se puede concluir. Sin copias que nombrar
        /// devuelve null y queda el mensaje general.
        /// </summary>
        private static string DescribirFamiliaParaF6(SqlServerFacturaVentaBorradorRepository objRepositorio,
            int intIdFactura, int intIdResolucionBorrador, int? intIdExcluir, out string strDetalle)
        {
            // The out value is set before anything else, so the final return null, which means no
            // family copy to name, also hands back a null detail.
            strDetalle = null;
            try
            {
                // Figura 1: otra copia de la familia en revisión.
                if (FamiliarEnRevision(objRepositorio, intIdFactura, intIdResolucionBorrador, out int intIdOtra, out bool blnOtraEnduda, out bool blnOtraRespondida,
                        out bool blnOtraAceptada, out string strEstadoOtra, out string strDetalleOtra, out ReservaFacturaVenta objOtraVenta))
                {
                    // A family copy in review takes precedence, and the check for an unfinished
                    // busy attempt is never reached.
                    strDetalle = strDetalleOtra;
                    // Minutes since insertion are divided by 60 to pass the elapsed hours to the
                    // message builder.
                    return TextosConfirmacionNumero.F6CierreFamiliarEnRevision(
                        objOtraVenta.Numero, objOtraVenta.FechaInserto, objOtraVenta.MinutosDesdeInserto / 60,
                        strEstadoOtra, blnOtraEnduda, blnOtraAceptada);
                }
                // Figura 2: un intento ocupado que no se puede concluir todavía.
                CopiaDeBorrador objCopia = objRepositorio.ObtenerCopiaOcupadaSinConcluirDeLaFamilia(intIdFactura, intIdResolucionBorrador);
                // Both parts must hold: the repository must return a busy copy, and
                // CopiaOcupadaSinConcluir must confirm it for this resolution; otherwise the
                // method falls through to null.
                if (objCopia != null
                    && CopiaOcupadaSinConcluir(objRepositorio, objCopia.Id, intIdResolucionBorrador,
                        out string strFacturaSinConcluir,
                        out string strDueñoSinConcluir,
                        out string strEstadoNumeroSinConcluir))
                {
                    strDetalle = DetalleFamiliarSinConcluir(objCopia.Id, objCopia.Anulado,
                        strFacturaSinConcluir,
                        strDueñoSinConcluir);
                    // Nombra también la copia que sigue al intento sin concluir, si la hay.
                    string detalleCopiaCerrado;
                    // The unfinished attempt's Id is passed, so the follow-up lookup cannot name
                    // that same attempt a second time.
                    string textoCopiaCerrado = DescribirCopiaTrasSinConcluirParaF6(objRepositorio,
                        intIdFactura, intIdResolucionBorrador, intIdExcluir, objCopia.Id, out detalleCopiaCerrado);
                    // The technical box shows the unfinished attempt first and the copy that
                    // follows it after a blank line; either part may be empty.
                    strDetalle = UnirDetalleF6(strDetalle, detalleCopiaCerrado);
                    return TextosConfirmacionNumero.F6CierreFamiliarSinConcluir(strEstadoNumeroSinConcluir,
                        strFacturaSinConcluir, textoCopiaCerrado);
                }
                // Null tells the caller to keep the general closing message.
                return null;
            }
            catch (Exception ex)
            {
                // Si no se pudo revisar, el mensaje queda como estaba (no menciona la
                // familia): omitir la figura nunca dice una cosa equivocada.
                LogBradavel.Escribir("WARN", "F6: no se pudo revisar la familia del borrador Id " + intIdFactura
                    + " (P, L en revisión u O sin concluir); el cierre no la nombra: " + ex.Message);
                // Reset, because the detail may already hold the unfinished-attempt text when a
                // later read throws; a stale detail would not match the null message.
                strDetalle = null;
                return null;
            }
        }

        /// <summary>
        /// F6: describe la copia que sigue a un intento sin concluir, siempre que esa copia no esté
        /// también sin concluir. Null si no hay una copia que nombrar, o si no se pudo leer: queda el
        /// mensaje genérico del intento.
        /// </summary>
        private static string DescribirCopiaTrasSinConcluirParaF6(SqlServerFacturaVentaBorradorRepository objRepositorio,
            int intIdFactura, int intIdResolucionBorrador, int? intIdExcluir, int intIdSinConcluir, out string strDetalle)
        {
            strDetalle = null;
            try
            {
                // Asks for the family copy while leaving out intIdExcluir.
                CopiaDeBorrador objCopia = objRepositorio.ObtenerCopiaDe(intIdFactura, intIdResolucionBorrador, intIdExcluir, true);
                // If the lookup returns the unfinished attempt itself, there is no other copy to
                // name.
                if (objCopia == null || objCopia.Id == intIdSinConcluir) return null;
                // A copy that is itself busy and unfinished is not described as the copy that
                // follows; its out values are discarded.
                if (CopiaOcupadaSinConcluir(objRepositorio, objCopia.Id, intIdResolucionBorrador,
                    out _, out _, out _))
                    return null;
                // False leaves the reserved-number fields out of the detail.
                strDetalle = DetalleCopiaParaF6(objCopia, false);
                return TextosConfirmacionNumero.F6CierreConCopia(objCopia, false, intIdResolucionBorrador);
            }
            catch (Exception ex)
            {
                LogBradavel.Escribir("WARN", "F6: no se pudo leer la copia del borrador Id " + intIdFactura
                    + " que sigue a su otro intento O sin concluir (Id " + intIdSinConcluir + "); el cierre"
                    + " solo nombra ese intento: " + ex.Message);
                strDetalle = null;
                return null;
            }
        }

        /// <summary>
        /// Joins Id, trimmed number and status code; with blnSinResolver it adds the reserved
        /// number ("?" when absent), its normalized state and "(anulada)". Example: Id 57, Numero "
        /// FV12 ", StatusCode 200 and false give "Copia de esta venta: Id 57 | FV12 | status_code
        /// 200", plus Diagnostico on its own line when that is not blank.
        /// </summary>
        private static string DetalleCopiaParaF6(CopiaDeBorrador objCopia, bool blnSinResolver)
        {
            return "Copia de esta venta: Id " + objCopia.Id.ToString(CultureInfo.InvariantCulture)
                + " | " + (objCopia.Numero ?? "").Trim() + " | status_code " + objCopia.StatusCode
                + (blnSinResolver
                    ? " | número " + (objCopia.NumeroReservado.HasValue ? objCopia.NumeroReservado.Value.ToString(CultureInfo.InvariantCulture) : "?")
                      + " en estado " + EstadoReservaFactura.Normalizar(objCopia.EstadoNumeroReservado)
                      + (objCopia.Anulado ? " (anulada)" : "")
                    : "")
                + (string.IsNullOrWhiteSpace(objCopia.Diagnostico) ? "" : Environment.NewLine + objCopia.Diagnostico);
        }

        /// <summary>
        /// Blank parts are dropped. Example: "A" and "" give "A"; "A" and "B" give "A", a blank
        /// line, then "B".
        /// </summary>
        private static string UnirDetalleF6(string strPrimero, string strSegundo)
        {
            if (string.IsNullOrWhiteSpace(strSegundo)) return strPrimero;
            if (string.IsNullOrWhiteSpace(strPrimero)) return strSegundo;
            return strPrimero + Environment.NewLine + Environment.NewLine + strSegundo;
        }

        /// <summary>
        /// Frase y detalle con el estado del renglón de libres `idNumeracion/numero` para el cierre
        /// de F6. La frase completa "ese número …" y el detalle son líneas técnicas para el recuadro.
        /// </summary>
        private static string DescribirLibreParaF6(SqlServerFacturaVentaBorradorRepository objRepositorio,
            int intIdNumeracion, int intNumero, int intIdResolucionBorrador, DateTime dtmInsertoBorrador,
            out bool blnEnRepesca, out string strDetalle, out bool blnLibreFueraDeVentana, out bool blnRenglonOcupado)
        {
            // Every out value gets a default first, so the early return for a missing row leaves
            // all flags false.
            blnEnRepesca = false;
            strDetalle = null;
            blnLibreFueraDeVentana = false;
            blnRenglonOcupado = false;
            NumeroLibre objLibre = null;
            // Records a failed read, so the detail can say "could not be read" instead of "does
            // not exist"; the phrase returned is the same in both cases.
            bool blnLeer = false;

            try
            {
                // A read failure is logged and not rethrown, so F6 still gets a phrase.
                objLibre = new ResolucionFacturaVentaService().ObtenerNumeroLibre(intIdNumeracion, intNumero);
            }
            catch (Exception ex)
            {
                blnLeer = true;
                LogBradavel.Escribir("WARN", "F6: no se pudo leer el renglón de libres " + intIdNumeracion + "/" + intNumero + ": " + ex.Message);
            }

            if (objLibre == null)
            {
                strDetalle = "Renglón de libres " + intIdNumeracion.ToString(CultureInfo.InvariantCulture)
                    + "/" + intNumero.ToString(CultureInfo.InvariantCulture) + ": "
                    + (blnLeer ? "no se pudo leer (ver bradavel.log)" : "no existe");
                return "quedó libre en su numeración";
            }

            // The state is trimmed and upper-cased so that values such as " u" match the letter
            // comparisons below; a null state becomes an empty string and ends in the default
            // case.
            string strEstado = (objLibre.Estado ?? "").Trim().ToUpperInvariant();
            strDetalle = "Renglón de libres " + intIdNumeracion.ToString(CultureInfo.InvariantCulture)
                + "/" + intNumero.ToString(CultureInfo.InvariantCulture) + ": estado " + strEstado
                + " | origen " + (objLibre.Origen ?? "").Trim()
                + (objLibre.IdFacturaVentaOrigen.HasValue ? " | primer dueño Id " + objLibre.IdFacturaVentaOrigen.Value.ToString(CultureInfo.InvariantCulture) : "")
                + (string.IsNullOrWhiteSpace(objLibre.Detalle) ? "" : Environment.NewLine + objLibre.Detalle.Trim());
            // State O marks both the row as occupied and the number as being fished again; later
            // the rule-90 branch can set blnEnRepesca while blnRenglonOcupado stays false.
            blnEnRepesca = strEstado == "O";
            blnRenglonOcupado = blnEnRepesca;
            // Out of window when the detail holds the "(I-4)" marker, or when the origin is not
            // "H" and the number was freed more than 30 days after the draft was inserted.
            // Example: freed on day 35 after insertion with origin "X" gives true; with origin "H"
            // the date check does not apply.
            blnLibreFueraDeVentana = (objLibre.Detalle ?? "").IndexOf("(I-4)", StringComparison.Ordinal) >= 0
                || ((objLibre.Origen ?? "").Trim() != "H" && objLibre.FechaLibre > dtmInsertoBorrador.AddDays(30d));

            // A used row with a known user is traced to the sale that took the number.
            if (strEstado == "U" && objLibre.IdFacturaVentaUso.HasValue)
            {
                ReservaFacturaVenta objOtra = null;
                // A failed read leaves objOtra null, and the code then goes on to the rule-90
                // check and the generic used-number phrase.
                try { objOtra = objRepositorio.ObtenerEstadoReserva(objLibre.IdFacturaVentaUso.Value); }
                catch (Exception ex) { LogBradavel.Escribir("WARN", "F6: no se pudo leer la fila Id " + objLibre.IdFacturaVentaUso.Value + " que tomó el número: " + ex.Message); }
                // A holder outside the draft's resolution is reported as already issued under its
                // own number.
                if (objOtra != null && objOtra.IdResolucion != intIdResolucionBorrador)
                {
                    strDetalle += Environment.NewLine + TextosConfirmacionNumero.LineaIdFila("que tomó el número", objOtra.Id);
                    return "ya salió como la factura " + objOtra.Numero;
                }
                // A holder still in the draft's resolution may keep the number in doubt under rule
                // 90; objOtra.Id is read only after this check returns true.
                if (DiagnosticoReserva.RetieneNumeroPorRegla90(objOtra, intNumero, intIdResolucionBorrador))
                {
                    blnEnRepesca = true;
                    strDetalle += Environment.NewLine + "La venta Id " + objOtra.Id.ToString(CultureInfo.InvariantCulture) + " retiene el número en duda por la regla 90 (se vuelve a arbitrar): " + DiagnosticoReserva.SoloDiagnostico(objOtra.RespuestaSoenac);
                    return "lo retiene otra venta que la DIAN sigue revisando";
                }
                // Otherwise the holder is treated as a sale still being sent, and its Id goes into
                // the detail.
                strDetalle += Environment.NewLine + TextosConfirmacionNumero.LineaIdFila("que tomó el número", objLibre.IdFacturaVentaUso.Value);
                return "ya lo tomó otra venta que se está enviando";
            }
            // A free number's fate depends on its numbering: whether it still exists, is exhausted
            // or expired, is active, and where its counter stands.
            if (strEstado == "L")
            {
                ResolucionFacturaVenta objNum = null;
                bool blnLeerNum = false;
                // blnLeerNum becomes true only after the call returns, so a null result with true
                // means the numbering is gone, while false means the call threw.
                try { objNum = new ResolucionFacturaVentaService().ObtenerPorIdParaConfirmar(intIdNumeracion); blnLeerNum = true; }
                catch (Exception ex) { LogBradavel.Escribir("WARN", "F6: no se pudo leer la numeración " + intIdNumeracion + ": " + ex.Message); }
                if (objNum == null)
                {
                    strDetalle += Environment.NewLine + "Numeración " + intIdNumeracion.ToString(CultureInfo.InvariantCulture)
                        + (blnLeerNum ? ": ya no existe en Bradavel" : ": no se pudo leer");
                    return blnLeerNum
                        ? "quedó libre en una numeración que ya no existe en Bradavel; ninguna venta lo usará"
                        : "quedó libre en su numeración";
                }
                // An exhausted or expired numbering can't be picked by new sales; the detail
                // mentions the F7 review only when the numbering is still active.
                if (objNum.EstaAgotada || objNum.EstaVencida)
                {
                    strDetalle += Environment.NewLine + "Numeración " + intIdNumeracion.ToString(CultureInfo.InvariantCulture)
                        + (objNum.Activo ? " activa" : " inactiva")
                        + (objNum.EstaAgotada ? " y agotada" : " y vencida")
                        + ": ninguna venta nueva la puede elegir" + (objNum.Activo ? "; el F7 de Gestión de Numeraciones revisa sus libres" : "");
                    return TextosConfirmacionNumero.FraseLibreNumeracionNoVigente(objNum.EstaAgotada);
                }
                // An inactive numbering that is neither exhausted nor expired returns without
                // adding anything to the detail.
                if (!objNum.Activo)
                    return "quedó libre en su numeración, que está inactiva; solo se usará si esa numeración se vuelve a activar";
                // Example: counter at 120 and number 125 means the counter will hand out 125
                // itself, not the free list.
                if (intNumero > objNum.NumeroActual)
                {
                    // El número está por encima del contador, y es el contador quien lo entrega.
                    strDetalle += Environment.NewLine + "Numeración " + intIdNumeracion.ToString(CultureInfo.InvariantCulture)
                        + " con el contador en " + objNum.NumeroActual.ToString(CultureInfo.InvariantCulture)
                        + ": el número está por encima; lo entrega el contador, no la lista de libres";
                    return "quedó libre y lo usará una venta cuando el contador de su numeración llegue a ese número";
                }
                // At or below the counter, the free list reuses the number.
                return "quedó libre y se usará en una venta posterior";
            }
            // A partir de tres ventas distintas rechazadas nadie más se sube a este número.
            if (objLibre.RechazosVentasDistintas.HasValue && objLibre.RechazosVentasDistintas.Value >= 3)
                return "no se volverá a usar: la DIAN lo rechazó en " + 3.ToString("N0", CultureInfo.GetCultureInfo("es-CO"))
                    + " ventas distintas";
            // The "U" case here covers only a used row with no recorded user Id, because a U row
            // with a user Id has already returned.
            switch (strEstado)
            {
                case "U": return "ya lo tomó otra venta";
                case "O": return "lo tiene un documento en la DIAN";
                case "C": return "quedó bloqueado porque ya hay otro documento de Bradavel con ese número; no se volverá a usar";
                case "V": return "quedó anulado porque esa numeración ya no está vigente o se cambió su próximo número";
                case "I": return "quedó inhabilitado porque es de un año anterior; no se volverá a usar";
                default: return "ya no está disponible";
            }
        }

        /// <summary>
        /// Indica si la excepción, o alguna de sus internas, es una falla de red.
        /// </summary>
        private static bool EsFallaDeRed(Exception ex)
        {
            // Walks the InnerException chain. Example: an HttpRequestException that wraps a
            // WebException gives true; an exception with no network type anywhere in the chain
            // gives false.
            Exception actual = ex;
            while (actual != null)
            {
                if (actual is WebException || actual is SocketException) return true;
                actual = actual.InnerException;
            }
            return false;
        }

        /// <summary>
        /// Muestra un resultado de F6 con el detalle técnico junto a su mensaje, para poder ver el
        /// cuerpo con el que se llegó a esa conclusión sin rehacer la consulta.
        /// </summary>
        private void MostrarF6(string strMensaje, TipoMensaje enuTipo, string strDetalleTecnico)
        {
            // Width is capped at 600; the detail is attached and expanded only when it has text.
            var objConfig = MensajeConfig.Crear().ConTitulo("Enviar a DIAN").ConMensaje(strMensaje).ConTipo(enuTipo).ConAnchoMaximo(600);
            if (!string.IsNullOrWhiteSpace(strDetalleTecnico)) objConfig = objConfig.ConDetalleTecnico(strDetalleTecnico).MostrandoDetalleTecnico();
            FrmMensaje.Mostrar(this, objConfig);
        }

        /// <summary>
        /// Unlike MostrarF6, the detail is always attached and shown, even when it is blank.
        /// </summary>
        private void MostrarPendienteSinConcluir(string strTitulo, string strMensaje, TipoMensaje enuTipo, string strDetalle)
        {
            FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo(strTitulo).ConMensaje(strMensaje)
                .ConTipo(enuTipo).ConAnchoMaximo(600).ConDetalleTecnico(strDetalle).MostrandoDetalleTecnico());
        }

        private void AtenderPendienteNumeroLibre(ReservaFacturaVenta fila)
        {
            // Returns without doing anything while another recovery holds the shared flag.
            if (recuperacionDelBorradorEnCurso) return;
            // A missing user falls back to 0, but a missing or non-positive company stops the
            // send.
            int intIdUsuario = VariablesGlobales.IdUsuario ?? 0;
            int intIdEmpresa = VariablesGlobales.IdEmpresa ?? 0;
            string strConnection = AppConfig.GetConnectionString();
            if (intIdEmpresa <= 0)
            {
                FrmMensaje.Advertencia(this, "Vuelva a iniciar sesión en esta empresa antes de enviar.", "Advertencia - Bradavel");
                return;
            }

            // Only a local review with no send yet asks for confirmation; continuity rows get the
            // text about the cash-register date.
            if (PendienteNumeroLibreService.EsRevisionLocalSinEnvio(fila.RespuestaSoenac))
            {
                string confirmacion = PendienteNumeroLibreService.EsContinuidad(fila.RespuestaSoenac)
                    ? "Bradavel comprobará el número y enviará esta misma venta: con la fecha de caja si es de hoy, o con la fecha de hoy si la venta es de un día anterior."
                    : "Bradavel comprobará el número de esta factura antes de enviarla. El envío usará la fecha actual; conservará la misma venta y su cobro.";
                MensajeConfig cConf = MensajeConfig.Crear().ConTitulo("Enviar factura a la DIAN")
                    .ConMensaje(confirmacion + "\n\n¿Desea continuar?").ComoAdvertencia()
                    .ConBotones(BotonesMensaje.SiNo).ConBotonPorDefecto(2);
                if (FrmMensaje.Mostrar(this, cConf) != ResultadoMensaje.Si) return;
            }
            // The flag is set only after the user confirms, and the finally clears it even if the
            // service throws.
            recuperacionDelBorradorEnCurso = true;
            try
            {
            var servicio = new PendienteNumeroLibreService(strConnection, intIdUsuario, intIdEmpresa);
            // Runs the service under a progress dialog with no cancellation; the reporter argument
            // is not used.
            ResultadoPendienteNumeroLibre resultado = Progreso.EsperaConProgreso.Ejecutar(this,
                "Enviar factura a la DIAN", "Comprobando la factura y su número…", 0,
                reporter => servicio.Ejecutar(fila.Id, fila.JsonSoenac, fila.RespuestaSoenac, CancellationToken.None));
            FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Resultado de la factura")
                .ConMensaje(resultado.Mensaje).ComoAdvertencia());
            // Re-runs the search so the grid shows the row's new state.
            btnBuscar_Click(this, EventArgs.Empty);
            }
            finally { recuperacionDelBorradorEnCurso = false; }
        }

        /// <summary>
        /// Runs the normal constructor first, then swaps in the read, recovery and refresh
        /// delegates; a null delegate throws.
        /// </summary>
        internal BuscarFacturasVenta(Func<int, ReservaFacturaVenta> leerReserva, Func<int, ResolucionFacturaVenta> leerNumeracion,
            Func<Form, ReservaFacturaVenta, DateTime, ResultadoRecuperacionBorrador> recuperar, Action refrescar) : this()
        {
            leerReservaRecuperacion = leerReserva ?? throw new ArgumentNullException(nameof(leerReserva));
            leerNumeracionRecuperacion = leerNumeracion ?? throw new ArgumentNullException(nameof(leerNumeracion));
            ejecutarRecuperacion = recuperar ?? throw new ArgumentNullException(nameof(recuperar));
            refrescarRecuperacion = refrescar ?? throw new ArgumentNullException(nameof(refrescar));
        }

        /// <summary>
        /// Muestra bajo la grilla un aviso con el estado de la venta; se oculta al cambiar la selección.
        /// </summary>
        private void MostrarEstadoVenta(string texto)
        {
            // The label and its SelectionChanged handler are created only once, so the handler is
            // never attached twice.
            if (avisoRevisionVenta == null)
            {
                avisoRevisionVenta = new Label
                {
                    AutoEllipsis = true,
                    TextAlign = ContentAlignment.MiddleLeft,
                    BackColor = SystemColors.Info,
                    ForeColor = SystemColors.InfoText,
                    AccessibleName = "Estado de la venta",
                    Visible = false
                };
                // The grid's height is saved before any shrinking; the handler restores this
                // value.
                altoNormalDeLaGrilla = grvFacturasVenta.Height;
                Controls.Add(avisoRevisionVenta);
                grvFacturasVenta.SelectionChanged += (s, e) =>
                {
                    // Selection changes while no notice is showing are ignored.
                    if (!mostrandoEstadoVenta) return;
                    mostrandoEstadoVenta = false;
                    avisoRevisionVenta.Visible = false;
                    grvFacturasVenta.Height = altoNormalDeLaGrilla;
                };
            }
            // The grid is shrunk only on the first call; later calls only replace the text.
            // Example: Font.Height 15 gives max(24, 23) = 24, so a 400-pixel grid becomes 376 and
            // the label fills the freed strip below it.
            if (!mostrandoEstadoVenta)
            {
                int intAltoAviso = Math.Max(24, Font.Height + 8);
                grvFacturasVenta.Height = altoNormalDeLaGrilla - intAltoAviso;
                avisoRevisionVenta.SetBounds(grvFacturasVenta.Left, grvFacturasVenta.Bottom, grvFacturasVenta.Width, intAltoAviso);
                mostrandoEstadoVenta = true;
                avisoRevisionVenta.Visible = true;
            }
            avisoRevisionVenta.Text = texto;
        }

        /// <summary>
        /// The same record and its number are kept, and the background agent is started to keep
        /// following the sale.
        /// </summary>
        private void MantenerEnRevision(ReservaFacturaVenta fila)
        {
            MostrarEstadoVenta("La venta " + fila.Numero + " está guardada. Su factura sigue pendiente de confirmación.");
            LogBradavel.Escribir("INFO", "Revisión de venta Id " + fila.Id + ": se conserva el mismo registro y su número.");
            try
            {
                AgentePendientesAutomaticos.Iniciar();
            }
            catch (Exception ex)
            {
                // A failure to start the agent is logged by type name only; the notice has already
                // been shown.
                LogBradavel.Escribir("WARN", "Inicio de revisión de venta Id " + fila.Id + ": " + ex.GetType().Name);
            }
        }

        /// <summary>
        /// Un borrador vigente cuyo envío quedó bloqueado en el borde con HTTP 429.
        /// </summary>
        internal static bool EsReservaLimitada(ReservaFacturaVenta fila)
        {
            // Only non-void rows in the draft resolution can qualify.
            if (fila == null || fila.Anulado
                || fila.IdResolucion != Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador))
                return false;
            string strRespuesta = fila.RespuestaSoenac;
            // With evidence, the state must be D, R or L and "respuesta_anterior" must be a
            // string; that earlier response is then classified instead of the current one.
            if (RecuperacionBorradorService.TieneEvidencia(strRespuesta))
            {
                JObject objEvidencia = RecuperacionBorradorService.LeerEvidencia(strRespuesta);
                if (objEvidencia == null
                    || (fila.EstadoNumeroReservado != "D" && fila.EstadoNumeroReservado != "R" && fila.EstadoNumeroReservado != "L"))
                    return false;
                JToken objAnterior = objEvidencia["respuesta_anterior"];
                if (objAnterior == null || objAnterior.Type != JTokenType.String) return false;
                strRespuesta = (string)objAnterior;
            }
            else if (!fila.NumeroReservado.HasValue || fila.EstadoNumeroReservado != "D")
                return false;
            // Both are required: class BloqueoBorde and HTTP 429. A 429 of another class returns
            // false.
            return DiagnosticoReserva.LeerClase(strRespuesta) == ClaseFallaEnvio.BloqueoBorde
                && DiagnosticoReserva.LeerCodigoHttp(strRespuesta) == 429;
        }

        /// <summary>
        /// True means the row was handled here and the caller should stop.
        /// </summary>
        private bool AtenderIncidenciaEnRevision(ReservaFacturaVenta fila)
        {
            if (!EsReservaLimitada(fila)) return false;
            MantenerEnRevision(fila);
            return true;
        }

        private bool AtenderReconstruccionSinJson(ReservaFacturaVenta fila)
        {
            // Only rows that are reconstruction candidates, or that have already been rebuilt, are
            // claimed.
            if (fila == null
                || (!ReconstruccionJsonVenta.EsCandidata(fila) && !ReconstruccionJsonVenta.EsReconstruida(fila.RespuestaSoenac)))
                return false;
            // A busy flag still returns true, so the caller does not try another flow on the same
            // row.
            if (recuperacionDelBorradorEnCurso) return true;
            recuperacionDelBorradorEnCurso = true;
            try
            {
                try
                {
                    JObject objEvidencia = RecuperacionBorradorService.LeerEvidencia(fila.RespuestaSoenac);
                    // The phase counts as advanced when evidence exists and "fase" is not
                    // "revision"; such rows skip the confirmation. Rows with no evidence are
                    // asked.
                    bool blnFaseAvanzada = objEvidencia != null && (string)objEvidencia["fase"] != "revision";
                    if (!blnFaseAvanzada)
                    {
                        MensajeConfig cConf = MensajeConfig.Crear().ConTitulo("Recuperar la venta guardada")
                            .ConMensaje("Esta venta está guardada y su envío está pendiente. Bradavel comprobará el comprador, los productos, el importe, el cobro y la numeración antes de recuperarla.\n\n"
                                + "Se conservarán la misma venta, su fecha original y el mismo cobro. Si ya la facturó por otro número, elija No.\n\n"
                                + "¿Desea revisar y recuperar esta venta?")
                            .ComoAdvertencia().ConBotones(BotonesMensaje.SiNo).ConBotonPorDefecto(2);
                        if (FrmMensaje.Mostrar(this, cConf) != ResultadoMensaje.Si) return true;
                        // Only candidates are prepared; an already rebuilt row is used as it is.
                        if (ReconstruccionJsonVenta.EsCandidata(fila)) fila = ReconstruccionJsonVenta.Preparar(fila);
                    }
                    ResultadoRecuperacionBorrador resultado = new RecuperacionBorradorService(null, null).Recuperar(this, fila, DateTime.Now, true);
                    FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Recuperación de la venta")
                        .ConMensaje(resultado.Mensaje).ComoAdvertencia());
                    // When the draft was promoted, a later notice reports the definitive number
                    // and whether the email went out.
                    if (resultado.Promocion != null && resultado.Promocion.Promovido)
                        IngresarFacturasVenta.MostrarAvisoPosterior(this, AvisoPosterior.DeCorreoNoEnviado(
                            resultado.Promocion.NumeroDefinitivo,
                            TextosConfirmacionNumero.NombrarBorrador(fila.Numero, fila.FechaInserto),
                            resultado.Promocion.IdFactura, resultado.Promocion.CorreoNoEnviado, true));
                    btnBuscar_Click(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    // Only the exception type is logged; the user is told the record and payment
                    // remain and not to create another invoice.
                    LogBradavel.Escribir("WARN", "Reconstrucción de JSON Id " + fila.Id + ": " + ex.GetType().Name);
                    FrmMensaje.Advertencia(this, "No se completó la recuperación. La venta conserva su registro y cobro. Consulte de nuevo con F6; no cree otra factura.", "Advertencia - Bradavel");
                }
            }
            finally { recuperacionDelBorradorEnCurso = false; }
            return true;
        }

        private bool AtenderRecuperacionEspecial(ReservaFacturaVenta fila)
        {
            // The 429 check runs first, so a rate-limited draft is kept in review and never
            // recovered here.
            if (AtenderIncidenciaEnRevision(fila)) return true;
            bool blnConEvidencia = RecuperacionBorradorService.TieneEvidencia(fila.RespuestaSoenac);
            // Sin evidencia solo se recupera un borrador vigente, sin número reservado y con el número liberado.
            if (!blnConEvidencia
                && (fila.Anulado || fila.NumeroReservado.HasValue || fila.EstadoNumeroReservado != "L"))
                return false;
            // The numbering Id comes from CorrelativoUnicoCarga; when it is not numeric, rows with
            // evidence are still claimed as handled while other rows are left to the caller.
            if (!int.TryParse(fila.CorrelativoUnicoCarga, out int intIdNumeracion)) return blnConEvidencia;
            ResolucionFacturaVenta objNumeracion = new ResolucionFacturaVentaService().ObtenerPorIdParaConfirmar(intIdNumeracion);
            // Only numbering types 4 and 7 continue; any other type, or a missing numbering, gets
            // the same return rule as above.
            if (objNumeracion == null || (objNumeracion.Tipo != 4 && objNumeracion.Tipo != 7)) return blnConEvidencia;
            if (recuperacionDelBorradorEnCurso) return true;
            recuperacionDelBorradorEnCurso = true;
            try
            {
                DateTime dtmAhora = DateTime.Now;
                JObject objEvidencia = blnConEvidencia ? RecuperacionBorradorService.LeerEvidencia(fila.RespuestaSoenac) : null;
                // A review authorized for another day is asked again. Example: "fecha_autorizada"
                // holds yesterday's yyyy-MM-dd text while today's differs, which gives true.
                bool blnRevisionDeOtroDia = objEvidencia != null && (string)objEvidencia["fase"] == "revision"
                    && (string)objEvidencia["fecha_autorizada"] != dtmAhora.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (!blnConEvidencia || blnRevisionDeOtroDia)
                {
                    MensajeConfig cConf = MensajeConfig.Crear().ConTitulo("Recuperar el mismo borrador")
                        .ConMensaje("Bradavel revisará esta venta en el proveedor antes de recuperarla sobre el mismo registro y el mismo cobro. Como su número anterior fue liberado, comprobará y reservará un número nuevo, sin tocar otras ventas.\n\n"
                            + "El envío usará la fecha " + dtmAhora.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)
                            + ". En contado se ajustará la fecha de pago del documento; en crédito se conservará el vencimiento pactado.\n\n"
                            + "¿La venta sigue pendiente y autoriza recuperarla? Si ya la facturó por otro número, elija No.")
                        .ComoAdvertencia().ConBotones(BotonesMensaje.SiNo).ConBotonPorDefecto(2);
                    if (FrmMensaje.Mostrar(this, cConf) != ResultadoMensaje.Si) return true;
                    // The message quoted dtmAhora's date, so if midnight passed while it was open,
                    // the recovery is stopped.
                    if (DateTime.Now.Date != dtmAhora.Date)
                    {
                        FrmMensaje.Advertencia(this, "Cambió el día. Vuelva a consultar con F6 para revisar la fecha.", "Advertencia - Bradavel");
                        return true;
                    }
                }
                // The flag for a review from another day is passed on to the recovery service.
                ResultadoRecuperacionBorrador resultado = new RecuperacionBorradorService(null, null).Recuperar(this, fila, DateTime.Now, blnRevisionDeOtroDia);
                FrmMensaje.Mostrar(this, MensajeConfig.Crear().ConTitulo("Recuperación de la venta")
                    .ConMensaje(resultado.Mensaje).ComoAdvertencia());
                btnBuscar_Click(this, EventArgs.Empty);
                // Returns true once the recovery has run and the grid has been refreshed.
                return true;
            }
            finally { recuperacionDelBorradorEnCurso = false; }
        }
    }
}
