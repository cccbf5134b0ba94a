using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The change of the user's self-selected stock list: the securities added to it and those
    /// removed from it by one edit (either list may be empty, e.g. on a reorder).
    /// </summary>
    public class SelfStockChangedEventArgs : EventArgs
    {
        public List<Security> Added { get; set; } = new List<Security>();

        public List<Security> Removed { get; set; } = new List<Security>();
    }
}
