using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Reponse;

namespace Weldalio.Table
{
    /// <summary>
    /// The quote server requests the tables sort and fill themselves with.
    /// </summary>
    public interface IRequestInterface
    {
        /// <summary>
        /// Securities of a block already fetched, kept per block.
        /// </summary>
        IDictionary<Block, List<Security>> DicBlockIdToCacheSecurities { get; }

        /// <summary>
        /// The fields whose values are shown in brackets beside the field's own.
        /// </summary>
        List<QuoteField> FindFieldByPrimaryKey(Field field);

        /// <summary>
        /// Whether a field's cells show a second value beside their own.
        /// </summary>
        bool IsDoubleFieldCellData(int Id);

        List<Security> GetSecuritiesByBlockIdAsync(Block block);

        Task<ISortMarketReplyData> RequestRelatedSecurities(Security security, int sort_begin, int sort_count, QuoteField sort_field, SortOrder sort_order, string pageId = "", System.DateTime? businessSendTime = null);

        Task<ISortMarketReplyData> RequestSortDataAsync(int block_id, ISecuritySortArg sort_args);

        Task<ISortMarketReplyData> RequestIndustrySortedSecurities(IEnumerable<Security> securities, ISecuritySortArg args);

        Task<IRealtimeReplyData> RequestQuoteFieldData(IEnumerable<Security> securities, IEnumerable<QuoteField> reqFields);

        Task<ISortMarketReplyData> RequestMarketSecurityListAsync(Market market, int sort_begin, int sort_count, Field sort_field, SortOrder sort_order);

        /// <summary>
        /// The securities of the listed markets and codes ("market(code,code)") in sort order, with
        /// their values, and the total.
        /// </summary>
        Task<(IDictionary<Security, Dictionary<Field, object>>, int)> RequestStatssortRealtimeV3(IEnumerable<string> ReMarketes, IEnumerable<string> ReCodeListes, ISecuritySortArg sortArgs);

        Task<TableSortedResult> SecuriteisSortedAsync(IEnumerable<Security> securities, ISecuritySortArg sort_args, bool isSortAll = false);

        Task<TableSortedResult> BlockSortedAsync(int blockId, ISecuritySortArg sort_args);

        /// <summary>
        /// The securities of a block given by its name or id.
        /// </summary>
        Task<IEnumerable<Security>> GetSecurityByBlockId(Block block, string BlockNameOrBlockId);

        /// <summary>
        /// The securities linked to a security (its convertible bond's stock, for example).
        /// </summary>
        IEnumerable<Security> QueryStockLinkCode(Security security);

        IEnumerable<Security> QueryStockLinkCodes(IEnumerable<Security> Securities);
    }
}
