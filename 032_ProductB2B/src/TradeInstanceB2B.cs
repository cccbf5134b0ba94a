using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// The B2B editions' trading session with the order client (the running
    /// <see cref="trader_instance.instance"/> from the product's start): the shared session, and the
    /// order window's show mode, which the pages set and the order client is told of.
    /// </summary>
    public class TradeInstanceB2B : trader_instance
    {
        public void SetTradeMode(TradeChangeShowMode mode)
        {
            (trade_commands.instance as TradeCommandsB2B)?.SendMinMaxToTrade(mode);
        }
    }
}
