using System.Collections.Concurrent;
using MIMETIA.Interface;

namespace MIMETIA.Mitsubishi_Q
{
    /// <summary>
    /// Settings for one controller, filled from the Device element in SubView.xml whose DeviceNo
    /// matches; attributes absent from that element keep their previous values.
    /// </summary>
    public class QDevice : ISubDevice
    {
        /// <summary>
        /// 远程IP
        /// </summary>
        public string RemoteIP { get; set; }
        /// <summary>
        /// 远程端口号
        /// </summary>
        public int RemotePort { get; set; }
        /// <summary>
        /// 站号
        /// </summary>
        public int StationNo { get; set; }
        /// <summary>
        /// 操作标志
        /// </summary>
        public bool[] OperationFlag { get; set; }
        /// <summary>
        /// 时间戳
        /// </summary>
        public long Timestamp { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 设备类型
        /// </summary>
        public int DeviceType { get; set; }
        /// <summary>
        /// 设备编号
        /// </summary>
        public byte DeviceNo { get; set; }
        /// <summary>
        /// 采集属性列表
        /// </summary>
        public ConcurrentBag<ISubNode> SubItems { get; set; }
        /// <summary>
        /// 系统属性列表
        /// </summary>
        public ConcurrentBag<ISubNode> SystemItems { get; set; }
    }
}
