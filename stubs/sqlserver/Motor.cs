// Stand-in for SQL Server: runs T-SQL batches and stored procedures statement by statement. Control flow, variables,
// cursors and transactions are kept here; each query or change is translated and handed on to PostgreSQL.
using System.Globalization;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Npgsql;

namespace SqlServerStub;

public sealed class ErrorSql : Exception
{
    public int Numero, Clase = 16, Estado = 1;
    public ErrorSql(int numero, string mensaje, int clase = 16, int estado = 1) : base(mensaje) { Numero = numero; Clase = clase; Estado = estado; }
}

public sealed class Variable { public string Tipo; public object Valor; }

public sealed class Ambito
{
    public readonly Dictionary<string, Variable> Vars = new(StringComparer.OrdinalIgnoreCase);
    public string Proc; public object Identidad; public int? Retorno; public ErrorSql ErrorActual;
    public readonly List<string> Temporales = new();
}

enum Flujo { Normal, Romper, Seguir, Volver }

sealed class Cursor { public SelectStatement Consulta; public List<object[]> Filas; public int Pos; }

/// <summary>Result of one PostgreSQL statement, read whole.</summary>
public sealed class Resultado
{
    public List<string> Nombres = new(); public List<string> Tipos = new(); public List<object[]> Filas = new(); public long Afectadas;
    /// <summary>Precision and scale of numeric columns read from their table (when known).</summary>
    public (int, int)?[] Escalas;
}

public sealed partial class Sesion
{
    NpgsqlConnection pg;
    public string BaseDatos = "master";
    int tranCount; bool nocount, xactAbort; long rowcount; int fetchStatus = -1; object identidad;
    readonly Dictionary<string, Cursor> cursores = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, string> identidades = new();
    int tablasVariable;

    // ------------------------------------------------------------------ PostgreSQL
    public static string CadenaPg = Environment.GetEnvironmentVariable("SQLSTUB_PG") ?? "Host=127.0.0.1;Port=5432;Username=postgres";
    static readonly HashSet<string> iniciadas = new();
    static readonly object candado = new();
    static readonly Dictionary<string, Dictionary<string, string>> nombresPorBd = new();

    static string NombrePg(string bd) => bd.ToLowerInvariant();

    public static bool ExisteBd(string bd)
    {
        using var c = new NpgsqlConnection(CadenaPg + ";Database=postgres;Pooling=false"); c.Open();
        using var cmd = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = $1", c);
        cmd.Parameters.Add(new NpgsqlParameter { Value = NombrePg(bd) });
        return cmd.ExecuteScalar() != null;
    }

    public static void CrearBd(string bd)
    {
        lock (candado)
        {
            if (ExisteBd(bd)) return;
            using var c = new NpgsqlConnection(CadenaPg + ";Database=postgres;Pooling=false"); c.Open();
            using var cmd = new NpgsqlCommand("CREATE DATABASE \"" + NombrePg(bd).Replace("\"", "") + "\" TEMPLATE template0 ENCODING 'UTF8'", c);
            cmd.ExecuteNonQuery();
        }
    }

    public void Conectar(string bd)
    {
        CrearBd(bd);
        var nuevo = new NpgsqlConnection(CadenaPg + ";Database=" + NombrePg(bd) + ";Pooling=false;Include Error Detail=true");
        nuevo.Open();
        lock (candado)
        {
            if (!iniciadas.Contains(NombrePg(bd)))
            {
                using (var cmd = new NpgsqlCommand("SELECT pg_advisory_lock(7431)", nuevo)) cmd.ExecuteNonQuery();
                try { using var cmd = new NpgsqlCommand(Catalogo.Inicial, nuevo); cmd.ExecuteNonQuery(); }
                finally { using var cmd = new NpgsqlCommand("SELECT pg_advisory_unlock(7431)", nuevo); cmd.ExecuteNonQuery(); }
                iniciadas.Add(NombrePg(bd));
                nuevo.ReloadTypes();
            }
            if (!nombresPorBd.ContainsKey(NombrePg(bd)))
            {
                var d = new Dictionary<string, string>();
                using var cmd = new NpgsqlCommand("SELECT nombre_pg, nombre FROM _tsql_nombres", nuevo);
                using var r = cmd.ExecuteReader();
                while (r.Read()) d[r.GetString(0)] = r.GetString(1);
                nombresPorBd[NombrePg(bd)] = d;
            }
        }
        // USE opens a new connection and closes the old one, so an open transaction ends and the
        // count goes back to 0; SQL Server keeps the transaction across USE.
        pg?.Dispose();
        pg = nuevo; BaseDatos = bd; tranCount = 0;
    }

    public void Cerrar() { try { pg?.Dispose(); } catch { } }

