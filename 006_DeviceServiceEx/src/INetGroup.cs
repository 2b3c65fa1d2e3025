using DeviceServiceEx.Device;
using static DeviceServiceEx.NetWork.ReceiveEvent;

namespace DeviceServiceEx
{
    /// <summary>
    /// Contract for a network group that reads and writes contiguous bit or word ranges starting at
    /// one item. Each call returns at once and reports through the matching event.
    /// </summary>
    public interface INetGroup
    {
        Group<Item> DeviceGroup { get; set; }

        /// <summary>
        /// 连续读取PLC位设备数据回调
        /// </summary>
        event PLCRespondHandler ReadSeriesBitDataComplete;

        /// <summary>
        /// 连续读取PLC字设备数据回调
        /// </summary>
        event PLCRespondHandler ReadSeriesByteDataComplete;

         /// <summary>
        /// 连续写PLC位设备数据回调
        /// </summary>
        event PLCRespondHandler WriteSeriesBitDataComplete;

        /// <summary>
        /// 连续写PLC字设备数据回调
        /// </summary>
        event PLCRespondHandler WriteSeriesByteDataComplete;

        /// <summary>
        /// PLC回环检测回调
        /// </summary>
        event PLCloopBackHandler LoopBackComplete;


        /// <summary>
        /// 连续读取PLC位设备数据
        /// </summary>
        /// <param name="StartItem">设备起始位置</param>
        /// <param name="TransactionID">事物号</param>
        void ReadSeriesBit(Item StartItem, int TransactionID);

        /// <summary>
        /// 连续读取PLC字设备数据
        /// </summary>
        /// <param name="StartItem">设备起始位置</param>
        /// <param name="TransactionID">事物号</param>
        void ReadSeriesByte(Item StartItem, int TransactionID);

        /// <summary>
        /// 连续写PLC位设备数据
        /// </summary>
        /// <param name="StartItem">起始设备位置</param>
        /// <param name="ItemValues">写入的值</param>
        /// <param name="TransactionID">事物号</param>
        void WriteSeriesBit(Item StartItem, bool[] ItemValues, int TransactionID);

        /// <summary>
        /// 连续写PLC字设备数据
        /// </summary>
        /// <param name="StartItem">起始设备位置</param>
        /// <param name="ItemValues">写入的值</param>
        /// <param name="TransactionID">事物号</param>
        void WriteSeriesByte(Item StartItem, string[] ItemValues, int TransactionID);

        /// <summary>
        /// 回环检测
        /// </summary>
        /// <param name="loopBackCurrent">需要回环检测的值</param>
        /// <param name="TransactionID">事物号</param>
        void LoopBack(string loopBackCurrent, int TransactionID); 
      
    }
    

    
}
