// Stand-in for SQL Server: queries, changes, DDL, modules (procedures, views, functions) and EXEC.
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStub;

public sealed partial class Sesion
{
    // ------------------------------------------------------------------ SELECT
    string TextoSelect(Traductor t, SelectStatement sel)
    {
        // Query hints have no effect: the whole OPTION clause is cut from the statement, whereas
        // SQL Server applies the hints.
        if (sel.OptimizerHints.Count > 0) OmitirOpcion(t, sel.OptimizerHints[0]);
        return t.T(sel);
    }

    static void OmitirOpcion(Traductor t, TSqlFragment pista)
    {
        int i = pista.FirstTokenIndex; var tk = t.Flujo;
        while (i > 0 && tk[i].TokenType != TSqlTokenType.Option) i--;
        t.OmitirTokens(i, tk.Count - 1);
    }

    void Seleccionar(SelectStatement sel, Ambito a)
    {
        var t = NuevoTraductor(a, sel);
        var q = sel.QueryExpression as QuerySpecification;
        if (sel.Into != null)
        {
            int i = sel.Into.FirstTokenIndex - 1; while (i > 0 && t.Flujo[i].TokenType != TSqlTokenType.Into) i--;
            t.OmitirTokens(i, sel.Into.LastTokenIndex);
            var nombre = t.NombreObjeto(sel.Into);
            bool temp = sel.Into.BaseIdentifier.Value.StartsWith("#");
            var r0 = Pg("CREATE " + (temp ? "TEMP " : "") + "TABLE " + nombre + " AS " + TextoSelect(t, sel));
            rowcount = r0.Afectadas; Hecho(0xC1, rowcount);
            if (!temp) RegistrarNombres(sel);
            return;
        }
        if (q != null && q.SelectElements.Count > 0 && q.SelectElements.All(e => e is SelectSetVariable))
        {
            var r = PgSentencia(TextoSelect(t, sel));
            if (r.Filas.Count > 0)
            {
                var fila = r.Filas[^1];
                for (int i = 0; i < q.SelectElements.Count; i++)
                {
                    var sv = (SelectSetVariable)q.SelectElements[i];
                    if (sv.AssignmentKind == AssignmentKind.Equals) Poner(a, sv.Variable.Name, fila[i]);
                    else Asignar(a, sv.Variable.Name, sv.AssignmentKind, LiteralDe(fila[i]));
                }
            }
            rowcount = r.Filas.Count;
            return;
        }
        var res = PgSentencia(TextoSelect(t, sel));
        var nombres = Traductor.NombresColumnas(sel.QueryExpression);
        var sumas = Traductor.Sumas(sel.QueryExpression);
        // A flagged column that comes back as bigint is narrowed to integer only when every value
        // fits and otherwise stays bigint, while SQL Server's SUM over int keeps int and raises
        // arithmetic overflow 8115 when the total does not fit.
        if (sumas != null && sumas.Count == res.Tipos.Count)
            for (int i = 0; i < sumas.Count; i++)
                if (sumas[i] && res.Tipos[i] == "bigint" && res.Filas.All(f => f[i] == null || (long)f[i] >= int.MinValue && (long)f[i] <= int.MaxValue))
                {
                    res.Tipos[i] = "integer";
                    foreach (var f in res.Filas) if (f[i] != null) f[i] = (int)(long)f[i];
                }
        if (nombres == null)
        {
            // SELECT *: names as the statement or the catalog writes them
            var ids = new ColectorIdentificadores(); sel.Accept(ids);
            nombres = res.Nombres.Select(n => ids.Ids.FirstOrDefault(x => x.Equals(n, StringComparison.OrdinalIgnoreCase))).ToList();
        }
        Enviar(res, nombres);
        rowcount = res.Filas.Count;
    }

    static ScalarExpression LiteralDe(object v) => v switch
    {
        null => new NullLiteral(),
        int i => new IntegerLiteral { Value = i.ToString() },
        decimal d => new NumericLiteral { Value = d.ToString(System.Globalization.CultureInfo.InvariantCulture) },
        _ => new StringLiteral { Value = EscritorTds.ATexto(v) }
    };

    // ------------------------------------------------------------------ INSERT / UPDATE / DELETE / MERGE
    string Identidad(string tablaPg)
    {
        if (identidades.TryGetValue(tablaPg, out var c)) return c;
        var r = Pg("SELECT attname::text FROM pg_attribute WHERE attrelid = to_regclass(" + Traductor.Literal(tablaPg) + ") AND attidentity <> '' AND NOT attisdropped");
        c = r.Filas.Count > 0 ? (string)r.Filas[0][0] : null;
        identidades[tablaPg] = c; return c;
    }

    string Objetivo(Traductor t, TableReference r, out string tablaPg)
    {
        switch (r)
        {
            case NamedTableReference n: tablaPg = t.NombreObjeto(n.SchemaObject); return tablaPg;
            case VariableTableReference v: tablaPg = t.T(v.Variable); return tablaPg;
        }
        // Targets other than a named table or a table variable, such as OPENQUERY or OPENROWSET,
        // fail here with 50000, though SQL Server accepts them.
        throw new ErrorSql(50000, "Destino no soportado: " + r.GetType().Name);
    }

