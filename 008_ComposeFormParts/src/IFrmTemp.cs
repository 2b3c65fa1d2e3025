/*
 * Form that, when constructed, opens Redis databases using a decrypted connection setting and
 * loads an XML table that maps form and control names to word codes. On Load it fills in the
 * display language, hides context-menu items the user is not allowed to see, and replaces control
 * texts with words read from Redis. Translation walks the control tree recursively. Through
 * reflection it also covers the derived form's private ContextMenuStrip and StatusStrip fields,
 * whose items the control walk cannot reach. Each lookup goes from form name plus control name to
 * a word code in listWordLangMapping, then to a Redis hash keyed by FrmLanguage. FrmLanguage and
 * FrmAutoList must be set before the form loads to take effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ComponentParts
{
    public class IFrmTemp : IFormManageCompose
    {
        /// <summary>
        /// This is the single connection whose databases 13, 14 and 15 are opened in the
        /// constructor, where ?? keeps a value that is already present.
        /// </summary>
        public RedisService.Redis.RedisServer rdServer;

        public RedisService.Redis.RedisDatabaseEx rhdb13 = null;     //帐号权限
        public RedisService.Redis.RedisDatabaseEx rhdb14 = null;     //参数表 语言参数
        public RedisService.Redis.RedisDatabaseEx rhdb15 = null;     //ML_GLOSSARY

        /// <summary>默认实现的对照表List</summary>
        public List<WordLangMappingModel> listWordLangMapping = new List<WordLangMappingModel>();

        /// <summary>
        /// Designer container created by InitializeComponent and released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public IFrmTemp()//构造函数
        {
            // Creates the components container that Dispose releases; it runs before the setup
            // below so the form is initialised even if that setup throws.
            this.InitializeComponent();
            #region 初始化
            try
            {
                // The setting holds Base64 text encrypted with DES; Decrypt returns an empty
                // string when the key or the text cannot be decoded, and that empty string is then
                // what RedisServer receives.
                var strRedisConn = System.Configuration.ConfigurationManager.AppSettings["redisConns"] ?? "ENCRYPTED_REDIS_CONNECTION_PLACEHOLDER";
                strRedisConn = Decrypt("DES_KEY_PLACEHOLDER", strRedisConn); //解密
                // The host comes from the RedisIP setting, falling back to the local machine, and
                // the port is fixed at 6379.
                this.rdServer = this.rdServer ?? new RedisService.Redis.RedisServer(strRedisConn, (System.Configuration.ConfigurationManager.AppSettings["RedisIP"] ?? "127.0.0.1"), 6379);//Redis服务器
                // Databases are chosen by index; of the three, only rhdb15 is read by the lookups
                // in this class.
                this.rhdb13 = this.rhdb13 ?? rdServer.GetDataBase(13);
                this.rhdb14 = this.rhdb14 ?? rdServer.GetDataBase(14);
                this.rhdb15 = this.rhdb15 ?? rdServer.GetDataBase(15);

                // The table is loaded once, before the form is shown, so later edits to the XML
                // file only take effect in a new form instance.
                LoadFormWordMapping();

                // The handler is attached last, so any exception above skips it: the message box
                // is shown and the form then loads with no permission or translation pass.
                this.Load += new System.EventHandler(AfterLoad);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            #endregion

        }

        /// <summary> 载入每个受管理窗体的文字翻译对照表 </summary>
        private void LoadFormWordMapping()
        {
            try
            {
                //确定XML文件存在
                var xmlPath = AppDomain.CurrentDomain.BaseDirectory + "MultiLanguageXML\\FormWordLanguageMapping.xml";

                // A missing file leaves the list empty; every lookup then returns an empty string,
                // so controls keep their designer text.
                if (System.IO.File.Exists(xmlPath))
                {
                    var doc = new System.Xml.XmlDocument();
                    doc.Load(xmlPath);
                    // The expected layout is Root, then one child per form with a Name attribute,
                    // then one child per control with ControlName and WordCode attributes; for
                    // example, a form node Name=FrmA holding ControlName=btnOk, WordCode=W001
                    // yields one entry (FrmA, btnOk, W001).
                    var root = doc.SelectSingleNode(@"Root");

                    listWordLangMapping.Clear();
                    foreach (System.Xml.XmlNode formNode in root.ChildNodes)
                    {
                        foreach (System.Xml.XmlNode node in formNode.ChildNodes)
                        {
                            WordLangMappingModel info = new WordLangMappingModel();
                            // A node lacking one of these attributes throws here; entries added
                            // before it stay in the list, and the error goes to the log below.
                            info.FormName = formNode.Attributes["Name"].Value;
                            info.ControlName = node.Attributes["ControlName"].Value;
                            info.WordCode = node.Attributes["WordCode"].Value;
                            listWordLangMapping.Add(info);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, not shown, so a malformed file appears as untranslated
                // text rather than as an error dialog.
                RedisService.Log.GetIns().WriteErrorLog(ex, RedisService.Log.LogType.Parts, "Parts", null);
            }
        }

        private void AfterLoad(object sender, EventArgs e)
        {
            // A language set before loading wins; otherwise the Language setting is used. This
            // must happen before SetLanguage because GetWordByCode uses the language as the Redis
            // hash key.
            this.FrmLanguage = FrmLanguage ?? System.Configuration.ConfigurationManager.AppSettings["Language"].ToString();
            // With an empty list no menu item is hidden, so forms without a permission list keep
            // every item visible.
            if (this.FrmAutoList.Count > 0) this.SetAuth();
            this.SetLanguage();
        }

        /// <summary>
        /// 默认自动进行多语言的设置
        /// </summary>
        protected void SetLanguage()
        {
            try
            {
                // The control tree is done first, then the menu and status strip fields, whose
                // items are not controls and so are missed by the recursion.
                this.ChgLang(this);
                this.ChgLang2();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sets the control's own text, then handles a few child types and recurses into every
        /// child, so the whole tree under the form is covered; lookups always use the form's Name,
        /// not the name of the child's parent.
        /// </summary>
        private void ChgLang(System.Windows.Forms.Control ctl)
        {
            string strtmp = string.Empty;
            string strWordCode = string.Empty;

            strtmp = ctl.Name;
            strWordCode = GetWordTextByFormControlName(this.Name, strtmp);
            // An empty lookup result keeps the current text, so unmapped controls are left alone;
            // literal \r\n in the stored text becomes a line break here too, as in the loop below.
            ctl.Text = string.IsNullOrEmpty(strWordCode) ? ctl.Text : strWordCode.Replace("\\r\\n", "\r\n");

            foreach (object obj in ctl.Controls)
            {
                // Types are matched exactly, so a subclass of Label or Button skips its branch
                // here but still gets its Text set by the recursive call below.
                if (obj.GetType() == typeof(Label))
                {
                    strtmp = (obj as Label).Name;
                    strWordCode = GetWordTextByFormControlName(this.Name, strtmp);
                    if (!string.IsNullOrEmpty(strWordCode))
                    {
                        strWordCode = strWordCode.Replace("\\r\\n", "\r\n");
                        (obj as Label).Text = strWordCode;
                    }
                }
                else if (obj.GetType() == typeof(Button))
                {
                    strtmp = (obj as Button).Name;
                    strWordCode = GetWordTextByFormControlName(this.Name, strtmp);
                    if (!string.IsNullOrEmpty(strWordCode))
                    {
                        strWordCode = strWordCode.Replace("\\r\\n", "\r\n");
                        (obj as Button).Text = strWordCode;
                    }
                }
                else if (obj.GetType() == typeof(DataGridView))
                {
                    // Grid columns are not controls, so this branch is the only place their header
                    // text is translated, matched by column Name.
                    foreach (DataGridViewColumn c in (obj as DataGridView).Columns)
                    {
                        strtmp = c.Name;
                        strWordCode = GetWordTextByFormControlName(this.Name, strtmp);
                        if (!string.IsNullOrEmpty(strWordCode))
                        {
                            strWordCode = strWordCode.Replace("\\r\\n", "\r\n");
                            c.HeaderText = strWordCode;
                        }
                    }
                }
                else if (obj.GetType() == typeof(CheckBox))
                {
                    strtmp = (obj as CheckBox).Name;
                    strWordCode = GetWordTextByFormControlName(this.Name, strtmp);
                    if (!string.IsNullOrEmpty(strWordCode))
                    {
                        strWordCode = strWordCode.Replace("\\r\\n", "\r\n");
                        (obj as CheckBox).Text = strWordCode;
                    }
                }

                // Every child is visited again, including the ones handled above, so a Label's own
                // text is looked up twice (with the same result).
                this.ChgLang(obj as System.Windows.Forms.Control);
            }
        }

        private void ChgLang2()
        {
            // Reflection on the runtime type finds the private designer fields declared by the
            // derived form; fields are matched by exact type name, so a field declared as a
            // subclass of these strips is skipped.
            var fields = this.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            for (var i = 0; i < fields.Length; i++)
            {
                switch (fields[i].FieldType.Name)
                {
                    case "ContextMenuStrip":
                        var contextSTrip = (ContextMenuStrip)fields[i].GetValue(this);
                        // Only top-level menu items are translated; separators and other items are passed over.
                        foreach (ToolStripMenuItem menu in contextSTrip.Items.OfType<ToolStripMenuItem>())
                        {
                            var strTextCode = GetWordTextByFormControlName(this.Name, menu.Name);

                            if (!string.IsNullOrEmpty(strTextCode))
                            {
                                menu.Text = strTextCode.Replace("\\r\\n", "\r\n");
                            }
                        }
                        break;
                    case "StatusStrip":
                        StatusStrip ss = (StatusStrip)fields[i].GetValue(this);
                        foreach (var item in ss.Items)
                        {
                            // Only exact ToolStripStatusLabel items are translated, and unlike the
                            // other lookups their text is assigned without turning \r\n into a
                            // line break.
                            if (item.GetType() == typeof(ToolStripStatusLabel))
                            {
                                ToolStripStatusLabel label = (ToolStripStatusLabel)item;
                                var strTextCode = GetWordTextByFormControlName(this.Name, label.Name);
                                label.Text = string.IsNullOrEmpty(strTextCode) ? label.Text : strTextCode;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Shows or hides context-menu items by permission: an item with a non-blank Tag stays
        /// visible only if its trimmed Tag equals an entry in FrmAutoList, compared
        /// case-sensitively, and items without a Tag are left as they are. For example, Tag " A01 "
        /// with FrmAutoList {"A01"} is shown, and with {"a01"} it is hidden.
        /// </summary>
        private void SetAuth()
        {
            try
            {
                var fields = this.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                for (var i = 0; i < fields.Length; i++)
                {
                    switch (fields[i].FieldType.Name)
                    {
                        case "ContextMenuStrip":
                            var contextSTrip = (ContextMenuStrip)fields[i].GetValue(this);
                            foreach (ToolStripMenuItem menu in contextSTrip.Items.OfType<ToolStripMenuItem>())
                            {
                                if (menu.Tag != null && menu.Tag.ToString().Trim() != "")
                                {
                                    var flag = false;

                                    foreach (string s in this.FrmAutoList)
                                    {
                                        if (s == menu.Tag.ToString().Trim())
                                        {
                                            flag = true;
                                            break;
                                        }
                                    }
                                    // Visibility is set both ways, so an item hidden at design
                                    // time becomes visible when its Tag is allowed.
                                    menu.Visible = flag;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        protected string GetWordTextByFormControlName(string formName,string ControlName)
        {
            try
            {
                if (this.listWordLangMapping == null) return string.Empty;

                // Find returns the first entry that matches both names, so when the XML has
                // duplicate pairs the earlier one wins; no match gives an empty string, which
                // callers read as keeping the current text.
                var map= listWordLangMapping.Find(o => o.FormName == formName && o.ControlName == ControlName);
                if(map!=null)
                {
                    return GetWordTextByCode(map.WordCode);
                }
                return string.Empty;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 通过词汇词码获取界面翻译文字，当前多语言
        /// </summary>
        /// <param name="wordCode">词码</param>
        /// <returns></returns>
        protected string GetWordTextByCode(string wordCode)
        {
            try
            {
                return GetWordByCode( wordCode);
            }
            catch
            {
                throw;
            }
        }

        public string GetWordByCode(string wordCode)
        {
            try
            {
                // Without this database every lookup yields an empty string, leaving all texts
                // unchanged.
                if (rhdb15 == null) return string.Empty;
                // The Redis key is the language and the field is the word code, for example hash
                // en-US, field W001; the result is returned as is, and callers treat null or empty
                // as untranslated.
                var str = (string)rhdb15.RedisDatabase.HashGet(FrmLanguage, wordCode);
                return str;
            }
            catch
            {
                throw;
            }
        }
        #region Des De解密方法
        /// <summary>
        /// Des De解密方法
        /// </summary>
        /// <param name="Key">密钥Key</param>
        /// <param name="DecryptStr">解密字符串</param>
        /// <returns></returns>
        public string Decrypt(string Key,string DecryptStr)
        {
            try
            {
                // Only the first eight characters of the key are used; a shorter key makes
                // Substring throw, and the catch turns that into an empty result.
                byte[] rgbKey = System.Text.Encoding.UTF8.GetBytes(Key.Substring(0,8));
                byte[] rgbIV = IV;
                byte[] inputByteArray = Convert.FromBase64String(DecryptStr);
                var dCSP = new System.Security.Cryptography.DESCryptoServiceProvider();
                var mStream = new System.IO.MemoryStream();
                var cStream = new System.Security.Cryptography.CryptoStream(mStream, dCSP.CreateDecryptor(rgbKey, rgbIV), System.Security.Cryptography.CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock processes the last block and strips the padding; reading mStream
                // before this call would miss the tail of the plaintext.
                cStream.FlushFinalBlock();
                return System.Text.Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch
            {
                // Any failure, including bad Base64 or a wrong key, gives an empty string instead
                // of an exception.
                return string.Empty;
            }

        }
        #endregion

        #region 清理所有正在使用的资源。
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        
        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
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

        /// <summary>
        /// A fixed 8-byte initialisation vector shared by every Decrypt call, matching the single
        /// 8-byte DES block.
        /// </summary>
        static byte[] IV = new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
    }
}
