/*
 * Holds the control outputs and timing parameters of one internal tank's feeder: screw run flags,
 * the leak-proof valve, inch and vibration outputs, three alarm flags, and numeric timings with
 * built-in defaults. Every setter stores a differing value and then raises PropertyChanged, even
 * when nothing changed. The three alarm flags also raise ValueChange with index 1, 2 or 3, but
 * only on a real change. ControlComment builds a readable summary of five output flags each time
 * it is read.
 */
using System.ComponentModel;
using System.Windows;

namespace ControllerLib.Business.Model
{
    /// <summary>
    /// 内部料仓控制点位
    /// </summary>
    public class TankControlAddress : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called by every setter with its own name. TankNo, ControlComment and the constructors
        /// raise nothing.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// AttributeIndex identifies the alarm: 1 for AlarmTimeOut, 2 for AlarmOverproof, 3 for
        /// Speed3Zero. Value is the new flag state.
        /// </summary>
        public event ValueChangeEventArgs ValueChange;
        public delegate void ValueChangeEventArgs(int AttributeIndex, bool Value);

        private bool _Run;
        private bool _LowSpeed;
        private bool _SmallRun;
        private bool _Leakproof;
        private bool _FrequencyInchRun;
        private bool _InchRun;
        private bool _VibrateEnable;
        private bool _Vibrate;
        private bool _AlarmTimeOut;
        private bool _AlarmOverproof;
        private bool _Speed3Zero;
        private double _TimeOut;
        private bool _FrequencyInchEnable;
        private bool _Speed3Continue;
        /// <summary>
        /// FeedMode is the only flag that starts true; every other flag starts false.
        /// </summary>
        private bool _FeedMode = true;
        /// <summary>
        /// Each timing parameter gets a default from its initializer. TimeOut alone has none and
        /// starts at 0, which by its own comment means no timeout alarm.
        /// </summary>
        private double _VibrateON = 20;
        private double _VibrateOFF = 50;
        private double _FrequencyON = 0.5;
        private double _FrequencyOFF = 1.5;
        private double _InchON = 0.5;
        private double _InchOFF = 1.5;
        private double _MeasuringTimeOut = 180;
        private double _Duration = 5;
        private double _TimeSpeed3 = 6;
        private double _TimeInch = 2;
        private double _TimeInertia = 2.5;
        private double _FrequencyInchStartTime = 2;
        private double _FrequencyInchOnSpeed3 = 1;
        private double _Speed3FixedValue = 50;

        /// <summary>
        /// The parameterless constructor leaves TankNo at 0; the other overload ties the instance
        /// to a tank.
        /// </summary>
        public TankControlAddress() { }


        /// <summary>
        /// Sets TankNo through its auto-property, which raises no PropertyChanged, now or on later
        /// assignments.
        /// </summary>
        public TankControlAddress(int TankNo) {
            this.TankNo = TankNo;
        }

        /// <summary>
        /// 料仓料斗编号
        /// </summary>
        public int TankNo { get; set; }
        public string ControlComment
        {
            get
            {
                // Example: with Run and Leakproof true and the other three false, this gives
                // 大螺旋:1,大螺旋寸动:0,小螺旋:0,寸动:0,防漏料电磁阀:1. No setter raises PropertyChanged for
                // ControlComment, so a bound view is not told when it changes.
                return string.Format("大螺旋:{0},大螺旋寸动:{1},小螺旋:{2},寸动:{3},防漏料电磁阀:{4}",
                    Run ? "1" : "0",
                    FrequencyInchRun ? "1" : "0",
                    SmallRun ? "1" : "0",
                    InchRun ? "1" : "0",
                    Leakproof ? "1" : "0"
                    );
            }
        }

