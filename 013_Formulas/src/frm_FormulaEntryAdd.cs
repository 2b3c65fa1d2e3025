/*
 * Adds one material line to an existing formula. On load it shows the formula code passed to the
 * constructor and fills the material and tank lists from a single table. On save it checks the
 * weight, rejects a material already in the formula, stores the entry, writes an operation log and
 * raises AfterAdd. The FormulaModel held in fm supplies the code, version and GUID for every saved
 * entry, so the constructor must be given one before the form loads. The form stays open after a
 * save, so several entries can be added in a row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using FormSystem.Model;
using FormSystem.BLL;
using FrmTemp;
using RedisService;
using FormSystem.Common;

namespace Formulas
{
    public partial class frm_FormulaEntryAdd : FrmTemp.FrmTemp
    {
        public delegate void ParamEventArgs();//委托
        /// <summary>
        /// Raised after each stored entry; it carries no data, so a subscriber rereads whatever it
        /// needs.
        /// </summary>
        public event ParamEventArgs AfterAdd;//委托事件

        FormulaModel fm = new FormulaModel();  
        public frm_FormulaEntryAdd(FormulaModel _fm)
        {
          
            InitializeComponent();
            // Replaces the default FormulaModel made by the field initializer; Load and save both
            // read this instance.
            fm = _fm;
        }

        private void frm_FormulaEntryAdd_Load(object sender, EventArgs e)
        {
            try
            {
                this.fromInitialize();
                txtFormulaCode.Text = fm.FormulaCode;
                txtFormulaCode.Tag = fm.GUID;
                bindCB();
            }
            catch (Exception ex)
            {
                // A failure during load is only written to the window log, so the dialog still
                // opens with whatever was filled before the exception.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.窗口日志);
            }
        }

        private void bindCB()
        {
            try
            {
                B_Formula blF = new B_Formula();
                DataTable dt = blF.GetTankAndMaterials();
                cbMaterial.DisplayMember = "PartName";
                cbMaterial.ValueMember = "PartNo";
                cbTank.DisplayMember = "BucketNo";
                cbTank.ValueMember = "BucketNo";
                // Both combos take the same DataTable, so under the form's BindingContext they
                // share one current position: choosing a material moves the tank list to the same
                // row, and that is the tank later logged. Display and value members are set first
                // so the lists bind straight to those columns.
                cbMaterial.DataSource = dt;
                cbTank.DataSource = dt;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // With no selected material, nothing is saved and no message is shown.
            if (cbMaterial.SelectedValue == null) return;
            if (string.IsNullOrEmpty(cbMaterial.SelectedValue.ToString())) return;

            try
            {
                FormulaEntryParamModel pm = new FormulaEntryParamModel();
                pm.FormulaCode = fm.FormulaCode;
                pm.FormulaVersion = fm.FormulaVersion;
                pm.MaterialNo = cbMaterial.SelectedValue.ToString();
                pm.MFormulaGUID = fm.GUID;
                //配方重量
                string fWt = txtWt.Text.Trim();
                if (string.IsNullOrEmpty(fWt) || !new Veltevex().isFloat(fWt))
                {
                    MessageBox.Show(Veltevex.GetWordByCode("W0047", "请输入正确格式的重量"));
                    txtWt.Focus();
                    txtWt.SelectAll();
                    return;
                }
                decimal weight = 1000;
                // Input is in grams and is stored divided by 1000, e.g. 250 becomes 0.25.
                pm.MaterialWeight = decimal.Parse(fWt) / weight;

                // The duplicate check runs before the add, so an entry matching pm shows a message
                // and returns with focus on the material list.
                B_Formula blFormula = new B_Formula();
                //判断料号是否已存在
                if (blFormula.IsExistFormulaEntry(pm))
                {
                    MessageBox.Show(Veltevex.GetWordByCode("W0026", "该料号已存在,无法重复增加"));
                    cbMaterial.Focus();
                    return;
                }
                blFormula.AddFormulaEntry(pm);
                //日志记录
                try
                {
                    List<OperationLogModel> logModelList = new List<OperationLogModel>();
                    OperationLogModel model = new OperationLogModel()
                    {
                        Operator = Veltevex.UserName,
                        OperatingForm = "W1194",
                        OperatingType = "W1189",
                        OperatingObject = pm.MaterialNo,
                        OperatingTime = DateTime.Now
                    };
                    OperationLogModel logModel1 = new OperationLogModel();//短代码
                    logModel1.Field = "W0030"; //W0030配方编号
                    logModel1.NewValue = pm.FormulaCode;
                    logModelList.Add(logModel1);
                    OperationLogModel logModel2 = new OperationLogModel();//短代码
                    logModel2.Field = "W0003"; //W0003 物料编号
                    logModel2.NewValue = pm.MaterialNo;
                    logModelList.Add(logModel2);
                    OperationLogModel logModel3 = new OperationLogModel();//短代码
                    logModel3.Field = "W0013"; //W0013
                    logModel3.NewValue = cbTank.SelectedValue.ToString();
                    logModelList.Add(logModel3);
                    OperationLogModel logModel4 = new OperationLogModel();//短代码
                    logModel4.Field = "W0037"; //W0037
                    // Weight is logged back in grams with at most one decimal, e.g. 0.01234 × 1000
                    // = 12.34 prints as "12.3".
                    logModel4.NewValue = (pm.MaterialWeight * 1000).ToString("0.#");
                    logModelList.Add(logModel4);
                    new B_OperationLog().AddOperationLogs(logModelList, model);//记录日志
                }
                catch (Exception addex)
                {
                    // The entry is already stored at this point, so a logging error only goes to
                    // the window log and the weight box is still cleared and AfterAdd still
                    // raised.
                    Log.GetIns().WriteErrorLog(addex, Log.LogType.窗口日志);
                }
                txtWt.Clear();
                // Only the weight is cleared, keeping the material selection; the null check skips
                // the call when nothing has subscribed.
                if (AfterAdd != null) AfterAdd();//回调加载参数
            }
            catch (Exception ex)
            {
                // Errors from the duplicate check or the add are shown as a message, and AfterAdd
                // is then not raised.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
