using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Datos;
namespace FacturacionWindows.Services.Busqueda
{
    internal sealed class SearchProduct
    {
        internal int Id, Family, Brand;
        internal string Code, Name, Reference, Description, Size, FamilyName, BrandName;
        internal float[] Vector;
    }

    internal static class ProductSearchCore
    {
        internal const int Dimensions = 384;
        internal const string Model = "text-embedding-3-small";

        internal static string Normalize(string value)
        {
            // FormD splits accents into separate marks, which the loop drops. "Tubería" becomes
            // "tuberia". Dots and slashes stay so that "1/2" and "2.5" survive.
            string text = (value ?? "").ToLowerInvariant().Normalize(System.Text.NormalizationForm.FormD);
            var chars = new System.Text.StringBuilder();
            foreach (char item in text)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(item) == UnicodeCategory.NonSpacingMark) continue;
                chars.Append(char.IsLetterOrDigit(item) || item == '.' || item == '/' ? item : ' ');
            }
            return Regex.Replace(chars.ToString().Normalize(System.Text.NormalizationForm.FormC), "\\s+", " ").Trim();
        }

        internal static bool Valid(float[] vector)
        {
            if (vector == null || vector.Length != Dimensions) return false;
            double length = 0;
            foreach (float value in vector)
            {
                if (float.IsNaN(value) || float.IsInfinity(value)) return false;
                length += value * (double)value;
            }
            // Embeddings are expected to be near unit length. A squared length outside (0.5, 1.5)
            // rejects a vector as malformed, as do NaN and infinity.
            return length > .5 && length < 1.5;
        }

        internal static double Cosine(float[] a, float[] b)
        {
            double x = 0, y = 0, z = 0;
            for (int index = 0; index < a.Length; index++)
            {
                x += a[index] * (double)b[index];
                y += a[index] * (double)a[index];
                z += b[index] * (double)b[index];
            }
            // A zero-length vector scores 0 instead of dividing by zero.
            return y == 0 || z == 0 ? 0 : x / Math.Sqrt(y * z);
        }

        /// <summary>
        /// Only tells whether the edit distance is 0, 1 or more. Length gaps over 1 short-circuit
        /// to 2, because the caller only tests for 1.
        /// </summary>
        private static int Distance(string a, string b)
        {
            if (Math.Abs(a.Length - b.Length) > 1) return 2;
            int[] previous = Enumerable.Range(0, b.Length + 1).ToArray();
            for (int row = 1; row <= a.Length; row++)
            {
                var current = new int[b.Length + 1]; current[0] = row;
                for (int column = 1; column <= b.Length; column++)
                    current[column] = Math.Min(Math.Min(current[column - 1] + 1, previous[column] + 1), previous[column - 1] + (a[row - 1] == b[column - 1] ? 0 : 1));
                previous = current;
            }
            return previous[b.Length];
        }

        internal static SearchProduct[] Literal(IEnumerable<SearchProduct> products, string query)
        {
            // Queries shorter than 2 characters after trimming return nothing. At most 30 results,
            // in Id order.
            if (string.IsNullOrWhiteSpace(query) || query.Trim().Length < 2) return new SearchProduct[0];
            return products.Where(p => SameMeaning(query, p.Name)).OrderBy(p => p.Id).Take(30).ToArray();
        }

        internal static bool SameMeaning(string actual, string expected)
        {
            // Compares trimmed, Unicode-normalized text ignoring case. Accents are not stripped
            // here, unlike Normalize.
            return string.Equals((actual ?? "").Trim().Normalize(), (expected ?? "").Trim().Normalize(), StringComparison.OrdinalIgnoreCase);
        }

        private static IEnumerable<string> Measures(string value)
        {
            value = (value ?? "").Replace("½", " 1/2").Replace("¼", " 1/4").Replace("¾", " 3/4");
            // The lookbehind stops matching partway into a number or fraction. A mixed number like
            // "1 1/2" is captured whole, and "½" is first rewritten to " 1/2".
            foreach (Match match in Regex.Matches(value, @"(?<![\d/])(?<number>\d+\s+\d+/\d+|\d+(?:[.,]\d+)?(?:/\d+)?)\s*(?<unit>mm|cm|metros?|mts?|pulgadas?|in|ml|litros?|gramos?|kg|g|m|l|watts?|vatios?|w|voltios?|volts?|v|″|''|"")(?=\W|$)", RegexOptions.IgnoreCase))
            {
                string[] numbers = Regex.Split(match.Groups["number"].Value.Replace(',', '.'), "\\s+");
                // Only a mixed number has a whole part. Otherwise whole stays 0.
                decimal whole = 0; if (numbers.Length > 1 && !decimal.TryParse(numbers[0], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out whole)) { yield return "invalid"; continue; }
                string[] parts = numbers[numbers.Length - 1].Split('/');
                decimal number;
                if (!decimal.TryParse(parts[0], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number)) { yield return "invalid"; continue; }
                if (parts.Length > 1) { decimal denominator; if (!decimal.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out denominator) || denominator == 0) { yield return "invalid"; continue; } number /= denominator; }
                number += whole;
                string unit = match.Groups["unit"].Value.ToLowerInvariant();
                string dimension; decimal factor;
                if (unit == "mm") { dimension = "length"; factor = 1m; }
                else if (unit == "cm") { dimension = "length"; factor = 10m; }
                else if (unit == "m" || unit.StartsWith("metro") || unit.StartsWith("mt")) { dimension = "length"; factor = 1000m; }
                else if (unit == "in" || unit == "\"" || unit == "″" || unit == "''" || unit.StartsWith("pulgada")) { dimension = "length"; factor = 25.4m; }
                else if (unit == "ml") { dimension = "volume"; factor = 1m; }
                else if (unit == "l" || unit.StartsWith("litro")) { dimension = "volume"; factor = 1000m; }
                else if (unit == "kg") { dimension = "mass"; factor = 1000m; }
                else if (unit == "g" || unit.StartsWith("gramo")) { dimension = "mass"; factor = 1m; }
                else if (unit.StartsWith("v") && !unit.StartsWith("vatio")) { dimension = "voltage"; factor = 1m; }
                else { dimension = "power"; factor = 1m; }
                bool overflow = false;
                decimal scaled;
                // A huge number times the factor can overflow decimal. That measure becomes
                // "invalid" rather than failing the whole search.
                try { scaled = decimal.Round(number * factor, 9); }
                catch (OverflowException) { scaled = 0; overflow = true; }
                if (overflow) { yield return "invalid"; continue; }
                // Canonical form "dimension|value" in base units with trailing zeros trimmed, so
                // "2 cm" and "20mm" both give "length|20".
                yield return dimension + "|" + scaled.ToString("0.#########", CultureInfo.InvariantCulture);
            }
        }

        internal static bool MeasuresCompatible(string query, SearchProduct product)
        {
            var available = new HashSet<string>(Measures(product.Name + " " + product.Reference + " " + product.Size));
            string[] requested = Measures(query).ToArray();
            // A query measure that fails to parse rejects every product. A query with no measures
            // accepts every product.
            return !requested.Contains("invalid") && requested.All(available.Contains);
        }

        internal static SearchProduct[] Rank(IEnumerable<SearchProduct> products, string query, float[] vector, int? family, int? brand, int limit, bool broad = false)
        {
            if (!Valid(vector)) throw new InvalidOperationException("AI_RESPONSE_INVALID");
            string normalizedQuery = Normalize(query);
            string[] words = normalizedQuery.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(w => w.Length > 2 && !new[] { "para", "con", "los", "las", "una", "unos", "unas", "del", "que", "por" }.Contains(w)).ToArray();
            string[] numbers = Regex.Matches(normalizedQuery, @"(?<![a-z0-9])[0-9]+(?:[./][0-9]+)?(?![a-z0-9])").Cast<Match>().Select(m => m.Value).ToArray();
            var candidates = products.Where(p => (!family.HasValue || p.Family == family) && (!brand.HasValue || p.Brand == brand) && Valid(p.Vector)).Select(p =>
            {
                string value = Normalize(p.Description);
                string[] tokens = value.Split(' ');
                // Each word scores 1 for an exact token, 0.7 for a token prefix, and 0.6 for a
                // one-edit typo when both words are longer than 3. The average is the lexical
                // score. Example: words "tubo pvc" against tokens "tubos","pvc" give (0.7+1)/2 =
                // 0.85.
                double lexical = words.Length == 0 ? 0 : words.Average(w => tokens.Any(t => t == w) ? 1 : tokens.Any(t => t.StartsWith(w, StringComparison.Ordinal)) ? .7 : w.Length > 3 && tokens.Any(t => t.Length > 3 && Distance(w, t) == 1) ? .6 : 0);
                // Every number in the query must appear as a token of the description, unless
                // broad is set.
                bool numeric = numbers.Length == 0 || numbers.All(n => tokens.Contains(n));
                double cosine = Cosine(vector, p.Vector);
                // Meaning dominates the score. Words add at most 0.18.
                return new { Product = p, Score = cosine + .18 * lexical, Cosine = cosine, Lexical = lexical, Numeric = numeric };
            }).Where(p => broad || p.Numeric).ToArray();
            // With no candidates the value is unused. 1 only avoids Max on an empty set.
            double best = candidates.Length == 0 ? 1 : candidates.Max(p => p.Cosine);
            // Keeps items within 0.08 cosine of the best and at least 0.42, or with lexical at
            // least 0.8. Example: best 0.61 gives a cutoff of 0.53. Ties are broken by Id, and 1
            // to 30 results are returned.
            return candidates.Where(p => broad || p.Cosine >= Math.Max(.42, best - .08) || p.Lexical >= .8).OrderByDescending(p => p.Score).ThenBy(p => p.Product.Id).Take(Math.Min(30, Math.Max(1, limit))).Select(p => p.Product).ToArray();
        }
    }

    internal sealed class SearchIdentity
    {
        internal string Connection, Nit, Scope;
        internal int Company, User, Profile;
        internal static SearchIdentity Capture()
        {
            if (!VariablesGlobales.IdEmpresa.HasValue || !VariablesGlobales.IdUsuario.HasValue) throw new InvalidOperationException("AI_IDENTITY_INVALID");
            var builder = new SqlConnectionStringBuilder(Conexion.ConnectionStringActivo);
            string nit = Regex.Replace(VariablesGlobales.NitEmpresa ?? "", @"[.\s-]", "");
            // The NIT must be 6 to 20 digits once dots, spaces and hyphens are removed.
            if (!Regex.IsMatch(nit, @"\A[0-9]{6,20}\z")) throw new InvalidOperationException("AI_IDENTITY_INVALID");
            // Scope hashes server, database, company and NIT, so switching any of them makes
            // Current false.
            return new SearchIdentity { Connection = builder.ConnectionString, Nit = nit, Company = VariablesGlobales.IdEmpresa.Value, User = VariablesGlobales.IdUsuario.Value, Profile = VariablesGlobales.IdPerfil.GetValueOrDefault(), Scope = Hash(builder.DataSource + "|" + builder.InitialCatalog + "|" + VariablesGlobales.IdEmpresa.Value + "|" + nit) };
        }
        internal bool Current()
        {
            // Any failure to capture the present identity counts as a change of session.
            try { var now = Capture(); return now.Scope == Scope && now.Connection == Connection && now.User == User && now.Profile == Profile; }
            catch { return false; }
        }
        internal static string Hash(string text) { using (var sha = SHA256.Create()) return BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text))).Replace("-", ""); }
    }

    internal sealed class SearchAccess
    {
        public string Endpoint { get; set; }
        public Guid InstallationId { get; set; }
        public string ClientId { get; set; }
        public string Nit { get; set; }
        public string Key { get; set; }
        internal void Validate(SearchIdentity identity)
        {
            // Every field must match exactly. The NIT is compared after removing the same
            // separators as in Capture.
            if (Endpoint != "https://portal.vendor.example/api/service-packages/validate"
                || InstallationId == Guid.Empty
                || !Regex.IsMatch(ClientId ?? "", @"\Aclient-[a-zA-Z0-9-]{1,100}\z")
                || !Regex.IsMatch(Key ?? "", @"\A[A-F0-9]{64}\z")
                || Regex.Replace(Nit ?? "", @"[.\s-]", "") != identity.Nit) throw new InvalidOperationException("AI_ACCESS_INVALID");
            // Stores the NIT in the same cleaned form as the identity.
            Nit = identity.Nit;
        }
    }

    internal sealed class SearchVectorRow { public string Hash { get; set; } public float[] Vector { get; set; } }
    internal sealed class SearchVectorFile { public string Model { get; set; } public List<SearchVectorRow> Rows { get; set; } }

    internal sealed class SearchBatch
    {
        internal string Status = "match";
        internal SearchProduct[] Products;
        internal int Ready, Total;
        internal string Message { get { return Status == "documents" ? "Parece una consulta sobre documentos ya registrados. Este buscador sólo busca productos y servicios." : Status == "clarify" ? "La descripción es ambigua. Añade qué producto buscas, su marca o medida." : Status == "none" ? "No encontré un producto equivalente a esa descripción. Añade nombre, marca o medida." : "Coincidencias verificadas. Revisa referencia y medida antes de seleccionar."; } }
        /// <summary>
        /// Null when every item is ready, and a partial-results notice otherwise.
        /// </summary>
        internal string Coverage { get { return Ready < Total ? "Resultados parciales: " + Ready + " / " + Total + ". Pulsa F12 para actualizar." : null; } }
    }
}