        /// <summary>
        /// 大螺旋
        /// </summary>
        public bool Run
        {
            get
            {
                return _Run;
            }
            set
            {
                // As in every setter here, the equality test guards only the store;
                // PropertyChanged fires on each assignment.
                if (_Run != value)
                {
                    _Run = value;
                }
                OnPropertyChanged("Run");
            }
        }
        /// <summary>
        /// LowSpeed is not part of ControlComment and raises no ValueChange.
        /// </summary>
        public bool LowSpeed
        {
            get
            {
                return _LowSpeed;
            }
            set
            {
                if (_LowSpeed != value)
                {
                    _LowSpeed = value;
                }
                OnPropertyChanged("LowSpeed");
            }
        }
        /// <summary>
        /// 小螺旋
        /// </summary>
        public bool SmallRun
        {
            get
            {
                return _SmallRun;
            }
            set
            {
                if (_SmallRun != value)
                {
                    _SmallRun = value;
                }
                OnPropertyChanged("SmallRun");
            }
        }
        /// <summary>
        /// 防漏料电磁阀
        /// </summary>
        public bool Leakproof
        {
            get
            {
                return _Leakproof;
            }
            set
            {
                if (_Leakproof != value)
                {
                    _Leakproof = value;
                }
                OnPropertyChanged("Leakproof");
            }
        }
        /// <summary>
        /// 大螺旋寸动
        /// </summary>
        public bool FrequencyInchRun
        {
            get
            {
                return _FrequencyInchRun;
            }
            set
            {
                if (_FrequencyInchRun != value)
                {
                    _FrequencyInchRun = value;
                }
                OnPropertyChanged("FrequencyInchRun");
            }
        }
        /// <summary>
        /// 寸动
        /// </summary>
        public bool InchRun
        {
            get
            {
                return _InchRun;
            }
            set
            {
                if (_InchRun != value)
                {
                    _InchRun = value;
                }
                OnPropertyChanged("InchRun");
            }
        }
        /// <summary>
        /// VibrateEnable is only stored and reported; nothing in this class links it to Vibrate,
        /// VibrateON or VibrateOFF.
        /// </summary>
        public bool VibrateEnable
        {
            get
            {
                return _VibrateEnable;
            }
            set
            {
                if (_VibrateEnable != value)
                {
                    _VibrateEnable = value;
                }
                OnPropertyChanged("VibrateEnable");
            }
        }

        /// <summary>
        /// 流程开始、称量Ready点亮，根据该属性可进行模式切换
        /// </summary>
        public bool FeedMode
        {
            get
            {
                return _FeedMode;
            }
            set
            {
                // Only stored and reported; no logic in this class switches modes from this flag.
                if (_FeedMode != value)
                {
                    _FeedMode = value;
                }
                OnPropertyChanged("FeedMode");
            }
        }


        #region 震动时间
        /// <summary>
        /// 震动
        /// </summary>
        public bool Vibrate
        {
            get
            {
                return _Vibrate;
            }
            set
            {
                if (_Vibrate != value)
                {
                    _Vibrate = value;
                }
                OnPropertyChanged("Vibrate");
            }
        }
        /// <summary>
        /// 震动开
        /// </summary>
        public double VibrateON
        {
            get
            {
                return _VibrateON;
            }
            set
            {
                // VibrateON and VibrateOFF default to 20 and 50. They are plain numbers, and no
                // check keeps ON below OFF or either one positive.
                if (_VibrateON != value)
                {
                    _VibrateON = value;
                }
                OnPropertyChanged("VibrateON");
            }
        }
        /// <summary>
        /// 震动关
        /// </summary>
        public double VibrateOFF
        {
            get
            {
                return _VibrateOFF;
            }
            set
            {
                if (_VibrateOFF != value)
                {
                    _VibrateOFF = value;
                }
                OnPropertyChanged("VibrateOFF");
            }
        }
        #endregion

