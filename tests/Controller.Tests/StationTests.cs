/*
 * Tests a Station by playing the PLC gateway and the scale through Redis, with no real devices.
 * NewStation clears the registers of the station's two hoppers and only then opens a Gateway over
 * them. Each test then starts a Scale, whose background thread reads each hopper's BigRun and
 * InchRun registers from db 0 every 20 ms and writes the barrel weight to db 1. Finally the test
 * sets a batch or a hopper's parameters and waits on the station's events or on register values.
 * Disposing the scale stops its thread before the gateway is disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Base.Tests;
using ControllerLib.Business.Component;
using ControllerLib.Business.Convert;
using ControllerLib.Business.Model;
using ControllerLib.Business.Model.CommonEnum;
using ControllerModel;
using RedisService.DeviceItem;
using RedisService.Redis;
using StackExchange.Redis;
using Xunit;

// A station doses its hoppers through the PLC registers of DeviceService.xml (Redis db 0) and
// follows its scale in Redis db 1. The test plays the gateway (Base.Tests' Gateway serves the
// write flags) and the scale: while a hopper's BigRun or InchRun register is on, material falls
// into the barrel, and some more after BigRun goes off.
public class StationTests
{
    /// <summary>
    /// Static, so every test instance shares one connection; xUnit makes a new instance per test,
    /// so plc and ti are per test but point at the same server.
    /// </summary>
    static readonly RedisServer server = new RedisServer("", "127.0.0.1", 6379);
    /// <summary>
    /// db 0 holds the PLC registers that the station and the Scale read; db 1 holds the scale
    /// reading the station follows.
    /// </summary>
    readonly RedisDatabaseEx plc = server.GetDataBase(0), ti = server.GetDataBase(1);

    /// <summary>The scale under a station: grams per 20 ms of each hopper's big screw, and what falls after it stops.</summary>
    sealed class Scale : IDisposable
    {
        readonly IDatabase plc, ti;
        readonly int station;
        /// <summary>
        /// Keyed by tank number. Rate is added on each 20 ms tick while BigRun is on. Fall is added
        /// once, when BigRun is first seen off.
        /// </summary>
        readonly Dictionary<int, int> Rate = new Dictionary<int, int>(), Fall = new Dictionary<int, int>();
        /// <summary>
        /// Written only by the loop thread and read by the test without a lock; the test reads it
        /// after the station reports it is done.
        /// </summary>
        public double Weight;
        /// <summary>
        /// Volatile so that the loop sees Dispose's stop request.
        /// </summary>
        volatile bool run = true;
        readonly Thread thread;

        public Scale(IDatabase plc, IDatabase ti, int station, double barrel, params (int tank, int rate, int fall)[] hoppers)
        {
            this.plc = plc; this.ti = ti; this.station = station; Weight = barrel;
            foreach (var h in hoppers) { Rate[h.tank] = h.rate; Fall[h.tank] = h.fall; }
            // Written before the thread starts, so db 1 already holds the empty barrel's weight
            // when the station first reads it.
            Write();
            // A background thread, so a test that fails before Dispose does not keep the process
            // alive.
            thread = new Thread(Loop) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// A register counts as on only when its Value field is exactly "1".
        /// </summary>
        bool On(int tank, string name) => plc.HashGet($"HCT13_T{tank}_{name}", "Value") == "1";
        /// <summary>
        /// Stored as integer tenths with truncation. For example, 1000 becomes "10000" and 1000.57
        /// becomes "10005".
        /// </summary>
        void Write() => ti.HashSet($"HT_{station}_12", "Value", ((int)(Weight * 10)).ToString());

        void Loop()
        {
            var wasOn = new Dictionary<int, bool>();
            while (run)
            {
                foreach (int tank in Rate.Keys)
                {
                    bool big = On(tank, "BigRun");
                    if (big) Weight += Rate[tank];
                    // wasOn starts empty, so a hopper never seen running adds no fall. The fall is
                    // added only on the tick after one where BigRun was on.
                    if (!big && wasOn.TryGetValue(tank, out bool was) && was) Weight += Fall[tank];
                    wasOn[tank] = big;
                    // Inching adds 1 per tick only for hoppers with a nonzero rate, so a hopper of
                    // rate 0 yields nothing in either mode.
                    if (On(tank, "InchRun") && Rate[tank] > 0) Weight += 1;
                }
                Write();
                // At rate 5, this tick gives about 250 units per second.
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Joining makes sure the loop writes nothing to db 1 once the using block ends.
        /// </summary>
        public void Dispose() { run = false; thread.Join(); }
    }

    /// <summary>
    /// Reads DeviceService.xml from the working folder on each call. Single throws unless exactly
    /// one service is named "1".
    /// </summary>
    static DeviceService Service() => XMLConvert.XMLFileConvertClass<List<DeviceService>>("DeviceService.xml").Single(s => s.Name == "1");

    /// <summary>A station of two hoppers, as Stations builds it, with the gateway serving its hoppers' registers.</summary>
    Station NewStation(int number, out Gateway gateway)
    {
        var service = Service();
        var setBucket = service.Groups.Where(g => g.Name == "SetBucket").ToList();
        // Builds tanks 1 to 16 from the SetBucket group.
        var tanks = Enumerable.Range(1, 16).Select(n => new TankControl(n, setBucket)).ToArray();
        // Station n owns tanks 2n-1 and 2n. For example, station 7 skips 12 tanks and takes 13 and
        // 14.
        var keys = tanks.Skip((number - 1) * 2).Take(2).SelectMany(t => t.Devices).Select(d => d.Key).ToArray();
        // Removes both the key and its "H" hash so that values left by an earlier run cannot leak
        // in; this must happen before the gateway starts serving them.
        foreach (var key in keys) { plc.RedisDatabase.KeyDelete(key); plc.RedisDatabase.KeyDelete("H" + key); }
        gateway = new Gateway(plc.RedisDatabase, new Dictionary<string, string>(), keys);
        var parameter = new StationParameter(number, service.Groups.Where(g => g.Name == "SetStation").ToList());
        var station = new Station(number, 2, parameter, tanks, plc, ti, service, null, new Dictionary<string, string>(), new Dictionary<string, string>());
        // Set after construction on station.Tanks, so it only affects this station's two hoppers.
        foreach (var tank in station.Tanks) tank.ReadControlAddress.TimeInertia = 0.1;   // the PLC's settle time
        return station;
    }

    static List<FormulaModel> Batch(params FormulaModel[] lines) => lines.ToList();

    /// <summary>
    /// Reads the same hash field that the Scale polls.
    /// </summary>
    string Register(int tank, string name) => plc.GetHashValue($"HCT13_T{tank}_{name}", "Value");

    [Fact]
    public void Station_doses_its_two_hoppers_in_turn_and_reports_each_weighing()
    {
        // Station 7 doses hoppers 13 and 14. Its scale starts at 1000, and each hopper gives 5 per
        // tick and 8 more after stopping.
        var station = NewStation(7, out var gateway);
        using (gateway)
        using (var scale = new Scale(plc.RedisDatabase, ti.RedisDatabase, 7, 1000, (13, 5, 8), (14, 5, 8)))
        {
            station.Parameter.StationTank = StationEnum.MeasuringTank;
            station.Parameter.CurrentBatch = 4;
            // Tank 1 belongs to station 1, so the station must skip that line and leave it
            // incomplete.
            station.Parameter.FormulaModels = Batch(
                new FormulaModel { TankNo = 13, ChannelNo = "NO.13", MaterialNo = "M13", SetValue = 0.5, Tolerance = 0.015, Drop = 0.12 },
                new FormulaModel { TankNo = 14, ChannelNo = "NO.14", MaterialNo = "M14", SetValue = 0.3, Tolerance = 0.015, Drop = 0.12 },
                new FormulaModel { TankNo = 1, ChannelNo = "NO.01", MaterialNo = "M01", SetValue = 0.2 });   // another station's hopper
            // The events fire on the station's threads, so the records are collected in a
            // thread-safe collection.
            var records = new BlockingCollection<WeighingRecordModel>();
            var done = new ManualResetEventSlim();
            station.TankMeasuringComplete += (n, r) => records.Add(r);
            station.WeighComplete += n => done.Set();

            station.Start();
            Assert.True(done.Wait(30000));

            var weighed = records.ToList();
            // Only the station's own hoppers are weighed, in batch order.
            Assert.Equal(new[] { "NO.13", "NO.14" }, weighed.Select(r => r.ChannelNo));
            // Set weight 0.5 ± tolerance 0.015 gives the range 0.485 to 0.515. The scale's 500
            // units correspond to 0.5 here.
            Assert.InRange(weighed[0].WeighingValue, 0.485m, 0.515m);
            Assert.InRange(weighed[1].WeighingValue, 0.285m, 0.315m);
            Assert.All(weighed, r => { Assert.Equal(0, r.IsError); Assert.Equal(4, r.Batch); });
            Assert.Equal(0.5m, weighed[0].SetValue);
            Assert.Equal("M13", weighed[0].MaterialNo);
            Assert.Equal(13, weighed[0].ChannelNo_Sort);
            // The batch carries the weighings on; the barrel's empty weight is kept for the total check.
            var line13 = station.FormulaModels.Single(f => f.TankNo == 13);
            Assert.True(line13.IsComplete);
            Assert.Equal((double)weighed[0].WeighingValue, line13.ActualValue, 4);
            Assert.False(station.FormulaModels.Single(f => f.TankNo == 1).IsComplete);
            Assert.True(station.Parameter.IsComplete);
            Assert.Equal(1000, station.Parameter.EmptyWeight);
            // 1000 + 500 + 300 = 1800, allowing both hoppers' tolerance of 15 units each.
            Assert.InRange(scale.Weight, 1770, 1830);
            // Every feed register is off again in the PLC.
            Thread.Sleep(200);
            foreach (int tank in new[] { 13, 14 })
                foreach (string name in new[] { "BigRun", "InchRun", "Leakproof" })
                    Assert.Equal("0", Register(tank, name));
        }
    }

    [Fact]
    public void A_hopper_that_times_out_is_given_up_an_overshoot_is_flagged_and_the_alarms_clear()
    {
        // Station 8 doses hoppers 15 and 16. Hopper 15 has rate 0. Hopper 16 drops 150 after
        // stopping, against a planned drop of 0.05, which is 50 units.
        var station = NewStation(8, out var gateway);
        using (gateway)
        using (var scale = new Scale(plc.RedisDatabase, ti.RedisDatabase, 8, 800, (15, 0, 0), (16, 5, 150)))
        {
            // Hopper 15 is bridged (nothing comes out); from 16 far more falls than its drop allows for.
            station.Tanks[0].ReadControlAddress.MeasuringTimeOut = 0.5;
            station.Parameter.StationTank = StationEnum.MeasuringTank;
            station.Parameter.FormulaModels = Batch(
                new FormulaModel { TankNo = 15, ChannelNo = "NO.15", SetValue = 0.2, Tolerance = 0.01, Drop = 0.05 },
                new FormulaModel { TankNo = 16, ChannelNo = "NO.16", SetValue = 0.2, Tolerance = 0.01, Drop = 0.05 });
            var records = new BlockingCollection<WeighingRecordModel>();
            var done = new ManualResetEventSlim();
            station.TankMeasuringComplete += (n, r) => records.Add(r);
            station.WeighComplete += n => done.Set();

            station.Start();
            var hopper15 = station.Tanks[0];
            // The error comes from hopper 15's 0.5 timeout, because its weight never changes.
            Assert.True(SpinWait.SpinUntil(() => hopper15.Error, 10000));
            Assert.True(SpinWait.SpinUntil(() => Register(15, "AlarmTimeOut") == "1", 2000));
            Assert.Equal("0", Register(15, "BigRun"));
            // The operator gives up on hopper 15 so the station moves on to hopper 16.
            hopper15.ClickErrorDischarge.Execute(null);
            Assert.True(done.Wait(30000));

            var weighed = records.ToList();
            // IsError 2 marks the abandoned hopper with no weight. IsError 1 marks the overshoot:
            // 0.2 + 0.01 = 0.21 is the upper bound, and the extra fall pushes the weight past it.
            Assert.Equal(2, weighed[0].IsError);
            Assert.Equal(0m, weighed[0].WeighingValue);
            Assert.Equal(1, weighed[1].IsError);
            Assert.True(weighed[1].WeighingValue > 0.21m);
            Assert.True(station.Parameter.IsWeighingError);
            // Once the station continues, hopper 15's timeout alarm is cleared while hopper 16's
            // overshoot alarm stays up.
            Assert.True(SpinWait.SpinUntil(() => Register(15, "AlarmTimeOut") == "0" && Register(16, "AlarmOverproof") == "1", 2000));

            station.RemoveAlarm();
            Assert.True(SpinWait.SpinUntil(() => Register(16, "AlarmOverproof") == "0", 2000));
            // RemoveAlarm clears both the PLC register and the hopper's own write flag.
            Assert.False(station.Tanks[1].TankControl.WriteControlAddress.AlarmOverproof);
        }
    }

    [Fact]
    public void A_hopper_doses_by_hand_to_the_set_weight_and_a_reset_stops_it()
    {
        // Station 6 doses hoppers 11 and 12. Hopper 12 has rate 0, so it can never reach a set
        // weight and keeps running until it is stopped.
        var station = NewStation(6, out var gateway);
        using (gateway)
        using (var scale = new Scale(plc.RedisDatabase, ti.RedisDatabase, 6, 500, (11, 5, 8), (12, 0, 0)))
        {
            var records = new BlockingCollection<WeighingRecordModel>();
            station.TankMeasuringComplete += (n, r) => records.Add(r);
            // The operator's set weight on the hopper (scale unit), then its Start button.
            station.Tanks[0].Parameter.SetValue = 200;
            station.Parameter.Tolerance = 15;
            station.Parameter.Drop = 100;
            // Starts hopper 11 on its own, without a batch.
            station.Tanks[0].ClickCommandStart.Execute(null);
            Assert.True(records.TryTake(out var record, 30000));
            Assert.Equal("NO.11", record.ChannelNo);
            // The set value of 200 in scale units is reported as 0.2. Tolerance 15 gives the range
            // 0.185 to 0.215.
            Assert.Equal(0.2m, record.SetValue);
            Assert.InRange(record.WeighingValue, 0.185m, 0.215m);

            // A hopper that runs is stopped by a reset: its feed goes off and nothing is recorded.
            var hopper12 = station.Tanks[1];
            hopper12.ClickCommandStart.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => Register(12, "BigRun") == "1", 2000));
            // Reset must switch off the feed and leak-proof registers of a hopper that is still
            // running.
            station.Reset();
            Assert.True(SpinWait.SpinUntil(() => !hopper12.Running && Register(12, "BigRun") == "0" && Register(12, "Leakproof") == "0", 2000));
            // A reset hopper reports no weighing.
            Assert.False(records.TryTake(out record, 300));
        }
    }
}
