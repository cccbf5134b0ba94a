/*
 * Carries two lists of realtime quote parameters for the IParamsTable contract, one for request
 * models and one for un-request models.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.Tick
{
    public class RankSubscribeParam : IParamsTable<IRealtimeQuoteParameters>
    {
        /// <summary>
        /// Both properties start as empty lists, so readers see an empty list rather than null
        /// unless a setter assigns null or swaps in another list.
        /// </summary>
        public IList<IRealtimeQuoteParameters> RequstModels { get => requestModels; set => requestModels = value; }
        public IList<IRealtimeQuoteParameters> UnRequstModels { get => unRequestModels; set => unRequestModels = value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IList<IRealtimeQuoteParameters> requestModels = new List<IRealtimeQuoteParameters>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IList<IRealtimeQuoteParameters> unRequestModels = new List<IRealtimeQuoteParameters>();
    }
}
