using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace MIMETIA.Interface.NeWork
{
    /// <summary>
    /// Address of the device a driver talks to.
    /// </summary>
    public class NetServer
    {
        public string RemoteIP { get; set; }
        public int RemotePort { get; set; }
    }

    /// <summary>
    /// What a request was for: its first point, the reply length expected, read (true) or write, and the points sent.
    /// </summary>
    public class NetCallback<T>
    {
        public T StartItem { get; set; }
        public int Length { get; set; }
        public bool OperationType { get; set; }
        public List<T> ItemValues { get; set; }
    }

    /// <summary>
    /// Sends one frame to RemoteIP:RemotePort over TCP, collects the reply and raises NetComplete
    /// (data is null when the device cannot be reached or does not answer in time).
    /// </summary>
    public class NetTCPClient<T>
    {
        public delegate void NetCompleteEventHandler(object sender, NetCallback<T> netCallback, byte[] data);
        public event NetCompleteEventHandler NetComplete;

        /// <summary>
        /// Connect and reply timeout in milliseconds.
        /// </summary>
        private const int TimeOut = 1000;

        public void Send(NetServer netServer, NetCallback<T> netCallback, byte[] data)
        {
            byte[] reply = null;
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.ReceiveTimeout = client.SendTimeout = TimeOut;
                    if (!client.ConnectAsync(netServer.RemoteIP, netServer.RemotePort).Wait(TimeOut)) throw new TimeoutException();
                    NetworkStream ns = client.GetStream();
                    ns.Write(data, 0, data.Length);
                    List<byte> received = new List<byte>();
                    byte[] buffer = new byte[4096];
                    while (received.Count < netCallback.Length)
                    {
                        int n = ns.Read(buffer, 0, buffer.Length);
                        if (n == 0) break;
                        received.AddRange(new ArraySegment<byte>(buffer, 0, n));
                    }
                    reply = received.ToArray();
                }
            }
            catch (Exception)
            {
                reply = null;
            }
            NetComplete?.Invoke(this, netCallback, reply);
        }
    }

    /// <summary>
    /// One accepted connection and its receive buffer.
    /// </summary>
    public class TCPClient : IDisposable
    {
        public TcpClient TcpClient { get; set; }
        public byte[] buffer = new byte[1024];

        public void Dispose()
        {
            TcpClient?.Close();
            TcpClient = null;
        }
    }
}
