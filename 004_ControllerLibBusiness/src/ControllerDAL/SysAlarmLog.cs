/*
 * Writes alarm rows into t_SYS_AlarmLog, one insert per call, stamping each with
 * MachineAttribute.MachineID; a connection string given to the constructor picks the database,
 * else DB's own settings are used.
 */
using ControllerLib.Business.Component;
using ControllerModel;
using FormSystem.dbHelper;

namespace ControllerDAL
{
    /// <summary>The alarm log (t_SYS_AlarmLog).</summary>
    public class SysAlarmLog
    {
        /// <summary>
        /// Null from the parameterless constructor, which makes AddAlarmLog use new DB().
        /// </summary>
        private readonly string connStr;

        public SysAlarmLog() { }

        public SysAlarmLog(string connStr)
        {
            this.connStr = connStr;
        }

        public void AddAlarmLog(SysAlarmModel model)
        {
            (connStr == null ? new DB() : new DB(connStr)).ExecuteNonQuery("insert into t_SYS_AlarmLog(MachineID,WorkOrderNo,Batch,AlarmGroup,AlarmCode,AlarmMsg) values(@p0,@p1,@p2,@p3,@p4,@p5)",
                MachineAttribute.MachineID, model.WorkOrderNo, model.Batch, model.AlarmGroup, model.AlarmCode, model.AlarmMsg);
        }
    }
}
