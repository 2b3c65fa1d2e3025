using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Common;
using ControllerDAL;
using ControllerLib.Business.Component;
using ControllerLib.Business.Convert;
using ControllerLib.Business.Model;
using ControllerModel;
using FormSystem.DAL;
using FormSystem.dbHelper;
using FormSystem.Model;
using RedisService.DeviceItem;
using RedisService.Redis;
using Xunit;

// The controller's data jobs on the SQL Server stand-in (App.config), on orders made as the
// work-order screen makes them (FormSystem's D_WorkOrder.AddWorkOrder). One database for the
// class; each test that reads the queue first finishes the orders of the others.
public class ControllerDalTests
{
    /// <summary>
    /// One DB instance serves every test in the class, so rows written by one test stay visible to
    /// the others.
    /// </summary>
    static readonly DB db = new DB();
    static void Exec(string sql, params object[] v) { db.ExecuteNonQuery(sql, v); }
    static object Scalar(string sql, params object[] v) { return db.ExecuteScalar(sql, v); }

    /// <summary>
    /// File.Delete does not throw when the file is absent, so the very first run needs no file.
    /// </summary>
    static ControllerDalTests() { System.IO.File.Delete("controller-tests.sqlite"); }   // a new database each run

    /// <summary>
    /// State 3 takes an order out of the queue, as the reset test shows; this update sets it
    /// directly and stamps no FinishTime.
    /// </summary>
    static void FinishOpenOrders() { Exec("update t_MFG_WorkOrder set State=3"); }

    /// <summary>A part in a bin (hopper channel).</summary>
    static void PartInBin(string part, string bin)
    {
        Exec("insert into t_BAS_Parts(PartNo,PartName,PartClass) values(@p0,@p1,'5')", part, part + " name");
        // Every bin is put on machine 1.
        Exec("insert into t_BAS_Buckets(MachineID,BucketNo,PartNo) values(1,@p0,@p1)", bin, part);
    }

    /// <summary>An order of the batches given, of a recipe of the lines given (part, bin, kg).</summary>
    static void Order(string no, int batches, params (string part, string bin, decimal kg)[] lines)
    {
        // Codes derive from the order number: "Q-A" gives GUID "G-Q-A" and formula code "F-Q-A".
        string guid = "G-" + no;
        // The recipe total is the sum of its lines, e.g. 0.5 + 0.25 = 0.75 for Q-A.
        Exec("insert into t_MFG_Formula([GUID],FormulaCode,FormulaName,FormulaVersion,MaterialTotalWeight) values(@p0,@p1,@p2,'1',@p3)", guid, "F-" + no, "Recipe " + no, lines.Sum(l => l.kg));
        foreach (var l in lines)
        {
            PartInBin(l.part, l.bin);
            Exec("insert into t_MFG_FormulaEntry(MFormulaGUID,MaterialNo,MaterialWeight) values(@p0,@p1,@p2)", guid, l.part, l.kg);
            // Every line gets tolerance 0.005 and drop 0.02, the values the first test reads back.
            Exec("insert into t_MFG_FormulaParameter(FormulaCode,FormulaVersion,MaterialNo,Tolerance,DropDiff) values(@p0,'1',@p1,0.005,0.02)", "F-" + no, l.part);
        }
        new D_WorkOrder().AddWorkOrder(new WorkOrderModel { WorkOrderNo = no, FormulaGUID = guid, TargetBatchNum = batches });
    }

    /// <summary>The open orders' lines grouped by order, as the engine takes them (the first is the order it runs).</summary>
    static List<IGrouping<string, FormulaDetailModel>> OpenOrders()
    {
        // GroupBy keeps the order in which keys first appear, so the groups follow the row order
        // GetWorkOrder returns.
        return new ConvertHelper<FormulaDetailModel>().ConvertToList(new WorkOrder().GetWorkOrder().Tables[0]).GroupBy(l => l.WorkOrderNo).ToList();
    }

