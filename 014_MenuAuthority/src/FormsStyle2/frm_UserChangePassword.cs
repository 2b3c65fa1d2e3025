/*
 * Changes the current Veltevex user's password. The two new entries must match; then
 * ChangePassword gets the MD5 of the new and the old password, and a false result is shown as a
 * wrong old password.
 */
using System;
using System.Windows.Forms;
using MenuAuthority.BLL;
using MenuAuthority.Common;

namespace MenuAuthority.FormsStyle2
{
    /// <summary>The logged-in user's password: changed when the old one is right and the new one is typed twice alike.</summary>
    public partial class frm_UserChangePassword : frm_template
    {
        B_User bu = new B_User();

        public frm_UserChangePassword()
        {
            InitializeComponent();
        }

        private void frm_UserChangePassword_Load(object sender, EventArgs e)
        {
            txtUserName.Text = Veltevex.UserName;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Compared first, so mismatched entries never reach ChangePassword.
                if (txtNewPassword.Text != txtConfirmPassword.Text)
                {
                    MessageBox.Show(GetWordTextByCode("W1177") ?? "两次输入的新密码不一致");
                    txtConfirmPassword.Focus();
                    return;
                }
                // Argument order is user name, new hash, then old hash.
                if (!bu.ChangePassword(Veltevex.UserName, Veltevex.md5(txtNewPassword.Text), Veltevex.md5(txtOldPassword.Text)))
                {
                    MessageBox.Show(GetWordTextByCode("W0659") ?? "密码错误");
                    // Selecting the old text lets the retyped password replace it.
                    txtOldPassword.SelectAll();
                    txtOldPassword.Focus();
                    return;
                }
                MessageBox.Show(GetWordTextByCode("W0653") ?? "编辑成功");
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Shows the full exception, stack included, and leaves the form open.
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
