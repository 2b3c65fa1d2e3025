using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using FormSystem.dbHelper;
using FormSystem.Model;

namespace FormSystem.DAL
{
    /// <summary>
    /// Work orders (t_MFG_WorkOrder) and the recipe lines copied into each (t_MFG_WorkOrderFormula).
    /// State: 1 waiting, 2 in production, 3 finished; Sort is the place in the queue. Weights are stored in tonnes and shown
    /// in kilograms (×1000), as in the reports.
    /// </summary>
    public class D_WorkOrder
    {
        const string OrderColumns = "t1.id,t1.WorkOrderNo,t1.CusWorkOrderNo,t1.ProductNo,t2.FormulaCode,t2.FormulaName,t1.FormDate," +
            "t1.OrderBatchNum,t1.TargetBatchNum,t1.FinishBatchNum,t1.OrderWeight*1000 OrderWeight,t1.State,t1.Sort,t1.StartTime,t1.FinishTime,t1.RejectsWeight*1000 RejectsWeight";
        const string OrderFrom = " from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t2.[GUID]=t1.FormulaGUID ";

        /// <summary>The materials and weights (kg) of one recipe.</summary>
        public DataTable GetFormulaEntry(string FGUID)
        {
            return new DB().ExecuteDataTable("select t1.MaterialNo,t2.PartName,t1.MaterialWeight*1000 MaterialWeight from t_MFG_FormulaEntry t1" +
                " left join t_BAS_Parts t2 on t2.PartNo=t1.MaterialNo where t1.MFormulaGUID=@p0 order by t1.id", FGUID);
        }

        /// <summary>Adds the order for wom.FormulaGUID and copies the recipe's lines, channels and parameters into it.</summary>
        public void AddWorkOrder(WorkOrderModel wom)
        {
            var db = new DB();
            db.ExecuteNonQuery("insert into t_MFG_WorkOrder(WorkOrderNo,ProductNo,FormulaGUID,FormDate,OrderBatchNum,TargetBatchNum,OrderWeight,FinishBatchNum,State,Sort)" +
                " select @p0,FormulaCode,[GUID],getdate(),@p2,@p2,MaterialTotalWeight*@p2,0,1,(select isnull(max(Sort),0)+1 from t_MFG_WorkOrder) from t_MFG_Formula where [GUID]=@p1",
                wom.WorkOrderNo, wom.FormulaGUID, wom.TargetBatchNum ?? 0);
            db.ExecuteNonQuery("insert into t_MFG_WorkOrderFormula(WorkOrderNo,ChannelNo,MaterialNo,MaterialWeight,Speed2,Speed3,Inching,DropDiff,Tolerance)" +
                " select @p0,t3.BucketNo,t1.MaterialNo,t1.MaterialWeight,t4.Speed2,t4.Speed3,t4.Inching,t4.DropDiff,t4.Tolerance from t_MFG_FormulaEntry t1" +
                " join t_MFG_Formula t2 on t2.[GUID]=t1.MFormulaGUID left join t_BAS_Buckets t3 on t3.PartNo=t1.MaterialNo" +
                " left join t_MFG_FormulaParameter t4 on t4.FormulaCode=t2.FormulaCode and t4.FormulaVersion=t2.FormulaVersion and t4.MaterialNo=t1.MaterialNo" +
                " where t1.MFormulaGUID=@p1", wom.WorkOrderNo, wom.FormulaGUID);
        }

        /// <summary>The next number of today: yyyyMMdd and a three-digit count.</summary>
        public string GetWorkOrderNo()
        {
            string day = DateTime.Now.ToString("yyyyMMdd");
            int n = Convert.ToInt32(new DB().ExecuteScalar("select count(id) from t_MFG_WorkOrder where WorkOrderNo like @p0", day + "%"));
            return day + (n + 1).ToString("000");
        }

        /// <summary>
        /// Orders of a product made in the date range whose state is in ltState; isDefault lists
        /// every unfinished order instead. In queue order.
        /// </summary>
        public DataTable GetWorkOrder(string ProductNo, DateTime? DateF, DateTime? dateT, List<string> ltState, bool isDefault)
        {
            if (isDefault)
                return new DB().ExecuteDataTable("select " + OrderColumns + OrderFrom + " where t1.State<3 order by t1.Sort");
            var states = (ltState ?? new List<string>()).Select(s => Convert.ToInt32(s)).ToList();
            string sql = "select " + OrderColumns + OrderFrom + " where t1.ProductNo like @p0 and (@p1 is null or t1.FormDate>=@p1) and (@p2 is null or t1.FormDate<=@p2)" +
                (states.Count > 0 ? " and t1.State in (" + string.Join(",", states) + ")" : "") + " order by t1.Sort";
            return new DB().ExecuteDataTable(sql, "%" + ProductNo + "%", DateF, dateT);
        }

