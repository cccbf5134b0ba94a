/*
 * Keeps a set of blackout date ranges on a DatePicker through an attached property. Setting the
 * property from XAML or through SetRegisterBlackoutDates raises OnRegisterCommandBindingChanged.
 * That callback replaces the picker's own BlackoutDates with a copy of the new ranges, leaving out
 * any range that holds the selected date and any item that is already present. An error during the
 * copy is logged through ToolSet.Current.Logger and goes no further.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Controls;


namespace Weldalio.DrawLineLib
{
    public class AttachedProperties : DependencyObject
    {
        /// <summary>
        /// The default is null. The callback runs only when the value changes, so setting the same
        /// collection instance again does not rebuild the picker's ranges.
        /// </summary>
        public static readonly DependencyProperty RegisterBlackoutDatesProperty =
            DependencyProperty.RegisterAttached("RegisterBlackoutDates", typeof(CalendarBlackoutDatesCollection), typeof(AttachedProperties),
                new PropertyMetadata(null, new PropertyChangedCallback(OnRegisterCommandBindingChanged)));

        /// <summary>
        /// A null element is ignored without an error.
        /// </summary>
        public static void SetRegisterBlackoutDates(UIElement element, CalendarBlackoutDatesCollection value)
        {
            if (element != null)
            {
                element.SetValue(RegisterBlackoutDatesProperty, value);
            }
        }

        /// <summary>
        /// Returns null for a null element, and also when the property was never set.
        /// </summary>
        public static CalendarBlackoutDatesCollection GetRegisterBlackoutDates(UIElement element)
        {
            if (element == null)
            {
                return null;
            }

            return (CalendarBlackoutDatesCollection)element.GetValue(RegisterBlackoutDatesProperty);
        }

        private static void OnRegisterCommandBindingChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
#pragma warning disable S2486 // Generic exceptions should not be ignored
            try
            {
                // On any element that is not a DatePicker, the value is stored and nothing else
                // happens.
                var picker = sender as DatePicker;
                if (picker != null)
                {
                    var blackDate = e.NewValue as CalendarBlackoutDatesCollection;
                    // A null new value leaves the picker's current blackout dates in place,
                    // because the Clear below is skipped too.
                    if (blackDate != null)
                    {
                        // Cleared first so that ranges from the previous value do not stay on the
                        // picker.
                        picker.BlackoutDates.Clear();
                        foreach (CalendarDateRange item in blackDate)
                        {
                            // The calendar rejects a blackout range that covers its selected date,
                            // so such a range is skipped. Both ends count: with the 5th selected,
                            // a range from the 1st to the 10th passes both Compare checks (5 ≥ 1
                            // and 5 ≤ 10) and is not added.
                            if (picker.SelectedDate != null && DateTime.Compare((DateTime)picker.SelectedDate, item.Start) >= 0 && DateTime.Compare((DateTime)picker.SelectedDate, item.End) <= 0)
                            {
                                continue;
                            }

                            // An item that is already in the collection is not added a second
                            // time.
                            if (!picker.BlackoutDates.Contains(item))
                            {
                                picker.BlackoutDates.Add(item);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, so ranges added before the failure stay on the
                // picker.
                ToolSet.Current.Logger?.Error("BlackoutDates of AttachedProperties  selected error:" + ex.Message + " " + ex.StackTrace);
            }
#pragma warning restore S2486 // Generic exceptions should not be ignored
        }
    }
}
