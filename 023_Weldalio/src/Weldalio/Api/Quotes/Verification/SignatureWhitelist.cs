/*
 * Holds the allowed SHA-256 public-key hashes and answers whether a given hash is one of them.
 * Before comparing case-insensitively, it strips two table texts and surrounding spaces from the
 * input.
 */
using App.Text;

namespace Weldalio.Api.Quotes.Verification
{
    public static class SignatureWhitelist
    {
        /// <summary>
        /// The well-known extended key usage OID for code signing.
        /// </summary>
        public const string CodeSigningOid = "1.3.6.1.5.5.7.3.3";

        private static readonly string[] Allow = { StringTable.Text46(), StringTable.Text47() };

        public static bool IsAllowed(string spkiSha256)
        {
            // A null or empty hash is never allowed.
            if (string.IsNullOrEmpty(spkiSha256)) return false;
            var normalized = Normalize(spkiSha256);
            foreach (var item in Allow)
            {
                if (string.Equals(normalized, item, System.StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        private static string Normalize(string value)
            => value.Replace(StringTable.Text44(), string.Empty).Replace(StringTable.Text45(), string.Empty).Trim();
    }
}
