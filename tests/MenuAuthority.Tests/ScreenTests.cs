/*
 * Drives the user, group, rights, password, init and fingerprint screens through their own
 * controls, then checks the messages they raise and the rows they leave in the database. A typical
 * test creates rows through Station, shows a screen, and sets the dialog's handling with
 * Ui.WhenShown before calling the menu item or button that opens that dialog. It then compares
 * Ui.Messages with the exact expected sequence and queries tables through Station.Count. LogIn
 * links these changes to the login path by running D_Api.LoginComponent with typed credentials.
 * The Veltevex settings are shared across tests, so each test sets the ones it relies on, and it
 * restores temporary ones in finally blocks.
 */
using System.Linq;
using MenuAuthority.BLL;
using MenuAuthority.Model;
using System.Windows.Forms;
using AxZKFPEngXControl;
using MenuAuthority.Common;
using MenuAuthority.DAL;
using MenuAuthority.FormsStyle2;
using Xunit;

/// <summary>The user, group, rights, password, init and fingerprint screens, opened as D_Api opens them and played as their user would.</summary>
public class ScreenTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so Station.Start runs before each test.
    /// </summary>
    public ScreenTests() { Station.Start(); }

    static string[] Names(DataGridView grid, string column)
    {
        // Returns the column's values in grid row order. Callers use it for membership checks and,
        // with fingerprints, for an exact one-element comparison.
        return grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value.ToString()).ToArray();
    }

    static bool LogIn(string user, string password)
    {
        // The login dialog's handling is set before LoginComponent runs, because the form opens
        // during that call.
        var api = new D_Api();
        Ui.WhenShown<frm_LoginComboBox>(f =>
        {
            Ui.Find<ComboBox>(f, "cbUserName").Text = user;
            Ui.Find<TextBox>(f, "txtPassword").Text = password;
            Ui.Find<Button>(f, "btnOK").PerformClick();
            f.Close();
        });
        api.LoginComponent();
        // Success means the logged-in name equals the one typed. After a failed login the name
        // differs, and the finger test expects "" at that point.
        return api.loginUser["UserName"] == user;
    }

    /// <summary>
    /// Clicks OK but leaves the dialog open, so one dialog can take several attempts in a row
    /// before the caller closes it. The nickname comes from the name, so "mt-new" becomes "mt-new
    /// nick".
    /// </summary>
    static void FillUser(Form f, string name, string password, string card)
    {
        Ui.Find<TextBox>(f, "txtUserName").Text = name;
        Ui.Find<TextBox>(f, "txtPassword").Text = password;
        Ui.Find<TextBox>(f, "txtUserNickName").Text = name + " nick";
        Ui.Find<TextBox>(f, "txtCardNo").Text = card;
        Ui.Find<Button>(f, "btnOK").PerformClick();
    }

    [Fact]
    public void Users_are_added_with_a_unique_name_and_edited_and_the_new_user_logs_in()
    {
        // "mt-taken" exists beforehand, so the third attempt below hits the duplicate-name check.
        Station.User("mt-taken", "pw");
        using (var screen = new frm_User())
        {
            screen.Show();
            var grid = Ui.Find<DataGridView>(screen, "dgvUser");
            Ui.WhenShown<frm_UserAUser>(f =>
            {
                // The attempts are empty name, empty password, taken name, then a valid entry.
                // Each one adds exactly one message to the sequence checked after the menu call.
                FillUser(f, "", "pw", "");
                FillUser(f, "mt-new", "", "");
                FillUser(f, "mt-taken", "pw", "");
                FillUser(f, "mt-new", "pw-new", "card-1");
                f.Close();
            });
            Ui.Menu(grid, "tsmiUserAdd");
            Assert.Equal(new[] { "请输入登录账号", "请输入密码", "登录账号【mt-taken】已存在，请重新输入", "新增成功" }, Ui.Messages);
            Assert.Contains("mt-new", Names(grid, "UserName"));
            // A new user's number is made for it, one no other user has.
            Assert.Equal(1, Station.Count("select count(*) from t_SYS_User where UserNo <> '' and UserNo = (select UserNo from t_SYS_User where UserName='mt-new')"));

            // Cleared so the edit check sees only the edit's own message.
            Ui.Messages.Clear();
            Ui.Select(grid, "UserName", "mt-new");
            Ui.WhenShown<frm_UserAUser>(f =>
            {
                Ui.Find<TextBox>(f, "txtUserNickName").Text = "mt-new renamed";
                Ui.Find<Button>(f, "btnOK").PerformClick();
                f.Close();
            });
            Ui.Menu(grid, "tsmiUserEdit");
            Assert.Equal(new[] { "编辑成功" }, Ui.Messages);
            // The edit changed only the nickname. The card number set at creation and the valid
            // flag must survive it.
            Assert.Equal(1, Station.Count("select count(*) from t_SYS_User where UserName='mt-new' and UserNickName='mt-new renamed' and CardNo='card-1' and IsValid=1"));
        }
        Assert.True(LogIn("mt-new", "pw-new"));
    }

    [Fact]
    public void A_reset_password_is_new_and_shown_and_a_deleted_user_loses_its_groups()
    {
        // Putting the user in group "default" creates a mapping row, so the deletion can be
        // checked against t_SYS_UserGroupMapping.
        Station.User("mt-reset", "pw", "default");
        string shown;
        using (var screen = new frm_User())
        {
            screen.Show();
            var grid = Ui.Find<DataGridView>(screen, "dgvUser");
            Ui.Select(grid, "UserName", "mt-reset");
            Ui.Start();
            Ui.Messages.Clear();
            Ui.Menu(grid, "tsmiUserResetPwd");
            // The reset message is "密码重设成功", a newline, then the password. Taking the last '\n'
            // piece and trimming it drops any trailing '\r' of a Windows newline and leaves the
            // 12-character password.
            shown = Ui.Messages.Last().Split('\n').Last().Trim();
            Assert.Equal(12, shown.Length);
            // The old "1234" must fail. That failed login adds "密码错误" to the message sequence
            // checked at the end.
            Assert.False(LogIn("mt-reset", "1234"));
            Assert.True(LogIn("mt-reset", shown));

            // Answering No keeps the user, and the same confirmation appears again for the Yes
            // attempt, which is why it occurs twice in the expected list.
            Ui.Answer = DialogResult.No;
            Ui.Select(grid, "UserName", "mt-reset");
            Ui.Menu(grid, "tsmiUserDelete");
            Assert.Contains("mt-reset", Names(grid, "UserName"));
            Ui.Answer = DialogResult.Yes;
            Ui.Menu(grid, "tsmiUserDelete");
            Assert.DoesNotContain("mt-reset", Names(grid, "UserName"));
        }
        Assert.Equal(0, Station.Count("select count(*) from t_SYS_UserGroupMapping where UserName='mt-reset'"));
        Assert.Equal(new[] { "密码重设成功" + System.Environment.NewLine + shown, "密码错误", "确定删除用户[mt-reset]?", "确定删除用户[mt-reset]?", "删除成功" }, Ui.Messages);
    }

    [Fact]
    public void A_deleted_users_finger_logs_nobody_in_when_a_new_user_gets_its_number()
    {
        // Filled through the ref parameter with the FPID of the stored finger.
        int fpid = 0;
        string no;
        using (var screen = new frm_User())
        {
            screen.Show();
            var grid = Ui.Find<DataGridView>(screen, "dgvUser");
            Ui.WhenShown<frm_UserAUser>(f => { FillUser(f, "mt-fd-old", "pw", ""); f.Close(); });
            Ui.Menu(grid, "tsmiUserAdd");
            no = Station.Db.ExecuteScalar("select UserNo from t_SYS_User where UserName='mt-fd-old'").ToString();
            // Attaches a finger to the old user's number directly through B_User, without the
            // fingerprint screen.
            new B_User().AddUserFinger(new UserFingerModel { UserNo = no, FingerTemplate = "tpl-mt-fd", Notes = "" }, ref fpid);
            Ui.Select(grid, "UserName", "mt-fd-old");
            Ui.Menu(grid, "tsmiUserDelete");
            Ui.WhenShown<frm_UserAUser>(f => { FillUser(f, "mt-fd-new", "pw", ""); f.Close(); });
            Ui.Menu(grid, "tsmiUserAdd");
        }
        // The new user is expected to receive the deleted user's number again.
        Assert.Equal(1, Station.Count("select count(*) from t_SYS_User where UserName='mt-fd-new' and UserNo=@p0", no));
        // The old finger row must be gone, so the reused number does not inherit it.
        Assert.Equal(0, Station.Count("select count(*) from t_SYS_UserFinger where FingerFPID=@p0", fpid));

        var api = new D_Api();
        Ui.WhenShown<frm_LoginFinger>(f => { Ui.Find<AxZKFPEngX>(f, "axZKFPEngX1").PresentFinger("tpl-mt-fd"); f.Close(); });
        // Finger login is switched on only around this one login and switched back in finally, so
        // the other tests keep password login.
        Veltevex.IsUseFinger = true;
        try { api.LoginComponent(); }
        finally { Veltevex.IsUseFinger = false; }
        Assert.Equal("指纹未登记", Ui.Messages.Last());
        Assert.Equal("", api.loginUser["UserName"]);
    }

    /// <summary>
    /// Like FillUser: clicks OK without closing, so one dialog can take several attempts.
    /// </summary>
    static void FillGroup(Form f, string no, string name)
    {
        Ui.Find<TextBox>(f, "txtGroupNo").Text = no;
        Ui.Find<TextBox>(f, "txtGroupNameText").Text = name;
        Ui.Find<Button>(f, "btnOK").PerformClick();
    }

    [Fact]
    public void A_new_group_gets_the_default_rights_and_its_creator_the_delegation_and_an_edit_keeps_it_valid()
    {
        Station.KeepingXml(() =>
        {
            // Adds an operation right to the default group so the test can see that a new group
            // copies operation rows with their parent. The finally block removes it again.
            Station.Exec("insert into t_SYS_UserGroupAuthority (UserGroupNo, MenuNo, AuthNo, ParentAuthNo, AuthType) values ('default', 'M035', 'M013', '0', 2)");
            try
            {
                // The group is created by sysowner from group sa, and the delegation rows are
                // checked against sa.
                Veltevex.UserName = "sysowner";
                Veltevex.UserGroupNo = "sa";
                using (var screen = new frm_UserGroup())
                {
                    screen.Show();
                    var grid = Ui.Find<DataGridView>(screen, "dgvGroup");
                    Ui.WhenShown<frm_UserAGroup>(f =>
                    {
                        // Empty number, empty name, the existing number "sa", then a valid entry:
                        // one message each.
                        FillGroup(f, "", "MT group");
                        FillGroup(f, "mt-g", "");
                        FillGroup(f, "sa", "MT group");
                        FillGroup(f, "mt-g", "MT group");
                        f.Close();
                    });
                    Ui.Menu(grid, "tsmiGroupAdd");
                    Assert.Equal(new[] { "请输入角色编号", "请输入角色名称", "该角色编号已存在，请重新输入", "新增成功" }, Ui.Messages);
                    Assert.Contains("mt-g", Names(grid, "UserGroupNo"));

                    // The default group's rights, the operation with its parent.
                    Assert.Equal(9, Station.Count("select count(*) from t_SYS_UserGroupAuthority where UserGroupNo='mt-g'"));
                    Assert.Equal(1, Station.Count("select count(*) from t_SYS_UserGroupAuthority where UserGroupNo='mt-g' and MenuNo='M035' and AuthNo='M013' and ParentAuthNo='0'"));
                    // The creator's group may hand the new group on.
                    Assert.Equal(3, Station.Count("select count(*) from t_SYS_UserGroupAuthority where UserGroupNo='sa' and AuthNo='mt-g' and MenuNo in ('M034', 'M035')"));
                    // With IsAppStarted cleared, constructing D_Common comes before the checks on
                    // Veltevex.dtAuthority and dtMenuAuth, which expect the new group to be there.
                    Veltevex.IsAppStarted = false;
                    new D_Common();
                    Assert.Equal(2, Veltevex.dtAuthority.Select("AuthNo='mt-g'").Length);
                    // These three rows match the three sa delegation rows counted above.
                    Assert.Equal(3, Veltevex.dtMenuAuth.Select("AuthNo='mt-g'").Length);

                    Ui.Messages.Clear();
                    Ui.Select(grid, "UserGroupNo", "mt-g");
                    Ui.WhenShown<frm_UserAGroup>(f => { FillGroup(f, "mt-g", "MT renamed"); f.Close(); });
                    Ui.Menu(grid, "tsmiGroupEdit");
                    Assert.Equal(new[] { "编辑成功" }, Ui.Messages);
                    // The edit changes only the display name, and the group must stay valid.
                    Assert.Equal(1, Station.Count("select count(*) from t_SYS_UserGroup where UserGroupNo='mt-g' and UserGroupNameText='MT renamed' and IsValid=1"));
                }
            }
            finally
            {
                Station.Exec("delete from t_SYS_UserGroupAuthority where UserGroupNo='default' and AuthNo='M013'");
            }
        });
    }

    [Fact]
    public void A_deleted_group_takes_its_rights_members_and_rights_rows_with_it()
    {
        Station.KeepingXml(() =>
        {
            // The creator group is sa, so the delegation rows of sa exist for the delete to
            // remove.
            Veltevex.UserGroupNo = "sa";
            new B_User().AddGroup(new UserGroupModel { GroupNo = "mt-del", GroupName = "mt-del", GroupNameText = "MT del", Notes = "", IsValid = 1 });
            Station.User("mt-member", "pw", "mt-del");
            using (var screen = new frm_UserGroup())
            {
                screen.Show();
                var grid = Ui.Find<DataGridView>(screen, "dgvGroup");
                Ui.Select(grid, "UserGroupNo", "mt-del");
                Ui.Menu(grid, "tsmiGroupDelete");
                Assert.DoesNotContain("mt-del", Names(grid, "UserGroupNo"));
            }
            Assert.Equal(new[] { "确定删除角色[mt-del]?", "删除成功" }, Ui.Messages);
            Assert.Equal(0, Station.Count("select count(*) from t_SYS_UserGroup where UserGroupNo='mt-del'"));
            // The deleted group must vanish both as an owner of rights and as a right held by
            // other groups (AuthNo).
            Assert.Equal(0, Station.Count("select count(*) from t_SYS_UserGroupAuthority where UserGroupNo='mt-del' or AuthNo='mt-del'"));
            Assert.Equal(0, Station.Count("select count(*) from t_SYS_UserGroupMapping where UserGroupNo='mt-del'"));
            Veltevex.IsAppStarted = false;
            new D_Common();
            Assert.Empty(Veltevex.dtAuthority.Select("AuthNo='mt-del'"));
            Assert.Empty(Veltevex.dtMenuAuth.Select("AuthNo='mt-del'"));
        });
    }

    static TreeNode Node(TreeView tree, string tag)
    {
        // Declared null first so the lambda can call itself. It flattens the tree depth first,
        // each node before its children.
        System.Func<TreeNodeCollection, System.Collections.Generic.IEnumerable<TreeNode>> all = null;
        all = nodes => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(all(n.Nodes)));
        // First throws InvalidOperationException when no node has the tag.
        return all(tree.Nodes).First(n => (string)n.Tag == tag);
    }

    [Fact]
    public void Ticking_a_menu_or_an_operation_grants_it_and_unticking_takes_it_away()
    {
        Station.Exec("insert into t_SYS_UserGroup (UserGroupNo, UserGroupNameText, IsValid, IsDefault) values ('mt-auth', 'MT auth', 1, 0)");
        // A menu right is a row with a null AuthNo. An operation right names the operation in
        // AuthNo under its menu, with ParentAuthNo '0'.
        const string menuRight = "select count(*) from t_SYS_UserGroupAuthority where UserGroupNo='mt-auth' and MenuNo='M031' and AuthNo is null";
        const string operationRight = "select count(*) from t_SYS_UserGroupAuthority where UserGroupNo='mt-auth' and MenuNo='M035' and AuthNo='M013' and ParentAuthNo='0'";
        Veltevex.UserName = "sysowner";
        using (var screen = new frm_GroupAuthUserWinform())
        {
            screen.Show();
            var roles = Ui.Find<ComboBox>(screen, "cbRoles");
            var menus = Ui.Find<TreeView>(screen, "atMenu");
            var operations = Ui.Find<TreeView>(screen, "tvAuth");
            roles.SelectedValue = "mt-auth";

            // Ticking the node alone must write the row, with no save button.
            Node(menus, "M031").Checked = true;
            Assert.Equal(1, Station.Count(menuRight));
            Assert.True(Node(menus, "M031").Checked);
            Node(menus, "M031").Checked = false;
            Assert.Equal(0, Station.Count(menuRight));
            Assert.False(Node(menus, "M031").Checked);

            // The operations tree shows the operations of the selected menu, so M035 is selected
            // before M013 is looked up.
            menus.SelectedNode = Node(menus, "M035");
            Node(operations, "M013").Checked = true;
            Assert.Equal(1, Station.Count(operationRight));
            // Switching to sa and back, then reselecting M035, makes the tick below come from the
            // stored row and not from the earlier click.
            roles.SelectedValue = "sa";
            roles.SelectedValue = "mt-auth";
            menus.SelectedNode = Node(menus, "M035");
            Assert.True(Node(operations, "M013").Checked);
            Node(operations, "M013").Checked = false;
            Assert.Equal(0, Station.Count(operationRight));
        }
    }

    [Fact]
    public void Ticking_a_user_puts_it_in_the_group_and_unticking_takes_it_out()
    {
        Station.Exec("insert into t_SYS_UserGroup (UserGroupNo, UserGroupNameText, IsValid, IsDefault) values ('mt-map', 'MT map', 1, 0)");
        Station.User("mt-mapped", "pw");
        const string member = "select count(*) from t_SYS_UserGroupMapping where UserName='mt-mapped' and UserGroupNo='mt-map'";
        using (var screen = new frm_UserGroupMapping())
        {
            screen.Show();
            var group = Ui.Find<ComboBox>(screen, "cbGroup");
            var users = Ui.Find<CheckedListBox>(screen, "clbUser");
            group.SelectedValue = "mt-map";
            // A freshly inserted user starts outside the group.
            Assert.False(users.GetItemChecked(users.Items.IndexOf("mt-mapped")));
            users.SetItemChecked(users.Items.IndexOf("mt-mapped"), true);
            Assert.Equal(1, Station.Count(member));

            // Moving away and back shows that the tick is read back from the mapping table.
            group.SelectedIndex = 0;
            group.SelectedValue = "mt-map";
            Assert.True(users.GetItemChecked(users.Items.IndexOf("mt-mapped")));
            users.SetItemChecked(users.Items.IndexOf("mt-mapped"), false);
            Assert.Equal(0, Station.Count(member));
        }
    }

    [Fact]
    public void The_user_changes_its_password_when_the_old_one_is_right_and_the_new_one_typed_twice()
    {
        Station.User("mt-pwd", "old");
        Veltevex.UserName = "mt-pwd";
        using (var screen = new frm_UserChangePassword())
        {
            screen.Show();
            // Three tries: wrong old password, mismatched confirmation, then a correct one. Each
            // produces one message, and only the last closes the dialog with OK.
            foreach (var typed in new[] { new[] { "wrong", "new", "new" }, new[] { "old", "new", "other" }, new[] { "old", "new", "new" } })
            {
                Ui.Find<TextBox>(screen, "txtOldPassword").Text = typed[0];
                Ui.Find<TextBox>(screen, "txtNewPassword").Text = typed[1];
                Ui.Find<TextBox>(screen, "txtConfirmPassword").Text = typed[2];
                Ui.Find<Button>(screen, "btnOK").PerformClick();
            }
            Assert.Equal(DialogResult.OK, screen.DialogResult);
        }
        Assert.Equal(new[] { "密码错误", "两次输入的新密码不一致", "编辑成功" }, Ui.Messages);
        Assert.True(LogIn("mt-pwd", "new"));
    }

    [Fact]
    public void Init_after_a_confirmation_empties_users_groups_rights_and_fingers_and_sets_up_sa_and_the_default_group()
    {
        Station.User("mt-init", "pw", "default");
        int fpid = 0;
        // A finger under an arbitrary number, so the init can be shown to empty t_SYS_UserFinger.
        new B_User().AddUserFinger(new UserFingerModel { UserNo = "mt-init-no", FingerTemplate = "tpl-mt-init", Notes = "" }, ref fpid);
        const string users = "select count(*) from t_SYS_User where UserName='mt-init'";
        using (var screen = new frm_Init())
        {
            screen.Show();
            // No first, and the user must still be there. The second click with Yes then runs the
            // init.
            Ui.Answer = DialogResult.No;
            Ui.Find<Button>(screen, "btnInit").PerformClick();
            Assert.Equal(1, Station.Count(users));
            Ui.Answer = DialogResult.Yes;
            Ui.Find<Button>(screen, "btnInit").PerformClick();
        }
        Assert.Equal(new[] { "确定初始化用户、角色和权限?", "确定初始化用户、角色和权限?", "初始化成功" }, Ui.Messages);
        Assert.Equal(0, Station.Count(users));
        Assert.Equal(0, Station.Count("select count(*) from t_SYS_UserFinger"));
        // After init, sa holds a menu right for every menu in Veltevex.dtMenu.
        Assert.Equal(Veltevex.dtMenu.Rows.Count, Station.Count("select count(distinct MenuNo) from t_SYS_UserGroupAuthority where UserGroupNo='sa' and AuthNo is null"));
        // The default group's default rights cover exactly menus M001 to M008.
        Assert.Equal(new[] { "M001", "M002", "M003", "M004", "M005", "M006", "M007", "M008" },
            new D_Management().GetGroupAuthDefault().Rows.Cast<System.Data.DataRow>().Select(r => r["MenuNo"].ToString()).Distinct().OrderBy(m => m));
        // After init, sysowner logs in with "1234".
        Assert.True(LogIn("sysowner", "1234"));
    }

    /// <summary>Each press draws the sensor image; a collection between presses finalizes what the drawing left.</summary>
    internal static void Press(AxZKFPEngX reader, params string[] templates)
    {
        foreach (var template in templates)
        {
            reader.PresentFinger(template);
            // WaitForPendingFinalizers blocks until the finalizer queue is drained, so each next
            // press starts after those finalizers have run.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }
    }

    [Fact]
    public void A_registration_in_a_program_survives_collections_between_presses()
    {
        // In the test's folder, on its database.
        string exe = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "MenuAuthority.Tests.exe");
        // Runs this test assembly as a program under mono with "mt-gc-no" as its argument.
        // UseShellExecute is off so the process starts directly and its exit code can be read.
        using (var program = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "\"" + exe + "\" mt-gc-no") { UseShellExecute = false }))
        {
            program.WaitForExit();
            // A non-zero exit code means the registration in the other process failed.
            Assert.Equal(0, program.ExitCode);
        }
        Assert.Equal(1, Station.Count("select count(*) from t_SYS_UserFinger where UserNo='mt-gc-no'"));
    }

    [Fact]
    public void A_finger_is_registered_once_and_deleted()
    {
        Station.User("mt-fp", "pw");
        int fpid;
        using (var screen = new frm_UserFingerManage())
        {
            screen.Show();
            // The combo box is keyed by user number, not by name.
            Ui.Find<ComboBox>(screen, "cbUser").SelectedValue = "mt-fp-no";
            // Twice, the second time with the stored finger in the reader's cache from the start.
            foreach (var presses in new[] { new[] { "tpl-mt-a", "tpl-mt-a", "tpl-mt-b", "tpl-mt-fp", "tpl-mt-fp", "tpl-mt-fp" }, new[] { "tpl-mt-fp", "tpl-mt-fp", "tpl-mt-fp" } })
            {
                Ui.WhenShown<frm_FingerRegister>(f =>
                {
                    var reader = Ui.Find<AxZKFPEngX>(f, "axZKFPEngX1");
                    var register = Ui.Find<Button>(f, "btnRegister");
                    // Presses begin only once the register button is enabled.
                    Ui.Until(() => register.Enabled);
                    // Each group of three presses follows one click, so the press lists must have
                    // a length that is a multiple of three. In the first run, a, a, b disagree and
                    // fail, then three presses of fp succeed.
                    for (int i = 0; i < presses.Length; i += 3)
                    {
                        register.PerformClick();
                        Press(reader, presses[i], presses[i + 1], presses[i + 2]);
                    }
                    f.Close();
                });
                Ui.Find<Button>(screen, "btnAdd").PerformClick();
            }
            var grid = Ui.Find<DataGridView>(screen, "dgvFinger");
            // Station.Count returns the single FingerFPID value here, not a count.
            fpid = Station.Count("select FingerFPID from t_SYS_UserFinger where UserNo='mt-fp-no'");
            // Two runs still leave one row: the second run is refused with the already-registered
            // message.
            Assert.Equal(new[] { fpid.ToString() }, Names(grid, "FingerFPID"));
            Assert.Equal(new[] { "登记失败,3次登记的指纹不一致", "登记成功", "当前指纹已登记,用户编号[mt-fp-no],指纹编号[" + fpid + "]" }, Ui.Messages);

            Ui.Messages.Clear();
            Ui.Select(grid, "FingerFPID", fpid.ToString());
            Ui.Find<Button>(screen, "btnDelete").PerformClick();
            Assert.Empty(Names(grid, "FingerFPID"));
        }
        Assert.Equal(new[] { "确定删除指纹[" + fpid + "]?", "删除成功" }, Ui.Messages);
        Assert.Equal(0, Station.Count("select count(*) from t_SYS_UserFinger where UserNo='mt-fp-no'"));
    }
}
