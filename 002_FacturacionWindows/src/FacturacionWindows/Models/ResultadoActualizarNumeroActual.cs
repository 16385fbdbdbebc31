/*
 * Reports what updating a resolution's current number did: the numbers voided, revived, revived on
 * reopening an exhausted range, and left unconfirmed, plus the changed-row count, a success flag
 * and messages.
 */
using System.Collections.Generic;

namespace FacturacionWindows.Models
{
    public class ResultadoActualizarNumeroActual
    {
        /// <summary>
        /// Each list starts empty, so callers can iterate without a null check.
        /// </summary>
        public System.Collections.Generic.List<int> Anulados { get; set; } = new System.Collections.Generic.List<int>();
        public System.Collections.Generic.List<int> Revividos { get; set; } = new System.Collections.Generic.List<int>();
        public System.Collections.Generic.List<int> RevividosAlReabrirAgotada { get; set; } = new System.Collections.Generic.List<int>();
        public System.Collections.Generic.List<int> NoConfirmados { get; set; } = new System.Collections.Generic.List<int>();

        /// <summary>Filas que realmente cambió el UPDATE.</summary>
        public int Filas { get; set; }

        public bool Exito { get; set; }
        public string Mensaje { get; set; }
        public string DetalleTecnico { get; set; }
    }
}
