namespace FacturacionWindows.Services
{
    /// <summary>
    /// Qué facturas entran en un reporte según su estado ante la DIAN.
    /// </summary>
    public enum EstadoDianReporte
    {
        Todos,
        Aceptados,
        Pendientes
    }

    /// <summary>
    /// Cómo terminó el arbitraje de la regla 90 de una venta.
    /// </summary>
    public enum DesenlaceRegla90
    {
        SinArbitrar,
        EnProceso,
        Ocupado,
        ReintentarConOtroNumero,
        VentaNuevaAceptada,
        VentaNuevaDuplicada,
        VentaNuevaSinRegistrar,
        CopiaPendiente,
        CopiaDescartada,
        CopiaDeAnulado,
        CerradaPorOtraFila
    }
}

namespace FacturacionWindows.Services.Database
{
    /// <summary>
    /// Lo que el usuario decide cuando no se pudo hacer la copia antes de migrar.
    /// </summary>
    public enum DecisionRespaldo
    {
        Cancelar,
        Reintentar,
        ContinuarSinCopia
    }
}

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Qué se hace en el F7 con un hueco, según la fecha con que se mostró.
    /// </summary>
    public enum CategoriaHuecoF7
    {
        Consultar,
        ConsultarEInhabilitar,
        InhabilitarPorAntiguedad,
        InhabilitarPorAnio
    }
}
