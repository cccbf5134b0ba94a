/*
 * Converts between TradeClass values and string keys. One method compares a key against
 * StringTable entries, and the other returns TradeClassDefinition constants.
 */
using App.Text;
using Com.Weldalio.GmsClient.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Define;

namespace Weldalio.Core
{
    public static class TradeClassHelper
    {
        public static TradeClass GetTradeClassFromKey(string tradeClassKey)
        {
            // The checks run in order with ordinal string equality, and a key that matches none of
            // them falls through to TradeClass.All.
            if (tradeClassKey == StringTable.Text230())
                return TradeClass.PreMarket;
            if (tradeClassKey == StringTable.Text229())
                return TradeClass.Intraday;
            if (tradeClassKey == StringTable.Text231())
                return TradeClass.PostMarket;
            if (tradeClassKey == StringTable.Text232())
                return TradeClass.Current;
            if (tradeClassKey == StringTable.Text233())
                return TradeClass.Closed;
            return TradeClass.All;
        }

        public static string GetTradeClassKey(TradeClass tradeClass)
        {
            switch (tradeClass)
            {
                case TradeClass.PreMarket:
                    return TradeClassDefinition.PreMarket;
                case TradeClass.Intraday:
                    return TradeClassDefinition.Intraday;
                case TradeClass.PostMarket:
                    return TradeClassDefinition.PostMarket;
                case TradeClass.Current:
                    return TradeClassDefinition.Current;
                case TradeClass.Closed:
                    return TradeClassDefinition.Closed;
                // TradeClass.All and any other value without its own case get the Intraday key.
                default:
                    return TradeClassDefinition.Intraday;
            }
        }
    }
}
