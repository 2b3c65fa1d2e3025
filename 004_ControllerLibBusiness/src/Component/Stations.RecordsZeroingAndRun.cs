/*
 * Handles the end of each weighing batch and the machine's command and handshake sequences for the
 * station. A finished batch's parameters are copied into a transfer batch and a barcode record
 * holding per-material weighing rows, and the record is stored and printed on a background worker.
 * Scale zeroing runs as a chain of asynchronous write completions: zero write, a 2.5 s wait, a
 * cancel-zero write, then the next action step. Start, pause, scale-position up/down and
 * barrel-entry handlers read the shared SystemState and InputState flags to decide between
 * automatic production, calibration and manual modes. Most database and device work is started on
 * BackgroundWorker instances, so callers return before it finishes.
 */
using ControllerLib.Business.Model;
using ControllerModel;
using Common;
using RedisService.DeviceItem;
using RedisService.Redis;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using ControllerDAL;
using static RedisService.Log;
using ControllerLib.Business.Model.CommonEnum;

namespace ControllerLib.Business.Component
{

    public partial class Stations
    {
        #region 方法
        /// <summary>
        /// 整理完成批次数据，保存称重记录
        /// </summary>
        /// <param name="IsError"></param>
        /// <param name="stationParameter"></param>
        private void GetWorkOrderCompletionMsg(bool IsError, StationParameter stationParameter)
        {
            // Any exception while building the models is only logged, so in that case neither
            // RemoveBatch nor AddWeighingRecord runs for this batch.
            try
            {
                #region 移转批次
                // The transfer batch gets its own FormulaModels list, filled below with copies of
                // only the dosed materials rather than the station's objects.
                WorkOrderBatch workOrderBatch = new WorkOrderBatch();
                workOrderBatch.FormulaModels = new List<FormulaModel>();
                workOrderBatch.WorkOrderNo = stationParameter.WorkOrderNo;
                workOrderBatch.FinishBatch = stationParameter.FinishBatch;
                workOrderBatch.Batch = stationParameter.Batch;
                workOrderBatch.CurrentBatch = stationParameter.CurrentBatch;
                workOrderBatch.FormulaNo = stationParameter.FormulaNo;
                workOrderBatch.EmptyWeight = stationParameter.EmptyWeight;
                workOrderBatch.IsCheckingError = stationParameter.IsCheckingError;
                workOrderBatch.IsWeighingError = stationParameter.IsWeighingError;
                #endregion

                #region 物料条码
                //实例化报错完成条码模型
                WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel = new WorkOrderCompletionBarcodeModel();
                workOrderCompletionBarcodeModel.ListWeighingRecordModels = new List<WeighingRecordModel>();
                workOrderCompletionBarcodeModel.WorkOrderNo = stationParameter.WorkOrderNo;
                workOrderCompletionBarcodeModel.FinishBatch = stationParameter.FinishBatch;
                workOrderCompletionBarcodeModel.Batch = stationParameter.Batch;
                workOrderCompletionBarcodeModel.CurrentBatch = stationParameter.CurrentBatch;
                // The barcode is the work order number followed by the current batch padded to
                // four digits, e.g. "A12" with batch 7 gives "A120007"; batches above 9999 simply
                // produce more digits.
                workOrderCompletionBarcodeModel.Barcode = stationParameter.WorkOrderNo + stationParameter.CurrentBatch.ToString("0000");
                workOrderCompletionBarcodeModel.FormulaNo = stationParameter.FormulaNo;
                workOrderCompletionBarcodeModel.CheckWeight = stationParameter.CheckWeight;
                workOrderCompletionBarcodeModel.IsCheckingError = stationParameter.IsCheckingError;
                workOrderCompletionBarcodeModel.IsWeighingError = stationParameter.IsWeighingError;
                // The operator is read from the shared login dictionary and falls back to an empty
                // string when no "UserName" entry exists.
                workOrderCompletionBarcodeModel.OperatorID = loginUser.ContainsKey("UserName") ? loginUser["UserName"] : "";

                // Only once the current batch reaches or passes the finish batch is the work
                // order's state written; earlier batches leave it untouched.
                if (workOrderCompletionBarcodeModel.CurrentBatch >= workOrderCompletionBarcodeModel.FinishBatch)
                {
                    // State 1 is written when the finish batch is below the planned batch count,
                    // otherwise 3; e.g. finish 8 of 10 batches gives 1, finish 10 of 10 gives 3.
                    UpdateWorkOrderState(workOrderCompletionBarcodeModel.WorkOrderNo, workOrderCompletionBarcodeModel.FinishBatch < workOrderCompletionBarcodeModel.Batch ? 1 : 3);
                }
                // Slot 0 of the barcode schedule always receives the newest barcode, whether or
                // not the batch failed.
                BarcodeSchedules[0].Barcode = workOrderCompletionBarcodeModel.Barcode;
                // On an error batch the schedule is shifted one place toward the end (the last
                // slot is dropped), e.g. with 4 slots: [3]=[2], [2]=[1], then [1]=[0], so the
                // failed barcode also sits in slot 1.
                if (IsError)
                {
                    // The loop stops above index 1, so slot 1 is filled separately after the
                    // shift; with fewer than three slots the loop body does not run.
                    for (int i = BarcodeSchedules.Length - 1; i > 1; i--)
                    {
                        BarcodeSchedules[i].Barcode = BarcodeSchedules[i - 1].Barcode;
                    }
                    BarcodeSchedules[1].Barcode = BarcodeSchedules[0].Barcode;
                }
                #endregion

                #region 出配方
                // A null formula list is skipped, leaving both record lists empty but still saved.
                if (stationParameter.FormulaModels != null)
                {
                    foreach (FormulaModel item in stationParameter.FormulaModels)
                    {
                        // Materials with a set value of zero or less are not recorded, so channels
                        // unused by this formula produce no weighing row.
                        if (item.SetValue > 0)
                        {
                            // Double set and actual values are cast to decimal for the weighing
                            // record; the tank number is stored as the channel sort key.
                            workOrderCompletionBarcodeModel.ListWeighingRecordModels.Add(new WeighingRecordModel()
                            {
                                Batch = stationParameter.CurrentBatch,
                                MaterialNo = item.MaterialNo,
                                MaterialName = item.MaterialName,
                                ChannelNo = item.ChannelNo,
                                SetValue = (decimal)item.SetValue,
                                WeighingValue = (decimal)item.ActualValue,
                                IsError = item.IsError,
                                ChannelNo_Sort = item.TankNo
                            });
                            // The copy for the transfer batch keeps the tolerance but not the tank
                            // number, unlike the weighing record above.
                            workOrderBatch.FormulaModels.Add(new FormulaModel()
                            {
                                Batch = stationParameter.CurrentBatch,
                                MaterialNo = item.MaterialNo,
                                MaterialName = item.MaterialName,
                                ChannelNo = item.ChannelNo,
                                SetValue = item.SetValue,
                                Tolerance = item.Tolerance,
                                ActualValue = item.ActualValue,
                                IsError = item.IsError
                            });
                        }
                    }
                }
                #endregion

                ArrayList arrLog = new ArrayList();
                arrLog.Add("执行移转保存整理完成...");
                new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                // RemoveBatch runs synchronously before the weighing record is queued, so the
                // batch transfer happens even if the later background save fails.
                RemoveBatch(workOrderBatch, stationParameter.StationTank);
                AddWeighingRecord(workOrderCompletionBarcodeModel);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }

        /// <summary>
        /// 添加称重记录
        /// </summary>
        /// <param name="workOrderCompletionBarcodeModel"></param>
        private void AddWeighingRecord(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            // Saves the completion record, prints it and, on the final batch, refreshes the work
            // order, all off the calling thread so the caller is not blocked by the database or
            // printer.
            try
            {
                // RunWorkerAsync returns immediately, so the using block ends while the work may
                // still be running; the completed handler also calls Dispose.
                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {
                    backgroundWorker.DoWork += (send, args) =>
                    {
                        try
                        {
                            // The record must be stored before printing; if the insert throws,
                            // printing and the work-order refresh are both skipped and the
                            // exception is only logged.
                            dboWeighingRecord.AddWeighingRecord(workOrderCompletionBarcodeModel);
                            WorkOrderCompletionPrinter(workOrderCompletionBarcodeModel);

                            // Same final-batch test as in GetWorkOrderCompletionMsg, so
                            // UpdateWorkOrder runs only after the last batch's record is saved.
                            if (workOrderCompletionBarcodeModel.CurrentBatch >= workOrderCompletionBarcodeModel.FinishBatch)
                            {
                                UpdateWorkOrder();
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.Server);
                        }
                    };
                    backgroundWorker.RunWorkerCompleted += (send, args) =>
                    {
                        backgroundWorker.Dispose();
                    };
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }


        /// <summary>
        /// Stores a completion record without printing and then refreshes the bucket quantity once
        /// the worker finishes.
        /// </summary>
        private void AddManualWeighingRecord(WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel)
        {
            try
            {
                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {
                    backgroundWorker.DoWork += (send, args) =>
                    {
                        try
                        {
                            dboWeighingRecord.AddWeighingRecord(workOrderCompletionBarcodeModel);
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.Error);
                        }
                    };
                    backgroundWorker.RunWorkerCompleted += (send, args) =>
                    {
                        // UpdateBucketsQty runs in the completed handler, so it is called even
                        // when the insert threw and was logged.
                        UpdateBucketsQty();
                        backgroundWorker.Dispose();
                    };
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// Stores a single real-time weighing row on a background worker and refreshes the bucket
        /// quantity afterwards, even if the insert failed.
        /// </summary>
        private void AddRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {
                    backgroundWorker.DoWork += (send, args) =>
                    {
                        try
                        {
                            dboWeighingRecord.AddRealTimeWeighingRecord(weighingRecordModel);
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.Error);
                        }
                    };
                    backgroundWorker.RunWorkerCompleted += (send, args) =>
                    {
                        UpdateBucketsQty();
                        backgroundWorker.Dispose();
                    };
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }

        /// <summary>
        /// 更新工单状态
        /// </summary>
        protected void UpdateWorkOrderState(string strWorkOrderNo, int OrderState)
        {
            // Writes the new order state in the background and then calls UpdateWorkOrder from the
            // completed handler, which runs whether or not the database write succeeded.
            try
            {
                // Unlike the other helpers this worker is not in a using block; it is disposed
                // only from its completed handler.
                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += (send, args) =>
                {
                    try
                    {
                        dboWeighingRecord.UpdateWorkOrderState(strWorkOrderNo, OrderState);
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.Error);
                    }
                };
                backgroundWorker.RunWorkerCompleted += (send, args) =>
                {
                    UpdateWorkOrder();
                    backgroundWorker.Dispose();
                };
                backgroundWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Server);
            }
        }
        /// <summary>
        /// 获取未完成生产的工单
        /// </summary>
        /// <returns>
        /// True：有工单
        /// False：没有工单
        /// </returns>
        public bool GetWorkOrder()
        {
            // Returns false when the query yields no data set, no tables, no rows, or throws; only
            // a non-empty first group sets CurrentWorkOrder.
            bool _result = false;

            try
            {
                DataSet ds = dboWorkOrder.GetWorkOrder();
                if (ds != null && ds.Tables.Count > 0)
                {
                    // Rows are grouped by the work order header fields, so each group is one
                    // order/formula/batch combination with its material rows; only the first group
                    // is used.
                    var w = chFormulaDetailModel.ConvertToList(ds.Tables[0]).
                        GroupBy(s => new { s.WorkOrderNo, s.ProductNo, s.FormulaNo, s.FormulaName, s.Batch, s.IsJump, s.DenseRank, s.CurrentBatch, s.BU_Code }).ToList();
                    if (w.Count > 0)
                    {
                        CurrentWorkOrder.BU_Code = w.FirstOrDefault().Key.BU_Code;
                        CurrentWorkOrder.WorkOrderNo = w.FirstOrDefault().Key.WorkOrderNo;
                        CurrentWorkOrder.FormulaNo = w.FirstOrDefault().Key.FormulaNo;
                        CurrentWorkOrder.FormulaName = w.FirstOrDefault().Key.FormulaName;
                        // FinishBatch and Batch are both set from the group's Batch, and
                        // StartBatch and CurrentBatch both from its CurrentBatch, e.g. an order of
                        // 10 batches resumed at batch 4 gives finish 10, batch 10, start 4,
                        // current 4.
                        CurrentWorkOrder.FinishBatch = w.FirstOrDefault().Key.Batch;
                        CurrentWorkOrder.Batch = w.FirstOrDefault().Key.Batch;
                        CurrentWorkOrder.CurrentBatch = w.FirstOrDefault().Key.CurrentBatch;
                        CurrentWorkOrder.StartBatch = w.FirstOrDefault().Key.CurrentBatch;
                        CurrentWorkOrder.IsJump = w.FirstOrDefault().Key.IsJump;
                        CurrentWorkOrder.FormulaModels = new List<FormulaModel>();
                        // One FormulaModel is built for every configured channel key, not only for
                        // the channels the formula uses; the loop variable holds a channel number
                        // and the dictionary value is its tank.
                        foreach (string FormulaNo in DicTankChannelNo.Keys)
                        {
                            FormulaModel formulaModel = new FormulaModel();
                            formulaModel.TankNo = DicTankChannelNo[FormulaNo];

                            formulaModel.ChannelNo = FormulaNo;
                            formulaModel.IsComplete = false;

                            formulaModel.WorkOrdrNo = CurrentWorkOrder.WorkOrderNo;
                            formulaModel.FinishBatch = CurrentWorkOrder.FinishBatch;
                            formulaModel.Batch = CurrentWorkOrder.Batch;
                            // The first material row whose channel matches fills the material, set
                            // value, tolerance and drop; channels with no matching row keep
                            // default values, so their SetValue stays at the type default and
                            // GetWorkOrderCompletionMsg later skips them.
                            foreach (FormulaDetailModel item in w.FirstOrDefault().ToList())
                            {
                                if (item.ChannelNo == FormulaNo)
                                {
                                    formulaModel.MaterialNo = item.MaterialNo;
                                    formulaModel.MaterialName = item.MaterialName;
                                    // Detail values are converted from the row model to double for
                                    // the FormulaModel, and converted back to decimal when
                                    // weighing records are built.
                                    formulaModel.SetValue = (double)item.SetValue;
                                    formulaModel.Tolerance = (double)item.Tolerance;
                                    formulaModel.Drop = (double)item.Drop;
                                    break;
                                }
                            }
                            CurrentWorkOrder.FormulaModels.Add(formulaModel);
                        }
                        _result = true;
                    }
                    else
                    {
                        _result = false;
                    }
                }
                else
                {
                    _result = false;
                }

                return _result;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Server);
                return false;

            }
        }
        #region 归零顺序
        /// <summary>
        /// 归零（先正零点后取消）
        /// </summary>
        /// <param name="ItemValues">磅秤客户端对应的点位</param>
        /// <param name="requestHandle">无意义</param>
        private void GroupZero_AsyncWriteComplete(List<Device> ItemValues, Object requestHandle)
        {
            try
            {
                // Runs after the zero write reaches every scale; starts the fixed wait before the
                // zero is cancelled.
                ArrayList arrLog = new ArrayList();
                arrLog.Add("所有磅秤归零点位写入成功");
                arrLog.Add("执行2.5s延时");
                new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");

                using (var backgroundWorker = new BackgroundWorker())
                {
                    backgroundWorker.DoWork += (send, args) =>
                    {
                        try
                        {
                            // Five 500 ms sleeps give the 2.5 s delay, with one log line per step
                            // so the countdown can be followed in the "Zero" log.
                            int i = 0;
                            while (i < 5)
                            {
                                i += 1;
                                Thread.Sleep(500);

                                ArrayList countdownLog = new ArrayList();
                                countdownLog.Add($"归零倒计时500ms * {i}");
                                new Log().WriteReadmeLog(countdownLog, LogType.Message_50, "Zero");
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.Server);
                        }
                    };
                    backgroundWorker.RunWorkerCompleted += (send, args) =>
                    {
                        ArrayList completedLog = new ArrayList();
                        completedLog.Add("2.5s延时时间到");
                        completedLog.Add("执行归零取消");
                        new Log().WriteReadmeLog(completedLog, LogType.Message_50, "Station");

                        // The cancel-zero write goes only to devices whose client handle is at
                        // most Number - EmptyScaleNum, e.g. 12 scales with 2 empty give handles 1
                        // to 10; its completion raises GroupCancelZero_AsyncWriteComplete.
                        GroupCancelZero.AsyncWrite(GroupCancelZero.Devices.Where(c => c.ClientHandle <= Number - EmptyScaleNum).ToList());
                        backgroundWorker.Dispose();
                    };
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Server);
            }
        }

        /// <summary>
        /// Performs the same cancel-zero write as the worker's completed handler in
        /// GroupZero_AsyncWriteComplete, without any wait of its own.
        /// </summary>
        private void ZeroTime_TimeElapsedComplete()
        {
            try
            {
                ArrayList arrLog = new ArrayList();
                arrLog.Add("2.5s延时时间到");
                arrLog.Add("执行归零取消");
                new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");

                GroupCancelZero.AsyncWrite(GroupCancelZero.Devices.Where(c => c.ClientHandle <= Number - EmptyScaleNum).ToList());
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Server);
            }
        }

