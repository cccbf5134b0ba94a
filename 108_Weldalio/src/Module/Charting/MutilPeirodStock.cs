/*
 * Lays out a two-by-two grid of chart cells, each holding a paired trend chart and candle chart of
 * which only one is shown at a time, and keeps that arrangement per account in an INI file. The
 * constructor builds the tab header and the layout popup, but the eight chart widgets are only
 * created the first time the control becomes visible. After that, hiding the grid calls save and
 * showing it calls load. Every widget gets the same three callbacks: a chart asking to change
 * family swaps to its partner through the pair dictionary, and crosshair moves or toggles are
 * repeated on the other visible charts. Cells are keyed by index row*2+column, which names the INI
 * sections and decides which cell's borders are highlighted.
 */
using System;

using System.Collections.Generic;

using System.IO;

using System.Text;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using VerticalAlignment = System.Windows.VerticalAlignment;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;

using System.Timers;
using Weldalio.Core;
using Weldalio.Sdk.Internals;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Linq;
using Split_Button = Weldalio.CompositeControl.Split_Button;
using QuickBrushes = Weldalio.UI.QuickBrushes;
using layoutSelector = Weldalio.Common.layoutSelector;
using layoutInfo = Weldalio.Common.layoutInfo;


namespace Weldalio.Widgets
{
    public partial class MutilPeirodStock : WeakEventUserControl, IWeekEventListenerNode, IThemeColorChangedInterface
    {

        /// <summary>
        /// Tab header whose content is the split button; the layout popup's callback sets IsChecked
        /// on it after a layout change.
        /// </summary>
        public WeldalioTopTag tab_item = new WeldalioTopTag() { VerticalAlignment = VerticalAlignment.Stretch };


        /// <summary>
        /// Split button whose drop-down part opens the layout popup and whose title click sends a
        /// usage action when it is not already selected.
        /// </summary>
        public Split_Button Combox = new Split_Button("多周期图", "Charting.MutilPeirod") ;

        /// <summary>
        /// Two-by-two host grid. A zero row 1 height or zero column 1 width encodes the two-panel
        /// layouts that save and load read back.
        /// </summary>
        private Grid gird = new Grid();
        /// <summary>
        /// The three delegate fields are created once during first initialisation and then handed
        /// to every chart widget, so all eight charts report to the same handlers.
        /// </summary>
        private delegate_change_trend_candle delegate_change_trend_candle_event;//趋势改变
        private delegate_move_cross delegate_move_cross_event;//光标移动事件
        private delegate_show_hide_cross delegate_show_hide_cross_event;
        /// <summary>
        /// Holds each trend widget mapped to its cell's candle widget and the reverse, so a swap
        /// can start from either chart of a pair.
        /// </summary>
        private Dictionary<Widget, Widget> _dic_chart_group_to_group = new Dictionary<Widget, Widget>();//趋势图与k线图关系字典
        /// <summary>
        /// Maps every widget to its cell index i*2+j, giving 0..3; both widgets of a cell share the
        /// same index.
        /// </summary>
        private Dictionary<Widget, int> _dic_chart_group_to_index = new Dictionary<Widget, int>();
        /// <summary>
        /// Widgets in creation order: row, then column, then trend before candle. Save, load and
        /// the crosshair handlers walk this order.
        /// </summary>
        private List<Widget> list_all_widget = new List<Widget>();//全部图表
        /// <summary>
        /// One border per widget, so each grid cell holds two overlapping borders.
        /// </summary>
        private List<Border> list_all_border = new List<Border>();
        /// <summary>
        /// Cleared after the first visible change has built the widgets, so later visibility
        /// changes do not add a second set.
        /// </summary>
        private bool is_first_init = true;//是否首次初始化
        /// <summary>
        /// Trend widget of cell 0, which load uses as the focus-return target when no per-chart
        /// settings are saved.
        /// </summary>
        private Widget first_trend_widget;//首个趋势图
        private ChartGridWidget _parent_widget;//父组件

        /// <summary>
        /// Index of the highlighted cell. It starts at 0, matching the highlight brush given to
        /// cell 0's borders at creation.
        /// </summary>
        private int cur_sel_index;


        Widget[][] array_widget = new Widget[2][];



    



        /// <summary>
        /// Theme name seen at the last load, compared on the next load to detect a theme change
        /// that happened while unloaded.
        /// </summary>
        string color_profile_name;
        /// <summary>
        /// Keeps the theme listener from being registered more than once across repeated Loaded
        /// events.
        /// </summary>
        bool isHasListion = false;

