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
    static ReportViewer Viewer(Form form, string name = "reportViewer1") { return Ui.Find<ReportViewer>(form, name); }
    static XNamespace Ns(ReportViewer v) { return v.LocalReport.Definition.Root.Name.Namespace; }
    static DataTable Source(ReportViewer v, string name) { return (DataTable)v.LocalReport.DataSources.Single(d => d.Name == name).Value; }
    static string[] Fields(ReportViewer v) { return v.LocalReport.Definition.Descendants(Ns(v) + "Field").Select(f => (string)f.Attribute("Name")).ToArray(); }
    static XElement Textbox(ReportViewer v, string name) { return v.LocalReport.Definition.Descendants(Ns(v) + "Textbox").Single(t => (string)t.Attribute("Name") == name); }
    static string Value(XElement textbox) { return textbox.Descendants(textbox.Name.Namespace + "Value").First().Value; }
    static string Width(XElement textbox) { return textbox.Element(textbox.Name.Namespace + "Width").Value; }

    static void Rendered(ReportViewer v, string path, string dataSet, DataTable data)
    {
        Assert.Equal("", v.Text);
        if (path != null) Assert.EndsWith(path, v.LocalReport.ReportPath.Replace('\\', '/'));
        Assert.Same(data, Source(v, dataSet));
    }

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
        string guid = bf.GetFormula().AsEnumerable().Single(r => r["FormulaCode"].ToString() == prefix + "-F")["GUID"].ToString();
        bf.AddFormulaEntry(new FormulaEntryParamModel { MFormulaGUID = guid, FormulaCode = prefix + "-F", FormulaVersion = "1", MaterialNo = prefix + "-P", MaterialWeight = 0.5m });
        var wo = new B_WorkOrder();
        wo.AddWorkOrder(new WorkOrderModel { WorkOrderNo = prefix + "-WO", FormulaGUID = guid, TargetBatchNum = 3 });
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
        grid.Columns["M-A"].Caption = "[01]M-A(g)";
        grid.Columns["M-B"].Caption = "[02]M-B(g)";
        var materials = Table(new[] { "MaterialNo", "ChannelNo" }, new object[] { "M-A", "A0101" }, new object[] { "M-B", "A0102" });
        var form = new frm_Rpt_RdlcWeighingRecordExport(grid, materials);
        Ui.Open(form);
        var v = Viewer(form);
        Rendered(v, null, "WeighingRecord", grid);

        string a = grid.Columns[7].ColumnName, b = grid.Columns[8].ColumnName;
        Assert.Equal(new[] { "WorkOrderNo", "FormulaCode", "Batch", "WeighTime", "EPN" }, Ui.Columns(grid).Take(5));
        Assert.All(Ui.Columns(grid).Skip(5).Take(4), n => Assert.Matches("^[a-z]{4}$", n));   // the report's field names
        Assert.Equal(new[] { "WorkOrderNo", "FormulaCode", "Batch", "WeighTime", "EPN", a, b, "Total" }, Fields(v));
        Assert.Equal("[02]M-B(g)", Value(Textbox(v, b + "T")));
        Assert.Equal("=Fields!" + b + ".Value", Value(Textbox(v, b)));
        Assert.Contains("ReportItems!" + b + "T", Textbox(v, b).Descendants(Ns(v) + "Color").Single().Value);
        Assert.Equal("17.5cm", Width(Textbox(v, "Textbox7")));                      // 4 key columns and 3 added, 2.5cm each
        Assert.Equal(" [02]M-B(g),Total,", grid.Rows[1]["EPN"]);                     // the wrong material and the columns after it
        Assert.Equal("2024-05-06 07:18", grid.Rows[1]["WeighTime"]);
        Assert.Equal("称量记录查询", v.LocalReport.ParameterValues["PTitle"]);
        Assert.Equal("批次", v.LocalReport.ParameterValues["Batch"]);
        form.Close();
    }
}
