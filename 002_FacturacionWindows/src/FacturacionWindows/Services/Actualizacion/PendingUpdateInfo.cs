/*
 * Records a downloaded update that is not yet installed: the Nit and machine it belongs to, the
 * new and previous versions, the download time, and an attempt counter.
 */
using System;

namespace FacturacionWindows.Services.Actualizacion
{
    /// <summary>
    /// Información de una actualización pendiente de instalar
    /// </summary>
    internal class PendingUpdateInfo
    {
        public string Nit { get; set; }
        public string NombreEquipo { get; set; }
        public string VersionDescargada { get; set; }
        public string VersionAnterior { get; set; }
        public DateTime FechaDescarga { get; set; }
        public int Intentos { get; set; }
    }
}
