/*
 * Assembles a Telsatix request from data IDs, include and exclude ranges, sort settings and paging
 * values. Include and Exclude take any range info type, so one request can, for example, include a
 * markets range and exclude a codes range.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix
{
    [Protocol("Telsatix")]
    [ProtocolJsonTelsatixReq]
    public class TelsatixRequestModel : ITelsatixRequestModel
    {
        [ProtocolStringArray("data_ids")]
        public IEnumerable<string> DataIds { get; set; }

        [NormalSubscribeSubModelItem("include")]
        public ITelsatixRequestRangeInfo Include { get; set; }

        [NormalSubscribeSubModelItem("exclude")]
        public ITelsatixRequestRangeInfo Exclude { get; set; }

        [ProtocolNormalV4("sort_id")]
        public string SortId { get; set; }

        [ProtocolNormalV4("sort_type")]
        public string SortType { get; set; }

        /// <summary>
        /// Both paging values start at -1, the same value given to their attributes as the default.
        /// </summary>
        [ProtocolNormalNumberV4("page_begin", -1)]
        public int PageBegin { get; set; } = -1;

        [ProtocolNormalNumberV4("page_size", -1)]
        public int PageSize { get; set; } = -1;

        /// <summary>
        /// The only property here without a protocol attribute.
        /// </summary>
        public Dictionary<string, string> ExtraHeaders { get; set; }
    }
}
