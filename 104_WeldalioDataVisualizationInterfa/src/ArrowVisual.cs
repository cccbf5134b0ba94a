/*
 * Draws arrow images from the theme's drawing table at pixel positions taken from DataParameter's
 * axes and plot area. DoPlot converts each ArrowParameter's time and price to a point and skips
 * items whose time gives no axis index. It passes the rest to SetDrawingImage, which draws the
 * arrow image. When a triangle resource is set and the column gap is greater than 1, it also draws
 * a triangle image at TrianglePrice and, if a title is set, the title and a signed quantity. The x
 * position is the center of the item's column, computed from stickWidth, stickInterval and
 * leftDefaultMargin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using GalvoLin.Interface;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 箭头
    /// </summary>
    public class ArrowVisual : DrawingVisual, IArrowVisual, IPaintDrawingVisual
    {
        public ArrowDataSet DataParameter { get; set; } = new ArrowDataSet();

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            DrawingContext dc = RenderOpen();
            foreach (ArrowParameter item in DataParameter.datas)
            {
                Point buyPoint = GetBuyPointByDateTime(item);
                // A NaN X means the time has no index on the x axis.
                if (Double.IsNaN(buyPoint.X))
                    continue;
                SetDrawingImage(dc, buyPoint, item.ArrowSize.Width, item.ArrowSize.Height, item);
            }

            dc.Close();
        }

        private void SetDrawingImage(DrawingContext dc, Point buyPoint, double width, double height,
            ArrowParameter param)
        {
            Image image = new Image() {Source = Weldalio.UI.Theme.Drawings[param.ArrowResource]};
            // The image is centered on the column by subtracting half its width, plus half a
            // pixel, and is shifted vertically by OffsetY.
            Point drawPoint = new Point(buyPoint.X - width / 2 + 0.5, buyPoint.Y + param.OffsetY);
            if (!string.IsNullOrEmpty(param.TriangleResource))
            {
                // With a triangle, the arrow moves 4 more pixels away from the price in the
                // OffsetY direction. An OffsetY of 0 counts as negative and moves it up.
                drawPoint.Y += (param.OffsetY > 0) ? 4 : -4;
            }

            dc.DrawImage(image.Source, new Rect(drawPoint, new Size(width, height)));
            // The triangle, title and quantity are only drawn when the column gap exceeds 1 pixel.
            if (!string.IsNullOrEmpty(param.TriangleResource) && DataParameter.stickInterval > 1)
            {
                image = new Image() {Source = Weldalio.UI.Theme.Drawings[param.TriangleResource]};
                // Uses the same time as the arrow, so the axis lookup has already succeeded here.
                Point trianglePoint = GetTriangleByDateTime(param);
                // The triangle is vertically centered on TrianglePrice. For Down its left edge
                // sits at the rounded column center, so it lies right of the column. Otherwise its
                // right edge does, so it lies left of it.
                if (param.ArrowDirection == ArrowDirection.Down)
                {
                    trianglePoint = new Point(Math.Round(trianglePoint.X), trianglePoint.Y - param.TriangleSize.Height / 2);
                }
                else
                {
                    trianglePoint = new Point(Math.Round(trianglePoint.X) - param.TriangleSize.Width, trianglePoint.Y - param.TriangleSize.Height / 2);
                }

                dc.DrawImage(image.Source,
                    new Rect(trianglePoint,
                        param.TriangleSize));
                if (!string.IsNullOrEmpty(param.Title))
                {
                    FormattedText text = ChartHelpers.GetFormattedText(param.Title,
                        Weldalio.UI.Theme.Brushes[BrushKeys.Gray8],
                        Weldalio.UI.Theme.Fonts.Smallest);
                    // The title is centered on the column, 32 pixels beyond OffsetY, so it lies
                    // farther out than the quantity, which is placed at 19 pixels.
                    Point titlePoint = new Point(buyPoint.X - text.Width / 2 + 0.5,
                        buyPoint.Y + ((param.OffsetY > 0) ? param.OffsetY + 32 : param.OffsetY - 32));
                    dc.DrawText(text, titlePoint);
                    
                    // "F0" rounds to a whole number: a Down item with quantity 20 shows "-20", and
                    // any other direction with 150.6 shows "+151".
                    text = ChartHelpers.GetFormattedText(((param.ArrowDirection == ArrowDirection.Down) ? "-" : "+") + param.Quantity.ToString("F0"),
                        Weldalio.UI.Theme.Brushes[BrushKeys.Gray8],
                        Weldalio.UI.Theme.Fonts.Smallest);
                    titlePoint = new Point(buyPoint.X - text.Width / 2 + 0.5,
                        buyPoint.Y + ((param.OffsetY > 0) ? param.OffsetY + 19 : param.OffsetY - 19));
                    dc.DrawText(text, titlePoint);
                }
            }
        }

        /// <summary>
        /// Returns the arrow's top-left-anchor point. X is i*(stickWidth+stickInterval) + plot left
        /// + leftDefaultMargin + (stickWidth-1)/2; for example i=3, widths 5 and 2, plot left 10
        /// gives 33 plus the margin. A price ratio of 1 maps to the plot's top edge, so a ratio of
        /// 0.25 on a 200-pixel plot at top 0 gives y 150.
        /// </summary>
        public Point GetBuyPointByDateTime(ArrowParameter param)
        {
            Rect plotArea = DataParameter.plot_area;
            Point plot = plotArea.TopLeft;
            int i = DataParameter.axis_x.value_to_index(param.Time);
            if (i == -1) return new Point(double.NaN, double.NaN);
            double x = i * (DataParameter.stickWidth + DataParameter.stickInterval) + plot.X +
                       DataParameter.leftDefaultMargin + (DataParameter.stickWidth - 1) / 2;
            double y = DataParameter.plot_area.Height * (1 - DataParameter.axis_y.ConvertValueToRatio(param.Price)) +
                       plot.Y;
            // A Down arrow is lifted by its own height so that it ends at the price, and is kept
            // from rising above the plot. Other arrows start at the price but are pushed up if
            // their bottom would pass the plot's bottom.
            if (param.ArrowDirection == ArrowDirection.Down)
            {
                y -= param.ArrowSize.Height;
                y = Math.Max(y, plotArea.Top);
            }
            else
            {
                y = Math.Min(y, plotArea.Bottom - param.ArrowSize.Height);
            }

            return new Point(x, y);
        }

        /// <summary>
        /// Uses the same column center as GetBuyPointByDateTime, but takes y from TrianglePrice
        /// with no size shift or clamping.
        /// </summary>
        public Point GetTriangleByDateTime(ArrowParameter param)
        {
            Rect plotArea = DataParameter.plot_area;
            Point plot = plotArea.TopLeft;
            int i = DataParameter.axis_x.value_to_index(param.Time);
            if (i == -1) return new Point(double.NaN, double.NaN);
            double x = i * (DataParameter.stickWidth + DataParameter.stickInterval) + plot.X +
                       DataParameter.leftDefaultMargin + (DataParameter.stickWidth - 1) / 2;
            double y =
                DataParameter.plot_area.Height * (1 - DataParameter.axis_y.ConvertValueToRatio(param.TrianglePrice)) +
                plot.Y;
            return new Point(x, y);
        }
    }
}
