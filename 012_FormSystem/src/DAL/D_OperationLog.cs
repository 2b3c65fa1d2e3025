/*
 * Writes operation-log rows to t_SYS_OperationLog and reads them back for display. Both add
 * methods build INSERT text with every value passed through Esc and the time written as yyyy-MM-dd
 * HH:mm:ss; AddOperationLogs writes one row per changed field, all sharing the form, type,
 * operator, object and time of operationlog. On the read side stored codes become display words
 * through Veltevex.GetWordByCode, and GetOperationLog folds the per-field rows back into one line
 * per operation by grouping on those shared values.
 */
using FormSystem.Common;
using FormSystem.dbHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace FormSystem.DAL
{
    public class D_OperationLog
    {
        /// <summary>
        /// Created with each instance and used by AddOperationLogs and getOperationForm;
        /// AddOperationLog and GetOperationLog declare a local db that hides it.
        /// </summary>
        DB db = new DB();

        /// <summary>
        /// Takes any object, converts it with ToString and doubles single quotes; null stays null
        /// and formats as empty text, so an unset field is stored as an empty string.
        /// </summary>
        private static string Esc(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 添加操作记录
        /// </summary>
        /// <param name="listOper"></param>
        /// <param name="operationlog"></param>
        public void AddOperationLogs(List<FrmTemp.OperationLogModel> listOper, FrmTemp.OperationLogModel operationlog)
        {
            try
            {
                StringBuilder str = new StringBuilder();
                List<string> LResult = new List<string>();
                foreach (var q in listOper)
                {
                    // Clear is needed because the builder is reused; without it each statement
                    // would also carry every earlier one. Only Field, OldValve and NewValue come
                    // from the list item.
                    str.Clear();
                    str.AppendLine("INSERT INTO [dbo].[t_SYS_OperationLog]([OperatingForm],[OperatingType] ,[Operator] ,[OperatingObject],[Field] ,[OldValve] ,[NewValue],[OperatingTime]) VALUES(");
                    str.AppendLine(string.Format(" '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')", Esc(operationlog.OperatingForm), Esc(operationlog.OperatingType), Esc(operationlog.Operator), Esc(operationlog.OperatingObject), Esc(q.Field), Esc(q.OldValve), Esc(q.NewValue), operationlog.OperatingTime.ToString("yyyy-MM-dd HH:mm:ss")));
                    LResult.Add(str.ToString());
                }
                // All statements go to ExecuteSqlTran in one list; a listOper with no items yields
                // an empty list.
                db.ExecuteSqlTran(LResult);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 添加操作记录
        /// </summary>
        /// <param name="operationlog"></param>
        public void AddOperationLog(FrmTemp.OperationLogModel operationlog)
        {
            try
            {
                StringBuilder str = new StringBuilder();
                str.AppendLine("INSERT INTO [dbo].[t_SYS_OperationLog]([OperatingForm],[OperatingType] ,[Operator] ,[OperatingObject],[Field] ,[OldValve] ,[NewValue],[OperatingTime]) VALUES(");
                str.AppendLine(string.Format(" '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')", Esc(operationlog.OperatingForm), Esc(operationlog.OperatingType), Esc(operationlog.Operator), Esc(operationlog.OperatingObject), Esc(operationlog.Field), Esc(operationlog.OldValve), Esc(operationlog.NewValue), operationlog.OperatingTime.ToString("yyyy-MM-dd HH:mm:ss")));
                DB db = new DB();
                db.ExecuteNonQuery(str.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取操作窗体,转译窗体名
        /// </summary>
        /// <returns></returns>
        public DataTable getOperationForm()
        {
            try
            {
                StringBuilder str = new StringBuilder();
                // GROUP BY returns each stored form code once. GetWordByCode receives the stored
                // value as both arguments, and the trimmed raw code is kept beside the display
                // word; Trim needs a non-null value, so a NULL OperatingForm makes it throw.
                str.AppendLine("select OperatingForm from t_SYS_OperationLog group by OperatingForm ");
                var qry = from q in db.ExecuteDataTable(str.ToString()).AsEnumerable()
                          select new
                          {
                              OperatingForm = Veltevex.GetWordByCode(q.Field<string>("OperatingForm"), q.Field<string>("OperatingForm")),
                              OperatingFormcode = q.Field<string>("OperatingForm").Trim()
                          };
                DataTable dtRetval = new DataTable();
                dtRetval.Columns.Add("OperatingForm");
                dtRetval.Columns.Add("OperatingFormcode");
                qry.ToList().ForEach(q =>
                {
                    dtRetval.Rows.Add(q.OperatingForm, q.OperatingFormcode);
                });
                return dtRetval;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取操作记录
        /// </summary>
        /// <returns></returns>
        public DataTable GetOperationLog(string Operator, DateTime From, DateTime To, string OperatingForm, string OperatingType)
        {
            try
            {
                DB db = new DB();
                StringBuilder str = new StringBuilder();
                string bgntime = From.ToString(DateFormatConst.DBDateTimeFormat);
                string endtime = To.ToString(DateFormatConst.DBDateTimeFormat);
                str.AppendLine("SELECT [OperatingForm] ,[OperatingType] ,[Operator] ,[OperatingObject] ,[Field] ,[OldValve] ,[NewValue] ,CONVERT(varchar(19),OperatingTime,120) [OperatingTime] FROM [dbo].[t_SYS_OperationLog]");
                // BETWEEN includes both bounds. A null or empty filter becomes LIKE '%%', which
                // keeps every non-null value in that column.
                str.AppendLine(string.Format("  where (OperatingTime between '{0}' and '{1}')  ", bgntime, endtime));
                str.AppendLine(string.Format("  and Operator like '%{0}%' ", Esc(Operator)));
                str.AppendLine(string.Format("  and OperatingType like '%{0}%' ", Esc(OperatingType)));
                str.AppendLine(string.Format("  and OperatingForm like '%{0}%' ", Esc(OperatingForm)));
                // OperatingTime comes back as style-120 text (yyyy-mm-dd hh:mi:ss), so sorting the
                // strings is chronological. Each field is translated and gets a colon, and
                // OldValve gains an arrow unless empty: Qty with old 5 and new 8 becomes
                // Qty:5-->8, an empty old value gives Qty:8, and a NULL old value gives Qty:-->8.
                var qry = from q in db.ExecuteDataTable(str.ToString()).AsEnumerable().OrderByDescending(a => a.Field<string>("OperatingTime")).Select(a => new
                {
                    OperatingForm = Veltevex.GetWordByCode(a.Field<string>("OperatingForm"), a.Field<string>("OperatingForm")),
                    OperatingType = Veltevex.GetWordByCode(a.Field<string>("OperatingType"), a.Field<string>("OperatingType")),
                    Operator = a.Field<string>("Operator"),
                    OperatingObject = a.Field<string>("OperatingObject"),
                    Field = Veltevex.GetWordByCode(a.Field<string>("Field"), a.Field<string>("Field")) + ":",
                    NewValue = a.Field<string>("NewValue"),
                    OldValve = a.Field<string>("OldValve") == "" ? a.Field<string>("OldValve") : a.Field<string>("OldValve") + "-->",
                    OperatingTime = a.Field<string>("OperatingTime")
                }).ToList()
                          group q by new
                          {
                              // Rows written by one AddOperationLogs call share these five values,
                              // time included to the second, so they fold into one output line
                              // whose Field joins the changes with commas; OperatingObject is
                              // prefixed with the translated type, e.g. Edit:Order1.
                              q.OperatingForm,
                              q.OperatingType,
                              q.Operator,
                              q.OperatingObject,
                              q.OperatingTime
                          } into g

                          select new
                          {
                              OperatingForm = g.Key.OperatingForm,
                              OperatingType = g.Key.OperatingType,
                              Operator = g.Key.Operator,
                              OperatingObject = g.Key.OperatingType + ":" + g.Key.OperatingObject,
                              OperatingTime = g.Key.OperatingTime,
                              Field = string.Join(",", g.Select(s => { return s.Field + s.OldValve + s.NewValue; }).ToArray())
                          };
                DataTable dtRetval = new DataTable();
                dtRetval.Columns.Add("OperatingForm");
                dtRetval.Columns.Add("OperatingType");
                dtRetval.Columns.Add("Operator");
                dtRetval.Columns.Add("OperatingObject");
                dtRetval.Columns.Add("OperatingTime");
                dtRetval.Columns.Add("Field");
                // This ascending sort sets the final row order, oldest first; the earlier
                // descending sort only fixes the order going into grouping, which OrderBy keeps
                // for equal times.
                qry.ToList().OrderBy(o => o.OperatingTime).ToList().ForEach(q =>
                {
                    dtRetval.Rows.Add(q.OperatingForm, q.OperatingType, q.Operator, q.OperatingObject, q.OperatingTime, q.Field);
                });
                return dtRetval;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
