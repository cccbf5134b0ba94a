/*
 * Holds dispatcher names as shared string constants, so code that refers to a dispatcher by name
 * uses one spelling. The class has only static fields, so it is used without creating an instance.
 */
namespace Weldalio.Api.Quotes.Protocols.Api.Define
{
    internal class DispatcherDefine
    {
        public static readonly string MarketV4 = "MarketV4";

        public static readonly string MarketCalc = "MarketCalc";

        public static readonly string MarketV2 = "MarketV2";

        public static readonly string StatsCalc = "StatsCalc";

        public static readonly string MarketExt = "MarketExt";

        public static readonly string OptionBlock = "OptionBlock";

        public static readonly string PersonalMessage = "PersonalMessage";

        public static readonly string Telsatix = "Telsatix";

        public static readonly string RealFundFlowIntrady = "RealFundFlowIntrady";

        public static readonly string RealFundFlowPreMarket = "RealFundFlowPreMarket";

        public static readonly string RealFundFlowPostMarket = "RealFundFlowPostMarket";
    }
}
