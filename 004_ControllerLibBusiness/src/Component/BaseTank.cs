using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Common;
using ControllerLib.Business.Model;
using RedisService.DeviceItem;
using RedisService.Redis;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// A hopper of a station. It doses into the barrel on the station's scale, to the station's
    /// set weight (Parameter.SetValue, Tolerance, Drop, in the scale's unit), through its PLC
    /// registers (TankControl.Devices, written with the register protocol of 010 and kept in
    /// WriteControlAddress): the anti-leak valve and the big screw (speed 1) until the net weight
    /// reaches the set weight less the fall (Drop); then, after the material in flight has landed
    /// (ReadControlAddress.TimeInertia), inching (speed 2, the PLC pulses InchON/InchOFF) until it
    /// is within the tolerance. The weight is the station's (Parameter.Weight, which the station
    /// follows while a hopper runs); the net is the weight less the weight at the start
    /// (Parameter.TareWeight). A run that outlasts ReadControlAddress.MeasuringTimeOut seconds
    /// stops with the AlarmTimeOut register on and waits for the operator: ErrorContinue feeds on,
    /// ErrorDischarge gives the hopper up. Each finished run raises MeasuringComplete; IsError is 0
    /// within the tolerance (or with none), 1 outside it (over it the AlarmOverproof register is
    /// set), 2 given up.
    /// </summary>
    public class BaseTank : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>A run ended: the hopper, the set weight and the net weight (scale unit), the error (0, 1, 2).</summary>
        public delegate void MeasuringCompleteEventArgs(BaseTank Tank, double SetValue, double ActualValue, int IsError);

        public event MeasuringCompleteEventArgs MeasuringComplete;

        private enum Command { None, Stop, Continue, Discharge, Reset }

        private volatile Command command;

        protected RedisDatabaseEx redisDbEx;
        protected SystemState SystemState;
        protected Dictionary<string, string> systemConfig;
        protected Dictionary<string, string> loginUser;

        public BaseTank(StationParameter Parameter, int TankNo, TankControl[] TankControls, RedisDatabaseEx redisDbEx, Group GroupAddress, SystemState SystemState, Dictionary<string, string> systemConfig, Dictionary<string, string> loginUser)
        {
            this.Parameter = Parameter;
            this.TankNo = TankNo;
            this.TankControl = TankControls[TankNo - 1];
            this.redisDbEx = redisDbEx;
            this.GroupAddress = GroupAddress;
            this.SystemState = SystemState;
            this.systemConfig = systemConfig;
            this.loginUser = loginUser;
            // The hopper's own buttons serve the manual mode.
            ClickCommandStart = new RelayCommand(Start, o => !SystemState.AM);
            ClickCommandStop = new RelayCommand(Stop);
            ClickCommandManual = new RelayCommand(Manual, o => !SystemState.AM);
            ClickErrorContinue = new RelayCommand(ErrorContinue);
            ClickErrorDischarge = new RelayCommand(ErrorDischarge);
        }

        /// <summary>The station's parameters: its weight and the set weight that the hopper doses to.</summary>
        public StationParameter Parameter { get; }

        /// <summary>The hopper's number on the line, 1 ...</summary>
        public int TankNo { get; }

        public TankControl TankControl { get; }

        /// <summary>The hopper's register group in the device service (SetBucket).</summary>
        public Group GroupAddress { get; }

        public TankControlAddress ReadControlAddress { get { return TankControl.ReadControlAddress; } }

        public RelayCommand ClickCommandStart { get; }
        public RelayCommand ClickCommandStop { get; }
        public RelayCommand ClickCommandManual { get; }
        public RelayCommand ClickErrorContinue { get; }
        public RelayCommand ClickErrorDischarge { get; }

        private bool _Running;
        /// <summary>A run (dosing or manual feeding) is on.</summary>
        public bool Running { get { return _Running; } private set { Set(ref _Running, value); } }

        private bool _Error;
        /// <summary>The run has timed out and waits for ErrorContinue or ErrorDischarge.</summary>
        public bool Error { get { return _Error; } private set { Set(ref _Error, value); } }

        private int _Speed;
        /// <summary>0 stopped, 1 big screw, 2 inching.</summary>
        public int Speed { get { return _Speed; } private set { Set(ref _Speed, value); } }

        private double _Flow;
        /// <summary>Net weight per second of the run.</summary>
        public double Flow { get { return _Flow; } private set { Set(ref _Flow, value); } }

        private double _ActualValue;
        /// <summary>Net weight of the run (scale unit).</summary>
        public double ActualValue { get { return _ActualValue; } private set { Set(ref _ActualValue, value); } }

        private long _ElapsedMilliseconds;
        /// <summary>Time at the present speed.</summary>
        public long ElapsedMilliseconds { get { return _ElapsedMilliseconds; } private set { Set(ref _ElapsedMilliseconds, value); } }

        private long _TotalElapsedMilliseconds;
        /// <summary>Time since the run started.</summary>
        public long TotalElapsedMilliseconds { get { return _TotalElapsedMilliseconds; } private set { Set(ref _TotalElapsedMilliseconds, value); } }

        /// <summary>The station's weight when the last run started.</summary>
        public double TareWeight { get; private set; }

        /// <summary>A barrel that is not weighed passes: only its weight is taken as the tare.</summary>
        public virtual void EmptyRunStart(out double TareWeight)
        {
            TareWeight = Parameter.Weight;
            Parameter.TareWeight = TareWeight;
            this.TareWeight = TareWeight;
            ActualValue = 0;
        }

        /// <summary>Doses to the station's set weight; returns when the run has ended.</summary>
        public virtual void Start(out double TareWeight)
        {
            Run(true, out TareWeight);
        }

        /// <summary>The Start button: doses in the background, unless the hopper already runs.</summary>
        public virtual void Start(object obj)
        {
            if (!Running) Task.Factory.StartNew(() => Start(out double tare), TaskCreationOptions.LongRunning);
        }

        /// <summary>The Manual button: the operator feeds by hand, the hopper follows the weight until Stop.</summary>
        public virtual void Manual(object obj)
        {
            if (!Running) Task.Factory.StartNew(() => Run(false, out double tare), TaskCreationOptions.LongRunning);
        }

        /// <summary>The Stop button: ends the run with the weight reached.</summary>
        public virtual void Stop(object obj)
        {
            if (Running) command = Command.Stop;
        }

        /// <summary>After a timeout: feed on.</summary>
        public virtual void ErrorContinue(object obj)
        {
            if (Error) command = Command.Continue;
        }

        /// <summary>After a timeout: give the hopper up.</summary>
        public virtual void ErrorDischarge(object obj)
        {
            if (Error) command = Command.Discharge;
        }

        /// <summary>Ends any run without a record and switches the feed off.</summary>
        public void Reset()
        {
            if (Running) command = Command.Reset;
            FeedOff();
        }

        /// <summary>Clears the hopper's alarms in the PLC.</summary>
        public void RemoveAlarm()
        {
            Output("AlarmTimeOut", false);
            Output("AlarmOverproof", false);
            TankControl.WriteControlAddress.Speed3Zero = false;
            Device device = TankControl.Devices.FirstOrDefault(d => d.Name == "Speed3Zero");
            if (device != null) redisDbEx.UpdateHashValue("H" + device.Key, "Value", "0");
        }

        private void Run(bool Feed, out double TareWeight)
        {
            double target = Parameter.SetValue, tolerance = Parameter.Tolerance, drop = Parameter.Drop;
            command = Command.None;
            Running = true;
            EmptyRunStart(out TareWeight);
            int isError = 0;
            var total = Stopwatch.StartNew();
            var stage = Stopwatch.StartNew();
            try
            {
                if (Feed)
                {
                    Output("Leakproof", true);
                    Speed = 1;
                    Output("BigRun", true);
                }
                while (command != Command.Stop && command != Command.Reset)
                {
                    Thread.Sleep(20);
                    double net = Follow(total, stage);
                    if (!Feed) continue;
                    if (Speed == 1 && net >= target - drop)
                    {
                        Output("BigRun", false);
                        Speed = 0;
                        Settle();
                        Parameter.CalculateDrop = Parameter.ActualWeight - net;
                        if (Parameter.ActualWeight >= target - tolerance) break;
                        Speed = 2;
                        stage.Restart();
                        Output("InchRun", true);
                    }
                    else if (Speed == 2 && net >= target - tolerance)
                    {
                        Output("InchRun", false);
                        Settle();
                        if (Parameter.ActualWeight >= target - tolerance) break;
                        Output("InchRun", true);
                    }
                    if (ReadControlAddress.MeasuringTimeOut > 0 && total.Elapsed.TotalSeconds > ReadControlAddress.MeasuringTimeOut)
                    {
                        int speed = Speed;
                        FeedOff();
                        Output("AlarmTimeOut", true);
                        Error = true;
                        while (command == Command.None) Thread.Sleep(20);
                        Error = false;
                        Output("AlarmTimeOut", false);
                        if (command != Command.Continue)
                        {
                            if (command == Command.Discharge) isError = 2;
                            break;
                        }
                        command = Command.None;
                        total.Restart();
                        stage.Restart();
                        Speed = speed == 0 ? 2 : speed;
                        if (speed == 1) Output("Leakproof", true);
                        Output(Speed == 1 ? "BigRun" : "InchRun", true);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Business);
            }
            FeedOff();
            double actual = Follow(total, stage);
            if (isError == 0 && tolerance > 0 && Math.Abs(actual - target) > tolerance)
            {
                isError = 1;
                if (actual > target) Output("AlarmOverproof", true);
            }
            Running = false;
            if (command != Command.Reset) MeasuringComplete?.Invoke(this, target, actual, isError);
        }

        /// <summary>Shows the net weight, the flow and the times; returns the net weight.</summary>
        private double Follow(Stopwatch total, Stopwatch stage)
        {
            double net = Parameter.ActualWeight;
            ActualValue = net;
            Flow = total.Elapsed.TotalSeconds > 0 ? net / total.Elapsed.TotalSeconds : 0;
            ElapsedMilliseconds = stage.ElapsedMilliseconds;
            TotalElapsedMilliseconds = total.ElapsedMilliseconds;
            return net;
        }

        /// <summary>Waits while the material in flight lands.</summary>
        private void Settle()
        {
            Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, ReadControlAddress.TimeInertia)));
        }

        private void FeedOff()
        {
            Speed = 0;
            Output("BigRun", false);
            Output("InchRun", false);
            Output("Leakproof", false);
        }

        /// <summary>
        /// Asks the PLC to set the hopper's register Name (a TankControl device) and keeps the
        /// request in WriteControlAddress, which the engine's write loop compares with the PLC.
        /// </summary>
        private void Output(string Name, bool Value)
        {
            TankControlAddress write = TankControl.WriteControlAddress;
            switch (Name)
            {
                case "BigRun": write.Run = Value; break;
                case "InchRun": write.InchRun = Value; break;
                case "Leakproof": write.Leakproof = Value; break;
                case "AlarmTimeOut": write.AlarmTimeOut = Value; break;
                case "AlarmOverproof": write.AlarmOverproof = Value; break;
            }
            Device device = TankControl.Devices.FirstOrDefault(d => d.Name == Name);
            if (device != null) redisDbEx.WriteControlAddr(device.Key, Value ? "1" : "0");
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