    Dictionary<string, string> Nombres => nombresPorBd[NombrePg(BaseDatos)];

    void RegistrarNombres(TSqlFragment f)
    {
        var v = new ColectorIdentificadores(); f.Accept(v);
        List<string> nuevos;
        lock (candado) nuevos = v.Ids.Where(n => n != n.ToLowerInvariant() && !(Nombres.TryGetValue(n.ToLowerInvariant(), out var x) && x == n)).Distinct().ToList();
        if (nuevos.Count == 0) return;
        var sb = new StringBuilder("INSERT INTO _tsql_nombres (nombre_pg, nombre) VALUES ");
        sb.Append(string.Join(", ", nuevos.Select(n => "(" + Traductor.Literal(n.ToLowerInvariant()) + ", " + Traductor.Literal(n) + ")")));
        sb.Append(" ON CONFLICT (nombre_pg) DO UPDATE SET nombre = EXCLUDED.nombre");
        Pg(sb.ToString());
        lock (candado) foreach (var n in nuevos) Nombres[n.ToLowerInvariant()] = n;
    }

    sealed class ColectorIdentificadores : TSqlFragmentVisitor
    {
        public readonly List<string> Ids = new();
        public override void Visit(Identifier node) { if (!node.Value.StartsWith("@")) Ids.Add(node.Value); }
    }

    /// <summary>Runs one PostgreSQL statement, reading any rows; errors become SQL Server errors.</summary>
    Resultado Pg(string sql, bool filas = false)
    {
        bool punto = tranCount > 0;
        if (Program.Traza) Console.Error.WriteLine("PG> " + sql);
        try
        {
            if (punto) Simple("SAVEPOINT sp_stub");
            var res = new Resultado();
            using (var cmd = new NpgsqlCommand(sql, pg) { CommandTimeout = 0 })
            using (var r = cmd.ExecuteReader())
            {
                if (r.FieldCount > 0)
                {
                    for (int i = 0; i < r.FieldCount; i++) { res.Nombres.Add(r.GetName(i)); res.Tipos.Add(r.GetDataTypeName(i)); }
                    if (res.Tipos.Any(x => x.StartsWith("numeric")))
                    {
                        var esquema = r.GetColumnSchema();
                        res.Escalas = esquema.Select(c => c.NumericPrecision is int p && p > 0 && c.NumericScale is int e ? ((int, int)?)(p, e) : null).ToArray();
                    }
                    while (r.Read())
                    {
                        var fila = new object[r.FieldCount];
                        for (int i = 0; i < r.FieldCount; i++) fila[i] = r.IsDBNull(i) ? null : Valor(r, i);
                        res.Filas.Add(fila);
                    }
                }
                while (r.NextResult()) { }
                res.Afectadas = r.RecordsAffected < 0 ? res.Filas.Count : r.RecordsAffected;
            }
            if (punto) Simple("RELEASE SAVEPOINT sp_stub");
            return res;
        }
        catch (PostgresException e)
        {
            if (punto) Simple("ROLLBACK TO SAVEPOINT sp_stub; RELEASE SAVEPOINT sp_stub");
            throw Traducir(e);
        }
    }

    static object Valor(NpgsqlDataReader r, int i)
    {
        var t = r.GetDataTypeName(i);
        if (t == "date") return r.GetDateTime(i);
        if (t == "citext" || t == "unknown") return r.GetString(i);
        var v = r.GetValue(i);
        if (v is DateTimeOffset o) return o.LocalDateTime;
        return v;
    }

    /// <summary>A statement of the T-SQL being run; in check mode (sp_stub_ensayar) PostgreSQL only plans it.</summary>
    Resultado PgSentencia(string sql)
    {
        if (!ensayo) return Pg(sql);
        Pg("EXPLAIN " + sql);
        return new Resultado();
    }
    bool ensayo;

    void Simple(string sql) { using var cmd = new NpgsqlCommand(sql, pg); cmd.ExecuteNonQuery(); }

