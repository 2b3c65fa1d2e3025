using DeviceServiceEx.Device;
using DeviceServiceEx.Handshake;
using static DeviceServiceEx.NetWork.ReceiveEvent;

namespace DeviceServiceEx
{
    /// <summary>
    /// Subscription-style server, with explicit Connect and Disconnect and a timeout event.
    /// </summary>
    public interface ISubServer
    {
        /// <summary>
        /// Raised with true when the server times out.
        /// </summary>
        event ServerTimeoutArgs ServerTimeout;


        /// <summary>
        /// 打开连接
        /// </summary>
        bool Connect();


        /// <summary>
        /// 断开连接
        /// </summary>
        bool Disconnect();


        /// <summary>
        /// 创建组
        /// </summary>
        ISubGroup CreateGroup(Group<Item> Group);


        /// <summary>
        /// 创建通道
        /// </summary>
        ISubGroup CreateGroup(Channel<Group<Item>> Channel, string GroupName);


        /// <summary>
        /// 删除组
        /// </summary>
        /// <param name="GroupName">组名</param>
        bool RemoveGroup(string GroupName);


        /// <summary>
        /// 是否存在组
        /// </summary>
        bool ExistGroup(string GroupName);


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

        /// <summary>
        /// 创建控制请求握手协议 --通道
        /// </summary>
        IPCRequestHandshake CreatePCRequestHandshake(Channel<Group<Item>> Channel, string GroupName);


        /// <summary>
        /// 创建PLC请求握手协议 --通道
        /// </summary>
        IPLCRepuestHandshake CreatePLCRepuestHandshake(Channel<Group<Item>> Channel, string GroupName);
    }
}
