/*
 * Exercises RedisDatabaseEx against a local Redis database that is emptied before each test, with
 * Gateway answering requests in the PLC gateway's place while it is in scope. Single register
 * reads and writes are requested, shown to stay Underway without a gateway, then polled to
 * completion. A device group's asynchronous write and read report through events, and an
 * unanswered read ends in a time-out. A four-register handshake cycle and the heartbeat alarm
 * check are covered too.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using RedisService.DeviceItem;
using RedisService.Redis;
using Xunit;

namespace Base.Tests
{
    [Collection("redis")]
    public class RedisServiceTests
    {
        /// <summary>
        /// Database 9 is kept apart from database 15, which the form tests use for their word
        /// hashes.
        /// </summary>
        const int DbIndex = 9;
        readonly RedisDatabaseEx db;

        public RedisServiceTests()
        {
            db = new RedisServer("", "127.0.0.1", 6379).GetDataBase(DbIndex);
            // xunit builds a new instance for each test, so each test starts on an empty database.
            db.RedisDatabase.Execute("FLUSHDB");
        }

        /// <summary>
        /// Calls check every 20 ms while it returns Underway, for at most 5 s; a request nobody
        /// serves returns Underway, so the assert fails instead of the test hanging.
        /// </summary>
        static OperationEnum Poll(Func<OperationEnum> check)
        {
            var sw = Stopwatch.StartNew();
            var r = check();
            while (r == OperationEnum.Underway && sw.ElapsedMilliseconds < 5000) { Thread.Sleep(20); r = check(); }
            return r;
        }

        [Fact]
        public void ReadRegister_ReturnsTheValueTheGatewayFetched()
        {
            db.ReadControlAddr("D100");
            // Without a gateway the request stays open, so the OK below comes from the gateway and
            // not from the request itself.
            Assert.Equal(OperationEnum.Underway, db.CheckReadComplete("D100", out _));
            string value = null;
            using (new Gateway(db.RedisDatabase, new Dictionary<string, string> { ["D100"] = "1234" }, "D100"))
            {
                Assert.Equal(OperationEnum.OK, Poll(() => db.CheckReadComplete("D100", out value)));
            }
            // value is the out argument of the last poll, the one that returned OK.
            Assert.Equal("1234", value);
        }

        [Fact]
        public void WriteRegister_CompletesWhenTheGatewayTookTheValue()
        {
            db.WriteControlAddr("D200", "55");
            Assert.Equal(OperationEnum.Underway, db.CheckWriteComplete("D200"));
            using (new Gateway(db.RedisDatabase, new Dictionary<string, string>(), "D200"))
            {
                Assert.Equal(OperationEnum.OK, Poll(() => db.CheckWriteComplete("D200")));
            }
            // The written value is kept in the hash named "H" plus the register key, field
            // "Value".
            Assert.Equal("55", db.GetHashValue("HD200", "Value"));
        }

        [Fact]
        public void Group_WriteCompletes_AndAnUnansweredReadTimesOut()
        {
            // The gateway below serves only D300, yet both devices end OK with their values
            // stored, so the SystemFlag device completes without the gateway.
            var devices = new List<Device>
            {
                new Device { Key = "D300", ClientHandle = 1, Value = "7" },
                new Device { Key = "SYS1", ClientHandle = 2, Value = "9", SystemFlag = true },
            };
            var group = db.CreateGroup(devices, 50, "tid");
            var written = new ManualResetEventSlim();
            List<Device> result = null; object handle = null;
            // The event is raised on another thread; the ManualResetEventSlim lets the test wait
            // for it with a bound.
            group.AsyncWriteComplete += (items, h) => { result = items; handle = h; written.Set(); };
            using (new Gateway(db.RedisDatabase, new Dictionary<string, string>(), "D300"))
            {
                group.AsyncWrite(devices);
                Assert.True(written.Wait(5000));
            }
            Assert.Equal("tid", handle);
            Assert.All(result, d => Assert.Equal(OperationEnum.OK, d.ResultID));
            Assert.Equal("7", db.GetHashValue("HD300", "Value"));
            Assert.Equal("9", db.GetHashValue("HSYS1", "Value"));

            // The system register read again from the write's result: its new value, not the old one.
            db.UpdateHashValue("HSYS1", "Value", "10");
            var read = new ManualResetEventSlim();
            group.AsyncReadComplete += (items, h) => { result = items; read.Set(); };
            // Changed straight in Redis, with no gateway running, the system register still reads
            // back as "10".
            group.AsynRead(result.Where(d => d.SystemFlag).ToList());
            Assert.True(read.Wait(5000));
            Assert.Equal("10", result.Single().Value);
            // Reset so the waits below see only the next read's completion.
            read.Reset();

            // Nobody serves the read flag: after 10 s the device reports TimeOut.
            group.AsynRead(devices.Take(1).ToList());
            // No completion in the first 8 s but one within the next 5 s puts the time-out between
            // 8 and 13 s.
            Assert.False(read.Wait(8000));
            Assert.True(read.Wait(5000));
            Assert.Equal(OperationEnum.TimeOut, result.Single().ResultID);
            group.Dispose();
        }

        [Fact]
        public void PcHandShake_RunsAWholeCycle()
        {
            string[] keys = { "M1", "M2", "M3", "M4" };
            // Four devices M1 to M4 with client handles 1 to 4.
            var group = new Group { Devices = keys.Select((k, i) => new Device { Key = k, ClientHandle = i + 1 }).ToList() };
            var shake = new PcHandShake(db, group, "TestShake");
            var done = new ManualResetEventSlim();
            int client = -1;
            shake.DeviceActionComplete += c => { client = c; done.Set(); };
            using (new Gateway(db.RedisDatabase, new Dictionary<string, string>(), keys) { Handshake = keys })
            {
                // The number passed in is the one DeviceActionComplete reports at the end of the
                // cycle.
                shake.DeviceAction(3);
                Assert.True(done.Wait(10000));
            }
            Assert.Equal(3, client);
            // A whole cycle leaves all four handshake registers at "0".
            Assert.All(keys, k => Assert.Equal("0", db.GetHashValue("H" + k, "Value")));
        }

        [Fact]
        public void GetCommunication_AlarmsOnALateOrMissingHeartbeat()
        {
            // true means an alarm: with no heartbeat keys at all the link counts as lost.
            Assert.True(db.GetCommunication(1000));                 // no heartbeats yet
            db.UpdateStringValue("HT001", "100000");
            db.UpdateStringValue("HT002", "99500");
            // 100000 − 99500 = 500, within the 1000 limit, so no alarm.
            Assert.False(db.GetCommunication(1000));
            db.UpdateStringValue("HT002", "98000");
            // 100000 − 98000 = 2000 exceeds 1000, so the alarm is back.
            Assert.True(db.GetCommunication(1000));
            db.UpdateStringValue("HT002", "abc");
            // A heartbeat that is no number raises the alarm as well.
            Assert.True(db.GetCommunication(1000));
        }
    }
}
