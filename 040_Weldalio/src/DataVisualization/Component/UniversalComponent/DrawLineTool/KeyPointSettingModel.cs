/*
 * Holds the editable state of one key point of a drawn line: a date, an hour, minute and second,
 * and a price, bound to a date picker, time boxes and step commands. AllDateTimes supplies the
 * candidate times; assigning it fixes StartDateTime and EndDateTime and builds the picker's
 * blackout days. Date, time and step edits snap the chosen moment onto an AllDateTimes entry,
 * recompute Distance from BasePointDateTime, then raise KeyPointChanged once. _needRefrehDrawline
 * is cleared while several fields are rewritten together, which holds back KeyPointChanged and
 * lets SelectedDate skip its own snapping; each such block restores it before notifying.
 */
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class KeyPointSettingModel : INotifyPropertyChanged
    {
        private bool _pointFocused = false;
        /// <summary>
        /// While false, NotifyRefreshDrawline raises nothing and VerifyDateInput returns its input
        /// unchanged; SetNextTime, VerifyDateInput and UpdateTime clear it, write several
        /// properties, then restore it so a single notification follows.
        /// </summary>
        private bool _needRefrehDrawline = true;
        /// <summary>
        /// Must be in ascending order, since the setter takes the first and last entries as the
        /// range and BinarySearch needs a sorted list; the snapping methods read its last element,
        /// so they need it non-empty.
        /// </summary>
        private List<DateTime> _allDateTimes = new List<DateTime>();
        private CalendarBlackoutDatesCollection _blackoutDates;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised through NotifyRefreshDrawline after a date change, a step, an UpdateTime snap or
        /// a price change inside the allowed range, and only while _needRefrehDrawline is true.
        /// </summary>
        public event Action KeyPointChanged;
        /// <summary>
        /// Carries this point's _index and is raised on every PointFocused assignment.
        /// </summary>
        public event Action<int> SelectedPointIndexChanged;

        private int _index;

        /// <summary>
        /// Seeds the date and time straight into the fields, so no PropertyChanged, snapping or
        /// KeyPointChanged happens here and TimeChanged stays false. Both commands are always
        /// executable and step one entry forward or back through AllDateTimes.
        /// </summary>
        public KeyPointSettingModel(int index, DateTime initTime)
        {
            this._index = index;
            this._hour = initTime.Hour;
            this._minute = initTime.Minute;
            this._second = initTime.Second;
            this._selectedDate = initTime;
            this.NextTimeCommand = new RelayCommand((o) => true, (o) =>
            {
                this.SetNextTime(1);
            });
            this.PreviousTimeCommand = new RelayCommand((o) => true, (o) =>
            {
                this.SetNextTime(-1);
            });
        }

        public bool PointFocused
        {
            get { return _pointFocused; }
            // Raises SelectedPointIndexChanged even when the value is unchanged or false, so
            // listeners receive the index on losing focus as well as on gaining it.
            set
            {
                _pointFocused = value;
                this.SelectedPointIndexChanged?.Invoke(this._index);
            }
        }

        /// <summary>
        /// 作图点的初始时间，只在计算中里距离时用到
        /// </summary>
        public DateTime BasePointDateTime { get; set; }

        /// <summary>
        /// Count of AllDateTimes entries from BasePointDateTime to SelectedDateTime, set by
        /// SetDistance; with the base at index 3 and the selection at index 7 it is 4, and a moment
        /// missing from the list counts as index -1.
        /// </summary>
        public int Distance { get; set; }

        public List<DateTime> AllDateTimes
        {
            get { return this._allDateTimes; }
            // A null or empty list is stored but leaves StartDateTime, EndDateTime, the picker
            // flag and BlackoutDates as they were; a range within a single day disables the picker
            // and keeps the previous BlackoutDates.
            set
            {
                this._allDateTimes = value;
                if (value == null || value.Count == 0)
                {
                    return;
                }
                this.StartDateTime = this._allDateTimes[0];
                this.EndDateTime = this._allDateTimes[this._allDateTimes.Count - 1];

                if (this.StartDateTime.Date == this.EndDateTime.Date)
                {
                    this.DatePickerEnable = false;
                    return;
                }

                this.DatePickerEnable = true;

                // Only days strictly between the start and end dates are tested one by one; days
                // before the start and after the end are covered by two open-ended ranges.
                var dateIterator = this.StartDateTime.AddDays(1);
                var collection = new CalendarBlackoutDatesCollection(new Calendar()) { new CalendarDateRange(default, this.StartDateTime.AddDays(-1)) };
                while (dateIterator.Date < this.EndDateTime.Date)
                {
                    // Without an exact hit for midnight, BinarySearch returns the complement of
                    // the first later entry, and the day is blacked out when there is no such
                    // entry or it falls on another day. With entries Mon 14:00 and Wed 09:30, Tue
                    // 00:00 gives ~1, which is Wed 09:30, so Tuesday is blacked out.
                    var temp = this.AllDateTimes.BinarySearch(dateIterator.Date);
                    if (temp < 0 && (~temp >= this.AllDateTimes.Count || this.AllDateTimes[~temp].Date != dateIterator.Date))
                    {
                        var blackoutDate = new CalendarDateRange(dateIterator, dateIterator);
                        collection.Add(blackoutDate);
                    }
                    dateIterator = dateIterator.AddDays(1);
                }
                // Blacks out every day from the one after the end date up to DateTime.MaxValue.
                collection.Add(new CalendarDateRange(this.EndDateTime.AddDays(1), DateTime.MaxValue));
                if (collection.Count > 0)
                {
                    this.BlackoutDates = collection;
                }
            }
        }


        /// <summary>
        /// 表示日期选择控件被禁用的日期集合
        /// </summary>
        public CalendarBlackoutDatesCollection BlackoutDates
        {
            get { return this._blackoutDates; }
            set
            {
                this._blackoutDates = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BlackoutDates"));
            }
        }

        /// <summary>
        /// 有效交易日的开始时间
        /// </summary>
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// 有效交易日的结束时间
        /// </summary>
        public DateTime EndDateTime { get; set; }

        /// <summary>
        /// 该作图点第几的索引
        /// </summary>
        public string Index
        {
            get
            {
                return "#" + this._index;
            }
        }

        /// <summary>
        /// 手动选择的时间
        /// </summary>
        public DateTime SelectedDateTime
        {
            get
            {
                // Combines the date part of SelectedDate with the separately held hour, minute and
                // second, so it matches an AllDateTimes entry only once both halves have been
                // snapped.
                return new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, this.SelectedDate.Day, this._hour, this._minute, this._second);
            }
        }

        /// <summary>
        /// 指示是否异动过时间
        /// </summary>
        public bool TimeChanged { get; set; }

        private DateTime _selectedDate;

        /// <summary>
        /// 如果选择了更早的交易日，则该交易日选择的index索引还是选择有交易的一天
        /// </summary>
        public DateTime SelectedDate
        {
            get
            {
                return this._selectedDate;
            }
            set
            {
                // Snapping can rewrite Hour, Minute and Second as well as the date, and
                // SetDistance runs before the notification so KeyPointChanged listeners see the
                // new Distance.
                this.TimeChanged = true;
                this._selectedDate = this.VerifyDateInput(value);
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedDate"));
                this.SetDistance();
                this.NotifyRefreshDrawline();
            }
        }

        private int _hour;

        public string Hour
        {
            // Zero-padded for display; 7 shows as "07".
            get { return this._hour.ToString().PadLeft(2, '0'); }
            set
            {
                this.TimeChanged = true;
                // Clamped to 0–23, with non-numeric text becoming 0; setting the hour alone
                // neither snaps nor raises KeyPointChanged, which is left to UpdateTime.
                this._hour = this.VerifyTimeInput(value, 0, 23);
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Hour"));
            }
        }
        private int _minute;

        public string Minute
        {
            get { return this._minute.ToString().PadLeft(2, '0'); }
            set
            {
                this.TimeChanged = true;
                // Clamped to 0–59, so "75" becomes 59; like Hour it does not snap or notify by
                // itself.
                this._minute = this.VerifyTimeInput(value, 0, 59);
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Minute"));
            }
        }

        private int _second;
        public string Second
        {
            get { return this._second.ToString().PadLeft(2, '0'); }
            set
            {
                this.TimeChanged = true;
                this._second = this.VerifyTimeInput(value, 0, 59);
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Second"));
            }
        }
        public bool DatePickerEnable { get; set; }

        public double DateHeight { get; set; }

        public Visibility TimePickerVisibilty { get; set; }

        public Visibility SecondVisibility { get; set; }

        private string _price;

        public string Price
        {
            get { return this._price; }
            set
            {
                bool outAmplicity = false;
                double oldValue;
                double newValue;
                // An edit that rounds to the same number at DecimalDigit places is dropped without
                // storing the text: with DecimalDigit 2, "10.001" followed by "10.004" both give
                // 10.00 and _price keeps "10.001".
                if (double.TryParse(this._price, out oldValue) && double.TryParse(value, out newValue))
                {
                    outAmplicity = Math.Round(oldValue, this.DecimalDigit).Equals(Math.Round(newValue, this.DecimalDigit));
                }

                if (!outAmplicity)
                {

                    // The text is stored whatever the range check says, but KeyPointChanged fires
                    // only when the rounded price lies within LowestPrice..HighestPrice; text that
                    // does not parse counts as in range.
                    outAmplicity = this.CalcPrice(value);
                    this._price = value;
                    if (!outAmplicity)
                    {
                        this.NotifyRefreshDrawline();
                    }
                }
            }
        }

        public double HighestPrice { get; set; }

        public double LowestPrice { get; set; }

        /// <summary>
        /// 品种的精度值
        /// </summary>
        public string Digit { get; set; }

        public int DecimalDigit { get; set; }

        /// <summary>
        /// 品种步长值
        /// </summary>
        public double PriceStep { get; set; }

        /// <summary>
        /// 标示是否是第一次加载进行焦点选择
        /// </summary>
        public bool InitFocus { get; set; }

        /// <summary>
        /// 本画线Model价格输入框是否显示
        /// 判断条件：是否是连接线时的第二个连接点
        /// </summary>
        public Visibility PriceVisibility { get; set; }

        public RelayCommand NextTimeCommand { get; set; }

        public RelayCommand PreviousTimeCommand { get; set; }

        /// <summary>
        /// Returns true when the price, rounded to DecimalDigit places, is above HighestPrice or
        /// below LowestPrice; with bounds 9.5..12 and 2 digits, "12.004" rounds to 12.00 and passes
        /// while "12.01" fails.
        /// </summary>
        private bool CalcPrice(string value)
        {
            var outAmplitude = false;
            double newPrice;
            if (double.TryParse(value, out newPrice))
            {
                outAmplitude = Math.Round(newPrice, this.DecimalDigit) > this.HighestPrice || Math.Round(newPrice, this.DecimalDigit) < this.LowestPrice;
            }
            return outAmplitude;
        }

        /// <summary>
        /// 设置获取下一个交易时间
        /// </summary>
        /// <param name="next"></param>
        private void SetNextTime(int next)
        {
            // Finds the current moment by comparing every field down to the second; a moment not
            // in the list gives -1, so Previous does nothing and Next jumps to the first entry.
            var index = this.AllDateTimes.FindIndex(x => { return x.Year == this.SelectedDateTime.Year && x.Month == this.SelectedDateTime.Month && x.Day == this.SelectedDateTime.Day && x.Hour == this.SelectedDateTime.Hour && x.Minute == this.SelectedDateTime.Minute && x.Second == this.SelectedDateTime.Second; }); if (index <= 0 && next == -1)
            {
                return;
            }

            // Next stops at the last entry, just as Previous stops at the first.
            if (index == this.AllDateTimes.Count - 1 && next == 1)
            {
                return;
            }

            if (index < this.AllDateTimes.Count)
            {
                // With the flag cleared, SelectedDate keeps the exact entry instead of snapping,
                // but its own SetDistance still sees the old time, so SetDistance runs again once
                // Hour, Minute and Second hold the new values.
                this._needRefrehDrawline = false;
                var selected = this.AllDateTimes[index + next];
                this.SelectedDate = selected;
                this.Hour = selected.Hour.ToString();
                this.Minute = selected.Minute.ToString();
                this.Second = selected.Second.ToString();
                this.SetDistance();
                this._needRefrehDrawline = true;
                this.NotifyRefreshDrawline();
            }
        }

        /// <summary>
        /// 设置本作图点与第一点的距离
        /// </summary>
        private void SetDistance()
        {
            // A default DateTime has year 1, so Distance is left alone until BasePointDateTime has
            // been assigned.
            if (this.BasePointDateTime.Year != 1)
            {
                // Both lookups use exact equality including seconds.
                var base_index = this.AllDateTimes.FindIndex(x => { return x == this.BasePointDateTime; });
                var s_index = this.AllDateTimes.FindIndex(x => { return x == this.SelectedDateTime; });
                this.Distance = s_index - base_index;
            }
        }

        private DateTime VerifyDateInput(DateTime date)
        {
            // Callers that already hold a list entry clear the flag so the value is kept as given.
            if (!this._needRefrehDrawline)
            {
                return date;
            }
            // Joins the picked day with the current time; if that moment is not listed, it takes
            // the last entry when past the end, else the entry just before it. With entries Mon
            // 14:55 and Tue 09:30, picking Tue at 09:00 finds Tue 09:30 at index 1 and falls back
            // to Mon 14:55.
            var actualDate = new DateTime(date.Year, date.Month, date.Day, this._hour, this._minute, this._second);
            if (this.AllDateTimes.Contains(actualDate))
            {
                return date;
            }
            var index = -1;
            if (actualDate > this.AllDateTimes[this.AllDateTimes.Count - 1])
            {
                index = this.AllDateTimes.Count - 1;
            }
            else
            {
                var bounder = this.AllDateTimes.FindIndex(x => { return x > actualDate; });
                // A moment earlier than every entry snaps to the first one.
                index = bounder > 0 ? bounder - 1 : 0;
            }
            // The time fields are rewritten to the chosen entry under the cleared flag, and the
            // returned entry keeps its time of day in _selectedDate.
            this._needRefrehDrawline = false;
            this.Hour = this.AllDateTimes[index].Hour.ToString();
            this.Minute = this.AllDateTimes[index].Minute.ToString();
            this.Second = this.AllDateTimes[index].Second.ToString();
            this._needRefrehDrawline = true;
            return this.AllDateTimes[index];
        }

        private int VerifyTimeInput(string time, int min, int max)
        {
            // Parsed text is clamped into min..max; text that does not parse gives 0 regardless of
            // min.
            var result = 0;
            if (int.TryParse(time, out result))
            {
                if (result < min)
                {
                    result = min;
                }
                if (result > max)
                {
                    result = max;
                }
                return result;
            }
            return default;
        }

        private void NotifyRefreshDrawline()
        {
            if (this._needRefrehDrawline)
            {
                this.KeyPointChanged?.Invoke();
            }
        }

        /// <summary>
        /// 选择交易日下拉列表之后，自动求出最近的交易时间（小时分钟）
        /// </summary>
        public void UpdateTime()
        {
            // Runs only after a date or time setter has set TimeChanged, and clears it at the end.
            if (!this.TimeChanged)
            {
                return;
            }
            var index = 0;
            // Seconds are dropped, so matching works on hour and minute; an exact hit is used as
            // is, and a moment after the last entry takes the last.
            var newDate = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, this.SelectedDate.Day, this._hour, this._minute, 0);
            if (this.AllDateTimes.Contains(newDate))
            {
                index = this.AllDateTimes.FindIndex(x => { return x == newDate; });
            }
            else
            {
                if (newDate > this.AllDateTimes[this.AllDateTimes.Count - 1])
                {
                    index = this.AllDateTimes.Count - 1;
                }
                else
                {
                    //如果小时分钟齐全，但秒数不同
                    var bounder = this.AllDateTimes.FindIndex(x => x > newDate);
                    if (bounder <= 0)
                    {
                        index = 0;
                    }
                    else
                    {
                        // If the next later entry shares the hour and minute it differs only in
                        // seconds and is taken, otherwise the one before it: 10:30 picks 10:30:15
                        // over 10:29:00, while 10:31 with a next entry of 10:35:00 takes the
                        // earlier one.
                        if (this.AllDateTimes[bounder].Hour != newDate.Hour || this.AllDateTimes[bounder].Minute != newDate.Minute)
                        {
                            index = bounder - 1;
                        }
                        else
                        {
                            index = bounder;
                        }
                    }
                }
            }
            this._needRefrehDrawline = false;
            this.Hour = this.AllDateTimes[index].Hour.ToString();
            this.Minute = this.AllDateTimes[index].Minute.ToString();
            this.Second = this.AllDateTimes[index].Second.ToString();
            // Assigned as a bare date under the cleared flag, so it is not snapped and
            // SelectedDateTime rebuilds the full moment from the time fields.
            this.SelectedDate = this.AllDateTimes[index].Date;
            this._needRefrehDrawline = true;
            // Reset after the setters above, each of which sets it to true.
            this.TimeChanged = false;
            this.SetDistance();
            this.NotifyRefreshDrawline();
        }
    }
}
