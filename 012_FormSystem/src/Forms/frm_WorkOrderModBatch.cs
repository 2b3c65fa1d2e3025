/*
 * Edits the target batch count of a single work order and, when Veltevex.MESExist is set, its
 * finish batch count. Load copies the supplied WorkOrderModel into the text boxes, keeping the id
 * in txtWorkOrderNo.Tag. btnSave_Click validates the input, then asks
 * B_WorkOrder.CanBeModifyTargetBatchNum for the order's state and branches on it. A running order
 * is checked against the shared GlobalEvent "RealTimeWorkOrder" entry, and that entry is
 * rewritten. After a successful save, EndModifyWorkOrder is raised and DialogResult becomes OK.
 */
using System;
using System.Windows.Forms;
using FormSystem.Common;
using FormSystem.BLL;
using FormSystem.Model;
using System.Collections;
using System.Collections.Generic;
using ComponentParts;
using System.Collections.Concurrent;
using OperationLogModel = global::FrmTemp.OperationLogModel;

namespace FormSystem.Forms
{
    public partial class frm_WorkOrderModBatch : FrmTemp
    {

        #region 局部变量

        /// <summary>
        /// Original order as passed in; its FinishBatchNum is the baseline for every finish batch
        /// check and for the change log.
        /// </summary>
        private WorkOrderModel Wom = new WorkOrderModel();

        /// <summary>
        /// Raised after a successful save with the order number and the new target batch count.
        /// </summary>
        public event PopEventArgs EndModifyWorkOrder;
        public delegate void PopEventArgs(string workOrderNo, int Batch);

        #endregion

