/*
 * Plain data holder for a tank's timed weighing: work order, batch, target value, interval and
 * batch timings, latest real-time value, frequency, slope, speed and run state. Each property only
 * stores and returns its value, with no validation, range check or derived computation.
 */
namespace ControllerLib.Business.Model
{
    public class WeightTimeValues
    {
        /// <summary>
        /// These backing fields start at zero, and nothing here keeps them non-negative or within
        /// any range.
        /// </summary>
        private double _batchsecond;
        private double _intervalsecond;
        private double _realtimevalue;
        private int _frequency;
        private double _slope;
        /// <summary>
        /// 工单号
        /// </summary>
        private string _WorkOrderNo = "";
        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrderNo
        {
            // The backing field is initialised to an empty string, so reading this before it is
            // set gives empty text rather than null, unless null is assigned.
            get { return _WorkOrderNo; }
            set { _WorkOrderNo = value; }
        }
        private double _setValue;
        private int _speed;
        private int _Batch;
        private int _TankNo;
        /// <summary>
        /// 目标设定值 
        /// </summary>
        public double SetValue
        {
            get { return _setValue; }
            set { _setValue = value; }
        }
        /// <summary>
        /// 批次
        /// </summary>
        public int Batch
        {
            get { return _Batch; }
            set { _Batch = value; }
        }
        /// <summary>
        /// 斗号
        /// </summary>
        public int TankNo
        {
            get { return _TankNo; }
            set { _TankNo = value; }
        }
        /// <summary>
        /// 速度组GUID
        /// </summary>
        private string _SpeedGUID="";
        /// <summary>
        /// 速度组组ID
        /// </summary>
        public string SpeedGUID
        {
            // Starts as an empty string like WorkOrderNo, and assigning null is not prevented.
            get { return _SpeedGUID; }
            set { _SpeedGUID = value; }
        }
        /// <summary>
        /// 间隔时间秒 
        /// </summary>
        public double IntervalSecond
        {
            get { return _intervalsecond; }
            set { _intervalsecond = value; }
        }
        /// <summary>
        /// 批次间隔时间秒 
        /// </summary>
        public double BatchSecond
        {
            // BatchSecond and IntervalSecond are separate stored values, and neither is derived
            // from the other or from Frequency.
            get { return _batchsecond; }
            set { _batchsecond = value; }
        }
        /// <summary>
        /// 最新的实时值 
        /// </summary>
        public double RealTimeValue
        {
            get { return _realtimevalue; }
            set { _realtimevalue = value; }
        }
        /// <summary>
        /// 频率 
        /// </summary>
        public int Frequency
        {
            // Frequency and Speed are ints, while the timings, values and slope use double.
            get { return _frequency; }
            set { _frequency = value; }
        }
        /// <summary>
        /// 斜率 
        /// </summary>
        public double Slope
        {
            get { return _slope; }
            set { _slope = value; }
        }
        /// <summary>
        /// 自定义组 
        /// </summary>
        public string Group { get; set; }
        /// <summary>
        /// 速度 
        /// </summary>
        public int Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }
        /// <summary>
        /// Unlike WorkOrderNo and SpeedGUID, these auto-properties and Group have no initialiser,
        /// so Group and ControlComment are null, RNum is zero and IsRun is false until set.
        /// </summary>
        public string ControlComment { get; set; }
        public int RNum { get; set; }
        public bool IsRun { get; set;}
    }
}
