/*
 * Returns the interface log rows of one interface type as a table, newest first. The rows can be
 * narrowed by code, by a creation-time range and, in integrated mode, by the current Corp and
 * MachineID. The query itself turns the state into the word Succeed or Failed and the time into
 * text.
 */
using System;
using System.Text;
using System.Globalization;
using FormSystem.dbHelper;
using System.Data;
using System.Windows.Forms;
using FormSystem.Model;

namespace FormSystem.DAL
{
    public class D_InterfaceLog
    {
        /// <summary>
        /// 取接口日志
        /// </summary>
        /// <returns></returns>
        public DataTable GetInterfaceLog(InterfaceLogModel interfaceLogModel)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // An IFState of 1 shows as Succeed; any other value, including NULL, shows as
                // Failed.
                strSql.AppendLine(" select  ID, IFType, IFCode, IFParams, case when IFState=1 then 'Succeed' else 'Failed' end IFState");
                // Convert style 20 renders CreateTime as yyyy-mm-dd hh:mi:ss text.
                strSql.AppendLine(" , Notes,Convert(nvarchar(30), CreateTime ,20)  CreateTime");
                strSql.AppendLine(" FROM t_SYS_InterfaceLog");
                // The type filter is always applied; an empty or null IFType becomes IFType='' and
                // matches only rows with that value.
                strSql.AppendLine(String.Format(" where IFType='{0}'", SqlText(interfaceLogModel.IFType)));
                if (!String.IsNullOrWhiteSpace(interfaceLogModel.IFCode))
                    strSql.AppendLine(String.Format(" and IFCode='{0}'", SqlText(interfaceLogModel.IFCode)));
                // Both bounds must give non-blank text. The range is inclusive at each end and is
                // written with the invariant culture, so the literal keeps the same form whatever
                // the regional settings.
                if (!String.IsNullOrWhiteSpace(interfaceLogModel.CreateTimeFrom.ToString()) 
                    && !String.IsNullOrWhiteSpace(interfaceLogModel.CreateTimeTo.ToString()))
                    strSql.AppendLine(String.Format(CultureInfo.InvariantCulture, " and (CreateTime >='{0:yyyy-MM-dd HH:mm:ss}' and CreateTime <='{1:yyyy-MM-dd HH:mm:ss}') ", interfaceLogModel.CreateTimeFrom, interfaceLogModel.CreateTimeTo));
                if (Common.Veltevex.IntegratedDbMode)
                    strSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Veltevex.BU_Code, Common.Veltevex.MachineID));
                strSql.AppendLine(" order by CreateTime desc ");
                return new DB().ExecuteDataTable(strSql.ToString());
            }
            catch { throw; }
        }
        /// <summary>
        /// Doubles single quotes for use inside a quoted literal; null stays null.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }
    }
}
