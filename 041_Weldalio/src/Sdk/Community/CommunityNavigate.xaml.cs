/*
 * Panel shown inside the community detail window: a tab list on the left and one shared embedded
 * browser docked right. Tablist is the source of the list, so inserting a TabContentModel updates
 * the list and selects index 0. Through SelectionChanged, that selection navigates the browser and
 * sets the window title. The tab count drives layout: with one tab the list is collapsed, with
 * more it is shown, and the owning window's width follows unless the user resized it. Removing the
 * last tab through its button closes the window, which CommunityManager turns into a hide.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;
using Jalsavan.Sdk;

namespace Weldalio.Sdk.Community
{
    public partial class CommunityNavigate : DockPanel
    {
        /// <summary>
        /// Callers insert new tabs at index 0, so index 0 is the current page after each add.
        /// </summary>
        public ObservableCollection<TabContentModel> Tablist = new ObservableCollection<TabContentModel>();
        public CefWinformBrowser CefBrowser;
        /// <summary>
        /// Set by CommunityManager after the detail window's first size change; once true, tab
        /// changes leave the window width alone.
        /// </summary>
        public bool IsParentWindowWidthModifyed = false;

        public CommunityNavigate()
        {
            InitializeComponent();
            LeftListBox.ItemsSource = Tablist;
            Tablist.CollectionChanged += Tablist_CollectionChanged;
            InitCefWebBrowser();
            LeftListBox.SelectionChanged += LeftListBox_SelectionChanged;
        }

        private void LeftListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection is null after the selected tab is removed or the list is cleared;
            // nothing is navigated then.
            if (LeftListBox.SelectedItem == null) return;
            //修改detail的url
            CefBrowser.nagevite((LeftListBox.SelectedItem as TabContentModel).Url);
            // The title comes from the tab, not the page. Window.GetWindow returns null when the
            // panel is in no window, and SetTitleAction then does nothing.
            SetTitleAction(Window.GetWindow(this) as WeldalioWindow, ((LeftListBox.SelectedItem as TabContentModel).Title));
        }

        public void SetTitleAction(WeldalioWindow web_window, string title)
        {
            try
            {
                // Null or empty titles are ignored, and any exception while setting the title is
                // swallowed.
                if (web_window == null) return;
                if (!string.IsNullOrEmpty(title))
                {
                    title = title.GetLimitedTitle();
                    web_window.SetTitleContent(title);
                    web_window.Title = title;
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void Tablist_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Example: the first insert gives Count 1, so the list collapses and the width becomes
            // 390. A second insert gives Count 2, so the list shows and the width becomes 519.
            if (Tablist.Count == 1)
            {
                LeftListBox.Visibility = Visibility.Collapsed;
                if (!IsParentWindowWidthModifyed)
                {
                    // Reaches the window through the singleton, so this panel assumes it is the
                    // content of CommunityManager's detail window, which InitCommunityWindow
                    // assigns before creating the panel.
                    CommunityManager.CommunityInstance.CommunityWindow.Width = 390;
                }

            }
            else if (Tablist.Count > 1)
            {
                LeftListBox.Visibility = Visibility.Visible;
                if (!IsParentWindowWidthModifyed)
                {
                    CommunityManager.CommunityInstance.CommunityWindow.Width = 519;
                }
            }
            // Only adds select index 0; removals and resets leave the selection to the caller.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                LeftListBox.SelectedIndex = 0;
            }
        }

        private void InitCefWebBrowser()
        {
            if (CefBrowser == null)
            {
                CefBrowser = new CefWinformBrowser(new DispatchType[] { DispatchType.WeldalioCef, DispatchType.Util, DispatchType.CefExternal, DispatchType.external });
                CefBrowser.isNeedThemeColorChangedReload = true;//主题切换需刷新重新加载
            }
            Children.Add(CefBrowser);
            DockPanel.SetDock(CefBrowser, Dock.Right);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button obj = sender as Button;
            // Each tab's button has that tab's model as DataContext, so the model's index in
            // Tablist locates the tab to remove.
            Tablist.RemoveAt(Tablist.IndexOf(obj.DataContext as TabContentModel));
            if (Tablist.Count > 0)
            {
                LeftListBox.SelectedIndex = 0;
            }
            if (Tablist.Count == 0)
            {
                // Close raises CommunityWindow_Closing, which cancels the close and hides the
                // window for reuse.
                Window.GetWindow(this).Close();
            }
        }
    }

}
