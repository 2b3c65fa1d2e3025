/*
 * Shows a work order and its formula details in the WorkOrder.rdlc local report in print layout.
 * On load it binds the two tables as the WorkOrder and Formula data sources. It then turns each
 * non-empty property of the parameter model into a report parameter of the same name and sets
 * localized label parameters from the word bank. Any failure is shown in a message box with the
 * full exception text.
 */
using FormSystem.BLL;
using FormSystem.Common;
using FormSystem.Model;
using Microsoft.Reporting.WinForms;
using System;
using System.Data;
using System.Windows.Forms;

namespace FormSystem.Forms
{
    public partial class frm_Rpt_RdlcWorkOrder : Form
    {
        /// <summary>
        /// 工单数据
        /// </summary>
        DataTable dtWorkOrder;
        /// <summary>
        /// 配方明细
        /// </summary>
        DataTable dtFormula;

        RdlcParametersWOModel rdlcParameters;
        B_WordBank bw = new B_WordBank();

        /// <summary>
        /// 工单
        /// </summary>
        public frm_Rpt_RdlcWorkOrder()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 工单
        /// </summary>
        /// <param name="pDtWorkOrder">工单数据</param>
        /// <param name="pDtFormula">配方明细</param>
        /// <param name="pRdlcParameters">报表参数</param>
        public frm_Rpt_RdlcWorkOrder(DataTable pDtWorkOrder, DataTable pDtFormula, RdlcParametersWOModel pRdlcParameters)
        {
            InitializeComponent();
            dtWorkOrder = pDtWorkOrder;
            dtFormula = pDtFormula;
            rdlcParameters = pRdlcParameters;
        }

        private void frm_Rpt_RdlcWorkOrder_Load(object sender, EventArgs e)
        {
            try
            {
                this.reportViewer1.LocalReport.ReportPath = Veltevex.AssemblyDirectory + "/Reports/WorkOrder.rdlc";
                this.reportViewer1.LocalReport.DataSources.Clear();
                this.reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("WorkOrder", dtWorkOrder));
                this.reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Formula", dtFormula));
                this.reportViewer1.Messages = new ReportViewMessageClass();
                this.reportViewer1.SetDisplayMode(DisplayMode.PrintLayout);
                this.reportViewer1.ZoomMode = ZoomMode.Percent;
                this.reportViewer1.ZoomPercent = 100;

                // Property names of RdlcParametersWOModel must match parameter names in
                // WorkOrder.rdlc. Null values and values whose text is empty are skipped, so those
                // parameters keep whatever the report itself supplies.
                var t = rdlcParameters.GetType();
                object obj = null;
                string objStr = "";
                string objName = "";
                ReportParameter reportParam = null;
                foreach (var pi in t.GetProperties())
                {
                    obj = pi.GetValue(rdlcParameters, null);
                    objName = pi.Name;
                    objStr = obj == null ? "" : obj.ToString();
                    if (objStr != "")
                    {
                        reportParam = new ReportParameter(objName, objStr);
                        this.reportViewer1.LocalReport.SetParameters(reportParam);
                    }
                }

                // Each word-bank row for rdlc_WorkOrder sets the parameter named by ControlName to
                // ControlText. These rows are applied after the model values, so when a name
                // appears in both, the word-bank text is the one that stays.
                var t1 = bw.GetMultiLanguageWords("rdlc_WorkOrder");
                if (t1 != null)
                {
                    foreach (DataRow dr in t1.Rows)
                    {
                        reportParam = new ReportParameter(dr["ControlName"].ToString(), dr["ControlText"].ToString());
                        this.reportViewer1.LocalReport.SetParameters(reportParam);
                    }
                }

                this.reportViewer1.RefreshReport();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
