namespace FacturacionWindows.Models
{
    /// <summary>
    /// Qué fila ocupa el número de un borrador.
    /// </summary>
    public enum EstadoVentaDelBorrador
    {
        Libre,
        Facturada,
        ConFacturaPendiente,
        ConOtraFila
    }
}
