/*
 * Plain data holder for one work-order row, with no behaviour.
 */
namespace FormSystem.Model
{
    /// <summary>Work order (t_MFG_WorkOrder): TargetBatchNum is its OrderBatchNum.</summary>
    public class WorkOrderModel
    {
        public int id { get; set; }
        public string WorkOrderNo { get; set; }
        public string FormulaGUID { get; set; }
        public string ProductNo { get; set; }
        public int OrderBatchNum { get; set; }
        /// <summary>
        /// Nullable unlike OrderBatchNum, so a target can be absent while the order count is always
        /// set.
        /// </summary>
        public int? TargetBatchNum { get; set; }
        public int FinishBatchNum { get; set; }
    }
}
