/*
 * Handler for AttentionChanged: the added securities first, then the removed ones.
 */
using System.Collections.Generic;

namespace Weldalio.Context
{
    public delegate void AttentionChangedEvent(IEnumerable<Core.Security> added, IEnumerable<Core.Security> removed);
}
