using Weldalio.LayoutManager.Model;

namespace Weldalio.LayoutManager.Interface
{
    /// <summary>
    /// The docking layout item that holds a widget, as the widget sees it: its header, state and
    /// flags, and the float and close actions.
    /// </summary>
    public interface ILayoutContent
    {
        string Title { get; }

        string PluginGuid { get; set; }

        bool IsFloating { get; }

        /// <summary>
        /// True for the layout's own (default) items.
        /// </summary>
        bool IsDefault { get; }

        /// <summary>
        /// DockingLayoutMarks of the page that holds the item.
        /// </summary>
        int LayoutFlag { get; }

        DisplayModel DisplayModel { get; }

        void SetHeaderText(string text);

        void AdjustDockHeight(double height);

        void Float();

        void Close();
    }
}
