using System.Collections.Generic;

namespace Weldalio.Plugins
{
    /// <summary>
    /// A node of the cloud map's tree (root, sector, sub-industry, stock): its value, its children
    /// and the parent it was added to.
    /// </summary>
    public class TreeNode<T>
    {
        private TreeNode<T> _parent;
        private bool _isRoot;

        public TreeNode(T value)
        {
            Value = value;
        }

        public T Value { get; set; }

        public List<TreeNode<T>> Children { get; } = new List<TreeNode<T>>();

        public void AddChild(TreeNode<T> child)
        {
            child._parent = this;
            Children.Add(child);
        }

        public TreeNode<T> GetParent() => _parent;

        public void SetRoot(bool isRoot) => _isRoot = isRoot;

        /// <summary>A node marked as root, or one that was never added to a parent.</summary>
        public bool IsRoot() => _isRoot || _parent == null;

        public bool ParentIsRoot() => _parent != null && _parent.IsRoot();

        public bool IsLeaf => Children.Count == 0;
    }
}
