/*
 * Wraps the outcome of a report operation: a success flag, a message, the data table, any
 * exception and a local timestamp, all set through the two factory methods.
 */
using System;
using System.Data;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Modelo para estandarizar resultados de operaciones de reporte.
    /// </summary>
    public class ReporteResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public DataTable Data { get; set; }
        public Exception Exception { get; set; }
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Zero when no table is attached.
        /// </summary>
        public int RowCount => Data?.Rows.Count ?? 0;

        /// <summary>
        /// With no message given, one is built from the row count: a table of 3 rows yields "Se
        /// encontraron 3 registros", and a null table counts as 0.
        /// </summary>
        public static ReporteResult CreateSuccess(DataTable data, string message = null) =>
            new ReporteResult
            {
                Success = true,
                Message = message ?? $"Se encontraron {data?.Rows.Count ?? 0} registros",
                Data = data,
                Timestamp = DateTime.Now
            };

        public static ReporteResult CreateFailure(string message, Exception ex = null) =>
            new ReporteResult
            {
                Success = false,
                Message = message,
                Exception = ex,
                Timestamp = DateTime.Now
            };
    }
}
