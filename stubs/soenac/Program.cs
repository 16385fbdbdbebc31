// Stand-in for the SOENAC e-invoicing API (not reachable here): a small HTTP server on 127.0.0.1
// that does the work from each request. It checks the bearer token and the required fields
// (422 with Laravel-style errors), numbers the document from its resolution, computes the
// CUFE/CUDE/CUNE as a SHA-384 of the document's fields, applies a few DIAN rules (number in
// range, number already processed, lines adding up), keeps every attempt and answers in the JSON
// shape the program reads; credit notes (credit-note, pos/credit-note) must reference a kept
// accepted invoice by number and CUFE/CUDE and get a CUDE with the software PIN; /logs returns
// the kept attempts, /logs/export lists them as a workbook, /mail/send accepts the mail request
// of a kept document.
// Start: dotnet run --project stubs/soenac -- --port 5081 --token TOKEN --nit 900123456
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using ClosedXML.Excel;

// Every route first passes one bearer-token check. Each document route then validates its required
// fields, and Estado.Procesar, under a single lock, numbers the document, checks it against the
// attempts kept so far and stores it. Nothing is submitted to DIAN, so whether a document is
// accepted depends only on these checks and on what this process has kept since it started, which
// is lost when it exits.
var opciones = Opciones.Leer(args);
var estado = new Estado(opciones);
var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.UseUrls("http://127.0.0.1:" + opciones.Puerto);
var app = builder.Build();

app.Use(async (ctx, siguiente) =>
{
    // Every route needs "Authorization: Bearer <token>" with a token this server was started with.
    string cabecera = ctx.Request.Headers.Authorization.ToString();
    if (!cabecera.StartsWith("Bearer ", StringComparison.Ordinal) || !opciones.Tokens.Contains(cabecera.Substring(7).Trim()))
    {
        ctx.Response.StatusCode = 401;
        await ctx.Response.WriteAsJsonAsync(new { message = "Unauthenticated." });
        return;
    }
    await siguiente();
});

app.MapPut("/api/ubl2.1/config/environment", async (HttpRequest req) =>
{
    JsonObject cuerpo = await Leer(req);
    if (cuerpo == null) return Invalido(new() { ["body"] = "El cuerpo debe ser un objeto JSON." });
    var errores = Faltantes(cuerpo, "type_environment_id", "id", "pin");
    if (cuerpo["certificate"] != null && cuerpo["password"] == null) errores["password"] = "El campo password es obligatorio cuando certificate está presente.";
    if (errores.Count > 0) return Invalido(errores);
    // The certificate content and password are never read: any certificate gives back a fixed
    // record named certificado.p12.
    return Results.Json(estado.ConfigurarAmbiente(cuerpo));
});

app.MapGet("/api/ubl2.1/config/{nit}", (string nit) =>
    nit == opciones.Nit ? Results.Json(estado.Empresa()) : Results.Json(new { message = "No query results for model [Company]." }, statusCode: 404));

app.MapPost("/api/ubl2.1/invoice", async (HttpRequest req) => await Documento(req, "invoice"));
app.MapPost("/api/ubl2.1/pos", async (HttpRequest req) => await Documento(req, "pos"));
app.MapPost("/api/ubl2.1/credit-note", async (HttpRequest req) => await Documento(req, "nc"));
app.MapPost("/api/ubl2.1/pos/credit-note", async (HttpRequest req) => await Documento(req, "posnc"));
// The testSetId segment is ignored, and only types 102 and 103 are handled; any other type gets a
// 404.
app.MapPost("/api/payroll/{tipo}/{testSetId}", async (HttpRequest req, string tipo) =>
    tipo == "102" || tipo == "103" ? await Documento(req, "payroll" + tipo) : Results.NotFound());

