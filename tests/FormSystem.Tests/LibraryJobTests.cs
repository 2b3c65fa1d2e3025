/*
 * Runs the FormSystem business classes (B_*) against a database file that is deleted once per run.
 * Each test writes rows with codes unique to it, calls B_* methods, and checks the results through
 * their getters or through direct SQL on the shared db field. Because xUnit builds a new instance
 * for every test, the constructor resets the thread culture to ISO date and 24-hour time and
 * restores the Veltevex settings before each test, undoing anything a previous test changed.
 * PartInBin and Recipe build the common chain of part, bin, channel parameters and one-material
 * recipe. Weights are stored in the table unit and read back ×1000, as the 0.5 to 500 pairs show.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FormSystem.BLL;
using FormSystem.Common;
using FormSystem.dbHelper;
using FormSystem.Model;
using Xunit;
using OperationLogModel = FrmTemp.OperationLogModel;

// The FormSystem library's jobs, each through its B_* class on the SQL Server stand-in, on data
// the test writes (codes unique to each test, so the tests share one database).
public class LibraryJobTests
{
    /// <summary>
    /// A single static instance serves every test in the class.
    /// </summary>
    static readonly DB db = new DB();
    static void Exec(string sql, params object[] v) { db.ExecuteNonQuery(sql, v); }
    /// <summary>
    /// The query's first value is converted to int. Convert.ToInt32 throws on DBNull, so the query
    /// must return a value.
    /// </summary>
    static int Count(string sql, params object[] v) { return Convert.ToInt32(db.ExecuteScalar(sql, v)); }
    /// <summary>
    /// Single fails when a value matches zero rows or several, which is why every test uses its own
    /// codes.
    /// </summary>
    static DataRow Row(DataTable dt, string col, string val) { return dt.AsEnumerable().Single(r => r[col].ToString() == val); }
    static decimal Dec(object o) { return Convert.ToDecimal(o); }

    /// <summary>
    /// A static constructor runs once before the class is first used, so the file is deleted once
    /// per run, not per test. File.Delete does not throw when the file is absent.
    /// </summary>
    static LibraryJobTests() { System.IO.File.Delete("formsystem-tests.sqlite"); }   // a new database each run

    public LibraryJobTests()
    {
        // The stand-in compares dates as text: dates the SQL writes in the culture's format are ISO here.
        var iso = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
        iso.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
        iso.DateTimeFormat.LongTimePattern = "HH:mm:ss";
        System.Threading.Thread.CurrentThread.CurrentCulture = iso;
        // Tests that change these (OnLineManualScaleType = 1 in the recipe import, MachineID = "3"
        // in the config reset) are undone here before the next test.
        Veltevex.IntegratedDbMode = false;
        Veltevex.MachineID = "0";
        Veltevex.MachineType = 8;
        Veltevex.ScaleNum = 1;
        Veltevex.OnLineManualScaleType = 0;
        Veltevex.MSBucket = false;
        Veltevex.AllowDeleteFormula = "";
    }

    /// <summary>A part bound to a bin of this machine, with the bin's channel parameters.</summary>
    static void PartInBin(string part, string bin)
    {
        new B_MaterialAndBucket().AddParts(new PartsModel { PartNo = part, PartName = part + "n", PartClass = "5", Units = "kg" });
        Exec("insert into t_BAS_Buckets(MachineID,MachineCode,BucketGroup,BucketNo,PartNo) values(0,0,'A',@p0,@p1)", bin, part);
        // The channel's Tolerance of 0.0002 is what a recipe entry in this bin shows as 0.2.
        Exec("insert into t_BAS_MachineParameter(MachineID,MachineCode,ChannelNo,Speed2,Speed3,Tolerance,DropDiff,Inching) values(0,0,@p0,0.02,0.005,0.0002,0.0001,0.0005)", bin);
    }

    /// <summary>A recipe of one material (0.5 per batch); answers its GUID.</summary>
    static string Recipe(string code, string part)
    {
        var bf = new B_Formula();
        bf.AddFormula(new FormulaModel { FormulaCode = code, FormulaName = code + "n", FormulaVersion = "1", FormulaGroupNo = "" });
        // AddFormula returns no GUID, so it is read back by recipe code.
        string guid = Row(bf.GetFormula(), "FormulaCode", code)["GUID"].ToString();
        bf.AddFormulaEntry(new FormulaEntryParamModel { MFormulaGUID = guid, FormulaCode = code, FormulaVersion = "1", MaterialNo = part, MaterialWeight = 0.5m });
        return guid;
    }

    [Fact]
    public void Shifts_and_their_entries()
    {
        var b = new B_Shifts();
        b.AddShifts(new ShiftsModel { ShiftNo = "SH1", Notes = "day" });
        Assert.True(b.isShiftExisting("SH1"));   // a second SH1 is refused by the caller
        string guid = Row(b.GetShifts(), "ShiftNo", "SH1")["Guid"].ToString();
        // The minute values are hours × 60: 06:00 is 360 and 14:00 is 840.
        b.AddShiftEntry(new ShiftsEntryModel { ShiftGuid = guid, ShiftName = "Early", StartTime = "06:00", EndTime = "14:00", StartTimeMinutes = 360, EndTimeMinutes = 840, GroupNo = "G1" });
        Assert.True(b.isShiftNameExisting(guid, "Early"));
        // A shift can be deleted until it is activated.
        Assert.True(b.CanBeDeleteShifts("SH1"));

        b.SetShiftEffect(guid, false);   // activate: new Guid, snapshot into history
        string newGuid = Row(b.GetShifts(), "ShiftNo", "SH1")["Guid"].ToString();
        Assert.NotEqual(guid, newGuid);
        // History gets one row per entry, under the new Guid.
        Assert.Equal(1, Count("select count(id) from t_BAS_ShiftsEntryHistory where ShiftGuid=@p0", newGuid));
        Assert.False(b.CanBeDeleteShifts("SH1"));
        // In the active list an entry is named ShiftNo-ShiftName.
        var active = Row(b.GetShiftEntryByDate(), "ShiftName", "SH1-Early");
        Assert.Equal(360, Convert.ToInt32(active["StartTimeMinutes"]));

        var entry = Row(b.GetShiftEntry(newGuid), "ShiftName", "Early");
        // SaveShiftEntry updates rows by ID. 07:00 becomes 420 minutes.
        b.SaveShiftEntry(new List<ShiftsEntryModel> { new ShiftsEntryModel { ID = Convert.ToInt32(entry["id"]), ShiftName = "Early", StartTime = "07:00", EndTime = "15:00", StartTimeMinutes = 420, EndTimeMinutes = 900, GroupNo = "G1" } });
        Assert.Equal("07:00", Row(b.GetShiftEntry(newGuid), "ShiftName", "Early")["StartTime"].ToString());
        b.DeleteShiftEntry(entry["id"].ToString());
        Assert.Equal(0, b.GetShiftEntry(newGuid).Rows.Count);
    }

    [Fact]
    public void Groups_in_use_by_a_shift_entry_stay()
    {
        var b = new B_Groups();
        b.AddGroups(new GroupsModel { GroupNo = "GR1", Notes = "" });
        b.AddGroups(new GroupsModel { GroupNo = "GR2", Notes = "" });
        Assert.True(b.isGroupExisting("GR1"));
        // Any shift entry that names GR1 blocks its deletion, even one under an unknown shift.
        Exec("insert into t_BAS_ShiftsEntry(ShiftGuid,ShiftName,GroupNo) values('x','x','GR1')");
        Assert.False(b.CanBeDeleteGroups("GR1"));
        Assert.True(b.CanBeDeleteGroups("GR2"));
        b.DeleteGroups("GR2");
        Assert.False(b.isGroupExisting("GR2"));
    }

    [Fact]
    public void Materials_and_buckets()
    {
        var b = new B_MaterialAndBucket();
        b.AddParts(new PartsModel { PartNo = "MB-1", PartName = "salt", PartClass = "5", Units = "kg", UnitBarcodeWeight = 25, UsefulLife = 30 });
        Assert.True(b.isPartNoExisting(new PartsModel { PartNo = "MB-1" }));
        Assert.Equal(25m, Dec(Row(b.GetMaterials(), "PartNo", "MB-1")["UnitBarcodeWeight"]));
        Assert.True(b.CanBeDelete("MB-1"));

        // Binding the part to a bin blocks its deletion.
        Exec("insert into t_BAS_Buckets(MachineID,MachineCode,BucketGroup,BucketNo,PartNo) values(0,0,'A','MB-03','MB-1')");
        Assert.False(b.CanBeDelete("MB-1"));
        // GetBuckets takes the machine id as a string and returns the bin's part in column
        // cbPartNo.
        Assert.Equal("MB-1", Row(b.GetBuckets("0"), "BucketNo", "MB-03")["cbPartNo"].ToString());

        // The bin changes material: the old material's stock there is zeroed.
        Exec("insert into t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Validflag) values('MB-0','MB-03',2,2,1)");
        Exec("insert into t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Validflag) values('MB-1','MB-03',3,3,1)");
        var bins = new DataTable();
        bins.Columns.Add("BucketNo"); bins.Columns.Add("cbPartNo");
        bins.Rows.Add("MB-03", "MB-1");
        // The table gives each bin its current part. MB-03 now holds MB-1, so the MB-0 stock there
        // is zeroed.
        b.uptBucketStocks(bins);
        // Only MB-1's 3 remains valid. MB-0's 2 no longer counts.
        Assert.Equal(3m, Dec(db.ExecuteScalar("select sum(SignedQty) from t_BAS_BucketStock where BucketNo='MB-03' and Validflag=1")));
    }

    [Fact]
    public void Recipes_entries_review_and_delete()
    {
        PartInBin("RC-P", "RC-04");
        var bf = new B_Formula();
        string guid = Recipe("RC1", "RC-P");
        Assert.True(bf.isFormulaExisting(new FormulaModel { FormulaCode = "RC1", FormulaVersion = "1" }));   // duplicate refused
        // 0.5 per batch reads back as 500.
        Assert.Equal(500m, Dec(Row(bf.GetFormula(), "FormulaCode", "RC1")["MaterialTotalWeight"]));
        var entry = bf.GetFormulaEntryParam(new FormulaEntryParamModel { MFormulaGUID = guid, FormulaCode = "RC1", FormulaVersion = "1" }).Rows[0];
        Assert.Equal("RC-04", entry["BucketNo"].ToString());
        Assert.Equal(0.2m, Dec(entry["Tolerance"]));   // copied from the bin's channel, shown ×1000
        Assert.True(bf.IsExistFormulaEntry(new FormulaEntryParamModel { MFormulaGUID = guid, MaterialNo = "RC-P" }));

        // GetFormula2 lists only verified recipes, so RC1 appears only after VerifyFormula.
        Assert.DoesNotContain(bf.GetFormula2().AsEnumerable(), r => r["FormulaCode"].ToString() == "RC1");
        bf.VerifyFormula(new FormulaModel { GUID = guid });
        Assert.Contains(bf.GetFormula2().AsEnumerable(), r => r["FormulaCode"].ToString() == "RC1");

        // The removed entry's weight is passed along so the total can drop, from 500 to 0.
        bf.DelFormulaEntry(new FormulaEntryParamModel { MFormulaGUID = guid, EntryID = Convert.ToInt32(entry["EntryID"]), ParamID = Convert.ToInt32(entry["ParamID"]), MaterialWeight = 0.5m });
        Assert.Equal(0m, Dec(Row(bf.GetFormula(), "FormulaCode", "RC1")["MaterialTotalWeight"]));
        var fm = new FormulaModel { GUID = guid, FormulaCode = "RC1", FormulaVersion = "1" };
        Assert.True(bf.CanBeDeleteFormula(fm));
        bf.DeleteFormula(fm);
        Assert.False(bf.isFormulaExisting(fm));
    }

    [Fact]
    public void Recipe_import_refuses_an_unknown_part_and_an_existing_code()
    {
        PartInBin("IM-P", "IM-05");
        var dt = new DataTable();
        foreach (var c in new[] { "FormulaNo", "FormulaName", "MaterialCode", "Weight" }) dt.Columns.Add(c);
        // Values are text. A weight of 0.25 becomes a total of 250.
        dt.Rows.Add("IM1", "imported", "IM-P", "0.25");
        string code = "", name = "";
        var bf = new B_Formula();
        Assert.Equal(1, bf.ImportFormula(dt, ref code, ref name));
        Assert.Equal(250m, Dec(Row(bf.GetFormula(), "FormulaCode", "IM1")["MaterialTotalWeight"]));
        // Importing the same recipe code again returns -1 and adds nothing.
        Assert.Equal(-1, bf.ImportFormula(dt, ref code, ref name));

        Veltevex.OnLineManualScaleType = 1;
        dt.Rows.Clear();
        dt.Rows.Add("IM2", "unknown", "NO-SUCH-PART", "0.25");
        // An unknown part returns -6, with OnLineManualScaleType at 1 for this call, and the check
        // below shows nothing was written.
        Assert.Equal(-6, bf.ImportFormula(dt, ref code, ref name));
        Assert.Equal(0, Count("select count(id) from t_MFG_Formula where FormulaCode='IM2'"));
    }

    [Fact]
    public void Recipe_groups_in_use_cannot_be_deleted()
    {
        var bf = new B_Formula();
        bf.AddFormulaGroup("FG1");
        Assert.True(bf.isFormulaGroupExisting("FG1"));
        Assert.True(bf.CanDeleteFormulaGroup("FG1"));
        bf.AddFormula(new FormulaModel { FormulaCode = "FGR", FormulaName = "g", FormulaVersion = "1", FormulaGroupNo = "" });
        // The group is assigned by recipe code. After that GetFormula("FG1") finds the recipe and
        // the group cannot be deleted.
        bf.UpdataFormulaGroup(new FormulaModel { FormulaCode = "FGR", FormulaGroupNo = "FG1" });
        Assert.Single(bf.GetFormula("FG1").Rows);
        Assert.False(bf.CanDeleteFormulaGroup("FG1"));
    }

    [Fact]
    public void Work_orders_from_add_to_end()
    {
        PartInBin("WO-P", "WO-06");
        string guid = Recipe("WOR", "WO-P");
        var b = new B_WorkOrder();
        // GetWorkOrderNo proposes the next number. Once that number is used, it proposes a
        // different one.
        string no = b.GetWorkOrderNo();
        b.AddWorkOrder(new WorkOrderModel { WorkOrderNo = no, FormulaGUID = guid, TargetBatchNum = 4 });
        var line = b.GetWorkOrderFormula(no).Rows[0];
        Assert.Equal("WO-06", line["ChannelNo"].ToString());
        // The line takes its channel from the bin holding the material and its weight of 0.5 as
        // 500.
        Assert.Equal(500m, Dec(line["MaterialWeight"]));
        var order = Row(b.GetWorkOrder("WOR", null, null, new List<string> { "1" }, false), "WorkOrderNo", no);
        // 4 batches × 500 = 2000.
        Assert.Equal(2000m, Dec(order["OrderWeight"]));
        Assert.NotEqual(no, b.GetWorkOrderNo());

        var wom = new WorkOrderModel { id = Convert.ToInt32(order["id"]), WorkOrderNo = no, TargetBatchNum = 6 };
        // CanBeModifyTargetBatchNum answers 1 before production and 2 once the order is in state
        // 2.
        Assert.Equal(1, b.CanBeModifyTargetBatchNum(wom));
        Assert.True(b.isTargetBatchNumOK(wom));
        b.UpdateWorkOrder(wom);
        b.UpdateFinishBatchNum(new WorkOrderModel { WorkOrderNo = no, FinishBatchNum = 6 });
        // With 6 batches finished, a target of 6 is no longer accepted.
        Assert.False(b.isTargetBatchNumOK(wom));

        b.UpdateWorkOrderState(no, 2);
        Assert.Equal(2, b.CanBeModifyTargetBatchNum(wom));
        Assert.True(b.CanBeEndSWSWorkOrder(no));
        Assert.False(b.CanBeDeleteWorkOrder(wom.id.ToString()));
        // After EndWorkOrder the order can't be ended again and appears in the finished list with
        // its raised target of 6.
        b.EndWorkOrder(no);
        Assert.False(b.CanBeEndWorkOrder(no));
        var done = Row(b.GetFinishedWorkOrder(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1)), "WorkOrderNo", no);
        Assert.Equal(6, Convert.ToInt32(done["TargetBatchNum"]));

        var import = new DataTable();
        import.Columns.Add("WorkOrderNo"); import.Columns.Add("FormulaCode"); import.Columns.Add("Batches");
        import.Rows.Add("WO-IMP1", "WOR", "2");
        import.Rows.Add("WO-IMP2", "NO-RECIPE", "2");
        // Only the row whose recipe exists is imported, so the count is 1.
        Assert.Equal(1, b.ImportWorkOrder(import));
        // An empty state list does not filter by state.
        string id = Row(b.GetWorkOrder("WOR", null, null, new List<string>(), false), "WorkOrderNo", "WO-IMP1")["id"].ToString();
        Assert.True(b.CanBeDeleteWorkOrder(id));
        b.DeleteWorkOrder(id);
        // Deleting the order also removes its recipe lines.
        Assert.Equal(0, Count("select count(id) from t_MFG_WorkOrderFormula where WorkOrderNo='WO-IMP1'"));
    }

    [Fact]
    public void Material_barcodes_and_tank_stock()
    {
        new B_MaterialAndBucket().AddParts(new PartsModel { PartNo = "BC-P", PartName = "bc", PartClass = "5", Units = "kg" });
        var dt = new DataTable();
        // Six untyped columns c0 to c5. The rows put barcode, part, weight and a date in the first
        // four.
        for (int i = 0; i < 6; i++) dt.Columns.Add("c" + i);
        dt.Rows.Add("BC-001", "BC-P", "25", "2030-01-01", "", "");
        dt.Rows.Add("BC-002", "BC-P", "x", "2030-01-01", "", "");      // weight not a number
        dt.Rows.Add("BC-003", "NO-PART", "25", "2030-01-01", "", "");  // unknown part
        var b = new B_MaterialBarcode();
        // Only BC-001 is imported. The bad weight and the unknown part are skipped.
        Assert.Equal(1, b.ImportBarcode(dt, true));
        Assert.True(b.IsBarcodeExsiting(new MaterialBarcodeModel { Barcode = "BC-001" }));

        // The tank storage keeps 0.025 as given, with no ×1000.
        b.AddMSTankStorage("BC-P", 0.025m, "BC-001", "LOT1", 0);
        Assert.Equal(0.025m, Dec(db.ExecuteScalar("select SignedQty from t_BAS_BucketStock where Barcode='BC-001'")));
        Assert.False(b.BarcodeCanBeDelete(new MaterialBarcodeModel { Barcode = "BC-001" }));   // in a tank now
        Assert.True(b.BarcodeCanBeDelete(new MaterialBarcodeModel { Barcode = "BC-002" }));

        b.AddTankStorageWithoutBarcode("BC-P", "BC-07", 1.5m);
        Assert.Equal(1.5m, Dec(db.ExecuteScalar("select SignedQty from t_BAS_BucketStock where BucketNo='BC-07'")));
    }

    [Fact]
    public void Stock_adjustment_and_work_order_snapshot()
    {
        var b = new B_BucketStockAdjust();
        Exec("insert into t_BAS_Buckets(MachineID,MachineCode,BucketGroup,BucketNo,PartNo) values(0,0,'A','SA-02','SA-P')");
        Exec("insert into t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Validflag) values('SA-P','SA-02',4,4,1)");
        // This row's SignedQty of -1 leaves 4 - 1 = 3 in the bin, shown as 3000.
        Exec("insert into t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Validflag) values('SA-P','SA-02',1,-1,1)");
        Exec("insert into t_BAS_MaterialBarcode(Barcode,MaterialNo,UnitBarcodeWeight,BeUsed) values('SA-BC','SA-P',0.25,0)");   // scanned, not weighed
        Assert.Equal(3000m, Dec(Row(b.GetBucketStock(), "BucketNo", "SA-02")["Qty"]));

        DateTime from = DateTime.Now.AddMinutes(-5);
        b.SaveBucketStockAdjustment(new List<BucketStockAdjustmentModel> { new BucketStockAdjustmentModel { MaterialNo = "SA-P", BucketNo = "SA-02", Qty = 0.5m, AdjustFlag = -1 } });
        // A Qty of 0.5 with AdjustFlag -1 is recorded as -500.
        Assert.Equal(-500m, Dec(Row(b.GetAdjustmentRecord(from, DateTime.Now.AddMinutes(5)), "BucketNo", "SA-02")["Qty"]));

        Assert.True(b.BucketStockWorkOrder("SA-WO", 0));   // runs in the background
        // Polls up to 50 × 100 ms, about 5 seconds, until the background job has written a row.
        for (int i = 0; i < 50 && Count("select count(id) from t_BAS_BucketStockWorkOrder where WorkOrderNo='SA-WO'") == 0; i++) System.Threading.Thread.Sleep(100);
        Assert.Equal(3m, Dec(db.ExecuteScalar("select Qty from t_BAS_BucketStockWorkOrder where WorkOrderNo='SA-WO' and Flag=0 and MaterialNo='SA-P'")));
        // Flag 2 holds the 0.25 of the barcode that was scanned but not weighed.
        Assert.Equal(0.25m, Dec(db.ExecuteScalar("select Qty from t_BAS_BucketStockWorkOrder where WorkOrderNo='SA-WO' and Flag=2 and MaterialNo='SA-P'")));
    }

    [Fact]
    public void Bucket_frequency_bands()
    {
        var b = new B_BucketFrequency();
        var m = new BucketFrequencyModel { TankNo = 31, LowFrequency = 10, HighFrequency = 50, Interval = 15 };
        Assert.NotEqual("", b.pdFrequencyInterval(m));   // 15 does not divide 10..50
        m.Interval = 10;
        Assert.Equal("", b.pdFrequencyInterval(m));
        // Length is (50 - 10) / 10 = 4 steps.
        Assert.Equal(4, m.Length);
        // These are the divisors of the 40 span, without 1.
        Assert.Equal(new[] { 2, 4, 5, 8, 10, 20, 40 }, b.getInterval(m).AsEnumerable().Select(r => (int)r["value"]));

        b.SaveBucketFrequency(m);
        string id = Row(b.GetBucketFrequency(), "TankNo", "31")["ID"].ToString();
        Assert.True(b.IsExistTankNo(31, null));
        // Passing the row's own id leaves that row out, so an edit can keep its tank number.
        Assert.False(b.IsExistTankNo(31, id));
        b.DelBucketFrequency(id);
        Assert.False(b.IsExistTankNo(31, null));
    }

    [Fact]
    public void Audit_log_groups_the_fields_of_one_operation()
    {
        var head = new OperationLogModel { OperatingForm = "AL-Form", OperatingType = "Edit", Operator = "al-user", OperatingObject = "WO1", OperatingTime = DateTime.Now };
        new B_OperationLog().AddOperationLogs(new List<OperationLogModel> {
            new OperationLogModel { Field = "Target", OldValve = "4", NewValue = "6" },
            new OperationLogModel { Field = "Finish", OldValve = "", NewValue = "2" } }, head);
        var dt = new B_OperationLog().GetOperationLog("al-user", DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5), "AL-Form", "");
        // Both field changes of one operation come back as a single row.
        var row = Assert.Single(dt.Rows.Cast<DataRow>());
        Assert.Equal("Edit:WO1", row["OperatingObject"]);
        // With an empty old value, only the new value is shown.
        Assert.Equal("Target:4-->6,Finish:2", row["Field"]);
        Assert.Contains(new B_OperationLog().getOperationForm().AsEnumerable(), r => r["OperatingFormcode"].ToString() == "AL-Form");
    }

    [Fact]
    public void Interface_log_by_type_and_code()
    {
        Exec("insert into t_SYS_InterfaceLog(IFType,IFCode,IFParams,IFState,Notes,CreateTime) values('IF-T','A','p',1,'',getdate())");
        Exec("insert into t_SYS_InterfaceLog(IFType,IFCode,IFParams,IFState,Notes,CreateTime) values('IF-T','B','p',0,'',getdate())");
        var dt = new B_InterfaceLog().GetInterfaceLog(new InterfaceLogModel { IFType = "IF-T", IFCode = "B" });
        // IFState 0 is shown as Failed.
        Assert.Equal("Failed", Assert.Single(dt.Rows.Cast<DataRow>())["IFState"]);
        // Without a code, every row of the type is returned.
        Assert.Equal(2, new B_InterfaceLog().GetInterfaceLog(new InterfaceLogModel { IFType = "IF-T" }).Rows.Count);
        // A date range under a day-first culture.
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        // Under day-first de-DE the date range must still find both rows. The finally block
        // restores the ISO culture for later tests.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            Assert.Equal(2, new B_InterfaceLog().GetInterfaceLog(new InterfaceLogModel { IFType = "IF-T", CreateTimeFrom = DateTime.Now.AddMinutes(-5), CreateTimeTo = DateTime.Now.AddMinutes(5) }).Rows.Count);
        }
        finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
    }

    [Fact]
    public void Word_bank_lists_alarms_and_users()
    {
        Exec("insert into t_SYS_WordBank(WordGroup,WordCode,WordName,SortID,LanguageWordCode) values('WB-G','W2','two',2,'L2')");
        Exec("insert into t_SYS_WordBank(WordGroup,WordCode,WordName,SortID,LanguageWordCode) values('WB-G','W1','one',1,'L1')");
        var words = new B_WordBank().GetWords("WB-G", 0);
        // Words come back in SortID order, so W1 comes first although it was inserted second.
        Assert.Equal(new[] { "W1", "W2" }, words.AsEnumerable().Select(r => r["WordName"].ToString()));   // no glossary: the code

        Exec("insert into t_SYS_AlarmLog(AlarmGroup,AlarmCode,Notes,AlarmMsg,AlarmTime) values('WB-A','E1','WB-WO1','jam',getdate())");
        Exec("insert into t_SYS_AlarmLog(AlarmGroup,AlarmCode,Notes,AlarmMsg,AlarmTime) values('WB-B','E2','','stop',getdate())");
        var alarms = new B_WordBank().GetAlarmLog(DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5), "WB-A");
        Assert.Equal("jam", Assert.Single(alarms.Rows.Cast<DataRow>())["AlarmMsg"]);
        // The export finds the alarm through its Notes, which hold the work order number.
        Assert.Equal("jam", Assert.Single(new B_WorkOrder().GetWorkOrderForExport_Alarm("WB-WO1").Rows.Cast<DataRow>())["AlarmMessage"]);

        Exec("insert into t_sys_user(UserName) values('wb-op')");
        Exec("insert into t_sys_user(UserName) values('wb-sa')");
        Exec("insert into t_sys_user(UserName) values('wb-none')");   // in no group
        Exec("insert into t_SYS_UserGroupMapping(UserName,UserGroupNo) values('wb-op','OP')");
        Exec("insert into t_SYS_UserGroupMapping(UserName,UserGroupNo) values('wb-sa','sa')");
        // Users in group sa are left out, and users with no group are listed.
        var users = new B_WordBank().GetUser().AsEnumerable().Select(r => r["UserName"].ToString()).ToList();
        Assert.Contains("wb-op", users);
        Assert.DoesNotContain("wb-sa", users);
        Assert.Contains("wb-none", users);
    }

    [Fact]
    public void App_config_list_is_refilled_from_the_table()
    {
        Exec("insert into t_SYS_AppConfig(GroupCode,ConfigItem,ConfigTitle,ConfigValue,SerialNumber,LanguageWordCode) values('AC','Speed','speed','5','1','')");
        Veltevex.AppConfigList.Add(new AutoScale.Model.AppConfigModel { ConfigItem = "stale" });
        // The list is cleared before it is refilled, so the stale item is gone.
        new B_AppConfig().GetAppConfigList();
        Assert.DoesNotContain(Veltevex.AppConfigList, m => m.ConfigItem == "stale");
        Assert.Equal("5", Veltevex.AppConfigList.Single(m => m.GroupCode == "AC" && m.ConfigItem == "Speed").ConfigValue);
    }

    [Fact]
    public void System_config_reset_reloads_the_seed_files()
    {
        var b = new B_SystemConfig();
        Exec("insert into t_BAS_Buckets(MachineID,MachineCode,BucketGroup,BucketNo,PartNo) values(0,0,'A','SC-09','x')");
        // The reset loads seed rows for machine 3, replacing this machine's bins, including SC-09.
        Veltevex.MachineID = "3";
        b.ClearDatabase(new List<string> { "Buckets", "MachineParameter", "BucketParams" });
        Assert.Equal(0, Count("select count(id) from t_BAS_Buckets where BucketNo='SC-09'"));
        Assert.Equal(8, Count("select count(id) from t_BAS_Buckets where MachineID=3"));
        Assert.Equal(8, Count("select count(ID) from BucketFrequency"));

        var p = Row(b.GetBucketParamSetting(), "ChannelNo", "NO.01");   // this machine's channels, ×1000
        // The value is shown ×1000.
        Assert.Equal(20m, Dec(p["Speed2"]));
        b.SaveBucketParamSetting(new List<MachineParametersModel> { new MachineParametersModel { id = Convert.ToInt32(p["pid"]), Speed2 = 30, Speed3 = 5, Inching = 0.5m, DropDiff = 0.1m, Tolerance = 0.2m } });
        // Saving divides by 1000: 30 is stored as 0.03.
        Assert.Equal(0.03m, Dec(db.ExecuteScalar("select Speed2 from t_BAS_MachineParameter where id=@p0", p["pid"])));
        // Values left empty are saved empty.
        b.SaveBucketParamSetting(new List<MachineParametersModel> { new MachineParametersModel { id = Convert.ToInt32(p["pid"]), Speed2 = 30 } });
        Assert.Equal(DBNull.Value, db.ExecuteScalar("select Speed3 from t_BAS_MachineParameter where id=@p0", p["pid"]));
    }

    [Fact]
    public void Batch_report_of_completed_orders()
    {
        PartInBin("BR-P", "BR-07");
        string guid = Recipe("BRR", "BR-P");
        var wo = new B_WorkOrder();
        wo.AddWorkOrder(new WorkOrderModel { WorkOrderNo = "BR-WO1", FormulaGUID = guid, TargetBatchNum = 2 });
        wo.UpdateWorkOrderState("BR-WO1", 2);
        Exec("insert into t_MFG_WorkOrderCompletionBarcode(WorkOrderNo,Batch,BatchWeight,Barcode,CreateTime) values('BR-WO1',1,0.5,'B1',getdate())");
        // 0.5 + 0.49 = 0.99 per order, shown as 990, and two completion rows give FinishBatchNum
        // 2.
        Exec("insert into t_MFG_WorkOrderCompletionBarcode(WorkOrderNo,Batch,BatchWeight,Barcode,CreateTime) values('BR-WO1',2,0.49,'B2',getdate())");
        var rm = new ReportsModel { DateFrom = DateTime.Now.AddDays(-1), DateTo = DateTime.Now.AddDays(1), WorkOrderNo = "BR-WO1" };
        var b = new B_BatchReport();
        var order = Assert.Single(b.GetWorkOrder(rm).Rows.Cast<DataRow>());
        Assert.Equal(990m, Dec(order["BatchWeight"]));
        Assert.Equal(2, Convert.ToInt32(order["FinishBatchNum"]));
        Assert.Equal("BRR", order["FormulaCode"]);
        Assert.Equal(2, b.GetCompletedBatch(rm).Rows.Count);

        string begin = null, finish = null, created = null;
        b.GetRdlcParameters("BR-WO1", "BRR", ref begin, ref finish, ref created);
        Assert.NotEqual("", begin);
        // The order was never ended, so its finish time is empty.
        Assert.Equal("", finish);
        Assert.NotEqual("", created);

        string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fs-batch", "report.xml");
        Assert.True(b.Export(file, b.GetCompletedBatch(rm)));
        // Export writes one Row element per table row.
        Assert.Equal(2, System.Xml.Linq.XDocument.Load(file).Root.Elements("Row").Count());
    }

    [Fact]
    public void Data_analysis_output_per_day()
    {
        Exec("insert into t_MFG_WorkOrderCompletionBarcode(WorkOrderNo,Batch,BatchWeight,Barcode,CreateTime) values('DA-WO',1,1.5,'D1','2020-03-04 10:00:00')");
        Exec("insert into t_MFG_WorkOrderCompletionBarcode(WorkOrderNo,Batch,BatchWeight,Barcode,CreateTime) values('DA-WO',2,1.5,'D2','2020-03-04 11:00:00')");
        // The third row falls on a later day, so the days come back as two rows.
        Exec("insert into t_MFG_WorkOrderCompletionBarcode(WorkOrderNo,Batch,BatchWeight,Barcode,CreateTime) values('DA-WO',3,2,'D3','2020-03-05 11:00:00')");
        var days = new B_Rpt_DataAnalyse().GetDayCrop("2020-03-01 00:00:00", "2020-03-31 00:00:00");
        Assert.Equal(new[] { "2020-03-04", "2020-03-05" }, days.AsEnumerable().Select(r => r["Date"].ToString()));
        // The first day's two batches of 1.5 add up to 3.
        Assert.Equal(3m, Dec(days.Rows[0]["Weight"]));
    }

    [Fact]
    public void Label_data()
    {
        PartInBin("LB-P", "LB-08");
        string guid = Recipe("LBR", "LB-P");
        new B_WorkOrder().AddWorkOrder(new WorkOrderModel { WorkOrderNo = "LB-WO1", FormulaGUID = guid, TargetBatchNum = 1 });
        var label = Assert.Single(new B_WeighingRecord().GetPrint2DBarcode("LB-WO1", 1).Rows.Cast<DataRow>());
        Assert.Equal("LBR", label["FormulaCode"]);
        // The label's ProductNo is the recipe code.
        Assert.Equal("LBR", label["ProductNo"]);
    }
}
