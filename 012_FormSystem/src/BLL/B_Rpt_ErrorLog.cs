/*
 * Reads alarm groups for the alarm statistics report from a new D_Rpt_ErrorLog on each call,
 * rethrowing any failure.
 */
using FormSystem.DAL;
using System.Data;
namespace FormSystem.BLL
{
    /// <summary>
    /// Rpt_ErrorLog_BLL
    /// 报警统计
    /// </summary>
    public class B_Rpt_ErrorLog
    {

        /// <summary>
        /// 读取报警组
        /// </summary>
        /// <returns></returns>
        public DataTable GetAlarmGroup()
        {
            try
            {
                return new D_Rpt_ErrorLog().GetAlarmGroup();
            }
            catch { throw; }
        }

    }
}
