namespace ControllerModel
{
    /// <summary>A raised alarm for t_SYS_AlarmLog.</summary>
    public class SysAlarmModel
    {
        /// <summary>The alarm's language code.</summary>
        public string AlarmMsg { get; set; }
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        /// <summary>E1 (weighing) or E2 (machine).</summary>
        public string AlarmGroup { get; set; }
        /// <summary>The AlarmEnum value.</summary>
        public string AlarmCode { get; set; }
    }
}
