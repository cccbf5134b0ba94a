/*
 * Shows a scrollable feed of viewpoint posts under a topic line and an optional team strip, and
 * keeps that feed in step with a remote service. When the control becomes visible, it loads the
 * first page for Fid. For the fid "-100" it instead loads a search summary keyed by the current
 * security. While the panel is visible, a 40-second timer fetches posts newer than the first
 * entry, and turning the wheel at the bottom fetches older ones. Every loader fills
 * LiveShowCacheData.ListViewPointData, LiveShowCacheData.ListViewPointRecord and
 * RecordListBox.Items in parallel, so index i refers to the same post in each, and the analysis
 * helpers write fields by that index.
 */
using Weldalio;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.Widgets
{
    public class ViewpointPanel : UserControl
    {
        /// <summary>
        /// Root panel that becomes the control's Content; Init_MainViewPanel docks the team strip,
        /// topic line and feed grid into it.
        /// </summary>
        private DockPanel MainViewPanel;
        private ListBox RecordListBox;
        private ScrollViewer MainScroll;
        /// <summary>
        /// Starts null. Each viewpoint request appends it to view_point_url, and comparing it with
        /// "-100" picks which loader the visibility handler runs.
        /// </summary>
        private string _fid;
        private Anchor _NowAnchor;
        private DockPanel TopicPanel;
        /// <summary>
        /// True only while MainScroll sits at vertical offset 0. RefreshViewPointPanel reads it to
        /// decide whether newly inserted posts need the new-posts button.
        /// </summary>
        private bool is_ScrollViewTop;
        private TextBlock TopicLabel;
        /// <summary>
        /// Poll timer for newer posts. Only the visibility handler enables or disables it.
        /// </summary>
        private DispatcherTimer _timer;
        private Label ImageLabel;
        private DockPanel LeftImagePanel;
        private System.Windows.Controls.Primitives.ScrollBar scrollbar;
        private Grid ScrollAndNewsGrid;
        /// <summary>
        /// Never hidden through Visibility. It shares a Grid cell with MainScroll (z-index 1), so
        /// z-index 0 puts it behind the feed and 2 brings it in front.
        /// </summary>
        private System.Windows.Controls.Button NewMsgbutton;
        private DockPanel MultiTeamPanel;
        /// <summary>
        /// InitMultiTeamPanel appends each avatar border it builds to this list.
        /// </summary>
        private List<Border> TeamImageList;
        private AnchorMessagePopop pop;
        /// <summary>
        /// End-of-feed marker. It is added only to RecordListBox.Items, not to the cache lists, so
        /// once present the list box holds one more item than ListViewPointRecord.
        /// </summary>
        private Label NoMsgTextBox;
        /// <summary>
        /// Copied into each new ViewpointRecord. The NowAnchor setter sets it true only for a
        /// multi-team anchor with a nonzero team count.
        /// </summary>
        private bool isMulitMode;
        /// <summary>
        /// Holds Security.BadSecurity until the security setter accepts a value.
        /// </summary>
        private Security _security;

        /// <summary>
        /// Each child control is created before Init_MainViewPanel lays them out and before the
        /// handlers are wired, because both read these fields.
        /// </summary>
        public ViewpointPanel()
        {
            this.MainViewPanel = new DockPanel();
            this.RecordListBox = new ListBox();
            this.MainScroll = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            this._NowAnchor = new Anchor();
            this.TopicPanel = new DockPanel
            {
                MaxWidth = 224.0
            };
            this.is_ScrollViewTop = true;
            this.TopicLabel = new TextBlock
            {
                Margin = ThickNessHelper.zero,
                MaxWidth = 200.0,
                VerticalAlignment = VerticalAlignment.Center
            };
            // Created disabled so nothing is polled until the panel is first shown.
            this._timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(40.0),
                IsEnabled = false
            };
            this.ImageLabel = new Label
            {
                Width = 20.0,
                Height = 20.0
            };
            this.LeftImagePanel = new DockPanel();
            this.scrollbar = new System.Windows.Controls.Primitives.ScrollBar();
            this.ScrollAndNewsGrid = new Grid();
            this.NewMsgbutton = new System.Windows.Controls.Button
            {
                Content = "↑新观点",
                Height = 20.0,
                FontSize = 12.0,
                Width = 70.0,
                BorderThickness = ThickNessHelper.zero,
                VerticalAlignment = VerticalAlignment.Top
            };
            this.MultiTeamPanel = new DockPanel
            {
                MaxWidth = 229.0
            };
            this.TeamImageList = new List<Border>();
            this.pop = new AnchorMessagePopop();
            this.NoMsgTextBox = new Label
            {
                Foreground = Brushes.Gray,
                FontSize = 12.0,
                Height = 80.0,
                VerticalContentAlignment = VerticalAlignment.Bottom,
                Width = 220.0,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Content = "———— 我是有底线的 ————"
            };
            this._security = Security.BadSecurity;
            this.SetBackgroundKey(BrushKeys.F1);
            this.Init_MainViewPanel();
            base.Content = MainViewPanel;
            this._timer.Tick += _timer_elapsed;
            // When shown, the fid "-100" loads the search summary and returns before the timer
            // line, so that mode is never polled. Any other fid loads the first 15 posts and
            // starts the 40-second poll. When hidden, the new-posts button drops behind the feed
            // and polling stops.
            this.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
            {
                if (base.IsVisible)
                {
                    if (this._fid == "-100")
                    {
                        this.GetiWenCaiData();
                        return;
                    }
                    this.GetViewPointByFid(this._fid);
                    this._timer.IsEnabled = true;
                    return;
                }
                else
                {
                    Panel.SetZIndex(this.NewMsgbutton, 0);
                    this._timer.IsEnabled = false;
                    return;
                }
            };
            // Only an offset of exactly 0 counts as the top; any scroll away clears the flag.
            this.MainScroll.ScrollChanged += delegate (object sender1, ScrollChangedEventArgs e1)
            {
                if (this.MainScroll.VerticalOffset == 0.0)
                {
                    this.is_ScrollViewTop = true;
                    return;
                }
                this.is_ScrollViewTop = false;
            };
            // The ternary yields 19 exactly when Delta is zero or positive (the wheel turned up),
            // which puts the button back behind the feed. Older posts are requested whenever the
            // offset equals ScrollableHeight, which includes 0 == 0 when the content does not
            // overflow.
            this.MainScroll.PreviewMouseWheel += delegate (object sender, MouseWheelEventArgs e)
            {
                if ((e.Delta < 0 ? 20 : 19) == 19)
                {
                    Panel.SetZIndex(this.NewMsgbutton, 0);
                }
                if (this.MainScroll.VerticalOffset == this.MainScroll.ScrollableHeight)
                {
                    this.RefreshPreviewMsg();
                }
            };
            // Re-raises the wheel as a bubbling MouseWheel event starting at the list box, so it
            // travels up to the enclosing MainScroll and scrolls the whole feed. The original
            // preview event is not marked handled.
            this.RecordListBox.PreviewMouseWheel += delegate (object sender, MouseWheelEventArgs e)
            {
                MouseWheelEventArgs mouseWheelEventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = sender
                };
                this.RecordListBox.RaiseEvent(mouseWheelEventArgs);
            };
            // Clicking puts the button back behind the feed and jumps to the top, where the newest
            // posts sit.
            this.NewMsgbutton.Click += delegate (object sender, RoutedEventArgs e)
            {
                Panel.SetZIndex(this.NewMsgbutton, 0);
                this.MainScroll.ScrollToHome();
            };
            // The link is built from the cached base URL and the security name, not from Fid.
            this.TopicLabel.MouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                string url = LiveShowCacheData.i_wencai_url + LiveShowCacheData.SecurityName;
                this.OnShowWebWindow(url);
            };
        }

        /// <summary>
        /// Opens a 950 by 700 web window of the News kind. If OpenWebWindow returns null, nothing
        /// is shown.
        /// </summary>
        private void OnShowWebWindow(string url)
        {
            WeldalioWindow weldalioWindow = WebWindowControl.OpenWebWindow(WebKeys.News, url, string.Empty, 950, 700);
            if (weldalioWindow != null)
            {
                weldalioWindow.Show();
            }
        }

        /// <summary>
        /// Loads older posts for endless scrolling. It asks for up to 2 posts in "up" order, paged
        /// from the PID of the last cached entry, and hands the reply to AddPreviewMsgToPanel. With
        /// an empty cache no request is made, because there is no PID to page from.
        /// </summary>
        private async void RefreshPreviewMsg()
        {
            bool is_list_empty = LiveShowCacheData.ListViewPointData.Count == 0;
            if (!is_list_empty)
            {
                string url = LiveShowCacheData.view_point_url + this.Fid;
                string pid = LiveShowCacheData.ListViewPointData[LiveShowCacheData.ListViewPointData.Count - 1].PID;
                string reply = await Globals.HttpGetStringAsync(url + "&pid=" + pid + "&sort=up&pagesize=" + "2", false);
                this.AddPreviewMsgToPanel(reply);
            }
        }

        private void AddNoMessagePanel()
        {
            // The Contains check keeps repeated empty replies from adding a second marker.
            if (!this.RecordListBox.Items.Contains(this.NoMsgTextBox))
            {
                this.RecordListBox.Items.Add(this.NoMsgTextBox);
            }
        }

        /// <summary>
        /// Appends older posts to the end of the feed, taking each property of result as one post.
        /// The end marker is added instead when the result text is "[]" or a property value reads
        /// "-20"; in the "-20" case, processing stops at that item.
        /// </summary>
        private void AddPreviewMsgToPanel(string str_reply)
        {
            try
            {
                var ret = LiveShowCacheData.IsHttpRequestSucessfull(str_reply);
                if (!ret.TryGetProperty("result", out var result))
                {
                    return;
                }
                // pid is read once, before the loop, so every reply item is compared with the last
                // PID as it stood before this batch. If the PID does not parse, pid stays -1 and
                // nothing is appended.
                int pid = -1;
                int.TryParse(LiveShowCacheData.ListViewPointData[LiveShowCacheData.ListViewPointData.Count - 1].PID, out pid);
                if (result.ToString() == "[]")
                {
                    this.AddNoMessagePanel();
                    return;
                }
                foreach (var item in result.EnumerateObject())
                {
                    if (item.Value.ToString() == "-20")
                    {
                        this.AddNoMessagePanel();
                        return;
                    }
                    int id = -1;
                    // Only strictly older ids are appended. Example: with last PID "120", reply
                    // ids 119, 118 and 121 append 119 and 118 in reply order and skip 121.
                    if (int.TryParse(item.Value.GetProperty("id").ToString(), out id) && id != -1 && pid != -1 &&
                        id < pid)
                    {
                        ViewpointRecord viewpointRecord = new ViewpointRecord
                        {
                            is_MulitMode = this.isMulitMode
                        };
                        // Record, list-box item and data are all added at the end, so index
                        // Count-1 names the new post in all three. analysis_json fills the data at
                        // that index before the record is given it.
                        LiveShowCacheData.ListViewPointRecord.Add(viewpointRecord);
                        this.RecordListBox.Items.Add(viewpointRecord);
                        ViewPointData pointData = new ViewPointData();
                        LiveShowCacheData.ListViewPointData.Add(pointData);
                        foreach (var d in item.Value.EnumerateObject())
                        {
                            this.analysis_json(LiveShowCacheData.ListViewPointData.Count - 1, d);
                        }
                        viewpointRecord.CurrentPointData = pointData;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors, such as a result that is not a JSON object, are reported to APM. Posts
                // appended before the error stay in the feed.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "ViewpointPanel", Business = "AddPreviewMsgToPanel" }, e);
            }
        }

        /// <summary>
        /// Poll handler. It requests up to 5 posts in "down" order, starting from the PID of the
        /// first (newest) entry. An empty cache means no request, so polling adds nothing until an
        /// initial load has filled the feed.
        /// </summary>
        private async void _timer_elapsed(object sender, EventArgs e)
        {
            try
            {
                bool is_list_empty = LiveShowCacheData.ListViewPointData.Count == 0;
                if (!is_list_empty)
                {
                    string url = LiveShowCacheData.view_point_url + this.Fid;
                    string pid = LiveShowCacheData.ListViewPointData[0].PID;
                    string reply = await Globals.HttpGetStringAsync(url + "&pid=" + pid + "&sort=down&pagesize=5", false);
                    this.RefreshViewPointPanel(reply);
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = "ViewpointPanel",
                    Business = "_timer_elapsed"
                }, ex);
            }
        }

        /// <summary>
        /// Inserts newer posts at the top. Each one goes to index 0 of all three lists before
        /// analysis_json(0, ...) fills it, which keeps the parallel order intact. Because every
        /// insert lands at index 0, the last matching item of the reply ends up first. Errors are
        /// swallowed without reporting.
        /// </summary>
        private void RefreshViewPointPanel(string str_reply)
        {
            try
            {
                var js_result = LiveShowCacheData.IsHttpRequestSucessfull(str_reply);
                if (!js_result.TryGetProperty("result", out var result))
                {
                    return;
                }
                int pid = -1;
                int added = 0;
                // Read once before the loop. Example: with first PID "200", reply ids 203, 199 and
                // 201 insert 203 and then 201 above it, and skip 199.
                int.TryParse(LiveShowCacheData.ListViewPointData[0].PID, out pid);
                foreach (var item in result.EnumerateObject())
                {
                    int post_id = -1;
                    // An item is inserted only when its id parses and is greater than the PID held
                    // by the first entry, the newest post.
                    if (int.TryParse(item.Value.GetProperty("id").ToString(), out post_id) && post_id != -1 && pid != -1 && post_id > pid)
                    {
                        ViewpointRecord viewpointRecord = new ViewpointRecord();
                        viewpointRecord.is_MulitMode = this.isMulitMode;
                        LiveShowCacheData.ListViewPointRecord.Insert(0, viewpointRecord);
                        this.RecordListBox.Items.Insert(0, viewpointRecord);
                        ViewPointData viewPointData = new ViewPointData();
                        LiveShowCacheData.ListViewPointData.Insert(0, viewPointData);
                        foreach (JsonProperty current2 in item.Value.EnumerateObject())
                        {
                            this.analysis_json(0, current2);
                        }
                        viewpointRecord.CurrentPointData = viewPointData;
                        added++;
                    }
                }
                // The button is raised above MainScroll (z-index 2) only when posts were inserted
                // and the user is away from the top and cannot already see them.
                if (added > 0 && !this.is_ScrollViewTop)
                {
                    Panel.SetZIndex(this.NewMsgbutton, 2);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Plain storage for _fid. Setting it starts no load; the next load happens when visibility
        /// changes.
        /// </summary>
        public string Fid
        {
            get
            {
                return this._fid;
            }
            set
            {
                this._fid = value;
            }
        }

        /// <summary>
        /// Setting an anchor reshapes the header: topic text, team strip, and the topic icon
        /// column. It does not change Fid and does not reload the feed. The new isMulitMode value
        /// affects only records created afterwards.
        /// </summary>
        public Anchor NowAnchor
        {
            get
            {
                return this._NowAnchor;
            }
            set
            {
                this._NowAnchor = value;
                // A null CircleTopic leaves the previous topic text in place.
                if (this._NowAnchor.CircleTopic != null)
                {
                    this.TopicLabel.MaxWidth = 200.0;
                    this.TopicLabel.Cursor = Cursors.Arrow;
                    this.TopicLabel.Text = this._NowAnchor.CircleTopic;
                }
                // Reset first, so any path that does not reach InitMultiTeamPanel leaves single
                // mode. An unparseable TeamCount clears the strip and stays false.
                this.isMulitMode = false;
                if (this._NowAnchor.IsMutiLive == "1" && this._NowAnchor.TeamCount != null)
                {
                    this.MultiTeamPanel.Children.Clear();
                    int team_count = 0;
                    if (int.TryParse(this._NowAnchor.TeamCount, out team_count))
                    {
                        // A team count of zero builds no team strip.
                        if (team_count != 0)
                        {
                            this.isMulitMode = true;
                            this.InitMultiTeamPanel(team_count);
                        }
                    }
                }
                else
                {
                    this.MultiTeamPanel.Children.Clear();
                }
                // For the fid "-100" the topic icon column is collapsed, because the topic line
                // then holds the search summary.
                if (this._NowAnchor.Fid == "-100")
                {
                    this.LeftImagePanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.LeftImagePanel.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// First page of the feed: pid 0, "up" order, 15 posts. DoGetViewPoint runs inside this
        /// try, so its exceptions are reported to APM here.
        /// </summary>
        private async void GetViewPointByFid(string fid)
        {
            string url = LiveShowCacheData.view_point_url + fid;
            try
            {
                string reply = await Globals.HttpGetStringAsync(url + "&pid=0&sort=up&pagesize=15", false);
                this.DoGetViewPoint(reply);
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = "ViewpointPanel",
                    Business = "GetViewPointByFid"
                }, ex);
            }
        }

        /// <summary>
        /// Builds the URL as base, code, "/code/", code, "/start/0/rows/20"; for code 123456 that
        /// is base + "123456/code/123456/start/0/rows/20". The reply goes to DoGetiWenCaiData.
        /// </summary>
        private async void GetiWenCaiData()
        {
            string reply = await Globals.HttpGetStringAsync(string.Concat(new string[]
            {
                LiveShowCacheData.get_i_wencai_data_url,
                this.security.Code.ToString(),
                "/code/",
                this.security.Code.ToString(),
                "/start/",
                0.ToString(),
                "/rows/",
                20.ToString()
            }), false);
            this.DoGetiWenCaiData(reply);
        }

        /// <summary>
        /// Accepts only a value that differs from the current one and is not null or bad; anything
        /// else is ignored. A reload follows only in the "-100" mode while the panel is visible.
        /// Otherwise the new code is used by the next search load.
        /// </summary>
        public Security security
        {
            get
            {
                return this._security;
            }
            set
            {
                if (!this._security.Equals(value) && !Security.IsNullOrBad(value))
                {
                    this._security = value;
                    if (this.Fid == "-100" && base.IsVisible)
                    {
                        this.GetiWenCaiData();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the static layout once. It must run before Content is set and before any loader
        /// adds items to RecordListBox.
        /// </summary>
        private void Init_MainViewPanel()
        {
            this.NewMsgbutton.SetForegroundKey(BrushKeys.C1);
            this.NewMsgbutton.Background = LiveShowCacheData.blue_brush;
            this.ImageLabel.Content = new WeldalioIcon("DrawingGroup.Topic");
            this.TopicPanel.Margin = new Thickness(0.0, 8.0, 5.0, 0.0);
            DockPanel.SetDock(this.ImageLabel, Dock.Top);
            this.LeftImagePanel.Children.Add(this.ImageLabel);
            // The blank element is the last child, so it fills the space left under the icon
            // docked at the top, holding the icon at the top of the left column.
            this.LeftImagePanel.Children.Add(new UIElement());
            DockPanel.SetDock(this.LeftImagePanel, Dock.Left);
            DockPanel.SetDock(this.TopicLabel, Dock.Left);
            this.TopicPanel.Children.Add(this.LeftImagePanel);
            this.TopicPanel.Children.Add(this.TopicLabel);
            // RecordListBox sits inside MainScroll, so the outer viewer does the scrolling that
            // the offset checks and ScrollToHome rely on.
            this.MainScroll.Content = this.RecordListBox;
            this.ScrollAndNewsGrid.Children.Add(this.MainScroll);
            this.ScrollAndNewsGrid.Children.Add(this.NewMsgbutton);
            // Button at 0 and feed at 1 in the same Grid cell: the feed covers the button until
            // RefreshViewPointPanel raises it to 2.
            Panel.SetZIndex(this.NewMsgbutton, 0);
            Panel.SetZIndex(this.MainScroll, 1);
            // All three are docked at the top in the order they are added: team strip, topic line,
            // then the feed grid.
            DockPanel.SetDock(this.MultiTeamPanel, Dock.Top);
            DockPanel.SetDock(this.TopicPanel, Dock.Top);
            DockPanel.SetDock(this.ScrollAndNewsGrid, Dock.Top);
            this.MainViewPanel.Children.Add(this.MultiTeamPanel);
            this.MainViewPanel.Children.Add(this.TopicPanel);
            this.MainViewPanel.Children.Add(this.ScrollAndNewsGrid);
        }

        /// <summary>
        /// Builds the team strip: a group icon, up to three round avatars, "●●●" when teamcount
        /// exceeds 3, then a label with the count. The NowAnchor setter clears the strip's children
        /// before calling it.
        /// </summary>
        private void InitMultiTeamPanel(int teamcount)
        {
            Label label = new Label
            {
                Width = 20.0,
                Height = 20.0
            };
            label.Content = new WeldalioIcon("DrawingGroup.Group");
            this.MultiTeamPanel.Margin = new Thickness(0.0, 2.0, 0.0, 0.0);
            this.MultiTeamPanel.Children.Add(label);
            // Strips brackets, line breaks and quotes, so text such as ["a","b"] becomes a,b
            // before the comma split. The cleaned text is written back onto the anchor.
            if (_NowAnchor.TeamAvatarUrlList.ToString().Length > 0)
            {
                _NowAnchor.TeamAvatarUrlList = _NowAnchor.TeamAvatarUrlList.ToString().Replace("[", "");
                _NowAnchor.TeamAvatarUrlList = _NowAnchor.TeamAvatarUrlList.ToString().Replace("]", "");
                _NowAnchor.TeamAvatarUrlList = _NowAnchor.TeamAvatarUrlList.ToString().Replace("\r\n", "");
                _NowAnchor.TeamAvatarUrlList = _NowAnchor.TeamAvatarUrlList.ToString().Replace("\"", "");
            }
            string[] array = _NowAnchor.TeamAvatarUrlList.Split(',');
            // Example: teamcount 5 with two URLs builds avatars for a and b and one with an empty
            // URL at i=2. At i=3 it adds the dots and stops, and the label then reads 5.
            for (int i = 0; i < teamcount; i++)
            {
                if (i > 2)
                {
                    Label label2 = new Label
                    {
                        Content = "●●●"
                    };
                    this.MultiTeamPanel.Children.Add(label2);
                    break;
                }
                // A 12-radius ellipse centred at (12,12) clips the 24 by 24 border, so each avatar
                // is drawn round.
                Border border = new Border
                {
                    Margin = new Thickness(1.0, 0.0, 0.0, 0.0),
                    Height = 24.0,
                    Width = 24.0,
                    Clip = new EllipseGeometry(new System.Windows.Point(12.0, 12.0), 12.0, 12.0)
                };
                this.TeamImageList.Add(border);
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                // The Image built above is replaced by the result of get_Fill_image. An index past
                // the URL array passes an empty string.
                image = LiveShowCacheData.get_Fill_image(i < array.Length ? array[i] : string.Empty);
                border.Child = image;
                this.MultiTeamPanel.Children.Add(border);
            }
            Label label3 = new Label
            {
                Content = teamcount.ToString() + "人团队提供服务"
            };
            this.MultiTeamPanel.Children.Add(label3);
        }

        /// <summary>
        /// Rebuilds the feed from a search reply, then rewrites TopicLabel as a tally of the
        /// results. An empty reply changes nothing but still scrolls to the top. Any exception
        /// returns before ScrollToHome, possibly after the lists were already cleared.
        /// </summary>
        private void DoGetiWenCaiData(string str_reply)
        {
            try
            {
                if (str_reply.Length > 0)
                {
                    using (JsonDocument doc = JsonDocument.Parse(str_reply))
                    {
                        JsonElement root = doc.RootElement;
                        var result = root.GetProperty("result");
                        LiveShowCacheData.ListViewPointRecord.Clear();
                        LiveShowCacheData.ListViewPointData.Clear();
                        this.RecordListBox.Items.Clear();
                        // The first pass creates record and data in parallel for every result. The
                        // second pass fills data by index through analysis_iwencai_json and links
                        // each record to its data.
                        foreach (var item in result.EnumerateObject())
                        {
                            ViewpointRecord viewpointRecord = new ViewpointRecord
                            {
                                is_iWenCaiMode = true,
                                is_MulitMode = false
                            };
                            LiveShowCacheData.ListViewPointRecord.Add(viewpointRecord);
                            this.RecordListBox.Items.Add(viewpointRecord);
                            ViewPointData pointData = new ViewPointData();
                            LiveShowCacheData.ListViewPointData.Add(pointData);
                        }
                        int item_index = 0;
                        foreach (var item in result.EnumerateObject())
                        {
                            foreach (JsonProperty jp in item.Value.EnumerateObject())
                            {
                                this.analysis_iwencai_json(item_index, jp);
                            }
                            LiveShowCacheData.ListViewPointRecord[item_index].CurrentPointData = LiveShowCacheData.ListViewPointData[item_index];
                            item_index++;
                        }
                        // For these three security codes the feed just built is emptied again, so
                        // every count below comes out zero.
                        if (this.security.Code.Equals("300033") || this.security.Code.Equals("300059") || this.security.Code.Equals("601519"))
                        {
                            LiveShowCacheData.ListViewPointRecord.Clear();
                            LiveShowCacheData.ListViewPointData.Clear();
                            this.RecordListBox.Items.Clear();
                        }
                        // Only the three labels set by analysis_iwencai_json are counted. Example:
                        // POS, POS, NEG and one other code give 2, 1 and 0, with a total of 3
                        // although 4 posts are shown.
                        int bullish_count = 0;
                        int bearish_count = 0;
                        int neutral_count = 0;
                        foreach (ViewPointData viewPointData in LiveShowCacheData.ListViewPointData)
                        {
                            if (viewPointData.iWenCaiComments != null)
                            {
                                if (viewPointData.iWenCaiComments.Equals("看多"))
                                {
                                    bullish_count++;
                                }
                                else
                                {
                                    if (viewPointData.iWenCaiComments.Equals("看空"))
                                    {
                                        bearish_count++;
                                    }
                                    else
                                    {
                                        if (viewPointData.iWenCaiComments.Equals("中性"))
                                        {
                                            neutral_count++;
                                        }
                                    }
                                }
                            }
                        }
                        this.TopicLabel.MaxWidth = 224.0;
                        // Assigning Text replaces the existing inlines, so repeated loads do not
                        // pile up runs.
                        this.TopicLabel.Text = "";
                        this.TopicLabel.Cursor = Cursors.Hand;
                        Run run = new Run
                        {
                            Text = "监控：i问财为您统计到",
                            TextDecorations = TextDecorations.Underline
                        };
                        this.TopicLabel.Inlines.Add(run);
                        TextBlock item3 = new TextBlock
                        {
                            TextWrapping = TextWrapping.WrapWithOverflow,
                            Text = LiveShowCacheData.SecurityName,
                            TextDecorations = TextDecorations.Underline
                        };
                        item3.SetForegroundKey(BrushKeys.SecurityName);
                        this.TopicLabel.Inlines.Add(item3);
                        // {0} to {3} receive the bullish, bearish and neutral counts and their
                        // sum.
                        string summary_text = string.Format("的搜索结果,利好{0}条,利空{1}条,中性{2}条(共{3}条)", new object[]
                        {
                            bullish_count,
                            bearish_count,
                            neutral_count,
                            bullish_count + bearish_count + neutral_count
                        });
                        Run run2 = new Run
                        {
                            Text = summary_text,
                            TextDecorations = TextDecorations.Underline
                        };
                        this.TopicLabel.Inlines.Add(run2);
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
            this.MainScroll.ScrollToHome();
        }

        /// <summary>
        /// Replaces the whole feed with the reply. The cache and list box are cleared before any
        /// check, so a reply whose errorCode is not "0" leaves the feed empty. result may be an
        /// object, whose property values are the posts, or an array of posts.
        /// </summary>
        private void DoGetViewPoint(string str_reply)
        {
            var js_result = LiveShowCacheData.IsHttpRequestSucessfull(str_reply);

            var result = js_result.GetProperty("result");

            LiveShowCacheData.ListViewPointRecord.Clear();
            LiveShowCacheData.ListViewPointData.Clear();
            this.RecordListBox.Items.Clear();

            if (result.ValueKind == JsonValueKind.Object && result.TryGetProperty("errorCode", out var errCode) && errCode.ToString() != "0") return;

            List<JsonElement> l_result = result.ValueKind == JsonValueKind.Object ? result.EnumerateObject().Select(it => it.Value).ToList() : result.EnumerateArray().ToList();

            foreach (var it in l_result)
            {

                // This tests the whole result text, not the current item. On a match it returns
                // during the first iteration, before any record is created.
                if (result.ToString().Contains("errorCode") && result.ToString().Contains("没有更多的直播了"))
                {
                    return;
                }
                ViewpointRecord viewpointRecord = new ViewpointRecord
                {
                    is_MulitMode = this.isMulitMode
                };
                LiveShowCacheData.ListViewPointRecord.Add(viewpointRecord);
                this.RecordListBox.Items.Add(viewpointRecord);
                ViewPointData item = new ViewPointData();
                LiveShowCacheData.ListViewPointData.Add(item);
            }

            // The second pass fills data by the index the first pass created, then links each
            // record to its data.
            int item_index = 0;
            foreach (var item in l_result)
            {
                foreach (JsonProperty jp in item.EnumerateObject())
                {
                    this.analysis_json(item_index, jp);
                }
                LiveShowCacheData.ListViewPointRecord[item_index].CurrentPointData = LiveShowCacheData.ListViewPointData[item_index];
                item_index++;
            }
            // Scrolls to the top, where this first page begins.
            this.MainScroll.ScrollToHome();

        }

        /// <summary>
        /// Maps one search field onto the data at index; names not handled here are ignored.
        /// pos_neg codes NEU, POS and NEG become the three labels that DoGetiWenCaiData counts, and
        /// any other code sets null.
        /// </summary>
        private void analysis_iwencai_json(int index, JsonProperty item)
        {
            string name = item.Name;
            if (name.Equals("uid"))
            {
                LiveShowCacheData.ListViewPointData[index].PID = item.CovertJsonToString();
            }
            else
            {
                if (name.Equals("pos_neg"))
                {
                    if (item.CovertJsonToString().Equals("NEU"))
                    {
                        LiveShowCacheData.ListViewPointData[index].iWenCaiComments = "中性";
                    }
                    else
                    {
                        if (item.CovertJsonToString().Equals("POS"))
                        {
                            LiveShowCacheData.ListViewPointData[index].iWenCaiComments = "看多";
                        }
                        else
                        {
                            if (item.CovertJsonToString().Equals("NEG"))
                            {
                                LiveShowCacheData.ListViewPointData[index].iWenCaiComments = "看空";
                            }
                            else
                            {
                                LiveShowCacheData.ListViewPointData[index].iWenCaiComments = null;
                            }
                        }
                    }
                }
                else
                {
                    if (name.Equals("summ"))
                    {
                        string summary = "";
                        int summary_number = 0;
                        // The entries are joined into a numbered list. Example: contents A and B
                        // give "1.A\r\n2.B", and only entries after the first get a leading line
                        // break.
                        foreach (var current in item.Value.EnumerateObject())
                        {
                            summary_number++;
                            if (summary_number != 1)
                            {
                                summary = string.Concat(new string[]
                                {
                                    summary,
                                    "\r\n",
                                    summary_number.ToString(),
                                    ".",
                                    current.Value.GetProperty("content").ToString()
                                });
                            }
                            else
                            {
                                summary = summary + summary_number.ToString() + "." + current.Value.GetProperty("content").ToString();
                            }
                        }
                        LiveShowCacheData.ListViewPointData[index].Content = summary;
                    }
                    else
                    {
                        if (name.Equals("publish_time"))
                        {
                            long publish_time = 0L;
                            // A time that does not parse leaves Ftime unchanged.
                            if (long.TryParse(item.CovertJsonToString(), out publish_time))
                            {
                                DateTime dateTime = converter.to_datetime(publish_time);
                                LiveShowCacheData.ListViewPointData[index].Ftime = dateTime.ToShortDateString();
                            }
                        }
                        else
                        {
                            if (name.Equals("host_name"))
                            {
                                LiveShowCacheData.ListViewPointData[index].iWenCaiSource = item.CovertJsonToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies one post field into the data at index, by exact name match; each branch returns
        /// after its match, and unknown names are ignored. Every caller adds or inserts the data at
        /// that index first.
        /// </summary>
        private void analysis_json(int index, JsonProperty item)
        {
            string name = item.Name;
            if (name.Equals("content"))
            {
                LiveShowCacheData.ListViewPointData[index].Content = item.CovertJsonToString();
                return;
            }
            if (name.Equals("id"))
            {
                // The id becomes PID, which AddPreviewMsgToPanel and RefreshViewPointPanel compare
                // against when paging and polling.
                LiveShowCacheData.ListViewPointData[index].PID = item.CovertJsonToString();
                return;
            }
            if (name.Equals("img"))
            {
                LiveShowCacheData.ListViewPointData[index].Img = item.CovertJsonToString();
                return;
            }
            if (name.Equals("ip"))
            {
                LiveShowCacheData.ListViewPointData[index].IP = item.CovertJsonToString();
                return;
            }
            if (name.Equals("mtime"))
            {
                LiveShowCacheData.ListViewPointData[index].Mtime = item.CovertJsonToString();
                return;
            }
            if (name.Equals("valid"))
            {
                LiveShowCacheData.ListViewPointData[index].Valid = item.CovertJsonToString();
                return;
            }
            if (name.Equals("avatar"))
            {
                LiveShowCacheData.ListViewPointData[index].Avatar = item.CovertJsonToString();
                return;
            }
            if (name.Equals("nickname"))
            {
                LiveShowCacheData.ListViewPointData[index].Nickname = item.CovertJsonToString();
                return;
            }
            if (name.Equals("ftime"))
            {
                LiveShowCacheData.ListViewPointData[index].Ftime = item.CovertJsonToString();
                return;
            }
            if (name.Equals("atNickname"))
            {
                LiveShowCacheData.ListViewPointData[index].AtNickname = item.CovertJsonToString();
                return;
            }
            if (name.Equals("atUserid"))
            {
                LiveShowCacheData.ListViewPointData[index].AtUserId = item.CovertJsonToString();
                return;
            }
            if (name.Equals("atRole"))
            {
                LiveShowCacheData.ListViewPointData[index].AtRole = item.CovertJsonToString();
                return;
            }
            if (name.Equals("atPid"))
            {
                LiveShowCacheData.ListViewPointData[index].AtPid = item.CovertJsonToString();
                return;
            }
            if (name.Equals("atContent"))
            {
                LiveShowCacheData.ListViewPointData[index].AtContent = item.CovertJsonToString();
            }
        }
    }
}
