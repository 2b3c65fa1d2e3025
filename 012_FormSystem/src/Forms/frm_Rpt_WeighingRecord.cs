/*
 * Shows weighing records as a grid with one row per record and one column per material, plus a
 * totals row, filtered by work order, formula code, formula name and a time range. The range comes
 * from a preset day count or from a shift's start and end minute offsets added to the chosen start
 * day. On load the date presets and shifts are bound, and the first query runs once the form is
 * shown. A query stores the result set in dsRpt, builds the totals row, colours weighing errors
 * red and adds channel numbers to material headers. Print reuses the grid and dsRpt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FormSystem.BLL;
using FormSystem.Common;
using RedisService;
using System.Data;
using System.ComponentModel.Composition;
using System.Configuration;
using ComponentParts;

namespace FormSystem.Forms
{
    [Export(typeof(ComponentParts.IFormManageCompose))]
    [System.ComponentModel.Composition.ExportMetadata("name", "M013")]
    public partial class frm_Rpt_WeighingRecord : FrmTemp.FrmTemp
    {
        /// <summary>
        /// Fixed columns left out of the totals row; every other column of the result is summed as
        /// a material weight.
        /// </summary>
        private String[] SelectColumn;
        /// <summary>
        /// Last query result, shared by the query and print handlers: table 0 maps MaterialNo to
        /// ChannelNo, table 1 holds the grid rows.
        /// </summary>
        private DataSet dsRpt = new DataSet();
        /// <summary>
        /// Shift rows (id, ShiftName, StartTimeMinutes, EndTimeMinutes) looked up when a shift is
        /// picked.
        /// </summary>
        private DataTable dtShiftEntry;
        private Int32 cmbShiftEntryValue;
        /// <summary>
        /// Midnight of the start day; shift minute offsets are added to it, so it must not pick up
        /// a shifted time.
        /// </summary>
        DateTime dtpFromDate;
        /// <summary>
        /// Skips the query on the first date-range selection, which binding raises during Load, so
        /// that only the Shown handler runs the first query.
        /// </summary>
        private bool _flagIsFirstQuery = true;
        public frm_Rpt_WeighingRecord()
        {
            InitializeComponent();
        }
        /// <summary>
        /// MEF uses this constructor and passes in the config, login user and language tables that
        /// the base form uses.
        /// </summary>
        [ImportingConstructor]
        public frm_Rpt_WeighingRecord
           ([Import("SystemConfig")]Dictionary<string, string> systemConfig,
           [Import("LoginUser")]Dictionary<string, string> loginUser,
           [Import("Languages")]Dictionary<string, Hashtable> languages)
        {
            InitializeComponent();
            this.systemConfig = systemConfig;
            this.loginUser = loginUser;
            languageDic = languages;
        }
        private void frm_Rpt_WeighingRecord_Load(object sender, EventArgs e)
        {
            try
            {
                // Set before any query, because the totals loop reads it.
                SelectColumn = new String[] { "WorkOrderNo", "FormulaCode", "Batch", "WeighTime", "EPN","IsCheckingError","FormulaName" };
                fromInitialize();
                SetLanguage();
                bindCB();
                BindShiftEntry();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.User);
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>  
        /// 绑定日期选择  
        /// </summary>  
        private void bindCB()
        {
            try
            {
                // DisplayMember and ValueMember are set before DataSource, so SelectedValue is
                // already the WordCode when the binding raises SelectedIndexChanged.
                B_WordBank wordB = new B_WordBank();
                this.cbDateRange.DisplayMember = "WordName";
                this.cbDateRange.ValueMember = "WordCode";
                DataTable dt = wordB.GetWords("DateRange", 3, null);
                this.cbDateRange.DataSource = dt;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public void BindShiftEntry()
        {
            try
            {
                // DataSource is set before the members here, so the first SelectedValueChanged can
                // carry a DataRowView instead of an int; the shift handler checks the type.
                dtShiftEntry = new B_Rpt_WeighingRecord().GetShiftEntryByDate();
                cmbShiftEntry.DataSource = dtShiftEntry;
                cmbShiftEntry.DisplayMember = "ShiftName";
                cmbShiftEntry.ValueMember = "id";
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.User);
                MessageBox.Show(ex.Message);
            }
        }
        /// 查询  

        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        /// 
        private void btnQuery_Click(object sender, EventArgs e)
        {
            try
            {
                // Disabled while the query runs and enabled again on both the success path and the
                // error path.
                btnQuery.Enabled = false;
                string sWo = txtWorkOrderNo.Text.Trim();
                DateTime dtF = dtpFrom.Value;
                DateTime dtT = dtpTo.Value;
                string sFc = txtFormulaCode.Text.Trim();
                string sFn = txtFormulaName.Text.Trim();
                B_Rpt_WeighingRecord br = new B_Rpt_WeighingRecord();
                // The fetch runs inside the waiting box's delegate; the code below reads dsRpt
                // straight after the constructor returns.
                new frmWaitingBox(delegate (object obj, EventArgs args)
                {
                    
                    dsRpt = br.GetWeighingRecord2(sWo, dtF, dtT, sFc, sFn);
                });

                string Nuit = "(g)";
                DataTable dt = dsRpt.Tables[0];
                // Cloned structure plus imported rows, so the totals row is added to a copy and
                // dsRpt.Tables[1] is left unchanged.
                DataTable ChannelNo = dsRpt.Tables[1].Clone();
                for (int i = 0; i < dsRpt.Tables[1].Rows.Count; i++)
                {
                    ChannelNo.ImportRow(dsRpt.Tables[1].Rows[i]);
                }
                DataRow dw = ChannelNo.NewRow();
                foreach (DataColumn dc in ChannelNo.Columns)
                {
                    // Sums each material column over the data rows. Two rows holding 12.5 and 7.5
                    // give 20 in the totals row.
                    if (!SelectColumn.Contains(dc.ColumnName))
                    {
                        double sum = 0;
                        for (int i = 0; i < ChannelNo.Rows.Count; i++)
                        {
                            sum += Convert.ToDouble(ChannelNo.Rows[i][dc.ColumnName]);
                        }
                        dw[dc.ColumnName] = sum;
                    }
                }
                // With no data rows, the grid is bound to an empty table with no totals row.
                if (ChannelNo.Rows.Count > 0)
                {
                    dw["WorkOrderNo"] = Veltevex.GetWordByCode("W0529", "Total");
                    ChannelNo.Rows.Add(dw);
                }
                // Clearing the source first makes the grid rebind even when a table is already
                // attached, which raises DataSourceChanged to bold the new last row.
                dgvWeighing.DataSource = null;
                dgvWeighing.DataSource = ChannelNo;
                // 隐藏FormulaName列
                int indexFormulaName = 4;
                // Positions are looked up by name, with fixed fallbacks if a column is absent.
                if (dgvWeighing.Columns["FormulaName"] != null)
                {
                    indexFormulaName = dgvWeighing.Columns["FormulaName"].Index;
                }
                dgvWeighing.Columns[indexFormulaName].Visible = false;
                // Position of WeighTime; the header loop below starts there.
                int index = 3;
                if(dgvWeighing.Columns["WeighTime"] != null)
                {
                    index = dgvWeighing.Columns["WeighTime"].Index;
                }
                int indexEPN = 4;
                if (dgvWeighing.Columns["EPN"] != null)
                {
                    indexEPN = dgvWeighing.Columns["EPN"].Index;
                }
                // 隐藏EPN列
                dgvWeighing.Columns[indexEPN].Visible = false;
                // Re-applies translated headers to the freshly generated columns before the
                // channel prefixes are added.
                SetLanguage();
                for (int i = 0; i < dgvWeighing.Rows.Count; i++)
                {
                    // EPN holds the name of the material column where the weighing went wrong. The
                    // totals row never sets EPN, so its empty value is skipped.
                    if (!string.IsNullOrWhiteSpace(dgvWeighing.Rows[i].Cells["EPN"].Value.ToString().Trim()))
                    {
                        // 计算出错料号的列的索引
                        int indexERR = 0;
                        // If no column matches, indexERR stays 0 and the whole row turns red.
                        for (int j = indexEPN; j < dgvWeighing.Columns.Count; j++)
                        {
                            if (dgvWeighing.Columns[j].Name == dgvWeighing.Rows[i].Cells["EPN"].Value.ToString())
                            {
                                indexERR = j;
                                break;
                            }
                        }
                        // 将称量异常的单元格的字体改为红色
                        for (int j = indexERR; j < dgvWeighing.Columns.Count; j++)
                        {
                            // Colours the error cell and every column after it, and the matching
                            // totals-row cells too.
                            dgvWeighing[j, i].Style.ForeColor = Color.Red;
                            // 将合计行的字体也改为红色
                            dgvWeighing[j, dgvWeighing.Rows.Count - 1].Style.ForeColor = Color.Red;
                        }
                    }
                }
                DataView dv = new DataView(dt);
                for (int i = index; i < dgvWeighing.Columns.Count; i++)//物料编码列
                {
                    // Relabels the totals column with the translated word.
                    if(dgvWeighing.Columns[i].Name == "Total")
                    {   //合计
                        dgvWeighing.Columns[i].HeaderText = Veltevex.GetWordByCode("W0529", "Total");
                        dgvWeighing.Columns[i].HeaderText = dgvWeighing.Columns[i].HeaderText.Replace("(g)", Nuit);
                    }
                    if(dgvWeighing.Columns[i].HeaderText == "WeighTime")
                    {
                        dgvWeighing.Columns[i].HeaderText = Veltevex.GetWordByCode("W0142", "称量时间"); 
                    }
                    // The header text is taken as a material number; single quotes are doubled so
                    // the text stays valid inside the RowFilter string literal.
                    dv.RowFilter = "MaterialNo = '"+ dgvWeighing.Columns[i].HeaderText.Replace("'", "''") + "'"; 
                    //查询通道编号
                    if (dv.Count > 0)
                    {
                        // The length is compared with index, the WeighTime position, and Substring
                        // drops the first three characters. For ChannelNo "ABC07" and header "M1"
                        // this gives "[07]M1(g)".
                        if(dv[0]["ChannelNo"].ToString().Length >= index)
                        {
                            dgvWeighing.Columns[i].HeaderText = "[" + dv[0]["ChannelNo"].ToString().Substring(3) + "]" + dgvWeighing.Columns[i].HeaderText + Nuit;
                        }
                        else
                        {
                            // A material with a short channel code only gets the unit suffix.
                            dgvWeighing.Columns[i].HeaderText = dgvWeighing.Columns[i].HeaderText + Nuit;
                        }
                    }
                }
                btnQuery.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                btnQuery.Enabled = true;
            }
        }
        /// <summary>  
        /// 日期选择改变时更新日期范围  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void cbDateRange_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbDateRange.SelectedValue == null)
                return;
            // The preset value is a day count. The range runs from midnight (count - 1) days ago
            // to 23:59:59 today, so 1 means today only and 3 means today and the two days before.
            Int32 limitday = Int32.Parse(cbDateRange.SelectedValue.ToString());

            dtpFrom.Value = DateTime.Now.AddDays(-(limitday - 1)).Date;
            dtpTo.Value = DateTime.Now.AddDays(1).Date.AddSeconds(-1);

            if (_flagIsFirstQuery)
            {
                _flagIsFirstQuery = false;
            }
            else
            {
                // After the first selection, each change of preset queries at once.
                btnQuery_Click(null, null);
            }
        }
        //按钮 导出  
        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                // Timestamp that keeps file names unique per second.
                String exportTime = DateTime.Now.ToString("yyMMddHHmmss");
                DataTable tbl = new FormSystem.BLL.B_Common().GetDgvToTable(dgvWeighing);
                if (tbl.Rows.Count > 0)
                {
                    // Walks the columns backwards so removing one does not shift the columns still
                    // to visit. Visible columns keep their grid header as caption and hidden ones
                    // are dropped.
                    for (int i = tbl.Columns.Count; i > 0; i--)
                    {
                        DataColumn dc = tbl.Columns[i - 1];
                        if (dgvWeighing.Columns.Contains(dc.ColumnName) && dgvWeighing.Columns[dc.ColumnName].Visible)
                        {
                            dc.Caption = dgvWeighing.Columns[dc.ColumnName].HeaderText;
                        }
                        else
                        {
                            tbl.Columns.Remove(dc);
                        }
                    }
                    CSVFileHelper csv = new CSVFileHelper();
                    // The file goes to the Export folder under the WorkOrderCompletionPath setting
                    // and is named after the form title plus the timestamp.
                    String filePath = ConfigurationManager.AppSettings["WorkOrderCompletionPath"].ToString() + "\\Export\\" + this.Text + exportTime + ".csv";
                    csv.SaveCSV_EncodingDefault(tbl, filePath);
                    MessageBox.Show(Veltevex.GetWordByCode("W0140", "执行成功"));
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void dgvWeighing_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            // Numbers the row headers from 1, totals row included.
            e.Row.HeaderCell.Value = (e.Row.Index + 1).ToString();
        }
        private void frm_Rpt_WeighingRecord_Shown(object sender, EventArgs e)
        {
            try
            {
                // Runs the first query after the form appears, so the waiting box has a visible
                // owner and the date preset has already set the range.
                btnQuery_Click(null, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// 开始时间选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dtpFrom_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Keeps only the date part, so a later shift selection adds its offsets from
                // midnight.
                dtpFromDate = Convert.ToDateTime(dtpFrom.Value.ToString("yyyy-MM-dd"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 班别selectValueChanged事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbShiftEntry_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Detached while the pickers are changed, so setting dtpFrom to the shift start
                // does not overwrite dtpFromDate. Repeated shift choices then all count from the
                // same day.
                dtpFrom.ValueChanged -= new EventHandler(dtpFrom_ValueChanged);
                // Binding can pass a non-int SelectedValue, and id 0 is treated as no shift; both
                // leave the range unchanged.
                if (dtShiftEntry.Rows.Count > 0 && cmbShiftEntry.SelectedValue.GetType() == typeof(int) && cmbShiftEntry.SelectedValue.ToString() != "0")
                {
                    cmbShiftEntryValue = Convert.ToInt32(cmbShiftEntry.SelectedValue.ToString());
                    var q = dtShiftEntry.AsEnumerable().Where(row => row.Field<Int32>("id") == cmbShiftEntryValue);
                    if (q != null)
                    {
                        if (q.ToList().Count > 0)
                        {
                            Int32 BeginTime = 0;
                            // Offsets are minutes from midnight of dtpFromDate. Start 480 and end
                            // 1200 give 08:00 to 20:00 on that day.
                            BeginTime = q.FirstOrDefault().Field<Int32>("StartTimeMinutes");
                            Int32 EndTime = 0;
                            EndTime = q.FirstOrDefault().Field<Int32>("EndTimeMinutes");
                            dtpFrom.Value = dtpFromDate.AddMinutes(BeginTime);
                            dtpTo.Value = dtpFromDate.AddMinutes(EndTime);
                        }
                    }
                }
                dtpFrom.ValueChanged += new EventHandler(dtpFrom_ValueChanged);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 打印按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                DateTime.Now.ToString("yyMMddHHmmss");
                // Builds the table from the grid, totals row included, so the printout matches
                // what is on screen.
                DataTable tbl = new B_Common().GetDgvToTable(dgvWeighing);
                // 判断是否有数据可打印
                if (tbl.Rows.Count <= 0)
                {
                    MessageBox.Show(Veltevex.GetWordByCode("W0850", "缺少可打印的数据"));
                    return;
                }
                // 打印列替换中文表头
                for (int i = tbl.Columns.Count; i > 0; i--)
                {
                    DataColumn dc = tbl.Columns[i - 1];
                    if (dgvWeighing.Columns.Contains(dc.ColumnName) && dgvWeighing.Columns[dc.ColumnName].Visible)
                    {
                        dc.Caption = dgvWeighing.Columns[dc.ColumnName].HeaderText;
                    }
                }
                // Passes the grid table and the material-to-channel table from the last query to
                // the report form, shown modally.
                frm_Rpt_RdlcWeighingRecordExport frm = new frm_Rpt_RdlcWeighingRecordExport(tbl, dsRpt.Tables[0]);
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// DataSource改变后事情件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvWeighing_DataSourceChanged(object sender, EventArgs e)
        {
            try
            {
                // 最后一行字体加粗
                if (this.dgvWeighing.Rows.Count > 0)
                {
                    // The last row is the totals row whenever the query returned data, so it is
                    // shown in bold.
                    this.dgvWeighing.Rows[this.dgvWeighing.Rows.Count - 1].DefaultCellStyle.Font = new Font("宋体", 9, FontStyle.Bold);
                }

                // 最后一列字体加粗
                if (this.dgvWeighing.Columns.Count > 0)
                {
                    // The last generated column is also bolded; errors from styling are ignored so
                    // a rebind is never blocked.
                    this.dgvWeighing.Columns[this.dgvWeighing.Columns.Count - 1].DefaultCellStyle.Font = new Font("宋体", 9, FontStyle.Bold);
                }
            }
            catch
            {

            }
        }
    }
}
