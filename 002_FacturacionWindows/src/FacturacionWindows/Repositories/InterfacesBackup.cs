using FacturacionWindows.Models;

namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// Verificación completa de un respaldo recién hecho.
    /// </summary>
    public interface IVerificadorBackup
    {
        BackupResult VerificarBackup(string ruta);
    }

    /// <summary>
    /// Datos del servidor SQL que usa la copia de seguridad.
    /// </summary>
    public interface IDatosServidorBackup
    {
        double ObtenerEspacioUsadoDatosMB();
        string ObtenerNombreEquipoServidor();
    }

    /// <summary>
    /// Lo que la copia previa a la actualización lee y hace en el servidor.
    /// </summary>
    public interface IInspectorBackup
    {
        IdentidadBase ObtenerIdentidad();
        LecturaEncabezado LeerEncabezado(string ruta);
        RespuestaSqlBackup ComprobarConjunto(string ruta, int posicion);
        BackupResult CrearBackupDeIntento(string ruta, string identificadorIntento);
        LecturaActividad LeerActividad();
    }

    /// <summary>
    /// Lecturas del servidor que decide la copia previa: tamaño, carpeta de copias y cuenta del servicio.
    /// </summary>
    public interface ILecturasCopiaPrevia
    {
        double LeerTamanoAsignadoMB();
        string LeerCarpetaDeCopias();
        string LeerCuentaServicioSql();
    }
}
