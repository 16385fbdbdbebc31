using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Un número libre de una resolución.
    /// </summary>
    public class NumeroLibre
    {
        public int Id { get; set; }
        public int IdResolucion { get; set; }
        public int Numero { get; set; }

        /// <summary>
        /// Free text that is not validated here.
        /// </summary>
        public string Origen { get; set; }

        /// <summary>L = libre, U = usado, O = ocupado en la DIAN, C = vetado por colisión del contador, V = anulado, I = inhabilitado.</summary>
        public string Estado { get; set; }

        public int? IdFacturaVentaOrigen { get; set; }
        public DateTime FechaLibre { get; set; }
        public int? IdUsuarioLibero { get; set; }
        public int? IdFacturaVentaUso { get; set; }
        public DateTime? FechaUso { get; set; }
        public int? IdUsuarioUso { get; set; }
        public int Intentos { get; set; }
        public int? RechazosVentasDistintas { get; set; }
        public string Detalle { get; set; }
    }
}
