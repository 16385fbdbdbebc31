/*
 * Reads and writes system-wide settings through an IParametrosSistemaRepository, which the
 * parameterless constructor creates as the SQL Server implementation. The two Consultar methods
 * return the repository's answer directly and let its exceptions propagate. The three Guardar
 * methods instead catch every exception and turn both a false repository return and an exception
 * into an OperacionResultado with Exito false and a user-facing message. Callers of the Guardar
 * methods therefore only need to check Exito and show Mensaje.
 */
using System;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;

namespace FacturacionWindows.Services
{
    public class ParametrosSistemaService
    {
        /// <summary>
        /// Only the default constructor assigns it, so this service cannot be given another
        /// repository.
        /// </summary>
        private readonly IParametrosSistemaRepository _repository;

        public ParametrosSistemaService()
        {
            _repository = new SqlServerParametrosSistemaRepository();
        }

        /// <summary>
        /// There is no try/catch here, so a failed read reaches the caller as an exception.
        /// </summary>
        public ConfiguracionSoloGuardar ConsultarSoloGuardar()
        {
            return _repository.ConsultarSoloGuardar();
        }

        public OperacionResultado GuardarSoloGuardar(bool permitir)
        {
            try
            {
                // When VariablesGlobales has no user id, 0 is sent as the user id instead of
                // failing.
                int idUsuario = VariablesGlobales.IdUsuario ?? 0;
                bool exito = _repository.GuardarSoloGuardar(permitir, idUsuario);
                if (exito)
                {
                    // The success message reflects the new value; for example, permitir = false
                    // yields the deshabilitado text.
                    return new OperacionResultado
                    {
                        Exito   = true,
                        Mensaje = permitir
                            ? "El botón SOLO GUARDAR quedó habilitado."
                            : "El botón SOLO GUARDAR quedó deshabilitado."
                    };
                }
                return new OperacionResultado { Exito = false, Mensaje = "No se pudo guardar la configuración." };
            }
            catch (Exception ex)
            {
                return new OperacionResultado { Exito = false, Mensaje = "Error al guardar la configuración: " + ex.Message };
            }
        }

        public IdentificadoresSoftware ConsultarIdentificadoresSoftware()
        {
            return _repository.ConsultarIdentificadoresSoftware();
        }

        public OperacionResultado GuardarIdentificadoresSoftware(IdentificadoresSoftware identificadores)
        {
            try
            {
                // A null argument is answered with a failure result before the repository is
                // called.
                if (identificadores == null)
                {
                    return new OperacionResultado { Exito = false, Mensaje = "No hay identificadores de software para guardar." };
                }
                bool exito = _repository.GuardarIdentificadoresSoftware(identificadores);
                if (exito)
                {
                    return new OperacionResultado { Exito = true, Mensaje = "Los identificadores de software quedaron guardados." };
                }
                // A false return is reported with a message attributing it to a missing company
                // parameters row with IdEmpresa = 1.
                return new OperacionResultado
                {
                    Exito   = false,
                    Mensaje = "No se pudo guardar: no se encontró la fila de parámetros de la empresa (IdEmpresa = 1)."
                };
            }
            catch (Exception ex)
            {
                return new OperacionResultado { Exito = false, Mensaje = "Error al guardar los identificadores de software: " + ex.Message };
            }
        }

        public OperacionResultado GuardarIdentificadoresFE(string idSoftwareFE, string pinSoftwareFE)
        {
            try
            {
                // Unlike GuardarIdentificadoresSoftware, neither string is checked here; both go
                // to the repository as given.
                bool exito = _repository.GuardarIdentificadoresFE(idSoftwareFE, pinSoftwareFE);
                if (exito)
                {
                    return new OperacionResultado { Exito = true, Mensaje = "Los datos de facturación electrónica quedaron guardados." };
                }
                return new OperacionResultado
                {
                    Exito   = false,
                    Mensaje = "No se pudo guardar: no se encontró la fila de parámetros de la empresa (IdEmpresa = 1)."
                };
            }
            catch (Exception ex)
            {
                return new OperacionResultado { Exito = false, Mensaje = "Error al guardar los datos de facturación electrónica: " + ex.Message };
            }
        }
    }
}
