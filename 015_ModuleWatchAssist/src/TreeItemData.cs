/*
 * Pairs a TreeViewCheckItem with a string key; the constructor only stores both references in
 * public fields.
 */
namespace Module.WatchAssist
{
    public class TreeItemData
    {
        public TreeViewCheckItem treeviewitem;
        public string ItemKey;
        public TreeItemData(TreeViewCheckItem treeviewitem, string ItemKey)
        {
            this.treeviewitem = treeviewitem;
            this.ItemKey = ItemKey;
        }
    }
}
