// A stand-in for Microsoft SQL Server, for running and testing the SDK here: speaks TDS 7.4 to
// SqlClient and runs the statements on SQLite.
//
// Usage: dotnet SqlServer.dll <port> <dataFolder>   (listens on 127.0.0.1 only)
// One SQLite file per database (<dataFolder>/<name>.sqlite); an empty Initial Catalog is the
// server level (master), where CREATE DATABASE / DROP DATABASE / sys.databases work.
// T-SQL is rewritten to SQLite (Translator.cs); nothing is canned. IDENTITY columns become
// AUTOINCREMENT keys, rowversion columns are kept by triggers from a per-database counter
// (@@DBTS), datetimes are stored as 'yyyy-MM-dd HH:mm:ss.fff' text, bits as 0/1.
// Set SQLSTANDIN_LOG=1 to log every received statement to stderr (or =path to append to a file).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlStandIn {

static class Program {
    public static string DataDir;
    static readonly string LogTarget = Environment.GetEnvironmentVariable("SQLSTANDIN_LOG");
    static readonly object LogLock = new object();
    static int spids = 50;

    static int Main(string[] args) {
        if (args.Length < 2) { Console.Error.WriteLine("usage: SqlServer <port> <dataFolder>"); return 2; }
        DataDir = Path.GetFullPath(args[1]); Directory.CreateDirectory(DataDir);
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        while (true) {
            var client = listener.AcceptTcpClient(); client.NoDelay = true;
            int spid = Interlocked.Increment(ref spids);
            new Thread(() => new Session(client, spid).Run()) { IsBackground = true }.Start();
        }
    }

    public static void Log(string s) {
        if (string.IsNullOrEmpty(LogTarget)) return;
        lock (LogLock) {
            if (LogTarget == "1") Console.Error.WriteLine(s); else File.AppendAllText(LogTarget, s + "\n");
        }
    }

    /// <summary>The database file for a name (names are case-insensitive), or null.</summary>
    public static string DbFile(string name) {
        foreach (var f in Directory.GetFiles(DataDir, "*.sqlite"))
            if (Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase)) return f;
        return null;
    }
    /// <summary>SQL Server's default collation is case-insensitive and ignores trailing spaces: text columns use CI.</summary>
    public static void Collation(SqliteConnection c) =>
        c.CreateCollation("CI", (x, y) => string.Compare(x.TrimEnd(' '), y.TrimEnd(' '), CultureInfo.InvariantCulture, CompareOptions.IgnoreCase));
    public static IEnumerable<string> DbNames() => Directory.GetFiles(DataDir, "*.sqlite").Select(Path.GetFileNameWithoutExtension).OrderBy(x => x);
}

/// <summary>One client connection: its TDS stream, its SQLite connection and session state.</summary>
class Session {
    readonly TcpClient client; readonly TdsStream io; readonly int spid;
    W w; long lastDoneStatus = -1, lastDoneEnd = -1;
    string db = "master"; SqliteConnection conn; sqlite3 h;
    int tranCount; long tranId; static long tranSeq;
    long rowCount; bool fmtOnly, noCount, inProc;
    Dictionary<string, object> vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    (string table, List<string> cols)? bulk;

    public Session(TcpClient c, int spid) { client = c; io = new TdsStream(c.GetStream()); this.spid = spid; }

    public void Run() {
        try {
            while (true) {
                var m = io.ReadMessage();
                if (m == null) break;
                var (type, status, data) = m.Value;
                w = new W(); lastDoneStatus = -1;
                if ((status & 0x08) != 0) Reset();
                try {
                    switch (type) {
                        case 0x12: PreLogin(); continue;
                        case 0x10: if (!Login(data)) { Flush(); return; } break;
                        case 0x01: { var r = new R(data); r.SkipAllHeaders(); inProc = false; vars.Clear(); Batch(r.Str((data.Length - r.P) / 2)); break; }
                        case 0x03: Rpc(data); break;
                        case 0x0E: Tm(data); break;
                        case 0x07: BulkLoad(data); break;
                        case 0x06: Done(0xFD, 0x20, 0); break;
                        default: throw new SqlError(0, "Unsupported TDS message type " + type);
                    }
                } catch (Exception e) when (!(e is IOException) && type != 0x10) {
                    Program.Log("  message error: " + e); Error(e is SqlError se ? se.Number : 50000, e.Message); Done(0xFD, 0x02, 0);
                }
                Flush();
            }
        } catch (Exception e) when (e is IOException || e is EndOfStreamException || e is SocketException || e is ObjectDisposedException) {
        } catch (Exception e) { Program.Log("session error: " + e); }
        finally { try { if (tranCount > 0) Exec("ROLLBACK"); } catch { } conn?.Dispose(); client.Close(); }
    }

    void Flush() {
        if (lastDoneStatus >= 0 && lastDoneEnd == w.Pos) { var b = w.ToArray(); b[lastDoneStatus] &= 0xFE; io.Send(0x04, b); }
        else { Done(0xFD, 0, 0); var b = w.ToArray(); b[lastDoneStatus] &= 0xFE; io.Send(0x04, b); }
    }

