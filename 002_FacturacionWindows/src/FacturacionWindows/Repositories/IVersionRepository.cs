using System;
using System.Collections.Generic;
using FacturacionWindows.Models;

namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// Acceso a la versión registrada del programa (lo implementa SqlServerVersionRepository).
    /// </summary>
    public interface IVersionRepository
    {
        string ObtenerUltimaVersion();
        bool RegistrarNuevaVersion(string version);
    }
}
