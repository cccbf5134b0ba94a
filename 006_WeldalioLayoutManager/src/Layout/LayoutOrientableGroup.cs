using System.Windows.Controls;

namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// A group that sets its children side by side, left to right (Horizontal, the default) or
    /// top to bottom (Vertical); each child takes its DockWidth or DockHeight along that axis.
    /// </summary>
    public abstract class LayoutOrientableGroup : LayoutGroup<ILayoutPanelElement>, ILayoutOrientableGroup
    {
        internal bool IsVertical;

        public Orientation Orientation
        {
            get => IsVertical ? Orientation.Vertical : Orientation.Horizontal;
            set => SetVertical(value == Orientation.Vertical);
        }

        internal void SetVertical(bool vertical)
        {
            if (IsVertical == vertical)
                return;
            IsVertical = vertical;
            RaisePropertyChanged(nameof(Orientation));
            RaiseLayoutUpdated();
        }
    }
}
