using System.Text.Json;
using Weldalio.PPC.InterfaceRequest;

namespace Weldalio.PPC
{
    /// <summary>
    /// Routes push messages to the parser strategy registered for their business key.
    /// </summary>
    public interface IDataParser
    {
        /// <summary>
        /// Parses the data of one business key; false when no strategy takes the key or the data.
        /// </summary>
        bool ParseData<T>(string key, string dataStr, out T result) where T : class;

        /// <summary>
        /// Parses a whole push message and publishes the result through the aggregator.
        /// </summary>
        bool ParseDataAndPublish(JsonElement jsonElement, IPPCAggragetorEvent aggragetor);
    }
}
