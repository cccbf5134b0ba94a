/*
 * Runs preprocessing for a tag against a given binary pack client.
 */
namespace Weldalio.Core.Protocols.Base
{
    public interface IPreprocessingOperation
    {
        void HandlePreprocessing(string Tag, IBinaryPackClient client);
    }
}
