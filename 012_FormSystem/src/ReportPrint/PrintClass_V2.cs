/*
 * Prints a DataGridView as a ruled table beneath three centered title lines, shown first in a
 * print preview dialog. The constructor links a PrintDocument to the preview and to the page
 * handler; print() builds a PaperSize from the stored name, width and height and opens the
 * preview, which raises the page event. The page handler scales visible columns to the page width,
 * draws the grid lines, then header and cell text, all on one page.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace FormSystem.ReportPrint
{
    public class PrintClass_V2
    {
        private DataGridView datagrid;
        private PrintDocument printdocument;
        private PrintPreviewDialog printpreviewdialog;
        public string title = "";
        public string title2 = "工单号：WO1606270001 批次：3 配方号：F001 配方名称：配方1";
        public string title3 = "列印时间：";
        private int titlesize = 5;
        private int contentFontSize = 5;
        public int PrintPageHeight = 304;
        public int PrintPageWidth = 152;
        public int x = 0;
        private string PaperName = "";
        public bool PageAspect;
        public Font titlefont = new Font("arial", 5, FontStyle.Bold);
        public Font titlefont2 = new Font("arial", 5, FontStyle.Bold);
        public Font titlefont3 = new Font("arial", 5);
        public Font contentFont = new Font("arial", 5);
        public Brush brush = new SolidBrush(Color.Black);
        public Font headerfont = new Font("arial", 5, FontStyle.Bold);
        public Color LineColor = Color.Black;
        public bool UseLabelPrinter = true;

        /// <summary>
        /// Paper width and height are only stored here; print() turns them into the PaperSize, and
        /// the page handler later replaces them with the actual page bounds.
        /// </summary>
        public PrintClass_V2(DataGridView datagrid, string pTitle, int titleFontSize, int contentFontSize, bool lendscape, bool pUserLabelPrinter, string pPaperName, int PaperWidth, int PaperHeight)
        {
            this.title = pTitle;
            this.titlesize = titleFontSize;
            this.contentFontSize = contentFontSize;
            this.datagrid = datagrid;
            this.printdocument = new PrintDocument();
            this.printpreviewdialog = new PrintPreviewDialog();
            this.printpreviewdialog.Document = this.printdocument;
            this.printpreviewdialog.FormBorderStyle = FormBorderStyle.Fixed3D;
            if (!UseLabelPrinter)
            {
                if (lendscape)
                    this.printdocument.DefaultPageSettings.Landscape = lendscape;
                else
                    this.printdocument.DefaultPageSettings.Landscape = lendscape;
            }
            this.printdocument.PrintPage += new PrintPageEventHandler(this.printdocument_printpage);
            this.PrintPageWidth = PaperWidth;
            this.PrintPageHeight = PaperHeight;
            this.UseLabelPrinter = pUserLabelPrinter;
            this.PaperName = pPaperName;
        }

        private void printdocument_printpage(object sender, PrintPageEventArgs e)
        {
            int x = 0;
            int Y = 0;
            int num1 = 2;
            // Layout uses the real page bounds reported for the page, overwriting the
            // constructor's paper size.
            this.PrintPageWidth = e.PageBounds.Width;
            this.PrintPageHeight = e.PageBounds.Height;
            int width = (int)e.Graphics.MeasureString(this.title, this.titlefont).Width;
            int y = (int)e.Graphics.MeasureString(this.title, this.titlefont).Height;
            int width1 = (int)e.Graphics.MeasureString(this.title2, this.titlefont2).Width;
            int y1 = (int)e.Graphics.MeasureString(this.title2, this.titlefont2).Height;
            int width2 = (int)e.Graphics.MeasureString(this.title3, this.titlefont3).Width;
            // Each title is centered: with a page 152 wide and a title 60 wide, x = (152 - 60) / 2
            // = 46. Y then moves past the title's height plus a 2-unit gap.
            x = (this.PrintPageWidth - width) / 2;
            e.Graphics.DrawString(this.title, this.titlefont, this.brush, (float)x, (float)Y);
            Y += y;
            Y += num1;
            x = (this.PrintPageWidth - width1) / 2;
            e.Graphics.DrawString(this.title2, this.titlefont2, this.brush, (float)x, (float)Y);
            Y += y1;
            Y += num1;
            x = (this.PrintPageWidth - width2) / 2;
            e.Graphics.DrawString(this.title3, this.titlefont3, this.brush, (float)x, (float)Y);

            // Only columns wider than 0 count, here and in every later loop, so hidden columns
            // neither print nor take space.
            int DataGridWidth = 0;
            int column_space = 0;
            int longgestcol = 1;
            // One extra row for the header line above the data rows.
            int rowcount = this.datagrid.Rows.Count + 1;//行數count
            int colcount = this.datagrid.Columns.Count;
            int linebegin = 5;
            for (int i = 0; i < this.datagrid.Columns.Count; i++)
            {
                if (this.datagrid.Columns[i].Width > 0)
                {
                    DataGridWidth = DataGridWidth + this.datagrid.Columns[i].Width + column_space;//Column1Width+ space+Column2Width+space
                }
            }

                string printstring = "";
            y = Y + linebegin + 10;
            x = linebegin;
            int startx = x;
            int starty = y;
            int rowcellheight = (int)e.Graphics.MeasureString("任意文字", this.contentFont).Height;
            // Each row is text height plus 2 units (longgestcol above and below); with 3 data
            // rows, rowcount is 4 and the grid spans 4 row heights.
            int endY = y + rowcount * (longgestcol * 2 + rowcellheight) ;

            //畫左邊第一條

            this.drawline(new Point(x, y), new Point(x, endY), e.Graphics, 0);
            //畫右邊最後一條
            int cellwidth = 0;
            for (int i = 0; i < this.datagrid.Columns.Count; i++)
            {
                if (this.datagrid.Columns[i].Width > 0)
                {
                    // Screen width is scaled to the page minus 5-unit margins: widths 100 and 50
                    // on a 152-wide page give 100/150*142 = 94 and 50/150*142 = 47 after
                    // truncation. Each column's right edge gets a vertical line, leaving x at the
                    // table's right edge.
                    cellwidth = (int)((double)this.datagrid.Columns[i].Width / DataGridWidth * ((double)this.PrintPageWidth - linebegin * 2));//Column1Width+ space+Column2Width+space
                    x += cellwidth + column_space;
                    this.drawline(new Point(x, y), new Point(x,endY), e.Graphics, 0);//右
                }
            }
            y = starty;
            // rowcount + 1 horizontal lines close the top and bottom of every row, drawn from the
            // left edge to the right edge reached above; this loop relies on x still holding that
            // edge.
            for (int p = 0; p < rowcount + 1; p++)
            {
                y = starty + p*(longgestcol*2+rowcellheight);
                this.drawline(new Point(startx, y), new Point(x, y), e.Graphics, 0);
            }
            //畫每一行
            int textbegin = linebegin + column_space;
            x = textbegin;
            y = starty + longgestcol;
           
            for (int i = 0; i < colcount; i++)
            {
                int spacwidth = datagrid.Columns[i].Width;
                cellwidth = (int)((double)this.datagrid.Columns[i].Width / DataGridWidth * ((double)this.PrintPageWidth - linebegin * 2));
                if (spacwidth > 0)
                {
                    printstring = this.datagrid.Columns[i].HeaderText;
                    e.Graphics.DrawString(printstring, this.contentFont, this.brush,(float)x, (float)y);
                    x = x + cellwidth + column_space;
                }
            }

            // rowcount - 1 equals the grid's row count, so each data row is printed once; y steps
            // by one full row height per row.
            for (int j = 0; j < rowcount - 1; j++)
            {
                x = textbegin;
                y = y + longgestcol + rowcellheight + longgestcol;
                for (int i = 0; i < colcount; i++)
                {
                    if (this.datagrid.Columns[i].Width > 0)
                    {//欄位長度
                        // Convert.ToString turns a null cell value into an empty string, so empty
                        // cells print nothing.
                        printstring = Convert.ToString(this.datagrid.Rows[j].Cells[i].Value);
                        e.Graphics.DrawString(printstring, this.contentFont, this.brush, (float)x, (float)y);
                        cellwidth = (int)((double)this.datagrid.Columns[i].Width / DataGridWidth * ((double)this.PrintPageWidth - linebegin * 2));
                        x = x + cellwidth + column_space;
                    }

                }
            }





            // Everything is drawn on one page; rows that reach past the bottom edge are not
            // carried to a further page.
            e.HasMorePages = false;
        }

        /// <summary>
        /// Pen width is 2 when n is 1 and 1 otherwise; every call in this class passes 0.
        /// </summary>
        private void drawline(Point sp, Point ep, Graphics gp, int n)
        {
            int m;
            if (n == 1)
                m = 2;
            else
                m = 1;
            Pen p = new Pen(this.LineColor, (float)m);
            gp.DrawLine(p, sp, ep);
        }

        private void drawrectangle(Brush ColorB, Point P1, Point P2, Graphics gp)
        {
            gp.FillRectangle(ColorB, P1.X, P1.Y, P2.X, P2.Y);
        }

        /// <summary>
        /// PaperSize takes width and height in hundredths of an inch, so the stored paper values
        /// are read in that unit here.
        /// </summary>
        public void print()
        {
            PageSettings printpagesetting = new PageSettings();
            printpagesetting.PaperSize = new PaperSize(this.PaperName, this.PrintPageWidth, this.PrintPageHeight);
            this.printdocument.DefaultPageSettings = printpagesetting;
            try
            {
                this.printpreviewdialog.Load += new EventHandler(this.printpreviewdialog_Load);

                this.printpreviewdialog.ShowDialog();
            }
            catch (Exception ex)
            {
                // Failures from the dialog are rethrown with a prefix; only the original message
                // text is kept, not the original exception object.
                throw new Exception("printer error." + ex.Message);
            }
        }

        private void printpreviewdialog_Load(object sender, EventArgs e)
        {
            // The preview's toolbar is looked up by control name, searching nested controls; if no
            // ToolStrip is found the button hook is skipped.
            Control[] source = this.printpreviewdialog.Controls.Find("toolStrip1", true);
            if (source != null && source.Length > 0 && source[0] is ToolStrip)
            {
                ToolStrip printPreviewToolStrip = source[0] as ToolStrip;
                if (printPreviewToolStrip != null)
                    printPreviewToolStrip.Items[0].Click += new EventHandler(this.dothis);
            }
            Form form = sender as Form;
            if (form == null)
                return;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// Runs when the first preview toolbar item is clicked, after being attached in the Load
        /// handler.
        /// </summary>
        private void dothis(object sender, EventArgs e)
        {
        }
    }
}
