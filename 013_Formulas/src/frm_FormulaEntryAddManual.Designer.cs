using System.Windows.Forms;
using System;
namespace Formulas
{
    partial class frm_FormulaEntryAddManual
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
            this.btnClose = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.txtWt = new System.Windows.Forms.TextBox();
            this.cbMaterial = new System.Windows.Forms.ComboBox();
            this.txtFormulaCode = new System.Windows.Forms.TextBox();
            this.lblWeight = new System.Windows.Forms.Label();
            this.lblMaterialNo = new System.Windows.Forms.Label();
            this.lblFormulaCode = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.None;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(341, 139);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 25;
            this.btnClose.TabStop = false;
            this.btnClose.Text = "关闭(&C)";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = AnchorStyles.None;
            this.btnSave.Location = new System.Drawing.Point(260, 139);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 23;
            this.btnSave.Text = "保存(&S)";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // txtWt
            // 
            this.txtWt.Anchor = AnchorStyles.None;
            this.txtWt.Location = new System.Drawing.Point(131, 99);
            this.txtWt.Name = "txtWt";
            this.txtWt.Size = new System.Drawing.Size(285, 21);
            this.txtWt.TabIndex = 19;
            // 
            // cbMaterial
            // 
            this.cbMaterial.Anchor = AnchorStyles.None;
            this.cbMaterial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMaterial.FormattingEnabled = true;
            this.cbMaterial.Location = new System.Drawing.Point(131, 62);
            this.cbMaterial.Name = "cbMaterial";
            this.cbMaterial.Size = new System.Drawing.Size(285, 20);
            this.cbMaterial.TabIndex = 18;
            // 
            // txtFormulaCode
            // 
            this.txtFormulaCode.Anchor = AnchorStyles.None;
            this.txtFormulaCode.Enabled = false;
            this.txtFormulaCode.Location = new System.Drawing.Point(131, 25);
            this.txtFormulaCode.Name = "txtFormulaCode";
            this.txtFormulaCode.Size = new System.Drawing.Size(285, 21);
            this.txtFormulaCode.TabIndex = 24;
            this.txtFormulaCode.TabStop = false;
            // 
            // lblWeight
            // 
            this.lblWeight.Anchor = AnchorStyles.None;
            this.lblWeight.Location = new System.Drawing.Point(23, 102);
            this.lblWeight.Name = "lblWeight";
            this.lblWeight.Size = new System.Drawing.Size(102, 18);
            this.lblWeight.TabIndex = 20;
            this.lblWeight.Text = "重量(g)";
            this.lblWeight.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblMaterialNo
            // 
            this.lblMaterialNo.Anchor = AnchorStyles.None;
            this.lblMaterialNo.Location = new System.Drawing.Point(23, 64);
            this.lblMaterialNo.Name = "lblMaterialNo";
            this.lblMaterialNo.Size = new System.Drawing.Size(102, 18);
            this.lblMaterialNo.TabIndex = 21;
            this.lblMaterialNo.Text = "物料编号";
            this.lblMaterialNo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblFormulaCode
            // 
            this.lblFormulaCode.Anchor = AnchorStyles.None;
            this.lblFormulaCode.Location = new System.Drawing.Point(23, 28);
            this.lblFormulaCode.Name = "lblFormulaCode";
            this.lblFormulaCode.Size = new System.Drawing.Size(102, 18);
            this.lblFormulaCode.TabIndex = 22;
            this.lblFormulaCode.Text = "配方编号";
            this.lblFormulaCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // frm_FormulaEntryAddManual
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(467, 192);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.txtWt);
            this.Controls.Add(this.cbMaterial);
            this.Controls.Add(this.txtFormulaCode);
            this.Controls.Add(this.lblWeight);
            this.Controls.Add(this.lblMaterialNo);
            this.Controls.Add(this.lblFormulaCode);
            this.MinimizeBox = false;
            this.Name = "frm_FormulaEntryAddManual";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "新增手工磅原料";
            this.Load += new System.EventHandler(this.frm_FormulaEntryAddManual_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.TextBox txtWt;
        private System.Windows.Forms.ComboBox cbMaterial;
        private System.Windows.Forms.TextBox txtFormulaCode;
        private System.Windows.Forms.Label lblWeight;
        private System.Windows.Forms.Label lblMaterialNo;
        private System.Windows.Forms.Label lblFormulaCode;
    }
}
