/*
 * Runs asynchronous reads, writes and change detection for a fixed set of devices on three
 * System.Timers timers. AsyncWrite and AsynRead copy the request, send it through RedisDatabaseEx
 * and start a polling timer. Each tick calls a Check method for every unfinished device, and
 * re-arms the timer until all devices are OK or TimeOut. It then raises AsyncWriteComplete or
 * AsyncReadComplete with the copied list and TransactionID. When IsDataChange is set, a third
 * timer compares each device's hash value with the last one seen and raises DataChanged with
 * copies of the changed devices. Devices with SystemFlag set bypass the flag handshake and use
 * hash "H"+Key directly. All events are raised on timer thread-pool threads.
 */
using RedisService.DeviceItem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using System.Xml.Serialization;

namespace RedisService.Redis
{
    /// <summary>
    /// 一组资料
    /// </summary>
    public class RedisGroup : IDisposable
    {
        #region Delegates

        /// <summary>
        /// This delegate is used to hook up the AsyncReadComplete.
        /// </summary>
        public delegate void AsyncReadCompleteEventHandler(List<Device> ItemValues, object requestHandle);

        /// <summary>
        /// This delegate is used to hook up the AsyncWriteComplete.
        /// </summary>
        public delegate void AsyncWriteCompleteEventHandler(List<Device> ItemValues, object requestHandle);

        /// <summary>
        /// This delegate is used to hook up the DataChanged.
        /// </summary>
        public delegate void DataChangedEventHandler(List<Device> ItemValues, object requestHandle);
        #endregion

        #region 事件

        /// <summary>
        /// 通讯异步读取完成的事件
        /// </summary>
        public event AsyncReadCompleteEventHandler AsyncReadComplete;

        /// <summary>
        /// 通讯异步写完成的事件
        /// </summary>
        public event AsyncWriteCompleteEventHandler AsyncWriteComplete;

        /// <summary>
        /// 资料变动事件
        /// </summary>
        public event DataChangedEventHandler DataChanged;

        #endregion

        #region 定时器 
        //数据变动定时器
        protected Timer DataChangeTimer;
        //异步写资料定时器
        protected Timer AsyncWriteTimer;
        //异步读取资料定时器
        protected Timer AsyncReadTimer;
        #endregion

        #region 私有变量
        /// <summary>
        /// Holds the latest AsyncWrite request; each call replaces it. AsyncWriteTimer_Elapsed
        /// updates ResultID in place and passes this same list to AsyncWriteComplete.
        /// </summary>
        List<Device> writeDeveices;
        /// <summary>
        /// Holds the latest AsynRead request. AsyncReadTimer_Elapsed fills in ResultID and Value in
        /// place before raising AsyncReadComplete with it.
        /// </summary>
        List<Device> readDeveices;
        #endregion

        #region 属性

        /// <summary>
        /// 群组中的设备
        /// </summary>
        public List<Device> Devices { get; }

        /// <summary>
        /// 待写的设备
        /// </summary>
        private List<Device> WriteDeveices
        {
            get { return writeDeveices; }
            set { writeDeveices = value; }
        }

        /// <summary>
        /// 待读的设备
        /// </summary>
        private List<Device> ReadDeveices
        {
            get { return readDeveices; }
            set { readDeveices = value; }
        }

        /// <summary>
        /// 传输ID
        /// </summary>
        public object TransactionID { get; }

        /// <summary>
        /// 更新速率
        /// </summary>
        private int UpdateRate { get; }

        /// <summary>
        /// Redis操作对象
        /// </summary>
        public RedisDatabaseEx DbRedis { get; }

        /// <summary>
        /// 是否开启数据变动检测
        /// </summary>
        public bool IsDataChange { get; }
        #endregion

        #region localproperty&localmethod
        public RedisGroup(RedisDatabaseEx DbRedis, int UpdateRate, List<Device> Devices, bool IsDataChange, object TransactionID)
        {
            this.DbRedis = DbRedis;
            // A rate of 0 becomes 100 ms. A negative rate makes a Timer Interval setter throw
            // inside InitTimer, which logs the error and leaves the read and write timers null.
            // AsyncWrite and AsynRead then do nothing.
            this.UpdateRate = UpdateRate == 0 ? 100 : UpdateRate;
            // A null TransactionID is replaced with a new Guid. The resulting value is passed back
            // as requestHandle in every event.
            this.TransactionID = TransactionID == null ? Guid.NewGuid() : TransactionID;
            // The devices are copied through an XML round trip, so later Value and ResultID
            // updates here never touch the caller's list.
            this.Devices = DeepCopy(Devices) as List<Device>;
            this.IsDataChange = IsDataChange;
            InitTimer();
        }

