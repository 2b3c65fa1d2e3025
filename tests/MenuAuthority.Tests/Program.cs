using System.Windows.Forms;
using AxZKFPEngXControl;
using MenuAuthority.FormsStyle2;

/// <summary>
/// The finger registration as a program of its own (`mono MenuAuthority.Tests.exe USERNO`): the test
/// host's settings (legacyUnhandledExceptionPolicy) keep an exception in a finalizer from ending the
/// process, a program's do not. Registers one finger of USERNO, with a collection between presses;
/// the exit code is 0 when the screen said it was saved.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        Ui.Start();
        using (var form = new frm_FingerRegister(args[0], args[0]))
        {
            form.Show();
            var register = Ui.Find<Button>(form, "btnRegister");
            Ui.Until(() => register.Enabled);
            register.PerformClick();
            ScreenTests.Press(Ui.Find<AxZKFPEngX>(form, "axZKFPEngX1"), "tpl-" + args[0], "tpl-" + args[0], "tpl-" + args[0]);
        }
        return Ui.Messages.Contains("登记成功") ? 0 : 1;
    }
}
