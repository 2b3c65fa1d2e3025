using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace FormSystem.dbHelper
{
    /// <summary>
    /// The project's one DB helper. The connection string is the "connstring" setting (a format
    /// string) filled with "DBIP"; the ADO.NET provider is the "DbProvider" setting, SQL Server's
    /// by default. Each call opens and closes its own connection.
    /// </summary>
    public class DB
    {
        private readonly DbProviderFactory factory;
        private readonly string connString;

        public DB() : this(string.Format(ConfigurationManager.AppSettings["connstring"] ?? "", ConfigurationManager.AppSettings["DBIP"], 15))
        {
        }

        public DB(string connString)
        {
            this.factory = DbProviderFactories.GetFactory(ConfigurationManager.AppSettings["DbProvider"] ?? "System.Data.SqlClient");
            this.connString = connString;
        }

        private DbConnection Open()
        {
            var conn = factory.CreateConnection();
            conn.ConnectionString = connString;
            conn.Open();
            return conn;
        }

        /// <summary>Values are bound in order to @p0, @p1, ...</summary>
        private DbCommand Command(DbConnection conn, string sql, object[] values)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; values != null && i < values.Length; i++)
            {
                var p = cmd.CreateParameter();
                p.ParameterName = "@p" + i;
                p.Value = values[i] ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        public DataTable ExecuteDataTable(string sql, params object[] values)
        {
            var ds = Query(sql, values);
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }

        public DataSet Query(string sql, params object[] values)
        {
            using (var conn = Open())
            {
                var adapter = factory.CreateDataAdapter();
                adapter.SelectCommand = Command(conn, sql, values);
                var ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        public object ExecuteScalar(string sql, params object[] values)
        {
            using (var conn = Open())
            {
                return Command(conn, sql, values).ExecuteScalar();
            }
        }

        public int ExecuteNonQuery(string sql, params object[] values)
        {
            using (var conn = Open())
            {
                return Command(conn, sql, values).ExecuteNonQuery();
            }
        }

        /// <summary>The connection closes with the reader.</summary>
        public DbDataReader ExecuteReader(string sql, params object[] values)
        {
            var conn = Open();
            try
            {
                return Command(conn, sql, values).ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                conn.Dispose();
                throw;
            }
        }

        /// <summary>Runs every statement in one transaction; on a failure it rolls back and throws.</summary>
        private void RunTran(IEnumerable sqls)
        {
            using (var conn = Open())
            using (var tran = conn.BeginTransaction())
            {
                try
                {
                    foreach (var sql in sqls)
                    {
                        if (sql == null || sql.ToString().Trim() == "") continue;
                        var cmd = Command(conn, sql.ToString(), null);
                        cmd.Transaction = tran;
                        cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch
                {
                    tran.Rollback();
                    throw;
                }
            }
        }

        public void ExecuteSqlTran(List<string> sqls)
        {
            RunTran(sqls);
        }

        public void ExecuteSqlTran(ArrayList sqls)
        {
            RunTran(sqls);
        }

        /// <summary>As ExecuteSqlTran, but answers false instead of throwing.</summary>
        public bool ExecuteSqlTran_1(ArrayList sqls)
        {
            try
            {
                RunTran(sqls);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the added, changed and deleted rows of dt to the table that selectSql (a "where
        /// 1=0" select) names, through a data adapter and command builder.
        /// </summary>
        public int SaveDataTableToDB(string selectSql, DataTable dt)
        {
            using (var conn = Open())
            {
                var adapter = factory.CreateDataAdapter();
                adapter.SelectCommand = Command(conn, selectSql, null);
                var builder = factory.CreateCommandBuilder();
                builder.DataAdapter = adapter;
                return adapter.Update(dt);
            }
        }

        /// <summary>Ends the grid's pending edit, then saves its DataTable as SaveDataTableToDB.</summary>
        public int SaveDgvChg(string selectSql, DataTable dt, DataGridView dgv)
        {
            if (dgv != null)
            {
                dgv.EndEdit();
                if (dgv.BindingContext != null && dgv.DataSource != null)
                {
                    dgv.BindingContext[dgv.DataSource, dgv.DataMember].EndCurrentEdit();
                }
            }
            return SaveDataTableToDB(selectSql, dt);
        }
    }
}
