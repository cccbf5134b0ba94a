/*
 * Decides whether an indicator pack may be opened; only the two candle pack keys can ever be
 * refused.
 */
namespace Weldalio.Sdk
{
    /// <summary>
    /// 游客的股票指标使用策略
    /// </summary>
    public class GuestIndicatorPolicy
    {
        /// <summary>
        /// packKey是否是可以被游客使用的指标
        /// </summary>
        public static bool IsAllowOpenIndicator(string packKey)
        {
            if (packKey == IndicatorKeys.Candle9ZhuanPack
                || packKey == IndicatorKeys.CandleBbiPack)
            {
                // 同花顺版本禁用9转目标线和买卖点组合
                if (Helpers.GetSpecialConfig(Functions.Disable_Guest_Use_Jalsavan_Candle_Target, true))
                {
                    // With the config switch on, only non-guest tokens may open these packs.
                    return NewProtocol.CurrentToken.IsGuest == false;
                }
            }

            // Other keys, or these keys with the switch off, are always allowed.
            return true;
        }
    }
}
