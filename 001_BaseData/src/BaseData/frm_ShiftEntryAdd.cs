/*
 * Adds one time entry to the shift passed in, with a name, start and end clock times, a next-day
 * flag and a group. On load the form shows the shift number, binds the groups to the combo and
 * caches the shift's existing entries in dtShiftEntry. ShiftEntryInfoCheck tests the name, the
 * time range and the group against that cache; ShiftTimeCheck turns the times into minutes and
 * tests them for overlap and for the total span. A save that passes builds a ShiftsEntryModel with
 * those minute values, inserts it through B_Shifts, raises EndAddShiftEntry and reloads the cache
 * so the next entry is checked against this one.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace BaseData
{
    public partial class frm_ShiftEntryAdd : FrmTemp
    {
        private FormSystem.BLL.B_Shifts bm = new FormSystem.BLL.B_Shifts();
        private FormSystem.BLL.B_Groups b_Groups = new FormSystem.BLL.B_Groups();
        private FormSystem.Model.ShiftsModel sm = new FormSystem.Model.ShiftsModel();
        private FormSystem.Model.ShiftsEntryModel sem = new FormSystem.Model.ShiftsEntryModel();

        /// <summary>
        /// Must be reloaded after each insert, or the overlap and group checks would miss the new
        /// row.
        /// </summary>
        private DataTable dtShiftEntry = new DataTable();  //班别明细

        public event PopEventArgs EndAddShiftEntry;
        public delegate void PopEventArgs();

        /// <summary>
        /// sm supplies the ShiftNo shown on the form and the GUID used to read and add entries.
        /// </summary>
        public frm_ShiftEntryAdd(FormSystem.Model.ShiftsModel _sm, string language)
        {
            InitializeComponent();
            this.sm = _sm;
            base.FrmLanguage = language;
            FormSystem.Common.Veltevex.Language = language;
        }

        /// <summary>
        /// Leaves sm as a fresh empty model and sets no language, so Load shows that model's
        /// ShiftNo and queries entries by its GUID.
        /// </summary>
        public frm_ShiftEntryAdd()
        {
            InitializeComponent();
        }

        private void frm_ShiftEntryAdd_Load(object sender, EventArgs e)
        {
            try
            {
                txtShiftNo.Text = sm.ShiftNo;
                // Replaces the designer value; only hours and minutes are shown and later parsed.
                dtpStartTime.Value = System.DateTime.Now;
                dtpEndTime.Value = System.DateTime.Now;

                DataTable dtGroups = b_Groups.GetGroups();
                cmbGroups.DisplayMember = "GroupNo";
                cmbGroups.ValueMember = "GroupNo";
                // SelectedValue yields the GroupNo column of the selected row.
                cmbGroups.DataSource = dtGroups;

                GetShiftEntry();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 保存按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                int StartTimeMi = 0;
                int EndTimeMi = 0;
                // The minute values are filled through the ref parameters passed on to
                // ShiftTimeCheck; a non-blank message means the save stops.
                string message = ShiftEntryInfoCheck(ref StartTimeMi, ref EndTimeMi);
                if (!string.IsNullOrWhiteSpace(message))
                {
                    MessageBox.Show(message);
                    return;
                }


                // A new model on each save keeps values from the previous entry out of this one.
                sem = new FormSystem.Model.ShiftsEntryModel();
                sem.ShiftGuid = sm.GUID;
                sem.ShiftName = txtShiftName.Text.Trim();
                // The picker text in HH:mm is stored as is, while the minute fields hold the
                // values after the next-day adjustment.
                sem.StartTime = dtpStartTime.Text;
                sem.EndTime = dtpEndTime.Text;
                sem.StartTimeMinutes = StartTimeMi;
                sem.EndTimeMinutes = EndTimeMi;
                sem.IsMorrow = chkIsMorrow.Checked;
                // ShiftEntryInfoCheck has already rejected a null SelectedValue, so ToString is
                // safe to call here.
                sem.GroupNo = cmbGroups.SelectedValue.ToString();
               
                bm.AddShiftEntry(sem);

                if (this.EndAddShiftEntry != null)
                {
                    this.EndAddShiftEntry();
                }

                // Only the name is cleared; the times, the next-day flag and the group stay as
                // they are for the next entry.
                this.txtShiftName.Clear();
                this.txtShiftName.Focus();

                this.GetShiftEntry();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 保存按鈕前檢查項目
        /// </summary>
        /// <returns></returns>
        public string ShiftEntryInfoCheck(ref int StartTimeMi, ref int EndTimeMi)
        {
            // Checks run in order and return the first failing message, with focus moved to the
            // control at fault; an empty string means every check passed.
            string message = string.Empty;
            try
            {
                // Names are checked for duplicates only within this shift's GUID.
                if (string.IsNullOrWhiteSpace(txtShiftName.Text.Trim()))
                {
                    string tmpMessage = FormSystem.Common.Veltevex.GetWordByCode("W0801") ?? "请输入{0}";
                    message = string.Format(tmpMessage, lblShiftName.Text);
                    txtShiftName.Focus();
                    txtShiftName.SelectAll();
                    return message;
                }
                else if (bm.isShiftNameExisting(sm.GUID, txtShiftName.Text.Trim()))
                {
                    string tmpMessage = FormSystem.Common.Veltevex.GetWordByCode("W0802") ?? "该{0}已存在,无法重复增加!";
                    message = string.Format(tmpMessage, lblShiftName.Text);
                    txtShiftName.Focus();
                    txtShiftName.SelectAll();
                    return message;
                }

                // Checked against the cached entries; this call also fills the ref minute values
                // used by the save.
                message = ShiftTimeCheck(dtShiftEntry, dtpStartTime.Text, dtpEndTime.Text, ref StartTimeMi, ref EndTimeMi,chkIsMorrow.Checked);
                if (!string.IsNullOrWhiteSpace(message))
                {
                    return message;
                }
                
                if (cmbGroups.SelectedValue == null)
                {
                    string tmpMessage = FormSystem.Common.Veltevex.GetWordByCode("W0801") ?? "请输入{0}";
                    message = string.Format(tmpMessage, lblGroups.Text);
                    cmbGroups.Focus();
                    return message;
                }

                // Each group may appear in only one entry of this shift; string.Equals compares
                // exactly and is case-sensitive.
                EnumerableRowCollection<DataRow> dr_tmp = dtShiftEntry.AsEnumerable().Where(q => q.Field<string>("GroupNo").Equals(cmbGroups.SelectedValue.ToString()));
                if (dr_tmp != null && dr_tmp.ToList().Count > 0)
                {
                    string tmpMessage = FormSystem.Common.Veltevex.GetWordByCode("W0802") ?? "该{0}已存在,无法重复增加!";
                    message = string.Format(tmpMessage, cmbGroups.SelectedValue.ToString());
                    cmbGroups.Focus();
                    return message;
                }
            }
            catch
            {
                throw;
            }

            return message;
        }

        /// <summary>
        /// 班次时间验证
        /// </summary>
        /// <param name="dtShiftEntrys"></param>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// <returns></returns>
        public string ShiftTimeCheck(DataTable dtShiftEntrys, string StartTime, string EndTime, ref int StartTimeMi, ref int EndTimeMi,bool IsMorrow)
        {
            this.SetLanguage();


            string message = string.Empty;
            try
            {
                // The picker text has the form HH:mm, so "07:30" becomes 7*60+30 = 450.
                StartTimeMi = Convert.ToInt32(StartTime.Split(':')[0].ToString()) * 60 + Convert.ToInt32(StartTime.Split(':')[1].ToString());
                EndTimeMi = Convert.ToInt32(EndTime.Split(':')[0].ToString()) * 60 + Convert.ToInt32(EndTime.Split(':')[1].ToString());

                // An end of 00:00 means midnight at the close of the day, so 22:00 to 00:00
                // becomes 1320 to 1440.
                if (EndTimeMi == 0)
                    EndTimeMi = 1440;

                // With the flag set, 23:00 to 01:00 becomes 1380 to 1500, since only the end moves
                // a day; 01:00 to 05:00 becomes 1500 to 1740, since the start is not after the end
                // and both move.
                if (IsMorrow)
                {
                    if (StartTimeMi <= EndTimeMi)
                    {
                        StartTimeMi = 1440 + StartTimeMi;
                    }

                    //结束时间不为零则结束时间也需加上一天
                    if (EndTimeMi != 1440)
                        EndTimeMi = 1440 + EndTimeMi;
                }

                // An empty or reversed range is rejected with the same message as an overlap.
                if (StartTimeMi >= EndTimeMi)
                {
                    message = FormSystem.Common.Veltevex.GetWordByCode("W0923");
                    return (message == null) ? "班次时间段有重复，请确认" : message;
                }

                // Copies are needed because a lambda cannot capture ref parameters.
                int StartTimeM = StartTimeMi;
                int EndTimeM = EndTimeMi;

                // A row clashes if it strictly contains the new start or the new end, covers the
                // new range, or lies inside it; ranges that only touch pass, so existing 480 to
                // 960 and a new 960 to 1440 fail none of the four tests.
                EnumerableRowCollection<DataRow> dr_tmp = dtShiftEntrys.AsEnumerable()
                                                                       .Where(qy => (qy.Field<int>("StartTimeMinutes") < StartTimeM && qy.Field<int>("EndTimeMinutes") > StartTimeM)
                                                                                 || (qy.Field<int>("StartTimeMinutes") < EndTimeM && qy.Field<int>("EndTimeMinutes") > EndTimeM)
                                                                                 || (qy.Field<int>("StartTimeMinutes") <= StartTimeM && qy.Field<int>("EndTimeMinutes") >= EndTimeM)
                                                                                 || (qy.Field<int>("StartTimeMinutes") >= StartTimeM && qy.Field<int>("EndTimeMinutes") <= EndTimeM)
                                                                            );

                if (dr_tmp != null && dr_tmp.ToList().Count > 0)
                {
                    message = FormSystem.Common.Veltevex.GetWordByCode("W0923");

                    return (message == null) ? "班次时间段有重复，请确认" : message;
                }

                // The whole shift, new entry included, may span at most 1440 minutes from its earliest start to its latest end.
                // An earliest start of 480 with a new end of 1980 gives 1500 and is rejected,
                // while an end of 1920 passes.
                if (dtShiftEntrys.Rows.Count > 0)
                {
                    // Guarded by the row count because Min and Max throw on an empty sequence.
                    var minStart = Math.Min(StartTimeM, dtShiftEntrys.AsEnumerable().Min(a => a.Field<int>("StartTimeMinutes")));
                    var maxEnd = Math.Max(EndTimeM, dtShiftEntrys.AsEnumerable().Max(a => a.Field<int>("EndTimeMinutes")));
                    if ((maxEnd - minStart) > 1440)
                    {
                        // Uses the same code as the overlap message, so the text differs only when
                        // the lookup returns null.
                        message = FormSystem.Common.Veltevex.GetWordByCode("W0923");

                        return (message == null) ? "班次时间段已超出24小时" : message;
                    }
                }
            }
            catch
            {
                throw;
            }

            return message;
        }

        /// <summary>
        /// 取得班次明細
        /// </summary>
        public void GetShiftEntry()
        {
            try
            {
                // Replaces the cache with a fresh table; Field<int> on the minute columns throws
                // if a row holds a null there.
                dtShiftEntry = bm.GetShiftEntry(sm.GUID);
            }
            catch
            {
                throw;
            }
        }
    }
}
