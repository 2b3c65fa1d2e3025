/*
 * Serves the weighing report screens by forwarding each query to a new D_Rpt_WeighingRecord and
 * returning its DataTable or DataSet untouched. Every method lets failures reach the caller: most
 * through a bare rethrow, and GetWeighingBarcode by throwing the caught exception variable. Time
 * ranges arrive as strings in GetWeighingRecord, as nullable DateTime in GetPrintBarcode and as
 * DateTime elsewhere, and each is passed through in that form. No state is held between calls.
 */
using FormSystem.DAL;
using System;
using System.Data;

namespace FormSystem.BLL
{
    public class B_Rpt_WeighingRecord
    {
        #region 成品分析
        /// <summary>
        /// 读取成品分析
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="FromTime"></param>
        /// <param name="ToTime"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DataTable GetWeighingRecord(string WorkOrderNo, string FromTime, string ToTime, ref DataTable dt)
        {
            try
            {
                // dt is passed by reference, so the data layer can fill or replace the caller's
                // table as a second result alongside the returned one.
                return new D_Rpt_WeighingRecord().GetWeighingRecord(WorkOrderNo, FromTime, ToTime, ref dt);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region 称量历史记录
        /// <summary>
        /// 读取称量记录
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="FromTime"></param>
        /// <param name="ToTime"></param>
        /// <param name="FormulaCode"></param>
        /// <param name="FormulaName"></param>
        /// <returns></returns>
        public DataSet GetWeighingRecord2(string WorkOrderNo, DateTime FromTime, DateTime ToTime, string FormulaCode, string FormulaName)
        {
            try
            {
                // Returns a DataSet rather than a table, so the data layer can hand back several
                // tables in one result.
                return new D_Rpt_WeighingRecord().GetWeighingRecord2(WorkOrderNo, FromTime, ToTime, FormulaCode, FormulaName);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 手动称量记录
        /// </summary>
        /// <param name="FromTime"></param>
        /// <param name="ToTime"></param>
        /// <returns></returns>
        public DataTable GetManualWeighingRecord(DateTime FromTime, DateTime ToTime)
        {
            try
            {
                // Manual weighing records are filtered only by the time range.
                return new D_Rpt_WeighingRecord().GetManualWeighingRecord(FromTime, ToTime);
            }
            catch { throw; }
        }
        /// <summary>
        /// 获取批次条码
        /// </summary>
        /// <param name="batchBarcode"></param>
        /// <returns></returns>
        public DataSet GetWeighingBarcode(string batchBarcode)
        {
            try
            {
                return new D_Rpt_WeighingRecord().GetWeighingBarcode(batchBarcode);
            }
            catch (Exception ex)
            {
                // The caught exception is thrown again, reaching the caller as the bare rethrows
                // elsewhere in this class do.
                throw ex;
            }
        }

        #endregion

        #region 工牌成本分析 + 产品成本分析

        /// <summary>
        /// 读取工牌成本分析
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <returns></returns>
        public DataTable GetWordOrderCost(string WorkOrderNo)
        {
            try
            {
                // Cost is read for a single work order number; no time range applies.
                return new D_Rpt_WeighingRecord().GetWordOrderCost(WorkOrderNo);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region 入库记录
        /// <summary>
        ///  读取入库记录
        /// </summary>
        /// <param name="MaterialNo"></param>
        /// <param name="FromTime"></param>
        /// <param name="ToTime"></param>
        /// <returns></returns>
        public DataTable GetStockInRecord(string MaterialNo, DateTime FromTime, DateTime ToTime)
        {
            try
            {
                // MaterialNo is forwarded as given, including an empty or null value; what that
                // selects is up to the data layer.
                return new D_Rpt_WeighingRecord().GetStockInRecord(MaterialNo, FromTime, ToTime);
            }
            catch { throw; }
        }

        #endregion

        #region 微物料记录
        /// <summary>
        /// 微料记录
        /// </summary>
        /// <param name="FromTime"></param>
        /// <param name="ToTime"></param>
        /// <param name="iType"></param>
        /// <param name="MaterialNo"></param>
        /// <returns></returns>
        public DataTable GetMicroMaterialRecord(DateTime FromTime, DateTime ToTime, int iType, string MaterialNo)
        {
            try
            {
                // iType is forwarded unchanged; the values it may take are defined by the data
                // layer.
                return new D_Rpt_WeighingRecord().GetMicroMaterialRecord(FromTime, ToTime, iType, MaterialNo);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region  称量校验
        /// <summary>
        /// 读取称量校验记录
        /// </summary>
        /// <param name="FromTime"></param>
        /// <param name="ToTime"></param>
        /// <returns></returns>
        public DataTable GetScaleCheckRecord(DateTime FromTime, DateTime ToTime)
        {
            try
            {
                // Scale check records are selected by the time range alone.
                return new D_Rpt_WeighingRecord().GetScaleCheckRecord(FromTime, ToTime);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region 自动校准记录

        /// <summary>
        /// 读取自动校准记录
        /// </summary>
        /// <param name="FromTime"></param>
        /// <param name="ToTime"></param>
        /// <returns></returns>
        public DataTable GetAutoCheckScaleRecord(DateTime FromTime, DateTime ToTime)
        {
            try
            {
                // Auto calibration records are also selected by time range alone.
                return new D_Rpt_WeighingRecord().GetAutoCheckScaleRecord(FromTime, ToTime);
            }
            catch { throw; }
        }
        #endregion

        #region 补打条码

        /// <summary>
        /// 根据工单、称量时间、以及配方编码名称获取称量数据
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="FromTime"></param>
        /// <param name="ToTime"></param>
        /// <param name="FormulaCode"></param>
        /// <param name="FormulaName"></param>
        /// <returns></returns>
        public DataTable GetPrintBarcode(string WorkOrderNo, DateTime? FromTime, DateTime? ToTime, string FormulaCode, string FormulaName)
        {
            try
            {
                // FromTime and ToTime are nullable, so either bound may still be null when it
                // reaches the data layer.
                return new D_Rpt_WeighingRecord().GetPrintBarcode(WorkOrderNo, FromTime, ToTime, FormulaCode, FormulaName);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region 产量统计报表
        /// <summary>
        /// 生产统计报表
        /// </summary>
        /// <param name="FromTime"></param>
        /// <param name="ToTime"></param>
        /// <returns></returns>
        public DataTable GetProductionStatistics(DateTime FromTime, DateTime ToTime)
        {
            try
            {
                // A catch of Exception followed by a bare throw behaves like the bare catch
                // elsewhere: the exception passes up unchanged.
                return new D_Rpt_WeighingRecord().GetProductionStatistics(FromTime, ToTime);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region 班次
        /// <summary>
        /// 根据日期生成班次
        /// </summary>
        /// <returns></returns>
        public DataTable GetShiftEntryByDate()
        {
            try
            {
                // Shares its name with B_Shifts.GetShiftEntryByDate, but reads through
                // D_Rpt_WeighingRecord rather than D_Shifts.
                return new D_Rpt_WeighingRecord().GetShiftEntryByDate();
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
