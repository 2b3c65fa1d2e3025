// Stand-in for the OPC UA SDK's namespace Opc.Ua.Configuration. 015's OpcuaSession.cs imports it and
// calls nothing in it; this one type lets that using directive resolve. Not the OPC Foundation's code.
namespace Opc.Ua.Configuration
{
    /// <summary>The client application; 015 calls no member of it.</summary>
    public class ApplicationInstance { }
}
