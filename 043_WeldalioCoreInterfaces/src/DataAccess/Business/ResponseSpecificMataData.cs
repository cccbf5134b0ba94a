using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// Values of one code ("market:code") in a specific query reply, one per requested index.
    /// </summary>
    public class ResponseSpecificMataData
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("data")]
        public List<ResponseSpecificValueData> Data { get; set; }

        /// <summary>
        /// The security the code names; a code that is not "market:code" gives null.
        /// </summary>
        [JsonIgnore]
        public Weldalio.Core.Security Security
        {
            get
            {
                var parts = Code?.Split(':');
                return parts != null && parts.Length == 2 ? new Weldalio.Core.Security(parts[0], parts[1]) : null;
            }
        }
    }
}
