/*
 * Reads formulas and formula groups as DataTables, building each SELECT as text and running it
 * through a new DB helper on every call. Veltevex.IntegratedDbMode picks between two query shapes:
 * when it is set, the queries also return Corp and MachineID or filter on them, limited to
 * Veltevex.BU_Code and Veltevex.MachineID. GetFormula returns every valid formula, and GetFormula2
 * returns only reviewed ones with fewer columns; both can narrow the result to one formula group.
 * GetFormulaGroup lists the groups, optionally led by a blank row.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using WorkOrders.Common;
using FormSystem.dbHelper;

namespace WorkOrders.DAL.Forms
{
    /// <summary>
    /// 配方
    /// </summary>
    public class D_Formula
    {
        public DataTable GetFormula(string formulaGroupNo= "")
        {
            try
            {
                // The stored weight is scaled by this factor inside the query, so a stored
                // MaterialTotalWeight of 2.5 comes back as 2500.
                decimal tensileCoefficient = 1000;
                StringBuilder sb = new StringBuilder();

                if (!Veltevex.IntegratedDbMode)
                {
                    sb.AppendLine(" select id,[GUID],FormulaCode,FormulaName,FormulaVersion");
                    sb.AppendLine(string.Format(" ,MaterialTotalWeight*{0} MaterialTotalWeight", tensileCoefficient));
                    sb.AppendLine(" ,MachineCode,CreateTime,UpdateTime,ReviewState,ReviewTime,FormulaGroupNo ");
                    sb.AppendLine(" from t_MFG_Formula");
                    // ValidFlag=1 is the base condition, so each optional filter after it can
                    // simply begin with and.
                    sb.AppendLine(" where ValidFlag=1");
                    // A null, empty or blank group number leaves the group filter out, and valid
                    // formulas of every group are returned.
                    if (!string.IsNullOrWhiteSpace(formulaGroupNo))
                        sb.AppendLine(string.Format(" and FormulaGroupNo = '{0}' ", formulaGroupNo.Replace("'", "''")));
                }
                else
                {
                    sb.AppendLine(" select id,Corp,MachineID,[GUID],FormulaCode,FormulaName,FormulaVersion");
                    sb.AppendLine(string.Format(" ,MaterialTotalWeight*{0} MaterialTotalWeight", tensileCoefficient));
                    sb.AppendLine(" ,MachineCode,CreateTime,UpdateTime,ReviewState,ReviewTime,FormulaGroupNo ");
                    sb.AppendLine(" from t_MFG_Formula");
                    sb.AppendLine(" where ValidFlag=1");
                    if (!string.IsNullOrWhiteSpace(formulaGroupNo))
                        sb.AppendLine(string.Format(" and FormulaGroupNo = '{0}' ", formulaGroupNo.Replace("'", "''")));
                    // This filter is added only in this branch, so the standalone branch does not
                    // filter by Corp or MachineID.
                    sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                }

                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetFormula2(string formulaGroupNo= "")
        {
            try
            {
                decimal tensileCoefficient = 1000;
                StringBuilder sb = new StringBuilder();

                if (!Veltevex.IntegratedDbMode)
                {
                    sb.AppendLine(" select [GUID],FormulaCode,FormulaName,FormulaVersion");
                    sb.AppendLine(string.Format(" ,MaterialTotalWeight*{0} MaterialTotalWeight", tensileCoefficient));
                    sb.AppendLine(" ,MachineCode,CreateTime,UpdateTime,FormulaGroupNo");
                    sb.AppendLine(" from t_MFG_Formula ");
                    // Unlike GetFormula, only rows with ReviewState=1 are returned, and id,
                    // ReviewState and ReviewTime are not selected.
                    sb.AppendLine(" where ValidFlag=1 and ReviewState=1 ");
                    if (!string.IsNullOrWhiteSpace(formulaGroupNo))
                        sb.AppendLine(string.Format(" and FormulaGroupNo = '{0}' ", formulaGroupNo.Replace("'", "''")));
                }
                else
                {
                    sb.AppendLine(" select Corp,MachineID,[GUID],FormulaCode,FormulaName,FormulaVersion");
                    sb.AppendLine(string.Format(" ,MaterialTotalWeight*{0} MaterialTotalWeight", tensileCoefficient));
                    sb.AppendLine(" ,MachineCode,CreateTime,UpdateTime,FormulaGroupNo");
                    sb.AppendLine(" from t_MFG_Formula ");
                    sb.AppendLine(" where ValidFlag=1 and ReviewState=1 ");
                    if (!string.IsNullOrWhiteSpace(formulaGroupNo))
                        sb.AppendLine(string.Format(" and FormulaGroupNo = '{0}' ", formulaGroupNo.Replace("'", "''")));
                    sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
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
        /// 获取配方组
        /// </summary>
        /// <returns></returns>
        public DataTable GetFormulaGroup(bool HasNull = false)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // The blank row with id 0 is joined by union all ahead of the real rows. Its
                // columns are 0 or empty text to line up with the converted columns below. It sits
                // before the where clause, so the Corp and MachineID filter never removes it.
                if (HasNull)
                    sb.Append(" SELECT 0 id,'' GroupNo,''CreateTime, ''UpdateTime  union all ");
                // Style 20 turns both times into yyyy-mm-dd hh:mi:ss text.
                sb.AppendLine(" SELECT [id],[GroupNo],Convert(nvarchar(30),[CreateTime],20) [CreateTime],Convert(nvarchar(30),UpdateTime,20) UpdateTime  ");
                sb.AppendLine(" FROM [t_SYS_FormulaGroup]");
                if (Veltevex.IntegratedDbMode)
                    sb.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

    }
}
