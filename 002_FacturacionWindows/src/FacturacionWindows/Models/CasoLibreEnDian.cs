namespace FacturacionWindows.Models
{
    /// <summary>
    /// El caso de un número libre que la DIAN ya tiene: quién lo tiene y qué pasa con su venta.
    /// Ninguno: el número no tiene tenedores.
    /// </summary>
    public enum CasoLibreEnDian
    {
        Ninguno,
        PorConfirmar,
        YaEsFactura,
        BorradorAnulado,
        VentaYaFacturada,
        VentaConFacturaPendiente,
        RepescaLoRecupera,
        EnValidacionSinTenedor,
        TenedorNoRegistrable,
        NoAtribuible,
        NoExisteEnBradavel
    }
}
