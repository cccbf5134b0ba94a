using System;

namespace Product.B2B
{
    /// <summary>
    /// The trade client's settings (branches, trade servers, certificate sign-in, safety limits), read
    /// once from xiadan.ini beside the trade client (trade_commands.XiadanIniPath). A missing file or
    /// setting reads as an empty string.
    /// </summary>
    class TradeIniReader : IniFileReader
    {
        public static TradeIniReader Instanse { get; } = new TradeIniReader();

        private TradeIniReader()
            : base(Weldalio.Sdk.trade_commands.XiadanIniPath)
        {
        }
    }
}
