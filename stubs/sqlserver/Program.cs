// Stand-in for SQL Server (not the real product): a small TDS server on 127.0.0.1 for the program's own
// System.Data.SqlClient. It parses T-SQL with Microsoft.SqlServer.TransactSql.ScriptDom and hands the work on to
// PostgreSQL through Npgsql. Settings: SQLSTUB_PORT (1433), SQLSTUB_HOST (127.0.0.1), SQLSTUB_PG (Npgsql connection
// string without Database), SQLSTUB_TRACE=1 prints the PostgreSQL text it runs.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStub;

/// <summary>
/// Unlike SQL Server, each client is served on its own background thread and every statement is
/// answered from PostgreSQL, so result metadata and several system procedures follow the rules
/// noted below rather than the server's.
/// </summary>
public static class Program
{
    public static readonly bool Traza = Environment.GetEnvironmentVariable("SQLSTUB_TRACE") == "1";

    public static void Main(string[] args)
    {
        int puerto = int.TryParse(Environment.GetEnvironmentVariable("SQLSTUB_PORT"), out var p) ? p : 1433;
        for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--port") puerto = int.Parse(args[i + 1]);
        var host = IPAddress.Parse(Environment.GetEnvironmentVariable("SQLSTUB_HOST") ?? "127.0.0.1");
        var l = new TcpListener(host, puerto);
        l.Start();
        Console.WriteLine($"sqlserver stand-in listening on {host}:{puerto}, PostgreSQL: {Sesion.CadenaPg}");
        while (true)
        {
            var c = l.AcceptTcpClient();
            c.NoDelay = true;
            new Thread(() => new Sesion(c).Atender()) { IsBackground = true }.Start();
        }
    }
}

public sealed class Arg { public string Nombre; public object Valor; public bool Salida; public TipoTds Tds; public int Orden; }

public sealed partial class Sesion
{
    readonly TcpClient cli; CanalTds canal; EscritorTds o = new();
    List<Resultado> capturas; bool enProc;
    static readonly Dictionary<string, ProcedureStatementBody> procs = new();

    public Sesion(TcpClient c) { cli = c; }

    public void Atender()
    {
        try
        {
            canal = new CanalTds(cli.GetStream());
            var (tipo, datos, _) = canal.LeerMensaje();
            if (tipo == 18) { canal.Enviar(4, Prelogin()); (tipo, datos, _) = canal.LeerMensaje(); }
            if (tipo != 16) return;
            if (!Login(datos)) return;
            while (true)
            {
                var (t, d, reset) = canal.LeerMensaje();
                if (t == 0) break;
                o.Limpiar();
                if (reset) Reiniciar();
                switch (t)
                {
                    case 1: Lote(d); break;
                    case 3: Rpc(d); break;
                    case 14: Transaccion(d); break;
                    case 7: CargaMasiva(d); break;
                    case 6: o.Done(0xFD, 0x20, 0, 0); break;
                    default: o.Mensaje(true, 50000, 1, 16, "Tipo de paquete no soportado: " + t, null, 1); o.Done(0xFD, 2, 0, 0); break;
                }
                canal.Enviar(4, o.ToArray());
            }
        }
        catch (Exception e) { Console.Error.WriteLine("sesión: " + e); }
        finally
        {
            Cerrar();
            try { cli.Close(); } catch { }
        }
    }

