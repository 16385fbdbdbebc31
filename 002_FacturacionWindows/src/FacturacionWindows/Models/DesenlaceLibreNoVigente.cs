namespace FacturacionWindows.Models
{
    /// <summary>
    /// El desenlace de la revisión de un número libre que ya no está vigente.
    /// </summary>
    public enum DesenlaceLibreNoVigente
    {
        SinRevisar,
        Anulado,
        SeAnulaConElContador,
        Ocupado,
        Cambio,
        SinRespuesta,
        Error
    }
}
