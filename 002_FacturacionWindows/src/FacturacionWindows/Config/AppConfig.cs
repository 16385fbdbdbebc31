using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;

namespace FacturacionWindows.Infrastructure.Configuration
{
    /// <summary>
    /// Lectura de la configuración de la sesión: la cadena de conexión activa (la que fijó
    /// Datos.Conexion.InicializarConexion) y los datos de las copias de seguridad.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>
        /// Cadena de conexión de la sesión. Falla si aún no se eligió el servidor.
        /// </summary>
        public static string GetConnectionString()
        {
            string cadena = Datos.Conexion.ConnectionStringActivo;
            if (string.IsNullOrEmpty(cadena))
                throw new InvalidOperationException("La conexión a la base de datos no se ha inicializado.");
            return cadena;
        }

        public static string GetDatabaseName()
        {
            return new SqlConnectionStringBuilder(GetConnectionString()).InitialCatalog;
        }

        /// <summary>
        /// Segundos de espera de BACKUP/RESTORE (appSettings "BackupTimeoutSeconds", por omisión 600).
        /// </summary>
        public static int GetBackupTimeoutSeconds()
        {
            int segundos;
            return int.TryParse(ConfigurationManager.AppSettings["BackupTimeoutSeconds"], out segundos) && segundos >= 0 ? segundos : 600;
        }

        public static string GenerateBackupFileName()
        {
            return GetDatabaseName() + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".bak";
        }

        /// <summary>
        /// Carpeta de copias (appSettings "BackupPath"; si no está, Documentos\Bradavel\Backups).
        /// </summary>
        public static string GetDefaultBackupPath()
        {
            string ruta = ConfigurationManager.AppSettings["BackupPath"];
            return string.IsNullOrWhiteSpace(ruta)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Bradavel", "Backups")
                : ruta;
        }
    }
}
