// Stand-in for SQL Server: TDS 7.4 packet and token reading/writing (only what System.Data.SqlClient sends and reads).
using System.Net.Sockets;
using System.Text;

namespace SqlServerStub;

/// <summary>TDS type of a value: type byte, max length, precision, scale.</summary>
public sealed class TipoTds
{
    public byte Tipo; public int Largo; public byte Precision; public byte Escala;
    /// <summary>
    /// Every character type goes out with this one fixed collation, whereas SQL Server sends each
    /// column's own collation.
    /// </summary>
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    public bool EsPlp => (Tipo == 0xE7 || Tipo == 0xA7 || Tipo == 0xA5 || Tipo == 0xEF || Tipo == 0xAF || Tipo == 0xAD) && Largo == 0xFFFF || Tipo == 0xF1;
    public static TipoTds De(byte t, int largo = 0, byte prec = 0, byte esc = 0) => new TipoTds { Tipo = t, Largo = largo, Precision = prec, Escala = esc };

    /// <summary>T-SQL type name of this TDS type (used for variables and parameters).</summary>
    public string NombreSql()
    {
        switch (Tipo)
        {
            case 0x26: case 0x38: case 0x34: case 0x30: case 0x7F:
                return (Tipo == 0x26 ? Largo : Tipo == 0x7F ? 8 : Tipo == 0x38 ? 4 : Tipo == 0x34 ? 2 : 1) switch { 8 => "bigint", 2 => "smallint", 1 => "tinyint", _ => "int" };
            case 0x68: case 0x32: return "bit";
            case 0x6A: case 0x6C: return $"decimal({Precision},{Escala})";
            case 0x6D: case 0x3E: case 0x3B: return "float";
            case 0x6E: case 0x3C: case 0x7A: return "money";
            case 0x6F: case 0x3D: case 0x3A: return "datetime";
            case 0x28: return "date";
            case 0x29: return "time";
            case 0x2A: return "datetime2";
            case 0x2B: return "datetimeoffset";
            case 0x24: return "uniqueidentifier";
            case 0xA5: case 0xAD: case 0x22: return "varbinary(max)";
            case 0xF1: return "xml";
            // Any type not listed here, char and varchar among them, is named nvarchar(max) in
            // this stub, whereas SQL Server keeps the declared type and length.
            default: return "nvarchar(max)";
        }
    }
}

