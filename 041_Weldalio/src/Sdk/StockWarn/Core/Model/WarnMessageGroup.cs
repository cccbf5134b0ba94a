using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.StockWarn.Core.Model
{
    /// <summary>The messages of one security, newest first.</summary>
    public sealed class WarnMessageGroup
    {
        public Security Security { get; set; }
        public string Name { get; set; }
        public string LatestTouchTime { get; set; }
        public IReadOnlyList<WarnMessageItem> Messages { get; set; } = new List<WarnMessageItem>();
    }

    public sealed class WarnMessagesChangedEventArgs : EventArgs
    {
        public IReadOnlyList<WarnMessageGroup> Snapshot { get; set; }
        public int UnreadCount { get; set; }

        /// <summary>True when only read flags changed, so lists need no rebuild.</summary>
        public bool ReadStatusOnly { get; set; }
    }

    /// <summary>
    /// The warn window's pages. Add and Monitor are the names the service resolves a start page
    /// under; they are the Create and List pages.
    /// </summary>
    public enum WarnWindowTab
    {
        /// <summary>The service picks the page.</summary>
        Auto,
        Create,
        Add = Create,
        List,
        Monitor = List,
        Message,
    }

    /// <summary>What the warn window opens on: a security, a page, or a rule to edit.</summary>
    public sealed class WarnWindowRequest
    {
        public Security Security { get; set; }
        public WarnWindowTab Tab { get; set; }
        public WarnRule EditRule { get; set; }
    }
}
