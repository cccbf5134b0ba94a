/*
 * A templated control that edits a time as three string dependency properties, Hour, Minute and
 * Second, clamping and carrying out-of-range fields as each one changes. After the corrections,
 * every property change builds the time from the three strings and raises TimeChanged if it
 * differs from the last value reported. Writing TimeSpan sets the strings one at a time, so
 * listeners can see intermediate times. The border can optionally follow keyboard focus.
 */
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl
{
    public class TimeSpanPicker : Control
    {
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TimeSpanPicker), new PropertyMetadata(false));
        public static readonly DependencyProperty HourProperty = DependencyProperty.Register("Hour", typeof(string), typeof(TimeSpanPicker), new PropertyMetadata(""));
        public static readonly DependencyProperty MinuteProperty = DependencyProperty.Register("Minute", typeof(string), typeof(TimeSpanPicker), new PropertyMetadata(""));
        public static readonly DependencyProperty SecondProperty = DependencyProperty.Register("Second", typeof(string), typeof(TimeSpanPicker), new PropertyMetadata(""));

        static TimeSpanPicker()
        {
            // Points WPF at the default style keyed by TimeSpanPicker, which is where this
            // control's template comes from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpanPicker),
                 new FrameworkPropertyMetadata(typeof(TimeSpanPicker)));
        }

        public event Action<TimeSpan> TimeChanged;
        /// <summary>
        /// The time last passed to TimeChanged. Starting at zero means that empty fields, which
        /// read as 00:00:00, do not raise the event.
        /// </summary>
        private TimeSpan lastTimeSpan = TimeSpan.Zero;
        public TimeSpanPicker() : this(true)
        {
        }

        /// <summary>
        /// focusBorder: whether the border takes the focus colour while the picker has the focus.
        /// </summary>
        public TimeSpanPicker(bool focusBorder)
        {
            // With false no focus handlers are attached, so the border keeps the brush the style
            // gives it.
            if (focusBorder)
            {
                GotFocus += TimeSpanPicker_GotFocus;
                LostFocus += TimeSpanPicker_LostFocus;
            }
        }

        private void TimeSpanPicker_LostFocus(object sender, RoutedEventArgs e)
        {
            SetResourceReference(BorderBrushProperty, BrushKeys.F3);
        }

        private void TimeSpanPicker_GotFocus(object sender, RoutedEventArgs e)
        {
            SetResourceReference(BorderBrushProperty, BrushKeys.Blue4);
        }

        /// <summary>
        /// 是否只读
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        /// <summary>
        /// 时间
        /// </summary>
        public virtual TimeSpan TimeSpan
        {
            get
            {
                int tempHour, tempMinute;
                int tempSecond = 0;
                int.TryParse(Hour, out tempHour);
                int.TryParse(Minute, out tempMinute);
                int.TryParse(Second, out tempSecond);
                // Unparsed fields count as 0, and the constructor folds overflow upward: "1",
                // "75", "0" read as 02:15:00.
                return new TimeSpan(tempHour, tempMinute, tempSecond);
            }
            set
            {
                var ts = value;

                // Pads each component to two digits, so 9:05:07 becomes "09", "05", "07", and
                // whole days are dropped. Each SetValue runs OnPropertyChanged, so going from
                // 00:00:00 to 10:20:30 raises TimeChanged three times, with 10:00:00, 10:20:00 and
                // 10:20:30.
                SetValue(HourProperty, ts.Hours.ToString().PadLeft(2, '0'));
                SetValue(MinuteProperty, ts.Minutes.ToString().PadLeft(2, '0'));
                SetValue(SecondProperty, ts.Seconds.ToString().PadLeft(2, '0'));
            }
        }
        /// <summary>
        /// 小时
        /// </summary>
        public string Hour
        {
            get { return (string)GetValue(HourProperty); }
            set { SetValue(HourProperty, value); }
        }
        /// <summary>
        /// 分钟
        /// </summary>
        public string Minute
        {
            get { return (string)GetValue(MinuteProperty); }
            set { SetValue(MinuteProperty, value); }
        }
        /// <summary>
        /// 秒
        /// </summary>
        public string Second
        {
            get { return (string)GetValue(SecondProperty); }
            set { SetValue(SecondProperty, value); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == HourProperty)
            {
                int tempHour;
                int.TryParse(e.NewValue.ToString(), out tempHour);
                // Any hour of 24 or more is clamped to 23.
                if (tempHour >= 24)
                {
                    // Re-enters this method with "23", and that inner call reports the corrected
                    // time; back here the time then equals lastTimeSpan, so TimeChanged is not
                    // raised twice.
                    SetValue(HourProperty, "23");
                }
                else if (tempHour <= -1)
                {
                    SetValue(HourProperty, "00");
                }
            }
            else if (e.Property == MinuteProperty)
            {
                int tempMinute;
                int.TryParse(e.NewValue.ToString(), out tempMinute);

                int hour;
                int.TryParse(Hour, out hour);
                if (tempMinute <= -1)
                {
                    // With no hour to borrow, the minute stops at "00"; otherwise 05:-1 becomes
                    // 04:59.
                    if (hour == 0)
                    {
                        SetValue(MinuteProperty, "00");
                    }
                    else
                    {
                        SetValue(MinuteProperty, "59");
                        SetValue(HourProperty, (hour - 1).ToString());
                    }
                }
                else if (tempMinute == 60)
                {
                    // Only at exactly hour 23 does the minute stop at 59; otherwise 05:60 becomes
                    // 06:00.
                    if (hour == 23)
                    {
                        SetValue(MinuteProperty, "59");
                    }
                    else
                    {
                        SetValue(MinuteProperty, "00");
                        SetValue(HourProperty, (hour + 1).ToString());
                    }
                }
            }
            else if (e.Property == SecondProperty)
            {
                int tempSecond;
                int.TryParse(e.NewValue.ToString(), out tempSecond);

                int minute, hour;
                int.TryParse(Minute, out minute);
                int.TryParse(Hour, out hour);
                if (tempSecond <= -1)
                {
                    // An empty or non-numeric Minute or Hour counts as zero.
                    if (minute > 0 || hour > 0)
                    {
                        // When the minute is 0 but the hour is not, the minute becomes "-1" and
                        // the minute branch borrows an hour, so 01:00:-1 ends as 00:59:59.
                        SetValue(SecondProperty, "59");
                        SetValue(MinuteProperty, (minute - 1).ToString());
                    }
                    else
                    {
                        SetValue(SecondProperty, "00");
                    }
                }
                else if (tempSecond == 60)
                {
                    // 05:59:60 carries twice and ends as 06:00:00.
                    SetValue(SecondProperty, "00");
                    SetValue(MinuteProperty, (minute + 1).ToString());
                }
            }

            // This runs for every property change, including IsReadOnly and style changes. The
            // event fires only when the time differs from the value last reported.
            if (TimeSpan != lastTimeSpan)
            {
                // Updated before the event is raised, so a handler that changes the time again is
                // compared with the newly reported value.
                lastTimeSpan = TimeSpan;

                if(null != TimeChanged)
                    TimeChanged(TimeSpan);
            }
        }
    }
}
