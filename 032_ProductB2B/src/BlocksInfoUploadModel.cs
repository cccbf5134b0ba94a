/*
 * JSON shapes for uploading only block names and ids, with a client-side tmpId for each block next
 * to the server groupId.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Product.B2B
{
    public class BlocksInfoUploadModel
    {
        [JsonPropertyName("groupVersion")]
        public long BlocksVersion { set; get; }

        /// <summary>
        /// The C# name is lowercase, but the attribute fixes the JSON name either way.
        /// </summary>
        [JsonPropertyName("group")]
        public List<BlockInfoUploadData> group { set; get; } = new List<BlockInfoUploadData>();
    }

    public class BlockInfoUploadData
    {
        [JsonPropertyName("groupId")]
        public int ServerId { set; get; }

        [JsonPropertyName("tmpId")]
        public string ClientId { set; get; }

        [JsonPropertyName("groupName")]
        public string BlockName { set; get; }
    }
}
