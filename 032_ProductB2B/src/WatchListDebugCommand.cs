/*
 * Debug command that opens a watch-list test window, with WatchListTestView bound to a new
 * WatchlistTestViewModel. It reuses the window already open when Activate succeeds.
 */
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using ZenveFen.NET.SDK;
using System.Windows;

namespace Product.B2B
{
    internal class WatchListDebugCommand : IDebugCommand
    {
        private WeldalioWindow window;
        public WeldalioDebugCode code => WeldalioDebugCode.yxgs;
        public void Excute(bool silent = false)
        {
            if(window == null)
            {
                MakeNewTestWindow();
                return;
            }
            //当窗口存在，但是无法激活时（被最小化），新建新窗口
            if (!window.Activate())
            {
                MakeNewTestWindow();
            }
        }

        /// <summary>
        /// 制作新窗口
        /// </summary>
        private void MakeNewTestWindow()
        {
            window = new WeldalioWindow();
            window.SetTitleContent("自选股自动测试工具");
            var view = new WatchListTestView();
            var dataContext = new WatchlistTestViewModel();
            view.DataContext = dataContext;
            window.Content = view;
            // Sets IsStop on the view model once the window closes. The window field is not reset
            // here, so Excute still sees a non-null window.
            window.Closed += (s,e) =>
            {
                (view.DataContext as WatchlistTestViewModel).IsStop = true;
            };
            window.Show();
        }
    }
}
