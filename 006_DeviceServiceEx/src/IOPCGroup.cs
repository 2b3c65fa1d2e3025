using System;
using DeviceServiceEx.Device;
using static DeviceServiceEx.NetWork.ReceiveEvent;

namespace DeviceServiceEx
{
    /// <summary>
    /// OPC group. The Sync calls return the items with their values filled in. The Async calls
    /// return at once and report through events carrying the same requestHandle.
    /// </summary>
    public interface IOPCGroup : IDisposable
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
        /// 同步写数据
        /// </summary>
        /// <param name="ItemValues">数据</param>
        Item[] SyncWrite(Item[] ItemValues);


        /// <summary>
        /// 同步读取数据
        /// </summary>
        Item[] SyncRead(Item[] ItemValues);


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
        /// PLC回复设置默认值
        /// </summary>
        void Refresh();

        /// <summary>
        /// The requestHandle is passed back in the callback that the refresh raises.
        /// </summary>
        void Refresh(object requestHandle);


        /// <summary>
        /// 重置组里的值
        /// </summary>
        bool ResetDeviceGroupValue();
    }
}
