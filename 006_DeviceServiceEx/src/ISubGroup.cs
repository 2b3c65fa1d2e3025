using System;
using DeviceServiceEx.Device;
using static DeviceServiceEx.NetWork.ReceiveEvent;

namespace DeviceServiceEx
{
    /// <summary>
    /// Subscription group. Unlike IOPCGroup it has no sync read or write, and pushes data through
    /// DataChanged.
    /// </summary>
    public interface ISubGroup:IDisposable
    {
        /// <summary>
        /// 组名
        /// </summary>
        string GroupName { get; set; }

        /// <summary>
        /// 设备组
        /// </summary>
        Group<Item> DeviceGroup { get; set; }

        /// <summary>
        /// 异步读取数据回调
        /// </summary>
        event AsyncReadCompleteEventHandler AsyncReadComplete;


        /// <summary>
        /// 异步写回调
        /// </summary>
        event AsyncWriteCompleteEventHandler AsyncWriteComplete;


        /// <summary>
        /// 数据变化回调
        /// </summary>
        event DataChangedEventHandler DataChanged;


        /// <summary>
        /// 异步写数据
        /// </summary>
        /// <param name="ItemValues">数据</param>
        void AsyncWrite(Item[] ItemValues, object requestHandle);


        /// <summary>
        /// 异步读取数据
        /// </summary>
        /// <param name="ItemValues">数据</param>
        void AsyncRead(Item[] ItemValues, object requestHandle);


        /// <summary>
        /// 重置组里的值
        /// </summary>
        bool ResetDeviceGroupValue();
    }
}
