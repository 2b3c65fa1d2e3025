/*
 * Shows weighing records in a local RDLC report whose material columns are added to the template
 * at run time. On load, the form rewrites each row's EPN value into a list of column captions and
 * records every column's caption. It renames each column from the sixth on, except Total, to a
 * unique random letter code, and formats WeighTime. ModifyRdlc then loads WeighingRecord.rdlc and,
 * through SetRdlcColumn, adds a field, a column, a header cell and a data cell for each material.
 * It reads the maps filled on load, so those maps must be complete before it runs. The edited XML
 * is serialized to a stream and handed to the viewer together with localized title and label
 * parameters.
 */
#region using

using FormSystem.BLL;
using FormSystem.Common;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

#endregion using

namespace FormSystem.Forms
{
    /// <summary>
    /// 称量记录展示
    /// </summary>
    public partial class frm_Rpt_RdlcWeighingRecordExport : Form
    {
        /// <summary>
        /// 称量记录数据
        /// </summary>
        DataTable dtWeighing;
        /// <summary>
        /// 机理数据
        /// </summary>
        DataTable dtColumn;
        /// <summary>
        /// 展示列
        /// </summary>
        Dictionary<string, string> colNames = new Dictionary<string, string>();
        /// <summary>
        /// Maps every original column name to its caption. It is filled in Load before any column
        /// is renamed, and ModifyRdlc reads it to give each added report column its header text.
        /// </summary>
        Dictionary<string, string> colTitle = new Dictionary<string, string>();
        /// <summary>
        /// 生成的随机数
        /// </summary>
        List<String> randNameLsit = new List<string>();
        /// <summary>
        /// One generator for all GetColName calls on this form instance, so names drawn within the
        /// same clock tick still differ.
        /// </summary>
        readonly Random colNameRand = new Random();
        /// <summary>
        /// 称量记录
        /// </summary>
        public frm_Rpt_RdlcWeighingRecordExport()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 称量记录
        /// </summary>
        /// <param name="pDtWeighing">称量记录数据</param>
        /// <param name="pDtColumn">机理数据</param>
        public frm_Rpt_RdlcWeighingRecordExport(DataTable pDtWeighing, DataTable pDtColumn)
        {
            InitializeComponent();
            // Both tables are kept as given; dtWeighing's EPN values and column names are changed
            // in place when the form loads.
            dtWeighing = pDtWeighing;
            dtColumn = pDtColumn;
        }

