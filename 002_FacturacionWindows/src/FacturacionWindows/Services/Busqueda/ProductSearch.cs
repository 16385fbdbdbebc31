/*
 * Runs product search for the current company by combining literal matching, remote embedding
 * vectors and a remote meaning check, then re-reads the chosen rows from the local database. A
 * search is serialized, reloads the active catalog when it is missing or stale, and answers at
 * once with literal matches when any exist. Otherwise it ranks products by vector similarity and
 * asks the portal to confirm which candidates truly fit the query. A background preparation task
 * fills the vector cache in batches, shares the products array and the vector dictionary with
 * searches under one lock, and persists the cache through the private files object. FreshRows is
 * the last step: it keeps only database rows that still agree with the cached product data.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FacturacionWindows.Services.Busqueda
{
    // Datos del evento con el producto elegido y la empresa a la que pertenece.
    internal sealed class ProductSearchSelectionEventArgs : EventArgs
    {
        internal readonly int ProductId;
        internal readonly int Company;
        internal ProductSearchSelectionEventArgs(int productId, int company) { ProductId = productId; Company = company; }
    }

    // Cliente del portal para la búsqueda inteligente. No contiene poder para
    // ejecutar SQL: el portal solo autoriza la búsqueda y envía textos; el precio,
    // stock y existencia se releen después en esta empresa. Los textos se piden en
    // bloques y sus vectores se guardan en caché para que los intentos posteriores
    // sean más rápidos.
    internal sealed class ProductSearchClient : IDisposable
    {
        /// <summary>
        /// Read once when the type is first used, so a later change to the PortalUrl setting has no
        /// effect until the process restarts.
        /// </summary>
        private static readonly string Api = (System.Configuration.ConfigurationManager.AppSettings["PortalUrl"] ?? "https://portal.example") + "/api/product-search/embeddings";
        private readonly SearchIdentity identity;
        private readonly SearchAccess access;
        private readonly HttpClient http;
        private readonly SearchPrivateFiles files;
        /// <summary>
        /// Catalog snapshot from LoadCatalog; each product's Vector is filled in later under
        /// vectorGate.
        /// </summary>
        private SearchProduct[] products;
        private DateTime refreshed;
        /// <summary>
        /// Vector cache keyed by SearchIdentity.Hash of the product description, so products with
        /// identical descriptions share one vector and one remote request.
        /// </summary>
        private Dictionary<string, float[]> vectors;
        /// <summary>
        /// Allows one search at a time, so catalog reloads and the start of preparation never race
        /// each other.
        /// </summary>
        private readonly SemaphoreSlim searching = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards vectors and every product's Vector field, because PrepareCatalog writes them on a
        /// background task while searches read them.
        /// </summary>
        private readonly object vectorGate = new object();
        /// <summary>
        /// Cancelled only by Dispose; it stops background preparation independently of any single
        /// search's token.
        /// </summary>
        private readonly CancellationTokenSource lifetime = new CancellationTokenSource();
        private Task preparation;
        /// <summary>
        /// Completed after the first embedded batch, or when preparation ends for any reason, so a
        /// waiting search is never left pending.
        /// </summary>
        private TaskCompletionSource<bool> firstBatch;
        private string preparationError;
        internal event Action PreparationCompleted;
        internal bool Preparing { get { return preparation != null && !preparation.IsCompleted; } }
        internal int ReadyCount { get { lock (vectorGate) return products == null ? 0 : products.Count(p => p.Vector != null); } }
        internal int TotalCount { get { return products == null ? 0 : products.Length; } }
        internal string Coverage
        {
            get
            {
                if (preparationError != null) return "Preparación IA pendiente. Puedes usar Normal.";
                // For example, 300 of 1000 products with vectors gives "IA preparándose: 300 /
                // 1000", and 1000 of 1000 gives the ready message.
                return ReadyCount < TotalCount ? "IA preparándose: " + ReadyCount + " / " + TotalCount + ". Resultados parciales." : "IA lista: " + TotalCount + " productos.";
            }
        }
        internal ProductSearchClient(SearchIdentity identity, SearchAccess access, SearchPrivateFiles files, HttpMessageHandler handler = null)
        {
            this.identity = identity;
            this.access = access;
            this.files = files;
            // Validation runs before the HttpClient exists, so if it throws no client is created
            // and there is nothing to dispose.
            access.Validate(identity);
            // Cookies and automatic redirects are disabled, so every request carries only the
            // bearer key set in Post and goes only to the URI given.
            http = new HttpClient(handler ?? new HttpClientHandler { UseCookies = false, AllowAutoRedirect = false });
            http.Timeout = TimeSpan.FromSeconds(10);
        }
        // Obtiene vectores representativos de cada texto.
        internal async Task<float[][]> Embed(string[] texts, CancellationToken ct)
        {
            var json = await Post(Api, new { installationId = access.InstallationId, clientId = access.ClientId, nit = identity.Nit, texts }, ct).ConfigureAwait(false);
            // The reply is accepted only when it names the expected model, has 384 dimensions and
            // confirms the permission; anything else is treated as an invalid response.
            if ((string)json["model"] != "text-embedding-3-small" || (int?)json["dimensions"] != 384 || (bool?)json["permission"]?["allowed"] != true) throw new InvalidOperationException("AI_RESPONSE_INVALID");
            float[][] result = json["vectors"].ToObject<float[][]>();
            // One vector must come back per input text, in the same order, because callers pair
            // result[i] with texts[i].
            if (result.Length != texts.Length || result.Any(v => !ProductSearchCore.Valid(v))) throw new InvalidOperationException("AI_RESPONSE_INVALID");
            return result;
        }
        // Envía el cuerpo como JSON con la clave de acceso, con un plazo de 10 segundos
        // y una respuesta limitada a 3 MB.
        private async Task<JObject> Post(string uri, object body, CancellationToken ct)
        {
            // The linked source ends the request on the caller's cancellation or after 10 seconds,
            // whichever comes first, and it also covers reading the body.
            using (CancellationTokenSource deadline = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                deadline.CancelAfter(TimeSpan.FromSeconds(10));
                ct = deadline.Token;
                using (HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, uri))
                {
                    req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", access.Key);
                    req.Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                    // Only the headers are awaited here, so the size limit below can stop a large
                    // body before it is fully buffered.
                    using (HttpResponseMessage reply = await http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                    using (System.IO.Stream stream = await reply.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (MemoryStream output = new MemoryStream())
                    {
                        byte[] buffer = new byte[16 * 1024];
                        int count;
                        while ((count = await stream.ReadAsync(buffer, 0, buffer.Length, ct).ConfigureAwait(false)) > 0)
                        {
                            // The check runs before each write, so the body can never exceed
                            // 3,145,728 bytes; after 192 full 16 KB chunks, any further chunk
                            // throws.
                            if (output.Length + count > 3L * 1024 * 1024) throw new InvalidOperationException("AI_RESPONSE_INVALID");
                            output.Write(buffer, 0, count);
                        }
                        // The body is parsed before the status is checked, so an error reply's
                        // "code" becomes the exception message; a body that is not JSON fails in
                        // the parse instead.
                        JObject json = JObject.Parse(Encoding.UTF8.GetString(output.ToArray()));
                        if (!reply.IsSuccessStatusCode) throw new InvalidOperationException((string)json["code"] ?? "AI_UNAVAILABLE");
                        return json;
                    }
                }
            }
        }

        internal async Task<SearchPermission> CheckPermission(CancellationToken ct)
        {
            var json = await Post((System.Configuration.ConfigurationManager.AppSettings["PortalUrl"] ?? "https://portal.example") + "/api/service-packages/validate", new { installationId = access.InstallationId, clientId = access.ClientId, nit = identity.Nit, feature = "ai" }, ct).ConfigureAwait(false);
            // Errors thrown by Post happen before this try and keep their own message; only
            // failures while reading or validating the reply are turned into
            // AI_PERMISSION_INVALID.
            try
            {
                if (json["allowed"] == null || json["allowed"].Type != JTokenType.Boolean || (string)json["feature"] != "ai" || json["checkedAt"] == null) throw new InvalidOperationException();
                SearchPermission result = new SearchPermission { Allowed = (bool)json["allowed"], Code = (string)json["code"], CheckedAt = json["checkedAt"].ToObject<DateTimeOffset>(), ValidUntil = json["validUntil"] == null || json["validUntil"].Type == JTokenType.Null ? (DateTimeOffset?)null : json["validUntil"].ToObject<DateTimeOffset>() };
                // Allowed must agree with Code being "ALLOWED", and an allowed grant must end
                // after it was checked; for example, Allowed=true with ValidUntil equal to
                // CheckedAt is rejected.
                if (string.IsNullOrEmpty(result.Code) || result.Allowed != (result.Code == "ALLOWED") || (result.Allowed && (!result.ValidUntil.HasValue || result.ValidUntil.Value <= result.CheckedAt))) throw new InvalidOperationException();
                return result;
            }
            catch { throw new InvalidOperationException("AI_PERMISSION_INVALID"); }
        }
        private async Task ValidatePermission(CancellationToken ct)
        {
            SearchPermission permission = await CheckPermission(ct).ConfigureAwait(false);
            // A denial surfaces as an exception whose message is the portal's code, which callers
            // can show or compare.
            if (!permission.Allowed) throw new InvalidOperationException(permission.Code);
        }

        private async Task<SearchBatch> VerifyMeaning(SearchBatch batch, SearchProduct[] options, string query, int? family, int? brand, CancellationToken ct)
        {
            // With no candidates the portal is not asked about meaning, but permission is still
            // confirmed so an empty result is never returned without authorization.
            if (options.Length == 0)
            {
                await ValidatePermission(ct).ConfigureAwait(false);
                batch.Products = new SearchProduct[0];
                batch.Status = "none";
                return batch;
            }
            // Names are cut to 300 characters and references to 220; final tells the portal
            // whether every product in scope had a vector when the candidates were ranked.
            var json = await Post((System.Configuration.ConfigurationManager.AppSettings["PortalUrl"] ?? "https://portal.example") + "/api/product-search/meaning", new { installationId = access.InstallationId, clientId = access.ClientId, nit = identity.Nit, scope = identity.Scope, query, family, brand, final = batch.Ready == batch.Total, products = options.Select(p => new { id = p.Id, name = (p.Name ?? "").Length > 300 ? p.Name.Substring(0, 300) : p.Name, reference = (p.Reference ?? "").Length > 220 ? p.Reference.Substring(0, 220) : p.Reference ?? "", description = p.Description ?? "" }).ToArray() }, ct).ConfigureAwait(false);
            if ((string)json["policy"] != "meaning-v1" || (bool?)json["permission"]?["allowed"] != true) throw new InvalidOperationException("AI_VERIFICATION_INVALID");
            string status = (string)json["decision"]?["status"];
            int[] ids = json["decision"]?["ids"]?.ToObject<int[]>();
            // The ids must be distinct, drawn from the options sent, and non-empty exactly when
            // status is "match"; for example, "match" with no ids or "none" with id 5 both fail.
            if (ids == null || !new[] { "match", "none", "clarify", "documents" }.Contains(status) || ids.Length > options.Length || ids.Distinct().Count() != ids.Length || ids.Any(id => !options.Any(p => p.Id == id)) || (status == "match") != (ids.Length > 0)) throw new InvalidOperationException("AI_VERIFICATION_INVALID");
            // Keeps the portal's order of ids, so that order becomes the result order.
            SearchProduct[] selected = ids.Select(id => options.Single(p => p.Id == id)).ToArray();
            // One selected product whose measures conflict with the query discards the whole
            // selection and asks for clarification instead.
            if (selected.Any(p => !ProductSearchCore.MeasuresCompatible(query, p)))
            {
                batch.Products = new SearchProduct[0];
                batch.Status = "clarify";
                return batch;
            }
            batch.Products = selected;
            batch.Status = status;
            return batch;
        }

        internal async Task<SearchProduct[]> Search(string query, int? family, int? brand, IProgress<string> progress, CancellationToken ct)
        {
            return (await SearchDetailed(query, family, brand, progress, ct).ConfigureAwait(false)).Products;
        }

        internal async Task<SearchBatch> SearchDetailed(string query, int? family, int? brand, IProgress<string> progress, CancellationToken ct)
        {
            // Cancellation while waiting throws before the semaphore is taken, so Release runs
            // only after a successful wait.
            await searching.WaitAsync(ct).ConfigureAwait(false);
            try { return await SearchCore(query, family, brand, progress, ct).ConfigureAwait(false); }
            finally { searching.Release(); }
        }

        private async Task<SearchBatch> SearchCore(string query, int? family, int? brand, IProgress<string> progress, CancellationToken ct)
        {
            // The query must hold a non-blank character and be at most 300 characters, the limit
            // also used for names sent to the portal.
            if (string.IsNullOrWhiteSpace(query) || query.Length > 300) throw new InvalidOperationException("AI_QUERY_INVALID");
            // The catalog is reloaded when it is missing, or when it is older than five minutes
            // and no preparation is running, so PrepareCatalog never loses the array it is
            // filling.
            if (products == null || (DateTime.UtcNow - refreshed > TimeSpan.FromMinutes(5) && !Preparing))
            {
                progress.Report("Actualizando catálogo IA…");
                products = await LoadCatalog(identity, ct).ConfigureAwait(false);
                refreshed = DateTime.UtcNow;
                // Fresh products have no vectors yet, so preparation is reset; the cached vectors
                // are applied to them again further down.
                preparation = null;
                preparationError = null;
            }
            SearchProduct[] filtered = products.Where(p => (!family.HasValue || p.Family == family.Value) && (!brand.HasValue || p.Brand == brand.Value)).ToArray();
            SearchProduct[] literal = ProductSearchCore.Literal(filtered, query).Where(p => ProductSearchCore.MeasuresCompatible(query, p)).ToArray();
            // Literal matches skip the embedding and meaning calls entirely, but permission is
            // still checked first.
            if (literal.Length > 0)
            {
                await ValidatePermission(ct).ConfigureAwait(false);
                return new SearchBatch { Products = literal, Ready = filtered.Length, Total = filtered.Length };
            }
            // Small result sets, at most 24 products, go straight to the meaning check without any
            // vector ranking.
            if (filtered.Length <= 24)
            {
                progress.Report("Comprobando significado…");
                return await VerifyMeaning(new SearchBatch { Ready = filtered.Length, Total = filtered.Length }, filtered, query, family, brand, ct).ConfigureAwait(false);
            }
            float[][] embedding = await Embed(new[] { query.Trim() }, ct).ConfigureAwait(false);
            float[] queryVector = embedding[0];
            // The vector cache is loaded from the private files once per client and reused by
            // every later search.
            if (vectors == null) vectors = await Task.Run(() => files.Vectors(), ct).ConfigureAwait(false);
            lock (vectorGate)
                foreach (SearchProduct p in products)
                {
                    float[] vector;
                    if (vectors.TryGetValue(SearchIdentity.Hash(p.Description), out vector)) p.Vector = vector;
                }
            // Preparation starts on the first vector search, and starts again only if the earlier
            // run failed; a run that finished or was cancelled is not restarted.
            if (preparation == null || (preparation.IsCompleted && preparationError != null))
            {
                preparationError = null;
                firstBatch = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                // Uses the client lifetime token rather than ct, so preparation outlives this
                // search and stops only on Dispose.
                preparation = PrepareCatalog(query, lifetime.Token);
            }
            if (ReadyCount == 0 && Preparing)
                await Task.WhenAny(firstBatch.Task, Task.Delay(2000, ct)).ConfigureAwait(false);
            // Task.Delay completes as cancelled rather than throwing, so cancellation during the
            // wait is raised here.
            ct.ThrowIfCancellationRequested();
            progress.Report("Buscando coincidencias…");
            SearchProduct[] snapshot;
            // Copies are taken under the lock, so ranking outside the lock sees stable vectors
            // while preparation keeps assigning new ones.
            lock (vectorGate)
                snapshot = products.Where(p => (!family.HasValue || p.Family == family.Value) && (!brand.HasValue || p.Brand == brand.Value))
                    .Select(p => new SearchProduct { Id = p.Id, Code = p.Code, Name = p.Name, Reference = p.Reference, Family = p.Family, Brand = p.Brand, FamilyName = p.FamilyName, BrandName = p.BrandName, Description = p.Description, Size = p.Size, Vector = p.Vector }).ToArray();
            SearchBatch result = new SearchBatch { Ready = snapshot.Count(p => p.Vector != null), Total = snapshot.Length };
            // At most 24 candidates are ranked and passed to the meaning check, the same limit as
            // the small-set shortcut above.
            SearchProduct[] options = await Task.Run(() => ProductSearchCore.Rank(snapshot, query, queryVector, family, brand, 24, true), ct).ConfigureAwait(false);
            progress.Report("Comprobando significado…");
            return await VerifyMeaning(result, options, query, family, brand, ct).ConfigureAwait(false);
        }

        private async Task PrepareCatalog(string query, CancellationToken ct)
        {
            try
            {
                // Query words longer than two characters push matching descriptions to the front,
                // so products relevant to the first query get vectors first.
                string[] words = ProductSearchCore.Normalize(query).Split(' ');
                SearchProduct[] needed;
                lock (vectorGate)
                    needed = products.GroupBy(p => SearchIdentity.Hash(p.Description)).Select(g => g.First()).Where(p => p.Vector == null)
                        .OrderByDescending(p => words.Count(w => w.Length > 2 && p.Description.Contains(w))).ToArray();
                // Batches hold 128 texts; for example, 3000 needed descriptions make 24 requests
                // at offsets 0, 128 and so on up to 2944.
                for (int offset = 0; offset < needed.Length; offset += 128)
                {
                    ct.ThrowIfCancellationRequested();
                    SearchProduct[] batch = needed.Skip(offset).Take(128).ToArray();
                    float[][] result = await Embed(batch.Select(p => p.Description).ToArray(), ct).ConfigureAwait(false);
                    lock (vectorGate)
                    {
                        for (int i = 0; i < batch.Length; i++) vectors[SearchIdentity.Hash(batch[i].Description)] = result[i];
                        foreach (SearchProduct p in products)
                        {
                            float[] v; if (vectors.TryGetValue(SearchIdentity.Hash(p.Description), out v)) p.Vector = v;
                        }
                    }
                    firstBatch.TrySetResult(true);
                    // Saves after the batches at offsets 0, 1024, 2048 and so on, which is every
                    // eighth batch, so an interrupted run keeps most of its progress.
                    if (offset % 1024 == 0)
                    {
                        Dictionary<string, float[]> snapshot;
                        lock (vectorGate) snapshot = CurrentVectors();
                        await Task.Run(() => files.SaveVectors(snapshot, ct), ct).ConfigureAwait(false);
                    }
                }
                Dictionary<string, float[]> final;
                lock (vectorGate)
                {
                    // The live dictionary is replaced by the pruned copy, which drops vectors of
                    // products no longer in the catalog.
                    vectors = CurrentVectors();
                    final = vectors;
                }
                if (needed.Length > 0) await Task.Run(() => files.SaveVectors(final, ct), ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException) { }
            catch { preparationError = "AI_PREPARATION_FAILED"; }
            finally
            {
                firstBatch.TrySetResult(true);
                // May run on a thread-pool thread because of ConfigureAwait(false), so a UI
                // handler must marshal back itself.
                Action done = PreparationCompleted; if (done != null) done();
            }
        }
        // Deja solo los vectores vigentes para no conservar productos inactivos,
        // renombrados o eliminados en una caché privada que crece con el tiempo.
        private Dictionary<string, float[]> CurrentVectors()
        {
            HashSet<string> keep = new HashSet<string>(products.Select(p => SearchIdentity.Hash(p.Description)));
            return vectors.Where(p => keep.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
        }

        internal static async Task<SearchProduct[]> LoadCatalog(SearchIdentity identity, CancellationToken ct)
        {
            List<SearchProduct> result = new List<SearchProduct>();
            using (SqlConnection cn = new SqlConnection(identity.Connection))
            {
                await cn.OpenAsync(ct).ConfigureAwait(false);
                using (SqlCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandTimeout = 12;
                    // TOP(50001) reads one row past the limit so an oversized catalog can be
                    // detected; the inner joins leave out products without a matching family or
                    // brand row.
                    cmd.CommandText = "SELECT TOP(50001) p.Id,p.Codigo,p.Nombre,p.Referencia,p.IdFamiliaProducto,p.IdMarca,f.Valor,m.Valor,p.Talla FROM dbo.Productos p INNER JOIN dbo.ValoresXTabla f ON f.Id=p.IdFamiliaProducto INNER JOIN dbo.ValoresXTabla m ON m.Id=p.IdMarca WHERE p.IdEmpresa=@company AND p.Activo=1 ORDER BY p.Id";
                    cmd.Parameters.Add("@company", SqlDbType.Int).Value = identity.Company;
                    using (SqlDataReader reader = await cmd.ExecuteReaderAsync(ct).ConfigureAwait(false))
                        while (await reader.ReadAsync(ct).ConfigureAwait(false))
                        {
                            SearchProduct p = new SearchProduct { Id = reader.GetInt32(0), Code = Convert.ToString(reader[1]), Name = Convert.ToString(reader[2]), Reference = Convert.ToString(reader[3]), Family = Convert.ToInt32(reader[4]), Brand = Convert.ToInt32(reader[5]), FamilyName = Convert.ToString(reader[6]), BrandName = Convert.ToString(reader[7]), Size = Convert.ToString(reader[8]) };
                            // Name, reference, family, brand and size are joined and normalized
                            // into the text that gets embedded and hashed as the cache key.
                            p.Description = ProductSearchCore.Normalize(p.Name + " " + p.Reference + " " + reader[6]?.ToString() + " " + reader[7]?.ToString() + " " + reader[8]?.ToString());
                            if (p.Description.Length > 380) p.Description = p.Description.Substring(0, 380);
                            // An empty description would give every such product the same key, so
                            // the id is used to keep each one distinct.
                            if (p.Description.Length == 0) p.Description = "producto " + p.Id;
                            result.Add(p);
                        }
                }
            }
            // For example, 50001 rows read means the catalog is over the limit, and the whole load
            // fails rather than returning a truncated catalog.
            if (result.Count > 50000) throw new InvalidOperationException("AI_CATALOG_TOO_LARGE");
            return result.ToArray();
        }

        internal static Task<DataTable> FreshRows(SearchIdentity identity, SearchProduct[] selected, int? family, int? brand, CancellationToken ct)
        {
            return Task.Run(delegate
            {
                using (SqlConnection cn = new SqlConnection(identity.Connection))
                using (SqlCommand cmd = cn.CreateCommand())
                {
                    cn.Open();
                    cmd.CommandTimeout = 12;
                    cmd.Parameters.Add("@company", SqlDbType.Int).Value = identity.Company;
                    StringBuilder script = new StringBuilder();
                    // One batch runs one procedure call per product, each id passed as its own
                    // parameter, and all calls share the company parameter.
                    for (int i = 0; i < selected.Length; i++)
                    {
                        script.Append("EXEC dbo.ConsultarProductos @Id=@p" + i + ",@IdEmpresa=@company,@Activo=1;");
                        cmd.Parameters.Add("@p" + i, SqlDbType.Int).Value = selected[i].Id;
                    }
                    cmd.CommandText = script.ToString();
                    // Cancellation is forwarded to the running command; errors from Cancel are
                    // ignored so the registration never throws.
                    using (ct.Register(delegate { try { cmd.Cancel(); } catch { } }))
                    using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                    {
                        DataSet set = new DataSet();
                        adapter.Fill(set);
                        ct.ThrowIfCancellationRequested();
                        // The result copies the first table's schema, and rows from every returned
                        // table are imported into it.
                        DataTable final = set.Tables.Count == 0 ? new DataTable() : set.Tables[0].Clone();
                        foreach (DataTable table in set.Tables)
                            foreach (DataRow row in table.Rows)
                            {
                                // The selected ids are expected to be distinct, as VerifyMeaning
                                // ensures; a duplicate id would make SingleOrDefault throw.
                                SearchProduct expected = selected.SingleOrDefault(p => p.Id == Convert.ToInt32(row["Id"]));
                                // A row is kept only if name, reference, size, company, family,
                                // brand and their names still match the cached product and any
                                // requested filter, so products changed since the catalog load are
                                // dropped.
                                if (expected != null && ProductSearchCore.SameMeaning(Convert.ToString(row["Nombre"]), expected.Name) && ProductSearchCore.SameMeaning(Convert.ToString(row["Referencia"]), expected.Reference) && table.Columns.Contains("Talla") && ProductSearchCore.SameMeaning(Convert.ToString(row["Talla"]), expected.Size) && Convert.ToInt32(row["IdEmpresa"]) == identity.Company && Convert.ToInt32(row["IdFamiliaProducto"]) == expected.Family && Convert.ToInt32(row["IdMarca"]) == expected.Brand && table.Columns.Contains("FamiliaProducto") && table.Columns.Contains("Marca") && ProductSearchCore.SameMeaning(Convert.ToString(row["FamiliaProducto"]), expected.FamilyName) && ProductSearchCore.SameMeaning(Convert.ToString(row["Marca"]), expected.BrandName) && (!family.HasValue || expected.Family == family.Value) && (!brand.HasValue || expected.Brand == brand.Value))
                                    final.ImportRow(row);
                            }
                        return final;
                    }
                }
            }, ct);
        }

        /// <summary>
        /// Cancelling lifetime stops background preparation, which then finishes without recording
        /// an error.
        /// </summary>
        public void Dispose() { lifetime.Cancel(); http.Dispose(); }
    }
}
