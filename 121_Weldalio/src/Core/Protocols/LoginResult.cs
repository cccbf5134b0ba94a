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

        public override string ToString() =>
            ResultMap == null ? string.Empty : string.Join(";", ResultMap);
    }
}
