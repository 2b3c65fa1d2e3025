using System.Collections.Generic;

namespace ControllerModel
{
    /// <summary>
    /// A finished batch: its weighings, its barcode (order number + batch in four digits) and the
    /// total-check result. Saved by ControllerDAL.WeighingRecord.AddWeighingRecord; the label printer
    /// (011) reads a JSON list of these from Redis db 14 PrintBarCode.content.
    /// </summary>
    public class WorkOrderCompletionBarcodeModel
    {
        public List<WeighingRecordModel> ListWeighingRecordModels { get; set; }
        public string WorkOrderNo { get; set; }
        public int FinishBatch { get; set; }
        /// <summary>Batches the order is to make.</summary>
        public int Batch { get; set; }
        /// <summary>This batch's number.</summary>
        public int CurrentBatch { get; set; }
        public string Barcode { get; set; }
        public string FormulaNo { get; set; }
        /// <summary>Net weight on the total-check scale (kg).</summary>
        public double CheckWeight { get; set; }
        public bool IsCheckingError { get; set; }
        public bool IsWeighingError { get; set; }
        public string OperatorID { get; set; }
    }
}
