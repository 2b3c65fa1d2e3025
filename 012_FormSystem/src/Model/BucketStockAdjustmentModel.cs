/*
 * Data holder for one bucket stock adjustment: material, area, bucket, decimal quantity, integer
 * flag and a string timestamp.
 */
namespace FormSystem.Model
{
    public class BucketStockAdjustmentModel
    {
        public int id { get; set; }
        public string MaterialNo { get; set; }
        public int AreaNo { get; set; }
        public string BucketNo { get; set; }
        public decimal Qty { get; set; }
        public int AdjustFlag { get; set; }
        public string AdjustTime { get; set; }
    }
}
