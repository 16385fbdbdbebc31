namespace FacturacionWindows.Models
{
    /// <summary>
    /// Retenciones remanentes de una factura y su total.
    /// </summary>
    public class RetencionesRemanentesFactura
    {
        public decimal ReteIva { get; set; }
        public decimal ReteIca { get; set; }
        public decimal ReteRenta { get; set; }
        /// <summary>
        /// Total is always recomputed from the three parts and can never drift from them; for 100 +
        /// 20 + 30 it gives 150.
        /// </summary>
        public decimal Total => ReteIva + ReteIca + ReteRenta;
    }
}
