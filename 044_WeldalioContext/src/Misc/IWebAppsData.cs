/*
 * Settable web app lists plus an int-keyed type-name map and an int-keyed map of system app UI
 * elements.
 */
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.Context.Misc
{
    public interface IWebAppsData : IWeldalioInterface
    {
        List<WebAppItem> AppList { get; set; }

        Dictionary<int, string> AppType { get; set; }

        List<WebAppItem> SysAppList { get; set; }

        Dictionary<int, UIElement> SysAppTag { get; set; }
    }
}
