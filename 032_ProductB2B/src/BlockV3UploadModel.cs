/*
 * JSON shapes for uploading block groups: a list-level version plus one entry per block with its
 * name, server id, stocks text and stock version.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Product.B2B
{
    public class BlocksDataUploadModel
    {
        [JsonPropertyName("groupVersion")]
        public long BlocksVersion { set; get; }

        [JsonPropertyName("group")]
        public List<BlockUploadData> BlockData { set; get; } = new List<BlockUploadData>();
    }

    public class BlockUploadData
    {
        /// <summary>
        /// Initial ServerId when none is assigned.
        /// </summary>
        public const int SERVER_ID_IGNORE_VALUE = -1;

        [JsonPropertyName("groupName")]
        public string BlockName { set; get; }

        /// <summary>
        /// DefaultValue only describes the default; the initializer below is what sets -1.
        /// </summary>
        [DefaultValue(SERVER_ID_IGNORE_VALUE)]
        [JsonPropertyName("groupId")]
        public int ServerId { set; get; } = SERVER_ID_IGNORE_VALUE;

        /// <summary>
        /// Stocks travel as a single string, not as a list.
        /// </summary>
        [JsonPropertyName("stocks")]
        public string SecuritiesStr { get; set; }

        [JsonPropertyName("version")]
        public string StockVersion { get; set; }
    }
}
