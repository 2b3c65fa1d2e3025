/*
 * Holds one configured data point of a device: the address text as written in the configuration,
 * the prefix-plus-number form and element kind derived from it, and fields for its value, a
 * pending write and timing.
 */
using MIMETIA.Interface;

namespace MIMETIA.Mitsubishi_Q
{
    public class Node : ISubNode
    {
        public string Address { get; set; }
        /// <summary>
        /// Built from the element prefix followed by QAddressNumber padded to five digits, e.g.
        /// "D100" becomes "D00100".
        /// </summary>
        public string QAddress { get; set; }
        /// <summary>
        /// Parsed as hexadecimal for X, Y, B, W and ZR addresses and as decimal for the others.
        /// </summary>
        public int QAddressNumber { get; set; }
        public System.TypeCode DataType { get; set; }
        public ushort NodeId { get; set; }
        public object Value { get; set; }
        public object WriteValue { get; set; }
        public bool Read { get; set; }
        public bool Write { get; set; }
        public bool OperationFlag { get; set; }
        public int OperationLength { get; set; }
        public long ReadTimeline { get; set; }
        public long ReadTimeSpan { get; set; }
        public long WriteTimeSpan { get; set; }
        public long Timestamp { get; set; }
        internal QSoftElementEnum QSoftElement { get; set; }
    }
}
