/*
 * Reads and writes raw-material part records, machine buckets and bucket stock. Each call builds
 * SQL text, hands it to a new DB instance, and returns a DataTable or DataSet. Every call reads
 * the static Veltevex settings. When IntegratedDbMode is on, tables are addressed in the
 * LineInventory database and many queries are narrowed to Veltevex.BU_Code and Veltevex.MachineID,
 * while FunctionType, MachineType and the MSBucket settings decide which buckets GetBuckets
 * returns. SaveParts and SaveBuckets send an empty-result select whose column list matches the
 * reads in GetMaterials and GetBuckets, so the tables those reads return fit the save calls. Each
 * public method rethrows whatever its catch block receives.
 */
using System;
using System.Linq;
using System.Text;
using FormSystem.dbHelper;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using BaseData.Model;
using BaseData.Common;

namespace BaseData.DAL
{
    /// <summary>
    /// 原料资料和料桶资料的数据访问层
    /// </summary>
    public class D_MaterialAndBucket
    {
        /// <summary>
        /// 获取原料资料
        /// </summary>
        public DataTable GetMaterials()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" select id,PartNo,PartName,PartClass,Units,UnitBagWeight,UnitBarcodeWeight,BarcodeFormat,UsefulLife,Notes,ValidFlag");
                // PartClass='5' keeps the list to one part class, the same filter GetPartNoList
                // uses. With IntegratedDbMode on, the table is prefixed with LineInventory.dbo.;
                // otherwise the unprefixed name resolves in the current database.
                sbSql.AppendLine(string.Format(" from {0}t_BAS_Parts where PartClass='5' order by PartNo", Veltevex.IntegratedDbMode ? "LineInventory.dbo." : string.Empty));
                return new DB().ExecuteDataTable(sbSql.ToString());
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public bool isPartNoExisting(PartsModel pm)
        {
            try
            {
                DB db = new DB();
                // Returns true when at least one part row already has this PartNo. No PartClass
                // filter is applied, so parts of every class count. The scalar count is turned
                // into text and parsed to an int.
                return (int.Parse(db.ExecuteScalar(string.Format("select COUNT(PartNo) from {0}t_BAS_Parts where PartNo='{1}'", Veltevex.IntegratedDbMode ? "LineInventory.dbo." : string.Empty, SqlText(pm.PartNo))).ToString()) > 0);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public void AddParts(PartsModel pm)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // The column order here must match the value order in the format string that
                // follows: nine columns and nine placeholders.
                sbSql.AppendLine(string.Format("INSERT INTO {0}t_BAS_Parts(PartNo,PartName,PartClass,Units,UnitBarcodeWeight,Notes,UnitBagWeight,BarcodeFormat,UsefulLife) VALUES(", Veltevex.IntegratedDbMode ? "LineInventory.dbo." : string.Empty));
                // Text fields are placed in quotes after SqlText, while the two weights and
                // UsefulLife go in unquoted as numbers. For example, PartNo A'1 is written as
                // 'A''1'.
                sbSql.AppendFormat("'{0}','{1}','{2}','{3}',{4},'{5}',{6},'{7}',{8})",
                    SqlText(pm.PartNo), SqlText(pm.PartName), SqlText(pm.PartClass), SqlText(pm.Units), pm.UnitBarcodeWeight, SqlText(pm.Notes), pm.UnitBagWeight, SqlText(pm.BarcodeFormat),pm.UsefulLife);
                new DB().ExecuteNonQuery(sbSql.ToString());
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public void SaveParts(DataTable dt, DataGridView dgv)
        {
            try
            {
                DB db = new DB();
                // The where 1=0 clause returns no rows, only the column layout. Its column list is
                // the same as the one GetMaterials reads, so the table from that read lines up
                // with it when dt and dgv are handed to SaveDgvChg.
                db.SaveDgvChg(string.Format("select id,PartNo,PartName,PartClass,Units,UnitBagWeight,UnitBarcodeWeight,BarcodeFormat,UsefulLife,Notes,ValidFlag from {0}t_BAS_Parts where 1=0", Veltevex.IntegratedDbMode ? "LineInventory.dbo." : string.Empty), dt, dgv);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public bool CanBeDelete(string PartNo)
        {
            try
            {
                bool retval;
                DB db = new DB();
                StringBuilder sbSql = new StringBuilder();
                // A part can be deleted only if no formula entry uses it as MaterialNo and no
                // bucket holds it as PartNo in the local tables.
                sbSql.AppendFormat("select COUNT(MaterialNo) from t_MFG_FormulaEntry where MaterialNo='{0}'", SqlText(PartNo));
                int intCount = int.Parse(db.ExecuteScalar(sbSql.ToString()).ToString());
                // The builder is reused, so it must be cleared here; without this the next query
                // would be appended to the previous one.
                sbSql.Clear();
                sbSql.AppendFormat("select COUNT(*) from t_BAS_Buckets where PartNo='{0}'", SqlText(PartNo));
                int intCount1 = int.Parse(db.ExecuteScalar(sbSql.ToString()).ToString());
                sbSql.Clear();
                // retval is true only when both counts are zero. For example, counts 0 and 2 give
                // false, and the cross-database checks below are then skipped.
                retval = (intCount <= 0 && intCount1 <= 0);

                // The other databases are checked only when the local checks pass and
                // IntegratedDbMode is on. The result then comes from those checks alone, which
                // still makes it an AND of all four counts.
                if (retval && Veltevex.IntegratedDbMode)
                {
                    // The AMMWS checks run only if a database with that name is listed in
                    // master.dbo.sysdatabases. If none is listed, retval stays true from the local
                    // checks.
                    if (int.Parse(db.ExecuteScalar("select COUNT(*) From master.dbo.sysdatabases where name='AMMWS'").ToString()) > 0)
                    {
                        sbSql.AppendFormat("select COUNT(MaterialNo) from AMMWS.dbo.t_MFG_FormulaEntry where MaterialNo='{0}'", SqlText(PartNo));
                        int intCount2 = int.Parse(db.ExecuteScalar(sbSql.ToString()).ToString());
                        sbSql.Clear();
                        sbSql.AppendFormat("select COUNT(*) from LineInventory.dbo.t_BAS_Buckets where MaterialNo='{0}'", SqlText(PartNo));
                        int intCount3 = int.Parse(db.ExecuteScalar(sbSql.ToString()).ToString());
                        sbSql.Clear();
                        retval = (intCount2 <= 0 && intCount3 <= 0);
                    }
                }
                return retval;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 获取机台资料
        /// </summary>
        public DataTable GetMachines()
        {
            try
            {
                return new DB().ExecuteDataTable("select MachineID,MachineName from t_BAS_Machines");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 获取料桶资料
        /// </summary>
        public DataTable GetBuckets(string MachineID)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Which buckets are returned depends on the station kind set in Veltevex.FunctionType
                // and Veltevex.MachineType.
                if (Veltevex.FunctionType == 2)
                {
                    // RIGHT(BucketNo,2) takes the last two characters as a number and compares
                    // them to Veltevex.MachineType. For example, bucket "A07" is kept when MachineType
                    // is 7 or more. A non-numeric ending makes the CAST fail and the whole query
                    // error.
                    sbSql.AppendFormat("select id,Corp,MachineID,BucketNo,PartNo cbPartNo,EditTime from t_BAS_Buckets where CAST(RIGHT(BucketNo,2) AS INT)<={0} and MachineCode >0 and BucketGroup!='MT'", Veltevex.MachineType);
                    // Integrated mode adds the scope filter, with BU_Code placed in quotes and
                    // MachineID written unquoted.
                    if (Veltevex.IntegratedDbMode)
                        sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                }//投料站
                else if (Veltevex.FunctionType == 3 && Veltevex.MachineType == 99 && Veltevex.MSBucket)
                {
                    // This branch needs FunctionType 3, MachineType 99 and MSBucket all at once.
                    // It returns only MT-group buckets, capped by MSBucketNum instead of
                    // MachineType, and keeps the column name PartNo rather than the cbPartNo
                    // alias.
                    sbSql.AppendLine("select id,Corp,MachineID,BucketNo,PartNo,EditTime from t_BAS_Buckets ");
                    sbSql.AppendLine(string.Format(" where CAST(RIGHT(BucketNo,2) AS INT)<={0} and BucketGroup='MT'", Veltevex.MSBucketNum));
                    if (Veltevex.IntegratedDbMode)
                        sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                }//手工上料站
                else
                {
                    // Every other station kind lands here, including FunctionType 3 when
                    // MachineType is not 99 or MSBucket is off.
                    sbSql.AppendFormat("select id,Corp,MachineID,BucketNo,PartNo cbPartNo,EditTime from t_BAS_Buckets where CAST(RIGHT(BucketNo,2) AS INT)<={0} and BucketGroup!='MT'", Veltevex.MachineType);
                    // When the manual-scale type is 2 or more and MSBucket is on, MT buckets up to
                    // MSBucketNum are appended with union all. The result takes its column names
                    // from the first select, so the MT rows' PartNo also comes back as cbPartNo.
                    if (Veltevex.OnLineManualScaleType >= 2 && Veltevex.MSBucket)
                    {
                        // The scope filter must be appended before union all so that it belongs to
                        // the first select. The filter at the end then applies to the MT select,
                        // or to the only select when no union is added.
                        if (Veltevex.IntegratedDbMode)
                            sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                        sbSql.AppendLine(" union all");
                        sbSql.AppendFormat("select id,Corp,MachineID,BucketNo,PartNo,EditTime from t_BAS_Buckets where CAST(RIGHT(BucketNo,2) AS INT)<={0} and BucketGroup='MT' ", Veltevex.MSBucketNum);
                    }
                    if (Veltevex.IntegratedDbMode)
                        sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                }//混合站

                return new DB().ExecuteDataTable(sbSql.ToString());
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public DataTable GetPartNoList()
        {
            try
            {
                // A blank row is unioned in ahead of the valid parts, and ordering by cbPartNo
                // puts its empty string before any non-empty part number. PartName shows the
                // number and name joined by a dash, so P100 and Resin give P100-Resin.
                return new DB().ExecuteDataTable(string.Format("select '' AS cbPartNo,'' AS PartName union all select PartNo cbPartNo,PartNo+'-'+PartName PartName from {0}t_BAS_Parts where ValidFlag=1 and PartClass='5' order by cbPartNo", Veltevex.IntegratedDbMode ? "LineInventory.dbo." : string.Empty));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public void SaveBuckets(DataTable dt, DataGridView dgv)
        {
            try
            {
                DB db = new DB();
                // Uses the same empty-result pattern as SaveParts. The columns and the cbPartNo
                // alias match the select GetBuckets uses outside the MT-only branch.
                db.SaveDgvChg("select id,Corp,MachineID,BucketNo,PartNo cbPartNo,EditTime from t_BAS_Buckets where 1=0", dt, dgv);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #region 2017-05-27 获取出入库明细及料桶备料数量

        public DataSet GetBucketsQty()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Every machine channel is listed and left joined to its valid stock, which is
                // summed per bucket and multiplied by 1000; ISNULL turns channels without stock
                // into 0. For example, valid SignedQty rows of 0.5 and 1.2 for one bucket give a
                // Qty of 1700.
                if (!Veltevex.IntegratedDbMode)
                {
                    sbSql.AppendLine(" SELECT l.ChannelNo as [BucketNo],SUM(ISNULL(r.[SignedQty],0)) as Qty ");
                    sbSql.AppendLine(" FROM [dbo].[t_BAS_MachineChannels] l ");
                    sbSql.AppendLine(" left join  ");
                    sbSql.AppendLine(" (select [BucketNo],SUM(ISNULL([SignedQty],0))*1000 as [SignedQty]   ");
                    sbSql.AppendLine(" from [dbo].[t_BAS_BucketStock] where Validflag=1 group by [BucketNo]) r  ");
                    sbSql.AppendLine(" on l.ChannelNo=r.[BucketNo] ");
                    sbSql.AppendLine(" group by l.ChannelNo ");
                }
                else
                {
                    sbSql.AppendLine(" SELECT l.ChannelNo as [BucketNo],SUM(ISNULL(r.[SignedQty],0)) as Qty ");
                    sbSql.AppendLine(" FROM [dbo].[t_BAS_MachineChannels] l ");
                    sbSql.AppendLine(" left join  ");
                    sbSql.AppendLine(" (select Corp,MachineID,[BucketNo],SUM(ISNULL([SignedQty],0))*1000 as [SignedQty]  ");
                    sbSql.AppendLine(" from LineInventory.[dbo].[t_BAS_BucketStock]");
                    // Integrated mode narrows stock to AreaNo 1 and the current Corp and MachineID
                    // inside the subquery, and the outer where narrows the channels the same way.
                    sbSql.AppendLine(string.Format(" where Validflag=1 and AreaNo=1 and Corp='{0}' and MachineID={1} group by Corp,MachineID,[BucketNo]) r  ", Veltevex.BU_Code, Veltevex.MachineID));
                    sbSql.AppendLine(" on l.ChannelNo=r.[BucketNo] ");
                    // Joining on Corp and MachineID as well stops a channel from picking up stock
                    // of the same bucket number on another machine.
                    sbSql.AppendLine(" and r.Corp=l.Corp and r.MachineID=l.MachineID");
                    sbSql.AppendLine(string.Format(" where l.Corp='{0}' and l.MachineID={1} group by l.ChannelNo ", Veltevex.BU_Code, Veltevex.MachineID));
                }
                DB db = new DB();
                return db.Query(sbSql.ToString());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        ///  获取料桶资料+VAT参数
        /// </summary>
        public DataSet GetMaterialBuckets(int machineID)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" SELECT ");
                sbSql.AppendLine(" 	 l.[Corp] ");
                sbSql.AppendLine(" 	,l.[MachineID] ");
                sbSql.AppendLine(" 	,l.[MachineCode] ");
                sbSql.AppendLine(" 	,l.[BucketGroup] ");
                sbSql.AppendLine(" 	,l.[BucketNo] ");
                sbSql.AppendLine(" 	,l.[PartNo] ");
                // Buckets with no row in t_BAS_MachineVATParameters still appear, and ISNULL fills
                // each parameter with the fixed fallback shown, so every column has a value.
                sbSql.AppendLine(" 	,ISNULL(r.BigMotorRPM,1400) BigMotorRPM ");
                sbSql.AppendLine(" 	,ISNULL(r.BigMotorHighFreouency,75) BigMotorHighFreouency ");
                sbSql.AppendLine(" 	,ISNULL(r.BigMotorLowFreouency,15) BigMotorLowFreouency ");
                sbSql.AppendLine(" 	,ISNULL(r.BigMotorReductionRatio,20) BigMotorReductionRatio ");
                sbSql.AppendLine(" 	,ISNULL(r.SmallMotorRPM,1400) SmallMotorRPM ");
                sbSql.AppendLine(" 	,ISNULL(r.SmallMotorFreouency,50) SmallMotorFreouency ");
                sbSql.AppendLine(" 	,ISNULL(r.SmallMotorReductionRatio,90) SmallMotorReductionRatio ");
                sbSql.AppendLine(" 	,ISNULL(r.FirstSpeed,200) FirstSpeed ");
                sbSql.AppendLine(" 	,ISNULL(r.SecondTime,6) SecondTime ");
                sbSql.AppendLine(" 	,ISNULL(r.SecondSpeed,100) SecondSpeed ");
                sbSql.AppendLine(" 	,ISNULL(r.ThirdTime,3) ThirdTime ");
                sbSql.AppendLine(" 	,ISNULL(r.ThirdSpeed,20) ThirdSpeed ");
                sbSql.AppendLine(" 	,ISNULL(r.InchingTime,3) InchingTime ");
                sbSql.AppendLine(" 	,ISNULL(r.InchingSpeed,5) InchingSpeed ");
                sbSql.AppendLine(" 	,ISNULL(r.FirstInertia,200) FirstInertia ");
                sbSql.AppendLine(" 	,ISNULL(r.SecondInertia,100) SecondInertia ");
                sbSql.AppendLine(" 	,ISNULL(r.ThirdInertia,20) ThirdInertia ");
                sbSql.AppendLine(" 	,ISNULL(r.InchingInertia,0) InchingInertia ");
                sbSql.AppendLine(" 	,ISNULL(r.BigMotorAngle,1) BigMotorAngle ");
                sbSql.AppendLine(" 	,ISNULL(r.IntelligentFlag,1) IntelligentFlag");
                sbSql.AppendLine(" 	,ISNULL(r.FirstAngle,1) FirstAngle ");
                sbSql.AppendLine(" 	,ISNULL(r.SecondAngle,1) SecondAngle ");
                sbSql.AppendLine(" 	,ISNULL(r.ThirdAngle,1) ThirdAngle");
                sbSql.AppendLine(" FROM [dbo].[t_BAS_Buckets] l ");
                sbSql.AppendLine(" left join [dbo].[t_BAS_MachineVATParameters] r ");
                // Parameters are matched by machine, and by the bucket number against ChannelNo.
                sbSql.AppendLine(" on (l.MachineID=r.MachineID and l.BucketNo=r.ChannelNo) ");
                // The filter uses the caller's machineID argument rather than Veltevex.MachineID,
                // and writes it inside quotes.
                sbSql.AppendLine(string.Format("   where l.[MachineID]='{0}' ", machineID));
                if (Veltevex.IntegratedDbMode)
                {
                    sbSql.AppendLine(string.Format(" and Corp='{0}'", Veltevex.BU_Code));
                }
                DB db = new DB();
                return db.Query(sbSql.ToString());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public DataTable getBucketStocks()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Only stock with a positive SignedQty and an assigned bucket is returned.
                // Integrated mode also limits it to AreaNo 1 and the current Corp and MachineID.
                if (!Veltevex.IntegratedDbMode)
                {
                    sbSql.AppendLine(" select id,MaterialNo,BucketNo,Qty,SignedQty,Barcode");
                    sbSql.AppendLine(" from t_BAS_BucketStock");
                    sbSql.AppendLine(" where SignedQty > 0");
                    sbSql.AppendLine(" and BucketNo is not null");
                }
                else
                {
                    sbSql.AppendLine(" select id,MaterialNo,BucketNo,Qty,SignedQty,Barcode");
                    sbSql.AppendLine(" from LineInventory.dbo.t_BAS_BucketStock");
                    sbSql.AppendLine(" where SignedQty > 0 and BucketNo is not null");
                    sbSql.AppendLine(string.Format("  and AreaNo=1 and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                }
                DB db = new DB();
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Each row must carry BucketNo and cbPartNo, the column names GetBuckets and SaveBuckets
        /// use. For every bucket, stock rows in it that hold another material get SignedQty 0 and
        /// Validflag 0. For example, if bucket A01 is now set to P100, its P200 stock is voided
        /// while its P100 stock stays.
        /// </summary>
        public void uptBucketStocks(DataTable dtBucket)
        {
            try
            {
                string strBucket = string.Empty;
                string strPartNo = string.Empty;
                StringBuilder sbSql = new StringBuilder();
                ArrayList alSql = new ArrayList();
                DB db = new DB();
                // A null or empty table builds no statements and makes no database call.
                if (dtBucket != null && dtBucket.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtBucket.Rows)
                    {
                        strBucket = SqlText(dr["BucketNo"].ToString());
                        strPartNo = SqlText(dr["cbPartNo"].ToString());
                        if (!Veltevex.IntegratedDbMode)
                        {
                            // The builder is shared across rows, so it is cleared before each
                            // statement is built.
                            sbSql.Clear();
                            sbSql.AppendLine(" update t_BAS_BucketStock");
                            sbSql.AppendLine(" set SignedQty=0 , Validflag =0");
                            sbSql.AppendLine(string.Format(" where BucketNo='{0}' and MaterialNo !='{1}'", strBucket, strPartNo));
                        }
                        else
                        {
                            sbSql.Clear();
                            sbSql.AppendLine(" update LineInventory.dbo.t_BAS_BucketStock");
                            sbSql.AppendLine(" set SignedQty=0 , Validflag =0");
                            sbSql.AppendLine(string.Format(" where BucketNo='{0}' and MaterialNo !='{1}' ", strBucket, strPartNo));
                            sbSql.AppendLine(string.Format(" and AreaNo=1 and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                        }
                        alSql.Add(sbSql.ToString());
                    }
                    // All statements, one per row, go to ExecuteSqlTran_1 in a single call after
                    // the loop.
                    db.ExecuteSqlTran_1(alSql);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #endregion

        #region 投料站打印报表 - 2017/6/8
        /// <summary>
        /// 投料站 - 报表下拉框第一列xml对应的英文
        /// </summary>
        public DataTable GetWordsXml(string WordClassCode, int TypeCode, string str)
        {
            try
            {
                DB db = new DB();
                StringBuilder sbSql = new StringBuilder();
                // Reads the word bank rows for the given group in SortID order.
                sbSql.AppendFormat(
                                    @"select [WordCode] ,[SortID],LanguageWordCode from [t_SYS_WordBank] 
                                    where [WordGroup] = '{0}'order by SortID"
                                    , SqlText(WordClassCode));
                DataTable dt = db.ExecuteDataTable( sbSql.ToString());
                DataTable dtRetval = new DataTable();
                dtRetval.Columns.Add("WordCode");
                dtRetval.Columns.Add("WordName");
                // Only LanguageWordCode is carried forward, and each one is looked up through
                // Veltevex.GetWordByCode.
                var obj = dt.AsEnumerable().Select(d => new { LanguageWordCode = d.Field<string>("LanguageWordCode") });
                obj.ToList().ForEach(q =>
                {
                    // The looked-up word fills both WordCode and WordName, so the two columns hold
                    // the same text.
                    dtRetval.Rows.Add(Veltevex.GetWordByCode(q.LanguageWordCode), Veltevex.GetWordByCode(q.LanguageWordCode));
                });
                return dtRetval;
            }
            catch { throw; }
        }
        #endregion

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, and turns
        /// null into an empty string. For example, A'B becomes A''B.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
    }
}
