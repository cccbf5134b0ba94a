using Weldalio.Context;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The parameter of <see cref="ConsoleCommands.IndicatorOperationCommand"/>: an indicator added to
    /// or removed from the candle chart of a page (the page's own indicator list when it has one).
    /// </summary>
    public class IndicatorOperationArgs
    {
        /// <summary>True to add the indicator, false to remove it.</summary>
        public bool IsAdd { get; set; }

        public string PageName { get; set; }

        public string IndicatorId { get; set; }

        /// <summary>The script of a script indicator (PineScript, strategy, pattern); null for a built-in one.</summary>
        public IPineScript PineScript { get; set; }
    }
}
