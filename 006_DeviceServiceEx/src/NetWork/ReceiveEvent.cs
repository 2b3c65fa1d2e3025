/*
 * Serves only as a container for the callback delegate types used across the library. Other files
 * import them with using static, so the names appear unqualified. The read, write and data-change
 * delegates pass Item arrays along with an opaque requestHandle. The PLC delegates pass a
 * List<Item> or a loop-back string, the request's TransactionID and an int error value.
 */
using System;
using System.Collections.Generic;
using DeviceServiceEx.Device;


namespace DeviceServiceEx.NetWork
{
    /// <summary>
    /// Declares no fields or methods, only nested delegate types, and is never instantiated here.
    /// </summary>
    public class ReceiveEvent
    {
        /// <summary>
        /// 异步读取数据回调
        /// </summary>
        public delegate void AsyncReadCompleteEventHandler(Item[] ItemValues, object requestHandle);

        /// <summary>
        /// 异步写入数据回调
        /// </summary>
        public delegate void AsyncWriteCompleteEventHandler(Item[] ItemValues, object requestHandle);

        /// <summary>
        /// 数据变换
        /// </summary>
        public delegate void DataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values);

        /// <summary>
        /// 主动订阅数据回调
        /// </summary>
        public delegate void DataChangedEventHandler(Item[] ItemValues, object requestHandle);

        /// <summary>
        /// 设备动作回调
        /// </summary>
        public delegate void DeviceActionEventArgs(object ActionEventArgs);

        /// <summary>
        /// 倒计时回调
        /// </summary>
        public delegate void DountdownEventArgs(object[] ActionEventArgs);


        /// <summary>
        /// OPC广播
        /// </summary>
        public delegate void GlobalDataChangeEventHandler(int TransactionID, int GroupHandle, int NumItems, Array ClientHandles,
        Array ItemValues, Array Qualities, Array TimeStamps);

        /// <summary>
        /// PLC回复
        /// </summary>
        public delegate void PLCRespondHandler(object sender, List<Item> ItemValues, int TransactionID, int Errors);


        /// <summary>
        /// 回路检测
        /// </summary>
        public delegate void PLCloopBackHandler(object sender, string loopBackCurrent, int TransactionID, int Errors);

        /// <summary>
        /// OPC服务关闭
        /// </summary>
        public delegate void ServerShutDownArgs(string Reason);


        /// <summary>
        /// 服务器超时
        /// </summary>
        public delegate void ServerTimeoutArgs(bool Timeout);



    }
}