    [Fact]
    public void The_open_order_comes_with_its_recipe_lines_and_the_schedule_lists_the_queue()
    {
        FinishOpenOrders();
        Order("Q-A", 3, ("P-QA1", "NO.01", 0.5m), ("P-QA2", "NO.02", 0.25m));
        Order("Q-B", 2, ("P-QB1", "NO.03", 0.4m));

        var orders = OpenOrders();
        // Orders queue in the order they were made.
        Assert.Equal(new[] { "Q-A", "Q-B" }, orders.Select(o => o.Key));
        var lines = orders[0].ToList();
        Assert.Equal(new[] { "NO.01", "NO.02" }, lines.Select(l => l.ChannelNo));
        // Each line carries the order's target batch count and starts at batch 1, and the first
        // waiting order has rank 1.
        Assert.All(lines, l => { Assert.Equal(3, l.Batch); Assert.Equal(1, l.CurrentBatch); Assert.Equal(1, l.DenseRank); Assert.False(l.IsJump); });
        Assert.Equal("F-Q-A", lines[0].FormulaNo);
        Assert.Equal("P-QA1 name", lines[0].MaterialName);
        Assert.Equal(0.5m, lines[0].SetValue);
        Assert.Equal(0.005m, lines[0].Tolerance);
        Assert.Equal(0.02m, lines[0].Drop);
        Assert.Equal(2, orders[1].First().DenseRank);

        DataTable schedule = new WorkOrder().GetWorkOrderList(2, 6);
        Assert.Equal(new[] { "Q-A", "Q-B" }, schedule.AsEnumerable().Select(r => r["WorkOrderNo"].ToString()));
        // A newly made order is listed with state 1, the state a reset returns an order to.
        Assert.Equal("1", schedule.Rows[0]["OrderState"].ToString());
        Assert.Equal("F-Q-A", schedule.Rows[0]["FormulaCode"].ToString());
        Assert.Equal("Recipe Q-A", schedule.Rows[0]["FormulaName"].ToString());
        // Compared as text, so the column's numeric type does not matter.
        Assert.Equal("3", schedule.Rows[0]["BatchNum"].ToString());
        // With 1 instead of 6 as the second argument only one row comes back, so that argument
        // limits the rows listed.
        Assert.Equal(1, new WorkOrder().GetWorkOrderList(2, 1).Rows.Count);
    }

    [Fact]
    public void A_jump_brings_the_next_waiting_order_ahead_and_a_cut_ends_an_order()
    {
        FinishOpenOrders();
        var workOrder = new WorkOrder();
        var records = new WeighingRecord();
        // With every order finished there is nothing to jump, and the jump order number is the
        // empty string.
        Assert.False(workOrder.CanJumpOrderQueue());
        Assert.Equal("", workOrder.GetJumpWorkOrderNo());
        Order("J-A", 5, ("P-JA1", "NO.04", 0.3m));
        Order("J-B", 2, ("P-JB1", "NO.05", 0.1m));
        // With J-A in production and J-B waiting, a jump becomes possible.
        records.UpdateWorkOrderState("J-A", 2);   // J-A's first barrel is in

        Assert.True(workOrder.CanJumpOrderQueue());
        Assert.Equal("J-B", workOrder.GetJumpWorkOrderNo());
        // Swaps the two orders: J-B goes first and is flagged as jumped.
        workOrder.UpdateJumpState("J-A", "J-B");
        var orders = OpenOrders();
        Assert.Equal(new[] { "J-B", "J-A" }, orders.Select(o => o.Key));
        Assert.True(orders[0].First().IsJump);

        // Cut: J-A ends with its second batch.
        workOrder.UpdateWorkOrder("J-A", 2);
        // A barcode for batch 2 of a cut order of 2 batches finishes J-A; the weighing list is
        // empty but not null.
        records.AddWeighingRecord(new WorkOrderCompletionBarcodeModel { WorkOrderNo = "J-A", Batch = 2, CurrentBatch = 2, Barcode = "J-A0002", ListWeighingRecordModels = new List<WeighingRecordModel>() });
        Assert.Equal(new[] { "J-B" }, OpenOrders().Select(o => o.Key));
    }

