/*
 * Hook that runs preprocessing for a tag against a binary pack client.
 */
namespace Weldalio.Core.Protocols.Base
{
    public interface IPreprocessingOperation
    {
        void HandlePreprocessing(string Tag, IBinaryPackClient client);
    }
}
