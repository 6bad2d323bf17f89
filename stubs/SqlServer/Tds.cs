// TDS 7.4 wire pieces: packets, a reply-token builder, and TYPE_INFO/value reading and writing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlStandIn {

/// <summary>Reads and writes TDS packets on a stream; messages are reassembled from packets.</summary>
class TdsStream {
    readonly Stream s;
    public int PacketSize = 4096;
    public TdsStream(Stream s) { this.s = s; }

    void Fill(byte[] b, int n) {
        for (int o = 0; o < n; ) { int r = s.Read(b, o, n - o); if (r <= 0) throw new EndOfStreamException(); o += r; }
    }

    /// <summary>Returns (type, status of first packet, payload) or null at end of stream.</summary>
    public (byte type, byte status, byte[] data)? ReadMessage() {
        var ms = new MemoryStream(); var h = new byte[8]; byte type = 0, status = 0; bool first = true;
        while (true) {
            try { Fill(h, 8); } catch (EndOfStreamException) { if (first) return null; throw; }
            int len = (h[2] << 8) | h[3];
            var body = new byte[len - 8]; Fill(body, body.Length); ms.Write(body, 0, body.Length);
            if (first) { type = h[0]; status = h[1]; first = false; }
            if ((h[1] & 0x01) != 0) return (type, status, ms.ToArray());
        }
    }

    public void Send(byte type, byte[] data) {
        int max = PacketSize - 8, off = 0; byte id = 1;
        do {
            int n = Math.Min(max, data.Length - off); bool last = off + n >= data.Length;
            var p = new byte[n + 8];
            // Header bytes 4 and 5 stay zero here, whereas SQL Server puts the session's SPID
            // there; the window byte is also left zero.
            p[0] = type; p[1] = (byte)(last ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = id++;
            Buffer.BlockCopy(data, off, p, 8, n); s.Write(p, 0, p.Length); off += n;
        } while (off < data.Length);
        s.Flush();
    }
}

/// <summary>Little-endian builder for reply payloads.</summary>
class W {
    public MemoryStream M = new MemoryStream();
    public void B(int v) => M.WriteByte((byte)v);
    public void U16(int v) { B(v); B(v >> 8); }
    public void I32(int v) { U16(v); U16(v >> 16); }
    public void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
    public void Bytes(byte[] b) => M.Write(b, 0, b.Length);
    public void Str(string s) => Bytes(Encoding.Unicode.GetBytes(s));
    public void BVar(string s) { s ??= ""; B(s.Length); Str(s); }
    public void UsVar(string s) { s ??= ""; U16(s.Length); Str(s); }
    public long Pos => M.Position;
    public byte[] ToArray() => M.ToArray();
    // patch a 2-byte length at position p (length of what follows it)
    public void PatchLen(long p) { long end = M.Position; M.Position = p; U16((int)(end - p - 2)); M.Position = end; }
}

/// <summary>Little-endian reader over a message payload.</summary>
class R {
    public byte[] D; public int P;
    public R(byte[] d, int p = 0) { D = d; P = p; }
    public bool More => P < D.Length;
    public byte B() => D[P++];
    public int U16() { int v = D[P] | (D[P + 1] << 8); P += 2; return v; }
    public int I32() { int v = BitConverter.ToInt32(D, P); P += 4; return v; }
    public long I64() { long v = BitConverter.ToInt64(D, P); P += 8; return v; }
    public byte[] Bytes(int n) { var b = new byte[n]; Buffer.BlockCopy(D, P, b, 0, n); P += n; return b; }
    public string Str(int chars) { var s = Encoding.Unicode.GetString(D, P, chars * 2); P += chars * 2; return s; }
    public string BVar() => Str(B());
    /// <summary>
    /// The header block is skipped without being read, so this stub ignores the transaction
    /// descriptor and the other headers that SQL Server acts on.
    /// </summary>
    public void SkipAllHeaders() { int total = I32(); P += total - 4; }
}

/// <summary>A TDS TYPE_INFO (plus column/param name, user type and flags) with value coding.</summary>
class TdsType {
    public byte T; public int Len; public byte Prec, Scale; public byte[] Coll;
    public int UserType; public int Flags = 1; public string Name = "";
    public static readonly byte[] DefColl = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly DateTime Base1900 = new DateTime(1900, 1, 1), Base1 = new DateTime(1, 1, 1);

