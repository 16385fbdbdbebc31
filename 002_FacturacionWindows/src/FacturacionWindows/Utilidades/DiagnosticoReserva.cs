using FacturacionWindows.Models;
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Registro de por qué no se pudo confirmar el número de una venta enviada a la DIAN.
    /// </summary>
    public static class DiagnosticoReserva
    {
        /// <summary>
        /// Readers take everything before the first occurrence as the newest entry, so a value
        /// containing " | " would split an entry; Sanear turns '|' into '/' for the fields it
        /// handles.
        /// </summary>
        public const string SEPARADOR_ENTRADAS = " | ";

        /// <summary>
        /// SoloDiagnostico and RespuestaCruda both split on the first occurrence: the text before
        /// it is the diagnostic and the text after it is the raw body.
        /// </summary>
        public const string MARCA_RESPUESTA_CRUDA = "\n<<RESPUESTA>>\n";

        /// <summary>
        /// Opens the header that RecortarRespuestaCruda puts in front of a shortened body.
        /// </summary>
        public const string PREFIJO_RESPUESTA_RECORTADA = "(RECORTADO: ";

        /// <summary>
        /// Must stay equal to the start of the text DiagnosticoCopiaDescartada builds, since
        /// EsCopiaDescartada compares ordinally and case-sensitively.
        /// </summary>
        public const string PREFIJO_COPIA_DESCARTADA = "F: copia descartada";

        /// <summary>
        /// Componer cuts the whole entry to this length, so a long web state can push the timestamp
        /// or free text out of the stored entry.
        /// </summary>
        public const int LARGO_MAXIMO_ENTRADA = 240;

        /// <summary>
        /// Sanear replaces this character with '/' so that field positions stay fixed.
        /// </summary>
        private const char SEPARADOR_CAMPOS = '|';

        /// <summary>
        /// These marker phrases are searched verbatim, ordinal and case-sensitive, anywhere in the
        /// newest entry, so whatever writes them must use exactly these strings.
        /// </summary>
        public const string MARCA_PENDIENTE_DE_REGISTRAR = "pendiente de registrarlo (repesca)";

        public const string MARCA_OCUPADO_SIN_CONCLUIR = "regla 90 sin concluir";

        public const string MARCA_EN_PROCESO_TRAS_REGLA90 = "regla 90 con el numero en validacion";

        public const string MARCA_EN_PROCESO_ACLARADO_EN_DUDA = "98 aclarado en duda";

        /// <summary>
        /// EsOcupadoSinConcluir accepts an entry that starts with this free-form prefix as an
        /// alternative to a formatted entry with state O and class NumeroYaProcesado.
        /// </summary>
        public const string PREFIJO_ENTRADA_O_DEL_SQL = "O: ";

        /// <summary>
        /// Example: (57, "FE 12", 40) gives "F: copia descartada: venta ya facturada por Id 57 (FE
        /// 12); origen Id 40", which LeerCopiaDescartada reads back; a ')' inside the document
        /// would end its parsed value early.
        /// </summary>
        public static string DiagnosticoCopiaDescartada(int idFacturada, string documento, int idRaiz)
        {
            return "F: copia descartada: venta ya facturada por Id " + idFacturada.ToString(CultureInfo.InvariantCulture)
                + " (" + Sanear(documento) + "); origen Id " + idRaiz.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Looks only at the diagnostic part and ignores leading whitespace; anything after the
        /// prefix is not checked.
        /// </summary>
        public static bool EsCopiaDescartada(string respuestaSoenac)
        {
            return SoloDiagnostico(respuestaSoenac)
                .TrimStart()
                .StartsWith(PREFIJO_COPIA_DESCARTADA, StringComparison.Ordinal);
        }

        /// <summary>
        /// Reads an entry starting "F: numero ya facturado por Id N (misma venta" or "(venta
        /// distinta"; on no match both outs stay 0 and false.
        /// </summary>
        public static bool LeerCierrePorNumero(string respuestaSoenac,
            out int idFacturada, out bool mismaVenta)
        {
            idFacturada = 0;
            mismaVenta = false;
            Match match = CierrePorNumeroRegex.Match(
                SoloDiagnostico(respuestaSoenac).TrimStart());
            // TryParse also fails when the digits exceed int range (more than 2147483647), so such
            // an entry returns false with idFacturada reset to 0.
            if (!(match.Success && int.TryParse(match.Groups[1].Value, NumberStyles.Integer,
                CultureInfo.InvariantCulture, out idFacturada)))
                return false;
            // Only the exact text "misma venta" sets true; "venta distinta" leaves it false.
            mismaVenta = match.Groups[2].Value == "misma venta";
            return true;
        }

        /// <summary>
        /// Extrae id y documento de una entrada escrita por <see cref="DiagnosticoCopiaDescartada"/>.
        /// </summary>
        public static bool LeerCopiaDescartada(string respuestaSoenac,
            out int idFacturada, out string documento)
        {
            idFacturada = 0;
            documento = "";
            Match match = CopiaDescartadaRegex.Match(
                SoloDiagnostico(respuestaSoenac).TrimStart());
            if (!(match.Success && int.TryParse(match.Groups[1].Value, NumberStyles.Integer,
                CultureInfo.InvariantCulture, out idFacturada)))
                return false;
            // The group stops at the first ')', so the document is everything between the
            // parenthesis and that character, trimmed.
            documento = match.Groups[2].Value.Trim();
            return true;
        }

        /// <summary>
        /// Null or empty gives ""; with no marker the whole text is diagnostic.
        /// </summary>
        public static string SoloDiagnostico(string respuestaSoenac)
        {
            if (string.IsNullOrEmpty(respuestaSoenac)) return "";
            int inicio = respuestaSoenac.IndexOf(MARCA_RESPUESTA_CRUDA, StringComparison.Ordinal);
            return inicio < 0 ? respuestaSoenac : respuestaSoenac.Substring(0, inicio);
        }

        /// <summary>
        /// Null, empty or text without the marker gives "", never the diagnostic part.
        /// </summary>
        public static string RespuestaCruda(string respuestaSoenac)
        {
            if (string.IsNullOrEmpty(respuestaSoenac)) return "";
            int inicio = respuestaSoenac.IndexOf(MARCA_RESPUESTA_CRUDA, StringComparison.Ordinal);
            return inicio < 0
                ? ""
                : respuestaSoenac.Substring(inicio + MARCA_RESPUESTA_CRUDA.Length);
        }

        /// <summary>
        /// Example: a 1000-character body with largoMaximo 300 becomes "(RECORTADO: 1000
        /// caracteres; se conservan 300)\n" plus the first 300 characters, so the result is longer
        /// than largoMaximo; a negative largoMaximo makes Substring throw.
        /// </summary>
        public static string RecortarRespuestaCruda(string cuerpo, int largoMaximo)
        {
            if (string.IsNullOrEmpty(cuerpo)) return "";
            if (cuerpo.Length <= largoMaximo) return cuerpo;
            return PREFIJO_RESPUESTA_RECORTADA + cuerpo.Length.ToString(CultureInfo.InvariantCulture)
                + " caracteres; se conservan " + largoMaximo.ToString(CultureInfo.InvariantCulture)
                + ")\n"
                + cuerpo.Substring(0, largoMaximo);
        }

        /// <summary>
        /// Field positions matter to the readers: 0 state, 1 class code, 2 "http=", 3 "web=", 4
        /// timestamp, 5 text; LeerCodigoHttp reads index 2 and LeerMomento index 4. Example:
        /// estadoWeb "x|y" and texto "a  b" are stored as "web=x/y" and "a b".
        /// </summary>
        public static string Componer(string estado, ClaseFallaEnvio clase, int codigoHttp,
            string estadoWeb, DateTime momento, string texto)
        {
            string entrada = EstadoReservaFactura.Normalizar(estado) + "|"
                + ClasesFallaEnvio.ACodigo(clase)
                + "|http=" + codigoHttp.ToString(CultureInfo.InvariantCulture)
                + "|web=" + Sanear(estadoWeb)
                + "|" + momento.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                + "|" + Sanear(texto);
            // Truncation is by character count and may cut the free text mid-word.
            return entrada.Length <= LARGO_MAXIMO_ENTRADA
                ? entrada
                : entrada.Substring(0, LARGO_MAXIMO_ENTRADA);
        }

        /// <summary>
        /// Desconocida when there is no well-formed newest entry; otherwise the class is mapped
        /// from field 1.
        /// </summary>
        public static ClaseFallaEnvio LeerClase(string respuestaSoenac)
        {
            string[] campos = CamposDeLaEntradaMasReciente(respuestaSoenac);
            return campos == null ? ClaseFallaEnvio.Desconocida : ClasesFallaEnvio.DesdeCodigo(campos[1]);
        }

        /// <summary>
        /// Estado normalizado de la entrada mas reciente; "" si no hay ninguna con formato.
        /// </summary>
        public static string LeerEstadoDeLaEntrada(string respuestaSoenac)
        {
            string[] campos = CamposDeLaEntradaMasReciente(respuestaSoenac);
            // After CamposDeLaEntradaMasReciente this field is a single character once trimmed, so
            // the result is one upper-case letter or "".
            return campos == null ? "" : campos[0].Trim().ToUpperInvariant();
        }

        /// <summary>
        /// Both the state P and the marker must be in the same newest entry; a P entry without the
        /// marker returns false.
        /// </summary>
        public static bool EsPendienteDeRegistrarPropio(string respuestaSoenac)
        {
            string masReciente = EntradaMasReciente(respuestaSoenac);
            return LeerEstadoDeLaEntrada(respuestaSoenac) == "P"
                && masReciente.IndexOf(MARCA_PENDIENTE_DE_REGISTRAR, StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// Yields the same first two fields Componer writes, so an entry with this state and class
        /// starts with this text.
        /// </summary>
        public static string PrefijoEntrada(string estado, ClaseFallaEnvio clase)
        {
            return EstadoReservaFactura.Normalizar(estado)
                + "|" + ClasesFallaEnvio.ACodigo(clase) + "|";
        }

        /// <summary>
        /// The marker is required first; after that, either a formatted entry with state O and
        /// class NumeroYaProcesado, or an entry beginning with "O: " after leading whitespace,
        /// counts.
        /// </summary>
        public static bool EsOcupadoSinConcluir(string respuestaSoenac)
        {
            string masReciente = EntradaMasReciente(respuestaSoenac);
            if (masReciente.IndexOf(MARCA_OCUPADO_SIN_CONCLUIR, StringComparison.Ordinal) < 0)
                return false;
            if (LeerEstadoDeLaEntrada(respuestaSoenac) == "O"
                && LeerClase(respuestaSoenac) == ClaseFallaEnvio.NumeroYaProcesado)
                return true;
            return masReciente.TrimStart().StartsWith(PREFIJO_ENTRADA_O_DEL_SQL,
                StringComparison.Ordinal);
        }

        /// <summary>
        /// Needs class EnProceso in the newest entry and the regla 90 marker in that same entry.
        /// </summary>
        public static bool EsEnProcesoTrasRegla90(string respuestaSoenac)
        {
            return LeerClase(respuestaSoenac) == ClaseFallaEnvio.EnProceso
                && EntradaMasReciente(respuestaSoenac).IndexOf(
                    MARCA_EN_PROCESO_TRAS_REGLA90, StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// Same shape as EsEnProcesoTrasRegla90, but looks for the "98 aclarado en duda" marker
        /// instead.
        /// </summary>
        public static bool EsEnProcesoAclaradoEnDuda(string respuestaSoenac)
        {
            return LeerClase(respuestaSoenac) == ClaseFallaEnvio.EnProceso
                && EntradaMasReciente(respuestaSoenac).IndexOf(
                    MARCA_EN_PROCESO_ACLARADO_EN_DUDA, StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// Null use, a different resolution, a different number, a reserved state other than D, or
        /// a newest entry not in state D all give false; after that the class must be
        /// NumeroYaProcesado or EnProceso with the regla 90 marker.
        /// </summary>
        public static bool RetieneNumeroPorRegla90(ReservaFacturaVenta uso, int numero, int idResolucionBorrador)
        {
            if (uso == null
                || uso.IdResolucion != idResolucionBorrador
                || uso.NumeroReservado != numero
                || EstadoReservaFactura.Normalizar(uso.EstadoNumeroReservado) != "D"
                || LeerEstadoDeLaEntrada(uso.RespuestaSoenac) != "D")
                return false;
            return LeerClase(uso.RespuestaSoenac) == ClaseFallaEnvio.NumeroYaProcesado
                || EsEnProcesoTrasRegla90(uso.RespuestaSoenac);
        }

        /// <summary>
        /// Unlike CamposDeLaEntradaMasReciente it neither trims nor checks the format, and it
        /// returns "" for null or empty text.
        /// </summary>
        private static string EntradaMasReciente(string respuestaSoenac)
        {
            string sola = SoloDiagnostico(respuestaSoenac);
            int fin = sola.IndexOf(SEPARADOR_ENTRADAS, StringComparison.Ordinal);
            return fin >= 0 ? sola.Substring(0, fin) : sola;
        }

        /// <summary>
        /// Example: field 2 "http=504" gives 504; a missing, unprefixed or unparsable field gives
        /// 0, the same value Componer writes when there was no HTTP code.
        /// </summary>
        public static int LeerCodigoHttp(string respuestaSoenac)
        {
            string[] campos = CamposDeLaEntradaMasReciente(respuestaSoenac);
            if (campos == null || campos.Length < 3
                || !campos[2].StartsWith("http=", StringComparison.OrdinalIgnoreCase))
                return 0;
            // Substring(5) skips the five characters of "http=".
            return int.TryParse(campos[2].Substring(5), NumberStyles.Integer,
                CultureInfo.InvariantCulture, out int codigo) ? codigo : 0;
        }

        /// <summary>
        /// Only an entry in state A whose class is unknown or lies between Timeout and
        /// NumeroYaProcesado qualifies.
        /// </summary>
        public static bool EsEnvioDePendienteSinConcluir(string respuestaSoenac)
        {
            string[] campos = CamposDeLaEntradaMasReciente(respuestaSoenac);
            if (campos == null || campos[0].Trim().ToUpperInvariant() != "A") return false;
            ClaseFallaEnvio clase = ClasesFallaEnvio.DesdeCodigo(campos[1]);
            // The range test follows the declared order of ClaseFallaEnvio, so reordering that
            // enum changes which classes match.
            return clase == ClaseFallaEnvio.Desconocida
                || (clase >= ClaseFallaEnvio.Timeout && clase <= ClaseFallaEnvio.NumeroYaProcesado);
        }

        /// <summary>
        /// Null when fewer than five fields exist or field 4 is not exactly in Componer's format; a
        /// parsed value has DateTimeKind.Unspecified.
        /// </summary>
        public static DateTime? LeerMomento(string respuestaSoenac)
        {
            string[] campos = CamposDeLaEntradaMasReciente(respuestaSoenac);
            if (campos == null || campos.Length < 5) return null;
            if (!DateTime.TryParseExact(campos[4].Trim(), "yyyy-MM-dd HH:mm:ss",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime momento))
                return null;
            return momento;
        }

        /// <summary>
        /// Example: "  a|b \r\n c  " gives "a/b c": leading blanks vanish because a pending space
        /// is only recorded once output exists, a run of whitespace or control characters collapses
        /// into one space, and trailing blanks are dropped because the space is only written before
        /// a following character.
        /// </summary>
        public static string Sanear(string texto)
        {
            if (string.IsNullOrEmpty(texto)) return "";
            var salida = new StringBuilder(texto.Length);
            bool espacio = false;
            foreach (char c in texto)
            {
                char valido = c == SEPARADOR_CAMPOS ? '/' : c;
                if (Char.IsControl(valido) || Char.IsWhiteSpace(valido))
                {
                    espacio = salida.Length > 0;
                    continue;
                }
                if (espacio)
                {
                    salida.Append(' ');
                    espacio = false;
                }
                salida.Append(valido);
            }
            return salida.ToString();
        }

        /// <summary>
        /// Returns null for blank text, fewer than two fields, or a first field that is not one
        /// character after trimming; a free-form "F: ..." entry without '|' therefore reads as
        /// having no state.
        /// </summary>
        private static string[] CamposDeLaEntradaMasReciente(string respuestaSoenac)
        {
            if (string.IsNullOrWhiteSpace(respuestaSoenac)) return null;
            string sola = SoloDiagnostico(respuestaSoenac);
            int fin = sola.IndexOf(SEPARADOR_ENTRADAS, StringComparison.Ordinal);
            if (fin >= 0) sola = sola.Substring(0, fin);
            string[] campos = sola.Trim().Split(SEPARADOR_CAMPOS);
            if (campos.Length < 2 || campos[0].Trim().Length != 1) return null;
            return campos;
        }
        /// <summary>
        /// Anchored at the start; group 1 is the id digits and group 2 is the text up to the first
        /// ')'.
        /// </summary>
        private static readonly Regex CopiaDescartadaRegex = new Regex(
            "^F: copia descartada: venta ya facturada por Id (\\d+) \\(([^)]*)\\)",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);
        /// <summary>
        /// Only the start up to "(misma venta" or "(venta distinta" has to match; anything after
        /// that is ignored.
        /// </summary>
        private static readonly Regex CierrePorNumeroRegex = new Regex(
            "^F: numero ya facturado por Id (\\d+) \\((misma venta|venta distinta)",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);
    }
}
