/*
 * Opens each report form on a DataTable and checks the ReportViewer inside it: the report path,
 * that the named data source holds that very table object, and the report parameters. For forms
 * that build their report definition at run time, it also checks the generated fields, header text
 * boxes, value and colour expressions and widths. The helpers read the viewer's Definition as XML
 * in the namespace of its root element. WorkOrder seeds a part, a bin, a one-material recipe and a
 * work order in state 2 for the tests that query real rows. Every test closes its form when done.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using FormSystem.BLL;
using FormSystem.Forms;
using FormSystem.Forms.ReportsForms;
using FormSystem.Model;
using Microsoft.Reporting.WinForms;
using Xunit;
using OperationLogModel = FrmTemp.OperationLogModel;

// Each report viewer opened with the data its BLL call returns for rows the test wrote (or, where
// the stand-in cannot run that call, a table of the same columns): the definition, data sources and
// parameters the viewer received, and that it rendered (its Text is the processing error, if any).
[Collection("screens")]
public class ReportViewerTests
{
    /// <summary>
    /// Most forms host a single reportViewer1. The batch report hosts four viewers, which are found
    /// by name.
    /// </summary>
    static ReportViewer Viewer(Form form, string name = "reportViewer1") { return Ui.Find<ReportViewer>(form, name); }
    /// <summary>
    /// Report definition elements live in the root's namespace, so a lookup by bare name would find
    /// nothing.
    /// </summary>
    static XNamespace Ns(ReportViewer v) { return v.LocalReport.Definition.Root.Name.Namespace; }
    /// <summary>
    /// Single fails the test if the data source is missing or appears twice.
    /// </summary>
    static DataTable Source(ReportViewer v, string name) { return (DataTable)v.LocalReport.DataSources.Single(d => d.Name == name).Value; }
    /// <summary>
    /// Returns field names in definition order, so comparisons also check column order.
    /// </summary>
    static string[] Fields(ReportViewer v) { return v.LocalReport.Definition.Descendants(Ns(v) + "Field").Select(f => (string)f.Attribute("Name")).ToArray(); }
    static XElement Textbox(ReportViewer v, string name) { return v.LocalReport.Definition.Descendants(Ns(v) + "Textbox").Single(t => (string)t.Attribute("Name") == name); }
    /// <summary>
    /// The first Value under a text box is its literal text or its expression.
    /// </summary>
    static string Value(XElement textbox) { return textbox.Descendants(textbox.Name.Namespace + "Value").First().Value; }
    static string Width(XElement textbox) { return textbox.Element(textbox.Name.Namespace + "Width").Value; }

    /// <summary>
    /// An empty Text means processing raised no error. Pass path as null for forms that build the
    /// definition in memory and so have no report file.
    /// </summary>
    static void Rendered(ReportViewer v, string path, string dataSet, DataTable data)
    {
        Assert.Equal("", v.Text);
        // Backslashes are turned into slashes so the expected forward-slash suffix also matches
        // Windows paths.
        if (path != null) Assert.EndsWith(path, v.LocalReport.ReportPath.Replace('\\', '/'));
        // Assert.Same shows the form hands the caller's table to the report rather than a copy.
        Assert.Same(data, Source(v, dataSet));
    }

    /// <summary>
    /// Columns are added without a type, so every cell holds what the row array gives. Each row
    /// array must have one value per column.
    /// </summary>
    static DataTable Table(string[] columns, params object[][] rows)
    {
        var dt = new DataTable();
        foreach (var c in columns) dt.Columns.Add(c);
        foreach (var r in rows) dt.Rows.Add(r);
        return dt;
    }

    /// <summary>A recipe of one material in one bin and a work order of it in production.</summary>
    static void WorkOrder(string prefix)
    {
        new B_MaterialAndBucket().AddParts(new PartsModel { PartNo = prefix + "-P", PartName = prefix + " salt", PartClass = "5", Units = "kg" });
        Ui.Exec("insert into t_BAS_Buckets(MachineID,MachineCode,BucketGroup,BucketNo,PartNo) values(0,0,'A',@p0,@p1)", prefix + "-01", prefix + "-P");
        var bf = new B_Formula();
        bf.AddFormula(new FormulaModel { FormulaCode = prefix + "-F", FormulaName = prefix + " recipe", FormulaVersion = "1", FormulaGroupNo = "" });
        // AddFormula returns no GUID, so the recipe is found again by code. Single fails if a
        // prefix is reused within one database.
        string guid = bf.GetFormula().AsEnumerable().Single(r => r["FormulaCode"].ToString() == prefix + "-F")["GUID"].ToString();
        bf.AddFormulaEntry(new FormulaEntryParamModel { MFormulaGUID = guid, FormulaCode = prefix + "-F", FormulaVersion = "1", MaterialNo = prefix + "-P", MaterialWeight = 0.5m });
        var wo = new B_WorkOrder();
        wo.AddWorkOrder(new WorkOrderModel { WorkOrderNo = prefix + "-WO", FormulaGUID = guid, TargetBatchNum = 3 });
        // State 2 is the production state that the fixture's summary describes.
        wo.UpdateWorkOrderState(prefix + "-WO", 2);
    }

    [Fact]
    public void Weighing_history_export_adds_a_column_per_material()
    {
        // The grid of the weighing history as its print button copies it (p_GetWeighingRecord,
        // which fills that grid, does not run on the stand-in): captions are the grid's headers.
        var grid = Table(new[] { "WorkOrderNo", "FormulaCode", "Batch", "WeighTime", "EPN", "IsCheckingError", "FormulaName", "M-A", "M-B", "Total" },
            new object[] { "WH-WO", "F1", "1", "2024-05-06 07:08:09", "", "0", "R", "500", "250", "750" },
            new object[] { "WH-WO", "F1", "2", "2024-05-06 07:18:09", "M-B", "0", "R", "500", "300", "800" });
        // These captions are what the report shows as the material column headers.
        grid.Columns["M-A"].Caption = "[01]M-A(g)";
        grid.Columns["M-B"].Caption = "[02]M-B(g)";
        // The second table pairs each material number with its channel.
        var materials = Table(new[] { "MaterialNo", "ChannelNo" }, new object[] { "M-A", "A0101" }, new object[] { "M-B", "A0102" });
        var form = new frm_Rpt_RdlcWeighingRecordExport(grid, materials);
        Ui.Open(form);
        var v = Viewer(form);
        Rendered(v, null, "WeighingRecord", grid);

        // Opening the form renames the grid's columns, so the new names are read back after Show.
        string a = grid.Columns[7].ColumnName, b = grid.Columns[8].ColumnName;
        Assert.Equal(new[] { "WorkOrderNo", "FormulaCode", "Batch", "WeighTime", "EPN" }, Ui.Columns(grid).Take(5));
        // Columns 5 to 8 (IsCheckingError, FormulaName and the two materials) receive
        // four-lowercase-letter names.
        Assert.All(Ui.Columns(grid).Skip(5).Take(4), n => Assert.Matches("^[a-z]{4}$", n));   // the report's field names
        // IsCheckingError and FormulaName get no report field. Only the keys, the two material
        // columns and Total do.
        Assert.Equal(new[] { "WorkOrderNo", "FormulaCode", "Batch", "WeighTime", "EPN", a, b, "Total" }, Fields(v));
        // Each data cell has a header text box named after its field plus "T", which carries the
        // grid caption.
        Assert.Equal("[02]M-B(g)", Value(Textbox(v, b + "T")));
        Assert.Equal("=Fields!" + b + ".Value", Value(Textbox(v, b)));
        // The cell's Color expression reads its header text box, so a cell's colour can depend on
        // which column it sits under.
        Assert.Contains("ReportItems!" + b + "T", Textbox(v, b).Descendants(Ns(v) + "Color").Single().Value);
        Assert.Equal("17.5cm", Width(Textbox(v, "Textbox7")));                      // 4 key columns and 3 added, 2.5cm each
        // The row's EPN (M-B) is rewritten as a leading space followed by each affected caption
        // and a comma.
        Assert.Equal(" [02]M-B(g),Total,", grid.Rows[1]["EPN"]);                     // the wrong material and the columns after it
        // The weigh time is cut to minutes.
        Assert.Equal("2024-05-06 07:18", grid.Rows[1]["WeighTime"]);
        Assert.Equal("称量记录查询", v.LocalReport.ParameterValues["PTitle"]);
        Assert.Equal("批次", v.LocalReport.ParameterValues["Batch"]);
        form.Close();
    }

    [Fact]
    public void Work_order_sheet_with_its_times()
    {
        WorkOrder("WS");
        var wo = new B_WorkOrder();
        string begin = null, finish = null, created = null;
        // The three times come back through ref parameters.
        new B_BatchReport().GetRdlcParameters("WS-WO", "WS-F", ref begin, ref finish, ref created);
        var order = wo.GetWorkOrder("WS-WO").Tables[0];
        var lines = wo.GetWorkOrderFormula("WS-WO");
        var form = new frm_Rpt_RdlcWorkOrder(order, lines, new RdlcParametersWOModel { WOBeginTime = begin, WOFinishTime = finish, FormulaCreateTime = created });
        Ui.Open(form);
        var v = Viewer(form);
        Rendered(v, "/Reports/WorkOrder.rdlc", "WorkOrder", order);
        Assert.Same(lines, Source(v, "Formula"));
        Assert.Equal("WS-P", lines.Rows[0]["MaterialNo"]);
        Assert.Equal(begin, v.LocalReport.ParameterValues["WOBeginTime"]);
        // An unfinished order gives an empty finish time, and the form then sets no WOFinishTime
        // parameter.
        Assert.False(v.LocalReport.ParameterValues.ContainsKey("WOFinishTime"));   // not finished: the sheet keeps its blank
        Assert.Equal(DisplayMode.PrintLayout, v.DisplayMode);
        form.Close();
    }

    [Fact]
    public void Batch_barcode_trace()
    {
        // A product barcode, a weighing and a material barcode all share order WB-WO, batch 1 and
        // channel 01, which is how the trace joins them.
        Ui.Exec("insert into t_MFG_WorkOrderCompletionBarcode(WorkOrderNo,Batch,Barcode,BatchWeight) values('WB-WO',1,'WB-B1',0.5)");
        Ui.Exec("insert into t_MFG_WeighingRecord(WorkOrderNo,Batch,ChannelNo,MaterialNo,WeighingValue) values('WB-WO',1,'01','WB-M',0.5)");
        Ui.Exec("insert into t_MFG_WeighingRecordBarcode(WorkOrderNo,Batch,ChannelNo,Barcode,WeighingValue) values('WB-WO',1,'01','WB-MB1',0.5)");
        // The search text WB-B is only a prefix of WB-B1, and the row is still expected, so the
        // lookup matches partial barcodes.
        var data = new B_Rpt_WeighingRecord().GetWeighingBarcode("WB-B").Tables[0];
        var form = new frm_Rpt_RdlcWeighingBarcodeExport(data);
        Ui.Open(form);
        var v = Viewer(form);
        Rendered(v, "/Reports/WeighingBarcode.rdlc", "WeighingBarcodeE", data);
        Assert.Equal("WB-MB1", Assert.Single(data.Rows.Cast<DataRow>())["MaterialBarcode"]);
        Assert.Equal("批次称量追溯", v.LocalReport.ParameterValues["PTitle"]);
        Assert.Equal("原料条码", v.LocalReport.ParameterValues["MaterialBarcode"]);
        // DisplayName is the name offered when exporting, and it starts with the report title.
        Assert.StartsWith("批次称量追溯", v.LocalReport.DisplayName);
        form.Close();
    }

    [Fact]
    public void Production_statistics_per_recipe()
    {
        WorkOrder("PS");
        Ui.Exec("insert into t_MFG_WeighingRecord(WorkOrderNo,Batch,ChannelNo,MaterialNo,WeighingValue,IsError) values('PS-WO',1,'PS-01','PS-P',0.5,0)");
        // Batch 2 is flagged IsError=1, so one of the order's two batches counts as not good.
        Ui.Exec("insert into t_MFG_WeighingRecord(WorkOrderNo,Batch,ChannelNo,MaterialNo,WeighingValue,IsError) values('PS-WO',2,'PS-01','PS-P',0.4,1)");
        var data = new B_Rpt_WeighingRecord().GetProductionStatistics(DateTime.Today, DateTime.Today);
        var form = new frm_Rpt_RdlcProductionStatistics(data);
        Ui.Open(form);
        var v = Viewer(form);
        Rendered(v, "/Reports/ProductionStatis.rdlc", "ProductionStatis", data);
        var row = data.AsEnumerable().Single(r => r["FormulaCode"].ToString() == "PS-F");
        // NGRate = NGBatch / TotalBatch × 100 = 1 / 2 × 100 = 50.
        Assert.Equal(new[] { "2", "1", "50" }, new[] { row["TotalBatch"], row["NGBatch"], row["NGRate"] }.Select(x => x.ToString()));
        Assert.Equal("不合格率(%)", v.LocalReport.ParameterValues["NGRate"]);
        form.Close();
    }

    [Fact]
    public void Material_consumption_adds_a_column_per_data_column()
    {
        // GetMicroMaterialRecord pivots with dynamic SQL, which the stand-in cannot run: its columns.
        var data = Table(new[] { "ConsumptionTime", "MC-A-salt", "MC-B-sugar", "Total" }, new object[] { "2024-5-6", "500", "250", "750" });
        var form = new frm_Rpt_RdlcMaterialConsumptionExport(data);
        Ui.Open(form);
        var v = Viewer(form);
        Rendered(v, null, "MaterialConsumptionE", data);
        var names = Ui.Columns(data);
        // Every data column is renamed, ConsumptionTime and Total included.
        Assert.All(names, n => Assert.Matches("^[a-z]{4}$", n));
        // The report keeps a fixed Prototype field ahead of the renamed data columns.
        Assert.Equal(new[] { "Prototype" }.Concat(names), Fields(v));
        Assert.Equal("MC-B-sugar", Value(Textbox(v, names[2] + "T")));
        Assert.Equal("10cm", Width(Textbox(v, "Textbox11")));   // the prototype column aside
        // The prototype's own column is the first member of the column hierarchy, and it is hidden
        // so it never prints.
        var prototype = v.LocalReport.Definition.Descendants(Ns(v) + "TablixColumnHierarchy").Single().Descendants(Ns(v) + "TablixMember").First();
        Assert.Equal("true", prototype.Element(Ns(v) + "Visibility").Element(Ns(v) + "Hidden").Value);
        Assert.Equal("原料耗用查询", v.LocalReport.ParameterValues["PTitle"]);
        form.Close();
    }

    [Fact]
    public void Operation_log()
    {
        var head = new OperationLogModel { OperatingForm = "OL-Form", OperatingType = "Edit", Operator = "ol-user", OperatingObject = "WO1", OperatingTime = DateTime.Now };
        // OldValve is the model's own property name.
        new B_OperationLog().AddOperationLogs(new List<OperationLogModel> { new OperationLogModel { Field = "Target", OldValve = "4", NewValue = "6" } }, head);
        var data = new B_OperationLog().GetOperationLog("ol-user", DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5), "OL-Form", "");
        var form = new frm_Rpt_RdlcOperationLog(data);
        Ui.Open(form);
        var v = Viewer(form);
        Rendered(v, "/Reports/OperationLog.rdlc", "OperationLog", data);
        // A field change is listed as Field:old-->new.
        Assert.Equal("Target:4-->6", Assert.Single(data.Rows.Cast<DataRow>())["Field"]);
        Assert.Equal("操作日志查询", v.LocalReport.ParameterValues["PTitle"]);
        form.Close();
    }

    [Fact]
    public void Work_order_cost_keeps_the_order_column()
    {
        // GetWordOrderCost runs p_GetWeighingRecordAndStock, a stored procedure: its columns.
        var data = Table(new[] { "WorkOrderNo", "CA-M1", "CA-M2" }, new object[] { "CA-WO", "500", "250" }, new object[] { "Stock", "9000", "8000" });
        var form = new frm_Rpt_RdlcWorkOrderCostAnalysis(data);
        Ui.Open(form);
        var v = Viewer(form);
        Rendered(v, null, "WOCostAnalysisE", data);
        var names = Ui.Columns(data);
        // Here the first column keeps its name while the material columns after it are renamed.
        Assert.Equal("WorkOrderNo", names[0]);
        Assert.Equal(names, Fields(v));
        Assert.Equal("CA-M2", Value(Textbox(v, names[2] + "T")));
        // Three columns at 2.5cm each give 7.5cm.
        Assert.Equal("7.5cm", Width(Textbox(v, "Textbox11")));
        Assert.Equal("工单用料统计", v.LocalReport.ParameterValues["PTitle"]);
        form.Close();
    }

    [Fact]
    public void Batch_report_shows_its_tabs_in_the_order_asked_for()
    {
        WorkOrder("BT");
        Ui.Exec("insert into t_SYS_AlarmLog(WorkOrderNo,Batch,AlarmGroup,AlarmCode,AlarmMsg) values('BT-WO',1,'G1','A01','overweight')");
        Ui.Exec("insert into t_MFG_WeighingRecord(WorkOrderNo,Batch,ChannelNo,MaterialNo,WeighingValue) values('BT-WO',1,'BT-01','BT-P',0.5)");
        // This second weighing of the same batch and channel is marked IsValid 0, as a redone
        // weighing.
        Ui.Exec("insert into t_MFG_WeighingRecord(WorkOrderNo,Batch,ChannelNo,MaterialNo,WeighingValue,IsValid) values('BT-WO',1,'BT-01','BT-P',0.4,0)");   // redone
        var rm = new ReportsModel { WorkOrderNo = "BT-WO", Batch = 1 };
        var b = new B_BatchReport();
        // GetWeighingRecord declares a T-SQL variable, which the stand-in cannot run: its columns.
        var weighing = Table(new[] { "MaterialNo", "PartName", "ChannelNo", "WeighingValue", "IsError", "WeighTime", "SetValue", "ErrorValue", "ErrorRate" },
            new object[] { "BT-P", "BT salt", "BT-01", "500.0", "0", "2024-05-06 07:08:09", "500.0", "0.0", "0.00" });
        var alarm = b.GetAlarmMsg(rm);
        var trace = b.GetTraceData(rm);
        var formula = b.GetWorkOrderFormula(rm);
        // The language table maps tab control names to display text. Only tpAlarm is given, so
        // only that tab gets new text.
        var lang = Table(new[] { "ControlName", "ControlText" }, new object[] { "tpAlarm", "Alarms" });
        // The last argument lists tab names in the order the tabs should appear.
        var form = new frm_Rpt_RdlcReportBatchExport(weighing, alarm, trace, formula, lang, new List<string> { "tpFormula", "tpAlarm", "tpWeighing", "tpTrace" });
        Ui.Open(form);

        var tabs = Ui.Find<TabControl>(form, "tabControl1");
        Assert.Equal(new[] { "tpFormula", "tpAlarm", "tpWeighing", "tpTrace" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Name));
        // The text comes from the language table row for tpAlarm.
        Assert.Equal("Alarms", tabs.TabPages[1].Text);
        // The viewer numbers follow no tab order. Each viewer is matched to its own report file
        // and data source.
        Rendered(Viewer(form, "reportViewer4"), "/Reports/WorkOrderBatchFormula.rdlc", "Formula", formula);
        Rendered(Viewer(form, "reportViewer2"), "/Forms/Reports/WorkOrderBatchAlarm.rdlc", "Alarm", alarm);
        Rendered(Viewer(form, "reportViewer1"), "/Forms/Reports/WorkOrderBatchWeighing.rdlc", "WeighingRecord", weighing);
        Rendered(Viewer(form, "reportViewer3"), "/Forms/Reports/WorkOrderBatchTrace.rdlc", "Trace", trace);
        Assert.Equal("overweight", Assert.Single(alarm.Rows.Cast<DataRow>())["AlarmMsg"]);
        Assert.Equal("BT-P", Assert.Single(formula.Rows.Cast<DataRow>())["MaterialNo"]);
        // The trace has one row of 500, which is 0.5 × 1000. Neither a second row nor the redone
        // 0.4 appears.
        Assert.Equal(500m, Convert.ToDecimal(Assert.Single(trace.Rows.Cast<DataRow>())["WeighingValue"]));
        // The alarm report takes its title from its tab's text.
        Assert.Equal("Alarms", Viewer(form, "reportViewer2").LocalReport.ParameterValues["PTitle"]);
        form.Close();
    }
}
