/*
 * Reads flow records with Speed = 5 from the monthly databases that cover a date range, optionally
 * for one tank, and returns them with the list of databases read. getDBName makes one candidate
 * name per calendar month of the range and keeps only the names that isDBName finds on the server.
 * GetWeightRecord then builds one union all query over those databases. The first database is
 * clipped at the start date and the last at the end date, while middle months are read whole. The
 * combined rows are sorted by TankNo and run through the shared DB field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using FormSystem.dbHelper;

namespace FormSystem.DAL
{
    /// <summary>
    /// 料仓误差分析表
    /// </summary>
    public class D_Rpt_BucketErrorAnalyse
    {
        /// <summary>
        /// One DB helper serves both the database existence checks and the final query of each
        /// call.
        /// </summary>
        private DB db = new DB();

        #region 复杂查询

        /// <summary>
        /// 获取出料重量记录
        /// </summary>
        /// <param name="dateTimeFrom"></param>
        /// <param name="dateTimeTo"></param>
        /// <param name="tankNo"></param>
        /// <returns></returns>
        public Tuple<DataTable, List<string>> GetWeightRecord(DateTime dateTimeFrom, DateTime dateTimeTo, String tankNo)
        {
            try
            {
                //数据库名称
                List<string> DBNameList = getDBName(dateTimeFrom, dateTimeTo);

                #region 查询条件
                // No matching database means there is nothing to read, so an empty table and an
                // empty list come back without running a query.
                if (DBNameList.Count <= 0)
                {
                    return new Tuple<DataTable, List<string>>(new DataTable(), new List<string>());
                }

                StringBuilder queryWhereSB = new StringBuilder();
                if (!string.IsNullOrEmpty(tankNo))
                {
                    // The filter starts with "and" because it is appended after each month's where
                    // clause. The same text is reused for every month.
                    queryWhereSB.AppendLine(string.Format(" and  TankNo = '{0}' ", EscapeSql(tankNo)));
                }


                #endregion

                StringBuilder querySB = new StringBuilder();
                querySB.AppendLine("select * from");
                querySB.AppendLine("(");
                // The first name in the list always opens the query; the where clause that follows
                // depends on how many databases were found.
                querySB.AppendLine(string.Format("select * from {0}.[dbo].[flowrecord] ", DBNameList[0]));
                if (DBNameList.Count == 1)//同一个数据库
                {
                    // With one database both ends of the range apply to it. The end day runs
                    // through 23:59:59 so that whole day is kept.
                    querySB.AppendLine(string.Format(" where  CreateTime >= '{0} 0:00:00' and CreateTime <= '{1} 23:59:59' ", dateTimeFrom.ToString("yyyy-MM-dd"), dateTimeTo.ToString("yyyy-MM-dd")));
                    querySB.AppendLine(" and Speed = 5 ");
                }
                else if (DBNameList.Count >= 2)//跨月，开始月查到月底
                {
                    // The first range ends on the last day of the start month. For a start on the
                    // 15th of a 30-day month, AddDays(1 - 15) goes to the 1st, AddMonths(1) goes
                    // to the 1st of the next month, and AddDays(-1) steps back to the 30th.
                    querySB.Append(string.Format(" where  CreateTime >= '{0} 0:00:00' and CreateTime <= '{1} 23:59:59' ", dateTimeFrom.ToString("yyyy-MM-dd"), dateTimeFrom.AddDays(1 - dateTimeFrom.Day).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd")));
                    querySB.AppendLine(" and Speed = 5 ");
                }
                // The tank filter goes after the first select's conditions. When tankNo is empty
                // this adds only a blank line.
                querySB.AppendLine(queryWhereSB.ToString());
                // Names between the first and the last are full middle months, so they get no date
                // bounds, only the speed and tank filters. With exactly two names this loop does
                // not run.
                for (int i = 1; i < DBNameList.Count - 1; i++)
                {
                    querySB.AppendLine("union all");
                    querySB.AppendLine(string.Format("select * from {0}.[dbo].[flowrecord] ", DBNameList[i]));
                    querySB.AppendLine(" where Speed = 5 ");
                    querySB.AppendLine(queryWhereSB.ToString());
                }
                if (DBNameList.Count >= 2)
                {
                    querySB.AppendLine("union all");
                    querySB.AppendLine(string.Format("select * from {0}.[dbo].[flowrecord] ", DBNameList[DBNameList.Count - 1]));
                    // The last database is read from the first of the end month up to the end
                    // date.
                    querySB.Append(string.Format(" where  CreateTime >= '{0} 0:00:00' and CreateTime <= '{1} 23:59:59' ", (dateTimeTo.ToString("yyyy-MM") + "-01"), dateTimeTo.ToString("yyyy-MM-dd")));
                    querySB.AppendLine(" and Speed = 5 ");
                    querySB.AppendLine(queryWhereSB.ToString());
                }
                // Wrapping all selects in a derived table lets the final order by apply to the
                // combined rows.
                querySB.AppendLine(") a");
                querySB.AppendLine("order by TankNo asc");
                // The database list is returned with the table so the caller can see which monthly
                // databases were read.
                return new Tuple<DataTable, List<string>>(db.ExecuteDataTable(querySB.ToString()), DBNameList);
            }
            catch (Exception ex)
            {
                // Errors are logged and turned into the same empty pair as the no-database case,
                // so the caller gets no exception and cannot tell a failure from an empty range.
                RedisService.Log.GetIns().WriteErrorLog(ex, RedisService.Log.LogType.Server);
                return new Tuple<DataTable, List<string>>(new DataTable(), new List<string>());
            }
        }

        /// <summary>
        /// 根据日期返回数据库名称
        /// </summary>
        /// <param name="dateTimeFrom"></param>
        /// <param name="dateTimeTo"></param>
        /// <returns></returns>
        private List<string> getDBName(DateTime dateTimeFrom, DateTime dateTimeTo)
        {
            List<string> result = new List<string>();

            string str1 = string.Empty, str2 = string.Empty;
            // Months are compared as yyyyMM text. Names take the form Flowrecord_yyyyMM01, and
            // every month of the range is looked up.
            if (dateTimeTo.ToString("yyyyMM") == dateTimeFrom.ToString("yyyyMM"))//同一个月
            {
                str1 = "Flowrecord_" + dateTimeFrom.ToString("yyyyMM") + "01";

                // Only names that exist on the server are kept, so a month with no database adds
                // nothing.
                if (isDBName(str1))
                {
                    result.Add(str1);
                }
            }
            else if (dateTimeTo.ToString("yyyyMM") != dateTimeFrom.ToString("yyyyMM"))
            {
                //跨月

                str1 = "Flowrecord_" + dateTimeFrom.ToString("yyyyMM") + "01";
                if (isDBName(str1))
                {
                    result.Add(str1);
                }

                // The loop starts at the first of the month after the start and stops before the
                // first of the end month. A range from January to April adds February and March
                // here, with January and April added on either side.
                for (DateTime month = dateTimeFrom.Date.AddDays(1 - dateTimeFrom.Day).AddMonths(1); month < dateTimeTo.Date.AddDays(1 - dateTimeTo.Day); month = month.AddMonths(1))
                {
                    string strMid = "Flowrecord_" + month.ToString("yyyyMM") + "01";
                    if (isDBName(strMid))
                    {
                        result.Add(strMid);
                    }
                }

                str2 = "Flowrecord_" + dateTimeTo.ToString("yyyyMM") + "01";
                if (isDBName(str2))
                {
                    result.Add(str2);
                }
            }

            // Names come out in month order. Months without a database are left out rather than
            // raising an error.
            return result;
        }

        /// <summary>
        /// 检查数据库是否存在
        /// </summary>
        /// <param name="strDBName"></param>
        /// <returns></returns>
        private bool isDBName(string strDBName)
        {
            string querySql = string.Format("select COUNT(*) from sys.sysdatabases where name='{0}'", strDBName);
            // A count above zero means a database with that exact name is listed in
            // sys.sysdatabases.
            return (int)db.ExecuteScalar(querySql) > 0;
        }

        private static string EscapeSql(string value)
        {
            // Doubling single quotes keeps the value inside the quoted literal it is formatted
            // into. Null is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion
    }
}
