/*
 * Builds SQL for a batch production report and its drill-down views, runs each query through the
 * db field and returns the resulting DataTable. Every query method has two branches, chosen by
 * Veltevex.IntegratedDbMode. The plain branch reads unqualified tables. The integrated branch
 * prefixes some tables with PMS.dbo or LineInventory.dbo and adds Corp/BU_Code and MachineID
 * conditions taken from Veltevex. GetWorkOrder lists orders using partial-match filters, while the
 * other query methods take an exact WorkOrderNo, and most also a Batch, from the same
 * ReportsModel. Weights are multiplied by 1000 inside the SQL, and Export can write any returned
 * table to an XML file.
 */
using System;
using System.Data;
using System.Text;
using FormSystem.Model;
using FormSystem.Common;
using FormSystem.dbHelper;

namespace FormSystem.DAL
{
    /// <summary>
    /// Holds no state besides db, so each method builds its query from scratch and the methods can
    /// be called in any order.
    /// </summary>
    public class D_BatchReport
    {
        /// <summary>
        /// Created with the instance and reused by every method below; only GetRdlcParameters
        /// passes it values as separate arguments instead of text placed into the query.
        /// </summary>
        private DB db = new DB();

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so user text stays inside its '...' literal, e.g. a'b
            // becomes a''b; null passes through, and string.Format then writes it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 取得配方代码
        /// </summary>
        /// <returns></returns>
        public DataTable GetFormula()
        {
            // Every try/catch in this class rethrows with a bare throw, so failures reach the
            // caller unchanged, with the original stack trace.
            try
            {
                StringBuilder strSql = new StringBuilder();
                // The first select yields one row with an empty code and name; empty strings sort
                // ahead of real codes under the final order by, so that row always comes first.
                strSql.AppendLine(" select '' FormulaCode,'' FormulaName union all select FormulaCode,FormulaName from t_MFG_Formula where ValidFlag=1 ");
                if (Veltevex.IntegratedDbMode)
                {
                    // Appended after ValidFlag=1, so these conditions bind only to the second
                    // select of the union; the blank row is returned in both modes.
                    strSql.AppendLine(string.Format("and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                }
                // The order by applies to the whole union, not only to the formula rows.
                strSql.AppendLine(" order by FormulaCode,FormulaName");
                DataTable dt = db.ExecuteDataTable(strSql.ToString());
                return dt;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 取得生产批次记录表
        /// </summary>
        public DataTable GetWorkOrder(ReportsModel rm)
        {

            try
            {
                // Factor applied to stored weights inside the SQL: a stored 2.5 is reported as
                // 2500.
                decimal TStoK = 1000;
                StringBuilder strSql = new StringBuilder();

                if (!Veltevex.IntegratedDbMode)
                {
                    strSql.AppendLine("select t1.WorkOrderNo,t3.FormulaCode,t3.FormulaName,t2.FormDate,t2.OrderBatchNum,");
                    // MaterialTotalWeight is the weight per batch: OrderWeight 2.5 with
                    // OrderBatchNum 5 gives 2.5*1000/5 = 500.
                    strSql.AppendLine(string.Format("t2.OrderWeight*{0}/t2.OrderBatchNum MaterialTotalWeight,t2.OrderWeight*{0} OrderWeight,", TStoK));
                    strSql.AppendLine("t2.StartTime,t2.FinishTime,t3.CreateTime FormulaCreateTime,t1.BatchWeight,t1.FinishBatchNum ");
                    // t1 sums completion barcodes per order: rows of 0.5, 0.5 and 0.6 give
                    // BatchWeight 1600 and FinishBatchNum 3; COUNT(Batch) counts every non-null
                    // Batch, so a repeated batch number is counted again.
                    strSql.AppendLine(string.Format("from ( select WorkOrderNo,SUM(BatchWeight*{0}) BatchWeight,COUNT(Batch) FinishBatchNum ", TStoK));
                    strSql.AppendLine("from t_MFG_WorkOrderCompletionBarcode ");
                    // The date range bounds only the completion barcodes, so an order with no
                    // barcode created between DateFrom and DateTo is missing from the report
                    // entirely.
                    strSql.AppendLine(string.Format(" where CreateTime>='{0}' and CreateTime<='{1}' ", EscapeSql(Convert.ToString(rm.DateFrom)), EscapeSql(Convert.ToString(rm.DateTo))));
                    // Trim is called on WorkOrderNo, FormulaCode and FormulaName, so all three
                    // must be non-null; an empty filter becomes like '%%', which matches any
                    // non-null value.
                    strSql.AppendLine(string.Format(" and WorkOrderNo like '%{0}%' ", EscapeSql(rm.WorkOrderNo.Trim())));
                    strSql.AppendLine("   group by WorkOrderNo");
                    strSql.AppendLine("  ) t1  ");
                    strSql.AppendLine(string.Format(" left join ( select * from t_MFG_WorkOrder where WorkOrderNo like '%{0}%' ", EscapeSql(rm.WorkOrderNo.Trim())));
                    strSql.AppendLine(" ) t2 on t1.WorkOrderNo=t2.WorkOrderNo ");
                    strSql.AppendLine(string.Format("  left join (select * from t_MFG_Formula where FormulaCode like '%{0}%' and FormulaName like '%{1}%' ", EscapeSql(rm.FormulaCode.Trim()), EscapeSql(rm.FormulaName.Trim())));
                    strSql.AppendLine("  ) t3 on t2.FormulaGUID=t3.[GUID]");
                    strSql.AppendLine(string.Format(" where t1.WorkOrderNo like '%{0}%' ", EscapeSql(rm.WorkOrderNo.Trim())));
                    // Testing t2 in the outer where drops orders whose barcodes have no matching
                    // t_MFG_WorkOrder row, even though t2 is joined with a left join.
                    strSql.AppendLine(string.Format(" and t2.WorkOrderNo like '%{0}%' ", EscapeSql(rm.WorkOrderNo.Trim())));
                    // isnull lets orders without a matching formula through when the formula
                    // filters are empty; a non-empty filter drops them, because '' never matches
                    // '%x%'.
                    strSql.AppendLine(string.Format(" and isnull(t3.FormulaCode, '') like '%{0}%' ", EscapeSql(rm.FormulaCode.Trim())));
                    strSql.AppendLine(string.Format(" and isnull(t3.FormulaName, '') like '%{0}%' ", EscapeSql(rm.FormulaName.Trim())));
                }
                else
                {
                    strSql.AppendLine("select t1.WorkOrderNo,t3.FormulaCode,t3.FormulaName,t2.FormDate,t2.OrderBatchNum,");
                    strSql.AppendLine(string.Format(" t2.OrderWeight*{0}/t2.OrderBatchNum MaterialTotalWeight,t2.OrderWeight*{0} OrderWeight,", TStoK));
                    strSql.AppendLine(" t2.StartTime,t2.FinishTime,t3.CreateTime FormulaCreateTime,t1.BatchWeight,t1.FinishBatchNum ");
                    strSql.AppendLine(" from (");
                    // Grouping also by Corp and MachineID keeps each site and machine apart, and
                    // the join below matches t2.BU_Code to t1.Corp on that basis.
                    strSql.AppendLine(string.Format("   select Corp,MachineID,WorkOrderNo,SUM(BatchWeight*{0}) BatchWeight,COUNT(Batch) FinishBatchNum ", TStoK));
                    strSql.AppendLine("     from PMS.dbo.t_MFG_WorkOrderCompletionBarcode ");
                    strSql.AppendLine(string.Format("   where CreateTime>='{0}' and CreateTime<='{1}' ", EscapeSql(Convert.ToString(rm.DateFrom)), EscapeSql(Convert.ToString(rm.DateTo))));
                    strSql.AppendLine(string.Format("   and WorkOrderNo like '%{0}%' ", EscapeSql(rm.WorkOrderNo.Trim())));
                    strSql.AppendLine(string.Format("   and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                    strSql.AppendLine("     group by Corp,MachineID,WorkOrderNo");
                    strSql.AppendLine("  ) t1  ");
                    strSql.AppendLine("  left join ( select * from t_MFG_WorkOrder");
                    strSql.AppendLine(string.Format(" where WorkOrderNo like '%{0}%' and BU_Code='{1}' and MachineID={2}) t2",
                        EscapeSql(rm.WorkOrderNo.Trim()), Veltevex.BU_Code, Veltevex.MachineID));
                    strSql.AppendLine(" on t1.WorkOrderNo=t2.WorkOrderNo ");
                    strSql.AppendLine(" and t2.BU_Code = t1.Corp and t2.MachineID = t1.MachineID");
                    strSql.AppendLine(" left join (select * from t_MFG_Formula");
                    strSql.AppendLine(string.Format(" where FormulaCode like '%{0}%' and Corp='{1}' and MachineID={2} and FormulaName like '%{3}%' ) t3",
                        EscapeSql(rm.FormulaCode.Trim()), Veltevex.BU_Code, Veltevex.MachineID, EscapeSql(rm.FormulaName.Trim())));
                    strSql.AppendLine(" on t2.FormulaGUID=t3.[GUID]");
                    strSql.AppendLine(string.Format(" where t1.WorkOrderNo like '%{0}%' ", EscapeSql(rm.WorkOrderNo.Trim())));
                    strSql.AppendLine(string.Format(" and t2.WorkOrderNo like '%{0}%' ", EscapeSql(rm.WorkOrderNo.Trim())));
                    strSql.AppendLine(string.Format(" and isnull(t3.FormulaCode, '') like '%{0}%' ", EscapeSql(rm.FormulaCode.Trim())));
                    strSql.AppendLine(string.Format(" and isnull(t3.FormulaName, '') like '%{0}%' ", EscapeSql(rm.FormulaName.Trim())));
                }

                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 取得生产记录表成品明细
        /// </summary>
        public DataTable GetCompletedBatch(ReportsModel rm)
        {
            try
            {
                decimal TStoK = 1000;
                StringBuilder strSql = new StringBuilder();

                if (!Veltevex.IntegratedDbMode)
                {
                    // Exact WorkOrderNo match, untrimmed, with the same date bounds as
                    // GetWorkOrder, so these rows are the ones summed into that order's
                    // BatchWeight and FinishBatchNum; ReweighingWeight is scaled by 1000 like
                    // BatchWeight.
                    strSql.AppendLine(string.Format(" select Batch,BatchWeight*{0} BatchWeight,Barcode,CreateTime,op1,ReweighingWeight*{0} ReweighingWeight,IsCheckingError from t_MFG_WorkOrderCompletionBarcode ", TStoK));
                    strSql.AppendLine(string.Format(" where WorkOrderNo='{0}' and CreateTime>='{1}' and CreateTime<='{2}' order by Batch ", EscapeSql(rm.WorkOrderNo), EscapeSql(Convert.ToString(rm.DateFrom)), EscapeSql(Convert.ToString(rm.DateTo))));
                }
                else
                {
                    strSql.AppendLine(string.Format(" select Batch,BatchWeight*{0} BatchWeight,Barcode,CreateTime,op1,ReweighingWeight*{0} ReweighingWeight,IsCheckingError  ", TStoK));
                    strSql.AppendLine(" from PMS.dbo.t_MFG_WorkOrderCompletionBarcode ");
                    strSql.AppendLine(string.Format(" where WorkOrderNo='{0}' and CreateTime>='{1}' and CreateTime<='{2}'", EscapeSql(rm.WorkOrderNo), EscapeSql(Convert.ToString(rm.DateFrom)), EscapeSql(Convert.ToString(rm.DateTo))));
                    strSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                    strSql.AppendLine(" order by Batch");
                }
                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 取得加料情况（投放记录）
        /// </summary>
        public DataTable GetWeighingRecord(ReportsModel rm)
        {
            try
            {
                decimal TStoK = 1000;
                StringBuilder strSql = new StringBuilder();
                // The order number is set once in a T-SQL variable and reused by both subqueries
                // and the outer where; assigning to varchar(100) silently truncates anything
                // longer.
                strSql.AppendLine(" declare @wo varchar(100) ");
                strSql.AppendLine(string.Format(" set @wo = '{0}' ", EscapeSql(rm.WorkOrderNo)));
                if (TStoK == 1000)
                {
                    // Weighing value, SetValue and ErrorValue are scaled, then rounded to one
                    // decimal: a stored weight of 0.01234 becomes 12.3.
                    strSql.AppendFormat("select t1.MaterialNo,t2.PartName,isnull(t5.ChannelNo,'0') ChannelNo,Convert(decimal(18,1),t1.WeighingValue*{0}) WeighingValue,t1.IsError ", TStoK);
                    strSql.AppendLine(string.Format(" ,t1.WeighTime,Convert(decimal(18,1),t3.MaterialWeight*{0}) SetValue", TStoK));
                    // A missing weighing value or set value counts as 0: no reading against a set
                    // value of 0.01 gives an ErrorValue of -10.0.
                    strSql.AppendLine(string.Format(" ,Convert(decimal(18,1),(ISNULL(t1.WeighingValue,0) - isnull(t3.MaterialWeight,0))*{0}) ErrorValue ",TStoK));
                }
                else
                {
                    strSql.AppendFormat("select t1.MaterialNo,t2.PartName,isnull(t5.ChannelNo,'0') ChannelNo,t1.WeighingValue*{0} WeighingValue,t1.IsError ", TStoK);
                    strSql.AppendLine(string.Format(" ,t1.WeighTime,t3.MaterialWeight*{0} SetValue", TStoK));
                    strSql.AppendLine(string.Format(" ,(ISNULL(t1.WeighingValue,0) - isnull(t3.MaterialWeight,0))*{0} ErrorValue ",TStoK));
                }
                // ErrorRate is null when there is no set value or it is 0, which keeps the
                // division from running; otherwise it is the percent deviation on unscaled values,
                // e.g. 0.0105 weighed against 0.01 gives 5.00.
                strSql.AppendLine(" ,( case when (t3.MaterialWeight is null or t3.MaterialWeight = 0) then null else ");
                strSql.AppendLine(" Convert(decimal(18,2),(ISNULL(t1.WeighingValue,0) - isnull(t3.MaterialWeight,0)) / t3.MaterialWeight * 100) ");
                strSql.AppendLine(" end )  ErrorRate ");

                if (!Veltevex.IntegratedDbMode)
                {
                    strSql.AppendLine(" from (select * from t_MFG_WeighingRecord ");
                    // Batch is converted with Convert.ToInt32 and written as a number; only
                    // weighing rows with IsValid=1 are used.
                    strSql.AppendLine(string.Format(" where WorkOrderNo=@wo and Batch={0} and IsValid=1", Convert.ToInt32(rm.Batch)));
                    strSql.AppendLine("  ) t1 ");
                    strSql.AppendLine(" left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo  ");
                    strSql.AppendLine(" left join (	select ChannelNo,MaterialNo,MaterialWeight from t_MFG_WorkOrderFormula ");
                    strSql.AppendLine(" where WorkOrderNo=@wo ");
                    // Joined on MaterialNo alone, so a material that appears on two channels of
                    // the order's formula repeats the weighing row.
                    strSql.AppendLine("  ) t3 on t1.MaterialNo=t3.MaterialNo ");
                    strSql.AppendLine(" left join t_BAS_Buckets t4 on t1.MaterialNo=t4.PartNo ");
                    // ChannelNo comes from the machine channel of the material's bucket; with no
                    // bucket or channel, the isnull above reports it as '0'.
                    strSql.AppendLine(" left join t_BAS_MachineChannels t5 on t4.id=t5.BucketID ");
                    strSql.AppendLine(string.Format(" where WorkOrderNo=@wo and Batch={0} ", Convert.ToInt32(rm.Batch)));
                    strSql.AppendLine(" order by ChannelNo ");
                }
                else
                {
                    strSql.AppendLine(" from (select * from PMS.dbo.t_MFG_WeighingRecord  ");
                    strSql.AppendLine(string.Format(" where WorkOrderNo=@wo and Batch={0} and IsValid=1", Convert.ToInt32(rm.Batch)));
                    strSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1} ", Veltevex.BU_Code, Veltevex.MachineID));
                    strSql.AppendLine("  ) t1 ");
                    strSql.AppendLine(" left join LineInventory.dbo.t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo  ");
                    strSql.AppendLine(" left join (	select MachineID,ChannelNo,MaterialNo,MaterialWeight from t_MFG_WorkOrderFormula ");//查投放记录时，t_MFG_WorkOrderFormula可能已被清空
                    strSql.AppendLine(" where WorkOrderNo=@wo ");
                    strSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                    // The formula row must also share the record's MachineID; when no formula row
                    // matches, the set value counts as 0, so ErrorValue equals the scaled weighing
                    // value and ErrorRate is null.
                    strSql.AppendLine("  ) t3 on t1.MaterialNo=t3.MaterialNo and t3.MachineID = t1.MachineID");
                    strSql.AppendLine(" left join t_BAS_Buckets t4 on t1.MaterialNo=t4.PartNo ");
                    // Buckets and channels are matched only within the weighing record's own Corp
                    // and MachineID.
                    strSql.AppendLine(" and t4.Corp=t1.Corp and t4.MachineID=t1.MachineID");
                    strSql.AppendLine(" left join t_BAS_MachineChannels t5 on t4.id=t5.BucketID ");
                    strSql.AppendLine(" and t5.Corp=t1.Corp and t5.MachineID=t1.MachineID");
                    strSql.AppendLine(string.Format(" where WorkOrderNo=@wo and Batch={0} ", Convert.ToInt32(rm.Batch)));
                    strSql.AppendLine(" order by ChannelNo ");
                }

                DataTable dt = db.ExecuteDataTable(strSql.ToString());
                return dt;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 取得报警信息
        /// </summary>
        public DataTable GetAlarmMsg(ReportsModel rm)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                if (!Veltevex.IntegratedDbMode)
                {
                    // The AlarmGroup output column holds t2.LanguageWordCode, not the log's raw
                    // group code, and is null when the group has no t_SYS_WordBank entry in
                    // WordGroup 'AlarmGroup'.
                    strSql.AppendLine(" select t1.AlarmTime,t1.AlarmCode,t1.AlarmMsg,t2.LanguageWordCode AlarmGroup,t2.WordName AlarmGroupText from ( ");
                    strSql.AppendLine(" select AlarmTime,AlarmCode,AlarmMsg,AlarmGroup from t_SYS_AlarmLog ");
                    // Alarms are matched by exact order and batch, with no date bounds.
                    strSql.AppendLine(string.Format("  where WorkOrderNo='{0}' and Batch={1} ) t1 ", EscapeSql(rm.WorkOrderNo), Convert.ToInt32(rm.Batch)));
                    strSql.AppendLine(" left join ( select WordCode,WordName,LanguageWordCode from t_SYS_WordBank where WordGroup='AlarmGroup') t2 ");
                    strSql.AppendLine(" on t1.AlarmGroup=t2.WordCode order by AlarmTime ");
                }
                else
                {
                    strSql.AppendLine(" select t1.AlarmTime,t1.AlarmCode,t1.AlarmMsg,t2.LanguageWordCode AlarmGroup,t2.WordName AlarmGroupText from ( ");
                    strSql.AppendLine(" select AlarmTime,AlarmCode,AlarmMsg,AlarmGroup from PMS.dbo.t_SYS_AlarmLog ");
                    strSql.AppendLine(string.Format("  where WorkOrderNo='{0}' and Batch={1}  ", EscapeSql(rm.WorkOrderNo), Convert.ToInt32(rm.Batch)));
                    strSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1} ) t1", Veltevex.BU_Code, Veltevex.MachineID));
                    strSql.AppendLine(" left join ( select WordCode,WordName,LanguageWordCode from t_SYS_WordBank where WordGroup='AlarmGroup') t2 ");
                    strSql.AppendLine(" on t1.AlarmGroup=t2.WordCode order by AlarmTime ");
                }
                DataTable dt = db.ExecuteDataTable(strSql.ToString());
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)//取报警信息和报警分类的其它语言文本
                    {
                        // Rows are rewritten in place, so the table returned is the one the query
                        // produced, with translated text.
                        row["AlarmMsg"] = Veltevex.GetWordByCode(row["AlarmMsg"].ToString(), row["AlarmMsg"].ToString());
                        // AlarmGroupText is rebuilt from the AlarmGroup column, so the WordName
                        // read by the query is overwritten; a null AlarmGroup reaches
                        // GetWordByCode as empty text, because DBNull.ToString() returns an empty
                        // string.
                        row["AlarmGroupText"] = Veltevex.GetWordByCode(row["AlarmGroup"].ToString(), row["AlarmGroup"].ToString());
                    }
                }
                return dt;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 取得成品追溯数据
        /// </summary>
        public DataTable GetTraceData(ReportsModel rm)
        {
            try
            {
                decimal TStoK = 1000;
                StringBuilder strSql = new StringBuilder();
                if (!Veltevex.IntegratedDbMode)
                {
                    // ISNULL prefers the barcode-level weight, so each valid barcode gives its own
                    // row with its own weight, while a weighing record without a valid barcode
                    // appears once with its own total.
                    strSql.AppendLine(string.Format("select t1.MaterialNo,t2.PartName,ISNULL(t3.WeighingValue,t1.WeighingValue)*{0} WeighingValue", TStoK));
                    strSql.AppendLine(" ,t3.Barcode,t4.UnitBarcodeWeight,t5.op1,t5.CreateTime,t4.ExpirationDate from t_MFG_WeighingRecord t1 ");
                    strSql.AppendLine(" left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo ");
                    // Barcodes are matched by order, batch and channel, so a channel fed from two
                    // barcodes yields two rows for one weighing record.
                    strSql.AppendLine(" left join t_MFG_WeighingRecordBarcode t3 on t1.WorkOrderNo=t3.WorkOrderNo and t1.Batch=t3.Batch and t1.ChannelNo=t3.ChannelNo ");
                    strSql.AppendLine(" and t3.IsValid=1");
                    strSql.AppendLine(" left join t_BAS_MaterialBarcode t4 on t3.Barcode=t4.Barcode ");
                    // t_BAS_BucketStock supplies op1 and CreateTime per barcode; several stock
                    // rows for one barcode repeat the result row.
                    strSql.AppendLine(" left join t_BAS_BucketStock t5 on t4.Barcode=t5.Barcode ");
                    strSql.AppendLine(string.Format(" where t1.WorkOrderNo='{0}' and t1.Batch={1}", EscapeSql(rm.WorkOrderNo), Convert.ToInt32(rm.Batch)));
                    strSql.AppendLine(" and t1.IsValid=1");
                }
                else
                {
                    strSql.AppendLine(string.Format("select t1.MaterialNo,t2.PartName,ISNULL(t3.WeighingValue,t1.WeighingValue)*{0} WeighingValue", TStoK));
                    strSql.AppendLine(" ,t3.Barcode,t4.UnitBarcodeWeight,t5.op1,t5.CreateTime,t4.ExpirationDate  ");
                    strSql.AppendLine(" from PMS.dbo.t_MFG_WeighingRecord t1");
                    strSql.AppendLine(" left join LineInventory.dbo.t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo ");
                    strSql.AppendLine(" left join PMS.dbo.t_MFG_WeighingRecordBarcode t3 on t1.WorkOrderNo=t3.WorkOrderNo and t1.Batch=t3.Batch and t1.ChannelNo=t3.ChannelNo ");
                    strSql.AppendLine(" and t3.IsValid=1");
                    // Barcode and stock rows must also share the weighing record's Corp and
                    // MachineID, while t4 is matched on Barcode alone.
                    strSql.AppendLine(" and t3.Corp=t1.Corp and t3.MachineID=t1.MachineID");
                    strSql.AppendLine(" left join LineInventory.dbo.t_BAS_MaterialBarcode t4 on t3.Barcode=t4.Barcode ");
                    strSql.AppendLine(" left join LineInventory.dbo.t_BAS_BucketStock t5 on t4.Barcode=t5.Barcode ");
                    strSql.AppendLine(" and t5.Corp=t1.Corp and t5.MachineID=t1.MachineID");
                    strSql.AppendLine(string.Format(" where t1.WorkOrderNo='{0}' and t1.Batch={1}", EscapeSql(rm.WorkOrderNo), Convert.ToInt32(rm.Batch)));
                    strSql.AppendLine(" and t1.IsValid=1");
                    strSql.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                }
                DataTable dt = db.ExecuteDataTable(strSql.ToString());
                return dt;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 取得工单配方详细表
        /// </summary>
        /// <param name="rm"></param>
        /// <returns></returns>
        public DataTable GetWorkOrderFormula(ReportsModel rm)
        {
            try
            {
                decimal TStoK = 1000;
                StringBuilder strSql = new StringBuilder();

                if (!Veltevex.IntegratedDbMode)
                {
                    // Formula lines are read for the whole order, with no batch or date filter;
                    // MaterialWeight, Speed2, Speed3, Inching, DropDiff and Tolerance are all
                    // multiplied by 1000, so a Tolerance of 0.002 reads 2.
                    strSql.AppendFormat("select isnull(ChannelNo,'0') ChannelNo,MaterialNo,PartName,MaterialWeight*{0} MaterialWeight,Speed2*{0} Speed2,Speed3*{0} Speed3, ", TStoK);
                    strSql.AppendFormat(" Inching*{0} Inching,DropDiff*{0} DropDiff,Tolerance*{0} Tolerance from t_MFG_WorkOrderFormula t1 ", TStoK);
                    strSql.AppendLine(string.Format(" left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo where WorkOrderNo='{0}' order by ChannelNo ", EscapeSql(rm.WorkOrderNo)));
                }
                else
                {
                    // t_MFG_WorkOrderFormula stays unqualified while t_BAS_Parts comes from
                    // LineInventory.dbo; the Corp and MachineID conditions limit the lines to this
                    // machine.
                    strSql.AppendLine(string.Format("select isnull(ChannelNo,'0') ChannelNo,MaterialNo,PartName,MaterialWeight*{0} MaterialWeight,Speed2*{0} Speed2,Speed3*{0} Speed3, ", TStoK));
                    strSql.AppendLine(string.Format(" Inching*{0} Inching,DropDiff*{0} DropDiff,Tolerance*{0} Tolerance ", TStoK));
                    strSql.AppendLine(" from t_MFG_WorkOrderFormula t1");
                    strSql.AppendLine(" left join  LineInventory.dbo.t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo");
                    strSql.AppendLine(string.Format(" where t1.WorkOrderNo='{0}' ", EscapeSql(rm.WorkOrderNo)));
                    strSql.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                    strSql.AppendLine(" order by ChannelNo ");
                }

                DataTable dt = db.ExecuteDataTable(strSql.ToString());
                return dt;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 将单据的数据集保存为Xml文件
        /// </summary>
        /// <param name="pSaveToFilePath"></param>
        /// <param name="pSourceDt"></param>
        /// <returns></returns>
        public bool Export(string pSaveToFilePath, DataTable pSourceDt)
        {
            try
            {
                // When the table is null or has no rows, nothing is written and any existing file
                // is left in place; the false result is the only signal of this.
                if (pSourceDt == null || pSourceDt.Rows.Count < 1)//记录数为0时
                {
                    return false;
                }
                //如果已存在该文件,则删除原文件
                if (System.IO.File.Exists(pSaveToFilePath))
                {
                    System.IO.File.Delete(pSaveToFilePath);
                }
                // GetDirectoryName takes the folder part of the path, e.g. C:\out for
                // C:\out\a.xml.
                string ExportDir = System.IO.Path.GetDirectoryName(pSaveToFilePath);
                //如果指定目录不存在，则按照原目录形式创建
                if (!System.IO.Directory.Exists(ExportDir))
                {
                    System.IO.Directory.CreateDirectory(ExportDir);
                }
                //确保相应目录目前已存在，才能保存相应的数据文件
                if (System.IO.Directory.Exists(ExportDir))
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    //创建类型声明节点
                    System.Xml.XmlNode node = doc.CreateXmlDeclaration("1.0", "utf-8", "");
                    doc.AppendChild(node);
                    //创建根节点
                    System.Xml.XmlNode root = doc.CreateElement("Root");
                    doc.AppendChild(root);

                    //遍历pSourceDt数据集，将每行的数据写入当前节点，并作为根节点的子节点加入至XML中
                    foreach (DataRow item in pSourceDt.Rows)
                    {
                        //将每行的数据写入当前节点
                        System.Xml.XmlNode RowElement = doc.CreateNode(System.Xml.XmlNodeType.Element, "Row", null);
                        // Each column becomes an attribute on Row, named after the column; values
                        // are written with ToString, so DBNull gives an empty attribute and dates
                        // and numbers take the current culture's text form.
                        foreach (DataColumn col in pSourceDt.Columns)
                        {
                            ((System.Xml.XmlElement)RowElement).SetAttribute(col.ColumnName, item[col.ColumnName].ToString());
                        }
                        //作为根节点的子节点加入至XML
                        root.AppendChild(RowElement);
                    }
                    // The whole document is written in one step, with the utf-8 declaration
                    // created above, replacing the file deleted earlier.
                    doc.Save(pSaveToFilePath);
                }
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The order's start and finish times and its recipe's creation time, as text in the
        /// database format; empty where there is none.
        /// </summary>
        public void GetRdlcParameters(string WorkOrderNo, string FormulaCode, ref string WOBeginTime, ref string WOFinishTime, ref string FormulaCreateTime)
        {
            // The values go to db.ExecuteDataTable as extra arguments after the query text rather
            // than being formatted into it. The recipe join needs both the GUID and FormulaCode to
            // match, so a wrong code leaves FormulaCreateTime empty while the order times are
            // still found.
            DataTable dt = db.ExecuteDataTable("select t1.StartTime,t1.FinishTime,t2.CreateTime from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t2.[GUID]=t1.FormulaGUID and t2.FormulaCode=@p1 where t1.WorkOrderNo=@p0", WorkOrderNo, FormulaCode);
            // Reads column i of the first row only: no row, or a DBNull cell, gives an empty
            // string; otherwise the value is converted to DateTime and formatted with
            // DateFormatConst.DBDateTimeFormat.
            Func<int, string> text = i => dt.Rows.Count == 0 || dt.Rows[0][i] == DBNull.Value ? "" : Convert.ToDateTime(dt.Rows[0][i]).ToString(DateFormatConst.DBDateTimeFormat);
            // Indexes 0, 1 and 2 follow the select order StartTime, FinishTime, CreateTime; all
            // three ref arguments are overwritten, even when no order matches.
            WOBeginTime = text(0);
            WOFinishTime = text(1);
            FormulaCreateTime = text(2);
        }


    }
}