        private void frm_Rpt_RdlcWeighingRecordExport_Load(object sender, EventArgs e)
        {
            this.Text = GetLangName("frm_Rpt_WeighingRecord", "称量记录查询");
            // Twelve-digit timestamp that is appended to the report's display name below.
            var version = DateTime.Now.ToString("yyMMddHHmmss");

            // Turns EPN from a column name into the captions of that column and of every column
            // after it. Example: with captions ..., B, C, D and EPN naming B's column, EPN becomes
            // " B,C,D,". If no column name matches, index stays 0 and every caption is listed. The
            // leading space keeps any real caption match at position 1 or later, which the colour
            // expression built in SetRdlcColumn relies on because it tests IndexOf > 0.
            for (int i = 0; i < dtWeighing.Rows.Count; i++)
            {
                if (dtWeighing.Rows[i]["EPN"] != null && !string.IsNullOrWhiteSpace(dtWeighing.Rows[i]["EPN"].ToString()))
                {
                    int index = 0;
                    for (int j = 0; j < dtWeighing.Columns.Count; j++)
                    {
                        if (dtWeighing.Columns[j].ColumnName == dtWeighing.Rows[i]["EPN"].ToString())
                        {
                            index = j;
                            break;
                        }
                    }
                    string name = " ";
                    for (int j = index; j < dtWeighing.Columns.Count; j++)
                    {
                        name = name + dtWeighing.Columns[j].Caption + ",";
                    }
                    dtWeighing.Rows[i]["EPN"] = name;
                }
            }


            // Captions are recorded for every column, but only columns from index 5 on, other than
            // Total, get a random four-letter name. Total keeps its name because ModifyRdlc adds
            // its report column under the literal name Total. colNames keeps the original-to-new
            // name pairs for ModifyRdlc.
            for (int i = 0; i < dtWeighing.Columns.Count; i++)
            {
                colTitle.Add(dtWeighing.Columns[i].ColumnName, dtWeighing.Columns[i].Caption);
                if (i >= 5 && dtWeighing.Columns[i].ColumnName != "Total")
                {
                    string colName = GetColName(4);
                    colNames.Add(dtWeighing.Columns[i].ColumnName, colName);
                    dtWeighing.Columns[i].ColumnName = colName;
                }
            }
            // WeighTime becomes text cut to minutes in yyyy-MM-dd HH:mm form. Null or empty cells
            // are left as they are.
            if (dtWeighing.Columns.Contains("WeighTime"))
            {
                for (int i = 0; i < dtWeighing.Rows.Count; i++)
                {
                    DataRow dr = dtWeighing.Rows[i];
                    if (!dr.IsNull("WeighTime") & !string.IsNullOrEmpty(dr["WeighTime"].ToString()))
                    {
                        dr["WeighTime"] = Convert.ToDateTime(dr["WeighTime"]).ToString("yyyy-MM-dd HH:mm");
                    }
                }
            }
            // Must run after the renaming above, since it reads colTitle and colNames.
            XmlDocument xmlDoc = ModifyRdlc(dtColumn);
            // The stream is disposed once the definition has been loaded. The data source name
            // WeighingRecord has to match the dataset name in the template.
            using (Stream stream = GetRdlcStream(xmlDoc))
            {
                this.reportViewer1.LocalReport.DisplayName = this.Text + version;
                this.reportViewer1.LocalReport.LoadReportDefinition(stream);
                this.reportViewer1.LocalReport.DataSources.Clear();
                this.reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("WeighingRecord", dtWeighing));
                this.reportViewer1.Messages = new ReportViewMessageClass();
                this.reportViewer1.SetDisplayMode(DisplayMode.Normal);
                this.reportViewer1.ZoomMode = ZoomMode.Percent;
                this.reportViewer1.ZoomPercent = 100;

                ReportParameter[] parameters = new ReportParameter[5] {
                   new ReportParameter("PTitle", this.Text),
                  new ReportParameter("WorkOrderNo", GetLangName("WorkOrderNo", "工单编号")),
                 new ReportParameter("FormulaCode", GetLangName("FormulaCode", "配方编号")),
                new ReportParameter("Batch", GetLangName("Batch", "批次")),
               new ReportParameter("WeighTime", GetLangName("WeighTime", "称量时间"))
            };
                this.reportViewer1.LocalReport.SetParameters(parameters);
                this.reportViewer1.RefreshReport();
            }
        }

