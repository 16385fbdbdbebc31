using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Logica;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Comprueba si una respuesta de SOENAC corresponde a un documento enviado cuya respuesta se perdio.
    ///
    /// No se desmonta el number recibido: se arma el esperado con el prefijo y el numero del documento y se exige
    /// que sea igual al recibido. La fecha-hora, el cliente y el total se comparan contra el JSON con el que se
    /// envio.
    /// </summary>
    public static partial class CoincidenciaBorradorSoenac
    {
        /// <summary>
        /// Tolerancia para comparar totales.
        /// </summary>
        public const decimal TOLERANCIA_TOTAL = 0.01m;

        // Formato de la fecha-hora tanto en el JSON enviado a SOENAC como en issue_date de la respuesta.
        private const string FORMATO_FECHA_HORA = "yyyy-MM-dd HH:mm:ss";

        public const string PREFIJO_MOTIVO_FECHA_HORA = "issue_date";

        /// <summary>
        /// Datos que identifican al documento en el JSON enviado a SOENAC: la fecha-hora, el cliente y el total a
        /// pagar.
        /// </summary>
        public class DatosDocumentoEnviado
        {
            public string Date { get; set; }
            public string Time { get; set; }
            public string IdentificationNumber { get; set; }
            public decimal? PayableAmount { get; set; }
        }

        /// <summary>
        /// Toma date, time, identificacion del cliente y total a pagar del JSON que se envio a SOENAC.
        /// </summary>
        /// <returns>null si no hay JSON o no es legible.</returns>
        public static DatosDocumentoEnviado ParsearJsonEnviado(string jsonSoenac)
        {
            if (string.IsNullOrWhiteSpace(jsonSoenac))
                return null;

            JObject objRaiz;
            try
            {
                objRaiz = JObject.Parse(jsonSoenac);
            }
            catch (Exception)
            {
                return null;
            }

            return new DatosDocumentoEnviado
            {
                Date = ValorTexto(objRaiz["date"]),
                Time = ValorTexto(objRaiz["time"]),
                IdentificationNumber = ValorTexto(objRaiz.SelectToken("customer.identification_number")),
                PayableAmount = ValorDecimal(objRaiz.SelectToken("legal_monetary_totals.payable_amount"))
            };
        }

        /// <summary>
        /// El qr_data son pares 'Clave: valor' separados por salto de linea. Las claves se conservan tal como
        /// llegan; si una se repite vale la primera.
        /// </summary>
        public static Dictionary<string, string> ParsearQrData(string qrData)
        {
            Dictionary<string, string> dicValores = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrWhiteSpace(qrData))
                return dicValores;

            foreach (string strLinea in qrData.Split('\n'))
            {
                string strRecortada = strLinea.Replace("\r", "").Trim();
                int intSeparador = strRecortada.IndexOf(':');
                if (intSeparador <= 0)
                    continue;

                string strClave = strRecortada.Substring(0, intSeparador).Trim();
                string strValor = strRecortada.Substring(intSeparador + 1).Trim();
                // The first occurrence of a key is kept; later repeats are ignored, and lines with
                // no key before the colon are skipped above.
                if (strClave.Length > 0 && !dicValores.ContainsKey(strClave))
                    dicValores[strClave] = strValor;
            }

            return dicValores;
        }

        /// <summary>
        /// El payload puede llegar como objeto o como texto JSON. Null si no es ninguno de los dos o no se puede
        /// leer.
        /// </summary>
        public static JObject ObtenerPayload(JToken payload)
        {
            if (payload == null || payload.Type == JTokenType.Null)
                return null;

            if (payload.Type == JTokenType.Object)
                return (JObject)payload;

            if (payload.Type == JTokenType.String)
            {
                try
                {
                    return JObject.Parse((string)payload);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Lo mismo que la sobrecarga con el numero como texto, con el numero reservado como entero.
        /// </summary>
        public static bool Coincide(RespuestaSoenacModel entrada,
                                    string prefijo,
                                    int numeroReservado,
                                    string jsonSoenacFila,
                                    out string motivo)
        {
            return Coincide(entrada, prefijo, numeroReservado.ToString(CultureInfo.InvariantCulture), jsonSoenacFila,
                            out motivo);
        }

        /// <summary>
        /// Exige que la entrada sea un documento aceptado con uuid, que su number sea prefijo + numero, que su
        /// issue_date sea la fecha-hora enviada y que el cliente y el total --del payload o, si no los trae, del
        /// qr_data-- coincidan con el JSON enviado.
        /// </summary>
        public static bool Coincide(RespuestaSoenacModel entrada,
                                    string prefijo,
                                    string numero,
                                    string jsonEnviado,
                                    out string motivo)
        {
            if (entrada == null || entrada.is_valid != true)
            {
                motivo = "la entrada no es un documento aceptado";
                return false;
            }

            if (string.IsNullOrWhiteSpace(entrada.uuid))
            {
                motivo = "la entrada aceptada no trae uuid";
                return false;
            }

            // The expected number is built from prefix and number and compared whole, ignoring
            // case and outer spaces; prefix "SETP" and number 990001 must arrive as "SETP990001",
            // and a null prefix leaves just the number.
            string strEsperado = (prefijo ?? "").Trim() + (numero ?? "").Trim();
            string strRecibido = (entrada.number ?? "").Trim();
            if (!string.Equals(strRecibido, strEsperado, StringComparison.OrdinalIgnoreCase))
            {
                motivo = "number '" + strRecibido + "' distinto de '" + strEsperado + "'";
                return false;
            }

            DatosDocumentoEnviado objEnviado = ParsearJsonEnviado(jsonEnviado);
            // All four sent values are required before anything else is compared, so a row saved
            // without its sent JSON never counts as a match, even when the reply looks right.
            if (objEnviado == null || string.IsNullOrWhiteSpace(objEnviado.Date) ||
                string.IsNullOrWhiteSpace(objEnviado.Time) ||
                string.IsNullOrWhiteSpace(objEnviado.IdentificationNumber) || !objEnviado.PayableAmount.HasValue)
            {
                motivo = "la fila no tiene completo el JSON enviado a la DIAN (date, time, cliente y total)";
                return false;
            }

            if (!entrada.issue_date.HasValue)
            {
                motivo = "la entrada no trae issue_date";
                return false;
            }

            DateTime fechaEnviada;
            // Date and time are joined with one space and must fit the exact format; "2024-03-05"
            // and "14:07:09" give 2024-03-05 14:07:09, while a time without seconds fails here.
            if (!DateTime.TryParseExact(objEnviado.Date.Trim() + " " + objEnviado.Time.Trim(), FORMATO_FECHA_HORA,
                                        CultureInfo.InvariantCulture, DateTimeStyles.None, out fechaEnviada))
            {
                motivo = "date/time del JSON enviado a la DIAN ilegibles";
                return false;
            }

            // Both sides are formatted to whole seconds before comparing, so fractions of a second
            // or a DateTimeKind difference in issue_date do not break the match.
            string strFechaRespuesta = entrada.issue_date.Value.ToString(FORMATO_FECHA_HORA,
                                                                         CultureInfo.InvariantCulture);
            string strFechaEnviada = fechaEnviada.ToString(FORMATO_FECHA_HORA, CultureInfo.InvariantCulture);
            if (strFechaRespuesta != strFechaEnviada)
            {
                motivo = "issue_date " + strFechaRespuesta + " distinto de " + strFechaEnviada;
                return false;
            }

            decimal? nullTotal = null;
            bool blnTotalDesdePayload = false;

            // The payload wins only when it carries both customer and total; if either is missing,
            // both are taken from qr_data instead of mixing the two sources.
            JObject objPayload = ObtenerPayload(entrada.payload);
            if (objPayload != null)
            {
                string strClienteRespuesta = ValorTexto(objPayload.SelectToken("customer.identification_number"));
                decimal? nullTotalPayload = ValorDecimal(objPayload.SelectToken("legal_monetary_totals.payable_amount"));
                if (strClienteRespuesta != null && nullTotalPayload.HasValue)
                {
                    blnTotalDesdePayload = true;
                    nullTotal = nullTotalPayload;
                    // The payload customer is compared as text after trimming, unlike the qr_data
                    // path, which keeps only digits.
                    if (strClienteRespuesta.Trim() != objEnviado.IdentificationNumber.Trim())
                    {
                        motivo = "cliente del payload distinto";
                        return false;
                    }
                }
            }

            if (!blnTotalDesdePayload)
            {
                Dictionary<string, string> dicQr = ParsearQrData(entrada.qr_data);
                // The short key is tried first and the long one only when the short is absent;
                // keys are matched ignoring case.
                string strClienteQr = Valor(dicQr, "DocAdq") ?? Valor(dicQr, "DocAdquiriente");
                string strTotalQr = Valor(dicQr, "ValTolFac") ?? Valor(dicQr, "ValTolDE");
                if (strClienteQr == null || strTotalQr == null)
                {
                    motivo = "el qr_data no trae cliente o total";
                    return false;
                }

                // Only digits are compared, so "900.123.456-7" and "9001234567" count as the same
                // customer; a value with no digits is rejected so that two empty strings never
                // match.
                string strEnviado = SoloDigitos(strClienteQr);
                if (strEnviado.Length == 0 || strEnviado != SoloDigitos(objEnviado.IdentificationNumber))
                {
                    motivo = "cliente del qr_data distinto";
                    return false;
                }

                decimal decTotal;
                // The qr_data total is read with the invariant culture, so "1500.50" is read as
                // 1500.50 and "1.500,50" fails rather than being read in another culture.
                if (!decimal.TryParse(strTotalQr, NumberStyles.Number, CultureInfo.InvariantCulture, out decTotal))
                {
                    motivo = "total del qr_data ilegible";
                    return false;
                }
                nullTotal = decTotal;
            }

            // Totals within one cent match; 100.00 against 100.01 passes, 100.00 against 100.02
            // does not. nullTotal always has a value here because both paths above either set it
            // or return.
            if (Math.Abs(nullTotal.Value - objEnviado.PayableAmount.Value) > TOLERANCIA_TOTAL)
            {
                motivo = "total " + nullTotal.Value.ToString(CultureInfo.InvariantCulture) +
                         " distinto de " + objEnviado.PayableAmount.Value.ToString(CultureInfo.InvariantCulture);
                return false;
            }

            motivo = "coincide";
            return true;
        }

        /// <summary>
        /// Si la entrada se puede comparar: aceptada, con uuid e issue_date, y con cliente y total en el payload o
        /// en el qr_data.
        /// </summary>
        public static bool EntradaEsComparable(RespuestaSoenacModel entrada)
        {
            if (entrada == null || entrada.is_valid != true || string.IsNullOrWhiteSpace(entrada.uuid) ||
                !entrada.issue_date.HasValue)
                return false;

            JObject objPayload = ObtenerPayload(entrada.payload);
            if (objPayload != null && ValorTexto(objPayload.SelectToken("customer.identification_number")) != null &&
                ValorDecimal(objPayload.SelectToken("legal_monetary_totals.payable_amount")).HasValue)
                return true;

            Dictionary<string, string> dicQr = ParsearQrData(entrada.qr_data);
            // Mirrors the checks of Coincide without comparing against any sent document, so a
            // true here only means the entry has enough data to be compared.
            return (Valor(dicQr, "DocAdq") ?? Valor(dicQr, "DocAdquiriente")) != null &&
                   (Valor(dicQr, "ValTolFac") ?? Valor(dicQr, "ValTolDE")) != null;
        }

        /// <summary>
        /// Lo mismo que Coincide, salvo la fecha-hora: date y time del JSON enviado se reemplazan por los de
        /// issue_date antes de comparar.
        /// </summary>
        public static bool CoincideSalvoFechaHora(RespuestaSoenacModel entrada,
                                                  string prefijo,
                                                  string numero,
                                                  string jsonEnviado,
                                                  out string motivo)
        {
            if (entrada == null || !entrada.issue_date.HasValue || string.IsNullOrWhiteSpace(jsonEnviado))
            {
                motivo = "sin issue_date o sin JSON enviado";
                return false;
            }

            JObject objRaiz;
            try
            {
                objRaiz = JObject.Parse(jsonEnviado);
            }
            catch (Exception)
            {
                motivo = "JSON enviado ilegible";
                return false;
            }

            // Overwriting date and time with issue_date makes the date-time check pass by
            // construction, leaving number, customer and total as the only tests.
            objRaiz["date"] = entrada.issue_date.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            objRaiz["time"] = entrada.issue_date.Value.ToString("HH:mm:ss", CultureInfo.InvariantCulture);

            // The patched JSON is serialized again and sent through Coincide, so the acceptance,
            // uuid and number checks still apply.
            return Coincide(entrada, prefijo, numero, objRaiz.ToString(Formatting.None), out motivo);
        }

        /// <summary>
        /// Only the digits of the text, in order; "" for null. "900.123.456-7" gives "9001234567".
        /// </summary>
        internal static string SoloDigitos(string texto)
        {
            return texto == null ? "" : new string(texto.Where(char.IsDigit).ToArray());
        }

        private static string Valor(Dictionary<string, string> dicValores, string clave)
        {
            string strValor;
            return dicValores.TryGetValue(clave, out strValor) ? strValor : null;
        }

        private static string ValorTexto(JToken token)
        {
            JValue objValor = token as JValue;
            if (objValor == null || objValor.Value == null)
                return null;

            // Numbers and other scalars are turned into text with the invariant culture, so a
            // numeric identification such as 900123456 is compared as "900123456".
            return Convert.ToString(objValor.Value, CultureInfo.InvariantCulture);
        }

        private static decimal? ValorDecimal(JToken token)
        {
            JValue objValor = token as JValue;
            if (objValor == null || objValor.Value == null)
                return null;

            // A total can arrive as a JSON string; it is parsed with the invariant culture and
            // null is returned when it is unreadable, rather than throwing.
            if (objValor.Value is string)
            {
                decimal decLeido;
                return decimal.TryParse((string)objValor.Value, NumberStyles.Number, CultureInfo.InvariantCulture,
                                        out decLeido)
                    ? decLeido
                    : (decimal?)null;
            }

            try
            {
                // Values that cannot become decimal, such as booleans or dates, or that overflow,
                // yield null instead of an exception.
                return Convert.ToDecimal(objValor.Value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
