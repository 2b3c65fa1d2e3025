namespace ControllerModel
{
    /// <summary>
    /// One hopper's weighing in a batch (kg). Saved by ControllerDAL.WeighingRecord and sent, in a
    /// WorkOrderCompletionBarcodeModel, to the label printer (011) through Redis db 14 PrintBarCode.
    /// </summary>
    public class WeighingRecordModel
    {
        public int Batch { get; set; }
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        /// <summary>Hopper channel, "NO.01" ...</summary>
        public string ChannelNo { get; set; }
        public decimal SetValue { get; set; }
        public decimal WeighingValue { get; set; }
        /// <summary>0 in tolerance, 1 out of tolerance, 2 not dosed (given up).</summary>
        public int IsError { get; set; }
        /// <summary>The hopper's number, 1 ...</summary>
        public int ChannelNo_Sort { get; set; }
    }
}
