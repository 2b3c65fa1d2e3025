/*
 * Loads the alarm groups from the word bank in SortID order. It replaces each group description
 * with the word Veltevex.GetWordByCode returns for the row's LanguageWordCode.
 */
using System.Data;
using System.Text;
using FormSystem.dbHelper;
using FormSystem.Model;
using FormSystem.Common;

namespace FormSystem.DAL
{
    //报警记录
    public class D_Rpt_ErrorLog
    {
        public DataTable GetAlarmGroup()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine("select WordCode AlarmGroup,WordName GroupDescription,LanguageWordCode from t_SYS_WordBank where WordGroup='AlarmGroup' order by SortID");

                DB db = new DB();
                DataTable dtCountryDictionary = db.ExecuteDataTable(sbSql.ToString());
                foreach (DataRow dr in dtCountryDictionary.Rows)
                {
                    // When no word is found for the code, the null result falls back to the stored
                    // WordName.
                    dr["GroupDescription"] = Veltevex.GetWordByCode(dr["LanguageWordCode"].ToString()) ?? dr["GroupDescription"];
                }
                return dtCountryDictionary;
            }
            catch
            {
                throw;
            }
        }
    }

}
