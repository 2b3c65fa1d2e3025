/*
 * Tests the DB helper by running SQL in SQL Server form (TOP, ISNULL, GETDATE, CONVERT style 120,
 * insert without INTO, delete without FROM, [dbo] prefixes) and reading the results back. All
 * tests except WholeSchemaLoads share one database file. Each test uses its own key values
 * (G-count, u-iud, g-tran, dgv-) so that they do not see each other's rows, and queries filter on
 * those keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FormSystem.dbHelper;
using Xunit;

namespace Db.Tests
{
    /// <summary>
    /// The DB helper's jobs through the settings in App.config (the SQL Server stand-in over the
    /// shipped schema), with SQL written the way the project's DAL classes write it.
    /// </summary>
    public class DbHelperTests
    {
        static DbHelperTests()
        {
            // The static constructor runs once, before the first test instance creates its DB, so
            // every run starts without earlier rows.
            File.Delete("db-tests.sqlite"); // a fresh database, created from the schema on first open
        }

        private readonly DB db = new DB();

        /// <summary>
        /// The where clause is concatenated as given. The (int) cast relies on COUNT returning an
        /// int, which ScalarCountIsAnInt checks.
        /// </summary>
        private int Count(string table, string where)
        {
            return (int)db.ExecuteScalar("select COUNT(*) from [dbo].[" + table + "] where " + where);
        }

        [Fact]
        public void WholeSchemaLoads()
        {
            // A unique file, so the schema check never touches the shared database.
            var path = Path.Combine(Path.GetTempPath(), "schema-" + Guid.NewGuid() + ".sqlite");
            try
            {
                var fresh = new DB("Data Source=" + path);
                var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "Schema.sql"));
                // \w+ matches only a bare name directly after the keyword.
                var names = Regex.Matches(script, @"CREATE (?:TABLE|VIEW) (\w+)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
                // Guards against a pattern that matches almost nothing, which would let the loop
                // check very little.
                Assert.True(names.Count > 40);
                foreach (var name in names)
                {
                    // Where 1=0 returns no rows but still fails if the table or view does not
                    // exist.
                    fresh.ExecuteDataTable("select * from [dbo].[" + name + "] where 1=0");
                }
                Assert.Equal("sysowner", fresh.ExecuteScalar("select UserName from t_SYS_UserGroupMapping where UserGroupNo='sa'"));
            }
            finally
            {
                // Removed even when an assertion fails.
                File.Delete(path);
            }
        }

        [Fact]
        public void SelectIntoDataTableWithSqlServerIdioms()
        {
            db.ExecuteNonQuery("INSERT INTO [dbo].[t_SYS_OperationLog]([OperatingForm],[OperatingType] ,[Operator] ,[OperatingObject],[Field] ,[OldValve] ,[NewValue],[OperatingTime]) VALUES(N'frm_Idioms','Upd','op','W1','Qty',NULL,'5',GETDATE())");
            var dt = db.ExecuteDataTable("SELECT TOP 1 [OperatingForm]+'-'+[Field] [Form], ISNULL([OldValve],'none') [OldValve], CONVERT(varchar(19),OperatingTime,120) [OperatingTime] FROM [dbo].[t_SYS_OperationLog] where OperatingForm='frm_Idioms' order by id desc");

            Assert.Single(dt.Rows);
            Assert.Equal("frm_Idioms-Qty", dt.Rows[0]["Form"]);
            Assert.Equal("none", dt.Rows[0]["OldValve"]);
            var written = DateTime.ParseExact((string)dt.Rows[0]["OperatingTime"], "yyyy-MM-dd HH:mm:ss", null);
            // Within two minutes of the local clock, so GETDATE must give local time.
            Assert.True(Math.Abs((DateTime.Now - written).TotalMinutes) < 2);
        }

        [Fact]
        public void ScalarCountIsAnInt()
        {
            db.ExecuteNonQuery("insert into t_BAS_Groups ([GroupNo],Notes) values ('G-count','a')");
            db.ExecuteNonQuery("insert into t_BAS_Groups ([GroupNo],Notes) values ('G-count','b')");
            // A direct (int) cast throws if the count comes back boxed as any other type.
            Assert.Equal(2, (int)db.ExecuteScalar("select COUNT(id) from t_BAS_Groups where GroupNo='G-count'"));
        }

        [Fact]
        public void InsertUpdateDeleteReportRowCounts()
        {
            // ExecuteNonQuery returns the number of affected rows, here 1.
            Assert.Equal(1, db.ExecuteNonQuery("insert into [t_SYS_UserFinger] ([UserNo],[FingerFPID],[FingerTemplate],[Notes],[CreateTime]) values ('u-iud',7,'tpl','',getdate())"));
            var id = (int)db.ExecuteScalar("select top 1 id from t_SYS_UserFinger where UserNo='u-iud' order by id desc");
            Assert.Equal(1, db.ExecuteNonQuery("update [t_SYS_UserFinger] set FingerFPID=8 where [id]= " + id));
            // Convert.ToInt32 accepts whichever integer type the scalar is boxed as.
            Assert.Equal(8, Convert.ToInt32(db.ExecuteScalar("select FingerFPID from t_SYS_UserFinger where id=" + id)));
            Assert.Equal(1, db.ExecuteNonQuery("delete t_SYS_UserFinger where [id]= " + id));
            Assert.Equal(0, Count("t_SYS_UserFinger", "UserNo='u-iud'"));
        }

        [Fact]
        public void TransactionCommitsEveryStatement()
        {
            // The third statement copies from the row the first one inserts, so all three must run
            // in order in one transaction.
            db.ExecuteSqlTran(new List<string>
            {
                "insert into t_BAS_Shifts ([Guid],[ShiftNo],Notes) values ('g-tran','S-tran','') ",
                "insert into t_BAS_ShiftsEntry values ('g-tran','Day','08:00','20:00',480,1200,0,'A')",
                "insert t_BAS_ShiftsHistory(Corp,MachineID,[Guid],ShiftNo,IsDefault,Notes,IsEffect,CreateTime) select Corp,MachineID,[Guid],ShiftNo,IsDefault,Notes,1,getdate() from t_BAS_Shifts where [GUID]= 'g-tran'",
            });
            Assert.Equal(1, Count("t_BAS_ShiftsEntry", "ShiftGuid='g-tran' and EndTimeMinutes=1200 and GroupNo='A'"));
            Assert.Equal(1, Count("t_BAS_ShiftsHistory", "Guid='g-tran' and IsEffect=1"));
        }

        [Fact]
        public void TransactionRollsBackWholeWhenAStatementFails()
        {
            // The second statement names a column that does not exist, so the transaction fails
            // after the first insert.
            var sqls = new ArrayList
            {
                "insert into t_BAS_Groups ([GroupNo],Notes) values ('G-rollback','') ",
                "insert into t_BAS_Groups ([NoSuchColumn]) values ('x') ",
            };
            // ExecuteSqlTran throws on the failure, while ExecuteSqlTran_1 returns false; either
            // way the first insert is rolled back.
            Assert.ThrowsAny<Exception>(() => db.ExecuteSqlTran(sqls));
            Assert.False(db.ExecuteSqlTran_1(sqls));
            Assert.Equal(0, Count("t_BAS_Groups", "GroupNo='G-rollback'"));
        }

        [Fact]
        public void SaveDgvChgWritesAddedChangedAndDeletedRows()
        {
            // The computed MaterialTotalWeight column shows that the save works from a select that
            // is not a plain column list.
            const string select = " select id,[GUID],FormulaCode,FormulaName,FormulaVersion\r\n ,MaterialTotalWeight*1000 MaterialTotalWeight\r\n ,MachineCode,CreateTime,UpdateTime,ReviewState,ReviewTime,FormulaGroupNo\r\n from t_MFG_Formula";
            db.ExecuteSqlTran(new List<string>
            {
                "INSERT INTO t_MFG_Formula([GUID],ProductNo,FormulaCode,FormulaName,FormulaVersion,MachineCode,FormulaGroupNo) VALUES('dgv-1','P1','F-dgv-1','old','1',1,'')",
                "INSERT INTO t_MFG_Formula([GUID],ProductNo,FormulaCode,FormulaName,FormulaVersion,MachineCode,FormulaGroupNo) VALUES('dgv-2','P2','F-dgv-2','gone','1',1,'')",
            });
            // Ordered by code, so row 0 is dgv-1 and row 1 is dgv-2.
            var dt = db.ExecuteDataTable(select + " where [GUID] like 'dgv-%' order by FormulaCode");
            using (var form = new Form())
            {
                var dgv = new DataGridView { Parent = form, DataSource = dt };
                // Shown so that the grid binds and creates its rows.
                form.Show();
                dgv.Rows[0].Cells["FormulaName"].Value = "renamed"; // still a pending edit of the bound row
                dt.Rows[1].Delete();
                var added = dt.NewRow();
                added["GUID"] = "dgv-3";
                added["FormulaCode"] = "F-dgv-3";
                added["FormulaName"] = "new";
                dt.Rows.Add(added);

                // Where 1=0 gives the save the table's shape without any rows. The "renamed" edit
                // is only saved if SaveDgvChg commits the grid's pending edit first.
                db.SaveDgvChg(select + " where 1=0", dt, dgv);
            }

            var names = db.ExecuteDataTable("select [GUID],FormulaName from t_MFG_Formula where [GUID] like 'dgv-%' order by [GUID]")
                .AsEnumerable().Select(r => r["GUID"] + "=" + r["FormulaName"]).ToArray();
            // dgv-1 is renamed, dgv-2 is deleted, and dgv-3 is added.
            Assert.Equal(new[] { "dgv-1=renamed", "dgv-3=new" }, names);
        }
    }
}
