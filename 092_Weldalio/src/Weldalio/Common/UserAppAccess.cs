/*
 * Per-app access record that OperationWeb's permission calls deserialize from the AppAccess
 * endpoint. StringEnumConverter reads and writes AppAccessType as its enum name rather than its
 * number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Weldalio.Common
{
    public class UserAppAccess
    {
        public Guid UserId { get; set; }
        public string AppAlias { get; set; }
        public int AccessTimes { get; set; }
        public int LimitHours { get; set; }
        public DateTime FirstTime { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public AppAccessType AppAccessType { get; set; }

        public string TipMessage { get; set; }
    }
}
