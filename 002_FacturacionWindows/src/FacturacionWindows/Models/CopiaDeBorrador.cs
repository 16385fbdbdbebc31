/*
 * Carries one row treated as a copy of a draft: its Id, number, resolution, status code, reserved
 * number and that number's state, a diagnosis text, the voided flag and the minutes since
 * insertion.
 */
using System;

namespace FacturacionWindows.Models
{
    // La fila que se tiene por copia de un borrador.
    public class CopiaDeBorrador
    {
        public int Id { get; set; }
        public string Numero { get; set; }
        public int IdResolucion { get; set; }
        public DateTime FechaInserto { get; set; }
        public string StatusCode { get; set; }
        public int? NumeroReservado { get; set; }
        public string EstadoNumeroReservado { get; set; }
        public string Diagnostico { get; set; }
        public bool Anulado { get; set; }
        public int MinutosDesdeInserto { get; set; }
    }
}
