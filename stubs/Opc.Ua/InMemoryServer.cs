// Stand-in for an OPC UA server (not part of the SDK): an in-memory address space registered in-process
// under its URL. The caller (a test, the README example) fills it and plays the device by setting values;
// the stand-in Session browses, reads, writes and samples it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua
{
    public class InMemoryServer : IDisposable
    {
        private static readonly ConcurrentDictionary<string, InMemoryServer> servers =
            new ConcurrentDictionary<string, InMemoryServer>(StringComparer.OrdinalIgnoreCase);

        private class Node : INode
        {
            public ExpandedNodeId NodeId { get; set; }
            public NodeClass NodeClass { get; set; }
            public QualifiedName BrowseName { get; set; }
            public LocalizedText DisplayName { get; set; }
            public ExpandedNodeId TypeDefinitionId { get; set; }
            public object Value;
            public List<Node> Children = new List<Node>();
        }

        private readonly Dictionary<NodeId, Node> nodes = new Dictionary<NodeId, Node>();
        internal string Url { get; }

        /// <summary>Starts a server at url (e.g. "opc.tcp://127.0.0.1:4840/Line") with an empty Objects folder.</summary>
        public InMemoryServer(string url)
        {
            Url = Key(url);
            nodes[ObjectIds.ObjectsFolder] = new Node { NodeId = ObjectIds.ObjectsFolder, NodeClass = NodeClass.Object,
                BrowseName = new QualifiedName("Objects"), DisplayName = new LocalizedText("Objects") };
            if (!servers.TryAdd(Url, this)) throw new InvalidOperationException("a server already runs at " + url);
        }

        private static string Key(string url) => url.TrimEnd('/');

        /// <summary>The running server at url; none there throws BadNotConnected, like a failed connect.</summary>
        internal static InMemoryServer At(string url) =>
            servers.TryGetValue(Key(url), out InMemoryServer s) ? s : throw new ServiceResultException(StatusCodes.BadNotConnected);

        internal bool Running => servers.TryGetValue(Url, out InMemoryServer s) && s == this;

        internal EndpointDescriptionCollection Endpoints() =>
            new EndpointDescriptionCollection { new EndpointDescription { EndpointUrl = Url, SecurityMode = MessageSecurityMode.None } };

        /// <summary>Adds a folder (value null) or a variable holding value under parent; its id is
        /// "ns=2;s=" + the parent's string id + "." + name (just name under Objects).</summary>
        public NodeId Add(NodeId parent, string name, object value = null)
        {
            lock (nodes)
            {
                NodeId id = new NodeId(parent.Identifier is string p ? p + "." + name : name, 2);
                Node node = new Node { NodeId = id, NodeClass = value == null ? NodeClass.Object : NodeClass.Variable,
                    BrowseName = new QualifiedName(name, 2), DisplayName = new LocalizedText(name), Value = value };
                nodes[parent].Children.Add(node);
                nodes[id] = node;
                return id;
            }
        }

        /// <summary>Sets a variable's value as the device would.</summary>
        public void SetValue(NodeId id, object value) { lock (nodes) nodes[id].Value = value; }

        public object GetValue(NodeId id) { lock (nodes) return nodes[id].Value; }

        internal INode Find(NodeId id) { lock (nodes) return nodes.TryGetValue(id, out Node n) ? n : null; }

        /// <summary>Every reference here is a forward hierarchical one (parent to child), so a forward browse
        /// returns the node's children whatever reference type and masks it names.</summary>
        internal BrowseResult Browse(BrowseDescription description)
        {
            lock (nodes)
            {
                if (!nodes.TryGetValue(description.NodeId, out Node node)) return new BrowseResult { StatusCode = StatusCodes.BadNodeIdUnknown };
                BrowseResult result = new BrowseResult();
                if (description.BrowseDirection != BrowseDirection.Inverse)
                    result.References.AddRange(node.Children.Select(c => new ReferenceDescription { NodeId = c.NodeId,
                        NodeClass = c.NodeClass, BrowseName = c.BrowseName, DisplayName = c.DisplayName }));
                return result;
            }
        }

        internal DataValue Read(ReadValueId read)
        {
            lock (nodes)
            {
                if (!nodes.TryGetValue(read.NodeId, out Node n)) return new DataValue { StatusCode = StatusCodes.BadNodeIdUnknown };
                switch (read.AttributeId)
                {
                    case Attributes.NodeId: return new DataValue { Value = (NodeId)n.NodeId };
                    case Attributes.NodeClass: return new DataValue { Value = (int)n.NodeClass };
                    case Attributes.BrowseName: return new DataValue { Value = n.BrowseName };
                    case Attributes.DisplayName: return new DataValue { Value = n.DisplayName };
                    case Attributes.Value when n.NodeClass == NodeClass.Variable: return new DataValue { Value = n.Value };
                    default: return new DataValue { StatusCode = StatusCodes.BadAttributeIdInvalid };
                }
            }
        }

        /// <summary>Writes a variable's value; a value of another type than the variable's is refused.</summary>
        internal StatusCode Write(WriteValue write)
        {
            lock (nodes)
            {
                if (!nodes.TryGetValue(write.NodeId, out Node n)) return StatusCodes.BadNodeIdUnknown;
                if (write.AttributeId != Attributes.Value || n.NodeClass != NodeClass.Variable) return StatusCodes.BadAttributeIdInvalid;
                if (write.Value?.Value?.GetType() != n.Value.GetType()) return StatusCodes.BadTypeMismatch;
                n.Value = write.Value.Value;
                return StatusCodes.Good;
            }
        }

        /// <summary>Stops the server: its URL no longer answers.</summary>
        public void Dispose() => ((ICollection<KeyValuePair<string, InMemoryServer>>)servers).Remove(new KeyValuePair<string, InMemoryServer>(Url, this));
    }
}
