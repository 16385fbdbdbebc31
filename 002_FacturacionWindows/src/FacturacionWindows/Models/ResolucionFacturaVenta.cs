/*
 * Models a numbering resolution with its range, current counter, type and validity period. From
 * these it derives the expiry date, exhaustion, remaining numbers, days left and a type label. The
 * date-based properties compare against DateTime.Today each time they are read, so their values
 * change from day to day.
 */
using System;

namespace FacturacionWindows.Models
{
    public class ResolucionFacturaVenta
    {
        public int Id { get; set; }
        public int IdEmpresa { get; set; }

        // ID de la resolución en el sistema de la DIAN
        public int? ResolutionIdDian { get; set; }

        public int NumeroInicial { get; set; }
        public int NumeroFinal { get; set; }
        public int NumeroActual { get; set; }
        public string Prefijo { get; set; }
        public int? Orden { get; set; }
        public string Resolucion { get; set; }
        public bool Activo { get; set; }

        // Tipo de documento: 0=Manual, 4=POS Electrónico, 5=Cotización, 6=Contingencia, 7=Factura Electrónica,
        // 8=Borrador, 9=Nómina, 10=Nota Ajuste Nómina, 11=Doc. Soporte, 12=Nota Ajuste Doc. Soporte
        public int Tipo { get; set; }

        // Campos para calcular días restantes
        public DateTime? FechaExpedicion { get; set; }
        public int? DuracionMeses { get; set; }

        // Auditoría
        public int IdUsuarioInserto { get; set; }
        public DateTime FechaInserto { get; set; }
        public int IdUsuarioModifico { get; set; }
        public DateTime FechaModifico { get; set; }

        // Propiedades calculadas
        public DateTime? FechaVencimiento =>
            (FechaExpedicion.HasValue && DuracionMeses.HasValue)
                ? FechaExpedicion.Value.AddMonths(DuracionMeses.Value)
                : (DateTime?)null;

        /// <summary>
        /// Expired only when the expiry date is strictly before today, so a resolution that expires
        /// today still counts as valid.
        /// </summary>
        public bool EstaVencida =>
            FechaVencimiento.HasValue && FechaVencimiento.Value < DateTime.Today;

        public bool EstaAgotada => NumeroActual > NumeroFinal;

        /// <summary>
        /// Counts from NumeroActual to NumeroFinal inclusive: actual 95 and final 100 give 6. Past
        /// the end the count is clamped to 0, which matches EstaAgotada.
        /// </summary>
        public int Restantes => Math.Max(0, NumeroFinal - NumeroActual + 1);

        /// <summary>
        /// Both sides are dates at midnight, so the difference is a whole number of days; it turns
        /// negative once the resolution has expired.
        /// </summary>
        public int? DiasParaVencer =>
            FechaVencimiento.HasValue ? (int?)(FechaVencimiento.Value.Date - DateTime.Today).TotalDays : null;

        /// <summary>
        /// Días que faltan para el vencimiento, sin valores negativos.
        /// </summary>
        public int? DiasRestantes =>
            DiasParaVencer.HasValue ? (int?)Math.Max(0, DiasParaVencer.Value) : null;

        /// <summary>
        /// True when 30 or fewer days remain, so 30 days left counts and 31 does not; expired or
        /// exhausted resolutions are excluded.
        /// </summary>
        public bool EstaPorVencer =>
            !EstaVencida && !EstaAgotada && DiasParaVencer.HasValue && DiasParaVencer.Value <= 30;

        public bool EsSincronizableConDian =>
            Tipo == 4 || Tipo == 7 || Tipo == 11; // POS Electronico, Factura Electronica, Documento Soporte

        public string TipoDescripcion
        {
            get
            {
                // Unlisted codes fall back to "Tipo" followed by the number.
                switch (Tipo)
                {
                    case 0: return "Manual";
                    case 4: return "POS Electrónico";
                    case 5: return "Cotización";
                    case 6: return "Contingencia";
                    case 7: return "Factura Electrónica";
                    case 8: return "Borrador";
                    case 9: return "Nómina Electrónica";
                    case 10: return "Nota Ajuste Nómina";
                    case 11: return "Documento Soporte";
                    case 12: return "Nota Ajuste Doc. Soporte";
                    default: return $"Tipo {Tipo}";
                }
            }
        }
    }
}
