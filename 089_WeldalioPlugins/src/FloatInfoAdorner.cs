/*
 * Draws a floating tag near the bottom of a visible area over the adorned element: a rounded
 * background holding either a scaled icon or the first letter of a name in a translucent circle,
 * with a hosted info element placed just right of that badge on an internal canvas. ShowIcon
 * stores what the badge shows, UpdatePosition works out the tag rectangle from the visible area
 * and the mouse, and OnRender then paints from the fields it left. When the mouse comes near the
 * tag, the tag jumps to the side away from the pointer.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.UI.Tools;

namespace Weldalio.Plugins
{
    internal class FloatInfoAdorner : Adorner
    {
        /// <summary>
        /// Holds the canvas as the adorner's only visual child; GetVisualChild and
        /// VisualChildrenCount expose it so WPF lays out and renders the hosted element.
        /// </summary>
        private readonly VisualCollection _visuals;

        private readonly UIElement _infoElement;

        /// <summary>
        /// Size of the hosted info element's area; the tag is this width plus the badge width, and
        /// this height.
        /// </summary>
        private Size _initialSize;

        /// <summary>
        /// Badge size set as a side effect of GetIconWidth and later read by DrawIcon to size and
        /// place the image.
        /// </summary>
        private Size _IconSize;

        /// <summary>
        /// Top-left of the tag background; the info element sits iconWidth + margin to the right of
        /// it and 5 down.
        /// </summary>
        private Point _gridPosition;

        private Point _tipsPosition;


        public  Rect _acrossWrapRect;

        public Rect _gridRect;

        private readonly Canvas _canvas;

        private ImageSource _iconImage;

        private bool _isShowIcon;

        private string _nodeName = string.Empty;

        /// <summary>
        /// Cached by UpdatePosition before it calls GetIconWidth, which reads it for the letter
        /// badge width.
        /// </summary>
        private double _margin;

        public FloatInfoAdorner(UIElement adornedElement, UIElement infoElement, Size initialSize) : base(adornedElement)
        {
            this._visuals = new VisualCollection(this);
            this._infoElement = infoElement;
            this._initialSize = initialSize;

            this._canvas = new Canvas();
            this._visuals.Add(this._canvas);
            this._canvas.Children.Add(_infoElement);
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }

        protected override int VisualChildrenCount
        {
            get { return _visuals.Count; }
        }

        public void ShowIcon(ImageSource icon, bool isShowIcon, string name)
        {
            this._iconImage = icon;
            this._isShowIcon = isShowIcon;
            _nodeName = name;
        }

        public void MoveAcrossWrapTo(Point position)
        {
            Canvas.SetLeft(this._infoElement, position.X);
            Canvas.SetTop(this._infoElement, position.Y);
        }

        public void UpdatePosition(Point mousePosition, Rect visibleRect, double margin)
        {
            var width = visibleRect.Width;
            var height = visibleRect.Height;
            _margin = margin;
            double middlePosition = visibleRect.X + width / 2;
            double iconWidth = GetIconWidth();//需要通过传进来的图标节点大小或者文本大小判断
            double w = _initialSize.Width + iconWidth;
            double h = _initialSize.Height;
            // With visibleRect (0,0,800,600), initial size 200x30, icon width 20 and margin 4, w
            // is 220 and the tag starts centred at (290,566), with the info element at (314,571).
            _gridPosition = new Point(visibleRect.X + (width - w) / 2, visibleRect.Y + height - h - margin);
            _tipsPosition = new Point(this._gridPosition.X + iconWidth + margin, _gridPosition.Y + 5);

            _gridRect = new Rect(this._gridPosition.X, this._gridPosition.Y, w, h);
            var inflatedRect = _gridRect;
            // The proximity zone reaches 20 px beyond the tag on every side, so in the example it
            // spans (270,546) to (530,616).
            inflatedRect.Inflate(20, 20);

            mousePosition.X = MathHelper.PixelAlign(mousePosition.X);
            mousePosition.Y = MathHelper.PixelAlign(mousePosition.Y);

            if (inflatedRect.Contains(mousePosition))
            {
                // The side positions are offset by visibleRect.X. At exactly the middle the tag stays
                // centred.
                if (mousePosition.X < middlePosition)
                {
                    // Pointer left of centre: the tag moves flush to the right edge, e.g. X = 800
                    // - 220 = 580.
                    _gridPosition = new Point(visibleRect.X + width - w, _gridPosition.Y);
                    _tipsPosition = new Point(_gridPosition.X + iconWidth + margin, _gridPosition.Y + 5);
                    _gridRect = new Rect(this._gridPosition.X, this._gridPosition.Y, w, h);
                }
                else if (mousePosition.X > middlePosition)
                {
                    // Pointer right of centre: the tag moves to the left edge, inset by margin.
                    _gridPosition = new Point(visibleRect.X + margin, _gridPosition.Y);
                    _tipsPosition = new Point(_gridPosition.X + iconWidth + margin, _gridPosition.Y + 5);
                    _gridRect = new Rect(this._gridPosition.X, this._gridPosition.Y, w, h);
                }
            }

            MoveAcrossWrapTo(_tipsPosition);

            // Makes OnRender repaint the background and badge at the new _gridRect.
            this.InvalidateVisual();
        }

        public double GetIconWidth()
        {
            // The icon branch fits the image inside 70% of the initial size, keeping its aspect
            // ratio: for 200x30 and a 64x64 image the box is 140x21, the scale is 21/64 and the
            // badge is 21 wide.
            double defaultWidth = _initialSize.Width * 0.7;
            double defaultHeight = _initialSize.Height * 0.7;
            if (_iconImage != null && _isShowIcon)
            {
                double scale = Math.Min(defaultWidth / _iconImage.Width, defaultHeight / _iconImage.Height);
                _IconSize = new Size(_iconImage.Width * scale, _iconImage.Height * scale);
                return _IconSize.Width;
            }

            // Without an icon, the width is the circle radius used by DrawText plus twice the
            // margin, measured on the name's first character (empty text for an empty name) in a
            // fixed typeface at size 20, so the two measurements must stay in step.
            FormattedText nameText = new FormattedText(_nodeName.Length > 0 ? _nodeName.Substring(0, 1) : string.Empty
                , CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("微软雅黑"), 20
                , Theme.Brushes["Brush.C2"], VisualTreeHelper.GetDpi(this).PixelsPerDip);

            double radius = (Math.Max(nameText.Width, nameText.Height) + 4) / 2;
            _IconSize = new Size(radius + 2 * _margin, nameText.Height);
            return _IconSize.Width;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Arranging the canvas over the full size lets the Canvas.SetLeft/SetTop calls in
            // MoveAcrossWrapTo map straight to adorner coordinates.
            this._canvas?.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            return finalSize;
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            // The adorner's own drawing never registers as a hit, so the painted background and
            // badge do not catch the mouse.
            return null;
        }

        private void DrawIconOrText(DrawingContext drawingContext)
        {
            this.DrawBackground(drawingContext, this._gridRect);
            if (_isShowIcon && _iconImage != null)
            {
                DrawIcon(drawingContext);
                return;
            }

            DrawText(drawingContext);
        }

        private void DrawIcon(DrawingContext drawingContext)
        {
            drawingContext.DrawImage(_iconImage, new Rect(new Point(_gridPosition.X + 3, _gridPosition.Y + (_gridRect.Height - _IconSize.Height) / 2), _IconSize));
        }

        private void DrawText(DrawingContext drawingContext)
        {
            FormattedText nameText = new FormattedText(_nodeName.Length > 0 ? _nodeName.Substring(0, 1) : string.Empty
                , CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("微软雅黑"), 20
                , Theme.Brushes["Brush.C2"], VisualTreeHelper.GetDpi(this).PixelsPerDip);

            // Cloned so the 0.3 opacity lands on a private copy instead of the shared theme brush.
            Brush brush = Theme.Brushes["Brush.Gray1"].Clone();
            brush.Opacity = 0.3;

            double circleRectExceededWidth = 4d;
            // Centres the letter horizontally in the badge area, from the tag's left edge to
            // _tipsPosition, and vertically in the tag; the circle uses the same radius formula as
            // GetIconWidth.
            double x = _gridRect.X + (_tipsPosition.X - _gridPosition.X - nameText.Width) / 2;
            double y = _gridRect.Y + (_gridRect.Height - nameText.Height)/2;
            double cx = x + nameText.Width / 2;
            double cy = y + nameText.Height / 2;
            double radius = (Math.Max(nameText.Width, nameText.Height) + circleRectExceededWidth) / 2;
            drawingContext.DrawEllipse(brush, null, new Point(cx, cy), radius, radius);
            drawingContext.DrawText(nameText, new Point(x,y));
        }

        private void DrawBackground(DrawingContext drawingContext, Rect rect)
        {
            // Records the painted rectangle in the public _acrossWrapRect field, which callers can
            // read after a render.
            this._acrossWrapRect = rect;
            drawingContext.DrawRoundedRectangle(Theme.Brushes["Brush.F4"], null, rect, 5, 5);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            DrawIconOrText(drawingContext);
        }
    }
}
