using System;
using DeviceServiceEx.Device;
using static DeviceServiceEx.NetWork.ReceiveEvent;

namespace DeviceServiceEx.Handshake
{
    /// <summary>
    /// PLC请求握手协议 接口
    /// </summary>
    public interface IPLCRepuestHandshake : IDisposable
    {
   
        /// <summary>
        /// Start and Request are the PLC-side pulses. The GetStartOFF and GetRequestOFF calls clear
        /// them, and the matching OFF events report that the clear has finished.
        /// </summary>
        bool Start { get; set; }

        bool Request { get; set; }

        /// <summary>
        /// 动作完成回调
        /// </summary>
        event DeviceActionEventArgs DeviceActionComplete;   

        /// <summary>
        /// 请求脉冲关闭回调
        /// </summary>
        event DeviceActionEventArgs RequestOFFComplete;

        /// <summary>
        /// 开始脉冲关闭回调
        /// </summary>
        event DeviceActionEventArgs StartOFFComplete;

        /// <summary>
        /// 接收脉冲开启回调
        /// </summary>
        event DeviceActionEventArgs ReceiveONComplete;

        /// <summary>
        /// 接收脉冲关闭回调
        /// </summary>
        event DeviceActionEventArgs ReceiveOFFComplete;




        /// <summary>
        /// 关闭请求
        /// </summary>
        void GetRequestOFF();


        /// <summary>
        /// 关闭开始信号
        /// </summary>
        void GetStartOFF();


        /// <summary>
        /// 开启读取
        /// </summary>
        void ReceiveON();


        /// <summary>
        /// 关闭读取
        /// </summary>
        void ReceiveOFF();


        /// <summary>
        /// 恢复默认值
        /// </summary>
        void Refresh();
    }
}
