/*
 * Plain filter holder for interface-log queries, with no behaviour.
 */
using System;

namespace FormSystem.Model
{
    /// <summary>Filter for the interface log (t_SYS_InterfaceLog).</summary>
    public class InterfaceLogModel
    {
        public string IFType { get; set; }
        public string IFCode { get; set; }
        /// <summary>
        /// Both time bounds are nullable, so a caller can leave either one unset.
        /// </summary>
        public DateTime? CreateTimeFrom { get; set; }
        public DateTime? CreateTimeTo { get; set; }
    }
}
