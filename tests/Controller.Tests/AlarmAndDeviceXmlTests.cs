/*
 * Checks how AlarmNotify keeps its message, alarm list and lamp as devices go to 1 and 0. Also
 * checks that DeviceService.xml loads into register lists for each hopper and station.
 */
using System.Collections.Generic;
using System.Linq;
using ControllerLib.Business.Component;
using ControllerLib.Business.Convert;
using ControllerLib.Business.Model;
using RedisService.DeviceItem;
using Xunit;

public class AlarmAndDeviceXmlTests
{
    [Fact]
    public void Alarms_raised_and_cleared_keep_the_message_the_list_and_the_lamp()
    {
        // The first dictionary maps language codes to messages; A0301 is not in it, so that alarm
        // shows its Description instead, as the message asserted below shows.
        var alarms = new AlarmNotify(new Dictionary<string, string> { { "A0101", "Hopper 13 timed out" } }, new Dictionary<string, string>());
        alarms.AlarmChange(new Device { ClientHandle = 13, Value = "1", LanguageCode = "A0101", Description = "timeout" });
        alarms.AlarmChange(new Device { ClientHandle = 301, Value = "1", LanguageCode = "A0301", Description = "motor overload" });
        alarms.AlarmChange(new Device { ClientHandle = 13, Value = "1", LanguageCode = "A0101", Description = "timeout" });   // already raised
        // Messages are joined with commas in the order they were raised; the repeated raise of
        // handle 13 added no second entry.
        Assert.Equal("Hopper 13 timed out,motor overload", alarms.ErrorMessage);
        Assert.Equal(new[] { 13, 301 }, alarms.AlarmLists.Select(a => a.ClientHandle));

        // Clearing matches by ClientHandle alone; no language code is given.
        alarms.AlarmChange(new Device { ClientHandle = 13, Value = "0" });
        Assert.Equal("motor overload", alarms.ErrorMessage);
        Assert.Single(alarms.AlarmLists);

        // The PC's lamp is on while any lamp alarm is, whatever raised it.
        alarms.LightAlarmsChange(new Device { ClientHandle = 2, Value = "1", Type = "Tank13" });
        alarms.LightAlarmsChange(new Device { ClientHandle = 1, Value = "1", Type = "BucketsQty" });
        alarms.LightAlarmsChange(new Device { ClientHandle = 2, Value = "0", Type = "Tank13" });
        // Handle 1 is still on, so the lamp stays lit after handle 2 clears.
        Assert.True(alarms.PCWriteLight);
        alarms.LightAlarmsChange(new Device { ClientHandle = 1, Value = "0", Type = "BucketsQty" });
        Assert.False(alarms.PCWriteLight);
    }

    [Fact]
    public void The_device_service_file_gives_each_hopper_and_station_its_registers()
    {
        var services = XMLConvert.XMLFileConvertClass<List<DeviceService>>("DeviceService.xml");
        var service = services.Single(s => s.Name == "1");
        Assert.Equal("127.0.0.1", service.IP);
        var hopper = new TankControl(13, service.Groups.Where(g => g.Name == "SetBucket").ToList());
        Assert.Equal(new[] { "BigRun", "InchRun", "Leakproof", "AlarmTimeOut", "AlarmOverproof" }, hopper.Devices.Select(d => d.Name));
        // A key joins CT13, T with the hopper number, and the device name, so hopper 13's BigRun
        // becomes CT13_T13_BigRun.
        Assert.Equal("CT13_T13_BigRun", hopper.Devices[0].Key);
        var station = new StationParameter(7, service.Groups.Where(g => g.Name == "SetStation").ToList());
        Assert.Equal("CT13_S7_ReviewOverproof", station.Devices.Single().Key);

        // A missing file gives null rather than an exception.
        Assert.Null(XMLConvert.XMLFileConvertClass<List<DeviceService>>("NoSuchFile.xml"));
    }
}
