/*
 * Data access for user groups, users, user-group mappings and fingerprint templates. Each method
 * builds a SQL string, quotes its values through EscapeSql and runs it through the DB helper held
 * in db. Several queries are limited to the groups of the signed-in user, whose name and group
 * come from Veltevex. Creating or deleting a group also edits the shared Veltevex.dtAuthority and
 * dtMenuAuth tables, writes each back to its XML file with SaveDtToXml, and passes its database
 * batches to ExecuteSqlTran_1. Every catch rethrows, so database errors reach the caller
 * unchanged.
 */
using System;

using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using FormSystem.dbHelper;
using MenuAuthority.Model;
using MenuAuthority.Common;

namespace MenuAuthority.DAL
{
    public class D_User:D_Common
    {
        DB db = new DB();

        /// <summary>
        /// Doubles each single quote, so O'Brien becomes O''Brien inside the '...' literals below.
        /// Null stays null, and string.Format renders null as an empty string, so a null field ends
        /// up as ''.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        #region UserGroup 用户组

        /// <summary>
        /// Returns every group, default and 'sa' rows included, ordered by group number.
        /// </summary>
        public DataTable GetUserGroup()
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine("select * from [t_SYS_UserGroup] order by [UserGroupNo]");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Lists only the groups a user can be given: the 'sa' group and any group flagged
        /// IsDefault are left out.
        /// </summary>
        public DataTable GetUserGroupNotSa()
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine("select * from [t_SYS_UserGroup]  where UserGroupNo != 'sa' and IsDefault = 0 order by [UserGroupNo]");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }


