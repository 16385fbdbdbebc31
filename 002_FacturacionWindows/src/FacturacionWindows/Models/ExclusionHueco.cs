using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Un número que se excluye de la búsqueda de huecos, con su fuente.
    ///   M = marca.
    ///   R = reservado.
    ///   J = inferido del JSON.
    ///   L = número libre.
    /// </summary>
    public class ExclusionHueco
    {
        /// <summary>
        /// Single-letter codes stored in Fuente; they must match the meanings listed in the
        /// summary.
        /// </summary>
        public const string FuenteMarca    = "M";
        public const string FuenteReservado = "R";
        public const string FuenteJson     = "J";
        public const string FuenteLibres   = "L";

        public string Fuente { get; set; }
        public int? Numero { get; set; }

        /// <summary>
        /// Kept for the J source, where Numero is inferred from the start of this JSON.
        /// </summary>
        public string InicioJson { get; set; }

        public int? IdMaximo { get; set; }

        public DateTime? AhoraServidor { get; set; }
    }
}
