/*
 * Indexes data dispatchers by their Name, so a caller can look one up by string.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using System.Collections.Generic;

namespace Snapshots
{
    class DispatcherDictionary : Dictionary<string, IDataDispatcher>
    {
        public DispatcherDictionary(List<IDataDispatcher> dispatchers) => dispatchers.ForEach(Register);
        /// <summary>
        /// Assigning through the indexer rather than calling Add means a later dispatcher with a
        /// duplicate Name replaces the earlier one instead of throwing.
        /// </summary>
        void Register(IDataDispatcher dispatcher) => this[dispatcher.Name] = dispatcher;
    }
}
