// Stand-in for SQL Server: what SqlBulkCopy needs (SET FMTONLY, sp_tablecollations_100, INSERT BULK and the bulk-load
// packet with its COLMETADATA and ROW tokens).
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStub;

public sealed partial class Sesion
{
    bool fmtOnly;
    string destinoMasivo;

    void InsertarMasivo(InsertBulkStatement ib, Ambito a)
    {
        // Only the target name is kept; the column list and the WITH options of INSERT BULK, such
        // as CHECK_CONSTRAINTS, FIRE_TRIGGERS or KEEP_NULLS, are ignored, whereas SQL Server
        // applies them.
        destinoMasivo = NuevoTraductor(a, ib).NombreObjeto(ib.To);
    }

    /// <summary>sp_tablecollations_100: one row per column (no collation names: the columns follow the database default).</summary>
    void Colaciones(string tabla)
    {
        var t = tabla.Replace("[", "").Replace("]", "").Split('.')[^1];
        var r = Pg("SELECT attnum::int AS colid, attname::text AS name, NULL::bytea AS tds_collation_100, NULL::text AS collation_name FROM pg_attribute WHERE attrelid = to_regclass("
            + Traductor.Literal(Traductor.Nombre(t)) + ") AND attnum > 0 AND NOT attisdropped ORDER BY attnum");
        Enviar(r, new List<string> { "colid", "name", "tds_collation_100", "collation_name" });
    }

    void CargaMasiva(byte[] d)
    {
        var l = new LectorTds(d);
        var tipos = new List<TipoTds>(); var nombres = new List<string>(); var filas = new List<object[]>();
        try
        {
            if (destinoMasivo == null) throw new ErrorSql(4866, "The bulk load failed: no INSERT BULK came before the data.");
            while (!l.Fin)
            {
                int token = l.U8();
                if (token == 0x81)
                {
                    int n = l.U16();
                    for (int i = 0; i < n; i++)
                    {
                        l.U32(); l.U16(); var t = l.LeerTipoInfo();
                        if (t.Tipo == 0x23 || t.Tipo == 0x63 || t.Tipo == 0x22) { int partes = l.U8(); for (int k = 0; k < partes; k++) l.UsVarchar(); }
                        tipos.Add(t); nombres.Add(l.BVarchar());
                    }
                }
                else if (token == 0xD1)
                {
                    var f = new object[tipos.Count];
                    for (int i = 0; i < tipos.Count; i++) f[i] = l.LeerValor(tipos[i]);
                    filas.Add(f);
                }
                else if (token == 0xFD) break;
                else throw new ErrorSql(4866, $"The bulk load failed: unexpected token 0x{token:X2}.");
            }
            var cols = "(" + string.Join(", ", nombres.Select(Traductor.Nombre)) + ")";
            // Plain INSERTs make PostgreSQL check every constraint, unlike SQL Server's bulk load,
            // which skips CHECK constraints unless the client asks for them.
            for (int k = 0; k < filas.Count; k += 500)
                Pg("INSERT INTO " + destinoMasivo + " " + cols + " VALUES " + string.Join(", ", filas.Skip(k).Take(500).Select(f => "(" + string.Join(", ", f.Select(Traductor.Literal)) + ")")));
            SincronizarIdentidad(destinoMasivo);
            o.Done(0xFD, 0x10, 0xF0, filas.Count);
        }
        catch (ErrorSql e) { o.Mensaje(true, e.Numero, e.Estado, e.Clase, e.Message, null, 1); o.Done(0xFD, 2, 0, 0); }
        catch (Exception e) { o.Mensaje(true, 4866, 1, 16, "The bulk load failed: " + e.Message, null, 1); o.Done(0xFD, 2, 0, 0); }
        finally { destinoMasivo = null; }
    }
}
