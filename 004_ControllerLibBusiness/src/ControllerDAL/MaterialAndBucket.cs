using System.Data;
using FormSystem.DAL;
using FormSystem.dbHelper;

namespace ControllerDAL
{
    /// <summary>
    /// The hoppers' materials and stock for the controller: FormSystem's D_MaterialAndBucket (its
    /// GetBucketsQty: BucketNo, Qty in the scale's unit), with the materials by hopper and the
    /// stock that a scanned material barcode brings.
    /// </summary>
    public class MaterialAndBucket : D_MaterialAndBucket
    {
        private readonly string connStr;

        public MaterialAndBucket() { }

        public MaterialAndBucket(string connStr)
        {
            this.connStr = connStr;
        }

        private DB Db() { return connStr == null ? new DB() : new DB(connStr); }

        /// <summary>Each hopper (BucketNo, "NO.01" ...) with its material's PartNo and PartName.</summary>
        public DataSet GetMaterialBuckets()
        {
            return Db().Query("select t1.BucketNo,t1.PartNo,t2.PartName from t_BAS_Buckets t1" +
                " left join t_BAS_Parts t2 on t2.PartNo=t1.PartNo order by t1.BucketNo");
        }

        /// <summary>
        /// An unused material barcode with its material, weight (kg) and lot, and the hopper
        /// (BucketNo) that holds the material; no row for a barcode unknown or used.
        /// </summary>
        public DataTable GetBarcodeBucket(string Barcode)
        {
            return Db().ExecuteDataTable("select t1.MaterialNo,isnull(t1.UnitBarcodeWeight,0) UnitBarcodeWeight,t1.LotNo,t2.BucketNo from t_BAS_MaterialBarcode t1" +
                " left join t_BAS_Buckets t2 on t2.PartNo=t1.MaterialNo where t1.Barcode=@p0 and t1.BeUsed=0 order by t2.BucketNo", Barcode);
        }

        /// <summary>The barcode's material goes into the hopper's stock, and the barcode is used.</summary>
        public void AddBarcodeStock(string Barcode, string MaterialNo, string BucketNo, decimal Qty, string LotNo, string OperatorID)
        {
            var db = Db();
            db.ExecuteNonQuery("insert into t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Barcode,LotNo,op1) values(@p0,@p1,@p2,@p2,@p3,@p4,@p5)",
                MaterialNo, BucketNo, Qty, Barcode, LotNo, OperatorID);
            db.ExecuteNonQuery("update t_BAS_MaterialBarcode set BeUsed=1 where Barcode=@p0", Barcode);
        }
    }
}
