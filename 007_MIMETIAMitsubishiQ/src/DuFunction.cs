/*
 * Gives each named DU a one-shot timeout. The constructor builds a disabled timer whose interval
 * is the given timeout in milliseconds, and Start restarts the countdown. When the timer elapses,
 * the handler shuts the timer down and raises TimeElapsedComplete with the DU name. Address,
 * length and read/write flags are kept alongside as plain properties.
 */
using System;

namespace MIMETIA.Mitsubishi_Q
{
    /// <summary>
    /// DU类
    /// </summary>
    class DuFunction
    {
        /// <summary>
        /// 延迟响应
        /// </summary>

        public delegate void DountdownEventArgs(string duName);
        /// <summary>
        /// Carries duName, so one handler can tell many DuFunction instances apart.
        /// </summary>
        public event DountdownEventArgs TimeElapsedComplete;
        public System.Timers.Timer timersTimer;
        public String duName
        {
            get;
            set;
        }
        public Int32 ComAddr
        {
            get;
            set;
        }
        public Int32 Length
        {
            get;
            set;
        }
        private byte _LiFlag = 0;
        public byte LiFlag
        {
            get
            {
                return _LiFlag;
            }
            set
            {
                // A byte only reaches this branch at 255, so a counter stepping from 254 wraps to
                // 0.
                if (value >= 255)
                {
                    this._LiFlag = 0;
                }
                else
                {
                    this._LiFlag = value;
                }
            }
        }
        /// <summary>
        /// Starts true, while WriteFlag and ReadFlag start false.
        /// </summary>
        public bool IsRead { get; set; } = true;
        public bool WriteFlag
        {
            get;
            set;
        }
        public bool ReadFlag
        {
            get;
            set;
        }
        public DuFunction(string duName, Int32 TimeOut)
        {
            this.duName = duName;
            timersTimer = new System.Timers.Timer();
            timersTimer.Enabled = false;
            // Interval must be positive, so a TimeOut of zero or below throws here.
            timersTimer.Interval = TimeOut;
            timersTimer.Elapsed += new System.Timers.ElapsedEventHandler(timersTimer_Elapsed);

        }

        //延时响应 引发的 事件
        private void timersTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Shutting the timer down before raising the event keeps it from firing again after
            // one elapse.
            if (timersTimer != null)
            {
                //不能再使用启动的定时器了
                timersTimer.Close();
                timersTimer.Stop();
            }

            #region 延时之后触发巡检
            // Skips raising the event when nobody has subscribed.
            if (TimeElapsedComplete != null)
            {
                TimeElapsedComplete(duName);
            }
            #endregion
        }

        #region 定时器功能
        public void Stop()
        {

            if (timersTimer != null)
            {
                //不能再使用启动的定时器了
                timersTimer.Close();
                timersTimer.Stop();
            }
        }
        public void Start(params object[] Params)
        {

            if (timersTimer != null)
            {
                //不能再使用启动的定时器了
                timersTimer.Close();
                timersTimer.Stop();

                // Restarting counts down a full interval again from this call.
                timersTimer.Start();
            }
        }
        #endregion 




    }
}
