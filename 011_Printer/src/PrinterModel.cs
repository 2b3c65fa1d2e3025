using System.Collections.Generic;
using ControllerModel;

namespace Printer
{
    /// <summary>
    /// One label job, read from the JSON list in Redis db 14 PrintBarCode.content that the
    /// controller engine (004) writes as WorkOrderCompletionBarcodeModel; Json.NET matches the
    /// names without regard to case. The engine sends no WeighingTime and no outside weighings,
    /// so those stay null.
    /// </summary>
    public class PrinterModel
    {
        public string WorkOrderNo { get; set; }
        public string FormulaNo { get; set; }
        public string Barcode { get; set; }
        public string WeighingTime { get; set; }
        /// <summary>This batch's number.</summary>
        public int CurrentBatch { get; set; }
        /// <summary>Batches the order is to make.</summary>
        public int Batch { get; set; }
        public List<WeighingRecordModel> listWeighingRecordModels { get; set; }
        public List<WeighingRecordModel> listOutsideWeighingRecordModels { get; set; }
    }
}