        /// <summary>
        /// Stores the caller's dictionary in GlobalEvent; btnSave_Click both reads and writes its
        /// "RealTimeWorkOrder" entry.
        /// </summary>
        public frm_WorkOrderModBatch(WorkOrderModel wom, DictionaryEx<string,Hashtable> dicGlobalEvent)
        {
            InitializeComponent();

            Wom = wom;
            GlobalEvent = dicGlobalEvent;
        }
        private void frm_WorkOrderModBatch_Load(object sender, EventArgs e)
        {
            try
            {
                fromInitialize();
                // The id is kept as a string in Tag and parsed back into modWom.id on save; a null
                // Tag gives id 0.
                txtWorkOrderNo.Tag = Wom.id.ToString();
                txtWorkOrderNo.Text = Wom.WorkOrderNo;
                txtProductNo.Text = Wom.ProductNo;
                txtOrderBatchNum.Text = Wom.OrderBatchNum.ToString();
                txtTargetBatchNum.Text = Wom.TargetBatchNum.ToString();
                txtFinishBatchNum.Text = Wom.FinishBatchNum.ToString();
                // The finish batch field only appears with MES, but it still holds
                // Wom.FinishBatchNum and is validated on save either way.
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
            catch (Exception ex)
            {
                // Load errors are only logged, so the form stays open with whatever fields were
                // already filled.
                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.生产工单);
            }
        }
        private void btnSave_Click(object sender, EventArgs e)
        {
            WorkOrderModel modWom = new WorkOrderModel();
            modWom.id = txtWorkOrderNo.Tag == null ? 0 : int.Parse(txtWorkOrderNo.Tag.ToString());
            string s目标批次 = txtTargetBatchNum.Text.Trim();
            string s完工批次 = txtFinishBatchNum.Text.Trim();
            if (!new Veltevex().isPosNum(s目标批次))
            {
                MessageBox.Show(Veltevex.GetWordByCode("W0124", "批次格式必须为整数"));
                txtTargetBatchNum.SelectAll();
                txtTargetBatchNum.Focus();
                return;
            }
            // Besides what isPosNum accepts, the finish batch also passes when it is exactly "0".
            if (!new Veltevex().isPosNum(s完工批次) && s完工批次 != "0")
            {
                MessageBox.Show(Veltevex.GetWordByCode("W0124", "批次格式必须为整数"));
                txtFinishBatchNum.SelectAll();
                txtFinishBatchNum.Focus();
                return;
            }
            // modWom carries only id and TargetBatchNum at this point, and that is what
            // UpdateWorkOrder receives below.
            modWom.TargetBatchNum = int.Parse(s目标批次);
            try
            {
                B_WorkOrder bwo = new B_WorkOrder();
                int returnvalue = bwo.CanBeModifyTargetBatchNum(modWom);

                if (returnvalue == 3)//已完工
                {
                    MessageBox.Show(Veltevex.GetWordByCode("W0115", "工单已完工,无法修改目标批次"));
                    return;
                }
                else if (returnvalue == 2) //正在生产
                {
                    int number = 1;
                    // Without a CurrentBatch value the floor is 1; with CurrentBatch 5, a target
                    // of 4 is rejected and 5 is accepted.
                    if (GlobalEvent.ContainsKey("RealTimeWorkOrder") && GlobalEvent["RealTimeWorkOrder"] != null && GlobalEvent["RealTimeWorkOrder"].ContainsKey("CurrentBatch") && GlobalEvent["RealTimeWorkOrder"]["CurrentBatch"] != null)
                    {
                        number = int.Parse(GlobalEvent["RealTimeWorkOrder"]["CurrentBatch"].ToString());
                    }
                    string workOrderNo = "";
                    if (GlobalEvent.ContainsKey("RealTimeWorkOrder") && GlobalEvent["RealTimeWorkOrder"] != null && GlobalEvent["RealTimeWorkOrder"].ContainsKey("WorkOrderNo") && GlobalEvent["RealTimeWorkOrder"]["WorkOrderNo"] != null)
                    {
                        workOrderNo = GlobalEvent["RealTimeWorkOrder"]["WorkOrderNo"].ToString();
                    }
                    // The typed order number must equal the real-time WorkOrderNo; when that key
                    // is absent, workOrderNo stays empty and the save is refused here.
                    if (txtWorkOrderNo.Text != workOrderNo)//如果目标批次的修改是不是当前工单号，说明当前正在生产的工单已完工，提示工单已完工
                    {
                        MessageBox.Show(Veltevex.GetWordByCode("W0115", "工单已完工,无法修改目标批次"));
                        return;
                    }
                    if (modWom.TargetBatchNum < number)
                    {
                        MessageBox.Show(Veltevex.GetWordByCode("W0125", "目标批次数不可小于已生产批次数"));
                        txtTargetBatchNum.SelectAll();
                        return;
                    }
                    if (Veltevex.MESExist)
                    {
                        // While the order runs, the finish batch must stay equal to the value
                        // loaded into Wom.
                        if (int.Parse(s完工批次) != Wom.FinishBatchNum)
                        {
                            MessageBox.Show(Veltevex.GetWordByCode("W0610", "此工单正在生产不允许修改完工批次"));
                            txtFinishBatchNum.SelectAll();
                            txtFinishBatchNum.Focus();
                            return;
                        }
                    }
                    bwo.UpdateWorkOrder(modWom);
                    //根据Action去更新实时工单值，修改目标批次值
                    string action = "0";
                    if (GlobalEvent.ContainsKey("RealTimeWorkOrder") && GlobalEvent["RealTimeWorkOrder"] != null && GlobalEvent["RealTimeWorkOrder"].ContainsKey("Action") && GlobalEvent["RealTimeWorkOrder"]["Action"] != null)
                    {
                        action = GlobalEvent["RealTimeWorkOrder"]["Action"].ToString();
                    }
                    // A missing or "0" Action becomes "1", and any other value is incremented,
                    // e.g. "4" becomes "5", so each save changes it.
                    if (action == "0")
                    {
                        action = "1";
                    }
                    else
                    {
                        action = (Convert.ToInt32(action) + 1).ToString();
                    }
                    Hashtable hash = new Hashtable();
                    hash.Add("Action", action);
                    hash.Add("TargetBatchNum", modWom.TargetBatchNum);
                    // The new Hashtable replaces the whole entry, so it holds only Action and
                    // TargetBatchNum; earlier keys such as CurrentBatch and WorkOrderNo are not
                    // carried over.
                    if (GlobalEvent.ContainsKey("RealTimeWorkOrder"))
                    {
                        GlobalEvent["RealTimeWorkOrder"] = hash;
                    }
                    else
                    {
                        GlobalEvent.Add("RealTimeWorkOrder", hash);
                    }
                }
                else if (returnvalue == 1) //未生产
                {
                    if (!bwo.isTargetBatchNumOK(modWom))
                    {
                        MessageBox.Show(Veltevex.GetWordByCode("W0126", "目标批次数不可小于等于完工批次"));
                        txtTargetBatchNum.SelectAll();
                        return;
                    }
                    //直接更新工单目标批次数据库即可
                    if (!Veltevex.MESExist)
                    {
                        bwo.UpdateWorkOrder(modWom);
                    }
                    // With MES, the new target is saved only after these checks pass.
                    if (Veltevex.MESExist)
                    {
                        // With scales, the finish batch may rise by at most MachineNum()/2; e.g.
                        // MachineNum 6 gives 3, so from 10 the values 10 to 13 pass, while 14 or 9
                        // are rejected.
                        if (Veltevex.ScaleNum > 0)
                        {
                            int ScaleNum = Veltevex.MachineNum() / 2;
                            if ((int.Parse(s完工批次) != Wom.FinishBatchNum)
                                && ((int.Parse(s完工批次) - Wom.FinishBatchNum) < 0 || (int.Parse(s完工批次) - Wom.FinishBatchNum) > ScaleNum))
                            {
                                MessageBox.Show(Veltevex.GetWordByCode("W0611", "完工批次非法修改"));
                                txtFinishBatchNum.SelectAll();
                                txtFinishBatchNum.Focus();
                                return;
                            }
                        }
                        else
                        {
                            // Without scales, the finish batch may only stay the same or rise by
                            // exactly 1.
                            if ((int.Parse(s完工批次) != Wom.FinishBatchNum) && ((int.Parse(s完工批次) - Wom.FinishBatchNum) != 1))
                            {
                                MessageBox.Show(Veltevex.GetWordByCode("W0611", "完工批次非法修改"));
                                txtFinishBatchNum.SelectAll();
                                txtFinishBatchNum.Focus();
                                return;
                            }

                        }


                        // Finish must stay below target, e.g. with target 20, a finish of 20 is
                        // rejected.
                        if (int.Parse(s完工批次) >= modWom.TargetBatchNum)
                        {
                            MessageBox.Show(Veltevex.GetWordByCode("W0572", "完工批次数不可大于等于目标批次数"));
                            txtTargetBatchNum.SelectAll();
                            return;
                        }

                        // The target is saved first; only afterwards are FinishBatchNum and
                        // WorkOrderNo set on modWom for UpdateFinishBatchNum.
                        bwo.UpdateWorkOrder(modWom);
                        modWom.FinishBatchNum = int.Parse(s完工批次);
                        modWom.WorkOrderNo = txtWorkOrderNo.Text;

                        ArrayList writer = new ArrayList();
                        writer.Add("修改完工批次开始,工单号:" + modWom.WorkOrderNo);
                        bwo.UpdateFinishBatchNum(modWom);
                        // The log line pairs the old value from Wom with the new one, e.g. "3->4".
                        writer.Add("修改完工批次结束,完工批次:" + Wom.FinishBatchNum.ToString() + "->" + modWom.FinishBatchNum);
                        FilesOperation.Log.GetIns().WriteReadmeLog(writer, FilesOperation.Log.LogType.生产工单, "UpdateBatch");
                    }
                    // A failure while writing the operation log is only logged and does not stop
                    // the dialog from closing with OK.
                    try
                    {
                        OperationLogModel ol = new OperationLogModel();
                        ol.Operator = Veltevex.UserName;
                        ol.OperatingForm = "W0098";
                        ol.OperatingType = "W0109";
                        ol.OperatingObject = txtWorkOrderNo.Text;
                        ol.OperatingTime = DateTime.Now;
                        List<OperationLogModel> lst_ol = new List<OperationLogModel>();
                        OperationLogModel olField = new OperationLogModel();
                        olField.Field = "W0084";
                        olField.NewValue = txtWorkOrderNo.Text;
                        lst_ol.Add(olField);
                        olField = new OperationLogModel();
                        olField.Field = "W0100";
                        olField.NewValue = txtProductNo.Text;
                        lst_ol.Add(olField);
                        olField = new OperationLogModel();
                        olField.Field = "W0122";
                        olField.NewValue = txtTargetBatchNum.Text;
                        // The old value recorded is the planned batch count from txtOrderBatchNum,
                        // not Wom.TargetBatchNum.
                        olField.OldValve = txtOrderBatchNum.Text;
                        lst_ol.Add(olField);
                        B_OperationLog blog = new B_OperationLog();
                        blog.AddOperationLogs(lst_ol, ol);
                    }
                    catch (Exception ex)
                    {
                        FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.生产工单);
                    }
                }

                // Reached by every path that did not return early, including a returnvalue outside
                // 1 to 3, where no update was made above.
                if (EndModifyWorkOrder != null)
                {
                    EndModifyWorkOrder(txtWorkOrderNo.Text, modWom.TargetBatchNum.Value);
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }


        }
    }
}
