using Newtonsoft.Json;
using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Modelo de Resolución DIAN obtenido de la API de Soenac
    /// </summary>
    public class SoenacResolution
    {
        /// <summary>
        /// ID único de la resolución en Soenac
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Tipo de documento Soenac: 1=FE Factura, 12=Doc. Soporte
        /// </summary>
        [JsonProperty("type_document_id")]
        public int TypeDocumentId { get; set; }

        /// <summary>
        /// Prefijo de la resolución (ej: "FCR", "FVA", "SETT")
        /// </summary>
        [JsonProperty("prefix")]
        public string Prefix { get; set; }

        /// <summary>
        /// Número de resolución DIAN
        /// </summary>
        [JsonProperty("resolution")]
        public string Resolution { get; set; }

        /// <summary>
        /// Fecha de expedición de la resolución (formato: "2024-06-10")
        /// </summary>
        [JsonProperty("resolution_date")]
        public string ResolutionDate { get; set; }

        [JsonProperty("technical_key")]
        public string TechnicalKey { get; set; }

        /// <summary>
        /// Número inicial del rango de numeración (ej: 1, 100000, etc.)
        /// </summary>
        [JsonProperty("from")]
        public long From { get; set; }

        /// <summary>
        /// Número final del rango de numeración (ej: 2000000)
        /// </summary>
        [JsonProperty("to")]
        public long To { get; set; }

        /// <summary>
        /// Fecha inicio de vigencia (formato: "2024-06-10")
        /// </summary>
        [JsonProperty("date_from")]
        public string DateFrom { get; set; }

        /// <summary>
        /// Fecha fin de vigencia (formato: "2026-06-10")
        /// </summary>
        [JsonProperty("date_to")]
        public string DateTo { get; set; }

        [JsonProperty("deleted_at")]
        public string DeletedAt { get; set; }

        [JsonProperty("created_at")]
        public string CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public string UpdatedAt { get; set; }

        /// <summary>
        /// Último número consumido de esta resolución
        /// </summary>
        [JsonProperty("number")]
        public long Number { get; set; }

        /// <summary>
        /// Próximo consecutivo disponible
        /// </summary>
        [JsonProperty("next_consecutive")]
        public string NextConsecutive { get; set; }

        /// <summary>
        /// Indica si es un tipo de documento soportado (Factura o Doc. Soporte)
        /// </summary>
        public bool EsTipoSoportado => TypeDocumentId == 1 || TypeDocumentId == 12;

        /// <summary>
        /// Tipo numeración de BRADAVEL (11=DS, 7=FE)
        /// </summary>
        public int TipoBradavel
        {
            get
            {
                switch (TypeDocumentId)
                {
                    case 1: return 7;   // FE - Factura Electrónica
                    case 12: return 11; // DS - Documento Soporte
                }
                // -1 marks an unsupported type and must be checked before being used as a
                // numbering type.
                return -1;
            }
        }

        /// <summary>
        /// Descripción legible del tipo de documento
        /// </summary>
        public string TipoDescripcion
        {
            get
            {
                switch (TypeDocumentId)
                {
                    case 1: return "Factura Electrónica";
                    case 12: return "Documento Soporte";
                }
                // Unknown types still get a readable label such as "Tipo 5" instead of failing.
                return $"Tipo {TypeDocumentId}";
            }
        }

        /// <summary>
        /// Fecha de expedición parseada
        /// </summary>
        public DateTime? FechaExpedicion
        {
            get
            {
                // "0001-01-01" is the default date value, so it is treated as missing and not
                // shown as a real issue date.
                if (string.IsNullOrEmpty(ResolutionDate) || ResolutionDate == "0001-01-01")
                    return null;
                
                // TryParse uses the current culture; an unreadable date gives null, shown as
                // "N/A".
                if (DateTime.TryParse(ResolutionDate, out var fecha))
                    return fecha;
                
                return null;
            }
        }

        /// <summary>
        /// Fecha de vencimiento parseada
        /// </summary>
        public DateTime? FechaVencimiento
        {
            get
            {
                // Unlike FechaExpedicion, "0001-01-01" is not filtered here and will parse as a
                // real date.
                if (string.IsNullOrEmpty(DateTo))
                    return null;
                
                if (DateTime.TryParse(DateTo, out var fecha))
                    return fecha;
                
                return null;
            }
        }

        /// <summary>
        /// Meses de vigencia calculados
        /// </summary>
        public int VigenciaMeses
        {
            get
            {
                if (string.IsNullOrEmpty(DateFrom) || string.IsNullOrEmpty(DateTo))
                    return 0;
                
                if (DateTime.TryParse(DateFrom, out var inicio) && 
                    DateTime.TryParse(DateTo, out var fin))
                {
                    // Only calendar months are counted and days are ignored: 2024-06-10 to
                    // 2026-06-10 gives 24, and Jan 31 to Feb 1 gives 1.
                    var meses = ((fin.Year - inicio.Year) * 12) + (fin.Month - inicio.Month);
                    // An end date before the start is clamped to 0 instead of a negative count.
                    return Math.Max(0, meses);
                }
                
                return 0;
            }
        }

        /// <summary>
        /// Genera el texto de Resolución para facturas
        /// </summary>
        public string GenerarTextoFactura(bool esAutorizacion)
        {
            var tipoTexto = esAutorizacion ? "Autorización" : "Habilitación";
            var fechaRes = FechaExpedicion?.ToString("yyyy-MM-dd") ?? "N/A";
            var fechaVence = FechaVencimiento?.ToString("yyyy-MM-dd") ?? "N/A";
            // es-CO uses the dot as thousands separator, so 2000000 shows as 2.000.000.
            var culture = System.Globalization.CultureInfo.GetCultureInfo("es-CO");

            // Números con separador de miles
            var desdeNum = From.ToString("N0", culture);
            var hastaNum = To.ToString("N0", culture);

            // Any type other than 1 or 12 gives an empty string, and callers must allow for no
            // resolution text.
            if (TypeDocumentId == 1) // Factura Electrónica
            {
                return $"Resolución Electrónica DIAN No. {Resolution} del {fechaRes} {tipoTexto} Prefijo {Prefix} Numeración del {desdeNum} al {hastaNum} Vence el {fechaVence}";
            }
            else if (TypeDocumentId == 12) // Documento Soporte
            {
                return $"Resolución Documento Soporte No. {Resolution} del {fechaRes} {tipoTexto} Prefijo {Prefix} Numeración del {desdeNum} al {hastaNum} Vence el {fechaVence}";
            }

            return string.Empty;
        }

        public override string ToString()
        {
            return $"{Prefix} - {TipoDescripcion} (Res. {Resolution})";
        }
    }
}
