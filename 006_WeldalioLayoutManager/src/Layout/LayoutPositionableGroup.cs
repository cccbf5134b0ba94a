using System.Windows;

namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// A group that stands in a panel (a panel, a pane group or a pane): DockWidth and DockHeight
    /// are its share of the panel along the panel's orientation, one star each unless set.
    /// </summary>
    public abstract class LayoutPositionableGroup : LayoutElement, ILayoutPanelElement
    {
        internal DockLength DockWidthLength = DockLength.OneStar;
        internal DockLength DockHeightLength = DockLength.OneStar;

        public GridLength DockWidth
        {
            get => new GridLength(DockWidthLength.Value, (GridUnitType)DockWidthLength.Unit);
            set => SetDockWidth(new DockLength(value.Value, (int)value.GridUnitType));
        }

        public GridLength DockHeight
        {
            get => new GridLength(DockHeightLength.Value, (GridUnitType)DockHeightLength.Unit);
            set => SetDockHeight(new DockLength(value.Value, (int)value.GridUnitType));
        }

        internal void SetDockWidth(DockLength length)
        {
            DockWidthLength = length;
            RaisePropertyChanged(nameof(DockWidth));
            RaiseLayoutUpdated();
        }

        internal void SetDockHeight(DockLength length)
        {
            DockHeightLength = length;
            RaisePropertyChanged(nameof(DockHeight));
            RaiseLayoutUpdated();
        }
    }
}
