using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The mini-app window (the small assistant window the watch assistant and the mini-app tabs
    /// are cast into), created on first use.
    /// </summary>
    public static class MiniApp
    {
        private static WeldalioFullWindow appWindow;

        public static WeldalioFullWindow AppWindow => appWindow ?? (appWindow = new WeldalioFullWindow());
    }
}
