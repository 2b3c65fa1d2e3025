namespace FormSystem.Model
{
    /// <summary>Shift entry: a time span of a shift worked by a group (t_BAS_ShiftsEntry).</summary>
    public class ShiftsEntryModel
    {
        public int ID { get; set; }
        public string ShiftGuid { get; set; }
        public string ShiftName { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int StartTimeMinutes { get; set; }
        public int EndTimeMinutes { get; set; }
        public bool IsMorrow { get; set; }
        public string GroupNo { get; set; }
    }
}
