using Weldalio.Core;
using System.Threading.Tasks;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Looks up codes and names per security. The sync and async forms both exist, so do not block
    /// on the async one from the UI thread.
    /// </summary>
    public interface IStockNameCache : IWeldalioInterface
    {
        /// <summary>
        /// Synchronous form of AsyncGetOptionCodeByKey.
        /// </summary>
        string GetOptionCodeByKey(Security security);

        /// <summary>
        /// Asynchronous lookup of the same option code.
        /// </summary>
        Task<string> AsyncGetOptionCodeByKey(Security security);


        /// <summary>
        /// The Quick methods take no await and work only from data already cached.
        /// </summary>
        string QuickGetSecurityExchangeCode(Security security);

        /// <summary>
        /// Maps a code within a market to its real code.
        /// </summary>
        string QuickGetSecurityRealCode(string code, Market market);

        /// <summary>
        /// The enum values below are not in sequence, such as 1, 116 and 101, so keep them as they
        /// are and never reorder or renumber them.
        /// </summary>
        string GetStockNameByType(Security security, StockNameType type);
    }

    /// <summary>
    /// 证券名称类型
    /// </summary>
    public enum StockNameType
    {
        /// <summary>
        /// 未知
        /// </summary>
        UnKnow,

        /// <summary>
        /// 证券名称
        /// </summary>
        SecurityName = 1,

        /// <summary>
        /// 交易代码
        /// </summary>
        TrasactionCode = 116,

        /// <summary>
        /// 证券英文名
        /// </summary>
        EnglishName = 101,

        /// <summary>
        /// 曾用名
        /// </summary>
        AnotherName = 97,

        /// <summary>
        /// 证券历史名称
        /// </summary>
        HistoryName = 104,

        /// <summary>
        /// 证券完整名
        /// </summary>
        FullName = 102,

        /// <summary>
        /// 系统展示代码的方式
        /// </summary>
        ShowCode = 115,

        // The context's name for the short name (证券简称) its callers ask for: the table's security name.
        Abbreviation = SecurityName,
    }
}
