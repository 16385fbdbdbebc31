/*
 * Borderless progress window that a long task drives, either by running inside EjecutarAsync or by
 * calling the IProgresoReporter methods ReportarProgreso, ReportarProgresoDescarga, ReportarPaso
 * and AgregarDetalle. A ProgresoConfig is read at construction and defaults to
 * ProgresoConfig.Crear(). It decides which labels, panels and buttons show, the bar style, the
 * sizing and the closing rules, and its Tema selects the ColoresTema used for painting. The
 * reporting, theme and notification methods check InvokeRequired and re-post themselves with
 * BeginInvoke, so worker threads may call them, but the change lands later on the UI thread. A
 * cancel request flows from the button or Escape through CancelacionRequerida into the
 * CancellationToken that EjecutarAsync hands to the operation, and the outcome is stored in
 * Resultado and raised through Completado. Two WinForms timers animate the indeterminate bar and
 * the icon; they are released when closing proceeds, in CerrarDesdeCodigo and on Disposed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FacturacionWindows.Progreso
{
    /// <summary>
    /// Ventana de progreso moderna para operaciones largas
    /// </summary>
    public class FrmProgreso : Form, IProgresoReporter
    {
        #region Campos Privados

        /// <summary>
        /// Never null after construction, because a null config argument is replaced by
        /// ProgresoConfig.Crear(); every visibility, sizing and closing rule reads from it.
        /// </summary>
        private readonly ProgresoConfig _config;
        /// <summary>
        /// Colors are picked once from the configured theme. CambiarTema recolors some controls
        /// without replacing this field, so the border in OnPaint and the animated icon keep these
        /// colors.
        /// </summary>
        private readonly ColoresTema _colores;
        /// <summary>
        /// Started at the end of the constructor, so the elapsed time used for the remaining-time
        /// estimate and for TiempoTotal includes any time before the operation begins.
        /// </summary>
        private readonly System.Diagnostics.Stopwatch _stopwatch;
        private readonly SynchronizationContext _syncContext;

        /// <summary>
        /// Set only by btnCancelar_Click, reached directly or via Escape; read by OnFormClosing and
        /// copied into Cancelado by CompletarOperacion.
        /// </summary>
        private bool _cancelacionSolicitada;
        private int _porcentajeActual;
        private int _pasoActual;
        private bool _detallesExpandidos;
        /// <summary>
        /// Window heights without and with the details panel. AjustarParaMensajesLargos adds the
        /// same extra height to both, so toggling details keeps the room made for long messages.
        /// </summary>
        private int _altoOriginal;
        private int _altoExpandido;

        /// <summary>
        /// Created only for the Marquesina bar style and otherwise null; LiberarTimers also nulls
        /// it after disposing it, hence the null checks wherever it is used.
        /// </summary>
        private System.Windows.Forms.Timer _timerMarquesina;
        /// <summary>
        /// Horizontal position of the moving block, passed to progressBarCustom.MarquesinaOffset on
        /// each tick.
        /// </summary>
        private int _marquesinaOffset;
        private System.Windows.Forms.Timer _timerIcono;
        /// <summary>
        /// Animation frame from 0 to 7, advanced by TimerIcono_Tick and read by pnlIcono_Paint.
        /// </summary>
        private int _iconoFrame;

        // Para calcular velocidad
        private long _bytesAnterior;
        private DateTime _tiempoAnterior;

        #endregion

        #region Propiedades

        /// <summary>
        /// Indica si se ha solicitado cancelación
        /// </summary>
        public bool CancelacionSolicitada => _cancelacionSolicitada;

        /// <summary>
        /// Resultado de la operación
        /// </summary>
        public ProgresoCompletadoEventArgs Resultado { get; private set; }

        #endregion

        #region Eventos

        /// <summary>
        /// Se dispara cuando el usuario solicita cancelar
        /// </summary>
        public event EventHandler CancelacionRequerida;

        /// <summary>
        /// Se dispara al completar la operación
        /// </summary>
        public event EventHandler<ProgresoCompletadoEventArgs> Completado;

        /// <summary>
        /// Se dispara al reportar progreso
        /// </summary>
        public event EventHandler<ProgresoEventArgs> ProgresoActualizado;

        #endregion

        #region Constructor

        /// <summary>
        /// Crea una nueva ventana de progreso
        /// </summary>
        public FrmProgreso(ProgresoConfig config = null)
        {
            _config = config ?? ProgresoConfig.Crear();
            _colores = ProgresoTemas.ObtenerColores(_config.Tema);
            _stopwatch = new System.Diagnostics.Stopwatch();
            _syncContext = SynchronizationContext.Current ?? new SynchronizationContext();

            // InitializeComponent must run first because the following steps write to the controls
            // it creates; AplicarTema then replaces the green colors hard-coded there with the
            // selected theme.
            InitializeComponent();
            ConfigurarFormulario();
            AplicarTema();
            ConfigurarAnimaciones();

            // Liberar los timers al destruir el form, para que ningún tick
            // llegue sobre un control ya destruido.
            Disposed += (s, e) => LiberarTimers();

            _stopwatch.Start();
            _tiempoAnterior = DateTime.Now;
        }

        /// <summary>
        /// Copies the config into the controls. The two window heights are computed before the
        /// details state is applied, and AjustarParaMensajesLargos runs last so it enlarges
        /// whatever height results.
        /// </summary>
        private void ConfigurarFormulario()
        {
            Text = _config.Titulo;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = _config.SiempreArriba;
            // DoubleBuffered reduce el flicker del recuadro durante el close.
            DoubleBuffered = true;

            // Tamaño
            Size = new Size(_config.Ancho, _config.Alto);

            // Textos
            lblTitulo.Text = _config.Titulo;
            _altoOriginal = _config.Alto;
            // The extra 150 px leaves room for the 140 px pnlDetalles docked at the bottom.
            _altoExpandido = _config.Alto + 150;

            // Mensajes
            lblMensajePrincipal.Text = _config.MensajePrincipal;
            lblMensajeSecundario.Text = _config.MensajeSecundario;
            // The secondary label shows only when the configured text is non-empty;
            // ReportarProgreso and MostrarError can toggle it later.
            lblMensajeSecundario.Visible = !string.IsNullOrEmpty(_config.MensajeSecundario);

            // Botones
            btnCancelar.Text = _config.TextoBotonCancelar;
            // When cancelling is not allowed the button is hidden, and OnKeyDown checks the same
            // flag before handling Escape.
            btnCancelar.Visible = _config.PermitirCancelar;

            // Info
            lblPorcentaje.Visible = _config.MostrarPorcentaje;
            lblTiempoRestante.Visible = _config.MostrarTiempoEstimado;
            lblVelocidad.Visible = _config.MostrarVelocidad;
            lblBytes.Visible = _config.MostrarContadorBytes;

            // Pasos
            pnlPasos.Visible = _config.MostrarPasos;
            if (_config.MostrarPasos)
            {
                // The label always starts at step 1; ReportarPaso rewrites it with the real step.
                lblPasos.Text = string.Format("Paso 1 de {0}", _config.TotalPasos);
            }

            // Detalles
            btnMostrarDetalles.Visible = _config.MostrarAreaDetalles;
            btnMostrarDetalles.Text = _config.TextoMostrarDetalles;
            pnlDetalles.Visible = _config.MostrarAreaDetalles && _config.DetallesExpandidosInicio;
            _detallesExpandidos = _config.DetallesExpandidosInicio;

            if (_detallesExpandidos)
            {
                Height = _altoExpandido;
                btnMostrarDetalles.Text = _config.TextoOcultarDetalles;
            }

            // Estilo de barra
            if (_config.EstiloBarra == EstiloBarraProgreso.Marquesina)
            {
                // Both bars receive the style, but the standard progressBar is created hidden and
                // nothing here shows it, so progressBarCustom is the visible bar. In this mode the
                // three Reportar methods never set its Value.
                progressBarCustom.EsMarquesina = true;
                progressBar.Style = ProgressBarStyle.Marquee;
                progressBar.MarqueeAnimationSpeed = 30;
            }
            else
            {
                progressBarCustom.EsMarquesina = false;
                progressBar.Style = ProgressBarStyle.Continuous;
                progressBar.Value = 0;
            }

            // Mensajes largos - ajustar layout
            if (_config.MensajesLargos)
            {
                // This runs after the height has been chosen, so a window that starts with details
                // expanded also grows by the extra height.
                AjustarParaMensajesLargos();
            }
        }

        /// <summary>
        /// Ajusta la ventana para mensajes largos
        /// </summary>
        private void AjustarParaMensajesLargos()
        {
            // Aumentar ancho
            var anchoExtra = (int)(Width * 0.4);
            // The window widens by 40% of its current width, for example 450 px becomes 630 px.
            // Each message label and panel widens by the same amount so their right edges follow.
            Width += anchoExtra;

            // Ajustar labels
            lblMensajePrincipal.Width += anchoExtra;
            lblMensajeSecundario.Width += anchoExtra;

            // Ajustar paneles
            pnlProgreso.Width += anchoExtra;
            pnlInfo.Width += anchoExtra;
            pnlPasos.Width += anchoExtra;

            // Calcular altura extra necesaria para mensajes de 2 y 3 líneas
            var alturaPrincipal = (lblMensajePrincipal.Font.Height * 2) + 4; // 2 líneas + padding
            // Target heights fit two lines for the main label and three for the secondary one,
            // plus 4 px each, and alturaExtra adds only the growth each label actually needs. For
            // example, a 25 px main label with a 17 px font height needs 38 px, which adds 13 px;
            // a label already taller than its target adds 0.
            var alturaSecundaria = (lblMensajeSecundario.Font.Height * 3) + 4; // 3 líneas + padding
            var alturaExtra = Math.Max(0, alturaPrincipal - lblMensajePrincipal.Height) +
                              Math.Max(0, alturaSecundaria - lblMensajeSecundario.Height);

            // Ajustar altura de labels
            lblMensajePrincipal.Height = Math.Max(lblMensajePrincipal.Height, alturaPrincipal);
            // The secondary label is restacked right under the grown main label, and the progress,
            // info and steps panels then shift down by alturaExtra.
            lblMensajeSecundario.Top = lblMensajePrincipal.Bottom;
            lblMensajeSecundario.Height = Math.Max(lblMensajeSecundario.Height, alturaSecundaria);

            // Ajustar posición de los demás elementos
            pnlProgreso.Top += alturaExtra;
            pnlInfo.Top += alturaExtra;
            pnlPasos.Top += alturaExtra;

            // Ajustar altura total de la ventana
            Height += alturaExtra;
            // Both stored heights grow as well; otherwise btnMostrarDetalles_Click would reset the
            // window to the smaller heights.
            _altoOriginal += alturaExtra;
            _altoExpandido += alturaExtra;
        }

        /// <summary>
        /// Applies the theme to the themed controls. The cancel button background and the details
        /// area colors are fixed and stay the same for every theme.
        /// </summary>
        private void AplicarTema()
        {
            BackColor = _colores.Fondo;
            pnlPrincipal.BackColor = _colores.FondoPanel;

            pnlHeader.BackColor = _colores.Primario;
            lblTitulo.ForeColor = _colores.TextoSobrePrimario;

            lblMensajePrincipal.ForeColor = _colores.TextoPrimario;
            lblMensajeSecundario.ForeColor = _colores.TextoSecundario;

            lblPorcentaje.ForeColor = _colores.Primario;
            lblTiempoRestante.ForeColor = _colores.TextoSecundario;
            lblVelocidad.ForeColor = _colores.TextoSecundario;
            lblBytes.ForeColor = _colores.TextoSecundario;

            lblPasos.ForeColor = _colores.Primario;

            progressBarCustom.ColorFondo = _colores.BarraFondo;
            progressBarCustom.ColorBarra = _colores.BarraProgreso;
            progressBarCustom.ColorBarraGradiente = _colores.BarraProgresoGradiente;

            btnCancelar.BackColor = Color.FromArgb(240, 240, 240);
            btnCancelar.ForeColor = _colores.TextoPrimario;
            btnCancelar.FlatStyle = FlatStyle.Flat;
            btnCancelar.FlatAppearance.BorderColor = _colores.Borde;

            btnMostrarDetalles.ForeColor = _colores.Primario;
            btnMostrarDetalles.FlatStyle = FlatStyle.Flat;
            btnMostrarDetalles.FlatAppearance.BorderSize = 0;

            pnlDetalles.BackColor = Color.FromArgb(250, 250, 250);
            txtDetalles.BackColor = Color.FromArgb(45, 45, 48);
            txtDetalles.ForeColor = Color.FromArgb(220, 220, 220);
        }

        private void ConfigurarAnimaciones()
        {
            // Animación de marquesina (barra indeterminada)
            if (_config.EstiloBarra == EstiloBarraProgreso.Marquesina)
            {
                // Each 30 ms tick moves the block 3 px, roughly 100 px per second.
                _timerMarquesina = new System.Windows.Forms.Timer();
                _timerMarquesina.Interval = 30;
                _timerMarquesina.Tick += TimerMarquesina_Tick;
                _timerMarquesina.Start();
            }

            // Animación de icono
            if (_config.TipoIcono != IconoAnimado.Ninguno)
            {
                // At 100 ms per frame and 8 frames, the spinner completes one cycle every 800 ms.
                _timerIcono = new System.Windows.Forms.Timer();
                _timerIcono.Interval = 100;
                _timerIcono.Tick += TimerIcono_Tick;
                _timerIcono.Start();
            }
        }

        #endregion

        #region IProgresoReporter

        /// <summary>
        /// Reporta progreso de una operación
        /// </summary>
        public void ReportarProgreso(int porcentaje, string mensaje, string detalle = null)
        {
            // From another thread the call is re-posted to the UI thread and returns at once, so
            // the caller does not wait for the update.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ReportarProgreso(porcentaje, mensaje, detalle)));
                return;
            }

            _porcentajeActual = porcentaje;

            // A null or empty mensaje keeps the previous main text.
            if (!string.IsNullOrEmpty(mensaje))
                lblMensajePrincipal.Text = mensaje;

            // Permitir limpiar el mensaje secundario pasando "" explícitamente.
            if (detalle != null)
            {
                // A null detalle leaves the secondary label untouched, while an empty string
                // clears it and hides it.
                lblMensajeSecundario.Text = detalle;
                lblMensajeSecundario.Visible = !string.IsNullOrEmpty(detalle);
            }

            // Actualizar porcentaje (skip si es marquesina - barra indeterminada sin value)
            if (porcentaje >= 0 && _config.EstiloBarra != EstiloBarraProgreso.Marquesina)
            {
                // Negative percentages skip the bar and the label, so -1 can report a message
                // without moving the bar. Values over 100 fill the bar, and the label shows the
                // value as passed.
                progressBarCustom.Value = Math.Min(porcentaje, 100);
                if (_config.MostrarPorcentaje)
                    lblPorcentaje.Text = string.Format("{0}%", porcentaje);
            }

            // Actualizar tiempo estimado
            ActualizarTiempoEstimado(porcentaje);

            // Subscribers receive the raw arguments, including a null mensaje or detalle.
            ProgresoActualizado?.Invoke(this, new ProgresoEventArgs(porcentaje, mensaje, detalle));

            // Auto-cerrar si está configurado
            if (porcentaje >= 100 && _config.CerrarAlCompletar)
            {
                // With CerrarAlCompletar set, reaching 100 stops the timers, publishes Resultado
                // as successful and schedules the close.
                CompletarOperacion(true);
            }

            // Forzar repintado y procesar mensajes pendientes para fluidez
            Application.DoEvents();
        }

        /// <summary>
        /// Reporta progreso de descarga con información detallada
        /// </summary>
        public void ReportarProgresoDescarga(int porcentaje, long bytesDescargados, long bytesTotales, double velocidad)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ReportarProgresoDescarga(porcentaje, bytesDescargados, bytesTotales, velocidad)));
                return;
            }

            _porcentajeActual = porcentaje;
            if (_config.EstiloBarra != EstiloBarraProgreso.Marquesina)
            {
                progressBarCustom.Value = Math.Min(porcentaje, 100);
            }

            if (_config.MostrarPorcentaje)
                lblPorcentaje.Text = string.Format("{0}%", porcentaje);

            // Both counters go through FormatearBytes, for example "4 MB / 10 MB".
            if (_config.MostrarContadorBytes)
                lblBytes.Text = FormatearBytes(bytesDescargados) + " / " + FormatearBytes(bytesTotales);

            if (_config.MostrarVelocidad)
                lblVelocidad.Text = FormatearBytes((long)velocidad) + "/s";

            // Calcular tiempo restante basado en velocidad actual
            if (velocidad > 0 && bytesTotales > 0)
            {
                // The remaining time uses the caller's speed in bytes per second: 6 MB left at 2
                // MB/s gives 3 s, shown as "3s restante". A zero speed or a zero total leaves the
                // label as it was.
                var bytesRestantes = bytesTotales - bytesDescargados;
                var segundosRestantes = bytesRestantes / velocidad;
                var tiempoRestante = TimeSpan.FromSeconds(segundosRestantes);

                if (_config.MostrarTiempoEstimado)
                    lblTiempoRestante.Text = FormatearTiempo(tiempoRestante);
            }

            _bytesAnterior = bytesDescargados;
            _tiempoAnterior = DateTime.Now;

            // Forzar repintado y procesar mensajes pendientes para fluidez
            Application.DoEvents();
        }

        /// <summary>
        /// Reporta progreso de paso actual
        /// </summary>
        public void ReportarPaso(int pasoActual, int totalPasos, string mensaje, int porcentajePaso = -1)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ReportarPaso(pasoActual, totalPasos, mensaje, porcentajePaso)));
                return;
            }

            _pasoActual = pasoActual;

            if (_config.MostrarPasos)
            {
                lblPasos.Text = string.Format("Paso {0} de {1}", pasoActual, totalPasos);

                // Actualizar barra de pasos si existe
                if (progressBarPasos != null)
                {
                    // In the overall steps bar, completed steps count in full and the current step
                    // adds its share. For step 2 of 4 at 50%: 1 * 100 / 4 = 25, plus (int)(50 /
                    // 4.0) = 12, gives 37.
                    var porcentajeTotal = (int)((pasoActual - 1) * 100.0 / totalPasos);
                    if (porcentajePaso >= 0)
                        porcentajeTotal += (int)(porcentajePaso / (double)totalPasos);
                    progressBarPasos.Value = Math.Min(porcentajeTotal, 100);
                }
            }

            // Unlike ReportarProgreso, mensaje here replaces the main text even when it is null or
            // empty.
            lblMensajePrincipal.Text = mensaje;

            if (porcentajePaso >= 0 && _config.EstiloBarra != EstiloBarraProgreso.Marquesina)
            {
                // The main bar shows the step's own percentage, not the overall one.
                progressBarCustom.Value = Math.Min(porcentajePaso, 100);
            }

            // Forzar repintado y procesar mensajes pendientes para fluidez
            Application.DoEvents();
        }

        /// <summary>
        /// Ejecuta una operación asíncrona con progreso
        /// </summary>
        public async Task<T> EjecutarAsync<T>(Func<IProgresoReporter, CancellationToken, Task<T>> operacion)
        {
            var cts = new CancellationTokenSource();
            T resultado = default(T);
            Exception error = null;
            var cancelado = false;

            // Registrar cancelación
            CancelacionRequerida += (s, e) => cts.Cancel();

            // The cancel button reaches the operation only through the subscription above, so the
            // operation must watch the token. A run counts as cancelled only if it ends in
            // OperationCanceledException, which includes TaskCanceledException. Show is non-modal,
            // so the caller keeps running while the form is visible.
            Show();

            try
            {
                // The form itself is passed as the reporter. Exceptions are captured rather than
                // rethrown, so the caller sees a failure only through Resultado or Completado and
                // gets default(T) back.
                resultado = await operacion(this, cts.Token);
            }
            catch (OperationCanceledException)
            {
                cancelado = true;
            }
            catch (Exception ex)
            {
                error = ex;
            }

            // Exitoso is true only when there was neither an error nor a cancellation;
            // DatosAdicionales carries the result, which is default(T) on failure.
            Resultado = new ProgresoCompletadoEventArgs
            {
                Exitoso = error == null && !cancelado,
                Cancelado = cancelado,
                Error = error,
                TiempoTotal = _stopwatch.Elapsed,
                DatosAdicionales = resultado
            };

            Completado?.Invoke(this, Resultado);

            // Failed or cancelled runs always close after DelayAntesDeClose. Successful runs close
            // only with CerrarAlCompletar; otherwise the form stays open for the caller to close.
            if (_config.CerrarAlCompletar || error != null || cancelado)
            {
                await Task.Delay(_config.DelayAntesDeClose);
                Close();
            }

            return resultado;
        }

        /// <summary>
        /// Ejecuta una operación asíncrona con progreso (sin retorno)
        /// </summary>
        public async Task EjecutarAsync(Func<IProgresoReporter, CancellationToken, Task> operacion)
        {
            // Wraps the operation so that it returns null and reuses the generic path;
            // Resultado.DatosAdicionales is then null.
            await EjecutarAsync<object>(async (reporter, token) =>
            {
                await operacion(reporter, token);
                return null;
            });
        }

        /// <summary>
        /// Agrega línea a detalles
        /// </summary>
        public void AgregarDetalle(string linea)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => AgregarDetalle(linea)));
                return;
            }

            // Each line is prefixed with the local time as hours:minutes:seconds, and
            // ScrollToCaret keeps the newest line visible.
            var timestamp = DateTime.Now.ToString("HH:mm:ss");
            txtDetalles.AppendText("[" + timestamp + "] " + linea + Environment.NewLine);
            txtDetalles.ScrollToCaret();
        }

        /// <summary>
        /// Cambia el tema visual
        /// </summary>
        public void CambiarTema(TemaProgreso nuevoTema)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => CambiarTema(nuevoTema)));
                return;
            }

            // Only the header, title, percentage, steps label and bar colors change. _colores
            // keeps its old value, and Refresh repaints at once.
            var nuevosColores = ProgresoTemas.ObtenerColores(nuevoTema);
            pnlHeader.BackColor = nuevosColores.Primario;
            lblTitulo.ForeColor = nuevosColores.TextoSobrePrimario;
            lblPorcentaje.ForeColor = nuevosColores.Primario;
            lblPasos.ForeColor = nuevosColores.Primario;
            progressBarCustom.ColorBarra = nuevosColores.BarraProgreso;
            progressBarCustom.ColorBarraGradiente = nuevosColores.BarraProgresoGradiente;
            Refresh();
        }

        /// <summary>
        /// Muestra notificación de éxito
        /// </summary>
        public void MostrarExito(string mensaje, int delayMs = 1500)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => MostrarExito(mensaje, delayMs)));
                return;
            }

            // Already on the UI thread here, so CambiarTema applies directly. The bar is set to
            // 100 even in marquee mode.
            CambiarTema(TemaProgreso.Exito);
            lblMensajePrincipal.Text = mensaje;
            this.progressBarCustom.Value = 100;
            lblPorcentaje.Text = "✓";
            btnCancelar.Visible = false;

            // Cerrar después del delay
            Task.Delay(delayMs).ContinueWith(_ =>
            {
                // The delay continuation runs off the UI thread, so Close is posted back with
                // BeginInvoke. The IsDisposed check skips it if the form was already destroyed
                // during the delay.
                if (!IsDisposed)
                    BeginInvoke(new Action(() => Close()));
            });
        }

        /// <summary>
        /// Muestra notificación de error
        /// </summary>
        public void MostrarError(string mensaje, string detalle = null)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => MostrarError(mensaje, detalle)));
                return;
            }

            // No automatic close follows; the form waits for the user, with the cancel button
            // relabelled and shown.
            CambiarTema(TemaProgreso.Error);
            lblMensajePrincipal.Text = mensaje;
            if (!string.IsNullOrEmpty(detalle))
            {
                lblMensajeSecundario.Text = detalle;
                lblMensajeSecundario.Visible = true;
            }
            this.progressBarCustom.Value = 100;
            lblPorcentaje.Text = "✗";

            // Cambiar botón a cerrar
            btnCancelar.Text = "Cerrar";
            // The button keeps its Click handler, so pressing it goes through btnCancelar_Click,
            // including the confirmation prompt when that is configured.
            btnCancelar.Visible = true;
        }

        #endregion

        #region Métodos Privados

        /// <summary>
        /// Called by ReportarProgreso when 100 is reached with CerrarAlCompletar set. Cancelado
        /// reflects any earlier cancel click, and error stays null for that caller.
        /// </summary>
        private void CompletarOperacion(bool exitoso, Exception error = null)
        {
            _timerMarquesina?.Stop();
            _timerIcono?.Stop();

            Resultado = new ProgresoCompletadoEventArgs
            {
                Exitoso = exitoso,
                Cancelado = _cancelacionSolicitada,
                Error = error,
                TiempoTotal = _stopwatch.Elapsed
            };

            Completado?.Invoke(this, Resultado);

            if (_config.CerrarAlCompletar)
            {
                // The same deferred, marshalled close as in MostrarExito, after DelayAntesDeClose.
                Task.Delay(_config.DelayAntesDeClose).ContinueWith(_ =>
                {
                    if (!IsDisposed)
                        BeginInvoke(new Action(() => Close()));
                });
            }
        }

        private void ActualizarTiempoEstimado(int porcentaje)
        {
            // Linear extrapolation. It is skipped at 0, where there is no rate yet and the
            // division would be by zero, and at 100 or more.
            if (!_config.MostrarTiempoEstimado || porcentaje <= 0 || porcentaje >= 100) return;

            var elapsed = _stopwatch.Elapsed;
            // The remaining time is elapsed × (100 − p) / p: 30 s elapsed at 25% gives 30 × 3 = 90
            // s, shown as "1m 30s restante".
            var porcentajeRestante = (100.0 - porcentaje) / porcentaje;
            var estimado = TimeSpan.FromTicks((long)(elapsed.Ticks * porcentajeRestante));

            lblTiempoRestante.Text = FormatearTiempo(estimado);
        }

        /// <summary>
        /// Picks the coarsest unit. One hour or more shows total hours and minutes, such as "2h 5m
        /// restante"; one minute or more shows minutes and seconds; anything shorter shows seconds
        /// only.
        /// </summary>
        private string FormatearTiempo(TimeSpan tiempo)
        {
            if (tiempo.TotalHours >= 1)
                return string.Format("{0}h {1}m restante", (int)tiempo.TotalHours, tiempo.Minutes);
            if (tiempo.TotalMinutes >= 1)
                return string.Format("{0}m {1}s restante", tiempo.Minutes, tiempo.Seconds);
            return string.Format("{0}s restante", tiempo.Seconds);
        }

        /// <summary>
        /// Divides by 1024 until the value is below 1024 or TB is reached. For example, 1536
        /// becomes "1.5 KB", with up to two decimals and the current culture's decimal separator.
        /// </summary>
        private string FormatearBytes(long bytes)
        {
            string[] sufijos = { "B", "KB", "MB", "GB", "TB" };
            int indice = 0;
            double valor = bytes;

            while (valor >= 1024 && indice < sufijos.Length - 1)
            {
                valor /= 1024;
                indice++;
            }

            return string.Format("{0:0.##} {1}", valor, sufijos[indice]);
        }

        #endregion

        #region Eventos de Controles

        /// <summary>
        /// When confirmation is on, any answer but Yes leaves the operation running. The flag is
        /// set before the event is raised, so handlers and OnFormClosing already see it, and
        /// disabling the button blocks a second request.
        /// </summary>
        private void btnCancelar_Click(object sender, EventArgs e)
        {
            if (_config.ConfirmarCancelacion)
            {
                var resultado = MessageBox.Show(
                    "¿Está seguro de que desea cancelar la operación?",
                    "Confirmar cancelación",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                if (resultado != DialogResult.Yes)
                    return;
            }

            _cancelacionSolicitada = true;
            CancelacionRequerida?.Invoke(this, EventArgs.Empty);
            lblMensajePrincipal.Text = "Cancelando...";
            btnCancelar.Enabled = false;
        }

        /// <summary>
        /// Toggles between _altoOriginal and _altoExpandido. When expanding, the window grows
        /// before the panel shows; when collapsing, the panel hides before the window shrinks.
        /// </summary>
        private void btnMostrarDetalles_Click(object sender, EventArgs e)
        {
            _detallesExpandidos = !_detallesExpandidos;

            if (_detallesExpandidos)
            {
                Height = _altoExpandido;
                pnlDetalles.Visible = true;
                btnMostrarDetalles.Text = _config.TextoOcultarDetalles;
            }
            else
            {
                pnlDetalles.Visible = false;
                Height = _altoOriginal;
                btnMostrarDetalles.Text = _config.TextoMostrarDetalles;
            }
        }

        private void TimerMarquesina_Tick(object sender, EventArgs e)
        {
            // The offset wraps at the bar width plus 50 so the block can slide fully out. With the
            // 408 px bar it runs 0, 3, 6 … 456 and then wraps to 1.
            _marquesinaOffset = (_marquesinaOffset + 3) % (progressBarCustom.Width + 50);
            progressBarCustom.MarquesinaOffset = _marquesinaOffset;
            progressBarCustom.Invalidate();
        }

        private void TimerIcono_Tick(object sender, EventArgs e)
        {
            // The eight frames match the eight dots of the spinner drawn in DibujarIconoAnimado.
            _iconoFrame = (_iconoFrame + 1) % 8;
            pnlIcono.Invalidate();
        }

        /// <summary>
        /// Indica al form que debe cerrar de forma programática (no por el X del
        /// usuario).
        /// </summary>
        private bool _cierreProgramatico;

        /// <summary>
        /// Cierra el form desde código (skip de la validación que bloquea el
        /// X del usuario). Detiene los timers para que no reciban tick sobre
        /// el form destruido.
        /// </summary>
        public void CerrarDesdeCodigo()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(CerrarDesdeCodigo));
                return;
            }
            // The flag must be set before Close so that OnFormClosing lets this close through even
            // when PermitirCerrarVentana is false. Form.Close also reports
            // CloseReason.UserClosing, so the reason alone cannot tell code from the user.
            _cierreProgramatico = true;
            LiberarTimers();
            if (!IsDisposed) Close();
        }

        /// <summary>
        /// Detiene y libera los timers compartidos (marquesina + ícono).
        /// Idempotente — seguro de llamar varias veces desde distintos cierres
        /// (X, programático, Dispose del form).
        /// </summary>
        private void LiberarTimers()
        {
            if (_timerMarquesina != null)
            {
                _timerMarquesina.Stop();
                _timerMarquesina.Dispose();
                _timerMarquesina = null;
            }
            if (_timerIcono != null)
            {
                _timerIcono.Stop();
                _timerIcono.Dispose();
                _timerIcono = null;
            }
        }

        #endregion

        #region Eventos Override

        /// <summary>
        /// A user close is blocked when the config forbids closing, unless cancellation was already
        /// requested with ConfirmarCancelacion on. For example, with PermitirCerrarVentana false, a
        /// close passes only after a confirmed cancel. Closes for any other reason always pass.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Skip de interceptación cuando el cierre es programático
            // (código que llama CerrarDesdeCodigo).
            if (!_cierreProgramatico &&
                !_config.PermitirCerrarVentana &&
                e.CloseReason == CloseReason.UserClosing &&
                (!_cancelacionSolicitada || !_config.ConfirmarCancelacion))
            {
                // Returning before LiberarTimers keeps the animations running while the window
                // stays open.
                e.Cancel = true;
                return;
            }

            LiberarTimers();
            base.OnFormClosing(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape reuses the cancel path, including the confirmation prompt, and is honored
            // only when cancelling is allowed.
            if (e.KeyCode == Keys.Escape && _config.PermitirCancelar)
            {
                btnCancelar_Click(this, EventArgs.Empty);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Borde sutil
            using (var pen = new Pen(_colores.Sombra))
            {
                // Width - 1 and Height - 1 keep the 1 px outline inside the form, and the form's 1
                // px padding leaves that ring uncovered by pnlPrincipal.
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
        }

        private void pnlIcono_Paint(object sender, PaintEventArgs e)
        {
            // Runs on each TimerIcono invalidation; with no icon configured the panel stays blank.
            if (_config.TipoIcono == IconoAnimado.Ninguno) return;

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            DibujarIconoAnimado(e.Graphics, pnlIcono.ClientRectangle, _iconoFrame);
        }

        private void DibujarIconoAnimado(Graphics g, Rectangle bounds, int frame)
        {
            // For the 48×48 pnlIcono the center is (24, 24) and radio is 20.
            var centerX = bounds.Width / 2;
            var centerY = bounds.Height / 2;
            var radio = Math.Min(centerX, centerY) - 4;

            switch (_config.TipoIcono)
            {
                case IconoAnimado.Cargando:
                case IconoAnimado.Actualizacion:
                case IconoAnimado.Procesando:
                    for (int i = 0; i < 8; i++)
                    {
                        // Dot i sits at i × 45° around the circle, turned back by 45° per frame.
                        // Opacity drops by 30 per index from 255 and is floored at 50, so dot 7,
                        // which would be 45, gets 50.
                        var angulo = (i * 45 - frame * 45) * Math.PI / 180;
                        var alpha = 255 - (i * 30);
                        if (alpha < 50) alpha = 50;

                        using (var brush = new SolidBrush(Color.FromArgb(alpha, _colores.Primario)))
                        {
                            // Dots lie on a circle of 0.7 × radio, 14 px for radio 20, and
                            // subtracting 4 centers each 8×8 ellipse on its point.
                            var x = centerX + (int)(radio * 0.7 * Math.Cos(angulo)) - 4;
                            var y = centerY + (int)(radio * 0.7 * Math.Sin(angulo)) - 4;
                            g.FillEllipse(brush, x, y, 8, 8);
                        }
                    }
                    break;

                case IconoAnimado.Descarga:
                    // The downward arrow bobs down by 0, 2, 4 and 6 px across frames.
                    var offsetY = (frame % 4) * 2;
                    using (var pen = new Pen(_colores.Primario, 3))
                    {
                        pen.StartCap = LineCap.Round;
                        pen.EndCap = LineCap.Round;
                        g.DrawLine(pen, centerX, centerY - radio + offsetY, centerX, centerY + radio / 2 + offsetY);
                        g.DrawLine(pen, centerX - radio / 2, centerY + offsetY, centerX, centerY + radio / 2 + offsetY);
                        g.DrawLine(pen, centerX + radio / 2, centerY + offsetY, centerX, centerY + radio / 2 + offsetY);
                    }
                    break;

                case IconoAnimado.Enviando:
                    // The same shape pointing up, bobbing upward by the same 0 to 6 px.
                    var offsetY2 = -((frame % 4) * 2);
                    using (var pen = new Pen(_colores.Primario, 3))
                    {
                        pen.StartCap = LineCap.Round;
                        pen.EndCap = LineCap.Round;
                        g.DrawLine(pen, centerX, centerY + radio + offsetY2, centerX, centerY - radio / 2 + offsetY2);
                        g.DrawLine(pen, centerX - radio / 2, centerY + offsetY2, centerX, centerY - radio / 2 + offsetY2);
                        g.DrawLine(pen, centerX + radio / 2, centerY + offsetY2, centerX, centerY - radio / 2 + offsetY2);
                    }
                    break;

                case IconoAnimado.Completado:
                    using (var pen = new Pen(_colores.Primario, 3))
                    {
                        pen.StartCap = LineCap.Round;
                        pen.EndCap = LineCap.Round;
                        // The check mark is a short stroke down to a point left of center, then a
                        // long stroke up to the upper right.
                        g.DrawLine(pen, centerX - radio / 2, centerY, centerX - radio / 6, centerY + radio / 2);
                        g.DrawLine(pen, centerX - radio / 6, centerY + radio / 2, centerX + radio / 2, centerY - radio / 2);
                    }
                    break;

                case IconoAnimado.ErrorIcon:
                    using (var pen = new Pen(_colores.Primario, 3))
                    {
                        pen.StartCap = LineCap.Round;
                        pen.EndCap = LineCap.Round;
                        // Two diagonals cross at the center, each reaching radio / 2 in every
                        // direction, 10 px for radio 20.
                        var offset = radio / 2;
                        g.DrawLine(pen, centerX - offset, centerY - offset, centerX + offset, centerY + offset);
                        g.DrawLine(pen, centerX + offset, centerY - offset, centerX - offset, centerY + offset);
                    }
                    break;
            }
        }

        #endregion

        #region Designer

        /// <summary>
        /// Stays null unless components are added to it, and Dispose skips it then.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Panel pnlPrincipal;
        private Panel pnlHeader;
        private Label lblTitulo;
        private Panel pnlContenido;
        private Panel pnlIcono;
        private Label lblMensajePrincipal;
        private Label lblMensajeSecundario;
        private Panel pnlProgreso;
        private ProgressBar progressBar;
        private ProgressBarCustom progressBarCustom;
        private Panel pnlInfo;
        private Label lblPorcentaje;
        private Label lblTiempoRestante;
        private Label lblVelocidad;
        private Label lblBytes;
        private Panel pnlPasos;
        private Label lblPasos;
        private ProgressBar progressBarPasos;
        private Panel pnlBotones;
        private Button btnCancelar;
        private Button btnMostrarDetalles;
        private Panel pnlDetalles;
        private TextBox txtDetalles;

        /// <summary>
        /// base.Dispose also disposes the child controls and raises Disposed, whose handler from
        /// the constructor releases the timers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree with layout suspended. Inside pnlPrincipal, the header and
        /// details panels are added after the Fill content panel, so they dock first and the
        /// content takes the remaining space. Many colors set here are defaults that AplicarTema
        /// replaces.
        /// </summary>
        private void InitializeComponent()
        {
            pnlPrincipal = new Panel();
            pnlHeader = new Panel();
            lblTitulo = new Label();
            pnlContenido = new Panel();
            pnlIcono = new Panel();
            lblMensajePrincipal = new Label();
            lblMensajeSecundario = new Label();
            pnlProgreso = new Panel();
            progressBar = new ProgressBar();
            progressBarCustom = new ProgressBarCustom();
            pnlInfo = new Panel();
            lblPorcentaje = new Label();
            lblTiempoRestante = new Label();
            lblVelocidad = new Label();
            lblBytes = new Label();
            pnlPasos = new Panel();
            lblPasos = new Label();
            progressBarPasos = new ProgressBar();
            pnlBotones = new Panel();
            btnCancelar = new Button();
            btnMostrarDetalles = new Button();
            pnlDetalles = new Panel();
            txtDetalles = new TextBox();
            pnlPrincipal.SuspendLayout();
            pnlHeader.SuspendLayout();
            pnlContenido.SuspendLayout();
            pnlProgreso.SuspendLayout();
            pnlInfo.SuspendLayout();
            pnlPasos.SuspendLayout();
            pnlBotones.SuspendLayout();
            pnlDetalles.SuspendLayout();
            SuspendLayout();
            // 
            // pnlPrincipal
            // 
            pnlPrincipal.BackColor = Color.White;
            pnlPrincipal.Dock = DockStyle.Fill;
            pnlPrincipal.Location = new Point(1, 1);
            pnlPrincipal.Margin = new Padding(0);
            pnlPrincipal.Name = "pnlPrincipal";
            pnlPrincipal.Padding = new Padding(0);
            pnlPrincipal.Size = new Size(448, 238);
            pnlPrincipal.Controls.Add(pnlContenido);
            pnlPrincipal.Controls.Add(pnlHeader);
            pnlPrincipal.Controls.Add(pnlDetalles);
            // 
            // pnlHeader
            // 
            pnlHeader.BackColor = Color.FromArgb(18, 67, 25);
            pnlHeader.Dock = DockStyle.Top;
            pnlHeader.Location = new Point(0, 0);
            pnlHeader.Name = "pnlHeader";
            pnlHeader.Size = new Size(448, 40);
            pnlHeader.Controls.Add(lblTitulo);
            // 
            // lblTitulo
            // 
            lblTitulo.AutoSize = false;
            lblTitulo.Dock = DockStyle.Fill;
            lblTitulo.Font = new Font("Segoe UI Semibold", 11F, FontStyle.Bold);
            lblTitulo.ForeColor = Color.White;
            lblTitulo.Location = new Point(0, 0);
            lblTitulo.Name = "lblTitulo";
            lblTitulo.Padding = new Padding(15, 0, 0, 0);
            lblTitulo.Size = new Size(448, 40);
            lblTitulo.Text = "Procesando...";
            lblTitulo.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pnlContenido
            // 
            pnlContenido.BackColor = Color.White;
            pnlContenido.Dock = DockStyle.Fill;
            pnlContenido.Location = new Point(0, 40);
            pnlContenido.Name = "pnlContenido";
            pnlContenido.Padding = new Padding(20, 15, 20, 10);
            pnlContenido.Size = new Size(448, 198);
            pnlContenido.Controls.Add(pnlBotones);
            pnlContenido.Controls.Add(pnlPasos);
            pnlContenido.Controls.Add(pnlInfo);
            pnlContenido.Controls.Add(pnlProgreso);
            pnlContenido.Controls.Add(lblMensajeSecundario);
            pnlContenido.Controls.Add(lblMensajePrincipal);
            pnlContenido.Controls.Add(pnlIcono);
            // 
            // pnlIcono
            // 
            pnlIcono.Location = new Point(20, 20);
            pnlIcono.Name = "pnlIcono";
            pnlIcono.Size = new Size(48, 48);
            pnlIcono.Paint += pnlIcono_Paint;
            // 
            // lblMensajePrincipal
            // 
            lblMensajePrincipal.AutoSize = false;
            lblMensajePrincipal.Font = new Font("Segoe UI", 10F);
            lblMensajePrincipal.ForeColor = Color.FromArgb(33, 33, 33);
            lblMensajePrincipal.Location = new Point(78, 20);
            lblMensajePrincipal.Name = "lblMensajePrincipal";
            lblMensajePrincipal.Size = new Size(350, 25);
            lblMensajePrincipal.Text = "Por favor espere...";
            lblMensajePrincipal.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblMensajeSecundario
            // 
            lblMensajeSecundario.AutoSize = false;
            lblMensajeSecundario.Font = new Font("Segoe UI", 9F);
            lblMensajeSecundario.ForeColor = Color.FromArgb(117, 117, 117);
            lblMensajeSecundario.Location = new Point(78, 45);
            lblMensajeSecundario.Name = "lblMensajeSecundario";
            lblMensajeSecundario.Size = new Size(350, 20);
            lblMensajeSecundario.Text = "";
            lblMensajeSecundario.TextAlign = ContentAlignment.MiddleLeft;
            lblMensajeSecundario.Visible = false;
            // 
            // pnlProgreso
            // 
            pnlProgreso.Location = new Point(20, 75);
            pnlProgreso.Name = "pnlProgreso";
            pnlProgreso.Size = new Size(408, 28);
            pnlProgreso.Controls.Add(progressBarCustom);
            pnlProgreso.Controls.Add(progressBar);
            // 
            // progressBar
            // 
            progressBar.Dock = DockStyle.Fill;
            progressBar.Location = new Point(0, 0);
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(408, 28);
            progressBar.Style = ProgressBarStyle.Continuous;
            progressBar.Visible = false;
            // 
            // progressBarCustom
            // 
            progressBarCustom.Dock = DockStyle.Fill;
            progressBarCustom.Location = new Point(0, 0);
            progressBarCustom.Name = "progressBarCustom";
            progressBarCustom.Size = new Size(408, 28);
            progressBarCustom.Value = 0;
            // Barras con el tema verde desde el arranque.
            progressBarCustom.ColorFondo = Color.FromArgb(232, 245, 233);
            progressBarCustom.ColorBarra = Color.FromArgb(46, 125, 50);
            progressBarCustom.ColorBarraGradiente = Color.FromArgb(76, 175, 80);
            // 
            // pnlInfo
            // 
            pnlInfo.Location = new Point(20, 108);
            pnlInfo.Name = "pnlInfo";
            pnlInfo.Size = new Size(408, 22);
            pnlInfo.Controls.Add(lblPorcentaje);
            pnlInfo.Controls.Add(lblTiempoRestante);
            pnlInfo.Controls.Add(lblVelocidad);
            pnlInfo.Controls.Add(lblBytes);
            // 
            // lblPorcentaje
            // 
            lblPorcentaje.AutoSize = true;
            lblPorcentaje.Font = new Font("Segoe UI Semibold", 9.5F, FontStyle.Bold);
            lblPorcentaje.ForeColor = Color.FromArgb(18, 67, 25);
            lblPorcentaje.Location = new Point(0, 0);
            lblPorcentaje.Name = "lblPorcentaje";
            lblPorcentaje.Size = new Size(35, 17);
            lblPorcentaje.Text = "0%";
            // 
            // lblTiempoRestante
            // 
            lblTiempoRestante.Anchor = AnchorStyles.Right;
            lblTiempoRestante.Font = new Font("Segoe UI", 8.5F);
            lblTiempoRestante.ForeColor = Color.FromArgb(117, 117, 117);
            lblTiempoRestante.Location = new Point(250, 0);
            lblTiempoRestante.Name = "lblTiempoRestante";
            lblTiempoRestante.Size = new Size(158, 18);
            lblTiempoRestante.Text = "";
            lblTiempoRestante.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lblVelocidad
            // 
            lblVelocidad.AutoSize = true;
            lblVelocidad.Font = new Font("Segoe UI", 8.5F);
            lblVelocidad.ForeColor = Color.FromArgb(117, 117, 117);
            lblVelocidad.Location = new Point(50, 0);
            lblVelocidad.Name = "lblVelocidad";
            lblVelocidad.Size = new Size(50, 15);
            lblVelocidad.Text = "";
            lblVelocidad.Visible = false;
            // 
            // lblBytes
            // 
            lblBytes.AutoSize = true;
            lblBytes.Font = new Font("Segoe UI", 8.5F);
            lblBytes.ForeColor = Color.FromArgb(117, 117, 117);
            lblBytes.Location = new Point(130, 0);
            lblBytes.Name = "lblBytes";
            lblBytes.Size = new Size(50, 15);
            lblBytes.Text = "";
            lblBytes.Visible = false;
            // 
            // pnlPasos
            // 
            pnlPasos.Location = new Point(20, 135);
            pnlPasos.Name = "pnlPasos";
            pnlPasos.Size = new Size(408, 25);
            pnlPasos.Visible = false;
            pnlPasos.Controls.Add(lblPasos);
            pnlPasos.Controls.Add(progressBarPasos);
            // 
            // lblPasos
            // 
            lblPasos.AutoSize = true;
            lblPasos.Font = new Font("Segoe UI", 8.5F);
            lblPasos.ForeColor = Color.FromArgb(18, 67, 25);
            lblPasos.Location = new Point(0, 5);
            lblPasos.Name = "lblPasos";
            lblPasos.Size = new Size(80, 15);
            lblPasos.Text = "Paso 1 de 3";
            // 
            // progressBarPasos
            // 
            progressBarPasos.Location = new Point(100, 3);
            progressBarPasos.Name = "progressBarPasos";
            progressBarPasos.Size = new Size(308, 18);
            progressBarPasos.Style = ProgressBarStyle.Continuous;
            // 
            // pnlBotones
            // 
            pnlBotones.Dock = DockStyle.Bottom;
            pnlBotones.Location = new Point(20, 165);
            pnlBotones.Name = "pnlBotones";
            pnlBotones.Padding = new Padding(0, 5, 0, 0);
            pnlBotones.Size = new Size(408, 35);
            pnlBotones.Controls.Add(btnMostrarDetalles);
            pnlBotones.Controls.Add(btnCancelar);
            // 
            // btnCancelar
            // 
            btnCancelar.Anchor = AnchorStyles.Right;
            btnCancelar.BackColor = Color.FromArgb(240, 240, 240);
            btnCancelar.Cursor = Cursors.Hand;
            btnCancelar.FlatStyle = FlatStyle.Flat;
            btnCancelar.Font = new Font("Segoe UI", 9F);
            btnCancelar.ForeColor = Color.FromArgb(33, 33, 33);
            btnCancelar.Location = new Point(308, 5);
            btnCancelar.Name = "btnCancelar";
            btnCancelar.Size = new Size(100, 30);
            btnCancelar.Text = "Cancelar";
            btnCancelar.UseVisualStyleBackColor = false;
            btnCancelar.Click += btnCancelar_Click;
            // 
            // btnMostrarDetalles
            // 
            btnMostrarDetalles.Anchor = AnchorStyles.Left;
            btnMostrarDetalles.BackColor = Color.Transparent;
            btnMostrarDetalles.Cursor = Cursors.Hand;
            btnMostrarDetalles.FlatStyle = FlatStyle.Flat;
            btnMostrarDetalles.Font = new Font("Segoe UI", 8.5F, FontStyle.Underline);
            btnMostrarDetalles.ForeColor = Color.FromArgb(18, 67, 25);
            btnMostrarDetalles.Location = new Point(0, 5);
            btnMostrarDetalles.Name = "btnMostrarDetalles";
            btnMostrarDetalles.Size = new Size(120, 30);
            btnMostrarDetalles.Text = "Mostrar detalles";
            btnMostrarDetalles.UseVisualStyleBackColor = false;
            btnMostrarDetalles.Visible = false;
            btnMostrarDetalles.Click += btnMostrarDetalles_Click;
            // 
            // pnlDetalles
            // 
            pnlDetalles.BackColor = Color.FromArgb(250, 250, 250);
            pnlDetalles.Dock = DockStyle.Bottom;
            pnlDetalles.Location = new Point(0, 198);
            pnlDetalles.Name = "pnlDetalles";
            pnlDetalles.Padding = new Padding(10);
            pnlDetalles.Size = new Size(448, 140);
            pnlDetalles.Visible = false;
            pnlDetalles.Controls.Add(txtDetalles);
            // 
            // txtDetalles
            // 
            txtDetalles.BackColor = Color.FromArgb(45, 45, 48);
            txtDetalles.BorderStyle = BorderStyle.None;
            txtDetalles.Dock = DockStyle.Fill;
            txtDetalles.Font = new Font("Consolas", 9F);
            txtDetalles.ForeColor = Color.FromArgb(220, 220, 220);
            txtDetalles.Location = new Point(10, 10);
            txtDetalles.Multiline = true;
            txtDetalles.Name = "txtDetalles";
            txtDetalles.ReadOnly = true;
            txtDetalles.ScrollBars = ScrollBars.Vertical;
            txtDetalles.Size = new Size(428, 120);
            // 
            // FrmProgreso
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(200, 200, 200);
            ClientSize = new Size(450, 240);
            ControlBox = false;
            Controls.Add(pnlPrincipal);
            DoubleBuffered = true;
            Font = new Font("Segoe UI", 9F);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmProgreso";
            Padding = new Padding(1);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Procesando...";
            pnlPrincipal.ResumeLayout(false);
            pnlHeader.ResumeLayout(false);
            pnlContenido.ResumeLayout(false);
            pnlProgreso.ResumeLayout(false);
            pnlInfo.ResumeLayout(false);
            pnlInfo.PerformLayout();
            pnlPasos.ResumeLayout(false);
            pnlPasos.PerformLayout();
            pnlBotones.ResumeLayout(false);
            pnlDetalles.ResumeLayout(false);
            pnlDetalles.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
