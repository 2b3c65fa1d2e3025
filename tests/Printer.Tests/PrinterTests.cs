using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ComponentParts;
using ControllerModel;
using FormSystem.dbHelper;
using Newtonsoft.Json;
using Printer;
using RedisService.Redis;
using Xunit;

// The label printer (011) composed through MEF as the host composes it: a container exporting
// SystemConfig and Languages, the part found by its IActionCompose export named "Printer", Action()
// called. It prints the jobs put on Redis db 14 PrintBarCode as the controller engine (004) puts
// them, on the TSC stand-in (each call one line of the file "TSC", the layouts' port), with work
// orders from the SQL Server stand-in. The part polls that one hash, so one part runs for the class
// and its tests run one after another; order numbers are unique to each run.
public class PrinterTests
{
    static readonly string Run = DateTime.Now.ToString("HHmmssfff");
    static readonly RedisDatabaseEx db14 = new RedisServer("127.0.0.1").GetDataBase(14);
    static readonly Lazy<IActionCompose> Running = new Lazy<IActionCompose>(() =>
    {
        var part = Compose(Settings(twoD: false));
        db14.RedisDatabase.HashDelete("PrintBarCode", "isPrint");
        part.Action();
        return part;
    });

    static PrinterTests() { File.Delete("printer-tests.sqlite"); }   // a new database each run

    /// <summary>The settings the host hands in (its appSettings).</summary>
    static Dictionary<string, string> Settings(bool twoD)
    {
        return new Dictionary<string, string>
        {
            ["RedisConns"] = "", ["RedisIP"] = "127.0.0.1", ["CreateBarcode"] = twoD ? "Y" : "N", ["FactoryCode"] = "f2d",
            ["connstring"] = "Data Source=printer-tests.sqlite", ["DBIP"] = "127.0.0.1", ["MachineID"] = "M7",
            ["CompletedBarcodeExDateAddDays"] = "30", ["Language"] = "en",
        };
    }

