namespace FormSystem.Forms
{
    partial class frm_WorkOrderModBatch
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.txtFinishBatchNum = new System.Windows.Forms.TextBox();
            this.lblFinishBatchNum = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.txtTargetBatchNum = new System.Windows.Forms.TextBox();
            this.txtOrderBatchNum = new System.Windows.Forms.TextBox();
            this.txtProductNo = new System.Windows.Forms.TextBox();
            this.txtWorkOrderNo = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtFinishBatchNum
            // 
            this.txtFinishBatchNum.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.txtFinishBatchNum.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.txtFinishBatchNum.Location = new System.Drawing.Point(163, 164);
            this.txtFinishBatchNum.Name = "txtFinishBatchNum";
            this.txtFinishBatchNum.Size = new System.Drawing.Size(177, 21);
            this.txtFinishBatchNum.TabIndex = 17;
            // 
            // lblFinishBatchNum
            // 
            this.lblFinishBatchNum.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblFinishBatchNum.Location = new System.Drawing.Point(35, 164);
            this.lblFinishBatchNum.Name = "lblFinishBatchNum";
            this.lblFinishBatchNum.Size = new System.Drawing.Size(122, 21);
            this.lblFinishBatchNum.TabIndex = 28;
            this.lblFinishBatchNum.Text = "完工批次";
            this.lblFinishBatchNum.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(265, 203);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 26;
            this.btnClose.TabStop = false;
            this.btnClose.Text = "关闭(&C)";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnSave.Location = new System.Drawing.Point(184, 203);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 27;
            this.btnSave.TabStop = false;
            this.btnSave.Text = "保存(&S)";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // txtTargetBatchNum
            // 
            this.txtTargetBatchNum.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.txtTargetBatchNum.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.txtTargetBatchNum.Location = new System.Drawing.Point(163, 131);
            this.txtTargetBatchNum.Name = "txtTargetBatchNum";
            this.txtTargetBatchNum.Size = new System.Drawing.Size(177, 21);
            this.txtTargetBatchNum.TabIndex = 22;
            // 
            // txtOrderBatchNum
            // 
            this.txtOrderBatchNum.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.txtOrderBatchNum.Location = new System.Drawing.Point(163, 96);
            this.txtOrderBatchNum.Name = "txtOrderBatchNum";
            this.txtOrderBatchNum.ReadOnly = true;
            this.txtOrderBatchNum.Size = new System.Drawing.Size(177, 21);
            this.txtOrderBatchNum.TabIndex = 23;
            this.txtOrderBatchNum.TabStop = false;
            // 
            // txtProductNo
            // 
            this.txtProductNo.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.txtProductNo.Location = new System.Drawing.Point(163, 61);
            this.txtProductNo.Name = "txtProductNo";
            this.txtProductNo.ReadOnly = true;
            this.txtProductNo.Size = new System.Drawing.Size(177, 21);
            this.txtProductNo.TabIndex = 24;
            this.txtProductNo.TabStop = false;
            // 
            // txtWorkOrderNo
            // 
            this.txtWorkOrderNo.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.txtWorkOrderNo.Location = new System.Drawing.Point(163, 26);
            this.txtWorkOrderNo.Name = "txtWorkOrderNo";
            this.txtWorkOrderNo.ReadOnly = true;
            this.txtWorkOrderNo.Size = new System.Drawing.Size(177, 21);
            this.txtWorkOrderNo.TabIndex = 25;
            this.txtWorkOrderNo.TabStop = false;
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label4.Location = new System.Drawing.Point(35, 131);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(122, 21);
            this.label4.TabIndex = 18;
            this.label4.Text = "目标批次";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label3.Location = new System.Drawing.Point(35, 96);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(122, 21);
            this.label3.TabIndex = 19;
            this.label3.Text = "计划批次";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label2.Location = new System.Drawing.Point(35, 61);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(122, 21);
            this.label2.TabIndex = 20;
            this.label2.Text = "产品编号";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label1.Location = new System.Drawing.Point(35, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(122, 21);
            this.label1.TabIndex = 21;
            this.label1.Text = "工单编号";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // frm_WorkOrderModBatch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(385, 251);
            this.Controls.Add(this.txtFinishBatchNum);
            this.Controls.Add(this.lblFinishBatchNum);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.txtTargetBatchNum);
            this.Controls.Add(this.txtOrderBatchNum);
            this.Controls.Add(this.txtProductNo);
            this.Controls.Add(this.txtWorkOrderNo);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.MinimizeBox = false;
            this.Name = "frm_WorkOrderModBatch";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "修改生产批次";
            this.Load += new System.EventHandler(this.frm_WorkOrderModBatch_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtFinishBatchNum;
        private System.Windows.Forms.Label lblFinishBatchNum;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.TextBox txtTargetBatchNum;
        private System.Windows.Forms.TextBox txtOrderBatchNum;
        private System.Windows.Forms.TextBox txtProductNo;
        private System.Windows.Forms.TextBox txtWorkOrderNo;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
    }
}
