/*
 * Builds a WPF menu bar from the menu table and drives login, logout, language switching and menu
 * permissions on it. GenerateMenu filters the valid menu rows, LoadSubMenu walks them recursively
 * by parent number, and the distinct menu paths it collects are handed to AddInFormParts to load
 * plug-in forms. Veltevex.mRootWPF keeps the built menu bar; the login, logout, permission and
 * lookup methods all work on it, so GenerateMenu must run first. Each menu click goes to
 * menu_Click, which raises MenuClick with the user's top-level permissions and opens a matching
 * plug-in form, switches the language, or opens a built-in form chosen by the item's Tag. Login
 * and logout enable items by the rows of a permission table, then show or hide the items that only
 * the 'sa' group owns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Controls;
//
using RedisService;
using FormSystem.dbHelper;
using MenuAuthority.Common;
using System.ComponentModel.Composition;
using ComponentParts;
using System.ComponentModel.Composition.Hosting;
using MenuAuthority.Model;
using MenuAuthority.ComposeParts;
using MenuAuthority.FormsStyle2;
using System.Text.RegularExpressions;

namespace MenuAuthority.DAL
{
    /// <summary>
    /// 对外提供接口，进行菜单实例化和菜单权限的控制
    /// </summary>
    public class D_Api : D_Common
    {
        #region  --------------------delegate--------------------

        /// <summary>
        /// 委托
        /// </summary>
        public delegate void DelegEvent();

        /// <summary>
        /// Raised by Logout once the menus are back in their default state.
        /// </summary>
        public event DelegEvent FormAuthInit;
        /// <summary>
        /// Raised by SetAuthorityWPFMenu after it applies the user's permissions, and again by
        /// LoginIn after a successful login.
        /// </summary>
        public event DelegEvent FormAuthCheck;

        /// <summary>
        /// 当菜单被点击的时候，触发委托
        /// </summary>
        /// <param name="MenuNo">菜单编号</param>
        /// <param name="ListAuthModel">菜单授权</param>
        public delegate void DelegEventMenuClick(string MenuNo, List<string> ListAuthModel);
        /// <summary>
        /// A public delegate field, not an event, so a caller may assign it directly; menu_Click
        /// calls it only when it is not null.
        /// </summary>
        public DelegEventMenuClick MenuClick;

        /// <summary>
        /// Receives the new language code after a language menu item is clicked.
        /// </summary>
        public delegate void DelegEventLanMenuClick(string Lan);
        /// <summary>
        /// Invoked from menu_Click after Veltevex.Language and systemConfig["Language"] have been
        /// updated, and before the menu headers are re-translated.
        /// </summary>
        public DelegEventLanMenuClick LanMenuClick;

        #endregion

        //编译插件菜单路径
        private AddInFormParts FormPart = null;

        /// <summary>
        /// 指纹菜单传入
        /// </summary>
        public ComponentParts.IComposeEvent.ActionReturnEventArgs getExpiryDateDog = null;

        /// <summary>
        /// 配置集
        /// </summary>
        public Dictionary<string, string> systemConfig = new Dictionary<string, string>();


        /// <summary>
        /// 保存当前登录用户的工号和姓名
        /// </summary>
        public Dictionary<string, string> loginUser = new Dictionary<string, string>();

        /// <summary>
        /// Passed to AddInFormParts together with systemConfig, loginUser and getExpiryDateDog, so
        /// it must be filled before GenerateMenu runs.
        /// </summary>
        public Dictionary<string, Hashtable> languageDic = new Dictionary<string, Hashtable>();

        /// <summary>
        /// Distinct, non-blank MenuPath values gathered by LoadSubMenu. The list is never cleared,
        /// so calling GenerateMenu again adds only paths not yet present.
        /// </summary>
        private List<string> menuPath = new List<string>();

        /// <summary>
        /// 初始化
        /// </summary>
        public D_Api()
        {
           

            //用于保存用户登录名
            loginUser.Add("UserName", string.Empty);
            //用于保存工号
            loginUser.Add("UserNo", string.Empty);
        }


        #region 自定义方法------------------------------------
        /// <summary>
        /// 获取所有菜单
        /// </summary>
        /// <returns></returns>
        private DataTable GetAllMenu()
        {
            try
            {
                // Keeps only valid rows with Type 1 or higher, ordered by Sort, so sibling items
                // appear in Sort order when LoadSubMenu filters them by parent.
                DataTable dt = new DataView(Veltevex.dtMenu) { RowFilter = "IsValid = 1 and Type >= 1 ", Sort = "Sort" }.ToTable();///筛选列和类型大于等于1的菜单
                return dt;
            }
            catch (Exception)
            {
                // Rethrows, so a bad filter or a missing column reaches GenerateMenu, which
                // rethrows it to its own caller.
                throw;
            }
        }

        /// <summary>
        /// Returns the menus granted (AuthNo null) to group 'sa' that no other group is granted.
        /// These are the menus SaLoginResetMenu shows or hides.
        /// </summary>
        private DataTable GetMenuSa()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(@"
            select MenuNo from t_SYS_UserGroupAuthority where UserGroupNo='sa' and AuthNo is null and MenuNo not in (
            select MenuNo from t_SYS_UserGroupAuthority where UserGroupNo != 'sa' and AuthNo is null group by MenuNo) 
            ");
            return new DB().ExecuteDataTable(strSql.ToString());
        }

        /// <summary>
        /// Turns the sa-only query into a list of MenuNo strings. A null table gives an empty list,
        /// and SaLoginResetMenu then does nothing.
        /// </summary>
        private List<string> GetMenuSaList() 
        {
            DataTable dt = this.GetMenuSa();
            List<string> _result = new List<string>();
            if (dt != null)
            {
                foreach (DataRow _dr in dt.Rows)
                {
                    _result.Add(_dr["MenuNo"].ToString());
                }
            }
            return _result;
        }

        #region WPF菜单生成和相关方法
        /// <summary>
        /// 生成WPF菜单
        /// </summary>
        /// <param name="mRoot">菜单栏</param>
        public void GenerateMenu(ref System.Windows.Controls.Menu mRoot)
        {
            try
            {
                // A null menu bar or an empty menu table shows a message and returns before
                // Veltevex.mRootWPF or FormPart is set. FormPart then stays null and menu_Click
                // skips plug-ins.
                if (mRoot == null)
                {
                    MessageBox.Show("mroot is null");
                    return;
                }

                // Stored first so that later calls (permissions, logout, language refresh,
                // GetMenu) can reach the menu bar.
                Veltevex.mRootWPF = mRoot;

                DataTable dtMenu = GetAllMenu();
                if (dtMenu == null || dtMenu.Rows.Count < 1)
                {
                    MessageBox.Show("dtmenu is null");
                    return;
                }

                MenuItem topMenu = null;
                // "0" marks top-level rows. topMenu starts as null because top-level items are
                // added to mRoot, not to a parent item.
                LoadSubMenu(ref mRoot, ref topMenu, "0", dtMenu);

                ////////这里添加组件//////////////

                string[] pPath = menuPath.ToArray();
                // Built after the recursion, because menuPath is only complete once every row has
                // been visited.
                FormPart = new AddInFormParts(pPath, systemConfig, loginUser, languageDic, getExpiryDateDog);
            }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// 递归生成WPF菜单
        /// </summary>
        /// <param name="mRoot">菜单栏</param>
        /// <param name="topMenu">递归时必传，每次就是子菜单，需ref，不然子菜单添加事件不生效</param>
        /// <param name="inFatherId">第一次传'0'，标识根的子菜单</param>
        /// <param name="pDtMenu">菜单列表</param>
        private void LoadSubMenu(ref System.Windows.Controls.Menu mRoot, ref MenuItem topMenu, string inFatherId, DataTable pDtMenu)
        {
            // Each recursive call has its own try. An error while building one item shows the
            // exception text, drops the rest of the rows at that level, and lets the caller's loop
            // go on with its next sibling.
            try
            {
                // Selects the direct children of inFatherId. For example, rows A (parent 0) and B
                // (parent A): the top call adds A to the bar, then the call for A adds B under A.
                DataView dv = new DataView(pDtMenu) { RowFilter = "ParentMenuNo='" + inFatherId + "'" };
                MenuItem topSubMenu;

                foreach (DataRowView item in dv)
                {
                    topSubMenu = new MenuItem();

                    topSubMenu.Name = item["MenuNo"].ToString();
                    topSubMenu.Header = item["MenuText"].ToString();

                    // Uses the translated word for the menu number when GetWordByCode returns one;
                    // otherwise MenuText stays as the header.
                    topSubMenu.Header = Veltevex.GetWordByCode(topSubMenu.Name, null) != null ? Veltevex.GetWordByCode(topSubMenu.Name, null) : topSubMenu.Header;

                    topSubMenu.Tag = item["MenuTag"].ToString();
                    // Visibility and enablement come only from the literal "1" after trimming. Any
                    // other value, including an empty one, collapses or disables the item.
                    if (item["IsDefaultDisplay"].ToString().Trim() == "1")
                    {
                        topSubMenu.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        topSubMenu.Visibility = Visibility.Collapsed;
                    }
                    topSubMenu.IsEnabled = item["IsDefaultEnable"].ToString().Trim() == "1";

                    // Top-level items are added to the bar with no Click handler. Only nested
                    // items react to clicks through menu_Click.
                    if (inFatherId == "0")
                    {
                        mRoot.Items.Add(topSubMenu);
                    }
                    else
                    {

                        //生成语言菜单
                        if (item["Type"].ToString() == "9")
                        {
                            // A language entry with an empty MenuTag defaults to "zh-CN". Its tag
                            // is what menu_Click assigns to Veltevex.Language.
                            topSubMenu.Tag = "zh-CN";
                            if (item["MenuTag"] != null && item["MenuTag"].ToString() != "")
                            {
                                topSubMenu.Tag = item["MenuTag"].ToString();
                            }
                            if (topSubMenu.Tag.ToString() == Veltevex.Language)
                            {
                                topSubMenu.IsChecked = true;
                            }
                        }

                        // Every nested item, language entries included, is routed to menu_Click,
                        // which decides by plug-in metadata, row Type and Tag what to do.
                        topSubMenu.Click += new System.Windows.RoutedEventHandler(menu_Click);
                        topMenu.Items.Add(topSubMenu);
                    }

                    // Collects each distinct MenuPath for plug-in loading, then recurses with this
                    // item as the parent of the rows whose ParentMenuNo equals its MenuNo.
                    if (!string.IsNullOrWhiteSpace(item["MenuPath"].ToString()) && !menuPath.Contains(item["MenuPath"].ToString()))
                    {
                        menuPath.Add(item["MenuPath"].ToString());
                    }



                    //递归添加
                    LoadSubMenu(ref mRoot, ref topSubMenu, item["MenuNo"].ToString(), pDtMenu);
                }
            }
            catch (Exception ex) { System.Windows.MessageBox.Show(ex.ToString()); }
        }

        /// <summary>
        /// Errors from any branch, including plug-in creation and dialog display, are written to
        /// the error log and not rethrown.
        /// </summary>
        private void menu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;
                if (mi != null)
                {
                    //触发一个菜单单击的事件，事件在业务层实现
                    List<string> _list = new List<string>();
                    // The permission list is loaded only when a MenuClick handler is assigned.
                    // Otherwise _list stays empty and plug-in forms get no FrmAutoList.
                    if (MenuClick != null)
                    {
                        _list = GetAuthByMenuNo(mi.Name);
                        MenuClick(mi.Name, _list);
                    }



                    //创建插件菜单
                    if (FormPart != null)
                    {
                        // Matches the plug-in whose "name" metadata equals the item's Name (its
                        // MenuNo). The first match is shown modally and the method returns,
                        // skipping the language and Tag handling below.
                        foreach (var item in FormPart.ext_FormPartLists)
                        {
                            if ((item.Metadata["name"] as string) == mi.Name)
                            {
                                var module = item;
                                if (module != null)
                                {
                                    //创建窗体实例
                                    IFormManageCompose _frm = module.CreateExport().Value as IFormManageCompose;

                                    //是否配置权限
                                    if (_list.Count > 0)
                                    {
                                        // Set only when at least one top-level permission exists
                                        // for the user's group and this menu.
                                        _frm.FrmAutoList = _list;
                                    }

                                    //加载窗口
                                    ((System.Windows.Forms.Form)_frm).ShowDialog();
                                    // Returning here means a menu number served by a plug-in never
                                    // reaches the built-in Tag cases.
                                    return;
                                }
                            }
                        }


                    }



                    // Looks the row up again in the full menu table to read its Type. A Type of
                    // "9" marks a language entry.
                    DataRow[] _dr = Veltevex.dtMenu.Select("MenuNo='" + mi.Name + "'");
                    if (_dr.Length > 0)
                    {
                        ///菜单主语言，如果是语言菜单，修改主程序语言
                        if (_dr[0]["Type"].ToString() == "9" && !string.IsNullOrWhiteSpace(mi.Tag.ToString()))
                        {
                            // The Tag of a language item holds the language code set in
                            // LoadSubMenu, which defaults to "zh-CN" when MenuTag is empty.
                            Veltevex.Language = mi.Tag.ToString();
                            this.systemConfig["Language"] = Veltevex.Language;
                            if (LanMenuClick != null)
                                LanMenuClick(Veltevex.Language);

                            // Re-translates every header and moves the check mark to the chosen
                            // language, starting from each top-level item.
                            foreach (MenuItem mt in Veltevex.mRootWPF.Items)
                            {
                                MenuSetLan(mt);
                            }
                        }
                    }



                    // Built-in actions are chosen by Tag. A Tag that matches no case, such as a
                    // language code, does nothing here.
                    switch (mi.Tag.ToString())
                    {
                        case "Login":
                            Login();
                            break;
                        case "Logout":
                            // In security mode the CloseExplorer command is run before the logout
                            // resets the menus.
                            if (Veltevex.SysSecurityMode)
                            {
                                Veltevex m = new Veltevex();
                                m.CmdExecute(Veltevex.CloseExplorer);//关闭资源管理器
                            }
                            Logout();
                            break;
                        case "UptPwd":
                            frm_UserChangePassword frmcp = new frm_UserChangePassword();
                            frmcp.ShowDialog();
                            break;
                        case "User":
                            frm_User frmUser = new frm_User();
                            frmUser.ShowDialog();
                            break;
                        case "Group":
                            frm_UserGroup frmGroup = new frm_UserGroup();
                            frmGroup.ShowDialog();
                            break;
                        case "UserGroup":
                            frm_UserGroupMapping frmUserRel = new frm_UserGroupMapping();
                            frmUserRel.ShowDialog();
                            break;
                        case "Auth":
                            frm_GroupAuthUserWinform frmAuth = new frm_GroupAuthUserWinform();
                            
                            frmAuth.ShowDialog();
                            break;
                        case "AuthInit":
                            frm_Init frmInit = new frm_Init();
                            frmInit.ShowDialog();
                            break;

                        case "UserFinger":
                            frm_UserFingerManage frmUserFinger = new frm_UserFingerManage();
                            frmUserFinger.ShowDialog();
                            break;
                    }
                }
            }
            catch (Exception ex)
            { Log.GetIns().WriteErrorLog(ex); }
        }
        /// <param name="mi"></param>
        private void MenuSetLan(MenuItem mi)
        {
            {
                // Refreshes the header from the current language. When no word is found for the
                // menu number, the existing header is kept.
                mi.Header = Veltevex.GetWordByCode(mi.Name, null) != null ? Veltevex.GetWordByCode(mi.Name, null) : mi.Header;

                // Children are handled before this item's own check state, so every level of the
                // tree is refreshed.
                foreach (MenuItem sabmi in mi.Items)
                {
                    MenuSetLan(sabmi);
                }

                // An item with no Tag is treated as "zh-CN". For example, an untagged item is
                // checked whenever the language is zh-CN.
                string temLanguage = "zh-CN";
                if (mi.Tag != null)
                {
                    temLanguage = mi.Tag.ToString();
                }
                // Any item whose Tag equals the current language is checked, not only Type 9
                // entries.
                if (temLanguage == Veltevex.Language)
                {
                    if (mi.Parent is MenuItem)
                    {
                        MenuItem _mif = mi.Parent as MenuItem;
                        if (_mif != null)
                        {
                            // Clears the check mark on every sibling first, so only the matching
                            // language stays checked. Switching to en-US unchecks zh-CN and checks
                            // en-US.
                            foreach (MenuItem itemm in _mif.Items)
                            {
                                itemm.IsChecked = false;
                            }
                        }
                    }

                    mi.IsChecked = true;
                }

            }
        }

        #endregion

        #region 设置WPF菜单的权限
        /// <summary>
        /// 设置WPF菜单的权限
        /// </summary>
        public void SetAuthorityWPFMenu()
        {
            try
            {
                // Reads the permission rows for the logged-in user; _CheckMenuAuthExists enables
                // an item only when its MenuNo appears among them.
                D_Auth _da = new D_Auth();
                DataTable dt = _da.GetAuthorityMenu();
                foreach (MenuItem mi in Veltevex.mRootWPF.Items)
                {
                    _SetMenuAuthDefaultRecursion(mi, dt);
                }

                // Lets the host re-check its own form permissions once the menu state is applied.
                if (FormAuthCheck != null)
                    FormAuthCheck();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion

        #region 退出类方法

        /// <summary>
        /// 退出
        /// </summary>
        public void Logout()
        {
            try
            {
                // Clears the user identity before the menus are reset. SaLoginResetMenu reads
                // UserName, so a cleared name hides the sa-only menus.
                Veltevex.UserNo = string.Empty;
                Veltevex.UserName = string.Empty;
                Veltevex.UserNickName = string.Empty;
                Veltevex.UserGroupNo = string.Empty;

                // Applies the default group permissions in place of the user's, so only the
                // default-granted items stay enabled.
                _SetMenuAuthDefault(Veltevex.mRootWPF);

                SaLoginResetMenu();

                // Raised after both resets, so handlers see the logged-out menu state.
                if (FormAuthInit != null)
                    FormAuthInit();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 查询是否有菜单权限设置
        /// </summary>
        /// <param name="pMenuNo">菜单编号</param>
        /// <returns></returns>
        private bool _CheckMenuAuthExists(string pMenuNo, DataTable pDtAuth)
        {
            try
            {
                // A blank menu number or an empty or null table gives false, and that disables the
                // item in _SetMenuAuthDefaultRecursion.
                if (string.IsNullOrWhiteSpace(pMenuNo) || pDtAuth == null || pDtAuth.Rows.Count < 1)
                {
                    return false;
                }

                foreach (DataRow dr in pDtAuth.Rows)
                {
                    // Compares the trimmed MenuNo to pMenuNo without trimming pMenuNo, so a menu
                    // number with spaces around it never matches.
                    if (dr["MenuNo"].ToString().Trim() == pMenuNo)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// 递归设置菜单的默认状态
        /// </summary>
        /// <param name="mi"></param>
        private void _SetMenuAuthDefaultRecursion(MenuItem mi, DataTable _dt)
        {
            // Enablement depends only on the table. This overrides the IsDefaultEnable value set
            // when the menu was built.
            mi.IsEnabled = _CheckMenuAuthExists(mi.Name, _dt);


            // When NoAuthForceExit is "Y", Logout is always disabled and Login always enabled,
            // whatever the table says.
            if (Veltevex.NoAuthForceExit.Trim() == "Y")
            {
                if (mi.Tag != null && mi.Tag.ToString() == "Logout")
                {
                    mi.IsEnabled = false;
                }
                else if (mi.Tag != null && mi.Tag.ToString() == "Login")
                {
                    mi.IsEnabled = true;
                }
            }


            foreach (MenuItem sabmi in mi.Items)
            {
                _SetMenuAuthDefaultRecursion(sabmi, _dt);
            }
        }
        #endregion

        //权限设置菜单为默认,所有菜单隐藏，登录菜单显示
        private void _SetMenuAuthDefault(System.Windows.Controls.Menu mRoot)
        {
            try
            {
                // The default permission set is loaded before the null checks. A missing menu bar
                // or an empty default set leaves all items as they are.
                D_Management _dm = new D_Management();
                DataTable dt = _dm.GetGroupAuthDefault();

                if (mRoot == null || dt == null || dt.Rows.Count < 1)
                {
                    return;
                }

                foreach (MenuItem mi in mRoot.Items)
                {
                    _SetMenuAuthDefaultRecursion(mi, dt);
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        #region WPF
        /// <summary>
        /// Opens the login dialog with no user name filled in; the result is discarded.
        /// </summary>
        public void Login()
        {
            bool isLogin = false;
            LoginIn("", ref isLogin);
        }

        /// <summary>
        /// Shows the login dialog and stores the user only. Unlike LoginIn, it does not apply menu
        /// permissions, reset sa menus or raise FormAuthCheck.
        /// </summary>
        public void LoginComponent()
        {
            try
            {
                frm_template myForm ;
                if (Veltevex.IsUseFinger)
                {
                    myForm = new frm_LoginFinger();
                }
                else
                {
                    myForm = new frm_LoginComboBox();
                }
                myForm.ShowDialog();
                if (myForm.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    this.loginUser["UserNo"] = Veltevex.UserNo;
                    this.loginUser["UserName"] = Veltevex.UserName;
                }
            }
            catch (Exception e)
            {
                // Only the exception message is written to the SYS log for MenuAuthority, not the
                // full exception.
                Log.GetIns().WriteReadmeLog(new System.Collections.ArrayList() { e.Message }, Log.LogType.SYS, "MenuAuthority");
            }


        }

        /// <summary>
        /// Pre-fills the dialog with the given user name and discards whether the login succeeded.
        /// </summary>
        public void Login(string username)
        {
            bool isLogin = false;
            LoginIn(username, ref isLogin);
        }

        /// <param name="isLogin">是否成功登录</param>
        public void Login(string username, ref bool isLogin)
        {
            LoginIn(username, ref isLogin);
        }
        /// <summary>
        /// Shows the fingerprint or combo-box login dialog. On OK it stores the user, applies
        /// permissions, resets the sa-only menus and sets isLogin true. If an exception happens
        /// before either branch sets isLogin, the caller's value is kept.
        /// </summary>
        public void LoginIn(string username, ref bool isLogin)
        {
            try
            {
                frm_template myForm   ; 
                // Veltevex.IsUseFinger chooses the dialog; both receive the user name to pre-fill.
                if (Veltevex.IsUseFinger)
                {
                    myForm = new frm_LoginFinger(username);
                }
                else
                {
                    myForm = new frm_LoginComboBox(username);
                }
                myForm.ShowDialog();

                // Only DialogResult.OK counts as a login. Closing or cancelling takes the else
                // branch.
                if (myForm.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    this.loginUser["UserNo"] = Veltevex.UserNo;
                    this.loginUser["UserName"] = Veltevex.UserName;

                    // Permissions are applied before the sa reset, so the sa-only visibility is
                    // the last change made to the menus.
                    SetAuthorityWPFMenu();

                    SaLoginResetMenu();
                    
                    isLogin = true;
                    
                    
                    if (FormAuthCheck != null)
                        FormAuthCheck();

                    
                }
                else
                {
                    isLogin = false;
                    // A cancelled dialog with no user logged in ends the process with exit code 0
                    // when NoAuthForceExit is "Y".
                    if (Veltevex.NoAuthForceExit.Trim() == "Y" && Veltevex.UserName.Trim()=="")
                    {
                        Environment.Exit(0);
                    }

                    //退出登录，将菜单复位
                    SaLoginResetMenu();
                }


            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// //SA用户特殊处理
        /// </summary>
        private void SaLoginResetMenu()
        {
            // Shows the sa-only menus to the user "sysowner" and collapses them for everyone else,
            // across the whole menu tree.
            try
            {
                // Does nothing before GenerateMenu has stored the menu bar, or when no menu is
                // granted to 'sa' alone.
                if (Veltevex.mRootWPF == null) { return; }

                List<string> _lSa = this.GetMenuSaList();
                if (_lSa.Count < 1) { return; }

                foreach (MenuItem mi in Veltevex.mRootWPF.Items)
                {
                    _SaLoginResetMenu(mi, _lSa);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Only items named in the sa-only list change visibility. The recursion still visits every
        /// child of items outside the list.
        /// </summary>
        private void _SaLoginResetMenu(MenuItem pMi, List<string> pMenuSa)
        {
            try
            {
                if (pMenuSa.IndexOf(pMi.Name) >= 0)
                {
                    // The name is compared after lowering case and trimming, so " SysOwner " also
                    // counts as "sysowner".
                    if (Veltevex.UserName.ToLower().Trim() == "sysowner")
                    {
                        pMi.Visibility = Visibility.Visible;
                    }
                    else 
                    {
                        pMi.Visibility = Visibility.Collapsed;
                    }
                }

                foreach (MenuItem mi in pMi.Items)
                {
                    _SaLoginResetMenu(mi, pMenuSa);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// 查询当前用户所在的有效用户组是否有菜单权限
        /// </summary>
        /// <param name="pMenuNo">菜单编号</param>
        /// <returns></returns>
        private bool CheckMenuAuth(string pMenuNo)
        {
            // Returns true when any valid group the current user is mapped to is granted the menu
            // itself (AuthNo null). Query errors are logged and give false.
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine("select id from t_SYS_UserGroupAuthority where UserGroupNo in ( ");
                strSql.AppendLine("\tselect distinct t1.UserGroupNo from t_SYS_UserGroupMapping t1 ");
                strSql.AppendLine("left join t_SYS_UserGroup t2 on t1.UserGroupNo = t2.UserGroupNo ");
                // SqlText doubles single quotes so the user name stays inside its SQL string
                // literal.
                strSql.AppendFormat("where t2.IsValid = 1 and t1.UserName='{0}' ", SqlText(Veltevex.UserName));
                strSql.AppendFormat(") and MenuNo='{0}' and AuthNo is null ", SqlText(pMenuNo));
                DataTable dt = new DB().ExecuteDataTable(strSql.ToString());
                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return false;
            }
        }
        /// <summary>
        /// 按菜单编号查找菜单
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <returns></returns>
        public MenuItem GetMenu(string pMenuNo)
        {
            // Depth-first search from the top-level items. The first item whose Name equals
            // pMenuNo is returned; otherwise the result is null.
            try
            {
                MenuItem _mi = null;

                if (Veltevex.mRootWPF == null)
                {
                    return _mi;
                }

                foreach (MenuItem topM in Veltevex.mRootWPF.Items)
                {
                    MenuItem _mii = GetMenu2(pMenuNo, topM);
                    if (_mii != null)
                    {
                        return _mii;
                    }
                }


                return _mi;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return null;
            }
        }
        /// <summary>
        /// 按菜单编号查找菜单
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <param name="pMi"></param>
        /// <returns></returns>
        private MenuItem GetMenu2(string pMenuNo, MenuItem pMi)
        {
            try
            {
                // A top-level item can match as well, since each item is checked before its
                // children.
                if (pMi.Name == pMenuNo)
                {
                    return pMi;
                }

                MenuItem _mi = null;
                foreach (MenuItem topM in pMi.Items)
                {
                    MenuItem _mi1 = GetMenu2(pMenuNo, topM);
                    if (_mi1 != null)
                    {
                        return _mi1;
                    }
                }

                return _mi;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return null;
            }
        }

        #endregion

        /// <summary>
        /// 返回所有菜单需授权列表
        /// </summary>
        /// <param name="MenuNo"></param>
        /// <returns></returns>
        public List<string> GetAuthByMenuNo(string MenuNo)
        {
            // Returns the AuthNo values with ParentAuthNo '0' that the current group holds for the
            // menu. With no user group, or on error, the list is empty.
            try
            {
                List<AuthModel> _listAO = new List<AuthModel>();
                List<string> _listAuth = new List<string>();

                if (!string.IsNullOrWhiteSpace(Veltevex.UserGroupNo))
                {
                    StringBuilder strSql = new StringBuilder();
                    strSql.Append("SELECT [UserGroupNo] ,[MenuNo] ,[AuthNo] ,[ParentAuthNo] ,[AuthType]  FROM [t_SYS_UserGroupAuthority] ");
                    strSql.AppendFormat("where UserGroupNo='{0}' and MenuNo='{1}' and AuthNo is not null", SqlText(Veltevex.UserGroupNo), SqlText(MenuNo));
                    DataView dv = new DataView(new DB().ExecuteDataTable(strSql.ToString()));
                    // Only first-level permissions are kept; deeper entries, whose ParentAuthNo is
                    // another AuthNo, are filtered out.
                    dv.RowFilter = "ParentAuthNo='0'";

                    foreach (DataRowView drv in dv)
                    {
                        AuthModel _am = new AuthModel();
                        _am.AuthNo = drv["AuthNo"].ToString();
                        _am.ParentNo = drv["ParentAuthNo"].ToString();
                        _listAO.Add(_am);
                        _listAuth.Add(_am.AuthNo);
                    }
                }

                return _listAuth;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return new List<string>();
            }
        }

        //SQL字符串中的单引号转义
        private static string SqlText(string pValue)
        {
            // Doubles every single quote, so "a'b" becomes "a''b". A null input gives null.
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Builds the permission tree under pAuth by recursion: each row whose ParentAuthNo equals
        /// pAuth.AuthNo becomes a child, whose own children are filled before it is added.
        /// </summary>
        private void GetChildAuth(ref AuthModel pAuth, DataTable pDtAuth)
        {
            try
            {
                DataView dv = new DataView(pDtAuth);
                dv.RowFilter = "ParentAuthNo='" + pAuth.AuthNo + "'";
                foreach (DataRowView drv in dv)
                {
                    AuthModel _am1 = new AuthModel();
                    _am1.AuthNo = drv["AuthNo"].ToString();
                    _am1.ParentNo = drv["ParentAuthNo"].ToString();
                    // The child list is created only when at least one child exists, so a leaf
                    // keeps ListChildAuth as null.
                    if (pAuth.ListChildAuth == null)
                    {
                        pAuth.ListChildAuth = new List<AuthModel>();
                    }
                    GetChildAuth(ref _am1, pDtAuth);
                    pAuth.ListChildAuth.Add(_am1);
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }


        //获取所有菜单需要授权的菜单列表
        public List<string> GetAuthMenuList(string MenuNo = "")
        {
            // Returns a flat list of every MenuNo from the permission rows plus each first-level
            // AuthNo. A MenuNo appears once per row, so the same MenuNo can appear more than once.
            try
            {
                D_Auth _da = new D_Auth();
                DataTable dt = _da.GetAuthMenu(MenuNo);

                List<string> _list = new List<string>();

                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        _list.Add(dr["MenuNo"].ToString()); 

                        //授权加入深度等于1的
                        if (dr["ParentAuthNo"] != System.DBNull.Value && dr["ParentAuthNo"].ToString() == "0" &&
                            dr["AuthNo"] != System.DBNull.Value)
                        {
                            // Added only when ParentAuthNo is exactly "0" and AuthNo is not
                            // DBNull, so deeper permissions are left out.
                            _list.Add(dr["AuthNo"].ToString());
                        }
                    }
                }
                return _list;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                return new List<string>();
            }
        }
        #endregion
    }
}
