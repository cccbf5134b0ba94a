using System.Collections.Generic;
using Weldalio.UI.Controls;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;

namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>
    /// The web windows kept by name ("quanzi", "level2send", ...): a window whose content is a
    /// browser offering the page objects asked for, made on the first ask and forgotten once it
    /// closes, so that later asks under the same name reuse the open window.
    /// </summary>
    public static class CefWindowHelper
    {
        private static readonly Dictionary<string, WeldalioWindow> WebWindows = new Dictionary<string, WeldalioWindow>();

        public static WeldalioWindow GetWebWindow(string tag, params DispatchType[] list)
        {
            if (!WebWindows.TryGetValue(tag, out var window))
            {
                window = new WeldalioWindow { Content = new CefWPFBrowser(list) };
                window.Closed += (sender, e) => WebWindows.Remove(tag);
                WebWindows[tag] = window;
            }
            return window;
        }

        /// <summary>The "no more blocks" tip over a page's window (<see cref="Weldalio.Sdk.Helpers.ShowMaxBlockTip"/>).</summary>
        public static void ShowMaxBlockTip(System.Windows.Window parentWindow) => Weldalio.Sdk.Helpers.ShowMaxBlockTip(parentWindow);

        /// <summary>The new-block dialog over a page's window (<see cref="Weldalio.Sdk.Helpers.ShowCreateNewBlockWindow"/>).</summary>
        public static Weldalio.Core.Block ShowCreateNewBlockWindow(System.Windows.Window parentWindow) => Weldalio.Sdk.Helpers.ShowCreateNewBlockWindow(parentWindow);

        /// <summary>The feedback window over a page's window (<see cref="Weldalio.Sdk.Helpers.ShowFeedbackWindow"/>).</summary>
        public static WeldalioWindow ShowCommonFeedbackWindow(System.Windows.Window parentWindow) => Weldalio.Sdk.Helpers.ShowFeedbackWindow(parentWindow);
    }
}
