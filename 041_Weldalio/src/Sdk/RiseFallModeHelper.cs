/*
 * Chooses the reference price and the quote columns for rise/fall figures according to the
 * security's market and the global RiseType.ShowRiseType mode. GetPreviousPrice and
 * GetPreviousValue make the same kind of choice over two dictionary shapes, falling back from one
 * field to the next when a value is missing or NaN. The field getters map the current mode to a
 * column through FieldOfMode.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Core.Extension;
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public static class RiseFallModeHelper
    {
        /// <summary>
        /// 获取前收价，考虑根据涨跌类型计算前收价
        /// </summary>
        /// <param name="security"></param>
        /// <param name="currentData"></param>
        /// <returns></returns>
        public static double GetPreviousPrice(Security security, Dictionary<Field, FieldValue> currentData)
        {
            double yesCp;
            // Markets outside home futures, and home futures or options in NormalModel, compare
            // with the previous settlement and then the previous close. In OpenDiffAll, home
            // futures and options try today's open first. Any other case uses the previous close.
            if (security.Market.IsNotHomeFutures() || ((security.Market.IsHomeFutures() || security.Market.IsOption()) && Api.Quotes.RiseType.ShowRiseType == RiseType.RiseFallModeType.NormalModel))
            {
                yesCp = GetFieldPrice(currentData, QuoteFields.pre_settlement);
                if (double.IsNaN(yesCp))
                {
                    yesCp = GetFieldPrice(currentData, QuoteFields.prev_close);
                }
            }
            else if ((security.Market.IsHomeFutures() || security.Market.IsOption()) && Api.Quotes.RiseType.ShowRiseType == RiseType.RiseFallModeType.OpenDiffAll)
            {
                yesCp = GetFieldPrice(currentData, QuoteFields.open);
                if (double.IsNaN(yesCp))
                {
                    yesCp = GetFieldPrice(currentData, QuoteFields.pre_settlement);
                }
                if (double.IsNaN(yesCp))
                {
                    yesCp = GetFieldPrice(currentData, QuoteFields.prev_close);
                }
            }
            else
            {
                yesCp = GetFieldPrice(currentData, QuoteFields.prev_close);
            }
            // NaN is returned when every field tried is missing or NaN.
            return yesCp;
        }

        public static double GetFieldPrice(Dictionary<Field, FieldValue> currentData, Field field)
        {
            // NaN marks a missing field, so callers can chain fallbacks with double.IsNaN instead
            // of checking keys.
            double price = double.NaN;
            if (currentData.ContainsKey(field))
            {
                price = currentData[field].ValueAsDouble();
            }
            return price;
        }

        public static double GetPreviousValue(Security security, Dictionary<Field, Object> dic)
        {
            // prev_close is the value returned unless a branch below finds a usable replacement.
            dic.TryGetValue(QuoteFields.prev_close, out var prevClose);
            var yesCp = prevClose.ValueAsDouble();
            // This condition also requires a pre_settlement entry; without one, control moves to
            // the else-if, which changes the value only in OpenDiffAll.
            if ((security.Market.IsNotHomeFutures() || ((security.Market.IsHomeFutures() || security.Market.IsOption()) && Api.Quotes.RiseType.ShowRiseType == RiseType.RiseFallModeType.NormalModel))
                && dic.TryGetValue(QuoteFields.pre_settlement, out var pre_settlement))
            {
                var preSettlement = pre_settlement.ValueAsDouble();
                if (!double.IsNaN(preSettlement))
                {
                    yesCp = preSettlement;
                }
            }
            else if (security.Market.IsHomeFutures() || security.Market.IsOption())
            {
                if (Api.Quotes.RiseType.ShowRiseType == RiseType.RiseFallModeType.OpenDiffAll)
                {
                    // Pre-settlement is tried only when open is present but NaN; with no open
                    // entry at all, the previous close is kept, unlike in GetPreviousPrice.
                    if (dic.TryGetValue(QuoteFields.open, out var openValue))
                    {
                        var open = openValue.ValueAsDouble();
                        if (!double.IsNaN(open))
                        {
                            yesCp = open;
                        }
                        else
                        {
                            if (dic.TryGetValue(QuoteFields.pre_settlement, out var yesClosePrice))
                            {
                                var preSettlement = yesClosePrice.ValueAsDouble();
                                if (!double.IsNaN(preSettlement))
                                {
                                    yesCp = preSettlement;
                                }
                            }
                        }
                    }
                }
            }
            return yesCp;
        }

        /// <summary>
        /// The rise column of the current mode, the one the header schemes put in place of any rise
        /// column: the futures rise by the previous close, the rise by the previous settlement, or the
        /// rise by the open; in the other modes the default futures rise.
        /// </summary>
        public static QuoteField GetRiseFallField()
        {
            return FieldOfMode(QuoteFields.futures_rise_amount, QuoteFields.rise_amount_byPreClose, QuoteFields.rise_amount_byOpen, QuoteFields.futures_rise_amount);
        }

        /// <summary>The rise-rate column of the current mode, as GetRiseFallField; the default rise rate otherwise.</summary>
        public static QuoteField GetRiseFallPercentField()
        {
            return FieldOfMode(QuoteFields.futures_rise_percentage, QuoteFields.rise_percentage_byPreClose, QuoteFields.rise_percentage_byOpen, QuoteFields.rise_percentage);
        }

        /// <summary>
        /// Example: in RiseFallByOpen, GetRiseFallPercentField gets rise_percentage_byOpen. In
        /// NormalModel or OpenDiffAll the otherwise argument is returned, which for
        /// GetRiseFallField is the same field as its byPrevClose argument.
        /// </summary>
        private static QuoteField FieldOfMode(QuoteField byPrevClose, QuoteField byPrevSettle, QuoteField byOpen, QuoteField otherwise)
        {
            switch (Api.Quotes.RiseType.ShowRiseType)
            {
                case RiseType.RiseFallModeType.RiseFallByPrevClose:
                    return byPrevClose;
                case RiseType.RiseFallModeType.RiseFallByPrevSettle:
                    return byPrevSettle;
                case RiseType.RiseFallModeType.RiseFallByOpen:
                    return byOpen;
                default:
                    return otherwise;
            }
        }
    }
}
