/*
 * Lists the fields of one moduleinfo as rows under a title bar with edit and delete buttons, and
 * fills each row's value from a timed quote subscription for the current security. init_from_local
 * rebuilds the rows and new_array. StartDataFeed subscribes for the IwencaiField entries, and
 * update_data writes the formatted pushed values into the matching rows. The feed is started and
 * stopped by visibility changes, by valid security changes and by the main window's state changes.
 * When the pointer moves onto a row whose field has a trace source, a 300 ms timer loads a page
 * into a popup browser above that row's value, and the popup opens once the document completes.
 */
using Weldalio.Core;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    public class DiyPageModule : UserControl, ISecuritySettable, IGroupable
	{
		/// <summary>
		/// GetFieldList reads its fields on every feed start. init_from_local does not replace it.
		/// </summary>
		public moduleinfo PageInfo = null;

		private Security _security = Security.bad_value;
		/// <summary>
		/// One panel per field, in field order. update_data searches this list to place pushed
		/// values.
		/// </summary>
		private List<DiyItemPanel> DiyItemPanleList = new List<DiyItemPanel>();
		/// <summary>
		/// Holds the row panels. The constructor gives it MaxCount auto-height rows; WPF places a
		/// panel whose row index is beyond them in the last row.
		/// </summary>
		private Grid AddGrid = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch };
		private Weldalio.Sdk.Controls.ShowTipTextBlock tabname_block = new Weldalio.Sdk.Controls.ShowTipTextBlock() {
			Margin = new Thickness(8, 0, 0, 0),
            Width=100
		};
		/// <summary>
		/// Copy of the module's fields in order, rebuilt by init_from_local. While it is null,
		/// GetFieldList returns an empty list.
		/// </summary>
		public RelatedQuotationDefinition[] new_array = null;
		public readonly bool isCustom;
        RoutedEventHandler DeleteHandler;
        RoutedEventHandler EditHandler;
		public string tabheader = string.Empty;
		#region public WidgetGroup CastGroup
		protected WidgetGroup _cast_group = WidgetGroups.Standalone;
		public WidgetGroup CastGroup { get { return _cast_group; } set { _cast_group = value; } }
		#endregion
        /// <summary>
        /// Number of rows created in AddGrid. init_from_local does not check it when adding panels.
        /// </summary>
        private int MaxCount = 30;
        Button BtnEdit;
        Button BtnDele;

		#region public Security security
		/// <summary>
		/// A bad value is ignored and the current security is kept. A valid value restarts the feed
		/// when at least one row exists, though StartDataFeed still returns early while the module
		/// is hidden.
		/// </summary>
		public Security security
		{
		    get
		    {
		        return _security;
		    }
		    set
		    {
		        if (value.IsBad) return;
		        _security = value;
		        if (DiyItemPanleList.Count>0)
		        {
                    StartDataFeed();
		        }
		    }
		}
		#endregion

        /// <summary>
        /// Stays null until the first hover, when create_pop_broser_control creates it.
        /// </summary>
        Popup source_popup = null;
        //新增溯源图
        WencaiSourceChart _SocureChart;
        /// <summary>
        /// Row last handled by the hover logic, so moving the pointer within one row does not
        /// restart the popup. It is cleared when the pointer is over no row.
        /// </summary>
        DiyItemPanel pre_item_panel = null;
        /// <summary>
        /// The security is stored directly instead of through the setter, and init_from_local runs
        /// without statrtfeed, so the constructor itself starts no feed. A panel's row is set on
        /// the panel, so creating AddGrid's rows after init_from_local still places the rows
        /// correctly.
        /// </summary>
        public DiyPageModule( moduleinfo info, Security sec,RoutedEventHandler edithandler,RoutedEventHandler delehandler)
        {
            PageInfo = info;
            this.init_from_local(info);
            tabname_block.Text = info.ModuleName;
            tabheader = info.ModuleName;
            this.DeleteHandler = delehandler;
            this.EditHandler = edithandler;
            this._security = sec;
            deleimage.Width = 15;
            deleimage.Height = 15;
            editimage.Width = 15;
            editimage.Height = 15;
            this.SetBackgroundKey("Brush.Module");
            this.SetForegroundKey("Brush.Text");
            for (int i = 0; i < MaxCount; i++)
            {
                var row_d = new RowDefinition() { Height = GridLength.Auto };
                AddGrid.RowDefinitions.Add(row_d);
            }
            add_scroll_viewer.Content = AddGrid;
            DockPanel dockpanel = new DockPanel() { LastChildFill = false };

            BtnEdit = new Button() { Content = editimage, BorderThickness = new Thickness(0), ToolTip = "编辑", Margin = new Thickness(0, 0, 5, 0), Visibility = Visibility.Hidden ,MaxHeight=20};
            BtnDele = new Button() { Content = deleimage, BorderThickness = new Thickness(0), ToolTip = "删除", Margin = new Thickness(0, 0, 3, 0), Visibility = Visibility.Hidden, MaxHeight = 20 };
            BtnEdit.SetBackgroundKey("Brush.Module");
            BtnDele.SetBackgroundKey("Brush.Module");
            DockPanel.SetDock(tabname_block, Dock.Left);
            DockPanel.SetDock(BtnEdit, Dock.Right);
            DockPanel.SetDock(BtnDele, Dock.Right);
            dockpanel.Children.Add(tabname_block);
            dockpanel.Children.Add(BtnDele);
            dockpanel.Children.Add(BtnEdit);

            Rectangle line = new Rectangle{ VerticalAlignment = VerticalAlignment.Top
            , Height = 2,Margin=new Thickness(0)
            , Stretch=Stretch.Fill };
            line.SetResourceReference(Shape.StrokeProperty, "Brush.DataGridLine");
            DockPanel MainDoc = new DockPanel();
            DockPanel.SetDock(line, Dock.Top);
            DockPanel.SetDock(dockpanel, Dock.Top);
            DockPanel.SetDock(add_scroll_viewer, Dock.Top);
            // Children are docked in the order they are added: the title bar at the top, the
            // separator line under it, then the scroll viewer.
            MainDoc.Children.Add(dockpanel);
            MainDoc.Children.Add(line);
            MainDoc.Children.Add(add_scroll_viewer);
            //添加模块管理按钮添加点击事件
            BtnDele.Click += delegate (object sender, RoutedEventArgs e)
            {
                if (DeleteHandler!=null) DeleteHandler(this,e);
            };
            BtnEdit.Click += delegate(object sender, RoutedEventArgs e)
            {
                if (EditHandler != null) EditHandler(this, e);
            };
            // MainDoc's height follows the module's actual height on load and on every resize,
            // which keeps the scroll viewer within the module.
            this.Loaded += delegate(object sender,RoutedEventArgs e)
            {
                MainDoc.Height = this.ActualHeight;
            };
            this.SizeChanged += delegate(object sender, SizeChangedEventArgs e)
            {
                MainDoc.Height = this.ActualHeight;
            };
            // Visibility drives the feed: becoming visible starts it and becoming hidden cancels
            // it.
            this.IsVisibleChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
            {
                if ((bool)e.NewValue)
                {
                    StartDataFeed();
                }
                else if (!(bool)e.NewValue)
                {
                    StopDataFeed();
                }
            };

            // Minimizing the main window stops polling and restoring it restarts polling. This
            // handler is attached to the main window only while this panel is loaded.
            EventHandler main_window_state_handler = delegate(object sender, EventArgs e)
            {
                if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    StopDataFeed();
                }
                else
                {
                    StartDataFeed();
                }
            };
            //添加编辑按钮事件
            this.MouseEnter += delegate(object sender,MouseEventArgs e)
            {
                BtnEdit.Visibility = Visibility.Visible;
                BtnDele.Visibility = Visibility.Visible;
            };
            this.MouseLeave += delegate(object sender, MouseEventArgs e)
            {
                BtnEdit.Visibility = Visibility.Hidden;
                BtnDele.Visibility = Visibility.Hidden;
            };
            this.Content = MainDoc;
            AddGrid.PreviewMouseMove += new MouseEventHandler(PreviewMouseMoveeEvent);
            // Each handler is removed before it is added, so a module loaded more than once stays
            // subscribed only once. Removing a new delegate built over SetWindowRect works because
            // delegates compare equal by target and method.
            this.Loaded += delegate(object sender, RoutedEventArgs e)
            {
                Application.Current.MainWindow.StateChanged -= main_window_state_handler;
                Application.Current.MainWindow.StateChanged += main_window_state_handler;
                command_delegate_class.SetSourcePopWindowRect -= new set_source_pop_window_rect(SetWindowRect);
                command_delegate_class.SetSourcePopWindowRect += new set_source_pop_window_rect(SetWindowRect);
            };
            // Unloading detaches both handlers, so a removed module no longer reacts to window
            // state changes or popup size requests.
            this.Unloaded += delegate(object sender, RoutedEventArgs e)
            {
                Application.Current.MainWindow.StateChanged -= main_window_state_handler;
                command_delegate_class.SetSourcePopWindowRect -= new set_source_pop_window_rect(SetWindowRect);
            };
        }

        /// <summary>
        /// Hit-tests AddGrid under the pointer and finds the enclosing row. Outside any row, it
        /// closes an existing popup and forgets the last row; on the same row as last time, it does
        /// nothing. Otherwise it looks up the owning WeldalioWindow until one is found, then passes
        /// the new row to handle_source_pop.
        /// </summary>
        private void PreviewMouseMoveeEvent(object o, MouseEventArgs e)
        {
            Point p = e.GetPosition(AddGrid);
            IInputElement elem = AddGrid.InputHitTest(p);
            if (elem != null)
            {
                var item_panel = Helpers.get_nearest_parent_with_type<DiyItemPanel>(elem as DependencyObject);
                if (item_panel == null)
                {
                    if (source_popup!=null)
                    {
                        source_popup_timer.Stop();
                        source_popup.IsOpen = false;
                    }
                    pre_item_panel = null;
                    return;
                }
                if (item_panel==pre_item_panel) return;
                if (window == null)
                {
                    window = Helpers.get_nearest_parent_with_type<WeldalioWindow>(AddGrid);
                    // The window is found once, so its press handler is attached once, here.
                    if (window != null)
                        window.PreviewMouseDown += new MouseButtonEventHandler(Window_PreviewMouseDown);
                }
                if (window == null) return;
                // While the window is inactive and the popup is closed, the hover is skipped.
                // pre_item_panel is left unchanged, so the same row is tried again on the next
                // move.
                if (this.source_popup != null && !window.IsActive &&!this.source_popup.IsOpen) return; 
                pre_item_panel = item_panel;
                handle_source_pop(item_panel);
            }
        }

        //隐藏popwindow
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press in the window closes the popup and stops a pending load.
            if (source_popup.IsOpen)
            {
                source_popup_timer.Stop();
                source_popup.IsOpen = false;
            }
            
        }

        //设置popwindow区域大小 
        private void SetWindowRect(String wid, String heig)
        {
            if (wid.Length == 0 || heig.Length == 0 || source_popup == null) return;
            try
            {
                double wid_int = Convert.ToDouble(wid);
                double heig_int = Convert.ToDouble(heig);
                source_popup.Width = wid_int;
                source_popup.Height = heig_int;
            }
            catch (System.Exception)
            {
                source_popup.Width = 414;
                source_popup.Height = 328;
            }

        }
		/// <summary>
		/// Its interval and Tick handler are set in create_pop_broser_control. A tick loads the
		/// page only if the hovered row is still under the pointer.
		/// </summary>
		private DispatcherTimer source_popup_timer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        WeldalioWindow window = null;
        /// <summary>
        /// Creates the popup on first use. A row whose field is not an IwencaiField, or lacks
        /// tracesource_flag, closes the popup and stops the timer. Otherwise it records the field
        /// name, builds source_url from the security code, the field's index_name and timestamp, a
        /// market code and a skin name, closes the popup, anchors it above the row's value text and
        /// restarts the timer.
        /// </summary>
        private void handle_source_pop(DiyItemPanel item_panel)
        {
            if (item_panel == null) return;
            IwencaiField target_field = item_panel.definition.related_obj as IwencaiField;
            if (this.source_popup == null)
            {
                this.create_pop_broser_control();
            }
            if (target_field == null || !target_field.tracesource_flag)
            {
                source_popup_timer.Stop();
                source_popup.IsOpen = false;
                return;
            }
            else
            {
                hover_field = target_field.DisplayName;
            }
            // A market outside the four groups leaves this empty, so the market segment of the URL
            // is empty.
            string market = string.Empty;
            //判断股票或指数的市场
            if (security.market.IsOneOf(new Market[] { Markets.ShanghaiStockA, Markets.ShanghaiRisk }))
            {
                market = "17";
            }
            else if (security.market.IsOneOf(new Market[] { Markets.ShenzhenStockA }))
            {
                market = "33";
            }
            else if (security.market.IsOneOf(new Market[] { Markets.UsaNyse, Markets.UsaAmes }))
            {
                market = "168";
            }
            else if (security.market.IsOneOf(new Market[] { Markets.UsaNasdaqQ, Markets.UsaNasdaqS } ))
            {
                market = "184";
            }
            // An empty theme name, or one of the two named themes, selects the dark skin name; any
            // other theme selects the light one.
            string skinname = string.Empty;
            //判断皮肤风格 远航深灰/怀旧经典 深色风格   其他 白色风格
            if (Theme.LastThemeName.Equals("远航深灰") || Theme.LastThemeName.Equals("怀旧经典") || Theme.LastThemeName.Length == 0)
            {
                skinname = "深色风格";
            }
            else
            {
                skinname = "白色风格";
            }
            this.source_url = string.Format("http://trace.example/trace/stock/index/code/{0}/indexname/{1}/timestamp/{2}/market/{3}/skinname/{4}/"
                , this.security.code.ToString(), target_field.index_name, target_field.timestamp, market,skinname);
            // The popup stays closed during loading, and DocumentCompletedEvent opens it.
            source_popup_timer.Stop();
            this.source_popup.IsOpen = false;
            this.source_popup.PlacementTarget = item_panel.datablock;
            this.source_popup.Placement = PlacementMode.Top;
            source_popup_timer.Start();
        }

        /// <summary>
        /// Clears the rows and the panel list, then adds one row per field and copies the fields
        /// into new_array in the same order; an empty field list leaves both empty. With statrtfeed
        /// true, the feed is restarted after the rows exist, so pushed values have panels to land
        /// in.
        /// </summary>
        public void init_from_local(moduleinfo info, bool statrtfeed = false)
        {
            this.AddGrid.Children.Clear();
            this.DiyItemPanleList.Clear();
            this.new_array = new RelatedQuotationDefinition[info.fields.Count];
            int index = 0;
            foreach (var item in info.fields)
            {
               add_grid_row(AddGrid, item);
               this.new_array[index] = item;
               index++;
            }
            if (statrtfeed)
            {
                StartDataFeed();
            }
            add_scroll_viewer.ScrollToEnd();
            this.tabname_block.Text = info.ModuleName;
        }

        /// <summary>
        /// No handler is passed, so each row shows its value text instead of the removal icon.
        /// </summary>
        private void add_grid_row(Grid grid,RelatedQuotationDefinition item)
        {
            DiyItemPanel itempanel = new DiyItemPanel(grid, item, null) ;
            grid.Children.Add(itempanel);
            this.DiyItemPanleList.Add(itempanel);
        }

        /// <summary>
        /// Called from handle_source_pop only while source_popup is null. It also wires the 300 ms
        /// timer tick and the app-window-active command. The popup starts at 412 by 328.
        /// </summary>
        private void create_pop_broser_control()
        {
            source_popup = new Popup();
            this.pop_browser_control = new WebIntegration.WebControl(null) { IsSourceWeb=true};
            pop_browser_control._webbrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(DocumentCompletedEvent);
            source_popup.Child = pop_browser_control;
            this.source_popup.Width = 412;
            this.source_popup.Height = 328;
            this.source_popup_timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            this.source_popup_timer.Tick += new EventHandler(SourcePopTimerTickEvent);
            ConsoleCommands.app_window_active_command.command_binding.Executed += new ExecutedRoutedEventHandler(command_bindingEvent);
        }

        /// <summary>
        /// Running the app-window-active command closes an open popup and stops a pending load.
        /// </summary>
        private void command_bindingEvent(object sender, ExecutedRoutedEventArgs e)
        {
            if (source_popup.IsOpen)
            {
                source_popup_timer.Stop();
                source_popup.IsOpen = false;
            }
        }

        /// <summary>
        /// If no row is recorded, or that row is no longer under the pointer, the tick returns and
        /// the timer keeps ticking. Otherwise it navigates to source_url and stops the timer.
        /// </summary>
        private void SourcePopTimerTickEvent(object sender, EventArgs e)
        {
            if (pre_item_panel==null || !this.pre_item_panel.IsMouseOver) 
            {
                return;
            }
            this.pop_browser_control._webbrowser.Navigate(source_url);
            source_popup_timer.Stop();
            
        }

        String hover_field = String.Empty;
        string source_url = String.Empty;
        /// <summary>
        /// Only a completed real document opens the popup; about:blank completions are ignored.
        /// When a field name has been recorded, a page action naming that field is also reported.
        /// </summary>
        private void DocumentCompletedEvent(object o, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            if (pop_browser_control._webbrowser.Url.AbsoluteUri.Equals("about:blank")) return;
            source_popup.IsOpen = true;
            if (hover_field.Length > 0)
            {
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.extra, BratenorBurying.action, new string[]{"表头项溯源",hover_field
                ,"表头项"});
            }
        }
		#region public bool is_can_drag = true
		public readonly bool is_can_drag = true;
		#endregion

        Subscriptor IwncaiScriptorTimer;
        private WeldalioIcon editimage = new WeldalioIcon("DrawingGroup.Edit");
        private WeldalioIcon deleimage = new WeldalioIcon("DrawingGroup.Delete");
        /// <summary>
        /// Push period of the timed subscription, in milliseconds: 7000 means every 7 seconds.
        /// </summary>
        private int interval = 7000;
        ScrollViewer add_scroll_viewer = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        ,HorizontalScrollBarVisibility=ScrollBarVisibility.Hidden,
        HorizontalAlignment = HorizontalAlignment.Stretch,
        Margin=new Thickness(0,5,0,0),BorderBrush=(Brush)Brushes.Red
        };
        WebControl pop_browser_control;

        /// <summary>
        /// Returns the IwencaiField of each PageInfo field that has one, in field order, and skips
        /// the other fields. new_array acts only as a guard here.
        /// </summary>
        private List<Field> GetFieldList()
        {
            var field_list = new List<Field>();
            if (new_array == null) return field_list;
            foreach (var item in PageInfo.fields)
            {
                if (item.related_obj != null && item.related_obj is IwencaiField)
                {
                    field_list.Add((Field)(item.related_obj as IwencaiField));
                }
            }
            return field_list;
        }

        /// <summary>
        /// Cancels any current subscription first. It then subscribes only for a valid security,
        /// while the module is visible and has at least one field. Pushes are handled on the UI
        /// thread, and each replied security's values are passed to update_data.
        /// </summary>
        void StartDataFeed()
	    {
            StopDataFeed();
            if (security.IsBad || !IsVisible) return;
			var field_list = this.GetFieldList();
			if (field_list.Count <= 0) return;
            var _RealtimeRequestArgs = new Quotes.RealtimeRequestArgs(security, field_list);
	        var subscription = new Quotes.TimingRequestSubscriptionArgs("自定义盘口", _RealtimeRequestArgs, interval);
			IwncaiScriptorTimer = DataService.Current.Provider.SendSubscription(subscription);
			IwncaiScriptorTimer.SetPushHandlerByUiThread(new subscribe_push_handler((sender, args) =>
			{
				var pushData = args as Quotes.TimingRequestPushData;
			    var realtimeReplyData = pushData.request_ReplyData as Quotes.RealtimeReplyData;
	            foreach (var item in realtimeReplyData.data)
	            {
	                Security replied_security = item.Key;
	                update_data(replied_security, item.Value);
	            }
	        }));
	    }

        /// <summary>
        /// Replies for a security other than the current one are ignored. For each pushed field, it
        /// finds the first row whose IwencaiField equals it, formats the value and appends that
        /// field's unit: a value formatted as 12.5 with unit % shows 12.5%. Fields with no matching
        /// row are skipped.
        /// </summary>
        void update_data(Security replied_security, Dictionary<Field, FieldValue> fields_data)
        {
            if (!replied_security.Equals(this.security)) return;
            foreach (var item in fields_data)
            {
                var target_item = DiyItemPanleList.Find(delegate(DiyItemPanel item1)
                {
                    IwencaiField item_field = item1.definition.related_obj as IwencaiField;
                    return item_field != null && item_field.Equals(item.Key);
                });
                if (target_item != null)
                {
                    string text = FieldTextConverter.Convert(item.Value.datatype, item.Value, null);  
                    target_item.datablock.Text = text + ((target_item.definition.related_obj as IwencaiField).unit);
                }
            }
        }

	    /// <summary>
	    /// Cancels the current subscription if one has been made. The field still refers to it
	    /// afterwards, so a later call cancels it again.
	    /// </summary>
	    void StopDataFeed()
	    {
            if (IwncaiScriptorTimer!=null)
            {
                IwncaiScriptorTimer.Cancel();
            }
	    }
	}
}
