/*
 * A node in a tree of entries; it is visible unless set otherwise, and SubEntries stays null until
 * assigned.
 */
using System.Collections.Generic;

namespace Weldalio.Context
{
    public class EntryNode
    {
        public string UniqueId { get; set; }

        public string Key { get; set; }

        public bool IsVisible { get; set; } = true;

        public List<EntryNode> SubEntries { get; set; }
    }
}
