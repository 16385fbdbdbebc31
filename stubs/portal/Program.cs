// Stand-in for the vendor portal API (not reachable here): a small HTTP server on 127.0.0.1.
// - service-packages/validate is the paid-package check: every package answers unpaid. Only a
//   test's own call to POST /test/packages (never made by the program) may mark one as paid.
// - product-search/embeddings and product-search/meaning do their work from the request (text
//   vectors by feature hashing; a product matches when it holds every word of the query), and
//   only for a paid "ai" package, as the portal does.
// - customer-mail/link answers the customer page link for the invoice, client and mail sent.
// - sync/estado and sync/items take the product sync agent's ingest key (Bearer snk_...): items
//   are kept per key by type and origin key, each batch answers how many were accepted or
//   rejected (and why), and the watermark is the latest modification date accepted so far.
// Start: dotnet run --project stubs/portal -- --port 5082
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

int puerto = args.Length == 2 && args[0] == "--port" ? int.Parse(args[1], CultureInfo.InvariantCulture) : 5082;
var pagados = new Dictionary<string, DateTimeOffset>(); // clientId|feature -> pagado hasta
var sincronizados = new Dictionary<string, (Dictionary<string, JsonObject> Items, DateTime? Marca)>(); // llave snk_ -> ítems y marca de agua
var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.UseUrls("http://127.0.0.1:" + puerto);
var app = builder.Build();

app.Use(async (ctx, siguiente) =>
{
    // The program sends its 64-hex access key as bearer (its snk_ ingest key on sync/); anything else is refused.
    if (!ctx.Request.Path.StartsWithSegments("/test") &&
        !Regex.IsMatch(ctx.Request.Headers.Authorization.ToString(), ctx.Request.Path.StartsWithSegments("/api/sync") ? @"\ABearer snk_\S+\z" : @"\ABearer [A-Fa-f0-9]{64}\z"))
    {
        ctx.Response.StatusCode = 401;
        await ctx.Response.WriteAsJsonAsync(new { code = "UNAUTHORIZED" });
        return;
    }
    await siguiente();
});

app.MapPost("/test/packages", async (HttpRequest req) =>
{
    JsonObject c = await Leer(req);
    string cliente = (string)c?["clientId"], paquete = (string)c?["feature"];
    if (cliente == null || paquete == null) return Results.BadRequest(new { code = "INVALID_REQUEST" });
    lock (pagados)
    {
        if ((bool?)c["paid"] == true) pagados[cliente + "|" + paquete] = DateTimeOffset.UtcNow.AddDays(1);
        else pagados.Remove(cliente + "|" + paquete);
    }
    return Results.Ok(new { clientId = cliente, feature = paquete, paid = (bool?)c["paid"] == true });
});

app.MapPost("/api/service-packages/validate", async (HttpRequest req) =>
{
    JsonObject c = await Leer(req);
    if (c == null || (string)c["clientId"] == null || (string)c["feature"] == null) return Results.Json(new { code = "INVALID_REQUEST" }, statusCode: 422);
    return Results.Json(Permiso((string)c["clientId"], (string)c["feature"]));
});

app.MapPost("/api/product-search/embeddings", async (HttpRequest req) =>
{
    JsonObject c = await Leer(req);
    JsonArray textos = c?["texts"] as JsonArray;
    if (textos == null || textos.Count == 0 || textos.Count > 256) return Results.Json(new { code = "AI_REQUEST_INVALID" }, statusCode: 422);
    JsonObject permiso = Permiso((string)c["clientId"], "ai");
    if ((bool)permiso["allowed"] != true) return Results.Json(new { code = (string)permiso["code"] }, statusCode: 403);
    var vectores = new JsonArray(textos.Select(t => (JsonNode)new JsonArray(Vector((string)t ?? "").Select(v => (JsonNode)v).ToArray())).ToArray());
    return Results.Json(new JsonObject { ["model"] = "text-embedding-3-small", ["dimensions"] = 384, ["permission"] = permiso, ["vectors"] = vectores });
});

app.MapPost("/api/product-search/meaning", async (HttpRequest req) =>
{
    JsonObject c = await Leer(req);
    JsonArray productos = c?["products"] as JsonArray;
    string consulta = (string)c?["query"];
    if (productos == null || string.IsNullOrWhiteSpace(consulta)) return Results.Json(new { code = "AI_REQUEST_INVALID" }, statusCode: 422);
    JsonObject permiso = Permiso((string)c["clientId"], "ai");
    if ((bool)permiso["allowed"] != true) return Results.Json(new { code = (string)permiso["code"] }, statusCode: 403);
    string[] palabras = Palabras(consulta).Where(p => p.Length > 1).ToArray();
    string estado; int[] ids = new int[0];
    if (palabras.Any(p => p is "factura" or "facturas" or "recibo" or "remision" or "cotizacion")) estado = "documents";
    else if (palabras.Length == 0) estado = "clarify";
    else
    {
        ids = productos.OfType<JsonObject>().Where(p =>
        {
            var texto = new HashSet<string>(Palabras((string)p["name"] + " " + (string)p["reference"] + " " + (string)p["description"]));
            return palabras.All(texto.Contains);
        }).Select(p => (int)p["id"]).ToArray();
        estado = ids.Length > 0 ? "match" : "none";
    }
    return Results.Json(new JsonObject { ["policy"] = "meaning-v1", ["permission"] = permiso, ["decision"] = new JsonObject { ["status"] = estado, ["ids"] = new JsonArray(ids.Select(i => (JsonNode)i).ToArray()) } });
});

