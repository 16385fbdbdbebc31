namespace FacturacionWindows.Services
{
    /// <summary>
    /// Qué es un archivo .bak de la carpeta de copias, según su encabezado.
    /// </summary>
    public enum EstadoArchivoBackup
    {
        Desconocido,
        NoExiste,
        PropioCompleto,
        Incompleto,
        AjenoOMixto,
        // ReglasCopiaPrevia nombra los mismos estados así.
        NoConfirmado = AjenoOMixto,
        Valido = PropioCompleto
    }

    /// <summary>
    /// Resultado de comprobar un conjunto de la copia en el servidor.
    /// </summary>
    public enum EstadoComprobacionBackup
    {
        Desconocida,
        Valida,
        InvalidaComprobada,
        Incoherente
    }

    /// <summary>
    /// Si hay otra copia o restauración en curso sobre la base.
    /// </summary>
    public enum EstadoActividadBackup
    {
        Desconocida,
        SinActividad,
        EnCurso,
        // ReglasCopiaPrevia nombra los mismos estados así.
        Libre = SinActividad,
        Ocupada = EnCurso
    }
}
