namespace ControllerModel
{
    /// <summary>
    /// One recipe line of an open work order, with the order's header: a row of
    /// ControllerDAL.WorkOrder.GetWorkOrder(). Weights in the recipe's unit (kg).
    /// </summary>
    public class FormulaDetailModel
    {
        public string BU_Code { get; set; }
        public string WorkOrderNo { get; set; }
        public string ProductNo { get; set; }
        public string FormulaNo { get; set; }
        public string FormulaName { get; set; }
        /// <summary>Batches the order is to make.</summary>
        public int Batch { get; set; }
        /// <summary>The batch the order makes next (finished batches + 1).</summary>
        public int CurrentBatch { get; set; }
        /// <summary>The order was jumped ahead of the queue.</summary>
        public bool IsJump { get; set; }
        /// <summary>The order's place among the open orders, from 1.</summary>
        public int DenseRank { get; set; }
        /// <summary>Hopper channel, "NO.01" ...</summary>
        public string ChannelNo { get; set; }
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        public decimal SetValue { get; set; }
        public decimal Tolerance { get; set; }
        /// <summary>The material still falling when the feed stops (落差).</summary>
        public decimal Drop { get; set; }
    }
}