    static ErrorSql Traducir(PostgresException e)
    {
        switch (e.SqlState)
        {
            case "23505":
                // A UNIQUE constraint whose name neither starts with pk nor ends in _pkey gets
                // 2601 here, while SQL Server reports 2627 for any PRIMARY KEY or UNIQUE
                // constraint and keeps 2601 for unique indexes.
                return new ErrorSql(e.ConstraintName != null && e.ConstraintName.StartsWith("pk", StringComparison.OrdinalIgnoreCase) || (e.ConstraintName ?? "").EndsWith("_pkey") ? 2627 : 2601,
                    $"Cannot insert duplicate key row in object 'dbo.{e.TableName}' with unique index '{e.ConstraintName}'. {e.Detail}", 14);
            case "23503": return new ErrorSql(547, $"The statement conflicted with the FOREIGN KEY constraint \"{e.ConstraintName}\". The conflict occurred in database, table \"dbo.{e.TableName}\". {e.Detail}");
            case "23502": return new ErrorSql(515, $"Cannot insert the value NULL into column '{e.ColumnName}', table '{e.TableName}'; column does not allow nulls. INSERT fails.");
            case "23514": return new ErrorSql(547, $"The statement conflicted with the CHECK constraint \"{e.ConstraintName}\".");
            case "42P01": return new ErrorSql(208, "Invalid object name: " + e.MessageText);
            case "42703": return new ErrorSql(207, "Invalid column name: " + e.MessageText);
            case "42P07": return new ErrorSql(2714, "There is already an object named in the database: " + e.MessageText);
            case "22012": return new ErrorSql(8134, "Divide by zero error encountered.");
            case "22001": return new ErrorSql(8152, "String or binary data would be truncated.");
            case "22003": return new ErrorSql(8115, "Arithmetic overflow error converting expression to data type.");
            case "22P02": case "22007": case "22008": return new ErrorSql(245, "Conversion failed: " + e.MessageText);
            case "40P01": return new ErrorSql(1205, "Transaction was deadlocked and has been chosen as the deadlock victim.", 13);
            case "55P03": return new ErrorSql(1222, "Lock request time out period exceeded.");
        }
        return new ErrorSql(50000, e.MessageText + (e.Position > 0 ? $" (pg {e.SqlState})" : ""));
    }

    // ------------------------------------------------------------------ batches
    /// <summary>Parses and runs a T-SQL batch (GO lines split it into several).</summary>
    public void EjecutarLote(string texto, Ambito a)
    {
        var script = Parsear(texto);
        foreach (var b in script.Batches) EjecutarLista(b.Statements, a);
    }

    static readonly Dictionary<string, TSqlScript> cache = new();
    public static TSqlScript Parsear(string texto)
    {
        lock (cache) if (cache.TryGetValue(texto, out var c)) return c;
        var frag = new TSql160Parser(true).Parse(new StringReader(texto), out var errores);
        if (errores.Count > 0)
        {
            var e = errores[0];
            throw new ErrorSql(102, $"Incorrect syntax near line {e.Line}: {e.Message}", 15);
        }
        var s = (TSqlScript)frag;
        lock (cache) { if (cache.Count > 2000) cache.Clear(); cache[texto] = s; }
        return s;
    }

    Flujo EjecutarLista(IList<TSqlStatement> lista, Ambito a)
    {
        foreach (var s in lista)
        {
            // An error ends the whole list here, while SQL Server goes on with the next statement
            // after many statement-level errors, such as a duplicate key, unless XACT_ABORT is on.
            var f = Ejecutar(s, a);
            if (f != Flujo.Normal) return f;
        }
        return Flujo.Normal;
    }

    Traductor NuevoTraductor(Ambito a, TSqlFragment f)
    {
        var t = new Traductor(n => LeerVariable(a, n), n => Global(a, n));
        t.Preparar(f);
        return t;
    }

    object LeerVariable(Ambito a, string n)
    {
        if (a.Vars.TryGetValue(n, out var v))
        {
            if (v.Valor != null || v.Tipo == null) return v.Valor;
            var k = v.Tipo.IndexOf('('); var b = k < 0 ? v.Tipo : v.Tipo.Substring(0, k);
            var args = k < 0 ? new List<string>() : v.Tipo.Substring(k + 1).TrimEnd(')').Split(',').ToList();
            var pg = Traductor.TipoPg(b, args);
            return pg == "citext" || pg == b.ToLowerInvariant() ? null : new NuloTipado { Tipo = pg };
        }
        if (ensayo) return null;
        throw new ErrorSql(137, $"Must declare the scalar variable \"{n}\".", 15);
    }

    object Global(Ambito a, string n) => n.ToUpperInvariant() switch
    {
        "@@ROWCOUNT" => (int)rowcount,
        "@@IDENTITY" => identidad == null ? null : Convert.ToDecimal(identidad),
        "SCOPE_IDENTITY" => a.Identidad == null ? null : Convert.ToDecimal(a.Identidad),
        "@@TRANCOUNT" => tranCount,
        "@@FETCH_STATUS" => fetchStatus,
        "@@ERROR" => 0,
        "@@SPID" => pg.ProcessID,
        "@@SERVERNAME" => Environment.MachineName,
        "@@SERVICENAME" => "MSSQLSERVER",
        "@@VERSION" => "Microsoft SQL Server 2019 (stand-in over PostgreSQL)",
        "@@LANGUAGE" => "us_english",
        "@@MAX_PRECISION" => 38,
        "DB_NAME" => BaseDatos,
        "XACT_STATE" => tranCount > 0 ? 1 : 0,
        "ERROR_MESSAGE" => a.ErrorActual?.Message,
        "ERROR_NUMBER" => a.ErrorActual?.Numero,
        "ERROR_SEVERITY" => a.ErrorActual?.Clase,
        "ERROR_STATE" => a.ErrorActual?.Estado,
        "ERROR_LINE" => a.ErrorActual == null ? null : 1,
        "ERROR_PROCEDURE" => a.ErrorActual == null ? null : a.Proc,
        _ => throw new ErrorSql(137, $"Must declare the scalar variable \"{n}\".", 15)
    };

