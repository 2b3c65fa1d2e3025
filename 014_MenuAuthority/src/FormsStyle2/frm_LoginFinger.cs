/*
 * Logs a user in by fingerprint. Load starts the reader engine, fills one template cache from
 * GetUserFingers with each row's FingerFPID and template, and only then hooks the capture event.
 * Each capture is identified in that cache, mapped to a user row and checked against the optional
 * user name. That user's login info is then copied into Veltevex and the dialog answers OK.
 * Closing the form ends the engine.
 */
using System;
using System.Data;
using System.Windows.Forms;
using MenuAuthority.BLL;
using MenuAuthority.Common;
using MenuAuthority.DAL;
using RedisService;

namespace MenuAuthority.FormsStyle2
{
    /// <summary>
    /// Log in by finger: the reader's cache holds every stored template (t_SYS_UserFinger); a finger
    /// that it identifies makes its user Veltevex's current user and the screen answers OK. An
    /// unknown finger, or another user's when a user name was given, is refused and the screen stays.
    /// </summary>
    public partial class frm_LoginFinger : frm_template
    {
        D_Login dl = new D_Login();
        B_User bu = new B_User();
        /// <summary>
        /// Empty means any registered finger may log in; otherwise only fingers of this user name
        /// are accepted.
        /// </summary>
        string userName;
        /// <summary>
        /// Cache handle from CreateFPCacheDB, shared by Load, which fills it, and every capture,
        /// which searches it.
        /// </summary>
        int fpcHandle;

        public frm_LoginFinger() : this("")
        {
        }

        public frm_LoginFinger(string userName)
        {
            InitializeComponent();
            this.userName = userName ?? "";
        }

        private void frm_LoginFinger_Load(object sender, EventArgs e)
        {
            try
            {
                // A nonzero result is treated as failure: the cache is not built and the capture
                // handler is never hooked, so fingers are ignored.
                if (axZKFPEngX1.InitEngine() != 0)
                {
                    lblMsg.Text = GetWordTextByCode("W1174") ?? "指纹设备连接失败";
                    return;
                }
                fpcHandle = axZKFPEngX1.CreateFPCacheDB();
                foreach (DataRow dr in bu.GetUserFingers("").Rows)
                {
                    axZKFPEngX1.AddRegTemplateStrToFPCacheDB(fpcHandle, Convert.ToInt32(dr["FingerFPID"]), dr["FingerTemplate"].ToString());
                }
                // Hooked only after the cache is filled, so no capture is identified against a
                // half-loaded cache.
                axZKFPEngX1.OnCapture += axZKFPEngX1_OnCapture;
                lblMsg.Text = GetWordTextByCode("W1173") ?? "指纹设备连接成功";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void axZKFPEngX1_OnCapture(object sender, AxZKFPEngXControl.IZKFPEngXEvents_OnCaptureEvent e)
        {
            try
            {
                int score = 8, processedNumber = 0;
                int fpid = axZKFPEngX1.IdentificationInFPCacheDB(fpcHandle, e.aTemplate, ref score, ref processedNumber);
                // A result of -1 means no match and yields an empty array. Otherwise the FPID's
                // UserNo is looked up and its quotes are doubled for the filter, so O'B becomes
                // 'O''B'.
                DataRow[] user = fpid == -1 ? new DataRow[0]
                    : bu.GetUser("").Select("UserNo='" + bu.GetUserByFingerFPID(fpid).Replace("'", "''") + "'");
                // Example: with the form opened for user "li", a finger stored for "wang" is
                // refused exactly like an unknown one.
                if (user.Length == 0 || (userName != "" && user[0]["UserName"].ToString() != userName))
                {
                    MessageBox.Show(GetWordTextByCode("W1175") ?? "指纹未登记");
                    return;
                }
                using (var reader = dl.GetLoginInfo(user[0]["UserName"].ToString()))
                {
                    if (!reader.Read())
                    {
                        MessageBox.Show(GetWordTextByCode("W0656") ?? "用户不存在或已停用");
                        return;
                    }
                    Veltevex.UserNo = reader["UserNo"].ToString();
                    Veltevex.UserName = reader["UserName"].ToString();
                    Veltevex.UserNickName = reader["UserNickName"].ToString();
                    Veltevex.UserGroupNo = reader["UserGroupNo"].ToString();
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Errors are only logged; the form stays open and shows no message.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MenuAuthority);
            }
        }

        private void frm_LoginFinger_FormClosed(object sender, FormClosedEventArgs e)
        {
            axZKFPEngX1.EndEngine();
        }
    }
}
