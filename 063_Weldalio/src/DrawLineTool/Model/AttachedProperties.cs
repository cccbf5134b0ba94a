/*
 * Defines an attached property that carries a CalendarBlackoutDatesCollection. When the property
 * changes on a DatePicker, its ranges are copied into that picker's own BlackoutDates.
 * KeyPointSettingModel builds a fresh collection of this type in its AllDateTimes setter and
 * announces it through PropertyChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Util;

namespace Weldalio.DrawLineTool.Model
{
    /// <summary>
    /// 附加属性
    /// </summary>
    public class AttachedProperties : DependencyObject
    {
        /// <summary>
        /// 注册附加属性
        /// </summary>
        public static readonly DependencyProperty RegisterBlackoutDatesProperty =
           DependencyProperty.RegisterAttached("RegisterBlackoutDates", typeof(CalendarBlackoutDatesCollection), typeof(AttachedProperties), new PropertyMetadata(null, OnRegisterCommandBindingChanged));

        /// <summary>
        /// 设置注册不可用的日期
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value">不可用的日期集合</param>
        public static void SetRegisterBlackoutDates(UIElement element, CalendarBlackoutDatesCollection value)
        {
            // A null element is ignored here, and the getter returns null for one.
            if (element != null) element.SetValue(RegisterBlackoutDatesProperty, value);
        }

        /// <summary>
        /// 获取注册不可用的日期
        /// </summary>
        /// <param name="element"></param>
        /// <returns>不可用的日期集合</returns>
        public static CalendarBlackoutDatesCollection GetRegisterBlackoutDates(UIElement element)
        {
            return element == null ? null : (CalendarBlackoutDatesCollection)element.GetValue(RegisterBlackoutDatesProperty);
        }

        /// <summary>
        /// 附加属性变更时刷新 DatePicker 的不可用日期
        /// </summary>
        /// <param name="sender">绑定的依赖对象</param>
        /// <param name="e"></param>
        private static void OnRegisterCommandBindingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Any exception from the copy is logged, not rethrown, so a failed update leaves the
            // picker with whatever ranges were added before the failure.
            try
            {
                DatePicker picker = sender as DatePicker;
                if (picker != null)
                {
                    // A null value, or any target other than a DatePicker, leaves the picker's
                    // current blackout ranges untouched. The callback runs only when a different
                    // value is set, so refilling the same collection instance would not reach
                    // here.
                    if (e.NewValue is CalendarBlackoutDatesCollection blackoutDates)
                    {
                        picker.BlackoutDates.Clear();
                        foreach (CalendarDateRange itemDate in blackoutDates)
                        {
                            //去除当前选中日期
                            if (picker.SelectedDate.HasValue && picker.SelectedDate.Value >= itemDate.Start && picker.SelectedDate.Value <= itemDate.End)
                            {
                                // A range containing the picker's selected date is left out, so
                                // that date stays selectable.
                                continue;
                            }
                            //避免出现重复
                            if (!picker.BlackoutDates.Contains(itemDate))
                            {
                                picker.BlackoutDates.Add(itemDate);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "OnRegisterCommandBindingChanged.AttachedProperties");
            }

        }

    }
}
