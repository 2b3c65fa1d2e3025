namespace MenuAuthority.FormsStyle2
{
    partial class frm_UserGroupMapping
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblGroup = new System.Windows.Forms.Label();
            this.cbGroup = new System.Windows.Forms.ComboBox();
            this.clbUser = new System.Windows.Forms.CheckedListBox();
            this.SuspendLayout();
            // 
            // lblGroup
            // 
            this.lblGroup.Location = new System.Drawing.Point(12, 16);
            this.lblGroup.Name = "lblGroup";
            this.lblGroup.Size = new System.Drawing.Size(60, 12);
            this.lblGroup.Text = "用户组";
            this.lblGroup.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cbGroup
            // 
            this.cbGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbGroup.Location = new System.Drawing.Point(78, 12);
            this.cbGroup.Name = "cbGroup";
            this.cbGroup.Size = new System.Drawing.Size(200, 20);
            this.cbGroup.SelectedIndexChanged += new System.EventHandler(this.cbGroup_SelectedIndexChanged);
            // 
            // clbUser
            // 
            this.clbUser.CheckOnClick = true;
            this.clbUser.Location = new System.Drawing.Point(12, 42);
            this.clbUser.Name = "clbUser";
            this.clbUser.Size = new System.Drawing.Size(266, 260);
            this.clbUser.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbUser_ItemCheck);
            // 
            // frm_UserGroupMapping
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(290, 314);
            this.Controls.Add(this.lblGroup);
            this.Controls.Add(this.cbGroup);
            this.Controls.Add(this.clbUser);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frm_UserGroupMapping";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "用户角色";
            this.Load += new System.EventHandler(this.frm_UserGroupMapping_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblGroup;
        private System.Windows.Forms.ComboBox cbGroup;
        private System.Windows.Forms.CheckedListBox clbUser;
    }
}
