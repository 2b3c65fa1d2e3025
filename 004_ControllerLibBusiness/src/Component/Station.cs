using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common;
using ControllerLib.Business.Model;
using ControllerLib.Business.Model.CommonEnum;
using ControllerModel;
using RedisService.DeviceItem;
using RedisService.Redis;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// A weighing station: its scale (Parameter) and its Each hoppers, numbered
    /// (Number-1)*Each+1 .. Number*Each on the line (a station past the hoppers, an empty scale,
    /// has none). Start() doses the barrel on the scale: each hopper in turn to its line of the
    /// batch (Parameter.FormulaModels, kg, shown on the station x1000), reporting each weighing as
    /// TankMeasuringComplete, then WeighComplete. While a hopper runs, the station follows its
    /// scale's weight (Redis db 1 "TI", HT_&lt;Number&gt;_12 in tenths).
    /// </summary>
    public class Station
    {
        public delegate void WeighCompleteEventArgs(int Number);

        public delegate void TankMeasuringCompleteEventArgs(int Number, WeighingRecordModel weighingRecordModel);

        /// <summary>All the station's hoppers are done with the barrel.</summary>
        public event WeighCompleteEventArgs WeighComplete;

        /// <summary>A hopper has weighed (in the automatic cycle, or from its own buttons).</summary>
        public event TankMeasuringCompleteEventArgs TankMeasuringComplete;

        private readonly RedisDatabaseEx redisDbEx;
        private readonly RedisDatabaseEx redisTIEx;
        /// <summary>The batch line being dosed by the automatic cycle.</summary>
        private FormulaModel dosingLine;
        /// <summary>Counts resets; a run that a reset overtook reports nothing.</summary>
        private int resets;

        public Station(int Number, int Each, StationParameter Parameter, TankControl[] TankControls, RedisDatabaseEx redisDbEx, RedisDatabaseEx redisTIEx, DeviceService deviceService,
            SystemState SystemState, Dictionary<string, string> systemConfig, Dictionary<string, string> loginUser)
        {
            this.Number = Number;
            this.Each = Each;
            this.Parameter = Parameter;
            this.redisDbEx = redisDbEx;
            this.redisTIEx = redisTIEx;
            Group setBucket = deviceService?.Groups?.FirstOrDefault(g => g.Name == "SetBucket");
            var tanks = new List<BaseTank>();
            for (int tankNo = (Number - 1) * Each + 1; tankNo <= Number * Each && tankNo <= TankControls.Length; tankNo++)
            {
                var tank = new BaseTank(Parameter, tankNo, TankControls, redisDbEx, setBucket, SystemState, systemConfig, loginUser);
                tank.MeasuringComplete += Tank_MeasuringComplete;
                // A hopper tares on the weight of the moment it starts.
                tank.PropertyChanged += (sender, e) => { if (e.PropertyName == "Running" && ((BaseTank)sender).Running) ReadWeight(); };
                tanks.Add(tank);
            }
            this.Tanks = tanks.ToArray();
            new Thread(FollowWeight) { IsBackground = true, Name = "Station" + Number }.Start();
        }

        public int Number { get; }

        public int Each { get; }

        public StationParameter Parameter { get; }

        public BaseTank[] Tanks { get; }

        /// <summary>The batch on the scale.</summary>
        public List<FormulaModel> FormulaModels { get { return Parameter.FormulaModels; } }

        /// <summary>The scale's alarms as read from the PLC.</summary>
        public StationAttributeModel Alarm { get { return Parameter.ReadStationAttribute; } }

        /// <summary>The barrel's weight when the station started on it.</summary>
        public double MeasuringBucketWeight { get; set; }

        /// <summary>Doses the barrel on the scale in the background; WeighComplete follows.</summary>
        public void Start()
        {
            Parameter.IsComplete = false;
            int run = resets;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ReadWeight();
                    MeasuringBucketWeight = Parameter.Weight;
                    // The first station that weighs a barrel takes its empty weight, which moves on with it.
                    if (Parameter.EmptyWeight == 0) Parameter.EmptyWeight = Parameter.Weight;
                    foreach (BaseTank tank in Tanks)
                    {
                        if (run != resets) return;
                        if (Parameter.StationTank != StationEnum.MeasuringTank)
                        {
                            tank.EmptyRunStart(out double emptyTare);
                            continue;
                        }
                        FormulaModel line = Parameter.FormulaModels?.FirstOrDefault(f => f.TankNo == tank.TankNo);
                        if (line == null || line.SetValue <= 0 || line.IsComplete) continue;
                        Parameter.SetValue = line.SetValue * 1000;
                        Parameter.Tolerance = line.Tolerance * 1000;
                        Parameter.Drop = line.Drop * 1000;
                        dosingLine = line;
                        tank.Start(out double tare);
                        dosingLine = null;
                    }
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.Business);
                }
                if (run != resets) return;
                Parameter.IsComplete = true;
                WeighComplete?.Invoke(Number);
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>Stops the station's hoppers (their feed off) without a record.</summary>
        public void Reset()
        {
            Interlocked.Increment(ref resets);
            dosingLine = null;
            foreach (BaseTank tank in Tanks) tank.Reset();
        }

        /// <summary>Clears the scale's overproof and its hoppers' alarms in the PLC.</summary>
        public void RemoveAlarm()
        {
            Parameter.WriteStationAttribute.ReweighingOverproof = false;
            Device device = Parameter.Devices.FirstOrDefault(d => d.Name == "ReviewOverproof");
            if (device != null) redisDbEx.WriteControlAddr(device.Key, "0");
            foreach (BaseTank tank in Tanks) tank.RemoveAlarm();
        }

        /// <summary>
        /// A hopper's weighing as a record (kg) of the batch line: the automatic cycle also writes
        /// it into the line (ActualValue, IsError, done) and marks the station's weighing error.
        /// </summary>
        private void Tank_MeasuringComplete(BaseTank Tank, double SetValue, double ActualValue, int IsError)
        {
            FormulaModel line = dosingLine ?? Parameter.FormulaModels?.FirstOrDefault(f => f.TankNo == Tank.TankNo);
            if (dosingLine != null)
            {
                dosingLine.ActualValue = Math.Round(ActualValue / 1000, 4);
                dosingLine.TareWeight = Tank.TareWeight;
                dosingLine.IsError = IsError;
                dosingLine.IsComplete = true;
                if (IsError > 0) Parameter.IsWeighingError = true;
            }
            TankMeasuringComplete?.Invoke(Number, new WeighingRecordModel
            {
                Batch = Parameter.CurrentBatch,
                ChannelNo = string.Format("NO.{0:00}", Tank.TankNo),
                ChannelNo_Sort = Tank.TankNo,
                MaterialNo = line?.MaterialNo,
                MaterialName = line?.MaterialName,
                SetValue = Math.Round((decimal)SetValue / 1000, 4),
                WeighingValue = Math.Round((decimal)ActualValue / 1000, 4),
                IsError = IsError
            });
        }

        /// <summary>While a hopper runs, reads the scale's weight every 20 ms.</summary>
        private void FollowWeight()
        {
            while (true)
            {
                if (Tanks.Any(t => t.Running)) ReadWeight();
                Thread.Sleep(20);
            }
        }

        /// <summary>The scale's weight, from tenths.</summary>
        private void ReadWeight()
        {
            try
            {
                Parameter.Weight = int.Parse(redisTIEx.GetHashValue("HT_" + Number + "_12", "Value") ?? "0") / 10d;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.EveryCycle);
            }
        }
    }
}
