using System.Collections.Generic;

namespace RedisService.DeviceItem
{
    /// <summary>
    /// 获取数据服务
    /// </summary>
    public class DeviceService
    {
        /// <summary>
        /// Redis数据库索引
        /// </summary>
        public int DBIndex { get; set; }
        /// <summary>
        /// Redis服务器内存中显示名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Redis服务器IP地址
        /// </summary>
        public string IP { get; set; } 
        /// <summary>
        /// 群组集合
        /// </summary>
        public List<Group> Groups { get; set; }
    } 
    /// <summary>
    /// 群组
    /// </summary>
    public class Group
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 设备个数
        /// </summary>
        public int Num { get; set; }
        /// <summary>
        /// 设备集合
        /// </summary>
        public List<Device> Devices { get; set; }
    }
    /// <summary>
    /// 设备
    /// </summary>
    public class Device
    {
        /// <summary>
        /// 设备名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 索引Key
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 客户端的句柄
        /// </summary>
        public int ClientHandle { get; set; }
        /// <summary>
        /// 开启后实时刷新，不开启等待值更改后刷新（对于系统从变量，开启才会自动读取高频表最新值）
        /// </summary>
        public bool RealTime { get; set; }
        /// <summary>
        /// 保留小数点位数，默认不处理
        /// </summary>
        public int DecimalDigit { get; set; }
        /// <summary>
        /// 系统从变量标识
        /// </summary>
        public bool SystemFlag { get; set; }
        /// <summary>
        /// 数据类型>0x01.Bit/0x02.Short/0x03.UShort/0x04.Int/0x05.UInt/0x06.Long/0x07.ULong/0x08.Float/0x09.Double/0x10.Date/0x11.String
        /// </summary>
        public int DataType { get; set; }
        /// <summary>
        /// PLC地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 通讯组标识
        /// </summary>
        public string ComCode { get; set; }
        /// <summary>
        /// 通讯组内地址
        /// </summary>
        public int ComAddr { get; set; }
        /// <summary>
        /// 控制地址
        /// </summary>
        public string PLCAddr { get; set; }
        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// 读周期
        /// </summary>
        public int ReadMillisecond
        {
            get;set;
        }
        /// <summary>
        ///写周期
        /// </summary>
        public int WriteMillisecond
        {
            get; set;
        } 

        /// <summary>
        /// 寄存器类型；CR/DM/EM/HR/WR/QK0/LK0/LH0/PC0/Bit/Data/Message
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 语言编码
        /// </summary>
        public string LanguageCode { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 读写的结果标志
        /// </summary>
        public RedisService.Redis.OperationEnum ResultID { get; set; } 
    }
}
