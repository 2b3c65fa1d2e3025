/*
 * Lists users in a grid and lets the operator add, edit, delete or reset the password of the
 * selected user through a context menu. Data comes from B_User: _BindUser reloads the whole table
 * after each change, and _AddCompleteUser then re-selects the affected row by user name. The add
 * and edit dialogs report back through delegEventCommon with the user name as the first element.
 * Password reset makes a random password locally, sends only its Veltevex.md5 value to B_User, and
 * shows the plain text to the operator once. Dialog texts come from GetWordTextByCode, with
 * built-in text used when the lookup returns null.
 */
using RedisService;
using MenuAuthority.BLL;
using MenuAuthority.Common;
using MenuAuthority.Model;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace MenuAuthority.FormsStyle2
{
    public partial class frm_User : frm_template
    {
        B_User bu = new B_User();

        private DataRow[] dr;

        public frm_User()
        {

            InitializeComponent();
        }

        /// <summary>
        /// Makes the grid read-only and full-row-select, and shows only the columns defined in the
        /// designer; failures are logged rather than shown.
        /// </summary>
        private void _InitDGV(DataGridView dgv)
        {
            try
            {
                dgv.AllowUserToAddRows = false;
                dgv.AllowUserToResizeRows = false;
                dgv.AutoGenerateColumns = false;
                dgv.BackgroundColor = Color.White;
                dgv.ReadOnly = true;
                dgv.RowHeadersVisible = false;
                dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            }
            catch (Exception Ex)
            {
                Log.GetIns().WriteErrorLog(Ex);
            }
        }

        /// <summary>
        /// Prepares the grid before binding so that AutoGenerateColumns is already off when the
        /// table arrives; exceptions go to a message box.
        /// </summary>
        private void frm_UserGroupMapping_Load(object sender, EventArgs e)
        {
            try
            {
                this._InitDGV(dgvUser);
                this._BindUser();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Replaces the grid's source with a fresh GetUserNotSa table; on failure the error is only
        /// logged and the grid keeps its previous data.
        /// </summary>
        private void _BindUser()
        {
            try
            {
                dgvUser.AutoGenerateColumns = false;
                DataTable dt = bu.GetUserNotSa();
                dgvUser.DataSource = dt;
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e);
            }
        }

        /// <summary>
        /// Reloads the list, then walks the rows clearing selection until one's trimmed UserName
        /// equals pUserName, which stays selected; rows after the match are left untouched, and
        /// with no match every row ends unselected.
        /// </summary>
        private void _AddCompleteUser(string pUserName)
        {
            this._BindUser();

            foreach (DataGridViewRow dr in dgvUser.Rows)
            {
                dr.Selected = false;
                if (dr.Cells["UserName"].Value.ToString().Trim() == pUserName.Trim())
                {
                    dr.Selected = true;
                    break;
                }
            }
        }

        private void tsmiUserAdd_Click(object sender, EventArgs e)
        {
            try
            {
                frm_UserAUser frm = new frm_UserAUser();
                // The dialog passes back a string array; only a non-empty array triggers the
                // reload, using p[0] as the user name to highlight.
                frm.delegEventCommon += (p) =>
                {
                    if (p != null && p.Length > 0)
                    {
                        this._AddCompleteUser(p[0]);
                    }
                };
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Acts on the first selected row only; with nothing selected it returns silently.
        /// </summary>
        private void tsmiUserDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvUser.SelectedRows.Count < 1)
                {
                    return;
                }
                string msg = this.GetWordTextByCode("W0643");
                // The message keeps a {0} placeholder, which string.Format below fills with the
                // selected user name.
                if (msg == null) msg = "确定删除用户[{0}]?";

                string title = this.GetWordTextByCode("W0644");
                if (title == null) title = "删除用户";
                DialogResult result = MessageBox.Show(string.Format(msg, dgvUser.SelectedRows[0].Cells["UserName"].Value.ToString()), title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (result == DialogResult.No) 
                {
                    return;
                }

                bool IsSuccess = bu.DeleteUser(dgvUser.SelectedRows[0].Cells["UserName"].Value.ToString());
                if (IsSuccess)
                {
                    string msg_1 = this.GetWordTextByCode("W0641");
                    if (msg_1 == null) msg_1 = "删除成功";
                    MessageBox.Show(msg_1);
                    // The grid is reloaded only on success, so after a failure the deleted-looking
                    // row is still shown as before.
                    this._BindUser();
                }
                else
                {
                    string msg_2 = this.GetWordTextByCode("W0642");
                    if (msg_2 == null) msg_2 = "删除失败";
                    MessageBox.Show(msg_2);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Copies the selected row into a UserModel for the dialog to edit.
        /// </summary>
        private void tsmiUserEdit_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvUser.SelectedRows.Count < 1)
                {
                    return;
                }
                // IsValid becomes 1 only when the cell text is "true" in any letter case, else 0;
                // a null CardNo becomes an empty string and any other value is trimmed.
                frm_UserAUser frm = new frm_UserAUser(new UserModel()
                {
                    UserName = (dgvUser.SelectedRows[0].Cells["UserName"].Value.ToString()),
                    UserNickName = (dgvUser.SelectedRows[0].Cells["UserNickName"].Value.ToString()),
                    Notes = (dgvUser.SelectedRows[0].Cells["Notes"].Value.ToString()),
                    IsValid = (dgvUser.SelectedRows[0].Cells["IsValid"].Value.ToString().ToLower().Equals("true") ? 1 : 0),
                    CardNo = (dgvUser.SelectedRows[0].Cells["CardNo"].Value == null ? "" : dgvUser.SelectedRows[0].Cells["CardNo"].Value.ToString().Trim())
                });

                frm.delegEventCommon += (p) =>
                {
                    if (p != null && p.Length > 0)
                    {
                        this._AddCompleteUser(p[0]);
                    }
                };
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void tsmiUserResetPwd_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvUser.SelectedRows.Count < 1)
                {
                    return;
                }

                // The plain password is kept here only to show it to the operator; the store
                // receives the Veltevex.md5 value of it.
                string newPwd = _NewPassword();
                string uName = dgvUser.SelectedRows[0].Cells["UserName"].Value.ToString().Trim();

                bool IsSuccess = bu.ResetPassword(uName, Common.Veltevex.md5(newPwd));
                if (IsSuccess)
                {
                    string msg = this.GetWordTextByCode("W0645");
                    if (msg == null) msg = "密码重设成功";
                    MessageBox.Show(msg + Environment.NewLine + newPwd);
                    // Reloading and reselecting by name keeps the same user highlighted after the
                    // reset.
                    this._AddCompleteUser(uName);
                }
                else
                {
                    string msg2 = this.GetWordTextByCode("W0646");
                    if (msg2 == null) msg2 = "重设密码失败";
                    MessageBox.Show(msg2);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Builds a 12-character password from a 56-character alphabet that leaves out I, O, l, o,
        /// 0 and 1, using one random byte per character.
        /// </summary>
        private static string _NewPassword()
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz23456789";
            byte[] buf = new byte[12];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(buf);
            }
            char[] res = new char[buf.Length];
            for (int i = 0; i < buf.Length; i++)
            {
                // Each byte is reduced modulo 56; for example byte 200 gives 200 % 56 = 32, which
                // is index 8 of the lowercase run, so the character is 'i'.
                res[i] = chars[buf[i] % chars.Length];
            }
            return new string(res);
        }

        /// <summary>
        /// Makes a right-click select the row under the cursor before the context menu acts on
        /// SelectedRows.
        /// </summary>
        private void dgvUser_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)//比较鼠标按钮
                {
                    // Negative indexes mean a header cell was clicked, which is ignored.
                    if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                    {
                        // An already selected row keeps the current multi-row selection instead of
                        // collapsing it.
                        if (!dgvUser.Rows[e.RowIndex].Selected)//判断改行是否被选中
                        {
                            dgvUser.ClearSelection();//清除DataGridView中的所有选定的单元格
                            dgvUser.Rows[e.RowIndex].Selected = true;//设置指定的行为选定状态
                        }

                        if (this.dgvUser.SelectedRows.Count == 1)
                        {
                            // The current cell moves only when exactly one row is selected, since
                            // setting CurrentCell could otherwise change a multi-row selection.
                            this.dgvUser.CurrentCell = this.dgvUser.Rows[e.RowIndex].Cells[e.ColumnIndex];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
