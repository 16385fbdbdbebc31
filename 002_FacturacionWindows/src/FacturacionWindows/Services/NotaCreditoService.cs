/*
 * Sits between callers and an INotaCreditoRepository for credit notes tied to invoices. Most
 * public methods check their ids or command and then hand the call to the repository. The
 * manual-note preview paths instead run CalculadoraNotaCreditoManual.Calcular on the invoice
 * state, with PrepararNotaCreditoManual loading that state first. Failures surface in two ways:
 * EliminarNotaCreditoRechazada turns bad input and exceptions into a failure result, while the
 * other methods throw on bad arguments and let repository exceptions propagate.
 */
using System;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;

namespace FacturacionWindows.Services
{
    public class NotaCreditoService
    {
        /// <summary>
        /// Set once in a constructor and never replaced, so each instance talks to one repository
        /// for its whole lifetime.
        /// </summary>
        private readonly INotaCreditoRepository _repository;

        /// <summary>
        /// The parameterless path wires the SQL Server repository directly; use the other
        /// constructor to supply a different implementation.
        /// </summary>
        public NotaCreditoService()
        {
            _repository = new SqlServerNotaCreditoRepository();
        }

        public NotaCreditoService(INotaCreditoRepository repository)
        {
            // A null repository is rejected at construction, so later calls never meet a null
            // field.
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public NotaCreditoRollbackResult EliminarNotaCreditoRechazada(
            int    idNotaCredito,
            int    idFactura)
        {
            // Bad ids come back as a failure result with a null exception rather than as a throw,
            // so callers of this method only need to inspect the result; 0 and negatives are both
            // rejected.
            if (idNotaCredito <= 0)
                return NotaCreditoRollbackResult.CreateFailure("El Id de la Nota Crédito debe ser mayor a cero.", null);
            if (idFactura <= 0)
                return NotaCreditoRollbackResult.CreateFailure("El Id de la Factura debe ser mayor a cero.", null);

            // Any exception from the repository is caught and passed to CreateFailure together
            // with its message prefixed as an unexpected service error.
            try
            {
                return _repository.EliminarNotaCreditoRechazada(idNotaCredito, idFactura);
            }
            catch (Exception ex)
            {
                return NotaCreditoRollbackResult.CreateFailure($"Error inesperado en el servicio: {ex.Message}", ex);
            }
        }

        public bool ExisteNotaCreditoRechazada(int idNotaCredito)
        {
            // Unlike the rollback method, this one throws on a non-positive id instead of
            // returning a result.
            if (idNotaCredito <= 0)
                throw new ArgumentOutOfRangeException(nameof(idNotaCredito), "El Id de la Nota Crédito debe ser mayor a cero.");
            return _repository.ExisteNotaCreditoRechazada(idNotaCredito);
        }

        public ReembolsoNotaCreditoResult CrearReembolsoParaNotaCredito(
            int idNotaCredito,
            int idFactura,
            decimal montoMaximo,
            ReembolsoNotaCreditoCommand datos)
        {
            // All three preconditions throw before the repository is touched; montoMaximo is not
            // range-checked here and goes to the repository as given.
            if (idNotaCredito <= 0)
                throw new ArgumentOutOfRangeException(nameof(idNotaCredito), "El Id de la Nota Crédito debe ser mayor a cero.");
            if (idFactura <= 0)
                throw new ArgumentOutOfRangeException(nameof(idFactura), "El Id de la Factura debe ser mayor a cero.");
            if (datos == null)
                throw new ArgumentNullException(nameof(datos), "Faltan los datos del comprobante de egreso del reembolso.");

            return _repository.CrearReembolsoParaNotaCredito(idNotaCredito, idFactura, montoMaximo, datos);
        }

        public RetencionesRemanentesFactura ConsultarRetencionesRemanentesFactura(int idFactura)
        {
            if (idFactura <= 0)
                throw new ArgumentOutOfRangeException(nameof(idFactura), "El Id de la Factura debe ser mayor a cero.");

            return _repository.ConsultarRetencionesRemanentesFactura(idFactura);
        }

        public EstadoFacturaParaNotaCredito ConsultarEstadoFacturaParaNotaCredito(int idFactura)
        {
            if (idFactura <= 0)
                throw new ArgumentOutOfRangeException(nameof(idFactura), "El Id de la Factura debe ser mayor a cero.");
            return _repository.ConsultarEstadoFacturaParaNotaCredito(idFactura);
        }

        /// <summary>
        /// Obtiene la factura de la BD y calcula la nota crédito a partir de esos datos.
        /// </summary>
        public CalculoNotaCreditoManual PrepararNotaCreditoManual(NotaCreditoManualCommand command)
        {
            // Both checks run before the database read, so an invalid command never costs a query.
            if (command == null)
                throw new ArgumentNullException(nameof(command));
            if (command.IdFactura <= 0)
                throw new ArgumentOutOfRangeException(nameof(command), "El Id de la Factura debe ser mayor a cero.");

            // The invoice state is read fresh on each call; when it is already at hand,
            // PreverNotaCreditoManual computes the result from it without this read.
            EstadoFacturaParaNotaCredito factura = _repository.ConsultarEstadoFacturaParaNotaCredito(command.IdFactura);
            return CalculadoraNotaCreditoManual.Calcular(factura, command);
        }

        /// <summary>
        /// Calcula la nota crédito usando un estado de factura ya consultado (no consulta
        /// de nuevo).
        /// </summary>
        public CalculoNotaCreditoManual PreverNotaCreditoManual(
            EstadoFacturaParaNotaCredito  factura,
            NotaCreditoManualCommand command)
        {
            // No null or Id checks happen here, unlike PrepararNotaCreditoManual; both arguments
            // go straight to the calculator.
            return CalculadoraNotaCreditoManual.Calcular(factura, command);
        }

        public NotaCreditoManualResult GuardarNotaCreditoManual(NotaCreditoManualCommand command)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));
            if (command.IdFactura <= 0)
                throw new ArgumentOutOfRangeException(nameof(command), "El Id de la Factura debe ser mayor a cero.");
            // Saving also requires at least one line, a rule the preparation methods do not check;
            // a null Lineas list is rejected the same way as an empty one.
            if (command.Lineas == null || command.Lineas.Count == 0)
                throw new ArgumentException("La nota crédito debe tener al menos una línea.", nameof(command));

            return _repository.GuardarNotaCreditoManual(command);
        }
    }
}
