/*
 * Holds a billing device's identity, location and audit fields together with optional scale
 * settings (COM port, read type, baud rate, active flag). It derives whether a scale is present
 * and a short scale label for display.
 */
using System;

namespace FacturacionWindows.Models
{
    public class DispositivoFacturacion
    {
        public int Id { get; set; }
        public string NombreLogico { get; set; }
        public string Serial { get; set; }
        public string EstablecimientoComercial { get; set; }
        public string UbicacionEnEstablecimientoComercial { get; set; }

        // Campos para balanza
        public string PuertoComBalanza { get; set; }
        public string TipoLecturaBalanza { get; set; }
        public int? BaudRateBalanza { get; set; }
        public bool BalanzaActiva { get; set; }

        public int IdUsuarioInserto { get; set; }
        public DateTime FechaInserto { get; set; }
        public int IdUsuarioModifico { get; set; }
        public DateTime FechaModifico { get; set; }

        // Propiedades calculadas
        public bool TieneBalanza => !string.IsNullOrEmpty(PuertoComBalanza);
        /// <summary>
        /// Returns "-" when no port is set. Otherwise it returns the port followed by a check mark
        /// if active or a cross if not; for example, port COM3 that is inactive gives "COM3 ✗".
        /// </summary>
        public string DescripcionBalanza
        {
            get
            {
                if (!TieneBalanza) return "-";
                return BalanzaActiva ? $"{PuertoComBalanza} ✓" : $"{PuertoComBalanza} ✗";
            }
        }
    }
}
