/*
 * Shows the operation log DataTable through the fixed OperationLog.rdlc report in print layout. On
 * Load, GetLangName supplies the window title and five column header texts, which go to the report
 * as parameters, while the table is bound as data source "OperationLog".
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using FormSystem.Common;

namespace FormSystem.Forms
{
    /// <summary>
    /// 操作日志
    /// </summary>
    public partial class frm_Rpt_RdlcOperationLog : Form
    {
        /// <summary>
        /// 操作日志
        /// </summary>
        public frm_Rpt_RdlcOperationLog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 操作日志
        /// </summary>
        /// <param name="pDtOperationLog"></param>
        public frm_Rpt_RdlcOperationLog(DataTable pDtOperationLog)
        {
            InitializeComponent();
            // Load binds this table directly, and only this constructor sets it.
            dtOperationLog = pDtOperationLog;
        }

        private DataTable dtOperationLog;
        private void frm_Rpt_RdlcOperationLog_Load(object sender, EventArgs e)
        {
            this.Text = GetLangName("frm_Rpt_OperationLog", "操作日志查询");

            string vNow = DateTime.Now.ToString("yyMMddHHmmss");

            #region ReportViewer相关
            // The title plus a twelve-digit yyMMddHHmmss timestamp becomes the display name the
            // viewer uses for exported files.
            this.reportViewer1.LocalReport.DisplayName = this.Text + vNow;
            this.reportViewer1.LocalReport.ReportPath = $@"{Veltevex.AssemblyDirectory}/Reports/OperationLog.rdlc";
            this.reportViewer1.LocalReport.DataSources.Clear();
            // The name must match the dataset name inside OperationLog.rdlc.
            this.reportViewer1.LocalReport.DataSources.Add(new ReportDataSource() { Name = "OperationLog", Value = dtOperationLog });
            this.reportViewer1.Messages = new Common.ReportViewMessageClass();
            this.reportViewer1.SetDisplayMode(DisplayMode.PrintLayout);
            this.reportViewer1.ZoomMode = ZoomMode.Percent;
            this.reportViewer1.ZoomPercent = 100;

            // Header labels are passed as parameters rather than fixed in the report, so each
            // follows the language mapping and falls back to the Chinese default given here.
            ReportParameter[] param = new ReportParameter[] {
                new ReportParameter("PTitle", this.Text),
                new ReportParameter("OperatingForm", GetLangName("OperatingForm", "操作内容")),
                new ReportParameter("OperatingType", GetLangName("OperatingType", "操作功能")),
                new ReportParameter("Field", GetLangName("Field", "内容详细")),
                new ReportParameter("Operator", GetLangName("Operator", "操作人员")),
                new ReportParameter("OperatingTime", GetLangName("OperatingTime", "操作时间"))
            };
            this.reportViewer1.LocalReport.SetParameters(param);
            this.reportViewer1.RefreshReport();
            #endregion
        }

        /// <summary>
        /// 获取语系文
        /// </summary>
        /// <param name="controlName">控件名称</param>
        /// <param name="msg">默认值</param>
        /// <returns></returns>
        private string GetLangName(string controlName, string msg)
        {
            // Takes the first word code mapped to controlName, or null when none is mapped, and
            // passes msg along as the default.
            return Veltevex.GetWordByCode(
                Veltevex.listWordLangMapping
                .Where(w => w.ControlName == controlName)
                .Select(s => s.WordCode)
                .FirstOrDefault(), msg);
        }
    }
}
