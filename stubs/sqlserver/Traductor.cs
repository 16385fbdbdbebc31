// Stand-in for SQL Server: turns one parsed T-SQL statement into PostgreSQL text, token by token, rewriting only the
// constructs the project's SQL uses (names, variables, TOP, hints, T-SQL functions, CONVERT/CAST types, APPLY, OUTPUT...).
using System.Globalization;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStub;

public sealed class Traductor
{
    readonly Func<string, object> leerVariable;
    readonly Func<string, object> leerGlobal;
    IList<TSqlParserToken> tk;
    readonly Dictionary<int, List<TSqlFragment>> porInicio = new();
    readonly Dictionary<TSqlFragment, int> orden = new();
    readonly HashSet<TSqlFragment> enCurso = new();
    readonly HashSet<int> saltar = new();
    readonly HashSet<QueryExpression> enUnion = new();
    /// <summary>Column names of OUTPUT clauses are emitted without INSERTED./DELETED.</summary>
    bool sinPseudoTabla;

    public Traductor(Func<string, object> variable, Func<string, object> global) { leerVariable = variable; leerGlobal = global; }

    sealed class Recolector : TSqlFragmentVisitor
    {
        public readonly List<TSqlFragment> Nodos = new();
        public override void Visit(TSqlFragment node) { if (node.FirstTokenIndex >= 0) Nodos.Add(node); }
    }

    public void Preparar(TSqlFragment raiz)
    {
        tk = raiz.ScriptTokenStream;
        var r = new Recolector(); raiz.Accept(r);
        foreach (var n in r.Nodos)
        {
            if (!orden.ContainsKey(n)) orden[n] = orden.Count;
            if (!porInicio.TryGetValue(n.FirstTokenIndex, out var l)) porInicio[n.FirstTokenIndex] = l = new List<TSqlFragment>();
            l.Add(n);
            switch (n)
            {
                // Index options in the WITH (...) list are dropped in this stub, so settings such
                // as IGNORE_DUP_KEY have no effect and duplicate keys fail, whereas SQL Server
                // with IGNORE_DUP_KEY = ON discards them with a warning.
                case UniqueConstraintDefinition u when u.IndexOptions.Count > 0: SaltarOpciones(u.IndexOptions[0].FirstTokenIndex, u.IndexOptions[^1].LastTokenIndex); break;
                case CreateIndexStatement ci when ci.IndexOptions.Count > 0: SaltarOpciones(ci.IndexOptions[0].FirstTokenIndex, ci.IndexOptions[^1].LastTokenIndex); break;
                case FileGroupOrPartitionScheme f: SaltarAntes(f.FirstTokenIndex, TSqlTokenType.On); Saltar(f); break;
                case BinaryQueryExpression bq: enUnion.Add(bq.FirstQueryExpression); enUnion.Add(bq.SecondQueryExpression); break;
                // text constants compared with text constants: compared as citext, case-insensitive like the default collation
                case BooleanComparisonExpression bc when TextoFijo(bc.FirstExpression) && TextoFijo(bc.SecondExpression): aCitext.Add(bc.FirstExpression); break;
                case InPredicate ip when ip.Subquery == null && TextoFijo(ip.Expression) && ip.Values.All(TextoFijo): aCitext.Add(ip.Expression); break;
                case SimpleCaseExpression sc when TextoFijo(sc.InputExpression) && sc.WhenClauses.All(w => TextoFijo(w.WhenExpression)): aCitext.Add(sc.InputExpression); break;
            }
        }
    }

    readonly HashSet<ScalarExpression> aCitext = new();

    bool TextoFijo(ScalarExpression e)
    {
        if (e is StringLiteral) return true;
        if (e is not VariableReference v) return false;
        try { return leerVariable(v.Name) is string; } catch (ErrorSql) { return false; }
    }

