/*
 * Builds SQL text for bucket stock views, stock adjustment inserts, adjustment history and
 * per-work-order stock snapshots, and runs each statement through a new DB instance. Every method
 * except GetBucketStock branches on Common.Veltevex.IntegratedDbMode. When it is false, the SQL
 * targets tables in the connected database. When it is true, the SQL targets LineInventory.dbo
 * tables and narrows rows to AreaNo 1 and the configured BU_Code and MachineID. GetBucketStock
 * branches on ScaleNum instead. Text values from callers go through SqlText before they are placed
 * inside quoted literals. No method keeps state between calls, and each catch block rethrows.
 */
using FormSystem.dbHelper;
using FormSystem.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace FormSystem.DAL
{
    public class D_BucketStockAdjust
    {
        /// <summary>
        ///获取料仓物料信息与理论称量值
        /// </summary>
        public DataTable GetBucketStock()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // A ScaleNum of 0 selects only buckets in group MT. Any other value selects the
                // non-MT buckets and may append the MT ones after them.
                if (Common.Veltevex.ScaleNum == 0) //汇加方案
                {
                    // Each bucket gets its net stock as the sum of SignedQty over valid stock
                    // rows, times 1000. The left join with ISNULL gives 0 for buckets that have no
                    // valid stock. Qty and Qty2 hold the same value in every returned row.
                    sb.Append("select t1.BucketNo,t1.PartNo,ISNULL(t2.Qty*1000,0) Qty,ISNULL(t2.Qty*1000,0) Qty2 from t_BAS_Buckets t1 "); //到0.01g
                    sb.Append(" left join (select BucketNo,SUM(SignedQty) Qty from t_BAS_BucketStock where Validflag=1 group by BucketNo) t2 on t1.BucketNo=t2.BucketNo ");
                    // The last two characters of BucketNo are cast to an integer and compared with
                    // the limit. For example, a BucketNo ending in 07 passes when MSBucketNum is 7
                    // or more.
                    sb.AppendFormat(" where CAST(RIGHT(t1.BucketNo,2) AS INT)<={0} and BucketGroup='MT'", Common.Veltevex.MSBucketNum);
                }
                else //前置方案
                {
                    sb.Clear();
                    sb.Append("select t1.BucketNo,t1.PartNo,ISNULL(t2.Qty*1000,0) Qty,ISNULL(t2.Qty*1000,0) Qty2 from t_BAS_Buckets t1 "); //到0.01g
                    sb.Append(" left join (select BucketNo,SUM(SignedQty) Qty from t_BAS_BucketStock where Validflag=1 group by BucketNo) t2 on t1.BucketNo=t2.BucketNo ");
                    // MachineNum() is the upper bound for the non-MT buckets.
                    sb.AppendFormat(" where CAST(RIGHT(t1.BucketNo,2) AS INT)<={0} and BucketGroup!='MT'", Common.Veltevex.MachineNum());
                    // The MT rows are added only when OnLineManualScaleType is at least 2 and
                    // MSBucket is set. Both parts return the same four columns, which union all
                    // needs.
                    if (Common.Veltevex.OnLineManualScaleType >= 2 && Common.Veltevex.MSBucket)//附加料仓
                    {
                        sb.AppendLine(" union all");
                        sb.Append("select t1.BucketNo,t1.PartNo,ISNULL(t2.Qty*1000,0) Qty,ISNULL(t2.Qty*1000,0) Qty2 from t_BAS_Buckets t1 "); //到0.01g
                        sb.Append(" left join (select BucketNo,SUM(SignedQty) Qty from t_BAS_BucketStock where Validflag=1 group by BucketNo) t2 on t1.BucketNo=t2.BucketNo ");
                        sb.AppendFormat(" where CAST(RIGHT(t1.BucketNo,2) AS INT)<={0} and BucketGroup='MT'", Common.Veltevex.MSBucketNum);
                    }
                }
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                // A bare throw rethrows the database exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// 获取手动称料仓剩余信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetBuckStockMS()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Both branches list stock by bucket and material for materials that no
                // t_BAS_Buckets row has as its PartNo. The left join plus "t3.BucketNo is null"
                // keeps only the stock rows that found no bucket.
                if (Common.Veltevex.IntegratedDbMode == false)
                {

                    // Each SignedQty is multiplied by 1000 before summing per BucketNo, MaterialNo
                    // and PartName. PartName is null when no t_BAS_Parts row matches.
                    sb.AppendLine(" select t1.BucketNo,t1.MaterialNo,t2.PartName,sum(ISNULL(t1.SignedQty * 1000,0)) Qty ,sum(ISNULL(t1.SignedQty *1000,0)) Qty2 ");
                    sb.AppendLine(" from t_BAS_BucketStock t1");
                    sb.AppendLine(" left join t_BAS_Parts t2");
                    sb.AppendLine(" on t2.PartNo = t1.MaterialNo");
                    sb.AppendLine(" left join t_BAS_Buckets t3");
                    sb.AppendLine(" on t3.PartNo = t1.MaterialNo");
                    sb.AppendLine(" where t1.Validflag=1 and t3.BucketNo is null");
                    sb.AppendLine(" group by t1.BucketNo,t1.MaterialNo ,t2.PartName ");
                }
                else
                {
                    sb.AppendLine(" select t1.BucketNo,t1.MaterialNo,t2.PartName,sum(ISNULL(t1.SignedQty * 1000,0)) Qty ,sum(ISNULL(t1.SignedQty *1000,0)) Qty2 ");
                    sb.AppendLine(" from LineInventory.dbo.t_BAS_BucketStock t1");
                    sb.AppendLine(" left join LineInventory.dbo.t_BAS_Parts t2");
                    sb.AppendLine(" on t2.PartNo = t1.MaterialNo");
                    sb.AppendLine(" left join t_BAS_Buckets t3");//料仓表
                    sb.AppendLine(" on t3.PartNo = t1.MaterialNo");
                    // In integrated mode a bucket match also needs the same Corp and MachineID. A
                    // material assigned to a bucket on another machine therefore still counts as
                    // unmatched here.
                    sb.AppendLine(" and t3.Corp=t1.Corp and t3.MachineID=t1.MachineID");
                    sb.AppendLine(" where t1.Validflag=1 and t3.BucketNo is null");
                    // Only stock rows in AreaNo 1 for this machine's BU_Code and MachineID are
                    // listed.
                    sb.AppendLine(" and t1.AreaNo=1" + $" and t1.Corp='{Common.Veltevex.BU_Code}' and t1.MachineID={Common.Veltevex.MachineID}");
                    sb.AppendLine(" group by t1.BucketNo,t1.MaterialNo ,t2.PartName ");
                }
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存料仓差异信息
        /// </summary>
        /// <param name="lt"></param>
        public void SaveBucketStockAdjustment(List<BucketStockAdjustmentModel> lt)
        {
            try
            {
                // One INSERT statement is built per list item, and the whole list goes to
                // ExecuteSqlTran in one call. An empty input list produces an empty statement
                // list.
                List<string> lst = new List<string>();
                StringBuilder sb = new StringBuilder();
                if (Common.Veltevex.IntegratedDbMode == false)
                {
                    foreach (var item in lt)
                    {
                        // MaterialNo and BucketNo pass through SqlText and are quoted. Qty and
                        // AdjustFlag are written unquoted as numbers.
                        sb.AppendFormat("Insert into t_BAS_BucketStockAdjustment(MaterialNo,BucketNo,Qty,AdjustFlag) VALUES('{0}','{1}',{2},{3})",
                        SqlText(item.MaterialNo),
                        SqlText(item.BucketNo),
                        item.Qty,
                        item.AdjustFlag);
                        lst.Add(sb.ToString());
                        // The builder is cleared after each item so the next statement does not
                        // carry the previous one's text.
                        sb.Clear();
                    }
                }
                else
                {
                    foreach (var item in lt)
                    {
                        sb.AppendLine(" Insert into LineInventory.dbo.t_BAS_BucketStockAdjustment(MaterialNo,BucketNo,Qty,AdjustFlag,AreaNo,MachineID,Corp)");
                        // Integrated mode also stores AreaNo fixed at 1, plus this machine's
                        // MachineID and BU_Code, on each row.
                        sb.AppendFormat(" VALUES('{0}','{1}',{2},{3},1,{4},'{5}')", SqlText(item.MaterialNo), SqlText(item.BucketNo), item.Qty, item.AdjustFlag, Common.Veltevex.MachineID, Common.Veltevex.BU_Code);
                        lst.Add(sb.ToString());
                        sb.Clear();
                    }
                }
                DB db = new DB();
                db.ExecuteSqlTran(lst);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取差异修改记录
        /// </summary>
        /// <param name="dtFrom">开始时间</param>
        /// <param name="dtTo">结束时间</param>
        /// <returns></returns>
        public DataTable GetAdjustmentRecord(DateTime dtFrom, DateTime dtTo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Qty comes back as Qty*AdjustFlag*1000. For example, Qty 0.5 with AdjustFlag 1 is
                // returned as 500.
                if (Common.Veltevex.IntegratedDbMode == false)
                {
                    // Both time bounds are inclusive, and the format string cuts them to whole
                    // seconds.
                    sb.AppendFormat("select MaterialNo,BucketNo,Qty*AdjustFlag*1000 Qty,AdjustTime from t_BAS_BucketStockAdjustment where AdjustTime>='{0}' and AdjustTime<='{1}'",
                        dtFrom.ToString("yyyy-MM-dd HH:mm:ss"),
                        dtTo.ToString("yyyy-MM-dd HH:mm:ss")
                    );
                }
                else
                {
                    sb.AppendLine(" select MaterialNo,BucketNo,Qty*AdjustFlag*1000 Qty,AdjustTime from LineInventory.dbo.t_BAS_BucketStockAdjustment");
                    sb.AppendLine($" where AdjustTime>='{dtFrom.ToString("yyyy-MM-dd HH:mm:ss")}' and AdjustTime<='{dtTo.ToString("yyyy-MM-dd HH:mm:ss")}'");
                    // The integrated branch also limits rows to AreaNo 1 and this machine's Corp
                    // and MachineID.
                    sb.AppendFormat("  and AreaNo=1 and Corp='{0}' and MachineID={1}", Common.Veltevex.BU_Code, Common.Veltevex.MachineID);
                }
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 记录料仓料当下的，用于管控料出库
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="Flag">0:领料后 1：工单开始做</param>
        /// <returns></returns>
        public bool BucketStockWorkOrder(string WorkOrderNo, int Flag)
        {
            try
            {
                // One INSERT ... SELECT statement writes the snapshot. Bucket stock rows get Flag
                // as passed, and unused scanned barcode rows get Flag + 2. With Flag 1, for
                // example, the stock rows carry 1 and the barcode rows carry 3, so both kinds
                // share one table but stay apart.
                StringBuilder sb = new StringBuilder();
                if (Common.Veltevex.IntegratedDbMode == false)
                {
                    //料仓物料
                    sb.Clear();
                    sb.AppendLine("   insert into [dbo].[t_BAS_BucketStockWorkOrder] ");
                    sb.AppendLine("   ( ");
                    sb.AppendLine(" 	[WorkOrderNo] ");
                    sb.AppendLine(" 	,[Flag] ");
                    sb.AppendLine(" 	,[MaterialNo] ");
                    sb.AppendLine(" 	,[Qty] ");
                    sb.AppendLine("   ) ");
                    sb.AppendLine("   select  ");
                    sb.AppendLine($"   '{SqlText(WorkOrderNo)}' ");
                    sb.AppendLine($"   ,{ Flag} ");
                    sb.AppendLine("   ,[MaterialNo] ");
                    // Stock is summed from SignedQty per material across all buckets, without the
                    // times-1000 scaling that the read queries use.
                    sb.AppendLine("   ,SUM(ISNULL( [SignedQty],0)) ");
                    sb.AppendLine("    from [dbo].[t_BAS_BucketStock] ");
                    sb.AppendLine("    where [Validflag]=1 ");
                    sb.AppendLine("   group by [MaterialNo] ");

                    // "union" and "all" on separate lines still parse as union all, so duplicate
                    // rows from the two parts are kept.
                    sb.AppendLine(" union ");
                    sb.AppendLine(" all ");

                    //在线扫描料物料,已扫描未计量
                    sb.AppendLine(" SELECT  ");
                    sb.AppendLine($"   '{SqlText(WorkOrderNo)}' ");
                    sb.AppendLine($"   ,{Flag + 2} ");
                    sb.AppendLine(" ,l.[MaterialNo] ");
                    sb.AppendLine(" ,SUM(ISNULL(l.[UnitBarcodeWeight],0))  as  BarcodeWeight   ");
                    sb.AppendLine(" FROM [dbo].[t_BAS_MaterialBarcode] l ");
                    // Stock rows are grouped per material first, so each barcode joins at most
                    // one row and the SUM of UnitBarcodeWeight counts it once.
                    // The "is not null" filter turns the left join into an inner join, which drops
                    // materials that are scanned directly.
                    sb.AppendLine(" left join (select MaterialNo,MAX(BucketNo) BucketNo from [dbo].[t_BAS_BucketStock] group by MaterialNo) r ");
                    sb.AppendLine(" on l.MaterialNo=r.MaterialNo ");
                    sb.AppendLine(" where r.BucketNo is not null ");//过滤掉直扫物料
                    sb.AppendLine(" and l.BeUsed=0 ");
                    sb.AppendLine(" group by l.[MaterialNo] ");


                }
                else
                {

                    //料仓物料
                    sb.Clear();
                    sb.AppendLine("   insert into [dbo].[t_BAS_BucketStockWorkOrder] ");
                    sb.AppendLine("   ( ");
                    sb.AppendLine(" 	[WorkOrderNo] ");
                    sb.AppendLine(" 	,[Flag] ");
                    sb.AppendLine(" 	,[MaterialNo] ");
                    sb.AppendLine(" 	,[Qty] ");
                    sb.AppendLine("     ,MachineID");
                    sb.AppendLine("     ,Corp");
                    sb.AppendLine("   ) ");
                    sb.AppendLine("   select  ");
                    sb.AppendLine($"   '{SqlText(WorkOrderNo)}' ");
                    sb.AppendLine($"   ,{ Flag} ");
                    sb.AppendLine("   ,[MaterialNo] ");
                    sb.AppendLine("   ,SUM(ISNULL( [SignedQty],0)) ");
                    sb.AppendLine("   ,MachineID");
                    sb.AppendLine("   ,Corp");
                    sb.AppendLine("    from LineInventory.[dbo].[t_BAS_BucketStock]  ");
                    sb.AppendLine("    where [Validflag]=1 ");
                    // Only this machine's stock rows are read, and their MachineID and Corp are
                    // copied into the new rows.
                    sb.AppendLine($" and Corp='{Common.Veltevex.BU_Code}' and MachineID={Common.Veltevex.MachineID}");
                    sb.AppendLine("   group by Corp,MachineID,[MaterialNo] ");

                    sb.AppendLine(" union all ");

                    //在线扫描料物料,已扫描未计量
                    sb.AppendLine(" SELECT  ");
                    sb.AppendLine($"   '{SqlText(WorkOrderNo)}' ");
                    sb.AppendLine($"   ,{Flag + 2} ");
                    sb.AppendLine(" ,l.[MaterialNo] ");
                    sb.AppendLine(" ,SUM(ISNULL(l.[UnitBarcodeWeight],0))  as  BarcodeWeight   ");
                    sb.AppendLine(" ,r.MachineID");
                    sb.AppendLine(" ,r.Corp");
                    sb.AppendLine(" FROM LineInventory.[dbo].[t_BAS_MaterialBarcode] l ");
                    sb.AppendLine(" left join (select Corp,MachineID,MaterialNo,MAX(BucketNo) BucketNo from LineInventory.[dbo].[t_BAS_BucketStock] group by Corp,MachineID,MaterialNo) r ");
                    sb.AppendLine(" on l.MaterialNo=r.MaterialNo ");
                    // The Corp and MachineID test sits in the join condition. Barcodes of
                    // materials with no stock on this machine get null r columns, and the "is not
                    // null" filter below then drops them.
                    sb.AppendLine($"and r.Corp='{Common.Veltevex.BU_Code}' and r.MachineID={Common.Veltevex.MachineID}"); //此料仓属于本机台
                    sb.AppendLine(" where r.BucketNo is not null ");//过滤掉直扫物料
                    sb.AppendLine(" and l.BeUsed=0 ");
                    // r.Corp and r.MachineID are fixed by the join filter, so the grouping still
                    // yields one row per material.
                    sb.AppendLine(" group by r.Corp,r.MachineID,l.[MaterialNo]  ");
                }

                DB db = new DB();
                // Returns true only when ExecuteNonQuery reports a count above zero.
                if (db.ExecuteNonQuery(sb.ToString()) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Unlike the bare throw in the other methods, throw ex restarts the exception's
                // stack trace at this line.
                throw ex;
            }

        }

        /// <summary>
        /// 转义SQL文本中的单引号
        /// </summary>
        private static string SqlText(object value)
        {
            // Convert.ToString turns a null object into an empty string, and each single quote is
            // doubled. For example, A'1 becomes A''1.
            return Convert.ToString(value).Replace("'", "''");
        }

    }
}
