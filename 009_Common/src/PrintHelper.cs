/*
 * Lays out and prints a table of rows and columns through one PrintDocument. Header rows stack
 * down from the top margin, footer rows stack up from the bottom margin, and body rows fill the
 * space between them over as many pages as they need. Callers fill HeaderRows, Rows and
 * FooterRows, set Landscape, Width, Height, Margins and PrinterName, then call Print or
 * PrintPreview. Either call raises the document's events: BeginPrint applies the page options,
 * PrintPage draws one page per call, and EndPrint resets the row counter. The field linesPrinted
 * carries the next body row from one PrintPage call to the next, so each page resumes where the
 * last one stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Holds the page options and the three row lists, and owns the single PrintDocument whose
    /// event handlers do all the drawing. Because the row index goes back to zero at the end of
    /// each job, one instance can print or preview more than once.
    /// </summary>
    public class PrintHelper
    {
        /// <summary>
        /// Default margins of 25 on every side. PrintDocument page settings are in hundredths of an
        /// inch, so this is a quarter inch. BeginPrint copies them onto the document's default page
        /// settings.
        /// </summary>
        Margins margins = new Margins(25, 25, 25, 25);
        /// <summary>
        /// The paper size set in BeginPrint, also in hundredths of an inch: 900 by 550 is 9 by 5.5
        /// inches. With the default margins and portrait orientation, the margin bounds run from 25
        /// to 875 across and from 25 to 525 down.
        /// </summary>
        int width = 900, height = 550;
        /// <summary>
        /// The constructor overwrites this with the printer name that the new document's printer
        /// settings report.
        /// </summary>
        string printerName = "";
        /// <summary>
        /// Index of the next body row to draw. It outlives each PrintPage call so the next page
        /// continues after the last row drawn. It returns to zero when the final row is drawn and
        /// again in EndPrint.
        /// </summary>
        int linesPrinted = 0;

        /// <summary>
        /// The one document behind both printing and preview. Its three handlers are attached once,
        /// in the constructor.
        /// </summary>
        PrintDocument printDocument;
        /// <summary>
        /// A new one is made in each BeginPrint. PrintPage adds one to its Rows count for every
        /// further page, so it must not run before BeginPrint has created this.
        /// </summary>
        PrintPreviewControl printPreviewControl;
        PrintPreviewDialog printPreviewDialog;
        /// <summary>
        /// Created in BeginPrint and attached to the document, with metric units enabled.
        /// </summary>
        PageSetupDialog pageSetupDialog;

        /// <summary>
        /// Read only in BeginPrint, so a change takes effect on the next print or preview, not on
        /// one already running.
        /// </summary>
        bool landscape = false;

        public bool Landscape
        {
            get { return landscape; }
            set { landscape = value; }
        }
      
        /// <summary>
        /// Read in BeginPrint. The MarginBounds that PrintPage, DrawHeader and DrawFooter draw
        /// against is the page less these margins.
        /// </summary>
        public Margins Margins
        {
            get { return margins; }
            set { margins = value; }
        }
        /// <summary>
        /// Width and Height become a paper size labelled Default in BeginPrint. They set the whole
        /// page; the drawing area is that page less Margins.
        /// </summary>
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Starts as the name read in the constructor. BeginPrint writes it into the printer
        /// settings of the document's default page settings.
        /// </summary>
        public string PrinterName
        {
            get { return printerName; }
            set { printerName = value; }
        }

        /// <summary>
        /// Wires the three print events before anything can print. It points the preview dialog at
        /// the same document, so preview and print share one drawing path. It starts with empty row
        /// lists, so Print and PrintPreview pass their null checks even when nothing was added.
        /// </summary>
        public PrintHelper()
        {
            printDocument = new PrintDocument();
            printDocument.BeginPrint += new PrintEventHandler(printDocument_BeginPrint);
            printDocument.PrintPage += new PrintPageEventHandler(printDocument_PrintPage);
            printDocument.EndPrint += new PrintEventHandler(printDocument_EndPrint);

            printPreviewDialog = new PrintPreviewDialog();
            printPreviewDialog.Document = printDocument;

            HeaderRows = new List<PrintRow>();
            FooterRows = new List<PrintRow>();
            Rows = new List<PrintRow>();

            // A new PrintDocument's settings start on the system default printer, so PrinterName
            // defaults to that printer until a caller sets another.
            printerName = printDocument.PrinterSettings.PrinterName; 
        }
        
        /// <summary>
        /// Returns the installed printer names in the order the system lists them. A repeated name
        /// is kept only once, at its first position, and the list is empty when no printer is
        /// installed.
        /// </summary>
        List<String> GetLocalPrinters()
        {
            List<String> printers=new List<String>();

            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                if (!printers.Contains(printer))
                {
                    printers.Add(printer); 
                }
            }

            return printers;
        }
       
        #region  Public Members for lines
        
        /// <summary>
        /// Appends one body row; body rows print in the order they were added, across pages as
        /// needed.
        /// </summary>
        public void AddRows(PrintRow printRow)
        {
            Rows.Add(printRow);
        }
        
        /// <summary>
        /// Header rows are drawn on every page, from the top margin downward, in the order added.
        /// </summary>
        public void AddHeaderRows(PrintRow printRow)
        {
          
            HeaderRows.Add(printRow);
        }

        /// <summary>
        /// Footer rows are drawn on every page, and visually they read top to bottom in the order
        /// added. DrawFooter walks the list backwards from the bottom margin, so the row added last
        /// sits on the bottom margin.
        /// </summary>
        public void AddFooterRows(PrintRow printRow)
        {
          
            FooterRows.Add(printRow);
        }

        /// <summary>
        /// The setters let a caller replace a list or set it to null. A null list makes Print and
        /// PrintPreview return without doing anything.
        /// </summary>
        public List<PrintRow> HeaderRows { get; set; }
        
        public List<PrintRow> FooterRows { get; set; }
       
        public List<PrintRow> Rows { get; set; }
        #endregion

        #region --Public Methods--

        /// <summary>
        /// Checks the three lists, then starts the job. During that single call the document raises
        /// BeginPrint, then PrintPage once per page, then EndPrint.
        /// </summary>
        public void Print()
        {
            try
            {
                // A null list ends the call silently: no exception is raised and nothing is
                // printed. The header and footer checks below work the same way.
                if (Rows == null)
                {
                    return;
                }
              
                if (HeaderRows == null)
                {
                    return;
                }
               
                if (FooterRows == null)
                {
                    return;
                }
                
                // Raises the events that draw the pages. The page options from the properties are
                // applied inside BeginPrint, at the start of this job.
                printDocument.Print();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Shows the modal preview dialog. Building the preview runs the same BeginPrint, PrintPage
        /// and EndPrint handlers as Print, so the preview shows the layout the printer would get.
        /// </summary>
        public void PrintPreview()
        {
            try
            {
                if (Rows == null)
                {
                    return;
                }
               
                if (HeaderRows == null)
                {
                    return;
                }
               
                if (FooterRows == null)
                {
                    return;
                }
              
                // Blocks until the user closes the dialog. The handlers run while the dialog
                // renders the pages.
                printPreviewDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion 

        #region --Event Handlers--

        /// <summary>
        /// Runs once at the start of each print or preview job, before the first page. It copies
        /// Landscape, the paper size, the margins and the printer name onto the document's default
        /// page settings. PrintPage reads the result back through e.MarginBounds.
        /// </summary>
        void printDocument_BeginPrint(object sender, PrintEventArgs e)
        {
            // In landscape the page's width and height swap. That changes the MarginBounds every
            // drawing method lays out against.
            printDocument.DefaultPageSettings.Landscape = Landscape;

            // The dialog's Document is printDocument itself, so every setting made below through
            // pDialog.Document lands on printDocument's default page settings.
            PrintDialog pDialog = new PrintDialog();
            pDialog.Document = printDocument;
            pDialog.Document.DefaultPageSettings.PrinterSettings.PrinterName = PrinterName;
            // The name Default is only a label; Width and Height give the size. With the defaults
            // that is 900 by 550 hundredths of an inch.
            pDialog.Document.DefaultPageSettings.PaperSize = new PaperSize("Default", Width, Height);
            // Margins sets the default page's margin bounds, where the page code starts drawing.
            pDialog.Document.DefaultPageSettings.Margins = Margins;
            pDialog.AllowCurrentPage = true;
            pDialog.AllowPrintToFile = true;
            pDialog.AllowSomePages = true;

            // A new control for each job. It has to exist before PrintPage runs, because PrintPage
            // changes its Rows count whenever another page follows.
            printPreviewControl = new PrintPreviewControl();
            printPreviewControl.Document = printDocument;
            // The origin stays at the page corner: the page code adds MarginBounds.Left and Top
            // itself.
            printDocument.OriginAtMargins = false;

            // Attached to the same document, so it works on the same page settings BeginPrint has
            // just set.
            pageSetupDialog = new PageSetupDialog();
            pageSetupDialog.Document = printDocument;
            pageSetupDialog.EnableMetric = true;
        }

        /// <summary>
        /// Draws one page and tells the document whether another follows. The header and footer are
        /// drawn first on every page. Body rows then fill the band between them, starting at the
        /// row linesPrinted points to.
        /// </summary>
        void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            // left margin
            int x = Convert.ToInt32(e.MarginBounds.Left);

            // top margin                  
            int y = Convert.ToInt32(e.MarginBounds.Top);

            // Header DrawHeader
            DrawHeader(e);

            //Print Footer
            DrawFooter(e);

            // The body band ends where the footer starts. Example: MarginBounds.Top 25 and Bottom
            // 525, header rows 30 and 20 high, one footer row 40 high. Body rows then start at y =
            // 75 and may reach down to 485.
            int maximumHeight = e.MarginBounds.Bottom;

            if (HeaderRows != null)
            {
                // Uses the same row heights DrawHeader stacks, so the body starts right under the
                // last header row.
                y += HeaderRows.Sum<PrintRow>(h => h.Height);
            }
            if (FooterRows!=null)
            {
                maximumHeight = maximumHeight - FooterRows.Sum<PrintRow>(h => h.Height);
            }
            // Each pass draws one body row. The loop ends when every row is drawn, or through the
            // early return below when the next row would cross into the footer.
            while (linesPrinted < Rows.Count)
            {
                // X walks right across this row's cells. The lowercase x stays at the left margin
                // for the full-width row borders.
                int X = x;

                // A row whose Columns is null still draws its own borders and still takes up its
                // Height.
                if (Rows[linesPrinted].Columns != null)
                {
                    foreach (PrintColumn printColumn in Rows[linesPrinted].Columns)
                    {
                    // Measures the text in the column's own font. The height and width below both
                    // come from this measurement, truncated to whole units by the int casts.
                    SizeF sizef = e.Graphics.MeasureString(string.Format("{0}", printColumn.Value), printColumn.Font);// Required height of printed string
                        int textLength = (int)sizef.Height; // Required height of printed string

                        sizef = e.Graphics.MeasureString(string.Format("{0}", printColumn.Value), printColumn.Font);// Required width of printed string
                        int wordWidth = (int)sizef.Width;

                        // A line value of zero means no border on that side. Any other value gets
                        // a pen in the cell's brush: Solid is 1 wide and solid, Dot is 1 wide and
                        // dotted, Bold is 4 wide and solid. A nonzero value matching none of the
                        // three keeps the pen's defaults, width 1 and solid.
                        if (printColumn.TopLine != 0)
                        {
                            Pen newPen = new Pen(printColumn.Brush);

                            if (printColumn.TopLine == LineStye.Solid)
                            {
                                newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                newPen.Width = 1;
                            }
                            if (printColumn.TopLine == LineStye.Dot)
                            {
                                newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                                newPen.Width = 1;
                            }
                            if (printColumn.TopLine == LineStye.Bold)
                            {
                                newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                newPen.Width = 4;
                            }
                            // Cell borders span only the cell's own width, from X to X plus the
                            // column Width.
                            e.Graphics.DrawLine(newPen, X, y, X + printColumn.Width, y);
                        }
                        if (printColumn.BottomLine != 0)
                        {
                            Pen newPen = new Pen(printColumn.Brush);

                            if (printColumn.BottomLine == LineStye.Solid)
                            {
                                newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                newPen.Width = 1;
                            }
                            if (printColumn.BottomLine == LineStye.Dot)
                            {
                                newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                                newPen.Width = 1;
                            }
                            if (printColumn.BottomLine == LineStye.Bold)
                            {
                                newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                newPen.Width = 4;
                            }
                            // The bottom border sits at y plus the row's Height. That is the y the
                            // next row starts at, so it can meet the next row's top border.
                            e.Graphics.DrawLine(newPen, X, y + Rows[linesPrinted].Height, X + printColumn.Width, y + Rows[linesPrinted].Height);
                        }
                        if (printColumn.LeftLine != 0)
                        {
                            Pen newPen = new Pen(printColumn.Brush);

                            if (printColumn.LeftLine == LineStye.Solid)
                            {
                                newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                newPen.Width = 1;
                            }
                            if (printColumn.LeftLine == LineStye.Dot)
                            {
                                newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                                newPen.Width = 1;
                            }
                            if (printColumn.LeftLine == LineStye.Bold)
                            {
                                newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                newPen.Width = 4;
                            }
                            // The left cell border runs the full row height at the cell's left
                            // edge, X.
                            e.Graphics.DrawLine(newPen, X, y, X, y + Rows[linesPrinted].Height);
                        }
                        if (printColumn.RightLine != 0)
                        {
                            Pen newPen = new Pen(printColumn.Brush);

                            if (printColumn.RightLine == LineStye.Solid)
                            {
                                newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                newPen.Width = 1;
                            }
                            if (printColumn.RightLine == LineStye.Dot)
                            {
                                newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                                newPen.Width = 1;
                            }
                            if (printColumn.RightLine == LineStye.Bold)
                            {
                                newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                newPen.Width = 4;
                            }
                            // The right border is at X plus Width, the same x where the next
                            // cell's left border would go.
                            e.Graphics.DrawLine(newPen, X + printColumn.Width, y, X + printColumn.Width, y + Rows[linesPrinted].Height);
                        }
                        // Text at least as tall as the row starts at the row's top edge. Shorter
                        // text drops by half the spare height, rounded down, in the else branch.
                        if (textLength >= Rows[linesPrinted].Height)
                        {
                            switch (printColumn.TextAlignment)
                            {
                                case TextAlignment.Left:
                                    e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X, y, new StringFormat());
                                    break;
                                case TextAlignment.Center:
                                    // Text as wide as the column, or wider, starts at the column's
                                    // left edge instead of being centred.
                                    if (wordWidth >= printColumn.Width)
                                    {
                                        e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X, y, new StringFormat());
                                    }
                                    else
                                    {
                                        // Half the spare width, rounded down. Text 61 wide in a
                                        // 100 wide column leaves 39, which halves to 19.5 and
                                        // floors to 19, so the text starts at X + 19.
                                        double parsedValue = Math.Floor(double.Parse((printColumn.Width - wordWidth).ToString()) / double.Parse("2"));
                                        int multiplyBy = int.Parse(parsedValue.ToString());
                                        e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X + multiplyBy, y, new StringFormat());
                                    }
                                    break;
                                case TextAlignment.Right:
                                    // Puts the end of the text on the column's right edge: text 40
                                    // wide in a 100 wide column starts at X + 60. Wider text gives
                                    // a negative offset and starts left of X.
                                    e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X + (printColumn.Width - wordWidth), y, new StringFormat());
                                    break;
                                // An alignment other than these three draws no text for the cell,
                                // though its borders are still drawn.
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            // The vertical drop, computed once for all three alignments. A row 25
                            // high with text 18 high leaves 7, which halves to 3.5 and floors to
                            // 3, so the text starts at y + 3.
                            double parsedValue = Math.Floor(double.Parse((Rows[linesPrinted].Height - textLength).ToString()) / double.Parse("2"));
                            int multiplyBy = int.Parse(parsedValue.ToString());
                            switch (printColumn.TextAlignment)
                            {
                                case TextAlignment.Left:
                                    e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X, y + multiplyBy, new StringFormat());
                                    break;
                                case TextAlignment.Center:
                                    if (wordWidth >= printColumn.Width)
                                    {
                                        e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X, y + multiplyBy, new StringFormat());
                                    }
                                    else
                                    {
                                        // Both offsets apply here. Text 40 wide and 14 high in a
                                        // 100 wide, 30 high cell starts at X + 30 and y + 8.
                                        int remainingValue = printColumn.Width - wordWidth;
                                        parsedValue = Math.Floor(double.Parse(remainingValue.ToString()) / double.Parse("2"));
                                        int multiplyXTo = int.Parse(parsedValue.ToString());
                                        e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X + multiplyXTo, y + multiplyBy, new StringFormat());
                                    }
                                    break;
                                case TextAlignment.Right:
                                    // The same right-edge rule as above, dropped by the vertical
                                    // offset.
                                    e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X + (printColumn.Width - wordWidth), y + multiplyBy, new StringFormat());
                                    break;
                                default:
                                    break;
                            }
                        }
                        // The next cell starts where this one ends, so cell positions are the
                        // running sum of the column widths from the left margin.
                        X += printColumn.Width;
                    }
                }
                // Row borders use the row's brush, not the cells' brushes. They span from the left
                // margin to MarginBounds.Right whatever the columns add up to, with the same pen
                // rules as the cell borders.
                if (Rows[linesPrinted].TopLine != 0)
                {
                    Pen newPen = new Pen(Rows[linesPrinted].Brush);

                    if (Rows[linesPrinted].TopLine == LineStye.Solid)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 1;
                    }
                    if (Rows[linesPrinted].TopLine == LineStye.Dot)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        newPen.Width = 1;
                    }
                    if (Rows[linesPrinted].TopLine == LineStye.Bold)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 4;
                    }
                    e.Graphics.DrawLine(newPen, x, y, e.MarginBounds.Right, y);
                }
                if (Rows[linesPrinted].BottomLine != 0)
                {
                    Pen newPen = new Pen(Rows[linesPrinted].Brush);

                    if (Rows[linesPrinted].BottomLine == LineStye.Solid)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 1;
                    }
                    if (Rows[linesPrinted].BottomLine == LineStye.Dot)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        newPen.Width = 1;
                    }
                    if (Rows[linesPrinted].BottomLine == LineStye.Bold)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 4;
                    }
                    // The row's bottom edge, at the y the next row will start from.
                    e.Graphics.DrawLine(newPen, x, y + Rows[linesPrinted].Height, e.MarginBounds.Right, y + Rows[linesPrinted].Height);
                }
                if (Rows[linesPrinted].LeftLine != 0)
                {
                    Pen newPen = new Pen(Rows[linesPrinted].Brush);

                    if (Rows[linesPrinted].LeftLine == LineStye.Solid)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 1;
                    }
                    if (Rows[linesPrinted].LeftLine == LineStye.Dot)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        newPen.Width = 1;
                    }
                    if (Rows[linesPrinted].LeftLine == LineStye.Bold)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 4;
                    }
                    // The left row border sits on the left margin, where the first cell's left
                    // border would also fall.
                    e.Graphics.DrawLine(newPen, x, y, x, y + Rows[linesPrinted].Height);
                }
                if (Rows[linesPrinted].RightLine != 0)
                {
                    Pen newPen = new Pen(Rows[linesPrinted].Brush);

                    if (Rows[linesPrinted].RightLine == LineStye.Solid)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 1;
                    }
                    if (Rows[linesPrinted].RightLine == LineStye.Dot)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        newPen.Width = 1;
                    }
                    if (Rows[linesPrinted].RightLine == LineStye.Bold)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 4;
                    }
                    // The right row border sits on MarginBounds.Right, which need not be where the
                    // last cell ends.
                    e.Graphics.DrawLine(newPen, e.MarginBounds.Right, y, e.MarginBounds.Right, y + Rows[linesPrinted].Height);
                }
                // The row index advances here, after the row is drawn and before the page-full
                // test, which asks whether the next row still fits above the footer.
                y += Rows[linesPrinted++].Height;

                // Asks whether the next row still fits above the footer. Trace with the numbers
                // above: four 100 high rows from y = 75 leave y at 475, and a fifth would end at
                // 575, past 485, so the page holds four rows. The first row on each page is never
                // tested, so a row taller than the whole band is still drawn.
                if (linesPrinted < Rows.Count && y + Rows[linesPrinted].Height > maximumHeight)
                {
                    // Makes the document call PrintPage again for another page, which resumes at
                    // linesPrinted.
                    e.HasMorePages = true;

                    // One more row of pages in the preview control created by BeginPrint.
                    printPreviewControl.Rows += 1;
                    // Returning here leaves linesPrinted pointing at the first row of the next
                    // page.
                    return;
                }
            }

            // Reset property
            linesPrinted = 0;
            // Reached only once every row has been drawn. The reset just above makes the next job
            // start from the first row.
            e.HasMorePages = false;
        }

        
        /// <summary>
        /// Runs at the end of every job. It covers a job that ended before PrintPage reached the
        /// last row, so the next job does not start partway through Rows.
        /// </summary>
        void printDocument_EndPrint(object sender, PrintEventArgs e)
        {
            // Reset property
            linesPrinted = 0;
        }

        #endregion 

        #region --Private Method--
        /// <summary>
        /// Draws every header row on the current page, stacked down from MarginBounds.Top, with
        /// each row's Height added after its cells and borders. It uses the same cell, border and
        /// alignment rules as the body rows. PrintPage adds up the same heights to place the body,
        /// so both must agree on each row's Height.
        /// </summary>
        private void DrawHeader(PrintPageEventArgs e)
        {
            int x =  Convert.ToInt32(e.MarginBounds.Left);
            int y = Convert.ToInt32(e.MarginBounds.Top);
            foreach (PrintRow row in HeaderRows)
            {
                int X = x;
                // Unlike the body loop, header rows iterate Columns directly, with no null test
                // before it.
                foreach (PrintColumn printColumn in row.Columns)
                {
                    // The text height and width, taken from this measurement, drive the vertical
                    // and horizontal placement below.
                    SizeF sizef = e.Graphics.MeasureString(string.Format("{0}", printColumn.Value), printColumn.Font);// Required height of printed string
                    int textLength = (int)sizef.Height;// Required height of printed string

                    sizef = e.Graphics.MeasureString(string.Format("{0}", printColumn.Value), printColumn.Font);// Required width of printed string

                    int wordWidth = (int)sizef.Width;

                    if (printColumn.TopLine != 0)
                    {
                        Pen newPen = new Pen(printColumn.Brush);

                        // Each column border takes its style from its own line value.
                        if (printColumn.TopLine == LineStye.Solid)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 1;
                        }
                        if (printColumn.TopLine == LineStye.Dot)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            newPen.Width = 1;
                        }
                        if (printColumn.TopLine == LineStye.Bold)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 4;
                        }
                        e.Graphics.DrawLine(newPen, X, y, X + printColumn.Width, y);
                    }
                    if (printColumn.BottomLine != 0)
                    {
                        Pen newPen = new Pen(printColumn.Brush);

                        if (printColumn.BottomLine == LineStye.Solid)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 1;
                        }
                        if (printColumn.BottomLine == LineStye.Dot)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            newPen.Width = 1;
                        }
                        if (printColumn.BottomLine == LineStye.Bold)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 4;
                        }
                        // A header cell's bottom border sits at y plus the row's Height, where the
                        // next header row starts.
                        e.Graphics.DrawLine(newPen, X, y + row.Height, X + printColumn.Width, y + row.Height);
                    }
                    if (printColumn.LeftLine != 0)
                    {
                        Pen newPen = new Pen(printColumn.Brush);

                        if (printColumn.LeftLine == LineStye.Solid)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 1;
                        }
                        if (printColumn.LeftLine == LineStye.Dot)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            newPen.Width = 1;
                        }
                        if (printColumn.LeftLine == LineStye.Bold)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 4;
                        }
                        // The left cell border spans the header row's full height at X.
                        e.Graphics.DrawLine(newPen, X, y, X, y + row.Height);
                    }
                    if (printColumn.RightLine != 0)
                    {
                        Pen newPen = new Pen(printColumn.Brush);

                        if (printColumn.RightLine == LineStye.Solid)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 1;
                        }
                        if (printColumn.RightLine == LineStye.Dot)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            newPen.Width = 1;
                        }
                        if (printColumn.RightLine == LineStye.Bold)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 4;
                        }
                        // The right cell border is at X plus Width, where the next cell begins.
                        e.Graphics.DrawLine(newPen, X + printColumn.Width, y, X + printColumn.Width, y + row.Height);
                    }
                    // When the text is at least as tall as the row, it is drawn from the row's top
                    // edge. Otherwise it is moved down by half the space left in the row. For
                    // example, text 14 high in a 30 high row is drawn at y + 8.
                    if (textLength >= row.Height)
                    {
                        // In this branch, Center moves the text by half the space left in the
                        // column. For example, text 40 wide in a column 100 wide is drawn at X + 30.
                        switch (printColumn.TextAlignment)
                        {
                            case TextAlignment.Left:
                                e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X, y, new StringFormat());
                                break;
                            case TextAlignment.Center:
                                // A column no wider than its text keeps the text at X.
                                if (wordWidth >= printColumn.Width)
                                {
                                    e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X, y, new StringFormat());
                                }
                                else
                                {
                                    double parsedValue = Math.Floor(double.Parse((printColumn.Width - wordWidth).ToString()) / double.Parse("2"));
                                    int multiplyBy = int.Parse(parsedValue.ToString());
                                    e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X + multiplyBy, y, new StringFormat());
                                }
                                break;
                            case TextAlignment.Right:
                              
                                // Text ends at the column's right edge; for text wider than the
                                // column the offset is negative.
                                e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X + (printColumn.Width - wordWidth), y, new StringFormat());
                                break;
                            default:
                                // Alignments other than these three leave the cell without text.
                                break;
                        }
                    }
                    else
                    {
                        // The floor and the parsing give a whole number, half the space left in
                        // the row, rounded down. For example, text 15 high in a row 30 high gives 7.
                        double parsedValue = Math.Floor(double.Parse((row.Height - textLength).ToString()) / double.Parse("2"));
                        int multiplyBy = int.Parse(parsedValue.ToString());
                      
                        switch (printColumn.TextAlignment)
                        {
                            case TextAlignment.Left:
                               
                                // Left-aligned text keeps X and only drops by the vertical offset.
                                e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X, y + multiplyBy, new StringFormat());
                                break;
                            case TextAlignment.Center:
                                if (wordWidth >= printColumn.Width)
                                {
                                  
                                    e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X, y + multiplyBy, new StringFormat());
                                }
                                else
                                {
                                    // Spare width for centring. Text 30 wide in an 80 wide column
                                    // leaves 50, so the text starts at X + 25.
                                    int remainingValue = printColumn.Width - wordWidth;
                                    parsedValue = Math.Floor(double.Parse(remainingValue.ToString()) / double.Parse("2"));
                                    int multiplyXTo = int.Parse(parsedValue.ToString());
                                 
                                    e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X + multiplyXTo, y + multiplyBy, new StringFormat());
                                }
                                break;
                            case TextAlignment.Right:
                              
                                e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X + (printColumn.Width - wordWidth), y + multiplyBy, new StringFormat());
                                break;
                            default:
                                break;
                        }

                    }
                    // Moves X to the next cell's left edge.
                    X += printColumn.Width;
                }
                // Header row borders use the row's brush and span from the left margin to
                // MarginBounds.Right, whatever the column widths add up to.
                if (row.TopLine != 0)
                {
                    Pen newPen = new Pen(row.Brush);

                    // The pen for each row border is picked from that border's own line value.
                    if (row.TopLine == LineStye.Solid)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 1;
                    }
                    if (row.TopLine == LineStye.Dot)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        newPen.Width = 1;
                    }
                    if (row.TopLine == LineStye.Bold)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 4;
                    }
                    e.Graphics.DrawLine(newPen, x, y, e.MarginBounds.Right, y);
                }
                if (row.BottomLine != 0)
                {
                    Pen newPen = new Pen(row.Brush);

                    if (row.BottomLine == LineStye.Solid)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 1;
                    }
                    if (row.BottomLine == LineStye.Dot)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        newPen.Width = 1;
                    }
                    if (row.BottomLine == LineStye.Bold)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 4;
                    }
                    // Bottom edge of the header row, at y plus its Height.
                    e.Graphics.DrawLine(newPen, x, y + row.Height, e.MarginBounds.Right, y + row.Height);
                }
                if (row.LeftLine != 0)
                {
                    Pen newPen = new Pen(row.Brush);

                    if (row.LeftLine == LineStye.Solid)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 1;
                    }
                    if (row.LeftLine == LineStye.Dot)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        newPen.Width = 1;
                    }
                    if (row.LeftLine == LineStye.Bold)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 4;
                    }
                    e.Graphics.DrawLine(newPen, x, y, x, y + row.Height);
                }
                if (row.RightLine != 0)
                {
                    Pen newPen = new Pen(row.Brush);

                    if (row.RightLine == LineStye.Solid)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 1;
                    }
                    if (row.RightLine == LineStye.Dot)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        newPen.Width = 1;
                    }
                    if (row.RightLine == LineStye.Bold)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 4;
                    }
                    // The right row border sits on the right margin edge.
                    e.Graphics.DrawLine(newPen, e.MarginBounds.Right, y, e.MarginBounds.Right, y + row.Height);
                }
                // The next header row starts below this one. After the last row, y equals the body
                // start that PrintPage computes.
                y += row.Height;
            }
        }

        /// <summary>
        /// Draws the footer rows on each page. y starts at MarginBounds.Bottom, and each row fills
        /// the space from y minus its Height down to y. Example: footer rows 20 and 30 high with
        /// Bottom 525. The 30 high row takes 495 to 525 and the 20 high row takes 475 to 495, and
        /// 475 is the body limit PrintPage computes.
        /// </summary>
        private void DrawFooter(PrintPageEventArgs e)
        {
            int x = Convert.ToInt32(e.MarginBounds.Left);
            int y = Convert.ToInt32(e.MarginBounds.Bottom);
            // Walking the list backwards stacks the rows upward from the bottom margin. An empty
            // list draws nothing.
            for(int i=FooterRows.Count-1; i>=0;i--)
            {
               
                int X = x;
                // Cells run left to right from the left margin, as in the header and body.
                foreach (PrintColumn printColumn in FooterRows[i].Columns)
                {
                    SizeF sizef = e.Graphics.MeasureString(string.Format("{0}", printColumn.Value), printColumn.Font);// Required height of printed string
                    int textLength = (int)sizef.Height;// Required height of printed string

                    sizef = e.Graphics.MeasureString(string.Format("{0}", printColumn.Value), printColumn.Font);// Required width of printed string

                    int wordWidth = (int)sizef.Width;

                    if (printColumn.TopLine != 0)
                    {
                        Pen newPen = new Pen(printColumn.Brush);

                        if (printColumn.TopLine == LineStye.Solid)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 1;
                        }
                        if (printColumn.TopLine == LineStye.Dot)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            newPen.Width = 1;
                        }
                        if (printColumn.TopLine == LineStye.Bold)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 4;
                        }
                        // A footer cell's top border is at y minus the row's Height and its bottom
                        // border is at y. Header and body rows instead measure down from y.
                        e.Graphics.DrawLine(newPen, X, y - FooterRows[i].Height, X + printColumn.Width, y - FooterRows[i].Height);
                    }
                    if (printColumn.BottomLine != 0)
                    {
                        Pen newPen = new Pen(printColumn.Brush);

                        if (printColumn.BottomLine == LineStye.Solid)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 1;
                        }
                        if (printColumn.BottomLine == LineStye.Dot)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            newPen.Width = 1;
                        }
                        if (printColumn.BottomLine == LineStye.Bold)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 4;
                        }

                        // The bottom border lies on the current y, which for the last row in the
                        // list is the bottom margin.
                        e.Graphics.DrawLine(newPen, X, y,
                            X + printColumn.Width, y);
                    }
                    if (printColumn.LeftLine != 0)
                    {
                        Pen newPen = new Pen(printColumn.Brush);

                        if (printColumn.LeftLine == LineStye.Solid)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 1;
                        }
                        if (printColumn.LeftLine == LineStye.Dot)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            newPen.Width = 1;
                        }
                        if (printColumn.LeftLine == LineStye.Bold)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 4;
                        }

                        // Left cell border from the row's top, y minus Height, down to y.
                        e.Graphics.DrawLine(newPen, X, y - FooterRows[i].Height, X, y);
                    }
                    if (printColumn.RightLine != 0)
                    {
                        Pen newPen = new Pen(printColumn.Brush);

                        if (printColumn.RightLine == LineStye.Solid)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 1;
                        }
                        if (printColumn.RightLine == LineStye.Dot)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            newPen.Width = 1;
                        }
                        if (printColumn.RightLine == LineStye.Bold)
                        {
                            newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            newPen.Width = 4;
                        }

                        // The right cell border spans the same vertical range, at X plus Width.
                        e.Graphics.DrawLine(newPen, X + printColumn.Width, y - FooterRows[i].Height,
                        X + printColumn.Width, y);
                    }
                    // Same alignment rules as the header, but every text position is measured from
                    // the row's top, y minus its Height.
                    if (textLength >= FooterRows[i].Height)
                    {
                        switch (printColumn.TextAlignment)
                        {
                            case TextAlignment.Left:
                                e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X, y - FooterRows[i].Height, new StringFormat());
                                break;
                            case TextAlignment.Center:
                                if (wordWidth >= printColumn.Width)
                                {
                                    e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X, y - FooterRows[i].Height, new StringFormat());
                                }
                                else
                                {
                                    double parsedValue = Math.Floor(double.Parse((printColumn.Width - wordWidth).ToString()) / double.Parse("2"));
                                    int multiplyBy = int.Parse(parsedValue.ToString());
                                    // Centred by half the spare width, rounded down, on the row's
                                    // top edge.
                                    e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X + multiplyBy, y - FooterRows[i].Height, new StringFormat());
                                }
                                break;
                            case TextAlignment.Right:
                                // Right alignment, placed on the footer row's top edge.
                                e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X + (printColumn.Width - wordWidth), y - FooterRows[i].Height, new StringFormat());
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // Vertical drop for short text. A row 20 high with text 13 high gives 3,
                        // so the text starts at y - 20 + 3.
                        double parsedValue = Math.Floor(double.Parse((FooterRows[i].Height - textLength).ToString()) / double.Parse("2"));
                        int multiplyBy = int.Parse(parsedValue.ToString());
                        switch (printColumn.TextAlignment)
                        {
                            case TextAlignment.Left:
                                e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X, y - FooterRows[i].Height + multiplyBy, new StringFormat());
                                break;
                            case TextAlignment.Center:
                                if (wordWidth >= printColumn.Width)
                                {
                                    e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X ,y - FooterRows[i].Height + multiplyBy, new StringFormat());

                                }
                                else
                                {
                                    // Spare width for horizontal centring, halved and floored as
                                    // in the header.
                                    int remainingValue = printColumn.Width - wordWidth;
                                    parsedValue = Math.Floor(double.Parse(remainingValue.ToString()) / double.Parse("2"));
                                    int multiplyXTo = int.Parse(parsedValue.ToString());
                                    e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X + multiplyXTo, y - FooterRows[i].Height + multiplyBy, new StringFormat());
                                }
                                break;
                            case TextAlignment.Right:
                                e.Graphics.DrawString(printColumn.Value, printColumn.Font, printColumn.Brush, X + (printColumn.Width - wordWidth), y - FooterRows[i].Height + multiplyBy, new StringFormat());
                                break;
                            default:
                                break;
                        }

                    }
                    // The next footer cell starts at the right edge of this one.
                    X += printColumn.Width;
                }
                // Footer row borders use the row's brush and span the full margin width. The top
                // border is at y minus the Height and the bottom border at y.
                if (FooterRows[i].TopLine != 0)
                {
                    Pen newPen = new Pen(FooterRows[i].Brush);

                    if (FooterRows[i].TopLine == LineStye.Solid)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 1;
                    }
                    if (FooterRows[i].TopLine == LineStye.Dot)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        newPen.Width = 1;
                    }
                    if (FooterRows[i].TopLine == LineStye.Bold)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 4;
                    }
                    e.Graphics.DrawLine(newPen, x, y - FooterRows[i].Height, e.MarginBounds.Right, y - FooterRows[i].Height);
                }
                if (FooterRows[i].BottomLine != 0)
                {
                    Pen newPen = new Pen(FooterRows[i].Brush);

                    if (FooterRows[i].BottomLine == LineStye.Solid)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 1;
                    }
                    if (FooterRows[i].BottomLine == LineStye.Dot)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        newPen.Width = 1;
                    }
                    if (FooterRows[i].BottomLine == LineStye.Bold)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 4;
                    }
                    // The bottom row border lies on y, the bottom margin for the last row in the
                    // list.
                    e.Graphics.DrawLine(newPen, x, y, e.MarginBounds.Right, y);
                }
                if (FooterRows[i].LeftLine != 0)
                {
                    Pen newPen = new Pen(FooterRows[i].Brush);

                    if (FooterRows[i].LeftLine == LineStye.Solid)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 1;
                    }
                    if (FooterRows[i].LeftLine == LineStye.Dot)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        newPen.Width = 1;
                    }
                    if (FooterRows[i].LeftLine == LineStye.Bold)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 4;
                    }
                    // The left row border on the left margin, covering this footer row's height.
                    e.Graphics.DrawLine(newPen, x, y - FooterRows[i].Height, x, y);
                }
                if (FooterRows[i].RightLine != 0)
                {
                    Pen newPen = new Pen(FooterRows[i].Brush);

                    if (FooterRows[i].RightLine == LineStye.Solid)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 1;
                    }
                    if (FooterRows[i].RightLine == LineStye.Dot)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        newPen.Width = 1;
                    }
                    if (FooterRows[i].RightLine == LineStye.Bold)
                    {
                        newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        newPen.Width = 4;
                    }
                    // The right row border on MarginBounds.Right, spanning the same height.
                    e.Graphics.DrawLine(newPen, e.MarginBounds.Right, y - FooterRows[i].Height, e.MarginBounds.Right, y);
                }
                // Moves up to the bottom edge of the previous row in the list, which is drawn
                // next.
                y -= FooterRows[i].Height;
            }
           
        }
        #endregion
    }
}
