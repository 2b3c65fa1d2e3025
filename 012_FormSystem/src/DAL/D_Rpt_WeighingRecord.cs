/*
 * Builds report queries over weighing, stock, scale-check and shift tables as SQL text and returns
 * what ExecuteDataTable or Query gives back for that text. Most methods pick between two table
 * layouts by Veltevex.IntegratedDbMode; the integrated branch reads other databases and adds Corp
 * and MachineID filters from Veltevex.BU_Code and Veltevex.MachineID. String arguments go through
 * SqlText before being placed between quotes, and several queries scale stored weights by 1000.
 * The class holds no state, so calls are independent except within GetWeighingRecord, where a
 * first query finds the material columns that a second query pivots on.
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
    public class D_Rpt_WeighingRecord
    {
		/// <summary>
		/// Doubles each single quote so a value placed between quotes in the SQL keeps its quotes
		/// as text, e.g. ab'c becomes ab''c. Null stays null, and String.Format renders null as
		/// empty, so a null filter turns a pattern like '%{0}%' into '%%', which matches any
		/// non-null value.
		/// </summary>
		private static string SqlText(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Runs two queries in order. The first fills dt, passed by ref, with the distinct
		/// bracketed material numbers and their channels, sorted by channel. The second pivots the
		/// same filtered rows into one row per WorkOrderNo and Batch with one column per material.
		/// Each cell holds the weight times 1000 with one decimal, a '|' and the IsError flag. A
		/// blank FromTime drops the time filter entirely.
		/// </summary>
		public DataTable GetWeighingRecord(string WorkOrderNo, string FromTime, string ToTime,ref DataTable dt)		
		{
			try
			{
				DB mydb = new DB();
				StringBuilder sb = new StringBuilder();
				// MaterialNo comes back already wrapped in brackets, and empty material numbers
				// are excluded. The work order is matched as a substring.
				sb.AppendFormat("select distinct '['+MaterialNo+']' as MaterialNo,ChannelNo from t_MFG_WeighingRecord where WorkOrderNo like '%{0}%' and MaterialNo<>''",SqlText(WorkOrderNo));
				if (!String.IsNullOrWhiteSpace(FromTime))
				{
					// Both bounds are inclusive. ToTime is used only when FromTime has text.
					sb.AppendFormat(" and WeighTime>='{0}' and WeighTime<='{1}'",SqlText(FromTime),SqlText(ToTime));
				}
				// Channel order here becomes the left-to-right order of the pivot columns, because
				// the list is built from these rows in turn.
				sb.Append(" order by ChannelNo");

				dt = mydb.ExecuteDataTable(sb.ToString());

				List<string> list = new List<string>();
				foreach (DataRow dr in dt.Rows)
				{
					string name = dr["MaterialNo"].ToString();
					// Strips the brackets the query added and doubles any ']' so the name stays a
					// valid bracketed identifier. For example, "[A]1]" gives Substring(1,3) =
					// "A]1", then "A]]1", then "[A]]1]".
					list.Add("[" + name.Substring(1, name.Length - 2).Replace("]", "]]") + "]");
				}
				// For example "[M1],[M2]"; the same text serves as the select list and as the
				// PIVOT IN list.
				string col_a = String.Join(",", list);
				// An empty IN list is not valid T-SQL. With no materials, a query with a false
				// WHERE returns an empty table that still has the WorkOrderNo and Batch columns.
				if (list.Count == 0)
				{
					return mydb.ExecuteDataTable("select WorkOrderNo,Batch from t_MFG_WeighingRecord where 1=0");
				}
				
				// The builder is reused. Without Clear, the pivot text would be appended to the
				// first query.
				sb.Clear();
				sb.AppendFormat("select WorkOrderNo,Batch,{0} from (select WorkOrderNo,Batch,MaterialNo, ",col_a);
				// For example, WeighingValue 0.12345 times 1000 is 123.45, the cast to
				// DECIMAL(10,1) gives 123.5, and IsError 0 makes the cell "123.5|0". MAX works on
				// these strings, so if several records share a work order, batch and material, the
				// cell keeps the greatest string.
				sb.AppendFormat(" CAST(CAST(WeighingValue*1000 AS DECIMAL(10,1)) AS VARCHAR)+'|'+CAST(IsError AS varchar) WeighingValue from t_MFG_WeighingRecord where WorkOrderNo like '%{0}%' and MaterialNo<>''", SqlText(WorkOrderNo));
				if (!String.IsNullOrWhiteSpace(FromTime))
				{
					// This repeats the first query's filters, so the pivot columns and the rows
					// cover the same set of records.
					sb.AppendFormat(" and WeighTime>='{0}' and WeighTime<='{1}'", SqlText(FromTime), SqlText(ToTime));
				}
				// PIVOT groups by the columns left over after MaterialNo and WeighingValue, which
				// here are WorkOrderNo and Batch.
				sb.AppendFormat(") p Pivot(MAX(WeighingValue) For MaterialNo in ({0})) AS pvt order by WorkOrderNo,Batch",col_a);

				return mydb.ExecuteDataTable(sb.ToString());
			}
			catch
			{
				throw;
			}
		}

        /// <summary>
        /// Calls a stored procedure and returns its DataSet. Both times are cut to minute
        /// precision, and the page size argument is always 1. The non-integrated call passes
        /// FormulaName. The integrated call passes BU_Code and MachineID in its place, with
        /// MachineID unquoted.
        /// </summary>
        public DataSet GetWeighingRecord2(string WorkOrderNo, DateTime FromTime, DateTime ToTime,string FormulaCode,string FormulaName)
        {
            try
            {
                int iPagesize = 1;
                DB mydb = new DB();
                StringBuilder sb = new StringBuilder();
				if (!Veltevex.IntegratedDbMode)
				{
					sb.AppendFormat("EXEC p_GetWeighingRecord '{0}','{1}','{2}',{3},'{4}','{5}'", SqlText(WorkOrderNo), FromTime.ToString("yyyy-MM-dd HH:mm"), ToTime.ToString("yyyy-MM-dd HH:mm"), iPagesize, SqlText(FormulaCode), SqlText(FormulaName));
				}
				else
				{
					sb.AppendFormat("EXEC p_IGetWeighingRecord '{0}','{1}','{2}',{3},'{4}','{5}',{6}", SqlText(WorkOrderNo), FromTime.ToString("yyyy-MM-dd HH:mm"), ToTime.ToString("yyyy-MM-dd HH:mm"), iPagesize, SqlText(FormulaCode), Veltevex.BU_Code,Veltevex.MachineID);
				}
                return mydb.Query(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns manual weighings, meaning rows whose WorkOrderNo is the literal 'ManualWeighed',
        /// between two inclusive bounds. Weights are shown times 1000, and a null weight counts as
        /// 0. The integrated branch reads the PMS database and restricts by Corp and MachineID.
        /// </summary>
        public DataTable GetManualWeighingRecord( DateTime From, DateTime To)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
				// DateFormatConst.DBDateTimeFormat is shared with the scale-check and
				// print-barcode queries. A change there alters all of their filters.
				string fromDate = From.ToString(DateFormatConst.DBDateTimeFormat);
				string toDate = To.ToString(DateFormatConst.DBDateTimeFormat);
				if (!Veltevex.IntegratedDbMode)
				{
					sb.AppendLine(" SELECT [MaterialNo],isnull([WeighingValue],0)*1000 WeighingValue,[WeighTime] ");
					sb.AppendLine(" FROM [AWS_V5].[dbo].[t_MFG_WeighingRecord] where WorkOrderNo = 'ManualWeighed'");
					sb.AppendLine(String.Format(" and WeighTime>='{0}' and WeighTime<='{1}'",fromDate, toDate));
				}
				else
				{
					sb.AppendLine(" SELECT [MaterialNo],isnull([WeighingValue],0)*1000 WeighingValue,[WeighTime] ");
					sb.AppendLine(" FROM [PMS].[dbo].[t_MFG_WeighingRecord] where WorkOrderNo = 'ManualWeighed'");
					sb.AppendLine(String.Format(" and WeighTime>='{0}' and WeighTime<='{1}'", fromDate, toDate));
					sb.AppendLine(String.Format(" and Corp='{0}' and MachineID={1}",Veltevex.BU_Code, Veltevex.MachineID));
				}

                return new DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
		/// <summary>
		/// In the non-integrated layout, runs p_GetWeighingRecordAndStock with the work order and
		/// the value of Veltevex.MachineNum(), appended unquoted.
		/// </summary>
		public DataTable GetWordOrderCost(string WorkOrderNo)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				if (!Veltevex.IntegratedDbMode)
				{
					sb.AppendFormat("exec p_GetWeighingRecordAndStock '{0}',{1}",SqlText(WorkOrderNo), Veltevex.MachineNum());
				}
				return new DB().ExecuteDataTable(sb.ToString());
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Starts from completion barcodes that begin with batchBarcode, since the LIKE has only a
		/// trailing '%'. It joins each barcode to the weighing records of its work order and batch,
		/// giving one row per material channel. It then attaches the material barcode recorded for
		/// that channel. Batch weight and weighing value are scaled by 1000.
		/// </summary>
		public DataSet GetWeighingBarcode(string batchBarcode)
		{
			try
			{
				// Formatted into the SQL as the literal 1000 and multiplied against both weight
				// columns.
				decimal dec = 1000;
				StringBuilder sb = new StringBuilder();
				if (!Veltevex.IntegratedDbMode)
				{
					sb.AppendLine(string.Format(" select w.WorkOrderNo,w.Batch,w.BatchWeight*{0} BatchWeight,w.Barcode,w.MaterialNo,b.WeighingValue*{0} WeighingValue", dec));
					sb.AppendLine(" ,b.Barcode as MaterialBarcode,w.CreateTime from ");
					sb.AppendLine(" 	(SELECT l.[id] ");
					sb.AppendLine("       ,l.[WorkOrderNo] ");
					sb.AppendLine("       ,l.[Batch] ");
					sb.AppendLine("       ,l.[BatchWeight] ");
					sb.AppendLine("       ,l.[Barcode] ");
					sb.AppendLine("       ,l.[CreateTime] ");
					sb.AppendLine( "	  ,r2.ChannelNo ");
					sb.AppendLine("	  ,r2.MaterialNo ");
					sb.AppendLine("	  ,r2.WeighingValue ");
					sb.AppendLine("    FROM [dbo].[t_MFG_WorkOrderCompletionBarcode] l ");
					sb.AppendLine("   left join [dbo].[t_MFG_WeighingRecord]  r2 ");
					// This left join keeps completion barcodes that have no weighing records;
					// their material columns come back null.
					sb.AppendLine("   on l.WorkOrderNo=r2.WorkOrderNo " );
					sb.AppendLine("   and l.Batch=r2.Batch ");
					sb.AppendLine(string.Format("   where l.Barcode like '{0}%') w ", SqlText(batchBarcode)));
					sb.AppendLine("   left join [dbo].[t_MFG_WeighingRecordBarcode] b ");
					sb.AppendLine("   on w.WorkOrderNo=b.WorkOrderNo " );
					sb.AppendLine("   and w.Batch=b.Batch " );
					sb.AppendLine("   and w.ChannelNo=b.ChannelNo " );
					// IsValid sits in the ON clause rather than the WHERE clause. A missing or
					// invalid material barcode therefore leaves nulls instead of removing the
					// outer row.
					sb.AppendLine("   and b.IsValid=1");
					sb.AppendLine("   order by w.WorkOrderNo,w.MaterialNo,w.Batch ");
				}
				else
				{
					sb.AppendLine(string.Format(" select w.WorkOrderNo,w.Batch,w.BatchWeight*{0} BatchWeight,w.Barcode,w.MaterialNo,b.WeighingValue*{0} WeighingValue", dec));
					sb.AppendLine(" ,b.Barcode as MaterialBarcode,w.CreateTime from ");
					sb.AppendLine(" 	(SELECT l.[id] ");
					sb.AppendLine("       ,l.[WorkOrderNo] ");
					sb.AppendLine("       ,l.[Batch] ");
					sb.AppendLine("       ,l.[BatchWeight] ");
					sb.AppendLine("       ,l.[Barcode] ");
					sb.AppendLine("       ,l.[CreateTime] ");
					sb.AppendLine("	  ,r2.ChannelNo ");
					sb.AppendLine("	  ,r2.MaterialNo ");
					sb.AppendLine("	  ,r2.WeighingValue ");
					// Corp and MachineID are carried out of the subquery so the outer join can
					// match on them.
					sb.AppendLine("	  ,l.Corp,l.MachineID");
					sb.AppendLine("    FROM PMS.[dbo].[t_MFG_WorkOrderCompletionBarcode] l ");
					sb.AppendLine("   left join PMS.[dbo].[t_MFG_WeighingRecord]  r2 ");
					sb.AppendLine("   on l.WorkOrderNo=r2.WorkOrderNo ");
					sb.AppendLine("   and l.Batch=r2.Batch ");
					// In this layout, only valid weighing records are joined, and they must belong
					// to the same Corp and MachineID as the barcode.
					sb.AppendLine("   and r2.Corp = l.Corp and r2.MachineID = l.MachineID and r2.IsValid=1");
					sb.AppendLine(string.Format("   where l.Barcode like '{0}%' ", SqlText(batchBarcode)));
					sb.AppendLine(string.Format(" 	and l.Corp='{0}' and l.MachineID={1}",Veltevex.BU_Code, Veltevex.MachineID));
					sb.AppendLine("   ) w");
					sb.AppendLine("   left join PMS.[dbo].[t_MFG_WeighingRecordBarcode] b ");
					sb.AppendLine("   on w.WorkOrderNo=b.WorkOrderNo ");
					sb.AppendLine("   and w.Batch=b.Batch ");
					sb.AppendLine("   and w.ChannelNo=b.ChannelNo ");
					sb.AppendLine("   and b.IsValid=1");
					sb.AppendLine("   and b.Corp= w.Corp and b.MachineID=w.MachineID");
					sb.AppendLine("   order by w.WorkOrderNo,w.MaterialNo,w.Batch ");
				}
				return new DB().Query(sb.ToString());
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Lists bucket stock entries created between two inclusive bounds, with times to the
		/// second, whose material number contains MaterialNo. The weight prefers the barcode's
		/// UnitBarcodeWeight and falls back to the stock Qty when no barcode row matches. The
		/// integrated branch reads LineInventory and restricts by Corp and MachineID.
		/// </summary>
		public DataTable GetStockInRecord(string MaterialNo, DateTime FromTime, DateTime ToTime)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				if (!Veltevex.IntegratedDbMode)
				{
					sb.AppendLine("select BucketNo,t1.MaterialNo,ISNULL(t2.UnitBarcodeWeight,t1.Qty) UnitBarcodeWeight,t1.Barcode,t1.CreateTime,t2.ExpirationDate,t2.LotNo  ");
					sb.AppendLine(" from t_BAS_BucketStock t1 left join t_BAS_MaterialBarcode t2 on t1.Barcode=t2.Barcode");
					// AppendFormat adds no line break. The previous AppendLine supplies it, and
					// the integrated filter that follows starts with a space.
					sb.AppendFormat("where t1.CreateTime>='{0}' and t1.CreateTime<='{1}' and t1.MaterialNo like '%{2}%'", FromTime.ToString("yyyy-MM-dd HH:mm:ss"), ToTime.ToString("yyyy-MM-dd HH:mm:ss"), SqlText(MaterialNo));
				}
				else
				{
					sb.AppendLine("select BucketNo,t1.MaterialNo,ISNULL(t2.UnitBarcodeWeight,t1.Qty) UnitBarcodeWeight,t1.Barcode,t1.CreateTime,t2.ExpirationDate,t2.LotNo  ");
					sb.AppendLine(" from LineInventory.dbo.t_BAS_BucketStock t1 left join LineInventory.dbo.t_BAS_MaterialBarcode t2 on t1.Barcode=t2.Barcode");
					sb.AppendFormat("where t1.CreateTime>='{0}' and t1.CreateTime<='{1}' and t1.MaterialNo like '%{2}%'", FromTime.ToString("yyyy-MM-dd HH:mm:ss"), ToTime.ToString("yyyy-MM-dd HH:mm:ss"), SqlText(MaterialNo));
					sb.AppendLine(String.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
				}
				return new DB().ExecuteDataTable(sb.ToString());
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Sends one T-SQL batch that collects the distinct "MaterialNo-PartName" labels in range
		/// into #T1. From them it builds three column lists, then runs dynamic SQL that pivots
		/// summed weight times 1000 per time bucket, with a Total column. The range runs from 00:00
		/// of From up to, but excluding, 00:00 of the day after To, so the whole of To's day is
		/// included.
		/// </summary>
		public DataTable GetMicroMaterialRecord(DateTime From, DateTime To,int iType,string MaterialNo)
		{
			try
			{
				DB mydb = new DB();
				string fromDate = From.ToString("yyyy-MM-dd 00:00:00");
				string toDate = To.AddDays(1).ToString("yyyy-MM-dd 00:00:00");
				string strSearchType = "";
				// iType 0 buckets by year, 1 by year-month, and any other value by year-month-day.
				// The parts are not zero-padded, so month 5 gives a label ending in "-5".
				if(iType==0)
				{
					strSearchType= " convert(nvarchar(4),year([WeighTime])) ";
				}
				else if(iType==1)
				{
					// The quotes are doubled because this text ends up inside the @selectSQL
					// string literal, where ''-'' becomes '-'.
					strSearchType = " convert(nvarchar(4),year([WeighTime]))+''-''+convert(nvarchar(2),month([WeighTime])) ";
				}
				else
				{
					strSearchType= " convert(nvarchar(4),year([WeighTime]))+''-''+convert(nvarchar(2),month([WeighTime]))+''-''+convert(nvarchar(2),day([WeighTime])) ";
				}
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(" DECLARE @ColName varchar(4000) ");
				sb.AppendLine(" DECLARE @ColNames varchar(4000) ");
				sb.AppendLine(" DECLARE @ColNameAdd varchar(4000) ");
				sb.AppendLine(" DECLARE @selectSQL nvarchar(4000) ");
				sb.AppendLine(" DECLARE @dtFrom varchar(20) ");
				sb.AppendLine(" DECLARE @dtTo varchar(20) ");
				sb.AppendLine(" DECLARE @MaterialNo nvarchar(50) ");
				sb.AppendLine(" BEGIN ");
				// NOCOUNT keeps row-count messages out of the result. XACT_ABORT makes a runtime
				// error roll back the open transaction.
				sb.AppendLine("     SET NOCOUNT ON; ");
				sb.AppendLine("     SET XACT_ABORT ON; ");

				sb.AppendLine("     SET @ColName='' ");
				sb.AppendLine("     SET @ColNames='' ");
				sb.AppendLine("     SET @ColNameAdd='' ");
				sb.AppendLine("     SET @selectSQL='' ");
				sb.AppendLine(string.Format(" set @dtFrom='{0}' ", fromDate));
				sb.AppendLine(string.Format(" set @dtTo='{0}' ", toDate));
				// Only the material filter is user text, so it goes through SqlText. The dates
				// come from the fixed format above.
				sb.AppendLine(string.Format(" set @MaterialNo='{0}' ", SqlText(MaterialNo)));
				sb.AppendLine("     BEGIN TRAN ");
				if (!Veltevex.IntegratedDbMode)
				{
					sb.AppendLine("         BEGIN ");
					// The label expression matches the one in the pivot's inner query, so the
					// collected labels equal the pivot values. The text 'NULL' stands in when no
					// part matches.
					sb.AppendLine("             select distinct t1.MaterialNo+'-'+ISNULL(t2.PartName,'NULL') AS MaterialNo into #T1 from [AWS_V5].[dbo].[t_MFG_WeighingRecord] t1 left join [AWS_V5].[dbo].[t_BAS_Parts] t2 on t1.MaterialNo=t2.PartNo  ");
					sb.AppendLine("             where [MaterialNo] like '%'+ @MaterialNo +'%' and [WeighTime]>=@dtFrom and [WeighTime]<@dtTo ");
					// These three statements build lists by concatenating across rows. For labels
					// A-x and B-y: @ColName is "[A-x],[B-y],", @ColNames is "ISNULL([A-x],0)
					// [A-x],ISNULL([B-y],0) [B-y],", and @ColNameAdd is
					// "ISNULL([A-x],0)+ISNULL([B-y],0)+".
					sb.AppendLine("             select @ColName=@ColName+'['+REPLACE(MaterialNo,']',']]')+'],' from #T1 order by [MaterialNo] ");
					sb.AppendLine("             select @ColNames=@ColNames+'ISNULL('+'['+REPLACE(MaterialNo,']',']]')+'],'+'0) '+'['+REPLACE(MaterialNo,']',']]')+']'+',' from #T1 order by [MaterialNo] ");
					sb.AppendLine("             select @ColNameAdd=@ColNameAdd+'ISNULL('+'['+REPLACE(MaterialNo,']',']]')+'],'+'0)'+'+' from #T1 order by [MaterialNo] ");
					sb.AppendLine("             truncate table #T1 ");
					sb.AppendLine("             drop table #T1 ");
					sb.AppendLine("         END ");
					// Each trim removes only the trailing ',' or '+' left by the concatenation.
					// The '<>' check avoids LEFT with a negative length on an empty list.
					sb.AppendLine("         if(@ColName<>'') set @ColName=LEFT(@ColName,LEN(@ColName)-1) ");
					sb.AppendLine("         if(@ColNames<>'') set @ColNames=LEFT(@ColNames,LEN(@ColNames)-1) ");
					sb.AppendLine("         if(@ColNameAdd<>'') set @ColNameAdd=left(@ColNameAdd,LEN(@ColNameAdd)-1) ");
					sb.AppendLine("         BEGIN ");
					// The string literal opened here runs to the closing quote on the "order by"
					// line, and everything between is dynamic SQL text. Total adds every material
					// column, counting missing values as 0.
					sb.AppendLine("             set @selectSQL='select ConsumptionTime,'+@ColNames+', '+@ColNameAdd+' Total from   ");
					sb.AppendLine("             ( ");
					sb.AppendLine(string.Format("             SELECT {0} as ConsumptionTime,MaterialNo+''-''+ISNULL(PartName,''NULL'') as MaterialNo,sum(cast([WeighingValue]*1000 as float)) as ConsumptionWeight FROM [AWS_V5].[dbo].[t_MFG_WeighingRecord] t1 ", strSearchType));
					sb.AppendLine("             left join [AWS_V5].[dbo].[t_BAS_Parts] t2 on t1.MaterialNo=t2.PartNo   ");
					// @MaterialNo has its quotes doubled again because it is spliced into the
					// dynamic literal. The dates are wrapped in ''' so they become quoted literals
					// inside it. These filters repeat those of the #T1 step, so the pivot columns
					// and the rows match.
					sb.AppendLine(string.Format("             where [MaterialNo] like ''%'+REPLACE(@MaterialNo,'''','''''')+'%'' and [WeighTime]>='''+@dtFrom+''' and [WeighTime]<'''+@dtTo+''' group by {0},MaterialNo+''-''+ISNULL(PartName,''NULL'')  ", strSearchType));
					sb.AppendLine("             ) p ");
					sb.AppendLine("             Pivot(SUM([ConsumptionWeight]) For [MaterialNo] in ('+@ColName+')) AS pvt ");
					sb.AppendLine("             order by [ConsumptionTime]' ");
					sb.AppendLine("         END ");
					// With no labels the PIVOT IN list would be empty. In that case a
					// MaterialNo-only query filtered on [id]<0 runs instead.
					sb.AppendLine("         if @ColName='' or @ColNameAdd='' ");
					sb.AppendLine("             BEGIN ");
					sb.AppendLine("                 set @selectSQL='select MaterialNo from [AWS_V5].[dbo].[t_MFG_WeighingRecord] where [id]<0' ");
					sb.AppendLine("             END ");
					sb.AppendLine("         EXEC sp_executesql @selectSQL ");
				}
				else
				{
					// @Corp is a quoted string and @MachineID an unquoted number. Both are reused
					// inside the dynamic text below.
					sb.AppendLine(" DECLARE @Corp varchar(50) ");
					sb.AppendLine(" DECLARE @MachineID int ");
					sb.AppendLine(string.Format(" set @Corp='{0}' ", Veltevex.BU_Code));
					sb.AppendLine(string.Format(" set @MachineID={0} ", Veltevex.MachineID));
					sb.AppendLine("         BEGIN ");
					sb.AppendLine("             select distinct t1.MaterialNo+'-'+ISNULL(t2.PartName,'NULL') AS MaterialNo into #T1   ");
					sb.AppendLine("             from [PMS].[dbo].[t_MFG_WeighingRecord] t1 ");
					sb.AppendLine("             left join [LineInventory].[dbo].[t_BAS_Parts] t2 on t1.MaterialNo=t2.PartNo");
					sb.AppendLine("             where [MaterialNo] like '%'+ @MaterialNo +'%' and [WeighTime]>=@dtFrom and [WeighTime]<@dtTo ");
					// Unlike the other branch, only valid records are counted here, both when
					// collecting labels and when summing.
					sb.AppendLine("             and t1.IsValid=1");
					sb.AppendLine("             and t1.Corp=@Corp and t1.MachineID=@MachineID");
					sb.AppendLine("             select @ColName=@ColName+'['+REPLACE(MaterialNo,']',']]')+'],' from #T1 order by [MaterialNo] ");
					sb.AppendLine("             select @ColNames=@ColNames+'ISNULL('+'['+REPLACE(MaterialNo,']',']]')+'],'+'0) '+'['+REPLACE(MaterialNo,']',']]')+']'+',' from #T1 order by [MaterialNo] ");
					sb.AppendLine("             select @ColNameAdd=@ColNameAdd+'ISNULL('+'['+REPLACE(MaterialNo,']',']]')+'],'+'0)'+'+' from #T1 order by [MaterialNo] ");
					sb.AppendLine("             truncate table #T1 ");
					sb.AppendLine("             drop table #T1 ");
					sb.AppendLine("         END ");
					sb.AppendLine("         if(@ColName<>'') set @ColName=LEFT(@ColName,LEN(@ColName)-1) ");
					sb.AppendLine("         if(@ColNames<>'') set @ColNames=LEFT(@ColNames,LEN(@ColNames)-1) ");
					sb.AppendLine("         if(@ColNameAdd<>'') set @ColNameAdd=left(@ColNameAdd,LEN(@ColNameAdd)-1) ");
					sb.AppendLine("         BEGIN ");
					sb.AppendLine("             set @selectSQL='select ConsumptionTime,'+@ColNames+', '+@ColNameAdd+' Total from   ");
					sb.AppendLine("             ( ");
					sb.AppendLine(string.Format("           SELECT {0} as ConsumptionTime,MaterialNo+''-''+ISNULL(PartName,''NULL'') as MaterialNo,sum(cast([WeighingValue]*1000 as float)) as ConsumptionWeight  ", strSearchType));
					sb.AppendLine("             FROM [PMS].[dbo].[t_MFG_WeighingRecord] t1");
					sb.AppendLine("             left join [LineInventory].[dbo].[t_BAS_Parts] t2 on t1.MaterialNo=t2.PartNo   ");
					sb.AppendLine("             where [MaterialNo] like ''%'+REPLACE(@MaterialNo,'''','''''')+'%'' and [WeighTime]>='''+@dtFrom+''' and [WeighTime]<'''+@dtTo+'''   ");
					sb.AppendLine("             and t1.IsValid=1");
					// @MachineID is cast to varchar before concatenation. Adding an int to a
					// string in T-SQL would try to convert the string to a number and fail.
					sb.AppendLine("             and t1.Corp=''' + @Corp + ''' and t1.MachineID=' + cast(@MachineID as varchar(10)) +'");
					sb.AppendLine(string.Format("             group by {0},MaterialNo+''-''+ISNULL(PartName,''NULL'')", strSearchType));
					sb.AppendLine("             ) p ");
					sb.AppendLine("             Pivot(SUM([ConsumptionWeight]) For [MaterialNo] in ('+@ColName+')) AS pvt ");
					sb.AppendLine("             order by [ConsumptionTime]' ");
					sb.AppendLine("         END ");
					sb.AppendLine("         if @ColName='' or @ColNameAdd='' ");
					sb.AppendLine("             BEGIN ");
					sb.AppendLine("                 set @selectSQL='select MaterialNo from [PMS].[dbo].[t_MFG_WeighingRecord] where [id]<0 ");
					sb.AppendLine("                 and IsValid=1 ");
					// The fallback query carries the same Corp and MachineID restriction, spliced
					// in the same way.
					sb.AppendLine("                 and Corp=''' + @Corp + ''' and MachineID=' + cast(@MachineID as varchar(10)) +''");
					sb.AppendLine("             END ");
					sb.AppendLine("         EXEC sp_executesql @selectSQL ");
				}
				// COMMIT is reached only if the dynamic query succeeds. With XACT_ABORT on, an
				// error ends the batch and rolls back first.
				sb.AppendLine("     COMMIT TRAN ");
				sb.AppendLine(" END ");

				return mydb.ExecuteDataTable(sb.ToString());

			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Returns empty-bucket scale checks whose EndTime lies strictly between the bounds.
		/// IsError is 'Y' only when RealValue falls outside StandardValue plus or minus Tolerance,
		/// and the edges count as 'N': with standard 100 and tolerance 2, 102 gives 'N' and 102.1
		/// gives 'Y'. DENSE_RANK gives rows with the same EndTime the same RecordNo. The integrated
		/// version ranks within Corp and MachineID and adds those columns.
		/// </summary>
		public DataTable GetScaleCheckRecord(DateTime From, DateTime To)
		{
			try
			{
				DB mydb = new DB();
				StringBuilder sb = new StringBuilder();
				string fromDate = From.ToString(DateFormatConst.DBDateTimeFormat);
				string toDate = To.ToString(DateFormatConst.DBDateTimeFormat);
				if (!Veltevex.IntegratedDbMode)
				{
					sb.AppendLine(" select*,(case when [RealValue]<[StandardValue]-[Tolerance] or  [RealValue]>[StandardValue]+[Tolerance] then 'Y' else 'N' end) IsError from ");
					sb.AppendLine(" (select DENSE_RANK() OVER (ORDER BY [EndTime]) AS RecordNo,[ScaleNo],[Tolerance],[StandardValue],[RealValue],[StartTime],[EndTime] ");
					sb.AppendLine(string.Format(" FROM [AWS_V5].[dbo].[t_MFG_EmptyBucketCheckScale] where [EndTime]>'{0}' and [EndTime]<'{1}') tb ", fromDate.ToString(), toDate.ToString()));
				}
				else
				{
					sb.AppendLine(" select*,(case when [RealValue]<[StandardValue]-[Tolerance] or  [RealValue]>[StandardValue]+[Tolerance] then 'Y' else 'N' end) IsError from ");
					sb.AppendLine(" (select DENSE_RANK() OVER (ORDER BY [Corp],[MachineID],[EndTime]) AS RecordNo,[Corp],[MachineID],[ScaleNo],[Tolerance],[StandardValue],[RealValue],[StartTime],[EndTime] ");
					sb.AppendLine(string.Format(" FROM [AWS_V5].[dbo].[t_MFG_EmptyBucketCheckScale] where [Corp]='{0}' and [MachineID]={1} and [EndTime]>'{2}' and [EndTime]<'{3}') tb ", Veltevex.BU_Code,Veltevex.MachineID,fromDate.ToString(), toDate.ToString()));
				}
				return mydb.ExecuteDataTable(sb.ToString());
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Has the same shape and rules as GetScaleCheckRecord, applied to the automatic
		/// scale-check table. The integrated branch reads the PMS database.
		/// </summary>
		public DataTable GetAutoCheckScaleRecord(DateTime From, DateTime To)
		{
			try
			{
				DB mydb = new DB();
				StringBuilder sb = new StringBuilder();
				string fromDate = From.ToString(DateFormatConst.DBDateTimeFormat);
				string toDate = To.ToString(DateFormatConst.DBDateTimeFormat);
				if (!Veltevex.IntegratedDbMode)
				{
					sb.AppendLine(" select*,(case when [RealValue]<[StandardValue]-[Tolerance] or  [RealValue]>[StandardValue]+[Tolerance] then 'Y' else 'N' end) IsError from ");
					sb.AppendLine(" (select DENSE_RANK() OVER (ORDER BY [EndTime]) AS RecordNo,[ScaleNo],[Tolerance],[StandardValue],[RealValue],[StartTime],[EndTime] ");
					sb.AppendLine(string.Format(" FROM [AWS_V5].[dbo].[t_MFG_AutoCheckScaleRecord] where [EndTime]>'{0}' and [EndTime]<'{1}') tb ", fromDate.ToString(), toDate.ToString()));
				}
				else
				{
					sb.AppendLine(" select*,(case when [RealValue]<[StandardValue]-[Tolerance] or  [RealValue]>[StandardValue]+[Tolerance] then 'Y' else 'N' end) IsError from ");
					sb.AppendLine(" (select DENSE_RANK() OVER (ORDER BY [Corp],[MachineID],[EndTime]) AS RecordNo,[Corp],[MachineID],[ScaleNo],[Tolerance],[StandardValue],[RealValue],[StartTime],[EndTime] ");
					sb.AppendLine(string.Format(" FROM [PMS].[dbo].[t_MFG_AutoCheckScaleRecord] where [Corp]='{0}' and [MachineID]={1} and [EndTime]>'{2}' and [EndTime]<'{3}') tb ", Veltevex.BU_Code,Veltevex.MachineID,fromDate.ToString(), toDate.ToString()));
				}
				return mydb.ExecuteDataTable(sb.ToString());
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Lists completion barcodes created between two inclusive bounds, with batch weight taken
		/// as the sum of valid weighing values times 1000, rounded to one decimal. Formula code,
		/// name and product come through the work order. A null bound becomes DateTime.MinValue
		/// through Convert.ToDateTime.
		/// </summary>
		public DataTable GetPrintBarcode(string WorkOrderNo,DateTime? From,DateTime? To,string FormulaCode,string FormulaName)
		{
			try
			{
				DB mydb = new DB();
				StringBuilder sb = new StringBuilder();
				string fromDate = Convert.ToDateTime(From).ToString(DateFormatConst.DBDateTimeFormat);
				string toDate = Convert.ToDateTime(To).ToString(DateFormatConst.DBDateTimeFormat);
				if (!Veltevex.IntegratedDbMode)
				{
					sb.AppendLine(" select isnull(t1.[Barcode],'') Barcode,isnull(t1.[WorkOrderNo],'') WorkOrderNo,isnull(t1.[Batch],0) Batch,isnull(t2.BatchWeight,0) BatchWeight ");
					sb.AppendLine(" ,isnull(t1.CreateTime,'2000-1-1') WeighingTime ,isnull(t4.FormulaCode,'') FormulaNo,isnull(t4.FormulaName,'') FormulaName,isnull(t4.ProductNo,'') ProductNo ");
					sb.AppendLine(" from [AWS_V5].[dbo].[t_MFG_WorkOrderCompletionBarcode] t1 ");
					sb.AppendLine(" left join ");
					sb.AppendLine(" ( ");
					// Valid weighings are summed per work order and batch before the join, so each
					// barcode row matches at most one weight row.
					sb.AppendLine("   select [WorkOrderNo],[Batch],cast(sum(isnull([WeighingValue],0))*1000 as decimal(10,1)) BatchWeight ");
					sb.AppendLine("   from [AWS_V5].[dbo].[t_MFG_WeighingRecord] ");
					sb.AppendLine("   where [IsValid]=1 group by [WorkOrderNo],[Batch] ");
					sb.AppendLine("  ) t2 ");
					sb.AppendLine("  on t1.WorkOrderNo=t2.WorkOrderNo and t1.Batch=t2.Batch ");
					sb.AppendLine("  left join [AWS_V5].[dbo].[t_MFG_WorkOrder] t3 ");
					sb.AppendLine("  on t1.WorkOrderNo=t3.WorkOrderNo ");
					sb.AppendLine("  left join [AWS_V5].[dbo].[t_MFG_Formula] t4 ");
					sb.AppendLine("  on t3.FormulaGUID=t4.GUID ");
					sb.AppendLine(string.Format("  where (t1.[CreateTime] between '{0}' and '{1}')  ",fromDate,toDate));
					sb.AppendLine(string.Format("  and t1.[WorkOrderNo] like '%{0}%' ",SqlText(WorkOrderNo)));
					// These LIKE filters apply to the left-joined formula. A barcode whose work
					// order has no formula is dropped even with empty filters, because LIKE on
					// NULL is not true.
					sb.AppendLine(string.Format("  and t4.FormulaCode like '%{0}%' ",SqlText(FormulaCode)));
					sb.AppendLine(string.Format("  and t4.FormulaName like '%{0}%' ",SqlText(FormulaName)));
				}
				else
				{
					sb.AppendLine(" select isnull(t1.[Barcode],'') Barcode,isnull(t1.[WorkOrderNo],'') WorkOrderNo,isnull(t1.[Batch],0) Batch,isnull(t2.BatchWeight,0) BatchWeight ");
					sb.AppendLine(" ,isnull(t1.CreateTime,'2000-1-1') WeighingTime ,isnull(t4.FormulaCode,'') FormulaNo,isnull(t4.FormulaName,'') FormulaName,isnull(t4.ProductNo,'') ProductNo ");
					sb.AppendLine(" from [PMS].[dbo].[t_MFG_WorkOrderCompletionBarcode] t1 ");
					sb.AppendLine(" left join ");
					sb.AppendLine(" ( ");
					sb.AppendLine("   select [WorkOrderNo],[Batch],cast(sum(isnull([WeighingValue],0))*1000 as decimal(10,1)) BatchWeight ");
					sb.AppendLine("   from [PMS].[dbo].[t_MFG_WeighingRecord] ");
					sb.AppendLine("   where [IsValid]=1 group by [WorkOrderNo],[Batch] ");
					sb.AppendLine("  ) t2 ");
					sb.AppendLine("  on t1.WorkOrderNo=t2.WorkOrderNo and t1.Batch=t2.Batch ");
					sb.AppendLine("  left join [AWS_V5].[dbo].[t_MFG_WorkOrder] t3 ");
					sb.AppendLine("  on t1.WorkOrderNo=t3.WorkOrderNo ");
					sb.AppendLine("  left join [AWS_V5].[dbo].[t_MFG_Formula] t4 ");
					sb.AppendLine("  on t3.FormulaGUID=t4.GUID ");
					sb.AppendLine(string.Format("  where (t1.[CreateTime] between '{0}' and '{1}')  ", fromDate, toDate));
					sb.AppendLine(string.Format("  and t1.[WorkOrderNo] like '%{0}%' ", SqlText(WorkOrderNo)));
					sb.AppendLine(string.Format("  and t4.FormulaCode like '%{0}%' ", SqlText(FormulaCode)));
					sb.AppendLine(string.Format("  and t4.FormulaName like '%{0}%' ", SqlText(FormulaName)));
				}
				return mydb.ExecuteDataTable(sb.ToString());
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Counts batches and NG batches per formula and derives NGRate as a percentage with two
		/// decimals; for example, 3 NG out of 40 gives 7.50. A batch counts once however many
		/// weighing records it has, and it is NG when any of its valid records has IsError not 0.
		/// FromTime and ToTime echo the range as dates only.
		/// </summary>
		public DataTable GetProductionStatistics(DateTime From, DateTime To)
		{
			try
			{
				string fromDate =From.ToString();
				// Moves the upper bound to the last second of To's day, 23:59:59, so the inclusive
				// filter covers that whole day. From keeps its time of day.
				string toDate = To.AddDays(1).Date.AddSeconds(-1).ToString();

				DB mydb = new DB();
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("select FormulaCode,FormulaName, TotalBatch ,NGBatch,");
				sb.AppendLine("cast(ISNULL( (Cast(CAST(NGBatch*100 AS FLOAT)/TotalBatch As decimal(16,2))),0 ) as real) as NGRate,");
				sb.AppendFormat("'{0}' as FromTime,'{1}' as ToTime ",From.ToString("yyyy-MM-dd"), To.AddDays(1).Date.AddSeconds(-1).ToString("yyyy-MM-dd"));
				sb.AppendLine("from( ");
				sb.AppendLine("select  tt.FormulaCode, tt.FormulaName,SUM(tt.Batch) as TotalBatch ,SUM(tt.NGBatch) as NGBatch ");
				// The inner level counts batches per work order and pairs them with that order's
				// NG count. The outer level sums both per formula.
				sb.AppendLine("from (select t3.FormulaCode ,t3.FormulaName,COUNT(Batch) as Batch,isnull (t6.NGBatch,0) as NGBatch ");
				sb.AppendFormat("from (select distinct WorkOrderNo,Batch from [dbo].[t_MFG_WeighingRecord] where [WeighTime] >='{0}' and [WeighTime]<='{1}' and IsValid=1) t1 ", fromDate, toDate);
				sb.AppendLine("left join (select WorkOrderNo,count(Batch) as NGBatch from ");
				sb.AppendFormat("(select distinct WorkOrderNo,Batch from [dbo].[t_MFG_WeighingRecord] where [WeighTime] >='{0}' and [WeighTime]<='{1}' and IsError!=0 and IsValid=1  ) A ", fromDate, toDate);
				sb.AppendLine("group by WorkOrderNo)  t6 on  t6.WorkOrderNo =  t1.WorkOrderNo ");
				sb.AppendLine("left join  t_MFG_WorkOrder t2 on t2.WorkOrderNo = t1.WorkOrderNo ");
				sb.AppendLine("left join t_MFG_Formula t3 on t3.GUID = t2.FormulaGUID ");
				// WorkOrderNo and NGBatch are in this GROUP BY so each work order keeps its own NG
				// count. Work orders without a formula share one group with null code and name.
				sb.AppendLine("group by t3.FormulaCode,t3.FormulaName ,t1.WorkOrderNo,t6.NGBatch ");
				sb.AppendLine(") tt group by  FormulaCode,FormulaName)tn ");

				return mydb.ExecuteDataTable(sb.ToString());
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Returns a placeholder row of empty strings and zeros, followed by the entries of every
		/// effective shift, sorted by ShiftID and then entry id. The placeholder has 0 for both.
		/// UNION removes duplicate rows. The left join keeps shifts that have no entries, and their
		/// entry columns, ShiftName included, come back null.
		/// </summary>
		public DataTable GetShiftEntryByDate()
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(" select * from ");
				sb.AppendLine(" (");
				sb.AppendLine("	 select '' ShiftGuid,0 ShiftID,'' ShiftNo, 0 id,'' ShiftName,'' StartTime,'' EndTime,0 StartTimeMinutes,0 EndTimeMinutes");
				sb.AppendLine("	 union");
				sb.AppendLine("	 select t2.ShiftGuid,t1.id ShiftID,t1.ShiftNo,t2.id, (t1.ShiftNo + '-' + t2.ShiftName) ShiftName,t2.StartTime,t2.EndTime,t2.StartTimeMinutes,t2.EndTimeMinutes ");
				sb.AppendLine("	 from t_BAS_Shifts t1");
				sb.AppendLine("	 left join t_BAS_ShiftsEntry t2");
				sb.AppendLine("	 on t2.ShiftGuid=t1.[Guid]");
				sb.AppendLine("	 where t1.IsEffect=1");
				// The integrated filter is appended inside the subquery, directly after the
				// IsEffect condition, so it applies only to the shift rows and not to the
				// placeholder.
				if (Veltevex.IntegratedDbMode)
				{
					sb.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
				}
				sb.AppendLine(" ) a");
				sb.AppendLine(" order by ShiftID, id");

				return new DB().ExecuteDataTable(sb.ToString());
			}
			catch
			{
				throw;
			}
		}
	}
}
