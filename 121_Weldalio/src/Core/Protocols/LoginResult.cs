using System;
using System.Collections.Generic;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// Key/value reply of a login. VerifyCode 3 is the quote server's accepted login (as the
    /// speed test reads it) and 0 the gateway's connect success; anything else, or no map, fails.
    /// </summary>
    public class LoginResult
    {
        public LoginResult(IDictionary<string, string> resultMap)
        {
            ResultMap = resultMap;
        }

        public IDictionary<string, string> ResultMap { get; }

        public bool IsSuccess =>
            ResultMap != null
            && ResultMap.TryGetValue("VerifyCode", out var verifyCode)
            && int.TryParse(verifyCode, out var code)
            && (code == 3 || code == 0);

        /// <summary>
        /// The server's clock at login: the "ServerTime" entry, in Unix seconds. No entry (or no map)
        /// throws, and the callers then fall back to the local time.
        /// </summary>
        public DateTime ServerTime => WeldalioHelper.UnixTimeStampToDateTime(long.Parse(ResultMap["ServerTime"]));

        /// <summary>
        /// The channels the login opened for this user: the comma-separated "BratenorChannels" entry;
        /// null when the login did not list any.
        /// </summary>
        public IList<string> BratenorChannels =>
            ResultMap != null && ResultMap.TryGetValue("BratenorChannels", out var channels)
                ? channels.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                : null;

        public override string ToString() =>
            ResultMap == null ? string.Empty : string.Join(";", ResultMap);
    }
}
