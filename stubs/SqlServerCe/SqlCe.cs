// Stands in for System.Data.SqlServerCe (SQL Server Compact): only the members AllaRia2 calls. The work is done by
// SQLite through Mono.Data.Sqlite. The SQL CE forms the program's SQL uses are translated to SQLite, and values come
// back with the .NET types SQL CE gives: the schema has no bigint, so every integer (int columns, identities,
// count(*), max, COALESCE) is Int32. Datetimes are kept as text "yyyy-MM-dd HH:mm:ss.fff" (local time), which sorts
// as time does and which Mono.Data.Sqlite reads back as DateTime.
namespace System.Data.SqlServerCe
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text.RegularExpressions;
    using Mono.Data.Sqlite;

    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string file;

        public SqlCeEngine(string connectionString) { file = FileOf(connectionString); }

        /// <summary>Creates the empty database file (an empty file is an empty SQLite database).</summary>
        public void CreateDatabase()
        {
            if (File.Exists(file)) throw new IOException("The database file already exists: " + file);
            File.WriteAllBytes(file, new byte[0]);
        }

        /// <summary>Compacts the database.</summary>
        public void Shrink()
        {
            using (var c = Open(file))
            using (var cmd = c.CreateCommand())
            {
                cmd.CommandText = "VACUUM";
                cmd.ExecuteNonQuery();
            }
        }

        public void Dispose() { }

        // "Data Source = '<file>';mode=Exclusive;" or "Data Source = <file>". SQLite opens the file natively, where
        // MONO_IOMAP does not reach, so the code's backslashes become slashes here.
        internal static string FileOf(string connectionString)
        {
            return Regex.Match(connectionString, @"data\s+source\s*=\s*'?([^';]*)", RegexOptions.IgnoreCase)
                .Groups[1].Value.Trim().Replace('\\', '/');
        }

        internal static SqliteConnection Open(string file)
        {
            var c = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True");
            c.Open();
            return c;
        }
    }

    public sealed class SqlCeConnection : IDisposable
    {
        private readonly string file;
        internal SqliteConnection Inner;

        public SqlCeConnection(string connectionString) { file = SqlCeEngine.FileOf(connectionString); }

        public void Open() { Inner = SqlCeEngine.Open(file); }

        public void Close()
        {
            if (Inner != null) Inner.Dispose();
            Inner = null;
        }

        public void Dispose() { Close(); }

        public SqlCeCommand CreateCommand() { return new SqlCeCommand { Connection = this }; }

        public SqlCeTransaction BeginTransaction() { return new SqlCeTransaction(Inner.BeginTransaction()); }
    }

    public sealed class SqlCeTransaction
    {
        internal readonly SqliteTransaction Inner;

        internal SqlCeTransaction(SqliteTransaction inner) { Inner = inner; }

        public void Commit() { Inner.Commit(); }

        public void Rollback() { Inner.Rollback(); }
    }

    public sealed class SqlCeParameter
    {
        public SqlCeParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public sealed class SqlCeParameterCollection : List<SqlCeParameter> { }

    public sealed class SqlCeCommand
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        // SQL CE form -> SQLite form, applied in order. A "top (n)" is handled apart (it becomes a LIMIT at the end).
        private static readonly KeyValuePair<Regex, string>[] forms =
        {
            // An identity must be SQLite's INTEGER PRIMARY KEY (the rowid, which last_insert_rowid gives).
            Form(@"\bint\b([^,(]*?)\bIDENTITY\s*\(\s*1\s*,\s*1\s*\)", "INTEGER$1PRIMARY KEY AUTOINCREMENT"),
            // SQLite cannot add a primary key to a table: a unique index does the same work.
            Form(@"^\s*ALTER\s+TABLE\s+(\S+)\s+ADD\s+CONSTRAINT\s+(\S+)\s+PRIMARY\s+KEY\s*(\(.*\))\s*$", "CREATE UNIQUE INDEX $2 ON $1 $3"),
            Form(@"^(\s*ALTER\s+TABLE\s+\S+\s+ADD\s+)(?!COLUMN\b|CONSTRAINT\b)", "$1COLUMN "),
            Form(@"\bgetdate\s*\(\s*\)", "strftime('%Y-%m-%d %H:%M:%f','now','localtime')"),
            Form(@"@@identity\b", "last_insert_rowid()"),
            Form(@"\bisnull\s*\(", "ifnull("),
        };

        private static readonly Regex top = new Regex(@"\bselect\s+top\s*\(\s*(\d+)\s*\)", RegexOptions.IgnoreCase);

        public string CommandText { get; set; }
        public SqlCeConnection Connection { get; set; }
        public SqlCeTransaction Transaction { get; set; }
        public SqlCeParameterCollection Parameters { get; } = new SqlCeParameterCollection();

        public int ExecuteNonQuery()
        {
            using (var c = Make()) return c.ExecuteNonQuery();
        }

        /// <summary>The first column of the first row; null when there is no row (or the command returns none).</summary>
        public object ExecuteScalar()
        {
            using (var c = Make())
            using (var r = c.ExecuteReader())
                return r.FieldCount > 0 && r.Read() ? Value(r.GetValue(0)) : null;
        }

        internal SqliteCommand Make()
        {
            var c = Connection.Inner.CreateCommand();
            c.CommandText = Translate(CommandText);
            if (Transaction != null) c.Transaction = Transaction.Inner;
            foreach (var p in Parameters)
                c.Parameters.Add(new SqliteParameter(p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName, Bind(p.Value)));
            return c;
        }

        internal static object Value(object v) { return v is long ? checked((int)(long)v) : v; }

        private static string Translate(string sql)
        {
            foreach (var f in forms) sql = f.Key.Replace(sql, f.Value);
            var m = top.Match(sql);
            return m.Success ? sql.Remove(m.Index, m.Length).Insert(m.Index, "select") + " LIMIT " + m.Groups[1].Value : sql;
        }

        // Datetimes go in as the stored text. A string in SQL CE's unseparated form "yyyyMMdd HH:mm:ss" is what SQL CE
        // converts to a datetime when it meets a datetime column; it is given in the stored form so it compares so here.
        private static object Bind(object v)
        {
            DateTime d;
            if (v is DateTime) return ((DateTime)v).ToString(DateFormat, CultureInfo.InvariantCulture);
            if (v is string && DateTime.TryParseExact((string)v, "yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d.ToString(DateFormat, CultureInfo.InvariantCulture);
            return v;
        }

        private static KeyValuePair<Regex, string> Form(string pattern, string replacement)
        {
            return new KeyValuePair<Regex, string>(new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline), replacement);
        }
    }

    public sealed class SqlCeDataAdapter
    {
        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection selectConnection)
        {
            SelectCommand = new SqlCeCommand { CommandText = selectCommandText, Connection = selectConnection };
        }

        public SqlCeCommand SelectCommand { get; set; }

        /// <summary>Runs the command; when it returns rows they become the table "Table" of the set.</summary>
        public int Fill(DataSet dataSet)
        {
            using (var c = SelectCommand.Make())
            using (var r = c.ExecuteReader())
            {
                if (r.FieldCount == 0) return 0;
                var t = dataSet.Tables.Add("Table");
                for (int i = 0; i < r.FieldCount; i++)
                {
                    // An expression (no declared type) may change type from row to row, so its column holds objects.
                    Type type = r.GetDataTypeName(i) == "" ? typeof(object) : r.GetFieldType(i);
                    t.Columns.Add(r.GetName(i), type == typeof(long) ? typeof(int) : type);
                }
                var row = new object[r.FieldCount];
                while (r.Read())
                {
                    for (int i = 0; i < row.Length; i++) row[i] = SqlCeCommand.Value(r.GetValue(i));
                    t.Rows.Add(row);
                }
                // Rows read from the database are unchanged, as SQL Server CE's adapter leaves them.
                t.AcceptChanges();
                return t.Rows.Count;
            }
        }
    }
}