        public DataTable GetUserGroupByAuth(string pMenuNo)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Returns the groups the signed-in user may grant on menu pMenuNo. These are type
                // 2 authority rows owned by any valid group the user is mapped to, with AuthNo
                // naming the granted group. The granted group's own IsValid is not tested, and the
                // t2 filters drop rows whose AuthNo matches no group.
                sb.AppendFormat(@"
 select t2.UserGroupNo,t2.UserGroupName,t2.UserGroupNameText,t2.Notes,t2.CreateTime,t2.UpdateTime,t2.IsValid,t2.IsDefault from t_SYS_UserGroupAuthority t1
 left join t_SYS_UserGroup t2 on t1.AuthNo=t2.UserGroupNo
 where t1.UserGroupNo in (
    select A.UserGroupNo from t_SYS_UserGroupMapping A
      left join t_SYS_UserGroup B
      on A.UserGroupNo = B.UserGroupNo
      where A.UserName='{0}' and B.IsValid=1
)
and t1.MenuNo='{1}'
 -- and t2.IsValid=1 
 and t1.AuthType=2 and t2.IsDefault=0 and t2.UserGroupNo != 'sa'
",EscapeSql(Veltevex.UserName),EscapeSql(pMenuNo));
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 通过用户获取所属 用户组信息
        /// </summary>
        public DataTable GetUserGroupByUserName(string pUserName)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Because of the left join, a mapping whose group row is missing still yields a
                // row, with null group columns.
                sb.AppendFormat(@"
 select t2.UserGroupNo,t2.UserGroupName,t2.UserGroupNameText,t2.Notes,t2.CreateTime,t2.UpdateTime,t2.IsValid,t2.IsDefault
 from [t_SYS_UserGroupMapping] t1 
 left join t_SYS_UserGroup t2 on t1.[UserGroupNo] = t2.[UserGroupNo]
 where t1.[UserName] = '{0}'", EscapeSql(pUserName));
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }


        public bool CheckGroupNoIfExists(string pGroupNo)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendFormat("select id from [t_SYS_UserGroup] where [UserGroupNo]='{0}' ", EscapeSql(pGroupNo));
                System.Data.DataTable dt = db.ExecuteDataTable(sb.ToString());
                // A null DataTable or one with no rows counts as no such group.
                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a group in three batches handed together to ExecuteSqlTran_1. The first inserts
        /// the group row, the second copies the default group's authority rows, and the third
        /// grants the creator's group rights over the new group.
        /// </summary>
        public bool AddGroup(UserGroupModel pUgm)
        {
            try
            {
                System.Collections.ArrayList storedProledures = new System.Collections.ArrayList();
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // IsValid goes into the SQL unquoted, as its formatted value. CreateTime and
                // UpdateTime both take the server time.
                sb.AppendFormat(@"
 insert into [t_SYS_UserGroup] (
    [UserGroupNo]
      ,[UserGroupName]
      ,[UserGroupNameText]
      ,[Notes]
      ,[CreateTime]
      ,[UpdateTime]
      ,[IsValid]
  ) values ( 
  '{0}','{1}','{2}','{3}',getdate(),getdate(),{4}
  )
", EscapeSql(pUgm.GroupNo), EscapeSql(pUgm.GroupName), EscapeSql(pUgm.GroupNameText), EscapeSql(pUgm.Notes), pUgm.IsValid);
                storedProledures.Add(sb.ToString());
                sb.Clear();
                // Copies every authority row of the first IsDefault group under the new group
                // number. When no group is flagged default, nothing is copied.
                sb.AppendFormat(@"
    insert into [t_SYS_UserGroupAuthority] (
    [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[ParentAuthNo]
      ,[Notes]
      ,[CreateTime]
      ,[AuthType] ) select 
    '{0}'
      ,[MenuNo]
      ,[AuthNo]
      ,[ParentAuthNo]
      ,[Notes]
      ,getdate()
      ,[AuthType]
 from t_SYS_UserGroupAuthority where UserGroupNo = (
    select top(1) UserGroupNo from t_SYS_UserGroup where IsDefault=1
)
", EscapeSql(pUgm.GroupNo));
                storedProledures.Add(sb.ToString());


                // Mirrors the new group into the in-memory tables and their XML files: two
                // dtAuthority rows (types 2 and 0) and three dtMenuAuth rows matching the inserts
                // below. These are added and saved before the batch runs, whatever its result.
                Veltevex.dtAuthority.Rows.Add(pUgm.GroupNo, pUgm.GroupNameText, 2);
                Veltevex.dtAuthority.Rows.Add(pUgm.GroupNo, pUgm.GroupNameText, 0);
                SaveDtToXml(Veltevex.xmlFilePathAuthority, Veltevex.dtAuthority);
                Veltevex.dtMenuAuth.Rows.Add("M034", pUgm.GroupNo, 2);
                Veltevex.dtMenuAuth.Rows.Add("M035", pUgm.GroupNo, 2);
                Veltevex.dtMenuAuth.Rows.Add("M034", pUgm.GroupNo, 0);
                SaveDtToXml(Veltevex.xmlFilePathMenuAuth, Veltevex.dtMenuAuth);
                sb.Clear();
                // Gives the current user's group (Veltevex.UserGroupNo) authority over the new
                // group: type 2 on M034 and M035, and type 0 on M034.
                sb.AppendFormat(@"
insert into t_SYS_UserGroupAuthority (
	  UserGroupNo,MenuNo,AuthNo,CreateTime,AuthType
	  ) values (
	  '{0}','M034','{1}',GETDATE(),2
	  )
	  insert into t_SYS_UserGroupAuthority (
	  UserGroupNo,MenuNo,AuthNo,CreateTime,AuthType
	  ) values (
	  '{0}','M035','{1}',GETDATE(),2
	  )
	  insert into t_SYS_UserGroupAuthority (
	  UserGroupNo,MenuNo,AuthNo,CreateTime,AuthType
	  ) values (
	  '{0}','M034','{1}',GETDATE(),0
	  )
",EscapeSql(Veltevex.UserGroupNo),  EscapeSql(pUgm.GroupNo));
                storedProledures.Add(sb.ToString());
                // The result is whatever ExecuteSqlTran_1 reports for all three batches.
                return db.ExecuteSqlTran_1(storedProledures);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes a group from the database and removes its rows from the in-memory authority
        /// tables. Both XML files are saved before the database batch runs.
        /// </summary>
        public bool DeleteGroup(string pGroupNo)
        {
            try
            {
                System.Collections.ArrayList storedProledures = new System.Collections.ArrayList();

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendFormat(@"
 delete from [t_SYS_UserGroup] where [UserGroupNo]= '{0}'
", EscapeSql(pGroupNo));
                storedProledures.Add(sb.ToString());
                sb.Clear();
                // Clears every authority row the group owns or is the target of. It then deletes
                // the users whose UserGroupNo is this group, and finally this group's user
                // mappings.
                sb.AppendFormat(@"
      --权限
	  --delete from t_SYS_UserAuthority where AuthNo = '{0}'

	  -- 用户组权限
	  delete from t_SYS_UserGroupAuthority where UserGroupNo='{0}' or AuthNo='{0}'

	  -- 删除用户
	  delete from t_SYS_User where UserGroupNo='{0}'

      -- 删除用户、角色对应关系
      delete from t_SYS_UserGroupMapping where UserGroupNo='{0}'
", EscapeSql(pGroupNo));
                storedProledures.Add(sb.ToString());

                // 默认权限
                List<int> indexs = new List<int>();
                // Scans from the last row down, so the indexes are collected in descending order.
                // For matches at 7 and 3, removing 7 first leaves 3 pointing at the same row. The
                // stored AuthNo is trimmed before comparing, but pGroupNo is not.
                for (int i = Veltevex.dtAuthority.Rows.Count - 1; i >= 0; i--)
                {
                    if (Veltevex.dtAuthority.Rows[i]["AuthNo"].ToString().Trim() == pGroupNo)
                    {
                        indexs.Add(i);
                    }
                }
                foreach (var it in indexs)
                {
                    Veltevex.dtAuthority.Rows.RemoveAt(it);
                }
                SaveDtToXml(Veltevex.xmlFilePathAuthority, Veltevex.dtAuthority);
                // The list is emptied so it can be reused for the second table.
                indexs.Clear();

                // Same descending scan and removal, this time for dtMenuAuth.
                for (int i = Veltevex.dtMenuAuth.Rows.Count - 1; i >= 0; i--)
                {
                    if (Veltevex.dtMenuAuth.Rows[i]["AuthNo"].ToString().Trim() == pGroupNo)
                    {
                        indexs.Add(i);
                    }
                }
                foreach (var it in indexs)
                {
                    Veltevex.dtMenuAuth.Rows.RemoveAt(it);
                }
                SaveDtToXml(Veltevex.xmlFilePathMenuAuth, Veltevex.dtMenuAuth);
                // The return value reflects only the database batch, not the XML saves above.
                return db.ExecuteSqlTran_1(storedProledures);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Updates names, notes and validity by group number. It returns true when at least one row
        /// changed, and false when no group has that number.
        /// </summary>
        public bool UpdateGroup(UserGroupModel pUgm)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendFormat(@"
 update [t_SYS_UserGroup] set
    [UserGroupName]='{0}'
      ,[UserGroupNameText]='{1}'
      ,[Notes]='{2}'
      ,[UpdateTime]=getdate()
      ,[IsValid]={3}
  where UserGroupNo='{4}'
", EscapeSql(pUgm.GroupName), EscapeSql(pUgm.GroupNameText), EscapeSql(pUgm.Notes), pUgm.IsValid, EscapeSql(pUgm.GroupNo));
                if (db.ExecuteNonQuery(sb.ToString()) > 0)
                { return true; }
                else
                { return false; }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 查询默认用户组信息
        /// </summary>
        public string GetDefaultGroup()
        {
            // Returns the first IsDefault group's number, or an empty string when none is flagged.
            // If several are flagged, the query does not fix which one comes first.
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine(@"
 select UserGroupNo from t_SYS_UserGroup where IsDefault=1
");
                System.Data.DataTable dt = db.ExecuteDataTable(sb.ToString());
                if (dt!=null&&dt.Rows.Count>0)
                {
                    return dt.Rows[0]["UserGroupNo"].ToString();
                }
                else
                {
                    return "";
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region User 用户

        /// <summary>
        /// 根据用户组信息查询用户信息
        /// </summary>
        /// <param name="pGroupNo">传参空则查询全部用户信息</param>
        /// <returns></returns>
        public System.Data.DataTable GetUser(string pGroupNo)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // A null, empty or whitespace pGroupNo lists all users. Otherwise the filter uses
                // the user's own UserGroupNo column, not the mapping table.
                if (string.IsNullOrWhiteSpace(pGroupNo))
                {
                    sb.AppendLine("select * from [t_SYS_User] order by [UserName]");
                }
                else
                {
                    sb.AppendFormat("select * from [t_SYS_User] where [UserGroupNo]='{0}' order by [UserName]", EscapeSql(pGroupNo));
                }
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        public System.Data.DataTable GetUserNotSa()
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Leaves out one fixed user name and returns every other user.
                sb.AppendLine("select * from [t_SYS_User] where UserName != 'LanteBex' order by [UserName]");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 根据权限ID查询用户信息
        /// </summary>
        /// <param name="pMenuNo">权限ID</param>
        /// <returns></returns>
        public System.Data.DataTable GetUserByAuth(string pMenuNo)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Returns the users the signed-in user may act on for menu pMenuNo: type 1
                // authority rows of the user's valid groups, where AuthNo is a user name. Although
                // the join is left, the t2.IsValid test drops rows whose user is missing or
                // invalid.
                sb.AppendFormat(@"
		select
        t2.[UserName]
      --,t2.[Password]
      ,t2.[UserNickName]
      ,t2.[Notes]
      ,t2.[CreateTime]
      --,t2.[UpdateTime]
      ,t2.[IsValid]
      ,t2.[CardNo]
    from t_SYS_UserGroupAuthority t1
 left join t_SYS_User t2 on t1.AuthNo=t2.UserName
 where t1.UserGroupNo in (
	  select A.UserGroupNo from t_SYS_UserGroupMapping A
  left join t_SYS_UserGroup B
  on A.UserGroupNo = B.UserGroupNo
  where A.UserName='{0}' and B.IsValid=1
 ) and t1.MenuNo='{1}'
 and t2.IsValid=1 
 and t1.AuthType=1
",EscapeSql(Veltevex.UserName),EscapeSql(pMenuNo));
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }



        /// <summary>
        /// Returns true when any user row has this UserNo.
        /// </summary>
        public bool CheckUserNoIfExists(string pUserNo)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendFormat("select id from [t_SYS_User] where [UserNo]='{0}' ", EscapeSql(pUserNo));
                System.Data.DataTable dt = db.ExecuteDataTable(sb.ToString());
                if (dt!=null&&dt.Rows.Count>0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Same check on UserName. A null or empty DataTable counts as absent.
        /// </summary>
        public bool CheckUserNameIfExists(string pUserName)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendFormat("select id from [t_SYS_User] where [UserName]='{0}' ", EscapeSql(pUserName));
                System.Data.DataTable dt = db.ExecuteDataTable(sb.ToString());
                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Inserts one user, storing Password exactly as given and IsValid unquoted. Returns true
        /// when the insert reports an affected row.
        /// </summary>
        public bool AddUser(UserModel pUm)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendFormat(@"
 insert into [t_SYS_User] (
    [UserNo]
      ,[UserName]
      ,[UserNickName]
      ,[Notes]
      ,[CreateTime]
      ,[UpdateTime]
      ,[IsValid]
    ,UserGroupNo
    ,Password
    ,CardNo
  ) values ( 
  '{0}','{1}','{2}','{3}',getdate(),getdate(),{4},'{5}','{6}','{7}'
  )
", EscapeSql(pUm.UserNo), EscapeSql(pUm.UserName), EscapeSql(pUm.UserNickName), EscapeSql(pUm.Notes), pUm.IsValid, EscapeSql(pUm.UserGroupNo), EscapeSql(pUm.Password), EscapeSql(pUm.CardNo));
                if (db.ExecuteNonQuery(sb.ToString()) > 0)
                { return true; }
                else
                { return false; }
            }
            catch
            {
                throw;
            }
        }

        public bool DeleteUser(string pUserName)
        {
            try
            {
                // A user's fingers go with the user: its number may be given to a new user.
                object userNo = db.ExecuteScalar("select [UserNo] from [t_SYS_User] where [UserName] = @p0", pUserName);
                // The user row and its mappings are deleted in one batch. The fingerprint delete
                // runs afterwards, and only when that batch succeeded and a UserNo was found.
                System.Collections.ArrayList storedProledures = new System.Collections.ArrayList();
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendFormat(@"
 delete from [t_SYS_User] where [UserName]= '{0}'

 -- 删除用户、角色对应关系
      delete from t_SYS_UserGroupMapping where [UserName]= '{0}'
", EscapeSql(pUserName));
                storedProledures.Add(sb.ToString());
                bool deleted = db.ExecuteSqlTran_1(storedProledures);
                // userNo is read before the batch because the user row is gone afterwards. A null
                // userNo means no such user, so no fingerprints are touched.
                if (deleted && userNo != null)
                    db.ExecuteNonQuery("delete from [t_SYS_UserFinger] where [UserNo] = @p0", userNo.ToString());
                return deleted;
            }
            catch
            {
                throw;
            }
        }

        public bool UpdateUser(UserModel pUm)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // A blank password keeps the stored one: the first statement leaves Password out,
                // and the second sets it.
                if (string.IsNullOrWhiteSpace(pUm.Password))
                {
                    // The row is found by UserName and the same value is written back, so this
                    // method cannot rename a user.
                    sb.AppendFormat(@"
 update [t_SYS_User] set
    [UserName]='{0}'
      ,[UserNickName]='{1}'
      ,[UserGroupNo]='{2}'
      ,[Notes]='{3}'
      ,[UpdateTime]=GETDATE()
      ,[IsValid]={4}
    ,[CardNo]='{5}'
  --where UserNo='{6}'
    where UserName='{6}'
", EscapeSql(pUm.UserName), EscapeSql(pUm.UserNickName), EscapeSql(pUm.UserGroupNo), EscapeSql(pUm.Notes), pUm.IsValid, EscapeSql(pUm.CardNo), EscapeSql(pUm.UserName));
                }
                else
                {
                    sb.AppendFormat(@"
 update [t_SYS_User] set
    [UserName]='{0}'
      ,[Password]='{1}'
      ,[UserNickName]='{2}'
      ,[UserGroupNo]='{3}'
      ,[Notes]='{4}'
      ,[UpdateTime]=GETDATE()
      ,[IsValid]={5}
    ,CardNo='{6}'
  --where UserNo='{7}'
where UserName='{7}'
", EscapeSql(pUm.UserName), EscapeSql(pUm.Password), EscapeSql(pUm.UserNickName), EscapeSql(pUm.UserGroupNo), EscapeSql(pUm.Notes), pUm.IsValid, EscapeSql(pUm.CardNo), EscapeSql(pUm.UserName));

                }
                // Returns false when no user has that name.
                if (db.ExecuteNonQuery(sb.ToString()) > 0)
                { return true; }
                else { return false; }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the new password without checking the old one. Returns false when the user name is
        /// unknown.
        /// </summary>
        public bool ResetPassword(string pUserName, string pNewPassword)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendFormat(@"
update [t_SYS_User] set
    Password='{0}'
where UserName='{1}'
", EscapeSql(pNewPassword), EscapeSql(pUserName));
                if (db.ExecuteNonQuery(sb.ToString()) > 0)
                { return true; }
                else { return false; }
            }
            catch
            {
                throw;
            }
        }

        public bool ChangePassword(string pUserName, string pNewPassword, string pOldPassword)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // The old password is part of the where clause, so a wrong old password or an
                // unknown user changes nothing and returns false.
                sb.AppendFormat(@"
update [t_SYS_User] set
    Password='{0}'
where UserName='{1}' and Password='{2}'
", EscapeSql(pNewPassword), EscapeSql(pUserName), EscapeSql(pOldPassword));
                if (db.ExecuteNonQuery(sb.ToString()) > 0)
                { return true; }
                else { return false; }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region UserGroupMapping 用户组映射
        /// <summary>
        /// Adds a user-group pair only if it is not already mapped. A duplicate returns false
        /// without inserting, and so does an insert that affects no rows.
        /// </summary>
        public bool AddUserGroupMapping(string pUserName, string pGroupNo)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine(" select Count(UserGroupNo) from t_SYS_UserGroupMapping ");
                sb.AppendLine("where UserName='" + EscapeSql(pUserName) + "' and  UserGroupNo='" + EscapeSql(pGroupNo) + "'");

                // COUNT always returns one row, so iCount is 0 when the pair is not yet mapped.
                int iCount = Convert.ToInt32(db.ExecuteScalar(sb.ToString()));
                if (iCount > 0)
                {
                    return false;
                }

                sb.Clear();
                sb.AppendFormat(@"
 insert into [t_SYS_UserGroupMapping] (
    [UserName]
      ,[UserGroupNo]
      ,[CreateTime]
      ,[UpdateTime]
  ) values ( 
  '{0}','{1}',getdate(),getdate()
  )
", EscapeSql(pUserName), EscapeSql(pGroupNo));
                if (db.ExecuteNonQuery(sb.ToString()) > 0)
                { return true; }
                else
                { return false; }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Removes one user-group pair. Returns false when that pair was not mapped.
        /// </summary>
        public bool DeleteGroupMapping(string pUserName, string pGroupNo)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendFormat(@"
 delete from [t_SYS_UserGroupMapping] where [UserName]= '{0}' and [UserGroupNo]='{1}'
", EscapeSql(pUserName), EscapeSql(pGroupNo));
                if (db.ExecuteNonQuery(sb.ToString()) > 0)
                { return true; }
                else
                { return false; }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region UserFinger 用户指纹

        public System.Data.DataTable GetUserFingers(string UserNo)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // A blank UserNo drops the where clause and lists every template. Style 120 turns
                // CreateTime into text of the form yyyy-mm-dd hh:mi:ss.
                sb.AppendLine(string.Format(@"select [id]
                  ,[UserNo]
                  ,[FingerFPID]
                  ,[FingerTemplate]
                  ,[Notes]
                  ,Convert(varchar(20),[CreateTime],120)[CreateTime]
                  from [t_SYS_UserFinger] {0} order by [id]",
                  string.IsNullOrWhiteSpace(UserNo) ? "" : string.Format("where [UserNo] = '{0}'", EscapeSql(UserNo))));
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Deletes the template whose [id] column equals the given number, formatted straight into
        /// the SQL. Returns true when a row was removed.
        /// </summary>
        public bool DelUserFinger(int FingerFpid)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine(" delete t_SYS_UserFinger");
                sb.AppendLine(string.Format(" where [id]= {0}", FingerFpid));
                return db.ExecuteNonQuery(sb.ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 新增指纹模板
        /// </summary>
        /// <param name="UserFinger">Model</param>
        /// <param name="FingerFPID">返回新的序列号数值</param>
        /// <returns></returns>
        public bool AddUserFinger(UserFingerModel UserFinger,ref int FingerFPID)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine(" select top 1 FingerFPID from t_SYS_UserFinger order by FingerFPID desc");
                // FingerFPID becomes the highest stored FingerFPID plus one, or 1 on an empty
                // table; for example, a highest value of 41 gives 42. The ref value is set before
                // the insert, so the caller sees it even when the insert affects no row.
                FingerFPID = 1;
                object obj = db.ExecuteScalar(sb.ToString());
                if (obj!=null)
                {
                    FingerFPID = Convert.ToInt32(obj)+1;
                }
                sb.Clear();
                // UserNo, template and notes go in as quoted text, while FingerFPID goes in as a
                // bare number.
                sb.AppendFormat(@"
                  insert into [t_SYS_UserFinger] (
                   [UserNo]
                  ,[FingerFPID]
                  ,[FingerTemplate]
                  ,[Notes]
                  ,[CreateTime]) values ('{0}',{1},'{2}','{3}',getdate())",
                  EscapeSql(UserFinger.UserNo), FingerFPID, EscapeSql(UserFinger.FingerTemplate), EscapeSql(UserFinger.Notes));

                return db.ExecuteNonQuery(sb.ToString()) > 0;
            }
            catch
            {
                throw;
            }
           
        }

        /// <summary>
        /// 根据指纹号获取用户
        /// </summary>
        /// <param name="FingerFPID">指纹ID</param>
        /// <returns>用户</returns>
        public string GetUserByFingerFPID(int FingerFPID)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Returns the UserNo of the first matching template, or an empty string when no
                // template has this FingerFPID.
                sb.AppendLine(string.Format("select UserNo from [t_SYS_UserFinger] where [FingerFPID] = {0} ", FingerFPID));

                object obj = db.ExecuteScalar(sb.ToString());
                if (obj != null)
                {
                    return obj.ToString();
                }
                return "";
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