    void Insertar(InsertStatement ins, Ambito a)
    {
        var sp = ins.InsertSpecification; var t = NuevoTraductor(a, ins);
        var tabla = Objetivo(t, sp.Target, out var tablaPg);
        var sb = new StringBuilder("INSERT INTO " + tabla);
        if (sp.Columns.Count > 0) sb.Append(" (").Append(string.Join(", ", sp.Columns.Select(c => Traductor.Nombre(c.MultiPartIdentifier.Identifiers[^1].Value)))).Append(')');
        switch (sp.InsertSource)
        {
            case ValuesInsertSource v when v.IsDefaultValues: sb.Append(" DEFAULT VALUES"); break;
            case ValuesInsertSource v: sb.Append(" VALUES ").Append(string.Join(", ", v.RowValues.Select(rv => "(" + string.Join(", ", rv.ColumnValues.Select(t.T)) + ")"))); break;
            case SelectInsertSource s: sb.Append(' ').Append(t.T(s.Select)); break;
            case ExecuteInsertSource e:
                {
                    var previo = o; o = new EscritorTds(); var capt = capturas; capturas = new List<Resultado>();
                    try { Exec(e.Execute, a); } finally { o = previo; }
                    var filas = capturas.SelectMany(c => c.Filas).ToList(); capturas = capt;
                    if (filas.Count == 0) { rowcount = 0; Hecho(0xC3, 0); return; }
                    sb.Append(" VALUES ").Append(string.Join(", ", filas.Select(f => "(" + string.Join(", ", f.Select(Traductor.Literal)) + ")")));
                    break;
                }
        }
        var ident = Identidad(tablaPg.Trim('"'));
        var ret = new List<string>();
        if (sp.OutputClause != null) ret.Add(t.Retorno(sp.OutputClause));
        if (sp.OutputIntoClause != null) ret.Add(t.Retorno(ClausulaSalida(sp.OutputIntoClause)));
        if (ident != null) ret.Add(Traductor.Nombre(ident) + " AS \"__identidad\"");
        if (ret.Count > 0) sb.Append(" RETURNING ").Append(string.Join(", ", ret));
        var r = PgSentencia(Cte(t, ins) + sb.ToString());
        rowcount = r.Afectadas;
        if (ident != null && r.Filas.Count > 0) { a.Identidad = identidad = r.Filas[^1][^1]; QuitarUltima(r); }
        // explicit values in the identity column (IDENTITY_INSERT): the sequence moves past them
        if (ident != null && sp.Columns.Any(c => c.MultiPartIdentifier.Identifiers[^1].Value.Equals(ident, StringComparison.OrdinalIgnoreCase)) && r.Afectadas > 0)
            SincronizarIdentidad(tabla);
        if (sp.OutputIntoClause != null) { Volcar(t, sp.OutputIntoClause, r); Hecho(0xC3, rowcount); return; }
        if (sp.OutputClause != null) { Enviar(r, sp.OutputClause.SelectColumns.Select(c => c is SelectScalarExpression se ? Traductor.NombreSalida(se) : "").ToList()); return; }
        Hecho(0xC3, rowcount);
    }

    static string Cte(Traductor t, DataModificationStatement s) => s.WithCtesAndXmlNamespaces != null ? t.T(s.WithCtesAndXmlNamespaces) + " " : "";

    static OutputClause ClausulaSalida(OutputIntoClause oi) { var oc = new OutputClause(); foreach (var c in oi.SelectColumns) oc.SelectColumns.Add(c); return oc; }

    static void QuitarUltima(Resultado r)
    {
        r.Nombres.RemoveAt(r.Nombres.Count - 1); r.Tipos.RemoveAt(r.Tipos.Count - 1);
        for (int i = 0; i < r.Filas.Count; i++) r.Filas[i] = r.Filas[i][..^1];
    }

    void Volcar(Traductor t, OutputIntoClause oi, Resultado r)
    {
        if (r.Filas.Count == 0) return;
        var destino = oi.IntoTable is VariableTableReference v ? t.T(v.Variable) : oi.IntoTable is NamedTableReference n ? t.NombreObjeto(n.SchemaObject) : throw new ErrorSql(50000, "OUTPUT INTO no soportado");
        var cols = oi.IntoTableColumns.Count > 0 ? " (" + string.Join(", ", oi.IntoTableColumns.Select(c => Traductor.Nombre(c.MultiPartIdentifier.Identifiers[^1].Value))) + ")" : "";
        Pg("INSERT INTO " + destino + cols + " VALUES " + string.Join(", ", r.Filas.Select(f => "(" + string.Join(", ", f.Select(Traductor.Literal)) + ")")));
    }

