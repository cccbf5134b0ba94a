/*
 * Groups the application's seven command objects behind IAppCommand. Each is created by a property
 * initializer when the BrisaLioCommand instance is constructed, and because the properties are
 * get-only, each stays the same object for that instance's lifetime.
 */
using Weldalio.Util;

namespace Weldalio.Context
{
    public class BrisaLioCommand : Singleton<BrisaLioCommand>, IAppCommand
    {
        public ILoginCommand LoginCommand { get; } = new LoginCommand();

        public IPageCommand PageCommand { get; } = new PageCommand();

        public IVersionCommand VersionCommand { get; } = new VersionCommand();

        public ISystemSettingCommand SystemSettingCommand { get; } = new SystemSettingCommand();

        public ISupportCommand SupportCommand { get; } = new SupportCommand();

        public ILeftSideBarCommand LeftBarCommand { get; } = new LeftSideBarCommand();

        public IFunctionCommand FunctionCommand { get; } = new FunctionCommand();
    }
}
