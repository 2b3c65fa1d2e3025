/*
 * Passes batch report requests to one D_BatchReport instance. Each method hands its arguments to
 * the data-layer method of the same name and returns that result unchanged. The try/catch in each
 * method rethrows with throw;, so any database or export error reaches the calling form with its
 * original stack trace. The report queries take a ReportsModel, the formula list takes none, and
 * GetRdlcParameters fills three strings through ref parameters.
 */
using FormSystem.DAL;
using FormSystem.Model;
using System.Data;

namespace FormSystem.BLL
{
    /// <summary>
    /// 批次报表
    /// </summary>
    public class B_BatchReport
    {
        /// <summary>
        /// 批次报表：获取数据
        /// </summary>
        D_BatchReport db = new D_BatchReport();

        /// <summary>
        /// 批次报表：获取配方
        /// </summary>
        /// <returns></returns>
        public DataTable GetFormula()
        {
            try
            {
                // db is created with the B_BatchReport object and shared by every method, so all
                // calls on one instance go through the same data-layer object.
                return db.GetFormula();
            }
            catch { throw; }
        }

        /// <summary>
        /// 批次报表：获取工单
        /// </summary>
        /// <param name="rm">报表模型</param>
        /// <returns></returns>
        public DataTable GetWorkOrder(ReportsModel rm)
        {
            try
            {
                // The ReportsModel is passed on as is. This layer adds no checks of its own, so
                // every filter rule lives in D_BatchReport.
                return db.GetWorkOrder(rm);
            }
            catch { throw; }
        }

        /// <summary>
        /// 批次报表：获取加工批次
        /// </summary>
        /// <param name="rm">报表模型</param>
        /// <returns></returns>
        public DataTable GetCompletedBatch(ReportsModel rm)
        {
            try
            {
                // Completed batches, weighing records, alarms, trace data and work-order formulas
                // all follow this pattern: one model in, one DataTable out.
                return db.GetCompletedBatch(rm);
            }
            catch { throw; }
        }

        /// <summary>
        /// 批次报表：称量记录
        /// </summary>
        /// <param name="rm">报表模型</param>
        /// <returns></returns>
        public DataTable GetWeighingRecord(ReportsModel rm)
        {
            try
            {
                return db.GetWeighingRecord(rm);
            }
            catch { throw; }
        }

        /// <summary>
        /// 批次报表：报警信息
        /// </summary>
        /// <param name="rm">报表模型</param>
        /// <returns></returns>
        public DataTable GetAlarmMsg(ReportsModel rm)
        {
            try
            {
                return db.GetAlarmMsg(rm);
            }
            catch { throw; }
        }

        /// <summary>
        /// 批次报表：追溯资料
        /// </summary>
        /// <param name="rm">报表模型</param>
        /// <returns></returns>
        public DataTable GetTraceData(ReportsModel rm)
        {
            try
            {
                return db.GetTraceData(rm);
            }
            catch { throw; }
        }

        /// <summary>
        /// 批次报表：工单配方
        /// </summary>
        /// <param name="rm">报表模型</param>
        /// <returns></returns>
        public DataTable GetWorkOrderFormula(ReportsModel rm)
        {
            try
            {
                return db.GetWorkOrderFormula(rm);
            }
            catch { throw; }
        }

        /// <summary>
        /// 批次报表：EXCEL导出
        /// </summary>
        /// <param name="pSaveToFilePath">保存路径</param>
        /// <param name="pSourceDt">数据</param>
        /// <returns></returns>
        public bool Export(string pSaveToFilePath, DataTable pSourceDt)
        {
            try
            {
                // The bool comes straight from D_BatchReport.Export, and its meaning is set there.
                return db.Export(pSaveToFilePath, pSourceDt);
            }
            catch { throw; }
        }

        /// <summary>
        /// 批次报表：RDLC单次报表设定参数
        /// </summary>
        /// <param name="WorkOrderNo">工单号</param>
        /// <param name="FormulaCode">配方号</param>
        /// <param name="WOBeginTime">开工时间</param>
        /// <param name="WOFinishTime">完工时间</param>
        /// <param name="FormulaCreateTime">创建时间</param>
        public void GetRdlcParameters(string WorkOrderNo, string FormulaCode, ref string WOBeginTime, ref string WOFinishTime, ref string FormulaCreateTime)
        {
            try
            {
                // The three times are ref parameters, so the caller's variables hold whatever the
                // data layer assigned. This is true even if it throws after assigning some of
                // them, and their starting values are passed in as well.
                db.GetRdlcParameters(WorkOrderNo, FormulaCode, ref WOBeginTime, ref WOFinishTime, ref FormulaCreateTime);
            }
            catch { throw; }
        }
    }
}