    string Sets(Traductor t, IList<SetClause> sets, Ambito a, List<(string var, int idx)> variables)
    {
        var partes = new List<string>();
        foreach (var sc in sets)
        {
            if (sc is not AssignmentSetClause asg) throw new ErrorSql(50000, "SET no soportado");
            // SQL Server accepts SET @variable = expression and SET @variable = column =
            // expression inside UPDATE; this stub rejects any SET clause without a column.
            if (asg.Column == null) throw new ErrorSql(50000, "SET @variable dentro de UPDATE no soportado");
            var col = Traductor.Nombre(asg.Column.MultiPartIdentifier.Identifiers[^1].Value);
            var val = t.T(asg.NewValue);
            if (asg.AssignmentKind != AssignmentKind.Equals)
                val = col + (asg.AssignmentKind == AssignmentKind.AddEquals ? " + " : asg.AssignmentKind == AssignmentKind.SubtractEquals ? " - " : asg.AssignmentKind == AssignmentKind.MultiplyEquals ? " * " : " / ") + "(" + val + ")";
            partes.Add(col + " = " + val);
        }
        return string.Join(", ", partes);
    }

    /// <summary>Finds in FROM the table reference that names the UPDATE/DELETE target (by alias or name).</summary>
    static TableReference Referencia(FromClause from, string nombre)
    {
        var pila = new Stack<TableReference>(from.TableReferences);
        while (pila.Count > 0)
        {
            var r = pila.Pop();
            switch (r)
            {
                case JoinTableReference j: pila.Push(j.FirstTableReference); pila.Push(j.SecondTableReference); break;
                case JoinParenthesisTableReference jp: pila.Push(jp.Join); break;
                case NamedTableReference n when (n.Alias?.Value ?? n.SchemaObject.BaseIdentifier.Value).Equals(nombre, StringComparison.OrdinalIgnoreCase): return n;
                case VariableTableReference v when (v.Alias?.Value ?? v.Variable.Name).Equals(nombre, StringComparison.OrdinalIgnoreCase): return v;
            }
        }
        return null;
    }

    string CambioConFrom(Traductor t, TableReference objetivo, FromClause from, out string tablaReal, out string refNombre)
    {
        string nombre = objetivo is NamedTableReference n ? n.SchemaObject.BaseIdentifier.Value : ((VariableTableReference)objetivo).Variable.Name;
        var r = Referencia(from, nombre);
        tablaReal = null; refNombre = null;
        if (r == null) return null;
        tablaReal = r is NamedTableReference rn ? t.NombreObjeto(rn.SchemaObject) : t.T(((VariableTableReference)r).Variable);
        refNombre = r is NamedTableReference rn2 ? Traductor.Nombre(rn2.Alias?.Value ?? rn2.SchemaObject.BaseIdentifier.Value) : Traductor.Nombre(((VariableTableReference)r).Alias?.Value ?? "");
        if (r is VariableTableReference vr && vr.Alias == null) refNombre = tablaReal;
        return string.Join(", ", from.TableReferences.Select(t.T));
    }

    void Actualizar(UpdateStatement up, Ambito a)
    {
        var sp = up.UpdateSpecification; var t = NuevoTraductor(a, up);
        if (up.OptimizerHints.Count > 0) OmitirOpcion(t, up.OptimizerHints[0]);
        string sql;
        var sets = Sets(t, sp.SetClauses, a, null);
        string where = sp.WhereClause != null ? t.T(sp.WhereClause.SearchCondition) : null;
        string real = null, refn = null;
        string desde = sp.FromClause != null ? CambioConFrom(t, sp.Target, sp.FromClause, out real, out refn) : null;
        if (desde != null)
        {
            sql = "UPDATE " + real + " AS \"_u\" SET " + sets + " FROM " + desde + " WHERE \"_u\".ctid = " + refn + ".ctid" + (where != null ? " AND (" + where + ")" : "");
        }
        else
        {
            var tabla = Objetivo(t, sp.Target, out _);
            var alias = sp.Target is NamedTableReference nt && nt.Alias != null ? " AS " + Traductor.Nombre(nt.Alias.Value) : "";
            sql = "UPDATE " + tabla + alias + " SET " + sets + (sp.FromClause != null ? " FROM " + string.Join(", ", sp.FromClause.TableReferences.Select(t.T)) : "") + (where != null ? " WHERE " + where : "");
        }
        // UPDATE TOP (n) works in SQL Server but always fails here.
        if (sp.TopRowFilter != null) throw new ErrorSql(50000, "UPDATE TOP no soportado");
        if (sp.OutputClause != null || sp.OutputIntoClause != null) sql += " RETURNING " + t.Retorno(sp.OutputClause ?? ClausulaSalida(sp.OutputIntoClause));
        var r = PgSentencia(Cte(t, up) + sql);
        rowcount = r.Afectadas;
        if (sp.OutputIntoClause != null) Volcar(t, sp.OutputIntoClause, r);
        else if (sp.OutputClause != null) { Enviar(r, sp.OutputClause.SelectColumns.Select(c => c is SelectScalarExpression se ? Traductor.NombreSalida(se) : "").ToList()); return; }
        Hecho(0xC5, rowcount);
    }

