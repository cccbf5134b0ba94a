/*
 * Implements IJsonProvider by passing the response string to
 * JsonHelper.NewDeserializeObjectByString and returning its typed result unchanged.
 */
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.DataAccess.DataFetch.DataProviders;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    internal class JsonProvider : IJsonProvider
    {
        public T Deserialize<T>(string resp)
        {
            return JsonHelper.NewDeserializeObjectByString<T>(resp);
        }
    }
}
