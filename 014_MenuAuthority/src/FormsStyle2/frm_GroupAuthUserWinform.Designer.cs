namespace MenuAuthority.FormsStyle2
{
    partial class frm_GroupAuthUserWinform
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView atMenu;
        private System.Windows.Forms.TreeView tvAuth;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblUserGroup;
        private System.Windows.Forms.ComboBox cbRoles;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.atMenu = new System.Windows.Forms.TreeView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblUserGroup = new System.Windows.Forms.Label();
            this.cbRoles = new System.Windows.Forms.ComboBox();
            this.tvAuth = new System.Windows.Forms.TreeView();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.atMenu);
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tvAuth);
            this.splitContainer1.Size = new System.Drawing.Size(683, 708);
            this.splitContainer1.SplitterDistance = 321;
            this.splitContainer1.TabIndex = 1;
            // 
            // atMenu
            // 
            this.atMenu.CheckBoxes = true;
            this.atMenu.Dock = System.Windows.Forms.DockStyle.Fill;
            this.atMenu.Location = new System.Drawing.Point(0, 47);
            this.atMenu.Name = "atMenu";
            this.atMenu.Size = new System.Drawing.Size(321, 661);
            this.atMenu.TabIndex = 1;
            this.atMenu.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.atMenu_BeforeCheck);
            this.atMenu.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.atMenu_AfterSelect);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblUserGroup);
            this.panel1.Controls.Add(this.cbRoles);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(321, 47);
            this.panel1.TabIndex = 0;
            // 
            // lblUserGroup
            // 
            this.lblUserGroup.Location = new System.Drawing.Point(3, 18);
            this.lblUserGroup.Name = "lblUserGroup";
            this.lblUserGroup.Size = new System.Drawing.Size(119, 12);
            this.lblUserGroup.TabIndex = 1;
            this.lblUserGroup.Text = "用户组";
            this.lblUserGroup.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cbRoles
            // 
            this.cbRoles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbRoles.FormattingEnabled = true;
            this.cbRoles.Location = new System.Drawing.Point(125, 14);
            this.cbRoles.Name = "cbRoles";
            this.cbRoles.Size = new System.Drawing.Size(121, 20);
            this.cbRoles.TabIndex = 0;
            this.cbRoles.SelectedIndexChanged += new System.EventHandler(this.cbRoles_SelectedIndexChanged);
            // 
            // tvAuth
            // 
            this.tvAuth.CheckBoxes = true;
            this.tvAuth.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvAuth.Location = new System.Drawing.Point(0, 0);
            this.tvAuth.Name = "tvAuth";
            this.tvAuth.Size = new System.Drawing.Size(358, 708);
            this.tvAuth.TabIndex = 1;
            this.tvAuth.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvAuth_BeforeCheck);
            // 
            // frm_GroupAuthUserWinform
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(683, 708);
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_GroupAuthUserWinform";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "用户组权限管理";
            this.Load += new System.EventHandler(this.frm_GroupAuthUser_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion


    }
}
