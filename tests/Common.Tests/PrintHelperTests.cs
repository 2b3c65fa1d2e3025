using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using Common;
using Xunit;

// PrintHelper has no caller in the tree: the test prints as its caller would, and reads the pages.
public class PrintHelperTests
{
    static readonly Font font = new Font(FontFamily.GenericSansSerif, 10);
    static readonly Font titleFont = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold);

    /// <summary>
    /// Runs the helper's document as PrintDocument.Print() does (BeginPrint, PrintPage while
    /// HasMorePages, EndPrint) with each page drawn on a bitmap, as a preview controller does.
    /// Mono's own print loop refuses to start here: the machine has no printer. As the print
    /// controllers of .NET do, the origin moves to the margins when OriginAtMargins is set.
    /// </summary>
    static List<Bitmap> PrintPages(PrintHelper helper)
    {
        var doc = (PrintDocument)typeof(PrintHelper).GetField("printDocument", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(helper);
        Action<string, EventArgs> raise = (name, args) =>
            typeof(PrintDocument).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(doc, new object[] { args });
        var pages = new List<Bitmap>();
        raise("OnBeginPrint", new PrintEventArgs());
        PrintPageEventArgs e;
        do
        {
            var settings = (PageSettings)doc.DefaultPageSettings.Clone();
            Rectangle margin = settings.Bounds;   // Mono's margin bounds: paper less margins, turned for landscape
            var page = new Bitmap(margin.Right + helper.Margins.Right, margin.Bottom + helper.Margins.Bottom);
            pages.Add(page);
            using (var g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                if (doc.OriginAtMargins) g.TranslateTransform(helper.Margins.Left, helper.Margins.Top);
                e = new PrintPageEventArgs(g, margin, new Rectangle(Point.Empty, page.Size), settings);
                raise("OnPrintPage", e);
            }
        } while (e.HasMorePages && pages.Count < 5);
        raise("OnEndPrint", new PrintEventArgs());
        return pages;
    }

    static PrintRow Row(int height, LineStye top, LineStye bottom, Font f, int width, params string[] texts)
    {
        var row = new PrintRow { Height = height, Brush = Brushes.Black, TopLine = top, BottomLine = bottom, LeftLine = LineStye.Solid, RightLine = LineStye.Solid };
        if (texts.Length > 0) row.Columns = new List<PrintColumn>();
        foreach (var t in texts)
            row.Columns.Add(new PrintColumn { Value = t, Font = f, Brush = Brushes.Black, Width = width, TextAlignment = TextAlignment.Center, RightLine = LineStye.Dot });
        return row;
    }

    /// <summary>Asserts that the cell at (x, y) shows text centred in it, inside its borders.</summary>
    static void AssertCell(Bitmap page, int x, int y, int width, int height, string text, Font f, string where)
    {
        using (var cell = new Bitmap(width, height))
        using (var g = Graphics.FromImage(cell))
        {
            g.Clear(Color.White);
            SizeF size = g.MeasureString(text, f);
            g.DrawString(text, f, Brushes.Black, (width - (int)size.Width) / 2, Math.Max(0, (height - (int)size.Height) / 2), new StringFormat());
            int wrong = 0;
            for (int i = 3; i < width - 3; i++)
                for (int j = 3; j < height - 3; j++)
                    if (page.GetPixel(x + i, y + j).ToArgb() != cell.GetPixel(i, j).ToArgb()) wrong++;
            Assert.True(wrong == 0, where + ": '" + text + "' not drawn centred in its cell (" + wrong + " pixels differ)");
        }
    }

    static int Dark(Bitmap page, int x0, int x1, int y0, int y1)
    {
        int n = 0;
        for (int x = x0; x <= x1; x++)
            for (int y = y0; y <= y1; y++)
                if (page.GetPixel(x, y).GetBrightness() < 0.5) n++;
        return n;
    }

    [Fact]
    public void HeaderBodyAndFooterRowsArePrintedOverTwoPages()
    {
        // 5.5 x 9 inch paper turned landscape, quarter-inch margins: the rows run from x 25 to 875,
        // y 25 to 525. Headers 20 + 40 high, footers 30 + 30: the body has y 85 to 465.
        var helper = new PrintHelper { Width = 550, Height = 900, Landscape = true };
        helper.AddHeaderRows(Row(20, LineStye.None, LineStye.None, titleFont, 850, "Weighing record"));
        helper.AddHeaderRows(Row(40, LineStye.Solid, LineStye.Bold, font, 200, "No", "Material", "Weight"));
        helper.AddRows(Row(30, LineStye.None, LineStye.None, font, 200));   // a row without columns: a gap
        for (int i = 1; i <= 36; i++)
            helper.AddRows(Row(20, LineStye.None, LineStye.Dot, font, 200, i.ToString(), "M" + i, i + ".000"));
        helper.AddFooterRows(Row(30, LineStye.Solid, LineStye.None, font, 200, "Operator"));
        helper.AddFooterRows(Row(30, LineStye.None, LineStye.Bold, font, 200, "Checked"));

        List<Bitmap> pages = PrintPages(helper);

        // The body fills each page down to the footer: the gap and rows 1-17 (the 18th would run into
        // the footer), then rows 18-36, which end right on the footer of page 2, with no page after it.
        Assert.Equal(2, pages.Count);
        for (int p = 0; p < 2; p++)
        {
            Bitmap page = pages[p];
            string on = "page " + (p + 1);
            Assert.Equal(new Size(900, 550), page.Size);
            AssertCell(page, 25, 25, 850, 20, "Weighing record", titleFont, on);   // taller than its row
            AssertCell(page, 25, 45, 200, 40, "No", font, on);
            AssertCell(page, 25, 465, 200, 30, "Operator", font, on);
            AssertCell(page, 25, 495, 200, 30, "Checked", font, on);
            int y = p == 0 ? 115 : 85;
            for (int i = p == 0 ? 1 : 18; i <= (p == 0 ? 17 : 36); i++, y += 20)
            {
                AssertCell(page, 25, y, 200, 20, i.ToString(), font, on);
                AssertCell(page, 425, y, 200, 20, i + ".000", font, on);
            }
        }
        // Borders keep their own style: the headings' and the last footer's bottom lines are bold
        // (4 wide), the body rows' bottom lines are dotted.
        Bitmap page1 = pages[0];
        Assert.True(Dark(page1, 700, 700, 80, 90) >= 4, "the headings' bottom line is not bold");
        Assert.InRange(Dark(page1, 630, 870, 135, 135), 40, 200);
        Assert.True(Dark(page1, 700, 700, 520, 530) >= 4, "the footer's bottom line is not bold");
    }
}