    void Borrar(DeleteStatement del, Ambito a)
    {
        var sp = del.DeleteSpecification; var t = NuevoTraductor(a, del);
        string where = sp.WhereClause != null ? t.T(sp.WhereClause.SearchCondition) : null;
        string sql;
        string real = null, refn = null;
        string desde = sp.FromClause != null ? CambioConFrom(t, sp.Target, sp.FromClause, out real, out refn) : null;
        if (desde != null)
            sql = "DELETE FROM " + real + " AS \"_u\" USING " + desde + " WHERE \"_u\".ctid = " + refn + ".ctid" + (where != null ? " AND (" + where + ")" : "");
        else
        {
            var tabla = Objetivo(t, sp.Target, out _);
            sql = "DELETE FROM " + tabla + (sp.FromClause != null ? " USING " + string.Join(", ", sp.FromClause.TableReferences.Select(t.T)) : "") + (where != null ? " WHERE " + where : "");
        }
        if (sp.TopRowFilter != null)
        {
            var tabla = Objetivo(t, sp.Target, out _);
            sql = "DELETE FROM " + tabla + " WHERE ctid IN (SELECT ctid FROM " + tabla + (where != null ? " WHERE " + where : "") + " LIMIT (" + t.T(sp.TopRowFilter.Expression) + "))";
        }
        if (sp.OutputClause != null || sp.OutputIntoClause != null) sql += " RETURNING " + t.Retorno(sp.OutputClause ?? ClausulaSalida(sp.OutputIntoClause));
        var r = PgSentencia(Cte(t, del) + sql);
        rowcount = r.Afectadas;
        if (sp.OutputIntoClause != null) Volcar(t, sp.OutputIntoClause, r);
        else if (sp.OutputClause != null) { Enviar(r, sp.OutputClause.SelectColumns.Select(c => c is SelectScalarExpression se ? Traductor.NombreSalida(se) : "").ToList()); return; }
        Hecho(0xC4, rowcount);
    }

    void Fusionar(MergeStatement me, Ambito a)
    {
        var sp = me.MergeSpecification; var t = NuevoTraductor(a, me);
        var tabla = Objetivo(t, sp.Target, out _);
        var alias = sp.TableAlias != null ? " AS " + Traductor.Nombre(sp.TableAlias.Value) : sp.Target is NamedTableReference nt && nt.Alias != null ? " AS " + Traductor.Nombre(nt.Alias.Value) : "";
        var sb = new StringBuilder("MERGE INTO " + tabla + alias + " USING " + t.T(sp.TableReference) + " ON " + t.T(sp.SearchCondition));
        foreach (var ac in sp.ActionClauses)
        {
            // SQL Server supports WHEN NOT MATCHED BY SOURCE and an OUTPUT clause on MERGE; this
            // stub rejects the first and never reads the second, so MERGE ... OUTPUT sends no
            // rows.
            if (ac.Condition == MergeCondition.NotMatchedBySource) throw new ErrorSql(50000, "MERGE WHEN NOT MATCHED BY SOURCE no soportado");
            sb.Append(ac.Condition == MergeCondition.Matched ? " WHEN MATCHED" : " WHEN NOT MATCHED");
            if (ac.SearchCondition != null) sb.Append(" AND ").Append(t.T(ac.SearchCondition));
            sb.Append(" THEN ");
            switch (ac.Action)
            {
                case UpdateMergeAction u: sb.Append("UPDATE SET ").Append(Sets(t, u.SetClauses, a, null)); break;
                case DeleteMergeAction: sb.Append("DELETE"); break;
                case InsertMergeAction i:
                    sb.Append("INSERT");
                    if (i.Columns.Count > 0) sb.Append(" (").Append(string.Join(", ", i.Columns.Select(c => Traductor.Nombre(c.MultiPartIdentifier.Identifiers[^1].Value)))).Append(')');
                    if (i.Source is ValuesInsertSource v && v.IsDefaultValues) sb.Append(" DEFAULT VALUES");
                    else if (i.Source is ValuesInsertSource v2) sb.Append(" VALUES ").Append(string.Join(", ", v2.RowValues.Select(rv => "(" + string.Join(", ", rv.ColumnValues.Select(t.T)) + ")")));
                    break;
            }
        }
        var r = PgSentencia(Cte(t, me) + sb.ToString());
        rowcount = r.Afectadas; Hecho(0xC5, rowcount);
    }