    [Fact]
    public void A_finished_batch_keeps_its_barcode_its_weighings_and_the_order_moves_on()
    {
        FinishOpenOrders();
        Order("B-A", 3, ("P-BA1", "NO.06", 0.5m), ("P-BA2", "NO.07", 0.2m));
        // Batch 1 of 3 of B-A, with one weighing flagged IsError = 1.
        new WeighingRecord().AddWeighingRecord(new WorkOrderCompletionBarcodeModel
        {
            WorkOrderNo = "B-A", Batch = 3, FinishBatch = 3, CurrentBatch = 1, Barcode = "B-A0001", CheckWeight = 0.71, IsCheckingError = true, OperatorID = "op1",
            ListWeighingRecordModels = new List<WeighingRecordModel>
            {
                new WeighingRecordModel { Batch = 1, ChannelNo = "NO.06", MaterialNo = "P-BA1", SetValue = 0.5m, WeighingValue = 0.502m },
                new WeighingRecordModel { Batch = 1, ChannelNo = "NO.07", MaterialNo = "P-BA2", SetValue = 0.2m, WeighingValue = 0.215m, IsError = 1 },
            }
        });
        // The op1 column holds the OperatorID.
        DataRow done = db.ExecuteDataTable("select Batch,BatchWeight,ReweighingWeight,IsCheckingError,op1 from t_MFG_WorkOrderCompletionBarcode where Barcode='B-A0001'").Rows[0];
        Assert.Equal(1, System.Convert.ToInt32(done["Batch"]));
        // BatchWeight is the sum of the weighings, 0.502 + 0.215 = 0.717, not the sum of the set
        // values (0.7) nor the check weight 0.71.
        Assert.Equal(0.717m, System.Convert.ToDecimal(done["BatchWeight"]));
        Assert.Equal(0.71m, System.Convert.ToDecimal(done["ReweighingWeight"]));
        // The bool IsCheckingError is stored as 1.
        Assert.Equal(1, System.Convert.ToInt32(done["IsCheckingError"]));
        Assert.Equal("op1", done["op1"]);
        Assert.Equal(1, System.Convert.ToInt32(Scalar("select count(id) from t_MFG_WeighingRecord where WorkOrderNo='B-A' and Batch=1 and ChannelNo='NO.07' and IsError=1")));
        // Storing batch 1's barcode moves the order on to batch 2.
        Assert.Equal(2, OpenOrders().Single().First().CurrentBatch);

        // A weighing made by hand has no barcode: only the weighing is kept.
        new WeighingRecord().AddWeighingRecord(new WorkOrderCompletionBarcodeModel
        {
            WorkOrderNo = "ManualWeighed", Batch = 1, Barcode = "",
            ListWeighingRecordModels = new List<WeighingRecordModel> { new WeighingRecordModel { Batch = 1, ChannelNo = "NO.06", MaterialNo = "P-BA1", WeighingValue = 0.1m } }
        });
        // With an empty barcode no completion row is written, yet the weighing row is.
        Assert.Equal(0, System.Convert.ToInt32(Scalar("select count(id) from t_MFG_WorkOrderCompletionBarcode where WorkOrderNo='ManualWeighed'")));
        Assert.Equal(1, System.Convert.ToInt32(Scalar("select count(id) from t_MFG_WeighingRecord where WorkOrderNo='ManualWeighed'")));
    }

