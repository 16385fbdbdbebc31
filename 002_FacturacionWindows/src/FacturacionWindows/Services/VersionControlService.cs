using System;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Servicio que gestiona el control de versiones del sistema
    /// Verifica que no haya conflictos de versión en red
    /// </summary>
    public class VersionControlService
    {
        private readonly IVersionRepository _repository;

        /// <summary>
        /// Constructor por defecto, usa el repositorio de SQL Server
        /// </summary>
        public VersionControlService()
        {
            _repository = new SqlServerVersionRepository();
        }

        /// <summary>
        /// Constructor para inyectar un repositorio (testabilidad)
        /// </summary>
        public VersionControlService(IVersionRepository repository)
        {
            // A null repository is rejected at construction, so VerificarVersion never hits a null
            // reference here.
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// Verifica la versión del sistema contra la base de datos
        /// </summary>
        /// <param name="versionEjecutable">Versión del ejecutable actual</param>
        /// <returns>Resultado con acción a ejecutar</returns>
        public VersionCheckResult VerificarVersion(string versionEjecutable)
        {
            try
            {
                // Validar entrada
                if (string.IsNullOrWhiteSpace(versionEjecutable))
                {
                    // A blank local version is reported as an error, not as outdated, so the timer
                    // leaves it alone.
                    return VersionCheckResult.Error("No se pudo obtener la versión del ejecutable", null);
                }

                // Obtener última versión de la BD
                string versionBD = _repository.ObtenerUltimaVersion();

                // CASO 1: No existe versión en la BD → Primera ejecución
                if (string.IsNullOrWhiteSpace(versionBD))
                {
                    // An empty version table means nothing to compare against, so this
                    // executable's version is proposed for registration.
                    return VersionCheckResult.Registrar(versionEjecutable, null);
                }

                // CASO 2: Comparar versiones
                int comparacion = CompararVersiones(versionEjecutable, versionBD);

                // Versión más antigua en BD → Registrar nueva versión
                if (comparacion > 0)
                {
                    // A newer executable asks for registration; only an older one returns
                    // Desactualizado.
                    return VersionCheckResult.Registrar(versionEjecutable, versionBD);
                }

                // Versión más nueva en BD → Ejecutable desactualizado
                if (comparacion < 0)
                {
                    return VersionCheckResult.Desactualizado(versionEjecutable, versionBD);
                }

                // Versiones iguales → Continuar normalmente
                return VersionCheckResult.Continuar(versionEjecutable);
            }
            catch (Exception ex)
            {
                return VersionCheckResult.Error("Error al verificar versión en la base de datos", ex);
            }
        }

        /// <summary>
        /// Registra una nueva versión en la base de datos
        /// </summary>
        public bool RegistrarVersion(string version)
        {
            try
            {
                return _repository.RegistrarNuevaVersion(version);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Compara dos versiones en formato X.Y.Z
        /// </summary>
        /// <returns>
        /// 1 si versionA es más nueva
        /// 0 si son iguales
        /// -1 si versionB es más nueva
        /// </returns>
        private int CompararVersiones(string versionA, string versionB)
        {
            // Blank versions sort below any real version.
            if (string.IsNullOrWhiteSpace(versionA) && string.IsNullOrWhiteSpace(versionB))
                return 0;

            if (string.IsNullOrWhiteSpace(versionA))
                return -1;

            if (string.IsNullOrWhiteSpace(versionB))
                return 1;

            var partsA = versionA.Split('.');
            var partsB = versionB.Split('.');

            int maxParts = Math.Max(partsA.Length, partsB.Length);

            // Missing parts count as 0, so "1.2" equals "1.2.0". Non-numeric parts also parse as
            // 0: "1.2.a" equals "1.2.0".
            for (int i = 0; i < maxParts; i++)
            {
                int numA = 0, numB = 0;

                if (i < partsA.Length)
                    int.TryParse(partsA[i], out numA);

                if (i < partsB.Length)
                    int.TryParse(partsB[i], out numB);

                // The comparison is numeric, so "1.10" is newer than "1.9", even though it is not
                // by string order.
                if (numA > numB) return 1;
                if (numA < numB) return -1;
            }

            return 0;
        }
    }
}