        /// <summary>The unfinished orders with their recipe lines, for the controller.</summary>
        public DataSet GetWorkOrder()
        {
            return GetWorkOrder(null);
        }

        /// <summary>As GetWorkOrder(), limited to the order whose number is obj when obj is given.</summary>
        public DataSet GetWorkOrder(object obj)
        {
            return new DB().Query("select " + OrderColumns + OrderFrom + " where t1.State<3 and (@p0 is null or t1.WorkOrderNo=@p0) order by t1.Sort;" +
                " select t1.* from t_MFG_WorkOrderFormula t1 join t_MFG_WorkOrder t2 on t2.WorkOrderNo=t1.WorkOrderNo" +
                " where t2.State<3 and (@p0 is null or t1.WorkOrderNo=@p0) order by t1.WorkOrderNo,t1.ChannelNo", obj?.ToString());
        }

        /// <summary>The order's header and its recipe lines with their channel parameters.</summary>
        public DataSet GetWorkOrderUpdateParameter(string strWorkOrderNo)
        {
            return GetWorkOrderUpdateParameter(strWorkOrderNo, null);
        }

        /// <summary>As the one-argument form; obj, when given, limits the lines to that channel.</summary>
        public DataSet GetWorkOrderUpdateParameter(string strWorkOrderNo, object obj)
        {
            return new DB().Query("select " + OrderColumns + OrderFrom + " where t1.WorkOrderNo=@p0;" +
                " select ChannelNo,MaterialNo,MaterialWeight,Speed2,Speed3,Inching,DropDiff,Tolerance from t_MFG_WorkOrderFormula" +
                " where WorkOrderNo=@p0 and (@p1 is null or ChannelNo=@p1) order by ChannelNo", strWorkOrderNo, obj?.ToString());
        }

        /// <summary>Only a waiting order with no finished batch can be deleted.</summary>
        public bool CanBeDeleteWorkOrder(string ID)
        {
            return Convert.ToInt32(new DB().ExecuteScalar("select count(id) from t_MFG_WorkOrder where id=@p0 and State=1 and isnull(FinishBatchNum,0)=0", Convert.ToInt32(ID))) > 0;
        }

        public void DeleteWorkOrder(string ID)
        {
            var db = new DB();
            db.ExecuteNonQuery("delete from t_MFG_WorkOrderFormula where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where id=@p0)", Convert.ToInt32(ID));
            db.ExecuteNonQuery("delete from t_MFG_WorkOrder where id=@p0", Convert.ToInt32(ID));
        }

        /// <summary>The order's state (1 waiting, 2 in production, 3 finished), 0 when it is gone.</summary>
        public int CanBeModifyTargetBatchNum(WorkOrderModel wom)
        {
            return Convert.ToInt32(new DB().ExecuteScalar("select isnull(max(State),0) from t_MFG_WorkOrder where id=@p0", wom.id));
        }

        /// <summary>The new target must stay above the finished batches.</summary>
        public bool isTargetBatchNumOK(WorkOrderModel wom)
        {
            return Convert.ToInt32(new DB().ExecuteScalar("select count(id) from t_MFG_WorkOrder where id=@p0 and isnull(FinishBatchNum,0)<@p1", wom.id, wom.TargetBatchNum ?? 0)) > 0;
        }

        /// <summary>Sets the batches to make.</summary>
        public void UpdateWorkOrder(WorkOrderModel wom)
        {
            new DB().ExecuteNonQuery("update t_MFG_WorkOrder set TargetBatchNum=@p1 where id=@p0", wom.id, wom.TargetBatchNum ?? 0);
        }

        public void UpdateFinishBatchNum(WorkOrderModel wom)
        {
            new DB().ExecuteNonQuery("update t_MFG_WorkOrder set FinishBatchNum=@p1 where WorkOrderNo=@p0", wom.WorkOrderNo, wom.FinishBatchNum);
        }

