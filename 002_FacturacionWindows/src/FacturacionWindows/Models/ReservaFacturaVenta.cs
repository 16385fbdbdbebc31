using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Una reserva de numeración de una factura de venta.
    /// </summary>
    public class ReservaFacturaVenta
    {
        public int Id { get; set; }
        public int IdResolucion { get; set; }
        public string Numero { get; set; }
        public string CorrelativoUnicoCarga { get; set; }
        /// <summary>
        /// Null when no number was reserved; see EstadoReservaFactura for the meaning of the state
        /// letters.
        /// </summary>
        public int? NumeroReservado { get; set; }

        /// <summary>R = en envío; D = en duda; X = rechazado por la DIAN; A = facturado; L = liberado; O = ocupado en la DIAN; F = facturado en otro documento; P = pendiente de confirmar.</summary>
        public string EstadoNumeroReservado { get; set; }

        public int? IdFacturaVentaOrigen { get; set; }
        public bool Anulado { get; set; }

        /// <summary>
        /// Stored as text; it is not parsed here.
        /// </summary>
        public string StatusCode { get; set; }

        public int IdCliente { get; set; }
        public string Uuid { get; set; }
        public string JsonSoenac { get; set; }
        public string RespuestaSoenac { get; set; }
        public DateTime FechaInserto { get; set; }
        public DateTime FechaModifico { get; set; }
        /// <summary>
        /// Age values are already computed, so they are not recalculated on the client.
        /// </summary>
        public int MinutosDesdeInserto { get; set; }
        public int SegundosDesdeModifico { get; set; }

        /// <summary>
        /// El borrador ya lleva un intento de la repesca que pasó a soporte; con él, el F7 pide la foto
        /// técnica del ocupado.
        /// </summary>
        public bool RepescaSoporteIntento { get; set; }
    }
}
