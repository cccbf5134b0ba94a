/*
 * Lets the user edit a stock-picking query in a floating search box and save it as a strategy
 * through the shared SmartStockPickVM.CurIntance view model. When the box's ViewState changes
 * between Edit and ReadOnly, the save, edit and hot-recommendation controls are shown or hidden to
 * match. Every save goes through SafetySaveStrategy, which first runs a content-security check and
 * disables input while the check is pending. If the control is hidden while editing, the box drops
 * to ReadOnly and the text is saved when the strategy page has content. Save failures raised by
 * the view model open a tip that a three-second dispatcher timer closes.
 */
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;
using BratenorKeyInput = Weldalio.Context.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Context.BratenorMouseInput;
using BratenorUserInput = Weldalio.Context.BratenorUserInput;

namespace Weldalio.Widgets
{
    /// <summary>
    /// SmartStockInputDataView.xaml 的交互逻辑
    /// </summary>
    public partial class SmartStockInputDataView : UserControl
    {
        private Cursor _oldCurSor;

        /// <summary>
        /// Read from the static helper on every access rather than cached, so it reflects whatever
        /// context is current at the time.
        /// </summary>
        public IWeldalioContext context => WeldalioContextHelper.WeldalioContext;

        public Weldalio.Core.Interfaces.Interface.DataAccess.IDataAccessor Accessor => WeldalioContextHelper.WeldalioContext?.DataAccessor;

        /// <summary>
        /// These resolve the interface from the context on every access and yield null when the
        /// context itself is null.
        /// </summary>
        public IMiscHelper miscHelper => context?.GetInterface<IMiscHelper>();

        public IWeldalioBratenor weldalioBratenor => context?.GetInterface<IWeldalioBratenor>();

        public IApmCenter apmCenter => context?.GetInterface<IApmCenter>();

        public bool _isEnabled { get; set; } = true;

        /// <summary>
        /// 公告提示定时器
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();

        /// <summary>
        /// 保存失败定时器
        /// </summary>
        private DispatcherTimer dispatcherTimerSaveFailed = new DispatcherTimer();

        /// <summary>
        /// 提示框展示items
        /// </summary>
        private ContextMenu contextMenu = new ContextMenu();

        /// <summary>
        /// 热门推荐弹框
        /// </summary>
        public UIElement AdornerElement
        {
            // Forwards to the search box, so the popup element is stored there rather than in this
            // control.
            get => SearchBox.AdornerElement;
            set => SearchBox.AdornerElement = value;
        }

        public SmartStockInputDataView()
        {
            InitializeComponent();
            // SetResourceReference keeps the tip text tied to the resource key, so the text
            // follows later resource changes.
            limitTip.SetResourceReference(TextBlock.TextProperty, miscHelper.SpecialConfig.GetSpecialResourceKey("SmartStockPick.SavedFailed"));
            // Bindings target the single shared view model, so state set here is seen by every
            // other view that uses CurIntance.
            this.DataContext = SmartStockPickVM.CurIntance;

            // SaveFailed is subscribed only while visible and removed when hidden, so a hidden
            // control opens no tip and each show/hide pair leaves the subscription count
            // unchanged.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(async (object s, DependencyPropertyChangedEventArgs e) =>
             {
                 if ((bool)e.NewValue)
                 {
                     SmartStockPickVM.CurIntance.SaveFailedEvent += SaveFailed;
                 }
                 else
                 {
                     SmartStockPickVM.CurIntance.SaveFailedEvent -= SaveFailed;
                     // Hiding during an edit forces ReadOnly, which also hides the save button and
                     // hot recommendations through OnSearchBoxPropertyChanged. The text is then
                     // saved only on the strategy page with non-empty content.
                     if (SearchBox.ViewState == FloatingSearchBox.InputState.Edit)
                     {
                         SearchBox.ViewState = FloatingSearchBox.InputState.ReadOnly;
                         if (SmartStockPickVM.CurIntance.CurPageIsMyStrategy && !string.IsNullOrEmpty(SmartStockPickVM.CurIntance.SearchContent))
                         {
                             SaveEventArgs args = new SaveEventArgs(SmartStockPickVM.CurIntance.CurPageIsMyStrategy, SmartStockPickVM.CurIntance.SearchContent);
                             // The bool result is ignored; if the security check fails, the save
                             // is silently skipped.
                             await SafetySaveStrategy(args);
                         }
                     }
                 }
             });

