using System;
using System.Threading;
using System.Windows.Forms;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Timer tolerante a fallos para verificar versión periódicamente.
    /// </summary>
    public static class VersionCheckTimer
    {
        private static System.Threading.Timer _timer;
        private const int INTERVALO_VERIFICACION_MS = 30000; // 30 segundos
        private static bool _verificando = false;
        private static bool _actualizacionPendiente = false;
        private static Form _formularioPrincipal = null;

        /// <summary>
        /// Inicia el timer de verificación
        /// </summary>
        public static void Iniciar(Form formularioPrincipal)
        {
            // Disposes any previous timer first, so calling Iniciar twice never leaves two timers
            // running.
            Detener(); // Detener si ya estaba corriendo
            _formularioPrincipal = formularioPrincipal;
            _actualizacionPendiente = false;
            _verificando = false;
            // The first check runs after one full interval (30 s), not at startup.
            _timer = new System.Threading.Timer(VerificarVersionCallback, null, INTERVALO_VERIFICACION_MS, INTERVALO_VERIFICACION_MS);
        }

        /// <summary>
        /// Detiene el timer
        /// </summary>
        public static void Detener()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Callback que se ejecuta periódicamente
        /// Esta función NUNCA lanza excepciones, falla silenciosamente
        /// </summary>
        private static void VerificarVersionCallback(object state)
        {
            // Si ya está verificando o hay actualización pendiente, salir silenciosamente
            if (_verificando || _actualizacionPendiente)
                return;

            // No verificar mientras haya una espera con progreso en curso.
            if (Progreso.EsperaConProgreso.EnCurso)
                return;

            // This flag is a plain static bool with no lock, so it only limits overlap between
            // ticks on a best-effort basis.
            _verificando = true;

            try
            {
                var service = new VersionControlService();
                string version = VariablesGlobales.VersionFacturador;

                // Solo verificar silenciosamente sin mostrar popups
                var resultado = service.VerificarVersion(version);

                // Si hay un error del SERVIDOR (timeout, BD caída, SP ausente) se respeta:
                // ni actualiza ni modifica la interfaz. Eso NO significa que la copia local
                // esté desactualizada.

                // SOLO si la versión está desactualizada, iniciar actualización pendiente
                if (resultado.Success && resultado.Accion == Models.VersionCheckResult.AccionVersion.ForzarActualizacion)
                {
                    // This check is repeated because a progress wait may have started during the
                    // database query.
                    if (Progreso.EsperaConProgreso.EnCurso)
                        return;

                    // Set before the alert is shown, so later ticks and VerificarAhora skip while
                    // the alert is pending.
                    _actualizacionPendiente = true;
                    
                    // Mostrar alerta en el hilo de la UI
                    try
                    {
                        if (_formularioPrincipal != null &&
                            !_formularioPrincipal.IsDisposed &&
                            _formularioPrincipal.IsHandleCreated)
                        {
                            // Invoke blocks this pool thread until the modal alert is closed and
                            // the restart has been requested.
                            _formularioPrincipal.Invoke(new MethodInvoker(() =>
                            {
                                // A progress wait that starts between the queue and the UI
                                // execution cancels the alert. The flag is cleared so a later tick
                                // can retry.
                                if (Progreso.EsperaConProgreso.EnCurso)
                                {
                                    _actualizacionPendiente = false;
                                    return;
                                }

                                MostrarAlertaActualizacion(resultado.VersionLocal, resultado.VersionBD);
                            }));
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                        // El formulario fue disposeado, ignorar silenciosamente
                    }
                    catch (InvalidOperationException)
                    {
                        // El handle no es válido todavía, ignorar silenciosamente
                    }
                }
                // Si no hay diferencia de versión, NO hacer nada
            }
            catch
            {
                // Capturar absolutamente todas las excepciones silenciosamente
                // No hacer NADA si falla la versión - principio de no imposición
            }
            finally
            {
                // Cleared even after a forced update. _actualizacionPendiente alone then blocks
                // further checks.
                _verificando = false;
            }
        }

        /// <summary>
        /// Muestra la alerta cuando se actualiza la versión
        /// </summary>
        private static void MostrarAlertaActualizacion(string versionLocal, string versionRequerida)
        {
            // Disposes the timer before showing the modal, so no tick can queue a second alert
            // while it is open.
            Detener(); // Detener el timer para evitar múltiples alertas

            var config = Formularios.MensajeConfig.Crear()
                .ConTitulo("Actualización Requerida - Bradavel")
                .ConTituloEncabezado("¡Otro computador actualizó la Base de Datos!")
                .ConMensaje($"Otro computador de la empresa actualizó Bradavel a la versión {versionRequerida}.")
                .ConDetalle($"Este equipo tiene la versión {versionLocal}.\n\nPara mantener la integridad de los datos, debe cerrar Bradavel y abrirlo nuevamente.\n\nAl abrir Bradavel, se iniciará la actualización automáticamente.")
                .ComoAdvertencia()
                .ConBotones(Formularios.BotonesMensaje.OK)
                .ConAnchoMaximo(500);

            // The restart only runs after the user closes this modal.
            Formularios.FrmMensaje.Mostrar(_formularioPrincipal, config);
            
            // Reiniciar Bradavel inmediatamente después del mensaje
            ReiniciarBradavel();
        }

        /// <summary>
        /// Reinicia Bradavel cerrando la aplicación actual y lanzando una nueva instancia
        /// </summary>
        private static void ReiniciarBradavel()
        {
            try
            {
                // Obtener la ruta del ejecutable actual
                string rutaEjecutable = System.Windows.Forms.Application.ExecutablePath;
                
                // Lanzar una nueva instancia
                var startInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = rutaEjecutable,
                    UseShellExecute = true
                };
                
                // The new instance starts before this one exits, so both run for a short time.
                System.Diagnostics.Process.Start(startInfo);
                
                // Cerrar la aplicación actual
                System.Windows.Forms.Application.Exit();
            }
            catch
            {
                // Si falla lo anterior, al menos cerrar Bradavel
                System.Windows.Forms.Application.Exit();
            }
        }

        /// <summary>
        /// Fuerza una verificación inmediata (útil para botones manuales)
        /// </summary>
        public static void VerificarAhora()
        {
            // This read is unsynchronized; a check that is already running may still overlap.
            if (!_verificando && !_actualizacionPendiente)
            {
                ThreadPool.QueueUserWorkItem(VerificarVersionCallback);
            }
        }
    }
}
