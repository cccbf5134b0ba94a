/*
 * Contract for attributes that build and return a complete JSON object.
 */
using Newtonsoft.Json.Linq;


namespace Weldalio.Serialization.Base
{
    public interface IProtocolJsonRootAttribute
    {
        JObject GetJsonObject();
    }
}