        /// <summary>
        /// 初始化定时器
        /// </summary>
        public void InitTimer()
        {
            try
            {
                // Only the change timer starts here, and with AutoReset it ticks every interval
                // until Dispose. The read and write timers stay idle until AsyncWrite or AsynRead
                // starts them.
                if (this.IsDataChange)
                {
                    DataChangeTimer = new Timer
                    {
                        AutoReset = true,
                        Enabled = false,
                        Interval = UpdateRate == 0 ? 100 : UpdateRate,
                    };
                    //注册事件
                    DataChangeTimer.Elapsed += DataChangeTimer_Elapsed;
                    //启动定时器
                    DataChangeTimer.Start();
                }
                // AutoReset keeps its default of true. Each Elapsed handler stops its timer on
                // entry and restarts it only while work remains, so each check begins one interval
                // after the previous one ended.
                AsyncReadTimer = new Timer
                {
                    Enabled = false,
                    Interval = UpdateRate == 0 ? 100 : UpdateRate,
                };
                AsyncReadTimer.Elapsed += AsyncReadTimer_Elapsed;
                AsyncWriteTimer = new Timer
                {
                    Enabled = false,
                    Interval = UpdateRate == 0 ? 100 : UpdateRate,
                };
                AsyncWriteTimer.Elapsed += AsyncWriteTimer_Elapsed;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }
        #endregion

        #region 异步读写逻辑
        /// <summary>
        /// 异步写
        /// </summary>
        /// <param name="ItemValues"></param>
        public void AsyncWrite(List<Device> ItemValues)
        {
            try
            {
                if (AsyncWriteTimer != null && ItemValues != null && ItemValues.Count() > 0)
                {
                    // The method works on a copy of the request; the caller's list is never
                    // updated, and results arrive only through AsyncWriteComplete.
                    WriteDeveices = DeepCopy(ItemValues) as List<Device>;
                    foreach (Device temp in WriteDeveices)
                    {
                        // SystemFlag devices write straight into field Value of hash "H"+Key and
                        // count as OK at once. The others start as Default and go through
                        // WriteControlAddr.
                        if (temp.SystemFlag)
                        {
                            DbRedis.UpdateHashValue("H" + temp.Key, "Value", temp.Value);
                            temp.ResultID = OperationEnum.OK;
                        }
                        else
                        {
                            temp.ResultID = OperationEnum.Default;
                            DbRedis.WriteControlAddr(temp.Key, temp.Value);
                        }
                    }
                    // Close, Stop and then Start restart the countdown, so the first check comes
                    // one full interval after the requests, even if an earlier write was still
                    // being polled.
                    AsyncWriteTimer.Close();
                    AsyncWriteTimer.Stop();
                    AsyncWriteTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// 异步写检查定时器
        /// </summary>
        private void AsyncWriteTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            AsyncWriteTimer.Close();
            AsyncWriteTimer.Stop();
            try
            {
                if (WriteDeveices != null)
                {
                    foreach (Device temp in WriteDeveices)
                    {
                        if (temp.ResultID != OperationEnum.OK && temp.ResultID != OperationEnum.TimeOut && !temp.SystemFlag)
                        {
                            temp.ResultID = DbRedis.CheckWriteComplete(temp.Key);
                        }
                    }
                    // TimeOut counts as finished, so listeners must inspect ResultID for each
                    // device. Example: OK, Underway and TimeOut give Count 1 and another tick;
                    // once the second device becomes OK, Count is 0 and the event fires. A request
                    // made only of SystemFlag devices completes on the first tick.
                    int Count = WriteDeveices.Count(result => (result.ResultID != OperationEnum.OK && result.ResultID != OperationEnum.TimeOut));
                    if (Count == 0)
                    {
                        // This runs on the timer's thread-pool thread, and the timer stays stopped
                        // afterwards until the next AsyncWrite.
                        AsyncWriteComplete?.Invoke(WriteDeveices, TransactionID);
                    }
                    else
                    {
                        AsyncWriteTimer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// 把一组资料的需要读的值存在Redis单个定位上（需等寄存器赋值后或者超时后再开始读）
        /// </summary>
        /// <param name="ItemValues"></param>
        public void AsynRead(List<Device> ItemValues)
        {
            try
            {
                if (AsyncReadTimer != null && ItemValues != null && ItemValues.Count() > 0)
                {
                    ReadDeveices = DeepCopy(ItemValues) as List<Device>;
                    foreach (Device temp in ReadDeveices)
                    {
                        // Every device is reset to Default. Only non-SystemFlag devices get a read
                        // request; SystemFlag devices are resolved from the hash on the first
                        // tick.
                        temp.ResultID = OperationEnum.Default;
                        if (!temp.SystemFlag)
                        {
                            DbRedis.ReadControlAddr(temp.Key);
                        }
                    }
                    AsyncReadTimer.Close();
                    AsyncReadTimer.Stop();
                    AsyncReadTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// 异步读取完成后要执行的内容
        /// </summary>
        private void AsyncReadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            AsyncReadTimer.Close();
            AsyncReadTimer.Stop();
            try
            {
                if (ReadDeveices != null)
                {
                    foreach (Device temp in ReadDeveices)
                    {
                        if (temp.ResultID != OperationEnum.OK && temp.ResultID != OperationEnum.TimeOut)
                        {
                            // A SystemFlag device is taken as OK on its first check, with whatever
                            // the hash holds, even null or empty.
                            if (temp.SystemFlag)
                            {
                                temp.ResultID = OperationEnum.OK;
                                temp.Value = DbRedis.GetHashValue("H" + temp.Key, "Value");
                            }
                            else
                            {
                                // CheckReadComplete returns the value only when the read is done.
                                // While the device is Underway, or on TimeOut, it yields an empty
                                // string, which overwrites Value.
                                temp.ResultID = DbRedis.CheckReadComplete(temp.Key, out string Value);
                                temp.Value = Value;
                            }
                        }
                    }
                    int Count = ReadDeveices.Count(result => (result.ResultID != OperationEnum.OK && result.ResultID != OperationEnum.TimeOut));
                    if (Count == 0)
                    {
                        AsyncReadComplete?.Invoke(ReadDeveices, TransactionID);
                    }
                    else
                    {
                        AsyncReadTimer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// 实时刷新定时器
        /// </summary>
        private void DataChangeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Fresh objects are built for changed devices, so listeners get copies detached
                // from the group's list. ResultID, Type and the two period fields are not copied
                // and keep their defaults.
                List<Device> Device = new List<Device>();
                foreach (Device temp in Devices)
                {
                    string Value = DbRedis.GetHashValue("H" + temp.Key, "Value");
                    // A blank Redis value is never reported as a change. The comparison is with
                    // the last polled value, so the first tick reports every device whose Redis
                    // value differs from its configured Value.
                    if(!string.IsNullOrWhiteSpace(Value) && !Value.Equals(temp.Value))
                    {
                        Device.Add(new Device
                        {
                            Value = Value,
                            Key = temp.Key,
                            Address = temp.Address,
                            ClientHandle = temp.ClientHandle,
                            ComAddr = temp.ComAddr,
                            ComCode = temp.ComCode,
                            DataType = temp.DataType,
                            Name = temp.Name,
                            PLCAddr = temp.PLCAddr,
                            RealTime = temp.RealTime,
                            SystemFlag = temp.SystemFlag,
                            DecimalDigit = temp.DecimalDigit,
                            LanguageCode = temp.LanguageCode,
                            Description = temp.Description
                        });
                    }
                    // The last value is stored even when blank. A value that goes blank and then
                    // returns to its earlier text is therefore reported again.
                    temp.Value = Value;
                }
                if (Device.Count > 0)
                {
                    DataChanged?.Invoke(Device, TransactionID);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }
        #endregion

        #region 深度克隆
        /// <summary>
        /// 使用序列化方式来实现对象的深拷贝
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        private object DeepCopy<T>(T obj)
        {
            //序列化方式实现深拷贝
            using (var buffer = new MemoryStream())
            {
                //使用序列化方式
                var xs = new XmlSerializer(typeof(T));
                //把对象序列化为内存流
                xs.Serialize(buffer, obj);
                //指针顶部
                buffer.Seek(0, SeekOrigin.Begin);
                //返回反序列化对象
                var result = xs.Deserialize(buffer);
                buffer.Close();
                // XmlSerializer copies only public read/write properties; for Device that is every
                // property, including ResultID.
                return result;
            }
        }
        #endregion

        #region IDisposable 成员
        /// <summary>
        /// 关闭定时器
        /// </summary>
        public void Dispose()
        {
            // Closes whichever timers exist. After this, no new Elapsed ticks and no events occur,
            // but a tick already running may still finish.
            if (DataChangeTimer != null)
            {
                DataChangeTimer.Close();
            }
            if (AsyncReadTimer != null)
            {
                AsyncReadTimer.Close();
            }
            if (AsyncWriteTimer != null)
            {
                AsyncWriteTimer.Close();
            }
        }
        #endregion

    }

}
