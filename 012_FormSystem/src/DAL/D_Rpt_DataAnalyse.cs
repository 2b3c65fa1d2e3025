/*
 * Builds and runs T-SQL production reports: completed batch weight per day or per hour from
 * t_MFG_WorkOrderCompletionBarcode, and each material's share of valid weighing records. Each
 * method chooses between the local tables and the PMS database by Veltevex.IntegratedDbMode. In
 * the PMS case rows are also limited by Veltevex.BU_Code and Veltevex.MachineID. The caller's time
 * strings are quote-escaped and placed into the SQL text, the query runs through the class's DB
 * field, and errors are rethrown to the caller rather than logged here.
 */
using System;
using System.Data;
using System.Text;
using FormSystem.Common;
using FormSystem.dbHelper;

namespace FormSystem.DAL
{
    //数据分析
    public class D_Rpt_DataAnalyse
    {
        /// <summary>
        /// A single DB helper is reused by every query of this instance.
        /// </summary>
        DB db = new DB();

        #region 复杂查询
        /// <summary>
        /// 日产量
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="FinishTime"></param>
        /// <returns>名称时间,产量Weight</returns>
        public DataTable GetDayCrop(string StartTime, string FinishTime, bool IsAddVoidValueData = false)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // With this flag set, days that have no completed batches still appear in the
                // result with a weight of 0 instead of being missing.
                if (IsAddVoidValueData)//添加空值数据
                {
                    if (!Veltevex.IntegratedDbMode)
                    {
                        // The batch fills #TMP with one zero row per day from start to end,
                        // inclusive at both ends. It then unions #TMP with the real rows, so
                        // grouping by [Date] adds the real weights onto those zeros; style 23
                        // gives yyyy-mm-dd. For a start at midnight on day 1 and an end at
                        // midnight on day 3, #TMP holds days 1, 2 and 3, while real rows must lie
                        // strictly between the two times. The temp table is dropped at the end of
                        // the same batch.
                        sbSql.AppendLine(string.Format(@"
declare @StartTime DateTime,@EndTime DateTime,@TempTime DATETIME
 set @StartTime = '{0}'
 set @EndTime = '{1}'
 SET @TempTime = @StartTime
    --创建字临时表#TMP
    CREATE TABLE #TMP    (
        [Date] varchar(100),
		[Weight] decimal(15,4)    )
    --将给时间段内的日期插入临时表#TMP
    WHILE(@TempTime BETWEEN @StartTime AND @EndTime)
        BEGIN
            INSERT INTO #TMP VALUES(
                CONVERT(varchar(100), @TempTime,23),0
            )
            SET @TempTime = DATEADD(DAY,1,@TempTime)
        END
    
select [Date],sum(BatchWeight) Weight from ( 
 (select CONVERT(varchar(100), CreateTime,23) [Date],BatchWeight from t_MFG_WorkOrderCompletionBarcode 
 where CreateTime > @StartTime and CreateTime < @EndTime )
 union all
  (SELECT [Date],[Weight] FROM #TMP)
 ) t1 group by [Date] 
 order by [Date] 

DROP TABLE #TMP 
", EscapeSql(StartTime), EscapeSql(FinishTime)));
                    }
                    else
                    {
                        // Integrated mode reads the PMS database and limits rows to the Corp and
                        // MachineID held in Veltevex.
                        sbSql.AppendLine(string.Format(@"
declare @StartTime DateTime,@EndTime DateTime,@TempTime DATETIME
declare @Corp varchar(50),@MachineID int 
set @StartTime = '{0}'
set @EndTime = '{1}'
SET @TempTime = @StartTime
set @Corp='{2}'
set @MachineID ={3}
--创建字临时表#TMP
CREATE TABLE #TMP    (
[Date] varchar(100),
[Weight] decimal(15,4)    )
--将给时间段内的日期插入临时表#TMP
WHILE(@TempTime BETWEEN @StartTime AND @EndTime)
BEGIN
    INSERT INTO #TMP VALUES(
        CONVERT(varchar(100), @TempTime,23),0
    )
    SET @TempTime = DATEADD(DAY,1,@TempTime)
END
    
select [Date],sum(BatchWeight) Weight from 
( 
    select CONVERT(varchar(100), CreateTime,23) [Date],BatchWeight 
    from PMS.dbo.t_MFG_WorkOrderCompletionBarcode 
    where CreateTime > @StartTime and CreateTime < @EndTime
    and Corp=@Corp and MachineID= @MachineID 
    union all
    SELECT [Date],[Weight] FROM #TMP 
) t1 group by [Date] 
order by [Date] 

DROP TABLE #TMP 
", EscapeSql(StartTime), EscapeSql(FinishTime), Veltevex.BU_Code, Veltevex.MachineID));
                    }
                }
                else
                {
                    // Without zero rows, only days that have at least one barcode record appear,
                    // one row per day.
                    if (!Veltevex.IntegratedDbMode)
                    {
                        sbSql.AppendLine(" select [Date],sum(BatchWeight) Weight from ( ");
                        sbSql.AppendLine(" select BatchWeight, CONVERT(varchar(100), CreateTime,23) [Date] from t_MFG_WorkOrderCompletionBarcode ");
                        sbSql.AppendLine(string.Format(" where CreateTime > '{0}' and CreateTime < '{1}' ", EscapeSql(StartTime), EscapeSql(FinishTime)));
                        sbSql.AppendLine(" ) t1 group by [Date] ");
                        sbSql.AppendLine(" order by [Date] ");
                    }
                    else
                    {
                        sbSql.AppendLine(" select [Date],sum(BatchWeight) Weight from ( ");
                        sbSql.AppendLine(" select BatchWeight, CONVERT(varchar(100), CreateTime,23) [Date]  ");
                        sbSql.AppendLine(" from PMS.dbo.t_MFG_WorkOrderCompletionBarcode");
                        sbSql.AppendLine(string.Format(" where CreateTime > '{0}' and CreateTime < '{1}' ", EscapeSql(StartTime), EscapeSql(FinishTime)));
                        // Corp and MachineID come from Veltevex rather than from the caller.
                        sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                        sbSql.AppendLine(" ) t1 group by [Date] ");
                        sbSql.AppendLine(" order by [Date] ");
                    }
                }
                // The result has the columns Date and Weight. Date is text, but the fixed-width
                // yyyy-mm-dd form makes text order the same as time order.
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                // The bare throw passes the original exception and its stack trace on, so callers
                // must handle query failures.
                throw;
            }
        }