    static byte[] Prelogin()
    {
        var w = new EscritorTds();
        byte[][] datos = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, Array.Empty<byte>(), new byte[] { 0 } };
        int off = datos.Length * 5 + 1;
        for (int i = 0; i < datos.Length; i++)
        {
            w.U8(i); w.U8(off >> 8); w.U8(off); w.U8(datos[i].Length >> 8); w.U8(datos[i].Length);
            off += datos[i].Length;
        }
        w.U8(0xFF);
        foreach (var d in datos) w.Bytes(d);
        return w.ToArray();
    }

    bool Login(byte[] d)
    {
        var l = new LectorTds(d);
        l.Pos = 8; int tamPaquete = (int)l.U32();
        string Campo(int pos) { l.Pos = pos; int ib = l.U16(); int cch = l.U16(); l.Pos = ib; return l.Ucs2(cch); }
        var bd = Campo(68);
        if (string.IsNullOrWhiteSpace(bd)) bd = "master";
        try { Conectar(bd); }
        catch (Exception e)
        {
            o.Mensaje(true, 4060, 1, 11, $"Cannot open database \"{bd}\" requested by the login. The login failed. ({e.Message})", null, 1);
            o.Done(0xFD, 2, 0, 0); canal.Enviar(4, o.ToArray()); return false;
        }
        if (tamPaquete >= 512 && tamPaquete <= 32767) canal.TamPaquete = tamPaquete;
        o.EnvChange(1, bd, "master");
        o.Mensaje(false, 5701, 2, 0, $"Changed database context to '{bd}'.", null, 1);
        // The collation change is sent with an empty value, whereas SQL Server sends its server
        // collation here.
        o.EnvChangeBytes(7, TipoTds.Collation, Array.Empty<byte>());
        o.EnvChange(2, "us_english", "");
        o.EnvChange(4, canal.TamPaquete.ToString(), "4096");
        o.LoginAck();
        o.Done(0xFD, 0, 0, 0);
        canal.Enviar(4, o.ToArray());
        return true;
    }

    void Reiniciar()
    {
        try { if (tranCount > 0) { tranCount = 0; Simple("ROLLBACK"); } Simple("DISCARD TEMP"); Simple("SELECT pg_advisory_unlock_all()"); Simple("SET lock_timeout = 0"); } catch { }
        nocount = false; xactAbort = false; cursores.Clear(); puntosGuardado.Clear(); identidades.Clear();
        o.U8(0xE3); o.U16(3); o.U8(18); o.U8(0); o.U8(0);
    }

    // ------------------------------------------------------------------ requests
    void Lote(byte[] d)
    {
        var l = new LectorTds(d); l.SaltarAllHeaders();
        var texto = l.Ucs2((d.Length - l.Pos) / 2);
        if (Program.Traza) Console.Error.WriteLine("TDS batch> " + texto);
        enProc = false;
        var ib = Regex.Match(texto, @"^\s*insert\s+bulk\s+((?:\[[^\]]*\]|[\w#@$]+)(?:\.(?:\[[^\]]*\]|[\w#@$]+))*)", RegexOptions.IgnoreCase);
        if (ib.Success)
        {
            // INSERT BULK (SqlBulkCopy): the rows follow in a bulk-load packet
            var partes = Regex.Matches(ib.Groups[1].Value, @"\[([^\]]*)\]|([\w#@$]+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
            destinoMasivo = Traductor.Nombre(partes[^1]);
            o.Done(0xFD, 0, 0, 0);
            return;
        }
        var a = new Ambito();
        try { EjecutarLote(texto, a); o.Done(0xFD, 0, 0, 0); }
        catch (ErrorSql e) { Fallo(e, a); o.Done(0xFD, 2, 0, 0); }
        catch (Exception e) { Fallo(new ErrorSql(50000, e.Message), a); o.Done(0xFD, 2, 0, 0); }
        finally { Limpiar(a, false); }
    }

    void Fallo(ErrorSql e, Ambito a)
    {
        if (Program.Traza) Console.Error.WriteLine($"ERROR {e.Numero}: {e.Message}");
        o.Mensaje(true, e.Numero, e.Estado, e.Clase, e.Message, a.Proc, 1);
        if (xactAbort && tranCount > 0) { try { Revertir(); } catch { } }
    }

    void Limpiar(Ambito a, bool todo)
    {
        foreach (var t in a.Temporales)
            if (todo || t.StartsWith("@"))
                try { Simple("DROP TABLE IF EXISTS " + Traductor.Nombre(t)); } catch { }
    }

    void Rpc(byte[] d)
    {
        var l = new LectorTds(d) { EnRpc = true }; l.SaltarAllHeaders();
        enProc = true;
        while (!l.Fin)
        {
            int n = l.U16(); string nombre; int id = 0;
            if (n == 0xFFFF) { id = l.U16(); nombre = id switch { 10 => "sp_executesql", 13 => "sp_prepexec", 12 => "sp_execute", 11 => "sp_prepare", _ => "sp_" + id }; }
            else nombre = l.Ucs2(n);
            // [db].[dbo].[Proc] -> Proc
            nombre = Regex.Matches(nombre, @"\[((?:[^\]]|\]\])*)\]|([^.\[\]]+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value.Replace("]]", "]") : m.Groups[2].Value.Trim()).LastOrDefault() ?? nombre;
            l.U16();
            var args = new List<Arg>();
            while (!l.Fin)
            {
                int b = d[l.Pos]; if (b == 0xFF || b == 0x80) { l.Pos++; break; }
                var a0 = new Arg { Nombre = l.BVarchar(), Orden = args.Count };
                int estado = l.U8(); a0.Salida = (estado & 1) != 0;
                a0.Tds = l.LeerTipoInfo(); a0.Valor = l.LeerValor(a0.Tds);
                if (a0.Nombre == "") a0.Nombre = null;
                args.Add(a0);
            }
            if (Program.Traza) Console.Error.WriteLine("TDS rpc> " + nombre + " " + string.Join(", ", args.Select(x => x.Nombre + "=" + EscritorTds.ATexto(x.Valor))));
            var amb = new Ambito { Proc = nombre };
            try
            {
                int ret = EjecutarProcedimiento(nombre, args, amb);
                o.ReturnStatus(ret);
                foreach (var a in args.Where(x => x.Salida))
                {
                    o.U8(0xAC); o.U16(a.Orden); o.BVarchar(a.Nombre ?? ""); o.U8(1); o.U32(0); o.U16(1);
                    var t = a.Tds; if (t.Tipo == 0x6A || t.Tipo == 0x6C) { if (t.Precision == 0) t.Precision = 38; }
                    o.TipoInfo(t); o.Valor(t, Ajustar(a.Valor, t.NombreSql()));
                }
                o.Done(0xFE, l.Fin ? 0 : 1, 0, 0);
            }
            catch (ErrorSql e) { Fallo(e, amb); o.Done(0xFE, 2 | (l.Fin ? 0 : 1), 0, 0); }
            catch (Exception e) { Fallo(new ErrorSql(50000, e.Message), amb); o.Done(0xFE, 2 | (l.Fin ? 0 : 1), 0, 0); }
        }
    }

    void Transaccion(byte[] d)
    {
        var l = new LectorTds(d); l.SaltarAllHeaders();
        int tipo = l.U16();
        try
        {
            switch (tipo)
            {
                case 5: Comenzar(); break;
                case 7:
                    {
                        l.BVarchar(); int f = l.Fin ? 0 : l.U8();
                        if (tranCount > 0) { tranCount = 1; Confirmar(); }
                        if ((f & 1) != 0) Comenzar();
                        break;
                    }
                case 8:
                    {
                        var n = l.BVarchar(); int f = l.Fin ? 0 : l.U8();
                        if (n != "" && puntosGuardado.Contains(n)) Simple("ROLLBACK TO SAVEPOINT " + Traductor.Nombre(n));
                        else if (tranCount > 0) Revertir();
                        if ((f & 1) != 0) Comenzar();
                        break;
                    }
                case 9: { var n = l.BVarchar(); Simple("SAVEPOINT " + Traductor.Nombre(n)); puntosGuardado.Add(n); break; }
                default: throw new ErrorSql(50000, "Petición de transacción no soportada: " + tipo);
            }
            o.Done(0xFD, 0, 0, 0);
        }
        catch (ErrorSql e) { o.Mensaje(true, e.Numero, e.Estado, e.Clase, e.Message, null, 1); o.Done(0xFD, 2, 0, 0); }
    }

    // ------------------------------------------------------------------ results
    void Hecho(int cmd, long filas, bool cuenta = true)
    {
        o.Done(enProc ? 0xFF : 0xFD, 0x01 | (cuenta && !nocount ? 0x10 : 0), cmd, filas);
    }

    void Enviar(Resultado r, List<string> nombresAst)
    {
        if (capturas != null) { capturas.Add(r); return; }
        if (fmtOnly) r.Filas.Clear();
        if (r.Nombres.Count == 0) { Hecho(0xC1, 0); return; }
        int n = r.Nombres.Count;
        var tipos = new TipoTds[n];
        for (int i = 0; i < n; i++)
        {
            tipos[i] = TipoDe(r.Tipos[i], r.Filas, i);
            if (fmtOnly && (tipos[i].Tipo == 0xE7 || tipos[i].Tipo == 0xA5)) tipos[i].Largo = 0xFFFF;
            if (r.Escalas != null && r.Escalas[i] is (int p, int e)) { tipos[i].Precision = (byte)p; tipos[i].Escala = (byte)e; }
        }
        o.U8(0x81); o.U16(n);
        for (int i = 0; i < n; i++)
        {
            o.U32(0); o.U16(0x0009); o.TipoInfo(tipos[i]);
            string nom = nombresAst != null && nombresAst.Count == n ? nombresAst[i] : null;
            if (nom == null)
            {
                nom = r.Nombres[i];
                if (nom == "?column?") nom = "";
                else lock (candado) if (Nombres.TryGetValue(nom, out var orig)) nom = orig;
            }
            o.BVarchar(nom);
        }
        foreach (var f in r.Filas)
        {
            o.U8(0xD1);
            for (int i = 0; i < n; i++) o.Valor(tipos[i], f[i]);
        }
        Hecho(0xC1, r.Filas.Count);
    }

    /// <summary>
    /// Result column types are derived from the PostgreSQL type name and the values actually
    /// returned, not from a declared column type as SQL Server reports them. Numeric columns always
    /// get precision 38 and the largest scale found in the rows, or 2 when no row holds a decimal,
    /// so a column of 1.5 and 2.25 is reported with scale 2. Strings and binary values switch to
    /// the unbounded length only when some returned value exceeds 4000 characters or 8000 bytes.
    /// </summary>
    static TipoTds TipoDe(string pg, List<object[]> filas, int c)
    {
        switch (pg)
        {
            case "integer": return TipoTds.De(0x26, 4);
            case "bigint": return TipoTds.De(0x26, 8);
            case "smallint": return TipoTds.De(0x26, 2);
            case "boolean": return TipoTds.De(0x68, 1);
            case "double precision": return TipoTds.De(0x6D, 8);
            case "real": return TipoTds.De(0x6D, 4);
            case "uuid": return TipoTds.De(0x24, 16);
            case "date": return TipoTds.De(0x28);
            case "time without time zone": return TipoTds.De(0x29, 0, 0, 7);
            case "timestamp without time zone": case "timestamp with time zone": return TipoTds.De(0x6F, 8);
            case "bytea": return TipoTds.De(0xA5, filas.Any(f => f[c] is byte[] b && b.Length > 8000) ? 0xFFFF : 8000);
        }
        if (pg.StartsWith("numeric"))
        {
            int esc = 0; bool alguno = false;
            foreach (var f in filas) if (f[c] is decimal m) { alguno = true; esc = Math.Max(esc, (decimal.GetBits(m)[3] >> 16) & 0xFF); }
            if (!alguno) esc = 2;
            return TipoTds.De(0x6A, 17, 38, (byte)Math.Min(esc, 18));
        }
        bool largo = filas.Any(f => f[c] != null && EscritorTds.ATexto(f[c]).Length > 4000);
        return TipoTds.De(0xE7, largo ? 0xFFFF : 8000);
    }

    // ------------------------------------------------------------------ procedures and EXEC
    void Exec(ExecuteSpecification spec, Ambito a)
    {
        var ent = spec.ExecutableEntity;
        if (ent is ExecutableStringList sl)
        {
            var texto = string.Concat(sl.Strings.Select(x => EscritorTds.ATexto(Evaluar(x, a))));
            var b = new Ambito { Proc = a.Proc };
            try { EjecutarLote(texto, b); } finally { Limpiar(b, false); }
            return;
        }
        var pr = (ExecutableProcedureReference)ent;
        string nombre = pr.ProcedureReference.ProcedureReference?.Name.BaseIdentifier.Value
            ?? Convert.ToString(LeerVariable(a, pr.ProcedureReference.ProcedureVariable.Name));
        var args = pr.Parameters.Select((p, i) => new Arg
        {
            Nombre = p.Variable?.Name, Salida = p.IsOutput, Orden = i,
            Valor = p.ParameterValue is DefaultLiteral ? DBNull.Value : Evaluar(p.ParameterValue, a)
        }).ToList();
        bool previo = enProc; enProc = true;
        int ret;
        try { ret = EjecutarProcedimiento(nombre, args, new Ambito { Proc = nombre }); }
        finally { enProc = previo; }
        for (int i = 0; i < args.Count; i++)
            if (args[i].Salida && pr.Parameters[i].ParameterValue is VariableReference v) Poner(a, v.Name, args[i].Valor);
        if (spec.Variable != null) Poner(a, spec.Variable.Name, ret);
    }

    static readonly Regex Decl = new(@"^\s*(@[\w@#$]+)\s+(?:AS\s+)?(.+?)(?:\s*=\s*[^\s]+)?(\s+(OUTPUT|OUT))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

    static List<(string nombre, string tipo)> Declaraciones(string decl)
    {
        var r = new List<(string, string)>();
        if (string.IsNullOrWhiteSpace(decl)) return r;
        int prof = 0, ini = 0;
        for (int i = 0; i <= decl.Length; i++)
        {
            if (i < decl.Length && decl[i] == '(') prof++;
            else if (i < decl.Length && decl[i] == ')') prof--;
            else if (i == decl.Length || decl[i] == ',' && prof == 0)
            {
                var m = Decl.Match(decl.Substring(ini, i - ini));
                if (m.Success) r.Add((m.Groups[1].Value, m.Groups[2].Value.Trim().Replace(" ", "")));
                ini = i + 1;
            }
        }
        return r;
    }

    int EjecutarProcedimiento(string nombre, List<Arg> args, Ambito a)
    {
        // SET options changed inside a procedure or dynamic batch go back when it ends
        bool nc = nocount, xa = xactAbort;
        try { return EjecutarProcedimientoSinOpciones(nombre, args, a); }
        catch (ErrorSql) when (xactAbort && !xa && tranCount > 0) { Revertir(); throw; }
        finally { nocount = nc; xactAbort = xa; }
    }

    int EjecutarProcedimientoSinOpciones(string nombre, List<Arg> args, Ambito a)
    {
        switch (nombre.ToLowerInvariant())
        {
            case "sp_executesql":
                {
                    var texto = EscritorTds.ATexto(args.Count > 0 ? args[0].Valor : "") ?? "";
                    var decl = Declaraciones(args.Count > 1 ? EscritorTds.ATexto(args[1].Valor) : null);
                    var b = new Ambito { Proc = a.Proc == "sp_executesql" ? null : a.Proc };
                    var resto = args.Skip(2).ToList();
                    for (int i = 0; i < decl.Count; i++)
                    {
                        var arg = resto.FirstOrDefault(x => string.Equals(x.Nombre, decl[i].nombre, StringComparison.OrdinalIgnoreCase)) ?? (i < resto.Count && resto[i].Nombre == null ? resto[i] : null);
                        b.Vars[decl[i].nombre] = new Variable { Tipo = decl[i].tipo, Valor = arg == null || arg.Valor is DBNull ? null : Ajustar(arg.Valor, decl[i].tipo) };
                    }
                    foreach (var arg in resto.Where(x => x.Nombre != null && !b.Vars.ContainsKey(x.Nombre)))
                        b.Vars[arg.Nombre] = new Variable { Tipo = arg.Tds?.NombreSql() ?? "sql_variant", Valor = arg.Valor };
                    try { EjecutarLote(texto, b); }
                    finally { Limpiar(b, false); }
                    for (int i = 0; i < decl.Count; i++)
                    {
                        var arg = resto.FirstOrDefault(x => string.Equals(x.Nombre, decl[i].nombre, StringComparison.OrdinalIgnoreCase)) ?? (i < resto.Count && resto[i].Nombre == null ? resto[i] : null);
                        if (arg != null && arg.Salida) arg.Valor = b.Vars[decl[i].nombre].Valor;
                    }
                    return 0;
                }
            case "sp_getapplock": case "sp_releaseapplock":
                {
                    // application locks are PostgreSQL advisory locks on the resource name (session or transaction owned)
                    string Arg0(string n, int i) => EscritorTds.ATexto(args.FirstOrDefault(x => string.Equals(x.Nombre?.TrimStart('@'), n, StringComparison.OrdinalIgnoreCase))?.Valor ?? (i < args.Count && args[i].Nombre == null ? args[i].Valor : null));
                    var recurso = Traductor.Literal(BaseDatos.ToLowerInvariant() + "|" + Arg0("Resource", 0));
                    bool tx = string.Equals(Arg0("LockOwner", nombre.Equals("sp_getapplock", StringComparison.OrdinalIgnoreCase) ? 2 : 1), "Transaction", StringComparison.OrdinalIgnoreCase);
                    if (nombre.Equals("sp_releaseapplock", StringComparison.OrdinalIgnoreCase))
                        return tx ? 0 : Convert.ToBoolean(Pg("SELECT pg_advisory_unlock(hashtext(" + recurso + "))").Filas[0][0]) ? 0 : -999;
                    // LockMode is never read, so every lock behaves as exclusive, and success
                    // returns 0 even after waiting. SQL Server honours the shared and update modes
                    // and returns 1 when the lock was granted after a wait.
                    int espera = int.TryParse(Arg0("LockTimeout", 3), out var ms) ? ms : -1;
                    var hasta = DateTime.UtcNow.AddMilliseconds(espera < 0 ? int.MaxValue : espera);
                    while (true)
                    {
                        if (Convert.ToBoolean(Pg("SELECT pg_try_advisory" + (tx ? "_xact" : "") + "_lock(hashtext(" + recurso + "))").Filas[0][0])) return 0;
                        if (DateTime.UtcNow >= hasta) return -1;
                        Thread.Sleep(50);
                    }
                }
            // The key and value are ignored, so nothing is stored for later reads, whereas SQL
            // Server keeps them in the session for SESSION_CONTEXT.
            case "sp_set_session_context": return 0;
            case "xp_instance_regread":
                {
                    // only the backup folder is asked for: SQLSTUB_BACKUPDIR, by default a folder under /tmp
                    var dir = Environment.GetEnvironmentVariable("SQLSTUB_BACKUPDIR") ?? Path.Combine(Path.GetTempPath(), "sqlserver-stub-backups");
                    Directory.CreateDirectory(dir);
                    // Only a request for BackupDirectory is answered, by writing the folder into
                    // the fourth argument. Any other key leaves the output unchanged and still
                    // returns 0, unlike SQL Server, which reads the requested registry value.
                    if (args.Count > 3 && EscritorTds.ATexto(args[2].Valor).Equals("BackupDirectory", StringComparison.OrdinalIgnoreCase)) args[3].Valor = dir;
                    return 0;
                }
            case "sp_tablecollations_100": case "sp_tablecollations_90": case "sp_tablecollations":
                Colaciones(EscritorTds.ATexto(args[0].Valor)); return 0;
            case "sp_stub_ensayar_lote": EnsayarLote(EscritorTds.ATexto(args[0].Valor)); return 0;
            case "sp_stub_ensayar": Ensayar(args.Count > 0 ? EscritorTds.ATexto(args[0].Valor) : null); return 0;
            case "sp_rename":
                {
                    var viejo = EscritorTds.ATexto(args[0].Valor).Replace("[", "").Replace("]", ""); var nuevo = EscritorTds.ATexto(args[1].Valor);
                    var partes = viejo.Split('.'); if (partes.Length > 2 && partes[0].Equals("dbo", StringComparison.OrdinalIgnoreCase)) partes = partes[1..];
                    var clase = args.Count > 2 ? EscritorTds.ATexto(args[2].Valor) : "";
                    if (clase.Equals("COLUMN", StringComparison.OrdinalIgnoreCase)) Pg("ALTER TABLE " + Traductor.Nombre(partes[0]) + " RENAME COLUMN " + Traductor.Nombre(partes[1]) + " TO " + Traductor.Nombre(nuevo));
                    else if (clase.Equals("INDEX", StringComparison.OrdinalIgnoreCase)) Pg("ALTER INDEX " + Traductor.Nombre(partes[^1]) + " RENAME TO " + Traductor.Nombre(nuevo));
                    else Pg("ALTER TABLE " + Traductor.Nombre(partes[^1]) + " RENAME TO " + Traductor.Nombre(nuevo));
                    Pg("INSERT INTO _tsql_nombres VALUES (" + Traductor.Literal(nuevo.ToLowerInvariant()) + ", " + Traductor.Literal(nuevo) + ") ON CONFLICT (nombre_pg) DO UPDATE SET nombre = EXCLUDED.nombre");
                    lock (candado) Nombres[nuevo.ToLowerInvariant()] = nuevo;
                    identidades.Clear();
                    return 0;
                }
        }
        var pb = CargarProcedimiento(nombre);
        a.Proc = nombre;
        var pars = pb.Parameters;
        for (int i = 0; i < pars.Count; i++)
        {
            var p = pars[i]; var pn = p.VariableName.Value; var tipo = Traductor.TipoSql(p.DataType);
            var arg = args.FirstOrDefault(x => string.Equals(x.Nombre, pn, StringComparison.OrdinalIgnoreCase) || x.Nombre != null && string.Equals("@" + x.Nombre, pn, StringComparison.OrdinalIgnoreCase))
                ?? (i < args.Count && args[i].Nombre == null ? args[i] : null);
            object v;
            if (arg == null || arg.Valor is DBNull)
            {
                if (p.Value == null && arg == null) throw new ErrorSql(201, $"Procedure or function '{nombre}' expects parameter '{pn}', which was not supplied.");
                v = p.Value == null ? null : Evaluar(p.Value, a);
            }
            else v = arg.Valor;
            a.Vars[pn] = new Variable { Tipo = tipo, Valor = Ajustar(v, tipo) };
        }
        foreach (var arg in args.Where(x => x.Nombre != null))
            if (!pars.Any(p => string.Equals(p.VariableName.Value, arg.Nombre, StringComparison.OrdinalIgnoreCase) || string.Equals(p.VariableName.Value, "@" + arg.Nombre, StringComparison.OrdinalIgnoreCase)))
                throw new ErrorSql(8145, $"{arg.Nombre} is not a parameter for procedure {nombre}.");
        try
        {
            if (pb.StatementList != null) EjecutarLista(pb.StatementList.Statements, a);
        }
        finally { Limpiar(a, true); }
        for (int i = 0; i < pars.Count; i++)
        {
            var pn = pars[i].VariableName.Value;
            var arg = args.FirstOrDefault(x => string.Equals(x.Nombre, pn, StringComparison.OrdinalIgnoreCase) || x.Nombre != null && string.Equals("@" + x.Nombre, pn, StringComparison.OrdinalIgnoreCase))
                ?? (i < args.Count && args[i].Nombre == null ? args[i] : null);
            if (arg != null && arg.Salida) arg.Valor = a.Vars[pn].Valor;
        }
        return a.Retorno ?? 0;
    }

    ProcedureStatementBody CargarProcedimiento(string nombre)
    {
        var r = Pg("SELECT definicion, modificado FROM _tsql_modulos WHERE nombre = " + Traductor.Literal(nombre) + " AND tipo = 'P'");
        if (r.Filas.Count == 0) throw new ErrorSql(2812, $"Could not find stored procedure '{nombre}'.");
        var clave = BaseDatos.ToLowerInvariant() + "|" + nombre.ToLowerInvariant() + "|" + ((DateTime)r.Filas[0][1]).Ticks;
        lock (procs) if (procs.TryGetValue(clave, out var pb0)) return pb0;
        var script = Parsear((string)r.Filas[0][0]);
        var pb = script.Batches.SelectMany(b => b.Statements).OfType<ProcedureStatementBody>().First();
        lock (procs) procs[clave] = pb;
        return pb;
    }
}
