/*
 * Calls D_Api.LoginComponent, which shows a login form. Ui.WhenShown queues a user's actions for
 * the form of the given type, and Ui.Messages collects the boxes that are shown. One test types
 * names and passwords, and the other presents finger templates to the reader control with
 * IsUseFinger turned on.
 */
using System.Windows.Forms;
using AxZKFPEngXControl;
using MenuAuthority.BLL;
using MenuAuthority.Common;
using MenuAuthority.DAL;
using MenuAuthority.FormsStyle2;
using MenuAuthority.Model;
using Xunit;

// The tests share the station's static state (Veltevex) and its database.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Logging in as D_Api opens its login screens (LoginComponent), the screens played as their user would.</summary>
public class LoginTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so Station.Start runs before every one.
    /// </summary>
    public LoginTests() { Station.Start(); }

    static void Type(Form f, string user, string password)
    {
        Ui.Find<ComboBox>(f, "cbUserName").Text = user;
        Ui.Find<TextBox>(f, "txtPassword").Text = password;
        Ui.Find<Button>(f, "btnOK").PerformClick();
    }

    [Fact]
    public void Name_and_password_log_in_and_the_wrong_ones_are_refused()
    {
        // The checks expect the seeded user's UserNo to be its name plus "-no".
        Station.User("mt-login", "pw-1", "default");
        var api = new D_Api();
        Ui.WhenShown<frm_LoginComboBox>(f =>
        {
            // An unknown name and then a wrong password are each refused with their own box before
            // the correct pair logs in.
            Type(f, "mt-nobody", "pw-1");
            Type(f, "mt-login", "pw-2");
            Type(f, "mt-login", "pw-1");
        });
        api.LoginComponent();

        Assert.Equal(new[] { "用户不存在或已停用", "密码错误" }, Ui.Messages);
        Assert.Equal("mt-login", api.loginUser["UserName"]);
        Assert.Equal("mt-login-no", api.loginUser["UserNo"]);
        Assert.Equal("default", Veltevex.UserGroupNo);
    }

    [Fact]
    public void A_registered_finger_logs_in_and_an_unknown_one_is_refused()
    {
        Station.User("mt-finger", "pw-1", "default");
        int fpid = 0;
        // The template registered for mt-finger-no is the one the second presentation matches.
        new B_User().AddUserFinger(new UserFingerModel { UserNo = "mt-finger-no", FingerTemplate = "tpl-mt-finger", Notes = "" }, ref fpid);
        var api = new D_Api();
        Ui.WhenShown<frm_LoginFinger>(f =>
        {
            var reader = Ui.Find<AxZKFPEngX>(f, "axZKFPEngX1");
            reader.PresentFinger("tpl-mt-unknown");
            reader.PresentFinger("tpl-mt-finger");
        });
        // Turned on only around the call and off again in finally, so the other test gets the
        // name-and-password form.
        Veltevex.IsUseFinger = true;
        try { api.LoginComponent(); }
        finally { Veltevex.IsUseFinger = false; }

        Assert.Equal(new[] { "指纹未登记" }, Ui.Messages);
        Assert.Equal("mt-finger", api.loginUser["UserName"]);
        Assert.Equal("mt-finger-no", Veltevex.UserNo);
    }
}
