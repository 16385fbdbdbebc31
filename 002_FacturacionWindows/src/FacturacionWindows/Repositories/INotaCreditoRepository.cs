/*
 * Declares the data-access contract for credit notes: deleting a rejected note tied to an invoice,
 * checking whether a rejected note exists, creating a refund given a maximum amount, reading an
 * invoice's remaining withholdings and its state for a credit note, and saving a manual credit
 * note.
 */
using System;
using System.Collections.Generic;
using FacturacionWindows.Models;

namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// Acceso a las notas crédito (lo implementa SqlServerNotaCreditoRepository).
    /// </summary>
    public interface INotaCreditoRepository
    {
        NotaCreditoRollbackResult EliminarNotaCreditoRechazada(int idNotaCredito, int idFactura);
        bool ExisteNotaCreditoRechazada(int idNotaCredito);
        ReembolsoNotaCreditoResult CrearReembolsoParaNotaCredito(int idNotaCredito, int idFactura, decimal montoMaximo, ReembolsoNotaCreditoCommand datos);
        RetencionesRemanentesFactura ConsultarRetencionesRemanentesFactura(int idFactura);
        EstadoFacturaParaNotaCredito ConsultarEstadoFacturaParaNotaCredito(int idFactura);
        NotaCreditoManualResult GuardarNotaCreditoManual(NotaCreditoManualCommand command);
    }
}
