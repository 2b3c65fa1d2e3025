/*
 * Plain holder for one audit-log entry, declared in the FrmTemp namespace rather than
 * FormSystem.Model like the other models.
 */
using System;

namespace FrmTemp
{
    /// <summary>One audit-log entry (t_SYS_OperationLog); OldValve is the column's own spelling.</summary>
    public class OperationLogModel
    {
        public string OperatingForm { get; set; }
        public string OperatingType { get; set; }
        public string Operator { get; set; }
        public string OperatingObject { get; set; }
        public string Field { get; set; }
        /// <summary>
        /// The value before the change, paired with NewValue after it.
        /// </summary>
        public string OldValve { get; set; }
        public string NewValue { get; set; }
        public DateTime OperatingTime { get; set; }
    }
}
