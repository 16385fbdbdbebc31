using System;
using System.Collections.Generic;

namespace FacturacionWindows.Models
{
    /// <summary>La lista de huecos y la cota hasta la que se leyó.</summary>
    public class CandidatosHuecos
    {
        public List<CandidatoHueco> Candidatos { get; set; }
        /// <summary>
        /// Upper Id bound of the reading, so the next scan can resume from there.
        /// </summary>
        public int IdFacturaLeidaHasta { get; set; }
        public DateTime AhoraServidor { get; set; }

        /// <summary>
        /// La lista traía más candidatos que los que se procesan.
        /// </summary>
        public bool Recortado { get; set; }
    }
}
