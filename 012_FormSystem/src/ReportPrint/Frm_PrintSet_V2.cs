/*
 * Shows the first table of a data set in a grid and prints it through PrintClass_V2 with a chosen
 * paper size. On load the data comes from MyDLL.SendOut into the static MyDS_Grid and default
 * selections are set. The check boxes only switch which inputs are enabled, and the custom box
 * also drives the label-printer box. The preview click turns millimetres into pixels with GetPix
 * and hands the grid, titles and size to PrintClass_V2. Every handler catches exceptions and shows
 * their text in a message box.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace FormSystem.ReportPrint
{
    public partial class Frm_PrintSet_V2 : Form
    {
        public Frm_PrintSet_V2()
        {
            InitializeComponent();
        }

        private void Frm_PrintSet_V2_Load(object sender, EventArgs e)
        {

            try
            {
                // MyDS_Grid is static, so every instance of this form shares the last data set
                // loaded; only Tables[0] is bound to the grid.
                MyDS_Grid = MyDLL.SendOut();
                this.dataGridView1.DataSource = MyDS_Grid.Tables[0];

                // Index 17 is "76x38" in the designer's item list, matching the default size built
                // in preview; DPI index 0 is "203", the only entry.
                this.cbPageSize.SelectedIndex = 17;
                this.cbPrintDPI.SelectedIndex = 0;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// 打印设置
        /// </summary>
        public bool boundary = false;
        /// <summary>
        /// Of these public settings, only title, title2 and title3 are read when the preview builds
        /// PrintClass_V2.
        /// </summary>
        public Color linecolor = Color.Black;
        public int header = 30;//列标题高度
        public int row = 23;//行高
        public int linewidth = 1;//线宽
        public bool Aspect = true;//打印方向
        public string title = "主磅批次报表";//打印标题
        public string title2 = "工单号：WO1606270001 批次：3 配方号：F001 配方名称：配方1";//副标题
        public string title3 = "生产时间：";

        public static DataSet MyDS_Grid;
        private void btnPreview_Click(object sender, EventArgs e)
        {
            try
            {

                // SelectedIndex is -1 when the user types text instead of picking, and 18 for
                // "76x76"; neither has a case, so pagename keeps its initial value.
                int pagestyle = this.cbPageSize.SelectedIndex;
                string pagename = "";
                switch (pagestyle)
                {
                    case 0://A4
                        pagename = "A4";
                        break;
                    case 1://A5 
                        pagename = "A5";
                        break;
                    case 2://A6
                        pagename = "A6";
                        break;
                    case 3://B5(ISO) 
                        pagename = "B5(ISO)";
                        break;
                    case 4://B5(JIS) 
                        pagename = "B5(JIS)";
                        break;
                    case 5://Double Post Card 
                        pagename = "Double Post Card";
                        break;
                    case 6://Envelope #10
                        pagename = "Envelope #10";
                        break;
                    case 7://Envelope B5
                        pagename = "Envelope B5";
                        break;
                    case 8://Envelope C5 
                        pagename = "Envelope C5";
                        break;
                    case 9://Envelope DL 
                        pagename = "Envelope DL";
                        break;
                    case 10://Envelope Monarch
                        pagename = "Envelope Monarch";
                        break;
                    case 11://ExeCutive
                        pagename = "ExeCutive";
                        break;
                    case 12://Legal 
                        pagename = "Legal";
                        break;
                    case 13://Letter 
                        pagename = "Letter";
                        break;
                    case 14://Post Card 
                        pagename = "Post Card";
                        break;
                    case 15://16K
                        pagename = "16K";
                        break;
                    case 16://8.5x13 
                        pagename = "8.5x13";
                        break;
                    case 17:
                        pagename = "76x38";
                        break;
                }
                // A custom size comes from the text boxes (mm), and with the label printer the DPI
                // from its box; otherwise 76 x 38 mm at 203 dpi, 303 x 151 after truncation. The
                // combo's paper sizes only name the paper.
                double dpi = chkBxUseLabelPrinter.Checked ? double.Parse(cbPrintDPI.Text) : 203;
                // double.Parse throws on blank or non-numeric box text; the catch below shows the
                // error and nothing is printed.
                int paperWidth = (int)GetPix(chkBxCustom.Checked ? double.Parse(txtPaperWidth.Text) : 76, dpi);
                int paperHeight = (int)GetPix(chkBxCustom.Checked ? double.Parse(txtPaperHeight.Text) : 38, dpi);
                PrintClass_V2 print = new PrintClass_V2(this.dataGridView1, title, 5, 5, false, true, pagename, paperWidth, paperHeight);
                print.title2 = title2;
                print.title3 = title3;

                print.print();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

        }

        private void chkBxCustom_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // These three lines make the combo and the size boxes mutually exclusive inputs.
                txtPaperHeight.Enabled = this.chkBxCustom.Checked;
                txtPaperWidth.Enabled = this.chkBxCustom.Checked;
                cbPageSize.Enabled = !this.chkBxCustom.Checked;
                // Setting this fires chkBxUseLabelPrinter_CheckedChanged, so a custom size also
                // enables the DPI box and disables landscape; clearing custom clears the label
                // printer too.
                this.chkBxUseLabelPrinter.Checked = this.chkBxCustom.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

        }

        private void chkBxUseLabelPrinter_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                cbPrintDPI.Enabled = chkBxUseLabelPrinter.Checked;
                // Disabling the landscape box leaves its Checked state and Aspect unchanged.
                this.chkAspect.Enabled = !chkBxUseLabelPrinter.Checked;


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        private void chkAspect_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Aspect starts true while chkAspect starts unchecked, so the two disagree until
                // the box is first toggled.
                Aspect = chkAspect.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// 根据mm和Dpi计算对应的像素
        /// </summary>
        private double GetPix(double mm, double dpi)
        {
            // Millimetres become inches (÷25.4), then dots (×dpi), then the result is halved; e.g.
            // 50 mm at 203 dpi gives 1.969 × 203 = 399.6 dots, returned as 199.8.
            return mm / 25.4 * dpi / 2;
        }
    }
}
