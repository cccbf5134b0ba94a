/*
 * Finds the securities of a block whose realtime ZRZT value, read as a string, equals a given
 * sign, and optionally sorts them by the caller's field. DealNewThree builds its candidates from
 * the first 100 securities at each end of the block's ZRZT order. It then requests ZRZT for the
 * merged list, keeps the matches, and writes them and their count into the passed result object.
 * The two subclasses differ only in the sign they match: "Y" or "D".
 */
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Extension;

namespace Weldalio.Table
{
    public class NewThreeBoardProcessor
    {
        /// <summary>
        /// Shared by both subclasses, which pass only the sign to match; the result object is
        /// filled in place and returned.
        /// </summary>
        protected async Task<ListSecuritiesAndTotalCount> DealNewThree(string sign, ListSecuritiesAndTotalCount listSecuritiesAndTotalCount, Block block, SortOrder sortOrder, Field sortField, IRequestService requestService)
        {
            // Both ends of the ZRZT order are read (ascending, then descending, 100 each) so that
            // securities at either extreme are candidates.
            SortArgs sortArgs = new SortArgs(0, 100, SortOrder.Ascending, QuoteFields.ZRZT);
            DataResponseV2 res = await requestService.RequestInterface.RequestSortedCollectionV2(block.id, sortArgs);
            SortedCollectionReplyData sortedReply = new SortedCollectionReplyData(res, sortArgs);
            // An empty ascending page returns the passed result untouched, and so does an empty
            // descending page, so no request for realtime data is made.
            if (sortedReply.securities.Count == 0)
            {
                return listSecuritiesAndTotalCount;
            }
            sortArgs = new SortArgs(0, 100, SortOrder.Descending, QuoteFields.ZRZT);
            res = await requestService.RequestInterface.RequestSortedCollectionV2(block.id, sortArgs);
            SortedCollectionReplyData sortedReply1 = new SortedCollectionReplyData(res, sortArgs);
            if (sortedReply1.securities.Count == 0)
            {
                return listSecuritiesAndTotalCount;
            }
            // The merged list holds up to 200 entries; a block with fewer than 200 members puts
            // the same security in both pages, e.g. 50 members give 100 entries.
            sortedReply.securities.AddRange(sortedReply1.securities);

            // Only ZRZT is requested, since the filter below reads nothing else.
            var responses = await requestService.RequestInterface.RequestRealtimeV2(sortedReply.securities, new List<QuoteField>() { QuoteFields.ZRZT });
            var replyData = new RealtimeReplyData(responses, new List<QuoteField>() { QuoteFields.ZRZT });
            // Reset runs only after RealtimeReplyData has been built from these responses.
            responses.Reset();
            List<Security> lis = new List<Security>();
            foreach (var item in replyData.data)
            {
                // A security with no ZRZT value in the reply is skipped; a match needs exact
                // string equality with sign, e.g. "Y" matches only "Y".
                if (item.Value.TryGetValue(QuoteFields.ZRZT, out var value)
                    && value.ValueAsString() == sign)
                {
                    lis.Add(item.Key);
                }
            }
            if (lis.Count == 0)
            {
                // No match replaces the list with a new empty one and sets the count to 0,
                // whatever the passed object held.
                listSecuritiesAndTotalCount.ListSecurities = new List<Security>();
                listSecuritiesAndTotalCount.TotalCount = 0;
            }
            else if (lis.Any() && !sortField.Equals(QuoteFields.zero))
            {
                // All matches are sorted in one request, so TotalCount equals the match count and
                // no paging applies. With matches but a zero sortField, the matches are returned
                // unsorted.
                sortArgs = new SortArgs(0, lis.Count, sortOrder, sortField);
                TableSortedResult result = await requestService.RequestInterface.SecuriteisSortedAsync(lis, sortArgs,true);
                listSecuritiesAndTotalCount.ListSecurities = result.Securities.ToList();
                listSecuritiesAndTotalCount.TotalCount = result.Securities.Count;
            }
            else
            {
                listSecuritiesAndTotalCount.ListSecurities = lis;
                listSecuritiesAndTotalCount.TotalCount = lis.Count;
            }


            return listSecuritiesAndTotalCount;
        }
    }
    /// <summary>
    /// Selects the securities whose ZRZT value is "Y".
    /// </summary>
    public class NewThreeBoardNewProcessor : NewThreeBoardProcessor, IExtraSecuritiesProcessor
    {

        public async Task<ListSecuritiesAndTotalCount> ProcessSecuritiesAsync(ListSecuritiesAndTotalCount listSecuritiesAndTotalCount, Block block, SortOrder sortOrder, Field sortField, int begin, int count, IRequestService requestService)
        {
            // begin and count are not forwarded, so the whole match set comes back as one page.
            return await DealNewThree("Y", listSecuritiesAndTotalCount, block, sortOrder, sortField, requestService);
        }
    }

    /// <summary>
    /// Selects the securities whose ZRZT value is "D".
    /// </summary>
    public class NewThreeBoardAddProcessor : NewThreeBoardProcessor, IExtraSecuritiesProcessor
    {
        public async Task<ListSecuritiesAndTotalCount> ProcessSecuritiesAsync(ListSecuritiesAndTotalCount listSecuritiesAndTotalCount, Block block, SortOrder sortOrder, Field sortField, int begin, int count, IRequestService requestService)
        {
            return await DealNewThree("D", listSecuritiesAndTotalCount, block, sortOrder, sortField, requestService);
        }
    }
}
