/*
 * Code-behind for a date picker restricted to trading days. The owning widget passes in the
 * trading-day list and display range through SetDatePicker. Every non-trading day in the range is
 * blacked out, and the picker selection is reset only at specific moments. Previous/next buttons
 * step through the DateTimes list by index. Every new selection is published as a DateTime? on the
 * shared event aggregator and stored in a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    /// <summary>
    /// TradeDayCalendar.xaml 的交互逻辑
    /// </summary>
    public partial class TradeDayCalendar : UserControl
    {
        /// <summary>
        /// 上一刷新时间picker选中对应的日期
        /// </summary>
        DateTime _nowDatePickerSelect;

        /// <summary>
        /// Static, so all calendar instances share it; it holds the last date published by
        /// SelectDateChanged and starts as DateTime.MinValue rather than null.
        /// </summary>
        public static DateTime? DatePickerSelectDate = default(DateTime);

        /// <summary>
        /// Set to the server time at construction and after each selection change; SetDatePicker
        /// compares it with the refresh time to detect when the 09:15 mark has been passed.
        /// </summary>
        public DateTime DateSelect;
        public DateTime CurrentTime => DataCenter.Current.ServerTimeV2;

        /// <summary>
        /// Ordered trading days; the buttons and the selection handler locate the selected date in
        /// it with IndexOf, which needs an exact match including the time of day.
        /// </summary>
        public List<DateTime> DateTimes = new List<DateTime>();


        public TradeDayCalendar()
        {
            InitializeComponent();
            DateSelect = new DateTime(CurrentTime.Ticks);
            TradeDatePicker.FirstDayOfWeek = DayOfWeek.Sunday;


        }

        /// <summary>
        /// Moves to the trading day before the selected one; e.g. with [a, b, c] and b selected,
        /// index 1 selects a, while a selection at index 0 or one not in the list does nothing.
        /// </summary>
        private void OnTextButtonPreviousDayClick(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (TradeDatePicker.SelectedDate.HasValue)
                {
                    var selectDate = TradeDatePicker.SelectedDate.Value;
                    int index = DateTimes.IndexOf(selectDate);

                    // Index -1 (date not in the list) and index 0 are both excluded here.
                    if (index >= 1)
                    {
                        var PreviousDayDate = DateTimes[index - 1];

                        TradeDatePicker.SelectedDate = PreviousDayDate;
                        TradeDatePicker.DisplayDate = PreviousDayDate;
                    }

                }


            });
        }

        /// <summary>
        /// Moves to the next trading day; with [a, b, c] and b selected it selects c, and does
        /// nothing when the selection is last or not in the list.
        /// </summary>
        private void OnTextButtonNextDayClick(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (TradeDatePicker.SelectedDate.HasValue)
                {
                    var selectDate = TradeDatePicker.SelectedDate.Value;
                    int index = DateTimes.IndexOf(selectDate);

                    if (index >= 0 && index < DateTimes.Count - 1)
                    {
                        var nextDayDate = DateTimes[index + 1];

                        TradeDatePicker.SelectedDate = nextDayDate;
                        TradeDatePicker.DisplayDate = nextDayDate;
                    }
                }
            });
        }

        /// <summary>
        /// Updates button state and publishes the new selection, skipping a repeat of the last
        /// handled date so a re-selection does not publish twice.
        /// </summary>
        private void SelectDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DatePicker datePicker = (DatePicker)sender;
            if (datePicker.SelectedDate.HasValue)
            {
                var selectDate = TradeDatePicker.SelectedDate.Value;

                // MinValue stands for "nothing handled yet", so the first selection always goes
                // through.
                if (_nowDatePickerSelect != DateTime.MinValue && _nowDatePickerSelect == selectDate)
                {
                    return;
                }

                _nowDatePickerSelect = new DateTime(selectDate.Ticks);

                int index = DateTimes.IndexOf(selectDate);

                // With three dates, index 2 disables Next and index 0 disables Previous; a date
                // not in the list (index -1) leaves both enabled.
                NextDayButton.IsEnabled = index != (DateTimes.Count - 1);//根据选择的日期判断
                PreviousDayButton.IsEnabled = index != 0;

                DateTime? tempDateTime = datePicker.SelectedDate;

                DatePickerSelectDate = tempDateTime;

                // Subscribers to PubSubEvent<DateTime?> receive the date the user is now viewing.
                AggregatorInstance.EventAggregator.GetEvent<PubSubEvent<DateTime?>>().Publish(tempDateTime);
            }

            // Runs even when the selection was cleared.
            DateSelect = CurrentTime;

        }
        /// <summary>
        /// With no trading days loaded, the picker is disabled and the click is swallowed;
        /// SetDatePicker re-enables it when it rebuilds the blackouts.
        /// </summary>
        private void OnDatePickerClick(object sender, MouseButtonEventArgs e)
        {
            if (DateTimes == null || DateTimes.Count <= 0)
            {
                TradeDatePicker.IsEnabled = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// 设置日期选择器
        /// </summary>
        /// <param name="selectDate">当前日期框的日期</param>
        /// <param name="startDateTime">起始日期</param>
        /// <param name="endDateTime">截至日期</param>
        /// <param name="previousDateTimes">上一次的时间选择组</param>
        /// <param name="nowDateTimes">服务器交易日</param>
        /// <param name="isFirstEnter">是否第一次进入widget</param>
        /// <param name="RefreshTime">刷新时间</param>
        public void SetDatePicker(DateTime selectDate, DateTime startDateTime, DateTime endDateTime, List<DateTime> previousDateTimes, List<DateTime> nowDateTimes, bool isFirstEnter, DateTime RefreshTime)
        {
            // Blackouts are rebuilt only on the first load or when the new list ends on a later
            // trading day than the previous one; this reads nowDateTimes.Last(), so the list must
            // not be empty.
            if (previousDateTimes == null || previousDateTimes.Count <= 0 || previousDateTimes.Last() < nowDateTimes.Last())
            {
                this.Dispatcher.Invoke(() =>
                {
                    TradeDatePicker.BlackoutDates.Clear();
                    TradeDatePicker.IsEnabled = true;

                    // 遍历日期范围
                    for (var date = startDateTime; date <= endDateTime; date = date.AddDays(1))
                    {
                        // Every calendar day in the range that is not in the trading-day list gets
                        // blacked out; Contains needs the list entries to be midnight dates.
                        if (!nowDateTimes.Contains(date))
                            TradeDatePicker.BlackoutDates.Add(new CalendarDateRange(date));
                    }
                });
            }

            // Stored before the selected date is set, so the selection and click handlers work
            // against the new list from here on.
            DateTimes = nowDateTimes;

            // The selection is reset on first entry, when there was no previous list, or when the
            // last selection was made at or before the refresh time and the server clock has since
            // passed it.
            if (((previousDateTimes == null || previousDateTimes.Count <= 0) || (DateSelect <= RefreshTime && CurrentTime > RefreshTime)) || isFirstEnter)
            {
                isFirstEnter = false;

                this.Dispatcher.Invoke(() =>
                {
                    TradeDatePicker.SelectedDate = selectDate;
                    TradeDatePicker.DisplayDateEnd = endDateTime;
                    TradeDatePicker.DisplayDateStart = startDateTime;
                });
            }
        }
    }
}
