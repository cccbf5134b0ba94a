using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WelmeVan
{
    /// <summary>
    /// Single-colour SVG icon tool: the path data of an SVG icon (its "d" attribute) is shown
    /// filled with one theme brush, and written out as the DrawingGroup resource that the icons
    /// of the theme are (the keys WeldalioIcon takes).
    /// </summary>
    internal class SvgToolPage : UserControl
    {
        private readonly TextBox KeyBox = new TextBox { Text = "DrawingGroup.", Width = 240, Margin = new Thickness(4) };
        private readonly TextBox PathBox = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 120, Margin = new Thickness(4) };
        private readonly TextBox BrushKeyBox = new TextBox { Text = BrushKeys.C2, Width = 240, Margin = new Thickness(4) };
        private readonly TextBox ResultBox = new TextBox { IsReadOnly = true, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
        private readonly Path Preview = new Path { Width = 64, Height = 64, Stretch = Stretch.Uniform, Margin = new Thickness(8) };

        public SvgToolPage()
        {
            var convert = new Button { Content = "生成", Width = 80, Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Left };
            convert.Click += (sender, e) => Convert();
            var root = new DockPanel { Margin = new Thickness(4) };
            root.AddChild(new TextBlock { Text = "资源键", Margin = new Thickness(4) }, Dock.Top);
            root.AddChild(KeyBox, Dock.Top);
            root.AddChild(new TextBlock { Text = "SVG 路径数据 (d)", Margin = new Thickness(4) }, Dock.Top);
            root.AddChild(PathBox, Dock.Top);
            root.AddChild(new TextBlock { Text = "颜色资源键", Margin = new Thickness(4) }, Dock.Top);
            root.AddChild(BrushKeyBox, Dock.Top);
            root.AddChild(convert, Dock.Top);
            root.AddChild(Preview, Dock.Top);
            root.AddChild(ResultBox);
            root.SetBackgroundKey(BrushKeys.F3);
            Content = root;
        }

        private void Convert()
        {
            try
            {
                var geometry = Geometry.Parse(PathBox.Text.Trim());
                Preview.Data = geometry;
                Preview.SetResourceReference(Shape.FillProperty, BrushKeyBox.Text);
                ResultBox.Text = $"<DrawingGroup x:Key=\"{KeyBox.Text}\">\r\n"
                    + $"    <GeometryDrawing Brush=\"{{DynamicResource {BrushKeyBox.Text}}}\" Geometry=\"{geometry.ToString(CultureInfo.InvariantCulture)}\" />\r\n"
                    + "</DrawingGroup>";
            }
            catch (FormatException ex)
            {
                Preview.Data = null;
                ResultBox.Text = ex.Message;
            }
        }
    }
}
