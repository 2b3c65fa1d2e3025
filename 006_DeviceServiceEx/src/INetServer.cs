using DeviceServiceEx.Device;
using DeviceServiceEx.Handshake;
using DeviceServiceEx.SpecialGroups;
namespace DeviceServiceEx
{
    /// <summary>
    /// Factory for a network driver. The special group comes back as object, so cast it, for
    /// example to INetFatekGroup.
    /// </summary>
    public interface INetServer
    {
        /// <summary>
        /// 创建组
        /// </summary>
        INetGroup CreateGroup();


        /// <summary>
        /// 创建特殊组
        /// </summary>
        object CreateSpecialGroup();


        /// <summary>
        /// 创建组
        /// </summary>
        INetGroup CreateGroup(Group<Item> DeviceGroup);


        /// <summary>
        /// 创建特殊组
        /// </summary>
        object CreateSpecialGroup(Group<Item> DeviceGroup);


        /// <summary>
        /// 创建监视脉冲
        /// </summary>
        IMonitorDevice CreateMonitor(string LogName);



        /// <summary>
        /// 创建控制请求握手协议
        /// </summary>
        IPCRequestHandshake CreatePCRequestHandshake(Group<Item> Group);


        /// <summary>
        /// 创建PLC请求握手协议
        /// </summary>
        IPLCRepuestHandshake CreatePLCRepuestHandshake(Group<Item> Group);
    }
}
