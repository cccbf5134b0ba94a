/*
 * Receives pushed SecurityPackage data through a single PushPackage call.
 */
namespace Weldalio.Common
{
    public interface IPushDoSubcribe
    {
        void PushPackage(SecurityPackage package);
    }
}
