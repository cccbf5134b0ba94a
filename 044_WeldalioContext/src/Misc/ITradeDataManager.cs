using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Caches trade account data and raises events when it loads or changes.
    /// </summary>
    public interface ITradeDataManager : IWeldalioInterface
    {
        /// <summary>
        /// 交易账户改变
        /// </summary>
        event AccountInfosChangedHandler AccountInfosChanged;

        /// <summary>
        /// 交易账户列表
        /// </summary>
        event AccountInfosChangedHandler AccountLoaded;

        /// <summary>
        /// 交易账户是否已登录
        /// </summary>
        bool IsTradeAccountLogin { get; }

        /// <summary>
        /// Current trade accounts.
        /// </summary>
        List<AccountInfo> AccountList { get; }

        /// <summary>
        /// 缓存交易账户信息，
        /// </summary>
        /// <param name="xmldata">xml账户信息</param>
        void SaveTradeAccount(string xmldata);

        /// <summary>
        /// 交易账户信息
        /// </summary>
        public delegate void AccountInfosChangedHandler(List<AccountInfo> listinfos);
    }
}
