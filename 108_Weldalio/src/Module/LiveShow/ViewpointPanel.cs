/*
 * Shows a scrolling feed of viewpoint records for one feed id, with a topic bar and an optional
 * team-member bar above it. Loading starts when the control becomes visible. A normal fid fetches
 * a first page of 15 entries; after that a 40-second timer adds newer entries at the top, and
 * wheeling at the bottom adds older entries at the end. Fid "-100" instead loads a GetiWenCaiData
 * result list and writes a count summary into the topic bar. Every path parses JSON into
 * ViewPointData objects in LiveShowCacheData.ListViewPointData, kept index-aligned with
 * LiveShowCacheData.ListViewPointRecord and RecordListBox.Items, so each record is bound to the
 * data at its own index.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Weldalio.Sdk.Widgets;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;


using Microsoft.Expression.Shapes;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.IO;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Core;

namespace Module.LiveShow
{
	public class ViewpointPanel : UserControl
	{
        /// <summary>
        /// Feed id, set through Fid; the value "-100" switches loading from the viewpoint feed to
        /// GetiWenCaiData, both on visibility and in the security setter.
        /// </summary>
        private string _fid; // 观点流的id
        /// <summary>
        /// Set only by the NowAnchor setter and copied into every ViewpointRecord built afterwards,
        /// so changing the anchor does not restyle records already in the list.
        /// </summary>
        private bool isMulitMode;

        /// <summary>
        /// Non-null only between opening the popup web window and its Closed event, which disposes
        /// the browser and clears this field.
        /// </summary>
        private WebControl _browser_control = null;
        // UI ---------------------------------------------------
		private DockPanel MainViewPanel  = new DockPanel();
        /// <summary>
        /// Item order matches LiveShowCacheData.ListViewPointRecord and ListViewPointData; every
        /// insert or append below touches all three at the same position so analysis_json can
        /// address the data by index.
        /// </summary>
        private ListBox RecordListBox = new ListBox();  //观点内容列表
        /// <summary>
        /// Its VerticalOffset drives is_ScrollViewTop and the load-older check in the wheel
        /// handler.
        /// </summary>
        private ScrollViewer MainScroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        /// <summary>
        /// Starts as an empty Anchor so the setter and InitMultiTeamPanel can read it before any
        /// anchor is assigned.
        /// </summary>
        private Anchor _NowAnchor = new Anchor();
        
        // 话题栏
        private DockPanel TopicPanel = new DockPanel { MaxWidth = 224 };
        //监听ScrollViewer位置的标志变量
        private bool is_ScrollViewTop = true;  
        //话题内容
        private TextBlock TopicLabel = new TextBlock { Margin = ThickNessHelper.zero,MaxWidth=200, VerticalAlignment = VerticalAlignment.Center };
        //更新观点流计时器
        private DispatcherTimer _timer = new DispatcherTimer{
              Interval = TimeSpan.FromSeconds(40),
              IsEnabled = false };
        //话题栏图标
        private Label ImageLabel = new Label { Width = 20, Height = 20};
        //话题栏左边图标
        private DockPanel LeftImagePanel = new DockPanel();
        private ScrollBar scrollbar = new ScrollBar();
        //Grid 用于将按钮放在ListBox里面
        private Grid ScrollAndNewsGrid = new Grid();
         // 按钮,对应上述
        private Button NewMsgbutton = new Button { Content = "↑新观点", Height = 20, FontSize = 12, Width = 70, BorderThickness = ThickNessHelper.zero,
                                                   VerticalAlignment = VerticalAlignment.Top };//只有方法 CLICK
        //话题栏 观点流框架   team场景判断
        private DockPanel MultiTeamPanel = new DockPanel { MaxWidth = 229 };
        private List<Border> TeamImageList = new List<Border>();
        
        //观点流弹出窗口Anchor对象锚
        private AnchorMessagePopop pop = new AnchorMessagePopop();

        //底部正文
        private Label NoMsgTextBox = new Label { Foreground=Brushes.Gray,FontSize=12,Height=80,VerticalContentAlignment=VerticalAlignment.Bottom,Width = 220,HorizontalContentAlignment = HorizontalAlignment.Center,HorizontalAlignment=HorizontalAlignment.Center ,Content="———— 我是有底线的 ————"};

        /// <summary>
        /// Backing field for security; its Code is built into the GetiWenCaiData request URL.
        /// </summary>
        private Security _security;
		public ViewpointPanel()
		{
            // 背景
            this.SetBackgroundKey("DataGrid.Static.Background");
            // Must run before Content is set so MainViewPanel already holds the team bar, topic
            // bar and list.
            Init_MainViewPanel();
            this.Content = MainViewPanel;
            
            // The timer starts disabled and is only switched on by the visibility handler for
            // feeds other than "-100", so ticks never fire while hidden.
            this._timer.Tick += new EventHandler(_timer_elapsed);
            //可见性改变事件
            //对于Fid为“-100”的情况，数据加载要独立处理
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler((object sender, DependencyPropertyChangedEventArgs e) => 
            {
                // Each time the panel is shown the whole list is reloaded from scratch, because
                // DoGetViewPoint and DoGetiWenCaiData both clear the shared lists first.
                if (this.IsVisible) {
                    if (this._fid == "-100"){
                        GetiWenCaiData();
                    }else{
                        GetViewPointByFid(this._fid);
                        this._timer.IsEnabled = true;
                    }
                }else{
                    // Hiding drops the new-message button under MainScroll (z-index 0 below 1) and
                    // stops polling so no refresh runs while the panel cannot be seen.
                    Panel.SetZIndex(NewMsgbutton,0);
                    this._timer.IsEnabled = false;
                }
            });
            //视图滚动时间处理
            MainScroll.ScrollChanged += new ScrollChangedEventHandler((object sender1, ScrollChangedEventArgs e1) =>
            {
                // Only an exact offset of 0 counts as the top; RefreshViewPointPanel reads this
                // flag to decide whether to show the new-message button.
                if (MainScroll.VerticalOffset == 0)
                {
                    is_ScrollViewTop = true;
                }else {
                    is_ScrollViewTop = false;
                }
            });
            //滚动条向下 鼠标滚轮处理
            MainScroll.PreviewMouseWheel += new MouseWheelEventHandler((object sender, MouseWheelEventArgs e) =>
            {
                // 20 marks wheeling down and 19 wheeling up; only the up case is acted on, hiding
                // the new-message button behind the list.
                int i_delta = (e.Delta<0)? 20:19;
                if (i_delta == 19)
                {
                    Panel.SetZIndex(NewMsgbutton, 0);
                }
                // This is a preview event, so the offset is checked before this wheel step
                // scrolls; a single down-wheel at the very bottom then fetches older entries.
                if (MainScroll.VerticalOffset == MainScroll.ScrollableHeight)
                {
                    RefreshPreviewMsg();
                }
            });
            
            //鼠标滚动处理
            RecordListBox.PreviewMouseWheel += new MouseWheelEventHandler((object sender, MouseWheelEventArgs e) =>
            {
                // Re-raises the wheel input as a plain MouseWheel event from the list box with the
                // same delta, so it bubbles from RecordListBox up to its ancestors, including
                // MainScroll.
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                RecordListBox.RaiseEvent(eventArg);
            });
            
            // Clicking sends the button back under MainScroll and jumps to the top, where the
            // newly inserted entries are.
            NewMsgbutton.Click += new RoutedEventHandler(delegate(object sender, RoutedEventArgs e) {
                Panel.SetZIndex(NewMsgbutton, 0);
                MainScroll.ScrollToHome();
                });
            
            TopicLabel.MouseLeftButtonDown += new MouseButtonEventHandler(delegate(object sender, MouseButtonEventArgs e)
            {
                // The URL is the fixed prefix plus the current security name; on_show_web_window
                // reuses an open window when there is one.
                string str_i_wencai_url = LiveShowCacheData.i_wencai_url + LiveShowCacheData.SecurityName;
                on_show_web_window(str_i_wencai_url);
            });
        }


        private void on_show_web_window(string url)
        {
            // A window is built only when no browser exists yet. Otherwise the open browser is
            // pointed at the new url.
            if (_browser_control ==null)
            {   
                // The popup is created here and torn down in Closed, so each open/close cycle
                // builds a new window and browser.
                WeldalioWindow web_window = new WeldalioWindow(true,false);
                web_window.EnableEscapeQuit();
                _browser_control = new WebControl(ModuleHost.GetViewableModule(InternalKeys.LiveShow));

                web_window.Content = _browser_control;


                // Navigation waits until the browser control has loaded inside the window.
                _browser_control.Loaded += new RoutedEventHandler((sender1,e1)=>
                {   
                    _browser_control.navigate(url);
                });

                web_window.Width = 950;
                web_window.Height = 700;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // The owner is null when the hosting window is not a WeldalioWindow.
                web_window.Owner = Window.GetWindow(this) as WeldalioWindow;

                web_window.ShowInTaskbar = false;

                web_window.Loaded += new RoutedEventHandler((sender2, e2)=>
                {
                    web_window.SetTitleContent("");
                    web_window.MinimizeButton.Visibility = Visibility.Hidden;
                });

                web_window.Closed += new EventHandler((sender3,e3)=>
                {   
                    // Clearing _browser_control makes the next on_show_web_window call build a new
                    // window instead of navigating a closed one.
                    _browser_control?._webbrowser.Dispose();
                    _browser_control = null;
                    web_window = null;
                });

                web_window.Show();

                return;
            }

            // Only reached while the window is open; the existing browser simply loads the new
            // url.
            _browser_control.navigate(url);
        }




        //单次刷新前一屏的观点
        private async void RefreshPreviewMsg()
        {
            // An empty list has no anchor PID to page from, so nothing is requested.
            if (LiveShowCacheData.ListViewPointData.Count==0)
            {
                return;
            }
            string str_url = LiveShowCacheData.view_point_url+ this.Fid;
            // The last list entry holds the oldest loaded PID; sort=up with that pid asks for the
            // two entries beyond it, e.g. pid=500 could return ids 499 and 498.
            string str_pid = LiveShowCacheData.ListViewPointData[LiveShowCacheData.ListViewPointData.Count - 1].PID;
            string url = str_url +"&pid="+ str_pid + "&sort=up&pagesize=2";
            string str_reply = await Globals.HttpGetStringAsync(url);
            AddPreviewMsgToPanel(str_reply);
        }

        //增加 看完

        private void AddNoMessagePanel()
        { 
            // NoMsgTextBox is a single shared Label, added at most once.
            if (!RecordListBox.Items.Contains(NoMsgTextBox))
            {
                // The end-of-feed label becomes an ordinary list item after the last record.
                RecordListBox.Items.Add(NoMsgTextBox);
            }
        }
        
        //向前一屏观点流中增加观点记录
        private void AddPreviewMsgToPanel(string str_reply)
        {
            try
            {
                // IsHttpRequestSucessfull returns null for a reply it rejects, and nothing is
                // changed in that case.
                JObject root = LiveShowCacheData.IsHttpRequestSucessfull(str_reply);
                if (root == null) {  return; }
                JToken obj = root["result"];

                //获取当前最早的观点记录ID
                int last_PID = -1;
                // The cutoff is read once, before any entry is appended, so every reply entry is
                // compared with the same oldest PID.
                int.TryParse(LiveShowCacheData.ListViewPointData[LiveShowCacheData.ListViewPointData.Count-1].PID, out last_PID);
                
                // 表示没有跟多的信息了
                if (obj.ToString() == "[]") {
                    AddNoMessagePanel();
                    return;
                }
                // Each item is an object whose first property is compared with "-20"; that value,
                // together with the end-of-feed message text anywhere in the result, ends loading
                // with the end label.
                foreach (JToken item in obj.Children())
                {   
                     // 到最早的记录了
                    if (item.First.ToString() == "-20" && obj.ToString().Contains("没有更多的直播了")) {
                        AddNoMessagePanel();
                        return;
                    }
                    // 分析JSON串构造观点记录对象，并且创建观点流View对象，加入到记录ListView
                    int current_PID = -1;
                    // Only entries strictly older than the cutoff are appended. With cutoff 500,
                    // ids 499 and 498 are added; id 500 or a non-numeric id is skipped.
                    if (int.TryParse(item["id"].ToString(), out current_PID)
                       && current_PID != -1 && last_PID != -1 && current_PID < last_PID)
                    {
                        // The record, its data object and the list item are all appended at the
                        // end, so Count - 1 below is the new entry's shared index.
                        ViewpointRecord view_point_record = new ViewpointRecord { is_MulitMode = isMulitMode };
                        LiveShowCacheData.ListViewPointRecord.Add(view_point_record);
                        RecordListBox.Items.Add(view_point_record);
                        ViewPointData point_data = new ViewPointData();
                        LiveShowCacheData.ListViewPointData.Add(point_data);
                        foreach (JToken subitem in item.Children())
                        {
                            // Each child of the entry object is one JSON property; analysis_json
                            // copies it into the data at that index by property name.
                            analysis_json(LiveShowCacheData.ListViewPointData.Count - 1, subitem);

                        }
                        //双向绑定数据
                        view_point_record.CurrentPointData = point_data;
                    }
                }
            }
            catch (Exception err)
            {
            }
        }
        //计时器
        private async void _timer_elapsed(object sender, EventArgs e)
        {
            // Exceptions from the request or parsing are swallowed, so one failed poll leaves the
            // list untouched and the timer keeps running.
            try
            {
                if (LiveShowCacheData.ListViewPointData.Count == 0)
                {
                    return;
                }
                string str_url = LiveShowCacheData.view_point_url + this.Fid;
                // Index 0 holds the newest loaded entry; sort=down with its pid asks for up to
                // five entries newer than it.
                string str_pid = LiveShowCacheData.ListViewPointData[0].PID;//取出0.首位数据的PID
                string url = str_url +"&pid="+ str_pid + "&sort=down&pagesize=5";
                string str_reply = await Globals.HttpGetStringAsync(url);
                RefreshViewPointPanel(str_reply);
            }
            catch (Exception err)
            {
            }
        }

        /// <summary>
        /// Adds entries newer than the current top one at the head of the feed and counts how many
        /// were added.
        /// </summary>
        private void RefreshViewPointPanel(string str_reply)
        {
            try
            {
                JObject root = LiveShowCacheData.IsHttpRequestSucessfull(str_reply);
                if (root == null) { return; }
                JToken obj = root["result"];
                //获取当前PID
                int last_PID = -1;
                int added = 0;
                // The cutoff is taken once from the current top entry before insertion begins, so
                // entries inserted during the loop do not move it.
                int.TryParse(LiveShowCacheData.ListViewPointData[0].PID,out last_PID);

                foreach (JToken item in obj.Children())
                {   
                    // 分析JSON串构造观点记录对象，并且创建观点流View对象，加入到记录ListView
                    int current_PID = -1;
                    // Only ids strictly greater than the cutoff are inserted. With cutoff 500 and
                    // a reply listing 501 then 502, 501 goes in at 0 and then 502 goes in at 0
                    // above it.
                    if (int.TryParse(item["id"].ToString(), out current_PID) 
                        && current_PID != -1 && last_PID != -1 && current_PID > last_PID)
                    {
                        ViewpointRecord view_point_record = new ViewpointRecord { is_MulitMode = isMulitMode}; 
                        // Record, data and list item are all inserted at index 0 so that
                        // analysis_json(0, …) below fills the right data object.
                        LiveShowCacheData.ListViewPointRecord.Insert(0, view_point_record);
                        RecordListBox.Items.Insert(0, view_point_record);
                        ViewPointData point_data = new ViewPointData();
                        LiveShowCacheData.ListViewPointData.Insert(0, point_data);
                        foreach (JToken subitem in item.Children())
                        {
                            analysis_json(0, subitem);
                        }
                        //双向绑定数据
                        view_point_record.CurrentPointData = point_data;
                        // Counted only for entries actually inserted, so a reply made only of
                        // already-loaded ids never raises the button.
                        added++;
                    }
                }

                // 如果SCROLLVIEW不在顶端则显示新观点按钮
                if (added > 0 && !is_ScrollViewTop)
                {
                    // z-index 2 lifts the button above MainScroll (1) in the shared grid cell;
                    // scrolling up, clicking or hiding the panel sets it back to 0.
                    Panel.SetZIndex(NewMsgbutton, 2);
                }
            }
            catch
            {
                ;
            }
        }

        //属性
        public string Fid
         {
             // Plain accessor; assigning Fid does not trigger a reload, which only happens on the
             // next visibility change.
             get { return this._fid; }
             set { this._fid = value; }
         }

        /// <summary>
        /// Assigning an anchor updates the topic text, team bar and left icon immediately, but does
        /// not change Fid or reload the feed.
        /// </summary>
        public Anchor NowAnchor {
            get { return _NowAnchor; }
            set 
            {
                _NowAnchor = value;
                // A null CircleTopic leaves the previous topic text in place.
                if (_NowAnchor.CircleTopic != null){
                    TopicLabel.MaxWidth = 200;
                    TopicLabel.Cursor = Cursors.Arrow;
                    TopicLabel.Text = _NowAnchor.CircleTopic;
                }
                
                // Reset first so that any anchor which fails the checks below ends in single mode.
                isMulitMode = false;
                // The team bar is rebuilt only for multi-live anchors with a parsable, non-zero
                // TeamCount.
                if (_NowAnchor.IsMutiLive == "1" && _NowAnchor.TeamCount != null){
                    // Cleared before parsing, so a TeamCount that is not a number or is "0" leaves
                    // an empty team bar.
                    MultiTeamPanel.Children.Clear();
                    int teamCount = 0;
                    if (int.TryParse(_NowAnchor.TeamCount,out teamCount)){
                        if (teamCount != 0) {
                            isMulitMode = true;
                            InitMultiTeamPanel(teamCount);
                        }
                    }
                }else {
                    MultiTeamPanel.Children.Clear();
                }


                // The topic icon column is hidden for the "-100" feed and shown for every other
                // fid.
                if (_NowAnchor.Fid == "-100")
                {
                    LeftImagePanel.Visibility = Visibility.Hidden;
                }else {
                    LeftImagePanel.Visibility = Visibility.Visible;
                }
            }
        }
        //方法 观点流相关
        private async void GetViewPointByFid(string fid)
         {
            // pid=0 with sort=up and pagesize=15 requests the initial page; DoGetViewPoint
            // replaces the whole list with it.
            string str_url = LiveShowCacheData.view_point_url + fid;
            string url = str_url + "&pid=0&sort=up&pagesize=15";
            string str_reply = await Globals.HttpGetStringAsync(url);
            DoGetViewPoint(str_reply);
         }

        //方法 i问财相关
        private async void GetiWenCaiData()
        {
            // The security code appears twice in the path, followed by start 0 and rows 20, so at
            // most one page of 20 rows is requested.
            string str_url = LiveShowCacheData.get_i_wencai_data_url+security.Code.ToString()+"/code/"
                +security.Code.ToString()+"/start/0/rows/20";
            string str_reply = await Globals.HttpGetStringAsync(str_url);
            DoGetiWenCaiData(str_reply);
        }

        /// <summary>
        /// Changing the security only reloads when the new value differs, is not IsBad, and the
        /// visible feed is "-100"; other feeds just store the value.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set 
            {
                 if (!this._security.Equals(value) && !value.IsBad)
                 {
                     this._security = value;

                     if (this.Fid == "-100" && this.IsVisible)
                     { 
                         GetiWenCaiData();
                       
                     }
                 }
            }
        }

       
      
        /// <summary>
        /// Builds the static layout once: team bar, topic bar and the list grid, with the
        /// new-message button layered over the scroll viewer.
        /// </summary>
        private void Init_MainViewPanel()
        {   
            NewMsgbutton.SetForegroundKey(BrushKeys.TextHighlight);
            NewMsgbutton.Background = LiveShowCacheData.blue_brush;
            
            // The topic bar's left icon sits at the top of LeftImagePanel; the empty UIElement
            // added after it takes up the remaining space as the panel's last child.
            ImageLabel.Content = new WeldalioIcon("DrawingGroup.Topic");

            TopicPanel.Margin = new Thickness(0, 8, 5, 0);

            //话题栏
            // 调整边距
            TopicPanel.Children.Add(LeftImagePanel);
            // Added after LeftImagePanel so that, with both docked left, the label sits to the
            // right of the icon.
            TopicPanel.Children.Add(TopicLabel);
            
            DockPanel.SetDock(ImageLabel,Dock.Top);
            LeftImagePanel.Children.Add(ImageLabel);
            LeftImagePanel.Children.Add(new UIElement());

            DockPanel.SetDock(LeftImagePanel, Dock.Left);
            DockPanel.SetDock(TopicLabel,Dock.Left);

            //主体
            MainScroll.Content = RecordListBox;
            
            // Both children share the grid's single cell; z-index alone decides whether the
            // top-aligned button shows above the list.
            ScrollAndNewsGrid.Children.Add(MainScroll);
            ScrollAndNewsGrid.Children.Add(NewMsgbutton);
            
            Panel.SetZIndex(NewMsgbutton,0);
            // The scroll viewer sits above the button (1 over 0) until RefreshViewPointPanel
            // raises the button to 2.
            Panel.SetZIndex(MainScroll,1);
            
            // 外部
            DockPanel.SetDock(MultiTeamPanel,Dock.Top);
            DockPanel.SetDock(TopicPanel,Dock.Top);
            DockPanel.SetDock(ScrollAndNewsGrid,Dock.Top);
            // Child order sets vertical order: team bar, then topic bar, then the list grid, which
            // as last child fills the remaining height.
            MainViewPanel.Children.Add(MultiTeamPanel);
            MainViewPanel.Children.Add(TopicPanel);
            MainViewPanel.Children.Add(ScrollAndNewsGrid);
        }


        /// <summary>
        /// Fills MultiTeamPanel with a group icon, up to three round avatars, a "●●●" marker when
        /// the team is larger, and a count label.
        /// </summary>
        private void InitMultiTeamPanel(int teamcount)
        {   
            Label ImageLabel = new Label { Width = 20, Height = 20 };
            ImageLabel.Content = new WeldalioIcon("DrawingGroup.Group");
            MultiTeamPanel.Margin = new Thickness(0,2,0,0);
            MultiTeamPanel.Children.Add(ImageLabel);
            
            // Turns a JSON-array-like string into a plain comma list, e.g. ["a","b"] becomes a,b,
            // so Split gives one URL per member; the anchor's stored value is overwritten with the
            // stripped form.
            if (_NowAnchor.TeamAvatarUrlList.ToString().Length > 0) {
                _NowAnchor.TeamAvatarUrlList = _NowAnchor.TeamAvatarUrlList.ToString().Replace("[", "");
                _NowAnchor.TeamAvatarUrlList = _NowAnchor.TeamAvatarUrlList.ToString().Replace("]", "");
                _NowAnchor.TeamAvatarUrlList = _NowAnchor.TeamAvatarUrlList.ToString().Replace("\r\n", "");
                _NowAnchor.TeamAvatarUrlList = _NowAnchor.TeamAvatarUrlList.ToString().Replace("\"", "");
            }
            string[] str_avatarurls = _NowAnchor.TeamAvatarUrlList.Split(',');
            for (int i = 0; i < teamcount; i++)
            {
              // Only indexes 0–2 get avatars. With teamcount 5 the bar shows three avatars, the
              // dots, and then the 5-member label.
              if (i>2){
                    Label moreImage = new Label { Content = "●●●" };    
                    MultiTeamPanel.Children.Add(moreImage);
                    break;
                }
                // The 24×24 border is clipped by a radius-12 ellipse centred at (12,12), so each
                // avatar shows as a circle.
                Border TeamMemberImage = new Border { Margin = new Thickness(1,0,0,0), Height = 24, Width = 24,
                                    Clip = new EllipseGeometry(new Point(12,12),12,12)};
                TeamImageList.Add(TeamMemberImage);

                //处理头像 使用fill方式
                Image ImageInst = new Image();
                ImageInst = LiveShowCacheData.get_Fill_image(str_avatarurls[i]);
                TeamMemberImage.Child = ImageInst;
                MultiTeamPanel.Children.Add(TeamMemberImage);
            }
            Label MemberCountLabel = new Label { Content = teamcount.ToString()+"人团队提供服务" };
            MultiTeamPanel.Children.Add(MemberCountLabel);
        }
        
        /// <summary>
        /// Replaces the feed with GetiWenCaiData results and rebuilds the topic bar as a clickable
        /// summary counting each sentiment.
        /// </summary>
        private void DoGetiWenCaiData(string str_reply)
        {
            try
            {
                // An empty reply skips straight to ScrollToHome and leaves the current list; a
                // parse error returns without scrolling.
                if (str_reply.Length > 0)
                {
                    JObject root = JObject.Parse(str_reply);
                    if (root != null)
                    {
                        JToken obj = root["result"];
                        // The three shared lists are cleared together to keep their indexes
                        // aligned before being rebuilt.
                        LiveShowCacheData.ListViewPointRecord.Clear();
                        LiveShowCacheData.ListViewPointData.Clear();
                        RecordListBox.Items.Clear();
                        // First pass: one empty record and data object per result item, so the
                        // second pass can fill them by position.
                        foreach ( JToken item1 in obj.Children())
                        {   
                            ViewpointRecord view_point_record = new ViewpointRecord { is_iWenCaiMode = true, is_MulitMode = false };
                            LiveShowCacheData.ListViewPointRecord.Add(view_point_record);
                            RecordListBox.Items.Add(view_point_record);
                            ViewPointData point_data = new ViewPointData();
                            LiveShowCacheData.ListViewPointData.Add(point_data);
                        }

                        int index = 0;
                        foreach (JToken item1 in obj.Children())
                        {
                            foreach (JToken item in item1.Children())
                            {
                                // Each child is one property of the result object, dispatched to a
                                // data field by analysis_iwencai_json.
                                analysis_iwencai_json(index, item);
                            }
                            //双向绑定数据
                            LiveShowCacheData.ListViewPointRecord[index].CurrentPointData = LiveShowCacheData.ListViewPointData[index];
                            index += 1;
                        }

                        // For these three codes the list just built is emptied again, so the
                        // counts below all come out zero.
                        if (security.Code.Equals("300033") || security.Code.Equals("300059")
                            ||security.Code.Equals("601519"))
                        {  
                            LiveShowCacheData.ListViewPointRecord.Clear();
                            LiveShowCacheData.ListViewPointData.Clear();
                            RecordListBox.Items.Clear();
                        }

                        //增加话题栏功能
                        int pos_count = 0;//利好
                        int neg_count = 0;//利空
                        int neu_count = 0;//中性

                        // Only the three mapped labels are counted; entries whose pos_neg was any
                        // other value have null comments and are left out of every count.
                        foreach (ViewPointData temp_point_data in LiveShowCacheData.ListViewPointData)
                        {
                            if (temp_point_data.iWenCaiComments != null)
                            {
                                if (temp_point_data.iWenCaiComments.Equals("看多"))
                                { pos_count++; }
                                else if (temp_point_data.iWenCaiComments.Equals("看空"))
                                { neg_count++; }
                                else if (temp_point_data.iWenCaiComments.Equals("中性"))
                                { neu_count++; }
                            }
                        }


                        //构造话题栏
                        TopicLabel.MaxWidth = 224;
                        // Setting Text to empty also clears the Inlines added by the previous
                        // load, so runs do not pile up.
                        TopicLabel.Text = "";
                        TopicLabel.Cursor = Cursors.Hand;
                        Run TopicRun_1 = new Run { Text = "监控：i问财为您统计到" ,TextDecorations = TextDecorations.Underline};
                        TopicLabel.Inlines.Add(TopicRun_1);
                        
                        TextBlock TopicRun_2 = new TextBlock { TextWrapping = TextWrapping.WrapWithOverflow ,Text = LiveShowCacheData.SecurityName,
                                                               TextDecorations = TextDecorations.Underline };
                        TopicRun_2.SetForegroundKey(Weldalio.Sdk.BrushKeys.SecurityName);
                        TopicLabel.Inlines.Add(TopicRun_2);
                        
                        // For example 3 positive, 1 negative and 0 neutral entries produce counts
                        // 3, 1 and 0 with a total of 4.
                        string str_number = "的搜索结果,利好"+pos_count.ToString()+"条,利空" + neg_count.ToString()+"条,中性"+neu_count.ToString()
                            +"条"+"(共"+(pos_count+neg_count+neu_count).ToString()+"条"+")";
                        Run TopicRun_3 = new Run { Text = str_number, TextDecorations = TextDecorations.Underline };
                        TopicLabel.Inlines.Add(TopicRun_3);
                       
                    }
                }
            }
            catch (Exception err)
            {
                return;
            }
            MainScroll.ScrollToHome();
        }

        /// <summary>
        /// Replaces the whole feed with a fresh reply using the same two-pass build as
        /// DoGetiWenCaiData.
        /// </summary>
        private void DoGetViewPoint(string str_reply)
        {
           
            // A rejected reply leaves the current list in place and only scrolls to the top.
            JObject root = LiveShowCacheData.IsHttpRequestSucessfull(str_reply);
            if (root != null)
            {
                JToken obj = root["result"];
                LiveShowCacheData.ListViewPointRecord.Clear();
                LiveShowCacheData.ListViewPointData.Clear();
                RecordListBox.Items.Clear();
                foreach (JToken item in obj.Children())
                {
                    // This test looks at the whole result, so it either fires on the first item,
                    // leaving all lists empty and skipping ScrollToHome, or never fires at all.
                    if (obj.ToString().Contains("errorCode") && obj.ToString().Contains("没有更多的直播了"))
                    { return; }

                    ViewpointRecord view_point_record = new ViewpointRecord { is_MulitMode = isMulitMode };
                    LiveShowCacheData.ListViewPointRecord.Add(view_point_record);
                    RecordListBox.Items.Add(view_point_record);
                    ViewPointData point_data = new ViewPointData();
                    LiveShowCacheData.ListViewPointData.Add(point_data);
                    
                }

                //主体
                int index = 0;
                foreach (JToken item in obj.Children())
                {
                    foreach (JToken subitem in item.Children())
                    {
                        // Index follows reply order, which matches the order records were created
                        // in the first pass.
                        analysis_json(index, subitem);

                    }
                    //双向绑定数据
                    LiveShowCacheData.ListViewPointRecord[index].CurrentPointData = LiveShowCacheData.ListViewPointData[index];
                    index += 1;
                }
            }
            MainScroll.ScrollToHome();
        }

        //返回一站通结果分析
        private void analysis_iwencai_json(int index, JToken item)
        {
            // The path's last segment is the property name, e.g. "result[0].uid" gives "uid";
            // item.First is the property's value.
            string temppath = item.Path.Substring((item.Path.LastIndexOf(".") + 1));
            
            if (temppath.Equals("uid"))
            {
                LiveShowCacheData.ListViewPointData[index].PID = item.First.ToString();
                return;
            }

            //增加对Icon值的赋值操作
            if (temppath.Equals("pos_neg"))
            {
                // The code values NEU, POS and NEG map to the display labels counted in
                // DoGetiWenCaiData; any other value stores null.
                if (item.First.ToString().Equals("NEU"))
                {
                    LiveShowCacheData.ListViewPointData[index].iWenCaiComments = "中性";
                    return;
                }
                else if (item.First.ToString().Equals("POS"))
                {
                    LiveShowCacheData.ListViewPointData[index].iWenCaiComments = "看多";
                    return;
                }
                else if (item.First.ToString().Equals("NEG"))
                {
                    LiveShowCacheData.ListViewPointData[index].iWenCaiComments = "看空";
                    return;
                }
                else
                {
                    LiveShowCacheData.ListViewPointData[index].iWenCaiComments = null;
                    return;
                }

            }

           //analysis_json的Content是希望有string的，此处要求是数组，
            if (temppath.Equals("summ"))
            {
                string temp_str = "";
                int index2 = 0;
                // The summ value is an array of objects; their content strings are numbered and
                // joined with line breaks, e.g. two items give "1.x\r\n2.y".
                foreach (JToken item2 in item.First.Children())
                {
                    index2++;
                    if (index2 > 1)
                    {
                        temp_str += ("\r\n" + index2.ToString() + ".") + item2["content"].ToString();
                    }
                    else {
                        temp_str += (index2.ToString() + ".") + item2["content"].ToString();
                    }
                }
                LiveShowCacheData.ListViewPointData[index].Content = temp_str;
                return;
            }

            if (temppath.Equals("publish_time"))
            {
                long timestamp = 0;
                // A non-numeric publish_time is ignored and falls through to the remaining name
                // checks, which do not match it.
                if (long.TryParse(item.First.ToString(), out timestamp)){
                    DateTime date = converter.to_datetime(timestamp);
                    // Only the date part is kept, formatted with the current culture's short date
                    // pattern.
                    LiveShowCacheData.ListViewPointData[index].Ftime = date.ToShortDateString();
                    return;
                }
            }

            if (temppath.Equals("host_name"))
            {
                LiveShowCacheData.ListViewPointData[index].iWenCaiSource = item.First.ToString();
                return;
            }
        }

        
        //解析Json字符串
        private void analysis_json(int index, JToken item)
        {
            // Same property-name dispatch as analysis_iwencai_json; names not listed below are
            // ignored.
            string temppath = item.Path.Substring((item.Path.LastIndexOf(".") + 1));
            if (temppath.Equals("content"))
            {
                LiveShowCacheData.ListViewPointData[index].Content = item.First.ToString();
                return;
            }

            if (temppath.Equals("id"))
            {
                // The PID stored here is the value that RefreshPreviewMsg, the timer and the two
                // refresh methods use as their paging anchor.
                LiveShowCacheData.ListViewPointData[index].PID = item.First.ToString();
                return;
            }

            if (temppath.Equals("img"))
            {
                LiveShowCacheData.ListViewPointData[index].Img = item.First.ToString() ;
                 return;
            }

            if (temppath.Equals("ip"))
            {
                LiveShowCacheData.ListViewPointData[index].IP = item.First.ToString();
                return;
            }

            if (temppath.Equals("mtime"))
            {
                LiveShowCacheData.ListViewPointData[index].Mtime = item.First.ToString();
                return;
            }

            if (temppath.Equals("valid"))
            {
                LiveShowCacheData.ListViewPointData[index].Valid = item.First.ToString();
                return;
            }

            if (temppath.Equals("avatar"))
            {
                LiveShowCacheData.ListViewPointData[index].Avatar = item.First.ToString();
                return;
            }

            if (temppath.Equals("nickname"))
            {
                LiveShowCacheData.ListViewPointData[index].Nickname = item.First.ToString();
                return;
            }

            if (temppath.Equals("ftime"))
            {
                LiveShowCacheData.ListViewPointData[index].Ftime = item.First.ToString();
                return;
            }

            if (temppath.Equals("atNickname"))
            {
                LiveShowCacheData.ListViewPointData[index].AtNickname = item.First.ToString();
                return;
            }

            if (temppath.Equals("atUserid"))
            {
                LiveShowCacheData.ListViewPointData[index].AtUserId = item.First.ToString();
                return;
            }

            if (temppath.Equals("atRole"))
            {
                LiveShowCacheData.ListViewPointData[index].AtRole = item.First.ToString();
                return;
            }

            if (temppath.Equals("atPid"))
            {
                LiveShowCacheData.ListViewPointData[index].AtPid = item.First.ToString();
                return;
            }

            if (temppath.Equals("atContent"))
            {
                LiveShowCacheData.ListViewPointData[index].AtContent = item.First.ToString();
                return;
            }
        }
	}
}
