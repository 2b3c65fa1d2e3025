/*
 * Carries the feed state of one tank within a work order and batch: frequency, slope, fixed
 * speed-3 value, percent, time, speed, and whether feeding is running. Every property except
 * Anomaly follows one pattern. The setter stores the value only if it differs, then raises
 * PropertyChanged with the property's name whether or not anything changed, so listeners can be
 * refreshed by re-assigning the same value. Anomaly is a plain auto-property and notifies nobody.
 * Dispose only clears Anomaly; all other values stay as they were.
 */
using System;
using System.ComponentModel;

namespace ControllerLib.Business.Model
{
    /// <summary>
    /// 斜率
    /// </summary>
    public class FrequencySlope : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is subscribed. Each setter passes its own
        /// name as a literal string, so renaming a property means updating that string as well.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region 属性
        public string WorkOrderNo
        {
            get
            {
                return _WorkOrderNo;
            }
            set
            {
                // The equality check guards only the store. The notification below runs on every
                // assignment, including one that repeats the current value.
                if (_WorkOrderNo != value)
                {
                    _WorkOrderNo = value;
                }
                OnPropertyChanged("WorkOrderNo");
            }
        }

        public int Batch
        {
            get
            {
                return _Batch;
            }
            set
            {
                if (_Batch != value)
                {
                    _Batch = value;
                }
                OnPropertyChanged("Batch");
            }
        }

        public int TankNo
        {
            get
            {
                return _tankNo;
            }
            set
            {
                if (_tankNo != value)
                {
                    _tankNo = value;
                }
                OnPropertyChanged("TankNo");
            }
        }

        public int Frequency
        {
            get
            {
                return _frequency;
            }
            set
            {
                if (_frequency != value)
                {
                    _frequency = value;
                }
                OnPropertyChanged("Frequency");
            }
        }

        public double Slope
        {
            get
            {
                return _Slope;
            }
            set
            {
                // Compared with exact double equality, so any difference, however small, replaces
                // the stored slope.
                if (_Slope != value)
                {
                    _Slope = value;
                }
                OnPropertyChanged("Slope");
            }
        }
        /// <summary>
        /// 固定速度3值
        /// </summary>
        public double Speed3FixedValue
        {
            get
            {
                return _Speed3FixedValue;
            }
            set
            {
                if (_Speed3FixedValue != value)
                {
                    _Speed3FixedValue = value;
                }
                OnPropertyChanged("Speed3FixedValue");
            }
        }


        /// <summary>
        /// 是否正在下料
        /// </summary>
        public bool IsRun
        {
            get
            {
                return _isRun;
            }
            set
            {
                if (_isRun != value)
                {
                    _isRun = value;
                }
                OnPropertyChanged("IsRun");
            }
        }
        /// <summary>
        /// 百分比
        /// </summary>
        public double Percent
        {
            get
            {
                return _percent;
            }
            set
            {
                if (_percent != value)
                {
                    _percent = value;
                }
                OnPropertyChanged("Percent");
            }
        }

        /// <summary>
        /// 秒
        /// </summary>
        public int Time
        {
            get
            {
                return _Time;
            }
            set
            {
                if (_Time != value)
                {
                    _Time = value;
                }
                OnPropertyChanged("Time");
            }
        }
        public int Speed
        {
            get
            {
                return _speed;
            }
            set
            {
                if (_speed != value)
                {
                    _speed = value;
                }
                OnPropertyChanged("Speed");
            }
        }
        /// <summary>
        /// 异常，1000%，速度3/4频率
        /// </summary>
        public bool Anomaly { get; set; }
        #endregion

        /// <summary>
        /// The work order number starts as an empty string rather than null, so WorkOrderNo reads
        /// "" before any assignment. The numeric and flag fields start at their type defaults of 0,
        /// 0.0 and false.
        /// </summary>
        private string _WorkOrderNo="";
        private int _Batch;
        /// <summary>
        /// These backing fields are public, so code that writes them directly goes around the
        /// setters and raises no PropertyChanged.
        /// </summary>
        public int _tankNo;
        public int _frequency;
        public double _Slope;
        public double _Speed3FixedValue;
        public bool _isRun;
        public double _percent;
        public int _Time;
        public int _speed;

        public FrequencySlope()
        {
        }
        #region IDisposable 成员

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Resets only the anomaly flag; a disposed instance keeps its tank, frequency, slope
            // and other values.
            Anomaly = false;
        }

        #endregion
    }
}
