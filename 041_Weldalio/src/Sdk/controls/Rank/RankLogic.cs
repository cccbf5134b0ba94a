/*
 * Works out where the user's own orders stand in the queue of order volumes at one price level.
 * RankController filters today's orders from TradePointManager by side and exact price and finds
 * each order's volume in a queue list. It sums the entries ahead of that order into a number and a
 * text line, returned as EntrustInfoDto rows for EntrustItemList. GetEntrustItems and GetFrontInfo
 * do similar work for a delegate index, giving unfilled amounts and the shares ahead of an order.
 * RefreshEntrustInfo and GetEntrustItems return empty lists unless a trade account is logged in.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Weldalio.Sdk.controls.Rank
{
    public class RankController
    {
        public RankController()
        {
        }

        public static string ActivitedFlg { get; } = "isActivated";
        static readonly object _lockObject = new object();

        /// <summary>
        /// Lazily created under _lockObject with a second null check inside the lock. Because the
        /// constructor is public, other instances can still be made alongside this one.
        /// </summary>
        static RankController _current;
        public static RankController Instance
        {
            get
            {
                if (_current == null)
                {
                    lock (_lockObject)
                    {
                        if (_current == null)
                        {
                            _current = new RankController();
                        }
                    }
                }
                return _current;
            }
        }


        /// <summary>
        /// Returns the queue rows sorted by SumHands and a flag that is true once any order of the
        /// given side matches the price exactly. The flag is set even when that order's volume is
        /// not found in ListData. With no type given, or no login, it returns an empty list and
        /// false.
        /// </summary>
        public (List<EntrustInfoDto>, bool) RefreshEntrustInfo(Security security, double price, List<long> ListData, EntrustType? type = null, bool needConvertToHands = true, string rankPre = "前方排队：")
        {
            List<EntrustInfoDto> resultList = new List<EntrustInfoDto>();
            bool myOrder = false;
            if (TradeAccountManger.instance.IsTradeAccountLogin)
            {
                if (!type.HasValue)
                {
                    return (resultList, myOrder);
                }
                // Side matching compares order_direct with the name of the type value.
                var dataList = TradePointManager.instance.GetSecurityTodayDatas(security).Where(p => p.order_direct == type.ToString()).ToList();
                foreach (XiaDanTradeData ie in dataList)
                {
                    if (security.Market.Info.ShareCountPerUnit > 0)
                    {
                        if (ie.price == price)
                        {
#pragma warning disable IDE0018 // 内联变量声明
                            string entrustCount;
#pragma warning restore IDE0018 // 内联变量声明

                            //成交量/市场单位量
                            entrustCount = (ie.wtsl.ValueAsDouble() / security.Market.Info.ShareCountPerUnit).ToString("F0");

                            //索引
#pragma warning disable IDE0039 // 使用本地方法
                            Func<long, bool> hasSame = (l => { return VolumePanle.ConvertToHands(l, security.Market.Info.ShareCountPerUnit).ToString("F0") == entrustCount; });
                            // When needConvertToHands is false, queue values are compared as raw
                            // integers with the order's count text. For example, wtsl 500 with 100
                            // shares per unit gives "5", which matches a queue entry of 5.
                            Func<long, bool> sameWithoutMark = (l => { return l.ToString() == entrustCount; });
#pragma warning restore IDE0039 // 使用本地方法

#pragma warning disable IDE0039 // 使用本地方法
                            // Only the first queue entry with the same volume is taken. Several
                            // orders of equal size therefore all rank at that one position.
                            var hasSameIndex = needConvertToHands ? ListData.FindIndex(p => { return hasSame(p); }) : ListData.FindIndex(p => { return sameWithoutMark(p); });
#pragma warning restore IDE0039 // 使用本地方法
                            if (hasSameIndex >= 0)
                            {
                                var (sumHands, rankInfo) = CaculeMarkInfo(security, hasSameIndex, ListData, price, needConvertToHands);
                                resultList.Add(new EntrustInfoDto()
                                {
                                    EntrustCount = entrustCount,
                                    Id = ie.ID,
                                    Price = ie.price,
                                    RankInfo = rankPre + rankInfo,
                                    SumHands = sumHands
                                });
                            }
                            // Set inside the price match, whether or not a queue position was
                            // found.
                            myOrder = true;//是本人委托
                        }
                    }
                }
                return (resultList.OrderBy(p => p.SumHands).ToList(), myOrder);
            }
            return (resultList, myOrder);
        }
        /// <summary>
        /// 排名及数量计算
        /// </summary>
        /// <param name="security"></param>
        /// <param name="index"></param>
        /// <param name="listData"></param>
        /// <param name="localPrice">委托价格</param>
        public (double, string) CaculeMarkInfo(Security security, int index, List<long> listData, double localPrice, bool needConvertToHands = true)
        {
            // Sums the entries before index, which are the orders ahead in the queue. Index 0
            // gives a sum of 0.
            var secUnit = GetSecurityUnit(security);
            string content = "";
            double sumHands = needConvertToHands ? listData.Take(index).Sum(l => VolumePanle.ConvertToHands(l, security.Market.Info.ShareCountPerUnit)) : listData.Take(index).Sum(l => l);
            // With the money setting on, the text is price × sumHands × 100 in yuan. For example,
            // price 10 with 5 hands gives 5000元.
            if (personal_center.instance.GetValue("basic_set/Keyboard/Money") == "true")
            {
                content = FieldTextConverter.Convert(Core.FieldDataType.Money, localPrice * sumHands * 100, null) + "元";
            }
            else
            {
                // The "万" form is used only above 10000. For example, 23456 hands gives "2.35万手"
                // and exactly 10000 gives "10000手". Bond markets add no unit.
                content = (sumHands > 10000 ? $"{(sumHands / 10000).ToString("F2")}万" : sumHands.ToString("F0")) + secUnit;

            }
            return (sumHands, content);
        }
        /// <summary>
        /// The user's open orders (reported or partly filled) of today at this exact price on the board's side, as
        /// the queue display looks them up: the unfilled amount in shares, with no placing time held (any time
        /// matches). The limit-up queue (Delegate) is the buy side. Empty unless a trade account is logged in.
        /// </summary>
        public static List<EntrustSimpleItem> GetEntrustItems(Security security, double price, Weldalio.Sdk.EntrustType type)
        {
            if (!TradeAccountManger.instance.IsTradeAccountLogin || Security.IsNullOrBad(security))
            {
                return new List<EntrustSimpleItem>();
            }
            // Any value other than Sell maps to the buy side B.
            var direct = type == Weldalio.Sdk.EntrustType.Sell ? EntrustType.S.ToString() : EntrustType.B.ToString();
            return TradePointManager.instance.GetSecurityTodayDatas(security)
                .Where(p => p.order_direct == direct && p.price == price && (p.order_status == 1 || p.order_status == 2))
                .Select(p => new EntrustSimpleItem { WTAmount = (long)(p.wtsl - p.cjsl), WTTime = DelegateSearchIndexConst.MatchAny })
                .ToList();
        }

        /// <summary>
        /// Where the user's order stands in a price's queue: its record and the shares ahead of it, with those shares
        /// as text in the board's unit (as <see cref="CaculeMarkInfo"/> writes them) and their money at the price.
        /// Null when no order of that amount is in the queue.
        /// </summary>
        public static (Weldalio.Core.Interfaces.Interface.Reponse.IOrderLevelItem Record, long Offset, string FrontVolume, string FrontMoney)? GetFrontInfo(IDelegateIndex index, Security security, double price, long amount, DateTime time)
        {
            // Null when the index is null or FirstOrDefault finds no entry for that amount and
            // time.
            if (index?.FirstOrDefault(amount, time) is not { } found)
            {
                return null;
            }
            // The volume text converts Offset to hands. The money below multiplies the price by
            // Offset directly.
            double hands = VolumePanle.ConvertToHands(found.Offset, security.Market.Info.ShareCountPerUnit);
            string volume = (hands > 10000 ? $"{(hands / 10000).ToString("F2")}万" : hands.ToString("F0")) + Instance.GetSecurityUnit(security);
            string money = FieldTextConverter.Convert(Core.FieldDataType.Money, price * found.Offset, null) + "元";
            return (found.Record, found.Offset, volume, money);
        }

        /// <summary>
        /// Bond markets get no unit because their volumes are not converted to hands. Every other
        /// market gets "手".
        /// </summary>
        public string GetSecurityUnit(Security security)
        {
            string unit = "手";
            if (security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond))
                unit = "";//可转债不做手转换
            return unit;
        }

    }

    /// <summary>
    /// 买卖五档委托Item项
    /// </summary>
    public class EntrustInfoDto
    {
        /// <summary>
        /// Matched against the trade record's ID and against the checkbox Tag in EntrustItemList.
        /// IsChecked defaults to true, so new rows start checked.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 委托数
        /// </summary>
        public string EntrustCount { get; set; }
        /// <summary>
        /// 排名委托提示信息
        /// </summary>
        public string RankInfo { get; set; }
        /// <summary>
        /// 委托价格
        /// </summary>
        public double Price { get; set; }
        /// <summary>
        /// 前方委托单之和（手为单位）
        /// </summary>
        public double SumHands { get; set; }
        /// <summary>
        /// checkbox状态
        /// </summary>
        public bool IsChecked { get; set; } = true;

    }

}
