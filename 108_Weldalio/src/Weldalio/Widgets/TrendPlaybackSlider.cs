/*
 * A horizontal playback slider whose scale counts only seconds inside the trading sessions in
 * TimeSpanList, so gaps between sessions take no width. Callers set TimeSpanList, then
 * SetTimeRange, which fixes the total trading seconds and the bounds. SliderValue then turns a
 * time into a pixel offset with GetCurDxByTime and moves the blue fill and the round thumb. The
 * thumb and canvas mouse handlers go the other way: they subtract the 6px track inset, convert
 * pixels back to a time with GetCurTime, assign SliderValue and raise the public events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Weldalio.Core;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class TrendPlaybackSlider : UserControl
    {
        /// <summary>
        /// The walks below visit entries in list order and stop at the first match, so they give
        /// trading-time results only for ascending, non-overlapping sessions.
        /// </summary>
        public List<TradeTimeSpan> TimeSpanList { get; set; } //数据范围
        private DateTime _sliderValue;
        public DateTime SliderValue
        {
            get => _sliderValue;
            // Clamps to [LeftValueMin, RightValueMax], moves a time that falls in a gap between
            // sessions into a session, then redraws the fill and thumb from the stored value.
            set
            {
                var val = value;
                var isChanged = false;

                if (val < LeftValueMin)
                {
                    val = LeftValueMin;
                }
                else if (val > RightValueMax)
                {
                    val = RightValueMax;
                }
                else if (TimeSpanList != null && TimeSpanList.Any())
                {
                    // preValue holds the previous session's stop, or the first session's start
                    // before any session has been passed, so the gap being crossed is preValue to
                    // tts.start.
                    var preValue = TimeSpanList.First().start;
                    foreach (var tts in TimeSpanList)
                    {
                        // The value is in the gap before this session. Moving forward keeps the
                        // overshoot past the previous stop, e.g. sessions 9:30-11:30 and
                        // 13:00-15:00, old 11:00, new 12:00 gives 13:00 + 30 min = 13:30. Moving
                        // back, or staying equal, lands before the previous stop, e.g. 12:30 gives
                        // 11:30 - 30 min = 11:00.
                        if (val < tts.start)
                        {
                            if (val > _sliderValue)
                            {
                                val = tts.start + (val - preValue);
                            }
                            else
                            {
                                val = preValue + (val - tts.start);
                            }

                            isChanged = true;
                            break;
                        }

                        // Inside this session, so the value stays as it is; otherwise move on and
                        // remember this stop.
                        if (val <= tts.stop)
                        {
                            break;
                        }
                        preValue = tts.stop;
                    }
                }

                _sliderValue = val;

                if (isChanged)
                {
                    // Only a snapped value raises the event here; the mouse handlers raise it
                    // themselves after plain assignments.
                    SliderValueChanged?.Invoke();
                }

                var leftDx = GetCurDxByTime(_sliderValue);
                SpLeft.Width = leftDx;
                Canvas.SetLeft(SliderEllipse, leftDx);
            }
        }

        public delegate void SliderValueChangedEventHandler();

        public event SliderValueChangedEventHandler SliderValueChanged;
        public event Action SliderMouseDown;

        public event Action SliderMouseUp;
        public event Action SliderCanvasMouseDown;

        private DateTime _leftValueMin;
        public DateTime LeftValueMin
        {
            get => _leftValueMin;
            set
            {
                _leftValueMin = value;
                // Before the first layout the track has no width, so positions would all be 0; the
                // SizeChanged handler repositions once a width exists.
                if (Sp.Width > 0)
                {
                    var dx = GetCurDxByTime(SliderValue);
                    Canvas.SetLeft(SliderEllipse, dx);
                    SpLeft.Width = dx;
                }
            }
        }

        private DateTime _rightValueMax;
        public DateTime RightValueMax
        {
            get => _rightValueMax;
            set
            {
                _rightValueMax = value;
                if (Sp.Width > 0)
                {
                    // Cached pixel limit for dragging; the mouse-move handler never lets the thumb
                    // pass it. Only the fill is resized here, not the thumb.
                    RightValueMaxDx = GetCurDxByTime(value);
                    var valueTotalDX = GetCurDxByTime(SliderValue);
                    SpLeft.Width = valueTotalDX;
                }
            }
        }

        private double RightValueMaxDx { get; set; }//滑动点最大值的距离

        public TrendPlaybackSlider()
        {
            // An 8px thumb placed at Canvas.Left = dx spans dx..dx+8 on the canvas.
            SliderEllipse = new Ellipse
            {
                Width = 8,
                Height = 8,
                StrokeThickness = 0
            };

            SpLeft = new Rectangle();
            Sp = new Rectangle();
            SliderCanvas = new Canvas();

            SliderEllipse.SetResourceReference(Shape.FillProperty, BrushKeys.C4);

            var main = new DockPanel { Height = 12 };
            Content = main;

            main.Children.Add(SliderCanvas);

            SliderCanvas.Children.Add(Sp);
            SliderCanvas.Children.Add(SpLeft);
            SpLeft.Height = 4;
            Sp.Height = 2;
            Sp.SetResourceReference(Shape.FillProperty, BrushKeys.Gray6);
            SpLeft.SetResourceReference(Shape.FillProperty, BrushKeys.Blue6);

            Panel.SetZIndex(Sp, 1);
            Panel.SetZIndex(SpLeft, 2);
            Panel.SetZIndex(SliderEllipse, 199);

            SliderCanvas.Children.Add(SliderEllipse);

            // The track and fill start 6px in from the canvas edge, which is why every mouse
            // position has 6 subtracted before conversion.
            Canvas.SetLeft(Sp, 6);
            Canvas.SetTop(Sp, 5);
            Canvas.SetLeft(SpLeft, 6);
            Canvas.SetTop(SpLeft, 4);
            Canvas.SetLeft(SliderEllipse, 0);
            Canvas.SetTop(SliderEllipse, 2);

            SliderCanvas.SizeChanged += (sender, e) =>
            {
                // The track is the canvas width minus 12, so narrower sizes would give it a
                // negative width.
                if (e.NewSize.Width < 12)
                {
                    return;
                }

                Sp.Width = e.NewSize.Width - 12;
                var dx = GetCurDxByTime(SliderValue);
                Canvas.SetLeft(SliderEllipse, dx);
                SpLeft.Width = dx;
                // The drag limit depends on the track width and must be recomputed on every
                // resize.
                RightValueMaxDx = GetCurDxByTime(_rightValueMax);
            };

            // Marking the preview event handled also marks the bubbling MouseDown handled, so the
            // canvas click handler below does not run for a press on the thumb.
            SliderEllipse.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                // Capture keeps move and up events coming to the thumb while the pointer is
                // dragged off it.
                SliderEllipse.CaptureMouse();
                SliderEllipse.Cursor = Cursors.Hand;
                Panel.SetZIndex(SliderEllipse, 99);
                e.Handled = true;

                var dx = e.GetPosition(SliderCanvas).X;
                dx -= 6;
                var time = GetCurTime(dx);
                SliderValue = time;
                SliderMouseDown?.Invoke();
                IsDrag = true;
            };

            SliderCanvas.MouseEnter += (sender, e) =>
            {
                Cursor = Cursors.Hand;
            };

            SliderCanvas.MouseLeave += (sender, e) =>
            {
                Cursor = Cursors.Arrow;
            };

            // A press on the track outside the thumb jumps the value there and raises
            // SliderValueChanged even when the setter did not snap it.
            SliderCanvas.MouseDown += (sender, e) =>
            {
                var dx = e.GetPosition(SliderCanvas).X;
                dx -= 6;
                var time = GetCurTime(dx);
                SliderValue = time;
                SliderValueChanged?.Invoke();
                e.Handled = true;
                SliderCanvasMouseDown?.Invoke();

            };

            SliderEllipse.PreviewMouseMove += (sender, e) =>
            {
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    return;
                }

                var dx = e.GetPosition(SliderCanvas).X;
                dx -= 6;
                // Clamp first to the canvas, then to RightValueMaxDx, so a drag cannot go past the
                // allowed maximum even when the track extends further.
                if (dx < 0)
                {
                    dx = 0;
                }
                else if (dx > SliderCanvas.ActualWidth - 6)
                {
                    dx = SliderCanvas.ActualWidth - 6;
                }

                if (dx > RightValueMaxDx)
                {
                    dx = RightValueMaxDx;
                }

                Canvas.SetLeft(SliderEllipse, dx);

                SliderValue = GetCurTime(dx);
                SliderValueChanged?.Invoke();
            };

            SliderEllipse.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                // Only a release that follows a press on the thumb ends a drag and raises the
                // events.
                if (!IsDrag)
                {
                    return;
                }
                IsDrag = false;
                SliderEllipse.ReleaseMouseCapture();
                SliderValueChanged?.Invoke();
                e.Handled = true;
                SliderMouseUp?.Invoke();
            };

            IsEnabledChanged += TrendPlaybackSlider_IsEnabledChanged;
        }

        /// <summary>
        /// A disabled slider shows the fill and thumb in the track's gray.
        /// </summary>
        private void TrendPlaybackSlider_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsEnabled)
            {
                SpLeft.SetResourceReference(Shape.FillProperty, BrushKeys.Blue6);
                SliderEllipse.SetResourceReference(Shape.FillProperty, BrushKeys.C4);
            }
            else
            {
                SpLeft.SetResourceReference(Shape.FillProperty, BrushKeys.Gray6);
                SliderEllipse.SetResourceReference(Shape.FillProperty, BrushKeys.Gray6);
            }
        }

        private Ellipse SliderEllipse { get; }
        private Rectangle SpLeft { get; }
        private Rectangle Sp { get; }
        private Canvas SliderCanvas { get; }
        private bool IsDrag { get; set; }

        public void SetBackgroundKey(string backgroundKey)
        {
            SliderCanvas.SetResourceReference(Border.BackgroundProperty, backgroundKey);
        }

        /// <summary>
        /// Restores only the 6px origin of the track and fill; the thumb position and SliderValue
        /// are left as they are.
        /// </summary>
        public void Reset()
        {
            Canvas.SetLeft(Sp, 6);
            Canvas.SetLeft(SpLeft, 6);
        }
        private double TotalSeconds { get; set; }
        /// <summary>
        /// TotalSeconds must be set before the bounds, because their setters reposition through
        /// GetCurDxByTime, which divides by it. TimeSpanList must already be set, or the total is
        /// 0.
        /// </summary>
        public void SetTimeRange(DateTime minTime, DateTime maxTime) //设置最大范围，时间内所有分时交易时段上限
        {
            TotalSeconds = GetTotalSeconds(minTime, maxTime);
            LeftValueMin = minTime;
            RightValueMax = maxTime;
        }

        private double GetTotalSeconds(DateTime time1, DateTime time2)
        {
            // Trading seconds between two times, in either order.
            return Math.Abs(GetTimeSecondsToLeft(time1) - GetTimeSecondsToLeft(time2));
        }

        /// <summary>
        /// Trading seconds from the first session's start to time. With sessions 9:30-11:30 and
        /// 13:00-15:00, 13:30 gives 7200 + 1800 = 9000; any time in the gap gives 7200; a time
        /// before the first session gives 0.
        /// </summary>
        private double GetTimeSecondsToLeft(DateTime time)
        {
            double value = 0;
            if (TimeSpanList != null && TimeSpanList.Any())
            {
                foreach (var tts in TimeSpanList)
                {
                    if (time < tts.start)
                    {
                        break;
                    }

                    if (time < tts.stop)
                    {
                        value += (time - tts.start).TotalSeconds;
                        break;
                    }

                    value += (tts.stop - tts.start).TotalSeconds;
                }
            }

            return value;
        }

        /// <summary>
        /// 作传入坐标转时间
        /// </summary>
        private DateTime GetCurTime(double dx)
        {
            var width = Sp.Width;
            // Scales the pixel offset to trading seconds, truncated to whole seconds. Without
            // sessions the result is LeftValueMin plus that many seconds.
            var seconds = (int)(dx / width * TotalSeconds);
            var time = LeftValueMin.AddSeconds(seconds);
            if (TimeSpanList != null && TimeSpanList.Any())
            {
                foreach (var tts in TimeSpanList)
                {
                    // With sessions the seconds are counted from the first session's start,
                    // session by session. For 9000 seconds, 9:30 + 9000 s passes 11:30, so 7200 is
                    // removed and 13:00 + 1800 s gives 13:30. Past the last session, the result is
                    // that session's start plus the remainder.
                    time = tts.start.AddSeconds(seconds);
                    if (time <= tts.stop)
                    {
                        break;
                    }
                    seconds -= (int)(tts.stop - tts.start).TotalSeconds;
                }
            }

            return time;
        }

        /// <summary>
        /// 根据时间获取刻度位置
        /// </summary>
        public double GetCurDxByTime(DateTime time)
        {
            var width = Sp.Width;
            // Times at or before the minimum sit at the track start. Otherwise, e.g. width 300 and
            // TotalSeconds 14400, 13:30 with minimum 9:30 gives 9000 * 300 / 14400 = 187.5 px.
            if (DateTime.Compare(time, LeftValueMin) <= 0)
            {
                return 0;
            }

            return GetTotalSeconds(LeftValueMin, time) * (width / TotalSeconds);
        }

        /// <summary>
        /// 根节点大小改变
        /// </summary>
        private void OnCanvasSizeChange(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width < 12)
            {
                return;
            }
            Sp.Width = e.NewSize.Width - 12;
            var dx = GetCurDxByTime(SliderValue);
            Canvas.SetLeft(SliderEllipse, dx);
            SpLeft.Width = dx;
            RightValueMaxDx = GetCurDxByTime(_rightValueMax);
        }

        private void OnSliderEllipsePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SliderEllipse.CaptureMouse();
            SliderEllipse.Cursor = Cursors.Hand;
            Panel.SetZIndex(SliderEllipse, 99);
            e.Handled = true;

            var dx = e.GetPosition(SliderCanvas).X;
            dx -= 6;
            var time = GetCurTime(dx);
            SliderValue = time;
            SliderMouseDown?.Invoke();
            IsDrag = true;
        }

        private void OnSliderCanvasMouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void OnSliderCanvasMouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void OnSliderCanvasMouseDown(object sender, MouseButtonEventArgs e)
        {
            var dx = e.GetPosition(SliderCanvas).X;
            dx -= 6;
            var time = GetCurTime(dx);
            SliderValue = time;
            SliderValueChanged?.Invoke();
            e.Handled = true;
            SliderCanvasMouseDown?.Invoke();
        }

        private void OnSliderEllipsePreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var dx = e.GetPosition(SliderCanvas).X;
            dx -= 6;
            if (dx < 0)
            {
                dx = 0;
            }
            else if (dx > SliderCanvas.ActualWidth - 6)
            {
                dx = SliderCanvas.ActualWidth - 6;
            }

            if (dx > RightValueMaxDx)
            {
                dx = RightValueMaxDx;
            }


            Canvas.SetLeft(SliderEllipse, dx);

            SliderValue = GetCurTime(dx);
            SliderValueChanged?.Invoke();
        }

        private void OnSliderEllipsePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsDrag)
            {
                return;
            }
            IsDrag = false;
            SliderEllipse.ReleaseMouseCapture();
            SliderValueChanged?.Invoke();
            e.Handled = true;
            SliderMouseUp?.Invoke();
        }
    }
}
