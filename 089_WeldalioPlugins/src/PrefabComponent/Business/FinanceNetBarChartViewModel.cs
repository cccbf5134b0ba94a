using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrefabComponent.Base;
using PrefabComponent.ViewModel;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Protocols;

namespace PrefabComponent.Business
{
    /// <summary>
    /// The margin-trading bar chart of a security (融资净买入额, or 融券净卖出额 with the other index): the daily
    /// values of the Telsatix index RZRQ_INDEXID over the month up to DateTime (the server time the plug-in sets
    /// before each start), one bar a day, net buying in the rise colour and net selling in the fall colour.
    /// </summary>
    public class FinanceNetBarChartViewModel : BaseViewModel
    {
        private Security _security = Security.BadSecurity;

        public BarChartViewModel BarChartViewModel { get; } = new BarChartViewModel();

        /// <summary>The Telsatix index asked (the net-buy plug-in's by default; the net-sell director sets its own).</summary>
        public string RZRQ_INDEXID { get; set; } = "rzrq_financing_buy_amount_net";

        /// <summary>The bars' title (the series name handed to the assistant).</summary>
        public string TrackerTitle { get; set; } = "融资净买入额";

        /// <summary>The last day asked.</summary>
        public DateTime DateTime { get; set; } = DateTime.Now;

        public Security Security
        {
            get => _security;
            set => SetProperty(ref _security, value);
        }

        public override void Start()
        {
            base.Start();
            _ = RefreshAsync();
        }

        /// <summary>The code whose values are asked: the followed security's (none while it is bad).</summary>
        protected virtual string RequestCode => Security.IsNullOrBad(Security) ? null : Code(Security);

        /// <summary>Asks the index's daily values of the code and shows them (a code that is still asked only).</summary>
        public async Task RefreshAsync()
        {
            var code = RequestCode;
            if (!IsRunning || code == null)
            {
                return;
            }
            var request = new RequestIntervalDataModel
            {
                TimeRange = new IntervalTimeRange
                {
                    Start = WeldalioHelper.DateTimeToLocalUnixTimeStamp(DateTime.AddMonths(-1)).ToString(),
                    End = WeldalioHelper.DateTimeToLocalUnixTimeStamp(DateTime).ToString(),
                    TimeType = "DAY_1",
                },
                Indexes = new List<IntervalIndex>
                {
                    new IntervalIndex { Codes = new List<string> { code }, IndexInfos = new List<IntervalIndexinfo> { new IntervalIndexinfo { IndexId = RZRQ_INDEXID } } },
                },
            };
            var result = await DataCenter.DataAccessor.QueryTelsatixIntervalDataAsync(request);
            if (result?.Value?.Data != null && code == RequestCode)
            {
                Show(code, result.Value.Data);
            }
        }

        /// <summary>
        /// Shows the code's first index values, paired by position with the reply's day time stamps; days
        /// without a value are left out.
        /// </summary>
        public void Show(string code, ResponseIntervalData data)
        {
            var values = data.Data?.FirstOrDefault(item => item?.Code == code)?.Values?.FirstOrDefault()?.Values ?? new List<double?>();
            var days = new List<(DateTime Day, double Value)>();
            for (int i = 0; i < values.Count && i < (data.TimeRanges?.Count ?? 0); i++)
            {
                if (values[i].HasValue && !double.IsNaN(values[i].Value) && long.TryParse(data.TimeRanges[i], out var stamp))
                {
                    days.Add((stamp.UnixTimeStampToDateTime(), values[i].Value));
                }
            }
            days = days.OrderBy(day => day.Day).ToList();
            BarChartViewModel.ShowBars(TrackerTitle, days.Select(day => day.Day.ToString("MM-dd")).ToList(), days.Select(day => day.Value).ToList(), "#,0");
        }

        /// <summary>A security as the interval request names it: market:code.</summary>
        public static string Code(Security security) => $"{security.Market.OldIdOrNewMarket}:{security.Code}";
    }
}
