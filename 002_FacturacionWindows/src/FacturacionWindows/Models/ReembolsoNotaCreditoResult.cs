namespace FacturacionWindows.Models
{
    /// <summary>
    /// Resultado de un reembolso de nota crédito parcial.
    /// </summary>
    public class ReembolsoNotaCreditoResult
    {
        /// <summary>
        /// CeCreado relies on this Id; zero or a negative value means no voucher was created.
        /// </summary>
        public int IdCe { get; set; }
        public string Numero { get; set; }
        public decimal Monto { get; set; }
        /// <summary>
        /// True only for a positive Id, so a default instance reports that nothing was created.
        /// </summary>
        public bool CeCreado => IdCe > 0;
    }
}
