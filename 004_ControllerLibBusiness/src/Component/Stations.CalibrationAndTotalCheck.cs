/*
 * Saves scale calibration results on a background thread and runs the total-weight recheck for the
 * measuring tank. TotalCheckStart waits in the background until the station's Steady flag has held
 * long enough, then TotalCheckWeight compares the net weight (ActualWeight minus EmptyWeight) with
 * the summed formula set values and tolerances. A pass saves the last station through
 * TotalCheckComplete and moves TotalStationAction to TotalRecheckComplete. A fail raises
 * ReweighingOverproof, and ReviewOverproof waits for that flag to clear before saving and moving
 * to TotalCheckDebugLockingJudge. The steps share TotalCheckStationParameter and read
 * SystemState.Running and SystemState.AM between stages.
 */
using Common;
using ControllerDAL;
using ControllerLib.Business.Convert;
using ControllerLib.Business.Model;
using ControllerModel;
using ControllerLib.Business.Model.CommonEnum;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ControllerLib.Business.Component
{
    public partial class Stations
    {
        public delegate void StationWeighCompleteEventArgs();

        #region 自动标定
        /// <summary>
        /// SystemState.CalibratingScale picks the source list. When it is set, calibratingModels is
        /// written through AddAutoCheckScaleRecord; otherwise calibrationModels is written through
        /// AddScaleCheckDataToDB. RunWorkerAsync returns at once, so the caller does not wait for
        /// the database write.
        /// </summary>
        private void SaveCalibration()
        {
            try
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += (send, args) =>
                    {


                        try
                        {
                            if (SystemState.CalibratingScale)
                            {//自动标定
                                List<AutoCalibrateScaleModel> autoCalibrateScaleModels = new List<AutoCalibrateScaleModel>();
                                foreach (var item in calibratingModels)
                                {
                                    // The automatic record keeps the numeric values as numbers,
                                    // with fixed BU_Code, MachineID and CalibrateType values and
                                    // IsCalibrate set to true.
                                    autoCalibrateScaleModels.Add(new AutoCalibrateScaleModel()
                                    {
                                        BU_Code = "A1",
                                        MachineID = 1,
                                        ScaleNo = item.ScaleNO,
                                        SetValue = item.SetValue,
                                        CalibrateRealValue = item.ActualValue,
                                        Tolerance = item.Tolerance,
                                        CalibrateStartTime = item.StartTime,
                                        CalibrateEndTime = item.EndTime,
                                        CalibrateType = 0,
                                        IsCalibrate = true,
                                    });
                                }
                                dboWeighingRecord.AddAutoCheckScaleRecord(autoCalibrateScaleModels);
                            }
                            else
                            {//非自动标定
                                List<ScaleCheckModel> scaleCheckModels = new List<ScaleCheckModel>();
                                foreach (var item in calibrationModels)
                                {
                                    // The manual check record stores every measured value as a
                                    // string made with ToString, while the start and end times
                                    // stay typed.
                                    scaleCheckModels.Add(new ScaleCheckModel()
                                    {
                                        BU_Code = "A1",
                                        MachineID = 1,
                                        ScaleNo = item.ScaleNO.ToString(),
                                        StandardValue = item.SetValue.ToString(),
                                        RealValue = item.ActualValue.ToString(),
                                        Tolerance = item.Tolerance.ToString(),
                                        StartTime = item.StartTime,
                                        EndTime = item.EndTime,
                                    });
                                }
                                dboWeighingRecord.AddScaleCheckDataToDB(scaleCheckModels, true);
                            }

                        }
                        catch (Exception e)
                        {
                            // Exceptions from the database write are logged here because an
                            // exception thrown in DoWork would otherwise only reach
                            // RunWorkerCompleted's Error property, which is not read.
                            Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
                        }

                    };
                    worker.RunWorkerCompleted += (send, args) =>
                    {
                        worker.Dispose();
                    };
                    worker.RunWorkerAsync();
                }


            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Warn);
            }

        }
        #endregion

        #region 总重检重，超差后可以进来修改配方
        /// <summary>
        /// 用总重检重的方式
        /// </summary>
        public void TotalCheckStart()
        {
            try
            {
                // Nothing is started while the machine is stopped, so no recheck is queued.
                if (!SystemState.Running)
                {
                    return;
                }

                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += (send, args) =>
                    {//倒计时
                        // i counts consecutive polls with Steady set, and any unsteady poll resets
                        // it to 0. The loop leaves only when Steady is set and i has reached 50.
                        // For example, 50 steady polls at 50 ms each take about 2.5 s. If
                        // steadiness drops at i = 30, the count starts again from 0.
                        int i = 0;
                        while (true)
                        {
                            if (!TotalCheckStationParameter.Steady || i < 50)
                            {
                                if (worker.CancellationPending)
                                {
                                    args.Cancel = true;
                                    break;
                                }
                                if (!SystemState.Running)
                                {
                                    // Returning on stop ends DoWork normally, so the completion
                                    // handler still runs and has to check Running itself.
                                    return;
                                }

                                if (TotalCheckStationParameter.Steady)
                                {
                                    i++;
                                    ArrayList l = new ArrayList();
                                    // Every steady poll writes its running count to the
                                    // "StationSteady100" log, which helps trace how long settling
                                    // took.
                                    l.Add(string.Format("稳定{0}", i));
                                    new Log().WriteReadmeLog(l, Log.LogType.Error, "StationSteady100");
                                }
                                else
                                {
                                    i = 0;
                                }

                                System.Threading.Thread.Sleep(50);
                            }
                            else
                            {
                                break;
                            }
                        }

                    };
                    worker.RunWorkerCompleted += (send, args) =>
                    {
                        // DoWork finishes both when the weight is stable and when the machine
                        // stops, so this check keeps a stopped machine from being judged.
                        if (!SystemState.Running)
                        {
                            return;
                        }

                        TotalCheckWeight();

                        worker.Dispose();
                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Warn);
            }
        }

        /// <summary>
        /// 总检称位重量校验
        /// </summary>
        private void TotalCheckWeight()
        {
            try
            {
                // Only a measuring tank with a formula list is judged. In any other case nothing
                // happens and the station step is not advanced here.
                if (TotalCheckStationParameter.StationTank == StationEnum.MeasuringTank && TotalCheckStationParameter.FormulaModels != null)
                {
                    // Formula values are multiplied by 1000 to match the units of ActualWeight and
                    // EmptyWeight. For example, two materials of 1.2 and 0.8 with tolerance 0.01
                    // each give TotalSetValue 2000 and TotalTolerance 20. TotalValue is only
                    // logged and takes no part in the decision.
                    double TotalSetValue = TotalCheckStationParameter.FormulaModels.Sum((tv) => tv.SetValue * 1000);
                    double TotalTolerance = TotalCheckStationParameter.FormulaModels.Sum((tv) => tv.Tolerance * 1000);
                    double TotalValue = TotalCheckStationParameter.FormulaModels.Sum((tv) => tv.ActualValue * 1000);

                    ArrayList l = new ArrayList();

                    l.Add(string.Format("工单{0}", TotalCheckStationParameter.WorkOrderNo));
                    l.Add(string.Format("批次{0}", TotalCheckStationParameter.CurrentBatch));
                    l.Add(string.Format("总的重量{0}", TotalCheckStationParameter.ActualWeight));
                    l.Add(string.Format("空桶重量{0}", TotalCheckStationParameter.EmptyWeight));
                    l.Add(string.Format("设定总重{0}", TotalSetValue));
                    l.Add(string.Format("实际总重{0}", TotalValue));
                    l.Add(string.Format("设定允差{0}", TotalTolerance));
                    new Log().WriteReadmeLog(l, Log.LogType.Error, "Station");

                    // The limits are inclusive. With set 2000 and tolerance 20, a net weight from
                    // 1980 to 2020 passes, and 2025 or 1975 counts as over tolerance.
                    if (TotalCheckStationParameter.ActualWeight - TotalCheckStationParameter.EmptyWeight > TotalSetValue + TotalTolerance || TotalCheckStationParameter.ActualWeight - TotalCheckStationParameter.EmptyWeight < TotalSetValue - TotalTolerance)
                    {
                        //总检超差

                        ArrayList l2 = new ArrayList();
                        l2.Add("总重检重超差");
                        new Log().WriteReadmeLog(l2, Log.LogType.Error, "Station");

                        // The flag must be set before ReviewOverproof starts, because that method
                        // waits only while the flag is true.
                        TotalCheckStationParameter.WriteStationAttribute.ReweighingOverproof = true;
                        ReviewOverproof();
                    }
                    else
                    {
                        ArrayList l2 = new ArrayList();
                        l2.Add("总重检重完成");
                        new Log().WriteReadmeLog(l2, Log.LogType.Error, "Station");

                        // The station data is saved before the step action runs, so the next step
                        // sees the saved check weight.
                        TotalCheckComplete(TotalCheckStationParameter.ActualWeight - TotalCheckStationParameter.EmptyWeight);
                        TotalStationAction.CurrentStep = ActionSteps.TotalRecheckComplete;
                        TotalStationAction.Action(ActionSteps.TotalRecheckComplete, false);
                    }

                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Warn);
            }

        }

        /// <summary>
        /// 复检超差
        /// </summary>
        private void ReviewOverproof()
        {
            try
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {

                    // Polls every 200 ms until other code clears ReweighingOverproof, or until the
                    // worker is cancelled.
                    worker.DoWork += (send, args) =>
                    {
                        while (TotalCheckStationParameter.WriteStationAttribute.ReweighingOverproof)
                        {
                            if (worker.CancellationPending)
                            {
                                args.Cancel = true;
                                break;
                            }
                            // Switching between manual and automatic, or stopping, ends the wait
                            // without handling; the completion handler below goes on only while
                            // the machine is running in automatic mode.
                            if (!SystemState.Running || !SystemState.AM)
                            {
                                //手自动切换或者中断，不往下走的
                                break;
                            }
                            System.Threading.Thread.Sleep(200);
                        }
                    };

                    worker.RunWorkerCompleted += (send, args) =>
                    {
                        // On stop the flag is left set and nothing is saved.
                        if (!SystemState.Running)
                        {
                            return;
                        }
                        // The flag is cleared before the automatic-mode check, so leaving
                        // automatic mode also clears it, but then nothing is saved.
                        TotalCheckStationParameter.WriteStationAttribute.ReweighingOverproof = false;
                        if (!SystemState.AM)
                        {
                            return;
                        }

                        ArrayList l2 = new ArrayList();
                        l2.Add("总重检重超差");
                        new Log().WriteReadmeLog(l2, Log.LogType.Error, "Station");

                        // The out-of-range net weight is still saved, and the station then moves
                        // to TotalCheckDebugLockingJudge instead of TotalRecheckComplete.
                        TotalCheckComplete(TotalCheckStationParameter.ActualWeight - TotalCheckStationParameter.EmptyWeight);
                        TotalStationAction.CurrentStep = ActionSteps.TotalCheckDebugLockingJudge; 
                        TotalStationAction.Action(ActionSteps.TotalCheckDebugLockingJudge, false);
                        worker.Dispose();
                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Warn);
            }

        }

        /// <summary>
        /// 总检称重完成保存称位数据（包括保存原料信息数据）
        /// </summary>
        /// <param name="TotalWeight"></param>
        private void TotalCheckComplete(double TotalWeight)
        {
            try
            {
                ArrayList l2 = new ArrayList();
                l2.Add("总重检重完成，执行最后一个称位保存");
                new Log().WriteReadmeLog(l2, Log.LogType.Error, "Station");

                // The net weight is divided by 1000 to return to the formula's unit; for example,
                // 2000 becomes 2.0 before the whole parameter object goes to SaveEndStation.
                TotalCheckStationParameter.CheckWeight = TotalWeight / 1000;
                SaveEndStation(TotalCheckStationParameter);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Warn);
            }

        }
        #endregion
    }
}
