/*
 * Data access for raw materials (parts of class '5'), machine buckets and the stock held in them,
 * plus a word-bank lookup. In integrated mode, parts and stock come from the LineInventory
 * database, and stock queries are narrowed to AreaNo 1 and the current Corp and MachineID;
 * otherwise local tables are used. The grid save methods hand a schema-only query, the edited
 * DataTable and its DataGridView to DB.SaveDgvChg. Their column lists therefore match the reads
 * that filled the grid: GetMaterials for SaveParts and GetBuckets for SaveBuckets. CanBeDelete
 * checks a part number against formulas and buckets, and uptBucketStocks clears stock that no
 * longer matches a bucket's assigned part.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using FormSystem.dbHelper;
using System.Data;
using FormSystem.Common;
using FrmTemp;
using System.Windows.Forms;
using FormSystem.Model;

namespace FormSystem.DAL
{
    public class D_MaterialAndBucket
    {
        /// <summary>
        /// 取原材料
        /// </summary>
        /// <returns></returns>
        public DataTable GetMaterials()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select id,PartNo,PartName,PartClass,Units,UnitBagWeight,UnitBarcodeWeight,BarcodeFormat,UsefulLife,Notes,ValidFlag");
                // The LineInventory.dbo. prefix points the query at that database in integrated
                // mode; an empty prefix reads the local table. All class '5' parts are returned,
                // valid or not, ordered by part number.
                strSql.AppendLine(string.Format(" from {0}t_BAS_Parts where PartClass='5' order by PartNo", Common.Veltevex.IntegratedDbMode ? "LineInventory.dbo." : String.Empty));
                return new DB().ExecuteDataTable(strSql.ToString());
            }
            catch { throw; }
        }
        /// <summary>
        /// 判断原材料料号是否已存在
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        public bool isPartNoExisting(PartsModel pm)
        {
            try
            {
                DB db = new DB();
                // Counts matching part numbers of any class, so a number already used by a part of
                // another class also counts as existing.
                return int.Parse(db.ExecuteScalar(String.Format("select COUNT(PartNo) from {0}t_BAS_Parts where PartNo='{1}'", Common.Veltevex.IntegratedDbMode ? "LineInventory.dbo." : String.Empty, SqlText(pm.PartNo))).ToString()) > 0;
            }
            catch { throw; }
        }
        /// <summary>
        /// 新增原材料
        /// </summary>
        /// <param name="pm"></param>
        public void AddParts(PartsModel pm)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Text fields are quoted and passed through SqlText, while UnitBarcodeWeight,
                // UnitBagWeight and UsefulLife are written unquoted as numbers. Neither id nor
                // ValidFlag is in the column list.
                strSql.AppendLine(string.Format("INSERT INTO {0}t_BAS_Parts(PartNo,PartName,PartClass,Units,UnitBarcodeWeight,Notes,UnitBagWeight,BarcodeFormat,UsefulLife) VALUES(", Common.Veltevex.IntegratedDbMode ? "LineInventory.dbo." : String.Empty));
                strSql.AppendFormat("'{0}','{1}','{2}','{3}',{4},'{5}',{6},'{7}',{8})", SqlText(pm.PartNo), SqlText(pm.PartName), SqlText(pm.PartClass), SqlText(pm.Units), pm.UnitBarcodeWeight, SqlText(pm.Notes), pm.UnitBagWeight, SqlText(pm.BarcodeFormat), pm.UsefulLife);
                new DB().ExecuteNonQuery(strSql.ToString());
            }
            catch { throw; }
        }
        /// <summary>
        /// 保存原材料
        /// </summary>
        /// <param name="dt"></param>
        public void SaveParts(DataTable dt, DataGridView dgv)
        {
            try
            {
                DB db = new DB();
                // The 1=0 condition returns no rows, only the column layout. Its columns are the
                // same as those of GetMaterials, so they line up with the edited table.
                db.SaveDgvChg(String.Format("select id,PartNo,PartName,PartClass,Units,UnitBagWeight,UnitBarcodeWeight,BarcodeFormat,UsefulLife,Notes,ValidFlag from {0}t_BAS_Parts where 1=0", Common.Veltevex.IntegratedDbMode ? "LineInventory.dbo." : String.Empty), dt, dgv);
            }
            catch { throw; }
        }
        /// <summary>
        /// 料号是否可以被删除
        /// </summary>
        /// <param name="PartNo"></param>
        /// <returns></returns>
        public bool CanBeDelete(string PartNo)
        {
            try
            {
                bool blRetval;
                DB db = new DB();
                StringBuilder strSql = new StringBuilder();
                // First check: any formula entry that uses the part as its MaterialNo.
                strSql.AppendFormat("select COUNT(MaterialNo) from t_MFG_FormulaEntry where MaterialNo='{0}'", SqlText(PartNo));
                int iCount = int.Parse(db.ExecuteScalar(strSql.ToString()).ToString());
                strSql.Clear();

                // Second check: any bucket that has this PartNo assigned.
                strSql.AppendFormat("select COUNT(*) from t_BAS_Buckets where PartNo='{0}'", SqlText(PartNo));
                int iCount1 = int.Parse(db.ExecuteScalar(strSql.ToString()).ToString());
                strSql.Clear();
                blRetval = iCount <= 0 && iCount1 <= 0;
                // The extra checks run only in integrated mode and only when the local checks
                // found nothing. AMMWS is queried only if master.dbo.sysdatabases lists it, since
                // SQL Server rejects a query that names a database that does not exist.
                if (Common.Veltevex.IntegratedDbMode && blRetval)
                    if (int.Parse(db.ExecuteScalar("select COUNT(*) From master.dbo.sysdatabases where name='AMMWS'").ToString()) > 0)
                    {
                        strSql.AppendFormat("select COUNT(MaterialNo) from AMMWS.dbo.t_MFG_FormulaEntry where MaterialNo='{0}'", SqlText(PartNo));
                        int iCount2 = int.Parse(db.ExecuteScalar(strSql.ToString()).ToString());
                        strSql.Clear();
                        strSql.AppendFormat("select COUNT(*) from LineInventory.dbo.t_BAS_Buckets where MaterialNo='{0}'", SqlText(PartNo));
                        int iCount3 = int.Parse(db.ExecuteScalar(strSql.ToString()).ToString());
                        strSql.Clear();
                        // This branch is reached only with blRetval already true, so overwriting
                        // it still requires all four counts to be zero. For example, local counts
                        // of 0 and 0 with iCount2 = 3 give false.
                        blRetval = iCount2 <= 0 && iCount3 <= 0;
                    }
                return blRetval;
            }
            catch { throw; }
        }

        //取机器编号
        public DataTable GetMachines()
        {
            try
            {
                // Returns every machine, with no Corp or integrated-mode filter.
                return new DB().ExecuteDataTable("select MachineID,MachineName from t_BAS_Machines");
            }
            catch { throw; }
        }
        /// <summary>
        /// 取料仓
        /// </summary>
        /// <param name="MachineID"></param>
        /// <returns></returns>
        public DataTable GetBuckets(string MachineID)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // The last two characters of BucketNo are cast to a number and compared with
                // MachineNum(). For example, a bucket ending in 07 is listed when MachineNum() is
                // at least 7. Buckets of group MT are left out here, and the part number is
                // aliased cbPartNo.
                strSql.AppendFormat("select id,Corp,MachineID,BucketNo,PartNo cbPartNo,EditTime from t_BAS_Buckets where CAST(RIGHT(BucketNo,2) AS INT)<={0} and BucketGroup!='MT'", FormSystem.Common.Veltevex.MachineNum());
                // Buckets of group MT are appended only when OnLineManualScaleType is 2 or more
                // and MSBucket is set, limited by MSBucketNum in the same way. UNION ALL takes its
                // column names from the first select, so PartNo still comes out as cbPartNo.
                if (Common.Veltevex.OnLineManualScaleType >= 2 && Common.Veltevex.MSBucket)
                {
                    strSql.AppendLine(" union all");
                    strSql.AppendFormat("select id,Corp,MachineID,BucketNo,PartNo,EditTime from t_BAS_Buckets where CAST(RIGHT(BucketNo,2) AS INT)<={0} and BucketGroup='MT' ", Common.Veltevex.MSBucketNum);
                }
                return new DB().ExecuteDataTable(strSql.ToString());
            }
            catch { throw; }
        }
        /// <summary>
        /// 取原材料料号
        /// </summary>
        /// <returns></returns>
        public DataTable GetPartNoList()
        {
            try
            {
                // A leading row with an empty code and name gives the list a blank choice; it
                // sorts first because an empty string orders before any part number. Only valid
                // class '5' parts are listed, each shown as PartNo-PartName.
                return new FormSystem.dbHelper.DB().ExecuteDataTable(String.Format("select '' AS cbPartNo,'' AS PartName union all select PartNo cbPartNo,PartNo+'-'+PartName PartName from {0}t_BAS_Parts where ValidFlag=1 and PartClass='5' order by cbPartNo", Common.Veltevex.IntegratedDbMode ? "LineInventory.dbo." : String.Empty));
            }
            catch { throw; }
        }
        /// <summary>
        /// 保存料仓
        /// </summary>
        /// <param name="dt"></param>
        public void SaveBuckets(DataTable dt, DataGridView dgv)
        {
            try
            {
                DB db = new DB();
                // Schema-only query whose columns, including the cbPartNo alias, are the ones
                // GetBuckets returns, so they line up with the edited table.
                db.SaveDgvChg("select id,Corp,MachineID,BucketNo,PartNo cbPartNo,EditTime from t_BAS_Buckets where 1=0", dt, dgv);
            }
            catch { throw; }
        }
        /// <summary>
        /// 获取 仓位是否有库存
        /// </summary>
        /// <returns></returns>
        public DataSet GetBucketsQty()
        {
            try
            {
                
                StringBuilder strSQL = new StringBuilder();
                // Each machine channel is listed once, with the valid stock of the bucket of the
                // same number summed and multiplied by 1000. Channels with no valid stock get 0
                // through the left join and ISNULL. For example, valid rows of 1.5 and 0.25 give
                // 1750.
                if (!Common.Veltevex.IntegratedDbMode)
                {
                    strSQL.AppendLine(" SELECT l.ChannelNo as [BucketNo],SUM(ISNULL(r.[SignedQty],0)) as Qty ");
                    strSQL.AppendLine(" FROM [dbo].[t_BAS_MachineChannels] l ");
                    strSQL.AppendLine(" left join  ");
                    strSQL.AppendLine(" (select [BucketNo],SUM(ISNULL([SignedQty],0))*1000 as [SignedQty]   ");
                    strSQL.AppendLine(" from [dbo].[t_BAS_BucketStock] where Validflag=1 group by [BucketNo]) r  ");
                    strSQL.AppendLine(" on l.ChannelNo=r.[BucketNo] ");
                    strSQL.AppendLine(" group by l.ChannelNo ");
                }
                else
                {
                    // Integrated mode reads stock from LineInventory for AreaNo 1 and the current
                    // Corp and MachineID, joins on Corp and MachineID as well, and lists only this
                    // machine's channels.
                    strSQL.AppendLine(" SELECT l.ChannelNo as [BucketNo],SUM(ISNULL(r.[SignedQty],0)) as Qty ");
                    strSQL.AppendLine(" FROM [dbo].[t_BAS_MachineChannels] l ");
                    strSQL.AppendLine(" left join  ");
                    strSQL.AppendLine(" (select Corp,MachineID,[BucketNo],SUM(ISNULL([SignedQty],0))*1000 as [SignedQty]  ");
                    strSQL.AppendLine(" from LineInventory.[dbo].[t_BAS_BucketStock]");
                    strSQL.AppendLine(String.Format(" where Validflag=1 and AreaNo=1 and Corp='{0}' and MachineID={1} group by Corp,MachineID,[BucketNo]) r  ", Common.Veltevex.BU_Code, Common.Veltevex.MachineID));
                    strSQL.AppendLine(" on l.ChannelNo=r.[BucketNo] ");
                    strSQL.AppendLine(" and r.Corp=l.Corp and r.MachineID=l.MachineID");
                    strSQL.AppendLine(String.Format(" where l.Corp='{0}' and l.MachineID={1} group by l.ChannelNo ", Common.Veltevex.BU_Code, Common.Veltevex.MachineID));
                }

                DB db = new DB();
                return db.Query(strSQL.ToString());
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取机器原料参数
        /// </summary>
        /// <param name="machineID"></param>
        /// <returns></returns>
        public DataSet GetMaterialBuckets(int machineID)
        {
            try
            {

                StringBuilder strSQL = new StringBuilder();
                strSQL.AppendLine(" SELECT ");
                strSQL.AppendLine(" \t l.[Corp] ");
                strSQL.AppendLine(" \t,l.[MachineID] ");
                strSQL.AppendLine(" \t,l.[MachineCode] ");
                strSQL.AppendLine(" \t,l.[BucketGroup] ");
                strSQL.AppendLine(" \t,l.[BucketNo] ");
                strSQL.AppendLine(" \t,l.[PartNo] ");
                // Each ISNULL supplies a default when a bucket has no matching row in
                // t_BAS_MachineVATParameters or the stored value is NULL. For example, BigMotorRPM
                // then comes out as 1400 and InchingInertia as 0.
                strSQL.AppendLine(" \t,ISNULL(r.BigMotorRPM,1400) BigMotorRPM ");
                strSQL.AppendLine(" \t,ISNULL(r.BigMotorHighFreouency,75) BigMotorHighFreouency ");
                strSQL.AppendLine(" \t,ISNULL(r.BigMotorLowFreouency,15) BigMotorLowFreouency ");
                strSQL.AppendLine(" \t,ISNULL(r.BigMotorReductionRatio,20) BigMotorReductionRatio ");
                strSQL.AppendLine(" \t,ISNULL(r.SmallMotorRPM,1400) SmallMotorRPM ");
                strSQL.AppendLine(" \t,ISNULL(r.SmallMotorFreouency,50) SmallMotorFreouency ");
                strSQL.AppendLine(" \t,ISNULL(r.SmallMotorReductionRatio,90) SmallMotorReductionRatio ");
                strSQL.AppendLine(" \t,ISNULL(r.FirstSpeed,200) FirstSpeed ");
                strSQL.AppendLine(" \t,ISNULL(r.SecondTime,6) SecondTime ");
                strSQL.AppendLine(" \t,ISNULL(r.SecondSpeed,100) SecondSpeed ");
                strSQL.AppendLine(" \t,ISNULL(r.ThirdTime,3) ThirdTime ");
                strSQL.AppendLine(" \t,ISNULL(r.ThirdSpeed,20) ThirdSpeed ");
                strSQL.AppendLine(" \t,ISNULL(r.InchingTime,3) InchingTime ");
                strSQL.AppendLine(" \t,ISNULL(r.InchingSpeed,5) InchingSpeed ");
                strSQL.AppendLine(" \t,ISNULL(r.FirstInertia,200) FirstInertia ");
                strSQL.AppendLine(" \t,ISNULL(r.SecondInertia,100) SecondInertia ");
                strSQL.AppendLine(" \t,ISNULL(r.ThirdInertia,20) ThirdInertia ");
                strSQL.AppendLine(" \t,ISNULL(r.InchingInertia,0) InchingInertia ");
                strSQL.AppendLine(" \t,ISNULL(r.BigMotorAngle,1) BigMotorAngle ");
                strSQL.AppendLine(" \t,ISNULL(r.IntelligentFlag,1) IntelligentFlag");
                strSQL.AppendLine(" \t,ISNULL(r.FirstAngle,1) FirstAngle ");
                strSQL.AppendLine(" \t,ISNULL(r.SecondAngle,1) SecondAngle ");
                strSQL.AppendLine(" \t,ISNULL(r.ThirdAngle,1) ThirdAngle");
                strSQL.AppendLine(" FROM [dbo].[t_BAS_Buckets] l ");
                strSQL.AppendLine(" left join [dbo].[t_BAS_MachineVATParameters] r ");
                // Parameters are matched by machine and by a ChannelNo equal to the bucket's
                // BucketNo.
                strSQL.AppendLine(" on (l.MachineID=r.MachineID and l.BucketNo=r.ChannelNo) ");
                strSQL.AppendLine(string.Format("   where l.[MachineID]='{0}' ", machineID));
                if (FormSystem.Common.Veltevex.IntegratedDbMode)
                    strSQL.AppendLine(String.Format(" and Corp='{0}'", FormSystem.Common.Veltevex.BU_Code));
                DB db = new DB();
                return db.Query(strSQL.ToString());

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取料仓内的数量等于实际数量的料号
        /// </summary>
        /// <returns></returns>
        public DataTable getBucketStocks()
        {
            try
            {
                StringBuilder cmdStr = new StringBuilder();
                // Lists stock rows that still hold a positive SignedQty and have a bucket.
                // Integrated mode reads LineInventory instead, limited to AreaNo 1 and the current
                // Corp and MachineID.
                if (!FormSystem.Common.Veltevex.IntegratedDbMode)
                {
                    cmdStr.AppendLine(" select id,MaterialNo,BucketNo,Qty,SignedQty,Barcode");
                    cmdStr.AppendLine(" from t_BAS_BucketStock");
                    cmdStr.AppendLine(" where SignedQty > 0");
                    cmdStr.AppendLine(" and BucketNo is not null");
                }
                else
                {
                    cmdStr.AppendLine(" select id,MaterialNo,BucketNo,Qty,SignedQty,Barcode");
                    cmdStr.AppendLine(" from LineInventory.dbo.t_BAS_BucketStock");
                    cmdStr.AppendLine(" where SignedQty > 0 and BucketNo is not null");
                    cmdStr.AppendLine(String.Format("  and AreaNo=1 and Corp='{0}' and MachineID={1}", FormSystem.Common.Veltevex.BU_Code, FormSystem.Common.Veltevex.MachineID));
                }
                DB db = new DB();
                return db.ExecuteDataTable(cmdStr.ToString());

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 更新料仓内的数量等于实际数量的料号
        /// </summary>
        /// <returns></returns>
        public void uptBucketStocks(DataTable dtBucket)
        {
            try
            {
                String BucketNo = String.Empty, PartNo = String.Empty;
                StringBuilder strSql = new StringBuilder();                
                ArrayList list = new ArrayList();
                DB db = new DB();
                // A null or empty table does nothing, and no statement is sent.
                if (dtBucket != null && dtBucket.Rows.Count>0)
                {
                    // Each row needs BucketNo and cbPartNo columns, as GetBuckets returns them.
                    // Stock in that bucket whose MaterialNo differs from the bucket's part gets
                    // SignedQty 0 and Validflag 0; for example, a bucket assigned P1 that holds P1
                    // and P2 stock clears only P2. A blank cbPartNo clears every row in the bucket
                    // with a non-empty material, and NULL MaterialNo rows never satisfy !=.
                    dtBucket.Rows.Cast<DataRow>().ToList().ForEach(m =>
                    {
                        BucketNo = m["BucketNo"].ToString();
                        PartNo = m["cbPartNo"].ToString();
                        
                        if (!FormSystem.Common.Veltevex.IntegratedDbMode)
                        {
                            // The builder is reused across rows, so it is cleared first and its
                            // text is copied into the list, which gives one statement per row.
                            strSql.Clear(); 
                            strSql.AppendLine(" update t_BAS_BucketStock");
                            strSql.AppendLine(" set SignedQty=0 , Validflag =0");
                            strSql.AppendLine(String.Format(" where BucketNo='{0}' and MaterialNo !='{1}'", SqlText(BucketNo), SqlText(PartNo)));
                        }
                        else
                        {
                            strSql.Clear(); 
                            strSql.AppendLine(" update LineInventory.dbo.t_BAS_BucketStock");
                            strSql.AppendLine(" set SignedQty=0 , Validflag =0");

                            strSql.AppendLine(String.Format(" where BucketNo='{0}' and MaterialNo !='{1}' ", SqlText(BucketNo), SqlText(PartNo)));
                            strSql.AppendLine(String.Format(" and AreaNo=1 and Corp='{0}' and MachineID={1}", FormSystem.Common.Veltevex.BU_Code, FormSystem.Common.Veltevex.MachineID));
                        }
                        list.Add(strSql.ToString());

                    });
                    // All the statements are passed together to ExecuteSqlTran_1 after the loop.
                    db.ExecuteSqlTran_1(list); 
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public DataTable GetWordsXml(string WordClassCode, int TypeCode, string str)
        {
            try
            {
                DB db = new DB();
                
                StringBuilder strSelect = new StringBuilder();
                // Reads the word rows of the requested group, in SortID order.
                strSelect.AppendFormat("select [WordCode] ,[SortID],LanguageWordCode from [t_SYS_WordBank] \r\n                                    where [WordGroup] = '{0}'order by SortID", SqlText(WordClassCode));
                DataTable dt = db.ExecuteDataTable(strSelect.ToString());
                DataTable dtRetval = new DataTable();
                dtRetval.Columns.Add("WordCode");
                dtRetval.Columns.Add("WordName");
                // The anonymous type swaps the names: its WordCode holds LanguageWordCode and its
                // WordName holds the bank's WordCode. GetWordByCode therefore receives the bank
                // WordCode first and LanguageWordCode second, and both output columns get the same
                // looked-up text.
                dt.AsEnumerable().Select(d => new { WordCode = d.Field<String>("LanguageWordCode"), WordName = d.Field<String>("WordCode") }).ToList()
                    .ForEach(q =>
                    {
                        dtRetval.Rows.Add(Veltevex.GetWordByCode(q.WordName, q.WordCode), Veltevex.GetWordByCode(q.WordName, q.WordCode));
                    });
                return dtRetval;

            }
            catch { throw; }
        }

        /// <summary>
        /// Doubles single quotes so a value fits inside a quoted literal, for example a'b to a''b;
        /// null stays null.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }
    }
}
