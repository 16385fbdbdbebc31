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
    /// Recuperación de borradores y cupo fiscal. Reglas puras (sin UI) para poder
    /// validarlas sin ejecutar el formulario ni el envío a DIAN.
    /// Decisiones de producto cerradas: el JSON guardado es la verdad operativa del
    /// reintento; nunca se altera el tipo de documento ni se vende con otro número.
    /// </summary>
    public static partial class ReglasRecuperacionBorrador
    {
        public const string MARCA_INTENTO = "RECUPERACION_MISMO_NUMERO";

        public static bool EsEmpresaProduccion(JObject empresa, string nit)
        {
            // The JValue checks keep the string casts from throwing when those fields hold an
            // object or array; the NIT must be digits only.
            return empresa != null
                && !string.IsNullOrWhiteSpace(nit)
                && nit.All(c => c >= '0' && c <= '9')
                && empresa["identification_number"] is JValue
                && empresa["type_environment_id"] is JValue
                && (string)empresa["identification_number"] == nit
                && (string)empresa["type_environment_id"] == "1";
        }

        /// <summary>
        /// True solo cuando TODAS las entradas del intento (no vacío) son una falla
        /// transitoria propia: sin UUID, no válida, ni "en proceso" ni con número ya
        /// procesado, con texto de lentitud o fuera de servicio, y con el payload devuelto
        /// idéntico al JSON guardado del mismo intento.
        /// </summary>
        public static bool SonFallosTransitoriosPropios(IEnumerable<RespuestaSoenacModel> entradas,
            string prefijo, int numero, string json)
        {
            // An empty sequence leaves encontro false, so no entries is never treated as a
            // transitive failure.
            if (entradas == null) return false;
            var encontro = false;
            foreach (var e in entradas)
            {
                // Any single entry that is valid, in process, already numbered or carries a UUID
                // makes the whole attempt non-transitive.
                if (e == null
                    || e.is_valid == true
                    || FirmaRespuestaSoenac.EsEnProceso(e)
                    || FirmaRespuestaSoenac.DiceNumeroYaProcesado(e)
                    || !string.IsNullOrWhiteSpace(e.uuid)) return false;
                // Fuera de Servicio es transitorio de infraestructura, pero su
                // confianza sigue siendo retener fiscalmente y no reintentar a ciegas.
                var texto = FirmaRespuestaSoenac.TextoUnido(e);
                // The text check alone is not enough; each entry must also return the exact saved
                // payload, otherwise the whole sequence is rejected.
                if ((texto.IndexOf("Lentitud", StringComparison.OrdinalIgnoreCase) >= 0
                    || texto.IndexOf("Fuera de Servicio", StringComparison.OrdinalIgnoreCase) >= 0)
                    && PayloadExacto(e, prefijo, numero, json)) { encontro = true; continue; }
                return false;
            }
            return encontro;
        }

        /// <summary>
        /// Coincidencia exacta solo si:
        /// 1) la respuesta identifica exactamente el mismo número del intento, y
        /// 2) el payload que dice devolver coincide con el JSON del mismo intento
        ///    guardado localmente, que además es una factura completa.
        /// Cualquiera diferente, ausente o no parseable ⇒ false y se conserva el
        /// bloqueo manual para diagnóstico real.
        /// </summary>
        public static bool PayloadExacto(RespuestaSoenacModel entrada,
            string prefijo, int numero, string json)
        {
            // The returned number must equal prefix plus number after trimming, ignoring case:
            // prefix "SETP" and 990 need "SETP990" (or "setp990"). A null prefix compares against
            // "990" alone.
            if (entrada == null || !string.Equals((entrada.number ?? "").Trim(),
                (prefijo ?? "").Trim() + numero, StringComparison.OrdinalIgnoreCase)) return false;
            var guardado = Leer(json);
            JObject devuelto;
            try
            {
                // A payload given as a string is parsed with the same strict rules as the saved
                // JSON; any other shape goes through ObtenerPayload.
                devuelto = entrada.payload?.Type == JTokenType.String
                    ? LeerEstricto((string)entrada.payload)
                    : CoincidenciaBorradorSoenac.ObtenerPayload(entrada.payload);
            }
            catch (InvalidOperationException)
            {
                // Duplicado en el documento devuelto no lo confundimos con otro
                // payload; queda tratado como prueba insuficiente/rechazo real.
                return false;
            }
            // The saved side must also be a complete invoice for this same number, so a matching
            // but partial or foreign draft never counts as exact.
            return EsFacturaCompleta(guardado, numero)
                && devuelto != null
                && IgualPayload(guardado, devuelto, true);
        }

        /// <summary>
        /// Comparación estructural de payload. normalizarProveedor solo aplica a evidencia del
        /// proveedor: espacios finales en líneas raíz, nombre del comprador y campos vacíos equivalentes.
        /// </summary>
        internal static bool IgualPayload(JToken enviado, JToken devuelto, bool normalizarProveedor)
        {
            // With provider normalization the token types may differ, because some aliases compare
            // a string with null or with a missing value.
            if (enviado == null || devuelto == null
                || (!normalizarProveedor && enviado.Type != devuelto.Type)) return false;
            var oa = enviado as JObject; var ob = devuelto as JObject;
            if (oa != null && ob != null)
            {
                // Alias del comprador solo cuando forma exactamente el customer proveído.
                var contenedor = oa.Parent as JProperty;
                // True only when this object is the value of a property of the root document, for
                // example the top-level "customer", not a nested one.
                var raizProveida = normalizarProveedor && contenedor != null
                    && contenedor.Parent != null && contenedor.Parent.Parent == null;
                // The union of both name sets means a property present on only one side is still
                // visited, as null on the other, and fails unless an alias accepts it.
                foreach (var nombre in oa.Properties().Select(p => p.Name)
                    .Union(ob.Properties().Select(p => p.Name)))
                {
                    var va = oa[nombre]; var vb = ob[nombre];
                    // Espacios finales tolerados; el resto debe coincidir exactamente.
                    if (normalizarProveedor && nombre == "description"
                        && EsLineaDeFacturaRaiz(oa) && va != null && vb != null
                        && va.Type == JTokenType.String && vb.Type == JTokenType.String)
                    {
                        // Only trailing spaces are dropped; a description that becomes blank or
                        // differs in any other way falls through to the strict comparison.
                        var descA = ((string)va).TrimEnd(' ');
                        var descB = ((string)vb).TrimEnd(' ');
                        if (!string.IsNullOrWhiteSpace(descA)
                            && string.Equals(descA, descB, StringComparison.Ordinal))
                            continue;
                    }
                    // Igual que item.description: notes[].text tolera espacios finales.
                    if (normalizarProveedor && nombre == "text"
                        && EsNotaDeLineaRaiz(oa) && va != null && vb != null
                        && va.Type == JTokenType.String && vb.Type == JTokenType.String)
                    {
                        var notaA = ((string)va).TrimEnd(' ');
                        var notaB = ((string)vb).TrimEnd(' ');
                        if (!string.IsNullOrWhiteSpace(notaA)
                            && string.Equals(notaA, notaB, StringComparison.Ordinal))
                            continue;
                    }
                    // Customer name and trade_name tolerate spaces at both ends, not only at the
                    // end.
                    if (raizProveida && contenedor.Name == "customer"
                        && (nombre == "name" || nombre == "trade_name")
                        && va != null && vb != null
                        && va.Type == JTokenType.String && vb.Type == JTokenType.String)
                    {
                        var a = ((string)va).Trim(' ');
                        var b = ((string)vb).Trim(' ');
                        if (!string.IsNullOrWhiteSpace(a)
                            && string.Equals(a, b, StringComparison.Ordinal)) continue;
                    }
                    // A blank string sent for phone, address or trade_name matches null returned
                    // by the provider, but not the other way round.
                    if (raizProveida && contenedor.Name == "customer"
                        && (nombre == "phone" || nombre == "address" || nombre == "trade_name")
                        && va != null && vb != null
                        && va.Type == JTokenType.String && string.IsNullOrWhiteSpace((string)va)
                        && vb.Type == JTokenType.Null) continue;
                    // A missing type_liability_id sent matches a blank string returned.
                    if (raizProveida && contenedor.Name == "branch_office"
                        && nombre == "type_liability_id" && va == null && vb != null
                        && vb.Type == JTokenType.String && string.IsNullOrWhiteSpace((string)vb)) continue;
                    // The resolution prefix treats an empty string and null as equal in either
                    // direction; a blank string of spaces does not match.
                    if (raizProveida && contenedor.Name == "resolution" && nombre == "prefix"
                        && va != null && vb != null
                        && ((va.Type == JTokenType.String && (string)va == "" && vb.Type == JTokenType.Null)
                            || (va.Type == JTokenType.Null && vb.Type == JTokenType.String && (string)vb == ""))) continue;
                    if (!IgualPayload(va, vb, normalizarProveedor)) return false;
                }
                return true;
            }
            var la = enviado as JArray; var lb = devuelto as JArray;
            if (la != null && lb != null)
            { if (la.Count != lb.Count) return false; for (var i = 0; i < la.Count; i++) if (!IgualPayload(la[i], lb[i], normalizarProveedor)) return false; return true; }
            // Integer and float are compared by value, so 1000 and 1E+3, or 10 and 10.0, are
            // equal.
            var na = enviado.Type == JTokenType.Integer || enviado.Type == JTokenType.Float;
            var nb = devuelto.Type == JTokenType.Integer || devuelto.Type == JTokenType.Float;
            if (na && nb)
            {
                var ta = (string)enviado; var tb = (string)devuelto;
                // El contenido numérico prevalece sobre su representación textual
                // (por ejemplo 1000 frente a 1E+3).
                return ta == tb || decimal.TryParse(ta,
                    NumberStyles.Float,
                    CultureInfo.InvariantCulture, out var da)
                    && decimal.TryParse(tb,
                    NumberStyles.Float,
                    CultureInfo.InvariantCulture, out var db)
                    && da == db;
            }
            // Anything left that is not a pair of scalar values, such as an object against an
            // array, is unequal.
            return enviado is JValue && devuelto is JValue && JToken.DeepEquals(enviado, devuelto);
        }

        /// <summary>
        /// Identifica una línea fiscal raíz: invoice_lines[] bajo el objeto raíz.
        /// Las líneas hijas de note_adjustment_lines[] no usan este alias.
        /// </summary>
        static bool EsLineaDeFacturaRaiz(JObject linea)
        {
            // Walks line to array to "invoice_lines" property to the root object, which must have
            // no parent.
            var item = linea.Parent as JArray;
            var contenedor = item?.Parent as JProperty;
            var raiz = contenedor?.Parent as JObject;
            return contenedor != null && contenedor.Name == "invoice_lines"
                && raiz != null && raiz.Parent == null;
        }

        /// <summary>
        /// Identifica notes[].text de una invoice_line RAÍZ: invoice_lines[].notes[].
        /// Las notes[] de note_adjustment_lines[] no heredan este alias.
        /// </summary>
        static bool EsNotaDeLineaRaiz(JObject nota)
        {
            // Walks note to notes array to line to invoice_lines array to the root;
            // note_adjustment_lines does not match the name check.
            var item = nota.Parent as JArray;
            var notesProp = item?.Parent as JProperty;
            var linea = notesProp?.Parent as JObject;
            var lineasProp = linea?.Parent as JArray;
            var invLinesProp = lineasProp?.Parent as JProperty;
            var raiz = invLinesProp?.Parent as JObject;
            return notesProp != null && notesProp.Name == "notes"
                && invLinesProp != null && invLinesProp.Name == "invoice_lines"
                && raiz != null && raiz.Parent == null;
        }

        /// <summary>
        /// Objects and arrays give null here, so a structured value never passes as text.
        /// </summary>
        static string TextoEscalar(JToken token) => token is JValue ? (string)token : null;

        public static bool EsFacturaCompleta(JObject documento, int numero)
        {
            // number must read exactly as the integer text: 990 matches "990" but not "0990". Date
            // and time joined must parse as yyyy-MM-dd HH:mm:ss, and payable_amount must be zero
            // or more.
            return documento != null && TextoEscalar(documento["number"]) == numero.ToString(CultureInfo.InvariantCulture)
                && (TextoEscalar(documento["type_document_id"]) == "1"
                    || TextoEscalar(documento["type_document_id"]) == "14")
                && TextoEscalar(documento.SelectToken("environment.type_environment_id")) == "1"
                && DateTime.TryParseExact(TextoEscalar(documento["date"]) + " " + TextoEscalar(documento["time"]),
                    "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out _)
                && !string.IsNullOrWhiteSpace(TextoEscalar(documento.SelectToken("customer.identification_number")))
                && decimal.TryParse(TextoEscalar(documento.SelectToken("legal_monetary_totals.payable_amount")),
                    NumberStyles.Number, CultureInfo.InvariantCulture, out var total) && total >= 0
                && documento["invoice_lines"] is JArray lineas && lineas.Count > 0;
        }

        /// <summary>
        /// El intento guardado se conserva intacto salvo consecutivo, código de venta del POS
        /// y fecha actual. Nunca toca montos, líneas, impuestos, cliente, resolución ni tipo
        /// de documento.
        /// </summary>
        public static string ConNumeroYFecha(string original, string prefijo, int numero, DateTime ahora)
        {
            // Strict reading here makes a saved document with duplicates or comments throw instead
            // of being rewritten.
            var documento = LeerEstricto(ConFechaActual(original, ahora));
            // number is written as an integer token, replacing whatever form it had.
            documento["number"] = numero;
            if ((string)documento["type_document_id"] == "14")
            {
                // A POS document without point_sale.sale_code cannot have its sale code proven, so
                // it throws instead of creating one.
                if (!(documento["point_sale"] is JObject pos) || pos["sale_code"] == null)
                    throw new InvalidOperationException("El POS no tiene un código de venta comprobable.");
                // Prefix and number are joined with no separator: "POS" and 15 give "POS15".
                pos["sale_code"] = prefijo + numero.ToString(CultureInfo.InvariantCulture);
            }
            return documento.ToString(Formatting.None);
        }

        public static JObject LeerEstricto(string json)
        {
            if (!(LeerTokenEstricto(json) is JObject documento))
                throw new InvalidOperationException("Se esperaba un objeto JSON.");
            return documento;
        }

        /// <summary>
        /// The document with date and time set to now; a cash payment form (payment_form_id 1)
        /// that declares payment_due_date gets today, as when the document was built. Nothing else
        /// changes.
        /// </summary>
        static string ConFechaActual(string original, DateTime ahora)
        {
            var documento = LeerEstricto(original);
            documento["date"] = ahora.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            documento["time"] = ahora.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            if (documento["payment_forms"] is JArray formas)
                foreach (JObject forma in formas.OfType<JObject>())
                    if (TextoEscalar(forma["payment_form_id"]) == "1" && forma["payment_due_date"] != null)
                        forma["payment_due_date"] = ahora.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            return documento.ToString(Formatting.None);
        }

        /// <summary>
        /// True when the two documents could be the same sale: same buyer (digits only), same
        /// payable amount and the same lines (code and quantity). A document that cannot be read
        /// counts as a possible match, so it is never ignored.
        /// </summary>
        public static bool PuedeSerLaMismaVenta(string json, string otro)
        {
            JObject a, b;
            try { a = Leer(json); b = Leer(otro); }
            catch (Exception) { return true; }
            if (a == null || b == null) return true;
            Func<JObject, string> lineas = d => string.Join(";", ((d["invoice_lines"] as JArray) ?? new JArray())
                .Select(l => TextoEscalar(l["code"]) + "|" + (decimal.TryParse(TextoEscalar(l["invoiced_quantity"]), NumberStyles.Number,
                    CultureInfo.InvariantCulture, out decimal c) ? c.ToString("G29", CultureInfo.InvariantCulture) : TextoEscalar(l["invoiced_quantity"])))
                .OrderBy(x => x, StringComparer.Ordinal));
            Func<JObject, decimal?> total = d => decimal.TryParse(TextoEscalar(d.SelectToken("legal_monetary_totals.payable_amount")),
                NumberStyles.Number, CultureInfo.InvariantCulture, out decimal t) ? t : (decimal?)null;
            return CoincidenciaBorradorSoenac.SoloDigitos(TextoEscalar(a.SelectToken("customer.identification_number")))
                    == CoincidenciaBorradorSoenac.SoloDigitos(TextoEscalar(b.SelectToken("customer.identification_number")))
                && total(a) == total(b) && lineas(a) == lineas(b);
        }
        /// <summary>
        /// No usa JObject.Parse porque Json.NET acepta duplicados con last-value-wins y
        /// puede fiscalizar un documento distinto del que el backend de soporte compara.
        /// </summary>
        internal static JToken LeerTokenEstricto(string json)
        {
            try
            {
                // One set of property names per open object and null per open array, so duplicates
                // are checked only among siblings of the same object. Names are compared ignoring
                // case, so "Number" and "number" in one object also count as repeated.
                var stack = new Stack<HashSet<string>>();
                using (var validador = new JsonTextReader(new System.IO.StringReader(json ?? "")))
                {
                    // Fechas como texto y números como decimal para no alterar el contenido.
                    validador.DateParseHandling = DateParseHandling.None;
                    validador.FloatParseHandling = FloatParseHandling.Decimal;
                    // Depth past 64 makes the reader throw a JsonException, which ends up as the
                    // same InvalidOperationException as any other unreadable document.
                    validador.MaxDepth = 64;
                    while (validador.Read())
                    {
                        if (validador.TokenType == JsonToken.Comment)
                            throw new InvalidOperationException("El documento contiene comentarios y requiere revisión.");
                        if (validador.TokenType == JsonToken.StartObject)
                            stack.Push(new HashSet<string>(StringComparer.OrdinalIgnoreCase));
                        else if (validador.TokenType == JsonToken.StartArray)
                            stack.Push(null);
                        else if (validador.TokenType == JsonToken.EndObject
                            || validador.TokenType == JsonToken.EndArray)
                            stack.Pop();
                        else if (validador.TokenType == JsonToken.PropertyName
                            && !stack.Peek().Add((string)validador.Value))
                            throw new InvalidOperationException("El documento contiene propiedades repetidas; requiere revisión de soporte.");
                    }
                }
                // The second pass reads the same text again; it is reached only when the first
                // pass found no comment and no repeated name.
                using (var reader = new JsonTextReader(new System.IO.StringReader(json ?? "")))
                {
                    // La lectura final reutiliza la misma política, después de confirmar
                    // que no existe ninguna propiedad duplicada.
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Decimal;
                    return JToken.ReadFrom(reader);
                }
            }
            catch (JsonException)
            {
                // Every parse failure leaves as InvalidOperationException, which is the only
                // exception Leer and PayloadExacto catch.
                throw new InvalidOperationException("El documento guardado no es un JSON válido y comprobable.");
            }
        }

        /// <summary>
        /// Returns null instead of throwing, so an unreadable saved JSON makes EsFacturaCompleta
        /// false and PayloadExacto reject it.
        /// </summary>
        static JObject Leer(string json)
        {
            try { return LeerEstricto(json); }
            catch (InvalidOperationException) { return null; }
        }
    }
}
