// Stand-in for the update server (not reachable here): a small HTTP server on 127.0.0.1 that
// answers the program's update check from the request. It knows at most one release, given at
// start (--version V --archivo FILE --anio YEAR), served under /downloads with its real size and
// SHA-256, so the program's own download checks apply. Update years are paid: every client answers
// without bought years (no access) unless a test's own call to POST /test/anios sets one.
// Start: dotnet run --project stubs/update -- --port 5083 [--version 2.0.0 --archivo pkg.zip --anio 2026]
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

int puerto = 5083, anio = DateTime.Today.Year;
string version = null, archivo = null;
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port") puerto = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
    else if (args[i] == "--version") version = args[i + 1];
    else if (args[i] == "--archivo") archivo = Path.GetFullPath(args[i + 1]);
    else if (args[i] == "--anio") anio = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
    else throw new ArgumentException("Argumento desconocido: " + args[i]);
}
if ((version == null) != (archivo == null)) throw new ArgumentException("--version y --archivo van juntos.");
var comprados = new Dictionary<string, HashSet<int>>(); // nit -> años de actualizaciones comprados
var descargas = new List<JsonObject>();
var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.UseUrls("http://127.0.0.1:" + puerto);
var app = builder.Build();

app.MapPost("/test/anios", async (HttpRequest req) =>
{
    JsonObject c = await Leer(req);
    string nit = Nit((string)c?["nit"]);
    if (nit == null || c["anio"] == null) return Results.BadRequest(new { error = "nit y anio son obligatorios" });
    lock (comprados) { if (!comprados.ContainsKey(nit)) comprados[nit] = new HashSet<int>(); comprados[nit].Add((int)c["anio"]); }
    return Results.Ok(new { nit, anio = (int)c["anio"] });
});

app.MapPost("/api/update/check", async (HttpRequest req) =>
{
    JsonObject c = await Leer(req);
    string nit = Nit((string)c?["nit"]);
    Version actual;
    if (nit == null) return Results.Json(new { error = "Cliente no encontrado: el NIT no está registrado." });
    if (!Version.TryParse((string)c["versionActual"], out actual)) return Results.Json(new { error = "Versión actual inválida." });
    List<int> anios;
    lock (comprados) anios = comprados.TryGetValue(nit, out var a) ? a.OrderBy(x => x).ToList() : new List<int>();
    var respuesta = new JsonObject { ["hayActualizacion"] = false, ["tieneAcceso"] = anios.Contains(anio), ["anioPublicacion"] = anio, ["aniosComprados"] = new JsonArray(anios.Select(x => (JsonNode)x).ToArray()) };
    if (version != null && Version.Parse(version) > actual)
    {
        respuesta["hayActualizacion"] = true;
        respuesta["nuevaVersion"] = version;
        respuesta["urlDescarga"] = "http://127.0.0.1:" + puerto + "/downloads/" + Path.GetFileName(archivo);
        respuesta["tamanoArchivo"] = new FileInfo(archivo).Length;
        using (var flujo = File.OpenRead(archivo)) respuesta["hashSHA256"] = Convert.ToHexString(SHA256.HashData(flujo)).ToLowerInvariant();
        respuesta["esObligatoria"] = false;
        respuesta["changelog"] = "Versión " + version + ".";
    }
    return Results.Json(respuesta);
});

app.MapPost("/api/descargas/registrar", async (HttpRequest req) =>
{
    JsonObject c = await Leer(req);
    if (Nit((string)c?["nit"]) == null || (string)c["versionDescargada"] == null) return Results.Json(new { error = "nit y versionDescargada son obligatorios" }, statusCode: 422);
    lock (descargas) descargas.Add(c);
    return Results.Ok(new { registrado = true });
});

app.MapGet("/downloads/{nombre}", (string nombre) =>
    archivo != null && nombre == Path.GetFileName(archivo) ? Results.File(archivo, "application/octet-stream") : Results.NotFound());

app.Run();

static string Nit(string texto)
{
    string limpio = Regex.Replace(texto ?? "", @"[.\s-]", "");
    return Regex.IsMatch(limpio, @"\A[0-9]{6,20}\z") ? limpio : null;
}

static async Task<JsonObject> Leer(HttpRequest req)
{
    try { return await JsonNode.ParseAsync(req.Body) as JsonObject; }
    catch (System.Text.Json.JsonException) { return null; }
}
