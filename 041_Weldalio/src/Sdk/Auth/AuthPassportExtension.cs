using System.Collections.Generic;

namespace Weldalio.Sdk.Auth
{
    /// <summary>
    /// The values of the signed-in user's passport (the sign-in server's reply: user id, tokens
    /// such as the trading dynamic token "WT_Token"); empty before sign-in.
    /// </summary>
    public static class AuthPassportExtension
    {
        public static IReadOnlyDictionary<string, string> PassportValueDictionary
            => NewProtocol.CurrentToken?.AuthPassport?.PassportValueDictionary ?? new Dictionary<string, string>();
    }
}
