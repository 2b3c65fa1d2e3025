using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FormSystem.dbHelper;
using MenuAuthority.DAL;

/// <summary>
/// Plays the user on modal screens and message boxes: a timer on the test's thread (it ticks inside
/// their modal loops) hands each new screen of a waited-for type to its action, and notes and
/// answers each message box.
/// </summary>
static class Ui
{
    public static readonly List<string> Messages = new List<string>();
    /// <summary>How message boxes are answered: the button of that name, else the first.</summary>
    public static DialogResult Answer = DialogResult.Yes;
    static readonly List<KeyValuePair<Type, Action<Form>>> waiting = new List<KeyValuePair<Type, Action<Form>>>();
    static readonly HashSet<Form> handled = new HashSet<Form>();
    static Timer timer;

    /// <summary>The next screen of type T that shows gets this action.</summary>
    public static void WhenShown<T>(Action<T> act) where T : Form
    {
        Start();
        waiting.Add(new KeyValuePair<Type, Action<Form>>(typeof(T), f => act((T)f)));
    }

    public static void Start()
    {
        if (timer != null) return;
        timer = new Timer { Interval = 30 };
        timer.Tick += (s, e) =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Visible || handled.Contains(f)) continue;
                var box = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (box != null)
                {
                    handled.Add(f);
                    Messages.Add((string)box.GetValue(f));
                    var buttons = (Button[])f.GetType().GetField("buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                    var button = buttons.FirstOrDefault(b => b != null && b.Text == Answer.ToString()) ?? buttons[0];
                    f.BeginInvoke(new Action(button.PerformClick));
                    continue;
                }
                int i = waiting.FindIndex(w => w.Key == f.GetType());
                if (i < 0) continue;
                handled.Add(f);
                var act = waiting[i].Value;
                waiting.RemoveAt(i);
                // Posted, so that the timer ticks again (for the message boxes the action raises).
                f.BeginInvoke(new Action(() => act(f)));
            }
        };
        timer.Start();
    }

    /// <summary>Runs the message loop until the condition holds (at most 10 s).</summary>
    public static void Until(Func<bool> condition)
    {
        var end = DateTime.Now.AddSeconds(10);
        while (!condition() && DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
    }

    public static T Find<T>(Control form, string name) where T : Control
    {
        return (T)form.Controls.Find(name, true)[0];
    }

    /// <summary>Selects the grid's row whose cell in this column holds the value, as a click on it does.</summary>
    public static void Select(DataGridView grid, string column, string value)
    {
        grid.ClearSelection();
        var row = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells[column].Value.ToString() == value);
        grid.CurrentCell = row.Cells[column];
        row.Selected = true;
    }

    /// <summary>Clicks the item of the grid's context menu.</summary>
    public static void Menu(DataGridView grid, string item)
    {
        grid.ContextMenuStrip.Items[item].PerformClick();
    }
}

/// <summary>The station the tests share: a new database each run, the menu tables loaded, nobody logged in.</summary>
static class Station
{
    public static readonly DB Db = new DB();

    static Station()
    {
        System.IO.File.Delete("menuauthority-tests.sqlite");
        // xunit's domain on Mono has no trailing separator on its base directory, which the
        // program's own domain has; the plug-in loader builds its paths on it.
        var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy",
            BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
        if (!setup.ApplicationBase.EndsWith("/")) setup.ApplicationBase += "/";
    }

    /// <summary>Nobody logged in, the menu tables loaded, no message noted.</summary>
    public static void Start()
    {
        MenuAuthority.Common.Veltevex.UserName = MenuAuthority.Common.Veltevex.UserNo = MenuAuthority.Common.Veltevex.UserGroupNo = "";
        new D_Common();
        // As on a program's UI thread: work finished in the background comes back to this thread.
        System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        Ui.Messages.Clear();
        Ui.Answer = DialogResult.Yes;
    }

    /// <summary>Runs the action and puts the menu rights files back as they were.</summary>
    public static void KeepingXml(Action action)
    {
        var files = new[] { MenuAuthority.Common.Veltevex.xmlFilePathAuthority, MenuAuthority.Common.Veltevex.xmlFilePathMenuAuth };
        var kept = files.Select(System.IO.File.ReadAllBytes).ToArray();
        try { action(); }
        finally
        {
            for (int i = 0; i < files.Length; i++) System.IO.File.WriteAllBytes(files[i], kept[i]);
            MenuAuthority.Common.Veltevex.IsAppStarted = false;
            new D_Common();
        }
    }

    public static void Exec(string sql, params object[] values) { Db.ExecuteNonQuery(sql, values); }
    public static int Count(string sql, params object[] values) { return Convert.ToInt32(Db.ExecuteScalar(sql, values)); }

    /// <summary>A valid user with this password, in these groups.</summary>
    public static void User(string name, string password, params string[] groups)
    {
        Exec("insert into t_SYS_User (UserNo, UserName, UserNickName, Password, IsValid) values (@p0, @p1, @p1, @p2, 1)",
            name + "-no", name, MenuAuthority.Common.Veltevex.md5(password));
        foreach (var g in groups) Exec("insert into t_SYS_UserGroupMapping (UserName, UserGroupNo) values (@p0, @p1)", name, g);
    }
}
