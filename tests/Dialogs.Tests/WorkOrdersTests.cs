/*
 * Drives the work-order recipe grid and the batch-change dialog through Ui, seeding orders with
 * Data and checking four things: the stored batches, the operation log, the EndModifyWorkOrder
 * event and, for the running order, the RealTimeWorkOrder hash in Redis database 14. Each test
 * sets the static Veltevex flags it relies on (Drop, ScaleNum, MESExist, MachineType) before it
 * creates a form. The batch tests set MESExist at their start, and the MES test sets it back to
 * false at its end. Change is the shared step: it shows the dialog once, types the batches, clicks
 * save and returns the message boxes in order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using FormSystem.Common;
using FormSystem.Model;
using RedisService.Redis;
using WorkOrders;
using Xunit;

// 016: the order's recipe view and the batch change, opened as the work-order screen would. The
// controller engine (004) keeps the running order in Redis db 14, hash RealTimeWorkOrder; the tests
// play that side.
[Collection("screens")]
public class WorkOrdersTests
{
    /// <summary>
    /// One connection to Redis database 14 on the local default port, shared by every test; the
    /// tests write the controller's hash through it.
    /// </summary>
    static readonly RedisDatabaseEx db14 = new RedisServer("", "127.0.0.1", 6379).GetDataBase(14);

    /// <summary>An order of 10 planned batches in state (1 waiting, 2 in production, 3 finished).</summary>
    static WorkOrderModel Order(string no, int state, int target, int finished)
    {
        // Orders are found by WorkOrderNo, so each test uses numbers of its own; OrderBatchNum is
        // fixed at 10, and the parameters fill TargetBatchNum, FinishBatchNum and State in @p
        // order.
        Data.Exec("insert into t_MFG_WorkOrder(WorkOrderNo,ProductNo,OrderBatchNum,TargetBatchNum,FinishBatchNum,State) values(@p0,'P-1',10,@p1,@p2,@p3)", no, target, finished, state);
        // The database assigns the id, which is read back so that the model handed to the dialog
        // points at the inserted row.
        int id = Convert.ToInt32(Data.Scalar("select id from t_MFG_WorkOrder where WorkOrderNo=@p0", no));
        return new WorkOrderModel { id = id, WorkOrderNo = no, ProductNo = "P-1", OrderBatchNum = 10, TargetBatchNum = target, FinishBatchNum = finished };
    }

    /// <summary>
    /// Returns the stored batches as "target/finished", e.g. "10/5" for Order(no, 1, 10, 5);
    /// Rows[0] requires that the number exists.
    /// </summary>
    static string Batches(string no)
    {
        return string.Join("/", Data.Rows("select TargetBatchNum,FinishBatchNum from t_MFG_WorkOrder where WorkOrderNo=@p0", no).Rows[0].ItemArray);
    }

    /// <summary>Opens the batch change, types the batches, saves: the message boxes it showed.</summary>
    static List<string> Change(frm_WorkOrderModBatch form, string target, string finished = null)
    {
        // Shows the form only while it is hidden, so repeated calls on one dialog keep its state;
        // showing must raise no box.
        if (form.Visible == false) Assert.Empty(Ui.Run(form.Show));
        Ui.Find<TextBox>(form, "txtTargetBatchNum").Text = target;
        // With no finished value, that box keeps what the dialog filled in, so the tests without
        // MES change only the target.
        if (finished != null) Ui.Find<TextBox>(form, "txtFinishBatchNum").Text = finished;
        // The click runs inside Ui.Run, so every box the save raises is collected and closed.
        return Ui.Run(Ui.Find<Button>(form, "btnSave").PerformClick);
    }

    [Fact]
    public void Recipe_view_hides_columns_by_Drop_ScaleNum_and_the_PFW_right()
    {
        // One formula row for WF-1; the grid is expected to show MaterialWeight 0.25 as 250, a
        // factor of 1000.
        Data.Exec("insert into t_MFG_WorkOrderFormula(WorkOrderNo,ChannelNo,MaterialNo,MaterialWeight,Speed2,Speed3,Inching,DropDiff,Tolerance) values('WF-1','A01','WF-P',0.25,0.2,0.1,0.01,0.05,0.003)");
        // Sets the two flags, opens the recipe view with the given rights, checks the first three
        // cells, and returns the names of the visible columns joined by commas.
        Func<bool, int, List<string>, string> visible = (drop, scales, rights) =>
        {
            Veltevex.Drop = drop;
            Veltevex.ScaleNum = scales;
            using (var form = new frm_WorkOrderFormula("WF-1") { FrmAutoList = rights })
            {
                Assert.Empty(Ui.Run(form.Show));
                var grid = Ui.Find<DataGridView>(form, "dgvWoFormula");
                // Strings pass through unchanged and numbers get at most two decimals, so a weight
                // of 250.000 reads "250".
                Assert.Equal("A01 WF-P 250", string.Join(" ", grid.Rows[0].Cells.Cast<DataGridViewCell>().Take(3).Select(c => c.Value is string ? c.Value : Convert.ToDecimal(c.Value).ToString("0.##"))));
                return string.Join(",", grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.Name));
            }
        };
        // Drop on, one scale and the PFW right: every listed column except the speeds and inching.
        Assert.Equal("ChannelNo,MaterialNo,MaterialWeight,DropDiff,Tolerance", visible(true, 1, new List<string> { "PFW" }));
        // Drop off together with only the Edit right also hides MaterialWeight and DropDiff; this
        // case changes both inputs at once.
        Assert.Equal("ChannelNo,MaterialNo,Tolerance", visible(false, 1, new List<string> { "Edit" }));
        // With ScaleNum 0, ChannelNo is hidden. The cell check still reads "A01" because Cells are
        // indexed whether or not their column is visible.
        Assert.Equal("MaterialNo,MaterialWeight,Tolerance", visible(true, 0, new List<string> { "PFW" }));
    }

    [Fact]
    public void Batch_change_of_an_order_not_started_saves_the_target_and_with_MES_the_finished_batches()
    {
        // With MES off, only the target box is typed.
        Veltevex.MESExist = false;
        Veltevex.UserName = "Operator 8";
        var changed = new List<string>();
        using (var form = new frm_WorkOrderModBatch(Order("MB-1", 1, 10, 5)))
        {
            // Records each EndModifyWorkOrder as "number:batch", so the list shows whether a save
            // went through and with which target.
            form.EndModifyWorkOrder += (no, batch) => changed.Add(no + ":" + batch);
            // 1.5 is not an integer, and 5 equals the finished batches (5), so both are refused;
            // the row stays 10/5 and no event fires.
            Assert.Equal(new[] { "批次格式必须为整数" }, Change(form, "1.5"));
            Assert.Equal(new[] { "目标批次数不可小于等于完工批次" }, Change(form, "5"));
            Assert.Equal("10/5", Batches("MB-1"));
            Assert.Empty(changed);
            // 12 is greater than 5, so it saves: the row becomes 12/5, the event fires once and
            // the dialog ends with OK.
            Assert.Empty(Change(form, "12"));
            Assert.Equal("12/5", Batches("MB-1"));
            Assert.Equal(new[] { "MB-1:12" }, changed);
            Assert.Equal(DialogResult.OK, form.DialogResult);
            // The save writes an operation-log row for the order holding two operation codes, the
            // user set above, field W0122, the old value 10 and the new value 12 (the column is
            // named OldValve).
            Assert.Equal("W0098 W0109 Operator 8 W0122 10 12", string.Join(" ", Data.Rows("select OperatingForm,OperatingType,Operator,Field,OldValve,NewValue from t_SYS_OperationLog where OperatingObject='MB-1' and Field='W0122'").Rows[0].ItemArray));
        }

        // With MES the finished batches may rise by up to half the bins (4 / 2) and stay below the
        // target; a refused change saves nothing.
        Veltevex.MESExist = true;
        // MachineType 4 is the 4 bins of the comment above, so with one scale the finished batches
        // may rise by at most 4 / 2 = 2.
        Veltevex.ScaleNum = 1;
        Veltevex.MachineType = 4;
        using (var form = new frm_WorkOrderModBatch(Order("MB-2", 1, 10, 5)))
        {
            // From 5, a value of 8 rises by 3, which is more than 2, and 4 is lower than 5, so
            // both are refused.
            Assert.Equal(new[] { "完工批次非法修改" }, Change(form, "12", "8"));
            Assert.Equal(new[] { "完工批次非法修改" }, Change(form, "12", "4"));
            // 7 is within the allowed rise but not below a target of 7.
            Assert.Equal(new[] { "完工批次数不可大于等于目标批次数" }, Change(form, "7", "7"));
            Assert.Equal("10/5", Batches("MB-2"));
            Assert.NotEqual(DialogResult.OK, form.DialogResult);
            // 7 is 5 + 2 and is below 12, so both rules pass.
            Assert.Empty(Change(form, "12", "7"));
            Assert.Equal("12/7", Batches("MB-2"));
        }
        // Without scales, exactly one more.
        Veltevex.ScaleNum = 0;
        // With no scales only 5 + 1 = 6 is allowed, so 7 is refused and 6 is saved.
        using (var form = new frm_WorkOrderModBatch(Order("MB-3", 1, 10, 5)))
        {
            Assert.Equal(new[] { "完工批次非法修改" }, Change(form, "12", "7"));
            Assert.Empty(Change(form, "12", "6"));
            Assert.Equal("12/6", Batches("MB-3"));
        }
        // Switched back off for the tests that follow.
        Veltevex.MESExist = false;
    }

    [Fact]
    public void Batch_change_of_the_running_order_reaches_the_controller_through_Redis()
    {
        Veltevex.MESExist = false;
        // Cleared so that the dialog's base form hands over its own connection when it opens.
        Veltevex.rhdb14 = null;   // the dialog's base form hands the settings class its Redis
        // Starts from an empty hash, so fields left by an earlier run cannot satisfy the poll
        // below.
        db14.RedisDatabase.KeyDelete("RealTimeWorkOrder");
        // The engine's record of the order on the line: its number and the batch it is making.
        db14.UpdateHashValue("RealTimeWorkOrder", "WorkOrderNo", "MR-1");
        db14.UpdateHashValue("RealTimeWorkOrder", "CurrentBatch", "4");
        // Action 7 is what the poll below waits for the dialog to replace.
        db14.UpdateHashValue("RealTimeWorkOrder", "Action", "7");
        var changed = new List<string>();
        // MR-2 is in production (state 2) but is not the order in the hash; its change is refused
        // with a box and nothing is stored.
        using (var other = new frm_WorkOrderModBatch(Order("MR-2", 2, 10, 0)))
        {
            Assert.Equal(new[] { "工单已完工,无法修改目标批次" }, Change(other, "12"));
            Assert.Equal("10/0", Batches("MR-2"));
        }
        using (var form = new frm_WorkOrderModBatch(Order("MR-1", 2, 10, 3)))
        {
            form.EndModifyWorkOrder += (no, batch) => changed.Add(no + ":" + batch);
            // For the running order, a target of 3 is below CurrentBatch 4, so it is refused;
            // neither the table nor Action changes.
            Assert.Equal(new[] { "目标批次数不可小于已生产批次数" }, Change(form, "3"));
            Assert.Equal("10/3", Batches("MR-1"));
            Assert.Equal("7", db14.GetHashValue("RealTimeWorkOrder", "Action"));
            // A target of 4 equals the batch in progress and is accepted.
            Assert.Empty(Change(form, "4"));
            Assert.Equal("4/3", Batches("MR-1"));
            Assert.Equal(new[] { "MR-1:4" }, changed);
            Assert.Equal(DialogResult.OK, form.DialogResult);
        }
        // What the engine reads on its next poll: a new Action and the target in digits; the order
        // and its batch stay as the engine wrote them.
        string action = null;
        // Polls every 20 ms, up to 50 times (about one second), until Action leaves 7, in case the
        // write lands after the click returns.
        for (int i = 0; i < 50 && (action == null || action == "7"); i++) { System.Threading.Thread.Sleep(20); action = db14.GetHashValue("RealTimeWorkOrder", "Action"); }
        Assert.Equal("8", action);
        // TargetBatchNum must be plain digits, with no decimal point or padding, and must also
        // equal 4.
        Assert.Matches("^[0-9]+$", db14.GetHashValue("RealTimeWorkOrder", "TargetBatchNum"));
        Assert.Equal("4", db14.GetHashValue("RealTimeWorkOrder", "TargetBatchNum"));
        Assert.Equal("MR-1", db14.GetHashValue("RealTimeWorkOrder", "WorkOrderNo"));
        Assert.Equal("4", db14.GetHashValue("RealTimeWorkOrder", "CurrentBatch"));
        // Removed so the hash does not carry over into other tests.
        db14.RedisDatabase.KeyDelete("RealTimeWorkOrder");
    }

    [Fact]
    public void Batch_change_of_a_finished_order_only_says_so_and_the_dialog_shows_the_hosts_language()
    {
        Veltevex.MESExist = false;
        // Cleared so that the dialog's base form sets up its own glossary connection.
        Veltevex.rhdb15 = null;   // the dialog's base form hands the settings class its glossary
        var glossary = new RedisServer("", "127.0.0.1", 6379).GetDataBase(15).RedisDatabase;
        glossary.KeyDelete("xx-Dialogs-MF");
        // The words of a host language sit in a database-15 hash named after the language: W0115
        // supplies the box text, and W-Dialogs-Save supplies the button caption.
        glossary.HashSet("xx-Dialogs-MF", "W0115", "Order finished");
        glossary.HashSet("xx-Dialogs-MF", "W-Dialogs-Save", "Save (MF)");   // btnSave's word in the mapping
        var changed = new List<string>();
        var host = new Dictionary<string, string> { { "Language", "xx-Dialogs-MF" } };
        try
        {
            // The host's systemConfig names the language whose hash the dialog reads.
            using (var form = new frm_WorkOrderModBatch(Order("MF-1", 3, 10, 10)) { systemConfig = host })
            {
                form.EndModifyWorkOrder += (no, batch) => changed.Add(no + ":" + batch);
                // A finished order (state 3, 10 of 10) gets the glossary's W0115 text, and nothing
                // changes.
                Assert.Equal(new[] { "Order finished" }, Change(form, "12"));
                Assert.Equal("Save (MF)", Ui.Find<Button>(form, "btnSave").Text);
                Assert.Equal("10/10", Batches("MF-1"));
                Assert.Empty(changed);
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
            }
        }
        finally
        {
            glossary.KeyDelete("xx-Dialogs-MF");
            // Sets Veltevex.Language to "xx-Dialogs" after the test, so the next dialogs use that
            // language key.
            Veltevex.Language = "xx-Dialogs";
        }
    }
}
