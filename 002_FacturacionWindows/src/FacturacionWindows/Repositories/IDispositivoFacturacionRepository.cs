/*
 * Declares the data-access contract for billing devices: listing them all, looking one up by id or
 * by machine name, checking whether a machine name exists, and inserting, updating and deleting a
 * device.
 */
using System;
using System.Collections.Generic;
using FacturacionWindows.Models;

namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// Acceso a los dispositivos de facturación (lo implementa SqlServerDispositivoFacturacionRepository).
    /// </summary>
    public interface IDispositivoFacturacionRepository
    {
        List<DispositivoFacturacion> ObtenerTodos();
        DispositivoFacturacion ObtenerPorId(int id);
        DispositivoFacturacion ObtenerPorNombreEquipo(string nombreEquipo);
        /// <summary>
        /// The optional excluirId lets a caller name one device id to leave out of the check;
        /// omitting it sends null.
        /// </summary>
        bool ExistePorNombreEquipo(string nombreEquipo, int? excluirId = null);
        int Insertar(DispositivoFacturacion dispositivo);
        bool Actualizar(DispositivoFacturacion dispositivo);
        bool Eliminar(int id);
    }
}
