/*
 * Writes audit rows into t_SYS_OperationLog by building INSERT statements as text and running them
 * through the DB helper held in the db field. AddOperationLogs spreads one shared header (form,
 * type, operator, object, time) over many field changes and submits them together. AddOperationLog
 * writes a single row from one model. Every text value is passed through Quote before it is placed
 * between single quotes.
 */
using FrmTemp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using FormSystem.dbHelper;

namespace WorkOrders.DAL
{
    /// <summary>
    /// 操作日志
    /// </summary>
    public class D_OperationLog
    {

        public void AddOperationLogs(List<OperationLogModel> listOper, OperationLogModel operationlog)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                List<string> list = new List<string>();
                // Each item becomes one row. Only Field, OldValve and NewValue come from the item;
                // every other column comes from operationlog. An empty listOper gives an empty
                // batch.
                foreach (var item in listOper)
                {
                    // The builder is reused across items, so without clearing it each statement
                    // would also carry all the earlier ones.
                    sb.Clear();
                    sb.AppendLine("INSERT INTO [dbo].[t_SYS_OperationLog]" +
                "([OperatingForm],[OperatingType] ,[Operator] ,[OperatingObject],[Field] ,[OldValve] ,[NewValue],[OperatingTime]) VALUES(");
                    sb.AppendLine(string.Format(" '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')",
                   Quote(operationlog.OperatingForm), Quote(operationlog.OperatingType), Quote(operationlog.Operator),
                    Quote(operationlog.OperatingObject), Quote(item.Field), Quote(item.OldValve), Quote(item.NewValue), operationlog.OperatingTime.ToString("yyyy-MM-dd HH:mm:ss")));
                    list.Add(sb.ToString());
                }

                // All statements go to the helper in one ExecuteSqlTran call, not one call per
                // row.
                db.ExecuteSqlTran(list);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void AddOperationLog(OperationLogModel operationlog)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("INSERT INTO [dbo].[t_SYS_OperationLog]" +
                "([OperatingForm],[OperatingType] ,[Operator] ,[OperatingObject],[Field] ,[OldValve] ,[NewValue],[OperatingTime]) VALUES(");
                sb.AppendLine(string.Format(" '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')",
               Quote(operationlog.OperatingForm), Quote(operationlog.OperatingType), Quote(operationlog.Operator),
                Quote(operationlog.OperatingObject), Quote(operationlog.Field), Quote(operationlog.OldValve), Quote(operationlog.NewValue), operationlog.OperatingTime.ToString("yyyy-MM-dd HH:mm:ss")));
                db.ExecuteNonQuery(sb.ToString());
            }
            catch (Exception)
            {
                throw;
            }
        }

        private static string Quote(object value)
        {
            // Null becomes an empty string and each ' is doubled, so the value stays inside its
            // SQL literal; for example, it's becomes it''s.
            return Convert.ToString(value).Replace("'", "''");
        }


        private DB db = new DB();
    }
}
