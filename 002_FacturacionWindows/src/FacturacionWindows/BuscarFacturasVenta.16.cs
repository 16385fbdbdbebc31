/*
 * For a draft sales invoice whose number confirmation ended in doubt, this code decides whether to
 * keep it in review, warn that an earlier recovery already ran, or offer to resend it with the
 * same reserved number. When recovery is offered, it asks the user, refuses if the date changed
 * while the dialog was open, runs the recovery, and shows the outcome and follow-up notices before
 * refreshing the search. The reservation reader, resolution reader, recovery runner and refresh
 * are optional delegates; when any is null, the concrete repository, service or search handler is
 * used instead. Nested types describe F6 registration and its decisions.
 */
using FacturacionWindows.Models;
using FacturacionWindows.Services;
using System;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using System.Net.Mail;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Globalization;
using FacturacionWindows.Formularios;
using ClosedXML.Excel;

namespace FacturacionWindows
{
    public partial class BuscarFacturasVenta : FormBase
    {
        /// <summary>
        /// Re-entrancy guard. While a recovery dialog or send is running, a second call returns
        /// true at once instead of opening another one. It is reset in the finally block, so an
        /// exception does not leave it stuck.
        /// </summary>
        private bool recuperacionDelBorradorEnCurso;
        /// <summary>
        /// When this delegate is null, the reservation state is read from the SQL Server draft
        /// repository, keyed by the confirmation's draft Id.
        /// </summary>
        private readonly Func<int, ReservaFacturaVenta> leerReservaRecuperacion;
        private readonly Func<int, ResolucionFacturaVenta> leerNumeracionRecuperacion;
        /// <summary>
        /// When null, a new RecuperacionBorradorService performs the recovery. Its result carries
        /// the message and the optional promotion details.
        /// </summary>
        private readonly Func<Form, ReservaFacturaVenta, DateTime,
            FacturacionWindows.Services.ResultadoRecuperacionBorrador> ejecutarRecuperacion;
        /// <summary>
        /// Called after a recovery attempt. When null, the search is rerun through btnBuscar_Click.
        /// </summary>
        private readonly Action refrescarRecuperacion;

