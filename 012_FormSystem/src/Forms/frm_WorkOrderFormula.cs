/*
 * Shows, read-only, the materials and parameters of one work order's recipe. The order number
 * given to the constructor is kept and used once the form loads. On load, the form shows or hides
 * columns according to Veltevex flags and then binds the grid to B_WorkOrder.GetWorkOrderFormula.
 */
using System;
using System.Windows.Forms;
using FormSystem.Common;
using FormSystem.BLL;

namespace FormSystem.Forms
{
    /// <summary>
    /// 生产工单配方界面
    /// </summary>
    public partial class frm_WorkOrderFormula : FrmTemp
    {
        private string WorkOrderNo = string.Empty;
        /// <summary>
        /// 生产工单配方界面
        /// </summary>
        /// <param name="_WorkOrderNo">工单编号</param>
        public frm_WorkOrderFormula(string _WorkOrderNo)
        {
            WorkOrderNo = _WorkOrderNo;
            InitializeComponent();
        }

        private void frm_WorkOrderFormula_Load(object sender, EventArgs e)
        {
            try
            {
                fromInitialize();
                Speed2.Visible = false;
                Speed3.Visible = false;
                Inching.Visible = false;
                // Veltevex.Drop decides whether the DropDiff column is shown.
                if (Veltevex.Drop)
                {
                    DropDiff.Visible = true;
                }
                else
                {
                    DropDiff.Visible = false;
                }
                // When ScaleNum is 0, this overrides the Drop setting above, leaving only material
                // number, weight and tolerance visible.
                if (Veltevex.ScaleNum == 0)
                {
                    ChannelNo.Visible = false;
                    Speed2.Visible = false;
                    Speed3.Visible = false;
                    Inching.Visible = false;
                    DropDiff.Visible = false;
                }
                B_WorkOrder bwo =new B_WorkOrder();
                // With auto-generation off, only the designer columns appear, each filled from the
                // source field named in its DataPropertyName.
                dgvWoFormula.AutoGenerateColumns = false;
                dgvWoFormula.DataSource = bwo.GetWorkOrderFormula(WorkOrderNo);

            }
            catch (Exception ex)
            {
                // Any load failure is shown to the user, and DialogResult Cancel then closes the
                // form when it was opened as a dialog.
                MessageBox.Show(ex.Message);
                DialogResult = DialogResult.Cancel;
            }
        }
    }
}
