/*
 * Serves one TCP connection of a device-data protocol whose frames start with a command byte and a
 * device number, answering read, write and subscription requests against the nodes of the
 * ISubDevice list given to the constructor. ActionRun starts a background thread that runs
 * Subscription every 100 ms, then arms an asynchronous read whose callback, TCPCallBack, parses
 * each received block and dispatches on its command. ComCode and DeviceNo hold the values of the
 * last received frame and are shared by every path: the subscription thread pushes changed values
 * only while the last command was a subscription, and the read and write handlers find their
 * device by DeviceNo. Read and write requests flag nodes, poll every 50 ms for up to 2000 ms until
 * the flags are cleared, then send one reply frame with a status per node. When the peer closes or
 * reading fails, the client is disposed and NetDisConnect is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using MIMETIA.Interface;
using RedisService;
using MIMETIA.Interface.NeWork;
using MIMETIA.Interface.SubEnum;

namespace MIMETIA.Reference.Server
{
    /// <summary>
    /// 网络-客户端
    /// </summary>
    public class NETServerClient : TCPClient, IDisposable
    {
        #region 定义区
        /// <summary>
        /// 设备集合
        /// </summary>
        List<ISubDevice> subDevices;

        /// <summary>
        /// 订阅节点集合
        /// </summary>
        private List<KeyValuePair<ISubNode, NodeValue>> ScriptionNodes { get; set; }
        #region 基础属性
        /// <summary>
        /// 是否接收
        /// </summary>
        public bool IsReceive { get; set; }

        /// <summary>
        /// 设备号
        /// </summary>
        public Byte DeviceNo { get; set; }
        #endregion

        #region 命令码
        /// <summary>
        /// 命令码
        /// </summary>
        public EComCode ComCode { get; set; }
        #endregion
        #endregion

        #region 其他

        #region 事件区

        /// <summary>
        /// 连接改变委托
        /// </summary>
        public delegate void ConnectChangeEventArgs();

        /// <summary>
        /// 连接改变事件
        /// </summary>
        public event ConnectChangeEventArgs NetDisConnect;
        #endregion

        #region 订阅锁
        /// <summary>
        /// 订阅锁
        /// </summary>
        object lockscription = new object();
        #endregion

        #region 读锁
        /// <summary>
        /// 读锁
        /// </summary>
        object lockRead = new object();
        #endregion

        #region 写锁
        /// <summary>
        /// 写锁
        /// </summary>
        object lockWrite = new object();
        #endregion
        #endregion
        #region 初始化
        /// <summary>
        /// 构造方法
        /// </summary>
        public NETServerClient(List<ISubDevice> subDevices)
        {
            // The list is kept by reference, so devices and nodes added to it later are visible to
            // the lookups by device number.
            this.subDevices = subDevices;
            // Each entry pairs a subscribed node with a NodeValue holding the last value pushed
            // for it and an IsOperation flag that forces the next push; the list is only touched
            // under lockscription.
            ScriptionNodes = new List<KeyValuePair<ISubNode, NodeValue>>();
        }
        #endregion
        #region 订阅区
        /// <summary>
        /// 订阅
        /// </summary>
        private void Subscription(Object obj)
        {
            // The outer catch ends the thread on an error outside a pass; the inner catch logs a
            // failed pass and keeps looping.
            try
            {
                // The loop exits once TcpClient is null or no longer connected, so each connection
                // uses the thread started for it in ActionRun.
                while (TcpClient != null && TcpClient.Connected)
                {
                    try
                    {
                        #region 订阅非常规
                        // ComCode holds the command of the last received frame, so a read or write
                        // request pauses pushing until the next subscription request sets it back.
                        if (ComCode == EComCode.Scription)
                        {
                            // Holding the lock for the whole pass keeps InitializeScription from
                            // clearing or refilling the list mid-iteration.
                            lock (lockscription)
                            {
                                // Milliseconds since 1970-01-01 measured on the local clock; the
                                // same stamp is used for every node in this pass.
                                TimeSpan tsCurrent1 = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                                Int64 CurrentTimes1 = (Int64)tsCurrent1.TotalMilliseconds;
                                List<byte[]> sendItems = new List<byte[]>();
                                if (ScriptionNodes != null)
                                {
                                    foreach (var item in ScriptionNodes)
                                    {
                                        if (item.Key != null)
                                        {
                                            #region 数据变化主动上传
                                            // Every subscribed node gets this pass's stamp,
                                            // whether or not its value is sent.
                                            item.Key.ReadTimeline = CurrentTimes1;
                                            // Ids up to 65500 are data nodes; 65501 is handled
                                            // apart below, and any higher id is stamped but never
                                            // sent.
                                            if (item.Key.NodeId <= 65500)
                                            {
                                                // A node is sent when IsOperation is set, which
                                                // holds right after subscribing, or when its value
                                                // no longer Equals the snapshot; a null current
                                                // value is never sent.
                                                if (item.Key.Value != null && item.Value != null && (item.Value.IsOperation || !item.Key.Value.Equals(item.Value.Value)))
                                                {
                                                    // The snapshot is updated before encoding so the
                                                    // same value is not sent again on the next pass.
                                                    item.Value.Value = item.Key.Value;
                                                    // Item layout: node id bytes at the front, type code
                                                    // at [2], status at [3], value right-aligned in the
                                                    // remaining bytes.
                                                    byte[] sendItem = new byte[8]; // 2     + 1       +1          +4  = 8  byte[]包括 节点号 + 类型 +0|10  + 数值 =8
                                                    byte[] Addr = BitConverter.GetBytes(item.Key.NodeId);
                                                    Addr.CopyTo(sendItem, 0);
                                                    sendItem[2] = (Byte)item.Key.DataType;
                                                    // The value's runtime type name must match the
                                                    // declared TypeCode name, for example Int32 and
                                                    // "Int32", before it is cast; this keeps the casts
                                                    // in the switch from failing.
                                                    if (item.Key.Value.GetType().Name == item.Key.DataType.ToString())
                                                    {
                                                        // IsOperation is cleared only on a match, so a
                                                        // mismatched node keeps it set and is sent again
                                                        // with status 10 on every pass.
                                                        item.Value.IsOperation = false;
                                                        sendItem[3] = 0;
                                                        // Values are right-aligned: a Boolean lands at [7],
                                                        // a 16-bit value at [6..7], a 32-bit or Single value
                                                        // at [4..7], in BitConverter's machine byte order;
                                                        // any other TypeCode leaves zeros. Example: Int16
                                                        // 300 on a little-endian machine gives 0x2C at [6]
                                                        // and 0x01 at [7].
                                                        switch (item.Key.DataType)
                                                        {
                                                            case TypeCode.Boolean:
                                                                byte[] value = BitConverter.GetBytes((Boolean)item.Key.Value);
                                                                value.CopyTo(sendItem, sendItem.Length - value.Length);
                                                                break;
                                                            case TypeCode.Int16:
                                                                byte[] Int16Value = BitConverter.GetBytes((Int16)item.Key.Value);
                                                                Int16Value.CopyTo(sendItem, sendItem.Length - Int16Value.Length);
                                                                break;
                                                            case TypeCode.UInt16:
                                                                byte[] UInt16Value = BitConverter.GetBytes((UInt16)item.Key.Value);
                                                                UInt16Value.CopyTo(sendItem, sendItem.Length - UInt16Value.Length);
                                                                break;
                                                            case TypeCode.Int32:
                                                                byte[] Int32Value = BitConverter.GetBytes((Int32)item.Key.Value);
                                                                Int32Value.CopyTo(sendItem, sendItem.Length - Int32Value.Length);
                                                                break;
                                                            case TypeCode.UInt32:
                                                                byte[] UInt32Value = BitConverter.GetBytes((UInt32)item.Key.Value);
                                                                UInt32Value.CopyTo(sendItem, sendItem.Length - UInt32Value.Length);
                                                                break;
                                                            case TypeCode.Single:
                                                                byte[] SingleValue = BitConverter.GetBytes((Single)item.Key.Value);
                                                                SingleValue.CopyTo(sendItem, sendItem.Length - SingleValue.Length);
                                                                break;

                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Status 10 marks a value whose type does not match
                                                        // the declared one; its value bytes stay zero.
                                                        sendItem[3] = 10;
                                                    }
                                                    sendItems.Add(sendItem);
                                                }
                                            }
                                            else if (item.Key.NodeId == 65501)
                                            {
                                                // Node 65501 reports a Boolean derived from the
                                                // node's Timestamp rather than its value: true once
                                                // Timestamp is at least 500 ms older than this pass.
                                                byte[] sendItem = new byte[8]; // 2     + 1       +1          +4  = 8  byte[]包括 节点号 + 类型 +0|10  + 数值 =8
                                                byte[] Addr = BitConverter.GetBytes(item.Key.NodeId);
                                                Addr.CopyTo(sendItem, 0);
                                                sendItem[2] = (Byte)item.Key.DataType;
                                                sendItem[3] = 0;
                                                Boolean Value1 = true;

                                                // Example: with CurrentTimes1 = 10,000, a Timestamp
                                                // of 9,600 gives false (10,100 > 10,000) and 9,400
                                                // gives true.
                                                if (item.Key.Timestamp + 500 <= CurrentTimes1)
                                                {
                                                    Value1 = true;
                                                }
                                                else
                                                {
                                                    Value1 = false;
                                                }
                                                // Unlike data nodes, this one is sent only when the
                                                // Boolean changes; the null snapshot left by
                                                // subscribing counts as a change, so the first pass
                                                // sends it.
                                                if (item.Value != null && !Value1.Equals(item.Value.Value))
                                                {
                                                    item.Value.Value = Value1;
                                                    byte[] valueitem = BitConverter.GetBytes(Value1);
                                                    // The Boolean goes to byte [7], while byte [2] still
                                                    // carries the node's declared DataType.
                                                    valueitem.CopyTo(sendItem, sendItem.Length - valueitem.Length);
                                                    sendItems.Add(sendItem);
                                                }

                                            }
                                            #endregion
                                        }
                                    }
                                }
                                #region 数据发送
                                // A pass with no changes sends nothing, so a quiet subscription
                                // produces no traffic.
                                if (sendItems.Count > 0)
                                {
                                    // The frame is the command byte, the device number and 8 bytes
                                    // per item: three changed nodes give 2 + 3 × 8 = 26 bytes.
                                    byte[] sendData1 = new byte[sendItems.Count() * 8 + 2];

                                    sendData1[0] = (Byte)ComCode;
                                    // DeviceNo is read at send time, so it is the number from the
                                    // last received frame.
                                    sendData1[1] = DeviceNo;
                                    for (int i = 0; i < sendItems.Count; i++)
                                    {
                                        sendItems[i].CopyTo(sendData1, i * 8 + 2);
                                    }
                                    // SendData returns false instead of throwing when the client
                                    // is gone; the result is not used here and the loop ends at
                                    // its next connection check.
                                    SendData(sendData1);
                                }
                                #endregion
                            }
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // A failure in one pass, such as a failed cast, is logged and the loop
                        // goes on after the sleep.
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.ServerInfo);
                    }

                    // Pass interval: changes are seen at most about every 100 ms, and a value that
                    // changes and changes back between passes is not pushed.
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ServerInfo);
            }
        }
        #endregion
        #region 运行区
        /// <summary>
        /// 开始接收数据
        /// </summary>
        public void ActionRun()
        {
            // Started once TcpClient is set: the loop ends when it finds no connected TcpClient.
            Thread ScriptionThread = new Thread(Subscription);
            // The thread pushes nothing until ComCode says subscription, which happens only after
            // a subscription frame arrives.
            ScriptionThread.Start();
            try
            {
                // The async state is this client, which TCPCallBack casts back to reach the same
                // buffer and stream on every read.
                TcpClient.GetStream().BeginRead(buffer, 0, buffer.Length, TCPCallBack, this);
                // Turns on TCP keep-alive with probes after 1000 ms of idle time, repeated every
                // 3000 ms, so a peer that drops without closing is detected by the socket.
                TcpClient.Client.IOControl(IOControlCode.KeepAliveValues, KeepAlive(1, 1000, 3000), null);
            }
            catch (Exception ex)
            {
                // If BeginRead itself throws, no read is pending afterwards and no frames are
                // handled on this connection.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ServerInfo);
            }
        }
        #endregion
        #region 接收区
        /// <summary>
        /// 接收数据
        /// </summary>
        private void TCPCallBack(IAsyncResult ar)
        {
            try
            {
                // The state is the object passed to BeginRead, which is this client both in
                // ActionRun and in each re-arm below.
                TCPClient client = (TCPClient)ar.AsyncState;
                // If the client already reports disconnected, EndRead is not called and no new
                // read is armed, so receiving stops without raising NetDisConnect.
                if (client.TcpClient.Connected)
                {
                    NetworkStream ns = client.TcpClient.GetStream();
                    // EndRead gives how many bytes landed in buffer, and the copy sizes the frame
                    // to exactly that; each read is treated as one whole command, so a command
                    // split over two reads, or two commands in one read, are not separated.
                    byte[] recdata = new byte[ns.EndRead(ar)];
                    // A zero-byte read means the peer closed its side.
                    if (recdata.Length != 0)
                    {
                        Array.Copy(client.buffer, recdata, recdata.Length);

                        // A single-byte block has no device number; it is dropped and reading
                        // continues.
                        if (recdata.Count() > 1)
                        {
                            // Every frame overwrites ComCode and DeviceNo, so the subscription
                            // thread and the handlers see the latest request's values.
                            ComCode = (EComCode)recdata[0];
                            DeviceNo = recdata[1];
                            // IsReceive is only set here and never cleared in this class.
                            IsReceive = true;
                            switch (ComCode)
                            {
                                #region 订阅
                                case EComCode.Scription:
                                    // InitializeScription takes lockscription itself, so the
                                    // subscription list is swapped between passes of the
                                    // subscription thread.
                                    InitializeScription(recdata);
                                    break;
                                #endregion
                                #region 读取数据
                                case EComCode.ReadData:
                                    // ReadReceive is async void and returns at its first await, so
                                    // this lock covers only request parsing and node flagging, and
                                    // the next read is armed before the reply goes out.
                                    lock (lockRead)
                                    {
                                        ReadReceive(recdata);
                                    }
                                    break;
                                #endregion
                                #region 写入数据
                                case EComCode.WriteData:
                                    lock (lockWrite)
                                    {
                                        // As with reads, the lock covers only the part of
                                        // WriteReceive before its await.
                                        WriteReceive(recdata);
                                    }
                                    break;
                                    #endregion
                            }
                            // Re-armed after dispatch, so frames are handled one at a time in
                            // order of arrival; unknown command codes fall through the switch and
                            // are ignored.
                            ns.BeginRead(client.buffer, 0, client.buffer.Length, TCPCallBack, client);
                        }
                        else ns.BeginRead(client.buffer, 0, client.buffer.Length, TCPCallBack, client);
                    }
                    else
                    {
                        // Dispose runs before the event, so handlers see a client that has already
                        // been released.
                        client.Dispose();
                        NetDisConnect?.Invoke();
                    }
                }

            }
            catch (Exception ex)
            {
                // A reset connection throws in EndRead: the client is let go as on a closed one.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ServerInfo);
                Dispose();
                NetDisConnect?.Invoke();
            }



        }
        #endregion
        #region 订阅发送
        /// <summary>
        /// 初始化订阅
        /// </summary>
        private void InitializeScription(Byte[] recdata)
        {
            try
            {
                lock (lockscription)
                {
                    // A new subscription request replaces the old one entirely; nodes not named
                    // again stop being pushed.
                    this.ScriptionNodes.Clear();
                    List<byte[]> listAddr = new List<byte[]>();
                    // The body after the two header bytes is a run of 2-byte node ids, and
                    // Take(j).Skip(i) cuts bytes [i, j). Example: a 6-byte frame gives chunks
                    // [2,3] and [4,5], two ids.
                    int j = 4;
                    for (int i = 2; i < recdata.Count(); i += 2)
                    {
                        // With an odd body length the last chunk has one byte, and ToUInt16 on it
                        // can throw; the error is logged, leaving the list cleared and perhaps
                        // only partly refilled.
                        listAddr.Add(recdata.Take(j).Skip(i).ToArray());
                        j += 2;
                    }

                    // The device is found by this frame's DeviceNo; an unknown number leaves the
                    // subscription empty.
                    ISubDevice Device = subDevices.Where(d => d.DeviceNo == DeviceNo).FirstOrDefault();

                    TimeSpan tsCurrent = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                    Int64 CurrentTimes = (Int64)tsCurrent.TotalMilliseconds;

                    // Matching walks the device's node list, so entries follow the device's node
                    // order, each node is added at most once even if its id is requested twice,
                    // and requested ids with no node are ignored.
                    if (Device != null && Device.SubItems != null)
                    {
                        foreach (var NodeItem in Device.SubItems)
                        {
                            foreach (byte[] AddrItem in listAddr)
                            {
                                if (NodeItem.NodeId == BitConverter.ToUInt16(AddrItem, 0))
                                {
                                    NodeItem.ReadTimeline = CurrentTimes;
                                    // IsOperation true with a null snapshot makes the next pass
                                    // push this node whatever its value.
                                    ScriptionNodes.Add(new KeyValuePair<ISubNode, NodeValue>(NodeItem, new NodeValue() { IsOperation = true, Value = null }));
                                    break;
                                }
                            }
                        }
                    }
                    // System items are matched the same way but have Timestamp reset instead of
                    // ReadTimeline.
                    if (Device != null && Device.SystemItems != null)
                    {
                        foreach (var NodeItem in Device.SystemItems)
                        {
                            foreach (byte[] AddrItem in listAddr)
                            {

                                if (NodeItem.NodeId == BitConverter.ToUInt16(AddrItem, 0))
                                {
                                    // For node 65501 a zero Timestamp makes Subscription report
                                    // true on its first pass, since it is far more than 500 ms
                                    // old.
                                    NodeItem.Timestamp = 0;
                                    ScriptionNodes.Add(new KeyValuePair<ISubNode, NodeValue>(NodeItem, new NodeValue() { IsOperation = true, Value = null }));
                                    break;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ServerInfo);
            }
        }
        #endregion
        #region 读取区
        /// <summary>
        /// 读取数据
        /// </summary>
        private async void ReadReceive(Byte[] recdata)
        {
            try
            {
                // The reply names this request's device: DeviceNo changes when another command arrives meanwhile.
                Byte deviceNo = DeviceNo;
                // Each entry pairs a requested node with a NodeValue that receives the node's
                // value once its Read flag is cleared.
                List<KeyValuePair<ISubNode, NodeValue>> ReadNodes = new List<KeyValuePair<ISubNode, NodeValue>>();
                List<byte[]> listAddr = new List<byte[]>();
                // Same 2-byte id layout as a subscription request.
                int j = 4;
                for (int i = 2; i < recdata.Count(); i += 2)
                {
                    listAddr.Add(recdata.Take(j).Skip(i).ToArray());
                    j += 2;
                }

                // DeviceNo still holds this frame's number here, because the lookup runs before
                // the first await.
                ISubDevice FatekDecice = subDevices.Where(d => d.DeviceNo == DeviceNo).FirstOrDefault();
                TimeSpan tsCurrent = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                Int64 CurrentTimes = (Int64)tsCurrent.TotalMilliseconds;
                if (FatekDecice != null && FatekDecice.SubItems != null)
                {
                    foreach (var NodeItem in FatekDecice.SubItems)
                    {
                        foreach (byte[] AddrItem in listAddr)
                        {
                            if (NodeItem.NodeId == BitConverter.ToUInt16(AddrItem, 0))
                            {
                                // Read = true marks the node as waiting; the poll below takes the
                                // flag going back to false as the value being ready, and this
                                // class clears it itself only on timeout.
                                NodeItem.ReadTimeSpan = CurrentTimes;
                                NodeItem.Read = true;
                                // IsOperation false marks the answer as still pending.
                                ReadNodes.Add(new KeyValuePair<ISubNode, NodeValue>(NodeItem, new NodeValue() { IsOperation = false, Value = null }));
                                break;
                            }
                        }
                    }
                }
                CancellationTokenSource cts = new CancellationTokenSource();
                CancellationToken ctkn = cts.Token;
                // The reply is built in a callback on the token, which runs when cts.Cancel is
                // called after polling ends, so one reply is sent per request.
                ctkn.Register(() =>
                {
                    #region 发送数据
                    List<byte[]> sendItems = new List<byte[]>();
                    foreach (var item in ReadNodes)
                    {//发送数据字节 2字节+1字节+1字节+? 字节           = 4字节+数据长度 节点号 [0,1]  类型[2] 状态[3] 值[4,?]
                        byte[] sendItem = new byte[8];      //初始化数据大小
                        byte[] Addr = BitConverter.GetBytes(item.Key.NodeId);     //  获取节点号
                        Addr.CopyTo(sendItem, 0);           //拷贝地址到[0,1]
                        sendItem[2] = (Byte)item.Key.DataType;         //拷贝数据到[2] 获取数据类型
                        // IsOperation true means the poll saw the Read flag cleared and captured a
                        // value.
                        if (item.Value.IsOperation)
                        {
                            // Same type-name check as in Subscription: status 0 with the value
                            // right-aligned, or 10 with zero value bytes on a mismatch.
                            if (item.Value.Value.GetType().Name == item.Key.DataType.ToString())
                            {
                                sendItem[3] = 0;
                                switch (item.Key.DataType)
                                {
                                    case TypeCode.Boolean:
                                        byte[] value = BitConverter.GetBytes((Boolean)item.Value.Value);
                                        value.CopyTo(sendItem, sendItem.Length - value.Length);
                                        break;
                                    case TypeCode.Int16:
                                        byte[] Int16Value = BitConverter.GetBytes((Int16)item.Value.Value);
                                        Int16Value.CopyTo(sendItem, sendItem.Length - Int16Value.Length);
                                        break;
                                    case TypeCode.UInt16:
                                        byte[] UInt16Value = BitConverter.GetBytes((UInt16)item.Value.Value);
                                        UInt16Value.CopyTo(sendItem, sendItem.Length - UInt16Value.Length);
                                        break;
                                    case TypeCode.Int32:
                                        byte[] Int32Value = BitConverter.GetBytes((Int32)item.Value.Value);
                                        Int32Value.CopyTo(sendItem, sendItem.Length - Int32Value.Length);
                                        break;
                                    case TypeCode.UInt32:
                                        byte[] UInt32Value = BitConverter.GetBytes((UInt32)item.Value.Value);
                                        UInt32Value.CopyTo(sendItem, sendItem.Length - UInt32Value.Length);
                                        break;
                                    case TypeCode.Single:
                                        byte[] SingleValue = BitConverter.GetBytes((Single)item.Value.Value);
                                        SingleValue.CopyTo(sendItem, sendItem.Length - SingleValue.Length);
                                        break;
                                }
                            }
                            else
                            {
                                sendItem[3] = 10;
                            }

                        }
                        else
                        {
                            // A node still waiting at the end gets status 20, and its Read flag is
                            // cleared so it is not left marked after the reply.
                            item.Key.Read = false;
                            sendItem[3] = 20;
                        }
                        sendItems.Add(sendItem);
                    }
                    // An unknown device or no matching ids leaves the list empty, and then no
                    // reply is sent at all.
                    if (sendItems.Count > 0)
                    {
                        // Same frame shape as a subscription push but with the ReadData command:
                        // two header bytes plus 8 per node.
                        byte[] sendData = new byte[sendItems.Count() * 8 + 2];

                        sendData[0] = (Byte)EComCode.ReadData;
                        sendData[1] = deviceNo;
                        for (int i = 0; i < sendItems.Count; i++)
                        {
                            sendItems[i].CopyTo(sendData, i * 8 + 2);
                        }
                        SendData(sendData);
                    }
                    #endregion
                });

                // Polls every 50 ms, adding 50 to Count each round, so it gives up after 40
                // rounds, about 2000 ms plus loop time, or earlier once every node has a value.
                await Task.Run(() =>
                {
                    try
                    {
                        int Count = 0;
                        while (Count < 2000)
                        {
                            foreach (var item in ReadNodes)
                            {
                                if (!item.Key.Read)
                                {
                                    // The node's value is taken at the moment its flag is seen
                                    // cleared, and that copy is what the reply encodes.
                                    item.Value.Value = item.Key.Value;
                                    item.Value.IsOperation = true;
                                }
                            }

                            // Stops once no entry is pending; with an empty list this holds on the
                            // first round.
                            if (ReadNodes.Where(io => !io.Value.IsOperation).Count() == 0)
                            {
                                break;
                            }
                            Count += 50;
                            Task.Delay(50).Wait();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.ServerInfo);
                    }
                }, ctkn).ContinueWith(t => Task.Delay(100), ctkn);
                // The ContinueWith lambda returns the Task.Delay task without awaiting it, so the
                // await above ends as soon as polling does; Cancel then runs the reply callback on
                // this thread, and with true the first exception from it reaches the catch below.
                cts.Cancel(true);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ServerInfo);
            }
        }
        #endregion
        #region 写入区
        /// <summary>
        /// 写入数据
        /// </summary>
        private async void WriteReceive(Byte[] recdata)
        {
            try
            {
                // Copied for the same reason as in ReadReceive: the reply names this request's
                // device.
                Byte deviceNo = DeviceNo;
                List<KeyValuePair<ISubNode, NodeValue>> WriteNodes = new List<KeyValuePair<ISubNode, NodeValue>>();
                List<byte[]> listAddr = new List<byte[]>();
                // The body is a run of 7-byte records: id at [0,1], type code at [2], value
                // right-aligned in [3..6]. Example: a 16-byte frame gives records at [2..8] and
                // [9..15].
                int j = 9;
                for (int i = 2; i < recdata.Count(); i += 7)
                {
                    listAddr.Add(recdata.Take(j).Skip(i).ToArray());
                    j += 7;
                }

                // The lookup runs before the first await, so DeviceNo is still this frame's
                // number.
                ISubDevice FatekDecice = subDevices.Where(d => d.DeviceNo == DeviceNo).FirstOrDefault();
                TimeSpan tsCurrent = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                Int64 CurrentTimes = (Int64)tsCurrent.TotalMilliseconds;
                if (FatekDecice != null && FatekDecice.SubItems != null)
                {
                    foreach (var NodeItem in FatekDecice.SubItems)
                    {
                        foreach (byte[] AddrItem in listAddr)
                        {
                            // Only the first two bytes of a record form the id.
                            if (NodeItem.NodeId == BitConverter.ToUInt16(AddrItem.Take(2).ToArray(), 0))
                            {

                                // A record whose type byte differs from the node's declared
                                // DataType is not written and goes straight to status 10.
                                if (AddrItem[2] == (Byte)NodeItem.DataType)
                                {
                                    // Write = true marks the node as waiting for the write; the
                                    // poll below takes the flag going back to false as done.
                                    NodeItem.WriteTimeSpan = CurrentTimes;
                                    NodeItem.Write = true;
                                    // Offsets follow the right-aligned layout: Boolean at [6],
                                    // 16-bit at [5..6], 32-bit and Single at [3..6]; for any other
                                    // TypeCode WriteValue keeps its old value though the node is
                                    // still flagged.
                                    switch (NodeItem.DataType)
                                    {
                                        case TypeCode.Boolean:
                                            NodeItem.WriteValue = BitConverter.ToBoolean(AddrItem, 6);
                                            break;
                                        case TypeCode.Int16:
                                            NodeItem.WriteValue = BitConverter.ToInt16(AddrItem, 5);
                                            break;
                                        case TypeCode.UInt16:
                                            NodeItem.WriteValue = BitConverter.ToUInt16(AddrItem, 5);
                                            break;
                                        case TypeCode.Int32:
                                            NodeItem.WriteValue = BitConverter.ToInt32(AddrItem, 3);
                                            break;
                                        case TypeCode.UInt32:
                                            NodeItem.WriteValue = BitConverter.ToUInt32(AddrItem, 3);
                                            break;
                                        case TypeCode.Single:
                                            NodeItem.WriteValue = BitConverter.ToSingle(AddrItem, 3);
                                            break;
                                    }



                                    // Good and pending until the node's Write flag is cleared.
                                    WriteNodes.Add(new KeyValuePair<ISubNode, NodeValue>(NodeItem, new NodeValue() { IsOperation = false, StatusCode = StatusCode.Good, Value = null }));
                                }
                                else
                                {
                                    // Bad entries start finished so the poll loop does not wait on
                                    // them.
                                    WriteNodes.Add(new KeyValuePair<ISubNode, NodeValue>(NodeItem, new NodeValue() { IsOperation = true, StatusCode = StatusCode.Bad, Value = null }));
                                }
                                // The break stops at the first matching record, so if an id
                                // appears twice only the first record is applied.
                                break;
                            }
                        }
                    }
                }
                CancellationTokenSource cts = new CancellationTokenSource();
                CancellationToken ctkn = cts.Token;
                ctkn.Register(() =>
                {
                    #region 发送数据
                    List<byte[]> sendItems = new List<byte[]>();
                    foreach (var item in WriteNodes)
                    {//发送数据字节 2字节+1字节+1字节 = 4字节 节点号 [0,1]  类型[2] 状态[3]
                        // Write replies carry no value, so each item is 4 bytes: id, type, status.
                        byte[] sendItem = new byte[4];      //初始化数据大小
                        byte[] Addr = BitConverter.GetBytes(item.Key.NodeId);     //  获取节点号
                        Addr.CopyTo(sendItem, 0);           //拷贝地址到[0,1]
                        sendItem[2] = (Byte)item.Key.DataType;         //拷贝数据到[2] 获取数据类型
                        // Status is 10 for a type mismatch, 0 once the write flag was cleared in
                        // time, and 20 on timeout, in which case the flag is cleared here.
                        if (item.Value.StatusCode == StatusCode.Bad)
                        {
                            sendItem[3] = 10;
                        }
                        else
                        {
                            if (item.Value.IsOperation)
                            {
                                sendItem[3] = 0;
                            }
                            else
                            {
                                item.Key.Write = false;
                                sendItem[3] = 20;
                            }
                        }


                        sendItems.Add(sendItem);
                    }
                    if (sendItems.Count > 0)
                    {
                        // Example: three nodes give 2 + 3 × 4 = 14 bytes.
                        byte[] sendData = new byte[sendItems.Count() * 4 + 2];

                        sendData[0] = (Byte)EComCode.WriteData;
                        sendData[1] = deviceNo;
                        for (int i = 0; i < sendItems.Count; i++)
                        {
                            sendItems[i].CopyTo(sendData, i * 4 + 2);
                        }
                        SendData(sendData);
                    }
                    #endregion
                });

                // Same 50 ms poll with a 2000 ms limit as in ReadReceive, but only the flag is
                // tracked, since no value is returned.
                await Task.Run(() =>
                {
                    try
                    {
                        int Count = 0;
                        while (Count < 2000)
                        {
                            foreach (var item in WriteNodes)
                            {
                                if (!item.Key.Write)
                                {
                                    item.Value.IsOperation = true;
                                }
                            }

                            if (WriteNodes.Where(io => !io.Value.IsOperation).Count() == 0)
                            {
                                break;
                            }
                            Count += 50;
                            Task.Delay(50).Wait();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.ServerInfo);
                    }
                }, ctkn).ContinueWith(t => Task.Delay(100), ctkn);
                // As in ReadReceive, cancelling runs the reply callback, which builds and sends
                // the reply.
                cts.Cancel(true);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ServerInfo);
            }
        }
        #endregion
        #region 发送区
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data">数据</param>
        public Boolean SendData(Byte[] data)
        {
            try
            {
                // Called from the subscription thread and from the read and write reply callbacks;
                // it takes none of the class's locks.
                if (TcpClient != null && TcpClient.Connected)
                {
                    // Written inside the try, so a client that is already gone is only logged.
                    TcpClient.GetStream().Write(data, 0, data.Length);
                    // True means the bytes were handed to the stream, not that the peer received
                    // them.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ServerInfo);
                return false;
            }
        }


        #region 判断客户端
        /// <summary>
        /// 心跳包
        /// </summary>
        byte[] KeepAlive(int onOff, int keepAliveTime, int keepAliveinterval)
        {
            // The 12 bytes are three 32-bit integers in the order on/off, idle time, probe
            // interval, as the KeepAliveValues socket control expects; both times are in
            // milliseconds.
            byte[] bufferBytes = new byte[12];
            BitConverter.GetBytes(onOff).CopyTo(bufferBytes, 0);
            BitConverter.GetBytes(keepAliveTime).CopyTo(bufferBytes, 4);
            BitConverter.GetBytes(keepAliveinterval).CopyTo(bufferBytes, 8);

            return bufferBytes;
        }
        #endregion
        #endregion

        #region 资源释放
        void IDisposable.Dispose()
        {
            // An explicit interface member is not found by simple name lookup, so this call
            // reaches the Dispose visible on the class, the same one TCPCallBack uses, rather than
            // recursing.
            this.Dispose();
        }
        #endregion




    }



}
