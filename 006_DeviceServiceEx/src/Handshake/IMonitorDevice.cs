using System;
using static DeviceServiceEx.NetWork.ReceiveEvent;

namespace DeviceServiceEx.Handshake
{
    /// <summary>
    /// 监听设备
    /// </summary>
    public interface IMonitorDevice:IDisposable
    {


        /// <summary>
        /// 监听脉冲动作完成回调
        /// </summary>
        event DeviceActionEventArgs DeviceActionComplete;


        /// <summary>
        /// 值
        /// </summary>

        bool DeviceValue { get; set; }

    }
}
