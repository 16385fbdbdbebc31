/*
 * Defines the one-letter states a free number can have and turns any of them into a Spanish
 * description for display.
 */
using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Estados de un número libre.
    /// </summary>
    public static class EstadoNumeroLibre
    {
        public const string Libre             = "L";
        public const string Usado             = "U";
        public const string OcupadoEnDian     = "O";
        public const string VetadoPorColision = "C";
        public const string Anulado           = "V";

        /// <summary>
        /// Inhabilitado: hueco de un año anterior, o rechazado por la DIAN en varias ventas.
        /// </summary>
        public const string Inhabilitado = "I";

        public static string Describir(string estado)
        {
            // The value is trimmed and uppercased before matching, so " l " still reads as libre.
            // Any unmatched value falls to the default, which echoes the raw input, so null shows
            // empty parentheses.
            switch ((estado ?? "").Trim().ToUpperInvariant())
            {
                case Libre:             return "libre";
                case Usado:             return "usado";
                case OcupadoEnDian:     return "ocupado en la DIAN";
                case VetadoPorColision: return "vetado por colisión del contador";
                case Anulado:           return "anulado (numeración vencida o contador movido)";
                case Inhabilitado:      return "inhabilitado (hueco de un año anterior, o rechazado por la DIAN en varias ventas)";
                default:                return "estado desconocido (" + estado + ")";
            }
        }
    }
}
