/*
 * Holds a key and a list of name/port string pairs; these types only carry data and have no
 * behavior of their own.
 */
using System.Collections.Generic;

namespace RedisService.DeviceItem
{
    /// <summary>
    /// 占用Com端口检索文件
    /// </summary>
    public class DevicePort
    {
        public string Key { get; set; }
        public List<DevicePortParameter> DevicePortParameters { get; set; }
    }
    /// <summary>
    /// 占用Com端口检索内容
    /// </summary>
    public class DevicePortParameter
    {
        public string Name { get; set; }
        public string Port { get; set; }
    }
}
