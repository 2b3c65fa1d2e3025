/*
 * Runs a four-signal handshake with a device whose flags are held in Redis. A thread started by
 * the constructor polls the four hash values every 80 ms and stores them in Start, Request,
 * Recevie and Complete. Each setter acts only on a change: it calls HandShakeChangePre with the
 * new value before storing it, then logs the full state. DeviceAction opens a cycle by raising
 * Start and Request, HandShakeChangePre answers the device by dropping Request and later Start,
 * and when the last signal falls it logs Complete and raises DeviceActionComplete with the client
 * number passed to DeviceAction.
 */
namespace RedisService.Redis
{
    using RedisService.DeviceItem;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// PC机器握手
    /// </summary>
    public class PcHandShake
    {
        /// <summary>
        /// Created without IsBackground, so this foreground thread runs its endless loop until the
        /// process is ended.
        /// </summary>
        private Thread threadread;

        private RedisDatabaseEx redisDbEx { get;  }

        /// <summary>
        /// The group's devices, which must be exactly four, with ClientHandle 1 to 4 standing for
        /// Start, Request, Recevie and Complete; with any other count, neither polling nor writing
        /// does anything.
        /// </summary>
        private List<Device> redisItems { get;  }
        private string HandShakeName { get; }

        private int IsRun { get; set; }

        /// <summary>
        /// Replaced with a new list before every log call, so each logged block holds one message.
        /// </summary>
        private ArrayList arrLog = new ArrayList();

        /// <summary>
        /// Client number given to DeviceAction and passed unchanged to DeviceActionComplete
        /// subscribers.
        /// </summary>
        private int HandShakeClient { get; set; }

        /// <summary>
        /// Serialises HandShakeChangePre calls; the setters store their field outside this lock.
        /// </summary>
        private object lockHandshake = new object();
        private bool _Start;
        private bool _Request;
        private bool _Recevie;
        private bool _Complete;
        public bool Start
        {
            get
            {
                return _Start;
            }
            set
            {
                // Setting the same value again does nothing, so repeated polls of an unchanged
                // flag trigger no writes and no logs. HandShakeChangePre runs while _Start still
                // holds the old value, so it sees this new value as a parameter alongside the
                // other three stored flags.
                if (this._Start != value)
                {
                    HandShakeChangePre(1, value);
                    this._Start = value;
                    HandShakeChangeNex();
                }
            }
        }

        public bool Request
        {
            get
            {
                return _Request;
            }
            set
            {
                if (this._Request != value)
                {
                    HandShakeChangePre(2, value);
                    this._Request = value;
                    HandShakeChangeNex();
                }
            }
        }

        public bool Recevie
        {
            get
            {
                return _Recevie;
            }
            set
            {
                if (this._Recevie != value)
                {
                    HandShakeChangePre(3, value);
                    this._Recevie = value;
                    HandShakeChangeNex();
                }
            }
        }

        public bool Complete
        {
            get
            {
                return _Complete;
            }
            set
            {
                if (this._Complete != value)
                {
                    HandShakeChangePre(4, value);
                    this._Complete = value;
                    HandShakeChangeNex();
                }
            }
        }

        /// <summary>
        /// Raised on the polling thread while lockHandshake is held, so a slow subscriber delays
        /// the next poll.
        /// </summary>
        public event DeviceActionEventArgs DeviceActionComplete;
        public delegate void DeviceActionEventArgs(int HandShakeClient);

        public PcHandShake(RedisDatabaseEx redisDbEx, Group redisGroup, string HandShakeName)
        {
            this.redisDbEx = redisDbEx;
            this.redisItems = redisGroup.Devices;
            this.HandShakeName = HandShakeName;
            IsRun = 0;
            // Polling begins inside the constructor, before the caller has had any chance to
            // attach a DeviceActionComplete subscriber.
            threadread = new Thread(ReadThread);
            threadread.Start();
        }

