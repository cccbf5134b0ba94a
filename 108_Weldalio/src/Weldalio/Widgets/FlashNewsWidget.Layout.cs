using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Common;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The flash-news widget's construction, which no piece held: the filter label over the scrolled list of
    /// news items, the filter box (the flash-news plug-in puts it in its own title bar), the page size, the
    /// address and the refresh timer.
    /// </summary>
    public partial class FlashNewsWidget
    {
        /// <summary>The refresh period: the market-movement panel's poll period (30 seconds).</summary>
        private static readonly TimeSpan RefreshPeriod = TimeSpan.FromSeconds(30);

        public FlashNewsWidget(ViewableModule parent_module) : base(parent_module)
        {
            UiThread = Thread.CurrentThread.ManagedThreadId;
            // 20 items a page (the page arithmetic of FillMoreFlashNews); the address is the flash-news
            // address of the information page's settings.
            PageSize = 20;
            FlashNewsRequestUrl = CommonDefine.raw_url_to_jump_choice_news_api;

            FilterSelectedLabel = new Label { VerticalAlignment = VerticalAlignment.Center };
            TopContentPanel = new DockPanel { LastChildFill = false };
            TopContentPanel.AddChild(FilterSelectedLabel, Dock.Left);

            FlashNewsListPanle = new StackPanel();
            FlashNewsListPanle.PreviewMouseWheel += BlockListPanle_PreviewMouseWheel;
            MainScrollViewer = new ScrollViewerNonSpace
            {
                Content = FlashNewsListPanle,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            };
            MainScrollViewer.ScrollChanged += MainScrollChanged;
            BottomContentPanel = new DockPanel();
            BottomContentPanel.Children.Add(MainScrollViewer);

            ContentDock = new DockPanel();
            ContentDock.AddChild(TopContentPanel, Dock.Top);
            ContentDock.Children.Add(BottomContentPanel);

            FilterSelectButton = new ComboBox { MinWidth = 80, VerticalAlignment = VerticalAlignment.Center };
            FilterSelectButton.SelectionChanged += FilterSelectButton_SelectionChanged;

            RequestTimer = new DispatcherTimer { Interval = RefreshPeriod };
            RequestTimer.Tick += TimerTicker;

            UpdateFilterSelectedLabelContent();
            Child = CreateDefaultLayout();
        }

        /// <summary>
        /// A news title's click: the news page in the shared web view window.
        /// </summary>
        private void on_show_web_dialog(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            web_windows_show.view_instance.show_cef_window(Child as UserControl, url);
        }
    }
}
