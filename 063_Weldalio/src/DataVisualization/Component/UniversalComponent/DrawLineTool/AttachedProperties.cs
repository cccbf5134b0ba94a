/*
 * Defines an attached property that carries a CalendarBlackoutDatesCollection and, when it changes
 * on a DatePicker, copies those ranges into the picker's own BlackoutDates. The static setter and
 * getter go through SetValue and GetValue, so assigning the property in XAML or code is what fires
 * the change callback that does the copying. Failures inside the callback are logged and reported
 * to the APM center rather than thrown.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class AttachedProperties : DependencyObject
    {

        /// <summary>
        /// The property defaults to null; a null or non-collection new value makes the callback do
        /// nothing, so the picker keeps whatever blackout ranges it already had.
        /// </summary>
        public static readonly DependencyProperty RegisterBlackoutDatesProperty =
                DependencyProperty.RegisterAttached("RegisterBlackoutDates", typeof(CalendarBlackoutDatesCollection), typeof(AttachedProperties), new PropertyMetadata(null, new PropertyChangedCallback(OnRegisterCommandBindingChanged)));

        /// <summary>
        /// 设置选择禁用日期
        /// </summary>
        public static void SetRegisterBlackoutDates(UIElement element, CalendarBlackoutDatesCollection value)
        {
            // A null element is ignored silently, and the getter returns null for one.
            if (element != null)
            {
                element.SetValue(RegisterBlackoutDatesProperty, value);
            }
        }

        /// <summary>
        /// 获取选择禁用日期
        /// </summary>
        public static CalendarBlackoutDatesCollection GetRegisterBlackoutDates(UIElement element)
        {
            if (element != null)
                return (CalendarBlackoutDatesCollection)element.GetValue(RegisterBlackoutDatesProperty);
            else
                return null;
        }


        /// <summary>
        /// 选择禁用日期
        /// </summary>
        private static void OnRegisterCommandBindingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Elements other than DatePicker can hold the value, but it has no effect on them.
                DatePicker datePicker = sender as DatePicker;
                if (datePicker != null)
                {
                    CalendarBlackoutDatesCollection datetimes = e.NewValue as CalendarBlackoutDatesCollection;
                    if (datetimes != null)
                    {
                        // Clearing first makes the picker's ranges mirror the new collection
                        // instead of piling up across changes.
                        datePicker.BlackoutDates.Clear();

                        foreach (CalendarDateRange date in datetimes)
                        {
                            // Both ends are compared inclusively, so a range whose Start or End
                            // equals the selected date is skipped too; the calendar does not
                            // accept blacking out its current selection.
                            if (datePicker.SelectedDate != null && (DateTime.Compare(datePicker.SelectedDate.Value, date.Start) >= 0 && DateTime.Compare(datePicker.SelectedDate.Value, date.End) <= 0))
                            {
                                continue;
                            }

                            if (!datePicker.BlackoutDates.Contains(date))//重复的日期会导致死循环问题
                                datePicker.BlackoutDates.Add(date);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                Logger.Error("不可选日期附加出错，错误：" + ex.ToString());
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "AttachedProperties", Business = "OnRegisterCommandBindingChanged" }, ex);
            }
        }
    }
}
