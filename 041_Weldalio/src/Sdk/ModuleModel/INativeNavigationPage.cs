using System.Threading.Tasks;
using Weldalio.Sdk.ModuleModel.LumiPrimary;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A page that gives and restores its own navigation target, where the navigation hooks' reading of
    /// its tabs and bars would not say enough: its target now (null when there is nothing to capture),
    /// and going back to a target (null when restored, else the reason it was refused).
    /// </summary>
    public interface INativeNavigationPage
    {
        NativeTarget CaptureNavigationTarget();

        Task<string> RestoreNavigationContextAsync(NativeTarget target);
    }
}