        /// <summary>Gives the two orders their new places in the queue.</summary>
        public void UpdateWorkOrderSort(int id1, int id2, int SortID1, int SortID2)
        {
            var db = new DB();
            db.ExecuteNonQuery("update t_MFG_WorkOrder set Sort=@p1 where id=@p0", id1, SortID1);
            db.ExecuteNonQuery("update t_MFG_WorkOrder set Sort=@p1 where id=@p0", id2, SortID2);
        }

        /// <summary>Sets the state; the first start and the finish are timed.</summary>
        public void UpdateWorkOrderState(string strWorkOrderNo, int OrderState)
        {
            new DB().ExecuteNonQuery("update t_MFG_WorkOrder set State=@p1,StartTime=case when @p1=2 and StartTime is null then getdate() else StartTime end," +
                "FinishTime=case when @p1=3 then getdate() else FinishTime end where WorkOrderNo=@p0", strWorkOrderNo, OrderState);
        }

        /// <summary>An order that exists and is not finished can be ended.</summary>
        public bool CanBeEndWorkOrder(string strWorkOrderNo)
        {
            return Convert.ToInt32(new DB().ExecuteScalar("select count(id) from t_MFG_WorkOrder where WorkOrderNo=@p0 and State<3", strWorkOrderNo)) > 0;
        }

        /// <summary>On a single station only the order in production can be ended.</summary>
        public bool CanBeEndSWSWorkOrder(string strWorkOrderNo)
        {
            return Convert.ToInt32(new DB().ExecuteScalar("select count(id) from t_MFG_WorkOrder where WorkOrderNo=@p0 and State=2", strWorkOrderNo)) > 0;
        }

        public void EndWorkOrder(string strWorkOrderNo)
        {
            UpdateWorkOrderState(strWorkOrderNo, 3);
        }

        /// <summary>The order's recipe lines (kg) with material names and channel parameters.</summary>
        public DataTable GetWorkOrderFormula(string WorkOrderNo)
        {
            return new DB().ExecuteDataTable("select isnull(t1.ChannelNo,'0') ChannelNo,t1.MaterialNo,t2.PartName,t1.MaterialWeight*1000 MaterialWeight,t1.Speed2*1000 Speed2," +
                "t1.Speed3*1000 Speed3,t1.Inching*1000 Inching,t1.DropDiff*1000 DropDiff,t1.Tolerance*1000 Tolerance from t_MFG_WorkOrderFormula t1" +
                " left join t_BAS_Parts t2 on t2.PartNo=t1.MaterialNo where t1.WorkOrderNo=@p0 order by t1.ChannelNo", WorkOrderNo);
        }

        public bool BucketStockWorkOrder(string WorkOrderNo, int Flag)
        {
            return new D_BucketStockAdjust().BucketStockWorkOrder(WorkOrderNo, Flag);
        }

        /// <summary>Orders finished in the range.</summary>
        public DataTable GetFinishedWorkOrder(DateTime DtFrom, DateTime DtTo)
        {
            return new DB().ExecuteDataTable("select " + OrderColumns + OrderFrom + " where t1.State=3 and t1.FinishTime>=@p0 and t1.FinishTime<=@p1 order by t1.FinishTime", DtFrom, DtTo);
        }

        /// <summary>Writes the rejects weights edited in the grid (id, WorkOrderNo, RejectsWeight).</summary>
        public void SaveRejectsWeight(DataTable dt, DataGridView dgv)
        {
            new DB().SaveDgvChg("select id,WorkOrderNo,RejectsWeight from t_MFG_WorkOrder where 1=0", dt, dgv);
        }

        /// <summary>The order and its recipe lines in one table, for the export file.</summary>
        public DataTable GetWorkOrderForExport(string WorkOrderNo)
        {
            return new DB().ExecuteDataTable("select t1.WorkOrderNo,t1.ProductNo,t2.FormulaCode,t2.FormulaName,t1.TargetBatchNum,t1.FinishBatchNum,t1.StartTime,t1.FinishTime," +
                "t3.ChannelNo,t3.MaterialNo,t3.MaterialWeight*1000 MaterialWeight" + OrderFrom + " left join t_MFG_WorkOrderFormula t3 on t3.WorkOrderNo=t1.WorkOrderNo" +
                " where t1.WorkOrderNo=@p0 order by t3.ChannelNo", WorkOrderNo);
        }

