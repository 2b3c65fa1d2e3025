/*
 * Shows batch records in up to four report tabs: weighing, alarm, trace and formula, each a
 * ReportViewer on its own tab page. The caller passes one DataTable per report, a table of
 * translated texts and a list of tab page names. The constructor detaches every tab page. The Load
 * handler then walks the name list, re-attaches each named page and binds its .rdlc file, data
 * table and localized column-heading parameters before rendering. GetLangName supplies every
 * caption from the text table and falls back to the given default.
 */
using FormSystem.Common;
using FrmTemp;
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace FormSystem.Forms
{
    /// <summary>
    /// A tab page appears only when its name is in the list given to the constructor.
    /// </summary>
    public class frm_Rpt_RdlcReportBatchExport : Form
    {
        /// <summary>
        /// Data tables handed in by the caller; each one feeds exactly one report in Load.
        /// </summary>
        private DataTable dtWeighing;
        private DataTable dtAlarm;
        private DataTable dtTrace;
        private DataTable dtFormula;
        /// <summary>
        /// Translation table read by GetLangName, with ControlName as key and ControlText as value.
        /// </summary>
        private DataTable dtLang;
        /// <summary>
        /// Names of the tab pages to show. Names other than tpWeighing, tpAlarm, tpTrace and
        /// tpFormula match no case in Load and are ignored.
        /// </summary>
        List<string> listControlName = new List<string>();

        /// <summary>
        /// Designer path: the tab pages stay attached and no data tables, language table or tab
        /// names are set.
        /// </summary>
        public frm_Rpt_RdlcReportBatchExport()
        {
            InitializeComponent();
        }

        public frm_Rpt_RdlcReportBatchExport(DataTable pDtWeighing,
            DataTable pDtAlarm,
            DataTable pDtTrace,
            DataTable pDtFormula,
            DataTable pDtLang,
            List<string> pListControlName)
        {
            InitializeComponent();

            // Setting Parent to null removes each page from tabControl1, so only the pages that
            // Load re-attaches become visible.
            tpWeighing.Parent = null;
            tpAlarm.Parent = null;
            tpTrace.Parent = null;
            tpFormula.Parent = null;

            dtWeighing = pDtWeighing;
            dtAlarm = pDtAlarm;
            dtTrace = pDtTrace;
            dtFormula = pDtFormula;
            dtLang = pDtLang;
            listControlName = pListControlName;
        }

        private void frm_Rpt_RdlcReportBatchExport_Load(object sender, EventArgs e)
        {
            Text = GetLangName("frm_Rpt_BatchReport", "批次报表");
            // Twelve digits, two-digit year down to the second, appended to each report's
            // DisplayName. That is the name the viewer offers when the report is exported, so
            // exports from separate runs get distinct names.
            string strStamp = DateTime.Now.ToString("yyMMddHHmmss");
            // Re-attaching a page appends it to tabControl1, so the tabs appear in the order of
            // listControlName rather than in designer order.
            foreach (string strName in listControlName)
            {
                switch (strName)
                {
                    case "tpWeighing":
                        // Re-attaching the page undoes the detach done in the constructor.
                        tpWeighing.Parent = tabControl1;
                        tpWeighing.Text = GetLangName("tpWeighing", "称量记录");

                        reportViewer1.LocalReport.DisplayName = tpWeighing.Text + strStamp;
                        reportViewer1.LocalReport.ReportPath = Veltevex.AssemblyDirectory + "/Forms/Reports/WorkOrderBatchWeighing.rdlc";
                        // Clearing first leaves the report with a single source. The source name
                        // "WeighingRecord" must match the dataset name declared in the .rdlc file.
                        reportViewer1.LocalReport.DataSources.Clear();
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("WeighingRecord", dtWeighing));
                        reportViewer1.SetDisplayMode(DisplayMode.PrintLayout);
                        reportViewer1.ZoomMode = ZoomMode.Percent;
                        reportViewer1.ZoomPercent = 100;

                        // Parameter names must match those declared in
                        // WorkOrderBatchWeighing.rdlc. Their values are translated headings, so
                        // one report layout serves every language. Lookup keys can differ from
                        // parameter names, for example BucketNo is looked up under "ChannelNo".
                        ReportParameter[] p1 ={
                                                          new ReportParameter( "PTitle",tpWeighing.Text),
                                                          new ReportParameter("MaterialNo", GetLangName("MaterialNo", "原料编号")),
                                                          new ReportParameter("MaterialName", GetLangName("PartName", "原料名称")),
                                                          new ReportParameter("BucketNo", GetLangName("ChannelNo", "桶号")),
                                                          new ReportParameter("WeighingValue", GetLangName("WeighingValue", "重量")),
                                                          new ReportParameter("IsErrorName", GetLangName("IsError", "计量错误"))
                                                             };
                        // Parameters are set after ReportPath because they belong to the loaded
                        // report definition. RefreshReport then renders with the data source and
                        // parameters already in place.
                        reportViewer1.LocalReport.SetParameters(p1);
                        this.reportViewer1.RefreshReport();

                        break;
                    case "tpAlarm":
                        tpAlarm.Parent = tabControl1;
                        tpAlarm.Text = GetLangName("tpAlarm", "异常记录");

                        // Same sequence as the weighing tab: name, path, data source "Alarm",
                        // display mode, then parameters and refresh.
                        reportViewer2.LocalReport.DisplayName = tpAlarm.Text + strStamp;
                        reportViewer2.LocalReport.ReportPath = Veltevex.AssemblyDirectory + "/Forms/Reports/WorkOrderBatchAlarm.rdlc";
                        reportViewer2.LocalReport.DataSources.Clear();
                        reportViewer2.LocalReport.DataSources.Add(new ReportDataSource("Alarm", dtAlarm));
                        reportViewer2.SetDisplayMode(DisplayMode.PrintLayout);
                        reportViewer2.ZoomMode = ZoomMode.Percent;
                        reportViewer2.ZoomPercent = 100;

                        ReportParameter[] p2 ={
                                                          new ReportParameter( "PTitle",tpAlarm.Text),
                                                          new ReportParameter("AlarmTime", GetLangName("AlarmTime", "异常时间")),
                                                          new ReportParameter("AlarmCode", GetLangName("AlarmCode", "异常代码")),
                                                          new ReportParameter("AlarmMsg", GetLangName("AlarmMessage", "异常内容"))
                                                             };
                        reportViewer2.LocalReport.SetParameters(p2);
                        this.reportViewer2.RefreshReport();
                        break;
                    case "tpTrace":
                        tpTrace.Parent = tabControl1;
                        tpTrace.Text = GetLangName("tpTrace", "追溯");

                        reportViewer3.LocalReport.DisplayName = tpTrace.Text + strStamp;
                        reportViewer3.LocalReport.ReportPath = Veltevex.AssemblyDirectory + "/Forms/Reports/WorkOrderBatchTrace.rdlc";
                        reportViewer3.LocalReport.DataSources.Clear();
                        // The "Trace" source name must match the dataset in
                        // WorkOrderBatchTrace.rdlc.
                        reportViewer3.LocalReport.DataSources.Add(new ReportDataSource("Trace", dtTrace));
                        reportViewer3.SetDisplayMode(DisplayMode.PrintLayout);
                        reportViewer3.ZoomMode = ZoomMode.Percent;
                        reportViewer3.ZoomPercent = 100;

                        // Headings use their own keys (MaterialNo2, PartName2, WeighingValue2), so
                        // this tab's captions can be translated apart from the weighing tab's.
                        ReportParameter[] p3 ={
                                                          new ReportParameter( "PTitle",tpTrace.Text),
                                                          new ReportParameter("MaterialNo", GetLangName("MaterialNo2", "原料编号")),
                                                          new ReportParameter("PartName",  GetLangName("PartName2", "原料名称")),
                                                          new ReportParameter("WeighingValue",  GetLangName("WeighingValue2", "重量")),
                                                          new ReportParameter("MaterialBarcode",  GetLangName("MaterialBarcode", "原料条码")),
                                                          new ReportParameter("UnitBarcodeWeight", GetLangName("UnitBarcodeWeight", "条码重量")),
                                                          new ReportParameter("FeedinOP", GetLangName("FeedinOP", "入料人员")),
                                                          new ReportParameter("FeedinTime", GetLangName("FeedinTime", "入料时间")),
                                                          new ReportParameter("ExpirationDate", GetLangName("ExpirationDate", "质保期"))
                                                             };
                        reportViewer3.LocalReport.SetParameters(p3);
                        this.reportViewer3.RefreshReport();
                        break;
                    case "tpFormula":
                        tpFormula.Parent = tabControl1;
                        tpFormula.Text = GetLangName("tpFormula", "配方");

                        reportViewer4.LocalReport.DisplayName = tpFormula.Text + strStamp;
                        // This path is built from "/Reports/", not "/Forms/Reports/" like the
                        // other three tabs.
                        reportViewer4.LocalReport.ReportPath = Veltevex.AssemblyDirectory + "/Reports/WorkOrderBatchFormula.rdlc";
                        reportViewer4.LocalReport.DataSources.Clear();
                        reportViewer4.LocalReport.DataSources.Add(new ReportDataSource("Formula", dtFormula));
                        reportViewer4.SetDisplayMode(DisplayMode.PrintLayout);
                        reportViewer4.ZoomMode = ZoomMode.Percent;
                        reportViewer4.ZoomPercent = 100;

                        // Formula keys carry the suffixes 2 and 3 (ChannelNo2, MaterialNo3,
                        // PartName3) so they stay separate from the other tabs' entries in dtLang.
                        ReportParameter[] p4 = {
                                                          new ReportParameter( "PTitle",tpFormula.Text),
                                                          new ReportParameter("ChannelNo", GetLangName("ChannelNo2", "桶号")),
                                                          new ReportParameter("MaterialNo", GetLangName("MaterialNo3", "原料编号")),
                                                          new ReportParameter("PartName", GetLangName("PartName3", "原料名称")),
                                                          new ReportParameter("MaterialWeight", GetLangName("MaterialWeight", "重量")),
                                                          new ReportParameter("Speed2", GetLangName("Speed2", "二段速")),
                                                          new ReportParameter("Speed3", GetLangName("Speed3", "三段速")),
                                                          new ReportParameter("Inching", GetLangName("Inching", "寸动")),
                                                          new ReportParameter("DropDiff", GetLangName("DropDiff", "落差")),
                                                          new ReportParameter("Tolerance", GetLangName("Tolerance", "允差"))
                                                             };
                        reportViewer4.LocalReport.SetParameters(p4);
                        this.reportViewer4.RefreshReport();
                        break;
                    default:
                        break;
                }
            }
        }

        private void reportViewer1_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Builds a DataTable.Select filter on ControlName and returns the ControlText of the first
        /// matching row, or msg when no row matches. Example: "tpAlarm" with no row gives "异常记录".
        /// Several matching rows still yield only the first.
        /// </summary>
        private string GetLangName(string controlName, string msg)
        {
            DataRow[] rr = dtLang.Select("ControlName='" + controlName + "'");
            if (rr.Length == 0)
            {
                return msg;
            }
            else
            {
                return rr[0]["ControlText"].ToString();
            }
        }

        /// <summary>
        /// Never assigned in this class, so Dispose skips it and only base.Dispose runs.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tpWeighing;
        private System.Windows.Forms.TabPage tpAlarm;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        private System.Windows.Forms.TabPage tpTrace;
        private System.Windows.Forms.TabPage tpFormula;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer2;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer3;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer4;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Adds all four tab pages in designer order. The constructor detaches them again, and Load
        /// replaces the designer tab texts and the form title.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tpWeighing = new System.Windows.Forms.TabPage();
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.tpAlarm = new System.Windows.Forms.TabPage();
            this.reportViewer2 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.tpTrace = new System.Windows.Forms.TabPage();
            this.reportViewer3 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.tpFormula = new System.Windows.Forms.TabPage();
            this.reportViewer4 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.tabControl1.SuspendLayout();
            this.tpWeighing.SuspendLayout();
            this.tpAlarm.SuspendLayout();
            this.tpTrace.SuspendLayout();
            this.tpFormula.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tpWeighing);
            this.tabControl1.Controls.Add(this.tpAlarm);
            this.tabControl1.Controls.Add(this.tpTrace);
            this.tabControl1.Controls.Add(this.tpFormula);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.ItemSize = new System.Drawing.Size(50, 22);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(858, 558);
            this.tabControl1.TabIndex = 0;
            // 
            // tpWeighing
            // 
            this.tpWeighing.Controls.Add(this.reportViewer1);
            this.tpWeighing.Location = new System.Drawing.Point(4, 26);
            this.tpWeighing.Name = "tpWeighing";
            this.tpWeighing.Padding = new System.Windows.Forms.Padding(3);
            this.tpWeighing.Size = new System.Drawing.Size(850, 528);
            this.tpWeighing.TabIndex = 0;
            this.tpWeighing.Text = "称量";
            this.tpWeighing.UseVisualStyleBackColor = true;
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(3, 3);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.ServerReport.BearerToken = null;
            this.reportViewer1.Size = new System.Drawing.Size(844, 522);
            this.reportViewer1.TabIndex = 0;
            // 
            // tpAlarm
            // 
            this.tpAlarm.Controls.Add(this.reportViewer2);
            this.tpAlarm.Location = new System.Drawing.Point(4, 26);
            this.tpAlarm.Name = "tpAlarm";
            this.tpAlarm.Padding = new System.Windows.Forms.Padding(3);
            this.tpAlarm.Size = new System.Drawing.Size(850, 528);
            this.tpAlarm.TabIndex = 1;
            this.tpAlarm.Text = "报警";
            this.tpAlarm.UseVisualStyleBackColor = true;
            // 
            // reportViewer2
            // 
            this.reportViewer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer2.Location = new System.Drawing.Point(3, 3);
            this.reportViewer2.Name = "reportViewer2";
            this.reportViewer2.ServerReport.BearerToken = null;
            this.reportViewer2.Size = new System.Drawing.Size(844, 522);
            this.reportViewer2.TabIndex = 0;
            // 
            // tpTrace
            // 
            this.tpTrace.Controls.Add(this.reportViewer3);
            this.tpTrace.Location = new System.Drawing.Point(4, 26);
            this.tpTrace.Name = "tpTrace";
            this.tpTrace.Padding = new System.Windows.Forms.Padding(3);
            this.tpTrace.Size = new System.Drawing.Size(850, 528);
            this.tpTrace.TabIndex = 2;
            this.tpTrace.Text = "追溯";
            this.tpTrace.UseVisualStyleBackColor = true;
            // 
            // reportViewer3
            // 
            this.reportViewer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer3.Location = new System.Drawing.Point(3, 3);
            this.reportViewer3.Name = "reportViewer3";
            this.reportViewer3.ServerReport.BearerToken = null;
            this.reportViewer3.Size = new System.Drawing.Size(844, 522);
            this.reportViewer3.TabIndex = 0;
            // 
            // tpFormula
            // 
            this.tpFormula.Controls.Add(this.reportViewer4);
            this.tpFormula.Location = new System.Drawing.Point(4, 26);
            this.tpFormula.Name = "tpFormula";
            this.tpFormula.Padding = new System.Windows.Forms.Padding(3);
            this.tpFormula.Size = new System.Drawing.Size(850, 528);
            this.tpFormula.TabIndex = 3;
            this.tpFormula.Text = "配方";
            this.tpFormula.UseVisualStyleBackColor = true;
            // 
            // reportViewer4
            // 
            this.reportViewer4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer4.Location = new System.Drawing.Point(3, 3);
            this.reportViewer4.Name = "reportViewer4";
            this.reportViewer4.ServerReport.BearerToken = null;
            this.reportViewer4.Size = new System.Drawing.Size(844, 522);
            this.reportViewer4.TabIndex = 0;
            // 
            // frm_Rpt_RdlcReportBatchExport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(858, 558);
            this.Controls.Add(this.tabControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_Rpt_RdlcReportBatchExport";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "批次报表打印";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frm_Rpt_RdlcReportBatchExport_Load);
            this.tabControl1.ResumeLayout(false);
            this.tpWeighing.ResumeLayout(false);
            this.tpAlarm.ResumeLayout(false);
            this.tpTrace.ResumeLayout(false);
            this.tpFormula.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
