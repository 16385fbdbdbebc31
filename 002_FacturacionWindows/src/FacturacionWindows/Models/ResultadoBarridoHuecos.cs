/*
 * Gathers the per-gap results of a sweep, whether it was cancelled, the log query that stopped it
 * and an error text.
 */
using System.Collections.Generic;

namespace FacturacionWindows.Models
{
    public class ResultadoBarridoHuecos
    {
        public List<ResultadoHueco> Resultados { get; set; } = new List<ResultadoHueco>();

        public bool Cancelado { get; set; }

        /// <summary>La consulta que cortó el barrido.</summary>
        public ResultadoLogs ConsultaQueCorto { get; set; }

        public string Error { get; set; }
    }
}