public sealed class LectorTds
{
    readonly byte[] b; int p;
    public LectorTds(byte[] datos, int pos = 0) { b = datos; p = pos; }
    public bool EnRpc;
    public int Pos { get => p; set => p = value; }
    public bool Fin => p >= b.Length;
    public byte U8() => b[p++];
    public ushort U16() { var v = BitConverter.ToUInt16(b, p); p += 2; return v; }
    public uint U32() { var v = BitConverter.ToUInt32(b, p); p += 4; return v; }
    public ulong U64() { var v = BitConverter.ToUInt64(b, p); p += 8; return v; }
    public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(b, p, r, 0, n); p += n; return r; }
    public string Ucs2(int chars) { var s = Encoding.Unicode.GetString(b, p, chars * 2); p += chars * 2; return s; }
    public string BVarchar() => Ucs2(U8());
    public string UsVarchar() => Ucs2(U16());

    public void SaltarAllHeaders()
    {
        int inicio = p; uint total = U32(); p = inicio + (int)total;
    }

    public TipoTds LeerTipoInfo()
    {
        var t = new TipoTds { Tipo = U8() };
        switch (t.Tipo)
        {
            case 0x30: t.Largo = 1; break; case 0x32: t.Largo = 1; break; case 0x34: t.Largo = 2; break;
            case 0x38: t.Largo = 4; break; case 0x7F: t.Largo = 8; break; case 0x3B: t.Largo = 4; break;
            case 0x3E: t.Largo = 8; break; case 0x3A: t.Largo = 4; break; case 0x3D: t.Largo = 8; break;
            case 0x3C: t.Largo = 8; break; case 0x7A: t.Largo = 4; break; case 0x1F: break;
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: t.Largo = U8(); break;
            case 0x6A: case 0x6C: t.Largo = U8(); t.Precision = U8(); t.Escala = U8(); break;
            case 0x28: break;
            case 0x29: case 0x2A: case 0x2B: t.Escala = U8(); break;
            case 0xA5: case 0xAD: t.Largo = U16(); break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.Largo = U16(); Bytes(5); break;
            case 0x23: case 0x63: t.Largo = (int)U32(); Bytes(5); break;
            case 0x22: t.Largo = (int)U32(); break;
            case 0xF1: if (U8() != 0) { BVarchar(); BVarchar(); UsVarchar(); } break;
            default: throw new NotSupportedException($"Tipo TDS 0x{t.Tipo:X2} no soportado");
        }
        return t;
    }

    byte[] LeerPlp()
    {
        ulong total = U64();
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        while (true) { int n = (int)U32(); if (n == 0) break; ms.Write(b, p, n); p += n; }
        return ms.ToArray();
    }

    public object LeerValor(TipoTds t)
    {
        byte[] d;
        switch (t.Tipo)
        {
            case 0x1F: return null;
            case 0x30: return (int)U8();
            case 0x32: return U8() != 0;
            case 0x34: return (int)(short)U16();
            case 0x38: return (int)U32();
            case 0x7F: return (long)U64();
            case 0x3B: return (double)BitConverter.ToSingle(Bytes(4));
            case 0x3E: return BitConverter.ToDouble(Bytes(8));
            case 0x3A: case 0x3D: case 0x3C: case 0x7A: d = Bytes(t.Largo); return ValorFijo(t.Tipo, d);
            case 0x28: { int n = U8(); if (n == 0) return null; d = Bytes(n); return new DateTime(1, 1, 1).AddDays(d[0] | d[1] << 8 | d[2] << 16); }
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x6A: case 0x6C: case 0x29: case 0x2A: case 0x2B:
                {
                    int n = U8(); if (n == 0) return null; d = Bytes(n);
                    switch (t.Tipo)
                    {
                        case 0x24: return new Guid(d);
                        case 0x26: return n switch { 1 => (int)d[0], 2 => (int)BitConverter.ToInt16(d), 4 => BitConverter.ToInt32(d), _ => (object)BitConverter.ToInt64(d) };
                        case 0x68: return d[0] != 0;
                        case 0x6D: return n == 4 ? BitConverter.ToSingle(d) : BitConverter.ToDouble(d);
                        case 0x6E: return ValorFijo(n == 4 ? (byte)0x7A : (byte)0x3C, d);
                        case 0x6F: return ValorFijo(n == 4 ? (byte)0x3A : (byte)0x3D, d);
                        case 0x6A: case 0x6C:
                            {
                                var mag = new byte[17]; Array.Copy(d, 1, mag, 0, n - 1);
                                var big = new System.Numerics.BigInteger(mag);
                                decimal v = (decimal)big / Pot10(t.Escala);
                                v = decimal.Round(v, t.Escala);
                                return d[0] == 1 ? v : -v;
                            }
                        case 0x29: return TimeSpan.FromTicks(LeerTiempo(d, 0, n, t.Escala));
                        case 0x2A:
                            {
                                int tl = n - 3; long ticks = LeerTiempo(d, 0, tl, t.Escala);
                                int dias = d[tl] | d[tl + 1] << 8 | d[tl + 2] << 16;
                                return new DateTime(1, 1, 1).AddDays(dias).AddTicks(ticks);
                            }
                        case 0x2B:
                            {
                                int tl = n - 5; long ticks = LeerTiempo(d, 0, tl, t.Escala);
                                int dias = d[tl] | d[tl + 1] << 8 | d[tl + 2] << 16;
                                short off = BitConverter.ToInt16(d, tl + 3);
                                return new DateTime(1, 1, 1).AddDays(dias).AddTicks(ticks).AddMinutes(off);
                            }
                    }
                    return null;
                }
            case 0xA5: case 0xAD:
                if (t.Largo == 0xFFFF) return LeerPlp();
                { int n = U16(); return n == 0xFFFF ? null : Bytes(n); }
            case 0xA7: case 0xAF:
                if (t.Largo == 0xFFFF) { d = LeerPlp(); return d == null ? null : Encoding.Latin1.GetString(d); }
                { int n = U16(); return n == 0xFFFF ? null : Encoding.Latin1.GetString(Bytes(n)); }
            case 0xE7: case 0xEF:
                if (t.Largo == 0xFFFF) { d = LeerPlp(); return d == null ? null : Encoding.Unicode.GetString(d); }
                { int n = U16(); return n == 0xFFFF ? null : Encoding.Unicode.GetString(Bytes(n)); }
            case 0xF1: d = LeerPlp(); return d == null ? null : Encoding.Unicode.GetString(d);
            case 0x23: case 0x63: case 0x22:
                {
                    // As an RPC parameter a text value is only its 4-byte length and data: no text pointer.
                    if (EnRpc) { uint largo = U32(); if (largo == uint.MaxValue) return null; d = Bytes((int)largo); return t.Tipo == 0x22 ? d : t.Tipo == 0x63 ? Encoding.Unicode.GetString(d) : Encoding.Latin1.GetString(d); }
                    int tp = U8(); if (tp == 0) return null; Bytes(tp); Bytes(8);
                    int n = (int)U32(); d = Bytes(n);
                    return t.Tipo == 0x22 ? d : t.Tipo == 0x63 ? Encoding.Unicode.GetString(d) : Encoding.Latin1.GetString(d);
                }
        }
        throw new NotSupportedException($"Valor TDS 0x{t.Tipo:X2}");
    }

    static long LeerTiempo(byte[] d, int o, int n, int escala)
    {
        long v = 0; for (int i = n - 1; i >= 0; i--) v = v << 8 | d[o + i];
        for (int i = escala; i < 7; i++) v *= 10;
        return v;
    }

    static object ValorFijo(byte tipo, byte[] d)
    {
        switch (tipo)
        {
            case 0x3A: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(d, 0)).AddMinutes(BitConverter.ToUInt16(d, 2));
            case 0x3D: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(d, 0)).AddTicks((long)Math.Round(BitConverter.ToUInt32(d, 4) * 10000000m / 300m));
            case 0x3C: return (decimal)((long)BitConverter.ToInt32(d, 0) << 32 | BitConverter.ToUInt32(d, 4)) / 10000m;
            case 0x7A: return BitConverter.ToInt32(d, 0) / 10000m;
        }
        return null;
    }

    public static decimal Pot10(int n) { decimal r = 1; for (int i = 0; i < n; i++) r *= 10; return r; }
}