        #region 变频
        /// <summary>
        /// 根据寸动延迟设置，设置变频器频率，打开变频器
        /// </summary>
        public double FrequencyON
        {
            get
            {
                return _FrequencyON;
            }
            set
            {
                // FrequencyON and FrequencyOFF default to 0.5 and 1.5 and, like all timings here,
                // accept any double, including a negative one.
                if (_FrequencyON != value)
                {
                    _FrequencyON = value;
                }
                OnPropertyChanged("FrequencyON");
            }
        }
        /// <summary>
        /// 下料结束后，设置变频器频率为零
        /// </summary>
        public double FrequencyOFF
        {
            get
            {
                return _FrequencyOFF;
            }
            set
            {
                if (_FrequencyOFF != value)
                {
                    _FrequencyOFF = value;
                }
                OnPropertyChanged("FrequencyOFF");
            }
        }
        #endregion

        #region 寸动
        /// <summary>
        /// 寸动开
        /// </summary>
        public double InchON
        {
            get
            {
                return _InchON;
            }
            set
            {
                // InchON and InchOFF have the same 0.5 and 1.5 defaults as the frequency pair but
                // are stored independently of it.
                if (_InchON != value)
                {
                    _InchON = value;
                }
                OnPropertyChanged("InchON");
            }
        }

        /// <summary>
        /// 寸动关
        /// </summary>
        public double InchOFF
        {
            get
            {
                return _InchOFF;
            }
            set
            {
                if (_InchOFF != value)
                {
                    _InchOFF = value;
                }
                OnPropertyChanged("InchOFF");
            }
        }
        #endregion

        #region 逻辑秤计量时间
        /// <summary>
        /// 逻辑秤计量时间
        /// 小秤 - 超时报警
        /// </summary>
        public double MeasuringTimeOut
        {
            get
            {
                return _MeasuringTimeOut;
            }
            set
            {
                // Defaults to 180 and is separate from TimeOut, which defaults to 0.
                if (_MeasuringTimeOut != value)
                {
                    _MeasuringTimeOut = value;
                }
                OnPropertyChanged("MeasuringTimeOut");
            }
        }
        #endregion

