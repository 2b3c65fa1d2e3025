using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FormSystem.Common;
using RedisService.DeviceItem;
using RedisService.Redis;
using Xunit;

namespace ControllerSetting.Tests
{
    // Inside the namespace, so FrmTemp is the settings forms' base and not the namespace FrmTemp.
    using ControllerSetting.Forms;

    /// <summary>
    /// The settings forms' base form (005) as a settings form uses it: the host's settings, the
    /// register map the program ships, the PLC's registers in Redis (the tests play the gateway).
    /// </summary>
    public class FrmTempTests
    {
        static readonly RedisDatabaseEx gateway = new RedisServer("127.0.0.1").GetDataBase(2);

        static FrmTempTests()
        {
            // A settings form runs one folder below the program, whose folder holds DeviceService.xml;
            // here that is the tests' folder.
            Veltevex.AssemblyDirectoryPre = AppDomain.CurrentDomain.BaseDirectory;
        }

        static Dictionary<string, string> Settings()
        {
            return new Dictionary<string, string> {
                { "connstring", "Data Source={0}" }, { "DBIP", "127.0.0.1" }, { "RedisConns", "" }, { "RedisIP", "127.0.0.1" },
                { "Language", "EN" }, { "ScaleNum", "6" }, { "EmptyScaleNum", "1" }, { "EachScaleBucketNum", "2" } };
        }

        /// <summary>A form that has run setForm on the settings, with no message box.</summary>
        static FrmTemp Form()
        {
            var form = new FrmTemp { _systemConfig = Settings() };
            Assert.Empty(Boxes(form.setForm));
            return form;
        }

        /// <summary>Runs action; answers the message boxes it shows with OK and returns their texts.</summary>
        static List<string> Boxes(Action action)
        {
            var texts = new List<string>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }

        /// <summary>The line's settings registers (PropertyParameter) of the form's register map, as a settings form copies them.</summary>
        static List<Device> Parameters(FrmTemp form)
        {
            return FrmTemp.ListDeepCopy(form.deviceServices[0].Groups.Single(g => g.Name == "PropertyParameter").Devices);
        }

        [Fact]
        public void SetForm_TakesTheSettingsAndConnectsTheRegisterService()
        {
            var form = Form();

            Assert.Equal(new object[] { "Data Source={0}", "127.0.0.1", "EN", 6, 1, 2 },
                new object[] { Veltevex.ConnString, Veltevex.RedisIP, Veltevex.Language, Veltevex.ScaleNum, Veltevex.EmptyScaleNum, Veltevex.EachScaleBucketNum });
            DeviceService service = Assert.Single(form.deviceServices);
            Assert.Equal("1", service.Name);
            // The form's database is the service's: what the gateway stores there, the form reads.
            gateway.UpdateHashValue("HP_Zero", "Value", "14025");
            Assert.Equal("14025", form.redisDbEx.GetHashValue("HP_Zero", "Value"));
        }

        [Fact]
        public void SetForm_NamesEachMissingSettingAndTakesTheOthers()
        {
            Veltevex.EachScaleBucketNum = 0;
            var settings = Settings();
            settings.Remove("DBIP");
            settings.Remove("RedisIP");

            var boxes = Boxes(new FrmTemp { _systemConfig = settings }.setForm);

            Assert.Equal(new[] { "缺少系统配置项【DBIP】", "缺少系统配置项【RedisIP】" }, boxes);
            Assert.Equal(2, Veltevex.EachScaleBucketNum);
        }

        [Fact]
        public void RedRedisPLCValue_ShowsTheRegistersAsTheirValues()
        {
            var form = Form();
            gateway.UpdateHashValue("HP_AM", "Value", "1");
            gateway.UpdateHashValue("HP_EmptyRun", "Value", "0");
            gateway.UpdateHashValue("HP_BucketCeiling", "Value", "1234");
            gateway.UpdateHashValue("HP_BucketFloor", "Value", "-25");
            var devices = Parameters(form).Where(d => new[] { "AM", "EmptyRun", "BucketCeiling", "BucketFloor" }.Contains(d.Name)).ToList();
            devices.ForEach(d => d.Value = form.redisDbEx.GetHashValue("H" + d.Key, "Value"));

            form.RedRedisPLCValue(devices);

            Assert.Equal(new[] { "true", "false", 123.4.ToString(), (-2.5).ToString() }, devices.Select(d => d.Value));
        }

        [Fact]
        public void JudgeValue_RefusesWhatIsNoNumberOrDoesNotFitItsType()
        {
            var form = Form();
            Device ceiling = Parameters(form).Single(d => d.Name == "BucketCeiling"), am = Parameters(form).Single(d => d.Name == "AM");
            Func<Device, string, string> judge = (device, value) => { device.Value = value; return form.JudgeValue(new List<Device> { am, device }); };
            am.Value = "TRUE";

            // Int16 with one decimal: -3276.8 .. 3276.7.
            foreach (string value in new[] { "3276.7", "-3276.8", "12", "" })
                Assert.Equal("", judge(ceiling, value));
            foreach (string value in new[] { "3276.8", "-3276.9", "12a", "1e3" })
                Assert.Equal("[桶重上限(kg)]填写的值不正确", judge(ceiling, value));
            Assert.Equal("[自动]填写的值不正确", judge(am, "yes"));
        }

        [Fact]
        public void WriteRedisPLCValue_ScalesTheEnteredValuesForThePlc()
        {
            var form = Form();
            var devices = Parameters(form).Where(d => d.Name == "Running" || d.Name == "MeteringStabilityTime" || d.Name == "ScaleToleranceFloor").ToList();
            devices[0].Value = "False";
            devices[1].Value = "2.5";
            devices[2].Value = "-1.5";

            form.WriteRedisPLCValue(devices);

            Assert.Equal(new[] { "0", "25", "-15" }, devices.Select(d => d.Value));

            // 1 and 0, which the check lets through for a BOOL, are written as they are.
            devices[0].Value = "1";
            form.WriteRedisPLCValue(devices.Take(1).ToList());
            Assert.Equal("1", devices[0].Value);
        }

        [Fact]
        public void SetLanguage_TranslatesTheDeviceNamesFromTheHostGlossary()
        {
            var form = Form();
            form._languageDic = new Dictionary<string, Hashtable> { { "EN", new Hashtable { { "PP101", "Settling time (s)" }, { "PP102", "" } } } };
            form.SetLanguage();
            var devices = Parameters(form).Where(d => d.Name == "MeteringStabilityTime" || d.Name == "BucketCeiling").ToList();

            form.SetLanguage(devices);

            Assert.Equal(new[] { "Settling time (s)", "桶重上限(kg)" }, devices.Select(d => d.Description));
        }
    }
}
