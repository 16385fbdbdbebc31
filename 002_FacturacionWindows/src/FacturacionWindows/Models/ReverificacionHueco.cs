using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Lo que entrega la reverificación en vivo de un número: si ya tiene
    /// renglón y si ya tiene fila.
    /// </summary>
    public class ReverificacionHueco
    {
        public string EstadoRenglon { get; set; }
        public bool TieneFila { get; set; }
        public DateTime AhoraServidor { get; set; }

        /// <summary>
        /// An empty string counts the same as null, meaning no row yet.
        /// </summary>
        public bool YaTieneRenglon { get { return !string.IsNullOrEmpty(EstadoRenglon); } }
    }
}
