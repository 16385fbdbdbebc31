namespace FacturacionWindows.Models
{
    /// <summary>
    /// Un vale relacionado con una factura: usado como pago o generado por el sobrante.
    /// </summary>
    public class ValeDeFactura
    {
        public int Id { get; set; }
        public string Numero { get; set; }

        /// <summary>
        /// Null while the voucher's value has not been loaded.
        /// </summary>
        public decimal? ValorUsado { get; set; }
        public bool? Anulado { get; set; }
        public bool EsUsado { get; set; }
        public int IdFactura { get; set; }

        /// <summary>
        /// The relation text and the support action are both derived only from EsUsado.
        /// </summary>
        public string Relacion { get { return EsUsado ? "usado como pago" : "generado por el sobrante"; } }

        public string AccionDeSoporte
        {
            get
            {
                return EsUsado
                    ? "reactivar el vale (y su comprobante de ingreso anulado)"
                    : "anular el vale sobrante (y su comprobante de ingreso)";
            }
        }
    }
}
