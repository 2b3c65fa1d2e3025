/*
 * Drives two add dialogs through their named controls and checks three things after each save: the
 * rows written to the tables, how often the dialog's completion event fired, and the list returned
 * when a save is refused. The material test first deletes earlier BD- parts so that it can run
 * again. The shift test seeds four groups and one day line under shift 'bd-shift', then adds lines
 * against that line. Counting the event proves that a refused save raises nothing and writes
 * nothing.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BaseData;
using FormSystem.Model;
using Xunit;

// 001: the dialogs that add a bucket material and a shift line, opened as their screens would.
[Collection("screens")]
public class BaseDataTests
{
    [Fact]
    public void A_bucket_material_is_added_once()
    {
        // Without this delete, a BD-P1 left by an earlier run would make the first save fail as a
        // duplicate, and the count check further down would not start from zero.
        Data.Exec("delete from t_BAS_Parts where PartNo like 'BD-%'");
        using (var form = new frm_MaterialAndBucket_Add("xx-Dialogs"))
        {
            int added = 0;
            // The event only fires on a save that writes a row, so this counter tracks accepted
            // saves.
            form.EndAddPart += () => added++;
            Assert.Empty(Ui.Run(form.Show));
            var partNo = Ui.Find<TextBox>(form, "txtPartNo");
            var save = Ui.Find<Button>(form, "btnSave");
            partNo.Text = "BD-P1";
            Ui.Find<TextBox>(form, "txtPartName").Text = "Salt";
            Ui.Find<TextBox>(form, "txtUnitBarcodeWeight").Text = "25.5";
            Ui.Find<TextBox>(form, "txtUsefulLife").Text = "30";
            Assert.Empty(Ui.Run(save.PerformClick));
            // The test never typed PartClass or Units, so the expected "5" and "kg" must come from
            // the dialog itself.
            var part = Data.Rows("select PartName,PartClass,Units,UnitBarcodeWeight,UsefulLife from t_BAS_Parts where PartNo='BD-P1'").AsEnumerable().Single();
            // Column 3 (UnitBarcodeWeight) is converted to decimal so that 25.5 compares equal
            // whatever numeric type the column reads back as.
            Assert.Equal(new object[] { "Salt", "5", "kg", 25.5m, 30 }, part.ItemArray.Select((v, i) => i == 3 ? Convert.ToDecimal(v) : v));
            Assert.Equal(1, added);
            Assert.Equal("", partNo.Text);   // ready for the next one
            // cbClose is unchecked, so a good save leaves the dialog open for another entry.
            Assert.Equal(DialogResult.None, form.DialogResult);

            // The same number again, and a number that starts with a dash: refused, nothing written.
            partNo.Text = "BD-P1";
            Ui.Find<TextBox>(form, "txtPartName").Text = "Salt 2";
            Assert.Equal(new[] { "该物料编号已存在,无法重复增加!" }, Ui.Run(save.PerformClick));
            partNo.Text = "-BD";
            Assert.Equal(new[] { "物料编号只能包含字母、数字、中线和下划线且必须以字母或数字开头" }, Ui.Run(save.PerformClick));
            // The pattern '%BD%' matches both BD-P1 and -BD, so a count of one shows that neither
            // refused save wrote a row.
            Assert.Equal(1, Convert.ToInt32(Data.Scalar("select count(id) from t_BAS_Parts where PartNo like '%BD%'")));
            Assert.Equal(1, added);

            // Save and close.
            partNo.Text = "BD-P2";
            // With cbClose checked, a good save sets DialogResult to OK, which closes a modal
            // dialog.
            Ui.Find<CheckBox>(form, "cbClose").Checked = true;
            Assert.Empty(Ui.Run(save.PerformClick));
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal(2, added);
        }
    }

    [Fact]
    public void A_shift_line_is_refused_for_a_name_or_group_already_there_and_for_times_that_overlap_or_pass_24_hours()
    {
        Data.Exec("insert into t_BAS_Groups(GroupNo) values('BD-GA'),('BD-GB'),('BD-GC'),('BD-GD')");
        // The existing line runs from 08:00 to 16:00, which is minutes 480 to 960. Its 08:00 start
        // is the day's first start that the 24-hour checks measure against.
        Data.Exec("insert into t_BAS_ShiftsEntry(ShiftGuid,ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo) values('bd-shift','Day','08:00','16:00',480,960,0,'BD-GA')");
        using (var form = new frm_ShiftEntryAdd(new ShiftsModel { GUID = "bd-shift", ShiftNo = "BD" }, "xx-Dialogs"))
        {
            int added = 0;
            form.EndAddShiftEntry += () => added++;
            Assert.Empty(Ui.Run(form.Show));
            Assert.Equal("BD", Ui.Find<TextBox>(form, "txtShiftNo").Text);
            var name = Ui.Find<TextBox>(form, "txtShiftName");
            var start = Ui.Find<DateTimePicker>(form, "dtpStartTime");
            var end = Ui.Find<DateTimePicker>(form, "dtpEndTime");
            var nextDay = Ui.Find<CheckBox>(form, "chkIsMorrow");
            var group = Ui.Find<ComboBox>(form, "cmbGroups");
            var save = Ui.Find<Button>(form, "btnSave");
            // The helper fills name, start and end (whole hours from today), the next-day box and
            // the group, clicks save and returns the list the click produced.
            Func<string, int, int, bool, string, System.Collections.Generic.List<string>> add = (shiftName, from, to, morrow, groupNo) =>
            {
                name.Text = shiftName;
                start.Value = DateTime.Today.AddHours(from);
                end.Value = DateTime.Today.AddHours(to);
                nextDay.Checked = morrow;
                group.SelectedValue = groupNo;
                return Ui.Run(save.PerformClick);
            };

            Assert.Equal(new[] { "该班次名称已存在,无法重复增加!" }, add("Day", 16, 0, false, "BD-GB"));
            // 12:00 to 20:00 overlaps the Day line's 08:00 to 16:00.
            Assert.Equal(new[] { "班次时间段有重复，请确认" }, add("Late", 12, 20, false, "BD-GB"));
            // An end before the start on the same day is refused with the same overlap message.
            Assert.Equal(new[] { "班次时间段有重复，请确认" }, add("Late", 20, 18, false, "BD-GB"));
            // An end of 00:00 without the next-day box is stored as minute 1440, not 0, as the row
            // check at the end shows.
            Assert.Empty(add("Late", 16, 0, false, "BD-GB"));   // 16:00 to midnight
            Assert.Equal(1, added);
            Assert.Equal("", name.Text);
            // 00:00 to 09:00 the next day ends 25 hours after the day's first start (08:00).
            Assert.Equal(new[] { "班次时间段已超出24小时" }, add("Night", 0, 9, true, "BD-GC"));
            // The group BD-GB is already taken by the Late line, and the refusal message embeds
            // that group number.
            Assert.Equal(new[] { "该BD-GB已存在,无法重复增加!" }, add("Night", 0, 8, true, "BD-GB"));
            // This is stored as 1440 to 1920. 1920 - 480 = 1440, exactly 24 hours after the day's
            // first start, so it is allowed.
            Assert.Empty(add("Night", 0, 8, true, "BD-GC"));
            Assert.Equal(2, added);
            // 06:00 to 08:00 starts before the day's first start, so the shift would span 26 hours.
            Assert.Equal(new[] { "班次时间段已超出24小时" }, add("Early", 6, 8, false, "BD-GD"));
            Assert.Equal(2, added);

            var lines = Data.Rows("select ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo from t_BAS_ShiftsEntry where ShiftGuid='bd-shift' order by id")
                .AsEnumerable().Select(r => string.Join(" ", r.ItemArray)).ToArray();
            // The rows come back in insert order, and IsMorrow reads back as False or True.
            Assert.Equal(new[] { "Day 08:00 16:00 480 960 False BD-GA", "Late 16:00 00:00 960 1440 False BD-GB", "Night 00:00 08:00 1440 1920 True BD-GC" }, lines);
        }
    }
}
