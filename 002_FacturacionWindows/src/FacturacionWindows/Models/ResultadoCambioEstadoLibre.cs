namespace FacturacionWindows.Models
{
    /// <summary>
    /// Las filas que cambió el cambio de estado de un libre y el estado que tenía antes.
    /// </summary>
    public class ResultadoCambioEstadoLibre
    {
        /// <summary>
        /// Zero rows means no row matched, so EstadoAnterior describes no actual change.
        /// </summary>
        public int Filas { get; set; }
        public string EstadoAnterior { get; set; }
    }
}
