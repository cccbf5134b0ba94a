
/*
 * Opens a monitor or UI tool window, given the context through Initialize.
 */
namespace Weldalio.Context.Misc
{
    public interface IMonitorLauncher
    {
        void Initialize(IWeldalioContext weldalioContext);

        void OpenMonitorWindow();

        void OpenUIToolWindow();
    }
}
