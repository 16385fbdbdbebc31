/*
 * Manages billing-device records through a repository, which the constructor always creates as the
 * SQL Server implementation, so every query and write goes to that store. The current machine is
 * identified by Environment.MachineName and looked up as a device's equipment name, and the
 * authorization and scale checks both come from that one lookup. Guardar checks the required
 * fields, the uniqueness of the equipment name and the COM port rule, then stamps the audit fields
 * and inserts or updates depending on the Id. Guardar and Eliminar turn every outcome, including
 * exceptions, into an OperacionResultado instead of throwing.
 */
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;
using System;
using System.Collections.Generic;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Servicio para gestionar dispositivos de facturación y sus configuraciones
    /// </summary>
    public class DispositivoFacturacionService
    {
        private readonly IDispositivoFacturacionRepository _repository;

        public DispositivoFacturacionService()
        {
            // The repository is built here, not received from outside, so every instance of the
            // service uses the SQL Server implementation.
            _repository = new SqlServerDispositivoFacturacionRepository();
        }

        #region Consultas

        /// <summary>
        /// Obtiene todos los dispositivos registrados
        /// </summary>
        public List<DispositivoFacturacion> ObtenerTodos()
        {
            return _repository.ObtenerTodos();
        }

        /// <summary>
        /// Obtiene un dispositivo por su ID
        /// </summary>
        public DispositivoFacturacion ObtenerPorId(int id)
        {
            return _repository.ObtenerPorId(id);
        }

        /// <summary>
        /// Obtiene el dispositivo del equipo actual (si existe)
        /// </summary>
        public DispositivoFacturacion ObtenerDispositivoActual()
        {
            // The repository decides how the name is matched, for example by letter case or
            // trimming. A null result means no device is registered for this machine, and
            // EsDispositivoAutorizado and TieneBalanzaActiva read it that way.
            string nombreEquipo = Environment.MachineName;
            return _repository.ObtenerPorNombreEquipo(nombreEquipo);
        }

        /// <summary>
        /// Verifica si el equipo actual está autorizado como dispositivo de facturación
        /// </summary>
        public bool EsDispositivoAutorizado()
        {
            // Authorization means only that a record exists for this machine name. No other field
            // of the device is checked.
            return ObtenerDispositivoActual() != null;
        }

        /// <summary>
        /// Verifica si el dispositivo actual tiene la balanza activada
        /// </summary>
        public bool TieneBalanzaActiva()
        {
            // Each call runs a new repository lookup, so a change saved from another screen shows
            // up on the next call.
            var dispositivo = ObtenerDispositivoActual();
            // The scale counts as active only when the flag is set and a COM port is also filled
            // in, which is the same pairing Guardar requires before saving.
            return dispositivo != null && dispositivo.BalanzaActiva && !string.IsNullOrWhiteSpace(dispositivo.PuertoComBalanza);
        }

        #endregion

        #region Operaciones CRUD

        /// <summary>
        /// Guarda o actualiza un dispositivo
        /// </summary>
        public OperacionResultado Guardar(DispositivoFacturacion dispositivo)
        {
            try
            {
                // Validaciones
                if (string.IsNullOrWhiteSpace(dispositivo.NombreLogico))
                {
                    return new OperacionResultado
                    {
                        Exito = false,
                        Mensaje = "El nombre lógico del dispositivo es requerido."
                    };
                }

                // Serial holds the equipment name that ObtenerDispositivoActual and Eliminar
                // compare with Environment.MachineName.
                if (string.IsNullOrWhiteSpace(dispositivo.Serial))
                {
                    return new OperacionResultado
                    {
                        Exito = false,
                        Mensaje = "El nombre del equipo (Serial) es requerido."
                    };
                }

                // Verificar que no exista otro dispositivo con el mismo nombre de equipo
                int? excluirId = dispositivo.Id > 0 ? dispositivo.Id : (int?)null;
                // When an existing device is updated (Id > 0), its own Id is excluded, so saving
                // it unchanged does not collide with itself. Otherwise null is passed and every
                // stored device counts.
                bool existe = _repository.ExistePorNombreEquipo(dispositivo.Serial, excluirId);
                
                if (existe)
                {
                    return new OperacionResultado
                    {
                        Exito = false,
                        Mensaje = $"Ya existe un dispositivo registrado con el nombre de equipo '{dispositivo.Serial}'."
                    };
                }

                // Validar puerto COM si balanza está activa
                if (dispositivo.BalanzaActiva && string.IsNullOrWhiteSpace(dispositivo.PuertoComBalanza))
                {
                    return new OperacionResultado
                    {
                        Exito = false,
                        Mensaje = "Para activar la balanza debe seleccionar un puerto COM."
                    };
                }

                // With no logged-in user, IdUsuario has no value and GetValueOrDefault stamps 0 as
                // the user id.
                int usuarioId = VariablesGlobales.IdUsuario.GetValueOrDefault();
                // One timestamp is taken and reused, so a new record's insert and modify times are
                // identical.
                DateTime ahora = DateTime.Now;
                dispositivo.IdUsuarioModifico = usuarioId;
                dispositivo.FechaModifico = ahora;

                // An Id of 0 marks a new record. Any other Id is sent to Actualizar.
                if (dispositivo.Id == 0)
                {
                    // Nuevo registro
                    dispositivo.IdUsuarioInserto = usuarioId;
                    dispositivo.FechaInserto = ahora;
                    
                    // The insert returns the generated key. Only a value above 0 counts as
                    // success.
                    int idGenerado = _repository.Insertar(dispositivo);
                    
                    if (idGenerado > 0)
                    {
                        // The new key is written back onto the object the caller passed in, so the
                        // caller can use it right away without reloading.
                        dispositivo.Id = idGenerado;
                        return new OperacionResultado
                        {
                            Exito = true,
                            Mensaje = $"Dispositivo '{dispositivo.NombreLogico}' registrado correctamente."
                        };
                    }
                    else
                    {
                        return new OperacionResultado
                        {
                            Exito = false,
                            Mensaje = "No se pudo registrar el dispositivo."
                        };
                    }
                }
                else
                {
                    // Actualización
                    bool actualizado = _repository.Actualizar(dispositivo);
                    
                    if (actualizado)
                    {
                        return new OperacionResultado
                        {
                            Exito = true,
                            Mensaje = $"Dispositivo '{dispositivo.NombreLogico}' actualizado correctamente."
                        };
                    }
                    else
                    {
                        return new OperacionResultado
                        {
                            Exito = false,
                            Mensaje = "No se pudo actualizar el dispositivo."
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception's message goes into Mensaje for display and nothing is rethrown,
                // so callers must check Exito.
                return new OperacionResultado
                {
                    Exito = false,
                    Mensaje = $"Error al guardar el dispositivo: {ex.Message}"
                };
            }
        }

        /// <summary>
        /// Elimina un dispositivo
        /// </summary>
        public OperacionResultado Eliminar(int id)
        {
            try
            {
                // The record is loaded first, to report a missing Id and to get the Serial and
                // NombreLogico used in the next check and in the success message.
                var dispositivo = _repository.ObtenerPorId(id);
                
                if (dispositivo == null)
                {
                    return new OperacionResultado
                    {
                        Exito = false,
                        Mensaje = "No se encontró el dispositivo especificado."
                    };
                }

                // Verificar que no sea el dispositivo actual
                string nombreEquipo = Environment.MachineName;
                // The comparison ignores letter case, so a Serial that differs from the machine
                // name only in case still blocks deleting the device this program is running on.
                if (string.Equals(dispositivo.Serial, nombreEquipo, StringComparison.OrdinalIgnoreCase))
                {
                    return new OperacionResultado
                    {
                        Exito = false,
                        Mensaje = "No se puede eliminar el dispositivo del equipo actual. Está conectado desde este equipo."
                    };
                }

                bool eliminado = _repository.Eliminar(id);
                
                if (eliminado)
                {
                    return new OperacionResultado
                    {
                        Exito = true,
                        Mensaje = $"Dispositivo '{dispositivo.NombreLogico}' ({dispositivo.Serial}) eliminado correctamente."
                    };
                }
                else
                {
                    return new OperacionResultado
                    {
                        Exito = false,
                        Mensaje = "No se pudo eliminar el dispositivo."
                    };
                }
            }
            catch (Exception ex)
            {
                return new OperacionResultado
                {
                    Exito = false,
                    Mensaje = $"Error al eliminar el dispositivo: {ex.Message}"
                };
            }
        }

        #endregion
    }
} // namespace FacturacionWindows.Services
