/*
 * Forwards database clearing and bucket parameter reads and saves to a new D_SystemConfig for each
 * call. ClearDatabase and SaveBucketParamSetting rethrow failures, while GetBucketParamSetting
 * logs them and returns null, so its callers must check for null before using the table.
 */
using FormSystem.DAL;
using FormSystem.Model;
using System;
using System.Collections.Generic;
using System.Data;

namespace FormSystem.BLL
{
    public class B_SystemConfig
    {
        #region 清空数据库

        /// <summary>
        /// 清空数据库
        /// </summary>
        /// <param name="ltTables"></param>
        public void ClearDatabase(List<string> ltTables)
        {
            try
            {
                // Clears whichever tables ltTables names; the list is not checked here, so an
                // empty list reaches the data layer as it is.
                new D_SystemConfig().ClearDatabase(ltTables);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region 料仓配置参数

        /// <summary>
        /// 读取料仓配置参数
        /// </summary>
        /// <returns></returns>
        public DataTable GetBucketParamSetting()
        {
            try
            {
                return new D_SystemConfig().GetBucketParamSetting();
            }
            catch (Exception ex)
            {
                RedisService.Log.GetIns().WriteErrorLog(ex, RedisService.Log.LogType.ADMIN_OPERATION);
                return null;
            }
        }

        /// <summary>
        /// 批量保存料仓配置设置
        /// </summary>
        /// <param name="ltMpm"></param>
        public void SaveBucketParamSetting(List<MachineParametersModel> ltMpm)
        {
            try
            {
                new D_SystemConfig().SaveBucketParamSetting(ltMpm);
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
