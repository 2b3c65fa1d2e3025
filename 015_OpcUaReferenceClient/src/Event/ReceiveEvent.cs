/*
 * Declares the callback signatures nested in ReceiveEvent. OpcuaSubscription raises its
 * data-change event through DataChangeEventHandler.
 */
using Opc.Ua.Reference.Client.Device;

namespace Opc.Ua.Reference.Client.Event
{
    /// <summary>
    /// 接收事件
    /// </summary>
    public class ReceiveEvent
    {
        /// <summary>
        /// OpcuaSubscription passes a one-element array, with the monitored item's display name as
        /// requestHandle.
        /// </summary>
        public delegate void DataChangeEventHandler(Device.Item[] values, object requestHandle);
        public delegate void DeviceActionEventArgs(object ActionEventArgs, object requestHandle);

        public delegate void DountdownEventArgs(object[] ActionEventArgs);
        public delegate void AsyncReadCompleteEventHandler(Device.Item[] ItemValues, object requestHandle);
        public delegate void AsyncWriteCompleteEventHandler(Device.Item[] ItemValues, object requestHandle);
    }
}
