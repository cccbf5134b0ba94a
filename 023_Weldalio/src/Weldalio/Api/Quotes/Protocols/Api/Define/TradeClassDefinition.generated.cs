/*
 * Holds string names for trading session classes and level-two data classes. Each value is read
 * from StringTable once, when its class is first initialized.
 */
using App.Text;

namespace Weldalio.Api.Quotes.Protocols.Api.Define
{
    public static class TradeClassDefinition
    {
        public static readonly string Intraday = StringTable.Text229();
        public static readonly string PreMarket = StringTable.Text230();
        public static readonly string PostMarket = StringTable.Text231();
        public static readonly string Current = StringTable.Text232();
        public static readonly string Closed = StringTable.Text233();
        public static readonly string All = StringTable.Text234();
        /// <summary>
        /// TradeClass differs from the other members, which name individual session values.
        /// </summary>
        public static readonly string TradeClass = StringTable.Text235();
    }

    /// <summary>
    /// These level-two names are loaded the same way and are just as unusable in switch labels.
    /// </summary>
    public static class L2ClassDefinition
    {
        public static readonly string L2TickDetail = StringTable.Text236();
        public static readonly string L2Group = StringTable.Text237();
        public static readonly string L2TickOrder = StringTable.Text238();
        public static readonly string L2NLevelOrder = StringTable.Text239();
    }
}
