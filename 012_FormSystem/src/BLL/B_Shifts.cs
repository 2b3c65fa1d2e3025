/*
 * Manages shifts and their entries by forwarding every call to one D_Shifts kept in the dm field
 * and rethrowing any failure unchanged. Some calls address a shift by ShiftNo (the existence and
 * deletability checks), while others use ShiftGuid (entries, delete, and the default and effect
 * flags), so a caller that checks and then deletes needs both keys. Checks such as isShiftExisting
 * and isShiftNameExisting are separate from the add and save calls, which do not run them.
 */
using System.Data;
using FormSystem.DAL;
using FormSystem.Model;

namespace FormSystem.BLL
{
    /// <summary>
    /// Shift 班次BLL
    /// </summary>
    public class B_Shifts
    {
        /// <summary>
        /// Created with the B_Shifts instance and reused by every method.
        /// </summary>
        private D_Shifts dm = new D_Shifts();

        /// <summary>
        /// 读取班次
        /// </summary>
        /// <returns></returns>
        public DataTable GetShifts()
        {
            try
            {
                return dm.GetShifts();
            }
            catch { throw; }
        }

        /// <summary>
        /// 根据ShiftGuid读取班次Entry
        /// </summary>
        /// <param name="ShiftGuid"></param>
        /// <returns></returns>
        public DataTable GetShiftEntry(string ShiftGuid)
        {
            try
            {
                return dm.GetShiftEntry(ShiftGuid);
            }
            catch { throw; }
        }

        /// <summary>
        /// 判断班次编码是否存在
        /// </summary>
        /// <param name="ShiftNo"></param>
        /// <returns></returns>
        public bool isShiftExisting(string ShiftNo)
        {
            try
            {
                return dm.isShiftExisting(ShiftNo);
            }
            catch { throw; }
        }

        /// <summary>
        /// 新增班次
        /// </summary>
        /// <param name="Shift"></param>
        public void AddShifts(ShiftsModel sm)
        {
            try
            {
                // Adds the shift without calling isShiftExisting; a caller that needs the check
                // runs it first.
                dm.AddShifts(sm);
            }
            catch { throw; }
        }

        /// <summary>
        /// 班次能否删除
        /// </summary>
        /// <param name="groupNO"></param>
        /// <returns></returns>
        public bool CanBeDeleteShifts(string ShiftNo)
        {
            try
            {
                // Deletability is checked by ShiftNo, while DeleteShifts takes a ShiftGuid.
                return dm.CanBeDeleteShifts(ShiftNo);
            }
            catch { throw; }
        }

        /// <summary>
        /// 删除班次
        /// </summary>
        /// <param name="groupNO"></param>
        public void DeleteShifts(string ShiftGuid)
        {
            try
            {
                // Removes the shift by its guid, with no CanBeDeleteShifts check of its own.
                dm.DeleteShifts(ShiftGuid);
            }
            catch { throw; }
        }

        /// <summary>
        /// 设置默认班次
        /// </summary>
        /// <param name="ShiftGuid"></param>
        /// <param name="isDefault"></param>
        public void SetShiftDefault(string ShiftGuid, bool isDefault)
        {
            try
            {
                // The flag is written as given; any effect on the default flags of other shifts
                // lies in the data layer.
                dm.SetShiftDefault(ShiftGuid, isDefault);
            }
            catch { throw; }
        }

        /// <summary>
        /// 设置是否生效
        /// </summary>
        /// <param name="ShiftGuid"></param>
        /// <param name="isEffect"></param>
        public void SetShiftEffect(string ShiftGuid, bool isEffect)
        {
            try
            {
                dm.SetShiftEffect(ShiftGuid, isEffect);
            }
            catch { throw; }
        }

        /// <summary>
        /// 判断班次名称是否在列表存在
        /// </summary>
        /// <param name="ShiftGuid"></param>
        /// <param name="ShiftName"></param>
        /// <returns></returns>
        public bool isShiftNameExisting(string ShiftGuid, string ShiftName)
        {
            try
            {
                // Both the guid and the name go to the data layer, which decides what counts as a
                // match.
                return dm.isShiftNameExisting(ShiftGuid, ShiftName);
            }
            catch { throw; }
        }

        /// <summary>
        /// 新增班次
        /// </summary>
        /// <param name="sem"></param>
        public void AddShiftEntry(ShiftsEntryModel sem)
        {
            try
            {
                // AddShiftEntry does not call isShiftNameExisting itself.
                dm.AddShiftEntry(sem);
            }
            catch { throw; }
        }

        /// <summary>
        /// 删除班次
        /// </summary>
        /// <param name="ShiftEntryID"></param>
        public void DeleteShiftEntry(string ShiftEntryID)
        {
            try
            {
                dm.DeleteShiftEntry(ShiftEntryID);
            }
            catch { throw; }
        }

        /// <summary>
        /// 批量保存修改
        /// </summary>
        /// <param name="ShiftEntryList"></param>
        public void SaveShiftEntry(System.Collections.Generic.List<ShiftsEntryModel> ShiftEntryList)
        {
            try
            {
                // The whole list goes to the data layer in one call; an empty list is forwarded as
                // it is.
                dm.SaveShiftEntry(ShiftEntryList);
            }
            catch { throw; }
        }
        
        /// <summary>
        /// 根据日期生成班次
        /// </summary>
        /// <returns></returns>
        public DataTable GetShiftEntryByDate()
        {
            try
            {
                // B_Rpt_WeighingRecord has a method of the same name backed by its own data class.
                return dm.GetShiftEntryByDate();
            }
            catch { throw; }
        }



    }
}
