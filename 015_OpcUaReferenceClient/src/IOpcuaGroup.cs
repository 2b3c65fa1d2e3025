namespace Opc.Ua.Reference.Client
{
    /// <summary>
    /// 组: writes its items through the session.
    /// </summary>
    public interface IOpcuaGroup
    {
        /// <summary>Raised once a write has been answered, with ResultID and StatusCode set on each item.</summary>
        event Event.ReceiveEvent.AsyncWriteCompleteEventHandler AsyncWriteComplete;

        /// <summary>Writes each item's Value to its node without waiting, then raises AsyncWriteComplete with requestHandle.</summary>
        void AsyncWrite(Device.Item[] items, object requestHandle);
    }
}
