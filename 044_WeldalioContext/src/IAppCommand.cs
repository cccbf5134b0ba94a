/*
 * Bundles the command groups into one object: login, page navigation, version, system settings,
 * support, left side bar, functions and plugins.
 */
namespace Weldalio.Context
{
    public interface IAppCommand : IWeldalioInterface
    {
        ILoginCommand LoginCommand { get; }

        IPageCommand PageCommand { get; }

        IVersionCommand VersionCommand { get; }

        ISystemSettingCommand SystemSettingCommand { get; }

        ISupportCommand SupportCommand { get; }

        ILeftSideBarCommand LeftBarCommand { get; }

        IFunctionCommand FunctionCommand { get; }

        IPluginCommand PluginCommand { get; }
    }
}
