/*
 * Loads one device's connection settings and data points from SubView.xml in the application base
 * directory, then starts a thread that builds the Operation for that device. The constructor runs
 * GetDevice synchronously before starting the thread, so Operation receives a QDevice whose
 * RemoteIP, port, station number and SubItems are already filled. GetDevice uses the first Device
 * element whose DeviceNo matches, turns each of its child elements into a Node, and logs any
 * exception instead of throwing it.
 */
using System;
using System.Threading;
using System.Xml;
using MIMETIA.Interface;
using RedisService;

namespace MIMETIA.Mitsubishi_Q
{
    public class SubServer : MIMETIA.Interface.SubServer
    {
        public string ID { get; set; }
        /// <summary>
        /// The same QDevice instance is handed to Operation, so both read and write this one
        /// object.
        /// </summary>
        public QDevice DeviceItem;
        private Operation operationQ;

        public SubServer(QDevice DeviceItem)
        {
            this.DeviceItem = DeviceItem;
            GetDevice();
            // The constructor returns without waiting for this thread, so operationQ may still be
            // null right after construction.
            Thread WorkThread = new Thread(DeviceOperation);
            WorkThread.Start();
        }
        private void DeviceOperation(object obj)
        {
            operationQ = new Operation(DeviceItem);
        }


        /// <summary>
        /// 获取设备信息
        /// </summary>
        public void GetDevice()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                XmlReader reader = XmlReader.Create($"{AppDomain.CurrentDomain.BaseDirectory}\\SubView.xml", settings);
                doc.Load(reader);
                //获取根节点
                XmlElement root = doc.DocumentElement;
                XmlNodeList DeviceNodes = root.GetElementsByTagName("Device");
                // The node list was already taken from the loaded document, so closing the reader
                // here does not affect the loop below.
                reader.Close();
                // A new bag is created on each call, so calling GetDevice again replaces the items
                // instead of adding to them.
                DeviceItem.SubItems = new System.Collections.Concurrent.ConcurrentBag<ISubNode>();
                Node node;
                //遍历下一级节点
                foreach (XmlNode childNode in DeviceNodes)
                {
                    XmlElement ele = (XmlElement)childNode;
                    if (ele.GetAttributeNode("DeviceNo") != null)
                    {
                        // A DeviceNo that is not an integer makes int.Parse throw; the catch below
                        // then stops all remaining parsing.
                        if (int.Parse(ele.GetAttribute("DeviceNo")) == DeviceItem.DeviceNo)
                        {
                            if (ele.GetAttributeNode("RemoteIP") != null) DeviceItem.RemoteIP = ele.GetAttribute("RemoteIP");
                            if (ele.GetAttributeNode("RemotePort") != null) DeviceItem.RemotePort = int.Parse(ele.GetAttribute("RemotePort"));
                            if (ele.GetAttributeNode("StationNo") != null) DeviceItem.StationNo = int.Parse(ele.GetAttribute("StationNo"));
                            XmlNodeList GetItemNodes = ((XmlElement)childNode).ChildNodes;
                            foreach (XmlNode itemNode in GetItemNodes)
                            {
                                node = new Node();
                                XmlElement itemEle = (XmlElement)itemNode;
                                if (itemEle.GetAttributeNode("NodeId") != null)
                                {
                                    node.NodeId = ushort.Parse(itemEle.GetAttribute("NodeId"));
                                }
                                if (itemEle.GetAttributeNode("Address") != null)
                                {
                                    node.Address = itemEle.GetAttribute("Address");
                                    // The prefix is taken only when the address has at least two
                                    // characters; otherwise it stays empty and Enum.Parse further
                                    // down throws.
                                    string addressStr = node.Address != null && node.Address.Length > 1 ? node.Address.Substring(0, 1) : string.Empty;
                                    // Addresses starting with T, C or Z use a two-letter prefix,
                                    // e.g. "TN10" gives TN with number 10 and QAddress "TN00010".
                                    if (addressStr == "T" || addressStr == "C" || addressStr == "Z")
                                    {
                                        addressStr = node.Address != null && node.Address.Length > 2 ? node.Address.Substring(0, 2) : string.Empty;
                                        if (addressStr == "ZR")
                                        {
                                            string address = node.Address != null && node.Address.Length > 2 ? node.Address.Substring(2, node.Address.Length - 2) : "0";
                                            // ZR numbers are hexadecimal, e.g. "ZR1F" gives 31 and
                                            // QAddress "ZR00031".
                                            node.QAddressNumber = Convert.ToInt32(address, 16);
                                            node.QAddress = addressStr + node.QAddressNumber.ToString("00000");
                                            node.QSoftElement = QSoftElementEnum.ZR;
                                        }
                                        else
                                        {
                                            node.QAddressNumber = node.Address != null && node.Address.Length > 2 ? int.Parse(node.Address.Substring(2, node.Address.Length - 2)) : 0;
                                            node.QAddress = addressStr + node.QAddressNumber.ToString("00000");
                                            node.QSoftElement = (QSoftElementEnum)Enum.Parse(typeof(QSoftElementEnum), addressStr);
                                        }
                                    }
                                    else
                                    {
                                        // X, Y, B and W numbers are hexadecimal, e.g. "X1A" gives
                                        // 26 and QAddress "X00026".
                                        if (addressStr == "X" || addressStr == "Y" || addressStr == "B" || addressStr == "W")
                                        {
                                            string address = node.Address != null && node.Address.Length > 1 ? node.Address.Substring(1, node.Address.Length - 1) : "0";
                                            node.QAddressNumber = Convert.ToInt32(address, 16);
                                            node.QAddress = addressStr + node.QAddressNumber.ToString("00000");
                                        }
                                        else
                                        {
                                            // Other one-letter prefixes use decimal, e.g. "D100"
                                            // gives 100.
                                            node.QAddressNumber = node.Address != null && node.Address.Length > 1 ? int.Parse(node.Address.Substring(1, node.Address.Length - 1)) : 0;
                                            node.QAddress = addressStr + node.QAddressNumber.ToString("00000");
                                        }
                                        // A prefix with no matching enum member makes Enum.Parse
                                        // throw ArgumentException, which is logged below.
                                        node.QSoftElement = (QSoftElementEnum)Enum.Parse(typeof(QSoftElementEnum), addressStr);
                                    }
                                }
                                if (itemEle.GetAttributeNode("DataType") != null)
                                {
                                    // The attribute holds the numeric TypeCode value, e.g. 7 is
                                    // Int16.
                                    node.DataType = (TypeCode)int.Parse(itemEle.GetAttribute("DataType"));
                                }
                                DeviceItem.SubItems.Add(node);
                            }
                            // Only the first Device with a matching DeviceNo is read; any later
                            // duplicates are ignored.
                            break;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Nodes added before the failure stay in SubItems, so after an error the list can
                // be partial.
                Log.GetIns().WriteErrorLog(err, Log.LogType.PostData);
            }
        }
    }
}
