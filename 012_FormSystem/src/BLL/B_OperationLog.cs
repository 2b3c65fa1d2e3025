/*
 * Writes and reads operation log records through D_OperationLog, creating a fresh data-layer
 * object for each call. The two write methods log any failure to RedisService.Log and return
 * normally, so a failed log write does not interrupt the action being recorded. The two read
 * methods rethrow, so the log viewer sees the error. OperationLogModel comes in through the
 * FrmTemp namespace.
 */
using FormSystem.DAL;
using FrmTemp;
using System;
using System.Collections.Generic;
using System.Data;

namespace FormSystem.BLL
{
    /// <summary>
    /// OperationLog
    /// 操作日志表
    /// </summary>
    public class B_OperationLog
    {
        #region 操作日志参数

        /// <summary>
        /// 添加操作日志列表
        /// </summary>
        /// <param name="listopear"></param>
        public void AddOperationLogs(List<OperationLogModel> listopear, OperationLogModel operationLog)
        {
            try
            {
                // The list and the single model go to the data layer together in one call; how
                // they are combined is decided there.
                new D_OperationLog().AddOperationLogs(listopear, operationLog);
            }
            catch (Exception ex)
            {
                // Swallowed after logging: the caller gets no signal that the records were not
                // written.
                RedisService.Log.GetIns().WriteErrorLog(ex, RedisService.Log.LogType.ADMIN_OPERATION);
            }
        }
        /// <summary>
        /// 添加操作日志
        /// </summary>
        /// <param name="olg"></param>
        public void AddOperationLog(OperationLogModel olg)
        {
            try
            {
                new D_OperationLog().AddOperationLog(olg);
            }
            catch (Exception ex)
            {
                // As in AddOperationLogs, the failure is logged and not rethrown.
                RedisService.Log.GetIns().WriteErrorLog(ex, RedisService.Log.LogType.ADMIN_OPERATION);
            }
        }


        /// <summary>
        /// 读取界面信息
        /// </summary>
        /// <returns></returns>
        public DataTable getOperationForm()
        {
            try
            {
                return new D_OperationLog().getOperationForm();
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 读取操作日志
        /// </summary>
        /// <param name="Operator"></param>
        /// <param name="From"></param>
        /// <param name="To"></param>
        /// <param name="OperatingForm"></param>
        /// <param name="OperatingType"></param>
        /// <returns></returns>
        public DataTable GetOperationLog(string Operator, DateTime From, DateTime To, string OperatingForm, string OperatingType)
        {
            try
            {
                // All five filters are forwarded unchanged; the date range arrives as DateTime,
                // while the form and type filters are strings.
                return new D_OperationLog().GetOperationLog(Operator, From, To, OperatingForm,OperatingType);
            }
            catch(Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
