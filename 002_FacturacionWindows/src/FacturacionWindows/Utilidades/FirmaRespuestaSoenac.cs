/*
 * Sorts a provider response into definitive rejection, "number already processed", "in process"
 * and "authority slow or out of service" by case-insensitive search in its status fields and error
 * texts, which TextoUnido joins. The predicates defer to each other. EsRechazoDefinitivo drops
 * anything DiceNumeroYaProcesado matches, anything whose description says in process, and anything
 * that mentions slowness or being out of service. EsEnProceso yields to DiceNumeroYaProcesado as
 * well. Because of this, an "already processed" response is never classed as a rejection or as in
 * process.
 */
using Logica;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Clasificación de la respuesta de Soenac para decidir si el número se libera.
    /// </summary>
    public static class FirmaRespuestaSoenac
    {
        public const string STATUS_RECHAZO = "99";

        public const string TEXTO_REGLA = "Regla:";

        /// <summary>
        /// Matches "Regla: 90, Rechazo:" with optional spaces in any letter case; \b keeps "Regla"
        /// glued to a preceding letter or digit from matching.
        /// </summary>
        private static readonly Regex ReglaDuplicidad
            = new Regex(@"\bRegla\s*:\s*90\s*,\s*Rechazo\s*:", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        public const string STATUS_EN_PROCESO = "98";

        public const string TEXTO_EN_PROCESO = "En Proceso";

        public const string TEXTO_NUMERO_YA_PROCESADO = "Documento procesado anteriormente";

        public const string TEXTO_DIAN_LENTA = "Lentitud";

        public const string TEXTO_DIAN_FUERA_DE_SERVICIO = "Fuera de Servicio";

        /// <summary>
        /// Example: code " 99 ", description "X", null message, errors ["a", null] give "99 X  a ";
        /// only the code is trimmed, null parts add just their separator, and the result is never
        /// null.
        /// </summary>
        public static string TextoUnido(RespuestaSoenacModel respuesta)
        {
            if (respuesta == null) return "";
            var sb = new StringBuilder();
            sb.Append((respuesta.status_code ?? "").Trim()).Append(' ');
            sb.Append(respuesta.status_description ?? "").Append(' ');
            sb.Append(respuesta.status_message ?? "").Append(' ');
            if (respuesta.errors_messages != null)
            {
                foreach (object error in respuesta.errors_messages)
                {
                    if (error != null) sb.Append(error.ToString()).Append(' ');
                }
            }
            return sb.ToString();
        }

        public static bool EsRechazoDefinitivo(RespuestaSoenacModel respuesta)
        {
            // is_valid must be exactly false, so null counts as not rejected; a non-blank uuid
            // also rules out a rejection.
            if (respuesta == null || respuesta.is_valid != false || !string.IsNullOrWhiteSpace(respuesta.uuid)) return false;
            if (Contiene(respuesta.status_description ?? "", TEXTO_EN_PROCESO)) return false;
            if ((respuesta.status_code ?? "").Trim() != STATUS_RECHAZO) return false;
            string texto = TextoUnido(respuesta);
            return Contiene(texto, TEXTO_REGLA)
                && !DiceNumeroYaProcesado(respuesta)
                && Contiene(texto, "Rechazo:")
                // La DIAN no dio respuesta: no es un rechazo y no se libera por él.
                && !Contiene(texto, TEXTO_DIAN_LENTA)
                && !Contiene(texto, TEXTO_DIAN_FUERA_DE_SERVICIO);
        }

        /// <summary>
        /// Excludes only is_valid true, so a null is_valid can still match; either the fixed phrase
        /// or the regla 90 rejection pattern is enough.
        /// </summary>
        public static bool DiceNumeroYaProcesado(RespuestaSoenacModel respuesta)
        {
            return respuesta != null && respuesta.is_valid != true
                && (Contiene(TextoUnido(respuesta), TEXTO_NUMERO_YA_PROCESADO)
                    || ReglaDuplicidad.IsMatch(TextoUnido(respuesta)));
        }

        public static bool EsEnProceso(RespuestaSoenacModel respuesta)
        {
            // Status code 98 or "En Proceso" in the description suffices, unless the response is
            // valid or says the number was already processed.
            if (respuesta == null || respuesta.is_valid == true || DiceNumeroYaProcesado(respuesta)) return false;
            return (respuesta.status_code ?? "").Trim() == STATUS_EN_PROCESO
                || Contiene(respuesta.status_description ?? "", TEXTO_EN_PROCESO);
        }

        public static bool EsDianLentaOFueraDeServicio(RespuestaSoenacModel respuesta)
        {
            // Like EsRechazoDefinitivo, this needs is_valid exactly false; slowness in a response
            // whose is_valid is null is not reported.
            if (respuesta == null || respuesta.is_valid != false) return false;
            string texto = TextoUnido(respuesta);
            return Contiene(texto, TEXTO_DIAN_LENTA) || Contiene(texto, TEXTO_DIAN_FUERA_DE_SERVICIO);
        }

        /// <summary>
        /// texto must not be null; every caller here passes a "??"-guarded or joined string.
        /// </summary>
        private static bool Contiene(string texto, string buscado)
        {
            return texto.IndexOf(buscado, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