    object Evaluar(ScalarExpression e, Ambito a)
    {
        switch (e)
        {
            case null: return null;
            case IntegerLiteral i: return long.TryParse(i.Value, out var l) && l <= int.MaxValue ? (object)(int)l : decimal.Parse(i.Value, CultureInfo.InvariantCulture);
            case NumericLiteral n: return decimal.Parse(n.Value, CultureInfo.InvariantCulture);
            case StringLiteral s: return s.Value;
            case NullLiteral: return null;
            case VariableReference v: { var x = LeerVariable(a, v.Name); return x is NuloTipado ? null : x; }
            case ParenthesisExpression p: return Evaluar(p.Expression, a);
            case GlobalVariableExpression g: return Global(a, g.Name);
        }
        var t = NuevoTraductor(a, e);
        var r = PgSentencia("SELECT " + t.T(e));
        return r.Filas.Count > 0 ? r.Filas[0][0] : null;
    }

    bool Predicado(BooleanExpression e, Ambito a)
    {
        var t = NuevoTraductor(a, e);
        var r = PgSentencia("SELECT CASE WHEN " + t.T(e) + " THEN 1 ELSE 0 END");
        return r.Filas.Count > 0 && Convert.ToInt32(r.Filas[0][0]) == 1;
    }

    /// <summary>Converts a value to a T-SQL declared type.</summary>
    public static object Ajustar(object v, string tipo)
    {
        if (v == null || v is DBNull || tipo == null) return v is DBNull ? null : v;
        var t = tipo.ToLowerInvariant(); string args = null; int k = t.IndexOf('(');
        if (k >= 0) { args = t.Substring(k + 1).TrimEnd(')'); t = t.Substring(0, k).Trim(); }
        var inv = CultureInfo.InvariantCulture;
        try
        {
            switch (t)
            {
                // smallint and tinyint get no range check, so 300 is kept for a tinyint where SQL
                // Server raises an arithmetic overflow.
                case "int": case "smallint": case "tinyint":
                    if (v is bool b) return b ? 1 : 0;
                    if (v is string s0) return int.Parse(s0.Trim(), inv);
                    return Convert.ToInt32(v is double || v is float ? Math.Truncate(Convert.ToDouble(v)) : v is decimal dm ? decimal.Truncate(dm) : v, inv);
                // Convert.ToInt64 rounds a double to the nearest even integer (2.5 gives 2, 2.7
                // gives 3), while SQL Server truncates a float converted to bigint.
                case "bigint": if (v is bool b2) return b2 ? 1L : 0L; return Convert.ToInt64(v is decimal dm2 ? decimal.Truncate(dm2) : v, inv);
                // Any string other than "1" or "true" becomes false, so "2" gives false; SQL
                // Server turns a nonzero number string into 1 and fails on text it cannot read.
                case "bit": if (v is bool) return v; if (v is string s1) return s1 == "1" || s1.Equals("true", StringComparison.OrdinalIgnoreCase); return Convert.ToDecimal(v, inv) != 0;
                case "decimal": case "numeric":
                    {
                        int esc = 0; if (args != null) { var ps = args.Split(','); if (ps.Length > 1) esc = int.Parse(ps[1].Trim()); }
                        return decimal.Round(v is bool b3 ? (b3 ? 1 : 0) : Convert.ToDecimal(v, inv), esc, MidpointRounding.AwayFromZero);
                    }
                case "money": case "smallmoney": return decimal.Round(Convert.ToDecimal(v, inv), 4);
                case "float": case "real": return Convert.ToDouble(v, inv);
                // No rounding is done, while SQL Server rounds datetime to 1/300 second and
                // smalldatetime to the minute.
                case "datetime": case "datetime2": case "smalldatetime": return v is DateTime ? v : Convert.ToDateTime(v, inv);
                case "date": return (v is DateTime d ? d : Convert.ToDateTime(v, inv)).Date;
                case "time": return v is TimeSpan ? v : v is DateTime d2 ? d2.TimeOfDay : TimeSpan.Parse(v.ToString(), inv);
                case "uniqueidentifier": return v is Guid ? v : Guid.Parse(v.ToString());
                // Text becomes UTF-8 bytes; SQL Server converts a string with its own encoding,
                // two bytes per character for nvarchar.
                case "varbinary": case "binary": case "image": return v is byte[] ? v : Encoding.UTF8.GetBytes(v.ToString());
                case "varchar": case "nvarchar": case "char": case "nchar": case "sysname": case "text": case "ntext": case "xml":
                    {
                        var s = v is string s2 ? s2 : EscritorTds.ATexto(v);
                        int n = t == "sysname" ? 128 : args == null ? (t == "text" || t == "ntext" || t == "xml" ? int.MaxValue : 1) : args == "max" ? int.MaxValue : int.Parse(args);
                        // char and nchar are cut to length but not padded with spaces, as SQL
                        // Server pads them.
                        return s.Length > n ? s.Substring(0, n) : s;
                    }
            }
        }
        catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
        {
            throw new ErrorSql(245, $"Conversion failed when converting the value '{v}' to data type {tipo}.");
        }
        return v;
    }

