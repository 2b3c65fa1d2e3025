namespace Opc.Ua.Reference.Client.Device
{
    /// <summary>
    /// 点位: one OPC UA variable as the session, its groups and subscriptions use it.
    /// </summary>
    public class Item
    {
        /// <summary>Node id in text form, e.g. "ns=2;s=Line.Start"</summary>
        public string NodeId { get; set; }
        public int ClientHandle { get; set; }
        /// <summary>PCRequestHandshake: 1 Start, 2 Request, 3 Receive, 4 Complete</summary>
        public int ServerHandle { get; set; }
        public int DecimalDigit { get; set; }
        public string LanguageCode { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Type { get; set; }
        public object Value { get; set; }
        /// <summary>true when the last read or write of the item was Good</summary>
        public bool ResultID { get; set; }
        public int SamplingInterval { get; set; }
        /// <summary>status of the last write</summary>
        public StatusCode StatusCode { get; set; }
    }
}
