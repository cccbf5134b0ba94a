// Members of the trend pack that 108's TrendAndMaPack partials and the chart group call; they work as
// 051's TrendAndMaPack and 108's TickPack do.
using System;
using System.Globalization;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    public sealed partial class TrendAndMaPack
    {
        /// <summary>
        /// The chart group's indicator toggle turned the trend pane on: it asks for its data again (the
        /// group's callers mark this as the fix for a pane set while hidden that never requested).
        /// </summary>
        public void OnButtonCheck()
        {
            StartDataFeed();
        }

        /// <summary>
        /// While the pack shows the auction, the opening-auction area and the bid bars are shown when the
        /// security's market has an auction and a single day is drawn; a multi-day trend hides them.
        /// </summary>
        private void is_show_jihe_area()
        {
            if (!is_need_actuion)
                return;
            bool show = is_need_bid_by_market(_security) && mulity_day_trend_count <= 1;
            parent_canvas.has_jihe = show;
            is_need_bid = show;
        }
        /// <summary>
        /// The chart menu's average-line toggle: adds or removes the line only on a real change, so the
        /// same series is not added twice (as TradeTrendAndMaPack's).
        /// </summary>
        public void set_is_show_ma_line(bool is_show)
        {
            if (this.is_need_ma_line == is_show)
            {
                return;
            }
            if (is_show)
            {
                this.parent_canvas.add_series(ma_series, false);
            }
            else
            {
                this.parent_canvas.remove_series(ma_series);
            }
            this.is_need_ma_line = is_show;
        }

        /// <summary>
        /// The lead line of the markets that have one is drawn in the average line's series
        /// (update_replied puts the lead price there), so its toggle is that series' toggle.
        /// </summary>
        public void set_is_show_lead_line(bool is_show)
        {
            if (is_need_lead_line(_security))
            {
                set_is_show_ma_line(is_show);
            }
        }

        /// <summary>
        /// The tech-board auction bars' time line: fields 4 and 5 of the market's auction session
        /// (yyyyMMddHHmm) give its start and end (as VolumePack's). A session without them leaves the line.
        /// </summary>
        private void InitKcbTimeLine()
        {
            string[] timeZone = time_zone_market_info_service.instance.GetAuctiontimeSession(_security).Split(',');
            if (timeZone.Length >= 6)
            {
                DateTime.TryParseExact(timeZone[4], "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime begin);
                DateTime.TryParseExact(timeZone[5], "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime end);
                bid_kcb_Series.total_seconds = (end - begin).TotalSeconds;
                bid_kcb_Series.begin_time = begin;
                bid_kcb_Series.end_time = end;
            }
        }

        /// <summary>
        /// The trend request's day: "0" for the latest day (a futures market's latest history day, or
        /// today elsewhere), else yyyyMMdd (as VolumePack's).
        /// </summary>
        private string to_datetime_string(DateTime date)
        {
            bool latest = _security.Market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures,
                Markets.ZhengZhouFutures, Markets.ForeignFutures, Markets.SpecialFutures)
                ? is_history_lastest_day == true
                : date == DateTime.Today;
            return latest ? "0" : date.ToString("yyyyMMdd");
        }
        /// <summary>
        /// The trading day of a trend reply (002's TrendDataHandler rule): for futures and options, whose
        /// night session belongs to the next trading day, the first point between 08:00 and 09:59, else
        /// the market's trade date, else the first point; for other markets the first point.
        /// </summary>
        private DateTime GetTradeDay(System.Collections.Generic.List<TrendReplyDataItem> trendReplied)
        {
            if (_security.Market.IsChinaFutures() || _security.Market.IsOption() || _security.Market == Markets.ForeignFutures || _security.Market.IsCMERealtimeMarket())
            {
                var morning = trendReplied.Find(item => item.date_time.Hour > 7 && item.date_time.Hour < 10);
                if (morning != null)
                {
                    return morning.date_time;
                }
                if (DateTime.TryParseExact(time_zone_market_info_service.instance.GetTradeDate(_security), "yyyyMMdd",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime trade_date))
                {
                    return trade_date;
                }
            }
            return trendReplied[0].date_time;
        }
        /// <summary>
        /// The trend's information mines (the pre-request starts it when the user's
        /// function_set/information/show_informine_trend is on): the security's mines of the shown day,
        /// each a marker at its minute with its page, which the pane's click handler opens (as
        /// CandlePack's request, by day there). Details are fetched again on the first click.
        /// </summary>
        private async void info_mine_request_strat()
        {
            info_mine_series.is_mouse_left_button_down = false;
            Weldalio.Core.Protocols.DataResponseV2 response = await DataCenterExtension.RequestRealtimeInfoMinesHistoryV2(NewProtocol.DataCenter, this._security);
            if (response.IsBad)
            {
                return;
            }
            InfoMineReplyData replied = new InfoMineReplyData(response);
            DateTime day = is_history_trend ? _history_trend_date.Date : DateTime.Today;
            m_info_mine_series_data.points.Clear();
            foreach (var item in replied.data)
            {
                if (item.time.Date != day)
                {
                    continue;
                }
                var minute = new DateTime(item.time.Year, item.time.Month, item.time.Day, item.time.Hour, item.time.Minute, 0);
                m_info_mine_series_data.points.Add(new discrete_point { date_time = minute, url = item.url });
            }
            info_mine_series.series_data = m_info_mine_series_data;
        }
        /// <summary>
        /// A push before the auction starts belongs to the auction's first minute (002's BaseDataHandler
        /// rule): when the time of day is earlier than the session's first entry (yyyyMMddHHmm),
        /// StartTime becomes that start and the answer is true. A security without an auction keeps
        /// its time; a session of fewer than four entries is not used.
        /// </summary>
        private bool FilterTrendData(DateTime dateKey, ref DateTime StartTime)
        {
            if (!_security.IsAuctionSupportedBySecurity())
            {
                StartTime = dateKey;
                return false;
            }
            string session = time_zone_market_info_service.instance.GetSession(_security);
            if (string.IsNullOrEmpty(session))
            {
                return false;
            }
            string[] entries = session.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (entries.Length >= 4
                && DateTime.TryParseExact(entries[0], "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime auction_start)
                && dateKey.TimeOfDay.Ticks < auction_start.TimeOfDay.Ticks)
            {
                StartTime = auction_start;
                return true;
            }
            return false;
        }
        /// <summary>
        /// The index auction's reply (JSON: an "Auction" or "CloseAuction" array of markettime, newprice,
        /// volume, leadprice, as 023's CallAuctionOperation reads it) as an auction table whose columns
        /// are named Field_{id} like the server's tables: time, latest, latest volume, lead index. A reply
        /// without either array, or one that does not parse, gives null.
        /// </summary>
        private static System.Data.DataTable ConvertJsonResponseToDataTable(string response)
        {
            var columns = new (QuoteField field, string name)[]
            {
                (QuoteFields.date_time, "markettime"), (QuoteFields.latest, "newprice"),
                (QuoteFields.latest_transaction_volume, "volume"), (QuoteFields.lead_index, "leadprice"),
            };
            try
            {
                using (var doc = System.Text.Json.JsonDocument.Parse(response))
                {
                    if (!doc.RootElement.TryGetProperty("Auction", out System.Text.Json.JsonElement auction)
                        && !doc.RootElement.TryGetProperty("CloseAuction", out auction))
                    {
                        return null;
                    }
                    var table = new System.Data.DataTable();
                    foreach (var column in columns)
                    {
                        table.Columns.Add($"Field_{column.field.FieldID}", typeof(double));
                    }
                    foreach (System.Text.Json.JsonElement item in auction.EnumerateArray())
                    {
                        var row = table.NewRow();
                        foreach (var column in columns)
                        {
                            row[$"Field_{column.field.FieldID}"] = item.TryGetProperty(column.name, out var value)
                                && double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : double.NaN;
                        }
                        table.Rows.Add(row);
                    }
                    return table;
                }
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }
    }
}
