/*
 * Turns the text a scale sends over a serial port into stable weights in kilograms. Each chunk is
 * appended to a buffer that persists between calls. Only the text up to the last CRLF is split
 * into lines and parsed, and a trailing partial line waits for the next chunk. Each instance holds
 * that buffer and the last unit it warned about, so one instance should serve one port stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace FacturacionWindows
{
    public class BalanzaProtocoloParser
    {
        private readonly ProtocoloBalanza _protocolo;
        private readonly StringBuilder _bufferParseo = new StringBuilder();
        /// <summary>
        /// Matches lines such as "ST,GS,+ 1.250kg", ignoring case. Group 1 is stable or unstable,
        /// group 3 the sign, group 4 the number and group 5 the unit.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex RegexEstandarStGs =
            new System.Text.RegularExpressions.Regex(
                @"^(ST|US),(GS|NT|TR),([+\-])\s*(\d+\.?\d*)\s*(kg|g|lb|oz)$",
                System.Text.RegularExpressions.RegexOptions.Compiled |
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        /// <summary>
        /// Holds the last rejected unit, so a run of lines in "g" produces one warning rather than
        /// one per line.
        /// </summary>
        private string _ultimaUnidadInvalidaWarneada = null;

        public BalanzaProtocoloParser(ProtocoloBalanza protocolo)
        {
            _protocolo = protocolo;
        }

        /// <summary>
        /// With DIAGNOSTICO or an empty chunk, the result stays empty and the buffer is not
        /// touched.
        /// </summary>
        public ResultadoParseo AcumularYParsear(string chunk)
        {
            var resultado = new ResultadoParseo();
            if (_protocolo == ProtocoloBalanza.DIAGNOSTICO) return resultado;
            if (string.IsNullOrEmpty(chunk)) return resultado;

            _bufferParseo.Append(chunk);
            ProcesarTramasCompletas(resultado);

            return resultado;
        }

        private void ProcesarTramasCompletas(ResultadoParseo resultado)
        {
            string contenido = _bufferParseo.ToString();
            // Example: the buffer "ST,GS,+1.2kg\r\nST,G" parses the first line and keeps "ST,G". A
            // chunk ending in a lone "\r" keeps it until the "\n" arrives.
            int ultimoCrlf = contenido.LastIndexOf("\r\n", StringComparison.Ordinal);
            if (ultimoCrlf < 0) return; // No hay línea completa

            string paraParsear = contenido.Substring(0, ultimoCrlf);
            string sobrante = contenido.Substring(ultimoCrlf + 2);
            _bufferParseo.Clear();
            _bufferParseo.Append(sobrante);

            string[] lineas = paraParsear.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string linea in lineas)
            {
                ParsearLinea(linea, resultado);
            }
        }

        private void ParsearLinea(string linea, ResultadoParseo resultado)
        {
            try
            {
                // Only ESTANDAR_ST_GS lines are parsed. Other non-diagnostic protocols still
                // consume lines from the buffer but add nothing to the result.
                if (_protocolo == ProtocoloBalanza.ESTANDAR_ST_GS)
                {
                    ParsearEstandarStGs(linea, resultado);
                }
            }
            catch (Exception)
            {
                // Nunca propagar excepción de parseo.
            }
        }

        private void ParsearEstandarStGs(string linea, ResultadoParseo resultado)
        {
            var match = RegexEstandarStGs.Match(linea.Trim());
            if (!match.Success) return;

            string estado = match.Groups[1].Value.ToUpperInvariant();
            string signo = match.Groups[3].Value;
            string numero = match.Groups[4].Value;
            string unidad = match.Groups[5].Value.ToLowerInvariant();

            // Unstable "US" readings are dropped without changing the warning state.
            if (estado == "US") return; // inestable
            if (unidad != "kg")
            {
                // Advertir una sola vez por cada unidad inválida distinta
                if (unidad != _ultimaUnidadInvalidaWarneada)
                {
                    _ultimaUnidadInvalidaWarneada = unidad;
                    resultado.AdvertenciasUnidad.Add($"Unidad no soportada: {unidad}. Configure la balanza para enviar peso en kg.");
                }
                return;
            }

            // Unidad válida: resetear el último warneado
            _ultimaUnidadInvalidaWarneada = null;
            decimal valor;
            if (!decimal.TryParse(numero, NumberStyles.Any, CultureInfo.InvariantCulture, out valor)) return;
            if (signo == "-") valor = -valor;
            // Zero and negative readings are dropped, so "ST,GS,- 0.500kg" adds nothing while
            // "ST,GS,+ 0.500kg" adds 0.5.
            if (valor > 0m) resultado.PesosEstables.Add(valor);
        }

        /// <summary>
        /// Resultado del parseo de un chunk recibido.
        /// </summary>
        public class ResultadoParseo
        {
            public List<decimal> PesosEstables { get; } = new List<decimal>();
            public List<string> AdvertenciasUnidad { get; } = new List<string>();
        }
    }
}
