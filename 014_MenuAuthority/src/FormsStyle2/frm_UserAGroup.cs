/*
 * Shows a dialog that either creates a user group or edits an existing one, depending on whether a
 * UserGroupModel was passed to the constructor. On load, edit mode copies that model into the text
 * boxes and locks the group number. On OK, the handler validates the inputs, builds a fresh model
 * from the trimmed field values and sends it to B_User as an add or an update. After either one
 * succeeds, the AddComplete event carries the group number back to any subscriber. Captions and
 * messages come from GetWordTextByCode, and the Chinese literal is used when that returns null.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using MenuAuthority.BLL;
using MenuAuthority.Common;
using MenuAuthority.Model;

#pragma warning disable CS0618

namespace MenuAuthority.FormsStyle2 {
	/// <summary>
	/// 用户组添加与编辑
	/// </summary>
	public class frm_UserAGroup : MenuAuthority.FormsStyle2.frm_template {

		/// <summary>
		/// Business-layer object that runs the group-number existence check, the insert and the
		/// update.
		/// </summary>
		B_User bu = new B_User();
		/// <summary>
		/// Null selects add mode; non-null selects edit mode and supplies the values shown on load.
		/// It is only set by the constructor, so the mode stays fixed for the life of the form.
		/// </summary>
		UserGroupModel _UserGroupMdl;
		DataRow[] dr;

		public frm_UserAGroup() {
			InitializeComponent();
		}

		public frm_UserAGroup(UserGroupModel pUgm) {
			InitializeComponent();
			this._UserGroupMdl = pUgm;
		}

		#region 事件

		/// <summary>
		/// Raised after a successful add and also after a successful update, with the trimmed group
		/// number; it is skipped when nobody has subscribed.
		/// </summary>
		public delegate void DelegAddComplete(String pGroupNo);
		public event DelegAddComplete AddComplete;

		#endregion 事件

		#region 窗口事件

		private void frm_UserAGroup_Load(object sender, System.EventArgs e)
		{
			try
			{
				if (_UserGroupMdl != null)
				{
					String Text_t = GetWordTextByCode("W0647") ?? "编辑角色";
					this.Text = Text_t;

					txtGroupNo.Text = _UserGroupMdl.GroupNo;
					txtGroupNo.ReadOnly = true;

					txtGroupName.Focus();
					txtGroupName.Text = _UserGroupMdl.GroupName;
					txtGroupNameText.Text = _UserGroupMdl.GroupNameText;
					txtNotes.Text = _UserGroupMdl.Notes;
					// IsValid is an int, so only exactly 1 ticks the box and any other value
					// clears it. The box is hidden, so in add mode the designer default of checked
					// is what gets saved, giving IsValid 1.
					chkIsValid.Checked = _UserGroupMdl.IsValid == 1;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(txtGroupNo.Text))
                {
                    MessageBox.Show(GetWordTextByCode("W0648") ?? "请输入角色编号");
                    txtGroupNo.Focus();
                    return;
                }
                if (String.IsNullOrWhiteSpace(txtGroupNameText.Text))
                {
                    MessageBox.Show(GetWordTextByCode("W0649") ?? "请输入角色名称");
                    txtGroupNameText.Focus();
                    return;
                }
                // The duplicate-number check runs only when adding, because in edit mode the
                // number box is read-only and already holds the existing number.
                if (_UserGroupMdl == null)
                {
                    if (bu.CheckGroupNoIfExists(this.txtGroupNo.Text.Trim()))
                    {
                        MessageBox.Show(GetWordTextByCode("W0650") ?? "该角色编号已存在，请重新输入");
                        txtGroupNo.SelectAll();
                        txtGroupNo.Focus();
                        return;
                    }
                }

                UserGroupModel groupMdl = new UserGroupModel();
                groupMdl.GroupNo = this.txtGroupNo.Text.Trim();
                // txtGroupName is hidden in the designer, so on add this is normally empty, while
                // the required, visible name comes from txtGroupNameText.
                groupMdl.GroupName = txtGroupName.Text.Trim();
                groupMdl.GroupNameText = txtGroupNameText.Text.Trim();
                groupMdl.Notes = this.txtNotes.Text.Trim();

                groupMdl.IsValid = this.chkIsValid.Checked ? 1 : 0;

                if (this._UserGroupMdl == null)
                {
                    if (bu.AddGroup(groupMdl))
                    {
                        MessageBox.Show(GetWordTextByCode("W0651") ?? "新增成功");

                        if (AddComplete != null)
                        {
                            AddComplete(this.txtGroupNo.Text.Trim()); // 通知 父窗体
                        }
                    }
                    else
                    {
                        MessageBox.Show(GetWordTextByCode("W0652") ?? "新增失败");
                    }
                }
                else
                {
                    if (bu.UpdateGroup(groupMdl))
                    {
                        MessageBox.Show(GetWordTextByCode("W0653") ?? "编辑成功");

                        if (AddComplete != null)
                        {
                            AddComplete(this.txtGroupNo.Text.Trim()); // 通知 父窗体
                        }
                    }
                    else
                    {
                        MessageBox.Show(GetWordTextByCode("W0654") ?? "编辑失败");
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        #endregion 窗口事件

        #region 窗体设计器生成的代码

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblUserGroupNo;
        private System.Windows.Forms.Label lblUserGroupName;
        private System.Windows.Forms.Label lblUserGroupName2;
        private System.Windows.Forms.Label lblNotes;
        private System.Windows.Forms.TextBox txtGroupNo;
        private System.Windows.Forms.TextBox txtGroupName;
        private System.Windows.Forms.TextBox txtGroupNameText;
        private System.Windows.Forms.TextBox txtNotes;
        private System.Windows.Forms.CheckBox chkIsValid;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        protected override void Dispose(bool disposing) {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.lblUserGroupNo = new System.Windows.Forms.Label();
            this.lblUserGroupName = new System.Windows.Forms.Label();
            this.lblUserGroupName2 = new System.Windows.Forms.Label();
            this.lblNotes = new System.Windows.Forms.Label();
            this.txtGroupNo = new System.Windows.Forms.TextBox();
            this.txtGroupName = new System.Windows.Forms.TextBox();
            this.txtGroupNameText = new System.Windows.Forms.TextBox();
            this.txtNotes = new System.Windows.Forms.TextBox();
            this.chkIsValid = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblUserGroupNo
            // 
            this.lblUserGroupNo.Location = new System.Drawing.Point(12, 35);
            this.lblUserGroupNo.Name = "lblUserGroupNo";
            this.lblUserGroupNo.Size = new System.Drawing.Size(117, 12);
            this.lblUserGroupNo.TabIndex = 0;
            this.lblUserGroupNo.Text = "用户组编号";
            this.lblUserGroupNo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblUserGroupName
            // 
            this.lblUserGroupName.AutoSize = true;
            this.lblUserGroupName.Location = new System.Drawing.Point(12, 153);
            this.lblUserGroupName.Name = "lblUserGroupName";
            this.lblUserGroupName.Size = new System.Drawing.Size(65, 12);
            this.lblUserGroupName.TabIndex = 1;
            this.lblUserGroupName.Text = "用户组名称";
            this.lblUserGroupName.Visible = false;
            // 
            // lblUserGroupName2
            // 
            this.lblUserGroupName2.Location = new System.Drawing.Point(12, 61);
            this.lblUserGroupName2.Name = "lblUserGroupName2";
            this.lblUserGroupName2.Size = new System.Drawing.Size(117, 12);
            this.lblUserGroupName2.TabIndex = 2;
            this.lblUserGroupName2.Text = "用户组名称";
            this.lblUserGroupName2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblNotes
            // 
            this.lblNotes.Location = new System.Drawing.Point(12, 88);
            this.lblNotes.Name = "lblNotes";
            this.lblNotes.Size = new System.Drawing.Size(117, 12);
            this.lblNotes.TabIndex = 3;
            this.lblNotes.Text = "备注";
            this.lblNotes.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtGroupNo
            // 
            this.txtGroupNo.Location = new System.Drawing.Point(136, 31);
            this.txtGroupNo.Name = "txtGroupNo";
            this.txtGroupNo.Size = new System.Drawing.Size(169, 21);
            this.txtGroupNo.TabIndex = 4;
            // 
            // txtGroupName
            // 
            this.txtGroupName.Location = new System.Drawing.Point(84, 149);
            this.txtGroupName.Name = "txtGroupName";
            this.txtGroupName.Size = new System.Drawing.Size(169, 21);
            this.txtGroupName.TabIndex = 5;
            this.txtGroupName.Visible = false;
            // 
            // txtGroupNameText
            // 
            this.txtGroupNameText.Location = new System.Drawing.Point(136, 57);
            this.txtGroupNameText.Name = "txtGroupNameText";
            this.txtGroupNameText.Size = new System.Drawing.Size(169, 21);
            this.txtGroupNameText.TabIndex = 6;
            // 
            // txtNotes
            // 
            this.txtNotes.Location = new System.Drawing.Point(136, 84);
            this.txtNotes.Name = "txtNotes";
            this.txtNotes.Size = new System.Drawing.Size(169, 21);
            this.txtNotes.TabIndex = 7;
            // 
            // chkIsValid
            // 
            this.chkIsValid.AutoSize = true;
            this.chkIsValid.Checked = true;
            this.chkIsValid.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIsValid.Location = new System.Drawing.Point(57, 119);
            this.chkIsValid.Name = "chkIsValid";
            this.chkIsValid.Size = new System.Drawing.Size(72, 16);
            this.chkIsValid.TabIndex = 8;
            this.chkIsValid.Text = "是否有效";
            this.chkIsValid.UseVisualStyleBackColor = true;
            this.chkIsValid.Visible = false;
            // 
            // btnOK
            // 
			this.btnOK.Location = new System.Drawing.Point(135, 115);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(226, 115);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frm_UserAGroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(357, 175);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.chkIsValid);
            this.Controls.Add(this.txtNotes);
            this.Controls.Add(this.txtGroupNameText);
            this.Controls.Add(this.txtGroupName);
            this.Controls.Add(this.txtGroupNo);
            this.Controls.Add(this.lblNotes);
            this.Controls.Add(this.lblUserGroupName2);
            this.Controls.Add(this.lblUserGroupName);
            this.Controls.Add(this.lblUserGroupNo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_UserAGroup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "新增用户组";
            this.Load += new System.EventHandler(this.frm_UserAGroup_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		#endregion 窗体设计器生成的代码
	}
}
