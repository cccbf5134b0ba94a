/*
 * Defines a tooltip base control that exposes its border, text container and layer grid, and a
 * concrete tooltip built as a fixed-size bordered card with a title row above a stack of
 * name/value rows. The constructor nests the parts: the border holds the layer grid, the grid
 * holds the main dock, and the main dock stacks the title row over the content dock. SetData
 * rebuilds the content rows from a dictionary and shows or collapses the control. SetTitle and
 * SetPercetBlock fill the title row. PushData does nothing here, so data reaches this tooltip
 * through SetData, AddChild and the title setters.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI.Controls;

namespace GalvoLin.Interactions
{
    public abstract class ToolTip : UserControl
    {
        public ToolTipBehavior Behavior { get; set; } = ToolTipBehavior.RightEliminate;

        public abstract void PushData(List<SeriesData> series);

        public abstract Border Border { get; }

        public abstract DockPanel TextContainer { get; }

        public abstract Grid Layers { get; }
    }

    public class DiyToolTip : ToolTip
    {
        private DockPanel _dockMain = new DockPanel();
        private DockPanel _dockTitle = new DockPanel();
        private TextBlock _titleBlock = new TextBlock() { FontSize = 11 };
        private TextBlock _percentBlock = new TextBlock()
        {
            Margin = new Thickness(8, 0, 0, 0),
            FontSize = 11,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        /// <summary>
        /// With LastChildFill off, the last top-docked row keeps its own height instead of
        /// stretching into the leftover space.
        /// </summary>
        private DockPanel _dockContent = new DockPanel() { LastChildFill = false };
        private Border _border = new Border()
        {
            Width = 131,
            Height = 132,
            CornerRadius = new CornerRadius(3),
            Margin = new Thickness(8, 0, 8, 8)
        };
        private Grid _layers = new Grid();

        public DiyToolTip()
        {
            // Starts hidden and becomes visible only once SetData receives at least one entry.
            Visibility = Visibility.Collapsed;
            _layers.Children.Add(_dockMain);
            _border.Child = _layers;
            Content = _border;

            _dockTitle.AddChild(_titleBlock, Dock.Left);
            _dockTitle.AddChild(_percentBlock, Dock.Right);
            _dockMain.AddChild(_dockTitle, Dock.Top);
            _dockMain.AddChild(_dockContent, Dock.Top);
        }

        public override Border Border
        {
            get { return _border; }
        }

        public override Grid Layers
        {
            get { return _layers; }
        }

        public override DockPanel TextContainer
        {
            // Returns the main dock, which holds the title row as well as the content rows.
            get { return _dockMain; }
        }

        private DockPanel MakeValueText(string showName, string showValue)
        {
            var container = new DockPanel()
            {
                LastChildFill = false,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 4, 0, 0),
            };
            // An empty or null name gives an empty row that still takes up its top margin; a null
            // value shows as empty text.
            if (!string.IsNullOrEmpty(showName))
            {
                container.AddChild(new TextBlock() { Text = showName + ": ", FontSize = 11 }, Dock.Left);
                container.AddChild(new TextBlock() { Text = showValue ?? "", FontSize = 11 }, Dock.Right);
            }
            return container;
        }

        public override void PushData(List<SeriesData> series)
        {
        }

        public void SetData(Dictionary<string, string> dicData)
        {
            // Rows are cleared before the empty check, so null or empty input also removes the
            // rows already shown.
            _dockContent.Children.Clear();
            if (dicData == null || dicData.Count <= 0)
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            Visibility = Visibility.Visible;

            // Rows follow the dictionary's enumeration order, each docked below the previous one.
            foreach (var key in dicData.Keys)
            {
                _dockContent.AddChild(MakeValueText(key, dicData[key]), Dock.Top);
            }
        }

        public void AddChild(UIElement element, Dock dock)
        {
            // The element goes into the same content dock as the SetData rows, so the next SetData
            // call removes it.
            if (element != null) _dockContent.AddChild(element, dock);
        }

        public void SetTitle(string name)
        {
            _titleBlock.Text = name;
        }

        public void SetPercetBlock(double value, Brush brush)
        {
            // NaN or infinity shows "--" and leaves the previous foreground in place.
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                _percentBlock.Text = "--";
            }
            else
            {
                // The "p2" format multiplies by 100 and keeps two decimals, so 0.1234 shows as
                // 12.34% under an en-US culture.
                _percentBlock.Text = value.ToString("p2");
                _percentBlock.Foreground = brush;
            }
        }
    }
}
