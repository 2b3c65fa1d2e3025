/*
 * Plain data holder for one part or raw-material row, with no behaviour.
 */
namespace FormSystem.Model
{
    /// <summary>Part or raw material (t_BAS_Parts).</summary>
    public class PartsModel
    {
        public string PartNo { get; set; }
        public string PartName { get; set; }
        public string PartClass { get; set; }
        public string Units { get; set; }
        public string Notes { get; set; }
        public string BarcodeFormat { get; set; }
        /// <summary>
        /// The weights and UsefulLife are non-nullable, so a part without them reads as zero.
        /// </summary>
        public decimal UnitBarcodeWeight { get; set; }
        public decimal UnitBagWeight { get; set; }
        public int UsefulLife { get; set; }
    }
}
