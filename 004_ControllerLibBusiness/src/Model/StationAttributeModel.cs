/*
 * Holds one set of station alarm flags, the inverter frequency and a write flag, and notifies
 * listeners in two ways. Every setter raises PropertyChanged on each assignment. In addition,
 * ReweighingOverproof and FrequencyCommunicationAnomaly raise ValueChange with index 1 or 2, and
 * Frequency raises FrequencyChange, but these fire only when the stored value actually changes.
 * StationParameter keeps one instance for read values and one for write values, and forwards the
 * write instance's two events with its station number attached.
 */
using System.ComponentModel;

namespace ControllerLib.Business.Model
{
    public class StationAttributeModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Carries an alarm index and its new value, so one handler can serve several alarms.
        /// MotorOverload and ScaleAbnormal do not raise it.
        /// </summary>
        public event ValueChangeEventArgs ValueChange;
        public event FrequencyChangeEventArgs FrequencyChange;
        public delegate void ValueChangeEventArgs(int AttributeIndex, bool Value);
        public delegate void FrequencyChangeEventArgs( int Frequency);

        /// <summary>
        /// The alarm backing fields are public, so a direct write to one of them raises neither
        /// ValueChange nor PropertyChanged.
        /// </summary>
        public bool _ReweighingOverproof;
        public bool _MotorOverload;
        public bool _ScaleAbnormal;
        public bool _FrequencyCommunicationAnomaly;
        private int _Frequency;
        private bool _WriteFlag;

        #region 报警(工单启动后有效)
        /// <summary>
        ///  复称超差 - 1
        ///  完成搅拌停止输入，复位
        ///  超时复位
        ///  删除工单
        ///  灯塔输出
        /// </summary>
        public bool ReweighingOverproof
        {
            get
            {
                return _ReweighingOverproof;
            }
            set
            {
                // ValueChange is raised inside the change check, so assigning true twice reports
                // index 1 once, while PropertyChanged below is raised both times.
                if (_ReweighingOverproof != value)
                {
                    _ReweighingOverproof = value;
                    if (ValueChange != null)
                        ValueChange(1, value);
                }
                OnPropertyChanged("ReweighingOverproof");
            }
        }
        /// <summary>
        /// 电机过载
        /// </summary>
        public bool MotorOverload
        {
            get
            {
                return _MotorOverload;
            }
            set
            {
                if (_MotorOverload != value)
                {
                    _MotorOverload = value;
                }
                OnPropertyChanged("MotorOverload");
            }
        }
        /// <summary>
        /// 称重器故障
        /// </summary>
        public bool ScaleAbnormal
        {
            get
            {
                return _ScaleAbnormal;
            }
            set
            {
                if (_ScaleAbnormal != value)
                {
                    _ScaleAbnormal = value;
                }
                OnPropertyChanged("ScaleAbnormal");
            }
        }
        /// <summary>
        /// 变频器通讯异常 - 2
        /// </summary>
        public bool FrequencyCommunicationAnomaly
        {
            get
            {
                return _FrequencyCommunicationAnomaly;
            }
            set
            {
                if (_FrequencyCommunicationAnomaly != value)
                {
                    _FrequencyCommunicationAnomaly = value;
                    if (ValueChange != null)
                        ValueChange(2, value);
                }
                OnPropertyChanged("FrequencyCommunicationAnomaly");
            }
        }
        #endregion


        #region 变频器
        public int Frequency
        {
            get
            {
                return _Frequency;
            }
            set
            {
                // Example: assigning 30 and then 30 again raises FrequencyChange(30) once but
                // PropertyChanged twice.
                if (_Frequency != value)
                {
                    _Frequency = value;
                    if (FrequencyChange != null)
                        FrequencyChange(value);
                }
                OnPropertyChanged("Frequency");
            }
        }
        #endregion

        #region WriteFlag
        public bool WriteFlag
        {
            get
            {
                return _WriteFlag;
            }
            set
            {
                // WriteFlag notifies only through PropertyChanged; no custom event reports it.
                if (_WriteFlag != value)
                {
                    _WriteFlag = value;
                }
                OnPropertyChanged("WriteFlag");
            }
        }
        #endregion

    }
}