        /// <summary>The order's finished batches (kg), for the main scale.</summary>
        public DataTable GetWorkOrderForExportToMainScale(string WorkOrderNo)
        {
            return new DB().ExecuteDataTable("select WorkOrderNo,Batch,Barcode,BatchWeight*1000 BatchWeight,CreateTime from t_MFG_WorkOrderCompletionBarcode where WorkOrderNo=@p0 order by Batch", WorkOrderNo);
        }

        /// <summary>The stock snapshots taken for the order (t_BAS_BucketStockWorkOrder).</summary>
        public DataTable GetWorkOrderForExport_Stock(string WorkOrderNo)
        {
            return new DB().ExecuteDataTable("select t1.Flag,t1.MaterialNo,t2.PartName,t1.Qty*1000 Qty from t_BAS_BucketStockWorkOrder t1" +
                " left join t_BAS_Parts t2 on t2.PartNo=t1.MaterialNo where t1.WorkOrderNo=@p0 order by t1.Flag,t1.MaterialNo", WorkOrderNo);
        }

        public DataTable GetWorkOrderForExport_Alarm(string WorkOrderNo)
        {
            return new D_WordBank().GetWorkOrderForExport_Alarm(WorkOrderNo);
        }

        /// <summary>
        /// Adds the rows (WorkOrderNo, FormulaCode, TargetBatchNum) whose recipe exists and whose
        /// number is new; answers how many were added.
        /// </summary>
        public int ImportWorkOrder(DataTable dt)
        {
            int n = 0;
            var db = new DB();
            foreach (DataRow dr in dt.Rows)
            {
                string no = dr[0].ToString().Trim();
                object guid = db.ExecuteScalar("select max([GUID]) from t_MFG_Formula where FormulaCode=@p0", dr[1].ToString().Trim());
                if (no == "" || guid == null || guid == DBNull.Value || !int.TryParse(dr[2].ToString(), out int batches) || batches <= 0
                    || Convert.ToInt32(db.ExecuteScalar("select count(id) from t_MFG_WorkOrder where WorkOrderNo=@p0", no)) > 0) continue;
                AddWorkOrder(new WorkOrderModel { WorkOrderNo = no, FormulaGUID = guid.ToString(), TargetBatchNum = batches });
                n++;
            }
            return n;
        }

        /// <summary>The recipe doses at least one material from a bin of this machine.</summary>
        public bool OneMicroMaterialatLeast(string sFormulaCode)
        {
            return Convert.ToInt32(new DB().ExecuteScalar("select count(t1.id) from t_MFG_FormulaEntry t1 join t_MFG_Formula t2 on t2.[GUID]=t1.MFormulaGUID" +
                " join t_BAS_Buckets t3 on t3.PartNo=t1.MaterialNo where t2.FormulaCode=@p0 and t3.BucketGroup!='MT'", sFormulaCode)) > 0;
        }

        /// <summary>The order's figures written to the Modbus registers.</summary>
        public DataTable GetWorkOrderInfoForModbus(string WorkOrderNo)
        {
            return new DB().ExecuteDataTable("select t1.WorkOrderNo,t2.FormulaCode,t1.TargetBatchNum,t1.FinishBatchNum,t2.MaterialTotalWeight*1000 MaterialTotalWeight,t1.State" +
                OrderFrom + " where t1.WorkOrderNo=@p0", WorkOrderNo);
        }

        /// <summary>The unfinished orders of a station's recipes, in queue order, to jump to.</summary>
        public DataTable GetSWSJumpWorkOrder(int MachineCode)
        {
            return new DB().ExecuteDataTable("select " + OrderColumns + OrderFrom + " where t1.State<3 and t2.MachineCode=@p0 order by t1.Sort", MachineCode);
        }

        /// <summary>Puts WorkOrderNo in place nSortID, and the order nID in WorkOrderNo's old place.</summary>
        public void SWSJumpWorkOrder(string WorkOrderNo, int nID, int nSortID)
        {
            var db = new DB();
            object old = db.ExecuteScalar("select Sort from t_MFG_WorkOrder where WorkOrderNo=@p0", WorkOrderNo);
            db.ExecuteNonQuery("update t_MFG_WorkOrder set Sort=@p1 where id=@p0", nID, old);
            db.ExecuteNonQuery("update t_MFG_WorkOrder set Sort=@p1 where WorkOrderNo=@p0", WorkOrderNo, nSortID);
        }

        public DataTable GetWordsXml(string WordClassCode, int TypeCode, string str)
        {
            return new D_WordBank().GetWordsXml(WordClassCode, TypeCode, str);
        }
    }
}
