/*
 * Flow record queries for reporting screens. Three methods forward to one shared D_FlowRecord. On
 * any exception they log to the task log and return empty results instead of throwing. GetTanks
 * builds the tank choices locally from Veltevex.MachineNum. The header query returns a table
 * together with a list of strings, and the detail query takes a list of names as dbNameList.
 */
using RedisService;
using FormSystem.Common;
using FormSystem.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace FormSystem.BLL
{
    /// <summary>
    /// 流量记录--业务层
    /// </summary>
    public class B_FlowRecord
    {
        /// <summary>
        /// Created with the object and shared by the three query methods.
        /// </summary>
        private D_FlowRecord d_FlowRecord = new D_FlowRecord();

        /// <summary>
        /// 获取流量记录表头
        /// </summary>
        /// <param name="dateTimeFrom">登录时间From</param>
        /// <param name="dateTimeTo">登录时间To</param>
        /// <param name="workOrderNo">工单号</param>
        /// <param name="batch">批次</param>
        /// <param name="tankNo">料斗</param>
        /// <returns></returns>
        public Tuple<DataTable, List<string>> GetFlowRecordH(DateTime dateTimeFrom,DateTime dateTimeTo, string workOrderNo, string batch, string tankNo)
        {
            try
            {
                return d_FlowRecord.GetFlowRecordH(dateTimeFrom, dateTimeTo, workOrderNo, batch, tankNo);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Task);
                // The fallback pairs an empty table with an empty list, so callers never get null
                // and can pass the list on unchanged.
                return new Tuple<DataTable, List<string>>(new DataTable(), new List<string>());
            }
        }

        /// <summary>
        /// 获取流量记录表身
        /// </summary>
        /// <param name="workOrderNo">工单号</param>
        /// <param name="batch">批次</param>
        /// <param name="tankNo">料斗</param>
        /// <param name="dbNameList">库名称List</param>
        /// <returns></returns>
        public DataTable GetFlowRecords( string workOrderNo, string batch, string tankNo, List<string> dbNameList)
        {
            try
            {
                return d_FlowRecord.GetFlowRecords( workOrderNo, batch, tankNo, dbNameList);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Task);
                // An empty table without columns means either no rows or a failed query; only the
                // task log tells the two apart.
                return new DataTable();
            }
        }

        /// <summary>
        /// 获取斜率计算历史记录
        /// </summary>
        /// <param name="workOrderNo">工单号</param>
        /// <param name="batch">批次</param>
        /// <param name="tankNo">料斗</param>
        /// <returns></returns>
        public DataTable GetFrequencySlopeHistorys(string workOrderNo, string batch, string tankNo)
        {
            try
            {
                return d_FlowRecord.GetFrequencySlopeHistorys(workOrderNo, batch, tankNo);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Task);
                return new DataTable();
            }
        }

        /// <summary>
        /// 获取填充料斗号
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable GetTanks()
        {
            try
            {
                // Columns added by name only are string columns, so the tank numbers below are
                // stored as text such as "1".
                DataTable dtTank = new DataTable();
                dtTank.Columns.Add("TankNo");
                dtTank.Columns.Add("TankName");
                // A first row with an empty number and name gives a bound list an empty choice
                // ahead of the tanks.
                DataRow dr = dtTank.NewRow();
                dr["TankNo"] = string.Empty;
                dr["TankName"] = string.Empty;
                dtTank.Rows.Add(dr);
                int machineNum = Veltevex.MachineNum();
                // Tanks are numbered from 1, so a MachineNum of 3 yields rows "", 1, 2, 3. Zero or
                // a negative count leaves only the empty row.
                for (int i = 0; i < machineNum; i++)
                {
                    DataRow dr1 = dtTank.NewRow();
                    dr1["TankNo"] = i + 1;
                    dr1["TankName"] = i + 1;
                    dtTank.Rows.Add(dr1);
                }

                return dtTank;

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Task);
                // On failure the result lacks even the empty row, because a new table replaces the
                // partly built one.
                return new DataTable();
            }

        }
    }
}