    static IActionCompose Compose(Dictionary<string, string> systemConfig)
    {
        var container = new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "Printer.dll"));
        container.ComposeExportedValue("SystemConfig", systemConfig);
        container.ComposeExportedValue("Languages", new Dictionary<string, Hashtable> { ["en"] = new Hashtable { ["Batch: "] = "Lot: " } });
        return container.GetExports<IActionCompose, IDictionary<string, object>>().Single(e => (string)e.Metadata["name"] == "Printer").Value;
    }

    static WeighingRecordModel Weighing(int channel, decimal kg, int isError = 0, decimal setKg = 0.01m)
    {
        return new WeighingRecordModel { ChannelNo_Sort = channel, ChannelNo = "NO." + channel.ToString("00"), SetValue = setKg, WeighingValue = kg, IsError = isError };
    }

    /// <summary>A finished batch as the engine reports it (10 batches planned).</summary>
    static WorkOrderCompletionBarcodeModel Batch(string order, int batch, params WeighingRecordModel[] weighings)
    {
        return new WorkOrderCompletionBarcodeModel
        {
            WorkOrderNo = order, Batch = 10, CurrentBatch = batch, FinishBatch = batch, Barcode = order + batch.ToString("0000"),
            FormulaNo = "F-" + order, ListWeighingRecordModels = weighings.ToList(),
        };
    }

    /// <summary>Puts the jobs on the queue as the engine does: the content, then the next num.</summary>
    static void Queue(params WorkOrderCompletionBarcodeModel[] jobs)
    {
        Assert.NotNull(Running.Value);
        db14.UpdateHashValue("PrintBarCode", "content", JsonConvert.SerializeObject(jobs.ToList()));
        NextNum();
    }

    /// <summary>num as the engine counts it: 1 to 255, then 1 again.</summary>
    static void NextNum()
    {
        string num = db14.GetHashValue("PrintBarCode", "num");
        num = string.IsNullOrEmpty(num) || Convert.ToInt32(num) + 1 > 255 ? "1" : (Convert.ToInt32(num) + 1).ToString();
        db14.UpdateHashValue("PrintBarCode", "num", num);
    }

    static long Mark() { return File.Exists("TSC") ? new FileInfo("TSC").Length : 0; }

    /// <summary>
    /// This run's labels printed since the mark (each its calls, openport to closeport), once there
    /// are at least count of them or 10 s have passed.
    /// </summary>
    static List<List<string>> Labels(long mark, int count)
    {
        var labels = new List<List<string>>();
        for (var until = DateTime.Now.AddSeconds(10); ; Thread.Sleep(100))
        {
            labels.Clear();
            if (File.Exists("TSC"))
                using (var file = new FileStream("TSC", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    file.Seek(mark, SeekOrigin.Begin);
                    foreach (string line in new StreamReader(file, Encoding.UTF8).ReadToEnd().Split('\n'))
                    {
                        if (line.StartsWith("openport ")) labels.Add(new List<string>());
                        if (labels.Count > 0 && line != "") labels.Last().Add(line);
                    }
                }
            labels.RemoveAll(l => l.Last() != "closeport" || !l.Any(call => call.Contains(Run)));   // not another run's
            if (labels.Count >= count || DateTime.Now > until) return labels;
        }
    }

    /// <summary>The texts of a label, in the layout's order.</summary>
    static string[] Texts(List<string> label)
    {
        return label.Where(l => l.StartsWith("windowsfont ")).Select(l => l.Split(new[] { ',' }, 8)[7]).ToArray();
    }

    [Fact]
    public void A_completed_batch_gives_one_completion_label()
    {
        string order = "PT1-" + Run;
        long mark = Mark();
        Queue(Batch(order, 3, Weighing(1, 0.010m), Weighing(2, 0.011m)));
        // The engine queues batches only while the reader says it reads them.
        Assert.Equal("Y", db14.GetHashValue("PrintBarCode", "isPrint"));

        var label = Assert.Single(Labels(mark, 1));
        Assert.Equal(new[] { "openport TSC", "setup 76,38,4,8,0,3,0", "clearbuffer" }, label.Take(3));
        string[] texts = Texts(label);
        Assert.Equal(new[] { "Order: " + order, "Lot: 3", "Recipe: F-" + order, "Weight: 21 g", "Machine: M7" }, texts.Take(5));
        Assert.True((DateTime.Now - DateTime.Parse(texts[5].Substring("Weighed: ".Length))).TotalMinutes < 1);
        Assert.Equal("Expires: " + DateTime.Now.AddDays(7).ToString("yyyy-MM-dd"), texts[6]);
        Assert.Equal("", texts[7]);   // the barcode's text line is the 2D layout's
        Assert.Equal(new[] { "barcode 320,20,128,60,1,0,2,2," + order + "0003", "printlabel 1,1", "closeport" }, label.Skip(3 + texts.Length));
    }

    [Fact]
    public void Error_weighings_add_the_error_label_and_each_job_of_an_entry_prints()
    {
        string first = "PT2A-" + Run, second = "PT2B-" + Run;
        long mark = Mark();
        Queue(Batch(first, 1, Weighing(1, 0.010m), Weighing(2, 0.013m, 1), Weighing(3, 0, 2), Weighing(4, 0, 2), Weighing(5, 0, 2, setKg: 0),
                  Weighing(6, 0, 2), Weighing(8, 0, 2), Weighing(9, 0, 2)),
              Batch(second, 2, Weighing(7, 0.010m), Weighing(6, 0, 2), Weighing(5, 0, 2)));

        var labels = Labels(mark, 4);
        Assert.Equal(4, labels.Count);
        Assert.Equal(new[] { "Order: " + first, "Order: " + first, "Order: " + second, "Order: " + second }, labels.Select(l => Texts(l)[0]));
        Assert.Equal("Weight: 23 g", Texts(labels[0])[3]);
        // Out of tolerance (1) goes first in the summary; the grid, 4 to a row, holds the channels
        // that were not dosed (2) and had a set weight.
        Assert.Equal(new[] { "Lot: 1", "(2)13 g", "[3]0 g", "[4]0 g", "[6]0 g", "[8]0 g", "[9]0 g", "" }, Texts(labels[1]).Skip(1).Take(8));
        Assert.All(Texts(labels[1]).Skip(8), t => Assert.Equal("", t));
        Assert.Equal(new[] { "Lot: 2", "[5]0 g", "[5]0 g", "[6]0 g", "" }, Texts(labels[3]).Skip(1).Take(5));
        Assert.Equal(new[] { "printlabel 1,1", "closeport" }, labels[3].Skip(3 + Texts(labels[3]).Length));
    }

    [Fact]
    public void A_new_num_prints_the_content_again_and_an_unchanged_one_does_not()
    {
        string order = "PT3-" + Run;
        long mark = Mark();
        Queue(Batch(order, 4, Weighing(1, 0.010m)));
        Assert.Single(Labels(mark, 1));

        Thread.Sleep(1500);   // three polls of the same num
        Assert.Single(Labels(mark, 1));

        NextNum();
        Assert.Equal(new[] { "Order: " + order, "Order: " + order }, Labels(mark, 2).Select(l => Texts(l)[0]));

        // Content that is no list of jobs is passed over, and polling goes on.
        db14.UpdateHashValue("PrintBarCode", "content", "no jobs");
        NextNum();
        Thread.Sleep(1000);
        Queue(Batch(order + "B", 5, Weighing(1, 0.010m)));
        Assert.Equal("Order: " + order + "B", Texts(Labels(mark, 3).Last())[0]);
    }

    [Fact]
    public void With_the_2D_code_settings_the_QR_code_joins_the_order_data()
    {
        string order = "PT4-" + Run;
        var db = new DB();
        db.ExecuteNonQuery("insert into t_MFG_Formula([GUID],FormulaCode,FormulaName,FormulaVersion) values(@p0,@p1,'Recipe four','1')", "G-" + order, "F-" + order);
        db.ExecuteNonQuery("insert into t_MFG_WorkOrder(WorkOrderNo,CusWorkOrderNo,ProductNo,FormulaGUID,TargetBatchNum) values(@p0,'CUS-9','P-9',@p1,10)", order, "G-" + order);
        // Its job method, as the poll calls it: one part at a time polls the queue.
        var part = (Printer.Printer)Compose(Settings(twoD: true));
        var job = JsonConvert.DeserializeObject<PrinterModel>(JsonConvert.SerializeObject(Batch(order, 3, Weighing(1, 0.010m), Weighing(2, 0.011m))));

        long mark = Mark();
        part.PrinterBarCode(job);
        var label = Assert.Single(Labels(mark, 1));
        Assert.Equal("Barcode: " + order + "0003", Texts(label)[7]);
        string qr = Assert.Single(label, l => l.StartsWith("sendcommand "));
        Assert.DoesNotContain(label, l => l.StartsWith("barcode "));
        Assert.StartsWith("sendcommand QRCODE 400,20,L,6,A,0,M2,S3,\"", qr);
        string[] fields = qr.Split('"')[1].Split(',');
        Assert.Equal(new[] { order + "0003", "P-9", "CUS-9", order, "3", "F-" + order, "Recipe four", "2", "21", "g" }, fields.Take(10));
        Assert.True((DateTime.Now - DateTime.ParseExact(fields[10], "yyyyMMddHHmmss", null)).TotalMinutes < 1);
        Assert.Equal(new[] { DateTime.Now.AddDays(30).ToString("yyyyMMdd"), "M7" }, fields.Skip(11));

        // An order the database does not hold gets no label.
        job.WorkOrderNo = "PT4-none-" + Run;
        mark = Mark();
        part.PrinterBarCode(job);
        Assert.Empty(Labels(mark, 0));
    }
}
