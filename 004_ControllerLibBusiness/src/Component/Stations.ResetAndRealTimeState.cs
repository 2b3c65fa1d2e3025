/*
 * Keeps the controller's in-memory state in step with device values held in Redis, and drives the
 * reset, restart and run handshakes. A background loop in ReadSystemState reads the input group on
 * every pass, and on one pass in three it also reads the output, alarm, property-parameter,
 * batch-change and scan-barcode groups. Each read turns a raw string into a flag or number on
 * InputState, OutputState or SystemState. Handshake and write-completion handlers then act on
 * those flags. Work-order methods wrap dboWorkOrder calls and log database errors, and the two
 * UpdateWorkOrderBatch overloads change batch counters on a BackgroundWorker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;

using ControllerLib.Business.Model;
using CommonEnum = ControllerLib.Business.Model.CommonEnum;
using RedisService.DeviceItem;
using System.Text.RegularExpressions;


namespace ControllerLib.Business.Component
{
    public partial class Stations
    {
        /// <summary>
        /// 系统动作交握完成
        /// </summary>
        /// <param name="HandShakeClient"></param>
        private void ConveyorHandShake_DeviceActionComplete(int HandShakeClient)
        {
            // Decides what follows a finished conveyor handshake from AM, Running and
            // CalibratingScaleNO, which the polling loop keeps up to date. With AM set but Running
            // clear, the handshake is only logged and nothing else happens.
            try
            {
                ArrayList logs = new ArrayList();
                logs.Add("移链条交握完成");
                new Common.Log().WriteReadmeLog(logs);
                if (SystemState.AM)
                {
                    if (SystemState.Running)
                    {
                        // Counts the stations whose tank slot is not Empty. A count of zero means
                        // no tank remains on any scale, so the run ends by writing the
                        // stop-running group. An empty ArrStation also gives zero and so also
                        // stops the run.
                        if (ArrStation.Count(ic => ic.Parameter.StationTank != CommonEnum.StationEnum.Empty) == 0)
                        {
                            logs = new ArrayList();
                            logs.Add("称位中无计量桶，称量结束");
                            new Common.Log().WriteReadmeLog(logs);
                            logs = new ArrayList();
                            logs.Add("系统启动旗标复位");
                            new Common.Log().WriteReadmeLog(logs);
                            GroupStopRunning.AsyncWrite(GroupStopRunning.Devices);
                        }
                        else
                        {
                            logs = new ArrayList();
                            logs.Add("称位中有称量的桶");
                            logs.Add("执行所有磅秤归零");
                            new Common.Log().WriteReadmeLog(logs);
                            // CurrentStep is set before Action is called, so StationAction already
                            // reports the zeroing step while that step runs. The second argument
                            // is true only when the handshake reported a nonzero client.
                            StationAction.CurrentStep = CommonEnum.ActionSteps.Testing_01_Zero;
                            StationAction.Action(CommonEnum.ActionSteps.Testing_01_Zero, HandShakeClient != 0);
                        }
                    }
                }
                else if (SystemState.CalibratingScaleNO != 0)
                {
                    ConveyorHandShakeComplete();
                }
                else
                {
                    logs = new ArrayList();
                    logs.Add("手动进桶");
                    new Common.Log().WriteReadmeLog(logs);
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 工站警报变化时赋值到CommonList
        /// </summary>
        private void Stations_AlarmValueChange(int Number, int AttributeIndex, bool Value)
        {
            try
            {
                // Builds a lightweight Device only to pass to the light-alarm list. The Type is
                // the station number padded to two digits, so station 5 gives "Station05" and
                // station 12 gives "Station12", and a true flag becomes "1".
                AlarmMsg.LightAlarmsChange(new Device() { Value = Value ? "1" : "0", ClientHandle = AttributeIndex, Type = String.Format("Station{0:00}", Number) });
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 计量桶警报变化赋值到CommonList
        /// </summary>
        /// <param name="TankNo"></param>
        /// <param name="AttributeIndex"></param>
        /// <param name="Value"></param>
        private void Tanks_AlarmValueChange(int TankNo, int AttributeIndex, bool Value)
        {
            try
            {
                // Same mapping as for stations, but keyed by tank: tank 3 with attribute 7 raised
                // becomes Type "Tank03", ClientHandle 7, Value "1".
                AlarmMsg.LightAlarmsChange(new Device() { Value = Value ? "1" : "0", ClientHandle = AttributeIndex, Type = String.Format("Tank{0:00}", TankNo) });
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Forwards a language switch to the alarm message list. The null check lets this be called
        /// before AlarmMsg exists without raising an error.
        /// </summary>
        public void ChangeLanguage()
        {
            try
            {
                if (AlarmMsg != null)
                {
                    AlarmMsg.ChangeLanguage();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Reset is the first stage of a three-stage chain. It clears local state and writes the
        /// reset group. The write-completion handler then calls OnReset and Restart, and the
        /// restart handshake's completion sets ResetComplete again, so ResetComplete stays false
        /// for the whole chain.
        /// </summary>
        public void Reset()
        {
            try
            {
                // Clears the isAction flags of all three action sequences before their steps are
                // set back to Default.
                StationAction.isAction = false;
                TotalStationAction.isAction = false;
                DebugLockingAction.isAction = false;
                SystemState.ResetComplete = false;
                ArrayList logs = new ArrayList();
                logs.Add("点击复位按钮");
                new Common.Log().WriteReadmeLog(logs);
                StationAction.CurrentStep = CommonEnum.ActionSteps.Default;
                TotalStationAction.CurrentStep = CommonEnum.ActionSteps.Default;
                DebugLockingAction.CurrentStep = CommonEnum.ActionSteps.Default;
                SystemState.CurrentTotalStep = CommonEnum.ActionSteps.Default;
                // Only the local copies of these outputs are cleared here. The values seen from
                // the devices are refreshed from Redis by GroupOutputStateRealTime on the next
                // polled pass.
                WriteOutputState.UpDown = false;
                WriteOutputState.DebugLockingValve = false;
                WriteOutputState.ConveyerValve = false;
                WriteOutputState.TotalCheckIntoLockingValve = false;
                WriteOutputState.TotalCheckLockingValve = false;
                WriteOutputState.CheckUpDown = false;
                SystemState.CalibratingScaleNO = 0;
                SystemState.ManualScaleNO = 0;

                SystemState.CalibratingScale = false;
                // Scale number 0 stands for no scale selected, matching CalibratingScaleNO and
                // ManualScaleNO being zeroed above.
                CalibratingScale.ScaleNo(0);
                TotalCheckStationParameter.Dispose();
                calibratingModels.Clear();
                calibrationModels.Clear();

                // Every station resets its own state before the reset group is written, so the
                // devices are reset only after all local state is cleared.
                foreach (Station item in ArrStation)
                {
                    item.Reset();
                }
                GroupReset.AsyncWrite(GroupReset.Devices);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }

        }

        /// <summary>
        /// Runs OnReset before Restart, so a subclass's reset work is done before the restart
        /// handshake begins.
        /// </summary>
        private void GroupReset_AsyncWriteComplete(List<Device> ItemValues, object requestHandle)
        {
            OnReset();
            Restart();
        }

        /// <summary>
        /// Empty hook that subclasses can override to add their own reset work; it is called once
        /// per completed reset group write.
        /// </summary>
        protected virtual void OnReset() { }

        /// <summary>
        /// Starts the restart handshake. The work order state is updated and ResetComplete is set
        /// in RestartHandShake_DeviceActionComplete, not here.
        /// </summary>
        public void Restart()
        {
            RestartHandShake.DeviceAction();
        }

        private void RestartHandShake_DeviceActionComplete(int HandShakeClient)
        {
            // Passes an empty work order number and state 1 to UpdateWorkOrderState, then marks
            // the reset as done so anything waiting on ResetComplete may go on.
            UpdateWorkOrderState("", 1);
            SystemState.ResetComplete = true;            
        }

        /// <summary>
        /// 循环读取系统状态
        /// </summary>
        /// <param name="obj"></param>
        private void ReadSystemState(object obj)
        {
            try
            {
                // The first call, with Init true, only records the current batch-change action as
                // a baseline, so a value already in Redis at start-up does not trigger a batch
                // update.
                FromUpdateBatch(true);
                // Never exits; one exception inside a pass is logged by the inner catch and the
                // loop goes on after the sleep.
                while (true)
                {
                    try
                    {
                        // ReadSystemNum cycles 1, 2, 3, then resets to 0 and increments back to 1.
                        // Starting from 1, a pass runs the slow group reads, the next two skip
                        // them, and the fourth runs them again, so these groups refresh about
                        // every third 100 ms pass.
                        if (ReadSystemNum == 1)
                        {
                            GroupOutputStateRealTime();
                            GroupAlarmRealTime();
                            GroupPropertyParameterRealTime();
                            FromUpdateBatch(false);
                            GroupScanBarcodeRealTime();
                        }
                        if (ReadSystemNum > 2)
                        {
                            ReadSystemNum = 0;
                        }
                        ReadSystemNum++;
                        // Inputs are read on every pass, outside the counter check, because they
                        // carry the emergency stop and sensor flags.
                        GroupInputStateRealTime();
                    }
                    catch(Exception ex)
                    {
                        Common.Log.GetIns().WriteErrorLog(ex);
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Each device in GInputStates is mapped by its ClientHandle to one InputState flag. The
        /// value is read from the Redis hash "H" plus the device key under the field "Value".
        /// Unknown handles fall through the switch and are ignored.
        /// </summary>
        private void GroupInputStateRealTime()
        {
            try {
                if(GInputStates!=null)
                {
                    foreach (var itemValue in GInputStates.Devices)
                    {
                        switch ((CommonEnum.InputStateEnum)itemValue.ClientHandle)
                        {
                            case CommonEnum.InputStateEnum.Scram:
                                // The emergency stop is the one input that is true on "0" rather
                                // than "1", and it is copied into both SystemState and InputState.
                                SystemState.Scram = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "0";
                                InputState.Scram = SystemState.Scram;
                                break;
                            case CommonEnum.InputStateEnum.ReleaseAlarm:
                                InputState.ReleaseAlarm = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.HeapSensor:
                                InputState.HeapSensor = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.LockingSensor:
                                InputState.LockingSensor = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.ShiftingSensor:
                                InputState.ShiftingSensor = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.InPlaceSensor:
                                InputState.InPlaceSensor = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.RiseConfirm:
                                InputState.RiseConfirm = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.DeclineConfirm:
                                InputState.DeclineConfirm = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.DebugLockingSensor:
                                InputState.DebugLockingSensor = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.DebugPassConfirm:
                                InputState.DebugPassConfirm = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.CheckRiseConfirm:
                                InputState.CheckRiseConfirm = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.ConveyerMotorOverload:
                                InputState.ConveyerMotorOverload = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.RollerMotorOverload_1:
                                InputState.RollerMotorOverload_1 = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.RollerMotorOverload_2:
                                InputState.RollerMotorOverload_2 = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.CheckDeclineConfirm:
                                InputState.CheckDeclineConfirm = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.OutputBarrelHeapSensor:
                                InputState.OutputBarrelHeapSensor = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.DebugHeapSensor:
                                InputState.DebugHeapSensor = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.SmallWeightConfirm:
                                InputState.SmallWeightConfirm = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.PrintBarcode:
                                InputState.PrintBarcode = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.InputStateEnum.RemoveAlarm:
                                // Edge detection: RemoveAlarm() runs only when the input goes from
                                // false to true, because the old value is compared before
                                // InputState is updated. Holding the input at "1" across passes
                                // therefore clears alarms once.
                                bool RemoveAlarm = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                if (RemoveAlarm && !InputState.RemoveAlarm)
                                {
                                    this.RemoveAlarm();
                                }
                                InputState.RemoveAlarm = RemoveAlarm;
                                break;
                            case CommonEnum.InputStateEnum.UnderPressure:
                                InputState.UnderPressure = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Mirrors the device output states from Redis into OutputState in the same way as the
        /// inputs, where only "1" counts as on.
        /// </summary>
        private void GroupOutputStateRealTime()
        {
            try {
                if(GOutputStates!=null)
                {
                    foreach (var itemValue in GOutputStates.Devices)
                    {
                        switch ((CommonEnum.OutputStateEnum)itemValue.ClientHandle)
                        {
                            case CommonEnum.OutputStateEnum.PrecipitronRun:
                                OutputState.PrecipitronRun= redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.ConveyerRun:
                                OutputState.ConveyerRun = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.RollerRun_1:
                                OutputState.RollerRun_1 = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.RollerRun_2:
                                OutputState.RollerRun_2 = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.UpDown:
                                OutputState.UpDown = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.PrecipitronValve:
                                OutputState.PrecipitronValve = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.PrecipitronBackValveRun:
                                OutputState.PrecipitronBackValveRun = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.LockingValve:
                                OutputState.LockingValve = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.DebugLockingValve:
                                OutputState.DebugLockingValve = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.ConveyerValve:
                                OutputState.ConveyerValve = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.CautionLight:
                                OutputState.CautionLight = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.WarningIndicator:
                                OutputState.WarningIndicator = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.WeightConfirmIndicate:
                                OutputState.WeightConfirmIndicate = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.Pause:
                                // The Pause output is stored on SystemState rather than on
                                // OutputState.
                                SystemState.Pause = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.BucketDetection:
                                OutputState.BucketDetection = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.TotalCheckIntoLockingValve:
                                OutputState.TotalCheckIntoLockingValve = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.TotalCheckLockingValve:
                                OutputState.TotalCheckLockingValve = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.OutputStateEnum.CheckUpDown:
                                OutputState.CheckUpDown = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// An alarm is handled only when its Redis value is not blank and differs from the value
        /// cached on the device. The cache is updated first, so each change is passed to the alarm
        /// list and to AddAlarm once, and a missing or blank value never replaces the cached one.
        /// </summary>
        private void GroupAlarmRealTime()
        {
            try
            {
                if (GAlarms != null)
                {
                    foreach (var itemValue in GAlarms.Devices)
                    {
                        string Value = redisDbEx.GetHashValue("H"+itemValue.Key, "Value");
                        if(!string.IsNullOrWhiteSpace(Value)&&!Value.Equals(itemValue.Value))
                        {
                            itemValue.Value = Value;
                            AlarmMsg.AlarmChange(itemValue);
                            AddAlarm(itemValue);
                        }
                      
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged with the extra argument 0, unlike the one-argument calls
                // used elsewhere in this class.
                Common.Log.GetIns().WriteErrorLog(ex, 0);
            }
        }

        /// <summary>
        /// Watches the "Action" field of the RealTimeWorkOrder hash in redisDb14 as a change
        /// marker. With Init true it only stores the value. Later calls act only when the stored
        /// value differs from the one just read.
        /// </summary>
        private void FromUpdateBatch(bool Init)
        {
            try
            {
                string action = redisDb14.GetHashValue("RealTimeWorkOrder", "Action");
                if (Init)
                {
                    SystemState.FormUpdateBatch = action;
                }
                else
                {
                    if (SystemState.FormUpdateBatch != action)
                    {
                        // Applies the target batch only when it is all digits and a work order is
                        // loaded. For example "12" gives UpdateWorkOrderBatch(12), while "12a" or
                        // a blank value is skipped.
                        string TargetBatchNum = redisDb14.GetHashValue("RealTimeWorkOrder", "TargetBatchNum");
                        Regex Pattern = new Regex(@"^[0-9]+$");
                        if (!string.IsNullOrWhiteSpace(TargetBatchNum) && Pattern.Match(TargetBatchNum).Success && !string.IsNullOrWhiteSpace(CurrentWorkOrder.WorkOrderNo))
                        {
                            // int.Parse throws on a digit string beyond int range. The catch below
                            // then logs it, and the baseline on the next line is not updated.
                            UpdateWorkOrderBatch(int.Parse(TargetBatchNum));
                        }
                        // The baseline is updated even when the target was rejected, so each
                        // change of Action is handled at most once.
                        SystemState.FormUpdateBatch = action;
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Reads run mode flags and numeric limits into SystemState. Flags are true only on "1".
        /// Numbers are stored in Redis as scaled integers and divided by ten to the power of the
        /// device's DecimalDigit.
        /// </summary>
        private void GroupPropertyParameterRealTime()
        {
            try {
                if(GPropertyParameters!=null)
                {
                    foreach (var itemValue in GPropertyParameters.Devices)
                    {
                        switch ((CommonEnum.PropertyParameterEnum)itemValue.ClientHandle)
                        {
                            case CommonEnum.PropertyParameterEnum.Running:
                                SystemState.Running = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.PropertyParameterEnum.AM:
                                SystemState.AM = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";
                                break;
                            case CommonEnum.PropertyParameterEnum.EmptyRun:
                                SystemState.EmptyRun = redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") == "1";

                                break;
                            case CommonEnum.PropertyParameterEnum.MeteringStabilityTime:
                                // A missing value is read as "0". Otherwise, for example, raw
                                // "1250" with DecimalDigit 2 gives 1250 / 100 = 12.5. A
                                // non-numeric string makes double.Parse throw, and that stops the
                                // remaining parameters for this pass.
                                SystemState.MeteringStabilityTime = double.Parse(redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") ?? "0") / Math.Pow(10, itemValue.DecimalDigit);
                                break;
                            case CommonEnum.PropertyParameterEnum.BucketCeiling:
                                SystemState.BucketCeiling = double.Parse(redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") ?? "0") / Math.Pow(10, itemValue.DecimalDigit);
                                break;
                            case CommonEnum.PropertyParameterEnum.BucketFloor:
                                SystemState.BucketFloor = double.Parse(redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") ?? "0") / Math.Pow(10, itemValue.DecimalDigit);
                                break;
                            case CommonEnum.PropertyParameterEnum.Zero:
                                SystemState.Zero = double.Parse(redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") ?? "0") / Math.Pow(10, itemValue.DecimalDigit);
                                break;
                            case CommonEnum.PropertyParameterEnum.ScaleToleranceCeiling:
                                SystemState.ScaleToleranceCeiling = double.Parse(redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") ?? "0") / Math.Pow(10, itemValue.DecimalDigit);
                                break;
                            case CommonEnum.PropertyParameterEnum.ScaleToleranceFloor:
                                SystemState.ScaleToleranceFloor = double.Parse(redisDbEx.GetHashValue($"H{itemValue.Key}", "Value") ?? "0") / Math.Pow(10, itemValue.DecimalDigit);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Only the device with ClientHandle 1 is examined. As with alarms, it is handled only when
        /// its Redis value is not blank and differs from the cached value.
        /// </summary>
        private void GroupScanBarcodeRealTime()
        {
            try
            {
                if (GScanBarcodes != null)
                {
                    foreach (var itemValue in GScanBarcodes.Devices)
                    {
                        if (itemValue.ClientHandle == 1)
                        {
                            string Value = redisDbEx.GetHashValue("H" + itemValue.Key, "Value");
                            if (!string.IsNullOrWhiteSpace(Value) && !Value.Equals(itemValue.Value))
                            {
                                itemValue.Value = Value;
                                Regex Pattern = new Regex(@"^[0-9]+$");
                                // Non-numeric values are cached but raise no light alarm. A
                                // numeric value above 90 sets the ScanBarcode light alarm, so "95"
                                // gives "1" while "90" and "12" give "0".
                                if (Pattern.Match(Value).Success)
                                {
                                    AlarmMsg.LightAlarmsChange(new Device() { Value = int.Parse(Value) > 90 ? "1" : "0", ClientHandle = itemValue.ClientHandle, Type = "ScanBarcode" });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, 0);
            }
        }

        /// <summary>
        /// 寄存器寫入完成
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        private void GroupStopRunning_AsyncWriteComplete(List<Device> ItemValues, object requestHandle)
        {
            try
            {
                // Only logs that the stop-running write went through. The Running flag itself
                // comes back through the property-parameter poll.
                ArrayList logs = new ArrayList();
                logs.Add("系统启动旗标复位成功");
                new Common.Log().WriteReadmeLog(logs);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 寄存器寫入完成
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        private void GroupRunning_AsyncWriteComplete(List<Device> ItemValues, object requestHandle)
        {
            try
            {
                // After the Running flag is written, a batch is added for the current work order
                // as a MeasuringTank, and the first barrel-entry step starts.
                ArrayList logs = new ArrayList();
                logs.Add("启动旗标Running成功");
                new Common.Log().WriteReadmeLog(logs);
                AddBatch(CurrentWorkOrder, CommonEnum.StationEnum.MeasuringTank);
                logs = new ArrayList();
                logs.Add("执行第一次进桶交握");
                new Common.Log().WriteReadmeLog(logs);
                StationAction.CurrentStep = CommonEnum.ActionSteps.FirstIntoBarrelJudge;
                StationAction.Action(CommonEnum.ActionSteps.FirstIntoBarrelJudge, false);
                // Stored barcodes are cleared after the first step has been started, so the new
                // run begins with empty barcode slots.
                foreach(var barcode in BarcodeSchedules)
                {
                    barcode.Barcode = "";
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void GroupPause_AsyncWriteComplete(List<Device> ItemValues, object requestHandle)
        {
            try
            {
                ArrayList logs = new ArrayList();
                logs.Add("暂停写入成功");
                new Common.Log().WriteReadmeLog(logs);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void DebugLockingTime_TimeElapsedComplete()
        {
            try
            {
                // When the debug-locking timer runs out, StationAction moves to
                // DebugLockingComplete, with CurrentStep set before Action as elsewhere.
                StationAction.CurrentStep = CommonEnum.ActionSteps.DebugLockingComplete;
                StationAction.Action(CommonEnum.ActionSteps.DebugLockingComplete, false);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void TotalCheckDebugLockingTime_TimeElapsedComplete()
        {
            try
            {
                // The total-check timer drives DebugLockingAction, a separate sequence from
                // StationAction, so the two locking timers advance different actions.
                DebugLockingAction.CurrentStep = CommonEnum.ActionSteps.TotalCheckDebugLockingComplete;
                DebugLockingAction.Action(CommonEnum.ActionSteps.TotalCheckDebugLockingComplete, false);

            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 更新工单批次
        /// </summary>
        /// <param name="WorkOrder"></param>
        /// <param name="Batch"></param>
        public void UpdateWorkOrder(string WorkOrder, int Batch)
        {
            // Database errors are logged with the Database log type and not passed on, so a caller
            // cannot tell that the update failed.
            try
            {
                dboWorkOrder.UpdateWorkOrder(WorkOrder, Batch);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Database);
            }
        }

        public void UpdateJumpState(string WorkOrderNo, string jWorkOrderNo)
        {
            try
            {
                // Passes both work order numbers to dboWorkOrder unchanged; failures are only
                // logged.
                dboWorkOrder.UpdateJumpState(WorkOrderNo, jWorkOrderNo);
               
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Database);
            }
        }

        public string GetJumpWorkOrderNo()
        {
            try
            {
                // On a database error this returns an empty string, so an empty result stands both
                // for no jump order and for a failed lookup.
                return dboWorkOrder.GetJumpWorkOrderNo();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Database);
                return "";
            }
        }

        public bool CanJumpOrderQueue()
        {
            try
            {
                // On a database error this returns false, so a failed check blocks a queue jump.
                return dboWorkOrder.CanJumpOrderQueue();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Database);
                return false;
            }
        }

        /// <summary>
        /// 获取当前工单号和生产批次
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="CurrentBatch"></param>
        public void GetCurrentWorkOrder(ref string WorkOrderNo, ref int CurrentBatch)
        {
            try
            {
                // A null CurrentWorkOrder gives "" and 0. The same defaults are set in the catch,
                // so both ref values are always assigned.
                if (CurrentWorkOrder != null)
                {
                    WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    CurrentBatch = CurrentWorkOrder.CurrentBatch;
                }
                else
                {
                    WorkOrderNo = "";
                    CurrentBatch = 0;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
                WorkOrderNo = "";
                CurrentBatch = 0;
            }
        }

        /// <summary>
        /// 工单批次Batch是否已换  false:为更新完
        /// </summary>
        /// <param name="WorkOrderEnd">工单批次是否结束：true结束，false批次在更新</param>
        /// <returns>当前生产批次</returns>       
        public int UpdateWorkOrderBatch(bool WorkOrderEnd)
        {
            try
            {
                // Returns 0 without changes when no work order is loaded or its number is blank.
                if (CurrentWorkOrder != null && !string.IsNullOrWhiteSpace(CurrentWorkOrder.WorkOrderNo))
                {
                    using (BackgroundWorker worker = new BackgroundWorker())
                    {
                        worker.DoWork += (send, args) =>
                        {
                            try
                            {
                                // With WorkOrderEnd true, the target Batch is brought down to
                                // CurrentBatch so the order ends there, and FinishBatch is always
                                // set to CurrentBatch. For example, with CurrentBatch 3 and Batch
                                // 5: true gives Batch 3, FinishBatch 3; false leaves Batch 5 and
                                // sets FinishBatch 3.
                                if (WorkOrderEnd)
                                {
                                    CurrentWorkOrder.Batch = CurrentWorkOrder.CurrentBatch;
                                }
                                CurrentWorkOrder.FinishBatch = CurrentWorkOrder.CurrentBatch;
                                // Only stations holding a MeasuringTank of this same work order
                                // are updated. Other orders' tanks and empty stations keep their
                                // values.
                                for (int i = 0; i < ArrStation.Length; i++)
                                {
                                    if (ArrStation[i].Parameter.StationTank == CommonEnum.StationEnum.MeasuringTank && ArrStation[i].Parameter.WorkOrderNo == CurrentWorkOrder.WorkOrderNo)
                                    {
                                        if (WorkOrderEnd)
                                        {
                                            ArrStation[i].Parameter.Batch = CurrentWorkOrder.CurrentBatch;
                                        }
                                        ArrStation[i].Parameter.FinishBatch = CurrentWorkOrder.CurrentBatch;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Common.Log.GetIns().WriteErrorLog(ex);
                            }
                        };
                        worker.RunWorkerCompleted += (send, args) =>
                        {
                            worker.Dispose();
                        };
                        worker.RunWorkerAsync();
                    }

                    // The returned value is read right after RunWorkerAsync, while the counters
                    // may still be updated on the worker thread.
                    return CurrentWorkOrder.CurrentBatch;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
                return 0;
            }
        }

        /// <summary>
        /// 外部编辑工单批次Batch
        /// </summary>
        /// <param name="Batch">工单批次</param>
        public void UpdateWorkOrderBatch(int Batch)
        {
            try
            {
                if (CurrentWorkOrder != null && !string.IsNullOrWhiteSpace(CurrentWorkOrder.WorkOrderNo))
                {
                    using (BackgroundWorker worker = new BackgroundWorker())
                    {
                        // Unlike the bool overload, this sets both the target Batch and
                        // FinishBatch to the given value. It is called, for example, when
                        // FromUpdateBatch sees a new numeric TargetBatchNum.
                        worker.DoWork += (send, args) =>
                        {
                            try
                            {
                                CurrentWorkOrder.Batch = Batch;
                                CurrentWorkOrder.FinishBatch = Batch;
                                for (int i = 0; i < ArrStation.Length; i++)
                                {
                                    // Uses the same station filter as the other overload: only
                                    // this order's MeasuringTank stations take the new batch
                                    // values.
                                    if (ArrStation[i].Parameter.StationTank == CommonEnum.StationEnum.MeasuringTank && ArrStation[i].Parameter.WorkOrderNo == CurrentWorkOrder.WorkOrderNo)
                                    {
                                        ArrStation[i].Parameter.Batch = Batch;
                                        ArrStation[i].Parameter.FinishBatch = Batch;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Common.Log.GetIns().WriteErrorLog(ex);
                            }
                        };
                        worker.RunWorkerCompleted += (send, args) =>
                        {
                            worker.Dispose();
                        };
                        worker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

    }
}
