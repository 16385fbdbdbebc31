using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Un borrador reservado que la revisión por logs debe decidir.
    /// </summary>
    public class CandidatoRevisionBorrador
    {
        // Prioridades de decisión.
        public const int PRIORIDAD_REPESCA = 2;
        /// <summary>
        /// Priorities are compared exactly, so a candidate whose value is not one of these
        /// constants makes all three Es* flags false.
        /// </summary>
        public const int PRIORIDAD_ANTERIOR_A_M025 = 4;
        public const int PRIORIDAD_EN_VALIDACION = 6;
        public int Id { get; set; }
        public string Numero { get; set; }
        public int IdResolucion { get; set; }
        public string Prefijo { get; set; }

        /// <summary>
        /// Raw JSON text; only its leading "number" field is read, through InicioConNumero.
        /// </summary>
        public string InicioJson { get; set; }

        public int? NumeroReservado { get; set; }
        public int? NumeroRepesca { get; set; }
        public string EstadoNumeroReservado { get; set; }
        public bool Anulado { get; set; }
        public DateTime FechaInserto { get; set; }
        public int Prioridad { get; set; }

        public bool EsRepesca => Prioridad == PRIORIDAD_REPESCA;
        public bool EsAnteriorAM025 => Prioridad == PRIORIDAD_ANTERIOR_A_M025;
        public bool EsEnValidacion => Prioridad == PRIORIDAD_EN_VALIDACION;

        /// <summary>El número a consultar: el reservado, el de repesca o el del inicio del JSON, en ese orden.</summary>
        public int? NumeroAConsultar
        {
            get
            {
                if (NumeroReservado.HasValue) return NumeroReservado;
                if (NumeroRepesca.HasValue)   return NumeroRepesca;

                // A null InicioJson is matched as an empty string, so it gives null instead of
                // throwing.
                Match m = InicioConNumero.Match(InicioJson ?? "");
                // The regex allows at most nine digits, so int.TryParse cannot overflow; zero is
                // rejected as well. For example {"number":123,... gives 123.
                if (m.Success &&
                    int.TryParse(m.Groups[1].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int numero) &&
                    numero > 0)
                {
                    return numero;
                }

                return null;
            }
        }

        /// <summary>Toma el número con el que empieza el JSON.</summary>
        internal static readonly Regex InicioConNumero = new Regex(
            @"^\{""number"":(\d{1,9}),",
            RegexOptions.CultureInvariant
        );
    }
}