    void SincronizarIdentidad(string tabla)
    {
        var col = Identidad(tabla.Trim('"'));
        if (col == null) return;
        Pg($"SELECT setval(pg_get_serial_sequence('{tabla.Replace("'", "''")}', '{col}'), GREATEST((SELECT max({Traductor.Nombre(col)}) FROM {tabla}), 1), (SELECT max({Traductor.Nombre(col)}) FROM {tabla}) IS NOT NULL)");
    }

    // ------------------------------------------------------------------ DDL
    string Definicion(Traductor t, TableDefinition d, string tabla)
    {
        var partes = new List<string>();
        foreach (var c in d.ColumnDefinitions)
        {
            // CREATE TABLE with a computed column fails here, though SQL Server supports computed
            // columns.
            if (c.ComputedColumnExpression != null)
                throw new ErrorSql(50000, "Columnas calculadas no soportadas por el servidor sustituto: " + c.ColumnIdentifier.Value);
            partes.Add(t.T(c));
            if (c.DefaultConstraint?.ConstraintIdentifier != null)
                Pg("INSERT INTO _tsql_defaults VALUES (" + Traductor.Literal(c.DefaultConstraint.ConstraintIdentifier.Value) + ", " + Traductor.Literal(tabla) + ", " + Traductor.Literal(c.ColumnIdentifier.Value.ToLowerInvariant()) + ") ON CONFLICT (nombre) DO UPDATE SET tabla = EXCLUDED.tabla, columna = EXCLUDED.columna");
        }
        foreach (var c in d.TableConstraints) partes.Add(t.T(c));
        return string.Join(", ", partes);
    }

    void CrearTabla(CreateTableStatement ct, Ambito a)
    {
        var t = NuevoTraductor(a, ct);
        var nombre = t.NombreObjeto(ct.SchemaObjectName);
        bool temp = ct.SchemaObjectName.BaseIdentifier.Value.StartsWith("#");
        Pg("CREATE " + (temp ? "TEMP " : "") + "TABLE " + nombre + " (" + Definicion(t, ct.Definition, nombre.Trim('"')) + ")");
        // Inline INDEX definitions keep only UNIQUE, the name and the columns; CLUSTERED and WITH
        // options are not read.
        foreach (var ix in ct.Definition.Indexes)
            Pg("CREATE " + (ix.Unique ? "UNIQUE " : "") + "INDEX " + Traductor.Nombre(ix.Name.Value) + " ON " + nombre + " (" + string.Join(", ", ix.Columns.Select(t.T)) + ")");
        if (temp) a.Temporales.Add(ct.SchemaObjectName.BaseIdentifier.Value);
        RegistrarNombres(ct);
        identidades.Clear();
        Hecho(0, 0, false);
    }

    void AgregarATabla(AlterTableAddTableElementStatement at, Ambito a)
    {
        var t = NuevoTraductor(a, at);
        var tabla = t.NombreObjeto(at.SchemaObjectName);
        var partes = new List<string>();
        foreach (var c in at.Definition.ColumnDefinitions)
        {
            partes.Add("ADD COLUMN " + t.T(c));
            if (c.DefaultConstraint?.ConstraintIdentifier != null)
                Pg("INSERT INTO _tsql_defaults VALUES (" + Traductor.Literal(c.DefaultConstraint.ConstraintIdentifier.Value) + ", " + Traductor.Literal(tabla.Trim('"')) + ", " + Traductor.Literal(c.ColumnIdentifier.Value.ToLowerInvariant()) + ") ON CONFLICT (nombre) DO UPDATE SET tabla = EXCLUDED.tabla, columna = EXCLUDED.columna");
        }
        foreach (var c in at.Definition.TableConstraints)
        {
            if (c is DefaultConstraintDefinition dc && dc.Column != null)
            {
                partes.Add("ALTER COLUMN " + Traductor.Nombre(dc.Column.Value) + " SET DEFAULT " + t.T(dc.Expression));
                if (dc.ConstraintIdentifier != null)
                    Pg("INSERT INTO _tsql_defaults VALUES (" + Traductor.Literal(dc.ConstraintIdentifier.Value) + ", " + Traductor.Literal(tabla.Trim('"')) + ", " + Traductor.Literal(dc.Column.Value.ToLowerInvariant()) + ") ON CONFLICT (nombre) DO UPDATE SET tabla = EXCLUDED.tabla, columna = EXCLUDED.columna");
            }
            else partes.Add("ADD " + t.T(c));
        }
        Pg("ALTER TABLE " + tabla + " " + string.Join(", ", partes));
        RegistrarNombres(at); identidades.Clear();
    }

    void AlterarColumna(AlterTableAlterColumnStatement ac, Ambito a)
    {
        var t = NuevoTraductor(a, ac);
        var tabla = t.NombreObjeto(ac.SchemaObjectName); var col = Traductor.Nombre(ac.ColumnIdentifier.Value);
        var partes = new List<string>();
        if (ac.DataType != null)
        {
            var tipo = t.T(ac.DataType);
            partes.Add("ALTER COLUMN " + col + " TYPE " + tipo + " USING " + col + "::" + tipo);
            partes.Add("ALTER COLUMN " + col + (ac.AlterTableAlterColumnOption == AlterTableAlterColumnOption.NotNull ? " SET NOT NULL" : " DROP NOT NULL"));
        }
        // ALTER COLUMN forms without a data type, such as ADD ROWGUIDCOL, return here without
        // doing anything, whereas SQL Server applies them.
        if (partes.Count == 0) return;
        var sql = "ALTER TABLE " + tabla + " " + string.Join(", ", partes);
        try { Pg(sql); }
        catch (ErrorSql e) when (e.Message.Contains("used by a view"))
        {
            // PostgreSQL will not change a column a view reads: drop the views, change it, create them again from their T-SQL
            var vistas = Pg("SELECT m.nombre::text, m.definicion FROM _tsql_modulos m WHERE m.tipo = 'V'").Filas;
            foreach (var v in vistas) Pg("DROP VIEW IF EXISTS " + Traductor.Nombre((string)v[0]) + " CASCADE");
            Pg(sql);
            foreach (var v in vistas) EjecutarLote(((string)v[1]), new Ambito());
        }
        identidades.Clear();
    }

    void QuitarDeTabla(AlterTableDropTableElementStatement ad, Ambito a)
    {
        var t = NuevoTraductor(a, ad);
        var tabla = t.NombreObjeto(ad.SchemaObjectName);
        foreach (var e in ad.AlterTableDropTableElements)
        {
            var n = e.Name.Value;
            switch (e.TableElementType)
            {
                case TableElementType.Column: Pg("ALTER TABLE " + tabla + " DROP COLUMN " + (e.IsIfExists ? "IF EXISTS " : "") + Traductor.Nombre(n)); break;
                case TableElementType.Index: Pg("DROP INDEX " + (e.IsIfExists ? "IF EXISTS " : "") + Traductor.Nombre(n)); break;
                default:
                    var d = Pg("SELECT parent_column_id FROM sys.default_constraints WHERE name = " + Traductor.Literal(n) + " AND parent_object_id = object_id(" + Traductor.Literal(tabla.Trim('"')) + ")");
                    if (d.Filas.Count > 0)
                    {
                        var col = Pg("SELECT attname::text FROM pg_attribute WHERE attrelid = object_id(" + Traductor.Literal(tabla.Trim('"')) + ") AND attnum = " + d.Filas[0][0]).Filas[0][0];
                        Pg("ALTER TABLE " + tabla + " ALTER COLUMN " + Traductor.Nombre((string)col) + " DROP DEFAULT");
                        Pg("DELETE FROM _tsql_defaults WHERE nombre = " + Traductor.Literal(n));
                    }
                    else Pg("ALTER TABLE " + tabla + " DROP CONSTRAINT " + (e.IsIfExists ? "IF EXISTS " : "") + Traductor.Nombre(n));
                    break;
            }
        }
        identidades.Clear();
    }

    void CrearIndice(CreateIndexStatement ci, Ambito a)
    {
        var t = NuevoTraductor(a, ci);
        // CLUSTERED, NONCLUSTERED and WITH options are not read and have no effect, whereas in SQL
        // Server a clustered index sets the order the table's rows are stored in.
        var sql = "CREATE " + (ci.Unique ? "UNIQUE " : "") + "INDEX " + Traductor.Nombre(ci.Name.Value) + " ON " + t.NombreObjeto(ci.OnName)
            + " (" + string.Join(", ", ci.Columns.Select(t.T)) + ")";
        if (ci.IncludeColumns.Count > 0) sql += " INCLUDE (" + string.Join(", ", ci.IncludeColumns.Select(t.T)) + ")";
        if (ci.FilterPredicate != null) sql += " WHERE " + t.T(ci.FilterPredicate);
        Pg(sql); RegistrarNombres(ci);
    }

    // ------------------------------------------------------------------ modules
    static string TextoDe(TSqlFragment s)
    {
        var sb = new StringBuilder();
        for (int i = s.FirstTokenIndex; i <= s.LastTokenIndex; i++) sb.Append(s.ScriptTokenStream[i].Text);
        return sb.ToString();
    }

    /// <summary>Definition text as sys.sql_modules shows it: the header always reads CREATE.</summary>
    static string Definicion(TSqlFragment s)
    {
        var tk = s.ScriptTokenStream; int i = s.FirstTokenIndex;
        var sb = new StringBuilder();
        // header: CREATE | ALTER | CREATE OR ALTER
        int j = i; var cab = new StringBuilder();
        while (j <= s.LastTokenIndex && tk[j].TokenType != TSqlTokenType.Procedure && tk[j].TokenType != TSqlTokenType.View
               && tk[j].TokenType != TSqlTokenType.Function && tk[j].TokenType != TSqlTokenType.Trigger && !tk[j].Text.Equals("PROC", StringComparison.OrdinalIgnoreCase)) j++;
        sb.Append("CREATE ");
        for (int k = j; k <= s.LastTokenIndex; k++) sb.Append(tk[k].Text);
        return sb.ToString();
    }

    void GuardarModulo(string nombre, string tipo, TSqlFragment s, bool soloCrear, bool soloAlterar)
    {
        var existe = Pg("SELECT id FROM _tsql_modulos WHERE nombre = " + Traductor.Literal(nombre)).Filas.Count > 0;
        if (existe && soloCrear) throw new ErrorSql(2714, $"There is already an object named '{nombre}' in the database.");
        if (!existe && soloAlterar) throw new ErrorSql(208, $"Invalid object name '{nombre}'.");
        var def = Traductor.Literal(Definicion(s));
        if (existe) Pg("UPDATE _tsql_modulos SET definicion = " + def + ", tipo = " + Traductor.Literal(tipo) + ", modificado = localtimestamp WHERE nombre = " + Traductor.Literal(nombre));
        else Pg("INSERT INTO _tsql_modulos (nombre, tipo, definicion) VALUES (" + Traductor.Literal(nombre) + ", " + Traductor.Literal(tipo) + ", " + def + ")");
        lock (procs) procs.Remove(nombre.ToLowerInvariant());
        Hecho(0, 0, false);
    }

    bool QuitarModulo(string nombre)
    {
        lock (procs) procs.Remove(nombre.ToLowerInvariant());
        return Pg("DELETE FROM _tsql_modulos WHERE nombre = " + Traductor.Literal(nombre)).Afectadas > 0;
    }

    void CrearVista(ViewStatementBody vb, Ambito a)
    {
        var t = NuevoTraductor(a, vb);
        var nombre = t.NombreObjeto(vb.SchemaObjectName);
        var cols = vb.Columns.Count > 0 ? " (" + string.Join(", ", vb.Columns.Select(c => Traductor.Nombre(c.Value))) + ")" : "";
        if (vb is CreateViewStatement) { } else Pg("DROP VIEW IF EXISTS " + nombre);
        Pg("CREATE VIEW " + nombre + cols + " AS " + TextoSelect(t, vb.SelectStatement));
        RegistrarNombres(vb);
        GuardarModulo(vb.SchemaObjectName.BaseIdentifier.Value, "V", vb, false, false);
    }

    /// <summary>Scalar functions become PL/pgSQL functions (DECLARE, SET, IF, WHILE, SELECT @v =, RETURN); others are kept as text.</summary>
    void CrearFuncion(FunctionStatementBody fb, Ambito a)
    {
        var nombre = fb.Name.BaseIdentifier.Value;
        GuardarModulo(nombre, "FN", fb, fb is CreateFunctionStatement, fb is AlterFunctionStatement);
        // Only scalar functions with a body get a PostgreSQL function; other kinds, such as
        // table-valued functions, are only stored as module text here.
        if (fb.ReturnType is not ScalarFunctionReturnType rt || fb.StatementList == null) return;
        var amb = new Ambito();
        foreach (var p in fb.Parameters) amb.Vars[p.VariableName.Value] = new Variable { Valor = new ParametroPg(p.VariableName.Value) };
        var decl = new StringBuilder();
        var cuerpo = Plpgsql(fb.StatementList.Statements, amb, decl);
        var pars = string.Join(", ", fb.Parameters.Select(p => Traductor.Literal(new ParametroPg(p.VariableName.Value)) + " " + NuevoTraductor(amb, p.DataType).T(p.DataType)));
        Pg("DROP FUNCTION IF EXISTS " + Traductor.Nombre(nombre) + " CASCADE");
        // The trailing RETURN NULL makes a path that ends without RETURN yield NULL, while SQL
        // Server refuses CREATE FUNCTION unless its last statement is RETURN.
        Pg("CREATE FUNCTION " + Traductor.Nombre(nombre) + "(" + pars + ") RETURNS " + NuevoTraductor(amb, rt.DataType).T(rt.DataType)
            + " LANGUAGE plpgsql STABLE AS $cuerpo$ DECLARE " + decl + " BEGIN " + cuerpo + " RETURN NULL; END $cuerpo$");
    }

    string Plpgsql(IList<TSqlStatement> lista, Ambito amb, StringBuilder decl)
    {
        var sb = new StringBuilder();
        foreach (var s in lista)
        {
            switch (s)
            {
                case BeginEndBlockStatement b: sb.Append(Plpgsql(b.StatementList.Statements, amb, decl)); break;
                case DeclareVariableStatement d:
                    foreach (var e in d.Declarations)
                    {
                        var v = new ParametroPg(e.VariableName.Value);
                        amb.Vars[e.VariableName.Value] = new Variable { Valor = v };
                        decl.Append(Traductor.Literal(v) + " " + NuevoTraductor(amb, e.DataType).T(e.DataType) + "; ");
                        if (e.Value != null) sb.Append(Traductor.Literal(v) + " := " + NuevoTraductor(amb, e.Value).T(e.Value) + "; ");
                    }
                    break;
                case SetVariableStatement sv:
                    sb.Append(Traductor.Literal(LeerVariable(amb, sv.Variable.Name)) + " := " + NuevoTraductor(amb, sv.Expression).T(sv.Expression) + "; "); break;
                case IfStatement i:
                    sb.Append("IF " + NuevoTraductor(amb, i.Predicate).T(i.Predicate) + " THEN " + Plpgsql(new[] { i.ThenStatement }, amb, decl));
                    if (i.ElseStatement != null) sb.Append(" ELSE " + Plpgsql(new[] { i.ElseStatement }, amb, decl));
                    sb.Append(" END IF; "); break;
                case WhileStatement w: sb.Append("WHILE " + NuevoTraductor(amb, w.Predicate).T(w.Predicate) + " LOOP " + Plpgsql(new[] { w.Statement }, amb, decl) + " END LOOP; "); break;
                case BreakStatement: sb.Append("EXIT; "); break;
                case ContinueStatement: sb.Append("CONTINUE; "); break;
                case ReturnStatement r: sb.Append("RETURN " + (r.Expression != null ? NuevoTraductor(amb, r.Expression).T(r.Expression) : "NULL") + "; "); break;
                case SelectStatement sel when sel.QueryExpression is QuerySpecification q && q.SelectElements.All(e => e is SelectSetVariable):
                    sb.Append(TextoSelect(NuevoTraductor(amb, sel), sel) + " INTO " + string.Join(", ", q.SelectElements.Cast<SelectSetVariable>().Select(e => Traductor.Literal(LeerVariable(amb, e.Variable.Name)))) + "; ");
                    break;
                // DECLARE @t TABLE and INSERT, UPDATE or DELETE on a table variable are valid in a
                // SQL Server scalar function but raise 50000 here.
                default: throw new ErrorSql(50000, "Instrucción no soportada en una función: " + s.GetType().Name);
            }
        }
        return sb.ToString();
    }
}

