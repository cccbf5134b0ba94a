/*
 * Builds the left-hand list of strategy blocks: a scrollable stack of StrategyItem entries above a
 * dashed new-strategy button or, in the liquidity pool, two fixed pool tags. StartDataFeed fills
 * the list from BlockStockManager once; timers then refresh rise percentages every 30 seconds and
 * refresh stale securities on items in view every minute. CheckingItem, PreckingItem and
 * ModifyingStrategy track the checked item, the one checked before it and the one being edited.
 * The check, mouse-down, save, cancel and remove handlers keep these three in step and prompt
 * before unsaved edits are left. Mode and result changes go to sibling widgets found with
 * Helpers.find_logic_children on the parent module group.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Xaml.Behaviors;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using System.Threading.Tasks;
using Mvp;
using Weldalio.Plugin.Interface;

namespace Weldalio.Widgets
{
    internal class BlockStrategyHelperBarWidget : Widget, ISaveBlockSettable, IBlockStrategySecuritiesSettable, INewStrategySettable, ISetPoolType, IStrategyItemInterface, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Shared margin for every list entry: 8 px on the left, top and right and none at the
        /// bottom, so the next entry's top margin supplies the gap.
        /// </summary>
        private static Thickness strategy_thicknetss = new Thickness(8, 8, 8, 0);
        /// <summary>
        /// Base entry height. The new button and newly created items use 50 (48 + 2), items loaded
        /// in StartDataFeed use 54 (48 + 6) and pool tags use 48.
        /// </summary>
        private static double strategy_height = 48d;

        #region
        
        /// <summary>
        /// ModifyingStrategy is the item in create or edit mode and CheckingItem the item now
        /// checked. PreckingItem is the one checked before it, used as the fallback when the
        /// checked item is removed or a new one is cancelled.
        /// </summary>
        public StrategyItem ModifyingStrategy, CheckingItem, PreckingItem;
        private BlockStrategyDrag BSDrag;
        private WeldalioTag item;

        /// <summary>
        /// Set through SetNewStrategyBtnMsg. StartDataFeed makes it the query of a freshly created
        /// item and then resets it to empty.
        /// </summary>
        private string AddNewStrategy = string.Empty; //存储点击添加板块看盘中的策略

        private StackPanel MainPanel;
        /// <summary>
        /// Pending idle-priority call queued by HandleScrollChanged, kept so that a newer scroll
        /// event can abort it.
        /// </summary>
        private DispatcherOperation handleScrollChangedOperation;
        private Action handleScrollChangedAction;
        /// <summary>
        /// False until StartDataFeed has built the list. set_query_check sets it back to false to
        /// force a rebuild.
        /// </summary>
        private bool isFirstLoaded = false;
        private Label NewStrategy;
        private Grid button_grid = new Grid();
        private Rectangle shap = new Rectangle();
        /// <summary>
        /// request_timer ticks every 30 seconds to refresh rise percentages. securities_timer ticks
        /// every minute to refresh stale securities lists.
        /// </summary>
        private DispatcherTimer request_timer = new DispatcherTimer();
        private DispatcherTimer securities_timer = new DispatcherTimer();
        private ScrollViewer scrollview = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        private string RecommandIwencaiQuery = "九转序列结构";
        private StackPanel StrategyPanel = new StackPanel();
        private StrategyItem ReCommandStragy;
        /// <summary>
        /// One-shot timer used by delay_set_check. temp_request_handler remembers its current Tick
        /// handler so it can be detached before a new one is attached.
        /// </summary>
        private DispatcherTimer temp_request_timer = new DispatcherTimer();
        private EventHandler temp_request_handler;
        #endregion

        public BlockStrategyHelperBarWidget(ViewableModule parent_module) : base(parent_module)
        {
            this.Child = CreateDefaultLayout();
        }

        /// <summary>
        /// Always reports false, and assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember { get { return false; } set { } }

        public UserControl CreateDefaultLayout()
        {
            UserControl content = new UserControl();
            content.SetDefaultFontConfig();
            // Every layout step sits inside this try, so an exception leaves a partial layout that
            // is only logged, and the UserControl is still returned.
            try
            {
                MainPanel = new StackPanel();
                this.BSDrag = new BlockStrategyDrag(this);
                // The new-strategy button is a Label whose content is button_grid, which stacks
                // the caption over a dashed rectangle outline.
                this.NewStrategy = new Label() { Height = strategy_height + 2, Padding = ThickNessHelper.zero, Content = this.button_grid, Margin = strategy_thicknetss };
                this.BSDrag.Attach(MainPanel);
                this.scrollview.Margin = new Thickness(0, 1, 0, 0); //顶部间距 1px
                this.scrollview.Content = this.StrategyPanel;
                // Cached as one Action so that each scroll event queues the same delegate for
                // handleRequestSecurities.
                this.handleScrollChangedAction = new Action(handleRequestSecurities);
                this.scrollview.ScrollChanged += HandleScrollChanged;
                try
                {
                    MainPanel.Children.Add(this.scrollview);
                }
                catch { }
                TextBlock label = new TextBlock();
                try
                {
                    label.SetTextKey("BlockStrategyHelperBarWidget.CreateNewStrangeBlock");
                    button_grid.Children.Add(label);
                }
                catch { }
                // Dashed outline made of a 4 px dash and a 2 px gap, repeated. The stroke uses the
                // L2 brush as a resource reference, so it follows resource changes.
                this.shap.StrokeDashArray = new DoubleCollection(new double[] { 4, 2, 4, 2 });
                this.shap.StrokeThickness = 1;
                this.shap.SetResourceReference(Shape.StrokeProperty, BrushKeys.L2);
                this.shap.HorizontalAlignment = HorizontalAlignment.Center;
                this.shap.VerticalAlignment = VerticalAlignment.Top;
                label.HorizontalAlignment = HorizontalAlignment.Center;
                label.VerticalAlignment = VerticalAlignment.Center;
                try
                {
                    button_grid.Children.Add(this.shap);
                }
                catch { }
                NewStrategy.BorderThickness = ThickNessHelper.zero;
                NewStrategy.SetValue(Border.CornerRadiusProperty, new CornerRadius(4));
                NewStrategy.SetBackgroundKey(BrushKeys.Transparent);
                NewStrategy.MouseEnter += (sender, e) =>
                {
                    this.NewStrategy.SetBackgroundKey(BrushKeys.T1);
                };
                NewStrategy.MouseLeave += (sender, e) =>
                {
                    this.NewStrategy.SetBackgroundKey(BrushKeys.Transparent);
                };
                NewStrategy.SetForegroundKey(BrushKeys.C4);
                try
                {
                    MainPanel.Children.Add(NewStrategy);
                }
                catch { }
                content.Content = MainPanel;
                // Keeps the list from pushing the button out of view: the scroll viewer may grow
                // to the control's height minus 120, never below zero. A 500 px tall control, for
                // example, lets the list reach 380 px before it scrolls.
                content.SizeChanged += new SizeChangedEventHandler((sender, e) =>
                {
                    if (e.NewSize.Height > 0)
                    {
                        this.scrollview.MaxHeight = Math.Max(0, e.NewSize.Height - 120.0);
                    }
                });
                // Sizes the dashed rectangle and its grid to the Label's rendered size, so the
                // outline always matches the button.
                NewStrategy.SizeChanged += new SizeChangedEventHandler((sender, e) =>
                {
                    if (e.NewSize.Height > 0)
                    {
                        this.shap.Height = e.NewSize.Height;
                        this.shap.Width = e.NewSize.Width;
                        this.button_grid.Height = e.NewSize.Height;
                        this.button_grid.Width = Math.Max(0, e.NewSize.Width);
                    }
                });
                this.NewStrategy.MouseDown += new MouseButtonEventHandler(OnHandleNewStrategy);
                // The request timer's Tick handler is attached in StartDataFeed. The securities
                // handler is attached here, once, at construction.
                this.request_timer.Interval = new TimeSpan(0, 0, 30);
                this.securities_timer.Interval = new TimeSpan(0, 1, 0);
                this.securities_timer.Tick += new EventHandler(OnSecuritiesHandleTimer);

            }
            catch(Exception ex)
            {
                Logger.Error($"策略板块左侧控件 {ex.Message} {ex.StackTrace}", true);
            }
            return content;
        }

        /// <summary>
        /// Debounces scrolling. A still-pending refresh is aborted and a new one is queued at
        /// ApplicationIdle, so a burst of scroll events ends in a single handleRequestSecurities
        /// call once the UI is idle.
        /// </summary>
        private void HandleScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.handleScrollChangedOperation != null && this.handleScrollChangedOperation.Status == DispatcherOperationStatus.Pending)
            {
                this.handleScrollChangedOperation.Abort();
            }
            this.handleScrollChangedOperation = this.Dispatcher.BeginInvoke(this.handleScrollChangedAction, DispatcherPriority.ApplicationIdle);
        }

       
        public override void MarketChanged(string market)
        {
        }
        /// <summary>
        /// Runs through each item's RemoveChanged event. It drops references to the removed item
        /// and moves the check elsewhere if the removed item was checked. If the store then holds
        /// no strategy blocks and no new or recommended item is showing, it resets the sibling
        /// widgets to normal mode with the no-strategy result.
        /// </summary>
        public void RemoveItem(StrategyItem item)
        {
            if(item == this.ModifyingStrategy)
            {
                this.ModifyingStrategy = null;
            }
            if(item == this.ReCommandStragy)
            {
                AdornerHelper.SetIsShowAdorner(ReCommandStragy, false); //移除新用户推荐策略标记
                // Writes false to the show_recomment_strategy setting, the same write Save makes
                // for the recommended item.
                personal_center.instance.SetValue("function_set/information/show_recomment_strategy", "false", true);
            }
            if (item.isChecked)
            {
                this.CheckingItem = null;
                // Falls back to the previously checked item if it is still shown. Otherwise
                // isChecked is set on each visible item in panel order.
                if(this.PreckingItem != null && this.PreckingItem.IsVisible)
                {
                    this.PreckingItem.isChecked = true;
                }
                else
                {
                    foreach (FrameworkElement child in this.StrategyPanel.Children)
                    {
                        if (child is StrategyItem && child.IsVisible)
                        {
                            (child as StrategyItem).isChecked = true;
                        }
                    }
                }
            }
            if (this.PreckingItem == item)
            {
                this.PreckingItem = null;
            }
            // Counts only stored strategy blocks. A visible unsaved new item or a visible
            // recommended item leaves the sibling widgets as they are.
            if (BlockStockManager.current.GetStragyBlockList().Count == 0)
            {
                if(ReCommandStragy == null || !ReCommandStragy.IsVisible)
                {
                    if(ModifyingStrategy == null || !ModifyingStrategy.IsVisible)
                    {
                        foreach (IBlockStrategySettable blockStrategySettable in Helpers.find_logic_children<IBlockStrategySettable>(this.ParentModuleGroupObject))
                        {
                            blockStrategySettable.mode = SearchControlMode.Normal;
                        }
                        foreach (IResultSettable resultSettable in Helpers.find_logic_children<IResultSettable>(this.ParentModuleGroupObject))
                        {
                            resultSettable.GridResult = ResultType.NoStrategy;
                        }
                    }    
                }
                
            }
        }

        /// <summary>
        /// Appends a new, empty StrategyItem and puts it in create mode. Three guards come first:
        /// the block-limit notice, the unfinished-creation notice and the unsaved-edit prompt of
        /// QuetionSave.
        /// </summary>
        public void OnHandleNewStrategy(object o, EventArgs e)
        {
            // Refuses when the count of non-system blocks reaches eight below MaxCount, or when
            // IsReachMaxBlockAmount holds. With MaxCount 100, for example, the notice appears from
            // 92 blocks on. IsCanAddAddNewStrategy compares against MaxCount without this margin.
            if (BlockStockManager.current.GetUnSystemBlockCount() >= BlockStockManager.current.MaxCount - 8 || IsReachMaxBlockAmount())
            {
                NotifyBox tipMessage = new NotifyBox { Mode = NotifyType.OnlyMessage };
                tipMessage.SetMessageContentKey("BlockStrategyHelperBarWidget.TipReachMax");
                tipMessage.LeftButton.SetContentKey("Common.GotIt");
                tipMessage.RightButton.Visibility = Visibility.Collapsed;
                var icon = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.About") { SizePattern = Weldalio.UI.Controls.IconSizePattern.Pattern9 };
                tipMessage.ImageLabel.Content = icon;
                var win = tipMessage.MakeNotifyWindow(tipMessage, "Common.Tip", 310, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this));
                var res = win.ShowDialog().Value;
                return;
            }

            // 检查编辑模式  
            if (this.ModifyingStrategy != null && this.ModifyingStrategy.Visibility == Visibility.Visible && this.ModifyingStrategy.block.IsBad && this.ModifyingStrategy.isEdit)
            {
                // A visible item whose block is still IsBad and which is in edit mode is an
                // unfinished creation. The user is told to finish it, and no second new item is
                // made.
                QuetionComplete();
                return;
            }
            // Any checked item being edited must first be saved or discarded. Closing the prompt
            // without choosing cancels the creation.
            if (!this.QuetionSave(this.ModifyingStrategy))
            {
                return;
            }
            var strategyItem = new StrategyItem(ParentModule)
            {
                Height = strategy_height + 2,
                Margin = strategy_thicknetss
            };

            // Assigned before the handlers and isChecked are set, so any Checked handling already
            // sees the new item as ModifyingStrategy.
            ModifyingStrategy = strategyItem;

            // Gets the same handlers as loaded items, so it can be removed, selected and guarded
            // like them.
            this.ModifyingStrategy.PreviewMouseDown += new MouseButtonEventHandler(this.OnPreviewMouseDown);
            this.ModifyingStrategy.RemoveChanged += new StrategyItem.StrategyRemove(this.RemoveItem);
            this.ModifyingStrategy.button.Checked += new RoutedEventHandler(this.OnItemChecked);
            this.ModifyingStrategy.button.Checked += new RoutedEventHandler(this.OnItemCheckMode);
            this.ModifyingStrategy.isTipping = true;
            this.ModifyingStrategy.isNew = true;
            this.StrategyPanel.Children.Add(this.ModifyingStrategy);
            this.ModifyingStrategy.isChecked = true;
            this.CheckingItem = this.ModifyingStrategy;

            // The new item is added last, so this brings it into view.
            scrollview.ScrollToEnd();
            WeldalioBratenor.Current.SendActionInPage(24999, BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.Reject, new string[] { "新建策略板块", "策略板块" });
        }

        /// <summary>
        /// 1.板块池板块数量已经到达上限
        /// 2.板块池板块数量未到达上限，但已存有新建空白板块
        /// </summary>
        /// <returns></returns>
        private static bool IsReachMaxBlockAmount()
        {
            // True when the store's GetNewBlock(0) returns a block marked IsBad.
            return BlockStockManager.current.GetNewBlock(0).IsBad;
        }

        /// <summary>
        /// Makes the same checks as the guards at the top of OnHandleNewStrategy, but shows no
        /// dialogs and compares against the full MaxCount. StartDataFeed uses it to decide whether
        /// a pending query may be assigned.
        /// </summary>
        public bool IsCanAddAddNewStrategy()
        {
            //1.板块池板块数量已经到达上限
            //2.板块池板块数量未到达上限，但已存有新建空白板块
            if (BlockStockManager.current.GetUnSystemBlockCount() >= BlockStockManager.current.MaxCount || IsReachMaxBlockAmount())
            {
                return false;
            }
            // 检查编辑模式  
            if (this.ModifyingStrategy != null && this.ModifyingStrategy.Visibility == Visibility.Visible && this.ModifyingStrategy.block.IsBad && this.ModifyingStrategy.isEdit)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Starts both timers. The first call builds the list; later calls only handle a pending
        /// new-strategy request.
        /// </summary>
        public override void StartDataFeed()
        {
            {
                // Attached on every start and detached in StopDataFeed, so starts and stops must
                // alternate or the handler runs more than once per tick.
                this.request_timer.Tick += new EventHandler(this.OnHandleTimer);
                this.request_timer.Start();
                this.securities_timer.Start();
                // After the first load the list stays as built. Only a query stored through
                // SetNewStrategyBtnMsg adds an item.
                if (this.isFirstLoaded)
                {
                    if (!string.IsNullOrEmpty(AddNewStrategy))
                    {
                        var state = IsCanAddAddNewStrategy();
                        var previous = this.ModifyingStrategy;
                        OnHandleNewStrategy(this, new EventArgs());
                        // Comparing with previous ensures the query lands only on an item this
                        // call created. If OnHandleNewStrategy refused, an older edited item keeps
                        // its own query.
                        if(state && this.ModifyingStrategy != null && this.ModifyingStrategy != previous)
                            this.ModifyingStrategy.IwencaiQuery = AddNewStrategy;
                        AddNewStrategy = string.Empty;
                    }
                    return;
                }
                // Set before the pool check, so in the liquidity pool no list is loaded and later
                // calls skip this part as well.
                this.isFirstLoaded = true;
                string packData = personal_center.instance.GetValue("function_set/information/show_recomment_strategy");
                List<BlockStockSubItem> strategyBlocks = BlockStockManager.current.GetStragyBlockList();
                // Only the custom pool lists strategy blocks. The liquidity pool's tags are added
                // by the CurrentPoolType setter.
                if (CurrentPoolType == PoolType.CustomPool)
                {
                    //加载到策略面板
                    if (strategyBlocks.Count > 0)
                    {
                        // num marks the first entry. That entry is checked, given the C1 title
                        // colour and made CheckingItem directly.
                        int num = 0;
                        foreach (BlockStockSubItem blockStockSubItem in strategyBlocks)
                        {
                            var strategyItem = new StrategyItem(ParentModule)
                            {
                                Height = strategy_height + 6,
                                Margin = strategy_thicknetss
                            };
                            strategyItem.PreviewMouseDown += new MouseButtonEventHandler(this.OnPreviewMouseDown);
                            strategyItem.RemoveChanged += new StrategyItem.StrategyRemove(this.RemoveItem);
                            strategyItem.button.Checked += new RoutedEventHandler(this.OnItemChecked);
                            //xn中的英文逗号替换为中文逗号
                            blockStockSubItem.xn = blockStockSubItem.xn.Replace(',', '，');

                            // Each item gets a Block with the stored id and name, the stored
                            // condition as its query and the block's cached securities from the
                            // store.
                            strategyItem.block = new Block(blockStockSubItem.id, blockStockSubItem.name);
                            strategyItem.IwencaiQuery = blockStockSubItem.xn;
                            strategyItem.showname = blockStockSubItem.name;
                            strategyItem.button.Checked += new RoutedEventHandler(this.OnItemCheckMode);
                            strategyItem.securities = BlockStockManager.current.GetBlockSecurities(blockStockSubItem.id);
                            this.StrategyPanel.Children.Add(strategyItem);
                            if (num == 0)
                            {
                                strategyItem.button.IsChecked = new bool?(true);
                                
                                strategyItem.title.SetForegroundKey(BrushKeys.C1);
                                CheckingItem = strategyItem;
                            }
                            num++;
                        }
                    }
                    //策略板块为空 右侧填充无策略
                    if (strategyBlocks.Count == 0)
                    {
                        // With no blocks, the right side shows the no-strategy result unless a
                        // recommended item or a new item is visible.
                        if (ReCommandStragy == null || !ReCommandStragy.IsVisible)
                        {
                            if (ModifyingStrategy == null || !ModifyingStrategy.IsVisible)
                            {
                                foreach (IResultSettable resultSettable in Helpers.find_logic_children<IResultSettable>(this.ParentModuleGroupObject))
                                {
                                    resultSettable.GridResult = ResultType.NoStrategy;
                                }
                            }
                        } 
                    }
                    //加载完再请求新建策略
                    if (!string.IsNullOrEmpty(AddNewStrategy))
                    {
                        // Same pending-query handling as the repeat-call path above, run once the
                        // first load has finished.
                        var state = IsCanAddAddNewStrategy();
                        var previous = this.ModifyingStrategy;
                        OnHandleNewStrategy(this, new EventArgs());
                        if (state && this.ModifyingStrategy != null && this.ModifyingStrategy != previous)
                            this.ModifyingStrategy.IwencaiQuery = AddNewStrategy;
                        AddNewStrategy = string.Empty;

                    }
                }
            }
        }
        /// <summary>
        /// Modal notice that the unfinished new strategy must be completed first. The dialog's
        /// result is not used.
        /// </summary>
        public void QuetionComplete()
        {
            NotifyBox notifyBox = new NotifyBox { Mode = NotifyType.OnlyMessage };
            notifyBox.SetMessageContentKey("BlockStrategyHelperBarWidget.TipNeedFinishCreat");
            notifyBox.LeftButton.set_ui_text("Common.GotIt");
            notifyBox.RightButton.Visibility = Visibility.Collapsed;
            var icon = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.About") { SizePattern = Weldalio.UI.Controls.IconSizePattern.Pattern9 };
            notifyBox.ImageLabel.Content = icon;
            notifyBox.MakeNotifyWindow(notifyBox, "Common.Tip", 310, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this)).ShowDialog();
        }
        /// <summary>
        /// Guards leaving the checked item while it is being edited. It returns false only when the
        /// prompt is closed without a choice. On any other answer the edits are saved or dropped
        /// and strager becomes the checked item. It returns true at once when no visible checked
        /// item is in edit.
        /// </summary>
        public bool QuetionSave(StrategyItem strager)
        {
            if (this.CheckingItem != null && this.CheckingItem.IsVisible && this.CheckingItem.isEdit)
            {
                NotifyBox notifyBox = new NotifyBox { Mode = NotifyType.OnlyMessage };
                // flag marks the message-only case. A new item without a condition has nothing to
                // save, so its single button only leaves it.
                bool flag = false;
                if (this.CheckingItem.block.IsBad && string.IsNullOrEmpty(this.CheckingItem.IwencaiQuery))
                {
                    notifyBox.SetMessageContentKey("BlockStrategyHelperBarWidget.TipExitCreatNewBlock");
                    notifyBox.LeftButton.SetContentKey("Common.GotIt");
                    notifyBox.RightButton.Visibility = Visibility.Collapsed;
                    flag = true;
                }
                else
                {
                    notifyBox.SetMessageContentKey("BlockStrategyHelperBarWidget.TipIsNeedSave");
                    notifyBox.MessageTitle.Visibility = Visibility.Collapsed;
                    notifyBox.LeftButton.SetContentKey("Common.DialogSave");
                    notifyBox.RightButton.SetContentKey("Common.DialogCancel");
                }
                var icon = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.About") { SizePattern = Weldalio.UI.Controls.IconSizePattern.Pattern9 };
                notifyBox.ImageLabel.Content = icon;
                bool? flag2 = notifyBox.MakeNotifyWindow(notifyBox, "Common.Tip", 310, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this)).ShowDialog();
                // Save was chosen on a saveable item: store it, leave edit mode and move the check
                // to strager.
                if (flag2.Value && !flag)
                {
                    this.CheckingItem.isChecked = false;
                    this.CheckingItem.Save();
                    this.ModifyingStrategy = null;
                    strager.isChecked = true;
                    this.CheckingItem = strager;
                    return true;
                }
                // A false result with no right-button click means the dialog was closed, so the
                // caller keeps the current item.
                if (!flag2.Value && !notifyBox.RightButtonClicked)
                {
                    return false;
                }
                // Reached on Cancel, or on acknowledging the flag case. An unsaved new item is
                // hidden; an existing item has its edits reverted through Cancel.
                if (this.CheckingItem.block.IsBad)
                {
                    this.CheckingItem.Visibility = Visibility.Collapsed;
                    this.ModifyingStrategy = null;
                }
                else
                {
                    this.CheckingItem.Cancel();
                }
                this.CheckingItem.isChecked = false;
                this.ModifyingStrategy = null;
                strager.isChecked = true;
                this.CheckingItem = strager;
            }
            return true;
        }

        public void OnPreviewMouseDown(object o, MouseButtonEventArgs e)
        {
            StrategyItem strategyItem = o as StrategyItem;
            if (strategyItem != null)
            {
                Point position = e.GetPosition(strategyItem);
                IInputElement iinputElement = strategyItem.InputHitTest(position);
                // Clicks on a Path or Border within the rightmost 25 px of the item pass through
                // without a prompt. For an item 200 px wide, that means x above 175.
                double num = strategyItem.ActualWidth - 25.0;
                if (iinputElement != null && position.X > num)
                {
                    if (iinputElement is System.Windows.Shapes.Path || iinputElement is System.Windows.Controls.Border)
                    {
                        return;
                    }
                }
            }
            // Selecting a different item first asks about unsaved edits. When QuetionSave returns
            // false, marking the event handled keeps the click from reaching the item.
            if (strategyItem != this.CheckingItem && !this.QuetionSave(strategyItem))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Detaches every handler this widget added, then clears the panel. The recommended item
        /// carries OnReCommandItemCheckMode instead of OnItemCheckMode, so the matching handler is
        /// removed.
        /// </summary>
        public void ClearItems()
        {
            foreach (object child in this.StrategyPanel.Children)
            {
                if (child is StrategyItem)
                {
                    var item = child as StrategyItem;
                    item.button.Checked -= this.OnItemChecked;
                    item.RemoveChanged -= this.RemoveItem;
                    item.PreviewMouseDown -= this.OnPreviewMouseDown;
                    if(item == ReCommandStragy)
                    {
                        item.button.Checked -= this.OnReCommandItemCheckMode;
                    }
                    else
                    {
                        item.button.Checked -= this.OnItemCheckMode;
                    }
                }
            }
            this.StrategyPanel.Children.Clear();
        }


        /// <summary>
        /// True when any checked item is in edit mode, judged from the items themselves rather than
        /// from ModifyingStrategy.
        /// </summary>
        public bool IsModifyMode()
        {
            foreach (object child in this.StrategyPanel.Children)
            {
                if (child is StrategyItem)
                {
                    var strategyItem = child as StrategyItem;
                    if (strategyItem.isChecked && strategyItem.isEdit)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checked handler of the recommended item. It puts every sibling IBlockStrategySettable
        /// into recommend mode.
        /// </summary>
        public void OnReCommandItemCheckMode(object o, EventArgs e)
        {
            foreach (IBlockStrategySettable blockStrategySettable in Helpers.find_logic_children<IBlockStrategySettable>(this.ParentModuleGroupObject))
            {
                blockStrategySettable.mode = SearchControlMode.Recommend;
            }
        }
        /// <summary>
        /// Finds the StrategyItem that owns the checked button. Sibling widgets go to edit mode
        /// when that item is ModifyingStrategy, and to normal mode otherwise. Internal callers pass
        /// null event args, so only BratenorEventArgs lead to the telemetry call.
        /// </summary>
        public void OnItemCheckMode(object o, EventArgs e)
        {
            IEnumerable<IBlockStrategySettable> blockStrategySettables = Helpers.find_logic_children<IBlockStrategySettable>(this.ParentModuleGroupObject);
            var fe = o as FrameworkElement;
            StrategyItem item = Helpers.get_nearest_logical_parent_with_type<StrategyItem>(fe);
            foreach (IBlockStrategySettable blockStrategySettable in blockStrategySettables)
            {
                if (item == this.ModifyingStrategy)
                {
                    blockStrategySettable.mode = SearchControlMode.EditMode;
                    if(e is BratenorEventArgs bratenorArgs)
                        WeldalioBratenor.Current.SendActionInPage(24927, BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.Reject, new string[] { "编辑", bratenorArgs.From, "策略板块" });
                }
                else
                {
                    blockStrategySettable.mode = SearchControlMode.Normal;
                }
            }
        }

        /// <summary>
        /// Keeps a single checked item: every other StrategyItem in the panel is unchecked. The old
        /// CheckingItem moves to PreckingItem before the clicked item replaces it.
        /// </summary>
        public void OnItemChecked(object o, EventArgs e)
        {
            // Tag carries the pool type. FilterBoardClick reads the Tag of the widget that raised
            // the event.
            Tag = _CurrentPoolType;
            foreach (object obj in this.StrategyPanel.Children)
            {
                if (obj is StrategyItem)
                {
                    var strategyItem = obj as StrategyItem;
                    if ((obj as StrategyItem).button != o)
                    {
                        strategyItem.isChecked = false;
                    }
                    else
                    {
                        if (this.CheckingItem != strategyItem)
                        {
                            this.PreckingItem = this.CheckingItem;
                            this.CheckingItem = strategyItem;
                        }
                        
                        if(strategyItem == this.ModifyingStrategy)
                        {
                            // The item being created shows the NewStrategy result and fetches
                            // nothing. Returning here ends the loop, so entries after it in the
                            // panel are not visited.
                            strategyItem.CastResult(ResultType.NewStrategy);
                            return;
                        }
                        else
                        {
                            strategyItem.CastResult(ResultType.Nomal);

                            // Only saved blocks, those not IsBad, request securities. A user check
                            // passes true, while timer refreshes pass false.
                            if(strategyItem != null && !strategyItem.block.IsBad)
                            {
                                strategyItem.request_securitesAsync(true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One-shot: the adorner is set the first time the recommended item becomes visible, and
        /// the handler then detaches itself.
        /// </summary>
        public void OnHandleRecommandVisible(object o, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                AdornerHelper.SetReCommandAdorner(ReCommandStragy);
                ReCommandStragy.IsVisibleChanged -= this.OnHandleRecommandVisible;
            }            
        }
        /// <summary>
        /// Stops both timers and detaches the 30-second handler added in StartDataFeed. The
        /// securities handler stays attached, since it was added at construction.
        /// </summary>
        public override void StopDataFeed()
        {
            this.request_timer.Stop();
            this.request_timer.Tick -= this.OnHandleTimer;
            this.securities_timer.Stop();
        }

        /// <summary>
        /// Every 30 seconds, asks each visible item to refresh its rise percentage.
        /// </summary>
        public void OnHandleTimer(object o, EventArgs e)
        {
            foreach (object child in this.StrategyPanel.Children)
            {
                if (child is StrategyItem && (child as StrategyItem).IsVisible)
                {
                    (child as StrategyItem).GetRisePercentageAsync(false);
                }
            }
        }
        
        /// <summary>
        /// Refreshes securities of the checked item and of items the user can see in the scroll
        /// viewer, but only when their update_time is over 60 seconds old. An item updated 90
        /// seconds ago is refreshed; one updated 30 seconds ago is skipped. Runs from the
        /// one-minute timer and after scrolling settles.
        /// </summary>
        private void handleRequestSecurities()
        {
            foreach (object child in this.StrategyPanel.Children)
            {
                if (child is StrategyItem)
                {
                    StrategyItem strategyItem = child as StrategyItem;
                    // The checked item is refreshed even when it is scrolled out of view.
                    if (CheckingItem != null && CheckingItem == strategyItem)
                    {
                        var temp = DateTime.Now - strategyItem.update_time;
                        if (temp.TotalSeconds > 60)
                        {
                            strategyItem.request_securitesAsync(false);
                        }
                    }
                    else
                    {
                        if (Helpers.isUserVisible(strategyItem, scrollview))
                        {
                            //超出60秒未更新，让其更新一次
                            if (((DateTime.Now - strategyItem.update_time).TotalSeconds > 60))
                            {
                                strategyItem.request_securitesAsync(false);
                            }
                        }
                    }

                }
            }
        }
        public void OnSecuritiesHandleTimer(object o, EventArgs e)
        {
            handleRequestSecurities();
        }

        /// <summary>
        /// Saves the active item. A checked, visible recommended item takes precedence; otherwise
        /// the checked item is saved, provided its condition is not empty.
        /// </summary>
        public void Save()
        {
            if (this.ReCommandStragy != null && this.ReCommandStragy.IsVisible && this.ReCommandStragy.isChecked)
            {
                // Swaps the recommended handler for the normal one, so once saved the item behaves
                // like any loaded strategy block.
                ReCommandStragy.button.Checked -= this.OnReCommandItemCheckMode;
                ReCommandStragy.button.Checked += new RoutedEventHandler(this.OnItemCheckMode);
                ReCommandStragy.IsAutoQueryIwencai = false;
                ReCommandStragy.Save();
                personal_center.instance.SetValue("function_set/information/show_recomment_strategy", "false", true);
                AdornerHelper.SetIsShowAdorner(ReCommandStragy, false);
                var btn = ReCommandStragy.button;
                this.ReCommandStragy = null; //保存后的板块选中流程
                // btn was captured before the field was cleared, so the mode update still reaches
                // this item's button.
                OnItemCheckMode(btn, null);
            }
            else if (this.CheckingItem != null && this.CheckingItem.IsVisible && this.CheckingItem.isChecked)
            {
                // An empty condition cannot be saved. The user is told, and the item stays in edit
                // mode.
                if (string.IsNullOrEmpty(this.CheckingItem.IwencaiQuery))
                {
                    var message = new NotifyBox { Mode = NotifyType.OnlyMessage };
                    message.SetMessageContentKey("BlockStrategyHelperBarWidget.TipNeedCondition");
                    message.MessageTitle.Visibility = Visibility.Collapsed;
                    message.LeftButton.Visibility = Visibility.Collapsed;
                    message.RightButton.SetContentKey("Widgets.Common.Ok");
                    var icon = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.About") { SizePattern = Weldalio.UI.Controls.IconSizePattern.Pattern9 };
                    message.ImageLabel.Content = icon;
                    var win = message.MakeNotifyWindow(message, "Common.Tip", 310, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this));
                    var wi = win.ShowDialog().Value;
                    if (wi)
                    {
                        win.Close();
                    }
                    this.CheckingItem.isEdit = true;
                }
                else
                {
                    // Saves and leaves edit mode. ModifyingStrategy is cleared first, so
                    // OnItemCheckMode sets the siblings back to normal mode.
                    this.CheckingItem.IsAutoQueryIwencai = false;
                    this.CheckingItem.Save();
                    this.ModifyingStrategy = null;
                    OnItemCheckMode(this.CheckingItem.button, null);
                    // Not awaited. The store sync runs in the background, and save_blocks logs its
                    // errors.
                    save_blocks();
                }
            }
        }
        /// <summary>
        /// True while syncUpdate is in flight.
        /// </summary>
        bool isSaving = false;
        /// <summary>
        /// A call that arrives while a sync is running returns at once and is not queued. finally
        /// clears the flag after success or failure.
        /// </summary>
        private async Task save_blocks()
        {
            if (isSaving)
            {
                return;
            }
            isSaving = true;
            try
            {
                await BlockStockManager.current.syncUpdate();
            }
            catch (Exception ex)
            {
                Logger.Error($"策略板块左侧控件 {ex.Message} {ex.StackTrace}", true);
            }
            finally
            {
                isSaving = false;
            }
        }

        /// <summary>
        /// Applies a new condition to the item being edited, if it is visible and checked, then
        /// fetches its securities. While the name still equals the old condition, the name follows
        /// the new one and is stored through UpdateNameToBlock. An item named and queried A becomes
        /// B in both; a renamed item keeps its name.
        /// </summary>
        public void set_query(string msg)
        {
            if (this.ModifyingStrategy != null && this.ModifyingStrategy.IsVisible && this.ModifyingStrategy.isChecked)
            {
                if(this.ModifyingStrategy.IwencaiQuery == this.ModifyingStrategy.showname)
                {
                    this.ModifyingStrategy.showname = msg;
                    BlockStockManager.current.UpdateNameToBlock(this.ModifyingStrategy.block.id, msg);
                }
                this.ModifyingStrategy.IwencaiQuery = msg;
                this.ModifyingStrategy.request_securitesAsync(true);
            }
        }
        /// <summary>
        /// Checks the item whose query matches msg. Before the first load, with an empty panel, the
        /// list is built later anyway, so only the delayed check is set up.
        /// </summary>
        public void set_query_check(string msg)
        {
            
            if (!this.isFirstLoaded && this.StrategyPanel.Children.Count <= 0)
            {
                delay_set_check(msg);
                return;
            }
            else
            {
                // Otherwise the feed stops, the panel is emptied and StartDataFeed, seeing
                // isFirstLoaded false, reloads every entry before the delayed check runs.
                StopDataFeed();
                this.isFirstLoaded = false;
                this.StrategyPanel.Children.Clear();
                StartDataFeed();

                delay_set_check(msg);
            }
        }

        /// <summary>
        /// Checks the item whose query matches msg about one second later, after the list has been
        /// rebuilt. Each call replaces the previous Tick handler, so only the latest query runs.
        /// </summary>
        private void delay_set_check(string msg)
        {
            this.temp_request_timer.Stop();
            this.temp_request_timer.Interval = new TimeSpan(0, 0, 1);
            this.temp_request_timer.Start();
            if (this.temp_request_handler != null)
            {
                temp_request_timer.Tick -= this.temp_request_handler;
            }
            this.temp_request_handler = new EventHandler((sender, e) =>
            {
                if(CheckingItem != null)
                {
                    // A request still running for the current item is cancelled before the check
                    // moves.
                    CheckingItem.CancelRequest();
                }
                string temp = msg;
                foreach (object child in this.StrategyPanel.Children)
                {
                    if (child is StrategyItem)
                    {
                        StrategyItem strategyItem = child as StrategyItem;
                        // Matches on the exact query text, and each matching item is checked, in
                        // panel order.
                        if (strategyItem.IwencaiQuery == temp)
                        {
                            strategyItem.isChecked = true;
                        }
                    }
                }
                // Stopping inside the handler makes the timer fire once per delay_set_check call.
                this.temp_request_timer.Stop();
            });
            temp_request_timer.Tick += this.temp_request_handler;
        }

        public void set_securities(StrategryResult result)
        {
            
        }

        /// <summary>
        /// Discards the active edit. A never-saved new item (block IsBad) is hidden and the check
        /// falls back to PreckingItem. If PreckingItem is not visible, the hidden item itself casts
        /// NoStrategy or Nomal, depending on whether any strategy blocks are stored, and its
        /// condition is cleared. An existing item reverts through its own Cancel.
        /// </summary>
        public void Cancel()
        {
            if (this.CheckingItem != null && this.CheckingItem.IsVisible && this.CheckingItem.isChecked)
            {
                //新建未保存的策略板块
                if (this.CheckingItem.block.IsBad)
                {
                    this.CheckingItem.Visibility = Visibility.Collapsed;
                    this.ModifyingStrategy = null;
                    //回退到上一个选中的策略板块
                    if(this.PreckingItem != null && this.PreckingItem.IsVisible)
                    {
                        this.PreckingItem.isChecked = true;
                    }else
                    {
                        //没有策略板块
                        if(BlockStockManager.current.GetStragyBlockList().Count == 0)
                        {
                            this.CheckingItem.CastResult(ResultType.NoStrategy);
                        }else
                        {
                            this.CheckingItem.CastResult(ResultType.Nomal);
                        }
                        //清空当前策略板块的条件
                        CheckingItem.IwencaiQuery = string.Empty;
                        CheckingItem.CastQuery();
                        // Sets the sibling widgets to normal mode, since ModifyingStrategy was
                        // cleared above.
                        OnItemCheckMode(this.CheckingItem.button, null);
                    }
                }
                else
                {
                    //已存在的板块
                    this.ModifyingStrategy = null;
                    this.CheckingItem.Cancel();
                    // ModifyingStrategy is already null, so this also returns the siblings to
                    // normal mode.
                    OnItemCheckMode(this.CheckingItem.button, null);
                }
            }
        }

        /// <summary>
        /// Makes the checked visible item ModifyingStrategy and puts it in edit mode. Sibling modes
        /// are not changed here.
        /// </summary>
        public void Edit()
        {
            if (this.CheckingItem != null && this.CheckingItem.IsVisible && this.CheckingItem.isChecked)
            {
                this.CheckingItem.isEdit = true;
                this.ModifyingStrategy = this.CheckingItem;
            }
        }

        /// <summary>
        /// Write-only. The next StartDataFeed uses the stored query and then clears it.
        /// </summary>
        public string SetNewStrategyBtnMsg { set { AddNewStrategy = value; } }

        //声明pool类型
        public PoolType _CurrentPoolType = PoolType.CustomPool;
        /// <summary>
        /// Setting LiquidityPool hides the new-strategy button, turns off drag tips and adds two
        /// pool tags that share one group name, the first checked and the second unchecked. Any
        /// other value is only stored.
        /// </summary>
        public PoolType CurrentPoolType
        {
            get
            {
                return _CurrentPoolType;
            }
            set
            {
                _CurrentPoolType = value;
                if (value == PoolType.LiquidityPool)
                {
                    if (NewStrategy != null)
                    {
                        NewStrategy.Visibility = Visibility.Collapsed;
                    }
                    item = MakeNegativeStockPoolItem("利空股票池", Visibility.Visible, 0, "IntelligetnGrouping");
                    StrategyPanel.Children.Add(item);

                    WeldalioTag tag = MakeNegativeStockPoolItem("近日复牌股票池", Visibility.Collapsed, 1, "IntelligetnGrouping");
                    tag.IsChecked = false;
                    StrategyPanel.Children.Add(tag);
                    this.BSDrag.IsNeedShowTip = false;
                }
            }
        }
        WeldalioTag PoolItem;
        /// <summary>
        /// Builds one pool tag, a bordered label inside a WeldalioTag in group GroupName. Checking
        /// it clears its background, reports the click, stores the pool type in Tag and raises
        /// NegativePoolVsFilterBoard with SelectIndex. Unchecking it gives the border the F3
        /// background.
        /// </summary>
        WeldalioTag MakeNegativeStockPoolItem(string _Content, Visibility isVisibleImgLab, int SelectIndex, string GroupName)
        {
            Grid pool = new Grid();
            var poolLabel = new Weldalio.Sdk.Controls.TextLabel()
            {
                Text = _Content,
                Height = 48,
                Width = 160,
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(12, 0, 6, 0)
            };
            try
            {
                pool.Children.Add(poolLabel);
            }

            catch { }

            var border = new Border()
            {
                BorderThickness = new Thickness(1),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Child = pool
            };
            border.SetBorderBrushKey(BrushKeys.L2);
            // PoolItem is reassigned on each call, so after the setter runs it refers to the last
            // tag made. That is the tag FilterBoardClick unchecks.
            PoolItem = new WeldalioTag
            {
                Height = strategy_height,
                Padding = ThickNessHelper.zero,
                Content = border,
                Margin = strategy_thicknetss,
                IsChecked = new bool?(true)
            };
            PoolItem.GroupName = GroupName;
            PoolItem.Unchecked += (sender, e) =>
            {
                border.SetBackgroundKey(BrushKeys.F3);
            };
            PoolItem.Checked += (sender, e) =>
            {
                border.SetBackgroundKey(BrushKeys.Transparent);
                WeldalioBratenor.Current.SendActionAnywhere(25021, PageNames.FavouritesPage, BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.Reject, new string[] { _Content, "智能分组" });
            };
            PoolItem.SizeChanged += ((sender, e) =>
            {
                if (e.NewSize.Height > 0)
                {
                    pool.Height = e.NewSize.Height;
                    pool.Width = Math.Max(0, e.NewSize.Width);
                }
            });
            PoolItem.Checked += new RoutedEventHandler((sender, e) =>
            {
                Tag = _CurrentPoolType;
                StrategyHelp.NegativePoolVsFilterBoard?.Invoke(this, SelectIndex);
            });
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(BlockStrategyHelperBarWidget_IsVisibleChanged);
            return PoolItem;
        }

        /// <summary>
        /// Listens to NegativePoolVsFilterBoard only while this widget is visible, and stops once
        /// it is hidden.
        /// </summary>
        private void BlockStrategyHelperBarWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
               StrategyHelp.NegativePoolVsFilterBoard += FilterBoardClick;
            }
            else
            {
               StrategyHelp.NegativePoolVsFilterBoard -= FilterBoardClick;
            }

        }

        /// <summary>
        /// Unchecks PoolItem when the Tag of the widget raising the event is the custom pool and
        /// the index is 1.
        /// </summary>
        private void FilterBoardClick(object sender,int index)
        {
            var widget = sender as Widget;
            if (widget.Tag is PoolType poolType && poolType == PoolType.CustomPool && index == 1)
            {
                PoolItem.IsChecked = false;
            }
        }
        public void HandleThemeColorChanged()
        {

        }
    }
}
