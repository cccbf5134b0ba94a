using Flight.Base;

namespace Weldalio.Sdk.FuturePro
{
    /// <summary>
    /// Whether condition orders, and reverse (反手) condition orders, can be placed for a trading
    /// account (016's ChartSettingControl enables its condition-line settings by it, once the order
    /// program is signed in). No file tells one broker's support from another's, so each holds
    /// for a signed-in account and not without one.
    /// </summary>
    public static class ConditionHelper
    {
        public static bool SupportCondiOrder(BrokerAccount account)
        {
            return account != null;
        }

        public static bool SupportReverseCondiOrder(BrokerAccount account)
        {
            return SupportCondiOrder(account);
        }
    }
}
