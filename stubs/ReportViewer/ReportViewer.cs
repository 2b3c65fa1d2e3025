// Stand-in for the ReportViewer WinForms control (a report renderer, not served here): it renders
// nothing. It keeps the report definition, data sources and parameters it is given, refuses what
// the real control refuses (a definition that is not well-formed RDL, a parameter the report does
// not declare, a dataset with no data source, a required parameter with no value) and draws a
// plain control that shows the error a refresh met, as the real one shows it in its report area.
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum DisplayMode { Normal, PrintLayout }

    public enum ZoomMode { FullPage, PageWidth, Percent }

    /// <summary>The viewer control.</summary>
    public class ReportViewer : Control
    {
        public LocalReport LocalReport { get; } = new LocalReport();
        public ServerReport ServerReport { get; } = new ServerReport();
        public IReportViewerMessages Messages { get; set; }
        public DisplayMode DisplayMode { get; private set; }
        public ZoomMode ZoomMode { get; set; } = ZoomMode.Percent;
        public int ZoomPercent { get; set; } = 100;

        public void SetDisplayMode(DisplayMode mode) { DisplayMode = mode; }

        /// <summary>
        /// Processes the report as the real viewer does before it draws: the viewer's Text becomes
        /// the processing error, or empty when the report would render.
        /// </summary>
        public void RefreshReport()
        {
            try
            {
                LocalReport.CheckReadyToRender();
                Text = "";
            }
            catch (LocalProcessingException ex)
            {
                Text = ex.Message;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Color.Red, TextFormatFlags.WordBreak);
        }
    }

    /// <summary>The report-server side of the viewer, which these forms leave unused.</summary>
    public class ServerReport
    {
        public string BearerToken { get; set; }
    }
}
