/*
 * Adds a private two-value direction type, Up and Down, to the WatchAssist plugin's partial class.
 * The type holds no state and no logic.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.DrawLineLib;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Plugins
{
    public partial class WatchAssistMTPlugin : MTPluginBase<WatchAssistMTOptions, WatchAssistMTGeneralSettings, WatchAssistMTSecureSettings>, ISecuritySettable, IMiniAppConfig, IWatchAssittoRank, IDisposable, IMcpGetDataInterface, IClawContext
    {
        private enum NavigationDirection
        {
            Up, Down
        }
    }

}
