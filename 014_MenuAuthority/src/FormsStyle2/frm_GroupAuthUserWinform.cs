/*
 * Lets a user pick a user group in the combo box and edit which menus, and which rights within
 * each menu, that group holds, using two check-box trees. On load the group list is bound first,
 * then the left menu tree is built recursively from a menu table, with ticks taken from the
 * group's stored menu rights. Selecting a menu builds the right tree of that menu's rights, ticked
 * from the group's stored rights on it. Each tick in either tree is sent to B_Management at once,
 * and the affected tree is rebuilt from reloaded data, so the shown ticks come from what was
 * stored. The builders share the DataTable fields and SelectedMenuCode, which the event handlers
 * set before each rebuild.
 */
using System;
using System.Data;
using System.Windows.Forms;
using MenuAuthority.BLL;
using System.Linq;
using FilesOperation = RedisService;

namespace MenuAuthority.FormsStyle2
{
    public partial class frm_GroupAuthUserWinform : frm_template
    {

        DataTable dtRoles = new DataTable();
        /// <summary>
        /// Menu rows the left tree is built from: the cached full menu list for the "sysowner"
        /// login, otherwise what GetLoginRoleAuth returns.
        /// </summary>
        DataTable dtMenu = new DataTable();
        /// <summary>
        /// Menus granted to the group chosen in the combo box; IsMenuNoInDtAuth reads it to set the
        /// left tree's ticks.
        /// </summary>
        DataTable dtRoleAuthMenu = new DataTable();
        /// <summary>
        /// Rights the chosen group holds on the selected menu, matched on AuthNo together with
        /// ParentAuthNo.
        /// </summary>
        DataTable dtRoleAuth = new DataTable();
        /// <summary>
        /// Rights belonging to the selected menu, rebuilt on each _BindAuthTree call with AuthNo,
        /// ParentAuthNo, DefaultText and WordCode columns.
        /// </summary>
        DataTable dtMenuAuth = new DataTable();
        DataTable dtWordBank = Common.Veltevex.dtMultiLanguageWordBank;
        /// <summary>
        /// MenuNo to reselect after the left tree is rebuilt; when empty no node is selected, so
        /// the right tree stays empty.
        /// </summary>
        string SelectedMenuCode = string.Empty;
        B_Auth ba=new B_Auth();
        public frm_GroupAuthUserWinform()
        {
            InitializeComponent();
        }

