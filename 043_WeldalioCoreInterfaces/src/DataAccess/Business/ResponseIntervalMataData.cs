using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// Value series of one code ("market:code") in an interval query reply, one per requested index
    /// (Values, the name its readers use).
    /// </summary>
    public class ResponseIntervalMataData
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("data")]
        public List<IntervalMataValueData> Values { get; set; }
    }
}