        /// <summary>
        /// 获取语言对应的名称
        /// </summary>
        /// <param name="controlName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        string GetLangName(string controlName, string msg)
        {
            // Takes the word code of the first mapping whose ControlName matches and passes it,
            // together with msg, to Veltevex.GetWordByCode. When no mapping matches, the code
            // passed is null.
            return Veltevex.GetWordByCode(Veltevex.listWordLangMapping.Where(w => w.ControlName == controlName).Select(s => s.WordCode).FirstOrDefault(), msg);
        }
        /// <summary>
        /// 修改模板
        /// </summary>
        /// <param name="dt">使用数据</param>
        /// <returns>返回模板XML</returns>
        XmlDocument ModifyRdlc(DataTable dt)
        {
            // The template is read from disk on each call. Each dtColumn row with a MaterialNo
            // adds one column. MaterialNo must equal an original dtWeighing column name so that
            // both maps return that column's caption and generated name.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(Veltevex.AssemblyDirectory + "/Reports/WeighingRecord.rdlc");

            foreach (DataRow dr in dt.Rows)
            {
                if (!dr.IsNull("MaterialNo"))
                {
                    var va = colTitle.Where(w => w.Key == dr["MaterialNo"].ToString()).FirstOrDefault();
                    string tTitle = va.Value;
                    va = colNames.Where(w => w.Key == dr["MaterialNo"].ToString()).FirstOrDefault();
                    string colName = va.Value;
                    SetRdlcColumn(xmlDoc, colName, tTitle);
                }
            }
            // Total is appended last, so it sits after every material column.
            SetRdlcColumn(xmlDoc, "Total", GetLangName("Total", "合计"));

            // Sums every column width in the document, now including the clones; e.g. 2.5cm + 3cm
            // + 3cm gives 8.5. Widths must be in cm and are parsed with the invariant culture, so
            // a decimal point reads the same under any system locale.
            double width = 0;

            XmlNodeList columnNodlist = xmlDoc.GetElementsByTagName("TablixColumns");
            for (int i = 0; i < columnNodlist.Count; i++)
            {
                XmlNode TablixNode = columnNodlist[i];
                for (int j = 0; j < TablixNode.ChildNodes.Count; j++)
                {
                    var widthStr = TablixNode.ChildNodes[j].InnerText;
                    if (!string.IsNullOrEmpty(widthStr))
                    {
                        width += Convert.ToDouble(widthStr.Replace("cm", ""), CultureInfo.InvariantCulture);
                    }
                }
            }

            // The total is written into the sixth child node of the textbox named Textbox7, e.g.
            // "8.5cm". This depends on that child's position in the template.
            foreach (XmlNode textNode in xmlDoc.GetElementsByTagName("Textbox"))
            {
                if (textNode.Attributes["Name"].Value == "Textbox7")
                {
                    if (textNode.ChildNodes[5] != null)
                    {
                        textNode.ChildNodes[5].InnerText = width.ToString(CultureInfo.InvariantCulture) + "cm";
                    }
                }
            }

            // Appends FixedData and RepeatOnNewPage to the first member of the row hierarchy. In
            // RDL these keep the first row visible while scrolling and repeat it on every page.
            XmlNodeList nodlist = xmlDoc.GetElementsByTagName("TablixRowHierarchy");
            XmlElement FixedData = xmlDoc.CreateElement("FixedData", xmlDoc.DocumentElement.NamespaceURI);
            FixedData.InnerText = "true";
            nodlist.Item(0).FirstChild.FirstChild.AppendChild(FixedData);

            XmlElement RepeatOnNewPage = xmlDoc.CreateElement("RepeatOnNewPage", xmlDoc.DocumentElement.NamespaceURI);
            RepeatOnNewPage.InnerText = "true";
            nodlist.Item(0).FirstChild.FirstChild.AppendChild(RepeatOnNewPage);

            return xmlDoc;
        }

        /// <summary>
        /// 修改模板列头列数
        /// </summary>
        /// <param name="xmlDoc">模板</param>
        /// <param name="colName">列前端代号</param>
        /// <param name="colTitle">列标题</param>
        void SetRdlcColumn(XmlDocument xmlDoc, string colName, string colTitle)
        {
            // Every new node is a deep clone of the first existing one, so added columns copy its
            // width and styling. The method depends on fixed child positions in the template and
            // needs at least one column and two rows. The cloned field gets colName as its Name
            // and as its first child's text, which binds it to the renamed DataTable column.
            XmlNodeList nodlist = xmlDoc.GetElementsByTagName("Fields");
            XmlNode filedsNode = nodlist.Item(0).FirstChild.CloneNode(true);
            filedsNode.Attributes["Name"].Value = colName;
            filedsNode.FirstChild.InnerText = colName;
            nodlist.Item(0).AppendChild(filedsNode);

            // The cloned column keeps the first column's width; no width is set per material.
            XmlNodeList nodlist1 = xmlDoc.GetElementsByTagName("TablixColumns");
            XmlNode columnsNode = nodlist1.Item(0).FirstChild.CloneNode(true);
            nodlist1.Item(0).AppendChild(columnsNode);

            // Adds one more column-hierarchy member, so members and columns stay equal in number.
            XmlNodeList nodlist2 = xmlDoc.GetElementsByTagName("TablixColumnHierarchy");
            XmlNode columnHierarchyNode = nodlist2.Item(0).FirstChild.FirstChild.CloneNode(true);
            nodlist2.Item(0).FirstChild.AppendChild(columnHierarchyNode);

            // First row, the header. Its cells sit in the row's second child, and each cell's
            // first child holds the textbox. The cloned textbox is named colName + "T" and shows
            // colTitle, which lets the data cell below refer to it through ReportItems.
            XmlNodeList nodlist3 = xmlDoc.GetElementsByTagName("TablixRows");
            XmlNode tablixRowsNode = nodlist3.Item(0).FirstChild.ChildNodes[1];
            XmlNode newElem = tablixRowsNode.FirstChild.CloneNode(true);
            XmlNode tablixCellNew = newElem.FirstChild.ChildNodes[0];


            tablixCellNew.Attributes["Name"].Value = colName + "T";


            XmlNode paraDocNameNew = tablixCellNew.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "Paragraphs").FirstOrDefault();
            paraDocNameNew.FirstChild.FirstChild.FirstChild.FirstChild.InnerText = colTitle;