    // ------------------------------------------------------------------ statements
    Flujo Ejecutar(TSqlStatement s, Ambito a)
    {
        try
        {
            return EjecutarSinCaptura(s, a);
        }
        catch (ErrorSql) { throw; }
        catch (NpgsqlException e) { throw new ErrorSql(50000, e.Message); }
        catch (InvalidOperationException e) { throw new ErrorSql(50000, e.Message); }
        catch (NotSupportedException e) { throw new ErrorSql(50000, "No soportado por el servidor sustituto: " + e.Message); }
        catch (ArgumentException e) { throw new ErrorSql(50000, e.Message); }
        catch (FormatException e) { throw new ErrorSql(245, e.Message); }
    }

    Flujo EjecutarSinCaptura(TSqlStatement s, Ambito a)
    {
        switch (s)
        {
            case BeginEndBlockStatement b: return EjecutarLista(b.StatementList.Statements, a);
            case IfStatement i:
                if (Predicado(i.Predicate, a)) return Ejecutar(i.ThenStatement, a);
                return i.ElseStatement != null ? Ejecutar(i.ElseStatement, a) : Flujo.Normal;
            case WhileStatement w:
                while (Predicado(w.Predicate, a))
                {
                    var f = Ejecutar(w.Statement, a);
                    if (f == Flujo.Romper) break;
                    if (f == Flujo.Volver) return f;
                }
                return Flujo.Normal;
            case BreakStatement: return Flujo.Romper;
            case ContinueStatement: return Flujo.Seguir;
            case ReturnStatement r: a.Retorno = r.Expression == null ? 0 : Convert.ToInt32(Evaluar(r.Expression, a) ?? 0); return Flujo.Volver;
            case TryCatchStatement tc:
                try { return EjecutarLista(tc.TryStatements.Statements, a); }
                catch (ErrorSql e)
                {
                    var previo = a.ErrorActual; a.ErrorActual = e;
                    try { return EjecutarLista(tc.CatchStatements.Statements, a); } finally { a.ErrorActual = previo; }
                }
            case DeclareVariableStatement d:
                foreach (var e in d.Declarations)
                {
                    var tipo = Traductor.TipoSql(e.DataType);
                    a.Vars[e.VariableName.Value] = new Variable { Tipo = tipo, Valor = e.Value == null ? null : Ajustar(Evaluar(e.Value, a), tipo) };
                }
                return Flujo.Normal;
            case DeclareTableVariableStatement dt:
                {
                    var nombre = dt.Body.VariableName.Value;
                    var tabla = new Tabla { NombrePg = nombre + "_" + (++tablasVariable) };
                    var t = NuevoTraductor(a, dt.Body.Definition);
                    Pg("CREATE TEMP TABLE " + Traductor.Nombre(tabla.NombrePg) + " (" + Definicion(t, dt.Body.Definition, tabla.NombrePg) + ")");
                    a.Vars[nombre] = new Variable { Tipo = "table", Valor = tabla };
                    RegistrarNombres(dt);
                    a.Temporales.Add(tabla.NombrePg);
                    return Flujo.Normal;
                }
            case SetVariableStatement sv: Asignar(a, sv.Variable.Name, sv.AssignmentKind, sv.Expression); return Flujo.Normal;
            case SelectStatement sel: Seleccionar(sel, a); return Flujo.Normal;
            case InsertStatement ins: Insertar(ins, a); return Flujo.Normal;
            case UpdateStatement up: Actualizar(up, a); return Flujo.Normal;
            case DeleteStatement del: Borrar(del, a); return Flujo.Normal;
            case MergeStatement me: Fusionar(me, a); return Flujo.Normal;
            case PrintStatement p: o.Mensaje(false, 0, 1, 0, EscritorTds.ATexto(Evaluar(p.Expression, a)), a.Proc, 1); return Flujo.Normal;
            case RaiseErrorStatement re: Raiserror(re, a); return Flujo.Normal;
            case ThrowStatement th:
                if (th.ErrorNumber == null) throw a.ErrorActual ?? new ErrorSql(10704, "To rethrow an error, a THROW statement must be used inside a CATCH block.", 15);
                // No check that the number is 50000 or above; SQL Server rejects a lower THROW
                // number with error 35100.
                throw new ErrorSql(Convert.ToInt32(Evaluar(th.ErrorNumber, a)), EscritorTds.ATexto(Evaluar(th.Message, a)), 16, Convert.ToInt32(Evaluar(th.State, a) ?? 1));
            case BeginTransactionStatement: Comenzar(); return Flujo.Normal;
            case CommitTransactionStatement: Confirmar(); return Flujo.Normal;
            case RollbackTransactionStatement rb:
                if (rb.Name != null && puntosGuardado.Contains(NombreTx(rb.Name, a))) { Simple("ROLLBACK TO SAVEPOINT " + Traductor.Nombre(NombreTx(rb.Name, a))); return Flujo.Normal; }
                Revertir(); return Flujo.Normal;
            case SaveTransactionStatement sp:
                { var n = NombreTx(sp.Name, a); Simple("SAVEPOINT " + Traductor.Nombre(n)); puntosGuardado.Add(n); return Flujo.Normal; }
            case ExecuteStatement ex: Exec(ex.ExecuteSpecification, a); return Flujo.Normal;
            case PredicateSetStatement ps:
                if ((ps.Options & SetOptions.NoCount) != 0) nocount = ps.IsOn;
                if ((ps.Options & SetOptions.XactAbort) != 0) xactAbort = ps.IsOn;
                if ((ps.Options & SetOptions.FmtOnly) != 0) fmtOnly = ps.IsOn;
                return Flujo.Normal;
            case SetIdentityInsertStatement si:
                if (!si.IsOn) SincronizarIdentidad(NuevoTraductor(a, si).NombreObjeto(si.Table));
                return Flujo.Normal;
            case SetCommandStatement sc:
                foreach (var c in sc.Commands.OfType<GeneralSetCommand>().Where(c => c.CommandType == GeneralSetCommandType.LockTimeout))
                {
                    // SET LOCK_TIMEOUT n (ms, -1 = wait forever): a lock wait past it fails with 1222
                    var ms = Convert.ToInt32(Evaluar(c.Parameter, a) ?? -1);
                    // LOCK_TIMEOUT 0, which in SQL Server fails at once on a lock wait, becomes 1
                    // ms here because 0 turns PostgreSQL's timeout off.
                    Simple("SET lock_timeout = " + (ms < 0 ? 0 : Math.Max(ms, 1)));
                }
                return Flujo.Normal;
            // Accepted and ignored: SET ROWCOUNT does not limit rows and the isolation level stays
            // the PostgreSQL one, unlike SQL Server.
            case SetTransactionIsolationLevelStatement: case SetRowCountStatement: case SetStatisticsStatement:
            case SetOnOffStatement: case GrantStatement: case DenyStatement: case RevokeStatement: case CheckpointStatement: case DbccStatement:
            case AlterDatabaseSetStatement: case AlterDatabaseStatement: case SetErrorLevelStatement: case SetTextSizeStatement:
                return Flujo.Normal;
            case WaitForStatement wf:
                // Only WAITFOR DELAY with a readable time string waits; WAITFOR TIME returns at
                // once, where SQL Server waits until that time of day.
                if (wf.WaitForOption == WaitForOption.Delay && Evaluar(wf.Parameter, a) is string dl && TimeSpan.TryParse(dl, out var ts)) Thread.Sleep(ts);
                return Flujo.Normal;
            case UseStatement us: Usar(us.DatabaseName.Value); return Flujo.Normal;
            case CreateDatabaseStatement cd:
                if (ExisteBd(cd.DatabaseName.Value)) throw new ErrorSql(1801, $"Database '{cd.DatabaseName.Value}' already exists. Choose a different database name.");
                CrearBd(cd.DatabaseName.Value); return Flujo.Normal;
            case BackupDatabaseStatement bk: Respaldar(bk, a); return Flujo.Normal;
            case RestoreStatement rs: Restaurar(rs, a); return Flujo.Normal;
            case InsertBulkStatement ib: InsertarMasivo(ib, a); return Flujo.Normal;
            case BackupStatement: throw new ErrorSql(3201, "Only BACKUP DATABASE is available on this server.");
            case DeclareCursorStatement dc:
                // An existing cursor of the same name is replaced silently, whereas SQL Server
                // raises error 16915.
                cursores[dc.Name.Value] = new Cursor { Consulta = dc.CursorDefinition.Select }; return Flujo.Normal;
            case OpenCursorStatement oc:
                {
                    var c = BuscarCursor(oc.Cursor);
                    var t = NuevoTraductor(a, c.Consulta);
                    // All rows are read at OPEN, so later changes to the tables are not seen, as
                    // with a STATIC cursor, whatever options were declared.
                    c.Filas = PgSentencia(TextoSelect(t, c.Consulta)).Filas; c.Pos = 0; return Flujo.Normal;
                }
            case FetchCursorStatement fc:
                {
                    var c = BuscarCursor(fc.Cursor);
                    if (c.Filas != null && c.Pos < c.Filas.Count)
                    {
                        var fila = c.Filas[c.Pos++];
                        // The fetch direction is not read, so FETCH PRIOR, FIRST or ABSOLUTE act
                        // as NEXT, and a variable count that differs from the column count raises
                        // no error as it does in SQL Server.
                        for (int i = 0; i < fc.IntoVariables.Count && i < fila.Length; i++) Poner(a, fc.IntoVariables[i].Name, fila[i]);
                        fetchStatus = 0;
                    }
                    else fetchStatus = -1;
                    return Flujo.Normal;
                }
            case CloseCursorStatement cc: BuscarCursor(cc.Cursor).Filas = null; return Flujo.Normal;
            case DeallocateCursorStatement dcc: cursores.Remove(dcc.Cursor.Name.Identifier?.Value ?? dcc.Cursor.Name.Value); return Flujo.Normal;
            case CreateTableStatement ct: CrearTabla(ct, a); return Flujo.Normal;
            case AlterTableAddTableElementStatement at: AgregarATabla(at, a); return Flujo.Normal;
            case AlterTableAlterColumnStatement ac: AlterarColumna(ac, a); return Flujo.Normal;
            case AlterTableDropTableElementStatement ad: QuitarDeTabla(ad, a); return Flujo.Normal;
            case AlterTableConstraintModificationStatement: case AlterTableSetStatement: case AlterIndexStatement: case UpdateStatisticsStatement: return Flujo.Normal;
            case CreateIndexStatement ci: CrearIndice(ci, a); return Flujo.Normal;
            case DropIndexStatement di:
                foreach (var c in di.DropIndexClauses)
                {
                    string n = c is DropIndexClause d ? d.Index.Value : c is BackwardsCompatibleDropIndexClause bc ? bc.Index.ChildIdentifier.Value : null;
                    Pg("DROP INDEX " + (di.IsIfExists ? "IF EXISTS " : "") + Traductor.Nombre(n));
                }
                identidades.Clear(); return Flujo.Normal;
            case DropTableStatement dt2:
                foreach (var o2 in dt2.Objects) Pg("DROP TABLE " + (dt2.IsIfExists ? "IF EXISTS " : "") + NuevoTraductor(a, o2).NombreObjeto(o2));
                identidades.Clear(); return Flujo.Normal;
            case DropViewStatement dv:
                foreach (var o2 in dv.Objects) { Pg("DROP VIEW " + (dv.IsIfExists ? "IF EXISTS " : "") + NuevoTraductor(a, o2).NombreObjeto(o2)); QuitarModulo(o2.BaseIdentifier.Value); }
                return Flujo.Normal;
            case DropProcedureStatement dp:
                foreach (var o2 in dp.Objects)
                    if (!QuitarModulo(o2.BaseIdentifier.Value) && !dp.IsIfExists) throw new ErrorSql(3701, $"Cannot drop the procedure '{o2.BaseIdentifier.Value}', because it does not exist or you do not have permission.", 11);
                return Flujo.Normal;
            case DropFunctionStatement df:
                // A missing function, like a missing trigger below, is dropped without error even
                // without IF EXISTS; SQL Server raises 3701.
                foreach (var o2 in df.Objects) { QuitarModulo(o2.BaseIdentifier.Value); Pg("DROP FUNCTION IF EXISTS " + Traductor.Nombre(o2.BaseIdentifier.Value)); }
                return Flujo.Normal;
            case DropTriggerStatement dtr: foreach (var o2 in dtr.Objects) QuitarModulo(o2.BaseIdentifier.Value); return Flujo.Normal;
            case ProcedureStatementBody pb: GuardarModulo(pb.ProcedureReference.Name.BaseIdentifier.Value, "P", s, pb is CreateProcedureStatement, pb is AlterProcedureStatement); return Flujo.Normal;
            case ViewStatementBody vb: CrearVista(vb, a); return Flujo.Normal;
            case FunctionStatementBody fb: CrearFuncion(fb, a); return Flujo.Normal;
            case TriggerStatementBody tb: GuardarModulo(tb.Name.BaseIdentifier.Value, "TR", s, false, false); return Flujo.Normal;
        }
        throw new ErrorSql(50000, "Instrucción no soportada por el servidor sustituto: " + s.GetType().Name);
    }