app.MapPost("/api/customer-mail/link", async (HttpRequest req) =>
{
    JsonObject c = await Leer(req);
    long cliente = (long?)c?["client_id"] ?? 0, factura = (long?)c?["invoice_id"] ?? 0;
    string correo = ((string)c?["email"] ?? "").Trim();
    if (cliente <= 1 || factura <= 0 || !Regex.IsMatch(correo, @"\A[^@\s]+@[^@\s]+\.[^@\s]+\z")) return Results.Json(new { code = "INVALID_REQUEST" }, statusCode: 422);
    string llave = req.Headers.Authorization.ToString().Substring(7);
    string huella = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(llave + "|" + cliente + "|" + factura + "|" + correo.ToLowerInvariant()))).ToLowerInvariant();
    return Results.Json(new { page_link = "https://portal.example/cliente#" + huella });
});

app.MapGet("/api/sync/estado", (HttpRequest req) =>
{
    DateTime? marca;
    lock (sincronizados) marca = sincronizados.TryGetValue(req.Headers.Authorization.ToString().Substring(7), out var guardado) ? guardado.Marca : null;
    return Results.Json(new JsonObject { ["MarcaAgua"] = marca?.ToString("o", CultureInfo.InvariantCulture), ["VersionContratoServidor"] = "1" });
});

app.MapPost("/api/sync/items", async (HttpRequest req) =>
{
    JsonObject c = await Leer(req);
    JsonArray items = c?["Items"] as JsonArray;
    if (items == null) return Results.Json(new { code = "INVALID_REQUEST" }, statusCode: 422);
    string llave = req.Headers.Authorization.ToString().Substring(7);
    var errores = new JsonArray();
    int aceptados = 0;
    lock (sincronizados)
    {
        var guardado = sincronizados.TryGetValue(llave, out var g) ? g : (new Dictionary<string, JsonObject>(), null);
        foreach (JsonNode nodo in items)
        {
            JsonObject item = nodo as JsonObject ?? new JsonObject();
            string clave = item["ClaveOrigen"]?.ToString(), tipo = item["TipoItem"]?.ToString();
            bool conFecha = DateTime.TryParse(item["FechaModificacionOrigen"]?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime fecha);
            string error = tipo != "1" && tipo != "2" ? "TipoItem debe ser 1 (producto) o 2 (servicio)"
                : string.IsNullOrWhiteSpace(clave) ? "falta ClaveOrigen"
                : string.IsNullOrWhiteSpace(item["Nombre"]?.ToString()) ? "falta Nombre"
                : item["PrecioVenta"] != null && !(item["PrecioVenta"] is JsonValue v && v.TryGetValue(out decimal precio) && precio >= 0) ? "PrecioVenta inválido"
                : !conFecha ? "FechaModificacionOrigen inválida"
                : null;
            if (error != null) { errores.Add("Ítem " + tipo + "/" + clave + ": " + error); continue; }
            guardado.Items[tipo + "|" + clave] = (JsonObject)item.DeepClone();
            if (guardado.Marca == null || fecha > guardado.Marca) guardado.Marca = fecha;
            aceptados++;
        }
        sincronizados[llave] = guardado;
        return Results.Json(new JsonObject
        {
            ["Recibidos"] = items.Count, ["Aceptados"] = aceptados, ["Rechazados"] = items.Count - aceptados, ["Errores"] = errores,
            ["MarcaAgua"] = guardado.Marca?.ToString("o", CultureInfo.InvariantCulture)
        });
    }
});

app.Run();

JsonObject Permiso(string cliente, string paquete)
{
    DateTimeOffset hasta;
    bool pagado;
    lock (pagados) pagado = pagados.TryGetValue(cliente + "|" + paquete, out hasta) && hasta > DateTimeOffset.UtcNow;
    return new JsonObject
    {
        ["allowed"] = pagado, ["code"] = pagado ? "ALLOWED" : "PACKAGE_NOT_PAID", ["feature"] = paquete,
        ["checkedAt"] = DateTimeOffset.UtcNow.ToString("o"), ["validUntil"] = pagado ? hasta.ToString("o") : null
    };
}

static async Task<JsonObject> Leer(HttpRequest req)
{
    try { return await JsonNode.ParseAsync(req.Body) as JsonObject; }
    catch (System.Text.Json.JsonException) { return null; }
}

// Words in lower case without accents.
static IEnumerable<string> Palabras(string texto)
{
    var limpio = new StringBuilder();
    foreach (char ch in (texto ?? "").Normalize(NormalizationForm.FormD).ToLowerInvariant())
        if (CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark) limpio.Append(char.IsLetterOrDigit(ch) ? ch : ' ');
    return limpio.ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries);
}

// 384-dimension unit vector: each word and each 3-letter piece adds +-1 at a hashed position.
static float[] Vector(string texto)
{
    var v = new float[384];
    foreach (string palabra in Palabras(texto))
    {
        string marcada = "#" + palabra + "#";
        var piezas = new List<string> { palabra };
        for (int i = 0; i + 3 <= marcada.Length; i++) piezas.Add(marcada.Substring(i, 3));
        foreach (string pieza in piezas)
        {
            byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes(pieza));
            v[BitConverter.ToUInt16(h, 0) % 384] += (h[2] & 1) == 0 ? 1f : -1f;
        }
    }
    double largo = Math.Sqrt(v.Sum(x => (double)x * x));
    if (largo == 0) { v[0] = 1f; return v; }
    return v.Select(x => (float)(x / largo)).ToArray();
}
