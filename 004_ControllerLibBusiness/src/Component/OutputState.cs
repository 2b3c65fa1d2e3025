/*
 * Holds a set of on/off flags, one bool property each, and reports assignments to listeners
 * through INotifyPropertyChanged so that bound views or other code can react. Each property wraps
 * a private backing field. Its setter writes the field only when the value differs, but raises
 * PropertyChanged under the property's own name on every set, including a repeated write of the
 * same value. All flags start false, the class keeps no other state, and no setter depends on
 * another, so properties can be written in any order.
 */
using System.ComponentModel;


namespace ControllerLib.Business.Component
{
    public class OutputState : INotifyPropertyChanged
    {
        /// <summary>
        /// This is null until a handler subscribes, and OnPropertyChanged checks for that before
        /// raising it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with this object as sender and the given name, and does nothing
        /// when there are no subscribers. The name must match the property name exactly, because
        /// listeners such as WPF bindings match on that string.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// 沉淀器落尘
        /// </summary>
        private bool _PrecipitronRun;
        /// <summary>
        /// Setting this to its current value leaves the field untouched but still notifies. For
        /// example, writing true twice gives two PropertyChanged events for PrecipitronRun and one
        /// actual change.
        /// </summary>
        public bool PrecipitronRun { get { return _PrecipitronRun; } set { if (_PrecipitronRun != value) { _PrecipitronRun = value; } ; OnPropertyChanged("PrecipitronRun"); } }

        /// <summary>
        /// 输送皮带
        /// </summary>
        private bool _ConveyerRun;
        /// <summary>
        /// The string passed to OnPropertyChanged is a literal copy of the property name, so
        /// renaming the property means renaming this literal too, or listeners stop seeing updates.
        /// </summary>
        public bool ConveyerRun { get { return _ConveyerRun; } set { if (_ConveyerRun != value) { _ConveyerRun = value; } ; OnPropertyChanged("ConveyerRun"); } }

        /// <summary>
        /// 压料1
        /// </summary>
        private bool _RollerRun_1;
        public bool RollerRun_1 { get { return _RollerRun_1; } set { if (_RollerRun_1 != value) { _RollerRun_1 = value; } ; OnPropertyChanged("RollerRun_1"); } }

        /// <summary>
        /// 压料2
        /// </summary>
        private bool _RollerRun_2;
        public bool RollerRun_2 { get { return _RollerRun_2; } set { if (_RollerRun_2 != value) { _RollerRun_2 = value; } ; OnPropertyChanged("RollerRun_2"); } }

        /// <summary>
        /// 配料升降
        /// </summary>
        private bool _UpDown;
        public bool UpDown { get { return _UpDown; } set { if (_UpDown != value) { _UpDown = value; } ; OnPropertyChanged("UpDown"); } }

        /// <summary>
        /// 校验升降
        /// </summary>
        private bool _CheckUpDown;
        public bool CheckUpDown { get { return _CheckUpDown; } set { if (_CheckUpDown != value) { _CheckUpDown = value; } ; OnPropertyChanged("CheckUpDown"); } }

        /// <summary>
        /// 总校验使能
        /// </summary>
        private bool _TotalCheckLockingValve;
        /// <summary>
        /// TotalCheckLockingValve and TotalCheckIntoLockingValve are separate fields, and setting
        /// one never changes or notifies the other.
        /// </summary>
        public bool TotalCheckLockingValve { get { return _TotalCheckLockingValve; } set { if (_TotalCheckLockingValve != value) { _TotalCheckLockingValve = value; } ; OnPropertyChanged("TotalCheckLockingValve"); } }

        /// <summary>
        /// 总校验进料
        /// </summary>
        private bool _TotalCheckIntoLockingValve;
        public bool TotalCheckIntoLockingValve { get { return _TotalCheckIntoLockingValve; } set { if (_TotalCheckIntoLockingValve != value) { _TotalCheckIntoLockingValve = value; } ; OnPropertyChanged("TotalCheckIntoLockingValve"); } }

        /// <summary>
        /// 沉淀器气动阀
        /// </summary>
        private bool _PrecipitronValve;
        public bool PrecipitronValve { get { return _PrecipitronValve; } set { if (_PrecipitronValve != value) { _PrecipitronValve = value; } ; OnPropertyChanged("PrecipitronValve"); } }

        /// <summary>
        /// 沉淀器回气阀
        /// </summary>
        private bool _PrecipitronBackValveRun;
        public bool PrecipitronBackValveRun { get { return _PrecipitronBackValveRun; } set { if (_PrecipitronBackValveRun != value) { _PrecipitronBackValveRun = value; } ; OnPropertyChanged("PrecipitronBackValveRun"); } }

        /// <summary>
        /// 闭锁阀
        /// </summary>
        private bool _LockingValve;
        public bool LockingValve { get { return _LockingValve; } set { if (_LockingValve != value) { _LockingValve = value; } ; OnPropertyChanged("LockingValve"); } }

        /// <summary>
        /// 调试需要的闭锁阀
        /// </summary>
        private bool _DebugLockingValve;
        /// <summary>
        /// This is a flag separate from LockingValve; the two are stored and notified
        /// independently, and nothing here keeps them in step.
        /// </summary>
        public bool DebugLockingValve { get { return _DebugLockingValve; } set { if (_DebugLockingValve != value) { _DebugLockingValve = value; } ; OnPropertyChanged("DebugLockingValve"); } }

        /// <summary>
        /// 皮带气动阀
        /// </summary>
        private bool _ConveyerValve;
        public bool ConveyerValve { get { return _ConveyerValve; } set { if (_ConveyerValve != value) { _ConveyerValve = value; } ; OnPropertyChanged("ConveyerValve"); } }

        /// <summary>
        /// 警灯
        /// </summary>
        private bool _CautionLight;
        public bool CautionLight { get { return _CautionLight; } set { if (_CautionLight != value) { _CautionLight = value; } ; OnPropertyChanged("CautionLight"); } }

        /// <summary>
        /// 蜂鸣指示
        /// </summary>
        private bool _WarningIndicator;
        public bool WarningIndicator { get { return _WarningIndicator; } set { if (_WarningIndicator != value) { _WarningIndicator = value; } ; OnPropertyChanged("WarningIndicator"); } }

        /// <summary>
        /// 成分确认指示
        /// </summary>
        private bool _WeightConfirmIndicate;
        public bool WeightConfirmIndicate { get { return _WeightConfirmIndicate; } set { if (_WeightConfirmIndicate != value) { _WeightConfirmIndicate = value; } ; OnPropertyChanged("WeightConfirmIndicate"); } }

        /// <summary>
        /// 料斗检测
        /// </summary>
        private bool _BucketDetection;
        /// <summary>
        /// The class stores and raises this exactly like every other flag, with no extra handling.
        /// </summary>
        public bool BucketDetection { get { return _BucketDetection; } set { if (_BucketDetection != value) { _BucketDetection = value; } ; OnPropertyChanged("BucketDetection"); } }

    }
}
