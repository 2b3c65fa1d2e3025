/*
 * Loads the weighing history form M013 the way the menu does, by composing with MEF the
 * IFormManageCompose exports found in the *.exe files of the test's base folder, and then drives
 * its filters. The first test seeds word-bank and shift rows and a Redis glossary, opens the form,
 * and checks the filter values and date arithmetic while the record query fails with a SQL error.
 * The second test copies the whole output folder and points its config at a SQLite file through a
 * registered provider. It then starts FormSystem.exe under mono and waits for the form's window on
 * the X display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ComponentParts;
using FormSystem.Forms;
using Xunit;

// The weighing history (M013), opened as the menu opens it: from the *.exe of its folder through MEF.
[Collection("screens")]
public class WeighingHistoryTests
{
    /// <summary>The menu's plug-in loader: the IFormManageCompose exports of the *.exe in a folder.</summary>
    class Menu
    {
        /// <summary>
        /// ExportFactory creates a new form on each CreateExport, and its metadata dictionary
        /// carries the "name" the menu matches on.
        /// </summary>
        [ImportMany(typeof(IFormManageCompose))]
        public IEnumerable<ExportFactory<IFormManageCompose, IDictionary<string, object>>> Parts { get; set; }
    }

    static IFormManageCompose FromPlugInFolder(string menuName, Dictionary<string, string> systemConfig)
    {
        // The catalog scans the *.exe files that sit directly in the base folder.
        var container = new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "*.exe"));
        // These contract names and values are what the composed form's imports receive.
        container.ComposeExportedValue("SystemConfig", systemConfig);
        container.ComposeExportedValue("LoginUser", new Dictionary<string, string> { { "UserNo", "u1" }, { "UserName", "User" } });
        container.ComposeExportedValue("Languages", new Dictionary<string, Hashtable>());
        // The expiry-date callback simply returns null here.
        container.ComposeExportedValue("GetExpiryDateDog", (ComponentParts.IComposeEvent.ActionReturnEventArgs)(() => null));
        var menu = new Menu();
        container.ComposeParts(menu);
        // Single throws unless exactly one export carries the given name.
        return menu.Parts.Single(p => p.Metadata["name"] as string == menuName).CreateExport().Value;
    }

    [Fact]
    public void M013_fills_its_filters_from_the_database_and_its_query_fails_on_the_stand_in()
    {
        // Two date-range words fill the range box in SortID order, code 1 and then code 7.
        Ui.Exec("insert into t_SYS_WordBank(WordGroup,WordCode,WordName,SortID,LanguageWordCode) values('DateRange','1','today',1,'')");
        Ui.Exec("insert into t_SYS_WordBank(WordGroup,WordCode,WordName,SortID,LanguageWordCode) values('DateRange','7','a week',2,'')");
        // One effective shift group, WH, whose Night entry runs from 20:00 to 08:00. The minute
        // columns hold 1200 (20 × 60) and 1920 (32 × 60), the latter being 08:00 of the next day.
        Ui.Exec("insert into t_BAS_Shifts([Guid],ShiftNo,IsEffect,MachineID) values('wh-g','WH',1,0)");
        Ui.Exec("insert into t_BAS_ShiftsEntry(ShiftGuid,ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes) values('wh-g','Night','20:00','08:00',1200,1920)");

        // The host's language, and a word of it for a label the form-word mapping names.
        var glossary = new RedisService.Redis.RedisServer("", "127.0.0.1", 6379).GetDataBase(15).RedisDatabase;
        // Cleared first, so that words from an earlier run cannot pass the label check.
        glossary.KeyDelete("xx-M013");
        glossary.HashSet("xx-M013", "W-M013-1", "Order");
        var systemConfig = new Dictionary<string, string> { { "Language", "xx-M013" } };
        var form = (frm_Rpt_WeighingRecord)FromPlugInFolder("M013", systemConfig);
        // The very dictionary instance passed to the container reaches the form.
        Assert.Same(systemConfig, form.systemConfig);
        // Shown runs the query: p_GetWeighingRecord, a stored procedure the stand-in cannot run.
        var boxes = Ui.Run(form.Show);
        // Exactly one box, carrying the SQL error the query raises; the grid stays empty.
        Assert.Contains("near \"EXEC\"", Assert.Single(boxes));
        Assert.Equal(0, Ui.Find<DataGridView>(form, "dgvWeighing").Rows.Count);
        // label1's caption comes from W-M013-1 in the host language's hash.
        Assert.Equal("Order", Ui.Find<Label>(form, "label1").Text);   // in the host's language
        glossary.KeyDelete("xx-M013");

        var range = Ui.Find<ComboBox>(form, "cbDateRange");
        var from = Ui.Find<DateTimePicker>(form, "dtpFrom");
        var to = Ui.Find<DateTimePicker>(form, "dtpTo");
        Assert.Equal(new[] { "1", "7" }, ((DataTable)range.DataSource).AsEnumerable().Select(r => r["WordCode"].ToString()));
        // The initial range runs from today at 00:00 to today at 23:59:59.
        Assert.Equal(DateTime.Today, from.Value);
        Assert.Equal(DateTime.Today.AddDays(1).AddSeconds(-1), to.Value);

        // A week back; each later choice runs the query again.
        Assert.Single(Ui.Run(() => range.SelectedIndex = 1));
        // Choosing code 7 moves From back 6 days, covering today and the six days before. The
        // query runs again and fails again, hence exactly one box.
        Assert.Equal(DateTime.Today.AddDays(-6), from.Value);

        // The night shift of that first day: 20:00 to 08:00 the next morning.
        var shift = Ui.Find<ComboBox>(form, "cmbShiftEntry");
        // Shifts are listed as group plus entry, here "WH-Night"; picking one sets both pickers,
        // starting from From's day.
        shift.SelectedIndex = ((DataTable)shift.DataSource).AsEnumerable().ToList().FindIndex(r => r["ShiftName"].ToString() == "WH-Night");
        Assert.Equal(DateTime.Today.AddDays(-6).AddHours(20), from.Value);
        // 08:00 falls on the following day: day −6 plus one is day −5.
        Assert.Equal(DateTime.Today.AddDays(-5).AddHours(8), to.Value);

        // Nothing to print: the query found no rows.
        Assert.Equal(new[] { "缺少可打印的数据" }, Ui.Run(Ui.Find<Button>(form, "btnPrint").PerformClick));
        form.Close();
    }

    [Fact]
    public void M013_opens_from_its_exe()
    {
        // A copy of the exe's folder whose FormSystem.exe.config names the stand-in instead of SQL Server.
        string dir = Path.Combine(Path.GetTempPath(), "m013-" + Guid.NewGuid().ToString("N"));
        // Copies every file, subfolders included, under its path relative to the base folder;
        // TrimEnd('/') plus one strips the base whether or not it ends in a separator.
        foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(dir, file.Substring(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/').Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        string config = Path.Combine(dir, "FormSystem.exe.config");
        var doc = XDocument.Load(config);
        var settings = doc.Root.Element("appSettings");
        // The connection string now names a SQLite file in the working directory; Single throws if
        // the config lacks the connstring key or repeats it.
        settings.Elements("add").Single(e => (string)e.Attribute("key") == "connstring").SetAttributeValue("value", "Data Source=m013.sqlite");
        // DbProvider names the invariant that is registered below in DbProviderFactories; its
        // factory type is loaded from the SqlServerStandIn assembly copied with the folder.
        settings.Add(new XElement("add", new XAttribute("key", "DbProvider"), new XAttribute("value", "SqlServerStandIn")));
        doc.Root.Add(XElement.Parse("<system.data><DbProviderFactories><add name=\"SQL Server stand-in\" invariant=\"SqlServerStandIn\" description=\"SQL Server stand-in\" type=\"SqlServerStandIn.SqlServerStandInFactory, SqlServerStandIn\" /></DbProviderFactories></system.data>"));
        doc.Save(config);

        // Runs under mono from the copied folder, so the relative database file and the edited
        // config are the ones used; MONO_IOMAP=all lets file lookups ignore differences in case
        // and separators.
        var start = new ProcessStartInfo("mono", "FormSystem.exe") { WorkingDirectory = dir, UseShellExecute = false };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        var exe = Process.Start(start);
        try
        {
            // Its window, once its filters have read the stand-in's database.
            bool open = false;
            // Up to 100 tries 200 ms apart, about 20 seconds, stopping early if the program exits.
            for (int i = 0; i < 100 && !open && !exe.HasExited; i++)
            {
                System.Threading.Thread.Sleep(200);
                var windows = Process.Start(new ProcessStartInfo("xwininfo", "-root -children") { UseShellExecute = false, RedirectStandardOutput = true });
                // The window counts as open once the X root lists a child with the form's title
                // and the database file exists.
                open = windows.StandardOutput.ReadToEnd().Contains("\"称量记录查询\"") && File.Exists(Path.Combine(dir, "m013.sqlite"));
                windows.WaitForExit();
            }
            Assert.True(open, "no window of the weighing history on the stand-in");
        }
        finally
        {
            // Kills the program only if it is still running, then waits for it to exit so its
            // files are released before the folder is deleted.
            if (!exe.HasExited) exe.Kill();
            exe.WaitForExit();
            Directory.Delete(dir, true);
        }
    }
}