/// <summary>Function parameter reference inside a translated SQL function body.</summary>
public sealed class ParametroPg { public readonly string Nombre; public ParametroPg(string n) { Nombre = n; } public override string ToString() => Nombre; }

public sealed partial class Sesion
{
    /// <summary>
    /// sp_stub_ensayar [@nombre]: checks stored procedures without running them. Every statement of every branch is
    /// translated and PostgreSQL plans it (EXPLAIN); the result set lists the statements that fail.
    /// </summary>
    void Ensayar(string nombre)
    {
        var lista = Pg("SELECT nombre::text FROM _tsql_modulos WHERE tipo = 'P'" + (string.IsNullOrEmpty(nombre) ? "" : " AND nombre = " + Traductor.Literal(nombre)) + " ORDER BY nombre").Filas;
        var res = new Resultado { Nombres = { "Procedimiento", "Linea", "Error" }, Tipos = { "text", "integer", "text" } };
        var previo = o; o = new EscritorTds(); ensayo = true;
        try
        {
            foreach (var f in lista)
            {
                var n = (string)f[0]; var a = new Ambito { Proc = n };
                try
                {
                    var pb = CargarProcedimiento(n);
                    foreach (var p in pb.Parameters) a.Vars[p.VariableName.Value] = new Variable { Tipo = Traductor.TipoSql(p.DataType) };
                    if (pb.StatementList != null) Recorrer(pb.StatementList.Statements, a, n, res);
                }
                catch (ErrorSql e) { res.Filas.Add(new object[] { n, 0, e.Message }); }
                finally { Limpiar(a, true); }
            }
        }
        finally { ensayo = false; o = previo; }
        Enviar(res, null);
    }

