using System.Windows;
using System.Windows.Controls;

namespace Weldalio.LayoutManager
{
    /// <summary>
    /// Keeps the style keys and corners given by the program and puts them on the docking views
    /// as resource references, so that theme and font changes follow. A key not given leaves the
    /// inherited value.
    /// </summary>
    internal class StyleCenter : IStyleCenter
    {
        private const double CornerSize = 4;

        internal DockingFontKeys FontKeys { get; private set; }

        internal DockingBrushKeys BrushKeys { get; private set; }

        internal DockingDisplayMap DisplayMap { get; private set; } = new DockingDisplayMap();

        public void UpdateFontsFromKey(DockingFontKeys fontKeys = null)
        {
            FontKeys = fontKeys ?? FontKeys;
            Refresh();
        }

        public void UpdateStylesFromKey(DockingBrushKeys brushKeys = null)
        {
            BrushKeys = brushKeys ?? BrushKeys;
            Refresh();
        }

        public void UpdateDockingDisplay(DockingDisplayMap displayMap)
        {
            DisplayMap = displayMap ?? new DockingDisplayMap();
            Refresh();
        }

        private static void Refresh()
        {
            var factory = LayoutCenterFactory.Instance;
            foreach (var manager in ((DockingPoolCenter)factory.GetSingletonCenter<IDockingPoolCenter>()).Managers)
                manager.QueueRender();
            ((FloatingDockCenter)factory.GetSingletonCenter<IFloatingDockCenter>()).Restyle();
        }

        internal void StyleArea(Control area)
        {
            Set(area, Control.BackgroundProperty, BrushKeys?.Background1);
            Set(area, Control.FontSizeProperty, FontKeys?.Normal);
            Set(area, Control.FontFamilyProperty, FontKeys?.FontFamily);
            Set(area, Control.FontWeightProperty, FontKeys?.FontWeight);
        }

        internal void StylePane(Border pane)
        {
            Set(pane, Border.BackgroundProperty, BrushKeys?.Background2);
            Set(pane, Border.BorderBrushProperty, BrushKeys?.Line1);
            pane.CornerRadius = Corners(DisplayMap.AnchorablePanelCorner);
        }

        internal void StyleHeader(Border header, TextBlock title, bool selected)
        {
            Set(header, Border.BackgroundProperty, selected ? BrushKeys?.Background3 : null);
            Set(title, TextBlock.ForegroundProperty, selected ? BrushKeys?.Foreground1 : BrushKeys?.Foreground2);
            Set(title, TextBlock.FontSizeProperty, FontKeys?.Small);
            header.CornerRadius = Corners(DisplayMap.AnchorableTabItemCorner);
        }

        internal void StyleSplitter(Control splitter)
        {
            Set(splitter, Control.BackgroundProperty, BrushKeys?.Line2);
        }

        internal void StyleDropTarget(Border target)
        {
            if (BrushKeys?.DockBoardDropTargetHighLightFrom != null)
                target.SetResourceReference(Border.BorderBrushProperty, BrushKeys.DockBoardDropTargetHighLightFrom);
        }

        private static void Set(FrameworkElement element, DependencyProperty property, string key)
        {
            if (key != null)
                element.SetResourceReference(property, key);
            else
                element.ClearValue(property);
        }

        private static CornerRadius Corners(DockingCornerType corners)
        {
            double Size(DockingCornerType corner) => (corners & corner) != 0 ? CornerSize : 0;
            return new CornerRadius(Size(DockingCornerType.LeftTop), Size(DockingCornerType.RightTop),
                Size(DockingCornerType.RightBottom), Size(DockingCornerType.LeftBottom));
        }
    }
}
