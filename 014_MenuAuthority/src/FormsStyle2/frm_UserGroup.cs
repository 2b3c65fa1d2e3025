/*
 * Shows user groups in a read-only grid filled from bu.GetUserGroupNotSa() and maintains them
 * through the grid's add, delete and edit menu items. The constructor lays out the grid and hooks
 * right-click selection, and the Load event binds the data. Add and edit both open frm_UserAGroup
 * modally with _AddComplete subscribed to its AddComplete event, which rebinds the grid and
 * selects the row for the returned group number. Delete confirms, calls bu.DeleteGroup with the
 * first selected row's number, and rebinds only on success.
 */
using RedisService;
using MenuAuthority.BLL;
using MenuAuthority.Model;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

//===============================================================
//======= 用户组管理窗体
//===============================================================

namespace MenuAuthority.FormsStyle2
{
    public partial class frm_UserGroup : MenuAuthority.FormsStyle2.frm_template
    {
        DataRow[] dr;
        /// <summary>
        /// Business object shared by binding and deletion.
        /// </summary>
        B_User bu = new B_User();
        public frm_UserGroup()
        {
            InitializeComponent();
            _InitDGV(dgvGroup);
            CreateContextMenuStrip();
        }

        /// <summary>
        /// Read-only, full-row selection means a click always targets whole groups; any exception
        /// here is logged rather than shown, and the form still opens.
        /// </summary>
        private void _InitDGV(DataGridView dgv)
        {
            try
            {
                dgv.Dock = DockStyle.Fill;
                dgv.AllowUserToAddRows = false;
                dgv.AllowUserToResizeRows = false;
                // Keeps only the four designer columns, which pick their values by
                // DataPropertyName; otherwise binding would add a column for every field of the
                // data source.
                dgv.AutoGenerateColumns = false;
                dgv.BackgroundColor = Color.White;
                dgv.ReadOnly = true;
                dgv.RowHeadersVisible = false;
                dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                this.StartPosition = FormStartPosition.CenterScreen;
                this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                dgv.CellMouseDown += new DataGridViewCellMouseEventHandler(dgvGroup_CellMouseDown);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MenuAuthority);
            }

        }

        /// <summary>
        /// Makes a right-click on a data cell pick that row before the context menu opens, so
        /// delete and edit act on it. Header clicks have index -1 and are ignored.
        /// </summary>
        private void dgvGroup_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Right
                && e.RowIndex >= 0
                && e.ColumnIndex >= 0)
                {
                    // An already selected row keeps any multi-row selection intact; clicking an
                    // unselected row replaces the selection with that row alone.
                    if (!dgvGroup.Rows[e.RowIndex].Selected)
                    {
                        dgvGroup.ClearSelection();
                        dgvGroup.Rows[e.RowIndex].Selected = true;
                    }

                    // The current cell moves only when exactly one row is selected.
                    if (dgvGroup.SelectedRows.Count == 1)
                    {
                        dgvGroup.CurrentCell = dgvGroup.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void CreateContextMenuStrip()
        {

        }

        private void frm_UserGroup_Load(object sender, EventArgs e)
        {
            try
            {

                _BindGroup();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

        }

        /// <summary>
        /// Errors are logged, and the grid keeps its previous data.
        /// </summary>
        private void _BindGroup()
        {
            try
            {
                dgvGroup.AutoGenerateColumns = false;
                if (this.Tag != null)
                {
                    string strGroupTag = this.Tag.ToString().Trim();
                }
                dgvGroup.DataSource = bu.GetUserGroupNotSa();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.MenuAuthority);
            }

        }

        #region 分组维护

        /// <summary>
        /// Matching trims both sides, so " G01 " selects the row whose UserGroupNo is "G01"; the
        /// loop stops at the first match.
        /// </summary>
        private void _AddComplete(string pGroupNo)
        {
            _BindGroup();
            foreach (DataGridViewRow row in dgvGroup.Rows)
            {
                row.Selected = false;
                if (row.Cells["UserGroupNo"].Value.ToString().Trim() == pGroupNo.Trim())
                {
                    row.Selected = true;
                    break;
                }

            }
        }

        /// <summary>
        /// No model is passed, so the dialog starts empty for a new group.
        /// </summary>
        private void tsmiGroupAdd_Click(object sender, EventArgs e)
        {
            try
            {
                frm_UserAGroup frmAG = new frm_UserAGroup();
                frmAG.AddComplete += new frm_UserAGroup.DelegAddComplete(_AddComplete);
                frmAG.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void tsmiGroupDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvGroup.SelectedRows.Count < 1)
                {
                    return;
                }

                // Each lookup falls back to a built-in text when GetWordTextByCode returns null.
                string sMask = GetWordTextByCode("W0639");
                if (sMask == null) { sMask = "确定删除角色[{0}]?"; }
                string sCaption = GetWordTextByCode("W0640");
                if (sCaption == null) { sCaption = "删除角色"; }
                // The {0} placeholder takes the group number, e.g. "G01" gives "确定删除角色[G01]?";
                // answering No leaves the data untouched.
                if (MessageBox.Show(string.Format(sMask, dgvGroup.SelectedRows[0].Cells["UserGroupNo"].Value.ToString()), sCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                // Only the first selected row is deleted, even when several are selected.
                if (bu.DeleteGroup(dgvGroup.SelectedRows[0].Cells["UserGroupNo"].Value.ToString()))
                {
                    sMask = GetWordTextByCode("W0641");
                    if (sMask == null) { sMask = "删除成功"; }
                    MessageBox.Show(sMask);
                    _BindGroup();
                }
                else
                {
                    sMask = GetWordTextByCode("W0642");
                    if (sMask == null) { sMask = "删除失败"; }
                    // On failure the grid is not rebound.
                    MessageBox.Show(sMask);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void tsmiGroupEdit_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvGroup.SelectedRows.Count < 1)
                {
                    return;
                }
                // A DBNull cell becomes an empty string through ToString. The name and the valid
                // flag have no column; they come from the group's row, so that saving keeps them.
                DataRowView group = (DataRowView)dgvGroup.SelectedRows[0].DataBoundItem;
                // Fields are copied into a new model so the dialog opens prefilled. IsValid
                // becomes 1 or 0; a DBNull there makes Convert.ToBoolean throw, and the exception
                // text is shown.
                frm_UserAGroup frmAG = new frm_UserAGroup(new UserGroupModel
                {
                    GroupNo = dgvGroup.SelectedRows[0].Cells["UserGroupNo"].Value.ToString(),
                    GroupName = group["UserGroupName"].ToString(),
                    GroupNameText = dgvGroup.SelectedRows[0].Cells["UserGroupNameText"].Value.ToString(),
                    Notes = dgvGroup.SelectedRows[0].Cells["Notes"].Value.ToString(),
                    IsValid = Convert.ToBoolean(group["IsValid"]) ? 1 : 0
                });
                // The handler must be attached before ShowDialog, which blocks until the dialog
                // closes.
                frmAG.AddComplete += new frm_UserAGroup.DelegAddComplete(_AddComplete);
                frmAG.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        #endregion
    }



}
