/*
 * Attaches a collection of date ranges to a DatePicker and copies them into the picker's own
 * BlackoutDates whenever the attached value changes. The change callback clears the picker's
 * existing ranges. It then adds each incoming range that neither covers the currently selected
 * date nor is already present. Any exception is written to the log instead of being thrown. The
 * static Get/Set pair reads and writes the attached value on any UIElement, and does nothing for a
 * null element.
 */
using Weldalio.Util;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class AttachedProperties : DependencyObject
    {
        #region RegisterBlackoutDates

        /// <summary>
        /// The default is null, and the callback acts only on a non-null collection, so clearing
        /// the value leaves the picker's current blackout dates in place.
        /// </summary>
        public static readonly DependencyProperty RegisterBlackoutDatesProperty = DependencyProperty.RegisterAttached("RegisterBlackoutDates", typeof(CalendarBlackoutDatesCollection), typeof(AttachedProperties), new PropertyMetadata(null, RegisterBlackoutDatesChanged));

        private static void RegisterBlackoutDatesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Senders that are not DatePickers are ignored, so attaching the property
                // elsewhere only stores the value.
                var datePicker = sender as DatePicker;
                if (datePicker != null)
                {
                    var source = e.NewValue as CalendarBlackoutDatesCollection;
                    if (source != null)
                    {
                        datePicker.BlackoutDates.Clear();
                        foreach (var item in source)
                        {
                            // A range that contains the selected date is skipped because a
                            // calendar refuses a blackout range covering its selected date. For
                            // example, with the 5th selected, a 3rd–7th range is dropped while a
                            // 9th–9th range is kept.
                            if (datePicker.SelectedDate != null && DateTime.Compare((DateTime)datePicker.SelectedDate, item.Start) >= 0 && DateTime.Compare((DateTime)datePicker.SelectedDate, item.End) <= 0)
                            {
                                continue;
                            }

                            // The Contains check skips a range that is already in the picker's
                            // collection.
                            if (!datePicker.BlackoutDates.Contains(item))
                                datePicker.BlackoutDates.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("不可选日期附加出错，错误：" + ex.ToString());
            }
        }

        public static void SetRegisterBlackoutDates(UIElement element, CalendarBlackoutDatesCollection value)
        {
            element?.SetValue(RegisterBlackoutDatesProperty, value);
        }

        public static CalendarBlackoutDatesCollection GetRegisterBlackoutDates(UIElement element)
        {
            return element?.GetValue(RegisterBlackoutDatesProperty) as CalendarBlackoutDatesCollection;
        }

        #endregion
    }
}
