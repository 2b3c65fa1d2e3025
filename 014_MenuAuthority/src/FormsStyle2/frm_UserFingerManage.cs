/*
 * Manages one user's stored fingers. The combo lists users by UserName with UserNo as value, and
 * changing it rebinds the grid from GetUserFingers. Registering opens a modal frm_FingerRegister
 * whose EAddUserFinger event rebinds the grid. Deleting removes the selected row by its hidden id,
 * then rebinds.
 */
using System;
using System.Windows.Forms;
using MenuAuthority.BLL;

namespace MenuAuthority.FormsStyle2
{
    /// <summary>
    /// A user's fingers: pick the user, see its registered fingers, register one more (the
    /// registration screen, which tells when it has stored one) or delete the selected one.
    /// </summary>
    public partial class frm_UserFingerManage : frm_template
    {
        B_User bu = new B_User();

        public frm_UserFingerManage()
        {
            InitializeComponent();
        }

        private void frm_UserFingerManage_Load(object sender, EventArgs e)
        {
            try
            {
                // Only the four designer columns show, each filled by its DataPropertyName.
                dgvFinger.AutoGenerateColumns = false;
                cbUser.DisplayMember = "UserName";
                cbUser.ValueMember = "UserNo";
                // Load itself calls no _BindFinger; the grid is filled only through
                // cbUser_SelectedIndexChanged.
                cbUser.DataSource = bu.GetUser("");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void _BindFinger()
        {
            // With no selected user, as with an empty list, the grid keeps showing what it had.
            if (cbUser.SelectedValue == null) return;
            dgvFinger.DataSource = bu.GetUserFingers(cbUser.SelectedValue.ToString());
        }

        private void cbUser_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                _BindFinger();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                if (cbUser.SelectedValue == null) return;
                // The register form gets the UserNo and the shown UserName.
                frm_FingerRegister frm = new frm_FingerRegister(cbUser.SelectedValue.ToString(), cbUser.Text);
                // Rebinding on this event shows a newly stored finger without reopening the
                // screen.
                frm.EAddUserFinger += _BindFinger;
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // MultiSelect is off, so the first selected row is the only one.
                if (dgvFinger.SelectedRows.Count < 1) return;
                DataGridViewRow row = dgvFinger.SelectedRows[0];
                string msg = string.Format(GetWordTextByCode("W1181") ?? "确定删除指纹[{0}]?", row.Cells["FingerFPID"].Value);
                if (MessageBox.Show(msg, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
                // Deletion goes by the hidden id column, not the FingerFPID shown in the prompt.
                if (bu.DelUserFinger(Convert.ToInt32(row.Cells["id"].Value)))
                {
                    MessageBox.Show(GetWordTextByCode("W0641") ?? "删除成功");
                    _BindFinger();
                }
                else
                {
                    MessageBox.Show(GetWordTextByCode("W0642") ?? "删除失败");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
