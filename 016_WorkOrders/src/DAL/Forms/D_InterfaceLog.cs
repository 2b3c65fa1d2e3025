/*
 * Builds and runs the interface log query, returning a DataTable of log rows for one IFType,
 * newest first. The rows can be narrowed by IFCode and a time span, and in integrated mode also by
 * Corp and MachineID.
 */
using System;
using System.Data;
using System.Text;
using WorkOrders.Common;
using FormSystem.dbHelper;
using WorkOrders.Model;

namespace WorkOrders.DAL.Forms
{
    public class D_InterfaceLog
    {

        public DataTable GetInterfaceLog(InterfaceLogModel interfaceLogModel)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // IFState becomes a label: 1 gives Succeed, and any other value, NULL included,
                // gives Failed.
                sb.AppendLine(" select  ID, IFType, IFCode, IFParams, case when IFState=1 then 'Succeed' else 'Failed' end IFState");
                sb.AppendLine(" , Notes,Convert(nvarchar(30), CreateTime ,20)  CreateTime");
                sb.AppendLine(" FROM t_SYS_InterfaceLog");
                // The IFType filter is always applied. A null IFType becomes an empty string, so
                // then only rows with IFType='' match.
                sb.AppendLine(string.Format(" where IFType='{0}'", Convert.ToString(interfaceLogModel.IFType).Replace("'", "''")));
                if (!string.IsNullOrWhiteSpace(interfaceLogModel.IFCode))
                    sb.AppendLine(string.Format(" and IFCode='{0}'", interfaceLogModel.IFCode.Replace("'", "''")));
                // The span applies only when both bounds are given, and both ends are inclusive.
                // The times are written as yyyy-MM-dd HH:mm:ss whatever the current culture.
                if (!string.IsNullOrWhiteSpace(interfaceLogModel.CreateTimeFrom.ToString()) && !string.IsNullOrWhiteSpace(interfaceLogModel.CreateTimeTo.ToString()))
                    sb.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, " and (CreateTime >='{0:yyyy-MM-dd HH:mm:ss}' and CreateTime <='{1:yyyy-MM-dd HH:mm:ss}') ",
                        interfaceLogModel.CreateTimeFrom,
                        interfaceLogModel.CreateTimeTo));
                if (Veltevex.IntegratedDbMode)
                    sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                // CreateTime is selected as style 20 text, which sorts in the same order as the
                // times, so the descending order lists the latest entries first.
                sb.AppendLine(" order by CreateTime desc ");
                DB db = new DB();
                DataTable dt = db.ExecuteDataTable(sb.ToString());
                return dt;
            }
            catch
            {
                throw;
            }
        }

    }
}
