/*
 * Builds SQL text for recipes (formulas), their material entries and per-material dosing
 * parameters, recipe groups, and bucket and part lookups, then runs it through a new DB object on
 * each call. Read methods return DataTables or compare a scalar count. Write methods collect
 * several statements in a list and pass them together to ExecuteSqlTran. String values are placed
 * directly into the SQL after EscapeSql doubles their single quotes, while numeric values are
 * formatted in as they are. Static Veltevex settings choose between bucket-based and manual-scale
 * parameter rows and, in integrated database mode, limit group queries to the current Corp and
 * MachineID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using FormSystem.dbHelper;
using FormSystem.Model;
using System.Windows.Forms;
using FormSystem.Common;

namespace FormSystem.DAL
{
    /// <summary>
    /// Holds no fields. Every method creates its own DB and StringBuilder, so no state carries over
    /// between calls and the methods can be called in any order.
    /// </summary>
    public class D_Formula
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(object value)
        {
            // A null value becomes an empty string, so it appears as '' inside the quoted SQL.
            // Other values go through ToString, and each ' becomes '', e.g. O'Neil becomes
            // O''Neil.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 获取配方列表加载dgv1
        /// </summary>
        public DataTable GetFormula(string formulaGroupNo = "")
        {
            try
            {
                // The selected weight is multiplied by 1000 in SQL, so a stored 0.25 comes back as
                // 250. The stored value itself is unchanged.
                decimal dec = 1000;
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select id,[GUID],FormulaCode,FormulaName,FormulaVersion");
                sb.AppendLine(string.Format(" ,MaterialTotalWeight*{0} MaterialTotalWeight", dec));
                sb.AppendLine(" ,MachineCode,CreateTime,UpdateTime,ReviewState,ReviewTime,FormulaGroupNo ");
                sb.AppendLine(" from t_MFG_Formula");
                sb.AppendLine(" where ValidFlag=1");
                // A null, empty or whitespace-only group number adds no filter, so every row with
                // ValidFlag=1 is returned.
                if (!string.IsNullOrWhiteSpace(formulaGroupNo))
                {
                    sb.AppendLine(string.Format(" and FormulaGroupNo = '{0}' ", EscapeSql(formulaGroupNo)));
                }
                return new DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取配方列表加载cbbDosingRecipes
        /// </summary>
        public DataTable GetFormula2(string formulaGroupNo = "")
        {
            try
            {
                decimal dec = 1000;
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select [GUID],FormulaCode,FormulaName,FormulaVersion");
                sb.AppendLine(string.Format(" ,MaterialTotalWeight*{0} MaterialTotalWeight", dec));
                sb.AppendLine(" ,MachineCode,CreateTime,UpdateTime,FormulaGroupNo");
                sb.AppendLine(" from t_MFG_Formula ");
                // Unlike GetFormula, this lists only rows with ReviewState=1. It also leaves out
                // the id, ReviewState and ReviewTime columns.
                sb.AppendLine(" where ValidFlag=1 and ReviewState=1 ");
                if (!string.IsNullOrWhiteSpace(formulaGroupNo))
                {
                    sb.AppendLine(string.Format(" and FormulaGroupNo = '{0}' ", EscapeSql(formulaGroupNo)));
                }
                return new DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存配方名称
        /// </summary>
        public void SaveFormulaName(DataTable dt, DataGridView dgv)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select id,[GUID],FormulaCode,FormulaName,FormulaVersion");
                sb.AppendLine(" ,MaterialTotalWeight*1000 MaterialTotalWeight");
                sb.AppendLine(" ,MachineCode,CreateTime,UpdateTime,ReviewState,ReviewTime,FormulaGroupNo");
                // The select matches no rows (1=0), so only its table and column list reach
                // SaveDgvChg along with dt and dgv. Keep this column list in step with
                // GetFormula's select.
                sb.AppendLine(" from t_MFG_Formula where 1=0");
                new DB().SaveDgvChg(sb.ToString(), dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 配方审核
        /// </summary>
        public void VerifyFormula(FormulaModel fm)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Toggles the review state: 1 becomes 0, and anything else, including NULL,
                // becomes 1. For a state of 0 or 1, two calls restore the original value.
                // ReviewTime is set on every call, whichever way it toggles.
                sb.AppendFormat("update t_MFG_Formula set ReviewState=CASE ReviewState WHEN 1 THEN 0 ELSE 1 END," +
                                       "ReviewTime=getdate() where [GUID]='{0}'", EscapeSql(fm.GUID));
                new DB().ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断配方是否存在
        /// </summary>
        public bool isFormulaExisting(FormulaModel fm)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // A recipe exists here when both code and version match, so the same code with
                // another version counts as new. ValidFlag is not checked.
                sb.AppendLine("select COUNT(FormulaCode) from t_MFG_Formula where FormulaCode='" + EscapeSql(fm.FormulaCode) + "' and FormulaVersion='" + EscapeSql(fm.FormulaVersion) +"'");
                return int.Parse(new DB().ExecuteScalar(sb.ToString()).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加配方
        /// </summary>
        public void AddFormula(FormulaModel fm)
        {
            try
            {
                DB db = new DB();
                List<string> lt = new List<string>();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" INSERT INTO t_MFG_Formula([GUID],ProductNo,FormulaCode,FormulaName,FormulaVersion,MachineCode,FormulaGroupNo) ");
                // The row key is a new GUID in "N" format (32 hex digits, no hyphens). ProductNo
                // also receives FormulaCode. MachineCode is formatted without quotes, so it must
                // be numeric.
                sb.AppendFormat(" VALUES('{0}','{1}','{2}','{3}','{4}',{5},'{6}')", Guid.NewGuid().ToString("N"),
               EscapeSql(fm.FormulaCode), EscapeSql(fm.FormulaCode), EscapeSql(fm.FormulaName), EscapeSql(fm.FormulaVersion), fm.MachineCode, EscapeSql(fm.FormulaGroupNo));
                lt.Add(sb.ToString());
                sb.Clear();
                // Only one statement is queued, but it still goes through ExecuteSqlTran like the
                // multi-statement writes.
                db.ExecuteSqlTran(lt);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 可以删除配方
        /// </summary>
        public bool CanBeDeleteFormula(FormulaModel fm)
        {
            try
            {
                // Returns true only when no t_MFG_WorkOrder row references this recipe's GUID,
                // i.e. when the count is 0.
                return int.Parse(new DB().ExecuteScalar("select COUNT(id) from t_MFG_WorkOrder where FormulaGUID='" + EscapeSql(fm.GUID) + "'").ToString()) <= 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除配方
        /// </summary>
        public void DeleteFormula(FormulaModel fm)
        {
            try
            {
                List<string> lt = new List<string>();
                StringBuilder sb = new StringBuilder();
                // Parameter rows are matched by code plus version, entries by the recipe GUID, and
                // the recipe row itself is queued last.
                sb.AppendFormat("DELETE FROM t_MFG_FormulaParameter WHERE FormulaCode='{0}' AND FormulaVersion='{1}'", EscapeSql(fm.FormulaCode), EscapeSql(fm.FormulaVersion));
                lt.Add(sb.ToString());
                sb.Clear();
                sb.AppendFormat("DELETE FROM t_MFG_FormulaEntry WHERE MFormulaGUID='{0}'", EscapeSql(fm.GUID));
                lt.Add(sb.ToString());
                sb.Clear();
                sb.AppendFormat("DELETE FROM t_MFG_Formula WHERE [GUID]='{0}'", EscapeSql(fm.GUID));
                lt.Add(sb.ToString());
                sb.Clear();
                // When AllowDeleteFormula is "2", work-order data linked to this recipe is removed
                // as well. Each child delete finds its WorkOrderNo values through a subquery on
                // t_MFG_WorkOrder. That table is therefore queued last; deleting it first would
                // leave those subqueries with nothing to match.
                if (Veltevex.AllowDeleteFormula == "2")
                {
                    sb.AppendFormat("delete from t_MFG_WeighingRecord where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", EscapeSql(fm.GUID));
                    lt.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendFormat("delete from t_MFG_WeighingRecordBarcode where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", EscapeSql(fm.GUID));
                    lt.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendFormat("delete from t_MFG_WorkOrderCompletionBarcode where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", EscapeSql(fm.GUID));
                    lt.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendFormat("delete from t_MFG_WorkOrderPercent where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", EscapeSql(fm.GUID));
                    lt.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendFormat("delete from t_MFG_WorkOrderAutoFlow where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", EscapeSql(fm.GUID));
                    lt.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendFormat("delete from t_MFG_WorkOrderFormula where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", EscapeSql(fm.GUID));
                    lt.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendFormat("delete from t_MFG_WorkOrder where FormulaGUID='{0}'", EscapeSql(fm.GUID));
                    lt.Add(sb.ToString());
                    sb.Clear();
                }
                // Every queued statement, two or nine depending on the setting, is handed to
                // ExecuteSqlTran in list order.
                DB db = new DB();
                db.ExecuteSqlTran(lt);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取机台信息
        /// </summary>
        public DataTable GetMachineInfo()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Returns all columns of the v_MachineInfo view without any filter.
                sb.AppendLine("select * from v_MachineInfo");
                return new DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取配方明细和参数
        /// </summary>
        public DataTable GetFormulaEntryParam(FormulaEntryParamModel fepm)
        {
            try
            {
                decimal dec = 1000;

                StringBuilder sb = new StringBuilder();
                // pn keeps the raw material number, while MaterialNo is shown as number-name using
                // t_BAS_Parts. The weight and the parameter columns are all multiplied by 1000, as
                // in GetFormula.
                sb.AppendLine(string.Format(" select t1.id EntryID,FormulaType,t1.MaterialNo pn,t1.MaterialNo+'-'+t4.PartName MaterialNo,MaterialWeight*{0} MaterialWeight", dec));
                // The left joins keep entries that have no parameter row or no bucket. A missing
                // bucket gives BucketNo '0' and a missing parameter row gives ParamID -1, and the
                // speed and tolerance columns are then NULL.
                sb.AppendLine(string.Format(" ,isnull(t3.BucketNo,'0') BucketNo,ISNULL(t2.id,-1) ParamID,Speed2*{0} Speed2,Speed3*{0} Speed3,Tolerance*{0} Tolerance", dec));
                sb.AppendLine(string.Format(" ,DropDiff*{0} DropDiff,Inching*{0} Inching,t1.UpdateTime,t1.CreateTime", dec));
                sb.AppendLine(" from t_MFG_FormulaEntry t1 ");
                sb.AppendLine(" left join t_MFG_FormulaParameter t2");
                // A parameter row is tied to an entry by material number plus recipe code and
                // version, not by the entry id. A version stored as '' therefore only matches a
                // FormulaVersion of ''.
                sb.AppendLine(string.Format(" on t1.MaterialNo=t2.MaterialNo and t2.FormulaCode='{0}' and t2.FormulaVersion='{1}' ", EscapeSql(fepm.FormulaCode), EscapeSql(fepm.FormulaVersion)));
                sb.AppendLine(" left join t_BAS_Buckets t3 on t1.MaterialNo=t3.PartNo");
                // Only entries belonging to the recipe whose GUID is given are returned.
                sb.AppendFormat(" left join t_BAS_Parts t4 on t1.MaterialNo=t4.PartNo where t1.MFormulaGUID='{0}'", EscapeSql(fepm.MFormulaGUID));

                return new DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存配方明细和参数
        /// </summary>
        public void SaveFormulaEntryParam(List<FormulaEntryParamModel> ltUpd, FormulaModel fm)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                List<string> lt = new List<string>();
                // Each model adds two updates: the entry weight by EntryID and its parameters by
                // ParamID. Values are written exactly as held in the model, without the 1000
                // factor used when reading. A ParamID of -1 matches no parameter row, so that
                // update changes nothing.
                foreach (FormulaEntryParamModel fepm in ltUpd)
                {
                    sb.AppendFormat("UPDATE t_MFG_FormulaEntry SET MaterialWeight={0},UpdateTime=getdate() WHERE id={1}", fepm.MaterialWeight, fepm.EntryID);
                    lt.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendFormat("UPDATE t_MFG_FormulaParameter SET Speed2={0},Speed3={1},Tolerance={2},DropDiff={3},Inching={4},UpdateTime=getdate() WHERE id={5}", fepm.Speed2, fepm.Speed3, fepm.Tolerance, fepm.DropDiff, fepm.Inching, fepm.ParamID);
                    lt.Add(sb.ToString());
                    sb.Clear();
                }
                // The total weight is taken from fm as given; it is not recalculated from the
                // entry weights.
                sb.AppendFormat("UPDATE t_MFG_Formula SET MaterialTotalWeight={0} WHERE [GUID]='{1}'", fm.MaterialTotalWeight, EscapeSql(fm.GUID));
                lt.Add(sb.ToString());
                sb.Clear();
                DB db = new DB();
                db.ExecuteSqlTran(lt);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 复制配方
        /// </summary>
        public void CopyFormula(FormulaModel fm)
        {
            try
            {
                DB db = new DB();
                // fm carries the source recipe's GUID together with the code, name, version and
                // group for the copy. The copy gets this new GUID.
                string sguid = Guid.NewGuid().ToString("N");
                List<string> lt = new List<string>();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" INSERT INTO t_MFG_Formula([GUID],ProductNo,FormulaCode,FormulaName,FormulaVersion,MachineCode,FormulaGroupNo)");
                sb.AppendFormat(" VALUES('{0}','{1}','{2}','{3}','{4}',{5},'{6}')", sguid,
            EscapeSql(fm.FormulaCode), EscapeSql(fm.FormulaCode), EscapeSql(fm.FormulaName), EscapeSql(fm.FormulaVersion), fm.MachineCode, EscapeSql(fm.FormulaGroupNo));
                lt.Add(sb.ToString());
                sb.Clear();
                // This part lookup runs at once, outside the queued list. A part named after the
                // recipe code is queued only when none exists, with PartClass '2' and unit 'kg'.
                if (int.Parse(db.ExecuteScalar("select COUNT(id) from t_BAS_Parts where PartNo='" + EscapeSql(fm.FormulaCode) + "'").ToString()) <= 0)
                {
                    sb.AppendFormat("INSERT INTO t_BAS_Parts(PartNo,PartName,PartClass,Units) VALUES('{0}','{1}','2','kg')",
                        EscapeSql(fm.FormulaCode), EscapeSql(fm.FormulaName));
                    lt.Add(sb.ToString());
                    sb.Clear();
                }

                // Copies the source row's total weight onto the new row through a derived table.
                // It is queued after the insert so that the new GUID already exists when it runs.
                sb.AppendFormat("update t_MFG_Formula set MaterialTotalWeight=mtwt from " +
                    "(select MaterialTotalWeight mtwt from t_MFG_Formula where [GUID]='{0}') tb " +
                    "where [GUID]='{1}'", EscapeSql(fm.GUID), sguid);
                lt.Add(sb.ToString());
                sb.Clear();
                // Entries are duplicated under the new GUID with a fresh CreateTime. The database
                // assigns new ids, and UpdateTime is not copied.
                sb.AppendFormat("insert into t_MFG_FormulaEntry(MFormulaGUID,FormulaType,MaterialNo,MaterialWeight,CreateTime) " +
                    "select '{0}',FormulaType,MaterialNo,MaterialWeight,getdate() " +
                    "from t_MFG_FormulaEntry where MFormulaGUID='{1}'", sguid, EscapeSql(fm.GUID));
                lt.Add(sb.ToString());
                sb.Clear();
                // t1 is the source recipe, t2 its parameter rows matched by code and version, and
                // t3 the newly inserted row. t3 supplies the new code and version, so this
                // statement must come after the insert in the list.
                sb.AppendLine("insert into t_MFG_FormulaParameter(FormulaCode,FormulaVersion,MachineID,MachineCode,MaterialNo,Speed1,Speed2,Speed3,Tolerance,DropDiff,Inching) ");
                sb.AppendLine(" select t3.FormulaCode,t3.FormulaVersion,t2.MachineID,t2.MachineCode,MaterialNo,Speed1,Speed2,Speed3,Tolerance,DropDiff,Inching from t_MFG_Formula t1 ");
                sb.AppendLine(" left join t_MFG_FormulaParameter t2 on t1.FormulaCode=t2.FormulaCode and t1.FormulaVersion=t2.FormulaVersion");
                sb.AppendLine(string.Format(" left join t_MFG_Formula t3 on t3.[GUID]='{0}' where t1.[GUID]='{1}'", sguid, EscapeSql(fm.GUID)));
                lt.Add(sb.ToString());
                sb.Clear();
                db.ExecuteSqlTran(lt);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 导入配方
        /// </summary>
        public int ImportFormula(DataTable dt, ref string FormulaCode, ref string FormulaName)
        {
            // status counts the recipes imported, or takes a negative code at the first failure.
            // The codes are: -1 code already exists, -2 repeated material, -3 or -6 from
            // ImportFormulaMaterialCheck, -4 weight not numeric, -5 code rejected by
            // isRegularWords. Recipes executed before a failure stay written.
            int status = 0;
            int icheckStatus = -1;
            try
            {
                DB db = new DB();
                Veltevex veltevex = new Veltevex();
                List<string> lt = new List<string>();
                StringBuilder sb = new StringBuilder();
                // dt must have the FormulaNo, FormulaName and MaterialCode columns. Rows are also
                // read by position: [0] code, [1] name, [2] material, [3] weight.
                DataView dv1 = new DataView(dt);
                // ToTable(true, ...) yields the distinct (FormulaNo, FormulaName) pairs and is
                // evaluated once before the loop starts. A code listed under two names gives two
                // passes, and the second pass stops with -1 because the first has already been
                // written.
                foreach (DataRow dr in dv1.ToTable(true, "FormulaNo", "FormulaName").Rows)
                {
                    // lt is cleared for each recipe, so each recipe's statements go to
                    // ExecuteSqlTran in their own call.
                    lt.Clear();
                    Guid sGuid = Guid.NewGuid();
                    string sguid = sGuid.ToString("N");
                    // The ref parameters always hold the recipe being processed. After a failure
                    // they therefore name the recipe that stopped the import.
                    FormulaCode = dr[0].ToString();
                    FormulaName = dr[1].ToString();
                    if (!veltevex.isRegularWords(FormulaCode))
                    {
                        status = -5;
                        break;
                    }
                    sb.Clear();
                    // Existence is checked by code alone, unlike isFormulaExisting, because
                    // imported recipes carry no version.
                    sb.AppendLine("select COUNT(FormulaCode) from t_MFG_Formula where FormulaCode='" + EscapeSql(dr[0]) + "'");
                    if (int.Parse(db.ExecuteScalar(sb.ToString()).ToString()) > 0)
                    {
                        sb.Clear();
                        status = -1;
                        break;
                    }
                    // ImportAddFormula only queues statements into lt, apart from its immediate
                    // part lookup. Nothing for this recipe is written until ExecuteSqlTran below.
                    ImportAddFormula(lt, sguid, dr);
                    // RowFilter narrows dv1 to this recipe's rows for both inner loops. The outer
                    // loop is unaffected because its distinct table was built before the loop
                    // began.
                    dv1.RowFilter = "FormulaNo='" + dr[0].ToString() + "'";
                    List<string> lt2 = new List<string>();
                    bool IsEffective = true;
                    foreach (DataRowView dr2 in dv1)
                    {
                        // Find returns null when there is no match, so a non-empty result means
                        // this material already appeared in the recipe, giving status -2.
                        if (!string.IsNullOrEmpty(lt2.Find(o => o == dr2["MaterialCode"].ToString())))
                        {
                            status = -2;
                            IsEffective = false;
                            break;
                        }
                        lt2.Add(dr2["MaterialCode"].ToString());
                        // A negative result from the material check stops the import and is
                        // returned unchanged, either -3 or -6.
                        icheckStatus = ImportFormulaMaterialCheck(dr2);
                        if (icheckStatus < 0)
                        {
                            status = icheckStatus;
                            IsEffective = false;
                            break;
                        }
                        // The weight in column 3 must pass isFloat, because ImportAddFormulaEntry
                        // writes it into the SQL without quotes.
                        if (!veltevex.isFloat(dr2[3].ToString()))
                        {
                            status = -4;
                            IsEffective = false;
                            break;
                        }
                    }
                    // Any validation failure ends the whole import, not just this recipe.
                    // Statements already queued in lt for this recipe are never executed.
                    if (!IsEffective)
                    {
                        break;
                    }
                    sb.Clear();
                    // This second pass runs only after every row of the recipe has passed
                    // validation, so entries are queued only for fully valid recipes.
                    foreach (DataRowView dr2 in dv1)
                    {
                        ImportAddFormulaEntry(lt, sguid, dr2);

                    }
                    db.ExecuteSqlTran(lt);
                    // Each recipe that is written adds 1; for example, three valid recipes make
                    // the method return 3.
                    status++;
                }
                return status;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 导入配方添加
        /// </summary>
        public void ImportAddFormula(List<string> lt, string sguid, DataRow dr)
        {
            try
            {
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                sb.Clear();
                // Imported recipes have no version and no group. MachineCode is set to
                // Veltevex.MachineID.
                sb.AppendFormat("INSERT INTO t_MFG_Formula([GUID],ProductNo,FormulaCode,FormulaName,MachineCode) VALUES('{0}','{1}','{2}','{3}',{4})", EscapeSql(sguid), EscapeSql(dr[0]), EscapeSql(dr[0]), EscapeSql(dr[1]), Veltevex.MachineID);
                lt.Add(sb.ToString());
                sb.Clear();
                // This count runs immediately rather than being queued. When no part exists, one
                // is queued with the recipe code used as both PartNo and PartName.
                if (int.Parse(db.ExecuteScalar("select COUNT(id) from t_BAS_Parts where PartNo='" + EscapeSql(dr[0]) + "'").ToString()) <= 0)
                {
                    sb.AppendFormat("INSERT INTO t_BAS_Parts(PartNo,PartName,PartClass,Units) VALUES('{0}','{1}','2','kg')",
                        EscapeSql(dr[0]), EscapeSql(dr[0]));
                    lt.Add(sb.ToString());
                    sb.Clear();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 导入配方材料校验
        /// </summary>
        public int ImportFormulaMaterialCheck(DataRowView dr2)
        {
            try
            {
                int isuccess = 0;
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                // With OnLineManualScaleType 0, the material must sit in a bucket whose last two
                // BucketNo characters, read as a number, are at most MachineNum(). For example, a
                // bucket ending in 07 passes when MachineNum() is 8. Otherwise the material only
                // has to exist in t_BAS_Parts. The method returns 0 when the check passes, -3 or
                // -6 when it fails.
                if (Veltevex.OnLineManualScaleType == 0)
                {
                    sb.AppendLine("select COUNT(id) from t_BAS_Buckets where CAST(RIGHT(BucketNo,2) AS int)<=" + Veltevex.MachineNum()
                        + " and PartNo='" + EscapeSql(dr2["MaterialCode"]) + "'");
                    if (int.Parse(db.ExecuteScalar(sb.ToString()).ToString()) <= 0)
                    {
                        isuccess = -3;
                    }
                }
                else
                {
                    sb.AppendLine("select COUNT(id) from t_BAS_Parts where PartNo='" + EscapeSql(dr2["MaterialCode"]) + "'");
                    if (int.Parse(db.ExecuteScalar(sb.ToString()).ToString()) <= 0)
                    {
                        isuccess = -6;
                    }
                }

                return isuccess;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 导入配方添加配方明细和参数
        /// </summary>
        public void ImportAddFormulaEntry(List<string> lt, string sguid, DataRowView dr2)
        {
            try
            {
                DB db = new DB();
                StringBuilder sb = new StringBuilder();
                sb.Clear();
                sb.Append("INSERT INTO t_MFG_FormulaEntry(MFormulaGUID,FormulaType,MaterialNo,MaterialWeight,CreateTime) VALUES(");
                // FormulaType is fixed to 'formula_D'. The weight text from column 3 goes into the
                // SQL unquoted.
                sb.AppendFormat("'{0}','formula_D','{1}',{2},getdate())", EscapeSql(sguid), EscapeSql(dr2[2]), dr2[3].ToString());
                lt.Add(sb.ToString());
                sb.Clear();
                sb.AppendLine(" select count(1) from t_BAS_Buckets ");
                sb.AppendLine(string.Format(" where PartNo='{0}'", EscapeSql(dr2[2])));
                // This count runs immediately. A material with no bucket row counts as manual.
                bool isManual = Convert.ToInt32(db.ExecuteScalar(sb.ToString())) == 0;
                sb.Clear();
                // Manual materials on a manual-scale setup get a parameter row with zero speeds
                // and tolerance 0.001. All other materials copy their parameters from each bucket
                // holding them.
                if (Veltevex.OnLineManualScaleType > 0 & isManual)
                {
                    sb.Append("insert into t_MFG_FormulaParameter(FormulaCode,FormulaVersion,MachineID,MachineCode,MaterialNo,Speed2,Speed3,Tolerance,DropDiff,Inching) ");
                    // FormulaVersion is written as '' to match the version-less imported recipe,
                    // so the version join in GetFormulaEntryParam finds this row.
                    sb.AppendFormat(" values ('{0}','{1}',{2},{2},'{3}',0,0,0.001,0,0)",
                       EscapeSql(dr2[0]), "", Veltevex.MachineID, EscapeSql(dr2[2]));
                    lt.Add(sb.ToString());
                    sb.Clear();
                }
                else
                {
                    sb.Append("insert into t_MFG_FormulaParameter(FormulaCode,FormulaVersion,MachineID,MachineCode,MaterialNo,Speed2,Speed3,Tolerance,DropDiff,Inching) ");
                    // One parameter row is inserted per matching bucket. Speeds come from the
                    // machine parameter row whose ChannelNo equals the BucketNo, and are NULL when
                    // no such row exists.
                    sb.AppendFormat("select '{0}','',{1},{1},PartNo,Speed2,Speed3,Tolerance,DropDiff,Inching from t_BAS_Buckets t1"
                        , EscapeSql(dr2[0]), Veltevex.MachineID);
                    sb.AppendLine(string.Format(" left join t_BAS_MachineParameter t2 on t1.BucketNo=t2.ChannelNo where PartNo='{0}'", EscapeSql(dr2[2])));
                    lt.Add(sb.ToString());
                    sb.Clear();
                }
                // Adds this row's weight to the running total, with NULL counted as 0, and
                // rewrites FormulaName on every row. For example, weights 1.5 and 2 give a total
                // of 3.5.
                sb.AppendFormat("update t_MFG_Formula set MaterialTotalWeight=ISNULL(MaterialTotalWeight,0)+{0},FormulaName='{1}' where [GUID]='{2}'", dr2[3].ToString(), EscapeSql(dr2[1]), EscapeSql(sguid));
                lt.Add(sb.ToString());
                sb.Clear();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取储料仓储料信息
        /// </summary>
        public DataTable GetTankAndMaterials()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // In integrated mode, part names are read from t_BAS_Parts in LineInventory;
                // otherwise from the local table.
                string lineDbName = Veltevex.IntegratedDbMode ? @"LineInventory.dbo." : string.Empty;
                sb.AppendLine(" select BucketNo,t1.PartNo,t1.PartNo+'-'+t2.PartName PartName from t_BAS_Buckets t1 ");
                sb.AppendLine(string.Format(" left join {0}t_BAS_Parts t2 on t1.PartNo=t2.PartNo", lineDbName));
                // Lists only non-'MT' buckets that hold a part and whose two-digit suffix is no
                // more than MachineNum().
                sb.AppendFormat(" where CAST(RIGHT(BucketNo,2) AS INT)<={0} and t1.PartNo<>'' and t1.PartNo is not null and BucketGroup!='MT'", Veltevex.MachineNum());
                // With a scale type of 2 or more and MSBucket set, 'MT' buckets up to MSBucketNum
                // are appended with union all, using the same column list.
                if (Veltevex.OnLineManualScaleType >= 2 && Veltevex.MSBucket)
                {
                    sb.AppendLine(" union all");
                    sb.AppendLine(" select BucketNo,t1.PartNo,t1.PartNo+'-'+t2.PartName PartName from t_BAS_Buckets t1 ");
                    sb.AppendLine(string.Format(" left join {0}t_BAS_Parts t2 on t1.PartNo=t2.PartNo", lineDbName));
                    sb.AppendFormat(" where CAST(RIGHT(BucketNo,2) AS INT)<={0} and t1.PartNo<>'' and t1.PartNo is not null and BucketGroup='MT'", Veltevex.MSBucketNum);
                }
                return new DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取手动秤材料信息
        /// </summary>
        public DataTable GetManualMaterials()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // BucketNo is the constant 0 so the columns match GetTankAndMaterials. The rows
                // are PartClass 5 parts with no bucket: the left join combined with t2.BucketNo is
                // null keeps only parts without a bucket row. Both tables are read through a fixed
                // database name.
                sb.AppendLine(" select 0 BucketNo, t1.[PartNo],t1.[PartNo]+'-'+t1.[PartName] PartName  ");
                sb.AppendLine(" from [AWS_V5].[dbo].[t_BAS_Parts] t1 ");
                sb.AppendLine(" left join [AWS_V5].[dbo].[t_BAS_Buckets] t2 on t1.PartNo=t2.PartNo ");
                sb.AppendLine(" where t1.[PartClass]=5 and t1.[PartNo] is not null and t1.[PartNo]<>'' and t2.BucketNo is null");
                return new DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 是否存在当前材料
        /// </summary>
        public bool IsExistFormulaEntry(FormulaEntryParamModel fepm)
        {
            try
            {
                // Counts only entries with ValidFlag=1 for this recipe and material.
                return int.Parse(new DB().ExecuteScalar("select count(id) q from t_MFG_FormulaEntry " +
                "where MFormulaGUID='" + EscapeSql(fepm.MFormulaGUID) + "' and MaterialNo='" + EscapeSql(fepm.MaterialNo) + "' and ValidFlag=1").ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 是否超过配方添加材料的限定
        /// </summary>
        public bool IsOverFormulaEntryCount(FormulaEntryParamModel fepm)
        {
            try
            {
                // Returns true as soon as the recipe has one valid entry. The limit as coded is
                // therefore a single material per recipe.
                return int.Parse(new DB().ExecuteScalar("select count(id) q from t_MFG_FormulaEntry " +
                "where MFormulaGUID='" + EscapeSql(fepm.MFormulaGUID) + "' and ValidFlag=1").ToString()) >= 1;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 配方添加材料
        /// </summary>
        public void AddFormulaEntry(FormulaEntryParamModel fepm, bool IsManualMaterial = false)
        {
            try
            {
                List<string> lt = new List<string>();
                StringBuilder sb = new StringBuilder();
                // MaterialWeight is formatted unquoted and without the 1000 factor used when
                // reading.
                sb.AppendLine(string.Format("insert into t_MFG_FormulaEntry(MFormulaGUID,FormulaType,MaterialNo,MaterialWeight,CreateTime) values('{0}','formula_D','{1}',{2},getdate())",
                    EscapeSql(fepm.MFormulaGUID), EscapeSql(fepm.MaterialNo), fepm.MaterialWeight));
                lt.Add(sb.ToString());
                sb.Clear();
                // The total is kept in step by adding this weight, with NULL counted as 0.
                // DelFormulaEntry subtracts in the same way.
                sb.AppendFormat("update t_MFG_Formula set MaterialTotalWeight=ISNULL(MaterialTotalWeight,0)+{0} where [GUID]='{1}'", fepm.MaterialWeight, EscapeSql(fepm.MFormulaGUID));
                lt.Add(sb.ToString());
                sb.Clear();

                // A zero-parameter row with tolerance 0.005 is queued only for a manual material
                // when manual scale is on and MSBucket is off. The non-short-circuit & evaluates
                // both sides, which are plain values. In every other case, parameters are copied
                // from each bucket holding the material, and none are inserted when there is no
                // bucket.
                if ((Veltevex.OnLineManualScaleType > 0 && !Veltevex.MSBucket) & IsManualMaterial)
                {
                    sb.Append("insert into t_MFG_FormulaParameter(FormulaCode,FormulaVersion,MachineID,MachineCode,MaterialNo,Speed2,Speed3,Tolerance,DropDiff,Inching) ");
                    sb.AppendFormat(" values ('{0}','{1}',{2},{2},'{3}',0,0,0.005,0,0)",
                    EscapeSql(fepm.FormulaCode), EscapeSql(fepm.FormulaVersion), Veltevex.MachineID, EscapeSql(fepm.MaterialNo));
                    lt.Add(sb.ToString());
                    sb.Clear();
                }
                else
                {
                    sb.Append("insert into t_MFG_FormulaParameter(FormulaCode,FormulaVersion,MachineID,MachineCode,MaterialNo,Speed2,Speed3,Tolerance,DropDiff,Inching) ");
                    sb.AppendFormat("select '{0}','{1}',{2},{2},PartNo,Speed2,Speed3,Tolerance,DropDiff,Inching from t_BAS_Buckets t1"
                        , EscapeSql(fepm.FormulaCode), EscapeSql(fepm.FormulaVersion), Veltevex.MachineID);
                    // Bucket rows join machine parameters through ChannelNo. A bucket with no
                    // matching channel still gives a row, with NULL speeds.
                    sb.AppendLine(string.Format(" left join t_BAS_MachineParameter t2 on t1.BucketNo=t2.ChannelNo where PartNo='{0}'", EscapeSql(fepm.MaterialNo)));
                    lt.Add(sb.ToString());
                    sb.Clear();
                }

                DB db = new DB();
                db.ExecuteSqlTran(lt);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 配方删除材料
        /// </summary>
        public void DelFormulaEntry(FormulaEntryParamModel fepm)
        {
            try
            {
                List<string> lt = new List<string>();
                StringBuilder sb = new StringBuilder();
                // The entry and its parameter row are deleted by id, and a ParamID of -1 deletes
                // nothing. The total drops by fepm.MaterialWeight, so that value must equal the
                // weight that was originally added for the total to stay consistent.
                sb.AppendFormat("DELETE FROM t_MFG_FormulaEntry WHERE id={0}", fepm.EntryID);
                lt.Add(sb.ToString());
                sb.Clear();
                sb.AppendFormat("DELETE FROM t_MFG_FormulaParameter WHERE id={0}", fepm.ParamID);
                lt.Add(sb.ToString());
                sb.Clear();
                sb.AppendFormat("update t_MFG_Formula set MaterialTotalWeight=ISNULL(MaterialTotalWeight,0)-{0} where [GUID]='{1}'", fepm.MaterialWeight, EscapeSql(fepm.MFormulaGUID));
                lt.Add(sb.ToString());
                sb.Clear();
                DB db = new DB();
                db.ExecuteSqlTran(lt);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 人工参数保存
        /// </summary>
        public void SaveFormulaParameterForManualMode(FormulaEntryParamModel fe)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Updates only the parameter row with this ParamID. The entry weight and the
                // recipe total are left unchanged.
                sb.AppendFormat("update t_MFG_FormulaParameter set Speed2={0},Speed3={1},Inching={2},DropDiff={3},Tolerance={4},UpdateTime=getdate() where id={5}",
                     fe.Speed2, fe.Speed3, fe.Inching, fe.DropDiff, fe.Tolerance, fe.ParamID);
                new DB().ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取配方组
        /// </summary>
        public DataTable GetFormulaGroup(bool HasNull = false)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                // HasNull puts a blank row (id 0, empty texts) ahead of the real groups through
                // union all. The integrated-mode filter below applies only to the second select.
                if (HasNull)
                {
                    sb.Append(" SELECT 0 id,'' GroupNo,''CreateTime, ''UpdateTime  union all ");
                }
                // Style 20 renders the times as yyyy-mm-dd hh:mi:ss text, which matches the text
                // type of the blank row's '' values.
                sb.AppendLine(" SELECT [id],[GroupNo],Convert(nvarchar(30),[CreateTime],20) [CreateTime],Convert(nvarchar(30),UpdateTime,20) UpdateTime  ");
                sb.AppendLine(" FROM [t_SYS_FormulaGroup]");
                if (Veltevex.IntegratedDbMode)
                {
                    // In integrated mode, only groups whose Corp and MachineID match the current
                    // settings are returned.
                    sb.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", EscapeSql(Veltevex.BU_Code), Veltevex.MachineID));
                }
                return new DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 是否可以删除配方组
        /// </summary>
        public bool CanDeleteFormulaGroup(string GroupNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select COUNT(FormulaGroupNo) from t_MFG_Formula");
                sb.AppendLine(" where FormulaGroupNo='" + EscapeSql(GroupNo) + "'");
                // In integrated mode, only recipes of the current Corp and MachineID are counted.
                if (Veltevex.IntegratedDbMode)
                {
                    sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", EscapeSql(Veltevex.BU_Code), Veltevex.MachineID));
                }
                // True when no recipe refers to the group, so it can be deleted.
                return int.Parse(new DB().ExecuteScalar(sb.ToString()).ToString()) <= 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除配方组
        /// </summary>
        public void DeleteFormulaGroup(string GroupNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Usage is not checked here; CanDeleteFormulaGroup runs that count as a separate
                // call.
                sb.AppendFormat(" delete from t_SYS_FormulaGroup where [GroupNo]= '{0}'", EscapeSql(GroupNo));
                if (Veltevex.IntegratedDbMode)
                {
                    // Uses the same Corp and MachineID scope as GetFormulaGroup, so only the
                    // current machine's group row is removed.
                    sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", EscapeSql(Veltevex.BU_Code), Veltevex.MachineID));
                }
                new DB().ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断配方组是否存在
        /// </summary>
        public bool isFormulaGroupExisting(string GroupNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select COUNT(id) from t_SYS_FormulaGroup ");
                sb.AppendLine(string.Format(" where GroupNo='{0}'", EscapeSql(GroupNo)));
                if (Veltevex.IntegratedDbMode)
                {
                    sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", EscapeSql(Veltevex.BU_Code), Veltevex.MachineID));
                }
                return int.Parse(new DB().ExecuteScalar(sb.ToString()).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加配方组
        /// </summary>
        public void AddFormulaGroup(string GroupNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // In integrated mode the new row also stores Corp and MachineID, so the scoped
                // queries above can find it.
                if (!Veltevex.IntegratedDbMode)
                {
                    sb.AppendFormat("insert into t_SYS_FormulaGroup ([GroupNo]) values ('{0}') ", EscapeSql(GroupNo));
                }
                else
                {
                    sb.AppendFormat("insert into t_SYS_FormulaGroup ([GroupNo],[Corp],[MachineID]) values ('{0}','{1}',{2}) ",
                        EscapeSql(GroupNo), EscapeSql(Veltevex.BU_Code), Veltevex.MachineID);
                }

                new DB().ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Moves every recipe with this code, across all its versions, into fm.FormulaGroupNo. In
        /// integrated mode only rows of the current Corp and MachineID are changed.
        /// </summary>
        public void UpdataFormulaGroup(FormulaModel fm)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" update t_MFG_Formula ");
                sb.AppendLine(string.Format(" set FormulaGroupNo='{0}'", EscapeSql(fm.FormulaGroupNo)));
                sb.AppendLine(string.Format(" where FormulaCode='{0}'", EscapeSql(fm.FormulaCode)));
                if (Veltevex.IntegratedDbMode)
                {
                    sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", EscapeSql(Veltevex.BU_Code), Veltevex.MachineID));
                }
                new DB().ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the string form of the BucketNo that ExecuteScalar gives for the part, or an
        /// empty string when it returns null. Unlike the other methods, it has no try block.
        /// </summary>
        public string GetBucketNo(string partNo)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("select BucketNo from t_BAS_Buckets where PartNo = '{0}'", EscapeSql(partNo)));
            object obj = new DB().ExecuteScalar(sb.ToString());
            if (obj != null)
            {
                return obj.ToString();
            }

            return string.Empty;
        }
    }
}