    void Saltar(TSqlFragment f) { for (int i = f.FirstTokenIndex; i <= f.LastTokenIndex; i++) saltar.Add(i); }
    void SaltarAntes(int i, TSqlTokenType tipo)
    {
        for (int j = i - 1; j >= 0; j--)
        {
            if (tk[j].TokenType == TSqlTokenType.WhiteSpace) continue;
            if (tk[j].TokenType == tipo || tk[j].Text.Equals("TEXTIMAGE_ON", StringComparison.OrdinalIgnoreCase)) saltar.Add(j);
            break;
        }
    }
    void SaltarOpciones(int desde, int hasta)
    {
        // WITH ( options )
        int a = desde - 1; while (a > 0 && tk[a].TokenType != TSqlTokenType.With) a--;
        int b = hasta + 1; while (b < tk.Count && tk[b].TokenType != TSqlTokenType.RightParenthesis) b++;
        for (int i = a; i <= b; i++) saltar.Add(i);
    }

    // ------------------------------------------------------------------ emission
    public string T(TSqlFragment f)
    {
        if (f == null) return "";
        var sb = new StringBuilder();
        if (enCurso.Contains(f)) { Rango(f.FirstTokenIndex, f.LastTokenIndex, sb); return sb.ToString(); }
        var esp = Especial(f);
        if (esp != null) return esp;
        enCurso.Add(f); Rango(f.FirstTokenIndex, f.LastTokenIndex, sb); enCurso.Remove(f);
        return sb.ToString();
    }

    /// <summary>Emits the node's own tokens (its special handler does not run again for it).</summary>
    string Propio(TSqlFragment f)
    {
        var sb = new StringBuilder(); bool nuevo = enCurso.Add(f);
        Rango(f.FirstTokenIndex, f.LastTokenIndex, sb);
        if (nuevo) enCurso.Remove(f);
        return sb.ToString();
    }

    void Rango(int desde, int hasta, StringBuilder sb)
    {
        for (int i = desde; i <= hasta;)
        {
            if (saltar.Contains(i)) { i++; continue; }
            if (porInicio.TryGetValue(i, out var lista))
            {
                TSqlFragment mejor = null;
                foreach (var n in lista)
                {
                    if (n.LastTokenIndex > hasta || enCurso.Contains(n) || !EsEspecial(n)) continue;
                    if (mejor == null || n.LastTokenIndex > mejor.LastTokenIndex || n.LastTokenIndex == mejor.LastTokenIndex && orden[n] < orden[mejor]) mejor = n;
                }
                if (mejor != null)
                {
                    enCurso.Add(mejor);
                    var txt = Especial(mejor);
                    enCurso.Remove(mejor);
                    sb.Append(' ').Append(txt).Append(' ');
                    i = mejor.LastTokenIndex + 1; continue;
                }
            }
            if (!saltar.Contains(i)) Token(i, sb);
            i++;
        }
    }

    void Token(int i, StringBuilder sb)
    {
        var t = tk[i];
        switch (t.TokenType)
        {
            case TSqlTokenType.SingleLineComment: case TSqlTokenType.MultilineComment: sb.Append(' '); return;
            case TSqlTokenType.Semicolon: case TSqlTokenType.Go: case TSqlTokenType.EndOfFile: return;
            // CLUSTERED and NONCLUSTERED are dropped in this stub, so a key or index is created
            // without either storage choice, unlike SQL Server, where CLUSTERED fixes the physical
            // row order.
            case TSqlTokenType.Clustered: case TSqlTokenType.NonClustered: return;
            case TSqlTokenType.AsciiStringLiteral: case TSqlTokenType.UnicodeStringLiteral:
                sb.Append(t.Text.StartsWith("N", StringComparison.OrdinalIgnoreCase) ? t.Text.Substring(1) : t.Text); return;
            case TSqlTokenType.QuotedIdentifier: sb.Append(Nombre(t.Text.Trim('[', ']', '"'))); return;
            case TSqlTokenType.Variable: sb.Append(Literal(leerVariable(t.Text))); return;
            case TSqlTokenType.HexLiteral: sb.Append("'\\x").Append(t.Text.Substring(2)).Append("'::bytea"); return;
            // An explicit COLLATE is dropped in this stub, so a case-sensitive collation does not
            // make a comparison case-sensitive, as it would in SQL Server.
            case TSqlTokenType.Collate:
                // COLLATE name: dropped (comparisons follow the column types)
                int j = i + 1; while (j < tk.Count && tk[j].TokenType == TSqlTokenType.WhiteSpace) j++;
                if (j < tk.Count) saltar.Add(j);
                return;
        }
        sb.Append(t.Text);
    }

