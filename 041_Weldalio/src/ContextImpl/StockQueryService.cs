/*
 * Answers session questions for a security: its current trade status with readable labels, the
 * trade days around a date, and whether a date is a trade day. GetTradeStatusAsync is the main
 * path. It fills a StockTradeStatusInfo with market labels and checks recent trade dates from
 * MarketTimeManager. It makes sure time_zone_market_info_service holds session data, fetching
 * today's time info if needed, then classifies the time against auction and trading windows and
 * derives period text and message from that status. Trade-day queries go through DataAccessor,
 * with market code and domain chosen by GetMarketCode.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.MarketData.Registry;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.ContextImpl
{
    /// <summary>
    /// 盘中状态查询
    /// </summary>
    class StockQueryService: Singleton<StockQueryService>, IStockStatusQueryService
    {
        /// <summary>
        /// Both accessors are read once when the singleton is constructed and kept for the life of
        /// this instance.
        /// </summary>
        private IDataAccessor DataAccessor { get; } = WeldalioContextHelper.DataAccessor;
        private IWeldalioContext WeldalioContext { get; } = WeldalioContextHelper.WeldalioContext;

        /// <summary>
        /// Same realtime limit state as LimitStateManager.GetRealtimeLimitState, through the shared
        /// Helpers call.
        /// </summary>
        public Task<Weldalio.Context.LimitState> GetStockLimitState(Weldalio.Core.Security security) => Helpers.GetRealtimeLimitState(security);

        /// <summary>
        /// 盘中状态查询
        /// </summary>
        public async Task<StockTradeStatusInfo> GetTradeStatusAsync(Weldalio.Core.Security security, DateTime currentTime)
        {
            // Status starts as ClosedMarket with no period or message, which is what callers get
            // if the time-info request below fails.
            var info = new StockTradeStatusInfo()
            {
                Code = security.Code.ToString(),
                Market = GetMarketType(security.Market),
                MarketName = GetMarketDisplayName(security.Market),
                CurrentTime = currentTime,
                TradeStatus = TradeStatus.ClosedMarket
            };

            // Asks for the last two trade dates up to currentTime; a returned date whose day of
            // month equals currentTime's marks IsTradeDay true.
            var dates = await WeldalioContext.AppBusiness.MarketTimeManager.GetLastTradeDate(currentTime, security, 2);
            info.IsTradeDay = dates.Any(it => it.Day == currentTime.Day);

            // Session data is requested only when GetSession returns null or empty; the raw reply
            // string is stored with SaveData so GetTradeStatus can read the windows from the same
            // service.
            if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(security)))
            {
                var resp = await DataCenterExtension.RequestTodayTimeInfoV2(NewProtocol.DataCenter, security);
                // On a bad reply the partly filled info goes back: ClosedMarket, IsTradeDay
                // already set, no period or message.
                if (resp.IsBad)
                {
                    return info;
                }
                time_zone_market_info_service.instance.SaveData(security, resp.AsString());
            }

            // Order matters: period text and message are both derived from TradeStatus, and the
            // message also reads IsTradeDay.
            info.TradeStatus = GetTradeStatus(security, currentTime);
            info.TradePeriod = ParseTradeClass(info.TradeStatus, info.IsTradeDay);
            info.Message = BuildMessage(info);
            return info;
        }

        /// <summary>
        /// Classifies time by testing windows in a fixed order: opening auction, closing auction,
        /// any trading session, then the gap between the two auctions, else closed. Bounds are
        /// inclusive, so a time equal to an auction's stop still counts as that auction, and an
        /// auction wins over an overlapping session.
        /// </summary>
        TradeStatus GetTradeStatus(Weldalio.Core.Security security, DateTime time)
        {
            var pre_market_times = time_zone_market_info_service.instance.GetAuctionTimeSpan(security);
            // A null window skips this test instead of failing.
            if (pre_market_times != null && pre_market_times.start <= time && pre_market_times.stop >= time)
            {
                return TradeStatus.PreMarket;
            }
            // Passing true returns the window that this method treats as the post-market auction.
            var post_market_times = time_zone_market_info_service.instance.GetAuctionTimeSpan(security, true);
            if (post_market_times != null && post_market_times.start <= time && post_market_times.stop >= time)
            {
                return TradeStatus.PostMarket;
            }
            //交易日的交易时段
            var in_trades = time_zone_market_info_service.instance.GetTradeTime(security);
            // Any one session containing the time is enough; the result of GetTradeTime is
            // enumerated without a null check, so it must be a sequence.
            bool is_in_trading = in_trades.Any(it => (it.start <= time && it.stop >= time));
            if (is_in_trading)
            {
                return TradeStatus.InTrading;
            }
            // These are lifted comparisons: if either auction window is null the test is false and
            // the time falls to ClosedMarket. Example: pre-auction stop 09:25, post-auction start
            // 15:00, time 11:45 outside every session gives TradingHalt.
            if (pre_market_times?.stop < time && time < post_market_times?.start)
            {
                return TradeStatus.TradingHalt;
            }

            return TradeStatus.ClosedMarket;
        }

        /// <summary>
        /// Alternative classifier built on MarketDataService and limited to Hong Kong markets;
        /// other markets, or a missing open or close time, give UnKnow.
        /// </summary>
        TradeStatus GetTradeStatusV1(Weldalio.Core.Security security, DateTime time)
        {
            // 只支持港股
            if (!security.Market.IsOneOfHongkong())
            {
                return TradeStatus.UnKnow;
            }

            var openTime = MarketDataService.Instance.GetOpenTime(security);
            var closeTime = MarketDataService.Instance.GetCloseTime(security);
            if (openTime == null || closeTime == null)
            {
                return TradeStatus.UnKnow;
            }

            // Outside the open–close range the result is ClosedMarket before any auction or
            // session is tested.
            if (time < openTime || time > closeTime)
            {
                return TradeStatus.ClosedMarket;
            }

            var callPeriods = MarketDataService.Instance.GetCallAuctionPeriods(security);
            // Comparing with == true turns a null period list into false rather than an exception.
            if (callPeriods?.Any(it => it.Contains(time)) == true)
            {
                return TradeStatus.PreMarket;
            }

            // A time inside the closing call auction is reported as ClosedMarket here, where
            // GetTradeStatus reports PostMarket.
            var closeCallPeriods = MarketDataService.Instance.GetClosingCallAuctionPeriods(security);
            if (closeCallPeriods?.Any(it => it.Contains(time)) == true)
            {
                return TradeStatus.ClosedMarket;
            }

            var tradingPeriods = MarketDataService.Instance.GetTradingPeriods(security);
            if (tradingPeriods != null && tradingPeriods.Any(it => it.Contains(time)) == true)
            {
                return TradeStatus.InTrading;
            }

            // Inside open–close but in no auction or trading period, the time counts as a halt.
            return TradeStatus.TradingHalt;
        }

        /// <summary>
        /// 获取交易日期
        /// </summary>
        public async Task<IReadOnlyList<DateTime>> GetTradeDaysAsync(Weldalio.Core.Security security, DateTime dateTime, long next, long prev)
        {
            // Collects trade days around dateTime. next and prev go into the trade-date
            // parameters, and parsed yyyyMMdd strings are merged in a HashSet, so a date in both
            // lists appears once. dateTime's own date is added when the backend flags it as a
            // trading day, and the result is sorted newest first.
            var days = new HashSet<DateTime>();
            // When GetMarketCode returns false, the market code and domain stay as the parameter
            // factory set them.
            var parameters = DataAccessor.ParameterFactory.Business.CreateTradeDateParameters(dateTime, next, prev);

            if (GetMarketCode(security.Market, out var marketName, out var marketCode))
            {
                parameters.MarketCode = marketCode;
                parameters.Domain = marketName;
            }

            var result = await DataAccessor.QueryTradeDateAsync(parameters);
            // A null value or any error code yields an empty list rather than an exception.
            if (result.Value == null || result.Value.ErrorCode != Weldalio.Core.Interfaces.DataAccess.Business.BussinessResponseCode.ErrorNone)
            {
                return days.ToList();
            }

            var res = result.Value;
            if (res.Data != null)
            {
                if (res.Data.NextDates != null)
                {
                    foreach (var day in res.Data.NextDates)
                    {
                        // Strings that are not exactly eight digits in yyyyMMdd form are skipped
                        // silently; parsed dates carry a midnight time.
                        if (DateTime.TryParseExact(day, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out var tmp))
                        {
                            days.Add(tmp);
                        }
                    }
                }
                if (res.Data.PrevDates != null)
                {
                    foreach (var day in res.Data.PrevDates)
                    {
                        if (DateTime.TryParseExact(day, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out var tmp))
                        {
                            days.Add(tmp);
                        }
                    }
                }
                if (res.Data.IsTradingDay != null)
                {
                    if (res.Data.IsTradingDay == true)
                    {
                        // Built from year, month and day only, so dateTime's time part is dropped
                        // and the entry merges with a parsed date of the same day.
                        days.Add(new DateTime(dateTime.Year, dateTime.Month, dateTime.Day));
                    }
                }
            }

            // Newest first; the HashSet has already removed duplicates.
            return days.OrderByDescending(it => it).ToList();
        }

        /// <summary>
        /// Asks for zero next and one previous date only to read the backend's IsTradingDay flag;
        /// an error code, missing Data or a null flag all count as not a trade day.
        /// </summary>
        public async Task<bool> IsTradeDayAsync(Core.Security security, DateTime dateTime)
        {
            var parameters = DataAccessor.ParameterFactory.Business.CreateTradeDateParameters(dateTime, 0, 1);
            if (GetMarketCode(security.Market, out var marketName, out var marketCode))
            {
                parameters.MarketCode = marketCode;
                parameters.Domain = marketName;
            }

            var result = await DataAccessor.QueryTradeDateAsync(parameters);
            if (result.Value == null || result.Value.ErrorCode != Weldalio.Core.Interfaces.DataAccess.Business.BussinessResponseCode.ErrorNone)
            {
                return false;
            }

            var res = result.Value;
            if (res.Data != null)
            {
                if (res.Data.IsTradingDay != null)
                {
                    return res.Data.IsTradingDay == true;
                }
            }

            return false;
        }

        /// <summary>
        /// Picks the trade-date market code and domain. Markets passing the SH/SZ, A-share,
        /// new-three/Beijing, B-share, bond or fund checks get "212001" and "cn"; Hong Kong stocks
        /// and futures get "212200" and "hk". Any other market still receives the cn pair but
        /// returns false, and callers then leave the parameters unchanged.
        /// </summary>
        bool GetMarketCode(Weldalio.Core.Market market, out string marketName, out string marketCode)
        {
            if (market.IsOneOfSHSZ() || market.IsOneOfShanghaiShenzhenStockA() || market.IsOneOfNewThreeOrBeiJing() ||
                market.IsOneOfStockB() || market.IsOneofBonds() || market.IsOneOfFund())
            {
                marketCode = "212001";
                marketName = "cn";
                return true;
            }
            else if (market.IsOneOfHongkong() || market.IsHongKongFutures())
            {
                marketCode = "212200";    // 港股交易日期 Market: 212200
                marketName = "hk";
                return true;
            }

            marketName = "cn";
            marketCode = "212001";      // A股交易日期 Market: 212001
            return false;
        }

        /// <summary>
        /// Returns a Chinese market-family label. Checks run top to bottom and the first match
        /// wins, so a market passing an earlier test never reaches a later one. For example, a
        /// market for which IsOption is true returns 期货 from the futures check.
        /// </summary>
        string GetMarketType(Weldalio.Core.Market market)
        {
            // 股票市场：A股、港股、美股、英股
            if (market.IsOneOfSHSZ() || market.IsOneOfShanghaiShenzhenStockA() || market.IsOneOfNewThreeOrBeiJing() || market.IsOneOfStockB() || market.IsOneofBonds() || market.IsOneOfFund())
            {
                return "A股";
            }
            if (market.IsOneOfHongkong() || market.IsHongKongFutures())
            {
                return "港股";
            }
            if (market.IsOneOfUsa())
            {
                return "美股";
            }

            // 期货市场：期货类型（股指期货、商品期权等）
            if (market.IsFutureStock() || market.IsOneOfForeign() || market.IsFutureOrSpot() || market.IsOption())
            {
                return "期货";
            }


            // 其他市场类型
            if (market.IsOneOfForeign())
            {
                return "外汇";
            }

            if (market.IsOneOfUK())
            {
                return "英股";
            }
            if (market.IsProOrderOption())
            {
                return "期权";
            }

            if (market.IsFuturesIndex() || market.IsIndexFuture() || market.CanSupportLeadIndex())
            {
                return "期货指数";
            }

            return "其他";
        }

        /// <summary>
        /// Maps the market's ToString text to a Chinese display name by matching MarketTypeDefine
        /// member names, which nameof keeps in step with the enum. Any market not listed is shown
        /// as its raw ToString text rather than an empty label.
        /// </summary>
        string GetMarketDisplayName(Weldalio.Core.Market market)
        {
            switch (market.ToString())       // 使用枚举字符串值先做二次处理
            {
                case nameof(MarketTypeDefine.USHA):
                    return "上证A股";
                case nameof(MarketTypeDefine.USZA):
                    return "深证A股";
                case nameof(MarketTypeDefine.USHI):
                    return "上证指数";
                case nameof(MarketTypeDefine.USZI):
                    return "深证指数";
                case nameof(MarketTypeDefine.USHT):
                    return "风险警示板";
                case nameof(MarketTypeDefine.USTM):
                    return "北交所";
                case nameof(MarketTypeDefine.USHC):
                    return "上证CDR";
                case nameof(MarketTypeDefine.USZC):
                    return "深证CDR";
                case nameof(MarketTypeDefine.USHP):
                    return "上证退市整理";
                case nameof(MarketTypeDefine.USZP):
                    return "深证退市整理";
                case nameof(MarketTypeDefine.USHB):
                    return "上证B股";
                case nameof(MarketTypeDefine.USZB):
                    return "深证B股";
                case nameof(MarketTypeDefine.USZJ):
                    return "深证基金";
                case nameof(MarketTypeDefine.USHJ):
                    return "上证基金";
                case nameof(MarketTypeDefine.USHD):
                    return "上证债券";
                case nameof(MarketTypeDefine.USZD):
                    return "深证债券";
                case nameof(MarketTypeDefine.USTA):
                    return "新三板A";
                case nameof(MarketTypeDefine.USTB):
                    return "新三板B";
                case nameof(MarketTypeDefine.USTT):
                    return "新三板创新层";
                case nameof(MarketTypeDefine.USTI):
                    return "新三板指数";
                case nameof(MarketTypeDefine.USTD):
                    return "北交所/可转债";
                case nameof(MarketTypeDefine.UHKM):
                    return "港股";
                case nameof(MarketTypeDefine.UHKG):
                    return "港股冠捷认购";
                case nameof(MarketTypeDefine.UHKT):
                    return "港股基金";
                case nameof(MarketTypeDefine.UHKW):
                    return "港股涡轮";
                case nameof(MarketTypeDefine.UHKD):
                    return "港股牛熊证";
                case nameof(MarketTypeDefine.UHKB):
                    return "港股B股";
                case nameof(MarketTypeDefine.UHKI):
                    return "恒生指数";
                case nameof(MarketTypeDefine.UHFI):
                    return "港股期货";
                case nameof(MarketTypeDefine.UHFF):
                    return "港股指数期货";
                case nameof(MarketTypeDefine.UHFS):
                    return "港股股票期货";
                case nameof(MarketTypeDefine.UHFR):
                    return "港股利率期货";
                case nameof(MarketTypeDefine.UHFZ):
                    return "港股其他期货";
                case nameof(MarketTypeDefine.UFIH):
                    return "港股同花顺指数";
                case nameof(MarketTypeDefine.UNYN):
                    return "纽交所";
                case nameof(MarketTypeDefine.UNYA):
                    return "美国证交所(AMEX)";
                case nameof(MarketTypeDefine.UNQQ):
                    return "纳斯达克QQQ";
                case nameof(MarketTypeDefine.UNQS):
                    return "纳斯达克";
                case nameof(MarketTypeDefine.UNYC):
                    return "纽交所统一";
                case nameof(MarketTypeDefine.UNYI):
                    return "纽交所AMEX";
                case nameof(MarketTypeDefine.UNQI):
                    return "粉单市场";
                case nameof(MarketTypeDefine.UFII):
                    return "美股指数";
                case nameof(MarketTypeDefine.UUSD):
                    return "BATS纽交所";
                case nameof(MarketTypeDefine.UUSA):
                    return "BATS纳斯达克";
                case nameof(MarketTypeDefine.UAOS):
                    return "美股期权";
                case nameof(MarketTypeDefine.UNYP):
                    return "纽交所期权";
                case nameof(MarketTypeDefine.UNQB):
                    return "纽交所B";
                case nameof(MarketTypeDefine.UNQP):
                    return "纽交所P";
                case nameof(MarketTypeDefine.UNQE):
                    return "纽交所E";
                case nameof(MarketTypeDefine.UCFS):
                    return "上海期货交易所";
                case nameof(MarketTypeDefine.UCFD):
                    return "大连商品交易所";
                case nameof(MarketTypeDefine.UCFZ):
                    return "郑州商品交易所";
                case nameof(MarketTypeDefine.UIFB):
                    return "股指期货";
                case nameof(MarketTypeDefine.USGG):
                    return "上海黄金交易所";
                case nameof(MarketTypeDefine.UCFI):
                    return "商品指数";
                case nameof(MarketTypeDefine.UCMN):
                    return "外盘期货";
                case nameof(MarketTypeDefine.UFIS):
                    return "CME特殊期货";
                case nameof(MarketTypeDefine.UCMS):
                    return "伦敦ICE";
                case nameof(MarketTypeDefine.UCMC):
                    return "贵金属现货";
                case nameof(MarketTypeDefine.UCTF):
                    return "CBOT期货";
                case nameof(MarketTypeDefine.UNXF):
                    return "NYMEX期货";
                case nameof(MarketTypeDefine.UCXF):
                    return "COMEX期货";
                case nameof(MarketTypeDefine.UMEF):
                    return "CME期货";
                case nameof(MarketTypeDefine.UCFT):
                    return "大连商品期权";
                case nameof(MarketTypeDefine.UCFL):
                    return "郑州商品期权";
                case nameof(MarketTypeDefine.UCFX):
                    return "上海期权";
                case nameof(MarketTypeDefine.USOO):
                    return "上交所标的期权";
                case nameof(MarketTypeDefine.UZOO):
                    return "深交所标的期权";
                case nameof(MarketTypeDefine.UZZI):
                    return "中证指数";
                case nameof(MarketTypeDefine.USWS):
                    return "申万指数";
                case nameof(MarketTypeDefine.UFXI):
                    return "外汇指数";
                case nameof(MarketTypeDefine.UFXB):
                    return "基本汇率";
                case nameof(MarketTypeDefine.UFXR):
                    return "反向汇率";
                case nameof(MarketTypeDefine.UFXC):
                    return "交叉汇率";
                case nameof(MarketTypeDefine.UFXN):
                    return "普通外汇";
                case nameof(MarketTypeDefine.UEUA):
                    return "英国股票";
                case nameof(MarketTypeDefine.UEUI):
                    return "英股指数";
                case nameof(MarketTypeDefine.URFI):
                    return "同花顺指数";
                case nameof(MarketTypeDefine.URFA):
                    return "同花顺行业指数";
                default:
                    return market.ToString();
            }
        }

        /// <summary>
        /// Describes a futures-type market in Chinese; the first matching check in the order shown
        /// wins, and anything unmatched gets the generic futures-market text.
        /// </summary>
        string GetFuturesDescription(Core.Market market)
        {
            if (market.IsChinaFutures())
            {
                return "国内期货市场（上海、大连、郑州期货交易所）";
            }
            if (market.IsCMERealtimeMarket())
            {
                return "CME芝加哥商品交易所期货市场";
            }
            if (market.IsHongKongFutures())
            {
                return "香港期货市场";
            }
            if (market.IsOneOfForeign())
            {
                return "外盘期货市场（伦敦ICE、纽约等）";
            }
            if (market.IsOption())
            {
                return "期权市场";
            }
            if (market.IsOneOf(Markets.ShangHaiGold))
            {
                return "上海黄金交易所现货合约";
            }
            if (market.IsOneOf(Markets.PreciousMetal))
            {
                return "贵金属现货市场";
            }
            return "期货市场";
        }


        /// <summary>
        /// Turns a status into its Chinese period label; a status with no case, such as UnKnow,
        /// returns 未知.
        /// </summary>
        string ParseTradeClass(TradeStatus status, bool isTradeDay)
        {
            switch (status)
            {
                case TradeStatus.PreMarket:
                    return "盘前集合竞价";
                case TradeStatus.InTrading:
                    return "盘中交易";
                case TradeStatus.TradingHalt:
                    return "盘中休市";
                case TradeStatus.PostMarket:
                    return "盘后集合竞价";
                case TradeStatus.ClosedMarket:
                    return "闭市";
            }

            return "未知";
        }

        /// <summary>
        /// Picks the message by priority: non-trade day first, then halt, then the IsCallAuction
        /// flag, then each status in turn. Because IsTradeDay is tested first, a non-trade day
        /// reads 非交易日/休市 whatever the status. Example: IsTradeDay true, InTrading, IsCallAuction
        /// false gives 交易中.
        /// </summary>
        string BuildMessage(StockTradeStatusInfo info)
        {
            if (!info.IsTradeDay)
            {
                return "非交易日/休市";
            }

            if (info.TradeStatus == TradeStatus.TradingHalt)
            {
                return "盘中休市";
            }
            if (info.IsCallAuction)
            {
                return "集合竞价中";
            }
            if (info.TradeStatus == TradeStatus.ClosedMarket)
            {
                return "已收盘";
            }
            if (info.TradeStatus == TradeStatus.PreMarket)
            {
                return "盘前";
            }
            if (info.TradeStatus == TradeStatus.InTrading)
            {
                return "交易中";
            }
            if (info.TradeStatus == TradeStatus.PostMarket)
            {
                return "盘后";
            }

            // Only a status outside the five handled ones, such as UnKnow, yields an empty
            // message.
            return string.Empty;
        }
    }
}
