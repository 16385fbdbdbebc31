// Stand-in for SQL Server: BACKUP DATABASE writes a file holding a short header and a pg_dump of the database;
// RESTORE HEADERONLY / VERIFYONLY / FILELISTONLY read that file back.
using System.Diagnostics;
using System.Text;
using System.Text.Json;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Npgsql;

namespace SqlServerStub;

public sealed partial class Sesion
{
    const string Marca = "SQLSTUB-BACKUP";

    string Ruta(IList<DeviceInfo> dispositivos, Ambito a)
    {
        var d = dispositivos.FirstOrDefault() ?? throw new ErrorSql(3201, "Cannot open backup device. No device was given.");
        return EscritorTds.ATexto(Evaluar(d.PhysicalDevice, a));
    }

    void Respaldar(BackupDatabaseStatement b, Ambito a)
    {
        var bd = b.DatabaseName.Identifier?.Value ?? EscritorTds.ATexto(Evaluar(b.DatabaseName.ValueExpression, a));
        var ruta = Ruta(b.Devices, a);
        var nombre = b.Options.FirstOrDefault(x => x.OptionKind == BackupOptionKind.Name)?.Value is ScalarExpression ne ? EscritorTds.ATexto(Evaluar(ne, a)) : bd + "-Full Database Backup";
        if (!ExisteBd(bd)) throw new ErrorSql(911, $"Database '{bd}' does not exist. Make sure that the name is entered correctly.");
        var inicio = DateTime.Now;
        var cs = new NpgsqlConnectionStringBuilder(CadenaPg);
        var pi = new ProcessStartInfo("pg_dump") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var x in new[] { "-Fc", "-h", cs.Host, "-p", cs.Port.ToString(), "-U", cs.Username ?? "postgres", bd.ToLowerInvariant() }) pi.ArgumentList.Add(x);
        if (!string.IsNullOrEmpty(cs.Password)) pi.Environment["PGPASSWORD"] = cs.Password;
        byte[] volcado;
        using (var p = Process.Start(pi))
        {
            var ms = new MemoryStream(); var err = p.StandardError.ReadToEndAsync();
            p.StandardOutput.BaseStream.CopyTo(ms); p.WaitForExit();
            if (p.ExitCode != 0) throw new ErrorSql(3013, "BACKUP DATABASE is terminating abnormally. " + err.Result);
            volcado = ms.ToArray();
        }
        var cabecera = JsonSerializer.Serialize(new Dictionary<string, object>
        {
            ["BackupName"] = nombre, ["DatabaseName"] = bd, ["ServerName"] = Environment.MachineName, ["BackupSetGUID"] = Guid.NewGuid(),
            ["FamilyGUID"] = new Guid(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(bd.ToLowerInvariant()))),
            ["BackupStartDate"] = inicio, ["BackupFinishDate"] = DateTime.Now, ["BackupSize"] = volcado.Length
        });
        try
        {
            using var f = File.Create(ruta);
            f.Write(Encoding.UTF8.GetBytes(Marca + "\n" + cabecera + "\n")); f.Write(volcado);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            throw new ErrorSql(3201, $"Cannot open backup device '{ruta}'. Operating system error: {e.Message}");
        }
        o.Mensaje(false, 3014, 1, 0, $"BACKUP DATABASE successfully processed ({volcado.Length} bytes).", a.Proc, 1);
    }

    Dictionary<string, JsonElement> LeerCabecera(string ruta, out long cuerpo)
    {
        byte[] d;
        try { d = File.ReadAllBytes(ruta); }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            throw new ErrorSql(3201, $"Cannot open backup device '{ruta}'. Operating system error: {e.Message}");
        }
        int n1 = Array.IndexOf(d, (byte)'\n'); int n2 = n1 < 0 ? -1 : Array.IndexOf(d, (byte)'\n', n1 + 1);
        if (n2 < 0 || Encoding.UTF8.GetString(d, 0, n1) != Marca || d.Length < n2 + 6 || Encoding.ASCII.GetString(d, n2 + 1, 5) != "PGDMP")
            throw new ErrorSql(3241, $"The media family on device '{ruta}' is incorrectly formed. SQL Server cannot process this media family.");
        cuerpo = d.Length - n2 - 1;
        return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(Encoding.UTF8.GetString(d, n1 + 1, n2 - n1 - 1));
    }

    void Restaurar(RestoreStatement r, Ambito a)
    {
        var ruta = Ruta(r.Devices, a);
        var c = LeerCabecera(ruta, out var cuerpo);
        switch (r.Kind)
        {
            case RestoreStatementKind.VerifyOnly:
                o.Mensaje(false, 3262, 1, 0, $"The backup set on file 1 is valid.", a.Proc, 1); return;
            case RestoreStatementKind.HeaderOnly:
                {
                    var res = new Resultado();
                    void Col(string n, string t, object v) { res.Nombres.Add(n); res.Tipos.Add(t); }
                    var fila = new List<object>();
                    void Add(string n, string t, object v) { Col(n, t, v); fila.Add(v); }
                    Add("BackupName", "text", c["BackupName"].GetString()); Add("BackupDescription", "text", null); Add("BackupType", "smallint", (short)1);
                    Add("Position", "smallint", (short)1); Add("DeviceType", "smallint", (short)2); Add("ServerName", "text", c["ServerName"].GetString());
                    Add("DatabaseName", "text", c["DatabaseName"].GetString()); Add("BackupStartDate", "timestamp without time zone", c["BackupStartDate"].GetDateTime());
                    Add("BackupFinishDate", "timestamp without time zone", c["BackupFinishDate"].GetDateTime()); Add("BackupSize", "numeric", (decimal)cuerpo);
                    Add("FamilyGUID", "uuid", c["FamilyGUID"].GetGuid()); Add("BackupSetGUID", "uuid", c["BackupSetGUID"].GetGuid());
                    Add("IsDamaged", "boolean", false); Add("IsCopyOnly", "boolean", false); Add("SoftwareVersionMajor", "integer", 15);
                    res.Filas.Add(fila.ToArray());
                    Enviar(res, null); return;
                }
            case RestoreStatementKind.FileListOnly:
                {
                    var res = new Resultado { Nombres = { "LogicalName", "PhysicalName", "Type", "FileId", "Size" }, Tipos = { "text", "text", "text", "bigint", "numeric" } };
                    res.Filas.Add(new object[] { c["DatabaseName"].GetString(), ruta, "D", 1L, (decimal)cuerpo });
                    Enviar(res, null); return;
                }
        }
        throw new ErrorSql(3101, "RESTORE DATABASE is not available on this server.");
    }
}
