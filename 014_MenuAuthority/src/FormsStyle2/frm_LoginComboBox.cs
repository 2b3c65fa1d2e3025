/*
 * Load fills the user box from D_Login.GetUser, and OK looks up the typed name through
 * D_Login.GetLoginInfo. The stored password is compared with Veltevex.md5 of the typed one, the
 * same form in which D_Common seeds sysowner's password. On a match four user fields go to
 * Veltevex before DialogResult is set. Errors on load are only logged; errors on OK are shown.
 */
using System;
using System.Data;
using System.Windows.Forms;
using MenuAuthority.Common;
using MenuAuthority.DAL;
using RedisService;

namespace MenuAuthority.FormsStyle2
{
    /// <summary>
    /// Log in with user name and password: on a match the user becomes Veltevex's current user and
    /// the screen answers OK; an unknown user or a wrong password is refused and the screen stays.
    /// </summary>
    public partial class frm_LoginComboBox : frm_template
    {
        D_Login dl = new D_Login();

        /// <summary>
        /// Passes an empty name, so the box starts blank.
        /// </summary>
        public frm_LoginComboBox() : this("")
        {
        }

        public frm_LoginComboBox(string userName)
        {
            InitializeComponent();
            cbUserName.Text = userName;
        }

        private void frm_LoginComboBox_Load(object sender, EventArgs e)
        {
            try
            {
                // The list only offers names; OK checks whatever text is in the box.
                foreach (DataRow dr in dl.GetUser().Rows)
                {
                    cbUserName.Items.Add(dr["UserName"].ToString());
                }
            }
            catch (Exception ex)
            {
                // A failed user list is only logged; the form still opens and a name can be typed.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MenuAuthority);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // The name is trimmed, but the password is hashed as typed, spaces included.
                using (var reader = dl.GetLoginInfo(cbUserName.Text.Trim()))
                {
                    if (!reader.Read())
                    {
                        MessageBox.Show(GetWordTextByCode("W0656") ?? "用户不存在或已停用");
                        cbUserName.Focus();
                        return;
                    }
                    if (reader["Password"].ToString() != Veltevex.md5(txtPassword.Text))
                    {
                        MessageBox.Show(GetWordTextByCode("W0659") ?? "密码错误");
                        txtPassword.SelectAll();
                        txtPassword.Focus();
                        return;
                    }
                    // Read inside the using block, since disposing the reader ends access to its
                    // row.
                    Veltevex.UserNo = reader["UserNo"].ToString();
                    Veltevex.UserName = reader["UserName"].ToString();
                    Veltevex.UserNickName = reader["UserNickName"].ToString();
                    Veltevex.UserGroupNo = reader["UserGroupNo"].ToString();
                }
                // Reached only after a match; this closes the form when it is shown modally.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
