/*
 * Top-level reply for the text-based block-list download; its BlockList is built lazily from
 * BlockListData.
 */
using System.Text.Json.Serialization;

namespace Product.B2B
{
    public class SelfBlockV3DownloadRespond
    {
        [JsonPropertyName("flag")]
        public int Flag { set; get; }

        [JsonPropertyName("msg")]
        public string Message { set; get; }

        [JsonPropertyName("data")]
        public BlockListData BlockListData { set; get; }

        private BlockList _BlockList;

        /// <summary>
        /// The first read parses through BlockListDataExtensions and caches the non-null result for
        /// later reads.
        /// </summary>
        public BlockList BlockList
        {
            get
            {
                if (_BlockList == null)
                {
                    _BlockList = BlockListDataExtensions.ParseToBlockList(BlockListData);
                }
                return _BlockList;
            }
        }
    }
}
