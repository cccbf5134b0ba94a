using Weldalio.Core;

namespace Weldalio.Interface
{
    /// <summary>
    /// One chosen leg of an option strategy: the option, its underlying, its strike, whether it is
    /// a call and whether the leg buys it, and whether its strike carries the "A" mark of an
    /// adjusted contract.
    /// </summary>
    public class OptionStrategySelectModel
    {
        public OptionStrategySelectModel()
        {
        }

        public OptionStrategySelectModel(Security optionSecurity, Security targetSecurity, double executePrice, bool isCall, bool isBuy)
        {
            OptionSecurity = optionSecurity;
            TargetSecurity = targetSecurity;
            ExecutePrice = executePrice;
            IsCall = isCall;
            IsBuy = isBuy;
        }

        public Security OptionSecurity { get; set; }

        public Security TargetSecurity { get; set; }

        public double ExecutePrice { get; set; }

        public bool IsCall { get; set; }

        public bool IsBuy { get; set; }

        public bool IsAppendA { get; set; }

        /// <summary>
        /// The option's latest price, as the calculator last requested or was pushed it.
        /// </summary>
        public double OptLatest { get; set; }

        /// <summary>
        /// Whole days from today to the option's exercise day (0 once it has passed).
        /// </summary>
        public int LeftDays { get; set; }

        /// <summary>
        /// The underlying's smallest price move.
        /// </summary>
        public double PriceStep { get; set; }
    }
}
