using System;
using FacturacionWindows.Services;

namespace FacturacionWindows
{
    /// <summary>
    /// Wrapper estático y seguro para compartir la instancia de BalanzaService
    /// entre FrmBradavel y el panel lateral FrmPanelLateral (embebido en frmMadre).
    ///
    /// Esta es la clase que VE la UI. El código de UI NUNCA toca BalanzaService
    /// directamente para señales de peso, solo usa esta clase.
    /// </summary>
    public static class BalanzaCompartida
    {
        private static readonly object _candado = new object();
        private static BalanzaService _servicio;

        /// <summary>
        /// Evento que se dispara cuando hay un peso estable. Es decir,
        /// cuando la balanza envía lo mismo varias veces seguidas y parece que
        /// la bolsa ya no se está moviendo.
        /// </summary>
        public static event Action<decimal> PesoEstable;

        /// <summary>
        /// Evento que se dispara cuando hubo un error con la balanza. Es decir,
        /// la clase no pudo abrirse, se desconectó, etc. con esta se avisan
        /// los erroes pero NO se bloquea la venta.
        /// </summary>
        public static event Action<string> ErrorOcurrido;

        /// <summary>
        /// se indica si la balanza esta abierta y leyendo en este momento.
        /// </summary>
        public static bool EstaActiva
        {
            get
            {
                lock (_candado)
                {
                    return _servicio != null && _servicio.EstaActivo;
                }
            }
        }

        /// <summary>
        /// Abre la balanza usando la configuración actual de la base de datos y
        /// Si TODO está bien: la abre y regresa true.
        /// Si NO está bien: regresa false y la balanza queda cerrada, sin molestar a la venta.
        /// </summary>
        public static bool AsegurarAbierta()
        {
            try
            {
                BalanzaService servicioParaIniciar;
                string puerto;
                int baud;
                ProtocoloBalanza protocolo;

                lock (_candado)
                {
                    // Early exit keeps an already open port as is; without it Iniciar would call
                    // Detener and drop the running connection on every sale.
                    if (_servicio != null && _servicio.EstaActivo)
                        return true;

                    // The settings are read again on every call, so a port or protocol changed in
                    // the till's settings takes effect on the next open after Cerrar or Suspender.
                    var dispositivoSvc = new DispositivoFacturacionService();
                    var dispositivo = dispositivoSvc.ObtenerDispositivoActual();
                    if (dispositivo == null) return false;
                    if (!dispositivo.BalanzaActiva) return false;
                    if (string.IsNullOrWhiteSpace(dispositivo.PuertoComBalanza)) return false;

                    // An unknown or empty protocol text parses to null and leaves the scale closed
                    // instead of failing the sale.
                    var protoEnum = ProtocoloBalanzaHelper.ParsearDesdeBD(dispositivo.TipoLecturaBalanza);
                    if (!protoEnum.HasValue) return false;
                    // DIAGNOSTICO belongs to the timed test service; BalanzaService.Iniciar would
                    // refuse it anyway, so it is rejected here without raising an error event.
                    if (protoEnum.Value == ProtocoloBalanza.DIAGNOSTICO) return false;

                    // Adentro del candado solo lo que interactúa con las 
                    // variables compartidas: crear / actualizar la instancia 
                    // y guardar copias locales de la config que Iniciar() no
                    // va a leer mutada una vez que lo llamemos fuera.
                    if (_servicio == null)
                    {
                        // Handlers are attached only when the instance is created, so repeated
                        // opens on the same instance never subscribe twice.
                        _servicio = new BalanzaService();
                        _servicio.PesoEstable += Servicio_PesoEstable;
                        _servicio.ErrorOcurrido += Servicio_ErrorOcurrido;
                    }
                    servicioParaIniciar = _servicio;
                    puerto = dispositivo.PuertoComBalanza;
                    // A missing baud rate falls back to 9600.
                    baud = dispositivo.BaudRateBalanza ?? 9600;
                    protocolo = protoEnum.Value;
                }

                // Abrir el puerto FUERA del candado para que Suspender/Cerrar/ObtenerEstado
                // de FrmPanelLateral no se queden colgados.
                return servicioParaIniciar.Iniciar(puerto, baud, protocolo);
            }
            catch (Exception)
            {
                // Any failure, including a settings read error, reports closed rather than
                // blocking the sale.
                return false;
            }
        }

        /// <summary>
        /// Cierra el puerto COM temporalmente SIN perder la referencia.
        /// Se usa cuando alguien más necesita el puerto (el FrmTestBalanza de
        /// calibración). Después se puede pedir Reanudar y todo vuelve a funcionar.
        /// </summary>
        public static void Suspender()
        {
            lock (_candado)
            {
                // Detener keeps the instance and its event handlers, so a later AsegurarAbierta
                // reopens it without resubscribing.
                try { _servicio?.Detener(); } catch (Exception) { }
            }
        }

        /// <summary>
        /// Avisa que el puerto ya quedó libre de nuevo y conviene reabrir la balanza.
        /// Deja que la siguiente venta donde se llame a "AsegurarAbierta"
        /// se encargue de reabrirla automáticamente.
        /// </summary>
        public static void Reanudar()
        {
        }

        /// <summary>
        /// Devuelve true si la balanza está activa, el puerto está definido y
        /// el protocolo no es DIAGNOSTICO. Cuando esto es true, la UI debe
        /// deshabilitar la entrada de cantidad y precio (modal y grid).
        /// </summary>
        public static bool HayConfiguracionValida()
        {
            // Must apply the same checks as AsegurarAbierta, otherwise the UI could lock quantity
            // entry while the scale never opens, or the reverse.
            try
            {
                var svc = new DispositivoFacturacionService();
                var dispositivo = svc.ObtenerDispositivoActual();
                if (dispositivo == null) return false;
                if (!dispositivo.BalanzaActiva) return false;
                if (string.IsNullOrWhiteSpace(dispositivo.PuertoComBalanza)) return false;

                var protoEnum = ProtocoloBalanzaHelper.ParsearDesdeBD(dispositivo.TipoLecturaBalanza);
                if (!protoEnum.HasValue) return false;                              // ← null
                if (protoEnum.Value == ProtocoloBalanza.DIAGNOSTICO) return false; // ← DIAGNOSTICO

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void Cerrar()
        {
            lock (_candado)
            {
                // Calling Cerrar twice is harmless; the second call finds no instance.
                if (_servicio == null) return;

                try
                {
                    _servicio.PesoEstable -= Servicio_PesoEstable;
                    _servicio.ErrorOcurrido -= Servicio_ErrorOcurrido;
                    _servicio.Dispose();
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Cleared in finally so a failing Dispose still leaves the next
                    // AsegurarAbierta free to build a new instance.
                    _servicio = null;
                }
            }
        }

        // Manejadores privados: solo reenvían el evento hacia afuera tal cual,
        // sin tocar nada de UI. La UI se entera por la vía normal de eventos.
        private static void Servicio_PesoEstable(decimal pesoKg)
        {
            // Raised on the serial port's event thread, not the UI thread; subscribers must
            // marshal before touching controls.
            PesoEstable?.Invoke(pesoKg);
        }

        private static void Servicio_ErrorOcurrido(string mensaje)
        {
            ErrorOcurrido?.Invoke(mensaje);
        }
    }
}
