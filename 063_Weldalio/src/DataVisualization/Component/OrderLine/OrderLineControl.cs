using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using static Jalsavan.Sdk.AppService;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Component.OrderLine
{
    /// <summary>
    /// 委托价线: a horizontal line across the master chart's plot area at the price of the order being
    /// entered, with its price label, on the chart function's mask canvas. Drawn as the chart settings'
    /// order-price line (ChartShowConfig.OrderPriceLine) says.
    /// </summary>
    public class OrderLineControl
    {
        private readonly OrderLineChartFunction _function;

        private readonly Line _line;

        private readonly Border _label;

        private Canvas _canvas;

        public OrderLineControl(OrderLineChartFunction function)
        {
            this._function = function;
            this._line = new Line() { IsHitTestVisible = false };
            TextBlock text = new TextBlock() { FontSize = 10, TextAlignment = TextAlignment.Center, Padding = new Thickness(3, 0, 3, 0) };
            text.SetForegroundKey(BrushKeys.C2);
            this._label = new Border() { BorderThickness = new Thickness(1), Child = text, IsHitTestVisible = false };
            this.UpdateLineStyle();
        }

        /// <summary>
        /// Puts the line at the price, or takes it off when the price has no place inside the plot area
        /// (NaN, or off the shown price range).
        /// </summary>
        public void ShowOrderLine(double price)
        {
            Rect plotArea = this._function.PlotArea;
            if (double.IsNaN(price) || !this._function.GetMouseYbyYValue(price, out double mouseY) || mouseY < plotArea.Top || mouseY > plotArea.Bottom)
            {
                this.HideOrderLine();
                return;
            }
            Canvas canvas = this._function.Canvas;
            if (this._canvas != canvas)
            {
                this.HideOrderLine();
                this._canvas = canvas;
                canvas.Children.Add(this._line);
                canvas.Children.Add(this._label);
            }
            this._line.X1 = plotArea.Left;
            this._line.Y1 = mouseY;
            this._line.X2 = plotArea.Right;
            this._line.Y2 = mouseY;
            (this._label.Child as TextBlock).Text = "委托价 " + price.ToString();
            this._label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // The label sits on the line's left end, above it.
            this._label.Margin = new Thickness(plotArea.Left, mouseY - this._label.DesiredSize.Height, 0, 0);
        }

        /// <summary>
        /// Takes the line and its label off the canvas they were put on.
        /// </summary>
        public void HideOrderLine()
        {
            if (this._canvas != null)
            {
                this._canvas.Children.Remove(this._line);
                this._canvas.Children.Remove(this._label);
                this._canvas = null;
            }
        }

        /// <summary>
        /// Takes the line's colour, opacity, width and dash from the settings (and the theme's colours).
        /// </summary>
        public void UpdateLineStyle()
        {
            OrderPriceLine config = ConfigAccessor.Get<ChartShowConfig>().OrderPriceLine;
            Brush brush = SolidColorBrushes.MakeOpacityBrush(config.BrushKey, config.Opacity);
            this._line.Stroke = brush;
            this._line.StrokeThickness = config.LineThickness;
            this._line.StrokeDashArray = ChartConfigManager.GetDashStyle(config.LineType)?.Dashes ?? new DoubleCollection();
            this._label.BorderBrush = brush;
        }
    }
}
