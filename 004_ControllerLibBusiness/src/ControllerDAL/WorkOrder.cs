using System;
using System.Data;
using FormSystem.dbHelper;

namespace ControllerDAL
{
    /// <summary>
    /// The controller's work-order queue (t_MFG_WorkOrder with its lines t_MFG_WorkOrderFormula).
    /// An order is open while State &lt; 3 (1 waiting, 2 in production, 3 finished) and it has
    /// batches left (FinishBatchNum &lt; TargetBatchNum); the queue runs jumped orders first
    /// (IsJump), then by Sort.
    /// </summary>
    public class WorkOrder
    {
        const string Queue = " order by t1.IsJump desc,t1.Sort";
        private readonly string connStr;

        public WorkOrder() { }

        public WorkOrder(string connStr)
        {
            this.connStr = connStr;
        }

        private DB Db() { return connStr == null ? new DB() : new DB(connStr); }

        /// <summary>
        /// The recipe lines of the open orders, each with its order's header (the columns of
        /// ControllerModel.FormulaDetailModel), the first order of the queue first.
        /// </summary>
        public DataSet GetWorkOrder()
        {
            return Db().Query("select t1.BU_Code,t1.WorkOrderNo,t1.ProductNo,t2.FormulaCode FormulaNo,t2.FormulaName,t1.TargetBatchNum Batch," +
                "isnull(t1.FinishBatchNum,0)+1 CurrentBatch,t1.IsJump,DENSE_RANK() OVER (ORDER BY t1.IsJump desc,t1.Sort) DenseRank," +
                "t3.ChannelNo,t3.MaterialNo,t4.PartName MaterialName,t3.MaterialWeight SetValue,isnull(t3.Tolerance,0) Tolerance,isnull(t3.DropDiff,0) [Drop]" +
                " from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t2.[GUID]=t1.FormulaGUID" +
                " join t_MFG_WorkOrderFormula t3 on t3.WorkOrderNo=t1.WorkOrderNo left join t_BAS_Parts t4 on t4.PartNo=t3.MaterialNo" +
                " where t1.State<3 and isnull(t1.FinishBatchNum,0)<t1.TargetBatchNum" + Queue + ",t3.ChannelNo");
        }

        /// <summary>
        /// The schedule: the first Top orders of the queue whose State is at most MaxState, with
        /// OrderState, FormulaName, FormulaCode, WorkOrderNo and BatchNum (the batches to make).
        /// </summary>
        public DataTable GetWorkOrderList(int MaxState, int Top)
        {
            return Db().ExecuteDataTable("select top (@p1) t1.State OrderState,t2.FormulaName,t2.FormulaCode,t1.WorkOrderNo,t1.TargetBatchNum BatchNum" +
                " from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t2.[GUID]=t1.FormulaGUID where t1.State<=@p0" + Queue, MaxState, Top);
        }

        /// <summary>Sets the batches the order is to make (an order cut ends it at Batch).</summary>
        public void UpdateWorkOrder(string WorkOrderNo, int Batch)
        {
            Db().ExecuteNonQuery("update t_MFG_WorkOrder set TargetBatchNum=@p1 where WorkOrderNo=@p0", WorkOrderNo, Batch);
        }

        /// <summary>Jumps jWorkOrderNo ahead of the queue in place of WorkOrderNo.</summary>
        public void UpdateJumpState(string WorkOrderNo, string jWorkOrderNo)
        {
            var db = Db();
            db.ExecuteNonQuery("update t_MFG_WorkOrder set IsJump=0 where WorkOrderNo=@p0", WorkOrderNo);
            db.ExecuteNonQuery("update t_MFG_WorkOrder set IsJump=1 where WorkOrderNo=@p0", jWorkOrderNo);
        }

        /// <summary>The order a jump brings forward: the first waiting order of the queue; "" when there is none.</summary>
        public string GetJumpWorkOrderNo()
        {
            object no = Db().ExecuteScalar("select top 1 t1.WorkOrderNo from t_MFG_WorkOrder t1 where t1.State=1 and isnull(t1.FinishBatchNum,0)<t1.TargetBatchNum" + Queue);
            return no == null || no == DBNull.Value ? "" : no.ToString();
        }

        /// <summary>A waiting order is there to jump ahead.</summary>
        public bool CanJumpOrderQueue()
        {
            return System.Convert.ToInt32(Db().ExecuteScalar("select count(id) from t_MFG_WorkOrder where State=1 and isnull(FinishBatchNum,0)<TargetBatchNum")) > 0;
        }
    }
}
