/*
 * Adds one manually weighed material to a formula, following the same load, validate, duplicate
 * check, add and log path as frm_FormulaEntryAdd but without a tank list. Materials come from
 * GetManualMaterials, the entry is stored with IsManualMaterial set to true, and the log records
 * three fields under form code W0737. The parameterless constructor leaves fm as an empty
 * FormulaModel, so the code box and the saved entry's formula fields then come from that default
 * object.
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
    public partial class frm_FormulaEntryAddManual : FrmTemp.FrmTemp
    {
        public delegate void ParamEventArgs();//委托
        /// <summary>
        /// Raised once per stored entry; subscribers get no arguments and must reload what they
        /// show themselves.
        /// </summary>
        public event ParamEventArgs AfterAdd;//委托事件

        FormulaModel fm = new FormulaModel();
        public frm_FormulaEntryAddManual()
        {
            InitializeComponent();
        }

        public frm_FormulaEntryAddManual(FormulaModel _fm)
        {
            // fm is set before InitializeComponent; the order has no effect here because fm is
            // first read in Load.
            fm = _fm;
            InitializeComponent();
           
        }
        private void frm_FormulaEntryAddManual_Load(object sender, EventArgs e)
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
                // Load errors go only to the window log, so the dialog still appears, possibly
                // with an empty material list.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.窗口日志);
            }
        }

        private void bindCB()
        {
            try
            {
                B_Formula mtg = new B_Formula();
                DataTable dt = mtg.GetManualMaterials();
                cbMaterial.DisplayMember = "PartName";
                cbMaterial.ValueMember = "PartNo";
                // Members are set before DataSource so the list shows PartName and exposes PartNo
                // as SelectedValue, which save stores as MaterialNo.
                cbMaterial.DataSource = dt;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void btnSave_Click(object sender, EventArgs e)
        {
            // With no selected part number, save returns silently.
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
                // An empty or non-numeric weight stops the save, shows the W0047 message and
                // selects the text for retyping.
                if (string.IsNullOrEmpty(fWt) || !new Veltevex().isFloat(fWt))
                {
                    MessageBox.Show(Veltevex.GetWordByCode("W0047", "请输入正确格式的重量"));
                    txtWt.Focus();
                    txtWt.SelectAll();
                    return;
                }
                decimal weight = 1000;
                // Grams entered are stored divided by 1000, e.g. 1500 g becomes 1.5.
                pm.MaterialWeight = decimal.Parse(fWt) / weight;

                B_Formula bl = new B_Formula();
                //判断料号是否已存在
                if (bl.IsExistFormulaEntry(pm))
                {
                    MessageBox.Show(Veltevex.GetWordByCode("W0026", "该料号已存在,无法重复增加"));
                    cbMaterial.Focus();
                    return;
                }

                // The named IsManualMaterial argument is what sets this add apart from the call in
                // frm_FormulaEntryAdd.
                bl.AddFormulaEntry(pm,IsManualMaterial:true);
                //日志记录
                try
                {
                    List<OperationLogModel> logModelList = new List<OperationLogModel>();
                    OperationLogModel model = new OperationLogModel()
                    {
                        Operator = Veltevex.UserName,
                        OperatingForm = "W0737",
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
                    logModel3.Field = "W0037"; //W0037
                    // The logged weight is in grams again, with at most one decimal: 1.5 × 1000
                    // prints as "1500".
                    logModel3.NewValue = (pm.MaterialWeight * 1000).ToString("0.#");
                    logModelList.Add(logModel3);
                    new B_OperationLog().AddOperationLogs(logModelList, model);//记录日志
                }
                catch (Exception addex)
                {
                    // The entry is already stored here, so a logging failure is only written to
                    // the window log and the form carries on.
                    Log.GetIns().WriteErrorLog(addex, Log.LogType.窗口日志);
                }
                txtWt.Clear();
                // The weight box is cleared but the material selection stays, ready for the next
                // entry.
                if (AfterAdd != null) AfterAdd();//回调加载参数
            }
            catch (Exception ex)
            {
                // Errors from the duplicate check or the add are shown as a message box and skip
                // the callback.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
