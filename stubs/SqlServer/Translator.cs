// T-SQL to SQLite: a tokenizer, a statement splitter (T-SQL needs no ';'), IF/BEGIN..END blocks,
// expression rewrites, CREATE TABLE translation, and the mapping from declared types to TDS types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlStandIn {

enum K { Str, Id, QId, Var, Num, Op }

class Tok {
    public K K; public string S;
    public Tok(K k, string s) { K = k; S = s; }
    public string U => K == K.Id ? S.ToUpperInvariant() : K == K.Op ? S : "";
    public string Name => K == K.QId ? S.Substring(1, S.Length - 2).Replace("]]", "]") : S; // identifier text
    public override string ToString() => S;
}

/// <summary>A statement: simple (T), IF (T = condition, Then, Else) or a BEGIN..END block.</summary>
class Node { public List<Tok> T; public Node Then, Else; public List<Node> Block; public bool If; }

/// <summary>Per-statement context for rewrites.</summary>
class Ctx {
    public Func<string, string> Global = _ => "NULL"; // @@TRANCOUNT etc. as SQL literals
}

static class Translator {
    public static List<Tok> Tokenize(string sql) {
        var t = new List<Tok>(); int i = 0, n = sql.Length;
        while (i < n) {
            char c = sql[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && sql[i + 1] == '-') { while (i < n && sql[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && sql[i + 1] == '*') { int e = sql.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
            int st = i;
            if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'') { i++; st = i; c = '\''; }
            if (c == '\'' || c == '[' || c == '"') {
                char close = c == '[' ? ']' : c; i++;
                while (i < n) { if (sql[i] == close) { if (i + 1 < n && sql[i + 1] == close) i += 2; else { i++; break; } } else i++; }
                t.Add(new Tok(c == '\'' ? K.Str : K.QId, sql.Substring(st, i - st))); continue;
            }
            if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X')) {
                i += 2; while (i < n && Uri.IsHexDigit(sql[i])) i++;
                string hex = sql.Substring(st + 2, i - st - 2); t.Add(new Tok(K.Num, "X'" + (hex.Length % 2 == 1 ? "0" : "") + hex + "'")); continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1]))) {
                while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                if (i < n && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < n && (char.IsDigit(sql[i + 1]) || sql[i + 1] == '-' || sql[i + 1] == '+')) { i += 2; while (i < n && char.IsDigit(sql[i])) i++; }
                t.Add(new Tok(K.Num, sql.Substring(st, i - st))); continue;
            }
            if (c == '@' || char.IsLetter(c) || c == '_' || c == '#') {
                i++; while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                t.Add(new Tok(c == '@' ? K.Var : K.Id, sql.Substring(st, i - st))); continue;
            }
            string two = i + 1 < n ? sql.Substring(i, 2) : "";
            if (two == "<>" || two == "<=" || two == ">=" || two == "!=" || two == "||" || two == "!<" || two == "!>") { t.Add(new Tok(K.Op, two)); i += 2; continue; }
            t.Add(new Tok(K.Op, c.ToString())); i++;
        }
        return t;
    }

    // ---------- statement splitting ----------
    static readonly HashSet<string> Starts = new HashSet<string> { "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "IF", "ELSE", "BEGIN", "END",
        "EXEC", "EXECUTE", "CREATE", "DROP", "ALTER", "DECLARE", "WAITFOR", "USE", "PRINT", "RETURN", "TRUNCATE", "COMMIT", "ROLLBACK", "SAVE", "GO", "WHILE", "RAISERROR", "BACKUP", "RESTORE" };

    public static List<Node> Parse(List<Tok> t) {
        int p = 0; var list = new List<Node>();
        while (p < t.Count) { var s = ParseStmt(t, ref p); if (s != null) list.Add(s); }
        return list;
    }

    static string W(List<Tok> t, int i) => i >= 0 && i < t.Count ? t[i].U : "";

    static Node ParseStmt(List<Tok> t, ref int p) {
        string w = W(t, p);
        if (w == ";" || w == "GO") { p++; return null; }
        if (w == "IF") {
            p++; var n = new Node { If = true, T = Collect(t, ref p, true) };
            while (W(t, p) == ";") p++;
            n.Then = ParseStmt(t, ref p);
            while (W(t, p) == ";") p++;
            if (W(t, p) == "ELSE") { p++; n.Else = ParseStmt(t, ref p); }
            return n;
        }
        if (w == "BEGIN" && !new[] { "TRAN", "TRANSACTION", "DISTRIBUTED" }.Contains(W(t, p + 1))) {
            p++; var n = new Node { Block = new List<Node>() };
            while (p < t.Count && W(t, p) != "END") { var s = ParseStmt(t, ref p); if (s != null) n.Block.Add(s); }
            p++; return n;
        }
        if (w == "END" || w == "ELSE") { p++; return null; } // stray
        return new Node { T = Collect(t, ref p, false) };
    }

    /// <summary>Collects tokens up to the end of one simple statement (or an IF condition).</summary>
    static List<Tok> Collect(List<Tok> t, ref int p, bool cond) {
        int start = p, depth = 0, cases = 0; bool seenSet = false, seenValues = false;
        string first = cond ? "IF" : W(t, p);
        var r = new List<Tok>();
        for (; p < t.Count; p++) {
            var k = t[p]; string u = k.U;
            if (u == "(") depth++;
            else if (u == ")") depth--;
            if (depth == 0 && (p > start || cond)) {
                if (u == ";") { p++; break; }
                if (u == "CASE") cases++;
                else if (u == "END" && cases > 0) { cases--; r.Add(k); continue; }
                if (Starts.Contains(u) && IsBoundary(t, p, u, first, cases, seenSet, seenValues)) break;
                if (u == "SET") seenSet = true;
                if (u == "VALUES" || u == "SELECT") seenValues = true;
            }
            r.Add(k);
        }
        return r;
    }

    static bool IsBoundary(List<Tok> t, int p, string u, string first, int cases, bool seenSet, bool seenValues) {
        string prev = W(t, p - 1), next = W(t, p + 1);
        switch (u) {
            case "SELECT": return !(prev == "UNION" || prev == "ALL" || prev == "EXCEPT" || prev == "INTERSECT" || prev == "(" ||
                                    (first == "INSERT" && !seenValues) || (first == "CREATE" && prev == "AS"));
            case "SET": return !(prev == "ON" || ((first == "UPDATE" || first == "ALTER") && !seenSet));
            case "UPDATE": case "DELETE": return prev != "ON" && prev != "FOR";
            case "ROLLBACK": return prev != "WITH";
            case "END": case "ELSE": return cases == 0;
            case "DROP": case "ALTER": return !(first == "ALTER" && (next == "COLUMN" || next == "CONSTRAINT"));
            default: return true;
        }
    }

    // ---------- expression rewriting ----------
    public const string Now = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";
    const string UserTables = "SELECT name AS name, rowid AS object_id, 'U' AS type, 'USER_TABLE' AS type_desc, 1 AS schema_id FROM sqlite_master " +
        "WHERE type = 'table' AND name NOT LIKE 'sqlite\\_%' ESCAPE '\\' AND name NOT LIKE '\\_\\_%' ESCAPE '\\'";
    static readonly HashSet<string> Hints = new HashSet<string> { "NOLOCK", "READUNCOMMITTED", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "NOWAIT", "READPAST",
        "TABLOCK", "TABLOCKX", "XLOCK", "PAGLOCK", "READCOMMITTED", "REPEATABLEREAD", "SERIALIZABLE", "INDEX", "FORCESEEK" };

    /// <summary>The last part of a (possibly quoted, schema-qualified) name: "[dbo].[T]" gives T.</summary>
    public static string Unquote(string name) {
        var m = Regex.Match(name.Trim().Trim('\'').Trim(), @"(?:\[([^\]]+)\]|""([^""]+)""|([^.\[\]""\s]+))\s*$");
        return m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
    }

    static int Match(List<Tok> t, int open, int end) {
        int d = 0;
        for (int i = open; i < end; i++) { if (t[i].U == "(") d++; else if (t[i].U == ")" && --d == 0) return i; }
        return end;
    }

    /// <summary>Rewrites tokens [from, to) of T-SQL into SQLite SQL text.</summary>
    public static string Expr(List<Tok> t, int from, int to, Ctx c) {
        var sb = new StringBuilder(); var tops = new Dictionary<int, string>(); int depth = 0;
        for (int i = from; i < to; i++) {
            var k = t[i]; string u = k.U;
            string nx = i + 1 < to ? t[i + 1].U : "";
            if ((u == "DBO" || k.K == K.QId && k.Name.Equals("dbo", StringComparison.OrdinalIgnoreCase)) && nx == ".") { i++; continue; }
            if ((u == "SYS" || u == "INFORMATION_SCHEMA") && nx == "." && i + 2 < to) {
                string obj = t[i + 2].Name.ToUpperInvariant(); i += 2;
                if (obj == "TABLES" && u == "SYS") sb.Append("(" + UserTables + ")");
                else if (obj == "TABLES") sb.Append("(SELECT name AS TABLE_NAME, 'dbo' AS TABLE_SCHEMA, 'BASE TABLE' AS TABLE_TYPE FROM (" + UserTables + "))");
                else if (obj == "OBJECTS") sb.Append("(SELECT name AS name, rowid AS object_id, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' WHEN 'index' THEN 'IX' ELSE 'TR' END AS type FROM sqlite_master WHERE name NOT LIKE 'sqlite\\_%' ESCAPE '\\')");
                else if (obj == "DATABASES") { sb.Append("(SELECT name, database_id FROM temp.__databases)"); }
                else if (obj == "FN_MY_PERMISSIONS") { i = Match(t, i + 1, to); sb.Append("(SELECT 'server' AS entity_name, '' AS subentity_name, 'CREATE ANY DATABASE' AS permission_name)"); }
                else throw new SqlError(208, "Invalid object name '" + u.ToLowerInvariant() + "." + t[i].Name + "'.");
                sb.Append(' '); continue;
            }
            if (u == "WITH" && nx == "(" && i + 2 < to && Hints.Contains(t[i + 2].U)) { i = Match(t, i + 1, to); continue; }
            if (u == "(" ) { depth++; sb.Append("( "); continue; }
            if (u == ")") { if (tops.Remove(depth, out var lim)) sb.Append(" LIMIT " + lim + " "); depth--; sb.Append(") "); continue; }
            if (u == "TOP" && (W(t, i - 1) == "SELECT" || W(t, i - 1) == "DISTINCT")) {
                if (nx == "(") { int m = Match(t, i + 1, to); tops[depth] = Expr(t, i + 2, m, c); i = m; } else { tops[depth] = t[i + 1].S; i++; }
                // PERCENT is skipped, so TOP (10) PERCENT becomes LIMIT 10, that is ten rows,
                // unlike SQL Server, which returns ten percent of the rows.
                if (W(t, i + 1) == "PERCENT") i++;
                continue;
            }
            if (k.K == K.Id && nx == "(") {
                switch (u) {
                    case "GETDATE": case "SYSDATETIME": case "GETUTCDATE": case "SYSUTCDATETIME":
                        sb.Append(u.Contains("UTC") ? Now.Replace(",'localtime'", "") : Now).Append(' '); i = Match(t, i + 1, to); continue;
                    case "SCOPE_IDENTITY": sb.Append("last_insert_rowid() "); i = Match(t, i + 1, to); continue;
                    case "ISNULL": sb.Append("IFNULL"); continue;
                    // DATALENGTH becomes LENGTH, which counts the characters of a text value,
                    // unlike SQL Server's DATALENGTH, which counts bytes, two per character for
                    // nvarchar.
                    case "LEN": case "DATALENGTH": sb.Append("LENGTH"); continue;
                    case "SUBSTRING": sb.Append("SUBSTR"); continue;
                    case "IDENT_CURRENT": case "OBJECT_ID": {
                        int m = Match(t, i + 1, to); string name = Unquote(t[i + 2].S);
                        sb.Append(u == "OBJECT_ID" ? "(SELECT rowid FROM sqlite_master WHERE name = '" + name.Replace("'", "''") + "' COLLATE NOCASE) "
                            : "(SELECT IFNULL((SELECT seq FROM sqlite_sequence WHERE name = '" + name.Replace("'", "''") + "' COLLATE NOCASE), 1)) ");
                        i = m; continue;
                    }
                    case "CONVERT": case "TRY_CONVERT": {
                        int m = Match(t, i + 1, to), comma = i + 2, d = 0;
                        for (; comma < m; comma++) { if (t[comma].U == "(") d++; else if (t[comma].U == ")") d--; else if (d == 0 && t[comma].U == ",") break; }
                        int e = comma + 1; d = 0;
                        // Only the type and the expression are used, and a third style argument is
                        // ignored, unlike SQL Server, where the style controls how dates and
                        // numbers are formatted or parsed.
                        for (; e < m; e++) { if (t[e].U == "(") d++; else if (t[e].U == ")") d--; else if (d == 0 && t[e].U == ",") break; }
                        sb.Append(Cast(Expr(t, comma + 1, e, c), TypeText(t, i + 2, comma))); i = m; continue;
                    }
                    // TRY_CAST and TRY_CONVERT produce the same SQLite CAST as CAST and CONVERT,
                    // so text that does not convert gives SQLite's result, such as 0 for an
                    // INTEGER cast, where SQL Server's TRY_ forms give NULL.
                    case "CAST": case "TRY_CAST": {
                        int m = Match(t, i + 1, to), a = -1, d = 0;
                        for (int j = i + 2; j < m; j++) { if (t[j].U == "(") d++; else if (t[j].U == ")") d--; else if (d == 0 && t[j].U == "AS") a = j; }
                        sb.Append(Cast(Expr(t, i + 2, a, c), TypeText(t, a + 1, m))); i = m; continue;
                    }
                }
            }
            if (u == "CURRENT_TIMESTAMP") { sb.Append(Now).Append(' '); continue; }
            if (k.K == K.Var && k.S.StartsWith("@@")) {
                string g = k.S.ToUpperInvariant();
                sb.Append(g == "@@DBTS" ? "(SELECT v FROM __dbts)" : g == "@@IDENTITY" ? "last_insert_rowid()" : c.Global(g)).Append(' ');
                continue;
            }
            sb.Append(k.S).Append(' ');
        }
        if (tops.TryGetValue(0, out var l0)) sb.Append(" LIMIT " + l0);
        return sb.ToString();
    }

    static string TypeText(List<Tok> t, int from, int to) =>
        string.Join("", Enumerable.Range(from, Math.Max(0, to - from)).Select(j => t[j].K == K.QId ? t[j].Name : t[j].S)).ToLowerInvariant();

    static string Cast(string e, string type) {
        string b = Regex.Replace(type, @"\(.*", "");
        switch (b) {
            case "int": case "bigint": case "smallint": case "tinyint": return "CAST(" + e + " AS INTEGER) ";
            case "bit": return "(CAST(" + e + " AS REAL) <> 0) ";
            // money, smallmoney, decimal and numeric become REAL, a binary floating-point value,
            // unlike SQL Server, where they are exact fixed-point values.
            case "float": case "real": case "money": case "smallmoney": case "decimal": case "numeric": return "CAST(" + e + " AS REAL) ";
            case "datetime": case "smalldatetime": case "datetime2": return "__dt(" + e + ", 0) ";
            case "date": return "__dt(" + e + ", 1) ";
            case "varbinary": case "binary": case "image": return "CAST(" + e + " AS BLOB) ";
            default: return "CAST(" + e + " AS TEXT) ";
        }
    }

    /// <summary>Declared T-SQL types of top-level CAST/CONVERT/COUNT items of the first SELECT (null where unknown).</summary>
    public static List<string> TypeHints(List<Tok> t) {
        var hints = new List<string>(); int i = 0;
        while (i < t.Count && t[i].U != "SELECT") i++;
        i++;
        if (W(t, i) == "DISTINCT" || W(t, i) == "ALL") i++;
        if (W(t, i) == "TOP") { i += W(t, i + 1) == "(" ? 1 : 2; if (W(t, i) == "(") i = Match(t, i, t.Count) + 1; }
        int itemStart = i, d = 0;
        for (; i <= t.Count; i++) {
            string u = W(t, i);
            if (u == "(") d++; else if (u == ")") d--;
            if (i == t.Count || d < 0 || (d == 0 && (u == "," || u == "FROM" || u == "UNION" || u == "WHERE" || u == "ORDER" || u == "GROUP" || u == "INTO" || u == ";"))) {
                string h = null; string f = W(t, itemStart);
                if (i - itemStart == 1 && t[itemStart].U == "*" || (i - itemStart >= 3 && t[i - 1].U == "*" && t[i - 2].U == ".")) break; // star: stop
                if (t[itemStart].S.Equals("@@DBTS", StringComparison.OrdinalIgnoreCase) && i - itemStart <= 3) h = "rowversion";
                if ((f == "CAST" || f == "CONVERT" || f == "COUNT" || f == "TRY_CAST" || f == "TRY_CONVERT") && W(t, itemStart + 1) == "(") {
                    int m = Match(t, itemStart + 1, i);
                    bool aliasOnly = m + 1 >= i || (W(t, m + 1) == "AS" && m + 3 >= i) || m + 2 >= i;
                    if (aliasOnly) {
                        if (f == "COUNT") h = "int";
                        else if (f.EndsWith("CONVERT")) { int e = itemStart + 2; while (e < m && t[e].U != ",") e++; h = TypeText(t, itemStart + 2, e); }
                        else { int a = m; int dd = 0; for (int j = itemStart + 2; j < m; j++) { if (t[j].U == "(") dd++; else if (t[j].U == ")") dd--; else if (dd == 0 && t[j].U == "AS") a = j; } h = TypeText(t, a + 1, m); }
                    }
                }
                hints.Add(h);
                if (u != ",") break;
                itemStart = i + 1;
            }
        }
        return hints;
    }

    // ---------- DDL ----------
    static readonly HashSet<string> ColAttr = new HashSet<string> { "NOT", "NULL", "CONSTRAINT", "PRIMARY", "UNIQUE", "CHECK", "REFERENCES", "COLLATE", "IDENTITY",
        "DEFAULT", "CLUSTERED", "NONCLUSTERED", "ROWGUIDCOL", "SPARSE", "FOREIGN" };
    static bool IsText(string type) => Regex.IsMatch(type, @"^(n?varchar|n?char|n?text|sysname|xml)");

    /// <summary>Translates CREATE TABLE; returns the SQLite statements (table, seed, rowversion triggers).</summary>
    public static List<string> CreateTable(List<Tok> t, Ctx c) {
        int i = 2; var nameToks = new List<Tok>();
        while (i < t.Count && t[i].U != "(") nameToks.Add(t[i++]);
        string table = Unquote(string.Join("", nameToks.Select(x => x.S)));
        int close = Match(t, i, t.Count);
        var items = new List<(int s, int e)>(); int st = i + 1, d = 0;
        for (int j = i + 1; j < close; j++) {
            if (t[j].U == "(") d++; else if (t[j].U == ")") d--;
            else if (d == 0 && t[j].U == ",") { items.Add((st, j)); st = j + 1; }
        }
        items.Add((st, close));
        var cols = new List<string>(); string identity = null, rowversion = null; long seed = 1;
        foreach (var (s, e) in items) {
            string f = W(t, s);
            if (f == "CONSTRAINT" || f == "PRIMARY" || f == "UNIQUE" || f == "FOREIGN" || f == "CHECK" || f == "INDEX") {
                int k = f == "CONSTRAINT" ? s + 2 : s;
                string kind = W(t, k);
                if (kind != "PRIMARY" && kind != "UNIQUE") continue; // FOREIGN KEY / CHECK are not enforced here
                int o = k; while (o < e && t[o].U != "(") o++;
                int m = Match(t, o, e);
                var keyCols = Enumerable.Range(o + 1, m - o - 1).Select(j => t[j]).Where(x => x.U != "ASC" && x.U != "DESC" && x.U != ",").Select(x => "\"" + x.Name + "\"").ToList();
                if (kind == "PRIMARY" && identity != null && keyCols.Count == 1 && keyCols[0].Trim('"').Equals(identity, StringComparison.OrdinalIgnoreCase)) continue;
                cols.Add((kind == "PRIMARY" ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", keyCols) + ")");
                continue;
            }
            string col = t[s].Name; int p = s + 1; var typeToks = new List<Tok>();
            while (p < e && !ColAttr.Contains(t[p].U)) typeToks.Add(t[p++]);
            string type = string.Join("", typeToks.Select(x => x.K == K.QId ? x.Name : x.S)).ToLowerInvariant().Replace("(max)", "(-1)");
            var attrs = new List<string>(); bool isIdentity = false, notNull = false;
            while (p < e) {
                string u = t[p].U;
                // Only the seed of IDENTITY(seed, increment) is read, and AUTOINCREMENT steps by
                // one, unlike SQL Server, which adds the declared increment.
                if (u == "IDENTITY") { isIdentity = true; p++; if (W(t, p) == "(") { int m = Match(t, p, e); seed = long.Parse(t[p + 1].S); p = m + 1; } }
                else if (u == "NOT" && W(t, p + 1) == "NULL") { notNull = true; p += 2; }
                else if (u == "CONSTRAINT") p += 2;
                else if (u == "DEFAULT") {
                    int q = ++p, dd = 0;
                    while (q < e && (dd > 0 || !ColAttr.Contains(t[q].U) || t[q].U == "NULL" && q == p)) { if (t[q].U == "(") dd++; else if (t[q].U == ")") dd--; q++; }
                    attrs.Add("DEFAULT (" + Expr(t, p, q, c) + ")"); p = q;
                }
                else if (u == "PRIMARY") { p += 2; if (!isIdentity) attrs.Add("PRIMARY KEY"); }
                else if (u == "UNIQUE") { p++; attrs.Add("UNIQUE"); }
                else if (u == "CHECK" || u == "REFERENCES" || u == "FOREIGN") { p++; while (p < e && !ColAttr.Contains(t[p].U)) { if (t[p].U == "(") p = Match(t, p, e); p++; } }
                else if (u == "COLLATE") p += 2;
                else p++; // NULL, CLUSTERED, ROWGUIDCOL, ...
            }
            if (isIdentity) { identity = col; cols.Add("\"" + col + "\" INTEGER PRIMARY KEY AUTOINCREMENT"); continue; }
            if (type == "rowversion" || type == "timestamp") { rowversion = col; attrs.Add("DEFAULT 0"); }
            if (IsText(type)) attrs.Add("COLLATE CI");
            cols.Add("\"" + col + "\" " + type + (notNull ? " NOT NULL" : "") + (attrs.Count > 0 ? " " + string.Join(" ", attrs) : ""));
        }
        var r = new List<string> { "CREATE TABLE \"" + table + "\" (" + string.Join(", ", cols) + ")" };
        if (identity != null && seed != 1) r.Add("INSERT INTO sqlite_sequence (name, seq) VALUES ('" + table + "', " + (seed - 1) + ")");
        if (rowversion != null) {
            string set = "UPDATE __dbts SET v = v + 1; UPDATE \"" + table + "\" SET \"" + rowversion + "\" = (SELECT v FROM __dbts) WHERE rowid = NEW.rowid; END";
            r.Add("CREATE TRIGGER \"__rvi_" + table + "\" AFTER INSERT ON \"" + table + "\" BEGIN " + set);
            r.Add("CREATE TRIGGER \"__rvu_" + table + "\" AFTER UPDATE ON \"" + table + "\" WHEN NEW.\"" + rowversion + "\" IS OLD.\"" + rowversion + "\" BEGIN " + set);
        }
        return r;
    }

    /// <summary>CREATE [UNIQUE] [NON]CLUSTERED INDEX name ON table (cols) [...]: index names are per table in T-SQL.</summary>
    public static string CreateIndex(List<Tok> t, Ctx c) {
        int on = t.FindIndex(x => x.U == "ON"), idx = t.FindIndex(x => x.U == "INDEX");
        bool unique = t.Take(idx).Any(x => x.U == "UNIQUE");
        int o = on + 1; while (o < t.Count && t[o].U != "(") o++;
        string table = Unquote(string.Join("", t.Skip(on + 1).Take(o - on - 1).Select(x => x.S)));
        int m = Match(t, o, t.Count);
        return "CREATE " + (unique ? "UNIQUE " : "") + "INDEX \"" + table + "_" + t[idx + 1].Name + "\" ON \"" + table + "\" " + Expr(t, o, m + 1, c);
    }

    // ---------- declared type -> TDS type ----------
    public static TdsType FromDecl(string decl) {
        if (string.IsNullOrEmpty(decl)) return null;
        if (decl == "INTEGER") { var id = TdsType.Of(0x26, 4); id.Flags = 0x11; return id; } // identity column
        var m = Regex.Match(decl.ToLowerInvariant().Trim(), @"^([a-z0-9_ ]+?)\s*(?:\(\s*(-?\d+|max)\s*(?:,\s*(\d+))?\s*\))?$");
        if (!m.Success) return null;
        string b = m.Groups[1].Value; int n = m.Groups[2].Success ? (m.Groups[2].Value == "max" ? -1 : int.Parse(m.Groups[2].Value)) : 0;
        switch (b) {
            case "int": case "integer": return TdsType.Of(0x26, 4);
            case "bigint": return TdsType.Of(0x26, 8);
            case "smallint": return TdsType.Of(0x26, 2);
            case "tinyint": return TdsType.Of(0x26, 1);
            case "bit": return TdsType.Of(0x68, 1);
            case "float": case "double": return TdsType.Of(0x6D, n > 0 && n <= 24 ? 4 : 8);
            case "real": return TdsType.Of(0x6D, 4);
            case "money": return TdsType.Of(0x6E, 8);
            case "smallmoney": return TdsType.Of(0x6E, 4);
            case "decimal": case "numeric": return TdsType.Of(0x6C, 17, (byte)(n > 0 ? n : 18), (byte)(m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0));
            case "datetime": case "datetime2": case "smalldatetime": case "datetimeoffset": return TdsType.Of(0x6F, 8);
            case "date": return TdsType.Of(0x28);
            case "uniqueidentifier": return TdsType.Of(0x24, 16);
            case "rowversion": case "timestamp": { var r = TdsType.Of(0xAD, 8); r.UserType = 0x50; r.Flags = 0; return r; }
            case "binary": case "varbinary": return TdsType.Of(0xA5, n <= 0 || n > 8000 ? 0xFFFF : n);
            case "image": case "blob": return TdsType.Of(0xA5, 0xFFFF);
            case "nvarchar": case "varchar": case "nchar": case "char": case "sysname": case "text_": return TdsType.Of(0xE7, n <= 0 || n > 4000 ? 0xFFFF : n * 2);
            case "ntext": case "text": case "xml": return TdsType.Of(0xE7, 0xFFFF);
            default: return null;
        }
    }
}

class SqlError : Exception {
    public int Number;
    public SqlError(int number, string msg) : base(msg) { Number = number; }
}
}