        /// <summary>
        /// 小时产量
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="FinishTime"></param>
        /// <returns></returns>
        public DataTable GetHourCrop(string StartTime, string FinishTime, bool IsAddVoidValueData = false)
        {
            // 2014-01-11 10:00   2014-01-11 19:00
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // This uses the same zero-row scheme as the daily report, but it steps by one hour
                // instead of one day.
                if (IsAddVoidValueData)//添加空值数据
                {
                    if (!Veltevex.IntegratedDbMode)
                    {
                        // CONVERT style 120 cut to 13 characters keeps the date and hour, and
                        // appending ':00:00' turns that into the start of the hour. A range from
                        // 10:00 to 19:00 therefore seeds ten zero rows, 10:00:00 through 19:00:00.
                        sbSql.AppendLine(string.Format(@"
declare @StartTime DateTime,@EndTime DateTime,@TempTime DATETIME
set @StartTime = '{0}'
set @EndTime = '{1}'
SET @TempTime = @StartTime
--创建字临时表#TMP
CREATE TABLE #TMP    (
[Date] varchar(100),
[Weight] decimal(15,4)    )
--将给时间段内的日期插入临时表#TMP
WHILE(@TempTime BETWEEN @StartTime AND @EndTime)
BEGIN
    INSERT INTO #TMP VALUES(
        CONVERT(varchar(13), @TempTime,120) + ':00:00' ,0
    )
    SET @TempTime = DATEADD(Hour,1,@TempTime)
END
    
select [Date],sum(BatchWeight) Weight from ( 
 (select CONVERT(varchar(13), CreateTime,120) + ':00:00'  [Date],BatchWeight from t_MFG_WorkOrderCompletionBarcode 
 where CreateTime > @StartTime and CreateTime < @EndTime )
 union all
  (SELECT [Date],[Weight] FROM #TMP)
 ) t1 group by [Date] 
 order by [Date] 

DROP TABLE #TMP 
", EscapeSql(StartTime), EscapeSql(FinishTime)));
                    }
                    else
                    {
                        // The integrated variant reads PMS.dbo and binds Corp and MachineID
                        // through T-SQL variables. Apart from that it matches the local batch.
                        sbSql.AppendLine(string.Format(@"
declare @StartTime DateTime,@EndTime DateTime,@TempTime DATETIME
declare @Corp varchar(50),@MachineID int 
set @StartTime = '{0}'
set @EndTime = '{1}'
SET @TempTime = @StartTime
set @Corp='{2}'
set @MachineID ={3}
--创建字临时表#TMP
CREATE TABLE #TMP    (
[Date] varchar(100),
[Weight] decimal(15,4)    )
--将给时间段内的日期插入临时表#TMP
WHILE(@TempTime BETWEEN @StartTime AND @EndTime)
BEGIN
    INSERT INTO #TMP VALUES(
        CONVERT(varchar(13), @TempTime,120) + ':00:00' ,0
    )
    SET @TempTime = DATEADD(Hour,1,@TempTime)
END
    
select [Date],sum(BatchWeight) Weight from 
( 
    select CONVERT(varchar(13), CreateTime,120) + ':00:00'  [Date],BatchWeight 
    from PMS.dbo.t_MFG_WorkOrderCompletionBarcode 
    where CreateTime > @StartTime and CreateTime < @EndTime 
    and Corp=@Corp and MachineID= @MachineID 
    union all
    SELECT [Date],[Weight] FROM #TMP
) t1 group by [Date] 
order by [Date] 

DROP TABLE #TMP 
", EscapeSql(StartTime), EscapeSql(FinishTime), Veltevex.BU_Code, Veltevex.MachineID));
                    }
                }
                else
                {
                    if (!Veltevex.IntegratedDbMode)
                    {
                        // Here ':00:00' is added after grouping on the 13-character hour text. A
                        // record at 10:37 falls in the group ending in ' 10' and is shown as that
                        // date with 10:00:00, the same label the zero rows use.
                        sbSql.AppendLine(" select [Date] + ':00:00' [Date],sum(BatchWeight) Weight from ( ");
                        sbSql.AppendLine(" select BatchWeight,CONVERT(varchar(13), CreateTime,120) [Date] from t_MFG_WorkOrderCompletionBarcode ");
                        sbSql.AppendLine(string.Format(" where CreateTime > '{0}' and CreateTime < '{1}' ", EscapeSql(StartTime), EscapeSql(FinishTime)));
                        sbSql.AppendLine(" ) t1 group by [Date] ");
                        sbSql.AppendLine(" order by [Date] ");
                    }
                    else
                    {
                        sbSql.AppendLine(" select [Date] + ':00:00' [Date],sum(BatchWeight) Weight from ( ");
                        sbSql.AppendLine(" select BatchWeight,CONVERT(varchar(13), CreateTime,120) [Date]  ");
                        sbSql.AppendLine(" from PMS.dbo.t_MFG_WorkOrderCompletionBarcode");
                        sbSql.AppendLine(string.Format(" where CreateTime > '{0}' and CreateTime < '{1}' ", EscapeSql(StartTime), EscapeSql(FinishTime)));
                        sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                        sbSql.AppendLine(" ) t1 group by [Date] ");
                        sbSql.AppendLine(" order by [Date] ");
                    }
                }
                // The result has the same two columns as the daily report, with one row per hour
                // that has records.
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 原材料消耗分析
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="FinishTime"></param>
        /// <returns></returns>
        public DataTable GetMaterialUseAnalyse(string StartTime, string FinishTime,bool SortByPercent=true)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();

                // Sorting by Weight also sorts by share, because every percent is a weight divided
                // by the same @sum. MaterialNo breaks ties. The chosen clause is placed last in
                // the query text.
                string orderBy = SortByPercent ? " order by Weight,MaterialNo" : " order by MaterialNo";
                if (!Veltevex.IntegratedDbMode)
                {
                    // @sum is the total valid weight in the range, with both bounds inclusive,
                    // unlike the production queries. Each material's weight is then divided by it.
                    // For weights of 30 and 70, Percent is 30.00 and 70.00, and [text] is the
                    // material number, five spaces and '30.00%'. When @sum is 0, the case
                    // expression leaves [text] as just the material number and spaces. This local
                    // variant also joins t_BAS_Parts to add PartName.
                    sbSql.AppendFormat(@"
declare @startTime DateTime,@finishTime DateTime
declare @sum decimal(18,4)
set @startTime='{0}'
set @finishTime='{1}'
select @sum = sum(isnull(WeighingValue,0)) from t_MFG_WeighingRecord
 where IsValid=1 
 and WeighTime>=@startTime and WeighTime<=@finishTime

 -- select MaterialNo,Weight,'[Material NO.]' +MaterialNo + '-[weight]' + convert(varchar(100),Weight) + '-[percent]' + (case @sum when 0 then '' else 
select MaterialNo,PartName,Weight,MaterialNo + '     ' + (case @sum when 0 then '' else 
	convert(varchar(100),Convert(decimal(18,2),Weight * 100.0/@sum)) + '%' end) [text] 
    ,Convert(decimal(18,2),Weight * 100.0/@sum) [Percent]
from (
select MaterialNo ,r.[PartName],sum(isnull(WeighingValue,0)) Weight from t_MFG_WeighingRecord l
left join [dbo].[t_BAS_Parts] r
on l.MaterialNo=r.PartNo
 where IsValid=1 
 and WeighTime>=@startTime and WeighTime<=@finishTime
 group by MaterialNo,r.PartName
 ) t
 {2}", EscapeSql(StartTime), EscapeSql(FinishTime), orderBy);
                }
                else
                {
                    // The PMS variant filters both the total and the per-material sums by Corp and
                    // MachineID, and it returns no PartName column. The order clause is argument
                    // {4} here because Corp and MachineID take {2} and {3}.
                    sbSql.AppendFormat(@"
declare @startTime DateTime,@finishTime DateTime
declare @sum decimal(18,4)
declare @Corp varchar(50),@MachineID int 
set @startTime='{0}'
set @finishTime='{1}'
set @Corp='{2}'
set @MachineID ={3}

select @sum = sum(isnull(WeighingValue,0)) 
from PMS.dbo.t_MFG_WeighingRecord
where IsValid=1
and WeighTime>=@startTime and WeighTime<=@finishTime
and Corp=@Corp and MachineID= @MachineID
  
select MaterialNo,Weight,MaterialNo + '     ' + (case @sum when 0 then '' else 
convert(varchar(100),Convert(decimal(18,2),Weight * 100.0/@sum)) + '%' end) [text] 
,Convert(decimal(18,2),Weight * 100.0/@sum) [Percent]
from (
    select MaterialNo ,sum(isnull(WeighingValue,0)) Weight 
    from PMS.dbo.t_MFG_WeighingRecord
    where IsValid=1
    and WeighTime>=@startTime and WeighTime<=@finishTime
    and Corp=@Corp and MachineID= @MachineID
    group by MaterialNo
 ) t
 {4}", EscapeSql(StartTime), EscapeSql(FinishTime), Veltevex.BU_Code, Veltevex.MachineID, orderBy);
                }

                // Rows come back with MaterialNo, Weight, [text] and [Percent], plus PartName in
                // local mode.
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Doubling single quotes keeps each time string inside its quoted SQL literal. Null passes
        /// through unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion
    }
}
