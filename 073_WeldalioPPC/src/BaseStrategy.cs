/*
 * Defines the contract each parser strategy implements: parse from a whole message element, parse
 * from the data text alone, and parse then publish through an aggregator.
 */
using Weldalio.PPC.InterfaceRequest;
using System.Text.Json;


namespace Weldalio.PPC
{
    public abstract class BaseStrategy
    {
        public abstract bool ParseData(JsonElement jsonElement, out IParseData result);
        public abstract bool ParseData(string dataStr, out IParseData result);
        public abstract bool ParseDataAndPublish(JsonElement jsonElement, IPPCAggragetorEvent aggragetor);
        /// <summary>
        /// A null aggregator skips parsing entirely and returns false; otherwise the parsed object
        /// is cast to T with as and published only when parsing reports success.
        /// </summary>
        protected bool ParseDataAndPublish<T>(JsonElement jsonElement, IPPCAggragetorEvent aggragetor) where T : class, IParseData
        {
            if (aggragetor != null &&
                ParseData(jsonElement, out IParseData data))
            {
                aggragetor.Publish(data as T);
                return true;
            }
            return false;
        }
    }
}
