using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using AutoScale.Model;
using ComponentParts;

namespace FormSystem.Common
{
    /// <summary>
    /// The project's one settings class: the station's settings (appSettings keys of the same
    /// name), the signed-in user, the shared caches the forms fill, and the word and input checks.
    /// </summary>
    public class Veltevex
    {
        static string S(string key, string def = "") { return ConfigurationManager.AppSettings[key] ?? def; }
        static int I(string key, int def = 0) { return int.TryParse(S(key), out int v) ? v : def; }
        static bool B(string key) { var v = S(key).Trim().ToUpper(); return v == "Y" || v == "TRUE" || v == "1"; }

        // Station settings
        public static bool IntegratedDbMode = B("IntegratedDbMode");
        public static string BU_Code = S("BU_Code");
        public static string MachineID = S("MachineID", "0");
        public static int MachineType = I("MachineType");
        public static int FunctionType = I("FunctionType");
        public static int ScaleNum = I("ScaleNum");
        public static int EmptyScaleNum = I("EmptyScaleNum");
        public static int EachScaleBucketNum = I("EachScaleBucketNum");
        public static bool MSBucket = B("MSBucket");
        public static int MSBucketNum = I("MSBucketNum");
        public static int OnLineManualScaleType = I("OnLineManualScaleType");
        public static string AllowDeleteFormula = S("AllowDeleteFormula");
        public static bool Drop = B("Drop");
        public static bool MESExist = B("MESExist");
        public static string FactoryCode2DBarcode = S("FactoryCode2DBarcode");
        public static string Language = S("Language");
        public static string ConnString = S("connstring");
        public static string DBIP = S("DBIP");
        public static string RedisIP = S("RedisIP", "127.0.0.1");
        public static string RedisConns = S("redisConns");
        public static bool SysSecurityMode = B("SysSecurityMode");
        public static string CloseExplorer = S("CloseExplorer");
        public static string NoAuthForceExit = S("NoAuthForceExit", "N");
        public static bool IsUseFinger = B("IsUseFinger");
        public static int EnrollCount = I("EnrollCount", 3);
        public static int LowestQuality = I("LowestQuality");

        /// <summary>Hopper count of this machine: the bins numbered 1..MachineType.</summary>
        public static int MachineNum() { return MachineType; }

        /// <summary>Folder this library was loaded from (not a shadow copy); the XML data files lie in its XML subfolder.</summary>
        public static string AssemblyDirectory = Path.GetDirectoryName(new Uri(typeof(Veltevex).Assembly.CodeBase).LocalPath);
        /// <summary>The folder above AssemblyDirectory, where the host program lies.</summary>
        public static string AssemblyDirectoryPre = Path.GetDirectoryName(AssemblyDirectory);

        // Signed-in user and shared state
        public static string UserNo = "", UserName = "", UserNickName = "", UserGroupNo = "";
        public static bool IsAppStarted, IsFingerRegister;
        public static DataTable dtMenu, dtMenuAuth, dtAuthority, dtMultiLanguageWordBank;
        public static string xmlFilePathMenuAuth, xmlFilePathAuthority;
        public static RedisService.Redis.RedisServer rdServer;
        public static RedisService.Redis.RedisDatabaseEx rhdb14, rhdb15;
        public static Dictionary<string, Hashtable> languageDic = new Dictionary<string, Hashtable>();
        public static List<AppConfigModel> AppConfigList = new List<AppConfigModel>();
        public static List<WordLangMappingModel> listWordLangMapping = new List<WordLangMappingModel>();

        static DataTable _dtMultiLanguageMapping;
        /// <summary>
        /// The form-word mapping (MultiLanguageXML\FormWordLanguageMapping.xml), read once; the
        /// first read also fills listWordLangMapping when it is still empty.
        /// </summary>
        public static DataTable dtMultiLanguageMapping
        {
            get
            {
                if (_dtMultiLanguageMapping == null)
                {
                    new DAL.D_WordBank()._ReadXmlToDtMultiMapping(AssemblyDirectory + @"\MultiLanguageXML\FormWordLanguageMapping.xml", ref _dtMultiLanguageMapping);
                    if (listWordLangMapping.Count == 0)
                        foreach (DataRow r in _dtMultiLanguageMapping.Rows)
                            listWordLangMapping.Add(new WordLangMappingModel { FormName = r[0].ToString(), ControlName = r[1].ToString(), WordCode = r[2].ToString() });
                }
                return _dtMultiLanguageMapping;
            }
        }

        /// <summary>
        /// The word for code in the current language from the glossary (Redis db 15), else def;
        /// without the Redis glossary, from the host's glossary languageDic (the settings forms, 005).
        /// </summary>
        public static string GetWordByCode(string code, string def)
        {
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(Language)) return def;
            if (rhdb15 == null) return languageDic.TryGetValue(Language, out Hashtable words) && words?[code] is string w && w != "" ? w : def;
            var word = (string)rhdb15.RedisDatabase.HashGet(Language, code);
            return string.IsNullOrEmpty(word) ? def : word;
        }

        /// <summary>As GetWordByCode(code, def), with null when the glossary has no word.</summary>
        public static string GetWordByCode(string code) { return GetWordByCode(code, null); }

        public static bool IsDesignMode() { return System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime; }

        public static string md5(string text)
        {
            using (var h = System.Security.Cryptography.MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in h.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""))) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        public static bool IsNumer(string s) { return s != null && Regex.IsMatch(s, @"^[-+]?\d+(\.\d+)?$"); }
        public static bool IsDouble(string s) { return double.TryParse(s, out _); }

        /// <summary>Letters, digits, '-' and '_', starting with a letter or digit.</summary>
        public bool isRegularWords(string s) { return s != null && Regex.IsMatch(s, @"^[A-Za-z0-9][A-Za-z0-9_-]*$"); }
        /// <summary>A non-negative decimal number.</summary>
        public bool isFloat(string s) { return s != null && Regex.IsMatch(s, @"^\d+(\.\d+)?$"); }
        /// <summary>A positive whole number.</summary>
        public bool isPosNum(string s) { return s != null && Regex.IsMatch(s, @"^[1-9]\d*$"); }
        public bool IsDate(string s) { return DateTime.TryParse(s, out _); }

        /// <summary>Runs a shell command line and waits for it.</summary>
        public void CmdExecute(string cmd)
        {
            using (var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd.exe", "/c " + cmd) { UseShellExecute = false, CreateNoWindow = true }))
                p.WaitForExit();
        }
    }
}
