/*
 * Reads word-bank dictionary entries, alarm log rows, user names and a form-to-control word
 * mapping, mostly by building SQL text and copying the result into new DataTables of plain string
 * columns. Word codes and alarm messages go through Veltevex.GetWordByCode on the way into those
 * tables. The alarm queries read a local table, or in integrated database mode
 * PMS.dbo.t_SYS_AlarmLog filtered by the current BU_Code and MachineID. The XML reader fills a
 * FormName, ControlName and WordCode table. GetMultiLanguageWords reads
 * Veltevex.dtMultiLanguageMapping before it filters Veltevex.listWordLangMapping.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using FormSystem.dbHelper;
using Veltevex = FormSystem.Common.Veltevex;
using System.Data;
using Newtonsoft.Json.Linq;
using FormSystem.Common;
using System.Xml.Serialization;
using System.IO;
using System.Linq;

namespace FormSystem.DAL
{
    public class D_WordBank
    {
        /// <summary>
        /// <para>根据字典类别获取字典信息</para>
        /// <para>@WordClassCode类别</para>
        /// </summary>
        /// <param name="WordClassCode"></param>
        /// <param name="TypeCode"></param>
        /// <returns></returns>
        public DataTable GetWordsXml(string WordClassCode, int TypeCode, string str)
        {
            try
            {
                var db = new DB();

                var sbSQL = new StringBuilder();

                // 操作表格代码添加展示
                if (TypeCode == 5)
                {
                    //获取指定表格下的数据,并根据SortID排序
                    sbSQL.AppendLine($"select[WordCode],[SortID], LanguageWordCode from[t_SYS_WordBank]where[WordGroup] = '{WordClassCode?.Replace("'", "''")}' and  SortID in (");
                    // The comma list is split by turning it into XML: for "1,3" the column becomes
                    // <root><v>1</v><v>3</v></root>, and the OUTER APPLY over /root/v yields the
                    // rows 1 and 3 for the IN list.
                    sbSQL.AppendLine("SELECT  B.Strs FROM(SELECT  Strs = CONVERT(xml, '<root><v>' + REPLACE([zh-CN], ',', '</v><v>') + '</v></root>')");
                    sbSQL.AppendLine($" FROM  t_SYS_WordBank  where WordGroup = 'OperatingForm' and WordCode ='{str?.Replace("'", "''")}')A");
                    sbSQL.AppendLine("OUTER APPLY( SELECT Strs = N.v.value('.', 'varchar(100)') FROM A.Strs.nodes('/root/v') N(v))B) order by SortID");
                }
                else
                {
                    sbSQL.AppendFormat(@"select [WordCode] ,[SortID],LanguageWordCode from [t_SYS_WordBank] 
                                    where [WordGroup] = '{0}'order by SortID", WordClassCode?.Replace("'", "''"));
                }
               
              
                var dtRetval = db.ExecuteDataTable(sbSQL.ToString());

                // The result keeps only WordCode and a translated WordName. SortID is dropped, but
                // rows are added in the query's SortID order, so that order survives.
                var dtRetval2 = new DataTable();

                dtRetval2.Columns.Add("WordCode");

                dtRetval2.Columns.Add("WordName");

                // WordName is GetWordByCode called with the LanguageWordCode column first and the
                // row's WordCode second.
                dtRetval.AsEnumerable().Select(d => new { WordCode = d.Field<string>("WordCode"), WordName = d.Field<string>("LanguageWordCode") }).ToList()
                     .ForEach(q => {
                         dtRetval2.Rows.Add(q.WordCode, 
                             Veltevex.GetWordByCode(q.WordName,q.WordCode));
                     });

                return dtRetval2;

            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 获得报警日志
        /// </summary>
        /// <param name="From"></param>
        /// <param name="To"></param>
        /// <returns></returns>

        public DataTable GetAlarmLog(DateTime From, DateTime To,string AlarmGroup)
        {
            try
            {
                var db = new DB();
                var sbSQL = new StringBuilder();
                // Both bounds use the same database format, and both comparisons are inclusive, so
                // an alarm stamped exactly at From or To is returned.
                string fromTime = From.ToString(DateFormatConst.DBDateTimeFormat);
                string toTime = To.ToString(DateFormatConst.DBDateTimeFormat);

                if (!Veltevex.IntegratedDbMode)
                {
                    sbSQL.AppendFormat(@"
    select AlarmGroup,AlarmCode,Notes,AlarmMsg,CONVERT(varchar(19),AlarmTime,120) AlarmTime from t_SYS_AlarmLog
    where AlarmTime >= '{0}' and AlarmTime <= '{1}'
", fromTime, toTime);
                }
                else
                {
                    // Style 120 into varchar(19) gives the canonical date-time text without
                    // fractional seconds; the result tables keep AlarmTime as that string.
                    sbSQL.AppendLine(" select AlarmGroup,AlarmCode,Notes,AlarmMsg,CONVERT(varchar(19),AlarmTime,120) AlarmTime");
                    sbSQL.AppendLine(" from PMS.dbo.t_SYS_AlarmLog");
                    sbSQL.AppendLine($" where AlarmTime >= '{fromTime}' and AlarmTime <= '{toTime}' ");
                    sbSQL.AppendLine($" and Corp='{Veltevex.BU_Code}' and MachineID={Veltevex.MachineID}");
                }

                // Appended after either branch's where clause, so a blank or null AlarmGroup
                // returns every group and a given one narrows the result to that group.
                if (!string.IsNullOrWhiteSpace(AlarmGroup))
                {
                    sbSQL.AppendFormat(" and AlarmGroup='{0}'", AlarmGroup.Replace("'", "''"));
                }
                var dtRetval = db.ExecuteDataTable(sbSQL.ToString())
                    .AsEnumerable()
                    .Select(a => new
                    {
                        AlarmGroup = a.Field<string>("AlarmGroup"),
                        AlarmTime = a.Field<string>("AlarmTime"),
                        AlarmCode = a.Field<string>("AlarmCode"),
                        AlarmMsg = Veltevex.GetWordByCode(a.Field<string>("AlarmMsg"), a.Field<string>("AlarmMsg")),
                        Notes = a.Field<string>("Notes")
                    });
                DataTable dt = new DataTable();

                dt.Columns.Add("AlarmGroup");
                dt.Columns.Add("AlarmTime");
                dt.Columns.Add("AlarmCode");
                dt.Columns.Add("AlarmMsg");
                dt.Columns.Add("Notes");

         
                // Neither branch has an order by, so rows keep whatever order the query returns.
                dtRetval.ToList().ForEach(q => {
                     dt.Rows.Add(q.AlarmGroup,
                         q.AlarmTime,
                         q.AlarmCode,
                         q.AlarmMsg,
                         q.Notes);
                });

                return dt;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 导出工单报警目录
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <returns></returns>
        public DataTable GetWorkOrderForExport_Alarm(string WorkOrderNo)
        {
            try
            {
                var db = new DB();
                var sbSQL = new StringBuilder();

                if (!Veltevex.IntegratedDbMode)
                {
                    // Notes are matched as a substring, so WO1 also matches notes that mention
                    // WO10. A null work order number gives like '%%', which matches every row with
                    // non-null Notes.
                    sbSQL.AppendFormat(@"select AlarmGroup,AlarmCode,Notes,AlarmMsg,CONVERT(varchar(19),AlarmTime,120) AlarmTime 
                                      from t_SYS_AlarmLog where Notes like '%{0}%'", WorkOrderNo?.Replace("'", "''"));
                }
                else
                {
                    sbSQL.AppendLine(" select AlarmGroup,AlarmCode,Notes,AlarmMsg,CONVERT(varchar(19),AlarmTime,120) AlarmTime ");
                    sbSQL.AppendLine(" from PMS.dbo.t_SYS_AlarmLog");
                    sbSQL.AppendLine($" where Notes like '%{WorkOrderNo?.Replace("'", "''")}%'");
                    sbSQL.AppendLine($" and [Corp]='{Veltevex.BU_Code}' and [MachineID]={Veltevex.MachineID}");
                    // Only the integrated branch sorts by time; the local branch has no order by.
                    sbSQL.AppendLine($" order by AlarmTime");
                }

                var dtRetval = db.ExecuteDataTable(sbSQL.ToString())
                    .AsEnumerable()
                    .Select(a => new
                    {
                        AlarmGroup = a.Field<string>("AlarmGroup"),
                        AlarmTime = a.Field<string>("AlarmTime"),
                        AlarmCode = a.Field<string>("AlarmCode"),
                        AlarmMsg = Veltevex.GetWordByCode(a.Field<string>("AlarmMsg"), a.Field<string>("AlarmMsg")),
                        Notes = a.Field<string>("Notes")
                    });

                // The export table has just two columns, and AlarmMsg is stored under the name
                // AlarmMessage.
                DataTable dt = new DataTable();

                dt.Columns.Add("AlarmTime");
                dt.Columns.Add("AlarmMessage");

                dtRetval.ToList().ForEach(q => {
                    dt.Rows.Add(
                        q.AlarmTime,
                        q.AlarmMsg);
                });

               
                return dt;
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetMultiLanguageWords(string FormName)
        {
            try
            {
                // Returns null rather than an empty table when either the language or the form
                // name is blank.
                if (string.IsNullOrWhiteSpace(Veltevex.Language) ||
                    string.IsNullOrWhiteSpace(FormName) 
                    ) return null;

                // Reads the property and discards the value, so whatever its getter does runs
                // before listWordLangMapping is used.
                _ = Veltevex.dtMultiLanguageMapping;

                // Form names are compared after ToLower on both sides, so MainForm matches
                // mainform. ControlText is GetWordByCode with an empty second argument.
                var dtR = from m in Veltevex.listWordLangMapping.Where(m => m.FormName.ToLower().Equals(FormName.ToLower()))
                          select new
                          {
                              ControlName = m.ControlName,
                              ControlText = Veltevex.GetWordByCode(m.WordCode,""),
                              WordCode = m.WordCode
                          };
                
                DataTable dt = new DataTable();
                dt.Columns.Add("ControlName");
                dt.Columns.Add("ControlText");
                dt.Columns.Add("WordCode");
                       dtR .ToList().ForEach(q => {
                         dt.Rows.Add(q.ControlName,
                           q.ControlText,
                           q.WordCode);
                     });

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void _ReadXmlToDtMultiMapping(string pFilePath, ref System.Data.DataTable pDt)
        {
            try
            {
                // The caller's table is always replaced by a new one with three columns. A missing
                // file leaves it empty instead of raising an error.
                pDt = new System.Data.DataTable();
                pDt.Columns.Add("FormName");
                pDt.Columns.Add("ControlName");
                pDt.Columns.Add("WordCode");

                if (System.IO.File.Exists(pFilePath))
                {
                    System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                    // With no resolver, external DTDs and entities named in the file are not
                    // fetched.
                    xmldoc.XmlResolver = null;
                    xmldoc.Load(pFilePath);
                    if (xmldoc != null)
                    {
                        // GetElementsByTagName finds Form elements at any depth under the root.
                        // Each element child gives one row, so <Form Name="Main"><Item
                        // ControlName="btnOk" WordCode="W1"/></Form> adds the row Main, btnOk, W1.
                        foreach (XmlNode formNode in xmldoc.DocumentElement.GetElementsByTagName("Form"))
                        {
                            XmlElement xmlElementOne = formNode as XmlElement;
                            if (xmlElementOne != null)
                            {
                                string pCode = xmlElementOne.GetAttribute("Name");
                                foreach (XmlNode i in xmlElementOne.ChildNodes)
                                {
                                    // Text and comment children are skipped. A missing attribute
                                    // comes back from GetAttribute as an empty string and is
                                    // stored as such.
                                    XmlElement element = i as XmlElement;
                                    if (element != null)
                                    {
                                        pDt.Rows.Add(pCode, element.GetAttribute("ControlName"),element.GetAttribute("WordCode"));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

        }


        public DataTable GetUser()
        {
            try
            {
                var db = new DB();

                var sbSQL = new StringBuilder();
                // Users with no group mapping are kept, with a null UserGroupNo; distinct removes
                // users listed in several groups.
                sbSQL.AppendLine(@"
    select distinct t1.UserName from t_sys_user t1
    left join t_SYS_UserGroupMapping t2 
    on t1.UserName=t2.UserName
    where (t2.UserGroupNo is null or t2.UserGroupNo != 'sa')
");

                // Returns one UserName column. A user mapped to both 'sa' and another group still
                // appears through the other mapping row.
                return db.ExecuteDataTable(sbSQL.ToString());
            }
            catch 
            {
                throw;
            }
        }
    }
}
