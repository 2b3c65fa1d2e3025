/*
 * Runs the line's weighing cycle as a chain of action steps. Each completion handler here picks
 * the next step, sets it as the action's CurrentStep, then calls Action with an error flag, and
 * that step's completion comes back into these handlers. A cycle runs conveyor stop, scale up,
 * dosing on every station, scale down, then either a total recheck or saving the last station's
 * batch, then the station move. After the move, a barrel with a weighing error takes the push-out
 * path; otherwise the intake decides whether the next barrel carries the next batch, runs empty,
 * or the chain just moves. AddBatch loads the first station for the incoming barrel, and hopper
 * records are shown and, in manual mode, also saved.
 */
using Common;
using ControllerLib.Business.Model;
using ControllerLib.Business.Model.CommonEnum;
using ControllerModel;
using RedisService.DeviceItem;
using RedisService.Redis;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ControllerLib.Business.Component
{
    public partial class Stations
    {

        #region 事件
        /// <summary>
        /// Reacts to SystemState changes. A CurrentStep change is only logged. An emergency stop
        /// pressed while the system is running sets every GroupPause device to 1 and writes them in
        /// one asynchronous call. A null Scram value counts as false, and a stop while not running
        /// does nothing here.
        /// </summary>
        private void SystemState_ValueChange(string propertyName, object Value)
        {
            try
            {
                #region 数据变量监视
                switch (propertyName)
                {
                    case "CurrentStep":
                        ArrayList arrayList = new ArrayList();
                        arrayList.Add("需要执行的步" + Value?.ToString());
                        new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Step");
                        break;
                    case "Scram":
                        bool scram = Value != null ? (bool)Value : false;
                        if (SystemState.Running && scram)
                        {
                            try
                            {
                                arrayList = new ArrayList();
                                arrayList.Add("计量过程中按下急停");
                                new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");

                                // The values are set on the device objects first, because
                                // AsyncWrite is then given that same device list to write.
                                GroupPause.Devices.ForEach(v => v.Value = "1");
                                GroupPause.AsyncWrite(GroupPause.Devices);

                                break;
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                            }

                            break;
                        }
                        break;
                }
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// Handles completions of DebugLockingAction, which is entered from the
        /// TotalCheckDebugLockingJudge step below. The push-out step starts the
        /// TotalCheckDebugLockingTime timer, and its completion empties the total-check parameters
        /// so the next barrel there starts with no batch lines. DebugLockingJudge has no action
        /// here.
        /// </summary>
        private void DebugLockingAction_ActionComplete(ActionSteps Step, object obj)
        {
            try
            {
                switch (Step)
                {
                    case ActionSteps.TotalCheckDebugLocking:
                        //总重复称排错推出缓冲
                        TotalCheckDebugLockingTime.Start();
                        break;
                    case ActionSteps.TotalCheckDebugLockingComplete:
                        // Clear is called on FormulaModels after Dispose, so it needs Dispose to
                        // leave a list there; a null would throw and only be logged by the catch
                        // below.
                        TotalCheckStationParameter.IsComplete = false;
                        TotalCheckStationParameter.Dispose();
                        TotalCheckStationParameter.FormulaModels.Clear();
                        break;
                    case ActionSteps.DebugLockingJudge:

                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #region 综合步动作

        /// <summary>
        /// 综合步骤完成后动作
        /// </summary>
        /// <param name="Step"></param>
        /// <param name="obj"></param>
        private void StationAction_ActionComplete(ActionSteps Step, object obj)
        {
            // Handles every StationAction completion. obj carries the finished step's error flag
            // as a boxed bool, and null reads as false. The judge and move steps hand the flag
            // they read on to the next step, so a weighing error follows the barrel from the move
            // through the intake decision to the handshake.
            try
            {
                ArrayList arrayList;
                bool IsError = false;
                //进桶握手
                switch (Step)
                {
                    // When an intake or conveyor step completes, its handshake device gets 1 for a
                    // faulty barrel and 0 otherwise; no further step is started here.
                    case ActionSteps.FirstIntoBarrel:
                        //进桶握手
                        IsError = obj != null ? (bool)obj : false;
                        FirstIntoBarrelHandShake.DeviceAction(IsError ? 1 : 0);
                        break;
                    case ActionSteps.IntoBarrel:
                        //进桶握手
                        IsError = obj != null ? (bool)obj : false;
                        IntoBarrelHandShake.DeviceAction(IsError ? 1 : 0);
                        break;
                    case ActionSteps.Conveyor:
                        //链条握手
                        IsError = obj != null ? (bool)obj : false;
                        ConveyorHandShake.DeviceAction(IsError ? 1 : 0);
                        break;
                    // In automatic mode, scale up starts dosing only while the system is running,
                    // and a stopped system leaves the cycle waiting at this point. In manual mode,
                    // reaching the top is only logged.
                    case ActionSteps.ScaleUp:
                        arrayList = new ArrayList();
                        arrayList.Add("称位已经上升到位");
                        new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                        if (SystemState.AM)
                        {
                            if (!this.SystemState.Running)
                            {
                                return;
                            }
                            arrayList = new ArrayList();
                            arrayList.Add("执行计量");
                            new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                            // StartMeasuring blocks this handler for its one-second pause before
                            // it starts the stations.
                            StartMeasuring();
                        }
                        break;
                    // Scale down is where the last station's barrel is finished. With TotalCheck
                    // on, its error is only judged and handed to TotalInRecheck; otherwise its
                    // batch is saved now and the move starts. Nothing happens here outside
                    // automatic running.
                    case ActionSteps.ScaleDown:
                        arrayList = new ArrayList();
                        arrayList.Add("称位下降已到位");
                        new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                        //保存订单参数、
                        //计量错误判断
                        if (SystemState.AM)
                        {
                            if (this.SystemState.Running)
                            {
                                if (MachineAttribute.TotalCheck)
                                {
                                    // ArrStation.LastOrDefault() is the station whose barrel
                                    // leaves next. An empty ArrStation would make it null, and the
                                    // resulting exception would only be logged by the outer catch.
                                    IsError = ErrorBatchJudge(ArrStation.LastOrDefault().Parameter);
                                    StationAction.CurrentStep = ActionSteps.TotalInRecheck;
                                    StationAction.Action(ActionSteps.TotalInRecheck, IsError);
                                }
                                else
                                {
                                    arrayList = new ArrayList();
                                    arrayList.Add("执行最后一个称位保存");
                                    new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                                    IsError = SaveEndStation(ArrStation.LastOrDefault().Parameter);
                                    arrayList = new ArrayList();
                                    arrayList.Add("执行称位移动");
                                    new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                                    //标记
                                    WorkBatchMove(IsError);
                                }
                            }
                        }
                        break;
                    // After the conveyor stops, automatic mode raises the scales. In manual mode
                    // they are raised through GroupUp2 only while a scale is being calibrated,
                    // that is, while CalibratingScaleNO is not 0.
                    case ActionSteps.ConveyerStop:
                        if (SystemState.AM)
                        {

                            StationAction.CurrentStep = ActionSteps.ScaleUp;
                            StationAction.Action(ActionSteps.ScaleUp, false);

                        }
                        else
                        {
                            if (SystemState.CalibratingScaleNO != 0)
                            {
                                GroupUp2(true);
                            }

                        }
                        break;
                    // After the move, a faulty barrel goes to DebugLockingJudge, whose completion
                    // calls WorkBatchIntoBarrel with the flag it carries. A good barrel goes
                    // straight to the intake decision.
                    case ActionSteps.StationMove:
                        //标记
                        IsError = obj != null ? (bool)obj : false;
                        arrayList = new ArrayList();
                        arrayList.Add(string.Format("移转完成，错误标识：{0}", IsError.ToString()));
                        new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                        if (IsError)
                        {
                            if (MachineAttribute.TotalCheck)
                            {
                                // With TotalCheck on, the scale-down path only judged the batch.
                                // So for a faulty barrel, TotalCheckStationParameter is saved
                                // here, when it holds a measured batch, before the push-out
                                // judgement.
                                if (TotalCheckStationParameter.StationTank == StationEnum.MeasuringTank)
                                {
                                    //总重来料
                                    //执行最后一个称位保存
                                    arrayList = new ArrayList();
                                    arrayList.Add("执行最后一个称位保存,包含总重复秤，计量错误");
                                    new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                                    SaveEndStation(TotalCheckStationParameter);
                                }
                            }

                            StationAction.CurrentStep = ActionSteps.DebugLockingJudge;
                            StationAction.Action(ActionSteps.DebugLockingJudge, IsError);
                        }
                        else
                        {
                            //执行错误判断和移转
                            arrayList = new ArrayList();
                            arrayList.Add(string.Format("开始进桶判断，错误标识：{0}", IsError.ToString()));
                            new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                            WorkBatchIntoBarrel(IsError);
                        }

                        break;
                    case ActionSteps.DebugLockingJudge:
                        //标记
                        IsError = obj != null ? (bool)obj : false;
                        arrayList = new ArrayList();
                        arrayList.Add(string.Format("开始进桶判断，错误标识：{0}", IsError.ToString()));
                        new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                        WorkBatchIntoBarrel(IsError);
                        break;
                    // Completion of the push-out step starts the DebugLockingTime timer.
                    case ActionSteps.DebugLocking:
                        //排错推出缓冲
                        DebugLockingTime.Start();
                        break;
                    // Once the push-out completes, the total-check parameters are emptied if they
                    // held a measured batch, and the stations' zero devices are written.
                    case ActionSteps.DebugLockingComplete:
                        //排错推出缓冲
                        if (MachineAttribute.TotalCheck)
                        {
                            if (TotalCheckStationParameter.StationTank == StationEnum.MeasuringTank)
                            {
                                TotalCheckStationParameter.IsComplete = false;
                                TotalCheckStationParameter.Dispose();
                                TotalCheckStationParameter.FormulaModels.Clear();
                            }
                        }
                        // Only zero devices with ClientHandle up to Number - EmptyScaleNum are
                        // written. For example, with Number 10 and EmptyScaleNum 2, handles 1
                        // through 8 are written.
                        GroupZero.AsyncWrite(GroupZero.Devices.Where(c => c.ClientHandle <= Number - EmptyScaleNum).ToList());
                        break;
                    // Zero check of the first scale during automatic running. A fault flag sends
                    // the barrel to the push-out. Otherwise the stations are zeroed and, if the
                    // total-check station holds a measured batch, the GroupTotalCheckZero device
                    // with ClientHandle 100 is zeroed as well.
                    case ActionSteps.Testing_01_Zero:
                        if (this.SystemState.AM)
                        {
                            if (!this.SystemState.Running)
                            {
                                return;
                            }
                            IsError = obj != null ? (bool)obj : false;
                            arrayList = new ArrayList();
                            arrayList.Add(string.Format("判断第一个秤零点，错误标识:{0}", IsError));
                            new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                            if (IsError)
                            {
                                //排错料桶出料
                                arrayList = new ArrayList();
                                arrayList.Add("检测到排错料桶，执行排错气缸推出");
                                new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");

                                StationAction.CurrentStep = ActionSteps.DebugLocking;
                                StationAction.Action(ActionSteps.DebugLocking, false);
                            }
                            else
                            {
                                //正常分拣
                                GroupZero.AsyncWrite(GroupZero.Devices.Where(c => c.ClientHandle <= Number - EmptyScaleNum).ToList());
                                if (MachineAttribute.TotalCheck)
                                {
                                    if (TotalCheckStationParameter.StationTank == StationEnum.MeasuringTank)
                                    {
                                        GroupTotalCheckZero.AsyncWrite(GroupTotalCheckZero.Devices.Where(c => c.ClientHandle == 100).ToList());
                                    }
                                }
                            }
                        }
                        break;
                    // The three judge steps only forward their flag to the matching intake or
                    // conveyor step, and that step's completion drives the handshake above.
                    case ActionSteps.FirstIntoBarrelJudge:
                        IsError = obj != null ? (bool)obj : false;
                        StationAction.CurrentStep = ActionSteps.FirstIntoBarrel;
                        StationAction.Action(ActionSteps.FirstIntoBarrel, IsError);
                        break;
                    case ActionSteps.IntoBarrelJudge:
                        IsError = obj != null ? (bool)obj : false;
                        StationAction.CurrentStep = ActionSteps.IntoBarrel;
                        StationAction.Action(ActionSteps.IntoBarrel, IsError);
                        break;
                    case ActionSteps.ConveyorJudge:
                        IsError = obj != null ? (bool)obj : false;
                        StationAction.CurrentStep = ActionSteps.Conveyor;
                        StationAction.Action(ActionSteps.Conveyor, IsError);
                        break;
                    // Total recheck judgement: the last station's batch lines decide the error
                    // flag, which is then carried into the station move.
                    case ActionSteps.TotalRecheckJudge:
                        //错误判断
                        arrayList = new ArrayList();
                        arrayList.Add("执行判断批次计量是否正确");
                        new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                        IsError = ErrorBatchJudge(ArrStation.LastOrDefault().Parameter);
                        //标记
                        arrayList = new ArrayList();
                        arrayList.Add("执行称位移动");
                        new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                        WorkBatchMove(IsError);
                        break;
                    // DebugTotalRecheck marks the total-check batch complete before calling
                    // TotalCheckStart. TotalRecheckComplete empties the same parameters that the
                    // push-out completion empties.
                    case ActionSteps.DebugTotalRecheck:
                        TotalCheckStationParameter.IsComplete = true;
                        TotalCheckStart();
                        break;
                    case ActionSteps.TotalRecheckComplete:
                        TotalCheckStationParameter.IsComplete = false;
                        TotalCheckStationParameter.Dispose();
                        TotalCheckStationParameter.FormulaModels.Clear();
                        break;
                    // TotalInRecheck branches on the last station's barrel. A measured batch goes
                    // to the total recheck judgement with a false flag. Any other barrel goes
                    // through SaveEndStation, which gives false for it, and then the move, the
                    // same way the non-TotalCheck scale-down path does.
                    case ActionSteps.TotalInRecheck:
                        //进桶判断
                        if (ArrStation.LastOrDefault().Parameter.StationTank == StationEnum.MeasuringTank)
                        {
                            //总重来料
                            arrayList = new ArrayList();
                            arrayList.Add("总重检重出桶判断");
                            new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                            StationAction.CurrentStep = ActionSteps.TotalRecheckJudge;
                            StationAction.Action(ActionSteps.TotalRecheckJudge, false);
                        }
                        else
                        {
                            arrayList = new ArrayList();
                            arrayList.Add("执行最后一个称位保存");
                            new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                            IsError = SaveEndStation(ArrStation.LastOrDefault().Parameter);
                            arrayList = new ArrayList();
                            arrayList.Add("执行称位移动");
                            new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                            WorkBatchMove(IsError);
                        }
                        break;
                    // TotalCheckDebugLockingJudge hands over to DebugLockingAction, whose
                    // completions are handled in DebugLockingAction_ActionComplete above.
                    case ActionSteps.TotalCheckDebugLockingJudge:
                        arrayList = new ArrayList();
                        arrayList.Add("检测到排错料桶，执行排错气缸推出");
                        new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");

                        DebugLockingAction.CurrentStep = ActionSteps.TotalCheckDebugLocking;
                        DebugLockingAction.Action(ActionSteps.TotalCheckDebugLocking, false);
                        break;
                    case ActionSteps.Default:

                        break;
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion

        #region 称事件
        /// <summary>
        /// 添加工单
        /// </summary>
        /// <param name="WorkOrder"></param>
        /// <param name="stationEnum"></param>
        public virtual void AddBatch(WorkOrderBatch WorkOrder, StationEnum stationEnum)
        {
            // Loads ArrStation[0], the station an incoming barrel arrives at, according to the
            // barrel's kind. MeasuringTank takes the order's batch lines and numbers, while Empty
            // and NotMeasuringTank clear the same fields, so every case overwrites what the first
            // station held before. WorkOrder is read only in the MeasuringTank case, so null is
            // accepted for the other two kinds.
            try
            {
                switch (stationEnum)
                {
                    case StationEnum.Empty:
                        ArrStation[0].Parameter.FormulaModels = new List<FormulaModel>();
                        ArrStation[0].Parameter.WorkOrderNo = "";
                        ArrStation[0].Parameter.CurrentBatch = 0;
                        ArrStation[0].Parameter.Batch = 0;
                        ArrStation[0].Parameter.FinishBatch = 0;
                        ArrStation[0].Parameter.StationAlarm = false;
                        ArrStation[0].MeasuringBucketWeight = 0;
                        ArrStation[0].Parameter.IsComplete = false;
                        ArrStation[0].Parameter.SetValue = 0;
                        ArrStation[0].Parameter.FormulaNo = "";
                        break;
                    case StationEnum.MeasuringTank:
                        // Station.Start skips lines already marked IsComplete, and the hoppers
                        // write ActualValue, IsError and IsComplete into these lines. The lines
                        // therefore belong to this barrel's batch for the rest of the line.
                        ArrStation[0].Parameter.FormulaModels = ControllerLib.Business.Convert.XMLConvert.DeepCopy(WorkOrder.FormulaModels);
                        ArrStation[0].Parameter.WorkOrderNo = WorkOrder.WorkOrderNo;
                        ArrStation[0].Parameter.CurrentBatch = WorkOrder.CurrentBatch;
                        ArrStation[0].Parameter.Batch = WorkOrder.Batch;
                        ArrStation[0].Parameter.FinishBatch = WorkOrder.FinishBatch;
                        ArrStation[0].MeasuringBucketWeight = 0;
                        ArrStation[0].Parameter.StationAlarm = false;
                        ArrStation[0].Parameter.IsComplete = false;
                        ArrStation[0].Parameter.SetValue = 0;
                        ArrStation[0].Parameter.FormulaNo = WorkOrder.FormulaNo;
                        // Only the order's first batch, where CurrentBatch equals StartBatch, sets
                        // the order's state to 2; later batches leave the state unchanged.
                        if (WorkOrder.CurrentBatch == WorkOrder.StartBatch)
                        {
                            //第一批次，工单状态更新
                            UpdateWorkOrderState(WorkOrder.WorkOrderNo, 2);
                        }
                        break;
                    case StationEnum.NotMeasuringTank:
                        ArrStation[0].Parameter.FormulaModels = new List<FormulaModel>();
                        ArrStation[0].Parameter.WorkOrderNo = "";
                        ArrStation[0].Parameter.CurrentBatch = 0;
                        ArrStation[0].Parameter.Batch = 0;
                        ArrStation[0].Parameter.FinishBatch = 0;
                        ArrStation[0].Parameter.StationAlarm = false;
                        ArrStation[0].MeasuringBucketWeight = 0;
                        ArrStation[0].Parameter.IsComplete = false;
                        ArrStation[0].Parameter.SetValue = 0;
                        ArrStation[0].Parameter.FormulaNo = "";

                        break;
                }
                // StationTank is set for all three kinds after the switch. StartMeasuring and
                // Station.Start read it to choose dosing, an empty run, or no run at all.
                ArrStation[0].Parameter.StationTank = stationEnum;

                //标记 
                ArrayList arrayList = new ArrayList();
                arrayList.Add(string.Format("进桶标记{0},工单{1},批次{2}", stationEnum.ToString(), ArrStation[0].Parameter.WorkOrderNo, ArrStation[0].Parameter.CurrentBatch));
                new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "WorkOrderBatch");

                // A null WorkOrder here clears the real-time order in Redis.
                UpdateRealTimeWorkOrder(WorkOrder);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// Writes the current order number and batch into the Redis hash RealTimeWorkOrder through
        /// redisDb14, or an empty number and batch 0 when no order is given.
        /// </summary>
        private void UpdateRealTimeWorkOrder(WorkOrderBatch WorkOrder)
        {
            try
            {
                if (WorkOrder != null)
                {
                    redisDb14.UpdateHashValue("RealTimeWorkOrder", "WorkOrderNo", WorkOrder.WorkOrderNo);
                    redisDb14.UpdateHashValue("RealTimeWorkOrder", "CurrentBatch", WorkOrder.CurrentBatch.ToString());
                }
                else
                {
                    redisDb14.UpdateHashValue("RealTimeWorkOrder", "WorkOrderNo", "");
                    redisDb14.UpdateHashValue("RealTimeWorkOrder", "CurrentBatch", "0");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 称移走 ,没有删除
        /// </summary>
        /// <param name="WorkOrder"></param>
        /// <param name="stationEnum"></param>
        public virtual void RemoveBatch(WorkOrderBatch WorkOrder, StationEnum stationEnum)
        {
        }
        /// <summary>
        /// 开始计量
        /// </summary>
        private void StartMeasuring()
        {
            // Starts each station that has a measured or empty-run barrel and is not an
            // EmptyScale. Every other station is marked complete and reported at once, so stations
            // without a run count as done for Stations_WeighComplete.
            try
            {
                // The one-second pause runs on the thread that delivered the ScaleUp completion.
                Thread.Sleep(1000);
                foreach (Station s in ArrStation)
                {
                    if (s.Parameter.StationTank == StationEnum.MeasuringTank || s.Parameter.StationTank == StationEnum.NotMeasuringTank)
                    {
                        if (s.Parameter != null)
                        {
                            if (!s.Parameter.EmptyScale)
                            {
                                // Station.Start clears IsComplete before it returns and doses in a
                                // background task. A station started earlier in this loop
                                // therefore still counts as unfinished when a later skipped
                                // station reports.
                                s.Start();
                                continue;
                            }
                        }
                    }
                    s.Parameter.IsComplete = true;
                    Stations_WeighComplete(s.Number);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 称计量完成事件
        /// </summary>
        /// <param name="Number"></param>
        private void Stations_WeighComplete(int Number)
        {
            // Scale down starts only once no station in ArrStation still has IsComplete false. For
            // example, with three started stations, the first two reports see counts of 2 and 1
            // and do nothing; the third sees 0 and starts ScaleDown.
            try
            {
                ArrayList arrayList = new ArrayList();
                arrayList.Add(string.Format("{0}计量完成", Number));
                new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                if (ArrStation.Count(ic => ic.Parameter.IsComplete == false) == 0)
                {
                    //标记 
                    ArrayList arrayList1 = new ArrayList();
                    arrayList1.Add("所有称位计量完成");
                    arrayList1.Add("执行称位下降");
                    new Log().WriteReadmeLog(arrayList1, Log.LogType.Debug, "Station");
                    StationAction.CurrentStep = ActionSteps.ScaleDown;
                    StationAction.Action(ActionSteps.ScaleDown, false);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 称显示
        /// </summary>
        /// <param name="Number"></param>
        /// <param name="weighingRecordModel"></param>
        private void Stations_TankMeasuringComplete(int Number, WeighingRecordModel weighingRecordModel)
        {
            // In automatic mode a hopper record is only shown. In manual mode it is also saved as
            // a one-record manual weighing under order number ManualWeighed and batch 1, taking
            // the material number from TankShowAttributes for the record's tank number when one
            // matches.
            try
            {
                if (SystemState.AM)
                {
                    //显示
                    AddRealTimeWeighingRecord(weighingRecordModel);
                }
                else
                {
                    //1、称序转换后保存
                    WorkOrderCompletionBarcodeModel workOrderCompletionBarcodeModel = new WorkOrderCompletionBarcodeModel();
                    workOrderCompletionBarcodeModel.ListWeighingRecordModels = new List<WeighingRecordModel>();
                    workOrderCompletionBarcodeModel.FormulaNo = "";
                    workOrderCompletionBarcodeModel.WorkOrderNo = "ManualWeighed";
                    workOrderCompletionBarcodeModel.Barcode = "";
                    workOrderCompletionBarcodeModel.Batch = 1;
                    if (TankShowAttributes != null)
                    {
                        var tank = TankShowAttributes.Where(tn => tn.TankNo == weighingRecordModel.ChannelNo_Sort).FirstOrDefault();
                        if (tank != null)
                            weighingRecordModel.MaterialNo = tank.MaterialNo;
                    }
                    workOrderCompletionBarcodeModel.ListWeighingRecordModels.Add(weighingRecordModel);

                    //显示
                    AddRealTimeWeighingRecord(weighingRecordModel);
                    //保存
                    AddManualWeighingRecord(workOrderCompletionBarcodeModel);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion

        #region 桶操作
        /// <summary>
        /// 错误判断和移转
        /// </summary>
        private void WorkBatchMove(bool IsError)
        {
            // Starts the StationMove step with the error flag; its completion is handled in the
            // StationMove case of StationAction_ActionComplete.
            try
            {
                ArrayList arrayList = new ArrayList();
                arrayList.Add("称位移动开始移转");
                new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");

                try
                {
                    arrayList = new ArrayList();
                    arrayList.Add("执行错误判断和移转");
                    new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                    StationAction.CurrentStep = ActionSteps.StationMove;
                    StationAction.Action(ActionSteps.StationMove, IsError);
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 进桶判断
        /// </summary>
        /// <param name="IsError"></param>
        private void WorkBatchIntoBarrel(bool IsError)
        {
            // Decides the next barrel from CurrentWorkOrder. An order with batches left advances
            // CurrentBatch and loads that batch. An order on its final batch is disposed and an
            // empty-run barrel follows. With no order, the chain moves unless continuous
            // production fetches a new order. The intake branches end at IntoBarrelJudge and the
            // others at ConveyorJudge, each with the flag that was handed in.
            try
            {
                // Example: with FinishBatch 5 and CurrentBatch 3, CurrentBatch becomes 4 and batch
                // 4 is loaded. CurrentBatch 5 takes the next branch. FinishBatch 0, or
                // CurrentBatch above FinishBatch, falls to the last branch.
                if (CurrentWorkOrder.FinishBatch != 0 && CurrentWorkOrder.CurrentBatch < CurrentWorkOrder.FinishBatch)
                {
                    //有工单，进桶
                    ArrayList arrayList = new ArrayList();
                    arrayList.Add("有生产工单，进桶");
                    new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                    CurrentWorkOrder.CurrentBatch++;
                    AddBatch(CurrentWorkOrder, StationEnum.MeasuringTank);
                    StationAction.CurrentStep = ActionSteps.IntoBarrelJudge;
                    StationAction.Action(ActionSteps.IntoBarrelJudge, IsError);
                }
                else if (CurrentWorkOrder.FinishBatch != 0 && CurrentWorkOrder.CurrentBatch == CurrentWorkOrder.FinishBatch)
                {
                    //无工单，进空桶
                    ArrayList arrayList = new ArrayList();
                    arrayList.Add("无生产工单，进空桶");
                    new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                    // The final batch has already entered, so the order is disposed and the
                    // incoming barrel is marked NotMeasuringTank, which makes its hoppers do an
                    // empty run in Station.Start.
                    CurrentWorkOrder.Dispose();
                    AddBatch(null, StationEnum.NotMeasuringTank);
                    StationAction.CurrentStep = ActionSteps.IntoBarrelJudge;
                    StationAction.Action(ActionSteps.IntoBarrelJudge, IsError);
                }
                else
                {
                    if (MachineAttribute.ContinuousProduction)
                    {
                        // When GetWorkOrder returns true, CurrentWorkOrder's batch is loaded as it
                        // stands, without the increment that the first branch applies.
                        if (GetWorkOrder())
                        {
                            //有工单，进桶
                            ArrayList arrayList = new ArrayList();
                            arrayList.Add("有生产工单，进桶");
                            new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                            AddBatch(CurrentWorkOrder, StationEnum.MeasuringTank);
                            StationAction.CurrentStep = ActionSteps.IntoBarrelJudge;
                            StationAction.Action(ActionSteps.IntoBarrelJudge, IsError);
                        }
                        else
                        {
                            //无工单，链条移动
                            ArrayList arrayList = new ArrayList();
                            arrayList.Add("无生产工单，移链条");
                            new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                            // AddBatch with Empty clears the first station, so StartMeasuring
                            // marks it complete without dosing on the next cycle.
                            AddBatch(null, StationEnum.Empty);
                            StationAction.CurrentStep = ActionSteps.ConveyorJudge;
                            StationAction.Action(ActionSteps.ConveyorJudge, IsError);
                        }
                    }
                    else
                    {
                        //无工单，链条移动
                        ArrayList arrayList = new ArrayList();
                        arrayList.Add("无生产工单，移链条");
                        new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "Station");
                        AddBatch(null, StationEnum.Empty);
                        StationAction.CurrentStep = ActionSteps.ConveyorJudge;
                        StationAction.Action(ActionSteps.ConveyorJudge, IsError);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>
        /// 错误判断
        /// </summary>
        /// <param name="stationParameter"></param>
        /// <returns></returns>
        private bool ErrorBatchJudge(StationParameter stationParameter)
        {
            // Returns true only when a measured barrel has at least one line with IsError above 0;
            // for example, lines with IsError 0, 0 and 2 give true. Any other barrel kind, or a
            // null list, gives false, and an exception is logged and also leaves false.
            bool IsError = false;
            try
            {
                var s = stationParameter.StationTank;

                if (stationParameter.StationTank == StationEnum.MeasuringTank)
                {
                    if (stationParameter.FormulaModels != null)
                    {
                        if (stationParameter.FormulaModels.Count(fm => fm.IsError > 0) > 0)
                        {
                            IsError = true;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
            return IsError;
        }
        /// <summary>
        /// 最后一个称出桶，保存工单结束条码
        /// </summary>
        /// <param name="stationParameter"></param>
        /// <returns></returns>
        private bool SaveEndStation(StationParameter stationParameter)
        {
            // Gives the same error flag as ErrorBatchJudge. For a measured barrel it also logs the
            // outgoing barrel and passes the flag and parameters to GetWorkOrderCompletionMsg.
            // Other barrel kinds return false with nothing passed on.
            bool IsError = false;
            try
            {
                var s = stationParameter.StationTank;
                if (stationParameter.StationTank == StationEnum.MeasuringTank)
                {
                    if (stationParameter.FormulaModels != null)
                    {
                        if (stationParameter.FormulaModels.Count(fm => fm.IsError > 0) > 0)
                        {
                            IsError = true;
                        }
                    }
                    //标记
                    ArrayList arrayList = new ArrayList();
                    arrayList.Add(string.Format("出桶标记{0},工单{1},批次{2}", stationParameter.StationTank.ToString(), stationParameter.WorkOrderNo, stationParameter.CurrentBatch));
                    new Log().WriteReadmeLog(arrayList, Log.LogType.Debug, "WorkOrderBatch");
                }
                //升级，工单完成，保存条码
                #region 升级，工单完成，保存条码
                if (s == StationEnum.MeasuringTank)
                {
                    // The flag given to GetWorkOrderCompletionMsg is the one computed above from
                    // the batch lines.
                    GetWorkOrderCompletionMsg(IsError, stationParameter);
                }
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
            return IsError;
        }
        #endregion

        #endregion

    }
}
