namespace FacturacionWindows.Models
{
    /// <summary>
    /// Lo que trajo una consulta a /logs del proveedor para un documento.
    /// </summary>
    public enum EstadoLogs
    {
        Desconocido,
        /// <summary>Los logs no tienen ninguna entrada del documento.</summary>
        SinRegistro,
        /// <summary>Aceptado y la entrada coincide con lo enviado.</summary>
        AceptadoPropio,
        /// <summary>Aceptado, pero la entrada no coincide con lo enviado (o no hubo con qué compararla).</summary>
        AceptadoAjeno,
        RechazadoPropio,
        SoloRechazados,
        NumeroYaProcesado,
        EnProceso,
        Pendiente,
        /// <summary>Hubo respuesta HTTP pero no se pudo leer.</summary>
        RespuestaIlegible,
        SinConexion,
        Timeout
    }
}
