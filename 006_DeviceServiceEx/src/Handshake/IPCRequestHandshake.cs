using System;
using static DeviceServiceEx.NetWork.ReceiveEvent;

namespace DeviceServiceEx.Handshake
{
    /// <summary>
    /// PC请求
    /// </summary>
    public interface IPCRequestHandshake:IDisposable
    {


        /// <summary>
        /// 握手值
        /// </summary>
         object Handshake { get; set; }


         /// <summary>
         /// 动作完成
         /// </summary>
         event DeviceActionEventArgs DeviceActionComplete;


       /// <summary>
        /// 设备动作
        /// </summary>
         void DeviceAction();


        /// <summary>
        /// 恢复默认值
        /// </summary>
         void Refresh();
      
    }
}
