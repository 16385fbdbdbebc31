/*
 * Holds one numbering gap of a resolution together with the numbers, Ids and creation dates of the
 * rows just below and above it. From these it derives the document text, a year check, a
 * log-window check and a readable description of both neighbours.
 */
using System;
using System.Globalization;

namespace FacturacionWindows.Models
{
    /// <summary>Un hueco en la numeración de una resolución, con sus vecinos.</summary>
    public class CandidatoHueco
    {
        public int IdResolucion { get; set; }
        public string Prefijo { get; set; }
        public int Numero { get; set; }
        public int NumeroInferior { get; set; }
        public int? IdInferior { get; set; }
        public DateTime? FechaInferior { get; set; }
        public int NumeroSuperior { get; set; }
        public int? IdSuperior { get; set; }
        public DateTime? FechaSuperior { get; set; }

        public bool EsDelAnioEnCurso { get; set; }

        public string Documento { get { return Prefijo + Numero.ToString(CultureInfo.InvariantCulture); } }

        public bool EsDelAnio(int anio)
        {
            // Both neighbour dates must be present and fall in the given year; a missing date on
            // either side makes the result false.
            return FechaInferior.HasValue && FechaSuperior.HasValue
                && FechaInferior.Value.Year == anio && FechaSuperior.Value.Year == anio;
        }

        /// <summary>
        /// With no upper neighbour date the gap is never inside the window; otherwise
        /// ReglasConfirmacionNumero decides.
        /// </summary>
        public bool DentroDeLaVentanaDeLogs(DateTime ahoraServidor)
        {
            // La ventana se mide desde la creación del vecino superior.
            return FechaSuperior.HasValue && Utilidades.ReglasConfirmacionNumero.DentroDeLaVentanaDeLogs(FechaSuperior.Value, ahoraServidor);
        }

        public string DescribirVecinos()
        {
            return "hueco sin fila entre " + DescribirVecino(NumeroInferior, IdInferior, FechaInferior)
                + " y " + DescribirVecino(NumeroSuperior, IdSuperior, FechaSuperior);
        }

        private string DescribirVecino(int numero, int? id, DateTime? fecha)
        {
            // For example, prefix "FE", number 120, no Id and no date gives "FE120 (Id ?, sin
            // fecha)".
            return Prefijo + numero.ToString(CultureInfo.InvariantCulture)
                + " (Id " + (id.HasValue ? id.Value.ToString(CultureInfo.InvariantCulture) : "?")
                + ", " + (fecha.HasValue ? fecha.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : "sin fecha")
                + ")";
        }
    }
}