    [Fact]
    public void Order_states_are_timed_and_a_reset_puts_the_order_in_production_back_to_waiting()
    {
        FinishOpenOrders();
        Order("R-A", 2, ("P-RA1", "NO.08", 0.3m));
        var records = new WeighingRecord();
        // State 2 stamps StartTime.
        records.UpdateWorkOrderState("R-A", 2);
        Assert.NotEqual(DBNull.Value, Scalar("select StartTime from t_MFG_WorkOrder where WorkOrderNo='R-A'"));
        // An empty order number with state 1 puts the order in production back to waiting: R-A's
        // state reads 1 after it.
        records.UpdateWorkOrderState("", 1);
        Assert.Equal(1, System.Convert.ToInt32(Scalar("select State from t_MFG_WorkOrder where WorkOrderNo='R-A'")));
        // State 3 stamps FinishTime and takes the order out of the queue.
        records.UpdateWorkOrderState("R-A", 3);
        Assert.NotEqual(DBNull.Value, Scalar("select FinishTime from t_MFG_WorkOrder where WorkOrderNo='R-A'"));
        Assert.Empty(OpenOrders());
    }

    [Fact]
    public void A_weighing_draws_its_hopper_stock_and_each_hopper_shows_its_material()
    {
        // Uses its own bin and part and reads no queue, so it does not finish the open orders
        // first.
        PartInBin("P-S1", "NO.21");
        Exec("insert into t_BAS_MachineChannels(MachineID,ChannelNo) values(1,'NO.21')");
        // The bin's stock starts at 2.
        Exec("insert into t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty) values('P-S1','NO.21',2,2)");
        new WeighingRecord().AddRealTimeWeighingRecord(new WeighingRecordModel { Batch = 1, ChannelNo = "NO.21", MaterialNo = "P-S1", WeighingValue = 0.25m });

        DataTable stock = new MaterialAndBucket().GetBucketsQty().Tables[0];
        // 1750 is (2 − 0.25) × 1000: the weighing was drawn from the bin's stock, and
        // GetBucketsQty reports it a thousand times larger.
        Assert.Equal(1750m, System.Convert.ToDecimal(stock.AsEnumerable().Single(r => r["BucketNo"].ToString() == "NO.21")["Qty"]));
        Assert.Equal(1, System.Convert.ToInt32(Scalar("select count(id) from t_MFG_RealtimeWeighingRecord where ChannelNo='NO.21' and WeighingValue=0.25")));
        // Each hopper row carries its part number and the part's name.
        DataRow hopper = new MaterialAndBucket().GetMaterialBuckets().Tables[0].AsEnumerable().Single(r => r["BucketNo"].ToString() == "NO.21");
        Assert.Equal("P-S1", hopper["PartNo"]);
        Assert.Equal("P-S1 name", hopper["PartName"]);
    }

    [Fact]
    public void Alarms_and_the_scales_calibration_and_check_runs_are_recorded()
    {
        new SysAlarmLog().AddAlarmLog(new SysAlarmModel { AlarmMsg = "A0101", WorkOrderNo = "AL-1", Batch = 2, AlarmGroup = "E1", AlarmCode = "10" });
        DataRow alarm = db.ExecuteDataTable("select Batch,AlarmGroup,AlarmCode,AlarmMsg,AlarmTime from t_SYS_AlarmLog where WorkOrderNo='AL-1'").Rows[0];
        // The three columns are joined into one string so a single assert checks them.
        Assert.Equal("E1|10|A0101", alarm["AlarmGroup"] + "|" + alarm["AlarmCode"] + "|" + alarm["AlarmMsg"]);
        // AlarmTime is not set in the model, so it is filled when the row is stored.
        Assert.NotEqual(DBNull.Value, alarm["AlarmTime"]);

        var start = DateTime.Now.AddMinutes(-2);
        new WeighingRecord().AddAutoCheckScaleRecord(new List<AutoCalibrateScaleModel>
        {
            new AutoCalibrateScaleModel { BU_Code = "A1", MachineID = 1, ScaleNo = 31, SetValue = 2400, CalibrateRealValue = 2399.5, Tolerance = 1, CalibrateStartTime = start, CalibrateEndTime = DateTime.Now }
        });
        // SetValue is stored as StandardValue, and CalibrateRealValue as RealValue.
        Assert.Equal(2399.5m, System.Convert.ToDecimal(Scalar("select RealValue from t_MFG_AutoCheckScaleRecord where ScaleNo=31 and StandardValue=2400")));
        // Here the values come as strings and are read back as numbers; with true as the second
        // argument the check lands in t_MFG_EmptyBucketCheckScale.
        new WeighingRecord().AddScaleCheckDataToDB(new List<ScaleCheckModel>
        {
            new ScaleCheckModel { BU_Code = "A1", MachineID = 1, ScaleNo = "32", StandardValue = "2400", RealValue = "2402.5", Tolerance = "1", StartTime = start, EndTime = DateTime.Now }
        }, true);
        Assert.Equal(2402.5m, System.Convert.ToDecimal(Scalar("select RealValue from t_MFG_EmptyBucketCheckScale where ScaleNo=32")));
    }

