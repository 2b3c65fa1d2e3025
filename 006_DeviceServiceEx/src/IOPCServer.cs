using DeviceServiceEx.Device;
using DeviceServiceEx.Handshake;
using static DeviceServiceEx.NetWork.ReceiveEvent;

namespace DeviceServiceEx
{
    /// <summary>
    /// OPC connection. A group is either built directly or picked from a Channel by GroupName.
    /// </summary>
    public interface IOPCServer
    {
        /// <summary>
        /// 连接远程服务器
        /// </summary>
        /// <param name="DeviceServer">opc服务器</param>
        /// <param name="Specification">采集速率</param>
        bool ConnectRemoteServer(DeviceServer DeviceServer, int Specification = 20);


        /// <summary>
        /// 断开远程服务器
        /// </summary>
        bool DisConnectRemoteServer();


        /// <summary>
        /// 创建组
        /// </summary>
        IOPCGroup CreateGroup(Group<Item> Group, DataChangeEventHandler DataChange);

        /// <summary>
        /// GroupName selects one group from Channel.ListItems, so names must be unique within a
        /// channel.
        /// </summary>
        IOPCGroup CreateGroup(Channel<Group<Item>> Channel, string GroupName, DataChangeEventHandler DataChange);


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


        /// <summary>
        /// OPC服务器广播传输回调
        /// </summary>
        event GlobalDataChangeEventHandler GlobalDataChange;


        /// <summary>
        /// OPC服务器关闭回调
        /// </summary>
        event ServerShutDownArgs ServerShutDown;


        /// <summary>
        /// 是否连接
        /// </summary>
        bool ConnectionStatus { get; set; }
    }
}
