/*
 * Shows one batch weighing-barcode report in a single ReportViewer bound to a DataTable passed to
 * the constructor. On load, the form sets its title from the translation lookup and binds
 * WeighingBarcode.rdlc to that table. It then passes localized column headings as report
 * parameters and renders.
 */
using FormSystem.Common;
using FrmTemp;
using Microsoft.Reporting.WinForms;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace FormSystem.Forms
{
    /// <summary>
    /// A single-report form with one viewer filling the client area.
    /// </summary>
    public class frm_Rpt_RdlcWeighingBarcodeExport : Form
    {
        /// <summary>
        /// Only data source of the report. The parameterless designer constructor leaves it unset.
        /// </summary>
        private DataTable dtWeighing;

        public frm_Rpt_RdlcWeighingBarcodeExport()
        {
            InitializeComponent();
        }

        public frm_Rpt_RdlcWeighingBarcodeExport(DataTable pDtWeighing)
        {
            InitializeComponent();
            dtWeighing = pDtWeighing;
        }

        /// <summary>
        /// Order matters: the title is translated first because it feeds both DisplayName and the
        /// PTitle parameter.
        /// </summary>
        private void frm_Rpt_RdlcWeighingBarcodeExport_Load(object sender, EventArgs e)
        {
            Text = GetLangName("frm_WeighingBarcode", "批次称量追溯");
            // Timestamp from year to second in twelve digits, making the default export file name
            // unique for each run.
            string strStamp = DateTime.Now.ToString("yyMMddHHmmss");
            reportViewer1.LocalReport.DisplayName = this.Text + strStamp;
            reportViewer1.LocalReport.ReportPath =Veltevex.AssemblyDirectory + "/Reports/WeighingBarcode.rdlc";
            reportViewer1.LocalReport.DataSources.Clear();
            // "WeighingBarcodeE" must match the dataset name declared in WeighingBarcode.rdlc.
            reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("WeighingBarcodeE", dtWeighing));

            // Replaces the viewer's built-in toolbar and UI texts with those supplied by
            // ReportViewMessageClass.
            this.reportViewer1.Messages = new ReportViewMessageClass();
            this.reportViewer1.SetDisplayMode(DisplayMode.PrintLayout);
            this.reportViewer1.ZoomMode = ZoomMode.Percent;
            this.reportViewer1.ZoomPercent = 100;

            // Parameter names must match those declared in the .rdlc. Each value is a translated
            // column heading that falls back to its default text.
            ReportParameter[] p1 ={
                                                          new ReportParameter( "PTitle",this.Text),
                                                          new ReportParameter("WorkOrderNo", GetLangName("WorkOrderNo", "工单号")),
                                                          new ReportParameter("Batch", GetLangName("Batch", "批次")),
                                                          new ReportParameter("BatchWeight", GetLangName("BatchWeight", "批次重量")),
                                                          new ReportParameter("Barcode", GetLangName("Barcode", "批次条码")),
                                                          new ReportParameter("MaterialNo", GetLangName("MaterialNo", "原料编号")),
                                                          new ReportParameter("WeighingValue", GetLangName("WeighingValue", "称量重量")),
                                                          new ReportParameter("MaterialBarcode", GetLangName("MaterialBarcode", "原料条码")),
                                                          new ReportParameter("CreateTime", GetLangName("CreateTime", "称量时间"))
                                                     };
            // Set after ReportPath so the parameters apply to the loaded definition. RefreshReport
            // then renders.
            reportViewer1.LocalReport.SetParameters(p1);

            this.reportViewer1.RefreshReport();
        }
        /// <summary>
        /// 获取多语言描述
        /// </summary>
        private string GetLangName(string controlName, string msg)
        {
            // Takes the WordCode of the first mapping whose ControlName matches. When none
            // matches, a null code is passed to Veltevex.GetWordByCode together with the default text.
            return Veltevex.GetWordByCode(Veltevex.listWordLangMapping.Where(w => w.ControlName == controlName).Select(s => s.WordCode).FirstOrDefault(), msg);

        }

        /// <summary>
        /// Never assigned here, so Dispose disposes only the base form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;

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
        /// Docks the viewer to fill the form. Load overwrites the designer title with the
        /// translated one.
        /// </summary>
        private void InitializeComponent()
        {
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.ServerReport.BearerToken = null;
            this.reportViewer1.Size = new System.Drawing.Size(858, 558);
            this.reportViewer1.TabIndex = 0;
            // 
            // frm_Rpt_RdlcWeighingBarcodeExport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(858, 558);
            this.Controls.Add(this.reportViewer1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_Rpt_RdlcWeighingBarcodeExport";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "批次称量追溯";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frm_Rpt_RdlcWeighingBarcodeExport_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
