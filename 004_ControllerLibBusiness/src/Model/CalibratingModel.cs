using System;

namespace ControllerLib.Business.Model
{
    /// <summary>One scale's result in a calibration or check run (shown in the calibration window).</summary>
    public class CalibratingModel
    {
        public int ScaleNO { get; set; }
        /// <summary>What the scale read.</summary>
        public double ActualValue { get; set; }
        /// <summary>The standard weight on the scale.</summary>
        public float SetValue { get; set; }
        public float Tolerance { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
