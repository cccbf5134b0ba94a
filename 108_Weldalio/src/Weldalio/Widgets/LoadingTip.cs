/*
 * Builds a loading placeholder: a bordered DockPanel, centred vertically, stacks a PlungerLoading
 * animation above a centred label. The label text, font size and the control's brushes come from
 * resource keys rather than literal values.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using FontKeys = Weldalio.UI.FontKeys;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;

namespace Weldalio.Widgets
{
    public class LoadingTip : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Constructed with fixed numeric arguments and a fixed 35-unit height, centred
        /// horizontally with a 15-unit top and 10-unit bottom margin.
        /// </summary>
        PlungerLoading wait = new PlungerLoading(6, 40, 2, 5)
        {
            Margin = new Thickness(0, 15, 0, 10),
            Height = 35,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
        };
        public LoadingTip()
        {
            Border b = new Border()
            {
                BorderThickness = new Thickness(1)
            };
            DockPanel dc = new DockPanel()
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };
            dc.Children.Add(wait);
            // Both children are docked to the top in order, so the animation sits above the label.
            DockPanel.SetDock(wait, Dock.Top);
            Label tip = new Label
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
            };
            // Text is bound by resource key, so it follows the resource lookup rather than a
            // literal string.
            tip.SetContentKey("LoadingTip.Loading");
            tip.SetFontSizeKey(FontKeys.Bigger);
            tip.SetForegroundKey(BrushKeys.C4);
            dc.Children.Add(tip);
            DockPanel.SetDock(tip, Dock.Top);
            b.Child = dc;
            b.SetBorderBrushKey(BrushKeys.L3);
            // The background brush key is set on the control itself, while the border brush key is
            // set on the inner border.
            this.SetBackgroundKey(BrushKeys.F3);
            Content = b;
        }
    }
}
