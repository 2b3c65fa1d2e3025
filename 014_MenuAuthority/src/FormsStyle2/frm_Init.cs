using System;
using System.Windows.Forms;
using MenuAuthority.BLL;

namespace MenuAuthority.FormsStyle2
{
    /// <summary>
    /// Init of users, groups and rights, after a confirmation: everything is emptied (the base groups
    /// and sysowner come back), 'sa' gets every menu and right, every group the rights all groups have.
    /// </summary>
    public partial class frm_Init : frm_template
    {
        B_Auth ba = new B_Auth();

        public frm_Init()
        {
            InitializeComponent();
        }

        private void btnInit_Click(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show(GetWordTextByCode("W1178") ?? "确定初始化用户、角色和权限?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }
                if (ba.Reset() && ba.ResetSaAuth() && ba.ResetAllRoleHaveMenuAuth())
                {
                    MessageBox.Show(GetWordTextByCode("W1179") ?? "初始化成功");
                }
                else
                {
                    MessageBox.Show(GetWordTextByCode("W1180") ?? "初始化失败");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
