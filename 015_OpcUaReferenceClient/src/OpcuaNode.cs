using System.Collections.Generic;

namespace Opc.Ua.Reference.Client
{
    /// <summary>
    /// 节点: one node of the tree OpcuaSession.BrowseNode builds from the Objects folder.
    /// </summary>
    public class OpcuaNode
    {
        public List<OpcuaNode> OpcuaNodes { get; set; }
        public NodeClass NodeClass { get; set; }
        public ExpandedNodeId NodeId { get; set; }
        public QualifiedName BrowseName { get; set; }
        public LocalizedText DisplayName { get; set; }
        public string NodeIdEx { get; set; }
        public string BrowseNameEx { get; set; }
        public string DisplayNameEx { get; set; }
        public ReferenceDescription Reference { get; set; }
    }
}
