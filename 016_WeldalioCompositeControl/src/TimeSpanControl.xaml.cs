/*
 * Edits a time as three string dependency properties, Hour, Minute and Second, and corrects each
 * one inside OnPropertyChanged as it changes. Out-of-range entries are clamped or carried: a
 * second of 60 or -1 moves the minute up or down, and a minute does the same to the hour. One edit
 * can therefore set off a chain of nested SetValue calls, each re-entering OnPropertyChanged.
 * Writing TimeSpan fills the three strings, while reading it builds a new TimeSpan from them, and
 * the border brush follows keyboard focus.
 */
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 时分秒控件
    /// </summary>
    public partial class TimeSpanControl : UserControl
    {
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TimeSpanControl), new PropertyMetadata(false));
        /// <summary>
        /// Holds the value last written through the TimeSpan setter; once the fields are edited it
        /// can differ from what the TimeSpan getter returns, because the getter reads the strings
        /// instead.
        /// </summary>
        public static readonly DependencyProperty TimeSpanProperty = DependencyProperty.Register("TimeSpan", typeof(TimeSpan), typeof(TimeSpanControl), new PropertyMetadata(TimeSpan.Zero));
        /// <summary>
        /// Strings let a field hold empty or partial input; wherever a field is parsed, an empty or
        /// non-numeric string counts as 0.
        /// </summary>
        public static readonly DependencyProperty HourProperty = DependencyProperty.Register("Hour", typeof(string), typeof(TimeSpanControl), new PropertyMetadata(""));
        public static readonly DependencyProperty MinuteProperty = DependencyProperty.Register("Minute", typeof(string), typeof(TimeSpanControl), new PropertyMetadata(""));
        public static readonly DependencyProperty SecondProperty = DependencyProperty.Register("Second", typeof(string), typeof(TimeSpanControl), new PropertyMetadata(""));
        /// <summary>
        /// 时分秒控件
        /// </summary>
        public TimeSpanControl()
        {
            InitializeComponent();
            // GotFocus and LostFocus bubble, so focus moving into any inner element also switches
            // the border colour.
            GotFocus += TimeSpanPicker_GotFocus;
            LostFocus += TimeSpanPicker_LostFocus;
            // Goes through OnPropertyChanged, which writes the three strings: at 9:05:07 the
            // fields become "9", "05" and "07".
            SetValue(TimeSpanProperty, new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second));
        }

        private void TimeSpanPicker_LostFocus(object sender, RoutedEventArgs e)
        {
            // A resource reference rather than a fixed brush, so the colour changes if the
            // resource under that key is replaced.
            SetResourceReference(BorderBrushProperty, BrushKeys.F3);
        }

        private void TimeSpanPicker_GotFocus(object sender, RoutedEventArgs e)
        {
            SetResourceReference(BorderBrushProperty, BrushKeys.Blue4);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == HourProperty)
            {
                int tempHour;
                // A failed parse leaves tempHour at 0, so empty or non-numeric text is kept as
                // typed and only numbers outside 0 to 23 are corrected.
                int.TryParse(e.NewValue.ToString(), out tempHour);
                // 24 or more is clamped to 23.
                if (tempHour >= 24)
                {
                    // Re-enters this method with "23", which is in range, so the chain stops after
                    // one step; "99" becomes "23" and "-5" becomes "00".
                    SetValue(HourProperty, "23");
                }
                else if (tempHour <= -1)
                {
                    SetValue(HourProperty, "00");
                }

                if (tempHour >= 10)
                {
                    var tabIndex = KeyboardNavigation.GetTabIndex(this);
                    System.Console.WriteLine("KeyboardNavigation Index:" + tabIndex);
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
                    // At hour 0 there is nothing to borrow, so the minute stops at "00"; otherwise
                    // 05:-1 becomes 04:59.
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
                    // A minute of 60 normally carries into the hour, for example 05:60 becomes
                    // 06:00; at hour 23 the minute stays at 59 instead.
                    if (hour >= 23)
                    {
                        SetValue(MinuteProperty, "59");
                    }
                    else
                    {
                        SetValue(MinuteProperty, "00");
                        SetValue(HourProperty, (hour + 1).ToString());
                    }
                }

                if (tempMinute >= 10)
                {
                    var tabIndex = KeyboardNavigation.GetTabIndex(this);
                    System.Console.WriteLine("KeyboardNavigation Index:" + tabIndex);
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
                    // An empty or non-numeric Minute or Hour reads as zero.
                    if (minute > 0 || hour > 0)
                    {
                        // Borrows one minute: 03:10:-1 becomes 03:09:59. When the minute is 0 the
                        // new minute is "-1", and the minute branch then borrows from the hour, so
                        // 01:00:-1 ends as 00:59:59.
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
                    // Carries into the minute, which may carry again: 05:59:60 becomes 05:60:00
                    // and then 06:00:00.
                    SetValue(SecondProperty, "00");
                    SetValue(MinuteProperty, (minute + 1).ToString());
                }

                if (tempSecond >= 10)
                {
                    var tabIndex = KeyboardNavigation.GetTabIndex(this);
                    System.Console.WriteLine("KeyboardNavigation Index:" + tabIndex);
                }
            }
            else if (e.Property == TimeSpanProperty)
            {
                // Only the Hours, Minutes and Seconds components are shown, so whole days are
                // dropped: a span of one day and two hours shows hour "2". Minutes and seconds are
                // padded to two digits, so 7 becomes "07"; the hour is not padded.
                TimeSpan tempSpan = (TimeSpan)e.NewValue;

                string min = (tempSpan.Minutes > 10) ? tempSpan.Minutes.ToString() : tempSpan.Minutes.ToString().PadLeft(2, '0');
                string sec = (tempSpan.Seconds > 10) ? tempSpan.Seconds.ToString() : tempSpan.Seconds.ToString().PadLeft(2, '0');

                SetValue(HourProperty, tempSpan.Hours.ToString());
                SetValue(MinuteProperty, min);
                SetValue(SecondProperty, sec);
            }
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
        public TimeSpan TimeSpan
        {
            get
            {
                int tempHour, tempMinute;
                int tempSecond = 0;
                int.TryParse(Hour, out tempHour);
                int.TryParse(Minute, out tempMinute);
                int.TryParse(Second, out tempSecond);
                // Unparsed fields count as 0, and the TimeSpan constructor folds overflow into
                // larger units, so "1", "75" and "0" read as 02:15:00.
                return new TimeSpan(tempHour, tempMinute, tempSecond);
            }
            set
            {
                // The fields are rewritten only when this value differs from the one the
                // dependency property already holds, since WPF reports no change for an equal
                // value.
                SetValue(TimeSpanProperty, value);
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
    }
}
