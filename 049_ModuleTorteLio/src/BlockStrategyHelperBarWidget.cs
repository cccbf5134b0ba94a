/*
 * Shows strategy blocks as StrategyItem rows in a scrollable StackPanel, with a dashed "new block"
 * label below, and keeps the search and result controls found under ParentLayout in step with the
 * row the user checks. The first StartDataFeed call builds the rows from BlockStockManager and
 * checks the first one. Later calls only act on a pending query passed in through
 * SetNewStrategyBtnMsg. Four fields carry the shared state. ModifyingStrategy is the row being
 * created or edited, CheckingItem is the checked row, PreckingItem is the row checked before it,
 * and ReCommandStragy is the recommend row. Save, Cancel, Edit and the row events all read and
 * reset these fields. A 30-second timer refreshes rise percentages, a 10-minute timer refreshes
 * the checked row's securities, and a one-second one-shot timer selects a row by query after a
 * reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Interactivity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Threading;
using Weldalio.UI.Controls;
using Theme = Weldalio.UI.Theme;
using NotifyType = Weldalio.Sdk.NotifyType;

namespace Module.TorteLio
{
    /// <summary>
    /// Every handler here runs on the UI thread: the timers are DispatcherTimers, which raise Tick
    /// on the dispatcher, and the rest are WPF input, layout and theme events.
    /// </summary>
    internal class BlockStrategyHelperBarWidget : Widget, ISaveBlockSettable, IBlockStrategySecuritiesSettable, INewStrategySettable,
										  ISetPoolType, IWeekEventListenerNode, IStrategyItemInterface

    {
        /// <summary>
        /// Attached to MainPanel in CreateDefaultLayout. The negative-pool branch of
        /// CurrentPoolType dereferences it, so that setter expects the layout to exist already.
        /// </summary>
        private BlockStrategyDrag BSDrag;
        /// <summary>
        /// Holds the first tag made by the NegativeVsStrategyFilter branch of CurrentPoolType.
        /// Local variables named item in other methods hide it.
        /// </summary>
        private Weldalio.Sdk.Controls.WeldalioTopTag item;
        private StackPanel MainPanel;
		/// <summary>
		/// Stays false until StartDataFeed has built the rows once. set_query_check sets it back to
		/// false to make the next StartDataFeed rebuild them from BlockStockManager.
		/// </summary>
		private bool isFirstLoaded = false;
		/// <summary>
		/// Clickable label that acts as the new-block button. Its content is button_grid, which
		/// layers the tip text under the dashed rectangle shap.
		/// </summary>
		private Label NewStrategy;
		///<summary>
        ///条件选股想参考策略
        ///</summary>
        private StrategyItem ReCommandStragy;
		/// <summary>
		/// Set to null whenever no block is being created or edited. OnItemCheckMode compares the
		/// checked row against it to decide between EditMode and Normal.
		/// </summary>
		public StrategyItem ModifyingStrategy;
        /// <summary>
        /// Target of the securities timer, Save, Cancel and Edit. OnItemChecked and QuetionSave
        /// move it when the selection changes.
        /// </summary>
        public StrategyItem CheckingItem;
        /// <summary>
        /// Updated only when the checked row actually changes, so it can be re-checked when the
        /// current row is removed or a new block is cancelled.
        /// </summary>
        public StrategyItem PreckingItem;
        /// <summary>
        /// Pending query set through SetNewStrategyBtnMsg. StartDataFeed turns it into a new row
        /// and then empties it, so each value is used at most once.
        /// </summary>
        private string AddNewStrategy = String.Empty;
        private Grid button_grid = new Grid();
        private Rectangle shap = new Rectangle();
        /// <summary>
        /// The Tick handler is added in StartDataFeed and removed in StopDataFeed, so paired start
        /// and stop calls leave one handler attached.
        /// </summary>
        private DispatcherTimer request_timer = new DispatcherTimer();
        /// <summary>
        /// Its Tick handler is attached once, in CreateDefaultLayout, and is never detached. Start
        /// and stop only pause it.
        /// </summary>
        private DispatcherTimer securities_timer = new DispatcherTimer();
        private ScrollViewer scrollview = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        private StackPanel StrategyPanel = new StackPanel();
        private DispatcherTimer temp_request_timer = new DispatcherTimer();
        /// <summary>
        /// Kept so delay_set_check can detach the previous query's handler before it adds the next
        /// one.
        /// </summary>
        private EventHandler temp_request_handler;
        private string RecommandIwencaiQuery = "九转序列结构"; //形态选股推荐问财
        /// <summary>
        /// Always the most recent tag built by MakeNegativeStockPoolItem. The lambdas there read
        /// this field when they run, not when they are created, so after two calls they act on the
        /// second tag.
        /// </summary>
        private Weldalio.Sdk.Controls.WeldalioTopTag PoolItem;
        private static Thickness strategy_thicknetss = new Thickness(10, 10, 10, 0);
        /// <summary>
        /// Rows and the new button are created 6 px taller than this, at 54 px. The pool tags use
        /// the bare 48 px.
        /// </summary>
        private static double strategy_height = 48;
        /// <summary>
        /// Public field behind CurrentPoolType. Writing the field directly skips the setter's
        /// negative-pool side effects.
        /// </summary>
        public PoolType _CurrentPoolType = PoolType.StrategyFilterBoard;
        
        public BlockStrategyHelperBarWidget(ViewableModule parent_module)
            : base(parent_module)
        {
        }
        /// <summary>
        /// Builds MainPanel top to bottom: the scroll view holding StrategyPanel, then the
        /// new-block label. It also sets the timer intervals and registers for theme changes. If
        /// any step throws, the catch swallows it and returns the layout as far as it was built.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();
            try
            {
                MainPanel = new StackPanel();
                BSDrag = new BlockStrategyDrag(this);
                NewStrategy = new Label()
                {
                    Height = strategy_height + 6,
                    Padding = new Thickness(0),
                    Content = button_grid,
                    Margin = strategy_thicknetss,
                };
                BSDrag.Attach(MainPanel);
                scrollview.Margin = new Thickness(0, 1, 0, 0);
                scrollview.Content = StrategyPanel;
				try {MainPanel.Children.Add(scrollview); } catch { }
				TextBlock tip_block = new TextBlock() { Text = " + 新建策略板块" };
				try {button_grid.Children.Add(tip_block); } catch { }
				// The dash pattern is 4 units drawn, then 2 units gapped, repeated.
				shap.StrokeDashArray =new DoubleCollection() ;
				shap.StrokeDashArray.Add(4);
				shap.StrokeDashArray.Add(2);
				shap.StrokeDashArray.Add(4);
				shap.StrokeDashArray.Add(2);
                shap.StrokeThickness = 1;
                shap.Stroke = Theme.ResourceBrush("Brush.ContainerBorder");
                shap.HorizontalAlignment = HorizontalAlignment.Center;
                shap.VerticalAlignment = VerticalAlignment.Top;
                tip_block.HorizontalAlignment = HorizontalAlignment.Center;
                tip_block.VerticalAlignment = VerticalAlignment.Center;
				try {button_grid.Children.Add(shap); } catch { }
				NewStrategy.BorderThickness = new Thickness(0);
                NewStrategy.SetValue(Border.CornerRadiusProperty, new CornerRadius(4.0));
                NewStrategy.SetBackgroundKey("Brush.Transparent");
                // Theme changes arrive in ForwardWeakEvent, which re-applies the brushes that are
                // assigned here by value.
                ThemeColorEventMananger.AddListener(Theme.current, this);
                NewStrategy.MouseEnter += (sender, e) => NewStrategy.SetBackgroundKey("Item.MouseOver.Background");
                NewStrategy.MouseLeave += (sender, e) => NewStrategy.SetBackgroundKey("Brush.Transparent");
                NewStrategy.SetForegroundKey("Brush.ImageBlue");
				try {MainPanel.Children.Add(NewStrategy); } catch { }
                layout.Content = MainPanel;
                // Reserves 120 px below the list for the new-block button. For example, a layout
                // 600 px tall caps the scroll view at 480 px. Math.Max keeps the cap at 0 when the
                // layout is shorter than 120 px.
                layout.SizeChanged += (sender, e) =>
                {
                    if (e.NewSize.Height > 0)
                        scrollview.MaxHeight = Math.Max(0, e.NewSize.Height - 120);
                };
                // Resizes the dashed rectangle and its grid to match the label, so the dashed
                // outline always frames the whole button.
                NewStrategy.SizeChanged += (sender, e) =>
                {
                    if (e.NewSize.Height > 0)
                    {
                        shap.Height = e.NewSize.Height;
                        shap.Width = e.NewSize.Width;
                        button_grid.Height = e.NewSize.Height;
                        button_grid.Width = Math.Max(0, e.NewSize.Width);
                    }
                };
                NewStrategy.MouseDown += OnHandleNewStrategy;
                // TimeSpan(hours, minutes, seconds), so this is 30 seconds and the next line is 10
                // minutes.
                request_timer.Interval = new TimeSpan(0, 0, 30);
                securities_timer.Interval = new TimeSpan(0, 10, 0);
                securities_timer.Tick += OnSecuritiesHandleTimer;
                this.IsVisibleChanged += BlockStrategyHelperBarWidget_IsVisibleChanged ;
            }
            catch (Exception e)
            {
            }
            return layout;
        }
        void BlockStrategyHelperBarWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
        public override void MarketChanged(string market)
        {
        }
        /// <summary>
        /// Raised by a row's RemoveChanged. It first drops the removed row from the shared fields.
        /// If the removed row was checked, it re-checks PreckingItem when that row is visible, and
        /// otherwise sets isChecked on each visible row in panel order. If no stored blocks remain
        /// and no recommend or new row is showing, it resets the search controls to Normal and the
        /// results to NoStrategy.
        /// </summary>
        public void RemoveItem(StrategyItem item)
        {
            if (item == ModifyingStrategy)
            {
                ModifyingStrategy = null;
            }
            if (item == ReCommandStragy)
            {
                AdornerHelper.SetIsShowAdorner(ReCommandStragy, false);
                // Stores "false" under the show_recomment_strategy key so the removal persists,
                // the same as saving the recommend row does.
                personal_center.instance.SetValue("function_set/information/show_recomment_strategy", "false", true);
            }
            if (item.isChecked == true)
            {
                CheckingItem = null;
                if ((PreckingItem != null) && (PreckingItem.IsVisible))
                {
                    PreckingItem.isChecked = true;
                }
                else
                {
                    foreach (var i in StrategyPanel.Children)
                    {
                        if ((i is StrategyItem) && ((FrameworkElement)i).IsVisible)
                        {
                            (i as StrategyItem).isChecked = true;
                        }
                    }
                }
            }
            if (PreckingItem == item)
            {
                PreckingItem = null;
            }
            if (BlockStockManager.current.GetStragyBlockList().Count == 0)
            {
                if ((ReCommandStragy == null) || (!ReCommandStragy.IsVisible))
                {
                    if ((ModifyingStrategy == null) || (!ModifyingStrategy.IsVisible))
                    {
						
						var others = Helpers.find_logic_children<IBlockStrategySettable>(ParentLayout);
						foreach (var child in others) {
							child.mode = SearchControlMode.Normal;
						}
						var results = Helpers.find_logic_children<IResultSettable>(ParentLayout);
						foreach(var result in results)
                           result.GridResult = ResultType.NoStrategy;
					}
                }
            }
        }
        /// <summary>
        /// Refuses to open a new row once BlockStockManager already holds 20 blocks. It also
        /// refuses while an unsaved new row is still visible and in edit mode. Otherwise it offers
        /// to save the checked row, then appends a fresh row wired to the same handlers as the
        /// loaded rows, checks it and scrolls it into view.
        /// </summary>
        public void OnHandleNewStrategy(object o, EventArgs e)
        {
            if (BlockStockManager.current.GetStragyBlockList().Count >= 20)
            {
                NotifyBox notifybox = new NotifyBox();
                notifybox.Mode = NotifyType.Description;
                notifybox.MessageContent.Text = "策略板块最多20个，请先删除?";
                notifybox.LeftButton.Content = "了解";
                notifybox.RightButton.Visibility = Visibility.Collapsed;
                WeldalioIcon image = new WeldalioIcon("DrawingGroup.About");
                notifybox.ImageLabel.Content = image;
				var NotifyWindow = notifybox.MakeNotifyWindow(notifybox, 310, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "提示");
				// ShowDialog blocks until the user closes the notice, then the method returns
				// without creating a row.
				bool flag =  (bool)NotifyWindow.ShowDialog();
                return;
            }
            if (ModifyingStrategy != null)
            {
                if (ModifyingStrategy.Visibility == Visibility.Visible)
                {
                    if (ModifyingStrategy.block.IsBad && ModifyingStrategy.isEdit)
                    {
                        QuetionComplete();
                        return;
                    }
                }
            }
            // Runs before ModifyingStrategy is replaced, so the row passed in is the previous one.
            // QuetionSave only prompts when the checked row is visible and being edited.
            QuetionSave(ModifyingStrategy);
            ModifyingStrategy = new StrategyItem(ParentModule) { Height = strategy_height + 6, Margin = strategy_thicknetss };
            ModifyingStrategy.PreviewMouseDown += OnPreviewMouseDown;
            ModifyingStrategy.RemoveChanged += RemoveItem;
            ModifyingStrategy.button.Checked += OnItemChecked;
            ModifyingStrategy.button.Checked += OnItemCheckMode;
            ModifyingStrategy.isTipping = true;
            ModifyingStrategy.isNew = true;
            StrategyPanel.Children.Add(ModifyingStrategy);
            ModifyingStrategy.isChecked = true;
            CheckingItem = ModifyingStrategy;
            scrollview.ScrollToEnd();
            // Reports the click to WeldalioBratenor tracking. Only this user-triggered path does
            // so.
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Button, new string[] {"新建策略板块", "策略板块"});
        }
        /// <summary>
        /// Repeats the two refusal checks of OnHandleNewStrategy without showing any dialog.
        /// StartDataFeed uses it to learn in advance whether that call will really replace
        /// ModifyingStrategy.
        /// </summary>
        public bool IsCanAddAddNewStrategy()
        {
            if (BlockStockManager.current.GetStragyBlockList().Count >= 20) return false;
            if (ModifyingStrategy != null)
            {
                if (ModifyingStrategy.Visibility == Visibility.Visible)
                {
                    if (ModifyingStrategy.block.IsBad && ModifyingStrategy.isEdit)
                        return false;
                }
            }
            return true;
        }
		/// <summary>
		/// On the first call it builds the rows. On every later call it only consumes the pending
		/// AddNewStrategy query.
		/// </summary>
		public override void StartDataFeed(){
			 request_timer.Tick += OnHandleTimer;
			 request_timer.Start();
            securities_timer.Start();
			if(isFirstLoaded == true){
				if(!string.IsNullOrEmpty(AddNewStrategy))
				{
					// The flag is read before the call because OnHandleNewStrategy replaces
					// ModifyingStrategy only when it passes its checks. When the flag is false,
					// the existing row keeps its own query.
					var flag = IsCanAddAddNewStrategy();
					OnHandleNewStrategy(this,new EventArgs());
					if(flag == true)
					{
						ModifyingStrategy.IwencaiQuery = AddNewStrategy;
					}
					AddNewStrategy = string.Empty;
				}
			}else{
		    isFirstLoaded = true;
            var channel_i = personal_center.instance.GetValue("function_set/information/show_recomment_strategy");
            var items = BlockStockManager.current.GetStragyBlockList();
            // Rows are built only in StrategyFilterBoard mode. In any other pool type the panel
            // starts empty apart from the tags the setter adds.
            if (CurrentPoolType == PoolType.StrategyFilterBoard)
            {
                if (items.Count > 0)
                {
                    int index = 0;
                    foreach (var i in items)
                    {
                        // 替换，问财不识别,
						StrategyItem item = new StrategyItem(ParentModule) { Height = strategy_height + 6, Margin = strategy_thicknetss };
						item.PreviewMouseDown += OnPreviewMouseDown;
                        item.RemoveChanged += RemoveItem;
                        item.button.Checked += OnItemChecked;
                        // Writes back into the list entry as well as the row. For example, a
                        // stored condition "a,b" becomes "a，b" with a full-width comma.
                        i.xn = i.xn.Replace(',', '，');
                        item.IwencaiQuery = i.xn;
						item.button.Checked += OnItemCheckMode;
                        item.block = new Weldalio.Core.Block(i.id, i.name);
                        item.securities = BlockStockManager.current.GetBlockSecurities(i.id);
                        StrategyPanel.Children.Add(item);
                        // Only the first block starts checked. With three stored blocks, the first
                        // becomes CheckingItem and the other two stay unchecked.
                        if (index == 0)
                        {
                            item.button.IsChecked = true;
                            CheckingItem = item;
                        }
                        index++;      
                    }
                }
                // Unlike RemoveItem, this path only sets results to NoStrategy and leaves the
                // search control modes as they are.
                if (items.Count == 0)
                {
                    if ((ReCommandStragy == null) || (!ReCommandStragy.IsVisible))
                    {
                        if ((ModifyingStrategy == null) || (!ModifyingStrategy.IsVisible))
                        {
							var results = Helpers.find_logic_children<IResultSettable>(ParentLayout);
							foreach(var result in results)
                            	result.GridResult = ResultType.NoStrategy;
						}
                    }
                }
				if(!string.IsNullOrEmpty(AddNewStrategy))
                {
                    var flag = IsCanAddAddNewStrategy();
                    OnHandleNewStrategy(this,new EventArgs());
                    if(flag == true)
                    {
                       ModifyingStrategy.IwencaiQuery = AddNewStrategy;
                    }
                    AddNewStrategy = string.Empty;
                }
            }
			}
		}
        /// <summary>
        /// Modal notice that a new block must be finished first. It changes no state.
        /// </summary>
        public void QuetionComplete()
        {
            NotifyBox notifybox = new NotifyBox();
            notifybox.Mode = NotifyType.Description;
            notifybox.MessageContent.Text = "您正在新建一个策略板块，请先完成";
            notifybox.LeftButton.Content = "了解";
            notifybox.RightButton.Visibility = Visibility.Collapsed;
            WeldalioIcon image = new WeldalioIcon("DrawingGroup.About");
            notifybox.ImageLabel.Content = image;
            var NotifyWindow = notifybox.MakeNotifyWindow(notifybox, 310, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "提示");
            var flag = NotifyWindow.ShowDialog();          
        }
        /// <summary>
        /// Asks only when the checked row is visible and in edit mode. A new row with no query gets
        /// a one-button notice, and anything else gets a save or cancel choice. On a true result it
        /// saves the checked row. Otherwise it collapses a new row or reverts an existing one.
        /// Either way the checked row is unchecked, ModifyingStrategy is cleared, and the row
        /// passed in becomes checked and becomes CheckingItem.
        /// </summary>
        public void QuetionSave(StrategyItem strager)
        {
            if (CheckingItem != null)
            {
                if (CheckingItem.IsVisible == true)
                {
                    if (CheckingItem.isEdit)
                    {
                        NotifyBox notifybox = new NotifyBox();
                        notifybox.Mode = NotifyType.Description;
                        if (CheckingItem.block.IsBad && String.IsNullOrEmpty(CheckingItem.IwencaiQuery))
                        {
                            notifybox.MessageContent.Text = "将退出新建板块编辑模式?";
                            notifybox.LeftButton.Content = "了解";
                            notifybox.RightButton.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            notifybox.MessageContent.Text = "是否保存当前策略的执行结果?";
                            notifybox.MessageTitle.Visibility = Visibility.Collapsed;
                            notifybox.LeftButton.SetContentKey("Common.DialogSave");
                            notifybox.RightButton.SetContentKey("Common.DialogCancel");
                        }
                        WeldalioIcon image = new WeldalioIcon("DrawingGroup.About");
                        notifybox.ImageLabel.Content = image;
                        var NotifyWindow = notifybox.MakeNotifyWindow(notifybox, 310, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "提示");
                        var flag = NotifyWindow.ShowDialog();
                        if (flag.Value == true)
                        {
                            CheckingItem.isChecked = false;
                            CheckingItem.Save();
                            ModifyingStrategy = null;
                            strager.isChecked = true;
                            CheckingItem = strager;
                        }
                        else
                        {
                            // An IsBad block has not been stored yet, so hiding the row discards
                            // it. A stored block is reverted through Cancel instead.
                            if (CheckingItem.block.IsBad)
                            {
                                CheckingItem.Visibility = Visibility.Collapsed;
                                ModifyingStrategy = null;
                            }
                            else
                            {
                                CheckingItem.Cancel();
                            }
                            CheckingItem.isChecked = false;
                            ModifyingStrategy = null;
                            strager.isChecked = true;
                            CheckingItem = strager;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A preview event, so this runs before the row handles the click itself, and the save
        /// prompt appears before the selection changes.
        /// </summary>
        public void OnPreviewMouseDown(object o, MouseButtonEventArgs e)
        {
            var item = (o as StrategyItem);
            if (item != null)
            {
                Point clickpoint = e.GetPosition(item);
                var element = item.InputHitTest(clickpoint) as IInputElement;
                // Clicks within 25 px of the row's right edge on a Path or Border are let through
                // with no prompt. For a 200 px wide row, that is any X above 175.
                double max = item.ActualWidth - 25;
                if (element != null)
                {
                    if (clickpoint.X > max)
                    {
                        if (element is System.Windows.Shapes.Path) return;
                        if (element is Border) return;
                    }
                }
            }
            // Clicking the row that is already checked never prompts.
            if (item != CheckingItem)
            {
                QuetionSave(item);
            }
        }

        /// <summary>
        /// Detaches the same handlers that are attached when a row is created, so cleared rows no
        /// longer call back into this widget. The recommend row carries OnReCommandItemCheckMode
        /// instead of OnItemCheckMode. The shared row fields are left as they are.
        /// </summary>
        public void ClearItems()
        {
            foreach (var i in StrategyPanel.Children)
            {
                if (i is StrategyItem)
                {
                    StrategyItem item = i as StrategyItem;
                    item.button.Checked -= OnItemChecked;
                    item.RemoveChanged -= RemoveItem;
                    item.PreviewMouseDown -= OnPreviewMouseDown;
                    if (item == ReCommandStragy)
                        item.button.Checked -= OnReCommandItemCheckMode;
                    else
                        item.button.Checked -= OnItemCheckMode;
                }
            }
            StrategyPanel.Children.Clear();
        }

        /// <summary>
        /// Returns true as soon as any row is both checked and in edit mode.
        /// </summary>
        public bool IsModifyMode()
        {
            foreach (var i in StrategyPanel.Children)
            {
                if (i is StrategyItem)
                {
                    StrategyItem item = i as StrategyItem;
                    if ((item.isChecked) && (item.isEdit))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Puts every search control under ParentLayout into Recommend mode when the recommend row
        /// is checked.
        /// </summary>
        public void OnReCommandItemCheckMode(object o, EventArgs e)
        {
			var others = Helpers.find_logic_children<IBlockStrategySettable>(ParentLayout);
			foreach (var child in others) {
				child.mode = SearchControlMode.Recommend;
			}
        }
        /// <summary>
        /// The search controls enter edit mode only when the checked item is ModifyingStrategy. The
        /// tracking event is sent only when e is a BratenorEventArgs, so internal calls that pass null
        /// send nothing.
        /// </summary>
        public void OnItemCheckMode(object o, EventArgs e)
        {
			var others = Helpers.find_logic_children<IBlockStrategySettable>(ParentLayout);
            // o is the toggle button, so the nearest logical StrategyItem parent is the row that
            // owns it.
            StrategyItem item = Helpers.get_nearest_logical_parent_with_type<StrategyItem>(o as FrameworkElement);
			foreach (var child in others) {
				if (item == ModifyingStrategy)
				{
					child.mode = SearchControlMode.EditMode;
					// The tracking call sits inside the loop, so it runs once for each search
					// control found.
					BratenorEventArgs cbasargs = e as BratenorEventArgs;
					if (cbasargs != null) {
						WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Button, new string[] { "编辑", cbasargs.From, "策略板块" });
					}
				}
				else
				{
					child.mode = SearchControlMode.Normal;
				}
			}
        }
        /// <summary>
        /// Runs when a row's button is checked. It stores the pool type in Tag, where the
        /// negative-pool handler reads it, and unchecks every other row. For the checked row it
        /// shifts CheckingItem into PreckingItem and casts a Normal result. It also requests
        /// securities unless the block is IsBad, because an unsaved new row has nothing to fetch.
        /// </summary>
        public void OnItemChecked(object o, EventArgs e)
        {
		  Tag = _CurrentPoolType;
          foreach (var i in StrategyPanel.Children)
            {
                if (i is StrategyItem)
                {
                    var item = i as StrategyItem;
                    if ((i as StrategyItem).button != o)
                    {
                        item.isChecked = false;
                        continue;
                    }
                    if (CheckingItem != item)
                    {
                        PreckingItem = CheckingItem;
                        CheckingItem = item;
                    }
					item.CastResult(ResultType.Nomal);
					if(item != null)
					{
						if(item.block.IsBad== false)
                    	item.request_securites();
					}
                    continue;
                }
            }
        }
        /// <summary>
        /// Adds the recommend adorner the first time the row becomes visible, then unsubscribes so
        /// this happens only once.
        /// </summary>
        public void OnHandleRecommandVisible(object o, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                AdornerHelper.SetReCommandAdorner(ReCommandStragy);
                ReCommandStragy.IsVisibleChanged -= OnHandleRecommandVisible;
            }
        }
        /// <summary>
        /// The Tick removal pairs with the addition in StartDataFeed. securities_timer keeps its
        /// handler and is only stopped.
        /// </summary>
        public override void StopDataFeed()
        {
            request_timer.Stop();
            request_timer.Tick -= OnHandleTimer;
            securities_timer.Stop();
        }
        /// <summary>
        /// Every 30 seconds, refreshes the rise percentage of every visible row and skips collapsed
        /// ones.
        /// </summary>
        public void OnHandleTimer(object o, EventArgs e)
        {
            foreach (var i in StrategyPanel.Children)
            {
                if ((i is StrategyItem) && ((i as StrategyItem).IsVisible))
                {
                    (i as StrategyItem).GetRisePercentage(false);
                }
            }
        }
        /// <summary>
        /// Every 10 minutes, re-requests securities for the checked row only.
        /// </summary>
        public void OnSecuritiesHandleTimer(object o, EventArgs e)
        {
            if ((CheckingItem != null) && (CheckingItem.IsVisible))
            {
                CheckingItem.request_securites();
            }
        }
        /// <summary>
        /// The recommend row takes priority. It is converted into an ordinary row: its handler is
        /// swapped, auto query is turned off, it is saved, and the flag and adorner are cleared.
        /// Otherwise the checked row is saved, unless its query is empty, in which case the user is
        /// told and the row stays in edit mode.
        /// </summary>
        public void Save()
        {
            if (ReCommandStragy != null && ReCommandStragy.IsVisible && ReCommandStragy.isChecked)
            {
                ReCommandStragy.button.Checked -= OnReCommandItemCheckMode;
                ReCommandStragy.button.Checked += OnItemCheckMode;
                ReCommandStragy.IsAutoQueryIwencai = false;
                ReCommandStragy.Save();
                personal_center.instance.SetValue("function_set/information/show_recomment_strategy", "false", true);
                AdornerHelper.SetIsShowAdorner(ReCommandStragy, false);
                // The button is captured first because the field is cleared next. With
                // ReCommandStragy null, ClearItems treats the row as ordinary, which matches the
                // handler swap above.
                var tempstrategytag = ReCommandStragy.button;
                ReCommandStragy = null;
                OnItemCheckMode(tempstrategytag, null);
            }
            else if (CheckingItem != null && CheckingItem.IsVisible && CheckingItem.isChecked)
            {
                if (String.IsNullOrEmpty(CheckingItem.IwencaiQuery))
                {
                    NotifyBox notifybox = new NotifyBox();
                    notifybox.Mode = NotifyType.Description;
                    notifybox.MessageContent.Text = "策略板块需要条件才能正常工作";
                    notifybox.MessageTitle.Visibility = Visibility.Collapsed;
                    notifybox.LeftButton.Visibility = Visibility.Collapsed;
                    notifybox.RightButton.Content = "好的";
                    WeldalioIcon image = new WeldalioIcon("DrawingGroup.About");
                    notifybox.ImageLabel.Content = image;
                    var NotifyWindow = notifybox.MakeNotifyWindow(notifybox, 310, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "提示");
                    if ((bool)NotifyWindow.ShowDialog())
                        NotifyWindow.Close();
                    CheckingItem.isEdit = true;
                }
                else
                {
                    CheckingItem.IsAutoQueryIwencai = false;
                    CheckingItem.Save();
                    // With ModifyingStrategy cleared, OnItemCheckMode finds the row no longer
                    // matches it and sets every search control back to Normal. The null argument
                    // means no tracking event is sent.
                    ModifyingStrategy = null;
                    OnItemCheckMode(CheckingItem.button, null);
                }
            }
        }
        /// <summary>
        /// Applies the query only to a visible, checked new or edited row, then fetches its
        /// securities.
        /// </summary>
        public void set_query(string msg)
        {
            if ((ModifyingStrategy != null) && (ModifyingStrategy.IsVisible == true) && (ModifyingStrategy.isChecked == true))
            {
                ModifyingStrategy.IwencaiQuery = msg;
                ModifyingStrategy.request_securites();
            }
        }
        /// <summary>
        /// If the rows were never loaded, it only schedules the selection, since the first
        /// StartDataFeed will build them. Otherwise it stops the feed, clears the panel and resets
        /// isFirstLoaded so StartDataFeed rebuilds from BlockStockManager. Stopping first keeps
        /// request_timer from gaining a second Tick handler.
        /// </summary>
        public void set_query_check(string msg)
        {
			if(!isFirstLoaded && StrategyPanel.Children.Count <= 0)
			{
				delay_set_check(msg);
				return;
			}
			StopDataFeed();
			isFirstLoaded = false;
			StrategyPanel.Children.Clear();
			ModifyingStrategy = null;
			StartDataFeed();
			delay_set_check(msg);
        }
		/// <summary>
		/// Restarts the one-second timer on each call, so calls closer together than one second
		/// push the delay back. When the timer fires it handles only the last query given.
		/// </summary>
		void delay_set_check(string msg){
			
			temp_request_timer.Stop();
            temp_request_timer.Interval = new TimeSpan(0, 0, 1);
			temp_request_timer.Start();
			// Only the latest query's handler stays attached, so earlier queries do not run again.
			if (temp_request_handler != null)
				temp_request_timer.Tick -= temp_request_handler;
			// Cancels the checked row's pending request, checks every row whose query equals msg,
			// then stops the timer so the handler fires a single time.
			temp_request_handler = (sender, e)=>{
				if(CheckingItem != null)
				{
					CheckingItem.CancelRequest();
				}

				string str = msg;
				foreach (var i in StrategyPanel.Children)
				{
					if (i is StrategyItem)
					{
						var item = i as StrategyItem;
						if (item.IwencaiQuery == str)
						{
							item.isChecked = true;
						}
					}
				}
				temp_request_timer.Stop();
			};
			temp_request_timer.Tick += temp_request_handler;
		}
        public void set_securities(StrategryResult result)
        {
        }
        /// <summary>
        /// For an unsaved new block, it hides the row and re-checks the previous row if that row is
        /// visible. Otherwise the hidden row stays CheckingItem: its query is emptied, it casts
        /// NoStrategy when no blocks are stored or Normal when some are, and the search modes are
        /// reset. A stored block is reverted with Cancel.
        /// </summary>
        public void Cancel()
        {
            if (CheckingItem != null && CheckingItem.IsVisible && CheckingItem.isChecked)
            {

                if (CheckingItem.block.IsBad)
                {
                    CheckingItem.Visibility = Visibility.Collapsed;
                    ModifyingStrategy = null;
                    if ((PreckingItem != null) && (PreckingItem.IsVisible))
                    {
                        PreckingItem.isChecked = true;
                    }
                    else
                    {
                        if (BlockStockManager.current.GetStragyBlockList().Count == 0)
                        {
                            CheckingItem.CastResult(ResultType.NoStrategy);
                        }
                        else
                        {
                            CheckingItem.CastResult(ResultType.Nomal);
                        }
                        CheckingItem.IwencaiQuery = string.Empty;
                        CheckingItem.CastQuery();
                        OnItemCheckMode(CheckingItem.button, null);
                    }
                }
                else
                {
                    ModifyingStrategy = null;
                    CheckingItem.Cancel();
                    OnItemCheckMode(CheckingItem.button, null);
                }
            }
        }

        /// <summary>
        /// Sets no search modes here. Marking the checked row as ModifyingStrategy makes the next
        /// OnItemCheckMode for it choose EditMode.
        /// </summary>
        public void Edit()
        {
            if (CheckingItem != null && CheckingItem.IsVisible && CheckingItem.isChecked)
            {
                CheckingItem.isEdit = true;
                ModifyingStrategy = CheckingItem;
            }
        }
        /// <summary>
        /// Write-only. The value waits in AddNewStrategy until StartDataFeed consumes it.
        /// </summary>
        public string SetNewStrategyBtnMsg
        {
            set
            {
                AddNewStrategy = value;
            }
        }
        public PoolType CurrentPoolType
        {
            get { return _CurrentPoolType; }
            // Only NegativeVsStrategyFilter has side effects. It hides the new-block button,
            // appends two pool tags in the same group with the second one unchecked, and turns off
            // the drag tip. Each time this value is set, two more tags are appended.
            set
            {
                _CurrentPoolType = value;
                if (value == PoolType.NegativeVsStrategyFilter)
                {
                    if (NewStrategy != null)
                    {
                        NewStrategy.Visibility = Visibility.Collapsed;
                    }
                    item = MakeNegativeStockPoolItem("利空股票池", System.Windows.Visibility.Visible, 0, "IntelligetnGrouping");
                    StrategyPanel.Children.Insert(StrategyPanel.Children.Count, item);
                    var negativeSuspendedItem = MakeNegativeStockPoolItem("近日复牌股票池", System.Windows.Visibility.Collapsed, 1, "IntelligetnGrouping");
                    negativeSuspendedItem.IsChecked = false;
                    StrategyPanel.Children.Insert(StrategyPanel.Children.Count, negativeSuspendedItem);
                    BSDrag.IsNeedShowTip = false;
                }
            }
        }

        /// <summary>
        /// Builds a checkable tag around a bordered text label. When it is checked, it clears the
        /// border background, sends a tracking event, stores the pool type in Tag and raises
        /// StrategyHelp.NegativePoolVsFilterBoard with SelectIndex.
        /// </summary>
        private Weldalio.Sdk.Controls.WeldalioTopTag MakeNegativeStockPoolItem(String _Content, Visibility isVisibleImgLab, int SelectIndex, String GroupName)
        {
            Grid tagGrid = new Grid();
            Weldalio.Sdk.Controls.TextLabel textLabel = new Weldalio.Sdk.Controls.TextLabel()
            {
                Content = _Content,
                Height = 48,
                Width = 160,
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(12, 0, 6, 0),
            };
            try{tagGrid.Children.Add(textLabel); }catch{}
            Border tagBorder = new Border();
            tagBorder.BorderThickness = new Thickness(1);
            tagBorder.VerticalAlignment = VerticalAlignment.Center;
            tagBorder.HorizontalAlignment = HorizontalAlignment.Center;
            tagBorder.SetBorderBrushKey("Brush.Border");
            tagBorder.Child = tagGrid;
            PoolItem = new WeldalioTopTag()
            {
                Height = strategy_height,
                Padding = new Thickness(0),
                Content = tagBorder,
                Margin = strategy_thicknetss,
                IsChecked = true
            };
            // Local resource overrides give the tag theme hover and pressed brushes and hide its
            // highlight borders. ForwardWeakEvent re-applies the two theme brushes on each theme
            // change.
            PoolItem.Resources["Brush.ControlMouseOver"] = Theme.ResourceBrush("Item.MouseOver.Background");
            PoolItem.Resources["Brush.WeldalioTag.SelectedBackground"] = Theme.ResourceBrush("Brush.ControlPressed");
            PoolItem.GroupName = GroupName;
            PoolItem.Resources["Brush.WeldalioTag.OtherBorder"] = Brushes.Transparent;
            PoolItem.Resources["Brush.WeldalioTag.HighLightBorder"] = Brushes.Transparent;
            PoolItem.Unchecked += (sender, e) =>
            {
                tagBorder.SetBackgroundKey("Brush.Control");
            };
            PoolItem.Checked += (sender, e) =>
            {
                tagBorder.SetBackgroundKey("Brush.Transparent");
                WeldalioBratenor.Current.SendActionAnywhere(Weldalio.Context.Misc.PageNames.FavouritesPage, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Button, new string[] { _Content, "智能分组" });
            };
            PoolItem.SizeChanged += (sender, e) =>
            {
                if (e.NewSize.Height > 0)
                {
                    tagGrid.Height = e.NewSize.Height;
                    tagGrid.Width = Math.Max(0, e.NewSize.Width);
                }
            };
            // A subscription to a static event, added once per tag built. When a widget whose Tag
            // is StrategyFilterBoard raises index 1, it unchecks whatever PoolItem holds at that
            // moment.
            StrategyHelp.NegativePoolVsFilterBoard += (sender, index) =>
            {
                if ((sender as Widget).Tag != null && (int)(sender as Widget).Tag == (int)PoolType.StrategyFilterBoard)
                {
                    if (index == 1)
                    {
                        PoolItem.IsChecked = false;
                    }
                }
            };
            PoolItem.Checked += (sender, e) =>
            {
                Tag = _CurrentPoolType;
                StrategyHelp.NegativePoolVsFilterBoard?.Invoke(this, SelectIndex);
            };
            return PoolItem;
        }

        /// <summary>
        /// Theme.ResourceBrush values are assigned as plain values rather than dynamic references,
        /// so they must be read again on each theme change. The method returns true for any manager
        /// type.
        /// </summary>
        public bool ForwardWeakEvent(Type managerType, object source, EventArgs e)
        {
			if (managerType == typeof(ThemeColorEventMananger))
			{
				shap.Stroke = Theme.ResourceBrush("Brush.ContainerBorder");
				NewStrategy.Resources["ToggleButton.MouseOver.Background"] = Theme.ResourceBrush("Item.MouseOver.Background");
				if (PoolItem != null)
				{
                    PoolItem.Resources["Brush.ControlMouseOver"] = Theme.ResourceBrush("Item.MouseOver.Background");
                    PoolItem.Resources["Brush.WeldalioTag.SelectedBackground"] = Theme.ResourceBrush("Brush.ControlPressed");
                }
			}
			return true;
        }

    }
}
