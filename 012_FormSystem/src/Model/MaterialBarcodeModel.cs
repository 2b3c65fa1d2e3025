/*
 * One class serves both as a barcode row and as its search filter, with no behaviour or
 * validation.
 */
using System;

namespace FormSystem.Model
{
    /// <summary>Material barcode record and its search filter (t_BAS_MaterialBarcode).</summary>
    public class MaterialBarcodeModel
    {
        public string Barcode { get; set; }
        public string MaterialNo { get; set; }
        public string WorkOrderNo { get; set; }
        public string MaterialIssueNo { get; set; }
        /// <summary>
        /// These two flags are filter switches with no counterpart among the record fields.
        /// </summary>
        public bool OnlyShowNoUsed { get; set; }
        public bool QueryByDate { get; set; }
        /// <summary>
        /// Non-nullable, so an unset date holds DateTime's default.
        /// </summary>
        public DateTime DateFrom2 { get; set; }
        public DateTime DateTo2 { get; set; }
        public DateTime ExpirationDate { get; set; }
        public decimal UnitBarcodeWeight { get; set; }
    }
}
