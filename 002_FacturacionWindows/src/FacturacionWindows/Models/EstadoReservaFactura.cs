using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Los estados del número reservado de una factura de venta.
    /// </summary>
    public static class EstadoReservaFactura
    {
        /// <summary>Se está transmitiendo.</summary>
        public const string EnVuelo = "R";

        /// <summary>En duda.</summary>
        public const string EnDuda = "D";

        /// <summary>Rechazado por la DIAN.</summary>
        public const string RechazoDefinitivo = "X";

        /// <summary>Facturado.</summary>
        public const string Consumido = "A";

        /// <summary>El número se liberó.</summary>
        public const string Liberado = "L";

        /// <summary>Número ocupado en la DIAN.</summary>
        public const string Ocupado = "O";

        /// <summary>Ya facturado en otro documento.</summary>
        public const string FacturadoPorOtraFila = "F";

        /// <summary>Pendiente de confirmar; el número no se reutiliza.</summary>
        public const string CopiaPendiente = "P";

        public static string Normalizar(string estado)
        {
            // Null or blank counts as EnVuelo, so a row without a state is treated as in flight
            // and not as free. Casing and spaces are ignored.
            return string.IsNullOrWhiteSpace(estado) ? EnVuelo : estado.Trim().ToUpperInvariant();
        }

        /// <summary>Estados en los que el número sigue sin resolver.</summary>
        public static bool TieneNumeroSinResolver(string estado)
        {
            // Only R, D and X count as unresolved. P (pending copy) is outside this set even
            // though its number must not be reused.
            string e = Normalizar(estado);
            return e == EnVuelo || e == EnDuda || e == RechazoDefinitivo;
        }

        public static string Describir(string estado)
        {
            switch (Normalizar(estado))
            {
                case EnVuelo:           return "en envío";
                case EnDuda:            return "en duda";
                case RechazoDefinitivo: return "rechazado por la DIAN";
                case Consumido:         return "facturado";
                case Liberado:          return "número liberado";
                case Ocupado:           return "número ocupado en la DIAN";
                case FacturadoPorOtraFila: return "ya facturado en otro documento";
                case CopiaPendiente:       return "pendiente de confirmar (no reutilizar)";
                // The raw value, not the normalized one, is echoed so the exact stored text shows
                // up.
                default:                return "estado desconocido (" + estado + ")";
            }
        }
    }
}
