using App.Text;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The keys the V1 session (023's DataSessionV1) reads: the sections and keys of the server's
    /// market code table (the INI form 025's MarketConfigParser and 041's MarketIniManager read: a
    /// "Market" section listing Market0, Market1, ..., one "Market_id" section a market), the login
    /// reply's push version, and the keys a V1 subscription files its codes and markets under.
    /// </summary>
    public static partial class WeldalioHelper
    {
        /// <summary>The section listing the markets.</summary>
        public const string KV_Default_Section = "Market";

        /// <summary>How many markets the list section holds.</summary>
        public const string KV_Key_AllMarketCount = "AllMarketCount";

        /// <summary>A market's entry in the list section: Market0, Market1, ...</summary>
        public const string KV_Key_MarketIndex = "Market";

        public const string KV_Key_MarketIndex_Fmt = KV_Key_MarketIndex + "{0}";

        /// <summary>A market's own section: Market_ and its id.</summary>
        public const string KV_Key_MarketCode = "Market_";

        /// <summary>The login reply's push protocol version (none: the legacy pushes).</summary>
        public const string KV_Key_PUSHSUBTYPE = "push_subtype";

        /// <summary>
        /// The parameter under which a V1 subscription lists its market and codes, and its push key
        /// counts them (DataSubscriptionV1 files them under this hidden-string entry).
        /// </summary>
        public static string KV_IndexSecurityCodes => StringTable.GetString589();

        /// <summary>
        /// The shared push key of a market's V1 quote subscriptions (DataSubscriptionV1's key of a
        /// subscription without a level-2 group: this hidden-string entry, then the market).
        /// </summary>
        public static string KV_IndexMarkets_Fmt => StringTable.CachedString1235() + "{0}";
    }
}
