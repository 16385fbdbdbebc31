using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FacturacionWindows.Progreso
{
    /// <summary>
    /// Mostrado simple de progreso durante una operación cuya duración NO se puede decir de
    /// antemano. El trabajo corre en otro hilo y no puede tocar controles de Windows Forms →
    /// reporta por <see cref="IProgresoReporter"/>, que acá solo guarda texto. Lo pinta el hilo
    /// de la pantalla, dentro del bucle de espera de abajo.
    ///
    /// Mientras dura la espera se deshabilitan todas las ventanas propias del programa que
    /// estén habilitadas, para que solo la ventana de progreso pueda recibir clics o teclado.
    ///
    /// Con <c>cancelable: true</c> la ventana ofrece cancelar: se solicita al
    /// <see cref="IProgresoReporter"/> (<see cref="IProgresoReporter.SolicitarCancelacion"/>) y el
    /// mensaje pasa a <see cref="MENSAJE_CANCELANDO"/>.
    /// </summary>
    public static class EsperaConProgreso
    {
        /// <summary>
        /// Count of waits in progress, not a flag. A nested Ejecutar raises it to 2, and EnCurso
        /// stays true until both finish.
        /// </summary>
        private static int _enCurso;

        /// <summary>
        /// Indica si HAY ahora mismo una espera con barra en curso.
        /// </summary>
        public static bool EnCurso => Volatile.Read(ref _enCurso) > 0;

        public const string MENSAJE_CANCELANDO =
            "Cancelando: se termina el paso en curso y no se sigue con los que faltan...";

        /// <summary>
        /// Corre <paramref name="trabajo"/> en un hilo aparte (el hilo de la pantalla NO se bloquea)
        /// y mientras tanto muestra <see cref="FrmProgreso"/> con barra animada (indeterminada).
        ///
        /// <paramref name="owner"/> es la ventana/solapa que pidió la operación — DEBE llamarse desde
        /// el hilo de la pantalla (la primera línea lo verifica). Es el dueño de la ventana de
        /// progreso. Si el trabajo falla, la excepción se propaga después de cerrar la ventana.
        /// </summary>
        /// <param name="owner">Ventana/solapa que pidió la operación — se deshabilita mientras el trabajo corra.</param>
        /// <param name="titulo">Título de la ventana de progreso (barra).</param>
        /// <param name="mensaje">Mensaje inicial (mostrado mientras <paramref name="trabajo"/> no
        /// lo reemplace con <see cref="IProgresoReporter.ReportarProgreso"/>).</param>
        /// <param name="plazoSegundos">Plazo total de la operación en segundos; se muestra junto a
        /// los segundos transcurridos desde que arrancó esta espera.</param>
        /// <param name="trabajo">El trabajo real, con su propio hilo.</param>
        public static T Ejecutar<T>(Form owner, string titulo, string mensaje, int plazoSegundos,
            Func<IProgresoReporter, T> trabajo)
        {
            return Ejecutar(owner, titulo, mensaje, plazoSegundos, trabajo, cancelable: false);
        }

        /// <summary>
        /// Igual que <see cref="Ejecutar{T}(Form,string,string,int,Func{IProgresoReporter,T})"/>,
        /// pero con la ventana cancelable si <paramref name="cancelable"/> es <c>true</c>.
        /// </summary>
        public static T Ejecutar<T>(Form owner, string titulo, string mensaje, int plazoSegundos,
            Func<IProgresoReporter, T> trabajo, bool cancelable)
        {
            if (owner == null) throw new ArgumentNullException(nameof(owner));
            if (trabajo == null) throw new ArgumentNullException(nameof(trabajo));
            // Everything below touches controls and pumps messages, which must happen on the
            // thread that owns the forms.
            if (owner.InvokeRequired)
                throw new InvalidOperationException("EsperaConProgreso.Ejecutar debe llamarse desde el hilo de pantalla.");

            var config = ProgresoConfig.ParaOperacionIndeterminada(titulo)
                .ConMensaje(mensaje)
                .ConMensajesLargos(true)
                .NoCancelable();
            if (cancelable)
            {
                // Switches from NoCancelable to cancelable only when asked, so the default
                // overload never shows a cancel option.
                config = config.Cancelable(true).CancelandoSinConfirmar();
            }

            var deshabilitadas = new List<Form>();
            var reporter = new ReporterConSegundero(mensaje);
            var ventana = new FrmProgreso(config);
            // Raised before the try so the Decrement in finally always pairs with it.
            Interlocked.Increment(ref _enCurso);
            try
            {
                // Todas las ventanas propias habilitadas se deshabilitan: durante la espera solo
                // la ventana de progreso queda habilitada para recibir clics o teclado.
                foreach (Form abierta in System.Windows.Forms.Application.OpenForms)
                {
                    // Only forms that were enabled are recorded. That way the finally block never
                    // enables a form that was disabled before the wait began.
                    if (abierta.Enabled && abierta.CanFocus)
                    {
                        abierta.Enabled = false;
                        deshabilitadas.Add(abierta);
                    }
                }

                // The progress window is shown after the loop above, so it is never among the
                // disabled forms.
                ventana.Show(owner);
                ventana.BringToFront();

                if (cancelable)
                {
                    // Subscribed after Show and only when cancelable. The request only sets a flag
                    // in the reporter; the work must check CancelacionSolicitada itself to stop.
                    ventana.CancelacionRequerida += (s, e) => reporter.SolicitarCancelacion();
                }

                var cronometro = Stopwatch.StartNew();
                // The work runs on a pool thread while this thread stays in the loop below.
                // Without the loop the window would never repaint.
                Task<T> tarea = Task.Run(() => trabajo(reporter));

                // Se repinta solo cuando el reporter avisó algo nuevo o cambió el segundero.
                long ultimaVersion = -1, ultimoSegundo = -1;
                while (!tarea.IsCompleted)
                {
                    // Whole seconds, truncated. For example, 1,999 ms gives 1 and 2,000 ms gives
                    // 2, so the detail text changes at most once per second.
                    long segundos = cronometro.ElapsedMilliseconds / 1000;
                    long version = reporter.Version;
                    if (version != ultimaVersion || segundos != ultimoSegundo)
                    {
                        ultimaVersion = version;
                        ultimoSegundo = segundos;
                        reporter.Leer(out string mensajeActual, out string detalle);
                        // Cancelling overrides whatever message the work reported last, for as
                        // long as the wait lasts.
                        if (reporter.CancelacionSolicitada)
                        {
                            mensajeActual = MENSAJE_CANCELANDO;
                        }
                        ventana.ReportarProgreso(-1, mensajeActual, ConSegundero(detalle, segundos, plazoSegundos));
                    }

                    // Keeps the progress window painting and answering clicks. The other forms
                    // stay disabled, so their input has no effect.
                    System.Windows.Forms.Application.DoEvents();
                    // Limits polling to about 20 passes per second without spinning the CPU.
                    Thread.Sleep(50);
                }

                // GetResult rethrows the work's own exception rather than an AggregateException.
                // The finally block runs first.
                return tarea.GetAwaiter().GetResult();
            }
            finally
            {
                // Forms closed during the wait are skipped, because setting Enabled on a disposed
                // form would throw.
                foreach (var habilitada in deshabilitadas)
                {
                    if (!habilitada.IsDisposed) habilitada.Enabled = true;
                }
                // Focus goes back to the caller before the progress window closes, so activation
                // does not jump to another window.
                if (!owner.IsDisposed) owner.Activate();
                ventana.CerrarDesdeCodigo();
                ventana.Dispose();
                Interlocked.Decrement(ref _enCurso);
            }
        }

        /// <summary>
        /// Una sola línea para la caja del detalle: el reloj va PRIMERO. Por ejemplo
        /// "497 s de 599 · Paso 4 de 5" o "497 s de 599" a secas.
        /// </summary>
        internal static string ConSegundero(string detalle, long segundos, int plazoSegundos)
        {
            // For example, 1234 seconds with a limit of 0 gives "1.234 s". A limit of 0 or less
            // leaves out the " de …" part.
            var invariante = CultureInfo.GetCultureInfo("es-CO");
            string reloj = segundos.ToString("N0", invariante) + " s"
                + (plazoSegundos > 0 ? " de " + plazoSegundos.ToString("N0", invariante) : "");
            return string.IsNullOrEmpty(detalle)
                ? reloj
                : reloj + " · " + detalle;
        }

        /// <summary>
        /// Reporter pasivo: la ventana de progreso pregunta por este estado (<see cref="Leer"/>)
        /// desde el hilo de la pantalla. Guarda mensaje y detalle bajo un mismo candado y lleva un
        /// contador de cambios (<see cref="Version"/>) para no repintar por repintar.
        /// </summary>
        private sealed class ReporterConSegundero : IProgresoReporter
        {
            private readonly object _candado = new object();
            private string _mensaje;
            private string _detalle = "";
            // Número de avisos aceptados; Interlocked para que el Increment sea atómico.
            private long _version;
            private volatile bool _cancelacionSolicitada;

            public ReporterConSegundero(string mensajeInicial) => _mensaje = mensajeInicial;

            public long Version => Interlocked.Read(ref _version);

            public void Leer(out string mensaje, out string detalle)
            {
                lock (_candado)
                {
                    mensaje = _mensaje;
                    detalle = _detalle;
                }
            }

            public void ReportarProgreso(int porcentaje, string mensaje, string detalle = null)
            {
                lock (_candado)
                {
                    // Empty messages keep the previous one. A null detail keeps the previous
                    // detail, while "" clears it.
                    if (!string.IsNullOrEmpty(mensaje)) _mensaje = mensaje;
                    if (detalle != null) _detalle = detalle;
                }
                // Incremented outside the lock. The UI may read the new text one poll early, but
                // it still sees a changed Version and repaints.
                Interlocked.Increment(ref _version);
            }

            public void ReportarProgresoDescarga(int porcentaje, long bytesDescargados, long bytesTotales, double velocidad)
            {
            }

            public void ReportarPaso(int pasoActual, int totalPasos, string mensaje, int porcentajePaso = -1)
            {
                // The step text replaces any earlier detail. The progress window always shows -1
                // (indeterminate), whatever percentage is passed.
                ReportarProgreso(-1, mensaje, "Paso " + pasoActual.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    + " de " + totalPasos.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            public event EventHandler CancelacionRequerida;

            public bool CancelacionSolicitada => _cancelacionSolicitada;

            public void SolicitarCancelacion()
            {
                _cancelacionSolicitada = true;
                // Bumps Version so the poll loop repaints at once with the cancelling message.
                Interlocked.Increment(ref _version);
                // Raised on the thread that called SolicitarCancelacion. In Ejecutar that is the
                // UI thread, from the window's event.
                CancelacionRequerida?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
