namespace Opc.Ua.Reference.Client
{
    /// <summary>
    /// 订阅: implemented by OpcuaSubscription; no caller uses a member through it.
    /// </summary>
    public interface IOpcuaSubscription
    {
    }
}
