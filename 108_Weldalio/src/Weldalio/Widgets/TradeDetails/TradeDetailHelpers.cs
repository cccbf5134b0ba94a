/*
 * Static helpers for the trade detail views. They choose resource keys for direction marks and
 * colors from a price change or a bid type code, and format amount and volume text. GetTradeTime
 * maps a time into the security's trading session and may first fetch and cache today's time info.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using System;
using System.Threading.Tasks;
using TimeHelper = Weldalio.Util.TimeHelper;

namespace Weldalio.Widgets.TradeDetails
{
    public class TradeDetailHelpers
    {

        /// <summary>
        /// 价格标志
        /// </summary>
        /// <param name="curPrice"></param>
        /// <param name="prePrice"></param>
        /// <returns></returns>
        public static string GetPriceImage(double curPrice, double prePrice, Security security, bool withColor = false)
        {
            // This key is returned when either price is not positive, the security is null or bad,
            // or no branch below finds a change.
            string UpMarkKey = "";
            UpMarkKey = "DrawingGroup.TradeDetail.Unchanged";
            if (prePrice <= 0 || curPrice <= 0 || Security.IsNullOrBad(security)) return UpMarkKey;
            // Securities for which IsHSJFundBonds is false get only a plain rise or down mark from
            // a direct comparison; the rest can also get large marks. withColor selects the key
            // variant that has a dot after TradeDetail.
            if (!security.IsHSJFundBonds())
            {
                if (curPrice < prePrice)
                {
                    UpMarkKey = !withColor ? "DrawingGroup.TradeDetailDownMark" : "DrawingGroup.TradeDetail.DownMark";
                }
                else if (curPrice > prePrice)
                {
                    UpMarkKey = !withColor ? "DrawingGroup.TradeDetailRiseMark" : "DrawingGroup.TradeDetail.RiseMark";
                }
                return UpMarkKey;
            }

            // At a price of 100 or more, a move of 1 or more is large. Below 100, the cutoff is 2%
            // of the price but at least 0.3. Example: at 20 the cutoff is 0.4, so a rise from 19.5
            // is large; at 10 the cutoff is 0.3.
            if (curPrice >= 100)
            {
                if ((curPrice - prePrice) >= 1)
                {
                    UpMarkKey = !withColor ? "DrawingGroup.TradeDetailLargeRiseMark" : "DrawingGroup.TradeDetail.LargeRiseMark";
                }
                else if ((prePrice - curPrice) >= 1)
                {
                    UpMarkKey = !withColor ? "DrawingGroup.TradeDetailLargeDownMark" : "DrawingGroup.TradeDetail.LargeDownMark";
                }
                else if ((curPrice - prePrice) > 0.0000001)
                {
                    UpMarkKey = !withColor ? "DrawingGroup.TradeDetailRiseMark" : "DrawingGroup.TradeDetail.RiseMark";
                }
                else if ((prePrice - curPrice) > 0.0000001)
                {
                    UpMarkKey = !withColor ? "DrawingGroup.TradeDetailDownMark" : "DrawingGroup.TradeDetail.DownMark";
                }
            }
            else
            {
                double priceRange = Math.Max(0.3, curPrice * 0.02);
                if ((curPrice - prePrice) >= priceRange)
                {
                    UpMarkKey = !withColor ? "DrawingGroup.TradeDetailLargeRiseMark" : "DrawingGroup.TradeDetail.LargeRiseMark";
                }
                else if ((prePrice - curPrice) >= priceRange)
                {
                    UpMarkKey = !withColor ? "DrawingGroup.TradeDetailLargeDownMark" : "DrawingGroup.TradeDetail.LargeDownMark";
                }
                else if ((curPrice - prePrice) > 1E-08)
                {
                    UpMarkKey = !withColor ? "DrawingGroup.TradeDetailRiseMark" : "DrawingGroup.TradeDetail.RiseMark";
                }
                else if ((prePrice - curPrice) > 1E-08)
                {
                    UpMarkKey = !withColor ? "DrawingGroup.TradeDetailDownMark" : "DrawingGroup.TradeDetail.DownMark";
                }
            }

            return UpMarkKey;
        }


        /// <summary>
        /// 价格颜色
        /// </summary>
        /// <param name="curPrice"></param>
        /// <param name="prePrice"></param>
        /// <returns></returns>
        public static string GetPriceColor(double curPrice, double prePrice)
        {
            // Differences of 1e-7 or less either way give DataUnchanged.
            if (curPrice - prePrice > 0.0000001) return BrushKeys.DataRise;
            if (prePrice - curPrice > 0.0000001) return BrushKeys.DataFall;

            return BrushKeys.DataUnchanged;
        }

        /// <summary>
        /// 委买委卖颜色
        /// </summary>
        /// <param name="bitType"></param>
        /// <returns></returns>
        public static string GetBidsColor(int bitType)
        {
            // Any code other than these five gives DataUnchanged.
            if (bitType == 1 || bitType == 17)
                return BrushKeys.DataFall;// 卖
            if (bitType == 5 || bitType == 16 || bitType == 21)
                return BrushKeys.DataRise;// 买

            return BrushKeys.DataUnchanged;
        }
        /// <summary>
        /// 格式化显示成交额
        /// 100；1.5万；100万
        /// </summary>
        /// <param name="amount">金额，单位为元</param>
        /// <returns></returns>
        public static string FormatAmount(double amount)
        {
            string strAmount;
            // Below 10,000 the amount is shown whole. Below 95,000 it is shown in 万 with one
            // decimal, so 15,000 gives 1.5万. From 95,000 it is shown in whole 万, so 120,000 gives
            // 12万. Negative amounts take the first branch.
            if (amount < 10000) strAmount = amount.ToString("F0");
            else if (amount < 95000) strAmount = string.Format("{0:F1}万", amount / 10000);
            else strAmount = string.Format("{0:F0}万", amount / 10000);

            return strAmount;

        }

        /// <summary>
        /// 格式化显示成交量（手）
        /// </summary>
        /// <param name="volume">成交量，单位为股</param>
        /// <returns></returns>
        public static string FormatVolume(double volume, Security security)
        {
            // Divides shares by the market's ShareCountPerUnit and rounds to whole lots. Example:
            // 1,230 shares at 100 per unit gives 12.
            double orderVol = volume / security.Market.Info.ShareCountPerUnit;
            string strVol = orderVol.ToString("F0");

            return strVol;
        }

        /// <summary>
        /// 获取目标时间在交易时段中的位置
        /// </summary>
        /// <returns></returns>
        public static async Task<DateTime> GetTradeTime(Security security, DateTime targetTime)
        {
            var result = targetTime;

            var session = time_zone_market_info_service.instance.GetSession(security);
            // When no session is cached, today's time info is fetched and saved. The session is
            // then read again.
            if (string.IsNullOrEmpty(session))
            {
                var resp = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(security, "", null);
                time_zone_market_info_service.instance.SaveData(security, resp.AsString());
                session = time_zone_market_info_service.instance.GetSession(security);
            }
            // If the session is still empty after the fetch, the target time is returned
            // unchanged.
            if (string.IsNullOrEmpty(session))
            {
                return result;
            }

            // A failed conversion is logged, and the target time is returned unconverted.
            try
            {
                var convert = Helpers.GetTimeConvertArg(security, false, security);
                var tradeTime = Weldalio.Core.TradeTimeSpanCollectionHelper.GetTradeTime(security.Market, session, convert);
                result = TimeHelper.GetTradeTimePosition(result, tradeTime);
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Info("获取前几分钟的交易时间错误 " + ex.ToString(), true);
            }

            return result;
        }

        /// <summary>
        /// 内外盘标志
        /// </summary>
        /// <param name="bids"></param>
        public static void GetDirStyle(int bids, out string dirTextKey, out string dirTextColor)
        {

            // Only codes 5 and 1 get a label. Other codes, including 16, 17 and 21 that
            // GetBidsColor colors, get an empty key and DataUnchanged.
            if (bids == 5)
            {
                dirTextKey = "TradeDetail.BuyIn";
                dirTextColor = Weldalio.UI.BrushKeys.DataRise;
            }
            else if (bids == 1)
            {
                dirTextKey = "TradeDetail.SellOut";
                dirTextColor = Weldalio.UI.BrushKeys.DataFall;
            }
            else
            {
                dirTextKey = "";
                dirTextColor = Weldalio.UI.BrushKeys.DataUnchanged;
            }


        }
    }
}
