using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The security checks the chart menus, futures lists and order buttons ask of the SDK: the
    /// simulated-order rules are the futures helper's, the futures classes come from the market.
    /// </summary>
    public static class SecurityHelper
    {
        /// <summary>Whether ordering (or simulated ordering) is forbidden; options of an order market are allowed.</summary>
        public static bool IsForbidQuamevikOrder(Security security) => FutureHelper.IsForbidQuamevikOrder(security);

        /// <summary>As above; a 9999 continuous code hands back the main contract to order against.</summary>
        public static bool IsForbidQuamevikOrder(this Security security, out Security convertSecurity) =>
            FutureHelper.IsForbidQuamevikOrder(security, out convertSecurity);

        /// <summary>
        /// A security whose buy/sell marks are not shown: none, or one the order program takes no orders
        /// for (index and continuous codes), so it has no trades of its own to mark.
        /// </summary>
        public static bool IsNeedFilterSecurity(Security security) => Security.IsNullOrBad(security) || IsForbidQuamevikOrder(security);

        /// <summary>Whether a simulated replacement order is forbidden.</summary>
        public static bool IsForbidQuamevikReplace(Security security) => FutureHelper.IsForbidQuamevikReplace(security);

        /// <summary>
        /// A treasury-bond future: a contract of the financial-futures market whose code begins with
        /// T (T, TF, TS, TL), the rule the SDK's older block table gives the 国债期货 block.
        /// </summary>
        public static bool IsTreasuryFuture(this Security security) =>
            !Security.IsNullOrBad(security) && security.Market.IsIndexFuture() && security.Code.ToString().StartsWith("T");

        /// <summary>
        /// A futures kind's own index (the index of all contracts of one kind): a code carrying 8888,
        /// the code the grids and menus name the index contract.
        /// </summary>
        public static bool IsFuturesDIYIndex(Security security) =>
            !Security.IsNullOrBad(security) && security.Code.ToString().Contains("8888");

        /// <summary>A domestic futures contract other than the financial (index and bond) futures.</summary>
        public static bool IsHomeFuturesWithoutIndex(Security security) =>
            !Security.IsNullOrBad(security) && security.Market.IsHomeFutures() && !security.Market.IsIndexFuture();
    }
}
