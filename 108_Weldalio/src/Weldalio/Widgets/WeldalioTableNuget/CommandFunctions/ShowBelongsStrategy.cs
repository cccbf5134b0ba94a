using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Table;
using Weldalio.UI.Controls;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Widgets.WeldalioTableNuget.CommandFunctions
{
    /// <summary>
    /// Shows the sector-membership window for the first selected security; with nothing selected,
    /// the window gets a null security.
    /// </summary>
    internal class ShowBelongsStrategy : ICommandFunctionStrategy
    {
        public string FunctionName => "ShowBelongs";

        public Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            var window = BelongsWindow.Current.getWindow();
            // The window is made visible before its content is set, and Show is called afterwards.
            window.Visibility = System.Windows.Visibility.Visible;
            var belongsWindow = BelongsWindow.Current;
            belongsWindow.setContent(new BelongsConfiguare { IsExposed = true,securityName = "", security = parameters.SelectedSecurities?.FirstOrDefault() });
            window.Show();

            return Task.CompletedTask;
        }
    }

    internal class ShowSchemeWindowStrategy : ICommandFunctionStrategy
    {
        public string FunctionName => CommandDefines.ShowSchemeWindow;

        private static readonly string _modifySchemeStr = "编辑表头项";
        private WeldalioWindow modifyWebWindow;
    }
}
