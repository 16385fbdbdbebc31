/*
 * Carries one sales invoice draft that already holds a reserved number, with its load correlative,
 * client, SOENAC JSON payload, UUID, insertion date and the minutes elapsed since that insertion.
 */
using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Un borrador de factura de venta con número reservado.
    /// </summary>
    public class FacturaVentaBorradorReservado
    {
        public int Id { get; set; }
        public string Numero { get; set; }
        public string CorrelativoUnicoCarga { get; set; }
        public int NumeroReservado { get; set; }
        public int IdCliente { get; set; }
        public string JsonSoenac { get; set; }
        public string Uuid { get; set; }
        public DateTime FechaInserto { get; set; }
        public int MinutosDesdeInserto { get; set; }
    }
}