        /// <summary>
        /// 归零取消成功
        /// </summary>
        /// <param name="ItemValues">磅秤客户端对应的点位</param>
        /// <param name="requestHandle">无意义</param>
        private void GroupCancelZero_AsyncWriteComplete(List<Device> ItemValues, Object requestHandle)
        {
            // Final link of the zeroing chain: once the cancel write completes, the station is
            // moved to the conveyor-stop step.
            try
            {
                ArrayList arrLog = new ArrayList();
                arrLog.Add("执行归零取消完成");
                new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                // CurrentStep is set before Action is called, so the step state already reads
                // ConveyerStop while that action runs.
                StationAction.CurrentStep = ActionSteps.ConveyerStop;
                StationAction.Action(ActionSteps.ConveyerStop, false);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Server);
            }
        }
        #endregion

        #region 总重检重归零顺序
        /// <summary>
        /// 总重检重归零取消成功
        /// </summary>
        /// <param name="ItemValues">磅秤客户端对应的点位</param>
        /// <param name="requestHandle">无意义</param>
        private void GroupTotalCheckCancelZero_AsyncWriteComplete(List<Device> ItemValues, Object requestHandle)
        {
            // End of the total-weight check zeroing chain: the check station is advanced to the
            // debug total recheck step.
            try
            {
                ArrayList arrLog = new ArrayList();
                arrLog.Add("总重检重归零取消完成");
                new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                TotalStationAction.CurrentStep = ActionSteps.DebugTotalRecheck;
                TotalStationAction.Action(ActionSteps.DebugTotalRecheck, false);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Server);
            }
        }

        /// <summary>
        /// 总重检重归零（先正零点后取消）
        /// </summary>
        /// <param name="ItemValues">磅秤客户端对应的点位</param>
        /// <param name="requestHandle">无意义</param>
        private void GroupTotalCheckZero_AsyncWriteComplete(List<Device> ItemValues, Object requestHandle)
        {
            try
            {
                // Mirrors GroupZero_AsyncWriteComplete for the total-weight check scale, using the
                // "Zero100" log for the countdown.
                ArrayList arrLog = new ArrayList();
                arrLog.Add("总重检重磅秤归零点位写入成功");
                arrLog.Add("执行2.5s延时");
                new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");

                using (var backgroundWorker = new BackgroundWorker())
                {
                    backgroundWorker.DoWork += (send, args) =>
                    {
                        try
                        {
                            // Five 500 ms sleeps make the 2.5 s wait between zeroing and
                            // cancelling.
                            int i = 0;
                            while (i < 5)
                            {
                                i += 1;
                                Thread.Sleep(500);
                                ArrayList countdownLog = new ArrayList();
                                countdownLog.Add($"总重归零倒计时500ms * {i}");
                                new Log().WriteReadmeLog(countdownLog, LogType.Message_50, "Zero100");
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.Server);
                        }
                    };
                    backgroundWorker.RunWorkerCompleted += (send, args) =>
                    {
                        ArrayList completedLog = new ArrayList();
                        completedLog.Add("总重检重2.5s延时时间到");
                        completedLog.Add("执行总重检重归零取消");
                        new Log().WriteReadmeLog(completedLog, LogType.Message_50, "Station");

                        // Only the device with client handle 100 is cancelled here, so this chain
                        // touches the total-weight check scale alone.
                        GroupTotalCheckCancelZero.AsyncWrite(GroupTotalCheckCancelZero.Devices.Where(c => c.ClientHandle == 100).ToList());
                        backgroundWorker.Dispose();
                    };
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Server);
            }
        }

        private void ZeroTotalCheckTime_TimeElapsedComplete()
        {

        }

        #endregion

        #region 机台指令
        /// <summary>
        /// 启动按钮
        /// </summary>
        public void SystemRun()
        {
            // Nothing happens unless the emergency stop is off and pressure is present; in that
            // case the method returns without a log entry.
            try
            {
                if (!SystemState.Scram && InputState.UnderPressure)
                {
                    // The total check station parameters are disposed on every accepted start,
                    // before it is known whether a work order exists.
                    TotalCheckStationParameter.Dispose();
                    ArrayList arrLog = new ArrayList();
                    arrLog.Add("点击启动");
                    arrLog.Add("写入启动旗标Running");
                    new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                    // The Running flag is only written when GetWorkOrder finds an order and has
                    // loaded CurrentWorkOrder; otherwise only the first log entries are written.
                    if (GetWorkOrder())
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("获取到可生产的工单");
                        new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                        arrLog = new ArrayList();
                        arrLog.Add("写入启动旗标Running");
                        new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                        GroupRunning.AsyncWrite(GroupRunning.Devices);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Server);
            }
        }

        /// <summary>
        /// 暂停按钮
        /// </summary>
        public void Pause(bool Value)
        {
            // Every device in the pause group gets "1" for true or "0" for false before the single
            // asynchronous write.
            try
            {
                ArrayList arrLog = new ArrayList();
                arrLog.Add("点击暂停");
                arrLog.Add($"Pause:{Value}");
                new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                GroupPause.Devices.ForEach(v => { v.Value = Value ? "1" : "0"; });
                GroupPause.AsyncWrite(GroupPause.Devices);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Server);
            }
        }
        /// <summary>
        /// 称位下降
        /// </summary>
        /// <param name="Conveyor"></param>
        /// <returns>执行动作</returns>
        private void GroupDown2(bool Conveyor)
        {
            // Drives the outputs for lowering the scale position, waits in the background for the
            // lowered confirmation, then continues the calibration flow.
            try
            {
                // All three outputs are cleared together, so the lock valve and conveyor valve are
                // always off while the position moves down.
                WriteOutputState.UpDown = false;
                WriteOutputState.DebugLockingValve = false;
                WriteOutputState.ConveyerValve = false;

                ArrayList arrLog = new ArrayList();
                arrLog.Add("执行称位下降");
                new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {
                    backgroundWorker.DoWork += (send, args) =>
                    {
                        // arrLog is captured by both lambdas and replaced inside them, so each
                        // step logs a fresh list.
                        arrLog = new ArrayList();
                        arrLog.Add("判断称位下降到位");
                        new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                        // Polls every 20 ms until the decline confirmation input is on; the loop
                        // also ends on cancellation or as soon as the station switches to
                        // automatic mode.
                        while (!InputState.DeclineConfirm)
                        {
                            //判断是否CANCEL
                            if (backgroundWorker.CancellationPending)
                            {
                                args.Cancel = true;
                                return;
                            }
                            if (SystemState.AM)
                            {
                                return;
                            }
                            Thread.Sleep(20);
                        }

                    };
                    backgroundWorker.RunWorkerCompleted += (send, args) =>
                    {
                        // The "arrived" message is logged even when the wait ended because
                        // automatic mode was entered or the worker was cancelled.
                        arrLog = new ArrayList();
                        arrLog.Add("称位下降已到位");
                        new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                        // Follow-up calibration steps only run in manual mode, after a 1 s settle
                        // pause.
                        if (!SystemState.AM)
                        {
                            Thread.Sleep(1000);
                            // While calibrating a scale the Conveyor argument picks
                            // CalibratingJudge (true) or CalibrationGetWeight (false); outside
                            // scale calibration CalibratingJudge always runs.
                            if (SystemState.CalibratingScale)
                            {
                                if (Conveyor)
                                {
                                    CalibratingJudge();
                                }
                                else
                                {
                                    CalibrationGetWeight();
                                }
                            }
                            else
                            {
                                CalibratingJudge();
                            }
                        }
                        backgroundWorker.Dispose();
                    };
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Server);
            }
        }

        /// <summary>
        /// 称位上升
        /// </summary>
        /// <param name="GetWeight"></param>
        /// <returns>执行动作</returns>
        private void GroupUp2(bool GetWeight)
        {
            // Raises the scale position, waits until it is up and the calibrated scale is steady,
            // then weighs or sets the span.
            try
            {
                // UpUp is set true while the lock valve and conveyor valve are cleared, the
                // reverse of GroupDown2 for the position output.
                WriteOutputState.UpDown = true;
                WriteOutputState.DebugLockingValve = false;
                WriteOutputState.ConveyerValve = false;

                ArrayList arrLog = new ArrayList();
                arrLog.Add("执行称位上升");
                new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                // The station is looked up by the scale number being calibrated; if none matches,
                // nothing is raised-waited for and the method returns after logging.
                StationParameter spSteady = StationParameters.Where(n => n.Number == SystemState.CalibratingScaleNO).FirstOrDefault();
                if (spSteady == null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("未找到桶");
                    new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                    return;
                }
                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {
                    backgroundWorker.DoWork += (send, args) =>
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("判断称位上升到位");
                        new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                        // The wait needs both the rise confirmation and a steady reading from that
                        // station; it stops early on cancellation, on automatic mode, or when the
                        // calibrating scale number becomes 0.
                        while (!InputState.RiseConfirm || !spSteady.Steady)
                        {
                            //判断是否CANCEL
                            if (backgroundWorker.CancellationPending)
                            {
                                args.Cancel = true;
                                return;
                            }
                            if (SystemState.AM || SystemState.CalibratingScaleNO == 0)
                            {
                                return;
                            }
                            Thread.Sleep(20);
                        }
                    };
                    backgroundWorker.RunWorkerCompleted += (send, args) =>
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("称位已经上升到位");
                        new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                        if (!SystemState.AM)
                        {
                            // A 2.5 s pause lets the raised scale settle before weighing or span
                            // calibration.
                            Thread.Sleep(2500);
                            // While calibrating a scale GetWeight chooses CalibratingWeigh (true)
                            // or CalibratingScaleSpan for the current scale number (false);
                            // otherwise CalibratingWeigh always runs.
                            if (SystemState.CalibratingScale)
                            {
                                if (GetWeight)
                                {
                                    CalibratingWeigh();
                                }
                                else
                                {
                                    CalibratingScaleSpan(SystemState.CalibratingScaleNO);
                                }
                            }
                            else
                            {
                                CalibratingWeigh();
                            }
                        }
                        backgroundWorker.Dispose();
                    };
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Server);
            }
        }
        /// <summary>
        /// 进桶交握信号ON执行动作
        /// </summary>
        /// <param name="HandShakeClient">判断用，无意义</param>
        private void IntoBarrelHandShake_DeviceActionComplete(int HandShakeClient)
        {
            // Dispatches the barrel-entry handshake: automatic running starts zeroing, and manual
            // mode continues calibration or only logs the entry.
            try
            {
                ArrayList arrLog = new ArrayList();
                arrLog.Add("进桶交握完成");
                new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                // In automatic mode nothing is done unless the system is also running.
                if (SystemState.AM)//自动
                {
                    if (SystemState.Running)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("自动状态");
                        arrLog.Add("执行所有磅秤归零");
                        new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                        StationAction.CurrentStep = ActionSteps.Testing_01_Zero;
                        // Starts the zeroing step; the second argument is true for any non-zero
                        // handshake client value.
                        StationAction.Action(ActionSteps.Testing_01_Zero, HandShakeClient != 0);
                    }
                }
                else
                {
                    // A non-zero calibrating scale number means a calibration run is in progress;
                    // zero means plain manual entry, which is only logged.
                    if (SystemState.CalibratingScaleNO != 0)
                    {
                        if (SystemState.CalibratingScale)//校称
                        {
                            StationParameter spSteady = StationParameters.Where(n => n.Number == SystemState.CalibratingScaleNO).FirstOrDefault();
                            // A found, non-empty scale that is still flagged for calibration is
                            // passed to CalibratingScale.ScaleNo with the current scale number;
                            // any other case, including no matching station, goes to
                            // CalibratingJudge.
                            if (spSteady != null && !spSteady.EmptyScale && spSteady.Calibrating)//进桶被屏蔽，呼叫下一桶进桶
                            {
                                CalibratingScale.ScaleNo(SystemState.CalibratingScaleNO);
                            }
                            else//校称桶进桶
                            {
                                CalibratingJudge();
                            }
                        }
                        else//校零
                        {
                            // Outside scale calibration but with a scale number set, the entered
                            // barrel is weighed through CalibrationGetWeight.
                            CalibrationGetWeight();
                        }
                    }
                    else//手动
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("手动进桶");
                        new Log().WriteReadmeLog(arrLog, LogType.Message_50, "Station");
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Server);
            }
        }
        #endregion
        #endregion
    }

}
