/*
 * Counts usage events in memory per Scope, saves each Scope as a JSON file, and can upload counts
 * to a SQL store. Record merges events into rows keyed by Identity, loading a Scope's saved state
 * on first use. Flush snapshots the states, uploads rows whose count exceeds their acknowledged
 * count, then rewrites each file. The gate lock guards the dictionaries and rows, and the writing
 * semaphore lets only one flush run at a time, Drain included. Days are computed at UTC minus five
 * hours.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace FacturacionWindows.Services.Uso
{
    /// <summary>
    /// Lleva los contadores de uso: los acumula en memoria por Scope, los guarda en un archivo local
    /// por Scope (Flush(false)) y los sube a la base de métricas del negocio (Flush(true)).
    /// Los días se toman a UTC-5, como en UsageSqlStore.
    /// </summary>
    internal sealed class UsageTransport
    {
        private readonly string directory;
        private readonly string version;
        private readonly HttpMessageHandler handler;
        private readonly object gate = new object();
        private readonly SemaphoreSlim writing = new SemaphoreSlim(1, 1);
        private readonly Dictionary<string, UsageState> states = new Dictionary<string, UsageState>();
        /// <summary>
        /// Keeps the latest identity recorded for each Scope; Flush uses its Sql store when
        /// uploading.
        /// </summary>
        private readonly Dictionary<string, UsageContext> contexts = new Dictionary<string, UsageContext>();

        internal UsageTransport(string directory, string version, HttpMessageHandler handler)
        {
            this.directory = directory;
            this.version = version;
            this.handler = handler;
        }

        /// <summary>
        /// Returns the SHA-256 of the UTF-8 text as 64 lowercase hex characters; null is hashed as
        /// an empty string.
        /// </summary>
        internal static string Hash(string text)
        {
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""))).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// Pausing depends only on whether paused.txt exists in the directory.
        /// </summary>
        internal bool IsPaused() { return File.Exists(Path.Combine(directory, "paused.txt")); }

        // Borra los archivos de negocios sin uso en 90 días.
        internal void PruneInactive()
        {
            // Files not written in 90 days are deleted. Flush rewrites the file of every state
            // loaded in memory, which keeps active Scopes recent.
            if (!Directory.Exists(directory)) return;
            foreach (string file in Directory.GetFiles(directory, "*.json"))
                if (File.GetLastWriteTimeUtc(file) < DateTime.UtcNow.AddDays(-90)) File.Delete(file);
        }

        internal void Record(UsageContext identity, string window, string action, string kind, long count)
        {
            // The day uses UTC minus five hours, so an event at 03:00 UTC still counts for the
            // previous day.
            var row = new UsageRow { Day = DateTime.UtcNow.AddHours(-5).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), Window = window, Action = action ?? "", Kind = kind, Count = count };
            lock (gate)
            {
                UsageState state = State(identity);
                contexts[identity.Scope] = identity;
                // Rows with the same Identity merge, so repeated actions on one day add to a
                // single count.
                UsageDiskRow found = state.Rows.FirstOrDefault(r => r.Row.Identity == row.Identity);
                if (found == null) state.Rows.Add(new UsageDiskRow { Row = row });
                else found.Row.Count += count;
            }
        }

        /// <summary>
        /// Guarda los contadores en disco; con upload también los lleva a la base de métricas
        /// (solo lo que aún no estaba confirmado).
        /// </summary>
        internal async Task Flush(bool upload)
        {
            await writing.WaitAsync().ConfigureAwait(false);
            try
            {
                List<KeyValuePair<string, UsageState>> pending;
                // The snapshot lets the loop do uploads and file writes without holding gate.
                lock (gate) pending = states.ToList();
                foreach (var item in pending)
                {
                    if (upload)
                    {
                        UsageContext context;
                        lock (gate) contexts.TryGetValue(item.Key, out context);
                        if (context != null && context.Sql != null)
                        {
                            UsageRow[] rows;
                            long[] counts;
                            lock (gate)
                            {
                                // Counts are captured under the lock. A row with Count 10 and Ack
                                // 7 is sent with its full count of 10, and records arriving during
                                // the upload stay above Ack for the next flush.
                                var due = item.Value.Rows.Where(r => r.Row.Count > r.Ack).ToArray();
                                rows = due.Select(r => r.Row).ToArray();
                                counts = due.Select(r => r.Row.Count).ToArray();
                            }
                            if (rows.Length > 0)
                            {
                                // If Save throws, no Ack changes, the remaining files are not
                                // written, and the exception leaves Flush after the semaphore is
                                // released.
                                await Task.Run(() => context.Sql.Save(item.Value.InstallationId,
                                    rows.Select((r, i) => new UsageRow { Day = r.Day, Window = r.Window, Action = r.Action, Kind = r.Kind, Count = counts[i] }).ToArray())).ConfigureAwait(false);
                                lock (gate)
                                    for (int i = 0; i < rows.Length; i++)
                                    {
                                        // Rows are matched by reference to the objects taken
                                        // before the upload, and Math.Max keeps Ack from going
                                        // backwards.
                                        UsageDiskRow disk = item.Value.Rows.First(r => r.Row == rows[i]);
                                        disk.Ack = disk.Uploaded = Math.Max(disk.Ack, counts[i]);
                                    }
                                item.Value.SqlStorage = true;
                            }
                        }
                    }
                    string json;
                    lock (gate) json = JsonConvert.SerializeObject(item.Value);
                    Directory.CreateDirectory(directory);
                    string path = Path.Combine(directory, item.Key + ".json");
                    // The state is written to a .tmp file first, so a failure during the write
                    // leaves the previous file in place.
                    File.WriteAllText(path + ".tmp", json, Encoding.UTF8);
                    if (File.Exists(path)) File.Delete(path);
                    File.Move(path + ".tmp", path);
                }
            }
            finally { writing.Release(); }
        }

        // Último guardado local al cerrar, con un tope de espera.
        internal void Drain(TimeSpan limit) { Flush(false).Wait(limit); }

        private UsageState State(UsageContext identity)
        {
            UsageState state;
            // Loading happens once per Scope; later calls use the cached state.
            if (states.TryGetValue(identity.Scope, out state)) return state;
            string path = Path.Combine(directory, identity.Scope + ".json");
            try { if (File.Exists(path)) state = JsonConvert.DeserializeObject<UsageState>(File.ReadAllText(path, Encoding.UTF8)); }
            catch { state = null; }
            // A missing or unreadable file starts a new state with a new InstallationId.
            if (state == null) state = new UsageState { InstallationId = Guid.NewGuid(), Nit = identity.Nit };
            if (state.Rows == null) state.Rows = new List<UsageDiskRow>();
            // Solo se conservan los días de los últimos 90.
            string cutoff = DateTime.UtcNow.AddHours(-5).Date.AddDays(-90).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            // Ordinal comparison works because days are stored as yyyy-MM-dd; rows with no data
            // are dropped as well.
            state.Rows.RemoveAll(r => r.Row == null || string.CompareOrdinal(r.Row.Day, cutoff) < 0);
            states[identity.Scope] = state;
            return state;
        }
    }
}
