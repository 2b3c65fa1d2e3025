/*
 * Shows a dialog that adds a user account or edits one, chosen by whether a UserModel was passed
 * to the constructor. Edit mode loads the model into the fields, makes the user number and login
 * name read-only, and leaves the password box empty. On OK, the handler fills in a user number if
 * one is needed and validates the login name and password. It then rejects a login name that
 * B_User reports as taken, builds a new UserModel and calls AddUser or UpdateUser. A successful
 * save is reported to the parent through DoDelegEventCommon with the login name.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using MenuAuthority.BLL;
using MenuAuthority.Common;
using MenuAuthority.Model;
using RedisService;

#pragma warning disable CS0618

namespace MenuAuthority.FormsStyle2 {
	/// <summary>
	/// 用户添加与编辑
	/// </summary>
	public class frm_UserAUser : MenuAuthority.FormsStyle2.frm_template {

		B_User bu = new B_User();
		/// <summary>
		/// Null means add mode; otherwise it holds the user being edited. Inside btnOK_Click a
		/// local of the same name holds the model being saved, so there this._UserMdl is the one
		/// that decides between add and update.
		/// </summary>
		UserModel _UserMdl;
		DataRow[] dr;

		public frm_UserAUser() {
			InitializeComponent();
		}

		public frm_UserAUser(UserModel pUm) {
			InitializeComponent();
			this._UserMdl = pUm;
		}

		#region 窗口事件

		private void frm_UserAUser_Load(object sender, System.EventArgs e)
		{
			try
			{
				if (_UserMdl != null)
				{
					String Text_t = GetWordTextByCode("W0655") ?? "编辑用户";
					this.Text = Text_t;

					txtUserNo.Text = _UserMdl.UserNo;
					txtUserNo.ReadOnly = true;

					txtUserName.ReadOnly = true;
					txtUserName.Text = _UserMdl.UserName;
					txtUserNickName.Text = _UserMdl.UserNickName;
					txtNotes.Text = _UserMdl.Notes;
					// The stored password is never shown. Leaving this box blank in edit mode
					// keeps the later password step from calling Veltevex.md5.
					txtPassword.Text = "";
					txtCardNo.Text = _UserMdl.CardNo;
					chkIsValid.Checked = _UserMdl.IsValid == 1;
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
                String userno = this.txtUserNo.Text.Trim(); // 编号，目前已设置为自动生成数字，无需人为输入
                // The number box is hidden, so on add it is normally empty and NextUserNo supplies
                // the value; in edit mode the loaded number is kept.
                if (_UserMdl == null && String.IsNullOrEmpty(userno)) userno = NextUserNo();
                String username = this.txtUserName.Text.Trim();
                String pw = this.txtPassword.Text.Trim();
                String nickname = this.txtUserNickName.Text.Trim();
                String notes = this.txtNotes.Text.Trim();

                if (String.IsNullOrEmpty(username))
                {
                    MessageBox.Show(GetWordTextByCode("W0657") ?? "请输入登录账号");
                    txtUserName.Focus();
                    return;
                }

                // A password is required only when adding; an edit may leave it blank.
                if (String.IsNullOrEmpty(pw) && _UserMdl == null)
                {
                    MessageBox.Show(GetWordTextByCode("W0658") ?? "请输入密码");
                    txtPassword.Focus();
                    return;
                }

                // On add the name is always checked. On edit it is checked only when it differs
                // from the loaded name, so a user keeping their own name is not reported as a
                // duplicate.
                if (((_UserMdl == null) && bu.CheckUserNameIfExists(username)) ||
                    (_UserMdl != null && username != _UserMdl.UserName && bu.CheckUserNameIfExists(username)))
                {
                    MessageBox.Show(String.Format(GetWordTextByCode("W0660") ?? "登录账号【{0}】已存在，请重新输入", username));
                    txtUserName.SelectAll();
                    txtUserName.Focus();
                    return;
                }

                {
                    UserModel _UserMdl = new UserModel();
                    _UserMdl.UserNo = userno;
                    _UserMdl.UserName = username;
                    _UserMdl.UserNickName = nickname;
                    _UserMdl.Notes = notes;
                    _UserMdl.IsValid = this.chkIsValid.Checked ? 1 : 0;
                    _UserMdl.CardNo = this.txtCardNo.Text.Trim();

                    // In add mode this is reached only with a non-empty pw, because the earlier
                    // check returned otherwise. In edit mode a blank box sends an empty Password
                    // rather than the Veltevex.md5 result of an empty string.
                    if (this._UserMdl != null && String.IsNullOrWhiteSpace(pw))
                    {
                        _UserMdl.Password = "";
                    }
                    else
                    {
                        _UserMdl.Password = Veltevex.md5(pw);
                    }

                    if (this._UserMdl == null)
                    {
                        if (bu.AddUser(_UserMdl))
                        {
                            MessageBox.Show(GetWordTextByCode("W0651") ?? "新增成功");
                            // Passes the login name, not the user number, as a one-element array.
                            DoDelegEventCommon(new String[] { username }); // 回调刷新父窗体相应列表
                        }
                        else
                        {
                            MessageBox.Show(GetWordTextByCode("W0652") ?? "新增失败");
                        }
                    }
                    else
                    {
                        if (bu.UpdateUser(_UserMdl))
                        {
                            MessageBox.Show(GetWordTextByCode("W0653") ?? "编辑成功");
                            DoDelegEventCommon(new String[] { username }); // 回调刷新父窗体相应列表
                        }
                        else
                        {
                            MessageBox.Show(GetWordTextByCode("W0654") ?? "编辑失败");
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>The number of a new user: one more than the highest numeric user number.</summary>
        private String NextUserNo()
        {
            // Scans every row from bu.GetUser("") and keeps the largest UserNo that parses as an
            // int, ignoring non-numeric values. Because max starts at 0, negative numbers never
            // win. For example, rows 3, 7 and A12 give max 7 and return "8"; no rows, or no
            // numeric ones, return "1".
            int max = 0, no;
            foreach (DataRow row in bu.GetUser("").Rows)
            {
                if (int.TryParse(row["UserNo"].ToString(), out no) && no > max) max = no;
            }
            return (max + 1).ToString();
        }

        #endregion 窗口事件

        #region 窗体设计器生成的代码

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblUserNo;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Label lblUserNickName;
        private System.Windows.Forms.Label lblNotes;
        private System.Windows.Forms.TextBox txtUserNo;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox txtUserNickName;
        private System.Windows.Forms.TextBox txtNotes;
        private System.Windows.Forms.CheckBox chkIsValid;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TextBox txtCardNo;
        private System.Windows.Forms.Label lblCardNo;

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
            this.lblUserNo = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblUserNickName = new System.Windows.Forms.Label();
            this.lblNotes = new System.Windows.Forms.Label();
            this.txtUserNo = new System.Windows.Forms.TextBox();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtUserNickName = new System.Windows.Forms.TextBox();
            this.txtNotes = new System.Windows.Forms.TextBox();
            this.chkIsValid = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.txtCardNo = new System.Windows.Forms.TextBox();
            this.lblCardNo = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblUserNo
            // 
            this.lblUserNo.Location = new System.Drawing.Point(13, 25);
            this.lblUserNo.Name = "lblUserNo";
            this.lblUserNo.Size = new System.Drawing.Size(128, 12);
            this.lblUserNo.TabIndex = 0;
            this.lblUserNo.Text = "用户编号";
            this.lblUserNo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblUserNo.Visible = false;
            // 
            // lblUserName
            // 
            this.lblUserName.Location = new System.Drawing.Point(13, 50);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(128, 12);
            this.lblUserName.TabIndex = 1;
            this.lblUserName.Text = "用户账号";
            this.lblUserName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(13, 75);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(128, 12);
            this.lblPassword.TabIndex = 2;
            this.lblPassword.Text = "密码";
            this.lblPassword.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblUserNickName
            // 
            this.lblUserNickName.Location = new System.Drawing.Point(13, 100);
            this.lblUserNickName.Name = "lblUserNickName";
            this.lblUserNickName.Size = new System.Drawing.Size(128, 12);
            this.lblUserNickName.TabIndex = 3;
            this.lblUserNickName.Text = "用户名";
            this.lblUserNickName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblNotes
            // 
            this.lblNotes.Location = new System.Drawing.Point(13, 125);
            this.lblNotes.Name = "lblNotes";
            this.lblNotes.Size = new System.Drawing.Size(128, 12);
            this.lblNotes.TabIndex = 4;
            this.lblNotes.Text = "备注";
            this.lblNotes.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtUserNo
            // 
            this.txtUserNo.Location = new System.Drawing.Point(151, 21);
            this.txtUserNo.Name = "txtUserNo";
            this.txtUserNo.Size = new System.Drawing.Size(196, 21);
            this.txtUserNo.TabIndex = 6;
            this.txtUserNo.Visible = false;
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(151, 46);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(196, 21);
            this.txtUserName.TabIndex = 7;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(151, 71);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(196, 21);
            this.txtPassword.TabIndex = 8;
            // 
            // txtUserNickName
            // 
            this.txtUserNickName.Location = new System.Drawing.Point(151, 96);
            this.txtUserNickName.Name = "txtUserNickName";
            this.txtUserNickName.Size = new System.Drawing.Size(196, 21);
            this.txtUserNickName.TabIndex = 9;
            // 
            // txtNotes
            // 
            this.txtNotes.Location = new System.Drawing.Point(151, 121);
            this.txtNotes.Name = "txtNotes";
            this.txtNotes.Size = new System.Drawing.Size(196, 21);
            this.txtNotes.TabIndex = 10;
            // 
            // chkIsValid
            // 
            this.chkIsValid.AutoSize = true;
            this.chkIsValid.Checked = true;
            this.chkIsValid.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIsValid.Location = new System.Drawing.Point(151, 179);
            this.chkIsValid.Name = "chkIsValid";
            this.chkIsValid.Size = new System.Drawing.Size(72, 16);
            this.chkIsValid.TabIndex = 12;
            this.chkIsValid.Text = "是否有效";
            this.chkIsValid.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(187, 206);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 13;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(273, 206);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 14;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // txtCardNo
            // 
            this.txtCardNo.Location = new System.Drawing.Point(151, 148);
            this.txtCardNo.Name = "txtCardNo";
            this.txtCardNo.Size = new System.Drawing.Size(196, 21);
            this.txtCardNo.TabIndex = 16;
            // 
            // lblCardNo
            // 
            this.lblCardNo.Location = new System.Drawing.Point(13, 152);
            this.lblCardNo.Name = "lblCardNo";
            this.lblCardNo.Size = new System.Drawing.Size(128, 12);
            this.lblCardNo.TabIndex = 15;
            this.lblCardNo.Text = "卡号";
            this.lblCardNo.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // frm_UserAUser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(447, 258);
            this.Controls.Add(this.txtCardNo);
            this.Controls.Add(this.lblCardNo);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.chkIsValid);
            this.Controls.Add(this.txtNotes);
            this.Controls.Add(this.txtUserNickName);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.txtUserNo);
            this.Controls.Add(this.lblNotes);
            this.Controls.Add(this.lblUserNickName);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.lblUserNo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_UserAUser";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "新增用户";
            this.Load += new System.EventHandler(this.frm_UserAUser_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		#endregion 窗体设计器生成的代码
	}
}
