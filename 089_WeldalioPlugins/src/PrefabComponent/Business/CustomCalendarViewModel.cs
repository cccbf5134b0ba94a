using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk;

namespace PrefabComponent.Business
{
    /// <summary>A day picker's state: the days that can be picked and the picked day.</summary>
    public class CustomCalendarViewModel : ObservableObject
    {
        private DateTime? _selectedDate;

        public ObservableCollection<DateTime> OptionalDateTimes { get; } = new ObservableCollection<DateTime>();

        public DateTime? SelectedDate
        {
            get => _selectedDate;
            set => SetProperty(ref _selectedDate, value?.Date);
        }
    }

    /// <summary>
    /// The market-volatility plug-in's day service over its calendar: while started, the calendar offers the
    /// last trading days (of the Shanghai index, through IStockStatusQueryService) and, when none is picked,
    /// picks the latest; every change of the picked day, by the calendar or SetSelectDate, is handed on
    /// through OnDateTimeChanged.
    /// </summary>
    public class SimpleTradeTimeService
    {
        public const int TradeDayCount = 20;

        private readonly CustomCalendarViewModel _calendar;
        private bool _running;

        public SimpleTradeTimeService(CustomCalendarViewModel calendar)
        {
            _calendar = calendar;
            _calendar.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(CustomCalendarViewModel.SelectedDate) && _calendar.SelectedDate is DateTime date)
                {
                    OnDateTimeChanged?.Invoke(date);
                }
            };
        }

        public event Action<DateTime> OnDateTimeChanged;

        public void SetSelectDate(DateTime date)
        {
            _calendar.SelectedDate = date;
        }

        public async void Start()
        {
            _running = true;
            var service = WeldalioContextHelper.WeldalioContext.GetInterface<IStockStatusQueryService>();
            if (service == null)
            {
                return;
            }
            var days = await service.GetTradeDaysAsync(releated_securites.sh_index, DataCenter.Current.ServerTimeV2, 0, TradeDayCount);
            if (_running)
            {
                ShowTradeDays(days.ToList());
            }
        }

        public void Stop()
        {
            _running = false;
        }

        /// <summary>The days the calendar offers, in order; the latest is picked when no day is.</summary>
        public void ShowTradeDays(IReadOnlyCollection<DateTime> days)
        {
            _calendar.OptionalDateTimes.Clear();
            foreach (var day in days.Select(day => day.Date).Distinct().OrderBy(day => day))
            {
                _calendar.OptionalDateTimes.Add(day);
            }
            if (_calendar.SelectedDate == null && _calendar.OptionalDateTimes.Count > 0)
            {
                SetSelectDate(_calendar.OptionalDateTimes.Last());
            }
        }
    }
}
