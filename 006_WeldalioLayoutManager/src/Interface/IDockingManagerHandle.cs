using Weldalio.LayoutManager.Layout;
using System;
using System.Windows.Controls;

namespace Weldalio.LayoutManager.Interface
{
  /// <summary>
  /// interface for managed object that will be embedded in LayoutContent
  /// </summary>
  public interface IDockingManagerHandle
  {
    /// <summary>
    /// Popup Menu Item for changing the pane title.
    /// </summary>
    MenuItem PopMenuItem { get; set; }

    /// <summary>
    /// Popup Menu Item for deleting current document tab.
    /// </summary>
    MenuItem DeleteMenuItem { get; set; }

    /// <summary>
    /// Layout Content associated with current tab
    /// </summary>
    LayoutContent LayoutContent { get; set; }

    /// <summary>
    /// delegate like "void ChangePaneTitle(string newTitle) { ... }"
    /// this function will implement the functionality for
    /// changing the title on the current pane.
    /// </summary>
    Action<string> ChangePaneTitle { get; set; }
  }
}
