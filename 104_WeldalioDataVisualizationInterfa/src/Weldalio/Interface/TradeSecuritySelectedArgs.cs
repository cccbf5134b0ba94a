using Weldalio.Core;

namespace Weldalio.Interface
{
    /// <summary>
    /// A security picked for trading from an option grid's bid/ask cell: which security, buying or selling, a
    /// call or a put, and the grid cell it was picked from.
    /// </summary>
    public class TradeSecuritySelectedArgs : DataGridBaseEventArgs
    {
        public TradeSecuritySelectedArgs()
        {
        }

        public TradeSecuritySelectedArgs(Security security, bool isBuy, bool isCall, IPaintGridCellModel cellModel)
        {
            Security = security;
            IsBuy = isBuy;
            IsCall = isCall;
            CellModel = cellModel;
        }

        public Security Security { get; set; }

        public bool IsBuy { get; set; }

        public bool IsCall { get; set; }

        public IPaintGridCellModel CellModel { get; set; }
    }
}