            string DefaultName = tablixCellNew.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "rd:DefaultName").FirstOrDefault().InnerText = colName + "T";
            tablixRowsNode.AppendChild(newElem);

            // Second row, the data row. Its textbox is named colName and shows e.g.
            // =Fields!abcd.Value for a generated name abcd.
            XmlNode tablixRow = nodlist3.Item(0).ChildNodes[1].ChildNodes[1];
            XmlNode tablixRowNew = tablixRow.FirstChild.CloneNode(true);
            XmlNode tablixCellNew1 = tablixRowNew.FirstChild.ChildNodes[0];
            tablixCellNew1.Attributes["Name"].Value = colName;

            XmlNode paraDocNameNew1 = tablixCellNew1.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "Paragraphs").FirstOrDefault();
            paraDocNameNew1.FirstChild.FirstChild.FirstChild.FirstChild.InnerText = string.Format("=Fields!{0}.Value", colName);

            // Text turns red when this column's header caption appears in the row's EPN list at
            // position 1 or later, which marks the EPN column and the columns to its right. The
            // Color element goes into the second child of the text run, its Style.
            XmlElement styleElementColor = xmlDoc.CreateElement("Color", xmlDoc.DocumentElement.NamespaceURI);
            styleElementColor.InnerText = string.Format("=IIf(Fields!EPN.Value.IndexOf(ReportItems!{0}.Value) > 0, \"Red\", \"Black\")", (colName + "T"));
            paraDocNameNew1.FirstChild.FirstChild.FirstChild.ChildNodes[1].AppendChild(styleElementColor);

            DefaultName = tablixCellNew1.ChildNodes.Cast<XmlNode>().Where(item => item.Name == "rd:DefaultName").FirstOrDefault().InnerText = colName;

            tablixRow.AppendChild(tablixRowNew);
        }

        /// <summary>
        /// 获取流数据
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        Stream GetRdlcStream(XmlDocument xmlDoc)
        {
            // XmlSerializer writes the whole XmlDocument into memory. The position is rewound to 0
            // so that the viewer reads from the start. The caller owns the stream and disposes it.
            Stream stream = new MemoryStream();
            XmlSerializer ser = new XmlSerializer(typeof(XmlDocument));
            ser.Serialize(stream, xmlDoc);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// 生成随机列名
        /// </summary>
        /// <param name="codeCount"></param>
        /// <returns></returns>
        string GetColName(int codeCount)
        {
            // Builds codeCount letters and redraws whenever a letter equals the one just drawn, so
            // neighbouring letters never repeat: "abba" cannot occur, but "abab" can. A name
            // already in randNameLsit triggers a fresh recursive draw. Every name returned by one
            // form instance is therefore distinct, which matters because each name becomes both a
            // DataTable column name and an RDL field name.
            string[] allCharArray = "a,b,c,d,e,f,g,h,i,j,k,l,m,n,o,p,q,r,s,t,u,v,w,x,y,z".Split(',');
            string RandomCode = "";
            int temp = -1;
            for (int i = 0; i < codeCount; i++)
            {
                int t = colNameRand.Next(allCharArray.Length - 1);
                while (temp == t)
                {
                    t = colNameRand.Next(allCharArray.Length - 1);
                }
                temp = t;
                RandomCode += allCharArray[t];
            }
            if (randNameLsit.Where(w => w == RandomCode).Count() > 0)
            {
                RandomCode = GetColName(codeCount);
            }
            randNameLsit.Add(RandomCode);
            return RandomCode;
        }
    }
}
