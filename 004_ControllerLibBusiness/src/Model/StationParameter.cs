/*
 * Models one weighing station: its number, the devices bound to it, two StationAttributeModel
 * instances for read and write alarm state, and the batching values of the current work order,
 * such as set value, drop, tolerance, weights, batch counters and status flags. The constructor
 * filters the device list by station number. It also wires the write attribute model's events, so
 * alarm and frequency changes surface as AlarmValueChange and FrequencyFlagChange carrying this
 * station's Number. Most setters store a differing value but always raise PropertyChanged, and
 * SetValue and Frequency also raise their own parameterless events. Dispose resets the per-order
 * values so the station can take a new order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ControllerLib.Business.Model;
using RedisService.DeviceItem;

namespace ControllerLib.Business.Model
{
    /// <summary>
    /// 配方-秤对应
    /// </summary>
    public class StationParameter : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the given name as a literal string. ActualWeight is the only name raised from a
        /// setter other than its own.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Both attribute models are created once in the constructor and never replaced. Only
        /// WriteStationAttribute has its events forwarded by this class.
        /// </summary>
        public StationAttributeModel ReadStationAttribute { get; }
        public StationAttributeModel WriteStationAttribute { get; }
        /// <summary>
        /// Holds copies of the devices whose ClientHandle equals this station's Number, built in
        /// the constructor.
        /// </summary>
        public List<Device> Devices { get; }

        /// <summary>
        /// 设定值更改事件
        /// </summary>
        public event ValueChangeEventArgs SetValueChange;
        /// <summary>
        /// 秤报警状态更改事件
        /// </summary>
        /// <param name="AttributeIndex">
        /// 1:复称超差 - 超时复位
        /// 2:变频器通讯异常
        /// 3:速度3为零
        /// 4:下料超时
        /// 5:下料超差
        ///   下料超差，首先要下班完成
        ///   10%超差，停止变频器4速下料，给助剂添加时间
        ///   1
        ///   停料
        ///   停止变频器
        /// </param>
        /// <param name="Value">值</param>
        public event AlarmValueChangeEventArgs AlarmValueChange;
        /// <summary>
        /// Number is the station number, so one handler subscribed to many stations can tell which
        /// station raised the alarm.
        /// </summary>
        public delegate void AlarmValueChangeEventArgs(int Number, int AttributeIndex, bool Value);
        /// <summary>
        /// 频率值更改
        /// </summary>
        public event ValueChangeEventArgs FrequencyChange;
        /// <summary>
        /// Raised with isWrite true whenever WriteStationAttribute.Frequency changes; this class
        /// never raises it with false.
        /// </summary>
        public event FrequencyValueChangeEventArgs FrequencyFlagChange;
        public delegate void FrequencyValueChangeEventArgs(int Number, int Frequency, bool isWrite);
        /// <summary>
        /// Takes no arguments, so handlers of SetValueChange and FrequencyChange read the new value
        /// back from this instance.
        /// </summary>
        public delegate void ValueChangeEventArgs();

        /// <summary>
        /// 称重配方
        /// </summary>
        public List<FormulaModel> _FormulaModels = new List<FormulaModel>();
        /// <summary>
        /// 秤编号
        /// </summary>
        public int Number { get; }

        #region 内部默认变量
        /// <summary>
        /// 是否完成
        /// </summary>
        public bool _IsComplete = false;
        /// <summary>
        /// 复称超差
        /// </summary>
        public bool _IsCheckingError = false;
        /// <summary>
        /// 下料超差
        /// </summary>
        public bool _IsWeighingError = false;
        /// <summary>
        /// 配方-设定值
        /// </summary>
        public double _SetValue = 0;
        /// <summary>
        /// 配方-落差值
        /// </summary>
        public double _Drop = 0;
        /// <summary>
        /// Nothing in this class derives CalculateDrop from Drop or Tolerance; each holds only what
        /// was last assigned.
        /// </summary>
        public double _CalculateDrop = 0;
        public double _Tolerance = 0;
        /// <summary>
        /// Unlike the other numeric fields this one is private, so within this class only the
        /// Frequency setter changes it, and FrequencyChange cannot be skipped.
        /// </summary>
        private int _Frequency = 0;
        /// <summary>
        /// 空秤重量
        /// </summary>
        private double _EmptyWeight = 0;
        /// <summary>
        /// 复称重量
        /// </summary>
        private double _CheckWeight = 0;
        /// <summary>
        /// 计量重量
        /// </summary>
        private double _Weight = 0;
        /// <summary>
        /// 累计
        /// </summary>
        private double _TareWeight = 0;
        /// <summary>
        /// Starts as an empty string, as does _FormulaNo, so WorkOrderNo and FormulaNo read ""
        /// until something else is assigned.
        /// </summary>
        private string _WorkOrderNo = "";
        /// <summary>
        /// 配方编号
        /// </summary>
        private string _FormulaNo = "";
        private int _FinishBatch = 0;
        /// <summary>
        /// FinishBatch, Batch and CurrentBatch are kept separately. This class never updates one
        /// from another, and Dispose sets all three to zero.
        /// </summary>
        private int _Batch = 0;
        /// <summary>
        /// 搅拌批次
        /// </summary>
        private int _CurrentBatch = 0;
        /// <summary>
        /// 秤定值 - 电子区域
        /// </summary>
        public bool _Steady = false;
        /// <summary>
        /// 秤空放下
        /// </summary>
        private bool _EmptyScale = false;
        /// <summary>
        /// 秤校准中
        /// </summary>
        private bool _Calibrating = false;
        /// <summary>
        /// 秤报警
        ///  1.完成搅拌停止输入，复位
        ///  超时复位
        ///  删除工单
        ///  灯塔输出
        /// </summary>
        public bool _StationAlarm = false;
        #endregion

        #region 属性
        /// <summary>
        /// StationNumber is also the filter key: a device belongs to this station when its
        /// ClientHandle equals the number. Example: if Groups holds devices with ClientHandle
        /// values 1, 2 and 1, station 1 receives two copies and station 2 receives one.
        /// </summary>
        public StationParameter(int StationNumber,List<Group> Groups)
        {
            // Any exception is written to the error log as a Debug entry and is not rethrown to
            // the caller.
            try
            {
                this.Number = StationNumber;
                this.Devices = new List<Device>();
                // Groups may be null, and so may a group's Devices. Either case only yields fewer
                // entries; Devices itself is already a non-null list.
                if (Groups != null)
                {
                    foreach (var item in Groups)
                    {
                        if (item.Devices != null)
                        {
                            foreach (var device in item.Devices)
                            {
                                if (device.ClientHandle == StationNumber) {
                                    // Each match is copied field by field into a new Device, so
                                    // reassigning a property on these entries does not change the
                                    // Device objects held in Groups.
                                    this.Devices.Add(new Device() {
                                        Address = device.Address,
                                        ClientHandle = device.ClientHandle,
                                        ComAddr = device.ComAddr,
                                        ComCode = device.ComCode,
                                        DataType = device.DataType,
                                        DecimalDigit = device.DecimalDigit,
                                        Description = device.Description,
                                        Key = device.Key,
                                        LanguageCode = device.LanguageCode,
                                        Name = device.Name,
                                        PLCAddr = device.PLCAddr,
                                        ReadMillisecond = device.ReadMillisecond,
                                        RealTime = device.RealTime,
                                        ResultID = device.ResultID,
                                        SystemFlag = device.SystemFlag,
                                        Value = device.Value,
                                        WriteMillisecond = device.WriteMillisecond
                                    });
                                }
                            }
                        }
                    }
                }
                // The write model's handlers are attached here, once per instance; the read model
                // gets no handlers from this class.
                this.ReadStationAttribute = new StationAttributeModel();
                this.WriteStationAttribute = new StationAttributeModel();
                this.WriteStationAttribute.ValueChange += WriteStationAttribute_ValueChange;
                this.WriteStationAttribute.FrequencyChange += WriteStationAttribute_FrequencyChange;
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Debug);
            }
        }

        /// <summary>
        /// Adds the station number and marks the change as a write before raising
        /// FrequencyFlagChange. Nothing happens when no one is subscribed.
        /// </summary>
        private void WriteStationAttribute_FrequencyChange(int Frequency)
        {
            if (FrequencyFlagChange != null)
                FrequencyFlagChange(this.Number, Frequency,true);
        }

        /// <summary>
        /// Relays index 1 (reweighing over tolerance) or 2 (inverter communication anomaly) from
        /// the write model, tagged with this station's Number.
        /// </summary>
        private void WriteStationAttribute_ValueChange(int AttributeIndex, bool Value)
        {
            if (AlarmValueChange != null)
                AlarmValueChange(this.Number, AttributeIndex, Value);
        }

        /// <summary>
        /// The property and the public _FormulaModels field share one list. The setter swaps the
        /// reference and does not copy items, so the caller and this station then hold the same
        /// list.
        /// </summary>
        public List<FormulaModel> FormulaModels
        {
            get
            {
                return _FormulaModels;
            }
            set
            {
                if (_FormulaModels != value)
                {
                    _FormulaModels = value;
                }
                OnPropertyChanged("FormulaModels");
            }
        }

        #region 完成
        /// <summary>
        /// 是否完成
        /// </summary>
        public bool IsComplete
        {
            get
            {
                return _IsComplete;
            }
            set
            {
                if (_IsComplete != value)
                {
                    _IsComplete = value;
                }
                OnPropertyChanged("IsComplete");
            }
        }
        #endregion

        #region 复称超差
        /// <summary>
        /// 复称超差
        /// </summary>
        public bool IsCheckingError
        {
            get
            {
                return _IsCheckingError;
            }
            set
            {
                if (_IsCheckingError != value)
                {
                    _IsCheckingError = value;
                }
                OnPropertyChanged("IsCheckingError");
            }
        }
        #endregion

        #region 下料超差
        /// <summary>
        /// 下料超差
        /// </summary>
        public bool IsWeighingError
        {
            get
            {
                return _IsWeighingError;
            }
            set
            {
                if (_IsWeighingError != value)
                {
                    _IsWeighingError = value;
                }
                OnPropertyChanged("IsWeighingError");
            }
        }
        #endregion

        #region 设定值
        /// <summary>
        /// 设定值
        /// </summary>
        public double SetValue
        {
            get
            {
                return _SetValue;
            }
            set
            {
                if (_SetValue != value)
                {
                    _SetValue = value;
                }
                // Unlike the other setters, SetValue raises SetValueChange on every assignment,
                // even an unchanged one, and does so after PropertyChanged.
                OnPropertyChanged("SetValue");
                if (this.SetValueChange != null)
                    this.SetValueChange();
            }
        }
        #endregion

        #region 落差值
        /// <summary>
        /// 落差值
        /// </summary>
        public double Drop
        {
            get
            {
                return _Drop;
            }
            set
            {
                if (_Drop != value)
                {
                    _Drop = value;
                }
                OnPropertyChanged("Drop");
            }
        }
        public double CalculateDrop
        {
            get
            {
                return _CalculateDrop;
            }
            set
            {
                if (_CalculateDrop != value)
                {
                    _CalculateDrop = value;
                }
                OnPropertyChanged("CalculateDrop");
            }
        }
        public double Tolerance
        {
            get
            {
                return _Tolerance;
            }
            set
            {
                if (_Tolerance != value)
                {
                    _Tolerance = value;
                }
                OnPropertyChanged("Tolerance");
            }
        }
        #endregion

        #region Frequency
        public int Frequency
        {
            get
            {
                return _Frequency;
            }
            set
            {
                // FrequencyChange fires only on a real change and before PropertyChanged;
                // assigning the current frequency raises PropertyChanged alone.
                if (_Frequency != value)
                {
                    _Frequency = value;
                    if (FrequencyChange != null)
                        FrequencyChange();
                }
                OnPropertyChanged("Frequency");
            }
        }
        #endregion

        #region EmptyWeight
        public double EmptyWeight
        {
            get
            {
                return _EmptyWeight;
            }
            set
            {
                if (_EmptyWeight != value)
                {
                    _EmptyWeight = value;
                }
                OnPropertyChanged("EmptyWeight");
            }
        }
        #endregion

        #region CheckWeight
        public double CheckWeight
        {
            get
            {
                return _CheckWeight;
            }
            set
            {
                if (_CheckWeight != value)
                {
                    _CheckWeight = value;
                }
                OnPropertyChanged("CheckWeight");
            }
        }
        #endregion

        #region StationTank
        /// <summary>
        /// 秤料石
        /// </summary>
        public ControllerLib.Business.Model.CommonEnum.StationEnum StationTank { get; set; }
        #endregion

        #region Weight
        /// <summary>
        /// 称重
        /// </summary>
        public double Weight
        {
            get
            {
                return _Weight;

            }
            set
            {
                if (_Weight != value)
                {
                    _Weight = value;
                }
                // ActualWeight has no setter, so its notification is raised here and in TareWeight
                // whenever either input is assigned.
                OnPropertyChanged("Weight");
                OnPropertyChanged("ActualWeight");
            }
        }
        #endregion

        #region 累计
        public double TareWeight
        {
            get
            {
                return _TareWeight;
            }
            set
            {
                if (_TareWeight != value)
                {
                    _TareWeight = value;
                }
                OnPropertyChanged("TareWeight");
                OnPropertyChanged("ActualWeight");
            }
        }
        #endregion

        #region ActualWeight
        /// <summary>
        /// 计量实际重量
        /// 计量重量 - 累计重量
        /// </summary>
        public double ActualWeight
        {
            get
            {

                // Net weight of this dose. Example: Weight 125.5 and TareWeight 100 give 25.5. If
                // TareWeight is larger than Weight the result is negative, since no lower bound is
                // applied.
                return this.Weight - this.TareWeight;
            }
        }
        #endregion

        #region WorkOrderNo
        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrderNo
        {
            get
            {
                return _WorkOrderNo;
            }
            set
            {
                if (_WorkOrderNo != value)
                {
                    _WorkOrderNo = value;
                }
                OnPropertyChanged("WorkOrderNo");
            }
        }
        #endregion

        #region 配方编号
        /// <summary>
        /// 配方编号
        /// </summary>
        public string FormulaNo
        {
            get
            {
                return _FormulaNo;
            }
            set
            {
                if (_FormulaNo != value)
                {
                    _FormulaNo = value;
                }
                OnPropertyChanged("FormulaNo");
            }
        }
        #endregion

        #region 完成批次
        public int FinishBatch
        {
            get
            {
                return _FinishBatch;
            }
            set
            {
                if (_FinishBatch != value)
                {
                    _FinishBatch = value;
                }
                OnPropertyChanged("FinishBatch");
            }
        }
        #endregion

        #region 配料搅拌批次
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
        #endregion

        #region 搅拌批次
        /// <summary>
        /// 搅拌批次
        /// </summary>
        public int CurrentBatch
        {
            get
            {
                return _CurrentBatch;
            }
            set
            {
                if (_CurrentBatch != value)
                {
                    _CurrentBatch = value;
                }
                OnPropertyChanged("CurrentBatch");
            }
        }
        #endregion

        #region 定值
        /// <summary>
        /// 秤定值 - 电子区域
        /// </summary>
        public bool Steady
        {
            get
            {
                return _Steady;
            }
            set
            {
                if (_Steady != value)
                {
                    _Steady = value;
                }
                OnPropertyChanged("Steady");
            }
        }
        #endregion

        #region 秤空放下
        /// <summary>
        /// 秤空放下
        /// </summary>
        public bool EmptyScale
        {
            get
            {
                return _EmptyScale;
            }
            set
            {
                if (_EmptyScale != value)
                {
                    _EmptyScale = value;
                }
                OnPropertyChanged("EmptyScale");
            }
        }
        #endregion

        #region 秤校准中
        /// <summary>
        /// 秤校准中
        /// </summary>
        public bool Calibrating
        {
            get
            {
                return _Calibrating;
            }
            set
            {
                if (_Calibrating != value)
                {
                    _Calibrating = value;
                }
                OnPropertyChanged("Calibrating");
            }
        }
        #endregion

        #region 秤报警
        /// <summary>
        /// 秤报警
        ///  1.完成搅拌停止输入，复位
        ///  超时复位
        ///  删除工单
        ///  灯塔输出
        /// </summary>
        public bool StationAlarm
        {
            get
            {
                return _StationAlarm;
            }
            set
            {
                // Setting StationAlarm raises only PropertyChanged. The alarm events of this class
                // come solely from WriteStationAttribute.
                if (_StationAlarm != value)
                {
                    _StationAlarm = value;
                }
                OnPropertyChanged("StationAlarm");
            }
        }
        #endregion

        #endregion

        #region IDisposable 成员

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Resets the order state through the setters, so every reset raises PropertyChanged,
            // and SetValue = 0 also raises SetValueChange. FormulaNo, Weight, Frequency,
            // Tolerance, CalculateDrop, IsCheckingError, IsWeighingError, Steady, EmptyScale,
            // Calibrating and FormulaModels keep their values.
            this.StationTank = CommonEnum.StationEnum.Empty;
            this.EmptyWeight = 0;
            this.CheckWeight = 0;
            this.TareWeight = 0;
            this.WorkOrderNo = "";
            this.CurrentBatch = 0;
            this.Batch = 0;
            this.FinishBatch = 0;
            this.SetValue = 0;
            this.Drop = 0;
            this.StationAlarm = false;
            this.IsComplete = false;
            // Clearing the write model's reweighing alarm goes through its setter. If the alarm
            // was true, ValueChange(1, false) fires and reaches subscribers here as
            // AlarmValueChange(Number, 1, false).
            this.WriteStationAttribute.ReweighingOverproof = false;
        }

        #endregion
    }
}
