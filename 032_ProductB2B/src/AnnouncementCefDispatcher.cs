/*
 * Acts as the browser-side bridge for an announcement page hosted in a CEF browser, registered
 * under the name "Announcement" and flagged as asynchronous. Remind-today state is read and
 * written through the nearest logical parent that implements IAnnouncementSettable, keyed by that
 * parent's CurrentItemId in AnnouncementManager. Window actions such as opening a popup or closing
 * the host window are posted to the WPF dispatcher rather than run on the calling thread. Theme
 * changes push a script call into the page, and GetSkinName maps the host theme to a skin name.
 */
using CefSharp;
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Sdk.B2B;
using System;
using System.Windows;

namespace Product.B2B
{
    internal class AnnouncementCefDispatcher : base_cef_dispatch, Weldalio.UI.INewThemeColorChangedInterface
    {
        public override bool isAsync => true;

        public override string name => "Announcement";

        public AnnouncementCefDispatcher(CefWinformBrowser webbrowser) : base(webbrowser)
        {
        }
        private bool isPC => true;

        /// <summary>
        /// Exposes the constant isPC value, so this dispatcher always reports true.
        /// </summary>
        public bool IsPC()
        {
            return isPC;
        }

        /// <summary>
        /// 当前的公告，是否能“本日不再提醒”
        /// </summary>
        /// <returns></returns>
        public bool ShowRemindToday()
        {
            // Walks up the logical tree from the hosting browser; with no such ancestor the method
            // reports false instead of throwing.
            var annouceParent = Helpers.get_nearest_logical_parent_with_type<IAnnouncementSettable>(m_CefWinformBrowser);
            if (annouceParent != null && annouceParent.CanRemind)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 当前的公告，“本日不再提醒”checkbox是否被选中
        /// </summary>
        /// <returns></returns>
        public bool GetRemindTodayChecked()
        {
            // The checked state lives in AnnouncementManager, not on the parent, so the parent is
            // needed only for its CurrentItemId.
            var annouceParent = Helpers.get_nearest_logical_parent_with_type<IAnnouncementSettable>(m_CefWinformBrowser);
            if (annouceParent != null && AnnouncementManager.Instanse.IsRemindToday(annouceParent.CurrentItemId))
            {
                return true;
            }
            return false;
        }

        public void ClickRemindToday(dynamic dic = null)
        {
            try
            {
                // Reads the boolean "data" field from the call arguments; a failure here or in the
                // manager is caught and logged below, so the page never sees an exception.
                var tmpStatu = cefWebCenter.instance.getProperty<bool>(dic, "data");

                var annouceParent = Helpers.get_nearest_logical_parent_with_type<IAnnouncementSettable>(m_CefWinformBrowser);
                if (annouceParent != null)
                {
                    AnnouncementManager.Instanse.SetRemindToday(annouceParent.CurrentItemId, tmpStatu);
                }
            }
            catch (Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error("ClickRemindToday ERROR : " + e.ToString());
            }
        }

        /// <summary>
        /// Kept empty, so popups opened from this page are created with no extra dispatch types.
        /// </summary>
        private DispatchType[] Dispatchs { get; } = new DispatchType[]
        {
        };

        public void OpenNewTab(dynamic dic = null)
        {
            var url = cefWebCenter.instance.getStringProperty(dic, "url");
            // The popup is a WPF window, so its creation is posted to the application dispatcher
            // and this method returns before it opens.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Utility.Instance.ShowNormalCefPopupWindow(url, Dispatchs);
            }));
        }

        public void OpenUrl(dynamic dic = null)
        {
            var url = cefWebCenter.instance.getStringProperty(dic, "url");
            try
            {
                // Any exception from launching the URL is logged together with the URL and
                // swallowed.
                Utility.Instance.StartWebProcess(url);
            }
            catch (Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error(string.Format("{0} Open {1} Error : {2}", "OpenUrl", url, e.ToString()));
            }
        }

        public void CloseWindow()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Resolves the window hosting this browser; the null-conditional close makes this
                // a no-op when none is found.
                var parentWin = (Window)Weldalio.UI.Controls.WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                parentWin?.Close();
            }));
        }

        public string GetSkinName()
        {
            string skin = Weldalio.UI.Theme.LastThemeName;
            // ThemeDark, ThemeDarkBlue and an empty theme name all map to "hevogray", ThemeClassic
            // maps to "hevoblack", and any other name, e.g. "ThemeLight", falls through to
            // "hevowhite".
            if (skin.Equals("ThemeDark") || skin.Equals("ThemeDarkBlue") || Weldalio.UI.Theme.LastThemeName.Length == 0)
            {
                return "hevogray";
            }
            else if (skin.Equals("ThemeClassic"))
            {
                return "hevoblack";
            }
            else
            {
                return "hevowhite";
            }
        }

        public void HandleThemeColorChanged()
        {
            // Fire-and-forget call into the page script; it does not wait for the page to finish
            // re-theming.
            m_CefWinformBrowser.webBrowser.ExecuteScriptAsync("window.setTheme();");
        }
    }
}
