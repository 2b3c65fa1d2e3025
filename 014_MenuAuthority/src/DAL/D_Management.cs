/*
 * Reads and edits user group authority rows with SQL text built by string formatting, with quotes
 * in each value doubled by `EscapeSql` before it is placed inside a quoted literal. A row with a
 * null `AuthNo` marks menu access for a group, and rows with an `AuthNo` record individual
 * authorities under that menu.
 */
using FormSystem.dbHelper;
using MenuAuthority.Model;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace MenuAuthority.DAL
{
    public class D_Management : D_Common
    {
        DB db = new DB();

        /// <summary>
        /// A null value stays null, and `AppendFormat` writes a null argument as an empty string,
        /// so the SQL gets `''`. For example, `O'Neil` becomes `O''Neil`.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 获取【默认用户组】加载默认权限信息
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable GetGroupAuthDefault()
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // The subquery uses `top(1)` without an order, so with several default groups any
                // one may be chosen; with none it yields NULL and the table comes back empty.
                sb.AppendLine(@"
	  select t2.[UserGroupNo]
          ,t2.[MenuNo]
          ,t2.[AuthNo]
          ,t2.[Notes]
          ,t2.[CreateTime]
	  from  [dbo].[t_SYS_UserGroupAuthority] t2
	  where t2.UserGroupNo=(
		select top(1) UserGroupNo
		from  [dbo].[t_SYS_UserGroup] t1 
		where t1.IsDefault=1 )
	  and t2.UserGroupNo is not null
	  and t2.UserGroupNo != ''
");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                // Rethrowing with a bare `throw` keeps the original stack trace for the caller.
                throw;
            }

        }


        /// <summary>
        /// `type` 1 grants menu access and 2 revokes it; any other value executes nothing.
        /// </summary>
        public void UpdateGroupMenu(string pGroupNo,string pMenuNo,int type)
        {
            try
            {
                System.Text.StringBuilder sb = new StringBuilder();
                if (type == 1)
                {
                    sb.AppendFormat(@"
 insert into t_SYS_UserGroupAuthority ([UserGroupNo]
        ,MenuNo
      ,[CreateTime]) values (
 '{0}','{1}' ,getdate() )
", EscapeSql(pGroupNo), EscapeSql(pMenuNo));
                    db.ExecuteNonQuery(sb.ToString());
                }
                else if (type == 2)
                {
                    // The `AuthNo is null` filter removes only the menu-level row, so authority
                    // rows under the same menu remain.
                    sb.AppendFormat(@"
 delete from t_SYS_UserGroupAuthority where [UserGroupNo]='{0}' and 
      [MenuNo]= '{1}' and AuthNo is null
", EscapeSql(pGroupNo), EscapeSql(pMenuNo));
                    db.ExecuteNonQuery(sb.ToString());
                }
            }
            catch
            {
                throw;
            }
        }
         
        /// <summary>
        /// 更新用户组权限信息
        /// </summary>
        /// <param name="type">添加：1 删除：2</param>
        public void UpdateGroupAuth(string pGroupNo, string pMenuNo, string pAuthNo, int type, string pParentAuthNo)
        {
            try
            {
                System.Text.StringBuilder sb = new StringBuilder();
                if (type == 1)
                {
                    sb.AppendFormat(@"
 insert into t_SYS_UserGroupAuthority (
  [UserGroupNo]
    ,MenuNo
      ,[AuthNo]
        ,ParentAuthNo
      ,[CreateTime]) values (
   '{0}','{1}','{2}','{3}',getdate()
  )
", EscapeSql(pGroupNo), EscapeSql(pMenuNo), EscapeSql(pAuthNo), EscapeSql(pParentAuthNo));
                    db.ExecuteNonQuery(sb.ToString());
                }
                else if (type == 2)
                {
                    // Removal needs all four columns to match, so one authority can be removed
                    // under one parent while it stays under another.
                    sb.AppendFormat(@"
 delete from t_SYS_UserGroupAuthority where
  [UserGroupNo]='{0}' and MenuNo='{1}' and [AuthNo]='{2}' and [ParentAuthNo]='{3}'
", EscapeSql(pGroupNo), EscapeSql(pMenuNo), EscapeSql(pAuthNo), EscapeSql(pParentAuthNo));
                    db.ExecuteNonQuery(sb.ToString());
                }
            }
            catch
            {
                throw;
            }
        }


    }
}
