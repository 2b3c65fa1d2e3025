using System;

namespace FormSystem.Model
{
    /// <summary>Report filter: date range, work order, formula and batch.</summary>
    public class ReportsModel
    {
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public string WorkOrderNo { get; set; } = "";
        public string FormulaCode { get; set; } = "";
        public string FormulaName { get; set; } = "";
        public int Batch { get; set; }
    }
}
