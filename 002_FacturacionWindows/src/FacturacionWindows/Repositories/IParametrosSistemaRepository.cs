/*
 * Declares the data-access contract for system parameters: reading and saving the save-only
 * setting together with the user who changes it, reading and saving the software identifiers, and
 * a separate save for just the FE id and PIN.
 */
using System;
using System.Collections.Generic;
using FacturacionWindows.Models;

namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// Acceso a los parámetros del sistema (lo implementa SqlServerParametrosSistemaRepository).
    /// </summary>
    public interface IParametrosSistemaRepository
    {
        ConfiguracionSoloGuardar ConsultarSoloGuardar();
        bool GuardarSoloGuardar(bool permitir, int idUsuario);
        IdentificadoresSoftware ConsultarIdentificadoresSoftware();
        bool GuardarIdentificadoresSoftware(IdentificadoresSoftware identificadores);
        bool GuardarIdentificadoresFE(string idSoftwareFE, string pinSoftwareFE);
    }
}
