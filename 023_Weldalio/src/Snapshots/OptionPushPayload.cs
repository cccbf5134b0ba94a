/*
 * Container for option-block push data, holding a list of OptionBlockPushItem that is created
 * empty with the instance.
 */
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Models;
using System.Collections.Generic;
using System.Diagnostics;

namespace Snapshots
{
    internal class OptionPushPayload : IOptionPushData, ISubscribeDataBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly List<OptionBlockPushItem> indexInfos = new List<OptionBlockPushItem>();

        
        /// <summary>
        /// The list reference never changes, so callers fill or clear it in place.
        /// </summary>
        public List<OptionBlockPushItem> IndexInfos=> indexInfos;

    }
}
