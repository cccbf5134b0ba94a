using System;
using System.IO;

namespace Product.B2B
{
    /// <summary>
    /// The trade client's settings (branches, trade servers, certificate sign-in, safety limits), read
    /// once from xiadan.ini beside the trade client (trade_commands.XiadanPath). A missing file or
    /// setting reads as an empty string.
    /// </summary>
    class TradeIniReader : IniFileReader
    {
        public static TradeIniReader Instanse { get; } = new TradeIniReader();

        private TradeIniReader()
            : base(Path.ChangeExtension(Path.GetFullPath(Weldalio.Sdk.trade_commands.XiadanPath), ".ini"))
        {
        }
    }
}
