namespace Weldalio.Plugins
{
    /// <summary>The tree a map shows and the title of the node it is drilled into.</summary>
    public class NestedTreeMapModel : ViewModeBase
    {
        private TreeNode<IconNodeViewModel> _treeData;
        private string _title;

        public TreeNode<IconNodeViewModel> TreeData
        {
            get => _treeData;
            set
            {
                _treeData = value;
                OnPropertyChanged(nameof(TreeData));
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
    }

    /// <summary>How a map draws its tiles.</summary>
    public class MultiLevelTreeMapStyle : ViewModeBase
    {
        private bool _isShowIcon;

        public bool IsShowIcon
        {
            get => _isShowIcon;
            set
            {
                _isShowIcon = value;
                OnPropertyChanged(nameof(IsShowIcon));
            }
        }
    }

    /// <summary>A node to drill into: a click on a sector or sub-industry tile.</summary>
    public class BasicEvent
    {
        public TreeNode<IconNodeViewModel> SelectNodeData { get; set; }
    }

    /// <summary>The cloud map's choices: the classification, the area field and the colour field.</summary>
    public enum ComboxType
    {
        Market,
        Area,
        Color
    }
}
