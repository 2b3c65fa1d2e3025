/*
 * Reads login data: the valid user row with its group numbers for one user name, and the list of
 * user names not mapped to the 'sa' group.
 */
using FormSystem.dbHelper;
using System;
using System.Data;
using System.Data.SqlClient;

namespace MenuAuthority.DAL
{
    public class D_Login:D_Common
    {
        DB db = new DB();

        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        public System.Data.Common.DbDataReader GetLoginInfo(string sUser)
        {
            // The left join gives one row per group mapping, or one row with a null UserGroupNo
            // for an unmapped user. The caller receives the reader and must close it.
            return db.ExecuteReader(string.Format(@"
 select UserNo,t1.UserName,Password,UserNickName,t2.UserGroupNo from t_SYS_User t1
 left join t_SYS_UserGroupMapping t2 
 on t1.UserName=t2.UserName
  where t1.UserName='{0}' and t1.IsValid=1",EscapeSql(sUser)));
            
        }

        public DataTable GetUser()
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Distinct lists each user once, so a user mapped to both 'sa' and another group
                // still appears through the other mapping.
                sb.AppendLine("\r\n    select distinct t1.UserName from t_sys_user t1\r\n    left join t_SYS_UserGroupMapping t2 \r\n    on t1.UserName=t2.UserName\r\n    where (t2.UserGroupNo is null or t2.UserGroupNo != 'sa')\r\n");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

    }
}
