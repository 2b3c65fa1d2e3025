/*
 * Reads, checks, inserts and deletes rows of t_BAS_Groups through the DB helper, building each SQL
 * statement as text. Every string value is passed through SqlText before it is placed inside
 * quotes. Whenever Common.Veltevex.IntegratedDbMode is on, statements are narrowed to the current
 * Corp (BU_Code) and MachineID, and inserts write those two columns as well. CanBeDeleteGroups is
 * the check that pairs with DeleteGroups: it looks for the group number in the shift entry tables.
 * Exceptions from the DB helper reach the caller unchanged.
 */
using System;
using System.Linq;
using System.Text;
using FormSystem.dbHelper;
using System.Data;
using FormSystem.Model;

namespace FormSystem.DAL
{
    class D_Groups
    {
        /// <summary>
        /// Shared helper used only by GetGroups; the other methods create their own DB instance for
        /// each call.
        /// </summary>
        DB db = new DB();
        /// <summary>
        /// 取领班表
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetGroups()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select id,GroupNo,Notes");
                strSql.AppendLine(" from t_BAS_Groups");
                // Without integrated mode every row is returned; with it, only rows whose Corp and
                // MachineID match the current settings.
                if (Common.Veltevex.IntegratedDbMode)
                    strSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", Common.Veltevex.BU_Code, Common.Veltevex.MachineID));
                strSql.AppendLine(" order by id ");
                return db.ExecuteDataTable(strSql.ToString());
            }
            catch { throw; }
        }
        /// <summary>
        /// 判断领班是否已存在
        /// </summary>
        /// <param name="GroupNo"></param>
        /// <returns></returns>
        public bool isGroupExisting(string GroupNo)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select COUNT(id) from t_BAS_Groups ");
                strSql.AppendLine(String.Format(" where GroupNo='{0}'", SqlText(GroupNo)));
                if (Common.Veltevex.IntegratedDbMode)
                    strSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Veltevex.BU_Code, Common.Veltevex.MachineID));
                // ExecuteScalar returns the COUNT as an object, so it is parsed from its text; any
                // count above zero means the number is taken.
                return int.Parse(new DB().ExecuteScalar(strSql.ToString()).ToString()) > 0;
            }
            catch { throw; }
        }
        /// <summary>
        /// 新增领班
        /// </summary>
        /// <param name="gm"></param>
        public void AddGroups(GroupsModel gm)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // In integrated mode the new row is stamped with the current BU_Code and
                // MachineID, so the filtered reads and deletes in this class find it again.
                if (!Common.Veltevex.IntegratedDbMode)
                    strSql.AppendFormat("insert into t_BAS_Groups ([GroupNo],Notes) values ('{0}','{1}') ", SqlText(gm.GroupNo), SqlText(gm.Notes));
                else
                    strSql.AppendFormat("insert into t_BAS_Groups ([GroupNo],Notes,[Corp],[MachineID]) values ('{0}','{1}','{2}',{3}) ", SqlText(gm.GroupNo), SqlText(gm.Notes), Common.Veltevex.BU_Code, Common.Veltevex.MachineID);
                new DB().ExecuteNonQuery(strSql.ToString());
            }
            catch { throw; }
        }
        /// <summary>
        /// 判断领班是否可以被删除
        /// </summary>
        /// <param name="GroupNo"></param>
        /// <returns></returns>
        public bool CanBeDeleteGroups(string GroupNo)
        {
            try
            {
                // A group is deletable only when no row in t_BAS_ShiftsEntry and none in
                // t_BAS_ShiftsEntryHistory carries its GroupNo. These counts are not narrowed by
                // Corp or MachineID. For example, 0 current rows and 2 history rows give false.
                bool iCount = int.Parse(new DB().ExecuteScalar("select COUNT(id) from t_BAS_ShiftsEntry where GroupNo='" + SqlText(GroupNo) + "'").ToString()) <= 0;
                bool iCount1=int.Parse(new DB().ExecuteScalar("select COUNT(id) from t_BAS_ShiftsEntryHistory where GroupNo='" + SqlText(GroupNo) + "'").ToString()) <= 0;
                return iCount && iCount1;
            }
            catch { throw; }
        }
        public void DeleteGroups(string GroupNo)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendFormat(" delete from t_BAS_Groups where [GroupNo]= '{0}'", SqlText(GroupNo));
                // The corp and machine condition follows the GroupNo match, so in integrated mode
                // only the current machine's row with that number is removed.
                if (Common.Veltevex.IntegratedDbMode)
                    strSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Veltevex.BU_Code, Common.Veltevex.MachineID));
                new DB().ExecuteNonQuery(strSql.ToString());
            }
            catch { throw; }
        }
        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' SQL literal; for example,
        /// a'b becomes a''b. Null stays null, which String.Format then writes as empty text.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }
    }
}
