using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Un borrador que quedó sin resolver, con su diagnóstico.
    /// </summary>
    public class BorradorSinResolver
    {
        /// <summary>
        /// Read-only snapshot for reporting; Diagnostico holds the reason it stayed unresolved.
        /// </summary>
        public int Id { get; set; }
        public string Numero { get; set; }
        public DateTime FechaInserto { get; set; }
        public string Prefijo { get; set; }
        public int? NumeroReservado { get; set; }
        public string EstadoNumeroReservado { get; set; }

        public string Diagnostico { get; set; }
    }
}
