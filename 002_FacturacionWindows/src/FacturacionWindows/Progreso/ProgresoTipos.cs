namespace FacturacionWindows.Progreso
{
    /// <summary>
    /// Quien ejecuta una operación larga le reporta su avance por aquí.
    /// </summary>
    public interface IProgresoReporter
    {
        void ReportarProgreso(int porcentaje, string mensaje, string detalle = null);
        bool CancelacionSolicitada { get; }
    }

    public enum TemaProgreso
    {
        Principal,
        Info,
        Exito,
        Advertencia,
        Error,
        Oscuro
    }

    public enum EstiloBarraProgreso
    {
        Continuo,
        Marquesina
    }

    public enum IconoAnimado
    {
        Ninguno,
        Cargando,
        Actualizacion,
        Procesando,
        Descarga,
        Enviando,
        Completado,
        ErrorIcon,
        Buscando
    }
}