public sealed class EscritorTds
{
    readonly MemoryStream m = new MemoryStream();
    public int Largo => (int)m.Length;
    public byte[] ToArray() => m.ToArray();
    public void Limpiar() => m.SetLength(0);
    public void U8(int v) => m.WriteByte((byte)v);
    public void U16(int v) { m.WriteByte((byte)v); m.WriteByte((byte)(v >> 8)); }
    public void U32(long v) { for (int i = 0; i < 4; i++) m.WriteByte((byte)(v >> (8 * i))); }
    public void U64(long v) { for (int i = 0; i < 8; i++) m.WriteByte((byte)(v >> (8 * i))); }
    public void Bytes(byte[] d) => m.Write(d, 0, d.Length);
    public void Ucs2(string s) => Bytes(Encoding.Unicode.GetBytes(s));
    public void BVarchar(string s) { s ??= ""; if (s.Length > 255) s = s[..255]; U8(s.Length); Ucs2(s); }
    public void UsVarchar(string s) { s ??= ""; if (s.Length > 65535) s = s[..65535]; U16(s.Length); Ucs2(s); }

    // ---- tokens ----
    public void EnvChange(int tipo, string nuevo, string viejo)
    {
        var t = new EscritorTds(); t.U8(tipo); t.BVarchar(nuevo); t.BVarchar(viejo);
        U8(0xE3); U16(t.Largo); Bytes(t.ToArray());
    }
    public void EnvChangeBytes(int tipo, byte[] nuevo, byte[] viejo)
    {
        var t = new EscritorTds(); t.U8(tipo); t.U8(nuevo.Length); t.Bytes(nuevo); t.U8(viejo.Length); t.Bytes(viejo);
        U8(0xE3); U16(t.Largo); Bytes(t.ToArray());
    }
    public void Mensaje(bool error, int numero, int estado, int clase, string texto, string proc, int linea)
    {
        // The server name field is always the same fixed text, whereas SQL Server puts its own
        // instance name in every error and info message.
        var t = new EscritorTds(); t.U32(numero); t.U8(estado); t.U8(clase); t.UsVarchar(texto); t.BVarchar("SQLSTUB"); t.BVarchar(proc ?? ""); t.U32(linea);
        U8(error ? 0xAA : 0xAB); U16(t.Largo); Bytes(t.ToArray());
    }
    public void LoginAck()
    {
        // The acknowledgement always carries the same fixed interface, version and program bytes,
        // whatever the client's login asked for, whereas SQL Server replies with the TDS version
        // it agreed on and its own build.
        var t = new EscritorTds(); t.U8(1); t.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); t.BVarchar("Microsoft SQL Server"); t.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        U8(0xAD); U16(t.Largo); Bytes(t.ToArray());
    }
    public void Done(int token, int estado, int cmd, long filas) { U8(token); U16(estado); U16(cmd); U64(filas); }
    public void ReturnStatus(int v) { U8(0x79); U32(v); }

    public void TipoInfo(TipoTds t)
    {
        U8(t.Tipo);
        switch (t.Tipo)
        {
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: U8(t.Largo); break;
            case 0x6A: case 0x6C: U8(t.Largo); U8(t.Precision); U8(t.Escala); break;
            case 0x29: case 0x2A: case 0x2B: U8(t.Escala); break;
            case 0xA5: case 0xAD: U16(t.Largo); break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: U16(t.Largo); Bytes(TipoTds.Collation); break;
            case 0xF1: U8(0); break;
        }
    }

    void Plp(byte[] d)
    {
        if (d == null) { U64(-1); return; }
        U64(d.Length); if (d.Length > 0) { U32(d.Length); Bytes(d); } U32(0);
    }

    public void Valor(TipoTds t, object v)
    {
        if (v is DBNull) v = null;
        switch (t.Tipo)
        {
            case 0x26:
                if (v == null) { U8(0); return; }
                U8(t.Largo);
                long l = Convert.ToInt64(v);
                if (t.Largo == 1) U8((int)l); else if (t.Largo == 2) U16((int)l); else if (t.Largo == 4) U32(l); else U64(l);
                return;
            case 0x68: if (v == null) { U8(0); return; } U8(1); U8(Convert.ToBoolean(v) ? 1 : 0); return;
            case 0x6D:
                if (v == null) { U8(0); return; }
                if (t.Largo == 4) { U8(4); Bytes(BitConverter.GetBytes(Convert.ToSingle(v))); } else { U8(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); }
                return;
            case 0x6E:
                {
                    if (v == null) { U8(0); return; }
                    long x = (long)decimal.Round(Convert.ToDecimal(v) * 10000m);
                    if (t.Largo == 4) { U8(4); U32(x); } else { U8(8); U32(x >> 32); U32(x & 0xFFFFFFFF); }
                    return;
                }
            case 0x6A: case 0x6C:
                {
                    if (v == null) { U8(0); return; }
                    decimal dv = decimal.Round(Convert.ToDecimal(v), t.Escala, MidpointRounding.AwayFromZero);
                    var big = new System.Numerics.BigInteger(Math.Abs(dv) * LectorTds.Pot10(t.Escala));
                    var mag = big.ToByteArray(); var buf = new byte[16]; Array.Copy(mag, buf, Math.Min(16, mag.Length));
                    U8(17); U8(dv < 0 ? 0 : 1); Bytes(buf);
                    return;
                }
            case 0x6F:
                {
                    if (v == null) { U8(0); return; }
                    var dt = AFecha(v); var dias = (dt.Date - new DateTime(1900, 1, 1)).Days;
                    U8(8); U32(dias); U32((long)Math.Round(dt.TimeOfDay.Ticks * 300m / 10000000m));
                    return;
                }
            case 0x2A:
                {
                    if (v == null) { U8(0); return; }
                    var dt = AFecha(v); U8(8);
                    // The value is always written as 8 bytes, with five bytes of time in
                    // 100-nanosecond units, whatever scale TipoInfo declared; SQL Server sizes and
                    // scales the time part by the column's scale.
                    long tk = dt.TimeOfDay.Ticks; for (int i = 0; i < 5; i++) U8((int)(tk >> (8 * i)));
                    int dias = (dt.Date - DateTime.MinValue).Days; U8(dias); U8(dias >> 8); U8(dias >> 16);
                    return;
                }
            case 0x28:
                {
                    if (v == null) { U8(0); return; }
                    int dias = (AFecha(v).Date - DateTime.MinValue).Days; U8(3); U8(dias); U8(dias >> 8); U8(dias >> 16);
                    return;
                }
            case 0x29:
                {
                    if (v == null) { U8(0); return; }
                    // As with datetime2, the time is always five bytes in 100-nanosecond units,
                    // whatever scale was declared, unlike SQL Server, which encodes it at the
                    // column's scale.
                    long tk = v is TimeSpan ts ? ts.Ticks : AFecha(v).TimeOfDay.Ticks; U8(5); for (int i = 0; i < 5; i++) U8((int)(tk >> (8 * i)));
                    return;
                }
            case 0x24:
                if (v == null) { U8(0); return; }
                U8(16); Bytes((v is Guid g ? g : Guid.Parse(v.ToString())).ToByteArray()); return;
            case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                {
                    byte[] d = v == null ? null : t.Tipo >= 0xE7 ? Encoding.Unicode.GetBytes(ATexto(v)) : Encoding.Latin1.GetBytes(ATexto(v));
                    if (t.Largo == 0xFFFF) { Plp(d); return; }
                    if (d == null) { U16(0xFFFF); return; }
                    U16(d.Length); Bytes(d); return;
                }
            case 0xA5: case 0xAD:
                {
                    byte[] d = v == null ? null : v as byte[] ?? Encoding.UTF8.GetBytes(v.ToString());
                    if (t.Largo == 0xFFFF) { Plp(d); return; }
                    if (d == null) { U16(0xFFFF); return; }
                    U16(d.Length); Bytes(d); return;
                }
            case 0xF1: Plp(v == null ? null : Encoding.Unicode.GetBytes(ATexto(v))); return;
        }
        throw new NotSupportedException($"Escritura TDS 0x{t.Tipo:X2}");
    }

    public static string ATexto(object v) => v switch
    {
        bool b => b ? "1" : "0",
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff"),
        decimal m => m.ToString(System.Globalization.CultureInfo.InvariantCulture),
        double f => f.ToString(System.Globalization.CultureInfo.InvariantCulture),
        _ => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)
    };
    static DateTime AFecha(object v) => v switch
    {
        DateTime d => d,
        DateTimeOffset o => o.LocalDateTime,
        DateOnly d => d.ToDateTime(TimeOnly.MinValue),
        _ => Convert.ToDateTime(v, System.Globalization.CultureInfo.InvariantCulture)
    };
}

