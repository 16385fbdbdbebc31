using System;
using System.Collections.Generic;

namespace FacturacionWindows.Models.Actualizacion
{
    /// <summary>
    /// Resultado de la consulta de actualizaciones, tal como lo usan el servicio y las pantallas
    /// (lo arma UpdateCheckResponse.ToUpdateInfo).
    /// </summary>
    public class UpdateInfo
    {
        public string Version { get; set; }
        public string VersionActual { get; set; }
        public bool HayActualizacion { get; set; }
        public bool TieneAcceso { get; set; }
        public bool RequiereActualizacionObligatoria { get; set; }
        public string UrlDescarga { get; set; }
        public long TamanoArchivo { get; set; }
        public string HashSHA256 { get; set; }
        public string Changelog { get; set; }
        public DateTime? FechaPublicacion { get; set; }
        public int AnioPublicacion { get; set; }
        public List<int> AniosComprados { get; set; } = new List<int>();
        public string MensajeServidor { get; set; }
        public string UpdaterVersion { get; set; }
        public string UpdaterUrl { get; set; }
        public long UpdaterTamano { get; set; }
        public DateTime? CertificadoFechaVencimiento { get; set; }
        public int? CertificadoDiasRestantes { get; set; }

        /// <summary>
        /// El servidor confirmó que el cliente tiene las actualizaciones de esta versión.
        /// </summary>
        public bool TieneSoporteActivo => TieneAcceso;

        /// <summary>
        /// Los años comprados, p. ej. "2024, 2025".
        /// </summary>
        public string AniosCompradosTexto => AniosComprados == null ? "" : string.Join(", ", AniosComprados);
    }

    /// <summary>
    /// Código del resultado de la consulta de actualizaciones.
    /// </summary>
    public enum UpdateResponseCode
    {
        ErrorDesconocido,
        SinActualizaciones,
        VersionActualizada,
        ActualizacionDisponible,
        ActualizacionObligatoria,
        SoporteVencido,
        ClienteNoEncontrado,
        VersionInvalida,
        ErrorServidor,
        ErrorConexion
    }
}
