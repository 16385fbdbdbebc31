using System;
using System.IO.Compression;
using System.Net.Http;
using FacturacionWindows.Models.Actualizacion;
using Microsoft.CSharp;
using Newtonsoft.Json;

namespace FacturacionWindows.Services.Actualizacion
{
    /// <summary>
    /// Argumentos para eventos de progreso de descarga/instalación.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>Porcentaje completado (0-100).</summary>
        public int Porcentaje { get; set; }

        /// <summary>Bytes descargados hasta el momento.</summary>
        public long BytesDescargados { get; set; }

        /// <summary>Total de bytes a descargar.</summary>
        public long TotalBytes { get; set; }

        /// <summary>Velocidad actual en bytes por segundo.</summary>
        public long VelocidadBps { get; set; }

        /// <summary>Tiempo estimado restante.</summary>
        public TimeSpan? TiempoRestante { get; set; }

        /// <summary>Mensaje descriptivo del estado actual.</summary>
        public string Mensaje { get; set; }

        /// <summary>Velocidad formateada para mostrar al usuario.</summary>
        public string VelocidadFormateada
        {
            get
            {
                // Zero or negative speed reads as "Calculando..." rather than "0 B/s", so the
                // first progress events, before any speed is measured, show a waiting text.
                if (VelocidadBps <= 0) return "Calculando...";
                if (VelocidadBps < 1024) return $"{VelocidadBps} B/s";
                if (VelocidadBps < 1024 * 1024) return $"{VelocidadBps / 1024.0:0.#} KB/s";
                // Units are binary: 1024 bytes per KB and 1024 KB per MB, so 1,572,864 B/s shows
                // as "1.5 MB/s". Anything from 1 MB/s up stays in MB/s, with no GB step.
                return $"{VelocidadBps / (1024.0 * 1024.0):0.##} MB/s";
            }
        }

        /// <summary>Progreso formateado (ej. "15.2 MB / 50.1 MB").</summary>
        public string ProgresoFormateado
        {
            get
            {
                // If TotalBytes was never set, the total shows as "0 B", so the text reads like
                // "15.2 MB / 0 B".
                string descargados = FormatearBytes(BytesDescargados);
                string total = FormatearBytes(TotalBytes);
                return $"{descargados} / {total}";
            }
        }

        /// <summary>
        /// Uses the same 1024 thresholds as the speed text, without the zero check: 0 bytes gives
        /// "0 B", and 1536 bytes gives "1.5 KB".
        /// </summary>
        private string FormatearBytes(long bytes)
        {
            if (bytes < 1024) return $"{bytes} B";
            if (bytes < 1024 * 1024) return $"{bytes / 1024.0:0.#} KB";
            return $"{bytes / (1024.0 * 1024.0):0.##} MB";
        }
    }
}
namespace FacturacionWindows.Services.Actualizacion
{
    /// <summary>
    /// Argumentos para eventos de error.
    /// </summary>
    public class UpdateErrorEventArgs : EventArgs
    {
        /// <summary>Mensaje descriptivo del error.</summary>
        public string Mensaje { get; set; }

        /// <summary>Excepción original (si existe).</summary>
        public Exception Excepcion { get; set; }

        /// <summary>Indica si el error es recuperable.</summary>
        public bool EsRecuperable { get; set; }

        /// <summary>Código de respuesta.</summary>
        public UpdateResponseCode Codigo { get; set; }

        /// <summary>
        /// Errors count as recoverable unless the caller passes false.
        /// </summary>
        public UpdateErrorEventArgs(string mensaje, Exception ex = null, bool esRecuperable = true)
        {
            Mensaje = mensaje;
            Excepcion = ex;
            EsRecuperable = esRecuperable;
            // Every error starts as ErrorDesconocido. Callers that know the cause must set Codigo
            // after building the object.
            Codigo = UpdateResponseCode.ErrorDesconocido;
        }
    }
}
namespace FacturacionWindows.Services.Actualizacion
{
    /// <summary>
    /// Resultado de verificación de actualización.
    /// </summary>
    public class UpdateCheckResult
    {
        /// <summary>Indica si la verificación fue exitosa.</summary>
        public bool Exitoso { get; set; }

        /// <summary>Información de actualización (null si no hay actualización).</summary>
        public UpdateInfo UpdateInfo { get; set; }

        /// <summary>Mensaje de error si no fue exitoso.</summary>
        public string MensajeError { get; set; }

        /// <summary>Código de respuesta.</summary>
        public UpdateResponseCode Codigo { get; set; }

        public static UpdateCheckResult Exito(UpdateInfo info)
        {
            return new UpdateCheckResult
            {
                Exitoso = true,
                UpdateInfo = info,
                Codigo = info.HayActualizacion ? UpdateResponseCode.ActualizacionDisponible : UpdateResponseCode.SinActualizaciones
            };
        }

        /// <summary>
        /// UpdateInfo is left null on failure, so read Exitoso or Codigo before using it.
        /// </summary>
        public static UpdateCheckResult Fallo(string mensaje, UpdateResponseCode codigo = UpdateResponseCode.ErrorDesconocido)
        {
            return new UpdateCheckResult
            {
                Exitoso = false,
                MensajeError = mensaje,
                Codigo = codigo
            };
        }
    }
}
