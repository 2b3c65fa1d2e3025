/*
 * Two dialogs for one work order. frm_WorkOrderFormula shows the order's formula rows read-only,
 * hiding grid columns according to the Veltevex settings and FrmAutoList. frm_WorkOrderModBatch is
 * filled from a WorkOrderModel. On save it validates the target and finished batch counts and asks
 * B_WorkOrder whether the order may change (flag 1, 2 or 3). It then updates the database and, for
 * a running order, also updates the Redis hash "RealTimeWorkOrder". After a save that passes every
 * check it raises EndModifyWorkOrder and closes with OK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using StackExchange.Redis;
using FormSystem.Common;
using FormSystem.BLL;
using FormSystem.Model;
using RedisService;
using FrmTemp;

namespace WorkOrders
{
    /// <summary>
    /// 工单配方参考信息
    /// </summary>
    public partial class frm_WorkOrderFormula : FrmTemp.FrmTemp
    {
        /// <summary>
        /// Set by the constructor before InitializeComponent; the Load handler passes it to
        /// GetWorkOrderFormula to fetch the rows.
        /// </summary>
        private string WorkOrderNo = string.Empty;
        public frm_WorkOrderFormula(string _WorkOrderNo)
        {
            WorkOrderNo = _WorkOrderNo;
            InitializeComponent();
        }

        /// <summary>
        /// MaterialWeight is shown only when FrmAutoList holds "PFW", and a null list hides it.
        /// Speed2, Speed3 and Inching are always hidden, and DropDiff follows Veltevex.Drop. When
        /// ScaleNum is 0, ChannelNo is hidden too and DropDiff is hidden whatever Drop says.
        /// </summary>
        private void frm_WorkOrderFormula_Load(object sender, EventArgs e)
        {
            try
            {
                fromInitialize();
                #region --界面显示处理--
                if (FrmAutoList != null)
                {
                    if (FrmAutoList.Where(w => w == "PFW").Count() == 0)
                        MaterialWeight.Visible = false;
                    else
                        MaterialWeight.Visible = true;
                }
                else
                    MaterialWeight.Visible = false;
                Speed2.Visible = false;
                Speed3.Visible = false;
                Inching.Visible = false;
                if (Veltevex.Drop)
                    DropDiff.Visible = true;
                else
                    DropDiff.Visible = false;
                if (Veltevex.ScaleNum == 0)
                {
                    ChannelNo.Visible = false;
                    Speed2.Visible = false;
                    Speed3.Visible = false;
                    Inching.Visible = false;
                    DropDiff.Visible = false;
                }
                #endregion

                B_WorkOrder B_Workorder = new B_WorkOrder();
                // Only the designer columns appear, each matched by DataPropertyName; properties
                // of the returned rows with no matching column are not shown.
                this.dgvWoFormula.AutoGenerateColumns = false;
                this.dgvWoFormula.DataSource = B_Workorder.GetWorkOrderFormula(WorkOrderNo);
            }
            catch (Exception E)
            {
                // Setting DialogResult closes a modally shown form, so a failed load ends the
                // dialog with Cancel.
                MessageBox.Show(E.Message);
                DialogResult = DialogResult.Cancel;
            }
        }
    }
    public partial class frm_WorkOrderModBatch : FrmTemp.FrmTemp
    {
        /// <summary>
        /// Holds the values as loaded. btnSave_Click compares the typed finished batch count
        /// against it and gathers the changes in a separate model.
        /// </summary>
        private WorkOrderModel Wom = new WorkOrderModel();
        public frm_WorkOrderModBatch(WorkOrderModel wom)
        {
            InitializeComponent();
            Wom = wom;
        }
        /// <summary>
        /// Signature of the event raised after a successful save, carrying the work order number
        /// and the new target batch count.
        /// </summary>
        public delegate void PopEventArgs(string workOrderNo, int Batch);
        //弹出窗口
        public event PopEventArgs EndModifyWorkOrder;

        private void frm_WorkOrderModBatch_Load(object sender, System.EventArgs e)
        {
            try
            {
                fromInitialize();
                // The id is kept as a string in Tag; btnSave_Click parses it back and uses 0 when
                // Tag is null.
                txtWorkOrderNo.Tag = Wom.id.ToString();
                txtWorkOrderNo.Text = Wom.WorkOrderNo;
                txtProductNo.Text = Wom.ProductNo;
                txtOrderBatchNum.Text = Wom.OrderBatchNum.ToString();
                txtTargetBatchNum.Text = Wom.TargetBatchNum.ToString();
                txtFinishBatchNum.Text = Wom.FinishBatchNum.ToString();
                // When the finished-batch box is hidden it still holds the loaded value, so the
                // format check in btnSave_Click runs on that value.
                if (Veltevex.MESExist)
                {
                    lblFinishBatchNum.Visible = true;
                    txtFinishBatchNum.Visible = true;
                }
                else
                {
                    lblFinishBatchNum.Visible = false;
                    txtFinishBatchNum.Visible = false;
                }
            }
            catch (Exception E)
            {
                // Load errors are only logged; the form stays open with whichever fields were
                // filled before the failure.
                Log.GetIns().WriteErrorLog(E, Log.LogType.DEBUG);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // A fresh model collects only the values to write. It gets the id and target here, and
            // the finished count and work order number later, only in the not-started MES path.
            WorkOrderModel wom = new WorkOrderModel();
            wom.id = txtWorkOrderNo.Tag == null ? 0 : int.Parse(txtWorkOrderNo.Tag.ToString());
            string TargetBatchNum = txtTargetBatchNum.Text.Trim();
            string FinishBatchNum = txtFinishBatchNum.Text.Trim();
            if (!new Veltevex().isPosNum(TargetBatchNum))
            {
                string msg = Veltevex.GetWordByCode("W0124", "批次格式必须为整数");
                MessageBox.Show(msg);
                txtTargetBatchNum.SelectAll();
                txtTargetBatchNum.Focus();
                return;
            }
            // Zero passes through the explicit "0" test whatever isPosNum returns for it; the
            // target count gets no such exception.
            if (!new Veltevex().isPosNum(FinishBatchNum) && FinishBatchNum != "0")
            {
                string msg = Veltevex.GetWordByCode("W0124", "批次格式必须为整数");
                MessageBox.Show(msg);
                txtFinishBatchNum.SelectAll();
                txtFinishBatchNum.Focus();
                return;
            }
            wom.TargetBatchNum = int.Parse(TargetBatchNum);
            try
            {
                B_WorkOrder bb = new B_WorkOrder();
                //当前工单是否允许修改目标批次数量
                int flag = bb.CanBeModifyTargetBatchNum(wom);
                // 3 refuses the save, 2 means the order is running and 1 means it has not started.
                // Any other value skips all updates but still raises the event and closes with OK.
                if (flag == 3)
                {
                    string msg = Veltevex.GetWordByCode("W0115", "工单已完工,无法修改目标批次");
                    MessageBox.Show(msg);
                    return;
                }
                else if (flag == 2)//修改时已开始生产后允许修改目标批次
                {//当前工单正在执行中时修改
                    //查询当前工单生产批次
                    //查询当前工单号
                    int CB = int.Parse((string)Veltevex.rhdb14.RedisDatabase.HashGet("RealTimeWorkOrder", "CurrentBatch"));
                    // Reads which order the Redis hash says is running. If it is not this one, the
                    // save is refused with the completed-order message.
                    string workOrderno = (string)Veltevex.rhdb14.RedisDatabase.HashGet("RealTimeWorkOrder", "WorkOrderNo");
                    if (txtWorkOrderNo.Text != workOrderno)
                    {
                        string msg = Veltevex.GetWordByCode("W0115", "工单已完工,无法修改目标批次");
                        MessageBox.Show(msg);
                        return;
                    }
                    // The target may equal the current batch but not fall below it: with
                    // CurrentBatch 5, a target of 5 is accepted and 4 is refused.
                    if (wom.TargetBatchNum < CB)
                    {
                        string msg = Veltevex.GetWordByCode("W0125", "目标批次数不可小于已生产批次数");
                        MessageBox.Show(msg);
                        txtTargetBatchNum.SelectAll();
                        return;
                    }
                    //1 修改工单的完工批次时候是否正在生产工单
                    if (Veltevex.MESExist)
                    {
                        // While the order is running, the finished count must be left exactly as
                        // loaded.
                        if (int.Parse(FinishBatchNum) != Wom.FinishBatchNum)
                        {
                            string msg = Veltevex.GetWordByCode("W0610", "此工单正在生产不允许修改完工批次");
                            MessageBox.Show(msg);
                            txtFinishBatchNum.SelectAll();
                            txtFinishBatchNum.Focus();
                            return;
                        }



                    }
                    //修改生产批次数
                    bb.UpdateWorkOrder(wom);
                    // Action is a counter kept in the hash; missing or empty becomes "1". Both
                    // HashSet calls use FireAndForget, so their results are not awaited.
                    string action = (string)Veltevex.rhdb14.RedisDatabase.HashGet("RealTimeWorkOrder", "Action");
                    if (string.IsNullOrEmpty(action))
                        action = "1";
                    else
                    {
                        // For example, "3" becomes "4"; a non-numeric value makes Convert throw,
                        // which the outer catch reports after the database update has already run.
                        action = (Convert.ToInt32(action) + 1).ToString();
                    }
                    //修改Redis 的工单修改动作
                    Veltevex.rhdb14.RedisDatabase.HashSet("RealTimeWorkOrder", "Action", action, When.Always, CommandFlags.FireAndForget);
                    //修改redis工单批次数量
                    Veltevex.rhdb14.RedisDatabase.HashSet("RealTimeWorkOrder", "TargetBatchNum", wom.TargetBatchNum, When.Always, CommandFlags.FireAndForget);

                }
                else if (flag == 1)//未开始生产时修改目标批次
                {
                    //修改判断，目标批次数必须大于完工批次
                    if (!bb.isTargetBatchNumOK(wom))
                    {
                        // isTargetBatchNumOK makes the decision; the message states the rule as
                        // target greater than finished.
                        string msg = Veltevex.GetWordByCode("W0126", "目标批次数不可小于等于完工批次");
                        MessageBox.Show(msg);
                        txtTargetBatchNum.SelectAll();
                        return;
                    }
                    if (Veltevex.MESExist)
                    {
                        if (Veltevex.ScaleNum > 0)
                        {
                            // Integer division: MachineNum 5 gives Max 2. With an old finished
                            // count of 3, a new value of 3, 4 or 5 passes, while 2 or 6 is
                            // refused.
                            int Max = Veltevex.MachineNum() / 2;
                            if ((int.Parse(FinishBatchNum) != Wom.FinishBatchNum) && (int.Parse(FinishBatchNum) - Wom.FinishBatchNum < 0 || int.Parse(FinishBatchNum) - Wom.FinishBatchNum > Max))
                            {
                                string msg = Veltevex.GetWordByCode("W0611", "完工批次非法修改");
                                MessageBox.Show(msg);
                                txtFinishBatchNum.SelectAll();
                                txtFinishBatchNum.Focus();
                                return;
                            }
                        }
                        else
                        {
                            // Without scales the finished count may only stay the same or rise by
                            // one: from 3, only 3 or 4 passes.
                            if ((int.Parse(FinishBatchNum) != Wom.FinishBatchNum) && (int.Parse(FinishBatchNum) - Wom.FinishBatchNum != 1))
                            {
                                string msg = Veltevex.GetWordByCode("W0611", "完工批次非法修改");
                                MessageBox.Show(msg);
                                txtFinishBatchNum.SelectAll();
                                txtFinishBatchNum.Focus();
                                return;
                            }
                        }

                        // The finished count must stay below the target: with a target of 10, a
                        // finished count of 10 is refused.
                        if (int.Parse(FinishBatchNum) >= wom.TargetBatchNum)
                        {
                            string msg = Veltevex.GetWordByCode("W0572", "完工批次数不可大于等于目标批次数");
                            MessageBox.Show(msg);
                            txtTargetBatchNum.SelectAll();
                            return;
                        }

                        // UpdateFinishBatchNum runs before UpdateWorkOrder, so if the target
                        // update throws, the new finished count is already stored.
                        wom.FinishBatchNum = int.Parse(FinishBatchNum);
                        wom.WorkOrderNo = txtWorkOrderNo.Text;
                        ArrayList reldata = new ArrayList();
                        reldata.Add("修改完工批次开始,工单号:" + wom.WorkOrderNo);
                        bb.UpdateFinishBatchNum(wom);
                        // Records old -> new, taking the old value from Wom and the new one from
                        // wom.
                        reldata.Add("修改完工批次结束,完工批次:" + Wom.FinishBatchNum.ToString() + "->" + wom.FinishBatchNum);
                        Log.GetIns().WriteReadmeLog(reldata, Log.LogType.DEBUG, "UpdateBatch");
                    }
                    //修改生产批次数 (after the finished-batch checks, which may refuse the change)
                    bb.UpdateWorkOrder(wom);
                    // Failures while writing the operation log are only logged and do not stop the
                    // dialog from closing with OK.
                    try
                    {
                        OperationLogModel O = new OperationLogModel();
                        O.Operator = Veltevex.UserName;
                        O.OperatingForm = "W0098";
                        O.OperatingType = "W0109";
                        O.OperatingObject = txtWorkOrderNo.Text;
                        O.OperatingTime = System.DateTime.Now;
                        List<OperationLogModel> OList = new List<OperationLogModel>();
                        OperationLogModel Item = new OperationLogModel();
                        Item.Field = "W0084";
                        Item.NewValue = txtWorkOrderNo.Text;
                        OList.Add(Item);
                        Item = new OperationLogModel();
                        Item.Field = "W0100";
                        Item.NewValue = txtProductNo.Text;
                        OList.Add(Item);
                        Item = new OperationLogModel();
                        Item.Field = "W0122";
                        Item.NewValue = txtTargetBatchNum.Text;
                        // The old value recorded for the target field is the planned batch count
                        // shown in txtOrderBatchNum.
                        Item.OldValve = txtOrderBatchNum.Text;
                        OList.Add(Item);
                        new B_OperationLog().AddOperationLogs(OList, O);
                    }
                    catch (Exception er) { Log.GetIns().WriteErrorLog(er, Log.LogType.DEBUG); }
                }

                // Reached for flags 1 and 2 and any unrecognised flag, but not when a check
                // returned earlier; TargetBatchNum was set before the flag check, so .Value has a
                // value.
                if (this.EndModifyWorkOrder != null)
                    this.EndModifyWorkOrder(txtWorkOrderNo.Text, wom.TargetBatchNum.Value);

                DialogResult = DialogResult.OK;
            }
            catch (Exception E)
            {
                // The form stays open after an error, and any updates that completed before the
                // throw remain in effect.
                MessageBox.Show(E.Message);
            }
        }
    }
}
