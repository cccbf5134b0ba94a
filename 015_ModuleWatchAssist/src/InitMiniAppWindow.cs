using Weldalio.Sdk;

namespace Module.WatchAssist
{
    /// <summary>
    /// Makes the mini window the watch assistant's mini-helper button opens: the mini-app window, titled as the
    /// button's later clicks look for it ("小窗助手"), with the watch-assistant tab of its board brought forward.
    /// </summary>
    internal class InitMiniAppWindow
    {
        public const string Title = "小窗助手";

        public void CreatWindow()
        {
            MiniApp.AppWindow.Title = Title;
            MiniApp.AppWindowShow(typeof(InitMiniAppWindow), MinAppType.WatchAssistTab, string.Empty, null);
        }
    }
}
