/*
 * Holds the local state of update checks: when a check last ran and which version it checked,
 * whether an update was postponed and when, and the TieneActualizaciones2026 flag.
 */
using System;

namespace FacturacionWindows.Services.Actualizacion
{
    /// <summary>
    /// Configuración local del control de actualizaciones
    /// </summary>
    internal class LocalUpdateConfig
    {
        public DateTime? UltimaVerificacion { get; set; }
        public string UltimaVersionVerificada { get; set; }
        public bool ActualizacionPospuesta { get; set; }
        public DateTime? FechaPosposicion { get; set; }
        public bool TieneActualizaciones2026 { get; set; }
    }
}
