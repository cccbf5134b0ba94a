/*
 * Implements ISecurityExtension by forwarding each question about a Security to static SDK
 * classes, and keeps no state. Most classification checks go to the SDK's SeurityExtension. The
 * market name lookup goes to SecurityToMarketExtension, and the future, trading and limit state
 * queries go to the SDK Helpers class.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Util;
using System.Threading.Tasks;
using SdkSeurityExtension = Weldalio.Sdk.SeurityExtension;
using SdkHelpers = Weldalio.Sdk.Helpers;
using SdkSecurityToMarketExtension = Weldalio.Sdk.SecurityToMarketExtension;

namespace Weldalio.Context.Misc
{
    internal class SecurityExtension : Singleton<SecurityExtension> , ISecurityExtension
    {
        public bool CanShowKLineReportExport(Security security)
        {
            return SdkSeurityExtension.CanShowKLineReportExport(security);
        }

        /// <summary>
        /// defaultMarketName defaults to an empty string and is passed on unchanged. The SDK
        /// decides when it is returned in place of a looked-up name.
        /// </summary>
        public string GetMarketName(Security security, string defaultMarketName = "")
        {
            return SdkSecurityToMarketExtension.GetMarketName(security, defaultMarketName);
        }

        public bool IsHSJFundBonds(Security security)
        {
            return SdkSeurityExtension.IsHSJFundBonds(security);
        }

        public bool IsHSJStock(Security security)
        {
            return SdkSeurityExtension.IsHSJStock(security);
        }

        public bool IsHSJStockA(Security security)
        {
            return SdkSeurityExtension.IsHSJStockA(security);
        }

        public bool IsLgt(Security security)
        {
            return SdkSeurityExtension.IsLgt(security);
        }

        public bool IsMaketIndex(Security security)
        {
            return SdkSeurityExtension.IsMaketIndex(security);
        }

        public bool IsRzrq(Security security)
        {
            return SdkSeurityExtension.IsRzrq(security);
        }

        public bool IsStBlock(Security security)
        {
            return SdkSeurityExtension.IsStBlock(security);
        }

        public bool IsSupportCandleState(Security security)
        {
            return SdkSeurityExtension.IsSupportCandleState(security);
        }

        public bool IsSupportTradeDetails(Security security)
        {
            return SdkSeurityExtension.IsSupportTradeDetails(security);
        }

        public bool IsSzt(Security security)
        {
            return SdkSeurityExtension.IsSzt(security);
        }

        /// <summary>
        /// This method and the two below call SdkHelpers rather than the SDK's SeurityExtension.
        /// </summary>
        public bool IsQzxFuture(Security security)
        {
            return SdkHelpers.IsQzxFuture(security);
        }

        /// <summary>
        /// Both arguments go unchanged to SdkHelpers.IsSecurityTrading, and stop_brand_info's
        /// effect on the result is decided there.
        /// </summary>
        public bool IsSecurityTrading(Security cerrent_security, string stop_brand_info)
        {
            return SdkHelpers.IsSecurityTrading(cerrent_security, stop_brand_info);
        }

        /// <summary>
        /// The SDK's task is returned without being awaited, so nothing runs here after it
        /// completes and the caller observes the LimitState.
        /// </summary>
        public Task<LimitState> GetRealtimeLimitState(Security security)
        {
            return SdkHelpers.GetRealtimeLimitState(security);
        }
    }
}
