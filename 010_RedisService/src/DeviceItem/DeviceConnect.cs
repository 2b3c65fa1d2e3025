namespace RedisService.DeviceItem
{
    /// <summary>
    /// 通讯连接配置文件
    /// </summary>
    public class DeviceConnect
    {
        /// <summary>
        /// 通讯组标识
        /// </summary>
        public int Key { get; set; }
        /// <summary>
        /// 通讯参数
        /// </summary>
        public DeviceParameter DeviceParameters { get; set; }
    }

    /// <summary>
    /// Which fields apply depends on Protocol: IP and Port are used for network links, PortName,
    /// BaudRate, Parity, DataBits and StopBits for serial links.
    /// </summary>
    public class DeviceParameter
    {
        /// <summary>
        /// 配置名称
        /// </summary>
        public string Name { get; set; } 
        /// <summary>
        /// PLC模式
        /// </summary>
        public int Model { get; set; }
        /// <summary>
        /// 协议类型：0x00串口，0x01网口
        /// </summary>
        public int Protocol { get; set; }
        /// <summary>
        /// PLC_IP地址
        /// </summary>
        public string IP { get; set; }
        /// <summary>
        /// 端口号
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// 站号
        /// </summary>
        public int StationNO { get; set; }
        /// <summary>
        /// COM口名称
        /// </summary>
        public string PortName { get; set; }
        /// <summary>
        /// 波特率
        /// </summary>
        public int BaudRate { get; set; }
        /// <summary>
        /// 校验
        /// </summary>
        public int Parity { get; set; }
        /// <summary>
        /// 数据位
        /// </summary>
        public int DataBits { get; set; }
        /// <summary>
        /// 停止位
        /// </summary>
        public int StopBits { get; set; }
        /// <summary>
        /// PLC厂家类型
        /// </summary>
        public int PlcModel { get; set; }
    }
}
