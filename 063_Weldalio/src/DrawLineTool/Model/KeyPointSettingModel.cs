/*
 * Editable model for one key point of a drawn line. The user picks a date, an hour, minute and
 * second, and a price; the model keeps the chosen moment on an entry of AllDateTimes, clamps the
 * price, and raises KeyPointChanged so the line is redrawn. AllDateTimes is expected in ascending
 * order, and its setter also derives the blackout ranges for the date picker. The private
 * _needRefrehDrawline flag lets SetNextTime and UpdateTime change several fields with snapping and
 * redraws off, then raise KeyPointChanged once. AllDateTimes must be set, non-empty, before any
 * date is edited, because snapping indexes its last entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;

namespace Weldalio.DrawLineTool.Model
{
    /// <summary>
    /// 关键点数据
    /// </summary>
    public class KeyPointSettingModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by hand only for BlackoutDates, SelectedDate, Hour, Minute and Second; Price and
        /// the plain auto-properties send no notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 用于实时刷新划线点的事件
        /// </summary>
        public event Action KeyPointChanged;
        /// <summary>
        /// 用于选中了划线点取消时间focus的事件
        /// </summary>
        public event Action<int> SelectedPointIndexChanged;

        private bool _pointFocused = false;
        /// <summary>
        /// The setter fires SelectedPointIndexChanged with this point's index on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public bool PointFocused
        {
            get { return _pointFocused; }
            set
            {
                this._pointFocused = value;
                this.SelectedPointIndexChanged?.Invoke(this._index);
            }
        }

        /// <summary>
        /// 向右移动是的基准点
        /// </summary>
        public int NewBasePointIndex { get; set; }
        /// <summary>
        /// 当先选中的时间与基准点的距离
        /// </summary>
        public int Distance { get; set; } = 0;

        /// <summary>
        /// 开盘价格，用于计算最高价格和最低价格
        /// </summary>
        public double OpenPrice { get; set; }

        /// <summary>
        /// The list is taken as ascending: its first entry becomes StartDateTime and its last
        /// becomes EndDateTime, and an empty list throws at index 0.
        /// </summary>
        public List<DateTime> AllDateTimes
        {
            get
            {
                return _allDateTimes;
            }
            set
            {
                _allDateTimes = value;
                StartDateTime = _allDateTimes[0];
                EndDateTime = _allDateTimes[_allDateTimes.Count - 1];
                //如果开始时间和结束时间是同一天，就关闭日期控件
                if (StartDateTime.Date == EndDateTime.Date)
                {
                    // Returning here skips building blackouts, so BlackoutDates keeps its previous
                    // value.
                    DatePickerEnable = false;
                    return;
                }
                else
                {
                    DatePickerEnable = true;
                }
                //仅限回访周期，不考虑非回访周期时间的连续性
                DateTime time = StartDateTime.AddDays(1);
                // A new collection on each call gives the property a new reference, which is what
                // lets the AttachedProperties callback see a change.
                CalendarBlackoutDatesCollection blackouts = new CalendarBlackoutDatesCollection(new Calendar());
                blackouts.Add(new CalendarDateRange(DateTime.MinValue, StartDateTime.AddDays(-1)));
                DateTime? blackOutStart = null;
                // Walks one day at a time between the two ends and turns each run of missing days
                // into one range. Example with midnight entries Jan 1, 2, 4 and 5: Jan 3 opens a
                // run and Jan 4 closes it as Jan 3..Jan 3, so the result is [MinValue..Dec 31],
                // [Jan 3] and [Jan 6..MaxValue].
                while (time.Date <= EndDateTime.Date)
                {
                    // The match is exact, time of day included, and time carries StartDateTime's
                    // time of day, so a day counts as present only if it has an entry at that same
                    // clock time.
                    if (AllDateTimes.Contains(time) == false)
                    {
                        if (blackOutStart == null)
                        {
                            blackOutStart = time;
                        }
                    }
                    else
                    {
                        if (blackOutStart != null)
                        {
                            blackouts.Add(new CalendarDateRange(blackOutStart.Value, time.AddDays(-1)));
                            blackOutStart = null;
                        }
                    }
                    time = time.AddDays(1);
                }
                // Every day after the last one is blocked as well.
                blackouts.Add(new CalendarDateRange(EndDateTime.AddDays(1), DateTime.MaxValue));
                if (blackouts.Count > 0)
                {
                    BlackoutDates = blackouts;
                }
            }
        }

        private CalendarBlackoutDatesCollection _blackoutDates;
        /// <summary>
        /// 从 AllDateTimes 中获取的，为了不让日期选择控件本身进行计算，影响效率。
        /// 关联 DatePicker 控件的 BlackoutDates
        /// </summary>
        public CalendarBlackoutDatesCollection BlackoutDates
        {
            get { return _blackoutDates; }
            set
            {
                _blackoutDates = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BlackoutDates"));
            }
        }

        private List<DateTime> _allDateTimes = new List<DateTime>();

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndDateTime { get; set; }

        private int _index;

        /// <summary>
        /// 序号
        /// </summary>
        public string Index
        {
            // Index 2 reads as "#2".
            get { return "#" + this._index.ToString(); }
        }

        /// <summary>
        /// 选择的时间
        /// </summary>
        public DateTime SelectedDateTime
        {
            // Joins the date part of SelectedDate with the separate time fields: Jan 3 with _hour
            // 9, _minute 30 and _second 0 gives Jan 3 09:30:00.
            get { return new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, this._hour, this._minute, this._second); }
        }

        /// <summary>
        /// 时间部分发生过修改
        /// </summary>
        public bool TimeChanged { get; set; }

        private DateTime _selectedDate;
        /// <summary>
        /// 选择的日期
        /// </summary>
        public DateTime SelectedDate
        {
            get
            {
                return _selectedDate;
            }
            set
            {
                // VerifyDateInput may rewrite the time fields before it returns, and SetDistance
                // then reads the assigned date together with those fields, so the order here
                // matters.
                TimeChanged = true;
                this._selectedDate = VerifyDateInput(value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedDate"));
                SetDistance();
                NotifyRefreshDrawline();
            }
        }

        private int _hour;

        /// <summary>
        /// 选择的时间:时
        /// </summary>
        public string Hour
        {
            get
            {
                return this._hour.ToString().PadLeft(2, '0');
            }
            set
            {
                TimeChanged = true;
                // Input is clamped, for example "25" becomes 23. Setting a time part only marks
                // TimeChanged; it neither moves Distance nor redraws, and UpdateTime later applies
                // it.
                this._hour = VerifyTimeInput(value, 0, 23);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Hour"));
            }
        }

        private int _minute;
        /// <summary>
        /// 选择的时间:分
        /// </summary>
        public string Minute
        {
            get
            {
                return this._minute.ToString().PadLeft(2, '0');
            }
            set
            {
                TimeChanged = true;
                this._minute = VerifyTimeInput(value, 0, 59);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Minute"));
            }
        }
        private int _second;
        /// <summary>
        /// 选择的时间:秒
        /// </summary>
        public string Second
        {
            get
            {
                return this._second.ToString().PadLeft(2, '0');
            }
            set
            {
                TimeChanged = true;
                this._second = VerifyTimeInput(value, 0, 59);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Second"));
            }
        }
        /// <summary>
        /// 使能日期控件
        /// </summary>
        public bool DatePickerEnable { get; set; }

        /// <summary>
        /// 日期控件高度
        /// </summary>
        public double DateHeight { get; set; }

        /// <summary>
        /// 显示时间控件
        /// </summary>
        public Visibility TimePickerVisibilty { get; set; } = Visibility.Visible;

        /// <summary>
        /// 显示秒
        /// </summary>
        public Visibility SecondVisibility { get; set; } = Visibility.Visible;

        /// <summary>
        /// 数据是否需要刷新划线
        /// </summary>
        private bool _needRefrehDrawline = true;

        private string _price;
        /// <summary>
        /// 价格
        /// </summary>
        public string Price
        {
            get
            {
                return this._price;
            }
            set
            {
                // The line is redrawn only when the clamped, reformatted text differs from the
                // stored text.
                var newValue = CalcPrice(value);
                if (this._price != newValue)
                {
                    this._price = newValue;
                    NotifyRefreshDrawline();
                }
            }
        }
        /// <summary>
        /// 最高价格
        /// </summary>
        public double HighestPrice { get; set; }
        /// <summary>
        /// 最低价格
        /// </summary>
        public double LowestPrice { get; set; }
        /// <summary>
        /// 声明小数位数
        /// </summary>
        public string Digit { get; set; }

        /// <summary>
        /// 声明价格增减的步数
        /// </summary>
        public double PriceStep { get; set; }

        /// <summary>
        /// 第一个控件需要设置focus，以便可以按上下左右键控制
        /// </summary>
        public bool InitFocus { get; set; } = false;

        /// <summary>
        /// 价格显示控件
        /// </summary>
        public Visibility PriceVisibility { get; set; } = Visibility.Visible;
        /// <summary>
        /// 向后切换一个时间价格的命令
        /// </summary>
        public RelayCommand NextTimeCommand { get; set; }

        /// <summary>
        /// 向前切换一个时间价格的命令
        /// </summary>
        public RelayCommand PreviousTimeCommand { get; set; }

        /// <summary>
        /// Fields are set directly, bypassing the setters, because AllDateTimes is still empty and
        /// the SelectedDate setter would index it; TimeChanged also stays false.
        /// </summary>
        public KeyPointSettingModel(int index, DateTime initTime)
        {
            BlackoutDates = null;
            this._index = index;
            this._hour = initTime.Hour;
            this._minute = initTime.Minute;
            this._second = initTime.Second;
            this._selectedDate = initTime;
            // Both commands are always executable; their limits are enforced inside SetNextTime.
            NextTimeCommand = new RelayCommand((object o) => { return true; }, (object o) => { SetNextTime(1); });
            PreviousTimeCommand = new RelayCommand((object o) => { return true; }, (object o) => { SetNextTime(-1); });
        }


        /// <summary>
        /// 根据小数位数计算价格
        /// </summary>
        /// <param name="value"></param>
        private string CalcPrice(string value)
        {
            //按步数计算价格
            int stepTime = 0;
            // Digit is a format string such as "F2", and dropping its first character leaves the
            // decimal count 2. A null Digit throws here, and "F" alone gives 0.
            if (int.TryParse(Digit.Remove(0, 1), out int result))
            {
                stepTime = result;
            }
            //先计算最高最低价
            bool hasChanged = false;
            // An unparsable value leaves dvalue at 0 and hasChanged false. A parsed value is
            // clamped into LowestPrice..HighestPrice, so "12.3" with a highest price of 10.5 and
            // "F2" returns "10.50".
            if (double.TryParse(value, out double dvalue))
            {
                if (dvalue > HighestPrice)
                {
                    dvalue = HighestPrice;
                    hasChanged = true;
                }
                if (dvalue < LowestPrice)
                {
                    dvalue = LowestPrice;
                    hasChanged = true;
                }
            }
            if (stepTime == 0)
            {
                if (hasChanged)
                {
                    return dvalue.ToString(Digit);
                }
                return value;
            }
            int pointIndex = value.IndexOf('.');
            if (pointIndex < 0 || pointIndex >= value.Length)
            {
                if (hasChanged)
                {
                    return dvalue.ToString(Digit);
                }
                return value;
            }
            int existSteps = value.Substring(pointIndex).Length;
            // A value ending in the decimal point, such as "12.", is handed back as typed so input
            // can continue, unless clamping changed it.
            if (existSteps == 1)
            {
                if (hasChanged)
                {
                    return dvalue.ToString(Digit);
                }
                return value;
            }
            else
            {
                // Fewer decimals than allowed are returned as typed unless clamping changed the
                // value. Otherwise the value is reformatted, so "12.3456" with "F2" gives "12.35".
                if (existSteps - 1 < stepTime && !hasChanged)
                {
                    return value;
                }
                return dvalue.ToString(Digit);
            }
        }

        /// <summary>
        /// 隔一个划线点后，切换当前价格和时间
        /// </summary>
        /// <param name="next">1 为向右隔一个，-1 为向左隔一个</param>
        private void SetNextTime(int next)
        {
            // A time not in the list yields -1: stepping back then stops, and stepping forward
            // lands on the first entry.
            int selectIndex = AllDateTimes.FindIndex(x => x == SelectedDateTime);
            if (selectIndex <= 0 && next == -1)
            {
                return;
            }
            if (selectIndex == AllDateTimes.Count - 1 && next == 1)
            {
                return;
            }
            if (selectIndex < AllDateTimes.Count)
            {
                // With the flag off, the SelectedDate setter neither snaps the date nor redraws;
                // the full newTime is assigned, but only its date part is read back through
                // SelectedDateTime.
                this._needRefrehDrawline = false;
                var newTime = AllDateTimes[selectIndex + next];
                this.SelectedDate = newTime;
                this.Hour = newTime.Hour.ToString();
                this.Minute = newTime.Minute.ToString();
                this.Second = newTime.Second.ToString();
                // Needed again because the SelectedDate setter computed Distance before the time
                // fields were updated.
                SetDistance();
                this._needRefrehDrawline = true;
                NotifyRefreshDrawline();
            }
        }

        private void SetDistance()
        {
            int selectIndex = AllDateTimes.FindIndex(x => x == SelectedDateTime);
            // Index 5 with NewBasePointIndex 3 gives 2; a time missing from the list gives -1
            // minus the base.
            this.Distance = selectIndex - this.NewBasePointIndex;
        }

        /// <summary>
        /// 验证日期，非交易时间自动转换成下一个交易时间
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private DateTime VerifyDateInput(DateTime date)
        {
            // Skipped while a caller updates fields in bulk, so the given date is kept as it is.
            if (this._needRefrehDrawline == false)
            {
                return date;
            }
            DateTime tmpDateTime = new DateTime(date.Year, date.Month, date.Day, _hour, _minute, _second);
            if (AllDateTimes.Contains(tmpDateTime))
            {
                return date;
            }
            else
            {
                // Snaps to the latest entry before the requested moment, to the last entry when
                // past the end, or to the first entry when before the start. With entries Jan 2
                // 09:30, Jan 2 10:00 and Jan 3 09:30, a request for Jan 2 09:45 finds index 1 as
                // the first later entry and returns index 0, Jan 2 09:30.
                int findValue = 0;
                if (tmpDateTime > AllDateTimes[AllDateTimes.Count - 1])
                {
                    findValue = AllDateTimes.Count - 1;
                }
                else
                {
                    int findIndex = AllDateTimes.FindIndex(x => x > tmpDateTime);
                    if (findIndex > 0)
                    {
                        findValue = findIndex - 1;
                    }
                    else
                    {
                        findValue = 0;
                    }
                }
                this._needRefrehDrawline = false;
                this.Hour = AllDateTimes[findValue].Hour.ToString();
                this.Minute = AllDateTimes[findValue].Minute.ToString();
                this.Second = AllDateTimes[findValue].Second.ToString();
                this._needRefrehDrawline = true;
                return AllDateTimes[findValue];
            }
        }

        /// <summary>
        /// 验证时间输入
        /// </summary>
        /// <param name="time"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private int VerifyTimeInput(string time, int min, int max)
        {
            // Non-numeric text gives 0, and numbers outside min..max are clamped, so "-3" becomes
            // 0 and "75" minutes becomes 59.
            if (int.TryParse(time, out int result))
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
            else
            {
                return 0;
            }
        }

        private void NotifyRefreshDrawline()
        {
            // Suppressed while _needRefrehDrawline is false, so bulk updates raise it only once,
            // at their end.
            if (this._needRefrehDrawline)
            {
                this.KeyPointChanged?.Invoke();
            }
        }

        /// <summary>
        /// Applies pending edits of the time fields. The combined moment is snapped by the same
        /// rule as VerifyDateInput, the fields and date are rewritten, and one KeyPointChanged
        /// follows.
        /// </summary>
        public void UpdateTime()
        {
            if (TimeChanged == false)
            {
                return;
            }
            int findValue = 0;

            DateTime tmpDateTime = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, _hour, _minute, _second);
            if (AllDateTimes.Contains(tmpDateTime))
            {
                findValue = AllDateTimes.FindIndex(x => x == tmpDateTime);
            }
            else
            {
                if (tmpDateTime > AllDateTimes[AllDateTimes.Count - 1])
                {
                    findValue = AllDateTimes.Count - 1;
                }
                else
                {
                    int findIndex = AllDateTimes.FindIndex(x => x > tmpDateTime);
                    if (findIndex > 0)
                    {
                        findValue = findIndex - 1;
                    }
                    else
                    {
                        findValue = 0;
                    }
                }

            }
            this._needRefrehDrawline = false;
            this.Hour = AllDateTimes[findValue].Hour.ToString();
            this.Minute = AllDateTimes[findValue].Minute.ToString();
            this.Second = AllDateTimes[findValue].Second.ToString();
            // Only the date part is stored; the SelectedDate setter also turns TimeChanged back
            // on.
            this.SelectedDate = AllDateTimes[findValue].Date;
            this._needRefrehDrawline = true;
            // Cleared after the setters above, because each of them sets it to true.
            TimeChanged = false;
            SetDistance();
            NotifyRefreshDrawline();
        }
    }
}
