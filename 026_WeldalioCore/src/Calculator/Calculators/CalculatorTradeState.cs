/*
 * Derives a trading-state label from the stop_brand string held in Protocols.DataPool. The second
 * character is checked first, and "0" there means suspended (停牌) regardless of the first
 * character; otherwise the first character selects the phase. An empty string, an unknown code or
 * a failed read gives "--".
 */
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core.Calculator.Calculators
{
    public class CalculatorTradeState : CalculatorBase, ICalculatorInterface
    {

        public CalculatorTradeState()
            : base(QuoteFields.TradeState, new[] { QuoteFields.stop_brand })
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                // A null value makes ToString throw, which the catch turns into "--".
                string stop_brand_string = Protocols.DataPool.GetValue(security, QuoteFields.stop_brand).ToString();

                // This test runs before the first-character checks, so "T0" reports 停牌 rather than
                // 连续竞价 (continuous auction).
                if (stop_brand_string.Length >= 2 && stop_brand_string.Substring(1, 1) == "0")
                {
                    return "停牌";
                }

                // Letters map as follows: S and E both give closed (闭市), C call auction, T
                // continuous auction, P suspended, M and N the recoverable and unrecoverable
                // circuit-breaker periods, U closing auction, A continuous auction closed, H
                // after-hours fixed-price trading.
                if (stop_brand_string.Length >= 1)
                {
                    string stop_brand_value = stop_brand_string.Substring(0, 1);
                    if (stop_brand_value == "S")
                    {
                        return "闭市";
                    }
                    else if (stop_brand_value == "C")
                    {
                        return "集合竞价";
                    }
                    else if (stop_brand_value == "T")
                    {
                        return "连续竞价";
                    }
                    else if (stop_brand_value == "E")
                    {
                        return "闭市";
                    }
                    else if (stop_brand_value == "P")
                    {
                        return "停牌";
                    }
                    else if (stop_brand_value == "M")
                    {
                        return "可恢复交易的熔断时段";
                    }
                    else if (stop_brand_value == "N")
                    {
                        return "不可恢复交易的熔断时段";
                    }
                    else if (stop_brand_value == "U")
                    {
                        return "收盘竞价";
                    }
                    else if (stop_brand_value == "A")
                    {
                        return "连续竞价关闭";
                    }
                    else if (stop_brand_value == "H")
                    {
                        return "盘后固定价格交易";
                    }
                }

            }
            catch (Exception)
            {
                return "--";
            }
            return "--";
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
