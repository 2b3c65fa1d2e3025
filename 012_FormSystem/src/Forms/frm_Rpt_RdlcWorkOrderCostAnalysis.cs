/*
 * Builds a work order cost report whose columns come from the DataTable at run time. On load,
 * ModifyRdlc reads a template RDLC as XML. Every column except WorkOrderNo is renamed in place to
 * a random four-letter name, and SetRdlcColumn clones a field, a column, a header cell and a value
 * cell for it. ModifyRdlc then sums the column widths into the title textbox and makes the header
 * row repeat on every page. GetRdlcStream serializes the edited XML into a stream, and the viewer
 * loads it as its report definition, bound to the renamed table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace FormSystem.Forms
{
    public class frm_Rpt_RdlcWorkOrderCostAnalysis : Form
    {
        /// <summary>
        /// Owned by the caller, but ModifyRdlc renames its columns in place, so the caller sees the
        /// generated names afterward.
        /// </summary>
        private DataTable dtOrderCost;
        private System.ComponentModel.IContainer components = null;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;

        private Dictionary<string, string> colNames = new Dictionary<string, string>();
        private Dictionary<string, string> colTitle = new Dictionary<string, string>();
        /// <summary>
        /// Every name GetColName has returned on this form, so no two columns get the same
        /// generated name.
        /// </summary>
        List<string> randNameLsit = new List<string>();
        /// <summary>
        /// One generator for all GetColName calls on this form instance, so names drawn within the
        /// same clock tick still differ.
        /// </summary>
        readonly Random colNameRand = new Random();
        public frm_Rpt_RdlcWorkOrderCostAnalysis()
        {
            InitializeComponent();
        }
        public frm_Rpt_RdlcWorkOrderCostAnalysis(DataTable pDtOrderCost)
        {
            InitializeComponent();
            dtOrderCost = pDtOrderCost;
        }

        private void frm_Rpt_RdlcWorkOrderCostAnalysis_Load(object sender, EventArgs e)
        {
            this.Text = GetLangName("frm_Rpt_WorkOrderCostAnalysis", "工单用料统计");
            string dtStr = DateTime.Now.ToString("yyMMddHHmmss");

            // The template has to be edited before the stream is built, because the edit renames
            // the table's columns, and the fields and value expressions in the definition must use
            // those new names.
            var xmldoc = ModifyRdlc(dtOrderCost);
            // The stream is needed only while LoadReportDefinition reads it, so the using block
            // disposes it once loading is done.
            using (var stream = GetRdlcStream(xmldoc))
            {
                reportViewer1.LocalReport.DisplayName = this.Text + dtStr;
                reportViewer1.LocalReport.LoadReportDefinition(stream);
                reportViewer1.LocalReport.DataSources.Clear();
                // The data source is added after LoadReportDefinition and uses the dataset name
                // "WOCostAnalysisE", which has to match the name in the template.
                reportViewer1.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("WOCostAnalysisE", dtOrderCost));

                reportViewer1.Messages = new Common.ReportViewMessageClass();

                reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.Normal);
                reportViewer1.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.Percent;
                reportViewer1.ZoomPercent = 100;

                Microsoft.Reporting.WinForms.ReportParameter[] festivityparameter = new Microsoft.Reporting.WinForms.ReportParameter[1];
                Microsoft.Reporting.WinForms.ReportParameter festivitydtl = new Microsoft.Reporting.WinForms.ReportParameter("PTitle", this.Text);
                festivityparameter[0] = festivitydtl;
                reportViewer1.LocalReport.SetParameters(festivityparameter);
                reportViewer1.RefreshReport();
            }
        }

        private XmlDocument ModifyRdlc(DataTable dt)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(Common.Veltevex.AssemblyDirectory + "/Reports/WorkOrderCostAnalysis.rdlc");

            #region 变更字段

            foreach (DataColumn dc in dt.Columns)
            {
                // WorkOrderNo keeps its name, and no column is cloned for it.
                if (dc.ColumnName != "WorkOrderNo")
                {
                    // The caption has to be read before the rename. An unset Caption returns
                    // ColumnName, so reading it after the rename would return the random name as
                    // the header title.
                    var oldTitle = dc.Caption;
                    dc.ColumnName = GetColName(4);
                    var newName = dc.ColumnName;
                    SetRdlcColumn(xmlDoc, newName, oldTitle);
                }
            }

            #endregion

            #region 调整列宽
            // Runs after the columns have been cloned, so the total includes both the template's
            // columns and the added ones.
            double tableWidth = 0;
            XmlNodeList tcoNodeList = xmlDoc.GetElementsByTagName("TablixColumns");
            for (int i = 0; i < tcoNodeList.Count; i++)
            {
                XmlNode xn = tcoNodeList[i];
                for (int j = 0; j < xn.ChildNodes.Count; j++)
                {
                    var itemText = xn.ChildNodes[j].InnerText;
                    if (!string.IsNullOrEmpty(itemText))
                    {
                        // Each column's inner text is read as a width in cm: widths of 2.5cm, 3cm
                        // and 3cm add up to 8.5, which is written below as "8.5cm". Parsing uses
                        // the invariant culture, so "2.5" is read the same whatever the system
                        // locale.
                        tableWidth += Convert.ToDouble(itemText.Replace("cm", ""), System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }
            //调整标题表格列宽度
            XmlNodeList t1 = xmlDoc.GetElementsByTagName("Textbox");
            foreach (XmlNode xn in t1)
            {
                // Only the textbox named Textbox11 is changed, and only its sixth child node,
                // which gets the total width.
                if (xn.Attributes["Name"].Value == "Textbox11" && xn.ChildNodes[5] != null)
                {
                    xn.ChildNodes[5].InnerText = tableWidth.ToString(System.Globalization.CultureInfo.InvariantCulture) + "cm";
                }
            }
            #endregion

            #region 每页显示头行

            XmlNodeList tlhList = xmlDoc.GetElementsByTagName("TablixRowHierarchy");
            XmlElement currentElement1;
            currentElement1 = xmlDoc.CreateElement("FixedData", xmlDoc.DocumentElement.NamespaceURI);
            currentElement1.InnerText = "true";
            // FixedData and RepeatOnNewPage go on the first member of the first row hierarchy,
            // which keeps the header row in view and repeats it on each page.
            tlhList.Item(0).FirstChild.FirstChild.AppendChild(currentElement1);

            currentElement1 = xmlDoc.CreateElement("RepeatOnNewPage", xmlDoc.DocumentElement.NamespaceURI);
            currentElement1.InnerText = "true";
            tlhList.Item(0).FirstChild.FirstChild.AppendChild(currentElement1);
            #endregion
            return xmlDoc;
        }

        private void SetRdlcColumn(XmlDocument xmlDoc, string colName, string colTitle)
        {
            //数据集属性
            XmlNodeList datasetNode = xmlDoc.GetElementsByTagName("Fields");
            // New elements are cloned from the first existing one of each kind, so a new column
            // takes its width, style and layout from the template's first column.
            XmlNode field = datasetNode.Item(0).FirstChild.CloneNode(true);
            field.Attributes["Name"].Value = colName;
            // The first child of the cloned field is set to the new name as well, so the field
            // refers to the renamed DataTable column.
            field.FirstChild.InnerText = colName;
            datasetNode.Item(0).AppendChild(field);
            //TablixColumns
            XmlNodeList tcsList = xmlDoc.GetElementsByTagName("TablixColumns");
            XmlNode tc = tcsList.Item(0).FirstChild.CloneNode(true);
            tcsList.Item(0).AppendChild(tc);
            //TablixColumnHierarchy
            XmlNodeList tchsList = xmlDoc.GetElementsByTagName("TablixColumnHierarchy");
            XmlNode tchmItem = tchsList.Item(0).FirstChild.FirstChild.CloneNode(true);
            tchsList.Item(0).FirstChild.AppendChild(tchmItem);
            //表头
            XmlNodeList trsList = xmlDoc.GetElementsByTagName("TablixRows");
            // The second child of the first row holds the header cells; the first of these is
            // cloned and renamed with a "T" suffix, e.g. "qbxa" becomes "qbxaT".
            XmlNode trItem0 = trsList.Item(0).FirstChild.ChildNodes[1];
            XmlNode trClone0 = trItem0.FirstChild.CloneNode(true);
            XmlNode tcrItem0 = trClone0.FirstChild.ChildNodes[0];
            tcrItem0.Attributes["Name"].Value = colName + "T";
            // Walks four first-child levels down from Paragraphs to reach the text and sets it to
            // the column's title.
            tcrItem0.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "Paragraphs").FirstOrDefault().FirstChild.FirstChild.FirstChild.FirstChild.InnerText = colTitle;
            tcrItem0.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "rd:DefaultName").FirstOrDefault().InnerText = colName + "T";
            trItem0.AppendChild(trClone0);
            //值
            XmlNodeList trsList1 = xmlDoc.GetElementsByTagName("TablixRows");
            // The second child of the second row holds the value cells; the first of these is
            // cloned for the data cell.
            XmlNode trItem = trsList1.Item(0).ChildNodes[1].ChildNodes[1];
            XmlNode trClone = trItem.FirstChild.CloneNode(true);
            XmlNode tcrItem = trClone.FirstChild.ChildNodes[0];
            tcrItem.Attributes["Name"].Value = colName;
            // For a column named "qbxa" the cell's expression becomes "=Fields!qbxa.Value", which
            // reads the field added above.
            tcrItem.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "Paragraphs").FirstOrDefault().FirstChild.FirstChild.FirstChild.FirstChild.InnerText = string.Format("=Fields!{0}.Value", colName);
            tcrItem.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "rd:DefaultName").FirstOrDefault().InnerText = colName;
            trItem.AppendChild(trClone);
        }

        private Stream GetRdlcStream(XmlDocument xmlDoc)
        {
            Stream stream = new MemoryStream();
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(XmlDocument));
            serializer.Serialize(stream, xmlDoc);
            // The stream is rewound so that LoadReportDefinition reads from the start instead of
            // from the end of what was written.
            stream.Position = 0;
            return stream;
        }
        /// <summary>
        /// Builds a name of codeCount letters in which no two letters in a row are the same; with
        /// codeCount 4, "abab" is possible but "abba" is not.
        /// </summary>
        private string GetColName(int codeCount)
        {
            string[] charList = "a,b,c,d,e,f,g,h,i,j,k,l,m,n,o,p,q,r,s,t,u,v,w,x,y,z".Split(',');
            string RandomCode = "";
            int temp = -1;
            for (int i = 0; i < codeCount; i++)
            {
                int t = colNameRand.Next(charList.Length - 1);
                while (temp == t)
                {
                    t = colNameRand.Next(charList.Length - 1);
                }
                temp = t;
                RandomCode += charList[t];
            }
            // If the name was already issued, the method calls itself again until it gets a name
            // not yet in the list, and only that name is added.
            if (randNameLsit.Where(w => w == RandomCode).Count() > 0)
            {
                RandomCode = GetColName(codeCount);
            }
            randNameLsit.Add(RandomCode);
            return RandomCode;
        }
        /// <summary>
        /// 获取多语言对应的值
        /// </summary>
        /// <param name="controlName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        string GetLangName(string controlName, string msg)
        {
            // Takes the WordCode of the first mapping whose ControlName matches, or null if none
            // matches, and passes it to GetWordByCode with the default text.
            return Common.Veltevex.GetWordByCode(Common.Veltevex.listWordLangMapping.Where(w => w.ControlName == controlName).Select(s => s.WordCode).FirstOrDefault(), msg);
        }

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
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.ServerReport.BearerToken = null;
            this.reportViewer1.Size = new System.Drawing.Size(858, 558);
            this.reportViewer1.TabIndex = 0;
            // 
            // frm_Rpt_RdlcWorkOrderCostAnalysis
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(858, 558);
            this.Controls.Add(this.reportViewer1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_Rpt_RdlcWorkOrderCostAnalysis";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "工单用料统计";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frm_Rpt_RdlcWorkOrderCostAnalysis_Load);
            this.ResumeLayout(false);
        }
    }
}
