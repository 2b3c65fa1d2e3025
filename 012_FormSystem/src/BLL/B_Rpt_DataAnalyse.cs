/*
 * Forwards the daily output, hourly output and material usage report queries to a single
 * D_Rpt_DataAnalyse held in a field, passing the time strings and flags unchanged and rethrowing
 * any failure.
 */
using FormSystem.DAL;
using System.Data;

namespace FormSystem.BLL
{
    /// <summary>
    /// Rpt_DataAnalyse_BLL
    /// 生产数据分析表
    /// </summary>
    public class B_Rpt_DataAnalyse
    {
        /// <summary>
        /// Used by all three report methods of the same instance.
        /// </summary>
        private D_Rpt_DataAnalyse drd = new D_Rpt_DataAnalyse();
        
        /// <summary>
        /// 每日产量统计表
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="FinishTime"></param>
        /// <returns></returns>
        public DataTable GetDayCrop(string StartTime, string FinishTime, bool IsAddVoidValueData = false)
        {
            try
            {
                // StartTime and FinishTime are strings, so their format is whatever the data layer
                // parses; IsAddVoidValueData defaults to false.
                return drd.GetDayCrop(StartTime, FinishTime, IsAddVoidValueData);
            }
            catch { throw; }
        }

        /// <summary>
        /// 小时产量统计表
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="FinishTime"></param>
        /// <returns></returns>
        public DataTable GetHourCrop(string StartTime, string FinishTime, bool IsAddVoidValueData = false)
        {
            try
            {
                return drd.GetHourCrop(StartTime, FinishTime, IsAddVoidValueData);
            }
            catch { throw; }
        }

        /// <summary>
        /// 物料使用情况分析
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="FinishTime"></param>
        /// <param name="SortByPercent">按百分比(理论配方)排序</param>
        /// <returns></returns>
        public DataTable GetMaterialUseAnalyse(string StartTime, string FinishTime, bool SortByPercent = true)
        {
            try
            {
                // SortByPercent defaults to true, so callers get sorting by percentage unless they
                // pass false.
                return drd.GetMaterialUseAnalyse(StartTime, FinishTime, SortByPercent);
            }
            catch { throw; }
        }
    }
}
