namespace FacturacionWindows.Services.Actualizacion
{
    /// <summary>
    /// Servicio de actualizaciones (lo implementa UpdateService). Las pantallas usan la clase
    /// directamente; ningún llamador pide miembros a través de la interfaz.
    /// </summary>
    public interface IUpdateService
    {
    }
}
