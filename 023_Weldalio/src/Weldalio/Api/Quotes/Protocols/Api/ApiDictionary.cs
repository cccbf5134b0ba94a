/*
 * Indexes a list of data dispatchers by their Name for lookup by string key.
 */
using Weldalio.Core.Interfaces.Dispatcher;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    class ApiDictionary : Dictionary<string, IDataDispatcher>
    {
        public ApiDictionary(List<IDataDispatcher> dataDispatchers)
        {
            // The indexer, not Add, is used, so a later dispatcher with a duplicate Name replaces
            // the earlier one.
            dataDispatchers.ForEach(da => this[da.Name] = da);
        }
    }

}