        /// <summary>
        /// Returns true when the situation was handled here: kept in review, warned, declined by
        /// the user, date changed, or recovered. Returns false only when recovery does not apply or
        /// the resolution is missing or of another type.
        /// </summary>
        private bool OfrecerRecuperacionDelMismoBorrador(ResultadoConfirmacionNumero confirmacion)
        {
            if (recuperacionDelBorradorEnCurso) return true;
            var reserva = leerReservaRecuperacion == null
                ? new FacturacionWindows.Repositories.SqlServerFacturaVentaBorradorRepository().ObtenerEstadoReserva(confirmacion.IdBorrador)
                : leerReservaRecuperacion(confirmacion.IdBorrador);
            // Since && binds tighter than ||, the final test reads SinRegistro ||
            // (RespuestaIlegible && CodigoHttp == 429). An unreadable response with HTTP 500
            // therefore fails it, and the case falls through to the normal offer checks. A
            // SinRegistro state passes it regardless of the HTTP code.
            if (reserva != null && !reserva.Anulado
                && reserva.IdResolucion == Convert.ToInt32(Enumeradores.ResolucionesFacturasVenta.Borrador)
                && reserva.NumeroReservado.HasValue && !string.IsNullOrWhiteSpace(reserva.JsonSoenac)
                && confirmacion.Desenlace == DesenlaceNumero.EnDuda && !confirmacion.ErrorAlConfirmar
                && !confirmacion.VentaDuplicada && !confirmacion.DeLaRegla90
                && confirmacion.Clase != Utilidades.ClaseFallaEnvio.EnProceso
                && confirmacion.Clase != Utilidades.ClaseFallaEnvio.NumeroYaProcesado
                && confirmacion.Promocion == null && confirmacion.UltimaRespuesta != null
                && (confirmacion.UltimaRespuesta.Estado == EstadoLogs.SinRegistro
                    || confirmacion.UltimaRespuesta.Estado == EstadoLogs.RespuestaIlegible
                    && confirmacion.UltimaRespuesta.CodigoHttp == 429))
            {
                // Sin respuesta útil del proveedor no se ofrece recuperar:
                // la reserva se mantiene en revisión.
                MantenerEnRevision(reserva);
                // Handled without any dialog, so the caller gets no recovery offer for this
                // reservation.
                return true;
            }
            if (!RecuperacionBorradorService.PuedeOfrecerse(confirmacion, reserva))
            {
                // The service refused the offer, but the stored provider response already shows
                // evidence and the outcome is still in doubt. The user is warned not to resend,
                // and the method reports the case as handled. Without evidence it returns false.
                if (reserva != null && RecuperacionBorradorService.TieneEvidencia(reserva.RespuestaSoenac)
                    && confirmacion.Desenlace == DesenlaceNumero.EnDuda)
                {
                    FrmMensaje.Advertencia(this,
                        "Ya se intentó recuperar esta factura y su aceptación sigue sin confirmarse. " +
                        "El número permanece reservado. F6 permite consultar de nuevo y completar el registro " +
                        "si aparece aceptada. Si continúa sin aclararse, solicite revisión de soporte; no repita " +
                        "el envío ni cree otra factura por esta venta.", "Advertencia - Bradavel");
                    return true;
                }
                return false;
            }
            var resolucion = leerNumeracionRecuperacion == null
                ? new FacturacionWindows.Services.ResolucionFacturaVentaService().ObtenerPorIdParaConfirmar(confirmacion.IdResolucion)
                : leerNumeracionRecuperacion(confirmacion.IdResolucion);
            // Only resolutions of type 7 or 4 may be recovered. Any other type, or no resolution
            // at all, returns false before the guard is set.
            if (resolucion == null || (resolucion.Tipo != 7 && resolucion.Tipo != 4)) return false;
            // The guard is set here, so the dialog, the send and the refresh all run under it.
            recuperacionDelBorradorEnCurso = true;
            try
            {
                // Si se recupera, el envío usará la fecha actual; se avisa antes
                // de pedir la confirmación.
                var fechaAlRegistrar = DateTime.Now;
                var aviso = "El proveedor informa lentitud o indisponibilidad para " + confirmacion.Documento + ". " +
                    "La aceptación sigue sin confirmarse.\n\n" +
                    "Puede intentar recuperar esta venta conservando su mismo número, comprador, productos e importes. " +
                    "Bradavel volverá a consultar al proveedor y buscará otras facturas que pudieran corresponder a la venta antes de enviar.\n\n" +
                    "Si se realiza el envío, usará la fecha actual: " + fechaAlRegistrar.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) +
                    ". En contado se ajustará también el vencimiento; en crédito se conservará el vencimiento pactado.\n\n" +
                    "¿Esta venta sigue pendiente y desea recuperarla con el mismo número? Si ya la facturó por otro número, elija No.";
                var confirmar = MensajeConfig.Crear().ConTitulo("Recuperar factura sin crear otra venta")
                    .ConMensaje(aviso).ComoAdvertencia().ConBotones(BotonesMensaje.SiNo)
                    .ConBotonPorDefecto(2);
                // Any answer other than Yes, including closing the window, sends nothing and
                // counts as handled.
                if (FrmMensaje.Mostrar(this, confirmar) != ResultadoMensaje.Si) return true;
                // La ventana espera la elección del usuario. Si la sesión cruzó
                // medianoche, la fecha visible ya no corresponde a la que se
                // enviará ni a la que el proveedor podrá validar; no se recupera.
                if (DateTime.Now.Date != fechaAlRegistrar.Date)
                {
                    FrmMensaje.Error(this,
                        "Cambió el día mientras confirmaba. Vuelva a consultar con F6 para revisar la fecha.");
                    return true;
                }
                // DateTime.Now is read again, but the check above has confirmed it is still the
                // same calendar day as the date shown.
                var resultado = ejecutarRecuperacion == null
                    ? new RecuperacionBorradorService().Recuperar(this, reserva, DateTime.Now)
                    : ejecutarRecuperacion(this, reserva, DateTime.Now);
                // Si la recuperación promovió el borrador, se muestran los avisos
                // de correo no enviado y de vales por restituir.
                var promovi = resultado.Promocion != null && resultado.Promocion.Promovido;
                // For example, a promotion with two warnings gives conNovedades true. The message
                // then gains the support note and uses warning styling. Only a promotion with no
                // warnings is shown as success, and a failed promotion is also a warning.
                var conNovedades = promovi && resultado.Promocion.Advertencias.Count > 0;
                var mensaje = MensajeConfig.Crear().ConTitulo("Recuperar factura")
                    .ConMensaje(resultado.Mensaje + (conNovedades
                        ? "\n\nLa factura quedó registrada con novedades que requieren soporte." : ""));
                mensaje = promovi && !conNovedades ? mensaje.ComoExito() : mensaje.ComoAdvertencia();
                FrmMensaje.Mostrar(this, mensaje);
                if (promovi)
                {
                    // Both follow-up notices are raised only after a promotion. They name the
                    // draft by its original number and insert date, and tag the voucher notice
                    // with the reservation Id.
                    IngresarFacturasVenta.MostrarAvisoPosterior(this, AvisoPosterior.DeCorreoNoEnviado(
                        resultado.Promocion.NumeroDefinitivo,
                        Utilidades.TextosConfirmacionNumero.NombrarBorrador(reserva.Numero, reserva.FechaInserto),
                        resultado.Promocion.IdFactura, resultado.Promocion.CorreoNoEnviado, true));
                    IngresarFacturasVenta.MostrarAvisoPosterior(this, AvisoPosterior.DeVales(
                        resultado.Promocion.ValesPorRestituir,
                        "Recuperación del mismo borrador Id " + reserva.Id.ToString(CultureInfo.InvariantCulture)));
                }
                // Runs on every path that reached the recovery call, whether it succeeded or not.
                if (refrescarRecuperacion == null) btnBuscar_Click(this, EventArgs.Empty);
                else refrescarRecuperacion();
                return true;
            }
            finally { recuperacionDelBorradorEnCurso = false; }
        }

