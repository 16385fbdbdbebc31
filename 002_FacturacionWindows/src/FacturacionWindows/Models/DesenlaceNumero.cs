namespace FacturacionWindows.Models
{
    /// <summary>
    /// Cómo quedó el número de un borrador después de confirmarlo con el proveedor.
    /// </summary>
    public enum DesenlaceNumero
    {
        NoAplica,
        /// <summary>No se pudo saber si el número quedó tomado.</summary>
        EnDuda,
        EnProceso,
        EnVuelo,
        Libre,
        LibreConfirmado,
        Ocupado,
        PermanecioEnDian,
        Promovido,
        YaFacturada,
        ReintentarConOtroNumero,
        CopiaPendiente,
        CopiaEnEspera,
        CopiaDescartada
    }
}
