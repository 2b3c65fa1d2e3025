// Part of the SQL Server stand-in: rewrites the T-SQL idioms the project's SQL uses into SQLite.
// [names], N'..', dbo./db.dbo. prefixes, ISNULL, LEN, LEFT/RIGHT, GETDATE(), CONVERT(type, x, style),
// CAST(.. AS decimal(p,s)/varchar), TOP n, + between strings, INSERT without INTO or column list,
// DELETE without FROM, TRUNCATE TABLE, object_id()/SysObjects and sysdatabases look-ups, and several
// statements in one text. What it cannot run (PIVOT, declared variables, #temp tables, dynamic SQL,
// procedures, XML methods) reaches SQLite unchanged and fails there.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class TSqlRewriter
    {
        private enum K { Space, Str, Ident, Word, Punct, Raw }

        private sealed class T
        {
            public K Kind;
            public string Text;
            public bool IsText; // a string-valued expression (for + as concatenation)
            public T(K kind, string text, bool isText = false) { Kind = kind; Text = text; IsText = isText; }
            public bool Is(string w) { return (Kind == K.Word || Kind == K.Punct) && string.Equals(Text, w, StringComparison.OrdinalIgnoreCase); }
            public override string ToString() { return Text; }
        }

        private static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "select", "insert", "update", "delete", "truncate" };
        private static readonly HashSet<string> ChainStops = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ",", "=", "<", ">", "<=", ">=", "<>", "!=", ";", "select", "from", "where", "and", "or", "on", "then", "else", "when",
            "case", "end", "as", "set", "by", "like", "in", "is", "not", "values", "having", "union", "all", "distinct", "between", "into"
        };

        /// <summary>Rewrites T-SQL text to SQLite. insertColumns lists a table's columns for an insert without a column list.</summary>
        public static string Rewrite(string sql, Func<string, List<string>> insertColumns)
        {
            var toks = Names(Lex(sql));
            var parts = new List<string>();
            foreach (var st in Split(toks))
            {
                var s = Statement(st, insertColumns);
                if (s.Trim() != "") parts.Add(s);
            }
            return string.Join(";\n", parts);
        }

        private static List<T> Lex(string s)
        {
            var list = new List<T>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int st = i;
                if (char.IsWhiteSpace(c)) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; list.Add(new T(K.Space, s.Substring(st, i - st))); }
                else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; list.Add(new T(K.Space, " ")); }
                else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; list.Add(new T(K.Space, " ")); }
                else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\''))
                {
                    if (c != '\'') { i++; st = i; }
                    i++;
                    while (i < s.Length) { if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') i += 2; else { i++; break; } } else i++; }
                    list.Add(new T(K.Str, s.Substring(st, i - st), true));
                }
                else if (c == '[') { int e = s.IndexOf(']', i); while (e >= 0 && e + 1 < s.Length && s[e + 1] == ']') e = s.IndexOf(']', e + 2); if (e < 0) e = s.Length - 1; list.Add(new T(K.Ident, "\"" + s.Substring(i + 1, e - i - 1).Replace("]]", "]").Replace("\"", "\"\"") + "\"")); i = e + 1; }
                else if (c == '"') { int e = s.IndexOf('"', i + 1); if (e < 0) e = s.Length - 1; list.Add(new T(K.Ident, s.Substring(i, e - i + 1))); i = e + 1; }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c > 127)
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$' || s[i] > 127 || (s[i] == '.' && char.IsDigit(s[st]) && i + 1 < s.Length && char.IsDigit(s[i + 1])))) i++;
                    list.Add(new T(K.Word, s.Substring(st, i - st)));
                }
                else
                {
                    string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||") { list.Add(new T(K.Punct, two)); i += 2; }
                    else { list.Add(new T(K.Punct, c.ToString())); i++; }
                }
            }
            return list;
        }

        private static bool IsName(T t) { return t.Kind == K.Word || t.Kind == K.Ident; }
        private static string Bare(T t) { return t.Kind == K.Ident ? t.Text.Trim('"') : t.Text; }

        /// <summary>db.dbo.t, db..t, dbo.t, db.[dbo].[t] -> t; sysdatabases and SysObjects look-ups.</summary>
        private static List<T> Names(List<T> toks)
        {
            var o = new List<T>();
            for (int i = 0; i < toks.Count; i++)
            {
                var t = toks[i];
                if (IsName(t) && i + 2 < toks.Count && toks[i + 1].Is(".") && (i == 0 || !toks[i - 1].Is(".")))
                {
                    // Drop every qualifier in front of dbo (and dbo itself), or sys./master. before a catalog view.
                    int j = i;
                    var names = new List<int> { j };
                    while (j + 2 < toks.Count && toks[j + 1].Is(".") && (IsName(toks[j + 2]) || toks[j + 2].Is(".")))
                    {
                        j += toks[j + 2].Is(".") ? 1 : 2;
                        if (IsName(toks[j])) names.Add(j);
                    }
                    var bare = names.Select(n => Bare(toks[n])).ToList();
                    int dbo = bare.FindIndex(b => b.Equals("dbo", StringComparison.OrdinalIgnoreCase) || b.Equals("sys", StringComparison.OrdinalIgnoreCase));
                    bool empty = j > i && toks[i + 1].Is(".") && toks[i + 2].Is("."); // db..t
                    if ((dbo >= 0 && dbo < bare.Count - 1) || empty)
                    {
                        o.Add(Catalog(toks[names[names.Count - 1]]));
                        i = names[names.Count - 1];
                        continue;
                    }
                }
                o.Add(Catalog(t));
            }
            return o;
        }

        private static T Catalog(T t)
        {
            string b = Bare(t);
            // A look-up in sysdatabases finds no row, so a test for whether a database exists is
            // always false here, where SQL Server lists its databases.
            if (b.Equals("sysdatabases", StringComparison.OrdinalIgnoreCase)) return new T(K.Raw, "(select '' name where 0)"); // one database here
            // Yields only the names of SQLite's tables, indexes, views and triggers, under the
            // column ID, so a test against object_id() compares names rather than SQL Server's
            // integer ids.
            if (b.Equals("SysObjects", StringComparison.OrdinalIgnoreCase)) return new T(K.Raw, "(select name ID from sqlite_master)");
            return t;
        }

        /// <summary>Splits several statements written one after another (T-SQL needs no ';').</summary>
        private static List<List<T>> Split(List<T> toks)
        {
            var all = new List<List<T>>();
            var cur = new List<T>();
            int depth = 0;
            foreach (var t in toks)
            {
                if (t.Is("(")) depth++;
                if (t.Is(")")) depth--;
                if (t.Is(";") && depth == 0) { all.Add(cur); cur = new List<T>(); continue; }
                if (depth == 0 && t.Kind == K.Word && StatementStarts.Contains(t.Text) && Continues(cur, t) == false)
                {
                    all.Add(cur);
                    cur = new List<T>();
                }
                cur.Add(t);
            }
            all.Add(cur);
            return all.Where(s => s.Any(t => t.Kind != K.Space)).ToList();
        }

        private static bool Continues(List<T> cur, T t)
        {
            var sig = cur.Where(x => x.Kind != K.Space).ToList();
            if (sig.Count == 0) return true;
            if (!t.Is("select")) return false;
            if (!StatementStarts.Contains(sig[0].Text)) return true; // create view ... as select
            var prev = sig[sig.Count - 1];
            if (prev.Is("union") || prev.Is("all") || prev.Is("except") || prev.Is("intersect")) return true;
            // insert ... select: the select belongs to the insert until values/select has been seen.
            return sig[0].Is("insert") && !sig.Skip(1).Any(x => x.Is("values") || x.Is("select"));
        }

        private static string Statement(List<T> st, Func<string, List<string>> insertColumns)
        {
            var sig = st.Where(x => x.Kind != K.Space).ToList();
            var o = new List<T>(st);
            if (sig.Count > 1 && sig[0].Is("truncate") && sig[1].Is("table"))
                return "delete from " + Join(st.SkipWhile(x => !x.Is("table")).Skip(1).ToList());
            if (sig[0].Is("insert") && sig.Count > 1 && !sig[1].Is("into"))
                o.Insert(o.IndexOf(sig[0]) + 1, new T(K.Raw, " into"));
            if (sig[0].Is("delete") && sig.Count > 1 && !sig[1].Is("from"))
                o.Insert(o.IndexOf(sig[0]) + 1, new T(K.Raw, " from"));
            if (sig[0].Is("insert") && insertColumns != null)
            {
                int n = sig[1].Is("into") ? 2 : 1;
                if (sig.Count > n + 1 && (sig[n + 1].Is("values") || sig[n + 1].Is("select")))
                    o.Insert(o.IndexOf(sig[n]) + 1, new T(K.Raw, "(" + string.Join(",", insertColumns(Bare(sig[n]))) + ") "));
            }
            return Expr(o);
        }

        private static string Join(List<T> toks) { return string.Concat(toks.Select(t => t.Text)); }

        /// <summary>Functions, then TOP, then + between strings.</summary>
        private static string Expr(List<T> toks)
        {
            toks = Calls(toks);
            toks = Top(toks);
            Concat(toks);
            return Join(toks);
        }

        private static int Next(List<T> toks, int i)
        {
            i++;
            while (i < toks.Count && toks[i].Kind == K.Space) i++;
            return i;
        }

        private static int Match(List<T> toks, int open)
        {
            int d = 0;
            for (int i = open; i < toks.Count; i++)
            {
                if (toks[i].Is("(")) d++;
                else if (toks[i].Is(")") && --d == 0) return i;
            }
            return toks.Count - 1;
        }

        private static List<List<T>> Args(List<T> toks, int open, int close)
        {
            var args = new List<List<T>> { new List<T>() };
            int d = 0;
            for (int i = open + 1; i < close; i++)
            {
                var t = toks[i];
                if (t.Is("(")) d++;
                if (t.Is(")")) d--;
                if (d == 0 && t.Is(",")) { args.Add(new List<T>()); continue; }
                args[args.Count - 1].Add(t);
            }
            return args;
        }

        private static List<T> Calls(List<T> toks)
        {
            var o = new List<T>();
            for (int i = 0; i < toks.Count; i++)
            {
                var t = toks[i];
                int p = Next(toks, i);
                if (t.Kind == K.Word && p < toks.Count && toks[p].Is("("))
                {
                    int close = Match(toks, p);
                    var r = Call(t.Text.ToLowerInvariant(), Args(toks, p, close));
                    if (r != null) { o.Add(r); i = close; continue; }
                }
                o.Add(t);
            }
            return o;
        }

        private static T Call(string name, List<List<T>> args)
        {
            Func<int, string> a = n => Expr(args[n]).Trim();
            switch (name)
            {
                // ifnull keeps the type of whichever value it returns, where SQL Server's ISNULL
                // gives the first argument's type.
                case "isnull": return new T(K.Raw, "ifnull(" + a(0) + "," + a(1) + ")", args[0].Concat(args[1]).Any(x => x.IsText));
                // SQLite's length counts trailing spaces and SQL Server's LEN leaves them out, so
                // LEN('ab  ') is 2 there and 4 here.
                case "len": return new T(K.Raw, "length(" + a(0) + ")");
                case "getdate": return new T(K.Raw, "(datetime('now','localtime'))");
                case "left": return new T(K.Raw, "substr(" + a(0) + ",1," + a(1) + ")", true);
                case "right": return new T(K.Raw, "substr(" + a(0) + ",-(" + a(1) + "))", true);
                // Gives the name itself as text, so object_id() is never null here, even for an
                // object that does not exist, where SQL Server returns an int id or null.
                case "object_id": return new T(K.Raw, "'" + a(0).Trim('\'').Trim('[', ']') + "'", true);
                case "convert":
                    {
                        string type = Join(args[0]).Trim();
                        if (args.Count < 3) return CastTo(a(1), type);
                        string style = a(2);
                        // Style 23 gives the date, 108 the time, and any other style yyyy-mm-dd
                        // hh:mm:ss whatever SQL Server would print for it; varchar(10) with style
                        // 120 thus keeps the first 10 of those 19 characters.
                        string fmt = style == "23" ? "%Y-%m-%d" : style == "108" ? "%H:%M:%S" : "%Y-%m-%d %H:%M:%S";
                        string r = "strftime('" + fmt + "'," + a(1) + ")";
                        var m = Regex.Match(type, @"\((\d+)\)");
                        if (m.Success && int.Parse(m.Groups[1].Value) < fmt.Replace("%Y", "yyyy").Length) r = "substr(" + r + ",1," + m.Groups[1].Value + ")";
                        return new T(K.Raw, r, true);
                    }
                case "cast":
                    {
                        var all = args[0];
                        int asAt = all.FindLastIndex(x => x.Is("as"));
                        if (asAt < 0) return null;
                        return CastTo(Expr(all.Take(asAt).ToList()).Trim(), Join(all.Skip(asAt + 1).ToList()).Trim());
                    }
            }
            return null;
        }

        private static T CastTo(string value, string type)
        {
            var m = Regex.Match(type, @"^(\w+)\s*(?:\(\s*(\d+|max)\s*(?:,\s*(\d+)\s*)?\))?$", RegexOptions.IgnoreCase);
            string t = m.Success ? m.Groups[1].Value.ToLowerInvariant() : type.ToLowerInvariant();
            if (t == "decimal" || t == "numeric")
                return new T(K.Raw, "round(" + value + "," + (m.Groups[3].Success ? m.Groups[3].Value : "0") + ")");
            if (t.Contains("char")) return new T(K.Raw, "cast(" + value + " as text)", true);
            if (t == "int" || t == "bigint" || t == "smallint" || t == "bit") return new T(K.Raw, "cast(" + value + " as integer)");
            if (t == "float" || t == "real" || t == "money") return new T(K.Raw, "cast(" + value + " as real)");
            return new T(K.Raw, "cast(" + value + " as " + type + ")");
        }

        /// <summary>SELECT [DISTINCT] TOP n / TOP(n) -> LIMIT n at the end of that select.</summary>
        private static List<T> Top(List<T> toks)
        {
            for (int i = 0; i < toks.Count; i++)
            {
                if (!toks[i].Is("top")) continue;
                int prev = i - 1;
                while (prev >= 0 && toks[prev].Kind == K.Space) prev--;
                if (prev < 0 || !(toks[prev].Is("select") || toks[prev].Is("distinct"))) continue;
                int n = Next(toks, i);
                int end = n;
                // Only the one token after TOP, or the bracketed text, becomes the limit: TOP 10
                // PERCENT becomes limit 10 with PERCENT left in the select list.
                string count = toks[n].Text;
                if (toks[n].Is("(")) { end = Match(toks, n); count = Join(toks.GetRange(n + 1, end - n - 1)); }
                toks.RemoveRange(i, end - i + 1);
                int d = 0, at = toks.Count;
                for (int j = i; j < toks.Count; j++)
                {
                    if (toks[j].Is("(")) d++;
                    else if (toks[j].Is(")") && d-- == 0) { at = j; break; }
                }
                toks.Insert(at, new T(K.Raw, " limit " + count.Trim() + " "));
            }
            return toks;
        }

        /// <summary>A + whose chain of operands holds a string becomes ||.</summary>
        private static void Concat(List<T> toks)
        {
            for (int i = 0; i < toks.Count; i++)
            {
                if (!toks[i].Is("+")) continue;
                bool text = false;
                foreach (int dir in new[] { -1, 1 })
                {
                    int d = 0;
                    for (int j = i + dir; j >= 0 && j < toks.Count; j += dir)
                    {
                        var t = toks[j];
                        if (t.Is(dir < 0 ? ")" : "(")) { d++; continue; }
                        if (t.Is(dir < 0 ? "(" : ")")) { if (d == 0) break; d--; continue; }
                        if (d > 0) continue;
                        if (ChainStops.Contains(t.Text) && (t.Kind == K.Word || t.Kind == K.Punct)) break;
                        if (t.IsText) text = true;
                    }
                }
                // Only a chain holding a string literal or a rewritten string function becomes ||;
                // a + between two text columns stays +, which SQLite evaluates as numeric
                // addition, where SQL Server would concatenate.
                if (text) toks[i] = new T(K.Punct, "||");
            }
        }
    }
}