            // Mirrors the box's ViewState into button visibility and enabled state.
            SearchBox.PropertyChanged += new System.Windows.PropertyChangedCallback(OnSearchBoxPropertyChanged);
            InitTimer();
        }

        private void OnSearchBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only ViewState changes matter here; a value that is not an InputState is ignored.
            if (e.Property.Name != "ViewState")
            {
                return;
            }

            FloatingSearchBox.InputState inputState;
            if (e.NewValue is FloatingSearchBox.InputState)
            {
                inputState = (FloatingSearchBox.InputState)e.NewValue;
            }
            else
            {
                return;
            }

            // Edit shows the save button and recommendations. Both save buttons are enabled only
            // when the box has text; for example, an empty ContentText disables both.
            if (inputState == FloatingSearchBox.InputState.Edit)
            {
                SmartStockPickVM.CurIntance.HotRecommendShowHandle(true);
                StrategySaveBtn.Visibility = Visibility.Visible;
                EditBtn.Visibility = Visibility.Collapsed;
                if (string.IsNullOrEmpty(SearchBox.ContentText))
                {
                    StrategySaveBtn.IsEnabled = false;
                    ConditionSaveBtn.IsEnabled = false;
                }
                else
                {
                    StrategySaveBtn.IsEnabled = true;
                    ConditionSaveBtn.IsEnabled = true;
                }
            }
            else if (inputState == FloatingSearchBox.InputState.ReadOnly)
            {
                // ReadOnly brings back the edit button. Any other state value changes nothing.
                EditBtn.Visibility = Visibility.Visible;
                StrategySaveBtn.Visibility = Visibility.Collapsed;
                SmartStockPickVM.CurIntance.HotRecommendShowHandle(false);
            }
        }

        private void InitTimer()
        {
            // Each timer closes its popup and stops itself, so it fires once per Start, three
            // seconds later.
            dispatcherTimer.Tick += (object s, EventArgs e) =>
            {
                PublicTip.IsOpen = false;
                dispatcherTimer.Stop();
            };
            dispatcherTimer.Interval = TimeSpan.FromSeconds(3);
            dispatcherTimerSaveFailed.Tick += (object s, EventArgs e) =>
            {
                SavedFailedTip.IsOpen = false;
                dispatcherTimerSaveFailed.Stop();
            };
            dispatcherTimerSaveFailed.Interval = TimeSpan.FromSeconds(3);
        }

        public void ClearSearch(object sender, EventArgs e)
        {
            try
            {
                // Invoke runs synchronously on the UI thread, so callers on other threads block
                // until the box and the view-model query are cleared. Exceptions are reported to
                // APM and not rethrown.
                Dispatcher.Invoke(() =>
                {
                    SearchBox.Clear();
                    SmartStockPickVM.CurIntance.SetQuery(string.Empty);
                });
            }
            catch (Exception ex)
            {
                apmCenter.GenerateWidgetApmInfo("Iwencai_selected_securites_Widget", "ClearSearch", "清空搜索信息", ex);
            }
        }

        /// <summary>
        /// 更新搜索框选中内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void UpdateSelected(object sender, EventArgs e)
        {
            // The action depends on the sender's type. A SelectionInfoModel edits or adds a tagged
            // block, a string is appended as text, and any other sender does nothing.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (sender is SelectionInfoModel item)
                {
                    Inline inline = null;
                    foreach (var child in SearchBox.Paragraph.Inlines)
                    {
                        if (child is InlineUIContainer uiContainer)
                        {
                            // Blocks are matched by Tag against Marking. Only the first match is
                            // handled, because both branches leave the loop.
                            if (uiContainer.Tag?.ToString() == item.Marking)
                            {
                                //空内容 删除
                                if (string.IsNullOrEmpty(item.Content))
                                {
                                    inline = uiContainer;
                                    break;
                                }
                                //重置内容 替换现有内容并搜索
                                else
                                {
                                    (uiContainer.Child as TextBlock).Text = item.Content;
                                    // Replacing a block's text changes the query, so the search is
                                    // re-run on the whole box text.
                                    SmartStockPickVM.CurIntance.DoSearchQuery(SearchBox.ContentText);
                                    return;
                                }
                            }
                        }
                    }
                    //删除 或删除非追加项
                    if (inline != null || string.IsNullOrEmpty(item.Content))
                    {
                        SearchBox.Paragraph.Inlines.Remove(inline);
                        return;
                    }
                    else if (!string.IsNullOrEmpty(item.Marking))
                    {
                        // If nothing matched and the item has a marking, a new tagged TextBlock is
                        // appended, its marking is recorded in SysConditionGuid, and the full text
                        // is searched.
                        InlineUIContainer newBlock = new InlineUIContainer()
                        {
                            Child = new TextBlock() { Text = item.Content },
                            Tag = item.Marking
                        };
                        //输入框追加默认值
                        SearchBox.AppendText(newBlock);
                        SearchBox.SysConditionGuid.Add(item.Marking);
                        SmartStockPickVM.CurIntance.DoSearchQuery(SearchBox.ContentText);
                        return;
                    }
                    else
                    {
                        //重置输入框内容
                        SearchBox.ContentText = item.Content;
                        // Without a marking, the content replaces the entire box text, and no
                        // search is started here.
                        return;
                    }
                }
                else if (sender is string content)
                {
                    SearchBox.AppendText(content);
                }
            }));
        }

        /// <summary>
        /// 切换tab页搜索框状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ResetSearchContent(object sender, EventArgs e)
        {
            // A false sender switches the box to Edit, while true or a non-bool leaves the state
            // alone. In every case the box text is then copied into the view model's
            // SearchContent.
            if (sender is bool)
            {
                var data = (bool)sender;
                if (!data)
                    SearchBox.ViewState = FloatingSearchBox.InputState.Edit;
            }

            SmartStockPickVM.CurIntance.SearchContent = SearchBox.ContentText;
        }

        /// <summary>
        /// 点击搜索按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Only reports action 25016 with its path labels. Marking the event handled stops it
            // from bubbling further; no search is run here.
            weldalioBratenor.SendActionNew(25016,
                new BratenorKeyInput() { Ctrl_press = false, Shift_press = false, Alt_press = false, Key_value = Key.None },
                new BratenorMouseInput() { Left_value = BratenorUserInput.LeftButtonDown, Roll_value = BratenorUserInput.None, Right_value = BratenorUserInput.None },
                new string[] { "选股", "智能选股", "条件选股", "输入框", "搜索" });
            e.Handled = true;
        }

        private async void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Edit is forced before saving. The save uses the view model's SearchContent, and the
            // action is reported only when the security check passed.
            SearchBox.ViewState = FloatingSearchBox.InputState.Edit;
            SaveEventArgs args = new SaveEventArgs(SmartStockPickVM.CurIntance.CurPageIsMyStrategy, SmartStockPickVM.CurIntance.SearchContent);
            if (!await SafetySaveStrategy(args))
            {
                return;
            }

            weldalioBratenor.SendActionNew(25026,
                new BratenorKeyInput() { Ctrl_press = false, Shift_press = false, Alt_press = false, Key_value = Key.None },
                new BratenorMouseInput() { Left_value = BratenorUserInput.LeftButtonDown, Roll_value = BratenorUserInput.None, Right_value = BratenorUserInput.None },
                new string[] { "选股", "智能选股", "保存策略" });
        }

        private async Task<bool> SearchContentSecurity()
        {
            var contentText = SearchBox.ContentText;
            // The checked text is the view-model content followed by the box text. For example,
            // "A" and "B" give "AB"; an empty box checks just "A".
            var checkContent = string.IsNullOrEmpty(contentText) ? SmartStockPickVM.CurIntance.SearchContent : $"{SmartStockPickVM.CurIntance.SearchContent}{contentText}";
            SearchSecurityProhibit(false);
            bool result = false;
            try
            {
                var checker = context.GetInterface<IContentSecurityChecker>();
                // A missing checker, a non-Normal result or an exception all leave result false,
                // which blocks the save.
                result = checker != null && (await checker.CheckTextAsync(SecurityAppId.SmartStockPick, checkContent)) == SecurityCheckResult.Normal;
            }
            catch (Exception ex)
            {
                apmCenter?.GenerateWidgetApmInfo("Iwencai_selected_securites_Widget", "SearchContentSecurity", "内容安全检查", ex);
            }
            finally
            {
                // Runs even after an exception and re-enables all four controls whatever their
                // earlier state. So save buttons that were disabled for empty text come back
                // enabled.
                SearchSecurityProhibit(true);
            }
            return result;
        }

        private void TipBtn_Click(object sender, RoutedEventArgs e)
        {
            BuildTip.IsOpen = true;
            // The path is built after opening, from the grid's current ActualWidth and
            // ActualHeight, with its arrow on the top edge.
            Popup_path.Data = Weldalio.Sdk.Controls.PopopHelper.GetPathGeometry(Popup_grid.ActualWidth, Popup_grid.ActualHeight, 0, 7, 0.2, Weldalio.Sdk.Direction.top);
        }

        private void SavedBtn_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Becoming visible opens the public tip, points its arrow downward and starts the
                // three-second close timer; becoming hidden closes the tip at once.
                if (Convert.ToBoolean(e.NewValue))
                {
                    PublicTip.IsOpen = true;
                    SavedTipPath.Data = Weldalio.Sdk.Controls.PopopHelper.GetPathGeometry(SavedTipGrid.ActualWidth, SavedTipGrid.ActualHeight, 0, 7, 0.5, Weldalio.Sdk.Direction.bottom);
                    dispatcherTimer.Start();
                }
                else
                {
                    PublicTip.IsOpen = false;
                }
            }));
        }

        public void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            SearchBox.ViewState = FloatingSearchBox.InputState.Edit;
        }

        public async void StrategySaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // A bool sender marks a programmatic call. It never saves; at most it changes the
            // state. If new strategies cannot be built, it keeps editing and shows recommendations
            // instead.
            if (!SmartStockPickVM.CurIntance.IsCheckInputDataState)
            {
                return;
            }
            if (!SmartStockPickVM.CurIntance.IsCanNewBuildStock && sender is bool)
            {
                SmartStockPickVM.CurIntance.HotRecommendShowHandle(true);
                return;
            }
            SearchBox.ViewState = FloatingSearchBox.InputState.ReadOnly;
            // Only a real button click, meaning a non-bool sender, saves after going ReadOnly.
            if (!(sender is bool))
            {
                SaveEventArgs args = new SaveEventArgs(SmartStockPickVM.CurIntance.CurPageIsMyStrategy, SmartStockPickVM.CurIntance.SearchContent);
                await SafetySaveStrategy(args);
            }
        }

        /// <summary>
        /// Returns true only when the check passed and SaveStrategy was called. It says nothing
        /// about whether the save itself succeeded.
        /// </summary>
        private async Task<bool> SafetySaveStrategy(SaveEventArgs args)
        {
            if (!await SearchContentSecurity())
            {
                return false;
            }
            SmartStockPickVM.CurIntance.SaveStrategy(args);
            return true;
        }

        /// <summary>
        /// Locks or unlocks both save buttons, the cancel button and text input together for the
        /// duration of the security check.
        /// </summary>
        private void SearchSecurityProhibit(bool isEnabled)
        {
            StrategySaveBtn.IsEnabled = isEnabled;
            SearchBox.IsEnableInput(isEnabled);
            CancelBtn.IsEnabled = isEnabled;
            ConditionSaveBtn.IsEnabled = isEnabled;
        }

        private void ClosedBtn_Click(object sender, RoutedEventArgs e)
        {
            ClearSearch(sender, e);
        }

        /// <summary>
        /// 保存异常提示
        /// </summary>
        private void SaveFailed(object sender, EventArgs e)
        {
            // While the tip is already open, a repeated failure neither reopens it nor restarts
            // the timer, so it still closes three seconds after the first failure.
            if (!SavedFailedTip.IsOpen)
            {
                SavedFailedTip.IsOpen = true;
                SavedFailedTipPath.Data = Weldalio.Sdk.Controls.PopopHelper.GetPathGeometry(SavedFailedTipGrid.ActualWidth, SavedFailedTipGrid.ActualHeight, 0, 7, 0.5, Weldalio.Sdk.Direction.bottom);
                dispatcherTimerSaveFailed.Start();
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Leaves editing without saving.
            SearchBox.ViewState = FloatingSearchBox.InputState.ReadOnly;
        }

        /// <summary>
        /// 置灰我的策略tab下收藏的数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MystrategyCountUpdate(object sender, EventArgs e)
        {
            // Any sender other than a positive int, including null, disables the edit button.
            EditBtn.IsEnabled = sender is int count && count > 0;
        }
    }
}