    // ---------- tokens ----------
    void Done(int token, int status, long count, int curCmd = 0) {
        w.B(token); lastDoneStatus = w.Pos; w.U16(status | 0x01); w.U16(curCmd); w.I64(count); lastDoneEnd = w.Pos;
    }
    void DoneStmt(long count, bool hasCount, int curCmd) => Done(inProc ? 0xFF : 0xFD, hasCount && !noCount ? 0x10 : 0, count, curCmd);

    void Error(int number, string msg, int cls = 16) {
        Program.Log("  error " + number + ": " + msg);
        w.B(0xAA); long p = w.Pos; w.U16(0); w.I32(number); w.B(1); w.B(cls); w.UsVar(msg); w.BVar("SQLSTANDIN"); w.BVar(""); w.I32(1); w.PatchLen(p);
    }
    void EnvStr(int type, string nv, string ov) { w.B(0xE3); long p = w.Pos; w.U16(0); w.B(type); w.BVar(nv); w.BVar(ov); w.PatchLen(p); }
    void EnvBin(int type, byte[] nv, byte[] ov) {
        w.B(0xE3); long p = w.Pos; w.U16(0); w.B(type); w.B(nv.Length); w.Bytes(nv); w.B(ov.Length); w.Bytes(ov); w.PatchLen(p);
    }

