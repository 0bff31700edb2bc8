// Stand-in for the Jet OLE DB engine (Microsoft.Jet.OLEDB.4.0), compiled into RtuAdmin only off
// Windows: the Access database named by a connection string's Data Source is an SQLite file under
// that name, run through Mono.Data.Sqlite. This file turns the Access forms the code's SQL uses
// into SQLite's and maps Access column types to the .NET types Jet hands back.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    internal static class JetSql
    {
        private static readonly Regex TokenPattern = new Regex(
            @"\G(?:(?<ws>\s+)|(?<str>'(?:[^']|'')*')|(?<quoted>""(?:[^""]|"""")*"")|(?<br>\[[^\]]*\])|(?<word>@@?\w+|\w+)|(?<sym>.))",
            RegexOptions.Singleline);

        private static readonly string[] AutoNumberTypes = {"AUTOINCREMENT", "COUNTER", "IDENTITY"};
        private static readonly string[] TextTypes = {"TEXT", "CHAR", "VARCHAR", "NCHAR", "NVARCHAR", "CHARACTER", "STRING", "MEMO", "LONGTEXT", "NTEXT", "NOTE", "LONGCHAR"};
        private static readonly string[] YesNoTypes = {"YESNO", "BIT", "BOOLEAN", "LOGICAL", "LOGICAL1"};

        /// <summary>
        /// Turns one Access statement into SQLite's: @@IDENTITY, named parameter markers (Jet takes
        /// every parameter by position), AUTOINCREMENT/COUNTER columns, Yes/No columns (never null
        /// in Access), text columns (compared without case in Access) and ALTER COLUMN (SQLite keeps
        /// no column widths, so a resize leaves the file as it is: null is returned).
        /// </summary>
        public static string Translate(string sql)
        {
            var tokens = Tokenize(sql ?? string.Empty);
            var words = tokens.Where(t => !IsSpace(t)).ToList();
            if (words.Count >= 4 && Is(words[0], "ALTER") && Is(words[1], "TABLE") && Is(words[3], "ALTER"))
            {
                return null;
            }

            var result = new StringBuilder();
            if (words.Count >= 2 && Is(words[0], "CREATE") && Is(words[1], "TABLE"))
            {
                int open = tokens.FindIndex(t => t == "(");
                if (open > 0)
                {
                    int close = MatchingParenthesis(tokens, open);
                    var definitions = SplitTopLevel(tokens, open + 1, close).ToList();
                    var autoNumbers = definitions.Select(d => d.Where(t => !IsSpace(t)).ToList())
                                                 .Where(w => w.Count >= 2 && AutoNumberTypes.Contains(w[1].ToUpperInvariant()))
                                                 .Select(w => Unquote(w[0])).ToList();
                    result.Append(Plain(tokens.Take(open + 1)));
                    result.Append(string.Join(",", definitions.Where(d => !IsAutoNumberKey(d, autoNumbers)).Select(ColumnDefinition)));
                    result.Append(Plain(tokens.Skip(close)));
                    return result.ToString();
                }
            }
            if (words.Count >= 4 && Is(words[0], "ALTER") && Is(words[1], "TABLE") && Is(words[3], "ADD"))
            {
                int add = tokens.IndexOf(words[3], tokens.IndexOf(words[2]) + 1);
                result.Append(Plain(tokens.Take(add + 1)));
                result.Append(ColumnDefinition(tokens.Skip(add + 1).ToList()));
                return result.ToString();
            }
            return Plain(tokens);
        }

        /// <summary>
        /// The .NET type Jet gives a column of the declared Access (or SQLite) type; null when the
        /// type is not known (an expression column).
        /// </summary>
        public static Type FieldType(string declaredType)
        {
            string type = Regex.Replace((declaredType ?? string.Empty).Trim().ToUpperInvariant(), @"\s*\(.*$", "");
            switch (type)
            {
                case "INTEGER":
                case "INT":
                case "LONG":
                case "INT4":
                case "INTEGER4":
                case "COUNTER":
                case "AUTOINCREMENT":
                    return typeof(int);
                case "SMALLINT":
                case "SHORT":
                case "INT2":
                case "INTEGER2":
                    return typeof(short);
                case "BYTE":
                case "TINYINT":
                case "INTEGER1":
                    return typeof(byte);
                case "FLOAT":
                case "DOUBLE":
                case "FLOAT8":
                case "IEEEDOUBLE":
                case "NUMBER":
                    return typeof(double);
                case "REAL":
                case "SINGLE":
                case "FLOAT4":
                case "IEEESINGLE":
                    return typeof(float);
                case "CURRENCY":
                case "MONEY":
                case "DECIMAL":
                case "NUMERIC":
                case "DEC":
                    return typeof(decimal);
                case "DATETIME":
                case "DATE":
                case "TIME":
                case "TIMESTAMP":
                    return typeof(DateTime);
                case "GUID":
                case "UNIQUEIDENTIFIER":
                    return typeof(Guid);
                case "BINARY":
                case "VARBINARY":
                case "LONGBINARY":
                case "OLEOBJECT":
                case "GENERAL":
                case "IMAGE":
                case "BLOB":
                    return typeof(byte[]);
            }
            if (TextTypes.Contains(type))
            {
                return typeof(string);
            }
            if (YesNoTypes.Contains(type))
            {
                return typeof(bool);
            }
            return null;
        }

        /// <summary>
        /// The stored value as the type Jet gives the column: Jet has no 64-bit integers, Yes/No
        /// is never null, dates come back as dates.
        /// </summary>
        public static object Convert(object value, Type fieldType)
        {
            if (fieldType == typeof(bool) && (value == null || value is DBNull))
            {
                return false;
            }
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            if (fieldType == null)
            {
                if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                {
                    return (int)(long)value;
                }
                return value;
            }
            if (fieldType.IsInstanceOfType(value))
            {
                return value;
            }
            if (fieldType == typeof(DateTime) && value is string)
            {
                DateTime date;
                if (DateTime.TryParse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ||
                    DateTime.TryParse((string)value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                {
                    return date;
                }
                return value;
            }
            if (fieldType == typeof(bool) && value is string)
            {
                return !((string)value == "0" || string.Equals((string)value, "false", StringComparison.OrdinalIgnoreCase) || (string)value == "");
            }
            if (fieldType == typeof(Guid))
            {
                return value is byte[] ? new Guid((byte[])value) : new Guid(value.ToString());
            }
            if (fieldType == typeof(string) && value is byte[])
            {
                return Encoding.UTF8.GetString((byte[])value);
            }
            try
            {
                return System.Convert.ChangeType(value, fieldType, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return value;
            }
        }

        /// <summary>
        /// The file a Jet path names here: backslashes become separators and each part of the path
        /// is matched without regard to case, as on Windows.
        /// </summary>
        public static string ResolvePath(string path)
        {
            if (string.IsNullOrEmpty(path) || Path.DirectorySeparatorChar == '\\')
            {
                return path;
            }
            path = path.Replace('\\', '/');
            if (File.Exists(path))
            {
                return path;
            }
            string[] parts = path.Split('/');
            string current = path.StartsWith("/") ? "/" : ".";
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length == 0)
                {
                    continue;
                }
                string next = Path.Combine(current, parts[i]);
                if (!File.Exists(next) && !Directory.Exists(next) && Directory.Exists(current))
                {
                    string match = Directory.GetFileSystemEntries(current)
                        .FirstOrDefault(x => string.Equals(Path.GetFileName(x), parts[i], StringComparison.OrdinalIgnoreCase));
                    if (match != null)
                    {
                        next = match;
                    }
                }
                current = next;
            }
            return current;
        }

        /// <summary>
        /// The keys and values of an OLE DB connection string (keys in lower case).
        /// </summary>
        public static Dictionary<string, string> ParseConnectionString(string connectionString)
        {
            var result = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(connectionString ?? string.Empty, @"\s*([^=;]+?)\s*=\s*(""[^""]*""|'[^']*'|[^;]*)\s*(;|$)"))
            {
                string value = m.Groups[2].Value.Trim();
                if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
                {
                    value = value.Substring(1, value.Length - 2);
                }
                result[m.Groups[1].Value.Trim().ToLowerInvariant()] = value;
            }
            return result;
        }

        private static string ColumnDefinition(List<string> definition)
        {
            var words = definition.Where(t => !IsSpace(t)).ToList();
            if (words.Count < 2 || IsAny(words[0], "CONSTRAINT", "PRIMARY", "FOREIGN", "UNIQUE", "CHECK"))
            {
                return Plain(definition);
            }
            int typeIndex = definition.IndexOf(words[1], definition.IndexOf(words[0]) + 1);
            string type = words[1].ToUpperInvariant();
            int afterType = typeIndex + 1;
            int open = definition.FindIndex(afterType, t => !IsSpace(t));
            if (open >= 0 && definition[open] == "(")
            {
                afterType = MatchingParenthesis(definition, open) + 1;
            }
            string head = Plain(definition.Take(typeIndex));
            string sized = Plain(definition.Skip(typeIndex).Take(afterType - typeIndex));
            string rest = Plain(definition.Skip(afterType));
            if (AutoNumberTypes.Contains(type))
            {
                // The AutoNumber column is the table's key in every Access table the code makes.
                return head + "INTEGER PRIMARY KEY AUTOINCREMENT";
            }
            if (TextTypes.Contains(type))
            {
                return head + sized + " COLLATE NOCASE" + rest;
            }
            if (YesNoTypes.Contains(type) && !words.Any(w => Is(w, "DEFAULT")))
            {
                return head + sized + " DEFAULT 0" + rest;
            }
            return Plain(definition);
        }

        /// <summary>
        /// A table constraint that makes an AutoNumber column the key, which the column itself
        /// already is in SQLite.
        /// </summary>
        private static bool IsAutoNumberKey(List<string> definition, List<string> autoNumbers)
        {
            var words = definition.Where(t => !IsSpace(t)).ToList();
            int primary = words.FindIndex(w => Is(w, "PRIMARY"));
            if (words.Count == 0 || !IsAny(words[0], "CONSTRAINT", "PRIMARY") || primary < 0)
            {
                return false;
            }
            var columns = words.Skip(primary + 2).Where(w => w != "(" && w != ")" && w != ",").Select(Unquote).ToList();
            return columns.Count == 1 && autoNumbers.Any(a => Is(a, columns[0]));
        }

        private static string Unquote(string name)
        {
            return name.StartsWith("[") && name.EndsWith("]") ? name.Substring(1, name.Length - 2) : name;
        }

        private static IEnumerable<List<string>> SplitTopLevel(List<string> tokens, int start, int end)
        {
            var part = new List<string>();
            int depth = 0;
            for (int i = start; i < end; i++)
            {
                if (tokens[i] == "(") depth++;
                if (tokens[i] == ")") depth--;
                if (depth == 0 && tokens[i] == ",")
                {
                    yield return part;
                    part = new List<string>();
                    continue;
                }
                part.Add(tokens[i]);
            }
            yield return part;
        }

        private static int MatchingParenthesis(List<string> tokens, int open)
        {
            int depth = 0;
            for (int i = open; i < tokens.Count; i++)
            {
                if (tokens[i] == "(") depth++;
                if (tokens[i] == ")" && --depth == 0) return i;
            }
            return tokens.Count;
        }

        private static string Plain(IEnumerable<string> tokens)
        {
            var text = new StringBuilder();
            foreach (string t in tokens)
            {
                if (Is(t, "@@IDENTITY"))
                {
                    text.Append("last_insert_rowid()");
                }
                else if (t.Length > 1 && t[0] == '@' && t[1] != '@')
                {
                    text.Append('?');
                }
                else if (t.Length > 1 && t[0] == '"')
                {
                    // Jet reads a double-quoted text as a string, SQLite as a name first.
                    text.Append("'" + t.Substring(1, t.Length - 2).Replace("\"\"", "\"").Replace("'", "''") + "'");
                }
                else
                {
                    text.Append(t);
                }
            }
            return text.ToString();
        }

        private static List<string> Tokenize(string sql)
        {
            var tokens = new List<string>();
            for (Match m = TokenPattern.Match(sql); m.Success && m.Length > 0; m = m.NextMatch())
            {
                tokens.Add(m.Value);
            }
            return tokens;
        }

        private static bool IsSpace(string token)
        {
            return token.Trim().Length == 0;
        }

        private static bool Is(string token, string word)
        {
            return string.Equals(token, word, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsAny(string token, params string[] words)
        {
            return words.Any(w => Is(token, w));
        }
    }
}
