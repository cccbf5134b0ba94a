/*
 * Draws a polar grid: an outer circle, a spoke every DeltaAngle degrees, evenly spaced rings and
 * an angle label just past the rim at each spoke. OnRender derives the spoke count and asks
 * GetPoint for rim points, passing the label when placing text so the point is pushed outward.
 * Setting Foreground rebuilds the pen used for every stroke.
 */
using Weldalio.UI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class RadarElement : FrameworkElement
    {
        private Pen _pen;
        private Brush _brush;
        public Brush Foreground
        {
            get => _brush;
            set
            {
                _brush = value;
                _pen = Factory.CreateFrozenPen(_brush);
            }
        }
        public double DeltaAngle { get; set; }

        protected override void OnRender(DrawingContext dc)
        {
            // The count truncates: DeltaAngle 45 gives 8 spokes (0 to 315), while 50 gives 7,
            // leaving a wider gap before 360.
            int loopMaxInt = (int)(360 / DeltaAngle);
            Point center = new Point(RenderSize.Width / 2, RenderSize.Height / 2);
            //预先绘画背景圆
            dc.DrawEllipse(null, _pen, center, RenderSize.Width / 2, RenderSize.Width / 2);
            for (int i = 0; i < loopMaxInt; ++i)
            {
                double angle = i * DeltaAngle;
                Point endPoint = GetPoint(angle, null);
                dc.DrawLine(_pen, center, endPoint);
                //对角线之间绘画圆
                double betweenRaduis = RenderSize.Width * 0.5 * i / loopMaxInt;
                dc.DrawEllipse(null, _pen, center, betweenRaduis, betweenRaduis);
                FormattedText angleText = Theme.Fonts.MakeFormattedText(string.Format("{0}", i * DeltaAngle), Foreground, Theme.Fonts.Smaller);
                Point textPoint = GetPoint(angle, angleText);
                // GetPoint returns the label's centre, so half the text size is taken off to get
                // its top-left corner.
                textPoint.X -= angleText.Width / 2;
                textPoint.Y -= angleText.Height / 2;
                dc.DrawText(angleText, textPoint);
            }
        }

        private Point GetPoint(double angle, FormattedText text)
        {
            Point basePoint = new Point(RenderSize.Width / 2, RenderSize.Height / 2);
            double raduis = RenderSize.Width / 2;
            double angleRadian = angle * Math.PI / 180;
            if (text != null)
            {
                raduis += Math.Max(text.Width / 2, text.Height / 2);
            }

            double x = basePoint.X + (raduis * Math.Cos(angleRadian));
            // Y is subtracted because screen Y grows downward: with width 200, angle 90 gives
            // (100, 100 - 100) = (100, 0), the top of the circle.
            double y = basePoint.Y - (raduis * Math.Sin(angleRadian));
            return new Point(x, y);
        }
    }
}