        private void ReadThread(object Value)
        {
            try
            {
                // With anything other than exactly four devices, the thread ends at once and the
                // flags stay false for the object's life.
                if (redisItems != null && redisItems.Count == 4)
                {
                    while (true)
                    {
                        try
                        {
                            foreach (var item in redisItems)
                            {
                                // Handles outside 1 to 4 are ignored; if two devices share a
                                // handle, both are read on each pass and the later one in the list
                                // decides the stored value.
                                switch (item.ClientHandle)
                                {
                                    case 1:
                                        {
                                            // Reads field Value of hash H<Key>; only the exact
                                            // string "1" counts as true, and any other string
                                            // reads as false.
                                            Start = redisDbEx.GetHashValue(string.Format("H{0}", item.Key), "Value") == "1";
                                        }
                                        break;
                                    case 2:
                                        {
                                            Request = redisDbEx.GetHashValue(string.Format("H{0}", item.Key), "Value") == "1";
                                        }
                                        break;
                                    case 3:
                                        {
                                            Recevie = redisDbEx.GetHashValue(string.Format("H{0}", item.Key), "Value") == "1";
                                        }
                                        break;
                                    case 4:
                                        {
                                            Complete = redisDbEx.GetHashValue(string.Format("H{0}", item.Key), "Value") == "1";
                                        }
                                        break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error in one pass is logged and the loop carries on after the
                            // usual 80 ms pause, so a lost Redis link is retried every cycle and
                            // writes one error block each time.
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                        }
                        System.Threading.Thread.Sleep(80);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 下发握手命令
        /// </summary>
        public void DeviceAction(int HandShakeClient = 0)
        {
            try
            {
                this.HandShakeClient = HandShakeClient;
                IsRun = 1;
                // "Run" goes to the HandShakeName file under Log\System, the same file that
                // receives the state lines from HandShakeChangeNex.
                arrLog = new ArrayList();
                arrLog.Add("Run");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System, HandShakeName);
                // If the flags stand with all four high, only Request is dropped so the cycle can
                // finish; if Start and Request are both low, both are raised to begin a cycle. In
                // any other state nothing is written and only "Run" is logged.
                if (Start && Request && Recevie && Complete)
                {
                    WriteSingleAddr(2, "0");
                }
                else if (!Start && !Request)
                {
                    WriteSingleAddr(1, "1");
                    WriteSingleAddr(2, "1");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 写入对应指定Redis地址
        /// </summary>
        /// <param name="ClientHandle"></param>
        private void WriteSingleAddr(int ClientHandle, string Value)
        {
            try
            {
                if (redisItems != null && redisItems.Count == 4)
                {
                    // The first device with that handle is used; if none matches, nothing is
                    // written and no error is logged.
                    var TempItem = redisItems.Where(h => h.ClientHandle == ClientHandle).FirstOrDefault();
                    if (TempItem != null)
                    {
                        // Writes pass the bare Key, while reads use hash H<Key>; the flag
                        // properties are not changed here and move only when the poll reads the
                        // hash again.
                        redisDbEx.WriteControlAddr(TempItem.Key, Value);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 握手请求信号复位
        /// </summary>
        private void HandShakeRequestChange()
        {
            try
            {
                if (IsRun == 1)
                {
                    if (Start && Request)
                    {
                        IsRun = 2;
                    }
                }
                arrLog = new ArrayList();
                arrLog.Add(string.Format("Start:{0},Request:{1},Receive:{2},Complete:{3},IsRun:{4},HandShakeClient:{5}", Start, Request, Recevie, Complete, IsRun, HandShakeClient));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System, HandShakeName);
                if (IsRun == 4)
                {
                    if (!Start && !Request && !Recevie && !Complete)
                    {
                        IsRun = 0;
                        arrLog = new ArrayList();
                        arrLog.Add("Complete");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System, HandShakeName);
                        if (DeviceActionComplete != null)
                        {
                            DeviceActionComplete(HandShakeClient);
                        }
                        HandShakeClient = 0;
                    }
                }
                if (IsRun == 2)
                {
                    if (Start && Request && Recevie && Complete)
                    {
                        IsRun = 3;
                        WriteSingleAddr(2, "0");
                    }
                }
                if (IsRun == 3)
                {
                    if (Start && !Request && !Recevie && !Complete)
                    {
                        IsRun = 4;
                        WriteSingleAddr(1, "0");
                    }
                }
                if (!Start && !Request)
                {
                    HandShakeClient = 0;
                    IsRun = 0;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        private void HandShakeReceiveChange()
        {

        }

        private void HandShakeChangePre(int Clienthandle, bool value)
        {
            try
            {
                lock (lockHandshake)
                {
                    switch (Clienthandle)
                    {
                        // Each case number is the ClientHandle of the signal that changed; value
                        // is its new state, and the other three flags are the currently stored
                        // ones.
                        case 1:
                            {
                                if (value)
                                {
                                    // A rising edge that makes all four high: the PC answers by
                                    // dropping Request. Cases 2 to 4 apply the same rule to their
                                    // own signal.
                                    if (Request && Recevie && Complete)
                                    {
                                        WriteSingleAddr(2, "0");
                                    }
                                }
                                else
                                {
                                    // Start fell while everything else is low, so the cycle is
                                    // over. Full cycle: DeviceAction raises Start and Request; the
                                    // device raises Recevie and Complete, and whichever of the
                                    // four rises last makes the PC drop Request; once Recevie and
                                    // Complete are both low with Start still high, case 3 or 4
                                    // drops Start; that Start change then arrives here with all
                                    // others low and raises DeviceActionComplete.
                                    if (!Request && !Recevie && !Complete)
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("Complete");
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System, HandShakeName);
                                        if (DeviceActionComplete != null)
                                        {
                                            // HandShakeClient is not cleared afterwards, so it
                                            // keeps its value until the next DeviceAction call
                                            // overwrites it.
                                            DeviceActionComplete(HandShakeClient);
                                        }
                                    }
                                    else
                                    {
                                        // Start fell while Request is still high, so the PC drops
                                        // Request too.
                                        if (Request)
                                        {
                                            WriteSingleAddr(2, "0");
                                        }
                                    }
                                }
                            }
                            break;
                        case 2:
                            {
                                if (value)
                                {
                                    if (Start && Recevie && Complete)
                                    {
                                        WriteSingleAddr(2, "0");
                                    }
                                }
                                else
                                {
                                    // The same end-of-cycle check as in case 1; it fires for
                                    // whichever signal falls last.
                                    if (!Start && !Recevie && !Complete)
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("Complete");
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System, HandShakeName);
                                        if (DeviceActionComplete != null)
                                        {
                                            DeviceActionComplete(HandShakeClient);
                                        }
                                    }
                                    else
                                    {
                                        // Request fell while Start is high and the device's two
                                        // signals are already low, so the PC drops Start to close
                                        // the cycle.
                                        if (Start && !Recevie && !Complete)
                                        {
                                            WriteSingleAddr(1, "0");
                                        }
                                    }
                                }
                            }
                            break;
                        case 3:
                            {
                                if (value)
                                {
                                    if (Start && Request && Complete)
                                    {
                                        WriteSingleAddr(2, "0");
                                    }
                                }
                                else
                                {
                                    if (!Start && !Request && !Complete)
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("Complete");
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System, HandShakeName);
                                        if (DeviceActionComplete != null)
                                        {
                                            DeviceActionComplete(HandShakeClient);
                                        }
                                    }
                                    else
                                    {
                                        // Recevie fell last: with Start high and Request and
                                        // Complete low, the PC drops Start.
                                        if (Start && !Request && !Complete)
                                        {
                                            WriteSingleAddr(1, "0");
                                        }
                                    }
                                }
                            }
                            break;
                        case 4:
                            {
                                if (value)
                                {
                                    if (Start && Request && Recevie)
                                    {
                                        WriteSingleAddr(2, "0");
                                    }
                                }
                                else
                                {
                                    if (!Start && !Request && !Recevie)
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("Complete");
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System, HandShakeName);
                                        if (DeviceActionComplete != null)
                                        {
                                            DeviceActionComplete(HandShakeClient);
                                        }
                                    }
                                    else
                                    {
                                        // The same as case 3, with Complete as the signal that
                                        // fell last.
                                        if (Start && !Request && !Recevie)
                                        {
                                            WriteSingleAddr(1, "0");
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        
        private void HandShakeChangeNex()
        {
            try
            {
                arrLog = new ArrayList();
                // Runs after the setter has stored its field, so this line shows the new state; it
                // goes to the HandShakeName file under Log\System.
                arrLog.Add(string.Format("Start:{0},Request:{1},Receive:{2},Complete:{3},HandShakeClient:{4}", Start, Request, Recevie, Complete, HandShakeClient));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.System, HandShakeName);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
    }
}
