/*
 * Plain data holder for one work-order line on a tank: batch counts, set value with tolerance and
 * drop, actual and tare weights, and material and channel identity. Nothing checks these values
 * against one another.
 */
namespace ControllerLib.Business.Model
{
    /// <summary>
    /// 工单模型
    /// </summary>
    public class FormulaModel
    {
        public int TankNo { get; set; }
        public string WorkOrdrNo { get; set; }
        public int FinishBatch { get; set; }
        public int Batch { get; set; }
        public int CurrentBatch { get; set; }
        public double SetValue { get; set; }
        public double Tolerance { get; set; }
        public double Drop { get; set; }
        public double ActualValue { get; set; }
        public double TareWeight { get; set; }
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        public string ChannelNo { get; set; }
        /// <summary>
        /// This is an int rather than a bool, so any integer value is accepted.
        /// </summary>
        public int IsError { get; set; }
        /// <summary>
        /// 推关完成
        /// </summary>
        public bool IsComplete { get; set; }
    }
}