        /// <summary>
        /// Candidate periods load searches to turn a saved candle period name back into a Period; a
        /// name with no match leaves the widget's period unchanged.
        /// </summary>
        public List<Period> perod_list = new List<Period> {
            Periods.trend,
            Periods.day,
            Periods.week,
            Periods.month,
            Periods.season,
            Periods.year,
            Periods.sixty_min,
            Periods.thirty_min,
            Periods.fifteen_min,
            Periods.five_min,
            Periods.one_min,

        };
        /// <summary>
        /// Takes the owning chart grid widget and stores it before building the tab, the grid and
        /// the event wiring; no chart widgets exist until the control is first shown.
        /// </summary>
        public MutilPeirodStock(ChartGridWidget parent_widget)
        {
            this._parent_widget = parent_widget;
            this.tab_item.Width = double.NaN;
            this.tab_item.Content = Combox;
            this.Combox.VerticalAlignment = VerticalAlignment.Center;
            this.Combox.HorizontalAlignment = HorizontalAlignment.Center;
            this.tab_item.Padding = ThickNessHelper.zero;
            this.tab_item.BorderThickness = new Thickness(1, 0, 1, 0);
            this.tab_item.SetBorderBrushKey(BrushKeys.Module);
            SetBackgroundKey("Brush.Module");
            BorderThickness = new Thickness(1);
            BorderBrush = QuickBrushes.ModuleBorder;
           
            // Loaded can fire more than once; OnThemeColorLoaded uses isHasListion so the theme
            // listener is added only once.
            Loaded += OnThemeColorLoaded;
            // Later code indexes row 1 and column 1 directly, so the grid needs at least two rows
            // and two columns.
            gird.set_grid_column_row(2, 2);
            Content = gird;

            // Created on the first drop-down press and reused after that, so its layoutchanged
            // handler is attached only once.
            layoutSelector layout = null;
            Popup popup = new Popup();


            // One-shot delay: each drop-down press restarts it, and when it fires the popup stops
            // staying open, so the click that opened it does not close it straight away.
            Timer timer = null;
            timer = new Timer() { Interval = 250 };
            // System.Timers.Timer raises Elapsed on a pool thread, so the popup change is
            // marshalled to the UI dispatcher and the timer is stopped to fire only once.
            timer.Elapsed += (sender, e) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() => { popup.StaysOpen = false; }));
                timer.Stop();
            };

            // A preview handler on the drop-down part; setting Handled at the end keeps the
            // button's own drop-down handling from running.
            this.Combox.DropDownButton.PreviewMouseLeftButtonDown += (o, e2) =>
            {
              if (layout == null)
              {
                  layout = new layoutSelector(false,2);
                  // Applies the chosen layout: it writes MutilCount straight away, resizes the
                  // grid rows and columns, sends the usage action, queues the file for upload,
                  // checks the tab and closes the popup.
                  layout.layoutchanged += (o2, e3) =>
                  {
                      var columnCount = layout.layout.col;
                      var rowCount = layout.layout.row;

                      // Settings live under the application base directory, per account, at
                      // users\<account>\index_setting\MutilPeriod.ini, the same path save and load
                      // build.
                      var account = NewProtocol.CurrentToken.Info.Account;

                      string path = "";
                      path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + @"\index_setting\";
                      if (!Directory.Exists(path))
                          Directory.CreateDirectory(path);
                      path = path + "MutilPeriod.ini";


                      // Two columns and one row: zero row 1 height leaves only the top row, which
                      // save later writes back as "2".
                      if (columnCount == 2 && rowCount == 1)//2
                      {
                          ini_file.WritePrivateProfileString("Config", "MutilCount", "2", path);

                          gird.RowDefinitions[1].Height = new GridLength(0);
                          gird.ColumnDefinitions[0].Width = new GridLength(50, GridUnitType.Star);
                          gird.ColumnDefinitions[1].Width = new GridLength(50, GridUnitType.Star);
                          WeldalioBratenor.Current.SendActionInPage(28911, BratenorInputDevice.Keyboard, BratenorUserInput.click, BratenorBurying.Default, "2", "多周期图");
                      }
                      else if (columnCount == 1 && rowCount == 2)//3
                      {
                          // One column and two rows: zero column 1 width leaves the left column,
                          // which save writes back as "1_2".
                          ini_file.WritePrivateProfileString("Config", "MutilCount", "1_2", path);
                          gird.RowDefinitions[0].Height = new GridLength(50, GridUnitType.Star);
                          gird.RowDefinitions[1].Height = new GridLength(50, GridUnitType.Star);
                          gird.ColumnDefinitions[1].Width = new GridLength(0);
                          WeldalioBratenor.Current.SendActionInPage(28911, BratenorInputDevice.Keyboard, BratenorUserInput.click, BratenorBurying.Default, "2", "多周期图");
                      }
                      else//4
                      {
                          // Any other selection restores all four cells at equal star sizes and is
                          // stored as "4".
                          gird.RowDefinitions[0].Height = new GridLength(50, GridUnitType.Star);
                          gird.RowDefinitions[1].Height = new GridLength(50, GridUnitType.Star);
                          gird.ColumnDefinitions[0].Width = new GridLength(50, GridUnitType.Star);
                          gird.ColumnDefinitions[1].Width = new GridLength(50, GridUnitType.Star);
                          ini_file.WritePrivateProfileString("Config", "MutilCount", "4", path);
                          WeldalioBratenor.Current.SendActionInPage(28911, BratenorInputDevice.Keyboard, BratenorUserInput.click, BratenorBurying.Default, "4", "多周期图");
                      }

                      // Any failure while appending to the upload list is ignored, so the popup
                      // still closes after the layout is applied.
                      try
                      {
                          UsersDirectoryManager.instance.uploadfiles = UsersDirectoryManager.instance.uploadfiles + "index_setting\\MutilPeriod.ini";
                      }
                      catch (Exception)
                      {

                      }
                      // Setting these as the last steps marks the tab active and closes the popup
                      // after every layout choice.
                      tab_item.IsChecked = true;
                      popup.IsOpen = false;
                  };
                  // The popup is placed below the drop-down button, shifted 55 units left and 2
                  // down.
                  popup.Child = layout;
                  popup.VerticalOffset += 2;
                  popup.HorizontalOffset += -55;
                  popup.PlacementTarget = Combox.DropDownButton;
                  popup.Placement = PlacementMode.Bottom;
              }
                // Preselects the selector from the current grid state so it opens showing the
                // active layout.
                if (this.gird.ColumnDefinitions[1].Width==new GridLength(0))
                {
                    layout.layout=new layoutInfo(2,1);
                }
               else if (this.gird.RowDefinitions[1].Height == new GridLength(0))
                {
                    layout.layout = new layoutInfo(1, 2);
                }
                else
                {
                    layout.layout = new layoutInfo(2, 2);
                }
              // StaysOpen true while the popup opens; the restarted timer turns it off 250 ms
              // later.
              popup.StaysOpen = true;
              popup.IsOpen = true;

              timer.Stop();
              timer.Start();
              e2.Handled = true;
               
            };

          
            // Handles the title label of the split button; the sender must be a Label whose parent
            // is the Split_Button, else nothing is sent.
            this.Combox.title.MouseLeftButtonDown +=
            delegate(object sender, MouseButtonEventArgs e)
            {
                Label lb = sender as Label;
                if (lb != null)
                {
                    Split_Button sp = lb.Parent as Split_Button;
                    if (sp != null)
                    {
                        if (!sp.is_selected)
                            WeldalioBratenor.Current.SendActionInPage(25201, BratenorInputDevice.Keyboard, BratenorUserInput.click, BratenorBurying.Default, "多周期图");

                    }
                }

            };
            

            // Widgets are built lazily on the first visibility change, when the rest of the class
            // state, such as indicators and security, may already be set.
            this.IsVisibleChanged += delegate(Object sender1, DependencyPropertyChangedEventArgs e1)
            {
                // Only the first visibility change builds widgets; on later ones this handler does
                // nothing.
                if (is_first_init)
                {
                    // Attached here and not in the constructor, so save and load only run once the
                    // widgets and index map exist.
                    this.gird.IsVisibleChanged += gird_IsVisibleChanged;

                    this.delegate_change_trend_candle_event =
                        new delegate_change_trend_candle(change_trend_candle_on);
                    this.delegate_move_cross_event =
                        new delegate_move_cross(delegate_move_cross_on);
                    this.delegate_show_hide_cross_event =
                        new delegate_show_hide_cross(delegate_show_hide_cross_on);

                    // Local holder for cell 0's trend widget, used for the initial focus after the
                    // loops; the field of the same name is set alongside it.
                    Widget first_trend_widget = null;

                  
       
                    // i is the grid row, j the column and k picks trend (0) or candle (1). This
                    // yields 2*2*2 = 8 widgets and four trend/candle pairs.
                    for (int i = 0; i < 2; i++)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            Widget trendWidget = null;
                            Widget candleWidget = null;
                            for (int k = 0; k < 2; k++)
                            {


                                // Each chart is a new ChartGroup module widget; the interface
                                // casts that follow assume it implements every configuration
                                // interface used.
                                Widget ww = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
                          
                                ww.CastGroup = WidgetGroups.InLayout;



                                (ww as IChartGroupConfigurable).chart_style_type =
                                       ChartGroupType.xyaxis_title_padding_4;
                                // Trend widget: it uses the stored trend indicator set, or the
                                // trend-and-MA plus volume packs when that set is null, and a
                                // fixed trend period.
                                if (k == 0)//画趋势图
                                {
                                    (ww as IChartFamilySettable).family=chart_family.trend;
                                    (ww as i_indictorKeys_settable).indicatorKeys = this._trendIndicator ?? new HashSet<string>()
                                    {
                                        
                                        indictorskeys.TrendAndMaPack,
                                        indictorskeys.VolumePack,
                                    };
                                    (ww as IPeriodSettable).module_period = Periods.trend;
                                    (ww as IFunctionSettable).weldalio_func = weldalio_function.multi_trend_chart;
                                    // Only cell 0 starts on its trend chart; the other three cells
                                    // start on their candle chart.
                                    if (i == 0 && j == 0)
                                    {
                                        ww.Visibility = Visibility.Visible;
                                        first_trend_widget = ww;
                                        this.first_trend_widget = ww;
                                    }
                                    else
                                    {
                                        ww.Visibility = Visibility.Hidden;
                                    }
                                    trendWidget = ww;
                                }
                                else
                                {
                                    (ww as IChartFamilySettable).family = chart_family.candle;

                                    
                                    // Candle widget: it uses the stored candle indicator set when
                                    // present, otherwise the candle and candle-volume packs.
                                    if (this._candleindicator != null)
                                    {
                                        (ww as i_indictorKeys_settable).indicatorKeys = this._candleindicator;


                                    }
                                    else
                                    {
                                        (ww as i_indictorKeys_settable).indicatorKeys = new HashSet<string>()
                                        {      
                                      
                                            indictorskeys.CandlePack,
                                            indictorskeys.candle_volume_pack,

                                        };
                                   }
                                    // This visibility is the reverse of the trend branch, so
                                    // exactly one widget per cell is shown at start.
                                    if (i == 0 && j == 0)
                                    {
                                        ww.Visibility = Visibility.Hidden;

                                    }
                                    else
                                    {
                                        ww.Visibility = Visibility.Visible;

                                    }
                                    // Start periods per cell: (0,1) 15 min, (1,0) 30 min, (1,1) 60
                                    // min. Cell (0,0)'s candle keeps the widget's default period.
                                    if (i == 0 && j == 1)
                                    {
                                        (ww as IPeriodSettable).module_period = Periods.fifteen_min;

                                    }
                                    else if (i == 1 && j == 0)
                                    {
                                        (ww as IPeriodSettable).module_period = Periods.thirty_min;
                                    }
                                    else if (i == 1 && j == 1)
                                    {
                                        (ww as IPeriodSettable).module_period = Periods.sixty_min;
                                    }

                                    (ww as IChartGroupConfigurable).is_quotation_chart_group = false;
                                    candleWidget = ww;
                                }

                                // Added before its index entry, so list order and index both
                                // follow the i, j, k loop order.
                                this.list_all_widget.Add(ww);
                                (ww as IChartGroupConfigurable).is_can_be_foucs = true;

                               

                                (ww as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;


                                (ww as ChartGroupWidget).Change_Trend_Candle =
                                    delegate_change_trend_candle_event;
                                (ww as ChartGroupWidget).event_move_cross =
                                         delegate_move_cross_event;
                                (ww as ChartGroupWidget).event_show_hide_cross =
                                         delegate_show_hide_cross_event;

                               
                                // The current security is given to a chart only when
                                // Security.IsNullOrBad returns false; otherwise the widget keeps
                                // its default.
                                if (!Security.IsNullOrBad(this._security))
                                {
                                    (ww as ISecuritySettable).Security = this._security;
                                }
                             
                       

                                // Both widgets of a cell share one index. Example: row 1, column 0
                                // gives 1*2+0 = 2, so both write to section MutilPeriod_2.
                                this._dic_chart_group_to_index.Add(ww, i * 2 + j);

                                // Margins leave 3 units on the outer edges and between cells. Cell
                                // 0's borders start with the highlight brush because cur_sel_index
                                // starts at 0.
                                var border = new Border();
                                border.SetBorderBrushKey("Brush.Border");
                                if (i == 0 && j == 0)
                                {
                                    border.Margin = new Thickness(3, 3, 0, 3);
                                    border.SetBorderBrushKey("PalleteBrush.9");

                                }
                                else if (i == 0 && j == 1)
                                {
                                    border.Margin = new Thickness(3);
                                }
                                else if (i == 1 && j == 0)
                                {
                                    border.Margin = new Thickness(3, 0, 0, 3);
                                }
                                else
                                {
                                    border.Margin = new Thickness(3, 0, 3, 3);
                                }
                                   border.BorderThickness = new Thickness(1);

                                // The widget sits in its own border, and both borders of a cell go
                                // into the same grid row and column, overlapping.
                                border.Child = ww;
                                this.list_all_border.Add(border);
                                // Clicking any chart moves the highlight to its cell through
                                // widget_PreviewMouseLeftButtonDown.
                                ww.PreviewMouseLeftButtonDown += widget_PreviewMouseLeftButtonDown;
                                this.gird.Children.Add(border);
                                Grid.SetRow(border, i);
                                Grid.SetColumn(border, j);


                            }
                            // Both directions are stored so change_trend_candle_on can find the
                            // partner from either the trend or the candle widget.
                            this._dic_chart_group_to_group.Add(trendWidget, candleWidget);
                            this._dic_chart_group_to_group.Add(candleWidget, trendWidget);
                        }
                    }

                    // Focus goes to cell 0's trend chart, the one visible chart in that cell at
                    // start.
                    if (first_trend_widget != null)
                    {
                        first_trend_widget.Focus();
                    }


                    // Cleared only after all eight widgets are built and wired.
                    this.is_first_init = false;
                }
            };

          
        }

        /// <summary>
        /// Receives weak events: theme colour changes reapply brushes, and language changes push
        /// this control's resources to the split button. It returns true for any manager type.
        /// </summary>
        bool IWeekEventListenerNode.ForwardWeakEvent(Type managerType, object source, EventArgs e)
        {
            if (managerType == typeof(ThemeColorEventMananger))
            {
                HandleThemeColorChanged();
            }
            else if (managerType == typeof(ThemeLanguageEventManager))
            {
               
                // The split button takes this control's resources so its text follows the language
                // change.
                Combox.Resources = this.Resources;
            }

            // Returns true even for manager types this method does not handle.
            return true;
        }

     

        /// <summary>
        /// Writes per-cell chart state and the grid layout to the account's MutilPeriod.ini. Any
        /// exception is swallowed, so a failure partway leaves the file only partly updated.
        /// </summary>
        public void save()
        {

            // The directory is created here if missing; load only checks for the file.
            try
            {



                var account = NewProtocol.CurrentToken.Info.Account;

                string path = "";
                path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + @"\index_setting\";

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                path = path + "MutilPeriod.ini";

                // Each cell's trend and candle widgets write to the same section, so one section
                // holds TrendSelectIndex, IsShowTrend, CandlePeriod and CandleSelectIndex.
                foreach (var v in this.list_all_widget)
                {
                    // TryGetValue assigns the out value in every case, so the -1 here only holds
                    // until that call.
                    int index = -1;
                    this._dic_chart_group_to_index.TryGetValue(v, out index);

                    string section = "MutilPeriod_"+ index.ToString();

                    // Only the trend widget records visibility as IsShowTrend; the candle's
                    // visibility is taken as its opposite on load.
                    if ((v as IChartFamilySettable).family == chart_family.trend)
                    {
                        
                        ini_file.WritePrivateProfileString(section, "TrendSelectIndex", (v as IChartGroupConfigurable).select_index_name, path);

                        if (v.Visibility == Visibility.Visible)
                        {
                            ini_file.WritePrivateProfileString(section, "IsShowTrend", "True", path);


                        }
                        else
                        {
                            ini_file.WritePrivateProfileString(section, "IsShowTrend", "False", path);

                        }


                    }
                    else if ((v as IChartFamilySettable).family == chart_family.candle)
                    {
                        // The period is stored as its ToString text, and load matches that text
                        // against names in perod_list.
                        ini_file.WritePrivateProfileString(section, "CandlePeriod", (v as IPeriodSettable).module_period.ToString(), path);

                        ini_file.WritePrivateProfileString(section, "CandleSelectIndex", (v as IChartGroupConfigurable).select_index_name, path);


                    }
                }

                // Derives the layout from grid sizes in the same order the popup callback uses:
                // zero row 1 height means "2", zero column 1 width means "1_2", otherwise "4".
                if (this.gird.RowDefinitions[1].Height == new GridLength(0))
                {
                    ini_file.WritePrivateProfileString("Config", "MutilCount", "2", path);

                }
                else if (this.gird.ColumnDefinitions[1].Width == new GridLength(0))
                {
                    ini_file.WritePrivateProfileString("Config", "MutilCount", "1_2", path);
                }
                else
                {
                    ini_file.WritePrivateProfileString("Config", "MutilCount", "4", path);
                }

                // Appends the relative file path to the upload list on each call, so repeated
                // saves append it again.
                UsersDirectoryManager.instance.uploadfiles += "index_setting\\MutilPeriod.ini";



            }
            catch (Exception)
            {
            }



        }

        /// <summary>
        /// Restores the layout and per-cell chart state saved by save. It runs each time the grid
        /// becomes visible, returns early when the file or cell 0's section is missing, and
        /// swallows any exception.
        /// </summary>
        public void load()
        {

            try
            {


                var account = NewProtocol.CurrentToken.Info.Account;

                string path = AppDomain.CurrentDomain.BaseDirectory + @"users\" + account + @"\index_setting\MutilPeriod.ini";
                // Without a saved file the widgets keep their current state and no focus-return
                // flag is set.
                if (!System.IO.File.Exists(path))
                {
                    
                    return;
                }

                var sb = new StringBuilder(1024);

               

                // A missing MutilCount key reads as "4", restoring the full four-cell layout.
                ini_file.GetPrivateProfileString("Config", "MutilCount", "4", sb, 1024, path);


                // "2" only zeroes row 1 height; the column widths are left as they already are.
                if (sb.ToString()=="2")
                {
                    this.gird.RowDefinitions[1].Height = new GridLength(0);

                   

                }
                else if(sb.ToString()=="1_2")
                {
                    this.gird.ColumnDefinitions[1].Width = new GridLength(0);
                    this.gird.RowDefinitions[0].Height = new GridLength(50, GridUnitType.Star);
                    this.gird.RowDefinitions[1].Height = new GridLength(50, GridUnitType.Star);
                }
                else
                {
                    this.gird.RowDefinitions[0].Height = new GridLength(50, GridUnitType.Star);
                    this.gird.RowDefinitions[1].Height =new GridLength(50, GridUnitType.Star);
                    this.gird.ColumnDefinitions[0].Width = new GridLength(50, GridUnitType.Star);
                    this.gird.ColumnDefinitions[1].Width = new GridLength(50, GridUnitType.Star);
                }



                // Cell 0's section is used as a marker for whether any per-chart settings were
                // saved.
                string[] keys = null, vals = null;

                // Reads the whole file into a section dictionary just to find MutilPeriod_0's keys
                // and values.
                if (ini_file.GetPrivateProfileIniDictionary(path).TryGetValue("MutilPeriod_0", out var saved_section)) { keys = saved_section.Keys.ToArray(); vals = saved_section.Values.ToArray(); }



                // No saved per-chart state: focus returns to cell 0's trend chart, and the layout
                // read above stays applied.
                if (keys == null || vals == null || (keys.Length == 0 && vals.Length == 0))
                {
                    if (this.first_trend_widget != null)
                    {
                        (this.first_trend_widget as IChartGroupConfigurable).foucs_return_to_chart_group = true;
                    }
                    return;
                }

                // The first widget in list order that ends up visible gets the focus-return flag,
                // trend before candle within each cell.
                Widget first_show_widget = null;

                // Each widget reads from its cell's section, so the trend and candle widgets of a
                // cell read the same keys.
                foreach (var w in this.list_all_widget)
                {

                    int index = -1;
                    this._dic_chart_group_to_index.TryGetValue(w, out index);

                    string section = "MutilPeriod_" + index.ToString();

                    // Trend: an empty or missing TrendSelectIndex keeps the current indicator, and
                    // IsShowTrend must be exactly "True" to show the chart, so a missing key hides
                    // it.
                    if ((w as IChartFamilySettable).family == chart_family.trend)
                    {
                       
                        var trendBuffer = new StringBuilder(1024);
                        ini_file.GetPrivateProfileString(section, "TrendSelectIndex", "", trendBuffer, 1024, path);

                        if (!string.IsNullOrEmpty(trendBuffer.ToString()))
                        {
                            (w as IChartGroupConfigurable).select_index_name = trendBuffer.ToString();

                            
                        }

                        trendBuffer = new StringBuilder(1024);
                        ini_file.GetPrivateProfileString(section, "IsShowTrend", "", trendBuffer, 1024, path);
                        // Example: IsShowTrend "True" shows the trend chart here, and the candle
                        // branch then hides the cell's candle chart.
                        if (trendBuffer.ToString() == "True")
                        {
                            w.Visibility = Visibility.Visible;

                            if (first_show_widget == null)
                                first_show_widget = w;

                        }
                        else
                        {
                            w.Visibility = Visibility.Hidden;
                        }
                    }
                    else if ((w as IChartFamilySettable).family == chart_family.candle)
                    {
                       
                        // Candle: an empty CandleSelectIndex keeps the current indicator, the same
                        // rule as the trend branch.
                        var candleBuffer = new StringBuilder(1024);
                        ini_file.GetPrivateProfileString(section, "CandleSelectIndex", "", candleBuffer, 1024, path);

                        if (!string.IsNullOrEmpty(candleBuffer.ToString()))
                        {
                            (w as IChartGroupConfigurable).select_index_name = candleBuffer.ToString();

                        }


                       
                      
                        candleBuffer = new StringBuilder(1024);
                        ini_file.GetPrivateProfileString(section, "CandlePeriod", "", candleBuffer, 1024, path);

                        // The saved period text is compared with each perod_list entry's name; the
                        // first match is applied and the loop stops, and no match leaves the
                        // period as it was.
                        if (!string.IsNullOrEmpty(candleBuffer.ToString()))
                        {
                          
                            var name = candleBuffer.ToString();
                            // Candle: a saved "True" hides this chart and anything else shows it,
                            // so a missing key falls back to the candle chart.
                            foreach (var v in perod_list)
                            {
                                if (v.name.ToString() == name)
                                {
                                    (w as IPeriodSettable).module_period = v;
                                    break;
                                }
                            }

                        }

                        // The candle reads the trend's IsShowTrend flag from the shared section
                        // and inverts it, so exactly one chart per cell is visible after load.
                        candleBuffer = new StringBuilder(1024);
                        ini_file.GetPrivateProfileString(section, "IsShowTrend", "", candleBuffer, 1024, path);
                        if (candleBuffer.ToString() == "True")
                        {
                            w.Visibility = Visibility.Hidden;
                            
                        }
                        else
                        {
                            w.Visibility = Visibility.Visible;
                            if (first_show_widget == null)
                                first_show_widget = w;


                        }
                    }



                  


                     
                    

                }

                // The flag goes to one widget only: the first visible one in list order. If none
                // is visible, no flag is set.
                if (first_show_widget != null)
                {
                    (first_show_widget as IChartGroupConfigurable).foucs_return_to_chart_group = true;
                }

            }
            catch (Exception)
            {
            }

        }


        /// <summary>
        /// Runs on each Loaded. If the theme changed since the last load, it reapplies theme
        /// brushes, then records the current theme name. The listener is registered only the first
        /// time.
        /// </summary>
        public void OnThemeColorLoaded(object obj, EventArgs e)
        {
            if (IsLoaded)
            {
                // An empty stored name means this is the first load, so no reapply is needed.
                if (!string.IsNullOrEmpty(color_profile_name) && color_profile_name != Theme.LastThemeName)
                {
                    HandleThemeColorChanged();
                }

                color_profile_name = Theme.LastThemeName;
            }

            // Registration is guarded by isHasListion, so repeated Loaded events add only one
            // listener.
            if (!isHasListion)
            {
                ThemeColorEventMananger.AddListener(Theme.current, this);
                isHasListion = true;
            }
        }

        /// <summary>
        /// Reapplies theme-dependent visuals: the module border brush and the split button's
        /// resources.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            this.BorderBrush = QuickBrushes.ModuleBorder;
            Combox.Resources = this.Resources;
            
        }


        /// <summary>
        /// Attached during first initialisation. Hiding the grid saves state and showing it again
        /// loads it, so settings persist across tab switches.
        /// </summary>
        void gird_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e)
        {
          if (((bool)e.NewValue)==false)
          {
              this.save();
          }
            else
          {
              this.load();
          }
        }

        /// <summary>
        /// Called by a chart asking to change family: it hides the caller, shows its partner and
        /// gives the partner the requested period.
        /// </summary>
        void change_trend_candle_on(Widget wg, Period period)
        {
           

            // A widget not in the pair map leaves other null, and the method returns without
            // changing anything.
            Widget other = null;
            this._dic_chart_group_to_group.TryGetValue(wg, out other);

            if (other == null)
                return;

            // Visibility swaps inside the same cell, so the cell's index, section and border
            // highlight stay the same.
            wg.Visibility = Visibility.Hidden;
            other.Visibility = Visibility.Visible;

            (other as IPeriodSettable).module_period = period;
        }

        /// <summary>
        /// Repeats a crosshair move on every visible chart. The hovered chart gets either the same
        /// range or the fixed DateTime(2,2,1) pair, and every other visible chart gets the range
        /// unchanged.
        /// </summary>
        void delegate_move_cross_on(DateTime start_datetime, DateTime end_datetime, Period mouse_over_pack_period, bool can_equal)
        {

            // Hidden partner charts are skipped, so only the one shown chart in each cell is
            // moved.
            foreach (Widget v in this.list_all_widget)
            {
                if (v.IsVisible)
                {
                    // Year 1 is the year of DateTime.MinValue, which is passed through as is; any
                    // other range makes the hovered chart receive DateTime(2,2,1) for both ends.
                    if (v.IsMouseOver)
                    {
                        //只有鼠标滑过的图表操作事件是正常发出的
                        if (start_datetime.Year == 1)		//所有图表为空数据
                            (v as ChartGroupWidget).move_to_datetime(start_datetime, end_datetime, mouse_over_pack_period, false);
                        else
                            (v as ChartGroupWidget).move_to_datetime(new DateTime(2, 2, 1), new DateTime(2, 2, 1), mouse_over_pack_period, false);		//强制其变为全部显示
                    }
                    else
                    {
                        (v as ChartGroupWidget).move_to_datetime(start_datetime, end_datetime, mouse_over_pack_period, false);
                    }
                }
            }
        }


        /// <summary>
        /// Shows or hides the crosshair on every visible chart except the one under the mouse.
        /// </summary>
        void delegate_show_hide_cross_on( bool is_show)
        {
            foreach (Widget v in this.list_all_widget)
            {
                if (v.IsVisible)
                {

                    // The hovered chart sent this event and manages its own crosshair, so only the
                    // others are updated.
                    if (!v.IsMouseOver)
                    {
                        //只有鼠标滑过的图表操作事件是正常发出的
                        (v as IChartGroupConfigurable).menu_is_show_cross_line = is_show;
                        
                    }
                    
                }
            }
        }

        /// <summary>
        /// Moves the highlight to the clicked chart's cell. Both overlapping borders in that cell
        /// get the highlight brush and every other border is reset.
        /// </summary>
        void widget_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int index = -1;

            // The index comes from the shared map, so clicking either the trend or the candle
            // chart selects the same cell.
            this._dic_chart_group_to_index.TryGetValue(sender as Widget ,out index);

            if (index >= 0)
            {
                // Clicking the already highlighted cell changes nothing.
                if (index != cur_sel_index)
                {
                    // Matches borders by their child's cell index, so both borders in the clicked
                    // cell are highlighted. Example: clicking cell 3 highlights both of cell 3's
                    // borders and resets the other six.
                    foreach (var child in gird.Children)
                    {
                        if (child is Border)
                        {
                            var border = child as Border;

                            int groupIndex = -1;
                            this._dic_chart_group_to_index.TryGetValue(border.Child as Widget, out groupIndex);

                            if (groupIndex == index)
                            {
                                border.SetBorderBrushKey("PalleteBrush.9");
                            }
                            else
                            {
                                border.SetBorderBrushKey("Brush.Border"); ;
                            }
                        }
                    }

                    // Stored after repainting, so the next click on this cell is skipped.
                    cur_sel_index = index;
                }
            }
        }
    }
}
