/*
 * Shows the level-2 order queue at one price of one security, lets the user mark a position in
 * that queue, and reports how much volume stands ahead of the mark. RefreshListData fetches the
 * queue into _listData. UpdateValue paints a window of ListPanles rows starting at _scrollValue,
 * and QueueDisplayModel gets the same orders. DoRequest runs this pipeline and is started by
 * SetInfo, by the global timer and by RefreshBidAskSigns; a realtime push on stop_brand pauses or
 * resumes that timer. Marks come from three sources: checked entrusts from the trade account, a
 * typed lot count (RankMarkType.Input) and a clicked row (RankMarkType.Click), and RefreshMarkInfo
 * combines them into row highlights and the text ahead of the mark. SetInfo has to supply
 * LocalSecurity and LocalPrice before any request means anything.
 */
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Push;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.controls.Rank;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.SecurityName;
using Weldalio.Sdk.Trade;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 盘口详情控件
    /// </summary>
    public class RankControl : UserControl, ITimerCallBackSettable, IBidAskDateReplyed, IRankUnique
    {
        #region Fields
        private QueueDisplay _queue;
        private readonly WindowCaptionBar _bar;
        private readonly WrapPanel _mainPanel;
        private readonly ScrollBar _scrollBar;
        private readonly WeldalioScrollBarManger _manger;
        private readonly TextBlock _securityLabel;
        private readonly TextBlock _priceLab;
        private readonly TextBlock _infoLab;
        private readonly TextBlock _markTextBlock;
        private readonly WeldalioNumberTextBox _markTextBox;
        private readonly Border _tradeLoginBlock;
        private readonly Border _tradeLoginedBlock;
        private readonly Border _entrustBlock;
        private readonly Border _queueBorder;
        private readonly Border _detailBorder;
        private readonly TextBlock _detailText;
        private EntrustItemList _entrustItemPanel;
        private WeldalioIcon _askIcon;
        private readonly ScrollViewerNonSpace _scrollViewer;
        /// <summary>
        /// Receives the computed queue detail, the mark ranges and the traded ranges; Reset clears
        /// it on unload and on a failed fetch.
        /// </summary>
        private readonly QueueDisplayModel _queueModel;
        /// <summary>
        /// The same constant is passed to TradeClientController.StartTradeClient and to the
        /// order-level request parameters.
        /// </summary>
        private const string _cursel = "1";
        private readonly int _maxCount;
        private readonly double _uintWidth;
        /// <summary>
        /// Number of row panels visible at once; UpdateValue fills or clears exactly this many, and
        /// one mouse-wheel notch moves the scroll value by it.
        /// </summary>
        private readonly int _viewCount;
        private readonly int _itemHeight;
        /// <summary>
        /// Invoked with fresh RoutedEventArgs at the end of each SetInfo call.
        /// </summary>
        private RoutedEventHandler SetPositionHandler;
        /// <summary>
        /// Row panels in display order; panel i shows _listData[i + _scrollValue].
        /// </summary>
        private readonly List<VolumePanle> ListPanles;
        /// <summary>
        /// Replaced as a whole by RefreshListData and never edited in place, so readers take a
        /// local copy and work on a consistent list even if a refresh swaps it meanwhile.
        /// </summary>
        private volatile IList<IOrderLevelItem> _listData;
        private string _colorKey;
        /// <summary>
        /// Index in _listData of the first visible row, taken from the scroll bar.
        /// </summary>
        private int _scrollValue;
        private readonly List<QuoteField> _fieldList;
        private DataPushJob _pushJob;
        /// <summary>
        /// Derived from the stop_brand field; Closed keeps the refresh timer paused.
        /// </summary>
        private MarketStatus _localMarketStatus;
        private bool _isQueShow;
        /// <summary>
        /// Used only by the mouse-wheel handler, as the value that selects scrolling up.
        /// </summary>
        private const int entrustHeight = 24;
        /// <summary>
        /// 标记的类型
        /// </summary>
        private RankMarkType _markType;
        /// <summary>
        /// 单击标记的面板index
        /// </summary>
        private int ClickPanelIndex;
        /// <summary>
        /// When true, queue requests ask for the whole queue; the first scroll or the first change
        /// of the mark text sets it.
        /// </summary>
        private volatile bool _isAll;
        #endregion

        #region Properties

        /// <summary>
        /// 获取当前的代码
        /// </summary>
        public Security LocalSecurity { get; private set; }

        /// <summary>
        /// 获取当前输入的价格
        /// </summary>
        public double LocalPrice { get; private set; }

        public EntrustType EnTrustType { get; private set; }

        /// <summary>
        /// Switching this flips between the queue view and the detail text, so exactly one of the
        /// two borders is visible.
        /// </summary>
        private bool IsQueueShow
        {
            get
            {
                return _isQueShow;
            }
            set
            {
                if (value)
                {
                    _queueBorder.Visibility = Visibility.Visible;
                    _detailBorder.Visibility = Visibility.Collapsed;
                }
                else
                {
                    _queueBorder.Visibility = Visibility.Collapsed;
                    _detailBorder.Visibility = Visibility.Visible;
                }

                _isQueShow = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// 获取标记的委托项目
        /// </summary>
        /// <returns></returns>
        private IEnumerable<EntrustSimpleItem> GetSelectedEntrusts()
        {
            // Deferred LINQ: the checked state is read each time the result is enumerated, not
            // when this method runs.
            var simples = _entrustItemPanel.Items
                .Where(it => it.IsChecked)
                .Select(it => new EntrustSimpleItem { WTAmount = it.WTAmount, WTTime = it.WTTime });
            return simples;
        }

        private void SetTitleColorKey(string colorKey)
        {
            _infoLab.SetForegroundKey(colorKey);
            _priceLab.SetForegroundKey(colorKey);
        }

        /// <summary>
        /// Builds the help tooltip for the icon next to the mark box, which explains batch marking,
        /// single-click marking and that the figures ahead are only indicative.
        /// </summary>
        private void MakeAskIcon()
        {
            _askIcon.MouseEnter += AskIconMouseEnter;
            _askIcon.MouseLeave += AskIconMouseLeave;

            StackPanel panel = new StackPanel();

            DockPanel dockPanel1 = new DockPanel();
            Label label1 = new Label();
            label1.Content = "批量标记".GetCurrentLanguageText();
            Label label2 = new Label();
            label2.Content = "：手动输入和委托标记可".GetCurrentLanguageText();
            Label label20 = new Label();
            label20.Content = "标记该数量所有委托，并以最前方\r\n的标记计算排队数据。".GetCurrentLanguageText();
            dockPanel1.AddChild(label1, Dock.Left);
            dockPanel1.AddChild(label2, Dock.Left);

            DockPanel dockPanel2 = new DockPanel();
            Label label3 = new Label();
            label3.Content = "单击标记".GetCurrentLanguageText();
            Label label4 = new Label();
            label4.Content = "：单击可标记特定委托。\r\n".GetCurrentLanguageText();
            dockPanel2.AddChild(label3, Dock.Left);
            dockPanel2.AddChild(label4, Dock.Left);

            Label label5 = new Label();
            label5.Content = "注：前方排队数据仅供参考，具体".GetCurrentLanguageText();
            Label label6 = new Label();
            label6.Content = "请以实际成交为准。".GetCurrentLanguageText();

            label1.SetForegroundKey(BrushKeys.C1);
            label3.SetForegroundKey(BrushKeys.C1);


            panel.Children.Add(dockPanel1);
            panel.Children.Add(label20);
            panel.Children.Add(dockPanel2);
            panel.Children.Add(label5);
            panel.Children.Add(label6);
            _askIcon.ToolTip = panel;
            // Keeps the tooltip open for 10000 ms, i.e. 10 seconds, because the text is longer
            // than the default duration allows.
            ToolTipService.SetShowDuration(_askIcon, 10000);
        }

        private void AskIconMouseLeave(object sender, MouseEventArgs e)
        {
            WeldalioIcon icon = sender as WeldalioIcon;
            if (icon == null)
            {
                return;
            }
            // Hover colour on leave goes back to C2; the enter handler below switches it to T4.
            icon.IconHoverFill = Brushes[BrushKeys.C2];
        }

        private void AskIconMouseEnter(object sender, MouseEventArgs e)
        {
            WeldalioIcon icon = sender as WeldalioIcon;
            if (icon == null)
            {
                return;
            }

            icon.IconHoverFill = Brushes[BrushKeys.T4];
        }

        /// <summary>
        /// 生成委托提示信息
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private UIElement MakeEnsureInfos(EntrustType type)
        {
            // Besides building the panel, this records the entrust side in EnTrustType and colours
            // the detail text to match, so later requests use that side.
            StackPanel panel = new StackPanel();
            // The login prompt appears only when this config flag allows it (default true);
            // otherwise an empty panel is returned.
            if (Helpers.GetSpecialConfig(Functions.SHOW_L2_QUEUE_LOGIN_OR_ENTRUSTED_BUBBLE, true))
            {
                Label label1 = new Label()
                {
                    Margin = new Thickness(8, 4, 0, 4),
                    Cursor = Cursors.Hand,
                    Content = "登录交易，自动标记已委托数量".GetCurrentLanguageText()
                };
                label1.SetForegroundKey(BrushKeys.C4);
                label1.MouseLeftButtonDown += LoginLabelMouseLeftButtonDown;
                panel.Children.Add(label1);
            }
            EnTrustType = type;
            _detailText.SetForegroundKey(type.GetForeColorKey());
            return panel;
        }

        /// <summary>
        /// 标记的类型
        /// </summary>
        public RankMarkType MarkType
        {
            get
            {
                return _markType;
            }
            private set
            {
                // Changing the mark type drops any clicked row by resetting ClickPanelIndex to -1,
                // so a stale click index cannot carry over to input marking; setting the same type
                // again keeps it.
                if (_markType != value)
                {
                    _markType = value;
                    ClickPanelIndex = -1;
                }
            }
        }

        /// <summary>
        /// 登录按钮点击
        /// </summary>
        private void LoginLabelMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(28930, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股_L2队列明细", "登录" });
            // Sends the action event and then opens the trade client so the user can log in, after
            // which RefreshEntrustItems can show the user's own entrusts.
            TradeClientController.StartTradeClient(_cursel);
        }

        /// <summary>
        /// 是否需要请求全部
        /// </summary>
        private bool IsRequestAll => _isAll || RankController.GetEntrustItems(LocalSecurity, LocalPrice, EnTrustType).Any();

        /// <summary>
        /// 请求的主函数
        /// </summary>
        /// <returns></returns>
        private async Task DoRequest(bool onlyUpdateListPanles = false)
        {
            // Fetch first, then compute the queue initializer off the UI thread
            // (ConfigureAwait(false)), and only then switch to the dispatcher for all UI work.
            // orders can be null when the fetch failed or the security changed, and CalculateAsync
            // then receives null.
            var orders = await RefreshListData(IsRequestAll);
            var inital = await QueueDisplayModel.Initializer.CalculateAsync(orders?.OrderQueue).ConfigureAwait(false);
            await Dispatcher.InvokeAsync(() =>
            {
                // Rows are always repainted; onlyUpdateListPanles stops here for callers that only
                // widened the request to the full queue and refresh marks themselves.
                UpdateValue(_scrollValue);
                if (onlyUpdateListPanles)
                {
                    return;
                }

                // Order matters: the detail info must be in the model before RefreshQueueMark, and
                // the entrust list must be rebuilt before RefreshMarkInfo reads its checked items.
                _queueModel.RefreshDetailInfo(inital);
                RefreshTitleInfo(orders);
                RefreshEntrustItems();
                RefreshMarkInfo();
                RefreshQueueMark();
            });
        }
        #endregion

        #region Implementation of IBidAskDateReplyed
        /// <summary>
        /// 得到服务器返回的信息,刷新买卖信息
        /// </summary>
        public async void RefreshBidAskSigns()
        {
            await DoRequest();
        }
        #endregion

        /// <summary>
        /// 委托项目被点击
        /// </summary>
        /// <param name="checkBox"></param>
        public void EntrustItemClick(CheckBox checkBox)
        {
            // Only checkboxes that carry a Tag trigger a refresh; after recomputing marks, the
            // checked entrusts are pushed to the model as traded ranges.
            if (checkBox.Tag?.ToString() != null)
            {
                RefreshMarkInfo();
                _queueModel.RefreshTrading(GetSelectedEntrusts());
            }
        }

        /// <summary>
        /// 盘口队列面板被点击
        /// </summary>
        private void Panel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is VolumePanle panel)
            {
                // MarkType is set before ClickPanelIndex because changing the type resets the
                // index to -1.
                MarkType = RankMarkType.Click;
                // Converts the row position into an absolute list index; e.g. the third row (index
                // 2) with scroll value 10 gives 12.
                ClickPanelIndex = ListPanles.IndexOf(panel) + _scrollValue;
                // The panel's Tag goes to the box so RefreshQueueMark can mark that exact order by
                // volume and time when the Tag holds an IOrderLevelItem.
                _markTextBox.Tag = panel.Tag;
                // Assigning the same text would raise no TextChanged, so both mark refreshes are
                // run here; otherwise the text assignment triggers Textbox_TextChanged, which
                // refreshes them.
                if (_markTextBox.Text == panel.Text)
                {
                    RefreshMarkInfo();
                    RefreshQueueMark();
                }
                else
                {
                    _markTextBox.Text = panel.Text;
                }

                WeldalioBratenor.Current.SendActionNew(25260, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股_L2队列明细", "单击标记" });
            }
        }

        /// <summary>
        /// 标记手数批量标记输入框被点击
        /// </summary>
        private void MarkTextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the box switches to input marking and clears the Tag, so RefreshQueueMark
            // uses the typed lot count instead of a previously clicked order.
            MarkType = RankMarkType.Input;
            if (sender is FrameworkElement b)
            {
                b.Tag = null;
            }

            WeldalioBratenor.Current.SendActionNew(28931, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股_L2队列明细", "输入标记" });
            RefreshMarkInfo();
        }

        /// <summary>
        /// 当控件被卸载
        /// </summary>
        private void RankControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches the push handler before stopping the job, then pauses the timer, so no
            // refresh reaches a control that is no longer shown.
            if (_pushJob != null)
            {
                _pushJob.Pushed -= PushJob_Pushed;
                _pushJob.Stop();
            }

            GlobalTimers.Instance.PauseTimer(this);
            _queueModel.Reset();
        }

        /// <summary>
        /// 控件加载的时候
        /// </summary>
        private async void RankControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads the trading phase once on load; the timer is only resumed when the phase is
            // not Closed, and later pushes can change that.
            _localMarketStatus = await GetMarketStatus();
            var security = LocalSecurity;
            string value = await SecurityNameHelper.GetSecurityName(LocalSecurity);
            var dic = new Dictionary<Field, object>
            {
                { DataModel.Business.QuoteFields.security_name, value }
            };
            // The security-name colour is computed from the name value through
            // FieldColorKeyCoverter with dynamic colouring at plate level.
            var securityNameKey = FieldColorKeyCoverter.Convert(
                security,
                DataModel.Business.QuoteFields.security_name,
                dic,
                FieldValueColor.Dynamic,
                FieldColorKeyCoverter.ConvertStatus.PlateLevel);
            _securityLabel.SetForegroundKey(securityNameKey);
            _securityLabel.Text = value.GetCurrentLanguageText() ?? "";
            if (_localMarketStatus != MarketStatus.Closed)
            {
                GlobalTimers.Instance.ContinueTimer(this);
            }
        }

        /// <summary>
        /// 定时器调用
        /// </summary>
        public void TimerElapedCallBack()
        {
            // Timer tick: starts a full refresh without waiting for it to finish.
            DoRequest();
        }

        /// <summary>
        /// 手动的标记的输入框，只处理按键
        /// </summary>
        private void MarkTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            MarkType = RankMarkType.Input;
            // Any key switches to input marking; Space is rejected here, and typed characters are
            // filtered separately by MarkTextBox_PreviewTextInput.
            e.Handled = e.Key == Key.Space;
        }

        /// <summary>
        /// 手绘的标记的输入框，只允许输入数字
        /// </summary>
        private void MarkTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // Input is refused when it contains any non-digit character: "7" passes, "-" or "a"
            // does not.
            e.Handled = regex.IsMatch(e.Text);
        }

        private async Task<MarketStatus> GetMarketStatus()
        {
            try
            {
                // Requests the fields in _fieldList once; stop_brand is the only one read here. A
                // missing security, a missing field or any exception all yield Unkown.
                var response = await NewProtocol.DataCenter.RequestRealtimeV2(LocalSecurity, _fieldList);
                var replyData = new RealtimeReplyData(response, _fieldList);
                if (replyData.data.Count == 0 || !replyData.data.TryGetValue(LocalSecurity, out Dictionary<Field, object> data))
                {
                    Logger.Error("[RankControl]获取交易阶段失败,代码：" + LocalSecurity.Code, true);
                    return MarketStatus.Unkown;
                }
                if (data.ContainsKey(QuoteFields.stop_brand))
                {
                    string stopbrand = data[QuoteFields.stop_brand].ValueAsString();
                    return ProcessStopbrand(stopbrand);
                }
                return MarketStatus.Unkown;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString(), true);
                return MarketStatus.Unkown;
            }
        }

        /// <summary>
        /// 处理停牌情况
        /// </summary>
        /// <param name="stopbrand"></param>
        /// <returns></returns>
        private MarketStatus ProcessStopbrand(string stopbrand)
        {
            // Maps the stop_brand code to a phase per parent market. Shanghai: prefix "C1" and
            // first letter 'U' give CallAuction, 'E' gives Closed. Shenzhen: prefix "O0" and first
            // letter 'C' give CallAuction, 'E' gives Closed. Codes shorter than two characters,
            // other codes and other markets give Unkown; e.g. Shanghai "C2" matches no rule and
            // returns Unkown.
            if (LocalSecurity.Market.ParentMarket == Markets.ShanghaiIndex)
            {
                if (stopbrand == null || stopbrand.Length < 2)
                {
                    return MarketStatus.Unkown;
                }
                if (stopbrand.Substring(0, 2) == "C1")
                {
                    return MarketStatus.CallAuction;
                }
                if (stopbrand[0] == 'E')
                {
                    return MarketStatus.Closed;
                }
                if (stopbrand[0] == 'U')
                {
                    return MarketStatus.CallAuction;
                }
            }
            else if (LocalSecurity.Market.ParentMarket == Markets.ShenzhenIndex)
            {
                if (stopbrand == null || stopbrand.Length < 2)
                {
                    return MarketStatus.Unkown;
                }
                if (stopbrand.Substring(0, 2) == "O0")
                {
                    return MarketStatus.CallAuction;
                }
                if (stopbrand[0] == 'C')
                {
                    return MarketStatus.CallAuction;
                }
                if (stopbrand[0] == 'E')
                {
                    return MarketStatus.Closed;
                }
            }
            return MarketStatus.Unkown;
        }

        /// <summary>
        /// 寻找点击项的索引
        /// </summary>
        /// <returns>返回寻找的点击项的索引</returns>
        private int FindClickMarkIndex(string text)
        {
            // Re-finds the clicked order after the list may have changed: walks back from
            // ClickPanelIndex to the nearest entry whose lot count, formatted without decimals,
            // equals the mark text, and indices past the end of the list are skipped. E.g. index
            // 12, text "5": if entry 12 is now 3 lots but entry 10 is 5 lots, the result is 10.
            // The result, or -1, is stored back into ClickPanelIndex.
            if (ClickPanelIndex < 0)
            {
                return ClickPanelIndex;
            }
            int findIndex = -1;
            var localyListData = _listData;
            //要批量标记的索引是从点击索引开始往前寻找，只要第一个成交
            for (int i = ClickPanelIndex; i >= 0; i--)
            {
                if (i >= localyListData.Count)
                {
                    continue;
                }

                var volume = VolumePanle.ConvertToHands(localyListData[i].Volume, LocalSecurity.Market.Info.ShareCountPerUnit);
                if (volume.ToString("F0") == text)
                {
                    findIndex = i;
                    break;
                }
            }
            ClickPanelIndex = findIndex;
            return ClickPanelIndex;
        }

        /// <summary>
        /// 刷新队列的标记
        /// <remarks>需要考虑别的控件的影响</remarks>
        /// </summary>
        private void RefreshQueueMark()
        {
            if (!IsQueueShow)
            {
                return;
            }
            // Range to mark in the model, as a volume in shares and a time; MatchAny stands for an
            // order at any time.
            var range = new List<(long volume, DateTime time)>();
            if (_markTextBox.Tag is IOrderLevelItem order)
            {
                // A clicked order is marked exactly, by its own volume and time.
                range.Add((order.Volume, order.Time));
            }
            else
            {
                // Typed lots are converted to shares, e.g. "5" with 100 shares per unit gives 500;
                // an empty or non-numeric box leaves the range empty.
                if (long.TryParse(_markTextBox.Text, out var volume))
                {
                    //这里是手数
                    range.Add((volume * LocalSecurity.Market.Info.ShareCountPerUnit, DelegateSearchIndexConst.MatchAny));
                }
            }

            _queueModel.RefreshMark(range);
            _queueModel.RefreshTrading(GetSelectedEntrusts());
        }

        /// <summary>
        /// 刷新标记信息
        /// <remarks>需要考虑别的控件的影响</remarks>
        /// </summary>
        public void RefreshMarkInfo()
        {
            try
            {
                // Entrust marks go first so the input and click pass can skip resetting the panels
                // they coloured.
                var selectedEntrusts = GetSelectedEntrusts();
                var entrustMarks = RefreshEntrustMarks(selectedEntrusts);
                RefreshInPutAndClickMarks(entrustMarks);
            }
            catch (Exception ex)
            {
                Logger.Error("盘口详情刷新标记信息出错" + Environment.NewLine + ex, true);
            }
        }

        /// <summary>
        /// 刷新委托列表
        /// </summary>
        /// <returns>是否有委托项目</returns>
        public bool RefreshEntrustItems()
        {
            // Entrusts are shown when a trade account is logged in or when config says to ignore
            // the login state; otherwise the login prompt is shown and the entrust list and traded
            // ranges are cleared.
            if (TradeAccountManger.instance.IsTradeAccountLogin || Helpers.GetSpecialConfig(Functions.IGNORE_TRADE_LOGIN_STATUS_ON_QUEUE_DETAIL, false))
            {
                _tradeLoginBlock.Visibility = Visibility.Collapsed;
                // Looks up the user's entrusts at this security, price and side against the
                // model's index; only the first item of the result, the entrust list, is used.
                var result = RankController.RefreshEntrustInfo(LocalSecurity, LocalPrice, _queueModel.Index, EnTrustType, true, "前方：");
                _entrustItemPanel.Items = result.Item1;
                bool any = _entrustItemPanel.Items.Any();
                if (any)
                {
                    _entrustBlock.Visibility = Visibility.Visible;
                    _tradeLoginedBlock.Visibility = Visibility.Collapsed;
                    // Having entrusts forces the queue view so their positions are visible.
                    IsQueueShow = true;

                    return any;
                }
                else
                {
                    _entrustBlock.Visibility = Visibility.Collapsed;
                    _tradeLoginedBlock.Visibility = Visibility.Visible;
                }
                return any;
            }
            else
            {
                _entrustBlock.Visibility = Visibility.Collapsed;
                _tradeLoginedBlock.Visibility = Visibility.Collapsed;
                _tradeLoginBlock.Visibility = Visibility.Visible;
                _entrustItemPanel.Items = new List<EntrustInfoDto>();
                _queueModel.Trading = new List<Range>();
                return false;
            }
        }

        /// <summary>
        /// 刷新委托的标记
        /// </summary>
        private Dictionary<VolumePanle, bool> RefreshEntrustMarks(IEnumerable<EntrustSimpleItem> entrusts)
        {
            // Used as a set of panels already coloured for an entrust; the bool values carry no
            // information.
            var startKeys = new Dictionary<VolumePanle, bool>();

            foreach (var entrust in entrusts)
            {
                foreach (var panle in ListPanles)
                {
                    // Each checked entrust colours only the first visible panel that matches it,
                    // then the inner loop stops.
                    if (!panle.IsDefaultMatched(entrust))
                    {
                        continue;
                    }

                    panle.UpdateBackground(BrushKeys.Blue3);
                    startKeys[panle] = true;
                    break;
                }
            }
            return startKeys;
        }

        /// <summary>
        /// 刷新输入手数和单击的标记
        /// </summary>
        private void RefreshInPutAndClickMarks(Dictionary<VolumePanle, bool> tradeIndex)
        {
            var text = _markTextBox.Text;
            var security = LocalSecurity;
            // The typed lot count is converted to shares, e.g. "3" with 100 shares per unit
            // becomes 300. NaN marks "not found" until a branch below finds a value.
            if (int.TryParse(text, out int unit))
            {
                var mark = double.NaN;
                var localyListData = _listData;
                unit *= (int)security.Market.Info.ShareCountPerUnit;
                //如果是输入则需要进行匹配占比查找，否则遍历前面的数据的时候会有重复
                if (MarkType == RankMarkType.Input)
                {
                    // Input mode looks the share volume up in the model's index; the second item
                    // of the first match, converted back to lots, is the figure shown after the
                    // prefix meaning "ahead".
                    var found = _queueModel.Index?.FindByVolume(unit).FirstOrDefault();
                    if (found.HasValue && found.Value.Item1 != null)
                    {
                        mark = VolumePanle.ConvertToHands(found.Value.Item2, security.Market.Info.ShareCountPerUnit);
                    }
                }
                else if (MarkType == RankMarkType.Click)
                {
                    var i = FindClickMarkIndex(text);
                    //单击标记
                    if (i >= 0)
                    {
                        // Click mode sums the volumes before the found index; e.g. volumes 300,
                        // 500 and 200 shares with index 2 give 800 shares, i.e. 8 lots at 100 per
                        // unit.
                        mark = VolumePanle.ConvertToHands(localyListData.Take(i).Sum(it => it.Volume), security.Market.Info.ShareCountPerUnit);
                    }
                }
                // NaN means neither branch found the mark, so the text says no marked lot count
                // was found.
                if (double.IsNaN(mark))
                {
                    _markTextBlock.Text = "未找到标记手数".GetCurrentLanguageText();
                }
                else
                {
                    var (markStr, unitStr) = RankController.FormatMarkInfoHands(LocalSecurity, mark, LocalPrice);
                    _markTextBlock.Text = ("前方：" + markStr + "，" + unitStr).GetCurrentLanguageText();
                }
            }
            else
            {
                _markTextBlock.Text = "";
                // Without a number the text is cleared and unit becomes 0, so input mode below
                // highlights only panels whose volume matches 0.
                unit = 0;
            }

            if (MarkType == RankMarkType.Input)
            {
                //手动输入的标记，刷新
                foreach (var panel in ListPanles)
                {
                    // Every visible row whose volume equals the typed amount turns yellow; the
                    // others are reset unless an entrust has already coloured them blue.
                    if (panel.IsVolumeInRange(unit, unit, security.Market.Info.ShareCountPerUnit))
                    {
                        panel.UpdateBackground(BrushKeys.Yellow3);
                    }
                    else if (!tradeIndex.ContainsKey(panel))
                    {
                        panel.ResetBackground();
                    }
                }
            }
            else if (MarkType == RankMarkType.Click)
            {
                //单击的标记，刷新
                for (int i = 0; i < ListPanles.Count; i++)
                {
                    var panel = ListPanles[i];
                    // Only the row whose absolute index equals ClickPanelIndex turns yellow, so
                    // the highlight follows the order when the view is scrolled.
                    if (i + _scrollValue == ClickPanelIndex)
                    {
                        panel.UpdateBackground(BrushKeys.Yellow3);
                    }
                    else if (!tradeIndex.ContainsKey(panel))
                    {
                        panel.ResetBackground();
                    }
                }
            }
        }

        /// <summary>
        /// 刷新标题信息
        /// </summary>
        private void RefreshTitleInfo(IOrderLevel order)
        {
            try
            {
                var security = LocalSecurity;
                // Nothing is shown without a positive price or a reply, which also covers a null
                // result from RefreshListData.
                if (LocalPrice <= 0 || order == null)
                {
                    return;
                }
                var totalQuantity = order.TotalQuantity;

                string volumeInfo = string.Empty;

                var dic = new Dictionary<Field, object>
                {
                    { QuoteFields.latest, (double)order.Price },
                };
                if (totalQuantity > 0)
                {
                    dic.Add(QuoteFields.transaction_volume, totalQuantity);
                    // Amount is quantity times price; e.g. 10000 shares at 12.5 give 125000, and
                    // the volume and amount parts are left out when the quantity is 0.
                    dic.Add(QuoteFields.transaction_amount, (totalQuantity * (double)order.Price));

                    var hands = FieldTextConverter.Convert(security, QuoteFields.transaction_volume, dic, FieldValueFormat.OrderBook2);
                    var amount = FieldTextConverter.Convert(security, QuoteFields.transaction_amount, dic, FieldValueFormat.OrderBook);
                    volumeInfo = ("（" + hands + "手，" + amount + "）").GetCurrentLanguageText();
                }

                var latest = FieldTextConverter.Convert(security, QuoteFields.latest, dic, FieldValueFormat.OrderBoook);
                var toolTipStr = latest + volumeInfo;
                _priceLab.Text = toolTipStr;
                _priceLab.ToolTip = toolTipStr;
            }
            catch (Exception ex)
            {
                // A failure here shows an error dialog as well as logging it, unlike the other
                // refresh paths, which only log.
                ExceptionBox.ShowDialog("发生异常", ex);
                Logger.Error("盘口详情刷新标题信息出错 " + Environment.NewLine + " " + ex + " " + Environment.NewLine + " " + ex.InnerException + " " + Environment.NewLine + " " + ex.StackTrace, true);
            }
        }

        /// <summary>
        /// 标记输入框的改变
        /// </summary>
        private async void Textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            //手动输入清除对应的tag
            if (MarkType == RankMarkType.Input)
            {
                // Typing replaces any clicked order, so the queue mark falls back to the typed lot
                // count.
                _markTextBox.Tag = null;
            }
            if (!_isAll)
            {
                // _isAll is set before the await so that text changes arriving during the request
                // do not start another one; the request repaints only the rows.
                _isAll = true;
                await DoRequest(true);
                UpdateValue(_scrollValue);
            }
            if (!IsQueueShow)
            {
                IsQueueShow = true;
                // Entering a mark forces the queue view, and its detail info is computed from the
                // list already loaded.
                QueueDisplayModel.Initializer initer = await QueueDisplayModel.Initializer.CalculateAsync(_listData);
                _queueModel.RefreshDetailInfo(initer);
            }
            RefreshQueueMark();
            RefreshMarkInfo();
        }

        /// <summary>
        /// 设置信息
        /// </summary>
        public void SetInfo(Security security, double price, string BigDefault)
        {
            // Runs before LocalSecurity is updated, because RefreshPushJob compares the new
            // security with the previous one to decide whether to resubscribe.
            RefreshPushJob(security);
            // The view returns to the top and the mark is cleared for the new security and price.
            _scrollValue = 0;
            _markTextBox.Text = "";
            LocalPrice = price;
            LocalSecurity = security;
            _colorKey = BigDefault;
            DoRequest();
            SetPositionHandler?.Invoke(this, new RoutedEventArgs());
        }

        private void RefreshPushJob(Security security)
        {
            try
            {
                // The handler is always detached first and attached again below, so it stays
                // attached exactly once whichever branch runs.
                if (_pushJob != null)
                {
                    _pushJob.Pushed -= PushJob_Pushed;
                }

                // A new subscription is made when none exists or when the security is valid and
                // differs from the current one; otherwise the existing job is reused.
                if (_pushJob == null || (Security.IsGood(security) && !security.Equals(LocalSecurity)))
                {
                    _pushJob?.Stop();
                    _pushJob = NewProtocol.DataCenter.SubscribeRealtimeV2(security, _fieldList);
                }
                _pushJob.Pushed += PushJob_Pushed;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString(), true);
            }
        }

        private void PushJob_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            // Only V2 pushes that changed LocalSecurity and carry a stop_brand value are used; all
            // others are ignored.
            if (data_response is not DataResponseV2 response)
            {
                return;
            }

            if (!response.AsPushChanged().ContainsKey(LocalSecurity))
            {
                return;
            }

            var dic = new GenericSubscribePushData(data_response as DataResponseV2, _fieldList).find_data_by_security(LocalSecurity);
            if (dic == null || !dic.TryGetValue(QuoteFields.stop_brand, out var value))
            {
                return;
            }

            _localMarketStatus = ProcessStopbrand(value.ValueAsString());
            // A Closed phase pauses the timer; any other phase resumes it, but only while the
            // control is visible.
            if (_localMarketStatus == MarketStatus.Closed)
            {
                GlobalTimers.Instance.PauseTimer(this);
                return;
            }

            if (IsVisible)
            {
                GlobalTimers.Instance.ContinueTimer(this);
            }
        }

        /// <summary>
        /// 刷新队列列表
        /// </summary>
        private async Task<IOrderLevel> RefreshListData(bool isAll = false)
        {
            // The security is captured before the await so a reply that arrives after SetInfo
            // switched securities can be recognised below.
            var security = LocalSecurity;
            var param = DataCenter.DataAccessor.ParameterFactory.Business.CreateOrdersLevelParameters(security, EnTrustType.GetRequestType(), _cursel, 200, isAll);
            // Asks for the primary order levels at exactly LocalPrice on the current entrust side.
            param.OrderLevelsType = OrderLevelsType.Primary;
            param.price = LocalPrice;
            var result = await DataCenter.DataAccessor.QueryOrdersLevelAsync(param);
            try
            {
                IOrderLevel orders;
                // The reply is dropped when the security changed while awaiting, so an old
                // security's queue never replaces the new one.
                if (LocalSecurity != security)
                {
                    return null;
                }
                _listData = new List<IOrderLevelItem>();
                // _listData was emptied above, so every other failure leaves an empty list.
                if (result.IsBad || (orders = result.Data.OrderLevels.FirstOrDefault()) == null)
                {
                    Dispatcher.Invoke(() =>
                    {
                        // The scroll range shrinks to the now empty list and the detail and model
                        // are cleared, so nothing of the previous reply stays on screen.
                        _manger.maximum = _listData.Count;
                        _detailText.Text = "";
                        _queueModel.Reset();
                    });
                    return null;
                }

                // Only the first order level in the reply is used.
                _listData = orders.OrderQueue;
                Dispatcher.Invoke(() =>
                {
                    // The scroll range matches the list length so the scroll bar can reach every
                    // entry.
                    _manger.maximum = _listData.Count;
                    var dic = new Dictionary<Field, object>();
                    dic.Add(QuoteFields.transaction_volume, orders.TotalLargeQuantity);
                    dic.Add(QuoteFields.transaction_amount, (double)(orders.TotalLargeQuantity * orders.Price));

                    var hands = FieldTextConverter.Convert(security, QuoteFields.transaction_volume, dic, FieldValueFormat.OrderBook2);
                    var amount = FieldTextConverter.Convert(security, QuoteFields.transaction_amount, dic, FieldValueFormat.OrderBook);
                    // The large-order share is TotalLargeQuantity / TotalQuantity × 100, rounded;
                    // e.g. 3000 of 10000 shares shows 30%.
                    _detailText.Text = string.Format("主力占比{0}%（{1}手，{2}元）", Math.Round(1.0 * orders.TotalLargeQuantity / orders.TotalQuantity * 100), hands, amount);
                });
                return orders;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        private void UpdateValue(int begin)
        {
            try
            {
                // An empty list clears every row; a negative start leaves the rows as they are.
                if (_listData.Count == 0)
                {
                    ListPanles.ForEach(it => it.ClearValue());
                    return;
                }
                if (begin < 0)
                {
                    return;
                }

                // Rows filled are capped by the rows left after begin; e.g. _viewCount 10,
                // actual_maximum 25, begin 20 gives 5 rows showing entries 20–24, and the loop
                // below clears rows 5–9.
                var count = Math.Min(_viewCount, _manger.actual_maximum - begin);
                var point = 0;
                for (point = 0; point < count; point++)
                {
                    var index = point + begin;
                    if (index >= _manger.actual_maximum)
                    {
                        break;
                    }

                    ListPanles[point].SetValue(_listData[index], _colorKey, LocalSecurity.Market.Info.ShareCountPerUnit);
                }

                for (; point < _viewCount; point++)
                {
                    ListPanles[point].ClearValue();
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        /// <summary>
        /// 当滚动条的值被改变
        /// </summary>
        private async void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The first scroll switches to the full queue and refetches the rows before painting
            // from the new position.
            _scrollValue = (int)e.NewValue;
            if (!_isAll)
            {
                _isAll = true;
                await DoRequest(true);
            }
            UpdateValue(_scrollValue);
            // Marks are recomputed after every scroll because click highlighting and entrust
            // matching depend on which rows are visible.
            RefreshMarkInfo();
        }

        /// <summary>
        ///  控制当滚动条可以支持鼠标滚动的时候 
        /// </summary>
        private void ScrollViewer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel does nothing while the scroll bar is hidden, i.e. when the list fits in
            // the view.
            if (!_scrollBar.IsVisible)
            {
                return;
            }
            // Wheel down (negative delta) selects 26 and adds one page of _viewCount rows; wheel
            // up selects entrustHeight and subtracts one page.
            int Height = e.Delta < 0 ? 26 : entrustHeight;
            if (Height == entrustHeight)
            {
                _manger.value -= _viewCount;
            }
            else
            {
                _manger.value += _viewCount;
            }
        }
    }
}
