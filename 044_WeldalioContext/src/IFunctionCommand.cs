/*
 * Opens the alert manager, message center, mini assistant or a window for adding a security.
 */
namespace Weldalio.Context
{
    public interface IFunctionCommand : IWeldalioInterface
    {
        void OpenAlertManager();

        void OpenMessageCenter();

        void OpenMiniAssistant();

        void OpenSecurityAddWindow(object dependencyObject);
    }
}