    public static string Nombre(string n) => "\"" + n.ToLowerInvariant().Replace("\"", "\"\"") + "\"";

    public static string Literal(object v)
    {
        switch (v)
        {
            case null: case DBNull: return "NULL";
            case bool b: return b ? "true" : "false";
            case int i: return i < 0 ? "(" + i + ")" : i.ToString(CultureInfo.InvariantCulture);
            case short s: return s < 0 ? "(" + s + ")" : s.ToString(CultureInfo.InvariantCulture);
            case byte y: return y.ToString(CultureInfo.InvariantCulture);
            case long l: return "(" + l.ToString(CultureInfo.InvariantCulture) + ")::bigint";
            case decimal d: return d < 0 ? "(" + d.ToString(CultureInfo.InvariantCulture) + ")" : d.ToString(CultureInfo.InvariantCulture);
            case double f: return "(" + f.ToString("R", CultureInfo.InvariantCulture) + ")::float8";
            case float f: return "(" + f.ToString("R", CultureInfo.InvariantCulture) + ")::float8";
            case DateTime dt: return "'" + dt.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture) + "'::timestamp";
            case TimeSpan ts: return "'" + ts.ToString("c", CultureInfo.InvariantCulture) + "'::time";
            case Guid g: return "'" + g + "'::uuid";
            case byte[] bs: return "'\\x" + Convert.ToHexString(bs) + "'::bytea";
            case Tabla tv: return Nombre(tv.NombrePg);
            case NuloTipado nt: return "NULL::" + nt.Tipo;
            case ParametroPg pp: return Nombre("p_" + pp.Nombre.TrimStart('@'));
        }
        // NUL characters are removed from the text in this stub, whereas SQL Server keeps CHAR(0)
        // inside string values.
        return "'" + Convert.ToString(v, CultureInfo.InvariantCulture).Replace("\0", "").Replace("'", "''") + "'";
    }

    // ------------------------------------------------------------------ special nodes
    static bool EsEspecial(TSqlFragment n) => n is Identifier || n is SchemaObjectName || n is VariableReference || n is GlobalVariableExpression
        || n is FunctionCall || n is CastCall || n is ConvertCall || n is TryCastCall || n is TryConvertCall || n is DataTypeReference
        || n is QuerySpecification || n is NamedTableReference || n is VariableTableReference || n is LikePredicate || n is UnqualifiedJoin
        || n is IIfCall || n is IdentityOptions || n is ColumnReferenceExpression || n is ParameterlessCall || n is LeftFunctionCall || n is RightFunctionCall
        || n is StringLiteral || n is CoalesceExpression || n is NullIfExpression || n is SelectSetVariable;

    string Especial(TSqlFragment n)
    {
        switch (n)
        {
            case Identifier id: return Nombre(id.Value);
            case SelectSetVariable sv: return T(sv.Expression);
            case SchemaObjectName so: return NombreObjeto(so);
            case VariableReference v: return Literal(leerVariable(v.Name)) + (aCitext.Contains(v) ? "::citext" : "");
            case GlobalVariableExpression g: return Literal(leerGlobal(g.Name));
            case ColumnReferenceExpression c: return Columna(c);
            case DataTypeReference dt: return TipoPg(dt);
            case StringLiteral s: return Literal(s.Value) + (aCitext.Contains(s) ? "::citext" : "");
            case CastCall c: return "CAST(" + T(c.Parameter) + " AS " + TipoPg(c.DataType) + ")";
            // TRY_CAST becomes a plain CAST in this stub, so a value that cannot be converted
            // raises an error instead of giving NULL as SQL Server does.
            case TryCastCall c: return "CAST(" + T(c.Parameter) + " AS " + TipoPg(c.DataType) + ")";
            case ConvertCall c: return Convertir(c.DataType, c.Parameter, c.Style);
            // TRY_CONVERT goes through the same path as CONVERT in this stub, so a failed
            // conversion raises an error rather than giving NULL as in SQL Server.
            case TryConvertCall c: return Convertir(c.DataType, c.Parameter, c.Style);
            case IIfCall c: return "(CASE WHEN " + T(c.Predicate) + " THEN " + T(c.ThenExpression) + " ELSE " + T(c.ElseExpression) + " END)";
            case CoalesceExpression c: return "COALESCE(" + string.Join(", ", c.Expressions.Select(T)) + ")";
            case NullIfExpression c: return "NULLIF(" + T(c.FirstExpression) + ", " + T(c.SecondExpression) + ")";
            case LeftFunctionCall c: return "LEFT((" + T(c.Parameters[0]) + ")::text, " + T(c.Parameters[1]) + ")";
            case RightFunctionCall c: return "RIGHT((" + T(c.Parameters[0]) + ")::text, " + T(c.Parameters[1]) + ")";
            // CURRENT_USER, SESSION_USER, SYSTEM_USER and USER all give 'dbo' in this stub,
            // whereas SQL Server gives the current database user or login name.
            case ParameterlessCall p: return p.ParameterlessCallType switch
            {
                ParameterlessCallType.CurrentTimestamp => "getdate()",
                ParameterlessCallType.CurrentUser or ParameterlessCallType.SessionUser or ParameterlessCallType.SystemUser or ParameterlessCallType.User => "'dbo'",
                _ => Propio(p)
            };
            case FunctionCall f: return Funcion(f);
            case QuerySpecification q: return Consulta(q);
            case NamedTableReference t: return NombreObjeto(t.SchemaObject) + (t.Alias != null ? " AS " + Nombre(t.Alias.Value) : "");
            case VariableTableReference t: return Literal(leerVariable(t.Variable.Name)) + (t.Alias != null ? " AS " + Nombre(t.Alias.Value) : "");
            case LikePredicate l:
                // LIKE always becomes ILIKE in this stub, so matching ignores case even where SQL
                // Server would match case-sensitively under a case-sensitive collation.
                return "(" + T(l.FirstExpression) + ")::text " + (l.NotDefined ? "NOT ILIKE " : "ILIKE ") + "(" + T(l.SecondExpression) + ")::text"
                    + (l.EscapeExpression != null ? " ESCAPE " + T(l.EscapeExpression) : "");
            case UnqualifiedJoin j:
                return j.UnqualifiedJoinType switch
                {
                    UnqualifiedJoinType.CrossApply => T(j.FirstTableReference) + " CROSS JOIN LATERAL " + T(j.SecondTableReference),
                    UnqualifiedJoinType.OuterApply => T(j.FirstTableReference) + " LEFT JOIN LATERAL " + T(j.SecondTableReference) + " ON true",
                    _ => Propio(j)
                };
            case IdentityOptions io:
                return "GENERATED BY DEFAULT AS IDENTITY (START WITH " + (io.IdentitySeed != null ? T(io.IdentitySeed) : "1")
                    + " INCREMENT BY " + (io.IdentityIncrement != null ? T(io.IdentityIncrement) : "1") + ")";
        }
        return Propio(n);
    }

    string Columna(ColumnReferenceExpression c)
    {
        if (c.MultiPartIdentifier == null) return Propio(c);
        var ids = c.MultiPartIdentifier.Identifiers.Select(i => i.Value).ToList();
        if (ids.Count > 1 && sinPseudoTabla && (ids[0].Equals("inserted", StringComparison.OrdinalIgnoreCase) || ids[0].Equals("deleted", StringComparison.OrdinalIgnoreCase)))
            ids.RemoveAt(0);
        if (ids.Count > 2) ids = ids.Skip(ids.Count - 2).ToList();
        var s = string.Join(".", ids.Select(Nombre));
        if (c.ColumnType == ColumnType.Wildcard) s += ids.Count > 0 ? ".*" : "*";
        return s;
    }

    public string NombreObjeto(SchemaObjectName so)
    {
        var b = so.BaseIdentifier?.Value ?? "";
        var esquema = so.SchemaIdentifier?.Value;
        if (b.StartsWith("#")) return Nombre(b);
        if (esquema != null && (esquema.Equals("sys", StringComparison.OrdinalIgnoreCase) || esquema.Equals("information_schema", StringComparison.OrdinalIgnoreCase)))
        {
            if (b.StartsWith("sp_", StringComparison.OrdinalIgnoreCase)) return Nombre(b);
            return esquema.ToLowerInvariant() + "." + Nombre(b);
        }
        return Nombre(b);
    }

    // ------------------------------------------------------------------ types
    public static string TipoPg(string nombre, IList<string> args)
    {
        string a0 = args.Count > 0 ? args[0] : null;
        switch (nombre.ToLowerInvariant())
        {
            case "int": case "integer": return "integer";
            case "bigint": return "bigint";
            case "smallint": case "tinyint": return "smallint";
            case "bit": return "boolean";
            case "decimal": case "numeric": return args.Count == 0 ? "numeric(18,0)" : "numeric(" + string.Join(",", args) + ")";
            case "money": return "numeric(19,4)";
            case "smallmoney": return "numeric(10,4)";
            case "float": return a0 != null && int.TryParse(a0, out var p) && p <= 24 ? "real" : "double precision";
            case "real": return "real";
            case "datetime": case "datetime2": case "smalldatetime": return "timestamp";
            case "datetimeoffset": return "timestamptz";
            case "date": return "date";
            case "time": return "time";
            case "uniqueidentifier": return "uuid";
            case "varbinary": case "binary": case "image": case "timestamp": case "rowversion": return "bytea";
            case "xml": return "text";
            // Character types map to citext without a length, so char(n) values are not padded
            // with spaces and no length limit is enforced, unlike SQL Server.
            case "char": case "nchar": case "varchar": case "nvarchar": case "text": case "ntext": case "sysname": return "citext";
        }
        return nombre.ToLowerInvariant();
    }

    /// <summary>T-SQL type name with its arguments, as written (for variables).</summary>
    public static string TipoSql(DataTypeReference dt)
    {
        if (dt == null) return "sql_variant";
        var n = dt.Name.BaseIdentifier.Value.ToLowerInvariant();
        if (dt is ParameterizedDataTypeReference p && p.Parameters.Count > 0)
            n += "(" + string.Join(",", p.Parameters.Select(x => x.Value)) + ")";
        return n;
    }

    string TipoPg(DataTypeReference dt)
    {
        var args = dt is ParameterizedDataTypeReference p ? p.Parameters.Select(x => x.Value).ToList() : new List<string>();
        return TipoPg(dt.Name.BaseIdentifier.Value, args);
    }

    string Convertir(DataTypeReference tipo, ScalarExpression valor, ScalarExpression estilo)
    {
        var pg = TipoPg(tipo); var v = T(valor);
        if (estilo != null && pg == "citext" && valor is FunctionCall hf && hf.FunctionName.Value.Equals("hashbytes", StringComparison.OrdinalIgnoreCase))
            return (estilo is IntegerLiteral e1 && e1.Value == "1" ? "'0x' || " : "") + "upper(encode(" + v + ", 'hex'))::citext";
        if (estilo != null && pg == "citext")
        {
            var st = estilo is IntegerLiteral il ? int.Parse(il.Value) : -1;
            string fmt = st switch
            {
                103 => "DD/MM/YYYY", 3 => "DD/MM/YY", 101 => "MM/DD/YYYY", 112 => "YYYYMMDD", 23 => "YYYY-MM-DD", 120 or 20 => "YYYY-MM-DD HH24:MI:SS",
                121 or 21 => "YYYY-MM-DD HH24:MI:SS.MS", 126 => "YYYY-MM-DD\"T\"HH24:MI:SS.MS", 108 or 8 => "HH24:MI:SS", 105 => "DD-MM-YYYY", 104 => "DD.MM.YYYY",
                114 => "HH24:MI:SS:MS", _ => null
            };
            if (fmt != null) return "to_char((" + v + ")::timestamp, '" + fmt + "')::citext";
        }
        if (estilo != null && (pg == "timestamp" || pg == "date"))
        {
            var st = estilo is IntegerLiteral il ? int.Parse(il.Value) : -1;
            string fmt = st switch { 103 => "DD/MM/YYYY", 101 => "MM/DD/YYYY", 112 => "YYYYMMDD", 105 => "DD-MM-YYYY", _ => null };
            if (fmt != null) return "to_timestamp((" + v + ")::text, '" + fmt + "')::" + pg;
        }
        // A CONVERT style not listed above is ignored in this stub and a plain CAST is used,
        // whereas SQL Server applies the style's format.
        return "CAST(" + v + " AS " + pg + ")";
    }

    // ------------------------------------------------------------------ functions
    static readonly HashSet<string> Partes = new(StringComparer.OrdinalIgnoreCase) { "dateadd", "datediff", "datepart", "datename", "datediff_big" };

    string Funcion(FunctionCall f)
    {
        var nombre = f.FunctionName.Value.ToLowerInvariant();
        var p = f.Parameters;
        if (f.CallTarget is ExpressionCallTarget ect && nombre == "value" && ect.Expression is ScalarSubquery sq && sq.QueryExpression is QuerySpecification qx && qx.ForClause != null)
            return "(" + Consulta(qx) + ")";
        if (f.CallTarget is MultiPartIdentifierCallTarget mp && mp.MultiPartIdentifier.Identifiers.Count > 0
            && !mp.MultiPartIdentifier.Identifiers[^1].Value.Equals("dbo", StringComparison.OrdinalIgnoreCase))
        {
            // xml methods and other targets are not used: fall through as written
        }
        string Args(int desde = 0) => string.Join(", ", p.Skip(desde).Select(T));
        switch (nombre)
        {
            case "isnull": return "isnull(" + Args() + ")";
            case "char": case "nchar": return "chr(" + Args() + ")";
            case "unicode": return "ascii(" + Args() + ")";
            case "len": return "len((" + T(p[0]) + ")::text)";
            case "datalength": return "octet_length((" + T(p[0]) + ")::text)";
            case "scope_identity": return "CAST(" + Literal(leerGlobal("SCOPE_IDENTITY")) + " AS numeric(38,0))";
            // IDENT_CURRENT ignores its table argument in this stub and returns @@IDENTITY,
            // whereas SQL Server returns the last identity value generated for the named table in
            // any session.
            case "ident_current": return "CAST(" + Literal(leerGlobal("@@IDENTITY")) + " AS numeric(38,0))";
            case "error_message": case "error_number": case "error_severity": case "error_state": case "error_line": case "error_procedure":
                return Literal(leerGlobal("ERROR_" + nombre.Substring(6).ToUpperInvariant()));
            case "db_name": return Literal(leerGlobal("DB_NAME"));
            // These login and user functions always give 'sa' in this stub, whereas SQL Server
            // gives the actual login or user name.
            case "suser_sname": case "suser_name": case "user_name": case "original_login": return "'sa'";
            case "host_name": return "'" + Environment.MachineName + "'";
            // APP_NAME gives a fixed name in this stub, whereas SQL Server returns the application
            // name set by the client connection.
            case "app_name": return "'SQLSTUB'";
            case "serverproperty":
                // SERVERPROPERTY answers from a fixed table in this stub, so the values do not
                // come from any running server, unlike SQL Server.
                return ((p.Count > 0 && p[0] is StringLiteral sp ? sp.Value : "").ToLowerInvariant()) switch
                {
                    "productversion" => "'15.0.2000.5'", "productlevel" => "'RTM'", "edition" => "'Developer Edition (64-bit)'", "engineedition" => "3",
                    "productmajorversion" => "'15'", "instancename" => "NULL::text", "ishadrenabled" or "isclustered" or "issingleuser" => "0",
                    "collation" => "'SQL_Latin1_General_CP1_CI_AS'", "instancedefaultdatapath" or "instancedefaultlogpath" => Literal(Path.GetTempPath()), "machinename" or "servername" or "computernamephysicalnetbios" => Literal(Environment.MachineName),
                    _ => "NULL::text"
                };
            case "xact_state": return Literal(leerGlobal("XACT_STATE"));
            case "concat": return "CONCAT(" + Args() + ")";
            case "count": case "count_big":
                return (f.UniqueRowFilter == UniqueRowFilter.Distinct ? "COUNT(DISTINCT " : "COUNT(") + (p.Count == 0 ? "*" : Args()) + ")"
                    + (f.OverClause != null ? " " + T(f.OverClause) : "") + (nombre == "count" ? "::int" : "");
            case "abs": case "sum": case "avg": case "min": case "max": case "upper": case "lower": case "ltrim": case "rtrim": case "replace": case "substring": case "reverse":
            case "round": case "floor": case "ceiling": case "power": case "sqrt": case "row_number": case "rank": case "dense_rank": case "string_agg": case "trim":
                break;
        }
        if (Partes.Contains(nombre) && p.Count > 0)
        {
            var parte = p[0] is ColumnReferenceExpression cr ? cr.MultiPartIdentifier.Identifiers[^1].Value : p[0] is StringLiteral sl ? sl.Value : T(p[0]);
            if (nombre == "datediff_big") nombre = "datediff";
            return nombre + "('" + parte.ToLowerInvariant() + "', " + Args(1) + ")";
        }
        var sb = new StringBuilder();
        sb.Append(nombre == "sum" || nombre == "avg" || nombre == "min" || nombre == "max" || nombre == "row_number" ? nombre.ToUpperInvariant() : Nombre(nombre));
        sb.Append('(');
        if (f.UniqueRowFilter == UniqueRowFilter.Distinct) sb.Append("DISTINCT ");
        sb.Append(Args()); sb.Append(')');
        if (nombre == "avg" && p.Count == 1) { }
        if (f.WithinGroupClause != null) sb.Append(' ').Append(T(f.WithinGroupClause));
        if (f.OverClause != null) sb.Append(' ').Append(T(f.OverClause));
        return sb.ToString();
    }

    // ------------------------------------------------------------------ queries
    /// <summary>Names the result columns as T-SQL would (alias, column name, or empty).</summary>
    public static List<string> NombresColumnas(QueryExpression q)
    {
        while (q is BinaryQueryExpression b) q = b.FirstQueryExpression;
        while (q is QueryParenthesisExpression pq) q = pq.QueryExpression;
        if (q is not QuerySpecification s) return null;
        var r = new List<string>();
        foreach (var e in s.SelectElements)
        {
            if (e is SelectScalarExpression se)
            {
                if (se.ColumnName != null) r.Add(se.ColumnName.Value);
                else if (se.Expression is ColumnReferenceExpression c && c.MultiPartIdentifier != null) r.Add(c.MultiPartIdentifier.Identifiers[^1].Value);
                else r.Add("");
            }
            else return null;
        }
        return r;
    }

    /// <summary>Columns that are SUM(...) (maybe inside ISNULL/COALESCE): T-SQL gives int where PostgreSQL gives bigint.</summary>
    public static List<bool> Sumas(QueryExpression q)
    {
        while (q is BinaryQueryExpression b) q = b.FirstQueryExpression;
        while (q is QueryParenthesisExpression pq) q = pq.QueryExpression;
        if (q is not QuerySpecification s) return null;
        return s.SelectElements.Select(e => e is SelectScalarExpression se && EsSuma(se.Expression)).ToList();
    }

    static bool EsSuma(ScalarExpression e)
    {
        while (e is ParenthesisExpression p) e = p.Expression;
        if (e is FunctionCall f)
        {
            var n = f.FunctionName.Value.ToLowerInvariant();
            if (n == "sum") return true;
            if (n == "isnull" && f.Parameters.Count > 0) return EsSuma(f.Parameters[0]);
        }
        if (e is CoalesceExpression c && c.Expressions.Count > 0) return EsSuma(c.Expressions[0]);
        return false;
    }

    public string Consulta(QuerySpecification q)
    {
        if (q.ForClause is XmlForClause)
        {
            // (SELECT a + b FROM ... ORDER BY x FOR XML PATH('')) : string concatenation of the rows
            var partes = q.SelectElements.OfType<SelectScalarExpression>().Select(e => "COALESCE((" + T(e.Expression) + ")::text, '')");
            var sb2 = new StringBuilder("SELECT string_agg(" + string.Join(" || ", partes) + ", ''");
            if (q.OrderByClause != null) sb2.Append(' ').Append(T(q.OrderByClause));
            sb2.Append(")::citext");
            if (q.FromClause != null) sb2.Append(' ').Append(T(q.FromClause));
            if (q.WhereClause != null) sb2.Append(' ').Append(T(q.WhereClause));
            if (q.GroupByClause != null) sb2.Append(' ').Append(T(q.GroupByClause));
            if (q.HavingClause != null) sb2.Append(' ').Append(T(q.HavingClause));
            return sb2.ToString();
        }
        // With TOP ... PERCENT no LIMIT is emitted while the TOP tokens are still skipped, so the
        // query returns every row in this stub, whereas SQL Server returns only that share of the
        // rows.
        string limite = q.TopRowFilter != null && !q.TopRowFilter.Percent ? " LIMIT (" + T(q.TopRowFilter.Expression) + ")" : "";
        if (q.TopRowFilter != null) Saltar(q.TopRowFilter);
        var sb = new StringBuilder(Propio(q));
        sb.Append(limite);
        if (limite != "" && enUnion.Contains(q)) return "(" + sb + ")";
        return sb.ToString();
    }

    /// <summary>Emits a statement fragment; OUTPUT INSERTED.x columns lose their prefix.</summary>
    public string Retorno(OutputClause o)
    {
        sinPseudoTabla = true;
        try { return string.Join(", ", o.SelectColumns.Select(c => c is SelectScalarExpression se ? T(se.Expression) + " AS " + Nombre(NombreSalida(se)) : c is SelectStarExpression ? "*" : T(c))); }
        finally { sinPseudoTabla = false; }
    }

    public static string NombreSalida(SelectScalarExpression se) =>
        se.ColumnName?.Value ?? (se.Expression is ColumnReferenceExpression c && c.MultiPartIdentifier != null ? c.MultiPartIdentifier.Identifiers[^1].Value : "columna");

    public void Omitir(TSqlFragment f) { if (f != null) Saltar(f); }
    public void OmitirTokens(int desde, int hasta) { for (int i = desde; i <= hasta; i++) saltar.Add(i); }
    public string Tokens(int desde, int hasta) { var sb = new StringBuilder(); Rango(desde, hasta, sb); return sb.ToString(); }
    public IList<TSqlParserToken> Flujo => tk;
}

/// <summary>NULL of a declared type (so PostgreSQL can pick functions and operators).</summary>
public sealed class NuloTipado { public string Tipo; }

/// <summary>A table variable (@t TABLE(...)) kept as a PostgreSQL temporary table.</summary>
public sealed class Tabla { public string NombrePg; }
