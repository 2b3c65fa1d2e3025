using System.Collections.Generic;

namespace Opc.Ua.Reference.Client.Device
{
    /// <summary>
    /// 组: named items that are written (or handshaken) together.
    /// </summary>
    public class Group
    {
        public string Name { get; set; }
        public List<Item> Items { get; set; }
    }
}
