/*
 * Loads system settings from _systemConfig into the shared Veltevex settings, reads device
 * services from an XML file beside the assembly and opens a cache database for the entries named
 * "1". It also applies the form language and converts device values in both directions. JudgeValue
 * checks display text, WriteRedisPLCValue scales it to controller integers before writing, and
 * RedRedisPLCValue divides stored integers back into display text. Callers fill _systemConfig and
 * _languageDic first. setForm should run before SetLanguage so that Veltevex.Language already
 * holds the configured language.
 */
using FormSystem.Common;
using RedisService;
using RedisService.DeviceItem;
using RedisService.Redis;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ControllerSetting.Forms
{
    /// <summary>
    /// Base form that loads system settings into Veltevex, connects to the cache server and converts
    /// device values between display text and scaled controller integers.
    /// </summary>
    public class FrmTemp : global::FrmTemp.PublicFrmTemp
    {
        /// <summary>
        /// 设备注册服务
        /// </summary>
        public List<DeviceService> deviceServices = new List<DeviceService>();
        /// <summary>
        /// 系统参数
        /// </summary>
        public Dictionary<string, string> _systemConfig = new Dictionary<string, string>();
        /// <summary>
        /// 用户参数
        /// </summary>
        public Dictionary<string, string> _loginUser = new Dictionary<string, string>();
        /// <summary>
        /// 语言词典
        /// </summary>
        public Dictionary<string, Hashtable> _languageDic = new Dictionary<string, Hashtable>();
        /// <summary>
        /// Stays null until setForm finds a non-empty IP; it is still null if the XML file is
        /// missing, no entry is named "1" or setForm failed.
        /// </summary>
        public RedisDatabaseEx redisDbEx;
        public RedisServer RServer;

        public FrmTemp()
        {

        }

        /// <summary>
        /// 设置窗体
        /// </summary>
        public void setForm()
        {
            // Any exception, including a failed number conversion or XML read, is logged and
            // shown, and the form is closed.
            try
            {
                // A missing key shows its own message and leaves the matching Veltevex value unchanged;
                // the remaining keys are still read.
                if (_systemConfig.Count > 0)
                {
                    if (KeyTips(_systemConfig, "connstring"))
                    {
                        Veltevex.ConnString = _systemConfig["connstring"];
                    }
                    if (KeyTips(_systemConfig, "DBIP"))
                    {
                        Veltevex.DBIP = _systemConfig["DBIP"];
                    }
                    if (KeyTips(_systemConfig, "RedisConns"))
                    {
                        Veltevex.RedisConns = _systemConfig["RedisConns"];
                    }
                    if (KeyTips(_systemConfig, "RedisIP"))
                    {
                        Veltevex.RedisIP = _systemConfig["RedisIP"];
                    }
                    if (KeyTips(_systemConfig, "Language"))
                    {
                        Veltevex.Language = _systemConfig["Language"];
                    }
                    if (KeyTips(_systemConfig, "ScaleNum"))
                    {
                        // Convert.ToInt16 throws on non-numeric or out-of-range text, which jumps
                        // to the catch block. The keys after it are then not read.
                        Veltevex.ScaleNum = Convert.ToInt16(_systemConfig["ScaleNum"]);
                    }
                    if (KeyTips(_systemConfig, "EmptyScaleNum"))
                    {
                        Veltevex.EmptyScaleNum = Convert.ToInt16(_systemConfig["EmptyScaleNum"]);
                    }
                    if (KeyTips(_systemConfig, "EachScaleBucketNum"))
                    {
                        Veltevex.EachScaleBucketNum = Convert.ToInt16(_systemConfig["EachScaleBucketNum"]);
                    }
                }

                string strDSPath = Veltevex.AssemblyDirectoryPre + @"\DeviceService.xml";
                // Without the file the method returns with the Veltevex settings applied but no
                // cache connection.
                if (!File.Exists(strDSPath))
                {
                    return;
                }
                var deviceServexs = ControllerLib.Business.Convert.XMLConvert.XMLFileConvertClass<List<DeviceService>>(strDSPath);
                // Replaces deviceServices with only those entries whose Name is "1"; all other
                // entries are dropped.
                deviceServices = deviceServexs.Where(w => w.Name == "1").ToList();
                //创建REDIS连接
                var redisIP = deviceServices.Select(s => s.IP).FirstOrDefault();
                // Covers both an empty filtered list and a first entry with no IP.
                if (string.IsNullOrEmpty(redisIP))
                {
                    return;
                }
                // Taken from the same first entry as the IP, so the IP and database index always
                // belong together.
                int redisDBIndex = deviceServices.Select(s => s.DBIndex).FirstOrDefault();
                RServer = new RedisServer(redisIP);
                redisDbEx = RServer.GetDataBase(redisDBIndex);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Debug);
                MessageBox.Show(ex.Message);
                this.Close();
            }
        }

        /// <summary>
        /// 配置项提示
        /// </summary>
        private bool KeyTips(Dictionary<string, string> keyValues, string key)
        {
            // Each missing key shows its own message box, so several can appear in one setForm
            // call.
            if (keyValues.ContainsKey(key)) { return true; };
            MessageBox.Show("缺少系统配置项【" + key + "】");
            return false;
        }

        /// <summary>
        ///  设置程序语言
        /// </summary>
        public void SetLanguage()
        {
            // The word mapping is loaded once and shared through Veltevex by all later forms.
            if (Veltevex.listWordLangMapping.Count <= 0)
            {
                // Loaded once, from AssemblyDirectory rather than AssemblyDirectoryPre.
                Veltevex.listWordLangMapping = this.LoadFormWordMapping(Veltevex.AssemblyDirectory);
            }
            // The dictionary of the first form that finds Veltevex.languageDic empty is used; the
            // dictionaries of later forms are ignored.
            if (Veltevex.languageDic.Count <= 0)
            {
                Veltevex.languageDic = _languageDic;
            }
            // Uses the shared Veltevex mapping and dictionary, not this form's _languageDic, so
            // the first form's dictionary wins.
            this.SetFormLanguage(this, Veltevex.Language, Veltevex.listWordLangMapping, Veltevex.languageDic);
        }

        /// <summary>
        /// 填写值判断
        /// </summary>
        public string JudgeValue(List<Device> devices)
        {
            // An empty result means no error was found.
            if (devices == null || devices.Count <= 0)
            {
                return string.Empty;
            }
            // The {0} placeholder receives the device Description, so the message names the faulty
            // field. The text after the code is the fallback when the code is not found.
            var errTips = "[{0}]" + Veltevex.GetWordByCode("W1218", "填写的值不正确");
            // Returns at the first invalid item; later items are not checked. Null items and empty
            // values are accepted.
            foreach (var item in devices)
            {
                if (item == null || string.IsNullOrEmpty(item.Value))
                {
                    continue;
                }
                // Lower-casing lets "TRUE" or "False" pass the BOOL check below.
                string lowerValue = item.Value.ToLower();
                double d = item.DecimalDigit;
                switch (item.DataType)
                {
                    //BOOL
                    case 3:
                        if (lowerValue != "0" &&
                            lowerValue != "1" &&
                            lowerValue != "true" &&
                            lowerValue != "false")
                        {
                            return string.Format(errTips, item.Description);
                        }
                        break;
                    //INT
                    case 7:
                        // The scaled value must fit Int16, e.g. "3.27" with DecimalDigit 2 gives
                        // 327, which passes; "327.68" gives 32768 and "-327.69" gives -32769,
                        // which are rejected.
                        if (!Veltevex.IsNumer(lowerValue) ||
                            !Veltevex.IsDouble(lowerValue) ||
                            Convert.ToDouble(lowerValue) * Math.Pow(10, d) > Int16.MaxValue ||
                            Convert.ToDouble(lowerValue) * Math.Pow(10, d) < Int16.MinValue)
                        {
                            return string.Format(errTips, item.Description);
                        }
                        break;
                    // Same check against the Int32 range. For example, "2147483.648" with
                    // DecimalDigit 3 scales to 2147483648, which is above Int32.MaxValue and is
                    // rejected.
                    case 9:
                        if (!Veltevex.IsNumer(lowerValue) ||
                            !Veltevex.IsDouble(lowerValue) ||
                            Convert.ToDouble(lowerValue) * Math.Pow(10, d) > Int32.MaxValue ||
                            Convert.ToDouble(lowerValue) * Math.Pow(10, d) < Int32.MinValue)
                        {
                            return string.Format(errTips, item.Description);
                        }
                        break;
                    // Other data types are not validated.
                    default:
                        continue;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 恢复Redis里存储的PLC值
        /// </summary>
        public Device RedRedisPLCValue(Device device)
        {
            if (string.IsNullOrEmpty(device.Value))
            {
                return device;
            }
            string value = device.Value;
            double d = device.DecimalDigit;
            switch (device.DataType)
            {
                //BOOL
                case 3:
                    // Only "1" becomes "true"; any other stored text, including "true", becomes
                    // "false".
                    device.Value = value == "1" ? "true" : "false";
                    break;
                //INT
                case 7:
                    // Divides by 10 to the power DecimalDigit, e.g. "327" with DecimalDigit 2
                    // gives 3.27. Convert.ToInt16 throws on text with a decimal point or outside
                    // the Int16 range.
                    device.Value = Convert.ToString(Convert.ToInt16(value) / Math.Pow(10, d));
                    break;
                case 9:
                    device.Value = Convert.ToString(Convert.ToInt32(value) / Math.Pow(10, d));
                    break;
                default:
                    break;
            }
            return device;
        }

        /// <summary>
        /// Unlike the single-device overload, this also replaces Description from LanguageCode,
        /// even for items with no value. Items are changed in place and the same list is returned.
        /// </summary>
        public List<Device> RedRedisPLCValue(List<Device> devices)
        {
            if (devices == null || devices.Count <= 0)
            {
                return devices;
            }
            foreach (var item in devices)
            {
                if (item == null)
                {
                    continue;
                }

                // An empty lookup result keeps the existing Description.
                if (!string.IsNullOrEmpty(item.LanguageCode))
                {
                    var findWords = Veltevex.GetWordByCode(item.LanguageCode, "");
                    if (!string.IsNullOrEmpty(findWords))
                    {
                        item.Description = findWords;
                    }
                }
                if (string.IsNullOrEmpty(item.Value))
                {
                    continue;
                }
                string value = item.Value;
                double d = item.DecimalDigit;
                switch (item.DataType)
                {
                    //BOOL
                    case 3:
                        item.Value = value == "1" ? "true" : "false";
                        break;
                    //INT
                    case 7:
                        item.Value = Convert.ToString(Convert.ToInt16(value) / Math.Pow(10, d));
                        break;
                    case 9:
                        item.Value = Convert.ToString(Convert.ToInt32(value) / Math.Pow(10, d));
                        break;
                    default:
                        break;
                }
            }
            return devices;
        }

        /// <summary>
        /// 转换PLC的值，在写入Redis时
        /// </summary>
        public List<Device> WriteRedisPLCValue(List<Device> devices)
        {
            // Reverse of RedRedisPLCValue. Items are changed in place, so the caller's list holds
            // controller values afterwards.
            if (devices == null || devices.Count <= 0)
            {
                return devices;
            }
            foreach (var item in devices)
            {
                if (item == null || string.IsNullOrEmpty(item.Value))
                {
                    continue;
                }
                string value = item.Value;
                double d = item.DecimalDigit;
                switch (item.DataType)
                {
                    //BOOL
                    case 3:
                        // "1" and "0" are kept as they are; other text goes to Convert.ToBoolean,
                        // which accepts only "true" or "false" in any case and otherwise throws
                        // FormatException.
                        item.Value = (value == "1" || (value != "0" && Convert.ToBoolean(value))) ? "1" : "0";
                        break;
                    //INT
                    case 7:
                        // Convert.ToInt16 rounds the scaled double to the nearest integer, with
                        // halves going to the even one, e.g. "2.5" with DecimalDigit 0 gives 2.
                        // Values outside Int16 throw OverflowException, which is not caught here;
                        // running JudgeValue first rejects them.
                        item.Value = Convert.ToString(Convert.ToInt16(Convert.ToDouble(value) * Math.Pow(10, d)));
                        break;
                    case 9:
                        // Same as the Int16 case but with the Int32 range.
                        item.Value = Convert.ToString(Convert.ToInt32(Convert.ToDouble(value) * Math.Pow(10, d)));
                        break;
                    default:
                        break;
                }
            }
            return devices;
        }

        /// <summary>
        /// 设置语言
        /// </summary>
        /// <param name="devices"></param>
        public void SetLanguage(List<Device> devices)
        {
            // Applies the same Description translation as the list overload of RedRedisPLCValue,
            // without converting values.
            if (devices == null || devices.Count <= 0)
            {
                return;
            }
            foreach (var item in devices)
            {
                if (item == null)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(item.LanguageCode))
                {
                    var findWords = Veltevex.GetWordByCode(item.LanguageCode, "");
                    if (!string.IsNullOrEmpty(findWords))
                    {
                        item.Description = findWords;
                    }
                }
            }
        }

        /// <summary>
        /// 深度复制LIST对象
        /// </summary>
        public static T ListDeepCopy<T>(T obj)
        {
            // Copies by an XML round trip. Only public read/write members are serialized, so other
            // state is not copied, and T needs a public parameterless constructor.
            object retval;
            using (MemoryStream ms = new MemoryStream())
            {
                //序列化成流
                XmlSerializer Formatter = new XmlSerializer(typeof(T));
                Formatter.Serialize(ms, obj);
                // Rewinds the stream; without this, Deserialize would start at the end of the
                // written data and fail.
                ms.Seek(0, SeekOrigin.Begin);
                //反序列化成对象
                retval = Formatter.Deserialize(ms);
                ms.Close();
            }
            return (T)retval;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Assigned only in InitializeComponent; otherwise it stays null, which is why Dispose
        /// checks it before disposing.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region 设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "FrmTemp";
        }
        #endregion
    }
}
