/*
 * Keeps info tree nodes by ID; the news parsers look up a node to get the URL template for their
 * items.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
	public class InfoTree
	{
		/// <summary>
		/// Returns null for an unknown ID, because TryGetValue leaves the out value at its default.
		/// </summary>
		public InfoTreeNode GetTreeNode(int node_id)
		{
			InfoTreeNode node;
			tree_nodes.TryGetValue(node_id, out node);
			return node;
		}

		public Dictionary<int, InfoTreeNode> tree_nodes { get; internal set; } = new Dictionary<int, InfoTreeNode>();
	}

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
}