    readonly HashSet<string> puntosGuardado = new(StringComparer.OrdinalIgnoreCase);
    string NombreTx(IdentifierOrValueExpression n, Ambito a) => n.Identifier?.Value ?? Convert.ToString(Evaluar(n.ValueExpression, a));

    Cursor BuscarCursor(CursorId id)
    {
        var n = id.Name.Identifier?.Value ?? id.Name.Value;
        if (!cursores.TryGetValue(n, out var c)) throw new ErrorSql(16916, $"A cursor with the name '{n}' does not exist.");
        return c;
    }

    void Poner(Ambito a, string nombre, object valor)
    {
        if (!a.Vars.TryGetValue(nombre, out var v)) throw new ErrorSql(137, $"Must declare the scalar variable \"{nombre}\".", 15);
        v.Valor = Ajustar(valor, v.Tipo);
    }

    void Asignar(Ambito a, string nombre, AssignmentKind tipo, ScalarExpression e)
    {
        if (tipo == AssignmentKind.Equals) { Poner(a, nombre, Evaluar(e, a)); return; }
        var op = tipo switch
        {
            AssignmentKind.AddEquals => "+", AssignmentKind.SubtractEquals => "-", AssignmentKind.MultiplyEquals => "*", AssignmentKind.DivideEquals => "/",
            AssignmentKind.ModEquals => "%", _ => "+"
        };
        var t = NuevoTraductor(a, e);
        var r = Pg("SELECT " + Traductor.Literal(LeerVariable(a, nombre)) + " " + op + " (" + t.T(e) + ")");
        Poner(a, nombre, r.Filas[0][0]);
    }

