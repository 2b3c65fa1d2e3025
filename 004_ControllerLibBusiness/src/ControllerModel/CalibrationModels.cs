using System;

namespace ControllerModel
{
    /// <summary>A scale's span calibration, for t_MFG_AutoCheckScaleRecord.</summary>
    public class AutoCalibrateScaleModel
    {
        public string BU_Code { get; set; }
        public int MachineID { get; set; }
        public int ScaleNo { get; set; }
        /// <summary>The standard weight put on the scale.</summary>
        public float SetValue { get; set; }
        /// <summary>What the scale read after the span.</summary>
        public double CalibrateRealValue { get; set; }
        public float Tolerance { get; set; }
        public DateTime CalibrateStartTime { get; set; }
        public DateTime CalibrateEndTime { get; set; }
        public int CalibrateType { get; set; }
        public bool IsCalibrate { get; set; }
    }

    /// <summary>A scale's check weighing, for t_MFG_EmptyBucketCheckScale (values as text).</summary>
    public class ScaleCheckModel
    {
        public string BU_Code { get; set; }
        public int MachineID { get; set; }
        public string ScaleNo { get; set; }
        public string StandardValue { get; set; }
        public string RealValue { get; set; }
        public string Tolerance { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
