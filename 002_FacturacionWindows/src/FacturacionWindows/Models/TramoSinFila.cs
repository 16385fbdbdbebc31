using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Un tramo de números sin fila, con sus dos vecinos.
    /// </summary>
    public class TramoSinFila
    {
        /// <summary>
        /// Inclusive bounds of the missing run; the Id and Fecha fields describe the neighbouring
        /// rows and stay null when a neighbour is missing.
        /// </summary>
        public int Inferior { get; set; }
        public int Superior { get; set; }

        public int? IdInferior { get; set; }
        public DateTime? FechaInferior { get; set; }
        public int? IdSuperior { get; set; }
        public DateTime? FechaSuperior { get; set; }
    }
}