    /// <summary>sp_stub_ensayar_lote @texto: the same check for an ad hoc batch; undeclared variables count as NULL.</summary>
    void EnsayarLote(string texto)
    {
        var res = new Resultado { Nombres = { "Procedimiento", "Linea", "Error" }, Tipos = { "text", "integer", "text" } };
        var previo = o; o = new EscritorTds(); ensayo = true; var a = new Ambito { Proc = "lote" };
        try
        {
            foreach (var b in Parsear(texto).Batches) Recorrer(b.Statements, a, "lote", res);
        }
        catch (ErrorSql e) { res.Filas.Add(new object[] { "lote", 0, e.Message }); }
        finally { ensayo = false; o = previo; Limpiar(a, true); }
        Enviar(res, null);
    }

    void Recorrer(IList<TSqlStatement> lista, Ambito a, string proc, Resultado res)
    {
        foreach (var s in lista)
        {
            try
            {
                switch (s)
                {
                    case IfStatement i: Predicado(i.Predicate, a); Recorrer(new[] { i.ThenStatement }, a, proc, res); if (i.ElseStatement != null) Recorrer(new[] { i.ElseStatement }, a, proc, res); break;
                    case WhileStatement w: Predicado(w.Predicate, a); Recorrer(new[] { w.Statement }, a, proc, res); break;
                    case BeginEndBlockStatement b: Recorrer(b.StatementList.Statements, a, proc, res); break;
                    case TryCatchStatement tc: Recorrer(tc.TryStatements.Statements, a, proc, res); Recorrer(tc.CatchStatements.Statements, a, proc, res); break;
                    case DeclareVariableStatement d:
                        foreach (var e in d.Declarations) { a.Vars[e.VariableName.Value] = new Variable { Tipo = Traductor.TipoSql(e.DataType) }; if (e.Value != null) Evaluar(e.Value, a); }
                        break;
                    case ReturnStatement r: if (r.Expression != null) Evaluar(r.Expression, a); break;
                    case PrintStatement p: Evaluar(p.Expression, a); break;
                    case RaiseErrorStatement re: foreach (var x in re.OptionalParameters) Evaluar(x, a); break;
                    case ExecuteStatement ex:
                        if (ex.ExecuteSpecification.ExecutableEntity is ExecutableProcedureReference pr)
                            foreach (var x in pr.Parameters) if (x.ParameterValue is not DefaultLiteral) Evaluar(x.ParameterValue, a);
                        break;
                    case DeclareCursorStatement dc: PgSentencia(TextoSelect(NuevoTraductor(a, dc.CursorDefinition.Select), dc.CursorDefinition.Select)); break;
                    case CreateTableStatement ct when ct.SchemaObjectName.BaseIdentifier.Value.StartsWith("#"): ensayo = false; try { Ejecutar(s, a); } finally { ensayo = true; } break;
                    case SelectStatement sel when sel.Into != null && sel.Into.BaseIdentifier.Value.StartsWith("#"): ensayo = false; try { Ejecutar(s, a); } finally { ensayo = true; } break;
                    case DeclareTableVariableStatement: ensayo = false; try { Ejecutar(s, a); } finally { ensayo = true; } break;
                    case SelectStatement: case InsertStatement: case UpdateStatement: case DeleteStatement: case MergeStatement: case SetVariableStatement:
                        Ejecutar(s, a); break;
                }
            }
            catch (ErrorSql e) { res.Filas.Add(new object[] { proc, s.StartLine, e.Message }); }
        }
    }
}
