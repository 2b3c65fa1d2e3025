/*
 * Passes formula, formula-entry, formula-group and bucket-number requests from the forms to the
 * D_Formula data layer and returns the results unchanged. Each method except GetBucketNo builds a
 * fresh D_Formula, makes one call with its arguments as given, and uses a bare rethrow so any
 * exception reaches the caller untouched. GetBucketNo instead logs the failure through
 * RedisService.Log and returns an empty string. No state is kept between calls, so a check such as
 * isFormulaExisting or CanBeDeleteFormula and the add or delete it belongs with are separate
 * calls, and the caller decides their order.
 */
using FormSystem.DAL;
using FormSystem.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace FormSystem.BLL
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of calls without carrying anything from
    /// one call to the next.
    /// </summary>
    public class B_Formula
    {
        #region Formula 配方主表操作
        /// <summary>
        /// 读取配方单
        /// </summary>
        /// <param name="GroupNo">配方种类</param>
        /// <returns></returns>
        public DataTable GetFormula(string formulaGroupNo = "")
        {
            try
            {
                // The group number is forwarded as given; when the caller omits it, the data layer
                // receives the default empty string.
                return new D_Formula().GetFormula(formulaGroupNo);
            }
            catch
            {
                // A bare throw passes the data layer's exception up with its original stack trace;
                // the other catch blocks in this class except GetBucketNo's work the same way.
                throw;
            }
        }

        /// <summary>
        /// 保存当页
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dgv"></param>
        public void SaveFormulaName(DataTable dt, DataGridView dgv)
        {
            try
            {
                // The DataGridView is passed down alongside the table, so this save depends on the
                // WinForms control as well as on the rows in dt.
                new D_Formula().SaveFormulaName(dt, dgv);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same pass-through as GetFormula but reads through D_Formula.GetFormula2, again
        /// forwarding the empty-string default when no group is given.
        /// </summary>
        public DataTable GetFormula2(string formulaGroupNo = "")
        {
            try
            {
                return new D_Formula().GetFormula2(formulaGroupNo);
            }
            catch
            {
                throw;
            }
        }

        public void VerifyFormula(FormulaModel fm)
        {
            try
            {
                // Returns nothing, so whatever the data layer rejects for fm can reach the caller
                // only as an exception.
                new D_Formula().VerifyFormula(fm);
            }
            catch { throw; }
        }

        /// <summary>
        /// 判断配方编码是否存在
        /// </summary>
        /// <param name="GroupNo"></param>
        /// <returns></returns>
        public bool isFormulaExisting(FormulaModel fm)
        {
            try
            {
                // Only answers the question; AddFormula does not call this, so any duplicate check
                // has to be a separate call made before the add.
                return new D_Formula().isFormulaExisting(fm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 新增配方
        /// </summary>
        /// <param name="GroupModel"></param>
        public void AddFormula(FormulaModel fm)
        {
            try
            {
                new D_Formula().AddFormula(fm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 配方能否删除
        /// </summary>
        /// <param name="groupNO"></param>
        /// <returns></returns>
        public bool CanBeDeleteFormula(FormulaModel fm)
        {
            try
            {
                // DeleteFormula does not consult this answer, so the check and the delete are two
                // independent calls.
                return new D_Formula().CanBeDeleteFormula(fm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除配方
        /// </summary>
        /// <param name="groupNO"></param>
        public void DeleteFormula(FormulaModel fm)
        {
            try
            {
                new D_Formula().DeleteFormula(fm);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Entry子工程表（配方设置）
        /// <summary>
        /// 获取工程机名称、顺序
        /// </summary>
        /// <returns></returns>
        public DataTable GetMachineInfo()
        {
            try
            {
                return new D_Formula().GetMachineInfo();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 读取配方设置信息
        /// </summary>
        /// <param name="FormulaGuid"></param>
        /// <param name="FormulaEntryID"></param>
        /// <returns></returns>
        public DataTable GetFormulaEntryParam(FormulaEntryParamModel fepm)
        {
            try
            {
                return new D_Formula().GetFormulaEntryParam(fepm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 批量保存配方参数设置
        /// </summary>
        /// <param name="ltUpd"></param>
        public void SaveFormulaEntryParam(List<FormulaEntryParamModel> ltUpd, FormulaModel fm)
        {
            try
            {
                // The whole update list and its owning formula go to the data layer in one call,
                // so what happens to the rest of a batch when one item fails is decided there.
                new D_Formula().SaveFormulaEntryParam(ltUpd, fm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 配方复制
        /// </summary>
        /// <param name="fep"></param>
        public void CopyFormula(FormulaModel fm)
        {
            try
            {
                // Only fm is passed, so everything the copy needs must already be set on that
                // model.
                new D_Formula().CopyFormula(fm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 读取称量机料仓信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetTankAndMaterials()
        {
            try
            {
                // Unlike the method of the same name in B_MaterialBarcode, which logs and returns
                // an empty table, this one lets a failure reach the caller.
                return new D_Formula().GetTankAndMaterials();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 读取手动物料信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetManualMaterials()
        {
            try
            {
                return new D_Formula().GetManualMaterials();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断子工程是否存在
        /// </summary>
        /// <param name="fepm"></param>
        /// <returns></returns>
        public bool IsExistFormulaEntry(FormulaEntryParamModel fepm)
        {
            try
            {
                // AddFormulaEntry does not call this, so an existence check must be its own call
                // before the add.
                return new D_Formula().IsExistFormulaEntry(fepm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 配方工程数不能超过4个
        /// </summary>
        /// <param name="fepm"></param>
        /// <returns></returns>
        public bool IsOverFormulaEntryCount(FormulaEntryParamModel fepm)
        {
            try
            {
                // The entry-count rule is evaluated entirely in the data layer; AddFormulaEntry
                // does not call this check.
                return new D_Formula().IsOverFormulaEntryCount(fepm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 新增子工程
        /// </summary>
        /// <param name="entityFormulaEntryParam"></param>
        public void AddFormulaEntry(FormulaEntryParamModel fepm,bool IsManualMaterial = false)
        {
            try
            {
                // IsManualMaterial defaults to false and is forwarded, so an entry for a manual
                // material must be added with true passed explicitly.
                new D_Formula().AddFormulaEntry(fepm, IsManualMaterial);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除子工程参数信息
        /// </summary>
        /// <param name="entityFormulaEntryParam"></param>
        public void DelFormulaEntry(FormulaEntryParamModel fepm)
        {
            try
            {
                new D_Formula().DelFormulaEntry(fepm);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 导入配方
        /// </summary>
        /// <param name="dtFormula"></param>
        /// <param name="dtFormulaEntryParam"></param>
        /// <param name="FormulaCode"></param>
        /// <param name="FormulaName"></param>
        /// <returns></returns>
        public int ImportFormula(DataTable dt, ref string FormulaCode, ref string FormulaName)
        {
            try
            {
                // FormulaCode and FormulaName are ref, so values the data layer assigns during the
                // import reach the caller's variables; the int result is returned unchanged.
                return new D_Formula().ImportFormula(dt, ref FormulaCode, ref FormulaName);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region 手动称量配方编辑 FrmManualFormula
        /// <summary>
        /// 保存配方
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public void SaveFormulaParameterForManualMode(FormulaEntryParamModel fe)
        {
            try
            {
                new D_Formula().SaveFormulaParameterForManualMode(fe);
            }
            catch { throw; }
        }
        #endregion

        #region FormulaGroup方名称表操作

        /// <summary>
        /// 读取配方种类
        /// </summary>
        /// <param name="HasNull">是否新增 ALL 选项</param>
        /// <returns></returns>
        public DataTable GetFormulaGroup(bool HasNull = false)
        {
            try
            {
                // The flag defaults to false and is only forwarded; any extra row it asks for is
                // added by the data layer.
                return new D_Formula().GetFormulaGroup(HasNull);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 种类能否删除
        /// </summary>
        /// <param name="groupNO"></param>
        /// <returns></returns>
        public bool CanDeleteFormulaGroup(string GroupNo)
        {
            try
            {
                return new D_Formula().CanDeleteFormulaGroup(GroupNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除配方种类
        /// </summary>
        /// <param name="groupNO"></param>
        public void DeleteFormulaGroup(string GroupNo)
        {
            try
            {
                // Deletes by GroupNo without calling CanDeleteFormulaGroup first.
                new D_Formula().DeleteFormulaGroup(GroupNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断配方种类编码是否存在
        /// </summary>
        /// <param name="GroupNo"></param>
        /// <returns></returns>
        public bool isFormulaGroupExisting(string GroupNo)
        {
            try
            {
                return new D_Formula().isFormulaGroupExisting(GroupNo);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 新增配方种类
        /// </summary>
        /// <param name="GroupNo"></param>
        public void AddFormulaGroup(string GroupNo)
        {
            try
            {
                // Adds by group number alone; isFormulaGroupExisting is not run here.
                new D_Formula().AddFormulaGroup(GroupNo);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存名称
        /// </summary>
        /// <param name="fm"></param>
        public void UpdataFormulaGroup(FormulaModel fm)
        {
            try
            {
                // Takes a FormulaModel rather than a group-number string, unlike the other group
                // methods in this region.
                new D_Formula().UpdataFormulaGroup(fm);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Get Bucket NO
        /// <summary>
        /// 读取桶号
        /// </summary>
        /// <param name="partNo"></param>
        /// <returns></returns>
        public string GetBucketNo(string partNo)
        {
            try
            {
                return new D_Formula().GetBucketNo(partNo);
            }
            catch(Exception ex)
            {
                // The error is logged under ADMIN_OPERATION and replaced by string.Empty, so from
                // the return value alone a caller cannot tell a failed read from an empty result.
                RedisService.Log.GetIns().WriteErrorLog(ex, RedisService.Log.LogType.ADMIN_OPERATION);
                return string.Empty;
            }
        }
        #endregion
    }
}
