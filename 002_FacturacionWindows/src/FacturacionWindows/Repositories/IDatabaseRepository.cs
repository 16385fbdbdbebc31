using FacturacionWindows.Models;

namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// Interface para repositorio de base de datos
    /// Abstracción de acceso a datos para facilitar testing y mantenimiento
    /// </summary>
    public interface IDatabaseRepository
    {
        /// <summary>
        /// Crea una Copia de Seguridad completa de la base de datos
        /// </summary>
        /// <param name="backupFilePath">Ruta completa donde se guardará el archivo .bak</param>
        /// <returns>Resultado de la operación con éxito/error y mensaje descriptivo</returns>
        /// <remarks>
        /// Utiliza comando T-SQL: BACKUP DATABASE [dbname] TO DISK = @path
        /// El archivo .bak se guarda directamente en el servidor SQL Server
        /// </remarks>
        BackupResult CreateBackup(string backupFilePath);
        
        /// <summary>
        /// Verifica la conexión con SQL Server
        /// </summary>
        /// <returns>true si la conexión es exitosa, false en caso contrario</returns>
        bool TestConnection();
        
        /// <summary>
        /// Obtiene el tamaño en MB de la base de datos
        /// </summary>
        /// <returns>Tamaño de la base de datos en MB, o -1 si hay error</returns>
        /// <remarks>
        /// Consulta sys.master_files para obtener el tamaño real ocupado en disco
        /// </remarks>
        double GetDatabaseSizeMB();
        
        /// <summary>
        /// Obtiene la ruta de Copias de Seguridad del servidor SQL
        /// </summary>
        /// <returns>Ruta donde SQL Server guarda las Copias de Seguridad, o null si hay error</returns>
        /// <remarks>
        /// Lee el registro de SQL Server para obtener BackupDirectory
        /// </remarks>
        string GetServerBackupPath();
        
        /// <summary>
        /// Obtiene la cuenta del servicio SQL Server
        /// </summary>
        /// <returns>Nombre de la cuenta del servicio, o null si hay error</returns>
        /// <remarks>
        /// Consulta sys.dm_server_services para obtener la cuenta
        /// Formato: "NT AUTHORITY\SYSTEM", "DOMINIO\Usuario", etc.
        /// </remarks>
        string ObtenerCuentaServicioSql();
    }
}
