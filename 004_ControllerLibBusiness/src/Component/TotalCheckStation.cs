/*
 * Keeps a station's list of batches for total-weight recheck and mirrors its first three entries
 * into a fixed three-slot array for display. Inserting into the list or clearing it triggers a
 * refresh that rewrites every slot. A reset clears the list after the base reset has run. Errors
 * during construction and refresh are logged under the total-weight log type and not rethrown.
 */
using ControllerLib.Business.Convert;
using ControllerLib.Business.Model;
using ControllerLib.Business.Model.CommonEnum;
using Common;
using RedisService.DeviceItem;
using RedisService.Redis;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ControllerLib.Business.Component
{
    public class TotalCheckStation : ManualStation
    {
        public TotalCheckStation(int Number, int Each, RedisDatabaseEx redisDbEx, RedisDatabaseEx redisTIEx, DeviceService deviceService, Dictionary<string, string> systemConfig, Dictionary<string, string> loginUser, RedisDatabaseEx redis14, RedisDatabaseEx redis15, Dictionary<string, string> AlarmLanguage)
            : base(Number, Each,  redisDbEx, redisTIEx, deviceService, systemConfig, loginUser, redis14, redis15, AlarmLanguage)
        {
            // If anything here throws, the error is only logged. The station can then exist with
            // handlers unattached or the slot array partly filled.
            try
            {
                TotalWeightChecksWorkBatchs = new PList<WorkOrderBatch>();
                // Both handlers run the same refresh. Single-item removals are not subscribed, so
                // only inserts and full clears update the slots.
                TotalWeightChecksWorkBatchs.OnInsert += new EventHandler<NListEventArgs<WorkOrderBatch>>(TotalWeightChecksWorkBatchs_OnInsert);
                TotalWeightChecksWorkBatchs.OnDeleteALL += new EventHandler(TotalWeightChecksWorkBatchs_OnDeleteALL);
                //实例化临时数组
                TotalWeightShowWorkBatchs = new WorkOrderBatch[3];
                // Each slot gets its own WorkOrderBatch, so the refresh writes fields into
                // existing objects rather than swapping array entries.
                for (int i = 0; i < TotalWeightShowWorkBatchs.Count(); i++)
                {
                    TotalWeightShowWorkBatchs[i] = new WorkOrderBatch();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.总重量站);
            }
        }
        /// <summary>
        /// 删除数据块
        /// </summary>
        /// <param name="WorkOrder"></param>
        /// <param name="stationEnum"></param>
        public override void RemoveBatch(WorkOrderBatch WorkOrder, StationEnum stationEnum)
        {
            // Adds nothing to the base behaviour; the override only forwards both arguments.
            base.RemoveBatch(WorkOrder, stationEnum);
        }
        /// <summary>
        /// 清空工单后 刷新下发临时工单数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TotalWeightChecksWorkBatchs_OnDeleteALL(object sender, EventArgs e)
        {
            try
            {
                RefreshTotalWeightShowWorkBatchs();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.总重量站);
            }
        }
        /// <summary>
        /// 添加工单后 刷新下发临时工单数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TotalWeightChecksWorkBatchs_OnInsert(object sender, NListEventArgs<WorkOrderBatch> e)
        {
            try
            {
                RefreshTotalWeightShowWorkBatchs();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.总重量站);
            }
        }
        /// <summary>
        /// 刷新下发工单数据
        /// </summary>
        private void RefreshTotalWeightShowWorkBatchs()
        {
            try
            {
                for (int i = 0; i < TotalWeightShowWorkBatchs.Count(); i++)
                {
                    // Every slot is disposed first, then refilled only if a batch exists at the
                    // same index. With two batches, for example, slots 0 and 1 take the data of
                    // batches 0 and 1, and slot 2 keeps only what Dispose left. Batches past index
                    // 2 are never shown.
                    TotalWeightShowWorkBatchs[i].Dispose();
                    if (TotalWeightChecksWorkBatchs.Count > i)
                    {
                        TotalWeightShowWorkBatchs[i].WorkOrderNo = TotalWeightChecksWorkBatchs[i].WorkOrderNo;
                        TotalWeightShowWorkBatchs[i].FormulaNo = TotalWeightChecksWorkBatchs[i].FormulaNo;
                        // The slot's Batch is set from the source's CurrentBatch, not from a field
                        // named Batch.
                        TotalWeightShowWorkBatchs[i].Batch = TotalWeightChecksWorkBatchs[i].CurrentBatch;
                        TotalWeightShowWorkBatchs[i].totalWeightEnum = TotalWeightChecksWorkBatchs[i].totalWeightEnum;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.总重量站);
            }
        }

        protected override void OnReset()
        {
            base.OnReset();
            // Runs after the base reset, so no batch queued before the reset remains in the
            // recheck list.
            TotalWeightChecksWorkBatchs.Clear();
        }

    }
}
