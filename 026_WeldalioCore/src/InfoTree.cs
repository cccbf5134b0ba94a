/*
 * Holds the nodes of a tree keyed by node id, with parent links stored as ids inside each node and
 * not as object references.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace Weldalio.Core
{
    public class InfoTreeNode
    {
        public ushort NodeID;
        public ushort ParentNodeID;
        public uint InfoType;
        public string Name;
        public string Url;
        public string Extension;
        public string Appendix;
    }

    public class InfoTree
    {
        public Dictionary<int, InfoTreeNode> tree_nodes { get; internal set; } = new Dictionary<int, InfoTreeNode>();

        public InfoTreeNode GetTreeNode(int node_id)
        {
            InfoTreeNode s;
            // An unknown id leaves s null, so callers must check the result.
            tree_nodes.TryGetValue(node_id, out s);
            return s;
        }
    }
}
