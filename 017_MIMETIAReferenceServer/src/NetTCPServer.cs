/*
 * Reads device definitions from SubView.xml, builds a device object and a matching sub-server for
 * each recognised entry, then listens on TCP port 9099. Each accepted connection is handed to a
 * new client object that shares the same device list. Accepting runs as a chain of asynchronous
 * callbacks: each callback takes one connection and then arms the next accept. The client list is
 * touched by the accept callback, the disconnect handler and Dispose, so each of them changes it
 * under a lock on the list. Errors are logged, not thrown.
 */
namespace MIMETIA.Reference.Server
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Xml;
    using System.Linq;
    using MIMETIA.Interface;
    using RedisService;
    using ILog = RedisService.Log;

    /// <summary>
    /// ModbusTcp得通訊伺服器
    /// </summary>
    public class NetTCPServer : IDisposable
    {
        /// <summary>
        /// TcpSever
        /// </summary>
        private TcpListener tcpsever = null;

        /// <summary>
        /// 用戶清單
        /// </summary>
        public List<NETServerClient> lstClient = new List<NETServerClient>();

        /// <summary>
        /// 設備清單
        /// </summary>
        private List<ISubDevice> subDevices = new List<ISubDevice>();

        /// <summary>
        /// 設備伺服器清單
        /// </summary>
        private List<SubServer> subServers = new List<SubServer>();

        public NetTCPServer()
        {
            try
            {
                // Runs before the listener starts, so subDevices is already filled when the first
                // client is built with it. It catches its own errors, so a missing or malformed
                // file leaves the lists empty or partial and the listener still starts.
                this.GetDevice();
                // 綁定服務器Port和服務類型為TCP
                this.tcpsever = new TcpListener(IPAddress.Any, 9099);

                // 開始監聽，準備接收Client發送來的連線請求
                this.tcpsever.Start();

                // 開始接收來自Client的連線請求，使用非同步的方式接收，不會堵塞主線程。
                this.tcpsever.BeginAcceptTcpClient(new AsyncCallback(this.Acceptor), this.tcpsever);
            }
            catch (Exception ee)
            {
                ILog log = Log.GetIns();
                log.WriteErrorLog(ee, Log.LogType.Modbus);
            }
        }

        /// <summary>
        /// 監聽,回調函式
        /// </summary>
        /// <param name="o">asyncResult物件</param>
        private void Acceptor(IAsyncResult o)
        {
            // The listener comes back through AsyncState, which is the object passed to
            // BeginAcceptTcpClient.
            TcpListener server = o.AsyncState as TcpListener;
            // Records whether the next accept has been armed, so the general catch re-arms only
            // when this callback has not already done so; otherwise two accepts would be pending.
            bool accepting = false;
            try
            {
                // 返回一個和Client通信的Scoket物件。
                NETServerClient newClient = new NETServerClient(this.subDevices);
                // The client is listed before EndAcceptTcpClient. If that call throws, the entry
                // stays with a null TcpClient until a later sweep removes it.
                lock (this.lstClient)
                {
                    this.lstClient.Add(newClient);
                }
                // Subscribing before ActionRun means a disconnect raised while the client starts
                // is still handled.
                newClient.NetDisConnect += new NETServerClient.ConnectChangeEventArgs(this.NewClient_NetDisConnect);
                // 開始接收來自Client的連線請求，使用非同步的方式接收，不會堵塞主線程。
                newClient.TcpClient = server.EndAcceptTcpClient(o);
                newClient.ActionRun();

                // Without re-arming here, the server would stop accepting after its first client.
                server.BeginAcceptTcpClient(new AsyncCallback(this.Acceptor), server);
                accepting = true;
                lock (this.lstClient)
                {
                    // Sweeps out every entry with no TcpClient or a disconnected socket, including
                    // ones left by earlier failed accepts.
                    this.lstClient.RemoveAll(c => c.TcpClient == null || c.TcpClient.Client.Connected == false);
                }
            }
            catch (ObjectDisposedException ex)
            {
                // EndAcceptTcpClient throws this once the listener has been stopped, for example
                // by Dispose. No new accept is armed here, so the accept chain ends.
                ILog log_ = Log.GetIns();
                log_.WriteErrorLog(ex, Log.LogType.Modbus);
            }
            catch (Exception ee)
            {
                ILog log_ = Log.GetIns();
                log_.WriteErrorLog(ee, Log.LogType.Modbus);
                if (!accepting)
                {
                    // If this retry also fails, the error is logged and no further connections are
                    // accepted.
                    try
                    {
                        server.BeginAcceptTcpClient(new AsyncCallback(this.Acceptor), server);
                    }
                    catch (Exception ex)
                    {
                        log_.WriteErrorLog(ex, Log.LogType.Modbus);
                    }
                }
            }
        }

        /// <summary>
        /// 客戶端斷線
        /// </summary>
        private void NewClient_NetDisConnect()
        {
            try
            {
                // The event carries no sender, so the handler removes every dead client, not only
                // the one that raised it.
                lock (this.lstClient)
                {
                    this.lstClient.RemoveAll(c => c.TcpClient == null || c.TcpClient.Client.Connected == false);
                }
            }
            catch (Exception ee)
            {
                ILog log_ = Log.GetIns();
                log_.WriteErrorLog(ee, Log.LogType.Modbus);
            }
        }

        /// <summary>
        /// 取得設備保存至List
        /// </summary>
        public void GetDevice()
        {
            try
            {
                XmlDocument myXmlDocument = new XmlDocument();
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                // The file must sit in the application base directory. Comments in it are ignored.
                XmlReader myXmlReader = XmlReader.Create(AppDomain.CurrentDomain.BaseDirectory + "\\SubView.xml", settings);
                myXmlDocument.Load(myXmlReader);
                XmlElement myXmlElement = myXmlDocument.DocumentElement;
                XmlNodeList xn = myXmlElement.GetElementsByTagName("Device");
                // Closing the reader is fine here because the document is already loaded into
                // memory and the node list reads from it.
                myXmlReader.Close();
                foreach (XmlNode xmlNode in xn)
                {
                    XmlElement xmlElement = (XmlElement)xmlNode;
                    // Elements without DeviceType are skipped. A non-numeric value makes int.Parse
                    // throw, which stops the loop and keeps only the devices added before it.
                    if (xmlElement.GetAttributeNode("DeviceType") != null)
                    {
                        int deviceType = int.Parse(xmlElement.GetAttribute("DeviceType"));
                        switch (deviceType)
                        {
                            // Fatek devices get a 10-element flag array with both the server and
                            // client operation flags set to true.
                            case (int)ISubDeviceType.Fatek:
                                {
                                    MIMETIA.Fatek.Device sub = new MIMETIA.Fatek.Device();
                                    sub.OperationFlag = new bool[10];
                                    sub.OperationFlag[(int)(ISubOperationFlag.ServerOperatoin)] = true;
                                    sub.OperationFlag[(int)(ISubOperationFlag.ClientOperatoin)] = true;
                                    sub.DeviceType = deviceType;
                                    if (xmlElement.GetAttributeNode("Name") != null)
                                    {
                                        sub.Name = xmlElement.GetAttribute("Name");
                                    }
                                    if (xmlElement.GetAttributeNode("DeviceNo") != null)
                                    {
                                        // byte.Parse accepts only 0 to 255, so a value such as 300
                                        // throws and ends processing of the remaining elements.
                                        sub.DeviceNo = byte.Parse(xmlElement.GetAttribute("DeviceNo"));
                                    }

                                    MIMETIA.Fatek.SubServer subServer = new MIMETIA.Fatek.SubServer(sub);
                                    this.subServers.Add(subServer);

                                    this.subDevices.Add((ISubDevice)sub);
                                }

                                break;
                            case (int)ISubDeviceType.Mitsubishi_Q:
                                {
                                    // Mitsubishi Q devices get a 10-element flag array with every
                                    // flag left false.
                                    MIMETIA.Mitsubishi_Q.QDevice qsub = new MIMETIA.Mitsubishi_Q.QDevice();
                                    qsub.OperationFlag = new bool[10];
                                    qsub.DeviceType = deviceType;
                                    if (xmlElement.GetAttributeNode("Name") != null)
                                    {
                                        qsub.Name = xmlElement.GetAttribute("Name");
                                    }

                                    if (xmlElement.GetAttributeNode("DeviceNo") != null)
                                    {
                                        qsub.DeviceNo = byte.Parse(xmlElement.GetAttribute("DeviceNo"));
                                    }

                                    MIMETIA.Mitsubishi_Q.SubServer Qsubserver = new MIMETIA.Mitsubishi_Q.SubServer(qsub);
                                    this.subServers.Add(Qsubserver);
                                    this.subDevices.Add((ISubDevice)qsub);
                                }

                                break;
                            // Unrecognised device types produce neither a device nor a sub-server.
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                ILog log_ = Log.GetIns();
                log_.WriteErrorLog(ee, Log.LogType.Modbus);
            }
        }

        /// <summary>
        /// 釋放
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (this.tcpsever != null)
                {
                    this.tcpsever.Stop();
                }

                // 斷開SubDeviceServer連線
                foreach (ISubDevice sub in this.subDevices)
                {
                    // Keeps the index within the flag array, since a device's array may be shorter
                    // than the flag's position.
                    if (sub.OperationFlag.Count() > (int)ISubOperationFlag.ServerOperatoin)
                    {
                        sub.OperationFlag[(int)ISubOperationFlag.ServerOperatoin] = false;
                    }
                }

                lock (this.lstClient)
                {
                    foreach (NETServerClient client in lstClient)
                    {
                        if (client != null)
                        {
                            // Each client is disposed first, so the sweep below then drops those
                            // whose sockets are no longer connected. Entries still reporting a
                            // connection stay in the list.
                            client.Dispose();
                        }
                    }

                    this.lstClient.RemoveAll(c => c.TcpClient == null || c.TcpClient.Client.Connected == false);
                }
            }
            catch (Exception ee)
            {
                ILog log_ = Log.GetIns();
                log_.WriteErrorLog(ee, Log.LogType.Modbus);
            }
        }
    }
}
