using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FormSystem.ReportPrint;
using Xunit;

[Collection("screens")]
public class PrintTests
{
    /// <summary>
    /// The pages a document draws, each on a white bitmap of its paper size (1/100 inch a pixel),
    /// as a print preview renders them. Mono's PrintDocument.Print wants an installed (CUPS)
    /// printer even for a preview, so the pages are drawn here through the document's own
    /// OnPrintPage.
    /// </summary>
    static List<Bitmap> Pages(PrintDocument doc)
    {
        var paper = (PaperSize)typeof(PageSettings).GetField("paperSize", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(doc.DefaultPageSettings);
        var onPrintPage = typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.NonPublic | BindingFlags.Instance);
        var pages = new List<Bitmap>();
        PrintPageEventArgs e;
        do
        {
            var page = new Bitmap(paper.Width, paper.Height);
            using (var g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                var bounds = new Rectangle(0, 0, paper.Width, paper.Height);
                e = new PrintPageEventArgs(g, bounds, bounds, doc.DefaultPageSettings);
                onPrintPage.Invoke(doc, new object[] { e });
            }
            pages.Add(page);
        } while (e.HasMorePages && pages.Count < 10);
        return pages;
    }

    static bool Dark(Color c) { return c.R + c.G + c.B < 300; }

    [Fact]
    public void Print_preview_of_the_grid()
    {
        var data = new DataTable();
        data.Columns.Add("Batch"); data.Columns.Add("Weight");
        data.Rows.Add("1", "500.0"); data.Rows.Add("2", "499.5"); data.Rows.Add("3", "501.2");
        MyDLL.DataToPrint = new DataSet();
        MyDLL.DataToPrint.Tables.Add(data);

        var form = new Frm_PrintSet_V2();
        Assert.Empty(Ui.Run(form.Show));
        Assert.Equal(3, Ui.Find<DataGridView>(form, "dataGridView1").Rows.Count);
        Assert.Equal("76x38", Ui.Find<ComboBox>(form, "cbPageSize").Text);

        List<Bitmap> pages = null;
        var boxes = Ui.Run<PrintPreviewDialog>(Ui.Find<Button>(form, "btnPreview").PerformClick, preview => pages = Pages(preview.Document));
        // Mono's preview control prints the document itself once it paints; with no (CUPS) printer
        // here it says so in a box of its own.
        Assert.All(boxes, b => Assert.Equal("No printers are installed.", b));

        // A custom size: the boxes' millimetres at the label printer's DPI (100 x 50 mm at 203 dpi halved).
        Ui.Find<CheckBox>(form, "chkBxCustom").Checked = true;
        Ui.Find<TextBox>(form, "txtPaperWidth").Text = "100";
        Ui.Find<TextBox>(form, "txtPaperHeight").Text = "50";
        List<Bitmap> custom = null;
        Ui.Run<PrintPreviewDialog>(Ui.Find<Button>(form, "btnPreview").PerformClick, preview => custom = Pages(preview.Document));
        Assert.Equal(new Size(399, 199), custom[0].Size);
        form.Close();

        var p = Assert.Single(pages);
        Assert.Equal(new Size(303, 151), p.Size);   // the label, 76 x 38 mm at 203 dpi halved
        // The titles at the top, and the table under them: a rule above and below each of the
        // header and 3 rows, as the right-hand column line crosses them.
        Assert.Contains(Enumerable.Range(0, 10), y => Enumerable.Range(0, p.Width).Any(x => Dark(p.GetPixel(x, y))));
        int right = Enumerable.Range(0, p.Width).Last(x => Enumerable.Range(40, p.Height - 40).Count(y => Dark(p.GetPixel(x, y))) > 20);
        var rules = Enumerable.Range(1, p.Height - 1).Count(y => Dark(p.GetPixel(right - 3, y)) && !Dark(p.GetPixel(right - 3, y - 1)));
        Assert.Equal(5, rules);
    }
}
