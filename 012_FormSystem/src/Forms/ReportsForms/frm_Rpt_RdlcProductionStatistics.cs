/*
 * Shows a production statistics report: the DataTable given to the constructor is bound to a fixed
 * RDLC file when the form loads. The load handler sets the window title, report file, data source,
 * viewer display options and eight report parameters, then renders. All visible text goes through
 * GetLangName, which pairs a lookup key with the Chinese text passed as its default.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using System.Linq;
using FormSystem.Common;

namespace FormSystem.Forms.ReportsForms
{
    public class frm_Rpt_RdlcProductionStatistics : Form
    {
        /// <summary>
        /// Rows for the report, kept from the constructor until the Load event binds them.
        /// </summary>
        private DataTable dtProStatis;
        private System.ComponentModel.IContainer components = null;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        public frm_Rpt_RdlcProductionStatistics(DataTable pDtProStatis)
        {
            InitializeComponent();
            dtProStatis = pDtProStatis;
        }


        private void frm_Rpt_RdlcProductionStatistics_Load(object sender, EventArgs e)
        {
            // The localized title is reused below as the report's display name and as the PTitle
            // parameter.
            this.Text = GetLangName("frm_Rpt_ProductionStatistics", "产量统计功能");
            // A 12-digit stamp that makes the report's display name differ each time the form
            // opens.
            string dtStr = DateTime.Now.ToString("yyMMddHHmmss");
            reportViewer1.LocalReport.DisplayName = this.Text + dtStr;
            reportViewer1.LocalReport.ReportPath = Veltevex.AssemblyDirectory + "/Reports/ProductionStatis.rdlc";
            reportViewer1.LocalReport.DataSources.Clear();
            // The name "ProductionStatis" has to match the dataset name inside the RDLC, or the
            // report's fields have no data.
            reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("ProductionStatis", dtProStatis));

            reportViewer1.Messages = new Common.ReportViewMessageClass();

            reportViewer1.SetDisplayMode(DisplayMode.PrintLayout);
            reportViewer1.ZoomMode = ZoomMode.Percent;
            reportViewer1.ZoomPercent = 100;

            // Every parameter carries a localized label, so the report's headings follow the
            // chosen language; the array length has to equal the number of parameters set below.
            Microsoft.Reporting.WinForms.ReportParameter[] festivityparameter = new Microsoft.Reporting.WinForms.ReportParameter[8];
            Microsoft.Reporting.WinForms.ReportParameter festivitydtl = new Microsoft.Reporting.WinForms.ReportParameter("PTitle", this.Text);
            festivityparameter[0] = festivitydtl;
            festivitydtl = new Microsoft.Reporting.WinForms.ReportParameter("FormulaCode", GetLangName("FormulaCode", "配方编号"));
            festivityparameter[1] = festivitydtl;
            festivitydtl = new Microsoft.Reporting.WinForms.ReportParameter("FormulaName", GetLangName("FormulaName", "配方名称"));
            festivityparameter[2] = festivitydtl;
            festivitydtl = new Microsoft.Reporting.WinForms.ReportParameter("FromTime", GetLangName("FromTime", "起始日期"));
            festivityparameter[3] = festivitydtl;
            festivitydtl = new Microsoft.Reporting.WinForms.ReportParameter("ToTime", GetLangName("ToTime", "终止日期"));
            festivityparameter[4] = festivitydtl;
            festivitydtl = new Microsoft.Reporting.WinForms.ReportParameter("TotalBatch", GetLangName("TotalBatch", "总计批次"));
            festivityparameter[5] = festivitydtl;
            festivitydtl = new Microsoft.Reporting.WinForms.ReportParameter("NGBatch", GetLangName("NGBatch", "不合格批次"));
            festivityparameter[6] = festivitydtl;
            festivitydtl = new Microsoft.Reporting.WinForms.ReportParameter("NGRate", GetLangName("NGRate", "不合格率(%)"));
            festivityparameter[7] = festivitydtl;
            // Parameters are set before RefreshReport so the first render already shows the
            // labels.
            reportViewer1.LocalReport.SetParameters(festivityparameter);
            reportViewer1.RefreshReport();
        }

        /// <summary>
        /// 获取多语言对应的值
        /// </summary>
        /// <param name="controlName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        string GetLangName(string controlName, string msg)
        {
            // Takes the WordCode of the first mapping whose ControlName matches, or null if none
            // matches, and passes it to GetWordByCode with the default text.
            return Common.Veltevex.GetWordByCode(Common.Veltevex.listWordLangMapping.Where(w => w.ControlName == controlName).Select(s => s.WordCode).FirstOrDefault(), msg);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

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
            this.reportViewer1.TabIndex = 1;
            // 
            // frm_Rpt_RdlcProductionStatistics
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(858, 558);
            this.Controls.Add(this.reportViewer1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_Rpt_RdlcProductionStatistics";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frm_Rpt_RdlcProductionStatistics";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frm_Rpt_RdlcProductionStatistics_Load);
            this.ResumeLayout(false);
        }
    }
}
