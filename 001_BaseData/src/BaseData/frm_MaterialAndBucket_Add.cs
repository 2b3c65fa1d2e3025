/*
 * Collects a part number, name, unit barcode weight and useful life, checks them in a fixed order,
 * and passes the filled PartsModel to B_MaterialAndBucket to be inserted. When a check fails, the
 * form shows a localized message, using a built-in Chinese text if GetWordByCode returns null,
 * focuses the box at fault and stops the save. After a successful insert it raises EndAddPart,
 * clears the inputs for the next entry, and closes with OK only when the save-and-close box is
 * checked. One pm instance is reused across saves, so each field this form sets is reassigned on
 * every click.
 */
using System;
using System.Windows.Forms;

namespace BaseData
{
    public partial class frm_MaterialAndBucket_Add : BaseData.FrmTemp
    {
        private FormSystem.Model.PartsModel pm = new FormSystem.Model.PartsModel();
        /// <summary>
        /// Raised after each successful insert, not when the form closes; with no subscriber the
        /// null check skips it.
        /// </summary>
        public event PopEventArgs EndAddPart;
        public delegate void PopEventArgs();

        /// <summary>
        /// Veltevex.Language is set through the type, so it is a static setting and later
        /// GetWordByCode lookups read this language.
        /// </summary>
        public frm_MaterialAndBucket_Add(string language)
        {
            InitializeComponent();
            base.FrmLanguage = language;
            FormSystem.Common.Veltevex.Language = language;
        }

        /// <summary>
        /// 保存按鈕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                pm.PartNo = txtPartNo.Text.Trim().ToString();
                pm.PartName = txtPartName.Text.Trim().ToString();


                // The number must be non-blank and pass isRegularWords before the name is checked,
                // so only the first failing field is reported.
                if (string.IsNullOrWhiteSpace(pm.PartNo))
                {
                    string message = FormSystem.Common.Veltevex.GetWordByCode("W0027");
                    MessageBox.Show((message == null) ? "物料编号不可为空" : message);
                    txtPartNo.Focus();
                    return;
                }
                else if (!new FormSystem.Common.Veltevex().isRegularWords(pm.PartNo))
                {
                    string message = FormSystem.Common.Veltevex.GetWordByCode("W0821");
                    MessageBox.Show((message == null) ? "物料编号只能包含字母、数字、中线和下划线且必须以字母或数字开头" : message);
                    txtPartNo.SelectAll();
                    txtPartNo.Focus();
                    return;
                }


                if (string.IsNullOrWhiteSpace(pm.PartName))
                {
                    string outMsg = FormSystem.Common.Veltevex.GetWordByCode("W0028");
                    MessageBox.Show((outMsg == null) ? "物料名称不可为空" : outMsg);
                    txtPartName.Focus();
                    return;
                }

                // Every part added here gets the same class and unit, whatever the user typed.
                pm.PartClass = "5";//桶
                pm.Units = "kg";//桶

                string UnitBarcodeWeight = this.txtUnitBarcodeWeight.Text.Trim();
                // A blank weight is stored as zero; non-blank text must pass isFloat before
                // decimal.Parse runs.
                if (!string.IsNullOrEmpty(UnitBarcodeWeight))
                {
                    if (!new FormSystem.Common.Veltevex().isFloat(UnitBarcodeWeight))
                    {
                        string outMsg = FormSystem.Common.Veltevex.GetWordByCode("W0023");
                        MessageBox.Show((outMsg == null) ? "单位条码重量必须为数字格式" : outMsg);
                        txtUnitBarcodeWeight.Focus();
                        txtUnitBarcodeWeight.SelectAll();
                        return;
                    }
                    pm.UnitBarcodeWeight = decimal.Parse(UnitBarcodeWeight);
                }
                else
                {
                    pm.UnitBarcodeWeight = decimal.Zero;
                }
                
                // Bag weight is always zero for parts added here.
                pm.UnitBagWeight = decimal.Zero;//桶
                string usefulLife = this.txtUsefulLife.Text.Trim();
                if (!string.IsNullOrEmpty(usefulLife))
                {
                    if (!new FormSystem.Common.Veltevex().isPosNum(usefulLife))
                    {
                        string outMsg = FormSystem.Common.Veltevex.GetWordByCode("W0025");
                        MessageBox.Show((outMsg == null) ? "质保期必须为数字格式" : outMsg);
                        txtUsefulLife.Focus();
                        txtUsefulLife.SelectAll();
                        return;
                    }
                    // If the text passes isPosNum but is outside the int range, int.Parse throws
                    // and the catch below shows the exception text.
                    pm.UsefulLife = int.Parse(txtUsefulLife.Text.Trim());
                }
                else
                {
                    pm.UsefulLife = 0;
                }

                FormSystem.BLL.B_MaterialAndBucket bll = new FormSystem.BLL.B_MaterialAndBucket();
                // The database duplicate check runs only after every local check has passed.
                if (bll.isPartNoExisting(pm))
                {
                    string outMsg = FormSystem.Common.Veltevex.GetWordByCode("W0026");
                    MessageBox.Show((outMsg == null) ? "该物料编号已存在,无法重复增加!" : outMsg);
                    txtPartNo.Focus();
                    txtPartNo.SelectAll();
                    return;
                }

                bll.AddParts(pm);

                if (this.EndAddPart != null)
                {
                    this.EndAddPart();
                }

                // txtUnitBarcodeWeight is not cleared, so its value stays in place for the next
                // entry.
                txtPartNo.Clear();
                txtPartName.Clear();
                txtUsefulLife.Clear();
                txtPartNo.Focus();

                // Setting DialogResult closes a form shown with ShowDialog; when the box is
                // unchecked the form stays open for another entry.
                if (cbClose.Checked)
                {
                    this.DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing or the BLL calls are shown as raw text, and the inputs
                // keep their values.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
