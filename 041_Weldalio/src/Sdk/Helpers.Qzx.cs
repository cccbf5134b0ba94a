using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// Whether a security is a stock-index future, the securities the index-future layouts give
        /// their QZX volume packs (IndicatorConfigManager) and whose QZXCCBHL field is shown as a whole
        /// number (the rule that the QZX packs' place implies).
        /// </summary>
        public static bool IsQzxFuture(this Security security)
        {
            return !Security.IsNullOrBad(security) && security.Market.IsIndexFuture();
        }
    }
}