    public static TdsType Of(byte t, int len = 0, byte prec = 0, byte scale = 0) =>
        new TdsType { T = t, Len = len, Prec = prec, Scale = scale, Coll = IsChar(t) ? DefColl : null };
    static bool IsChar(byte t) => t == 0xE7 || t == 0xEF || t == 0xA7 || t == 0xAF || t == 0x63 || t == 0x23;
    bool UShortLen => T == 0xE7 || T == 0xEF || T == 0xA7 || T == 0xAF || T == 0xA5 || T == 0xAD;
    public bool Plp => UShortLen && Len == 0xFFFF;
    bool LongLen => T == 0x63 || T == 0x23 || T == 0x22;
    static int FixedLen(byte t) => t switch {
        0x1F => 0, 0x30 => 1, 0x32 => 1, 0x34 => 2, 0x38 => 4, 0x3A => 4, 0x3B => 4, 0x3C => 8, 0x3D => 8,
        0x3E => 8, 0x7A => 4, 0x7F => 8, _ => -1 };

    /// <summary>SQL type name as used by the Type of values (for error messages / inference).</summary>
    public Type ClrKind => T switch {
        0x26 or 0x30 or 0x34 or 0x38 or 0x7F => typeof(long), 0x68 or 0x32 => typeof(bool),
        0x6D or 0x3B or 0x3E => typeof(double), 0x6E or 0x3C or 0x7A or 0x6A or 0x6C => typeof(decimal),
        0x6F or 0x3A or 0x3D or 0x28 or 0x2A => typeof(DateTime), 0xA5 or 0xAD or 0x22 => typeof(byte[]),
        0x24 => typeof(Guid), _ => typeof(string) };

    public static TdsType Read(R r) {
        var t = new TdsType { T = r.B() };
        if (FixedLen(t.T) >= 0) { t.Len = FixedLen(t.T); return t; }
        switch (t.T) {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: t.Len = r.B(); break;
            case 0x6A: case 0x6C: case 0x37: case 0x3F: t.Len = r.B(); t.Prec = r.B(); t.Scale = r.B(); break;
            case 0x28: break;
            case 0x29: case 0x2A: case 0x2B: t.Scale = r.B(); break;
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: t.Len = r.U16(); t.Coll = r.Bytes(5); break;
            case 0xA5: case 0xAD: t.Len = r.U16(); break;
            case 0x63: case 0x23: t.Len = r.I32(); t.Coll = r.Bytes(5); break;
            case 0x22: t.Len = r.I32(); break;
            // Any type code this switch does not list throws here, whereas SQL Server also accepts
            // other types, such as xml, sql_variant and table-valued parameters.
            default: throw new NotSupportedException("TDS type 0x" + t.T.ToString("X2"));
        }
        return t;
    }

    public void WriteInfo(W w) {
        w.B(T);
        if (FixedLen(T) >= 0) return;
        switch (T) {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: w.B(Len); break;
            case 0x6A: case 0x6C: w.B(Len); w.B(Prec); w.B(Scale); break;
            case 0x28: break;
            case 0x29: case 0x2A: case 0x2B: w.B(Scale); break;
            case 0xA5: case 0xAD: w.U16(Len); break;
            case 0x63: case 0x23: case 0x22: w.I32(Len); if (T != 0x22) w.Bytes(Coll ?? DefColl); break;
            default: w.U16(Len); w.Bytes(Coll ?? DefColl); break;
        }
    }

    static int TimeBytes(int scale) => scale <= 2 ? 3 : scale <= 4 ? 4 : 5;

    byte[] ReadPlp(R r) {
        long total = r.I64();
        if (total == -1) return null;
        var ms = new MemoryStream();
        for (int n = r.I32(); n != 0; n = r.I32()) ms.Write(r.Bytes(n), 0, n);
        return ms.ToArray();
    }

