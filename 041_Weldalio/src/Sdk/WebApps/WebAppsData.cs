using System.Collections.Generic;
using System.Windows;
using Weldalio.Context.Misc;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The discovery page's web apps: the user's own list (appList, in its order), the system apps
    /// that can be added (sysAppList), their categories by app type (apptype) and each category's
    /// built panel (sysAppTag, filled by the app picker). The edition's start puts its categories
    /// and apps in through the context (IWebAppsData, answered by Accessor); WebAppManager edits
    /// and keeps appList.
    /// </summary>
    public static class WebAppsData
    {
        public static List<WebAppItem> appList = new List<WebAppItem>();

        public static Dictionary<int, string> apptype = new Dictionary<int, string>();

        public static List<WebAppItem> sysAppList = new List<WebAppItem>();

        /// <summary>
        /// Kept in a class of its own (as is the context's accessor), so that the lists above load
        /// without the WPF assemblies.
        /// </summary>
        public static Dictionary<int, UIElement> sysAppTag { get => Tags.Value; set => Tags.Value = value; }

        private static class Tags
        {
            internal static Dictionary<int, UIElement> Value = new Dictionary<int, UIElement>();
        }

        /// <summary>The same data under the context's interface.</summary>
        public sealed class Accessor : IWebAppsData
        {
            public static readonly Accessor instance = new Accessor();

            public List<WebAppItem> AppList { get => appList; set => appList = value; }

            public Dictionary<int, string> AppType { get => apptype; set => apptype = value; }

            public List<WebAppItem> SysAppList { get => sysAppList; set => sysAppList = value; }

            public Dictionary<int, UIElement> SysAppTag { get => sysAppTag; set => sysAppTag = value; }
        }
    }
}
