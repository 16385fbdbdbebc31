/*
 * Stores usage counters for one business database, company and tax id in a separate metrics
 * database on the same SQL Server, and reads them back for upload and reporting. The constructor
 * builds a scope key from those three values and points its connection string at the metrics
 * catalog. Ensure runs at the start of Save, UploadPage and Read. It creates and checks the schema
 * under a server-wide lock, registers the scope and returns its SourceId. Save upserts daily
 * counters, UploadPage pages one installation's finished days with a keyset cursor, and Read
 * aggregates a date range into the report classes at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

namespace FacturacionWindows.Services.Uso
{
    internal sealed class UsageSqlStore
    {
        /// <summary>
        /// Ensure checks this value against the metadata row, and the schema script writes the same
        /// literal, so the two must stay identical.
        /// </summary>
        private const string Product = "80493C6E-981D-45AF-A682-EFA6DAC73223";
        private readonly string connection;
        private readonly string nit;
        /// <summary>
        /// Not readonly because Ensure replaces business with the name the server reports and then
        /// recomputes scope from it.
        /// </summary>
        private string business;
        private string scope;
        private readonly int company;

        /// <summary>
        /// Rejects a connection with no initial catalog or a companyId below 1. The tax id is not
        /// checked here. The scope key hashes "catalog|company|nit" with invariant digits, so
        /// catalog Ventas, company 3 and nit 900 hash the string "Ventas|3|900".
        /// </summary>
        internal UsageSqlStore(string activeConnection, int companyId, string taxId)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(activeConnection);
            if (string.IsNullOrWhiteSpace(builder.InitialCatalog) || companyId < 1)
            {
                throw new InvalidOperationException("USAGE_SQL_CONTEXT");
            }
            business = builder.InitialCatalog;
            company = companyId;
            nit = taxId;
            scope = UsageTransport.Hash(business + "|" + company.ToString(CultureInfo.InvariantCulture) + "|" + nit);
            // Server and credentials are kept, and only the catalog, the 4-second connect timeout,
            // the application name and pooling change.
            builder.InitialCatalog = "BradavelMetricas";
            builder.ConnectTimeout = 4;
            builder.ApplicationName = "Bradavel - contadores";
            builder.Pooling = true;
            connection = builder.ConnectionString;
        }

        /// <summary>
        /// Every command gets an 8-second timeout. A command on a connection with an open
        /// transaction must be given that transaction.
        /// </summary>
        private SqlCommand Command(SqlConnection c, string sql, SqlTransaction tx = null)
        {
            SqlCommand result = c.CreateCommand();
            result.CommandText = sql;
            result.CommandTimeout = 8;
            result.Transaction = tx;
            return result;
        }

        /// <summary>
        /// A size of 0 or less adds the parameter without a length.
        /// </summary>
        private static void Parameter(SqlCommand c, string key, SqlDbType type, object value, int size = 0)
        {
            SqlParameter p = size > 0 ? c.Parameters.Add(key, type, size) : c.Parameters.Add(key, type);
            p.Value = value;
        }

        /// <summary>
        /// If Open throws, the connection is disposed before the exception is rethrown, so a failed
        /// connect leaves nothing behind.
        /// </summary>
        private SqlConnection Open()
        {
            SqlConnection c = new SqlConnection(this.connection);
            try { c.Open(); return c; }
            catch { c.Dispose(); throw; }
        }

        internal Guid Ensure()
        {
            // Works through master because the metrics database may not exist yet.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connection) { InitialCatalog = "master" };
            using (SqlConnection master = new SqlConnection(builder.ConnectionString))
            {
                master.Open();
                using (SqlCommand find = Command(master, "SELECT name FROM sys.databases WHERE database_id=DB_ID(@db)"))
                {
                    Parameter(find, "@db", SqlDbType.NVarChar, business, 128);
                    // If the business database is absent, DB_ID yields NULL, the scalar is not a
                    // string, and the call fails. Otherwise the server's own spelling of the name
                    // replaces the configured one and the scope is rehashed.
                    if (!(find.ExecuteScalar() is string found)) throw new InvalidOperationException("USAGE_SQL_BUSINESS_REQUIRED");
                    business = found;
                    scope = UsageTransport.Hash(business + "|" + company.ToString(CultureInfo.InvariantCulture) + "|" + nit);
                }
                // Takes an exclusive session-owned app lock, waiting up to 3 seconds, so
                // concurrent callers on the server create the schema one at a time. A negative
                // return means the lock was not granted. Because the session owns the lock, it
                // must be released on this same connection.
                using (SqlCommand locker = Command(master, "DECLARE @r int; EXEC @r=sys.sp_getapplock @Resource='BradavelMetricas.initialize.v1',@LockMode='Exclusive',@LockOwner='Session',@LockTimeout=3000; SELECT @r;"))
                {
                    if (Convert.ToInt32(locker.ExecuteScalar()) < 0) throw new InvalidOperationException("USAGE_SQL_BUSY");
                }
                try
                {
                    bool create;
                    using (SqlCommand find = Command(master, "SELECT CASE WHEN DB_ID(N'BradavelMetricas') IS NULL THEN 1 ELSE 0 END")) create = Convert.ToInt32(find.ExecuteScalar()) == 1;
                    if (create)
                    {
                        using (SqlCommand database = Command(master, "CREATE DATABASE [BradavelMetricas]")) database.ExecuteNonQuery();
                    }
                    using (SqlConnection c = Open())
                    using (SqlTransaction tx = c.BeginTransaction())
                    {
                        bool exists;
                        // When the metadata table is missing, the database is only adopted if it
                        // holds no user objects at all. Any other content aborts with
                        // USAGE_SQL_FOREIGN_DATABASE.
                        using (SqlCommand find = Command(c, "SELECT CASE WHEN OBJECT_ID(N'dbo.BradavelMetricasMetadata',N'U') IS NULL THEN 0 ELSE 1 END", tx)) exists = Convert.ToInt32(find.ExecuteScalar()) == 1;
                        if (!exists)
                        {
                            using (SqlCommand other = Command(c, "SELECT COUNT(*) FROM sys.objects WHERE is_ms_shipped=0", tx))
                            {
                                if (Convert.ToInt32(other.ExecuteScalar()) != 0) throw new InvalidOperationException("USAGE_SQL_FOREIGN_DATABASE");
                            }
                            // Creates the version-1 schema: a single-row metadata table, Scopes
                            // keyed by the 64-character scope hash, and Counters with one row per
                            // scope, installation, day, window, action and kind.
                            using (SqlCommand schema = Command(c, "CREATE TABLE dbo.BradavelMetricasMetadata(Id tinyint NOT NULL PRIMARY KEY CHECK(Id=1),Product uniqueidentifier NOT NULL,Version int NOT NULL);\r\nINSERT dbo.BradavelMetricasMetadata VALUES(1,'80493C6E-981D-45AF-A682-EFA6DAC73223',1);\r\nCREATE TABLE dbo.Scopes(ScopeKey char(64) NOT NULL PRIMARY KEY,SourceId uniqueidentifier NOT NULL UNIQUE,BusinessDb nvarchar(128) NOT NULL,CompanyId int NOT NULL,Nit varchar(20) NOT NULL);\r\nCREATE TABLE dbo.Counters(ScopeKey char(64) NOT NULL REFERENCES dbo.Scopes(ScopeKey),InstallationId uniqueidentifier NOT NULL,Day date NOT NULL,WindowId varchar(180) NOT NULL,ActionId varchar(180) NOT NULL,Kind varchar(10) NOT NULL,Count bigint NOT NULL CHECK(Count>0),PRIMARY KEY(ScopeKey,InstallationId,Day,WindowId,ActionId,Kind));", tx)) schema.ExecuteNonQuery();
                        }
                        // Runs even right after creation, so a missing or mismatched metadata row
                        // always fails with USAGE_SQL_SCHEMA.
                        Verify(c, tx);
                        // UPDLOCK and HOLDLOCK keep the existence check and the insert atomic
                        // against other sessions. NEWID is therefore drawn once per scope key, and
                        // later calls read back the same SourceId.
                        using (SqlCommand q = Command(c, "IF NOT EXISTS(SELECT 1 FROM dbo.Scopes WITH(UPDLOCK,HOLDLOCK) WHERE ScopeKey=@scope) INSERT dbo.Scopes VALUES(@scope,NEWID(),@db,@company,@nit); SELECT SourceId,BusinessDb,CompanyId,Nit FROM dbo.Scopes WHERE ScopeKey=@scope;", tx))
                        {
                            BindScope(q);
                            using (SqlDataReader r = q.ExecuteReader())
                            {
                                // The stored row must describe this same identity: database name
                                // compared case-insensitively, company and nit exactly. A scope
                                // key already bound to different values fails instead of mixing
                                // data.
                                if (!r.Read() || !string.Equals(r.GetString(1), this.business, StringComparison.OrdinalIgnoreCase) || r.GetInt32(2) != this.company || r.GetString(3) != this.nit) throw new InvalidOperationException("USAGE_SQL_IDENTITY");
                                Guid id = r.GetGuid(0);
                                // The reader is closed before Commit because the connection cannot
                                // commit while a reader is still open on it.
                                r.Close();
                                tx.Commit();
                                return id;
                            }
                        }
                    }
                }
                finally
                {
                    // Runs on success and on failure alike, releasing the lock taken on the master
                    // session above.
                    using (SqlCommand unlock = Command(master, "EXEC sys.sp_releaseapplock @Resource='BradavelMetricas.initialize.v1',@LockOwner='Session';")) unlock.ExecuteNonQuery();
                }
            }
        }

        private void BindScope(SqlCommand q)
        {
            Parameter(q, "@scope", SqlDbType.Char, scope, 64);
            Parameter(q, "@db", SqlDbType.NVarChar, business, 128);
            Parameter(q, "@company", SqlDbType.Int, company);
            Parameter(q, "@nit", SqlDbType.VarChar, nit, 20);
        }

        /// <summary>
        /// Confirms the single metadata row has the expected product GUID and version 1.
        /// </summary>
        private void Verify(SqlConnection c, SqlTransaction tx = null)
        {
            using (SqlCommand q = Command(c, "SELECT Product,Version FROM dbo.BradavelMetricasMetadata WHERE Id=1", tx))
            using (SqlDataReader r = q.ExecuteReader())
            {
                if (!r.Read() || r.GetGuid(0) != new Guid(Product) || r.GetInt32(1) != 1) throw new InvalidOperationException("USAGE_SQL_SCHEMA");
            }
        }

        /// <summary>
        /// Ensures the schema and scope first. All rows are written in one transaction with the
        /// prune, so one invalid row throws and none of the batch is committed.
        /// </summary>
        internal Guid Save(Guid installation, IEnumerable<UsageRow> rows)
        {
            if (installation == Guid.Empty) throw new InvalidOperationException("USAGE_SQL_INSTALLATION");
            Guid id = Ensure();
            using (SqlConnection c = Open())
            using (SqlTransaction tx = c.BeginTransaction())
            {
                Verify(c, tx);
                foreach (UsageRow row in rows)
                {
                    // A row is accepted only if its day parses as yyyy-MM-dd and its count is 1 to
                    // 10,000,000. A seconds count may not exceed 86,400. The shape must be
                    // session/app with an empty action, or a catalog window with open or seconds
                    // and an empty action, or click with an action the catalog accepts for that
                    // window. For example, seconds=90000 fails with USAGE_SQL_COUNTER.
                    if (!DateTime.TryParseExact(row.Day, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime day) || row.Count < 1 || row.Count > 10000000L || row.Kind == "seconds" && row.Count > 86400L || !(row.Kind == "session" && row.Window == "app" && row.Action == "") && !(UsageCatalog.Window(row.Window) && (row.Action == "" && (row.Kind == "open" || row.Kind == "seconds") || row.Kind == "click" && UsageCatalog.Action(row.Window, row.Action)))) throw new InvalidOperationException("USAGE_SQL_COUNTER");
                    // Keeps the larger of the stored and incoming count instead of adding them, so
                    // resending a day's total is harmless. With 7 stored, an incoming 5 leaves 7
                    // and an incoming 9 stores 9. If no row matched, one is inserted.
                    using (SqlCommand q = Command(c, "UPDATE dbo.Counters WITH(UPDLOCK,SERIALIZABLE) SET Count=CASE WHEN Count<@count THEN @count ELSE Count END WHERE ScopeKey=@scope AND InstallationId=@id AND Day=@day AND WindowId=@window AND ActionId=@action AND Kind=@kind;\r\nIF @@ROWCOUNT=0 INSERT dbo.Counters VALUES(@scope,@id,@day,@window,@action,@kind,@count);", tx))
                    {
                        Parameter(q, "@scope", SqlDbType.Char, scope, 64);
                        Parameter(q, "@id", SqlDbType.UniqueIdentifier, installation);
                        Parameter(q, "@day", SqlDbType.Date, day);
                        Parameter(q, "@window", SqlDbType.VarChar, row.Window, 180);
                        Parameter(q, "@action", SqlDbType.VarChar, row.Action, 180);
                        Parameter(q, "@kind", SqlDbType.VarChar, row.Kind, 10);
                        Parameter(q, "@count", SqlDbType.BigInt, row.Count);
                        q.ExecuteNonQuery();
                    }
                }
                using (SqlCommand prune = Command(c, "DELETE FROM dbo.Counters WHERE ScopeKey=@scope AND Day<@cutoff", tx))
                {
                    Parameter(prune, "@scope", SqlDbType.Char, scope, 64);
                    // "Today" is UTC shifted back five hours. Days more than 90 days before it are
                    // deleted for this scope only.
                    Parameter(prune, "@cutoff", SqlDbType.Date, DateTime.UtcNow.AddHours(-5).Date.AddDays(-90));
                    prune.ExecuteNonQuery();
                }
                tx.Commit();
                return id;
            }
        }

        internal UsageUploadPage UploadPage(Guid installation, UsageUploadCursor after)
        {
            if (installation == Guid.Empty) throw new InvalidOperationException("USAGE_SQL_INSTALLATION");
            Ensure();
            List<UsageRow> rows = new List<UsageRow>();
            // The query requires Day < today, so the current, still-changing day is never
            // uploaded, and days older than 90 are skipped.
            DateTime today = DateTime.UtcNow.AddHours(-5).Date;
            using (SqlConnection c = Open())
            {
                Verify(c);
                // Keyset paging orders by day, then window, action and kind under a binary
                // collation, returning rows strictly after the cursor. The same collation in the
                // filter and in ORDER BY keeps comparisons consistent. TOP 257 fetches one row
                // past the page size to detect whether more remain.
                using (SqlCommand q = Command(c, "SELECT TOP(257) Day,WindowId,ActionId,Kind,Count FROM dbo.Counters\r\nWHERE ScopeKey=@scope AND InstallationId=@id AND Day>=@cutoff AND Day<@today AND\r\n(@day IS NULL OR Day>@day OR Day=@day AND (WindowId COLLATE Latin1_General_BIN2>@window OR WindowId COLLATE Latin1_General_BIN2=@window AND\r\n(ActionId COLLATE Latin1_General_BIN2>@action OR ActionId COLLATE Latin1_General_BIN2=@action AND Kind COLLATE Latin1_General_BIN2>@kind)))\r\nORDER BY Day,WindowId COLLATE Latin1_General_BIN2,ActionId COLLATE Latin1_General_BIN2,Kind COLLATE Latin1_General_BIN2"))
                {
                    Parameter(q, "@scope", SqlDbType.Char, scope, 64);
                    Parameter(q, "@id", SqlDbType.UniqueIdentifier, installation);
                    Parameter(q, "@cutoff", SqlDbType.Date, today.AddDays(-90));
                    Parameter(q, "@today", SqlDbType.Date, today);
                    DateTime parsed = default(DateTime);
                    // A cursor whose Day does not parse is rejected rather than restarting from
                    // the beginning.
                    if (after != null && !DateTime.TryParseExact(after.Day, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed)) throw new InvalidOperationException("USAGE_SQL_CURSOR");
                    // A null @day turns the cursor filter off entirely, so the empty window,
                    // action and kind strings passed with it are never compared.
                    Parameter(q, "@day", SqlDbType.Date, (object)after == null ? DBNull.Value : (object)parsed);
                    Parameter(q, "@window", SqlDbType.VarChar, after == null ? "" : after.Window, 180);
                    Parameter(q, "@action", SqlDbType.VarChar, after == null ? "" : after.Action, 180);
                    Parameter(q, "@kind", SqlDbType.VarChar, after == null ? "" : after.Kind, 10);
                    using (SqlDataReader r = q.ExecuteReader())
                    {
                        while (r.Read()) rows.Add(new UsageRow { Day = r.GetDateTime(0).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), Window = r.GetString(1), Action = r.GetString(2), Kind = r.GetString(3), Count = r.GetInt64(4) });
                    }
                }
            }
            // With 257 rows read, the page keeps 256 and Complete is false. With 100 rows,
            // Complete is true. Next is the key of the page's last row, or the incoming cursor
            // unchanged when the page is empty.
            UsageRow[] page = rows.Take(256).ToArray();
            UsageRow last = page.LastOrDefault();
            return new UsageUploadPage { Rows = page, Next = last == null ? after : new UsageUploadCursor { Day = last.Day, Window = last.Window, Action = last.Action, Kind = last.Kind }, Complete = rows.Count <= 256 };
        }

        internal UsageSqlReport Read(string from, string until)
        {
            DateTime today = DateTime.UtcNow.AddHours(-5).Date;
            // Requires from ≤ until, from no earlier than today minus 90 days, and until no later
            // than today. Unlike UploadPage, the current day is allowed.
            if (!DateTime.TryParseExact(from, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime a) ||
                !DateTime.TryParseExact(until, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime b) || a > b || a < today.AddDays(-90) || b > today) throw new InvalidOperationException("USAGE_SQL_RANGE");
            Guid id = Ensure();
            Dictionary<string, UsageSqlFeature> map = new Dictionary<string, UsageSqlFeature>();
            Dictionary<string, UsageSqlDay> daily = new Dictionary<string, UsageSqlDay>();
            HashSet<Guid> machines = new HashSet<Guid>();
            HashSet<string> days = new HashSet<string>();
            long sessions = 0;
            int read = 0;
            using (SqlConnection c = Open())
            using (SqlTransaction tx = c.BeginTransaction(IsolationLevel.Snapshot))
            {
                Verify(c, tx);
                // Fetches one row past the 250,000 limit, so an oversized range fails with
                // USAGE_SQL_REPORT_LIMIT instead of yielding a silently truncated report.
                using (SqlCommand q = Command(c, "SELECT TOP(250001) InstallationId,Day,WindowId,ActionId,Kind,Count FROM dbo.Counters WHERE ScopeKey=@scope AND Day>=@from AND Day<=@until", tx))
                {
                    Parameter(q, "@scope", SqlDbType.Char, scope, 64);
                    Parameter(q, "@from", SqlDbType.Date, a);
                    Parameter(q, "@until", SqlDbType.Date, b);
                    using (SqlDataReader r = q.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            if (++read > 250000) throw new InvalidOperationException("USAGE_SQL_REPORT_LIMIT");
                            Guid installation = r.GetGuid(0); DateTime day = r.GetDateTime(1); string dayKey = day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); string window = r.GetString(2); string action = r.GetString(3); string kind = r.GetString(4); long count = r.GetInt64(5);
                            machines.Add(installation); days.Add(dayKey);
                            if (!daily.TryGetValue(dayKey, out UsageSqlDay summary))
                            {
                                summary = new UsageSqlDay { Day = dayKey };
                                daily.Add(dayKey, summary);
                            }
                            // Every row, session rows included, marks its installation as active
                            // on that day. Opens and clicks are also summed per day.
                            summary.Installations.Add(installation);
                            if (kind == "open") summary.Opens += count;
                            if (kind == "click") summary.Clicks += count;
                            // Session counts only feed the overall Sessions total and never create
                            // a feature row.
                            if (kind == "session") { sessions += count; continue; }
                            string key = window + "|" + action;
                            if (!map.TryGetValue(key, out UsageSqlFeature row)) { row = new UsageSqlFeature { Window = window, Action = action }; map.Add(key, row); }
                            row.Installations.Add(installation); row.Days.Add(dayKey);
                            // Each kind adds to its own total, so seconds rows contribute only to
                            // ActiveSeconds.
                            if (kind == "open") row.Opens += count; if (kind == "click") row.Clicks += count; if (kind == "seconds") row.ActiveSeconds += count;
                        }
                    }
                }
                tx.Commit();
            }
            // From and Until are echoed exactly as passed in. Installations and Days are distinct
            // across all matched rows, session rows included.
            return new UsageSqlReport
            {
                SourceId = id,
                From = from,
                Until = until,
                CheckedAt = DateTimeOffset.UtcNow,
                Rows = map.Values.ToArray(),
                Daily = daily.Values.ToArray(),
                Sessions = sessions,
                Installations = machines.ToArray(),
                Days = days.ToArray()
            };
        }
    }

    /// <summary>
    /// Holds the sort key of the last uploaded row. UploadPage compares it under binary collation
    /// to resume right after it.
    /// </summary>
    internal sealed class UsageUploadCursor
    {
        public string Day { get; set; }
        public string Window { get; set; }
        public string Action { get; set; }
        public string Kind { get; set; }
    }

    /// <summary>
    /// Complete is false only when rows beyond this page exist.
    /// </summary>
    internal sealed class UsageUploadPage
    {
        public UsageRow[] Rows { get; set; }
        public UsageUploadCursor Next { get; set; }
        public bool Complete { get; set; }
    }

    /// <summary>
    /// Aggregates one window and action pair across installations and days.
    /// </summary>
    internal sealed class UsageSqlFeature
    {
        public string Window { get; set; }
        public string Action { get; set; }
        public long Opens { get; set; }
        public long Clicks { get; set; }
        public long ActiveSeconds { get; set; }
        public HashSet<Guid> Installations { get; set; } = new HashSet<Guid>();
        public HashSet<string> Days { get; set; } = new HashSet<string>();
    }

    /// <summary>
    /// Per-day totals plus the distinct installations seen that day.
    /// </summary>
    internal sealed class UsageSqlDay
    {
        public string Day { get; set; }
        public long Opens { get; set; }
        public long Clicks { get; set; }
        public HashSet<Guid> Installations { get; set; } = new HashSet<Guid>();
    }

    /// <summary>
    /// Sessions is the sum of session rows, which are kept out of the feature list.
    /// </summary>
    internal sealed class UsageSqlReport
    {
        public Guid SourceId { get; set; }
        public string From { get; set; }
        public string Until { get; set; }
        public DateTimeOffset CheckedAt { get; set; }
        public UsageSqlFeature[] Rows { get; set; }
        public UsageSqlDay[] Daily { get; set; }
        public long Sessions { get; set; }
        public Guid[] Installations { get; set; }
        public string[] Days { get; set; }
    }
}
