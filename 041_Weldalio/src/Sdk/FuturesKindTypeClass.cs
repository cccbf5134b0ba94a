using Jalsavan.Sdk;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The kind (variety) of a home futures contract, as the spot, commodity and contract-replacing
    /// code keys its contracts by.
    /// </summary>
    public static class FuturesKindTypeClass
    {
        /// <summary>The product prefix of a contract code: the letters it begins with ("rb" for rb2405).</summary>
        public static string GetHomeSecurityTypeStr(string code)
        {
            return new Code_F(code).GetVarietyCode();
        }
    }
}
