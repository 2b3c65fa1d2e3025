using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FormSystem.ReportPrint
{
    partial class Frm_PrintSet_V2
    {
        private IContainer components = null;
        private DataGridView dataGridView1;
        private Label lblPaperSize;
        private ComboBox cbPageSize;
        private Button btnPreview;
        private Label label1;
        private ComboBox cbPrintDPI;
        private Label label2;
        private Label label3;
        private TextBox txtPaperWidth;
        private TextBox txtPaperHeight;
        private GroupBox groupBox1;
        private CheckBox chkBxCustom;
        private CheckBox chkBxUseLabelPrinter;
        private GroupBox groupBox2;
        private CheckBox chkAspect;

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
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.lblPaperSize = new System.Windows.Forms.Label();
            this.cbPageSize = new System.Windows.Forms.ComboBox();
            this.btnPreview = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cbPrintDPI = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtPaperWidth = new System.Windows.Forms.TextBox();
            this.txtPaperHeight = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkBxCustom = new System.Windows.Forms.CheckBox();
            this.chkBxUseLabelPrinter = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chkAspect = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.Location = new System.Drawing.Point(12, 12);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.Size = new System.Drawing.Size(587, 435);
            this.dataGridView1.TabIndex = 3;
            // 
            // lblPaperSize
            // 
            this.lblPaperSize.Location = new System.Drawing.Point(20, 30);
            this.lblPaperSize.Name = "lblPaperSize";
            this.lblPaperSize.Size = new System.Drawing.Size(111, 12);
            this.lblPaperSize.TabIndex = 19;
            this.lblPaperSize.Text = "纸张大小：";
            this.lblPaperSize.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cbPageSize
            // 
            this.cbPageSize.FormattingEnabled = true;
            this.cbPageSize.Items.AddRange(new object[] {
            "A4",
            "A5",
            "A6",
            "B5(ISO)",
            "B5(JIS)",
            "Double Post Card",
            "Envelope #10",
            "Envelope B5",
            "Envelope C5",
            "Envelope DL",
            "Envelope Monarch",
            "ExeCutive",
            "Legal",
            "Letter",
            "Post Card",
            "16K",
            "8.5x13",
            "76x38",
            "76x76"});
            this.cbPageSize.Location = new System.Drawing.Point(132, 27);
            this.cbPageSize.Name = "cbPageSize";
            this.cbPageSize.Size = new System.Drawing.Size(100, 20);
            this.cbPageSize.TabIndex = 18;
            // 
            // btnPreview
            // 
            this.btnPreview.Location = new System.Drawing.Point(633, 288);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(105, 23);
            this.btnPreview.TabIndex = 17;
            this.btnPreview.Text = "打印预览";
            this.btnPreview.UseVisualStyleBackColor = true;
            this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 47);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(111, 12);
            this.label1.TabIndex = 21;
            this.label1.Text = "打印机DPI：";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cbPrintDPI
            // 
            this.cbPrintDPI.Enabled = false;
            this.cbPrintDPI.FormattingEnabled = true;
            this.cbPrintDPI.Items.AddRange(new object[] {
            "203"});
            this.cbPrintDPI.Location = new System.Drawing.Point(118, 44);
            this.cbPrintDPI.Name = "cbPrintDPI";
            this.cbPrintDPI.Size = new System.Drawing.Size(100, 20);
            this.cbPrintDPI.TabIndex = 20;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(20, 81);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(111, 12);
            this.label2.TabIndex = 22;
            this.label2.Text = "宽：";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(20, 110);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(111, 12);
            this.label3.TabIndex = 23;
            this.label3.Text = "高：";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtPaperWidth
            // 
            this.txtPaperWidth.Enabled = false;
            this.txtPaperWidth.Location = new System.Drawing.Point(132, 78);
            this.txtPaperWidth.Name = "txtPaperWidth";
            this.txtPaperWidth.Size = new System.Drawing.Size(100, 21);
            this.txtPaperWidth.TabIndex = 24;
            // 
            // txtPaperHeight
            // 
            this.txtPaperHeight.Enabled = false;
            this.txtPaperHeight.Location = new System.Drawing.Point(132, 105);
            this.txtPaperHeight.Name = "txtPaperHeight";
            this.txtPaperHeight.Size = new System.Drawing.Size(100, 21);
            this.txtPaperHeight.TabIndex = 25;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkBxCustom);
            this.groupBox1.Controls.Add(this.txtPaperHeight);
            this.groupBox1.Controls.Add(this.lblPaperSize);
            this.groupBox1.Controls.Add(this.txtPaperWidth);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.cbPageSize);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(633, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(258, 144);
            this.groupBox1.TabIndex = 26;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "纸张大小";
            // 
            // chkBxCustom
            // 
            this.chkBxCustom.AutoSize = true;
            this.chkBxCustom.Location = new System.Drawing.Point(132, 56);
            this.chkBxCustom.Name = "chkBxCustom";
            this.chkBxCustom.Size = new System.Drawing.Size(60, 16);
            this.chkBxCustom.TabIndex = 0;
            this.chkBxCustom.Text = "自定义";
            this.chkBxCustom.UseVisualStyleBackColor = true;
            this.chkBxCustom.CheckedChanged += new System.EventHandler(this.chkBxCustom_CheckedChanged);
            // 
            // chkBxUseLabelPrinter
            // 
            this.chkBxUseLabelPrinter.AutoSize = true;
            this.chkBxUseLabelPrinter.Location = new System.Drawing.Point(118, 20);
            this.chkBxUseLabelPrinter.Name = "chkBxUseLabelPrinter";
            this.chkBxUseLabelPrinter.Size = new System.Drawing.Size(108, 16);
            this.chkBxUseLabelPrinter.TabIndex = 27;
            this.chkBxUseLabelPrinter.Text = "使用条码打印机";
            this.chkBxUseLabelPrinter.UseVisualStyleBackColor = true;
            this.chkBxUseLabelPrinter.CheckedChanged += new System.EventHandler(this.chkBxUseLabelPrinter_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.chkBxUseLabelPrinter);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.cbPrintDPI);
            this.groupBox2.Location = new System.Drawing.Point(633, 170);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(258, 80);
            this.groupBox2.TabIndex = 28;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "是否使用条码打印机";
            // 
            // chkAspect
            // 
            this.chkAspect.Location = new System.Drawing.Point(633, 263);
            this.chkAspect.Name = "chkAspect";
            this.chkAspect.Size = new System.Drawing.Size(92, 16);
            this.chkAspect.TabIndex = 29;
            this.chkAspect.Text = "横向打印";
            this.chkAspect.UseVisualStyleBackColor = true;
            this.chkAspect.CheckedChanged += new System.EventHandler(this.chkAspect_CheckedChanged);
            // 
            // Frm_PrintSet_V2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(910, 459);
            this.Controls.Add(this.chkAspect);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnPreview);
            this.Controls.Add(this.dataGridView1);
            this.Name = "Frm_PrintSet_V2";
            this.Text = "打印设置";
            this.Load += new System.EventHandler(this.Frm_PrintSet_V2_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
