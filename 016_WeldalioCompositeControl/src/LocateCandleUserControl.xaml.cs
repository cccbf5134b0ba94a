/*
 * Lets the user pick a start and an end date, with times for intraday periods, and returns them
 * through StartDateTime, EndDateTime and Result before closing its host Window. Dates from two
 * days ahead onward are blacked out. Time pickers are hidden for over-day periods and otherwise
 * stay disabled until a date is chosen, at which point minute periods enable them at 00:00:00.
 * Date picker watermarks are looked up in the picker templates on load and hidden once a date is
 * picked. The all-charts checkbox is read from ChartShowConfig and, on confirm, written back to
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Flight.Base;
using Jalsavan.Sdk;
using Weldalio.Sdk;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// LocateCandleUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class LocateCandleUserControl : UserControl
    {
        public LocateCandleUserControl(Period period)
        {
            // _period is stored first because the handlers wired below read it.
            _period = period;
            InitializeComponent();
            this.chkAllChart.IsChecked = AppService.ConfigAccessor.Get<ChartShowConfig>().IsLocateAllCandleTime;
            this.Loaded += LocateCandleUserControl_Loaded;
            timeStart.SetDefultText();
            timeEnd.SetDefultText();
            // Blacks out every date from two days after the current moment onward, so neither
            // picker can select dates further ahead.
            dateStart.BlackoutDates.Add(
                new System.Windows.Controls.CalendarDateRange(DateTime.Now.AddDays(2), DateTime.MaxValue)
            );
            dateEnd.BlackoutDates.Add(
                new System.Windows.Controls.CalendarDateRange(DateTime.Now.AddDays(2), DateTime.MaxValue)
            );
            dateStart.SelectedDateChanged += DateStart_SelectedDateChanged;
            dateStart.Loaded += DateStart_Loaded;
            dateEnd.SelectedDateChanged += DateEnd_SelectedDateChanged;
            dateEnd.Loaded += DateEnd_Loaded;
        }


        #region TextBox水印

        /// <summary>
        /// The watermark TextBlock lives inside the picker's DatePickerTextBox template, which
        /// exists only once the picker is loaded. That is why it is looked up here and kept in
        /// txtStartWater.
        /// </summary>
        private void DateStart_Loaded(object sender, RoutedEventArgs e)
        {
            DatePickerTextBox datePickerTextBox = dateStart.GetFirstVisualChild<DatePickerTextBox>();
            if (datePickerTextBox == null) return;

            txtStartWater = datePickerTextBox.Template.FindName("waterMark", datePickerTextBox) as TextBlock;

            if (txtStartWater != null)
            {
                if (dateStart.SelectedDate == null)
                {
                    txtStartWater.Visibility = Visibility.Visible;
                }
            }
            btnOk.Width = 58;
        }
        private void DateStart_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first date picked for a minute period enables the start time and resets it to
            // 00:00:00. Later date changes leave an already enabled time untouched.
            if (_period.IsMinute && !timeStart.IsEnabled)
            {
                timeStart.IsEnabled = true;
                timeStart.Hour = 0;
                timeStart.Minute = 0;
                timeStart.Second = 0;
            }

            if (_period.IsMinute && !timeStart.IsEnabled)
            {
                timeStart.IsEnabled = true;
            }
            // txtStartWater stays null if the template lookup failed, and then the watermark is
            // left alone.
            if (txtStartWater != null && txtStartWater.Visibility == Visibility.Visible)
            {
                txtStartWater.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        private void LocateCandleUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Over-day periods need no time of day, so both time pickers are hidden. For other
            // periods they start disabled, and only the date handlers enable them, and only for
            // minute periods.
            if (_period.IsOverDay)
            {
                this.timeStart.Visibility = Visibility.Collapsed;
                this.timeEnd.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.timeStart.IsEnabled = false;
                this.timeEnd.IsEnabled = false;
            }
        }

        private void DateEnd_Loaded(object sender, RoutedEventArgs e)
        {
            DatePickerTextBox datePickerTextBox = dateEnd.GetFirstVisualChild<DatePickerTextBox>();
            if (datePickerTextBox == null) return;

            txtEndWater = datePickerTextBox.Template.FindName("waterMark", datePickerTextBox) as TextBlock;

            if (txtEndWater != null)
            {
                if (dateEnd.SelectedDate == null)
                {
                    txtEndWater.Visibility = Visibility.Visible;
                }
            }
        }

        TextBlock txtEndWater = null;
        TextBlock txtStartWater = null;
        /// <summary>
        /// Mirrors DateStart_SelectedDateChanged for the end time and its watermark.
        /// </summary>
        private void DateEnd_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_period.IsMinute && !timeEnd.IsEnabled)
            {
                timeEnd.IsEnabled = true;
                timeEnd.Hour = 0;
                timeEnd.Minute = 0;
                timeEnd.Second = 0;
            }

            if (_period.IsMinute && !timeEnd.IsEnabled)
            {
                timeEnd.IsEnabled = true;
            }
            if (txtEndWater != null && txtEndWater.Visibility == Visibility.Visible)
            {
                txtEndWater.Visibility = Visibility.Collapsed;
            }
        }

        public DateTime StartDateTime
        {
            get;
            set;
        }
        /// <summary>
        /// Nullable because it is assigned only when both dates are picked. A single picked date
        /// leaves it with its previous value, which is null unless set earlier.
        /// </summary>
        public DateTime? EndDateTime
        {
            get;
            set;
        }

        /// <summary>
        /// Set true only by OK_Click after at least one date was picked. Cancel, or an OK with no
        /// dates, leaves it false.
        /// </summary>
        public bool Result = false;
        private Period _period;

        private void OK_Click(object sender, RoutedEventArgs arg)
        {
            // With neither date picked, OK acts like Cancel and leaves Result false.
            if (this.dateStart.SelectedDate == null && this.dateEnd.SelectedDate == null)
            {
                // 手动关闭
                this.CloseWindow();
                return;
            }

            if (this.dateStart.SelectedDate != null && this.dateEnd.SelectedDate == null)
            {
                // Each DateTime combines the picker's calendar date with the time picker's hour,
                // minute and second. For hidden or never-enabled time pickers, those are whatever
                // values the pickers hold.
                this.StartDateTime = new DateTime(this.dateStart.SelectedDate.Value.Year, this.dateStart.SelectedDate.Value.Month, this.dateStart.SelectedDate.Value.Day, this.timeStart.Hour, this.timeStart.Minute, this.timeStart.Second);
            }
            else if (this.dateStart.SelectedDate == null && this.dateEnd.SelectedDate != null)
            {
                // With only the end date picked, that date and the end time become StartDateTime.
                this.StartDateTime = new DateTime(this.dateEnd.SelectedDate.Value.Year, this.dateEnd.SelectedDate.Value.Month, this.dateEnd.SelectedDate.Value.Day, this.timeEnd.Hour, this.timeEnd.Minute, this.timeEnd.Second);
            }
            else if (this.dateStart.SelectedDate != null)
            {
                var start = new DateTime(this.dateStart.SelectedDate.Value.Year, this.dateStart.SelectedDate.Value.Month, this.dateStart.SelectedDate.Value.Day, this.timeStart.Hour, this.timeStart.Minute, this.timeStart.Second);
                if (this.dateEnd.SelectedDate != null)
                {
                    var end = new DateTime(this.dateEnd.SelectedDate.Value.Year, this.dateEnd.SelectedDate.Value.Month, this.dateEnd.SelectedDate.Value.Day, this.timeEnd.Hour, this.timeEnd.Minute, this.timeEnd.Second);

                    // Reversed ranges are swapped so StartDateTime never exceeds EndDateTime.
                    // Example: a start of 14:00 and an end of 09:00 on the same day give
                    // StartDateTime 09:00 and EndDateTime 14:00. Equal values give the same
                    // instant for both.
                    if (start >= end)
                    {
                        this.StartDateTime = end;
                        this.EndDateTime = start;
                    }
                    else
                    {
                        this.StartDateTime = start;
                        this.EndDateTime = end;
                    }
                }
            }

            Result = true;
            // The checkbox state is saved only on this confirmed path, not on Cancel or on the
            // empty-OK path.
            AppService.ConfigAccessor.Get<ChartShowConfig>().IsLocateAllCandleTime = this.chkAllChart.IsChecked.Value;
            CloseWindow();
        }

        private void Cancel_Click(object sender, RoutedEventArgs arg)
        {
            CloseWindow();
        }

        /// <summary>
        /// Closes the nearest Window among the visual ancestors, so the control must be hosted
        /// inside a Window.
        /// </summary>
        private void CloseWindow()
        {
            Helpers.FindVisualParent<Window>(this).Close();
        }

    }
}
