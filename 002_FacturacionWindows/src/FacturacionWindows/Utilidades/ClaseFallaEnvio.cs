namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Clase de falla de un envio a SOENAC. Desconocida es el valor por omision (sin clase).
    /// Timeout..NumeroYaProcesado van seguidas: son las fallas en que el envio pudo haber llegado
    /// (DiagnosticoReserva.EsEnvioDePendienteSinConcluir depende de ese orden).
    /// </summary>
    public enum ClaseFallaEnvio
    {
        Desconocida = 0,
        NoEnviado,
        RechazoDefinitivo,
        ValidacionSoenac,
        BloqueoBorde,
        Origen5xx,
        Desfase,
        CufeDuplicado,
        CufeNoVerificado,
        RespuestaIlegible,
        Excepcion,
        Timeout,
        TimeoutPasarela,
        DianLenta,
        EnProceso,
        NumeroYaProcesado
    }

    /// <summary>
    /// Categoria de la falla del servidor que ve el usuario.
    /// </summary>
    public enum CategoriaFallaServidor
    {
        SinConexion,
        Timeout,
        NoDisponible,
        Rechazo,
        Ilegible,
        FallaLocal,
        ServidorCaido
    }

    /// <summary>
    /// Por que no se pudo confirmar el envio de una nota credito antes de borrarla.
    /// </summary>
    public enum CausaBorradoNotaCredito
    {
        SinConfirmar,
        Rechazo,
        ServidorNoDisponible,
        NoLlego
    }

    /// <summary>
    /// Que hacer con el numero reservado segun la respuesta de /logs.
    /// </summary>
    public enum AccionConfirmacion
    {
        DejarEnDuda,
        Reintentar,
        EsperarEdadMinima,
        MarcarLibre,
        MarcarOcupado,
        Promover,
        PromoverTenedor
    }
}
