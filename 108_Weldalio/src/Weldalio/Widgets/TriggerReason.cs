/*
 * Shows a block's summary text above a list of recent news links, inside a scroll viewer.
 * Assigning RecommendBlockData fills the summary and its link from the block's extra data, then
 * StartDataFeed calls Render. Render fetches a JSON array for the block id and turns it into
 * clickable HotEventUrlItem rows. Clicking the summary or a row opens its link through OpenUrl.
 * Render checks the current block id after the request, so an answer for a block that is no longer
 * shown is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using JsonHelper = Weldalio.Sdk.Util.JsonHelper;

namespace Weldalio.Widgets
{
    public partial class TriggerReason : Weldalio.Sdk.ModuleModel.Widget, IRecommendBlockDataSettable
    {
        private TextBlock tb_message = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4, 4, 4, 0) };
        private DockPanel dk_content = new DockPanel() { LastChildFill = false, Margin = new Thickness(0, 4, 0, 0)};
        private ScrollViewer viewer = new ScrollViewer();
        /// <summary>
        /// Link for the summary text; it is reset to empty whenever a block lacks either the Url or
        /// the Summary entry.
        /// </summary>
        private string main_title_url = string.Empty;
        public TriggerReason() : base(null)
        {
            Init();
        }

        /// <summary>
        /// The scroll viewer hosts a top-docked panel with the summary above the link list.
        /// LastChildFill is false, so both keep their natural height instead of the list
        /// stretching.
        /// </summary>
        private void Init()
        {
            var panel = new DockPanel { LastChildFill = false };
            viewer.Content = panel;
            viewer.SetDefaultFontConfig();
            Child = viewer;
            viewer.SetFontSizeKey(FontKeys.Smaller);
            panel.AddChild(tb_message, Dock.Top);
            panel.AddChild(dk_content, Dock.Top);
            tb_message.MouseLeftButtonDown += Tb_message_MouseLeftButtonDown;
        }

        private void Tb_message_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenUrl(main_title_url);
        }

        /// <summary>Opens the link in the shared news web window (no link, no window).</summary>
        private void OpenUrl(string url)
        {
            WebWindowControl.OpenWebWindow(WebKeys.News, url)?.Show();
        }

        /// <summary>
        /// Always reports false and ignores assignments.
        /// </summary>
        public override bool isLogicSealMember { get => false; set { } }

        private RecommendBlockData _recommendBlockData;
        public RecommendBlockData RecommendBlockData
        {
            get => _recommendBlockData;
            set
            {
                // Null data, or data without a block id, is ignored, so the previous block stays
                // shown. Assigning the current object again does nothing, which avoids a repeated
                // request.
                if (value == null || string.IsNullOrEmpty(value.BlockId))
                    return;
                if (RecommendBlockData == value)
                    return;

                _recommendBlockData = value;
                // Both the Url and Summary entries must exist. An entry whose value is not a
                // string becomes null through the as cast.
                if (RecommendBlockData.ExtraData.TryGetValue("Url",out object url) && RecommendBlockData.ExtraData.TryGetValue("Summary",out object summary))
                {
                    main_title_url = url as string;
                    tb_message.Text = summary as string;
                }
                else
                {
                    main_title_url = string.Empty;
                    tb_message.Text = string.Empty;
                }
                // Scrolls back up so a new block does not open at the previous scroll offset.
                viewer.ScrollToTop();
                StartDataFeed();
            }
        }

        private CefWinformBrowser cefWinform;
        const string ZXBaseUrl = "http://news.example";
        /// <summary>
        /// Clears first so old rows vanish while the request runs. After the await, a different
        /// current block id means a newer assignment took over, and these results are discarded.
        /// The second clear removes rows that another render for the same block may have added
        /// meanwhile, so rows are not doubled.
        /// </summary>
        private async Task Render(string blockId)
        {
            dk_content.Children.Clear();
            var items = await DoRequest(blockId);
            if (blockId != RecommendBlockData.BlockId) return;
            dk_content.Children.Clear();
            foreach (var item in items)
            {
                dk_content.AddChild(MakeUrlItem(item), Dock.Top);
            }
        }

        /// <summary>
        /// The date is docked right before the title is added. The title, as the panel's last
        /// child, therefore fills the remaining width and trims with an ellipsis while the date
        /// keeps its full width. Tag carries the item to the click handler.
        /// </summary>
        public DockPanel MakeUrlItem(HotEventUrlItem item)
        {
            DockPanel main = new DockPanel() { Margin = new Thickness(4, 0, 4, 0) };
            Ellipse point = new Ellipse { Width = 5, Height = 5, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center};
            point.SetResourceReference(Shape.FillProperty, BrushKeys.C2);
            main.AddChild(point, Dock.Left);
            TextBlock title = new TextBlock { Text = item.Title, ToolTip = item.Title, TextWrapping = TextWrapping.NoWrap, TextTrimming = TextTrimming.CharacterEllipsis, Margin = new Thickness(5, 0, 0, 0) };
            // The escaped slashes print a literal '/' regardless of the culture's date separator,
            // giving year/month/day with a zero-padded month and day.
            TextBlock time = new TextBlock { Text = item.CreateTime.ToString("yyyy\\/MM\\/dd"), TextAlignment = TextAlignment.Right, Margin = new Thickness(20, 0, 0, 0) };
            time.SetForegroundKey(BrushKeys.C2);
            main.AddChild(time, Dock.Right);
            main.AddChild(title, Dock.Left);
            main.Tag = item;
            main.MouseLeftButtonDown += Summ_MouseLeftButtonDown;
            return main;
        }

        private void Summ_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var data = (sender as FrameworkElement).Tag as HotEventUrlItem;
            OpenUrl(data.Url);
        }

        /// <summary>
        /// Maps each array element to an item from its url, title and ctime properties. A missing
        /// property or an unparseable time stops filling that item but keeps it with the fields set
        /// so far. A result that is not an array leaves the list empty.
        /// </summary>
        private async Task<List<HotEventUrlItem>> DoRequest(string blockId)
        {
            JsonElement data = await JsonHelper.GetWebJsonResult(Singleton<HttpClientCore>.GetInstance().MakeClient(new Uri(ZXBaseUrl)), "http://news.example/hotevent/api/getrecentnews?blockid=" + blockId);
            List<HotEventUrlItem> items = new List<HotEventUrlItem>();
            try
            {
                items = data.EnumerateArray().Select((it) =>
                {
                    var result = new HotEventUrlItem();
                    try
                    {
                        result.Url = it.GetProperty("url").ToString();
                        result.Title = it.GetProperty("title").ToString();
                        result.CreateTime = DateTime.Parse(it.GetProperty("ctime").ToString());
                    }
                    catch { }
                    return result;
                }).ToList();
            }
            catch { }
            return items;
        }

        /// <summary>
        /// Restarts the feed only while visible; because StopDataFeed does nothing, this re-renders
        /// the current block.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (IsVisible)
            {
                StopDataFeed();
                StartDataFeed();
            }
        }

        public override void StartDataFeed()
        {
            // Render is started without being awaited, so this returns before the request
            // finishes.
            if (RecommendBlockData == null) return;
            Render(RecommendBlockData.BlockId);
        }

        public override void StopDataFeed()
        {
        }
    }
}
