/*
 * Prints or withholds the printout of a sale this form has just saved, depending on the document
 * type and on whether fiscal acceptance must be confirmed first, and handles the save-only button
 * and the client and product/service search dialogs. ImprimirTrasGuardar picks the path and builds
 * a session check that EsperarDocumentoFiscal, ImprimirGuardadoConfirmado and
 * ImprimirDocumentoPorId keep re-evaluating, so nothing prints after the user, company or
 * connection changes or the form is disposed. EsperarDocumentoFiscal reads the fiscal state and
 * opens a wait dialog while it is pending, and AvisarVentaSinDocumentoListo explains a saved sale
 * whose document is not ready. The search and client handlers pass this form to other dialogs
 * through VariablesGlobales fields, set before each modal call and cleared after it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Logica;

namespace FacturacionWindows
{
    public partial class IngresarFacturasVenta : FormBase
    {
        /// <summary>
        /// Returns whether the screen may go on after a save. Types other than 7, and type 4 when
        /// modifying, print at once without the session check and return true. The other cases need
        /// the confirmed id. A new save with no send request prints a pending copy. A new sent save
        /// with _continuidadAntesDeEnviar and _revisionTrasEnviar false and no
        /// _resumenConfirmacionFiscal prints nothing. A modification waits until the fiscal
        /// document is Lista. Any other new sent save goes through
        /// SecuenciaValidacionFiscal.ConfirmarEImprimir. Each printing path ends by returning
        /// vigente(), so a session change during printing gives false.
        /// </summary>
        private bool ImprimirTrasGuardar(int tipo, bool modificacion, bool envioSolicitado = false)
        {
            bool imprimir = tipo == 7
                || (!modificacion && tipo == 4);
            if (!imprimir)
            {
                ImprimirGuardadoConfirmado(tipo, modificacion);
                return true;
            }
            bool permitirMigracion = !envioSolicitado && !modificacion;
            // Because modificacion must be false here, !permitirMigracion can only mean that
            // envioSolicitado is true.
            bool reimpresionListoTerminada = !permitirMigracion && !modificacion
                && !_continuidadAntesDeEnviar && !_revisionTrasEnviar
                && _resumenConfirmacionFiscal == null;

            // The id check comes after the non-printing branch, so that branch does not need a
            // confirmed id; every later branch needs one and returns false without it.
            if (!_guardado.IdConfirmado.HasValue) return false;
            int id = _guardado.IdConfirmado.Value;
            // The profile company wins over the session company, and the value falls back to 0
            // when both are null; vigente rejects 0.
            int empresa = VariablesGlobales.IdEmpresaPerfil
                ?? VariablesGlobales.IdEmpresa.GetValueOrDefault();
            int? actor = VariablesGlobales.IdUsuario;
            string cadena = Datos.Conexion.ConnectionStringActivo;
            string cadenaReporte = VariablesGlobales.ConnectionStringWindows;
            int? empresaSesion = VariablesGlobales.IdEmpresa;
            int? perfilSesion = VariablesGlobales.IdEmpresaPerfil;
            // vigente compares the live globals with the values captured above. For example, if
            // another user logs in or the active connection string changes while a dialog is open,
            // it turns false and the later steps stop or cancel.
            var vigente = new Func<bool>(() =>
                actor.HasValue && empresa > 0 && !IsDisposed && !Disposing
                && VariablesGlobales.IdUsuario == actor
                && (VariablesGlobales.IdEmpresaPerfil ?? VariablesGlobales.IdEmpresa.GetValueOrDefault()) == empresa
                && Datos.Conexion.ConnectionStringActivo == cadena
                && VariablesGlobales.ConnectionStringWindows == cadenaReporte
                && VariablesGlobales.IdEmpresa == empresaSesion
                && VariablesGlobales.IdEmpresaPerfil == perfilSesion);

            if (reimpresionListoTerminada) return vigente();

            if (permitirMigracion)
            {
                ImprimirGuardadoConfirmado(tipo, false, vigente, true);
                return vigente();
            }

            if (modificacion)
            {
                // Uses the overload with no time limit and discards its outcome text; a document
                // that is not Lista, or that belongs to another id or company, blocks the print.
                FacturacionWindows.Services.DocumentoValidacionFiscal antiguo = EsperarDocumentoFiscal(cadena, id, empresa, vigente);
                if (!vigente() || antiguo == null || !antiguo.Corresponde(id, empresa) || !antiguo.Lista) return false;
                ImprimirGuardadoConfirmado(tipo, modificacion, vigente);
                return vigente();
            }

            // Asks AgentePendientesAutomaticos to review this id before the confirmation sequence
            // starts reading it.
            FacturacionWindows.Services.AgentePendientesAutomaticos.SolicitarRevision(id);
            // llamadas counts calls to the reader lambda: the first call has relectura false and
            // may open the wait dialog, and every later call has relectura true and never does.
            // Each call overwrites desenlace, so the last read's outcome is the one checked after
            // the sequence.
            int llamadas = 0;
            string desenlace = null;
            bool confirmado = FacturacionWindows.Services.SecuenciaValidacionFiscal.ConfirmarEImprimir(
                id,
                empresa,
                () => EsperarDocumentoFiscal(cadena, id, empresa, vigente, true, ++llamadas > 1, out desenlace),
                documento =>
                {
                    // A summary prepared earlier is reused, and the multiline regex rewrites every
                    // line that starts with "Número: " to the number the accepted document carries
                    // now; otherwise a summary is built from the document and the selected client.
                    string detalle = _resumenConfirmacionFiscal;
                    if (string.IsNullOrWhiteSpace(detalle))
                        detalle = "El documento " + documento.Numero + " fue aceptado por la DIAN y quedó guardado correctamente.\n\n"
                            + "Número: " + documento.Numero + "\n"
                            + "Cliente: " + ddlClientes.Text + "\n"
                            + "Fecha: " + documento.Fecha.ToString("dd/MM/yyyy HH:mm:ss") + "\n"
                            + "Total a pagar: $" + documento.Total.ToString("N0");
                    else
                        detalle = "La DIAN aceptó el documento " + documento.Numero + ".\n\n"
                            + Regex.Replace(detalle, @"(?m)^Número: [^\r\n]*",
                                m => "Número: " + documento.Numero);
                    FacturacionWindows.Formularios.FrmMensaje.Exito(this, detalle, "Envío satisfactorio");
                    FacturacionWindows.Utilidades.Diagnostico.Registrar(
                        FacturacionWindows.Utilidades.EventoFiscal.ValidacionAceptada,
                        confirmado: true);
                },
                vigente,
                () => ImprimirGuardadoConfirmado(tipo, modificacion, vigente));
            // A null outcome, as when a read was cancelled or the wait dialog was closed without
            // choosing to continue, stops the screen; any outcome text means the user was already
            // told about the saved sale, and the screen moves on.
            if (confirmado) return vigente();
            if (desenlace == null || !vigente()) return false;

            // El plazo de espera terminó con la venta ya guardada: no es un error de impresión y la
            // pantalla sigue con la siguiente venta.
            FacturacionWindows.Utilidades.LogBradavel.Escribir("INFO", "F12: venta Id " + id + " guardada; la pantalla sigue con la siguiente venta (" + desenlace + ").");
            return true;
        }

        /// <summary>
        /// Overload for waits that have no time limit and are not rereads; it discards the outcome
        /// text.
        /// </summary>
        private FacturacionWindows.Services.DocumentoValidacionFiscal EsperarDocumentoFiscal(
            string cadena, int id, int empresa, Func<bool> vigente)
        {
            string unused;
            return EsperarDocumentoFiscal(cadena, id, empresa, vigente, false, false, out unused);
        }

        /// <summary>
        /// Returns the read document, or null after telling the user why not. desenlace is set only
        /// on paths that cut the wait short, and on the timed path for send failures, rejections
        /// and documents that are not vigente. It stays null when the session changes, when a read
        /// is cancelled, or when the wait dialog is closed any other way.
        /// </summary>
        private FacturacionWindows.Services.DocumentoValidacionFiscal EsperarDocumentoFiscal(
            string cadena, int id, int empresa, Func<bool> vigente, bool conPlazo, bool relectura,
            out string desenlace)
        {
            desenlace = null;
            if (!vigente()) return null;

            FacturacionWindows.Services.DocumentoValidacionFiscal leido = null;
            Task<FacturacionWindows.Services.DocumentoValidacionFiscal> tareaEnPlano = null;
            // cortarSinJusticia marks a wait that ends without a ready document while the sale is
            // kept; razon records why and picks the message in AvisarVentaSinDocumentoListo.
            bool cortarSinJusticia = false;
            SalidaSinDocumentoListo razon = SalidaSinDocumentoListo.LecturaDeCorte;
            // The stopwatch times the first background read, so the wait dialog gets only what
            // remains of the 20000 ms budget.
            var reloj = Stopwatch.StartNew();

            if (!conPlazo)
            {
                // The untimed path reads on the calling thread. A cancellation returns null at
                // once; any other exception is logged and leaves leido null, which then opens the
                // wait dialog.
                try
                {
                    leido = FacturacionWindows.Services.SecuenciaValidacionFiscal.Leer(
                        cadena, id, empresa, vigente, CancellationToken.None);
                }
                catch (OperationCanceledException) { return null; }
                catch (Exception ex)
                {
                    FacturacionWindows.Utilidades.Diagnostico.Error(
                        ex, FacturacionWindows.Utilidades.EventoFiscal.EsperaValidacionPendiente, id);
                }
            }
            else
            {
                // The timed path reads on a pool thread, so the UI thread blocks for at most 1500
                // ms. The continuation logs a faulted read that is not a cancellation, because the
                // catch below ignores those faults.
                tareaEnPlano = Task.Run(() => FacturacionWindows.Services.SecuenciaValidacionFiscal.Leer(
                    cadena, id, empresa, vigente, CancellationToken.None));
                tareaEnPlano.ContinueWith(
                    t =>
                    {
                        Exception fallo = t.Exception.GetBaseException();
                        if (!(fallo is OperationCanceledException))
                            FacturacionWindows.Utilidades.Diagnostico.Error(
                                fallo,
                                FacturacionWindows.Utilidades.EventoFiscal.EsperaValidacionPendiente,
                                id);
                    },
                    TaskContinuationOptions.OnlyOnFaulted);
                try
                {
                    // A read still running after the wait leaves leido null, and the same task is
                    // passed on to the wait dialog.
                    if (tareaEnPlano.Wait(relectura ? 1500 : 1500))
                        leido = tareaEnPlano.Result;
                }
                catch (AggregateException ex)
                {
                    if (ex.GetBaseException() is OperationCanceledException) return null;
                }
            }

            // Pending means either no read, or a read of this id and company with none of Lista,
            // Anulada, Rechazada or EnvioFallido set. A read that belongs to another id or company
            // skips the wait and is reported below as not vigente.
            if (leido == null || (leido.Corresponde(id, empresa)
                && !leido.Lista && !leido.Anulada && !leido.Rechazada && !leido.EnvioFallido))
            {
                // A reread never opens a dialog. It is cut short at once, as SinRelectura when
                // nothing was read and as RelecturaIncompleta when the document is still pending.
                if (relectura)
                {
                    cortarSinJusticia = true;
                    razon = leido == null ? SalidaSinDocumentoListo.SinRelectura
                        : SalidaSinDocumentoListo.RelecturaIncompleta;
                }
                else
                {
                    MostrarEstadoDeVenta(conPlazo
                        ? "La venta está guardada. Comprobando su documento electrónico."
                        : "Esperando la respuesta de la DIAN antes de confirmar e imprimir.");
                    // Remaining budget for the timed wait, never less than 1 ms. For example, a
                    // first read that took the full 1500 ms leaves 18500. The untimed path passes
                    // 0.
                    int visible = conPlazo ? (int)Math.Max(1, 20000 - reloj.ElapsedMilliseconds) : 0;
                    using (var frmEspera = new FacturacionWindows.Formularios.FrmEsperarValidacionFiscal(
                        id, empresa,
                        token => FacturacionWindows.Services.SecuenciaValidacionFiscal.Leer(
                            cadena, id, empresa, vigente, token),
                        vigente, 1500, visible, tareaEnPlano))
                    {
                        // OK takes the dialog's result. SinEsperar keeps the dialog's last read,
                        // or the earlier one, and cuts the wait short. Any other close returns
                        // null with no outcome text.
                        if (frmEspera.ShowDialog(this) == DialogResult.OK)
                            leido = frmEspera.Resultado;
                        else if (frmEspera.SinEsperar)
                        {
                            cortarSinJusticia = true;
                            leido = frmEspera.UltimoLeido ?? leido;
                            razon = frmEspera.LecturaDeCorte
                                ? SalidaSinDocumentoListo.LecturaDeCorte
                                : SalidaSinDocumentoListo.EsperaCerrada;
                        }
                        else
                            return null;
                    }
                }
            }

            // The session is checked again because the user, company or connection may have
            // changed while the dialog was open.
            if (!vigente()) return null;

            if (cortarSinJusticia)
            {
                desenlace = AvisarVentaSinDocumentoListo(leido, id, empresa, razon);
                return null;
            }
            else if (leido != null && leido.Corresponde(id, empresa) && leido.EnvioFallido)
            {
                if (conPlazo) desenlace = "error HTTP del proveedor";
                FacturacionWindows.Formularios.FrmMensaje.Informacion(this,
                    "El proveedor respondió con un error HTTP al enviar " + leido.Numero + ".\n\n"
                    + "La venta sigue guardada y su aceptación no está confirmada. Revise esta misma "
                    + "venta en Buscar Facturas de Venta; no la registre otra vez.",
                    "Revisar envío del documento guardado");
                return null;
            }
            else if (leido == null || !leido.Corresponde(id, empresa) || leido.Anulada || leido.Rechazada)
            {
                // The outcome is "rechazo" only for this document when it is not annulled, which
                // here means Rechazada; null, foreign and annulled documents get "documento no
                // vigente".
                if (conPlazo) desenlace = leido != null && leido.Corresponde(id, empresa) && !leido.Anulada
                    ? "rechazo" : "documento no vigente";
                FacturacionWindows.Formularios.FrmMensaje.Informacion(this,
                    leido != null && leido.Rechazada
                        ? "La DIAN respondió con un rechazo. Revise esta misma venta antes de continuar; no se abrirá impresión."
                        : "El documento no está vigente o no corresponde a esta sesión. Revise esta misma venta antes de imprimir.",
                    "Revisar documento guardado");
                return null;
            }
            // Reached only for a read of this id and company that is not annulled, rejected or
            // failed; the modification path in ImprimirTrasGuardar still requires Lista.
            return leido;
        }

        /// <summary>
        /// Shows a warning for a saved sale whose fiscal document could not be confirmed ready, and
        /// returns the short outcome text that ImprimirTrasGuardar logs. The two reread reasons are
        /// tested first and use the accepted wording whatever was read. Only the other reasons
        /// check whether the last read is this document and Aceptada: one message covers a closed
        /// wait, one a cut-off read, and a generic one covers any case where acceptance was not
        /// seen.
        /// </summary>
        private string AvisarVentaSinDocumentoListo(
            FacturacionWindows.Services.DocumentoValidacionFiscal ultimoLeido, int id, int empresa,
            SalidaSinDocumentoListo salida)
        {
            bool tardioTrasRelectura = salida == SalidaSinDocumentoListo.SinRelectura
                || salida == SalidaSinDocumentoListo.RelecturaIncompleta;
            bool aceptadaSinComprobante = ultimoLeido != null
                && ultimoLeido.Corresponde(id, empresa) && ultimoLeido.Aceptada;
            const string FinalAlivia = "\n\nPuede seguir vendiendo. No registre ni cobre esta venta otra vez.\n\n"
                + "Revísela después en Buscar Facturas de Venta.";
            string titulo;
            string cuerpo;
            string desenlace;
            if (salida == SalidaSinDocumentoListo.SinRelectura)
            {
                titulo = "Venta aceptada · Impresión pendiente";
                cuerpo = "La DIAN aceptó la venta, pero Bradavel no pudo comprobarla de nuevo para imprimirla.";
                desenlace = "aceptada; sin relectura para imprimir";
            }
            else if (salida == SalidaSinDocumentoListo.RelecturaIncompleta)
            {
                titulo = "Venta aceptada · Impresión pendiente";
                cuerpo = "La DIAN aceptó la venta, pero al leerla de nuevo para imprimirla Bradavel no la encontró lista.";
                desenlace = "aceptada; releída sin quedar lista para imprimir";
            }
            else if (aceptadaSinComprobante && salida == SalidaSinDocumentoListo.EsperaCerrada)
            {
                titulo = "Venta aceptada · Comprobante sin verificar";
                cuerpo = "La DIAN aceptó la venta. La espera se cerró antes de que Bradavel verificara que su comprobante quedó guardado.";
                desenlace = "aceptada; espera cerrada sin verificar el comprobante";
            }
            else if (aceptadaSinComprobante)
            {
                titulo = "Venta aceptada · Comprobante sin terminar";
                cuerpo = "La DIAN aceptó la venta, pero Bradavel todavía no ha terminado de guardar su comprobante.";
                desenlace = "aceptada; comprobante sin terminar";
            }
            else
            {
                titulo = "Venta guardada · Documento electrónico sin confirmar";
                cuerpo = "La venta está guardada, pero Bradavel todavía no ha podido confirmar su documento electrónico.";
                desenlace = "documento electrónico sin confirmar";
            }
            const string Final = FinalAlivia;
            string numero = ultimoLeido == null ? null : (ultimoLeido.Numero ?? "").Trim();
            // Technical detail, for example "Venta Id 42 · último estado leído: registro N-10 ·
            // estado X · plazo de espera 20 s" for a cut-off read. A blank number or state shows a
            // placeholder, and a blank description is left out.
            string detalle = "Venta Id " + id
                + (ultimoLeido == null
                    ? " · sin lectura del estado"
                    : " · último estado leído: registro " + (string.IsNullOrEmpty(numero) ? "(sin número)" : numero)
                        + " · estado " + (string.IsNullOrWhiteSpace(ultimoLeido.Estado) ? "(sin estado)" : ultimoLeido.Estado)
                        + (string.IsNullOrWhiteSpace(ultimoLeido.Descripcion) ? "" : " · " + ultimoLeido.Descripcion.Trim()))
                + (tardioTrasRelectura
                    ? " · relectura posterior al aviso de aceptación"
                    : salida == SalidaSinDocumentoListo.EsperaCerrada
                        ? " · espera cerrada por el usuario"
                        : " · plazo de espera " + (20).ToString()
                            + " s");
            // Shown as a warning with the technical detail expanded and the width capped at 600.
            FacturacionWindows.Formularios.FrmMensaje.Mostrar(this,
                FacturacionWindows.Formularios.MensajeConfig.Crear()
                    .ConTitulo(titulo)
                    .ConMensaje(cuerpo + Final)
                    .ComoAdvertencia()
                    .ConDetalleTecnico(detalle)
                    .MostrandoDetalleTecnico()
                    .ConAnchoMaximo(600));
            return desenlace;
        }

        /// <summary>
        /// Calls _guardado.Imprimir with a print action and an error handler. The handler logs the
        /// failure, asks whether to print the same document again, and returns true only for Yes
        /// while the session is still current. reimpresion is shared by both lambdas, so after a
        /// Yes any later call of the print action passes reimpresion true. A null vigente turns off
        /// every session check here.
        /// </summary>
        private void ImprimirGuardadoConfirmado(int tipo, bool modificacion, Func<bool> vigente = null, bool copiaPendiente = false)
        {
            bool reimpresion = false;
            _guardado.Imprimir(
                id =>
                {
                    // Cancels instead of printing when the session changed; the error handler
                    // likewise returns false, without logging or asking, once the session has
                    // changed.
                    if (vigente != null && !vigente()) throw new OperationCanceledException("La sesión cambió antes de imprimir.");
                    ImprimirDocumentoPorId(id, tipo, modificacion, reimpresion, vigente, copiaPendiente);
                },
                error =>
                {
                    if (vigente != null && !vigente()) return false;
                    FacturacionWindows.Utilidades.Diagnostico.Error(
                        error,
                        FacturacionWindows.Utilidades.EventoFiscal.ImpresionSolicitada,
                        _guardado.IdConfirmado);
                    FacturacionWindows.Utilidades.LogBradavel.Escribir("ERROR", "Impresión del documento guardado Id " + _guardado.IdConfirmado + ": " + error);
                    // The default is the second button, and the full exception text goes into the
                    // technical detail.
                    var opcion = FacturacionWindows.Formularios.FrmMensaje.Mostrar(this,
                        FacturacionWindows.Formularios.MensajeConfig.Crear()
                            .ConTitulo("Documento guardado · Revisar impresión")
                            .ConMensaje(IdentificarDocumentoGuardado() + " quedó guardado. "
                                + "Hubo un problema al preparar o imprimir el comprobante.\n\n"
                                + "Revise si ya salió en la impresora. ¿Quiere volver a imprimir este mismo "
                                + "documento? También puede imprimirlo después en Buscar Facturas de Venta.")
                            .ComoAdvertencia()
                            .ConBotones(FacturacionWindows.Formularios.BotonesMensaje.SiNo)
                            .ConBotonPorDefecto(2)
                            .ConDetalleTecnico(error.ToString())
                            .ConAnchoMaximo(600));
                    reimpresion = opcion == FacturacionWindows.Formularios.ResultadoMensaje.Si;
                    return reimpresion && (vigente == null || vigente());
                });
        }

        /// <summary>
        /// Requires _guardado.IdConfirmado to have a value. Uses the confirmed number, or rereads
        /// the row when it is blank, giving for example "El documento N-10 (ID 42)", or "El
        /// documento de ID 42" when no number is found.
        /// </summary>
        private string IdentificarDocumentoGuardado()
        {
            int id = _guardado.IdConfirmado.Value;
            string numero = _guardado.NumeroConfirmado;
            if (string.IsNullOrWhiteSpace(numero))
                numero = LeerFilaSinLanzar(
                    id,
                    "número actual del documento al informar el fallo de impresión")?.Numero;
            return string.IsNullOrWhiteSpace(numero)
                ? "El documento de ID " + id
                : "El documento " + numero + " (ID " + id + ")";
        }

        /// <summary>
        /// Picks the report kind and opens ImprimirReportes for the saved id. Type 7, and type 4
        /// when not modifying, count as migration (&amp;&amp; binds before ||). Type 0, type 5, and
        /// types 1 or 4 when modifying also print; any other combination returns without printing.
        /// Each session check throws OperationCanceledException instead of printing.
        /// </summary>
        private void ImprimirDocumentoPorId(int id, int tipo, bool modificacion, bool reimpresion, Func<bool> vigente = null, bool copiaPendiente = false)
        {
            bool esMigracion = tipo == 7 || tipo == 4 && !modificacion;
            bool imprimirVenta = tipo == 0;
            bool imprimirCotizacion = tipo == 5;
            bool imprimirSoporteModificado = modificacion
                && (tipo == 1 || tipo == 4);
            if (!imprimirVenta && !imprimirCotizacion
                && !imprimirSoporteModificado && !esMigracion) return;
            if (vigente != null && !vigente()) throw new OperationCanceledException("La sesión cambió antes de preparar la impresión.");
            // ventaNueva is false for a pending copy, so only a migration print that is not a
            // pending copy is shown as a new sale.
            bool ventaNueva = esMigracion && !copiaPendiente;

            Reportes oReporte = new Reportes();
            // Type 5 gives Cotizaciones. Type 0 with regime 68 gives SalidasAlmacen. Any type
            // other than 0, or type 0 with regime 67, gives FacturasVenta. Type 0 with any other
            // regime leaves Tipo as Reportes set it.
            if (imprimirCotizacion)
                oReporte.Tipo = "Cotizaciones";
            else if (imprimirVenta && VariablesGlobales.IdRegimenTributarioEmpresa.GetValueOrDefault() == 68)
                oReporte.Tipo = "SalidasAlmacen";
            else if (!imprimirVenta || VariablesGlobales.IdRegimenTributarioEmpresa.GetValueOrDefault() == 67)
                oReporte.Tipo = "FacturasVenta";
            // Only migration prints keep FePorCorreo as Reportes set it; every other print sets it
            // to false.
            if (!esMigracion) oReporte.FePorCorreo = false;
            oReporte.ConsultarReportes();
            // A pending copy offers only the formats that FormatosLocalesPendientes keeps from the
            // queried table.
            if (copiaPendiente) oReporte.DT = ImprimirReportes.FormatosLocalesPendientes(oReporte.DT);

            using (ImprimirReportes frm = new ImprimirReportes())
            {
                if (vigente != null && !vigente()) throw new OperationCanceledException("La sesión cambió al preparar la impresión.");
                frm.ContextoVentaVigente = vigente;
                frm.CopiaPendienteSinEnvio = copiaPendiente;
                ImprimirReportes dialogo = frm;
                dialogo.EmpresaVentaGuardada = VariablesGlobales.IdEmpresaPerfil
                    ?? VariablesGlobales.IdEmpresa;
                // Outside migration, a single format is loaded straight into the three parallel
                // lists at the same index: display name, real name and printer. Migration, or
                // several formats, go through ConfigurarFormularioImpresion.
                bool unicoFormato = !esMigracion && oReporte.DT.Rows.Count == 1;
                if (unicoFormato)
                {
                    DataRow row = oReporte.DT.Rows[0];
                    frm.lstReportes.Items.Add(row["NombreMostrar"]);
                    frm.lstReportesNombreReal.Items.Add(row["Nombre"]);
                    frm.lstReportesImpresora.Items.Add(row["Impresora"]);
                }
                else
                {
                    Utilidadess.ConfigurarFormularioImpresion(frm, oReporte.DT, esMigracion);
                }

                // A pending copy starts with the first format selected when none is selected.
                if (copiaPendiente && frm.lstReportes.Items.Count > 0 && frm.lstReportes.SelectedIndex < 0)
                    frm.lstReportes.SelectedIndex = 0;

                // With no format configured, the exception leaves this method; when called from
                // ImprimirGuardadoConfirmado, it is thrown inside the print action given to
                // _guardado.Imprimir.
                if (frm.lstReportes.Items.Count == 0)
                    throw new System.InvalidOperationException("No hay un formato de impresión configurado para este documento.");

                frm.MostrarVentaGuardada(this, id, unicoFormato, reimpresion, ventaNueva);
            }
        }

        /// <summary>
        /// Saves without sending after a warning whose default is button 2; it goes ahead only on
        /// Yes. _soloGuardarSinEnviar is true only while btnGuardar_Click runs and is reset in
        /// finally, so an exception there does not leave the flag set for later saves.
        /// </summary>
        private void btnSoloGuardar_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnSoloGuardar"))
            {
            if (FrenarPorItemEnModificacion("guardar", "Solo guardar")) return;
            var r = FacturacionWindows.Formularios.FrmMensaje.Mostrar(
                this,
                FacturacionWindows.Formularios.MensajeConfig.Crear()
                    .ConTitulo("ATENCIÓN - Bradavel")
                    .ConMensaje(
                        "¿Está SEGURO de guardar SIN ENVIAR a la DIAN?\n\nEste documento NO se transmitirá "
                        + "ahora: quedará PENDIENTE y deberá enviarse después desde Buscar Facturas de Venta "
                        + "(F6).\n\nSi está facturando normalmente, responda NO y use GUARDAR Y ENVIAR A DIAN (F12).")
                    .ComoAdvertencia()
                    .ConBotones(FacturacionWindows.Formularios.BotonesMensaje.SiNo)
                    .ConBotonPorDefecto(2));
            if (r != FacturacionWindows.Formularios.ResultadoMensaje.Si) return;
            try
            {
                _soloGuardarSinEnviar = true;
                // llamada directa al manejador de guardar.
                btnGuardar_Click(sender, e);
            }
            finally
            {
                _soloGuardarSinEnviar = false;
            }
            }
        }

        /// <summary>
        /// Opens the client search modally with VariablesGlobales.Ori and FormIngresarFacturaVenta
        /// pointing at this form, and clears them after it closes. It then moves focus back to the
        /// search field and recalculates the net total with an empty argument. Exceptions show only
        /// their message in a box.
        /// </summary>
        private void btnBuscarCliente_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarCliente"))
            {
            try
            {
                VariablesGlobales.Ori = "ifventa";
                VariablesGlobales.FormIngresarFacturaVenta = this;

                BuscarClientes oFormBuscarClientes = new BuscarClientes();
                oFormBuscarClientes.ShowDialog();

                VariablesGlobales.FormIngresarFacturaVenta = null;
                VariablesGlobales.Ori = null;

                ColocarFocoBusqueda();
                CalcularTotalNeto("");
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
            }
            }
        }

        /// <summary>
        /// Follows the same steps as btnBuscarCliente_Click, using the new-client dialog.
        /// </summary>
        private void btnIngresarCliente_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnIngresarCliente"))
            {
            try
            {
                VariablesGlobales.Ori = "ifventa";
                VariablesGlobales.FormIngresarFacturaVenta = this;

                IngresarCliente oIngresarCliente = new IngresarCliente();
                oIngresarCliente.ShowDialog();

                VariablesGlobales.Ori = null;
                VariablesGlobales.FormIngresarFacturaVenta = null;

                ColocarFocoBusqueda();
                CalcularTotalNeto("");
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
            }
            }
        }

        /// <summary>
        /// Chooses the search dialog from the text before the first '.' of ddlTipoItem.Text, so "1.
        /// ..." gives "1", and compares it with the enum's numeric value as text; an item type that
        /// matches neither opens nothing.
        /// </summary>
        private void btnBuscarProductoServicio_Click(object sender, EventArgs e)
        {
            using (FacturacionWindows.Services.Uso.UsageMonitor.Enter(this, sender, "btnBuscarProductoServicio"))
            {
            try
            {
                VariablesGlobales.Ori = "ifventa";
                VariablesGlobales.FormIngresarFacturaVenta = this;

                string idTiposItems = ddlTipoItem.Text.Split('.')[0];

                if (idTiposItems == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Producto).ToString())
                {
                    BuscarProductos oBuscarProductos = new BuscarProductos();
                    // The client's price list is passed to the product search only when the hidden
                    // field is not blank; a non-numeric value throws FormatException, which the
                    // catch below handles.
                    if (!string.IsNullOrWhiteSpace(hidIdListasPreciosCliente.Text.Trim()))
                        oBuscarProductos.intIdListasPreciosCliente = Convert.ToInt32(hidIdListasPreciosCliente.Text);
                    oBuscarProductos.ShowDialog();

                    // Foco a cantidad para empezar a digitar.
                    txtCantidad.Focus();
                }
                else if (idTiposItems == Convert.ToInt32(Enumeradores.TiposItemFacturaVenta.Servicio).ToString())
                {
                    BuscarServicios oFormBuscarServicios = new BuscarServicios();
                    oFormBuscarServicios.ShowDialog();

                    // After a service search, focus follows VariablesGlobales.TipoAgregarServicio
                    // as read after the dialog closes. Normal goes to quantity, NoCambiarCantidad
                    // goes to unit value, and NoCambiarCantidadSiFechaTrue goes to unit value only
                    // when the date field is enabled. Other values move no focus.
                    if (VariablesGlobales.TipoAgregarServicio == Convert.ToInt32(Enumeradores.TipoAgregarServicio.Normal))
                        txtCantidad.Focus();
                    else if (VariablesGlobales.TipoAgregarServicio == Convert.ToInt32(Enumeradores.TipoAgregarServicio.NoCambiarCantidad))
                        txtValUnitario.Focus();
                    else if (VariablesGlobales.TipoAgregarServicio == Convert.ToInt32(Enumeradores.TipoAgregarServicio.NoCambiarCantidadSiFechaTrue))
                    {
                        if (txtFechaProductoServicio.Enabled)
                            txtValUnitario.Focus();
                        else
                            txtCantidad.Focus();
                    }
                }

                VariablesGlobales.Ori = null;
                VariablesGlobales.FormIngresarFacturaVenta = null;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error: " + ex.Message);
            }
            }
        }
    }
}
