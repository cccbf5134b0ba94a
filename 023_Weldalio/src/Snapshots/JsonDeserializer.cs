/*
 * Implements IJsonProvider by passing the response string and target type straight to
 * JsonHelper.NewDeserializeObjectByString, adding no handling of its own.
 */
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Snapshots
{    
    /// <summary>
    /// Json反序列化对象
    /// </summary>
    internal class JsonDeserializer : IJsonProvider
    {
        public T Deserialize<T>(string resp)
        {
           return JsonHelper.NewDeserializeObjectByString<T>(resp);
        }
    }
}
