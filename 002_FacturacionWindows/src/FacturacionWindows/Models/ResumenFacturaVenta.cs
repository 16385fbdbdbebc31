using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Datos resumidos de una factura de venta.
    /// </summary>
    public class ResumenFacturaVenta
    {
        public string Numero { get; set; }
        public DateTime Fecha { get; set; }
        public string Cliente { get; set; }
        /// <summary>
        /// Null when the sale has no payment method recorded.
        /// </summary>
        public int? IdFormaPago { get; set; }
        public string HechoPor { get; set; }

        /// <summary>Renglones de la factura.</summary>
        public int Items { get; set; }

        public decimal Unidades { get; set; }
        public decimal TotalNeto { get; set; }
        public decimal TotalAPagar { get; set; }

        /// <summary>
        /// Null while the sale has not gone through the cash register.
        /// </summary>
        public DateTime? FechaCaja { get; set; }
    }
}
