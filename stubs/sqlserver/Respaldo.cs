// Stand-in for SQL Server: BACKUP DATABASE writes a file holding a short header and a pg_dump of the database;
// RESTORE HEADERONLY / VERIFYONLY / FILELISTONLY read that file back. The header is written first as
// "*** INCOMPLETE ***" and rewritten in place when the dump has ended; while a backup writes a file, reading it fails
// with operating system error 32 (in use), as on SQL Server. Paths are the client's: '\' counts as a separator.
using System.Diagnostics;
using System.Text;
using System.Text.Json;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Npgsql;

namespace SqlServerStub;

public sealed partial class Sesion
{
    const string Marca = "SQLSTUB-BACKUP";
    const string Incompleta = "*** INCOMPLETE ***";
    static readonly HashSet<string> escribiendo = new();

    static readonly Dictionary<int, string> ErroresSo = new()
    {
        [2] = "The system cannot find the file specified.", [3] = "The system cannot find the path specified.",
        [5] = "Access is denied.", [32] = "The process cannot access the file because it is being used by another process.",
        [1117] = "The request could not be performed because of an I/O device error."
    };

    (string texto, string ruta) Ruta(IList<DeviceInfo> dispositivos, Ambito a)
    {
        var d = dispositivos.FirstOrDefault() ?? throw new ErrorSql(3201, "Cannot open backup device. No device was given.");
        var texto = EscritorTds.ATexto(Evaluar(d.PhysicalDevice, a));
        return (texto, Path.DirectorySeparatorChar == '/' ? texto.Replace('\\', '/') : texto);
    }

    /// <summary>3201 with the operating system error (as SQL Server words it), then the statement's 3013.</summary>
    ErrorSql Dispositivo(string texto, Exception e, string orden, Ambito a)
    {
        int so = e switch
        {
            FileNotFoundException => 2, DirectoryNotFoundException => 3, UnauthorizedAccessException => 5, null => 32, _ => 1117
        };
        o.Mensaje(true, 3201, 1, 16, $"Cannot open backup device '{texto}'. Operating system error {so}({ErroresSo[so]}).", a.Proc, 1);
        return new ErrorSql(3013, orden + " is terminating abnormally.");
    }

