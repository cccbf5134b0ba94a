/*
 * Combines amounts from a list of quote fields, fixed at construction, into two totals named
 * stealingMoney and escapeMoney, then returns one figure built from them. The money-size setting
 * decides how many fields are read and how they are summed. The data-type setting decides which
 * figure is returned. Two Calculator overloads share the same arithmetic: one reads values through
 * DataPool.GetValue, the other reads them from a caller-supplied dictionary keyed by security and
 * then by field, for batch runs. Both check an extra field named Bills, which serves as a divisor,
 * pick a result by type and round it to two decimals, and any unusable input or exception ends as
 * double.NaN.
 */
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;

namespace Weldalio.Core
{
    class CalculatorCapitalFlow :
        CalculatorBase,
        Weldalio.Core.Interfaces.ICalculatorInterface,
        Weldalio.Core.Interfaces.ICalculatorFromDicInterface //批量计算
    {
        /// <summary>
        /// The order of list is a contract. For ALL it must hold the four amounts summed into
        /// stealingMoney, then the four summed into escapeMoney, then Bills: nine fields, indexes 0
        /// to 8. For Big it holds two, two, then Bills: five fields. For any other size it holds
        /// one field per total plus Bills: three fields. A shorter list makes an index read throw,
        /// which the catch in Calculator turns into NaN.
        /// </summary>
        public CalculatorCapitalFlow(QuoteField calcId, CalculatorCapitalFlowMoneySize size, CalculatorCapitalFlowDataType type, params QuoteField[] list)
            : base(calcId, list, null)
        {
            _Size = size;
            // Kept on this instance, and not only passed to the base, so the Calculator overloads
            // can read the fields by position.
            _QuoteList = list;
            _Type = type;
        }
        private QuoteField[] _QuoteList { get; set; }
        /// <summary>
        /// Chooses how many fields are read and how they combine: ALL sums four per total, Big sums
        /// two, and any other value maps one field to each total.
        /// </summary>
        private CalculatorCapitalFlowMoneySize _Size { get; set; }
        /// <summary>
        /// Chooses the returned figure in the switch; only JingEZhanbi and ZongEZhanbi use the
        /// Bills divisor.
        /// </summary>
        private CalculatorCapitalFlowDataType _Type { get; set; }
        /// <summary>
        /// Reads the fields for the security through DataPool.GetValue and builds stealingMoney and
        /// escapeMoney. It returns the figure chosen by _Type as a boxed double rounded to two
        /// decimals, or double.NaN.
        /// </summary>
        public object Calculator(Security security)
        {
            // The totals are nullable and stay null unless every input for the chosen size passes
            // IsDouble, which is how the later HasValue test detects unusable input.
            double? stealingMoney, escapeMoney;
            object Bills;

            try
            {
                stealingMoney = null;
                escapeMoney = null;
                Bills = null;

                if (_Size == CalculatorCapitalFlowMoneySize.ALL)
                {
                    object SuperPurchaseAmountTransaction = DataPool.GetValue(security, _QuoteList[0]);
                    object SuperSaleAmountTransaction = DataPool.GetValue(security, _QuoteList[1]);
                    object BigPurchaseAmountTransaction = DataPool.GetValue(security, _QuoteList[2]);
                    object BigSaleAmountTransaction = DataPool.GetValue(security, _QuoteList[3]);

                    object SuperPurchaseAmountOpening = DataPool.GetValue(security, _QuoteList[4]);
                    object SuperSaleAmountOpening = DataPool.GetValue(security, _QuoteList[5]);
                    object BigPurchaseAmountOpening = DataPool.GetValue(security, _QuoteList[6]);
                    object BigSaleAmountOpening = DataPool.GetValue(security, _QuoteList[7]);

                    Bills = DataPool.GetValue(security, _QuoteList[8]);    // 活跃度 计算需要用到的流通市值

                    if (IsDouble(SuperPurchaseAmountTransaction) && IsDouble(SuperSaleAmountTransaction) &&
                        IsDouble(BigPurchaseAmountTransaction) && IsDouble(BigSaleAmountTransaction) &&

                        IsDouble(SuperPurchaseAmountOpening) && IsDouble(SuperSaleAmountOpening) &&
                        IsDouble(BigPurchaseAmountOpening) && IsDouble(BigSaleAmountOpening))
                    {
                        // Example: four amounts of 10, 20, 30 and 40 give stealingMoney 100; 5, 5,
                        // 5 and 5 in the next four give escapeMoney 20.
                        stealingMoney = (double)SuperPurchaseAmountTransaction + (double)SuperSaleAmountTransaction + (double)BigPurchaseAmountTransaction + (double)BigSaleAmountTransaction;
                        escapeMoney = (double)SuperPurchaseAmountOpening + (double)SuperSaleAmountOpening + (double)BigPurchaseAmountOpening + (double)BigSaleAmountOpening;

                    }
                }
                else if (_Size == CalculatorCapitalFlowMoneySize.Big)
                {
                    object SuperPurchaseAmountTransaction = DataPool.GetValue(security, _QuoteList[0]);
                    object SuperSaleAmountTransaction = DataPool.GetValue(security, _QuoteList[1]);

                    object SuperPurchaseAmountOpening = DataPool.GetValue(security, _QuoteList[2]);
                    object SuperSaleAmountOpening = DataPool.GetValue(security, _QuoteList[3]);

                    Bills = DataPool.GetValue(security, _QuoteList[4]);    // 活跃度 计算需要用到的流通市值

                    if (IsDouble(SuperPurchaseAmountTransaction) && IsDouble(SuperSaleAmountTransaction) &&
                          IsDouble(SuperPurchaseAmountOpening) && IsDouble(SuperSaleAmountOpening))
                    {
                        stealingMoney = (double)SuperPurchaseAmountTransaction + (double)SuperSaleAmountTransaction;
                        escapeMoney = (double)SuperPurchaseAmountOpening + (double)SuperSaleAmountOpening;

                    }
                }
                else
                {
                    // Reached for any size other than ALL and Big: nothing is summed, and the
                    // first field becomes stealingMoney and the second escapeMoney as they are.
                    object SuperPurchaseAmountOpening = DataPool.GetValue(security, _QuoteList[0]);
                    object SuperSaleAmountOpening = DataPool.GetValue(security, _QuoteList[1]);

                    Bills = DataPool.GetValue(security, _QuoteList[2]); // 活跃度 计算需要用到的流通市值

                    if (IsDouble(SuperPurchaseAmountOpening) && IsDouble(SuperSaleAmountOpening))
                    {
                        stealingMoney = (double)SuperPurchaseAmountOpening;
                        escapeMoney = (double)SuperSaleAmountOpening;

                    }
                }

                // A null total means some required input failed IsDouble, so no figure is produced
                // for any _Type.
                if (!stealingMoney.HasValue || !escapeMoney.HasValue)
                {
                    return double.NaN;
                }
                // Only the two types that divide by Bills need it. A non-double, zero or negative
                // Bills stops them before the division, while the other types ignore Bills even
                // when it is missing.
                if (_Type == CalculatorCapitalFlowDataType.JingEZhanbi || _Type == CalculatorCapitalFlowDataType.ZongEZhanbi)
                {
                    if (!IsDouble(Bills) || (double)Bills <= 0)
                    {
                        return double.NaN;    //除数为零 过滤掉
                    }
                }
                // A _Type value not matched by any case leaves the switch without returning and
                // ends in the double.NaN after the catch.
                switch (_Type)
                {
                    case CalculatorCapitalFlowDataType.LiuRu:

                        return RoundSec(stealingMoney.Value);

                    case CalculatorCapitalFlowDataType.LiuChu:

                        return RoundSec(escapeMoney.Value);

                    case CalculatorCapitalFlowDataType.JingE:
                        {
                            // Example: stealingMoney 100 and escapeMoney 20 give 80; a larger
                            // escapeMoney makes the result negative.
                            double? temp = stealingMoney - escapeMoney;

                            return RoundSec(temp.Value);
                        }

                    case CalculatorCapitalFlowDataType.JingEZhanbi:
                        {
                            // Example: stealingMoney 100, escapeMoney 20 and Bills 400 give (80 ×
                            // 100) / 400 = 20, the difference as a percentage of Bills.
                            double? temp = (stealingMoney - escapeMoney) * 100;
                            return RoundSec(temp.Value / (double)Bills);
                        }

                    case CalculatorCapitalFlowDataType.ZongE:
                        {
                            // Example: 100 + 20 gives 120.
                            double? temp = stealingMoney + escapeMoney;
                            return RoundSec(temp.Value);
                        }

                    case CalculatorCapitalFlowDataType.ZongEZhanbi:
                        {
                            // Example: (120 × 100) / 400 gives 30.
                            double? temp = (stealingMoney + escapeMoney) * 100;
                            return RoundSec(temp.Value / (double)Bills);
                        }
                }
            }
            catch (Exception)
            {

            }
            // The empty catch sends every exception here as NaN, with nothing logged; this
            // includes an index past the end of _QuoteList or a failed unbox.
            return double.NaN;
        }
        /// <summary>
        /// Math.Round with a digits argument rounds midpoints to the even digit by default, so
        /// 0.125 becomes 0.12 rather than 0.13.
        /// </summary>
        private double RoundSec(double num)
        {
            return Math.Round(num, 2);
        }
        #region ICalculatorInterface 成员
        /// <summary>
        /// Returns the calc_field inherited from CalculatorBase.
        /// </summary>
        public QuoteField GetCalcField()
        {
            return calc_field;
        }
        #endregion

        #region ICalculatorFromDicInterface 成员

        /// <summary>
        /// Batch counterpart of the DataPool overload, with the same field layout, checks and
        /// rounding. Only the source of the values differs: here they come from
        /// data[security][field].
        /// </summary>
        public object Calculator(Security security, Dictionary<Security, Dictionary<Field, object>> data)
        {
            #region 计算

            try
            {
                // A security absent from data returns NaN up front. A field absent from its
                // dictionary instead makes the indexer throw KeyNotFoundException, which the catch
                // also turns into NaN.
                if (!data.ContainsKey(security))
                {
                    return double.NaN;
                }
                // Holds all field values of this one security; every read below indexes it with a
                // positional field from _QuoteList.
                Dictionary<Field, object> _Value = data[security];
                double? stealingMoney, escapeMoney;
                object Bills;

                stealingMoney = null;
                escapeMoney = null;
                Bills = null;


                if (_Size == CalculatorCapitalFlowMoneySize.ALL)
                {
                    object SuperPurchaseAmountTransaction = _Value[_QuoteList[0]];
                    object SuperSaleAmountTransaction = _Value[_QuoteList[1]];
                    object BigPurchaseAmountTransaction = _Value[_QuoteList[2]];
                    object BigSaleAmountTransaction = _Value[_QuoteList[3]];

                    object SuperPurchaseAmountOpening = _Value[_QuoteList[4]];
                    object SuperSaleAmountOpening = _Value[_QuoteList[5]];
                    object BigPurchaseAmountOpening = _Value[_QuoteList[6]];
                    object BigSaleAmountOpening = _Value[_QuoteList[7]];

                    Bills = _Value[_QuoteList[8]];    // 活跃度 计算需要用到的流通市值

                    if (IsDouble(SuperPurchaseAmountTransaction) && IsDouble(SuperSaleAmountTransaction) &&
                        IsDouble(BigPurchaseAmountTransaction) && IsDouble(BigSaleAmountTransaction) &&

                        IsDouble(SuperPurchaseAmountOpening) && IsDouble(SuperSaleAmountOpening) &&
                        IsDouble(BigPurchaseAmountOpening) && IsDouble(BigSaleAmountOpening))
                    {
                        stealingMoney = (double)SuperPurchaseAmountTransaction + (double)SuperSaleAmountTransaction + (double)BigPurchaseAmountTransaction + (double)BigSaleAmountTransaction;
                        escapeMoney = (double)SuperPurchaseAmountOpening + (double)SuperSaleAmountOpening + (double)BigPurchaseAmountOpening + (double)BigSaleAmountOpening;

                    }
                }
                else if (_Size == CalculatorCapitalFlowMoneySize.Big)
                {
                    object SuperPurchaseAmountTransaction = _Value[_QuoteList[0]];
                    object SuperSaleAmountTransaction = _Value[_QuoteList[1]];

                    object SuperPurchaseAmountOpening = _Value[_QuoteList[2]];
                    object SuperSaleAmountOpening = _Value[_QuoteList[3]];

                    Bills = _Value[_QuoteList[4]];    // 活跃度 计算需要用到的流通市值

                    if (IsDouble(SuperPurchaseAmountTransaction) && IsDouble(SuperSaleAmountTransaction) &&
                          IsDouble(SuperPurchaseAmountOpening) && IsDouble(SuperSaleAmountOpening))
                    {
                        stealingMoney = (double)SuperPurchaseAmountTransaction + (double)SuperSaleAmountTransaction;
                        escapeMoney = (double)SuperPurchaseAmountOpening + (double)SuperSaleAmountOpening;

                    }
                }
                else
                {
                    // Same one-field-per-total mapping as the DataPool overload for sizes other
                    // than ALL and Big.
                    object SuperPurchaseAmountOpening = _Value[_QuoteList[0]];
                    object SuperSaleAmountOpening = _Value[_QuoteList[1]];

                    Bills = _Value[_QuoteList[2]];    // 活跃度 计算需要用到的流通市值

                    if (IsDouble(SuperPurchaseAmountOpening) && IsDouble(SuperSaleAmountOpening))
                    {
                        stealingMoney = (double)SuperPurchaseAmountOpening;
                        escapeMoney = (double)SuperSaleAmountOpening;

                    }
                }

                // Null here means an input failed IsDouble, as in the DataPool overload.
                if (!stealingMoney.HasValue || !escapeMoney.HasValue)
                {
                    return double.NaN;
                }
                // Bills is checked only for the two types that divide by it, before any division.
                if (_Type == CalculatorCapitalFlowDataType.JingEZhanbi || _Type == CalculatorCapitalFlowDataType.ZongEZhanbi)
                {
                    if (!IsDouble(Bills) || (double)Bills <= 0)
                    {
                        return double.NaN;    //除数为零 过滤掉
                    }
                }
                switch (_Type)
                {
                    case CalculatorCapitalFlowDataType.LiuRu:

                        return RoundSec(stealingMoney.Value);

                    case CalculatorCapitalFlowDataType.LiuChu:

                        return RoundSec(escapeMoney.Value);

                    case CalculatorCapitalFlowDataType.JingE:
                        {
                            double? temp = stealingMoney - escapeMoney;

                            return RoundSec(temp.Value);
                        }

                    case CalculatorCapitalFlowDataType.JingEZhanbi:
                        {
                            double? temp = (stealingMoney - escapeMoney) * 100;
                            return RoundSec(temp.Value / (double)Bills);
                        }

                    case CalculatorCapitalFlowDataType.ZongE:
                        {
                            double? temp = stealingMoney + escapeMoney;
                            return RoundSec(temp.Value);
                        }

                    case CalculatorCapitalFlowDataType.ZongEZhanbi:
                        {
                            double? temp = (stealingMoney + escapeMoney) * 100;
                            return RoundSec(temp.Value / (double)Bills);
                        }
                }
            }
            catch (Exception)
            {

            }
            // Any exception in the batch path, including a missing field key, ends here as NaN.
            return double.NaN;

            #endregion
        }
        #endregion

    }
}
