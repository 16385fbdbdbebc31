/*
 * Describes the outcome of comparing the local program version with the one stored in the
 * database, built only through four factory methods. Continuar, Registrar and Desactualizado all
 * report Success and differ in the AccionVersion they set and the versions they record. Error
 * reports failure but still sets Continuar as the action.
 */
using System;

namespace FacturacionWindows.Models
{
    public class VersionCheckResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public AccionVersion Accion { get; set; }
        public string VersionLocal { get; set; }
        public string VersionBD { get; set; }
        public Exception Exception { get; set; }

        /// <summary>
        /// The local and database versions match here, so the single argument fills both fields.
        /// </summary>
        public static VersionCheckResult Continuar(string version)
        {
            return new VersionCheckResult 
            { 
                Success = true, 
                Accion = AccionVersion.Continuar,
                VersionLocal = version,
                VersionBD = version,
                Message = "Versión actual"
            };
        }

        public static VersionCheckResult Registrar(string versionLocal, string versionBD)
        {
            return new VersionCheckResult 
            { 
                Success = true, 
                Accion = AccionVersion.RegistrarVersion,
                VersionLocal = versionLocal,
                VersionBD = versionBD,
                Message = "Primera instalación de esta versión"
            };
        }

        /// <summary>
        /// The message embeds versionBD, so a versionBD of "3.59.8" ends the text with "actualizó a
        /// 3.59.8".
        /// </summary>
        public static VersionCheckResult Desactualizado(string versionLocal, string versionBD)
        {
            return new VersionCheckResult 
            { 
                Success = true, 
                Accion = AccionVersion.ForzarActualizacion,
                VersionLocal = versionLocal,
                VersionBD = versionBD,
                Message = $"Versión desactualizada. Otro equipo ya actualizó a {versionBD}"
            };
        }

        /// <summary>
        /// VersionLocal and VersionBD stay null on this path, so readers cannot assume they are
        /// set; ex defaults to null.
        /// </summary>
        public static VersionCheckResult Error(string mensaje, Exception ex = null)
        {
            return new VersionCheckResult
            {
                Success = false,
                Accion = AccionVersion.Continuar,
                Message = mensaje,
                Exception = ex
            };
        }

        public enum AccionVersion
        {
            Continuar,
            RegistrarVersion,
            ForzarActualizacion
        }
    }
}
