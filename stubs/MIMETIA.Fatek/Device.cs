// Stand-in for the Fatek FBs PLC driver (MIMETIA.Fatek), which is not in the tree: the device model and the
// server built from it, with the members the reference server (017) calls. It opens no link to a PLC.
using System.Collections.Concurrent;
using MIMETIA.Interface;

namespace MIMETIA.Fatek
{
    public class Device : ISubDevice
    {
        public byte DeviceNo { get; set; }
        public bool[] OperationFlag { get; set; }
        public ConcurrentBag<ISubNode> SubItems { get; set; }
        public ConcurrentBag<ISubNode> SystemItems { get; set; }
        public string Name { get; set; }
        public int DeviceType { get; set; }
    }

    public class SubServer : MIMETIA.Interface.SubServer
    {
        public SubServer(Device DeviceItem)
        {
        }
    }
}
