namespace Opc.Ua.Reference.Client
{
    /// <summary>
    /// opc ua 配置: the client application configuration that OpcuaSession creates its sessions with.
    /// </summary>
    public class OpcuaConfig
    {
        public ApplicationConfiguration config { get; set; }
    }
}
