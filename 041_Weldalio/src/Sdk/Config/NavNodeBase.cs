/*
 * This models a navigation tree for data binding. A shared base carries an ID, a title and a free
 * tag. Leaf nodes add per-item drag, visibility, hide and delete flags. Group nodes hold an
 * observable list of child nodes, which may themselves be groups. Not every property notifies:
 * UniqueId, Tag, CanMoveOut, IsEmptyPage, CanDrag and the protected counts are plain
 * auto-properties, so changing them after binding does not refresh the view.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Weldalio.Sdk.Config;

/// <summary>
/// 导航节点基类
/// </summary>
public abstract class NavNodeBase : INotifyPropertyChanged
{
    /// <summary> UI ID </summary>
    public string UniqueId { get; set; }

    /// <summary> 显示标题 </summary>
    public string Title
    {
        get => _title;
        set
        {
            _title = value;
            // The event is raised on every assignment, even when the new title equals the old one.
            OnPropertyChanged();
        }
    }
    private string _title = string.Empty;

    /// <summary> 附加数据 </summary>
    public object Tag { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName supplies the calling property's name, so setters call this with no
    /// argument.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string name = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
/// <summary>
/// 叶子节点
/// </summary>
public class NavLeafItem : NavNodeBase
{
    public bool CanMoveOut { get; set; }
    public bool IsDraggable
    {
        get => _isDraggable;
        set { _isDraggable = value; OnPropertyChanged(); }
    }
    public bool IsVisible
    {
        get => _isVisible;
        set { _isVisible = value; OnPropertyChanged(); }
    }
    public bool CanHide
    {
        get => _canHide;
        set { _canHide = value; OnPropertyChanged(); }
    }
    /// <summary> 是否为拉手列表的空页 </summary>
    public bool IsEmptyPage { get; set; }

    public bool CanDelete
    {
        get => _canDelete;
        set { _canDelete = value; OnPropertyChanged(); }
    }


    /// <summary>
    /// Leaves start draggable, visible, hideable and deletable. Groups instead start collapsed,
    /// visible, not hideable and not deletable.
    /// </summary>
    private bool _isDraggable = true;
    private bool _isVisible = true;
    private bool _canHide = true;
    private bool _canDelete = true;
}

/// <summary>
/// 组节点
/// </summary>
public class NavGroupItem : NavNodeBase
{
    /// <summary>
    /// Adds and removes inside the collection are observed through ObservableCollection, but
    /// assigning a new collection raises no PropertyChanged.
    /// </summary>
    public ObservableCollection<NavNodeBase> Children { get; set; } = new ObservableCollection<NavNodeBase>();

    public bool IsExpanded
    {
        get => _isExpanded;
        set { _isExpanded = value; OnPropertyChanged(); }
    }
    private bool _isExpanded;

    public bool IsVisible
    {
        get => _isVisible;
        set { _isVisible = value; OnPropertyChanged(); }
    }
    private bool _isVisible = true;

    public bool CanHide
    {
        get => _canHide;
        set { _canHide = value; OnPropertyChanged(); }
    }
    private bool _canHide;

    public bool CanDelete
    {
        get => _canDelete;
        set { _canDelete = value; OnPropertyChanged(); }
    }
    private bool _canDelete;

    public bool CanDrag { get; set; }

    public int ProtectedHeadCount { get; set; }
    public int ProtectedTailCount { get; set; }
}
