using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Resultado de una operación de rollback de nota crédito
    /// </summary>
    public class NotaCreditoRollbackResult
    {
        /// <summary>
        /// Indica si el rollback fue exitoso
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Mensaje descriptivo del resultado
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// ID de la nota crédito eliminada
        /// </summary>
        public int IdNotaCredito { get; set; }

        /// <summary>
        /// ID de la factura original
        /// </summary>
        public int IdFactura { get; set; }

        /// <summary>
        /// Número de la nota crédito eliminada
        /// </summary>
        public string NumeroNotaCredito { get; set; }

        /// <summary>
        /// Número de la factura original
        /// </summary>
        public string NumeroFactura { get; set; }

        /// <summary>
        /// Excepción si ocurrió algún error
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Timestamp de la operación
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Detalles de los registros eliminados
        /// </summary>
        public int RegistrosEliminados { get; set; }
        /// <summary>
        /// Details of any expense voucher removed together with the note. These values are only
        /// filled in by the caller after creation.
        /// </summary>
        public int CantidadComprobantesEgreso { get; set; }
        public string NumeroComprobanteEgreso { get; set; }
        public decimal TotalComprobanteEgreso { get; set; }
        /// <summary>
        /// Sets a fixed success message stating that the rejected note was deleted and the invoice
        /// is active again. Callers must only use it for that case.
        /// </summary>
        public static NotaCreditoRollbackResult CreateSuccess(int idNotaCredito, int idFactura, string numeroNc = null, string numeroFactura = null)
        {
            return new NotaCreditoRollbackResult
            {
                Success = true,
                Message = "Nota Crédito rechazada eliminada correctamente. La factura vuelve a estar activa.",
                IdNotaCredito = idNotaCredito,
                IdFactura = idFactura,
                NumeroNotaCredito = numeroNc,
                NumeroFactura = numeroFactura,
                Timestamp = DateTime.Now
            };
        }

        /// <summary>
        /// Unlike BackupResult, this sets Timestamp explicitly. Objects created without this method
        /// or CreateSuccess keep the DateTime default value.
        /// </summary>
        public static NotaCreditoRollbackResult CreateFailure(string message, Exception ex = null)
        {
            return new NotaCreditoRollbackResult
            {
                Success = false,
                Message = message,
                Exception = ex,
                Timestamp = DateTime.Now
            };
        }
    }
}
