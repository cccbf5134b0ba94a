/*
 * Models the reply to the scheme list request: the shared status fields, plus a data block with a
 * version, the schemes, the id in use and optional categories, plus a way to build a failure
 * locally.
 */
using Weldalio.Table.BaseModel;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Weldalio.UGC.Service
{
    public class HeadGroupDto : ResponseBase
    {
        [JsonProperty("data")]
        public SchemeDataDto DataDto { get; set; }

        /// <summary>
        /// Builds a failure with status -1 and leaves DataDto null, so callers must check the
        /// status before reading the data.
        /// </summary>
        internal static HeadGroupDto CreareDefault(string message, System.Exception e) => new HeadGroupDto
        {
            StateCode = -1,
            StatusMsg = message,
            Exception = e
        };
    }

    public class SchemeDataDto
    {
        [JsonProperty("version")]
        public long Version { get; set; }

        [JsonProperty("list")]
        public List<SchemeDto> Schemes { get; set; } = new List<SchemeDto>();

        [JsonProperty("used_id")]
        public string UsedID { get; set; }

        /// <summary>The categories of the tables' views and pages kept with these schemes.</summary>
        [JsonProperty("categories", NullValueHandling = NullValueHandling.Ignore)]
        public List<SchemeCategory> Categories { get; set; }

        public static bool IsNullOrEmpty(SchemeDataDto schemeDataDto)
        {
            // Returns true for a null block, a null list or an empty list. A null count makes the
            // comparison false, and negating that gives true.
            return !(schemeDataDto?.Schemes?.Count > 0);
        }
    }
}
