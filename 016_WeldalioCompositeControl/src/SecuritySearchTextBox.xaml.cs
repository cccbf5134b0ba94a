/*
 * A search box for choosing a contract code. Typing starts an asynchronous lookup that merges
 * home-class futures contracts, index target contracts and matches from a local code cache into a
 * list shown in a popup under the text. A choice made with Enter, in the result list, or in a
 * selector dialog opened from the icon goes through SetText, which shows the code's Chinese name,
 * stores ContractCode and raises CodeChanged. The _isChangingBySelf flag keeps that programmatic
 * text write from starting a new search. Contract data is reloaded on Loaded and on MarketChanged,
 * and the reload runs at most once per hour for each instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Flight.Base;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using Weldalio.Util;
using Jalsavan.Sdk;
using Weldalio.CompositeControl.Contorls;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataModel.Business;
using static Weldalio.UI.BrushKeys;

namespace Weldalio.CompositeControl
{
    public class SecuritySearchTextBox : UserControl
        , IMarketChanged
    {
        public static readonly DependencyProperty SecuritySelectorTypeProperty =
            DependencyProperty.Register("SecuritySelectorType", typeof(SecuritySelectorType),
                typeof(SecuritySearchTextBox), new PropertyMetadata(SecuritySelectorType.TargetSecurity));
        /// <summary>
        /// Defaults to TargetSecurity, which turns on the option filter in IsNeedAddToResult; the
        /// value is also passed to the selector dialog opened from the icon.
        /// </summary>
        public SecuritySelectorType SecuritySelectorType
        {
            get
            {
                return (SecuritySelectorType)GetValue(SecuritySelectorTypeProperty);
            }
            set
            {
                SetValue(SecuritySelectorTypeProperty, value);
            }
        }

        /// <summary>
        /// Created on first read by the Securities getter, so reads never return null; assigning
        /// null only yields a fresh empty list on the next read.
        /// </summary>
        List<Security> _securities;
        /// <summary>
        /// These hold resource key names, not brushes; SetResourceReference ties the border to the
        /// key, so a theme change updates the brush.
        /// </summary>
        string _borderBrushKey = L1;

        public string BorderBrushKey
        {
            get { return _borderBrushKey; }
            set
            {
                this._borderBrushKey = value;
                // Setting this key rebinds the border at once, while the hover key's setter only
                // stores its value, which takes effect on the next mouse enter or focus.
                SetResourceReference(BorderBrushProperty, value);
            }
        }
        
        string _hoverBoardBrushKey = L2;
        public string HoverBorderBrushKey
        {
            get { return _hoverBoardBrushKey; }
            set { this._hoverBoardBrushKey = value; }
        }

        /// <summary>
        /// Minimum gap between two contract reloads in GetFuturesContractsAsync: one hour.
        /// </summary>
        TimeSpan _timeSpan = new TimeSpan(1, 0, 0);
        /// <summary>
        /// The result list control; it becomes the popup's child in the constructor.
        /// </summary>
        CodeResults _searchResult = new CodeResults();
        /// <summary>
        /// StaysOpen false lets a click outside the popup close the result list.
        /// </summary>
        Popup _layoutPopup = new Popup() { AllowsTransparency = true, StaysOpen = false };
        /// <summary>
        /// Raised only while SetText writes the text, so TxtMain_TextChanged ignores that write and
        /// does not start another search.
        /// </summary>
        bool _isChangingBySelf = false;
        bool _isAutoSetCode = false;
        Grid _gridRoot = new Grid();
        ColumnDefinition _column = new ColumnDefinition();
        ColumnDefinition _secondColumn = new ColumnDefinition()
        {
            Width = GridLength.Auto,
        };
        RowDefinition _row = new RowDefinition();
        WeldalioIcon _iconVariety = new WeldalioIcon("GeometryGroup.TradeSearch")
        {
            Width = 16,
            Margin = new Thickness(4),
            VerticalAlignment = VerticalAlignment.Center,
        };
        Trade.WaterMarkTextBox _waterMarkTxt;
        /// <summary>
        /// When false, Space key presses leave the key handler without any action.
        /// </summary>
        public bool CatchSpaceHotKey { get; set; } = true;
        /// <summary>
        /// Starts at DateTime's default value, so the first reload is never throttled.
        /// </summary>
        DateTime _lastUpdateTime;
        public SecuritySearchTextBox()
        {
            _waterMarkTxt = new Trade.WaterMarkTextBox(string.Empty);
            _waterMarkTxt.TxtMain.BorderThickness = new Thickness(0);
            _waterMarkTxt.TxtMain.IsUndoEnabled = false;
            _waterMarkTxt.TxtMain.VerticalContentAlignment = VerticalAlignment.Center;
            _waterMarkTxt.TxtMain.VerticalAlignment = VerticalAlignment.Center;
            _waterMarkTxt.TxtMain.HorizontalContentAlignment = HorizontalAlignment.Left;
            _waterMarkTxt.SetResourceReference(TextBox.CaretBrushProperty, T3);
            BorderThickness = new Thickness(1);
            _layoutPopup.Child = _searchResult;
            _layoutPopup.PlacementTarget = _waterMarkTxt;
            _layoutPopup.Placement = PlacementMode.Bottom;
            _layoutPopup.HorizontalOffset = -1;
            this.SetResourceReference(BorderBrushProperty, BorderBrushKey);
            this.SetResourceReference(BackgroundProperty, F1);

            _waterMarkTxt.BorderThickness = new Thickness(0);
            _waterMarkTxt.SetBackgroundKey(Transparent);
            _gridRoot.ColumnDefinitions.Add(_column);
            _gridRoot.ColumnDefinitions.Add(_secondColumn);
            _gridRoot.RowDefinitions.Add(_row);
            // The text box takes the star-width first column and the icon the auto-width second
            // column of the single row.
            _gridRoot.AddChild(_waterMarkTxt, 0, 0);
            _gridRoot.AddChild(_iconVariety, 1, 0);

            // Mouse enter and focus switch the border to the hover key; mouse leave switches it
            // back to BorderBrushKey.
            MouseEnter += (sender, e) =>
            {
                this.SetResourceReference(BorderBrushProperty, this.HoverBorderBrushKey);
            };
            MouseLeave += (sender, e) =>
            {
                this.SetResourceReference(BorderBrushProperty, this.BorderBrushKey);
            };

            Loaded += OptionTarSecuritySearch_Loaded;
            _waterMarkTxt.TxtMain.PreviewKeyDownAction += TxtMain_PreviewKeyDownAction;
            _waterMarkTxt.TxtMain.GotFocus += TxtMain_GotFocus;
            _waterMarkTxt.TxtMain.TextChanged += TxtMain_TextChanged;
            _searchResult.CodeSelected += SearchResult_CodeSelected;
            _iconVariety.MouseLeftButtonUp += IconVariety_MouseLeftButtonUp;

            _waterMarkTxt.SetBinding(TextBlock.TextProperty, new Binding(".")
            {
                Source = ContractCode
            });

            this.Content = _gridRoot;
        }
        public string ContractCode { get; set; }

        public void SetWarterText(string waterText)
        {
            _waterMarkTxt.SetMarkContent(waterText);
        }
        public void SetIsEnable(bool isEnable)
        {
            // Disabling turns off hit testing for the whole control and disables the popup, and
            // closes the popup if it is showing so old results do not stay visible.
            this.IsHitTestVisible = _layoutPopup.IsEnabled = isEnable;
            if (_layoutPopup.IsOpen)
                  _layoutPopup.IsOpen = false;
        }
        /// <summary>
        /// Returns the inner text box that holds the text and receives the key handling.
        /// </summary>
        public TextBoxHotKeyControl TxtMain
        {
            get
            {
                return _waterMarkTxt.TxtMain;
            }
        }
        /// <summary>
        /// Raised with the new code by SetText unless isSetTextOnly is true, and with
        /// Code_F.BadValue when typing empties the box.
        /// </summary>
        public event Action<Code_F> CodeChanged;

        public List<Security> Securities
        {
            get
            {
                if (_securities == null)
                {
                    _securities = new List<Security>();
                }
                return _securities;
            }
            set
            {
                _securities = value;
            }
        }

        private void OptionTarSecuritySearch_Loaded(object sender, RoutedEventArgs e)
        {
            // Forces a contract reload when the control loads; the returned list is discarded and
            // the task is not awaited, so only the refresh of the shared contract data matters
            // here.
            GetFuturesContractsAsync(true);
        }

        private void TxtMain_GotFocus(object sender, RoutedEventArgs e)
        {
            _isAutoSetCode = false;
            this.SetResourceReference(BorderBrushProperty, this.HoverBorderBrushKey);
        }

        /// <summary>
        /// 监听回车与上下键，选择搜索结果
        /// </summary>
        /// <param name="hotkeyEnum"></param>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void TxtMain_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            // With CatchSpaceHotKey true, Space goes on to the checks below, where no branch acts
            // on it.
            if (e.Key == Key.Space && !CatchSpaceHotKey)
                return;
            // Keys act only while the result list is visible and has items: Enter commits the
            // selected item, Down moves focus into the results and advances the selection, and Up
            // steps back but never below index 0.
            if (_searchResult.MainListBox.IsVisible && _searchResult.MainListBox.Items.Count > 0)
            {
                if (e.Key == Key.Enter)
                {
                    var t = _searchResult.MainListBox.SelectedItem;
                    if (t != null)
                    {
                        _isAutoSetCode = true;
                        _layoutPopup.IsOpen = false;
                        // Each result item's Tag holds the code string that the Code_F is built
                        // from.
                        Code_F st = new Code_F(((t as ListBoxItem).Tag as string));
                        this.SetText(st);
                    }
                }
                else if (e.Key == Key.Down)
                {
                    // Down does nothing while no item is selected.
                    if (_searchResult.MainListBox.SelectedIndex != -1)
                    {
                        _searchResult.Focus();
                        _searchResult.MainListBox.SelectedIndex++;
                    }
                }
                else if (e.Key == Key.Up)
                {
                    if (_searchResult.MainListBox.SelectedIndex > 0)
                        _searchResult.MainListBox.SelectedIndex--;
                }
            }
        }
        private async void TxtMain_TextChanged(object sender, TextChangedEventArgs e)
        {
            _isAutoSetCode = false;
            // Skips the search when the text was written by SetText or the control is hidden; if
            // the box has keyboard focus, the caret is moved to the end of the new text.
            if (!this.IsVisible || _isChangingBySelf)
            {
                if ((_waterMarkTxt.IsKeyboardFocusWithin) && _waterMarkTxt.IsVisible)
                {
                    _waterMarkTxt.TxtMain.SelectionStart = _waterMarkTxt.Text.Length;
                }
                return;
            }

            // Emptying the box clears ContractCode, reports Code_F.BadValue through CodeChanged
            // and closes the popup.
            if (string.IsNullOrEmpty(_waterMarkTxt.Text))
            {
                ClearText();

                CodeChanged?.Invoke(Code_F.BadValue);
                _layoutPopup.IsOpen = false;
                return;
            }
            //通过搜索返回的搜索结果在匹配程度高的情况下，进行默认选中。
            try
            {
                // This handler is async void, so several searches can run at once;
                // RequestCodesAsync drops any result whose query text no longer matches the box.
                // Exceptions are logged here so they do not leave the handler.
                await RequestCodesAsync(_waterMarkTxt.Text);
                _searchResult.MaxHeight = 200;
                if (_searchResult.MainListBox.Items.Count > 0)
                {
                    // The popup opens only when there is at least one result; with no results its
                    // current open state is left as it is.
                    _layoutPopup.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "TxtMain_TextChanged.OptionTargetSecuritySearch");
            }
        }

        private void SearchResult_CodeSelected(Code_F obj)
        {
            // A choice in the result list commits through the same SetText path as Enter.
            _isAutoSetCode = true;
            this.SetText(obj);
        }

        private async void IconVariety_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The option kind list is fetched when it is null or empty, before the selector dialog
            // is built.
            if (OptionCommon.AllOptionKinds == null || OptionCommon.AllOptionKinds.Count == 0)
            {
                await OptionCommon.GetAllOptionKindsAsync();
            }
            var root = new SecuritySelectorCtl(SecuritySelectorType, ProductClass.Home, false);
            var res = new BusinessWindow(root) { Title = "选择合约" }.ShowDialog();
            // Only an OK result changes the code; the chosen contract's Symbol becomes the new
            // Code_F and CodeChanged fires.
            if (res == StandardDialogResult.OK)
            {

                var sec = root.SelectedContract;
                this.SetText(new Code_F(sec.Symbol));
            }
        }

        /// <summary>
        /// 获取期货合约信息
        /// </summary>
        /// <param name="isForceUpdate">强制更新</param>
        /// <returns></returns>
        private async Task<List<ContractInfo>> GetFuturesContractsAsync(bool isForceUpdate = false)
        {
            var nowTime = DateTimeService.ServerTime;
            await VarietyManager.InitVariety();
            var result = QuerySupport.ContractInfosFromQuotes;
            // The null-conditional FindAll leaves result null when there is no cache, and the next
            // check treats that as needing a reload.
            result = result?.FindAll(x => x.ProductClass == ProductClass.Home);
            // Without force, a non-empty cached home-class list is returned as it is. With force,
            // or with an empty cache, the reload runs only if an hour has passed: a forced call 30
            // minutes after the last reload returns an empty list, not the cached one. After an
            // hour the contracts are reloaded and _lastUpdateTime is set even if the reload fails,
            // and a failed reload also yields an empty list.
            if ((result == null || result.Count == 0) || isForceUpdate)
            {
                //一个时间间隔只拉一次合约数据
                if ((nowTime.Subtract(_lastUpdateTime) < _timeSpan))
                {
                    return new List<ContractInfo>();
                }

                var resultIn = await QuerySupport.InitTradeContractInfos(initAll: false, cacheFirst: false, isUpdateQuotes: false);
                _lastUpdateTime = nowTime;
                if (resultIn)
                {
                    // After a successful reload, only the home-class contracts are returned.
                    result = QuerySupport.ContractInfosFromQuotes?.FindAll(x => x.ProductClass == ProductClass.Home);
                }
                else
                {
                    result = new List<ContractInfo>();
                }
            }
            return result;
        }

        /// <summary>
        /// 请求可能的合约合集
        /// </summary>
        /// <param name="text">在输入框中输入的match文本</param>
        /// <returns></returns>
        private async Task RequestCodesAsync(string text)
        {
            var matchResult = await GetMatchResult(text);
            // The box may have changed during the await; a result for older text is discarded so
            // only the latest query fills the list.
            if (text != _waterMarkTxt.Text)
                return;
            _searchResult.SetResult(matchResult, text);
            if (_searchResult.MainListBox.SelectedItem != null)
            {
                var selectIndex = (_searchResult.MainListBox.SelectedItem as ListBoxItem).Tag.ToString();
                // If SetResult pre-selected an item whose code equals the typed text ignoring
                // case, such as the full code typed in lower case, that code is committed at once
                // and CodeChanged fires. The self-change flag in SetText keeps this from starting
                // a new search.
                if (_waterMarkTxt.Text.ToUpper().Equals(selectIndex.ToUpper()))
                {
                    var code = new Code_F(selectIndex);
                    SetText(code);
                }
            }
        }

        /// <summary>
        /// 获取和输入文本匹配的合约集合
        /// </summary>
        /// <param name="text">输入文本</param>
        /// <returns></returns>
        private async Task<List<string>> GetMatchResult(string text)
        {
            List<ContractInfo> allMatchInfos = await GetFuturesContractsAsync();
            List<ContractInfo> indexMatchInfos = await OptionCommon.GetIndexTargetContractAsync();
            List<string> result = new List<string>();
            string lowerText = text.ToLower();

            foreach (var item in allMatchInfos)
            {
                // Eligibility (known security, option filter in TargetSecurity mode, 100-entry
                // cap) is checked for every futures contract before any text matching.
                if (!await IsNeedAddToResult(item.Symbol, result.Count)) continue;
                // A contract matches when its symbol starts with the text ignoring case or its
                // name starts with the text exactly.
                if (item.Symbol.ToLower().StartsWith(lowerText) || item.ContractName.StartsWith(text))
                {
                    AddResultCode(result, item, ProductClass.Home);
                }
                else
                {
                    //判断商品期权名称，必须最小为2位数
                    if (text.Length > 1)
                    {
                        if (item.Exchange == Exchange_F.SHGold)
                        {
                            Code_F code = new Code_F(item.Symbol);
                            if (code.DisplayCode.ToLower().Contains(lowerText))
                            {
                                result.Add(code.DisplayCode);
                            }
                        }
                    }
                }
            }

            // Index target contracts use the same prefix test but skip the eligibility check and
            // the 100-entry cap.
            foreach (var item in indexMatchInfos)
            {
                if (item is null) continue;
                if (item.Symbol.ToLower().StartsWith(lowerText) || item.ContractName.StartsWith(text))
                {
                    AddResultCode(result, item, ProductClass.Home);
                }
            }

            // Duplicates from the two contract sources are removed and the list sorted; cache
            // matches are appended after the sort, in cache order, and skipped when already
            // present or when not eligible.
            result = result.Distinct().ToList();
            result.Sort();

            List<string> selectResult = await SelectFromStockNameTable(text);
            foreach (string code in selectResult)
            {
                if (result.Contains(code)) continue;
                if (!await IsNeedAddToResult(code, result.Count))
                {
                    continue;
                }
                result.Add(code);
            }
            return result;
        }

        /// <summary>
        /// 判断标的代码是否需要加入结果中
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private async Task<bool> IsNeedAddToResult(string symbol, int count)
        {
            // Rejects a symbol that does not convert to a security; in TargetSecurity mode, one
            // that OptionCommon does not report as an option security; and any symbol once the
            // list already holds 100 entries, so a count of 99 still accepts and 100 rejects.
            var secu = QuerySupport.ConvertSymbolToSecurity(symbol);
            if (secu == null)
            {
                return false;
            }
            if (SecuritySelectorType == SecuritySelectorType.TargetSecurity)
            {
                if (!(await OptionCommon.ContainedOptionSecutrityAsync(secu)))
                {
                    return false;
                }
            }

            if (count >= 100)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 添加转换后指定合约代码到结果集中
        /// </summary>
        /// <param name="resultList">结果合约代码集合</param>
        /// <param name="contract">添加的合约</param>
        /// <param name="product">期货/股票</param>
        private void AddResultCode(List<string> resultList, ContractInfo contract, ProductClass product)
        {
            // Only SHGold contracts with the Home class are stored in DisplayCode form; all others
            // keep the raw Symbol.
            if (contract.Exchange == Exchange_F.SHGold && product == ProductClass.Home)
            {
                Code_F code = new Code_F(contract.Symbol);
                resultList.Add(code.DisplayCode);
            }
            else
            {
                resultList.Add(contract.Symbol);
            }
        }

        /// <summary>
        /// 从本地缓存中对key匹配查询代码
        /// </summary>
        /// <param name="key">匹配关键字</param>
        /// <returns></returns>
        private async Task<List<string>> SelectFromStockNameTable(string key)
        {
            List<string> result = new List<string>();
            var codeModelCache = AppService.GetService<ICodeDBAccessorService>();
            var codeModels = await codeModelCache.GetCodeModelByKeyAsync(key);
            foreach (var codeModel in codeModels)
            {
                Code_F code = Code_F.BadValue;
                string rawCode = codeModel.Code;
                // Codes containing any of these four-digit runs are skipped outright.
                if (rawCode.Contains("9999") || rawCode.Contains("8888") || rawCode.Contains("7777")
                    || rawCode.Contains("6666"))
                {
                    continue;
                }

                // Only entries whose market parses as home futures produce a code; the others stay
                // BadValue and the IsBad check drops them.
                if (Market.Parse(codeModel.MarketCode).IsHomeFutures())
                {
                    code = new Code_F(rawCode);
                }

                if (!code.IsBad)
                {
                    result.Add(code.DisplayCode);
                }
            }
            return result;
        }
        public void SetText(Code_F code, bool isSetTextOnly = false)
        {
            // The flag covers only the text write, so any TextChanged raised during it skips
            // searching; ContractCode is set afterwards and CodeChanged fires unless isSetTextOnly
            // is true.
            _isChangingBySelf = true;
            _waterMarkTxt.Text = code.GetChineseName();
            _isChangingBySelf = false;
            ContractCode = code.ToString();
            if(!isSetTextOnly)
                CodeChanged?.Invoke(code);
        }

        /// <summary>
        /// Clears the text and ContractCode without raising CodeChanged itself; when the control is
        /// visible, the resulting TextChanged takes the empty-text branch and raises BadValue.
        /// </summary>
        public void ClearText()
        {
            _waterMarkTxt.Text = string.Empty;
            ContractCode = string.Empty;
        }

        /// <summary>
        /// Forces a contract reload when the market changes, still subject to the one-hour
        /// throttle; the method is async void, so failures are logged here.
        /// </summary>
        public async void MarketChanged(string market)
        {
            try
            {
                await GetFuturesContractsAsync(true);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "MarketChanged.OptionTargetSecuritySearch");
            }
        }
    }
}
