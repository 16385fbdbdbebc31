namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// Lo que devuelve el SQL de MarcarNumeroLibre (el entero se convierte directo a este enum).
    /// </summary>
    public enum ResultadoMarcarLibre
    {
        /// <summary>0: el borrador ya no tenía el número bajo sus guardas, o la numeración no existe.</summary>
        NoMarcado = 0,
        /// <summary>1: marcado libre.</summary>
        Marcado = 1,
        /// <summary>2: ocupado en la DIAN, inhabilitado o en uso por otra venta.</summary>
        Retenido = 2,
        /// <summary>3: marcado en una numeración que se leyó inactiva.</summary>
        MarcadoNumeracionInactiva = 3,
        /// <summary>4: quedó inhabilitado por los rechazos de la DIAN en ventas distintas.</summary>
        MarcadoRetiradoPorRechazos = 4,
        /// <summary>5: el número no está por debajo del contador de una numeración activa.</summary>
        NoMarcadoPorContador = 5
    }

    /// <summary>
    /// Lo que devuelve el SQL de InsertarLibreHistorico (el entero se convierte directo a este enum).
    /// </summary>
    public enum ResultadoInsertarLibreHistorico
    {
        /// <summary>0: ya no es un hueco.</summary>
        NoEsHueco = 0,
        Insertado = 1,
        /// <summary>2: ya estaba evaluado.</summary>
        YaEvaluado = 2,
        /// <summary>3: insertado como inhabilitado (R4).</summary>
        InsertadoInhabilitado = 3
    }
}
