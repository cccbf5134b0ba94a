/*
 * Builds a securities-screening widget with two tabs. In the first, the user picks indicators from
 * three fetched lists; in the second, the user types a free-text query. Either path stores the
 * query in request_msg and calls request_securites, which fills a lazily created result grid in
 * the middle column and two chart widgets in the right column. A tip overlay covers both whenever
 * no result is shown. Three dispatcher timers drive the flow: a 2-second delay timer for slow
 * replies, a 2-second retry timer for empty replies flagged "1", and a 3-minute timer that repeats
 * the current query.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.Quotes;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using Weldalio.UI.Controls;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Module.TorteLio
{
  public class Iwencai_selected_securites_Widget : Widget
  {
    public Iwencai_selected_securites_Widget(ViewableModule parent_module)
        : base(parent_module)
    {
      // Every 3 minutes this reissues whatever request_msg currently holds. Each request_securites
      // call starts it, and only StopDataFeed stops it; after a reset request_msg is empty, so the
      // tick returns early without sending anything.
      request_timer = new DispatcherTimer();
      request_timer.Interval = new TimeSpan(0, 3, 0);
      request_timer.Tick += delegate
      {
        request_securites();
      };
      // Runs only after an empty reply with errorcode "1". Each tick counts one attempt in
      // retry_timer_count, and retry_request_securities gives up after three.
      retry_timer = new DispatcherTimer();
      retry_timer.Interval = new TimeSpan(0, 0, 0, 2);
      retry_timer.Tick += delegate
      {
        retry_request_securities();
      };
    }
    /// <summary>
    /// Root layout with three columns: 235 px for the selection tabs, star-sized for the result
    /// grid, and 400 px for the charts.
    /// </summary>
    private Grid grid = new Grid();
    /// <summary>
    /// Overlay placed over the result and chart columns. It shows the home, waiting or empty-result
    /// message until a non-empty reply collapses it.
    /// </summary>
    private tipmodule tip = new tipmodule();
    private selected_grid result_grid;
    private Widget trend_chart_group;
    private Widget candle_chart;
    /// <summary>
    /// Index 0 is the indicator tab and index 1 the question tab, because they are added in that
    /// order. Several handlers read SelectedIndex to pick which empty-result tip to show.
    /// </summary>
    TabControl tabctrl = new TabControl();
    private ask_module _ask;
    private DockPanel hot_panel;

    /// <summary>
    /// Filled by request_indicator_datas and copied into the matching select modules by
    /// updated_indicator_module.
    /// </summary>
    private List<string> hot_indicator = new List<string>();
    private List<string> tech_indicator = new List<string>();
    private List<string> morphological_indicator = new List<string>();
    private List<recommand_item> recommands = new List<recommand_item>();


    private indictor_select_module hot_module;
    private indictor_select_module tech_module;
    private indictor_select_module morphological_module;
    private exis_indictor_module exis_module = new exis_indictor_module();
    private Requestor security_list_requestor;
    /// <summary>
    /// Set on the first request_indicator_datas call and never cleared, so the lists are fetched
    /// only once per widget instance.
    /// </summary>
    private bool is_request;
    private Requestor list_requestor;
    /// <summary>
    /// Created on the first request_securites call, so StopDataFeed must null-check it.
    /// </summary>
    private DispatcherTimer delay_timer;
    private DispatcherTimer retry_timer;
    private DispatcherTimer request_timer;

    /// <summary>
    /// Counts retries of the current query. It returns to 0 on a non-empty reply, on a
    /// non-retryable empty reply, on giving up, on reset and on StopDataFeed.
    /// </summary>
    private ushort retry_timer_count;
    /// <summary>
    /// The single query shared by both tabs. request_securites does nothing while it is empty.
    /// </summary>
    string request_msg = string.Empty;
    public override WidgetLayout CreateDefaultLayout()
    {
      var layout = new WidgetLayout();
      // Content is built on Loaded rather than here, so that it can check whether the layout is
      // visible.
      layout.Loaded += CreateWidgetContent;
      return layout;
    }

    private void CreateWidgetContent(object sender, RoutedEventArgs e)
    {
      var layout = GetDefaultLayout();
      // The handler stays attached when the layout is hidden, so a later Loaded event builds the
      // content instead.
      if (!layout.IsVisible) return;

      var panel = new DockPanel();
      var label = new Label()
      {
        Content = "智能选股",
        Padding = new Thickness(6, 0, 0, 0),
        Height = 25,
        VerticalContentAlignment = VerticalAlignment.Center
      };
      label.SetBackgroundKey("Brush.Bar");
      DockPanel.SetDock(label, Dock.Top);

      DockPanel.SetDock(grid, Dock.Top);
      grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(235, GridUnitType.Pixel) });
      grid.ColumnDefinitions.Add(new ColumnDefinition());
      grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(400, GridUnitType.Pixel) });
      grid.Children.Add(create_selected_module());
      panel.Children.Add(grid);
      // The tip spans columns 1 and 2 at z-index 999, so it sits above the result grid and the
      // charts that are added to those columns later.
      grid.Children.Add(tip);
      Grid.SetColumn(tip, 1);
      Panel.SetZIndex(tip, 999);
      Grid.SetColumnSpan(tip, 2);
      // Both update calls are no-ops if the lists are still empty. If a fetch reply arrived before
      // the content existed, its own update returned early at the null check, so these calls fill
      // the modules now; either arrival order fills them once.
      updated_indicator_module();
      updated_recommand_module();
      layout.Content = panel;
      // Unsubscribing keeps a later Loaded event from building a second copy of the content.
      layout.Loaded -= CreateWidgetContent;
    }
    private Border create_selected_module()
    {
      var border = new Border() { BorderThickness = new Thickness(0, 1, 2, 0) };

      var indicator_mode = new TabItem() { Width = 116 };

      //选股条件
      indicator_mode.Content = create_indicator_mode();
      indicator_mode.Header = "指标模式";
      tabctrl.Items.Add(indicator_mode);

      //问句模式
      var temp = create_ask_mode();
      var ask_mode = new TabItem() { Header = "问句模式" ,Width=116 };
      // Fires on every selection change of the tab control, for either tab.
      tabctrl.SelectionChanged += delegate {
          if (ask_mode.IsSelected)
          {
              // When the question box is empty or still shows its placeholder, it is prefilled
              // with the parameter text of the indicators chosen in the indicator tab.
              if (String.IsNullOrEmpty(_ask.input_module.Text) || _ask.input_module.Text == "输入你的选股问句")
              {
                  exis_module.get_indicator_params();
                  _ask.input_module.Text = exis_module.get_indicator_params();
              }
              Bratenor.Current.SendAction("", "", "问句模式.content", Bratenor.input_mode_type.input_mode_type_ask, "");
              WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.BratenorInputDeviceLeftMouse, BratenorUserInput.BratenorUserInputClick, BratenorBurying.BratenorBuryingAutomatic, new string[] { "首页", "问句模式" });
          }
          else
          {
              Bratenor.Current.SendAction("", "", "指标模式.content", Bratenor.input_mode_type.input_mode_type_ask, "");
              WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.BratenorInputDeviceLeftMouse, BratenorUserInput.BratenorUserInputClick, BratenorBurying.BratenorBuryingAutomatic, new string[] { "首页", "指标模式" });
          }
      };
      ask_mode.Content = temp;
      tabctrl.Items.Add(ask_mode);

      border.Child = tabctrl;
      return border;
    }
    /// <summary>
    /// Called lazily by request_securites or reset_panel the first time trend_chart_group is null.
    /// It stacks the trend chart above the candle chart in column 2, each taking half the height.
    /// </summary>
    private void create_right_module()
    {
      var gd = new Grid();
      gd.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Star) });
      gd.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Star) });
      trend_chart_group = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
      trend_chart_group.CastGroup = WidgetGroups.Number01;
      (trend_chart_group as IChartFamilySettable).family = chart_family.trend_mode;
      (trend_chart_group as i_indictorKeys_settable).indicatorKeys = new HashSet<string>()
            {
                indictorskeys.TrendAndMaPack,
                indictorskeys.VolumePack
            };
      (trend_chart_group as IChartGroupConfigurable).show_tag = false;
      (trend_chart_group as IChartGroupConfigurable).set_grid_or_axes_cout =4;
      (trend_chart_group as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
      (trend_chart_group as IChartGroupConfigurable).is_have_cross_line = true;
      candle_chart= ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
      candle_chart.CastGroup = WidgetGroups.Number01;
      (candle_chart as IChartFamilySettable).family = chart_family.candle_mode;
      (candle_chart as i_indictorKeys_settable).indicatorKeys = new HashSet<string>()
            {
                indictorskeys.CandlePack,
                indictorskeys.candle_volume_pack,
                indictorskeys.CandleMaPack
            };
      (candle_chart as IChartGroupConfigurable).show_tag = false;
      (candle_chart as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
      (candle_chart as IChartGroupConfigurable).is_have_cross_line = true;
      (candle_chart as IChartGroupConfigurable).is_show_deputy_bar = false;
      Grid.SetRow(candle_chart, 1);
      gd.Children.Add(trend_chart_group);
      gd.Children.Add(candle_chart);
      grid.Children.Add(gd);
      Grid.SetColumn(gd, 2);
    }

    /// <summary>
    /// Lays out the selected-indicator strip on top and the three indicator lists below it in a
    /// scroll viewer. hide_indicator is called on the technical and pattern lists but not on the
    /// hot list.
    /// </summary>
    private DockPanel create_indicator_mode()
    {
      var panel = new DockPanel();
      DockPanel.SetDock(exis_module, Dock.Top);

      var indicator_container = new DockPanel();
      var scroll = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
      scroll.Content = indicator_container;
      DockPanel.SetDock(scroll, Dock.Top);

      hot_module = new indictor_select_module("热门指标");
      DockPanel.SetDock(hot_module, Dock.Top);
      tech_module = new indictor_select_module("技术指标");
      tech_module.hide_indicator();
      DockPanel.SetDock(tech_module, Dock.Top);
      morphological_module = new indictor_select_module("形态指标");
      morphological_module.hide_indicator();
      DockPanel.SetDock(morphological_module, Dock.Top);

      // Must run after the three select modules exist, because it subscribes to their events.
      init_handler();

      panel.Children.Add(exis_module);
      panel.Children.Add(scroll);
      indicator_container.Children.Add(hot_module);
      indicator_container.Children.Add(tech_module);
      indicator_container.Children.Add(morphological_module);
      // With LastChildFill off, the scroll viewer docks to the top like the strip instead of
      // stretching to fill the rest.
      panel.LastChildFill = false;

      panel.SetBackgroundKey("Brush.Module");

      return panel;
    }

    /// <summary>
    /// Keeps the three lists and exis_module in step. Selecting in any list adds the name to
    /// exis_module, and unselecting removes it. Removing from exis_module sends the name to all
    /// three lists, since the handler does not track which list holds it.
    /// </summary>
    private void init_handler()
    {
      exis_module.remove = delegate(string temp)
      {
        hot_module.unsel_indicator(temp);
        tech_module.unsel_indicator(temp);
        morphological_module.unsel_indicator(temp);
      };
      exis_module.remove_all = delegate
      {
          reset_panel(exis_module, null); 

          WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.BratenorInputDeviceLeftMouse, BratenorUserInput.BratenorUserInputClick, BratenorBurying.BratenorBuryingAutomatic, new string[] { "重置", "指标模式" });
      };
      exis_module.changed += delegate(string msg)
      {
        // The old request is cancelled before a new one starts, so its reply cannot overwrite
        // results for the new query.
        if (security_list_requestor != null)
        {
          security_list_requestor.Cancel();
          security_list_requestor = null;
        }
        request_msg = msg;
        // An empty combined query means no indicator is left, so the whole panel is reset instead
        // of sending a request.
        if (string.IsNullOrEmpty(msg))
        {
          reset_panel(exis_module, null);
          return;
        }
        request_securites();
      };
      hot_module.sel += delegate(string temp)
      {
        exis_module.add_indicator(temp);
        WeldalioBratenor.Current.SendActionAnywhereKeyvalue(PageNames.IwencaiPage, BratenorInputDevice.BratenorInputDeviceLeftMouse, BratenorUserInput.BratenorUserInputClick, BratenorBurying.BratenorBuryingAutomatic, new Dictionary<string, string>() { { "指标名称", temp } }, "热门指标", "指标名称", "指标模式");
      };
      tech_module.sel += delegate(string temp)
      {
        exis_module.add_indicator(temp);
        WeldalioBratenor.Current.SendActionAnywhereKeyvalue(PageNames.IwencaiPage, BratenorInputDevice.BratenorInputDeviceLeftMouse, BratenorUserInput.BratenorUserInputClick, BratenorBurying.BratenorBuryingAutomatic, new Dictionary<string, string>() { { "指标名称", temp } }, "技术指标", "指标名称", "指标模式");
      };
      morphological_module.sel += delegate(string temp)
      {
        exis_module.add_indicator(temp);
        WeldalioBratenor.Current.SendActionAnywhereKeyvalue(PageNames.IwencaiPage, BratenorInputDevice.BratenorInputDeviceLeftMouse, BratenorUserInput.BratenorUserInputClick, BratenorBurying.BratenorBuryingAutomatic, new Dictionary<string, string>() { { "指标名称", temp } }, "形态指标", "指标名称", "指标模式");
      };
      hot_module.unsel += delegate(string temp)
      {
        exis_module.del_indicator(temp);
      };
      tech_module.unsel += delegate(string temp)
      {
        exis_module.del_indicator(temp);
      };
      morphological_module.unsel += delegate(string temp)
      {
        exis_module.del_indicator(temp);
      };
    }

    /// <summary>
    /// Returns the widget to its initial state. It creates the result grid and charts if they are
    /// missing so they can be cleared. It does not stop delay_timer or request_timer, but both
    /// become harmless once request_msg is emptied and the requestor is cancelled.
    /// </summary>
    private void reset_panel(object sender, RoutedEventArgs e)
    {
      hot_module.unsellall();
      tech_module.unsellall();
      morphological_module.unsellall();
      if (result_grid == null)
      {
        init_result_grid();
      }
      if (trend_chart_group == null)
      {
        create_right_module();
      }
      retry_timer.Stop();
      retry_timer_count = 0;
      result_grid.set_securities(null, String.Empty);
      // Needs _ask, which create_ask_mode builds while the content is created.
      _ask.input_module.Text = string.Empty;
      trend_chart_group.StopDataFeed();
      candle_chart.StopDataFeed();
      if (security_list_requestor != null)
      {
        security_list_requestor.Cancel();
        security_list_requestor = null;
      }
      tip.show_home();
      request_msg = String.Empty;
    }
    private DockPanel create_ask_mode()
    {
      var panel = new DockPanel();
      var txt = new Label() { Padding = new Thickness(6), Content = "已输问句", VerticalContentAlignment = VerticalAlignment.Center };
      txt.SetFontSizeKey("FontSize.Smaller");
      panel.Children.Add(txt);
      DockPanel.SetDock(txt, Dock.Top);
      _ask = new ask_module();
      _ask.reset_button.Click += delegate(object sender, RoutedEventArgs e)
      {
        reset_panel(sender, e);
        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.BratenorInputDeviceLeftMouse, BratenorUserInput.BratenorUserInputClick, BratenorBurying.BratenorBuryingAutomatic, new string[] { "重置", "问句模式" });
      };
      _ask.request_button.Click += delegate(object sender, RoutedEventArgs e)
      {
        // Empty text sends no request, but the click is still reported just below.
        if (!string.IsNullOrEmpty(_ask.input_module.Text))
        {
          request_msg = _ask.input_module.Text;
          request_securites();
        }
        WeldalioBratenor.Current.SendActionAnywhereKeyvalue(PageNames.IwencaiPage, BratenorInputDevice.BratenorInputDeviceLeftMouse, BratenorUserInput.BratenorUserInputClick, BratenorBurying.BratenorBuryingAutomatic, new Dictionary<string, string>() { { "策略条件", _ask.input_module.Text } }, "问句选股", "问句内容", "问句模式");
      };
      panel.Children.Add(_ask);
      DockPanel.SetDock(_ask, Dock.Top);

      hot_panel = create_recommand();
      panel.Children.Add(hot_panel);
      DockPanel.SetDock(hot_panel, Dock.Top);
      panel.SetBackgroundKey("Brush.Module");
      return panel;
    }

    private DockPanel create_recommand()
    {
      var panel = new DockPanel() { LastChildFill = false };
      var txt = new Label() { Padding = new Thickness(6), Content = "猜你想输入", VerticalContentAlignment = VerticalAlignment.Center };
      txt.SetFontSizeKey("FontSize.Smaller");
      panel.Children.Add(txt);
      DockPanel.SetDock(txt, Dock.Top);

      return panel;
    }
    /// <summary>
    /// Sends two independent requests. The first sorts named indicators into the three lists by
    /// their "text" category; the second builds question suggestions from name/text pairs. Each
    /// reply is handed to its update method once parsing ends.
    /// </summary>
    private void request_indicator_datas()
    {
      if (is_request) return;
      is_request = true;

      var args = new http_RequestArgs("http://ads.example/ads/api/get/adinfo/143");
      DataService.Current.Provider.SendRequest(args).DoneUI(delegate(Requestor re, ReplyData data)
        {
            var real_data = data as http_ReplyData;
          try
          {
              GC_Timer_Instance.GetInstance().AddNewRequest(re);
              var o = JObject.Parse(real_data.data);
              // Entries are read only when errorcode is "0". They are taken from result, then the
              // entry key, then data, then ad, and each child supplies "name" and "text".
              if (o["errorcode"].ToString() == "0")
              {
                  JToken temp = null;
                  temp = o["result"]["143-1224"]["data"]["ad"];
                  if (temp != null)
                  {
                      foreach (JToken i in temp.Children())
                      {
                          var token_indicator = i["name"];
                          var token_params = i["text"];
                          // Items whose category matches none of the three labels are skipped.
                          if (token_params.ToString() == "热门指标")
                          {
                              hot_indicator.Add(token_indicator.ToString());
                          }
                          else if (token_params.ToString() == "技术指标")
                          {
                              tech_indicator.Add(token_indicator.ToString());
                          }
                          else if (token_params.ToString() == "形态指标")
                          {
                              morphological_indicator.Add(token_indicator.ToString());
                          }
                      }
                  }
              }
          }
          catch (Exception)
          {
          }
          // Runs even when parsing threw. In that case it adds whatever was collected before the
          // failure.
          updated_indicator_module();
      });

      args = new http_RequestArgs("http://ads.example/ads/api/get/adinfo/157");
      DataService.Current.Provider.SendRequest(args).DoneUI(delegate(Requestor re, ReplyData data)
      {
          var real_data = data as http_ReplyData;
          try
          {
              GC_Timer_Instance.GetInstance().AddNewRequest(re);
              var o = JObject.Parse(real_data.data);
              if (o["errorcode"].ToString() == "0")
              {
                  JToken temp = null;
                  temp = o["result"]["157-1279"]["data"]["ad"];
                  if (temp != null)
                  {
                      foreach (JToken i in temp.Children())
                      {
                          var token_query = i["name"];
                          var token_params = i["text"];
                          recommands.Add(new recommand_item(token_query.ToString(), token_params.ToString()));
                      }
                  }
              }
          }
          catch (Exception)
          {
          }
          updated_recommand_module();
      });
    }

    /// <summary>
    /// A null hot_module means the indicator tab has not been built yet; CreateWidgetContent calls
    /// this again once it has.
    /// </summary>
    private void updated_indicator_module()
    {
      if (hot_module == null)
      {
        return;
      }
      foreach (string temp in hot_indicator)
      {
        hot_module.add_indicator(temp);
      }
      foreach (string temp in tech_indicator)
      {
        tech_module.add_indicator(temp);
      }
      foreach (string temp in morphological_indicator)
      {
        morphological_module.add_indicator(temp);
      }
    }

    private void updated_recommand_module()
    {
      if (hot_panel == null)
      {
        return;
      }
      // Each suggestion becomes a clickable row. A click only copies its query into the question
      // box, and the user must still press the request button.
      foreach (recommand_item temp in recommands)
      {
        var temp_item = create_hot_subitem(temp);
        temp_item.MouseDown += delegate
        {
          // The item is read back from the label's Tag, which create_hot_subitem set to the same
          // recommand_item.
          var item = (temp_item.Tag as recommand_item);
          _ask.input_module.Text = item.query;
          WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.BratenorInputDeviceLeftMouse, BratenorUserInput.BratenorUserInputClick, BratenorBurying.BratenorBuryingAutomatic, new string[] { "问句推荐", "问句模式" });
        };

        hot_panel.Children.Add(temp_item);
        DockPanel.SetDock(temp_item, Dock.Top);
      }
    }

    private Label create_hot_subitem(recommand_item item)
    {
      var hot_item = new Label() { Padding = new Thickness(6) };
      // This local panel is the row's own content and is unrelated to the hot_panel field.
      var hot_panel = new DockPanel();
      var dot = new WeldalioIcon("image.dot") { Width = 6 };
      hot_panel.Children.Add(dot);
      hot_panel.Children.Add(new Label() { Content = item.name, Padding = new Thickness(6, 0, 0, 0) });
      hot_item.Tag = item;
      hot_item.Content = hot_panel;
      return hot_item;
    }

    public override void StartDataFeed()
    {
      request_indicator_datas();
    }

    /// <summary>
    /// Cancels the pending request and stops all three timers. delay_timer is null-checked because
    /// it may not exist yet.
    /// </summary>
    public override void StopDataFeed()
    {
      if(security_list_requestor != null)
      {
        security_list_requestor.Cancel();
        security_list_requestor = null;
      }
      if (request_timer != null)
      {
        request_timer.Stop();
      }
      if (delay_timer != null)
      {
        delay_timer.Stop();
      }
      if (retry_timer != null)
      {
        retry_timer.Stop();
      }
      retry_timer_count = 0;
    }


    /// <summary>
    /// Sends request_msg after clearing any earlier attempt: the delay timer is stopped and the old
    /// requestor cancelled, so only the latest reply is handled. It creates the result grid and
    /// charts if missing, then starts the delay and repeat timers. The reply then decides between
    /// showing results, retrying and showing an empty tip.
    /// </summary>
    private void request_securites()
    {
        if (string.IsNullOrEmpty(request_msg))
        {
            return;
        }

        if (delay_timer != null)
        {
            delay_timer.Stop();
        }

        if (security_list_requestor != null)
        {
            security_list_requestor.Cancel();
            security_list_requestor = null;
        }
        if (result_grid == null)
        {
            init_result_grid();
        }
        if (trend_chart_group == null)
        {
            create_right_module();
        }
        var args = new WencaiSelectedRequestArgs(request_msg);
        security_list_requestor = DataService.Current.Provider.SendRequest(args);
        if (delay_timer == null)
        {
            delay_timer = new DispatcherTimer();
            delay_timer.Interval = new TimeSpan(0, 0, 0, 2);
            delay_timer.Tick += delegate
            {
                // If the reply is still pending 2 seconds after sending, the grid is cleared but
                // keeps the query text, the charts stop, and the empty-result tip for the current
                // tab is shown while waiting continues.
                if (security_list_requestor != null && security_list_requestor._state == RequestState.Waiting)
                {
                    result_grid.set_securities(null, request_msg);
                    trend_chart_group.StopDataFeed();
                    candle_chart.StopDataFeed();
                    if (tabctrl.SelectedIndex == 0)
                    {
                        tip.show_indicator_result();
                    }
                    else
                    {
                        tip.show_ask_result();
                    }

                    delay_timer.Stop();
                }
                delay_timer.Stop();
            };
        }
        delay_timer.Start();
        request_timer.Start();
        security_list_requestor.DoneUI(delegate(Requestor re, ReplyData data)
        {
            // A reply arriving within 2 seconds stops the delay timer, so the waiting state above
            // is never shown.
            delay_timer.Stop();
            var msg = data as WencaiSelectedSecuritiesReplyData;
            GC_Timer_Instance.GetInstance().AddNewRequest(re);
            // On an empty list, errorcode "1" starts the retry timer behind a delay tip. Any other
            // code shows the empty tip for the current tab and ends retrying.
            if (msg.data.Count <= 0)
            {
                result_grid.set_securities(null, request_msg);
                if (msg.errorcode == "1")
                {
                    tip.show_deley_result();
                    retry_timer.Start();
                }
                else if (tabctrl.SelectedIndex == 0)
                {
                    tip.show_indicator_result();
                    retry_timer.Stop();
                    retry_timer_count = 0;
                }
                else
                {
                    tip.show_ask_result();
                    retry_timer.Stop();
                    retry_timer_count = 0;
                }
                return;
            }
            // A non-empty result ends any retry cycle and hides the tip so the grid and charts
            // show through.
            retry_timer_count = 0;
            retry_timer.Stop();
            result_grid.set_securities(msg.data, request_msg);
            tip.Visibility = Visibility.Collapsed;

        });
    }
    private void init_result_grid()
    {
      result_grid = new selected_grid(ParentModule);
      grid.Children.Add(result_grid);
      Grid.SetColumn(result_grid, 1);
    }

    /// <summary>
    /// Example with repeated "1" replies: ticks 1, 2 and 3 raise the count to 1, 2 and 3 and
    /// resend. Tick 4 raises it to 4, which exceeds 3, so the empty-result tip is shown, the timer
    /// stops and the count returns to 0.
    /// </summary>
    private void retry_request_securities()
    {
        retry_timer_count += 1;
        if (retry_timer_count > 3)
        {
            if (tabctrl.SelectedIndex == 0)
            {
                tip.show_indicator_result();
            }
            else
            {
                tip.show_ask_result();
            }
            retry_timer.Stop();
            retry_timer_count = 0;
            return;
        }
        request_securites();
    }

    public override void MarketChanged(string market)
    {
      // For these three market codes nothing happens. Any other market restarts the data feed.
      if (market == "FI" || market == "IF" ||
          market == "RF")
      {
        return;
      }
      else
      {
        RestartDataFeed();
      }
    }

  }

  /// <summary>
  /// Exported to the composition container as a ViewableModule. CreateWidget returns a new widget,
  /// with its own state and timers, on every call.
  /// </summary>
  [Export(typeof(ViewableModule))]
  public class Iwencai_selected__securities_module : ViewableModule
  {
    public override ModuleKey key
    {
      get { return InternalKeys.IwencaiSelectedSecurities; }
    }

    public override Widget CreateWidget()
    {
      return new Iwencai_selected_securites_Widget(this);
    }
  }
}
