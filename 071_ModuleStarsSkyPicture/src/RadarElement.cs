/*
 * Draws a radar-style polar grid: an outer circle whose radius is half the render width, a spoke
 * every DeltaAngle degrees, concentric rings, and each spoke's angle as a label just outside the
 * circle. OnRender works out the spoke count from DeltaAngle. For each spoke it asks GetPoint
 * twice: once for the rim point, and once, with the label text, for a point pushed further out.
 * The pen used for every line is built only in the Foreground setter.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Globalization;

namespace Module.StarsSkyPicture
{
    /// <summary>
    /// 雷达元素方法
    /// </summary>
    public class RadarElement : FrameworkElement
    {

        #region Data

        //画笔属性
        private Pen _pen;

        //画刷,自定义
        private Brush _brush;

        //前景画刷
        public Brush Foreground
        {
            get
            {
                return _brush;
            }

            set
            {
                _brush = value;
                // Each new brush gets a fresh 1-pixel pen, so lines, circles and label text always
                // share the Foreground colour.
                _pen = new Pen(_brush, 1);
            }
        }

        //间隔角度
        public double DeltaAngle
        {
            get; set;
        }

        #endregion

        #region Methods

        //雷达元素绘制方法
        protected override void OnRender(DrawingContext dc)
        {
            //一共有几个圆圈分为几份
            int count = (int)(360 / DeltaAngle);
            //定义渲染大小范围
            Point center = new Point(RenderSize.Width / 2, RenderSize.Height / 2);
            Point r;

            //画圆圈方法(作用于谁，画笔轮廓，圆心坐标，形状大小X,形状大小Y)
            dc.DrawEllipse(null, _pen, center, RenderSize.Width/2, RenderSize.Width/2);

            //循环画圆形的辐射
            for (var i = 0; i < count; i++)
            {
                //角度单位间隔
                double d = i * DeltaAngle;
                //得到圆圈中的点
                r = GetPoint(d, null);
                //点与中心相连
                dc.DrawLine(_pen, center, r);

                // Ring radius grows linearly with the spoke index, so ring 0 has radius zero. With
                // DeltaAngle 45, count is 8 and ring 3 has radius Width*0.5*3/8. The outermost
                // circle is the ellipse drawn before the loop.
                double kw = RenderSize.Width * 0.5 * i / count;
                dc.DrawEllipse(null, _pen, center, kw, kw);

                //文本中心
                FormattedText text = new FormattedText(i * DeltaAngle + "", CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 12, Foreground);
                Point textPoint = GetPoint(d, text);
                // GetPoint returns the label's centre, so shifting back by half the text size
                // centres the text on that point.
                textPoint.X = textPoint.X - text.Width / 2;
                textPoint.Y = textPoint.Y - text.Height / 2;

                dc.DrawText(text, textPoint);
            }
        }

        #endregion

        //得到圆周上对应角度的坐标点
        Point GetPoint(double angle, FormattedText text)
        {
            //属性宽度，绘制区域
            Point result = new Point(RenderSize.Width / 2, RenderSize.Height / 2);

            double radius = RenderSize.Width / 2;
            //扇形弧度
            double radians = angle * Math.PI / 180;

            // For labels the radius grows by half the larger of the text's width and height, which
            // keeps the text clear of the outer circle.
            if (text != null)
            {
                //文本中心位置调整
                radius += Math.Max(text.Width / 2, text.Height / 2);
            }

            double x = result.X + radius * Math.Cos(radians);
            // Y is subtracted because screen y grows downward, so 0° points right and 90° points
            // up. With width 200 and angle 90, the point is (100, centreY - 100).
            double y = result.Y - radius * Math.Sin(radians);

            //返回相对应的点
            return new Point(x, y);
        }
    }
}
