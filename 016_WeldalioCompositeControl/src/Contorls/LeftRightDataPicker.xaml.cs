/*
 * Places a date picker between two arrow icons that step the selected date back or forward one
 * day, and blacks out every day after today. Each arrow handler computes the shifted date and
 * drops it if it falls inside any blackout range.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl.Contorls
{
    /// <summary>
    /// LeftRightDataPicker.xaml 的交互逻辑
    /// </summary>
    public partial class LeftRightDataPicker : UserControl
    {
        public LeftRightDataPicker()
        {
            InitializeComponent();
            LeftArrowIcon.MouseLeftButtonDown += LeftArrowIcon_MouseLeftButtonDown;
            RightArrowIcon.MouseLeftButtonDown += RightArrowIcon_MouseLeftButtonDown;
            // The range begins tomorrow at midnight, so today stays selectable. For example, with
            // today selected, the right arrow yields tomorrow, which lands here and is ignored.
            CenterDatePicker.BlackoutDates.Add(new CalendarDateRange(DateTime.Today.AddDays(1), DateTime.MaxValue));//控制日期不能大于今天
        }

        private void LeftArrowIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // With no selection this stays null. Lifted comparisons with null are false, so the
            // selection is simply set to null again.
            DateTime? newSelectedDate = CenterDatePicker.SelectedDate?.AddDays(-1);

            foreach (CalendarDateRange dateRange in CenterDatePicker.BlackoutDates)
            {
                if (newSelectedDate >= dateRange.Start && newSelectedDate <= dateRange.End)
                {
                    return;//在这个区间不用处理
                }
            }

            CenterDatePicker.SelectedDate = newSelectedDate;
        }

        private void RightArrowIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DateTime? newSelectedDate = CenterDatePicker.SelectedDate?.AddDays(1);

            // Both range ends are inclusive, so a date equal to Start or End is rejected.
            foreach (CalendarDateRange dateRange in CenterDatePicker.BlackoutDates)
            {
                if (newSelectedDate >= dateRange.Start && newSelectedDate <= dateRange.End)
                {
                    return;//在这个区间不用处理
                }
            }

            CenterDatePicker.SelectedDate = newSelectedDate;
        }
    }
}
