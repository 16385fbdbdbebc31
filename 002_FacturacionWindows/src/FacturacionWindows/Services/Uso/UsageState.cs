/*
 * Property-only types with no logic: UsageState groups an installation Guid, flags, a backfill
 * cursor with optional completion time, a Nit and a list of UsageDiskRow, each wrapping a UsageRow
 * with two long counters.
 */
using System;
using System.Collections.Generic;

namespace FacturacionWindows.Services.Uso
{
    internal sealed class UsageDiskRow
    {
        public UsageRow Row { get; set; }
        public long Ack { get; set; }
        public long Uploaded { get; set; }
    }

    internal sealed class UsageState
    {
        public Guid InstallationId { get; set; }
        public string Key { get; set; }
        public bool Registered { get; set; }
        public bool SqlStorage { get; set; }
        public UsageUploadCursor Backfill { get; set; }
        public DateTimeOffset? BackfillCompletedUtc { get; set; }
        public string Nit { get; set; }
        public List<UsageDiskRow> Rows { get; set; }
    }
}
