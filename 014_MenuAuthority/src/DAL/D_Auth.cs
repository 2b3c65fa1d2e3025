/*
 * Reads and rewrites the role-to-menu rights stored in t_SYS_UserGroupAuthority, where a row with
 * a null AuthNo grants a whole menu and a row with an AuthNo grants one right inside that menu.
 * The query methods choose the roles from Common.Veltevex.UserName: when it is blank, the valid
 * default groups are used; otherwise, the valid groups mapped to that user are used. The write
 * methods build SQL text batches in an ArrayList and return the result of db.ExecuteSqlTran_1.
 * They read the menu lists from Common.Veltevex.dtMenu and dtMenuAuth, which must already be
 * loaded. The query methods pass user names, role numbers and menu numbers through SqlText before
 * quoting them.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using FormSystem.dbHelper;

namespace MenuAuthority.DAL
{
    /// <summary>
    /// Data access for menu rights. Every method builds its SQL as literal text, not with
    /// parameters.
    /// </summary>
    public class D_Auth: D_Common 
    {
        /// <summary>
        /// One DB helper per D_Auth instance, shared by every method below.
        /// </summary>
        private DB db = new DB();

        /// <summary>
        /// 获取用户的权限菜单
        /// </summary>
        /// <returns></returns>
        public DataTable GetAuthorityMenu()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // UserName must not be null, since Trim is called on it. Whitespace-only names
                // count as not logged in.
                if (Common.Veltevex.UserName.Trim() == "")//未登录仅授予权限菜单
                {
                    // Only menu-level grants (AuthNo is null) from groups flagged both IsDefault=1
                    // and IsValid=1 are returned.
                    sbSql.Append(@"
                    select [MenuNo] from [t_SYS_UserGroupAuthority] 
                    where AuthNo is null and UserGroupNo in 
                    (
                        select UserGroupNo from t_SYS_UserGroup where IsDefault=1 and IsValid=1
                    )
                    order by MenuNo");
                }
                else//登录过的按菜单分配权限
                {
                    // Because the WHERE clause tests B.IsValid=1, mapping rows with no matching
                    // group or an invalid group are excluded. A user mapped to two valid groups
                    // that share a menu gets that MenuNo twice, since there is no DISTINCT.
                    sbSql.AppendFormat(@"
                    select [MenuNo] from [t_SYS_UserGroupAuthority] 
                    where AuthNo is null and UserGroupNo in 
                    (
                        select A.UserGroupNo from t_SYS_UserGroupMapping A
                        left join t_SYS_UserGroup B
                        on A.UserGroupNo = B.UserGroupNo
                        where A.UserName='{0}' and B.IsValid=1
                    )
                    order by MenuNo", SqlText(Common.Veltevex.UserName));
                }
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取用户的权限菜单 升级版:可以带出指定菜单的权限串
        /// </summary>
        /// <param name="MenuNo">根据菜单编号获取</param>
        /// <returns></returns>
        public DataTable GetAuthMenu(string MenuNo)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Unlike GetAuthorityMenu, this keeps rows with and without AuthNo, so a menu
                // grant and its right grants all come back.
                if (Common.Veltevex.UserName.Trim() == "")//未登录仅授予权限菜单
                {
                    sbSql.AppendLine("select [MenuNo], AuthNo, ParentAuthNo from [t_SYS_UserGroupAuthority]  ");
                    sbSql.AppendLine("where UserGroupNo in  ");
                    sbSql.AppendLine("( ");
                    sbSql.AppendLine("select UserGroupNo from t_SYS_UserGroup where IsDefault=1 and IsValid=1 ");
                    sbSql.AppendLine(") ");
                    // A null or empty MenuNo means no menu filter. For example, passing "M035"
                    // adds "and MenuNo = 'M035'" after the closing parenthesis of the group
                    // subquery.
                    if (!string.IsNullOrEmpty(MenuNo))
                    {
                        sbSql.AppendFormat("and MenuNo = '{0}' ", SqlText(MenuNo));
                    }
                    sbSql.AppendLine("order by MenuNo ");
                }
                else//登录过的按菜单分配权限
                {
                    sbSql.AppendLine("select [MenuNo], AuthNo, ParentAuthNo from [t_SYS_UserGroupAuthority] ");
                    sbSql.AppendLine("where UserGroupNo in ");
                    sbSql.AppendLine("( ");
                    sbSql.AppendLine("select A.UserGroupNo from t_SYS_UserGroupMapping A ");
                    sbSql.AppendLine("left join t_SYS_UserGroup B ");
                    sbSql.AppendLine("on A.UserGroupNo = B.UserGroupNo ");
                    // AppendFormat adds no line break, so the ") " on the next line continues the
                    // same SQL line.
                    sbSql.AppendFormat("where A.UserName='{0}' and B.IsValid=1 ", SqlText(Common.Veltevex.UserName));
                    sbSql.AppendLine(") ");
                    if (!string.IsNullOrEmpty(MenuNo))
                    {
                        sbSql.AppendFormat("and MenuNo = '{0}' ", SqlText(MenuNo));
                    }
                    sbSql.AppendLine("order by MenuNo ");
                }
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 分配超级管理员sa的所有权限给所有菜单
        /// </summary>
        /// <returns></returns>
        public bool ResetSaAuth()
        {
            try
            {
                ArrayList aryList = new ArrayList();
                StringBuilder sbSql = new StringBuilder();

                //重置超级管理员sa的校色权限
                sbSql.Append(@"delete from [t_SYS_UserGroupAuthority] where UserGroupNo='sa'");
                // sbSql is not cleared after this, so the menu batch added below also begins with
                // this delete statement.
                aryList.Add(sbSql.ToString());

                //sa角色只有菜单，没有菜单中的权限按钮
                //给角色和菜单分配权限并写入
                if (Common.Veltevex.dtMenu != null)
                {
                    // One insert per menu row gives 'sa' every menu with AuthNo null and AuthType
                    // 0. These dtMenu values go into the SQL text without SqlText.
                    foreach (DataRow dr in Common.Veltevex.dtMenu.Rows)
                    {
                        sbSql.AppendFormat(@"
insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[AuthType] ) values (
            'sa','{0}',null,0
        )
", dr["MenuNo"].ToString());
                    }
                    aryList.Add(sbSql.ToString());
                }
                // This runs even when dtMenu is null. The Clear call below keeps the menu inserts
                // out of this batch.
                if (Common.Veltevex.dtMenuAuth != null)
                {
                    //给超级管理员分配权限并写入
                    sbSql.Clear();
                    foreach (DataRow dr in Common.Veltevex.dtMenuAuth.Rows)
                    {
                        // Each dtMenuAuth row is copied to 'sa' with its AuthNo, ParentAuthNo and
                        // AuthType quoted as strings, not passed through SqlText.
                        sbSql.AppendFormat(@"
insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
        ,[ParentAuthNo]
        ,[AuthType]
        ) values (
            'sa','{0}','{1}','{2}','{3}'
        )
", dr["MenuNo"].ToString(), dr["AuthNo"].ToString(), dr["ParentAuthNo"].ToString(), dr["AuthType"].ToString());  
                    }
                    aryList.Add(sbSql.ToString());
                }

                // These two INSERT…SELECT statements add one row per t_SYS_User user for each of
                // M038 and M039, with the user name stored as AuthNo and AuthType 1. With 5 users,
                // that is 10 rows.
                sbSql.Clear();
                //默认给超级管理员分配更改用户密码权限
                sbSql.AppendLine(@"
    insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[AuthType] ) select 'sa','M038',UserName,1 from t_SYS_User 
");
                //默认给超级管理员分配更改用户状态权限
                sbSql.AppendLine(@"
insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[AuthType] ) select 'sa','M039',UserName,1 from t_SYS_User
");
                aryList.Add(sbSql.ToString());

                // The batches are handed over in the order they were added: delete, menus, rights,
                // user rights.
                return db.ExecuteSqlTran_1(aryList);
            }
            catch
            {
                throw;
            }
        }


        //重置系统权限分配信息
        public bool Reset()
        {
            try
            {
                // Empties the user, group, mapping and authority tables, then the finger table.
                // Nothing is reseeded here.
                ArrayList aryList = new ArrayList();
                StringBuilder sbSql = new StringBuilder();
                sbSql.Clear();
                sbSql.AppendLine("Truncate  table  [t_SYS_User] ");
                aryList.Add(sbSql.ToString());

                sbSql.Clear();
                sbSql.AppendLine("Truncate table [t_SYS_UserGroup] ");
                aryList.Add(sbSql.ToString());

                sbSql.Clear();
                sbSql.AppendLine("Truncate table [t_SYS_UserGroupMapping] ");
                aryList.Add(sbSql.ToString());

                sbSql.Clear();
                sbSql.AppendLine("Truncate table [t_SYS_UserGroupAuthority] ");
                aryList.Add(sbSql.ToString());

                // The fingers go with the users.
                aryList.Add("Truncate table [t_SYS_UserFinger] ");

                // IsAppStarted is cleared only after all five truncates succeed. On failure the
                // flag keeps its value.
                bool x= db.ExecuteSqlTran_1(aryList);
                // A false result returns without touching any state.
                if (x)
                {
                    Common.Veltevex.IsAppStarted = false;
                    D_Common d_Common = new D_Common();
                }
                return x;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// 将配置菜单设置为默认[角色拥有]时在系统角色表[t_SYS_UserGroup]中全局生效
        /// </summary>
        /// <returns></returns>
        public bool ResetAllRoleHaveMenuAuth()
        {
            try
            {
                bool x = false;
                StringBuilder sbSql = new StringBuilder();
                ArrayList aryList = new ArrayList();

                // Only valid groups receive the defaults. With none, the method returns false and
                // writes nothing.
                sbSql.AppendLine(" select UserGroupNo from t_SYS_UserGroup where IsValid=1 ");
                DataTable dt = db.ExecuteDataTable(sbSql.ToString());
                if (dt == null || dt.Rows.Count < 1)
                {
                    return x;
                }
                sbSql.Clear();

                // A null dtMenuAuth, or no rows flagged AllRoleDefaultHave = 1, also leaves x
                // false and sends no SQL.
                if (Common.Veltevex.dtMenuAuth != null)
                {
                    DataRow[] dr = Common.Veltevex.dtMenuAuth.Select("AllRoleDefaultHave = 1");
                    if (dr != null && dr.Length != 0)
                    {
                        // Every valid group is crossed with every flagged row. For example, 3
                        // groups and 4 flagged rows build 12 insert statements in a single batch.
                        // Nothing is deleted first, so existing grants stay and these rows are
                        // added to them.
                        foreach (DataRow r in dt.Rows)
                        {
                            foreach (DataRow item in dr)
                            {
                                // A blank or whitespace AuthNo marks a menu-level grant, so the
                                // AuthNo and ParentAuthNo columns are left out of the insert.
                                if (string.IsNullOrWhiteSpace(item["AuthNo"].ToString()))
                                {
                                    sbSql.AppendLine(" insert into [t_SYS_UserGroupAuthority] ([UserGroupNo],[MenuNo],[CreateTime],[AuthType]");
                                    // AuthType is written unquoted, so its text must be a valid
                                    // SQL number.
                                    sbSql.AppendLine(string.Format(") values ( '{0}','{1}',getdate(),{2})", r["UserGroupNo"].ToString(),
                                        item["MenuNo"].ToString(), item["AuthType"].ToString()));
                                }
                                else
                                {
                                    sbSql.AppendLine(" insert into [t_SYS_UserGroupAuthority] ([UserGroupNo],[MenuNo],[AuthNo],[ParentAuthNo],[CreateTime],[AuthType]");
                                    sbSql.AppendLine(string.Format(") values ( '{0}','{1}','{2}','{3}',getdate(),{4})", r["UserGroupNo"].ToString(),
                                        item["MenuNo"].ToString(), item["AuthNo"].ToString(), item["ParentAuthNo"].ToString(), item["AuthType"].ToString()));
                                }
                            }
                        }

                        aryList.Add(sbSql.ToString());
                        x = db.ExecuteSqlTran_1(aryList);
                    }
                }
                return x;
            }
            catch
            {
                throw;
            }
        }
        public DataTable GetRoleAuthMenuByRole(string RoleNo)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // GROUP BY MenuNo returns each menu once, even if the role has duplicate
                // menu-grant rows for it.
                sbSql.AppendFormat("select [MenuNo] FROM [t_SYS_UserGroupAuthority] where UserGroupNo='{0}' and AuthNo is null group by MenuNo"
                    , SqlText(RoleNo));
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetRoleAuthByRole(string RoleNo, string MenuNo)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Returns only the right-level rows (AuthNo not null) for one role and one menu,
                // with the parent link used to nest them.
                sbSql.AppendFormat("select [AuthNo]   ,[ParentAuthNo]  FROM  [t_SYS_UserGroupAuthority] where UserGroupNo='{0}' and MenuNo='{1}' and AuthNo is not null"
                    , SqlText(RoleNo), SqlText(MenuNo));
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the button rights the signed-in user's valid roles hold on pMenuNo ("M035" by
        /// default). Here each AuthNo is a menu number, so it is joined against Common.Veltevex.dtMenu
        /// to get that menu's text and parent. AuthNo values with no matching MenuNo are dropped.
        /// </summary>
        public DataTable GetLoginRoleAuth(string pMenuNo = "M035")
        {
            try
            {
                // DISTINCT gives one row per AuthNo, even when several of the user's groups grant
                // the same right. The literal IsDefaultEnable column here is not used by the join
                // below.
                var t = db.ExecuteDataTable($"select distinct AuthNo  ,'1' IsDefaultEnable from t_SYS_UserGroupAuthority where MenuNo='{SqlText(pMenuNo)}' " +
                $"and UserGroupNo in ( " + "\r\n" +
                                            " select A.UserGroupNo from t_SYS_UserGroupMapping A " + "\r\n" +
                                            " left join t_SYS_UserGroup B " + "\r\n" +
                                            " on A.UserGroupNo = B.UserGroupNo " + "\r\n" +
                                               $" where A.UserName='{SqlText(Common.Veltevex.UserName)}' and B.IsValid=1 " + "\r\n" +
                                            " )  ");
                // An inner join on AuthNo = MenuNo. dtMenu must be non-null, and Field<string>
                // requires these columns to hold strings.
                var query = from a in t.AsEnumerable()
                        join m in Common.Veltevex.dtMenu.AsEnumerable()
                        on a.Field<string>("AuthNo") equals m.Field<string>("MenuNo")

                        select new
                        {
                            ParentMenuNo = m.Field<string>("ParentMenuNo"),
                            MenuText = m.Field<string>("MenuText"),
                            MenuNo = m.Field<string>("MenuNo"),
                            IsDefaultEnable = m.Field<string>("IsDefaultEnable"),
                        };

                // The columns are untyped (string by default), and their order must match the
                // argument order in Rows.Add below.
                var dtRetval = new DataTable();
                dtRetval.Columns.Add("MenuNo");
                dtRetval.Columns.Add("MenuText");
                dtRetval.Columns.Add("ParentMenuNo");
                dtRetval.Columns.Add("IsDefaultEnable");
                query.ToList().ForEach(q => {
                    dtRetval.Rows.Add(q.MenuNo,q.MenuText,q.ParentMenuNo, q.IsDefaultEnable);
                });

                return dtRetval;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote so the value stays inside a quoted SQL literal, for
            // example O'Neil becomes O''Neil. Null is returned as null, which string formatting
            // turns into an empty string, giving ''.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
