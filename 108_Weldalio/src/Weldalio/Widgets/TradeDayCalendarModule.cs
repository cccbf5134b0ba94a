/*
 * Widget showing TradeDayCalendar and keeping it loaded with the past year of trading days.
 * StartDataFeed registers the widget with the global timer and refreshes once; every timer
 * callback refreshes again. A refresh computes the date range and requests trading days over HTTP
 * with the site cookies, then decides which day to select and passes everything to SetDatePicker.
 * A 401 response registers a cookie-update callback that restarts the feed once new cookies are
 * obtained; StopDataFeed removes both the timer registration and that callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.UI;
using Newtonsoft.Json.Linq;

namespace Weldalio.Widgets
{
    public class TradeDayCalendarModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.TradeDateWidget;

        public override Widget CreateWidget()
        {
            return new TradeDayCalendarWidget(this);
        }
    }

    class TradeDayCalendarWidget : Widget, ITimerCallBackSettable
    {
        #region prop


        /// <summary>
        /// Falls back to the local clock while the server time is still DateTime.MinValue.
        /// </summary>
        public DateTime CurrentTime
        {
            get
            {
                DateTime tempDate = DataCenter.Current.ServerTimeV2;

                return tempDate > DateTime.MinValue ? tempDate : DateTime.Now;
            }
        }

        /// <summary>
        /// 09:15 on the server's current date; it reads ServerTimeV2 directly, without the
        /// local-clock fallback used by CurrentTime.
        /// </summary>
        public DateTime RefreshTime => new DateTime(DataCenter.Current.ServerTimeV2.Year, DataCenter.Current.ServerTimeV2.Month, DataCenter.Current.ServerTimeV2.Day, 9, 15, 0);
        #endregion
        #region prop

        DateTime _startDate;

        DateTime _endDate;

        private const string _requestPrefix = "http://dq.quotes.example/telsatix/tradedate/default/v1/get-history-trade-date?";
        #endregion

        #region field
        /// <summary>
        /// Restarts the data feed only when the cookie update succeeded; it is registered on a 401
        /// response and unregistered in StopDataFeed.
        /// </summary>
        private Action<bool> _afterUpdateCookieAction;
        public override bool isLogicSealMember { get; set; }

        // 日期筛选类
        public TradeDayCalendar TradeCalendar;

        #endregion

        #region ctor

        public TradeDayCalendarWidget(ViewableModule parent_module) : base(parent_module)
        {
            _afterUpdateCookieAction = (getCookieSuccess) =>
            {
                if (getCookieSuccess)
                {
                    RestartDataFeed();
                }
            };
            TradeCalendar = new TradeDayCalendar();


            this.SetBackgroundKey(BrushKeys.Transparent);
            this.Child = TradeCalendar;

        }
        #endregion

        public override void StopDataFeed()
        {
            GlobalTimers.Instance.UnRegistry(this);

            _cookieManager.UnRegisterCookieUpdateExecution(_afterUpdateCookieAction);
        }

        public override void StartDataFeed()
        {
            // Registers TimerElapedCallBack with the global timer using an interval of 60, then
            // refreshes right away without awaiting.
            GlobalTimers.Instance.Registry(this, 60);

            _ = RefreshDatePicker();
        }

        public async void TimerElapedCallBack()
        {
            await RefreshDatePicker();
        }

        static ICookieManager _cookieManager
        {
            get
            {
                return WeldalioContextHelper.WeldalioContext.CookieManager;
            }
        }

        public override void MarketChanged(string market)
        {

        }
        bool _isfirstEnter = true;

        /// <summary>
        /// 刷新日期选择器
        /// </summary>
        async Task RefreshDatePicker()
        {
            // _startDate and _endDate must be set here before Request runs, because Request builds
            // its query from them.
            _endDate = CurrentTime;

            _startDate = _endDate.AddYears(-1);

            // The display range is widened to whole months: for a current time on the 10th of a
            // 30-day month, the range ends on the 30th and starts on the 1st of that month one
            // year earlier.
            DateTime EndDateMonthLastDay = new DateTime(_endDate.Year, _endDate.Month, DateTime.DaysInMonth(_endDate.Year, _endDate.Month));

            DateTime StartDateMonthFirstDay = new DateTime(_startDate.Year, _startDate.Month, 1);

            DateTime CurrentDayDate = new DateTime(CurrentTime.Year, CurrentTime.Month, CurrentTime.Day);

            List<DateTime> tempDateTimes = new List<DateTime>();

            // The copy is taken before the request so SetDatePicker can compare the old list with
            // the new one.
            if (TradeCalendar.DateTimes != null)
            {
                tempDateTimes = new List<DateTime>(TradeCalendar.DateTimes);
            }

            List<DateTime> dates = await Request();

            if (dates.Count > 0)
            {
                DateTime lastDateTime = dates[dates.Count - 1];

                DateTime selectDate = new DateTime(CurrentTime.Ticks);

                // If today is already a trading day but it is still before 09:15, the previous
                // trading day stays selected; after 09:15, today is selected. If the list does not
                // end today, its last day is selected.
                if (lastDateTime == CurrentDayDate)
                {
                    if (CurrentTime <= RefreshTime)
                    {
                        // With two or fewer dates, selectDate keeps the current time including its
                        // time of day.
                        if (dates.Count > 2)
                        {
                            selectDate = dates[dates.Count - 2];//当刷新时间还没到达的时候，要使选中的是上一个交易日
                        }
                    }
                    else
                    {
                        selectDate = lastDateTime;
                    }
                }
                else
                {
                    selectDate = lastDateTime;
                }

                TradeCalendar.SetDatePicker(selectDate, StartDateMonthFirstDay, EndDateMonthLastDay, tempDateTimes, dates, _isfirstEnter, RefreshTime);

                _isfirstEnter = false;

            }
            // Runs even when the request returned nothing, so an empty result empties the list and
            // OnDatePickerClick then disables the picker.
            TradeCalendar.DateTimes = dates;
        }
        /// <summary>
        /// Returns the trading days between _startDate and _endDate as midnight dates. It returns
        /// an empty list on null content, a missing status_code, a non-zero status or a parse
        /// failure; in the parse-failure case, any dates parsed before the exception are kept.
        /// </summary>
        async Task<List<DateTime>> Request()
        {
            List<DateTime> result = new List<DateTime>();

            string cookieString = _cookieManager.OfficialSiteCookies;

            string requestUrl = $"http://dq.quotes.example/telsatix/tradedate/default/v1/get-history-trade-date?start_date={_startDate.ToString("yyyyMMdd")}&end_date={_endDate.ToString("yyyyMMdd")}";

            // The HTTP call is made before the try block, so an exception it throws is not caught
            // by the handler below.
            string content = await WeldalioContextHelper.DataAccessor.DataProviders.HttpProvider.HttpGetStringAsync(requestUrl, cookieString, new Dictionary<string, string>
            {
                {"Referer","PC_Weldalio_FocusLimitUp_TradeTradeDayCalendarWidget" }
            });

            try
            {
                if (content == null)
                {
                    return result;
                }

                using JsonDocument parseResult = JsonDocument.Parse(content);

                JsonElement root = parseResult.RootElement;
                if (root.TryGetProperty("status_code", out JsonElement status))
                {
                    string code = status.ToString();

                    // status_code is compared as text, so both the number 0 and the string "0"
                    // match.
                    if (code == 0.ToString())
                    {
                        var data = root.GetProperty("data");

                        var objs = JsonSerializer.Deserialize<List<string>>(data.ToString());

                        foreach (var item in objs)
                        {
                            // Each entry must be exactly yyyyMMdd; a malformed entry throws, and
                            // the catch block below logs it.
                            result.Add(DateTime.ParseExact(item, "yyyyMMdd", CultureInfo.CurrentCulture));
                        }
                    }
                    else if (code == 401.ToString())
                    {
                        // An unauthorized response means the cookie is stale; the callback
                        // restarts the feed after a successful cookie update.
                        _cookieManager.RegisterCookieUpdateExecution(_afterUpdateCookieAction);
                    }
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo
                    {
                        WidgetName = "TradeDayCalendarWidget",
                        Business = "Request",
                        Message = "时间选择请求异常"
                    }, ex);
                Logger.Info($"LimitUpAnalyse-{nameof(TradeDayCalendarWidget)}-{"Request"}-{ex}", true);
            }
            return result;
        }
    }
}
