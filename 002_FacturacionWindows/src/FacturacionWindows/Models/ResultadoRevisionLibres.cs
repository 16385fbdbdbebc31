/*
 * Gathers the outcomes of reviewing free numbers that are no longer valid, with a cancellation
 * flag, the query that stopped the review and an error text.
 */
using System.Collections.Generic;

namespace FacturacionWindows.Models
{
    public class ResultadoRevisionLibres
    {
        public List<RevisionLibreNoVigente> Resultados { get; set; } = new List<RevisionLibreNoVigente>();

        public bool Cancelado { get; set; }

        /// <summary>La consulta que cortó la revisión.</summary>
        public ResultadoLogs ConsultaQueCorto { get; set; }

        public string Error { get; set; }
    }
}
