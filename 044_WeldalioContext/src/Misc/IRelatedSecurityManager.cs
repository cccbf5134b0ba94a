using Weldalio.Core;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 有相关证券的品种，如A股和H股是一家公司，且该公司的股票在AH两个交易范本上市。如中国石化
    /// </summary>
    public interface IRelatedSecurityManager : IWeldalioInterface
    {
        /// <summary>
        /// 获取证券源对应的相关证券
        /// </summary>
        /// <param name="src">源证券</param>
        /// <returns>没有时返回null</returns>
        Security GetRelatedSecurity(Security src);

        /// <summary>
        /// 获取证券源对应的相关证券名称
        /// </summary>
        /// <param name="src">源证券</param>
        /// <returns>没有时返回null</returns>
        string GetRelatedSecurityName(Security src);
    }
}
