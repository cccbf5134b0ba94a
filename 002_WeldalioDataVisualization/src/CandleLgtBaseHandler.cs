using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The Stock Connect panes under the candles (holdings, net buying): the stock's last twelve
    /// months from the holdings service by day and id, on their own axis.
    /// </summary>
    public abstract class CandleLgtBaseHandler : CandleIndicatorsBaseDataHandler
    {
        protected readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        protected SortedDictionary<DateTime, Dictionary<string, double>> lgtData = new SortedDictionary<DateTime, Dictionary<string, double>>();
        private readonly YAxisHandler deputyChartNormalYAxisHandler = new DeputyChartNormalYAxisHandler();

        public override YAxisHandler BaseYAxisHandler => deputyChartNormalYAxisHandler;

        /// <summary>
        /// The service address with the pane's ids (WeldalioHttpUrl).
        /// </summary>
        protected abstract string UrlFormat { get; }

        protected CandleLgtBaseHandler(ICandleInnerDataProvider candleDataHandler, IPaintDrawingVisual visual) : base(candleDataHandler)
        {
            visualList.Add(visual);
            IsNeedRequestOtherData = true;
        }

        public override async Task RequestOtherData()
        {
            lgtData = await RequestLgtDataAsync(_candleDataHandler.curSecurity, UrlFormat);
        }

        /// <summary>
        /// The value of the given id on a day (false without one).
        /// </summary>
        protected bool TryGetDayValue(DateTime date, string id, out double value)
        {
            value = double.NaN;
            return lgtData.TryGetValue(date, out var values) && values.TryGetValue(id, out value);
        }

        /// <summary>
        /// The last twelve months of the stock's Stock Connect data by day, from the service address
        /// given (WeldalioHttpUrl's holdings addresses: stock code, first and last day).
        /// </summary>
        private static async Task<SortedDictionary<DateTime, Dictionary<string, double>>> RequestLgtDataAsync(Security security, string urlFormat)
        {
            if (Security.IsNullOrBad(security))
            {
                return new SortedDictionary<DateTime, Dictionary<string, double>>();
            }
            var now = DateTime.Now;
            var reply = await Globals.HttpGetStringAsync(string.Format(urlFormat, security.Code,
                now.AddMonths(-12).ToString("yyyyMMdd"), now.ToString("yyyyMMdd")), false);
            return ParseLgtReply(reply);
        }

        /// <summary>
        /// The reply's "result": an object keyed by day (yyyyMMdd), each an object of values keyed
        /// by id. Empty or unreadable values and days are left out; an unreadable reply gives none.
        /// </summary>
        public static SortedDictionary<DateTime, Dictionary<string, double>> ParseLgtReply(string reply)
        {
            var result = new SortedDictionary<DateTime, Dictionary<string, double>>();
            JObject days;
            try
            {
                days = JObject.Parse(reply ?? "")["result"] as JObject;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return result;
            }
            foreach (var day in days?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                if (!DateTime.TryParseExact(day.Name, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) || !(day.Value is JObject values))
                {
                    continue;
                }
                var dayValues = new Dictionary<string, double>();
                foreach (var value in values.Properties())
                {
                    if (double.TryParse(value.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                    {
                        dayValues[value.Name] = number;
                    }
                }
                if (dayValues.Count > 0)
                {
                    result[date] = dayValues;
                }
            }
            return result;
        }

    }
}
