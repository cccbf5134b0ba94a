/*
 * Builds a bottom status bar with three parts: a left menu button, a row of quote bars held by
 * NewQuoteBarManager, and a right-docked strip with a status board, a network icon, a search icon
 * and a rotating ad link. Quote bars are loaded from StatusXmlManager's cached collection on a
 * background task, renumbered, and capped at five. The configuration dialog edits that same cache,
 * and on save the existing bars are retargeted to the new selection. Size changes on the widget or
 * on the bar manager feed WidthAdaptation, which picks a full, reduced or collapsed state for each
 * bar. Ads arrive through SetData or SetAds and are rotated by a timer that runs off the UI thread
 * and reaches the controls through the Dispatcher.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Tip;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Link = Weldalio.Common.Link;
using AdRequester = Weldalio.Common.AdRequester;
using NetworkStatusIcon = Weldalio.Common.NetworkStatusIcon;
using Func = Weldalio.Common.Func;
using PassToFunction = Weldalio.Common.PassToFunction;
using Function = Weldalio.Common.Function;
using ParamName = Weldalio.Common.ParamName;
using action = Weldalio.Common.action;
using Brushes = System.Windows.Media.Brushes;
using PageNames = Weldalio.Context.Misc.PageNames;
using LumiPrimary = Weldalio.Sdk.ModuleModel.LumiPrimary;

namespace Weldalio.Widgets {
    /// <summary>
    /// Widget placed as the application's status bar; its root is a DockPanel whose children are
    /// added in the constructor.
    /// </summary>
    public class NewStatusBarWidget : Widget, IWeekEventFont, ISetADS, ISealedContainerInterface {
        private Label settleLab;
        /// <summary>
        /// Hosts the quote bars; its SizeChanged event drives shrinking in
        /// QuoteBarManagerSizeChanged.
        /// </summary>
        private NewQuoteBarManager quoteBarManager = new NewQuoteBarManager();
        /// <summary>
        /// Applied as operateDock.MinWidth, so the right strip keeps at least 240 px and the quote
        /// bars only get what is left.
        /// </summary>
        private readonly double operateMaxWidth = 240;
        /// <summary>
        /// Shared height for the left button, the icons, the ad label and the legacy sidebar menu.
        /// </summary>
        private readonly double defaultHeight = 26;
        TextWrappingTextBlock AdsTextBlock { get; } = new TextWrappingTextBlock
        {
            TextWrapping = TextWrapping.NoWrap
        };
        DockPanel rootPanel = new DockPanel
        {
            LastChildFill = false
        };
        /// <summary>
        /// The initial capacity of 20 matches the cap in SetData, which stops copying links at 20.
        /// </summary>
        List<Link> m_ad_info_arrary = new(20);
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so _timer_elapsed reaches
        /// the UI only through Dispatcher.Invoke.
        /// </summary>
        Timer _timer = new Timer();
        /// <summary>
        /// Position of the link now shown; _timer_elapsed wraps it to 0 once it reaches
        /// m_cur_show_ads_max.
        /// </summary>
        int m_cur_show_ads_index;
        /// <summary>
        /// Set to the link count at the end of SetData.
        /// </summary>
        int m_cur_show_ads_max = 0;
        /// <summary>
        /// Fixed width reserved on the left when settleLab is the left button; the label's measured
        /// width is not used.
        /// </summary>
        double settleWidth = 32;
        DockPanel operateDock = new DockPanel
        {
            LastChildFill = false
        };

        /// <summary>
        /// Network models added while one config dialog is open, recorded so Cancel can remove them
        /// from the shared cache again.
        /// </summary>
        List<QuoteBarDataModel> _addNetModels = new List<QuoteBarDataModel>();
        /// <summary>
        /// Network models removed during the open dialog, re-added by Cancel; both lists are
        /// cleared each time ConfigBoardShow starts.
        /// </summary>
        List<QuoteBarDataModel> _removeNetModels = new List<QuoteBarDataModel>();
        readonly LegacySideBarFeatureMenu legacySideBarFeatureMenu;
        /// <summary>
        /// Set once in the constructor; it selects which left button is shown and which width
        /// LeftReservedWidth reports.
        /// </summary>
        bool _useLeftSideBarMenu = false;

        /// <summary>
        /// Always reports false, and assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember { get => false; set { /* NOP */ } }
        private StatusXmlManager dataManager => StatusXmlManager.Instance;
        private double LeftReservedWidth => _useLeftSideBarMenu ? legacySideBarFeatureMenu.Button.ActualWidth : settleWidth;
        /// <summary>
        /// Example: ActualWidth 1000, operateDock 240 and settleWidth 32 give 728 px for the quote
        /// bars.
        /// </summary>
        private double quoteBarsUsableWidth => ActualWidth - ((FrameworkElement)operateDock).ActualWidth - LeftReservedWidth;

        /// <summary>
        /// Child order matters. The left button and quoteBarManager use the DockPanel default left
        /// dock, and operateDock is docked right; LastChildFill is false, so no child stretches
        /// into the remaining space.
        /// </summary>
        public NewStatusBarWidget(ViewableModule parentMoudle) : base(parentMoudle) {
            Child = rootPanel;
            SetBackgroundKey(BrushKeys.F2);
            // Right-clicking anywhere on the bar offers the index configuration dialog.
            ContextMenu = MakeIndexConfiggerMenu();
            legacySideBarFeatureMenu = new LegacySideBarFeatureMenu(defaultHeight);
            settleLab = new Label() {
                Padding = new Thickness(10, 0, 0, 0),
                Content = new WeldalioIcon("DrawingGroup.LeftSideBar.Menu") {SizePattern = IconSizePattern.Twelve, IconStretch = Stretch.None},
                VerticalContentAlignment = VerticalAlignment.Center,
                Height = defaultHeight
            };
            settleLab.MouseLeftButtonDown += SettleIconClick;

            // Both size handlers end in WidthAdaptation; this one handles growth and
            // QuoteBarManagerSizeChanged handles shrinking.
            this.SizeChanged += StatusBarWidgetSizeChanged;
            this.quoteBarManager.SizeChanged += QuoteBarManagerSizeChanged;

            // InitStatusBar is async void and returns at its first await, so the constructor
            // continues while models load; the bars are added later through the Dispatcher.
            InitStatusBar();

            var board = ModuleHost.CreateWidget(WidgetKeys.SystemStatusBoard);
            board.Background = Brushes.Transparent;
            board.Margin = new Thickness(0, 0, 4, 0);
            board.VerticalAlignment = VerticalAlignment.Center;
            // The function is assigned only when the created board implements IFunctionSettable.
            if (board is IFunctionSettable boardFunc) {
                boardFunc.weldalio_func = weldalio_function.static_widget_market_selection;
            }

            var networkStatusIcon = new NetworkStatusIcon() {
                Background = Brushes.Transparent,
            };
            networkStatusIcon.IconButton.Margin = new Thickness(0);
            networkStatusIcon.IconButton.Height = 16;
            networkStatusIcon.IconButton.Width = 16;
            networkStatusIcon.IconButton.Padding = new Thickness(0);
            networkStatusIcon.Height = defaultHeight;
            networkStatusIcon.Margin = new Thickness(2, 0, 2, 0);

            var searchLabel = new Label() {
                ToolTip = "键盘精灵",
                Background = Brushes.Transparent,
                Cursor = Cursors.Hand,
                VerticalContentAlignment = VerticalAlignment.Center,
                Height = defaultHeight,
                Content = new WeldalioIcon("DrawingGroup.Search"),
                Margin = new Thickness(2, 0, 2, 0),
                BorderThickness = ThickNessHelper.zero
            };

            searchLabel.Background = Brushes.Transparent;
            // Opens the keyboard helper on the parent window, then reports the click through
            // WeldalioBratenor with fixed labels.
            searchLabel.MouseLeftButtonUp += (sender, e) => {
                WeldalioWindowExtension.PopupKeyboardElf(ParentWindow);
                WeldalioBratenor.Current.SendActionAnywhere(25036, PageNames.GlobalPage, BratenorInputDevice.MouseLeftButtonClick, BratenorUserInput.MouseLeftButtonDown, BratenorBurying.Event, new string[] { "按键", "键盘精灵" });
            };

            // Forwards each market change to visible Widget descendants in rootPanel and then to
            // every IMarketChanged descendant; this widget's own MarketChanged override does
            // nothing.
            DataService.MarketChanged += (sender, e) => {
                foreach (var widget in rootPanel.FindVisualChildren<Widget>()) {
                    if (widget.IsVisible) {
                        widget.MarketChanged(e.market);
                    }
                }
                foreach (var widget in rootPanel.FindVisualChildren<IMarketChanged>()) {
                    widget.MarketChanged(e.market);
                }
            };

            var adsLabel = new Label {
                Content = AdsTextBlock,
                Cursor = Cursors.Hand,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Height = defaultHeight,
                Margin = new Thickness(0, 0, 2, 0),
                Background = Brushes.Transparent,
            };
            // The ad text is hidden in Lumi child mode, the same condition that selects the legacy
            // sidebar menu below; while it is hidden, _timer_elapsed skips rotation.
            AdsTextBlock.Visibility = LumiSystemSupport.IsLumiEnabledAtStartup() && LumiPrimary.PrimaryModeRuntime.IsLumiChild ? Visibility.Collapsed : Visibility.Visible;
            AdsTextBlock.Text = "";
            AdsTextBlock.TextDecorations = TextDecorations.Underline;
            AdsTextBlock.VerticalAlignment = VerticalAlignment.Center;

            // In a DockPanel the first child docked Right sits at the far right, so from the right
            // edge the order is board, network icon, search icon, ad label.
            operateDock.AddChild(board, Dock.Right);
            operateDock.AddChild(networkStatusIcon, Dock.Right);
            operateDock.AddChild(searchLabel, Dock.Right);
            operateDock.AddChild(adsLabel, Dock.Right);
            operateDock.MinWidth = operateMaxWidth;

            // Lumi child mode uses the legacy sidebar button as the left element; otherwise
            // settleLab is used. LeftReservedWidth follows this choice through
            // _useLeftSideBarMenu.
            if (LumiSystemSupport.IsLumiEnabledAtStartup() && LumiPrimary.PrimaryModeRuntime.IsLumiChild) {
                this._useLeftSideBarMenu = true;
                this.rootPanel.Children.Add(this.legacySideBarFeatureMenu.Button);
                this.legacySideBarFeatureMenu.Loaded();
            }
            else {
                this._useLeftSideBarMenu = false;
                this.rootPanel.Children.Add(this.settleLab);
            }
            this.rootPanel.Children.Add(this.quoteBarManager);
            this.rootPanel.Children.Add(this.operateDock);
            DockPanel.SetDock(this.operateDock, Dock.Right);

            // textWidth is a constant, so MaxWidth becomes 150 here; SetAds may later replace it
            // with its own width.
            var textWidth = "150";
            this.AdsTextBlock.MaxWidth = !string.IsNullOrEmpty(textWidth) ? System.Convert.ToDouble(textWidth) : 100;
            // The callback is subscribed only when status-bar ads are enabled. It is marshalled
            // with BeginInvoke because SetData touches the ad TextBlock.
            if (Helpers.GetSpecialConfig(Functions.EnableStatusBarADS)) {
                Singleton<AdRequester>.GetInstance().AdCallBack +=
                      (object Links) => {
                          Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                              SetData(Links);
                          }));
                      };
            }

            // Runs the action of the link currently shown, then reports the click with that link's
            // text.
            AdsTextBlock.MouseDown += (sender, e) => {
                var ctrl = sender as TextBlock;
                this.on_click_ads_button(sender, e);
                WeldalioBratenor.Current.SendActionAnywhere(25055, PageNames.GlobalPage, BratenorInputDevice.MouseLeftButtonClick, BratenorUserInput.MouseLeftButtonDown, BratenorBurying.Event, new string[] { ctrl.Text, "右下运营位" });
            };

            // 1000 * 60 * 3 = 180000 ms, so the ads rotate every three minutes until SetAds sets
            // another interval.
            _timer.Interval = (1000 * 60 * 3);
            _timer.Elapsed += _timer_elapsed;
            _timer.Start();
            return;
        }

        /// <summary>
        /// The timer is stopped first so no rotation tick runs while the link list is replaced. The
        /// Invoke at Send priority blocks until the UI thread has applied the width and data, then
        /// the timer restarts with the given interval in milliseconds. An exception is swallowed,
        /// and any later steps, including the restart, are skipped.
        /// </summary>
        public void SetAds(object links, double interval, double textWidth) {
            try {
                this._timer.Stop();
                this.Dispatcher.Invoke(new Action(() => {
                    this.AdsTextBlock.MaxWidth = textWidth;
                    this.SetData(links);
                }), System.Windows.Threading.DispatcherPriority.Send);
                this._timer.Interval = interval;
                this._timer.Start();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// The dialog edits dataManager.cacheDataModelCollection in place. RequestFullName is
        /// awaited before FillData so the tags are built after it completes, and ShowDialog blocks
        /// until Save or Cancel closes the window.
        /// </summary>
        async void ConfigBoardShow() {
            _addNetModels.Clear();
            _removeNetModels.Clear();
            WeldalioBratenor.Current.SendActionAnywhere(25149, PageNames.GlobalPage, BratenorInputDevice.MouseLeftButtonClick, BratenorUserInput.MouseLeftButtonDown, BratenorBurying.Event, new string[] { "底部指数栏设置" });
            var ColorSettingWindow = new ColorSettingWindow("SettingDialog.StatusBar");
            var newQuoteBarConfigBoard = new NewQuoteBarConfigBoard();
            await dataManager.RequestFullName();
            FillData(newQuoteBarConfigBoard);
            // Add and remove take effect on the shared cache immediately; the two lists are the
            // only record Cancel has for undoing them.
            newQuoteBarConfigBoard.AddNetModel += model => {
                dataManager.cacheDataModelCollection.NetWorkModels.Add(model);
                _addNetModels.Add(model);
            };
            newQuoteBarConfigBoard.RemoveNetModel += model => {
                dataManager.cacheDataModelCollection.NetWorkModels.Remove(model);
                _removeNetModels.Add(model);
            };
            ColorSettingWindow.Width = 659;
            ColorSettingWindow.Height = 505;
            ColorSettingWindow.SizeToContent = SizeToContent.Manual;
            ColorSettingWindow.AddColumnDefinitions(100, GridUnitType.Star);
            ColorSettingWindow.AddRowDefinitions(115, GridUnitType.Pixel);
            ColorSettingWindow.AddRowDefinitions(288, GridUnitType.Pixel);
            ColorSettingWindow.AddElement(newQuoteBarConfigBoard.makeTopLayout(), 0, 0);
            var middeLayoutString = newQuoteBarConfigBoard.makeMiddleLayout("常用指数");
            ColorSettingWindow.AddElement(middeLayoutString, 0, 1);
            var btn_default = new WeldalioSecondaryButton() {
                ContentKey = "Common.ResetDefault",
                Margin = new Thickness(12, 0, 12, 0)
            };
            // Marks the board changed and rebuilds it from the reset cache, so a later Save writes
            // the defaults even if nothing else is touched.
            btn_default.Click += (sender, e) => {
                newQuoteBarConfigBoard.isChanged = true;
                dataManager.ResetCacheCollection();
                FillData(newQuoteBarConfigBoard);
            };
            ColorSettingWindow.AddButton(btn_default, Dock.Left);
            var btn_cancel = new WeldalioSecondaryButton() {
                ContentKey = "Common.DialogCancel",
                Margin = new Thickness(0, 0, 12, 0),
                MinWidth = 60
            };

            // Undoes this session's network edits in reverse: added models are removed, then
            // removed models are re-added, and the dialog closes with false.
            btn_cancel.Click += (sender, e) => {
                _addNetModels.ForEach(item => dataManager.cacheDataModelCollection.NetWorkModels.Remove(item));
                _removeNetModels.ForEach(item => dataManager.cacheDataModelCollection.NetWorkModels.Add(item));
                ColorSettingWindow.CloseDialog(false);
            };
            ColorSettingWindow.AddButton(btn_cancel, Dock.Right);
            var btn_save = new WeldalioPrimaryButton() {
                ContentKey = "Common.DialogSave",
                Margin = new Thickness(12, 0, 12, 0)
            };
            // Saving needs at least one selected index; otherwise a tip is shown on the middle
            // layout and the dialog stays open.
            btn_save.Click += (sender, e) => {
                if (newQuoteBarConfigBoard.SelectCount == 0) {
                    TippBox.Show("", Languages.GetCurrentLanguageText("请至少添加一个指数"), middeLayoutString, System.Windows.Controls.Primitives.PlacementMode.Center, 2);
                    return;
                }
                // Selected models are numbered 1, 2, 3… in on-screen order. Visible unselected
                // ones get 999, the value that InitStatusBar and FillData treat as hidden.
                // Collapsed tags are skipped because they mirror models that are already selected.
                if (newQuoteBarConfigBoard.isChanged) {
                    int index = 1;
                    foreach (var item in newQuoteBarConfigBoard.selectedList) {
                        (item.model as QuoteBarDataModel).Index = index++;
                    }
                    foreach (var item in newQuoteBarConfigBoard.unSelectedList) {
                        if (item.Visibility == Visibility.Visible) {
                            ((item as IDataModelGettable).model as QuoteBarDataModel).Index = 999;
                        }
                    }

                    dataManager.SaveCollection();
                }
                // IsChange is set and the bars are reconciled even when the board reports no
                // change.
                StatusXmlManager.Instance.IsChange = true;
                ConfigBoardSaveButton(newQuoteBarConfigBoard.selectedList.Select(it => it.model as QuoteBarDataModel));
                ColorSettingWindow.CloseDialog(true);

            };
            ColorSettingWindow.AddButton(btn_save, Dock.Right);
            ColorSettingWindow.ShowDialog();
        }

        /// <summary>
        /// On a worker thread, each local model's Default is set to its position (0, 1, 2…) and
        /// each network model's Default to -1. Any correction sets IsChange. Models whose Index is
        /// not 999 are collected and sorted by Index.
        /// </summary>
        private async void InitStatusBar() {
            await Task.Run(() => {
                var xmlManager = StatusXmlManager.Instance;
                var arrayList = new List<QuoteBarDataModel>();

                int i = 0;
                foreach (var item in xmlManager.cacheDataModelCollection.LocalModels) {
                    if (item.Default != i) {
                        xmlManager.IsChange = true;
                        item.Default = i;
                    };
                    if (item.Index != 999) {
                        arrayList.Add(item);
                    }
                    i = i + 1;
                }

                foreach (var item in xmlManager.cacheDataModelCollection.NetWorkModels) {
                    if (item.Default != -1) {
                        xmlManager.IsChange = true;
                        item.Default = -1;
                    };
                    if (item.Index != 999) {
                        arrayList.Add(item);
                    }
                }

                arrayList.Sort((x, y) => x.Index.CompareTo(y.Index));

                // On the UI thread, the first five sorted models are renumbered 1 to 5 and get
                // bars; the rest get Index 999. Example: indices 2, 5, 7, 9, 10, 12 become 1 to 5,
                // and the sixth becomes 999. The collection is saved only if something changed,
                // and the cached collection is then set to null.
                Dispatcher.InvokeAsync(delegate () {
                    for (var j = 0; j < arrayList.Count; j++) {
                        if (j > 4) {
                            arrayList[j].Index = 999;
                            xmlManager.IsChange = true;
                        }
                        else {
                            var QuoteBarDataModel = arrayList[j];
                            if (QuoteBarDataModel.Index != j + 1) {
                                QuoteBarDataModel.Index = j + 1;
                                xmlManager.IsChange = true;
                            }
                            var QuoteBar = new NewQuoteBar()
                            {
                                name = Languages.GetCurrentLanguageText(QuoteBarDataModel.Name),
                                security = new Security(QuoteBarDataModel.Market, QuoteBarDataModel.Code)
                            };
                            quoteBarManager.AddQuoteBar(QuoteBar);
                        }
                    }
                    if (xmlManager.IsChange) {
                        xmlManager.SaveCollection();
                    }
                    xmlManager.cacheDataModelCollection = null;
                });
            });
        }

        /// <summary>
        /// Walks the new models and the existing bars in lockstep. While both have entries, an
        /// existing bar is retargeted to the new security and name. Surplus models add bars and
        /// surplus bars are removed. Example: 3 bars and 5 models retarget 3 and add 2; 5 bars and
        /// 2 models retarget 2 and remove 3.
        /// </summary>
        void ConfigBoardSaveButton(IEnumerable<QuoteBarDataModel> model) {
            var modelList = model.ToList();
            // quoteBars returns a new list on each read, so adding or removing a bar leaves this
            // list and its Count unchanged.
            var oldQuoteBars = quoteBarManager.quoteBars;

            bool newListEnd = false;
            bool oldListEnd = false;
            int newI = 0, oldI = 0;
            while (true) {
                if (newListEnd && oldListEnd) {
                    break;
                }
                if (!newListEnd && !oldListEnd) {
                    oldQuoteBars[oldI].security = new Security(modelList[newI].Market, modelList[newI].Code);
                    oldQuoteBars[oldI].name = Languages.GetCurrentLanguageText(modelList[newI].Name);
                }
                else {
                    if (!newListEnd) {
                        var QuoteBar = new NewQuoteBar()
                        {
                            name = Languages.GetCurrentLanguageText(modelList[newI].Name),
                            security = new Security(modelList[newI].Market, modelList[newI].Code)
                        };
                        quoteBarManager.AddQuoteBar(QuoteBar);
                    }
                    else if (!oldListEnd) {
                        quoteBarManager.RemoveQuoteBar(oldQuoteBars[oldI]);
                    }
                }
                newI += 1;
                oldI += 1;
                newListEnd = newI < modelList.Count ? false : true;
                oldListEnd = oldI < oldQuoteBars.Count ? false : true;
            }

            // The bar set has changed, so the states are recomputed for the current free width.
            WidthAdaptation(quoteBarsUsableWidth);
        }

        /// <summary>
        /// Every bar starts reduced. Bars past the fitting count are collapsed, and leftover width
        /// then expands bars from the first one onward until one does not fit. Example: usable 600
        /// and required 500 leave 100; reduceWidth values of 40, 40, 40 expand the first two (60
        /// and 20 remain) and keep the third reduced (-20).
        /// </summary>
        private void WidthAdaptation(double usableWidth) {
            // A NaN or non-positive width, as before the first layout, leaves every bar state as
            // it is.
            if (double.IsNaN(usableWidth) || usableWidth <= 0) {
                return;
            }
            var quoteBars = quoteBarManager.quoteBars;
            // 最多能完整显示的QuoteBar个数和所需宽度
            var countAndWidth = quoteBarManager.GetCanVisibilityCount(usableWidth);
            // 每个QuoteBar应有的状态
            var barState = new List<QuoteBarState>();
            for (int i = 0; i < quoteBars.Count; i++) {
                barState.Add(QuoteBarState.VisbilityAndReduce);
            }
            if (countAndWidth.count == quoteBars.Count) {  // 当前拥有的QuoteBar能完整显示，尝试完整显示
                var leftWidth = usableWidth - countAndWidth.width;
                int i = 0;
                foreach (var quoteBar in quoteBars) {
                    leftWidth -= quoteBar.reduceWidth;
                    if (leftWidth < 0) {
                        break;
                    }
                    barState[i++] = QuoteBarState.VisibilityAndShowAll;
                }
            }
            else { // 不能完整显示
                for (int i = countAndWidth.count; i < quoteBars.Count; i++) {
                    barState[i] = QuoteBarState.CollapsedAndShowAll;
                }
                var leftWidth = usableWidth - countAndWidth.width;
                for (int i = 0; i < countAndWidth.count; i++) {
                    leftWidth -= quoteBars[i].reduceWidth;
                    if (leftWidth < 0) {
                        break;
                    }
                    barState[i] = QuoteBarState.VisibilityAndShowAll;
                }
            }
            // 设置QuoteBar的State
            for (int i = 0; i < quoteBars.Count; i++) {
                quoteBars[i].state = barState[i];
            }
        }

        /// <summary>
        /// Every local model gets one tag in the right list. A selected local model, with Index not
        /// 999, is shown as a checked tag keyed by its Index, while an unchecked collapsed copy
        /// keeps its place on the right. Network models appear only when selected. A duplicate
        /// Index overwrites the earlier tag in mixTag.
        /// </summary>
        void FillData(NewQuoteBarConfigBoard newQuoteBarConfigBoard) {
            var dataCollection = dataManager.cacheDataModelCollection;
            var leftTag = new List<WeldalioDragTag>();
            var rightTag = new List<WeldalioDragTag>();
            var mixTag = new Dictionary<int, WeldalioDragTag>();
            for (int i = 0; i < dataCollection.LocalModels.Count; i++) {
                var drag = new WeldalioDragTag(dataCollection.LocalModels[i])
                {
                    Margin = new Thickness(0, 8, 8, 0),
                    Width = 90
                };
                if (dataCollection.LocalModels[i].Index != 999) {
                    drag.HasChecked = true;
                    mixTag[dataCollection.LocalModels[i].Index] = drag;
                    var tag = new WeldalioDragTag(dataCollection.LocalModels[i])
                    {
                        Margin = new Thickness(0, 8, 8, 0),
                        Width = 90
                    };
                    tag.Visibility = Visibility.Collapsed;
                    tag.HasChecked = false;
                    rightTag.Add(tag);
                }
                else {
                    drag.HasChecked = false;
                    rightTag.Add(drag);
                }
            }

            foreach (var item in dataCollection.NetWorkModels) {
                if (item.Index != 999) {
                    var drag = new WeldalioDragTag(item)
                    {
                        Margin = new Thickness(0, 8, 8, 0),
                        Width = 90
                    };
                    drag.HasChecked = true;
                    mixTag[item.Index] = drag;
                }
            }

            // The left list is filled by looking up keys 1 to mixTag.Count in order. Example:
            // indices {1, 2, 3} give the left order 1, 2, 3.
            for (int i = 0; i < mixTag.Count; i++) {
                if (mixTag.TryGetValue(i + 1, out var hdt)) {
                    leftTag.Add(mixTag[i + 1]);
                }
            }

            newQuoteBarConfigBoard.InitItemData(leftTag, rightTag);
        }

        /// <summary>
        /// The menu is rebuilt on every click, so the check marks always reflect the stored
        /// settings; a stored value counts as on when it equals "true" ignoring case.
        /// </summary>
        private void SettleIconClick(object sender, MouseEventArgs args) {
            var ctxMenu = new ContextMenu();

            var menuEnableTable = new MenuItem {
                IsChecked = personal_center.instance.GetValue("LeftSideBar/EnableTable").ToLower() == "true"
            };
            menuEnableTable.set_header_text("LeftSideBar.Menu.EnableTable");
            var menuEnableQuotation = new MenuItem {
                IsChecked = personal_center.instance.GetValue("LeftSideBar/EnableQuotation").ToLower() == "true"
            };
            menuEnableQuotation.set_header_text("LeftSideBar.Menu.EnableQuotation");
            ctxMenu.Items.Add(menuEnableTable);
            ctxMenu.Items.Add(menuEnableQuotation);


            // These items are not checkable, so IsChecked still holds the old state at Click and
            // the stored value becomes its opposite. The sidebar change command then runs on the
            // main window with UpdateSetting set.
            menuEnableTable.Click += (clickSender, e) => {
                personal_center.instance.SetValue("LeftSideBar/EnableTable", menuEnableTable.IsChecked ? "false" : "true", true);
                ConsoleCommands.LeftSideBarChangeCommand.command.Execute(new LeftSideBarChangeEventArgs() { UpdateSetting = true }, Application.Current.MainWindow);
                WeldalioBratenor.Current.SendActionNew(28420, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "表格页启用边栏" });
            };


            menuEnableQuotation.Click += (clickSender, e) => {
                personal_center.instance.SetValue("LeftSideBar/EnableQuotation", menuEnableQuotation.IsChecked ? "false" : "true", true);
                ConsoleCommands.LeftSideBarChangeCommand.command.Execute(new LeftSideBarChangeEventArgs() { UpdateSetting = true }, Application.Current.MainWindow);
                WeldalioBratenor.Current.SendActionNew(28421, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股页启用边栏" });
            };

            // Opens to the right of the clicked label; Handled stops the mouse-down from routing
            // further.
            ctxMenu.PlacementTarget = sender as Label;
            ctxMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            ctxMenu.IsOpen = true;
            args.Handled = true;
        }
        private ContextMenu MakeIndexConfiggerMenu() {
            var contextMenu = new ContextMenu();
            var configMenuItem = new MenuItem();
            configMenuItem.set_header_text("SettingDialog.StatusBar");
            // ConfigBoardShow is async void, so this catch only sees exceptions thrown before its
            // first await.
            configMenuItem.Click += (s, e) => {
                try {
                    this.ConfigBoardShow();
                }
                catch (Exception) {
                }
            };
            contextMenu.Items.Add(configMenuItem);
            contextMenu.Width = 180;
            return contextMenu;
        }

        /// <summary>
        /// Copies up to 20 links when a non-empty List&lt;Link&gt; is given. Otherwise, if ads are
        /// enabled, one fixed fallback link is used. Rotation restarts at index 0 and the first
        /// link is shown at once.
        /// </summary>
        public void SetData(object links) {
            m_ad_info_arrary.Clear();
            m_cur_show_ads_index = 0;
            m_cur_show_ads_max = 1;
            var bannerLinks = links as List<Link>;
            if (bannerLinks != null && bannerLinks.Any()) {
                foreach (var item in bannerLinks) {
                    if (this.m_ad_info_arrary.Count >= 20) {
                        break;
                    }
                    this.m_ad_info_arrary.Add(item);
                }
            }
            else if (Helpers.GetSpecialConfig(Functions.EnableStatusBarADS)) {
                m_ad_info_arrary.Add(new Link { Text = "用户交流群", FontColor = "#FF6600", FuncName = action.web_page, Param = "https://community.example/group.shtml" });
            }

            // With no links and ads disabled the list stays empty, so UpdateAdsText returns and
            // the previous text remains.
            m_cur_show_ads_max = this.m_ad_info_arrary.Count;
            this.UpdateAdsText();
        }

        /// <summary>
        /// MaxWidth caps quoteBarManager at the free width plus one pixel. Adaptation runs only
        /// when the free width exceeds the manager's width and some bar is collapsed or reduced, so
        /// there is room to expand. Example: free 800, manager 700, one bar collapsed.
        /// </summary>
        private void StatusBarWidgetSizeChanged(object sender, SizeChangedEventArgs args) {
            if (IsVisible) {
                if (quoteBarsUsableWidth <= 0) { return; }
                quoteBarManager.MaxWidth = quoteBarsUsableWidth + 1;
                if (quoteBarsUsableWidth > quoteBarManager.ActualWidth) {
                    var collpased = quoteBarManager.IsOneCollapsed();
                    var reduce = quoteBarManager.IsOneReduce();
                    if (!collpased && !reduce) { // QuoteBar没有一个是收缩或者减少宽度的
                        return;
                    }
                    WidthAdaptation(quoteBarsUsableWidth);
                }
            }
        }

        /// <summary>
        /// Fires once the manager's new width reaches the free width, for example 728 against 728,
        /// so the bars are reduced or collapsed to fit.
        /// </summary>
        private void QuoteBarManagerSizeChanged(object sender, SizeChangedEventArgs args) {
            if (quoteBarsUsableWidth - args.NewSize.Width <= 0) {
                WidthAdaptation(quoteBarsUsableWidth);
            }
        }

        /// <summary>
        /// Reads visibility on the UI thread and skips the tick when the ad is hidden or the list
        /// is empty. If ads are enabled but the requester holds no links, a reload starts in the
        /// background and this tick is skipped; the reload's callback feeds SetData. Otherwise the
        /// index advances and wraps, for example 2 to 0 when max is 3.
        /// </summary>
        void _timer_elapsed(object sender, EventArgs e) {
            if (this.Dispatcher.Invoke(() => AdsTextBlock.Visibility) == Visibility.Visible) {
                if (m_ad_info_arrary == null || m_ad_info_arrary.Count <= 0 || m_ad_info_arrary[0] == null) {
                    return;
                }
                if (Helpers.GetSpecialConfig(Functions.EnableStatusBarADS) && !Singleton<AdRequester>.GetInstance().GetLinks().Any()) {
                    Task.Run(() => { Singleton<AdRequester>.GetInstance().InitAdLink(); });
                    return;
                }
                this.m_cur_show_ads_index++;
                if (this.m_cur_show_ads_index >= this.m_cur_show_ads_max) {
                    this.m_cur_show_ads_index = 0;
                }
                this.Dispatcher.Invoke(new Action(() => {
                    this.UpdateAdsText();
                }), System.Windows.Threading.DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// The bounds check covers a click that comes before any links are set; the current link's
        /// function and parameter run with its text passed as extra data.
        /// </summary>
        private void on_click_ads_button(object sender, MouseButtonEventArgs e) {
            if (this.m_cur_show_ads_index < this.m_ad_info_arrary.Count && this.m_cur_show_ads_index >= 0) {
                var function = new Func() {
                    Param = m_ad_info_arrary[m_cur_show_ads_index].Param,
                    FuncName = m_ad_info_arrary[m_cur_show_ads_index].FuncName
                };
                function.DoAction(new PassToFunction {
                    function = Function.status_bar_ads,
                    extra_data = new Dictionary<ParamName, object> {
                                    { ParamName.text, this.m_ad_info_arrary[m_cur_show_ads_index].Text}
                                }
                });
            }
        }

        /// <summary>
        /// Both guards leave the text unchanged when the list is empty or the index is out of
        /// range.
        /// </summary>
        private void UpdateAdsText() {
            if (this.m_ad_info_arrary.Count <= 0) { return; }
            if (this.m_cur_show_ads_index > (this.m_ad_info_arrary.Count - 1)) { return; }

            Link link = this.m_ad_info_arrary[this.m_cur_show_ads_index];
            this.AdsTextBlock.Text = link.Text;
            // If FontColor cannot be converted to a colour, for example when it is malformed, the
            // theme's Orange8 brush is used instead.
            try {
                AdsTextBlock.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(link.FontColor));
            }
            catch {
                AdsTextBlock.SetForegroundKey(BrushKeys.Orange8);
            }
        }

        /// <summary>
        /// The bar does not feed data itself, so these overrides are empty; child widgets get
        /// market changes through the DataService handler in the constructor.
        /// </summary>
        public override void StartDataFeed() { }

        public override void StopDataFeed() { }

        public override void MarketChanged(string market) { }

        /// <summary>
        /// A font size change alters the bar widths, so the states are recomputed for the current
        /// free width.
        /// </summary>
        public void FontSizeChangedEvent(Type managerType, EventArgs e) {
            WidthAdaptation(quoteBarsUsableWidth);
        }
    }
}
