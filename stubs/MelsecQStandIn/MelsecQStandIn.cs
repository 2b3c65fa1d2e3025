// Stand-in for a Mitsubishi MELSEC-Q PLC with an Ethernet module: answers the MC protocol 3E binary frames the
// Mitsubishi-Q driver (007) sends (batch read of bits 0401/0001 and words 0401/0000, random write of bits
// 1402/0001 and words/double words 1402/0000) from an in-memory device memory, on 127.0.0.1:<port>.
// Other commands get end code C059. Run: mono MelsecQStandIn.exe [port]; stdin lines "D100=1234" set a device,
// "D100" prints it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace MelsecQStandIn
{
    public sealed class MelsecQStandIn : IDisposable
    {
        /// <summary>Device codes of the 3E binary frame; the names whose numbers are hexadecimal are marked.</summary>
        private static readonly Dictionary<string, (byte Code, bool Hex)> Devices = new Dictionary<string, (byte, bool)>
        {
            ["X"] = (0x9C, true), ["Y"] = (0x9D, true), ["M"] = (0x90, false), ["L"] = (0x92, false),
            ["B"] = (0xA0, true), ["D"] = (0xA8, false), ["W"] = (0xB4, true), ["R"] = (0xAF, false), ["ZR"] = (0xB0, true),
        };

        /// <summary>Device memory: one 16-bit value per device code and number (bit devices hold 0 or 1).</summary>
        private readonly ConcurrentDictionary<int, ushort> memory = new ConcurrentDictionary<int, ushort>();
        private readonly TcpListener listener;

        public MelsecQStandIn(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>A device by name, e.g. "D100", "M10", "X1F".</summary>
        public ushort this[string device]
        {
            get { return memory.TryGetValue(Key(device), out ushort v) ? v : (ushort)0; }
            set { memory[Key(device)] = value; }
        }

        private static int Key(string device)
        {
            Match m = Regex.Match(device.ToUpperInvariant(), "^(ZR|[A-Z])([0-9A-F]+)$");
            var d = Devices[m.Groups[1].Value];
            return Key(d.Code, Convert.ToInt32(m.Groups[2].Value, d.Hex ? 16 : 10));
        }

        private static int Key(byte code, int number) => code << 24 | number;

        public void Dispose() => listener.Stop();

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream ns = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte[] head = ReadExactly(ns, 9);
                        if (head == null) return;
                        byte[] body = ReadExactly(ns, head[7] | head[8] << 8);
                        if (body == null) return;
                        byte[] reply = Answer(head, body);
                        ns.Write(reply, 0, reply.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static byte[] ReadExactly(Stream s, int count)
        {
            byte[] b = new byte[count];
            for (int n = 0, r; n < count; n += r)
            {
                if ((r = s.Read(b, n, count - n)) == 0) return null;
            }
            return b;
        }

        /// <summary>Body: monitoring timer (2), command (2), subcommand (2), data. Reply: D0 00, the request's route, length, end code, data.</summary>
        private byte[] Answer(byte[] head, byte[] body)
        {
            // The two monitoring-timer bytes at body[0..1] are never read, so every request is
            // answered at once; a real MELSEC-Q takes that value as the limit it waits for the
            // reply.
            int command = body[2] | body[3] << 8, sub = body[4] | body[5] << 8, p = 6;
            var data = new List<byte>();
            int endCode = 0;
            if (command == 0x0401 && (sub == 0 || sub == 1))
            {
                int number = Address(body, p), code = body[p + 3], count = body[p + 4] | body[p + 5] << 8;
                for (int i = 0; i < count; i++)
                {
                    ushort v = memory.TryGetValue(Key((byte)code, number + i), out ushort w) ? w : (ushort)0;
                    // Each point of a bit device keeps its own cell, so a word-unit read
                    // (subcommand 0) of M100 returns M100's 0 or 1 as a whole word, where a real
                    // MELSEC-Q packs M100 to M115 into that word, one bit each.
                    if (sub == 0) data.AddRange(BitConverter.GetBytes(v));
                    else if (i % 2 == 0) data.Add((byte)((v != 0 ? 0x10 : 0)));
                    else data[data.Count - 1] |= (byte)(v != 0 ? 0x01 : 0);
                }
            }
            else if (command == 0x1402 && sub == 1)
            {
                for (int i = 0, n = body[p++]; i < n; i++, p += 5)
                {
                    memory[Key(body[p + 3], Address(body, p))] = (ushort)(body[p + 4] != 0 ? 1 : 0);
                }
            }
            else if (command == 0x1402 && sub == 0)
            {
                int words = body[p], dwords = body[p + 1];
                p += 2;
                for (int i = 0; i < words; i++, p += 6)
                {
                    memory[Key(body[p + 3], Address(body, p))] = BitConverter.ToUInt16(body, p + 4);
                }
                for (int i = 0; i < dwords; i++, p += 8)
                {
                    memory[Key(body[p + 3], Address(body, p))] = BitConverter.ToUInt16(body, p + 4);
                    memory[Key(body[p + 3], Address(body, p) + 1)] = BitConverter.ToUInt16(body, p + 6);
                }
            }
            else
            {
                endCode = 0xC059;
                data.AddRange(new ArraySegment<byte>(head, 2, 5));
                data.AddRange(new ArraySegment<byte>(body, 2, 4));
            }
            var reply = new List<byte> { 0xD0, 0x00, head[2], head[3], head[4], head[5], head[6] };
            reply.AddRange(BitConverter.GetBytes((ushort)(data.Count + 2)));
            reply.AddRange(BitConverter.GetBytes((ushort)endCode));
            reply.AddRange(data);
            return reply.ToArray();
        }

        private static int Address(byte[] b, int p) => b[p] | b[p + 1] << 8 | b[p + 2] << 16;

        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5007;
            using (var plc = new MelsecQStandIn(port))
            {
                Console.WriteLine($"MELSEC-Q stand-in on 127.0.0.1:{port}; stdin: D100=1234 sets, D100 prints, end of input stops.");
                for (string line; (line = Console.ReadLine()) != null;)
                {
                    try
                    {
                        string[] parts = line.Trim().Split('=');
                        if (parts[0].Length == 0) continue;
                        if (parts.Length > 1) plc[parts[0]] = unchecked((ushort)int.Parse(parts[1]));
                        Console.WriteLine($"{parts[0]}={plc[parts[0]]}");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }
    }
}
