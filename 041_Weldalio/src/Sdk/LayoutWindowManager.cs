/*
 * Keeps a static list of every LayoutWindow and answers which window is primary, which window owns
 * a given element, and which window is under the mouse. MakeLayoutWindow adds a window to the list
 * and RemoveWindow takes one out. After each change the current window count is sent through
 * NetMqCenter as a ScreenCount message. Callers still have to show the window that
 * MakeLayoutWindow returns.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 多屏窗口管理类
    /// </summary>
    public static class LayoutWindowManager
    {
        #region 成员变量

        /// <summary>
        /// Only MakeLayoutWindow and RemoveWindow change this list in the code shown; AllWindows
        /// exposes the same instance.
        /// </summary>
        static List<LayoutWindow> _allWindows = new List<LayoutWindow>();

        /// <summary>
        /// 获取所有的LayoutWindow实例
        /// </summary>
        public static List<LayoutWindow> AllWindows
        {
            get { return _allWindows; }
        }

        /// <summary>
        /// 获取主窗口
        /// </summary>
        public static LayoutWindow PrimaryWindow
        {
            // Returns the first window flagged IsPrimary in insertion order, or null when none is
            // flagged.
            get { return AllWindows.Find(r => r.IsPrimary); }
        }
        #endregion "属性"

        #region "公有方法"

        /// <summary>
        /// 查找传入VM对应的单品对象
        /// </summary>
        /// <param name="childWidget">当前获取单品对象的按钮</param>
        /// <returns>单品对象</returns>
        public static ProductWidget GetProductWidget(DependencyObject childWidget = null)
        {
            // An empty list throws. If no window is flagged primary, PrimaryWindow is null, and
            // each fallback below that reads PrimaryWindow.MainWidget then throws
            // NullReferenceException.
            if (AllWindows == null || !AllWindows.Any())
            {
                throw new Exception("多屏窗体列表为空");
            }
            if (childWidget == null)
            {
                //没传入childWidget则返回主窗体的单品
                return PrimaryWindow.MainWidget;
            }

            //获取窗体
            var layoutWindow = childWidget.GetOwnerWindow();
            //可能是新窗体没有设置parent
            if (layoutWindow == null)
            {
                // An element not yet placed in a LayoutWindow falls back to the primary window's
                // widget.
                return PrimaryWindow.MainWidget;
            }

            return layoutWindow.MainWidget;
        }

        /// <summary>
        /// 创建一个布局窗体
        /// </summary>
        /// <param name="windowId">窗口ID,新窗口ID重复则可以通过布局恢复增加相同的窗口</param>
        /// <param name="isPrimary">是否配置为主窗体</param>
        /// <returns>创建的布局窗体</returns>
        public static LayoutWindow MakeLayoutWindow(string windowId = null,bool isPrimary = false)
        {
            //窗口创建后调用 window.Show()显示窗口
            LayoutWindow win = new LayoutWindow(windowId)
            {
                IsPrimary = isPrimary,
            };

            // Every window made here has a minimum size of 550×400.
            win.MinHeight = 400;
            win.MinWidth = 550;

            // The window is added before the message is sent, so the count includes it; creating a
            // second window sends "2".
            AllWindows.Add(win);
            //发送消息
            NetMqCenter.Instance.SendMessage(new MsgData(HelperMsgType.ScreenCount, AllWindows.Count.ToString()));

            return win;
        }

        /// <summary>
        /// 获取鼠标位置所处的窗体
        /// </summary>
        /// <returns></returns>
        public static LayoutWindow GetWindowWithInCursor()
        {
            // Default result, kept when no checked window contains the mouse point.
            LayoutWindow layoutWindow = LayoutWindowManager.PrimaryWindow;
            foreach (var window in AllWindows)
            {
                // Minimized windows and inactive windows are skipped; the first match ends the
                // loop.
                if (window.WindowState != WindowState.Minimized && window.IsActive)
                {
                    // System.Drawing.Rectangle takes integers, so the WPF double values are
                    // truncated, e.g. 10.7 becomes 10.
                    var windowRect = new Rectangle((int)window.Left, (int)window.Top, (int)window.ActualWidth, (int)window.ActualHeight);
                    if (window.WindowState == WindowState.Maximized)
                    {
                        //如果窗口是最大化的 不能用ActualWidth办法获取长宽
                        windowRect = ScreenHelper.GetDpiAdaptiveWorkingAreaFromRectangle(windowRect);
                    }
                    if (windowRect.Contains(ScreenHelper.GetDpiAdaptiveMousePoint()))
                    {
                        layoutWindow = window;
                        break;
                    }
                }
            }

            return layoutWindow;
        }

        /// <summary>
        /// 移除窗口
        /// </summary>
        /// <param name="window"></param>
        public static void RemoveWindow(LayoutWindow window)
        {
            // A null window is ignored. Removing a window that is not in the list still sends the
            // unchanged count.
            if (window == null)
            {
                return;
            }
            AllWindows.Remove(window);
            NetMqCenter.Instance.SendMessage(new MsgData(HelperMsgType.ScreenCount, AllWindows.Count.ToString()));
        }
        #endregion
    }

}
