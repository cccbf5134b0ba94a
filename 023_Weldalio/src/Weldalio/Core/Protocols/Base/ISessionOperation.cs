/*
 * Creates a binary pack client for the given tag string.
 */
namespace Weldalio.Core.Protocols.Base
{
    public interface ISessionOperation
    {
        IBinaryPackClient CreateBinaryClient(string tagString);
    }
}
