/*
 * Keeps shift plans in t_BAS_Shifts and their time slots in t_BAS_ShiftsEntry, linked by the
 * plan's Guid stored as ShiftGuid. With IntegratedDbMode on, plans are written with, and filtered
 * by, Veltevex.BU_Code and Veltevex.MachineID. Activating a plan through SetShiftEffect gives it a
 * fresh Guid, moves its slots to that Guid and copies both into the history tables.
 * CanBeDeleteShifts then refuses any ShiftNo found in history, so a plan that has been activated
 * no longer passes that check. Multi-statement changes are collected in an ArrayList and passed in
 * one call, and string values go through SqlText before they are quoted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FormSystem.dbHelper;
using System.Data;
using System.Data.SqlClient;
using BaseData.Model;
using System.Collections;
using System.Windows.Forms;
using BaseData.Common;

namespace BaseData.DAL
{
    /// <summary>
    /// 班制的数据访问层
    /// </summary>
    public class D_Shifts
    {
        /// <summary>
        /// Only GetShifts and GetShiftEntry use this shared instance; the other methods each create
        /// their own DB.
        /// </summary>
        private DB db = new DB();
        /// <summary>
        /// 获取班制清单
        /// </summary>
        public DataTable GetShifts()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" select id,[Guid],ShiftNo,IsDefault,Notes,IsEffect ");
                // Style 120 turns the times into yyyy-mm-dd hh:mi:ss text, so these columns come
                // back as strings, not dates.
                sbSql.AppendLine(" ,Convert(nvarchar(50),CreateTime,120) CreateTime ,Convert(nvarchar(50),UpdateTime,120) UpdateTime");
                sbSql.AppendLine(" from t_BAS_Shifts");
                // Without integrated mode, every shift in the table is listed.
                if (Veltevex.IntegratedDbMode)
                    sbSql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                sbSql.AppendLine(" order by id ");
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 获取班制明细
        /// </summary>
        public DataTable GetShiftEntry(string ShiftGuid)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" select [id],[ShiftGuid],[ShiftName]");
                // Missing minute values come back as 0.
                sbSql.AppendLine(" ,StartTime,EndTime,ISNULL(StartTimeMinutes,0) StartTimeMinutes, ISNULL(EndTimeMinutes,0) EndTimeMinutes");
                sbSql.AppendLine(" ,IsMorrow,[GroupNo]");
                sbSql.AppendLine(" from [t_BAS_ShiftsEntry]");
                // Slots are found by the plan's current Guid. After an activation the caller must
                // use the new Guid that SetShiftEffect assigns, because the old one no longer
                // matches.
                sbSql.AppendLine(string.Format(" where ShiftGuid='{0}'", SqlText(ShiftGuid)));
                sbSql.AppendLine(" order by id ");
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 新增时检查班制是否存在
        /// </summary>
        public bool isShiftExisting(string ShiftNo)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" select COUNT(id) from t_BAS_Shifts ");
                sbSql.AppendLine(string.Format(" where ShiftNo='{0}'", SqlText(ShiftNo)));
                if (Veltevex.IntegratedDbMode)
                    sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                // Returns true when the ShiftNo is already used in the current scope.
                return (int.Parse(new DB().ExecuteScalar(sbSql.ToString()).ToString()) > 0);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 新增班制
        /// </summary>
        public void AddShifts(ShiftsModel sm)
        {
            try
            {
                // The N format gives 32 hex digits with no hyphens, and this value is what links
                // the new plan to its slots.
                string guid = Guid.NewGuid().ToString("N");
                StringBuilder sbSql = new StringBuilder();
                // Integrated mode also stores Corp and MachineID, which the scoped reads in this
                // class need in order to find the new row.
                if (!Veltevex.IntegratedDbMode)
                    sbSql.AppendFormat("insert into t_BAS_Shifts ([Guid],[ShiftNo],Notes) values ('{0}','{1}','{2}') ",
                        guid, SqlText(sm.ShiftNo), SqlText(sm.Notes));
                else
                    sbSql.AppendFormat("insert into t_BAS_Shifts ([Guid],[ShiftNo],Notes,[Corp],[MachineID]) values ('{0}','{1}','{2}','{3}',{4}) ",
                        guid, SqlText(sm.ShiftNo), SqlText(sm.Notes), Veltevex.BU_Code, Veltevex.MachineID);
                new DB().ExecuteNonQuery(sbSql.ToString());
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// 检查班制是否可以删除
        /// </summary>
        public bool CanBeDeleteShifts(string ShiftNo)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Returns true only when no history row carries this ShiftNo. History rows are
                // added on activation, so an activated plan stays undeletable even after it is
                // turned off.
                sbSql.AppendLine("select COUNT(id) from t_BAS_ShiftsHistory where ShiftNo='" + SqlText(ShiftNo) + "'");
                if (Veltevex.IntegratedDbMode)
                    sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                return (int.Parse(new DB().ExecuteScalar(sbSql.ToString()).ToString()) <= 0);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 删除班制
        /// </summary>
        public void DeleteShifts(string ShiftGuid)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // The Guid passed in must be the current one, since each activation replaces it.
                sbSql.AppendFormat(" delete from t_BAS_Shifts where [GUID]= '{0}'", SqlText(ShiftGuid));
                new DB().ExecuteNonQuery(sbSql.ToString());
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// isDefault is the shift's current state. True turns default off for this shift alone.
        /// False makes this the default and clears the flag on every other shift of the current scope, with both updates
        /// sent together.
        /// </summary>
        public void SetShiftDefault(string ShiftGuid, bool isDefault)
        {
            try
            {
                ArrayList arrSql = new ArrayList();
                StringBuilder sbSql = new StringBuilder();
                // Turning the default off needs only one update, so it runs directly instead of
                // going into the batch.
                if (isDefault)
                {
                    sbSql.AppendLine(" update t_BAS_Shifts  ");
                    sbSql.AppendLine(" set IsDefault=0");
                    sbSql.AppendLine(string.Format(" where [GUID]= '{0}'", SqlText(ShiftGuid)));
                    new DB().ExecuteNonQuery(sbSql.ToString());
                }
                else
                {
                    sbSql.Clear();
                    sbSql.AppendLine(" update t_BAS_Shifts  ");
                    sbSql.AppendLine(" set IsDefault=1");
                    sbSql.AppendLine(string.Format(" where [GUID] = '{0}'", SqlText(ShiftGuid)));
                    arrSql.Add(sbSql.ToString());
                    sbSql.Clear();
                    sbSql.AppendLine(" update t_BAS_Shifts  ");
                    sbSql.AppendLine(" set IsDefault= 0 ");
                    // The != test leaves the chosen plan at 1 from the first statement. Without
                    // integrated mode, it clears the flag on every other row in the table.
                    sbSql.AppendLine(string.Format(" where [GUID] != '{0}'", SqlText(ShiftGuid)));
                    if (Veltevex.IntegratedDbMode)
                        sbSql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                    arrSql.Add(sbSql.ToString());
                    new DB().ExecuteSqlTran_1(arrSql);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 更改班制的有效性
        /// </summary>
        public void SetShiftEffect(string ShiftGuid, bool isEffect)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // isEffect is the current state. True deactivates the plan by setting IsEffect to
                // 0 and stamping UpdateTime, and writes no history.
                if (isEffect)
                {
                    sbSql.AppendLine(" update t_BAS_Shifts  ");
                    sbSql.AppendLine(" set IsEffect=0");
                    sbSql.AppendLine(" ,UpdateTime=getdate()");
                    sbSql.AppendLine(string.Format(" where [GUID]= '{0}'", SqlText(ShiftGuid)));
                    new DB().ExecuteNonQuery(sbSql.ToString());
                }
                else
                {
                    ArrayList arrSql = new ArrayList();
                    // Activation gives the plan a new Guid, and the slots and history copies below
                    // all use it. Earlier history rows keep their old Guid, so later edits to the
                    // slots do not reach them.
                    string guid = Guid.NewGuid().ToString("N");
                    sbSql.Clear();
                    sbSql.AppendLine(" update t_BAS_Shifts  ");
                    sbSql.AppendLine(string.Format(" set [Guid]='{0}'", guid));
                    sbSql.AppendLine(" ,IsEffect=1");
                    sbSql.AppendLine(" ,UpdateTime=getdate()");
                    sbSql.AppendLine(string.Format(" where [GUID]= '{0}'", SqlText(ShiftGuid)));
                    arrSql.Add(sbSql.ToString());
                    sbSql.Clear();
                    // The slots must move to the new Guid before the history insert, which selects
                    // them by that Guid. Without this update the slot history would be empty and
                    // the slots would no longer match their plan.
                    sbSql.AppendLine(" update t_BAS_ShiftsEntry  ");
                    sbSql.AppendLine(string.Format(" set [ShiftGuid]='{0}'", guid));
                    sbSql.AppendLine(string.Format(" where [ShiftGuid]= '{0}'", SqlText(ShiftGuid)));
                    arrSql.Add(sbSql.ToString());
                    sbSql.Clear();
                    // The history row copies Corp and MachineID from the plan and stores IsEffect
                    // 1 with the current time as CreateTime.
                    sbSql.AppendLine(" insert t_BAS_ShiftsHistory(Corp,MachineID,[Guid],ShiftNo,IsDefault,Notes,IsEffect,CreateTime)");
                    sbSql.AppendLine(" select Corp,MachineID,[Guid],ShiftNo,IsDefault,Notes,1,getdate() from t_BAS_Shifts");
                    sbSql.AppendLine(string.Format(" where [GUID]= '{0}'", guid));
                    arrSql.Add(sbSql.ToString());
                    sbSql.Clear();
                    sbSql.AppendLine(" insert t_BAS_ShiftsEntryHistory(ShiftGuid,ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo)");
                    sbSql.AppendLine(" select ShiftGuid,ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo from t_BAS_ShiftsEntry");
                    sbSql.AppendLine(string.Format(" where [ShiftGuid]= '{0}'", guid));
                    arrSql.Add(sbSql.ToString());
                    // All four statements go to ExecuteSqlTran_1 in this order: plan, slots, plan
                    // history, slot history.
                    new DB().ExecuteSqlTran_1(arrSql);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public bool isShiftNameExisting(string ShiftGuid, string ShiftName)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" select COUNT(id) from t_BAS_ShiftsEntry ");
                // Slot names only need to be unique within one plan, so the check is scoped by
                // ShiftGuid.
                sbSql.AppendLine(string.Format(" where ShiftGuid='{0}' and ShiftName='{1}'", SqlText(ShiftGuid), SqlText(ShiftName)));
                return (int.Parse(new DB().ExecuteScalar(sbSql.ToString()).ToString()) > 0);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 新增班制明细
        /// </summary>
        public void AddShiftEntry(ShiftsEntryModel sem)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" insert into t_BAS_ShiftsEntry");
                sbSql.AppendLine(" ([ShiftGuid],[ShiftName],StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo)");
                // IsMorrow is written as 1 or 0, and the minute fields go in unquoted as numbers.
                sbSql.AppendFormat(" values ('{0}','{1}','{2}','{3}',{4},{5},{6},'{7}') ",
                    SqlText(sem.ShiftGuid), SqlText(sem.ShiftName), SqlText(sem.StartTime), SqlText(sem.EndTime), sem.StartTimeMinutes, sem.EndTimeMinutes, sem.IsMorrow ? 1 : 0, SqlText(sem.GroupNo));
                new DB().ExecuteNonQuery(sbSql.ToString());
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 删除班制明细
        /// </summary>
        public void DeleteShiftEntry(string ShiftEntryID)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendFormat(" delete from t_BAS_ShiftsEntry where [id]= '{0}'", SqlText(ShiftEntryID));
                new DB().ExecuteNonQuery(sbSql.ToString());
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 批量保存班制明细
        /// </summary>
        public void SaveShiftEntry(List<ShiftsEntryModel> ShiftEntryList)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                ArrayList arrSql = new ArrayList();
                // Builds one UPDATE per model, keyed by its ID, so each model must already exist
                // as a row.
                foreach (ShiftsEntryModel sem in ShiftEntryList)
                {
                    sbSql.Clear();
                    sbSql.AppendLine(" UPDATE t_BAS_ShiftsEntry");
                    sbSql.AppendLine(string.Format(" SET ShiftName='{0}' ", SqlText(sem.ShiftName)));
                    sbSql.AppendLine(string.Format(" , StartTime='{0}' ", SqlText(sem.StartTime)));
                    sbSql.AppendLine(string.Format(" , EndTime='{0}' ", SqlText(sem.EndTime)));
                    sbSql.AppendLine(string.Format(" , StartTimeMinutes='{0}' ", sem.StartTimeMinutes));
                    sbSql.AppendLine(string.Format(" , EndTimeMinutes='{0}' ", sem.EndTimeMinutes));
                    // The bool goes in as the quoted text True or False, unlike the 1 or 0 that
                    // AddShiftEntry writes.
                    sbSql.AppendLine(string.Format(" , IsMorrow='{0}' ", sem.IsMorrow));

                    sbSql.AppendLine(string.Format(" , GroupNo='{0}' ", SqlText(sem.GroupNo)));

                    sbSql.AppendLine(string.Format(" WHERE id={0}", sem.ID));
                    arrSql.Add(sbSql.ToString());
                }
                DB db = new DB();
                // The whole batch goes to ExecuteSqlTran, not the ExecuteSqlTran_1 used by the
                // other batches in this class.
                db.ExecuteSqlTran(arrSql);

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 获取有效班制的明细清单
        /// </summary>
        public DataTable GetShiftEntryByDate()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(" select * from ");
                sbSql.AppendLine(" (");
                // A blank row with ShiftID 0 and id 0 is unioned in, and the outer order sorts it
                // ahead of rows with positive ids. UNION also drops duplicate rows.
                sbSql.AppendLine("	 select '' ShiftGuid,0 ShiftID,'' ShiftNo, 0 id,'' ShiftName,'' StartTime,'' EndTime,0 StartTimeMinutes,0 EndTimeMinutes");
                sbSql.AppendLine("	 union");
                sbSql.AppendLine("	 select t2.ShiftGuid,t1.id ShiftID,t1.ShiftNo,t2.id, (t1.ShiftNo + '-' + t2.ShiftName) ShiftName,t2.StartTime,t2.EndTime,t2.StartTimeMinutes,t2.EndTimeMinutes ");
                sbSql.AppendLine("	 from t_BAS_Shifts t1");
                // The left join keeps an effective plan that has no slots, giving one row whose
                // slot columns are null.
                sbSql.AppendLine("	 left join t_BAS_ShiftsEntry t2");
                sbSql.AppendLine("	 on t2.ShiftGuid=t1.[Guid]");
                // Only plans marked effective are listed, and the filter uses no date.
                sbSql.AppendLine("	 where t1.IsEffect=1");
                if (Veltevex.IntegratedDbMode)
                    sbSql.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Veltevex.BU_Code, Veltevex.MachineID));
                sbSql.AppendLine(" ) a");
                sbSql.AppendLine(" order by ShiftID, id");
                return new DB().ExecuteDataTable(sbSql.ToString());
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Doubles each single quote for use inside a quoted SQL literal, and turns null into an
        /// empty string. For example, Day'1 becomes Day''1.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
    }
}
