/*
 * Provides a one-shot countdown on System.Timers.Timer. Construct it with a number of seconds,
 * then call Start with any arguments. When the interval passes, the timer stops itself and raises
 * TimeElapsedComplete with those same arguments.
 */
using System.Timers;
using static DeviceServiceEx.NetWork.ReceiveEvent;

namespace DeviceServiceEx
{
    public class Dountdown
    {
        private System.Timers.Timer timersTimer;

        public event DountdownEventArgs TimeElapsedComplete;

        private object[] ActionEventArgs = null;

        /// <summary>
        /// 倒计时
        /// </summary>
        /// <param name="Times">倒计时时间</param>
        public Dountdown(int Times)
        {
            timersTimer = new System.Timers.Timer();
            timersTimer.Enabled = false;
            // Converts seconds to milliseconds; for example, 3 becomes 3000. Times must be
            // positive, because the Timer rejects an interval of 0 or less.
            timersTimer.Interval = Times * 1000;
            timersTimer.Elapsed += new ElapsedEventHandler(timersTimer_Elapsed);
        }

        /// <summary>
        /// Runs on a thread-pool thread. The timer is stopped here so the event fires once, because
        /// AutoReset stays at its default of true.
        /// </summary>
        private void timersTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (timersTimer != null)
            {
                timersTimer.Close();
                timersTimer.Stop();
            }
            if (TimeElapsedComplete != null)
            {
                TimeElapsedComplete(ActionEventArgs);
            }
        }

        /// <summary>
        /// 关闭时间跟踪器
        /// </summary>
        public void Stop()
        {
            if (timersTimer != null)
            {
                timersTimer.Close();
                timersTimer.Stop();
            }
        }

        /// <summary>
        /// 开启时间跟踪器
        /// </summary>
        /// <param name="Params"> Params[0]:Item[].Handshake</param>
        public void Start(params object[] Params)
        {
            // The arguments are stored before the timer starts, so the handler receives them. A
            // second Start replaces them and begins the countdown again.
            ActionEventArgs = Params;
            if (timersTimer != null)
            {
                timersTimer.Close();
                timersTimer.Stop();
                timersTimer.Start();
            }
        }

    }
}
