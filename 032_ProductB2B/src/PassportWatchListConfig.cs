/*
 * Decides which watch list features to show from the product configuration's watch list version
 * and switches, together with whether the current token is a guest's. Phone binding and the online
 * block need a signed-in user, while online watch list pushes depend on the version: never for
 * local only, non-guests for V2 and V3, and everyone for V2ServiceNumber.
 */
using System;
using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    ///  穿透配置项
    /// </summary>
    internal static class PassportWatchListConfig
    {
        /// <summary>
        /// 是否出现绑定手机
        /// </summary>
        public static bool IsShowV3StockBinding()
        {
            return NotGuest() && B2BProduct.Config.WatchListVersion == WatchListVersion.V3 &&
                   B2BProduct.Config.EnableShowBindPhoneEntry;
        }

        /// <summary>
        /// 显示在线自选股块
        /// </summary>
        public static bool EnableOnlineSelfBlock()
        {
            return NotGuest() && B2BProduct.Config.EnableOnlineSelfBlock;
        }

        /// <summary>
        /// 是否显示在线自选股推送
        /// 此配置是给行情使用的
        /// </summary>
        public static bool EnableOnlineWatchList()
        {
            // The general switch comes first, so a disabled push is off for every version.
            if (!B2BProduct.Config.EnableOnlineWatchList) return false;

            switch (B2BProduct.Config.WatchListVersion)
            {
                case WatchListVersion.OnlyLocal:
                    return false;
                case WatchListVersion.V2:
                    return NotGuest();
                case WatchListVersion.V3:
                    return NotGuest();
                case WatchListVersion.V2ServiceNumber:
                    return true;
                default:
                    // A version with no case here throws rather than returning a default.
                    throw new NotImplementedException($"增加了新的自选股板块, 但是未增加响应处理");
            }
        }

        /// <summary>
        /// Reads the current token on each call, so the answers follow a sign-in or sign-out
        /// without caching.
        /// </summary>
        private static bool NotGuest()
        {
            return !NewProtocol.CurrentToken.IsGuest;
        }

    }
}
