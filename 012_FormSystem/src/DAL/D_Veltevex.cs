/*
 * Runs the stored procedure p_ExecuteUploadTasks for one task code, one call at a time, and writes
 * start, running and end entries to the PLC数据交互 log.
 */
using RedisService;
using FormSystem.dbHelper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace FormSystem.DAL
{
    public class D_Veltevex
    {
        static object lockf = new object();
        /// <summary>
        /// 执行上传相关操作任务
        /// </summary>
        /// <param name="TaskCode"></param>
        public static void ExecuteUploadTasks(string TaskCode)
        {
            try
            {
                System.Collections.ArrayList CallingDetails = new System.Collections.ArrayList();
                CallingDetails.Clear();
                CallingDetails.Add("数据上传队列(p_ExecuteUploadTasks)执行开始……");
                Log.GetIns().WriteReadmeLog(CallingDetails, Log.LogType.PLC数据交互);

                // The static lockf is shared by every caller in the process, so only one procedure
                // call runs at a time; the start entry is written before waiting, so it can appear
                // while another call holds the lock.
                lock (lockf)
                {
                    CallingDetails.Clear();
                    CallingDetails.Add("数据上传队列(p_ExecuteUploadTasks)执行中……");
                    Log.GetIns().WriteReadmeLog(CallingDetails, Log.LogType.PLC数据交互);
                    DB db = new DB();
                    db.ExecuteNonQuery(string.Format("EXEC p_ExecuteUploadTasks '{0}'", TaskCode == null ? null : TaskCode.Replace("'", "''")));
                }

                CallingDetails.Clear();
                CallingDetails.Add("数据上传队列(p_ExecuteUploadTasks)执行结束……");
                Log.GetIns().WriteReadmeLog(CallingDetails, Log.LogType.PLC数据交互);

            }
            catch (Exception ex)
            {
                // On failure the end entry is skipped; the error is logged and rethrown.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.PLC数据交互);
                throw ex;
            }
        }
    }
}
