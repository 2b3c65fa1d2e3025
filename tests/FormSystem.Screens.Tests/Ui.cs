using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FormSystem.dbHelper;
using Xunit;

/// <summary>The screens share one stand-in database (a new file each run) and run one at a time.</summary>
[CollectionDefinition("screens", DisableParallelization = true)]
public class ScreensCollection { }

/// <summary>What a user does on a screen: find a control, click, answer the boxes it opens.</summary>
static class Ui
{
    static readonly DB db = new DB();

    static Ui()
    {
        System.IO.File.Delete("formsystem-screens.sqlite");
        // xunit's test domain on Mono has no trailing separator on its base directory, which the
        // program's own domain has; the base form builds its file paths on it.
        var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
        if (!setup.ApplicationBase.EndsWith("/")) setup.ApplicationBase += "/";
        // The stand-in compares dates as text: dates the SQL writes in the culture's format are ISO here.
        var iso = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
        iso.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
        iso.DateTimeFormat.LongTimePattern = "HH:mm:ss";
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = iso;
        System.Threading.Thread.CurrentThread.CurrentCulture = iso;
    }

    public static void Exec(string sql, params object[] values) { db.ExecuteNonQuery(sql, values); }

    public static T Find<T>(Control root, string name) where T : Control
    {
        return (T)root.Controls.Find(name, true).Single();
    }

    /// <summary>
    /// Runs action, then lets the screen work; each message box that opens meanwhile is
    /// read and closed with OK, and a dialog of type T is handed to inspect, then closed.
    /// Answers the boxes' texts in order.
    /// </summary>
    public static List<string> Run<T>(Action action, Action<T> inspect) where T : Form
    {
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
        var texts = new List<string>();
        var timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                box.Close();
            }
            var dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal);
            if (dialog != null && inspect != null)
            {
                var i = inspect;
                inspect = null;
                try { i(dialog); } finally { dialog.Close(); }
            }
        };
        timer.Start();
        try
        {
            action();
            // Until half a second passes with no box, ten seconds at most.
            DateTime start = DateTime.Now, quiet = start;
            for (int seen = 0; DateTime.Now - quiet < TimeSpan.FromMilliseconds(500) && DateTime.Now - start < TimeSpan.FromSeconds(10); )
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
                if (texts.Count != seen) { seen = texts.Count; quiet = DateTime.Now; }
            }
        }
        finally { timer.Dispose(); }
        return texts;
    }

    public static List<string> Run(Action action) { return Run<Form>(action, null); }

    /// <summary>Opens a report form; the viewer must have rendered with no message box.</summary>
    public static void Open(Form form)
    {
        Assert.Empty(Run(form.Show));
    }

    public static string[] Columns(DataTable dt) { return dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray(); }
}
