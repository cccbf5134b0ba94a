/*
 * Edits one key point of a drawn line: a date, an hour, a minute, a second and a price. The chosen
 * time is snapped onto the data set's timestamps in AllDateTimes, the price is clamped to the
 * line's range, and KeyPointChanged tells the line to redraw. AllDateTimes must be assigned a
 * non-empty list before dates are picked, stepped or updated, because all of these index into it.
 * The _needRefrehDrawline flag mutes redraw notices while a method sets several properties in a
 * row, so one change yields one notice. Distance holds the bar offset from BasePointDateTime.
 */
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class KeyPointSettingModel : INotifyPropertyChanged
    {
        /// <summary>
        /// While this flag is false, NotifyRefreshDrawline stays silent and VerifyDateInput returns
        /// dates unsnapped. SetNextTime and UpdateTime clear it before a batch of property sets and
        /// restore it afterwards.
        /// </summary>
        private bool _needRefrehDrawline = true;
        private bool _pointFocused;

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action KeyPointChanged;
        public event Action<int> SelectedPointIndexChanged;

        public KeyPointSettingModel(int index, DateTime initTime)
        {
            _index = index;
            _hour = initTime.Hour;
            _minute = initTime.Minute;
            _second = initTime.Second;
            _selectedDate = initTime;
            // The two commands move the point to the neighbouring timestamp, forward (+1) or back
            // (-1), through SetNextTime.
            NextTimeCommand = new RelayCommand(null, o => SetNextTime(1));
            PreviousTimeCommand = new RelayCommand(null, o => SetNextTime(-1));
        }

        public RelayCommand NextTimeCommand { get; set; }
        public RelayCommand PreviousTimeCommand { get; set; }
        public bool PointFocused
        {
            get { return _pointFocused; }
            set {
                // Every assignment, even one that repeats the current value, reports this point's
                // index through SelectedPointIndexChanged. No PropertyChanged is raised.
                _pointFocused = value;
                SelectedPointIndexChanged?.Invoke(_index);
            }
        }

        /// <summary>
        /// A default value (year 1) means no base point, and SetDistance then leaves Distance
        /// unchanged.
        /// </summary>
        public DateTime BasePointDateTime { get; set; }

        public int Distance { get; set; }

        List<DateTime> _allDateTimes = new List<DateTime>();
        /// <summary>
        /// 数据源时间列表
        /// </summary>
        public List<DateTime> AllDateTimes
        {
            get { return _allDateTimes; }
            set
            {
                _allDateTimes = value;

                // An empty list fails here. The first and last entries become the bounds the
                // picker allows.
                StartDateTime = _allDateTimes[0];
                EndDateTime = _allDateTimes[_allDateTimes.Count - 1];
                if (StartDateTime.Date == EndDateTime.Date)
                {
                    //开始和结束是同一天，禁止选择日期
                    DatePickerEnable = false;
                    // When all data falls on one day, the picker is disabled and BlackoutDates
                    // keeps its previous value.
                    return;
                }
                else
                {
                    DatePickerEnable = true;
                }
                var end = EndDateTime;
                var dateButton = StartDateTime.AddDays(1);
                // The blocked ranges are: everything up to the day before the first entry, each
                // day between the first and last days that has no data, and everything after the
                // last day. With data on the 3rd, 4th and 6th, the blocked days are up to the 2nd,
                // the 5th, and the 7th onward.
                var dateCollection = new CalendarBlackoutDatesCollection(new Calendar());
                var tempStartTime = default(DateTime);
                dateCollection.Add(new CalendarDateRange(tempStartTime, StartDateTime.AddDays(-1)));
                while (dateButton.Date < end.Date)
                {
                    // Find returns default(DateTime), whose year is 1, when no entry falls on that
                    // day. The year check therefore marks a day without data.
                    var firstDate = AllDateTimes.Find(x => x.Date == dateButton.Date);
                    if (firstDate.Year == 1)
                    {
                        //该日期在数据集中不存在
                        var tempRange = new CalendarDateRange(dateButton, dateButton);
                        dateCollection.Add(tempRange);
                    }

                    dateButton = dateButton.AddDays(1);
                }

                //添加最大值
                dateCollection.Add(new CalendarDateRange(EndDateTime.AddDays(1), DateTime.MaxValue));

                if (dateCollection.Count > 0)
                {
                    BlackoutDates = dateCollection;
                }
            }
        }

        CalendarBlackoutDatesCollection _blackoutDates;
        public CalendarBlackoutDatesCollection BlackoutDates
        {
            get { return _blackoutDates; }
            set
            {
                _blackoutDates = value;
                // Raising PropertyChanged lets bound views, such as a DatePicker using
                // RegisterBlackoutDates, receive the new collection.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BlackoutDates"));
            }
        }

        /// <summary>
        /// 关键点开始可选时间
        /// </summary>
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// 关键点结束可选时间
        /// </summary>
        public DateTime EndDateTime { get; set; }

        int _index;
        /// <summary>
        /// 关键点序号
        /// </summary>
        public string Index => "#" + _index;

        private DateTime _selectedDate;

        /// <summary>
        /// 当前选择的日期和时间
        /// </summary>
        public DateTime SelectedDateTime => new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, _hour, _minute, _second);

        private int _hour;
        private int _minute;
        private int _second;

        /// <summary>
        /// 判断关键点时间是否被手动修改了
        /// </summary>
        public bool TimeChanged { get; set; }
        /// <summary>
        /// 绑定到年月日控件的时间
        /// </summary>
        public DateTime SelectedDate
        {
            get
            {
                return _selectedDate;
            }
            set
            {
                // The picked date is snapped before PropertyChanged is raised. SetDistance then
                // recomputes the offset, and a redraw notice follows unless a batch has muted it.
                TimeChanged = true;
                _selectedDate = VerifyDateInput(value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedDate"));
                SetDistance();
                NotifyRefreshDrawline();
            }
        }

        public string Hour
        {
            get
            {
                // Zero-padded for display, so 7 shows as "07". These setters do not redraw; a
                // typed time takes effect when UpdateTime runs.
                return _hour.ToString().PadLeft(2, '0');
            }
            set
            {
                TimeChanged = true;
                _hour = VerifyTimeInput(value, 0, 23);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Hour"));
            }
        }

        public string Minute
        {
            get
            {
                return _minute.ToString().PadLeft(2, '0');
            }
            set
            {
                TimeChanged = true;
                _minute = VerifyTimeInput(value, 0, 59);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Minute"));
            }
        }

        public string Second
        {
            get
            {
                return _second.ToString().PadLeft(2, '0');
            }
            set
            {
                TimeChanged = true;
                _second = VerifyTimeInput(value, 0, 59);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Second"));
            }
        }

        /// <summary>
        /// 是否可以更改时间
        /// </summary>
        public bool DatePickerEnable { get; set; }

        /// <summary>
        /// 日期控件高度
        /// </summary>
        public double DateHeight { get; set; }

        /// <summary>
        /// 时间输入控件可视性
        /// </summary>
        public Visibility TimePickerVisibilty { get; set; }
        /// <summary>
        /// 秒显示性
        /// </summary>
        public Visibility SecondVisibility { get; set; }

        string _price;
        /// <summary>
        /// 当前关键点价格
        /// </summary>
        public string Price
        {
            get { return _price; }
            set
            {
                // The input is clamped and reformatted first, and only a result that differs from
                // the stored text triggers a redraw.
                var newPrice = CalcPrice(value);
                if (_price != newPrice)
                {
                    _price = newPrice;
                    NotifyRefreshDrawline();
                }
            }
        }

        /// <summary>
        /// 绑定的线对象的最高价
        /// </summary>
        public double HighestPrice { get; set; }

        /// <summary>
        /// 绑定的线对象的最低价
        /// </summary>
        public double LowestPrice { get; set; }

        /// <summary>
        /// 绑定的价格信息对象的价格计数，如#.##
        /// </summary>
        public string Digit { get; set; }

        /// <summary>
        /// 单个价格的步长
        /// </summary>
        public double PriceStep { get; set; }

        /// <summary>
        /// 是否自动获焦
        /// </summary>
        public bool InitFocus { get; set; }

        /// <summary>
        /// 价格输入控件可视性
        /// </summary>
        public Visibility PriceVisibility { get; set; }

        /// <summary>
        /// 价格计算，根据线关键点绑定的D5数据集限制价格并计算小数位数。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        string CalcPrice(string value)
        {
            // Digit is read as a format whose characters after the first give the decimal count.
            // "F2" yields k = 2, and a tail that does not parse leaves k at 0. Digit must be set
            // before any price is assigned.
            var k = 0;
            if (Int32.TryParse(Digit.Remove(0, 1), out int digitIndex))
            {
                k = digitIndex;
            }

            var verify = false;
            // Only a parsable value is clamped into [LowestPrice, HighestPrice]. For example, "25"
            // with a high of 20 becomes 20 and sets verify.
            if (double.TryParse(value, out double newValue))
            {
                if (newValue > HighestPrice)
                {
                    newValue = HighestPrice;
                    verify = true;
                }
                if (newValue < LowestPrice)
                {
                    newValue = LowestPrice;
                    verify = true;
                }
            }

            // With no decimal count, the typed text is kept unless it was clamped. Digit then
            // formats the clamped number.
            if (k == 0)
            {
                if (verify)
                {
                    return newValue.ToString(Digit);
                }
                return value;
            }

            // A value without a decimal point is kept as typed unless it was clamped. For example,
            // "25" clamped with "F2" returns "20.00".
            var point = value.IndexOf('.');
            if (point < 0)
            {
                if (verify)
                {
                    return newValue.ToString(Digit);
                }
                return value;
            }

            if (point >= value.Length)
            {
                if (verify)
                {
                    return newValue.ToString(Digit);
                }
                return value;
            }

            // j counts the point plus the digits after it: "12.345" gives j = 4.
            var j = value.Substring(point).Length;
            // A trailing point such as "12." is kept so the user can go on typing.
            if (j == 1)
            {
                if (verify)
                {
                    return newValue.ToString(Digit);
                }
                return value;
            }
            // Fewer decimals than k are kept as typed, so "12.3" stays "12.3" under "F2".
            // Otherwise the number is reformatted, so "12.345" becomes "12.35".
            if (j - 1 < k)
            {
                return value;
            }
            return newValue.ToString(Digit);
        }

        /// <summary>
        /// 设置下一个（上一个）关键点时间
        /// </summary>
        /// <param name="next">1 下一个，-1 上一个</param>
        void SetNextTime(int next)
        {
            // If the current time is not in the list, index is -1. Stepping back then stops, and
            // stepping forward lands on the first entry.
            var index = AllDateTimes.FindIndex(x => x == SelectedDateTime);
            if (index <= 0 && next == -1)
            {
                return;
            }
            if (index == AllDateTimes.Count - 1 && next == 1)
            {
                return;
            }
            if (index < AllDateTimes.Count)
            {
                // Muting makes the SelectedDate setter take the list entry unsnapped and keeps the
                // four property sets from each requesting a redraw.
                _needRefrehDrawline = false;
                var selectedDate = AllDateTimes[index + next];
                SelectedDate = selectedDate;
                Hour = selectedDate.Hour.ToString();
                Minute = selectedDate.Minute.ToString();
                Second = selectedDate.Second.ToString();
                // SetDistance runs again here because the call inside the SelectedDate setter ran
                // before the hour, minute and second were updated.
                SetDistance();
                _needRefrehDrawline = true;
                NotifyRefreshDrawline();
            }
        }

        /// <summary>
        /// 设置当前关键点和基准点的Bar序号，差值为距离。
        /// </summary>
        void SetDistance()
        {
            //因为移动线对象计算当前关键点时间时会通知改变该关键点时间，此时该类中的SelectedDate属性会修改，然后通知UI更新日期，finally！得到不正确的距离值。
            //判断基准时间是否有效
            if (BasePointDateTime.Year != 1) 
            {
                var baseIndex = AllDateTimes.FindIndex(x => x == BasePointDateTime);
                var selectedIndex = AllDateTimes.FindIndex(x => x == SelectedDateTime);
                // With the base at index 10 and the selection at index 14, Distance is 4. A time
                // missing from the list contributes -1 to the difference.
                Distance = selectedIndex - baseIndex;
            }
        }

        /// <summary>
        /// 输入当前日期
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        DateTime VerifyDateInput(DateTime date)
        {
            // When muted, the caller is passing a timestamp taken from the list, so it is used as
            // is.
            if (!_needRefrehDrawline)
            {
                return date;
            }
            // The picked day is combined with the current time fields; an exact match keeps the
            // date.
            var newDate = new DateTime(date.Year, date.Month, date.Day, _hour, _minute, _second);
            if (AllDateTimes.Contains(newDate))
            {
                return date;
            }
            // Otherwise the time snaps to the last entry at or before it, or to the last entry
            // when it is later than all data. With entries at 09:30, 09:31 and 09:35, a pick of
            // 09:33 snaps to 09:31. A time before the first entry snaps to the first entry.
            var index = 0;
            if (newDate > AllDateTimes[AllDateTimes.Count - 1])
            {
                index = AllDateTimes.Count - 1;
            }
            else
            {
                var indexLeft = AllDateTimes.FindIndex(x => x > newDate);
                if (indexLeft > 0)
                {
                    index = indexLeft - 1;
                }
                else
                {
                    index = 0;
                }
            }
            _needRefrehDrawline = false;
            // The time fields are overwritten so that they match the snapped entry, and the full
            // timestamp is returned.
            Hour = AllDateTimes[index].Hour.ToString();
            Minute = AllDateTimes[index].Minute.ToString();
            Second = AllDateTimes[index].Second.ToString();
            _needRefrehDrawline = true;
            return AllDateTimes[index];
        }

        /// <summary>
        /// 验证时间是否在范围内
        /// </summary>
        /// <param name="time"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        int VerifyTimeInput(string time, int min, int max)
        {
            // Values are clamped to [min, max]: a minute of "75" becomes 59 and "-3" becomes 0.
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
            // Text that does not parse becomes 0.
            return 0;
        }

        private void NotifyRefreshDrawline()
        {
            if (_needRefrehDrawline)
            {
                KeyPointChanged?.Invoke();
            }
        }

        /// <summary>
        /// 更新时间
        /// </summary>
        public void UpdateTime()
        {
            // Nothing happens unless a date or time field was edited since the last update.
            if (!TimeChanged)
            {
                return;
            }

            // The same snapping rule as VerifyDateInput is used, except that an exact match takes
            // its own index.
            var index = 0;
            var dateTime = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, _hour, _minute, _second);
            if (AllDateTimes.Contains(dateTime))
            {
                index = AllDateTimes.FindIndex(x => x == dateTime);
            }
            else if (dateTime > AllDateTimes[AllDateTimes.Count - 1])
            {
                index = AllDateTimes.Count - 1;
            }
            else
            {
                var indexLeft = AllDateTimes.FindIndex(x => x > dateTime);
                if (indexLeft > 0)
                {
                    index = indexLeft - 1;
                }
                else
                {
                    index = 0;
                }
            }
            _needRefrehDrawline = false;
            Hour = AllDateTimes[index].Hour.ToString();
            Minute = AllDateTimes[index].Minute.ToString();
            Second = AllDateTimes[index].Second.ToString();
            // SelectedDate is assigned after the time fields while muted, so it stores the day of
            // the snapped entry without snapping again.
            SelectedDate = AllDateTimes[index].Date;
            _needRefrehDrawline = true;
            // The flag is reset only after the SelectedDate assignment, because that setter sets
            // it back to true.
            TimeChanged = false;
            SetDistance();
            // After the mute is lifted, one redraw notice reports the whole update.
            NotifyRefreshDrawline();
        }
    }
}
