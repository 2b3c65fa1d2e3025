/*
 * Reads interface log rows by passing an InterfaceLogModel filter to a D_InterfaceLog held for the
 * life of the object, rethrowing any failure.
 */
using FormSystem.DAL;
using FormSystem.Model;
using System.Data;
namespace FormSystem.BLL
{
    /// <summary>
    /// InterfaceLog
    /// 接口日志表
    /// </summary>
    public class B_InterfaceLog
    {
        /// <summary>
        /// One data-layer instance serves every query made through this object.
        /// </summary>
        private D_InterfaceLog dm = new D_InterfaceLog();

        /// <summary>
        /// 读取接口日志
        /// </summary>
        /// <param name="interfaceLogModel"></param>
        /// <returns></returns>
        public DataTable GetInterfaceLog(InterfaceLogModel interfaceLogModel)
        {
            try
            {                
               return dm.GetInterfaceLog(interfaceLogModel);
            }
            catch
            {
                throw;
            }
        }
    }
}
