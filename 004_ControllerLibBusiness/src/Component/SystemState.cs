/*
 * Holds the controller's shared run-time state as bindable properties: the main and
 * total-weight-recheck step, calibration values, the run, pause and emergency-stop flags, and the
 * scale limits. Each setter stores the value only when it differs. It then raises PropertyChanged
 * with the property's name whether or not the value changed, so bound views refresh on every
 * assignment. Three properties, CurrentStep, CurrentTotalStep and Scram, also raise ValueChange,
 * but only on a real change, passing the name and the new value boxed as object. Nothing replays
 * earlier transitions, so listeners must attach before the values change.
 */
using ControllerLib.Business.Model.CommonEnum;
using System;
using System.ComponentModel;
using System.Windows;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// 系统状态
    /// </summary>
    public class SystemState : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// 状态属性变更事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached. The name string must
        /// match the property name exactly for bindings to pick it up, so renaming a property means
        /// updating its literal as well.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 值变更事件
        /// </summary>
        public event ValueChangeEventArgs ValueChange;
        /// <summary>
        /// 状态属性变更委托
        /// </summary>
        public delegate void ValueChangeEventArgs(string propertyName, object Value);

        /// <summary>
        /// 每秒动态刷新 按钮 功能使用
        /// </summary>
        Visibility _FactoryDog = Visibility.Collapsed;
        /// <summary>
        /// 每秒动态刷新 按钮 功能使用
        /// </summary>
        public Visibility FactoryDog
        {
            // Starts as Collapsed until something assigns it.
            get { return _FactoryDog; }
            set
            {
                if (_FactoryDog != value)
                {
                    _FactoryDog = value;
                }
                // Runs even when the same value is assigned, so setting FactoryDog to its current
                // value each second still re-notifies bound controls.
                OnPropertyChanged("FactoryDog");
            }
        }

        /// <summary>
        /// 当前执行步骤
        /// </summary>
        private ActionSteps _CurrentStep;
        /// <summary>
        /// 当前执行步骤
        /// </summary>
        public ActionSteps CurrentStep
        {
            get { return _CurrentStep; }
            set
            {
                // ValueChange fires inside this check, so assigning the current step again
                // notifies bindings but not ValueChange listeners. For example, setting IntoBarrel
                // twice in a row gives one ValueChange and two PropertyChanged events.
                if (_CurrentStep != value)
                {
                    _CurrentStep = value;
                    //触发状态切换 数据更新事件
                    ValueChange?.Invoke("CurrentStep", value);
                }
                OnPropertyChanged("CurrentStep");
            }
        }

        /// <summary>
        /// 当前总重量复检执行步骤
        /// </summary>
        private ActionSteps _CurrentTotalStep;
        /// <summary>
        /// 当前总重量复检执行步骤
        /// </summary>
        public ActionSteps CurrentTotalStep
        {
            get { return _CurrentTotalStep; }
            set
            {
                // Uses the same two-event scheme as CurrentStep but reports under the name
                // "CurrentTotalStep". ValueChange listeners tell the main sequence from the
                // recheck sequence only by this string, since both pass an ActionSteps value boxed
                // as object.
                if (_CurrentTotalStep != value)
                {
                    _CurrentTotalStep = value;
                    //触发状态切换 数据更新事件
                    ValueChange?.Invoke("CurrentTotalStep", value);
                }
                OnPropertyChanged("CurrentTotalStep");
            }
        }

        /// <summary>
        /// 当前正在标定的数据块
        /// </summary>
        private int _CalibratingScaleNO;
        /// <summary>
        /// 当前正在标定的数据块
        /// </summary>
        public int CalibratingScaleNO
        {
            get { return _CalibratingScaleNO; }
            set
            {
                // No ValueChange is raised here. The calibration fields reach listeners only
                // through PropertyChanged.
                if (_CalibratingScaleNO != value)
                {
                    _CalibratingScaleNO = value;
                }
                OnPropertyChanged("CalibratingScaleNO");
            }
        }

        /// <summary>
        /// 是否正在标定
        /// </summary>
        private bool _CalibratingScale;
        /// <summary>
        /// 是否正在标定
        /// </summary>
        public bool CalibratingScale
        {
            get { return _CalibratingScale; }
            set
            {
                if (_CalibratingScale != value)
                {
                    _CalibratingScale = value;
                }
                OnPropertyChanged("CalibratingScale");
            }
        }

        /// <summary>
        /// 当前标定重量
        /// </summary>
        private float _CalibratingValue;
        /// <summary>
        /// 当前标定重量
        /// </summary>
        public float CalibratingValue
        {
            get { return _CalibratingValue; }
            set
            {
                // Uses exact float comparison. A NaN always counts as different, because NaN !=
                // NaN is true, so it is always stored.
                if (_CalibratingValue != value)
                {
                    _CalibratingValue = value;
                }
                OnPropertyChanged("CalibratingValue");
            }
        }

        /// <summary>
        /// 公差
        /// </summary>
        public float _Tolerance;
        /// <summary>
        /// 公差
        /// </summary>
        public float Tolerance
        {
            get { return _Tolerance; }
            set
            {
                if (_Tolerance != value)
                {
                    _Tolerance = value;
                }
                OnPropertyChanged("Tolerance");
            }
        }

        /// <summary>
        /// 当前称标定时间
        /// </summary>
        DateTime _CalibratingStartTime = DateTime.Now;
        /// <summary>
        /// 当前称标定时间
        /// </summary>
        public DateTime CalibratingStartTime
        {
            // Until assigned, this returns the moment the instance was created, because the field
            // is initialised with DateTime.Now.
            get { return _CalibratingStartTime; }
            set
            {
                if (_CalibratingStartTime != value)
                {
                    _CalibratingStartTime = value;
                }
                OnPropertyChanged("CalibratingStartTime");
            }
        }


        /// <summary>
        /// 当前手动重量显示用 Scale号
        /// </summary>
        private int _ManualScaleNO;
        /// <summary>
        /// 当前手动重量显示用 Scale号
        /// </summary>
        public int ManualScaleNO
        {
            get { return _ManualScaleNO; }
            set
            {
                if (_ManualScaleNO != value)
                {
                    _ManualScaleNO = value;
                }
                OnPropertyChanged("ManualScaleNO");
            }
        }


        /// <summary>
        /// 自动生产启动
        /// </summary>
        private bool _Running;
        /// <summary>
        /// 自动生产启动
        /// </summary>
        public bool Running
        {
            get { return _Running; }
            set
            {
                if (_Running != value)
                {
                    _Running = value;
                }
                OnPropertyChanged("Running");
            }
        }

        /// <summary>
        /// 自动生产暂停
        /// </summary>
        private bool _Pause;
        /// <summary>
        /// 自动生产暂停
        /// </summary>
        public bool Pause
        {
            get { return _Pause; }
            set
            {
                if (_Pause != value)
                {
                    _Pause = value;
                }
                OnPropertyChanged("Pause");
            }
        }

        /// <summary>
        /// 急停
        /// </summary>
        private bool _Scram;
        /// <summary>
        /// 急停
        /// </summary>
        public bool Scram
        {
            get { return _Scram; }
            set
            {
                // Emergency stop is the only flag here that raises ValueChange. Changes to
                // Running, Pause and Error are visible only through PropertyChanged, so code that
                // reacts to them must subscribe there.
                if (_Scram != value)
                {
                    _Scram = value;
                    //触发急停 数据更新事件
                    ValueChange?.Invoke("Scram", value);
                }
                OnPropertyChanged("Scram");
            }
        }

        /// <summary>
        /// 添加数据块后 刷新工单下发数据块显示 
        /// </summary>
        private string _FormUpdateBatch = "-1";

        /// <summary>
        /// 添加数据块后 刷新工单下发数据块显示 
        /// </summary>
        public string FormUpdateBatch
        {
            get { return _FormUpdateBatch; }
            set
            {
                // Starts as "-1". Strings compare by value, so assigning an equal string stores
                // nothing but still raises PropertyChanged.
                if (_FormUpdateBatch != value)
                {
                    _FormUpdateBatch = value;
                }
                OnPropertyChanged("FormUpdateBatch");
            }
        }
        /// <summary>
        /// 手动空转
        /// </summary>
        private bool _EmptyRun;
        /// <summary>
        /// 手动空转
        /// </summary>
        public bool EmptyRun
        {
            get { return _EmptyRun; }
            set
            {
                if (_EmptyRun != value)
                {
                    _EmptyRun = value;
                }
                OnPropertyChanged("EmptyRun");
            }
        }

        /// <summary>
        /// 配料模式
        /// </summary>
        private bool _AM;
        /// <summary>
        /// 配料模式
        /// </summary>
        public bool AM
        {
            // Shares its name with PropertyParameterEnum.AM. Running, EmptyRun,
            // MeteringStabilityTime and the bucket, zero and tolerance properties likewise match
            // members of that enum.
            get { return _AM; }
            set
            {
                if (_AM != value)
                {
                    _AM = value;
                }
                OnPropertyChanged("AM");
            }
        }

        /// <summary>
        /// 重启是否完成
        /// </summary>
        private bool _ResetComplete = true;
        /// <summary>
        /// 重启是否完成
        /// </summary>
        public bool ResetComplete
        {
            // Reads true until something sets it false, since this field starts true while the
            // other flags in the class start false.
            get { return _ResetComplete; }
            set
            {
                if (_ResetComplete != value)
                {
                    _ResetComplete = value;
                }
                OnPropertyChanged("ResetComplete");
            }
        }

        /// <summary>
        /// 报警状态
        /// </summary>
        private bool _Error;
        /// <summary>
        /// 报警状态
        /// </summary>
        public bool Error
        {
            get { return _Error; }
            set
            {
                if (_Error != value)
                {
                    _Error = value;
                }
                OnPropertyChanged("Error");
            }
        }

        /// <summary>
        /// 斗秤量程上限
        /// </summary>
        private double _BucketCeiling;
        /// <summary>
        /// 斗秤量程上限
        /// </summary>
        public double BucketCeiling
        {
            get { return _BucketCeiling; }
            set
            {
                // Stored as given, with no range check against BucketFloor. Keeping the two limits
                // in order is left to whoever assigns them; the tolerance limits below are handled
                // the same way.
                if (_BucketCeiling != value)
                {
                    _BucketCeiling = value;
                }
                OnPropertyChanged("BucketCeiling");
            }
        }

        /// <summary>
        /// 斗秤量程下限
        /// </summary>
        private double _BucketFloor;
        /// <summary>
        /// 斗秤量程下限
        /// </summary>
        public double BucketFloor
        {
            get { return _BucketFloor; }
            set
            {
                if (_BucketFloor != value)
                {
                    _BucketFloor = value;
                }
                OnPropertyChanged("BucketFloor");
            }
        }

        /// <summary>
        /// 斗秤零点
        /// </summary>
        private double _Zero;
        /// <summary>
        /// 斗秤零点
        /// </summary>
        public double Zero
        {
            get { return _Zero; }
            set
            {
                if (_Zero != value)
                {
                    _Zero = value;
                }
                OnPropertyChanged("Zero");
            }
        }

        /// <summary>
        /// 斗秤容差上限
        /// </summary>
        private double _ScaleToleranceCeiling;
        /// <summary>
        /// 斗秤容差上限
        /// </summary>
        public double ScaleToleranceCeiling
        {
            get { return _ScaleToleranceCeiling; }
            set
            {
                if (_ScaleToleranceCeiling != value)
                {
                    _ScaleToleranceCeiling = value;
                }
                OnPropertyChanged("ScaleToleranceCeiling");
            }
        }

        /// <summary>
        /// 斗秤容差下限
        /// </summary>
        private double _ScaleToleranceFloor;
        /// <summary>
        /// 斗秤容差下限
        /// </summary>
        public double ScaleToleranceFloor
        {
            get { return _ScaleToleranceFloor; }
            set
            {
                if (_ScaleToleranceFloor != value)
                {
                    _ScaleToleranceFloor = value;
                }
                OnPropertyChanged("ScaleToleranceFloor");
            }
        }

        /// <summary>
        /// 称料稳定时间
        /// </summary>
        private double _MeteringStabilityTime;
        /// <summary>
        /// 称料稳定时间
        /// </summary>
        public double MeteringStabilityTime
        {
            get { return _MeteringStabilityTime; }
            set
            {
                if (_MeteringStabilityTime != value)
                {
                    _MeteringStabilityTime = value;
                }
                OnPropertyChanged("MeteringStabilityTime");
            }
        }

        /// <summary>
        /// The body is empty. It detaches no PropertyChanged or ValueChange handlers and resets no
        /// field, so the instance keeps its values after the call.
        /// </summary>
        public void Dispose()
        {
        }
    }

}