        /// <summary>
        /// Datos de un registro o verificación de F6.
        /// </summary>
        private class ContextoEnvioF6
        {
            public int IdFactura;
            public string NumeroFactura;
            public int TipoResolucion;
            public string Prefijo;
            public int Numero;
            public string Documento;
            public string  JsonAnterior;
            public DateTime  FechaAnterior;
            public string  JsonActualizado;
            public DateTime  FechaActual;
            public string  Token;
            public int IdCliente;
            public string IdSoftwarePos;
            public string PinSoftwarePos;
            public Utilidades.ClaseFallaEnvio ClaseDeLaFila;
            public bool FilaEscrita;
            public bool JsonRestaurado;
            public bool RestauracionSinFilas;
            public object Sender;
            public EventArgs Args;
        }

        private enum ModoRegistroF6
        {
            EnvioF6,
            DesdeF8,
            DesdeF9,
            // Registro hecho por F8/F9 sobre una pendiente que la DIAN ya tenía: el llamador avisa y sigue.
            SoloRegistrar = DesdeF8,
            /// <summary>
            /// Both names equal DesdeF9, and SoloRegistrar equals DesdeF8. At runtime these aliases
            /// cannot be told apart: a comparison with DesdeF9 is also true for
            /// RegistrarYAnularSinVerificar, and no switch may list both as separate cases.
            /// </summary>
            RegistrarYAnular = DesdeF9,
            RegistrarYAnularSinVerificar = DesdeF9,
        }
        private enum AccionSobrePendiente { Anular, Reutilizar, Verificar }
        /// <summary>
        /// Static, so all form instances share these eight payment column names.
        /// </summary>
        private static readonly string[] arrColumnasMediosPago = new[]
        {
            "PagoEfectivo","PagoNequi","PagoDaviplata","PagoCuenta1","PagoCuenta2","PagoCuenta3","PagoCuenta4","PagoCuenta5"
        };
        /// <summary>
        /// Resuelto is the zero value, so an unassigned DecisionF6 reads as Resuelto.
        /// </summary>
        private enum DecisionF6
        {
            Resuelto,
            Enviar,
            SinConcluir
        }
        /// <summary>
        /// NoAplica is the zero value and therefore the default for an unset field of this type.
        /// </summary>
        private enum DesenlacePendienteSinConcluir
        {
            NoAplica,
            LaDianNoLaTiene,
            AceptadaRegistrada,
            Bloqueado
        }
    }
}