/// <summary>Packet framing over the socket.</summary>
public sealed class CanalTds
{
    readonly NetworkStream s; public int TamPaquete = 4096; byte idPaquete;
    public CanalTds(NetworkStream st) { s = st; }
    public byte UltimoEstado;

    void LeerExacto(byte[] b, int n) { int p = 0; while (p < n) { int r = s.Read(b, p, n - p); if (r <= 0) throw new EndOfStreamException(); p += r; } }

    /// <summary>Reads one whole message; returns its type (0 on close).</summary>
    public (byte tipo, byte[] datos, bool reset) LeerMensaje()
    {
        var ms = new MemoryStream(); byte tipo = 0; bool reset = false; bool primero = true;
        var h = new byte[8];
        while (true)
        {
            try { LeerExacto(h, 8); } catch (Exception) { return (0, null, false); }
            tipo = h[0]; int largo = h[2] << 8 | h[3];
            if (primero) { reset = (h[1] & 0x08) != 0; primero = false; }
            var d = new byte[largo - 8]; LeerExacto(d, d.Length); ms.Write(d);
            if ((h[1] & 0x01) != 0) break;
        }
        return (tipo, ms.ToArray(), reset);
    }

    public void Enviar(byte tipo, byte[] datos)
    {
        int p = 0; int max = TamPaquete - 8;
        do
        {
            int n = Math.Min(max, datos.Length - p); bool ultimo = p + n >= datos.Length;
            // The session id bytes in the header are always zero here, whereas SQL Server puts the
            // session's SPID in every packet it sends.
            var h = new byte[8] { tipo, (byte)(ultimo ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, ++idPaquete, 0 };
            s.Write(h); s.Write(datos, p, n); p += n;
        } while (p < datos.Length);
        s.Flush();
    }
}
