using System;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A bid or ask price picked on the bid/ask board: the quote field of that level.
    /// </summary>
    public class BuySaleParceSelectedEventArgs : EventArgs
    {
        public BuySaleParceSelectedEventArgs(QuoteField field)
        {
            Field = field;
        }

        public QuoteField Field { get; }
    }
}
