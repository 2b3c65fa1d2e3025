namespace Opc.Ua.Reference.Client.Device
{
    /// <summary>
    /// 服务器信息: the OPC UA server a session connects to.
    /// </summary>
    public class Server
    {
        /// <summary>e.g. "opc.tcp://127.0.0.1:4840/Line"</summary>
        public string url { get; set; }
    }
}
