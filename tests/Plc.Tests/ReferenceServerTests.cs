// The PLC chain as the program runs it: the reference server (017, NetTCPServer), the Mitsubishi-Q driver (007)
// it starts from SubView.xml, and the MELSEC-Q stand-in as the PLC, spoken to over TCP on port 9099.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using MIMETIA.Reference.Server;
using Xunit;
using PlcStandIn = MelsecQStandIn.MelsecQStandIn;

namespace Plc.Tests
{
    public sealed class PlcChain : IDisposable
    {
        public static readonly int PlcPort = int.Parse(XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + "/SubView.xml")
            .Descendants("Device").First().Attribute("RemotePort").Value);

        public PlcStandIn Plc = new PlcStandIn(PlcPort);
        public NetTCPServer Server = new NetTCPServer();

        public void Dispose()
        {
            Server.Dispose();
            Plc.Dispose();
        }
    }

    [CollectionDefinition("port 9099")]
    public class Port9099 : ICollectionFixture<PlcChain>
    {
    }

    /// <summary>
    /// Requests are [EComCode][DeviceNo] + NodeIds (Scription 0, ReadData 1) or 7-byte records NodeId|TypeCode|value
    /// (WriteData 2). Read and pushed records are 8 bytes NodeId|TypeCode|status|value, write records 4 bytes.
    /// SubView.xml device 1: node 1 M10, 2 M11 (Boolean), 3 D100 (Int16), 4 D102 (Int32).
    /// </summary>
    [Collection("port 9099")]
    public class ReferenceServerTests
    {
        private readonly PlcChain chain;

        public ReferenceServerTests(PlcChain chain)
        {
            this.chain = chain;
        }

        /// <summary>
        /// The 6 s receive timeout makes a missing reply fail the read instead of blocking the test
        /// forever.
        /// </summary>
        private static TcpClient Connect()
        {
            return new TcpClient("127.0.0.1", 9099) { ReceiveTimeout = 6000 };
        }

        /// <summary>
        /// A TCP read may return fewer bytes than asked, so this loops until count bytes have
        /// arrived; a read of 0 means the server closed the connection and fails the assertion.
        /// </summary>
        private static byte[] Receive(TcpClient client, int count)
        {
            byte[] data = new byte[count];
            for (int n = 0, r; n < count; n += r)
            {
                Assert.True((r = client.GetStream().Read(data, n, count - n)) > 0, "connection closed");
            }
            return data;
        }

        /// <summary>The records of a reply by NodeId (the server answers in its own order).</summary>
        private static Dictionary<int, byte[]> Records(byte[] reply, int size)
        {
            // Skips the 2-byte header and cuts the rest into fixed-size records keyed by the
            // little-endian UInt16 NodeId in their first two bytes. For example, a 26-byte reply
            // with size 8 gives 3 records; any trailing partial record is dropped by the integer
            // division.
            return Enumerable.Range(0, (reply.Length - 2) / size).Select(i => reply.Skip(2 + i * size).Take(size).ToArray())
                .ToDictionary(r => (int)BitConverter.ToUInt16(r, 0));
        }

        private static byte[] Exchange(TcpClient client, int replyLength, params byte[] request)
        {
            client.GetStream().Write(request, 0, request.Length);
            return Receive(client, replyLength);
        }

        [Fact]
        public void ReadData_returns_the_values_set_in_the_plc()
        {
            // An Int32 spans two words: 70000 is 0x11170, so D102 holds the low word 4464 and D103
            // the high word 1.
            chain.Plc["M10"] = 1;
            chain.Plc["D100"] = unchecked((ushort)-1234);
            chain.Plc["D102"] = 70000 & 0xFFFF;
            chain.Plc["D103"] = 70000 >> 16;
            using (TcpClient client = Connect())
            {
                // ReadData for device 1, nodes 1, 3 and 4 as little-endian UInt16s; the reply is
                // the 2-byte header plus three 8-byte records, 26 bytes.
                byte[] reply = Exchange(client, 2 + 3 * 8, 1, 1, 1, 0, 3, 0, 4, 0);
                Dictionary<int, byte[]> r = Records(reply, 8);
                Assert.Equal(new byte[] { 1, 1 }, reply.Take(2));
                // The type codes seen here are 3 for Boolean, 7 for Int16 and 9 for Int32; the
                // byte after the type is the status, 0 here.
                Assert.Equal(new byte[] { 1, 0, 3, 0, 0, 0, 0, 1 }, r[1]);
                Assert.Equal(new byte[] { 3, 0, 7, 0 }, r[3].Take(4));
                Assert.Equal(-1234, BitConverter.ToInt16(r[3], 6));
                Assert.Equal(new byte[] { 4, 0, 9, 0 }, r[4].Take(4));
                Assert.Equal(70000, BitConverter.ToInt32(r[4], 4));
            }
        }

        [Fact]
        public void WriteData_puts_bits_and_words_into_the_plc()
        {
            chain.Plc["M11"] = 0;
            using (TcpClient client = Connect())
            {
                // Node 3's last two value bytes 0xFB 0xFF are -5 as a little-endian Int16, and
                // node 4's 0x40 0xE2 0x01 0x00 are 123456.
                byte[] reply = Exchange(client, 2 + 3 * 4,
                    2, 1,
                    2, 0, 3, 0, 0, 0, 1,
                    3, 0, 7, 0, 0, 0xFB, 0xFF,
                    4, 0, 9, 0x40, 0xE2, 0x01, 0x00);
                Dictionary<int, byte[]> r = Records(reply, 4);
                Assert.Equal(new byte[] { 2, 1 }, reply.Take(2));
                Assert.Equal(new byte[] { 2, 0, 3, 0 }, r[2]);
                Assert.Equal(new byte[] { 3, 0, 7, 0 }, r[3]);
                Assert.Equal(new byte[] { 4, 0, 9, 0 }, r[4]);
            }
            Assert.Equal(1, chain.Plc["M11"]);
            Assert.Equal(unchecked((ushort)-5), chain.Plc["D100"]);
            Assert.Equal(123456, chain.Plc["D102"] | chain.Plc["D103"] << 16);
        }

        [Fact]
        public void Scription_pushes_a_change_made_in_the_plc()
        {
            chain.Plc["D100"] = 1111;
            using (TcpClient client = Connect())
            {
                // Each push is 10 bytes: header 0,1 (Scription, device 1), then node 3's record,
                // its Int16 at offset 8.
                Func<short> push = () =>
                {
                    byte[] r = Receive(client, 10);
                    Assert.Equal(new byte[] { 0, 1, 3, 0, 7, 0 }, r.Take(6));
                    return BitConverter.ToInt16(r, 8);
                };
                Exchange(client, 10, 1, 1, 3, 0);   // a read first: the pushes still come
                client.GetStream().Write(new byte[] { 0, 1, 3, 0 }, 0, 4);
                // Earlier pushes may still carry an older value, so they are skipped until 1111
                // shows; after the change, the next push must carry 2222, or the 6 s timeout fails
                // the read.
                while (push() != 1111)
                {
                }
                chain.Plc["D100"] = 2222;
                Assert.Equal(2222, push());
            }
        }

        [Fact]
        public void An_unknown_node_is_left_out_and_a_wrong_type_is_refused()
        {
            using (TcpClient client = Connect())
            {
                // 0xE7 0x03 is node 999, which SubView.xml does not define; the single Read
                // expects the whole 10-byte reply, holding only node 3's record.
                client.GetStream().Write(new byte[] { 1, 1, 3, 0, 0xE7, 0x03 }, 0, 6);
                byte[] r = new byte[64];
                Assert.Equal(10, client.GetStream().Read(r, 0, r.Length));
                Assert.Equal(new byte[] { 1, 1, 3, 0, 7, 0 }, r.Take(6));

                // Writing node 3 with type 9 gets a record carrying the node's own type 7 and
                // status 10.
                Assert.Equal(new byte[] { 2, 1, 3, 0, 7, 10 }, Exchange(client, 6, 2, 1, 3, 0, 9, 0, 0, 0, 1));
            }
        }

        [Fact]
        public void A_disposed_server_takes_no_more_clients_and_lets_go_of_its_port()
        {
            chain.Server.Dispose();
            // Once the server is disposed, nothing listens on 9099, so the connect is refused; the
            // new server binding the same port shows the port was released.
            Assert.Throws<SocketException>(() => Connect().Dispose());
            chain.Server = new NetTCPServer();
            chain.Plc["D100"] = 4321;
            using (TcpClient client = Connect())
            {
                Assert.Equal(4321, BitConverter.ToInt16(Exchange(client, 2 + 8, 1, 1, 3, 0), 8));
            }
        }

        [Fact]
        public void A_reset_connection_lets_go_of_its_client()
        {
            // Port 0 lets the system pick a free port, so this client is tested without the shared
            // server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var peer = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port))
            {
                var client = new NETServerClient(new List<MIMETIA.Interface.ISubDevice>()) { TcpClient = listener.AcceptTcpClient() };
                var gone = new ManualResetEventSlim();
                client.NetDisConnect += gone.Set;
                client.ActionRun();
                // Linger on with a zero timeout makes Close send a reset instead of a normal
                // shutdown.
                peer.Client.LingerState = new LingerOption(true, 0);   // closed with a reset
                peer.Client.Close();
                Assert.True(gone.Wait(5000), "no disconnect");
                Assert.Null(client.TcpClient);
            }
            listener.Stop();
        }

        [Fact]
        public void A_plc_that_does_not_answer_gives_status_20()
        {
            chain.Plc.Dispose();
            try
            {
                using (TcpClient client = Connect())
                {
                    // A subscription for device 7 while the read waits: the reply still names the read of device 1.
                    client.GetStream().Write(new byte[] { 1, 1, 2, 0 }, 0, 4);
                    // The pause lets the read reach the driver before the subscription for device
                    // 7 is sent.
                    Thread.Sleep(300);
                    Assert.Equal(new byte[] { 1, 1, 2, 0, 3, 20 }, Exchange(client, 10, 0, 7, 2, 0).Take(6));
                }
            }
            finally
            {
                chain.Plc = new PlcStandIn(PlcChain.PlcPort);
            }
        }
    }
}
