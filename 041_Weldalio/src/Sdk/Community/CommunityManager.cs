/*
 * Keeps one shared manager that owns two reusable community windows. The post window holds a
 * single embedded browser. The detail window holds a CommunityNavigate panel with a tab list.
 * Callers go through CommunityInstance, and each window is built by its Init method on first use,
 * then shown again on later calls rather than rebuilt. Closing either window is cancelled and
 * turned into a ClientCloseWindowCallBack() script call in its page; the detail window is then
 * also hidden. On application exit the browsers are disposed and the references dropped.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;
using Jalsavan.Sdk;
using Weldalio.Util;
using System.Windows;

namespace Weldalio.Sdk.Community
{
    public class CommunityManager
    {
        /// <summary>
        /// Null until InitPostWindow runs; ShowCommunityWindow and DrawLineShareHelper test it for
        /// null to decide whether the window must be built.
        /// </summary>
        public WeldalioWindow PostWindow;

        /// <summary>
        /// Created together with PostWindow, so code that finds PostWindow non-null dereferences
        /// this without a check.
        /// </summary>
        public CefWinformBrowser PostBrowser;

        public WeldalioWindow CommunityWindow;

        private static CommunityManager _communityManager;

        public CommunityNavigate CommunityDetailsNavigate;

        public static CommunityManager CommunityInstance
        {
            get
            {
                if (_communityManager == null)
                {
                    _communityManager = new CommunityManager();
                }
                return _communityManager;
            }
        }

        private bool isFirstInit = true;

        /// <summary>
        /// The instance is built on first read of CommunityInstance, so Application.Current must
        /// already exist, since its Exit event is subscribed here.
        /// </summary>
        public CommunityManager()
        {
            Application.Current.Exit += Current_Exit;
        }

        /// <summary>
        /// Disposes each embedded browser and clears the references. CommunityWindow is cleared
        /// only when the detail panel exists, which holds because InitCommunityWindow creates both
        /// together.
        /// </summary>
        private void Current_Exit(object sender, ExitEventArgs e)
        {
            PostBrowser?.CefDisposed();
            PostBrowser = null;
            PostWindow = null;

            if(CommunityDetailsNavigate!=null)
            {
                CommunityDetailsNavigate.CefBrowser?.CefDisposed();
                CommunityDetailsNavigate.CefBrowser = null;
                CommunityWindow = null;
            }
        }

        /// <summary>
        /// Shows a page of the community: a window type of "post" (any case) shows it in the post
        /// window, any other in the detail window as its first tab. Each window is made on first use.
        /// </summary>
        public void ShowCommunityWindow(string title, string url, string windowType)
        {
            // The comparison ignores case, so "Post" or "POST" select the post window, while a
            // null windowType falls through to the detail window.
            if (string.Equals(windowType, "post", System.StringComparison.OrdinalIgnoreCase))
            {
                if (PostWindow == null)
                {
                    InitPostWindow();
                }
                // Navigation happens on every call, even for an existing window, so reuse replaces
                // the page rather than adding a tab; an empty title leaves the previous one in
                // place.
                PostBrowser.nagevite(url);
                if (!string.IsNullOrEmpty(title))
                {
                    PostWindow.SetTitleContent(title);
                    PostWindow.Title = title;
                }
                PostWindow.Show();
                PostWindow.Activate();
                return;
            }
            if (CommunityWindow == null)
            {
                InitCommunityWindow();
            }
            // Inserting at index 0 raises an Add, which makes CommunityNavigate select index 0 and
            // navigate to this url. For example, a second call leaves two tabs, newest first, and
            // widens the window to 519 unless the user has resized it.
            CommunityDetailsNavigate.Tablist.Insert(0, new TabContentModel { Url = url, Title = title });
            CommunityWindow.Show();
            CommunityWindow.Activate();
        }

        public void InitPostWindow()
        {
            PostWindow = new WeldalioWindow(false, false);
            PostBrowser = new CefWinformBrowser(new DispatchType[] { DispatchType.WeldalioCef, DispatchType.Util, DispatchType.CefExternal, DispatchType.external });
            PostBrowser.isNeedThemeColorChangedReload = true;//主题切换需刷新重新加载
            PostWindow.EnableEscapeQuit();//支持按ESC退出
            PostWindow.Content = PostBrowser;
            PostWindow.Width = 691;
            PostWindow.Height = 445;
            PostWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            //设置父窗口  让面板跟随上一级窗口运动
            PostWindow.Owner = Application.Current.MainWindow;
            // Closing is cancelled in this handler because a closed WPF window cannot be shown
            // again, and PostWindow keeps being reused.
            PostWindow.Closing += PostWindow_Closing;
        }

        public void InitCommunityWindow()
        {
            CommunityWindow = new WeldalioWindow(false, false);
            CommunityDetailsNavigate = new CommunityNavigate();
            CommunityWindow.EnableEscapeQuit();//支持按ESC退出
            CommunityWindow.Content = CommunityDetailsNavigate;
            // 519 is the width with the tab list visible; CommunityNavigate switches between 390
            // and 519 as the tab count changes.
            CommunityWindow.Width = 519;
            CommunityWindow.Height = 692;
            CommunityWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            //设置父窗口  让面板跟随上一级窗口运动
            CommunityWindow.Owner = Application.Current.MainWindow;
            CommunityWindow.Closing += CommunityWindow_Closing;
            CommunityWindow.SizeChanged += CommunityWindow_SizeChanged;
        }

        private void CommunityWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first size change is ignored; every later one marks the width as user-modified,
            // which stops CommunityNavigate from setting the width again.
            if (isFirstInit)
            {
                isFirstInit = false;
                return;
            }
            CommunityDetailsNavigate.IsParentWindowWidthModifyed = true;
        }

        private void PostWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            // This handler does not hide the window itself, unlike the detail window's handler; it
            // only runs the page's close callback.
            CommunityInstance.PostBrowser.webBrowser.ExecuteScriptAsync("ClientCloseWindowCallBack()");
        }

        private void CommunityWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
           
            // Cancelled so the same window object can be shown again by ShowCommunityWindow.
            e.Cancel = true;
            
                CommunityDetailsNavigate.CefBrowser.webBrowser.ExecuteScriptAsync("ClientCloseWindowCallBack()");
                // With exactly one tab the list is emptied, so the next open starts with only the
                // new tab; two or more tabs are kept and reappear on the next show. The Clear
                // raises a Reset with Count 0, which changes neither visibility nor width.
                if (CommunityDetailsNavigate.Tablist.Count == 1)
                {
                    CommunityDetailsNavigate.Tablist.Clear();
                }
                CommunityWindow.Hide();      
        }
    }
}
