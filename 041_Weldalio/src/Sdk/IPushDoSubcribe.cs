/*
 * Receives SecurityPackage objects pushed to a subscriber through PushPackage.
 */
namespace Weldalio.Sdk
{
    public interface IPushDoSubcribe
    {
        void PushPackage(SecurityPackage package);
    }
}
