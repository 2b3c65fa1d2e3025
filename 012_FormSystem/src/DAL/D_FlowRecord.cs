/*
 * Reads flow records that are split across monthly databases named Flowrecord_ followed by year,
 * month and 01. It also reads slope history and the bucket list. getDBName turns a date range into
 * the list of those databases that exist, checking each name with isDBName. GetFlowRecordH runs a
 * union all query over that list and returns the list as well, so GetFlowRecords can query the
 * same databases later. All public methods share one DB field, log any exception through Log and
 * return empty results instead of throwing.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;
using RedisService;
using FormSystem.dbHelper;
using System;

namespace FormSystem.DAL
{

    /// <summary>
    /// 放料记录
    /// </summary>
    public class D_FlowRecord
    {
        /// <summary>
        /// 流量计操作对象
        /// </summary>
        private DB db = new DB();

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="strDBName"></param>
        /// <returns></returns>
        private bool isDBName(string strDBName)
        {
            // Counts rows in sys.sysdatabases with exactly this name, so true means the database
            // exists on the server that the DB field connects to.
            string strSql = string.Format("select COUNT(*) from sys.sysdatabases where name='{0}'", strDBName);
            return ((int)db.ExecuteScalar(strSql)) > 0;
        }

        /// <summary>
        /// 根据日期获取DB名
        /// </summary>
        /// <param name="dateTimeFrom"></param>
        /// <param name="dateTimeTo"></param>
        /// <returns></returns>
        private List<string> getDBName(DateTime dateTimeFrom, DateTime dateTimeTo)
        {
            var dbNameList = new List<string>();
            var dbName = string.Empty;
            var dbName1 = string.Empty;

            // Months are compared as yyyyMM text. A range within one month checks one database.
            // Otherwise it checks the start month, each month between and the end month, in that
            // order. A range from day 20 of month 1 to day 5 of month 4 checks months 1, 2, 3 and
            // 4.
            if (dateTimeTo.ToString("yyyyMM") == dateTimeFrom.ToString("yyyyMM"))
            {
                dbName = "Flowrecord_" + dateTimeFrom.ToString("yyyyMM") + "01";
                if (isDBName(dbName))
                {
                    dbNameList.Add(dbName);
                }
            }
            else if (dateTimeTo.ToString("yyyyMM") != dateTimeFrom.ToString("yyyyMM"))
            {
                dbName = "Flowrecord_" + dateTimeFrom.ToString("yyyyMM") + "01";
                if (isDBName(dbName))
                {
                    dbNameList.Add(dbName);
                }
                // The loop starts at day 1 of the month after dateTimeFrom and stops before day 1
                // of dateTimeTo's month, so it checks only the months strictly between.
                for (var month = new DateTime(dateTimeFrom.Year, dateTimeFrom.Month, 1).AddMonths(1); month < new DateTime(dateTimeTo.Year, dateTimeTo.Month, 1); month = month.AddMonths(1))
                {
                    var dbNameMid = "Flowrecord_" + month.ToString("yyyyMM") + "01";
                    if (isDBName(dbNameMid))
                    {
                        dbNameList.Add(dbNameMid);
                    }
                }
                dbName1 = "Flowrecord_" + dateTimeTo.ToString("yyyyMM") + "01";
                if (isDBName(dbName1))
                {
                    dbNameList.Add(dbName1);
                }
            }

            // A month whose database does not exist is left out of the list.
            return dbNameList;
        }

        /// <summary>
        /// Returns the Speed 5 rows in the day range, together with the database list used, so the
        /// caller can pass that list on to GetFlowRecords.
        /// </summary>
        public Tuple<DataTable, List<string>> GetFlowRecordH(DateTime dateTimeFrom, DateTime dateTimeTo, string workOrderNo, string batch, string tankNo)
        {
            try
            {
                var dbNameList = getDBName(dateTimeFrom, dateTimeTo);

                // When no monthly database exists, it returns an empty table and an empty list
                // without querying.
                if (dbNameList.Count <= 0)
                {
                    return new Tuple<DataTable, List<string>>(new DataTable(), new List<string>());
                }

                StringBuilder sbWhere = new StringBuilder();

                // Each non-empty filter adds an "and" clause, and the same clause text is appended
                // after every part of the union.
                if (!string.IsNullOrEmpty(workOrderNo))
                {
                    sbWhere.AppendLine($" and  WorkOrderNo = '{SqlText(workOrderNo)}' ");
                }
                if (!string.IsNullOrEmpty(batch))
                {
                    sbWhere.AppendLine($" and  Batch = '{SqlText(batch)}' ");
                }
                if (!string.IsNullOrEmpty(tankNo))
                {
                    sbWhere.AppendLine($" and  TankNo = '{SqlText(tankNo)}' ");
                }

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("select * from");
                sb.AppendLine("(");
                //第一个库
                sb.AppendLine($"select * from {dbNameList[0]}.[dbo].[flowrecord] ");
                // With one database, the whole range applies, from 0:00:00 on the start day to
                // 23:59:59 on the end day. With more databases, the first part ends on the last
                // day of dateTimeFrom's month. That day is found by moving to day 1, adding a
                // month and stepping back one day, so a start on day 20 of a 30-day month gives
                // day 30.
                if (dbNameList.Count == 1) //只查询同一月份
                {
                    sb.AppendLine($" where  CreateTime >= '{dateTimeFrom.ToString("yyyy-MM-dd")} 0:00:00' and CreateTime <= '{dateTimeTo.ToString("yyyy-MM-dd")} 23:59:59' ");
                    sb.AppendLine(" and Speed = 5 ");
                }
                else //查询月份不同
                {
                    sb.Append($" where  CreateTime >= '{dateTimeFrom.ToString("yyyy-MM-dd")} 0:00:00' and CreateTime <= '{dateTimeFrom.AddDays(1 - dateTimeFrom.Day).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd")} 23:59:59' ");
                    sb.AppendLine(" and Speed = 5 ");
                }
                sb.AppendLine(sbWhere.ToString());
                // Each middle database uses the full start and end days as its bounds, so its
                // whole month is covered.
                for (int i = 1; i < dbNameList.Count - 1; i++)
                {
                    sb.AppendLine("union all");
                    sb.AppendLine($"select * from {dbNameList[i]}.[dbo].[flowrecord] ");
                    sb.Append($" where  CreateTime >= '{dateTimeFrom.ToString("yyyy-MM-dd")} 0:00:00' and CreateTime <= '{dateTimeTo.ToString("yyyy-MM-dd")} 23:59:59' ");
                    sb.AppendLine(" and Speed = 5 ");
                    sb.AppendLine(sbWhere.ToString());
                }
                //第二个库
                if (dbNameList.Count >= 2)
                {
                    sb.AppendLine("union all");
                    sb.AppendLine($"select * from {dbNameList[dbNameList.Count - 1]}.[dbo].[flowrecord] ");
                    // The last database starts at 0:00:00 on day 1 of dateTimeTo's month.
                    sb.Append($" where  CreateTime >= '{dateTimeTo.ToString("yyyy-MM")}-01 0:00:00' and CreateTime <= '{dateTimeTo.ToString("yyyy-MM-dd")} 23:59:59' ");
                    sb.AppendLine(" and Speed = 5 ");
                    sb.AppendLine(sbWhere.ToString());
                }
                sb.AppendLine(") a");
                // "select *" across the monthly databases needs the flowrecord tables to have the same
                // column layout in every monthly database.
                sb.AppendLine("order by WorkOrderNo, Batch, TankNo asc");
                return new Tuple<DataTable, List<string>>(db.ExecuteDataTable(sb.ToString()), dbNameList);
            }
            catch (Exception ex)
            {
                // Errors are logged and returned as an empty table and an empty list, so callers
                // see the same result as for no data.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NLog);
                return new Tuple<DataTable, List<string>>(new DataTable(), new List<string>());
            }
        }

        /// <summary>
        /// 放料记录
        /// </summary>
        /// <param name="workOrderNo"></param>
        /// <param name="batch"></param>
        /// <param name="tankNo"></param>
        /// <returns></returns>
        public DataTable GetFlowRecords(string workOrderNo, string batch, string tankNo, List<string> dbNameList)
        {
            try
            {
                // Queries every database in the list from GetFlowRecordH using only the optional
                // text filters, with no time or Speed limit.
                if (dbNameList.Count <= 0)
                {
                    return (new DataTable());
                }

                StringBuilder sbWhere = new StringBuilder();
                // "where 1 = 1" lets every optional filter start with "and".
                sbWhere.AppendLine(" where  1 = 1 ");
                if (!string.IsNullOrEmpty(workOrderNo))
                {
                    sbWhere.AppendLine($" and  WorkOrderNo = '{SqlText(workOrderNo)}' ");
                }
                if (!string.IsNullOrEmpty(batch))
                {
                    sbWhere.AppendLine($" and  Batch = '{SqlText(batch)}' ");
                }
                if (!string.IsNullOrEmpty(tankNo))
                {
                    sbWhere.AppendLine($" and  TankNo = '{SqlText(tankNo)}' ");
                }

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("select ID, WorkOrderNo, Batch, TankNo,Speed,SpeedGUID, SetValue, Frequency, BatchSecond, RealTimeValue,TableValueDateTime from");
                sb.AppendLine("(");
                //第一个库
                sb.AppendLine($" select ID, WorkOrderNo, Batch, TankNo,Speed,SpeedGUID, SetValue, Frequency, BatchSecond, RealTimeValue,TableValueDateTime from {dbNameList[0]}.[dbo].[flowrecord] ");
                sb.AppendLine(sbWhere.ToString());
                //第二个库
                for (int i = 1; i < dbNameList.Count; i++)
                {
                    sb.AppendLine("union all");
                    sb.AppendLine($" select ID, WorkOrderNo, Batch, TankNo,Speed,SpeedGUID, SetValue, Frequency, BatchSecond, RealTimeValue,TableValueDateTime from {dbNameList[i]}.[dbo].[flowrecord] ");
                    sb.AppendLine(sbWhere.ToString());
                }
                sb.AppendLine(") a");

                // The merged rows from all databases are sorted together by BatchSecond.
                sb.AppendLine("order by BatchSecond asc");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NLog);
                return new DataTable();
            }
        }

        /// <summary>
        /// 放料速率斜率
        /// </summary>
        /// <returns></returns>
        public DataTable GetFrequencySlopeHistorys(string workOrderNo, string batch, string tankNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Reads FrequencySlopeHistory from the connected database rather than the monthly
                // ones. With no filters given it returns every row, ordered by id.
                sb.AppendLine(" select ID, WorkOrderNo, Batch, TankNo, Speed, Frequency, Slope, IsRun, SlopePercent,CreateTime from FrequencySlopeHistory ");
                sb.AppendLine(" where  1 = 1 ");

                if (!string.IsNullOrEmpty(workOrderNo))
                {
                    sb.AppendLine($" and  WorkOrderNo = '{SqlText(workOrderNo)}' ");
                }
                if (!string.IsNullOrEmpty(batch))
                {
                    sb.AppendLine($" and  Batch = '{SqlText(batch)}' ");
                }
                if (!string.IsNullOrEmpty(tankNo))
                {
                    sb.AppendLine($" and  TankNo = '{SqlText(tankNo)}' ");
                }
                sb.AppendLine(" order by id ");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NLog);
                return new DataTable();
            }
        }

        /// <summary>
        /// 获取料仓列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetBuckets()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // BucketPart joins BucketNo and PartNo with a dash, so bucket B01 with part P9
                // gives B01-P9. Buckets whose PartNo is empty or null are left out.
                sb.AppendLine(" select [BucketNo] ,[BucketNo] + '-' + [PartNo] [BucketPart]");
                sb.AppendLine(" from t_BAS_Buckets");
                sb.AppendLine(" where PartNo !='' and PartNo is not null");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.NLog);
                return new DataTable();
            }
        }

        /// <summary>
        /// 转义SQL文本中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Every caller in this class passes only strings that passed an IsNullOrEmpty check,
            // and each single quote is doubled.
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
