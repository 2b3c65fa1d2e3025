using System.Collections.Generic;
using static DeviceServiceEx.NetWork.ReceiveEvent;
using DeviceServiceEx.Device;

namespace DeviceServiceEx.SpecialGroups
{
    /// <summary>
    /// PLC蚂蚁网络通讯 
    /// </summary>
    public interface INetFatekGroup
    {
        //读取PLC设备数据 回调
        event PLCRespondHandler ReadRandomDataComplete;
        //写入PLC设备数据 回调
        event PLCRespondHandler WriteRandomDataComplete;

        /// <summary>
        /// 发送PLC命令
        /// </summary>
        /// <param name="ItemValues">设备项</param>
        /// <param name="TransactionID">事物号</param>
        void ReadRandom(List<Item> ItemValues, int TransactionID);
        /// <summary>
        /// Writes the values already stored on each item, and the result arrives through
        /// WriteRandomDataComplete with the same TransactionID.
        /// </summary>
        void WriteRandom(List<Item> ItemValues, int TransactionID);
    }
}
