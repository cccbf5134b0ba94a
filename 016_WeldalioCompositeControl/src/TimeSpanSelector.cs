/*
 * Places a TimeSpanPicker beside a bordered column of small up and down buttons, and exposes the
 * picker's time as integer Hour, Minute and Second properties. Each setter takes the picker's
 * current time, replaces one component and writes the result back through the picker's TimeSpan
 * setter, which pads the fields and may raise TimeChanged. The selector starts at the current time
 * of day.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.CompositeControl
{
    public class TimeSpanSelector : DockPanel
    {
        /// <summary>
        /// 小时
        /// </summary>
        public int Hour
        {
            // Reads the component from the time parsed out of the picker's fields, so an empty
            // field reads as 0.
            get { return timeSpanPicker.TimeSpan.Hours; }
            // The TimeSpan constructor normalises the result, and the picker keeps only the hour
            // component, so setting 25 gives a one-day span whose hour shows as "01".
            set { var t = timeSpanPicker.TimeSpan; timeSpanPicker.TimeSpan = new TimeSpan(value, t.Minutes, t.Seconds); }
        }
        /// <summary>
        /// 分钟
        /// </summary>
        public int Minute
        {
            get { return timeSpanPicker.TimeSpan.Minutes; }
            // Out-of-range values carry: Minute = 75 at 10:00:00 gives 11:15:00.
            set { var t = timeSpanPicker.TimeSpan; timeSpanPicker.TimeSpan = new TimeSpan(t.Hours, value, t.Seconds); }
        }
        /// <summary>
        /// 秒
        /// </summary>
        public int Second
        {
            get { return timeSpanPicker.TimeSpan.Seconds; }
            // Second = -1 at 10:00:00 gives 09:59:59.
            set { var t = timeSpanPicker.TimeSpan; timeSpanPicker.TimeSpan = new TimeSpan(t.Hours, t.Minutes, value); }
        }

        /// <summary>
        /// Shows the default time, 00:00:00, in place of the current time it starts with.
        /// </summary>
        public void SetDefultText()
        {
            timeSpanPicker.TimeSpan = TimeSpan.Zero;
        }

        /// <summary>
        /// Created by the field initializer, so it already exists when the constructor adds it to
        /// the panel.
        /// </summary>
        private TimeSpanPicker timeSpanPicker = new TimeSpanPicker();
        /// <summary>
        /// 时分秒选取控件
        /// </summary>
        public TimeSpanSelector()
        {
            this.AddChildFLight(timeSpanPicker, Dock.Left);

            DockPanel buttonDp = new DockPanel();

            FlightTransparentButton buttonUp = MakeTransparentButton(true);
            FlightTransparentButton buttonDown = MakeTransparentButton(false);

            // Thickness (0,1,1,1) draws only the top, right and bottom edges, leaving the side
            // next to the picker open.
            Border upAndDownBorder = new Border() { BorderThickness = new Thickness(0, 1, 1, 1) };
            // F3 is the same key the picker uses for its unfocused border.
            upAndDownBorder.SetBorderBrushKey(BrushKeys.F3);
            buttonDp.AddChildFLight(buttonUp, Dock.Top);
            buttonDp.AddChildFLight(buttonDown, Dock.Bottom);
            upAndDownBorder.Child = buttonDp;
            this.AddChildFLight(upAndDownBorder, Dock.Right);

            // The picker's setter writes each field padded to two digits.
            timeSpanPicker.TimeSpan = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
        }
        /// <summary>
        /// 创建上下翻页按钮
        /// </summary>
        /// <param name="isUp">是否为向上翻页按钮</param>
        private FlightTransparentButton MakeTransparentButton(bool isUp)
        {

            // A 20 by 10 button whose content is a 19 by 9 label holding an 8 by 4 icon; stacked,
            // the two buttons form a column 20 units high.
            FlightTransparentButton fb = new FlightTransparentButton
            {
                Width = 20,
                Height = 10,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                FontSize = 10,
            };

            // isUp chooses which of the two names the icon is built from.
            WeldalioIcon upAndDownIcon = new WeldalioIcon(isUp ? "DrawingGroup.Up" : "DrawingGroup.Down")
            {
                Width = 8,
                Height = 4,
            };

            Label upAndDownLab = new Label
            {
                Width = 19,
                Height = 9,
                Content = upAndDownIcon,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };

            fb.Content = upAndDownLab;
            if (isUp)
            {
                fb.Click += ButtonUp_Click;
            }
            else
            {
                fb.Click += ButtonDown_Click;
            }
            return fb;
        }

        private void ButtonUp_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ButtonDown_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
