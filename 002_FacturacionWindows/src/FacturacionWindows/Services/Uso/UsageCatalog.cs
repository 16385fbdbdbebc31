/*
 * Loads an embedded JSON catalog of windows and their actions once, on first use, and answers
 * membership questions against it. Lookups are keyed by window Id with ordinal comparison, and
 * action matches use exact string equality. UsageMonitor uses Window to decide which forms to
 * bind, Action to decide which controls to hook, and Instrumented to skip controls whose handlers
 * already report through UsageMonitor.Enter.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FacturacionWindows.Services.Uso
{
    internal sealed class UsageAction
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public string Kind { get; set; }
        public bool Common { get; set; }
        public bool Instrumented { get; set; }
    }

    internal sealed class UsageWindow
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public UsageAction[] Actions { get; set; }
    }

    internal sealed class UsageCatalogData
    {
        public int Schema { get; set; }
        public UsageWindow[] Windows { get; set; }
    }

    internal static class UsageCatalog
    {
        /// <summary>
        /// Built by the static initializer, so a missing resource or bad JSON surfaces as a
        /// TypeInitializationException on the first call to any member.
        /// </summary>
        private static readonly Dictionary<string, UsageWindow> windows = Load();

        private static Dictionary<string, UsageWindow> Load()
        {
            using (var stream = typeof(UsageCatalog).Assembly.GetManifestResourceStream("Bradavel.Usage.Catalog.v1"))
            {
                if (stream == null) throw new InvalidOperationException("USAGE_CATALOG_REQUIRED");
                using (var reader = new StreamReader(stream))
                    return JsonConvert.DeserializeObject<UsageCatalogData>(reader.ReadToEnd()).Windows.ToDictionary(w => w.Id, StringComparer.Ordinal);
            }
        }

        /// <summary>
        /// A null id returns false instead of reaching ContainsKey, which would throw.
        /// </summary>
        internal static bool Window(string id) { return id != null && windows.ContainsKey(id); }

        internal static bool Action(string window, string id)
        {
            UsageWindow found;
            // Actions match by exact ordinal equality, so "btnSave" and "BtnSave" are different
            // actions.
            return id != null && windows.TryGetValue(window, out found) && found.Actions.Any(a => a.Id == id);
        }

        /// <summary>
        /// True only for catalogued actions flagged Instrumented; Binding uses this to avoid
        /// counting one click twice.
        /// </summary>
        internal static bool Instrumented(string window, string id)
        {
            UsageWindow found;
            return id != null && windows.TryGetValue(window, out found) && found.Actions.Any(a => a.Id == id && a.Instrumented);
        }
    }
}
