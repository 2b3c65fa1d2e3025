/*
 * Runs one machine step at a time for a line of weighing stations. Action accepts a step only when
 * no other step is running and the step equals CurrentStep. It runs the matching step method on a
 * pool thread and raises ActionComplete when that method returns. Most step methods write outputs
 * into WriteOutputState, then poll every 20 ms until the InputState signals and the OutputState
 * read-back reach a set combination, and give up as soon as CurrentStep is set to another step;
 * ActionComplete is still raised in that case. StationMove is the only step that changes station
 * data, shifting each station's parameters one place along ArrStation and clearing the first
 * station.
 */
using Common;
using ControllerLib.Business.Convert;
using ControllerLib.Business.Model;
using ControllerLib.Business.Model.CommonEnum;
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ControllerLib.Business.Component
{
    public class StationsAction
    {
        /// <summary>
        /// Handler signature for ActionComplete: it receives the step that was run and the same obj
        /// argument that was passed to Action, unchanged.
        /// </summary>
        public delegate void ActionCompleteEventArgs(ActionSteps Step, object obj);

        /// <summary>
        /// Raised from the cancellation callback at the end of each Action call that passes both
        /// guards. This happens whether the step method finished its wait, returned early because
        /// CurrentStep changed, or threw and logged.
        /// </summary>
        public event ActionCompleteEventArgs ActionComplete;

        /// <summary>
        /// Read by every poll loop on the worker thread and written through the setter from
        /// outside, so a change here is what makes a waiting step return.
        /// </summary>
        private ActionSteps _CurrentStep;

        /// <summary>
        /// 当前步骤
        /// </summary>
        public ActionSteps CurrentStep
        {
            get
            {
                return _CurrentStep;
            }
            set
            {
                // Only a real change is logged; assigning the same step again writes nothing and
                // does not disturb a running step.
                if(_CurrentStep != value)
                {
                    this._CurrentStep = value;
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("需要执行的步" + this._CurrentStep.ToString());
                    new Log().WriteReadmeLog(this.arrLog,Log.LogType.L50, "Step");
                }
            }           //当前步骤     
        }
        /// <summary>
        /// Read only by the first-station zero check, which compares the first station's weight
        /// against its Zero value.
        /// </summary>
        private SystemState SystemState { get; }                //系统状态            
        /// <summary>
        /// Outputs are commanded through this object and it is never read here; every wait looks at
        /// OutputState instead.
        /// </summary>
        private OutputState WriteOutputState { get; }           //输出状态值     
        /// <summary>
        /// Read-back of the outputs; the wait loops compare these flags with what was written to
        /// WriteOutputState, so a step ends only once the read-back matches.
        /// </summary>
        private OutputState OutputState { get; }                //输出状态返回         
        /// <summary>
        /// Index 0 is the first station, logged as station 1; StationMove moves data from lower to
        /// higher indexes.
        /// </summary>
        private Station[] ArrStation { get; }                   //称台数组         
        /// <summary>
        /// Filled from the last station on each StationMove while MachineAttribute.TotalCheck is
        /// set. Its StationTank decides how ConveyorJudge and TotalInRecheck wait.
        /// </summary>
        public StationParameter TotalCheckStationParameter { get; }     //总检重数据
        /// <summary>
        /// Scratch list rebuilt before every log write; its contents matter only for the single
        /// write that follows.
        /// </summary>
        private ArrayList arrLog;
        /// <summary>
        /// Busy flag, set by Action when a run starts and cleared by the completion callback. While
        /// it is true, further Action calls are logged and dropped rather than queued, and no event
        /// is raised for them.
        /// </summary>
        public bool isAction;

        /// <summary>
        /// Stores the given objects as they are; station data and output flags are changed in place
        /// by the step methods, so the caller sees those changes.
        /// </summary>
        public StationsAction(SystemState systemState, OutputState WriteOutputState, OutputState OutputState, Station[] ArrStation, StationParameter TotalCheckStationParameter)
        {
            this.SystemState = systemState;
            this.WriteOutputState = WriteOutputState;
            this.OutputState = OutputState;
            this.ArrStation = ArrStation;
            this.TotalCheckStationParameter = TotalCheckStationParameter;
        }       //构造函数  

        /// <summary>
        /// Being async void, it cannot be awaited and its exceptions never reach the caller, so
        /// every failure is logged here. Control goes back to the caller when the await below is
        /// reached while the step method is still running.
        /// </summary>
        public async void Action(ActionSteps Step, object obj)
        {
            try
            {
                if (isAction)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("正在当前执行动作......."+Step.ToString());
                    new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                    return;
                }
                isAction = true;
                try
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("当前执行动作" + Step.ToString());
                    new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                    // Only the step already set in CurrentStep is run. A request for any other
                    // step is logged and returns without running anything, and leaves the
                    // machine free for the next request.
                    if (this.CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("当前执行动作{0}和执行动{1}作不相同",CurrentStep.ToString(),Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        isAction = false;
                        return;
                    }
                }
                catch (Exception e)
                {
                    Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
                }

                // The token serves as a completion signal rather than a way to stop work. It is
                // cancelled only after the await below has finished, so its registered callback is
                // what ends each run.
                CancellationTokenSource cts = new CancellationTokenSource();
                CancellationToken ct = cts.Token;
                // Runs synchronously inside cts.Cancel, on the thread that resumes after the
                // await. It performs the run's completion in a fixed order: log, clear isAction,
                // raise ActionComplete, dispose the source.
                ct.Register(() =>
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("当前步执行完成" + Step.ToString());
                    new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                    // Clearing the flag before the event means a handler that sets the next
                    // CurrentStep and calls Action again is accepted rather than dropped by the
                    // busy check.
                    this.isAction = false;
                    try
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add("调用返回事件" + Step.ToString());
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        this.ActionComplete?.Invoke(Step, obj);
                        cts.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.L10);
                    }
                });


                // The step runs on a pool thread, so its blocking waits do not block the caller.
                // The awaited task is the ContinueWith continuation, which starts only after the
                // step body has returned.
                await Task.Run(() =>
                {
                    try
                    {
                        bool boolError = false;
                        // Steps not listed fall to default and do nothing, but the run still
                        // completes and ActionComplete is raised.
                        switch (Step)
                        {
                            default:
                                break;
                            #region 链条移动判断
                            case ActionSteps.Conveyor:
                            case ActionSteps.IntoBarrel:
                            case ActionSteps.FirstIntoBarrel:
                                // For these steps obj is an error flag: null means false and a
                                // bool is used as is. Any other type throws InvalidCastException,
                                // which the catch below logs; the step then does nothing but still
                                // completes.
                                boolError = obj != null ? (bool)obj : false;
                                CheckConveyor(Step, boolError);
                                break;
                            #endregion
                            #region 称位上升
                            case ActionSteps.ScaleUp:
                                ScaleUp(Step);
                                break;
                            #endregion
                            #region 称位下降
                            case ActionSteps.ScaleDown:
                                ScaleDown(Step);
                                break;
                            #endregion
                            #region 链运停止判断
                            case ActionSteps.ConveyerStop:
                                ConveyerStop(Step);
                                break;
                            #endregion
                            #region 执行移转
                            case ActionSteps.StationMove:
                                StationMove(Step);
                                break;
                            #endregion
                            #region 链条移动判断
                            case ActionSteps.ConveyorJudge:
                            case ActionSteps.IntoBarrelJudge:
                            case ActionSteps.FirstIntoBarrelJudge:
                                // Same rule for the error flag as above; here it decides whether
                                // ConveyorJudge commands the DebugLockingValve on or off outside
                                // total-check mode.
                                boolError = obj != null ? (bool)obj : false;
                                ConveyorJudge(Step, boolError);
                                break;
                            #endregion
                            #region 排错推出判断
                            case ActionSteps.DebugLockingJudge:
                                DebugLockingJudge(Step);
                                break;
                            #endregion
                            #region 排错链条推出并延时
                            case ActionSteps.DebugLocking:
                                DebugLocking(Step);
                                break;
                            #endregion
                            #region 排错链条推出延时完成
                            case ActionSteps.DebugLockingComplete:
                                DebugLockingComplete(Step);
                                break;
                            #endregion
                            #region 总检链运排错推出
                            case ActionSteps.TotalCheckDebugLocking:
                                TotalCheckDebugLocking(Step);
                                break;
                            #endregion
                            #region 总检链运排错推出完成
                            case ActionSteps.TotalCheckDebugLockingComplete:
                                TotalCheckDebugLockingComplete(Step);
                                break;
                            #endregion
                            #region 第一称位零点判断
                            case ActionSteps.Testing_01_Zero:
                                Testing_01_ZeroComplete(Step);
                                break;
                            #endregion
                            // Two waits run back to back with a fixed 3000 ms pause between them.
                            // The pause and the second call happen even if the first call returned
                            // early on a step change; the second call then writes its outputs and
                            // returns at its first check unless its conditions already hold.
                            case ActionSteps.TotalRecheckJudge:
                                TotalCheckLockingJudge(Step);
                                Task.Delay(3000).Wait();
                                TotalCheckLockingDebugLocking(Step);
                                break;
                            case ActionSteps.TotalRecheckComplete:
                                TotalCheckLockingComplete(Step);
                                break;
                            case ActionSteps.DebugTotalRecheck:
                                TotalCheckLockingAction(Step);
                                break;
                            case ActionSteps.TotalInRecheck:
                                TotalInRecheck(Step);
                                break;
                            case ActionSteps.TotalCheckDebugLockingJudge:
                                TotalCheckDebugLockingJudge(Step);
                                break;
                            

                        }
                        // This only logs when CurrentStep moved on during the step. The run still
                        // completes normally, and the event carries the original Step, not the new
                        // one.
                        if (this.CurrentStep != Step)
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("执行完成后,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                            new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        }
                        
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
                    }
                }, ct).ContinueWith((t) =>
                {
                    Task.Delay(100);
                }, ct);
                this.arrLog = new ArrayList();
                this.arrLog.Add("调用取消线程" + Step.ToString());
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                // Runs the callback registered above synchronously, which clears isAction and
                // raises ActionComplete. The callback logs its own exceptions from the event
                // onward; anything else it throws comes out of Cancel and is logged by the outer
                // catch.
                cts.Cancel(true);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }       //动作检测

        /// <summary>
        /// Commands UpDown and ConveyerValve off and waits until the scale is confirmed down and
        /// the conveyor area is idle. An early return on a step change only skips the final log
        /// line; there is no other result.
        /// </summary>
        private void CheckConveyor(ActionSteps Step, bool IsError)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("链条或进桶判断机台状态，秤台位置,排错感应");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                // Outputs are written once at entry and not repeated inside the loop; the loop
                // only watches for them to take effect.
                WriteOutputState.UpDown = false;
                WriteOutputState.ConveyerValve = false;
                try
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("链条或进桶判断机台状态,开始判断");
                    new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                    // Each term is a reason to keep waiting, so the loop ends only when all are
                    // false at the same sample. That means DeclineConfirm and DebugPassConfirm on,
                    // DebugHeapSensor, DebugLockingSensor and OutputBarrelHeapSensor off, and both
                    // read-backs off.
                    while (!InputState.DeclineConfirm || InputState.DebugHeapSensor || InputState.DebugLockingSensor || InputState.OutputBarrelHeapSensor || !InputState.DebugPassConfirm || this.OutputState.ConveyerValve || this.OutputState.UpDown)
                    {
                        // The step check runs on every 20 ms pass, so a CurrentStep change takes
                        // effect within about one pass, and outputs already written are left as
                        // they are.
                        if (this.CurrentStep != Step)
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("进桶,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                            new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                            return;
                        }
                        Task.Delay(20).Wait();
                    }
                    
                }
                catch (Exception e)
                {
                    Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
                }
                this.arrLog = new ArrayList();
                this.arrLog.Add("链条或进桶判断机台状态,执行交握");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Commands UpDown on with ConveyerValve off, waits for RiseConfirm, then holds a further
        /// 500 ms. Only the RiseConfirm input is checked, not the UpDown read-back.
        /// </summary>
        private void ScaleUp(ActionSteps Step)
        {
            try
            {
                try
                {
                    WriteOutputState.UpDown = true;
                    WriteOutputState.ConveyerValve = false;
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("执行称位上升");
                    new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("判断称位上升到位");
                    new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                    while (!InputState.RiseConfirm)
                    {
                        if (this.CurrentStep != Step)
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("执行称位上升,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                            new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                            return;
                        }
                        Task.Delay(20).Wait();
                    } 
                    // This 500 ms hold is skipped when the loop returned early on a step change;
                    // that path returns immediately.
                    Task.Delay(500).Wait();
                }
                catch (Exception e)
                {
                    Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Mirror of ScaleUp without the hold time. It commands UpDown and ConveyerValve off and
        /// returns as soon as DeclineConfirm is on or CurrentStep changes.
        /// </summary>
        private void ScaleDown(ActionSteps Step)
        {
            try
            {
                WriteOutputState.UpDown = false;
                WriteOutputState.ConveyerValve = false;
                this.arrLog = new ArrayList();
                this.arrLog.Add("执行称位下降");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                try
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("判断称位下降到位");
                    new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                    while (!InputState.DeclineConfirm)
                    {
                        if(this.CurrentStep != Step)
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("执行称位下降,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(),Step.ToString()));
                            new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                            return;
                        }
                        Task.Delay(20).Wait();
                    }
                }
                catch (Exception e)
                {
                    Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Writes no outputs and only waits for the ConveyerRun read-back to go false. ConveyerRun
        /// is never written in this class.
        /// </summary>
        private void ConveyerStop(ActionSteps Step)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("判断链运机是停止状态");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                while (this.OutputState.ConveyerRun)
                {
                    if(this.CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("判断链运机停止,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        return;
                    }
                    Task.Delay(20).Wait();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Shifts every station's data one place toward the end of ArrStation and empties the first
        /// station, after saving the last station's data when in total-check mode. No sensor is
        /// polled, so a CurrentStep change has no effect once it starts. Each station's tank, order
        /// and batch are logged before being overwritten.
        /// </summary>
        private void StationMove(ActionSteps Step)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("执行移转Start....");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                try
                {
                    // The last station's data must be read before the loop below overwrites it
                    // with the previous station's data. In total-check mode it goes to
                    // TotalCheckStationParameter; otherwise it is dropped. StationAlarm and
                    // SetValue start at false and 0 instead of being copied.
                    if (MachineAttribute.TotalCheck)
                    {
                        // The formula list goes through XMLConvert.DeepCopy while the other fields
                        // are assigned directly. On an empty array LastOrDefault gives null; the
                        // resulting exception is logged by the inner catch, and the move is
                        // skipped.
                        this.TotalCheckStationParameter.FormulaModels = XMLConvert.DeepCopy<System.Collections.Generic.List<FormulaModel>>(this.ArrStation.LastOrDefault().Parameter.FormulaModels);
                        this.TotalCheckStationParameter.WorkOrderNo = this.ArrStation.LastOrDefault().Parameter.WorkOrderNo;
                        this.TotalCheckStationParameter.CurrentBatch = this.ArrStation.LastOrDefault().Parameter.CurrentBatch;
                        this.TotalCheckStationParameter.FinishBatch = this.ArrStation.LastOrDefault().Parameter.FinishBatch;
                        this.TotalCheckStationParameter.Batch = this.ArrStation.LastOrDefault().Parameter.Batch;
                        this.TotalCheckStationParameter.EmptyWeight = this.ArrStation.LastOrDefault().Parameter.EmptyWeight;
                        this.TotalCheckStationParameter.StationTank = this.ArrStation.LastOrDefault().Parameter.StationTank;
                        this.TotalCheckStationParameter.IsCheckingError = this.ArrStation.LastOrDefault().Parameter.IsCheckingError;
                        this.TotalCheckStationParameter.IsWeighingError = this.ArrStation.LastOrDefault().Parameter.IsWeighingError;
                        this.TotalCheckStationParameter.StationAlarm = false;
                        this.TotalCheckStationParameter.SetValue = 0;
                        this.TotalCheckStationParameter.FormulaNo = this.ArrStation.LastOrDefault().Parameter.FormulaNo;
                    }
                    // Runs from the last index down to 1, so each source station i-1 is read
                    // before it is itself overwritten. With three stations, station 2 takes
                    // station 1's data, then station 1 takes station 0's, and station 0 is cleared
                    // after the loop. Going upward would copy station 0's data into every station.
                    // With one station the loop does not run.
                    for (int i = this.ArrStation.Length - 1; i > 0; i--)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("称位{0},桶{1},工单{2},批次{3}", i + 1, this.ArrStation[i].Parameter.StationTank.ToString(),this.ArrStation[i].Parameter.WorkOrderNo,this.ArrStation[i].Parameter.CurrentBatch));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "StationsMsg");
                        this.ArrStation[i].Parameter.FormulaModels = XMLConvert.DeepCopy<System.Collections.Generic.List<FormulaModel>>(this.ArrStation[i - 1].Parameter.FormulaModels);
                        this.ArrStation[i].Parameter.WorkOrderNo = this.ArrStation[i - 1].Parameter.WorkOrderNo;
                        this.ArrStation[i].Parameter.CurrentBatch = this.ArrStation[i - 1].Parameter.CurrentBatch;
                        this.ArrStation[i].Parameter.FinishBatch = this.ArrStation[i - 1].Parameter.FinishBatch;
                        this.ArrStation[i].Parameter.Batch = this.ArrStation[i - 1].Parameter.Batch;
                        this.ArrStation[i].Parameter.EmptyWeight = this.ArrStation[i - 1].Parameter.EmptyWeight;
                        this.ArrStation[i].Parameter.StationTank = this.ArrStation[i - 1].Parameter.StationTank;
                        this.ArrStation[i].Parameter.IsCheckingError = this.ArrStation[i - 1].Parameter.IsCheckingError;
                        this.ArrStation[i].Parameter.IsWeighingError = this.ArrStation[i - 1].Parameter.IsWeighingError;
                        // MeasuringBucketWeight belongs to the Station, not its Parameter, and is
                        // carried along with the other fields.
                        this.ArrStation[i].MeasuringBucketWeight = this.ArrStation[i - 1].MeasuringBucketWeight;
                        // IsComplete, StationAlarm and SetValue are reset rather than carried over
                        // from the previous station.
                        this.ArrStation[i].Parameter.IsComplete = false;
                        this.ArrStation[i].Parameter.StationAlarm = false;
                        this.ArrStation[i].Parameter.SetValue = 0;
                        this.ArrStation[i].Parameter.FormulaNo = this.ArrStation[i - 1].Parameter.FormulaNo;
                    }
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("称位{0},桶{1},工单{2},批次{3}", 1, this.ArrStation[0].Parameter.StationTank.ToString(), this.ArrStation[0].Parameter.WorkOrderNo, this.ArrStation[0].Parameter.CurrentBatch));
                    new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "StationsMsg");
                    // Station 0's formula list is cleared in place after station 1's list was
                    // taken from it through DeepCopy; a null list is skipped by the ?. operator.
                    this.ArrStation[0].Parameter.FormulaModels?.Clear();
                    this.ArrStation[0].Parameter.SetValue = 0;
                    this.ArrStation[0].Parameter.WorkOrderNo = "";
                    this.ArrStation[0].Parameter.CurrentBatch = 0;
                    this.ArrStation[0].Parameter.FinishBatch = 0;
                    this.ArrStation[0].Parameter.Batch = 0;
                    this.ArrStation[0].Parameter.EmptyWeight = 0;
                    this.ArrStation[0].MeasuringBucketWeight = 0;
                    this.ArrStation[0].Parameter.StationAlarm = false;
                    this.ArrStation[0].Parameter.IsComplete = false;
                    this.ArrStation[0].Parameter.StationTank = StationEnum.Empty;
                    this.ArrStation[0].Parameter.StationTank = StationEnum.Empty;
                    this.ArrStation[0].Parameter.IsCheckingError = false;
                    this.ArrStation[0].Parameter.IsWeighingError = false;
                    this.ArrStation[0].Parameter.FormulaNo = "";
                }
                catch (Exception e)
                {
                    Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
                }
                this.arrLog = new ArrayList();
                this.arrLog.Add("执行移转End....");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Waits until the conveyor may move: the scale is down, DebugHeapSensor and
        /// DebugLockingSensor are off, and DebugPassConfirm is on. The UpDown and ConveyerValve
        /// read-backs must be off and the DebugLockingValve read-back in the expected state. On
        /// entry only UpDown is written, plus DebugLockingValve outside total-check mode.
        /// </summary>
        private void ConveyorJudge(ActionSteps Step, bool IsError)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("判断链条是否可移动");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                WriteOutputState.UpDown = false;
                bool debugLocking;

                // In total-check mode the valve is not written here; the call only waits for it to
                // match the total-check tank. It must be on when
                // TotalCheckStationParameter.StationTank is MeasuringTank and off for any other
                // tank.
                if (MachineAttribute.TotalCheck)
                {
                    if (this.TotalCheckStationParameter.StationTank == StationEnum.MeasuringTank)
                        debugLocking = !this.OutputState.DebugLockingValve;
                    else
                        debugLocking = this.OutputState.DebugLockingValve;
                }
                else
                {
                    // Outside total-check mode the error flag commands the valve directly and the
                    // wait is for the read-back to match. For example, IsError true writes the
                    // valve on and makes debugLocking the inverse of the read-back, so the loop
                    // waits while the read-back is off. IsError false writes it off and waits
                    // while it reads on.
                    this.WriteOutputState.DebugLockingValve = IsError;
                    debugLocking = IsError ? !this.OutputState.DebugLockingValve : this.OutputState.DebugLockingValve;
                }
                // debugLocking is recomputed on each pass below because the read-back can change
                // while waiting, and so can StationTank in total-check mode. Keeping only the
                // entry value would never see the valve settle.
                while (!InputState.DeclineConfirm || InputState.DebugHeapSensor || InputState.DebugLockingSensor || !InputState.DebugPassConfirm || this.OutputState.ConveyerValve || debugLocking || this.OutputState.UpDown)
                {
                    if(CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("链条移动判断,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        return;
                    }
                    if (MachineAttribute.TotalCheck)
                    {
                        if (this.TotalCheckStationParameter.StationTank == StationEnum.MeasuringTank)
                            debugLocking = !this.OutputState.DebugLockingValve;
                        else
                            debugLocking = this.OutputState.DebugLockingValve;
                    }
                    else
                        debugLocking = IsError ? !this.OutputState.DebugLockingValve : this.OutputState.DebugLockingValve;
                    Task.Delay(20).Wait();
                }
                    
                            
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Commands the DebugLockingValve on with UpDown and ConveyerValve off. It then waits for
        /// the scale to be down, DebugHeapSensor and DebugLockingSensor off, DebugPassConfirm on,
        /// and all three read-backs to match what was written.
        /// </summary>
        private void DebugLockingJudge(ActionSteps Step)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("料桶排错推出判断");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                WriteOutputState.UpDown = false;
                WriteOutputState.DebugLockingValve = true;
                WriteOutputState.ConveyerValve = false;
                while (!InputState.DeclineConfirm || InputState.DebugHeapSensor || InputState.DebugLockingSensor || !InputState.DebugPassConfirm || this.OutputState.ConveyerValve || !this.OutputState.DebugLockingValve || this.OutputState.UpDown)
                {
                    if (CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("执行排错判断,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(),Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        return;
                    }
                    Task.Delay(20).Wait();
                }
                    
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Two waits in sequence. First it writes nothing and waits for DebugLockingSensor to come
        /// on. Then it commands DebugLockingValve and ConveyerValve on with UpDown off, and waits
        /// for the ConveyerValve read-back to be on. A step change during the first wait returns
        /// before any output is written.
        /// </summary>
        private void DebugLocking(ActionSteps Step)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("料桶排错推出 判断光电");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                while (!InputState.DebugLockingSensor)
                {
                    if (CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("料桶排错推出,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        return;
                    }
                    Task.Delay(20).Wait();
                }
                   
                this.arrLog = new ArrayList();
                this.arrLog.Add("料桶排错推出 执行排错");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                WriteOutputState.UpDown = false;
                WriteOutputState.DebugLockingValve = true;
                WriteOutputState.ConveyerValve = true;
                // This wait ends when DebugLockingSensor and DebugPassConfirm are both off, the
                // opposite of the first wait. It therefore finishes only after the sensor that
                // started it has cleared.
                while (!this.OutputState.ConveyerValve || InputState.DebugLockingSensor || InputState.DebugPassConfirm)
                {
                    if (CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("料桶排错推出,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        return;
                    }
                    Task.Delay(20).Wait();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Turns UpDown, DebugLockingValve and ConveyerValve off and waits for the resting state.
        /// That is: scale down, DebugLockingSensor off, DebugPassConfirm on, and all three
        /// read-backs off. Unlike the judge steps it does not check DebugHeapSensor.
        /// </summary>
        private void DebugLockingComplete(ActionSteps Step)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("料桶推出延时时间到");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                WriteOutputState.UpDown = false;
                WriteOutputState.DebugLockingValve = false;
                WriteOutputState.ConveyerValve = false;
                while (!InputState.DeclineConfirm || InputState.DebugLockingSensor || !InputState.DebugPassConfirm || this.OutputState.ConveyerValve || this.OutputState.DebugLockingValve || this.OutputState.UpDown)
                {
                    if (CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("料桶推出延时时间到,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        return;
                    }
                    Task.Delay(20).Wait();
                }
                    
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Same outputs and wait as the second half of DebugLocking, but it does not first wait for
        /// DebugLockingSensor and does not write UpDown.
        /// </summary>
        private void TotalCheckDebugLocking(ActionSteps Step)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("总重超差，料桶排错推出");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                WriteOutputState.DebugLockingValve = true;
                WriteOutputState.ConveyerValve = true;
                while (!this.OutputState.ConveyerValve || InputState.DebugLockingSensor || InputState.DebugPassConfirm)
                {
                    if (CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("总重超差，料桶排错推出,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        return;
                    }
                    Task.Delay(20).Wait();
                }
                
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Turns DebugLockingValve and ConveyerValve off and waits for both to read back off, with
        /// DebugLockingSensor off and DebugPassConfirm on. Unlike DebugLockingComplete, scale
        /// position and UpDown are not checked.
        /// </summary>
        private void TotalCheckDebugLockingComplete(ActionSteps Step)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("总重检重排错，料桶推出延时时间到");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                WriteOutputState.DebugLockingValve = false;
                WriteOutputState.ConveyerValve = false;
                while (InputState.DebugLockingSensor || !InputState.DebugPassConfirm || this.OutputState.ConveyerValve || this.OutputState.DebugLockingValve)
                {
                    if (CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("总重检重排错，料桶推出延时时间到,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        return;
                    }
                    Task.Delay(20).Wait();
                }
                    
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Holds BucketDetection on while the first station's weight is above SystemState.Zero and
        /// writes it off once the weight is at or below it. With Zero 0.5, a weight of 3.2 keeps
        /// the loop running; a reading of 0.4 ends it and BucketDetection is written off. A weight
        /// already at or below Zero skips the loop and only writes it off.
        /// </summary>
        private void Testing_01_ZeroComplete(ActionSteps Step)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("第一称位零点判断");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                // The weight is read fresh from ArrStation[0] on each pass, and the test is
                // strictly greater, so a weight equal to Zero counts as at zero.
                while (this.ArrStation[0].Parameter.Weight > this.SystemState.Zero)
                {
                    WriteOutputState.BucketDetection = true;
                    if (CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("第一称位零点判断,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        // On this early return BucketDetection stays on, since the write that
                        // turns it off comes after the loop.
                        return;
                    }
                    Task.Delay(20).Wait();
                }
                    
                WriteOutputState.BucketDetection = false;
                this.arrLog = new ArrayList();
                this.arrLog.Add("第一称位在零点");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Writes nothing and waits on inputs only: DebugHeapSensor and DebugLockingSensor off,
        /// DebugPassConfirm and CheckDeclineConfirm on.
        /// </summary>
        private void TotalCheckLockingJudge(ActionSteps Step)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("总重移桶条件判断");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                while (InputState.DebugHeapSensor || InputState.DebugLockingSensor || !InputState.DebugPassConfirm || !InputState.CheckDeclineConfirm)
                {
                    if (CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("总重移桶条件判断_光电判断,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        return;
                    }
                    Task.Delay(20).Wait();
                }
                    
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Commands the DebugLockingValve on and UpDown, ConveyerValve and CheckUpDown off. It then
        /// waits for DeclineConfirm and CheckDeclineConfirm, the sensors and all four read-backs to
        /// match. It runs only inside the TotalRecheckJudge step, after TotalCheckLockingJudge and
        /// the 3000 ms pause.
        /// </summary>
        private void TotalCheckLockingDebugLocking(ActionSteps Step)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("总重移桶，升阻挡气缸");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                WriteOutputState.UpDown = false;
                WriteOutputState.DebugLockingValve = true;
                WriteOutputState.ConveyerValve = false;
                WriteOutputState.CheckUpDown = false;
                while (InputState.DebugHeapSensor || InputState.DebugLockingSensor || !InputState.DebugPassConfirm|| !InputState.DeclineConfirm ||!InputState.CheckDeclineConfirm || this.OutputState.ConveyerValve || !this.OutputState.DebugLockingValve || this.OutputState.UpDown || this.OutputState.CheckUpDown)
                {
                    if (CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("总重移桶条件判断_气缸收缩判断,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        return;
                    }
                    Task.Delay(20).Wait();
                }
                this.arrLog = new ArrayList();
                this.arrLog.Add("总重移桶条件判断结束");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Writes only CheckUpDown on, yet also waits for the DebugLockingValve read-back to be on.
        /// It finishes only if that valve was already on, as TotalCheckLockingDebugLocking leaves
        /// it; otherwise it waits until CurrentStep changes.
        /// </summary>
        private void TotalCheckLockingAction(ActionSteps Step)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("执行总重检重动作");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                WriteOutputState.CheckUpDown = true;
                while (!InputState.DebugPassConfirm || !InputState.CheckRiseConfirm || !this.OutputState.DebugLockingValve || !this.OutputState.CheckUpDown)
                {
                    if (CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("执行总重检重动作,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        return;
                    }
                    Task.Delay(20).Wait();
                }
                    
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Writes DebugLockingValve and CheckUpDown off. It waits for CheckDeclineConfirm and
        /// DebugPassConfirm on, DebugLockingSensor off, and both read-backs off.
        /// </summary>
        private void TotalCheckLockingComplete(ActionSteps Step)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("执行总重检重动作完成");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                WriteOutputState.DebugLockingValve = false;
                WriteOutputState.CheckUpDown = false;
                while (InputState.DebugLockingSensor || !InputState.DebugPassConfirm || !InputState.CheckDeclineConfirm || this.OutputState.DebugLockingValve || this.OutputState.CheckUpDown)
                {
                    if (CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("执行总重检重动作完成,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        return;
                    }
                    Task.Delay(20).Wait();
                }
                    
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Writes nothing and waits while the total-check tank is still MeasuringTank or the
        /// CheckUpDown read-back is on. Nothing in this step changes StationTank, so the wait ends
        /// when other code does, or when CurrentStep moves on.
        /// </summary>
        private void TotalInRecheck(ActionSteps Step)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("总重复秤中");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                while (this.TotalCheckStationParameter.StationTank == StationEnum.MeasuringTank || this.OutputState.CheckUpDown)
                {
                    if (CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("总重复秤中,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        return;
                    }
                    Task.Delay(20).Wait();
                }
                    
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }

        /// <summary>
        /// Commands CheckUpDown off, DebugLockingValve on and ConveyerValve off. Unlike
        /// DebugLockingJudge it waits for DebugLockingSensor to be on, along with DebugHeapSensor
        /// off, DebugPassConfirm on and the three read-backs matching.
        /// </summary>
        private void TotalCheckDebugLockingJudge(ActionSteps Step)
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("总重复秤超差排错");
                new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Station");
                WriteOutputState.CheckUpDown = false;
                WriteOutputState.DebugLockingValve = true;
                WriteOutputState.ConveyerValve = false;
                while (InputState.DebugHeapSensor || !InputState.DebugLockingSensor || !InputState.DebugPassConfirm || this.OutputState.ConveyerValve || !this.OutputState.DebugLockingValve || this.OutputState.CheckUpDown)
                {
                    if (CurrentStep != Step)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("总重复秤超差排错,当前执行动作{0}和执行动{1}作不相同", CurrentStep.ToString(), Step.ToString()));
                        new Log().WriteReadmeLog(this.arrLog, Log.LogType.L50, "Step");
                        return;
                    }
                    Task.Delay(20).Wait();
                }
                    
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.L10);
            }
        }
    }
}