    [Fact]
    public void A_scanned_material_barcode_fills_its_hopper_once()
    {
        PartInBin("P-BC", "NO.16");
        // NO.40 gets no t_BAS_MachineChannels row, so P-BX is in no hopper of this line.
        PartInBin("P-BX", "NO.40");
        Exec("insert into t_BAS_MachineChannels(MachineID,ChannelNo) values(1,'NO.16')");
        Exec("insert into t_BAS_MaterialBarcode(Barcode,MaterialNo,UnitBarcodeWeight,LotNo) values('BC-CT13-1','P-BC',25,'L7')");
        Exec("insert into t_BAS_MaterialBarcode(Barcode,MaterialNo,UnitBarcodeWeight,LotNo) values('BC-CT13-2','P-BX',25,'L8')");
        var plc = new RedisServer("", "127.0.0.1", 6379).GetDataBase(0);
        // Removes any reading left by an earlier run, so scanning starts with no barcode pending.
        plc.RedisDatabase.KeyDelete("HCT13_Barcode");
        var service = XMLConvert.XMLFileConvertClass<List<DeviceService>>("DeviceService.xml").Single();
        var hoppers = new[] { new TankShowAttributeModel { TankNo = 15 }, new TankShowAttributeModel { TankNo = 16 } };
        // The login user's UserName op7 is what gets recorded as op1 on the stock row.
        var scanning = new BarcodeScanning(hoppers, plc, new Dictionary<string, string>(), new Dictionary<string, string> { { "UserName", "op7" } }, service);
        var added = new ManualResetEventSlim();
        scanning.AddBarcodeComplete += () => added.Set();
        Func<decimal> stock = () => System.Convert.ToDecimal(new MaterialAndBucket().GetBucketsQty().Tables[0].AsEnumerable().Single(r => r["BucketNo"].ToString() == "NO.16")["Qty"]);

        plc.UpdateHashValue("HCT13_Barcode", "Value", "BC-CT13-1");   // the scanner's reading, through the gateway
        // Gives the scanning up to five seconds to raise AddBarcodeComplete.
        Assert.True(added.Wait(5000));
        // One 25 kg barcode reads back as 25 × 1000 = 25000, the same scaling as in the weighing
        // test.
        Assert.Equal(25000m, stock());
        Assert.Equal("op7", Scalar("select op1 from t_BAS_BucketStock where Barcode='BC-CT13-1'"));
        // BeUsed = 1 marks the barcode as spent, so it cannot fill a hopper again.
        Assert.Equal(1, System.Convert.ToInt32(Scalar("select BeUsed from t_BAS_MaterialBarcode where Barcode='BC-CT13-1'")));

        // A barcode of a material that no hopper of this line holds, and a used one, bring nothing.
        added.Reset();
        plc.UpdateHashValue("HCT13_Barcode", "Value", "BC-CT13-2");
        Thread.Sleep(400);
        // Blanking the value between the two readings makes the repeated BC-CT13-1 a visible
        // change, and the sleeps give each value time to be read.
        plc.UpdateHashValue("HCT13_Barcode", "Value", "");
        Thread.Sleep(300);
        plc.UpdateHashValue("HCT13_Barcode", "Value", "BC-CT13-1");
        // Neither reading raised the event within 600 ms, and the stock stays at 25000.
        Assert.False(added.Wait(600));
        Assert.Equal(25000m, stock());
    }
}