    void Raiserror(RaiseErrorStatement re, Ambito a)
    {
        var m = Evaluar(re.FirstParameter, a);
        var sev = Convert.ToInt32(Evaluar(re.SecondParameter, a) ?? 16);
        var est = Convert.ToInt32(Evaluar(re.ThirdParameter, a) ?? 1);
        var args = re.OptionalParameters.Select(p => Evaluar(p, a)).ToList();
        string msg; int num = 50000;
        // A message number becomes the text "Error n" instead of the message SQL Server stores for
        // it in sys.messages.
        if (m is int id) { num = id; msg = "Error " + id; }
        else msg = Formato(Convert.ToString(m), args);
        if (sev <= 10) { o.Mensaje(false, num, est, sev, msg, a.Proc, 1); return; }
        throw new ErrorSql(num, msg, sev, est);
    }

    static string Formato(string f, List<object> args)
    {
        var sb = new StringBuilder(); int k = 0;
        for (int i = 0; i < f.Length; i++)
        {
            if (f[i] != '%' || i + 1 >= f.Length) { sb.Append(f[i]); continue; }
            if (f[i + 1] == '%') { sb.Append('%'); i++; continue; }
            int j = i + 1; while (j < f.Length && !char.IsLetter(f[j])) j++;
            // Width, precision and flags are skipped, so %5d or %-10s print the bare value that
            // SQL Server would pad, and an I64 prefix leaves the % as text.
            if (j < f.Length && "sdiuxXoc".IndexOf(f[j]) >= 0) { sb.Append(k < args.Count ? EscritorTds.ATexto(args[k++]) ?? "(null)" : ""); i = j; }
            else sb.Append(f[i]);
        }
        return sb.ToString();
    }

