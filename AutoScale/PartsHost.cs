using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Configuration;
using System.Linq;
using ComponentParts;
using ComponentParts.IComposeEvent;
using Dongle;
using MenuAuthority.Common;
using MenuAuthority.DAL;
using RedisService.Redis;

namespace AutoScale
{
    /// <summary>
    /// What the shell hands its parts, free of WPF types: the menu and rights (D_Api) with the
    /// settings, the logged-in user and the glossary it fills, the dongle's answers, and the MEF
    /// container that makes the parts with these values under the names they import.
    /// </summary>
    public class PartsHost
    {
        public readonly D_Api Api = new D_Api();
        public readonly Dictionary<string, Hashtable> SystemRealParams = new Dictionary<string, Hashtable>();
        public readonly CompositionContainer Parts;
        readonly UsbDongle dongle = new UsbDongle();

        public PartsHost(ComposablePartCatalog catalog)
        {
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
                Api.systemConfig[key] = ConfigurationManager.AppSettings[key];
            // The printer reads its Redis options under RedisConns; the encrypted redisConns setting
            // is not set here, so there are none, and it connects to RedisIP:6379 as the base form does.
            if (!Api.systemConfig.ContainsKey("RedisConns"))
                Api.systemConfig["RedisConns"] = "";

            // The glossary (Redis db 15: a hash per language of word code to word), for the
            // language of the settings and each language of the menu (Type 9, its tag).
            var languages = Veltevex.dtMenu.Select("Type = '9'")
                .Select(r => r["MenuTag"].ToString() == "" ? "zh-CN" : r["MenuTag"].ToString())
                .Concat(new[] { Api.systemConfig["Language"] }).Distinct();
            RedisDatabaseEx db15 = new RedisServer(Api.systemConfig["RedisConns"], Api.systemConfig["RedisIP"], 6379).GetDataBase(15);
            foreach (string language in languages)
                Api.languageDic[language] = new Hashtable(db15.GetHashALL(language) ?? new Dictionary<string, string>());
            // The same glossary for the menu's headers, which D_Api reads through Veltevex before login.
            Veltevex.languageDic = Api.languageDic;

            Api.getExpiryDateDog = dongle.ExpiryDate;
            // With a handler, D_Api looks up the rights of a clicked menu and hands them to its plug-in.
            Api.MenuClick = (menuNo, rights) => { };

            Parts = new CompositionContainer(catalog);
            Parts.ComposeExportedValue("SystemConfig", Api.systemConfig);
            Parts.ComposeExportedValue("LoginUser", Api.loginUser);
            Parts.ComposeExportedValue("LanguageDic", Api.languageDic);
            Parts.ComposeExportedValue("Languages", Api.languageDic);
            Parts.ComposeExportedValue<ActionReturnParamsEventArgs>("CheckDog", dongle.Check);
            Parts.ComposeExportedValue("GetExpiryDateDog", Api.getExpiryDateDog);
            Parts.ComposeExportedValue("SystemRealParams", SystemRealParams);
        }

        /// <summary>Creates the parts exported as IActionCompose (the label printer) and starts each once.</summary>
        public void StartActions()
        {
            foreach (IActionCompose action in Parts.GetExportedValues<IActionCompose>())
                action.Action();
        }
    }
}
