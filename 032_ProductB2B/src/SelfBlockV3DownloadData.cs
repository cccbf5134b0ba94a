/*
 * Deserialization shapes for a block-list download. Block names and order arrive as one text
 * field, and each block's stocks arrive as another text field.
 */
using System.Text.Json.Serialization;

namespace Product.B2B
{
    public class BlockListData
    {
        [JsonPropertyName("version")]
        public long BlocksVersion { set; get; }

        [JsonPropertyName("groups")]
        public string BlockIdNameText { set; get; }

        [JsonPropertyName("group")]
        public BlockData[] DetailedBlocks { set; get; }
    }

    public class BlockData
    {
        [JsonPropertyName("version")]
        public long StockVersion { set; get; }

        [JsonPropertyName("groupId")]
        public int BlockId { set; get; }

        [JsonPropertyName("tempId")]
        public string TempId { set; get; }

        /// <summary>
        /// Maps the "tmpId" spelling onto the same TempId, so either JSON name fills it; if both
        /// appear, the one read last wins.
        /// </summary>
        [JsonPropertyName("tmpId")]
        public string TempId2 { set => TempId = value; get => TempId; }

        [JsonPropertyName("stocks")]
        public string DetailedStocks { set; get; }
    }
}