        public bool AlarmTimeOut
        {
            get
            {
                return _AlarmTimeOut;
            }
            set
            {
                if (_AlarmTimeOut != value)
                {
                    // ValueChange(1, value) is raised before PropertyChanged and only on a real
                    // change, so setting AlarmTimeOut true twice reports the alarm once.
                    _AlarmTimeOut = value;
                    if (ValueChange != null)
                        ValueChange(1, value);
                }
                OnPropertyChanged("AlarmTimeOut");
            }
        }
        public bool AlarmOverproof
        {
            get
            {
                return _AlarmOverproof;
            }
            set
            {
                if (_AlarmOverproof != value)
                {
                    // Index 2 in this class's ValueChange; in StationAttributeModel's ValueChange
                    // the same number means a different alarm.
                    _AlarmOverproof = value;
                    if (ValueChange != null)
                        ValueChange(2, value);
                }
                OnPropertyChanged("AlarmOverproof");
            }
        }
        public bool Speed3Zero
        {
            get
            {
                return _Speed3Zero;
            }
            set
            {
                if (_Speed3Zero != value)
                {
                    // Index 3 reports that speed 3 is zero; like the other two alarms, it stays
                    // silent when the same value is assigned again.
                    _Speed3Zero = value;
                    if (ValueChange != null)
                        ValueChange(3, value);
                }
                OnPropertyChanged("Speed3Zero");
            }
        }
        /// <summary>
        /// 停止下料后，大螺旋继续运行时间
        /// </summary>
        public double Duration
        {
            get
            {
                return _Duration;
            }
            set
            {
                if (_Duration != value)
                {
                    _Duration = value;
                }
                OnPropertyChanged("Duration");
            }
        }
        /// <summary>
        /// 小料仓 - 下料控制超时时间。
        /// 等于0时，超时不报警；大于0时，超时报警
        /// </summary>
        public double TimeOut
        {
            get
            {
                return _TimeOut;
            }
            set
            {
                // Zero is a valid value that, per the documented rule, turns off the timeout
                // alarm. This setter does not reject negative values.
                if (_TimeOut != value)
                {
                    _TimeOut = value;
                }
                OnPropertyChanged("TimeOut");
            }
        }
        /// <summary>
        /// 速度3、速度4稳定时间
        /// </summary>
        public double TimeSpeed3
        {
            get
            {
                return _TimeSpeed3;
            }
            set
            {
                // TimeSpeed3 defaults to 6, TimeInch to 2, TimeInertia to 2.5,
                // FrequencyInchStartTime to 2 and FrequencyInchOnSpeed3 to 1, all from the field
                // initializers.
                if (_TimeSpeed3 != value)
                {
                    _TimeSpeed3 = value;
                }
                OnPropertyChanged("TimeSpeed3");
            }
        }
        /// <summary>
        /// 寸动输出时间。
        /// 用于寸动输出时间延时。
        /// </summary>
        public double TimeInch
        {
            get
            {
                return _TimeInch;
            }
            set
            {
                if (_TimeInch != value)
                {
                    _TimeInch = value;
                }
                OnPropertyChanged("TimeInch");
            }
        }
        /// <summary>
        /// 惯性时间
        /// 用于惯性下料时间延时。
        /// </summary>
        public double TimeInertia
        {
            get
            {
                return _TimeInertia;
            }
            set
            {
                if (_TimeInertia != value)
                {
                    _TimeInertia = value;
                }
                OnPropertyChanged("TimeInertia");
            }
        }
        /// <summary>
        /// 寸动变频开始时间。
        /// 寸动打开后，间隔多少秒打开变频器。
        /// 速度4：变频器打开后下料，速度4。
        /// </summary>
        public double FrequencyInchStartTime
        {
            get
            {
                return _FrequencyInchStartTime;
            }
            set
            {
                if (_FrequencyInchStartTime != value)
                {
                    _FrequencyInchStartTime = value;
                }
                OnPropertyChanged("FrequencyInchStartTime");
            }
        }
        /// <summary>
        /// 速度3变频启动时间。
        /// 速度3，开始时间为0秒，说明不通过变频器控制速度。
        /// </summary>
        public double FrequencyInchOnSpeed3
        {
            get
            {
                return _FrequencyInchOnSpeed3;
            }
            set
            {
                // Zero is a meaningful value here: per the documentation, speed 3 then runs
                // without inverter control. It is stored like any other value.
                if (_FrequencyInchOnSpeed3 != value)
                {
                    _FrequencyInchOnSpeed3 = value;
                }
                OnPropertyChanged("FrequencyInchOnSpeed3");
            }
        }
        public bool FrequencyInchEnable
        {
            get
            {
                return _FrequencyInchEnable;
            }
            set
            {
                // FrequencyInchEnable has no initializer and starts false.
                if (_FrequencyInchEnable != value)
                {
                    _FrequencyInchEnable = value;
                }
                OnPropertyChanged("FrequencyInchEnable");
            }
        }

        /// <summary>
        /// true:速度3继续，速度4暂停。
        /// false:速度3暂停，速度4记数。
        /// </summary>
        public bool Speed3Continue
        {
            get
            {
                return _Speed3Continue;
            }
            set
            {
                if (_Speed3Continue != value)
                {
                    // Only stored and reported; no logic in this class pauses or counts anything
                    // based on it.
                    _Speed3Continue = value;
                }
                OnPropertyChanged("Speed3Continue");
            }
        }
        /// <summary>
        /// 速度3固定值，固定速度，default 50
        /// </summary>
        public double Speed3FixedValue
        {
            get
            {
                return _Speed3FixedValue;
            }
            set
            {
                // The default of 50 comes from the field initializer and agrees with the
                // documented default.
                if (_Speed3FixedValue != value)
                {
                    _Speed3FixedValue = value;
                }
                OnPropertyChanged("Speed3FixedValue");
            }
        }
    }
}
