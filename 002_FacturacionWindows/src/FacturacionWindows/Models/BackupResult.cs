using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// The result of a backup or restore. Success and ResultadoIncierto are separate flags, so the
    /// caller can tell a proven failure from an unknown outcome.
    /// </summary>
    public class BackupResult
    {
        public bool Success { get; set; }
        /// <summary>Verdadero cuando no puede probarse que el backup queda exitoso o fallido, por
        /// ejemplo si se pierde la conexión mientras se copian los bytes. No debe enviarse un correo
        /// de error genérico hasta que la base de datos pueda inspeccionarse independientemente.</summary>
        public bool ResultadoIncierto { get; set; }
        /// <summary>Permite a una carga directa conocer si SQL Server informó un error real distinto
        /// del nonzero habitual que se emite al terminar un RESTORE DATABASE.</summary>
        public bool ErrorGrave { get; set; }
        public string Servidor { get; set; }
        public bool EnEsteEquipo { get; set; }
        public string Message { get; set; }
        public string BackupFilePath { get; set; }
        public Exception Exception { get; set; }
        public DateTime Timestamp { get; set; }

        public BackupResult()
        {
            // Uses local time, so the timestamp records when the result object was created, not
            // when the operation finished.
            Timestamp = DateTime.Now;
        }

        public static BackupResult CreateSuccess(string message, string filePath)
        {
            return new BackupResult
            {
                Success = true,
                Message = message,
                BackupFilePath = filePath
            };
        }

        /// <summary>
        /// Leaves ResultadoIncierto and ErrorGrave false. A caller must set them itself when the
        /// failure is not certain or is serious.
        /// </summary>
        public static BackupResult CreateFailure(string message, Exception ex = null)
        {
            return new BackupResult
            {
                Success = false,
                Message = message,
                Exception = ex
            };
        }
    }
}
