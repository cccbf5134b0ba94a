/*
 * Implementations take a package and start its push subscription.
 */
namespace WelmeVan
{
    interface IPushDoSubcribe
    {
        void PushPackage(SecurityPackage package);
    }
}
