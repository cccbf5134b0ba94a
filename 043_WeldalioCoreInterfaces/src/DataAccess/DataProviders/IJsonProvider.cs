/*
 * Deserializes a response string into an instance of the caller-chosen type T.
 */
namespace Weldalio.Core.Interfaces.DataAccess.DataProviders
{
    public interface IJsonProvider
    {
        T Deserialize<T>(string resp);
    }
}
