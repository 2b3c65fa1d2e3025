// Stand-in for the OPC UA SDK's data types (namespace Opc.Ua): only the members that
// 015_OpcUaReferenceClient calls, written from those calls. Not the OPC Foundation's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua
{
    /// <summary>
    /// Imitates the OPC UA SDK's data types with only the members a client calls: node ids read
    /// from and printed as "ns=2;s=Name" or "i=85" text, status codes whose top bit marks Bad, and
    /// the request and result records a session trades with InMemoryServer. NodeClass here has only
    /// Object and Variable besides Unspecified, while the SDK's enum also has methods, types and
    /// views.
    /// </summary>
    public enum NodeClass { Unspecified = 0, Object = 1, Variable = 2 }
    public enum BrowseDirection { Forward, Inverse, Both }
    public enum BrowseResultMask : uint { All = 63 }
    public enum TimestampsToReturn { Source, Server, Both, Neither }
    public enum MessageSecurityMode { Invalid, None, Sign, SignAndEncrypt }
    public enum MonitoringMode { Disabled, Sampling, Reporting }

    /// <summary>A node id: namespace index and a numeric (uint) or string identifier; text form "ns=2;s=Name", "i=85".</summary>
    public class NodeId
    {
        public ushort NamespaceIndex { get; }
        public object Identifier { get; }
        public NodeId(uint value, ushort namespaceIndex = 0) { Identifier = value; NamespaceIndex = namespaceIndex; }
        public NodeId(string value, ushort namespaceIndex) { Identifier = value; NamespaceIndex = namespaceIndex; }

        public static NodeId Parse(string text)
        {
            ushort ns = 0;
            if (text.StartsWith("ns="))
            {
                int semi = text.IndexOf(';');
                ns = ushort.Parse(text.Substring(3, semi - 3));
                text = text.Substring(semi + 1);
            }
            // Only numeric (i=) and string (s=) identifiers are read; the SDK's Parse also reads
            // GUID (g=) and opaque (b=) identifiers, which here fall through to the throw.
            if (text.StartsWith("i=")) return new NodeId(uint.Parse(text.Substring(2)), ns);
            if (text.StartsWith("s=")) return new NodeId(text.Substring(2), ns);
            throw new ServiceResultException(StatusCodes.BadNodeIdInvalid);
        }

        public static implicit operator NodeId(string text) => text == null ? null : Parse(text);
        public static bool IsNull(NodeId id) => id == null || (id.NamespaceIndex == 0 && (id.Identifier as uint? == 0 || id.Identifier as string == ""));
        public override string ToString() => (NamespaceIndex == 0 ? "" : "ns=" + NamespaceIndex + ";") + (Identifier is uint ? "i=" : "s=") + Identifier;
        public override bool Equals(object obj) => obj is NodeId o && o.NamespaceIndex == NamespaceIndex && Equals(o.Identifier, Identifier);
        public override int GetHashCode() => NamespaceIndex ^ Identifier.GetHashCode();
    }

    /// <summary>A node id that may name another server; here it always wraps a local NodeId.</summary>
    public class ExpandedNodeId
    {
        private readonly NodeId id;
        public ExpandedNodeId(NodeId id) { this.id = id; }
        public static implicit operator ExpandedNodeId(NodeId id) => id == null ? null : new ExpandedNodeId(id);
        public static explicit operator NodeId(ExpandedNodeId id) => id?.id;
        public override string ToString() => id.ToString();
    }

    public class QualifiedName
    {
        public ushort NamespaceIndex { get; }
        public string Name { get; }
        public QualifiedName(string name, ushort namespaceIndex = 0) { Name = name; NamespaceIndex = namespaceIndex; }
        public override string ToString() => NamespaceIndex == 0 ? Name : NamespaceIndex + ":" + Name;
    }

    public class LocalizedText
    {
        public string Locale { get; }
        public string Text { get; }
        public LocalizedText(string text, string locale = "") { Text = text; Locale = locale; }
        public override string ToString() => Text;
    }

    /// <summary>Status code values (OPC UA Part 6); the top bit marks a Bad code.</summary>
    public static class StatusCodes
    {
        public const uint Good = 0;
        public const uint BadUnexpectedError = 0x80010000;
        public const uint BadServerNotConnected = 0x800D0000;
        public const uint BadSessionClosed = 0x80260000;
        public const uint BadNodeIdInvalid = 0x80330000;
        public const uint BadNodeIdUnknown = 0x80340000;
        public const uint BadAttributeIdInvalid = 0x80350000;
        public const uint BadContinuationPointInvalid = 0x804A0000;
        public const uint BadNoContinuationPoints = 0x804B0000;
        public const uint BadTypeMismatch = 0x80740000;
        public const uint BadNotConnected = 0x808A0000;
    }

    public struct StatusCode
    {
        public uint Code { get; }
        public StatusCode(uint code) { Code = code; }
        public static implicit operator StatusCode(uint code) => new StatusCode(code);
        public static bool IsBad(StatusCode code) => (code.Code & 0x80000000) != 0;
        public static bool IsGood(StatusCode code) => (code.Code & 0xC0000000) == 0;
        public static bool operator ==(StatusCode a, StatusCode b) => a.Code == b.Code;
        public static bool operator !=(StatusCode a, StatusCode b) => a.Code != b.Code;
        public override bool Equals(object obj) => obj is StatusCode o && o.Code == Code;
        public override int GetHashCode() => (int)Code;
        /// <summary>The symbolic name ("Good", "BadTypeMismatch", ...), else the code in hex.</summary>
        public override string ToString()
        {
            uint code = Code;
            // Only the codes listed in StatusCodes above get a name, and any other prints as hex,
            // while the SDK names far more codes.
            return typeof(StatusCodes).GetFields().FirstOrDefault(f => (uint)f.GetValue(null) == code)?.Name ?? "0x" + code.ToString("X8");
        }
    }

    public class ServiceResult
    {
        public static readonly ServiceResult Good = new ServiceResult(StatusCodes.Good);
        public StatusCode StatusCode { get; }
        public ServiceResult(StatusCode code) { StatusCode = code; }
        public static bool IsBad(ServiceResult result) => result != null && StatusCode.IsBad(result.StatusCode);
        public override string ToString() => StatusCode.ToString();
    }

    public class ServiceResultException : Exception
    {
        public StatusCode StatusCode { get; }
        public ServiceResultException(StatusCode code) : base(code.ToString()) { StatusCode = code; }
    }

    /// <summary>Attribute ids (OPC UA Part 6): 1 NodeId ... 22 UserExecutable.</summary>
    public static class Attributes
    {
        public const uint NodeId = 1, NodeClass = 2, BrowseName = 3, DisplayName = 4, Value = 13;
        public static IEnumerable<uint> GetIdentifiers() => Enumerable.Range(1, 22).Select(i => (uint)i);
    }

    public static class ObjectIds { public static readonly NodeId ObjectsFolder = new NodeId(85); }
    public static class ReferenceTypeIds { public static readonly NodeId HierarchicalReferences = new NodeId(33); }

    public class DataValue
    {
        public object Value { get; set; }
        public StatusCode StatusCode { get; set; }
    }

    public interface INode
    {
        ExpandedNodeId NodeId { get; }
        NodeClass NodeClass { get; }
        QualifiedName BrowseName { get; }
        LocalizedText DisplayName { get; }
        ExpandedNodeId TypeDefinitionId { get; }
    }

    public class ReferenceDescription
    {
        public ExpandedNodeId NodeId { get; set; }
        public NodeClass NodeClass { get; set; }
        public QualifiedName BrowseName { get; set; }
        public LocalizedText DisplayName { get; set; }
        public ExpandedNodeId TypeDefinition { get; set; }
    }

    public class BrowseDescription
    {
        public NodeId NodeId { get; set; }
        public BrowseDirection BrowseDirection { get; set; }
        public NodeId ReferenceTypeId { get; set; }
        public bool IncludeSubtypes { get; set; }
        public uint NodeClassMask { get; set; }
        public uint ResultMask { get; set; }
    }

    public class BrowseResult
    {
        public StatusCode StatusCode { get; set; }
        public byte[] ContinuationPoint { get; set; }
        public ReferenceDescriptionCollection References { get; set; } = new ReferenceDescriptionCollection();
    }

    public class ReadValueId
    {
        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; }
    }

    public class WriteValue
    {
        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; }
        public DataValue Value { get; set; }
    }

    public class BrowseDescriptionCollection : List<BrowseDescription> { }
    public class BrowseResultCollection : List<BrowseResult> { }
    public class ReferenceDescriptionCollection : List<ReferenceDescription> { }
    public class ReadValueIdCollection : List<ReadValueId> { }
    public class WriteValueCollection : List<WriteValue> { }
    public class DataValueCollection : List<DataValue> { }
    public class StatusCodeCollection : List<StatusCode> { }
    public class ByteStringCollection : List<byte[]> { }
    /// <summary>The in-memory server returns no diagnostics, so this stays empty.</summary>
    public class DiagnosticInfoCollection : List<object> { }
    public class EndpointDescriptionCollection : List<EndpointDescription> { }

    public class RequestHeader { }
    public class ViewDescription { }
    public interface IUserIdentity { }
    public class CertificateValidator { }
    public class CertificateValidationEventArgs : EventArgs { }

    public class ApplicationConfiguration
    {
        public string ApplicationName { get; set; }
    }

    public class EndpointDescription
    {
        public string EndpointUrl { get; set; }
        public MessageSecurityMode SecurityMode { get; set; }
        public byte SecurityLevel { get; set; }
    }

    public class EndpointConfiguration
    {
        /// <summary>
        /// The configuration is ignored and default settings come back, whereas the SDK's Create
        /// takes timeouts and message limits from it.
        /// </summary>
        public static EndpointConfiguration Create(ApplicationConfiguration configuration) => new EndpointConfiguration();
    }

    public class ConfiguredEndpoint
    {
        public EndpointDescription Description { get; }
        public ConfiguredEndpoint(object collection, EndpointDescription description, EndpointConfiguration configuration) { Description = description; }
    }

    /// <summary>Asks the server at a URL for its endpoints; no server there fails as a connect does.</summary>
    public class DiscoveryClient
    {
        private readonly Uri uri;
        private DiscoveryClient(Uri uri) { this.uri = uri; }
        public static DiscoveryClient Create(Uri discoveryUrl) => new DiscoveryClient(discoveryUrl);
        /// <summary>
        /// profileUris is ignored, and the endpoints come from the in-process server registered at
        /// the URL, with no network call; the SDK sends the URIs to the server, which filters its
        /// endpoints by them.
        /// </summary>
        public EndpointDescriptionCollection GetEndpoints(IList<string> profileUris) => InMemoryServer.At(uri.OriginalString).Endpoints();
    }
}
