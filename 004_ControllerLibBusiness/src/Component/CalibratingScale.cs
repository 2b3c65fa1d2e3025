/*
 * Drives a controller through scale-number switching, zeroing and span calibration by writing
 * Key/Value pairs into Redis and polling reply keys, each on a BackgroundWorker so every public
 * method returns at once. Commands for scale Number go to hash HT_{Number}_C, with Key written
 * before Value, and replies are read from HT_{Number}_{key}. Every wait loop also ends when
 * SystemState.AM turns true or SystemState.CalibratingScaleNO no longer equals Number, so callers
 * must set CalibratingScaleNO to the scale first. Results reach callers only through ZeroComplete,
 * SpanComplete and ScaleNoComplete, raised on the worker thread; exceptions are only logged.
 */
using ControllerLib.Business.Model;
using RedisService.Redis;
using System;
using System.ComponentModel;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// 解控器/调秤类
    /// </summary>
    public class CalibratingScale
    {
        /// <summary>
        /// 调零完成委托传递
        /// </summary>
        /// <param name="Number">秤号</param>
        public delegate void CalibratingEventArgs(int Number);
        /// <summary>
        /// 调零完成
        /// </summary>
        public event CalibratingEventArgs ZeroComplete;

        /// <summary>
        ///  调校完成
        /// </summary>
        public event CalibratingEventArgs SpanComplete;

        /// <summary>
        /// 解控器号切换完成
        /// </summary>
        public event CalibratingEventArgs ScaleNoComplete;

        /// <summary>
        /// 基础站参数
        /// </summary>
        public ControllerLib.Business.Model.StationParameter stationParameter { get; set; }

        /// <summary>
        /// RedisDB对象
        /// </summary>
        private RedisDatabaseEx redisTIEx
        {
            get;
        }
        /// <summary>
        /// 系统状态
        /// </summary>
        private SystemState SystemState
        {
            get;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="redisTIEx">RedisTI服务</param>
        /// <param name="SystemState">系统状态</param>
        public CalibratingScale(RedisService.Redis.RedisDatabaseEx redisTIEx, SystemState SystemState)
        {
            // Both dependencies are fixed here; the workers re-read SystemState on every poll, so
            // this must be the same instance the rest of the program updates for AM or
            // CalibratingScaleNO to end a wait.
            this.redisTIEx = redisTIEx;
            this.SystemState = SystemState;
        }

        /// <summary>
        /// 解控器编号选择
        /// </summary>
        /// <param name="Number">编号，0为清零</param>
        public void ScaleNo(int Number)
        {
            // Exceptions inside DoWork are caught there, so this outer handler only logs failures
            // while creating or starting the worker.
            try
            {
                using (var backgroundWorker = new BackgroundWorker())
                {
                    backgroundWorker.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        try
                        {
                            //写切换的秤编号
                            redisTIEx.UpdateStringValue("ScaleNo", Number.ToString());
                            //等待切换完成
                            int Num = 0;
                            // The loop waits until the controller echoes the number in ScaleNo; AM,
                            // or CalibratingScaleNO moving away from Number, also ends the wait.
                            // A non-numeric ScaleNo makes int.Parse throw, which is logged here and
                            // skips the callback.
                            while (!SystemState.AM && SystemState.CalibratingScaleNO == Number && Num != Number)
                            {
                                // Trace: Number 3 writes "3", then polls every 200 ms until
                                // ScaleNo reads "3". For Number 0, Num already equals 0, so the
                                // loop is skipped at once.
                                Num = int.Parse((redisTIEx.GetStringValue("ScaleNo")));
                                System.Threading.Thread.Sleep(200);
                            }
                            //切换完成后回调
                            if (Number != 0)
                            {
                                // Number 0 clears the selection and raises no event. For any other
                                // number the event fires even when the wait ended through AM or a
                                // scale-number change, and it runs on the worker thread, so UI
                                // subscribers must marshal back themselves.
                                ScaleNoComplete?.Invoke(Number);
                            }
                        }
                        catch (Exception err)
                        {
                            Common.Log.GetIns().WriteErrorLog(err, Common.Log.LogType.Business);
                        }
                    };
                    backgroundWorker.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                    {
                        backgroundWorker.Dispose();
                    };
                    // RunWorkerAsync returns immediately and DoWork runs on a thread-pool thread,
                    // so ScaleNo returns before the number reaches Redis.
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, Common.Log.LogType.Business);
            }
        }

        /// <summary>
        /// 调零
        /// </summary>
        /// <param name="Number">调校的那个称编号</param>
        public void Zero(int Number)
        {
            using (var backgroundWorker = new BackgroundWorker())
            {
                // Apart from polling, this sequence sleeps 1 + 1 + 10 + 1 = 13 s, so ZeroComplete
                // arrives at least that long after Zero returns.
                backgroundWorker.DoWork += (object send, DoWorkEventArgs args) =>
                 {
                     try
                     {
                         // Each command is a Key followed by a Value in the same hash, so a later
                         // pair replaces an earlier one; Keys 07 and 08 are both set to 0 first,
                         // with one-second sleeps spacing the pairs.
                         redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "07");
                         redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "0");
                         System.Threading.Thread.Sleep(1000);
                         redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "08");
                         redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "0");
                         System.Threading.Thread.Sleep(1000);
                         //写执行调零
                         redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "08");
                         // Value 1 under Key 08 starts the zero; the loop below treats any reply
                         // other than "0" as done.
                         redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "1");
                         //等待完成调零
                         string RCV = "0";
                         while (!SystemState.AM && SystemState.CalibratingScaleNO == Number && RCV == "0")
                         {
                             // A missing HT_{Number}_08 Value reads as null and is mapped to "0",
                             // so polling continues every 200 ms until a non-"0" reply, AM, or a
                             // change of CalibratingScaleNO.
                             RCV = redisTIEx.GetHashValue($"HT_{Number}_08", "Value") ?? "0";
                             System.Threading.Thread.Sleep(200);
                         }
                         //执行左右抖动
                         redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "07");
                         // Key 07 is held at 40 for ten seconds, then 07 and 08 return to 0. These
                         // steps and ZeroComplete run even when the wait was cut short, so the
                         // event alone does not show that the zero succeeded.
                         redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "40");
                         System.Threading.Thread.Sleep(10000);
                         redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "07");
                         redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "0");
                         System.Threading.Thread.Sleep(1000);
                         redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "08");
                         redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "0");
                         //调零完成后回调
                         ZeroComplete?.Invoke(Number);
                     }
                     catch (Exception err)
                     {
                         // A failed Redis call stops the rest of the sequence, leaves the last
                         // written Key/Value pair in place, and raises no completion event.
                         Common.Log.GetIns().WriteErrorLog(err, Common.Log.LogType.Business);
                     }
                 };
                backgroundWorker.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                {
                    backgroundWorker.Dispose();
                };
                backgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// 调校
        /// </summary>
        /// <param name="Number">调校的那个称编号</param>
        /// <param name="CalibratingValue">调校的那个称标准量（如：24）</param>
        public void Span(int Number, float CalibratingValue)
        {
            using (var backgroundWorker = new BackgroundWorker())
            {
                // Span has four polling waits plus 1 + 1 + 3 + 1 + 1 + 10 + 1 + 1 + 1 = 20 s of
                // fixed sleeps before SpanComplete.
                backgroundWorker.DoWork += (object send, DoWorkEventArgs args) =>
                {
                    try
                    {
                        //写满量程恢复
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "17");
                        // string.Format without a provider and float.ToString both use the current
                        // culture, so the written text and the text the wait compares match each
                        // other; 24 becomes "24", while 24.5 becomes "24.5" or "24,5" by culture,
                        // and the echo must match exactly.
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", string.Format("{0}", CalibratingValue));
                        //等待满量程恢复
                        string RCV = "0";
                        // Waits for HT_{Number}_17 to echo that same text; a missing value reads
                        // as "0", so a span value of 0 ends the wait at once.
                        while (!SystemState.AM && SystemState.CalibratingScaleNO == Number && RCV != CalibratingValue.ToString())
                        {
                            RCV = redisTIEx.GetHashValue($"HT_{Number}_17", "Value") ?? "0";
                            System.Threading.Thread.Sleep(200);
                        }
                        //切换控制源为调校
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "07");
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "0");
                        System.Threading.Thread.Sleep(1000);
                        //切换为完成切换
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "07");
                        // Key 07 goes to 0 and then, a second later, to 602; the loop below waits
                        // for HT_{Number}_07 to read exactly "602", and a further 3 s sleep
                        // follows.
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "602");
                        System.Threading.Thread.Sleep(1000);
                        //等待切换完成
                        string RCV1 = "0";
                        while (!SystemState.AM && SystemState.CalibratingScaleNO == Number && RCV1 != "602")
                        {
                            RCV1 = redisTIEx.GetHashValue($"HT_{Number}_07", "Value") ?? "0";
                            System.Threading.Thread.Sleep(200);
                        }
                        System.Threading.Thread.Sleep(3000);
                        //写满量程为0
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "17");
                        // Key 17 is cleared to 0, then after one second Key 07 is set to 0, before
                        // the span command is written.
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "0");
                        System.Threading.Thread.Sleep(1000);
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "07");
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "0");
                        //等待满量程为0
                        string RCV2 = "0";
                        while (!SystemState.AM && SystemState.CalibratingScaleNO == Number && RCV2 != "0")
                        {
                            RCV2 = redisTIEx.GetHashValue($"HT_{Number}_17", "Value") ?? "0";
                            System.Threading.Thread.Sleep(200);
                        }
                        //执行调校
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "17");
                        // Value 1 under Key 17 starts the span; completion is read from
                        // HT_{Number}_08, not _17, and only the exact text "1" ends the wait.
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "1");
                        //等待执行完调校
                        string RCV3 = "0";
                        while (!SystemState.AM && SystemState.CalibratingScaleNO == Number && RCV3 != "1")
                        {
                            RCV3 = redisTIEx.GetHashValue($"HT_{Number}_08", "Value") ?? "0";
                            System.Threading.Thread.Sleep(200);
                        }
                        //执行左右抖动
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "07");
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "0");
                        System.Threading.Thread.Sleep(1000);
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "07");
                        // As in Zero, Key 07 is held for ten seconds, here at 41; then 07, 08 and
                        // 17 each return to 0 one second apart, so all three command keys are
                        // cleared before SpanComplete.
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "41");
                        System.Threading.Thread.Sleep(10000);
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "07");
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "0");
                        System.Threading.Thread.Sleep(1000);
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "08");
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "0");
                        System.Threading.Thread.Sleep(1000);
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Key", "17");
                        redisTIEx.UpdateHashValue($"HT_{Number}_C", "Value", "0");
                        System.Threading.Thread.Sleep(1000);
                        //调校完成后回调
                        SpanComplete?.Invoke(Number);
                    }
                    catch (Exception err)
                    {
                        Common.Log.GetIns().WriteErrorLog(err, Common.Log.LogType.Business);
                    }
                };
                backgroundWorker.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                {
                    backgroundWorker.Dispose();
                };
                backgroundWorker.RunWorkerAsync();
            }
        }
    }
}
