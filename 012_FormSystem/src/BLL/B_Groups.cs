/*
 * Forwards group reads, existence and deletability checks, adds and deletes to one D_Groups kept
 * in the dm field, rethrowing any exception unchanged. The checks and the writes are separate
 * calls, so the caller orders them, for example isGroupExisting before AddGroups.
 */
using System.Data;
using FormSystem.DAL;
using FormSystem.Model;
namespace FormSystem.BLL
{
	/// <summary>
	/// Groups_BLL  
	/// 班组信息表  
	/// </summary> 
	internal class B_Groups
	{
        /// <summary>
        /// Created with each B_Groups instance and reused by every method, so all calls through one
        /// B_Groups share a single D_Groups.
        /// </summary>
        private D_Groups dm = new D_Groups();

        /// <summary>
        /// 读取班组
        /// </summary>
        /// <returns></returns>
        public DataTable GetGroups()
        {
            try
            {
                return dm.GetGroups();
            }
            catch { throw; }
        }

        /// <summary>
        /// 判断班组编码是否存在
        /// </summary>
        /// <param name="GroupNo"></param>
        /// <returns></returns>
        public bool isGroupExisting(string GroupNo)
        {
            try
            {
                return dm.isGroupExisting(GroupNo);
            }
            catch { throw; }
        }

        /// <summary>
        /// 新增班组
        /// </summary>
        /// <param name="GroupModel"></param>
        public void AddGroups(GroupsModel gm)
        {
            try
            {
                // AddGroups does not call isGroupExisting itself.
                dm.AddGroups(gm);
            }
            catch { throw; }
        }

        /// <summary>
        /// 班组能否删除
        /// </summary>
        /// <param name="groupNO"></param>
        /// <returns></returns>
        public bool CanBeDeleteGroups(string GroupNo)
        {
            try
            {
                return dm.CanBeDeleteGroups(GroupNo);
            }
            catch { throw; }
        }

        /// <summary>
        /// 删除班组
        /// </summary>
        /// <param name="groupNO"></param>
        public void DeleteGroups(string GroupNo)
        {
            try
            {
                // Deletes by group number; CanBeDeleteGroups is not consulted here.
                dm.DeleteGroups(GroupNo);
            }
            catch { throw; }
        }
    }
}
