/*
 * Registers a fingerprint for one user through a fingerprint engine ActiveX control and saves it
 * through B_User. Loading the form, or pressing the connect button, starts the engine on the UI
 * thread from a BackgroundWorker, then loads every stored template into the control's in-memory
 * cache, keyed by FPID. Pressing register starts an enrollment, and the control then raises image,
 * feature and enroll events. The enroll handler looks up the new template in the cache and saves
 * it only when no match is found, then adds it to the cache too. The fpcHandle field links
 * connecting, cache loading, lookup and saving, so the engine must be connected before
 * registering.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using MenuAuthority.Common;
using MenuAuthority.Model;
using System.Data.SqlTypes;
using MenuAuthority.BLL;
using RedisService;

namespace MenuAuthority.FormsStyle2
{
    public partial class frm_FingerRegister : MenuAuthority.FormsStyle2.frm_template
    {
        /// <summary>
        /// This constructor sets neither the text nor the Tag of txtUserNo, but the save path in
        /// OnEnroll reads txtUserNo.Tag.
        /// </summary>
        public frm_FingerRegister()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Business object used for reading all stored fingers, saving a new one and finding the
        /// user that owns a matched FPID.
        /// </summary>
        B_User bu = new B_User();
        /// <summary>
        /// Maps FPID to template string. It is rebuilt by GetRegedFingerTemp and loaded into the
        /// control's cache by AddAllRegTemplateToFPCacheDB.
        /// </summary>
        Dictionary<int, String> dicRegedFingerTemp = new Dictionary<int, String>();

        public delegate void delAddUserFinger();
        /// <summary>
        /// Raised only after a template is both saved and cached, so a listener can refresh its own
        /// list of fingers.
        /// </summary>
        public event delAddUserFinger EAddUserFinger;

        private DataRow[] dr;
        private DataTable dtRegedFingerTemp;
        /// <summary>
        /// Handle of the control's template cache. It is created in FingerSensorConnect and
        /// replaced in AddAllRegTemplateToFPCacheDB, and every cache call receives it.
        /// </summary>
        private Int32 fpcHandle;

        public frm_FingerRegister(string UserNo, string UserName)
        {
            InitializeComponent();

            // The text box shows number and name together, while Tag keeps the bare user number
            // that OnEnroll stores with the template.
            txtUserNo.Text = UserNo + "-" + UserName;
            txtUserNo.Tag = UserNo;
        }



        private void frm_FingerRegister_Load(object sender, EventArgs e)
        {
            try
            {
                // OnImageReceived draws images only while this shared flag is set.
                Veltevex.IsFingerRegister = true;
                InitLoadSensor();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void frm_FingerRegister_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Stops the engine started by FingerSensorConnect when the form closes.
            axZKFPEngX1.EndEngine();
        }

        private void btnConnectSensor_Click(object sender, EventArgs e)
        {
            try
            {
                // Runs the same path as form load. FingerSensorConnect ends any running engine
                // before starting again.
                InitLoadSensor();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancels any enrollment still in progress, so each click starts a fresh one.
                if (axZKFPEngX1.IsRegister)
                {
                    axZKFPEngX1.CancelEnroll();
                }

                // The control needs this many presses before it raises OnEnroll.
                axZKFPEngX1.EnrollCount = (int)Veltevex.EnrollCount;
                axZKFPEngX1.BeginEnroll();
                string s = GetWordTextByCode("W1182") ?? "指纹登记开始,请按压{0}次指纹";
                lblMsg.Text = string.Format(s, Veltevex.EnrollCount);
                // The button stays disabled until OnEnroll turns it back on.
                btnRegister.Enabled = false;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void axZKFPEngX1_OnImageReceived(object sender, AxZKFPEngXControl.IZKFPEngXEvents_OnImageReceivedEvent e)
        {
            try
            {
                if (Veltevex.IsFingerRegister)
                {
                    int dc;
                    // The sensor image is drawn straight onto the picture box's device context at
                    // full sensor size; the context and its Graphics are released after each image.
                    using (System.Drawing.Graphics g = pictureBox1.CreateGraphics())
                    {
                        System.IntPtr hdc = g.GetHdc();
                        dc = hdc.ToInt32();
                        try { axZKFPEngX1.PrintImageAt(dc, 0, 0, axZKFPEngX1.ImageWidth, axZKFPEngX1.ImageHeight); }
                        finally { g.ReleaseHdc(hdc); }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void axZKFPEngX1_OnFeatureInfo(object sender, AxZKFPEngXControl.IZKFPEngXEvents_OnFeatureInfoEvent e)
        {
            try
            {
                if (axZKFPEngX1.IsRegister)
                {
                    lblMsg.Text = "";
                    string s = string.Empty;
                    axZKFPEngX1.LowestQuality = (int)Veltevex.LowestQuality;
                    int q = axZKFPEngX1.LastQuality;

                    // A reported quality of 0 counts as an accepted press; any other value shows
                    // the quality-failed message.
                    if (e.aQuality == 0)
                    {
                        // The format gets EnrollCount, EnrollCount minus (EnrollIndex minus 1),
                        // and EnrollIndex minus 1. With EnrollCount 3 and EnrollIndex 2 these are
                        // 3, 2 and "1", and the fallback text shows the {1} and {2} values.
                        s = string.Format(GetWordTextByCode("W1183") ?? "已登记{1}次,需再按指纹{2}次", axZKFPEngX1.EnrollCount, axZKFPEngX1.EnrollCount - (axZKFPEngX1.EnrollIndex - 1), (axZKFPEngX1.EnrollIndex - 1).ToString());
                    }
                    else
                    {
                        s = GetWordTextByCode("W1176") ?? "当前指纹质量不合格";
                    }

                    lblMsg.Text = s;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void axZKFPEngX1_OnEnroll(object sender, AxZKFPEngXControl.IZKFPEngXEvents_OnEnrollEvent e)
        {
            try
            {
                lblMsg.Text = "";
                // A false actionResult means the control failed the enrollment, so nothing is
                // saved or cached.
                if (!e.actionResult)
                {
                    MessageBox.Show(string.Format(GetWordTextByCode("W1184") ?? "登记失败,{0}次登记的指纹不一致", Veltevex.EnrollCount));
                }
                else
                {
                    string sTemplate;
                    // Version "10" matches the FPEngineVersion set in FingerSensorConnect.
                    sTemplate = axZKFPEngX1.GetTemplateAsStringEx("10");

                    if (sTemplate.Length > 0)
                    {
                        int iCaptchFPID;

                        iCaptchFPID = IdentificationInFPCacheDB(fpcHandle, sTemplate);

                        // -1 means no match in the cache; IdentificationInFPCacheDB also returns
                        // -1 when it throws.
                        if (iCaptchFPID == -1)
                        {
                            UserFingerModel ufm = new UserFingerModel();
                            ufm.UserNo = txtUserNo.Tag.ToString();
                            ufm.FingerTemplate = sTemplate;
                            ufm.Notes = txtNotes.Text.Trim();

                            int iId = 0;
                            // AddUserFinger writes the new record's id back through iId.
                            bool blnSaveFinger = bu.AddUserFinger(ufm, ref iId);

                            // The template is cached under the id returned from the save, so a
                            // second enrollment of the same finger in this session is found as a
                            // match.
                            bool blnAddTempToCache = AddRegTemplateStrToFPCacheDB(fpcHandle, iId, sTemplate);


                            // Success needs both the database save and the cache add. Either
                            // failure shows the failed message and leaves txtNotes as typed.
                            if (blnSaveFinger && blnAddTempToCache)
                            {
                                txtNotes.Text = "";
                                if (EAddUserFinger != null)
                                {
                                    EAddUserFinger();
                                }

                                MessageBox.Show(GetWordTextByCode("W1185") ?? "登记成功");
                            }
                            else
                            {
                                MessageBox.Show(GetWordTextByCode("W1186") ?? "登记失败");
                            }
                        }
                        else
                        {
                            string username = string.Empty;
                            // Looks up the owner of the matched FPID for the already-registered
                            // message.
                            username = bu.GetUserByFingerFPID(iCaptchFPID);

                            MessageBox.Show(string.Format(GetWordTextByCode("W1187") ?? "当前指纹已登记,用户编号[{0}],指纹编号[{1}]", username, iCaptchFPID));
                        }
                    }
                    else
                    {
                        MessageBox.Show(GetWordTextByCode("W1188") ?? "登记失败,指纹模板为空");
                    }
                }

                // Reached after every outcome except an exception, so the user can try again.
                btnRegister.Enabled = true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitLoadSensor()
        {
            try
            {
                bool isSensorConnect = false;

                lblMsg.Text = "";
                // A new worker is made on each call and disposed in its completion handler.
                BackgroundWorker bgrWorker = new BackgroundWorker();
                bgrWorker.DoWork += (send, args) =>
               {
                   // Invoke runs FingerSensorConnect on the UI thread, which owns the ActiveX
                   // control, and the worker waits for its result.
                   isSensorConnect = (bool)this.Invoke(new Func<bool>(FingerSensorConnect));

               };
                bgrWorker.RunWorkerCompleted += (send, args) =>
                {
                    // Invoke needs a window handle, so the UI update and cache loading are skipped
                    // if the form has none.
                    if (this != null && this.IsHandleCreated)
                    {
                        this.Invoke(new Action(() =>
                        {
                            if (isSensorConnect)
                            {
                                lblMsg.Text = GetWordTextByCode("W1173") ?? "指纹设备连接成功";
                                btnConnectSensor.Enabled = false;
                                btnRegister.Enabled = true;
                            }
                            else
                            {
                                lblMsg.Text = GetWordTextByCode("W1174") ?? "指纹设备连接失败";
                                btnConnectSensor.Enabled = true;
                                btnRegister.Enabled = false;
                            }
                        }));

                        // Stored templates are loaded only after a successful connect, because the
                        // cache handle comes from that connect.
                        if (!isSensorConnect)
                            return;

                        // 获取已登记指纹数据
                        this.GetRegedFingerTemp();

                        // 送入缓存
                        this.AddAllRegTemplateToFPCacheDB(this.dicRegedFingerTemp);
                    }
                    bgrWorker.Dispose();
                };
                bgrWorker.RunWorkerAsync();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void GetRegedFingerTemp()
        {
            try
            {
                // A new dictionary on each call drops entries from any earlier load.
                this.dicRegedFingerTemp = new Dictionary<int, string>();
                dtRegedFingerTemp = bu.GetUserFingers("");
                if (dtRegedFingerTemp.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtRegedFingerTemp.Rows)
                    {
                        // A repeated FPID, or a value that is not a number, throws here. The catch
                        // shows the message and keeps the entries already added.
                        this.dicRegedFingerTemp.Add(Convert.ToInt32(dr["FingerFPID"].ToString()), dr["FingerTemplate"].ToString());
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private bool FingerSensorConnect()
        {
            bool isSensorConnect = false;
            try
            {
                // Ends any earlier engine first, so reconnecting starts from a clean state.
                axZKFPEngX1.EndEngine();
                axZKFPEngX1.FakeFunOn = 1;
                // InitEngine returning 0 is the only case treated as connected.
                if (axZKFPEngX1.InitEngine() == 0)
                {
                    axZKFPEngX1.FPEngineVersion = "10";
                    // Creates the cache here, and AddAllRegTemplateToFPCacheDB then frees it and
                    // replaces it.
                    fpcHandle = axZKFPEngX1.CreateFPCacheDB();

                    // The three engine events are attached only after InitEngine succeeds.
                    axZKFPEngX1.OnImageReceived += new AxZKFPEngXControl.IZKFPEngXEvents_OnImageReceivedEventHandler(this.axZKFPEngX1_OnImageReceived);

                    axZKFPEngX1.OnFeatureInfo += new AxZKFPEngXControl.IZKFPEngXEvents_OnFeatureInfoEventHandler(this.axZKFPEngX1_OnFeatureInfo);

                    axZKFPEngX1.OnEnroll += new AxZKFPEngXControl.IZKFPEngXEvents_OnEnrollEventHandler(this.axZKFPEngX1_OnEnroll);
                    isSensorConnect = true;
                }
                else
                {
                    axZKFPEngX1.EndEngine();
                    isSensorConnect = false;
                }
            }
            catch
            {
                isSensorConnect = false;
            }
            return isSensorConnect;
        }

        private bool AddAllRegTemplateToFPCacheDB(Dictionary<int, String> dicFingerTemp)
        {
            bool blnIsAdded = false;
            try
            {
                // Freeing and recreating the cache makes it hold exactly the templates in
                // dicFingerTemp.
                axZKFPEngX1.FreeFPCacheDB(fpcHandle);
                fpcHandle = axZKFPEngX1.CreateFPCacheDB();
                // Loading stops at the first template the control refuses. An empty dictionary
                // returns false because nothing sets the flag.
                foreach (int iFPID in dicFingerTemp.Keys)
                {
                    blnIsAdded = AddRegTemplateToFPCacheDB(fpcHandle, iFPID, dicFingerTemp[iFPID]);
                    if (!blnIsAdded)
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);

                return blnIsAdded;
            }
            return blnIsAdded;
        }

        private bool AddRegTemplateToFPCacheDB(Int32 fpcHandle, Int32 FPID, String sRegTemplate)
        {
            bool blnIsAdded = false;
            try
            {
                // The stored string is decoded with DecodeTemplate1 before adding; the control
                // reports success as 1.
                blnIsAdded = (axZKFPEngX1.AddRegTemplateToFPCacheDB(fpcHandle, FPID, axZKFPEngX1.DecodeTemplate1(sRegTemplate)) == 1);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);

                return blnIsAdded;
            }
            return blnIsAdded;
        }

        private bool AddRegTemplateStrToFPCacheDB(Int32 fpcHandle, Int32 FPID, String sRegTemplate)
        {
            bool blnIsAdded = false;
            try
            {
                // Unlike AddRegTemplateToFPCacheDB, this passes the template string to the control
                // without decoding; success is a return of 1.
                blnIsAdded = (axZKFPEngX1.AddRegTemplateStrToFPCacheDB(fpcHandle, FPID, sRegTemplate) == 1);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);

                return blnIsAdded;
            }
            return blnIsAdded;
        }

        private bool RemoveRegTemplateFromFPCacheDB(Int32 fpcHandle, Int32 FPID)
        {
            bool blnIsRemoved = false;
            try
            {
                // The control reports a removal as 1; any other result or an exception gives
                // false.
                blnIsRemoved = (axZKFPEngX1.RemoveRegTemplateFromFPCacheDB(fpcHandle, FPID) == 1);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return blnIsRemoved;
            }
            return blnIsRemoved;
        }

        private Int32 IdentificationInFPCacheDB(Int32 fpcHandle, String sTemplate)
        {
            Int32 iCaptchFPID;
            int iMatchScore;				//缺省的匹配速度：0 最快；9 最准
            int iTmp;

            try
            {
                iMatchScore = 1;				//缺省的匹配速度：0 最快；9 最准
                iTmp = 8;						//缺省的识别比对阈值：0最松；9最严
                // iTmp and iMatchScore go in by ref, so the control may write back into them. The
                // result is the matched FPID, or -1 when there is no match, as OnEnroll expects.
                iCaptchFPID = axZKFPEngX1.IdentificationInFPCacheDB(fpcHandle, axZKFPEngX1.DecodeTemplate1(sTemplate), ref iTmp, ref iMatchScore);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);

                // An exception returns the same -1 as no match, so OnEnroll then treats the finger
                // as not yet registered.
                return -1;
            }
            return iCaptchFPID;

        }


    }
}
