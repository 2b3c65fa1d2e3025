using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using ComponentParts;
using FormSystem.Common;

namespace FrmTemp
{
    /// <summary>
    /// The company base form of the menu's dialogs (012, 013, 016): the glossary translation and
    /// rights hiding of IFrmTemp, and the host's settings, user and glossary that a MEF part
    /// imports. As 001's BaseData.FrmTemp, it hands its Redis handles to the settings class
    /// Veltevex, whose word lookups and live data (db 14) the dialogs read.
    /// </summary>
    public class FrmTemp : IFrmTemp
    {
        /// <summary>The host's settings (its appSettings); "Language" is its current language.</summary>
        public Dictionary<string, string> systemConfig = new Dictionary<string, string>();
        /// <summary>The signed-in user ("UserNo", "UserName").</summary>
        public Dictionary<string, string> loginUser = new Dictionary<string, string>();
        /// <summary>The glossary: language, then word code to text.</summary>
        public Dictionary<string, Hashtable> languageDic = new Dictionary<string, Hashtable>();

        public FrmTemp()
        {
            Veltevex.rdServer = rdServer;
            Veltevex.rhdb14 = rhdb14;
            Veltevex.rhdb15 = rhdb15;
        }

        /// <summary>
        /// Called first in the dialog's Load: the form (translated again) and Veltevex's words follow the
        /// host's current language, which the host keeps in systemConfig["Language"] (IFrmTemp otherwise
        /// reads the Language setting); the operator the dialogs log is the host's signed-in user.
        /// </summary>
        public void fromInitialize()
        {
            string language, user;
            if (systemConfig != null && systemConfig.TryGetValue("Language", out language) && !string.IsNullOrEmpty(language))
            {
                FrmLanguage = Veltevex.Language = language;
                // IFrmTemp translated the form on its own Load, before this call, in the start-up language.
                SetLanguage();
            }
            if (loginUser != null && loginUser.TryGetValue("UserName", out user) && !string.IsNullOrEmpty(user))
                Veltevex.UserName = user;
        }
    }

    /// <summary>
    /// The base of the controller-setting forms (005), which translate from the host's glossary
    /// dictionary rather than from Redis.
    /// </summary>
    public class PublicFrmTemp : IFormManageCompose
    {
        /// <summary>
        /// The form-word mapping in dir\MultiLanguageXML\FormWordLanguageMapping.xml (the layout
        /// IFrmTemp reads); empty when the file is missing.
        /// </summary>
        public List<WordLangMappingModel> LoadFormWordMapping(string dir)
        {
            var list = new List<WordLangMappingModel>();
            var xmlPath = dir + "\\MultiLanguageXML\\FormWordLanguageMapping.xml";
            if (!System.IO.File.Exists(xmlPath)) return list;
            var doc = new System.Xml.XmlDocument();
            doc.Load(xmlPath);
            foreach (System.Xml.XmlNode formNode in doc.SelectSingleNode("Root").ChildNodes)
                foreach (System.Xml.XmlNode node in formNode.ChildNodes)
                    list.Add(new WordLangMappingModel { FormName = formNode.Attributes["Name"].Value, ControlName = node.Attributes["ControlName"].Value, WordCode = node.Attributes["WordCode"].Value });
            return list;
        }

        /// <summary>
        /// Gives each control of form (and each grid column) that the mapping names under the
        /// form's Name the word of its code in language lang; unmapped controls keep their text.
        /// </summary>
        public void SetFormLanguage(Form form, string lang, List<WordLangMappingModel> mapping, Dictionary<string, Hashtable> languageDic)
        {
            Hashtable words;
            if (form == null || mapping == null || languageDic == null || lang == null || !languageDic.TryGetValue(lang, out words) || words == null) return;
            System.Func<string, string, string> word = (name, text) =>
            {
                var map = mapping.Find(m => m.FormName == form.Name && m.ControlName == name);
                var w = map == null ? null : words[map.WordCode] as string;
                return string.IsNullOrEmpty(w) ? text : w.Replace("\\r\\n", "\r\n");
            };
            System.Action<Control> translate = null;
            translate = ctl =>
            {
                ctl.Text = word(ctl.Name, ctl.Text);
                if (ctl is DataGridView grid)
                    foreach (DataGridViewColumn c in grid.Columns) c.HeaderText = word(c.Name, c.HeaderText);
                foreach (Control child in ctl.Controls) translate(child);
            };
            translate(form);
        }
    }
}
