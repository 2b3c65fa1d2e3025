/*
 * Reads and writes shift headers (t_BAS_Shifts) and their time-slot entries (t_BAS_ShiftsEntry) by
 * building SQL text and passing it to DB. String arguments go through SqlText before being placed
 * inside a quoted literal. When Common.Veltevex.IntegratedDbMode is on, the header listing,
 * lookup, insert and default-clearing statements are narrowed to the current Corp and MachineID.
 * Entries hang off a header through ShiftGuid, so SetShiftEffect, which re-keys a header to a new
 * GUID, also moves its entries and snapshots both into the history tables. CanBeDeleteShifts reads
 * that history, so a shift that was ever made effective reports as not deletable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FormSystem.Model;
using System.Data;
using FormSystem.dbHelper;

namespace FormSystem.DAL
{
    /// <summary>
    /// 班次管理
    /// </summary>
    public class D_Shifts
    {
        /// <summary>
        /// Shared instance used only by GetShifts and GetShiftEntry; the other methods create their
        /// own DB per call, and SaveShiftEntry's local variable named db hides this field.
        /// </summary>
        private DB db = new DB();

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' SQL literal, e.g. 8 o'clock
        /// becomes 8 o''clock. A null value stays null, and string.Format writes null as nothing,
        /// so a null argument ends up as the empty literal ''. Non-string values are converted with
        /// ToString first.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 获取班次
        /// </summary>
        /// <returns></returns>
        public DataTable GetShifts()
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine(" select id,[Guid],ShiftNo,IsDefault,Notes,IsEffect ");
                // CONVERT style 120 renders the timestamps as 'yyyy-mm-dd hh:mi:ss' text, so
                // CreateTime and UpdateTime come back as strings rather than dates.
                sql.AppendLine(" ,Convert(nvarchar(50),CreateTime,120) CreateTime ,Convert(nvarchar(50),UpdateTime,120) UpdateTime");
                sql.AppendLine(" from t_BAS_Shifts");
                // Only rows whose Corp and MachineID match the current BU_Code and MachineID are
                // returned in integrated mode; otherwise every row is.
                if (Common.Veltevex.IntegratedDbMode)
                {
                    sql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", Common.Veltevex.BU_Code, Common.Veltevex.MachineID));
                }
                sql.AppendLine(" order by id ");
                return db.ExecuteDataTable(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取班次明细
        /// </summary>
        /// <returns></returns>
        public DataTable GetShiftEntry(string ShiftGuid)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine(" select [id],[ShiftGuid],[ShiftName]");
                // ISNULL turns missing minute values into 0, so callers always get a number in
                // StartTimeMinutes and EndTimeMinutes; StartTime and EndTime are passed through as
                // stored.
                sql.AppendLine(" ,StartTime,EndTime,ISNULL(StartTimeMinutes,0) StartTimeMinutes, ISNULL(EndTimeMinutes,0) EndTimeMinutes");
                sql.AppendLine(" ,IsMorrow,[GroupNo]");
                sql.AppendLine(" from [t_BAS_ShiftsEntry]");
                // Entries carry no Corp or MachineID filter; the ShiftGuid alone scopes them to
                // one header.
                sql.AppendLine(string.Format(" where ShiftGuid='{0}'", SqlText(ShiftGuid)));
                sql.AppendLine(" order by id ");
                return db.ExecuteDataTable(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 班次编码是否存在
        /// </summary>
        /// <param name="ShiftNo"></param>
        /// <returns></returns>
        public bool isShiftExisting(string ShiftNo)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                // COUNT always yields one row, so ExecuteScalar has a value to parse; any count
                // above zero means the ShiftNo is taken, within the current Corp and MachineID in
                // integrated mode.
                sql.AppendLine(" select COUNT(id) from t_BAS_Shifts ");
                sql.AppendLine(string.Format(" where ShiftNo='{0}'", SqlText(ShiftNo)));
                if (Common.Veltevex.IntegratedDbMode)
                {
                    sql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Veltevex.BU_Code, Common.Veltevex.MachineID));
                }
                DB sqlDB = new DB();
                return int.Parse(sqlDB.ExecuteScalar(sql.ToString()).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 新增班次
        /// </summary>
        /// <param name="sm"></param>
        public void AddShifts(ShiftsModel sm)
        {
            try
            {
                // Format "N" yields the 32 hex digits with no hyphens, the same form
                // SetShiftEffect uses when it re-keys a shift.
                string ShiftGUID = System.Guid.NewGuid().ToString("N");
                StringBuilder sql = new StringBuilder();
                // IsDefault, IsEffect and the timestamps are not named in either insert, so the
                // table supplies them. Integrated mode also stamps the row with the current Corp
                // and MachineID so the filtered queries in this class find it.
                if (!Common.Veltevex.IntegratedDbMode)
                {
                    sql.AppendFormat("insert into t_BAS_Shifts ([Guid],[ShiftNo],Notes) values ('{0}','{1}','{2}') ",
                        ShiftGUID, SqlText(sm.ShiftNo), SqlText(sm.Notes));
                }
                else
                {
                    sql.AppendFormat("insert into t_BAS_Shifts ([Guid],[ShiftNo],Notes,[Corp],[MachineID]) values ('{0}','{1}','{2}','{3}',{4}) ",
                        ShiftGUID, SqlText(sm.ShiftNo), SqlText(sm.Notes), Common.Veltevex.BU_Code, Common.Veltevex.MachineID);
                }
                DB sqlDB = new DB();
                sqlDB.ExecuteNonQuery(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 班次是否可删除
        /// </summary>
        /// <param name="ShiftNo"></param>
        /// <returns></returns>
        public bool CanBeDeleteShifts(string ShiftNo)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                // Looks in t_BAS_ShiftsHistory, which SetShiftEffect fills when a shift is made
                // effective; the result is true only when no history row carries this ShiftNo, so
                // a shift that was ever activated is reported as not deletable.
                sql.AppendLine("select COUNT(id) from t_BAS_ShiftsHistory where ShiftNo='" + SqlText(ShiftNo) + "'");
                if (Common.Veltevex.IntegratedDbMode)
                {
                    sql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Veltevex.BU_Code, Common.Veltevex.MachineID));
                }
                DB sqlDB = new DB();
                return int.Parse(sqlDB.ExecuteScalar(sql.ToString()).ToString()) <= 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除班次
        /// </summary>
        public void DeleteShifts(string ShiftGuid)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                // Removes only the header row matched by GUID and does not call CanBeDeleteShifts
                // itself.
                sql.AppendFormat(" delete from t_BAS_Shifts where [GUID]= '{0}'", SqlText(ShiftGuid));
                DB sqlDB = new DB();
                sqlDB.ExecuteNonQuery(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 设置班次默认
        /// </summary>
        public void SetShiftDefault(string ShiftGuid, bool isDefault)
        {
            try
            {
                System.Collections.ArrayList List = new System.Collections.ArrayList();
                StringBuilder sql = new StringBuilder();

                // isDefault is the shift's current flag, so the call toggles it. True clears the
                // flag on this shift. False makes this shift the default and clears the flag on
                // every other row (in integrated mode, every other row of this machine).
                if (isDefault)
                {
                    sql.AppendLine(" update t_BAS_Shifts  ");
                    sql.AppendLine(" set IsDefault=0");
                    sql.AppendLine(string.Format(" where [GUID]= '{0}'", SqlText(ShiftGuid)));
                    DB sqlDB = new DB();
                    sqlDB.ExecuteNonQuery(sql.ToString());
                }
                else
                {
                    sql.Clear();
                    sql.AppendLine(" update t_BAS_Shifts  ");
                    sql.AppendLine(" set IsDefault=1");
                    sql.AppendLine(string.Format(" where [GUID] = '{0}'", SqlText(ShiftGuid)));
                    List.Add(sql.ToString());

                    sql.Clear();
                    sql.AppendLine(" update t_BAS_Shifts  ");
                    sql.AppendLine(" set IsDefault= 0 ");
                    // The != excludes the chosen shift, so the flag set by the first statement
                    // survives; e.g. with shifts A, B and C and B chosen, B gets 1 while A and C
                    // get 0.
                    sql.AppendLine(string.Format(" where [GUID] != '{0}'", SqlText(ShiftGuid)));
                    if (Common.Veltevex.IntegratedDbMode)
                    {
                        sql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Veltevex.BU_Code, Common.Veltevex.MachineID));
                    }
                    List.Add(sql.ToString());

                    DB sqlDB = new DB();
                    sqlDB.ExecuteSqlTran_1(List);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 设置班次生效
        /// </summary>
        public void SetShiftEffect(string ShiftGuid, bool isEffect)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                // As in SetShiftDefault, the flag is the shift's current state: true deactivates
                // it (IsEffect 0 and a new UpdateTime), false activates it through the four
                // statements below.
                if (isEffect)
                {
                    sql.AppendLine(" update t_BAS_Shifts  ");
                    sql.AppendLine(" set IsEffect=0");
                    sql.AppendLine(" ,UpdateTime=getdate()");
                    sql.AppendLine(string.Format(" where [GUID]= '{0}'", SqlText(ShiftGuid)));
                    DB sqlDB = new DB();
                    sqlDB.ExecuteNonQuery(sql.ToString());
                }
                else
                {
                    System.Collections.ArrayList List = new System.Collections.ArrayList();
                    // Activation gives the shift a fresh GUID each time, so every activation is
                    // stored under its own key in the history tables.
                    string newShiftGuid = System.Guid.NewGuid().ToString("N");
                    sql.Clear();
                    sql.AppendLine(" update t_BAS_Shifts  ");
                    sql.AppendLine(string.Format(" set [Guid]='{0}'", newShiftGuid));
                    sql.AppendLine(" ,IsEffect=1");
                    sql.AppendLine(" ,UpdateTime=getdate()");
                    sql.AppendLine(string.Format(" where [GUID]= '{0}'", SqlText(ShiftGuid)));
                    List.Add(sql.ToString());

                    sql.Clear();
                    sql.AppendLine(" update t_BAS_ShiftsEntry  ");
                    // Entries must follow the header to the new GUID, otherwise GetShiftEntry and
                    // GetShiftEntryByDate would no longer find them under the header.
                    sql.AppendLine(string.Format(" set [ShiftGuid]='{0}'", newShiftGuid));
                    sql.AppendLine(string.Format(" where [ShiftGuid]= '{0}'", SqlText(ShiftGuid)));
                    List.Add(sql.ToString());

                    sql.Clear();
                    // The history copies select by newShiftGuid, so they only find rows once the
                    // two updates above have run, and the list keeps that order. IsEffect is
                    // written as 1 and CreateTime as the current time, whatever the source row
                    // holds.
                    sql.AppendLine(" insert t_BAS_ShiftsHistory(Corp,MachineID,[Guid],ShiftNo,IsDefault,Notes,IsEffect,CreateTime)");
                    sql.AppendLine(" select Corp,MachineID,[Guid],ShiftNo,IsDefault,Notes,1,getdate() from t_BAS_Shifts");
                    sql.AppendLine(string.Format(" where [GUID]= '{0}'", newShiftGuid));
                    List.Add(sql.ToString());

                    sql.Clear();
                    // Copies every entry now keyed by the new GUID, pairing them with the header
                    // snapshot written just before.
                    sql.AppendLine(" insert t_BAS_ShiftsEntryHistory(ShiftGuid,ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo)");
                    sql.AppendLine(" select ShiftGuid,ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo from t_BAS_ShiftsEntry");
                    sql.AppendLine(string.Format(" where [ShiftGuid]= '{0}'", newShiftGuid));
                    List.Add(sql.ToString());

                    DB sqlDB = new DB();
                    sqlDB.ExecuteSqlTran_1(List);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 班次名称是否存在
        /// </summary>
        /// <returns></returns>
        public bool isShiftNameExisting(string ShiftGuid, string ShiftName)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine(" select COUNT(id) from t_BAS_ShiftsEntry ");
                // Scoped to one shift's entries, so the same ShiftName may appear under different
                // shifts.
                sql.AppendLine(string.Format(" where ShiftGuid='{0}' and ShiftName='{1}'", SqlText(ShiftGuid), SqlText(ShiftName)));
                DB sqlDB = new DB();
                return int.Parse(sqlDB.ExecuteScalar(sql.ToString()).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 新增班次明细
        /// </summary>
        /// <param name="sem"></param>
        public void AddShiftEntry(ShiftsEntryModel sem)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine(" insert into t_BAS_ShiftsEntry");
                sql.AppendLine(" ([ShiftGuid],[ShiftName],StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo)");
                // IsMorrow is written as 1 or 0 and the minute counts as bare numbers, while the
                // text fields are quoted.
                sql.AppendFormat(" values ('{0}','{1}','{2}','{3}',{4},{5},{6},'{7}') ",
                    SqlText(sem.ShiftGuid), SqlText(sem.ShiftName), SqlText(sem.StartTime), SqlText(sem.EndTime), sem.StartTimeMinutes, sem.EndTimeMinutes, sem.IsMorrow ? 1 : 0, SqlText(sem.GroupNo));
                DB sqlDB = new DB();
                sqlDB.ExecuteNonQuery(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除班次明细
        /// </summary>
        public void DeleteShiftEntry(string ShiftEntryID)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendFormat(" delete from t_BAS_ShiftsEntry where [id]= '{0}'", SqlText(ShiftEntryID));
                DB sqlDB = new DB();
                sqlDB.ExecuteNonQuery(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存班次明细
        /// </summary>
        /// <param name="ShiftEntryList"></param>
        public void SaveShiftEntry(List<ShiftsEntryModel> ShiftEntryList)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                System.Collections.ArrayList List = new System.Collections.ArrayList();
                // One UPDATE per entry, keyed by its ID; an empty list gives an empty batch. Here
                // the minute values and IsMorrow go in as quoted text, IsMorrow as the bool's
                // ToString, leaving SQL Server to convert them to the column types.
                foreach (ShiftsEntryModel sm in ShiftEntryList)
                {
                    sql.Clear();
                    sql.AppendLine(" UPDATE t_BAS_ShiftsEntry");
                    sql.AppendLine(string.Format(" SET ShiftName='{0}' ", SqlText(sm.ShiftName)));
                    sql.AppendLine(string.Format(" , StartTime='{0}' ", SqlText(sm.StartTime)));
                    sql.AppendLine(string.Format(" , EndTime='{0}' ", SqlText(sm.EndTime)));
                    sql.AppendLine(string.Format(" , StartTimeMinutes='{0}' ", sm.StartTimeMinutes));
                    sql.AppendLine(string.Format(" , EndTimeMinutes='{0}' ", sm.EndTimeMinutes));
                    sql.AppendLine(string.Format(" , IsMorrow='{0}' ", sm.IsMorrow));
                    sql.AppendLine(string.Format(" , GroupNo='{0}' ", SqlText(sm.GroupNo)));
                    sql.AppendLine(string.Format(" WHERE id={0}", sm.ID));
                    List.Add(sql.ToString());
                }

                DB db = new DB();
                db.ExecuteSqlTran(List);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取生效班次的明细
        /// </summary>
        /// <returns></returns>
        public DataTable GetShiftEntryByDate()
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                // A single blank row of empty strings and zeros is unioned with the real data,
                // giving callers an empty first choice; UNION also drops duplicate rows. With
                // ShiftID 0 it sorts ahead of any shift with a positive id.
                sql.AppendLine(" select * from ");
                sql.AppendLine(" (");
                sql.AppendLine("	 select '' ShiftGuid,0 ShiftID,'' ShiftNo, 0 id,'' ShiftName,'' StartTime,'' EndTime,0 StartTimeMinutes,0 EndTimeMinutes");
                sql.AppendLine("	 union");
                sql.AppendLine("	 select t2.ShiftGuid,t1.id ShiftID,t1.ShiftNo,t2.id, (t1.ShiftNo + '-' + t2.ShiftName) ShiftName,t2.StartTime,t2.EndTime,t2.StartTimeMinutes,t2.EndTimeMinutes ");
                sql.AppendLine("	 from t_BAS_Shifts t1");
                // The left join keeps an effective shift that has no entries, as one row whose
                // entry columns are null. Rows are chosen by IsEffect only; no date is involved.
                sql.AppendLine("	 left join t_BAS_ShiftsEntry t2");
                sql.AppendLine("	 on t2.ShiftGuid=t1.[Guid]");
                sql.AppendLine("	 where t1.IsEffect=1");
                if (Common.Veltevex.IntegratedDbMode)
                {
                    // Appended inside the subquery, before ") a", so the condition joins the where
                    // clause on t1.
                    sql.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Common.Veltevex.BU_Code, Common.Veltevex.MachineID));
                }
                sql.AppendLine(" ) a");
                sql.AppendLine(" order by ShiftID, id");
                DB sqlDB = new DB();
                return sqlDB.ExecuteDataTable(sql.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
