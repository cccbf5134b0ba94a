/*
 * Loads a list of posts for a feed key over HTTP, parses each JSON item into the shared
 * LiveShowCacheData lists and shows them in a scrolling list box. Each time the panel becomes
 * visible it reloads everything. Key "-100" loads iWenCai results and a sentiment summary; any
 * other key loads the post feed and starts a 40-second timer. The timer inserts newer posts at the
 * top, and a wheel turn at the bottom appends older ones at the end. The pid sent with each
 * request comes from index 0 or the last index of ListViewPointData. Setting NowAnchor sets the
 * topic text and the team strip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;

using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

using Newtonsoft.Json.Linq;
using Weldalio.UI.Controls;
using Weldalio.Core;
using ReplyData = Weldalio.Sdk.ReplyData;

namespace Module.LiveShow
{
  /// <summary>
  /// Three sequences are kept in step: LiveShowCacheData.ListViewPointData,
  /// LiveShowCacheData.ListViewPointRecord and RecordListBox.Items hold matching entries in the
  /// same order. The list box may also hold NoMsgTextBox. Every add, insert and rollback below
  /// touches all three.
  /// </summary>
  public class ViewpointPanel : UserControl
  {
    /// <summary>
    /// Feed key appended to view_point_url. The value "-100" switches a visible panel to iWenCai
    /// results instead of the post feed.
    /// </summary>
    private string _fid = null;

    /// <summary>
    /// Copied into each ViewpointRecord created later and set only by the NowAnchor setter, so
    /// records already listed keep the value they were built with.
    /// </summary>
    private bool isMulitMode = false;

    private DockPanel MainViewPanel = new DockPanel();
    private ListBox RecordListBox = new ListBox();
    private ScrollViewer MainScroll = new ScrollViewer()
    {
        VerticalScrollBarVisibility = ScrollBarVisibility.Auto
    };

    private WebControl _browser_control;

    private Anchor _NowAnchor = new Anchor();

    private DockPanel TopicPanel = new DockPanel()
    {
        MaxWidth=224
    };
    /// <summary>
    /// Tracks whether MainScroll is at offset 0; RefreshViewPointPanel raises NewMsgbutton only
    /// while this is false.
    /// </summary>
    private bool is_ScrollViewTop = true;
    private TextBlock TopicLabel = new TextBlock()
    {
        Margin=new Thickness(0),
        MaxWidth=200,
        VerticalAlignment=VerticalAlignment.Center
    };
    /// <summary>
    /// System.Timers.Timer raises Elapsed on a pool thread, so the handler marshals its work onto
    /// the Dispatcher; it is enabled and disabled by visibility changes.
    /// </summary>
    private System.Timers.Timer _timer = new System.Timers.Timer()
    {
        Interval = 40000,
        Enabled = false
    };
    private Label ImageLabel = new Label() { Width = 20, Height = 20 };
    private DockPanel LeftImagePanel = new DockPanel();
    private ScrollBar scrollbar = new ScrollBar();
    private Grid ScrollAndNewsGrid = new Grid();
    /// <summary>
    /// Shares one Grid cell with MainScroll. Z index 2 puts it above MainScroll (1) so it shows,
    /// and 0 puts it beneath so it is hidden.
    /// </summary>
    private Button NewMsgbutton = new Button()
    {
      Content="↑新观点",
      Height=20,
      FontSize=12,
      Width=70,
      BorderThickness=new Thickness(0),
      VerticalAlignment=VerticalAlignment.Top
    };
    private DockPanel MultiTeamPanel = new DockPanel()
    {
        MaxWidth=229
    };
    private List<Border> TeamImageList = new List<Border>();
    private AnchorMessagePopop pop = new AnchorMessagePopop();
    /// <summary>
    /// Added at most once to the end of RecordListBox when an older-posts request finds no more;
    /// full reloads clear it with the other items.
    /// </summary>
    private Label NoMsgTextBox = new Label()
    {
      Foreground = System.Windows.Media.Brushes.Gray,
      FontSize = 12,
      Height = 80,
      VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom,
      Width = 220,
      HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
      HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
      Content = "———— 我是有底线的 ————"
    };
    /// <summary>
    /// Builds the layout before assigning Content, then wires the handlers; no data is requested
    /// until the control becomes visible.
    /// </summary>
    public ViewpointPanel() : base()
    {
      this.SetBackgroundKey("DataGrid.Static.Background");
      this.Init_MainViewPanel();
      Content = MainViewPanel;
      _timer.Elapsed += new System.Timers.ElapsedEventHandler(this._timer_elapsed);
      // The timer runs only in feed mode, not in "-100" mode. Hiding the panel also hides the
      // new-posts button and stops polling.
      this.IsVisibleChanged += (sender, e) =>
      {
        if (IsVisible)
        {
          if (_fid == "-100")
          { 
            GetiWenCaiData();
          }
          else
          { 
            GetViewPointByFid(_fid);
            _timer.Enabled = true;
          }
        }
        else
        { 
          Panel.SetZIndex(NewMsgbutton, 0);
          _timer.Enabled = false;
        }
      };
      this.MainScroll.ScrollChanged += new ScrollChangedEventHandler((sender1, e1) =>
      {
        if (MainScroll.VerticalOffset == 0)
        {
          is_ScrollViewTop = true;
        }
        else
        {
          is_ScrollViewTop = false;
        }
      });
      this.MainScroll.PreviewMouseWheel += new MouseWheelEventHandler((sender, e) =>
      {
        // True when Delta >= 0, that is when scrolling up. Delta 120 gives 19 and hides the
        // button; Delta -120 gives 20 and leaves it as it is.
        if ((e.Delta < 0 ? 20 : 19) == 19)
        { 
            Panel.SetZIndex(NewMsgbutton, 0);
            }
        // At the bottom of the scroll range, any wheel turn requests older posts. When the list
        // does not fill the viewport, both values are 0, so this fires too.
        if (MainScroll.VerticalOffset == MainScroll.ScrollableHeight)
        {
          RefreshPreviewMsg();            
        }
      });
      this.RecordListBox.PreviewMouseWheel += new MouseWheelEventHandler((sender, e) =>
      {
        // Re-raises the wheel as a MouseWheel event from the list box with the same device,
        // timestamp and delta; the preview event itself is not marked handled.
        var e_new = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
          RoutedEvent = UIElement.MouseWheelEvent,
          Source = sender
        };
        RecordListBox.RaiseEvent(e_new);
      });
      this.NewMsgbutton.Click += new RoutedEventHandler((sender, e) =>
      {
        // Hides the button and returns to the top, where newly inserted posts are placed.
        Panel.SetZIndex(NewMsgbutton, 0);
        MainScroll.ScrollToHome();
      });
      this.TopicLabel.MouseLeftButtonDown += new MouseButtonEventHandler((sender, e) =>
      {          
        string url = LiveShowCacheData.i_wencai_url + LiveShowCacheData.SecurityName;
        on_show_web_window(url);
      });
    }
    
    /// <summary>
    /// While _browser_control is set, later calls only navigate the existing control, so at most
    /// one such window is open. A new control navigates once it has loaded. The Closed handler
    /// disposes the browser and clears the field, so the next call builds a fresh window.
    /// </summary>
    private void on_show_web_window(string url)
    {
      if (_browser_control == null)
      {
        WeldalioWindow web_window = new WeldalioWindow(true, false);
        web_window.EnableEscapeQuit();
        _browser_control = new WebControl(ModuleHost.GetViewableModule(InternalKeys.LiveShow));
        web_window.Content = _browser_control;
        _browser_control.Loaded += new RoutedEventHandler((sender1, e1) =>
        {
          _browser_control.navigate(url);
        });
        web_window.Width = 950;
        web_window.Height = 700;
        web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        // The as cast yields null when the host window is not a WeldalioWindow, and the window
        // then has no owner.
        web_window.Owner = Window.GetWindow(this) as WeldalioWindow;
        web_window.ShowInTaskbar = false;
        web_window.Loaded += new RoutedEventHandler((sender2, e2) =>
        {
          web_window.SetTitleContent("");
          web_window.MinimizeButton.Visibility = Visibility.Collapsed;
        });
        web_window.Closed += new EventHandler((sender3, e3) =>
        {
          _browser_control?._webbrowser.Dispose();
          _browser_control = null;
          web_window = null;
        });
        web_window.Show();
      }
      else
      {
        _browser_control.navigate(url);
      }
    }
    /// <summary>
    /// Requests older posts by sending the PID of the last entry with sort=up and pagesize=2.
    /// Nothing is sent while the list is empty, because there is no pid to page from. After
    /// handling, the request is handed to GC_Timer_Instance.
    /// </summary>
    private void RefreshPreviewMsg()
    {
      if ( LiveShowCacheData.ListViewPointData.Count == 0) return;
      string url = LiveShowCacheData.view_point_url + this.Fid;
      string pid = LiveShowCacheData.ListViewPointData[LiveShowCacheData.ListViewPointData.Count-1].PID;
      http_RequestArgs req = new http_RequestArgs(url+"&pid="+pid + "&sort=up&pagesize=2");
      DataService.Current.Provider.SendRequest(req).DoneUI((e, e1) =>
      {
        AddPreviewMsgToPanel(e1);
        GC_Timer_Instance.GetInstance().AddNewRequest(e);
      });
    }
    private void AddNoMessagePanel()
    {
      if (!RecordListBox.Items.Contains(NoMsgTextBox))
      {
        RecordListBox.Items.Add(NoMsgTextBox);
      }
    }
    /// <summary>
    /// Appends only items whose id is below the last entry's PID, which drops overlaps with posts
    /// already shown. Example: last PID 500 and ids 500, 499, 498 append 499, then 498. If that PID
    /// does not parse, TryParse sets index to 0, so no non-negative id passes. Errors in the outer
    /// block are swallowed.
    /// </summary>
    private void AddPreviewMsgToPanel(ReplyData e)
    {

      try
      {
        var httpdata = LiveShowCacheData.IsHttpRequestSucessfull(e);
        if (httpdata == null) return;
        var responselist = httpdata["result"];
        int index = -1;
        int.TryParse(LiveShowCacheData.ListViewPointData[LiveShowCacheData.ListViewPointData.Count - 1].PID, out index);
       
           

        // An empty result array means there are no older posts, so the end marker is shown.
        if (responselist.ToString() == "[]")
        {
          AddNoMessagePanel();
          return;
        }
        foreach (var item1 in responselist.Children())
        {
          // Also treated as the end: an item whose first property value is -20 while the response
          // text carries the no-more-posts message.
          if (item1.First.ToString() == "-20" && responselist.ToString().Contains("没有更多的直播了"))
          {
            AddNoMessagePanel();
            return;
          }
          int newid = -1;
          if (int.TryParse(item1["id"].ToString(), out newid))
          {
            if (newid != -1 && index != -1 && newid < index)
            {
              // The entry is added at the end before parsing so analysis_json can address it as
              // Count - 1. A parse failure removes it from all three lists again.
              ViewpointRecord record = new ViewpointRecord() { is_MulitMode = this.isMulitMode };
              LiveShowCacheData.ListViewPointRecord.Add(record);
              this.RecordListBox.Items.Add(record);
              ViewPointData data = new ViewPointData();
              LiveShowCacheData.ListViewPointData.Add(data);
              try
              {
                foreach (var item2 in item1.Children())
                {
                  analysis_json(LiveShowCacheData.ListViewPointData.Count - 1, item2);
                }
              }
              catch (Exception)
              {
                LiveShowCacheData.ListViewPointRecord.Remove(record);
                this.RecordListBox.Items.Remove(record);
                LiveShowCacheData.ListViewPointData.Remove(data);
                continue;
              }
              // Linked only after every field is filled.
              record.CurrentPointData = data;
            }            
          }
        }
      }
      catch (Exception)
      {
      }
    }
    
    /// <summary>
    /// Asks for up to five posts newer than the newest loaded one, whose pid is at index 0. If
    /// the list is empty when the timer fires, the first load is repeated instead.
    /// </summary>
    private void _timer_elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      // Runs on the UI thread because the shared lists and RecordListBox are read and changed here
      // and in the callback.
      Dispatcher.BeginInvoke(new Action(() =>
      {
        if (LiveShowCacheData.ListViewPointData.Count == 0)
        {
          GetViewPointByFid(Fid);
          return;
        }
        string url = LiveShowCacheData.view_point_url + this.Fid;
        string pid = LiveShowCacheData.ListViewPointData[0].PID;
        http_RequestArgs req = new http_RequestArgs(url+"&pid="+pid + "&sort=down&pagesize=5" );
        DataService.Current.Provider.SendRequest(req).DoneUI((e_new, e1) =>
        {
          RefreshViewPointPanel(e1);
          GC_Timer_Instance.GetInstance().AddNewRequest(e_new);
        });
      }));
    }
    /// <summary>
    /// Each passing item is inserted at index 0, so a response's later items end up above its
    /// earlier ones. Example: top PID 600 and ids 601, 602 give the order 602, 601, 600. If the top
    /// PID does not parse, index becomes 0 and every positive id passes. Errors are swallowed.
    /// </summary>
    private void RefreshViewPointPanel(ReplyData e)
    {
      try
      {
        var httpdata = LiveShowCacheData.IsHttpRequestSucessfull(e);
        if (httpdata == null) return;
        var responselist = httpdata["result"];
        int index = -1;
        int added = 0;
        // The guard compares against index 0, the newest post, so only posts newer than every
        // shown post pass.
        int.TryParse(LiveShowCacheData.ListViewPointData[0].PID, out index);
        foreach (var item1 in responselist.Children())
        {
          int newid = -1;
          if (int.TryParse(item1["id"].ToString(), out newid))
          {
            if (newid != -1 && index != -1 && newid > index)
            {              
              ViewpointRecord record = new ViewpointRecord() { is_MulitMode = isMulitMode };
              // Inserted at 0 in all three lists before parsing so analysis_json(0, …) fills this
              // entry; on failure it is removed from each again.
              LiveShowCacheData.ListViewPointRecord.Insert(0, record);
              this.RecordListBox.Items.Insert(0, record);
              ViewPointData data = new ViewPointData();
              LiveShowCacheData.ListViewPointData.Insert(0, data);
              try
              {
                foreach (var item2 in item1.Children())
                {
                  analysis_json(0, item2);
                }
              }
              catch (Exception)
              {
                LiveShowCacheData.ListViewPointRecord.Remove(record);
                this.RecordListBox.Items.Remove(record);
                LiveShowCacheData.ListViewPointData.Remove(data);
                continue;
              }
              record.CurrentPointData = data;
              added++;
            }
          }
        }
        // Raised only when something arrived while the user is scrolled away from the top.
        if (added > 0 && !is_ScrollViewTop) Panel.SetZIndex(NewMsgbutton, 2);
      }
      catch
      { 
      }      
    }
    /// <summary>
    /// The setter only stores the key; loading happens on the next visibility change or timer tick.
    /// </summary>
    public string Fid
    {
      get { return _fid; }
      set { _fid = value; }
    }
    /// <summary>
    /// Assigning an anchor resets multi-host mode and rebuilds the team strip. A TeamCount of zero
    /// builds no team strip.
    /// </summary>
    public Anchor NowAnchor
    {
      get { return _NowAnchor; }
      set {
            _NowAnchor = value;
            // A null CircleTopic leaves the previous topic text in place.
            if (_NowAnchor.CircleTopic != null)
            {
                TopicLabel.MaxWidth = 200;
                TopicLabel.Cursor = Cursors.Arrow;
                TopicLabel.Text = _NowAnchor.CircleTopic;
            } 
            isMulitMode = false;
            // Multi-host mode needs IsMutiLive "1" and a TeamCount that parses to a non-zero
            // number; otherwise the flag stays false and the strip is emptied.
            if (_NowAnchor.IsMutiLive == "1" && _NowAnchor.TeamCount != null)
            {
                this.MultiTeamPanel.Children.Clear();
                int teamcount = 0;
                if (int.TryParse(_NowAnchor.TeamCount, out teamcount))
                {
                    if (teamcount != 0)
                    {
                        isMulitMode = true;
                        InitMultiTeamPanel(teamcount);
                    }
                }
            }
            else
            {
                this.MultiTeamPanel.Children.Clear();
            }
            // Anchor Fid "-100" hides the topic icon column.
            if (_NowAnchor.Fid == "-100")
            {
                LeftImagePanel.Visibility = Visibility.Collapsed;
            }
            else
            { 
                LeftImagePanel.Visibility = Visibility.Visible;
            }
          }
    }

    /// <summary>
    /// First page: pid=0, sort=up, 15 posts, and the reply replaces the whole list. This callback
    /// cancels its request itself instead of handing it to GC_Timer_Instance.
    /// </summary>
    private void GetViewPointByFid(string fid)
    {   
      http_RequestArgs req = new http_RequestArgs(LiveShowCacheData.view_point_url + fid + "&pid=0"+ "&sort=up&pagesize=15");
      DataService.Current.Provider.SendRequest(req).DoneUI((e, e1) =>
      {
        DoGetViewPoint(e1);
        e.Cancel();
      });
    }
    private void GetiWenCaiData()
    {
      // The security code goes in twice, once after the base URL and once after /code/; rows 0 to
      // 19 are requested.
      http_RequestArgs req = new http_RequestArgs(LiveShowCacheData.get_i_wencai_data_url + security.code.ToString() + "/code/" + security.code.ToString() + "/start/0/rows/20");
      DataService.Current.Provider.SendRequest(req).DoneUI((e, e1) =>
      {
        DoGetiWenCaiData(e1);
        GC_Timer_Instance.GetInstance().AddNewRequest(e);
      });
    }

    Security _security;
    public Security security
    {
      get
      {
        return _security;
      }
      set
      {
        // A value equal to the current one, or one marked IsBad, is ignored. A change reloads
        // iWenCai data only when the key is "-100" and the panel is visible.
        if (!_security.Equals(value) && !value.IsBad)
        {
          _security = value;
          if (Fid == "-100" && this.IsVisible)
          {
            GetiWenCaiData();
          }
        }
      }
    }
    
    /// <summary>
    /// Stacks the team strip, the topic row and the scroll/button grid from top to bottom. With
    /// DockPanel's default LastChildFill, the grid takes the remaining height.
    /// </summary>
    private void Init_MainViewPanel()
    {
      this.NewMsgbutton.SetForegroundKey("Brush.TextHighlight");
      this.NewMsgbutton.Background = LiveShowCacheData.blue_brush;
      
      this.ImageLabel.Content = new WeldalioIcon("DrawingGroup.Topic");
      this.TopicPanel.Margin = new Thickness(0,8,5,0);
      DockPanel.SetDock(ImageLabel, Dock.Top);
      LeftImagePanel.Children.Add(ImageLabel);
      // This empty last child fills the rest of LeftImagePanel, keeping the icon at the top.
      LeftImagePanel.Children.Add(new UIElement());
      DockPanel.SetDock(LeftImagePanel, Dock.Left);
      DockPanel.SetDock(TopicLabel, Dock.Left);
      TopicPanel.Children.Add(LeftImagePanel);
      TopicPanel.Children.Add(TopicLabel);
      MainScroll.Content = RecordListBox;
      ScrollAndNewsGrid.Children.Add(MainScroll);
      ScrollAndNewsGrid.Children.Add(NewMsgbutton);
      Panel.SetZIndex(NewMsgbutton, 0);
      Panel.SetZIndex(MainScroll, 1);
      DockPanel.SetDock(this.MultiTeamPanel, Dock.Top);
      DockPanel.SetDock(this.TopicPanel, Dock.Top);
      DockPanel.SetDock(this.ScrollAndNewsGrid, Dock.Top);
      MainViewPanel.Children.Add(MultiTeamPanel);
      MainViewPanel.Children.Add(TopicPanel);
      MainViewPanel.Children.Add(ScrollAndNewsGrid);
    }
    /// <summary>
    /// Adds a group icon, up to three round avatars, a dots label when there are more than three,
    /// and a count label. Example: teamcount 5 gives three avatars, the dots, then "5人团队提供服务".
    /// </summary>
    private void InitMultiTeamPanel(int teamcount)
    {
      Label ImageLabel = new Label() { Width = 20, Height = 20 };
      ImageLabel.Content = new WeldalioIcon("DrawingGroup.Group");
      this.MultiTeamPanel.Margin = new Thickness(0,2,0,0);
      this.MultiTeamPanel.Children.Add(ImageLabel);
      // Turns JSON array text into a plain comma list on the anchor itself: ["a","b"] becomes a,b.
      if (_NowAnchor.TeamAvatarUrlList.ToString().Length > 0)
      {
        _NowAnchor.TeamAvatarUrlList = _NowAnchor.TeamAvatarUrlList.ToString().Replace("[", "");
        _NowAnchor.TeamAvatarUrlList = _NowAnchor.TeamAvatarUrlList.ToString().Replace("]", "");
        _NowAnchor.TeamAvatarUrlList = _NowAnchor.TeamAvatarUrlList.ToString().Replace("\r\n", "");
        _NowAnchor.TeamAvatarUrlList = _NowAnchor.TeamAvatarUrlList.ToString().Replace("\"", "");
      }
      string[] urlstrs = _NowAnchor.TeamAvatarUrlList.Split(',');
      for (int z = 0; z < teamcount; z++)
      {
        // At index 3, the fourth member, the dots are added instead of an avatar and the loop
        // stops.
        if (z > 2)
        {
          Label moreImageLabel = new Label() { Content = "●●●" };
          this.MultiTeamPanel.Children.Add(moreImageLabel);
          break;
        }
        Border _teamimageborder = new Border()
        {          
          Margin=new Thickness(1,0,0,0),
          Height=24,
          Width=24,
          Clip = new EllipseGeometry(new Point(12, 12), 12, 12)
        };
        this.TeamImageList.Add(_teamimageborder);
        Image _teamImage = new Image();
        _teamImage = LiveShowCacheData.get_Fill_image(urlstrs[z]);
        _teamimageborder.Child = _teamImage;
        this.MultiTeamPanel.Children.Add(_teamimageborder);

      }
      Label TeamCountLabel = new Label() { Content = teamcount.ToString() + "人团队提供服务" };
      this.MultiTeamPanel.Children.Add(TeamCountLabel); 
    }

    /// <summary>
    /// Rebuilds the list in two passes. The first adds an empty record and data for each item so
    /// every index exists; the second fills entry i and links it. A null or non-http reply, bad
    /// JSON or a parse error lands in the catch, which returns before ScrollToHome.
    /// </summary>
    private void DoGetiWenCaiData(ReplyData e)
    {
      try
      {
        http_ReplyData rep = e as http_ReplyData;
        if (rep.data.Length > 0)
        {
          JObject Avatar = JObject.Parse(rep.data);
          if (Avatar != null)
          {
            var args = Avatar["result"];
            LiveShowCacheData.ListViewPointRecord.Clear();
            LiveShowCacheData.ListViewPointData.Clear();
            this.RecordListBox.Items.Clear();
            foreach (var item in args.Children())
            {
              ViewpointRecord record = new ViewpointRecord() { is_iWenCaiMode = true, is_MulitMode = false };
              LiveShowCacheData.ListViewPointRecord.Add(record);
              this.RecordListBox.Items.Add(record);
              ViewPointData data = new ViewPointData();
              LiveShowCacheData.ListViewPointData.Add(data);             
            }

            int i = 0;
            foreach (var item in args.Children())
            {
              foreach (var item2 in item.Children())
              {
                analysis_iwencai_json(i, item2);
              }
              LiveShowCacheData.ListViewPointRecord[i].CurrentPointData = LiveShowCacheData.ListViewPointData[i];
              i++;
            }

            // For these three codes the parsed results are discarded, so the list stays empty and
            // every count below is 0.
            if (security.code.Equals((Code)"300033") || security.code.Equals((Code)"300059") || security.code.Equals((Code)"601519"))
            {
              LiveShowCacheData.ListViewPointRecord.Clear();
              LiveShowCacheData.ListViewPointData.Clear();
              this.RecordListBox.Items.Clear();
            }

            // Counts the three labels set by analysis_iwencai_json; entries with no label are left
            // out of the total.
            int i1 = 0;
            int i2 = 0;
            int i3 = 0;
            foreach (ViewPointData _viewpointdata in LiveShowCacheData.ListViewPointData)
            {
              if (_viewpointdata.iWenCaiComments != null)
              {
                if (_viewpointdata.iWenCaiComments.Equals("看多"))
                {
                  i1++;
                }
                else if (_viewpointdata.iWenCaiComments.Equals("看空"))
                {
                  i2++;
                }
                else if (_viewpointdata.iWenCaiComments.Equals("中性"))
                {
                  i3++;
                }
              }
            }
                        
            // The hand cursor marks the label as clickable for the handler set in the constructor.
            // Clearing Text drops the old content before the inlines are rebuilt.
            TopicLabel.MaxWidth = 224;
            this.TopicLabel.Text = "";
            TopicLabel.Cursor = Cursors.Hand;
            Run TopicRun = new Run()
            {
              Text = "监控：i问财为您统计到",
              TextDecorations = System.Windows.TextDecorations.Underline
            };
            TopicLabel.Inlines.Add(TopicRun);
            TextBlock SecurityNameBlock = new TextBlock()
            {
              TextWrapping = TextWrapping.WrapWithOverflow,
              Text = LiveShowCacheData.SecurityName,
              TextDecorations = TextDecorations.Underline
            };
            SecurityNameBlock.SetForegroundKey("Brush.SecurityName");
            TopicLabel.Inlines.Add(SecurityNameBlock);
            // Example: three 看多, one 看空 and no 中性 give 3, 1, 0 and a total of 4.
            string topicString = String.Format("的搜索结果,利好{0}条,利空{1}条,中性{2}条(共{3}条)", i1, i2, i3, i1 + i2 + i3);
            Run TopicRun2 = new Run()
            {
              Text = topicString,
              TextDecorations = System.Windows.TextDecorations.Underline
            };
            TopicLabel.Inlines.Add(TopicRun2);
          }
        }
      }
      catch (Exception)
      { 
        return; 
      }
      MainScroll.ScrollToHome(); 
    }
    /// <summary>
    /// Clears the three lists only after a successful reply. If the result carries the
    /// no-more-posts error, the method returns with them empty and skips ScrollToHome. It builds
    /// the list in the same two passes as DoGetiWenCaiData, and parse errors are not caught here.
    /// </summary>
    private void DoGetViewPoint(ReplyData e)
    {      
      var httpdata = LiveShowCacheData.IsHttpRequestSucessfull(e);
      if (httpdata != null)
      { 
          var responselist = httpdata["result"];
          LiveShowCacheData.ListViewPointRecord.Clear();
          LiveShowCacheData.ListViewPointData.Clear();
          this.RecordListBox.Items.Clear();
        
          foreach (var item1 in responselist.Children())
          {
            if (responselist.ToString().Contains("errorCode") && responselist.ToString().Contains("没有更多的直播了"))
            {
              return;
            }
            ViewpointRecord record = new ViewpointRecord() { is_MulitMode = this.isMulitMode };
            LiveShowCacheData.ListViewPointRecord.Add(record);
            this.RecordListBox.Items.Add(record);
            ViewPointData data = new ViewPointData();
            LiveShowCacheData.ListViewPointData.Add(data);
          }
        
          int i = 0;
          foreach (var item1 in responselist.Children())
          {
            foreach (var item2 in item1.Children())
            {
              analysis_json(i, item2);
            }
            LiveShowCacheData.ListViewPointRecord[i].CurrentPointData = LiveShowCacheData.ListViewPointData[i];
            i++;
          }
      }    
      MainScroll.ScrollToHome();  
    }

    private void analysis_iwencai_json(int index, JToken item)
    {
      // The key is the last segment of the token's JSON path: "result[0].uid" gives "uid". item is
      // a property and item.First is its value.
      string String = item.Path.Substring(item.Path.LastIndexOf(".") + 1);
      if (String.Equals("uid"))
      {
        LiveShowCacheData.ListViewPointData[index].PID = item.First.ToString();
      }
      else if (String.Equals("pos_neg"))
      {
        // Any other code sets null, which leaves the entry out of the counts in DoGetiWenCaiData.
        if (item.First.ToString().Equals("NEU"))
        {
          LiveShowCacheData.ListViewPointData[index].iWenCaiComments = "中性";
        }
        else if (item.First.ToString().Equals("POS"))
        {
          LiveShowCacheData.ListViewPointData[index].iWenCaiComments = "看多";
        }
        else if (item.First.ToString().Equals("NEG"))
        {
          LiveShowCacheData.ListViewPointData[index].iWenCaiComments = "看空";
        }
        else
        {
          LiveShowCacheData.ListViewPointData[index].iWenCaiComments = null;
        }
      }
      else if (String.Equals("summ"))
      {
        string summary = "";
        int j = 0;
        // Numbers the entries from 1 and joins them with CRLF: contents "a" and "b" give
        // "1.a\r\n2.b".
        foreach (var item1 in item.First.Children())
        {
          j++;
          if (j != 1)
          {
            summary += "\r\n" + j.ToString() + "." + item1["content"].ToString();
          }
          else
          {
            summary += j.ToString() + "." + item1["content"].ToString();
          }
        }
        LiveShowCacheData.ListViewPointData[index].Content = summary;
      }
      else if (String.Equals("publish_time"))
      {
        Int64 timelong = 0;
        // A timestamp that does not parse leaves Ftime unchanged; a parsed one is converted with
        // converter.to_datetime and stored as a short date.
        if (Int64.TryParse(item.First.ToString(), out timelong))
        {
          DateTime datetime = converter.to_datetime(timelong);
          LiveShowCacheData.ListViewPointData[index].Ftime = datetime.ToShortDateString();
        }
      }
      else if (String.Equals("host_name"))
      {
        LiveShowCacheData.ListViewPointData[index].iWenCaiSource = item.First.ToString();
      }      
    }
    /// <summary>
    /// Uses the same path-based key as analysis_iwencai_json and stores each known key's value as
    /// text; keys not listed here are ignored.
    /// </summary>
    private void analysis_json(int index, JToken item)
    {
      string String = item.Path.Substring(item.Path.LastIndexOf(".") + 1);
      if (String.Equals("content"))
      {
        LiveShowCacheData.ListViewPointData[index].Content = item.First.ToString();
      }
      else if (String.Equals("id"))
      {
        LiveShowCacheData.ListViewPointData[index].PID = item.First.ToString();          
      }
      else if (String.Equals("img"))
      {
        LiveShowCacheData.ListViewPointData[index].Img = item.First.ToString();
      }
      else if (String.Equals("ip"))
      {
        LiveShowCacheData.ListViewPointData[index].IP = item.First.ToString();
      }
      else if (String.Equals("mtime"))
      {
        LiveShowCacheData.ListViewPointData[index].Mtime = item.First.ToString();
      }
      else if (String.Equals("valid"))
      {
        LiveShowCacheData.ListViewPointData[index].Valid = item.First.ToString();
      }
      else if (String.Equals("avatar"))
      {
        LiveShowCacheData.ListViewPointData[index].Avatar = item.First.ToString();
      }
      else if (String.Equals("nickname"))
      {
        LiveShowCacheData.ListViewPointData[index].Nickname = item.First.ToString();
      }
      else if (String.Equals("ftime"))
      {
        LiveShowCacheData.ListViewPointData[index].Ftime = item.First.ToString();
      }
      else if (String.Equals("atNickname"))
      {
        LiveShowCacheData.ListViewPointData[index].AtNickname = item.First.ToString();
      }
      else if (String.Equals("atUserid"))
      {
        LiveShowCacheData.ListViewPointData[index].AtUserId = item.First.ToString();
      }
      else if (String.Equals("atRole"))
      {
        LiveShowCacheData.ListViewPointData[index].AtRole = item.First.ToString();
      }
      else if (String.Equals("atPid"))
      {
        LiveShowCacheData.ListViewPointData[index].AtPid = item.First.ToString();
      }
      else if (String.Equals("atContent"))
      {
        LiveShowCacheData.ListViewPointData[index].AtContent = item.First.ToString();
      }
    } 
  }
}