        private void frm_GroupAuthUser_Load(object sender, EventArgs e)
        {
            try
            {
                // Order matters: bindAdvTreeMenu reads cbRoles.SelectedValue, so the combo must be
                // bound first.
                bindCBRoles();

                bindAdvTreeMenu();

                // Runs the group-change path by hand with null arguments, which clears any
                // remembered menu and rebuilds the left tree for the group now shown.
                cbRoles_SelectedIndexChanged(null, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
         

        }

        /// <summary>
        /// 绑定用户组
        /// </summary>
        private void bindCBRoles()
        {
            try
            {
                // Only the login "sysowner", compared trimmed and in lower case, gets the list
                // from GetUserGroup; every other login gets GetUserGroupNotSa.
                if (Common.Veltevex.UserName.ToLower().Trim() == "sysowner")
                {
                    cbRoles.DataSource =new  B_User().GetUserGroup() ;
                }
                else
                {
                    cbRoles.DataSource = new B_User().GetUserGroupNotSa();
                }
                // The combo shows UserGroupNameText, while SelectedValue, used as the group key in
                // every update call, is UserGroupNo.
                cbRoles.DisplayMember = "UserGroupNameText";
                cbRoles.ValueMember = "UserGroupNo";

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void bindAdvTreeMenu()
        {
            try
            {
                if (Common.Veltevex.UserName.ToLower().Trim() == "sysowner")
                {
                    dtMenu = Common.Veltevex.dtMenu;
                }
                else
                {
                    // Other logins only see the menus GetLoginRoleAuth returns for the argument
                    // "M035".
                    dtMenu = ba.GetLoginRoleAuth("M035");
                }
                
                // Reloaded on every rebuild, so ticks reflect the stored rights rather than the
                // state of the previous tree.
                dtRoleAuthMenu = ba.GetRoleAuthMenuByRole(cbRoles.SelectedValue.ToString());

                atMenu.Nodes.Clear();
                // Top-level menus are the rows whose ParentMenuNo is "0".
                bindAdvTree("0", null);
                atMenu.ExpandAll();


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 绑定左侧AdvTree
        /// </summary>
                private void bindAdvTree(string FatherID, TreeNode pNode)
        {
            DataView temp_dv = new DataView(dtMenu);
            // Single quotes are doubled so that a key containing ' stays a literal inside the
            // DataView filter expression.
            temp_dv.RowFilter = "ParentMenuNo='" + FatherID.Replace("'", "''") + "'";
            foreach (DataRowView dr in temp_dv)
            {
                TreeNode nd = new TreeNode();

                // The caption comes from the word bank by MenuNo; when GetWordByCode returns null,
                // MenuText is used instead.
                string wordCodeVal = Common.Veltevex.GetWordByCode(dr["MenuNo"].ToString(), null);
                nd.Text = (wordCodeVal != null) ? wordCodeVal : dr["MenuText"].ToString();
                nd.Tag = dr["MenuNo"].ToString();
                // IsDefaultEnable is kept in ImageKey so atMenu_BeforeCheck can read it later;
                // rows whose value is "0" are also shown in grey.
                nd.ImageKey = dr["IsDefaultEnable"].ToString().Trim();
                if (dr["IsDefaultEnable"].ToString().Trim()=="0")
                {
                    nd.ForeColor = System.Drawing.Color.Gray;
                }
               
                nd.Checked = IsMenuNoInDtAuth(nd.Tag.ToString());
                if (pNode == null)
                {
                    atMenu.Nodes.Add(nd);
                }
                else
                {
                    pNode.Nodes.Add(nd);
                }         
                // Selecting the remembered menu raises AfterSelect, which fills the right tree
                // with that menu's rights.
                if (dr["MenuNo"].ToString() == SelectedMenuCode)
                {
                    atMenu.SelectedNode = nd;
                }          
                // Depth-first: the children of this MenuNo go under nd before the next sibling is
                // added. For example, rows A (parent "0") and B (parent A) give root A with child
                // B.
                bindAdvTree(dr["MenuNo"].ToString(), nd);
            }
        }

        /// <summary>
        /// 判断用户权限表是否有
        /// </summary>
        /// <param name="MenuNo"></param>
        /// <returns></returns>
        private bool IsMenuNoInDtAuth(string MenuNo)
        {
            try
            {
                // With no granted menus, every node is left unticked.
                if (dtRoleAuthMenu == null || dtRoleAuthMenu.Rows.Count < 1)
                {
                    return false;
                }
                foreach (DataRow row in dtRoleAuthMenu.Rows)
                {
                    if (row["MenuNo"].ToString().Trim() == MenuNo.Trim())
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // Errors are logged rather than shown, and the node stays unticked.
                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.ERROR);
                return false;
            }

        }

        private void cbRoles_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no group in the combo box, both trees are left as they are.
            if (string.IsNullOrEmpty(cbRoles.Text))
            {
                return;
            }
            // Clearing the remembered menu and the right tree keeps the previous group's rights
            // from showing under the new group.
            SelectedMenuCode = string.Empty;
            tvAuth.Nodes.Clear();
         
            bindAdvTreeMenu();
        }

        /// <summary>
        /// BeforeCheck fires before the box changes, so e.Node.Checked still holds the old state:
        /// unchecked means the user is ticking (mode 1), checked means unticking (mode 2).
        /// </summary>
        private void atMenu_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                //默认未启用的菜单
                if (e.Node.ImageKey=="0" && !e.Node.Checked)
                {               
                    // Ticking a default-disabled menu sends mode 1; clearing it goes on below. The
                    // whole tree is rebuilt, so the tick shown comes from the reloaded rights.
                    new  B_Management().UpdateGroupMenu(cbRoles.SelectedValue.ToString(), e.Node.Tag.ToString(), 1);
                    SelectedMenuCode = e.Node.Tag.ToString();
                    bindAdvTreeMenu();
                    return;
                }
                // When unticking, the group whose value is "sa" in any case skips the update, so
                // after the rebuild its tick comes back from the stored rights.
                if (e.Node.Checked)
                {
                    if (cbRoles.SelectedValue.ToString().ToLower() != "sa")
                    {
                        new B_Management().UpdateGroupMenu(cbRoles.SelectedValue.ToString(), e.Node.Tag.ToString(), 2);
                    }

                    // Nothing is reselected after unticking, so the right tree is cleared and
                    // stays empty.
                    SelectedMenuCode = string.Empty;
                    tvAuth.Nodes.Clear();
                    bindAdvTreeMenu();
                }
                else
                {
                    new B_Management().UpdateGroupMenu(cbRoles.SelectedValue.ToString(), e.Node.Tag.ToString(), 1);
                    // The ticked menu is remembered so that the rebuild reselects it and its
                    // rights appear on the right.
                    SelectedMenuCode = e.Node.Tag.ToString();
                    bindAdvTreeMenu();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
          
        }
        /// <summary>
        /// 绑定右侧TreeView
        /// </summary>
        /// <param name="Node"></param>
        private void _BindAuthTree(TreeNode Node)
        {
            // dtAuthority supplies captions and word codes for rights, and dtMenuAuth links rights
            // to menus together with their parent right.
            DataTable tblNoAuth = Common.Veltevex.dtAuthority;
            DataTable tblAuth = Common.Veltevex.dtMenuAuth;

            dtMenuAuth = new DataTable();
            dtMenuAuth.Columns.Add("AuthNo");
            dtMenuAuth.Columns.Add("ParentAuthNo");
            dtMenuAuth.Columns.Add("DefaultText");
            dtMenuAuth.Columns.Add("WordCode");
            
            // Joins menu-right links to right definitions on AuthNo (trimmed on the link side
            // only), keeps the links whose MenuNo matches the node's Tag, and uses AuthNo as the
            // word code when WordCode is blank. For example, a link for menu M with AuthNo X under
            // parent "0" becomes a root row X.
            tblAuth.AsEnumerable().Join(tblNoAuth.AsEnumerable(), m => m.Field<string>("AuthNo").Trim(), a => a.Field<string>("AuthNo"), (m, a) => new {                
                dtmenuglu_MenuNo = m.Field<string>("MenuNo"),
                dtmenuglu_AuthNo = m.Field<string>("AuthNo"),
                dtmenuglu_ParentAuthNo = m.Field<string>("ParentAuthNo"),
                dtauth_AuthNo = a.Field<string>("AuthNo"),
                dtauth_DefaultText = a.Field<string>("DefaultText"),
                dtauth_WordCode = a.Field<string>("WordCode"),
            }).Where(join => join.dtmenuglu_MenuNo.Trim() == Node.Tag.ToString().Trim()).Select(q => new {
                newAuthNo = q.dtmenuglu_AuthNo,
                newParentAuthNo = q.dtmenuglu_ParentAuthNo,
                newDtAuthMenu_DefaultText = q.dtauth_DefaultText,
                newDtAuthMenu_WordCode = string.IsNullOrWhiteSpace(q.dtauth_WordCode) ? q.dtmenuglu_AuthNo : q.dtauth_WordCode ,
            }).ToList().ForEach(q => {
                dtMenuAuth.Rows.Add(new Object[] { q.newAuthNo, q.newParentAuthNo, q.newDtAuthMenu_DefaultText, q.newDtAuthMenu_WordCode });
            });
            // Loads the group's stored rights on this menu, which set the ticks during the build.
            dtRoleAuth = ba.GetRoleAuthByRole(cbRoles.SelectedValue.ToString(), Node.Tag.ToString());
            tvAuth.Nodes.Clear();
            bindAuthTree("0", null);
            tvAuth.ExpandAll();
        }

        /// <summary>
        /// 判断用户权限表是否有
        /// </summary>
        /// <param name="AuthNo"></param>
        /// <param name="ParentAuthNo"></param>
        /// <returns></returns>
        private bool IsAuthNoInDtAuth(string AuthNo, string ParentAuthNo)
        {
            try
            {
                if (dtRoleAuth == null || dtRoleAuth.Rows.Count < 1)
                {
                    return false;
                }
                foreach (DataRow row in dtRoleAuth.Rows)
                {
                    // Both AuthNo and ParentAuthNo must match, so the same right under two
                    // different parents is ticked separately.
                    if (row["AuthNo"].ToString().Trim() == AuthNo.Trim() && row["ParentAuthNo"].ToString().Trim() == ParentAuthNo.Trim())
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.ERROR);
                return false;
            }

        }

        /// <summary>
        /// 绑定右侧TREEVIEW TREE
        /// </summary>
        /// <param name="FatherID"></param>
        /// <param name="pNode"></param>
        private void bindAuthTree(string FatherID,TreeNode pNode)
        {      
            DataView temp_dv = new DataView(dtMenuAuth);
            temp_dv.RowFilter = "ParentAuthNo='" + FatherID.Replace("'", "''") + "'";
            foreach (DataRowView dr in temp_dv)
            {
                TreeNode nd = new TreeNode();
                // When the word bank has no entry for WordCode, DefaultText is shown.
                string wordCodeVal= Common.Veltevex.GetWordByCode(dr["WordCode"].ToString(), null);
                nd.Text = (wordCodeVal != null) ? wordCodeVal : dr["DefaultText"].ToString();
                nd.Tag = dr["AuthNo"].ToString();               
                nd.Checked = IsAuthNoInDtAuth(nd.Tag.ToString(), dr["ParentAuthNo"].ToString());
                if (pNode == null)
                {
                    tvAuth.Nodes.Add(nd);
                }
                else
                {
                    pNode.Nodes.Add(nd);
                }
              
                // Recurses with this AuthNo as the parent key, so nesting follows ParentAuthNo
                // just as the menu tree follows ParentMenuNo.
                bindAuthTree(dr["AuthNo"].ToString(), nd);
            } 
        }

        private void atMenu_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Guards against being called without a node.
            if (e.Node==null)
            {
                return;
            }
            try
            {
                _BindAuthTree(e.Node);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
             
        }

        private void tvAuth_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                //父节点Key
                string parentKey = "0";
                //判断是否有父节点
                if (e.Node.Parent != null && e.Node.Parent.Tag != null && e.Node.Parent.Tag.ToString().Trim() != "")
                {
                    // Top-level rights keep "0", the same key the right tree uses for its roots;
                    // otherwise the parent node's AuthNo is sent.
                    parentKey = e.Node.Parent.Tag.ToString().Trim();
                }

                // As in the menu tree, Checked is the state before the click: checked sends mode
                // 2, unchecked sends mode 1, each scoped to the group, the selected menu and the
                // parent right.
                if (e.Node.Checked)
                {
                    new B_Management().UpdateGroupAuth(cbRoles.SelectedValue.ToString(), atMenu.SelectedNode.Tag.ToString(), e.Node.Tag.ToString(), 2,parentKey);
                }
                else
                {
                    new B_Management().UpdateGroupAuth(cbRoles.SelectedValue.ToString(), atMenu.SelectedNode.Tag.ToString(), e.Node.Tag.ToString(), 1,parentKey);
                }
                // Rebuilding from storage makes the tree show what was saved; this needs
                // atMenu.SelectedNode, which is set whenever the right tree has nodes.
                _BindAuthTree(atMenu.SelectedNode);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
           
        }
    }
}
