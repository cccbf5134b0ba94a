/*
 * Provides the base WPF control behind an option-chain filter. It lays out month buttons and
 * classifies each underlying's option contracts into per-month call/put tables, which it feeds to
 * the chain grid's strike, call and put columns. ClassifySecurity (reached through
 * InitOptionSecuritiesAsync) fills the protected dictionaries, all keyed by
 * OptionCommon.GetSecuirtyKey. Those dictionaries must be filled before FillGridData or
 * SetOptionGridInformation can draw anything, because both return early on a missing key. Month
 * buttons are split between a flat row and a fold-down combo box by measured width.
 * UpdateFinancialMonth, ResetGridDataAsync, InitSelectedItemAsync and RefreshPageAsync only return
 * completed tasks here and are virtual so subclasses can override them.
 */
using Flight.Base;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using ICSharpCode.AvalonEdit.Utils;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;
using System.Linq;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 期权过滤组件
    ///三个个层级:1.合月Grid2.交割月Grid3.期权合约组Grid
    ///合月层级:合月Grid内包含与之关联的交割月Grid，以隐藏/折叠状态绑定在一起，
    ///交割月层级:每组交割月Grid作为一个整体显示，交割月Grid为多个期权合约组Grid组成的集合
    ///期权合约组层级:1.以数据驱动形式更新期权合约值2.公共部分:行权价区域3.个性化部分:认购列4.个性化部分:认沽列
    /// </summary>
    /// 
    public class OptionDataFilterBaseCtl : UserControl, IMarketChanged, IChangeCodeNotify
    {
        /// <summary>
        /// 点击全部时
        /// </summary>
        public static readonly string ALL = "全部";

        /// <summary>
        ///点击全部
        /// </summary>
        public static readonly string ALLEn = "all";

        /// <summary>
        ///全部合约
        /// </summary>
        public static readonly string ALLNUMBER = "全部合约";

        /// <summary>
        ///合约
        /// </summary>
        public static readonly string Number = "Number";

        /// <summary>
        ///点击认购时
        /// </summary>
        public static readonly string CALL = "认购";

        /// <summary>
        ///点击认沽时
        /// </summary>
        public static readonly string PUT = "认沽";

        /// <summary>
        /// 点击实值时
        /// </summary>
        public static readonly string INMONEY = "实值";

        /// <summary>
        /// 点击虚值时
        /// </summary>
        public static readonly string OUTMONEY = "虚值";

        /// <summary>
        ///所有月份
        /// </summary>
        public static readonly string SYYF = "所有月份";

        /// <summary>
        /// 点击成交量前5
        /// </summary>
        public static readonly string CJLQ5 = "成交量前5";

        public static readonly string CCLQ5 = "持仓量前5";
        public static readonly string ZFQ5 = "涨幅前5";
        public static readonly string DFQ5 = "跌幅前5";
        public static readonly string YHBDLQ5 = "隐含波动率前5";
        /// <summary>
        /// 点击主力时
        /// </summary>
        public static readonly string ZHULI = "主力";

        /// <summary>
        /// 点击更多
        /// </summary>
        public static readonly string MORE = "更多";

        /// <summary>
        /// 点击主连时
        /// </summary>
        public static readonly string ZHULIAN = "主连";

        /// <summary>
        /// 点击表头设置
        /// </summary>
        public static readonly string BTSZ = "表头设置";

        /// <summary>
        /// 折叠按钮宽度
        /// </summary>
        public static readonly int DropDownIconWidth = 39;

        /// <summary>
        /// 按钮距离
        /// </summary>
        public static readonly int ButtonMargin = 8;

        /// <summary>
        /// 简化按钮宽度
        /// </summary>
        public static readonly int SimpleButtonWidth = 46;

        /// <summary>
        /// 额外的按钮宽度
        /// </summary>
        public static readonly int ExtraButtonWidth = 68;

        /// <summary>
        /// 每行的高度
        /// </summary>
        public static readonly int RowHeight = 24;

        /// <summary>
        /// 第二行最小宽度
        /// </summary>
        public static readonly int SecondRowMinWidth = 500;

        /// <summary>
        /// 另外交易所按钮的粗略宽度
        /// </summary>
        public static readonly int DefaultExchangeButtonWidth = 112;

        /// <summary>
        /// 边框高亮依赖属性
        /// </summary>
        public static readonly DependencyProperty IsBorderHighLightProperty = DependencyProperty.Register("IsBorderHighLight", typeof(bool), typeof(OptionDataFilterBaseCtl), new PropertyMetadata(false));

        /// <summary>
        /// 指示是否是自定义页面
        /// </summary>
        protected bool _isDiy;

        /// <summary>
        /// 是否需要链接
        /// </summary>
        protected bool _needlinkOtherCtl;

        /// <summary>
        /// 选中的期权种类
        /// </summary>
        protected Jalsavan.Sdk.OptionKind _selectedOption;

        /// <summary>
        /// 过滤组件的配置
        /// </summary>
        protected OptionDataFilterModel _config;

        /// <summary>
        /// 市场有变化的时间戳
        /// </summary>
        protected DateTime _lastMarketChangedTime;

        /// <summary>
        /// 上次请求刷新的时间戳
        /// </summary>
        protected DateTime _lastRequestFilteDataTime;

        /// <summary>
        /// 期权大盘的类型
        /// </summary>
        protected OptionDataBoardType _boardType;

        /// <summary>
        /// 所属的窗口
        /// </summary>
        protected LayoutWindow _ownerWindow;

        /// <summary>
        /// 期权grid控件
        /// </summary>
        protected OptionChainCtl _optionGridCtl;

        /// <summary>
        /// 折叠合月控件
        /// </summary>
        protected System.Windows.Controls.ComboBox FoldModelComBox;


        /// <summary>
        /// BoardType为定制化的回调
        /// </summary>
        public Action<string, string, string, string, Security> MonthSelectionChangedEvent;

        /// <summary>
        /// 如果边框高亮
        /// </summary>
        public bool IsBorderHighLight
        {
            get
            {
                // The flag lives in a dependency property so bindings and styles can react to it;
                // UpdateBtnListLayout clears it and sets it again only when the selected month
                // lands in the folded combo box.
                return (bool)this.GetValue(IsBorderHighLightProperty);
            }
            set
            {
                // SetValue goes through the WPF property system, so bound elements are notified of
                // the change.
                this.SetValue(IsBorderHighLightProperty, value);
            }
        }

        /// <summary>
        /// 配置文件路径
        /// </summary>
        public string ConfigfilePath
        {
            get
            {
                // With no config key there is nothing to load or save; SaveOptionConfig then
                // writes to an empty path, which File.WriteAllText rejects by throwing, and that
                // method catches and logs the exception.
                if (string.IsNullOrEmpty(_configKey))
                    return string.Empty;
                else
                {
                    // The path is per account and per window config directory; with no owner
                    // window the null-conditional yields null, which interpolates as empty and
                    // leaves an empty directory segment in the path.
                    var account = Weldalio.Sdk.NewProtocol.CurrentToken.Info.Account;
                    //为了兼容迁移旧配置文件
                    string oldConfFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"users/{account}/MultiScreen/{_ownerWindow?.OptionPageConfigInstance.ConfigDirectoryName}/MutilPeriod/");
                    string conFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"users/{account}/MultiScreen/{_ownerWindow?.OptionPageConfigInstance.ConfigDirectoryName}/OptionPage/");
                    // Plain concatenation works because conFilePath ends with a slash; the result
                    // is "<dir>/<key>.json".
                    string conFilePathWithKey = conFilePath + _configKey + ".json";
                    // Reading this property has side effects: the target directory is created on
                    // every access where it is missing.
                    if (!Directory.Exists(conFilePath))
                        Directory.CreateDirectory(conFilePath);
                    // Migration happens only when the old file exists and the new one does not, so
                    // a settings file already in the new location is left alone.
                    if (File.Exists(oldConfFilePath + _configKey + ".json") && !File.Exists(conFilePathWithKey))
                    {
                        Directory.CreateDirectory(conFilePath);
                        // The overwrite flag is false, so the copy throws rather than replacing a
                        // file if one appears between the check and the copy.
                        File.Copy(oldConfFilePath + _configKey + ".json", conFilePathWithKey, false);
                    }
                    // The new path is returned whether or not a file exists there yet.
                    return conFilePathWithKey;
                }
            }
        }

        /// <summary>
        /// 选中的期指合约
        /// </summary>
        public Security SelectedFutureSecurity { get; protected set; } = Security.BadSecurity;

        /// <summary>
        /// 合约合月
        /// </summary>
        public List<OptionButtonModel> AllOptionBtnList { get; protected set; } = new();

        /// <summary>
        /// 平铺的合月合约集合
        /// </summary>
        public ObservableCollection<OptionButtonModel> FlatOptionBtnList { get; protected set; } = new();

        /// <summary>
        /// 折叠的合月合约集合
        /// </summary>
        public ObservableCollection<OptionButtonModel> FoldOptionBtnList { get; protected set; } = new();

        #region 委托与事件

        /// <summary>
        /// 选中期权改变
        /// </summary>
        public event Action<Security> FuturesSecuritySelectionChangedEvent;

        /// <summary>
        /// 合约Grid中选中期权
        /// </summary>
        public event Action<Security> OptionSecuritySelectionChangedEvent;

        /// <summary>
        /// 隐藏交割月Grid事件
        /// </summary>
        public event Action<string, Security, bool> CollapsedSecurityGridEvent;

        /// <summary>
        /// 显示交割月Grid事件
        /// </summary>
        public event Action<string, Security, bool> VisibleSecurityGridEvent;

        /// <summary>
        /// 生成键盘精灵事件
        /// </summary>
        public event SendSecurityInfoMessage SendProcessMessage;

        /// <summary>
        /// 获取有效的配置字符串
        /// </summary>
        public string ConfigJson { get; protected set; }

        /// <summary>
        /// 获取有效的配置对象
        /// </summary>
        public OptionDataFilterModel ConfigModel { get { return _config; } }

        #endregion

        /// <summary>
        /// 市场变更时，间隔一小时以上才重新初始化期权种类并刷新页面
        /// </summary>
        /// <param name="market">市场代码</param>
        public async void MarketChanged(string market)
        {
            // Only two-character market codes are considered; anything else is ignored.
            if (market.Length != 2)
                return;

            // The market is treated as an option market only when its code sits at index 1 of some
            // MarketKindDic value's string form. A match at any other position does not count.
            bool isOptionMarket = false;
            foreach (var kindMarkets in OptionCommon.MarketKindDic)
            {
                if (kindMarkets.Value.ToString()?.IndexOf(market) == 1)
                {
                    isOptionMarket = true;
                    break;
                }
            }
            if (!isOptionMarket)
                return;

            // The span is measured from the last accepted change; on the first call the field is
            // DateTime.MinValue, so the check always passes then.
            var now = DateTime.Now;
            var span = now.Subtract(_lastMarketChangedTime);
            // Whole hours since the last reload: 59 minutes gives 0 and returns, 1 hour 5 minutes
            // gives 1 and proceeds.
            if (span.Days * 24 + span.Hours < 1)
                return;

            // The timestamp is taken before the awaits, so market changes that arrive while
            // reloading is in progress hit the one-hour throttle instead of starting a second
            // reload.
            _lastMarketChangedTime = now;
            // Order matters: the link table is refreshed first, then the option kinds are
            // re-initialised, and only then is the page rebuilt from that new state.
            await StockLinkClass.GetInstance().RequestStockLink();
            await Jalsavan.Sdk.OptionKindClass.Getinstance().ReInitOptionKind();
            await RefreshPageAsync();
        }

        /// <summary>
        /// 实例唯一标识
        /// </summary>
        protected readonly string _guid = Guid.NewGuid().ToString("D");

        /// <summary>
        /// 存储合月配置的键
        /// </summary>
        protected string _configKey = string.Empty;

        /// <summary>
        ///请求的行权价都有几位小数
        /// </summary>
        protected string _exercisePriceF = "F0";

        /// <summary>
        /// 表头对应的指标信息
        /// </summary>
        protected List<QuoteField> _optionFieldsList = new();

        /// <summary>
        /// 希腊字母指标
        /// </summary>
        protected List<QuoteField> _optionArgFields = new();

        /// <summary>
        /// 是否重置交割月Grid
        /// </summary>
        protected Dictionary<string, bool> _isReloadGridCtlDic = new();

        /// <summary>
        /// 保存合月到期日
        /// </summary>
        protected Dictionary<string, string> _optionExpireDayDic = new();

        /// <summary>
        /// 保存合月中可选的行权价
        /// </summary>
        protected Dictionary<string, List<string>> _exercisePriceDic = new();

        /// <summary>
        ///合月结束提示信息字典
        /// </summary>
        protected Dictionary<string, string> _expireTextDic = new();

        /// <summary>
        /// 合月到期日字典:合月->天数
        /// </summary>
        protected Dictionary<string, int> _expireDateDic = new();

        /// <summary>
        /// 合月认购行权价字典:合月->合约组->行权价
        /// </summary>
        protected Dictionary<string, Dictionary<Security, string>> _callExercisePriceDic = new();

        /// <summary>
        /// 合月认沽行权价字典:合月->合约组->行权价
        /// </summary>
        protected Dictionary<string, Dictionary<Security, string>> _putExercisePriceDic = new();

        /// <summary>
        /// 合月认购字典:合月->合约组->成交量
        /// </summary>
        protected ConcurrentDictionary<string, Dictionary<Security, double>> _callVolumeDic = new();

        /// <summary>
        /// 合月认购字典:合月->合约组->持仓量
        /// </summary>
        protected Dictionary<string, Dictionary<Security, double>> _callPostionDic = new();

        /// <summary>
        /// 合月认购字典:合月->合约组->隐含波动率
        /// </summary>
        protected Dictionary<string, Dictionary<Security, double>> _callVolatilityDic = new();

        /// <summary>
        /// 合月认购字典:合月->合约组->涨跌幅
        /// </summary>
        protected Dictionary<string, Dictionary<Security, double>> _callRiseFallDic = new();

        /// <summary>
        /// 合月认沽字典:合月->合约组->成交量
        /// </summary>
        protected Dictionary<string, Dictionary<Security, double>> _putVolumeDic = new();

        /// <summary>
        /// 合月认沽字典:合月->合约组->持仓量
        /// </summary>
        protected Dictionary<string, Dictionary<Security, double>> _putPostionDic = new();

        /// <summary>
        /// 合月认沽字典:合月->合约组->隐含波动率
        /// </summary>
        protected Dictionary<string, Dictionary<Security, double>> _putVolatilityDic = new();

        /// <summary>
        /// 合月认沽字典:合月->合约组->涨跌幅
        /// </summary>
        protected Dictionary<string, Dictionary<Security, double>> _putRiseFallDic = new();

        /// <summary>
        /// 标的最新价
        /// </summary>
        protected Dictionary<string, double> _latestPriceDic = new();

        /// <summary>
        /// 标的的数据
        /// </summary>
        protected Dictionary<Security, Dictionary<Field, object>> _securityInfoDic = new();

        /// <summary>
        /// 主布局
        /// </summary>
        protected Grid _mainGrid = new();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ownerWindow"></param>
        /// <param name="isDiy"></param>
        public OptionDataFilterBaseCtl(LayoutWindow ownerWindow, bool isDiy)
        {
            // The owner window supplies the config directory name used by ConfigfilePath.
            _ownerWindow = ownerWindow;
            // A custom (Diy) page keeps its configuration only in ConfigJson and does not write a
            // file, and only a Diy page raises MonthSelectionChangedEvent.
            _isDiy = isDiy;
            // The parameterless constructor below skips this, leaving Content unset and
            // _ownerWindow null.
            this.Content = _mainGrid;
        }

        /// <summary>
        /// 空构造函数
        /// </summary>
        public OptionDataFilterBaseCtl() { }

        /// <summary>
        /// Grid控件排序方式变更调用
        /// </summary>
        /// <param name="ascending"></param>
        protected virtual void OptionGridCtl_SortOrderTypeChanged(bool ascending)
        {
            // Without a loaded configuration there is no direction to store, so sort changes are
            // ignored.
            if (_config == null)
                return;
            //仅刷新Grid不重新请求数据
            _config.OrderAscending = ascending;

            //重置交割月Grid缓存
            foreach (var btn in AllOptionBtnList)
            {
                //只需刷新缓存过的交割月Grid
                var securityKey = OptionCommon.GetSecuirtyKey(btn.Security, btn.DisplayText, btn.ExtraText == OptionCommon.SerialText);
                // Temporary buttons carry their own key, which replaces the one computed from
                // security, month text and the serial flag.
                if (btn is TemporaryButtonModel temporaryBtnModel)
                {
                    securityKey = temporaryBtnModel.Key;
                }
                // Only months whose call and put strike tables are both cached are re-sorted;
                // months not yet loaded are sorted when ClassifySecurity first fills them.
                if (_callExercisePriceDic.TryGetValue(securityKey, out Dictionary<Security, string> callExercisePriceDic) &&
                    _putExercisePriceDic.TryGetValue(securityKey, out Dictionary<Security, string> putExercisePriceDic))
                {
                    // This re-sorts using the direction just stored in _config, since
                    // OrderExercisePriceList reads _config.OrderAscending.
                    OrderExercisePriceList(securityKey, callExercisePriceDic, putExercisePriceDic);
                }
            }
            //方向更改过滤指标重新筛选
            OnFilterChanged();
            //已经新的顺序填充Grid
            ResetGridDataAsync();

            // The new direction is persisted last, after the caches already reflect it.
            this.SaveOptionConfig(_config);//保存配置
        }

        /// <summary>
        /// 期权GridCtl控件合约选择触发事件
        /// </summary>
        /// <param name="futureSecurity"></param>
        /// <param name="optionSecurity"></param>
        protected void OptionGridCtl_SecuritySelectionChangedEvent(Security futureSecurity, Security optionSecurity)
        {
            // The underlying is reported before the option, so listeners to the option event see
            // the updated SelectedFutureSecurity.
            OnSelectedFuturesSecurityChanged(futureSecurity);
            OnSelectedOptionSecurityChanged(optionSecurity);
        }

        /// <summary>
        /// 发送键盘精灵过滤结果消息
        /// </summary>
        /// <param name="security"></param>
        /// <param name="_args"></param>
        protected void SendProcessMessageEvent(Security security, KeyboardElfResultCastArgs _args = null)
        {
            // Bad securities are dropped; the second argument is passed as null rather than the
            // _args parameter.
            if (Security.IsGood(security))
                SendProcessMessage?.Invoke(security, null);
        }

        /// <summary>
        /// 交割月Grid期权GridCtl最新价变更事件触发者
        /// </summary>
        /// <param name="lastPrice"></param>
        /// <param name="security"></param>
        /// <param name="month"></param>
        /// <param name="isSerial"></param>
        protected void OptionGridCtl_LastPriceChangedEvent(double lastPrice, Security security, string month, bool isSerial)
        {
            // The key combines underlying, month text and serial flag, matching the keys used by
            // ClassifySecurity.
            string securityKey = OptionCommon.GetSecuirtyKey(security, month, isSerial);
            // This cache is what SetOptionGridInformation and SetSecurityInfoBorder read, so push
            // updates move the in/out-of-money split and border position without a new request.
            _latestPriceDic[securityKey] = lastPrice;
        }

        /// <summary>
        /// Option期权表头变更
        /// </summary>
        /// <param name="arg"></param>
        protected void OptionCommon_GridHeaderChangedEvent(GridHeaderChangedEventArg arg)
        {
            // Events raised by this same instance are skipped, comparing hash codes, so a control
            // does not re-apply its own header change.
            if (arg.SenderHashCode != this.GetHashCode() && _optionGridCtl != null)
            {
                // Pushes are stopped before the columns are swapped, since the existing
                // subscriptions belong to the old column set.
                PushStop();
                var colDef = JsonHelper.DeserializeObjectByString<List<RelatedQuotationDefinition>>(arg.ColumnDefinitionsString);
                _optionGridCtl.SetGridColumnHeaders(colDef, null, true);
            }
        }

        /// <summary>
        /// Forwards the call/put controls' collapse notification to this control's subscribers;
        /// SetOptionGridInformation wires it to each control.
        /// </summary>
        private void CollapsedSecurityGrid(string btnKey, Security security, bool isSerialOption)
        {
            CollapsedSecurityGridEvent?.Invoke(btnKey, security, isSerialOption);
        }
        /// <summary>
        /// Counterpart of CollapsedSecurityGrid for the expand notification.
        /// </summary>
        private void VisibleSecurityGrid(string btnKey, Security security, bool isSerialOption)
        {
            VisibleSecurityGridEvent?.Invoke(btnKey, security, isSerialOption);
        }

        /// <summary>
        /// 选中的期权合约改变
        /// </summary>
        /// <param name="security"></param>
        protected void OnSelectedFuturesSecurityChanged(Security security)
        {
            // Null or bad securities leave the current selection untouched.
            if (Security.IsNullOrBad(security)) return;
            SelectedFutureSecurity = security;
            // The selection is recorded even with fewer than two month buttons, but listeners are
            // only notified when there is more than one month to switch between.
            if (AllOptionBtnList.Count < 2) return;//只有一个合约时，就没有必要再更新期权Grid了
            FuturesSecuritySelectionChangedEvent?.Invoke(security);
        }

        /// <summary>
        /// 选中的期权改变
        /// </summary>
        /// <param name="security"></param>
        protected void OnSelectedOptionSecurityChanged(Security security)
        {
            // Bad or null option securities raise no event.
            if (Security.IsNullOrBad(security)) return;
            OptionSecuritySelectionChangedEvent?.Invoke(security);
        }

        /// <summary>
        /// 根据期权Grid的宽度设置非折叠和折叠合月的按钮
        /// </summary>
        /// <param name="totalWidth">期权Grid的总宽度</param>
        protected virtual void SetFolderModelList(double totalWidth)
        {
            // With no month buttons there is nothing to lay out, and the flat and folded lists
            // keep their previous contents.
            if (AllOptionBtnList.Count == 0) return;

            double length = 0;
            int maxCount = 0;
            // Counts how many buttons fit from the left: widths 100, 100, 100, 100, 100 against
            // 300 give maxCount 3, because the fourth pushes the sum to 400.
            foreach (var item in AllOptionBtnList)
            {
                double btnWidth = GetBtnModelItemWidth(item);
                length += btnWidth;
                if (totalWidth < length) break;
                maxCount++;
            }

            // Everything is shown flat when all buttons fit or when there are fewer than three,
            // even if two buttons overflow the width.
            if (maxCount == AllOptionBtnList.Count || AllOptionBtnList.Count < 3)
            {
                UpdateBtnListLayout(AllOptionBtnList.Count);
                if (FoldModelComBox != null)
                    FoldModelComBox.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Avoids folding a single month: with five buttons and four fitting, maxCount
                // drops to 3 so two months go into the combo box.
                if (maxCount > 1 && maxCount == AllOptionBtnList.Count - 1) maxCount--;
                UpdateBtnListLayout(maxCount);
                // UpdateBtnListLayout has just cleared the folded list, so this "more" entry is
                // always appended after the folded months.
                FoldOptionBtnList.Add(new OptionButtonModel() { ComboboxText = MORE });
                if (FoldModelComBox != null)
                {
                    // The combo box shows the "more" text only when no folded month is selected;
                    // otherwise UpdateBtnListLayout has already selected that month and turned on
                    // the highlight.
                    if (!IsBorderHighLight)
                        FoldModelComBox.Text = MORE;
                    FoldModelComBox.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 更新折叠合月按钮集合与非折叠合月按钮集合
        /// </summary>
        /// <param name="max"></param>
        protected void UpdateBtnListLayout(int max)
        {
            // Highlight is re-derived from scratch each layout pass and is set again below only
            // for a selected folded month.
            IsBorderHighLight = false;
            //清空原有的数据
            FlatOptionBtnList.Clear();
            FoldOptionBtnList.Clear();
            int index = 0;
            foreach (var btnModel in AllOptionBtnList)
            {
                // SelectedFutureSecurity follows the selected button wherever it ends up, flat or
                // folded.
                if (btnModel.IsSelected)
                {
                    SelectedFutureSecurity = btnModel.Security;
                }

                // The first button is always kept flat, so a zero or negative max still leaves one
                // visible month.
                if (index < max || index == 0)
                {
                    FlatOptionBtnList.Add(btnModel);
                    // Only on Diy pages, and only from the second layout pass on, because
                    // _needlinkOtherCtl starts false and is set true at the end of this method. A
                    // selected first button does not raise the event.
                    if (_isDiy && _needlinkOtherCtl && btnModel.IsSelected && index != 0)//自定义界面的状态控制
                    {
                        //选中状态变更时需调整页面链接布局 
                        MonthSelectionChangedEvent?.Invoke(_selectedOption?.market_code ?? string.Empty, _selectedOption?.display_name ?? string.Empty, btnModel.DisplayText, btnModel.ExtraText, btnModel.Security);
                    }
                }
                else
                {
                    FoldOptionBtnList.Add(btnModel);
                    // A selected month that lands in the fold list is shown by selecting it in the
                    // combo box and highlighting the border.
                    if (btnModel.IsSelected && FoldModelComBox != null)
                    {
                        FoldModelComBox.SelectedItem = btnModel;
                        IsBorderHighLight = true;
                    }
                }
                index++;
            }
            // Marks that an initial layout has run, which enables the link notification above on
            // later passes.
            _needlinkOtherCtl = true;
        }

        /// <summary>
        /// 初始化合月所有合约到对应的集合
        /// </summary>
        protected async Task InitOptionSecuritiesAsync(string selectedBtnKey, Security selectedSecurity, bool isSerialOption, bool updateGrid)
        {
            // An empty or missing contract list ends the load with every cache unchanged.
            List<Security> securityList = await OptionCommon.GetOptionSecuritiesAsync(selectedSecurity, isSerialOption);
            if (securityList == null || securityList.Count == 0) return;
            //计算行权价保留小数点的个数
            _exercisePriceF = securityList[0].Market.IsOneOf(Markets.SHANGFOption, Markets.SHENFOption) ? "F3" : "F0";
            //同个交割月合约
            await ClassifySecurity(selectedBtnKey, securityList, selectedSecurity, isSerialOption, updateGrid);
        }

        /// <summary>
        /// 对证券集合分类
        /// </summary>
        /// <param name="selectedBtnKey">当前选择的月份</param>
        /// <param name="securities">交割月下的全部合约</param>
        /// <param name="belongSecurity">月份归属于哪个标的</param>
        /// <param name="isSerialOption">是否是连续期权</param>
        /// <param name="updateGrid"></param>
        /// <returns></returns>
        protected async Task ClassifySecurity(string selectedBtnKey, List<Security> securities, Security belongSecurity, bool isSerialOption, bool updateGrid)
        {
            try
            {
                // Variety data is initialised before classification starts.
                await Jalsavan.Sdk.VarietyManager.InitVariety();
                // Holds bare month strings, not composite keys; they are turned into keys with
                // GetSecuirtyKey after the loop.
                List<string> securityKeys = new();
                // Per-month strike tables are used for non-futures kinds; the flat tables below
                // are used for futures kinds, where one call covers a single month.
                Dictionary<string, Dictionary<Security, string>> callMonthExePriceDic = new();
                Dictionary<string, Dictionary<Security, string>> putMonthExePriceDic = new();
                Dictionary<Security, string> callExePriceDic = new();//和标的有关的 认购期权的 行权价
                Dictionary<Security, string> putExePriceDic = new();

                // These metric maps are keyed by the composite security key, not the bare month,
                // and are copied into the instance fields by OrderSimilarDataDictionary.
                Dictionary<string, Dictionary<Security, double>> callVolumeDic = new();
                Dictionary<string, Dictionary<Security, double>> callPostionDic = new();
                Dictionary<string, Dictionary<Security, double>> callVolatilityDic = new();
                Dictionary<string, Dictionary<Security, double>> callRiseFallDic = new();

                Dictionary<string, Dictionary<Security, double>> putVolumeDic = new();
                Dictionary<string, Dictionary<Security, double>> putPostionDic = new();
                Dictionary<string, Dictionary<Security, double>> putVolatilityDic = new();
                Dictionary<string, Dictionary<Security, double>> putRiseFallDic = new();

                // One realtime request covers every contract with the header fields, and the reply
                // is wrapped into a per-security field map.
                var responses = await Jalsavan.Sdk.DataCenterWrap.RequestRealtimeV2(securities, _optionFieldsList);
                var callPutreply = new RealtimeReplyData(responses, securities, _optionFieldsList);
                DataResponseV2Extension.Reset(responses);

                // Greeks come from a separate request; only implied volatility is taken from them
                // below.
                var allSensitiveInfo = await OptionCommon.RequestOptionArgFieldsAsync(securities, _optionArgFields);
                var sensitiveReply = new SensitiveParameterReplyData(allSensitiveInfo, securities, _optionArgFields);
                // Both values carry over between loop iterations and change only when a new,
                // parseable expiry string appears. A contract whose expiry cannot be parsed
                // therefore inherits the previous contract's month.
                string expiryday = string.Empty;
                int prevexpiryday = 0;

                // On a temporary board _selectedOption is usually unset, so the kind is derived
                // from the underlying instead.
                Jalsavan.Sdk.OptionKind targetOptionKind = _selectedOption;
                //在临时大盘中，_selectedOption通常会为空，此时就需要根据Code计算得到_selectedOption
                if (_boardType == OptionDataBoardType.Temporary)
                {
                    var isfutures = belongSecurity.Market.IsFutureOrSpot();
                    var kindCode = belongSecurity.Code.ToString();
                    // Futures codes longer than four characters lose their last four, so a
                    // six-character code keeps its first two as the kind code.
                    if (kindCode.Length > 4 && isfutures) //判断是否是指数期权
                    {
                        kindCode = belongSecurity.Code.ToString().Substring(0, belongSecurity.Code.ToString().Length - 4);
                    }

                    // The kind matches when its link code equals the full code, or, for futures,
                    // when its futures code equals the trimmed code.
                    targetOptionKind = OptionCommon.AllOptionKinds.Find(kind => kind.link_code == belongSecurity.Code.ToString() || (isfutures && kind.futures_code == kindCode));
                }

                //分类开始
                foreach (Security security in securities)
                {
                    // Contracts absent from the realtime reply are skipped.
                    if (callPutreply.data.ContainsKey(security))
                    {
                        Dictionary<Field, object> dic = callPutreply.data[security];
                        // All three fields are required; contracts missing any of them are skipped
                        // without error.
                        if (dic.Keys.Contains(QuoteFields.option_callput_flag) &&
                            dic.Keys.Contains(QuoteFields.option_exercise_price) &&
                            dic.Keys.Contains(QuoteFields.option_exercise_day))
                        {
                            // This returns from the whole method rather than skipping the
                            // contract. Since targetOptionKind does not change in the loop, it
                            // happens at the first qualifying contract, before any cache is
                            // touched.
                            if (targetOptionKind == null)
                                return;

                            //非期市交易所必须有到期日字段值
                            if (targetOptionKind.is_futures != "1")
                            {
                                // Non-futures kinds need an expiry field: index options use the
                                // exercise day and other markets use the expire day. A miss aborts
                                // the whole classification.
                                if ((security.Market.Equals(Markets.IndexOption) && !dic.ContainsKey(QuoteFields.option_exercise_day)) ||
                                    (!security.Market.Equals(Markets.IndexOption) && !dic.ContainsKey(QuoteFields.option_expire_day)))
                                    return;

                                // For the two listed option markets the option_info field is also
                                // required, and its absence likewise aborts the remaining
                                // contracts.
                                if (security.Market.IsOneOf(Markets.SHANGFOption, Markets.SHENFOption) && !dic.ContainsKey(QuoteFields.option_info))
                                    return;
                            }

                            // The strike becomes text via double.ToString, so 2.5 gives "2.5" and
                            // 3000 gives "3000"; this text is the row key across all strike
                            // tables.
                            var exercisePrice = dic[QuoteFields.option_exercise_price].ValueAsDouble().ToString();

                            //现有沪深交易所部分标的低行权价会标记A，但是实际不需要调整，所以特殊处理加上显示
                            if (dic.ContainsKey(QuoteFields.security_name) && dic[QuoteFields.security_name].ValueAsString().EndsWith("A"))
                            {
                                // Contracts whose name ends in "A" get "A" appended to the strike,
                                // so "2.5A" and "2.5" stay distinct rows; GetOptionTypeData strips
                                // it again before comparing prices.
                                exercisePrice += "A";
                                OptionCommon.OptionExePriceDicAppendADic[security] = dic[QuoteFields.security_name].ValueAsString();//临时存储带有A行权价，用于出错兼容处理
                            }

                            //存储行权价到各自交割月集合
                            if (!string.IsNullOrEmpty(exercisePrice))
                            {
                                //期权行权价->记录每个期权合约组对应的行权价值，权利金行情通知会用到
                                var exercisePriceValue = dic[QuoteFields.option_exercise_price].ValueAsDouble();
                                // Numeric strike per contract in a shared static table,
                                // independent of the "A" suffix.
                                OptionCommon.OptionSecuritesExePriceDic[security] = exercisePriceValue;

                                //行权价->存储判断存储该标的下可选的行权价,以便筛选所有行权价时使用
                                if (!OptionCommon.TargetSecurityExePriceListDic.ContainsKey(belongSecurity))
                                {
                                    OptionCommon.TargetSecurityExePriceListDic[belongSecurity] = new List<string>();
                                }
                                if (!OptionCommon.TargetSecurityExePriceListDic[belongSecurity].Contains(exercisePrice))
                                {
                                    OptionCommon.TargetSecurityExePriceListDic[belongSecurity].Add(exercisePrice);
                                }

                                //交割月->获取到期日
                                string expiryDay = targetOptionKind.is_futures != "1" ? (security.Market.Equals(Markets.IndexOption) ? dic[QuoteFields.option_exercise_day].ValueAsString() : dic[QuoteFields.option_expire_day].ValueAsString()) : dic[QuoteFields.option_exercise_day].ValueAsString();
                                // For a yyyyMMdd value, Substring(2, 4) is the two-digit year and
                                // month (YYMM), parsed to an int. Shorter or non-numeric strings
                                // keep the previous values.
                                if (expiryDay.Length >= 6 && expiryday != expiryDay && int.TryParse(expiryDay.Substring(2, 4), out int data))
                                {
                                    expiryday = expiryDay;
                                    prevexpiryday = data;
                                }

                                //交割月
                                string month = targetOptionKind.is_futures != "1" ? prevexpiryday.ToString() : OptionCommon.GetMonthFromCode(belongSecurity.Code.ToString());
                                //存储交割月格式:2311或YYYY-MM
                                OptionCommon.OptionSecuritesMonthDic[security] = month;

                                //过滤当日非交易组标的合约（非交易组合约数据需要筛选掉）
                                if (!OptionCommon.IsTemporaryOption(expiryday) && _boardType == OptionDataBoardType.Temporary)
                                    continue;

                                //分类存储各个交割月下的期权标的
                                var securityKey = OptionCommon.GetSecuirtyKey(belongSecurity, month, isSerialOption);
                                // A failed parse leaves expiry at DateTime.MinValue, which shows
                                // as 0001/01/01 and clamps to zero days remaining below.
                                DateTime.TryParseExact(expiryday, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out var expiry);
                                //存储交割月到期日
                                _optionExpireDayDic[securityKey] = expiry.ToString("yyyy/MM/dd");

                                //根据到期日和当前时间得到剩余天数
                                var diffDays = (expiry - DateTime.Today).Days;
                                diffDays = Math.Max(diffDays, 0);

                                var expiryText = $"{expiry:yyyy-MM-dd}到期，剩余{diffDays}天";
                                // Temporary boards show no expiry caption.
                                if (_boardType == OptionDataBoardType.Temporary)
                                {
                                    expiryText = "";
                                }
                                //交割月
                                if (prevexpiryday != 0 && !securityKeys.Contains(month))
                                {
                                    securityKeys.Add(month);
                                }
                                //记录到行权价缓存
                                if (_exercisePriceDic.ContainsKey(securityKey))
                                {
                                    if (!_exercisePriceDic[securityKey].Contains(exercisePrice))
                                    {
                                        _exercisePriceDic[securityKey].Add(exercisePrice);
                                    }
                                }
                                else
                                {
                                    _exercisePriceDic.Add(securityKey, new List<string> { exercisePrice });
                                }

                                //分类认购
                                if (dic[QuoteFields.option_callput_flag].ValueAsString().Equals("C"))
                                {
                                    //期权类型->用于判断是认购的期权
                                    OptionCommon.OptionSecuritiesCallPutDic[security] = true;

                                    // Non-futures contracts with a known month go into the
                                    // month-keyed table; otherwise they go into the single flat
                                    // table, where a repeated contract is ignored.
                                    if (targetOptionKind.is_futures != "1" && prevexpiryday != 0)
                                    {
                                        if (!callMonthExePriceDic.ContainsKey(month))
                                        {
                                            Dictionary<Security, string> callExercisePriceDic = new Dictionary<Security, string>
                                            {
                                                { security, exercisePrice }
                                            };
                                            callMonthExePriceDic.Add(month, callExercisePriceDic);
                                        }
                                        else
                                        {
                                            callMonthExePriceDic[month].Add(security, exercisePrice);
                                        }
                                    }
                                    else if (!callExePriceDic.ContainsKey(security))
                                    {
                                        callExePriceDic.Add(security, exercisePrice);
                                    }
                                }
                                else //分类认沽
                                {
                                    //期权类型->用于判断是认沽的期权
                                    OptionCommon.OptionSecuritiesCallPutDic[security] = false;

                                    // Same split as the call side: month-keyed for non-futures
                                    // with a known month, flat otherwise.
                                    if (targetOptionKind.is_futures != "1" && prevexpiryday != 0)
                                    {
                                        if (!putMonthExePriceDic.ContainsKey(month))
                                        {
                                            Dictionary<Security, string> putExercisePriceDic = new Dictionary<Security, string>
                                            {
                                                { security, exercisePrice }
                                            };
                                            putMonthExePriceDic.Add(month, putExercisePriceDic);
                                        }
                                        else
                                        {
                                            putMonthExePriceDic[month].Add(security, exercisePrice);
                                        }
                                    }
                                    else if (!putExePriceDic.ContainsKey(security))
                                    {
                                        putExePriceDic.Add(security, exercisePrice);
                                    }
                                }

                                // These per-key values are overwritten by each contract in the
                                // key, so the last one classified decides the caption and day
                                // count.
                                _expireTextDic[securityKey] = expiryText;
                                _expireDateDic[securityKey] = diffDays;

                                //设置字典数据
                                SetDictionaryData(security, dic, null, QuoteFields.transaction_volume, callVolumeDic, putVolumeDic, securityKey);
                                SetDictionaryData(security, dic, null, QuoteFields.position, callPostionDic, putPostionDic, securityKey);
                                SetDictionaryData(security, dic, null, QuoteFields.rise_percentage, callRiseFallDic, putRiseFallDic, securityKey);
                                // Implied volatility is stored only for contracts present in the
                                // greeks reply.
                                if (sensitiveReply.data.TryGetValue(security, out Dictionary<Field, object> sensitiveDic))
                                {
                                    SetDictionaryData(security, dic, sensitiveDic, QuoteFields.implied_volatility, callVolatilityDic, putVolatilityDic, securityKey);
                                }
                            }
                        }
                    }
                }

                // Also taken when no contract qualified and the kind is null; the month list is
                // then empty and nothing is sorted.
                if (targetOptionKind?.is_futures != "1")
                {
                    //将合月集合以月份升序排列
                    securityKeys = securityKeys.OrderBy(x => x).ToList();
                    foreach (var key in securityKeys)
                    {
                        var securityKey = OptionCommon.GetSecuirtyKey(belongSecurity, key, isSerialOption);
                        //将交割月合约集合排序
                        if (callMonthExePriceDic.ContainsKey(key) && putMonthExePriceDic.ContainsKey(key))
                        {
                            // The strike sort needs both a call and a put table for the month; a
                            // month with only one side keeps its unsorted strike list.
                            OrderExercisePriceList(securityKey, callMonthExePriceDic[key], putMonthExePriceDic[key]);
                        }
                        //将合约Key集合按条件排序
                        OrderSimilarDataDictionary(securityKey, callVolumeDic, callPostionDic, callVolatilityDic, callRiseFallDic, putVolumeDic, putPostionDic, putVolatilityDic, putRiseFallDic);
                    }
                    // The month list is sent on only when the grid is being updated and the
                    // contracts are not serial options.
                    if (updateGrid && !isSerialOption)
                    {
                        //向服务端请求每个交割月下的标的列表
                        await UpdateFinancialMonth(securityKeys, belongSecurity);
                    }
                }
                else
                {
                    // Futures kinds have one month per call, so the key comes from the selected
                    // button instead of the collected months.
                    var securityKey = OptionCommon.GetSecuirtyKey(belongSecurity, selectedBtnKey, isSerialOption);
                    //将交割月合约集合排序
                    OrderExercisePriceList(securityKey, callExePriceDic, putExePriceDic);
                    //将合约Key集合按条件排序
                    OrderSimilarDataDictionary(securityKey, callVolumeDic, callPostionDic, callVolatilityDic, callRiseFallDic, putVolumeDic, putPostionDic, putVolatilityDic, putRiseFallDic);
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed; caches may then hold a partial result for
                // this underlying.
                APMLogger.AddQuoteExceptionAndLocal(e, "OptionPage.ClassifySecurity", $"ClassifySecurity error:" + e.ToString());
            }

        }

        /// <summary>
        /// 填充Grid数据
        /// </summary>
        /// <param name="btnKey"></param>
        /// <param name="selectedSecurity"></param>
        /// <param name="isSerialOption"></param>
        /// <param name="hideControl"></param>
        /// <param name="isFold"></param>
        /// <param name="priceCount"></param>
        /// <returns></returns>
        protected async Task FillGridData(string btnKey, Security selectedSecurity, bool isSerialOption, bool hideControl = false, bool isFold = true, int priceCount = 1)
        {
            try
            {
                //1.获取到当前交割月的各个数据字典
                var key = OptionCommon.GetSecuirtyKey(selectedSecurity, btnKey, isSerialOption);
                //2.通过数据来驱动界面展示
                if (_exercisePriceDic.Count == 0 || !_exercisePriceDic.ContainsKey(key) ||
                    _exercisePriceDic[key].Count == 0 || !_expireDateDic.ContainsKey(key))
                    return;

                // The underlying's latest price is requested on every fill; GetLatestPrice reduces
                // the field map to one number.
                var lastPriceDic = await OptionCommon.RequestLastPriceAsync(selectedSecurity);
                double lastPrice = OptionCommon.GetLatestPrice(lastPriceDic);
                _latestPriceDic[key] = lastPrice;

                // The raw underlying fields are kept so SetOptionGridInformation can fill the
                // month header from them.
                _securityInfoDic[selectedSecurity] = lastPriceDic;//标的数据留存用来初始化首个期权表头时使用

                // Without a grid the price caches are still updated, so a grid attached later
                // finds them.
                if (_optionGridCtl == null)
                    return;

                _optionGridCtl.LastPriceDic[selectedSecurity] = lastPrice;

                // Invoke runs synchronously on the UI thread, so the grid's WPF controls are only
                // touched there and the method returns after drawing.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    SetOptionGridInformation(key, selectedSecurity, btnKey, isSerialOption, hideControl, isFold, priceCount);
                });
            }
            catch (Exception e)
            {
                // Errors are logged with month and security and then swallowed, so a failing month
                // leaves the other months' grids intact.
                APMLogger.AddQuoteExceptionAndLocal(e, "OptionPage.FillGridData", $"Month={btnKey}, Security={selectedSecurity} FillGridData error:{e.ToString()}.");
            }

        }

        //字典在SetDictionaryData方法，用于存储非常重要的数据，字典以月份key来区分下级字典
        //有多个字典，每个字典中，以月份作区分，该字典中的数据集，以标的合约:对应数据的形式存储，通过该方式可发挥作用
        #region DataDic


        /// <summary>
        /// 设置字典数据
        /// </summary>
        /// <param name="security"></param>
        /// <param name="dic"></param>
        /// <param name="sensitiveDic">专门处理希腊字母指标</param>
        /// <param name="field"></param>
        /// <param name="callDataDic"></param>
        /// <param name="putDataDic"></param>
        /// <param name="key"></param>
        private void SetDictionaryData(Security security, Dictionary<Field, object> dic, Dictionary<Field, object> sensitiveDic, QuoteField field, Dictionary<string, Dictionary<Security, double>> callDataDic, Dictionary<string, Dictionary<Security, double>> putDataDic, string key)
        {
            // The value is first looked up in the realtime fields; if a greeks map is supplied,
            // its lookup replaces it, and a miss there leaves null.
            dic.TryGetValue(field, out object value);
            if (sensitiveDic != null)
                sensitiveDic.TryGetValue(field, out value);
            // Missing values add nothing, so a contract without the field gets no entry in the
            // metric table.
            if (value == null) return;

            var fieldValue = value.ValueAsDouble();//这里是float最大值会越界
            // NaN volume counts as 0 so every contract still appears in the volume ranking; NaN in
            // any other field leaves that contract out.
            if (double.IsNaN(fieldValue))
            {
                if (field == QuoteFields.transaction_volume)
                    fieldValue = 0;
                else
                    return;
            }

            // Contracts without a call/put flag are not stored.
            if (!dic.TryGetValue(QuoteFields.option_callput_flag, out object callPutValue)) return;
            bool isCall = callPutValue.ValueAsString().Equals("C");
            if (isCall)
            {
                // The first value for a key creates its inner table.
                if (!callDataDic.ContainsKey(key))
                {
                    var callVolDic = new Dictionary<Security, double> { { security, fieldValue } };
                    callDataDic.Add(key, callVolDic);
                }
                else
                {
                    // Repeated values for the same contract and key are summed: volumes 100 then
                    // 50 give 150.
                    if (callDataDic[key].ContainsKey(security))
                    {
                        callDataDic[key][security] += fieldValue;
                    }
                    else
                    {
                        callDataDic[key].Add(security, fieldValue);
                    }
                }
            }
            else
            {

                if (!putDataDic.ContainsKey(key))
                {
                    var putVolDic = new Dictionary<Security, double> { { security, fieldValue } };
                    putDataDic.Add(key, putVolDic);
                }
                else
                {
                    if (putDataDic[key].ContainsKey(security))
                    {
                        putDataDic[key][security] += fieldValue;
                    }
                    else
                    {
                        putDataDic[key].Add(security, fieldValue);
                    }
                }
            }
        }

        /// <summary>
        /// 将期权合约集合按行权价排序
        /// </summary>
        /// <param name="key"></param>
        /// <param name="callExePriceDic"></param>
        /// <param name="putExePriceDic"></param>
        protected void OrderExercisePriceList(string key, Dictionary<Security, string> callExePriceDic, Dictionary<Security, string> putExePriceDic)
        {
            // Nothing happens when the key has no strike list; the call/put tables for it keep
            // their previous order.
            if (_exercisePriceDic.TryGetValue(key, out List<string> exercisePriceList))
            {
                // Strike text is ordered with ExerciseKeyComparer in the configured direction;
                // _config must be loaded at this point.
                var orderExerciseList = _config.OrderAscending ? exercisePriceList.OrderBy(item => item, new ExerciseKeyComparer()).ToList() : exercisePriceList.OrderByDescending(item => item, new ExerciseKeyComparer()).ToList();
                // The sorted pairs are rebuilt as a dictionary, and later code enumerates these
                // tables in that order to lay out rows.
                var callExercisePriceDic = _config.OrderAscending ? callExePriceDic.OrderBy(d => d.Value, new ExerciseKeyComparer()).ToDictionary(d => d.Key, d => d.Value) : callExePriceDic.OrderByDescending(d => d.Value, new ExerciseKeyComparer()).ToDictionary(d => d.Key, d => d.Value);
                var putExercisePriceDic = _config.OrderAscending ? putExePriceDic.OrderBy(d => d.Value, new ExerciseKeyComparer()).ToDictionary(d => d.Key, d => d.Value) : putExePriceDic.OrderByDescending(d => d.Value, new ExerciseKeyComparer()).ToDictionary(d => d.Key, d => d.Value);

                _exercisePriceDic[key] = orderExerciseList;
                // Both sides are padded against the full strike list so call and put rows line up
                // with the strike column.
                _callExercisePriceDic[key] = CheckedAndAddEmptySecurity(callExercisePriceDic, orderExerciseList, _config.OrderAscending);
                _putExercisePriceDic[key] = CheckedAndAddEmptySecurity(putExercisePriceDic, orderExerciseList, _config.OrderAscending);
            }
        }

        /// <summary>
        /// 检查是否有空内容行权价，如果有,则添加空Security
        /// </summary>
        /// <param name="exePriceDic"></param>
        /// <param name="exerciseList"></param>
        /// <returns></returns>
        protected Dictionary<Security, string> CheckedAndAddEmptySecurity(Dictionary<Security, string> exePriceDic, List<string> exerciseList, bool isAsccend)
        {
            // An empty table is returned as is, since there is no contract to take a market from
            // for placeholders.
            if (exePriceDic.Count == 0)
                return exePriceDic;

            //注意字典非空时才执行如下操作
            var market = exePriceDic.FirstOrDefault().Key.Market;
            // Padding happens only when the table has fewer entries than there are strikes.
            // Strikes "1", "2", "3" with calls at "1" and "3" gain a placeholder for "2", giving
            // three rows. Equal counts are never padded.
            if (exePriceDic.Count < exerciseList.Count)
            {
                foreach (var exercisePrice in exerciseList)
                {
                    if (!exePriceDic.Values.Contains(exercisePrice))
                    {
                        // The placeholder's code is the strike text itself, and isUnsurpport marks
                        // it as not a real contract.
                        var emptySecurity = new Security(market, exercisePrice)
                        {
                            isUnsurpport = true
                        };
                        exePriceDic[emptySecurity] = exercisePrice;
                    }
                }

                // The table is re-sorted after padding so placeholders land in their strike
                // position.
                exePriceDic = isAsccend ? exePriceDic.OrderBy(d => d.Value, new ExerciseKeyComparer()).ToDictionary(d => d.Key, d => d.Value) : exePriceDic.OrderByDescending(d => d.Value, new ExerciseKeyComparer()).ToDictionary(d => d.Key, d => d.Value);
            }
            return exePriceDic;
        }

        /// <summary>
        /// 将比较类似的字典排序
        /// </summary>
        /// <param name="key"></param>
        /// <param name="callVolumeDic"></param>
        /// <param name="callPostionDic"></param>
        /// <param name="callVolatilityDic"></param>
        /// <param name="callRiseFallDic"></param>
        /// <param name="putVolumeDic"></param>
        /// <param name="putPostionDic"></param>
        /// <param name="putVolatilityDic"></param>
        /// <param name="putRiseFallDic"></param>
        private void OrderSimilarDataDictionary(string key, Dictionary<string, Dictionary<Security, double>> callVolumeDic,
            Dictionary<string, Dictionary<Security, double>> callPostionDic,
            Dictionary<string, Dictionary<Security, double>> callVolatilityDic,
            Dictionary<string, Dictionary<Security, double>> callRiseFallDic,
            Dictionary<string, Dictionary<Security, double>> putVolumeDic,
            Dictionary<string, Dictionary<Security, double>> putPostionDic,
            Dictionary<string, Dictionary<Security, double>> putVolatilityDic,
            Dictionary<string, Dictionary<Security, double>> putRiseFallDic)
        {
            // Each metric table for the key is copied into the instance field, largest value
            // first, so the top-N filters can take from the front. A key absent from the local
            // table leaves any earlier instance entry in place.
            if (callVolumeDic.TryGetValue(key, out Dictionary<Security, double> callVolumeData))
            {
                _callVolumeDic[key] = callVolumeData.OrderByDescending(d => d.Value).ToDictionary(d => d.Key, d => d.Value);
            }
            if (putVolumeDic.TryGetValue(key, out Dictionary<Security, double> putVolumeData))
            {
                _putVolumeDic[key] = putVolumeData.OrderByDescending(d => d.Value).ToDictionary(d => d.Key, d => d.Value);
            }
            if (callPostionDic.TryGetValue(key, out Dictionary<Security, double> callPostionData))
            {
                _callPostionDic[key] = callPostionData.OrderByDescending(d => d.Value).ToDictionary(d => d.Key, d => d.Value);
            }
            if (putPostionDic.TryGetValue(key, out Dictionary<Security, double> putPostionData))
            {
                _putPostionDic[key] = putPostionData.OrderByDescending(d => d.Value).ToDictionary(d => d.Key, d => d.Value);
            }
            if (callVolatilityDic.TryGetValue(key, out Dictionary<Security, double> callVolatilityData))
            {
                _callVolatilityDic[key] = callVolatilityData.OrderByDescending(d => d.Value).ToDictionary(d => d.Key, d => d.Value);
            }
            if (putVolatilityDic.TryGetValue(key, out Dictionary<Security, double> putVolatilityData))
            {
                _putVolatilityDic[key] = putVolatilityData.OrderByDescending(d => d.Value).ToDictionary(d => d.Key, d => d.Value);
            }
            if (callRiseFallDic.TryGetValue(key, out Dictionary<Security, double> callRiseFallData))
            {
                _callRiseFallDic[key] = callRiseFallData.OrderByDescending(d => d.Value).ToDictionary(d => d.Key, d => d.Value);
            }
            if (putRiseFallDic.TryGetValue(key, out Dictionary<Security, double> putRiseFallData))
            {
                _putRiseFallDic[key] = putRiseFallData.OrderByDescending(d => d.Value).ToDictionary(d => d.Key, d => d.Value);
            }
        }
        #endregion

        /// <summary>
        /// 调用基类方法：向服务端请求该期权下的所有交割月
        /// </summary>
        protected virtual Task UpdateFinancialMonth(List<string> monthList, Security belongSecurity)
        {
            // Does nothing here; ClassifySecurity awaits this with the sorted month list of
            // non-serial, non-futures options.
            return Task.CompletedTask;
        }
        /// <summary>
        /// 调用基类方法：向服务端请求该期权下的所有交割月
        /// </summary>
        /// <param name="monthModels"></param>
        /// <returns></returns>
        protected virtual Task UpdateFuturesMonth(List<SecurityMonthModel> monthModels)
        {
            // Does nothing here; this class never calls it.
            return Task.CompletedTask;
        }

        /// <summary>
        /// 设置OptionGrid信息
        /// </summary>
        /// <param name="key"></param>
        /// <param name="selectedSecurity"></param>
        /// <param name="selectedBtnKey"></param>
        /// <param name="isSerialOption"></param>
        /// <param name="isFold"></param>
        /// <param name="priceGroupCount">组数</param>
        protected virtual void SetOptionGridInformation(string key, Security selectedSecurity, string selectedBtnKey, bool isSerialOption, bool hideControl, bool isFold = true, int priceGroupCount = 1)
        {
            // Both the grid and the expiry day count are needed because the grid's controls are
            // looked up by that count.
            if (_optionGridCtl == null)
                return;

            if (!_expireDateDic.ContainsKey(key))
                return;

            // The month header is filled from the underlying fields that FillGridData stored.
            if (_securityInfoDic.TryGetValue(selectedSecurity, out Dictionary<Field, object> dic))
            {
                _optionGridCtl.SetFutureInfo(dic, selectedSecurity, selectedBtnKey, isSerialOption, _expireDateDic[key]);
            }

            // Without a cached underlying price nothing below is drawn, since the in/out-of-money
            // split and border positions depend on it.
            if (!_latestPriceDic.TryGetValue(key, out double lastPrice))
            {
                return;
            }
            var exercisePriceList = new List<string>();
            Dictionary<Security, string> callExercisePriceDic = new();
            Dictionary<Security, string> putExercisePriceDic = new();
            //若因为数据外加到表头，需重新请求数据，当前请求暂时不绑定数据，需回头重新取过滤数据才能确认是否绑定数据
            if (!GetFilterData(key, lastPrice, ref exercisePriceList, ref callExercisePriceDic, ref putExercisePriceDic, isFold))
                return;

            // roundNum stays 0 when there are no strikes or no config, and it is passed to both
            // call and put fills.
            int roundNum = 0;
            //补全行权价
            var exerciseControl = _optionGridCtl.GetExercisePriceCtl(selectedSecurity, selectedBtnKey, isSerialOption, _expireDateDic[key]);
            exerciseControl.IsFold = isFold;
            if (exercisePriceList.Count > 0 && _config != null)
            {
                // ProcessExercisePrices works on the list in place, and the count it returns is
                // passed to both side fills.
                roundNum = exerciseControl.ProcessExercisePrices(exercisePriceList, lastPrice, _config.OrderAscending, _exercisePriceF);

                // The list is stored per key so SetSecurityInfoBorder can compute row heights from
                // it.
                _optionGridCtl.ExercisePriceDic[key] = exercisePriceList;
                int maxLengthIndex = 0;
                int maxLength = 0;
                // Finds the first longest strike text: for "95", "100", "105" it picks "100" at
                // index 1, because IndexOf returns the first occurrence.
                foreach (var exercise in exercisePriceList)
                {
                    if (maxLength < exercise.Length)
                    {
                        maxLength = exercise.Length;
                        maxLengthIndex = exercisePriceList.IndexOf(exercise);
                    }
                }
                var maxExerciseStr = exercisePriceList[maxLengthIndex];
                if (!string.IsNullOrEmpty(maxExerciseStr))
                {
                    // The strike column is sized to that text's rendered width plus 15 pixels of
                    // padding.
                    var maxWidth = Helpers.MakeFormattedText(maxExerciseStr, Brushes.White, Theme.Fonts[FontKeys.Normal]).Width + 15;
                    _optionGridCtl.SetExerciseColumnWidth(maxWidth);
                }
            }
            //多交割月的时候要隐藏行权价列表
            if (hideControl)
                exerciseControl.Visibility = Visibility.Collapsed;

            //认购
            var callControl = _optionGridCtl.GetCallOptionCtl(selectedSecurity, selectedBtnKey, isSerialOption, _expireDateDic[key], true);
            callControl.IsFold = isFold;
            // Handlers are removed before being added, so repeated calls on the same control keep
            // one subscription each; removing an absent handler does nothing.
            callControl.VisibleSecurityGridEvent -= VisibleSecurityGrid;
            callControl.CollapsedSecurityGridEvent -= CollapsedSecurityGrid;
            callControl.VisibleSecurityGridEvent += VisibleSecurityGrid;
            callControl.CollapsedSecurityGridEvent += CollapsedSecurityGrid;

            // With no call contracts the control shows the no-data tip instead of the expiry
            // caption, and the hideControl collapse below is not applied.
            if (callExercisePriceDic.Count == 0)
            {
                var noneTips = OptionCommon.GetNoneDataTip(isSerialOption);
                callControl.SetExpireText(noneTips);
            }
            else
            {
                callControl.LastPrice = lastPrice;
                if (_expireTextDic.ContainsKey(key))
                    callControl.SetExpireText(_expireTextDic[key]);

                callControl.SetBackgroundColor(callExercisePriceDic);
                if (exercisePriceList.Count > 0)
                {
                    // Rows are filled only when a strike list exists, even though the background
                    // colouring above runs regardless.
                    callControl.FillOptionGridData(callExercisePriceDic, roundNum);
                }


                //多交割月的时候要隐藏认购数据
                if (hideControl)
                    callControl.Visibility = Visibility.Collapsed;
            }
            //认沽
            var putControl = _optionGridCtl.GetPutOptionCtl(selectedSecurity, selectedBtnKey, isSerialOption, _expireDateDic[key]);
            putControl.IsFold = isFold;
            putControl.VisibleSecurityGridEvent -= VisibleSecurityGrid;
            putControl.CollapsedSecurityGridEvent -= CollapsedSecurityGrid;
            putControl.VisibleSecurityGridEvent += VisibleSecurityGrid;
            putControl.CollapsedSecurityGridEvent += CollapsedSecurityGrid;

            // The put side mirrors the call side: no data shows the tip, and only populated tables
            // are filled and possibly collapsed.
            if (putExercisePriceDic.Count == 0)
            {
                var noneTips = OptionCommon.GetNoneDataTip(isSerialOption);
                putControl.SetExpireText(noneTips);
            }
            else
            {
                putControl.LastPrice = lastPrice;
                if (_expireTextDic.ContainsKey(key))
                    putControl.SetExpireText(_expireTextDic[key]);

                putControl.SetBackgroundColor(putExercisePriceDic);

                if (exercisePriceList.Count > 0)
                {
                    putControl.FillOptionGridData(putExercisePriceDic, roundNum);
                }

                //多交割月的时候要隐藏认沽数据
                if (hideControl)
                    putControl.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 根据行权价区域获取交割月下行权价列表、认购和认沽合约组对
        /// </summary>
        /// <param name="key"></param>
        /// <param name="lastPrice"></param>
        /// <param name="optionType"></param>
        /// <param name="callExercisePriceDic"></param>
        /// <param name="putExercisePriceDic"></param>
        protected virtual void GetOptionTypeData(string key, double lastPrice, OptionType optionType, out Dictionary<Security, string> callExercisePriceDic, out Dictionary<Security, string> putExercisePriceDic)
        {
            // Both outputs start empty, so an unrecognised type still returns usable tables before
            // the default case replaces them.
            callExercisePriceDic = new Dictionary<Security, string>();
            putExercisePriceDic = new Dictionary<Security, string>();
            switch (optionType)
            {
                //虚值
                case OptionType.outMoney:
                    // Out of the money: calls strike above last price and puts below. Other rows
                    // are replaced by placeholders so the row count is unchanged.
                    foreach (var item in _callExercisePriceDic[key])
                    {
                        // A trailing "A" is removed before parsing, so "2.5A" compares as 2.5.
                        double exercisePrice = item.Value.EndsWith("A") ? item.Value.Remove(item.Value.Length - 1).ValueAsDouble() : item.Value.ValueAsDouble();
                        // Strictly above the last price: with last 3.0 and strikes 2.5, 3.0, 3.5,
                        // only 3.5 is a real call row and the others become placeholders.
                        if (exercisePrice > lastPrice)
                            callExercisePriceDic.Add(item.Key, item.Value);
                        else //虚补，虚拟合约元素，方便无虚值合约场景展示
                            callExercisePriceDic[new Security(Markets.BasicForeignExchange, item.Value.ToString()) { isUnsurpport = true }] = item.Value;
                    }
                    foreach (var item in _putExercisePriceDic[key])
                    {
                        double exercisePrice = item.Value.EndsWith("A") ? item.Value.Remove(item.Value.Length - 1).ValueAsDouble() : item.Value.ValueAsDouble();
                        // Out-of-the-money puts are strictly below the last price, so a strike
                        // equal to it becomes a placeholder on both sides.
                        if (exercisePrice < lastPrice)
                            putExercisePriceDic.Add(item.Key, item.Value);
                        else//虚补，虚拟合约元素，方便无虚值合约场景展示
                            putExercisePriceDic[new Security(Markets.BasicForeignExchange, item.Value.ToString()) { isUnsurpport = true }] = item.Value;
                    }
                    break;
                //实值
                case OptionType.inMoney:
                    foreach (var item in _callExercisePriceDic[key])
                    {
                        double exercisePrice = item.Value.EndsWith("A") ? item.Value.Remove(item.Value.Length - 1).ValueAsDouble() : item.Value.ValueAsDouble();
                        // In-the-money is the reverse split: calls below the last price and puts
                        // above, with equal strikes again padded on both sides.
                        if (exercisePrice < lastPrice)
                            callExercisePriceDic.Add(item.Key, item.Value);
                        else//虚补，虚拟合约元素，方便无虚值合约场景展示
                            callExercisePriceDic[new Security(Markets.BasicForeignExchange, item.Value.ToString()) { isUnsurpport = true }] = item.Value;
                    }
                    foreach (var item in _putExercisePriceDic[key])
                    {
                        double exercisePrice = item.Value.EndsWith("A") ? item.Value.Remove(item.Value.Length - 1).ValueAsDouble() : item.Value.ValueAsDouble();
                        if (exercisePrice > lastPrice)
                            putExercisePriceDic.Add(item.Key, item.Value);
                        else//虚补，虚拟合约元素，方便无虚值合约场景展示
                            putExercisePriceDic[new Security(Markets.BasicForeignExchange, item.Value.ToString()) { isUnsurpport = true }] = item.Value;
                    }
                    break;
                default://全部时，所有交割月子类日对传值
                    // The cached tables themselves are returned, not copies, so changing them
                    // changes the cache. The key must exist in both caches, because the indexer
                    // throws on a missing key.
                    callExercisePriceDic = _callExercisePriceDic[key];
                    putExercisePriceDic = _putExercisePriceDic[key];
                    break;
            }
        }

        /// <summary>
        /// 过滤包含特殊行权价的合约对
        /// </summary>
        /// <param name="key"></param>
        /// <param name="lastPrice"></param>
        /// <param name="exerciseList"></param>
        /// <param name="callExercisePriceDic"></param>
        /// <param name="putExercisePriceDic"></param>
        /// <returns>是否允许绑定数据</returns>
        protected virtual bool GetFilterData(string key, double lastPrice, ref List<string> exerciseList, ref Dictionary<Security, string> callExercisePriceDic, ref Dictionary<Security, string> putExercisePriceDic, bool isFold = true)
        {
            //合月Grid未创建，无需绑定(对于基类的不需要考虑)
            if (_optionGridCtl == null)
                return false;

            // All three caches must hold the key; otherwise the caller draws nothing for this
            // month.
            if (!_exercisePriceDic.ContainsKey(key) || !_callExercisePriceDic.ContainsKey(key) || !_putExercisePriceDic.ContainsKey(key))
                return false;

            // The ref outputs are replaced with the cached instances, so the caller works on the
            // cache itself.
            exerciseList = _exercisePriceDic[key];
            callExercisePriceDic = _callExercisePriceDic[key];
            putExercisePriceDic = _putExercisePriceDic[key];
            return true;
        }

        /// <summary>
        /// 根据输入条件过滤交割月下对应的行权价和合约对
        /// </summary>
        /// <param name="isAscent">是否是升序</param>
        /// <param name="key"></param>
        /// <param name="optionType"></param>
        /// <param name="exerciseList">行权价过滤的结果</param>
        /// <param name="callExercisePriceDic"></param>
        /// <param name="putExercisePriceDic"></param>
        protected virtual void GetMatchedKeyValuePair(bool isAscent, string key, OptionType optionType, int filterNum, double lastPrice,
            Dictionary<Security, string> callFilterData, Dictionary<Security, string> putFilterData,
            IDictionary<string, Dictionary<Security, double>> callDataDic, IDictionary<string, Dictionary<Security, double>> putDataDic, QuoteField quoteField,
            ref List<string> exerciseList,
            ref Dictionary<Security, string> callExercisePriceDic, ref Dictionary<Security, string> putExercisePriceDic)
        {
            // Ranking needs metric data on both sides; otherwise the full cached tables are
            // returned unfiltered at the end.
            if (callDataDic.ContainsKey(key) && putDataDic.ContainsKey(key))
            {
                var callCheckDataDic = new Dictionary<Security, double>();
                var putCheckDataDic = new Dictionary<Security, double>();

                switch (optionType)
                {
                    // For in/out-of-money, ranking is restricted to contracts already chosen by
                    // that filter. Placeholders have no metric values and so never rank.
                    case OptionType.inMoney:
                    case OptionType.outMoney:
                        foreach (var item in callDataDic[key])
                        {
                            if (callFilterData.ContainsKey(item.Key))
                                callCheckDataDic.Add(item.Key, item.Value);
                        }
                        foreach (var item in putDataDic[key])
                        {
                            if (putFilterData.ContainsKey(item.Key))
                                putCheckDataDic.Add(item.Key, item.Value);
                        }
                        break;
                    case OptionType.all:
                    default:
                        // For "all" every contract with a metric value is ranked.
                        callCheckDataDic = callDataDic[key];
                        putCheckDataDic = putDataDic[key];
                        break;
                }

                //筛选看涨合约的最高成交量
                int callTopNum = callCheckDataDic.Count > filterNum ? filterNum : callCheckDataDic.Count;
                int putTopNum = putCheckDataDic.Count > filterNum ? filterNum : putCheckDataDic.Count;

                //排序:字典按数据由大到小排序->实值与虚值排序是相反的特殊处理
                callCheckDataDic = callCheckDataDic.OrderByDescending(item => item.Value).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                putCheckDataDic = putCheckDataDic.OrderByDescending(item => item.Value).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                //过滤由近及远覆盖
                if (_optionGridCtl?.OptionKind != OptionKindType.Financial)
                {
                    // A single pick whose value is zero carries no ranking information, so the
                    // strike closest to the last price is used instead. An empty side has top
                    // count 0 and skips this.
                    if (callTopNum == 1 && (isAscent && callCheckDataDic.Last().Value == 0 || !isAscent && callCheckDataDic.First().Value == 0))
                    {
                        // Distance to the last price per contract: last 3.02 with strikes 2.9,
                        // 3.0, 3.1 gives 0.12, 0.02, 0.08, so 3.0 is chosen, and ties keep their
                        // original order.
                        var orderResult = callFilterData.ToDictionary(item => item.Key, item => Math.Abs(OptionCommon.GetExercisePrice(item.Key, item.Value) - lastPrice)).OrderBy(item => item.Value);
                        var callExePrice = orderResult.ToList().First();
                        var callExercise = callFilterData[callExePrice.Key];
                        callExercisePriceDic.Add(callExePrice.Key, callExercise);
                        // Only Futures grids add call strikes to the strike list here; other kinds
                        // add theirs on the put side or in the serial step.
                        if (_optionGridCtl?.OptionKind == OptionKindType.Futures)//行权价列表视图还是需要
                            exerciseList.Add(callExercise);
                    }
                    else
                    {
                        // Skip(count − top) takes the last top entries, the smallest values;
                        // Take(top) takes the largest.
                        foreach (var callKvp in (isAscent ? callCheckDataDic.Skip(Math.Max(0, callCheckDataDic.Count - callTopNum)).ToList() : callCheckDataDic.Take(callTopNum).ToList()))
                        {
                            if (callFilterData.TryGetValue(callKvp.Key, out string exerciseValue))
                            {
                                callExercisePriceDic.Add(callKvp.Key, exerciseValue);
                                if (_optionGridCtl?.OptionKind == OptionKindType.Futures)//行权价列表视图还是需要
                                    exerciseList.Add(exerciseValue);
                            }
                        }
                    }
                }

                // Put rows are picked for every grid kind except Futures.
                if (_optionGridCtl?.OptionKind != OptionKindType.Futures)
                {
                    if (putTopNum == 1 && (isAscent && putCheckDataDic.Last().Value == 0 || !isAscent && putCheckDataDic.First().Value == 0))
                    {
                        var orderResult = putFilterData.ToDictionary(item => item.Key, item => Math.Abs(OptionCommon.GetExercisePrice(item.Key, item.Value) - lastPrice)).OrderBy(item => item.Value);
                        var putExePrice = orderResult.ToList().First();
                        var putExercise = putFilterData[putExePrice.Key];
                        putExercisePriceDic[putExePrice.Key] = putExercise;
                        // When the call side has no row at this strike, a placeholder call is
                        // added so the put still has a matching row.
                        if (!callExercisePriceDic.ContainsValue(putExercise))
                            callExercisePriceDic[new Security(Markets.ReverseForeignExchange, putExePrice.Value.ToString()) { isUnsurpport = true }] = putExercise;
                        // Only Financial grids take their strike list from the put picks.
                        if (_optionGridCtl?.OptionKind == OptionKindType.Financial)//行权价列表视图还是需要
                            exerciseList.Add(putExercise);
                    }
                    else
                    {
                        foreach (var putKvp in (isAscent ? putCheckDataDic.Skip(Math.Max(0, putCheckDataDic.Count - putTopNum)).ToList() : putCheckDataDic.Take(putTopNum).ToList()))
                        {
                            if (putFilterData.TryGetValue(putKvp.Key, out string exerciseValue))
                            {
                                putExercisePriceDic[putKvp.Key] = exerciseValue;
                                // Non-Financial grids mirror each picked put strike onto the call
                                // side with a placeholder when it is missing.
                                if (_optionGridCtl?.OptionKind != OptionKindType.Financial && !callExercisePriceDic.ContainsValue(exerciseValue))
                                    callExercisePriceDic[new Security(Markets.ReverseForeignExchange, exerciseValue) { isUnsurpport = true }] = exerciseValue;
                                if (_optionGridCtl?.OptionKind == OptionKindType.Financial)//行权价列表视图还是需要
                                    exerciseList.Add(exerciseValue);
                            }
                        }
                    }
                }

                //合约对都需要一样，缺少的要被申请取数据不然会触发bug
                if (_optionGridCtl?.OptionKind == OptionKindType.Serial)
                {
                    // For Serial grids every call strike gets a matching put row, and the strike
                    // list is built from the call side, because the kinds above add no strikes for
                    // Serial.
                    foreach (var kvp in callExercisePriceDic)
                    {
                        if (!putExercisePriceDic.ContainsValue(kvp.Value))
                        {
                            //虚值
                            putExercisePriceDic[new Security(Markets.ReverseForeignExchange, kvp.Value.ToString()) { isUnsurpport = true }] = kvp.Value;
                        }
                        exerciseList.Add(kvp.Value);
                    }
                }

                //行权价保持升序或者降序
                if (_config!=null && _config.OrderAscending)
                {
                    exerciseList = exerciseList.OrderBy(x => x, new ExerciseKeyComparer()).ToList();
                    callExercisePriceDic = callExercisePriceDic.OrderBy(item => item.Value, new ExerciseKeyComparer()).ToDictionary(d => d.Key, d => d.Value);
                    putExercisePriceDic = putExercisePriceDic.OrderBy(item => item.Value, new ExerciseKeyComparer()).ToDictionary(d => d.Key, d => d.Value);
                }
                else
                {
                    exerciseList = exerciseList.OrderByDescending(x => x, new ExerciseKeyComparer()).ToList();
                    callExercisePriceDic = callExercisePriceDic.OrderByDescending(item => item.Value, new ExerciseKeyComparer()).ToDictionary(d => d.Key, d => d.Value);
                    putExercisePriceDic = putExercisePriceDic.OrderByDescending(item => item.Value, new ExerciseKeyComparer()).ToDictionary(d => d.Key, d => d.Value);
                }
            }
            else
            {
                // Fallback when either metric table lacks the key: the unfiltered cached tables
                // are returned, and these indexers require all three caches to hold the key.
                exerciseList = _exercisePriceDic[key];
                callExercisePriceDic = _callExercisePriceDic[key];
                putExercisePriceDic = _putExercisePriceDic[key];
            }
        }


        /// <summary>
        /// 更新所有数据，频次受限制 主用在标的更新时
        /// </summary>
        /// <returns></returns>
        protected async Task UpdateAllData(bool updateGrid)
        {
            try
            {
                // A full reload runs at most about once a minute; the field starts at
                // DateTime.MinValue, so the first call always reloads.
                if ((DateTime.Now - _lastRequestFilteDataTime).TotalMinutes > 1)
                {
                    // The timestamp is set before awaiting, so calls that arrive during the reload
                    // take the cheaper redraw branch.
                    _lastRequestFilteDataTime = DateTime.Now;
                    // Existing pushes are stopped before re-initialising so old subscriptions do
                    // not feed the rebuilt grids.
                    PushStop();//订阅交割月标的数据单个证券推送停止
                               //初始化表头K/V对及合月按钮列表
                    await InitSelectedItemAsync(true, updateGrid);
                }
                else
                {
                    //刷新所有的交割月Grid
                    if (updateGrid) ResetGridDataAsync();
                }
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "UpdateAllData", $"UpdateAllData error:" + e.ToString());
            }
        }

        /// <summary>
        /// 指标或者排序等条件发生变化时，其中有所有月份，只是根据基础条件重置个月下的Grid指标列表
        /// </summary>
        protected void OnFilterChanged()
        {
            foreach (var btn in AllOptionBtnList)
            {
                // The selected month and the "all months" button are excluded; every other month
                // is flagged for reload by its display text.
                if (!(btn.IsSelected) && btn.DisplayText != SYYF)
                {
                    _isReloadGridCtlDic[btn.DisplayText] = true;
                }
            }
        }

        /// <summary>
        /// OptionGridCtl重置时进行的操作，待基类或者子类重写逻辑
        /// </summary>
        protected virtual Task ResetGridDataAsync()
        {
            // Does nothing here; it is called without awaiting after sort changes and throttled
            // updates.
            return Task.CompletedTask;
        }
        /// <summary>
        /// 初始化首个交割月下的数据，主用在标的变化时做的数据初始化
        /// </summary>
        /// <returns></returns>
        protected virtual Task InitSelectedItemAsync(bool updateFinancialOption, bool updateGrid)
        {
            // Does nothing here; UpdateAllData awaits it for a full reload.
            return Task.CompletedTask;
        }



        /// <summary>
        /// 设置交割月Grid
        /// </summary>
        /// <param name="exerciseCtl"></param>
        /// <param name="isSelectedNormalOption"></param>
        /// <param name="isSelectedSerialOption"></param>
        protected void SetExerciseCtl(ExercisePriceListCtl exerciseCtl, bool isSelectedNormalOption = true, bool isSelectedSerialOption = true)
        {
            // The key is rebuilt from the control's own underlying, month and serial flag,
            // matching the keys in VisibleMonths.
            var key = OptionCommon.GetSecuirtyKey(exerciseCtl.FutureSecurity, exerciseCtl.BtnKey, exerciseCtl.IsSerialOption);
            //可能还未初始化界面,或者没有配置缓存
            if (_optionGridCtl?.VisibleMonths.Count > 0)
            {
                if (_optionGridCtl.VisibleMonths.Contains(key))
                {
                    exerciseCtl.VisibleSecurityGrid();
                }
                else
                {
                    exerciseCtl.CollapsedSecurityGrid();
                }
            }
            else
            {
                exerciseCtl.CollapsedSecurityGrid();
            }

            // && binds before ||, so the control shows when it is a normal option and normals are
            // selected, or a serial option and serials are selected.
            if (!exerciseCtl.IsSerialOption && isSelectedNormalOption || exerciseCtl.IsSerialOption && isSelectedSerialOption)
                exerciseCtl.Visibility = Visibility.Visible;
            else
                exerciseCtl.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Positions one underlying info border and advances the running height the caller passes
        /// through successive months.
        /// </summary>
        protected virtual void SetSecurityInfoBorder(FutureSecurityCtl item, ref double height, bool isSelectedNormalOption = true, bool isSelectedSerialOption = true)
        {
            if ((!item.IsSerialOption && isSelectedNormalOption) || (item.IsSerialOption && isSelectedSerialOption))
            {
                var key = OptionCommon.GetSecuirtyKey(item.FutureSecurity, item.BtnKey, item.IsSerialOption);
                // Months are laid out only once the grid has a visible-month list; before that the
                // border is hidden and marked not visible.
                if (_optionGridCtl?.VisibleMonths.Count > 0)
                {
                    // An expanded month needs its strike list and last price;
                    // SetOptionGridInformation and FillGridData provide both.
                    if (_optionGridCtl.VisibleMonths.Contains(key) && _optionGridCtl.ExercisePriceDic.ContainsKey(key) && _latestPriceDic.ContainsKey(key))
                    {
                        item.Visibility = Visibility.Visible;
                        item.VisibleStatus = true;
                        if (_config!=null)
                            _optionGridCtl.ProcessSecurityInfoBorderPosition(height, _optionGridCtl.ExercisePriceDic[key], _latestPriceDic[key], item, _config.OrderAscending);
                        // An expanded month takes one row per strike plus one: ten strikes add 11
                        // × RowHeight.
                        height += (_optionGridCtl.ExercisePriceDic[key].Count + 1) * OptionChainCtl.RowHeight;
                        // The border subscribes to pushes only when shown; the returned task is
                        // not awaited.
                        item.SubscribeAsync();
                    }
                    else
                    {
                        item.Visibility = Visibility.Collapsed;
                        // A collapsed month is hidden but still counts as laid out, so
                        // VisibleStatus stays true.
                        item.VisibleStatus = true;
                    }
                    // Every month, expanded or collapsed, adds one title height while visible
                    // months exist.
                    height += OptionChainCtl.TitleHeight;
                }
                else
                {
                    item.Visibility = Visibility.Collapsed;
                    item.VisibleStatus = false;
                }
            }
            else
            {
                item.Visibility = Visibility.Collapsed;
                item.VisibleStatus = false;
            }
        }

        /// <summary>
        /// 设置认购合约Grid
        /// </summary>
        /// <param name="callOption"></param>
        /// <param name="index"></param>
        /// <param name="isSelectedNormalOption"></param>
        /// <param name="isSelectedSerialOption"></param>
        protected void SetCallSecurityCtl(CallOptionSecurityGridCtl callOption, ref int index, bool isSelectedNormalOption = true, bool isSelectedSerialOption = true)
        {
            //开启Grid的折叠，根据合月状态决定折叠
            callOption.CollapseEnable = true;

            // The same expand rule as the strike column, with the same key format.
            var key = OptionCommon.GetSecuirtyKey(callOption.FutureSecurity, callOption.BtnKey, callOption.IsSerialOption);
            if (_optionGridCtl?.VisibleMonths.Count > 0 && _optionGridCtl.VisibleMonths.Contains(key))
            {
                callOption.VisibleSecurityGrid();
                // index counts expanded call grids across calls, since it is passed by ref from
                // the caller's loop.
                index++;
            }
            else
                callOption.CollapsedSecurityGrid();

            // Shown only when its normal or serial group is selected, independent of expansion.
            if ((!callOption.IsSerialOption && isSelectedNormalOption) || (callOption.IsSerialOption && isSelectedSerialOption))
                callOption.Visibility = Visibility.Visible;
            else
                callOption.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 设置认沽合约Grid
        /// </summary>
        /// <param name="putOption"></param>
        /// <param name="index"></param>
        /// <param name="isSelectedNormalOption"></param>
        /// <param name="isSelectedSerialOption"></param>
        protected void SetPutSecurityCtl(PutOptionSecurityGridCtl putOption, ref int index, bool isSelectedNormalOption = true, bool isSelectedSerialOption = true)
        {
            //开启Grid的折叠，根据合月状态决定折叠
            putOption.CollapseEnable = true;

            // Mirrors the call side so put grids expand and collapse with the same months.
            var key = OptionCommon.GetSecuirtyKey(putOption.FutureSecurity, putOption.BtnKey, putOption.IsSerialOption);
            if (_optionGridCtl?.VisibleMonths.Count > 0 && _optionGridCtl.VisibleMonths.Contains(key))
            {
                putOption.VisibleSecurityGrid();
                // Counts expanded put grids in the caller's running index.
                index++;
            }
            else
                putOption.CollapsedSecurityGrid();


            // Same group-selection rule as the call grids.
            if ((!putOption.IsSerialOption && isSelectedNormalOption) || (putOption.IsSerialOption && isSelectedSerialOption))
                putOption.Visibility = Visibility.Visible;
            else
                putOption.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 隐藏所有GridCtl，注意这里需要根据普通和连续两类合约分是否选中状态进行布局，不能简单的Hide即可解决问题
        /// </summary>
        protected void HideAllGridControls()
        {
            // Without a grid there is nothing to hide.
            if (_optionGridCtl == null)
                return;

            foreach (var item in _optionGridCtl.CallCtls)
            {
                // Only normal-option controls are collapsed; serial-option controls keep their
                // visibility so the serial block's layout stays as it was.
                if (!item.IsSerialOption)
                    item.Visibility = Visibility.Collapsed;
            }

            foreach (var item in _optionGridCtl.PutCtls)
            {
                if (!item.IsSerialOption)
                    item.Visibility = Visibility.Collapsed;
            }

            foreach (var item in _optionGridCtl.ExerciseCtls)
            {
                if (!item.IsSerialOption)
                    item.Visibility = Visibility.Collapsed;
            }

            foreach (var item in _optionGridCtl.FutureSecurityCtls)
            {
                if (!item.IsSerialOption)
                    item.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 保存期权配置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        protected void SaveOptionConfig<T>(T model)
        {
            // For reference types default is null, so a null model is not saved; for value types a
            // default-valued struct is also skipped.
            if (Equals(model, default(T)))
            {
                return;
            }

            try
            {
                if (model == null)
                {
                    return;
                }
                // ConfigJson is refreshed on every save, including Diy pages, where it is the only
                // place the settings are kept.
                ConfigJson = JsonHelper.SerializeObjectByModel(model);
                // Only non-Diy pages write the file, using the per-account path from
                // ConfigfilePath.
                if (!_isDiy)
                    File.WriteAllText(ConfigfilePath, ConfigJson);
            }
            catch (Exception ex)
            {
                // Write and serialisation errors, including an empty path, are logged and
                // swallowed, so the in-memory state stays as is.
                APMLogger.AddQuoteExceptionAndLocal(ex, $"Save{_configKey}", $"Save Option Config to File Error:{ex.ToString()}");
            }
        }

        /// <summary>
        /// 根据ConfigJson获取ConfigModel
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public virtual T GetModelWithConfigJson<T>(string json) where T : new()
        {
            // The raw text is stored before parsing, so ConfigJson holds it even when
            // deserialisation fails.
            ConfigJson = json;
            T model = JsonHelper.DeserializeObjectByString<T>(json);
            // A null parse result becomes a fresh default instance rather than null.
            if (model == null)
            {
                return new T();
            }

            if (Equals(model, default(T)))
            {
                //这里不能省略，和默认实例化过程保持一致
                model = new T();
            }
            return model;
        }

        /// <summary>
        /// 刷新期权页面(异步), 市场变更, 期权大盘关闭再打开会调
        /// </summary>
        /// <returns></returns>
        public virtual Task RefreshPageAsync()
        {
            // Does nothing here; MarketChanged awaits it as the last reload step.
            return Task.CompletedTask;
        }

        /// <summary>
        /// 获取BtnModel文字的渲染宽度简化计算,虽然不精确，但是可以满足过滤的基本需求了
        /// </summary>
        /// <param name="btnModel"></param>
        /// <returns></returns>
        public virtual double GetBtnModelItemWidth(OptionButtonModel btnModel)
        {
            // Width is the rendered text in the small font plus three button margins (24 px): text
            // 40 px wide gives 64.
            return Theme.Fonts.MakeFormattedText(btnModel.DisplayText, Brushes.Black, Theme.Fonts.Small).Width + ButtonMargin * 3;
        }

        /// <summary>
        /// 停止推送
        /// </summary>
        public void PushStop()
        {
            // Without a grid there are no subscriptions to stop.
            if (_optionGridCtl == null) return;

            // Stops pushes on the underlying headers and the call and put grids; strike controls
            // are not included.
            foreach (var item in _optionGridCtl.FutureSecurityCtls)
            {
                item.PushStop();
            }
            foreach (var item in _optionGridCtl.CallCtls)
            {
                item.PushStop();
            }
            foreach (var item in _optionGridCtl.PutCtls)
            {
                item.PushStop();
            }
        }

        /// <summary>
        /// 清除所有数据
        /// </summary>
        public virtual void ClearData()
        {
            // Pushes stop before the caches are cleared so no update writes into the emptied
            // tables.
            PushStop();
            // The button lists are emptied, and SetFolderModelList returns early until they are
            // filled again.
            AllOptionBtnList.Clear();
            FlatOptionBtnList.Clear();
            FoldOptionBtnList.Clear();
            _optionExpireDayDic.Clear();
            _exercisePriceDic.Clear();
            _expireTextDic.Clear();
            _expireDateDic.Clear();
            _callExercisePriceDic.Clear();
            _putExercisePriceDic.Clear();

            _callVolumeDic.Clear();
            _callPostionDic.Clear();
            _callVolatilityDic.Clear();
            _putVolumeDic.Clear();
            _putPostionDic.Clear();
            _putVolatilityDic.Clear();
            _callRiseFallDic.Clear();

            _latestPriceDic.Clear();

            // The grid's own data is cleared too, so the next fill starts from empty controls.
            _optionGridCtl?.ClearAllData();
            IsBorderHighLight = false;
            if (FoldModelComBox != null)
            {
                // The combo box selection and text are reset along with the border highlight.
                FoldModelComBox.SelectedIndex = -1;
                FoldModelComBox.Text = "";
            }
        }

        /// <summary>
        /// 获取所选择合月下的合约
        /// </summary>
        /// <param name="key">合月</param>
        /// <returns></returns>
        public virtual Security GetSelectedOptionSecurity(string key)
        {
            // BadSecurity is returned when there is no grid or no cached month.
            Security optionSecurity = Security.BadSecurity;
            if (_optionGridCtl == null)
                return optionSecurity;

            if (_callExercisePriceDic.Count > 0)
            {
                // Takes the first contract of whichever month table enumerates first, which may be
                // a placeholder after padding. An empty inner table yields a null key.
                optionSecurity = _callExercisePriceDic.FirstOrDefault().Value.FirstOrDefault().Key;
            }

            return optionSecurity;
        }
    }
}
