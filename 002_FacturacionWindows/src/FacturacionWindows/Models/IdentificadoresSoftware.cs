namespace FacturacionWindows.Models
{
    /// <summary>
    /// Clase que representa los identificadores del software para facturación electrónica DIAN.
    /// </summary>
    public class IdentificadoresSoftware
    {
        /// <summary>
        /// ID del software para facturación electrónica
        /// </summary>
        public string IdSoftwareFE { get; set; }

        /// <summary>
        /// PIN del software para facturación electrónica
        /// </summary>
        public string PinSoftwareFE { get; set; }

        /// <summary>
        /// ID del software para punto de venta electrónico
        /// </summary>
        public string IdSoftwarePOSE { get; set; }

        /// <summary>
        /// PIN del software para punto de venta electrónico
        /// </summary>
        public string PinSoftwarePOSE { get; set; }
    }
}
