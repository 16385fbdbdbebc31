/*
 * Each entry point builds a ProgresoConfig from a preset, adjusts it through the fluent methods,
 * creates a FrmProgreso inside a using block and awaits its EjecutarAsync with the caller's
 * delegate, which receives an IProgresoReporter and a CancellationToken. The form is disposed once
 * that await ends or throws, except in Crear, which returns it undisposed. The delay before
 * auto-closing is 300 ms for MostrarMientrasAsync, 500 ms for downloads, multi-step runs and the
 * form extension, and 1000 ms for updates. The DIAN send sets no auto-close, and MostrarAsync uses
 * the caller's config unchanged.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FacturacionWindows.Progreso
{
    /// <summary>
    /// Clase helper para facilitar el uso del FrmProgreso
    /// </summary>
    public static class ProgresoHelper
    {
        /// <summary>
        /// Ejecuta una operación con barra de progreso
        /// </summary>
        public static void MostrarMientras(string titulo, string mensaje, Action accion)
        {
            // The action runs inside the async delegate and ignores the reporter and token, so it
            // cannot report progress or see cancellation. GetAwaiter().GetResult() blocks until
            // the run ends and rethrows the original exception instead of an AggregateException.
            MostrarMientrasAsync(titulo, mensaje, (reporter, token) =>
            {
                accion();
                return Task.CompletedTask;
            }).GetAwaiter().GetResult();
        }
        
        /// <summary>
        /// Ejecuta una operación async con barra de progreso
        /// </summary>
        public static async Task MostrarMientrasAsync(
            string titulo,
            string mensaje,
            Func<IProgresoReporter, CancellationToken, Task> tarea)
        {
            // The preset gives a marquee bar with no percentage or time estimate. ConMensaje comes
            // after it to replace the preset's message, NoCancelable turns off both cancelling and
            // closing with the window's X, and the form closes 300 ms after completion.
            var config = ProgresoConfig.ParaOperacionIndeterminada(titulo)
                .ConMensaje(mensaje)
                .NoCancelable()
                .CerrandoAlFinalizar(300);
                
            using (var frm = new FrmProgreso(config))
            {
                await frm.EjecutarAsync(tarea);
            }
        }
        
        /// <summary>
        /// Ejecuta una operación async con barra de progreso y devuelve resultado
        /// </summary>
        public static async Task<T> MostrarMientrasAsync<T>(
            string titulo,
            string mensaje,
            Func<IProgresoReporter, CancellationToken, Task<T>> tarea)
        {
            var config = ProgresoConfig.ParaOperacionIndeterminada(titulo)
                .ConMensaje(mensaje)
                .NoCancelable()
                .CerrandoAlFinalizar(300);
                
            using (var frm = new FrmProgreso(config))
            {
                // Awaiting inside the using keeps the form alive until the task finishes;
                // returning the task without await would dispose the form while the task still
                // runs.
                return await frm.EjecutarAsync(tarea);
            }
        }
        
        /// <summary>
        /// Ejecuta una descarga con barra de progreso
        /// </summary>
        public static async Task<string> MostrarDescargaAsync(
            string titulo,
            Func<IProgresoReporter, CancellationToken, Task<string>> tareaDescarga,
            bool permitirCancelar = true)
        {
            // Cancelable replaces the preset's PermitirCancelar = true with the caller's flag,
            // while ConfirmarCancelacion keeps its default of true.
            var config = ProgresoConfig.ParaDescarga(titulo)
                .Cancelable(permitirCancelar)
                .CerrandoAlFinalizar(500);
                
            using (var frm = new FrmProgreso(config))
            {
                return await frm.EjecutarAsync(tareaDescarga);
            }
        }
        
        /// <summary>
        /// Ejecuta un proceso multi-paso con progreso
        /// </summary>
        public static async Task<bool> MostrarProcesoMultiPasoAsync(
            string titulo,
            int totalPasos,
            Func<IProgresoReporter, CancellationToken, Task> proceso,
            bool permitirCancelar = true)
        {
            var config = ProgresoConfig.ParaProcesoMultiPasos(totalPasos, titulo)
                .Cancelable(permitirCancelar)
                .CerrandoAlFinalizar(500);
                
            using (var frm = new FrmProgreso(config))
            {
                try
                {
                    await frm.EjecutarAsync(proceso);
                    // A null Resultado counts as failure, and the catch turns any exception from
                    // the run into false, so callers only ever get a boolean.
                    return frm.Resultado?.Exitoso ?? false;
                }
                catch
                {
                    return false;
                }
            }
        }
        
        /// <summary>
        /// Ejecuta una actualización con progreso
        /// </summary>
        public static async Task<bool> MostrarActualizacionAsync(
            Func<IProgresoReporter, CancellationToken, Task<bool>> procesoActualizacion)
        {
            var config = ProgresoConfig.ParaActualizacion()
                .CerrandoAlFinalizar(1000);
                
            using (var frm = new FrmProgreso(config))
            {
                return await frm.EjecutarAsync(procesoActualizacion);
            }
        }
        
        /// <summary>
        /// Ejecuta envío a DIAN con progreso
        /// </summary>
        public static async Task<T> MostrarEnvioDianAsync<T>(
            string mensaje,
            Func<IProgresoReporter, CancellationToken, Task<T>> procesoEnvio)
        {
            // There is no CerrandoAlFinalizar here, so CerrarAlCompletar keeps its default of
            // false; the preset already disables cancelling and closing the window.
            var config = ProgresoConfig.ParaEnvioDian()
                .ConMensaje(mensaje);
                
            using (var frm = new FrmProgreso(config))
            {
                return await frm.EjecutarAsync(procesoEnvio);
            }
        }
        
        /// <summary>
        /// Ejecuta con configuración personalizada
        /// </summary>
        public static async Task<T> MostrarAsync<T>(ProgresoConfig config, Func<IProgresoReporter, CancellationToken, Task<T>> tarea)
        {
            using (var frm = new FrmProgreso(config))
            {
                return await frm.EjecutarAsync(tarea);
            }
        }
        
        /// <summary>
        /// Ejecuta con configuración personalizada (sin resultado)
        /// </summary>
        public static async Task MostrarAsync(ProgresoConfig config, Func<IProgresoReporter, CancellationToken, Task> tarea)
        {
            using (var frm = new FrmProgreso(config))
            {
                await frm.EjecutarAsync(tarea);
            }
        }
        
        /// <summary>
        /// Crea un formulario de progreso para control manual
        /// </summary>
        public static FrmProgreso Crear(ProgresoConfig config = null)
        {
            // A null config falls back to the defaults. The form is not disposed here, so the
            // caller owns it and must dispose it.
            return new FrmProgreso(config ?? ProgresoConfig.Crear());
        }
        
        /// <summary>
        /// Extensión para Form que ejecuta progreso centrado en el formulario padre.
        /// </summary>
        public static async Task EjecutarConProgresoAsync(
            this Form formPadre,
            string titulo,
            string mensaje,
            Func<IProgresoReporter, CancellationToken, Task> tarea)
        {
            // This starts from the defaults rather than a preset, so the run gets a continuous bar
            // and allows cancelling with confirmation.
            var config = ProgresoConfig.Crear()
                .ConTitulo(titulo)
                .ConMensaje(mensaje)
                .CerrandoAlFinalizar(500);
                
            using (var frm = new FrmProgreso(config))
            {
                // A Manual start position lets the Location set next take effect, instead of a
                // placement chosen by the system.
                frm.StartPosition = FormStartPosition.Manual;
                // This centers the form on the parent using integer division: a parent at (100,
                // 50) sized 800×600 and a 450×200 form give (275, 250). A form larger than the
                // parent lands above or to the left of the parent's corner.
                frm.Location = new Point(
                    formPadre.Location.X + (formPadre.Width - frm.Width) / 2,
                    formPadre.Location.Y + (formPadre.Height - frm.Height) / 2
                );
                await frm.EjecutarAsync(tarea);
            }
        }
    }
}