app.MapPost("/api/ubl2.1/logs/export", async (HttpRequest req) =>
{
    JsonObject cuerpo = await Leer(req);
    if (cuerpo == null) return Invalido(new() { ["body"] = "El cuerpo debe ser un objeto JSON." });
    var errores = Faltantes(cuerpo, "start_date", "end_date");
    if (errores.Count > 0) return Invalido(errores);
    DateTime desde, hasta;
    if (!DateTime.TryParseExact((string)cuerpo["start_date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out desde) ||
        !DateTime.TryParseExact((string)cuerpo["end_date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out hasta))
        return Invalido(new() { ["start_date"] = "Las fechas deben tener el formato Y-m-d." });
    return Results.File(estado.Exportar(desde, hasta), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "logs.xlsx");
});

app.MapPost("/api/ubl2.1/logs/{documento}", (string documento) => Results.Json(estado.Logs(documento)));

app.MapPost("/api/ubl2.1/mail/send/{uuid}", async (HttpRequest req, string uuid) =>
{
    JsonObject cuerpo = await Leer(req);
    if (cuerpo == null) return Invalido(new() { ["body"] = "El cuerpo debe ser un objeto JSON." });
    JsonArray para = cuerpo["to"] as JsonArray;
    var errores = new Dictionary<string, string>();
    if (para == null || para.Count == 0) errores["to"] = "El campo to es obligatorio.";
    else for (int i = 0; i < para.Count; i++)
    {
        string correo = para[i] is JsonObject o ? (string)o["email"] : para[i]?.GetValueKind() == JsonValueKind.String ? (string)para[i] : null;
        if (correo == null || correo.IndexOf('@') < 1 || correo.IndexOf('@') == correo.Length - 1) errores["to." + i + ".email"] = "El campo to." + i + ".email debe ser una dirección de correo válida.";
    }
    if (errores.Count > 0) return Invalido(errores);
    // No mail is sent; the recipients are only written into mail_sending_message of the last
    // accepted attempt with that uuid.
    string numero = estado.RegistrarCorreo(uuid, para);
    return numero == null
        ? Results.Json(new { message = "No query results for model [Document]." }, statusCode: 404)
        : Results.Json(new { success = true, message = "Correo electrónico del documento " + numero + " enviado a " + para.Count + " destinatario(s)." });
});

app.Run();

async Task<IResult> Documento(HttpRequest req, string clase)
{
    JsonObject cuerpo = await Leer(req);
    if (cuerpo == null) return Invalido(new() { ["body"] = "El cuerpo debe ser un objeto JSON." });
    var errores = clase.StartsWith("payroll")
        ? Faltantes(cuerpo, "xml_sequence_number.number", "xml_sequence_number.prefix", "period.issue_date", "employee.identification_number", "accrued_total", "deductions_total", "total")
        : Faltantes(cuerpo, "number", "date", "time", "customer.identification_number", "customer.name", "legal_monetary_totals.payable_amount", "legal_monetary_totals.line_extension_amount", Estado.Lineas(clase));
    if (clase == "invoice") errores = Union(errores, Faltantes(cuerpo, "resolution_id"));
    if (clase == "pos") errores = Union(errores, Faltantes(cuerpo, "resolution.prefix", "resolution.from", "resolution.to", "environment.pin"));
    if (clase.EndsWith("nc")) errores = Union(errores, Faltantes(cuerpo, "resolution.prefix", "billing_reference.number", "billing_reference.uuid", "billing_reference.issue_date", "discrepancy_response.correction_concept_id"));
    if (clase == "posnc") errores = Union(errores, Faltantes(cuerpo, "environment.pin"));
    if (!clase.StartsWith("payroll") && cuerpo[Estado.Lineas(clase)] is JsonArray lineas && lineas.Count == 0) errores[Estado.Lineas(clase)] = "El campo " + Estado.Lineas(clase).Replace('_', ' ') + " debe tener al menos 1 elementos.";
    if (clase == "invoice" && errores.Count == 0 && estado.Resolucion((int)Estado.Numero(cuerpo["resolution_id"])) == null)
        errores["resolution_id"] = "El campo resolution id seleccionado es inválido.";
    if (errores.Count > 0) return Invalido(errores);
    return Results.Json(estado.Procesar(cuerpo, clase));
}

static async Task<JsonObject> Leer(HttpRequest req)
{
    try { return await JsonNode.ParseAsync(req.Body) as JsonObject; }
    catch (JsonException) { return null; }
}

static IResult Invalido(Dictionary<string, string> errores)
{
    var lista = new JsonObject();
    foreach (var e in errores) lista[e.Key] = new JsonArray(e.Value);
    return Results.Json(new JsonObject { ["message"] = "The given data was invalid.", ["errors"] = lista }, statusCode: 422);
}

static Dictionary<string, string> Faltantes(JsonObject cuerpo, params string[] rutas)
{
    var errores = new Dictionary<string, string>();
    foreach (string ruta in rutas)
    {
        JsonNode nodo = Nodo(cuerpo, ruta);
        if (nodo == null || (nodo.GetValueKind() == JsonValueKind.String && string.IsNullOrWhiteSpace((string)nodo)))
            errores[ruta] = "El campo " + ruta.Replace('_', ' ') + " es obligatorio.";
    }
    return errores;
}

static Dictionary<string, string> Union(Dictionary<string, string> a, Dictionary<string, string> b)
{
    foreach (var e in b) a[e.Key] = e.Value;
    return a;
}

static JsonNode Nodo(JsonNode raiz, string ruta)
{
    JsonNode nodo = raiz;
    foreach (string parte in ruta.Split('.')) nodo = nodo is JsonObject o ? o[parte] : null;
    return nodo;
}

sealed class Opciones
{
    public int Puerto = 5081;
    public HashSet<string> Tokens = new HashSet<string>(StringComparer.Ordinal);
    public string Nit = "900123456";

    public static Opciones Leer(string[] args)
    {
        var o = new Opciones();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") o.Puerto = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
            else if (args[i] == "--token") o.Tokens.Add(args[i + 1]);
            else if (args[i] == "--nit") o.Nit = args[i + 1];
            else throw new ArgumentException("Argumento desconocido: " + args[i]);
        }
        if (o.Tokens.Count == 0) throw new ArgumentException("Falta --token: el token que el programa envía (ParametrosSistema.TokenSoenac).");
        return o;
    }
}

/// <summary>Lo que el servidor guarda mientras corre: ambiente, resoluciones y cada intento recibido.</summary>
sealed class Estado
{
    private readonly object candado = new object();
    private readonly Opciones opciones;
    private readonly List<JsonObject> intentos = new List<JsonObject>();
    private readonly List<(JsonObject Entrada, DateTime Recibido)> registro = new List<(JsonObject, DateTime)>();
    private int ambiente = 1;
    private JsonObject software = new JsonObject { ["id"] = 1, ["identifier"] = "", ["pin"] = "" };
    private readonly JsonArray resoluciones;

    public Estado(Opciones opciones)
    {
        this.opciones = opciones;
        // These three resolutions are fixed at startup, with technical keys taken from a SHA-1 of
        // the NIT and the resolution number, rather than resolutions issued by DIAN.
        resoluciones = new JsonArray(
            Resolucion(1, 1, "SETP", "18760000001", 990000000, 995000000),
            Resolucion(2, 1, "FE", "18764000000101", 1, 100000),
            Resolucion(3, 12, "DS", "18764000000102", 1, 100000));
    }

    private JsonObject Resolucion(int id, int tipo, string prefijo, string numero, long desde, long hasta)
    {
        string fecha = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        return new JsonObject
        {
            ["id"] = id, ["type_document_id"] = tipo, ["prefix"] = prefijo, ["resolution"] = numero,
            ["resolution_date"] = fecha, ["technical_key"] = Hex(SHA1.HashData(Encoding.UTF8.GetBytes(opciones.Nit + numero))),
            ["from"] = desde, ["to"] = hasta, ["date_from"] = fecha,
            ["date_to"] = DateTime.Today.AddYears(2).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["deleted_at"] = null, ["created_at"] = fecha, ["updated_at"] = fecha, ["number"] = desde, ["next_consecutive"] = desde.ToString(CultureInfo.InvariantCulture)
        };
    }

    public JsonObject Resolucion(int id)
    {
        lock (candado) return resoluciones.OfType<JsonObject>().FirstOrDefault(r => (int)r["id"] == id);
    }

    public JsonObject ConfigurarAmbiente(JsonObject cuerpo)
    {
        lock (candado)
        {
            ambiente = (int)Numero(cuerpo["type_environment_id"]);
            string ahora = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            software = new JsonObject { ["id"] = 1, ["identifier"] = cuerpo["id"].ToString(), ["pin"] = cuerpo["pin"].ToString(), ["url"] = null, ["deleted_at"] = null, ["created_at"] = ahora, ["updated_at"] = ahora };
            return new JsonObject
            {
                ["type_environment_id"] = ambiente,
                ["software"] = software.DeepClone(),
                ["certificate"] = cuerpo["certificate"] == null ? null : new JsonObject { ["id"] = 1, ["name"] = "certificado.p12", ["deleted_at"] = null, ["created_at"] = ahora, ["updated_at"] = ahora },
                ["resolutions"] = resoluciones.DeepClone()
            };
        }
    }

    public JsonObject Empresa()
    {
        lock (candado) return new JsonObject { ["identification_number"] = opciones.Nit, ["type_environment_id"] = ambiente, ["software"] = software.DeepClone() };
    }

    /// <summary>Numera, valida contra las reglas, calcula el código único y guarda el intento.</summary>
    public JsonObject Procesar(JsonObject cuerpo, string clase)
    {
        lock (candado)
        {
            bool nomina = clase.StartsWith("payroll");
            long numero = (long)Numero(nomina ? cuerpo["xml_sequence_number"]["number"] : cuerpo["number"]);
            JsonObject resolucion = clase == "invoice" ? Resolucion((int)Numero(cuerpo["resolution_id"]))
                : clase == "pos" || clase.EndsWith("nc") ? (JsonObject)cuerpo["resolution"] : null;
            string prefijo = nomina ? (string)cuerpo["xml_sequence_number"]["prefix"] : (string)resolucion["prefix"];
            string documento = prefijo + numero.ToString(CultureInfo.InvariantCulture);
            int tipoAmbiente = cuerpo["environment"]?["type_environment_id"] != null ? (int)Numero(cuerpo["environment"]["type_environment_id"]) : ambiente;

            var reglas = new List<string>();
            if (resolucion != null && !clase.EndsWith("nc") && (numero < (long)Numero(resolucion["from"]) || numero > (long)Numero(resolucion["to"])))
                reglas.Add("Regla: FAD05b, Rechazo: El número " + documento + " no está dentro del rango de numeración autorizado.");
            if (intentos.Any(i => (bool?)i["is_valid"] == true && (string)i["number"] == documento && (string)i["class"] == Clase(clase)))
                reglas.Add("Regla: 90, Rechazo: Documento procesado anteriormente.");
            if (clase.EndsWith("nc") && !intentos.Any(i => (bool?)i["is_valid"] == true && (string)i["number"] == cuerpo["billing_reference"]["number"].ToString() &&
                    (string)i["uuid"] == cuerpo["billing_reference"]["uuid"].ToString() && (string)i["class"] is "Invoice" or "PosElectronicInvoice"))
                reglas.Add("Regla: CBF04, Rechazo: El documento referenciado " + cuerpo["billing_reference"]["number"] + " no existe o su CUFE/CUDE no coincide.");
            if (!nomina)
            {
                decimal lineas = ((JsonArray)cuerpo[Lineas(clase)]).Sum(l => Numero(l?["line_extension_amount"]));
                if (Math.Abs(lineas - Numero(cuerpo["legal_monetary_totals"]["line_extension_amount"])) > 1m)
                    reglas.Add("Regla: FAU04, Rechazo: El valor bruto no es la suma de los valores de las líneas.");
            }

            string fecha = nomina ? (string)cuerpo["period"]["issue_date"] : (string)cuerpo["date"];
            string hora = nomina ? DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture) : (string)cuerpo["time"];
            var campos = nomina ? CamposCune(cuerpo, documento, fecha, hora, tipoAmbiente, clase) : CamposCufe(cuerpo, documento, fecha, hora, tipoAmbiente, clase, resolucion);
            string codigo = Hex(SHA384.HashData(Encoding.UTF8.GetBytes(string.Concat(campos.Select(c => c.Value)))));
            bool valido = reglas.Count == 0;
            string total = nomina ? Monto(cuerpo["total"]) : Monto(cuerpo["legal_monetary_totals"]["payable_amount"]);
            string cliente = nomina ? cuerpo["employee"]["identification_number"].ToString() : cuerpo["customer"]["identification_number"].ToString();
            string qrData = "NumFac: " + documento + "\nFecFac: " + fecha + "\nHorFac: " + hora + "-05:00\nNitFac: " + opciones.Nit +
                "\nDocAdq: " + cliente + "\nValTolFac: " + total + "\nCUFE: " + codigo + "\nQRCode: https://catalogo-vpfe.dian.gov.co/document/searchqr?documentkey=" + codigo;
            // This XML is a short made-up document holding the number, code, dates and total, not
            // a UBL 2.1 invoice, and the signature field below is only a SHA-256 hash of it, not
            // the XML digital signature that DIAN requires.
            string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Documento clase=\"" + Clase(clase) + "\"><ID>" + documento + "</ID><UUID>" + codigo +
                "</UUID><IssueDate>" + fecha + "</IssueDate><IssueTime>" + hora + "-05:00</IssueTime><Total>" + total + "</Total></Documento>";
            string nombre = (nomina ? "nie" : clase.EndsWith("nc") ? "nc" : clase == "pos" ? "pos" : "fv") + opciones.Nit.PadLeft(10, '0') + "000" + DateTime.Now.ToString("yy") + (intentos.Count + 1).ToString("D8");

            var entrada = new JsonObject
            {
                ["is_valid"] = valido,
                ["is_restored"] = false,
                ["algorithm"] = nomina ? "CUNE-SHA384" : clase == "invoice" ? "CUFE-SHA384" : "CUDE-SHA384",
                ["class"] = Clase(clase),
                ["number"] = documento,
                ["uuid"] = valido ? codigo : null,
                ["issue_date"] = fecha + " " + hora,
                ["expedition_date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                ["zip_key"] = Guid.NewGuid().ToString(),
                ["status_code"] = valido ? "00" : "99",
                ["status_description"] = valido ? "Procesado Correctamente." : "Validación contiene errores en campos mandatorios.",
                ["status_message"] = valido ? "La " + Descripcion(clase) + " " + documento + ", ha sido autorizada." : "Documento con errores en campos mandatorios.",
                ["mail_sending_message"] = null,
                ["errors_messages"] = new JsonArray(reglas.Select(r => (JsonNode)r).ToArray()),
                ["xml_name"] = nombre + ".xml",
                ["zip_name"] = "z" + nombre + ".zip",
                ["signature"] = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(xml))),
                ["qr_code"] = null,
                ["qr_data"] = valido ? qrData : null,
                ["qr_link"] = valido ? "https://catalogo-vpfe.dian.gov.co/document/searchqr?documentkey=" + codigo : null,
                ["pdf_download_link"] = null,
                ["xml_base64_bytes"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)),
                ["application_response_base64_bytes"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("<ApplicationResponse><ResponseCode>" + (valido ? "02" : "04") + "</ResponseCode><UUID>" + codigo + "</UUID></ApplicationResponse>")),
                ["attached_document_base64_bytes"] = valido ? Convert.ToBase64String(Encoding.UTF8.GetBytes("<AttachedDocument><ParentDocumentID>" + documento + "</ParentDocumentID><UUID>" + codigo + "</UUID></AttachedDocument>")) : null,
                ["pdf_base64_bytes"] = null,
                ["zip_base64_bytes"] = null,
                ["type_environment_id"] = tipoAmbiente,
                ["payload"] = cuerpo.DeepClone()
            };
            intentos.Add(entrada);
            registro.Add((entrada, DateTime.Now));
            return (JsonObject)entrada.DeepClone();
        }
    }

    /// <summary>Campos del CUFE (factura) o CUDE (POS, notas crédito) en el orden del anexo técnico.</summary>
    private List<KeyValuePair<string, string>> CamposCufe(JsonObject cuerpo, string documento, string fecha, string hora, int tipoAmbiente, string clase, JsonObject resolucion)
    {
        var impuestos = new Dictionary<int, decimal> { [1] = 0m, [4] = 0m, [3] = 0m };
        foreach (JsonNode linea in (JsonArray)cuerpo[Lineas(clase)])
            if (linea?["tax_totals"] is JsonArray totales)
                foreach (JsonNode t in totales)
                {
                    int id = (int)Numero(t?["tax_id"]);
                    if (impuestos.ContainsKey(id)) impuestos[id] += Numero(t["tax_amount"]);
                }
        string clave = clase == "invoice" ? (string)resolucion["technical_key"] : (string)cuerpo["environment"]?["pin"] ?? (string)software["pin"];
        return new List<KeyValuePair<string, string>>
        {
            new("NumFac", documento), new("FecFac", fecha), new("HorFac", hora + "-05:00"),
            new("ValFac", Monto(cuerpo["legal_monetary_totals"]["line_extension_amount"])),
            new("CodImp1", "01"), new("ValImp1", impuestos[1].ToString("0.00", CultureInfo.InvariantCulture)),
            new("CodImp2", "04"), new("ValImp2", impuestos[4].ToString("0.00", CultureInfo.InvariantCulture)),
            new("CodImp3", "03"), new("ValImp3", impuestos[3].ToString("0.00", CultureInfo.InvariantCulture)),
            new("ValTot", Monto(cuerpo["legal_monetary_totals"]["payable_amount"])),
            new("NitOFE", opciones.Nit), new("NumAdq", cuerpo["customer"]["identification_number"].ToString()),
            new("ClTec", clave ?? ""), new("TipoAmbie", tipoAmbiente.ToString(CultureInfo.InvariantCulture))
        };
    }

    /// <summary>Campos del CUNE (nómina electrónica) en el orden del anexo técnico.</summary>
    private List<KeyValuePair<string, string>> CamposCune(JsonObject cuerpo, string documento, string fecha, string hora, int tipoAmbiente, string clase)
    {
        return new List<KeyValuePair<string, string>>
        {
            new("NumNE", documento), new("FecNE", fecha), new("HorNE", hora + "-05:00"),
            new("ValDev", Monto(cuerpo["accrued_total"])), new("ValDed", Monto(cuerpo["deductions_total"])), new("ValTolNE", Monto(cuerpo["total"])),
            new("NitNE", opciones.Nit), new("DocEmp", cuerpo["employee"]["identification_number"].ToString()),
            new("TipoXML", clase == "payroll103" ? "103" : "102"), new("SoftwarePin", (string)cuerpo["environment"]?["pin"] ?? (string)software["pin"]),
            new("TipAmb", tipoAmbiente.ToString(CultureInfo.InvariantCulture))
        };
    }

    public JsonArray Logs(string documento)
    {
        lock (candado)
            return new JsonArray(intentos.Where(i => string.Equals((string)i["number"], documento, StringComparison.OrdinalIgnoreCase))
                .Select(i => (JsonNode)i.DeepClone()).ToArray());
    }

    public byte[] Exportar(DateTime desde, DateTime hasta)
    {
        lock (candado)
            using (var libro = new XLWorkbook())
            {
                var hoja = libro.AddWorksheet("logs");
                string[] columnas = { "number", "type_environment", "is_valid", "uuid", "status_code", "created_at" };
                for (int c = 0; c < columnas.Length; c++) hoja.Cell(1, c + 1).Value = columnas[c];
                int fila = 2;
                foreach (var (entrada, recibido) in registro.Where(r => r.Recibido.Date >= desde.Date && r.Recibido.Date <= hasta.Date))
                {
                    hoja.Cell(fila, 1).Value = (string)entrada["number"];
                    hoja.Cell(fila, 2).Value = (int)entrada["type_environment_id"] == 1 ? "Producción" : "Pruebas";
                    hoja.Cell(fila, 3).Value = (bool)entrada["is_valid"] ? "true" : "false";
                    hoja.Cell(fila, 4).Value = (string)entrada["uuid"] ?? "";
                    hoja.Cell(fila, 5).Value = (string)entrada["status_code"];
                    hoja.Cell(fila, 6).Value = recibido.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    fila++;
                }
                using var salida = new MemoryStream();
                libro.SaveAs(salida);
                return salida.ToArray();
            }
    }

    /// <summary>Anota el envío de correo en el documento aceptado con ese uuid; null si no existe.</summary>
    public string RegistrarCorreo(string uuid, JsonArray para)
    {
        lock (candado)
        {
            JsonObject entrada = intentos.LastOrDefault(i => (bool?)i["is_valid"] == true && (string)i["uuid"] == uuid);
            if (entrada == null) return null;
            entrada["mail_sending_message"] = "Enviado a " + string.Join(", ", para.Select(p => p is JsonObject o ? (string)o["email"] : (string)p)) +
                " el " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            return (string)entrada["number"];
        }
    }

    private static string Clase(string clase) => clase == "pos" ? "PosElectronicInvoice" : clase == "nc" ? "CreditNote" : clase == "posnc" ? "PosCreditNote" : clase.StartsWith("payroll") ? (clase == "payroll103" ? "AdjustmentPayroll" : "IndividualPayroll") : "Invoice";

    private static string Descripcion(string clase) => clase == "pos" ? "Factura POS electrónica" : clase.EndsWith("nc") ? "Nota Crédito electrónica" : clase.StartsWith("payroll") ? "Nómina Individual electrónica" : "Factura electrónica";

    /// <summary>Las líneas del documento: las notas crédito las traen en credit_note_lines.</summary>
    public static string Lineas(string clase) => clase.EndsWith("nc") ? "credit_note_lines" : "invoice_lines";

    private static string Monto(JsonNode nodo) => Numero(nodo).ToString("0.00", CultureInfo.InvariantCulture);

    private static string Hex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();

    public static decimal Numero(JsonNode nodo)
    {
        if (nodo == null) return 0m;
        decimal valor;
        string texto = nodo.GetValueKind() == JsonValueKind.String ? (string)nodo : nodo.ToJsonString();
        return decimal.TryParse(texto, NumberStyles.Float, CultureInfo.InvariantCulture, out valor) ? valor : 0m;
    }
}
