namespace FacturacionWindows.Formularios
{
    /// <summary>
    /// Tipo del mensaje: da el color, el icono y el título del encabezado.
    /// Info e Informativo son Informacion; Aviso es Advertencia.
    /// </summary>
    public enum TipoMensaje
    {
        Informacion,
        Exito,
        Advertencia,
        Error,
        Pregunta,
        Info = Informacion,
        Informativo = Informacion,
        Aviso = Advertencia
    }

    public enum BotonesMensaje
    {
        OK,
        OKCancelar,
        SiNo,
        SiNoCancelar,
        ReintentarCancelar,
        AbortarReintentarIgnorar
    }

    public enum ResultadoMensaje
    {
        Ninguno,
        OK,
        Cancelar,
        Si,
        No,
        Reintentar,
        Abortar,
        Ignorar
    }
}
