// Stand-in for SQL Server (System.Data.SqlClient): an ADO.NET provider over SQLite through Mono's
// Mono.Data.Sqlite. Each command's T-SQL is rewritten to SQLite (TSqlRewriter) before it runs, and a
// new database is created from the project's schema script on first open. Selected by the
// "DbProvider" appSetting = "SqlServerStandIn" with this factory registered in <DbProviderFactories>.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class SqlServerStandInFactory : DbProviderFactory
    {
        public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

        public override DbConnection CreateConnection() { return new StandInConnection(); }
        public override DbCommand CreateCommand() { return new StandInCommand(); }
        /// <summary>
        /// Parameters are SQLite's own, so SqlParameter-only properties such as SqlDbType are not
        /// available on them.
        /// </summary>
        public override DbParameter CreateParameter() { return new SqliteParameter(); }
        public override DbDataAdapter CreateDataAdapter() { return new StandInDataAdapter(); }
        public override DbCommandBuilder CreateCommandBuilder() { return new StandInCommandBuilder(); }
    }

    /// <summary>
    /// Connection string: "Data Source=&lt;file&gt;[;Schema=&lt;script&gt;]". Without Schema, the script is
    /// Database/Schema.sql beside the program (or beside this assembly).
    /// </summary>
    public sealed class StandInConnection : DbConnection
    {
        private static readonly object initLock = new object();
        private string connectionString = "";
        internal readonly SqliteConnection Inner = new SqliteConnection();

        public override string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value ?? ""; }
        }
        /// <summary>
        /// Always names SQLite's main database, where SqlConnection.Database gives the connection's
        /// current database, such as its Initial Catalog.
        /// </summary>
        public override string Database { get { return "main"; } }
        public override string DataSource { get { return Inner.DataSource; } }
        public override string ServerVersion { get { return Inner.ServerVersion; } }
        public override ConnectionState State { get { return Inner.State; } }
        /// <summary>
        /// Does nothing here, where SqlConnection.ChangeDatabase switches the open connection to
        /// the named database.
        /// </summary>
        public override void ChangeDatabase(string databaseName) { }
        public override void Close() { Inner.Close(); }

        public override void Open()
        {
            var b = new DbConnectionStringBuilder { ConnectionString = connectionString };
            string schema = b.ContainsKey("Schema") ? b["Schema"].ToString() : null;
            b.Remove("Schema");
            Inner.ConnectionString = b.ConnectionString;
            Inner.Open();
            lock (initLock)
            {
                using (var cmd = Inner.CreateCommand())
                {
                    cmd.CommandText = "select count(*) from sqlite_master where type='table'";
                    // SqlConnection.Open leaves the database as it is; here a file with no tables
                    // gets the schema script run into it first. The lock is shared by every
                    // StandInConnection, so of two first opens only one loads the script.
                    if (Convert.ToInt64(cmd.ExecuteScalar()) == 0) LoadSchema(schema ?? FindSchema());
                }
            }
        }

        private static string FindSchema()
        {
            foreach (var dir in new[] { AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(typeof(StandInConnection).Assembly.Location) })
            {
                var path = Path.Combine(dir ?? "", "Database", "Schema.sql");
                if (File.Exists(path)) return path;
            }
            throw new FileNotFoundException("Database/Schema.sql not found beside the program");
        }

        /// <summary>Runs the script's GO batches, skipping stored procedures (SQLite has none).</summary>
        private void LoadSchema(string path)
        {
            string text = File.ReadAllText(path);
            using (var tran = Inner.BeginTransaction())
            {
                foreach (var batch in Regex.Split(text, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    string body = Regex.Replace(batch, @"--[^\n]*", "").Trim();
                    if (body == "" || Regex.IsMatch(body, @"^CREATE\s+PROC", RegexOptions.IgnoreCase)) continue;
                    body = Regex.Replace(body, @"\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
                    body = Regex.Replace(body, @"\bn?varchar\s*\(\s*max\s*\)", "text", RegexOptions.IgnoreCase);
                    using (var cmd = Inner.CreateCommand())
                    {
                        cmd.Transaction = tran;
                        cmd.CommandText = TSqlRewriter.Rewrite(body, null);
                        cmd.ExecuteNonQuery();
                    }
                }
                tran.Commit();
            }
        }

        /// <summary>The columns an insert without a column list fills: all but the identity.</summary>
        internal List<string> InsertColumns(string table)
        {
            var cols = new List<string>();
            using (var cmd = Inner.CreateCommand())
            {
                cmd.CommandText = "pragma table_info(\"" + table.Replace("\"", "") + "\")";
                using (var r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        bool identity = Convert.ToInt32(r["pk"]) == 1 && string.Equals(r["type"].ToString(), "INTEGER", StringComparison.OrdinalIgnoreCase);
                        if (!identity) cols.Add("\"" + r["name"] + "\"");
                    }
                }
            }
            return cols;
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // The isolation level asked for is ignored and SQLite's own is used, where
            // SqlConnection.BeginTransaction(IsolationLevel) starts the transaction at the level
            // given.
            return new StandInTransaction(this, Inner.BeginTransaction());
        }

        protected override DbCommand CreateDbCommand() { return new StandInCommand { Connection = this }; }

        protected override DbProviderFactory DbProviderFactory { get { return SqlServerStandInFactory.Instance; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class StandInTransaction : DbTransaction
    {
        private readonly StandInConnection connection;
        internal readonly SqliteTransaction Inner;

        internal StandInTransaction(StandInConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }
        public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }
        protected override DbConnection DbConnection { get { return connection; } }
        public override void Commit() { Inner.Commit(); }
        public override void Rollback() { Inner.Rollback(); }
        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>Holds the T-SQL text; runs its SQLite rewrite.</summary>
    public sealed class StandInCommand : DbCommand
    {
        private readonly SqliteCommand inner = new SqliteCommand();
        private StandInConnection connection;
        private StandInTransaction transaction;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { connection = (StandInConnection)value; inner.Connection = connection == null ? null : connection.Inner; }
        }
        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set { transaction = (StandInTransaction)value; inner.Transaction = transaction == null ? null : transaction.Inner; }
        }
        protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
        protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }

        private SqliteCommand Prepared()
        {
            // Only CommandType.Text runs, where SqlCommand also runs CommandType.StoredProcedure;
            // the schema loader skips every CREATE PROC, so no procedure exists here.
            if (CommandType != CommandType.Text)
                throw new NotSupportedException("The SQL Server stand-in runs no stored procedures");
            inner.CommandText = TSqlRewriter.Rewrite(CommandText ?? "", connection == null ? null : (Func<string, List<string>>)connection.InsertColumns);
            return inner;
        }

        public override int ExecuteNonQuery() { return Prepared().ExecuteNonQuery(); }
        /// <summary>SQLite's integers are 64-bit; SQL Server answers COUNT(..) with an int.</summary>
        public override object ExecuteScalar()
        {
            var v = Prepared().ExecuteScalar();
            return v is long l && l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : v;
        }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return new StandInDataReader(Prepared().ExecuteReader(behavior)); }
        public override void Cancel() { inner.Cancel(); }
        /// <summary>
        /// An empty body: SqlCommand.Prepare asks the server for a prepared form of the command,
        /// while here each execution rewrites and runs the text anew.
        /// </summary>
        public override void Prepare() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// SQLite's reader, with its 64-bit integers answered as int: SQL Server's identity columns,
    /// integer literals and counts are int, and the schema declares no bigint.
    /// </summary>
    public sealed class StandInDataReader : DbDataReader
    {
        private readonly SqliteDataReader inner;
        internal StandInDataReader(SqliteDataReader inner) { this.inner = inner; }

        public override Type GetFieldType(int i) { var t = inner.GetFieldType(i); return t == typeof(long) ? typeof(int) : t; }
        /// <summary>
        /// A value outside int's range throws OverflowException from the checked cast, where
        /// SqlDataReader would give a bigint column's value as long.
        /// </summary>
        public override object GetValue(int i) { var v = inner.GetValue(i); return v is long l ? (object)checked((int)l) : v; }
        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }
        public override object this[int i] { get { return GetValue(i); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        /// <summary>
        /// Converts any convertible value, such as a string or decimal, to int, where
        /// SqlDataReader.GetInt32 does no conversion and throws InvalidCastException for a column
        /// that is not int.
        /// </summary>
        public override int GetInt32(int i) { return Convert.ToInt32(inner.GetValue(i)); }

        public override int Depth { get { return inner.Depth; } }
        public override int FieldCount { get { return inner.FieldCount; } }
        public override bool HasRows { get { return inner.HasRows; } }
        public override bool IsClosed { get { return inner.IsClosed; } }
        public override int RecordsAffected { get { return inner.RecordsAffected; } }
        public override void Close() { inner.Close(); }
        public override DataTable GetSchemaTable() { return inner.GetSchemaTable(); }
        public override bool NextResult() { return inner.NextResult(); }
        public override bool Read() { return inner.Read(); }
        public override bool GetBoolean(int i) { return inner.GetBoolean(i); }
        public override byte GetByte(int i) { return inner.GetByte(i); }
        public override long GetBytes(int i, long offset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(i, offset, buffer, bufferOffset, length); }
        public override char GetChar(int i) { return inner.GetChar(i); }
        public override long GetChars(int i, long offset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(i, offset, buffer, bufferOffset, length); }
        public override string GetDataTypeName(int i) { return inner.GetDataTypeName(i); }
        public override DateTime GetDateTime(int i) { return inner.GetDateTime(i); }
        public override decimal GetDecimal(int i) { return inner.GetDecimal(i); }
        public override double GetDouble(int i) { return inner.GetDouble(i); }
        public override System.Collections.IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override float GetFloat(int i) { return inner.GetFloat(i); }
        public override Guid GetGuid(int i) { return inner.GetGuid(i); }
        public override short GetInt16(int i) { return inner.GetInt16(i); }
        public override long GetInt64(int i) { return inner.GetInt64(i); }
        public override string GetName(int i) { return inner.GetName(i); }
        public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
        public override string GetString(int i) { return inner.GetString(i); }
        public override bool IsDBNull(int i) { return inner.IsDBNull(i); }
        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class StandInDataAdapter : DbDataAdapter
    {
        public event EventHandler<RowUpdatingEventArgs> RowUpdating;

        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            RowUpdating?.Invoke(this, value);
        }
    }

    /// <summary>Builds insert/update/delete for a one-table select (keyed on its primary key).</summary>
    public sealed class StandInCommandBuilder : DbCommandBuilder
    {
        public StandInCommandBuilder()
        {
            QuotePrefix = "\"";
            QuoteSuffix = "\"";
        }

        /// <summary>Types each parameter from its column, so values bind as the column stores them.</summary>
        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
            if (parameter.SourceColumnNullMapping) return;
            var type = row["DataType"] as Type;
            if (type == typeof(DateTime)) parameter.DbType = DbType.DateTime;
            else if (type == typeof(decimal)) parameter.DbType = DbType.Decimal;
            else if (type == typeof(long)) parameter.DbType = DbType.Int64;
            else if (type == typeof(int)) parameter.DbType = DbType.Int32;
            else if (type == typeof(bool)) parameter.DbType = DbType.Boolean;
            else if (type == typeof(double)) parameter.DbType = DbType.Double;
            else parameter.DbType = DbType.String;
        }
        protected override string GetParameterName(int parameterOrdinal) { return "@p" + parameterOrdinal; }
        protected override string GetParameterName(string parameterName) { return "@" + parameterName; }
        protected override string GetParameterPlaceholder(int parameterOrdinal) { return "@p" + parameterOrdinal; }

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            var a = (StandInDataAdapter)adapter;
            if (adapter == DataAdapter) a.RowUpdating -= Handler; else a.RowUpdating += Handler;
        }

        private void Handler(object sender, RowUpdatingEventArgs e) { RowUpdatingHandler(e); }
    }
}
