/*
 * A popup that offers a colour palette and a list of line thicknesses, and reports each pick to
 * its owner through ColorBorderMouseUp and LineBorderMouseUp rather than applying it. ShowPopup
 * toggles it and redraws its outline as a rounded rectangle about 271 by 360 units. The outline
 * has a small notch pointing back at the anchor: on the bottom edge when there is too little room
 * below, and on the top edge otherwise. The notch slides right when the popup would run past the
 * screen's right edge. SetSelectedColorBorder and SelectLineThickness only change highlighting and
 * raise no events.
 */
using Weldalio.DrawLineLib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Forms=System.Windows.Forms;
using Drawing=System.Drawing;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    /// <summary>
    /// ColorAndThicknessPopup.xaml 的交互逻辑
    /// </summary>
    public partial class ColorAndThicknessPopup : Popup
    {
        /// <summary>
        /// Read once at construction. ShowPopup divides screen-pixel values by it to get WPF units;
        /// for example, at 1.5 a 2880-pixel-wide screen counts as 1920 units.
        /// </summary>
        private double _colorThicknessPopDpiScale = 1;
        public event System.Action<string> ColorBorderMouseUp;

        public event System.Action<int> LineBorderMouseUp;

        /// <summary>
        /// Preview brush that the owner buttons set to the selected colour. The Red6 default is
        /// read from Theme.Brushes once, when the property is registered, so it does not follow a
        /// later replacement of that entry.
        /// </summary>
        public System.Windows.Media.Brush BorderInBackgroud
        {
            get { return (System.Windows.Media.Brush)GetValue(BorderInBackgroudProperty); }
            set { SetValue(BorderInBackgroudProperty, value); }
        }

        // Using a DependencyProperty as the backing store for BorderInBackgroud.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BorderInBackgroudProperty =
            DependencyProperty.Register("BorderInBackgroud", typeof(System.Windows.Media.Brush), typeof(ColorAndThicknessPopup),
                new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));

        public ColorAndThicknessPopup()
        {
            InitializeComponent();
            _colorThicknessPopDpiScale = WeldalioOSHelpers.GetDpiScale();
            //notes：在初始化的时候需要直接添加用户代码设定的事件，因为如果采用LauchType中的方式进行设定的话，程序会存在意想不到的BUG。
            this.plColor.BorderMouseUp += PlColor_BorderMouseUp;
        }

        private void PlColor_BorderMouseUp(string brushKey)
        {
            ColorBorderMouseUp?.Invoke(brushKey);
        }

        /// <summary>
        /// The popup only reports the Tag value. The owner's LineThickness setter applies it and
        /// calls SelectLineThickness back.
        /// </summary>
        private void Border_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int thickness = Convert.ToInt32((sender as System.Windows.Controls.Border).Tag);

            LineBorderMouseUp?.Invoke(thickness);
        }

        private void Rectangle_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as System.Windows.Shapes.Rectangle).Fill = Theme.Brushes[BrushKeys.Gray10];
        }

        private void Rectangle_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as System.Windows.Shapes.Rectangle).Fill = Theme.Brushes[BrushKeys.C2];
        }

        double _curve = 4;
        /// <summary>
        /// IsOpen is flipped first, so this runs on closing clicks too and rebuilds the geometry
        /// either way.
        /// </summary>
        public void ShowPopup(System.Windows.Controls.Border border)
        {
            this.IsOpen = !this.IsOpen;
            //notes：打开后UI其实并没有加载，border.ActualHeight实际上为0,私以默认高度为24
            Point p = border.PointToScreen(new System.Windows.Point(0, 24));
            // Screen.FromPoint takes physical pixels, so the screen is looked up before p is
            // converted to WPF units.
            Forms.Screen _currentScreen = Forms.Screen.FromPoint(new Drawing.Point(((int)p.X), ((int)p.Y)));
            p = new System.Windows.Point(p.X / _colorThicknessPopDpiScale, p.Y / _colorThicknessPopDpiScale);
            #region Path

            double _width = _currentScreen.Bounds.Width / _colorThicknessPopDpiScale;
            double _height = _currentScreen.Bounds.Height / _colorThicknessPopDpiScale;
            // The amount by which a 273-unit-wide popup would overrun the screen's right edge,
            // used to slide the notch right. Example: a screen starting at 0 and 1920 units wide,
            // an anchor at X 1800 and a HorizontalOffset of 0 give 273 - 0 - 120 = 153, so the
            // notch spans 173 to 183 instead of 20 to 30. A negative result, where the popup fits,
            // is clamped to 0.
            var _l1 = 273 + HorizontalOffset - _currentScreen.Bounds.X / _colorThicknessPopDpiScale - (_width - p.X);
            if (_l1 < 0)
            {
                _l1 = 0;
            }
            //notes:当黑色弹窗出现于界面中靠下的部分的时候基于弹窗按钮的产品效果
            if (_height - (p.Y - _currentScreen.Bounds.Y / _colorThicknessPopDpiScale) < 370)
            {
                // Less than 370 units between the anchor and the screen bottom, which is the
                // outline's 364 plus the 5-unit notch, puts the notch on the bottom edge pointing
                // down. The path runs clockwise from the top left, and every corner is an arc of
                // radius _curve.
                var _data = new System.Windows.Media.PathFigure() { StartPoint = new System.Windows.Point(_curve + 1, _curve + 1) };
                _data.Segments.Add(new System.Windows.Media.LineSegment(new Point(267, _curve + 1), true));
                _data.Segments.Add(new System.Windows.Media.ArcSegment(new Point(_curve + 267, _curve + 5), new Size(_curve, _curve), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                _data.Segments.Add(new System.Windows.Media.LineSegment(new Point(_curve + 267, 360), true));
                _data.Segments.Add(new System.Windows.Media.ArcSegment(new Point(267, 360 + _curve), new Size(_curve, _curve), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                // The points run right to left along the bottom edge: down from X 30+_l1 to the
                // tip at 25+_l1, Y 369, then back up at 20+_l1.
                Point[] _points = new Point[] { new Point(30 + _l1, 360 + _curve), new Point(25 + _l1, 360 + _curve + 5), new Point(20 + _l1, 360 + _curve), new Point(_curve + 1, 360 + _curve) };
                PolyLineSegment _ply = new System.Windows.Media.PolyLineSegment();
                _ply.Points = new System.Windows.Media.PointCollection(_points);
                _data.Segments.Add(_ply);
                _data.Segments.Add(new System.Windows.Media.ArcSegment(new Point(0, 360), new Size(_curve, _curve), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                _data.Segments.Add(new System.Windows.Media.LineSegment(new Point(0, _curve + 5), true));
                _data.Segments.Add(new System.Windows.Media.ArcSegment(new Point(_curve + 1, _curve + 1), new Size(_curve, _curve), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                var _pathGeometry = new System.Windows.Media.PathGeometry();
                _pathGeometry.Figures.Add(_data);
                BorderPath.Data = _pathGeometry;
            }
            else
            {
                // When there is enough room below, the outline is the same but the notch sits on
                // the top edge, with its tip at Y 0 between X 20+_l1 and 30+_l1.
                var _data = new System.Windows.Media.PathFigure() { StartPoint = new System.Windows.Point(_curve + 1, _curve + 1) };
                Point[] _points = new Point[] { new Point(20 + _l1, _curve + 1), new Point(25 + _l1, _curve - 4), new Point(30 + _l1, _curve + 1), new Point(267, _curve + 1) };
                PolyLineSegment _ply = new System.Windows.Media.PolyLineSegment();
                _ply.Points = new System.Windows.Media.PointCollection(_points);
                _data.Segments.Add(_ply);
                _data.Segments.Add(new System.Windows.Media.ArcSegment(new Point(_curve + 267, _curve + 5), new Size(_curve, _curve), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                _data.Segments.Add(new System.Windows.Media.LineSegment(new Point(_curve + 267, 360), true));
                _data.Segments.Add(new System.Windows.Media.ArcSegment(new Point(267, 360 + _curve), new Size(_curve, _curve), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                _data.Segments.Add(new System.Windows.Media.LineSegment(new Point(_curve + 1, 360 + _curve), true));
                _data.Segments.Add(new System.Windows.Media.ArcSegment(new Point(0, 360), new Size(_curve, _curve), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                _data.Segments.Add(new System.Windows.Media.LineSegment(new Point(0, _curve + 5), true));
                _data.Segments.Add(new System.Windows.Media.ArcSegment(new Point(_curve + 1, _curve + 1), new Size(_curve, _curve), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                var _pathGeometry = new System.Windows.Media.PathGeometry();
                _pathGeometry.Figures.Add(_data);
                BorderPath.Data = _pathGeometry;
            }
             #endregion
        }

        /// <summary>
        /// Null or empty keys are ignored, leaving the current highlight as it is.
        /// </summary>
        public void SetSelectedColorBorder(string brushKey)
        {
            if (!string.IsNullOrEmpty(brushKey))
            {
                plColor.SetSelectedColorBorder(brushKey);
            }
        }

        /// <summary>
        /// Gives F4 to every Border in LineStackPanel whose Tag converts to thickness and F1 to the
        /// rest. Children that are not Borders are skipped, and a thickness matching no Tag leaves
        /// nothing highlighted.
        /// </summary>
        public void SelectLineThickness(int thickness)
        {
            foreach (object obj in LineStackPanel.Children)
            {
                if (obj is System.Windows.Controls.Border)
                {
                    Border bd = obj as System.Windows.Controls.Border;
                    if (Convert.ToInt32(bd.Tag) == thickness)
                    {
                        bd.Background = Theme.Brushes[BrushKeys.F4];
                    }
                    else
                    {
                        bd.Background = Theme.Brushes[BrushKeys.F1];
                    }
                }
            }
        }
    }
}
