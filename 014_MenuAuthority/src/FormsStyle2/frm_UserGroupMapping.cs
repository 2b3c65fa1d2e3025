using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MenuAuthority.BLL;
using MenuAuthority.Common;

namespace MenuAuthority.FormsStyle2
{
    /// <summary>
    /// The users in a group: pick the group, and every user is listed, ticked when in it; ticking one
    /// puts it in the group, unticking takes it out. The groups offered are as on the rights screen:
    /// all for sysowner, else all but 'sa' and the default group.
    /// </summary>
    public partial class frm_UserGroupMapping : frm_template
    {
        B_User bu = new B_User();
        // Set while the ticks are filled from the DB, so that filling them changes nothing.
        bool binding;

        public frm_UserGroupMapping()
        {
            InitializeComponent();
        }

        private void frm_UserGroupMapping_Load(object sender, EventArgs e)
        {
            try
            {
                cbGroup.DisplayMember = "UserGroupNameText";
                cbGroup.ValueMember = "UserGroupNo";
                cbGroup.DataSource = Veltevex.UserName.ToLower().Trim() == "sysowner" ? bu.GetUserGroup() : bu.GetUserGroupNotSa();
                _BindUser();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void _BindUser()
        {
            if (cbGroup.SelectedValue == null) return;
            string groupNo = cbGroup.SelectedValue.ToString();
            binding = true;
            clbUser.Items.Clear();
            foreach (DataRow dr in bu.GetUser("").Rows)
            {
                string userName = dr["UserName"].ToString();
                bool inGroup = bu.GetUserGroupByUserName(userName).AsEnumerable().Any(g => g["UserGroupNo"].ToString() == groupNo);
                clbUser.Items.Add(userName, inGroup);
            }
            binding = false;
        }

        private void cbGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                _BindUser();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void clbUser_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (binding) return;
            try
            {
                string userName = clbUser.Items[e.Index].ToString();
                string groupNo = cbGroup.SelectedValue.ToString();
                if (e.NewValue == CheckState.Checked)
                {
                    bu.AddUserGroupMapping(userName, groupNo);
                }
                else
                {
                    bu.DeleteGroupMapping(userName, groupNo);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
