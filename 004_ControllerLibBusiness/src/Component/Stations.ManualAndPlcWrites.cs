/*
 * Moves control values between this class's in-memory state and Redis hash keys that stand for PLC
 * devices, in both directions. WriteThread loops forever with a 30 ms pause per pass. On each pass
 * it writes the desired (Write-side) value of each output, hopper, station and PC-alarm device,
 * but only when that value differs from the last value read back. ReadStationTankState loops the
 * same way and refreshes those read-back values, so a hopper setting is re-sent every pass until
 * the read-back matches. The manual commands (AM, barrel entry, conveyor, scale raise/lower, alarm
 * clearing) only set desired values, reset state or call handshake and action objects; the write
 * loop carries the values onward.
 */
using Common;
using ControllerLib.Business.Convert;
using ControllerLib.Business.Model;
using RedisService.DeviceItem;
using RedisService.Redis;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using ControllerLib.Business.Model.CommonEnum;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// 料斗信息类
    /// </summary>
    public partial class Stations
    {
        /// <summary>
        /// Puts the line back to an idle state. It clears the desired output bits, calibration
        /// numbers, action flags and steps, drops calibration data, resets each station, and then
        /// writes every GroupAM device.
        /// </summary>
        public void AM()
        {
            try
            {
                // Returns at once while SystemState.Running is true, so a running sequence is left
                // untouched and nothing below is reset.
                if (SystemState.Running)
                {
                    return;
                }
                // Only the desired side is cleared here. WriteThread sends each bit on its next
                // pass, and only when the bit's OutputState differs from the new false value.
                WriteOutputState.UpDown = false;//称位上升
                WriteOutputState.DebugLockingValve = false;//调试锁门阀 
                WriteOutputState.ConveyerValve = false;//进斗阀
                WriteOutputState.TotalCheckIntoLockingValve = false;
                WriteOutputState.TotalCheckLockingValve = false;
                WriteOutputState.CheckUpDown = false;//总称料位的上升

                // Calibration and manual scale selection, the three action objects and the total
                // step all go back to zero, false or ActionSteps.Default. After this call none of
                // them holds a step from before the reset.
                SystemState.CalibratingScaleNO = 0;
                SystemState.ManualScaleNO = 0;
                SystemState.CalibratingScale = false;
                StationAction.isAction = false;
                TotalStationAction.isAction = false;
                DebugLockingAction.isAction = false;
                StationAction.CurrentStep = ActionSteps.Default;
                TotalStationAction.CurrentStep = ActionSteps.Default;
                DebugLockingAction.CurrentStep = ActionSteps.Default;

                SystemState.CurrentTotalStep = ActionSteps.Default;

                // If TotalCheckStationParameter is null this call throws. The catch below logs it,
                // and the calibration clearing, station resets and GroupAM write that follow do
                // not run.
                TotalCheckStationParameter.Dispose();
                #region 清除标定数据
                calibratingModels.Clear();
                #endregion

                #region 称位初始化
                // Every station, empty scales included, has Reset called; RemoveAlarm, by
                // contrast, skips empty scales.
                foreach (var station in ArrStation)
                {
                    station.Reset();
                }
                #endregion
                #region PLC初始化
                #region 下位机及组态 服务
                //开关机 PLC
                var GroupReset = GroupAM.Devices;
                // Every device in the group gets the same value: "0" when SystemState.AM is set,
                // "1" when it is not. Example: with AM true, each GroupAM device is sent "0".
                GroupReset.ForEach(v =>
                {
                    v.Value = SystemState.AM ? "0" : "1";
                });
                // The values set on the device list above are what AsyncWrite sends. This write
                // goes through a device group rather than the redisDbEx/redisTIEx calls used
                // elsewhere in the file.
                GroupAM.AsyncWrite(GroupReset);
                #endregion
                #endregion
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e);
            }

        }
        private void GroupAM_AsyncWriteComplete(List<Device> ItemValues, object requestHandle)
        {

            
        }
        #region 解除报警
        /// <summary>
        /// 解除报警
        /// </summary>
        private void RemoveAlarm()
        {
            try
            {
                // The clearing runs on a BackgroundWorker thread, so the caller returns before any
                // alarm is cleared. An exception thrown inside DoWork is passed by
                // BackgroundWorker to RunWorkerCompleted in args.Error, not to the catch below.
                // That catch only covers creating and starting the worker.
                using (BackgroundWorker bg = new BackgroundWorker())
                {
                    bg.DoWork += (send, args) =>
                    { 
                        //开始异步执行
                        //清除称位上超差信息

                        foreach (var station in ArrStation)
                        {
                            // Empty scales are skipped, so their RemoveAlarm is never called from
                            // here.
                            if (!station.Parameter.EmptyScale)
                            {
                                station.RemoveAlarm();
                            }
                        }
                        // Clearing the write-side flag is enough. When MachineAttribute.TotalCheck
                        // is set, SetGroupSetStation sees it differ from
                        // ReadStationAttribute.ReweighingOverproof and writes "0" to the
                        // ReviewOverproof device. The null check keeps a line without a
                        // total-check station from throwing on the worker thread.
                        if (TotalCheckStationParameter != null && TotalCheckStationParameter.WriteStationAttribute.ReweighingOverproof)
                        {
                            TotalCheckStationParameter.WriteStationAttribute.ReweighingOverproof = false;
                        }
                    };
                    // Runs once DoWork has ended, whether it finished normally or threw, and
                    // disposes the worker.
                    bg.RunWorkerCompleted += (send, args) =>
                    {
                        bg.Dispose();
                    };
                    bg.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e);
            }
        }

        #endregion
        #region 进斗
        /// <summary>
        /// 进斗
        /// </summary>
        /// <param name="first">第一斗</param>
        public void MIntoBarrel(bool first)
        {
            try
            {
                // No barrel entry starts while SystemState.AM or SystemState.Scram is set; the
                // call returns without logging anything.
                if (SystemState.AM || SystemState.Scram)
                {
                    return;
                }
                // The handshake runs only while the DeclineConfirm input is set, the same input
                // ScaleUpDown takes as the scale being down. Otherwise the request is dropped with
                // no log.
                if (InputState.DeclineConfirm)//输入点报文
                {
                    // first picks which handshake object is triggered: FirstIntoBarrelHandShake
                    // for the first barrel, IntoBarrelHandShake for each later one. Both get
                    // DeviceAction(0).
                    if (first)
                    {
                        FirstIntoBarrelHandShake.DeviceAction(0);
                    }
                    else
                    {
                        IntoBarrelHandShake.DeviceAction(0);
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e);
            }

        }
        #endregion
        #region 输送机
        /// <summary>
        /// 输送机
        /// </summary>
        public void MConveyor()
        {
            try
            {
                // Same guard as MIntoBarrel: nothing happens while SystemState.AM or
                // SystemState.Scram is set.
                if (SystemState.AM || SystemState.Scram)
                {
                    return;
                }
                // As in MIntoBarrel, the conveyor handshake fires only with DeclineConfirm set;
                // there is no first/later split here.
                if (InputState.DeclineConfirm)//输入点报文
                {
                    ConveyorHandShake.DeviceAction(0);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e);
            }

        }
        #endregion
        #region 称位上升
        /// <summary>
        /// 称位上升
        /// </summary>
        public void ScaleUpDown()
        {
            try
            {
                // Same AM/Scram guard as the other manual commands.
                if (SystemState.AM || SystemState.Scram)
                {
                    return;
                }
                // This toggles the scale position. If the scale is confirmed up, it is lowered;
                // otherwise, if it is confirmed down, it is raised.
                if (InputState.RiseConfirm)//输入点报文
                {
                    // RiseConfirm is tested first, so if both inputs are set the scale is lowered.
                    // With neither set, the call does nothing and writes no log.
                    var log = new ArrayList();
                    log.Add("执行称位下降");
                    new Log().WriteReadmeLog(log, Log.LogType.Attention, "Station");
                    // CurrentStep is set before Action is called, so the step value already names
                    // the requested move while Action runs.
                    StationAction.CurrentStep = ActionSteps.ScaleDown;
                    StationAction.Action(ActionSteps.ScaleDown, false);
                }
                else if (InputState.DeclineConfirm)//输入点报文
                {
                    var log = new ArrayList();
                    log.Add("执行称位上升");
                    new Log().WriteReadmeLog(log, Log.LogType.Attention, "Station");
                    StationAction.CurrentStep = ActionSteps.ScaleUp;
                    StationAction.Action(ActionSteps.ScaleUp, false);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e);
            }

        }
        #endregion

        #region PLC写入组
        /// <summary>
        /// Endless write loop whose signature fits ParameterizedThreadStart. Each pass pushes the
        /// output bits, then hopper settings, then station settings, then the PC alarm light, and
        /// then sleeps 30 ms; the loop never leaves on its own.
        /// </summary>
        private void WriteThread(object obj)
        {
            try
            {
                while (true)
                {
                    // This inner try logs an error in one pass and lets the loop go on to the next
                    // pass. The outer catch is reached only by an exception thrown outside it.
                    try
                    {
                        // times is the current DateTime.Now in whole milliseconds since the Unix
                        // epoch. Every device written in this pass gets the same stamp.
                        TimeSpan ts = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                        long times = (long)ts.TotalMilliseconds;
                        #region 输出点写入
                        if (GOutputStates != null)
                        {
                            foreach (Device device in GOutputStates.Devices)
                            {
                                // ClientHandle is cast to OutputStateEnum to tell the devices
                                // apart. A handle that matches no listed case falls to default and
                                // is not written.
                                switch ((OutputStateEnum)device.ClientHandle)
                                {
                                    case OutputStateEnum.UpDown:
                                        // A bit is written only when the desired WriteOutputState
                                        // value differs from OutputState, so an unchanged bit
                                        // costs no Redis writes. Example: desired UpDown false
                                        // with OutputState.UpDown true writes "0".
                                        if (WriteOutputState.UpDown != OutputState.UpDown)
                                        {
                                            // Each write is three calls. The desired value goes
                                            // into the WriteValue field of hash H<key>, then come
                                            // two string updates on the plain key, one carrying
                                            // times and one carrying "1". Every WriteValue write
                                            // in this file uses this same pattern.
                                            redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", WriteOutputState.UpDown ? "1" : "0");
                                            redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                            redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                        }
                                        break;
                                    case OutputStateEnum.DebugLockingValve:
                                        if (WriteOutputState.DebugLockingValve != OutputState.DebugLockingValve)
                                        {
                                            redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", WriteOutputState.DebugLockingValve ? "1" : "0");
                                            redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                            redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                        }
                                        break;
                                    case OutputStateEnum.ConveyerValve:
                                        if (WriteOutputState.ConveyerValve != OutputState.ConveyerValve)
                                        {
                                            redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", WriteOutputState.ConveyerValve ? "1" : "0");
                                            redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                            redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                        }
                                        break;
                                    case OutputStateEnum.BucketDetection:
                                        if (WriteOutputState.BucketDetection != OutputState.BucketDetection)
                                        {
                                            redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", WriteOutputState.BucketDetection ? "1" : "0");
                                            redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                            redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                        }
                                        break;
                                    case OutputStateEnum.CheckUpDown:
                                        // CheckUpDown is written only on lines with
                                        // MachineAttribute.TotalCheck set; on other lines a
                                        // difference is ignored.
                                        if (MachineAttribute.TotalCheck && WriteOutputState.CheckUpDown != OutputState.CheckUpDown)
                                        {
                                            redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", WriteOutputState.CheckUpDown ? "1" : "0");
                                            redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                            redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        #endregion
                        #region 料斗控制参数设置PLC
                        // These three run after the output bits in the same pass. Each catches its
                        // own exceptions, so a failure in one does not stop the others.
                        SetGroupSetBucket();
                        #endregion
                        #region 称位参数
                        SetGroupSetStation();

                        #endregion
                        #region PC写入组
                        SetGroupSetPCAlarm();
                        #endregion
                    }
                    catch (Exception exception)
                    {
                        Log.GetIns().WriteErrorLog(exception);
                    }
                    // The 30 ms pause caps the rate at about 33 passes a second, and fewer when
                    // the Redis calls take time.
                    System.Threading.Thread.Sleep(30);

                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception);
            }
        }
        /// <summary>
        /// Sends a new frequency for station Number to the HI_&lt;Number&gt;_HZ hash and then sets
        /// that hash's WriteFlag to "1". Frequency is multiplied by 100 first, so 50 becomes
        /// "5000".
        /// </summary>
        private void Stations_FrequencyFlagChange(int Number, int Frequency, bool isWrite)
        {
            try
            {
                redisTIEx.UpdateHashValue($"HI_{Number}_HZ", "NewValue", (Frequency * 100).ToString());
                redisTIEx.UpdateHashValue($"HI_{Number}_HZ", "WriteFlag", "1");//通知PLC 写新的给变频器PLC

            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception);
            }
        }
        /// <summary>
        /// 料斗写入信息
        /// </summary>
        private void SetGroupSetBucket()
        {
            try
            {
                // With TankControls null nothing is written. Otherwise every device of every
                // TankControl is matched by Name, and names without a case are skipped.
                if (TankControls != null)
                {
                    //Updata
                    TimeSpan ts = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                    long times = (long)ts.TotalMilliseconds;
                    foreach (TankControl model in TankControls)
                    {
                        foreach (Device device in model.Devices)
                        {
                            switch (device.Name)
                            {
                                case "BigRun":
                                    // Each case compares the value last read back into
                                    // ReadControlAddress (filled by GetGroupSetBucket) with the
                                    // desired WriteControlAddress value, and writes only on a
                                    // difference. The read loop keeps refreshing the read side, so
                                    // the same write is sent again each pass until the device's
                                    // Value in Redis holds the new value.
                                    if (model.ReadControlAddress.Run == model.WriteControlAddress.Run) break;
                                    // Booleans go out as "1" or "0", the same text
                                    // GetGroupSetBucket tests for when it reads the value back.
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", model.WriteControlAddress.Run ? "1" : "0");
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                case "SmallRun":
                                    if (model.ReadControlAddress.SmallRun == model.WriteControlAddress.SmallRun) break;
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", model.WriteControlAddress.SmallRun ? "1" : "0");
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                case "Leakproof":
                                    if (model.ReadControlAddress.Leakproof == model.WriteControlAddress.Leakproof) break;
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", model.WriteControlAddress.Leakproof ? "1" : "0");
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                case "InchRun":
                                    if (model.ReadControlAddress.InchRun == model.WriteControlAddress.InchRun) break;
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", model.WriteControlAddress.InchRun ? "1" : "0");
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                case "Vibrate":
                                    if (model.ReadControlAddress.Vibrate == model.WriteControlAddress.Vibrate) break;
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", model.WriteControlAddress.Vibrate ? "1" : "0");
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                case "FrequencyInchRun":
                                    if (model.ReadControlAddress.FrequencyInchRun == model.WriteControlAddress.FrequencyInchRun) break;
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", model.WriteControlAddress.FrequencyInchRun ? "1" : "0");
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                case "VibrateON":
                                    if (model.ReadControlAddress.VibrateON == model.WriteControlAddress.VibrateON) break;
                                    // Decimal setpoints are scaled to integers by DecimalDigit and
                                    // then rounded, so 0.29 with DecimalDigit 2 is "29" even though
                                    // 0.29 * 100 is 28.999... in floating point. The reader divides
                                    // by the same power of ten, so the value reads back equal.
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", Math.Round(model.WriteControlAddress.VibrateON * Math.Pow(10, device.DecimalDigit)).ToString());
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                case "VibrateOFF":
                                    if (model.ReadControlAddress.VibrateOFF == model.WriteControlAddress.VibrateOFF) break;
                                    // Math.Round here rounds midpoints to the even integer. So
                                    // 0.25 with DecimalDigit 1 scales to 2.5, rounds to 2, and
                                    // reads back as 0.2.
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", Math.Round(model.WriteControlAddress.VibrateOFF * Math.Pow(10, device.DecimalDigit)).ToString());
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                case "InchON":
                                    if (model.ReadControlAddress.InchON == model.WriteControlAddress.InchON) break;
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", Math.Round(model.WriteControlAddress.InchON * Math.Pow(10, device.DecimalDigit)).ToString());
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                case "InchOFF":

                                    if (model.ReadControlAddress.InchOFF == model.WriteControlAddress.InchOFF) break;
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", Math.Round(model.WriteControlAddress.InchOFF * Math.Pow(10, device.DecimalDigit)).ToString());
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                case "FrequencyInchRunON":
                                    // The device named FrequencyInchRunON maps to the FrequencyON
                                    // property on both the read and the write side, the same
                                    // mapping GetGroupSetBucket uses.
                                    if (model.ReadControlAddress.FrequencyON == model.WriteControlAddress.FrequencyON) break;
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", Math.Round(model.WriteControlAddress.FrequencyON * Math.Pow(10, device.DecimalDigit)).ToString());
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                case "FrequencyInchRunOFF":
                                    if (model.ReadControlAddress.FrequencyOFF == model.WriteControlAddress.FrequencyOFF) break;
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", Math.Round(model.WriteControlAddress.FrequencyOFF * Math.Pow(10, device.DecimalDigit)).ToString());
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                case "AlarmTimeOut":
                                    //报警使能
                                    if (model.ReadControlAddress.AlarmTimeOut == model.WriteControlAddress.AlarmTimeOut) break;
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", model.WriteControlAddress.AlarmTimeOut ? "1" : "0");
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                case "AlarmOverproof":
                                    //报警使能
                                    if (model.ReadControlAddress.AlarmOverproof == model.WriteControlAddress.AlarmOverproof) break;
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", model.WriteControlAddress.AlarmOverproof ? "1" : "0");
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                // Unlike the other cases, Speed3Zero goes straight into the hash's
                                // Value field, with no WriteValue and no string updates. That is
                                // the field GetGroupSetBucket reads, so the next read pass picks
                                // up the new value and the difference clears.
                                case "Speed3Zero":
                                    //报警使能
                                    if (model.ReadControlAddress.Speed3Zero != model.WriteControlAddress.Speed3Zero)
                                    { redisDbEx.UpdateHashValue($"H{device.Key}", "Value", model.WriteControlAddress.Speed3Zero ? "1" : "0"); }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception);
            }
        }

        /// <summary>
        /// 称位写入信息
        /// </summary>
        private void SetGroupSetStation()
        {
            // First handles each non-empty station's frequency and its ReviewOverproof and
            // FrequencyCommunicationAnomaly devices. Then, on TotalCheck lines, it reads the
            // total-check weight and writes that station's ReviewOverproof.
            try
            {

                TimeSpan ts = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                long times = (long)ts.TotalMilliseconds;
                #region 称位
                if (StationParameters != null)
                {
                    foreach (var station in StationParameters)
                    {
                        // Empty scales are skipped entirely, their frequency included.
                        if (!station.EmptyScale)
                        {
                            // The desired frequency is compared with station.Frequency and sent
                            // multiplied by 100, so 50 becomes "5000". Unlike
                            // Stations_FrequencyFlagChange, only NewValue is written here; no
                            // WriteFlag is set.
                            if (station.Frequency != station.WriteStationAttribute.Frequency)
                            {
                                redisTIEx.UpdateHashValue($"HI_{station.Number}_HZ", "NewValue", (station.WriteStationAttribute.Frequency * 100).ToString());
                            }
                            foreach (Device device in station.Devices)
                            {
                                switch (device.Name)
                                {
                                    // The device named ReviewOverproof carries the
                                    // ReweighingOverproof attribute. It is written with the
                                    // three-call pattern when the read and write sides differ.
                                    case "ReviewOverproof":
                                        if (station.ReadStationAttribute.ReweighingOverproof == station.WriteStationAttribute.ReweighingOverproof) break;
                                        redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", station.WriteStationAttribute.ReweighingOverproof ? "1" : "0");
                                        redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                        redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                        break;
                                    // FrequencyCommunicationAnomaly goes straight into the Value
                                    // field, as Speed3Zero does in SetGroupSetBucket, with no
                                    // string updates.
                                    case "FrequencyCommunicationAnomaly":
                                        if (station.ReadStationAttribute.FrequencyCommunicationAnomaly == station.WriteStationAttribute.FrequencyCommunicationAnomaly) break;
                                        redisDbEx.UpdateHashValue($"H{device.Key}", "Value", station.WriteStationAttribute.FrequencyCommunicationAnomaly ? "1" : "0");//变频器通讯异常 写给PLC
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
                #endregion
                #region 总称
                // The total-check station is handled only when MachineAttribute.TotalCheck is set,
                // the same rule WriteThread applies to the CheckUpDown output.
                if (MachineAttribute.TotalCheck)
                {
                    if (TotalCheckStationParameter != null)
                    {
                        // Weight is read on every write pass from the Value field of
                        // HT_<Number>_12, taken as an integer count of tenths: "1234" gives 123.4
                        // and a missing field gives 0. Non-integer text throws; the catch below
                        // logs it, and the ReviewOverproof write after it is skipped for that
                        // pass.
                        TotalCheckStationParameter.Weight = double.Parse(((int.Parse(redisTIEx.GetHashValue($"HT_{TotalCheckStationParameter.Number}_12", "Value") ?? "0")) / 10d).ToString());

                        //总静态校验
                        foreach (Device device in TotalCheckStationParameter.Devices)
                        {
                            switch (device.Name)
                            {
                                // This is where RemoveAlarm's clearing of
                                // TotalCheckStationParameter.WriteStationAttribute.ReweighingOverproof
                                // reaches Redis, as "0" on the ReviewOverproof device.
                                case "ReviewOverproof":
                                    if (TotalCheckStationParameter.ReadStationAttribute.ReweighingOverproof == TotalCheckStationParameter.WriteStationAttribute.ReweighingOverproof) break;
                                    redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", TotalCheckStationParameter.WriteStationAttribute.ReweighingOverproof ? "1" : "0");
                                    redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                    redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception);
            }
        }


        /// <summary>
        /// Writes the PC alarm light through the GPCAlarms group; nothing happens while that group
        /// is null.
        /// </summary>
        private void SetGroupSetPCAlarm()
        {
            try
            {
                // Only a line with a PC alarm group (Alarm, Num 2) has the light.
                if (GPCAlarms != null)
                {
                    //Updata
                    TimeSpan ts = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                    long times = (long)ts.TotalMilliseconds;
                    foreach (Device device in GPCAlarms.Devices)
                    {
                        switch (device.Name)
                        {
                            case "Light":
                                // The light is written only when AlarmMsg.PCWriteLight differs
                                // from PCReadLight, as "1" or "0" with the same three-call
                                // pattern.
                                if (AlarmMsg.PCReadLight == AlarmMsg.PCWriteLight) break;
                                redisDbEx.UpdateHashValue($"H{device.Key}", "WriteValue", AlarmMsg.PCWriteLight ? "1" : "0");
                                redisDbEx.UpdateStringValue(device.Key, times.ToString(), 90, 13);
                                redisDbEx.UpdateStringValue(device.Key, "1", 2, 1);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception);
            }
        }
        #endregion


        #region PLC读取料斗
        /// <summary>
        /// Endless read loop paired with WriteThread, with the same ParameterizedThreadStart-shaped
        /// signature and 30 ms pause. Each pass first stores the communication status, then calls
        /// GetGroupTankState, GetGroupSetBucket, GetGroupSetStation and GetGroupSetPCAlarm in that
        /// order. An error in one pass is logged and the next pass starts.
        /// </summary>
        private void ReadStationTankState(object obj)
        {
            try
            {

                while (true)
                {
                    try
                    {
                        // SystemState.Error is overwritten on every pass, so it reflects only the
                        // latest GetCommunication result.
                        SystemState.Error = redisDbEx.GetCommunication(3000);//读取通讯状态
                        GetGroupTankState();
                        GetGroupSetBucket();
                        GetGroupSetStation();
                        GetGroupSetPCAlarm();
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e);
                    }
                    Thread.Sleep(30);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e);
            }

        }
        /// <summary>
        /// PLC拿门状态
        /// </summary>
        private void GetGroupTankState()
        {
            // Sets each tank's BucketNoLock from the GroupTankState device whose ClientHandle
            // equals that tank's TankNo.
            try
            {
                if (GroupTankState != null && GroupTankState.Devices != null)
                {
                    for (int i = 0; i < TankShowAttributes.Length; i++)
                    {
                        // Only the first matching device is used. A tank with no match, or whose
                        // key is empty, keeps its previous BucketNoLock.
                        var key = GroupTankState.Devices.Where(w => w.ClientHandle == TankShowAttributes[i].TankNo).Select(s => s.Key).FirstOrDefault();
                        if (!string.IsNullOrEmpty(key))
                        {
                            // Only the text "1" means true. A missing field becomes "0", and any
                            // other text also reads as false.
                            TankShowAttributes[i].BucketNoLock = (redisDbEx.GetHashValue($"H{key}", "Value") ?? "0") == "1";
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e);
            }
        }
       
        /// <summary>
        /// 料斗参数
        /// </summary>
        private void GetGroupSetBucket()
        {
            try
            {
                // Fills each TankControl from the Value field of each device's H<key> hash;
                // SetGroupSetBucket compares against these values. Device names without a case are
                // ignored.
                if (TankControls != null)
                {
                    foreach (TankControl model in TankControls)
                    {
                        foreach (Device device in model.Devices)
                        {
                            switch (device.Name)
                            {
                                case "BigRun":
                                    // The device named BigRun fills ReadControlAddress.Run,
                                    // matching the BigRun case in SetGroupSetBucket.
                                    model.ReadControlAddress.Run = (redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") == "1";
                                    break;
                                case "LowSpeed":
                                    model.ReadControlAddress.LowSpeed = (redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") == "1";
                                    break;
                                case "SmallRun":
                                    model.ReadControlAddress.SmallRun = (redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") == "1";
                                    break;
                                case "Leakproof":
                                    model.ReadControlAddress.Leakproof = (redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") == "1";
                                    break;
                                case "InchRun":
                                    model.ReadControlAddress.InchRun = (redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") == "1";
                                    break;
                                case "Vibrate":
                                    model.ReadControlAddress.Vibrate = (redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") == "1";
                                    break;
                                case "FrequencyInchRun":
                                    model.ReadControlAddress.FrequencyInchRun = (redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") == "1";
                                    break;
                                case "VibrateON":
                                    // Numbers are stored scaled by 10^DecimalDigit and divided
                                    // back here: "25" with DecimalDigit 1 gives 2.5, and a missing
                                    // field gives 0. double.Parse throws on non-numeric text,
                                    // which ends this pass for all remaining devices and tanks.
                                    model.ReadControlAddress.VibrateON = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                case "VibrateOFF":
                                    model.ReadControlAddress.VibrateOFF = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                case "InchON":
                                    model.ReadControlAddress.InchON = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                case "InchOFF":
                                    model.ReadControlAddress.InchOFF = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                case "FrequencyInchRunON":
                                    model.ReadControlAddress.FrequencyON = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                case "FrequencyInchRunOFF":
                                    model.ReadControlAddress.FrequencyOFF = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                case "FeedMode":
                                    model.ReadControlAddress.FeedMode = (redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") == "1";
                                    break;
                                case "SetVibrate":
                                    // The SetVibrate device fills VibrateEnable, a property whose
                                    // name differs from the device's.
                                    model.ReadControlAddress.VibrateEnable = (redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") == "1";
                                    break;
                                case "SetVibrateON":
                                    // SetVibrateON and SetVibrateOFF are loaded into the write
                                    // side, not the read side. The PLC's value becomes the desired
                                    // VibrateON/VibrateOFF that SetGroupSetBucket pushes to the
                                    // VibrateON/VibrateOFF devices. It replaces any value set on
                                    // WriteControlAddress elsewhere on every read pass where such
                                    // a device exists.
                                    model.WriteControlAddress.VibrateON = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                case "SetVibrateOFF":
                                    model.WriteControlAddress.VibrateOFF = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                case "MeasuringTimeOut":
                                    model.ReadControlAddress.MeasuringTimeOut = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                case "FrequencyInchOnSpeed3":
                                    model.ReadControlAddress.FrequencyInchOnSpeed3 = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                case "Duration":
                                    model.ReadControlAddress.Duration = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                case "FrequencyInchStartTime":
                                    model.ReadControlAddress.FrequencyInchStartTime = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                case "TimeInertia":
                                    model.ReadControlAddress.TimeInertia = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                case "TimeSpeed3":
                                    model.ReadControlAddress.TimeSpeed3 = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                case "TimeInch":
                                    model.ReadControlAddress.TimeInch = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                // AlarmOverproof, AlarmTimeOut and Speed3Zero read here are what
                                // SetGroupSetBucket compares the desired flags against.
                                case "AlarmOverproof":
                                    model.ReadControlAddress.AlarmOverproof = (redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") == "1";
                                    break;
                                case "AlarmTimeOut":
                                    model.ReadControlAddress.AlarmTimeOut = (redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") == "1";
                                    break;
                                case "Speed3Zero":
                                    model.ReadControlAddress.Speed3Zero = (redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") == "1";
                                    break;
                                case "Speed3Continue":
                                    model.ReadControlAddress.Speed3Continue = (redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") == "1";
                                    break;
                                case "FrequencyInchEnable":
                                    model.ReadControlAddress.FrequencyInchEnable = (redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") == "1";
                                    break;
                                case "Speed3FixedValue":
                                    model.ReadControlAddress.Speed3FixedValue = double.Parse(redisDbEx.GetHashValue($"H{device.Key}", "Value") ?? "0") / Math.Pow(10, device.DecimalDigit);
                                    break;
                                default:
                                    break;
                            }
                        }

                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception, such as a parse failure, abandons the rest of this pass;
                // ReadStationTankState calls again after its 30 ms pause.
                Log.GetIns().WriteErrorLog(exception);
            }

        }
       
        #endregion
    }
}
