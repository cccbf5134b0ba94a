using System;
using Weldalio.Sdk.TradeData;

namespace Weldalio.Sdk
{
    public static partial class NewProtocol
    {
        /// <summary>
        /// The held positions as the grids watch them: PositionChanged is raised with the sender
        /// whenever the trade data's positions change (PositionManager.PositionChanged).
        /// </summary>
        public static class PositionStock
        {
            public static event Action<object> PositionChanged;

            static PositionStock()
            {
                PositionManager.PositionChanged += (sender, e) => PositionChanged?.Invoke(sender);
            }
        }
    }
}
