/*
 * Builds SQL text for the material barcode, parts, bucket and bucket-stock tables and runs it
 * through a new DB instance in each method. String inputs pass through Esc before being placed
 * inside quoted literals, and most methods pick their table names from Veltevex.IntegratedDbMode.
 * ImportBarcode is the composite path: for each row it validates the columns, then calls
 * isPartNoExisting and IsBarcodeExsiting before AddBarcode. AddMSTankStorage records stock and
 * sets BeUsed on the scanned barcode, the flag that GetMaterialBarcodes, BarcodeCanBeDelete and
 * GetMaterialBarcode later read. Errors from the DB calls are rethrown to the caller unchanged.
 */
using FormSystem.Common;
using FormSystem.dbHelper;
using FormSystem.Model;
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;

namespace FormSystem.DAL
{
    /// <summary>
    /// Data access for material barcodes, parts, bins and bin stock. When Veltevex.IntegratedDbMode is
    /// set, tables are qualified with LineInventory.dbo. and bin stock rows are filtered or stamped
    /// with Veltevex.BU_Code and Veltevex.MachineID.
    /// </summary>
    public class D_MaterialBarcode
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. A'B
        /// becomes A''B. A null stays null and string.Format renders it as empty text, so a null
        /// filter in GetMaterialBarcodes becomes '%%', which matches any non-null value.
        /// </summary>
        private static string Esc(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 依据条码查询条码表
        /// </summary>
        /// <param name="mbm"></param>
        /// <returns></returns>
        public DataTable GetMaterialBarcodes(MaterialBarcodeModel mbm)
        {
            try
            {
                DB db = new DB();
                StringBuilder str = new StringBuilder();
                if (!Veltevex.IntegratedDbMode)
                {
                    str.AppendLine("select t1.id,t1.Barcode,t1.MaterialNo,t2.PartName,t1.UnitBarcodeWeight,t1.ExpirationDate,t1.LotNo, ");
                    // BarcodeState is 0 when BeUsed is not 1, 2 when the barcode is used and its
                    // stock row has Validflag 0, and 1 otherwise; a used barcode with no stock row
                    // also gets 1 because the null Validflag fails the =0 test. The descending
                    // sort lists state 2 first.
                    str.AppendLine("CASE WHEN t1.BeUsed=1 THEN CASE WHEN t3.Validflag=0 THEN 2 ELSE 1 END ELSE 0 END BarcodeState,t1.CreateTime from t_BAS_MaterialBarcode t1 ");
                    str.AppendLine(" left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo ");
                    str.AppendLine(" left join t_BAS_BucketStock t3 on t1.Barcode=t3.Barcode ");
                    // The one MaterialNo value is matched against both part number and part name,
                    // so a single search text finds either. Because t2.PartClass is then tested in
                    // the WHERE clause, barcodes whose MaterialNo has no parts row drop out even
                    // though t2 is left-joined.
                    str.AppendFormat(" where t1.Barcode like '%{0}%' and (t1.MaterialNo like '%{1}%' or t2.PartName like '%{2}%')", Esc(mbm.Barcode), Esc(mbm.MaterialNo), Esc(mbm.MaterialNo));
                    str.AppendLine(" and t2.PartClass='5' ");
                    if (mbm.OnlyShowNoUsed)
                    {
                        str.AppendLine(" and BeUsed=0 ");
                    }
                    if (mbm.QueryByDate)
                    {
                        // Applied only when QueryByDate is set; both bounds are inclusive and go
                        // into the text as quoted values.
                        str.AppendFormat(" and t1.CreateTime>='{0}' and t1.CreateTime<='{1}' ", mbm.DateFrom2, mbm.DateTo2);
                    }
                    str.Append(" Order by BarcodeState desc,Barcode,CreateTime");
                }
                else
                {
                    str.AppendLine("select t1.id,t1.Barcode,t1.MaterialNo,t2.PartName,t1.UnitBarcodeWeight,t1.ExpirationDate,t1.LotNo, ");
                    str.AppendLine("CASE WHEN t1.BeUsed=1 THEN CASE WHEN t3.Validflag=0 THEN 2 ELSE 1 END ELSE 0 END BarcodeState,t1.CreateTime ");
                    str.AppendLine(" from LineInventory.dbo.t_BAS_MaterialBarcode t1 ");
                    str.AppendLine(" left join LineInventory.dbo.t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo ");
                    str.AppendLine(" left join LineInventory.dbo.t_BAS_BucketStock t3 on t1.Barcode=t3.Barcode ");
                    // These Corp and MachineID tests are part of the join's ON clause, not the
                    // WHERE, so a barcode stays in the result whichever machine holds its stock;
                    // only the t3 columns turn null, and a used barcode whose stock row belongs to
                    // another machine reports state 1.
                    str.AppendLine(string.Format(" and t3.Corp='{0}' and t3.MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                    str.AppendFormat(" where t1.Barcode like '%{0}%' and (t1.MaterialNo like '%{1}%' or t2.PartName like '%{2}%')", Esc(mbm.Barcode), Esc(mbm.MaterialNo), Esc(mbm.MaterialNo));
                    str.AppendLine(" and t2.PartClass='5' ");
                    if (mbm.OnlyShowNoUsed)
                    {
                        str.AppendLine(" and BeUsed=0  ");
                    }
                    if (mbm.QueryByDate)
                    {
                        str.AppendFormat(" and t1.CreateTime>='{0}' and t1.CreateTime<='{1}' ", mbm.DateFrom2, mbm.DateTo2);
                    }
                    str.AppendLine(" Order by BarcodeState desc,Barcode,CreateTime");
                }
                return db.ExecuteDataTable(str.ToString());
            }
            catch
            {
                throw;
            }

        }
        /// <summary>
        /// 条码是否存在
        /// </summary>
        /// <param name="mbm"></param>
        /// <returns></returns>
        public bool IsBarcodeExsiting(MaterialBarcodeModel mbm)
        {
            try
            {
                DB db = new DB();
                // Exact match on Barcode, unlike the LIKE search in GetMaterialBarcodes; the
                // scalar count is parsed back through its string form and any count above zero
                // means the barcode is already stored.
                return int.Parse(db.ExecuteScalar(string.Format("select COUNT(id) from {0}t_BAS_MaterialBarcode where Barcode='{1}'", Veltevex.IntegratedDbMode ? "LineInventory.dbo." : string.Empty, Esc(mbm.Barcode))).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 新增条码
        /// </summary>
        /// <param name="mbm"></param>
        public void AddBarcode(MaterialBarcodeModel mbm)
        {
            try
            {
                DB db = new DB();
                StringBuilder str = new StringBuilder();
                // Placeholder {6} is the table prefix, passed last. UnitBarcodeWeight is written
                // as an unquoted number and ExpirationDate as quoted text; BeUsed and LotNo are
                // not in the column list.
                str.AppendFormat("INSERT INTO {6}t_BAS_MaterialBarcode(Barcode,MaterialNo,UnitBarcodeWeight,ExpirationDate,WorkOrderNo,MaterialIssueNo) VALUES('{0}','{1}',{2},'{3}','{4}','{5}')", Esc(mbm.Barcode), Esc(mbm.MaterialNo), mbm.UnitBarcodeWeight, mbm.ExpirationDate, Esc(mbm.WorkOrderNo), Esc(mbm.MaterialIssueNo), Veltevex.IntegratedDbMode ? "LineInventory.dbo." : string.Empty);
                db.ExecuteNonQuery(str.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 导入条码表
        /// </summary>
        /// <returns></returns>
        public int ImportBarcode(DataTable dt, bool NeedCheckExpirationDate)
        {
            try
            {
                Veltevex d = new Veltevex();
                int num = 0;
                // Rows are read by position: 0 barcode, 1 material number, 2 unit weight, 3
                // expiration date, 4 work order, 5 issue number. A row is skipped without error
                // when d.isFloat rejects column 2, when the date check fails, when the part is
                // unknown or when the barcode already exists; only inserted rows add to num. Three
                // rows where one has weight abc and one repeats a stored barcode return 1.
                foreach (DataRow dr in dt.Rows)
                {
                    MaterialBarcodeModel mbm = new MaterialBarcodeModel();
                    if (d.isFloat(dr[2].ToString()))
                    {
                        if (NeedCheckExpirationDate)
                        {
                            // With checking on, a blank or unparseable column 3 skips the row
                            // instead of failing the import.
                            if (!d.IsDate(dr[3].ToString()) || string.IsNullOrWhiteSpace(dr[3].ToString()))
                            {
                                continue;
                            }
                            mbm.ExpirationDate = DateTime.Parse(dr[3].ToString());
                        }
                        else
                        {
                            // With checking off, every row gets the same fixed far-future date and
                            // column 3 is not read.
                            mbm.ExpirationDate = DateTime.Parse("9999/1/1");
                        }
                        mbm.Barcode = dr[0].ToString();
                        mbm.MaterialNo = dr[1].ToString();
                        mbm.UnitBarcodeWeight = decimal.Parse(dr[2].ToString());
                        mbm.WorkOrderNo = dr[4].ToString();
                        mbm.MaterialIssueNo = dr[5].ToString();
                        PartsModel pm = new PartsModel();
                        pm.PartNo = dr[1].ToString();
                        // The existence check queries the database after each earlier insert, so a
                        // barcode repeated inside the same table is added once and later copies
                        // are skipped. Each check and insert is a separate DB call, so if a later
                        // row throws, rows already added stay stored and no count is returned.
                        if (isPartNoExisting(pm) && !IsBarcodeExsiting(mbm))
                        {
                            AddBarcode(mbm);
                            num++;
                        }
                    }
                }
                return num;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// True when no row with this barcode has BeUsed=1, which includes a barcode that does not
        /// exist at all.
        /// </summary>
        public bool BarcodeCanBeDelete(MaterialBarcodeModel mbm)
        {
            try
            {
                DB db = new DB();
                return int.Parse(db.ExecuteScalar(string.Format("select COUNT(id) from {0}t_BAS_MaterialBarcode where Barcode='{1}' and BeUsed=1", Veltevex.IntegratedDbMode ? "LineInventory.dbo." : string.Empty, Esc(mbm.Barcode))).ToString()) <= 0;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 删除条码
        /// </summary>
        /// <param name="mbm"></param>
        public void DeleteBarcode(MaterialBarcodeModel mbm)
        {
            try
            {
                DB db = new DB();
                StringBuilder str = new StringBuilder();
                // Removes every row carrying this barcode without looking at BeUsed; the
                // used-barcode test is BarcodeCanBeDelete.
                str.AppendFormat("DELETE FROM {1}t_BAS_MaterialBarcode WHERE Barcode='{0}'", Esc(mbm.Barcode), Veltevex.IntegratedDbMode ? "LineInventory.dbo." : string.Empty);
                db.ExecuteNonQuery(str.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取物料编号和默认重量
        /// </summary>
        /// <returns></returns>
        public DataTable GetParts()
        {
            try
            {
                DB db = new DB();
                return db.ExecuteDataTable(string.Format("select PartNo,PartName,UnitBarcodeWeight from {0}t_BAS_Parts where ValidFlag=1 and PartClass='5' order by PartNo", Veltevex.IntegratedDbMode ? "LineInventory.dbo." : string.Empty));
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取称重配方秤仓物料编号
        /// </summary>
        /// <returns></returns>
        public DataTable GetTankAndMaterials()
        {
            try
            {
                DB db = new DB();
                StringBuilder str = new StringBuilder();
                // The last two characters of BucketNo are cast to an integer and compared with a
                // count, so they must be digits or the query fails; with MSBucketNum 3, buckets
                // ending 01 to 03 pass and one ending 04 does not. ScaleNum 0 lists only the MT
                // group.
                if (Veltevex.ScaleNum == 0)
                {
                    str.AppendLine(" select BucketNo,PartNo from t_BAS_Buckets");
                    str.AppendLine(string.Format(" where CAST(RIGHT(BucketNo,2) AS INT)<={0} and BucketGroup='MT'", Veltevex.MSBucketNum));
                }
                else
                {
                    str.AppendLine(" select BucketNo,PartNo from t_BAS_Buckets");
                    // Other groups are capped by MachineNum() instead, and the MT group is added
                    // through UNION ALL only when OnLineManualScaleType is at least 2 and MSBucket
                    // is set; the two parts cannot overlap because one excludes MT and the other
                    // requires it.
                    str.AppendLine(string.Format(" where CAST(RIGHT(BucketNo,2) AS INT)<={0} and BucketGroup!='MT'", Veltevex.MachineNum()));
                    if (Veltevex.OnLineManualScaleType >= 2 && Veltevex.MSBucket)
                    {
                        str.AppendLine(" union all");
                        str.AppendLine(" select BucketNo,PartNo from t_BAS_Buckets");
                        str.AppendLine(string.Format(" where CAST(RIGHT(BucketNo,2) AS INT)<={0} and BucketGroup='MT'", Veltevex.MSBucketNum));
                    }
                }
                return db.ExecuteDataTable(str.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 添加人工称重秤仓库存（无条码）
        /// </summary>
        /// <param name="MaterialNo"></param>
        /// <param name="TankNo"></param>
        /// <param name="dWt"></param>
        public void AddTankStorageWithoutBarcode(string MaterialNo, string TankNo, decimal dWt)
        {
            try
            {
                DB d = new DB();
                StringBuilder str = new StringBuilder();
                // Qty and SignedQty both start at dWt. In integrated mode the row also gets AreaNo
                // 1 and the current Corp and MachineID, the values the machine-filtered joins in
                // this class match on.
                if(!Veltevex.IntegratedDbMode)
                    str.AppendFormat("insert into t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty) values('{0}','{1}',{2},{3})", Esc(MaterialNo), Esc(TankNo), dWt, dWt);
                else
                {
                    str.AppendFormat("insert into LineInventory.dbo.t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,AreaNo,Corp,MachineID) values('{0}','{1}',{2},{3},1,'{4}',{5})", Esc(MaterialNo), Esc(TankNo), dWt, dWt, Veltevex.BU_Code, Veltevex.MachineID);
                }
                d.ExecuteNonQuery(str.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取人工称量的物料
        /// </summary>
        /// <returns></returns>
        public DataTable GetMSMaterials()
        {
            try
            {
                DB db = new DB();
                StringBuilder str = new StringBuilder();
                if (!Veltevex.IntegratedDbMode)
                {
                    // A part is kept only when the left join finds no bucket for it (BucketNo is
                    // null), so the result is valid PartClass 5 parts not assigned to any bucket.
                    str.AppendLine(" select t1.PartNo MaterialNo,PartName MaterialName ");
                    str.AppendLine(" from t_BAS_Parts t1");
                    str.AppendLine(" left join t_BAS_Buckets t2");
                    str.AppendLine(" on t2.PartNo = t1.PartNo");
                    str.AppendLine(" where t1.PartClass=5 and t1.ValidFlag=1");
                    str.AppendLine(" and t2.BucketNo is null  ");
                    str.AppendLine(" order by t1.PartNo");
                }
                else
                {
                    str.AppendLine(" select t1.PartNo MaterialNo,PartName MaterialName ");
                    str.AppendLine(" from LineInventory.dbo.t_BAS_Parts t1");
                    str.AppendLine(" left join t_BAS_Buckets t2");
                    str.AppendLine(" on t2.PartNo = t1.PartNo");
                    // The Corp and MachineID tests sit in the ON clause, so a part assigned only
                    // to another machine's bucket still counts as unassigned. t_BAS_Buckets
                    // carries no LineInventory.dbo. prefix, so it is read from the connection's
                    // current database.
                    str.AppendLine(string.Format(" and t2.Corp='{0}' and t2.MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                    str.AppendLine(" where t1.PartClass=5 and t1.ValidFlag=1");
                    str.AppendLine(" and t2.BucketNo is null ");
                    str.AppendLine(" order by t1.PartNo");
                }
                return db.ExecuteDataTable(str.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取物料条码
        /// </summary>
        /// <returns></returns>
        public DataTable GetMaterialBarcode()
        {
            try
            {
                DB db = new DB();
                StringBuilder str = new StringBuilder();
                if (!Veltevex.IntegratedDbMode)
                {
                    // Only unused barcodes are returned. MaterialBarcode joins the two codes, e.g.
                    // M100 and B7 give M100-B7; a null weight reads as 0 and a null expiration
                    // date as 2000-1-1.
                    str.AppendLine(" select Barcode,MaterialNo,MaterialNo +'-'+ Barcode MaterialBarcode");
                    str.AppendLine(" ,ISNULL(UnitBarcodeWeight,0) UnitBarcodeWeight,ISNULL(ExpirationDate,'2000-1-1') ExpirationDate,LotNo ");
                    str.AppendLine(" from t_BAS_MaterialBarcode");
                    str.AppendLine(" where BeUsed=0");
                    str.AppendLine(" order by MaterialNo,Barcode");
                }
                else
                {
                    str.AppendLine(" select Barcode,MaterialNo,MaterialNo +'-'+ Barcode MaterialBarcode");
                    str.AppendLine(" ,ISNULL(UnitBarcodeWeight,0) UnitBarcodeWeight,ISNULL(ExpirationDate,'2000-1-1') ExpirationDate,LotNo ");
                    str.AppendLine(" from LineInventory.dbo.t_BAS_MaterialBarcode");
                    str.AppendLine(" where BeUsed=0");
                    str.AppendLine(" order by MaterialNo,Barcode");
                }
                return db.ExecuteDataTable(str.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 添加人工称量库存（条码）
        /// </summary>
        /// <param name="MaterialNo"></param>
        /// <param name="dWt"></param>
        /// <param name="Barcode"></param>
        public void AddMSTankStorage(string MaterialNo, decimal dWt, string Barcode,string LotNo, int MachineID)
        {
            try
            {
                // Up to two statements are collected in al and handed to ExecuteSqlTran_1
                // together: the stock insert, and the BeUsed update when a barcode is given.
                ArrayList al = new ArrayList();
                StringBuilder str = new StringBuilder();
                if (!Veltevex.IntegratedDbMode)
                {
                    str.AppendLine(" insert into t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Barcode,LotNo) ");
                    // values( is left open here; each optional value is appended with its leading
                    // comma and the closing parenthesis comes last. BucketNo is always 0 and {1}
                    // fills both Qty and SignedQty. For material M1, weight 2.5, barcode B9 and a
                    // blank lot the text reads values('M1',0,2.5,2.5 ,'B9' ,NULL ) and the update
                    // then marks B9 used.
                    str.AppendFormat(" values('{0}',0,{1},{1}", Esc(MaterialNo), dWt);
                    if (!string.IsNullOrWhiteSpace(Barcode))
                    {
                        str.AppendLine(string.Format(" ,'{0}'", Esc(Barcode)));
                    }
                    else
                    {
                        str.AppendLine(" ,NULL");
                    }
                    if (!string.IsNullOrWhiteSpace(LotNo))
                    {
                        str.AppendLine(string.Format(" ,'{0}'", Esc(LotNo)));
                    }
                    else
                    {
                        str.AppendLine(" ,NULL");
                    }
                    str.AppendLine(" )");
                    al.Add(str.ToString());
                    if (!string.IsNullOrWhiteSpace(Barcode))
                    {
                        // Clear is needed because the builder still holds the insert text already
                        // copied into al.
                        str.Clear();
                        str.AppendLine(" update t_BAS_MaterialBarcode");
                        str.AppendLine(" set BeUsed=1");
                        str.AppendLine(string.Format(" where Barcode='{0}'", Esc(Barcode)));
                        al.Add(str.ToString());
                    }
                }
                else
                {
                    str.AppendLine(" insert into LineInventory.dbo.t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Barcode,LotNo,AreaNo,Corp,MachineID) ");
                    str.AppendFormat(" values('{0}',0,{1},{1}", Esc(MaterialNo), dWt);
                    if (!string.IsNullOrWhiteSpace(Barcode))
                    {
                        str.AppendLine(string.Format(" ,'{0}'", Esc(Barcode)));
                    }
                    else
                    {
                        str.AppendLine(" ,NULL");
                    }
                    if (!string.IsNullOrWhiteSpace(LotNo))
                    {
                        str.AppendLine(string.Format(" ,'{0}'", Esc(LotNo)));
                    }
                    else
                    {
                        str.AppendLine(" ,NULL");
                    }
                    // These three values follow LotNo, matching the AreaNo, Corp, MachineID order
                    // of the column list.
                    str.AppendLine(string.Format(" ,1,'{0}',{1}", Veltevex.BU_Code, Veltevex.MachineID));
                    str.AppendLine(" )");
                    al.Add(str.ToString());
                    if (!string.IsNullOrWhiteSpace(Barcode))
                    {
                        str.Clear();
                        str.AppendLine(" update LineInventory.dbo.t_BAS_MaterialBarcode");
                        str.AppendLine(" set BeUsed=1");
                        str.AppendLine(string.Format(" where Barcode='{0}'", Esc(Barcode)));
                        al.Add(str.ToString());
                    }
                }
                DB db = new DB();
                db.ExecuteSqlTran_1(al);
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// 检查物料编号是否存在
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        public bool isPartNoExisting(PartsModel pm)
        {
            try
            {
                DB db = new DB();
                // Exact PartNo match with no ValidFlag or PartClass test, so ImportBarcode accepts
                // material numbers that GetParts would not list.
                return int.Parse(db.ExecuteScalar(string.Format("select COUNT(PartNo) from {0}t_BAS_Parts where PartNo='{1}'", Veltevex.IntegratedDbMode ? "LineInventory.dbo." : string.Empty, Esc(pm.PartNo))).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }
    }
}