    // ------------------------------------------------------------------ transactions
    void Comenzar()
    {
        if (tranCount == 0) { Simple("BEGIN"); o.EnvChangeBytes(8, IdTx(), Array.Empty<byte>()); }
        tranCount++;
    }
    void Confirmar()
    {
        if (tranCount == 0) throw new ErrorSql(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (--tranCount == 0) { Simple("COMMIT"); puntosGuardado.Clear(); o.EnvChangeBytes(9, Array.Empty<byte>(), IdTx()); }
    }
    void Revertir()
    {
        if (tranCount == 0) throw new ErrorSql(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        tranCount = 0; Simple("ROLLBACK"); puntosGuardado.Clear(); o.EnvChangeBytes(10, Array.Empty<byte>(), IdTx());
    }
    /// <summary>
    /// Every transaction reports the same eight-byte descriptor, unlike SQL Server, which gives
    /// each one its own.
    /// </summary>
    static byte[] IdTx() => new byte[] { 1, 0, 0, 0, 0, 0, 0, 0 };

    void Usar(string bd)
    {
        if (!ExisteBd(bd)) throw new ErrorSql(911, $"Database '{bd}' does not exist. Make sure that the name is entered correctly.");
        var antes = BaseDatos; Conectar(bd); o.EnvChange(1, bd, antes);
    }
}
