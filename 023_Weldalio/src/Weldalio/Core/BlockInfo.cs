/*
 * Turns a semicolon-separated block response string into a flat list of securities, each tagged
 * with the market named at the head of its group. Info tree nodes are kept in a dictionary keyed
 * by node ID for lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class BlockContent
    {
        readonly List<Security> _securities = new List<Security>();
        public List<Security> Securities => _securities;

        /// <summary>
        /// Each ';'-separated group is a market token followed by codes in parentheses, so
        /// "M1(c1,c2);M2(c3)" yields c1 and c2 under M1, then c3 under M2, appended in input order.
        /// Empty groups and empty tokens are dropped by RemoveEmptyEntries.
        /// </summary>
        public static BlockContent ParseFromDataResponseV2(DataResponseV2 data_response)
        {
            BlockContent ret = new BlockContent();
            string str = data_response.AsString();
            var splitted = str.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in splitted)
            {
                var columns = item.Split(new[] { '(', ',', ')' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                var market = Market.Parse(columns[0]);
                // Drop the market token so that only security codes remain in columns.
                columns.RemoveAt(0);
                foreach (var s in columns)
                {
                    ret.Securities.Add(Security.FromString(market, s));
                }
            }
            return ret;
        }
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

    public class InfoTree
    {
        Dictionary<int, InfoTreeNode> _tree_nodes = new Dictionary<int, InfoTreeNode>();

        public Dictionary<int, InfoTreeNode> tree_nodes
        {
            get { return _tree_nodes; }
            internal set { _tree_nodes = value; }
        }

        /// <summary>
        /// Returns null when node_id is absent, because TryGetValue leaves the out value at its
        /// default.
        /// </summary>
        public InfoTreeNode GetTreeNode(int node_id)
        {
            InfoTreeNode node;
            tree_nodes.TryGetValue(node_id, out node);
            return node;
        }
    }
}
