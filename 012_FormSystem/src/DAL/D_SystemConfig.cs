/*
 * Resets data in the local database: ClearDatabase takes a list of area names and, for each,
 * either reloads seed tables from XML files under AssemblyDirectory\XML or truncates runtime
 * tables. Each XML reload runs ConvertXMLToDataSet, then UptMachineID to stamp the current Corp
 * and MachineID onto the rows, then SaveDataTableToDB, which truncates the target before saving.
 * Truncate statements are gathered into ltSql and passed to ExecuteSqlTran at the end of their
 * case. The class also reads bucket parameters scaled up by 1000 for display and writes edited
 * values back divided by the same factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FormSystem.dbHelper;
using System.Data;
using System.Xml;
using System.IO;
using FormSystem.Model;

namespace FormSystem.DAL
{
    public class D_SystemConfig
    {
        /// <summary>
        /// 载入备份数据
        /// </summary>
        /// <param name="ltTables"></param>
        public void ClearDatabase(List<string> ltTables)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                DB sqlDB = new DB();
                StringBuilder sql = new StringBuilder();
                // ltSql lives across loop iterations and only BucketFlow replaces it, so if Other
                // is processed before AutoFlow, AutoFlow's batch carries Other's truncates again
                // along with its own.
                List<string> ltSql = new List<string>();
                foreach (string item in ltTables)
                {
                    // Names are matched exactly and case-sensitively; a name with no case is
                    // skipped.
                    switch (item)
                    {
                        case "Buckets":
                            //当前机台桶
                            doc.Load(Common.Veltevex.AssemblyDirectory + @"\XML\Buckets.xml");
                            // Buckets also reloads channel assignments; passing true makes
                            // UptMachineID overwrite MachineCode as well. The select with where
                            // 1=0 returns no rows and only names the columns handed over for
                            // saving.
                            SaveDataTableToDB("t_BAS_Buckets", UptMachineID(ConvertXMLToDataSet(doc.InnerXml).Tables[0], true), "select MachineID,MachineCode,BucketGroup,BucketNo,PartNo from t_BAS_Buckets where 1=0");
                            doc.Load(Common.Veltevex.AssemblyDirectory + @"\XML\MachineChannels.xml");
                            SaveDataTableToDB("t_BAS_MachineChannels", UptMachineID(ConvertXMLToDataSet(doc.InnerXml).Tables[0], true), "select MachineID,MachineCode,ChannelNo,BucketID from t_BAS_MachineChannels where 1=0");
                            break;
                        case "IOConfig1":
                            //当前机台IO配置
                            doc.Load(Common.Veltevex.AssemblyDirectory + @"\XML\IOConfig1.xml");
                            // The IO tables go through UptMachineID without the flag, so only Corp
                            // and MachineID are replaced.
                            SaveDataTableToDB("t_BAS_IOConfig1", UptMachineID(ConvertXMLToDataSet(doc.InnerXml).Tables[0]), "select MachineID,IOGroup,IOName,[zh-CN],[zh-TW],[en-US],IOAddress,IOLength,IOValue,LanguageWordCode from t_BAS_IOConfig1 where 1=0");
                            break;
                        case "IOConfig2":
                            //当前机台IO设定
                            doc.Load(Common.Veltevex.AssemblyDirectory + @"\XML\IOConfig2.xml");
                            SaveDataTableToDB("t_BAS_IOConfig2", UptMachineID(ConvertXMLToDataSet(doc.InnerXml).Tables[0]), "select MachineID,IOGroup,IOName,IOAddress,IOLength from t_BAS_IOConfig2 where 1=0");
                            break;
                        case "MachineParameter":
                            //当前机台参數
                            doc.Load(Common.Veltevex.AssemblyDirectory + @"\XML\MachineParameter.xml");
                            SaveDataTableToDB("t_BAS_MachineParameter", UptMachineID(ConvertXMLToDataSet(doc.InnerXml).Tables[0], true), "select MachineID,MachineCode,ChannelNo,Speed2,Speed3,Tolerance,DropDiff,Inching from t_BAS_MachineParameter where 1=0");
                            break;
                        case "WordBank":
                            //词库
                            doc.Load(Common.Veltevex.AssemblyDirectory + @"\XML\WordBank.xml");
                            // The word bank is saved as read from the file, without UptMachineID.
                            SaveDataTableToDB("t_SYS_WordBank", ConvertXMLToDataSet(doc.InnerXml).Tables[0], "select WordGroup,WordCode,WordName,[zh-CN],[zh-TW],[en-US],SortID,LanguageWordCode from t_SYS_WordBank where 1=0");
                            break;
                        // Other clears stock, part, formula, work order, weighing and log tables,
                        // and reloads groups and shifts from XML.
                        case "Other":
                            //当班库存
                            sql.Clear();
                            sql.Append("truncate table t_BAS_BucketStock");
                            ltSql.Add(sql.ToString());
                            //库存调整
                            sql.Clear();
                            sql.Append("truncate table t_BAS_BucketStockAdjustment");
                            ltSql.Add(sql.ToString());
                            //料桶库存
                            sql.Clear();
                            sql.Append("truncate table t_BAS_BucketStockWorkOrder");
                            ltSql.Add(sql.ToString());
                            //物料条码
                            sql.Clear();
                            sql.Append("truncate table t_BAS_MaterialBarcode");
                            ltSql.Add(sql.ToString());
                            //料号
                            sql.Clear();
                            sql.Append("truncate table t_BAS_Parts");
                            ltSql.Add(sql.ToString());
                            //料桶绑定料号
                            sql.Clear();
                            // Blanks PartNo instead of truncating, so the bucket rows themselves
                            // stay and only their part binding is removed.
                            sql.Append("update t_BAS_Buckets set PartNo =''");
                            ltSql.Add(sql.ToString());
                            // 配方资料
                            sql.Clear();
                            sql.Append("truncate table t_MFG_Formula");
                            ltSql.Add(sql.ToString());
                            //配方明细
                            sql.Clear();
                            sql.Append("truncate table t_MFG_FormulaEntry");
                            ltSql.Add(sql.ToString());
                            // 配方参数(t_MFG_FormulaParameter)
                            sql.Clear();
                            sql.Append("truncate table t_MFG_FormulaParameter");
                            ltSql.Add(sql.ToString());
                            // 实时记录
                            sql.Clear();
                            sql.Append("truncate table t_MFG_RealtimeWeighingRecord");
                            ltSql.Add(sql.ToString());
                            // 码值历史表
                            sql.Clear();
                            sql.Append("truncate table t_MFG_WeighingRecord");
                            ltSql.Add(sql.ToString());
                            // 印刷记录
                            sql.Clear();
                            sql.Append("truncate table t_MFG_WeighingRecordBarcode");
                            ltSql.Add(sql.ToString());
                            // 加料资料
                            sql.Clear();
                            sql.Append("truncate table t_MFG_WorkOrder");
                            ltSql.Add(sql.ToString());
                            // 入库码出库码
                            sql.Clear();
                            sql.Append("truncate table t_MFG_WorkOrderCompletionBarcode");
                            ltSql.Add(sql.ToString());
                            // 加料配方
                            sql.Clear();
                            sql.Append("truncate table t_MFG_WorkOrderFormula");
                            ltSql.Add(sql.ToString());
                            // 报警记录
                            sql.Clear();
                            sql.Append("truncate table t_SYS_AlarmLog");
                            ltSql.Add(sql.ToString());
                            //操作记录
                            sql.Clear();
                            sql.Append("truncate table t_SYS_OperationLog");
                            ltSql.Add(sql.ToString());
                            //异常日志
                            sql.Clear();
                            // Each optional table is checked through object_id before its
                            // statement is queued, so the case still runs on databases that lack
                            // it.
                            if (int.Parse(sqlDB.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_ProcErrorLog]')").ToString()) > 0)
                            {
                                sql.Append("truncate table t_SYS_ProcErrorLog");
                                ltSql.Add(sql.ToString());
                                sql.Clear();
                            }
                            //上传秤码历史
                            sql.Clear();
                            if (int.Parse(sqlDB.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_UploadTasks]')").ToString()) > 0)
                            {
                                sql.Append("truncate table t_SYS_UploadTasks");
                                ltSql.Add(sql.ToString());
                                sql.Clear();
                            }
                            //接口日志
                            sql.Clear();
                            if (int.Parse(sqlDB.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_InterfaceLog]')").ToString()) > 0)
                            {
                                sql.Append("truncate table t_SYS_InterfaceLog");
                                ltSql.Add(sql.ToString());
                                sql.Clear();
                            }
                            //电子秤配方组
                            sql.Clear();
                            if (int.Parse(sqlDB.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_SYS_FormulaGroup]')").ToString()) > 0)
                            {
                                sql.Append("truncate table t_SYS_FormulaGroup");
                                ltSql.Add(sql.ToString());
                                sql.Clear();
                            }
                            //物料组                            
                            sql.Clear();
                            // Groups and shifts are reloaded at once through SaveDataTableToDB,
                            // before the queued truncates run at the end of the case.
                            if (int.Parse(sqlDB.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_BAS_Groups]')").ToString()) > 0)
                            {
                                doc.Load(Common.Veltevex.AssemblyDirectory + @"\XML\Groups.xml");
                                SaveDataTableToDB("t_BAS_Groups", UptMachineID(ConvertXMLToDataSet(doc.InnerXml).Tables[0]), "select [GroupNo] from t_BAS_Groups where 1=0");
                            }
                            //班次
                            sql.Clear();
                            if (int.Parse(sqlDB.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_BAS_Shifts]')").ToString()) > 0)
                            {
                                doc.Load(Common.Veltevex.AssemblyDirectory + @"\XML\Shifts.xml");
                                // Shifts.xml seeds both the live and the history table, and
                                // ShiftsEntry.xml does likewise, so each seeded ShiftNo already
                                // has a history row, which D_Shifts.CanBeDeleteShifts treats as
                                // not deletable.
                                SaveDataTableToDB("t_BAS_Shifts", UptMachineID(ConvertXMLToDataSet(doc.InnerXml).Tables[0]), "select [Guid],ShiftNo,IsDefault,IsEffect from t_BAS_Shifts where 1=0");

                                doc.Load(Common.Veltevex.AssemblyDirectory + @"\XML\Shifts.xml");
                                SaveDataTableToDB("t_BAS_ShiftsHistory", UptMachineID(ConvertXMLToDataSet(doc.InnerXml).Tables[0]), "select [Guid],ShiftNo,IsDefault,IsEffect from t_BAS_ShiftsHistory where 1=0");

                                doc.Load(Common.Veltevex.AssemblyDirectory + @"\XML\ShiftsEntry.xml");
                                SaveDataTableToDB("t_BAS_ShiftsEntry", UptMachineID(ConvertXMLToDataSet(doc.InnerXml).Tables[0]), "select [ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo] from t_BAS_ShiftsEntry where 1=0");

                                doc.Load(Common.Veltevex.AssemblyDirectory + @"\XML\ShiftsEntry.xml");
                                SaveDataTableToDB("t_BAS_ShiftsEntryHistory", UptMachineID(ConvertXMLToDataSet(doc.InnerXml).Tables[0]), "select [ShiftGuid],[ShiftName],[StartTime],[EndTime],[StartTimeMinutes],[EndTimeMinutes],[IsMorrow],[GroupNo] from t_BAS_ShiftsEntryHistory where 1=0");
                            }
                            //空桶校秤
                            sql.Clear();
                            if (int.Parse(sqlDB.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_MFG_EmptyBucketCheckScale]')").ToString()) > 0)
                            {
                                sql.Append("truncate table t_MFG_EmptyBucketCheckScale");
                                ltSql.Add(sql.ToString());
                                sql.Clear();
                            }

                            //主秤校秤
                            sql.Clear();
                            if (int.Parse(sqlDB.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[t_MFG_AutoCheckScaleRecord]')").ToString()) > 0)
                            {
                                sql.Append("truncate table t_MFG_AutoCheckScaleRecord");
                                ltSql.Add(sql.ToString());
                                sql.Clear();
                            }
                            // Passes every statement gathered so far in ltSql to ExecuteSqlTran.
                            sqlDB.ExecuteSqlTran(ltSql);
                            break;
                        // AutoFlow clears the flow-rate, speed-adjustment and work-order flow
                        // tables; its batch runs at the end of the case.
                        case "AutoFlow":
                            sql.Clear();
                            //出料机VAT讀取記錄
                            sql.Append("truncate table t_BAS_MachineVATParameters");
                            ltSql.Add(sql.ToString());
                            sql.Clear();
                            //出料速度調整記錄
                            sql.Append("truncate table t_MFG_InchFlowHistory");
                            ltSql.Add(sql.ToString());
                            sql.Clear();
                            //料桶实际流率
                            sql.Append("truncate table t_MFG_MaterialFlowRealTimeValue");
                            ltSql.Add(sql.ToString());
                            sql.Clear();
                            //流速调整历史
                            sql.Append("truncate table t_MFG_SpeedAutoFlowHistory");
                            ltSql.Add(sql.ToString());
                            sql.Clear();
                            //自动流率参数
                            sql.Append("truncate table t_MFG_WorkOrderAutoFlow");
                            ltSql.Add(sql.ToString());
                            sql.Clear();
                            //工单桶流率信息
                            sql.Append("truncate table t_MFG_WorkOrderPercent");
                            ltSql.Add(sql.ToString());
                            sqlDB.ExecuteSqlTran(ltSql);
                            break;
                        case "BucketParams":
                            // BucketFrequency is optional; when it does not exist the case does
                            // nothing.
                            if (int.Parse(sqlDB.ExecuteScalar("SELECT COUNT(*) FROM dbo.SysObjects WHERE ID = object_id(N'[BucketFrequency]')").ToString()) > 0)
                            {
                                doc.Load(Common.Veltevex.AssemblyDirectory + @"\XML\BucketFrequency.xml");
                                DataTable dt = ConvertXMLToDataSet(doc.InnerXml).Tables[0];
                                int MachineNumber = Common.Veltevex.MachineNum();
                                // Drops rows for tanks beyond MachineNum(); j-- rechecks the row
                                // that slides into the removed slot. E.g. with TankNo 1, 2, 9, 10
                                // and MachineNum() returning 8, j=2 removes 9 and steps back to 1,
                                // then j=2 finds and removes 10, leaving 1 and 2.
                                for (int j = 0; j < dt.Rows.Count; j++)
                                {
                                    if (Convert.ToInt32(dt.Rows[j]["TankNo"]) > MachineNumber)
                                    {
                                        dt.Rows.RemoveAt(j);
                                        j--;
                                    }
                                }
                                // The trimmed table is stamped with the current Corp and MachineID
                                // and replaces the whole BucketFrequency content.
                                SaveDataTableToDB("BucketFrequency", UptMachineID(dt), "select TankNo, LowFrequency, HighFrequency, Interval, Length from BucketFrequency where 1=0");
                            }
                            break;
                        case "BucketFlow":
                            // A fresh list limits this batch to the two FrequencySlope truncates.
                            ltSql = new List<string>();
                            sql.Clear();
                            sql.Append("truncate table FrequencySlope");
                            ltSql.Add(sql.ToString());
                            sql.Clear();
                            sql.Append("truncate table FrequencySlopeHistory");
                            ltSql.Add(sql.ToString());
                            sqlDB.ExecuteSqlTran(ltSql);
                            break;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Overwrites, in every row, Corp with BU_Code and MachineID with the current MachineID,
        /// each only when that column exists. With isUptMachineCode true, MachineCode also gets the
        /// MachineID value rather than a separate code. A null table comes back as null, and a
        /// table without these columns comes back unchanged.
        /// </summary>
        public DataTable UptMachineID(DataTable dt, bool isUptMachineCode = false)
        {
            try
            {
                if (dt != null && dt.Columns.Contains("Corp"))
                {
                    foreach (DataRow r in dt.Rows)
                    {
                        r["Corp"] = Common.Veltevex.BU_Code;
                    }
                }

                if (dt != null && dt.Columns.Contains("MachineID"))
                {
                    foreach (DataRow r in dt.Rows)
                    {
                        r["MachineID"] = Common.Veltevex.MachineID;
                    }
                }

                if (isUptMachineCode && dt != null && dt.Columns.Contains("MachineCode"))
                {
                    foreach (DataRow r in dt.Rows)
                    {
                        r["MachineCode"] = Common.Veltevex.MachineID;
                    }
                }
                return dt;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Serialises a table to UTF-8 XML without a byte-order mark, so the decoded string starts
        /// with the XML itself, and trims surrounding whitespace. Any exception yields an empty
        /// string instead of propagating, and the writer is closed on both paths.
        /// </summary>
        public string ConvertDataTableToXML(DataTable xmlDS)
        {
            XmlTextWriter xmlText = null;
            try
            {
                MemoryStream stream = new MemoryStream();
                xmlText = new XmlTextWriter(stream, new UTF8Encoding(false));
                xmlDS.WriteXml(xmlText);
                int count = (int)stream.Length;
                byte[] arr = new byte[count];
                // The writer leaves the stream position at the end, so it is moved back to 0
                // before the bytes are read out.
                stream.Seek(0, SeekOrigin.Begin);
                stream.Read(arr, 0, count);
                UTF8Encoding utf = new UTF8Encoding();
                return utf.GetString(arr).Trim();
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                if (xmlText != null)
                {
                    xmlText.Close();
                }
            }
        }

        /// <summary>
        /// Parses XML text into a DataSet with DTDs ignored and no external resolver. Any parse
        /// error returns null, so a caller that indexes .Tables[0] directly, as ClearDatabase does,
        /// fails with a NullReferenceException on an unreadable file.
        /// </summary>
        public DataSet ConvertXMLToDataSet(string xmlData)
        {
            XmlTextReader xmlTextReader = null;
            try
            {
                DataSet ds = new DataSet();
                xmlTextReader = new XmlTextReader(new StringReader(xmlData));
                xmlTextReader.DtdProcessing = DtdProcessing.Ignore;
                xmlTextReader.XmlResolver = null;
                ds.ReadXml(xmlTextReader);
                return ds;
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                return null;
            }
            finally
            {
                if (xmlTextReader != null)
                {
                    xmlTextReader.Close();
                }
            }
        }

        /// <summary>
        /// Truncates the target first so nothing from before the reload remains; an empty sql falls
        /// back to selecting every column of the table. The truncate and the save are separate
        /// calls, so if the save throws the table is left empty.
        /// </summary>
        public void SaveDataTableToDB(string TableName, DataTable dt, string sql)
        {
            try
            {
                DB sqlDB = new DB();
                StringBuilder tSql = new StringBuilder();
                tSql.AppendFormat("truncate table {0}", TableName);
                sqlDB.ExecuteNonQuery(tSql.ToString());
                if (string.IsNullOrEmpty(sql))
                {
                    sqlDB.SaveDataTableToDB(string.Format("select * from {0} where 1=0", TableName), dt);
                }
                else
                {
                    sqlDB.SaveDataTableToDB(sql, dt);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary> 获取桶参数设定 </summary>
        public DataTable GetBucketParamSetting()
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                // Values are multiplied by 1000 for display and SaveBucketParamSetting divides by
                // the same factor; the row id is returned as pid for that write-back.
                sql.AppendLine(" select id pid, Speed2*1000 Speed2,Speed3*1000 Speed3,Inching*1000 Inching,DropDiff*1000 DropDiff,Tolerance*1000 Tolerance, ChannelNo ");
                sql.AppendLine(" from t_BAS_MachineParameter ");
                // Keeps channels starting with NO. whose last two characters, read as an integer,
                // do not exceed MachineNum(); e.g. NO.05 gives 5 and is kept when MachineNum() is
                // 8. Last two characters that are not digits can make the CAST fail.
                sql.AppendLine(" where ChannelNo like 'NO.%' ");
                sql.AppendFormat(" and CAST(RIGHT(ChannelNo,2) AS INT)<= {0} ", Common.Veltevex.MachineNum());
                // Filters by MachineID regardless of integrated mode.
                sql.AppendFormat(" and  MachineID={0}", Common.Veltevex.MachineID);
                DB db = new DB();
                return db.ExecuteDataTable(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary> 保存桶参数设定 </summary>
        public void SaveBucketParamSetting(List<MachineParametersModel> ltMpm)
        {
            // th undoes the factor GetBucketParamSetting applies; e.g. a displayed Speed2 of 1500
            // is written back as 1500 / th.
            int th = 1000;
            try
            {
                List<string> ltSql = new List<string>();
                StringBuilder sql = new StringBuilder();
                foreach (MachineParametersModel m in ltMpm)
                {
                    // A null value is written as the SQL keyword null; each statement is keyed by
                    // the row id, and the builder is cleared after it is queued.
                    sql.AppendFormat("update t_BAS_MachineParameter set Speed2={0},Speed3={1},Inching={2},DropDiff={3},Tolerance={4} where id={5}"
                        , m.Speed2 == null ? (object)"null" : m.Speed2 / th
                        , m.Speed3 == null ? (object)"null" : m.Speed3 / th
                        , m.Inching == null ? (object)"null" : m.Inching / th
                        , m.DropDiff == null ? (object)"null" : m.DropDiff / th
                        , m.Tolerance == null ? (object)"null" : m.Tolerance / th
                        , m.id);
                    ltSql.Add(sql.ToString());
                    sql.Clear();
                }
                DB db = new DB();
                // All updates are handed to ExecuteSqlTran together; an empty list gives an empty
                // batch.
                db.ExecuteSqlTran(ltSql);
            }
            catch
            {
                throw;
            }
        }
    }
}
