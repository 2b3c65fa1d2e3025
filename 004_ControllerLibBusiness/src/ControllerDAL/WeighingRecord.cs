using System.Collections.Generic;
using System.Linq;
using ControllerLib.Business.Component;
using ControllerModel;
using FormSystem.dbHelper;

namespace ControllerDAL
{
    /// <summary>
    /// The controller's production records: finished batches and their weighings, real-time
    /// weighings (which draw the hopper's stock), order states, and the scales' calibration and
    /// check records. Weights in kg.
    /// </summary>
    public class WeighingRecord
    {
        private readonly string connStr;

        public WeighingRecord() { }

        public WeighingRecord(string connStr)
        {
            this.connStr = connStr;
        }

        private DB Db() { return connStr == null ? new DB() : new DB(connStr); }

        /// <summary>
        /// A finished batch: its barcode row (t_MFG_WorkOrderCompletionBarcode, weight = the sum of
        /// the weighings) when it has a barcode, each weighing (t_MFG_WeighingRecord), and the
        /// order's finished batches (FinishBatchNum) raised to the batch's number.
        /// </summary>
        public void AddWeighingRecord(WorkOrderCompletionBarcodeModel model)
        {
            var db = Db();
            var weighings = model.ListWeighingRecordModels ?? new List<WeighingRecordModel>();
            if (!string.IsNullOrEmpty(model.Barcode))
            {
                db.ExecuteNonQuery("insert into t_MFG_WorkOrderCompletionBarcode(MachineID,WorkOrderNo,Batch,Barcode,BatchWeight,ReweighingWeight,IsCheckingError,op1)" +
                    " values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7)", MachineAttribute.MachineID, model.WorkOrderNo, model.CurrentBatch, model.Barcode,
                    weighings.Sum(w => w.WeighingValue), (decimal)model.CheckWeight, model.IsCheckingError ? 1 : 0, model.OperatorID);
            }
            foreach (var w in weighings)
            {
                db.ExecuteNonQuery("insert into t_MFG_WeighingRecord(MachineID,WorkOrderNo,Batch,ChannelNo,MaterialNo,WeighingValue,IsError) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6)",
                    MachineAttribute.MachineID, model.WorkOrderNo, w.Batch, w.ChannelNo, w.MaterialNo, w.WeighingValue, w.IsError);
            }
            db.ExecuteNonQuery("update t_MFG_WorkOrder set FinishBatchNum=@p1 where WorkOrderNo=@p0 and isnull(FinishBatchNum,0)<@p1", model.WorkOrderNo, model.CurrentBatch);
        }

        /// <summary>
        /// A weighing as it happens (t_MFG_RealtimeWeighingRecord); the amount leaves the hopper's
        /// stock (a t_BAS_BucketStock row of negative SignedQty).
        /// </summary>
        public void AddRealTimeWeighingRecord(WeighingRecordModel model)
        {
            var db = Db();
            db.ExecuteNonQuery("insert into t_MFG_RealtimeWeighingRecord(Batch,ChannelNo,MaterialNo,WeighingValue) values(@p0,@p1,@p2,@p3)",
                model.Batch, model.ChannelNo, model.MaterialNo, model.WeighingValue);
            db.ExecuteNonQuery("insert into t_BAS_BucketStock(MachineID,MaterialNo,BucketNo,Qty,SignedQty) values(@p0,@p1,@p2,@p3,@p4)",
                MachineAttribute.MachineID, model.MaterialNo, model.ChannelNo, model.WeighingValue, -model.WeighingValue);
        }

        /// <summary>
        /// Sets an order's state (1 waiting, 2 in production, 3 finished); the first start and the
        /// finish are timed. An empty number stands for the orders in production (after a reset
        /// they wait again).
        /// </summary>
        public void UpdateWorkOrderState(string WorkOrderNo, int OrderState)
        {
            Db().ExecuteNonQuery("update t_MFG_WorkOrder set State=@p1,StartTime=case when @p1=2 and StartTime is null then getdate() else StartTime end," +
                "FinishTime=case when @p1=3 then getdate() else FinishTime end where WorkOrderNo=@p0 or (@p0='' and State=2)", WorkOrderNo ?? "", OrderState);
        }

        /// <summary>The scales' span calibrations (t_MFG_AutoCheckScaleRecord).</summary>
        public void AddAutoCheckScaleRecord(List<AutoCalibrateScaleModel> models)
        {
            var db = Db();
            foreach (var m in models)
            {
                db.ExecuteNonQuery("insert into t_MFG_AutoCheckScaleRecord(Corp,MachineID,ScaleNo,Tolerance,StandardValue,RealValue,StartTime,EndTime) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7)",
                    m.BU_Code, m.MachineID, m.ScaleNo, (decimal)m.Tolerance, (decimal)m.SetValue, (decimal)m.CalibrateRealValue, m.CalibrateStartTime, m.CalibrateEndTime);
            }
        }

        /// <summary>
        /// The scales' check weighings: into t_MFG_EmptyBucketCheckScale when EmptyBucket (a
        /// standard bucket weighed on each scale), else into t_MFG_AutoCheckScaleRecord.
        /// </summary>
        public void AddScaleCheckDataToDB(List<ScaleCheckModel> models, bool EmptyBucket)
        {
            var db = Db();
            string table = EmptyBucket ? "t_MFG_EmptyBucketCheckScale" : "t_MFG_AutoCheckScaleRecord";
            foreach (var m in models)
            {
                db.ExecuteNonQuery("insert into " + table + "(Corp,MachineID,ScaleNo,Tolerance,StandardValue,RealValue,StartTime,EndTime) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7)",
                    m.BU_Code, m.MachineID, int.Parse(m.ScaleNo), decimal.Parse(m.Tolerance), decimal.Parse(m.StandardValue), decimal.Parse(m.RealValue), m.StartTime, m.EndTime);
            }
        }
    }
}