    static byte[] Cabecera(Dictionary<string, object> c, int ancho)
    {
        var j = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(c));
        var r = Enumerable.Repeat((byte)' ', Marca.Length + 2 + Math.Max(ancho, j.Length)).ToArray();
        Encoding.ASCII.GetBytes(Marca + "\n").CopyTo(r, 0); j.CopyTo(r, Marca.Length + 1); r[^1] = (byte)'\n';
        return r;
    }

    void Respaldar(BackupDatabaseStatement b, Ambito a)
    {
        var bd = b.DatabaseName.Identifier?.Value ?? EscritorTds.ATexto(Evaluar(b.DatabaseName.ValueExpression, a));
        var (texto, ruta) = Ruta(b.Devices, a);
        // Without a NAME option this stub names the set after the database plus "-Full Database
        // Backup", whereas SQL Server leaves the backup set name blank.
        var nombre = b.Options.FirstOrDefault(x => x.OptionKind == BackupOptionKind.Name)?.Value is ScalarExpression ne ? EscritorTds.ATexto(Evaluar(ne, a)) : bd + "-Full Database Backup";
        if (!ExisteBd(bd)) throw new ErrorSql(911, $"Database '{bd}' does not exist. Make sure that the name is entered correctly.");
        var cabecera = new Dictionary<string, object>
        {
            ["BackupName"] = nombre, ["DatabaseName"] = bd, ["ServerName"] = Environment.MachineName, ["BackupSetGUID"] = Guid.NewGuid(),
            // the family GUID sys.database_recovery_status shows
            ["FamilyGUID"] = Pg("SELECT md5(datname || ':' || oid::text)::uuid FROM pg_database WHERE datname = " + Traductor.Literal(NombrePg(bd))).Filas[0][0],
            ["BackupStartDate"] = DateTime.Now, ["BackupFinishDate"] = DateTime.MaxValue, ["BackupSize"] = long.MaxValue,
            ["IsCopyOnly"] = b.Options.Any(x => x.OptionKind == BackupOptionKind.CopyOnly)
        };
        int ancho = Encoding.UTF8.GetByteCount(JsonSerializer.Serialize(cabecera)) + 256;
        cabecera["BackupName"] = Incompleta;
        lock (escribiendo) if (!escribiendo.Add(ruta)) throw Dispositivo(texto, null, "BACKUP DATABASE", a);
        long bytes;
        try
        {
            FileStream f;
            // FileMode.Create always replaces the file with one backup set, so INIT, NOINIT and
            // FORMAT change nothing here, whereas SQL Server by default appends a new set to
            // existing media.
            try { f = new FileStream(ruta, FileMode.Create, FileAccess.Write, FileShare.None); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { throw Dispositivo(texto, e, "BACKUP DATABASE", a); }
            using (f)
            {
                f.Write(Cabecera(cabecera, ancho));
                long inicioCuerpo = f.Position;
                var cs = new NpgsqlConnectionStringBuilder(CadenaPg);
                var pi = new ProcessStartInfo("pg_dump") { RedirectStandardOutput = true, RedirectStandardError = true };
                foreach (var x in new[] { "-Fc", "-h", cs.Host, "-p", cs.Port.ToString(), "-U", cs.Username ?? "postgres", NombrePg(bd) }) pi.ArgumentList.Add(x);
                if (!string.IsNullOrEmpty(cs.Password)) pi.Environment["PGPASSWORD"] = cs.Password;
                using (var p = Process.Start(pi))
                {
                    var err = p.StandardError.ReadToEndAsync();
                    p.StandardOutput.BaseStream.CopyTo(f); p.WaitForExit();
                    if (p.ExitCode != 0) throw new ErrorSql(3013, "BACKUP DATABASE is terminating abnormally. " + err.Result);
                }
                bytes = f.Position - inicioCuerpo;
                cabecera["BackupName"] = nombre; cabecera["BackupFinishDate"] = DateTime.Now; cabecera["BackupSize"] = bytes;
                f.Position = 0; f.Write(Cabecera(cabecera, ancho));
            }
        }
        finally { lock (escribiendo) escribiendo.Remove(ruta); }
        // SQL Server words 3014 in pages, seconds and MB/sec, after per-file 4035 messages; this
        // stub reports only the dump's byte count.
        o.Mensaje(false, 3014, 1, 0, $"BACKUP DATABASE successfully processed ({bytes} bytes).", a.Proc, 1);
    }

    Dictionary<string, JsonElement> LeerCabecera(string texto, string ruta, string orden, Ambito a, out long inicio, out long cuerpo)
    {
        lock (escribiendo) if (escribiendo.Contains(ruta)) throw Dispositivo(texto, null, orden, a);
        byte[] d;
        try
        {
            using var f = new FileStream(ruta, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            d = new byte[Math.Min(f.Length, 1 << 20)]; f.ReadExactly(d);
            cuerpo = f.Length;
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { throw Dispositivo(texto, e, orden, a); }
        int n1 = Array.IndexOf(d, (byte)'\n'); int n2 = n1 < 0 ? -1 : Array.IndexOf(d, (byte)'\n', n1 + 1);
        Dictionary<string, JsonElement> c = null;
        if (n2 > 0 && Encoding.UTF8.GetString(d, 0, n1) == Marca)
            try { c = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(Encoding.UTF8.GetString(d, n1 + 1, n2 - n1 - 1)); } catch (JsonException) { }
        bool completa = c != null && c["BackupName"].GetString() != Incompleta;
        if (c == null || completa && (d.Length < n2 + 6 || Encoding.ASCII.GetString(d, n2 + 1, 5) != "PGDMP"))
        {
            o.Mensaje(true, 3241, 1, 16, $"The media family on device '{texto}' is incorrectly formed. SQL Server cannot process this media family.", a.Proc, 1);
            throw new ErrorSql(3013, orden + " is terminating abnormally.");
        }
        inicio = n2 + 1; cuerpo -= inicio;
        return c;
    }

    void Restaurar(RestoreStatement r, Ambito a)
    {
        var (texto, ruta) = Ruta(r.Devices, a);
        var orden = r.Kind switch
        {
            RestoreStatementKind.VerifyOnly => "VERIFY DATABASE", RestoreStatementKind.HeaderOnly => "RESTORE HEADERONLY",
            RestoreStatementKind.FileListOnly => "RESTORE FILELIST", _ => "RESTORE DATABASE"
        };
        var c = LeerCabecera(texto, ruta, orden, a, out var inicio, out var cuerpo);
        bool completa = c["BackupName"].GetString() != Incompleta;
        var archivo = r.Options.OfType<ScalarExpressionRestoreOption>().FirstOrDefault(x => x.OptionKind == RestoreOptionKind.File);
        // Each device holds one backup set here, so any FILE other than 1 gives 4038, where SQL
        // Server can keep several sets on a device.
        if (archivo != null && Convert.ToInt32(Evaluar(archivo.Value, a)) != 1 || !completa && r.Kind != RestoreStatementKind.HeaderOnly)
        {
            o.Mensaje(true, 4038, 1, 16, $"Cannot find file ID {(archivo != null ? Evaluar(archivo.Value, a) : 1)} on device '{texto}'.", a.Proc, 1);
            throw new ErrorSql(3013, orden + " is terminating abnormally.");
        }
        switch (r.Kind)
        {
            case RestoreStatementKind.VerifyOnly:
                {
                    // reads the whole dump back (pg_restore to nowhere): a damaged archive fails
                    var pi = new ProcessStartInfo("pg_restore") { RedirectStandardInput = true, RedirectStandardError = true, RedirectStandardOutput = true };
                    pi.ArgumentList.Add("-f"); pi.ArgumentList.Add("/dev/null");
                    string error;
                    using (var p = Process.Start(pi))
                    {
                        var err = p.StandardError.ReadToEndAsync(); var sal = p.StandardOutput.ReadToEndAsync();
                        try
                        {
                            using var f = new FileStream(ruta, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                            f.Position = inicio; f.CopyTo(p.StandardInput.BaseStream); p.StandardInput.Close();
                        }
                        catch (IOException) { }
                        p.WaitForExit(); error = p.ExitCode == 0 ? null : err.Result;
                    }
                    if (error != null)
                    {
                        o.Mensaje(true, 3189, 1, 16, "Damage to the backup set was detected. " + error.Trim(), a.Proc, 1);
                        throw new ErrorSql(3013, orden + " is terminating abnormally.");
                    }
                    o.Mensaje(false, 3262, 1, 0, $"The backup set on file 1 is valid.", a.Proc, 1); return;
                }
            case RestoreStatementKind.HeaderOnly:
                {
                    var res = new Resultado();
                    var fila = new List<object>();
                    DateTime? Fecha(string n) => c.TryGetValue(n, out var v) && v.GetDateTime() != DateTime.MaxValue ? v.GetDateTime() : null;
                    void Add(string n, string t, object v) { res.Nombres.Add(n); res.Tipos.Add(t); fila.Add(v); }
                    // This row has far fewer columns than SQL Server's RESTORE HEADERONLY, and
                    // IsDamaged is always false and SoftwareVersionMajor always 15, whatever the
                    // file holds.
                    Add("BackupName", "text", c["BackupName"].GetString()); Add("BackupDescription", "text", null); Add("BackupType", "smallint", (short)1);
                    Add("Position", "smallint", (short)1); Add("DeviceType", "smallint", (short)2); Add("ServerName", "text", c["ServerName"].GetString());
                    Add("DatabaseName", "text", c["DatabaseName"].GetString()); Add("BackupStartDate", "timestamp without time zone", Fecha("BackupStartDate"));
                    Add("BackupFinishDate", "timestamp without time zone", Fecha("BackupFinishDate")); Add("BackupSize", "numeric", (decimal)cuerpo);
                    Add("FamilyGUID", "uuid", c["FamilyGUID"].GetGuid()); Add("BackupSetGUID", "uuid", c["BackupSetGUID"].GetGuid());
                    Add("IsDamaged", "boolean", false); Add("IsCopyOnly", "boolean", c.TryGetValue("IsCopyOnly", out var co) && co.GetBoolean());
                    Add("SoftwareVersionMajor", "integer", 15);
                    res.Filas.Add(fila.ToArray());
                    Enviar(res, null); return;
                }
            case RestoreStatementKind.FileListOnly:
                {
                    var res = new Resultado { Nombres = { "LogicalName", "PhysicalName", "Type", "FileId", "Size" }, Tipos = { "text", "text", "text", "bigint", "numeric" } };
                    // SQL Server lists every database file, log included as a Type L row, with
                    // many more columns; here there is one data row whose PhysicalName is the
                    // backup device path.
                    res.Filas.Add(new object[] { c["DatabaseName"].GetString(), texto, "D", 1L, (decimal)cuerpo });
                    Enviar(res, null); return;
                }
        }
        // RESTORE DATABASE never restores here and always raises 3101 with its own text, while SQL
        // Server's 3101 means exclusive access to the database could not be obtained.
        throw new ErrorSql(3101, "RESTORE DATABASE is not available on this server.");
    }
}
