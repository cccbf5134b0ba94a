/*
 * A 4-pixel bar inside a Border. The Border background is the track, and a bottom-left Rectangle
 * is the fill, whose width is Proportion times the bar's width. Setting LineStyle shows or
 * collapses the bar and points both brushes at resource keys chosen by order state and OnSell. The
 * bar starts collapsed, and the rectangle is only resized while the bar is visible.
 */
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 条件单条件中的进度条条
    /// </summary>
    public class ProgressBarLine : Border
    {
        public enum ProgressBarLineStyleEnum : int //限制值的类型
        {
            PartialOrderCompleted = 0,// 部分成交
            OrderCompleted = 1,// 成交
            OrderCanceled = 2,// 取消
            PartialOrderCompletedAndCanceled = 3,// 部成部撤
            OrderInLine = 4,//排队
        }//ProgressBarLineStyleEnum

        /// <summary>
        /// MinWidth 10 keeps a short stub visible even at Proportion 0. The starting width of 40
        /// equals the default proportion of 0.5 times the 80-pixel bar.
        /// </summary>
        readonly Rectangle Line = new Rectangle()
        {
            Height = 4,
            Width = 40,
            MinWidth = 10,
            VerticalAlignment = VerticalAlignment.Bottom,
            HorizontalAlignment = HorizontalAlignment.Left,
        };

        double _proportion = 0.5;
        /// <summary>
        /// OnSell is only read when LineStyle is assigned, so set it first. Changing it later does
        /// not recolor the bar.
        /// </summary>
        public bool OnSell { get; set; } = true;
        /// <summary>
        /// This is only the field default. The constructor collapses the bar directly and does not
        /// call ChangeLineStyle.
        /// </summary>
        ProgressBarLineStyleEnum lineStyle = ProgressBarLineStyleEnum.OrderCompleted;
        public ProgressBarLine()
        {
            this.Padding = new Thickness(0, 0, 0, 0);
            this.Height = 4;
            this.Width = 80;
            this.VerticalAlignment = VerticalAlignment.Bottom;
            this.HorizontalAlignment = HorizontalAlignment.Center;
            this.Child = Line;
            this.SizeChanged += ProgressBarLine_SizeChanged;
            this.Visibility = Visibility.Collapsed;
        }
        private void ProgressBarLine_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                // ActualWidth is the laid-out width; for example, 80 × 0.3 gives 24 pixels of
                // fill.
                Line.Width = this.ActualWidth * this.Proportion;
            }
        }
        public double Proportion
        {
            get => _proportion;
            set
            {
                // While the bar is hidden, only the value is stored. The rectangle picks it up at
                // the next SizeChanged that happens while the bar is visible.
                _proportion = value;
                if (this.IsVisible)
                {
                    Line.Width = this.Width * value;
                }
            }
        }

        // 更换颜色风格
        private void ChangeLineStyle(ProgressBarLineStyleEnum progressBarLineStyle)
        {
            switch (progressBarLineStyle)
            {
                // The track uses Red3 and the fill Red5 when OnSell is true; otherwise the track
                // uses Green3 and the fill Green5.
                case ProgressBarLineStyleEnum.PartialOrderCompleted://部分成交
                    this.Visibility = Visibility.Visible;
                    if (OnSell)
                    {
                        SetBackGroundKey(Weldalio.UI.BrushKeys.Red3);
                        SetFillKey(Weldalio.UI.BrushKeys.Red5);
                    }
                    else
                    {
                        SetBackGroundKey(Weldalio.UI.BrushKeys.Green3);
                        SetFillKey(Weldalio.UI.BrushKeys.Green5);
                    }
                    break;
                case ProgressBarLineStyleEnum.OrderCompleted://成交
                    // A completed order hides the whole bar and leaves both brushes as they were.
                    this.Visibility = Visibility.Collapsed;
                    break;
                case ProgressBarLineStyleEnum.OrderCanceled://取消
                    this.Visibility = Visibility.Visible;
                    SetBackGroundKey(Weldalio.UI.BrushKeys.Cyan5);
                    // A transparent fill leaves only the Cyan5 track visible, whatever Proportion
                    // is.
                    SetFillKey(Weldalio.UI.BrushKeys.Transparent);
                    break;
                case ProgressBarLineStyleEnum.PartialOrderCompletedAndCanceled://部成部撤
                    this.Visibility = Visibility.Visible;
                    SetBackGroundKey(Weldalio.UI.BrushKeys.Gray5);
                    if (OnSell)
                    {
                        SetFillKey(Weldalio.UI.BrushKeys.Red5);
                    }
                    else
                    {
                        SetFillKey(Weldalio.UI.BrushKeys.Green5);
                    }
                    break;
                case ProgressBarLineStyleEnum.OrderInLine:// 排队
                    this.Visibility = Visibility.Visible;
                    // In the queued state no fill shows; only the track, Red3 or Green3, is drawn.
                    SetFillKey(Weldalio.UI.BrushKeys.Transparent);
                    if (OnSell)
                    {
                        SetBackGroundKey(Weldalio.UI.BrushKeys.Red3);
                    }
                    else
                    {
                        SetBackGroundKey(Weldalio.UI.BrushKeys.Green3);
                    }
                    break;
                default:
                    // Values outside the five members change nothing.
                    return;
            }
        }
        public ProgressBarLineStyleEnum LineStyle
        {
            get => lineStyle;
            set
            {
                lineStyle = value;
                ChangeLineStyle(value);
            }
        }
        public void SetBackGroundKey(string backgroundKey)
        {
            // Resource references follow later changes to the brush stored under the key.
            this.SetResourceReference(BackgroundProperty, backgroundKey);
        }
        public void SetFillKey(string backgroundKey)
        {
            Line.SetResourceReference(Shape.FillProperty, backgroundKey);
        }
    }//ProgressBarLine
}
