/*
 * Two table commands that open auxiliary windows. ShowBelongsStrategy shows the shared
 * BelongsWindow with a fresh configuration for the first selected security.
 * ShowSchemeWindowStrategy finds the header-editing browser window of the instance window holding
 * the table. It loads the header editor page for the table's board type and shows it centred on
 * its owner, with resizing turned off.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Table;
using Weldalio.UI.Controls;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Widgets.WeldalioTable;
using Weldalio.Sdk.WebIntegration;

namespace Weldalio.Widgets.WeldalioTableNuget.CommandFunctions
{
    internal class ShowBelongsStrategy : ICommandFunctionStrategy
    {
        public string FunctionName => "ShowBelongs";

        public Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            var window = BelongsWindow.Current.getWindow();
            window.Visibility = System.Windows.Visibility.Visible;
            var belongsWindow = BelongsWindow.Current;
            // securityName is left empty, and security is null when nothing is selected. IsExposed
            // is set to true on every open.
            belongsWindow.setContent(new BelongsConfiguare { IsExposed = true,securityName = "", security = parameters.SelectedSecurities?.FirstOrDefault() });
            window.Show();

            return Task.CompletedTask;
        }
    }

    internal class ShowSchemeWindowStrategy : ICommandFunctionStrategy
    {
        public string FunctionName => CommandDefines.ShowSchemeWindow;

        private static readonly string _modifySchemeStr = "编辑表头项";
        /// <summary>
        /// Kept between calls, so a later call whose target has no instance window reuses the last
        /// window found.
        /// </summary>
        private WeldalioWindow modifyWebWindow;

        /// <summary>
        /// Opens the web header editor for the table, as the older grid did: the browser window that
        /// the table's instance window keeps under list_head_key, loaded with the table's board type
        /// (extendParamters: the table's identity, the control it belongs to, the block shown).
        /// </summary>
        public Task Execute(TableFunctionParameter parameters, params object[] extendParamters)
        {
            var identity = extendParamters.ElementAtOrDefault(0) as TableGridIdentity;
            var target = extendParamters.ElementAtOrDefault(1) as System.Windows.DependencyObject;
            var win = target == null ? null : Helpers.get_nearest_parent_with_type<InstanceWindow>(target);
            modifyWebWindow = win?.GetWebWindow("list_head_key", DispatchType.HeadScheme) ?? modifyWebWindow;
            // Nothing is shown without a table identity, or when the window's content is not a
            // CefWinformBrowser.
            if (identity == null || !(modifyWebWindow?.Content is Weldalio.Sdk.WebIntegration.CefWinformBrowser wb))
                return Task.CompletedTask;
            // An empty Url marks the first load. On that load the window is collapsed to zero size
            // and kept off the taskbar.
            if (string.IsNullOrEmpty(wb.Url))
            {
                modifyWebWindow.WindowStateChangedCaptionBar();
                wb.isSetWebSize = true;
                modifyWebWindow.Width = 0;
                modifyWebWindow.Height = 0;
                modifyWebWindow.ShowInTaskbar = false;
            }
            // The page is reloaded on every call, with allownum fixed at 1 and tableId set to the
            // identity's BoardType.
            wb.Url = string.Format("http://client.quotes-host.example/tableheader/_index.html?allownum={0}&tableId={1}", 1, identity.BoardType);
            modifyWebWindow.HideCaptionBar();
            modifyWebWindow.Name = _modifySchemeStr;
            modifyWebWindow.Title = _modifySchemeStr;
            modifyWebWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
            modifyWebWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // A minimized window is restored to Normal before Show.
            if (modifyWebWindow.WindowState == System.Windows.WindowState.Minimized)
                modifyWebWindow.WindowState = System.Windows.WindowState.Normal;
            modifyWebWindow.Show();
            return Task.CompletedTask;
        }
    }
}
