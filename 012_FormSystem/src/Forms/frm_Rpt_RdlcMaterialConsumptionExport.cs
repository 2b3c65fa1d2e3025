/*
 * Shows a material consumption report whose columns are built at runtime from the DataTable passed
 * in. On Load, ModifyRdlc reads the MaterialConsumption.rdlc template. For each DataTable column
 * it gives the column a fresh random name, and SetRdlcColumn clones the template's first field,
 * column, column member, header cell and data cell for that name and caption. ModifyRdlc then
 * writes the summed width into Textbox11, hides the template column and pins the header row.
 * GetRdlcStream turns the edited document into the stream the viewer loads. The caller's DataTable
 * keeps the new column names afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using FormSystem.Common;
using System.Xml.Serialization;

namespace FormSystem.Forms
{
    /// <summary>
    /// 原料耗用数据导出
    /// </summary>
    public partial class frm_Rpt_RdlcMaterialConsumptionExport : Form
    {
        /// <summary>
        /// 原料耗用数据导出
        /// </summary>
        public frm_Rpt_RdlcMaterialConsumptionExport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 原料耗用数据导出
        /// </summary>
        public frm_Rpt_RdlcMaterialConsumptionExport(DataTable pDtOrderCost)
        {
            InitializeComponent();
            // Load reads dtOrderCost.Columns, so it needs the table set by this constructor.
            dtOrderCost = pDtOrderCost;
        }

        private DataTable dtOrderCost;
        /// <summary>
        /// Every name GetColName has issued on this form instance, checked so no two columns share
        /// a name.
        /// </summary>
        private List<string> randNameLsit = new List<string>();
        /// <summary>
        /// One generator for all GetColName calls on this form instance, so names drawn within the
        /// same clock tick still differ.
        /// </summary>
        private readonly Random colNameRand = new Random();
        private void frm_Rpt_RdlcMaterialConsumptionExport_Load(object sender, EventArgs e)
        {
            this.Text = GetLangName("frm_Rpt_MaterialConsumption", "原料耗用查询");

            // Twelve-digit timestamp appended to the display name, which the viewer uses as the
            // default name of exported files.
            string vNow = DateTime.Now.ToString("yyMMddHHmmss");

            #region ReportViewer相关
            XmlDocument xmlDoc = ModifyRdlc(dtOrderCost);
            using (Stream ms = GetRdlcStream(xmlDoc))
            {
                this.reportViewer1.LocalReport.DisplayName = this.Text + vNow;
                // The definition comes from the edited in-memory document rather than ReportPath,
                // so the added columns exist when the report is processed.
                this.reportViewer1.LocalReport.LoadReportDefinition(ms);

                this.reportViewer1.LocalReport.DataSources.Clear();
                // The name must match the dataset name inside the .rdlc; the table now carries the
                // renamed columns that the cloned fields reference.
                this.reportViewer1.LocalReport.DataSources.Add(new ReportDataSource() { Name = "MaterialConsumptionE", Value = dtOrderCost });
                this.reportViewer1.Messages = new Common.ReportViewMessageClass();
                this.reportViewer1.SetDisplayMode(DisplayMode.Normal);
                this.reportViewer1.ZoomMode = ZoomMode.Percent;
                this.reportViewer1.ZoomPercent = 100;

                ReportParameter[] param = new ReportParameter[] {
                    new ReportParameter("PTitle", this.Text)
                };
                this.reportViewer1.LocalReport.SetParameters(param);
                this.reportViewer1.RefreshReport();
            }
            #endregion
        }
        #region 动态编辑RDLC文件
        private XmlDocument ModifyRdlc(DataTable dt)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load($@"{Veltevex.AssemblyDirectory}/Reports/MaterialConsumption.rdlc");

            foreach (DataColumn item in dt.Columns)
            {
                // Caption is read before the rename because a DataColumn with no caption set
                // reports its ColumnName as caption, which would afterwards be the random name.
                string vColCaption = item.Caption;
                // The caption only becomes header text, while the field name goes into the
                // expression =Fields!name.Value, so a four-letter lowercase name is used for it.
                item.ColumnName = GetColName(4);
                string vColName = item.ColumnName;

                SetRdlcColumn(xmlDoc, vColName, vColCaption);
            }

            //修改页面宽度 = 新增列宽度之和
            double vBodyW = 0;
            XmlNodeList xmlTotalWidth = xmlDoc.GetElementsByTagName("TablixColumns");
            // Sums every TablixColumn width after the first, so only added columns count and not
            // the template; widths must be numbers with a cm suffix, parsed with the invariant
            // culture. Example: three added columns cloned from a 2.5cm template give 7.5, written
            // as "7.5cm"; with no added columns the result is "0cm".
            for (int i = 0; i < xmlTotalWidth.Count; i++)
            {
                var item = xmlTotalWidth[i];
                for (int t = 1; t < item.ChildNodes.Count; t++)
                {
                    string vText = item.ChildNodes[t].InnerText;
                    if (!string.IsNullOrEmpty(vText))
                    {
                        vBodyW += Convert.ToDouble(vText.Replace("cm", ""), System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }
            foreach (XmlNode node in xmlDoc.GetElementsByTagName("Textbox"))
            {
                // Writes the sum into the sixth child node of the textbox named Textbox11; a
                // textbox with fewer children is left unchanged because the indexer returns null.
                if (node.Attributes["Name"].Value == "Textbox11")
                {
                    if (node.ChildNodes[5] != null)
                    {
                        node.ChildNodes[5].InnerText = vBodyW.ToString(System.Globalization.CultureInfo.InvariantCulture) + "cm";
                    }
                }
            }

            //隐藏模板列
            var tablixColumnHierarchy = xmlDoc.GetElementsByTagName("TablixColumnHierarchy").Item(0).FirstChild.FirstChild;
            // Runs after every SetRdlcColumn call, which clone the first column member; hiding it
            // earlier would copy the Hidden setting into each added column.
            XmlElement visibility = xmlDoc.CreateElement("Visibility", xmlDoc.DocumentElement.NamespaceURI);
            tablixColumnHierarchy.AppendChild(visibility);
            XmlElement hidden = xmlDoc.CreateElement("Hidden", xmlDoc.DocumentElement.NamespaceURI);
            tablixColumnHierarchy.FirstChild.AppendChild(hidden);
            tablixColumnHierarchy.FirstChild.FirstChild.InnerText = "true";

            //固定表头，并每页都打印
            XmlNodeList tablixRowHierarchy = xmlDoc.GetElementsByTagName("TablixRowHierarchy");
            // FixedData and RepeatOnNewPage, both true, go on the header row's member so it stays
            // in view while scrolling and is printed on each page.
            XmlElement fixedData = xmlDoc.CreateElement("FixedData", xmlDoc.DocumentElement.NamespaceURI);
            fixedData.InnerText = "true";
            tablixRowHierarchy.Item(0).FirstChild.FirstChild.AppendChild(fixedData);
            fixedData = xmlDoc.CreateElement("RepeatOnNewPage", xmlDoc.DocumentElement.NamespaceURI);
            fixedData.InnerText = "true";
            tablixRowHierarchy.Item(0).FirstChild.FirstChild.AppendChild(fixedData);

            return xmlDoc;
        }

        private void SetRdlcColumn(XmlDocument xmlDoc, string colName, string colTitle)
        {
            #region 表列Field

            XmlNodeList xmlFields = xmlDoc.GetElementsByTagName("Fields");
            // Each added piece is a deep copy of the first in its list, the template; copies are
            // appended at the end, so columns appear in DataTable order.
            XmlNode fields = xmlFields.Item(0).FirstChild.CloneNode(true);
            fields.Attributes["Name"].Value = colName;
            fields.FirstChild.InnerText = colName;
            xmlFields.Item(0).AppendChild(fields);

            #endregion

            #region 表列TablixColumn
            XmlNodeList tablixColumns = xmlDoc.GetElementsByTagName("TablixColumns");
            XmlNode tablixColumn = tablixColumns.Item(0).FirstChild.CloneNode(true);
            tablixColumns.Item(0).AppendChild(tablixColumn);
            #endregion

            #region 表列TablixColumnHierarchy
            XmlNodeList tablixColumnHierarchys = xmlDoc.GetElementsByTagName("TablixColumnHierarchy");
            XmlNode tablixColumnHierarchy = tablixColumnHierarchys.Item(0).FirstChild.FirstChild.CloneNode(true);
            tablixColumnHierarchys.Item(0).FirstChild.AppendChild(tablixColumnHierarchy);
            #endregion

            #region 表头
            XmlNodeList tablixRows = xmlDoc.GetElementsByTagName("TablixRows");
            // The first TablixRow holds the header cells and the second the data cells; a row's
            // ChildNodes[1] is its cell list, and each cell's first child holds the textbox.
            XmlNode headerNode = tablixRows.Item(0).FirstChild.ChildNodes[1]; //表头ReportItemstable
            XmlNode headerItemNode = headerNode.FirstChild.CloneNode(true);
            XmlNode headerTextNode = headerItemNode.FirstChild.ChildNodes[0];
            // The T suffix keeps the header textbox apart from the data textbox named colName, as
            // report item names must be unique within a report.
            headerTextNode.Attributes["Name"].Value = colName + "T";
            headerTextNode.ChildNodes
                .Cast<XmlNode>()
                .Where(item => item.Name == "Paragraphs")
                .FirstOrDefault()
                .FirstChild
                .FirstChild
                .FirstChild
                .FirstChild
                .InnerText = colTitle; //编辑表头显示
            headerTextNode.ChildNodes
                .Cast<XmlNode>()
                .Where(item => item.Name == "rd:DefaultName")
                .FirstOrDefault()
                .InnerText = headerTextNode.Attributes["Name"].Value;
            headerNode.AppendChild(headerItemNode);
            #endregion

            #region 表数据
            XmlNode dataNode = tablixRows.Item(0).ChildNodes[1].ChildNodes[1]; //数据ReportItemstable
            XmlNode dataItemNode = dataNode.FirstChild.CloneNode(true);
            XmlNode dataTextNode = dataItemNode.FirstChild.ChildNodes[0];
            dataTextNode.Attributes["Name"].Value = colName;
            // The data cell shows the renamed field, e.g. =Fields!abcd.Value.
            dataTextNode.ChildNodes
                .Cast<XmlNode>()
                .Where(item => item.Name == "Paragraphs")
                .FirstOrDefault()
                .FirstChild
                .FirstChild
                .FirstChild
                .FirstChild
                .InnerText = $"=Fields!{colName}.Value";
            dataTextNode.ChildNodes
                .Cast<XmlNode>()
                .Where(item => item.Name == "rd:DefaultName")
                .FirstOrDefault()
                .InnerText = dataTextNode.Attributes["Name"].Value;
            dataNode.AppendChild(dataItemNode);
            #endregion
        }

        private Stream GetRdlcStream(XmlDocument xmlDoc)
        {
            Stream ms = new MemoryStream();
            XmlSerializer mySerializer = new XmlSerializer(typeof(XmlDocument));
            mySerializer.Serialize(ms, xmlDoc);
            // Rewinds so LoadReportDefinition reads the serialized document from its start.
            ms.Position = 0;
            return ms;
        }
        #endregion

        private string GetColName(int codeCount)
        {
            string[] allChar = "a,b,c,d,e,f,g,h,i,j,k,l,m,n,o,p,q,r,s,t,u,v,w,x,y,z".Split(',');
            string RandomCode = "";
            int temp = -1;
            for (int i = 0; i < codeCount; i++)
            {
                // The inner loop redraws while the index equals the previous one, so no letter
                // appears twice in a row.
                int t = colNameRand.Next(allChar.Length - 1);

                while (temp == t)
                {
                    t = colNameRand.Next(allChar.Length - 1);
                }
                temp = t;
                RandomCode += allChar[t];
            }

            // A name already issued on this form is redrawn by recursion, so each column gets a
            // distinct name.
            if (randNameLsit.Where(w => w == RandomCode).Count() > 0)
            {
                RandomCode = GetColName(codeCount);
            }
            randNameLsit.Add(RandomCode);

            return RandomCode;
        }

        /// <summary>
        /// 获取语系文
        /// </summary>
        /// <param name="controlName">控件名称</param>
        /// <param name="msg">默认值</param>
        /// <returns></returns>
        private string GetLangName(string controlName, string msg)
        {
            // Takes the first word code mapped to controlName, or null when none is mapped, and
            // passes msg along as the default text.
            return Veltevex.GetWordByCode(
                Veltevex.listWordLangMapping
                .Where(w => w.ControlName == controlName)
                .Select(s => s.WordCode)
                .FirstOrDefault(), msg);
        }
    }
}