    // ---------- PRELOGIN / LOGIN7 ----------
    void PreLogin() {
        var b = new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF,
                             12, 0, 0x07, 0xD0, 0, 0, /*encryption: not supported*/ 2, /*instopt*/ 0, /*mars*/ 0 };
        io.Send(0x04, b); w = null;
    }

    bool Login(byte[] d) {
        int packetSize = BitConverter.ToInt32(d, 8);
        string Field(int at) { int off = BitConverter.ToUInt16(d, at), len = BitConverter.ToUInt16(d, at + 2); return Encoding.Unicode.GetString(d, off, len * 2); }
        string user = Field(40), app = Field(48), database = Field(68);
        Program.Log("login user=" + user + " app=" + app + " database=" + database);
        try { Open(string.IsNullOrEmpty(database) ? "master" : database); }
        catch (SqlError e) {
            Error(e.Number, e.Message, 11); Error(18456, "Login failed for user '" + user + "'.", 14); Done(0xFD, 0x02, 0); return false;
        }
        if (packetSize >= 512 && packetSize <= 32767) io.PacketSize = packetSize;
        w.B(0xAD); long p = w.Pos; w.U16(0); w.B(1); w.Bytes(new byte[] { 0x74, 0, 0, 4 }); w.BVar("Microsoft SQL Server"); w.Bytes(new byte[] { 12, 0, 0x07, 0xD0 }); w.PatchLen(p);
        EnvStr(1, db, "master");
        EnvBin(7, TdsType.DefColl, new byte[0]);
        EnvStr(4, io.PacketSize.ToString(), "4096");
        Done(0xFD, 0, 0);
        return true;
    }

    void Open(string name) {
        SqliteConnection c;
        if (name.Equals("master", StringComparison.OrdinalIgnoreCase)) {
            // The master database here is a private in-memory SQLite database opened for each
            // session. Tables made in master vanish when the session ends and are not seen by
            // other sessions, unlike SQL Server's persistent master.
            c = new SqliteConnection("Data Source=:memory:"); c.Open(); name = "master";
        } else {
            string f = Program.DbFile(name) ?? throw new SqlError(4060, "Cannot open database \"" + name + "\" requested by the login. The login failed.");
            name = Path.GetFileNameWithoutExtension(f);
            c = new SqliteConnection("Data Source=" + f + ";Mode=ReadWrite;Pooling=False"); c.Open();
        }
        Program.Collation(c);
        c.CreateFunction("__dt", (object v, long dateOnly) => {
            if (v == null || v is DBNull) return null;
            DateTime? d = v is string s ? Values.ParseDate(s) : new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v, CultureInfo.InvariantCulture));
            if (d == null) throw new FormatException("Conversion failed when converting date and/or time from character string.");
            return Values.DateText(dateOnly != 0 ? d.Value.Date : d.Value);
        });
        // The values here are fixed: the version is always 12.0.2000.8, and the data, log and
        // backup paths end in '/'. SQL Server reports its real build and, on Windows, paths ending
        // in a backslash.
        c.CreateFunction("SERVERPROPERTY", (string p) => p.ToLowerInvariant() switch {
            "productversion" => "12.0.2000.8", "productlevel" => "RTM", "edition" => "Express Edition (64-bit)", "engineedition" => "4",
            "machinename" or "servername" => Environment.MachineName, "instancedefaultdatapath" or "instancedefaultlogpath" => Program.DataDir + "/",
            "instancedefaultbackuppath" => Path.Combine(Program.DataDir, "Backup") + "/", "collation" => "SQL_Latin1_General_CP1_CI_AS", _ => null });
        c.CreateFunction("newid", () => Guid.NewGuid().ToString("D").ToUpperInvariant());
        // DB_NAME takes no argument here and always names the current database, while SQL Server
        // also accepts a database id.
        c.CreateFunction("DB_NAME", () => db);
        var nh = c.Handle;
        raw.sqlite3_busy_timeout(nh, 30000);
        if (name == "master") { Exec("CREATE TABLE __dbts (v bigint)", nh); Exec("INSERT INTO __dbts VALUES (2000)", nh); }
        if (tranCount > 0) { try { Exec("ROLLBACK"); } catch { } tranCount = 0; }
        conn?.Dispose(); conn = c; h = nh; db = name;
    }

    void Reset() {
        if (tranCount > 0) { try { Exec("ROLLBACK"); } catch { } tranCount = 0; }
        fmtOnly = false; noCount = false; bulk = null;
    }

    // ---------- SQLite helpers ----------
    void Exec(string sql, sqlite3 hh = null) {
        hh ??= h; var st = Prepare(sql, hh);
        try { while (Step(st, hh)) { } } finally { st.Dispose(); }
    }

    sqlite3_stmt Prepare(string sql, sqlite3 hh = null, bool bind = true) {
        hh ??= h;
        if (raw.sqlite3_prepare_v2(hh, sql, out var st, out string tail) != 0) throw Fail(hh, sql);
        if (!string.IsNullOrWhiteSpace(tail) && tail.Trim() != ";") { st.Dispose(); throw new SqlError(102, "Incorrect syntax near '" + tail.Trim() + "'."); }
        for (int i = 1, n = bind ? raw.sqlite3_bind_parameter_count(st) : 0; i <= n; i++) {
            string name = raw.sqlite3_bind_parameter_name(st, i).utf8_to_string();
            if (name == null) continue;
            if (!vars.TryGetValue(name, out var v)) { st.Dispose(); throw new SqlError(137, "Must declare the scalar variable \"" + name + "\"."); }
            Bind(st, i, v);
        }
        return st;
    }

    static void Bind(sqlite3_stmt st, int i, object v) {
        switch (v) {
            case null: raw.sqlite3_bind_null(st, i); break;
            case long l: raw.sqlite3_bind_int64(st, i, l); break;
            case double d: raw.sqlite3_bind_double(st, i, d); break;
            case string s: raw.sqlite3_bind_text(st, i, s); break;
            case byte[] b: if (b.Length == 0) raw.sqlite3_bind_zeroblob(st, i, 0); else raw.sqlite3_bind_blob(st, i, b); break;
        }
    }

    bool Step(sqlite3_stmt st, sqlite3 hh = null) {
        int rc = raw.sqlite3_step(st);
        if (rc == raw.SQLITE_ROW) return true;
        if (rc == raw.SQLITE_DONE) return false;
        throw Fail(hh ?? h, raw.sqlite3_sql(st).utf8_to_string());
    }

    static object Column(sqlite3_stmt st, int i) => raw.sqlite3_column_type(st, i) switch {
        raw.SQLITE_INTEGER => raw.sqlite3_column_int64(st, i), raw.SQLITE_FLOAT => raw.sqlite3_column_double(st, i),
        raw.SQLITE_TEXT => raw.sqlite3_column_text(st, i).utf8_to_string(), raw.SQLITE_BLOB => raw.sqlite3_column_blob(st, i).ToArray(), _ => null };

    static SqlError Fail(sqlite3 hh, string sql) {
        string m = raw.sqlite3_errmsg(hh).utf8_to_string(); Match x;
        if (sql != null) Program.Log("  sqlite: " + m + " in: " + sql);
        if ((x = Regex.Match(m, @"no such table: (?:main\.)?(.+)")).Success) return new SqlError(208, "Invalid object name '" + x.Groups[1].Value + "'.");
        if ((x = Regex.Match(m, @"no such column: (.+)")).Success) return new SqlError(207, "Invalid column name '" + x.Groups[1].Value + "'.");
        if ((x = Regex.Match(m, @"NOT NULL constraint failed: (\w+)\.(\w+)")).Success)
            return new SqlError(515, "Cannot insert the value NULL into column '" + x.Groups[2].Value + "', table '" + x.Groups[1].Value + "'; column does not allow nulls. INSERT fails.");
        if (m.Contains("UNIQUE constraint failed")) return new SqlError(2627, "Violation of UNIQUE KEY constraint. Cannot insert duplicate key (" + m + ").");
        if ((x = Regex.Match(m, @"table ""?(\w+)""? already exists")).Success) return new SqlError(2714, "There is already an object named '" + x.Groups[1].Value + "' in the database.");
        if (m.Contains("syntax error")) return new SqlError(102, "Incorrect syntax (" + m + ").");
        if (m.Contains("locked") || m.Contains("busy")) return new SqlError(1222, "Lock request time out period exceeded.");
        return new SqlError(50000, m);
    }

    object Scalar(string sql) {
        var st = Prepare(sql);
        try { return Step(st) ? Column(st, 0) : null; } finally { st.Dispose(); }
    }

    Ctx NewCtx() => new Ctx { Global = g => g switch {
        "@@TRANCOUNT" => tranCount.ToString(), "@@ROWCOUNT" => rowCount.ToString(), "@@SPID" => spid.ToString(), "@@ERROR" => "0",
        "@@VERSION" => "'Microsoft SQL Server 2014 - 12.0.2000.8 (SQL stand-in on SQLite)'", "@@SERVERNAME" => "'" + Environment.MachineName + "'",
        "@@LANGUAGE" => "'us_english'", _ => "NULL" } };

    // ---------- SQL batch ----------
    /// <summary>Runs a batch; an error stops it and goes out as an ERROR token (with DONE, outside RPC).</summary>
    bool Batch(string sql) {
        Program.Log((inProc ? "rpc: " : "batch: ") + sql);
        try {
            foreach (var n in Translator.Parse(Translator.Tokenize(sql))) Run(n);
            return true;
        } catch (Exception e) when (!(e is IOException)) {
            Error(e is SqlError se ? se.Number : 50000, e.Message);
            if (!inProc) Done(0xFD, 0x02, 0);
            return false;
        }
    }

    void Run(Node n) {
        if (n.Block != null) { foreach (var s in n.Block) Run(s); return; }
        if (n.If) {
            var c = NewCtx();
            if (Convert.ToInt64(Scalar("SELECT CASE WHEN (" + Translator.Expr(n.T, 0, n.T.Count, c) + ") THEN 1 ELSE 0 END")) == 1) { if (n.Then != null) Run(n.Then); }
            else if (n.Else != null) Run(n.Else);
            return;
        }
        Simple(n.T);
    }

    void Simple(List<Tok> t) {
        string W(int i) => i < t.Count ? t[i].U : "";
        var c = NewCtx(); string a = W(0), b = W(1);
        string X(int from = 0, int to = -1) => Translator.Expr(t, from, to < 0 ? t.Count : to, c);
        switch (a) {
            case "SELECT": if (t.Any(x => x.U == "DATABASES")) RefreshDatabases(); Query(X(), Translator.TypeHints(t)); return;
            case "INSERT" when b == "BULK": {
                int o = t.FindIndex(x => x.U == "("), d = 0; var cols = new List<string>();
                for (int i = o; i < t.Count; i++) {
                    if (t[i].U == "(") { d++; if (d == 1) cols.Add(t[i + 1].Name); } else if (t[i].U == ")") { if (--d == 0) break; }
                    else if (d == 1 && t[i].U == ",") cols.Add(t[i + 1].Name);
                }
                bulk = (Translator.Unquote(string.Join("", t.Skip(2).Take(o - 2).Select(x => x.S))), cols); DoneStmt(0, false, 0); return;
            }
            case "INSERT": case "UPDATE": Dml(X(), a == "INSERT" ? 0xC3 : 0xC5); return;
            case "DELETE": {
                int o = t.FindIndex(x => x.U == "OUTPUT");
                if (o < 0) { Dml(X(), 0xC4); return; }
                int into = t.FindIndex(o, x => x.U == "INTO"), wh = t.FindIndex(o, x => x.U == "WHERE");
                if (wh < 0) wh = t.Count;
                int from = b == "FROM" ? 2 : 1; string table = X(from, o), where = X(wh);
                var outToks = t.Skip(o + 1).Take((into < 0 ? wh : into) - o - 1).ToList();
                for (int i = 0; i + 1 < outToks.Count; i++) if (outToks[i].U == "DELETED" && outToks[i + 1].U == ".") outToks[i] = new Tok(K.Id, table.Trim());
                string sel = "SELECT " + Translator.Expr(outToks, 0, outToks.Count, c) + " FROM " + table + " " + where;
                if (into >= 0) { var st = Prepare("INSERT INTO " + X(into + 1, wh) + " " + sel); try { Step(st); } finally { st.Dispose(); } }
                else Query(sel, null);
                Dml("DELETE FROM " + table + " " + where, 0xC4); return;
            }
            case "TRUNCATE": {
                string table = X(2); Exec("DELETE FROM " + table); Exec("DELETE FROM sqlite_sequence WHERE name = '" + Translator.Unquote(table) + "'"); DoneStmt(0, false, 0); return;
            }
            case "SET":
                if (t.Count > 1 && t[1].K == K.Var) {
                    int eq = t.FindIndex(x => x.U == "=");
                    vars[t[1].S] = Scalar("SELECT " + X(eq + 1));
                } else if (b == "FMTONLY") fmtOnly = W(2) == "ON";
                else if (b == "NOCOUNT") noCount = W(2) == "ON";
                return; // other SET options are accepted and ignored
            case "DECLARE":
                for (int i = 1; i < t.Count; i++) if (t[i].K == K.Var) {
                    int e = i + 1; while (e < t.Count && t[e].U != "=" && t[e].U != ",") e++;
                    if (e < t.Count && t[e].U == "=") { int f = e + 1, d = 0; while (f < t.Count && !(d == 0 && t[f].U == ",")) { if (t[f].U == "(") d++; else if (t[f].U == ")") d--; f++; } vars[t[i].S] = Scalar("SELECT " + X(e + 1, f)); i = f; }
                    else vars[t[i].S] = null;
                }
                return;
            case "EXEC": case "EXECUTE": Proc(t); return;
            case "CREATE":
                if (b == "DATABASE") { CreateDatabase(Translator.Unquote(t[2].Name)); DoneStmt(0, false, 0); return; }
                if (b == "TABLE") { foreach (var s in Translator.CreateTable(t, c)) Exec(s); DoneStmt(0, false, 0); return; }
                if (t.Take(4).Any(x => x.U == "INDEX")) { Exec(Translator.CreateIndex(t, c)); DoneStmt(0, false, 0); return; }
                if (b == "VIEW") { int asAt = t.FindIndex(x => x.U == "AS"); Exec("CREATE VIEW \"" + Translator.Unquote(X(2, asAt)) + "\" AS " + X(asAt + 1)); DoneStmt(0, false, 0); return; }
                break;
            case "DROP":
                if (b == "DATABASE") { DropDatabase(Translator.Unquote(t[2].Name)); DoneStmt(0, false, 0); return; }
                break;
            case "ALTER":
                // ALTER DATABASE only checks that the database exists. Options such as SINGLE_USER
                // WITH ROLLBACK IMMEDIATE change nothing and end no other session, unlike SQL
                // Server.
                if (b == "DATABASE") { string name = Translator.Unquote(t[2].Name); if (Program.DbFile(name) == null) throw new SqlError(5011, "Database '" + name + "' does not exist."); DoneStmt(0, false, 0); return; }
                if (b == "TABLE" && t.Any(x => x.U == "CONSTRAINT" || x.U == "CHECK" || x.U == "NOCHECK")) { DoneStmt(0, false, 0); return; } // constraints not enforced
                if (b == "TABLE" && W(3) == "ADD") { Exec("ALTER TABLE " + X(2, 3) + " ADD COLUMN " + X(4)); DoneStmt(0, false, 0); return; }
                break;
            case "USE": { string old = db; Open(Translator.Unquote(t[1].Name)); EnvStr(1, db, old); return; }
            case "BEGIN": BeginTran(); return;
            case "COMMIT": CommitTran(); return;
            case "ROLLBACK": RollbackTran(b == "TRAN" || b == "TRANSACTION" ? (t.Count > 2 ? t[2].Name : "") : (t.Count > 1 ? t[1].Name : "")); return;
            case "SAVE": Exec("SAVEPOINT \"" + t[2].Name + "\""); return;
            case "WAITFOR": {
                var parts = t.Last().S.Trim('\'').Split(':', '.').Select(s => int.TryParse(s, out var v) ? v : 0).ToArray();
                double ms = parts.Length >= 3 ? parts[0] * 3600000.0 + parts[1] * 60000.0 + parts[2] * 1000.0 + (parts.Length > 3 ? parts[3] : 0) : 0;
                // The wait is capped at 10 seconds, and WAITFOR TIME is treated as a delay. SQL
                // Server waits the full delay or until the given time.
                Thread.Sleep((int)Math.Min(ms, 10000)); return;
            }
            case "BACKUP": case "RESTORE": Backup(t); return;
            // PRINT sends no message here, and RETURN ends only its own statement, so later
            // statements of the batch still run. SQL Server sends PRINT text as an informational
            // message, and RETURN leaves the batch.
            case "PRINT": case "RETURN": return;
            // RAISERROR always fails here with number 50000 and severity 16 and stops the batch,
            // whatever severity or arguments are given. SQL Server formats the arguments and
            // treats severities of 10 or lower as informational.
            case "RAISERROR": throw new SqlError(50000, t.Count > 2 ? t[2].S.Trim('\'') : "RAISERROR");
        }
        Exec(X()); DoneStmt(0, false, 0);
    }

    void Dml(string sql, int curCmd) {
        var st = Prepare(sql);
        try { while (Step(st)) { } } finally { st.Dispose(); }
        rowCount = raw.sqlite3_changes(h);
        DoneStmt(rowCount, true, curCmd);
    }

    /// <summary>Runs a query and sends its result set (types: declared column type, CAST/CONVERT target, or the values).</summary>
    void Query(string sql, List<string> hints) {
        var st = Prepare(sql); var rows = new List<object[]>(); int n; var cols = new List<TdsType>();
        try {
            n = raw.sqlite3_column_count(st);
            if (!fmtOnly) while (Step(st)) { var row = new object[n]; for (int i = 0; i < n; i++) row[i] = Column(st, i); rows.Add(row); }
            for (int i = 0; i < n; i++) {
                var ty = (hints != null && i < hints.Count ? Translator.FromDecl(hints[i]) : null)
                      ?? Translator.FromDecl(raw.sqlite3_column_decltype(st, i).utf8_to_string()) ?? Infer(rows, i);
                string name = raw.sqlite3_column_name(st, i).utf8_to_string() ?? "";
                ty.Name = Regex.IsMatch(name, @"^[A-Za-z_@#][\w@#$ ]*$") ? name : "";
                cols.Add(ty);
            }
        } finally { st.Dispose(); }
        rowCount = rows.Count;
        w.B(0x81); w.U16(n);
        foreach (var col in cols) { w.I32(col.UserType); w.U16(col.Flags); col.WriteInfo(w); w.BVar(col.Name); }
        foreach (var row in rows) { w.B(0xD1); for (int i = 0; i < n; i++) cols[i].WriteValue(w, row[i]); }
        DoneStmt(rows.Count, true, 0xC1);
    }

    static TdsType Infer(List<object[]> rows, int i) {
        var vals = rows.Select(r => r[i]).Where(v => v != null).ToList();
        if (vals.Count == 0) return TdsType.Of(0x26, 4);
        if (vals.All(v => v is long)) return TdsType.Of(0x26, vals.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? 4 : 8);
        if (vals.All(v => v is long || v is double)) return TdsType.Of(0x6D, 8);
        if (vals.All(v => v is byte[])) return TdsType.Of(0xA5, 0xFFFF);
        if (vals.All(v => v is string s && Values.LooksLikeDate(s))) return TdsType.Of(0x6F, 8);
        int max = vals.Max(v => TdsType.Text(v).Length);
        return TdsType.Of(0xE7, max <= 4000 ? 8000 : 0xFFFF);
    }

    /// <summary>Sends a result set built from given columns and rows (used for system procedures).</summary>
    void Rows(TdsType[] cols, IEnumerable<object[]> rows) {
        w.B(0x81); w.U16(cols.Length);
        foreach (var col in cols) { w.I32(col.UserType); w.U16(col.Flags); col.WriteInfo(w); w.BVar(col.Name); }
        int count = 0;
        foreach (var row in rows) { count++; w.B(0xD1); for (int i = 0; i < cols.Length; i++) cols[i].WriteValue(w, row[i]); }
        DoneStmt(count, true, 0xC1);
    }
    static TdsType Col(string name, string decl) { var t = Translator.FromDecl(decl); t.Name = name; return t; }

    void Proc(List<Tok> t) {
        int i = 1; var name = new StringBuilder();
        while (i < t.Count && (t[i].K == K.Id || t[i].K == K.QId || t[i].U == ".")) name.Append(t[i++].Name);
        string proc = name.ToString().Split('.').Last().ToLowerInvariant();
        object Arg(int k) { int j = i; for (int n = 0; n < k; n++) { while (j < t.Count && t[j].U != ",") j++; j++; } if (j >= t.Count) return null; var a = t[j];
            return a.K == K.Var ? vars.GetValueOrDefault(a.S) : a.K == K.Str ? a.S.Substring(1, a.S.Length - 2).Replace("''", "'") : a.K == K.Num ? long.Parse(a.S) : null; }
        switch (proc) {
            case "sp_tablecollations_100": case "sp_tablecollations_90": {
                string table = Translator.Unquote(Arg(0)?.ToString() ?? "");
                var rows = new List<object[]>();
                var st = Prepare("SELECT cid, name, type FROM pragma_table_info('" + table.Replace("'", "''") + "')");
                try { while (Step(st)) { string ty = (Column(st, 2) as string ?? "").ToLowerInvariant(); bool text = Regex.IsMatch(ty, "char|text|xml");
                    rows.Add(new object[] { (long)Column(st, 0) + 1, Column(st, 1), text ? TdsType.DefColl : null, text ? "SQL_Latin1_General_CP1_CI_AS" : null }); } }
                finally { st.Dispose(); }
                Rows(new[] { Col("colid", "int"), Col("name", "nvarchar(128)"), Col("tds_collation_100", "binary(5)"), Col("collation_name", "nvarchar(128)") }, rows);
                return;
            }
            case "xp_fixeddrives":
                // Always lists one drive, C, with the free megabytes of the data folder's volume,
                // whatever drives the machine has; SQL Server lists each fixed drive.
                Rows(new[] { Col("drive", "nvarchar(1)"), Col("MB free", "int") }, new[] { new object[] { "C", new DriveInfo(Program.DataDir).AvailableFreeSpace >> 20 } });
                return;
            case "xp_dirtree": {
                string path = Arg(0)?.ToString() ?? ""; bool files = Convert.ToInt64(Arg(2) ?? 0L) != 0;
                var rows = new List<object[]>();
                if (Directory.Exists(path)) {
                    rows.AddRange(Directory.GetDirectories(path).Select(x => new object[] { Path.GetFileName(x), 1L, 0L }));
                    if (files) rows.AddRange(Directory.GetFiles(path).Select(x => new object[] { Path.GetFileName(x), 1L, 1L }));
                }
                Rows(files ? new[] { Col("subdirectory", "nvarchar(512)"), Col("depth", "int"), Col("file", "int") } : new[] { Col("subdirectory", "nvarchar(512)"), Col("depth", "int") },
                     rows.Select(r => files ? r : r.Take(2).ToArray()));
                return;
            }
        }
        // Only the table-collation, fixed-drive and directory-tree procedures exist here, and any
        // other EXEC fails with error 2812, while SQL Server has many more system procedures.
        throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
    }

    /// <summary>BACKUP DATABASE / RESTORE HEADERONLY|FILELISTONLY|DATABASE with DISK = '...': backups are SQLite copies
    /// (VACUUM INTO) carrying a __backup table with the backup set's header.</summary>
    void Backup(List<Tok> t) {
        string Opt(string key) { int i = t.FindIndex(x => x.U == key); return i >= 0 && i + 2 < t.Count && t[i + 1].U == "=" ? t[i + 2].S.Trim('\'').Replace("''", "'") : null; }
        string file = Opt("DISK") ?? throw new SqlError(102, "Incorrect syntax: DISK = expected.");
        SqliteConnection Open(string path, string mode) { var c = new SqliteConnection("Data Source=" + path + ";Mode=" + mode + ";Pooling=False"); c.Open(); Program.Collation(c); return c; }
        void Run(SqliteConnection c, string sql) { using var cmd = c.CreateCommand(); cmd.CommandText = sql; cmd.ExecuteNonQuery(); }
        string Q(string v) => "'" + (v ?? "").Replace("'", "''") + "'";
        if (t[0].U == "BACKUP") {
            string name = Translator.Unquote(t[2].Name), f = Program.DbFile(name) ?? throw new SqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            if (File.Exists(file)) File.Delete(file);
            using (var c = Open(f, "ReadOnly")) Run(c, "VACUUM INTO " + Q(file));
            using (var c = Open(file, "ReadWrite")) Run(c, "CREATE TABLE __backup AS SELECT " + Q(Opt("NAME")) + " AS BackupName, " + Q(Opt("DESCRIPTION")) + " AS BackupDescription, " + Q(Path.GetFileNameWithoutExtension(f)) + " AS DatabaseName, " + Translator.Now + " AS BackupFinishDate");
            DoneStmt(0, false, 0); return;
        }
        if (!File.Exists(file)) throw new SqlError(3201, "Cannot open backup device '" + file + "'. Operating system error 2(The system cannot find the file specified.).");
        var row = new object[4];
        using (var c = Open(file, "ReadOnly")) using (var cmd = c.CreateCommand()) {
            cmd.CommandText = "SELECT BackupName, BackupDescription, DatabaseName, BackupFinishDate FROM __backup";
            try { using var rd = cmd.ExecuteReader(); rd.Read(); for (int i = 0; i < 4; i++) row[i] = rd.GetValue(i); }
            catch (SqliteException) { throw new SqlError(3241, "The media family on device '" + file + "' is incorrectly formed. SQL Server cannot process this media family."); }
        }
        switch (t[1].U) {
            case "HEADERONLY":
                Rows(new[] { Col("BackupName", "nvarchar(128)"), Col("BackupDescription", "nvarchar(255)"), Col("BackupType", "smallint"), Col("Position", "smallint"), Col("DatabaseName", "nvarchar(128)"), Col("BackupFinishDate", "datetime") },
                     new[] { new object[] { row[0], row[1], 1L, 1L, row[2], row[3] } });
                return;
            case "FILELISTONLY":
                Rows(new[] { Col("LogicalName", "nvarchar(128)"), Col("PhysicalName", "nvarchar(260)"), Col("Type", "nchar(1)") },
                     new[] { new object[] { row[2], file, "D" }, new object[] { row[2] + "_log", file, "L" } });
                return;
            default: {
                string name = Translator.Unquote(t[2].Name), f = Program.DbFile(name) ?? Path.Combine(Program.DataDir, name + ".sqlite");
                if (db.Equals(name, StringComparison.OrdinalIgnoreCase)) throw new SqlError(3101, "Exclusive access could not be obtained because the database is in use.");
                foreach (var x in new[] { f, f + "-wal", f + "-shm" }) if (File.Exists(x)) File.Delete(x);
                File.Copy(file, f);
                using (var c = Open(f, "ReadWrite")) { Run(c, "DROP TABLE __backup"); Run(c, "PRAGMA journal_mode=WAL"); }
                DoneStmt(0, false, 0); return;
            }
        }
    }

    void RefreshDatabases() {
        Exec("CREATE TEMP TABLE IF NOT EXISTS __databases (name TEXT COLLATE CI, database_id INTEGER)"); Exec("DELETE FROM temp.__databases");
        var names = new[] { "master", "tempdb", "model", "msdb" }.Concat(Program.DbNames()).ToList();
        // database_id here is the position in a name-sorted list after the four system databases.
        // A user database's id shifts when a database with an earlier name is created or dropped,
        // while SQL Server keeps ids fixed.
        for (int i = 0; i < names.Count; i++) Exec("INSERT INTO temp.__databases VALUES ('" + names[i].Replace("'", "''") + "', " + (i + 1) + ")");
    }

    void CreateDatabase(string name) {
        if (Program.DbFile(name) != null || new[] { "master", "tempdb", "model", "msdb" }.Contains(name.ToLowerInvariant()))
            throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
        if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) throw new SqlError(102, "Incorrect database name '" + name + "'.");
        using var c = new SqliteConnection("Data Source=" + Path.Combine(Program.DataDir, name + ".sqlite") + ";Mode=ReadWriteCreate;Pooling=False");
        c.Open();
        using var cmd = c.CreateCommand();
        cmd.CommandText = "PRAGMA journal_mode=WAL; CREATE TABLE __dbts (v bigint); INSERT INTO __dbts VALUES (2000);";
        cmd.ExecuteNonQuery();
    }

    void DropDatabase(string name) {
        string f = Program.DbFile(name) ?? throw new SqlError(3701, "Cannot drop the database '" + name + "', because it does not exist or you do not have permission.");
        // Only the calling session's own use blocks the drop, and other sessions using the
        // database are not checked. SQL Server refuses with 3702 while any connection uses it.
        if (db.Equals(name, StringComparison.OrdinalIgnoreCase)) throw new SqlError(3702, "Cannot drop database \"" + name + "\" because it is currently in use.");
        foreach (var x in new[] { f, f + "-wal", f + "-shm" }) if (File.Exists(x)) File.Delete(x);
    }

    // ---------- transactions ----------
    void BeginTran() {
        if (tranCount++ > 0) return;
        // BEGIN IMMEDIATE takes SQLite's write lock on the whole database file. Another session's
        // write then waits up to the 30-second busy timeout and fails with error 1222, where SQL
        // Server locks rows or pages.
        Exec("BEGIN IMMEDIATE"); tranId = Interlocked.Increment(ref tranSeq);
        EnvBin(8, BitConverter.GetBytes(tranId), new byte[0]);
    }
    void CommitTran() {
        if (tranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (--tranCount > 0) return;
        Exec("COMMIT"); EnvBin(9, new byte[0], BitConverter.GetBytes(tranId));
    }
    void RollbackTran(string savepoint) {
        if (tranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (!string.IsNullOrEmpty(savepoint)) {
            // A savepoint name that cannot be rolled back to falls through to a full rollback,
            // whereas SQL Server raises an error for a name it does not know.
            try { Exec("ROLLBACK TO \"" + savepoint + "\""); return; } catch (SqlError) { }
        }
        tranCount = 0; if (raw.sqlite3_get_autocommit(h) == 0) Exec("ROLLBACK");
        EnvBin(10, new byte[0], BitConverter.GetBytes(tranId));
    }

    void Tm(byte[] data) {
        var r = new R(data); r.SkipAllHeaders(); int type = r.U16();
        try {
            switch (type) {
                case 5: BeginTran(); break;
                case 7: CommitTran(); break;
                case 8: { int n = r.B(); RollbackTran(Encoding.Unicode.GetString(r.Bytes(n))); break; }
                case 9: { int n = r.B(); Exec("SAVEPOINT \"" + Encoding.Unicode.GetString(r.Bytes(n)) + "\""); break; }
                default: throw new SqlError(0, "Unsupported transaction request " + type);
            }
            Program.Log("tm: " + type);
            Done(0xFD, 0, 0);
        } catch (SqlError e) { Error(e.Number, e.Message); Done(0xFD, 0x02, 0); }
    }

    // ---------- RPC ----------
    void Rpc(byte[] data) {
        var r = new R(data); r.SkipAllHeaders();
        while (r.More) {
            int nl = r.U16(); string proc = nl == 0xFFFF ? "#" + r.U16() : r.Str(nl);
            r.U16(); // option flags
            var ps = new List<(string name, byte status, TdsType type, object value)>();
            while (r.More && r.D[r.P] != 0xFF && r.D[r.P] != 0x80) {
                string name = r.BVar(); byte status = r.B(); var ty = TdsType.Read(r); ps.Add((name, status, ty, ty.ReadValue(r)));
            }
            if (r.More) r.B(); // batch separator
            inProc = true; vars.Clear();
            // Of RPC requests, only sp_executesql, called by name or by id 10, is run here, while
            // SQL Server runs any stored procedure called this way.
            if (proc != "#10" && !proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) {
                Error(2812, "Could not find stored procedure '" + proc + "'."); Done(0xFE, 0x02, 0); continue;
            }
            foreach (var p in ps.Skip(2)) vars[p.name] = Values.ToStore(p.value);
            if (!Batch((string)ps[0].value)) { Done(0xFE, 0x02, 0); continue; }
            w.B(0x79); w.I32(0);
                for (int i = 2; i < ps.Count; i++) {
                    if ((ps[i].status & 1) == 0) continue;
                    var ty = ps[i].type; w.B(0xAC); w.U16(i); w.BVar(ps[i].name); w.B(1); w.I32(ty.UserType); w.U16(0); ty.WriteInfo(w);
                    ty.WriteValue(w, vars.GetValueOrDefault(ps[i].name));
            }
            Done(0xFE, 0, 0);
        }
        inProc = false;
    }

    // ---------- bulk copy ----------
    void BulkLoad(byte[] data) {
        var r = new R(data); int count = 0; bool sp = false;
        try {
            if (bulk == null) throw new SqlError(4804, "BULK LOAD received without a preceding insert bulk statement.");
            var (table, names) = bulk.Value; bulk = null;
            var cols = new List<TdsType>();
            while (r.More) {
                byte tok = r.B();
                if (tok == 0x81) {
                    int n = r.U16();
                    for (int i = 0; i < n; i++) {
                        int ut = r.I32(), fl = r.U16(); var ty = TdsType.Read(r);
                        if (ty.T == 0x63 || ty.T == 0x23 || ty.T == 0x22) { int parts = r.B(); for (int k = 0; k < parts; k++) r.Str(r.U16()); }
                        ty.Name = r.BVar(); cols.Add(ty);
                    }
                    Exec("SAVEPOINT __bulk"); sp = true;
                } else if (tok == 0xD1 || tok == 0xD2) {
                    var vals = new object[cols.Count]; byte[] nulls = tok == 0xD2 ? r.Bytes((cols.Count + 7) / 8) : null;
                    for (int i = 0; i < cols.Count; i++) vals[i] = nulls != null && (nulls[i / 8] & (1 << (i % 8))) != 0 ? null : Values.ToStore(cols[i].ReadValue(r, true));
                    var st = Prepare(bind: false, sql: "INSERT INTO \"" + table + "\" (" + string.Join(", ", cols.Select(c => "\"" + c.Name + "\"")) + ") VALUES (" + string.Join(", ", cols.Select((c, i) => "?" + (i + 1))) + ")");
                    try { for (int i = 0; i < vals.Length; i++) Bind(st, i + 1, vals[i]); Step(st); } finally { st.Dispose(); }
                    count++;
                } else break; // DONE
            }
            if (sp) Exec("RELEASE __bulk");
            Program.Log("bulk load: " + count + " rows into " + table);
            Done(0xFD, 0x10, count);
        } catch (Exception e) when (!(e is IOException)) {
            if (sp) { try { Exec("ROLLBACK TO __bulk"); Exec("RELEASE __bulk"); } catch { } }
            Error(e is SqlError se ? se.Number : 4866, e.Message); Done(0xFD, 0x02, 0);
        }
    }
}
}
