/*
 * Reads and writes the data points of one PLC device over TCP with binary request frames.
 * OperationAddress, run first by the thread the constructor starts and then on each timer expiry,
 * alternates between a read phase and a write phase: it selects the points due, builds a frame
 * with a Build method and sends it with a NetCallback holding the start point, the expected reply
 * length and the phase. Operation_Complete receives the reply, parses it with the matching Return
 * method and updates the points. Both run under one lock, and each point's OperationFlag, compared
 * with ReadFlag or WriteFlag, tells whether the point was served this round.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Text;
using System.Threading;
using System.Text.RegularExpressions;

using RedisService;
using MIMETIA.Interface;
using MIMETIA.Interface.NeWork;

namespace MIMETIA.Mitsubishi_Q
{
    /// <summary>
    /// 根据通讯协议封装完之后的运行操作
    /// </summary>
    public class Operation
    {
        //对中心节点内部的操作
        #region 对中心节点内部的操作

        private QDevice DeviceItem;

        /// <summary>
        /// The timer, the server endpoint and the TCP client are all created before the polling
        /// thread starts, because OperationAddress uses each of them on its first pass.
        /// </summary>
        public Operation(QDevice DeviceItem)
        {
            this.DeviceItem = DeviceItem;

            // The timer interval is 200 ms, the lowest value the note after it allows: a request
            // can take four passes, within the reference server's 2 s wait. While the timer runs,
            // OperationAddress sends nothing.
            duOperation = new DuFunction("Operation", 200);//定义发送时间限制，最低200
            // Each expiry of this timer calls OperationAddress again through
            // du_TimeElapsedComplete, which keeps the polling going after the first pass.
            duOperation.TimeElapsedComplete += new DuFunction.DountdownEventArgs(du_TimeElapsedComplete);

            //服务端
            netServer = new NetServer();
            // netServer only carries the device's endpoint; it is handed to every Send call below
            // rather than opened here.
            netServer.RemoteIP = DeviceItem.RemoteIP;
            netServer.RemotePort = DeviceItem.RemotePort;
            //客户端
            netTcpClientOperation = new NetTCPClient<Node>();
            // Every reply, read or write, reaches the points through this handler, so
            // Operation_Complete is where Read, Write and OperationFlag get cleared or flipped.
            netTcpClientOperation.NetComplete += Operation_Complete;
            //socket 请求
            Thread HttpOperationThread = new Thread(OperationThread);
            // This thread makes the first pass of OperationAddress; each pass restarts the timer,
            // whose expiry makes the next pass. Any exception it raises is logged rather than
            // ending the process.
            HttpOperationThread.Start();
        }//Operation


        #region Operation
        /// <summary>处理公用请求线程</summary>
        private void OperationThread(object obj)
        {
            try
            {
                // The first pass has no timer running yet, so it is free to send right away.
                OperationAddress();//
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.高抛异常);
            }
        }


        //操作锁
        private object lockAOperation = new object();

        /// <summary>计时器</summary>
        DuFunction duOperation;
        /// <summary>
        /// 测试
        /// </summary>
        /// <param name="duName"></param>
        void du_TimeElapsedComplete(string duName)
        {
            // The pass itself checks the timer state and the phase, so an expiry that finds
            // nothing to do still ends by restarting the timer in OperationAddress's finally
            // block.
            OperationAddress();
        }


        /// <summary>服务端</summary>
        NetServer netServer;
        //tcp客户端
        NetTCPClient<Node> netTcpClientOperation;


        //超时 当超过一定时间没有被读取或者写入，优先对其操作
        readonly int TimeOut = 1000;//
        //起始指针
        /// <summary>
        /// 对输入节点优先级处理
        /// </summary>
        private void OperationAddress()
        {
            // Builds and sends at most one request per call. IsRead picks the phase; within it,
            // the first pending point in element-then-address order fixes the start, and when no
            // point is pending the phase's flag and IsRead both flip so the next pass starts a
            // fresh round of the other phase.
            try
            {
                // The same lock guards Operation_Complete, so a pass never selects points while a
                // reply is changing their Read, Write, Value or OperationFlag.
                lock (lockAOperation)
                {
                    if (DeviceItem != null)
                    {
                        //当前时间
                        DateTime t1 = DateTime.Now;//当前时间  
                        // Current time in milliseconds since 1970-01-01. It is compared with each
                        // point's ReadTimeline (kept fresh by a subscription) and WriteTimeSpan,
                        // which must use the same base.
                        DateTime t2 = new DateTime(1970, 1, 1, 0, 0, 0, 0);//1970年时间  
                        // With TimeOut 1000 a point qualifies in the filters below when its flag
                        // is set or its timestamp is at most 1000 ms behind CurrentTimes; at
                        // CurrentTimes 50,000 a ReadTimeline of 49,200 qualifies and 48,900 does
                        // not.
                        var CurrentTimes = (long)(t1 - t2).TotalMilliseconds;

                        // Nothing is sent while the timer is enabled; Operation_Complete stops it
                        // in its finally block, and this method starts it again in its own finally
                        // block whatever happened.
                        if (!duOperation.timersTimer.Enabled)
                        {
                            // Each builder reports through Length how many reply bytes it expects,
                            // and that number travels with the callback to the TCP client.
                            int Length = 0;

                            //开始处理读操作
                            if (duOperation.IsRead)
                            {
                                #region //读操作



                                //筛选后的集合
                                var FilterAddress = DeviceItem.SubItems.Where(rItem =>
                                rItem.Read || !(rItem.ReadTimeline < CurrentTimes - TimeOut)).Select(rItem => (Node)rItem).OrderBy
                                (ob => ob.QSoftElement).ThenBy(ob => ob.QAddressNumber).ToList();

                                //起始位
                                Node StartQItem = FilterAddress.Where(o => o.OperationFlag == duOperation.ReadFlag).FirstOrDefault();
                                // StartQItem is the lowest element and then lowest address among
                                // points whose OperationFlag still equals ReadFlag, meaning not
                                // yet read this round; its DataType decides between a bit read and
                                // a word read.
                                if (StartQItem != null)
                                {
                                    //判断为bit操作
                                    if (StartQItem.DataType == TypeCode.Boolean)
                                    {
                                        #region 构建bit报文

                                        // Only points of the start's element that are still
                                        // pending count here, so the request runs from StartQItem
                                        // towards this address; other elements wait for later
                                        // passes. For example, pending M100, M105 and M120 give
                                        // MaxAddrNumber 120.
                                        int MaxAddrNumber = FilterAddress.Where(o => o.OperationFlag == duOperation.ReadFlag && o.QSoftElement == StartQItem.QSoftElement).Max(m => m.QAddressNumber);

                                        byte[] sendbytes = BuildReadBit(StartQItem, MaxAddrNumber, out Length);

                                        // OperationType takes IsRead, which is true in this
                                        // branch, so Operation_Complete sends the reply to the
                                        // read parsers.
                                        netTcpClientOperation.Send(netServer, new NetCallback<Node>() { StartItem = StartQItem, Length = Length, OperationType = duOperation.IsRead }, sendbytes);

                                        #endregion
                                    }
                                    else
                                    {
                                        #region 构建Byte报文

                                        // Word points use the same range logic but BuildReadByte,
                                        // whose counts are in words.
                                        int MaxAddrNumber = FilterAddress.Where(o => o.OperationFlag == duOperation.ReadFlag && o.QSoftElement == StartQItem.QSoftElement).Max(m => m.QAddressNumber);

                                        byte[] sendbytes = BuildReadByte(StartQItem, MaxAddrNumber, out Length);

                                        netTcpClientOperation.Send(netServer, new NetCallback<Node>() { StartItem = StartQItem, Length = Length, OperationType = duOperation.IsRead }, sendbytes);

                                        #endregion
                                    }//else
                                }
                                else
                                {
                                    //修改标志位
                                    duOperation.ReadFlag = !duOperation.ReadFlag;
                                    // Together with the ReadFlag flip above: every point marked as
                                    // served now equals ReadFlag again and becomes pending for the
                                    // next read round, while the next pass turns to writes. This
                                    // pass sends nothing.
                                    duOperation.IsRead = !duOperation.IsRead;
                                }
                                #endregion
                            }
                            else
                            {
                                #region //写操作



                                //筛选后的集合
                                var FilterAddress = DeviceItem.SubItems.Where(rItem =>
                                rItem.Write || !(rItem.WriteTimeSpan < CurrentTimes - TimeOut)).Select(rItem => (Node)rItem).OrderBy
                                (ob => ob.QSoftElement).ThenBy(ob => ob.QAddressNumber).ToList();

                                //起始位
                                Node StartQItem = FilterAddress.Where(o => o.OperationFlag == duOperation.WriteFlag).FirstOrDefault();
                                // ItemValues lists the points put into the frame, so the write
                                // reply handlers know which points to clear.
                                NetCallback<Node> netCallBack = new NetCallback<Node>();

                                netCallBack.ItemValues = new List<Node>();
                                if (StartQItem != null)
                                {
                                    //判断为bit操作
                                    if (StartQItem.DataType == TypeCode.Boolean)
                                    {
                                        #region 构建bit报文
                                        // Every Boolean point in FilterAddress goes into the frame
                                        // in address order, whatever its OperationFlag or element,
                                        // up to 188 per request; StartQItem only decides that this
                                        // is a bit write.
                                        foreach (var item in FilterAddress.Where(ty => ty.DataType == TypeCode.Boolean).OrderBy(qan => qan.QAddressNumber))//限制最多188位
                                        {
                                            if (netCallBack.ItemValues.Count < 188)
                                            {
                                                // The new Node carries just the address fields and
                                                // the 0 or 1 value that BuildWriteRandomBit reads.
                                                Node TagItem = new Node();
                                                TagItem.Address = item.Address;
                                                TagItem.QAddressNumber = item.QAddressNumber;
                                                TagItem.QSoftElement = item.QSoftElement;
                                                TagItem.DataType = item.DataType;

                                                bool WriteValue = false;
                                                // Worked cases: "True" or "false" parse directly;
                                                // "1" fails to parse and then matches the "1" test,
                                                // giving 1; a null WriteValue becomes "0", fails to
                                                // parse and gives 0; any other text gives 0.
                                                bool Parsed = bool.TryParse(item.WriteValue == null ? "0" : item.WriteValue.ToString(), out WriteValue);
                                                TagItem.Value = Parsed ? (WriteValue ? 1 : 0) : (item.WriteValue?.ToString() == "1" ? 1 : 0);
                                                netCallBack.ItemValues.Add(TagItem);
                                            }
                                            else
                                            {
                                                break;
                                            }

                                        }


                                        netCallBack.StartItem = StartQItem;

                                        // The bit frame holds one entry per listed point, each
                                        // with its own address and element, so points need not be
                                        // contiguous.
                                        byte[] sendbytes = BuildWriteRandomBit(netCallBack, out Length);
                                        netCallBack.Length = Length;
                                        // OperationType false sends the reply to the write parsers
                                        // in Operation_Complete.
                                        netCallBack.OperationType = false;
                                        //报文写入队列
                                        netTcpClientOperation.Send(netServer, netCallBack, sendbytes);

                                        #endregion
                                    }
                                    else
                                    {
                                        #region 构建Byte报文

                                        int PreStartAddress = StartQItem.QAddressNumber;// 
                                        // Non-Boolean points go in address order, whatever their
                                        // OperationFlag or element, up to 130 per request.
                                        foreach (var item in FilterAddress.Where(ty => !(ty.DataType == TypeCode.Boolean)).OrderBy(qan => qan.QAddressNumber))//限制最多130位
                                        {

                                            if (netCallBack.ItemValues.Count < 130)
                                            {
                                                Node TagItem = new Node();
                                                TagItem.Address = item.Address;
                                                TagItem.QAddressNumber = item.QAddressNumber;
                                                TagItem.QSoftElement = item.QSoftElement;
                                                TagItem.DataType = item.DataType;
                                                // A null WriteValue is sent as "0";
                                                // BuildWriteRandomByte converts Value with Convert
                                                // for the point's DataType, and a value that does
                                                // not convert makes it log and return an empty
                                                // frame.
                                                TagItem.Value = item.WriteValue == null ? "0" : item.WriteValue;
                                                netCallBack.ItemValues.Add(TagItem);
                                            }
                                            else
                                            {
                                                break;
                                            }

                                        }

                                        netCallBack.StartItem = StartQItem;

                                        byte[] sendbytes = BuildWriteRandomByte(netCallBack, out Length);
                                        netCallBack.Length = Length;

                                        netCallBack.OperationType = false;
                                        //报文写入队列
                                        netTcpClientOperation.Send(netServer, netCallBack, sendbytes);

                                        #endregion
                                    }//else
                                }
                                else
                                {
                                    //修改标志位
                                    duOperation.WriteFlag = !duOperation.WriteFlag;
                                    // Together with the WriteFlag flip above: the write round is
                                    // over, served points become pending again for the next write
                                    // round, and the next pass goes back to reading.
                                    duOperation.IsRead = !duOperation.IsRead;
                                }
                                #endregion
                            }//else

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and, through finally, the timer still starts, so polling
                // continues with a later pass.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
            finally
            {
                //启动计数器
                duOperation.Start();
            }
        }//

        /// <summary>
        /// 操作完成
        /// </summary>
        void Operation_Complete(object sender, NetCallback<Node> netCallback, byte[] data)
        {
            // The callback tells which phase the reply belongs to; the parser is picked from the
            // start point's DataType, the same test the request builder used, so the reply layout
            // matches the parser.
            try
            {
                lock (lockAOperation)
                {
                    if (netCallback != null)
                    {
                        // OperationType is true only for callbacks built in the read phase of
                        // OperationAddress.
                        if (netCallback.OperationType)
                        {
                            //读操作返回
                            int Errors = 0;
                            List<Node> ItemValues;
                            if (netCallback.StartItem.DataType == TypeCode.Boolean)
                            {
                                //位操作
                                ItemValues = ReturnReadBit(data, netCallback.StartItem, out Errors);
                            }
                            else
                            {
                                //字节操作
                                ItemValues = ReturnReadByte(data, netCallback.StartItem, out Errors);
                            }
                            // A parser returns null only when it threw. An error or short reply
                            // gives an empty list instead, so ReturnRead updates nothing, the
                            // points keep OperationFlag equal to ReadFlag and the next pass asks
                            // for the same start again.
                            if (netCallback.StartItem != null && ItemValues != null)
                            {
                                //返回数
                                ReturnRead(netCallback.StartItem, ItemValues);
                            }
                        }
                        else
                        {
                            //写操作返回
                            int Errors = 0;
                            if (netCallback.StartItem.DataType == TypeCode.Boolean)
                            {
                                //位操作
                                ReturnWriteRandomBit(data, netCallback, out Errors);
                            }
                            else
                            {
                                //字节操作
                                ReturnWriteRandomByte(data, netCallback, out Errors);
                            }
                        }//else
                    }//if (netCallback != null)

                }//lock (lockAOperation)

            }
            catch (Exception ex)
            {
                // After logging, the finally block stops the timer, whose Enabled state is what
                // OperationAddress checks before it sends the next request.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
            finally
            {
                //停止计数器
                duOperation.Stop();
            }
        }//

        /// <summary>
        /// 读请求返回
        /// </summary>
        /// <param name="StartItem">起始结构体</param>
        /// <param name="ItemValues">数据列表</param>
        private void ReturnRead(Node StartItem, List<Node> ItemValues)
        {
            // Only points of the start's element that are still pending this round are matched, by
            // element and address, against the parsed values; a pending point with no returned
            // value stays pending.
            try
            {
                //筛选后的集合
                var FilterAddress = DeviceItem.SubItems.Where(rItem =>
               ((Node)rItem).OperationFlag == duOperation.ReadFlag && ((Node)rItem).QSoftElement == StartItem.QSoftElement).Select(rItem => (Node)rItem).OrderBy
               (ob => ob.QSoftElement).ThenBy(ob => ob.QAddressNumber).ToList();

                foreach (var item in FilterAddress)
                {
                    foreach (var theitem in ItemValues)
                    {
                        if (item.QSoftElement == theitem.QSoftElement && item.QAddressNumber == theitem.QAddressNumber)
                        {
                            // Word reads deliver raw bytes, which ToValue converts by the point's
                            // DataType, while bit reads deliver bools that are stored as they are.
                            // Clearing Read and setting OperationFlag to the opposite of ReadFlag
                            // marks the point as served, so the next pass's StartQItem moves past
                            // it.
                            item.Value = theitem.Value is byte[] raw ? ToValue(raw, item.DataType) : theitem.Value;
                            item.Read = false;
                            item.OperationFlag = !duOperation.ReadFlag;
                            // Each point takes the first matching value and stops searching.
                            break;
                        }
                    }//for
                }//for

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.高抛异常);
            }
        }//

        /// <summary>
        /// Turns the raw little-endian bytes of a word read into the point's DataType.
        /// </summary>
        private static object ToValue(byte[] raw, TypeCode dataType)
        {
            // For raw bytes 34 12 78 56, Int16 gives 0x1234 = 4660, UInt32 gives 0x56781234 and
            // UInt16 gives 4660; 32-bit types take the following word as their high half.
            switch (dataType)
            {
                case TypeCode.Int16: return BitConverter.ToInt16(raw, 0);
                case TypeCode.Int32: return BitConverter.ToInt32(raw, 0);
                case TypeCode.UInt32: return BitConverter.ToUInt32(raw, 0);
                case TypeCode.Single: return BitConverter.ToSingle(raw, 0);
                // Every other DataType, Boolean included, is read as an unsigned 16-bit word from
                // the first two bytes.
                default: return BitConverter.ToUInt16(raw, 0);
            }
        }

        /// <summary>
        /// 构建读请求返回bit报文
        /// </summary>
        /// <param name="StartItem"></param>
        /// <returns>返回报文</returns>
        private byte[] BuildReadBit(Node StartItem, int MaxAddrNumber, out int Length)
        {
            // First sets StartItem.OperationLength, the number of bits to read: at most 1792,
            // never past the end of the element's address range, and no further than MaxAddrNumber
            // + 1. Then it builds the fixed header, the 3-byte address, the element byte and the
            // 2-byte count.
            try
            {

                if (StartItem.QSoftElement == QSoftElementEnum.X || StartItem.QSoftElement == QSoftElementEnum.Y)
                {
                    // X at 300: 300 + 1792 = 2092 ≥ 2047, so the length is 2048 − 300 = 1748,
                    // ending at the last address 2047. X at 100: 1892 < 2047, so the full 1792.
                    if (StartItem.QAddressNumber + 1792 >= 2047)//X Y有效地址范围0-7FF
                    {
                        StartItem.OperationLength = 2048 - StartItem.QAddressNumber;
                    }
                    else//更允许的扫描范围
                    {
                        StartItem.OperationLength = 1792;
                    }
                }
                else if (StartItem.QSoftElement == QSoftElementEnum.L || StartItem.QSoftElement == QSoftElementEnum.S)
                {
                    if (StartItem.QAddressNumber + 1792 >= 8191)//L S有效地址范围0-1FFF
                    {
                        StartItem.OperationLength = 8192 - StartItem.QAddressNumber;
                    }
                    else//更允许的扫描范围
                    {
                        StartItem.OperationLength = 1792;
                    }
                }
                else if (StartItem.QSoftElement == QSoftElementEnum.M)
                {
                    // M has two accepted ranges, 0–8191 and 9000 upwards with the limit 9216; a
                    // start from 8192 to 8999 gets length 0.
                    if (StartItem.QAddressNumber <= 8191)//M 有效地址范围0-1FFF
                    {
                        if (StartItem.QAddressNumber + 1792 >= 8191)//M 有效地址范围0-1FFF
                        {
                            StartItem.OperationLength = 8192 - StartItem.QAddressNumber;
                        }
                        else//更允许的扫描范围
                        {
                            StartItem.OperationLength = 1792;
                        }
                    }
                    else if (StartItem.QAddressNumber >= 9000)
                    {
                        if (StartItem.QAddressNumber + 1792 >= 9215)
                        {
                            StartItem.OperationLength = 9216 - StartItem.QAddressNumber;
                        }
                        else//更允许的扫描范围
                        {
                            StartItem.OperationLength = 1792;
                        }
                    }
                    else
                    {
                        // A zero length still goes through the cap below and into the frame.
                        StartItem.OperationLength = 0;
                    }

                }
                else if (StartItem.QSoftElement == QSoftElementEnum.F || StartItem.QSoftElement == QSoftElementEnum.TS || StartItem.QSoftElement == QSoftElementEnum.TC)
                {
                    if (StartItem.QAddressNumber + 1792 >= 2047)//F TS TC有效地址范围0-7FF
                    {
                        StartItem.OperationLength = 2048 - StartItem.QAddressNumber;
                    }
                    else//更允许的扫描范围
                    {
                        StartItem.OperationLength = 1792;
                    }
                }
                else if (StartItem.QSoftElement == QSoftElementEnum.CC || StartItem.QSoftElement == QSoftElementEnum.CS)
                {
                    if (StartItem.QAddressNumber + 1792 >= 1023)//CC CS有效地址范围0-3FF
                    {
                        StartItem.OperationLength = 1024 - StartItem.QAddressNumber;
                    }
                    else//更允许的扫描范围
                    {
                        StartItem.OperationLength = 1792;
                    }
                }
                else if (StartItem.QSoftElement == QSoftElementEnum.B)
                {
                    if (StartItem.QAddressNumber + 1792 >= 4095)//B有效地址范围0-FFF
                    {
                        StartItem.OperationLength = 4096 - StartItem.QAddressNumber;
                    }
                    else//更允许的扫描范围
                    {
                        StartItem.OperationLength = 1792;
                    }
                }
                else
                {
                    // Elements not listed here are not bit elements for this method and get length
                    // 0.
                    StartItem.OperationLength = 0;
                }

                //位起始位置，扫描能力范围
                if (StartItem.OperationLength > MaxAddrNumber + 2 - StartItem.QAddressNumber)
                {
                    // Cap example: start M100 with MaxAddrNumber 120 gives 120 + 2 − 100 = 22
                    // bits, covering M100 to M121.
                    StartItem.OperationLength = MaxAddrNumber + 2 - StartItem.QAddressNumber;
                }



                // The request is these 15 fixed bytes, then 3 address bytes, 1 element byte and 2
                // count bytes: 21 bytes in all.
                byte[] Qr_Head = new byte[] { 0x50, 0x00, 0x00, 0xff, 0xff, 0x03, 0x00, 0x0c, 0x00, 0x10, 0x00, 0x01, 0x04, 0x01, 0x00 };

                // Address 300 is 0x12C, giving "00012C", split into 00, 01, 2C and reversed to 2C
                // 01 00, the low byte first.
                string str1 = System.Convert.ToString(StartItem.QAddressNumber, 16).PadLeft(6, '0');
                Match[] taps = Regex.Matches(str1, "\\w" + "{" + 2 + "}").Cast<Match>().ToArray();
                byte[] Address = new byte[taps.Length];
                for (int j = 0; j < taps.Length; j++)
                {
                    Address[j] = (byte)System.Convert.ToInt32(taps[j].ToString(), 16);
                }


                Array.Reverse(Address);


                byte b_ch = (byte)StartItem.QSoftElement;
                // The count is written as a little-endian Int16; 22 becomes 16 00.
                byte[] brand = BitConverter.GetBytes(Int16.Parse(StartItem.OperationLength.ToString()));



                // Offsets: 0–14 header, 15–17 address, 18 element code, 19–20 count.
                byte[] sourc = new byte[Qr_Head.Length + Address.Length + 1 + brand.Length];
                Qr_Head.CopyTo(sourc, 0);
                Address.CopyTo(sourc, Qr_Head.Length);
                sourc[Qr_Head.Length + Address.Length] = b_ch;
                brand.CopyTo(sourc, Qr_Head.Length + Address.Length + 1);

                string forMitsubitEthernet = System.BitConverter.ToString(sourc);

                // The reply is 11 header bytes plus the bits packed two per byte, rounded up: 22
                // bits give 11 + 11 = 22 bytes, and 21 bits also give 22.
                Length = (int)Math.Ceiling(((double)StartItem.OperationLength) / 2) + 11;
                return sourc;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.高抛异常);
                // On failure the caller still sends the empty frame, with an expected reply length
                // of 2.
                Length = 2;
                return new byte[0];
            }

        }
        /// <summary>
        /// 构建读请求返回word报文
        /// </summary>
        /// <param name="StartItem"></param>
        /// <returns>返回报文</returns>
        private byte[] BuildReadByte(Node StartItem, int MaxAddrNumber, out int Length)
        {
            // Same shape as BuildReadBit with counts in 16-bit words: at most 480 words, limited
            // to the element's range, then capped at MaxAddrNumber + 1.
            try
            {
                if (StartItem.QSoftElement == QSoftElementEnum.D)
                {
                    if (StartItem.QAddressNumber <= 8191)//D 有效地址范围0-1FFF
                    {
                        // D has two accepted ranges, 0–8191 and 9000 upwards with the limit 9256;
                        // a start from 8192 to 8999 gets length 0.
                        if (StartItem.QAddressNumber + 480 >= 8191)//D 有效地址范围0-1FFF
                        {
                            StartItem.OperationLength = 8192 - StartItem.QAddressNumber;
                        }
                        else//更允许的扫描范围
                        {
                            StartItem.OperationLength = 480;
                        }
                    }
                    else if (StartItem.QAddressNumber >= 9000)
                    {
                        if (StartItem.QAddressNumber + 480 >= 9255)
                        {
                            StartItem.OperationLength = 9256 - StartItem.QAddressNumber;
                        }
                        else//更允许的扫描范围
                        {
                            StartItem.OperationLength = 480;
                        }
                    }
                    else
                    {
                        StartItem.OperationLength = 0;
                    }
                }
                else if (StartItem.QSoftElement == QSoftElementEnum.R)
                {
                    if (StartItem.QAddressNumber + 480 >= 8191)//R 有效地址范围0-1FFF
                    {
                        StartItem.OperationLength = 8192 - StartItem.QAddressNumber;
                    }
                    else//更允许的扫描范围
                    {
                        StartItem.OperationLength = 480;
                    }
                }
                else if (StartItem.QSoftElement == QSoftElementEnum.ZR)
                {
                    // ZR's range goes up to 524287, which still fits the 3-byte address: 0x7FFFF
                    // becomes "07FFFF".
                    if (StartItem.QAddressNumber + 480 >= 524287)//ZR 有效地址范围0-7FFFF
                    {
                        StartItem.OperationLength = 524288 - StartItem.QAddressNumber;
                    }
                    else//更允许的扫描范围
                    {
                        StartItem.OperationLength = 480;
                    }
                }
                else if (StartItem.QSoftElement == QSoftElementEnum.TN)
                {
                    if (StartItem.QAddressNumber + 480 >= 2047)//TN 有效地址范围0-7FF
                    {
                        StartItem.OperationLength = 2048 - StartItem.QAddressNumber;
                    }
                    else//更允许的扫描范围
                    {
                        StartItem.OperationLength = 480;
                    }
                }
                else if (StartItem.QSoftElement == QSoftElementEnum.CN)
                {
                    if (StartItem.QAddressNumber + 480 >= 1023)//CN 有效地址范围0-3FF
                    {
                        StartItem.OperationLength = 1024 - StartItem.QAddressNumber;
                    }
                    else//更允许的扫描范围
                    {
                        StartItem.OperationLength = 480;
                    }
                }
                else
                {
                    StartItem.OperationLength = 0;
                }

                //调整允许的扫描范围
                if (StartItem.OperationLength > MaxAddrNumber + 2 - StartItem.QAddressNumber)
                {
                    // Cap example: start D100 with MaxAddrNumber 110 gives 12 words, D100 to D111,
                    // so a 32-bit point at D110 also receives its high word D111.
                    StartItem.OperationLength = MaxAddrNumber + 2 - StartItem.QAddressNumber;
                }


                // This header matches BuildReadBit's except for the byte at index 13; the rest of
                // the frame is laid out the same way.
                byte[] Qr_WordHead = new byte[] { 0x50, 0x00, 0x00, 0xff, 0xff, 0x03, 0x00, 0x0c, 0x00, 0x10, 0x00, 0x01, 0x04, 0x00, 0x00 };

                string str1 = System.Convert.ToString(StartItem.QAddressNumber, 16).PadLeft(6, '0');
                Match[] taps = Regex.Matches(str1, "\\w" + "{" + 2 + "}").Cast<Match>().ToArray();
                byte[] Address = new byte[taps.Length];
                for (int j = 0; j < taps.Length; j++)
                {
                    Address[j] = (byte)System.Convert.ToInt32(taps[j].ToString(), 16);
                }
                Array.Reverse(Address);//先地位再赋值

                byte b_ch = (byte)StartItem.QSoftElement;
                byte[] brand = BitConverter.GetBytes(Int16.Parse(StartItem.OperationLength.ToString()));

                byte[] sourc = new byte[Qr_WordHead.Length + Address.Length + 1 + brand.Length];
                Qr_WordHead.CopyTo(sourc, 0);
                Address.CopyTo(sourc, Qr_WordHead.Length);
                sourc[Qr_WordHead.Length + Address.Length] = b_ch;
                brand.CopyTo(sourc, Qr_WordHead.Length + Address.Length + 1);

                string forMitsubitEthernet = System.BitConverter.ToString(sourc);
                // Each word is 2 reply bytes after the 11-byte header: 12 words give 35 bytes.
                Length = StartItem.OperationLength * 2 + 11;
                return sourc;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.高抛异常);
                Length = 2;
                return new byte[0];
            }

        }
        /// <summary>根据读请求返回 构建写请求bit报文</summary>
        /// <param name="netCallBack"></param>
        /// <returns>返回发送报文</returns>
        private byte[] BuildWriteRandomBit(NetCallback<Node> netCallBack, out int Length)
        {
            // Builds one frame that writes each listed bit point at its own address: header,
            // data-length field, fixed command bytes, a count byte, then 5 bytes per point.
            try
            {
                byte[] Qr_Head = new byte[] { 0x50, 0x00, 0x00, 0xff, 0xff, 0x03, 0x00 };

                byte[] Qr_WriteHead = new byte[] { 0x10, 0x00, 0x02, 0x14, 0x01, 0x00 };

                // The data-length field counts everything after it: the 6 bytes of Qr_WriteHead,
                // the count byte and 5 bytes per point. Two points give 17, written as 11 00.
                byte[] LengHead = BitConverter.GetBytes(Int16.Parse((netCallBack.ItemValues.Count * 5 + 7).ToString()));//请求点个数乘5 加上固定个数7

                List<byte> Content = new List<byte>();

                //先组装请求报文头局域
                Content.AddRange(Qr_Head);

                Content.AddRange(LengHead);

                Content.AddRange(Qr_WriteHead);


                // The count fits a single byte because OperationAddress lists at most 188 points.
                byte addbrand = (byte)netCallBack.ItemValues.Count;




                List<byte> contrary = new List<byte>();
                //后获取
                foreach (var item in netCallBack.ItemValues)
                {
                    string str1 = System.Convert.ToString(item.QAddressNumber, 16).PadLeft(6, '0');
                    Match[] taps = Regex.Matches(str1, "\\w" + "{" + 2 + "}").Cast<Match>().ToArray();
                    byte[] Address = new byte[taps.Length];
                    for (int j = 0; j < taps.Length; j++)
                    {
                        Address[j] = (byte)System.Convert.ToInt32(taps[j].ToString(), 16);
                    }
                    Array.Reverse(Address);//先地位再赋值

                    var SoftEelementID = (int)(item.QSoftElement);
                    byte b_ch = (byte)SoftEelementID;
                    // Value holds 0 or 1, so its text "0" or "1" read as hex gives the value byte
                    // 00 or 01.
                    byte content = (byte)System.Convert.ToInt32(item.Value.ToString(), 16);
                    contrary.AddRange(Address);
                    contrary.Add(b_ch);
                    // Each point adds 3 address bytes low first, 1 element byte and 1 value byte.
                    contrary.Add(content);

                }

                // Two points give 7 + 2 + 6 + 1 + 10 = 26 bytes.
                byte[] source = new byte[Content.Count + 1 + contrary.Count];

                Content.CopyTo(source, 0);
                source[Content.Count] = addbrand;


                contrary.CopyTo(source, Content.Count + 1);

                // A write reply is expected to carry only the 11-byte header.
                Length = 11;

                return source;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.高抛异常);
                Length = 2;
                return new byte[0];
            }
        }
        /// <summary>根据读请求返回 构建写请求word报文</summary>
        /// <param name="netCallBack"></param>
        /// <returns>返回发送报文</returns>
        private byte[] BuildWriteRandomByte(NetCallback<Node> netCallBack, out int Length)
        {
            // Builds one frame writing each listed word point at its own address. 16-bit values
            // and 32-bit values go in separate groups, each with its own count byte, and the
            // data-length field is computed after both groups are filled.
            try
            {
                byte[] Qr_Head = new byte[] { 0x50, 0x00, 0x00, 0xff, 0xff, 0x03, 0x00 };

                byte[] Qr_WriteHead = new byte[] { 0x10, 0x00, 0x02, 0x14, 0x00, 0x00 };



                List<byte> Content = new List<byte>();


                //16进制命令  这里展示的是连续写入地址为0 的byte 和地址为2的Int32
                //请求
                //                                无CPU监视定时器
                //       子标头 PC 网络编号 PC编号          请求数据长度（字节长度）无CPU监视定时器
                // 50 00                            00 ff 　　　 ff 03 　　 11 00
                // 命令		          首软元件连续写入	    8位字符表示的字软元件
                // 10 00                            02 14 　　　 00 00 　　 00
                // B0写入个数		                                          地址1写入个数		              地址1的第一位地址	               地址1的软元件类型        地址1Byte值    地址2的第一位地址	               地址2的软元件类型		                地址2的值
                // 01 00                                                         02 00 　　　 00 00 　　 00 A0 　　 01 02 　　 　　 　　 02 00 　　 00 00 　　 00 A9 　　 04 00 00 00
                byte[] LengHead = null;

                //奇数个byte地址
                List<List<byte>> Single = new List<List<byte>>();

                //偶数个byte地址
                List<List<byte>> Even = new List<List<byte>>();
                //这块暂时先统一释放地址
                List<byte> contrary = new List<byte>();

                //后获取
                foreach (var item in netCallBack.ItemValues)
                {


                    string str1 = System.Convert.ToString(item.QAddressNumber, 16).PadLeft(6, '0');
                    Match[] taps = Regex.Matches(str1, "\\w" + "{" + 2 + "}").Cast<Match>().ToArray();
                    byte[] Address = new byte[taps.Length];
                    for (int j = 0; j < taps.Length; j++)
                    {
                        Address[j] = (byte)System.Convert.ToInt32(taps[j].ToString(), 16);
                    }
                    Array.Reverse(Address);//先地位再赋值

                    var ID = (int)(item.QSoftElement);
                    byte QSoftElement = (byte)ID;

                    // The DataType decides the entry size; DataTypes not named here add no bytes
                    // to the frame.
                    switch (item.DataType)
                    {
                        case TypeCode.Int16:
                            List<byte> sou = new List<byte>();

                            sou.AddRange(Address);
                            sou.Add(QSoftElement);
                            // Value (the point's WriteValue) is encoded little-endian. For
                            // example, 0x1A2B becomes 2B 1A.
                            sou.AddRange(BitConverter.GetBytes(System.Convert.ToInt16(item.Value)));
                            // A 16-bit entry is 6 bytes: 3 address bytes, the element byte and the
                            // value low byte first.
                            Single.Add(sou);
                            break;
                        case TypeCode.UInt16:
                            List<byte> soue = new List<byte>();

                            soue.AddRange(Address);
                            soue.Add(QSoftElement);
                            soue.AddRange(BitConverter.GetBytes(System.Convert.ToUInt16(item.Value)));
                            Single.Add(soue);
                            break;
                        case TypeCode.Int32:
                            List<byte> sourc = new List<byte>();
                            sourc.AddRange(Address);
                            sourc.Add(QSoftElement);
                            sourc.AddRange(BitConverter.GetBytes(System.Convert.ToInt32(item.Value)));
                            // A 32-bit entry is 8 bytes: 3 address bytes, the element byte and 4
                            // value bytes low first.
                            Even.Add(sourc);
                            break;
                        case TypeCode.UInt32:
                            List<byte> sec = new List<byte>();
                            sec.AddRange(Address);
                            sec.Add(QSoftElement);
                            sec.AddRange(BitConverter.GetBytes(System.Convert.ToUInt32(item.Value)));
                            Even.Add(sec);
                            break;
                        default:
                            break;
                    }
                }
                // Everything after the length field is 6 command bytes, 2 count bytes and the
                // entries: one Int16 and one Int32 give 6 + 8 + 8 = 22, written as 16 00.
                LengHead = BitConverter.GetBytes(Int16.Parse(((Single.Count * 6) + (Even.Count * 8) + 8).ToString()));
                //先组装请求报文头局域
                Content.AddRange(Qr_Head);

                Content.AddRange(LengHead);

                Content.AddRange(Qr_WriteHead);

                // The first count byte is the number of 16-bit entries and the second the number
                // of 32-bit entries; both fit a byte because OperationAddress lists at most 130
                // points.
                byte Singleaddbrand = (byte)Single.Count;
                byte Evenaddbrand = (byte)Even.Count;


                //后获取

                foreach (var item in Single)
                {
                    contrary.AddRange(item);
                }

                foreach (var item in Even)
                {
                    contrary.AddRange(item);
                }

                // All 16-bit entries come before all 32-bit entries, whatever their addresses; one
                // of each gives 7 + 2 + 6 + 2 + 14 = 31 bytes.
                byte[] source = new byte[Content.Count + 2 + contrary.Count];

                Content.CopyTo(source, 0);
                source[Content.Count] = Singleaddbrand;

                source[Content.Count + 1] = Evenaddbrand;
                contrary.CopyTo(source, Content.Count + 2);

                // As with bit writes, the expected reply is the 11-byte header.
                Length = 11;

                return source;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.高抛异常);
                Length = 2;
                return new byte[0];
            }
        }
        /// <summary>
        /// 解析读报文返回值bit
        /// </summary>
        /// <param name="recdata">返回报文</param>
        /// <returns></returns>
        private List<Node> ReturnReadBit(byte[] recdata, Node StartItem, out int Errors)
        {
            // Turns a bit-read reply into one Node per bit starting at StartItem's address. Errors
            // is set to 100 for a short reply or a nonzero status in bytes 9 and 10, in which case
            // the list is empty.
            try
            {
                List<Node> Nodes = new List<Node>();


                // A reply must carry at least one data byte after the 11-byte header; bytes 9 and
                // 10 both zero count as success.
                if (recdata.Length > 11)
                {
                    //并且返回成功码为0
                    if (recdata[9] == 0 && recdata[10] == 0)
                    {
                        Errors = 0;
                        //11位往后截取                                                 
                        string source = Regex.Replace(BitConverter.ToString(recdata, 11), "-", "");//分组之前先去除掉-符号修改返回内容11为开始位


                        // Each hex character stands for one bit: data bytes 10 01 give "1001", so
                        // the points are on, off, off, on.
                        for (int i = 0; i < source.Length; i++)
                        {

                            // OperationLength drops the filler half-byte when the bit count is
                            // odd: 3 bits arrive as 2 bytes, 4 characters, and only 3 are used.
                            if (StartItem.OperationLength > i)
                            {
                                Node TagItem = new Node();
                                TagItem.QSoftElement = StartItem.QSoftElement;
                                TagItem.QAddressNumber = StartItem.QAddressNumber + i;
                                // Address text is the element name and the address padded to five
                                // digits, such as M00012.
                                TagItem.Address = TagItem.QSoftElement.ToString() + TagItem.QAddressNumber.ToString().PadLeft(5, '0');
                                // The hex character '1' is ON.
                                TagItem.Value = source[i] == '1';

                                Nodes.Add(TagItem);
                            }

                        }//for

                    }
                    else
                    {
                        Errors = 100;
                    }
                }
                else
                {
                    Errors = 100;
                }
                return Nodes;

            }
            catch (Exception ex)
            {
                // After an exception Errors is 0 and the result null, which Operation_Complete
                // checks before calling ReturnRead.
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.高抛异常);
                return null;
            }
        }

        /// <summary>
        /// 解析读报文返回值byte
        /// </summary>
        /// <param name="recdata">返回报文</param>
        /// <returns></returns>
        private List<Node> ReturnReadByte(byte[] recdata, Node StartItem, out int Errors)
        {
            // Turns a word-read reply into one Node per 16-bit word from StartItem's address on,
            // with the same length and status checks as ReturnReadBit.
            try
            {
                List<Node> Nodes = new List<Node>();

                if (recdata.Length > 11)
                {
                    //并且返回成功码为0
                    if (recdata[9] == 0 && recdata[10] == 0)
                    {
                        Errors = 0;

                        //11位往后截取                                                 
                        string source = Regex.Replace(BitConverter.ToString(recdata, 11), "-", "");//分组之前先去除掉-符号修改返回内容11为开始位
                        // One 4-character group per word, so the node count comes from the reply
                        // length; 24 data bytes give 12 nodes.
                        Match[] taps = Regex.Matches(source, "\\w" + "{" + 4 + "}").Cast<Match>().ToArray();



                        //处理两位一组的数据
                        for (int i = 0; i < taps.Length; i++)
                        {
                            // For example, data bytes 34 12 78 56 give two nodes: the first with
                            // raw bytes 34 12 78 56, the second with 78 56 00 00.
                            Node TagItem = new Node();
                            TagItem.QSoftElement = StartItem.QSoftElement;
                            TagItem.QAddressNumber = StartItem.QAddressNumber + i;
                            TagItem.Address = TagItem.QSoftElement.ToString() + TagItem.QAddressNumber.ToString().PadLeft(5, '0');
                            // Reply words arrive low byte first. Value keeps this word and the next
                            // (zero past the end) as raw bytes; ReturnRead turns them into the
                            // point's DataType.
                            TagItem.Value = recdata.Skip(11 + i * 2).Concat(new byte[4]).Take(4).ToArray();
                            Nodes.Add(TagItem);
                        }//for

                    }
                    else
                    {
                        Errors = 100;
                    }
                }
                else
                {
                    Errors = 100;
                }
                return Nodes;
            }
            catch (Exception ex)
            {
                // After an exception Errors is 0 and the result null, so Operation_Complete skips
                // ReturnRead.
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.高抛异常);
                return null;
            }
        }

        /// <summary>
        /// 解析写报文返回值bit
        /// </summary>
        /// <param name="recdata">返回报文</param>
        /// <returns></returns>
        private void ReturnWriteRandomBit(byte[] recdata, NetCallback<Node> netCallBack, out int Errors)
        {
            // On a successful write reply, clears Write and flips OperationFlag for every sent
            // Boolean point that is still marked Write, which takes it out of the pending set for
            // this write round.
            try
            {
                if (recdata != null)
                {
                    // 11 bytes are enough here because a write reply carries only the header, the
                    // Length set in BuildWriteRandomBit.
                    if (recdata.Length >= 11)
                    {
                        //并且返回成功码为0
                        if (recdata[9] == 0 && recdata[10] == 0)
                        {
                            if (netCallBack.ItemValues != null)
                            {
                                Errors = 0;
                                //筛选后的集合
                                var FilterAddress = DeviceItem.SubItems.Where(rItem =>
                                rItem.Write && rItem.DataType == TypeCode.Boolean).Select(rItem => (Node)rItem).OrderBy
                                (ob => ob.QSoftElement).ThenBy(ob => ob.QAddressNumber).ToList();

                                // Sent points are matched by element and address against the
                                // device's points; a point whose Write was already clear is not
                                // updated.
                                foreach (var item in netCallBack.ItemValues)
                                {
                                    foreach (var theitem in FilterAddress)//批量修改

                                    {
                                        if (item.QSoftElement == theitem.QSoftElement && item.QAddressNumber == theitem.QAddressNumber)
                                        {
                                            theitem.Write = false;
                                            theitem.OperationFlag = !duOperation.WriteFlag;
                                            break;
                                        }
                                    }
                                }//for
                            }
                            else
                            {
                                Errors = 100;
                                Log.GetIns().WriteErrorLog(new Exception() { Source = "netCallBack.ItemValues 为空" }, Log.LogType.高抛异常);
                            }
                        }
                        else
                        {
                            // A nonzero status leaves every flag as it was, so the same points are
                            // chosen again in a later write pass.
                            Errors = 100;
                        }
                    }
                    else
                    {
                        Errors = 100;
                    }
                }
                else
                {
                    // A null reply is logged with Errors 0 and leaves the points untouched.
                    Errors = 0;
                    Log.GetIns().WriteErrorLog(new Exception() { Source = "ReturnWriteRandomBit 的 recdata 为空" }, Log.LogType.高抛异常);
                }

            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.高抛异常);
            }
        }
        /// <summary>
        /// 解析写报文返回值byte
        /// </summary>
        /// <param name="recdata">返回报文</param>
        /// <returns></returns>
        private void ReturnWriteRandomByte(byte[] recdata, NetCallback<Node> netCallBack, out int Errors)
        {
            // Mirrors ReturnWriteRandomBit for word points: on success, every sent non-Boolean
            // point that is still marked Write has Write cleared and OperationFlag flipped.
            try
            {
                if (recdata != null)
                {
                    if (recdata.Length >= 11)
                    {
                        //并且返回成功码为0
                        if (recdata[9] == 0 && recdata[10] == 0)
                        {
                            if (netCallBack.ItemValues != null)
                            {
                                // Only non-Boolean points still marked Write are candidates,
                                // matching the points that BuildWriteRandomByte was given.
                                Errors = 0;
                                //筛选后的集合
                                var FilterAddress = DeviceItem.SubItems.Where(rItem =>
                                rItem.Write && !(rItem.DataType == TypeCode.Boolean)).Select(rItem => (Node)rItem).OrderBy
                                (ob => ob.QSoftElement).ThenBy(ob => ob.QAddressNumber).ToList();

                                foreach (var item in netCallBack.ItemValues)
                                {
                                    foreach (var theitem in FilterAddress)//批量修改

                                    {
                                        if (item.QSoftElement == theitem.QSoftElement && item.QAddressNumber == theitem.QAddressNumber)
                                        {
                                            theitem.Write = false;
                                            theitem.OperationFlag = !duOperation.WriteFlag;
                                            break;
                                        }
                                    }
                                }//for
                            }
                            else
                            {
                                Errors = 100;
                                Log.GetIns().WriteErrorLog(new Exception() { Source = "netCallBack.ItemValues 为空" }, Log.LogType.高抛异常);
                            }
                        }
                        else
                        {
                            // A nonzero status leaves the flags unchanged, so these points are
                            // selected again in a later write pass.
                            Errors = 100;
                        }
                    }
                    else
                    {
                        Errors = 100;
                    }
                }
                else
                {
                    Errors = 0;
                    Log.GetIns().WriteErrorLog(new Exception() { Source = "ReturnWriteRandomBit 的 recdata 为空" }, Log.LogType.高抛异常);
                }

            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.高抛异常);
            }
        }
        #endregion

        #endregion

    }
}