    /// <summary>Reads a value. inRow: bulk-load rows, where text/ntext/image carry a text pointer.</summary>
    public object ReadValue(R r, bool inRow = false) {
        byte[] raw; int fl = FixedLen(T);
        if (fl >= 0) raw = r.Bytes(fl);
        else if (Plp) raw = ReadPlp(r);
        else if (UShortLen) { int n = r.U16(); raw = n == 0xFFFF ? null : r.Bytes(n); }
        else if (LongLen) {
            if (inRow) { int pl = r.B(); if (pl == 0) return null; r.P += pl + 8; }
            int n = r.I32(); raw = n == -1 ? null : r.Bytes(n);
        }
        else { int n = r.B(); raw = n == 0 ? null : r.Bytes(n); }
        if (raw == null) return null;
        var b = raw;
        switch (T) {
            case 0x30: return (long)b[0];
            case 0x34: return (long)BitConverter.ToInt16(b, 0);
            case 0x38: return (long)BitConverter.ToInt32(b, 0);
            case 0x7F: return BitConverter.ToInt64(b, 0);
            case 0x26: return b.Length switch { 1 => (long)b[0], 2 => BitConverter.ToInt16(b, 0), 4 => BitConverter.ToInt32(b, 0), _ => BitConverter.ToInt64(b, 0) };
            case 0x32: case 0x68: return b[0] != 0;
            case 0x3B: case 0x3E: case 0x6D: return b.Length == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
            case 0x3C: case 0x7A: case 0x6E:
                return b.Length == 4 ? BitConverter.ToInt32(b, 0) / 10000m
                    : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
            case 0x6A: case 0x6C: case 0x37: case 0x3F: {
                var m = new byte[16]; Buffer.BlockCopy(b, 1, m, 0, b.Length - 1);
                return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), b[0] == 0, Scale);
            }
            case 0x3A: case 0x3D: case 0x6F:
                if (b.Length == 4) return Base1900.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                return Base1900.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
            case 0x28: return Base1.AddDays(b[0] | (b[1] << 8) | (b[2] << 16));
            case 0x29: case 0x2A: case 0x2B: {
                int tb = TimeBytes(Scale); long units = 0;
                for (int i = tb - 1; i >= 0; i--) units = (units << 8) | b[i];
                var tod = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - Scale));
                if (T == 0x29) return tod.ToString("c", CultureInfo.InvariantCulture);
                var d = Base1.AddDays(b[tb] | (b[tb + 1] << 8) | (b[tb + 2] << 16)) + tod;
                if (T == 0x2B) d = d.AddMinutes(BitConverter.ToInt16(b, tb + 3)); // offset: stored as local wall time
                return d;
            }
            case 0x24: return new Guid(b);
            case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(b);
            // Single-byte character data is always decoded as Latin1, and the collation bytes read
            // with the type are ignored; SQL Server picks the code page from the column's
            // collation.
            case 0xA7: case 0xAF: case 0x23: return Encoding.Latin1.GetString(b);
            default: return b;
        }
    }

    public void WriteValue(W w, object v) {
        int fl = FixedLen(T);
        if (v == null || v is DBNull) {
            if (Plp) w.I64(-1); else if (UShortLen) w.U16(0xFFFF); else if (LongLen) w.I32(-1); else if (fl < 0) w.B(0);
            else throw new InvalidOperationException("NULL for a fixed-length type");
            return;
        }
        byte[] b = Encode(v);
        if (Plp) { w.I64(b.Length); if (b.Length > 0) { w.I32(b.Length); w.Bytes(b); } w.I32(0); }
        else if (UShortLen) { w.U16(b.Length); w.Bytes(b); }
        else if (LongLen) { w.I32(b.Length); w.Bytes(b); }
        else { if (fl < 0) w.B(b.Length); w.Bytes(b); }
    }

    byte[] Encode(object v) {
        var ic = CultureInfo.InvariantCulture;
        switch (T) {
            case 0x26: case 0x30: case 0x34: case 0x38: case 0x7F: {
                long l = Convert.ToInt64(v is string s0 ? decimal.Parse(s0, ic) : v is double d0 ? Math.Truncate(d0) : v, ic);
                int n = T == 0x26 ? Len : FixedLen(T);
                return n switch { 1 => new[] { (byte)l }, 2 => BitConverter.GetBytes((short)l), 4 => BitConverter.GetBytes((int)l), _ => BitConverter.GetBytes(l) };
            }
            case 0x32: case 0x68: return new[] { (byte)(Convert.ToDouble(v is string s1 ? double.Parse(s1, ic) : v, ic) != 0 ? 1 : 0) };
            case 0x3B: case 0x3E: case 0x6D: {
                double d = Convert.ToDouble(v is string s2 ? double.Parse(s2, ic) : v, ic);
                return (T == 0x6D ? Len : FixedLen(T)) == 4 ? BitConverter.GetBytes((float)d) : BitConverter.GetBytes(d);
            }
            case 0x3C: case 0x7A: case 0x6E: {
                long m = (long)Math.Round(ToDec(v) * 10000m);
                if ((T == 0x6E ? Len : FixedLen(T)) == 4) return BitConverter.GetBytes((int)m);
                var b = new byte[8]; BitConverter.GetBytes((int)(m >> 32)).CopyTo(b, 0); BitConverter.GetBytes((int)m).CopyTo(b, 4); return b;
            }
            case 0x6A: case 0x6C: {
                decimal d = Math.Round(ToDec(v), Scale, MidpointRounding.AwayFromZero);
                decimal mag = decimal.Truncate(Math.Abs(d) * Pow10(Scale));
                int[] bits = decimal.GetBits(mag);
                var b = new byte[Len]; b[0] = (byte)(d < 0 ? 0 : 1);
                var m = new byte[16]; for (int i = 0; i < 3; i++) BitConverter.GetBytes(bits[i]).CopyTo(m, i * 4);
                Buffer.BlockCopy(m, 0, b, 1, Len - 1); return b;
            }
            case 0x3A: case 0x3D: case 0x6F: {
                DateTime d = ToDate(v);
                if ((T == 0x6F ? Len : FixedLen(T)) == 4) {
                    var b4 = new byte[4]; BitConverter.GetBytes((ushort)(d - Base1900).Days).CopyTo(b4, 0);
                    BitConverter.GetBytes((ushort)Math.Round(d.TimeOfDay.TotalMinutes)).CopyTo(b4, 2); return b4;
                }
                int days = (d.Date - Base1900).Days; long ticks = (long)Math.Round(d.TimeOfDay.Ticks * 3 / 100000.0);
                if (ticks >= 300L * 86400) { days++; ticks = 0; }
                var b = new byte[8]; BitConverter.GetBytes(days).CopyTo(b, 0); BitConverter.GetBytes((uint)ticks).CopyTo(b, 4); return b;
            }
            case 0x28: { int days = (ToDate(v).Date - Base1).Days; return new[] { (byte)days, (byte)(days >> 8), (byte)(days >> 16) }; }
            case 0x2A: {
                DateTime d = ToDate(v); int tb = TimeBytes(Scale); long units = d.TimeOfDay.Ticks / (long)Math.Pow(10, 7 - Scale);
                var b = new byte[tb + 3]; for (int i = 0; i < tb; i++) b[i] = (byte)(units >> (8 * i));
                int days = (d.Date - Base1).Days; b[tb] = (byte)days; b[tb + 1] = (byte)(days >> 8); b[tb + 2] = (byte)(days >> 16); return b;
            }
            case 0x24: return (v is byte[] gb ? new Guid(gb) : Guid.Parse(v.ToString())).ToByteArray();
            case 0xAD when UserType == 0x50: { // rowversion: stored as a counter, sent as 8 bytes big-endian
                if (v is byte[] rb) return rb;
                long l = Convert.ToInt64(v, ic); var b = BitConverter.GetBytes(l); Array.Reverse(b); return b;
            }
            case 0xA5: case 0xAD: case 0x22:
                return v is byte[] bb ? bb : v is string bs ? Encoding.UTF8.GetBytes(bs) : BitConverter.GetBytes(Convert.ToInt64(v, ic));
            // Single-byte character data is always encoded as Latin1, whatever collation the type
            // carries, unlike SQL Server, which encodes it in the collation's code page.
            case 0xA7: case 0xAF: case 0x23: return Encoding.Latin1.GetBytes(Text(v));
            default: return Encoding.Unicode.GetBytes(Text(v));
        }
    }

    static decimal Pow10(int n) { decimal p = 1; for (int i = 0; i < n; i++) p *= 10; return p; }
    static decimal ToDec(object v) => v is string s ? decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture)
        : v is double d ? (decimal)d : Convert.ToDecimal(v, CultureInfo.InvariantCulture);
    public static string Text(object v) => v switch {
        string s => s, double d => d.ToString("R", CultureInfo.InvariantCulture), byte[] b => Convert.ToHexString(b),
        DateTime dt => Values.DateText(dt), bool bo => bo ? "1" : "0", IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => v.ToString() };
    public static DateTime ToDate(object v) => v is DateTime d ? d : Values.ParseDate(v.ToString()) ?? throw new FormatException("Conversion failed when converting date and/or time from character string.");
}

/// <summary>Conversions between stored SQLite values and .NET values.</summary>
static class Values {
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
    public static string DateText(DateTime d) => d.ToString(DateFormat, CultureInfo.InvariantCulture);
    static readonly string[] Formats = { DateFormat, "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyyMMdd", "yyyy-MM-dd HH:mm:ss.FFFFFFF" };
    public static DateTime? ParseDate(string s) {
        s = s.Trim();
        if (DateTime.TryParseExact(s, Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return d;
        if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
        return null;
    }
    public static bool LooksLikeDate(string s) => s.Length >= 10 && s.Length <= 27 && s[4] == '-' && s[7] == '-' && ParseDate(s) != null;

    /// <summary>A .NET value (from TDS) as it is bound to SQLite.</summary>
    public static object ToStore(object v) => v switch {
        null => null, DBNull => null, bool b => b ? 1L : 0L, DateTime d => DateText(d),
        decimal m => (double)m, float f => (double)f, Guid g => g.ToString("D").ToUpperInvariant(),
        long or string or double or byte[] => v, _ => Convert.ToInt64(v, CultureInfo.InvariantCulture) };
}
}
